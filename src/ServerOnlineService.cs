/*
 * Queries a game server through SampQuery for an "ip:port" address. UpdateServerOnlineAsync runs
 * the query on a thread-pool thread, then writes the player count, capacity and ping into the
 * passed controls through the dispatcher. It maps each failure kind to its own placeholder text.
 * GetPlayerNicknamesAsync returns the player list, or an empty list on any error.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using SampQueryApi;

namespace BrasaRio
{
    public static class ServerOnlineService
    {
        /// <summary>
        /// The dispatcher must own the passed controls; every write to them goes through its
        /// synchronous Invoke.
        /// </summary>
        public static async Task UpdateServerOnlineAsync(
            string address,
            TextBlock label,
            ProgressBar bar,
            TextBlock pingLabel,
            Dispatcher dispatcher)
        {
            try
            {
                // 1) Выполняем запрос в фоне
                var result = await Task.Run(() =>
                {
                    // Парсим IP/порт
                    var parts = address.Split(':');
                    if (parts.Length != 2)
                        throw new FormatException("Неверный формат «" + address + "»");
                    string host = parts[0];
                    // The host must be a numeric IP; a host name is rejected rather than resolved.
                    if (!IPAddress.TryParse(host, out var ip))
                        throw new FormatException("Неверный IP «" + host + "»");
                    // The port must fit a ushort, 0 to 65535, so "70000" is rejected.
                    if (!ushort.TryParse(parts[1], out var port))
                        throw new FormatException("Неверный порт «" + parts[1] + "»");

                    // Создаём объект SampQuery и получаем данные
                    var q = new SampQuery(host, port);
                    return q.GetServerInfo();
                });

                // 2) Обновляем UI в диспетчере
                dispatcher.Invoke(() =>
                {
                    label.Text = result.Players.ToString();
                    bar.Maximum = result.MaxPlayers;
                    bar.Value = result.Players;
                    // A ping of zero or less is shown as a dash instead of a number.
                    pingLabel.Text = result.ServerPing > 0 ? result.ServerPing.ToString() : "—";
                });
            }
            catch (SocketException)
            {
                // Ошибки сети => сервер оффлайн
                dispatcher.Invoke(() =>
                {
                    label.Text = "Оффлайн";
                    bar.Value = 0;
                    pingLabel.Text = "—";
                });
            }
            catch (FormatException)
            {
                dispatcher.Invoke(() =>
                {
                    label.Text = "Ошибка";
                    bar.Value = 0;
                    pingLabel.Text = "—";
                });
            }
            catch (AggregateException)
            {
                dispatcher.Invoke(() =>
                {
                    label.Text = "Оффлайн";
                    bar.Value = 0;
                    pingLabel.Text = "—";
                });
            }
            catch (Exception)
            {
                dispatcher.Invoke(() =>
                {
                    label.Text = "—";
                    bar.Value = 0;
                    pingLabel.Text = "—";
                });
            }
        }

        /// <summary>
        /// Every error, including a malformed address, ends in an empty list, so callers cannot
        /// tell an unreachable server from an empty one.
        /// </summary>
        public static async Task<List<SampServerPlayerData>> GetPlayerNicknamesAsync(string address)
        {
            return await Task.Run(() =>
            {
                try
                {
                    // Парсим IP/порт
                    var parts = address.Split(':');
                    if (parts.Length != 2)
                        throw new FormatException("Неверный формат «" + address + "»");
                    string host = parts[0];
                    if (!IPAddress.TryParse(host, out var ip))
                        throw new FormatException("Неверный IP «" + host + "»");
                    if (!ushort.TryParse(parts[1], out var port))
                        throw new FormatException("Неверный порт «" + parts[1] + "»");

                    // Создаём объект SampQuery и получаем данные
                    var q = new SampQuery(host, port);
                    return q.GetServerPlayers();
                }
                catch
                {
                    return new List<SampServerPlayerData>();
                }
            });
        }
    }
}
