/*
 * Shows the current phase and whose turn it is in a text label, rebuilt every frame from
 * TurnManager state, and fades in a win or loss result panel. Instance is set in Awake, so other
 * scripts can reach it through the static property after that.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if several UIManagers exist, the last one to wake is kept.
    /// </summary>
    public static UIManager Instance { get; private set; }
    [SerializeField] private TextMeshProUGUI textMeshProUGUI;
    [SerializeField] private CanvasGroup result;
    [SerializeField] private TextMeshProUGUI resultText;
    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        var phase = TurnManager.Instance.currentPhase.ToString();
        var isMyTurn = TurnManager.Instance.turnData.isMyTurn;
        var playerComplete = TurnManager.Instance.phaseTransitionController.playerCompletePhase;
        var oppoComplete = TurnManager.Instance.phaseTransitionController.opponentCompletePhase;
        HandleTestText();
    }

    /// <summary>
    /// The turn label comes from turnData.isMyTurn. Phases with no text set here keep whatever the
    /// label last showed.
    /// </summary>
    private void HandleTestText()
    {
        var turn = TurnManager.Instance.turnData.isMyTurn ? "Người chơi" : "Đối phương";
        switch (TurnManager.Instance.currentPhase)
        {
            case Phase.Draw:
                textMeshProUGUI.text = "Phase: Rút bài\nTurn: " + turn;
                break;
            case Phase.PreCombat:
                textMeshProUGUI.text = "Phase: Tiền Tham chiến\nTurn: " + turn;
                break;
            case Phase.NumberCard:
                textMeshProUGUI.text = "Phase: Lá số\nTurn: " + turn;
                break;
            case Phase.SpellCard:
                textMeshProUGUI.text = "Phase: Hiệu ứng\nTurn: " + turn;
                break;
            case Phase.CombatCalculation:
                textMeshProUGUI.text = "Phase: Tham chiến\nTurn: " + turn;
                break;
            case Phase.Effect:
                
                break;
        }
    }

    public void ShowResult(bool win)
    {
        // DOTween fades the CanvasGroup over half a second. The text is set straight away, so it
        // is already correct while the panel appears.
        result.DOFade(1f, 0.5f);
        if (win) resultText.text = "You won";
        else resultText.text = "You lost";
    }
}
