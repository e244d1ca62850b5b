/*
 * Serializable pair of a player's name and id.
 */
using System;

[Serializable]
public class PlayerData
{
    public string playerName;
    public string playerId;
}
