/*
 * Hero card that borrows another hero's active skill. The player first picks a target through the
 * skill popup. ChooseTarget validates the card, stores it and sends the choice to the server,
 * while ClientRPC_ChooseTarget stores a choice received from the other client. PerformEffect then
 * runs CopyAbility on the stored hero, so a target must already be in the list before the effect
 * is triggered.
 */
using EditorAttributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class CamLacTienNgu : HeroCard, ITarget
{
    public List<Card> target { get; set; }
    public int targetCount { get; set; }

    protected override void Start()
    {
        base.Start();

        targetCount = 1;
        target = new List<Card>(targetCount);
    }

    protected override bool PassCondition()
    {
        // Fails only when both sides hold at most one hero card; a second hero on either side lets
        // it pass.
        if (GameManager.Instance.playerCardManager.heroCards.Count <= 1 &&
           GameManager.Instance.opponentCardManager.heroCards.Count <= 1)
        {
            // Display
            NotificationText.Instance.ShowNormal(new Notification
            {
                description = "Must have non-combat hero"
            });
            return false;
        }

        return true;
    }

    // Target aspect
    public void StartChoosingTarget()
    {
        Debug.Log("cam lac tien ngu start choosing");
        SkillPopupCanvas.Instance.canChooseTarget = true;
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this, true, true);
    }

    /// <summary>
    /// A rejected card shows a notification and keeps the earlier target. An accepted one replaces
    /// it, and the choice goes out as the names of this card and the target.
    /// </summary>
    public async Task ChooseTarget(Card card)
    {
        // Not on opponent
        if (!IsTargetValid(card))
        {
            NotificationText.Instance.ShowNormal(new Notification
            {
                description = "Target must be a non-combat hero"
            });
            return;
        }

        target.Clear();
        target.Add(card);

        Debug.Log("target is " + target[0].name);

        NakamaServer.TargetChoosing playerChoice = new NakamaServer.TargetChoosing
        {
            source = this.name,
            target = target[0].name
        };
        await NakamaServer.Instance.ServerRPC_ChooseTarget(playerChoice);
    }

    /// <summary>
    /// Stores a received choice without re-checking it with IsTargetValid, so no glow or stat
    /// display changes here.
    /// </summary>
    public void ClientRPC_ChooseTarget(Card card)
    {
        target.Clear();
        target.Add(card);
    }

    /// <summary>
    /// Rejects non-heroes, the two in-combat heroes and dead cards before touching any visuals.
    /// Only an accepted card hides the previous target's glow and is shown in the popup.
    /// </summary>
    public bool IsTargetValid(Card card)
    {
        // Only heroes only
        if (!(card is HeroCard) || card == CombatManager.Instance.GetOpponentHeroCard()
            || card == CombatManager.Instance.GetPlayerHeroCard() || card.isDead) return false;

        // Cheat
        if (target.Count != 0)
            target[0].slot.cardVisual.CardSprite().HideGlow();

        // Display stat
        SkillPopupCanvas.Instance.DisplayTarget(card);

        // Return - valid
        return true;
    }

    // Effect aspect
    public async override Task PerformEffect()
    {
        // Check for Stun
        if (CanPerform() == false) return;

        // Standard procedure
        await base.PerformEffect();

        await CopyAbility();
    }

    /// <summary>
    /// Temporarily moves the copied hero to this card's side so its effect acts for this side. A
    /// targeting hero gets the target popup and a fixed 3000 ms wait instead of having its effect
    /// run here. Any other hero runs PerformEffect, and after a further second its original side is
    /// put back.
    /// </summary>
    private async Task CopyAbility()
    {
        HeroCard copiedCard = (HeroCard)target[0];
        bool isPlayer = copiedCard.cardData.isPlayer;
        copiedCard.cardData.isPlayer = cardData.isPlayer;

        if (copiedCard is ITarget)
        {
            SkillPopupCanvas.Instance.canChooseTarget = true;
            SkillPopupCanvas.Instance.ShowForChoosingTarget(copiedCard, true, true);

            // Wait until choosed
            await Task.Delay(3000);

            // Animate
            AnimateCardWhenStopChoosingTarget();
        }
        else
        {
            // Perform effect
            await copiedCard.PerformEffect();

            await Task.Delay(1000);

            copiedCard.cardData.isPlayer = isPlayer;
        }
    }

    public override void GetTargeted(Card source)
    {
    }
}
