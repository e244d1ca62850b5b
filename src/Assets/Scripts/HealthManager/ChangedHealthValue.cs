/*
 * Serializable pair of health values, one for each player.
 */
using UnityEngine;

[System.Serializable]
public class ChangedHealthValue
{
    public int playersHealth;
    public int opponentsHealth;
}
