/*
 * Tracks one timed buff on a card: each DecrementRoundsRemaining call counts a round down, and at
 * zero or below the buff removes itself from its owning card's buffs list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Buff
{
    public enum BuffType
    {
        SpellShield,
    }


    private Card card;
    public BuffType buffType;
    public int roundsRemaining;

    public Buff(BuffType buffType, int rounds, Card card)
    {
        this.buffType = buffType;
        this.roundsRemaining = rounds;
        this.card = card;
    }

    public void RemoveBuff()
    {

    }

    public bool Usable()
    {
        return true;
    }

    public void DecrementRoundsRemaining()
    {
        roundsRemaining--;
        if (roundsRemaining <= 0)
        {
            card.buffs.Remove(this);
        }
    }
}
