/*
 * Tests ServerOnlineService.GetPlayerNicknamesAsync against a UDP responder on loopback that
 * answers one request with a hand-built player list, then checks the request the service sent. A
 * second test checks that an address lacking a port gives an empty list.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace BrasaRio.Tests
{
    public class ServerOnlineServiceTests
    {
        [Fact]
        public async Task GetPlayerNicknamesAsync_ReturnsTheNamesOfThePlayersAnswer()
        {
            // Port 0 lets the system pick a free port, read back on the next line; binding before
            // the call means the service's datagram is queued even if the responder task starts
            // late.
            using (var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int port = ((IPEndPoint)server.Client.LocalEndPoint).Port;
                var responder = Task.Run(async () =>
                {
                    var request = await server.ReceiveAsync();
                    // The reply starts with the request's own bytes, then 2, 0 for the two entries
                    // below; each entry is an id byte, a length byte, the ASCII name and eight
                    // zero bytes.
                    var answer = request.Buffer.ToList();
                    answer.AddRange(new byte[] { 2, 0 });
                    foreach (var (id, name) in new[] { (0, "Ivan_Petrov"), (7, "Anna_Smirnova") })
                    {
                        answer.Add((byte)id);
                        answer.Add((byte)name.Length);
                        answer.AddRange(Encoding.ASCII.GetBytes(name));
                        answer.AddRange(new byte[8]);
                    }
                    await server.SendAsync(answer.ToArray(), answer.Count, request.RemoteEndPoint);
                    return request.Buffer;
                });

                var players = await ServerOnlineService.GetPlayerNicknamesAsync($"127.0.0.1:{port}");

                Assert.Equal(new[] { "Ivan_Petrov", "Anna_Smirnova" }, players.Select(p => p.PlayerName));
                // Awaiting the responder yields the raw request, whose first four bytes and byte
                // at index 10 are checked.
                var sent = await responder;
                Assert.Equal("SAMP", Encoding.ASCII.GetString(sent, 0, 4));
                Assert.Equal((byte)'d', sent[10]);
            }
        }

        [Fact]
        public async Task GetPlayerNicknamesAsync_GivesAnEmptyListForAnAddressWithoutPort()
        {
            Assert.Empty(await ServerOnlineService.GetPlayerNicknamesAsync("127.0.0.1"));
        }
    }
}
