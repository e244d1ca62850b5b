/*
 * DuelManager holds the client-side state of a two-player duel. CreateNewGame stores the game
 * data, the player details and the local player's index. StartGame deals the opening hands, and
 * NextTurn advances the shared turn data. Player indices are 0 and 1, and the opponent is
 * whichever index the user is not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cards;
using TMPro;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace JALDALIX.Duel
{
    public class DuelManager : MonoBehaviour
    {
        Client Client { get; }

        public PlayerDetailData[] DetailDatas { get; private set; }
        public GameData GameData { get; private set; }
        public TurnData TurnData => GameData.TurnData;
        public short UserPlayerIdx { get; private set; }

        /// <summary>
        /// A UserPlayerIdx of 0 gives 1, and any other value, including 1, gives 0.
        /// </summary>
        public short OppPlayerIdx => (short)(UserPlayerIdx == 0 ? 1 : 0);

        public DuelManager(Client client)
        {
            Client = client;
        }

        public void CreateNewGame(NewGameData data)
        {
            Debug.Log("Duel manager create game");

            DetailDatas = data.DetailDatas;
            GameData = data.GameData;
            UserPlayerIdx = data.UserPlayerIdx;
        }

        /// <summary>
        /// The user's hand is drawn with real card identities. The opponent gets the same number of
        /// placeholders, so only the count of the opponent's cards is known.
        /// </summary>
        public void StartGame(List<CardIdentify> cards)
        {
            Debug.Log("Duel manager start game");
            Draw(UserPlayerIdx, cards);
            Draw(OppPlayerIdx, CardIdentify.Unknowns(cards.Count, OppPlayerIdx));
        }

        void Draw(short playerIdx, List<CardIdentify> cardIdentifies)
        {
            GetPlayerData(playerIdx).Draw(cardIdentifies);
        }

        /// <summary>
        /// There is no bounds check, so a playerIdx outside PlayerDatas makes the array indexer
        /// throw.
        /// </summary>
        public PlayerData GetPlayerData(int playerIdx)
        {
            return GameData.PlayerDatas[playerIdx];
        }

        public void NextTurn(int turnIdx, short playerTurnIdx)
        {
            // A mismatched turn index is only logged, and the turn still advances by one. For
            // example, a current turn of 3 and a received 5 leaves TurnIdx at 4.
            if (turnIdx != TurnData.TurnIdx + 1) Debug.LogError("Toang");

            TurnData.NextTurn(playerTurnIdx);
        }
    }
}
