/*
 * Implements a hero that, once its effect has run, damages the opposing player at each Draw phase.
 * Start subscribes BleedToOpponent to TurnManager.OnPhaseChanged, and PerformEffect only sets
 * isTriggered, which arms that handler. The damage is 1, or the fireHeroPowerMultiplier of an
 * allied DuongThienDieu whose isTriggeredSecondTime is set.
 */
using System.Threading.Tasks;
using UnityEngine;

public class TamViHo : HeroCard
{
    public bool isTriggered = false;
    protected override void Start()
    {
        base.Start();
        // The handler runs on every phase change from Start onward; the guards inside decide
        // whether it does anything.
        TurnManager.Instance.OnPhaseChanged += BleedToOpponent;
    }
    protected override bool PassCondition()
    {
        return true;
    }
    private async void BleedToOpponent(Phase phase)
    {
        // No damage is dealt while this hero is dead, before the effect has armed it, or in any
        // phase other than Draw.
        if(isDead)
            return;
        if (!isTriggered)
            return;
        if (phase != Phase.Draw)
            return;
        int damage = 1;
        if (cardData.isPlayer)
        {
            // Find returns null when no hero has that name, and the cast is applied to the match.
            DuongThienDieu duongThienDieu = (DuongThienDieu)GameManager.Instance.playerCardManager.heroCards.Find(t => t.cardData.name == "DuongThienDieu");
            if (duongThienDieu != null) // HeroPower is added and still exists
            {
                if (duongThienDieu.isTriggeredSecondTime)
                {
                    // Example: a multiplier of 3 shows 3 on this card and changes the opposing
                    // health by -3.
                    damage = duongThienDieu.fireHeroPowerMultiplier;
                }
            }
        }
        else
        {
            DuongThienDieu duongThienDieu = (DuongThienDieu)GameManager.Instance.opponentCardManager.heroCards.Find(t => t.cardData.name == "DuongThienDieu");
            if (duongThienDieu != null) // HeroPower is added and still exists
            {
                if (duongThienDieu.isTriggeredSecondTime)
                {
                    damage = duongThienDieu.fireHeroPowerMultiplier;
                }
            }
        }
        slot.cardVisual.CardSprite().ShowSubText(damage);
        // Damage goes to the side opposite this card's owner.
        if (cardData.isPlayer)
            HealthManager.Instance.opponentHealth.ChangeHealth(-1 * damage);
        else
            HealthManager.Instance.playerHealth.ChangeHealth(-1 * damage);
    }
    public override async Task PerformEffect()
    {
        if (!CanPerform())
            return;
        await base.PerformEffect();
        isTriggered = true;
        await ShowVisual_SendToServer();
    }
    public override void GetTargeted(Card source)
    {
    }
    public override async Task Die()
    {
        await base.Die();
    }
}
