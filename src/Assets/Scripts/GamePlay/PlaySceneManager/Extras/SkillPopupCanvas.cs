/*
 * Singleton popup that shows the selected card's image and main skill while the turn-switch button
 * is disabled and the camera is moved out. ShowForChoosingTarget and ShowNormal both fade it in
 * and make it clickable. Only ShowForChoosingTarget sets canChooseTarget, so later target picks go
 * through ChooseTarget to the selected card's ITarget implementation. Hide undoes all of this. It
 * also clears the card's isUsingSkill flag and removes the glow that DisplayTarget put on its
 * targets.
 */
#region

using DG.Tweening;
using EditorAttributes;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

#endregion

public class SkillPopupCanvas : MonoBehaviour
{
    //Sigleton
    public static SkillPopupCanvas Instance { get; private set; }

    //Member
    [SerializeField] private Image heroCardImage;
    [SerializeField] private SkillBoxInformation mainSkillBox;
    [SerializeField] private SkillBoxInformation subSkillBox;

    [SerializeField] [Space] public Card selectedCard;

    private CanvasGroup canvasGroup;
    public bool canChooseTarget;

    [SerializeField] private ConfirmButton confirmButton;
    [SerializeField] [FormerlySerializedAs("resetButtonButton")] private ResetButton cancelButton;

    /// <summary>
    /// Starts invisible and click-through, so nothing on the popup catches input until a Show
    /// method runs. Instance is set here, so the last instance to awake is the one other code
    /// reaches.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
    }

    /// <summary>
    /// Differs from ShowNormal only in enabling target choice and in using a slower 0.35 s fade
    /// instead of 0.15 s.
    /// </summary>
    public void ShowForChoosingTarget(Card card, bool showConfirmButton, bool showCancelButton)
    {
        SwitchTurnButton.DisableClicking();

        CameraMovement.Instance.MoveScreenOut();

        canChooseTarget = true;
        selectedCard = card;

        // Needs the card's slot and that slot's cardVisual to be assigned, or this line throws.
        heroCardImage.sprite = selectedCard.slot.cardVisual.CardSprite().GetSprite();
        mainSkillBox.ShowSkillWhenChoosing(selectedCard.cardData);

        canvasGroup.DOFade(1, 0.35f);
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;

        if (showConfirmButton)
            confirmButton.Show();
        else confirmButton.Hide();

        if (showCancelButton)
            cancelButton.Show();
        else cancelButton.Hide();
    }

    public void ShowNormal(Card card, bool showConfirmButton = false, bool showCancelButton = false)
    {
        SwitchTurnButton.DisableClicking();

        CameraMovement.Instance.MoveScreenOut();

        selectedCard = card;
        heroCardImage.sprite = selectedCard.slot.cardVisual.CardSprite().GetSprite();
        mainSkillBox.ShowSkillWhenChoosing(selectedCard.cardData);

        canvasGroup.DOFade(1, 0.15f);
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;

        if (showConfirmButton)
            confirmButton.Show();
        else confirmButton.Hide();

        if (showCancelButton)
            cancelButton.Show();
        else cancelButton.Hide();
    }

    public void Hide()
    {
        SwitchTurnButton.EnableClicking();

        CameraMovement.Instance.MoveScreenIn();

        canChooseTarget = false;

        canvasGroup.DOFade(0, 0.15f);
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;

        // Hide can run before any card was shown, so the card cleanup stops here when there is
        // none.
        if (selectedCard == null) return;
        selectedCard.isUsingSkill = false;

        // Only ITarget cards have a target list, and those targets were lit through DisplayTarget
        // while choosing.
        if (selectedCard is not ITarget card)
            return;
        foreach (var target in card.target)
            target.slot.cardVisual.CardSprite().HideGlow();
    }

    /// <summary>
    /// The selected card must implement ITarget, otherwise the cast throws. The picked card is
    /// handed on to that card's own ChooseTarget.
    /// </summary>
    public async void ChooseTarget(Card card)
    {
        await ((ITarget)selectedCard).ChooseTarget(card);
    }

    public void DisplayTarget(Card card)
    {
        card.slot.cardVisual.CardSprite().ShowGlow();
    }
}
