// What Play_Scene holds: the cameras, the managers, both sides (heroes, hand, holders, graveyard, health, power),
// the turn, timer, dice, chain, skill popup and card detail UI, the deck, and the prefabs the play scripts instantiate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class PlayScene
{
    public static void Build()
    {
        GameObject mainCamera = Scenes.Root("Main Camera");
        // The MainCamera tag is what Camera.main looks for. Card_Camera below gets no tag, so
        // Camera.main never returns it.
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        Scenes.Set(mainCamera.AddComponent<CameraMovement>(), "moveDuration", 0.5f);
        GameObject cardCamera = Scenes.Root("Card_Camera");
        cardCamera.AddComponent<Camera>();

        // Prefabs: active objects under a holder that is never activated, so that only their clones wake.
        GameObject prefabs = Scenes.Root("Prefabs", true);
        // This single CardVisual is the visual reference for the Card prefab and, through Side,
        // for all ten hero slots of both sides, because Container stores the same object in each
        // Slot.
        CardVisual visualPrefab = Visual("CardVisual", prefabs);
        // Container returns the Slot on the inner Card object. Going up to its parent makes the
        // prefab the whole tagged container, built as a plain card with isChampion false.
        GameObject cardPrefab = Container("Card", prefabs, visualPrefab, false).transform.parent.gameObject;
        // The chain mark prefab gets its own Canvas and Image. ChainFace goes on a Mark text under
        // it and shows the name of that text's parent.
        GameObject chainObject = Scenes.Ui("ChainEffect", prefabs);
        chainObject.AddComponent<Canvas>();
        ChainEffect chainPrefab = chainObject.AddComponent<ChainEffect>();
        Scenes.Set(chainPrefab, "image", chainObject.AddComponent<Image>());
        Scenes.Text(chainObject, "Mark").gameObject.AddComponent<ChainFace>();
        // The attack power popup prefab wires its text and image fields to children of its own
        // object.
        AttackPowerPopup popupPrefab = Scenes.Ui<AttackPowerPopup>("AttackPowerPopup", prefabs);
        Scenes.Set(popupPrefab, "text", Scenes.Text(popupPrefab.gameObject, "Text"));
        Scenes.Set(popupPrefab, "image", Scenes.Ui<Image>("AttackPowerPopup_Image", popupPrefab.gameObject));

        GameObject canvas = Scenes.Root("Canvas", true);
        canvas.AddComponent<Canvas>();
        // Board, Hand_Reset_Section and Card_Deal_Section each get an Image and then a behaviour
        // on that same object. Their fields are not set here.
        Scenes.Ui<Image>("Board", canvas).gameObject.AddComponent<Shakeable>();
        Scenes.Ui<Image>("Hand_Reset_Section", canvas).gameObject.AddComponent<HandResetSection>();
        Scenes.Ui<Image>("Card_Deal_Section", canvas).gameObject.AddComponent<CardDealSection>();
        Scenes.Ui<NumberSection>("Number_Section", canvas);
        // The side string is matched exactly against "Player" inside Side, so "Enemy" gives the
        // opponent setup. The string also ends every object name, as in "Hand (Enemy)".
        Side player = new Side("=====Green_Side=====", "Player", canvas, cardPrefab, visualPrefab);
        Side opponent = new Side("=====Red_Side=====", "Enemy", canvas, cardPrefab, visualPrefab);

        UIManager ui = Scenes.Ui<UIManager>("UIManager", canvas);
        Scenes.Set(ui, "textMeshProUGUI", Scenes.Text(ui.gameObject, "Text"));
        GameObject result = Scenes.Ui("Result", ui.gameObject);
        CanvasGroup resultGroup = result.AddComponent<CanvasGroup>();
        // The result group starts at alpha 0, so the result panel is invisible until its alpha is
        // raised.
        resultGroup.alpha = 0;
        Scenes.Set(ui, "result", resultGroup);
        Scenes.Set(ui, "resultText", Scenes.Text(result, "Text"));

        GameObject switchObject = Scenes.Ui("SwitchTurnButton", canvas);
        switchObject.AddComponent<Button>();
        switchObject.AddComponent<CanvasGroup>();
        SwitchTurnButton switchButton = switchObject.AddComponent<SwitchTurnButton>();
        Scenes.Set(switchButton, "text", Scenes.Text(switchObject, "Text"));
        GameObject turnIcon = Scenes.Ui("Turn_Icon", switchObject);
        // The icon holder and both icons go to SwitchTurnButton as separate fields, with the icons
        // nested under the holder.
        Scenes.Set(switchButton, "turnIcon", turnIcon.transform);
        Scenes.Set(switchButton, "playerTurnIcon", Scenes.Ui<Image>("Player_Turn_Icon", turnIcon));
        Scenes.Set(switchButton, "opponentTurnIcon", Scenes.Ui<Image>("Opponent_Turn_Icon", turnIcon));
        Scenes.Set(switchButton, "playerTurnState", Scenes.Text(switchObject, "PlayerState"));
        Scenes.Set(switchButton, "opponentTurnState", Scenes.Text(switchObject, "OpponentState"));
        TurnIndicator indicator = Scenes.Ui<Image>("Turn_Indicator", canvas).gameObject.AddComponent<TurnIndicator>();
        Scenes.Set(indicator, "red", new Color32(255, 0, 0, 255));
        Scenes.Set(indicator, "black", new Color32(0, 0, 0, 255));
        Timer timer = Scenes.Ui<Timer>("Timer", canvas);
        Scenes.Set(timer, "fill", Scenes.Ui<Image>("Timer_Fill", timer.gameObject));

        TurnStateManager turnState = Scenes.Ui<TurnStateManager>("Turn_State", canvas);
        Scenes.Set(turnState, "playerTurnStateHolderTransform", Scenes.Ui("Player_Turn_State", turnState.gameObject).transform);
        Scenes.Set(turnState, "opponentTurnStateHolderTransform", Scenes.Ui("Opponent_Turn_State", turnState.gameObject).transform);
        GameObject turnStateSlot = Scenes.Ui("Turn_State_Slot", turnState.gameObject);
        Scenes.Set(turnState, "turnStateSlot", turnStateSlot.transform);
        // The turn state icon is a separate CardVisual that Visual builds inside its slot, not the
        // shared visual prefab. It also gets a CanvasGroup.
        CardVisual turnStateIcon = Visual("Turn_State_Icon", turnStateSlot);
        turnStateIcon.gameObject.AddComponent<CanvasGroup>();
        Scenes.Set(turnState, "turnStateIcon", turnStateIcon);

        GameObject notification = Scenes.Ui("NotificationText", canvas);
        notification.AddComponent<CanvasGroup>();
        Scenes.Text(notification, "Text");
        notification.AddComponent<NotificationText>();

        // Chain_Section is only a location: ChainManager later uses its RectTransform as the area
        // where chain marks spawn.
        GameObject chainSection = Scenes.Ui("Chain_Section", canvas);

        GameObject diceObject = Scenes.Ui("DiceRollingCanvas", canvas);
        diceObject.AddComponent<CanvasGroup>();
        DiceRollingCanvas dice = diceObject.AddComponent<DiceRollingCanvas>();
        Scenes.Set(dice, "background", Scenes.Ui<Image>("Dice_Background", diceObject));
        Scenes.Set(dice, "playerDiceSlot", Dice("Player_Dice", diceObject));
        Scenes.Set(dice, "opponentDiceSlot", Dice("Opponent_Dice", diceObject));
        // Loads six sprites, JALDALIX-card-1 to JALDALIX-card-6, so index 0 holds the sprite for
        // 1. A missing file leaves null at its index, because Resources.Load returns null rather
        // than throwing.
        Scenes.Set(dice, "numberCardSprites", Enumerable.Range(1, 6).Select(i => Resources.Load<Sprite>("Number_Cards/JALDALIX-card-" + i)).ToArray());

        GameObject popupObject = Scenes.Ui("SkillPopupCanvas", canvas);
        popupObject.AddComponent<CanvasGroup>();
        SkillPopupCanvas popup = popupObject.AddComponent<SkillPopupCanvas>();
        Scenes.Set(popup, "heroCardImage", Scenes.Ui<Image>("SkillPopup_Image", popupObject));
        // The main and sub skill boxes differ only in the sub flag, which sets the box's skill
        // type to Sub.
        Scenes.Set(popup, "mainSkillBox", SkillBox("SkillPopup_MainSkill", popupObject, false));
        Scenes.Set(popup, "subSkillBox", SkillBox("SkillPopup_SubSkill", popupObject, true));
        GameObject confirmObject = Scenes.Ui("ConfirmButton", popupObject);
        confirmObject.AddComponent<Button>();
        confirmObject.AddComponent<CanvasGroup>();
        ConfirmButton confirm = confirmObject.AddComponent<ConfirmButton>();
        Scenes.Set(confirm, "disabledIcon", Scenes.Ui<Image>("ConfirmButton_Disabled", confirmObject));
        Scenes.Set(confirm, "text", Scenes.Text(confirmObject, "Text"));
        Scenes.Set(popup, "confirmButton", confirm);
        GameObject cancelObject = Scenes.Ui("CancelButton", popupObject);
        cancelObject.AddComponent<Button>();
        cancelObject.AddComponent<CanvasGroup>();
        // Cancel, like confirm, has a Button and a CanvasGroup, and it is stored in the
        // cancelButton field through a ResetButton component.
        Scenes.Set(popup, "cancelButton", cancelObject.AddComponent<ResetButton>());

        GameObject keywordObject = Scenes.Ui("KeywordPopup", canvas);
        keywordObject.AddComponent<CanvasGroup>();
        KeywordPopup keywordPopup = keywordObject.AddComponent<KeywordPopup>();
        Scenes.Set(keywordPopup, "text", Scenes.Text(keywordObject, "Text"));
        GameObject detailObject = Scenes.Ui("CardDetail", canvas);
        detailObject.AddComponent<CanvasGroup>();
        CardDetail detail = detailObject.AddComponent<CardDetail>();
        // The Button covers the whole detail object, so a click anywhere on it calls detail.Hide.
        detailObject.AddComponent<Button>().onClick.AddListener(detail.Hide);
        Scenes.Set(detail, "cardElementImage", Scenes.Ui<Image>("CardDetail_Element", detailObject));
        Scenes.Set(detail, "cardName", Scenes.Text(detailObject, "Name"));
        Scenes.Set(detail, "cardDescription", Scenes.Text(detailObject, "Description"));
        Scenes.Set(detail, "cardImage", Scenes.Ui<Image>("CardDetail_Image", detailObject));
        // Both detail skill boxes get a KeywordHighlighter linked to the shared keyword popup. The
        // skill popup's boxes above get none.
        foreach (SkillBoxInformation box in new[] { SkillBox("CardDetail_MainSkill", detailObject, false), SkillBox("CardDetail_SubSkill", detailObject, true) })
        {
            // The field is chosen from the object name: CardDetail_MainSkill ends with MainSkill
            // and goes to mainSkillBox, and CardDetail_SubSkill goes to subSkillBox.
            Scenes.Set(detail, box.name.EndsWith("MainSkill") ? "mainSkillBox" : "subSkillBox", box);
            // GetChild(0) is the box's first child. The highlighter sits there and reads that
            // object's TMP_Text, so tmpText is null if that child has no text component.
            KeywordHighlighter highlighter = box.transform.GetChild(0).gameObject.AddComponent<KeywordHighlighter>();
            highlighter.tmpText = box.transform.GetChild(0).GetComponent<TMP_Text>();
            highlighter.keywordPopup = keywordPopup;
        }

        GameObject managers = Scenes.Root("Managers");
        GameObject turnObject = Scenes.Ui("TurnManager", managers);
        // PhaseTransitionController shares the TurnManager's object, so GetComponent on either one
        // finds the other.
        turnObject.AddComponent<PhaseTransitionController>();
        TurnManager turnManager = turnObject.AddComponent<TurnManager>();
        CombatManager combat = Scenes.Ui<CombatManager>("CombatManager", managers);
        // The combat and health managers take each side's PowerNumber and PlayerHealth as built
        // inside Side.
        combat.playerPower = player.power;
        combat.opponentPower = opponent.power;
        HealthManager health = Scenes.Ui<HealthManager>("HealthManager", managers);
        health.playerHealth = player.health;
        health.opponentHealth = opponent.health;
        ChainManager chain = Scenes.Ui<ChainManager>("ChainManager", managers);
        // ChainManager gets the prefab held under the inactive Prefabs root, with the chain
        // section as its spawn area.
        chain.chainEffect = chainPrefab;
        chain.chainEffectSpawnSection = (RectTransform)chainSection.transform;
        GameManager game = Scenes.Ui<GameManager>("GameManager", managers);
        game.turnManager = turnManager;
        game.chainManager = chain;
        game.playerCardManager = player.cards;
        game.opponentCardManager = opponent.cards;
        // The starting deck list comes from Deck and is built fresh on each Build call.
        game.cardDataListFirst = Deck();
        PlaySceneManager play = Scenes.Ui<PlaySceneManager>("PlaySceneManager", managers);
        play.attackPowerPopup = popupPrefab;
        play.diceRollingCanvas = dice;
        play.chainManager = chain;
        CardHolderManager holders = Scenes.Ui<CardHolderManager>("CardHolderManager", managers);
        holders.playerCardManager = player.cards;
        holders.playerHand = player.hand;
        holders.opponentCardManager = opponent.cards;
        holders.opponentHand = opponent.hand;
        holders.playerNumberCardHolder = player.numberHolder;
        // The opponent's number holder goes into the field named opponentCardHolder, alongside
        // playerNumberCardHolder.
        holders.opponentCardHolder = opponent.numberHolder;
        holders.playerSpellCardHolder = player.spellHolder;
        holders.opponentSpellCardHolder = opponent.spellHolder;
        GraveyardManager graveyards = Scenes.Ui<GraveyardManager>("GraveyardManager", managers);
        graveyards.playerGraveyard = player.graveyard;
        graveyards.opponentGraveyard = opponent.graveyard;
        // These four managers are created with no field set here.
        Scenes.Ui<RoundManager>("RoundManager", managers);
        Scenes.Ui<DiscardManager>("DiscardManager", managers);
        Scenes.Ui<EffectVisualManager>("EffectVisualManager", managers);
        Scenes.Ui<SpellPhaseManager>("SpellPhaseManager", managers);

        // Prefabs is not in this list, so nothing beneath it runs Awake or Update while it is held
        // as a template.
        foreach (GameObject root in new[] { mainCamera, cardCamera, canvas, managers })
        {
            root.SetActive(true);
        }
    }

    // One side of the table: its CardManager with five hero slots, the hand, the holders, graveyard, health and power.
    private class Side
    {
        public readonly CardManager cards;
        public readonly Hand hand;
        public readonly CardHolder numberHolder;
        public readonly CardHolder spellHolder;
        public readonly Graveyard graveyard;
        public readonly PlayerHealth health;
        public readonly PowerNumber power;

        public Side(string name, string side, GameObject canvas, GameObject cardPrefab, CardVisual visualPrefab)
        {
            // Only the exact string Player counts as the local side, and any other text builds the
            // opponent layout.
            bool isPlayer = side == "Player";
            GameObject root = Scenes.Ui(name, canvas);
            cards = root.AddComponent<CardManager>();
            cards.cardInitializer = cardPrefab;
            // Builds five hero slots, Hero_Slot_1 (side) to Hero_Slot_5 (side), each a champion
            // container. GetComponent finds the CardInitializer that Container put on the same
            // inner Card object as the Slot.
            cards.heroCardInitializers = Enumerable.Range(1, 5).Select(i => Container($"Hero_Slot_{i} ({side})", root, visualPrefab, true).GetComponent<CardInitializer>()).ToArray();
            cards.deck = Scenes.Ui($"Deck ({side})", root).transform;
            cards.tempHolder = Scenes.Ui($"Temp ({side})", root).transform;
            // Card visuals go under the canvas itself rather than under the side's root, with hero
            // and hand groups made beneath them.
            cards.cardHolder = Scenes.Ui($"Card_Visuals ({side})", canvas).transform;
            Scenes.Ui($"Hero_Visuals ({side})", cards.cardHolder.gameObject);
            Scenes.Ui($"Hand_Visuals ({side})", cards.cardHolder.gameObject);

            GameObject handObject = Scenes.Ui($"Hand ({side})", root);
            // The hand object carries the Slot tag, the same tag Container gives card containers.
            handObject.tag = "Slot";
            hand = handObject.AddComponent<Hand>();
            hand.isPlayer = isPlayer;
            // Only the player's hand gets the spread and shrink image and a HandTest component.
            // The opponent's hand has neither.
            if (isPlayer)
            {
                Scenes.Set(hand, "spreadShrinkButton", Scenes.Ui<Image>("Hand_Section", handObject));
                handObject.AddComponent<HandTest>();
            }
            numberHolder = Holder($"NumberCardHolder ({side})", root, isPlayer, CardHolderType.Num);
            spellHolder = Holder($"SpellCardHolder ({side})", root, isPlayer, CardHolderType.Spell);
            graveyard = Scenes.Ui<Graveyard>($"Graveyard ({side})", root);

            health = Scenes.Ui<PlayerHealth>(isPlayer ? "Player_Health" : "Opponent_Health", root);
            TextMeshProUGUI current = Scenes.Text(health.gameObject, "Current");
            // Both sides start at 30. The text and the health field are set to the same value, so
            // they must change together if the starting health changes.
            current.text = "30";
            Scenes.Set(health, "currentHealth", current);
            Scenes.Set(health, "changedHealth", Scenes.Text(health.gameObject, "Changed"));
            health.health = 30;
            health.canPlaySpell = true;
            GameObject info = Scenes.Ui(isPlayer ? "Player_Info" : "Opponent_Info", root);
            Scenes.Text(info, "Name");
            // PlayerInfo's isPlayer flag tells the two info objects apart.
            Scenes.Set(info.AddComponent<PlayerInfo>(), "isPlayer", isPlayer);
            GameObject powerObject = Scenes.Ui(isPlayer ? "Player_Power" : "Opponent_Power", root);
            // The power object gets a TextMeshProUGUI before PowerNumber is added to the same
            // object.
            powerObject.AddComponent<TextMeshProUGUI>();
            power = powerObject.AddComponent<PowerNumber>();
        }

        private static CardHolder Holder(string name, GameObject parent, bool isPlayer, CardHolderType type)
        {
            CardHolder holder = Scenes.Ui<CardHolder>(name, parent);
            // isPlayer goes in through a named field and cardHolderType is set directly. A side's
            // two holders differ only in name and type.
            Scenes.Set(holder, "isPlayer", isPlayer);
            holder.cardHolderType = type;
            return holder;
        }
    }

    // A card slot: a container (tagged "Slot") holding the card object with Slot, CardInitializer and its face.
    private static Slot Container(string name, GameObject parent, CardVisual visualPrefab, bool isChampion)
    {
        GameObject container = Scenes.Ui(name, parent);
        container.tag = "Slot";
        container.AddComponent<Image>();
        GameObject cardObject = Scenes.Ui("Card", container);
        cardObject.AddComponent<Image>();
        Slot slot = cardObject.AddComponent<Slot>();
        // Every slot made here points at the visual passed in, so they all share one CardVisual
        // object instead of each holding its own.
        slot.cardVisual = visualPrefab;
        // isChampion is true for hero slots and false for the Card prefab.
        Scenes.Set(slot, "isChampion", isChampion);
        cardObject.AddComponent<CardInitializer>();
        // CardFace sits on a Face text under the card object, so its transform.parent is that
        // object, and it reads the Card component there.
        Scenes.Ui<TextMeshProUGUI>("Face", cardObject).gameObject.AddComponent<CardFace>();
        return slot;
    }

    // A card's look: the shadow, the shake and tilt parents, and the sprite with its back, border and texts.
    private static CardVisual Visual(string name, GameObject parent)
    {
        GameObject go = Scenes.Ui(name, parent);
        go.AddComponent<Canvas>();
        CardVisual visual = go.AddComponent<CardVisual>();
        // Shadow is a sibling of the shake parent, so moving the shake or tilt parents moves the
        // sprite but not the shadow.
        visual.shadow = (RectTransform)Scenes.Ui<Image>("Shadow", go).transform;
        GameObject shake = Scenes.Ui("ShakeParent", go);
        // The nesting runs root, ShakeParent, TiltParent, CardSprite, so a shake and a tilt
        // combine on the sprite.
        GameObject tilt = Scenes.Ui("TiltParent", shake);
        GameObject spriteObject = Scenes.Ui("CardSprite", tilt);
        spriteObject.AddComponent<Image>();
        spriteObject.AddComponent<Canvas>();
        CardSprite sprite = spriteObject.AddComponent<CardSprite>();
        Scenes.Set(sprite, "backImage", Scenes.Ui<Image>("CardSprite_Back", spriteObject));
        Scenes.Set(sprite, "border", Scenes.Ui<Image>("CardSprite_Border", spriteObject));
        Scenes.Set(sprite, "healthText", Scenes.Text(spriteObject, "Health"));
        Scenes.Set(sprite, "numberCardTrait", Scenes.Text(spriteObject, "Trait"));
        Scenes.Set(sprite, "subText", Scenes.Text(spriteObject, "SubText"));
        Scenes.Set(visual, "cardSprite", sprite);
        Scenes.Set(visual, "shakeParent", shake.transform);
        Scenes.Set(visual, "tiltParent", tilt.transform);
        // Each Visual call makes one new CurveParameters and gives it to both playerCurve and
        // opponentCurve, so the two fields share one object.
        CurveParameters curve = ScriptableObject.CreateInstance<CurveParameters>();
        // Keyframes built from only a time and a value have flat tangents. Positioning therefore
        // rises from 0 to a peak of 1 at t = 0.5 and falls back to 0 at t = 1.
        curve.positioning = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        // Rotation eases from 1 at t = 0 to -1 at t = 1, passing 0 at t = 0.5.
        curve.rotation = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, -1));
        Scenes.Set(visual, "playerCurve", curve);
        Scenes.Set(visual, "opponentCurve", curve);
        // Each pair names a float field of CardVisual, so a misspelt name is caught only at run
        // time, not by the compiler.
        foreach ((string field, float value) in new[] { ("followSpeed", 30f), ("rotationAmount", 20f), ("rotationSpeed", 20f), ("tiltSpeed", 20f), ("scaleEnter", 1.45f), ("scaleExit", 1.35f) })
        {
            Scenes.Set(visual, field, value);
        }
        return visual;
    }

    // A die of the dice canvas: a slot whose card (a Slot with its own visual) shows the number rolled.
    private static RectTransform Dice(string name, GameObject parent)
    {
        GameObject diceSlot = Scenes.Ui(name + "_Slot", parent);
        GameObject die = Scenes.Ui(name, diceSlot);
        // Each die builds its own Visual inside it instead of using the shared prefab, so the two
        // dice do not share a CardVisual.
        die.AddComponent<Slot>().cardVisual = Visual(name + "_Visual", die);
        // The returned transform is the die's parent slot, and that is the RectTransform
        // DiceRollingCanvas stores.
        return (RectTransform)diceSlot.transform;
    }

    private static SkillBoxInformation SkillBox(string name, GameObject parent, bool sub)
    {
        GameObject go = Scenes.Ui(name, parent);
        go.AddComponent<CanvasGroup>();
        SkillBoxInformation box = go.AddComponent<SkillBoxInformation>();
        Scenes.Set(box, "contentText", Scenes.Text(go, "Text"));
        if (sub)
        {
            // SkillType is a non-public nested enum found by reflection. If no such nested type
            // exists, GetNestedType gives null and Enum.Parse throws ArgumentNullException. If the
            // enum has no member Sub, Enum.Parse throws ArgumentException. Main boxes keep the
            // field's default value.
            Scenes.Set(box, "skillType", Enum.Parse(typeof(SkillBoxInformation).GetNestedType("SkillType", BindingFlags.NonPublic), "Sub"));
        }
        return box;
    }

    // The deck Play_Scene gives GameManager: every number card twice (so two 1s of a trait can meet for a sub skill)
    // and every spell that is not a created card once.
    private static List<CardScriptableObjects> Deck()
    {
        // Each trait gives powers 1 to 6, each listed twice: NumberCard_<trait>_1 twice, then _2
        // twice, and so on up to 6. That makes 12 number cards per trait, with traits in
        // Enum.GetNames order.
        IEnumerable<string> numbers = Enum.GetNames(typeof(Cards.Trait)).SelectMany(trait => Enumerable.Range(1, 6).Select(power => $"NumberCard_{trait}_{power}")).SelectMany(card => new[] { card, card });
        // Spells are the concrete SpellCard subclasses whose names do not end in CreatedCard, one
        // of each, sorted by name and placed after all number cards.
        IEnumerable<string> spells = typeof(SpellCard).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(SpellCard)) && !t.IsAbstract && !t.Name.EndsWith("CreatedCard")).Select(t => t.Name).OrderBy(n => n);
        // Every name becomes a ScriptableObjects/ asset load. A missing asset stays in the list as
        // null, so the length is always 12 per trait plus the spell count.
        return numbers.Concat(spells).Select(n => Resources.Load<CardScriptableObjects>("ScriptableObjects/" + n)).ToList();
    }
}

