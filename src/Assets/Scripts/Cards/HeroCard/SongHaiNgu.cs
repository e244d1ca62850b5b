/*
 * Implements a hero whose main skill kills one living opponent hero that is not the opponent's
 * current combat hero. It can be played only when the opponent holds more than one hero card. The
 * target is picked through IsTargetValid, stored and sent to the server, or stored from the server
 * through ClientRPC_ChooseTarget. PerformEffect calls Die on it when the owner can use the main
 * skill. When only the sub skill is usable, nothing runs beyond the base effect and the visual.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class SongHaiNgu : HeroCard, ITarget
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
        // With a single opponent hero there are no other heroes to choose from, so the card is
        // blocked; 2 or more passes.
        if (GameManager.Instance.opponentCardManager.heroCards.Count <= 1)
            return false;
        return true;
    }
    protected override void ShowNotification()
    {
        Notification notification = new Notification
        {
            description = "Đối thủ không còn tướng không tham chiến"
        };
        NotificationText.Instance.ShowNormal(notification);
    }
    public void StartChoosingTarget()
    {
        Debug.Log("start choosing target");
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this, true, true);
    }
    public async Task ChooseTarget(Card card)
    {
        if (!IsTargetValid(card))
        {
            // This notification is not necessary since SkillPopupCanvas already has notification, but just to make code clearer
            Notification notification = new Notification
            {
                description = "Target must be opponent non-combat hero"
            };
            NotificationText.Instance.ShowNormal(notification);
            return;
        }
        Debug.Log("chose target");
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
        // Rejects non-hero cards, the player's own cards, the opponent's combat hero and dead
        // heroes.
        if (card is not HeroCard || card.GetCardData().isPlayer || card == (CombatManager.Instance.GetOpponentHeroCard()) || card.isDead)
            return false;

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
        // The main skill is checked first, and the else-if means the sub skill branch is reached
        // only when the main skill is unusable.
        if (cardData.isPlayer)
        {
            if (CardHolderManager.Instance.PlayerCanUseMainSkill())
                await KillNonCombatOpponentHeroCard();
            else if (CardHolderManager.Instance.PlayerCanUseSubSkill())
            {

            }
        }
        else
        {
            if (CardHolderManager.Instance.OpponentCanUseMainSkill())
                await KillNonCombatOpponentHeroCard();
            else if (CardHolderManager.Instance.OpponentCanUseSubSkill())
            {

            }
        }
        await ShowVisual_SendToServer();
    }
    private async Task KillNonCombatOpponentHeroCard()
    {
        // A target that is already dead is skipped, so Die is not called on it a second time.
        if (target[0].isDead)
        {
            Debug.Log("die");
            return;
        }
        Debug.Log("dont die");
        // Precondition: a target was chosen, because target[0] is read without a count check.
        await target[0].Die();
    }
    public override void GetTargeted(Card source)
    {
    }
    public override async Task Die()
    {
        await base.Die();
    }
}
