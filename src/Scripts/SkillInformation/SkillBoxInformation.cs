/*
 * Shows one card skill's text in a box and resizes the box to fit its line count. SetSkill picks
 * the main, sub or spell text from the box's skillType and the card type. It hides the box through
 * CanvasGroup alpha when a hero skill is empty. ShowSkillWhenChoosing instead picks whichever hero
 * skill the player may use now, falling back to the spell text.
 */
using Cards;
using TMPro;
using UnityEngine;

public class SkillBoxInformation : MonoBehaviour
{
    private enum SkillType
    {
        Main,
        Sub
    }

    [SerializeField] private SkillType skillType;
    [SerializeField] private TextMeshProUGUI contentText;
    private CanvasGroup canvasGroup;
    private RectTransform rectTransform;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        
        rectTransform = GetComponent<RectTransform>();
        contentText.ForceMeshUpdate();
    }


    public void ShowSkillWhenChoosing(CardData cardData)
    {
        if (cardData.cardType == TypeOfCard.Hero)
        {
            if (CardHolderManager.Instance.PlayerCanUseMainSkill())
            {
                contentText.text = "Kĩ năng chính: " + cardData.mainSkill;
                return;
            }
            else if (CardHolderManager.Instance.PlayerCanUseSubSkill())
            {
                contentText.text = "Kĩ năng phụ: " + cardData.subSkill;
                return;
            }
        }
        
        // Reached for spells, and for heroes when neither skill is usable; shows spellSkill or,
        // when that is null, an empty string.
        contentText.text = cardData.spellSkill != null ? cardData.spellSkill : "";
    }

    public void SetSkill(CardData cardData)
    {
        // Set Main Skill Type
        if(skillType == SkillType.Main && cardData.cardType == TypeOfCard.Hero)
        {
            contentText.text = "Kĩ năng chính: " + cardData.mainSkill;

            // An empty skill only fades the box; the prefixed text is still set.
            if(cardData.mainSkill == "")
            {
                ShowUnusable();
            }
            else
            {
                ShowUsable();
            }
        }
        // Set Sub Skill Type
        else if(skillType == SkillType.Sub && cardData.cardType == TypeOfCard.Hero)
        {
            contentText.text = "Kĩ năng phụ: " + cardData.subSkill;

            if(cardData.subSkill == "")
            {
                ShowUnusable();
            }
            else
            {
                ShowUsable();
            }
        }
        // Set Spell Skill Type
        else
        {
            ShowUsable();
            contentText.text = cardData.spellSkill != null ? cardData.spellSkill : "";
        }

        AdjustTextHeight();
    }

    private void AdjustTextHeight()
    {
        // Forcing the mesh update makes lineCount reflect the text just set.
        contentText.ForceMeshUpdate();
        int lineCount = contentText.textInfo.lineCount;
        float offsetSize = (lineCount - 1) * 30;
        // Height is 74 plus 30 per extra line, so 3 lines give 74 + 60 = 134; width stays 510.
        rectTransform.sizeDelta = lineCount > 1 ? new Vector2(510, 74 + offsetSize) : new Vector2(510, 74);
    }

    
    public void ShowUsable()
    {
        canvasGroup.alpha = 1;
    }

    public void ShowUnusable()
    {
        // Alpha 0 hides the box but leaves its interactable and raycast settings unchanged.
        canvasGroup.alpha = 0;
    }
}
