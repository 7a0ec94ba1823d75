/*
 * Runs the launcher's settings dialog, which edits saved preferences and drives maintenance
 * actions on the main window. The constructor fills the theme, build and mod lists from the
 * in-code theme table, Settings and Properties.Settings.Default. It sets DataContext to the window
 * so the XAML can bind to its list properties. Theme and proxy changes are saved right away and
 * then offer a restart, which relaunches the executable through cmd.exe and kills this process.
 * Applying a build, checking files and deleting files each find the open MainWindow first and
 * refuse to run while it is downloading or its spinner is visible. They then hand follow-up work
 * to its ResetGameManifest or StartGameCheckAsync.
 */
using BrasaRio.Helpers;
using SettingsLauncher;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace BrasaRio
{
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Game folder read from Settings.GameFolder when the window is built. The delete action
        /// works on this copy, so a later change to Settings.GameFolder is only seen by a newly
        /// created SettingsWindow.
        /// </summary>
        private string _gameFolder;
        private readonly MainWindow _mainWindow;
        /// <summary>
        /// Filled by LoadModsFromSettings. Each item's PropertyChanged is hooked there so a toggle
        /// is saved the moment it happens.
        /// </summary>
        public ObservableCollection<ModItem> ModsList { get; set; } = new ObservableCollection<ModItem>();
        /// <summary>
        /// Build tiles rebuilt by LoadBuildsFromSettings. The click and apply handlers clear
        /// IsEnabled on every item except the chosen one.
        /// </summary>
        public ObservableCollection<BuildItem> GamesList { get; set; } = new ObservableCollection<BuildItem>();
        /// <summary>
        /// Theme table keyed by the name shown in ThemeListBox. Every entry except ImagePath is a
        /// resource color key with a hex ARGB value. ApplyTheme_Click writes each entry to
        /// application resources, adds a matching brush, and stores the value in
        /// Properties.Settings.Default under the same key, so every such key must also exist as a
        /// setting.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _themes = new Dictionary<string, Dictionary<string, string>>
        {
            ["Светлая"] = new Dictionary<string, string>
            {
                {"ImagePath", "Images/white.png"},
                {"PrimaryColor", "#FFDDDDDD"},
                {"PrimaryTopColor", "#FFFFFFFF"},
                {"PrimaryTopAlphaColor", "#AAFFFFFF"},
                {"SecondaryAlphaColor", "#AAFFFFFF"},
                {"PrimaryColorAlpha", "#85FFFFFF"},
                {"SecondaryColor", "#FFFFFFFF"},
                {"SelectColor", "#FF959595"},
                {"ThirdyColor", "#FFBBBBBB"},
                {"TextColor", "#FF000000"},
                {"TextLightColor", "#FF444444"},
                {"AccentColor", "#6027AE60"},
                {"ControlColor", "#FF000000"},
                {"HighlightColor", "#FF9ba6af"},
                {"HighlightColorAdvance", "#FF9a9a9a"},
            },
            ["Тёмная"] = new Dictionary<string, string>
            {
                {"ImagePath", "Images/dark.png"},
                {"PrimaryColor", "#FF1E1E1E"},
                {"PrimaryTopColor", "#FF2b2d2f"},
                {"PrimaryTopAlphaColor", "#AA2b2d2f"},
                {"SecondaryAlphaColor", "#AA181818"},
                {"PrimaryColorAlpha", "#851E1E1E"},
                {"SecondaryColor", "#AF181818"},
                {"SelectColor", "#FF7e7e7e"},
                {"ThirdyColor", "#FF454648"},
                {"TextColor", "#FFFFFFFF"},
                {"TextLightColor", "#FFBBBBBB"},
                {"AccentColor", "#6027AE60"},
                {"ControlColor", "#FFFFFFFF"},
                {"HighlightColor", "#FFFF4500"},
                {"HighlightColorAdvance", "#FFFF6347"},
            },
            ["CYDAREL Dev"] = new Dictionary<string, string>
            {
                {"ImagePath", "Images/gwdev.png"},
                {"PrimaryColor", "#FFDDDDDD"},
                {"PrimaryTopColor", "#FF5C1729"},
                {"PrimaryTopAlphaColor", "#CC5C1729"},
                {"SecondaryAlphaColor", "#7F000000"},
                {"PrimaryColorAlpha", "#85000000"},
                {"SecondaryColor", "#FF404040"},
                {"SelectColor", "#99A9004E"},
                {"ThirdyColor", "#7F000000"},
                {"TextColor", "#FFFFFFFF"},
                {"TextLightColor", "#AAFFFFFF"},
                {"AccentColor", "#4C00B3FF"},
                {"ControlColor", "#FFE16280"},
                {"HighlightColor", "#FFFFFFFF"},
                {"HighlightColorAdvance", "#7FEEA596"},
            }
        };
        /// <summary>
        /// Builds the window's state from stored settings before it is shown. Work that depends on
        /// layout waits for the Loaded handler, because sizes are not known yet.
        /// </summary>
        public SettingsWindow(MainWindow mainWindow)
        {
            InitializeComponent();
            Loaded += SettingsWindow_Loaded;
            // Creates one ThemeItem per _themes entry, in the dictionary's enumeration order. A
            // theme without an ImagePath key gets a null image.
            var themeList = _themes.Select(t => new ThemeItem
            {
                Name = t.Key,
                ImagePath = t.Value.ContainsKey("ImagePath") ? t.Value["ImagePath"] : null
            }).ToList();
            ThemeListBox.ItemsSource = themeList;
            ThemeListBox.SelectionChanged += ThemeListBox_SelectionChanged;

            // Only shows the stored value here; changes are saved by ProxyCheckBox_Click.
            ProxyCheckBox.IsChecked = Properties.Settings.Default.UseProxy;

            // The path text is set now so AdjustGamePathLayout can measure it after the window
            // loads.
            _gameFolder = Settings.GameFolder;
            GameDirectoryPath.Text = _gameFolder;
            _mainWindow = mainWindow;

            // With the window as DataContext, XAML bindings resolve against its public properties
            // such as ModsList and GamesList.
            DataContext = this;
            LoadBuildsFromSettings();
            LoadModsFromSettings();
        }
        /// <summary>
        /// Keeps the theme list from swallowing wheel input. The original event is marked handled,
        /// and a new MouseWheelEvent with the same delta is raised on the list's immediate visual
        /// parent. From there it bubbles up to any enclosing scroll container.
        /// </summary>
        private void ThemeListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var parentScrollViewer = VisualTreeHelper.GetParent((DependencyObject)sender) as UIElement;
            if (parentScrollViewer != null)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent,
                    Source = sender
                };
                parentScrollViewer.RaiseEvent(eventArg);
            }
        }
        /// <summary>
        /// Rebuilds GamesList from Settings.GetBuilds and enables the build whose Name equals the
        /// display name of the saved code. Example: saved code Low maps to the low-spec display
        /// name, so only that tile is enabled.
        /// </summary>
        private void LoadBuildsFromSettings()
        {
            GamesList.Clear();

            var savedBuild = Properties.Settings.Default.SelectedBuild;
            foreach (var build in Settings.GetBuilds())
            {
                var buildItem = new BuildItem
                {
                    IconPath = build.IconPath,
                    Name = build.Name,
                    Description = build.Description,
                    IsEnabled = build.Name == GetBuildDisplayName(savedBuild)
                };
                GamesList.Add(buildItem);
            }

            // Fallback when no tile matched, for example when the saved code is unknown and
            // GetBuildDisplayName returned null. The first build is enabled and the code Standart
            // is written and saved. With an empty build list, nothing changes.
            if (!GamesList.Any(b => b.IsEnabled))
            {
                var first = GamesList.FirstOrDefault();
                if (first != null)
                {
                    first.IsEnabled = true;
                    Properties.Settings.Default.SelectedBuild = "Standart";
                    Properties.Settings.Default.Save();
                }
            }
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// Maps a stored build code to the display name that the builds from Settings.GetBuilds
        /// carry. BtnApplyBuild_Click maps names back to codes, so both switches must use the same
        /// strings. Null or any unlisted code gives null, which matches no build.
        /// </summary>
        private string GetBuildDisplayName(string code)
        {
            switch (code)
            {
                case "Standart": return "Стандартная сборка";
                case "Low": return "Сборка для маломощных компьютеров";
                case "StandartW": return "Стандартная сборка (новогодняя)";
                case "LowW": return "Сборка для маломощных компьютеров (новогодняя)";
                case "Laminat": return "Сборка от ламината";
                default: return null;
            }
        }

        /// <summary>
        /// Marks the clicked tile as the only enabled build and remembers it in SelectedBuild.
        /// Nothing is saved until BtnApplyBuild_Click runs.
        /// </summary>
        private void BuildItemTile_Click(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                if (border.DataContext is BuildItem build)
                {
                    foreach (var b in GamesList)
                        b.IsEnabled = false;

                    build.IsEnabled = true;
                    SelectedBuild = build;
                }
            }
        }
        public BuildItem SelectedBuild { get; set; }

        /// <summary>
        /// Commits SelectedBuild and refuses while the main window is busy. It points
        /// Settings.GameFolder at the build's folder under bin beside the executable and stores the
        /// build's code. Then it saves both settings stores, resets the main window's game manifest
        /// and closes.
        /// </summary>
        private void BtnApplyBuild_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedBuild == null) return;
            var mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();

            if (mainWindow == null)
            {
                Console.WriteLine("[ERROR] Главное окно (MainWindow) не найдено. Применение сборки невозможно.");
                return;
            }

            // Same busy test as the other maintenance actions: a download in progress or a visible
            // spinner on MainWindow blocks the change.
            if (mainWindow._currentDownloadState == MainWindow.DownloadState.Downloading ||
                mainWindow.LoadSpinner.Visibility == Visibility.Visible)
            {
                Console.WriteLine("[WARN] Попытка сменить сборку во время загрузки/проверки файлов заблокирована.");
                ErrorDialog.Show(mainWindow, "Невозможно применить сборку: в данный момент идет загрузка или проверка файлов.");
                return;
            }

            foreach (var b in GamesList.Where(b => b != SelectedBuild))
                b.IsEnabled = false;

            SelectedBuild.IsEnabled = true;
            Console.WriteLine($"[INFO] Выбрана сборка: {SelectedBuild.Name}");

            // Each festive variant reuses the folder of its plain counterpart and differs only in
            // the stored code. A name not listed leaves folder and code unchanged, yet the saves,
            // manifest reset and close below still run.
            switch (SelectedBuild.Name)
            {
                case "Стандартная сборка":
                    Settings.GameFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "GtaSA");
                    Properties.Settings.Default.SelectedBuild = "Standart";
                    Console.WriteLine("[INFO] Установлена папка сборки: " + Settings.GameFolder);
                    break;
                case "Сборка для маломощных компьютеров":
                    Settings.GameFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "GtaSALow");
                    Properties.Settings.Default.SelectedBuild = "Low";
                    Console.WriteLine("[INFO] Установлена папка сборки: " + Settings.GameFolder);
                    break;
                case "Стандартная сборка (новогодняя)":
                    Settings.GameFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "GtaSA");
                    Properties.Settings.Default.SelectedBuild = "StandartW";
                    Console.WriteLine("[INFO] Установлена папка сборки: " + Settings.GameFolder);
                    break;
                case "Сборка для маломощных компьютеров (новогодняя)":
                    Settings.GameFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "GtaSALow");
                    Properties.Settings.Default.SelectedBuild = "LowW";
                    Console.WriteLine("[INFO] Установлена папка сборки: " + Settings.GameFolder);
                    break;
                case "Сборка от ламината":
                    Settings.GameFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "GtaSALaminat");
                    Properties.Settings.Default.SelectedBuild = "Laminat";
                    Console.WriteLine("[INFO] Установлена папка сборки: " + Settings.GameFolder);
                    break;
            }

            // Folder and code live in two stores, Settings and Properties.Settings.Default, so
            // each is saved. ResetGameManifest is only called after both saves.
            Settings.Save();
            Properties.Settings.Default.Save();
            mainWindow.ResetGameManifest();

            Close();
        }
        /// <summary>
        /// The apply button is visible only while a theme is selected.
        /// </summary>
        private void ThemeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ApplyThemeButton.Visibility = ThemeListBox.SelectedItem != null
                ? Visibility.Visible
                : Visibility.Collapsed;
        }
        /// <summary>
        /// Copies the selected theme into live application resources and into saved settings, then
        /// offers a restart.
        /// </summary>
        private void ApplyTheme_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("[ACTION] Нажата кнопка 'Применить тему'.");

            var selected = ThemeListBox.SelectedItem as ThemeItem;
            if (selected == null)
            {
                Console.WriteLine("[WARN] Тема не выбрана. Операция отменена.");
                return;
            }

            Console.WriteLine("[INFO] Выбрана тема: " + selected.Name);
            // This lookup cannot miss, because ThemeItem names were built from the same dictionary
            // keys.
            var colors = _themes[selected.Name];
            var settings = Properties.Settings.Default;

            foreach (var color in colors)
            {
                if (color.Key == "ImagePath") continue;

                // The brush key is the color key with every Color replaced by Brush.
                // PrimaryTopAlphaColor gives PrimaryTopAlphaBrush, and PrimaryColorAlpha gives
                // PrimaryBrushAlpha.
                var brushKey = color.Key.Replace("Color", "Brush");
                SetColorAndBrush(color.Key, brushKey, color.Value);

                // The settings indexer needs a setting with this exact name. An unknown key throws
                // before settings.Save is reached, with some resources already swapped.
                settings[color.Key] = color.Value;
            }
            // GwTheme is true only for the "CYDAREL Dev" theme.
            settings.GwTheme = selected.Name.Equals("CYDAREL Dev", StringComparison.OrdinalIgnoreCase);

            settings.Save();
            Console.WriteLine("[SUCCESS] Тема сохранена в настройках.");
            // Settings are already saved at this point, so declining the restart keeps the new
            // theme for the next start.
            var result = ShowCustomDialog(
                text: "Для применения темы необходимо перезапустить приложение. Перезапустить сейчас?",
                yesText: "Да",
                noText: "Отмена"
            );

            switch (result)
            {
                case CustomDialog.DialogChoice.Yes:
                    Console.WriteLine("[ACTION] Пользователь согласился на перезапуск. Выполняется перезапуск приложения...");
                    RestartApplication();
                    break;

                case CustomDialog.DialogChoice.No:
                    Console.WriteLine("[INFO] Пользователь отказался от перезапуска. Изменения вступят в силу позже.");
                    break;

                default:
                    Console.WriteLine("[WARN] Неизвестный выбор в диалоге перезапуска.");
                    break;
            }
        }

        /// <summary>
        /// Relaunches the entry executable and ends this process. In cmd.exe, choice waits one
        /// second, defaulting to Y, which acts as a pause; START then opens the executable path.
        /// Kill ends this process at once without a normal shutdown, so both callers save settings
        /// before calling this.
        /// </summary>
        private void RestartApplication()
        {
            Process.Start(new ProcessStartInfo()
            {
                Arguments = "/C choice /C Y /N /D Y /T 1 & START \"\" \"" +
                    Assembly.GetEntryAssembly().Location + "\"",
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                FileName = "cmd.exe"
            });
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Shows a modal CustomDialog owned by this window with a pop-in animation. browseText, when
        /// given, shows the browse button.
        /// </summary>
        public CustomDialog.DialogChoice ShowCustomDialog(string text,
            string yesText,
            string noText,
            string browseText = null)
        {
            // Owner set to this window makes the dialog modal to the settings window.
            var dlg = new CustomDialog()
            {
                Owner = this,
                DialogText = text,
                YesText = yesText,
                NoText = noText,
                BrowseText = browseText,
            };

            // The pop-in runs once the dialog is loaded. Both axes scale from 0 to 1.1 over 180 ms
            // with a sine ease-out, then from 1.1 back to 1.0 over 100 ms starting at 180 ms. The
            // dialog settles at normal size after 280 ms.
            dlg.Loaded += (s, e) =>
            {
                var scale = new ScaleTransform(1, 1);
                // Centering the origin makes the dialog grow outward from its middle rather than
                // from its top-left corner.
                dlg.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
                dlg.RenderTransform = scale;

                var growX = new DoubleAnimation
                {
                    From = 0,
                    To = 1.1,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = new SineEase { EasingMode = EasingMode.EaseOut }
                };
                var shrinkX = new DoubleAnimation
                {
                    From = 1.1,
                    To = 1.0,
                    Duration = TimeSpan.FromMilliseconds(100),
                    BeginTime = TimeSpan.FromMilliseconds(180),
                    EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut }
                };
                var storyboard = new Storyboard();
                Storyboard.SetTarget(growX, scale);
                Storyboard.SetTarget(shrinkX, scale);
                Storyboard.SetTargetProperty(growX, new PropertyPath(ScaleTransform.ScaleXProperty));
                Storyboard.SetTargetProperty(shrinkX, new PropertyPath(ScaleTransform.ScaleXProperty));
                storyboard.Children.Add(growX);
                storyboard.Children.Add(shrinkX);

                // The Y animations are clones of the X ones, so both axes share timing and easing
                // and differ only in the property they target.
                var growY = growX.Clone();
                var shrinkY = shrinkX.Clone();
                Storyboard.SetTarget(growY, scale);
                Storyboard.SetTarget(shrinkY, scale);
                Storyboard.SetTargetProperty(growY, new PropertyPath(ScaleTransform.ScaleYProperty));
                Storyboard.SetTargetProperty(shrinkY, new PropertyPath(ScaleTransform.ScaleYProperty));
                storyboard.Children.Add(growY);
                storyboard.Children.Add(shrinkY);

                storyboard.Begin();
            };

            // ShowDialog blocks until the dialog closes, so Result is final when it is read.
            dlg.ShowDialog();
            return dlg.Result;
        }
        /// <summary>
        /// Parses a #AARRGGBB string and stores both the Color and a SolidColorBrush of it in
        /// application resources. For #6027AE60 the alpha byte is 0x60, about 38 percent opacity.
        /// An unparsable string makes the converter throw.
        /// </summary>
        private void SetColorAndBrush(string colorKey, string brushKey, string colorValue)
        {
            var color = (Color)ColorConverter.ConvertFromString(colorValue);
            Application.Current.Resources[colorKey] = color;
            Application.Current.Resources[brushKey] = new SolidColorBrush(color);
        }

        /// <summary>
        /// Rebuilds ModsList from Settings.GetMods. The PropertyChanged handler is attached only
        /// after IsEnabled has its initial value, so loading does not write state back.
        /// </summary>
        private void LoadModsFromSettings()
        {
            ModsList.Clear();
            foreach (var mod in Settings.GetMods())
            {
                var modItem = new ModItem
                {
                    IconPath = mod.IconPath,
                    Name = mod.Name,
                    Description = mod.Description,
                    IsEnabled = mod.IsEnabled,
                    RequiredComponents = mod.RequiredComponents
                };

                modItem.PropertyChanged += ModItem_PropertyChanged;

                ModsList.Add(modItem);
            }
        }
        /// <summary>
        /// Saves each IsEnabled change through Settings.SetModState. FPS Unlock, Crashes and FPS up
        /// pack exclude one another: enabling one switches off, and saves as off, any other of the
        /// three that is on. Example: with Crashes on, enabling FPS Unlock turns Crashes off.
        /// Turning a mod off inside the loop can re-enter this handler through the else branch,
        /// which writes the same false state.
        /// </summary>
        private async void ModItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ModItem.IsEnabled))
            {
                var changedMod = sender as ModItem;
                if (changedMod == null) return;

                if (changedMod.IsEnabled)
                {
                    Settings.SetModState(changedMod.Name, true);

                    var mutuallyExclusiveMods = new[] { "FPS Unlock", "Crashes", "FPS up pack" };

                    if (mutuallyExclusiveMods.Contains(changedMod.Name))
                    {
                        foreach (var mod in ModsList)
                        {
                            if (mod != changedMod && mutuallyExclusiveMods.Contains(mod.Name) && mod.IsEnabled)
                            {
                                mod.IsEnabled = false;
                                Settings.SetModState(mod.Name, false);
                            }
                        }
                    }
                }
                else
                {
                    Settings.SetModState(changedMod.Name, false);
                }
            }
        }

        /// <summary>
        /// Lays out the whole string with FormattedText in the block's own font, size and flow
        /// direction. It then compares that width with the rendered width. Example: text measuring
        /// 420 in a block 300 wide returns true. Before arrange, ActualWidth is not meaningful, so
        /// the method returns false.
        /// </summary>
        private bool IsTextTrimmed(System.Windows.Controls.TextBlock textBlock)
        {
            if (!textBlock.IsArrangeValid) return false;

            var typeface = new System.Windows.Media.Typeface(
                textBlock.FontFamily,
                textBlock.FontStyle,
                textBlock.FontWeight,
                textBlock.FontStretch);

            var formattedText = new System.Windows.Media.FormattedText(
                textBlock.Text,
                System.Globalization.CultureInfo.CurrentCulture,
                textBlock.FlowDirection,
                typeface,
                textBlock.FontSize,
                textBlock.Foreground,
                new System.Windows.Media.NumberSubstitution(),
                System.Windows.Media.TextFormattingMode.Display);

            return (formattedText.Width > textBlock.ActualWidth);
        }

        /// <summary>
        /// Leaves the game path buttons beside the path when it fits and moves them to the row
        /// below when it would be cut off. Exactly one of the two button panels is visible
        /// afterwards.
        /// </summary>
        private void AdjustGamePathLayout()
        {
            bool isTrimmed = IsTextTrimmed(GameDirectoryPath);

            if (isTrimmed)
            {
                GameButtonsInline.Visibility = Visibility.Collapsed;
                GameButtonsBelow.Visibility = Visibility.Visible;
            }
            else
            {
                GameButtonsInline.Visibility = Visibility.Visible;
                GameButtonsBelow.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Blur is applied once the window exists. The layout check is queued at Loaded priority so
        /// it runs after the first layout pass, when IsTextTrimmed can measure against a real
        /// width.
        /// </summary>
        private void SettingsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowBlurHelper.EnableBlur(this);

            Dispatcher.InvokeAsync(() => AdjustGamePathLayout(), System.Windows.Threading.DispatcherPriority.Loaded);
        }
        /// <summary>
        /// DragMove only works while the left button is held, hence the state check.
        /// </summary>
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
        /// After confirmation, runs a full forced file check through the main window. This window
        /// hides and the main window switches to its loading look. StartGameCheckAsync then runs
        /// with a forced reload and no game start. On success this window closes; on any exception
        /// it is shown, restored if minimized and activated.
        /// </summary>
        private async void ButtonCheckGameFiles_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
            if (mainWindow == null) return;

            if (mainWindow._currentDownloadState == MainWindow.DownloadState.Downloading ||
                mainWindow.LoadSpinner.Visibility == Visibility.Visible)
            {
                Console.WriteLine("[WARN] Невозможно выполнить проверку: в данный момент идет загрузка или другая операция.");
                ErrorDialog.Show(this, "Невозможно выполнить проверку: в данный момент идет загрузка или другая операция.");
                return;
            }

            var dialog = new CustomDialog
            {
                Owner = this,
                DialogText = "Будет выполнена полная проверка игровых файлов. Это может занять некоторое время. Продолжить?",
                YesText = "Продолжить",
                NoText = "Отмена"
            };

            dialog.ShowDialog();
            if (dialog.Result == CustomDialog.DialogChoice.Yes)
            {
                try
                {
                    Hide();

                    // Hides the action buttons and shows the spinner and progress bar. While the
                    // spinner is visible, the busy tests in this window refuse other actions.
                    mainWindow.Dispatcher.Invoke(() =>
                    {
                        mainWindow.BtnPlay.Visibility = Visibility.Collapsed;
                        mainWindow.BtnPause.Visibility = Visibility.Collapsed;
                        mainWindow.BtnInstall.Visibility = Visibility.Collapsed;
                        mainWindow.BtnReload.Visibility = Visibility.Collapsed;
                        mainWindow.LoadSpinner.Visibility = Visibility.Visible;
                        mainWindow.progressLoadGame.Visibility = Visibility.Visible;
                        mainWindow.textLoaderPrint.Text = "Подготовка к проверке...";

                        var showStoryboard = (Storyboard)mainWindow.FindResource("ShowProgressBarStoryboard");
                        showStoryboard.Begin();
                    });

                    await mainWindow.StartGameCheckAsync(isForceReload: true, skipGameStart: true);
                    Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"[ERROR] Ошибка при проверке файлов: {ex.Message}");
                    Console.WriteLine($"[STACKTRACE] {ex.StackTrace}");

                    ErrorDialog.Show(this, $"Ошибка при проверке файлов: {ex.Message}");

                    Console.WriteLine("[ACTION] Восстановление окна после ошибки проверки файлов...");

                    this.Show();

                    if (this.WindowState == System.Windows.WindowState.Minimized)
                    {
                        this.WindowState = System.Windows.WindowState.Normal;
                        Console.WriteLine("[INFO] Окно было свернуто — восстановлено в нормальное состояние.");
                    }

                    this.Activate();
                    Console.WriteLine("[INFO] Окно активировано и возвращено пользователю.");
                }
            }
        }
        /// <summary>
        /// Deletes every file under _gameFolder with progress shown on the main window, then
        /// removes the folder. Afterwards it runs the main window's state check without starting
        /// the game. The window is hidden during the work; the finally block shows, restores and
        /// activates it whatever the outcome.
        /// </summary>
        private async void ButtonDeleteGameFiles_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("[ACTION] Нажата кнопка удаления файлов игры.");

            var mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
            if (mainWindow == null)
            {
                Console.WriteLine("[ERROR] Главное окно не найдено — операция прервана.");
                return;
            }

            if (mainWindow._currentDownloadState == MainWindow.DownloadState.Downloading ||
                mainWindow.LoadSpinner.Visibility == Visibility.Visible)
            {
                Console.WriteLine("[WARN] Удаление невозможно — идёт загрузка или проверка файлов.");
                ErrorDialog.Show(this, "Невозможно выполнить удаление: в данный момент идет загрузка или проверка файлов.");
                return;
            }

            // If the folder is already gone, the user is told and no confirmation or progress UI
            // appears.
            if (!Directory.Exists(_gameFolder))
            {
                Console.WriteLine($"[WARN] Папка игры '{_gameFolder}' не найдена — возможно, она уже удалена.");
                ErrorDialog.Show(this, "Папка с игрой не найдена или уже удалена.");
                return;
            }

            Console.WriteLine($"[INFO] Папка для удаления: {_gameFolder}");

            var dialog = new CustomDialog
            {
                Owner = this,
                DialogText = "ВНИМАНИЕ: Все файлы игры будут удалены. Это действие нельзя отменить. Удалить?",
                YesText = "Удалить",
                NoText = "Отмена",
                ShowWarningIcon = true
            };
            dialog.ShowDialog();

            if (dialog.Result != CustomDialog.DialogChoice.Yes)
            {
                Console.WriteLine("[ACTION] Удаление отменено пользователем.");
                return;
            }

            try
            {
                Console.WriteLine("[ACTION] Начато удаление файлов игры...");

                this.Hide();
                Console.WriteLine("[INFO] Окно настроек скрыто.");

                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.BtnPlay.Visibility = Visibility.Collapsed;
                    mainWindow.BtnPause.Visibility = Visibility.Collapsed;
                    mainWindow.BtnInstall.Visibility = Visibility.Collapsed;
                    mainWindow.BtnReload.Visibility = Visibility.Collapsed;
                    mainWindow.BtnResume.Visibility = Visibility.Collapsed;
                    mainWindow.LoadSpinner.Visibility = Visibility.Visible;
                    mainWindow.progressLoadGame.Visibility = Visibility.Visible;

                    // A determinate bar from 0 to 100 lets the loop below report percent.
                    mainWindow.progressLoadGame.IsIndeterminate = false;
                    mainWindow.progressLoadGame.Value = 0;
                    mainWindow.progressLoadGame.Maximum = 100;

                    mainWindow.textLoaderPrint.Text = "Подготовка к удалению...";

                    var showStoryboard = (Storyboard)mainWindow.FindResource("ShowProgressBarStoryboard");
                    showStoryboard.Begin();
                });

                // Entries are every file in the tree plus the root folder itself. The root only
                // counts toward progress: the directory branch skips it, and subfolders never
                // enter the list. Folders are left for the recursive delete after the loop.
                var files = Directory.GetFiles(_gameFolder, "*", SearchOption.AllDirectories).ToList();
                files.Add(_gameFolder);

                Console.WriteLine($"[INFO] Найдено {files.Count} элементов для удаления.");

                // Progress example: 3 files plus the root give 4 entries, so the bar reads 25, 50,
                // 75 and 100 percent. A file whose delete throws is logged and not counted, so the
                // bar then stops short of 100.
                double totalFiles = files.Count;
                double processedFiles = 0;

                foreach (var file in files)
                {
                    try
                    {
                        if (File.Exists(file))
                        {
                            // Clearing attributes first lets File.Delete remove read-only files,
                            // which it would otherwise refuse.
                            File.SetAttributes(file, FileAttributes.Normal);
                            File.Delete(file);
                            Console.WriteLine($"[FILE] Удалён файл: {file}");
                        }
                        else if (Directory.Exists(file) && file != _gameFolder)
                        {
                            Directory.Delete(file, true);
                            Console.WriteLine($"[DIR] Удалена папка: {file}");
                        }

                        processedFiles++;
                        double progress = (processedFiles / totalFiles) * 100;

                        mainWindow.Dispatcher.Invoke(() =>
                        {
                            mainWindow.progressLoadGame.Value = progress;
                            mainWindow.textLoaderPrint.Text = $"Удаление файлов... {progress:0}%";
                        });

                        // The loop runs on the UI thread. The short await hands control back to
                        // the dispatcher so the progress updates can paint between deletions.
                        await Task.Delay(10);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"[ERROR] Ошибка при удалении '{file}': {ex.Message}");
                    }
                }

                // Removes the emptied subfolders and the root in one recursive call. A failure
                // here is only logged, and the state check still runs.
                try
                {
                    if (Directory.Exists(_gameFolder))
                    {
                        Directory.Delete(_gameFolder, recursive: true);
                        Console.WriteLine($"[SUCCESS] Папка игры '{_gameFolder}' успешно удалена.");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"[ERROR] Ошибка при удалении папки игры: {ex.Message}");
                }

                Console.WriteLine("[ACTION] Проверка состояния игры после удаления...");
                // Passes control to the main window's check with no forced reload and no game
                // start, now that the files are gone.
                await mainWindow.StartGameCheckAsync(isForceReload: false, skipGameStart: true);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[CRITICAL] Ошибка при удалении файлов игры: {ex.Message}");
                Console.WriteLine(ex.StackTrace);

                ErrorDialog.Show(this, $"Ошибка при удалении файлов игры: {ex.Message}");
            }
            finally
            {
                this.Show();
                Console.WriteLine("[INFO] Окно настроек снова показано.");

                if (this.WindowState == WindowState.Minimized)
                {
                    this.WindowState = WindowState.Normal;
                    Console.WriteLine("[INFO] Окно было свернуто — восстановлено.");
                }

                this.Activate();
                Console.WriteLine("[INFO] Окно активировано. Завершение процесса удаления файлов игры.");
            }
        }
        /// <summary>
        /// Saves the checkbox state at once, then offers a restart. The setting stays saved even if
        /// the restart is declined, and a null IsChecked is stored as false.
        /// </summary>
        private void ProxyCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            Properties.Settings.Default.UseProxy = checkBox.IsChecked.GetValueOrDefault();
            Properties.Settings.Default.Save();
            PromptRestart(Properties.Settings.Default.UseProxy);
        }
        /// <summary>
        /// Restart prompt for the proxy toggle. The parameter is only used in the log line.
        /// </summary>
        private void PromptRestart(bool statusCheckBox)
        {
            Console.WriteLine("[SUCCESS] Настройка UseProxy сохранена: " + statusCheckBox.ToString());
            var result = ShowCustomDialog(
                text: "Для включения/выключения прокси необходимо перезапустить приложение. Перезапустить сейчас?",
                yesText: "Да",
                noText: "Отмена"
                );

            switch (result)
            {
                case CustomDialog.DialogChoice.Yes:
                    Console.WriteLine("[ACTION] Пользователь согласился на перезапуск для прокси. Выполняется перезапуск приложения...");
                    RestartApplication();
                    break;

                case CustomDialog.DialogChoice.No:
                    Console.WriteLine("[INFO] Пользователь отказался от перезапуска для прокси. Изменения вступят в силу позже.");
                    break;

                default:
                    Console.WriteLine("[WARN] Неизвестный выбор в диалоге перезапуска для прокси.");
                    break;
            }
        }
    }
}
