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

        CreateProtectionField();
        if (cardData.isPlayer)
        {
            TurnManager.Instance.PassTurnAutomatically();
        }
    }

    private async void CreateProtectionField()
    {
        if (!cardData.isPlayer)
        {
            HealthManager.Instance.opponentHealth.isProtected = true;
            return;
        }
        HealthManager.Instance.playerHealth.isProtected = true;
        await NakamaServer.Instance.ServerRPC_SetProtect(true);
    }
}
