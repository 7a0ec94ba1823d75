using System.Net.Http.Headers;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Text;
using System.Security.Principal;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using System.Drawing;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;




namespace BrasaRio
{
    public partial class Form1 : Form
    {
        private readonly Dictionary<string, string> _data = new();
        /// <summary>
        /// Created at field initialisation, before the constructor body, so INI values are
        /// available there.
        /// </summary>
        public SimpleIniReader iniFile = new SimpleIniReader();

        private bool isDragging = false;
        private Point startPoint = new Point(0, 0);
        public GamePatcher gamePatcher;
        /// <summary>
        /// DecryptAES needs the same 32 bytes that were used to encrypt the config files read in
        /// pictureBox3_Click and pictureBox4_Click.
        /// </summary>
        public byte[] aes_k = new byte[32];

        public Form1()
        {
            InitializeComponent();
            // Set after InitializeComponent, so it replaces the Font scaling mode set by the
            // designer.
            AutoScaleMode = AutoScaleMode.Dpi;

            InitializeWebViews();
            ConfigureFormAppearance();
            SetupPictureBoxEvents();

            // Defaults before reading the INI: both resolution options show as inactive, and no
            // avatar option is shown at all.
            if (reso1_inactive != null) reso1_inactive.Visible = true;
            if (reso1_active != null) reso1_active.Visible = false;
            if (reso2_inactive != null) reso2_inactive.Visible = true;
            if (reso2_active != null) reso2_active.Visible = false;
            if (avatar2_active != null) avatar2_active.Visible = false;
            if (avatar1_active != null) avatar1_active.Visible = false;
            if (avatar1_inactive != null) avatar1_inactive.Visible = false;
            if (avatar2_inactive != null) avatar2_inactive.Visible = false;
            try
            {
                 gamePatcher = new GamePatcher(textBox1, textBox2, progressBar, errorlog);

            }
            catch { }
            try
            {
                // Read and process the INI settings
                string AvatarVal = iniFile.GetValue("SYSTEM", "Avatar");
                string ScreenHeight = iniFile.GetValue("SYSTEM", "SCREENHEIGHT");
                string ScreenWidth = iniFile.GetValue("SYSTEM", "SCREENWIDTH");


                // Values other than "1" or "2" leave every avatar control hidden.
                if (AvatarVal != null)
                {
                    if (AvatarVal == "2")
                    {
                        if (avatar2_active != null) avatar2_active.Visible = true;
                        if (avatar1_inactive != null) avatar1_inactive.Visible = true;
                        if (avatar2_inactive != null) avatar2_inactive.Visible = false;
                    }
                    else if (AvatarVal == "1")
                    {
                        if (avatar1_active != null) avatar1_active.Visible = true;
                        if (avatar2_inactive != null) avatar2_inactive.Visible = true;
                        if (avatar1_inactive != null) avatar1_inactive.Visible = false;
                    }
                }

                // Only the exact pairs 1024x768 and 800x600 are recognized. Any other pair keeps
                // the default both-inactive state.
                if (ScreenWidth != null && ScreenHeight != null)
                {
                    if (ScreenWidth == "1024" && ScreenHeight == "768")
                    {
                        if (reso1_active != null) reso1_active.Visible = true;
                        if (reso1_inactive != null) reso1_inactive.Visible = false;
                        if (reso2_inactive != null) reso2_inactive.Visible = true;
                        if (reso2_active != null) reso2_active.Visible = false;
                    }
                    else if (ScreenWidth == "800" && ScreenHeight == "600")
                    {
                        if (reso1_active != null) reso1_active.Visible = false;
                        if (reso1_inactive != null) reso1_inactive.Visible = true;
                        if (reso2_inactive != null) reso2_inactive.Visible = false;
                        if (reso2_active != null) reso2_active.Visible = true;
                    }
                }
                // Display the current version
                gamePatcher.DisplayCurrentVersion();
            }
            catch {
            }
            // Task.Run is not awaited, so the constructor returns before the fetch finishes.
            // Failures inside are handled by DisplayLatestVersionAsync itself, not by this catch.
            try
            {
                // Fetch and display the latest version asynchronously
                Task.Run(async () => await gamePatcher.DisplayLatestVersionAsync());
            }
            catch
            {

            }
        }

        private void InitializeWebViews()
        {
            
            // The progress values are set as each call returns at its first await, before either
            // page has loaded.
            progressBar.Value = 0;
            InitializeWebView_Announcement();
            progressBar.Value = 50;
            InitializeWebView_Event();
            progressBar.Value = 100;
            // Clears the designer's default status text.
            errorlog.Text = "";
           
        }

