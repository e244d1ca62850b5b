/*
 * Lets its Image catch raycasts only while the hand is spread: OnHandSpread turns raycastTarget
 * on, Awake and OnHandReset turn it off.
 */
using TMPro;
using UnityEngine;

public class HandResetSection : MonoBehaviour
{
    private Hand playerHand;
    private UnityEngine.UI.Image image;
    void Awake()
    {
        image = GetComponent<UnityEngine.UI.Image>();
        image.raycastTarget = false;
    }

    void Start()
    {
        // Expects a scene object named Hand (Player) that carries a Hand component.
        playerHand = GameObject.Find("Hand (Player)").GetComponent<Hand>();
        playerHand.OnDragCard += PlayerHand_OnDragCard;
        playerHand.OnNoLongerDragCard += PlayerHand_OnNoLongerDragCard;
    }

    private void PlayerHand_OnDragCard(object sender, System.EventArgs e)
    {
    }

    private void PlayerHand_OnNoLongerDragCard(object sender, System.EventArgs e)
    {
    }

    public void OnHandReset()
    {
        image.raycastTarget = false;
    }

    public void OnHandSpread()
    {
        image.raycastTarget = true;
    }
}
