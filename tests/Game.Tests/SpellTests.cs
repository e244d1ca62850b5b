/*
 * Plays two-client matches through typed input to check spells and hero skills on both screens.
 * ToSpellPhase starts a match and trades the PreCombat and NumberCard turns with the opponent,
 * dragging the given number cards. It returns the opponent once this client holds the turn in the
 * SpellCard phase. Give takes a card from the hand or creates and sends one, and OpponentHolds
 * waits until the other screen shows it before Drag plays it. OpponentPasses waits for the other
 * screen to show what a move sent, then hands the turn back, so each move here is paired with one
 * there.
 */
using System.Linq;
using Cards;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SpellTests
    {
        /// <summary>
        /// Ids for cards Give creates start at 90 and rise by one per card; the counter is static,
        /// so it carries on across every test in the class.
        /// </summary>
        private static int created = 90;

        /// <summary>
        /// Walks the hand's slots in child order, skipping empty slots and slots whose first child
        /// has no Card.
        /// </summary>
        private static Card[] Hand()
        {
            Transform hand = GameObject.Find("Hand (Player)").transform;
            return Enumerable.Range(0, hand.childCount).Select(i => hand.GetChild(i)).Where(slot => slot.childCount > 0).Select(slot => slot.GetChild(0).GetComponent<Card>()).Where(card => card != null).ToArray();
        }

        // The card in this player's hand, else one put there as a hero's created card is (SonDaNhan): made here,
        // drawn, and sent to the opponent (34), whose CardManager.CreateCard puts it in its "Enemy" hand.
        private static Card Give(string asset)
        {
            // Card names are reduced to asset names, e.g. NumberCard_Player_Demon_6 becomes
            // NumberCard_Demon_6 and SpellCard_Player_SongLoiKiem becomes SongLoiKiem; the first
            // match wins, so asking twice for a card still in hand returns the same card.
            Card dealt = Hand().FirstOrDefault(card => card.name.Replace("SpellCard_Player_", "").Replace("_Player_", "_") == asset);
            if (dealt != null)
            {
                return dealt;
            }
            CardManager cards = GameManager.Instance.playerCardManager;
            // A new card prefab is placed under the deck, and the initializer sits on its first
            // child, which also carries the Slot and Card used below.
            CardInitializer initializer = Object.Instantiate(cards.cardInitializer, cards.deck).transform.GetChild(0).GetComponent<CardInitializer>();
            CardData so = Resources.Load<CardScriptableObjects>("ScriptableObjects/" + asset).cardData;
            // A new CardData built field by field from the asset's, so id, owner and isPlayer can
            // be set here; unlike Table.Data it also copies flipWhenPlayed.
            CardData data = new CardData
            {
                cardType = so.cardType, trait = so.trait, element = so.element, name = so.name, power = so.power, spellType = so.spellType, spellSkill = so.spellSkill,
                mainSkill = so.mainSkill, subSkill = so.subSkill, health = so.health, cardDebuffList = so.cardDebuffList, showConfirmButton = so.showConfirmButton,
                showCancelButton = so.showCancelButton, flipWhenPlayed = so.flipWhenPlayed, userID = NakamaServer.Instance.playerList.players[0].playerName, id = created++, isPlayer = true,
            };
            // Initialized in hand, then drawn, then sent; the send is not awaited, and
            // OpponentHolds is what waits for it to arrive.
            initializer.InitializeInHand(data);
            initializer.GetComponent<Slot>().GetDrawn();
            _ = NakamaServer.Instance.ServerRPC_CreateCard(data);
            return initializer.GetComponent<Card>();
        }

        // Typed input through PreCombat (NgoCong here, AnLacTru there) and NumberCard (these number cards dragged here),
        // until this client has the turn in the SpellCard phase.
        private static Opponent ToSpellPhase(params string[] numbers)
        {
            Opponent opponent = Play.StartMatch();
            // Who holds the first turn decides who picks a hero first and who must pass back
            // afterwards.
            bool first = Play.MyTurn;
            if (!first)
            {
                // The opponent started, so it picks AnLacTru and passes before this client can
                // act.
                opponent.Type("click HeroCard_Player_AnLacTru", "click SwitchTurnButton");
                Play.Until(() => Play.MyTurn, 30);
            }
            Play.Type("click HeroCard_Player_NgoCong", "click SwitchTurnButton");
            if (first)
            {
                // This client started, so the opponent passes back once its screen shows the
                // PreCombat text, picking AnLacTru first.
                OpponentPasses(opponent, "UIManager", "UIManager_Text: ", "Phase: Tiền Tham chiến\nTurn: Người chơi", "click HeroCard_Player_AnLacTru");
            }
            Play.Until(() => TurnManager.Instance.currentPhase == Phase.NumberCard, 30);
            // NumberCard may open on the opponent's turn; it passes once its screen shows that
            // phase.
            if (!Play.MyTurn)
            {
                OpponentPasses(opponent, "UIManager", "UIManager_Text: ", "Phase: Lá số\nTurn: Người chơi");
            }
            // Each number card is given, waited for on the other screen, then dragged; the pause
            // lets its power and play settle before the next.
            foreach (string number in numbers)
            {
                Card card = Give(number);
                OpponentHolds(opponent, card);
                Drag(card);
                Play.Frames(1.5);
            }
            Play.Type("click SwitchTurnButton");
            Play.Until(() => !Play.MyTurn);
            // Passing may already move the game into the SpellCard phase, so the text the opponent
            // waits for follows the phase reached here.
            string phase = TurnManager.Instance.currentPhase == Phase.SpellCard ? "Hiệu ứng" : "Lá số";
            OpponentPasses(opponent, "UIManager", "UIManager_Text: ", $"Phase: {phase}\nTurn: Người chơi");
            // Both conditions are needed: the phase can change before the turn comes back, or the
            // turn can return while still in NumberCard.
            Play.Until(() => TurnManager.Instance.currentPhase == Phase.SpellCard && Play.MyTurn, 30);
            return opponent;
        }

        // Once these cards are drawn here and the opponent's hand shows them, which a card given here reaches only at the end
        // of its draw there, they can be played: played before, one would get back its in-hand state there.
        private static void OpponentHolds(Opponent opponent, params Card[] cards)
        {
            // A frame lets a just-given card start its draw before the other screen is read.
            Play.Frames(1);
            foreach (Card card in cards)
            {
                // The other screen names the card with Enemy in place of Player, e.g.
                // SpellCard_Enemy_GiaiChuThuat.
                opponent.Shows("Hand (Enemy)", "Face: ", card.cardData.CardName().Replace("Player", "Enemy"));
            }
        }

        // Once the opponent shows what this client's last move sent after passing the turn (so it has the turn),
        // it passes it back with the switch-turn button.
        private static void OpponentPasses(Opponent opponent, string name, string prefix, string value, params string[] first)
        {
            opponent.Shows(name, prefix, value);
            // The extra actions, such as picking a hero, run before the switch-turn click.
            opponent.Type(first.Append("click SwitchTurnButton").ToArray());
            Play.Until(() => Play.MyTurn, 30);
        }

        // The card in hand, where its twin (the deck holds two of each number card) may already be played.
        private static void Drag(Card card)
        {
            // The path is quoted because the hand's name holds a space.
            Play.Type($"drag \"Hand (Player)/{card.name}\" Card_Deal_Section");
        }

        private static bool PopupShown()
        {
            // The popup counts as shown while its CanvasGroup blocks raycasts.
            return Play.Find<CanvasGroup>("SkillPopupCanvas").blocksRaycasts;
        }

        private static string Note()
        {
            return Play.Text("NotificationText_Text");
        }

        [Fact]
        public void SpellsActByTypeOnBothClientsAndNoneWhileSpellsAreLocked()
        {
            using Opponent opponent = ToSpellPhase("NumberCard_Demon_6");
            Card burst = Give("SongLoiKiem"), counter = Give("PhaTuTran"), setup = Give("GiaiChuThuat"), continuous = Give("NguuGiacVuongCreatedCard");
            OpponentHolds(opponent, burst, counter, setup, continuous);

            // With spells locked the drag is refused; the lock is lifted at once so the later
            // drags can play.
            HealthManager.Instance.playerHealth.canPlaySpell = false;
            Drag(burst);
            HealthManager.Instance.playerHealth.canPlaySpell = true;
            Drag(counter);
            // PhaTuTran needs an opponent effect on the chain, and the chain is empty.
            Assert.Equal("Ngươi phải có trên 5 máu và cần có hiệu ứng của đối thủ để ngăn chặn", Note());
            Assert.True(burst.slot.cardVisual.inHand && counter.slot.cardVisual.inHand && Play.MyTurn);
            // The Demon 6 number card gave power 6; neither refused card changed it.
            Assert.Equal(6, CombatManager.Instance.playerPower.Power());

            // SongLoiKiem doubles 6 to 12, and playing it passes the turn.
            Drag(burst);
            Assert.Equal(12, CombatManager.Instance.playerPower.Power());
            Assert.False(Play.MyTurn);
            OpponentPasses(opponent, "Opponent_Power", "Opponent_Power: ", "12");

            Drag(setup);
            // A Setup card goes onto the table, not the chain, and shows face down on the other
            // screen.
            Assert.Empty(ChainManager.Instance.cardEffectsList);
            OpponentPasses(opponent, "SpellCardHolder (Enemy)", "Face: ", "SpellCard_Enemy_GiaiChuThuat face down");
            // A Setup card waits a round on the table: here, until the next Draw.
            Play.Type($"click {setup.name}");
            Assert.Equal("You must wait for 1 round to use this card", Note());
            Assert.False(PopupShown());
            // Past the next Draw the click opens the popup, and confirming chains the card and
            // turns it face up there.
            HeroSkillTests.AtPhase(setup, Phase.Draw);
            Play.Type($"click {setup.name}");
            Assert.True(PopupShown());
            Play.Type("click ConfirmButton");
            Assert.Equal(setup, ChainManager.Instance.cardEffectsList.Single());
            opponent.Shows("SpellCardHolder (Enemy)", "Face: ", "SpellCard_Enemy_GiaiChuThuat");
            OpponentPasses(opponent, "Chain_Section", "ChainEffect_Mark: ", "Effect_# 1");

            // A Continuous card acts as soon as it is played and passes the turn.
            Drag(continuous);
            Assert.True(HealthManager.Instance.playerHealth.isProtected);
            Assert.False(Play.MyTurn);
            opponent.WaitFor("Face: SpellCard_Enemy_NguuGiacVuongCreatedCard", () => opponent.Type("show \"SpellCardHolder (Enemy)\""), null, 15);
        }

        [Theory]
        [InlineData("NumberCard_Demon_6")]
        [InlineData("NumberCard_Demon_1", "NumberCard_Demon_1")]
        public void AHeroSkillWaitsForAValidTargetConfirmChainsItOnBothClientsAndCancelDoesNothing(params string[] numbers)
        {
            using Opponent opponent = ToSpellPhase(numbers);

            Play.Type("click HeroCard_Player_NgoCong");
            Assert.True(PopupShown());
            // The popup shows the skill that will be used: the main skill with a 6, the sub skill with two 1s.
            CardData ngoCong = Play.Find<Card>("HeroCard_Player_NgoCong").cardData;
            // One 6 selects the main skill and two 1s the sub skill.
            Assert.Equal(numbers.Length == 1 ? "Kĩ năng chính: " + ngoCong.mainSkill : "Kĩ năng phụ: " + ngoCong.subSkill, Play.Text("SkillPopup_MainSkill_Text"));
            // Cancel closes the popup without using the turn.
            Play.Type("click CancelButton");
            Assert.False(PopupShown());
            Assert.True(Play.MyTurn);

            Play.Type("click HeroCard_Player_NgoCong", "click ConfirmButton");
            // Confirming with no target is refused.
            Assert.Equal("Ngươi phải chọn mục tiêu", Note());
            Play.Type("click HeroCard_Enemy_AnLacTru");
            // An enemy hero is refused as target and nothing reaches the chain.
            Assert.Equal("Mục tiêu phải là tướng đồng minh", Note());
            Assert.Empty(ChainManager.Instance.cardEffectsList);
            // An ally is a valid target; confirming chains NgoCong and passes the turn.
            Play.Type("click HeroCard_Player_SonDaNhan", "click ConfirmButton");
            Assert.Equal("HeroCard_Player_NgoCong", ChainManager.Instance.cardEffectsList.Single().name);
            Assert.False(PopupShown() || Play.MyTurn);
            opponent.Shows("Chain_Section", "ChainEffect_Mark: ", "Effect_# 1");
        }

        [Fact]
        public void TheChainResolvesLastInFirstOutOnBothClientsAndACardSlainBeforeItsTurnDoesNothing()
        {
            using Opponent opponent = ToSpellPhase("NumberCard_Demon_6");
            Card swap = Give("HoanLucBinh"), purge = Give("GiaiChuThuat");
            OpponentHolds(opponent, swap, purge);
            Drag(swap);
            OpponentPasses(opponent, "SpellCardHolder (Enemy)", "Face: ", "SpellCard_Enemy_HoanLucBinh face down");
            HeroSkillTests.AtPhase(swap, Phase.Draw);
            // HoanLucBinh targets TamViHo and is chained first, so it resolves last.
            Play.Type($"click {swap.name}", "click HeroCard_Player_TamViHo", "click ConfirmButton");
            OpponentPasses(opponent, "Chain_Section", "ChainEffect_Mark: ", "Effect_# 1");
            Drag(purge);
            OpponentPasses(opponent, "SpellCardHolder (Enemy)", "Face: ", "SpellCard_Enemy_GiaiChuThuat face down");
            HeroSkillTests.AtPhase(purge, Phase.Draw);
            Play.Type($"click {purge.name}", "click ConfirmButton");
            OpponentPasses(opponent, "Chain_Section", "ChainEffect_Mark: ", "Effect_# 2");

            // Passing with two effects on the chain starts resolving it.
            Play.Type("click SwitchTurnButton");
            Play.Until(() => ChainManager.Instance.cardEffectsList.Count == 1, 20);
            // GiaiChuThuat resolves first and kills HoanLucBinh on the table, so its effect object
            // is switched off.
            Assert.True(swap.isDead);
            Assert.False(ChainManager.Instance.effectGameObjectsList.Single().gameObject.activeSelf);
            Play.Until(() => ChainManager.Instance.cardEffectsList.Count == 0, 10);
            Play.Frames(0.5);
            Assert.Equal(0, GameObject.Find("Chain_Section").transform.childCount);
            // The slain HoanLucBinh did nothing: TamViHo lives and the power stays 6.
            Assert.False(Play.Find<HeroCard>("HeroCard_Player_TamViHo").isDead);
            Assert.Equal(6, CombatManager.Instance.playerPower.Power());
            opponent.WaitFor("UIManager_Text: Phase: Tham", () => opponent.Type("show UIManager"), null, 20);
            opponent.Shows("Opponent_Power", "Opponent_Power: ", "6");
        }

        [Fact]
        public void PhucSinhLienDiscardsTwoThenRevivesASlainAllyOnBothClientsAndCancelPutsItBackInHand()
        {
            using Opponent opponent = ToSpellPhase();
            HeroCard slain = Play.Find<HeroCard>("HeroCard_Player_TamViHo");
            // The hero dies here and its death is sent, so both screens hold a slain ally to
            // revive.
            _ = slain.Die();
            _ = NakamaServer.Instance.ServerRPC_CardDie(slain.cardData);
            Card revive = Give("PhucSinhLien");
            OpponentHolds(opponent, revive);

            Drag(revive);
            opponent.Shows("SpellCardHolder (Enemy)", "Face: ", "SpellCard_Enemy_PhucSinhLien face down");
            // The first drag moves the card to the spell holder and opens the popup; cancel must
            // return it to hand on both screens.
            Play.Until(() => PopupShown() && revive.transform.parent.parent.name == "SpellCardHolder (Player)");
            Play.Type("click CancelButton");
            Play.Frames(0.5);
            Assert.Equal("Hand (Player)", revive.transform.parent.parent.name);
            opponent.Shows("Hand (Enemy)", "Face: ", "SpellCard_Enemy_PhucSinhLien");

            // The checks of the other screen take this turn's 15 s; its timer begins again, as a card played stops it.
            Timer.Instance.StopTimer();
            Drag(revive);
            // The second drag starts discarding, the two-card cost paid before a target is chosen.
            Play.Until(() => DiscardManager.Instance.isDiscarding);
            // Distinct names are taken because the clicks find cards by name and twins share one,
            // so each click hits a different card.
            Card[] discarded = Hand().Where(card => card != revive).DistinctBy(card => card.name).Take(2).ToArray();
            Play.Type(discarded.Select(card => $"click \"Hand (Player)/{card.name}\"").ToArray());
            Play.Until(() => discarded.All(card => card.transform.parent.parent.name == "Graveyard (Player)"));
            Play.Until(() => DiscardManager.Instance.discardCards.Count == 0);
            // The other screen shows the spell on its table and the first discarded card in its
            // graveyard.
            opponent.WaitFor("Face: ", () => opponent.Type("show \"SpellCardHolder (Enemy)\"", "show \"Graveyard (Enemy)\""), "SpellCard_Enemy_PhucSinhLien\nFace: " + discarded[0].name.Replace("_Player_", "_Enemy_"));
            opponent.Shows("Graveyard (Enemy)", "Face: ", discarded[1].name.Replace("_Player_", "_Enemy_"));

            // A living ally is refused as target.
            Play.Type("click HeroCard_Player_SonDaNhan");
            Assert.Equal("Must be a slain allied hero", Note());
            Play.Type("click HeroCard_Player_TamViHo", "click ConfirmButton");
            OpponentPasses(opponent, "Chain_Section", "ChainEffect_Mark: ", "Effect_# 1");
            // Passing resolves the chain; the revived hero returns with 1 health on both screens.
            Play.Type("click SwitchTurnButton");
            Play.Until(() => !slain.isDead, 20);
            Assert.Equal(1, slain.cardData.health);
            opponent.Shows("=====Red_Side=====", "Face: ", "HeroCard_Enemy_TamViHo health 1");
        }
    }
}
