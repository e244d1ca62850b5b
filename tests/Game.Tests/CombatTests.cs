using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Cards;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class CombatTests
    {
        private static Phase Phase => TurnManager.Instance.currentPhase;

        private static int Cards(string holder)
        {
            Transform t = GameObject.Find(holder).transform;
            // Only slots holding a card anywhere below them are counted, so empty slots in a
            // holder are left out.
            return Enumerable.Range(0, t.childCount).Count(i => t.GetChild(i).GetComponentInChildren<Card>() != null);
        }

        // A number card in this client's hand: the one drawn there, else one created there as NguuGiacVuong creates a card (34).
        private static string Give(string card)
        {
            string name = "NumberCard_Player_" + card;
            if (GameObject.Find(name) == null)
            {
                CardManager cards = GameManager.Instance.playerCardManager;
                // The slot is made under the deck, and the card's initializer is on its first
                // child.
                CardInitializer initializer = Object.Instantiate(cards.cardInitializer, cards.deck).transform.GetChild(0).GetComponent<CardInitializer>();
                // The JSON round trip copies the asset's data, so setting isPlayer and id below
                // leaves the loaded ScriptableObject unchanged for later tests.
                CardData data = JsonUtility.FromJson<CardData>(JsonUtility.ToJson(Resources.Load<CardScriptableObjects>("ScriptableObjects/NumberCard_" + card).cardData));
                data.isPlayer = true;
                data.id = 99;
                data.userID = NakamaServer.Instance.playerList.players[0].playerName;
                initializer.InitializeInHand(data);
                initializer.GetComponent<Slot>().GetDrawn();
                // The RPC is not awaited; the wait below covers both the drawn card and the
                // created one.
                _ = NakamaServer.Instance.ServerRPC_CreateCard(data);
            }
            // A hand card sits in a slot whose parent is the hand holder.
            Play.Until(() => GameObject.Find(name)?.transform.parent.parent.name == "Hand (Player)");
            return name;
        }

        // Refused: the card stays in hand and the power is unchanged.
        private static void Refused(string card, int power)
        {
            // Gives a refused drag time to put the card back before its place is checked.
            Play.Frames(0.7);
            Assert.Equal("Hand (Player)", GameObject.Find(card).transform.parent.parent.name);
            Assert.Equal(power, CombatManager.Instance.playerPower.Power());
        }

        // The opponent acts on its turn, once it has had time to learn of it; returns when this client has the turn or a new phase.
        private static void TheyAct(Opponent opponent, params string[] lines)
        {
            // The phase is taken before the wait, so a phase change made by the opponent's move
            // also ends it.
            Phase phase = Phase;
            Play.Frames(0.5);
            opponent.Type(lines);
            Play.Until(() => Play.MyTurn || Phase != phase, 20);
        }

        // Both pick their combat heroes (NgoCong here), the one holding the turn first; returns in the NumberCard phase.
        private static void PickHeroes(Opponent opponent, Action beforeMine = null, Action afterMine = null)
        {
            // One pick for each side, in turn order; whoever holds the turn picks on each pass.
            for (int picks = 0; picks < 2; picks++)
            {
                if (Play.MyTurn)
                {
                    beforeMine?.Invoke();
                    Play.Type("click HeroCard_Player_NgoCong", "click SwitchTurnButton");
                    Play.Until(() => !Play.MyTurn);
                    afterMine?.Invoke();
                }
                else
                {
                    // The opponent names cards from its own side, so its own hero is "_Player_".
                    TheyAct(opponent, "click HeroCard_Player_AnLacTru", "click SwitchTurnButton");
                }
            }
            Play.Until(() => Phase == Phase.NumberCard);
        }

        // Whoever holds the turn passes it until the phase is reached.
        private static void PassTo(Opponent opponent, Phase target)
        {
            // A pass may leave the phase unchanged, so this loops until the target phase is
            // reached.
            while (Phase != target)
            {
                if (Play.MyTurn)
                {
                    Play.Type("click SwitchTurnButton");
                    Play.Until(() => !Play.MyTurn);
                }
                else
                {
                    TheyAct(opponent, "click SwitchTurnButton");
                }
            }
        }

        // This client plays the card on its turn in the NumberCard phase, the opponent passing first when it holds the turn.
        private static void PlayCard(Opponent opponent, string card)
        {
            if (!Play.MyTurn)
            {
                TheyAct(opponent, "click SwitchTurnButton");
            }
            Play.Type($"drag {card} Card_Deal_Section");
            // This wait assumes this client's holder was empty before the card was played.
            Play.Until(() => CardHolderManager.Instance.playerNumberCardHolder.transform.childCount == 1);
        }

        [Fact]
        public void ANumberCardRaisesThePowerOnBothSidesAndIsRefusedOutOfPhaseOutOfTurnHolderFullOrBreakingThePairOfOnes()
        {
            using var opponent = Play.StartMatch();
            // The cards are put in hand before the heroes are picked, because the drags inside
            // PickHeroes use them.
            string one = Give("Demon_1"), five = Give("Demon_5"), six = Give("Human_6");
            CardHolder holder = CardHolderManager.Instance.playerNumberCardHolder;

            PickHeroes(opponent, () =>
            {
                // PreCombat is no phase for number cards.
                Play.Type($"drag {six} Card_Deal_Section");
                Refused(six, 0);
            }, () =>
            {
                // SonDaNhan's summon lets a number card in at any phase, but never on the opponent's turn.
                GameManager.Instance.isSpecialCase = true;
                Play.Type($"drag {one} Card_Deal_Section");
                Refused(one, 0);
                // The flag is cleared again so later drags are checked under the normal rules.
                GameManager.Instance.isSpecialCase = false;
            });
            NumberCard dealt = null;
            Play.Until(() => (dealt = GameObject.Find("Hand (Enemy)").GetComponentInChildren<NumberCard>()) != null);
            string theirs = dealt.name;
            // If the opponent holds the turn here, it plays before this client; otherwise it plays
            // after this client passes.
            bool played = !Play.MyTurn;
            if (played)
            {
                // The enemy card's name turned to the opponent's own view.
                TheyAct(opponent, $"drag {theirs.Replace("_Enemy_", "_Player_")} Card_Deal_Section", "click SwitchTurnButton");
            }

            Play.Type($"drag {one} Card_Deal_Section");
            // The opponent's card, played just before, may show its own popup at the same time.
            Transform ui = UIManager.Instance.transform;
            Play.Until(() => Enumerable.Range(0, ui.childCount).Select(ui.GetChild).Any(popup => popup.GetComponent<AttackPowerPopup>() != null && popup.GetComponentInChildren<TMP_Text>().text == "+1"));
            Play.Until(() => holder.transform.childCount == 1);
            Assert.Equal(1, CombatManager.Instance.playerPower.Power());
            Assert.Equal(CombatManager.State.Attack, CombatManager.Instance.playerState);
            // After a 1 of the combat hero's trait, only a second such 1 may follow (the pair of 1s opens the sub skill).
            Play.Type($"drag {five} Card_Deal_Section");
            Refused(five, 1);
            // The special case lets a second card in; a third finds the holder full.
            GameManager.Instance.isSpecialCase = true;
            Play.Type($"drag {six} Card_Deal_Section");
            Play.Until(() => holder.transform.childCount == 2);
            GameManager.Instance.isSpecialCase = true;
            Play.Type($"drag {five} Card_Deal_Section");
            // The holder is full at two cards. The power stays 1 + 6 = 7.
            Refused(five, 7);
            GameManager.Instance.isSpecialCase = false;
            Play.Type("click SwitchTurnButton");
            // The opponent sees the cards land and the power added; here, its own card and attack state (5, 26).
            opponent.Shows("Opponent_Power", "Opponent_Power: ", "7");
            opponent.Shows("NumberCardHolder (Enemy)", "Face: ", "NumberCard_Enemy_Human_6");

            if (!played)
            {
                TheyAct(opponent, $"drag {theirs.Replace("_Enemy_", "_Player_")} Card_Deal_Section", "click SwitchTurnButton");
            }
            // Their card in the holder (the deck holds two of each number card: its twin may still be in hand).
            NumberCard card = null;
            // The name and power are checked together, because the twin of their card may still be
            // in their hand.
            Play.Until(() => (card = GameObject.Find("NumberCardHolder (Enemy)").GetComponentInChildren<NumberCard>()) != null && card.name == theirs && CombatManager.Instance.opponentPower.Power() == card.cardData.power);
            Assert.Equal(CombatManager.State.Attack, CombatManager.Instance.opponentState);
        }

        [Fact]
        public void AnEmptyChainResolvesToNothingOnBothSidesThenEqualPowersHurtNoOne()
        {
            using var opponent = Play.StartMatch();
            PickHeroes(opponent);
            // As a won round leaves it: a draw is no win.
            typeof(CombatManager).GetField("combatResult", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(CombatManager.Instance, true);
            PassTo(opponent, Phase.Effect);

            // This client lags: the opponent has resolved its empty chain and waits on this one.
            Thread.Sleep(2000);
            opponent.Type("show NotificationText");
            Thread.Sleep(500);
            Play.Until(() => Play.Text("NotificationText_Text") == "No effects to resolve");
            opponent.WaitFor("NotificationText_Text: ", null, "No effects to resolve");
            Play.Until(() => Phase == Phase.CombatCalculation);
            opponent.Shows("UIManager", "UIManager_Text: ", "Phase: Tham chiến");

            Play.Until(() => Phase == Phase.PreCombat, 20);
            // Both powers are 0, so neither side loses health and both combat heroes keep 2.
            Assert.Equal((30, 30), (HealthManager.Instance.GetPlayersHealth(), HealthManager.Instance.GetOpponentsHealth()));
            Assert.Equal((2, 2), (Play.Find<HeroCard>("HeroCard_Player_NgoCong").cardData.health, Play.Find<HeroCard>("HeroCard_Enemy_AnLacTru").cardData.health));
            Assert.False(Assert.Single(RoundManager.Instance.roundData).playerRound.win);
        }

        [Fact]
        public void TheHigherPowerWinsTheLoserLosesTheDifferenceItsHuntedHeroDiesAndTheWinnerPassesTheNextRound()
        {
            using var opponent = Play.StartMatch();
            string six = Give("Human_6");
            PickHeroes(opponent);
            // HoaLongKhuyen's hunt mark on the opponent's combat hero, sent as the scripts send it (32).
            HeroCard theirs = CombatManager.Instance.GetOpponentHeroCard();
            theirs.GetHunted();
            _ = NakamaServer.Instance.ServerRPC_HuntCard(theirs.cardData);
            PlayCard(opponent, six);
            PassTo(opponent, Phase.Effect);

            Play.Until(() => Phase == Phase.PreCombat, 20);
            // The opponent loses the difference of the powers: 30 - (6 - 0) = 24.
            Assert.Equal((30, 24), (HealthManager.Instance.GetPlayersHealth(), HealthManager.Instance.GetOpponentsHealth()));
            Assert.Equal(2, Play.Find<HeroCard>("HeroCard_Player_NgoCong").cardData.health);
            // Their hero was hunted, so it dies when its side loses the round.
            Assert.True(theirs.isDead);
            RoundData round = Assert.Single(RoundManager.Instance.roundData);
            // The record is taken 100 ms before this client moves the other on (20), while the other's move may reach
            // this client first and reset its state and power for the next round: only what that leaves is checked.
            Assert.Equal((1, true), (round.round, round.playerRound.win));
            Assert.Equal((false, 0), (round.opponentRound.attack, round.opponentRound.power));
            // The winner passes the next round, so the turn is the opponent's.
            Assert.False(Play.MyTurn);
            opponent.Shows("Player_Health", "Player_Health_Current: ", "24");
            // The opponent sees its dead hero under its own "Player" name, at health 0.
            opponent.Shows("=====Green_Side=====", "Face: ", "HeroCard_Player_AnLacTru health 0");
        }

        [Fact]
        public void ANewRoundDrawsOneResetsThePowerEmptiesTheHolderAndCountsDownBleedRegenProtectionAndTheSpellLock()
        {
            using var opponent = Play.StartMatch();
            string six = Give("Human_6");
            PickHeroes(opponent);
            PlayerHealth health = HealthManager.Instance.playerHealth;
            health.isBleeding = true;
            _ = NakamaServer.Instance.ServerRPC_AddRegen();
            // With one round left, the next round applies the regen: 30 + 1 = 31, and the counter
            // goes back to 3.
            health.roundsRemainingForRegen = 1;
            // SonDaNhan's protection field (33) and TranPhapTran's spell lock with one round left.
            health.isProtected = true;
            _ = NakamaServer.Instance.ServerRPC_SetProtect(true);
            health.canPlaySpell = false;
            health.spellDisabledRounds = 1;
            PlayCard(opponent, six);
            // The hands are counted after the card is played, so the round's draw shows as exactly
            // one more on each side.
            int mine = Cards("Hand (Player)"), theirs = Cards("Hand (Enemy)");
            PassTo(opponent, Phase.Effect);

            Play.Until(() => Phase == Phase.PreCombat, 20);
            // The assertions wait until the shown health has changed, so the round's upkeep has
            // run.
            Play.Until(() => Play.Text("Player_Health_Current") == "31");
            Assert.Equal((31, 30), (health.health, HealthManager.Instance.GetOpponentsHealth()));
            Assert.Equal((false, true, 3), (health.isProtected, health.canPlaySpell, health.roundsRemainingForRegen));
            Assert.Equal((0, "0"), (CombatManager.Instance.playerPower.Power(), Play.Text("Player_Power")));
            Assert.Empty(CardHolderManager.Instance.playerNumberCardHolder.Cards());
            // The played card leaves the holder for this client's graveyard.
            Assert.Equal(six, GameObject.Find("Graveyard (Player)").GetComponentInChildren<Card>().name);
            Play.Until(() => Cards("Hand (Player)") == mine + 1 && Cards("Hand (Enemy)") == theirs + 1);
            string drawn = GameManager.Instance.playerCardManager.inHandCards.Last().name;
            opponent.Shows("Hand (Enemy)", "Face: ", drawn.Replace("_Player_", "_Enemy_"));
        }

        [Fact]
        public void HealthAtZeroOrFiveDeadHeroesLosesThereAndWinsHere()
        {
            using var opponent = Play.StartMatch();

            // A spell's damage (PhaTuTran, TamViHo) takes this client's health to 0.
            HealthManager.Instance.ChangePlayersHealth(-30);
            Play.Until(() => Play.Text("Result_Text") == "You lost" && Play.Find<CanvasGroup>("Result").alpha == 1);
            opponent.Shows("UIManager", "Result_Text: ", "You won");

            // A card kills each of the opponent's heroes here and there (24), as ChauPhongMa's burn does.
            foreach (string hero in Play.OpponentHeroes)
            {
                HeroCard card = Play.Find<HeroCard>("HeroCard_Enemy_" + hero);
                _ = card.Die();
                // Each death is sent and waited for before the next hero, so all of them reach the
                // opponent before the result is checked.
                Task.Run(() => NakamaServer.Instance.ServerRPC_CardDie(card.cardData)).Wait();
            }
            opponent.Shows("UIManager", "Result_Text: ", "You lost");
            Play.Until(() => Play.Text("Result_Text") == "You won");
        }
    }
}
