/*
 * Moves a card's slot container under its owner's graveyard, chosen by cardData.isPlayer, so it
 * sits at the graveyard's origin.
 */
using UnityEngine;

public class GraveyardManager : MonoBehaviour
{
    public Graveyard playerGraveyard;
    public Graveyard opponentGraveyard;

    public static GraveyardManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void SendToGraveyard(Card card)
    {
        if (card.cardData.isPlayer)
        {
            // The slot's parent is moved so the whole container goes; positions are zeroed
            // afterwards because SetParent keeps world position by default.
            card.slot.transform.parent.SetParent(playerGraveyard.transform);

            card.slot.transform.parent.localPosition = Vector3.zero;
            card.slot.transform.localPosition = Vector3.zero;


        }
        else
        {
            card.slot.transform.parent.SetParent(opponentGraveyard.transform);

            card.slot.transform.parent.localPosition = Vector3.zero;
            card.slot.transform.localPosition = Vector3.zero;
        }
    }
}
