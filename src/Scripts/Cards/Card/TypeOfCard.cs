/*
 * Classifies a card as a number, spell or hero card.
 */
namespace Cards
{
    public enum TypeOfCard
    {
        Num,
        Spell,
        Hero
    }
}
