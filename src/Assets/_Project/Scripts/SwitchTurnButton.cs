/*
 * Drives the end-phase button and turn indicator for a turn-based match. Update refreshes the
 * button label from the current phase and shows each side's completion flag from TurnManager's
 * phaseTransitionController. Click works only on the local turn: it animates the icon, moves the
 * camera, marks the phase complete and stops the timer. It then passes the turn, or, if both sides
 * are done, also advances the phase locally and through the Nakama server RPC. TurnManager's
 * OnPassTurnAutomatically runs the same icon, camera and pass steps.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SwitchTurnButton : MonoBehaviour
{
    /// <summary>
    /// Static so DisableClicking and EnableClicking work without the instance; the last instance to
    /// run Awake owns these.
    /// </summary>
    private static Button button;
    private static CanvasGroup canvasGroup;
    public static SwitchTurnButton Instance { get; private set; }

    [SerializeField] private TextMeshProUGUI text;

    private CameraMovement cameraMovement;

    [SerializeField] private Transform turnIcon;
    [Space(5)]
    [SerializeField] private Image playerTurnIcon;
    [SerializeField] private Image opponentTurnIcon;

    [SerializeField] private TextMeshProUGUI playerTurnState;
    [SerializeField] private TextMeshProUGUI opponentTurnState;

    private void Awake()
    {
        Instance = this;
        button = GetComponent<Button>();
        button.onClick.AddListener(Click);

        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Start()
    {
        cameraMovement = Camera.main.gameObject.GetComponent<CameraMovement>();

        // Subscribed in this order, so ChangeTurnIcon reads IsMyTurn before PassTurn is invoked.
        TurnManager.Instance.OnPassTurnAutomatically += ChangeTurnIcon;
        TurnManager.Instance.OnPassTurnAutomatically += MoveCamera;
        TurnManager.Instance.OnPassTurnAutomatically += PassTurn;
    }

    private void Update()
    {
        HandleButtonText();

        playerTurnState.text = TurnManager.Instance.phaseTransitionController.playerCompletePhase ? "Passed" : "Not passed";
        opponentTurnState.text = TurnManager.Instance.phaseTransitionController.opponentCompletePhase ? "Passed" : "Not passed";
    }

    /// <summary>
    /// On the local turn only PreCombat and NumberCard get labels; the other listed phases blank
    /// the text, and an unlisted value leaves the previous text.
    /// </summary>
    private void HandleButtonText()
    {
        if (!TurnManager.Instance.IsMyTurn())
        {
            text.text = "Lượt\nđối thủ";
            return;
        }

        switch (TurnManager.Instance.currentPhase)
        {
            case Phase.PreCombat:
                text.text = "Chọn\ntướng";
                break;
            case Phase.NumberCard:
                text.text = "Đánh\nsố";
                break;
            case Phase.Effect:
                text.text = "";
                break;
            case Phase.CombatCalculation:
                text.text = "";
                break;
            case Phase.Draw:
                text.text = "";
                break;
            case Phase.SpellCard:
                text.text = "";
                break;
        }
    }

    private void PassTurn()
    {
        TurnManager.Instance.PassTurn();
    }

    /// <summary>
    /// Being async void, it returns to the button's listener at the first await, so the phase logic
    /// after that finishes later. The early exits leave icon, camera and phase untouched.
    /// </summary>
    public async void Click()
    {
        if (!TurnManager.Instance.turnData.isMyTurn)
        {
            return;
        }

        if (!TurnManager.Instance.phaseTransitionController.playerCompletePhase && TurnManager.Instance.currentPhase == Phase.PreCombat)
        {
            return; // cannot press button without selected general
        }

        ChangeTurnIcon();
        MoveCamera();

        // Completion is recorded with an empty second argument, before the timer stops and before
        // the requirements are checked.
        TurnManager.Instance.phaseTransitionController.CompletePhaseRequirements(TurnManager.Instance.currentPhase, ""); // COMPLETE PHASE
        await System.Threading.Tasks.Task.Delay(100);

        Timer.Instance.StopTimer();

        if (!TurnManager.Instance.phaseTransitionController.ArePhaseRequirementsCompleted())
        {
            TurnManager.Instance.PassTurn();
            return; // CANT PROGRESS NEXT PHASE BECAUSE OF EITHER PLAYERS WEREN'T DONE
        }

        // In PreCombat the turn passes first and the phase advances a second later; in other
        // phases the phase advances and the server RPC is awaited before the turn passes.
        if (TurnManager.Instance.currentPhase == Phase.PreCombat)
        {
            TurnManager.Instance.PassTurn();
            await System.Threading.Tasks.Task.Delay(1000);
            TurnManager.Instance.ProgressToNextPhase(); // MANUALLY PROGRESS 
            await NakamaServer.Instance.ServerRPC_ProgressToNextPhase();
        }
        else
        {
            TurnManager.Instance.ProgressToNextPhase(); // PROGRESS TO NEXT PHASE
            await NakamaServer.Instance.ServerRPC_ProgressToNextPhase();
            TurnManager.Instance.PassTurn();
        }
    }

    public void InitTurnIcon(bool isMyTurn)
    {
        // Rotation 0 for the local turn, 180 for the opponent's.
        Vector3 rotation = isMyTurn ? new(0, 0, 0) : new(0, 180, 0);
        StartCoroutine(InitTurnIconCoroutine());

        IEnumerator InitTurnIconCoroutine()
        {
            turnIcon.DOLocalRotate(rotation, 0.25f);
            // The images swap at 0.115 s, just before the halfway point of the 0.25 s rotation.
            yield return new WaitForSeconds(0.25f / 2 - 0.01f);

            // Switch turn icon
            if (isMyTurn)
            {
                playerTurnIcon.enabled = true;
                opponentTurnIcon.enabled = false;
            }
            else
            {
                playerTurnIcon.enabled = false;
                opponentTurnIcon.enabled = true;
            }
        }
    }

    /// <summary>
    /// Runs only on the local turn; it rotates back to zero and swaps to the opponent icon.
    /// ChangeTurnIcon_Server rotates to 180 and swaps to the player icon.
    /// </summary>
    public void ChangeTurnIcon()
    {
        if (!TurnManager.Instance.IsMyTurn())
        {
            return;
        }

        StartCoroutine(ChangeTurnIconCoroutine());

        IEnumerator ChangeTurnIconCoroutine()
        {
            // Animate icon
            turnIcon.DOScale(1.1f, 0.125f);
            // Scales up for 0.125 s, then rotates; the icon swap at 0.24 s lands just before the
            // rotation's midpoint at 0.25 s.
            yield return new WaitForSeconds(0.25f / 2);
            turnIcon.DOLocalRotate(Vector3.zero, 0.25f);
            yield return new WaitForSeconds(0.25f / 2 - 0.01f);
            turnIcon.DOScale(1, 0.125f).SetEase(Ease.OutBack);

            // Switch turn icon
            playerTurnIcon.enabled = false;
            opponentTurnIcon.enabled = true;
        }
    }

    public void ChangeTurnIcon_Server()
    {
        cameraMovement.MoveToPlayerPerspective();
        StartCoroutine(ChangeTurnIcon_Server_Coroutine());

        IEnumerator ChangeTurnIcon_Server_Coroutine()
        {
            // Animate icon
            turnIcon.DOLocalRotate(Vector3.up * 180, 0.25f);
            yield return new WaitForSeconds(0.25f / 2 - 0.01f);

            // Switch turn icon
            playerTurnIcon.enabled = true;
            opponentTurnIcon.enabled = false;
        }
    }

    /// <summary>
    /// Throws if no instance has run Awake, because button is set only there.
    /// </summary>
    public static void DisableClicking()
    {
        button.interactable = false;
    }

    public static void EnableClicking()
    {
        button.interactable = true;
    }

    public void MoveCamera()
    {
        cameraMovement.MoveToOpponentPerspective();
    }
}
