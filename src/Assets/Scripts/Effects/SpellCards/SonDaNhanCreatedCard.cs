/*
 * A created spell whose owner's client protects the local player's health, sends that state to the
 * server and passes the turn; the other copy does nothing after the base effect.
 */
using System.Threading.Tasks;

public class SonDaNhanCreatedCard : SpellCard
{
    protected override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform()) { return; }
        await base.PerformEffect();

        // The owner's client protects its side and sends it to the other
        if (!cardData.isPlayer) { return; }

        CreateProtectionField();
        TurnManager.Instance.PassTurnAutomatically();
    }

    private async void CreateProtectionField()
    {
        HealthManager.Instance.playerHealth.isProtected = true;
        await NakamaServer.Instance.ServerRPC_SetProtect(true);
    }
}
