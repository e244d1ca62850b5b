/*
 * Drives one card's visible face: which of the front and back images shows, the health and sub
 * texts, the front sprite loaded from Resources by card type, and DOTween animations for dropping,
 * flipping, glow and scale. Initialize reads type, name, power and health from the card on its
 * slot, so that data must already be set. Flip turns the card half a turn and swaps the front and
 * back images partway through.
 */
using System.Collections;
using DG.Tweening;
using EditorAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Ease = DG.Tweening.Ease;

public class CardSprite : MonoBehaviour
{
    /// <summary>
    /// Champion cards start face up; all others start showing the back image.
    /// </summary>
    [SerializeField] bool isChampion;
    [SerializeField] bool isPlayer;
    [Header("Card Face And Back Face")]
    private Image cardImage;
    [SerializeField] private Image backImage;

    [SerializeField] private Image border;
    [SerializeField] private TextMeshProUGUI healthText;
    [SerializeField] private TextMeshProUGUI numberCardTrait;
    [SerializeField] private TextMeshProUGUI subText;
    private RectTransform rectTransform;
    private Canvas canvas;

    private float pointerEnterValue;

    [ButtonField("Flip", "", 18)] 
    [SerializeField]
    private Void test;

    private void Awake()
    {
        canvas = GetComponent<Canvas>();
        cardImage = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();
        if (isChampion)
        {
            cardImage.enabled = true;
            backImage.enabled = false;
        }
        else
        {
            cardImage.enabled = false;
            backImage.enabled = true;
        }
    }
    
    public void Hero_OnTakeDamage(int health)
    {
        // At zero or below, the health text is hidden and the sub text cleared instead of a number
        // being shown.
        if (health <= 0)
        {
            healthText.gameObject.SetActive(false);
            HideSubText();
            return;
        }
        healthText.text = health.ToString();
    }

    public void ShowSubText(int value)
    {
        // Moves the health text to the top-left anchor at (17, 20.8) to leave room for the sub
        // text. A value of 0 clears the sub text and restores the centred layout that Initialize
        // gives heroes. Example: 3 shows "3" beside the shifted health number.
        healthText.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
        healthText.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        healthText.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        healthText.GetComponent<RectTransform>().anchoredPosition = new Vector2(17, 20.8f);

        subText.text = value.ToString();

        if (value == 0)
        {
            subText.text = "";
            healthText.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 1);
            healthText.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 1);
            healthText.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            healthText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 20.8f);
        }
    }

    private void HideSubText()
    {
        subText.text = "";
    }

    public async void Initialize(CardVisual cardVisual)
    {
        isPlayer = cardVisual.isPlayer;
        healthText.gameObject.SetActive(false);
        var type = cardVisual.Slot().card.GetCardData().cardType;

        var name = cardVisual.Slot().card.GetCardData().name;
        var path = "";
        
        // Only heroes show health; the text stays hidden for every other type.
        if (cardVisual.Slot().card.GetCardData().cardType == Cards.TypeOfCard.Hero)
        {
            healthText.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 1);
            healthText.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 1);
            healthText.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            healthText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 20.8f);
            healthText.gameObject.SetActive(true);
            healthText.text = cardVisual.Slot().card.cardData.health.ToString();
        }
        
        numberCardTrait.text = "";

        switch (type)
        {
            case Cards.TypeOfCard.Hero:
                path = "Hero_Cards/" + name;
                // Heroes flip right away. Flip only starts a coroutine, so the sprite loaded below
                // is in place before the image swap.
                Flip();
                break;
            case Cards.TypeOfCard.Num:
                // Example: power 7 loads "Number_Cards/JALDALIX-card-7".
                path = "Number_Cards/JALDALIX-card-" + cardVisual.Slot().card.GetCardData().power;
                numberCardTrait.text = cardVisual.Slot().card.GetCardData().trait[0].ToString();
                break;
            case Cards.TypeOfCard.Spell:
                path = "Spell_Cards/" + name;
                break;
        }

        HideGlow();
        
        cardImage.sprite = Resources.Load<Sprite>(path);
        subText.text = "";
    }

    public void Slot_OnGetDropped(int childIndex,float firstScale)
    {
        // to1 is a Vector3 and loses its z when assigned to the Vector2 offset.
        var to1 = new Vector3(0, -50, -50);
        var to2 = new Vector2(20, -50);
        var to3 = new Vector2(35, -50);

        var offset = new Vector2();

        // Child indices 0, 1 and 2 get the offsets above; any other index keeps a zero offset, so
        // the card only scales.
        switch (childIndex)
        {
            case 0:
                offset = to1;
                break;
            case 1:
                offset = to2;
                break;
            case 2:
                offset = to3;
                break;
        }
        StartCoroutine(DropCoroutine(offset, firstScale));
    }

    public void Flip()
    {
        StartCoroutine(FlipCoroutine());
    }

    IEnumerator DropCoroutine(Vector2 offset, float firstScale)
    {
        // Moves by the offset relative to the current position and scales to firstScale over 0.45
        // s. It then returns to anchored position zero and scale 1 over 0.125 s, so it ends at
        // zero whatever its starting position.
        rectTransform.DOAnchorPos(offset, 0.45f).SetEase(Ease.OutExpo).SetRelative();
        transform.DOScale(firstScale, 0.45f).SetEase(Ease.OutExpo);
        yield return new WaitForSeconds(0.45f);
        rectTransform.DOAnchorPos(Vector2.zero, 0.125f).SetEase(Ease.InBack);
        transform.DOScale(1, 0.125f).SetEase(Ease.InBack);
    }

    IEnumerator FlipCoroutine()
    {
        transform.DOLocalRotate(Vector3.up * 180, 0.25f).SetRelative();
        // Waits about 0.115 s, just under half of the 0.25 s turn, when the card is edge-on, so
        // the image swap is not seen.
        yield return new WaitForSeconds(0.25f/ 2f - 0.01f);
        // The trait text is made opaque on every flip, whichever side ends up showing.
        SetTextAlpha(true);
        ChangeSprite();
    }

    void SetTextAlpha(bool show)
    {
        if (show)
        {
            numberCardTrait.color = new Color32(79, 99, 103, 255);
        }
        else
        {
            numberCardTrait.color = new Color32(79, 99, 103, 0);
        }
    }
    
    public void FlipWhenPlayed(Card card)
    {
        if (card.cardData.flipWhenPlayed)
        {
            Flip();
        }
    }

    public void ShowGlow()
    {
        border.enabled = true;
        border.DOFade(1, 0.25f);
    }

    public void HideGlow()
    {
        // Only fades the border out and leaves it enabled; ShowGlow enables it again and fades it
        // back in.
        border.DOFade(0, 0.25f);
    }

    private void ChangeSprite()
    {
        // Swaps whichever of the two images is enabled, so two flips return the card to its
        // starting face.
        if (cardImage.enabled)
        {
            cardImage.enabled = false;
            backImage.enabled = true;
        }
        else
        {
            cardImage.enabled = true;
            backImage.enabled = false;
        }
    }

    public void ChangeScale(float amount, float duration, bool tween, Ease ease)
    {
        if (tween)
        {
            transform.DOScale(Vector3.one * amount, duration).SetEase(ease);
        }
        else
        {
            transform.localScale = Vector3.one * amount;
        }
    }

    /// <summary>
    /// With overrideSorting on, this card's Canvas draws by its own sort order rather than its
    /// parent's.
    /// </summary>
    public void OverrideSorting(bool overide)
    {
        canvas.overrideSorting = overide;
    }
    
    public Sprite GetSprite()
    {
        return cardImage.sprite;
    }
}
