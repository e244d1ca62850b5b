/*
 * A spell that kills the other side's combat hero unless that hero carries a SpellShield buff. If
 * it does, the first such buff is removed instead and the hero lives. The side is chosen by
 * cardData.isPlayer.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class TangMocThuong : SpellCard
{
    protected override bool PassCondition() { return true; }

    public override async Task PerformEffect()
    {
        if (!CanPerform())
        {
            return;
        }

        await base.PerformEffect();

        if (cardData.isPlayer)
        {
            HeroCard opponentCard = CombatManager.Instance.GetOpponentHeroCard();
            foreach (Buff buff in opponentCard.buffs)
            {
                if (buff.buffType == Buff.BuffType.SpellShield)
                {
                    opponentCard.buffs.Remove(buff);
                    // Returning right after Remove ends the loop, so the list is not iterated
                    // after it changes.
                    return;
                }
            }

            // A hero that is already dead is not killed again.
            if (opponentCard.isDead)
            {
                return;
            }

            await opponentCard.Die();
        }
        else
        {
            HeroCard playerCard = CombatManager.Instance.GetPlayerHeroCard();
            foreach (Buff buff in playerCard.buffs)
            {
                if (buff.buffType == Buff.BuffType.SpellShield)
                {
                    playerCard.buffs.Remove(buff);
                    return;
                }
            }
            if (playerCard.isDead)
            {
                return;
            }
            await playerCard.Die();
        }
    }
}