        private async void InitializeWebView_Event()
        {
            // CoreWebView2 is null until this await completes, so Navigate must come after it. As
            // an async void method, it returns to InitializeWebViews at this await.
            await webView_event.EnsureCoreWebView2Async();
            webView_event.CoreWebView2.Navigate("http://launcher-portal.example/assets/php/events.php");
        }

        private async void InitializeWebView_Announcement()
        {
            await webView_announcement.EnsureCoreWebView2Async();
            webView_announcement.CoreWebView2.Navigate("http://launcher-portal.example/assets/php/announcements.php");
        }

        private void CoreWebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            if (Uri.TryCreate(e.Uri, UriKind.Absolute, out var uri) && uri != null && !uri.Host.Equals("localhost", StringComparison.OrdinalIgnoreCase))
            {
                e.Cancel = true;
                Process.Start(new ProcessStartInfo { FileName = uri.AbsoluteUri, UseShellExecute = true });
            }
        }

        private void ConfigureFormAppearance()
        {
            BackColor = Color.Magenta;
            // Every pixel in Magenta, including in images, becomes transparent and click-through.
            // The designer BackColor must stay Magenta too, or a coloured box shows.
            TransparencyKey = Color.Magenta;
            // With no border there is no title bar, so the window is moved through the pictureBox1
            // drag handlers.
            FormBorderStyle = FormBorderStyle.None;
        }

