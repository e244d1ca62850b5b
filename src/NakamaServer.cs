/*
 * Connects this client to a Nakama server, puts two players in a named relayed match, and mirrors
 * gameplay actions between them as numbered match-state messages. Awake authenticates by device
 * id, attaches the socket listeners and only then opens the socket. CreateMatch or JoinMatch must
 * set the match before any send, because each send reads match.Id. Actions come in pairs: a public
 * ServerRPC_ method encodes a payload, often applies the change locally too, and sends it under an
 * opcode. The peer's ReceivedMatchState switch routes that opcode to the private ClientRPC_
 * method, which decodes it and queues the effect on UnityMainThreadDispatcher. Each peer names its
 * own cards Player and the other's Enemy, so receivers swap health, power and object names to
 * apply the effect to the mirrored side.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using Nakama;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cards;
using EditorAttributes;
using MainMenu;
using System.Collections;
using Nakama.TinyJson;
using Random = UnityEngine.Random;
using Void = EditorAttributes.Void;

public class NakamaServer : MonoBehaviour
{
    /// <summary>
    /// Serialized connection settings. Values set in the Inspector replace these initializers, and
    /// Login reads all four once when it builds the Client, so changing them after Awake does not
    /// affect the open connection.
    /// </summary>
    [SerializeField] private string scheme = "https";
    [SerializeField] private string host = "s.server.example";
    [SerializeField] private int port = 443;
    [SerializeField] private string key = "defaultkey";
    
    /// <summary>
    /// Created in Login and kept for the life of this object. The session supplies the UserId and
    /// Username sent to the peer, and the socket carries all match traffic.
    /// </summary>
    private IClient client;
    private ISession session;
    private ISocket socket;
    /// <summary>
    /// Null until CreateMatch or JoinMatch finishes awaiting. Each ServerRPC_ method reads
    /// match.Id, so calling one earlier throws a NullReferenceException.
    /// </summary>
    private IMatch match;

    /// <summary>
    /// Assigned only after Login completes in Awake, so it stays unset while authentication is
    /// pending or if Login throws.
    /// </summary>
    public static NakamaServer Instance { get; private set; }
    
    /// <summary>
    /// These numbers are the wire contract and must stay identical on both peers. The switch has no
    /// default branch, so an opcode it does not list is dropped without effect.
    /// </summary>
    private const int HandleRequestPlayerDataOpCode = 2;
    private const int HandleResponsePlayerDataOpCode = 3;
    private const int StartMatchOpCode = 4;
    private const int PlaceCardOpCode = 5;
    private const int DrawCardOpCode = 6;
    private const int PlayerJoinRoomOpCode = 10;
    
    /// <summary>
    /// Room code of the current match: a random six-digit string when this client creates the
    /// match, or the roomId passed to JoinMatch.
    /// </summary>
    public string matchName;
    /// <summary>
    /// Lobby roster. Entries are added on presence joins and on player-data replies and shown
    /// through the lobby panel, and a join event that leaves it with two or more entries triggers
    /// StartGame.
    /// </summary>
    public PlayerList playerList;

    /// <summary>
    /// Opcodes 20 to 23 have no constants. They appear as literals both in the switch and in the
    /// matching sends: 20 next phase, 21 phase requirements, 22 resolve chain, 23 selected hero
    /// card.
    /// </summary>
    private const int ShowNotificationOpCode = 11;
    private const int SwitchTurnOpCode = 12;
    private const int FlipCoinOpCode = 13;
    private const int GetCoinResultOpCode = 14;
    private const int HeroFightOpCode = 16;
    private const int ChangeHealthOpCode = 17;
    private const int ChangeAttackNumberOpCode = 18;
    private const int SpawnChainEffectOpCode = 19;
    private const int CardDieOpCode = 24;
    private const int SetCombatStateOpCode = 26;
    private const int AddDebuffToHeroCard = 27;
    private const int DealDamageToOpponentOpCode = 28;
    private const int FlipCardOpCode = 29;
    private const int AddRegen = 30;
    private const int CardTakeDamageOpCode = 31;
    private const int HuntCardOpCode = 32;
    private const int SetProtectOpCode = 33;
    private const int CreateCardOpCode = 34;
    private const int SummonHeroOpCode = 35;
    private const int SendDeckOpCode = 36;
    private const int SendHeroCardDataOpCode = 37;
    private const int CardChangeSubTextOpCode = 38;
    private const int SpawnAttackPopupOpCode = 40;
    private const int ShowResultOpCode = 39;
    private const int ChooseTargetOpCode = 42;
    private const int DiscardOpCode = 43;
    private const int ActivateOpCode = 44;
    private const int ResetToHandOpCode = 45;

    /// <summary>
    /// Unity does not wait for an async void Awake, so Start and other objects' Awake can run
    /// before login finishes. An exception from Login skips setting Instance, DontDestroyOnLoad and
    /// the console flag.
    /// </summary>
    private async void Awake()
    {
        await Login();
        
        Instance = this;
        
        // Kept alive across scene loads so the socket, its listeners and the match survive the
        // switch to Play_Scene.
        DontDestroyOnLoad(gameObject);
        
        Debug.developerConsoleVisible = true;
    }
    
    private async Task Login()
    {
        client = new Client(scheme, host, port, key, UnityWebRequestAdapter.Instance);
        // NewSocket only creates the socket. It stays unconnected until ConnectAsync below, which
        // needs the session from authentication.
        socket = client.NewSocket();

        // Device authentication ties the account to this machine's identifier. The username is a
        // number from 1 to 999998, because the integer Random.Range excludes its upper bound.
        var authToken = SystemInfo.deviceUniqueIdentifier;
        var username = Random.Range(1, 999999).ToString();

        session = await client.AuthenticateDeviceAsync(authToken, username);

        // Listeners are attached before ConnectAsync, so presence or state events that arrive
        // right after the connection opens are not missed.
        SetupSocketListeners();
        await socket.ConnectAsync(session);
        
        // MainMenuManager.Instance and its playerInfoUI must exist by the time login completes,
        // since the new session is shown there.
        MainMenuManager.Instance.playerInfoUI.Display(session);
    }
    
    private void SetupSocketListeners()
    {
        // Joins are applied inside the dispatcher queue. The roster check below runs once after
        // all joins of the event are added, so an event that carries two joins calls StartGame
        // only once.
        socket.ReceivedMatchPresence += matchPresence =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                foreach (var user in matchPresence.Joins)
                {
                    Debug.Log($"{user.Username} joined the match");
                    
                    var joinedPlayer = new PlayerData
                    {
                        playerName = user.Username,
                        playerId = user.UserId
                    };
                    playerList.players.Add(joinedPlayer);
                    // The lobby panel is redrawn with the whole list after each added join.
                    MainMenuManager.Instance.lobbyPanel.Show(playerList);
                }
                
                // Each join event that leaves more than one player in the roster calls StartGame
                // on this client, which then sends the start, draw and coin-flip messages to the
                // peer.
                if (playerList.players.Count > 1)
                {
                    StartGame();
                }
            });

            // Leaves are matched by comparing usernames, not user ids, and are handled in the
            // socket callback itself rather than through the dispatcher.
            foreach (var left in matchPresence.Leaves)
            {
                Debug.Log($"Player {left.Username} left the match");
                
                var playerToRemove = playerList.players.Find(t => t.playerName == left.Username);
                playerList.players.Remove(playerToRemove);
            }
        };
        
        // Routes each incoming match-state message by opcode. This runs in the socket's callback,
        // so the ClientRPC_ handlers defer their Unity work through UnityMainThreadDispatcher.
        socket.ReceivedMatchState += matchState =>
        {
            switch (matchState.OpCode)
            {
                case HandleRequestPlayerDataOpCode : HandlePlayerDataRequest(matchState);
                    break;
                // This reply is decoded to a string before the call. The other cases pass the raw
                // IMatchState or nothing, and decode inside their own handler.
                case HandleResponsePlayerDataOpCode : HandlePlayerDataResponse(Encoding.UTF8.GetString(matchState.State));
                    break;
                
                case StartMatchOpCode : ClientRPC_StartMatch();
                    break;
                case DrawCardOpCode : ClientRPC_DrawCard();
                    break;
                case PlaceCardOpCode: ClientRPC_PlaceCard(matchState);
                    break;
                case ShowNotificationOpCode : ClientRPC_ShowNotification(matchState);
                    break;
                case SwitchTurnOpCode : ClientRPC_GetTurn(matchState);
                    break;
                case FlipCoinOpCode:  ClientRPC_FlipCoin();
                    break;
                case GetCoinResultOpCode : ClientRPC_Player2ReceiveDiceResult(matchState);
                    break;
                case HeroFightOpCode : ClientRPC_Combat();
                    break;
                case ChangeHealthOpCode : ClientRPC_ChangeHealth(matchState);
                    break;
                case ChangeAttackNumberOpCode : ClientRPC_ChangeAttackNumber(matchState);
                    break;
                case SpawnChainEffectOpCode : ClientRPC_SpawnChainEffect(matchState);
                    break;
                case 20 : ClientRPC_ProgressToNextPhase();
                    break;
                case 21 : ClientRPC_CompletePhaseRequirements(matchState);
                    break;
                case 22 : ClientRPC_ResolveChain();
                    break;
                case 23 : ClientRPC_GetSelectedHeroCardData(matchState);
                    break;
                case CardDieOpCode : ClientRPC_CardDie(matchState);
                    break;
                case SetCombatStateOpCode : ClientRPC_SetCombatState(matchState);
                    break;
                case AddDebuffToHeroCard : ClientRPC_AddDebuffToOpponentHeroCard(matchState);
                    break;
                case DealDamageToOpponentOpCode : ClientRPC_DealDamageToOpponent(matchState);
                    break;
                case FlipCardOpCode : ClientRPC_FlipCard(matchState);
                    break;
                case AddRegen : ClientRPC_AddRegen();
                    break;
                case CardTakeDamageOpCode : ClientRPC_CardTakeDamage(matchState);
                    break;
                case HuntCardOpCode : ClientRPC_HuntCard(matchState);
                    break;
                case SetProtectOpCode : ClientRPC_SetProtect(matchState);
                    break;
                case CreateCardOpCode : ClientRPC_CreateCard(matchState);
                    break;
                case SummonHeroOpCode : ClientRPC_SummonHeroCard(matchState);
                    break;
                case SendDeckOpCode : ClientRPC_GetShuffledDeck(matchState);
                    break;
                case SendHeroCardDataOpCode : ClientRPC_GetHeroData(matchState);
                    break;
                case CardChangeSubTextOpCode : ClientRPC_CardChangeSubText(matchState);
                    break;
                case ShowResultOpCode : ClientRPC_ShowResult();
                    break;
                case SpawnAttackPopupOpCode : ClientRPC_SpawnAttackPopup(matchState);
                    break;
                case ChooseTargetOpCode : ClientRPC_ChooseTarget(matchState);
                    break;
                case DiscardOpCode : ClientRPC_Discard(matchState);
                    break;
                case ActivateOpCode : ClientRPC_Activate(matchState);
                    break;
                case ResetToHandOpCode : ClientRPC_ResetToHand(matchState);
                    break;
            }
        };
    }
    
    /// <summary>
    /// EditorAttributes draws each Void field below as an Inspector button that invokes the named
    /// method, so these steps can be run by hand from the Inspector. The fields hold no data.
    /// </summary>
    [ButtonField(nameof(SeeUserPresences))]
    [SerializeField]
    private Void seeUserPresencesButton;
    
    [ButtonField(nameof(ServerRPC_StartMatch))]
    [SerializeField]
    private Void startMatchButton;
    
    [ButtonField(nameof(ServerRPC_DrawCard))]
    [SerializeField]
    private Void drawCardButton;
    
    [ButtonField(nameof(ServerRPC_FlipCoin))]
    [SerializeField]
    private Void flipCoinButton;
    
    [ButtonField(nameof(ServerRPC_ResolveChain))]
    [SerializeField]
    private Void resolveChainButton;
    
    /// <summary>
    /// Returns early, sending nothing, until PlayerDeckManager reports that deck selection is done.
    /// </summary>
    public async void CreateMatch()
    {
        if (!PlayerDeckManager.Instance.DoneSelectingFull()) return;
        // Range(100000, 999999) gives a six-digit code from 100000 to 999998. The match is created
        // under that name, so a peer using the same code reaches the same match.
        matchName = Random.Range(100000, 999999).ToString();
        match = await socket.CreateMatchAsync(matchName);
        Debug.Log($"Match name: {matchName}");
    }

    public async void JoinMatch(string roomId)
    {
        matchName = roomId;
        // Joining uses CreateMatchAsync with the room code as the name. Nakama maps the same name
        // to the same relayed match, so this call joins the creator's match instead of making a
        // new one.
        match = await socket.CreateMatchAsync(roomId);
        // After joining, asks the players already in the match for their data. Their opcode 3
        // replies fill this client's roster.
        await GetDataFromJoinedPlayer();
    }

    /// <summary>
    /// Logs each presence in match.Presences with a running 1-based number. It needs match to be
    /// set.
    /// </summary>
    private void SeeUserPresences()
    {
        var count = 0;
        foreach (var userPresence in match.Presences)
        {
            count++;
            Debug.Log($"Player {count} {userPresence.Username}");
        }
    }

    private async Task GetDataFromJoinedPlayer()
    {
        // The request payload is this client's raw UserId as UTF-8 text, not JSON, so receivers
        // can compare it directly with their own id.
        var playerDataBytes = Encoding.UTF8.GetBytes(session.UserId);
        await socket.SendMatchStateAsync(match.Id, HandleRequestPlayerDataOpCode, playerDataBytes);
    }
    
    private async void HandlePlayerDataRequest(IMatchState matchState)
    {
        // A request carrying this client's own id is ignored, so a client never answers itself.
        // Any other request is answered with this client's id and name.
        if (Encoding.UTF8.GetString(matchState.State) == session.UserId)
            return;
        
        var playerDataData = new PlayerData
        {
            playerId = session.UserId,
            playerName = session.Username,
        };

        var playerDataJson = JsonUtility.ToJson(playerDataData);
        
        // With no presence list given, the reply goes to the whole match, and each receiver's
        // HandlePlayerDataResponse drops names it already lists.
        await socket.SendMatchStateAsync(match.Id, HandleResponsePlayerDataOpCode, playerDataJson);
    }
    
    /// <summary>
    /// Deduplicates by player name. If the roster already holds that name, Find returns the entry,
    /// Contains is true and the reply is dropped. Otherwise the entry is appended and the lobby
    /// redrawn on the main-thread queue.
    /// </summary>
    private void HandlePlayerDataResponse(string jsonData)
    {
        PlayerData playerDataData = JsonUtility.FromJson<PlayerData>(jsonData);
        var player = playerList.players.Find(t => t.playerName == playerDataData.playerName);
        if (playerList.players.Contains(player)) return;
        
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            playerList.players.Add(playerDataData);
            MainMenuManager.Instance.lobbyPanel.Show(playerList);
        });
        
        Debug.Log("Received Player Data - Username: " + playerDataData.playerName + ", User ID: " + playerDataData.playerId);
    }

    /// <summary>
    /// Opening sequence called from the presence handler. The 1.5 s pause comes before the start
    /// message. The 1 s pause after it lets Play_Scene load before FirstDraw and the coin flip use
    /// its managers.
    /// </summary>
    public async void StartGame()
    {
        await Task.Delay(1500);
        // Each step is awaited, so the start, draw and coin-flip messages are sent in that order.
        // This client runs the same steps locally inside each ServerRPC_ call.
        await ServerRPC_StartMatch();
        await Task.Delay(1000);
        await ServerRPC_DrawCard();
        await ServerRPC_FlipCoin();
    }

    /// <summary>
    /// The start message goes out before this client switches scene. The peer loads Play_Scene when
    /// it handles opcode 4.
    /// </summary>
    private async Task ServerRPC_StartMatch()
    {
        await socket.SendMatchStateAsync(match.Id, StartMatchOpCode, "");
        
        SceneManager.LoadScene("Play_Scene");
    }
    
    /// <summary>
    /// The scene load is queued on the dispatcher. The draw message that follows is sent about a
    /// second after the start message.
    /// </summary>
    private void ClientRPC_StartMatch()
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            SceneManager.LoadScene("Play_Scene");
        });
    }
    
    /// <summary>
    /// Draws locally first, then tells the peer to run its own FirstDraw, so each side draws for
    /// itself from its own GameManager.
    /// </summary>
    public async Task ServerRPC_DrawCard()
    {
        GameManager.Instance.FirstDraw();
        await socket.SendMatchStateAsync(match.Id, DrawCardOpCode, "");
    }
    
    /// <summary>
    /// Runs the same FirstDraw the sender ran locally, so each client performs its own first draw.
    /// </summary>
    private void ClientRPC_DrawCard()
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            GameManager.Instance.FirstDraw();
        });
    }
    
    /// <summary>
    /// CardData is flattened into a dictionary before TinyJson writes it. Each enum becomes its int
    /// value and the trait list becomes a list of ints, which is how JsonUtility reads enums on the
    /// receiving side. Only these fourteen keys travel, so any other CardData field arrives with
    /// whatever a new CardData holds.
    /// </summary>
    public async Task ServerRPC_PlaceCard(CardData cardData)
    {
        Debug.Log($"{cardData.userID} place a card");
        
        // Create a dictionary to store the card data
        var cardDataDict = new Dictionary<string, object>
        {
            { "cardType", (int)cardData.cardType },
            { "trait", cardData.trait.Select(t => (int)t).ToList() },
            { "element", (int)cardData.element },
            { "spellType", (int)cardData.spellType },
            { "name", cardData.name },
            { "id", cardData.id },
            { "parentName", cardData.parentName },
            { "isPlayer", cardData.isPlayer },
            { "userID", cardData.userID },
            { "power", cardData.power },
            { "spellSkill", cardData.spellSkill },
            { "mainSkill", cardData.mainSkill },
            { "subSkill", cardData.subSkill },
            { "health", cardData.health },
        };
        
        // Convert dictionary to JSON
        string cardDataJson = JsonWriter.ToJson(cardDataDict);
        
        await socket.SendMatchStateAsync(match.Id, PlaceCardOpCode, cardDataJson);
    }
    
    /// <summary>
    /// Decodes the JSON layout produced by the dictionary in ServerRPC_PlaceCard and passes the
    /// card to playerCardManager.SendEvent_OpponentPlayCard.
    /// </summary>
    private void ClientRPC_PlaceCard(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var cardData = JsonUtility.FromJson<CardData>(Encoding.UTF8.GetString(matchState.State));

            cardData.cardType = cardData.cardType;
            cardData.element = cardData.element;
            cardData.spellType = cardData.spellType;
            cardData.trait = cardData.trait.Select(t => t).ToList();
            
            GameManager.Instance.playerCardManager.SendEvent_OpponentPlayCard(cardData);
        });
    }

    public delegate void NakamaServer_PlaceCardDelegate(CardData cardData);
    public delegate void NakamaServer_ShowNotificationDelegate(Notification notification);
    
    /// <summary>
    /// Raised on the main-thread queue when a notification arrives from the peer. With no
    /// subscriber, the null-conditional call does nothing.
    /// </summary>
    public event NakamaServer_ShowNotificationDelegate NakamaServer_OnShowNotification;
    public event NakamaServer_PlaceCardDelegate NakamaServer_OnPlaceCard;

    /// <summary>
    /// The Notification is handed to TinyJson whole, so its field names become the JSON keys that
    /// JsonUtility matches on the peer.
    /// </summary>
    public async Task ServerRPC_ShowNotification(Notification notification)
    {
        string convertToJson = JsonWriter.ToJson(notification);
        await socket.SendMatchStateAsync(match.Id, ShowNotificationOpCode, convertToJson);
    }
    
    private void ClientRPC_ShowNotification(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var notification = JsonUtility.FromJson<Notification>(Encoding.UTF8.GetString(matchState.State));
            NakamaServer_OnShowNotification?.Invoke(notification);
        });
    }

    public async Task ServerRPC_PassTurn(TurnData turnData)
    {
        string convertToJson = JsonWriter.ToJson(turnData);
        await socket.SendMatchStateAsync(match.Id, SwitchTurnOpCode, convertToJson);
    }
    
    /// <summary>
    /// Updates the turn button icon first, then passes the decoded TurnData to TurnManager.GetTurn.
    /// ServerRPC_PassTurn does neither for the sender.
    /// </summary>
    private void ClientRPC_GetTurn(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            SwitchTurnButton.Instance.ChangeTurnIcon_Server();
            var turnData = JsonUtility.FromJson<TurnData>(Encoding.UTF8.GetString(matchState.State));
            TurnManager.Instance.GetTurn(turnData);
        });
    }
    
    /// <summary>
    /// Sent under literal opcode 23, which the switch routes to ClientRPC_GetSelectedHeroCardData
    /// on the peer.
    /// </summary>
    public async Task ServerRPC_PassSelectedHeroCardData(CardData cardData)
    {
        string convertToJson = JsonWriter.ToJson(cardData);
        await socket.SendMatchStateAsync(match.Id, 23, convertToJson);
    }
    
    private void ClientRPC_GetSelectedHeroCardData(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var cardData = JsonUtility.FromJson<CardData>(Encoding.UTF8.GetString(matchState.State));
            TurnManager.Instance.GetOpponentSelectedHeroCardData(cardData);
        });
    }

    /// <summary>
    /// Both sides run CardHolderManager.FlipCoin: this client first, then the peer when opcode 13
    /// arrives.
    /// </summary>
    public async Task ServerRPC_FlipCoin()
    {
        CardHolderManager.Instance.FlipCoin();
        await socket.SendMatchStateAsync(match.Id, FlipCoinOpCode, "");
    }
    
    private void ClientRPC_FlipCoin()
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            Debug.Log("roll dice opponent");
            CardHolderManager.Instance.FlipCoin();
        });
    }
    
    /// <summary>
    /// Seconds the peer waits before rolling the received coin result. It is set in the Inspector
    /// and is 0 when never set.
    /// </summary>
    public float waitTime;
    
    /// <summary>
    /// TinyJson writes a bare int, so the payload is only its digits; for example, 2 becomes the
    /// text 2.
    /// </summary>
    public async Task ServerRPC_GetDiceResult(int coinResult)
    {
        var convertToJson = JsonWriter.ToJson(coinResult);
        await socket.SendMatchStateAsync(match.Id, GetCoinResultOpCode, convertToJson);
    }

    /// <summary>
    /// Delays the roll by waitTime through a coroutine on this component, then parses the payload
    /// with Convert.ToInt16. Text that is not a number, or a value outside -32768 to 32767, throws
    /// inside the coroutine, and no roll happens.
    /// </summary>
    private void ClientRPC_Player2ReceiveDiceResult(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            StartCoroutine(CO_Player2ReceiveDiceResult());
            
            // Local coroutine that captures matchState from the enclosing handler, so the payload
            // is read only after the wait.
            IEnumerator CO_Player2ReceiveDiceResult()
            {
                yield return new WaitForSeconds(waitTime);
                var incomingDiceResult = Encoding.UTF8.GetString(matchState.State);
                
                PlaySceneManager.Instance.diceRollingCanvas.RollDice(Convert.ToInt16(incomingDiceResult));
            }
        });
    }
    
    public async Task ServerRPC_Combat()
    {
        await socket.SendMatchStateAsync(match.Id, HeroFightOpCode, "");
    }
    
    private void ClientRPC_Combat()
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
        });
    }
    
    /// <summary>
    /// Applies the new values locally before sending them. ChangedHealthValue is written from the
    /// sender's point of view.
    /// </summary>
    public async Task ServerRPC_ChangeHealth(ChangedHealthValue value)
    {
        HealthManager.Instance.ChangePlayersHealth(value.playersHealth);
        HealthManager.Instance.ChangeOpponentHealth(value.opponentsHealth);
        
        string convertToJson = JsonWriter.ToJson(value);
        await socket.SendMatchStateAsync(match.Id, ChangeHealthOpCode, convertToJson);
    }
    
    private void ClientRPC_ChangeHealth(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var incomingChangedHealthValue = JsonUtility.FromJson<ChangedHealthValue>(Encoding.UTF8.GetString(matchState.State));
            // The receiver swaps the two values, since it is the sender's opponent. If
            // playersHealth 20 and opponentsHealth 15 are sent, this client applies 15 to itself
            // and 20 to its opponent.
            HealthManager.Instance.ChangePlayersHealth(incomingChangedHealthValue.opponentsHealth);
            HealthManager.Instance.ChangeOpponentHealth(incomingChangedHealthValue.playersHealth);
        });
    }
    
    /// <summary>
    /// Unlike ServerRPC_ChangeHealth, the sender applies nothing locally here; only the peer's
    /// power displays change.
    /// </summary>
    public async Task ServerRPC_ChangeAttackNumber(ChangedPowerValue value)
    {
        string convertToJson = JsonWriter.ToJson(value);
        await socket.SendMatchStateAsync(match.Id, ChangeAttackNumberOpCode, convertToJson);
    }

    private void ClientRPC_ChangeAttackNumber(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var incomingChangedPowerValue = JsonUtility.FromJson<ChangedPowerValue>(Encoding.UTF8.GetString(matchState.State));
            // Swapped the same way as health: the sender's changedOpponentPowerValue drives this
            // client's playerPower, and its changedPlayerPowerValue drives opponentPower.
            CombatManager.Instance.playerPower.ChangePower(incomingChangedPowerValue.changedOpponentPowerValue);
            CombatManager.Instance.opponentPower.ChangePower(incomingChangedPowerValue.changedPlayerPowerValue);
        });
    }
    
    /// <summary>
    /// Uses the same fourteen-key, int-mapped dictionary as ServerRPC_PlaceCard, so the peer can
    /// read it with JsonUtility.
    /// </summary>
    public async Task ServerRPC_SpawnChainEffect(CardData cardData)
    {
        var cardToBeSend = new Dictionary<string, object>
        {
            { "cardType", (int)cardData.cardType },
            { "trait", cardData.trait.Select(t => (int)t).ToList() },
            { "element", (int)cardData.element },
            { "spellType", (int)cardData.spellType },
            { "name", cardData.name },
            { "id", cardData.id },
            { "parentName", cardData.parentName },
            { "isPlayer", cardData.isPlayer },
            { "userID", cardData.userID },
            { "power", cardData.power },
            { "spellSkill", cardData.spellSkill },
            { "mainSkill", cardData.mainSkill },
            { "subSkill", cardData.subSkill },
            { "health", cardData.health },
        };
        
        string convertToJson = JsonWriter.ToJson(cardToBeSend);
        await socket.SendMatchStateAsync(match.Id, SpawnChainEffectOpCode, convertToJson);
    }
    
    private void ClientRPC_SpawnChainEffect(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var cardData = JsonUtility.FromJson<CardData>(Encoding.UTF8.GetString(matchState.State));
            
            cardData.cardType = cardData.cardType;
            cardData.element = cardData.element;
            cardData.spellType = cardData.spellType;
            cardData.trait = cardData.trait.Select(t => t).ToList();
            
            // Rebuilds the sender's card name with CardName() and replaces each Player in it with
            // Enemy, giving the name of this client's copy of that card. GameObject.Find returns
            // null when no active object has that name, and the next line then throws.
            var cardName = cardData.CardName().Replace("Player", "Enemy");
            var cardObject = GameObject.Find(cardName);
            var card = cardObject.GetComponent<Card>();
            
            ChainManager.Instance.SpawnChainEffect(card);
        });
    }

    /// <summary>
    /// Sent under literal opcode 20 with an empty payload. Only the peer advances its phase in this
    /// call.
    /// </summary>
    public async Task ServerRPC_ProgressToNextPhase()
    {
        await socket.SendMatchStateAsync(match.Id, 20, "");
    }
    
    private void ClientRPC_ProgressToNextPhase()
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            TurnManager.Instance.ProgressToNextPhase();
        });
    }

    /// <summary>
    /// Literal opcode 21. TinyJson writes the bool as true or false, which Convert.ToBoolean on the
    /// peer parses.
    /// </summary>
    public async Task ServerRPC_CompletePhaseRequirements(bool complete)
    {
        string convertToJson = JsonWriter.ToJson(complete);
        await socket.SendMatchStateAsync(match.Id, 21, convertToJson);
    }
    
    private void ClientRPC_CompletePhaseRequirements(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var completePhase = Encoding.UTF8.GetString(matchState.State);
            
            // true marks the opponent's phase requirements complete, and false undoes that mark.
            // Text that is not a boolean makes Convert.ToBoolean throw FormatException.
            if (Convert.ToBoolean(completePhase))
            {
                TurnManager.Instance.phaseTransitionController.OpponentCompletePhaseRequirements();
            }
            else
            {
                TurnManager.Instance.phaseTransitionController.OpponentUndoCompletePhaseRequirements();
            }
        });
    }

    /// <summary>
    /// Both sides resolve the chain: this client at once, and the peer when literal opcode 22
    /// arrives.
    /// </summary>
    public async Task ServerRPC_ResolveChain()
    {
        GameManager.Instance.ResolveChain();
        await socket.SendMatchStateAsync(match.Id, 22, "");
    }
    
    private void ClientRPC_ResolveChain()
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            GameManager.Instance.ResolveChain();
        });
    }
    
    /// <summary>
    /// Same int-mapped dictionary as ServerRPC_PlaceCard. The peer passes the decoded card to
    /// playerCardManager.DestroyCard.
    /// </summary>
    public async Task ServerRPC_CardDie(CardData cardData)
    {
        var cardToDestroy = new Dictionary<string, object>
        {
            { "cardType", (int)cardData.cardType },
            { "trait", cardData.trait.Select(t => (int)t).ToList() },
            { "element", (int)cardData.element },
            { "spellType", (int)cardData.spellType },
            { "name", cardData.name },
            { "id", cardData.id },
            { "parentName", cardData.parentName },
            { "isPlayer", cardData.isPlayer },
            { "userID", cardData.userID },
            { "power", cardData.power },
            { "spellSkill", cardData.spellSkill },
            { "mainSkill", cardData.mainSkill },
            { "subSkill", cardData.subSkill },
            { "health", cardData.health },
        };
        
        string convertToJson = JsonWriter.ToJson(cardToDestroy);
        await socket.SendMatchStateAsync(match.Id, CardDieOpCode, convertToJson);
    }
    
    private void ClientRPC_CardDie(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var cardDataToDestroy = JsonUtility.FromJson<CardData>(Encoding.UTF8.GetString(matchState.State));
            
            cardDataToDestroy.cardType = cardDataToDestroy.cardType;
            cardDataToDestroy.element = cardDataToDestroy.element;
            cardDataToDestroy.spellType = cardDataToDestroy.spellType;
            cardDataToDestroy.trait = cardDataToDestroy.trait.Select(t => t).ToList();
            
            GameManager.Instance.playerCardManager.DestroyCard(cardDataToDestroy);
        });
    }
    
    /// <summary>
    /// The flag is sent as true or false. The peer sets the sender into attack state on true and
    /// defense state on false.
    /// </summary>
    public async Task ServerRPC_SetCombatState(bool isAttackState)
    {
        string convertToJson = JsonWriter.ToJson(isAttackState);
        await socket.SendMatchStateAsync(match.Id, SetCombatStateOpCode, convertToJson);
    }
    
    private void ClientRPC_SetCombatState(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var incomingIsAttackState = Encoding.UTF8.GetString(matchState.State);
            
            if (Convert.ToBoolean(incomingIsAttackState))
            {
                CombatManager.Instance.SetAttackState_Opponent();
            }
            else
            {
                CombatManager.Instance.SetDefenseState_Opponent();
            }
        });
    }
    
    /// <summary>
    /// This nested type named Debuff hides the global Debuff type inside this class, which is why
    /// its field names the global type with global::.
    /// </summary>
    public struct Debuff
    {
        public string cardName;
        public global::Debuff debuff;
    }

    public async Task ServerRPC_AddDebuffToOpponentHeroCard(Debuff debuff)
    {
        string convertToJson = JsonWriter.ToJson(debuff);
        await socket.SendMatchStateAsync(match.Id, AddDebuffToHeroCard, convertToJson);
    }
    
    private void ClientRPC_AddDebuffToOpponentHeroCard(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var debuff = JsonUtility.FromJson<Debuff>(Encoding.UTF8.GetString(matchState.State));
            
            // The sender names the card as an Enemy card from its own view. Replacing Enemy with
            // Player gives this client's own card, and the debuff is appended to that card's data.
            var reversedCardName = debuff.cardName.Replace("Enemy", "Player");
            var cardObject = GameObject.Find(reversedCardName);
            var card = cardObject.GetComponent<Card>();
            card.GetCardData().cardDebuffList.Add(debuff.debuff);
        });
    }

    /// <summary>
    /// Applies the amount to the local opponent health first, then sends the bare number. The peer
    /// applies the same amount to its own health.
    /// </summary>
    public async Task ServerRPC_DealDamageToOpponent(int amount)
    {
        HealthManager.Instance.ChangeOpponentHealth(amount);
        
        string convertToJson = JsonWriter.ToJson(amount);
        await socket.SendMatchStateAsync(match.Id, DealDamageToOpponentOpCode, convertToJson);
    }
    
    private void ClientRPC_DealDamageToOpponent(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            // Parsed with Convert.ToInt16, so the amount must fit -32768 to 32767. For example, 5
            // arrives as the text 5 and is applied as 5.
            var incomingDamage = Convert.ToInt16(Encoding.UTF8.GetString(matchState.State));
            HealthManager.Instance.ChangePlayersHealth(incomingDamage);
        });
    }

    /// <summary>
    /// The peer reads only the name from this CardData and looks the card up as a spell card.
    /// </summary>
    public async Task ServerRPC_FlipCard(CardData cardData)
    {
        string convertToJson = JsonWriter.ToJson(cardData);
        await socket.SendMatchStateAsync(match.Id, FlipCardOpCode, convertToJson);
    }
    
    private void ClientRPC_FlipCard(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var cardData = JsonUtility.FromJson<CardData>(Encoding.UTF8.GetString(matchState.State));
            
            // Prefixing SpellCard_Enemy_ to the sender's card name rebuilds the object name of the
            // opponent's spell card on this side. The flip then goes through that card's slot
            // visual.
            var reversedCardName = "SpellCard_Enemy_" + cardData.name;
            var cardObject = GameObject.Find(reversedCardName);
            
            var card = cardObject.GetComponent<Card>();
            
            card.slot.cardVisual.CardSprite().Flip();
        });
    }
    
    /// <summary>
    /// Sets regeneration on this client's own health, and the peer sets it on its opponent health,
    /// so both mark the same player. Nothing here turns the flag off.
    /// </summary>
    public async Task ServerRPC_AddRegen()
    {
        HealthManager.Instance.playerHealth.isRegenerating = true;
        await socket.SendMatchStateAsync(match.Id, AddRegen, "");
    }
    
    private void ClientRPC_AddRegen()
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            HealthManager.Instance.opponentHealth.isRegenerating = true;
        });
    }
    
    /// <summary>
    /// Same dictionary format as ServerRPC_PlaceCard. The peer hands the card to
    /// playerCardManager.CardTakeDamge.
    /// </summary>
    public async Task ServerRPC_CardTakeDamage(CardData cardData)
    {
        var cardToSend = new Dictionary<string, object>
        {
            { "cardType", (int)cardData.cardType },
            { "trait", cardData.trait.Select(t => (int)t).ToList() },
            { "element", (int)cardData.element },
            { "spellType", (int)cardData.spellType },
            { "name", cardData.name },
            { "id", cardData.id },
            { "parentName", cardData.parentName },
            { "isPlayer", cardData.isPlayer },
            { "userID", cardData.userID },
            { "power", cardData.power },
            { "spellSkill", cardData.spellSkill },
            { "mainSkill", cardData.mainSkill },
            { "subSkill", cardData.subSkill },
            { "health", cardData.health },
        };
        
        string convertToJson = JsonWriter.ToJson(cardToSend);
        await socket.SendMatchStateAsync(match.Id, CardTakeDamageOpCode, convertToJson);
    }
    
    private void ClientRPC_CardTakeDamage(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var cardDataToDamage = JsonUtility.FromJson<CardData>(Encoding.UTF8.GetString(matchState.State));
            
            cardDataToDamage.cardType = cardDataToDamage.cardType;
            cardDataToDamage.element = cardDataToDamage.element;
            cardDataToDamage.spellType = cardDataToDamage.spellType;
            cardDataToDamage.trait = cardDataToDamage.trait.Select(t => t).ToList();
            
            GameManager.Instance.playerCardManager.CardTakeDamge(cardDataToDamage);
        });
    }

    /// <summary>
    /// Same dictionary format. The peer routes the hunted card to playerCardManager.HuntCard.
    /// </summary>
    public async Task ServerRPC_HuntCard(CardData huntedCardData)
    {
        var cardToSend = new Dictionary<string, object>
        {
            { "cardType", (int)huntedCardData.cardType },
            { "trait", huntedCardData.trait.Select(t => (int)t).ToList() },
            { "element", (int)huntedCardData.element },
            { "spellType", (int)huntedCardData.spellType },
            { "name", huntedCardData.name },
            { "id", huntedCardData.id },
            { "parentName", huntedCardData.parentName },
            { "isPlayer", huntedCardData.isPlayer },
            { "userID", huntedCardData.userID },
            { "power", huntedCardData.power },
            { "spellSkill", huntedCardData.spellSkill },
            { "mainSkill", huntedCardData.mainSkill },
            { "subSkill", huntedCardData.subSkill },
            { "health", huntedCardData.health },
        };
        
        string convertToJson = JsonWriter.ToJson(cardToSend);
        await socket.SendMatchStateAsync(match.Id, HuntCardOpCode, convertToJson);
    }

    private void ClientRPC_HuntCard(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var cardDataToHunt = JsonUtility.FromJson<CardData>(Encoding.UTF8.GetString(matchState.State));


            cardDataToHunt.cardType = cardDataToHunt.cardType;
            cardDataToHunt.element = cardDataToHunt.element;
            cardDataToHunt.spellType = cardDataToHunt.spellType;
            cardDataToHunt.trait = cardDataToHunt.trait.Select(t => t).ToList();

            GameManager.Instance.playerCardManager.HuntCard(cardDataToHunt);
        });
    }

    /// <summary>
    /// Only the peer's view changes: it sets isProtected on its opponent health. This client sets
    /// nothing on its own health here.
    /// </summary>
    public async Task ServerRPC_SetProtect(bool protect)
    {
        string convertToJson = JsonWriter.ToJson(protect);
        await socket.SendMatchStateAsync(match.Id, SetProtectOpCode, convertToJson);
    }
    
    private void ClientRPC_SetProtect(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var incomingIsProtected = Encoding.UTF8.GetString(matchState.State);
            var isProtected = Convert.ToBoolean(incomingIsProtected);
            
            HealthManager.Instance.opponentHealth.isProtected = isProtected;
        });
    }

    /// <summary>
    /// Same dictionary format. Unlike the damage and hunt messages, the peer creates the card
    /// through opponentCardManager.
    /// </summary>
    public async Task ServerRPC_CreateCard(CardData cardData)
    {
        var cardToSend = new Dictionary<string, object>
        {
            { "cardType", (int)cardData.cardType },
            { "trait", cardData.trait.Select(t => (int)t).ToList() },
            { "element", (int)cardData.element },
            { "spellType", (int)cardData.spellType },
            { "name", cardData.name },
            { "id", cardData.id },
            { "parentName", cardData.parentName },
            { "isPlayer", cardData.isPlayer },
            { "userID", cardData.userID },
            { "power", cardData.power },
            { "spellSkill", cardData.spellSkill },
            { "mainSkill", cardData.mainSkill },
            { "subSkill", cardData.subSkill },
            { "health", cardData.health },
        };
        
        string convertToJson = JsonWriter.ToJson(cardToSend);
        await socket.SendMatchStateAsync(match.Id, CreateCardOpCode, convertToJson);
    }
    
    private void ClientRPC_CreateCard(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var cardDataToCreate = JsonUtility.FromJson<CardData>(Encoding.UTF8.GetString(matchState.State));
            
            cardDataToCreate.cardType = cardDataToCreate.cardType;
            cardDataToCreate.element = cardDataToCreate.element;
            cardDataToCreate.spellType = cardDataToCreate.spellType;
            cardDataToCreate.trait = cardDataToCreate.trait.Select(t => t).ToList();
            
            GameManager.Instance.opponentCardManager.CreateCard(cardDataToCreate);
        });
    }

    public struct SummonHeroCard
    {
        public string cardName;
    }
    
    /// <summary>
    /// The sender swaps Player for Enemy here, so the peer passes the received name straight to
    /// opponentCardManager.SummonHeroCard.
    /// </summary>
    public async Task ServerRPC_SummonHeroCard(string cardName)
    {
        var convertToStruct = new SummonHeroCard
        {
            cardName = cardName.Replace("Player", "Enemy"),
        };

        var convertToJson = JsonWriter.ToJson(convertToStruct);
        await socket.SendMatchStateAsync(match.Id, SummonHeroOpCode, convertToJson);
    }
    
    private void ClientRPC_SummonHeroCard(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var heroCardNameFromServer = JsonUtility.FromJson<SummonHeroCard>(Encoding.UTF8.GetString(matchState.State));
            GameManager.Instance.opponentCardManager.SummonHeroCard(heroCardNameFromServer.cardName);
        });
    }
    
    /// <summary>
    /// The whole holder is written by TinyJson. The peer defers its use until Play_Scene is ready.
    /// </summary>
    public async Task ServerRPC_SendShuffledDeck(CardDataListHolder cardDataListHolder)
    {
        string convertToJson = JsonWriter.ToJson(cardDataListHolder);
        await socket.SendMatchStateAsync(match.Id, SendDeckOpCode, convertToJson);
    }

    private void ClientRPC_GetShuffledDeck(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var cardDataListHolder = JsonUtility.FromJson<CardDataListHolder>(Encoding.UTF8.GetString(matchState.State));
            // Decoding happens at once; only the GameManager call waits, running from the
            // AfterSceneLoad coroutine.
            UnityMainThreadDispatcher.Instance().RunOnMainThread(AfterSceneLoad(() => GameManager.Instance.GetCardDataListHolderFromServer(cardDataListHolder)));
        });
    }

    // Play_Scene loads at the start of the next frame: the deck or heroes that come with the start of the match wait for it.
    private static IEnumerator AfterSceneLoad(Action action)
    {
        yield return null;
        action();
    }
    
    public async Task ServerRPC_SendHeroData(PlayerHeroCardData playerHeroCardData)
    {
        string convertToJson = JsonWriter.ToJson(playerHeroCardData);
        await socket.SendMatchStateAsync(match.Id, SendHeroCardDataOpCode, convertToJson);
    }
    
    private void ClientRPC_GetHeroData(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var heroData = JsonUtility.FromJson<PlayerHeroCardData>(Encoding.UTF8.GetString(matchState.State));
            UnityMainThreadDispatcher.Instance().RunOnMainThread(AfterSceneLoad(() => GameManager.Instance.GetHeroCardDataListFromServer(heroData)));
        });
    }

    public struct CardChangeSubText
    {
        public string cardName;
        public int value;
    }
    
    /// <summary>
    /// Converts the name to the peer's view, Player to Enemy, before sending. It travels with the
    /// int value in the CardChangeSubText struct.
    /// </summary>
    public async Task ServerRPC_CardChangeSubText(CardData cardData, int value)
    {
        var convertToStruct = new CardChangeSubText
        {
            cardName = cardData.CardName().Replace("Player", "Enemy"),
            value = value
        };
        
        string convertToJson = JsonWriter.ToJson(convertToStruct);
        await socket.SendMatchStateAsync(match.Id, CardChangeSubTextOpCode, convertToJson);
    }
    
    private void ClientRPC_CardChangeSubText(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var convertFromJson = JsonUtility.FromJson<CardChangeSubText>(Encoding.UTF8.GetString(matchState.State));
            // Passes the struct unchanged to playerCardManager.CardChangeSubText, with the name
            // already mirrored by the sender.
            CardHolderManager.Instance.playerCardManager.CardChangeSubText(convertFromJson);
        });
    }
    
    public async Task ServerRPC_SpawnAttackPopup(SpawnAttackPowerPopup data)
    {
        string convertToJson = JsonWriter.ToJson(data);
        await socket.SendMatchStateAsync(match.Id, SpawnAttackPopupOpCode, convertToJson);
    }
    
    private void ClientRPC_SpawnAttackPopup(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var convertFromJson = JsonUtility.FromJson<SpawnAttackPowerPopup>(Encoding.UTF8.GetString(matchState.State));
            
            PlaySceneManager.Instance.SpawnAttackPowerPopup(convertFromJson);
        });
    }
    
    public async Task ServerRPC_ShowResult()
    {
        await socket.SendMatchStateAsync(match.Id, ShowResultOpCode, "");
    }
    
    /// <summary>
    /// Calls ShowResult with true whatever the payload holds, since the message carries no data.
    /// </summary>
    private void ClientRPC_ShowResult()
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            UIManager.Instance.ShowResult(true);
        });
    }

    /// <summary>
    /// Source and target are object names from the sender's view. The receiver flips each between
    /// Player and Enemy.
    /// </summary>
    public struct TargetChoosing
    {
        public string source;
        public string target;
    }
    
    public async Task ServerRPC_ChooseTarget(TargetChoosing targetChoosing)
    {
        string convertToJson = JsonWriter.ToJson(targetChoosing);
        await socket.SendMatchStateAsync(match.Id, ChooseTargetOpCode, convertToJson);
    }
    
    private void ClientRPC_ChooseTarget(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var convertFromJson = JsonUtility.FromJson<TargetChoosing>(Encoding.UTF8.GetString(matchState.State));
            
            // A name containing Player has each Player replaced by Enemy, and any other name has
            // each Enemy replaced by Player; for example, Card_Player_A becomes Card_Enemy_A. Both
            // objects must be found, or GetComponent throws.
            var source = convertFromJson.source.Contains("Player") ? GameObject.Find(convertFromJson.source.Replace("Player", "Enemy")).GetComponent<Card>() : GameObject.Find(convertFromJson.source.Replace("Enemy", "Player")).GetComponent<Card>();
            var target = convertFromJson.target.Contains("Player") ? GameObject.Find(convertFromJson.target.Replace("Player", "Enemy")).GetComponent<Card>() : GameObject.Find(convertFromJson.target.Replace("Enemy", "Player")).GetComponent<Card>();

            // Only a source card that implements ITarget reacts, by receiving the mirrored target.
            // Any other source is ignored after both lookups.
            if (source is ITarget playerSpell)
            {
                Debug.Log($"Source: {source.name} || Target: {target.name}");
                playerSpell.ClientRPC_ChooseTarget(target);
            }
        });
    }
    
    /// <summary>
    /// A list of card names. JsonUtility reads the List&lt;string&gt; field back on the peer.
    /// </summary>
    public struct Discard
    {
        public List<string> discardCards;
    }
    
    public async Task ServerRPC_Discard(Discard discard)
    {
        string convertToJson = JsonWriter.ToJson(discard);
        await socket.SendMatchStateAsync(match.Id, DiscardOpCode, convertToJson);
    }
    
    /// <summary>
    /// DiscardManager receives the names exactly as sent, with no Player and Enemy swap in this
    /// handler.
    /// </summary>
    private void ClientRPC_Discard(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var convertFromJson = JsonUtility.FromJson<Discard>(Encoding.UTF8.GetString(matchState.State));

            DiscardManager.Instance.DiscardFromServer(convertFromJson);
        });
    }
    
    /// <summary>
    /// Same dictionary format. The peer runs PerformEffect on its own copy of this card.
    /// </summary>
    public async Task ServerRPC_Activate(CardData cardData)
    {
        var cardToSend = new Dictionary<string, object>
        {
            { "cardType", (int)cardData.cardType },
            { "trait", cardData.trait.Select(t => (int)t).ToList() },
            { "element", (int)cardData.element },
            { "spellType", (int)cardData.spellType },
            { "name", cardData.name },
            { "id", cardData.id },
            { "parentName", cardData.parentName },
            { "isPlayer", cardData.isPlayer },
            { "userID", cardData.userID },
            { "power", cardData.power },
            { "spellSkill", cardData.spellSkill },
            { "mainSkill", cardData.mainSkill },
            { "subSkill", cardData.subSkill },
            { "health", cardData.health },
        };
        
        string convertToJson = JsonWriter.ToJson(cardToSend);
        await socket.SendMatchStateAsync(match.Id, ActivateOpCode, convertToJson);
    }
    
    private void ClientRPC_Activate(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var cardToActivate = JsonUtility.FromJson<CardData>(Encoding.UTF8.GetString(matchState.State));

            cardToActivate.cardType = cardToActivate.cardType;
            cardToActivate.element = cardToActivate.element;
            cardToActivate.spellType = cardToActivate.spellType;
            cardToActivate.trait = cardToActivate.trait.Select(t => t).ToList();
            // The sender's isPlayer is overwritten with false before CardName() builds the name.
            // This is used here in place of the text swap the other handlers use.
            cardToActivate.isPlayer = false;
            
            var cardName = cardToActivate.CardName();
            var cardObject = GameObject.Find(cardName);
            var card = cardObject.GetComponent<Card>();
            
            card.PerformEffect();
        });
    }

    /// <summary>
    /// Same dictionary format. The peer sends the matching card's slot back to hand through
    /// ResetToHand_FromServer.
    /// </summary>
    public async Task ServerRPC_ResetToHand(CardData cardData)
    {
        var cardToSend = new Dictionary<string, object>
        {
            { "cardType", (int)cardData.cardType },
            { "trait", cardData.trait.Select(t => (int)t).ToList() },
            { "element", (int)cardData.element },
            { "spellType", (int)cardData.spellType },
            { "name", cardData.name },
            { "id", cardData.id },
            { "parentName", cardData.parentName },
            { "isPlayer", cardData.isPlayer },
            { "userID", cardData.userID },
            { "power", cardData.power },
            { "spellSkill", cardData.spellSkill },
            { "mainSkill", cardData.mainSkill },
            { "subSkill", cardData.subSkill },
            { "health", cardData.health },
        };
        
        string convertToJson = JsonWriter.ToJson(cardToSend);
        await socket.SendMatchStateAsync(match.Id, ResetToHandOpCode, convertToJson);
    }
    
    private void ClientRPC_ResetToHand(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var cardToReset = JsonUtility.FromJson<CardData>(Encoding.UTF8.GetString(matchState.State));

            cardToReset.cardType = cardToReset.cardType;
            cardToReset.element = cardToReset.element;
            cardToReset.spellType = cardToReset.spellType;
            cardToReset.trait = cardToReset.trait.Select(t => t).ToList();
            // As in ClientRPC_Activate, isPlayer is forced to false before CardName() builds the
            // lookup name.
            cardToReset.isPlayer = false;
            
            var cardName = cardToReset.CardName();
            var cardObject = GameObject.Find(cardName);
            var card = cardObject.GetComponent<Card>();
            
            card.slot.ResetToHand_FromServer();
        });
    }
}
