/*
 * A button that cancels target choice. It hides the skill popup, animates the selected card back,
 * and stops discarding when that card implements IDiscard. Show and Hide switch its visibility and
 * its input together through its CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResetButton : MonoBehaviour
{
    private Button button;
    private CanvasGroup canvasGroup;

    private void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(CancelChoosingTarget);

        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void CancelChoosingTarget()
    {
        // Hide Background
        SkillPopupCanvas.Instance.Hide();

        // Select current card
        SkillPopupCanvas.Instance.selectedCard.AnimateCardWhenStopChoosingTarget();
        
        // if Discard -> Stop Discarding
        if(SkillPopupCanvas.Instance.selectedCard is IDiscard discard)
        {
            // For PhucSinhLien this also returns the card to hand and tells the server.
            discard.StopDiscarding();
        }
    }

    public void Show()
    {
        canvasGroup.alpha = 1f;

        // Interactable and blocksRaycasts change along with alpha, so the hidden button takes no
        // clicks.
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    public void Hide()
    {
        canvasGroup.alpha = 0f;

        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }
}
