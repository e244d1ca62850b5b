/*
 * Abstract hero card whose effect only writes a debug log and which ignores being targeted.
 */
using Nakama;
using System.Threading.Tasks;
using UnityEngine;

public abstract class ThachLinhThao : HeroCard
{
    public override async Task PerformEffect()
    {
        Debug.Log("s");
    }

    public override void GetTargeted(Card source)
    {
    }
}
