/*
 * Serializable notification data: its source, its description text and a flag marking whether it
 * concerns the player.
 */
using System;
using JALDALIX.Duel;
using TMPro;
using UnityEngine;

[Serializable]
public struct Notification
{
    public string from;
    public string description;
    public bool isPlayer;
}
