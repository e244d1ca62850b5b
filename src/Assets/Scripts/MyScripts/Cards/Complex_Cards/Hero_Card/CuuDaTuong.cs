/*
 * Hero card whose active skill adds power to its own side for every hero, on either side, that has
 * the Human trait. After the stun check and the base activation, it counts those heroes, applies
 * the total and sends the visual result to the other client. The inspector button runs
 * PerformEffect for testing.
 */
using EditorAttributes;
using System.Threading.Tasks;
using UnityEngine;

public class CuuDaTuong : HeroCard
{
    [ButtonField("PerformEffect", "", 18)]
    [SerializeField] private Void perform;

    protected override bool PassCondition()
    {
        return true;
    }

    public async override Task PerformEffect()
    {
        // Check whether to Perform or not
        if (CanPerform() == false) return;

        // If sucessfully perform, execute this part of code
        await base.PerformEffect();
        await GainPowerBasedOnSameTraitHeroCards();

        // Send the result to other client
        await ShowVisual_SendToServer();
    }

    /// <summary>
    /// Waits 2 s, then 250 ms for each Human hero found, so two player Humans and one opponent
    /// Human add 3 power after 2.75 s. The count always goes to this card's own side; the opponent
    /// value of 0 is not applied.
    /// </summary>
    private async Task GainPowerBasedOnSameTraitHeroCards()
    {
        await Task.Delay(2000);

        int sameTraitHeroCards = 0;

        foreach (HeroCard heroCard in GameManager.Instance.playerCardManager.heroCards)
        {
            if (heroCard.GetCardData().trait.Contains(Cards.Trait.Human))
            {
                await Task.Delay(250);
                sameTraitHeroCards += 1;
            }
        }

        foreach (HeroCard heroCard in GameManager.Instance.opponentCardManager.heroCards)
        {
            if (heroCard.GetCardData().trait.Contains(Cards.Trait.Human))
            {
                await Task.Delay(250);
                sameTraitHeroCards += 1;
            }
        }

        ChangedPowerValue changedPowerValue = new ChangedPowerValue
        {
            changedPlayerPowerValue = sameTraitHeroCards,
            changedOpponentPowerValue = 0
        };

        if (cardData.isPlayer)
        { 
            CombatManager.Instance.playerPower.ChangePower(changedPowerValue.changedPlayerPowerValue); 
        }
        else
        {
            CombatManager.Instance.opponentPower.ChangePower(changedPowerValue.changedPlayerPowerValue); 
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
