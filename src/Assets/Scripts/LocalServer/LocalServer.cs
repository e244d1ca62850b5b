/*
 * Runs a bot game locally without a network. StartBotGame builds two draw piles and player data
 * from fixed demo decks, sends the client a NewGameMessage, then sends a StartGameMessage carrying
 * a fixed list of ten cards. Only CreateBotGameData, reached through GenerateNewBotGame, assigns
 * gameData and drawPiles, and only GenerateNewBotGame assigns playerDetailDatas, so any code
 * reading these fields has to run after it. Messages coming back from the client are only logged
 * for the start-game and next-turn types.
 */
using System.Collections.Generic;
using UnityEngine;
using JALDALIX.Duel;

namespace JALDALIX.Duel.LocalServer
{
    public class LocalServer : IServer
    {
        private Client Client { get; set; }

        private List<PlayerDetailData> playerDetailDatas;
        private GameData gameData;
        private List<DrawPile> drawPiles;
        /// <summary>
        /// Seat indexes: the user is player 0 and the bot is player 1, matching their positions in
        /// playerDetailDatas and drawPiles.
        /// </summary>
        private short userIdx = 0;
        private short botIdx = 1;

        public LocalServer(Client client)
        {
            Client = client;
        }

        public void Receive(IMessage message)
        {
            // Any message type other than these two matches no case and has no effect.
            switch (message)
            {
                case StartGameMessage _:
                    Debug.Log("Start game message received: " + message);
                    break;
                case NextTurnMessage _:
                    Debug.Log("Next turn message received: " + message);
                    break;
            }
        }

        public void StartBotGame()
        {
            // Order matters: the new-game message goes first, and building it is what fills
            // gameData and drawPiles.
            Client.Receive(new NewGameMessage(GenerateNewBotGame()));
            Client.Receive(new StartGameMessage(StartNewGame()));
        }

        private NewGameData GenerateNewBotGame()
        {
            var user = new PlayerDetailData("user_id", "You", "");
            var bot = new PlayerDetailData("bot_id", "Bot", "");

            playerDetailDatas = new List<PlayerDetailData> { user, bot };
            gameData = CreateBotGameData();

            return new NewGameData(gameData, userIdx, playerDetailDatas.ToArray());
        }

        /// <summary>
        /// Returns a fixed list of ten card identities, five owned by player 0 and five by player
        /// 1, each with copy index 3; the draw piles built earlier are not read here.
        /// </summary>
        private List<CardIdentify> StartNewGame()
        {
            var c1 = new CardIdentify(0, "card_id_1", 3);
            var c2 = new CardIdentify(0, "card_id_2", 3);
            var c3 = new CardIdentify(0, "card_id_3", 3);
            var c4 = new CardIdentify(0, "card_id_4", 3);
            var c5 = new CardIdentify(0, "card_id_5", 3);
            var c6 = new CardIdentify(1, "card_id_6", 3);
            var c7 = new CardIdentify(1, "card_id_7", 3);
            var c8 = new CardIdentify(1, "card_id_8", 3);
            var c9 = new CardIdentify(1, "card_id_9", 3);
            var c10 = new CardIdentify(1, "card_id_10", 3);

            List<CardIdentify> hand = new List<CardIdentify>();
            hand.Add(c1);
            hand.Add(c2);
            hand.Add(c3);
            hand.Add(c4);
            hand.Add(c5);
            hand.Add(c6);
            hand.Add(c7);
            hand.Add(c8);
            hand.Add(c9);
            hand.Add(c10);

            return hand;
        }

        private GameData CreateBotGameData()
        {
            var userDeck = GetUserDeck();
            var botDeck = GetBotDeck();

            // Each pile gets its own number card list; with the demo deck of one spell plus the
            // single number card, each pile's Count is 2.
            var userDrawPile = new DrawPile(userIdx, userDeck, GetNumberCardList());
            var botDrawPile = new DrawPile(botIdx, botDeck, GetNumberCardList());

            drawPiles = new List<DrawPile> { userDrawPile, botDrawPile };

            // Both players receive the same constant 30, along with their own pile size and the
            // hero cards converted from their deck's hero ids.
            var user = new PlayerData(userIdx, 30, userDrawPile.Count, HeroCard.Ids2Cards(userDeck.Heros));
            var bot = new PlayerData(botIdx, 30, botDrawPile.Count, HeroCard.Ids2Cards(botDeck.Heros));

            var playerDatas = new List<PlayerData> { user, bot };
            var turnData = new TurnData();

            return new GameData(playerDatas.ToArray(), turnData);
        }

        private Deck GetBotDeck()
        {
            return GetDemoDeck("0");
        }

        private Deck GetUserDeck()
        {
            return GetDemoDeck("0");
        }

        /// <summary>
        /// Builds a deck holding one hero id and one spell id.
        /// </summary>
        private Deck GetDemoDeck(string demoDeckId)
        {
            var heros = new List<string> { "chau_hoa_phong" };
            var spells = new List<string> { "song_loi_kiem" };

            return new Deck(heros, spells);
        }

        private List<string> GetNumberCardList()
        {
            List<string> numCard = new List<string>();
            numCard.Add("1");
            return numCard;
        }
    }

}
