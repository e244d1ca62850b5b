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
    }

    public async Task ChooseTarget(Card card)
    {
        target.Add(card);

        PlaySceneManager.Instance.chainManager.SpawnChainEffect(this);
        await NakamaServer.Instance.ServerRPC_SpawnChainEffect(GetCardData());
    }

    public void ClientRPC_ChooseTarget(Card card)
    {
    }

    public bool IsTargetValid(Card card)
    {
        return true;
    }

    protected override bool PassCondition()
    {
        return GameManager.Instance.playerCardManager.heroCards
        .Find(t => t.slot.GetCombatState()==false);
    }

    public override async Task PerformEffect()
    {
        Debug.Log(GetCardData().name + " start perform effect animation");
        await Task.Delay(1000);
        await target[0].Die();
        Debug.Log(GetCardData().name + " perform effect");
    }
}
