/*
 * Inspector buttons that start a local bot game and send a test NextTurnMessage. StartServer links
 * the Client and LocalServer to each other, so it must run before SendMessage uses _client.
 */
using EditorAttributes;
using JALDALIX.Duel;
using JALDALIX.Duel.LocalServer;
using UnityEngine;

public class Server : MonoBehaviour
{
    private LocalServer _localServer;
    private Client _client;

    [SerializeField, ButtonField("StartServer")] private Void startServerButton;
    [SerializeField, ButtonField("SendMessage")] private Void sendMessageButton;

    public void StartServer()
    {
        _client = new Client();
        _localServer = new LocalServer(_client);
        _client.Server = _localServer;
        _localServer.StartBotGame();
    }

    public void SendMessage()
    {
        NextTurnMessage message = new NextTurnMessage(1, 1);
        _client.Send(message);
    }
}
