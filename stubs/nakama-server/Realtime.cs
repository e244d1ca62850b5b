// Stand-in for the Nakama server: the realtime socket at /ws (match_create, presence events, match_data relay).

using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace NakamaStub
{
    /// <summary>
    /// Accepts socket sessions and keeps each match's connections in one dictionary that also
    /// serves as its lock. It relays match data to the other members and sends join and leave
    /// presence events, with each send going through its connection's one-at-a-time lock.
    /// </summary>
    internal sealed record Presence(string UserId, string SessionId, string Username);

    // The client messages the game sends; any other key is ignored.
    internal sealed record Envelope(string? Cid, MatchCreate? MatchCreate, MatchDataSend? MatchDataSend);

    internal sealed record MatchCreate(string Name);

    internal sealed record MatchDataSend(string MatchId, string? OpCode, string? Data);

    // One connected socket: a session of a signed-in user.
    internal sealed class Connection
    {
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

        public Connection(WebSocket socket, Presence presence)
        {
            Socket = socket;
            Presence = presence;
        }

        public WebSocket Socket { get; }
        public Presence Presence { get; }

        public Task SendAsync(object envelope)
        {
            var json = JsonSerializer.SerializeToUtf8Bytes(envelope, Program.Json);
            return InTurnAsync(() => Socket.SendAsync(json, WebSocketMessageType.Text, true, CancellationToken.None));
        }

        // Answers the peer's close handshake.
        public Task CloseAsync()
        {
            return InTurnAsync(() => Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None));
        }

        // One frame at a time per socket; a peer that is already gone is skipped.
        private async Task InTurnAsync(Func<Task> write)
        {
            await sendLock.WaitAsync();
            try
            {
                await write();
            }
            catch (Exception e) when (e is WebSocketException || e is IOException || e is ObjectDisposedException)
            {
            }
            finally
            {
                sendLock.Release();
            }
        }
    }

    internal sealed class Realtime
    {
        // Match id -> the sessions in it; also the lock for all match state.
        private readonly Dictionary<string, List<Connection>> matches = new Dictionary<string, List<Connection>>();

        public async Task HandleAsync(HttpContext context)
        {
            var token = context.Request.Query["token"].ToString();
            // Only reads the uid and usn claims from the token's payload, whereas the Nakama
            // server also checks the token's signature and expiry.
            using var claims = JsonDocument.Parse(Base64Url.DecodeFromChars(token.Split('.')[1]));
            var presence = new Presence(
                claims.RootElement.GetProperty("uid").GetString()!,
                Guid.NewGuid().ToString(),
                claims.RootElement.GetProperty("usn").GetString()!);

            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            var connection = new Connection(socket, presence);
            try
            {
                await ReceiveLoopAsync(connection);
            }
            catch (Exception e) when (e is WebSocketException || e is IOException)
            {
                // The peer went away without a close handshake.
            }
            finally
            {
                await DisconnectAsync(connection);
            }
        }

        private async Task ReceiveLoopAsync(Connection connection)
        {
            var buffer = new byte[16 * 1024];
            var message = new MemoryStream();
            while (true)
            {
                var result = await connection.Socket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await connection.CloseAsync();
                    return;
                }
                message.Write(buffer, 0, result.Count);
                if (result.EndOfMessage)
                {
                    await HandleMessageAsync(connection, message.ToArray());
                    message.SetLength(0);
                }
            }
        }

        private async Task HandleMessageAsync(Connection connection, byte[] bytes)
        {
            Envelope? envelope;
            try
            {
                envelope = JsonSerializer.Deserialize<Envelope>(bytes, Program.Json);
            }
            catch (JsonException)
            {
                return;
            }

            if (envelope?.MatchCreate != null)
            {
                await MatchCreateAsync(connection, envelope.Cid, envelope.MatchCreate.Name);
            }
            else if (envelope?.MatchDataSend != null)
            {
                await MatchDataSendAsync(connection, envelope.MatchDataSend);
            }
        }

        // Creates the match named `name` or joins it: the same name gives the same id.
        private async Task MatchCreateAsync(Connection connection, string? cid, string name)
        {
            // Nakama derives a UUID from the name and adds the dot; here the name itself comes
            // before the dot.
            var matchId = name + ".";
            List<Connection> everyone;
            bool joined;
            lock (matches)
            {
                if (!matches.TryGetValue(matchId, out var members))
                {
                    matches[matchId] = members = new List<Connection>();
                }
                joined = !members.Contains(connection);
                if (joined)
                {
                    members.Add(connection);
                }
                everyone = members.ToList();
            }

            await connection.SendAsync(new
            {
                Cid = cid,
                Match = new
                {
                    MatchId = matchId,
                    Authoritative = false,
                    Size = everyone.Count,
                    Presences = everyone.Where(m => m != connection).Select(m => m.Presence),
                    Self = connection.Presence,
                },
            });

            if (joined)
            {
                foreach (var member in everyone)
                {
                    await member.SendAsync(new { MatchPresenceEvent = new { MatchId = matchId, Joins = new[] { connection.Presence } } });
                }
            }
        }

        // Relays the data to the other members of the match.
        private async Task MatchDataSendAsync(Connection connection, MatchDataSend send)
        {
            List<Connection> others;
            lock (matches)
            {
                others = matches[send.MatchId].Where(m => m != connection).ToList();
            }

            // Any presences list or reliable flag in the client's message is dropped, so every
            // other member gets the data and it is always marked reliable, whereas Nakama can
            // target chosen presences and send unreliably.
            var message = new
            {
                MatchData = new { send.MatchId, connection.Presence, send.OpCode, send.Data, Reliable = true },
            };
            foreach (var other in others)
            {
                await other.SendAsync(message);
            }
        }

        // Drops the session from its matches and tells the members left behind.
        private async Task DisconnectAsync(Connection connection)
        {
            var notices = new List<(string MatchId, List<Connection> Others)>();
            lock (matches)
            {
                foreach (var (matchId, members) in matches)
                {
                    if (members.Remove(connection))
                    {
                        notices.Add((matchId, members.ToList()));
                    }
                }
            }

            foreach (var (matchId, others) in notices)
            {
                foreach (var other in others)
                {
                    await other.SendAsync(new { MatchPresenceEvent = new { MatchId = matchId, Leaves = new[] { connection.Presence } } });
                }
            }
        }
    }
}
