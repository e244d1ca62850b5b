/*
 * Serializable data for an attack power popup: a player flag, the text to display and its position
 * given as a string.
 */
using System;
using JALDALIX.Duel;
using UnityEngine;

[Serializable]
public struct SpawnAttackPowerPopup
{
    public bool isPlayer;
    public string text;
    public string position;
}
