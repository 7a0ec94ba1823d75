/*
 * Two timestamped log sinks. ConsoleToFileWriter echoes console text to the stream that was
 * Console.Out when the writer was built. It also keeps the newest 10,000 WriteLine lines in memory
 * and rewrites the whole file from them after each line. TimestampedTraceListener adds the same
 * timestamp format to Debug and Trace lines before passing them to its file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Media.Animation;



namespace BrasaRio
{
    public class ConsoleToFileWriter : TextWriter
    {
        private readonly TextWriter _originalOutput;
        private readonly string _logFilePath;
        private readonly Queue<string> _lines = new Queue<string>();
        private readonly object _lock = new object();

        private const int MaxLines = 10_000; // максимум 10 тысяч строк

        public ConsoleToFileWriter(string logFilePath)
        {
            // Captured before Console.SetOut replaces it, so echoed text goes to the old stream
            // rather than back into this writer.
            _originalOutput = Console.Out;
            _logFilePath = logFilePath;

            // Загружаем предыдущие строки, если файл существует
            if (File.Exists(_logFilePath))
            {
                // Existing file lines are trimmed to the newest 10,000 as they are loaded, so the
                // file shrinks on the first rewrite if it was longer.
                foreach (var line in File.ReadAllLines(_logFilePath, Encoding.UTF8))
                {
                    _lines.Enqueue(line);
                    if (_lines.Count > MaxLines)
                        _lines.Dequeue();
                }
            }

            RewriteFile(); // переписываем файл сразу с учётом максимума
        }

        public override Encoding Encoding => Encoding.UTF8;

        /// <summary>
        /// Only WriteLine(string) adds a timestamp and stores the line; text written through Write
        /// reaches the original console only.
        /// </summary>
        public override void WriteLine(string? value)
        {
            string timestampedLine = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {value}";

            lock (_lock)
            {
                _originalOutput.WriteLine(timestampedLine);

                _lines.Enqueue(timestampedLine);
                if (_lines.Count > MaxLines)
                    _lines.Dequeue(); // удаляем самую старую строку

                // The whole file is rewritten under the lock after every line, so lines from
                // different threads never interleave in the file.
                RewriteFile(); // переписываем файл
            }
        }

        /// <summary>
        /// Single characters are echoed but never stored, so partial writes never appear in the log
        /// file.
        /// </summary>
        public override void Write(char value)
        {
            _originalOutput.Write(value);
        }

        private void RewriteFile()
        {
            File.WriteAllLines(_logFilePath, _lines, Encoding.UTF8);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RewriteFile();
            }

            base.Dispose(disposing);
        }
    }
    public class TimestampedTraceListener : TextWriterTraceListener
    {
        public TimestampedTraceListener(string filePath) : base(filePath) { }

        public override void WriteLine(string? message)
        {
            // Only WriteLine adds the timestamp; Write calls reach the base listener unchanged.
            var timestampedMessage = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {message}";
            base.WriteLine(timestampedMessage);
        }
    }
}
