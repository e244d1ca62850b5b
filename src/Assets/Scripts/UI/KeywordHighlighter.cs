/*
 * Shows a tooltip for game keywords as the pointer moves over a TextMeshPro text. It finds the
 * word under the pointer, matches it to a keyword phrase and shows the phrase with its description
 * in the popup, or clears the popup when nothing matches.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class KeywordHighlighter : MonoBehaviour, IPointerMoveHandler
{
    public TMP_Text tmpText;
    public KeywordPopup keywordPopup;
    private List<string> keywords = new List<string>
    {
        "Câm lặng",
        "Xuất huyết",
        "Choáng",
        "Khiên phép",
        "Săn lùng",
        "Khiên ảo",
        "Quăng",
        "Hiệu triệu",
        "Thanh tẩy",
    };
    /// <summary>
    /// Descriptions pair with keywords by index, so both lists must keep the same order and length.
    /// </summary>
    private List<string> keywordsDescription = new List<string>
    {
        "Không thể triển khai lá phép",
        "Mất máu tương đương với số cộng dồn vào đầu mỗi vòng",
        "Đơn vị này sẽ không thể tham chiến",
        "Chặn hiệu ứng của đối phương",
        "Đánh dấu 1 đơn vị",
        "Chặn sát thương từ phía người chơi",
        "Bỏ lá trên tay",
        "Gọi tướng đồng minh để tham chiến",
        "Xóa bỏ các hiệu ứng bất lợi cho các đơn vị đồng minh"
    };



    public void OnPointerMove(PointerEventData eventData)
    {
        Debug.Log(eventData.position);
        // FindIntersectingWord returns -1 when no word is under the pointer; a null camera suits a
        // Screen Space Overlay canvas.
        int index = TMP_TextUtilities.FindIntersectingWord(tmpText, eventData.position, null);

        Debug.Log(index);
        if (index != -1 && index < tmpText.textInfo.wordCount)
        {
            string word = tmpText.textInfo.wordInfo[index].GetWord();
            string context = tmpText.text;

            // The first phrase in list order that appears anywhere in the text and contains the
            // hovered word wins. For example, hovering "Khiên" in text that holds only "Khiên ảo"
            // skips "Khiên phép" and shows the "Khiên ảo" entry.
            foreach (string phrase in keywords)
            {
                // Check if the phrase is present and if it contains the specific word
                if (context.Contains(phrase) && phrase.Contains(word))
                {
                    if (keywordPopup != null)
                    {
                        keywordPopup.transform.position = eventData.position + Vector2.up * 25;
                        keywordPopup.SetText(phrase + ": " + keywordsDescription[keywords.FindIndex(t => t == phrase)]);
                    }
                    return;
                }
            }
            if (keywordPopup != null)
            {
                keywordPopup.ResetText();
            }
        }
        else if (keywordPopup != null)
        {
            keywordPopup.ResetText();
        }
    }
}
