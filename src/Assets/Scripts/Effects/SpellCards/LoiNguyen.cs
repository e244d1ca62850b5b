/*
 * A spell that blocks the other side from playing spells once the local player has at least three
 * dead heroes. PerformEffect sets canPlaySpell to false and spellDisabledRounds to 200 on the side
 * opposite the owner. The owner's client also sends the activation to the server and passes the
 * turn. Die lifts the block on that same side.
 */
using System.Threading.Tasks;

public class LoiNguyen : SpellCard
{
    protected override bool PassCondition()
    {
        int counter = 0;

        foreach (HeroCard card in CardHolderManager.Instance.playerCardManager.heroCards)
        {
            if (card.isDead)
            {
                counter++;
            }
        }

        if (counter < 3)
        {
            return false;
        }

        return true;
    }

    protected override void ShowNotification()
    {
        NotificationText.Instance.ShowNormal(new Notification()
        {
            description = "Ngươi phải có 3 tướng đã tử trận hoặc hơn"
        });
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform())
        {
            return;
        }

        await base.PerformEffect();

        if (cardData.isPlayer)
        {
            HealthManager.Instance.opponentHealth.canPlaySpell = false;
            // 200 is above the 150 threshold that TranPhapTran checks, so that spell leaves this
            // longer block in place.
            HealthManager.Instance.opponentHealth.spellDisabledRounds = 200;
            await NakamaServer.Instance.ServerRPC_Activate(cardData);

            // Pass Turn
            TurnManager.Instance.PassTurnAutomatically();
        }
        else
        {
            HealthManager.Instance.playerHealth.canPlaySpell = false;
            HealthManager.Instance.playerHealth.spellDisabledRounds = 200;
        }

        
    }

    public override async Task Die()
    {
        await base.Die();

        // Restores the same side that PerformEffect blocked, again chosen by cardData.isPlayer.
        if (cardData.isPlayer)
        {
            HealthManager.Instance.opponentHealth.canPlaySpell = true;
            HealthManager.Instance.opponentHealth.spellDisabledRounds = 0;
        }
        else
        {
            HealthManager.Instance.playerHealth.canPlaySpell = true;
            HealthManager.Instance.playerHealth.spellDisabledRounds = 0;
        }
    }
}
