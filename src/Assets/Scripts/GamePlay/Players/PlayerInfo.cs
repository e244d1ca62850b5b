/*
 * Writes a player name from NakamaServer's player list into the first child's text. It uses index
 * 0 when isPlayer is set, otherwise index 1, and skips this without a server instance.
 */
#region

using TMPro;
using UnityEngine;

#endregion

public class PlayerInfo : MonoBehaviour
{
    //Member
    [SerializeField] private bool isPlayer;
    private TextMeshProUGUI text;

    private void Awake()
    {
        text = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
    }

    private void Start()
    {
        if (NakamaServer.Instance == null) return;
        SetText(isPlayer ? NakamaServer.Instance.playerList.players[0].playerName : NakamaServer.Instance.playerList.players[1].playerName);
    }

    private void SetText(string text){
        this.text.text = text;
    }
}
