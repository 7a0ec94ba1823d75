using System.Collections.Generic;

namespace BrasaRio
{
    public class GameManifest
    {
        public string Version { get; set; }
        /// <summary>
        /// Compare against the sum of Files sizes; it is not derived from them here.
        /// </summary>
        public long TotalSize { get; set; }
        public List<GameFile> Files { get; set; }
    }

    /// <summary>
    /// Данные об одном файле
    /// </summary>
    public class GameFile
    {
        public string Path { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// long, so files over 2 GB fit.
        /// </summary>
        public long Size { get; set; }      // Размер файла в байтах
        /// <summary>
        /// The hash algorithm is not fixed here and must match whatever computes the local hash.
        /// </summary>
        public string Checksum { get; set; }// Хэш-проверка
    }
}
