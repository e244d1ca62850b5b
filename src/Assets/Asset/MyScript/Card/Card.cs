/*
 * Serves as the abstract base for every card in play, holding its data, slot, buffs, debuffs and
 * death and skill flags. In Start it subscribes to turn, card-play and glow events, so the hand
 * highlight is recomputed whenever a turn begins or a card is played. Subclasses supply the data,
 * play conditions, notifications and buff or debuff handling that CardIsPlayable and the glow
 * logic call. ResetSkillState and ReduceBuffOrDebuff act only in the PreCombat phase. Die flips
 * the sprite and then either checks for a full hero wipe or sends the card to the graveyard.
 */
using System;
using DG.Tweening;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using Cards;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class Card : MonoBehaviour, IDebuff, IPointerUpHandler, IPointerDownHandler
{
    /// <summary>
    /// Buff.DecrementRoundsRemaining removes expired entries from this list directly.
    /// </summary>
    public List<Buff> buffs = new List<Buff>();
    public List<Debuff> debuffs = new List<Debuff>();
    public CardData cardData;
    public Slot slot;
    public bool isDead;
    public bool isUsingSkill;
    public bool doneUsingSkill;

    //var
    protected float pointerDownTime;
    protected float pointerUpTime;

    //===ABSTRACT METHOD===
    public abstract CardData GetCardData();
    protected abstract bool PassCondition();
    protected abstract void ShowNotification();
    public abstract void AddDebuff(Debuff newDebuff);
    public abstract void AddBuff(Buff buff);
    public abstract void ExecuteWhenGetDropped(bool fromPlayer);


    protected virtual void Start()
    {
        TurnManager.Instance.OnGetTurn += ShowGlowIfPossible;
        TurnManager.Instance.OnPassTurn += HideGlow;
        GameManager.Instance.playerCardManager.OnPlayCard += ShowGlowIfPossible;
        CardHolderManager.Instance.OnShowCardGlow += ShowGlow;
        CardHolderManager.Instance.OnHideCardGlow += HideGlow;

        // Each card starts play with an empty buff list, replacing anything serialized or added
        // before Start.
        buffs = new List<Buff>();
    }

    protected void ResetSkillState(Phase phase)
    {
        if (phase != Phase.PreCombat){ return; }
        doneUsingSkill = false;
    }

    protected void ReduceBuffOrDebuff(Phase phase)
    {
        if (phase != Phase.PreCombat) { return; }
        foreach (var debuff in cardData.cardDebuffList)
        {
            debuff.DecrementRoundsRemaining();
        }
        // Iterates a snapshot because an expiring buff removes itself from buffs; removing from
        // the live list during foreach would throw InvalidOperationException.
        foreach (var buff in buffs.ToArray())
        {
            buff.DecrementRoundsRemaining();
        }


    }

    //===SHOW GLOW===

    async void ShowGlowIfPossible(object sender, EventArgs e)
    {
        await Task.Delay(1500); //wait for change turn animation to be done
        // All checks run after the delay, so they see the turn, hand and death state as it is
        // then, not when the event fired.
        if (!TurnManager.Instance.IsMyTurn()) { return; }
        if (!cardData.isPlayer) { return; }
        if (isDead) { return; }
        if (!slot.cardVisual.inHand) { return; }
        // Glow is cleared first so a card that fails its phase check stays unlit; only a card
        // matching the current phase's card type can relight.
        slot.cardVisual.CardSprite().HideGlow();
        switch (TurnManager.Instance.currentPhase)
        {
            case Phase.NumberCard:
                var numberCard = this as NumberCard;
                if (numberCard != null)
                {
                    
                    if (!numberCard.PassCondition()) {
                        return;
                    }
                    slot.cardVisual.CardSprite().ShowGlow();
                }
                break;
            case Phase.SpellCard:
                var spellCard = this as SpellCard;
                if (spellCard != null)
                {
                    // FreeFromDebuff can show a notification, so this glow check may also show a
                    // debuff message.
                    if (spellCard.PassCondition() && FreeFromDebuff())
                    {
                        slot.cardVisual.CardSprite().ShowGlow();

                    }
                }
                break;
        }
    }

    void HideGlow(object sender, EventArgs e)
    {
        if (!slot.cardVisual.inHand) { return; }
        slot.cardVisual.CardSprite().HideGlow();
    }
    void ShowGlow(object sender, EventArgs e)
    {
        if (!slot.cardVisual.inHand) { return; }
        slot.cardVisual.CardSprite().ShowGlow();
    }

    //===Assign Variables===


    public virtual void Initialize(CardData data)
    {
    }

    /// <summary>
    /// Returns false for a dead card or at the first unfinished debuff, after showing its name and
    /// remaining rounds; an empty debuff list gives true.
    /// </summary>
    public bool FreeFromDebuff()
    {
        if (isDead) { return false; }
        foreach (Debuff debuff in GetCardData().cardDebuffList)
        {
            if (!debuff.HasCompleted())
            {
                NotificationText.Instance.ShowNormal(new Notification() { description = "This card got " + debuff.conditionName + " for " + debuff.roundsRemaining.ToString() + " rounds" });


                return false;
            }
        }
        return true;
    }

    //===Effects
    public virtual async Task PerformEffect()
    {
        // The flag is set before the two 500 ms delays, so it reads true immediately and the task
        // completes about 1000 ms later.
        doneUsingSkill = true;
        await Task.Delay(500);

        await Task.Delay(500);
    }

    public async Task ShowVisual_SendToServer()
    {
        ShowVisual_Client();
    }

    protected void ShowVisual_Client()
    {
        slot.cardVisual.CardSprite().transform.DOLocalRotate(Vector3.forward * 360, 0.5f, RotateMode.FastBeyond360);
    }

    public void Revive()
    {
        isDead = false;
        // A revived card comes back with exactly 1 health, whatever it had before.
        cardData.health = 1;
        slot.cardVisual.CardSprite().Flip();
    }

    //===Check Card Condition To Perform===

    protected bool CanPerform()
    {
        if (isDead) { return false; }
        return true;
    }

    //===TakeDamage

    public virtual async Task GetTargeted()
    {
        await Task.Delay(100);
    }




    //===Die====

    public virtual async Task Die()
    {
        // isDead is set first so CanPerform, FreeFromDebuff and the glow handlers reject this card
        // from here on.
        isDead = true;
        slot.cardVisual.CardSprite().Flip();
        Debug.Log(GetCardData().name + " died", this.gameObject);

        DestroyChainEffectIfPossible();
        // Heroes stay on the board and trigger the all-heroes-dead check; any other card is shrunk
        // back, has its visual state changed and goes to the graveyard.
        if (this is HeroCard)
        {
            slot.cardVisual.CardSprite().Hero_OnTakeDamage(0);
            GameManager.Instance.playerCardManager.CheckIfAllHeroDied();
        }
        else
        {
            slot.cardVisual.transform.DOScale(1f, 0.15f);
            slot.cardVisual.ChangeState(false);
            GraveyardManager.Instance.SendToGraveyard(this);
        }
    }

    void DestroyChainEffectIfPossible()
    {
        if (ChainManager.Instance.cardEffectsList.Contains(this))
        {
            ChainManager.Instance.DestroyEffect(this);
        }
    }


    public bool CardIsPlayable()
    {
        if (!TurnManager.Instance.IsMyTurn()) { return false; }
        // Card itself implements IDebuff, so this test holds for every card and the debuff check
        // always runs.
        if (this is IDebuff && !FreeFromDebuff()) { return false; }

        // Spells first need the player's canPlaySpell flag; then Burst, Counter and Continuous
        // spells must pass PassCondition, showing a notification if not. Any other spell type
        // skips the condition.
        var spellCard = this as SpellCard;
        if (spellCard != null)
        {
            if (!HealthManager.Instance.playerHealth.canPlaySpell)
            {
                return false;
            }
            else
            {
                switch (spellCard.cardData.spellType)
                {
                    case SpellType.Burst:
                        if (!PassCondition())
                        {
                            ShowNotification();
                            return false;
                        }
                        break;
                    case SpellType.Counter:
                        if (!PassCondition())
                        {
                            ShowNotification();
                            return false;
                        }
                        break;
                    case SpellType.Continuous:
                        if (!PassCondition())
                        {
                            ShowNotification();
                            return false;
                        }
                        break;
                }
            }
        }

        var numberCard = this as NumberCard;
        if (numberCard != null)
        {
            // Number cards fail silently here, with no notification.
            if (!PassCondition())
            {
                return false;
            }
            
        }
        return true;
    }


    public void AnimateCardWhenStartChoosingTarget()
    {
        slot.cardVisual.TurnCardTiltOn();
        slot.cardVisual.TurnOnShadow();
        // Lifts the card 60 units toward negative z while scaling to 1.05, with an overshooting
        // ease over 0.15 s.
        slot.cardVisual.CardSprite().transform.DOScale(1.05f, 0.15f).SetEase(Ease.OutBack);
        slot.cardVisual.CardSprite().transform.DOLocalMove(Vector3.forward * -60, 0.15f).SetEase(Ease.OutBack);
    }

    public void AnimateCardWhenStopChoosingTarget()
    {
        slot.cardVisual.TurnCardTiltOff();
        slot.cardVisual.CardSprite().transform.DOScale(1f, 0.15f).SetEase(Ease.InBack);
        // The shadow is turned off only once the card has settled back to zero, so it does not
        // vanish mid-move.
        slot.cardVisual.CardSprite().transform.DOLocalMove(Vector3.zero, 0.15f).SetEase(Ease.InBack).OnComplete(() =>
        {
            slot.cardVisual.TurnOffShadow();
        });
    }

    public virtual async Task UseAbilityOnCombatPhase()
    {
        Debug.Log(name + " use effects on combat", this.gameObject);
    }

    public virtual void OnPointerDown(PointerEventData eventData){
        Debug.Log("pointer down");
    }
    public virtual void OnPointerUp(PointerEventData eventData){
        Debug.Log("pointer up");
    }

}
