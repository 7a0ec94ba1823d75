using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using BrasaRio;

public class DownloadProgress
{
    public long BytesDownloaded { get; set; }
    public long TotalBytes { get; set; }
    public string FilePath { get; set; }
    /// <summary>
    /// Returns 0 while the total is unknown (-1) or zero, which also avoids dividing by zero.
    /// </summary>
    public double Percentage => TotalBytes <= 0 ? 0 : (double)BytesDownloaded / TotalBytes * 100;
}

public class FileDownloadProgress
{
    // Параметры для текущего файла:
    public string CurrentFile { get; set; }

    // Параметры для общего прогресса:
    public int TotalFiles { get; set; }
    public int DownloadedFiles { get; set; }

    public long TotalBytes { get; set; }
    public long DownloadedBytes { get; set; }

    public double DownloadSpeedMBps { get; set; } // скорость в Мб/с
    public long RemainingBytes { get; set; }

    /// <summary>
    /// Returns 0 when TotalBytes is not positive, so there is no division by zero before the totals
    /// are known.
    /// </summary>
    public double TotalPercentage => TotalBytes <= 0 ? 0 : ((double)DownloadedBytes / TotalBytes) * 100;
    public double TotalPercentage1 { get; set; }
}

/// <summary>
/// Downloads one URL to one file and resumes from the existing file length when the server returns
/// 206. Pause and cancel use either shared external objects or private internal ones.
/// </summary>
public class Downloader
{
    private readonly HttpClient _client;
    private readonly string _url;
    private readonly string _destinationPath;

    // Внешние объекты, если они переданы (используются для не-инкрементного режима или кастомизации)
    private readonly AsyncManualResetEvent _externalPauseEvent;
    private readonly CancellationToken _externalCancellationToken;

    private readonly bool _useExternalPause;
    private readonly bool _useExternalCancellation;

    // Внутренние объекты (если внешние не заданы; используется, например, в режиме per-file)
    private readonly AsyncManualResetEvent _internalPauseEvent;
    private readonly CancellationTokenSource _internalCts;

    private long _bytesDownloaded;
    private long _totalSize = -1;
    private volatile bool _isFinished;

    // Публичный конструктор: можно передавать pauseEvent и токен.
    // При передаче pauseEvent или токена все последующие вызовы DownloadAsync(...) будут использовать эти общие объекты.
    public Downloader(HttpClient client, string url, string destinationPath, AsyncManualResetEvent pauseEvent = null, CancellationToken cancellationToken = default)
    {
        _client = client ?? throw new ArgumentNullException(nameof(client));
        _url = url ?? throw new ArgumentNullException(nameof(url));
        _destinationPath = destinationPath ?? throw new ArgumentNullException(nameof(destinationPath));

        _useExternalPause = pauseEvent != null;
        _externalPauseEvent = pauseEvent;
        // A default token counts as no external token, and in that case Cancel uses the internal
        // source. A passed CancellationToken.None is treated the same way.
        _useExternalCancellation = cancellationToken != default;
        _externalCancellationToken = cancellationToken;

        // Инициализируем внутренние объекты только если внешние не заданы
        if (!_useExternalPause)
        {
            _internalPauseEvent = new AsyncManualResetEvent();
            // The internal event starts set, so a new downloader runs until Pause is called.
            _internalPauseEvent.Set();
        }

        if (!_useExternalCancellation)
        {
            _internalCts = new CancellationTokenSource();
        }
    }

    // Получить объект паузы: если внешний не задан, используем внутренний.
    private AsyncManualResetEvent EffectivePause => _useExternalPause ? _externalPauseEvent : _internalPauseEvent;

    // Аналогично получить токен отмены.
    private CancellationToken EffectiveCancellation => _useExternalCancellation ? _externalCancellationToken : _internalCts.Token;

    public bool IsPaused => !EffectivePause.IsSet;
    public bool IsFinished => _isFinished;

    public void Pause() => EffectivePause.Reset();
    public void Resume() => EffectivePause.Set();
    /// <summary>
    /// Throws when an external token was supplied, because only its owner can cancel it.
    /// </summary>
    public void Cancel()
    {
        if (_useExternalCancellation)
            throw new InvalidOperationException("Cancel is handled by external token.");
        _internalCts?.Cancel();
    }

