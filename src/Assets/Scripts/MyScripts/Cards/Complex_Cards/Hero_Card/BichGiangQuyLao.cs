/*
 * Hero card whose activation condition always passes and whose effect, targeting and death add
 * nothing beyond the base card.
 */
using Nakama;
using System.Threading.Tasks;
using UnityEngine;

public class BichGiangQuyLao : HeroCard
{
    protected override bool PassCondition()
    {
        return true;
    }

    public async override Task PerformEffect()
    {

    }

    public override void GetTargeted(Card source)
    {

    }

    public override async Task Die()
    {
        await base.Die();
    }
}
