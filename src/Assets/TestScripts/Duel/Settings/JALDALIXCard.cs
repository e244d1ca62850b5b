/*
 * These classes are the duel's card model. An abstract Card is identified by an id plus a copy
 * index that tells duplicates of the same id apart, and it has hero, number and spell variants.
 * CardIdentify also records the owning player. The Ids2Cards helpers turn a list of ids into cards
 * whose copy index counts earlier occurrences of the same id. Unknowns builds identical
 * placeholder entries, which StartGame uses for the opponent's hand.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JALDALIX.Duel
{
    public abstract class Card
    {
        public string Id { get; }
        public short CopyIdx { get; }

        public Card(string id, short copyIdx)
        {
            Id = id;
            CopyIdx = copyIdx;
        }

        /// <summary>
        /// The int overload narrows with a cast, so in an unchecked context values above
        /// short.MaxValue wrap.
        /// </summary>
        public Card(string id, int copyIdx)
        {
            Id = id;
            CopyIdx = (short)copyIdx;
        }
    }

    public class HeroCard : Card
    {
        public short Power { get; }
        public short LifeCounter { get; }
        public string MainSkill { get; set; }
        public string SubSkill { get; set; }
        public string UltimateSkill { get; set; }

        public HeroCard(string id, int copyIdx) : base(id, copyIdx)
        {
        }

        public static List<Card> Ids2Cards(List<string> cardIds)
        {
            List<Card> cards = new List<Card>();
            foreach (string cardId in cardIds)
            {
                // The copy index is the number of cards with this id already added, so
                // ["a","b","a"] gives copy indices 0, 0 and 1. An empty input gives an empty list.
                int count = cards.Count(c => c.Id == cardId);

                cards.Add(new HeroCard(cardId, count));
            }

            return cards;
        }
    }

    public class NumberCard : Card
    {
        public NumberCard(string id, short copyIdx) : base(id, copyIdx)
        {
        }
    }

    public class SpellCard : Card
    {
        public SpellCard(string id, short copyIdx) : base(id, copyIdx)
        {
        }

        public bool IsSet { get; }
    }

    public class CardIdentify
    {
        public short PlayerIdx { get; }
        public string CardId { get; }
        public int CopyIdx { get; }

        public CardIdentify(short playerIdx, string cardId, int copyIdx)
        {
            PlayerIdx = playerIdx;
            CardId = cardId;
            CopyIdx = copyIdx;
        }

        public static List<CardIdentify> Ids2Cards(List<string> cardIds, short playerIdx)
        {
            List<CardIdentify> cards = new List<CardIdentify>();
            foreach (string cardId in cardIds)
            {
                // The copy index is counted the same way as in HeroCard.Ids2Cards, and every entry
                // gets the same playerIdx.
                int count = cards.Count(c => c.CardId == cardId);

                cards.Add(new CardIdentify(playerIdx, cardId, count));
            }

            return cards;
        }

        /// <summary>
        /// A count of zero or less returns an empty list. Otherwise every entry has the same card
        /// id and copy index 0.
        /// </summary>
        public static List<CardIdentify> Unknowns(int count, short playerIdx)
        {
            List<CardIdentify> unknownCards = new List<CardIdentify>();
            for (int i = 0; i < count; i++)
            {
                unknownCards.Add(new CardIdentify(playerIdx, "", 0));
            }

            return unknownCards;
        }
    }
}