    public async Task DownloadAsync(IProgress<DownloadProgress> progress = null)
    {
        try
        {
            // Создаем папку для файла, если ее еще нет
            Directory.CreateDirectory(Path.GetDirectoryName(_destinationPath));

            // Проверяем, существует ли файл и узнаем ранее скачанный размер
            long existingBytes = File.Exists(_destinationPath)
                ? new FileInfo(_destinationPath).Length
                : 0;

            // Инициализируем счетчик уже скачанных байтов
            _bytesDownloaded = existingBytes;

            // Настраиваем запрос с возможностью докачки
            var request = new HttpRequestMessage(HttpMethod.Get, _url);
            if (existingBytes > 0)
            {
                // Asks only for the bytes after what is already on disk. For example, with 1000
                // bytes on disk the header is bytes=1000-.
                request.Headers.Range = new RangeHeaderValue(existingBytes, null);
            }

            using (var response = await _client.SendAsync(
                request,
                HttpCompletionOption.ResponseHeadersRead,
                EffectiveCancellation
            ).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();

                // Если сервер ответил Partial Content (206), докачка поддерживается
                bool resumed = existingBytes > 0 && response.StatusCode == HttpStatusCode.PartialContent;
                if (!resumed)
                {
                    existingBytes = 0;
                    _bytesDownloaded = 0;
                }

                // Общий размер = уже скачанные байты + размер текущей ответной порции
                _totalSize = response.Content.Headers.ContentLength.HasValue
                    ? (existingBytes + response.Content.Headers.ContentLength.Value)
                    : -1;

                using (var networkStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var fileStream = new FileStream(
                    _destinationPath,
                    resumed ? FileMode.Append : FileMode.Create, // Append обеспечивает продолжение записи
                    FileAccess.Write,
                    FileShare.None,
                    bufferSize: 65536,
                    useAsync: true))
                {
                    var buffer = new byte[65536];
                    int bytesRead;

                    while ((bytesRead = await networkStream.ReadAsync(buffer, 0, buffer.Length, EffectiveCancellation).ConfigureAwait(false)) > 0)
                    {
                        // Pause takes effect between chunks: the chunk already read is held until
                        // Resume and is written afterwards. A cancel while paused throws.
                        await EffectivePause.WaitAsync(EffectiveCancellation).ConfigureAwait(false);

                        await fileStream.WriteAsync(buffer, 0, bytesRead, EffectiveCancellation).ConfigureAwait(false);

                        // Общее количество байт = уже скачанное + текущее
                        _bytesDownloaded += bytesRead;
                        progress?.Report(new DownloadProgress
                        {
                            BytesDownloaded = _bytesDownloaded,
                            TotalBytes = _totalSize,
                            FilePath = _destinationPath
                        });
                    }
                    _isFinished = true;
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Marked finished on every exit path, including cancel and failure, so IsFinished
            // means "stopped" and not "succeeded".
            _isFinished = true;
            throw;
        }
        catch (Exception ex)
        {
            _isFinished = true;
            // Wraps any non-cancel error so callers can catch DownloadException and still tell a
            // cancel apart through OperationCanceledException.
            throw new DownloadException("Ошибка загрузки файла", ex);
        }
    }
}

public class DownloadException : Exception
{
    public DownloadException(string message, Exception innerException) : base(message, innerException) { }
}

/// <summary>
/// A manual reset event that can be awaited: waiters complete when Set is called, and Reset
/// installs a fresh incomplete task.
/// </summary>
public class AsyncManualResetEvent
{
    // Используем volatile для атомарного чтения/записи ссылки
    private volatile TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

    public bool IsSet => _tcs.Task.IsCompleted;

    public async Task WaitAsync(CancellationToken cancellationToken)
    {
        if (_tcs.Task.IsCompleted) return;

        // Создаём локальный TCS для ожидания отмены
        var cancelTcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Disposing the registration after the wait keeps repeated waits from piling up callbacks
        // on a long-lived token.
        using (cancellationToken.Register(() => cancelTcs.TrySetCanceled(cancellationToken)))
        {
            var completed = await Task.WhenAny(_tcs.Task, cancelTcs.Task).ConfigureAwait(false);
            if (completed == _tcs.Task)
                await _tcs.Task.ConfigureAwait(false);
            else
                await cancelTcs.Task.ConfigureAwait(false);
        }
    }

    public void Set()
    {
        // Если задача не завершена, завершать её; если уже завершена, то ничего не делаем.
        _tcs.TrySetResult(true);
    }

    /// <summary>
    /// Only replaces a completed task. CompareExchange retries if a concurrent Reset swapped it
    /// first, so at most one new task is installed.
    /// </summary>
    public void Reset()
    {
        // Безопасное обновление TCS: новая задача создается атомарно
        while (true)
        {
            var oldTcs = _tcs;
            if (!oldTcs.Task.IsCompleted)
                break; // задача ещё не завершена, нет необходимости заменять

            var newTcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (Interlocked.CompareExchange(ref _tcs, newTcs, oldTcs) == oldTcs)
                break; // успешно заменили TCS
        }
    }
}
