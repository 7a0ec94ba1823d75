using System.Net.Http;
using System.Text.Json;

namespace BrasaRio
{
    /// <summary>
    /// JSON-объект, получаемый с сервера: { "version": "1.2.3", "downloadUrl": "https://example.com/launcher.exe" }
    /// </summary>
    public class VersionInfo
    {
        /// <summary>
        /// Lowercase names match the JSON keys directly, with no naming policy needed.
        /// </summary>
        public string version { get; set; }
        public string downloadUrl { get; set; }
    }
}
