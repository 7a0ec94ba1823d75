namespace BrasaRio
{
    /// <summary>
    /// One entry of the decrypted proxy JSON that Form1 reads.
    /// </summary>
    public class ProxyConfig
    {
        public string protocol { get; set; }
        public ushort? localPort { get; set; }
        public string localIp { get; set; }
        public string forwardIp { get; set; }
        public ushort? forwardPort { get; set; }
    }
}
