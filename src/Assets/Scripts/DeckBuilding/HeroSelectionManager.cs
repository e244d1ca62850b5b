/*
 * Tracks hero picks during deck building. SelectHero fills the first unselected SelectedHero slot
 * and records the pick both here and in PlayerDeckManager's list, and ResetSelection removes it
 * from both. Confirm hides the panel through its CanvasGroup only when exactly 5 picks are
 * recorded.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroSelectionManager : MonoBehaviour
{
    public SelectedHero[] selectedHeroes;

    public List<CardScriptableObjects> cardScriptableObjectsList;

    private CanvasGroup canvasGroup;

    public static HeroSelectionManager Instance
    {
        get;
        private set;
    }
    private void Awake()
    {
        Instance = this;
        canvasGroup = GetComponent<CanvasGroup>();
    }
    public void SelectHero(SelectingHero selectingHero)
    {
        // If every slot is already selected, nothing is added.
        foreach (SelectedHero selectedHero in selectedHeroes)
        {
            if (!selectedHero.isSelected)
            {
                selectedHero.SelectHero(selectingHero);
                cardScriptableObjectsList.Add(selectingHero.cardScriptableObjects);
                PlayerDeckManager.Instance.cardScriptableObjectsList.Add(selectingHero.cardScriptableObjects);

                return;
            }
        }
    }
    public bool ThereAreAvailableSelectedHero()
    {
        int total = 0;

        foreach (SelectedHero selectedHero in selectedHeroes)
        {
            if (selectedHero.isSelected)
            {
                total++;
            }
        }
        // Returns false only when exactly 5 slots are selected.
        if (total == 5)
        {
            return false;
        }
        return true;
    }
    public void ResetSelection(CardScriptableObjects cardScriptableObjects)
    {
        // List.Remove takes out only the first matching entry from each list.
        cardScriptableObjectsList.Remove(cardScriptableObjects);
        PlayerDeckManager.Instance.cardScriptableObjectsList.Remove(cardScriptableObjects);
    }

    public void Confirm()
    {
        if (cardScriptableObjectsList.Count != 5)
        {
            return;
        }
        Hide();
    }

    public void Show()
    {
        canvasGroup.alpha = 1f;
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
