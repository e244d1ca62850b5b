/*
 * Implements a hero whose effect creates a new card in the player's hand from the
 * NguuGiacVuongCreatedCard resource and reports it to the server. PerformEffect runs the base
 * effect, creates the card and then sends the visual. The new card's data is built field by field
 * from the template, tagged with the first listed player's name, id 99 and isPlayer true.
 */
using System.Threading.Tasks;
using UnityEngine;

public class NguuGiacVuong : HeroCard
{
    protected override bool PassCondition()
    {
        return true;
    }
    public override async Task PerformEffect()
    {
        if (!CanPerform())
            return;
        await base.PerformEffect();
        await CreateAProtectionCardFor3Rounds();
        await ShowVisual_SendToServer();
    }
    private async Task CreateAProtectionCardFor3Rounds()
    {
        // The opponent's copy creates nothing; the card is made only on the owning client and
        // shared through ServerRPC_CreateCard.
        if(this.cardData.isPlayer == false) 
            return;
        CardManager cardManager = GameManager.Instance.playerCardManager;
        // Instantiates the card prefab under the deck and takes the CardInitializer from its first
        // child; the Slot is read from that same object.
        var cardInitializer = Object.Instantiate(cardManager.cardInitializer, cardManager.deck).transform.GetChild(0).GetComponent<CardInitializer>();
        var slot = cardInitializer.GetComponent<Slot>();
        cardInitializer.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        // Initialize Data
        var cardData = Resources.Load<CardScriptableObjects>(path: $"ScriptableObjects/NguuGiacVuongCreatedCard").cardData;
        // Builds a new CardData from the template's fields and marks it as the player's card.
        Cards.CardData api_cardData = new Cards.CardData()
        {
            cardType = cardData.cardType,
            trait = cardData.trait,
            element = cardData.element,
            name = cardData.name,
            parentName = cardData.parentName,
            power = cardData.power,
            spellSkill = cardData.spellSkill,
            spellType = cardData.spellType,
            mainSkill = cardData.mainSkill,
            subSkill = cardData.subSkill,
            health = cardData.health,
            cardDebuffList = cardData.cardDebuffList,
            userID = NakamaServer.Instance.playerList.players[0].playerName,
            id = 99, // 99 means the random card that shouldn't be saved
            isPlayer = true
        };

        // The card is placed in hand and drawn locally before the server call, so it appears
        // without waiting for the round trip.
        cardInitializer.InitializeInHand(api_cardData);               
        slot.GetDrawn();
        await NakamaServer.Instance.ServerRPC_CreateCard(api_cardData);
    }
    public override void GetTargeted(Card source)
    {
    }
    public override async Task Die()
    {
        await base.Die();
    }
}
