/*
 * Keeps a global list of round results through a singleton set in Awake. Each RoundData pairs a
 * round number with the player's and opponent's win flag, attack flag and power.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoundManager : MonoBehaviour
{
    public static RoundManager Instance { get; private set; }
    public int currentRound = 0;
    public List<RoundData> roundData;
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Only appends the entry; currentRound is not changed here.
    /// </summary>
    public void AddRoundData(RoundData data)
    {
        roundData.Add(data);

    }
}

[System.Serializable]
public class RoundData
{
    public int round;
    public PlayerRound playerRound;
    public OpponentRound opponentRound;

}

[System.Serializable]
public class PlayerRound
{
    public bool win;
    public bool attack; //neu khong phai attack thi la defence
    public int power;

    public PlayerRound(bool win, bool attack, int power)
    {
        this.win = win;
        this.attack = attack;
        this.power = power;
    }
}

[System.Serializable]
public class OpponentRound
{
    public bool win;
    public bool attack; //neu khong phai attack thi la defence
    public int power;
    public OpponentRound(bool win, bool attack, int power)
    {
        this.win = win;
        this.attack = attack;
        this.power = power;

    }
}
