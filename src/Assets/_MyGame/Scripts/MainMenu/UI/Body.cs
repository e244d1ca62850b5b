/*
 * Main-menu body sections slide and fade in and out, a button swaps one section for another, and a
 * manager exposes the sections through a static Instance. Show and Hide each start the slide at
 * once and delay the fade by 0.1 seconds. ChooseModeButton waits 0.4 seconds after hiding the main
 * body before showing the mode body. That wait is longer than the 0.35-second slide, so the two
 * animations do not overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace MainMenu
{
    public class Body : MonoBehaviour
    {
        RectTransform _rectTransform;
        CanvasGroup _canvasGroup;

        private void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _rectTransform = GetComponent<RectTransform>();
        }

        public void Show()
        {
            // The section first drops 100 units and then slides up 100 relative to that, so it
            // ends where it started: y 0 becomes -100 and then 0.
            _rectTransform.anchoredPosition += Vector2.up * -100;
            StartCoroutine(_Show());
        }

        IEnumerator _Show()
        {
            _rectTransform.DOAnchorPosY(100, 0.35f)
                .SetEase(Ease.OutExpo)
                .SetRelative();

            yield return new WaitForSeconds(0.1f);
            _canvasGroup.DOFade(1, 0.15f);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
        }

        public void Hide()
        {
            StartCoroutine(_Hide());
        }

        IEnumerator _Hide()
        {
            // The section keeps moving up another 100 units while it fades out.
            _rectTransform.DOAnchorPosY(100, 0.35f)
               .SetEase(Ease.OutExpo)
               .SetRelative();

            yield return new WaitForSeconds(0.1f);
            // When the fade completes, the position is shifted down 100 again, so that the next
            // Show starts from a lowered spot.
            _canvasGroup.DOFade(0, 0.15f).OnComplete(() => _rectTransform.anchoredPosition += Vector2.up * -100);
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
        }
    }

    public class ChooseModeButton : MonoBehaviour
    {
        private Button _button;

        private void Awake()
        {
            _button = GetComponent<Button>();

            // The listener is attached once in Awake, so every click starts a new swap coroutine.
            _button.onClick.AddListener(Click);
        }

        private void Click()
        {
            StartCoroutine(Co_Click());
        }

        IEnumerator Co_Click()
        {
            MainMenuManager.Instance.bodyMain.Hide();
            // The 0.4-second wait outlasts Hide's 0.35-second slide and its fade, which ends 0.25
            // seconds after the hide starts.
            yield return new WaitForSeconds(0.4f);
            MainMenuManager.Instance.bodyMode.Show();
        }
    }

    public class MainMenuManager : MonoBehaviour
    {
        public Lobby.LobbyPanel lobbyPanel;
        public PlayerInfoUI playerInfoUI;
        [Header("Body Section")]
        public Body bodyMain;
        public Body bodyMode;

        public static MainMenuManager Instance { get; private set; }

        private void Awake()
        {
            // Instance is set without a duplicate check, so the last MainMenuManager to run Awake
            // is the one that ChooseModeButton uses.
            Instance = this;
        }

    }
}
