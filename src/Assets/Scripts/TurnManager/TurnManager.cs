/*
 * Holds the current phase and whose turn it is, and drives phase changes. ProgressToNextPhase
 * moves to the next Phase value, clears completion flags and raises OnPhaseChanged, which
 * CombatManager, GameManager and HealthManager listen to. It then shows a notification and runs
 * Draw or CombatCalculation work. PassTurn hands the turn to the other client through the server,
 * and GetTurn receives it; in PreCombat the received turn selects the opponent's hero card by
 * object name. Cards with combat-phase abilities register in a list that runs at
 * CombatCalculation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

[Serializable]
public class TurnData
{
    public bool isMyTurn;
    public Cards.CardData opponentSelectedHeroData;
}

public class TurnManager : MonoBehaviour
{
    [HideInInspector] public PhaseTransitionController phaseTransitionController;

    [Header("Phase")]
    public Phase currentPhase;

    [Header("Turn Data (Opponent hero card,...)")]
    public TurnData turnData;

    /// <summary>
    /// Set by GetOpponentSelectedHeroCardData and read when the turn arrives in PreCombat, so it
    /// must arrive first.
    /// </summary>
    [Space(20)] public Cards.CardData opponentSelectedHeroCardData;

    public event EventHandler OnGetTurn;
    public event EventHandler OnPassTurn;
    public event Action<Phase> OnPhaseChanged;

    public List<Task> WaitForUsingAbilityOnCombatPhase;
    public List<Card> cardEffectsOnCombatCalculationList;

    public static TurnManager Instance { get; private set; }

    private void Awake()
    {
        transform.SetParent(null);
        DontDestroyOnLoad(gameObject);

        Instance = this;

        phaseTransitionController = GetComponent<PhaseTransitionController>();

        // No turn is held until GetTurn assigns one.
        turnData.isMyTurn = false;
    }

    /// <summary>
    /// The phase wraps from the last value back to the first: with N values, index N-1 becomes 0,
    /// which relies on Phase values running from 0 to N-1.
    /// </summary>
    public async void ProgressToNextPhase()
    {
        // Update phase
        currentPhase = (Phase)(((int)currentPhase + 1) % Enum.GetValues(typeof(Phase)).Length);

        // Cleared before listeners run, so completions they report count for the new phase.
        phaseTransitionController.ResetRequirement();

        OnPhaseChanged?.Invoke(currentPhase);

        NotificationText.Instance.ShowNormal(new Notification
        {
            description = $"{currentPhase} phase"
        });

        switch (currentPhase)
        {
            case Phase.Draw:
                // currentRound 0 means no round has been recorded and keeps the index from being
                // -1; otherwise a player win in the last recorded round passes the turn
                // automatically.
                if (RoundManager.Instance.currentRound != 0 && RoundManager.Instance.roundData[RoundManager.Instance.currentRound - 1].playerRound.win)
                {                   
                    PassTurnAutomatically();
                }
                break;

            case Phase.CombatCalculation:

                // Abilities run one at a time, in registration order.
                foreach (var card in cardEffectsOnCombatCalculationList)
                {
                    await card.UseAbilityOnCombatPhase();
                }

                break;
        }
    }

    public void SetTurn(bool turn)
    {
        turnData.isMyTurn = turn;
    }

    public delegate void PassTurnAutomaticallyDelegate();
    public event PassTurnAutomaticallyDelegate OnPassTurnAutomatically;

    public void PassTurnAutomatically()
    {
        OnPassTurnAutomatically?.Invoke();
    }

    public async void PassTurn()
    {
        if (!turnData.isMyTurn)
            return;

        // Cleared before the await, so repeated calls during the server call stop at the check
        // above.
        turnData.isMyTurn = false;

        // Built from the receiver's view: the other client gets isMyTurn true.
        TurnData data = new()
        {
            isMyTurn = true
        };

        // Without a server the turn is still given up, but OnPassTurn is not raised.
        if (NakamaServer.Instance == null) return;

        await NakamaServer.Instance.ServerRPC_PassTurn(data);

        OnPassTurn?.Invoke(this, EventArgs.Empty);
    }

    public void GetTurn(TurnData data)
    {
        Timer.Instance.StartTimer();

        turnData = data;

        HandleDataBasedOnPhase(currentPhase);
    }

    public async void PassOpponentSelectedHeroCardData(Cards.CardData cardData)
    {
        await NakamaServer.Instance.ServerRPC_PassSelectedHeroCardData(cardData);
    }

    public void GetOpponentSelectedHeroCardData(Cards.CardData cardData)
    {
        Debug.Log("Get opponent selected hero card data: " + cardData.name);

        opponentSelectedHeroCardData = cardData;
    }

    private async void HandleDataBasedOnPhase(Phase phase)
    {
        OnGetTurn?.Invoke(this, EventArgs.Empty);

        switch (phase)
        {
            case Phase.PreCombat:

                Debug.Log("Opponent selected card is: " + opponentSelectedHeroCardData.name);

                // GameObject.Find returns null if no active object has this name.
                var pathOpponent = "HeroCard_Enemy_" + opponentSelectedHeroCardData.name;

                Debug.Log(pathOpponent);

                var heroCardOpponent = GameObject.Find(pathOpponent).GetComponent<HeroCard>();

                // SetOpponentHeroCard toggles, so receiving the card that is already selected
                // clears the selection.
                CombatManager.Instance.SetOpponentHeroCard(heroCardOpponent);

                heroCardOpponent.slot.GetSelected(false);

                break;

            case Phase.Effect:

                await Task.Delay(1000);

                break;

            case Phase.CombatCalculation:
                break;
        }
    }

    public void GetOnCombatCalculationPhaseEffects(Card card)
    {
        cardEffectsOnCombatCalculationList.Add(card);
    }

    public void RemoveOnCombatCalculationPhaseEffects(Card card)
    {
        cardEffectsOnCombatCalculationList.Remove(card);
    }

    #region Utility Functions

    public bool IsMyTurn()
    {
        return turnData.isMyTurn;
    }

    public bool IsRightPhaseToPlayThisCard(Cards.TypeOfCard cardType)
    {
        // isSpecialCase lets any card be played in any phase.
        if (GameManager.Instance.isSpecialCase) return true;

        // Num cards are playable only in NumberCard and Spell cards only in SpellCard; every other
        // type returns false.
        switch (cardType)
        {
            case Cards.TypeOfCard.Num:
                if (currentPhase == Phase.NumberCard) return true;
                break;
            case Cards.TypeOfCard.Spell:
                if (currentPhase == Phase.SpellCard) return true;
                break;
        }
        return false;
    }

    #endregion
}
