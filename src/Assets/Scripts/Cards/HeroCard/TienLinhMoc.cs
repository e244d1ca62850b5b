/*
 * Implements a hero with two skills chosen by owner. The main skill puts its side in Defense state
 * and heals 10. The sub skill empties the debuff lists of non-Demon heroes on its side.
 * PerformEffect uses the main skill when it is usable and the sub skill otherwise, so at most one
 * runs per effect.
 */
using System.Threading.Tasks;
using UnityEngine;

public class TienLinhMoc : HeroCard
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
        if (cardData.isPlayer ? CardHolderManager.Instance.PlayerCanUseMainSkill() : CardHolderManager.Instance.OpponentCanUseMainSkill())
        {
            HealPlayer10();
        }
        else if (cardData.isPlayer ? CardHolderManager.Instance.PlayerCanUseSubSkill() : CardHolderManager.Instance.OpponentCanUseSubSkill())
        {
            CleanseDebuff();
        }
        await ShowVisual_SendToServer();
    }
    private void HealPlayer10()
    {
        if (cardData.isPlayer)
        {
            // The owner's side is set to Defense before the 10 health is added.
            CombatManager.Instance.SetDefenseState_Player();
            HealthManager.Instance.playerHealth.ChangeHealth(10);
        }
        else
        {
            CombatManager.Instance.SetDefenseState_Opponent();
            HealthManager.Instance.opponentHealth.ChangeHealth(10);
        }
    }
    private void CleanseDebuff()
    {
        if (cardData.isPlayer)
        {
            foreach (HeroCard heroCard in GameManager.Instance.playerCardManager.heroCards)
            {
                // Demon heroes keep their debuffs; every other hero's list is emptied.
                if(heroCard.GetCardData().trait.Contains(Cards.Trait.Demon) == false)
                    heroCard.GetCardData().cardDebuffList.Clear();
            }
        }
        else
        {
            foreach (HeroCard heroCard in GameManager.Instance.opponentCardManager.heroCards)
            {
                if (heroCard.GetCardData().trait.Contains(Cards.Trait.Demon) == false)
                    heroCard.GetCardData().cardDebuffList.Clear();
            }
        }
    }
    public override void GetTargeted(Card source)
    {
    }
    public override async Task Die()
    {
        await base.Die();
    }
}
