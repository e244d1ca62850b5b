/*
 * The card definitions are exposed as read-only properties over private serialized fields, so
 * values set in the inspector cannot be changed through them. Hero skill keys and the spell effect
 * key are derived from the card id rather than stored. Deck holds a list of hero ids and a list of
 * spell ids.
 */
using System;
using System.Collections.Generic;
using Assets.Core;
using UnityEngine;

namespace JALDALIX
{
    public abstract class CardData : ICardData
    {
        [SerializeField] private string _id;
        [SerializeField] private string _name;

        public string Id => _id;
        public string Name => _name;
    }

    [Serializable]
    public class HeroCardData : CardData, IHeroCardData
    {
        [SerializeField] private Element _element;
        [SerializeField] private Clan[] _clans;
        [SerializeField] private short _level;

        public Element Element => _element;
        public Clan[] Clans => _clans;
        public short Level => _level;
        /// <summary>
        /// For an Id of "fire", the skills are "main_fire", "sub_fire" and "ult_fire".
        /// </summary>
        public string MainSkill => "main_" + this.Id;
        public string SubSkill => "sub_" + this.Id;
        public string UltimateSkill => "ult_" + this.Id;
    }

    [Serializable]
    public class NumberCardData : CardData, INumberCardData
    {
        [SerializeField] private short _value;
        [SerializeField] private Clan _clan;
        [SerializeField] private NumberCardType _type;

        public short Value => _value;
        public Clan Clan => _clan;
        public NumberCardType Type => _type;
    }

    [Serializable]
    public class SpellCardData : CardData, ISpellCardData
    {
        [SerializeField] private SpellCardType _type;

        public SpellCardType Type => _type;
        /// <summary>
        /// The effect key is the card's id unchanged.
        /// </summary>
        public string Effect => this.Id;
    }

    public class Deck
    {
        public List<string> Heros { get; private set; }
        public List<string> Spells { get; private set; }

        /// <summary>
        /// Both lists are kept by reference, not copied.
        /// </summary>
        public Deck(List<string> hero, List<string> spell)
        {
            Heros = hero;
            Spells = spell;
        }
    }
}
