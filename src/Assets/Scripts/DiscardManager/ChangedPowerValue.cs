/*
 * Serializable pair of power-value changes, both starting at zero.
 */
using UnityEngine;

[System.Serializable]
public class ChangedPowerValue
{
    public int changedPlayerPowerValue = 0;
    public int changedOpponentPowerValue = 0;
}
