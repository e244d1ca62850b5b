/*
 * Singleton kept across scene loads that holds the hero cards chosen for the deck. Once at least
 * five are chosen, SendHeroDataToServer rebuilds the serialisable list of their data names and
 * sends it to the server. The latest Awake replaces any earlier Instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class PlayerDeckManager : MonoBehaviour
{
    public static PlayerDeckManager Instance { get; private set; }
    private void Awake()
    {
        DontDestroyOnLoad(this);
        Instance = this;
    }

    public PlayerHeroCardData playerHeroCardData;
    public List<CardScriptableObjects> cardScriptableObjectsList;

    /// <summary>
    /// Four picks give false; five or more give true.
    /// </summary>
    public bool DoneSelectingFull()
    {
        if (cardScriptableObjectsList.Count < 5) return false;
        return true;
    }

    public async Task SendHeroDataToServer()
    {
        playerHeroCardData = new PlayerHeroCardData();
        playerHeroCardData.heroCardDataList = new List<string>();
        foreach (CardScriptableObjects soHeroData in cardScriptableObjectsList)
        {
            playerHeroCardData.heroCardDataList.Add(soHeroData.cardData.name);
        }
        await NakamaServer.Instance.ServerRPC_SendHeroData(playerHeroCardData);
    }
}

[System.Serializable]
public class PlayerHeroCardData
{
    public List<string> heroCardDataList;
}
