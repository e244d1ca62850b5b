/*
 * Slides a join-room popup in and out over a dimmed background, and passes the typed room id to
 * NakamaServer when asked.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JoinRoomPanel : MonoBehaviour
{
    [SerializeField] private NakamaServer nakamaServer;
    [SerializeField] private RectTransform popUpRectTransform;
    [SerializeField] private TMP_InputField roomIdInput;

    private Image background;
    
    private void Awake()
    {
        background = GetComponent<Image>();
        
        // Starts hidden, so the popup tweens off-screen over 0.15 seconds from its scene layout
        // position.
        Hide();
    }
    
    public void AttemptToJoinRoom()
    {
        nakamaServer.JoinMatch(roomIdInput.text);
    }
    
    public void Show()
    {
        popUpRectTransform.DOAnchorPosY(0, 0.15f);
        // The background blocks clicks behind it only while the panel is shown.
        background.raycastTarget = true;
        // An alpha of 200/255 (about 0.78) gives a partly see-through dim.
        background.DOFade(200f / 255, 0.15f);
    }

    public void Hide()
    {
        popUpRectTransform.DOAnchorPosY(-2000, 0.15f);
        background.raycastTarget = false;
        background.DOFade(0, 0.15f);
    }
}
