/*
 * A targeted spell that waits one second and then kills the chosen card. Only the owner's client
 * opens target choice. ChooseTarget stores the card and sends it to the server, and
 * ClientRPC_ChooseTarget fills it on the other client. PerformEffect uses target[0], and
 * IsTargetValid accepts any card.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class TrieuLucTinh : SpellCard, ITarget
{
    public List<Card> target { get; set; }
    public int targetCount { get; set; }

    protected override void Start()
    {
        base.Start();
        target = new List<Card>(1);
    }
    public void StartChoosingTarget()
    {
        if (!cardData.isPlayer)
            return;
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this, true, true);
    }

    public async Task ChooseTarget(Card card)
    {
        target.Clear();
        target.Add(card);

        NakamaServer.TargetChoosing choosedTarget = new NakamaServer.TargetChoosing
        {
            source = name,
            target = target[0].name,
        };

        await NakamaServer.Instance.ServerRPC_ChooseTarget(choosedTarget);
    }

    public void ClientRPC_ChooseTarget(Card card)
    {
        target.Clear();
        target.Add(card);
    }

    public bool IsTargetValid(Card card)
    {
        return true;
    }

    protected override bool PassCondition()
    {
        // Passes when some player hero is not in combat; the Unity object returned by Find
        // converts to false when it is null.
        return GameManager.Instance.playerCardManager.heroCards
        .Find(t => t.slot.GetCombatState()==false);
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform())
        {
            return;
        }

        await base.PerformEffect();

        Debug.Log(GetCardData().name + " start perform effect animation");
        await Task.Delay(1000);
        await target[0].Die();
        Debug.Log(GetCardData().name + " perform effect");
    }
}
