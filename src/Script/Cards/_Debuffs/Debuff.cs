/*
 * Tracks a named condition over rounds: each DecrementRoundsRemaining lowers the count, sets free
 * once the count reaches zero or less, and HasCompleted then returns true.
 */
using System;
using Nakama.TinyJson;
using UnityEngine;

[Serializable]
public class Debuff 
{
    public bool free;
    public int roundsRemaining;
    public string conditionName;
    // Method to determine if the condition change time has been passed
    public bool HasCompleted()
    {
        if (!free)
        {
            return false;
        }

        return true;
    }
    
    public void DecrementRoundsRemaining(){
        Debug.Log("decrement turn");
        Debug.Log(roundsRemaining);
        roundsRemaining --;
        if (roundsRemaining <= 0){
            free = true;
        }
    }
}
