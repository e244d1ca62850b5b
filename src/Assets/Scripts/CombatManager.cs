/*
 * Resolves the combat calculation phase between the two selected hero cards. When TurnManager
 * raises OnPhaseChanged with CombatCalculation, a timed coroutine plays the attack, applies damage
 * worked out from the two PowerNumber values, shakes the camera and resets the cards. After that a
 * RoundData entry is recorded and the server is asked to advance the phase. On each Draw phase
 * both sides go back to Defense. The selected cards and the attack or defense states are set from
 * outside through the public setters before combat runs.
 */
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

public class CombatManager : MonoBehaviour
{
    public enum State 
    {
        Attack,
        Defense
    }

    [SerializeField] HeroCard opponentSelectedHeroCard;
    [SerializeField] HeroCard playerSelectedHeroCard;

    [Space]
    public HeroCard additionalOpponentSelectedHeroCard; 
    public HeroCard additionalPlayerSelectedHeroCard; 

    [Space]
    public PowerNumber opponentPower;
    public PowerNumber playerPower;

    public State playerState;
    public State opponentState;

    public bool isProtected = false;

    public static CombatManager Instance { get; private set; }

    /// <summary>
    /// Written by CalculateCombat and AllHeroCardsAreAlive and read by AddRoundData, so damage must
    /// be settled before the round is recorded; the same value goes into both the player and
    /// opponent round entries.
    /// </summary>
    bool combatResult; // true = player win otherwise = false

    #region Unity Methods
    private void Awake()
    {
        Instance = this;
        // Unparented because Unity's DontDestroyOnLoad, called in Start, only keeps root objects
        // across scene loads.
        transform.SetParent(null);
    }
    private void Start()
    {
        DontDestroyOnLoad(gameObject);
        TurnManager.Instance.OnPhaseChanged += Combat;
        TurnManager.Instance.OnPhaseChanged += SetCombatState;
        // Called once directly so both states start as Defense before any phase event arrives.
        SetCombatState(Phase.Draw);
    }
    #endregion


    private async void Combat(Phase phase)
    {
        if (phase != Phase.CombatCalculation)
            return;
        await Combat_Task();    
    }

    void SetCombatState(Phase phase)
    {
        if (phase != Phase.Draw)
            return;

        SetDefenseState_Player();
        SetDefenseState_Opponent();

    }

    private async Task Combat_Task()
    {
        Debug.Log("Begin of combat calculation phase");

        System.Action heroCardsAttackEachOther = HeroCardsAttackEachOther;
        System.Action resetHeroCards = ResetHeroCardsAfterAttacking;

        StartCoroutine(Combat_Coroutine());

        // 4750 ms matches the coroutine's waits, 1.5 + 1.35 + 0.9 + 1 = 4.75 s, so the round is
        // recorded once the cards have been reset.
        await Task.Delay(4750);

        AddRoundData();

        await Task.Delay(100);

        await NakamaServer.Instance.ServerRPC_ProgressToNextPhase();

        IEnumerator Combat_Coroutine()
        {
            yield return new WaitForSeconds(1.5f);

            heroCardsAttackEachOther?.Invoke();

            yield return new WaitForSeconds(1.35f);

            // Damage is applied between the attack animation and the reset; CalculateCombat is
            // async void, so the coroutine does not wait for the loser's TakeDamage to finish.
            CalculateCombat();

            (Camera.main.GetComponent<CameraMovement>()).ShakeScreen(.15f, .25f);

            yield return new WaitForSeconds(.9f);

            resetHeroCards?.Invoke();

            yield return new WaitForSeconds(1f);

            TurnManager.Instance.phaseTransitionController.ResetRequirement();
        }
    }

    public void AddRoundData()
    {
        var playerAttacked = playerState == State.Attack;
        var opponentAttacked = opponentState == State.Attack;

        // currentRound is pre-incremented, so the first recorded round is 1; TurnManager's Draw
        // case later reads roundData[currentRound - 1] to find this entry.
        var data = new RoundData()
        {
            round = ++RoundManager.Instance.currentRound,
            playerRound = new PlayerRound(combatResult, playerAttacked, playerPower.Power()),
            opponentRound = new OpponentRound(combatResult, opponentAttacked, opponentPower.Power())
        };

        RoundManager.Instance.AddRoundData(data);

    }

