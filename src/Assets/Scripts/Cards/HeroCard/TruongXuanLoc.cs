/*
 * Implements a hero whose effect asks the server to add regeneration.
 */
using System.Threading.Tasks;
using UnityEngine;

public class TruongXuanLoc : HeroCard
{
    protected override bool PassCondition()
    {
        return true;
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
        // Only the player's own copy sends the request; the opponent's copy runs just the base
        // effect and the visual.
        if (cardData.isPlayer)
            await NakamaServer.Instance.ServerRPC_AddRegen();
        await ShowVisual_SendToServer();
    }
}
