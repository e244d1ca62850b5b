/*
 * Keeps a stack of pending card effects, each paired by index with a ChainEffect visual, and
 * resolves them when the turn reaches the Effect phase. HandleEffectPhase disables turn switching
 * and awaits ResolveChain, which runs effects newest first and clears both lists. It then marks
 * the Effect requirement complete for this side. Update polls until both sides report completion
 * and then advances to the next phase.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Threading.Tasks;
using EditorAttributes;

public class ChainManager : MonoBehaviour
{
    /// <summary>
    /// Parallel to effectGameObjectsList: index i in one list belongs to index i in the other.
    /// </summary>
    public List<Card> cardEffectsList;
    public List<ChainEffect> effectGameObjectsList;

    [Space]
    public ChainEffect chainEffect;
    public RectTransform chainEffectSpawnSection;

    public bool checkForComplete;

    /// <summary>
    /// Inspector buttons that call ResolveChain and SpawnEffectTest by name.
    /// </summary>
    [SerializeField, ButtonField("ResolveChain")] private Void resolveChain;
    [SerializeField, ButtonField("SpawnEffectTest")] private Void spawnEffect;

    public static ChainManager Instance { get; private set; }

    private void Awake()
    {
        // Moved to the scene root, since DontDestroyOnLoad keeps only root objects across scene
        // loads.
        transform.SetParent(null);
        DontDestroyOnLoad(this);
        Instance = this;
    }
    private void Start()
    {
        TurnManager.Instance.OnPhaseChanged += HandleEffectPhase;
    }
    private async void HandleEffectPhase(Phase phase)
    {
        if (phase != Phase.Effect)
        {
            return;
        }
        checkForComplete = true;

        SwitchTurnButton.DisableClicking();

        await ResolveChain();

        TurnManager.Instance.phaseTransitionController.CompletePhaseRequirements(Phase.Effect, "effect");
    }
    public void SpawnChainEffect(Card card)
    {
        ChainEffect effectGameObject = Instantiate(chainEffect, chainEffectSpawnSection.transform);
        effectGameObject.Initialize(card.GetCardData());
        effectGameObjectsList.Add(effectGameObject);
        cardEffectsList.Add(card);
    }
    public void SpawnEffectTest()
    {
        ChainEffect effectGameObject = Instantiate(chainEffect, chainEffectSpawnSection.transform);
        // Test helper; it needs at least one registered player hero.
        effectGameObject.Initialize(CardHolderManager.Instance.playerCardManager.heroCards[0].cardData);
        effectGameObjectsList.Add(effectGameObject);
        cardEffectsList.Add(CardHolderManager.Instance.playerCardManager.heroCards[0]);
    }

    public void DestroyEffect(Card card)
    {
        // The card must be in the list, since FindIndex gives -1 otherwise and the indexer throws.
        int index = cardEffectsList.FindIndex(t => t == card);
        effectGameObjectsList[index].Disable();
    }
    public async Task ResolveChain()
    {
        await Task.Delay(1000);

        if (cardEffectsList.Count == 0)
        {
            NotificationText.Instance.ShowNormal(new Notification { description = "No effects to resolve" });
            return;
        }

        // Walking backwards resolves the last spawned effect first and lets RemoveAt run without
        // shifting unvisited entries. For example, spawning A then B resolves B, then A. Null
        // entries are skipped and dropped by the Clear calls below.
        for (int i = cardEffectsList.Count - 1; i >= 0; i--)
        {
            if (cardEffectsList[i] != null)
            {
                await cardEffectsList[i].PerformEffect();
                Debug.Log(effectGameObjectsList[i], this.gameObject);
                effectGameObjectsList[i].Resolve();
                cardEffectsList.RemoveAt(i);
                effectGameObjectsList.RemoveAt(i);

                await Task.Delay(500);
            }
        }
        effectGameObjectsList.Clear();
        cardEffectsList.Clear();
    }
    private void Update()
    {
        if (!checkForComplete)
        {
            return;
        }

        if (TurnManager.Instance.phaseTransitionController.playerCompletePhase && TurnManager.Instance.phaseTransitionController.opponentCompletePhase)
        {
            EndEffectPhase();
            // Cleared so later frames don't advance the phase again.
            checkForComplete = false;
        }
    }
    async void EndEffectPhase()
    {
        Debug.Log("End effect phase, begin combat calculation");
        TurnManager.Instance.ProgressToNextPhase();
    }
}
