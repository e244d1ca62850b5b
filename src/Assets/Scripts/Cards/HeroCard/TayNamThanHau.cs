/*
 * Implements a hero that, for five rounds after its effect, adds 3 power to its side in combat
 * when that side is not defending and its combat hero has the Fairy trait. PerformEffect sets
 * roundsRemaining to 5 and registers the card with TurnManager for the combat calculation phase.
 * Fleeting is subscribed to phase changes and counts down by one at each Draw phase, stopping at
 * 0.
 */
using System.Threading.Tasks;
using UnityEngine;

public class TayNamThanHau : HeroCard
{
    public int roundsRemaining = 0;
    public bool isTriggered = false;
    protected override void Start()
    {
        base.Start();
        TurnManager.Instance.OnPhaseChanged += Fleeting;
    }
    protected override bool PassCondition()
    {
        return true;
    }
    private void Fleeting(Phase phase)
    {
        if (phase != Phase.Draw)
            return;
        // The guard keeps the count from going below 0, and the current count is shown either way.
        if (roundsRemaining > 0)
            roundsRemaining--;
        slot.cardVisual.CardSprite().ShowSubText(roundsRemaining);
    }
    public override async Task UseAbilityOnCombatPhase()
    {
        // 0 means the effect has run out or was never triggered.
        if (roundsRemaining == 0)
            return;
        // A side in Defense state gets no bonus.
        if ((cardData.isPlayer ? CombatManager.Instance.playerState : CombatManager.Instance.opponentState) == CombatManager.State.Defense)
            return;
        if (cardData.isPlayer)
        {
            if (!CombatManager.Instance.GetPlayerHeroCard().cardData.trait.Contains(Cards.Trait.Fairy))
                return;
            CombatManager.Instance.playerPower.ChangePower(3);
        }
        else
        {
            if (!CombatManager.Instance.GetOpponentHeroCard().cardData.trait.Contains(Cards.Trait.Fairy))
                return;
            CombatManager.Instance.opponentPower.ChangePower(3);

        }
    }
    public override void GetTargeted(Card source)
    {
    }
    public override Task Die()
    {
        return base.Die();
    }
    public override async Task PerformEffect()
    {
        if (!CanPerform())
            return;
        await base.PerformEffect();
        IncreaseDamage();
        await ShowVisual_SendToServer();
    }
    private void IncreaseDamage()
    {
        // Example: the effect sets the count to 5, five Draw phases later it reaches 0, and from
        // then on UseAbilityOnCombatPhase returns at once.
        roundsRemaining = 5;
        slot.cardVisual.CardSprite().ShowSubText(roundsRemaining);
        TurnManager.Instance.GetOnCombatCalculationPhaseEffects(this);
    }
}
