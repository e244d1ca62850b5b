/*
 * A slot that shows one selected hero during hero selection. SelectHero fills it from a
 * SelectingHero. Releasing the pointer on a filled slot clears it and resets both
 * HeroSelectionManager and the matching SelectingHero. That tile is found by the Hero_ name that
 * SelectingHero gives its own object.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectedHero : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [HideInInspector]
    public bool isSelected;

    private CardScriptableObjects cardScriptableObjects;
    [SerializeField] private Image heroImage;
    [SerializeField] private TextMeshProUGUI heroName;


    private void Awake()
    {
        heroImage.sprite = null;
        heroName.text = "";
    }

    public void SelectHero(SelectingHero selectingHero)
    {
        isSelected = true;
        cardScriptableObjects = selectingHero.cardScriptableObjects;
        heroImage.sprite = cardScriptableObjects.cardSprite;
        heroName.text = HeroNameStringFormatter.FormatCapitalizedString(cardScriptableObjects.cardData.name);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.DOScale(0.9f, 0.15f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.DOScale(1, 0.15f).SetEase(Ease.OutBack);

        // If not previously selected
        if (!isSelected)
        {
            return;
        }
        // Cleared before the resets, so a later release on the empty slot returns early.
        isSelected = false;

        // Reset SelectedHero.cs
        heroImage.sprite = null;
        heroName.text = "";

        // Reset SelectingHero.cs
        SelectingHero selectingHero = GameObject.Find("Hero_" + cardScriptableObjects.name).GetComponent<SelectingHero>();

        // Reset HeroSelectionManager.cs
        HeroSelectionManager.Instance.ResetSelection(cardScriptableObjects);
        selectingHero.ResetSelection();
    }
}
