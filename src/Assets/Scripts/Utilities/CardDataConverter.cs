using Cards;
using UnityEngine;


public static class CardDataConverter
{
    public static string CardName(this Cards.CardData cardData)
    {
        string type = "";
        string side = cardData.isPlayer ? "Player" : "Enemy";
        string heroName = "";
        switch (cardData.cardType)
        {
            case TypeOfCard.Hero:
                type = "HeroCard";
                heroName = type + "_" + side + "_" + cardData.name;
                break;
            case TypeOfCard.Spell:
                type = "SpellCard";
                heroName = type + "_" + side + "_" + cardData.name;
                break;
            case TypeOfCard.Num:
                type = "NumberCard";
                heroName = $"{type}_{side}_{cardData.trait[0].ToString()}_{cardData.power}";
                break;
        }
        return heroName;
    }
}
