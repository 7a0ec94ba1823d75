/*
 * Main launcher window. On load it blurs itself, starts a server-online refresh every ten seconds,
 * and runs a file check that downloads game files the manifests describe but the game folder lacks
 * or holds wrongly. A check runs RunGameCheckAsync, then StartGameCheckAsync, then
 * LoadManifestsAsync (once, cached in _manifests), then FindFilesToDownload on a worker thread,
 * and finally DownloadFilesAsync, which feeds each file to a Downloader that shares one pause
 * event. The Pause and Resume buttons reset and set that event and keep _currentDownloadState in
 * step, which other windows read. After a successful check the game can be started with the saved
 * nickname and server address.
 */
using BrasaRio.Helpers;
using SettingsLauncher;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace BrasaRio
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Goes back to None in StartGameCheckAsync's finally block, also after a failed check.
        /// </summary>
        public enum DownloadState { None, Downloading, Paused }
        /// <summary>
        /// Read by SettingsWindow and ChangeGame, which refuse their actions while it is
        /// Downloading.
        /// </summary>
        public DownloadState _currentDownloadState = DownloadState.None;

        /// <summary>
        /// The proxy setting is read once here, which is why SettingsWindow asks for a restart
        /// after changing it.
        /// </summary>
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = Properties.Settings.Default.UseProxy });
        /// <summary>
        /// Loaded on the first check and kept until ResetGameManifest.
        /// </summary>
        private List<GameManifest> _manifests;
        /// <summary>
        /// Created anew and set for each download run and passed to every Downloader of that run.
        /// The Pause button resets it and Resume sets it. It is null until the first download,
        /// hence the null-conditional calls in those handlers.
        /// </summary>
        private AsyncManualResetEvent _pauseEvent;
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so the refresh it starts is given the window's
        /// controls and Dispatcher from that thread.
        /// </summary>
        private readonly DispatcherTimer _onlineTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
        private readonly Storyboard _showProgressBar;

        public MainWindow()
        {
            InitializeComponent();
            // The storyboard is started from code without a name scope, so it gets its target here.
            _showProgressBar = (Storyboard)FindResource("ShowProgressBarStoryboard");
            Storyboard.SetTarget(_showProgressBar, progressLoadGame);

            LoadNicknames();
            ClassicRadio.IsChecked = Settings.GetLastSelectedServer() == Settings.ServerType.Classic;
            // ClassicRadio was just given a plain true or false, so NewEraRadio gets the opposite,
            // and the saved server ends up as the only checked radio.
            NewEraRadio.IsChecked = !ClassicRadio.IsChecked;
            _onlineTimer.Tick += async (s, e) => await UpdateServerOnlineAsync();
        }

        /// <summary>
        /// Evaluated on every access. IsChecked is bool?, so == true treats an unchecked or null
        /// Classic radio as New Era.
        /// </summary>
        private string SelectedServerAddress => ClassicRadio.IsChecked == true ? Settings.api1 : Settings.api2;

        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowBlurHelper.EnableBlur(this);
            _onlineTimer.Start();
            // Not awaited, so the first online figure appears while the file check below runs,
            // instead of after the first ten-second tick.
            _ = UpdateServerOnlineAsync();
            // Unforced and with skipGameStart, so loading only checks and downloads. A missing
            // gta_sa.exe just shows Install, and the game is started only from Play.
            await RunGameCheckAsync(isForceReload: false, skipGameStart: true);
        }

        /// <summary>
        /// App receives the CancelEventArgs, so whether this window really closes is settled there.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            ((App)Application.Current).HandleClosing(this, e);
        }

        private void LoadNicknames()
        {
            // The drop-down shows names only. Text is then set separately, so the last used
            // nickname appears even if it is not in the list.
            NicknameBox.ItemsSource = Settings.GetNicknames().Select(n => n.Name).ToList();
            NicknameBox.Text = Settings.GetLastUsedNickname();
        }

        private Task UpdateServerOnlineAsync()
        {
            return ServerOnlineService.UpdateServerOnlineAsync(SelectedServerAddress, OnlineText, OnlineBar, PingText, Dispatcher);
        }

        private async void ServerRadio_Checked(object sender, RoutedEventArgs e)
        {
            // The constructor sets the saved server before the window loads; only a user's change
            // is saved.
            if (!IsLoaded) return;
            Settings.SetLastSelectedServer(ClassicRadio.IsChecked == true ? Settings.ServerType.Classic : Settings.ServerType.NewEra);
            // Refreshes at once for the newly chosen server rather than waiting for the next timer
            // tick.
            await UpdateServerOnlineAsync();
        }

        private void BtnPlayers_Click(object sender, RoutedEventArgs e)
        {
            // The page empties the Frame itself when it closes.
            PlayersFrame.Navigate(new UsersOnlinePage(PlayersFrame, SelectedServerAddress));
        }

        /// <summary>
        /// Starts gta_sa.exe of the game folder on the chosen server with the nickname from
        /// NicknameBox. true is the Classic server (Settings.api1), false New Era (Settings.api2).
        /// </summary>
        public void StartGame(bool isClassic)
        {
            // Trimming first means a nickname of only spaces counts as empty and is refused.
            string nickname = NicknameBox.Text.Trim();
            if (string.IsNullOrEmpty(nickname))
            {
                ErrorDialog.Show(this, "Введите никнейм.");
                return;
            }

            Settings.AddNickname(nickname);
            Settings.SetLastUsedNickname(nickname);
            Settings.SetLastSelectedServer(isClassic ? Settings.ServerType.Classic : Settings.ServerType.NewEra);
            // Reloaded after saving so the drop-down includes the nickname just used.
            LoadNicknames();

            // The address is expected as host:port, so "host:7777" splits into host and 7777. An
            // address without a colon makes address[1] throw inside the try below, and that is
            // shown as a launch error.
            string[] address = (isClassic ? Settings.api1 : Settings.api2).Split(':');
            string gameExe = Path.Combine(Settings.GameFolder, "gta_sa.exe");
            if (!File.Exists(gameExe))
            {
                Console.WriteLine($"[ERROR] Не найден файл игры: {gameExe}");
                ErrorDialog.Show(this, "Файл игры gta_sa.exe не найден. Выполните проверку файлов.");
                return;
            }

            try
            {
                // With UseShellExecute false the exe is started directly, with the game folder as
                // its current directory, so it resolves its own files from there.
                Process.Start(new ProcessStartInfo(gameExe, $"-c -n {nickname} -h {address[0]} -p {address[1]}")
                {
                    WorkingDirectory = Settings.GameFolder,
                    UseShellExecute = false
                });
                Console.WriteLine($"[INFO] Игра запущена: {nickname} -> {address[0]}:{address[1]}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[ERROR] Не удалось запустить игру: {ex.Message}");
                ErrorDialog.Show(this, $"Не удалось запустить игру: {ex.Message}");
            }
        }

        /// <summary>
        /// Checks the game files against the manifests and downloads what is missing or wrong.
        /// Without isForceReload a missing gta_sa.exe only shows the install button. A failure is
        /// shown in the window and thrown on to the caller.
        /// </summary>
        public async Task StartGameCheckAsync(bool isForceReload, bool skipGameStart)
        {
            BtnPlay.Visibility = Visibility.Collapsed;
            BtnInstall.Visibility = Visibility.Collapsed;
            // All three action buttons are hidden for the whole check, so none of them can start a
            // second check until this one ends.
            BtnReload.Visibility = Visibility.Collapsed;
            LoadSpinner.Visibility = Visibility.Visible;
            progressLoadGame.Visibility = Visibility.Visible;
            progressLoadGame.IsIndeterminate = true;
            _showProgressBar.Begin();
            textLoaderPrint.Text = "Проверка файлов...";

            string gameFolder = Settings.GameFolder;
            // This early return skips the finally block below, which is why the spinner is hidden
            // here by hand.
            if (!isForceReload && !File.Exists(Path.Combine(gameFolder, "gta_sa.exe")))
            {
                Console.WriteLine($"[INFO] Игра не установлена в {gameFolder}");
                textLoaderPrint.Text = "Игра не установлена";
                progressLoadGame.Visibility = Visibility.Collapsed;
                BtnInstall.Visibility = Visibility.Visible;
                App.IsGameReady = false;
                ((App)Application.Current).UpdateTrayMenuState();
                LoadSpinner.Visibility = Visibility.Collapsed;
                return;
            }

            try
            {
                // Only a successful load is cached. If loading throws, _manifests stays null and
                // the next check fetches again.
                if (_manifests == null)
                    _manifests = await LoadManifestsAsync();

                // MD5 hashing and file deletion run on a thread-pool thread, so large files do not
                // freeze the window. Only the resulting list comes back to the UI thread.
                var files = await Task.Run(() => FindFilesToDownload(gameFolder, isForceReload));
                if (files.Count > 0)
                    await DownloadFilesAsync(gameFolder, files);

                // Set to 100 also when nothing had to be downloaded.
                progressLoadGame.Value = 100;
                textLoaderPrint.Text = "Игра готова к запуску";
                App.IsGameReady = true;
                ((App)Application.Current).UpdateTrayMenuState();
                BtnPlay.Visibility = Visibility.Visible;
                Console.WriteLine("[INFO] Проверка файлов завершена.");
            }
            catch (Exception ex)
            {
                BtnReload.Visibility = Visibility.Visible;
                textLoaderPrint.Text = ex.Message;
                // Rethrown after updating the window, so the caller can report the error. The
                // StartGame call below is then never reached.
                throw;
            }
            finally
            {
                _currentDownloadState = DownloadState.None;
                LoadSpinner.Visibility = Visibility.Collapsed;
                BtnPause.Visibility = Visibility.Collapsed;
                BtnResume.Visibility = Visibility.Collapsed;
                progressLoadGame.IsIndeterminate = false;
            }

            // Reached only after a successful check, because the catch always rethrows.
            if (!skipGameStart)
                StartGame(Settings.GetLastSelectedServer() == Settings.ServerType.Classic);
        }

        private async Task<List<GameManifest>> LoadManifestsAsync()
        {
            // Case-insensitive matching lets the manifest JSON use either lower-case or PascalCase
            // keys for GameManifest's properties.
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var manifests = new List<GameManifest>();
            foreach (var url in Settings.GetActiveManifests())
            {
                Console.WriteLine($"[INFO] Загрузка манифеста: {url}");
                // Manifests are fetched one after another. An HTTP or JSON error stops the whole
                // load and propagates to StartGameCheckAsync.
                string json = await client.GetStringAsync(url);
                manifests.Add(JsonSerializer.Deserialize<GameManifest>(json, options));
            }
            return manifests;
        }

        /// <summary>
        /// None checks only for missing files, Partial also compares sizes, Full (or a forced
        /// reload) also compares MD5. Switched-off mods are left out and deleted when present. A
        /// file shorter than the manifest is kept for Downloader to resume; any other mismatch is
        /// deleted first.
        /// </summary>
        private List<GameFile> FindFilesToDownload(string gameFolder, bool isForceReload)
        {
            var checkType = Settings.GetCheckGameType();
            bool compareChecksum = isForceReload || checkType == Settings.GameCheckType.Full;
            // Partial gives compareSize true and compareChecksum false. Full or a forced reload
            // sets both to true. None leaves both false, so only missing files are listed.
            bool compareSize = compareChecksum || checkType == Settings.GameCheckType.Partial;
            // Full, case-insensitive paths let "mods/x.asi" in settings match "Mods\X.asi" in a
            // manifest, because GetFullPath normalises separators and ".." segments on both sides.
            var disabledMods = new HashSet<string>(
                Settings.GetMods().Where(m => !m.IsEnabled).Select(m => Path.GetFullPath(Path.Combine(gameFolder, m.FilePath))),
                StringComparer.OrdinalIgnoreCase);

            var result = new List<GameFile>();
            // A manifest with null Files contributes nothing instead of throwing.
            foreach (var file in _manifests.SelectMany(m => m.Files ?? new List<GameFile>()))
            {
                string target = Path.GetFullPath(Path.Combine(gameFolder, file.Path));
                if (disabledMods.Contains(target))
                {
                    if (File.Exists(target))
                    {
                        File.Delete(target);
                        Console.WriteLine($"[INFO] Удалён выключенный мод: {target}");
                    }
                    continue;
                }
                if (!File.Exists(target))
                {
                    result.Add(file);
                    continue;
                }

                long size = new FileInfo(target).Length;
                // && binds tighter than ||, so this reads compareSize && (size differs ||
                // (compareChecksum && MD5 differs)). Short-circuiting means the MD5 is computed
                // only when the sizes already match.
                bool mismatch = compareSize && (size != file.Size || compareChecksum && !string.Equals(ComputeMd5(target), file.Checksum, StringComparison.OrdinalIgnoreCase));
                if (mismatch)
                {
                    // With a manifest size of 1000, a 400-byte file is kept so its download can
                    // resume. A 1200-byte file is deleted, and so is a 1000-byte file with the
                    // wrong MD5.
                    if (size >= file.Size)
                        File.Delete(target);
                    result.Add(file);
                }
            }
            return result;
        }

        private static string ComputeMd5(string path)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                // BitConverter gives "AB-CD-…" in upper case. Removing the dashes leaves 32 hex
                // characters, and the caller's comparison ignores case, so lower-case manifest
                // checksums still match.
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
            }
        }

        private async Task DownloadFilesAsync(string gameFolder, List<GameFile> files)
        {
            _pauseEvent = new AsyncManualResetEvent();
            // Set means not paused, so the first download starts straight away.
            _pauseEvent.Set();
            var cts = new CancellationTokenSource();
            _currentDownloadState = DownloadState.Downloading;
            BtnPause.Visibility = Visibility.Visible;
            progressLoadGame.IsIndeterminate = false;

            // TotalBytes uses the manifest sizes, so it is the full size of every listed file.
            var total = new FileDownloadProgress { TotalFiles = files.Count, TotalBytes = files.Sum(f => f.Size) };
            var watch = Stopwatch.StartNew();
            foreach (var file in files)
            {
                total.CurrentFile = file.Path;
                // The bytes of finished files are captured per file. For files of 3 MB and 2 MB, a
                // report of 1 MB during the second file gives 4 MB downloaded and 1 MB remaining.
                long bytesBefore = total.DownloadedBytes;
                // Progress<T> created here on the UI thread posts its callbacks back to that
                // thread, so the lambda can set controls directly.
                var progress = new Progress<DownloadProgress>(p =>
                {
                    total.DownloadedBytes = bytesBefore + p.BytesDownloaded;
                    total.RemainingBytes = total.TotalBytes - total.DownloadedBytes;
                    // This is an average over the whole run since the stopwatch started. For
                    // example, 10 MB after 4 s is 2.5 MB/s. The Math.Max guard avoids dividing by
                    // zero on the first report.
                    total.DownloadSpeedMBps = total.DownloadedBytes / 1048576.0 / Math.Max(watch.Elapsed.TotalSeconds, 0.001);
                    progressLoadGame.Value = total.TotalPercentage;
                    // DownloadedFiles + 1 is the 1-based number of the file in progress.
                    textLoaderPrint.Text = $"Загрузка {total.DownloadedFiles + 1}/{total.TotalFiles}: {total.CurrentFile} — " +
                        $"осталось {total.RemainingBytes / 1048576.0:0.0} МБ ({total.DownloadSpeedMBps:0.0} МБ/с)";
                });

                var downloader = new Downloader(client, file.Url, Path.Combine(gameFolder, file.Path), _pauseEvent, cts.Token);
                await downloader.DownloadAsync(progress);
                // After each file the total is pinned to the manifest size, so the next file
                // starts from the exact sum of all finished files.
                total.DownloadedBytes = bytesBefore + file.Size;
                total.DownloadedFiles++;
                Console.WriteLine($"[INFO] Загружен файл: {file.Path}");
            }
        }

        /// <summary>
        /// Forgets the loaded manifests, so the next check reads them again for the new game
        /// folder.
        /// </summary>
        public void ResetGameManifest()
        {
            _manifests = null;
            App.IsGameReady = false;
            ((App)Application.Current).UpdateTrayMenuState();

            // The buttons follow whether gta_sa.exe exists in the current folder. Play can show
            // without a check, and clicking it runs a check that reloads the manifests.
            bool installed = File.Exists(Path.Combine(Settings.GameFolder, "gta_sa.exe"));
            BtnReload.Visibility = Visibility.Collapsed;
            BtnInstall.Visibility = installed ? Visibility.Collapsed : Visibility.Visible;
            BtnPlay.Visibility = installed ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The window's own callers of the check: an error is logged and shown here.
        /// </summary>
        private async Task RunGameCheckAsync(bool isForceReload, bool skipGameStart)
        {
            try
            {
                // Catches what StartGameCheckAsync rethrows, so the async void handlers that call
                // this never let an exception escape.
                await StartGameCheckAsync(isForceReload, skipGameStart);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[ERROR] Ошибка при проверке файлов: {ex.Message}");
                ErrorDialog.Show(this, $"Ошибка при проверке файлов: {ex.Message}");
            }
        }

        private async void BtnPlay_Click(object sender, RoutedEventArgs e)
        {
            // Unforced check, then a game start if the check succeeds.
            await RunGameCheckAsync(isForceReload: false, skipGameStart: false);
        }

        private async void BtnInstall_Click(object sender, RoutedEventArgs e)
        {
            // Forced, so the exe-missing shortcut is skipped and every file is compared by size
            // and MD5.
            await RunGameCheckAsync(isForceReload: true, skipGameStart: true);
        }

        private async void BtnReload_Click(object sender, RoutedEventArgs e)
        {
            await RunGameCheckAsync(isForceReload: true, skipGameStart: true);
        }

        private void BtnPause_Click(object sender, RoutedEventArgs e)
        {
            // Null until the first download run has created the event.
            _pauseEvent?.Reset();
            _currentDownloadState = DownloadState.Paused;
            BtnPause.Visibility = Visibility.Collapsed;
            BtnResume.Visibility = Visibility.Visible;
            // Resume does not restore this text. The next progress report overwrites it.
            textLoaderPrint.Text = "Загрузка приостановлена";
        }

        private void BtnResume_Click(object sender, RoutedEventArgs e)
        {
            _pauseEvent?.Set();
            _currentDownloadState = DownloadState.Downloading;
            BtnResume.Visibility = Visibility.Collapsed;
            BtnPause.Visibility = Visibility.Visible;
        }

        private void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            // Modeless: the settings window hides itself while this window checks or deletes.
            new SettingsWindow(this) { Owner = this }.Show();
        }

        private void BtnFeedback_Click(object sender, RoutedEventArgs e)
        {
            // Modal, so the main window is blocked until feedback is closed.
            new FeedbackWindow { Owner = this }.ShowDialog();
        }

        private void BtnMobile_Click(object sender, RoutedEventArgs e)
        {
            MobileInfoWindow.Show(this);
        }

        private void BtnAuth_Click(object sender, RoutedEventArgs e)
        {
            new AuthWindow { Owner = this }.ShowDialog();
        }

        private void BtnBirthday_Click(object sender, RoutedEventArgs e)
        {
            new HappyBithday { Owner = this }.Show();
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // WPF's DragMove throws unless the left button is down, hence the state check.
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
