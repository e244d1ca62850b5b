/*
 * The lobby screen is made of panels driven by a CanvasGroup. Each panel hides itself in Awake by
 * zeroing its alpha and disabling interaction and raycasts, and it shows itself by reversing those
 * settings. LobbyPanel.Show fills the room label from NakamaServer. With fewer than two players it
 * shows the waiting panel and its match-search timer. With two or more it hides the waiting panel
 * and animates the first two players into the left and right displays.
 */
using DG.Tweening;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;

namespace Lobby
{
    public class WaitingForOpponentUI : MonoBehaviour
    {
        CanvasGroup _canvasGroup;
        
        [SerializeField] TextMeshProUGUI usernameText;
        [SerializeField] TextMeshProUGUI findMatchCounterText;

        float currentTime = 0f;
        bool _isShowed = false;

        private void Awake()
        {
            // A CanvasGroup is required on the same GameObject, because the following lines use it
            // directly.
            _canvasGroup = GetComponent<CanvasGroup>();
            
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
        }

        private void Update()
        {
            // Once Display has run, the counter advances every frame, and nothing here resets
            // currentTime or _isShowed.
            if (!_isShowed) return;
            currentTime += Time.deltaTime;

            // For example, 125.7 seconds gives 2 minutes and 5 seconds, which the {1:00} format
            // pads to 2:05.
            int minutes = Mathf.FloorToInt(currentTime / 60f);
            int seconds = Mathf.FloorToInt(currentTime % 60f);

            findMatchCounterText.text = "Thoi gian tim tran: \n" + string.Format("{0}:{1:00}", minutes, seconds);
        }

        public void Display(PlayerData playerData)
        {
            _canvasGroup.alpha = 1;
            _canvasGroup.blocksRaycasts = true;
            _canvasGroup.interactable = true;

            usernameText.text = playerData.playerName;

            _isShowed = true;
        }

        public void Hide()
        {
            // The panel fades out and scales to 1.25 times its size over 0.25 seconds, while
            // interaction and raycasts are cut off at once rather than after the fade.
            _canvasGroup.DOFade(0, 0.25f).SetEase(Ease.OutExpo);
            _canvasGroup.blocksRaycasts = false;
            _canvasGroup.interactable = false;
            transform.DOScale(Vector3.one * 1.25f, 0.25f).SetEase(Ease.OutExpo);
        }
    }

    public class LobbyPanel : MonoBehaviour
    {
        public TextMeshProUGUI roomId;
        CanvasGroup _canvasGroup;
        public WaitingForOpponentUI waitingForOpponentUI;
        public LobbyPlayerDisplay leftPlayer;
        public LobbyPlayerDisplay rightPlayer;

        private void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();

            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
        }

        public void Show(PlayerList playerList)
        {
            // This reads matchName from the NakamaServer singleton, which has to exist before Show
            // is called.
            roomId.text = NakamaServer.Instance.matchName;

            _canvasGroup.alpha = 1;
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;

            DisplayWaitingOpponentUI(playerList);
        }

        void DisplayWaitingOpponentUI(PlayerList playerList)
        {
            // At least one player is expected, since an empty list makes players[0] throw.
            if (playerList.players.Count < 2)
            {
                waitingForOpponentUI.Display(playerList.players[0]);
            }
            else
            {
                waitingForOpponentUI.Hide();
                // Only the first two players are displayed, and any extra entries are ignored.
                leftPlayer.Display(playerList.players[0]);
                rightPlayer.Display(playerList.players[1]);
            }
        }
    }

    public class LobbyPlayerDisplay : MonoBehaviour
    {
        CanvasGroup _canvasGroup;
        RectTransform _rectTransform;

        [SerializeField] TextMeshProUGUI playerNameText;
        [SerializeField] TextMeshProUGUI playerIdText;

        private void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.blocksRaycasts = false;
            _canvasGroup.interactable = false;

            _rectTransform = GetComponent<RectTransform>();
            // The width starts at 0 so that Display can grow it to 960 while keeping the height.
            _rectTransform.sizeDelta = new Vector2(0, _rectTransform.sizeDelta.y);
        }

        public void Display([CanBeNull] PlayerData playerData)
        {
            // The 0.25-second width tween and the 0.15-second fade run together, and interaction
            // is enabled immediately.
            _rectTransform.DOSizeDelta(new Vector2(960, _rectTransform.sizeDelta.y), 0.25f).SetEase(Ease.OutExpo);
            _canvasGroup.DOFade(1, 0.15f).SetEase(Ease.OutExpo);
            _canvasGroup.blocksRaycasts = true;
            _canvasGroup.interactable = true;

            // A null player still animates in but shows placeholder text instead of a name and ID.
            if (playerData == null)
            {
                playerNameText.text = "Wating for opponent";
                playerIdText.text = "ID: unknown";
                return;
            }

            playerNameText.text = playerData.playerName;
            playerIdText.text = "ID: " + playerData.playerId;
        }
    }
}
