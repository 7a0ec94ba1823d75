/*
 * Lets the user pick one game build from those returned by SettingsLauncher.Settings.GetBuilds and
 * apply it. On construction it turns the saved build code into a display name and marks the
 * matching tile as enabled; if none matches, it marks the first tile. Clicking a tile moves the
 * single enabled mark, but nothing is saved until Apply is pressed. Apply refuses while the main
 * window is downloading or showing its spinner. Otherwise it maps the chosen display name to a
 * game folder under bin and a stored code, saves both settings stores and closes with a true
 * result.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrasaRio.Helpers;

namespace BrasaRio
{
    public partial class ChangeGame : Window
    {
        /// <summary>
        /// The collection is bound through DataContext = this, so items cleared or added here
        /// appear in the list.
        /// </summary>
        public ObservableCollection<BuildItem> GamesList { get; set; } = new ObservableCollection<BuildItem>();

        public ChangeGame()
        {
            InitializeComponent();
            Loaded += ChangeGame_Loaded;
            DataContext = this;
            // The list is filled in the constructor, before the window is shown, rather than on
            // Loaded.
            LoadBuildsFromSettings();
        }

        private void ChangeGame_Loaded(object sender, RoutedEventArgs e)
        {
            WindowBlurHelper.EnableBlur(this);
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// The stored code is compared with build.Name by way of GetBuildDisplayName. For example,
        /// "Low" becomes the low-spec display name and enables that build's tile. An unknown or
        /// empty code maps to null and leads to the first-tile fallback below.
        /// </summary>
        private void LoadBuildsFromSettings()
        {
            GamesList.Clear();

            string currentBuild = Properties.Settings.Default.SelectedBuild;
            BuildItem selectedModeBuildItem = null;

            var builds = SettingsLauncher.Settings.GetBuilds();

            foreach (var build in builds)
            {
                var buildItem = new BuildItem
                {
                    IconPath = build.IconPath,
                    Name = build.Name,
                    Description = build.Description,
                    IsEnabled = build.Name == GetBuildDisplayName(currentBuild)
                };

                // If two builds share the matching name, both tiles end up enabled and the later
                // one becomes the selection.
                if (buildItem.IsEnabled)
                {
                    selectedModeBuildItem = buildItem;
                }
                GamesList.Add(buildItem);
            }

            // The fallback marks the first tile and saves the code "Standart" at once, whatever
            // the first build's name is. With no builds at all nothing is saved and SelectedBuild
            // stays null.
            if (!GamesList.Any(b => b.IsEnabled))
            {
                var firstItem = GamesList.FirstOrDefault();
                if (firstItem != null)
                {
                    firstItem.IsEnabled = true;
                    Properties.Settings.Default.SelectedBuild = "Standart";
                    Properties.Settings.Default.Save();
                    selectedModeBuildItem = firstItem;
                }
            }
            SelectedBuild = selectedModeBuildItem;
            Console.WriteLine("[INFO] Загружена сборка: " + (SelectedBuild?.Name ?? "нет выбранной"));
        }

        /// <summary>
        /// The display names returned here must match both the Name values from GetBuilds and the
        /// case labels in BtnApplyBuild_Click, or selection and apply will miss each other.
        /// </summary>
        private string GetBuildDisplayName(string code)
        {
            return code switch
            {
                "Standart" => "Стандартная сборка",
                "Low" => "Сборка для маломощных компьютеров",
                _ => null
            };
        }

        /// <summary>
        /// Tiles must be Border elements whose DataContext is a BuildItem; clicks on anything else
        /// are ignored. Clearing every tile before marking the clicked one keeps exactly one
        /// enabled.
        /// </summary>
        private void BuildItemTile_Click(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border && border.DataContext is BuildItem clickedBuild)
            {
                foreach (var build in GamesList)
                    build.IsEnabled = false;

                clickedBuild.IsEnabled = true;
                SelectedBuild = clickedBuild;
            }
        }

        /// <summary>
        /// SelectedBuild is a plain property with no change notification, so bindings to it are not
        /// refreshed when it changes.
        /// </summary>
        public BuildItem SelectedBuild { get; set; }

        private void BtnApplyBuild_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedBuild == null)
                return;

            // The first open MainWindow is used; if none is open, Apply does nothing and this
            // window stays open.
            var mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
            if (mainWindow == null)
                return;


            // Either a running download or a visible spinner blocks the change. The error dialog
            // is shown over the main window and this window stays open.
            if (mainWindow._currentDownloadState == MainWindow.DownloadState.Downloading ||
    mainWindow.LoadSpinner.Visibility == Visibility.Visible)
            {
                ErrorDialog.Show(mainWindow,
                    "Невозможно применить сборку: в данный момент идет загрузка или проверка файлов.");
                return;
            }

            // Очищаем выбор всех кроме выбранного
            foreach (var build in GamesList.Where(b => b != SelectedBuild))
                build.IsEnabled = false;
            SelectedBuild.IsEnabled = true;

            // Определяем путь к папке
            switch (SelectedBuild.Name)
            {
                case "Стандартная сборка":
                    SettingsLauncher.Settings.GameFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "GtaSA");
                    Properties.Settings.Default.SelectedBuild = "Standart";
                    break;
                case "Сборка для маломощных компьютеров":
                    SettingsLauncher.Settings.GameFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "GtaSALow");
                    Properties.Settings.Default.SelectedBuild = "Low";
                    break;
            }
            // Сохраняем настройки в файл
            SettingsLauncher.Settings.Save();
            Properties.Settings.Default.Save();

            DialogResult = true;
            Close();
        }
    }
}
