/*
 * Collects a name, contact and message from the user. It bundles the application's console.log,
 * settings.json, a block of system information and report metadata into one temporary UTF-8 file,
 * then posts it all as a multipart form. SendFeedback_Click drives the whole flow: it validates
 * the input, locks the buttons, builds the file, uploads it and shows a result dialog. Its finally
 * block releases the upload stream, deletes the temporary file and unlocks the buttons. The other
 * handlers close or drag the borderless window, turn on blur after loading, and grow the message
 * box to fit its text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using BrasaRio.Helpers;

namespace BrasaRio
{
    public partial class FeedbackWindow : Window
    {
        /// <summary>
        /// Target of the single POST made in SendFeedback_Click.
        /// </summary>
        private static readonly string ApiUrl = "https://feedback.example/api/create_report.php";

        public FeedbackWindow()
        {
            InitializeComponent();
            Loaded += FeedbackWindow_Loaded;
        }

        /// <summary>
        /// Runs once the window is loaded, so Activate and Focus bring an already shown window to
        /// the foreground before blur is turned on.
        /// </summary>
        private void FeedbackWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.Activate();
            this.Focus();

            // Включить эффект стекла
            WindowBlurHelper.EnableBlur(this);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void SendFeedback_Click(object sender, RoutedEventArgs e)
        {
            string name = NameBox.Text.Trim();
            string contact = ContactBox.Text.Trim();
            string message = MessageBox.Text.Trim();

            // Declared outside the try so the finally block can release the upload stream even
            // when the POST throws.
            FileStream uploadFs = null;

            // Validation happens before the buttons are disabled, so this early return leaves the
            // window fully usable.
            if (string.IsNullOrWhiteSpace(name) ||
                string.IsNullOrWhiteSpace(contact) ||
                string.IsNullOrWhiteSpace(message))
            {
                ErrorDialog.Show(this, "Заполните все поля перед отправкой.");
                return;
            }

            SendButton.IsEnabled = false;
            CancelButton.IsEnabled = false;
            Cursor = Cursors.Wait;

            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string logFilePath = Path.Combine(baseDir, "console.log");
            string settingsPath = Path.Combine(baseDir, "settings.json");
            // The "N" format gives 32 hex digits without hyphens, so each report gets its own temp
            // file name.
            string tempLogPath = Path.Combine(Path.GetTempPath(), $"feedback_{Guid.NewGuid():N}.log");

            try
            {
                // Писать всё в один временный файл (UTF8)
                using (var writer = new StreamWriter(tempLogPath, append: false, encoding: Encoding.UTF8))
                {
                    // Reused for both source files; each read replaces the previous text.
                    string fileText = null;

                    // 1) console.log
                    if (File.Exists(logFilePath))
                    {
                        // Task.Run keeps the possibly large file read off the UI thread; a missing
                        // file simply omits its section.
                        fileText = await Task.Run(() => File.ReadAllText(logFilePath));
                        await writer.WriteLineAsync("===== Console Log =====");
                        await writer.WriteLineAsync(fileText);
                        await writer.WriteLineAsync();
                    }

                    // 2) settings.json
                    if (File.Exists(settingsPath))
                    {
                        fileText = await Task.Run(() => File.ReadAllText(settingsPath));
                        await writer.WriteLineAsync("===== Settings.json =====");
                        await writer.WriteLineAsync(fileText);
                        await writer.WriteLineAsync();
                    }

                    // 3) Информация о системе
                    var info = new StringBuilder();
                    // Any failure while gathering system info is written into the report as a line
                    // instead of aborting the send.
                    try
                    {
                        info.AppendLine("===== System Info =====");
                        // If RuntimeInformation throws, Environment.OSVersion stands in for the
                        // four lines above.
                        try
                        {
                            info.AppendLine("OS: " + RuntimeInformation.OSDescription);
                            info.AppendLine($"OS Architecture: {RuntimeInformation.OSArchitecture}");
                            info.AppendLine($"Process Architecture: {RuntimeInformation.ProcessArchitecture}");
                            info.AppendLine("Runtime: " + RuntimeInformation.FrameworkDescription);
                        }
                        catch
                        {
                            info.AppendLine($"OS (fallback): {Environment.OSVersion}");
                        }

                        info.AppendLine("MachineName: " + Environment.MachineName);
                        info.AppendLine("UserName: " + Environment.UserName);
                        info.AppendLine($"Is64BitOS: {Environment.Is64BitOperatingSystem}");
                        info.AppendLine($"ProcessorCount: {Environment.ProcessorCount}");

                        // GetEntryAssembly can be null in some hosts, so the executing assembly is
                        // used instead; a missing version prints "unknown".
                        var asm = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                        string appVer = asm?.GetName().Version?.ToString() ?? "unknown";
                        info.AppendLine("AppVersion: " + appVer);
                    }
                    catch (Exception exSys)
                    {
                        info.AppendLine("System info gather error: " + exSys.Message);
                    }

                    await writer.WriteLineAsync(info.ToString());
                    await writer.WriteLineAsync();

                    // 4) Метаданные
                    await writer.WriteLineAsync("===== Report Metadata =====");
                    await writer.WriteLineAsync("User: " + name);
                    await writer.WriteLineAsync("Contact: " + contact);
                    await writer.WriteLineAsync($"Date: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
                    // Leaving this using block closes the writer, which the File.OpenRead below
                    // needs in order to open the same file.
                    await writer.FlushAsync();
                }

                // Отправка
                using (var client = new HttpClient())
                {
                    using (var form = new MultipartFormDataContent())
                    {
                        form.Add(new StringContent(name), "nameuser");
                        form.Add(new StringContent(contact), "contact");
                        form.Add(new StringContent(message, Encoding.UTF8), "textMessage");

                        // Kept in uploadFs as well, so the finally block can dispose it after the
                        // request.
                        uploadFs = File.OpenRead(tempLogPath);
                        var streamContent = new StreamContent(uploadFs);
                        streamContent.Headers.Add("Content-Type", "text/plain");
                        // The third argument sends the temp file name, e.g. feedback_<32 hex>.log,
                        // as the filename of the "logfile" part.
                        form.Add(streamContent, "logfile", Path.GetFileName(tempLogPath));

                        // A non-success status does not throw here; it is handled by the else
                        // branch with the status and body shown.
                        HttpResponseMessage response = await client.PostAsync(ApiUrl, form);
                        string responseContent = await response.Content.ReadAsStringAsync();

                        if (response.IsSuccessStatusCode)
                        {
                            // "Ок" closes the window; "Назад" keeps it open with the fields
                            // intact, and the finally block re-enables the buttons for another
                            // try.
                            var result = DialogHelper.ShowCustomDialog(
                                this,
                                $"Спасибо! Ваше сообщение успешно отправлено.",
                                yesText: "Ок",
                                noText: "Назад"
                            );

                            if (result == CustomDialog.DialogChoice.Yes)
                            {
                                Close();
                                return;
                            }

                            Console.WriteLine("[WARN] Отправлен репорт успешно.");
                        }
                        else
                        {
                            var result = DialogHelper.ShowCustomDialog(
                                this,
                                $"Ошибка при отправке: {response.StatusCode}\n{responseContent}",
                                yesText: "Ок",
                                noText: "Назад"
                            );

                            if (result == CustomDialog.DialogChoice.Yes)
                            {
                                Console.WriteLine($"Ошибка при отправке: {response.StatusCode}\n{responseContent}");
                                Close();
                                return;
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // File, network and dialog errors from the whole flow land here with the same
                // close-or-stay choice.
                var result = DialogHelper.ShowCustomDialog(
                    this,
                    $"Произошла ошибка: {ex.Message}",
                    yesText: "Ок",
                    noText: "Назад"
                );

                if (result == CustomDialog.DialogChoice.Yes)
                {
                    Console.WriteLine("Произошла ошибка: " + ex.Message);
                    Close();
                    return;
                }
            }
            finally
            {
                if (uploadFs != null)
                {
                    try { uploadFs.Dispose(); } catch { }
                }

                // Cleanup failures are swallowed so they cannot hide the result dialog already
                // shown.
                try
                {
                    if (File.Exists(tempLogPath))
                    {
                        File.Delete(tempLogPath);
                    }
                }
                catch
                {
                    // очистка не критична
                }

                // Runs even after Close() and return above, restoring the controls in every path.
                SendButton.IsEnabled = true;
                CancelButton.IsEnabled = true;
                Cursor = Cursors.Arrow;
            }
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// Resizes the message box to its wrapped text height whenever the text changes.
        /// </summary>
        private void MessageBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var textBox = sender as System.Windows.Controls.TextBox;
            if (textBox == null)
                return;

            // Width left for text inside the padding; wrapping is measured against it.
            double width = textBox.ActualWidth - textBox.Padding.Left - textBox.Padding.Right;

            // The appended space gives a trailing empty line content, so its height is counted
            // too.
            var formattedText = new FormattedText(
                textBox.Text + " ",
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(textBox.FontFamily, textBox.FontStyle, textBox.FontWeight, textBox.FontStretch),
                textBox.FontSize,
                Brushes.Black,
                new NumberSubstitution(),
                1.0);

            formattedText.MaxTextWidth = width;

            // Example: text 40 high with padding 5 and 5 gives 40 + 5 + 5 + 10 = 60, before
            // clamping.
            double totalHeight = formattedText.Height + textBox.Padding.Top + textBox.Padding.Bottom + 10;

            // Clamped to the box's MinHeight and MaxHeight; with an unset MaxHeight (infinity) the
            // upper clamp never applies.
            if (totalHeight < textBox.MinHeight)
                totalHeight = textBox.MinHeight;
            if (totalHeight > textBox.MaxHeight)
                totalHeight = textBox.MaxHeight;

            textBox.Height = totalHeight;
        }
    }
}
