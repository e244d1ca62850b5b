/*
 * A spell usable when the local player has at least two Human-trait heroes. It lowers the
 * opponent's attack power by the number of Human heroes on both sides. Only the owner's copy acts,
 * and only while the player's combat state is Defense; it then sends the change to the server.
 */
using System.Threading.Tasks;
using UnityEngine;

public class KhienTruongSon : SpellCard
{
    protected override bool PassCondition()
    {
        int counter = 0;
        // This is the same count HumanAlliedCards makes.
        foreach(HeroCard card in CardHolderManager.Instance.playerCardManager.heroCards)
        {
            if(card.cardData.trait.Contains(Cards.Trait.Human))
            {
                counter++;
            }
        }

        if(counter < 2)
        {
            return false;
        }

        return true;
    }

    public override async Task PerformEffect()
    {
        await base.PerformEffect();
        DecreaseAttackPower();
    }

    private async void DecreaseAttackPower()
    {
        // Copies the card owner does not hold, and any combat state other than Defense, leave
        // power unchanged.
        if (!cardData.isPlayer || CombatManager.Instance.playerState != CombatManager.State.Defense)
        {
            return;
        }

        // With 2 allied and 1 opposing Human hero, amount is 3, so opponent power drops by 3 and
        // -3 is sent as the opponent change.
        int amount = HumanAlliedCards() + HumanOpponentCards();
        CombatManager.Instance.opponentPower.ChangePower(-amount);

        ChangedPowerValue changedPower = new ChangedPowerValue
        {
            changedPlayerPowerValue = 0,
            changedOpponentPowerValue = -amount
        };

        await NakamaServer.Instance.ServerRPC_ChangeAttackNumber(changedPower);
        
    }

    private int HumanAlliedCards()
    {
        int res = 0;
        foreach (HeroCard card in CardHolderManager.Instance.playerCardManager.heroCards)
        {
            if (card.cardData.trait.Contains(Cards.Trait.Human))
            {
                res++;
            }
        }

        return res;
    }

    private int HumanOpponentCards()
    {
        int res = 0;
        foreach (HeroCard card in CardHolderManager.Instance.opponentCardManager.heroCards)
        {
            if (card.cardData.trait.Contains(Cards.Trait.Human))
            {
                res++;
            }
        }

        return res;
    }
}
