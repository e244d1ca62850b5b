/*
 * Serializable wrapper holding a list of PlayerData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerList
{
    public List<PlayerData> players;
}
