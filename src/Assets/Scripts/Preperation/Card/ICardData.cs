using System;
using UnityEngine;


namespace JALDALIX
{
    public enum CardPlace
    {
        Deck, // In deck
        Field, // Hero Enter the Field
        GY, // Card go to GY
        Hand, // Card go to Hand
    }

    /// <summary>
    /// Base for hero, spell and number card data.
    /// </summary>
    public interface ICardData
    {
        string Id { get; }
        string Name { get; }
    }

    public interface IHeroCardData : ICardData
    {
        Element Element { get; }
        /// <summary>
        /// A hero can belong to several clans, while a number card has exactly one.
        /// </summary>
        Clan[] Clans { get; }
        short Level { get; }
        string MainSkill { get; }
        string SubSkill { get; }
        string UltimateSkill { get; }
    }

    public interface ISpellCardData : ICardData
    {
        SpellCardType Type { get; }
        string Effect { get; }
    }

    /// <summary>
    /// Number card types use their own enum, separate from SpellCardType.
    /// </summary>
    public enum NumberCardType
    {
        Common, // Normal
        Tribute, // Tribute
        Life, // Prevent Defeat -> Evade
        Rebirth, // Able to contribute
    }

    public interface INumberCardData : ICardData
    {
        short Value { get; }
        Clan Clan { get; }
        NumberCardType Type { get; }
    }
}
