/*
 * Hover feedback for a button: the border starts fully transparent. Entering punches the scale and
 * fades the border in; exiting kills the tagged fade, restores scale 1 and fades the border out.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonVisual : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] Image borderLine;
    void Awake()
    {
        borderLine.color = new Color32(255, 255, 255, 0);
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.DOPunchScale(Vector3.one * 0.045f, 0.25f, 5, 0f).SetEase(Ease.OutExpo);
        borderLine.DOFade(1, 0.25f).SetEase(Ease.OutExpo).SetId("border_line_tween");
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        DOTween.Kill("border_line_tween");
        transform.DOScale(Vector3.one, 0.15f);
        borderLine.DOFade(0, 0.15f);
    }
}
