/*
 * Implements a board zone that holds played cards, either number cards or spells. It answers
 * whether there is room, based on child transform count, and whether the hero's main or sub skill
 * condition is met by the cards it holds. A number-card holder kills and clears all its cards when
 * the phase changes to PreCombat. Drops are only processed on the player's own holder during the
 * player's turn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CardHolder : MonoBehaviour, IDropHandler
{
    [SerializeField] bool isPlayer;
    [HeaderAttribute("Visual")]
    [SerializeField] protected List<Card> cards;
    [SerializeField] public CardHolderType cardHolderType;
    public List<Card> Cards()
    {
        return cards;
    }

    void Start()
    {

        TurnManager.Instance.OnPhaseChanged += KillWhenNewRound;
    }
    async void KillWhenNewRound(Phase phase)
    {
        // Only number-card holders are cleared, and only when PreCombat begins; each death is
        // awaited in list order before the list is emptied.
        if(cardHolderType != CardHolderType.Num) return;
        if(phase != Phase.PreCombat) return;
        foreach(var card in cards)
        {
            await card.Die();
        }
        cards.Clear();
    }

    public bool IsAvailable()
    {
        switch (cardHolderType)
        {
            case CardHolderType.Num:
                // A number holder accepts while it has at most one child and a spell holder while
                // it has at most two; any other holder type returns false.
                if (transform.childCount <= 1)
                {
                    return true;
                }
                break;
            case CardHolderType.Spell:
                if (transform.childCount <= 2)
                {
                    return true;
                }
                break;
        }
        return false;
    }

    //hero card skill
    public bool HeroCardCanUseMainSkill()
    {
        // Main skill needs exactly one child, a number card of power 6 whose first trait appears
        // among the player hero's traits. The card list must be filled in step with the children,
        // and each card needs at least one trait.
        if (transform.childCount != 1) { return false; }
        var numberCard = cards[0] as NumberCard;
        if (numberCard == null) { return false; }
        bool isInTrait = CombatManager.Instance.GetPlayerHeroCard().GetCardData().trait.Contains(cards[0].GetCardData().trait[0]);
        if (isInTrait && numberCard.cardData.power == 6)
        {
            Debug.Log("hero can use main skill");
            return true;
        }
        return false;
    }

    public bool HeroCardCanUseSubSkill()
    {
        // Sub skill needs exactly two children, both with power 1 and with a first trait found in
        // the hero's traits; for example, two power-1 cards sharing any hero trait qualify.
        if (transform.childCount != 2) { return false; }
        List<Cards.Trait> traits = CombatManager.Instance.GetPlayerHeroCard().GetCardData().trait;
        bool inTrait1 = traits.Contains(cards[0].GetCardData().trait[0]) && cards[0].cardData.power == 1;
        bool inTrait2 = traits.Contains(cards[1].GetCardData().trait[0]) && cards[1].cardData.power == 1;
        if (inTrait1 && inTrait2)
        {
            Debug.Log("hero can use sub skill");
            return true;
        }
        return false;
    }
    //opponent hero card skill
    public bool OpponentHeroCardCanUseMainSkill()
    {
        // The opponent checks count list entries rather than child transforms; otherwise the rules
        // match the player versions.
        if (cards.Count != 1) { return false; }
        var numberCard = cards[0] as NumberCard;
        if (numberCard == null) { return false; }

        bool isInTrait = CombatManager.Instance.GetOpponentHeroCard().GetCardData().trait.Contains(cards[0].GetCardData().trait[0]);
        if (isInTrait && numberCard.cardData.power == 6)
        {
            Debug.Log("opponent hero can use main skill");
            return true;
        }
        return false;
    }

    public bool OpponentHeroCardCanUseSubSkill()
    {
        if (cards.Count != 2) { return false; }
        List<Cards.Trait> traits = CombatManager.Instance.GetOpponentHeroCard().GetCardData().trait;
        bool inTrait1 = traits.Contains(cards[0].GetCardData().trait[0]) && cards[0].cardData.power == 1;
        bool inTrait2 = traits.Contains(cards[1].GetCardData().trait[0]) && cards[1].cardData.power == 1;
        if (inTrait1 && inTrait2)
        {
            Debug.Log("opponent hero can use sub skill");
            return true;
        }
        return false;
    }


    public void AddCard(Card card)
    {
        cards.Add(card);
    }

    public virtual void OnDrop(PointerEventData eventData)
    {
        // Returns early when the holder already has a child, belongs to the opponent, or it is not
        // the player's turn; only the last case shows a notification.
        if (transform.childCount > 0) { return; }

        if (!isPlayer) { return; }
        if (!TurnManager.Instance.turnData.isMyTurn)
        {
            NotificationText.Instance.ShowNormal(new Notification() { description = "Ngươi không thể hành động trong lượt đối phương" });
            return;
        }
    }

    /// <summary>
    /// True only for a non-spell holder that has at least one card.
    /// </summary>
    public bool HasPlayedFirstNumberCard()
    {
        if (cardHolderType == CardHolderType.Spell)
        {
            return false;
        }
        if (cards.Count == 0)
        {
            return false;
        }
        return true;
    }
}
