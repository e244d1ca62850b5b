/*
 * Base behaviour for a hero card on the board: Initialize subscribes to phase changes, forces
 * health to 2 and, after a one-second delay, registers the card with its side's card manager.
 * OnPointerUp routes taps to a pre-combat handler and a spell-phase handler. The pre-combat
 * handler toggles the hero as the combat pick, and the spell-phase handler starts skill use or
 * feeds target selection; a medium hold opens the card detail view. Attack first turns hunt marks
 * into damage, then plays a lunge by tweening the parent RectTransform. Reset tweens the parent
 * back to the position saved in Awake and clears both combat heroes.
 */
using DG.Tweening;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class HeroCard : Card, IHuntedHandler
{
    /// <summary>
    /// Number of hunt marks; GetHunted adds one per call, and Attack takes one health per mark
    /// before animating.
    /// </summary>
    public int huntMarkCount { get; set; }

    /// <summary>
    /// Anchored position of the parent, captured in Awake; every attack tween moves the parent, and
    /// CardPlayReseter returns it here.
    /// </summary>
    private Vector2 originalPos;
    private RectTransform parent;

    /// <summary>
    /// Pause between the fast strike tween and the bounce-back tween in AttackAnimation.
    /// </summary>
    private readonly float waitTime = 0.075f;
    /// <summary>
    /// Follow speed set on the card visual just before the strike; Reset sets it back to 15.
    /// </summary>
    private readonly int cardFollowSpeed = 35;
    private readonly float bounceBackTime = 1f;
    private readonly Ease bounceBackEase = Ease.OutExpo;

    private void Awake()
    {
        slot = GetComponent<Slot>();
        parent = transform.parent.GetComponent<RectTransform>();
        // This must be read before any attack tween runs, since it is the rest position that Reset
        // returns to.
        originalPos = parent.anchoredPosition;
    }
    public override Cards.CardData GetCardData()
    {
        return cardData;
    }
    public override async void Initialize(Cards.CardData data)
    {
        TurnManager.Instance.OnPhaseChanged += ReduceBuffOrDebuff;
        TurnManager.Instance.OnPhaseChanged += ResetSkillState;

        // The debuff list is replaced by an empty one, and health is set to 2 whatever the
        // incoming data says.
        data.cardDebuffList = new System.Collections.Generic.List<Debuff>();
        cardData = data;
        cardData.health = 2;
        cardData.showCancelButton = true;
        cardData.showConfirmButton = true;

        // The subscriptions and cardData are set before this one-second wait, so phase events can
        // reach the card before it joins a hero list or its slot is initialized. Non-hero data
        // stops here.
        await Task.Delay(1000);

        if (data.cardType != Cards.TypeOfCard.Hero)
        {
            return;
        }
        if (data.isPlayer)
        {
            GameManager.Instance.playerCardManager.heroCards.Add(this);
        }
        else
        {
            GameManager.Instance.opponentCardManager.heroCards.Add(this);
        }
        // Same naming scheme that CardDataConverter.CardName produces for hero data.
        name = data.isPlayer ? $"HeroCard_Player_{data.name}" : $"HeroCard_Enemy_{data.name}";

        slot.Initialize();
    }
    public override void AddDebuff(Debuff newDebuff)
    {
    }
    public override void AddBuff(Buff buff)
    {
        buffs.Add(buff);
        Debug.Log("add buff", this.gameObject);
    }
    public override void ExecuteWhenGetDropped(bool fromPlayer)
    {
    }
    protected override void ShowNotification()
    {
    }

    public async void Attack()
    {
        CardSprite cardSprite = slot.cardVisual.CardSprite();
        CardVisual cardVisual = slot.cardVisual;

        // Each mark costs one health through a negative argument to TakeDamage. For example,
        // health 2 with 2 marks gives TakeDamage(-2), health drops to 0 and Die is awaited; the
        // animation is then skipped if the card is dead.
        if (huntMarkCount > 0)
        {
            await TakeDamage(-huntMarkCount);
            if (isDead)
            {
                return;
            }
        }
        if (isDead)
        {
            return;
        }
        StartCoroutine(AttackAnimation(cardSprite, cardVisual));
    }
    private IEnumerator AttackAnimation(CardSprite cardSprite, CardVisual cardVisual)
    {
        // Player-side timeline: after the 0.25 s and 0.2 s waits, the parent slides to (0, -230)
        // in 0.5 s and pulls back 50 more to -280 in 0.25 s. It then snaps to y = 30 in 0.005 s,
        // holds 0.075 s and eases to y = -150 over 1 s. The opponent branch mirrors every y value.
        yield return new WaitForSeconds(0.25f);

        cardSprite.ChangeScale(1.25f, 0.6f, true, Ease.OutExpo);
        cardSprite.OverrideSorting(true);

        cardVisual.SetAsLastSibling();

        // The parent's own Image is hidden while the parent moves.
        this.parent.GetComponent<Image>().enabled = false;

        yield return new WaitForSeconds(0.2f);
        if (cardData.isPlayer)
        {
            this.parent.DOAnchorPos(new Vector2(0f, -230f), 0.5f).SetEase(Ease.OutExpo);
            yield return new WaitForSeconds(0.5f);

            this.parent.DOAnchorPosY(-50f, 0.25f).SetRelative();
            yield return new WaitForSeconds(0.25f);

            cardVisual.ChangeFollowSpeed(cardFollowSpeed);
            this.parent.DOAnchorPosY(30, 0.005f).SetEase(Ease.InExpo);

            yield return new WaitForSeconds(waitTime);

            this.parent.DOAnchorPosY(-150f, bounceBackTime).SetEase(bounceBackEase);
        }
        else
        {
            this.parent.DOAnchorPos(new Vector2(0f, 230f), 0.5f).SetEase(Ease.OutExpo);
            yield return new WaitForSeconds(0.5f);

            this.parent.DOAnchorPosY(50f, 0.25f).SetRelative();
            yield return new WaitForSeconds(0.25f);

            slot.cardVisual.ChangeFollowSpeed(cardFollowSpeed);
            this.parent.DOAnchorPosY(-30, 0.005f).SetEase(Ease.InExpo);

            yield return new WaitForSeconds(waitTime);

            this.parent.DOAnchorPosY(150f, bounceBackTime).SetEase(bounceBackEase);
        }
    }
    public void Reset()
    {
        // Undoes AttackAnimation's visual changes: follow speed back to 15, scale back to 1 and
        // the sorting override off, then the parent returns to originalPos.
        slot.cardVisual.ChangeFollowSpeed(15);

        slot.cardVisual.CardSprite().ChangeScale(1f, 0.5f, true, Ease.OutExpo);
        slot.cardVisual.CardSprite().OverrideSorting(false);

        StartCoroutine(CardPlayReseter());
    }
    private IEnumerator CardPlayReseter()
    {
        this.parent.DOAnchorPos(originalPos, 0.55f).SetEase(Ease.OutExpo);
        // Waits 0.3 s past the 0.55 s tween before both combat hero slots are cleared in
        // CombatManager.
        yield return new WaitForSeconds(0.85f);

        CombatManager.Instance.SetPlayerHeroCard(null);
        CombatManager.Instance.SetOpponentHeroCard(null);
    }

    /// <summary>
    /// Guard order matters: target selection is checked before ownership, so opponent heroes can be
    /// picked as skill targets. Starting a skill needs the player's own combat hero in the
    /// SpellCard phase, no skill in progress or finished, an available main or sub skill, no
    /// blocking debuff and a passing condition.
    /// </summary>
    private void HandleEventsInSpellPhase()
    {
        if (!TurnManager.Instance.IsMyTurn())
        {
            return;
        }
        if (SkillPopupCanvas.Instance.canChooseTarget)
        {
            SkillPopupCanvas.Instance.ChooseTarget(this);
            return;
        }
        if (!cardData.isPlayer)
        {//nothing to check here
            return;
        }

        if (CombatManager.Instance.GetPlayerHeroCard() != this)
        {
            return;
        }
        if (TurnManager.Instance.currentPhase != Phase.SpellCard)
        {
            return;
        }

        if (isUsingSkill || doneUsingSkill)
        {
            return;
        }

        if (CardHolderManager.Instance.PlayerCanUseMainSkill() || CardHolderManager.Instance.PlayerCanUseSubSkill())
        {
            if (!FreeFromDebuff())
            {
                return;
            }

            if (!PassCondition())
            {
                ShowNotification();
                return;
            }
            AnimateCardWhenStartChoosingTarget();
            isUsingSkill = true;
            // Heroes implementing ITarget run their own target choice; others open the normal
            // popup with the confirm and cancel flags that Initialize set to true.
            if (this is ITarget targetHero)
            {
                targetHero.StartChoosingTarget();
            }
            else
            {
                SkillPopupCanvas.Instance.ShowNormal(this, cardData.showConfirmButton, cardData.showCancelButton);
            }
        }
    }
    private void HandleEventsInPreCombatPhase()
    {
        if (isDead)
        {
            return;
        }
        if (!TurnManager.Instance.IsMyTurn())
        {
            return;
        }
        if (!cardData.isPlayer)
        {
            return;
        }

        if (TurnManager.Instance.currentPhase != Phase.PreCombat)
        {
            return;
        }

        if (!FreeFromDebuff())
        {
            return;
        }

        // Each tap toggles selection. The PreCombat requirement is completed while the slot is in
        // combat state and undone otherwise, so deselecting withdraws the completion.
        slot.Select_Or_Deselect_HeroCard();
        TurnManager.Instance.PassOpponentSelectedHeroCardData(cardData);

        if (slot.GetCombatState())
        {
            TurnManager.Instance.phaseTransitionController.CompletePhaseRequirements(Phase.PreCombat, "Choose 1 alive hero for combat");
            return;
        }
        TurnManager.Instance.phaseTransitionController.UndoCompletePhaseRequirements();
    }
    public virtual async Task TakeDamage(int damage)
    {
        // Health grows by the argument, so damage must be passed as a negative number; the sprite
        // is updated before Die is awaited at 0 or below.
        cardData.health += damage;

        slot.cardVisual.CardSprite().Hero_OnTakeDamage(cardData.health);

        if (cardData.health <= 0)
        {
            await Die();
        }
    }
    public override async Task PerformEffect()
    {
        // Using a skill costs the owning side 2 power.
        Debug.Log("minus 2 when using skill");
        if (cardData.isPlayer)
        {
            CombatManager.Instance.playerPower.ChangePower(-2);
        }
        else
        {
            CombatManager.Instance.opponentPower.ChangePower(-2);
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        pointerDownTime = Time.time;
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        pointerUpTime = Time.time;

        // A press of at most 0.25 s is a tap and runs both handlers, each of which checks its own
        // phase. A hold strictly between 0.5 and 1 s opens CardDetail, and other durations do
        // nothing.
        if (pointerUpTime - pointerDownTime <= 0.25f)
        {
            HandleEventsInPreCombatPhase();
            HandleEventsInSpellPhase();
        }
        else if (pointerUpTime - pointerDownTime > 0.5f && pointerUpTime - pointerDownTime < 1f)
        {
            CardDetail.Instance.Show(this);
        }
    }
    public abstract void GetTargeted(Card source);

    public void GetHunted()
    {
        huntMarkCount++;
    }
}
