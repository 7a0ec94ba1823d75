/*
 * Before startup, the static constructor does one of two things. If the program sits under a
 * Program Files folder without admin rights, it relaunches itself elevated. Otherwise it sends
 * debug and console output to log files and raises the default frame rate of every animation
 * Timeline to 240. OnStartup then holds a named mutex so only one instance runs, builds a tray
 * icon and menu, and copies color strings from settings into application resources as Color and
 * brush pairs. The static IsGameReady flag is read by the tray Play items at click time and copied
 * into their Enabled state by UpdateTrayMenuState. Closing the main window only hides it through
 * HandleClosing until ExitApp sets _reallyExit, after optionally killing running gta_sa processes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WinFormsRenderer = System.Windows.Forms.ToolStripProfessionalRenderer;
using System.Windows.Controls;
using Forms = System.Windows.Forms;
using Drawing = System.Drawing;
using MessageBox = System.Windows.MessageBox;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace BrasaRio
{
    public partial class App : Application
    {
        /// <summary>
        /// Static, so the mutex object stays referenced for the whole process; when createdNew is
        /// true this instance owns it.
        /// </summary>
        private static Mutex _mutex = null;
        /// <summary>
        /// The same string is both the single-instance key and the tray tooltip text, so changing
        /// it changes both.
        /// </summary>
        private const string MutexName = "CYDAREL Launcher";
        private Forms.NotifyIcon _notifyIcon;
        /// <summary>
        /// Set only in ExitApp; while it is false, HandleClosing cancels every close request and
        /// hides the window instead.
        /// </summary>
        private bool _reallyExit = false;
        /// <summary>
        /// Read at click time by the tray Play handlers, so the menu works even if
        /// UpdateTrayMenuState has not been called yet.
        /// </summary>
        public static bool IsGameReady { get; set; } = false;
        /// <summary>
        /// Passed to ShowWindow so a minimized or maximized window returns to its normal size and
        /// position.
        /// </summary>
        private const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// The static field initializer runs before the static constructor body, so the install
        /// folder is ready for the protected-folder check.
        /// </summary>
        static string exePath = AppDomain.CurrentDomain.BaseDirectory; // Папка установки лаунчера
        /// <summary>
        /// Runs once, before any instance member or OnStartup, so a relaunch for elevation happens
        /// before any mutex, tray icon or window exists.
        /// </summary>
        static App()
        {
            // Example: installed under the Program Files folder and not admin, the program
            // relaunches with runas; installed elsewhere, or already elevated, it takes the
            // logging branch.
            if (IsInProtectedFolder(exePath) && !IsRunningAsAdmin()) // Отдельная проверка для admin-прав
            {
                // Restarts the same executable file; the current command-line arguments are not
                // passed on.
                var psi = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName)
                {
                    UseShellExecute = true,
                    Verb = "runas" // Запрос прав администратора
                };
                try
                {
                    // If the user accepts the UAC prompt, an elevated copy starts and this process
                    // ends at once; if the prompt is declined, Process.Start throws and the catch
                    // runs.
                    Process.Start(psi);
                    Environment.Exit(0); // Закрываем текущий процесс
                }
                catch
                {
                    // The unelevated process ends whether elevation succeeded or not.
                    Environment.Exit(0); // Выйти, если UAC отклонен
                    return;
                }
            }
            else
            {
                // Debug лог
                var logFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "debug_log.txt");
                var listener = new TimestampedTraceListener(logFile);
                Debug.Listeners.Add(listener);
                // AutoFlush sends each Debug line to debug_log.txt immediately instead of holding
                // it in a buffer.
                Debug.AutoFlush = true;
                // Перенаправление console в файл
                var logPath = "console.log";
                // The writer saves the current Console.Out before SetOut replaces it, so console
                // text still reaches the old stream as well as the file.
                var consoleWriter = new ConsoleToFileWriter(logPath);
                Console.SetOut(consoleWriter);

                // Глобальное увеличение FPS для анимаций
                Timeline.DesiredFrameRateProperty.OverrideMetadata(
                    typeof(Timeline),
                    new FrameworkPropertyMetadata { DefaultValue = 240 }
                );
            }

        }
        protected override void OnStartup(StartupEventArgs e)
        {

            // Проверяем мьютекс на наличие запуска лаунчера
            _mutex = new Mutex(true, MutexName, out bool createdNew);
            // A second launch finds the mutex already held. It brings the running instance forward
            // and shuts down before any tray icon is created.
            if (!createdNew)
            {
                ActivateOtherWindow(); // Поднимаем уже запущенный экземпляр лаунчера
                // OnExit still runs after this with _notifyIcon null, which its null-conditional
                // Dispose handles.
                Shutdown(); // Закрываем текущий экземпляр
                return;
            }

            // The same settings object is read for the tray renderer choice and for the resource
            // colors set at the end.
            var settings = BrasaRio.Properties.Settings.Default;
            // Создаём tray icon
            _notifyIcon = new Forms.NotifyIcon()
            {
                Icon = new Drawing.Icon("dsvgd.ico"),
                Visible = true,
                Text = MutexName
            };

            Forms.ContextMenuStrip trayMenu = new Forms.ContextMenuStrip();
            // Only an exact case-insensitive match of the stored primary color string selects
            // SolidDarkRenderer. Any other string, even one naming the same color in another form,
            // gets the standard renderer.
            if (settings.PrimaryColor.Equals("#FF1E1E1E", StringComparison.OrdinalIgnoreCase))
            {
                // Для темной — используем свой рендерер
                trayMenu.Renderer = new SolidDarkRenderer();
            }
            else
            {
                // Иначе обычный профессиональный
                trayMenu.Renderer = new Forms.ToolStripProfessionalRenderer();
            }

            // Пункт выпадающего меню "Начать играть"
            var playMenu = new Forms.ToolStripMenuItem("Начать игру");

            // Classic calls StartGame(true) and New Era calls StartGame(false). If the main window
            // is not a MainWindow, the null-conditional call does nothing.
            var classicItem = new Forms.ToolStripMenuItem("Classic", null, (s, ev) =>
            {
                if (IsGameReady)
                {
                    (
                        Current.MainWindow as MainWindow
                    )?.StartGame(true);
                }
                else
                {
                    // Shown instead of starting the game while IsGameReady is false; once
                    // UpdateTrayMenuState has disabled the items, clicks no longer reach this.
                    MessageBox.Show("Игра ещё не готова к запуску. Выполните проверку файлов.");
                }
            });

            var newEraItem = new Forms.ToolStripMenuItem("New Era", null, (s, ev) =>
            {
                if (IsGameReady)
                {
                    (
                        Current.MainWindow as MainWindow
                    )?.StartGame(false);
                }
                else
                {
                    MessageBox.Show("Игра ещё не готова к запуску. Выполните проверку файлов.");
                }
            });
            // Classic is added first, so it appears above New Era in the submenu.
            playMenu.DropDownItems.Add(classicItem);

            playMenu.DropDownItems.Add(newEraItem);

            // --- сборка всего меню ---
            trayMenu.Items.Add(playMenu);
            // UseShellExecute hands the URL to the shell, which opens it in the default browser.
            trayMenu.Items.Add("Открыть сайт", null, (s, ev) =>
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://launcher-site.example/") { UseShellExecute = true });
            });
            trayMenu.Items.Add("Открыть форум", null, (s, ev) =>
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://forum.launcher-site.example/") { UseShellExecute = true });
            });
            trayMenu.Items.Add("Показать / Скрыть", null, (s, ev) =>
            {
                ToggleMainWindow();
            });
            trayMenu.Items.Add("Выйти", null, (s, ev) =>
            {
                ExitApp();
            });

            _notifyIcon.ContextMenuStrip = trayMenu;
            // Double-clicking the icon does the same as the Show / Hide menu item.
            _notifyIcon.DoubleClick += (s, ev) =>
            {
                ToggleMainWindow();
            };

            // Stores a Color and a SolidColorBrush of that color under two keys, so resources can
            // be bound either way. A color string that ColorConverter cannot parse throws out of
            // OnStartup.
            void SetColorAndBrush(string colorKey, string brushKey, string colorValue)
            {
                // Example: "#80FF0000" parses to alpha 128, red 255, green 0 and blue 0.
                var color = (Color)ColorConverter.ConvertFromString(colorValue);
                Current.Resources[colorKey] = color;
                Current.Resources[brushKey] = new SolidColorBrush(color);
            }

            // Включаем TLS 1.2 и TLS 1.3
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
            
            // base.OnStartup raises the Startup event; the color resources are assigned after that
            // event has run.
            base.OnStartup(e);

            // Resource key names are literal strings that resource lookups must match exactly,
            // including names such as ThirdyColor.
            SetColorAndBrush("PrimaryColor", "PrimaryBrush", settings.PrimaryColor);
            SetColorAndBrush("PrimaryColorAlpha", "PrimaryBrushAlpha", settings.PrimaryColorAlpha);
            SetColorAndBrush("SecondaryColor", "SecondaryBrush", settings.SecondaryColor);
            SetColorAndBrush("SelectColor", "SelectBrush", settings.SelectColor);
            SetColorAndBrush("ThirdyColor", "ThirdyBrush", settings.ThirdyColor);
            SetColorAndBrush("TextColor", "TextBrush", settings.TextColor);
            SetColorAndBrush("TextLightColor", "TextLightBrush", settings.TextLightColor);
            SetColorAndBrush("AccentColor", "AccentBrush", settings.AccentColor);
            SetColorAndBrush("ControlColor", "ControlBrush", settings.ControlColor);
            SetColorAndBrush("HighlightColor", "HighlightBrush", settings.HighlightColor);
            SetColorAndBrush("HighlightColorAdvance", "HighlightBrushAdvance", settings.HighlightColorAdvance);
            SetColorAndBrush("PrimaryTopColor", "PrimaryTopBrush", settings.PrimaryTopColor);
            SetColorAndBrush("PrimaryTopAlphaColor", "PrimaryTopAlphaBrush", settings.PrimaryTopAlphaColor);
            SetColorAndBrush("SecondaryAlphaColor", "SecondaryAlphaBrush", settings.SecondaryAlphaColor);
        }

        /// <summary>
        /// Метод, который вызывается после проверки/загрузки/обновления
        /// и у нас становится доступным IsGameReady = true.
        /// Тут же обновляем трей-меню.
        /// </summary>
        public void UpdateTrayMenuState()
        {
            // Does nothing before OnStartup has built the tray menu, and in the second-instance
            // path where no icon is ever created.
            if (_notifyIcon?.ContextMenuStrip != null)
            {
                // Пройтись по трей-меню до пункта "Начать игру"
                foreach (Forms.ToolStripMenuItem item in _notifyIcon.ContextMenuStrip.Items)
                {
                    // The Play item is found by its display text, so renaming it in OnStartup
                    // needs the same change here. The foreach casts every top-level item to
                    // ToolStripMenuItem, which holds for the items added in OnStartup but would
                    // throw for a separator.
                    if (item.Text == "Начать игру")
                    {
                        foreach (Forms.ToolStripMenuItem subItem in item.DropDownItems)
                        {
                            // A disabled item ignores clicks, so while IsGameReady is false the
                            // handlers and their message box are not reached.
                            subItem.Enabled = IsGameReady;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Поднимаем окно уже запущенного экземпляра лаунчера
        /// </summary>
        private void ActivateOtherWindow()
        {

            if (Current.MainWindow != null)
            {
                // Dispatcher.Invoke runs the show, restore and activate steps on the window's own
                // UI thread.
                Current.MainWindow.Dispatcher.Invoke(() =>
                {
                    Current.MainWindow.Show();
                    Current.MainWindow.WindowState = WindowState.Normal;
                    Current.MainWindow.Activate();
                });
            }
            // Если окно не доступно, то его надо активировать из другого процесса:
            var currentProcess = Process.GetCurrentProcess();
            // Searches for other processes with the same executable name; this search also runs
            // after the branch above.
            var allProcesses = Process.GetProcessesByName(currentProcess.ProcessName);

            foreach (var process in allProcesses)
            {
                // Пропускаем текущий процесс
                if (process.Id == currentProcess.Id)
                    continue;

                // MainWindowHandle is zero when that process has no visible top-level window, for
                // example while the launcher is hidden to the tray, and then nothing is restored.
                IntPtr hWnd = process.MainWindowHandle;
                if (hWnd != IntPtr.Zero)
                {
                    ShowWindow(hWnd, SW_RESTORE); // Поднимаем окно
                    SetForegroundWindow(hWnd);   // Делаем окно активным
                }
                // The loop stops after the first other process it finds, whether or not that
                // process had a window.
                break;
            }
        }
        /// <summary>
        /// Decides by Visibility alone. A visible window, even a minimized one, is hidden; a hidden
        /// window is shown, restored to normal and activated.
        /// </summary>
        private void ToggleMainWindow()
        {
            var mw = Current.MainWindow;
            if (mw == null) return;

            if (mw.Visibility == Visibility.Visible)
            {
                mw.Hide();
            }
            else
            {
                mw.Show();
                mw.WindowState = WindowState.Normal;
                mw.Activate();
            }
        }

        /// <summary>
        /// Полный выход
        /// </summary>
        private async void ExitApp()
        {
            // Проверяем, запущен ли процесс gta_sa
            var gtaProcesses = Process.GetProcessesByName("gta_sa");
            // ExitApp contains no await, so despite async void it runs synchronously on the UI
            // thread. Confirmation is asked only when at least one gta_sa process exists.
            if (gtaProcesses.Any())
            {
                var dlg = DialogHelper.ShowCustomDialog(
                    Current.MainWindow,
                    "Игра сейчас запущена.\nЕсли вы закроете лаунчер, игра будет принудительно завершена.\n\nВы действительно хотите выйти?",
                    "Да, точно",
                    "Отмена"
                );
                // Any choice other than Yes, including closing the dialog, leaves the launcher and
                // the game running.
                if (dlg != CustomDialog.DialogChoice.Yes)
                {
                    return; // Не выходим, если нажали "Отмена"
                }

                // Завершаем процесс игры
                try
                {
                    // Lists the processes again instead of reusing gtaProcesses, so game processes
                    // that started or ended while the dialog was open are handled.
                    foreach (var gtaProcess in Process.GetProcessesByName("gta_sa"))
                    {
                        try
                        {
                            // Kill, then wait at most 3000 ms. If one process fails, the error is
                            // logged and the loop goes on to the next one.
                            gtaProcess.Kill();
                            gtaProcess.WaitForExit(3000);
                            Console.WriteLine($"[ExitApp] Убит процесс gta_sa Id={gtaProcess.Id}");
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"[ExitApp] Ошибка при убийстве процесса gta_sa: {ex.Message}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"[ExitApp] Ошибка завершения игры: {ex.Message}");
                }
            }

            // Must be set before Shutdown so HandleClosing lets the main window close instead of
            // hiding it.
            _reallyExit = true;
            // Hiding the icon before Dispose removes it from the tray at once.
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
            Current.Shutdown();
        }

        /// <summary>
        /// Hides and disposes the tray icon when the Exit event is raised; OnExit disposes it as
        /// well.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Null-conditional because the second-instance path shuts down before the tray icon
            // exists.
            _notifyIcon?.Dispose();
            base.OnExit(e);
        }

        // Если кто-то захочет закрыть главное окно крестиком — хотим свернуть
        public void HandleClosing(Window window, CancelEventArgs e)
        {
            // Until ExitApp runs, a close request is cancelled and the window is only hidden, so
            // the tray icon stays the way to bring it back.
            if (!_reallyExit)
            {
                e.Cancel = true;
                window.Hide();
            }
        }
        static bool IsInProtectedFolder(string path)
        {
            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

            // Normalizes the path to exactly one trailing separator, so the folder itself and
            // anything under it match, but a sibling folder with a longer name does not. Example:
            // "C:\Program Files" becomes "C:\Program Files\", which matches; "C:\Program FilesX\"
            // does not.
            string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(programFiles + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) ||
                   fullPath.StartsWith(programFilesX86 + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True only when the current token is in the Administrators role, which under UAC means
        /// the process is running elevated.
        /// </summary>
        static bool IsRunningAsAdmin()
        {
            var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            var principal = new System.Security.Principal.WindowsPrincipal(identity);
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }
    }
}
