/*
 * Animates a turn indicator slot between the player and opponent holders. Awake parks it under the
 * player holder, invisible and at double scale. InitTurnState fades it in and slides and shrinks
 * it onto the starting side. SwitchTurn pushes the slot 135 units off its holder and enlarges and
 * flips the icon. It then reparents the slot to the other holder and slides it back to that
 * holder's centre. The current side is read from the parent's name, "Opponent_Turn_State".
 */
#region

using System.Collections;
using DG.Tweening;
using EditorAttributes;
using UnityEngine;

#endregion

public class TurnStateManager : MonoBehaviour
{
    [SerializeField] private Transform opponentTurnStateHolderTransform;
    [SerializeField] private Transform playerTurnStateHolderTransform;
    [SerializeField] private RectTransform turnStateSlot;

    [SerializeField] private CardVisual turnStateIcon;

    /// <summary>
    /// These inspector buttons call SwitchTurn and Reset by name, which allows testing in the
    /// editor.
    /// </summary>
    [ButtonField("SwitchTurn")] [SerializeField]
    private Void switchTurnButton;

    [ButtonField("Reset")] [SerializeField] private Void resetButton;

    private void Awake()
    {
        turnStateSlot.SetParent(playerTurnStateHolderTransform);
        turnStateSlot.anchoredPosition = Vector2.zero;
        turnStateIcon.GetComponent<CanvasGroup>().alpha = 0;
        turnStateSlot.transform.localScale = Vector3.one * 2f;
    }

    public void InitTurnState(bool isPlayerTurn)
    {
        turnStateIcon.GetComponent<CanvasGroup>().DOFade(1, 0.15f).SetEase(Ease.OutExpo);
        if (isPlayerTurn)
        {
            // SetParent keeps the world position by default, so the tween below slides the slot
            // from where it was to the new holder's centre.
            turnStateSlot.transform.SetParent(playerTurnStateHolderTransform);
            turnStateSlot.DOAnchorPos(Vector2.zero, 0.5f).SetEase(Ease.InExpo);
            turnStateIcon.transform.DOScale(1f, 0.5f).SetEase(Ease.InExpo);
            // Only the player branch flips the icon, so which face shows depends on who starts.
            turnStateIcon.CardSprite().Flip();
        }
        else
        {
            turnStateSlot.transform.SetParent(opponentTurnStateHolderTransform);
            turnStateSlot.DOAnchorPos(Vector2.zero, 0.5f).SetEase(Ease.InExpo);
            turnStateIcon.transform.DOScale(1f, 0.5f).SetEase(Ease.InExpo);
        }
    }

    public void SwitchTurn()
    {
        StartCoroutine(SwitchCoroutine());
    }

    private IEnumerator SwitchCoroutine()
    {
        // Renaming the opponent holder object would send every switch down the else branch.
        if (turnStateSlot.transform.parent.name == "Opponent_Turn_State")
            turnStateSlot.DOAnchorPosY(-135f, 0.5f).SetEase(Ease.OutExpo);
        else
            turnStateSlot.DOAnchorPosY(135f, 0.5f).SetEase(Ease.OutExpo);
        // Each wait matches the tween before it: 0.5 s for the slide, then 0.25 s to cover the
        // 0.15 s enlarge.
        yield return new WaitForSeconds(0.5f);

        turnStateIcon.transform.DOScale(2f, 0.15f).SetEase(Ease.OutExpo);
        turnStateIcon.CardSprite().Flip();
        yield return new WaitForSeconds(0.25f);

        // The holder is checked again after the waits, so the slot always moves to the side
        // opposite its current parent.
        if (turnStateSlot.transform.parent.name == "Opponent_Turn_State")
            turnStateSlot.transform.SetParent(playerTurnStateHolderTransform);
        else
            turnStateSlot.transform.SetParent(opponentTurnStateHolderTransform);

        turnStateSlot.DOAnchorPos(Vector2.zero, 0.5f).SetEase(Ease.InExpo);
        turnStateIcon.transform.DOScale(1f, 0.5f).SetEase(Ease.InExpo);
    }

    /// <summary>
    /// Unity also calls a method with this name when the component is added or reset in the
    /// inspector.
    /// </summary>
    private void Reset()
    {
        turnStateIcon.CardSprite().Flip();
        turnStateSlot.SetParent(playerTurnStateHolderTransform);
        turnStateSlot.anchoredPosition = Vector2.zero;
        turnStateIcon.transform.DOScale(1f, 0.15f).SetEase(Ease.OutExpo);
    }
}
