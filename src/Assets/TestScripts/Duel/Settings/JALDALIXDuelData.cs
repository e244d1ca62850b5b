/*
 * These are the data containers for a duel. GameData bundles per-player state with the shared turn
 * state, and NewGameData adds the local player's index and profile details. Three message classes
 * carry the payloads that Client.Receive dispatches. PlayerData tracks life, draw pile size, zones
 * and hand, and Draw moves identities into the hand while lowering the pile count. TurnData starts
 * at turn 0 in the Setup phase, and each NextTurn increments the index, records whose turn it is,
 * enters the Draw phase and clears the per-turn lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALDALIX.Duel
{
    public class GameData
    {
        public PlayerData[] PlayerDatas { get; }
        public TurnData TurnData { get; }

        public GameData(PlayerData[] playerDatas, TurnData turnData)
        {
            PlayerDatas = playerDatas;
            TurnData = turnData;
        }
    }

    public class NewGameData
    {
        public GameData GameData { get; }
        public short UserPlayerIdx { get; }
        public PlayerDetailData[] DetailDatas { get; }

        public NewGameData(GameData gameData, short userPlayerIdx, PlayerDetailData[] detailDatas)
        {
            GameData = gameData;
            UserPlayerIdx = userPlayerIdx;
            DetailDatas = detailDatas;
        }
    }

    public class PlayerDetailData
    {
        public string Id { get; }
        public string Name { get; }
        public string Avt { get; }

        public PlayerDetailData(string id, string name, string avt)
        {
            Id = id;
            Name = name;
            Avt = avt;
        }
    }

    public class PlayerData
    {
        readonly int _id;

        public int LifePoint { get; private set; }
        public int DrawPileNumber { get; private set; }
        public List<CardIdentify> GYPile { get; }
        public List<Card> HeroZone { get; }
        public List<Card> SpellZone { get; }
        public List<CardIdentify> Hands { get; }
        
        public PlayerData(int id, int lifePoint, int drawPileNumber, List<Card> heroZone)
        {
            _id = id;
            LifePoint = lifePoint;
            DrawPileNumber = drawPileNumber;
            GYPile = new List<CardIdentify>();
            // The heroZone list is kept as given rather than copied, so later changes the caller
            // makes to it show up here.
            HeroZone = heroZone;
            SpellZone = new List<Card>();
            Hands = new List<CardIdentify>();
        }

        public void Draw(List<CardIdentify> cards)
        {
            // There is no lower bound, so drawing more than the pile holds goes negative: 2 left
            // and 5 drawn gives -3.
            DrawPileNumber -= cards.Count;
            Hands.AddRange(cards);
            
            List<CardIdentify> cardIds = new List<CardIdentify>();
            foreach (CardIdentify card in cards)
            {
                // Only cards whose PlayerIdx is 0 are collected for logging. The hand has already
                // received every card.
                if (card.PlayerIdx == 0) cardIds.Add(card);
            }

            Debug.Log($"Player draw {cardIds.Count} cards");

            foreach (CardIdentify ci in cardIds)
            {
                Debug.Log("Card: " + ci.CardId);
            }
        }
    }

    public class TurnData
    {
        public int TurnIdx { get; private set; }
        public short PlayerTurn { get; private set; }
        public Phase CurrentPhase { get; private set; }
        public List<CardIdentify> CombatHeros { get; private set; }
        public List<CardIdentify> PlayedNumberCards { get; private set; }

        public TurnData()
        {
            TurnIdx = 0;
            PlayerTurn = 0;
            CurrentPhase = Phase.Setup;
            CombatHeros = new List<CardIdentify>();
            PlayedNumberCards = new List<CardIdentify>();
        }

        public void NextTurn(short playerTurnIdx)
        {
            TurnIdx += 1;
            PlayerTurn = playerTurnIdx;
            
            CurrentPhase = Phase.Draw;
            // Clearing keeps the same list instances, so references held elsewhere see the emptied
            // lists.
            CombatHeros.Clear();
            PlayedNumberCards.Clear();
        }
    }

    public class NewGameMessage : IMessage
    {
        public NewGameData Data { get; }

        public NewGameMessage(NewGameData data)
        {
            Data = data;
        }
    }

    public class StartGameMessage : IMessage
    {
        public List<CardIdentify> Cards { get; private set; }

        public StartGameMessage(List<CardIdentify> cards)
        {
            Cards = cards;
        }
    }

    public class NextTurnMessage : IMessage
    {
        public int TurnIdx { get; private set; }
        public short PlayerTurnIdx { get; private set; }

        public NextTurnMessage(int turnIdx, short playerTurnIdx)
        {
            TurnIdx = turnIdx;
            PlayerTurnIdx = playerTurnIdx;
        }
    }
}
