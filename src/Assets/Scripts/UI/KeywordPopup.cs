/*
 * Tooltip panel: SetText shows its CanvasGroup with new text, and ResetText hides it with cleared
 * text; Awake hides it at start.
 */
using TMPro;
using UnityEngine;

public class KeywordPopup : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    CanvasGroup canvasGroup;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        ResetText();
    }
    public void SetText(string txt)
    {
        this.text.text = txt;
        // Interactable and blocksRaycasts follow visibility, so the hidden popup catches no
        // pointer events.
        canvasGroup.alpha = 1f;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }
    public void ResetText()
    {
        this.text.text = "";
        canvasGroup.alpha = 0f;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }
    public void Move(Vector3 pos)
    {
        transform.position = pos;
    }
    public void AdjustLine()
    {
    }
}
