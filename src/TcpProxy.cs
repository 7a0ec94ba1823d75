/*
 * Start opens the listener and then runs an accept loop in the background, passing each client to
 * RelayAsync without waiting for it. RelayAsync connects to the forward endpoint separately for
 * each client. It pumps bytes both ways until either direction finishes, then disposes both
 * sockets.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace BrasaRio
{
    /// <summary>
    /// Accepts TCP connections on localIp:localPort (any address when localIp is empty) and joins
    /// each one to forwardIp:forwardPort.
    /// </summary>
    public class TcpProxy
    {
        public Task Start(string forwardIp, ushort forwardPort, ushort localPort, string localIp)
        {
            // Parsing and starting happen before Task.Run, so a bad address or a busy port throws
            // to the caller, not inside the returned task.
            var listener = new TcpListener(string.IsNullOrEmpty(localIp) ? IPAddress.Any : IPAddress.Parse(localIp), localPort);
            listener.Start();
            return Task.Run(async () =>
            {
                // The loop never breaks, so the returned task ends only if accepting throws.
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    // Not awaited, so accepting goes on while this relay runs.
                    _ = RelayAsync(client, forwardIp, forwardPort);
                }
            });
        }

        private static async Task RelayAsync(TcpClient client, string forwardIp, ushort forwardPort)
        {
            using (client)
            using (var server = new TcpClient())
            {
                try
                {
                    await server.ConnectAsync(forwardIp, forwardPort);
                    var clientStream = client.GetStream();
                    var serverStream = server.GetStream();
                    // Копируем в обе стороны, пока одна из сторон не закроет соединение.
                    await Task.WhenAny(clientStream.CopyToAsync(serverStream), serverStream.CopyToAsync(clientStream));
                }
                catch (Exception ex)
                {
                    // Only the message is logged, and the using blocks still close both sockets.
                    Console.WriteLine($"[WARN] TcpProxy: {ex.Message}");
                }
            }
        }
    }
}
