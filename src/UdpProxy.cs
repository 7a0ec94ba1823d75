/*
 * Relays UDP between local clients and one forward endpoint. Start binds the listening socket and
 * runs a background loop that looks up, by sender endpoint, the outgoing socket kept in a
 * dictionary, creating it on first contact. For each new client a ReplyAsync loop is started that
 * runs alongside the relay loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace BrasaRio
{
    /// <summary>
    /// Sends each client's datagrams to forwardIp:forwardPort from a socket of that client's own
    /// and sends the answers back to that client.
    /// </summary>
    public class UdpProxy
    {
        public Task Start(string forwardIp, ushort forwardPort, ushort localPort, string localIp)
        {
            // An empty localIp binds every interface. A malformed one makes IPAddress.Parse throw
            // from Start itself, before any task exists.
            var local = new UdpClient(new IPEndPoint(string.IsNullOrEmpty(localIp) ? IPAddress.Any : IPAddress.Parse(localIp), localPort));
            var remotes = new Dictionary<IPEndPoint, UdpClient>();
            return Task.Run(async () =>
            {
                while (true)
                {
                    var received = await local.ReceiveAsync();
                    // IPEndPoint compares address and port by value, so later datagrams from the
                    // same client reuse its socket.
                    if (!remotes.TryGetValue(received.RemoteEndPoint, out var remote))
                    {
                        remote = new UdpClient();
                        remote.Connect(forwardIp, forwardPort);
                        remotes[received.RemoteEndPoint] = remote;
                        // Not awaited, so relaying continues while replies flow back. ReplyAsync
                        // logs its own errors.
                        _ = ReplyAsync(remote, local, received.RemoteEndPoint);
                    }
                    // Connect set the default destination, so no endpoint is passed here.
                    await remote.SendAsync(received.Buffer, received.Buffer.Length);
                }
            });
        }

        /// <summary>
        /// Stops at the first receive or send error, after which that client gets no more replies.
        /// </summary>
        private static async Task ReplyAsync(UdpClient remote, UdpClient local, IPEndPoint client)
        {
            try
            {
                while (true)
                {
                    var answer = await remote.ReceiveAsync();
                    await local.SendAsync(answer.Buffer, answer.Buffer.Length, client);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[WARN] UdpProxy: {ex.Message}");
            }
        }
    }
}
