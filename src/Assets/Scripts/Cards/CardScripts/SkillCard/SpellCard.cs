/*
 * Spell cards react to being dropped according to their spell type, and to clicks during the spell
 * phase. Initialize hooks phase changes and new-condition broadcasts, and Die unhooks the same
 * three handlers before removing the card from its side's spell holder. A drop can pass the turn
 * and then either starts target choosing or runs PerformEffect. Setup cards instead wait one Draw
 * phase and are used later by clicking them in the spell phase. At each Draw phase, used Burst,
 * Setup and Counter cards are destroyed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cards;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public abstract class SpellCard : Card
{
    /// <summary>
    /// Rounds left before a Setup card may be used; a drop sets it to 1, and each Draw phase with
    /// the card on the board lowers it.
    /// </summary>
    private int remainingRoundToUse;
    private bool canPlay;
    /// <summary>
    /// Set once the effect has run; ReduceRemainingRound destroys used Burst, Setup and Counter
    /// cards at the next Draw phase.
    /// </summary>
    public bool used;

    public override CardData GetCardData()
    {
        return cardData;
    }

    public void Awake()
    {
        slot = GetComponent<Slot>();
    }

    public override void Initialize(CardData data)
    {
        // The card always starts with an empty debuff list, whatever the incoming data held.
        data.cardDebuffList = new List<Debuff>();
        cardData = data;

        name = data.isPlayer ? "SpellCard_Player_" + data.name : "SpellCard_Enemy_" + data.name;
        remainingRoundToUse = 0;
        
        // These three subscriptions must match the three removals in Die, or a destroyed card
        // keeps receiving phase and condition events.
        TurnManager.Instance.OnPhaseChanged += ReduceRemainingRound;
        GameManager.Instance.OnAddNewCondition += AddDebuff;
        TurnManager.Instance.OnPhaseChanged += ReduceBuffOrDebuff;
    }

    protected override void ShowNotification()
    {

    }

    public override async Task PerformEffect()
    {
        used = true;
    }

    public override void AddBuff(Buff buff)
    {
    }

    /// <summary>
    /// Opponent drops skip the switch, so only the effect step below runs for them.
    /// </summary>
    public override async void  ExecuteWhenGetDropped(bool fromPlayer)
    {
        if (fromPlayer)
        {
            switch (cardData.spellType)
            {
                case SpellType.Burst:
                    if (this is not ITarget)
                    {
                        Timer.Instance.StopTimer();
                        TurnManager.Instance.PassTurnAutomatically();
                    }

                    // A discarding Burst card returns here and never reaches the effect step
                    // below.
                    if (this is IDiscard discard)
                    {
                        discard.StartDiscarding();
                        return;
                    }
                    break;
                case SpellType.Setup:
                    // This blocks use until one Draw phase passes: HandleEventsInSpellPhase
                    // refuses while the value is above 0, and ReduceRemainingRound takes it from 1
                    // to 0.
                    remainingRoundToUse = 1;
                    Timer.Instance.StopTimer();
                    TurnManager.Instance.PassTurnAutomatically();
                    break;
                case SpellType.Continuous:
                    Timer.Instance.StopTimer();
                    TurnManager.Instance.PassTurnAutomatically();
                    break;
                case SpellType.Counter:
                    Timer.Instance.StopTimer();
                    TurnManager.Instance.PassTurnAutomatically();
                    break;
                case SpellType.Special:
                    Timer.Instance.StopTimer();
                    slot.cardVisual.CardSprite().FlipWhenPlayed(this);

                    if (this is not ITarget)
                    {
                        TurnManager.Instance.PassTurnAutomatically();
                    }

                    // Unlike Burst, a discarding Special card does not return here, so it also
                    // goes on to the effect step.
                    if(this is IDiscard discard1)
                    {
                        discard1.StartDiscarding();
                    }

                    break;
            }
        }

        // Setup is left out, so a dropped Setup card does nothing more until it is clicked during
        // the spell phase.
        if (cardData.spellType == SpellType.Burst 
            || cardData.spellType == SpellType.Special
            || cardData.spellType == SpellType.Continuous
            || cardData.spellType == SpellType.Counter)
        {
            if (this is ITarget target)
            {
                target.StartChoosingTarget();
            }
            else
            {
                used = true;
                await PerformEffect();
            }       
        }
    }

    public override async Task Die()
    {
        // Unsubscribing before base.Die keeps phase handlers from running on the dying card.
        TurnManager.Instance.OnPhaseChanged -= ReduceRemainingRound;
        GameManager.Instance.OnAddNewCondition -= AddDebuff;
        TurnManager.Instance.OnPhaseChanged -= ReduceBuffOrDebuff;
        await base.Die();
        
        if (cardData.isPlayer)
        {
            CardHolderManager.Instance.playerSpellCardHolder.Cards().Remove(this);
        }
        else
        {
            CardHolderManager.Instance.opponentSpellCardHolder.Cards().Remove(this);
        }
    }

    public override void AddDebuff(Debuff debuff)
    {
        // Only player spell cards record conditions; opponent cards ignore the broadcast.
        if (!cardData.isPlayer)
        {
            return;
        }
        
        // The card keeps its own Debuff, built from the broadcast's name, free flag and rounds
        // remaining, and puts that same new object in both lists.
        Debuff newDebuff = new Debuff
        {
            conditionName = debuff.conditionName,
            free = debuff.free,
            roundsRemaining = debuff.roundsRemaining
        };
        
        debuffs.Add(newDebuff);
        
        cardData.cardDebuffList.Add(newDebuff);
    }

    private async void ReduceRemainingRound(Phase phase)
    {
        if (phase != Phase.Draw)
        {
            return;
        }

        // Cards in hand and Burst cards never count down. The value can go below 0 and still
        // counts as usable. Example: a dropped Setup card is at 1, the next Draw takes it to 0,
        // and the Draw after that to -1.
        if (!slot.cardVisual.inHand && cardData.spellType != SpellType.Burst)
        {
            remainingRoundToUse -= 1;
        }

        // Continuous and Special cards are never destroyed here, even after use.
        if (cardData.spellType == SpellType.Burst
            || cardData.spellType == SpellType.Setup
            || cardData.spellType == SpellType.Counter)
        {
            if (used)
            {
                await Die();
            }
        }
    }

    /// <summary>
    /// Runs on a short click. Each guard below returns early, so a card is used only when it is the
    /// player's own, on the board, in the player's SpellCard phase, and not already using or done
    /// with its skill.
    /// </summary>
    private void HandleEventsInSpellPhase()
    {
        //Return if this card isn't player card
        if (!cardData.isPlayer)
        {
            return; 
        }

        if (slot.cardVisual.inHand)
        {
            return;
        }
        
        //Return if this isn't player turn
        if (!TurnManager.Instance.IsMyTurn())
        {
            NotificationText.Instance.ShowNormal(new Notification{description = "You cannot act during opponent's turn"});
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

        // Only types other than Burst, Special and Continuous pass this check, and of those only
        // Setup goes past the flip; a Counter card just flips.
        if (cardData.spellType != SpellType.Burst && cardData.spellType != SpellType.Special && cardData.spellType != SpellType.Continuous)
        {
            // The flip happens before the Setup checks, so a card those checks refuse has still
            // been flipped.
            slot.cardVisual.CardSprite().FlipWhenPlayed(this);
            
            if (cardData.spellType == SpellType.Setup)
            {
                if (!FreeFromDebuff())
                {
                    return;
                }
                
                if (remainingRoundToUse > 0)
                {
                    NotificationText.Instance.ShowNormal(new Notification{description = "You must wait for 1 round to use this card"});
                    return;
                }
                
                if (!PassCondition())
                {
                    ShowNotification();
                    return;
                }
                
                AnimateCardWhenStartChoosingTarget();
                
                isUsingSkill = true;
                
                SkillPopupCanvas.Instance.ShowNormal(this, cardData.showConfirmButton, cardData.showCancelButton);

                // Discarding takes priority over target choosing when a card implements both.
                if (this is IDiscard discard)
                {
                    discard.StartDiscarding();
                }
                else if (this is ITarget card)
                {
                    card.StartChoosingTarget();
                }
            }
        }
    }

    /// <summary>
    /// Records the press time so OnPointerUp can tell a click from a long press; dead cards record
    /// nothing.
    /// </summary>
    public override void OnPointerDown(PointerEventData eventData)
    {
        if (isDead)
        {
           return; 
        }
        
        //Store This
        pointerDownTime = Time.time;
    }

    /// <summary>
    /// Drags are ignored. A release within 0.25 s is a click, and one between 0.5 and 1 s is a long
    /// press that shows details for player cards. A release after 0.3 s or 1.2 s does nothing.
    /// </summary>
    public override void OnPointerUp(PointerEventData eventData)
    {
        //Check is dragging, if true return
        if (slot.wasDragged)
        {
            return;
        }
        
        //Store pointerUpTime
        pointerUpTime = Time.time;
        
        //Check if this is a short click
        if (pointerUpTime - pointerDownTime <= 0.25)
        {
            //Select As Target first, because we have to check if this is target to discard first
            if (GetSelectedAsTarget())
            {
                return;
            }
            
            HandleEventsInSpellPhase();
        }
        //Show infos on a long press
        else if (pointerUpTime - pointerDownTime > 0.5 && pointerUpTime - pointerDownTime < 1)
        {
            //Check if this is player card
            if (!cardData.isPlayer)
            {
                return;
            }

            CardDetail.Instance.Show(this);
        }
    }
    
    /// <summary>
    /// Consumes the click when a discard or target selection is in progress, checking discarding
    /// first. Otherwise it returns false, so the click falls through to spell-phase handling.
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
}
