/*
 * A spell that revives one dead hero of the local player after a discard step. StartDiscarding
 * opens the popup and asks DiscardManager for two discards. EndDiscarding then opens target
 * choice, and StopDiscarding cancels and returns the card to hand both locally and on the server.
 * ChooseTarget checks and stores the hero and sends it to the server, ClientRPC_ChooseTarget fills
 * target on the other client, and PerformEffect revives target[0].
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class PhucSinhLien : SpellCard, ITarget, IDiscard
{

    public List<Card> target { get; set; }
    public int targetCount { get; set; }

    protected override void Start()
    {
        base.Start();

        // Exactly one target, and the list is sized to match.
        targetCount = 1;
        target = new List<Card>(targetCount);
    }

    protected override bool PassCondition()
    {
        // Find returns null when no player hero is dead, which fails the condition.
        if (CardHolderManager.Instance.playerCardManager.heroCards
        .Find(t => t.isDead == true) == null)
        {
            return false;
        }

        return true;
    }

    protected override void ShowNotification()
    {
        NotificationText.Instance.ShowNormal(new Notification()
        {
            description = "Chưa có tướng đồng minh đã tử trận"
        });
    }

    public void StartChoosingTarget()
    {
    }

    public async Task ChooseTarget(Card card)
    {
        if (!IsTargetValid(card))
        {
            NotificationText.Instance.ShowNormal(new Notification()
            {
                description = "Must be a slain allied hero"
            });
            return;
        }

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
        // Accepts only dead heroes that the player owns.
        if (!(card is HeroCard) ||
            !card.cardData.isPlayer ||
            !card.isDead)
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
        target[0].Revive();

        // Only the owner's client passes the turn after the revive.
        if(cardData.isPlayer)
        {
            TurnManager.Instance.PassTurnAutomatically();
        }
    }

    public async void StartDiscarding()
    {
        // Waits one second before showing the popup and starting a discard of two cards.
        await Task.Delay(1000);
        SkillPopupCanvas.Instance.ShowNormal(this, false, true);
        DiscardManager.Instance.StartDiscarding(2, this);
        CardHolderManager.Instance.HideCardGlow();
    }

    public async void StopDiscarding()
    {
        DiscardManager.Instance.StopDiscarding();
        // Returns the card to hand locally before asking the server to do the same.
        slot.ResetToHand();
        await NakamaServer.Instance.ServerRPC_ResetToHand(cardData);
        CardHolderManager.Instance.ShowCardGlow();
    }

    public void EndDiscarding()
    {
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this, true, false);
    }
}