// What the screen draws of a card (sprites are blank here), for `show`: the card's name, a hero's health,
// "selected" when it is raised as a combat hero, and "face down" for a spell on the table that shows its back.
public class CardFace : MonoBehaviour
{
    private void Update()
    {
        // The text sits under the card object. With no Card on the parent, the text is left as it
        // was.
        Card card = transform.parent.GetComponent<Card>();
        if (card != null)
        {
            // A spell counts as face down only when it is out of the hand and its sprite's Image
            // is disabled, so a spell in hand never does.
            bool back = card is SpellCard && !card.slot.cardVisual.inHand && !card.slot.cardVisual.CardSprite().GetComponent<Image>().enabled;
            // For example, a hero whose object is named A, with 12 health and raised for combat,
            // reads "A health 12 selected".
            GetComponent<TMP_Text>().text = card.name + (card is HeroCard ? " health " + card.cardData.health : "") + (card.slot.GetCombatState() ? " selected" : "") + (back ? " face down" : "");
        }
    }
}

// What the screen draws of a chain mark, for `show`: its name ("Effect_# 1").
public class ChainFace : MonoBehaviour
{
    private void Update()
    {
        // The text is rewritten every frame from the parent's object name, so a rename of the
        // chain mark shows at once.
        GetComponent<TMP_Text>().text = transform.parent.name;
    }
}
