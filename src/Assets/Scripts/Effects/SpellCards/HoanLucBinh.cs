/*
 * A targeted spell that sacrifices one of the local player's heroes and then swaps the two sides'
 * attack power. ChooseTarget checks the chosen hero with IsTargetValid, stores it in target and
 * sends it to the server. The other client fills target through ClientRPC_ChooseTarget.
 * PerformEffect reads target[0], so a target must be set before it runs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class HoanLucBinh : SpellCard, ITarget
{
    public List<Card> target { get; set; }
    public int targetCount { get; set; }

    protected override void Start()
    {
        base.Start();
        // Capacity is 1, and targetCount keeps its default of 0.
        target = new List<Card>(1);
    }

    protected override bool PassCondition()
    {
        // Find returns null when every hero is in combat, and the negated Unity object test turns
        // that into a failed condition.
        if (!GameManager.Instance.playerCardManager.heroCards
        .Find(t => t.slot.GetCombatState() == false))
        {
            return false;
        }

        return true;
    }

    protected override void ShowNotification()
    {
        NotificationText.Instance.ShowNormal(new Notification()
        {
            description = "Ngươi phải còn tướng đồng minh không tham chiến"
        });
    }

    public void StartChoosingTarget()
    {
        Debug.Log("Start choosing target");
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this, true, true);
    }

    public async Task ChooseTarget(Card card)
    {
        if (!IsTargetValid(card))
        {
            NotificationText.Instance.ShowNormal(new Notification()
            {
                description = "Mục tiêu phải là tướng đồng minh không tham chiến"
            });
            return;
        }

        // Clearing first keeps exactly one target, so a new choice replaces the old one.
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
        // Rejects non-heroes, this card, heroes the player does not own and the player's current
        // combat hero.
        if (!(card is HeroCard) || 
            card == this || 
            !card.GetCardData().isPlayer ||
            card == CombatManager.Instance.GetPlayerHeroCard())
        {
            return false;
        }

        // Update Skill Description
        SkillPopupCanvas.Instance.DisplayTarget(card);
        return true;
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform())
        {
            return;
        }

        await base.PerformEffect();

        // If the target is already dead, the effect stops, so neither the sacrifice nor the swap
        // happens.
        if (target[0].isDead)
        {
            return;
        }

        // SacrificeAlliedHero is async void, so the swap runs without waiting for Die to finish.
        SacrificeAlliedHero();
        SwapAttackPower();
    }

    private async void SacrificeAlliedHero()
    {
        await target[0].Die();
    }

    private void SwapAttackPower()
    {
        int playerAttackPower = CombatManager.Instance.playerPower.Power();
        int opponentAttackPower = CombatManager.Instance.opponentPower.Power();

        // Adding each side's difference swaps the values. With player 8 and opponent 3, the
        // changes are -5 and +5, ending at 3 and 8.
        int playerChangedNumber = opponentAttackPower - playerAttackPower;
        int opponentChangedNumber = playerAttackPower - opponentAttackPower;

        CombatManager.Instance.playerPower.ChangePower(playerChangedNumber);
        CombatManager.Instance.opponentPower.ChangePower(opponentChangedNumber);
    }
}
