/*
 * Hero card data type that adds no members to the base card data.
 */
using UnityEngine;

public class HeroCardData : Cards.CardData
{

}
