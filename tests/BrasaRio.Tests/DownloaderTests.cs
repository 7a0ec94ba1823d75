/*
 * xUnit tests of Downloader covering a full download, a resume, a restart when the range is
 * ignored, pause, cancel and an HTTP error. Each test instance starts a listener on a free
 * loopback port with a background serving loop. That loop records every request's Range header, so
 * tests can assert what Downloader asked for. The target file sits in a fresh temp folder, which
 * Dispose removes after closing the listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace BrasaRio.Tests
{
    /// <summary>
    /// Runs Downloader against a small HttpListener on 127.0.0.1. "/file" answers a Range request
    /// with 206, "/norange" always answers 200 with the whole file, anything else is 404.
    /// </summary>
    public class DownloaderTests : IDisposable
    {
        /// <summary>
        /// i * 7 truncated to a byte gives a varied pattern (i = 40 gives 280, stored as 24), so a
        /// shifted or repeated chunk would change the content.
        /// </summary>
        private readonly byte[] _source = Enumerable.Range(0, 200_000).Select(i => (byte)(i * 7)).ToArray();
        private readonly HttpListener _listener = new HttpListener();
        private readonly HttpClient _client = new HttpClient();
        private readonly string _baseUrl;
        private readonly string _target = Path.Combine(Path.GetTempPath(), $"download_{Guid.NewGuid():N}", "file.bin");
        private readonly List<string> _rangeHeaders = new List<string>();

        public DownloaderTests()
        {
            int port = FreePort();
            _baseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(_baseUrl);
            _listener.Start();
            Task.Run(ServeAsync);
        }

        /// <summary>
        /// Binding port 0 lets the OS pick a free port. It is read and released at once so
        /// HttpListener can take it.
        /// </summary>
        private static int FreePort()
        {
            var socket = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once Dispose closes the listener, which ends this loop.
                try { context = await _listener.GetContextAsync(); }
                catch { return; }
                var response = context.Response;
                string range = context.Request.Headers["Range"];
                // Locked because the serving thread writes while the test thread reads. A request
                // without Range adds null, so Single() counts every request.
                lock (_rangeHeaders) _rangeHeaders.Add(range);
                string path = context.Request.Url.AbsolutePath;
                try
                {
                    if (path != "/file" && path != "/norange")
                    {
                        response.StatusCode = 404;
                        response.Close();
                        continue;
                    }
                    int start = 0;
                    if (path == "/file" && range != null)
                    {
                        // Handles only the open-ended form, so "bytes=50000-" gives a start of
                        // 50000.
                        start = int.Parse(range.Substring("bytes=".Length).TrimEnd('-'));
                        response.StatusCode = 206;
                        response.AddHeader("Content-Range", $"bytes {start}-{_source.Length - 1}/{_source.Length}");
                    }
                    // With start 50000 this sends 150,000 bytes under the Content-Range "bytes
                    // 50000-199999/200000".
                    response.ContentLength64 = _source.Length - start;
                    await response.OutputStream.WriteAsync(_source, start, _source.Length - start);
                    response.Close();
                }
                catch
                {
                    // Aborts the response, for example when the client disconnects mid-write after
                    // a cancel.
                    response.Abort();
                }
            }
        }

        private sealed class RecordingProgress : IProgress<DownloadProgress>
        {
            public readonly List<DownloadProgress> Reports = new List<DownloadProgress>();
            /// <summary>
            /// Records synchronously on the reporting thread, unlike Progress&lt;T&gt;, so every
            /// report is present when DownloadAsync returns.
            /// </summary>
            public void Report(DownloadProgress value) => Reports.Add(value);
        }

        [Fact]
        public async Task DownloadAsync_WritesTheWholeFileAndReportsProgress()
        {
            var progress = new RecordingProgress();
            // No pause event or token is given, so the Downloader's own Pause and Cancel are
            // usable, as the later tests rely on.
            var downloader = new Downloader(_client, _baseUrl + "file", _target);

            await downloader.DownloadAsync(progress);

            Assert.Equal(_source, File.ReadAllBytes(_target));
            var last = progress.Reports.Last();
            Assert.Equal(_source.Length, last.BytesDownloaded);
            Assert.Equal(_source.Length, last.TotalBytes);
            Assert.Equal(100, last.Percentage);
            Assert.True(downloader.IsFinished);
        }

        [Fact]
        public async Task DownloadAsync_ResumesAPartialFileWithARangeRequest()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_target));
            // The first 50,000 bytes are already on disk. The single request must ask for the
            // rest, and TotalBytes must still count the whole file.
            File.WriteAllBytes(_target, _source.Take(50_000).ToArray());
            var progress = new RecordingProgress();

            await new Downloader(_client, _baseUrl + "file", _target).DownloadAsync(progress);

            Assert.Equal("bytes=50000-", _rangeHeaders.Single());
            Assert.Equal(_source, File.ReadAllBytes(_target));
            Assert.Equal(_source.Length, progress.Reports.Last().TotalBytes);
        }

        [Fact]
        public async Task DownloadAsync_WritesTheFileAnewWhenTheServerIgnoresTheRange()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_target));
            // Zeros on disk and a 200 reply with the whole body. The file must match the source
            // exactly, so Downloader has to overwrite rather than append, which would leave
            // 250,000 bytes.
            File.WriteAllBytes(_target, new byte[50_000]);

            await new Downloader(_client, _baseUrl + "norange", _target).DownloadAsync();

            Assert.Equal("bytes=50000-", _rangeHeaders.Single());
            Assert.Equal(_source, File.ReadAllBytes(_target));
        }

        [Fact]
        public async Task Pause_HoldsTheDownloadUntilResume()
        {
            var downloader = new Downloader(_client, _baseUrl + "file", _target);
            downloader.Pause();

            var download = downloader.DownloadAsync();
            await Task.Delay(500);

            Assert.False(download.IsCompleted);
            Assert.True(downloader.IsPaused);
            // The target already exists but is empty, so no body byte is written while paused.
            Assert.Equal(0, new FileInfo(_target).Length);

            downloader.Resume();
            // The 10-second delay makes a hung download fail the test instead of hanging it.
            Assert.Same(download, await Task.WhenAny(download, Task.Delay(10_000)));
            Assert.Equal(_source, File.ReadAllBytes(_target));
        }

        [Fact]
        public async Task Cancel_EndsTheDownloadWithOperationCanceled()
        {
            var downloader = new Downloader(_client, _baseUrl + "file", _target);
            // Paused first, so the cancel arrives while the download is waiting and must still end
            // the task.
            downloader.Pause();
            var download = downloader.DownloadAsync();
            await Task.Delay(300);

            downloader.Cancel();

            Assert.Same(download, await Task.WhenAny(download, Task.Delay(10_000)));
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => download);
            Assert.True(downloader.IsFinished);
        }

        [Fact]
        public void Cancel_IsRefusedWhenTheTokenIsExternal()
        {
            using (var cts = new CancellationTokenSource())
            {
                // An external token passed with a null pause event makes Cancel throw
                // InvalidOperationException.
                var downloader = new Downloader(_client, _baseUrl + "file", _target, null, cts.Token);

                Assert.Throws<InvalidOperationException>(() => downloader.Cancel());
            }
        }

        [Fact]
        public async Task DownloadAsync_WrapsAnHttpErrorInDownloadException()
        {
            // Any path other than /file or /norange gets a 404 from the test server.
            var downloader = new Downloader(_client, _baseUrl + "missing", _target);

            await Assert.ThrowsAsync<DownloadException>(() => downloader.DownloadAsync());
            Assert.True(downloader.IsFinished);
        }

        public void Dispose()
        {
            _listener.Close();
            _client.Dispose();
            // Errors are ignored, for example when no test created the folder.
            try { Directory.Delete(Path.GetDirectoryName(_target), true); } catch { }
        }
    }
}
