/*
 * A selectable hero tile that selects its hero on a quick click. Pointer down and up times are
 * recorded, so a press held for one second or more is ignored. A click also does nothing when the
 * tile is already selected or the manager has no free slot. SelectedHero calls ResetSelection when
 * the hero is deselected.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectingHero : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public CardScriptableObjects cardScriptableObjects;
    [SerializeField] private Image heroImage;

    public bool isSelected;

    private float pointerDownTime;
    private float pointerUpTime;

    private void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        heroImage.sprite = cardScriptableObjects.cardSprite;
        // SelectedHero uses this name to find the tile again.
        name = "Hero_" + cardScriptableObjects.name;
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        pointerDownTime = Time.time;
        transform.DOScale(0.9f, 0.15f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pointerUpTime = Time.time;
        transform.DOScale(1, 0.15f).SetEase(Ease.OutBack);
    }

    public void ResetSelection()
    {
        isSelected = false;
    }

    #region Click
    public void OnPointerClick(PointerEventData eventData)
    {
        // Down at 3.0 and up at 4.2 is a 1.2-second hold, so nothing is selected.
        if(pointerUpTime - pointerDownTime >= 1f)
        {
            return;
        }

        if(isSelected)
        {
            return;
        }

        if(HeroSelectionManager.Instance.ThereAreAvailableSelectedHero() == false)
        {
            return;
        }

        HeroSelectionManager.Instance.SelectHero(this);
        isSelected = true;
    }
    #endregion
}
