// Stand-in for Nakama's Unity SDK socket helper (Nakama.ClientExtensions.NewSocket), on the package's WebSocketStdlibAdapter.
namespace Nakama
{
    public static class ClientExtensions
    {
        public static ISocket NewSocket(this IClient client)
        {
            return Socket.From(client, new WebSocketStdlibAdapter());
        }
    }
}
