/*
 * Display writes a Nakama session's username and user id into two text fields.
 */
using Nakama;
using TMPro;
using UnityEngine;

public class PlayerInfoUI : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI playerNameText, idText;

    public void Display(ISession iSession)
    {
        playerNameText.text = iSession.Username;
        idText.text = iSession.UserId;
    }
}
