/*
 * Implements a spell that adds 5 to its owner's virtual health, with no play condition.
 */
using System.Threading.Tasks;
using UnityEngine;

public class CuongHoa : SpellCard
{
    protected override bool PassCondition()
    {
        return true;
    }
    public override async Task PerformEffect()
    {
        if (!CanPerform())
            return;
        await base.PerformEffect();
        GainShield();
    }
    private void GainShield()
    {
        // The 5 goes to the health of the side that owns this card.
        if(cardData.isPlayer)
            HealthManager.Instance.playerHealth.virtualHealth += 5;
        else
            HealthManager.Instance.opponentHealth.virtualHealth += 5;
    }
}
