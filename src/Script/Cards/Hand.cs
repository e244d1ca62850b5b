/*
 * Tweens a hand panel between a spread layout and a shrunk layout with DOTween, sizing it from its
 * number of child cards. Only a player hand reacts to spread and shrink. Each change also notifies
 * the scene's HandResetSection and, after 0.3 s, switches whether the spread/shrink button image
 * takes raycasts. While DiscardManager reports discarding, ShrinkInCards does nothing, so the
 * discard layout from SetDiscardingMode stays in place.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using EditorAttributes;
using DG.Tweening;
using UnityEngine.UI;

public class Hand : MonoBehaviour
{
    [Header("Private Variables")]
    private RectTransform rectTransform;
    [SerializeField] private Image spreadShrinkButton;
    private float spreadOutDuration = .15f;
    private float shrinkInDuration = .20f;
    
    public float spreadOutY;
    public float shrinkInY;
    
    private Ease pointerEnterEase = Ease.OutBack;
    private Ease pointerExitEase = Ease.OutExpo;
        
    [Header("Public Variables")]
    public bool isPlayer;
    HandResetSection handResetSection;
    
    #region Event / Callback Functions
    
    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // Hands start 150 units from centre, above it for the opponent and below it for the
        // player; an object named Hand_Reset_Section must exist when Awake runs.
        rectTransform.anchoredPosition = !isPlayer ? new Vector2(0,150) : new Vector2(0,-150);
        handResetSection = GameObject.Find("Hand_Reset_Section").GetComponent<HandResetSection>();
    }
    
    #endregion
    
    #region Hand Spread/Shrink

    /// <summary>
    /// Each coroutine waits 0.3 s before changing raycastTarget, which is after the 0.15 s or 0.20
    /// s tween has finished.
    /// </summary>
    IEnumerator cant_cancel_while()
    {
        yield return new WaitForSeconds(0.3f);
        spreadShrinkButton.raycastTarget = false;
    }

    IEnumerator can_cancel_while()
    {
        yield return new WaitForSeconds(0.3f);
        spreadShrinkButton.raycastTarget = true;
    }

    IEnumerator cant_cancel_while_discarding()
    {
        yield return new WaitForSeconds(0.3f);
        spreadShrinkButton.raycastTarget = false;
    }

    public void SpreadOutCards()
    {
        if (!isPlayer) return;
        StartCoroutine(cant_cancel_while());

        handResetSection.OnHandSpread();
        
        // Width is 120 per child, for example 600 for five cards, and the hand moves to y -50.
        rectTransform.DOSizeDelta(new Vector2(transform.childCount * 120,270), spreadOutDuration)
            .SetEase(pointerEnterEase);
        
        rectTransform.DOAnchorPos(new Vector2(0,-50), spreadOutDuration)
            .SetEase(pointerEnterEase);
    }

    public void ShrinkInCards()
    {
        if (!isPlayer) return;
        if (IsDiscarding()) return;

        StartCoroutine(can_cancel_while());

        handResetSection.OnHandReset();
        
        // Five or fewer children give y -110, and six or more give -160. The width below is 100
        // per child minus one, for example 499 for five cards.
        shrinkInY = transform.childCount-1<5 ? -110 : -160;
        
        rectTransform.DOSizeDelta(new Vector2((100*transform.childCount-1),270), shrinkInDuration)
            .SetEase(pointerExitEase);
        
        rectTransform.DOAnchorPos(new Vector2(0,shrinkInY), shrinkInDuration)
            .SetEase(pointerExitEase);
    }
    
    #endregion

    #region Discard Managing
    
    private bool IsDiscarding()
    {
        return DiscardManager.Instance.isDiscarding;
    }

    [SerializeField, ButtonField("SetDiscardingMode")] private EditorAttributes.Void t;
    public async void SetDiscardingMode()
    {
        // Waits 860 ms, then spreads to 125 per child at y 10; unlike SpreadOutCards, this does
        // not check isPlayer.
        await Task.Delay(860);
        StartCoroutine(cant_cancel_while_discarding());

        handResetSection.OnHandSpread();
        
        rectTransform.DOSizeDelta(new Vector2(transform.childCount * 125,270), spreadOutDuration)
            .SetEase(pointerEnterEase);
        
        rectTransform.DOAnchorPos(new Vector2(0,10), spreadOutDuration)
            .SetEase(pointerEnterEase);
    }
    #endregion
    
    public event EventHandler OnDragCard;
    public event EventHandler OnNoLongerDragCard;

    public void DragCard()
    {
        // Listeners hear about the drag before the hand shrinks; the shrink is skipped for a
        // non-player hand or while discarding.
        OnDragCard?.Invoke(this,EventArgs.Empty);
        ShrinkInCards();
    }

    public void NoLongerDragCard()
    {
        OnNoLongerDragCard?.Invoke(this,EventArgs.Empty);
    }
}