    private void HeroCardsAttackEachOther()
    {
        opponentSelectedHeroCard.Attack();
        playerSelectedHeroCard.Attack();

    }

    private void ResetHeroCardsAfterAttacking()
    {
        opponentSelectedHeroCard.Reset();
        playerSelectedHeroCard.Reset();

        if (additionalPlayerSelectedHeroCard != null)
            additionalPlayerSelectedHeroCard.Reset();

        if (additionalOpponentSelectedHeroCard != null)
            additionalOpponentSelectedHeroCard.Reset();

    }

    private bool IsProtected()
    {
        if (HealthManager.Instance.playerHealth.isProtected || HealthManager.Instance.opponentHealth.isProtected)
        {
            Debug.Log("is protected");
            return true;
        }

        Debug.Log("no one is protected");

        return false;
    }

    /// <summary>
    /// Returns true only when neither selected card is dead. If exactly one is dead, the other side
    /// wins and the loser takes the winner's full power as damage instead of the difference. If
    /// both are dead, nothing is dealt and combatResult stays false.
    /// </summary>
    private bool AllHeroCardsAreAlive()
    {
        if (playerSelectedHeroCard.isDead && opponentSelectedHeroCard.isDead)
        {
            return false;
        }
        else if (playerSelectedHeroCard.isDead)
        {
            Debug.Log("Opponent win this round");

            HealthManager.Instance.ChangePlayersHealth(-opponentPower.Power());

            return false;
        }
        else if (opponentSelectedHeroCard.isDead)
        {
            Debug.Log("Player win this round");

            combatResult = true;

            HealthManager.Instance.ChangeOpponentHealth(-playerPower.Power());

            return false;
        }

        return true;
    }

    private async void CalculateCombat()
    {
        // Reset first so every early return below leaves the round marked as not won.
        combatResult = false;

        // Checked before the death check, so protection on either side also blocks the full-power
        // damage from AllHeroCardsAreAlive.
        if (IsProtected()) return;

        float playerPowerValue = playerPower.Power();
        float opponentPowerValue = opponentPower.Power();

        // Positive means the player is stronger: player 7 against opponent 4 gives 3, so the
        // opponent loses 3; player 2 against opponent 5 gives -3.
        int differenceValue = (int)playerPowerValue - (int)opponentPowerValue;

        if (!AllHeroCardsAreAlive()) return;

        if (differenceValue == 0)
        {
            Debug.Log("Draw");

            return;
        }

        if (differenceValue > 0)
        {
            
            combatResult = true;

            HealthManager.Instance.ChangeOpponentHealth(-differenceValue);

            await opponentSelectedHeroCard.TakeDamage(-1);
        }

        else
        {
           
            combatResult = false;

            // differenceValue is already negative here, so it is passed as is; -3 lowers the
            // player's health by 3.
            HealthManager.Instance.ChangePlayersHealth(differenceValue);

            await playerSelectedHeroCard.TakeDamage(-1);
        }

    }

    public void SetOpponentHeroCard(HeroCard heroCard)
    {
        // Choosing the card that is already selected clears the selection without calling
        // GetDeselected on its slot; choosing another card deselects the previous slot first.
        if (opponentSelectedHeroCard != null && heroCard == opponentSelectedHeroCard)
        {
            opponentSelectedHeroCard = null;

            return;
        }

        if (opponentSelectedHeroCard != null) opponentSelectedHeroCard.slot.GetDeselected();

        opponentSelectedHeroCard = heroCard;
    }

    public void SetPlayerHeroCard(Card heroCard)
    {
        if (playerSelectedHeroCard != null && heroCard == playerSelectedHeroCard)
        {
            playerSelectedHeroCard = null;

            return;
        }
        if (playerSelectedHeroCard != null) playerSelectedHeroCard.slot.GetDeselected();

        playerSelectedHeroCard = (HeroCard)heroCard;
    }


    public void SetAttackState_Opponent() => opponentState = State.Attack;

    public void SetDefenseState_Opponent() => opponentState = State.Defense;

    public void SetAttackState_Player() => playerState = State.Attack;

    public void SetDefenseState_Player() => playerState = State.Defense;

    public State GetState() => playerState;
    public State GetOpponentState() => opponentState;

    public HeroCard GetPlayerHeroCard() => playerSelectedHeroCard;

    public HeroCard GetOpponentHeroCard() => opponentSelectedHeroCard;

}
