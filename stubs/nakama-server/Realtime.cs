// Stand-in for the Nakama server: the realtime socket at /ws (match_create, presence events, match_data relay).

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace NakamaStub
{
    // One connected socket: a session of a signed-in user.
    internal sealed class Connection
    {
        private static readonly TimeSpan SendTimeout = TimeSpan.FromSeconds(10);
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

        public Connection(WebSocket socket, SessionClaims claims)
        {
            Socket = socket;
            UserId = claims.UserId;
            Username = claims.Username;
        }

        public WebSocket Socket { get; }
        public string SessionId { get; } = Guid.NewGuid().ToString();
        public string UserId { get; }
        public string Username { get; }

        // Match ids this session is in; guarded by Realtime's lock.
        public HashSet<string> MatchIds { get; } = new HashSet<string>();

        // One frame at a time per socket; a peer that stops reading is dropped after SendTimeout.
        public async Task SendAsync(byte[] json)
        {
            await sendLock.WaitAsync();
            try
            {
                if (Socket.State != WebSocketState.Open)
                {
                    return;
                }
                using var timeout = new CancellationTokenSource(SendTimeout);
                await Socket.SendAsync(json, WebSocketMessageType.Text, true, timeout.Token);
            }
            catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is ObjectDisposedException || e is IOException)
            {
                Socket.Abort();
            }
            finally
            {
                sendLock.Release();
            }
        }

        // Answers or starts the close handshake, in turn with the sends.
        public async Task CloseAsync(WebSocketCloseStatus status, string? description)
        {
            await sendLock.WaitAsync();
            try
            {
                if (Socket.State == WebSocketState.Open || Socket.State == WebSocketState.CloseReceived)
                {
                    using var timeout = new CancellationTokenSource(SendTimeout);
                    await Socket.CloseOutputAsync(status, description, timeout.Token);
                }
            }
            catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is ObjectDisposedException || e is IOException)
            {
                Socket.Abort();
            }
            finally
            {
                sendLock.Release();
            }
        }

        public void WritePresence(Utf8JsonWriter w)
        {
            w.WriteStartObject();
            w.WriteString("user_id", UserId);
            w.WriteString("session_id", SessionId);
            w.WriteString("username", Username);
            w.WriteEndObject();
        }
    }

    internal sealed class Realtime
    {
        private const int MaxMessageBytes = 256 * 1024;

        private readonly Accounts accounts;
        private readonly ILogger logger;
        private readonly object gate = new object();
        private readonly Dictionary<string, List<Connection>> matches = new Dictionary<string, List<Connection>>();

        public Realtime(Accounts accounts, ILogger logger)
        {
            this.accounts = accounts;
            this.logger = logger;
        }

        public async Task HandleAsync(HttpContext context)
        {
            var claims = accounts.ReadToken(context.Request.Query["token"]);
            if (claims == null)
            {
                context.Response.StatusCode = 401;
                await context.Response.WriteAsync("Missing or invalid token");
                return;
            }
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                return;
            }

            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            var connection = new Connection(socket, claims);
            logger.LogInformation("{User} connected (session {Session})", connection.Username, connection.SessionId);
            try
            {
                await ReceiveLoopAsync(connection);
            }
            catch (Exception e) when (e is WebSocketException || e is IOException || e is OperationCanceledException)
            {
                // The peer went away without a close handshake.
            }
            finally
            {
                await DisconnectAsync(connection);
                logger.LogInformation("{User} disconnected (session {Session})", connection.Username, connection.SessionId);
            }
        }

        private async Task ReceiveLoopAsync(Connection connection)
        {
            var socket = connection.Socket;
            var buffer = new byte[16 * 1024];
            var message = new MemoryStream();
            while (socket.State == WebSocketState.Open)
            {
                var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await connection.CloseAsync(WebSocketCloseStatus.NormalClosure, null);
                    return;
                }
                message.Write(buffer, 0, result.Count);
                if (message.Length > MaxMessageBytes)
                {
                    await connection.CloseAsync(WebSocketCloseStatus.MessageTooBig, "Message too big");
                    return;
                }
                if (!result.EndOfMessage)
                {
                    continue;
                }
                var bytes = message.ToArray();
                message.SetLength(0);
                await HandleMessageAsync(connection, bytes);
            }
        }

        private async Task HandleMessageAsync(Connection connection, byte[] bytes)
        {
            JsonDocument document;
            try
            {
                document = JsonDocument.Parse(bytes);
            }
            catch (JsonException)
            {
                await connection.SendAsync(Error(null, "Could not parse message."));
                return;
            }

            using (document)
            {
                var envelope = document.RootElement;
                if (envelope.ValueKind != JsonValueKind.Object)
                {
                    await connection.SendAsync(Error(null, "Could not parse message."));
                    return;
                }
                string? cid = null;
                if (envelope.TryGetProperty("cid", out var cidElement) && cidElement.ValueKind == JsonValueKind.String)
                {
                    cid = cidElement.GetString();
                }

                if (envelope.TryGetProperty("match_create", out var create) && create.ValueKind == JsonValueKind.Object)
                {
                    await MatchCreateAsync(connection, cid, create);
                }
                else if (envelope.TryGetProperty("match_data_send", out var send) && send.ValueKind == JsonValueKind.Object)
                {
                    await MatchDataSendAsync(connection, cid, send);
                }
                else if (cid != null)
                {
                    await connection.SendAsync(Error(cid, "Unrecognized message."));
                }
            }
        }

        // Creates the match named `name` (the same name gives the same id) or joins it; no name makes a new one.
        private async Task MatchCreateAsync(Connection connection, string? cid, JsonElement payload)
        {
            string? name = null;
            if (payload.TryGetProperty("name", out var nameElement) && nameElement.ValueKind == JsonValueKind.String)
            {
                name = nameElement.GetString();
            }
            var matchId = (string.IsNullOrEmpty(name) ? Guid.NewGuid() : NameToUuid(name)).ToString() + ".";

            List<Connection> others;
            List<Connection> everyone;
            bool joined;
            lock (gate)
            {
                if (!matches.TryGetValue(matchId, out var members))
                {
                    members = new List<Connection>();
                    matches[matchId] = members;
                }
                joined = !members.Contains(connection);
                if (joined)
                {
                    members.Add(connection);
                    connection.MatchIds.Add(matchId);
                }
                others = members.Where(m => m != connection).ToList();
                everyone = members.ToList();
            }

            await connection.SendAsync(Program.Json(w =>
            {
                w.WriteStartObject();
                if (cid != null)
                {
                    w.WriteString("cid", cid);
                }
                w.WritePropertyName("match");
                w.WriteStartObject();
                w.WriteString("match_id", matchId);
                w.WriteBoolean("authoritative", false);
                w.WriteNumber("size", everyone.Count);
                w.WritePropertyName("presences");
                w.WriteStartArray();
                foreach (var other in others)
                {
                    other.WritePresence(w);
                }
                w.WriteEndArray();
                w.WritePropertyName("self");
                connection.WritePresence(w);
                w.WriteEndObject();
                w.WriteEndObject();
            }));

            if (joined)
            {
                var joinEvent = PresenceEvent(matchId, "joins", connection);
                foreach (var member in everyone)
                {
                    await member.SendAsync(joinEvent);
                }
            }
        }

        // Relays the data to the other members (or to those in `presences` when it is not empty).
        private async Task MatchDataSendAsync(Connection connection, string? cid, JsonElement payload)
        {
            string? matchId = null;
            if (payload.TryGetProperty("match_id", out var idElement) && idElement.ValueKind == JsonValueKind.String)
            {
                matchId = idElement.GetString();
            }
            long opCode = 0;
            var opCodeValid = !payload.TryGetProperty("op_code", out var opElement)
                || (opElement.ValueKind == JsonValueKind.String && long.TryParse(opElement.GetString(), out opCode))
                || (opElement.ValueKind == JsonValueKind.Number && opElement.TryGetInt64(out opCode));
            var data = "";
            var dataValid = true;
            if (payload.TryGetProperty("data", out var dataElement))
            {
                dataValid = dataElement.ValueKind == JsonValueKind.String;
                if (dataValid)
                {
                    data = dataElement.GetString() ?? "";
                    dataValid = IsBase64(data);
                }
            }
            if (string.IsNullOrEmpty(matchId) || !opCodeValid || !dataValid)
            {
                if (cid != null)
                {
                    await connection.SendAsync(Error(cid, "Invalid match data."));
                }
                return;
            }

            var targets = new HashSet<string>();
            if (payload.TryGetProperty("presences", out var presences) && presences.ValueKind == JsonValueKind.Array)
            {
                foreach (var presence in presences.EnumerateArray())
                {
                    if (presence.ValueKind == JsonValueKind.Object
                        && presence.TryGetProperty("session_id", out var sessionId)
                        && sessionId.ValueKind == JsonValueKind.String)
                    {
                        targets.Add(sessionId.GetString()!);
                    }
                }
            }

            List<Connection> recipients;
            lock (gate)
            {
                if (!matches.TryGetValue(matchId, out var members) || !members.Contains(connection))
                {
                    return;
                }
                recipients = members
                    .Where(m => m != connection && (targets.Count == 0 || targets.Contains(m.SessionId)))
                    .ToList();
            }

            var message = Program.Json(w =>
            {
                w.WriteStartObject();
                w.WritePropertyName("match_data");
                w.WriteStartObject();
                w.WriteString("match_id", matchId);
                w.WritePropertyName("presence");
                connection.WritePresence(w);
                w.WriteString("op_code", opCode.ToString());
                w.WriteString("data", data);
                w.WriteBoolean("reliable", true);
                w.WriteEndObject();
                w.WriteEndObject();
            });
            foreach (var recipient in recipients)
            {
                await recipient.SendAsync(message);
            }
        }

        // Drops the session from its matches and tells the members left behind.
        private async Task DisconnectAsync(Connection connection)
        {
            var notices = new List<(string MatchId, List<Connection> Others)>();
            lock (gate)
            {
                foreach (var matchId in connection.MatchIds)
                {
                    if (!matches.TryGetValue(matchId, out var members))
                    {
                        continue;
                    }
                    members.Remove(connection);
                    if (members.Count == 0)
                    {
                        matches.Remove(matchId);
                    }
                    else
                    {
                        notices.Add((matchId, members.ToList()));
                    }
                }
                connection.MatchIds.Clear();
            }

            foreach (var (matchId, others) in notices)
            {
                var leaveEvent = PresenceEvent(matchId, "leaves", connection);
                foreach (var other in others)
                {
                    await other.SendAsync(leaveEvent);
                }
            }
        }

        private static byte[] PresenceEvent(string matchId, string list, Connection who)
        {
            return Program.Json(w =>
            {
                w.WriteStartObject();
                w.WritePropertyName("match_presence_event");
                w.WriteStartObject();
                w.WriteString("match_id", matchId);
                w.WritePropertyName(list);
                w.WriteStartArray();
                who.WritePresence(w);
                w.WriteEndArray();
                w.WriteEndObject();
                w.WriteEndObject();
            });
        }

        private static byte[] Error(string? cid, string message)
        {
            return Program.Json(w =>
            {
                w.WriteStartObject();
                if (cid != null)
                {
                    w.WriteString("cid", cid);
                }
                w.WritePropertyName("error");
                w.WriteStartObject();
                w.WriteNumber("code", 3);
                w.WriteString("message", message);
                w.WriteEndObject();
                w.WriteEndObject();
            });
        }

        private static bool IsBase64(string text)
        {
            var buffer = new byte[text.Length];
            return Convert.TryFromBase64String(text, buffer, out _);
        }

        // A name-based UUID (version 5, SHA-1, nil namespace), as real Nakama derives a named match's id.
        private static Guid NameToUuid(string name)
        {
            var input = new byte[16 + Encoding.UTF8.GetByteCount(name)];
            Encoding.UTF8.GetBytes(name, 0, name.Length, input, 16);
            var hash = SHA1.HashData(input);
            hash[6] = (byte)((hash[6] & 0x0F) | 0x50);
            hash[8] = (byte)((hash[8] & 0x3F) | 0x80);
            return new Guid(hash.AsSpan(0, 16), bigEndian: true);
        }
    }
}
