/*
 * Implements a hero with two skills, each gated by CardHolderManager. The main skill summons
 * another living allied hero into combat, and the sub skill creates a protection card in the
 * player's hand. The chosen hero is also stored in CombatManager: a local pick goes to
 * additionalPlayerSelectedHeroCard and a pick received from the server goes to
 * additionalOpponentSelectedHeroCard. SummonAnotherHero reads whichever selection matches this
 * card's owner. PassCondition checks each usable skill: the main skill needs at least one hero and
 * the sub skill needs three Earth heroes.
 */
using System.Threading.Tasks;
using UnityEngine;

public class SonDaNhan : HeroCard, ITarget
{
    public System.Collections.Generic.List<Card> target { get; set; }
    public int targetCount { get; set; }
    protected override void Start()
    {
        targetCount = 1;
        target = new System.Collections.Generic.List<Card>(targetCount);
    }
    protected override bool PassCondition()
    {
        // Both checks can apply; when both skills are usable, both conditions must pass.
        if (CardHolderManager.Instance.PlayerCanUseMainSkill())
        {
            if (GameManager.Instance.playerCardManager.heroCards.Count < 1)
                return false;
        }
        if (CardHolderManager.Instance.PlayerCanUseSubSkill())
        {
            // Example: heroes with elements Earth, Earth, Fire give a count of 2, which blocks the
            // sub skill; a third Earth hero makes it 3, which passes.
            int earthHeroPlayerControlled = 0;
            foreach (HeroCard heroCard in GameManager.Instance.playerCardManager.heroCards)
            {
                if (heroCard.cardData.element == Cards.Element.Earth)
                    earthHeroPlayerControlled++;
            }
            if (earthHeroPlayerControlled < 3)
                return false;
        }
        return true;
    }
    public override void GetTargeted(Card source)
    {

    }
    public void StartChoosingTarget()
    {
        Debug.Log("Start choosing target");
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this, true, true);
    }
    public async Task ChooseTarget(Card card)
    {
        if (!IsTargetValid(card))
            return;
        target.Clear();
        target.Add((HeroCard)card);
        // Index 0
        CombatManager.Instance.additionalPlayerSelectedHeroCard = (HeroCard)card;
        NakamaServer.TargetChoosing targetChoosingData = new NakamaServer.TargetChoosing()
        {
            source = this.name,
            target = target[0].name
        };
        await NakamaServer.Instance.ServerRPC_ChooseTarget(targetChoosingData);
    }
    public void ClientRPC_ChooseTarget(Card card)
    {
        target.Clear();
        target.Add((HeroCard)card);
        // Index 1
        CombatManager.Instance.additionalOpponentSelectedHeroCard = (HeroCard)card;
    }
    public bool IsTargetValid(Card card)
    {
        // Rejects non-hero cards, this card itself, opponent cards and dead heroes.
        if (card is not HeroCard || card == this || card.cardData.isPlayer == false || card.isDead)
        {
            Notification notification = new Notification
            {
                description = "You can only summon another alive allied hero"
            };
            NotificationText.Instance.ShowNormal(notification);
            return false;
        }
        if (target.Count != 0) // While choosing target, this card doesn't glow
            target[0].slot.cardVisual.CardSprite().HideGlow();

        SkillPopupCanvas.Instance.DisplayTarget(card);
        return true;
    }
    public override async Task PerformEffect()
    {
        if (!CanPerform())
            return;
        await base.PerformEffect();
        // Both skills can run in one effect, with the summon first and the protection card second.
        if (cardData.isPlayer ? CardHolderManager.Instance.PlayerCanUseMainSkill() : CardHolderManager.Instance.OpponentCanUseMainSkill())
            SummonAnotherHero();
        if (cardData.isPlayer ? CardHolderManager.Instance.PlayerCanUseSubSkill() : CardHolderManager.Instance.OpponentCanUseSubSkill())
            await CreateProtectionField();
        await ShowVisual_SendToServer();
    }
    private void SummonAnotherHero()
    {
        // Precondition: the matching selection was set by ChooseTarget or ClientRPC_ChooseTarget
        // before this runs.
        HeroCard chosenCard = cardData.isPlayer ? CombatManager.Instance.additionalPlayerSelectedHeroCard : CombatManager.Instance.additionalOpponentSelectedHeroCard;
        if (cardData.isPlayer)
        {
            // Only the player's side sets isSpecialCase before the slot selection is invoked.
            GameManager.Instance.isSpecialCase = true;
            // The player's slot is raised 35 units and the opponent's is lowered 35, mirroring
            // each other.
            chosenCard.slot.transform.localPosition += Vector3.up * 35;
            // Invoking OnSelectHeroCard runs the same handlers as selecting the slot by hand.
            chosenCard.slot.OnSelectHeroCard.Invoke(chosenCard.slot);
        }
        else
        {
            chosenCard.slot.transform.localPosition += Vector3.up * -35;
            chosenCard.slot.OnSelectHeroCard.Invoke(chosenCard.slot);
        }
    }
    private async Task CreateProtectionField()
    {
        // Only the owning client creates the card; the other side is told through
        // ServerRPC_CreateCard.
        if (this.cardData.isPlayer == false)
            return;
        CardManager cardManager = GameManager.Instance.playerCardManager;
        var cardInitializer = Object.Instantiate(cardManager.cardInitializer, cardManager.deck).transform.GetChild(0).GetComponent<CardInitializer>();
        var slot = cardInitializer.GetComponent<Slot>();
        cardInitializer.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        // Initialize Data
        var cardData = Resources.Load<CardScriptableObjects>(path: $"ScriptableObjects/SonDaNhanCreatedCard").cardData;
        // Built the same way as the card NguuGiacVuong creates, but from the SonDaNhanCreatedCard
        // template and with id 98.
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
            id = 98, // 98 means the random card that shouldn't be saved
            isPlayer = true
        };

        cardInitializer.InitializeInHand(api_cardData);
        slot.GetDrawn();
        await NakamaServer.Instance.ServerRPC_CreateCard(api_cardData);
    }
}
