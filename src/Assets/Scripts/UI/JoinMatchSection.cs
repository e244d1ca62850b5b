/*
 * Clicking the button asks the Nakama server singleton to join the match whose id is typed in the
 * input field.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JoinMatchSection : MonoBehaviour
{
    public TMP_InputField id;
    [SerializeField] private Button _button;

    private void Awake()
    {
        _button.onClick.AddListener(EnterRoom);
    }
    void EnterRoom()
    {
        NakamaServer.Instance.JoinMatch(id.text);
    }
}
