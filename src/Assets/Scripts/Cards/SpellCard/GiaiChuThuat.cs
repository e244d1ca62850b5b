/*
 * Implements a spell that destroys every other spell card on both sides. After the base effect it
 * waits 1750 ms. It then gathers the cards from both spell card holders, leaving itself out, and
 * calls Die on the allied ones first and then on the opponent's.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class GiaiChuThuat : SpellCard
{
    /// <summary>
    /// Both lists are filled by GetAllSpellCards and then read by DestroyAllSpellCardsOnBoard.
    /// </summary>
    List<SpellCard> alliedSpellCards = new List<SpellCard>();
    List<SpellCard> opponentSpellCards = new List<SpellCard>();
    protected override bool PassCondition()
    {
        return true;
    }
    public override async Task PerformEffect()
    {
        if (!CanPerform())
            return;
        await base.PerformEffect();
        await Task.Delay(1750);
        await DestroyAllSpellCardsOnBoard();
    }
    private async Task DestroyAllSpellCardsOnBoard()
    {
        GetAllSpellCards();
        foreach (var allySpell in alliedSpellCards)
            await allySpell.Die();
        foreach (var opponentSpell in opponentSpellCards)
            await opponentSpell.Die();
    }
    private void GetAllSpellCards()
    {
        // This card is skipped so the spell does not destroy itself during its own effect. Every
        // other card in a holder is cast to SpellCard.
        foreach (Card card in CardHolderManager.Instance.playerSpellCardHolder.Cards())
            if (card != this)
                alliedSpellCards.Add((SpellCard)card);
        foreach (Card card in CardHolderManager.Instance.opponentSpellCardHolder.Cards())
            if (card != this)
                opponentSpellCards.Add((SpellCard)card);
    }
}
