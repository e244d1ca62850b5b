using System.Collections.Generic;
using System.Linq;
using JALDALIX.Duel;

namespace JALDALIX.Duel.LocalServer
{
    public class DrawPile
    {
        public List<CardIdentify> Cards { get; }
        public int Count => Cards.Count;

        public DrawPile(short playerIdx, Deck deck, List<string> numberCards)
        {
            Cards = new List<CardIdentify>();
            Cards.Clear();

            short heroCount = 0;
            foreach (var cardId in deck.Spells)
            {
                heroCount = (short)Cards.Where(card => card.CardId == cardId).Count();
                Cards.Add(new CardIdentify(playerIdx, cardId, heroCount));
            }

            short spellCount = 0;
            foreach (var cardId in numberCards)
            {
                spellCount = (short)Cards.Where(card => card.CardId == cardId).Count();
                Cards.Add(new CardIdentify(playerIdx, cardId, spellCount));
            }

            Shuffle();
        }

        public void Shuffle()
        {
            Cards.Shuffle();
        }
    }
}
