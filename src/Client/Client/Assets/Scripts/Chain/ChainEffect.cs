/*
 * One entry in the effect chain, tinted by the owner of its CardData. Resolve plays a short scale
 * and punch, then destroys the object 200 ms later; after Disable the entry is hidden and Resolve
 * destroys it without animation. A click shows the card stored at the same index in the chain
 * manager's card list.
 */
using Cards;
using DG.Tweening;
using System;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChainEffect : MonoBehaviour, IPointerClickHandler
{
    private RectTransform rectTransform;
    private Canvas canvas;
    [SerializeField] private Image image;

    private CardData cardData;

    private bool disabled;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponent<Canvas>();
    }

    public void Initialize(CardData cardData)
    {
        this.cardData = cardData;
        SetColor(cardData.isPlayer);
        name = $"Effect_# {transform.GetSiblingIndex() + 1}";
        Debug.Log("Connected effect card for this card is " + cardData.name);
    }

    private void SetColor(bool isPlayer)
    {
        // Player-owned and opponent-owned effects get two fixed tints.
        if (isPlayer)
        {
            image.color = new Color32(0, 132, 255, 255);
        }
        else
        {
            image.color = new Color32(253, 74, 63, 255);
        }
    }

    public async void Resolve()
    {
        if (disabled)
        {
            Destroy(gameObject);
            return;
        }

        transform.DOScale(1.15f,0.15f).SetEase(Ease.OutBack);
        transform.DOPunchRotation(Vector3.forward * 5,0.15f).SetEase(Ease.OutBack);

        await Task.Delay(200);
        Destroy(this.gameObject);
    }

    public void Disable()
    {
        disabled = true;

        gameObject.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Relies on effectGameObjectsList and cardEffectsList staying index-aligned.
        var card = PlaySceneManager.Instance.chainManager.cardEffectsList[
            PlaySceneManager.Instance.chainManager.effectGameObjectsList.FindIndex(t => t == this)];
        CardDetail.Instance.Show(card);
    }

}
