/*
 * Implements a hero that destroys up to two chosen opponent spell cards. ChooseTarget appends each
 * valid pick and keeps the choosing panel open while fewer than two are held. PerformEffect calls
 * Die on each chosen spell that is not already dead and reports each death to the server. Picks
 * are not sent to the server and ClientRPC_ChooseTarget does nothing, so the list is filled only
 * by local choices.
 */
using System.Threading.Tasks;

public class ThaiLongNuong : HeroCard, ITarget
{
    public System.Collections.Generic.List<Card> target { get; set; }
    public int targetCount { get; set; }
    protected override void Start()
    {
        // The list is created with a capacity of two.
        targetCount = 2;
        target = new System.Collections.Generic.List<Card>(targetCount);
    }
    protected override bool PassCondition()
    {
        return true;
    }
    public void StartChoosingTarget()
    {
        UnityEngine.Debug.Log("start choosing target");
        // canChooseTarget is set before the popup is shown.
        SkillPopupCanvas.Instance.canChooseTarget = true;
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this, true, true);
    }
    public async Task ChooseTarget(Card card)
    {
        if (!IsTargetValid(card))
        {
            Notification notification = new Notification
            {
                description = "Target must be opponent spell card"
            };
            NotificationText.Instance.ShowNormal(notification);
            return;
        }
        // Picks are appended without clearing. Example: the first pick gives a count of 1, so the
        // panel stays open; the second gives 2, and the flag is not set again.
        target.Add((SpellCard)card);
        if (target.Count < 2)
            SkillPopupCanvas.Instance.canChooseTarget = true; // Keep choosing target panel
    }
    public void ClientRPC_ChooseTarget(Card card)
    {

    }
    public bool IsTargetValid(Card card)
    {
        // Accepts only Spell cards that are not the player's.
        if (card.GetCardData().cardType != Cards.TypeOfCard.Spell || card.cardData.isPlayer)
            return false;
        SkillPopupCanvas.Instance.DisplayTarget(card);
        return true;
    }
    public override async Task PerformEffect()
    {
        if (!CanPerform())
            return;
        await base.PerformEffect();
        foreach (Card spellCard in target)
        {
            // Spells already dead are skipped, so they are neither killed nor reported twice.
            if(!spellCard.isDead)
            {
                await spellCard.Die();
                await NakamaServer.Instance.ServerRPC_CardDie(spellCard.cardData);
            }
        }
    }
    public override void GetTargeted(Card source)
    {
    }
}