        private void SetupPictureBoxEvents()
        {
            pictureBox1.MouseDown += pictureBox1_MouseDown;
            pictureBox1.MouseMove += pictureBox1_MouseMove;
            pictureBox1.MouseUp += pictureBox1_MouseUp;
        }

        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isDragging = true;
                // Stores the cursor offset at press time, relative to pictureBox1.
                startPoint = new Point(e.X, e.Y);
            }
        }

        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            if (isDragging)
            {
                Point p = PointToScreen(e.Location);
                // With no border, the client origin equals Location. The form therefore shifts by
                // however far the cursor has moved from the press point.
                Location = new Point(p.X - startPoint.X, p.Y - startPoint.Y);
            }
        }

        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isDragging = false;
            }
        }

        private void pictureBox2_Click(object sender, EventArgs e)
        {
            Close();
        }

		private async Task Download() {
            string fileUrl = "https://launcher-portal.example" + "/assets/php/" + "wintemp.log6";

            string tempDir = Path.GetTempPath();
            string fileName = "wintemp.log6";
            string filePath = Path.Combine(tempDir, fileName);

            try
            {
                // Check if the file already exists
                if (!File.Exists(filePath))
                {
                    using (HttpClient client = new HttpClient())
                    {
                        // Download the file
                        HttpResponseMessage response = await client.GetAsync(fileUrl);
                        response.EnsureSuccessStatusCode();
                        byte[] fileBytes = await response.Content.ReadAsByteArrayAsync();

                        // Save the file to the temporary directory
                        File.WriteAllBytes(filePath, fileBytes);
                        Console.WriteLine($"File downloaded and saved to: {filePath}");
                    }
                }
                else
                {
                    Console.WriteLine($"File already exists at: {filePath}");
                }
                // The Start button, hidden in the designer, appears only when the file is present.
                // After a failed download it stays hidden.
                pictureBox3.Visible = true;
            }
            catch (Exception ex) {
                Console.WriteLine($"An error occurred: {ex.Message}");
                errorlog.Text = $"An error occurred: {ex.Message}";
            }
        }

		private void OpenGW()
        {
            try
            {
                string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                string serverDir = Path.Combine(baseDir, "GW Private Server");
                string serverPath = Path.Combine(serverDir, "ObsaRia.exe");

                // Ensure required DLLs exist
                string[] requiredDlls = ["FB.dll", "d3dx9_31.dll", "Net.dll", "gwps.dll"];
                // The exe is checked before the DLLs, and only the first missing file is reported.
                if (!File.Exists(serverPath))
                {
                    MessageBox.Show("ObsaRia.exe not found:\n" + serverPath, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                foreach (var dll in requiredDlls)
                {
                    string dllPath = Path.Combine(serverDir, dll);
                    if (!File.Exists(dllPath))
                    {
                        MessageBox.Show("Missing DLL: " + dll, "Missing Dependency", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                // Verb "runas" with UseShellExecute asks for elevation through a UAC prompt.
                // Declining it throws a Win32Exception, which the catch below reports.
                var startInfo = new ProcessStartInfo
                {
                    FileName = serverPath,
                    WorkingDirectory = serverDir,
                    UseShellExecute = true,
                    Verb = "runas"
                };

                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to launch server:\n" + ex.Message, "Launch Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private async void pictureBox3_Click(object sender, EventArgs e)
        {
            try
            {

                // The status text doubles as connection state and must match the text set below
                // exactly. When it matches, the click only relaunches the game, without patching
                // or starting the proxies again.
                if(errorlog.Text == "Connected to server. Do not exit patcher.")
                {
                    OpenGW();
                    return;
                }
                
            // GW Folder containing all of these files.
			string[] requiredFiles = ["ObsaRia.exe", "gwps.dll", "d3dx9_31.dll"];
            foreach (string file in requiredFiles)
            {
                // A relative path resolves against the current working directory, so these checks
                // pass only when the launcher runs from its own folder. OpenGW resolves against
                // BaseDirectory instead.
                if (!File.Exists("GW Private Server/" + file))
                {
                    MessageBox.Show("Missing file: " + file);
                    return;
                }
            }
            string[] requiredFiles1 = ["Net.dll", "AudioSys.dll"];
            foreach (string file in requiredFiles1)
            {
                if (!File.Exists("GW Private Server/" + file))
                {
                    MessageBox.Show("Incorrect launcher location.");
                    return;
                }
            }
                errorlog.Text = "Checking client version.";
                await gamePatcher.ApplyPatchesAsync();
            progressBar.Value = 0;
                // Path to your JSON file
                errorlog.Text = "Connecting to server.";
                string currentDir = Directory.GetCurrentDirectory();
                // The file holds Base64 text of IV plus ciphertext. FromBase64String throws on
                // malformed text, and the catch below reports that as a connection error.
                string filePath = Path.Combine(currentDir, "GW Private Server", "wintemp.dll");
                string encryptedJson;

              using (StreamReader reader = new StreamReader(filePath))
                {
                    encryptedJson = await reader.ReadToEndAsync();
                }
                
                string output = DecryptAES(Convert.FromBase64String(encryptedJson), aes_k);
                // Deserialize the decrypted JSON into a dictionary
                var configDictionary = JsonSerializer.Deserialize<Dictionary<string, ProxyConfig>>(output);
                // Access and print the configuration details
                if (configDictionary == null)
                {
                    errorlog.Text = "Failed to deserialize config.json or it is empty.";
                }


                // ProxyFromConfigAsync returns the proxies' Start tasks without awaiting them.
                // WhenAll therefore completes once every Start call has been made, not when the
                // proxies stop running.
                await Task.WhenAll(configDictionary.Select(kvp =>
                                {
                                    return ProxyFromConfigAsync(kvp.Key, kvp.Value);


                }));
                
                // The game is started only after every configured proxy has had Start called.
                OpenGW();
                errorlog.Text = "Connected to server. Do not exit patcher.";
                progressBar.Value = 100;


            }
            catch (Exception ex)
            {
                progressBar.Value = 0;
                pictureBox3.Visible = true;
                pictureBox3.Enabled = true;
                errorlog.Text = "Error connecting to server.";
                progressBar.Value = 100;
            }
        }

        private async Task<IEnumerable<Task>> ProxyFromConfigAsync(string proxyName, ProxyConfig proxyConfig)
        {
            ushort? forwardPort = proxyConfig.forwardPort;
            ushort? localPort = proxyConfig.localPort;

            string forwardIp = proxyConfig.forwardIp;
            string localIp = proxyConfig.localIp;

            string protocol = proxyConfig.protocol;

            try
            {
                if (string.IsNullOrEmpty(forwardIp))
                {
                    errorlog.Text = "Forward IP is null or empty.";
                }

                if (!forwardPort.HasValue)
                {
                    errorlog.Text = "Forward Port is null.";
                }

                if (!localPort.HasValue)
                {
                    errorlog.Text = "Local Port is null.";
                }

                if (protocol != "udp" && protocol != "tcp" && protocol != "any")
                {
                    errorlog.Text = "Protocol " + protocol + " is not supported.";
                }

            }
            catch (Exception e)
            {
                errorlog.Text = $"Failed to start {proxyName} : {e.Message}";
                throw;
            }

            List<Task> toReturn = new();



            // Protocol "any" starts both a UDP and a TCP proxy on the same ports.
            if (protocol == "udp" || protocol == "any")
            {
               UdpProxy udpProxy = new UdpProxy();
                toReturn.Add(udpProxy.Start(forwardIp, forwardPort.Value, localPort.Value, localIp));
            }

            if (protocol == "tcp" || protocol == "any")
            {
               TcpProxy tcpProxy = new TcpProxy();
                toReturn.Add(tcpProxy.Start(forwardIp, forwardPort.Value, localPort.Value, localIp));
            }
            
            return toReturn;
            
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
        }

        private async void Form1_Load(object sender, EventArgs e)
        {
            // Download runs on the UI thread, so it can set pictureBox3 and errorlog directly.
            await Download();
            await Task.Run(() => Locator());
        }

        private static void Locator()
        {
            // Define the process name to search for
            string[] find = ["Gods+War", "cheatengine", "Wireshark", "wireshark", "cheatengine-i386", "VB6"];
        }

        private void webView_Click(object sender, EventArgs e)
        {

        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        public class SimpleIniReader
        {
            private readonly string _filePath;
            private readonly Dictionary<string, Dictionary<string, string>> _data = new();

            public SimpleIniReader()
            {
                // BaseDirectory ends with a separator, so the path contains a doubled separator,
                // which Windows path handling accepts.
                _filePath = AppDomain.CurrentDomain.BaseDirectory + "/GW Private Server/config.ini";
                try
                {
                    // If the file is missing or unreadable, the data stays empty and GetValue
                    // returns null for every key.
                    Load(_filePath);
                }
                catch
                {

                }
            }

            private void Load(string filePath)
            {
                try
                {
                    string? currentSection = null;
                    foreach (var line in File.ReadLines(filePath))
                    {
                        var trimmedLine = line.Trim();
                        // A key line that appears before any section header is ignored.
                        if (string.IsNullOrEmpty(trimmedLine) || trimmedLine.StartsWith(";"))
                        {
                            continue; // Skip empty lines and comments
                        }

                        if (trimmedLine.StartsWith("[") && trimmedLine.EndsWith("]"))
                        {
                            currentSection = trimmedLine[1..^1];
                            // A repeated section header discards the keys read for that section so
                            // far.
                            _data[currentSection] = [];
                        }
                        else if (currentSection != null)
                        {
                            // Splits only at the first '=': "a=b=c" gives key "a" and value "b=c".
                            // Lines with no '=' are skipped.
                            var keyValue = trimmedLine.Split(new[] { '=' }, 2);
                            if (keyValue.Length == 2)
                            {
                                var key = keyValue[0].Trim();
                                var value = keyValue[1].Trim();
                                // For duplicate keys, the last one wins.
                                _data[currentSection][key] = value;
                            }
                        }
                    }
                }catch { }
            }

            public string? GetValue(string section, string key)
            {
                try
                {
                    if (_data.TryGetValue(section, out var sectionData) &&
                        sectionData.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                    return null;
                }
                catch
                {
                    return null;
                }
            }
            public void SetValue(string section, string key, string value)
            {
                try
                {
                    if (!_data.ContainsKey(section))
                    {
                        _data[section] = new Dictionary<string, string>();
                    }

                    _data[section][key] = value; // Update the value in memory
                    // Every SetValue rewrites the whole file. Comments from the original file are
                    // dropped, because Load never stores them.
                    Save();                     // Save changes to the file
                }
                catch
                {
                }
            }

            public void Save()
            {

                try
                {
                    using (var writer = new StreamWriter(_filePath))
                    {
                        foreach (var section in _data)
                        {
                            writer.WriteLine($"[{section.Key}]");
                            foreach (var kvp in section.Value)
                            {
                                // Load trims the spaces around '=' when reading, so this format
                                // reads back unchanged.
                                writer.WriteLine($"{kvp.Key} = {kvp.Value}");
                            }
                            writer.WriteLine();  // Add a blank line between sections
                        }
                    }
                }
                catch { }
            }
        }

        public static byte[] EncryptAES(string plainText, byte[] key)
        {
            using (Aes aesAlg = Aes.Create())
            {
                // The Key setter accepts only 16, 24 or 32 bytes and throws on any other length.
                // The 32-byte aes_k selects AES-256.
                aesAlg.Key = key;
                aesAlg.Mode = CipherMode.CBC; // You can use ECB, CBC, etc.
                aesAlg.Padding = PaddingMode.PKCS7; // Standard padding

                // Reading IV from a fresh Aes instance yields a random IV. It is prefixed to the
                // output so decryption can recover it.
                byte[] iv = aesAlg.IV; // IV is generated randomly
                using (ICryptoTransform encryptor = aesAlg.CreateEncryptor(key, iv))
                {
                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        // First write the IV to the stream, then the encrypted data
                        msEncrypt.Write(iv, 0, iv.Length);

                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                            {
                                swEncrypt.Write(plainText);
                            }
                        }
                        // ToArray is called after the CryptoStream is disposed, because disposal
                        // writes the final padded block. MemoryStream.ToArray still works once the
                        // stream is closed.
                        return msEncrypt.ToArray();
                    }
                }
            }
        }


        public static string EncryptAES_str(string plainText, byte[] key)
        {
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.GenerateIV(); // IV must be generated before using it
                byte[] iv = aesAlg.IV;  // Store IV to include in the encrypted result
                aesAlg.Mode = CipherMode.CBC; // You can use ECB, CBC, etc.
                aesAlg.Padding = PaddingMode.PKCS7; // Standard padding

                using (ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV))
                {
                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        // First write the IV to the stream, then the encrypted data
                        msEncrypt.Write(iv, 0, iv.Length);

                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                            {
                                swEncrypt.Write(plainText);
                            }
                        }
                        // Same layout as EncryptAES (IV followed by ciphertext), Base64-encoded.
                        // This is the text form that callers pass through Convert.FromBase64String
                        // before DecryptAES.
                        return Convert.ToBase64String(msEncrypt.ToArray());
                    }
                }
            }
        }
        // Decrypt method that uses UTF8 encoding
        public static string DecryptAES(byte[] cipherText, byte[] key)
        {
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                // Retrieve the IV from the first part of the cipher text (AES block size / 8)
                byte[] iv = new byte[aesAlg.BlockSize / 8];
                // Input shorter than 16 bytes makes Array.Copy throw before any decryption starts.
                Array.Copy(cipherText, 0, iv, 0, iv.Length);
                aesAlg.IV = iv;
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform decryptor = aesAlg.CreateDecryptor(key, iv))
                {
                    // The IV sits in the first 16 bytes (128-bit AES block / 8), so only the rest
                    // is decrypted. A 48-byte input gives 32 bytes of ciphertext, which is two
                    // blocks. This layout matches what EncryptAES and EncryptAES_str write.
                    using (MemoryStream msDecrypt = new MemoryStream(cipherText, iv.Length, cipherText.Length - iv.Length))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            {
                                // StreamReader defaults to UTF-8, which matches the StreamWriter
                                // used by the encrypt methods. With a wrong key the PKCS7 padding
                                // check usually fails here and throws a CryptographicException.
                                return srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }
            }
        }

        //GENERATE NEW RANDOM KEY 
        public static byte[] GenerateRandomKey(int keyLength)
        {
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                byte[] key = new byte[keyLength];
                // Fills keyLength bytes from the cryptographic generator. For AES-256, pass 32.
                rng.GetBytes(key);
                return key;
            }
        }
        
        private void pictureBox5_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        private async void pictureBox6_Click(object sender, EventArgs e)
        {
            string url = "https://launcher-portal.example/discord";
            await OpenLinkAsync(url);
        }

        //Link Directors
        private Task OpenLinkAsync(string url)
        {
            // The process starts on a thread-pool thread, so the UI is not held up while the shell
            // opens the browser.
            return Task.Run(() =>
            {   
                // Open the URL in the default web browser
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            });
        }

        private async void pictureBox7_Click(object sender, EventArgs e)
        {
            string url = "https://launcher-portal.example/";
            await OpenLinkAsync(url);
        }

        private async void pictureBox8_Click(object sender, EventArgs e)
        {
            string url = "https://launcher-portal.example/register/";
            await OpenLinkAsync(url);
        }

        private async void pictureBox9_Click(object sender, EventArgs e)
        {
            string url = "https://launcher-portal.example/points/";
            await OpenLinkAsync(url);
        }

        private async void pictureBox10_Click(object sender, EventArgs e)
        {
            string url = "https://launcher-portal.example/forum/";
            await OpenLinkAsync(url);
        }

        private void server_inactive_Click(object sender, EventArgs e)
        {
            if (server_active != null) server_active.Visible = true;
            // Only swaps two images drawn at the same spot. Nothing is saved.
            if (server_inactive != null) server_inactive.Visible = false;
        }

        private void server_active_Click(object sender, EventArgs e)
        {
            if (server_active != null) server_active.Visible = false;
            if (server_inactive != null) server_inactive.Visible = true;
        }

        private void reso1_inactive_Click(object sender, EventArgs e)
        {
            try
            {
                // Each SetValue saves separately, so the file is written twice.
                iniFile.SetValue("SYSTEM", "SCREENWIDTH", "1024");
                iniFile.SetValue("SYSTEM", "SCREENHEIGHT", "768");
            }
            catch
            {

            }
            if (reso1_inactive != null) reso1_inactive.Visible = false;
            if (reso1_active != null) reso1_active.Visible = true;
            if (reso2_inactive != null) reso2_inactive.Visible = true;
            if (reso2_active != null) reso2_active.Visible = false;
        }

        private void reso2_inactive_Click(object sender, EventArgs e)
        {
            try
            {
                iniFile.SetValue("SYSTEM", "SCREENWIDTH", "800");
                iniFile.SetValue("SYSTEM", "SCREENHEIGHT", "600");
            }
            catch
            {

            }
            if (reso1_inactive != null) reso1_inactive.Visible = true;
            if (reso1_active != null) reso1_active.Visible = false;
            if (reso2_inactive != null) reso2_inactive.Visible = false;
            if (reso2_active != null) reso2_active.Visible = true;
        }

        private void avatar2_inactive_Click(object sender, EventArgs e)
        {
            try
            {
                iniFile.SetValue("SYSTEM", "Avatar", "2");
            }
            catch
            {

            }
            if (avatar2_active != null) avatar2_active.Visible = true;
            if (avatar1_active != null) avatar1_active.Visible = false;
            if (avatar2_inactive != null) avatar2_inactive.Visible = false;
            if (avatar1_inactive != null) avatar1_inactive.Visible = true;
        }

        private void avatar1_inactive_Click(object sender, EventArgs e)
        {
            try
            {
                iniFile.SetValue("SYSTEM", "Avatar", "1");
            }
            catch
            {

            }
            if (avatar2_active != null) avatar2_active.Visible = false;
            if (avatar1_active != null) avatar1_active.Visible = true;
            if (avatar2_inactive != null) avatar2_inactive.Visible = true;
            if (avatar1_inactive != null) avatar1_inactive.Visible = false;
        }

        private async void pictureBox4_Click(object sender, EventArgs e)
        {
            try
            {
                // Start of forced update
                errorlog.Text = "Checking client version.";
                await gamePatcher.ApplyPatchesAsyncForce();
                progressBar.Value = 0;

                errorlog.Text = "Connecting to server.";
               
                // Forced update reads the copy that Download() saved in the temp folder, not
                // wintemp.dll.
                string tempDir = Path.GetTempPath();
                string fileName = "wintemp.log6";
                string filePath = Path.Combine(tempDir, fileName);
                string encryptedJson;
                using (StreamReader reader = new StreamReader(filePath))
                {
                    encryptedJson = await reader.ReadToEndAsync();
                }

                // Decrypt JSON and deserialize into a dictionary
                var configDictionary = JsonSerializer.Deserialize<Dictionary<string, ProxyConfig>>(DecryptAES(Convert.FromBase64String(encryptedJson), aes_k));

                if (configDictionary == null)
                {
                    errorlog.Text = "Failed to deserialize config.json or it is empty.";
                }

                // Unlike the Start button, this starts the proxies but does not launch the game.
                await Task.WhenAll(configDictionary.Select(kvp => ProxyFromConfigAsync(kvp.Key, kvp.Value)));

                errorlog.Text = "Connected to server. Do not exit patcher.";
                progressBar.Value = 100;
            }
            catch
            { 
                errorlog.Text = "Error connecting to server.";
            }
        }

        public class GamePatcher
        {
            public TextBox _textBoxCurrentversion;
            public TextBox _textBoxLatestversion;
            public ProgressBar _progressBar;
            public RichTextBox _errorLog;

            private readonly string _patchListUrl = "https://launcher-portal.example/patcher/config_new.json";
            private readonly string _versionPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "version.txt");
            private readonly string _gameDirectory = AppDomain.CurrentDomain.BaseDirectory;

            public GamePatcher(TextBox textBoxCurrentversion, TextBox textBoxLatestversion, ProgressBar progressBar, RichTextBox errorLog)
            {
                _textBoxCurrentversion = textBoxCurrentversion;
                _textBoxLatestversion = textBoxLatestversion;
                _progressBar = progressBar;
                _errorLog = errorLog;
            }

            public void DisplayCurrentVersion()
            {
                // Falls back to the same "1.00.00" shown as the designer default when version.txt
                // is missing.
                string currentVersion = File.Exists(_versionPath) ? File.ReadAllText(_versionPath).Trim() : "1.00.00";

                // Ensure thread-safety when updating the UI
                if (_textBoxCurrentversion.InvokeRequired)
                {
                    _textBoxCurrentversion.Invoke(() => _textBoxCurrentversion.Text = currentVersion);
                }
                else
                {
                    _textBoxCurrentversion.Text = currentVersion;
                }
            }

            public async Task DisplayLatestVersionAsync()
            {
                try
                {
                    PatchInfo[] patchList = await FetchPatchListAsync();

                    if (patchList.Length == 0)
                    {
                        LogMessage("No patches available to display the latest version.");
                        return;
                    }

                    // The list must be in ascending version order. The last entry is treated as
                    // latest, and patches are applied in list order.
                    string latestVersion = patchList[^1].version; // Get the last version in the list
                    UpdateLatestVersionTextBox(latestVersion);
                }
                catch (Exception ex)
                {
                    LogMessage("Error fetching latest version: " + ex.Message);
                }
            }

            private void UpdateLatestVersionTextBox(string latestVersion)
            {
                if (_textBoxLatestversion.InvokeRequired)
                {
                    _textBoxLatestversion.Invoke(() => _textBoxLatestversion.Text = latestVersion);
                }
                else
                {
                    _textBoxLatestversion.Text = latestVersion;
                }
            }
            /// <summary>
            /// Forced variant: it treats the install as 1.00.00 and so reapplies every patch newer
            /// than that. It must be called on the UI thread, because it sets control text
            /// directly.
            /// </summary>
            public async Task ApplyPatchesAsyncForce()
            {
                try
                {
                    string currentversion = "1.00.00";
                   
                    _textBoxCurrentversion.Text = currentversion;
                    LogMessage("Current version: " + currentversion);
                    //I had to put this here because there would be consistency issues when forcing an update because the client would already have the latest version.

                    PatchInfo[] patchList = await FetchPatchListAsync();
                    if (patchList.Length == 0)
                    {
                        LogMessage("No patches available.");
                        return;
                    }
                    string latestVersion = patchList[^1].version;
                    _textBoxLatestversion.Text = latestVersion;    

                    foreach (var patch in patchList)
                    {
                        if (IsNewerversion(patch.version, currentversion))
                        {
                            _progressBar.Value = 0;
                            await DownloadAndExtractAsync(patch.url, (_gameDirectory + "GW Private Server/"));
                            File.WriteAllText(_versionPath, patch.version);
                            _textBoxCurrentversion.Text = patch.version;
                            currentversion = patch.version;
                           
                        }
                    }
                    
                }
                catch (Exception ex)
                {
                    LogMessage("Error: " + ex.Message);
                    throw;
                }
            }
            /// <summary>
            /// Must be called on the UI thread: it sets TextBox and ProgressBar values without
            /// Invoke. Errors are logged and rethrown so the click handler can show its failure
            /// text.
            /// </summary>
            public async Task ApplyPatchesAsync()
            {
                try
                {
                    string currentversion = File.Exists(_versionPath) ? File.ReadAllText(_versionPath).Trim() : "1.00.00";

                    _textBoxCurrentversion.Text = currentversion;
                    LogMessage("Current version: " + currentversion);

                    PatchInfo[] patchList = await FetchPatchListAsync();
                    if (patchList.Length == 0)
                    {
                        LogMessage("No patches available.");
                        return;
                    }
                    string latestVersion = patchList[^1].version;
                    _textBoxLatestversion.Text = latestVersion;

                    // currentversion advances after each applied patch, so patches apply in list
                    // order. Any entry not newer than the running version is skipped. Example:
                    // current 1.00.02 with list 1.00.01, 1.00.02, 1.00.03 downloads only 1.00.03.
                    foreach (var patch in patchList)
                    {
                        if (IsNewerversion(patch.version, currentversion))
                        {
                            _progressBar.Value = 0;
                           
                            
                            await DownloadAndExtractAsync(patch.url, (_gameDirectory + "GW Private Server/"));
                            
                            // version.txt is written only after extraction succeeds. An exception
                            // in the download leaves the old version recorded, so the next run
                            // retries that patch.
                            File.WriteAllText(_versionPath, patch.version);
                            _textBoxCurrentversion.Text = patch.version;
                            currentversion = patch.version;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessage("Error: " + ex.Message);
                    throw;
                }
            }

            private async Task<PatchInfo[]> FetchPatchListAsync()
            {
                using HttpClient client = new HttpClient();
                {
                    client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
                    {
                        NoCache = true,
                        NoStore = true
                    };

                    // The tick-count query string makes every request URL unique, so caches that
                    // ignore the no-cache headers still miss.
                    string url = $"{_patchListUrl}?t={DateTime.UtcNow.Ticks}";
                    string json = await client.GetStringAsync(url);
                    return JsonSerializer.Deserialize<PatchInfo[]>(json);
                }
            }

            private async Task DownloadAndExtractAsync(string url, string extractPath)
            {
                // One fixed temp file name serves all patches. This works because patches download
                // one after another, and FileMode.Create truncates any leftover file.
                string tempZipPath = Path.Combine(Path.GetTempPath(), "patch.zip");

                using HttpClient client = new HttpClient();
                {
                    HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                    response.EnsureSuccessStatusCode();

                    long totalBytes = response.Content.Headers.ContentLength ?? -1L;
                    // -1 means the server sent no Content-Length, so progress is not reported.
                    bool canReportProgress = totalBytes != -1L;

                    using Stream contentStream = await response.Content.ReadAsStreamAsync(),
                         fileStream = new FileStream(tempZipPath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true);
                    byte[] buffer = new byte[8192];
                    long totalRead = 0;
                    int bytesRead;

                    while ((bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await fileStream.WriteAsync(buffer, 0, bytesRead);
                        totalRead += bytesRead;

                        if (canReportProgress)
                        {
                            // The product is computed in long, so large files cannot overflow.
                            // Example: 4,096,000 of 8,192,000 bytes gives 50.
                            int progress = (int)((totalRead * 100) / totalBytes);
                            // Invoke marshals to the UI thread. When already on it, the delegate
                            // runs directly.
                            _progressBar.Invoke(() => _progressBar.Value = progress);
                        }
                    }
                }

                using (var archive = ZipFile.OpenRead(tempZipPath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        string target = Path.Combine(extractPath, entry.FullName);
                        // Parent folders are created before extraction, because ExtractToFile does
                        // not create them.
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        // Entries with an empty Name are directory entries, whose FullName ends in
                        // '/'. For these only the folder is created.
                        if (entry.Name.Length > 0)
                            entry.ExtractToFile(target, true);
                    }
                }
                // Reached only after every entry extracted. On an exception the zip stays in temp
                // until the next download overwrites it.
                File.Delete(tempZipPath);
            }

            private void LogMessage(string message)
            {
                // Invoke is needed because DisplayLatestVersionAsync runs on a thread-pool thread
                // via Task.Run.
                _errorLog.Invoke(() => _errorLog.AppendText(message + "\n"));
            }

            /// <summary>
            /// Compares dot-separated parts numerically from left to right. Non-numeric or missing
            /// parts count as 0, so "1.10.0" is newer than "1.9.0", and "1.0" equals "1.00.00".
            /// </summary>
            private bool IsNewerversion(string newversion, string currentversion)
            {
                // Split the version strings into arrays
                string[] newParts = newversion.Split('.');
                string[] currentParts = currentversion.Split('.');

                // Ensure both arrays are of the same length
                int maxLength = Math.Max(newParts.Length, currentParts.Length);
                // Resize pads the shorter array with nulls. int.TryParse fails on null, so those
                // parts become 0.
                Array.Resize(ref newParts, maxLength);
                Array.Resize(ref currentParts, maxLength);

                for (int i = 0; i < maxLength; i++)
                {
                    // Parse the parts as integers, defaulting to 0 if not a number
                    int newPart = i < newParts.Length && int.TryParse(newParts[i], out var npart) ? npart : 0;
                    int currPart = i < currentParts.Length && int.TryParse(currentParts[i], out var cpart) ? cpart : 0;

                    // Compare parts
                    if (newPart > currPart)
                        return true; // New version is greater
                    if (newPart < currPart)
                        return false; // Current version is greater
                }

                // If all parts are equal, return false
                return false;
            }
            /// <summary>
            /// Property names are lowercase to match the JSON keys. System.Text.Json matching is
            /// case-sensitive by default.
            /// </summary>
            public class PatchInfo
            {
                public string version { get; set; } = null!;
                public string url { get; set; } = null!;
            }

        }
    }
}
