/*
 * Runs the turn countdown for the local player. Every frame it sets the fill colour for whose turn
 * it is, and during the player's turn, outside the Effect and CombatCalculation phases, it
 * subtracts frame time from countdown and starts the fill tween. When countdown reaches zero it
 * resets the timer, finishes the current phase on the player's behalf, and either passes the turn
 * or advances the phase and notifies the server. In PreCombat it also picks a random hero for the
 * player.
 */
using DG.Tweening;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    public static Timer Instance { get; private set; }
    [SerializeField] float countdown = 15;
    [SerializeField] float maxCountdown = 15;
    [SerializeField] private Image fill;
    [SerializeField] private Color32 opponentTurnColor;
    [SerializeField] private Color32 playerTurnColor;
    public bool canChangeFill;

    private void Awake()
    {
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        ChangeColor();
        if(!TurnManager.Instance.IsMyTurn() || TurnManager.Instance.currentPhase == Phase.Effect || TurnManager.Instance.currentPhase == Phase.CombatCalculation || TurnManager.Instance.currentPhase == Phase.Effect)
        {
            return;
        }
        countdown -= Time.deltaTime;
        ChangeFill();
        // StopTimer runs first in SwitchTurnIfTimerEnds and resets countdown, so the turn switch
        // fires once rather than on every later frame.
        if (countdown <= 0)
        {
            SwitchTurnIfTimerEnds();
        }
    }

    void ChangeColor()
    {
        if (TurnManager.Instance.IsMyTurn())
        {
            fill.DOColor(playerTurnColor, 0.25f);
        }
        else
        {
            fill.DOColor(opponentTurnColor, 0.25f);
        }
    }

    public void StartTimer()
    {
        canChangeFill = true;
    }

    public void StopTimer()
    {
        // Completing the tween with id "timer" without callbacks keeps canChangeFill from being
        // set back to true by its OnComplete.
        DOTween.Complete("timer", withCallbacks: false);
        canChangeFill = false;
        fill.fillAmount = 1f;
        countdown = maxCountdown;

    }

    public async void SwitchTurnIfTimerEnds()
    {
        StopTimer();
        SkillPopupCanvas.Instance.Hide();
        
        var playerHeroCard = CombatManager.Instance.GetPlayerHeroCard();
        if (playerHeroCard != null)
        {
            playerHeroCard.AnimateCardWhenStopChoosingTarget();
        }

        SwitchTurnButton.Instance.ChangeTurnIcon();
        SwitchTurnButton.Instance.MoveCamera();

        // Marks the current phase's requirements done for this player before deciding whether to
        // pass or advance.
        TurnManager.Instance.phaseTransitionController.CompletePhaseRequirements(TurnManager.Instance.currentPhase, "");

        await Task.Delay(100);
        // Stopped again after the delay so the countdown is fresh for the next turn.
        StopTimer();

        if (TurnManager.Instance.currentPhase == Phase.PreCombat)
        {
            Debug.Log("do action based on phase");
            DoActionBaseOnPhase();
            TurnManager.Instance.PassTurn();
            // After a timed-out PreCombat, the phase advances only if the opponent has also
            // completed it; otherwise the turn simply passes.
            if (TurnManager.Instance.phaseTransitionController.opponentCompletePhase)
            {
                TurnManager.Instance.ProgressToNextPhase();
                await NakamaServer.Instance.ServerRPC_ProgressToNextPhase();
            }
            return;
        }

        if (!TurnManager.Instance.phaseTransitionController.ArePhaseRequirementsCompleted())
        {
            Debug.Log("pass turn");
            TurnManager.Instance.PassTurn();
            return;
        }

        else
        {
            TurnManager.Instance.ProgressToNextPhase();
            await NakamaServer.Instance.ServerRPC_ProgressToNextPhase();
            TurnManager.Instance.PassTurn();
            return;
        }
    }

    void DoActionBaseOnPhase()
    {
        if (TurnManager.Instance.currentPhase == Phase.PreCombat)
        {
            // Integer range 0 to 4, so heroCards must hold at least five entries.
            int rand = Random.Range(0, 5);
            HeroCard randomHeroCard = CardHolderManager.Instance.playerCardManager.heroCards[rand];
            CombatManager.Instance.SetPlayerHeroCard(randomHeroCard);
            randomHeroCard.slot.GetSelected(true);
            TurnManager.Instance.PassOpponentSelectedHeroCardData(randomHeroCard.cardData);
        }
    }


    public void ChangeFill()
    {

        if (canChangeFill)
        {
            // Starts one 15-second drain to zero; canChangeFill is cleared so later frames do not
            // start more tweens until StartTimer or OnComplete sets it again.
            fill.DOFillAmount(0f, 15f).SetId("timer").SetEase(Ease.Unset).OnComplete(() =>
            {
                canChangeFill = true;
            });
            canChangeFill = false;
        }
    }
}
