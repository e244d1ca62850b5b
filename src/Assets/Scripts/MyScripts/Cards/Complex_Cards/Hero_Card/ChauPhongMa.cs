/*
 * Hero card with two skills, and CardHolderManager decides which one is available. The main skill
 * starts a five-round countdown and hands this card to TurnManager's combat-calculation effects.
 * On each combat phase, UseAbilityOnCombatPhase then pulls both sides' power down toward 1. The
 * sub skill, for the player's copy, counts fire heroes on both sides and scales that count by
 * DuongThienDieu's second activation. It then kills that many random cards from the opponent's
 * hand, reporting each death to the server.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using EditorAttributes;

public class ChauPhongMa : HeroCard
{
    public bool isTriggered;
    /// <summary>
    /// Rounds the power reduction still has to run. It starts at 0, so combat phases do nothing
    /// until the main skill sets it to 5.
    /// </summary>
    public int roundsRemaining;
    /// <summary>
    /// Set by CountCardsToBurn and read by RandomOpponentInHandCards, so the count must be computed
    /// first.
    /// </summary>
    public int cardBurnCount;

    #region Testing
    [ButtonField("BurnOpponentCards", "", 18)]
    [SerializeField] private Void burn;
    #endregion

    protected override bool PassCondition()
    {
        return true;
    }

    /// <summary>
    /// Decrements before applying, so after five combat phases the counter shows 0 and later calls
    /// return at once. Popups are spawned before the change, so the popups and the change both use
    /// power values from before this round's reduction.
    /// </summary>
    override public async Task UseAbilityOnCombatPhase()
    {
        if (roundsRemaining == 0)
        {
            return;
        }

        roundsRemaining--;
        slot.cardVisual.CardSprite().ShowSubText(roundsRemaining);
        SpawnPopup();

        ChangedPowerValue changedPowerValue = new ChangedPowerValue
        {
            changedPlayerPowerValue = ReducedPlayerPower(),
            changedOpponentPowerValue = ReducedOpponentPower()
        };

        if (cardData.isPlayer)
        {
            CombatManager.Instance.playerPower.ChangePower(changedPowerValue.changedPlayerPowerValue);
            CombatManager.Instance.opponentPower.ChangePower(changedPowerValue.changedOpponentPowerValue);
        }
        else
        {
            CombatManager.Instance.playerPower.ChangePower(changedPowerValue.changedPlayerPowerValue);
            CombatManager.Instance.opponentPower.ChangePower(changedPowerValue.changedOpponentPowerValue);
        }
    }

    private void SpawnPopup()
    {

        SpawnAttackPowerPopup playerPopup = new SpawnAttackPowerPopup
        {
            isPlayer = cardData.isPlayer,
            text = string.Format("{0}", ReducedPlayerPower()),
            position = VectorStringSerializer.SerializeVector3(CombatManager.Instance.GetPlayerHeroCard().slot.parent.anchoredPosition)
        };

        SpawnAttackPowerPopup opponentPopup = new SpawnAttackPowerPopup
        {
            isPlayer = cardData.isPlayer,
            text = string.Format("{0}", ReducedOpponentPower()),
            position = VectorStringSerializer.SerializeVector3(CombatManager.Instance.GetOpponentHeroCard().slot.parent.anchoredPosition)
        };

        PlaySceneManager.Instance.SpawnAttackPowerPopup(playerPopup);
        PlaySceneManager.Instance.SpawnAttackPowerPopup(opponentPopup);
    }

    /// <summary>
    /// Returns the change that brings power down to 1: a power of 4 gives 1 - 4 = -3. A power of 1,
    /// 0 or below gives 0, so no side is ever raised.
    /// </summary>
    private int ReducedPlayerPower()
    {
        int x = CombatManager.Instance.playerPower.Power();
        if (x <= 1) return 0;

        return 1 - x;
    }

    private int ReducedOpponentPower()
    {
        int x = CombatManager.Instance.opponentPower.Power();
        if (x <= 1) return 0;

        return 1 - x;
    }

    public override void GetTargeted(Card source)
    {
    }

    /// <summary>
    /// After the base death, removes the card from TurnManager's combat-calculation effects so the
    /// countdown stops acting.
    /// </summary>
    public override async Task Die()
    {
        await base.Die();
        TurnManager.Instance.RemoveOnCombatCalculationPhaseEffects(this);
    }

    /// <summary>
    /// The main skill is checked first, so when both are available only the main one runs.
    /// </summary>
    public async override Task PerformEffect()
    {
        // Check whether to Perform or not
        if (CanPerform() == false) return;

        // If sucessfully perform, execute this part of code
        await base.PerformEffect();
        if (cardData.isPlayer)
        {
            if (CardHolderManager.Instance.PlayerCanUseMainSkill())
            {
                ReduceAttackPowerForBothSidesFor5Rounds();
            }
            else if (CardHolderManager.Instance.PlayerCanUseSubSkill())
            {
                CountCardsToBurn();
                await BurnOpponentCards();
            }
        }
        else
        {
            if (CardHolderManager.Instance.OpponentCanUseMainSkill())
            {
                ReduceAttackPowerForBothSidesFor5Rounds();
            }
            else if (CardHolderManager.Instance.OpponentCanUseSubSkill())
            {
            }
        }
    }

    /// <summary>
    /// Restarts the counter at 5 even if it is already running, and shows it on the card before
    /// passing this card to TurnManager.
    /// </summary>
    private void ReduceAttackPowerForBothSidesFor5Rounds()
    {
        isTriggered = true;
        roundsRemaining = 5;
        slot.cardVisual.CardSprite().ShowSubText(roundsRemaining);

        TurnManager.Instance.GetOnCombatCalculationPhaseEffects(this);
    }

    /// <summary>
    /// The burn count is (allied fire heroes + opposing fire heroes) times the multiplier. For
    /// example, 2 player fire heroes and 1 opponent fire hero, with DuongThienDieu's second
    /// activation done, give (2 + 1) × 2 = 6.
    /// </summary>
    void CountCardsToBurn()
    {
        int fireTimes = FireMultiplier();
        int fireAlliedHeroInt = FireAlliedHero();
        int fireOpponentHeroInt = FireOpponentHero();
        cardBurnCount = (fireAlliedHeroInt + fireOpponentHeroInt) * fireTimes;
        Debug.Log("Number of fire card " + cardBurnCount, this.gameObject);
    }

    /// <summary>
    /// Each card is killed locally and then its data is sent to the server, one card at a time.
    /// Only the player's copy burns.
    /// </summary>
    private async Task BurnOpponentCards()
    {
        if (!cardData.isPlayer) return;

        foreach (Card card in RandomOpponentInHandCards())
        {
            await card.Die();
            await NakamaServer.Instance.ServerRPC_CardDie(card.cardData);
        }
    }

    /// <summary>
    /// Each child of the opponent hand is expected to hold the Card on its own first child. When
    /// the burn count exceeds the hand size, the whole hand is returned. Otherwise cards are drawn
    /// without repeats by removing each pick, so with 5 in hand and a count of 3, three distinct
    /// cards come back. A count of 0 yields an empty list.
    /// </summary>
    private List<Card> RandomOpponentInHandCards()
    {
        if (!cardData.isPlayer) return null;

        List<Card> allOpponentInHand = new List<Card>();
        List<Card> randomOpponentInHandList = new List<Card>();

        int handCount = CardHolderManager.Instance.opponentHand.transform.childCount;

        for (int i = 0; i < handCount; i++)
        {
            allOpponentInHand.Add(CardHolderManager.Instance.opponentHand.transform.GetChild(i).transform.GetChild(0).GetComponent<Card>());
        }

        if (cardBurnCount > handCount)
        {
            return allOpponentInHand;
        }

        for (int i = 0; i < cardBurnCount; i++)
        {
            int x = Random.Range(0, allOpponentInHand.Count);
            randomOpponentInHandList.Add(allOpponentInHand[x]);
            Debug.Log("Card died by Chau Phong Ma " + randomOpponentInHandList[i].name, randomOpponentInHandList[i].gameObject);
            allOpponentInHand.RemoveAt(x);
        }

        return randomOpponentInHandList;
    }

    #region Multiply Methods
    private int FireAlliedHero()
    {
        int fireHeroes = 0;
        foreach (HeroCard heroCard in GameManager.Instance.playerCardManager.heroCards)
        {
            if (heroCard.cardData.element == Cards.Element.Fire)
            {
                fireHeroes++;
            }
        }

        return fireHeroes;
    }

    private int FireOpponentHero()
    {
        int fireHeroes = 0;
        foreach (HeroCard heroCard in GameManager.Instance.opponentCardManager.heroCards)
        {
            if (heroCard.cardData.element == Cards.Element.Fire)
            {
                fireHeroes++;
            }
        }

        return fireHeroes;
    }

    /// <summary>
    /// Looks only at the player's heroes for one whose data name is DuongThienDieu. Returns 2 once
    /// that hero's second activation has happened, otherwise 1.
    /// </summary>
    private int FireMultiplier()
    {
        int fireTimes = 1;

        DuongThienDieu duongThienDieu = (DuongThienDieu)GameManager.Instance.playerCardManager.heroCards
            .Find(t => t.cardData.name == "DuongThienDieu");

        if (duongThienDieu != null && duongThienDieu.isTriggeredSecondTime)
        {
            fireTimes = 2;
        }

        return fireTimes;
    }
    #endregion
}
