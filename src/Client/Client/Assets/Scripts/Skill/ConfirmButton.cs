/*
 * Confirm button of the skill popup. While shown, Update marks it valid once the selected card has
 * picked targetCount targets. A click checks the targets, hides the popup, flips Setup or Counter
 * spells through the server or runs a Continuous spell's effect, marks the skill used, stops the
 * timer, passes the turn and spawns the chain effect locally and on the server.
 */
using Cards;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmButton : MonoBehaviour
{
    private Button button;
    private CanvasGroup canvasGroup;
    [SerializeField] private Image disabledIcon;
    [SerializeField] private TextMeshProUGUI text;
    public bool show;

    private void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(ConfirmUsingEffect);

        canvasGroup = GetComponent<CanvasGroup>();
    }

    private async void ConfirmUsingEffect()
    {
        var card = SkillPopupCanvas.Instance.selectedCard;

        // A click needs only a non-empty target list, and SonDaNhan may confirm with none; the
        // full targetCount check lives in Update.
        var targetingCard = card as ITarget;
        if (targetingCard != null)
            if(!(targetingCard is SonDaNhan)) // son da nhan chon bai neu ko co bai nao can bang
                if (targetingCard.target.Count == 0)
                {
                    NotificationText.Instance.ShowNormal(new Notification()
                    {
                        description = "Ngươi phải chọn mục tiêu"
                    });
                    return;
                }

        // The popup closes before any awaited server call.
        SkillPopupCanvas.Instance.Hide();
        card.AnimateCardWhenStopChoosingTarget();

        var spellCard = card as SpellCard;
        if (spellCard != null)
        {
            // Other spell types and non-spell cards skip both steps.
            if (spellCard.cardData.spellType == SpellType.Setup ||
                spellCard.cardData.spellType == SpellType.Counter)
            {
                await NakamaServer.Instance.ServerRPC_FlipCard(spellCard.cardData);
            }
            else if (spellCard.cardData.spellType == SpellType.Continuous)
            {
                await card.PerformEffect();
            }
        }
        

        // Khi player sử dụng skill trong turn của đối thủ
        card.doneUsingSkill = true;

        Timer.Instance.StopTimer();

        TurnManager.Instance.PassTurnAutomatically();

        // spawn
        ChainManager.Instance.SpawnChainEffect(card);
        // The chain effect is added locally first, then sent to the server.
        await NakamaServer.Instance.ServerRPC_SpawnChainEffect(card.cardData);
    }    

    public void SetValid()
    {
        text.text = "Xác\nnhận";
        disabledIcon.enabled = false;
    }

    public void SetInvalid()
    {
        text.text = "Chưa\nhợp lệ";
        disabledIcon.enabled = true;
    }

    void Update()
    {
        if (!show)
            return;

        var targetingCard = SkillPopupCanvas.Instance.selectedCard as ITarget;
        if (targetingCard != null)
            if (targetingCard.target.Count < targetingCard.targetCount)
            {
                SetInvalid();
                return;
            }

        SetValid();      
    }

    public void Show()
    {
        show = true;

        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;

        button.interactable = true;
    }

    public void Hide()
    {
        // Hide leaves button.interactable as it is; the CanvasGroup alone blocks input until Show.
        show = false;

        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }
}
