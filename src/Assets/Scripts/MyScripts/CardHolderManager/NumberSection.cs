/*
 * Tracks the number cards played in this section and checks which scoring patterns they form
 * against the player's in-combat hero. When TurnManager reports the PreCombat phase, every card in
 * the list is killed and the list is emptied, so each round starts blank. HighCard6 and PairOf1
 * both read the player's hero from CombatManager, so a hero must be in combat when they are
 * called.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NumberSection : MonoBehaviour
{
    [SerializeField] public List<NumberCard> numberCards;

    void Start()
    {
        TurnManager.Instance.OnPhaseChanged += KillPlayedNumberCardsWhenStartingNewRound;
    }

    /// <summary>
    /// Starts every card's Die at once and waits for all of them before clearing, so the list still
    /// holds the cards while they die. Other phases are ignored.
    /// </summary>
    private async void KillPlayedNumberCardsWhenStartingNewRound(Phase phase)
    {
        if (phase != Phase.PreCombat)
        {
            return;
        }

        Task[] tasks = new Task[numberCards.Count];
        for (int i = 0; i < numberCards.Count; i++)
        {
            tasks[i] = numberCards[i].Die();
        }
        await Task.WhenAll(tasks);
        numberCards.Clear();
    }

    /// <summary>
    /// True only for exactly one card of power 6 that shares at least one trait with the hero. Two
    /// cards, or a single 5, give false.
    /// </summary>
    public bool HighCard6()
    {
        List<Cards.Trait> heroTrait = CombatManager.Instance.GetPlayerHeroCard().GetCardData().trait;

        if (numberCards.Count != 1) return false;
        if (numberCards[0].GetCardData().power != 6) return false;

        foreach(Cards.Trait trait in heroTrait)
        {
            if (numberCards[0].GetCardData().trait.Contains(trait)) return true;
        }

        return false;
    }

    /// <summary>
    /// Both power-1 cards must share one and the same hero trait. With hero traits Human and Fire,
    /// a Human-only card and a Fire-only card give false, while two Human cards give true.
    /// </summary>
    public bool PairOf1()
    {
        List<Cards.Trait> heroTrait = CombatManager.Instance.GetPlayerHeroCard().GetCardData().trait;

        if (numberCards.Count != 2) return false;
        if (numberCards[0].GetCardData().power != 1 || numberCards[1].GetCardData().power != 1) return false;

        foreach (Cards.Trait trait in heroTrait)
        {
            if (numberCards[0].GetCardData().trait.Contains(trait)
                && numberCards[1].GetCardData().trait.Contains(trait))
            {
                return true;
            }
        }

        return false;
    }

    public bool HasPlayedFirstCard()
    {
        if (numberCards.Count > 0)
        {
            return true;
        }

        return false;
    }
}
