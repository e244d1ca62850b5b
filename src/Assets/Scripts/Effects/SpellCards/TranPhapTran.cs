/*
 * A spell that stops the other side from playing spells for 2 rounds by setting canPlaySpell to
 * false and spellDisabledRounds to 2. The owner's client also sends the activation to the server.
 */
using System.Threading.Tasks;

public class TranPhapTran : SpellCard
{
    protected override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform()) { return; }
        await base.PerformEffect();

        if(cardData.isPlayer)
        {
            // A count of 150 or more marks a longer block, such as the 200 set by LoiNguyen, which
            // is kept instead of being cut to 2.
            if (HealthManager.Instance.opponentHealth.spellDisabledRounds < 150)
            {
                HealthManager.Instance.opponentHealth.canPlaySpell = false;
                HealthManager.Instance.opponentHealth.spellDisabledRounds = 2;
                await NakamaServer.Instance.ServerRPC_Activate(cardData);
            }
        }
        else
        {
            if (HealthManager.Instance.playerHealth.spellDisabledRounds < 150)
            {
                HealthManager.Instance.playerHealth.canPlaySpell = false;
                HealthManager.Instance.playerHealth.spellDisabledRounds = 2;
            }
        }
    }
}
