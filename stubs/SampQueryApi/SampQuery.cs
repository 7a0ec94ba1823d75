// Замена библиотеки SampQueryApi (запрос состояния игрового сервера), которую NuGet не раздаёт.
// Только то, что вызывает лаунчер: информация о сервере и список игроков по UDP-протоколу запросов.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SampQueryApi
{
    public class SampServerInfoData
    {
        public ushort Players { get; set; }
        public ushort MaxPlayers { get; set; }
        /// <summary>
        /// Round trip of the info query in milliseconds.
        /// </summary>
        public long ServerPing { get; set; }
    }

    public class SampServerPlayerData
    {
        public string PlayerName { get; set; }
    }

    public class SampQuery
    {
        private const int ReceiveTimeoutMs = 2000;
        private readonly IPEndPoint _endPoint;

        public SampQuery(string host, ushort port)
        {
            _endPoint = new IPEndPoint(IPAddress.Parse(host), port);
        }

        public SampServerInfoData GetServerInfo()
        {
            using (var reader = Query('i', out long pingMs))
            {
                reader.ReadByte(); // пароль
                return new SampServerInfoData
                {
                    Players = reader.ReadUInt16(),
                    MaxPlayers = reader.ReadUInt16(),
                    ServerPing = pingMs
                };
            }
        }

        public List<SampServerPlayerData> GetServerPlayers()
        {
            using (var reader = Query('d', out _))
            {
                int count = reader.ReadUInt16();
                var players = new List<SampServerPlayerData>(count);
                for (int i = 0; i < count; i++)
                {
                    reader.ReadByte(); // id
                    int nameLength = reader.ReadByte();
                    string name = Encoding.ASCII.GetString(reader.ReadBytes(nameLength));
                    reader.ReadInt32(); // score
                    reader.ReadInt32(); // ping
                    players.Add(new SampServerPlayerData { PlayerName = name });
                }
                return players;
            }
        }

        /// <summary>
        /// Sends one request and returns a reader placed after the 11 header bytes of the answer.
        /// A silent server ends in SocketException after the receive timeout.
        /// </summary>
        private BinaryReader Query(char opcode, out long pingMs)
        {
            var request = new List<byte>(Encoding.ASCII.GetBytes("SAMP"));
            request.AddRange(_endPoint.Address.GetAddressBytes());
            request.Add((byte)(_endPoint.Port & 0xFF));
            request.Add((byte)(_endPoint.Port >> 8));
            request.Add((byte)opcode);

            using (var udp = new UdpClient(_endPoint.AddressFamily))
            {
                udp.Client.ReceiveTimeout = ReceiveTimeoutMs;
                udp.Connect(_endPoint);
                var watch = Stopwatch.StartNew();
                udp.Send(request.ToArray(), request.Count);
                IPEndPoint from = null;
                byte[] answer = udp.Receive(ref from);
                pingMs = watch.ElapsedMilliseconds;

                if (answer.Length < request.Count || !answer.Take(request.Count).SequenceEqual(request))
                    throw new InvalidDataException("Неверный ответ сервера на запрос '" + opcode + "'");
                return new BinaryReader(new MemoryStream(answer, request.Count, answer.Length - request.Count));
            }
        }
    }
}
