/*
 * Asset that pairs one CardData with a sprite and can be created from the editor's asset menu.
 */
using Cards;
using UnityEngine;

[CreateAssetMenu]
public class CardScriptableObjects : ScriptableObject
{
    public CardData cardData;
    public Sprite cardSprite;
}
