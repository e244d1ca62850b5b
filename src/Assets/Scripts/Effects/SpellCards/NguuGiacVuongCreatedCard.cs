/*
 * A created spell that lives for at most three Draw phases and, when played, marks its owner's
 * health as protected. Initialize subscribes to OnPhaseChanged, and each Draw phase counts down.
 * The card dies when the count reaches zero or after it has been used. Die unsubscribes before the
 * base death so the handler stops firing.
 */
using System.Threading.Tasks;
using UnityEngine;

public class NguuGiacVuongCreatedCard : SpellCard
{
    public int remainingRounds;

    public override void Initialize(Cards.CardData data)
    {
        base.Initialize(data);
        remainingRounds = 3;

        TurnManager.Instance.OnPhaseChanged += ReduceRemainingRoundToLive;
    }

    private async void ReduceRemainingRoundToLive(Phase phase)
    {
        if (phase != Phase.Draw)
        {
            return;
        }

        // Starting from 3, the card dies on the third Draw phase; once used, it dies at the next
        // Draw phase.
        remainingRounds--;
        if (remainingRounds <= 0)
        {
            await Die();
        }
        else if (used)
        {
            await Die();
        }
    }

    public override async Task Die()
    {
        TurnManager.Instance.OnPhaseChanged -= ReduceRemainingRoundToLive;
        await base.Die();
    }

    protected override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform()) { return; }
        await base.PerformEffect();
        used = true;

        CreateProtectionField();
    }

    private async void CreateProtectionField()
    {
        if (cardData.isPlayer)
        {
            HealthManager.Instance.playerHealth.isProtected = true;
        }
        else
        {
            HealthManager.Instance.opponentHealth.isProtected = true;
        }
    }
}
