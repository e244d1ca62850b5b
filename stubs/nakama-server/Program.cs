// Stand-in for the Nakama server: only what the game's NakamaServer.cs calls (see shared/nakama-protocol.md).
//
// Start:    dotnet run --project stubs/nakama-server        listens on http://127.0.0.1:7350
// Settings: environment variable NAKAMA_PORT (default 7350; 0 picks a free port)
//           environment variable NAKAMA_SERVER_KEY (default "defaultkey", the Basic-auth user of device sign-in)
//           (both may also be given as arguments: --NAKAMA_PORT=7351)
// In-process (tests): var app = await NakamaStub.Program.StartAsync(0); int port = NakamaStub.Program.GetPort(app);
//           ... await app.StopAsync(); await app.DisposeAsync();
//
// Serves POST /v2/account/authenticate/device and the realtime socket at /ws (Realtime.cs). All state is in memory.

using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace NakamaStub
{
    public static class Program
    {
        public const int DefaultPort = 7350;
        public const string DefaultServerKey = "defaultkey";

        public static async Task Main(string[] args)
        {
            var app = Build(args);
            await app.RunAsync();
        }

        // Builds (does not start) the server, reading NAKAMA_PORT and NAKAMA_SERVER_KEY from the environment or args.
        public static WebApplication Build(string[] args)
        {
            // No file watchers: tests may start many of these in one process.
            var allArgs = new[] { "--hostBuilder:reloadConfigOnChange=false" }.Concat(args).ToArray();
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = allArgs,
                ContentRootPath = AppContext.BaseDirectory,
            });

            var port = builder.Configuration.GetValue("NAKAMA_PORT", DefaultPort);
            var serverKey = builder.Configuration.GetValue("NAKAMA_SERVER_KEY", DefaultServerKey) ?? DefaultServerKey;

            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

            var app = builder.Build();
            var accounts = new Accounts(serverKey);
            var realtime = new Realtime(accounts, app.Logger);

            app.UseWebSockets();
            app.MapPost("/v2/account/authenticate/device", accounts.AuthenticateDeviceAsync);
            app.Map("/ws", realtime.HandleAsync);
            return app;
        }

        // Builds and starts the server on 127.0.0.1:port (0 = a free port, see GetPort).
        public static async Task<WebApplication> StartAsync(int port = DefaultPort, string serverKey = DefaultServerKey)
        {
            var app = Build(new[] { $"--NAKAMA_PORT={port}", $"--NAKAMA_SERVER_KEY={serverKey}" });
            await app.StartAsync();
            return app;
        }

        // The port a started server listens on.
        public static int GetPort(WebApplication app)
        {
            var addresses = ((IApplicationBuilder)app).ServerFeatures.Get<IServerAddressesFeature>()!.Addresses;
            return new Uri(addresses.First()).Port;
        }

        // Writes one JSON document; non-ASCII text is kept as is (the client's TinyJson reads it plainly).
        internal static byte[] Json(Action<Utf8JsonWriter> write)
        {
            var buffer = new ArrayBufferWriter<byte>();
            using (var writer = new Utf8JsonWriter(buffer, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                write(writer);
            }
            return buffer.WrittenSpan.ToArray();
        }
    }

    internal sealed record Account(string UserId, string Username);

    // The claims of a valid session token.
    internal sealed record SessionClaims(string UserId, string Username);

    internal sealed class Accounts
    {
        private const int TokenLifetimeSeconds = 24 * 3600;
        private const int RefreshLifetimeSeconds = 7 * 24 * 3600;

        private readonly string serverKey;
        private readonly byte[] signingKey = RandomNumberGenerator.GetBytes(32);
        private readonly object gate = new object();
        private readonly Dictionary<string, Account> byDevice = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> userIdByUsername = new Dictionary<string, string>();

        public Accounts(string serverKey)
        {
            this.serverKey = serverKey;
        }

        public async Task AuthenticateDeviceAsync(HttpContext context)
        {
            if (!HasServerKey(context.Request))
            {
                await WriteErrorAsync(context, 401, 16, "Server key invalid");
                return;
            }

            string? deviceId = null;
            try
            {
                using var body = await JsonDocument.ParseAsync(context.Request.Body);
                if (body.RootElement.ValueKind == JsonValueKind.Object
                    && body.RootElement.TryGetProperty("id", out var id)
                    && id.ValueKind == JsonValueKind.String)
                {
                    deviceId = id.GetString();
                }
            }
            catch (JsonException)
            {
                await WriteErrorAsync(context, 400, 3, "Improperly formatted request body.");
                return;
            }

            if (string.IsNullOrEmpty(deviceId))
            {
                await WriteErrorAsync(context, 400, 3, "Device ID is required.");
                return;
            }
            if (deviceId.Length < 10 || deviceId.Length > 128)
            {
                await WriteErrorAsync(context, 400, 3, "Device ID invalid, must be 10-128 bytes.");
                return;
            }

            string? username = context.Request.Query["username"];
            if (!string.IsNullOrEmpty(username) && (username.Length > 128 || username.Any(char.IsControl)))
            {
                await WriteErrorAsync(context, 400, 3, "Username invalid, no spaces or control characters allowed.");
                return;
            }
            var create = !string.Equals(context.Request.Query["create"], "false", StringComparison.OrdinalIgnoreCase);

            Account? account;
            var created = false;
            lock (gate)
            {
                if (!byDevice.TryGetValue(deviceId, out account))
                {
                    if (!create)
                    {
                        account = null;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(username))
                        {
                            do
                            {
                                username = RandomUsername();
                            }
                            while (userIdByUsername.ContainsKey(username));
                        }
                        if (!userIdByUsername.ContainsKey(username))
                        {
                            account = new Account(Guid.NewGuid().ToString(), username);
                            byDevice[deviceId] = account;
                            userIdByUsername[username] = account.UserId;
                            created = true;
                        }
                    }
                }
            }

            if (account == null)
            {
                if (create)
                {
                    await WriteErrorAsync(context, 409, 6, "Username is already in use.");
                }
                else
                {
                    await WriteErrorAsync(context, 404, 5, "User account not found.");
                }
                return;
            }

            var token = MakeToken(account, TokenLifetimeSeconds);
            var refreshToken = MakeToken(account, RefreshLifetimeSeconds);
            var reply = Program.Json(w =>
            {
                w.WriteStartObject();
                w.WriteString("token", token);
                w.WriteString("refresh_token", refreshToken);
                w.WriteBoolean("created", created);
                w.WriteEndObject();
            });
            context.Response.ContentType = "application/json";
            await context.Response.Body.WriteAsync(reply);
        }

        // Checks "header.payload.signature": our own signature, not expired. Null when invalid.
        public SessionClaims? ReadToken(string? token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            var parts = token.Split('.');
            if (parts.Length != 3)
            {
                return null;
            }
            var expected = Base64Url(Sign(parts[0] + "." + parts[1]));
            if (!CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(expected), Encoding.ASCII.GetBytes(parts[2])))
            {
                return null;
            }
            try
            {
                using var claims = JsonDocument.Parse(FromBase64Url(parts[1]));
                var root = claims.RootElement;
                var userId = root.GetProperty("uid").GetString();
                var username = root.GetProperty("usn").GetString();
                var expires = root.GetProperty("exp").GetInt64();
                if (userId == null || username == null || expires <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                {
                    return null;
                }
                return new SessionClaims(userId, username);
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is KeyNotFoundException || e is InvalidOperationException)
            {
                return null;
            }
        }

        private bool HasServerKey(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            try
            {
                var decoded = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                var colon = decoded.IndexOf(':');
                var user = colon < 0 ? decoded : decoded.Substring(0, colon);
                return user == serverKey;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private string MakeToken(Account account, int lifetimeSeconds)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var header = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            var payload = Base64Url(Program.Json(w =>
            {
                w.WriteStartObject();
                w.WriteString("tid", Guid.NewGuid().ToString());
                w.WriteString("uid", account.UserId);
                w.WriteString("usn", account.Username);
                w.WriteNumber("exp", (int)Math.Min(int.MaxValue, now + lifetimeSeconds));
                w.WriteNumber("iat", (int)now);
                w.WriteEndObject();
            }));
            return header + "." + payload + "." + Base64Url(Sign(header + "." + payload));
        }

        private byte[] Sign(string text)
        {
            return HMACSHA256.HashData(signingKey, Encoding.ASCII.GetBytes(text));
        }

        private static string RandomUsername()
        {
            const string letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            return new string(Enumerable.Range(0, 10).Select(_ => letters[RandomNumberGenerator.GetInt32(letters.Length)]).ToArray());
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] FromBase64Url(string text)
        {
            var padded = text.Replace('-', '+').Replace('_', '/');
            padded += new string('=', (4 - padded.Length % 4) % 4);
            return Convert.FromBase64String(padded);
        }

        private static async Task WriteErrorAsync(HttpContext context, int status, int code, string message)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            await context.Response.Body.WriteAsync(Program.Json(w =>
            {
                w.WriteStartObject();
                w.WriteString("error", message);
                w.WriteNumber("code", code);
                w.WriteString("message", message);
                w.WriteEndObject();
            }));
        }
    }
}
