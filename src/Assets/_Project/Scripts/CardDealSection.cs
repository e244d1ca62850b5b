/*
 * Lets this Image catch raycasts only while the player's hand reports a card being dragged, by
 * toggling raycastTarget from the hand's drag events; Awake starts it off.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardDealSection : MonoBehaviour
{
    private Hand playerHand;
    private Image image;

    private void Awake()
    {
        image = GetComponent<Image>();
        image.raycastTarget = false;
    }

    private void Start()
    {
        // Finds the hand by scene object name, so the object must carry exactly this name.
        playerHand = GameObject.Find("Hand (Player)").GetComponent<Hand>();

        playerHand.OnDragCard += PlayerHand_OnDragCard;
        playerHand.OnNoLongerDragCard += PlayerHand_OnNoLongerDragCard;
    }

    private void PlayerHand_OnDragCard(object sender, System.EventArgs e)
    {
        image.raycastTarget = true;
    }

    private void PlayerHand_OnNoLongerDragCard(object sender, System.EventArgs e)
    {
        image.raycastTarget = false;
    }
}
