/*
 * Extension that builds an object name from card data as type, side and name joined by
 * underscores; card types not listed yield an empty string.
 */
using Cards;
using UnityEngine;


public static class CardDataConverter
{
    public static string CardName(this Cards.CardData cardData)
    {
        string type = "";
        string side = cardData.isPlayer ? "Player" : "Enemy";
        string cardName = "";
        switch (cardData.cardType)
        {
            case TypeOfCard.Hero:
                type = "HeroCard";
                cardName = type + "_" + side + "_" + cardData.name;
                break;
            case TypeOfCard.Spell:
                type = "SpellCard";
                cardName = type + "_" + side + "_" + cardData.name;
                break;
            case TypeOfCard.Num:
                type = "NumberCard";
                // Number cards use the first trait and the power instead of a name; for example, a
                // player card with power 5 gives NumberCard_Player_<trait>_5.
                cardName = $"{type}_{side}_{cardData.trait[0].ToString()}_{cardData.power}";
                break;
        }
        return cardName;
    }
}
