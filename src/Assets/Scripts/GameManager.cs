/*
 * Sets up both decks and drives the draw step. Awake shuffles the local deck, sends its card names
 * to the server and sends hero data. The server callbacks fill the Second lists by loading each
 * named CardScriptableObjects asset from Resources. On each Draw phase both card managers draw,
 * the Draw requirement is marked complete, and after a pause the phase advances. On PreCombat the
 * switch-turn button is enabled. New debuffs are relayed through OnAddNewCondition, and an editor
 * button writes hero data to JSON.
 */
using EditorAttributes;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Serializable wrapper for a list of card names, the form in which the shuffled deck goes to and
/// comes back from the server.
/// </summary>
[System.Serializable]
public class CardDataListHolder
{
    public List<string> list;
}

public class GameManager : MonoBehaviour
{
    public delegate void AddNewConditionDelegate(Debuff debuff);
    public event AddNewConditionDelegate OnAddNewCondition;

    public TurnManager turnManager;
    public ChainManager chainManager;

    [Space]
    public CardManager playerCardManager;
    public CardManager opponentCardManager;

    [Space]
    public List<CardScriptableObjects> heroCardDataFirst;
    public List<CardScriptableObjects> heroCardDataSecond;

    [Space]
    public List<CardScriptableObjects> cardDataListFirst;
    public List<CardScriptableObjects> cardDataListSecond;
    public List<string> cardDataListSecondClass;

    [Space]
    public PlayerHeroCardData playerHeroCardData;
    public CardDataListHolder cardDataListHolder;

    public bool isSpecialCase;

    public static GameManager Instance { get; private set; }

    private async void Awake()
    {
        Instance = this;

        Application.targetFrameRate = 60;

        ShuffleDeckThenSendToServer();

        PlayerDeckManager.Instance.SendHeroDataToServer();

        // Each hero asset from PlayerDeckManager is appended to whatever heroCardDataFirst already
        // holds from the Inspector.
        foreach (var item in PlayerDeckManager.Instance.cardScriptableObjectsList)
        {
            heroCardDataFirst.Add(item);

            Debug.Log(PlayerDeckManager.Instance.playerHeroCardData.heroCardDataList[0]);

        }
    }

    public void AddNewCondition(Debuff debuff)
    {
        OnAddNewCondition?.Invoke(debuff);
    }

    private void ShuffleDeckThenSendToServer()
    {
        cardDataListFirst.Shuffle();

        cardDataListHolder = new CardDataListHolder()
        { list = new() };

        // Names are collected after shuffling, so the server receives the shuffled order.
        foreach (var item in cardDataListFirst)
        {
            cardDataListHolder.list.Add(item.name);
        }

        NakamaServer.Instance.ServerRPC_SendShuffledDeck(cardDataListHolder);
    }

    public void GetCardDataListHolderFromServer(CardDataListHolder cardDataListHolder)
    {
        cardDataListSecondClass.Clear();
        cardDataListSecond.Clear();

        // Index i keeps cardDataListSecondClass and cardDataListSecond aligned. Assets must sit
        // under a Resources/ScriptableObjects folder with the sent name, and Resources.Load
        // returns null for a missing one, which still takes its slot.
        for (var i = 0; i < cardDataListHolder.list.Count; i++)
        {
            cardDataListSecondClass.Add(cardDataListHolder.list[i]);

            cardDataListSecond.Add(Resources.Load<CardScriptableObjects>("ScriptableObjects/" + cardDataListSecondClass[i]));

        }
    }

    public void GetHeroCardDataListFromServer(PlayerHeroCardData playerHeroCardData)
    {
        // A fresh holder is built and the names copied in, rather than keeping the caller's
        // object.
        this.playerHeroCardData = new();

        this.playerHeroCardData.heroCardDataList = new();

        for (var i = 0; i < playerHeroCardData.heroCardDataList.Count; i++)
        {
            this.playerHeroCardData.heroCardDataList.Add(playerHeroCardData.heroCardDataList[i]);

            heroCardDataSecond.Add(Resources.Load<CardScriptableObjects>("ScriptableObjects/" + playerHeroCardData.heroCardDataList[i]));
        }

    }

    private void Start()
    {
        turnManager.OnPhaseChanged += Draw;
        turnManager.OnPhaseChanged += Enable;
    }

    private void Enable(Phase phase)
    {
        if (phase != Phase.PreCombat)
            return;

        SwitchTurnButton.EnableClicking();
    }

    public async void FirstDraw()
    {
        playerCardManager.DrawAtFirstRound_Player();
        opponentCardManager.DrawAtFirstRound_Opponent();

        TurnManager.Instance.phaseTransitionController.CompletePhaseRequirements(Phase.Draw, "Draw");

        await Task.Delay(1000);

        TurnManager.Instance.ProgressToNextPhase();
    }

    private async void Draw(Phase phase)
    {
        if (phase != Phase.Draw)
            return;

        // Each Draw waits 1 s before drawing and another 1 s before ProgressToNextPhase;
        // CompletePhaseRequirements only counts while the phase is still Draw.
        await Task.Delay(1000);

        playerCardManager.SpawnAndDraw_Player();
        opponentCardManager.SpawnAndDraw_Opponent();

        TurnManager.Instance.phaseTransitionController.CompletePhaseRequirements(Phase.Draw, "Draw");

        await Task.Delay(1000);

        TurnManager.Instance.ProgressToNextPhase();
    }

    public void ResolveChain()
    {
        chainManager.ResolveChain();
    }

    /// <summary>
    /// EditorAttributes draws an Inspector button that calls WriteToJson.
    /// </summary>
    [ButtonField(nameof(WriteToJson))]
    [SerializeField] Void write;

    private void WriteToJson()
    {
        // Index 1 requires at least two entries in heroCardDataFirst; both files in
        // StreamingAssets are overwritten with pretty-printed JSON.
        System.IO.File.WriteAllText(Application.streamingAssetsPath + "/FirstPlayerHero.json", JsonUtility.ToJson(heroCardDataFirst[1], true));
        System.IO.File.WriteAllText(Application.streamingAssetsPath + "/SecondPlayerHero.json", JsonUtility.ToJson(heroCardDataSecond, true));
    }

}

[System.Serializable]
public class CardDataHolder
{
    public List<Cards.CardData> cardData;
}
