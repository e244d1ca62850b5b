/*
 * Declares the shared card-game enums for turn phases, elements, clans and spell card types;
 * Element and Clan use -1 for None, and their real values count up from 0.
 */
namespace JALDALIX
{
    public enum Phase
    {
        Draw,
        PreCombat,
        NumberCard,
        EffectCard,
        CombatCalculation,
        Setup
    }

    public enum Element
    {
        None = -1,
        Kim = 0,
        Moc = 1,
        Thuy = 2,
        Hoa = 3,
        Tho = 4
    }

    public enum Clan
    {
        None = -1,
        Fairy = 0,
        Dragon = 1,
        Human = 2,
        Evil = 3,
    }

    public enum SpellCardType
    {
        Quick = 0,
        Setup = 1,
        Infi = 2,
        Counter = 3
    }
}
