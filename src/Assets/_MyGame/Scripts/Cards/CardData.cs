/*
 * CardData is a serializable card definition edited in the Unity inspector, and DataOfCard is a
 * component that holds one. ShowField shows power only for Num cards, the spell fields only for
 * Spell cards, and the skills and health only for Hero cards. Every field is still stored whatever
 * the card type.
 */
using System;
using System.Collections.Generic;
using EditorAttributes;
using UnityEngine;


namespace Cards
{
    [Serializable]
    public class CardData
    {
        public TypeOfCard cardType;
        public List<Trait> trait;
        public Element element;
        public string name;
        public string inGameName;
        [TextArea(2, 5)] public string description;
        /// <summary>
        /// id and parentName stay serialized but are hidden from the inspector.
        /// </summary>
        [HideInInspector] public int id;
        [Space][HideInInspector] public string parentName;
        public bool isPlayer;
        public string userID;


        [Space, ShowField("cardType", TypeOfCard.Num), SerializeField] public int power;
        [ShowField("cardType", TypeOfCard.Spell), SerializeField] public SpellType spellType;
        [ShowField("cardType", TypeOfCard.Spell), SerializeField, TextArea(2, 3)] public string spellSkill;
        [ShowField("cardType", TypeOfCard.Hero), SerializeField, TextArea(2, 3)] public string mainSkill;
        [ShowField("cardType", TypeOfCard.Hero), SerializeField, TextArea(2, 3)] public string subSkill;
        [ShowField("cardType", TypeOfCard.Hero), SerializeField] public int health;
        
        public List<Debuff> cardDebuffList;
        public bool showConfirmButton;
        public bool showCancelButton;
        public bool flipWhenPlayed;
    }

    public class DataOfCard : MonoBehaviour
    {
        /// <summary>
        /// The field is private but serialized, so it is editable in the inspector and not
        /// reachable from other scripts.
        /// </summary>
        [SerializeField] CardData cardData;
    }
}
