/*
 * Hero card whose active skill marks an opposing hero as hunted. The target is picked through the
 * skill popup: ChooseTarget validates it, stores it and sends the pick to the server, while
 * ClientRPC_ChooseTarget stores a pick received from the other client. PerformEffect, after the
 * stun check and the base activation, calls GetHunted on the stored target and sends the visual
 * result. A target must therefore be stored first.
 */
using EditorAttributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class HoaLongKhuyen : HeroCard , ITarget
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
        return true;
    }

    // Passive (Unuse)
    public override void GetTargeted(Card source)
    {

    }

    // Target aspect
    public void StartChoosingTarget()
    {
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this, true, true);
    }

    /// <summary>
    /// A rejected card shows a notification and keeps the earlier target. An accepted one replaces
    /// it and is sent as the names of this card and the target.
    /// </summary>
    public async Task ChooseTarget(Card card)
    {
        // Not on opponent
        if (!IsTargetValid(card))
        {
            NotificationText.Instance.ShowNormal(new Notification
            {
                description = "Mục tiêu phải là tướng đối phương"
            });
            return;
        }

        target.Clear();
        target.Add((HeroCard)card);

        NakamaServer.TargetChoosing playerChoice = new NakamaServer.TargetChoosing
        {
            source = this.name,
            target = target[0].name
        };
        await NakamaServer.Instance.ServerRPC_ChooseTarget(playerChoice);
    }

    /// <summary>
    /// Stores the received card without running IsTargetValid, so no visuals change.
    /// </summary>
    public void ClientRPC_ChooseTarget(Card card)
    {
        target.Clear();
        target.Add((HeroCard)card);
    }

    /// <summary>
    /// Accepts any hero whose data is not marked as the player's. Only an accepted card clears the
    /// previous target's glow and is shown in the popup.
    /// </summary>
    public bool IsTargetValid(Card card)
    {
        // Only from opponent
        if (!(card is HeroCard) || card.cardData.isPlayer) return false;

        // Cheat
        if (target.Count != 0)
            target[0].slot.cardVisual.CardSprite().HideGlow();

        // Display stat
        SkillPopupCanvas.Instance.DisplayTarget(card);

        // Return - valid
        return true;
    }

    public override async Task Die()
    {
        await base.Die();
    }

    // Effect aspect
    override public async Task PerformEffect()
    {
        // Check whether to Perform or not
        if (CanPerform() == false) return;

        // If sucessfully perform, execute this part of code
        await base.PerformEffect();
        MarkTarget();

        // Send the result to other client
        await ShowVisual_SendToServer();
    }

    /// <summary>
    /// A target that does not implement IHuntedHandler is left alone. GetHunted is called once, or
    /// as many times as the multiplier of a DuongThienDieu on this card's own side that has had its
    /// second activation; with that hero doubled, the target is hunted twice.
    /// </summary>
    private void MarkTarget()
    {
        IHuntedHandler huntedHandler = target[0] as IHuntedHandler;
        if (huntedHandler == null) return;

        int timeHunted = 1;

        if (cardData.isPlayer)
        {
            DuongThienDieu dtd = (DuongThienDieu)GameManager.Instance.playerCardManager.heroCards
            .Find(t => t.cardData.name == "DuongThienDieu");

            if (dtd != null && dtd.isTriggeredSecondTime)
            {
                timeHunted = dtd.fireHeroPowerMultiplier;
            }

            for (int i = 0; i < timeHunted; i++)
            {
                Debug.Log(string.Format("{0} get hunted", target[0].gameObject));
                huntedHandler.GetHunted();
            }
        }
        else
        {
            DuongThienDieu dtd = (DuongThienDieu)GameManager.Instance.opponentCardManager.heroCards
            .Find(t => t.cardData.name == "DuongThienDieu");

            if (dtd != null && dtd.isTriggeredSecondTime)
            {
                timeHunted = dtd.fireHeroPowerMultiplier;
            }

            for (int i = 0; i < timeHunted; i++)
            {
                Debug.Log(string.Format("{0} get hunted", target[0].gameObject));
                huntedHandler.GetHunted();
            }
        }
    }
}
