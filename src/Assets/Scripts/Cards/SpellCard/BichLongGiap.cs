/*
 * Implements a spell that gives each Dragon-trait hero on its owner's side a SpellShield buff
 * constructed with 3 and that hero. It can be played only while the player is in Defense state.
 */
using System.Threading.Tasks;
using UnityEngine;

public class BichLongGiap : SpellCard
{
    protected override bool PassCondition()
    {
        // Checks the player's state, not the opponent's.
        if (CombatManager.Instance.playerState != CombatManager.State.Defense)
            return false;
        return true;
    }

    protected override void ShowNotification()
    {
        Notification notification = new Notification
        {
            description = "Ngươi phải ở trong trạng thái Phòng thủ"
        };
        NotificationText.Instance.ShowNormal(notification);
    }
    public override async Task PerformEffect()
    {
        if (!CanPerform())
            return;
        await base.PerformEffect();
        CreateSpellShieldForDragonHeroes();
    }
    private void CreateSpellShieldForDragonHeroes()
    {
        if (cardData.isPlayer)
        {
            // Heroes without the Dragon trait get nothing, and each Dragon hero gets its own Buff
            // instance.
            foreach (HeroCard hero in CardHolderManager.Instance.playerCardManager.heroCards)
            {
                if (hero.cardData.trait.Contains(Cards.Trait.Dragon))
                {
                    Buff buffToAdd = new Buff(Buff.BuffType.SpellShield, 3, hero);
                    hero.AddBuff(buffToAdd);
                }
            }
        }
        else
        {
            foreach (HeroCard hero in CardHolderManager.Instance.opponentCardManager.heroCards)
            {
                if (hero.cardData.trait.Contains(Cards.Trait.Dragon))
                {
                    Buff buffToAdd = new Buff(Buff.BuffType.SpellShield, 3, hero);
                    hero.AddBuff(buffToAdd);
                }
            }
        }
    }
}
