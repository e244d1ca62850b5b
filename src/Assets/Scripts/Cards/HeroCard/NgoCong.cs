/*
 * Implements a hero whose effect picks one other allied hero, damages it and raises its owner's
 * combat power. The card can be played only when the player holds more than one hero card.
 * StartChoosingTarget opens the target popup, and ChooseTarget checks the pick through
 * IsTargetValid, stores it and sends it to the server. ClientRPC_ChooseTarget stores a pick that
 * arrives from the server. PerformEffect reads target[0], damages that hero, adds 8 power if the
 * target has the Demon trait and 4 otherwise, then spawns a popup locally and through the server.
 */
using Nakama.TinyJson;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class NgoCong : HeroCard, ITarget
{
    public List<Card> target { get; set; }
    public int targetCount { get; set; }
    protected override void Start()
    {
        base.Start();
        // The list holds at most one card, because both ChooseTarget and ClientRPC_ChooseTarget
        // clear it before adding.
        targetCount = 1;
        target = new List<Card>(targetCount);
    }
    protected override bool PassCondition()
    {
        // A count of 1 means this card is the only hero, so there is no ally to drain; 2 or more
        // passes.
        if (GameManager.Instance.playerCardManager.heroCards.Count <= 1)
            return false;
        return true;
    }
    protected override void ShowNotification()
    {
        Notification notification = new Notification
        {
            description = "Cần có tướng đồng minh không tham chiến để hút sinh lực"
        };
        NotificationText.Instance.ShowNormal(notification);
    }
    public void StartChoosingTarget()
    {
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this, true, true);
    }

    public async Task ChooseTarget(Card card)
    {
        if (!IsTargetValid(card))
        {
            Notification notification = new Notification
            {
                description = "Mục tiêu phải là tướng đồng minh"
            };
            NotificationText.Instance.ShowNormal(notification);
            return;
        }
        // Clearing first makes a new pick replace the earlier one, so the single target stays at
        // index 0 where PerformEffect reads it.
        target.Clear();
        target.Add((HeroCard)card);
        // Source and target are identified to the server by card name.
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
        // Rejects non-hero cards, this card itself and cards whose data is not the player's. A
        // valid pick also removes the glow from the previously held target and displays the new
        // one, so this check changes the popup as well as answering.
        if(card is HeroCard == false || card == this || !card.GetCardData().isPlayer)
            return false;
        if (target.Count != 0) // While choosing target, this card doesn't glow
            target[0].slot.cardVisual.CardSprite().HideGlow();

        SkillPopupCanvas.Instance.DisplayTarget(card);
        return true;
    }
    public override void GetTargeted(Card source)
    {
    }
    public override async Task Die()
    {
        await base.Die();
    }
    public override async Task PerformEffect()
    {
        if (!CanPerform())
            return;
        await base.PerformEffect();
        await DealDamageToOneAlliedHero();
        await ShowVisual_SendToServer();
    }
    private async Task DealDamageToOneAlliedHero()
    {
        // Precondition: a target was chosen before PerformEffect runs, because target[0] is read
        // without a count check.
        HeroCard card = (HeroCard)target[0];
        // Hero is in revived state
        if (card is KhuongLangThan khuongLangThan && khuongLangThan.virtualHealth >= 1)
        {
            khuongLangThan.TakeDamageOnVirtualHealth();
            return;
        }
        // Ally Hero is already dead
        if (card.isDead)
            return;
        await card.TakeDamage(-1);
        await IncreaseAttackPower();
        ShowVisual();
    }
    private async Task IncreaseAttackPower()
    {
        // Example: a Demon target gives changedPlayerPowerValue 8, so the owner's power changes by
        // 8; any other target gives 4.
        ChangedPowerValue powerValue = IncreasePower();

        if (cardData.isPlayer)
            CombatManager.Instance.playerPower.ChangePower(powerValue.changedPlayerPowerValue);
        else
            CombatManager.Instance.opponentPower.ChangePower(powerValue.changedPlayerPowerValue);
        // Waits 500 ms after the power change before the caller moves on to the popup.
        await Task.Delay(500);
    }
    private async void ShowVisual()
    {
        // The text calls IncreasePower again, so the shown "+8" or "+4" matches the amount that
        // was applied.
        SpawnAttackPowerPopup visualData = new SpawnAttackPowerPopup
        {
            isPlayer = true,
            text = $"+{IncreasePower().changedPlayerPowerValue}",
            position = VectorStringSerializer.SerializeVector3(target[0].slot.parent.anchoredPosition)
        };
        PlaySceneManager.Instance.SpawnAttackPowerPopup(visualData);
        await NakamaServer.Instance.ServerRPC_SpawnAttackPopup(visualData);
    }
    private ChangedPowerValue IncreasePower()
    {
        ChangedPowerValue powerValue;
        if (target[0].GetCardData().trait.Contains(Cards.Trait.Demon))
            powerValue = new ChangedPowerValue
            {
                changedPlayerPowerValue = 8,
                changedOpponentPowerValue = 0
            };
        else
            powerValue = new ChangedPowerValue
            {
                changedPlayerPowerValue = 4,
                changedOpponentPowerValue = 0
            };
        return powerValue;
    }

}
