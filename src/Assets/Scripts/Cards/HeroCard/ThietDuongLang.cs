/*
 * Implements a hero that builds up attack power while its side defends and releases it when its
 * side attacks. PerformEffect resets attackPower, arms the card with a one-round delay and
 * registers it for the combat calculation phase. Each UseAbilityOnCombatPhase call first uses up
 * the delay. It then adds 2 power, capped at 6, on each defending round. On the first
 * non-defending round it adds the stored power to its side and disarms.
 */
using System.Threading.Tasks;
using UnityEngine;

public class ThietDuongLang : HeroCard
{
    public int attackPower = 0;
    public bool isTriggered = false;
    public int remainingRound = 0;
    protected override bool PassCondition()
    {
        return true;
    }
    public override async Task UseAbilityOnCombatPhase()
    {
        if (!isTriggered)
            return;
        // The first combat phase after triggering only uses up the one-round delay.
        if (remainingRound > 0)
        {
            remainingRound--;
            return;
        }
        if (cardData.isPlayer)
        {
            if(CombatManager.Instance.playerState == CombatManager.State.Defense)
            {
                // Example: three defending rounds give 2, 4 and 6; a fourth stays at 6 because 8
                // is over 6; the next attack adds 6.
                if (attackPower + 2 <= 6)
                    attackPower += 2;
                slot.cardVisual.CardSprite().ShowSubText(attackPower);
            }else
            {
                // Releasing adds the stored power, resets it to 0 and disarms the card, so later
                // calls return at once until the effect runs again.
                CombatManager.Instance.playerPower.ChangePower(attackPower);
                attackPower = 0;
                isTriggered = false;
                slot.cardVisual.CardSprite().ShowSubText(attackPower);
                await Task.Delay(850);
            }
        }
        else
        {
            if (CombatManager.Instance.opponentState == CombatManager.State.Defense)
            {
                if (attackPower + 2 <= 6)
                    attackPower += 2;
                slot.cardVisual.CardSprite().ShowSubText(attackPower);
            }
            else
            {
                CombatManager.Instance.opponentPower.ChangePower(attackPower);
                attackPower = 0;
                isTriggered = false;
                slot.cardVisual.CardSprite().ShowSubText(attackPower);
                await Task.Delay(850);
            }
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
        attackPower = 0;
        isTriggered = true;
        remainingRound = 1;
        TurnManager.Instance.GetOnCombatCalculationPhaseEffects(this);
    }
}
