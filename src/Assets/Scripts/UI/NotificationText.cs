/*
 * Shows short animated banners with DOTween. Show, which server notifications call, slides the
 * text up while fading its colour in and then out. ShowNormal, used for phase changes, fades the
 * whole CanvasGroup in, slides up and hides after one second. An editor button runs the same
 * animation with a fixed message.
 */
using DG.Tweening;
using EditorAttributes;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;

public class NotificationText : MonoBehaviour
{
    TextMeshProUGUI text;
    RectTransform rectTransform;

    CanvasGroup canvasGroup;

    public static NotificationText Instance { get; private set; }

    private void Awake()
    {
        Instance = this;

        rectTransform = GetComponent<RectTransform>();

        canvasGroup = GetComponent<CanvasGroup>();

        text = transform.GetChild(0).GetComponent<TextMeshProUGUI>();

        text.text = "";
    }

    private void Start()
    {
        if (NakamaServer.Instance != null)
        {
            NakamaServer.Instance.NakamaServer_OnShowNotification += Show;
        }
    }

    void Show(Notification notification)
    {
        // Alpha 0 so the fade starts from transparent.
        text.color = new Color32(255, 255, 255, 0);

        // The offset is relative: from y 0 the banner starts at -60 and tweens back to 0 over 0.75
        // s.
        rectTransform.anchoredPosition += Vector2.up * -60;

        text.DOFade(1, 0.25f);

        // The text fades out only after the slide finishes.
        rectTransform.DOAnchorPosY(0, .75f).SetEase(Ease.OutExpo).OnComplete(() => text.DOFade(0, .25f));

        text.text = notification.description;
    }

    public async void ShowNormal(Notification notification)
    {
        rectTransform.anchoredPosition += Vector2.up * -60;

        canvasGroup.DOFade(1, 0.25f);

        rectTransform.DOAnchorPosY(0, .75f).SetEase(Ease.OutExpo);

        text.text = notification.description;

        // The 1 s wait outlasts the 0.75 s slide before the 0.15 s fade-out.
        await Task.Delay(1000);

        Hide();
    }

    [ButtonField(nameof(ShowTest))]
    [SerializeField] Void test;

    async void ShowTest()
    {
        rectTransform.anchoredPosition += Vector2.up * -60;

        canvasGroup.DOFade(1, 0.25f);

        rectTransform.DOAnchorPosY(0, .75f).SetEase(Ease.OutExpo);

        text.text = "Must be in defense state";

        await Task.Delay(1000);

        Hide();

    }

    private void Hide()
    {
        canvasGroup.DOFade(0, .15f);
    }
}
