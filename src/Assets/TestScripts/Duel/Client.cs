/*
 * Client routes each incoming message by its runtime type to a DuelManager and sends outgoing
 * messages straight to Server.Receive. A NewGameMessage builds a fresh DuelManager and loads the
 * game data. Start-game and next-turn messages are forwarded to that manager, so a NewGameMessage
 * has to arrive before either of them.
 */
namespace JALDALIX.Duel
{
    public class Client
    {
        public IServer Server { get; set; }
        public DuelManager DuelManager { get; private set; }

        /// <summary>
        /// Message types other than the three checked here are ignored.
        /// </summary>
        public void Receive(IMessage message)
        {
            if (message is NewGameMessage newGameMessage)
            {
                NewGame(newGameMessage);
                return;
            }

            if (message is StartGameMessage startGameMessage)
            {
                StartGame(startGameMessage);
                return;
            }

            if (message is NextTurnMessage nextTurnMessage)
            {
                NextTurn(nextTurnMessage);
                return;
            }
        }

        /// <summary>
        /// Server must be assigned before the first Send.
        /// </summary>
        public void Send(IMessage message)
        {
            Server.Receive(message);
        }

        public void NewGame(NewGameMessage message)
        {
            // Each new game replaces the previous manager and all of its state.
            DuelManager = new DuelManager(this);
            DuelManager.CreateNewGame(message.Data);
        }

        void StartGame(StartGameMessage message)
        {
            DuelManager.StartGame(message.Cards);
        }

        void NextTurn(NextTurnMessage message)
        {
            DuelManager.NextTurn(message.TurnIdx, message.PlayerTurnIdx);
        }
    }
}
