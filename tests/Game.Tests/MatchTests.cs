/*
 * Plays a match between this process's client and a second client process, using the `Play` and
 * `Opponent` helpers. The tests check the heroes and hands dealt on both screens, the dice draw,
 * the turn switch by button and by timer, and the pick of a combat hero. Each test starts its own
 * match, and `using` disposes the opponent when the test ends.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MatchTests
    {
        /// <summary>
        /// Returns the names of the cards in the hand called "Hand (side)". It walks each slot
        /// child in order and keeps a slot's first child only when that child has a Card component,
        /// so empty slots are skipped.
        /// </summary>
        private static string[] Hand(string side)
        {
            Transform hand = GameObject.Find($"Hand ({side})").transform;
            return Enumerable.Range(0, hand.childCount).Select(i => hand.GetChild(i)).Where(slot => slot.childCount > 0 && slot.GetChild(0).GetComponent<Card>() != null).Select(slot => slot.GetChild(0).name).ToArray();
        }

        // When the opponent acts first, it picks its combat hero and passes, so that this client has the turn.
        private static void OpponentPicksFirst(Opponent opponent)
        {
            // When this client already has the turn, nothing is typed and the turn stays here.
            if (!Play.MyTurn)
            {
                opponent.Type("click HeroCard_Player_AnLacTru", "click SwitchTurnButton");
                Play.Until(() => Play.MyTurn);
            }
        }

        [Fact]
        public void BothClientsShowFiveHeroesASideDrawFiveAndRollOppositeDice()
        {
            using var opponent = Play.StartMatch();

            Assert.All(Play.Heroes, hero => Assert.Equal(2, Play.Find<HeroCard>("HeroCard_Player_" + hero).cardData.health));
            Assert.All(Play.OpponentHeroes, hero => Assert.Equal(2, Play.Find<HeroCard>("HeroCard_Enemy_" + hero).cardData.health));
            Assert.Equal(5, Hand("Player").Length);
            Assert.Equal(5, Hand("Enemy").Length);
            foreach (string card in Hand("Enemy"))
            {
                // A card named with `_Enemy_` here must appear in the opponent's own hand under
                // the same name with `_Player_`.
                opponent.Shows("Hand (Player)", "Face: ", card.Replace("_Enemy_", "_Player_"));
            }
            foreach (string card in Hand("Player"))
            {
                opponent.Shows("Hand (Enemy)", "Face: ", card.Replace("_Player_", "_Enemy_"));
            }
            opponent.Shows("=====Green_Side=====", "Face: ", "HeroCard_Player_AnLacTru health 2");
            // While a card is dragged, the hand's other cards let the pointer through.
            CardHolderManager.Instance.playerHand.DragCard();
            Assert.All(Hand("Player"), card => Assert.False(Play.Find<Image>(card).raycastTarget));
            CardHolderManager.Instance.playerHand.NoLongerDragCard();

            // Both the random value and the roll are set to 3, so the expected outcome is a draw
            // that must be rerolled.
            CardHolderManager.Instance.random = 3;
            PlaySceneManager.Instance.diceRollingCanvas.RollDice(3);
            Play.Until(() => Play.Text("NotificationText_Text") == "Draw, must reroll");
        }

        [Fact]
        public void TheSwitchTurnButtonCompletesThePhasePassesTheTurnAndTheTimerPassesItToo()
        {
            using var opponent = Play.StartMatch();
            // This records who acted first before `OpponentPicksFirst` can hand the turn over.
            bool first = Play.MyTurn;
            OpponentPicksFirst(opponent);

            // No hero is picked yet, so after a second of frames the button has not passed the
            // turn.
            Play.Type("click SwitchTurnButton");
            Play.Frames(1);
            Assert.True(Play.MyTurn);
            // The turn indicator turns red on this side's turn.
            Assert.True(Play.Find<Image>("Turn_Indicator").color.r > 0.5f);
            Play.Type("click HeroCard_Player_NgoCong", "click SwitchTurnButton");
            Play.Until(() => !Play.MyTurn);
            // Only when this side acted first does the opponent still have to pick and pass, so
            // the pre-combat phase can end.
            if (first)
            {
                Assert.Equal("Passed", Play.Text("SwitchTurnButton_PlayerState"));
                opponent.Shows("SwitchTurnButton", "SwitchTurnButton_OpponentState: ", "Passed");
                opponent.Shows("UIManager", "UIManager_Text: ", "Phase: Tiền Tham chiến\nTurn: Người chơi");
                opponent.Type("click HeroCard_Player_AnLacTru", "click SwitchTurnButton");
            }
            Play.Until(() => TurnManager.Instance.currentPhase == Phase.NumberCard);
            Play.Frames(0.1);
            // The labels are Vietnamese: this side shows "Người chơi" on its own turn and "Đối
            // phương" otherwise, and the opponent's screen shows the other label.
            Assert.Equal("Phase: Lá số\nTurn: " + (Play.MyTurn ? "Người chơi" : "Đối phương"), Play.Text("UIManager_Text"));
            opponent.Shows("UIManager", "UIManager_Text: ", "Phase: Lá số\nTurn: " + (Play.MyTurn ? "Đối phương" : "Người chơi"));

            // With no input, the turn must change within 20 s, and the phase must still be
            // NumberCard.
            bool before = Play.MyTurn;
            Play.Until(() => Play.MyTurn != before, 20);
            Assert.Equal(Phase.NumberCard, TurnManager.Instance.currentPhase);
        }

        [Fact]
        public void AClickPicksTheCombatHeroASecondDropsItAndTheTimerPicksOne()
        {
            using var opponent = Play.StartMatch();
            bool first = Play.MyTurn;
            OpponentPicksFirst(opponent);
            // When the opponent acted first, its AnLacTru pick shows here as the enemy combat
            // hero.
            if (!first)
            {
                Assert.Equal("HeroCard_Enemy_AnLacTru", CombatManager.Instance.GetOpponentHeroCard().name);
            }

            Play.Type("click HeroCard_Player_NgoCong");
            Assert.Equal("HeroCard_Player_NgoCong", CombatManager.Instance.GetPlayerHeroCard().name);
            // A second click on the same hero clears the pick.
            Play.Type("click HeroCard_Player_NgoCong");
            Assert.Null(CombatManager.Instance.GetPlayerHeroCard());

            // This side leaves the hero unpicked and waits up to 20 s for the timer to pass the
            // turn. The timer's pick must be marked as in combat here and shown as selected on the
            // opponent's screen.
            Play.Until(() => !Play.MyTurn, 20);
            HeroCard picked = CombatManager.Instance.GetPlayerHeroCard();
            Assert.True(picked.slot.GetCombatState());
            opponent.Shows("=====Red_Side=====", "Face: ", picked.name.Replace("_Player_", "_Enemy_") + " health 2 selected");
        }
    }
}
