/*
 * xUnit tests of ConsoleToFileWriter, each on its own temp log file that Dispose deletes
 * afterwards. One checks the timestamp prefix on a written line, the other the trimming of a long
 * file when it is opened.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BrasaRio.Tests
{
    public class ConsoleToFileWriterTests : IDisposable
    {
        private readonly string _logPath = Path.Combine(Path.GetTempPath(), $"console_{Guid.NewGuid():N}.log");

        [Fact]
        public void WriteLine_ReachesTheFileWithATimestamp()
        {
            using (var writer = new ConsoleToFileWriter(_logPath))
            {
                writer.WriteLine("[INFO] проверка");
            }

            Assert.Matches(@"^\[\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\] \[INFO\] проверка$", File.ReadAllLines(_logPath).Single());
        }

        [Fact]
        public void OpeningALongerFile_KeepsTheNewestTenThousandLines()
        {
            // Writes line0 to line10004. Keeping the newest 10,000 means dropping the first five,
            // so line5 must come first.
            File.WriteAllLines(_logPath, Enumerable.Range(0, 10_005).Select(i => "line" + i));

            using (new ConsoleToFileWriter(_logPath))
            {
            }

            var lines = File.ReadAllLines(_logPath);
            Assert.Equal(10_000, lines.Length);
            Assert.Equal("line5", lines.First());
            Assert.Equal("line10004", lines.Last());
        }

        public void Dispose()
        {
            File.Delete(_logPath);
        }
    }
}
