// Stand-in for the Nakama server: only what the game's NakamaServer.cs calls.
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
using System.Buffers.Text;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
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

        // snake_case keys, left out when null; non-ASCII text is kept as is (the client's TinyJson reads it plainly).
        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        public static async Task Main(string[] args)
        {
            await Build(args).RunAsync();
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
            app.UseWebSockets();
            app.MapPost("/v2/account/authenticate/device", new Accounts(serverKey).AuthenticateDeviceAsync);
            app.Map("/ws", new Realtime().HandleAsync);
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
    }

    internal sealed class Accounts
    {
        private readonly string basicAuth;
        private readonly ConcurrentDictionary<string, (string UserId, string Username)> byDevice =
            new ConcurrentDictionary<string, (string UserId, string Username)>();

        public Accounts(string serverKey)
        {
            basicAuth = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(serverKey + ":"));
        }

        // The device's account (made on first sign-in, named by `username`) and a session token for it.
        public async Task AuthenticateDeviceAsync(HttpContext context)
        {
            if (context.Request.Headers.Authorization != basicAuth)
            {
                context.Response.StatusCode = 401;
                await context.Response.WriteAsJsonAsync(new { Error = "Server key invalid", Code = 16, Message = "Server key invalid" }, Program.Json);
                return;
            }

            using var body = await JsonDocument.ParseAsync(context.Request.Body);
            // Nakama refuses a device ID outside 10 to 128 bytes; this stub takes any ID.
            var deviceId = body.RootElement.GetProperty("id").GetString()!;
            var userId = Guid.NewGuid().ToString();
            var username = context.Request.Query["username"].ToString();
            // Unlike Nakama, this stub ignores the create parameter, so an unknown device always
            // gets an account, and it lets two accounts share a username.
            var account = byDevice.GetOrAdd(deviceId, (userId, username == "" ? "user" + userId.Substring(0, 8) : username));

            // An unsigned JWT: the client only reads the claims, the socket takes the user from them.
            var claims = JsonSerializer.SerializeToUtf8Bytes(new
            {
                Uid = account.UserId,
                Usn = account.Username,
                Exp = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeSeconds(),
            }, Program.Json);
            var token = Base64Url.EncodeToString(Encoding.UTF8.GetBytes("{\"alg\":\"none\"}")) + "." + Base64Url.EncodeToString(claims) + ".";
            // Nakama also returns a refresh token and a created flag; this stub sends the token
            // alone.
            await context.Response.WriteAsJsonAsync(new { Token = token }, Program.Json);
        }
    }
}
