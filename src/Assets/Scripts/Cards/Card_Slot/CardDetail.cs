/*
 * Shows one card's details on a panel that is toggled through its CanvasGroup alpha, raycast
 * blocking and interactability. Show fills in the name, element colour, the card's current sprite,
 * the description and the two skill boxes according to card type. Hide conceals the panel and lets
 * the last shown card's slot be clicked again. Awake registers the panel as Instance and starts it
 * hidden.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CardDetail : MonoBehaviour
{ 
    [Header("Display Components")]
    [SerializeField] private Image cardElementImage;
    [SerializeField] private TextMeshProUGUI cardName;
    [SerializeField] private TextMeshProUGUI cardDescription;
    [Space]
    [SerializeField] private Image cardImage;
    
    [SerializeField] private SkillBoxInformation mainSkillBox;
    [SerializeField] private SkillBoxInformation subSkillBox;

    private Card selectedCard;
    private CanvasGroup canvasGroup;

    public static CardDetail Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        
        canvasGroup = GetComponent<CanvasGroup>();
        
        Hide();
    }

    public void Show(Card card)
    {
        if (card == null)
        {
            return;
        }
        selectedCard = card;
        
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;
        
        // Number cards are titled from their power; other cards use inGameName.
        cardName.text = card.cardData.cardType == Cards.TypeOfCard.Num ? $"Lá số {card.cardData.power}" : card.cardData.inGameName;

        cardElementImage.color = ElementColor(card.GetCardData());

        cardImage.sprite = selectedCard.slot.cardVisual.CardSprite().GetSprite();

        // Spell cards take their description from spellSkill and set both skill boxes to unusable.
        if (card.GetCardData().cardType == Cards.TypeOfCard.Spell)
        {
            cardDescription.text = card.GetCardData().spellSkill;
            
            mainSkillBox.ShowUnusable();
            subSkillBox.ShowUnusable();
        }

        else if(card.cardData.cardType == Cards.TypeOfCard.Num)
        {
            mainSkillBox.ShowUnusable();
            subSkillBox.ShowUnusable();
            cardDescription.text = $"Lorem ipsum dolor sit amet, consectetur adipiscing elit. Fusce sed leo faucibus, semper metus ac, elementum enim. Ut dapibus ac libero quis dignissim. In auctor ultrices odio in tristique.";
        }

        else
        {
            // Cards other than Spell and Num fall back to the fixed text when their description is
            // empty, and pass the same data to both skill boxes.
            cardDescription.text = card.cardData.description.Length > 0 ? card.cardData.description : $"Lorem ipsum dolor sit amet, consectetur adipiscing elit. Fusce sed leo faucibus, semper metus ac, elementum enim. Ut dapibus ac libero quis dignissim. In auctor ultrices odio in tristique.";
            mainSkillBox.SetSkill(card.GetCardData());
            subSkillBox.SetSkill(card.GetCardData());
        }
    }
    
    /// <summary>
    /// Elements not listed keep the default Color32, with all channels at 0, so the image becomes
    /// fully transparent.
    /// </summary>
    private Color32 ElementColor(Cards.CardData cardData)
    {
        var color = new Color32();
        switch (cardData.element)
        {
            case Cards.Element.Fire:
                color = new Color32(216, 44, 0, 255);
                break;
            case Cards.Element.Metal:
                color = new Color32(58, 58, 58, 255);
                break;
            case Cards.Element.Water:
                color = new Color32(0, 123, 216, 255);
                break;
            case Cards.Element.Tree:
                color = new Color32(0, 135, 7, 255);
                break;
            case Cards.Element.Earth:
                color = new Color32(229, 181, 55, 255);
                break;
        }
        return color;
    }

    /// <summary>
    /// Inserts a space before every capital letter and trims the ends, so "FireBall" becomes "Fire
    /// Ball". Runs of capitals split letter by letter, so "HP" becomes "H P". Null or empty text is
    /// returned unchanged.
    /// </summary>
    public static string AddSpacesToPascalCase(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;

// Use Regex to add spaces between words
        string result = System.Text.RegularExpressions.Regex.Replace(text, "([A-Z])", " $1").Trim();

// Handle the edge case where the first character is uppercase
        if (text.Length > 0 && char.IsUpper(text[0]))
        {
            result = result.TrimStart();
        }

        return result;
    }

    public void Hide()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;

        // When called from Awake no card has been shown yet, so only the panel is hidden.
        // selectedCard is never cleared, so later calls re-enable the same slot.
        if (selectedCard == null)
        {
            return;
        }

        selectedCard.slot.canClick = true;
    }
}
