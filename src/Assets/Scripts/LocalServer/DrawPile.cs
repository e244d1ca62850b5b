/*
 * Builds one player's draw pile: each spell id from the deck, then each given number card id,
 * becomes a card identity carrying the owner index and a copy index, and the whole list is then
 * shuffled.
 */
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

            short spellCopyIdx = 0;
            foreach (var cardId in deck.Spells)
            {
                // The copy index is the count of cards already in the list with the same id, so
                // three copies of one id get 0, 1 and 2; in the number card loop the count also
                // includes any spell with that id.
                spellCopyIdx = (short)Cards.Where(card => card.CardId == cardId).Count();
                Cards.Add(new CardIdentify(playerIdx, cardId, spellCopyIdx));
            }

            short numberCopyIdx = 0;
            foreach (var cardId in numberCards)
            {
                numberCopyIdx = (short)Cards.Where(card => card.CardId == cardId).Count();
                Cards.Add(new CardIdentify(playerIdx, cardId, numberCopyIdx));
            }

            // Shuffle runs only after every copy index is assigned, so the indexes follow deck
            // order rather than pile order.
            Shuffle();
        }

        public void Shuffle()
        {
            Cards.Shuffle();
        }
    }
}
