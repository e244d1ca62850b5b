/*
 * Simple number card whose only job when dropped is to add its power to the dropping side and
 * animate. PassCondition decides whether the player may play it, allowing a second number card
 * only for a matching pair of 1s with a hero that has a sub skill. Pointer handling separates
 * short taps, used for discarding or picking skill targets, from longer holds that open the card
 * detail. The card has no effect, buffs or debuffs of its own.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;

public class NumberCard : Card
{
    public override Cards.CardData GetCardData()
    {
        return cardData;
    }

    void Awake()
    {
        slot = GetComponent<Slot>();
    }

    /// <summary>
    /// Because this is async void, the caller does not wait. The data is stored at once, but the
    /// name is set 500 ms later; a player card with first trait Human and power 3 becomes
    /// NumberCard_Player_Human_3.
    /// </summary>
    public async override void Initialize(Cards.CardData data)
    {
        data.cardDebuffList = new List<Debuff>();
        cardData = data;
        cardData.flipWhenPlayed = true;

        await Task.Delay(500);
        name = data.isPlayer ?
            "NumberCard_Player_" + data.trait[0] + "_" + data.power :
            "NumberCard_Enemy_" + data.trait[0] + "_" + data.power;
    }

    private async void SetCombatState()
    {
        CombatManager.Instance.playerState = CombatManager.State.Attack;
        await NakamaServer.Instance.ServerRPC_SetCombatState(true);
    }

    private void Tween()
    {
        slot.cardVisual.CardSprite().transform.DOPunchRotation(Vector3.forward * 10, 0.2f, 20, 1);
        slot.cardVisual.CardSprite().transform.DOScale(1.25f, 0.15f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// The popup always goes to a fixed screen position and is flagged as the player's.
    /// </summary>
    private async void SpawnAttackPower()
    {
        SpawnAttackPowerPopup data = new SpawnAttackPowerPopup
        {
            isPlayer = true,
            text = "+" + cardData.power.ToString(),
            position = VectorStringSerializer.SerializeVector3(new Vector3(230, 209))
        };

        PlaySceneManager.Instance.SpawnAttackPowerPopup(data);
    }

    /// <summary>
    /// On the player side, it marks the player as attacking and sends that to the server without
    /// waiting, then after 550 ms adds the power and animates. On the opponent side, it waits 1000
    /// ms, animates, then adds the power. Either way, the change lands after ExecuteWhenGetDropped
    /// has returned.
    /// </summary>
    private async void ChangePower(bool fromPlayer)
    {
        if (fromPlayer)
        {
            SetCombatState();
            await Task.Delay(550);
            CombatManager.Instance.playerPower.ChangePower(cardData.power);
            Tween();
            SpawnAttackPower();
        }
        else
        {
            await Task.Delay(1000);
            Tween();
            SpawnAttackPower();
            CombatManager.Instance.opponentPower.ChangePower(cardData.power);
        }
    }

    protected override void ShowNotification()
    {
    }

    public override async Task PerformEffect()
    {

    }

    /// <summary>
    /// Passes when the special-case flag is set or no number card has been played yet. Otherwise
    /// both the first card and this one must have power 1, each card's first trait must be among
    /// the hero's traits, and the hero must have a sub skill. A hero with trait Human and two Human
    /// 1s passes, while a 2 as either card fails.
    /// </summary>
    protected override bool PassCondition()
    {
        if (GameManager.Instance.isSpecialCase)
        {
            return true;
        }

        if (CardHolderManager.Instance.playerNumberCardHolder.HasPlayedFirstNumberCard() == false)
        {
            return true;
        }

        NumberCard firstNumberCard = CardHolderManager.Instance.playerNumberCardHolder.Cards()[0] as NumberCard;

        bool heroHasSubSkill = CombatManager.Instance.GetPlayerHeroCard().cardData.subSkill.Length > 0;

        // Type 1
        bool firstCardValue = firstNumberCard.cardData.power == 1;
        List<Cards.Trait> heroTrait = CombatManager.Instance.GetPlayerHeroCard().cardData.trait;
        bool firstCardTrait;
        if (heroTrait.Contains(firstNumberCard.cardData.trait[0]))
        {
            firstCardTrait = true;
            Debug.Log("First card played is same trait");
        }
        else
        {
            firstCardTrait = false;
            Debug.Log("First card played is not same trait");
        }

        bool secondCardValue = cardData.power == 1;
        bool secondCardTrait;
        if (heroTrait.Contains(cardData.trait[0]))
        {
            secondCardTrait = true;
            Debug.Log("This card played is same trait");
        }
        else
        {
            secondCardTrait = false;
            Debug.Log("This card played is not same trait");
        }

        if (firstCardValue && firstCardTrait && secondCardValue && secondCardTrait && heroHasSubSkill)
        {
            return true;
        }

        return false;
    }

    public override void AddDebuff(Debuff newDebuff)
    {
    }

    public override void AddBuff(Buff buff)
    {
    }

    /// <summary>
    /// Clears the special-case flag right away, before ChangePower's delays finish, so later
    /// PassCondition calls no longer get the free pass.
    /// </summary>
    public override void ExecuteWhenGetDropped(bool fromPlayer)
    {
        ChangePower(fromPlayer);
        GameManager.Instance.isSpecialCase = false;
    }

    #region Slot's Behaviour
    override public void OnPointerDown(PointerEventData eventData)
    {
        if (isDead) return;
        pointerDownTime = Time.time;
    }
    /// <summary>
    /// Uses the time since the last press: up to 0.25 s tries to select the card, and over 0.5 s
    /// but under 1 s opens the detail. A press of 0.3 s, or of 1 s and more, does nothing, and
    /// drags are ignored.
    /// </summary>
    override public void OnPointerUp(PointerEventData eventData)
    {
        if (slot.wasDragged) return;

        pointerUpTime = Time.time;
        if (pointerUpTime - pointerDownTime <= 0.25f)
        {
            if (GetSelectedAsTarget()) return;
        }

        if (pointerUpTime - pointerDownTime > 0.5f
            && pointerUpTime - pointerDownTime < 1f)
        {
            CardDetail.Instance.Show(this);
            return;
        }
    }

    /// <summary>
    /// Discarding is checked before skill targeting, so while both are active a tap only picks the
    /// card for discard.
    /// </summary>
    private bool GetSelectedAsTarget()
    {
        if (DiscardManager.Instance.isDiscarding)
        {
            DiscardManager.Instance.ChooseForDiscarding(this);
            return true;
        }

        if (SkillPopupCanvas.Instance.canChooseTarget)
        {
            SkillPopupCanvas.Instance.ChooseTarget(this);
            return true;
        }

        return false;
    }
    #endregion
}
