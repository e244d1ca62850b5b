/*
 * A spell that costs its owner health and grants attack power that scales with Demon-trait heroes.
 * PassCondition requires the local player to have more than 5 health and a Demon-trait combat
 * hero. PerformEffect then changes the owner's health and adds the power.
 */
using System.Threading.Tasks;
using UnityEngine;

public class HoaHuyetTran : SpellCard
{
    protected override bool PassCondition()
    {
        if(HealthManager.Instance.playerHealth.health <= 5)
        {
            return false;
        }

        // Checks the local player's combat hero, whichever side owns this card.
        if(!CombatManager.Instance.GetPlayerHeroCard().GetCardData().trait.Contains(Cards.Trait.Demon))
        {
            return false;
        }

        return true;
    }

    protected override void ShowNotification()
    {
        NotificationText.Instance.ShowNormal(new Notification()
        {
            description = "Ngươi phải có trên 5 máu và tướng tham chiến phải có tộc Ma"
        });
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform()) { return; }
        await base.PerformEffect();

        MinusHealth();
        GainAttackPowerBaseOnDemonCards();
    }

    private void MinusHealth()
    {
        int amount;

        if (cardData.isPlayer)
        {
            // The change passed is virtualHealth minus 5, so with virtualHealth 0 the owner loses
            // 5.
            amount = -5 + HealthManager.Instance.playerHealth.virtualHealth;
            HealthManager.Instance.playerHealth.ChangeHealth(amount);
            return;
        }
        
        amount = -5 + HealthManager.Instance.opponentHealth.virtualHealth;
        HealthManager.Instance.opponentHealth.ChangeHealth(amount);
        
    }

    private void GainAttackPowerBaseOnDemonCards()
    {
        int counter = 0;
        int power = 0;

        // Demon heroes on both sides count, not only the owner's.
        foreach (HeroCard heroCard in GameManager.Instance.playerCardManager.heroCards)
        {
            if(heroCard.GetCardData().trait.Contains(Cards.Trait.Demon))
            {
                counter++;
            }
        }

        foreach (HeroCard heroCard in GameManager.Instance.opponentCardManager.heroCards)
        {
            if (heroCard.GetCardData().trait.Contains(Cards.Trait.Demon))
            {
                counter++;
            }
        }

        // The base is 5 plus 2 per Demon hero, so three Demon heroes give 5 + 3 * 2 = 11.
        power = 5 + counter * 2;

        if (cardData.isPlayer)
        {
            CombatManager.Instance.playerPower.ChangePower(power);
            return;
        }

        CombatManager.Instance.opponentPower.ChangePower(power);
    }
}
