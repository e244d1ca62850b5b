/*
 * Sets up one side of a card match and keeps it in step with the other side. Two seconds after
 * Start, it fills five hero slots from GameManager's first or second hero list, chosen by this
 * object's name. It spawns hand cards from GameManager's per-side card lists and stamps each copy
 * with a side, an id and, when NakamaServer exists, a player name. Handlers such as DestroyCard,
 * CardTakeDamge, HuntCard and SendEvent_OpponentPlayCard take CardData for an action made on the
 * other side. They swap Player and Enemy in the card's name, find the GameObject with that name
 * and apply the action to it. The two index counters serve as both the next list index and the new
 * card's id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EditorAttributes;
using Cards;
using UnityEngine;

public class CardManager : MonoBehaviour
{
    public bool isTesting;
    
    [Header("Card Data holders")] 
    public CardInitializer[] heroCardInitializers;
    /// <summary>
    /// Read by CheckIfAllHeroDied, which counts the entries whose isDead is set.
    /// </summary>
    public List<HeroCard> heroCards;
    
    /// <summary>
    /// cardSpawnedAtFirstRound sets how many spawn-and-draw passes each DrawAtFirstRound method
    /// makes.
    /// </summary>
    [Header("Spawning cards")]
    private const int cardSpawnedAtFirstRound = 5;
    /// <summary>
    /// Parent under which CreateCard and both spawn methods instantiate every new card prefab.
    /// </summary>
    public Transform deck;
    public Transform cardHolder;
    /// <summary>
    /// SpawnCard_Player and SpawnCard_Opponent both append to this one list, and each DrawCard
    /// method indexes it with its own side's counter minus one.
    /// </summary>
    public List<Slot> inHandCards;
    public GameObject cardInitializer;
    
    /// <summary>
    /// Each counter is the next index into its side's GameManager card list and the id given to the
    /// card built from that entry; a SpawnCard method raises its counter by one for each card.
    /// </summary>
    [Space]
    public int playerCurrentCardIndex; 
    public int opponentCurrentCardIndex;


    
    [Space]
    public Transform tempHolder;


    /// <summary>
    /// Signature for OnOpponentPlayCard listeners, which receive the played card's data.
    /// </summary>
    public delegate void OpponentPlayCardDelegate(CardData cardData);
    public event OpponentPlayCardDelegate OnOpponentPlayCard;
    /// <summary>
    /// Raised through CardManager_OnPlayCard with EventArgs.Empty.
    /// </summary>
    public event EventHandler OnPlayCard;
    
    #region Monobehavior Functions

    /// <summary>
    /// Counters reset to 0 at once, but hero setup waits 2000 ms; async void means nothing awaits
    /// this method and its exceptions are not returned to a caller.
    /// </summary>
    async void Start()
    {
        playerCurrentCardIndex = 0;
        opponentCurrentCardIndex = 0;
        await Task.Delay(2000);
        InitializeHeroCard();
    }

    /// <summary>
    /// Counts hero cards marked dead, and only when that count equals five does it show the result
    /// with false and then await the server RPC; being async void, callers do not wait for the RPC.
    /// </summary>
    public async void CheckIfAllHeroDied()
    {
        int deadHeroCards = 0; 
        foreach(HeroCard card in heroCards){
            if (card.isDead){
                deadHeroCards++;
            }
        }

        if (deadHeroCards == 5){
            UIManager.Instance.ShowResult(false);
            await NakamaServer.Instance.ServerRPC_ShowResult();
        }
    }

    void InitializeHeroCard(){
        // The GameObject's name picks the side. That exact name uses heroCardDataFirst with
        // isPlayer true; any other name falls through to heroCardDataSecond with isPlayer false.
        // Both loops read five entries, so both lists and heroCardInitializers need at least five.
        if (this.name == "=====Green_Side=====")
        {
            for (int i = 0; i < 5; i++){
                CardData card = GameManager.Instance.heroCardDataFirst[i].cardData;
                // Builds a new CardData from each field of the stored entry, so isPlayer is set on
                // the new object rather than assigned on the stored one.
                var cardData = new CardData{
                    cardType = card.cardType,
                    trait = card.trait,
                    element = card.element,
                    name = card.name,
                    inGameName =  card.inGameName,
                    description = card.description,
                    id = card.id,
                    parentName = card.parentName,
        
                    isPlayer = true,
                    userID = card.userID,
        
                    power = card.power, 
                    spellSkill = card.spellSkill,
                    spellType = card.spellType,
                    mainSkill = card.mainSkill,
                    subSkill = card.subSkill,
                    health  = card.health,
                    cardDebuffList = card.cardDebuffList,
                    showCancelButton = card.showCancelButton,
                    showConfirmButton = card.showConfirmButton,
                    flipWhenPlayed = card.flipWhenPlayed
                };

                heroCardInitializers[i].InitializeHeroCard(cardData);
            }
            // Returning here keeps the second-side loop from also running over the same
            // initializers.
            return;
        }
        for (int i = 0; i < 5; i++){
            Cards.CardData card = GameManager.Instance.heroCardDataSecond[i].cardData;
            var cardData = new CardData{
                cardType = card.cardType,
                trait = card.trait,
                element = card.element,
                name = card.name,
                inGameName =  card.inGameName,
                description = card.description,
                id = card.id,
                parentName = card.parentName,

                isPlayer = false,
                userID = card.userID,

                power = card.power, 
                spellSkill = card.spellSkill,
                spellType = card.spellType,
                mainSkill = card.mainSkill,
                subSkill = card.subSkill,
                health  = card.health,
                cardDebuffList = card.cardDebuffList,
                showCancelButton = card.showCancelButton,
                showConfirmButton = card.showConfirmButton,
                flipWhenPlayed = card.flipWhenPlayed
            };

            heroCardInitializers[i].InitializeHeroCard(cardData);
        }
    }
    
    #endregion

    #region Card Management

    public void CreateCard(CardData cardData){
        // The prefab's first child holds the CardInitializer and the Slot, and its anchored
        // position is zeroed so the card starts at the deck's anchor.
        var newCardInitializer = Instantiate(cardInitializer, deck).transform.GetChild(0).GetComponent<CardInitializer>();
        var newSlot = newCardInitializer.GetComponent<Slot>();
        newCardInitializer.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        
        // The copy is always marked as the opponent's card and given players[1]'s name, so
        // NakamaServer's list must hold at least two players. Unlike the spawn methods, it keeps
        // the incoming id and does not add the slot to inHandCards.
        var newCardData = new CardData
        {
            isPlayer = false,
            userID = NakamaServer.Instance.playerList.players[1].playerName,
            id = cardData.id, 
            cardType = cardData.cardType, trait = cardData.trait, element = cardData.element, name = cardData.name, parentName = cardData.parentName,
            inGameName = cardData.inGameName, description = cardData.description,
            showConfirmButton = cardData.showConfirmButton, showCancelButton = cardData.showCancelButton, flipWhenPlayed = cardData.flipWhenPlayed,
        
            power = cardData.power, 
           
            spellSkill = cardData.spellSkill, spellType = cardData.spellType, 
            mainSkill = cardData.mainSkill, subSkill = cardData.subSkill, health  = cardData.health, 
            cardDebuffList = cardData.cardDebuffList
        };
        
        newCardInitializer.InitializeInHand(newCardData);
        newSlot.GetDrawn();
    }

    public void SummonHeroCard(string cardName){
        // Finds the card by the exact name given. It moves the card's slot 35 local units down,
        // runs the slot's OnSelectHeroCard callback with that slot and stores the card in
        // CombatManager as the extra opponent-selected hero.
        HeroCard heroCard = GameObject.Find(cardName).GetComponent<HeroCard>();
        Debug.Log($"Summoned card: {heroCard}");
        heroCard.slot.transform.localPosition += Vector3.up * -35f;
        heroCard.slot.OnSelectHeroCard.Invoke(heroCard.slot);
        CombatManager.Instance.additionalOpponentSelectedHeroCard = heroCard;
    }

    /// <summary>
    /// Runs five spawn-and-draw passes with a 250 ms wait after each. Being async void, it returns
    /// to the caller at the first await, and the fifth card comes about 1000 ms after the call.
    /// </summary>
    public async void DrawAtFirstRound_Player(){
        for (int i = 0; i < cardSpawnedAtFirstRound; i++){
            SpawnCard_Player();
            DrawCard_Player();
            await Task.Delay(250);
        }
    }
    public async void DrawAtFirstRound_Opponent(){
        for (int i = 0; i < cardSpawnedAtFirstRound; i++){
            SpawnCard_Opponent();
            DrawCard_Opponent();
            await Task.Delay(250);
        }
    }

    /// <summary>
    /// Each ButtonField attribute names the method run by a button drawn in the inspector.
    /// </summary>
    [SerializeField, ButtonField("SpawnAndDraw_Player")] private EditorAttributes.Void te;
    [SerializeField, ButtonField("DrawAtFirstRound_Player")] private EditorAttributes.Void spawnCardButton;
    public void SpawnAndDraw_Player(){SpawnCard_Player(); DrawCard_Player();}
    
    /// <summary>
    /// Spawn must run first. After SpawnCard_Player raises playerCurrentCardIndex from 0 to 1, this
    /// draws inHandCards[0], the card just added.
    /// </summary>
    void DrawCard_Player(){inHandCards[playerCurrentCardIndex - 1].GetDrawn();}
    void SpawnCard_Player()
    {
        // Data is read before the increment, so the first spawn uses list entry 0 and gets id 0;
        // the increment then points at the next entry.
        CardData currentCardDataPlayer = GetCardData_Player();
        playerCurrentCardIndex++;
        var newCardInitializer = Instantiate(cardInitializer, deck).transform.GetChild(0).GetComponent<CardInitializer>();
        newCardInitializer.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        newCardInitializer.InitializeInHand(currentCardDataPlayer);
        inHandCards.Add(newCardInitializer.GetComponent<Slot>());
    }

    
    [SerializeField, ButtonField("DrawAtFirstRound_Opponent")] private EditorAttributes.Void spawnOpponentCardButton;
    [SerializeField, ButtonField("DrawAtFirstRound_Player")] private EditorAttributes.Void drawFirst;
    public void SpawnAndDraw_Opponent(){SpawnCard_Opponent(); DrawCard_Opponent();}

    /// <summary>
    /// Indexes the same inHandCards list the player side fills, using opponentCurrentCardIndex
    /// minus one.
    /// </summary>
    void DrawCard_Opponent(){inHandCards[opponentCurrentCardIndex - 1].GetDrawn();}
    void SpawnCard_Opponent()
    {
        CardData cardDataEnemy = GetCardData_Opponent();
        opponentCurrentCardIndex++;
        var newCardInitializer = Instantiate(cardInitializer, deck).transform.GetChild(0).GetComponent<CardInitializer>();
        newCardInitializer.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        newCardInitializer.InitializeInHand(cardDataEnemy);
        inHandCards.Add(newCardInitializer.GetComponent<Slot>());
    }

    /// <summary>
    /// Copies every field of entry playerCurrentCardIndex from cardDataListFirst. It then sets
    /// isPlayer to true and id to the current index, and sets userID to players[0]'s name only when
    /// NakamaServer exists; otherwise the stored userID is kept.
    /// </summary>
    CardData GetCardData_Player(){
        var cardSO = GameManager.Instance.cardDataListFirst[playerCurrentCardIndex].cardData;
        
        var cardData = new CardData()
        {
            cardType = cardSO.cardType, trait = cardSO.trait, element = cardSO.element, name = cardSO.name, 
            inGameName = cardSO.inGameName, description = cardSO.description, id = cardSO.id, parentName = cardSO.parentName,

            isPlayer = cardSO.isPlayer,
            userID = cardSO.userID,
            
            power = cardSO.power, spellSkill = cardSO.spellSkill, spellType = cardSO.spellType,
            mainSkill = cardSO.mainSkill, subSkill = cardSO.subSkill, health  = cardSO.health, 
            cardDebuffList = cardSO.cardDebuffList,

            showCancelButton = cardSO.showCancelButton,
            showConfirmButton = cardSO.showConfirmButton,
            flipWhenPlayed = cardSO.flipWhenPlayed
        };

        cardData.isPlayer = true;
        cardData.id = playerCurrentCardIndex;
        if (NakamaServer.Instance != null){
            cardData.userID = NakamaServer.Instance.playerList.players[0].playerName;   
        }
        

        return cardData;
    }
    /// <summary>
    /// Mirrors GetCardData_Player for cardDataListSecond, with isPlayer false, id from
    /// opponentCurrentCardIndex and userID from players[1].
    /// </summary>
    CardData GetCardData_Opponent(){
        var cardSO = GameManager.Instance.cardDataListSecond[opponentCurrentCardIndex].cardData;
        
        var cardData = new CardData()
        {
            cardType = cardSO.cardType, trait = cardSO.trait, element = cardSO.element, name = cardSO.name, 
            inGameName = cardSO.inGameName, description = cardSO.description, id = cardSO.id, parentName = cardSO.parentName,
            
            isPlayer = cardSO.isPlayer,
            userID = cardSO.userID,
            
            power = cardSO.power, spellSkill = cardSO.spellSkill, spellType = cardSO.spellType,
            mainSkill = cardSO.mainSkill, subSkill = cardSO.subSkill, health  = cardSO.health, 
            cardDebuffList = cardSO.cardDebuffList,
            
            showCancelButton = cardSO.showCancelButton,
            showConfirmButton = cardSO.showConfirmButton,
            flipWhenPlayed = cardSO.flipWhenPlayed
        };

        cardData.isPlayer = false;
        cardData.id = opponentCurrentCardIndex;
        if (NakamaServer.Instance != null){
            cardData.userID = NakamaServer.Instance.playerList.players[1].playerName;   
        }
        
        return cardData;
    }

    public async void DestroyCard(CardData cardData){
        // The incoming card names its local mirror. For a player card, Player is swapped for
        // Enemy; for any other card, Enemy is swapped for Player. The object with that name then
        // runs its Card's Die.
        var opponentName = cardData.isPlayer ? CardDataConverter.CardName(cardData).Replace("Player", "Enemy") :CardDataConverter.CardName(cardData).Replace("Enemy", "Player");
        var card = GameObject.Find(opponentName).GetComponent<Card>();
        await card.Die();
    }

    public async void CardTakeDamge(CardData cardData){

        // Ignores events for cards whose userID is players[0]'s name, the name GetCardData_Player
        // stamps on this side's own cards, so only the mirrored card takes the hit. The check is
        // skipped when NakamaServer is absent.
        if (NakamaServer.Instance != null && cardData.userID == NakamaServer.Instance.playerList.players[0].playerName){
            return;
        }

        var opponentName = cardData.isPlayer ? CardDataConverter.CardName(cardData).Replace("Player", "Enemy") :CardDataConverter.CardName(cardData).Replace("Enemy", "Player");
        // If no GameObject has the mirrored name, GameObject.Find returns null and GetComponent
        // throws here.
        var card = GameObject.Find(opponentName).GetComponent<HeroCard>();
        Debug.Log(card);
        await card.TakeDamage(-1);
    }
    
    public async void CardChangeSubText(NakamaServer.CardChangeSubText data){
    
        // Unlike the other handlers, this uses the name as sent, with no Player/Enemy swap.
        var card = GameObject.Find(data.cardName).GetComponent<HeroCard>();
        Debug.Log(card,this.gameObject);

        card.slot.cardVisual.CardSprite().ShowSubText(data.value);
    }

    public async void HuntCard(CardData cardData){
        Debug.Log($" ===================== HUNT CARDS ======================");
        // Uses the same own-card filter and name swap as CardTakeDamge, then calls GetHunted on
        // the mirrored HeroCard.
        if (NakamaServer.Instance != null && cardData.userID == NakamaServer.Instance.playerList.players[0].playerName){
            return;
        }

        var opponentName = cardData.isPlayer ? CardDataConverter.CardName(cardData).Replace("Player", "Enemy") :CardDataConverter.CardName(cardData).Replace("Enemy", "Player");
        var card = GameObject.Find(opponentName).GetComponent<HeroCard>();
        Debug.Log(card);
        card.GetHunted();
    }

    public void SendEvent_OpponentPlayCard(CardData cardData){
        Debug.Log($" ===================== OPPONENT PLAY CARD ======================");

        // This local cardHolder hides the field; the target holder is the object named by the
        // card's parentName with Player changed to Enemy.
        var cardHolder = GameObject.Find(cardData.parentName.Replace("Player", "Enemy")).GetComponent<CardHolder>();
        
        // Only the Player-to-Enemy direction is applied, so the name changes only if it contains
        // Player.
        var opponentName = CardDataConverter.CardName(cardData).Replace("Player", "Enemy");
        Debug.Log(opponentName);
        
        var card = GameObject.Find(opponentName).GetComponent<Card>();
        // Moves the found card's slot into that holder through GetDroppedToNewParent_Server.
        card.slot.GetDroppedToNewParent_Server(cardHolder);
    }

    public void CardManager_OnPlayCard() => OnPlayCard?.Invoke(this, EventArgs.Empty);

    #endregion
}
