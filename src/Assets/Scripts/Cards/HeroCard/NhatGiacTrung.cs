/*
 * Implements a hero that copies the effect of a dead hero. It can be played only when the player's
 * health is above 5 and at least one hero on either side is dead, and its chosen target must be a
 * dead hero card. PerformEffect borrows that hero by giving it this card's owner flag. If the dead
 * hero is itself an ITarget, its own target popup is opened. Otherwise its PerformEffect runs
 * directly and the saved owner flag is restored afterwards.
 */
using System.Threading.Tasks;
using UnityEngine;

public class NhatGiacTrung : HeroCard, ITarget
{
    public System.Collections.Generic.List<Card> target { get; set; }
    public int targetCount { get; set; }

    protected override void Start()
    {
        base.Start();
        targetCount = 1;
        target = new System.Collections.Generic.List<Card>(targetCount);
    }
    protected override bool PassCondition()
    {
        // Health of 5 or less blocks the card; 6 passes.
        if (HealthManager.Instance.GetPlayersHealth() <= 5)
            return false;
        // Find returns null when no hero matches, so two nulls mean no dead hero on either side.
        if ((CardHolderManager.Instance.playerCardManager.heroCards.Find(t => t.isDead) == null)
        && (CardHolderManager.Instance.opponentCardManager.heroCards.Find(t => t.isDead) == null))
            return false;
        return true;
    }
    protected override void ShowNotification()
    {
        Notification notification = new Notification
        {
            description = "Ngươi phải có trên 5 máu và có tướng đã tử trận"
        };
        NotificationText.Instance.ShowNormal(notification);
    }
    public override void GetTargeted(Card source)
    {

    }
    public void StartChoosingTarget()
    {
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this, true, true);
    }
    public async Task ChooseTarget(Card card)
    {
        if (!IsTargetValid(card))
            return;
        target.Clear();
        target.Add((HeroCard)card);
        // Online
        NakamaServer.TargetChoosing targetChoosingData = new NakamaServer.TargetChoosing()
        {
            source = this.name,
            target = target[0].name
        };
        await NakamaServer.Instance.ServerRPC_ChooseTarget(targetChoosingData);
    }
    public void ClientRPC_ChooseTarget(Card card)
    {
        target.Clear();
        target.Add((HeroCard)card);
    }
    public bool IsTargetValid(Card card)
    {
        // Ownership is not checked, so a dead hero from either side is accepted.
        if (card is not HeroCard hero || !hero.isDead)
        {
            Notification notification = new Notification
            {
                description = "Target must be dead hero"
            };
            NotificationText.Instance.ShowNormal(notification);
            return false;
        }
        if (target.Count != 0) // While choosing target, this card doesn't glow
            target[0].slot.cardVisual.CardSprite().HideGlow();

        SkillPopupCanvas.Instance.DisplayTarget(card);
        return true;
    }
    public override async Task PerformEffect()
    {
        if (!CanPerform())
            return;
        await base.PerformEffect();
        await CopyAbilityFromDeadHero();
        await ShowVisual_SendToServer();
    }
    private async Task CopyAbilityFromDeadHero()
    {
        HeroCard copiedCard = (HeroCard)target[0];
        // Saves the copied hero's owner flag, then sets it to this card's so the copied effect
        // acts for this card's owner; for example, a dead opponent hero's effect then works for
        // the player.
        bool isPlayer = copiedCard.cardData.isPlayer;
        copiedCard.cardData.isPlayer = cardData.isPlayer;
        // If copied card is combat hero
        if (copiedCard is ITarget)
        {
            // For a targeting hero, the popup opens on the copied card and this method waits a
            // fixed 3000 ms before animating and returning.
            SkillPopupCanvas.Instance.canChooseTarget = true;
            SkillPopupCanvas.Instance.ShowForChoosingTarget(copiedCard, true, true);
            // Faster than Nakama request
            await Task.Delay(3000);
            AnimateCardWhenStopChoosingTarget();
            return;
        }
        // If copied card is non combat hero
        else
        {
            // For a non-targeting hero, its effect runs, then a 1000 ms wait, then the original
            // owner flag is put back.
            await copiedCard.PerformEffect();
            await Task.Delay(1000);
            copiedCard.cardData.isPlayer = isPlayer;
        }
    }
}
