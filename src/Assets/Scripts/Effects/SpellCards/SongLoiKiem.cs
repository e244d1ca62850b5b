/*
 * A spell that doubles its owner's current attack power by adding the current value to itself, so
 * 7 becomes 14 and 0 stays 0.
 */
using System.Threading.Tasks;

public class SongLoiKiem : SpellCard
{
    protected override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform()) { return; }
        await base.PerformEffect();

        GainDoubleAttackPower();
    }

    private void GainDoubleAttackPower()
    {
        int power;
        if (cardData.isPlayer)
        {
            power = CombatManager.Instance.playerPower.Power();
            CombatManager.Instance.playerPower.ChangePower(power);
        }
        else
        {
            power = CombatManager.Instance.opponentPower.Power();
            CombatManager.Instance.opponentPower.ChangePower(power);
        }
    }
}
