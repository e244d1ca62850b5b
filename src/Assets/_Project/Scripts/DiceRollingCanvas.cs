/*
 * Shows a dice-roll overlay that decides who takes the first turn. RollDice fades the canvas in
 * and sets the face sprite of the card in each dice slot: the opponent's from the given number,
 * the player's from CardHolderManager.Instance.random. A coroutine then jumps, flips, lifts, flips
 * back and flies both slots out before SendNotification compares the two values. A winner sets the
 * turn, the turn icon and the camera, and fades the overlay out; a tie calls FlipCoin and leaves
 * the overlay visible. The test method plays the same animation without setting sprites or
 * notifying.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EditorAttributes;
using UnityEngine;
using UnityEngine.UI;

public class DiceRollingCanvas : MonoBehaviour
{
    [SerializeField] private Image background;

    private CanvasGroup _canvasGroup;

    [Header("Slot")]
    [SerializeField] private RectTransform playerDiceSlot;
    [SerializeField] private RectTransform opponentDiceSlot;

    [Header("Dice Sprites")]
    [SerializeField] private Sprite[] numberCardSprites;

    /// <summary>
    /// The ButtonField attribute names the test method, which nothing else here calls.
    /// </summary>
    [SerializeField, ButtonField("test", "", 18f)] private Void s;

    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();

        // Starts invisible with clicks passing through; Show fades alpha only, so interactable and
        // blocksRaycasts stay false.
        _canvasGroup.alpha = 0;
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
    }

    private void Show()
    {
        _canvasGroup.DOFade(1f, 0.25f);
    }

    public void RollDice(int opponentNumber)
    {
        Show();
        // Each slot's first child must hold a Slot whose card visual has an Image; the player's
        // value comes from the shared random field rather than a parameter.
        opponentDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().GetComponent<Image>().sprite = numberCardSprites[opponentNumber - 1];
        playerDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().GetComponent<Image>().sprite = numberCardSprites[CardHolderManager.Instance.random - 1];
     
        StartCoroutine(RollCoroutine());
        // Timeline from the start: jump at 0 s, first flip at 0.25 s, lift at 0.5 s, flip back at
        // 2.5 s, fly out one frame later, result at about 2.85 s, after the 0.25 s fly-out ends.
        IEnumerator RollCoroutine()
        {
            background.DOFade(0.49019608f, 0.5f).SetEase(Ease.OutExpo);

            opponentDiceSlot.DOJumpAnchorPos(new Vector2(165, 150), 20f, 1, 0.5f);
            playerDiceSlot.DOJumpAnchorPos(new Vector2(165, -150), -20f, 1, 0.5f);

            yield return new WaitForSeconds(0.25f);

            opponentDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();
            playerDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();

            yield return new WaitForSeconds(0.25f);

            opponentDiceSlot.DOAnchorPosY(200, 0.1f).SetEase(Ease.InBack);
            playerDiceSlot.DOAnchorPosY(-200, 0.1f).SetEase(Ease.InBack);

            yield return new WaitForSeconds(2f);

            opponentDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();
            playerDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();

            // A zero wait still yields one frame before the slots fly out.
            yield return new WaitForSeconds(0f);

            opponentDiceSlot.DOAnchorPos(new Vector2(-425, 780), 0.25f, false).SetEase(Ease.OutExpo);
            playerDiceSlot.DOAnchorPos(new Vector2(715, -780), 0.25f, false).SetEase(Ease.OutExpo);

            yield return new WaitForSeconds(0.35f);

            SendNotification(CardHolderManager.Instance.random, opponentNumber);
        }
    }

    private void test()
    {
        Show();
        StartCoroutine(RollingdiceCoroutine());
        IEnumerator RollingdiceCoroutine()
        {
            background.DOFade(0.49019608f, 0.5f).SetEase(Ease.OutExpo);

            opponentDiceSlot.DOJumpAnchorPos(new Vector2(165, 150), 20f, 1, 0.5f);
            playerDiceSlot.DOJumpAnchorPos(new Vector2(165, -150), -20f, 1, 0.5f);

            yield return new WaitForSeconds(0.25f);

            opponentDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();
            playerDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();

            yield return new WaitForSeconds(0.25f);

            opponentDiceSlot.DOAnchorPosY(200, 0.1f).SetEase(Ease.InBack);
            playerDiceSlot.DOAnchorPosY(-200, 0.1f).SetEase(Ease.InBack);

            yield return new WaitForSeconds(2f);

            opponentDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();
            playerDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();

            yield return new WaitForSeconds(0f);

            opponentDiceSlot.DOAnchorPos(new Vector2(-425, 780), 0.25f, false).SetEase(Ease.OutExpo);
            playerDiceSlot.DOAnchorPos(new Vector2(715, -780), 0.25f, false).SetEase(Ease.OutExpo);
        }
    }

    /// <summary>
    /// The higher value acts first; the tie branch returns before the fade, so the overlay stays
    /// visible while FlipCoin runs.
    /// </summary>
    private void SendNotification(int playerDice, int opponentDice)
    {
        Notification notification = new();

        if (playerDice > opponentDice)
        {
            notification.description = "You act first";

            // Turn icon, turn state and camera are all set to the same side.
            SwitchTurnButton.Instance.InitTurnIcon(true);
            TurnManager.Instance.SetTurn(true);
            Camera.main.GetComponent<CameraMovement>().MoveToPlayerPerspective();
        }
        else if (playerDice < opponentDice)
        {
            notification.description = "Opponent act first";

            SwitchTurnButton.Instance.InitTurnIcon(false);
            TurnManager.Instance.SetTurn(false);
            Camera.main.GetComponent<CameraMovement>().MoveToOpponentPerspective();
        }
        else
        {
            notification.description = "Draw, must reroll";
            CardHolderManager.Instance.FlipCoin();

            NotificationText.Instance.ShowNormal(notification);
            return;
        }

        NotificationText.Instance.ShowNormal(notification);
        _canvasGroup.DOFade(0, 0.5f).SetEase(Ease.OutExpo);
    }
}
