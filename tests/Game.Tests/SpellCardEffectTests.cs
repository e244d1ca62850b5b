using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Cards;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // One match for a whole test class, this client holding the turn.
    public sealed class CardMatch : IDisposable
    {
        internal readonly Opponent Opponent;

        public CardMatch()
        {
            // One match serves the whole class. Regain hands this client the turn before the first
            // test.
            Opponent = Play.StartMatch();
            Table.Regain(Opponent);
        }

        public void Dispose()
        {
            Opponent.Dispose();
        }
    }

    // Cards put on the table as the scripts put them, and a card's own condition, notification and effect.
    internal static class Table
    {
        /// <summary>
        /// Each CardData made here gets its own id, counting up from 200.
        /// </summary>
        private static int created = 200;

        // The opponent passes the turn back (after a card passed it), this client's timer stops, and each side has
        // its combat hero (NgoCong, AnLacTru).
        public static void Regain(Opponent opponent)
        {
            // First the opponent passes the turn and gets 2 s of frames. If that is not enough, it
            // picks its combat hero and passes again, with up to 30 s allowed.
            if (!Play.MyTurn)
            {
                opponent.Type("click SwitchTurnButton");
                Play.Frames(2);
            }
            if (!Play.MyTurn)
            {
                opponent.Type("click HeroCard_Player_AnLacTru", "click SwitchTurnButton");
                Play.Until(() => Play.MyTurn, 30);
            }
            // Stopped so the 15 s turn timer cannot pass the turn in the middle of a test.
            Timer.Instance.StopTimer();
            // A combat hero is set only when none was chosen in play.
            if (CombatManager.Instance.GetPlayerHeroCard() == null)
            {
                CombatManager.Instance.SetPlayerHeroCard(Hero("NgoCong"));
            }
            if (CombatManager.Instance.GetOpponentHeroCard() == null)
            {
                CombatManager.Instance.SetOpponentHeroCard(Hero("AnLacTru", false));
            }
        }

        public static HeroCard Hero(string name, bool player = true)
        {
            // Null when no hero of that side has this name.
            return (player ? GameManager.Instance.playerCardManager : GameManager.Instance.opponentCardManager).heroCards.Find(hero => hero.cardData.name == name);
        }

        // A card drawn into this player's hand and sent to the opponent (34), as a hero's created card is; or one
        // the opponent's CardManager.CreateCard puts in the "Enemy" hand.
        public static Card Give(string asset, bool player = true)
        {
            CardData data = Data(asset);
            CardManager cards = player ? GameManager.Instance.playerCardManager : GameManager.Instance.opponentCardManager;
            Card card;
            if (player)
            {
                CardInitializer initializer = UnityEngine.Object.Instantiate(cards.cardInitializer, cards.deck).transform.GetChild(0).GetComponent<CardInitializer>();
                initializer.InitializeInHand(data);
                initializer.GetComponent<Slot>().GetDrawn();
                // The send is not awaited; the frames below give it time.
                _ = NakamaServer.Instance.ServerRPC_CreateCard(data);
                card = initializer.GetComponent<Card>();
            }
            else
            {
                cards.CreateCard(data);
                Transform table = cards.deck.parent;
                // The card CreateCard made is taken as the first child of the last child of the
                // deck's parent, so this relies on CreateCard appending it last.
                card = table.GetChild(table.childCount - 1).GetChild(0).GetComponent<Card>();
            }
            Play.Frames(0.05);
            return card;
        }

        // A hero of either side besides the match's five, set up as CardManager sets up the heroes it deals (not
        // counted among them).
        public static HeroCard MakeHero(string asset, bool player = true)
        {
            CardData data = Data(asset);
            // Data always sets isPlayer to true, so the side is set after it.
            data.isPlayer = player;
            CardManager cards = player ? GameManager.Instance.playerCardManager : GameManager.Instance.opponentCardManager;
            CardInitializer initializer = UnityEngine.Object.Instantiate(cards.cardInitializer, cards.tempHolder).transform.GetChild(0).GetComponent<CardInitializer>();
            initializer.InitializeHeroCard(data);
            HeroCard hero = initializer.GetComponent<HeroCard>();
            // Retried until the hero has registered in heroCards and is taken out again, so each
            // side still counts five.
            Play.Until(() => cards.heroCards.Remove(hero));
            return hero;
        }

        public static CardData Data(string asset)
        {
            // A new CardData is made, so setting isPlayer or id here leaves the loaded asset's own
            // data as it was.
            CardData so = Resources.Load<CardScriptableObjects>("ScriptableObjects/" + asset).cardData;
            return new CardData
            {
                cardType = so.cardType, trait = so.trait, element = so.element, name = so.name, power = so.power, spellType = so.spellType, spellSkill = so.spellSkill,
                mainSkill = so.mainSkill, subSkill = so.subSkill, health = so.health, cardDebuffList = so.cardDebuffList, showConfirmButton = so.showConfirmButton,
                showCancelButton = so.showCancelButton, userID = NakamaServer.Instance.playerList.players[0].playerName, id = created++, isPlayer = true,
            };
        }

        // The card's condition; when it fails, the notification it shows.
        public static string Refusal(Card card)
        {
            // PassCondition and ShowNotification are private and reached by reflection, so
            // renaming either breaks this.
            if ((bool)typeof(Card).GetMethod("PassCondition", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(card, null))
            {
                return null;
            }
            typeof(Card).GetMethod("ShowNotification", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(card, null);
            return Play.Text("NotificationText_Text");
        }

        // Runs frames until the task (an effect, a target) is done, then a little more for what it starts. Each is an
        // action of this turn, whose 15 s timer begins again, as a card played stops it.
        public static void Run(Task task, double after = 0.3)
        {
            Timer.Instance.StopTimer();
            Play.Until(() => task.IsCompleted, 20);
            // Rethrows any exception of the task.
            task.GetAwaiter().GetResult();
            Play.Frames(after);
        }

        public static void Powers(int mine, int theirs)
        {
            // ChangePower takes a change, not a value: power 4 set to 6 changes it by 2.
            CombatManager.Instance.playerPower.ChangePower(mine - CombatManager.Instance.playerPower.Power());
            CombatManager.Instance.opponentPower.ChangePower(theirs - CombatManager.Instance.opponentPower.Power());
        }

        public static int Mine => CombatManager.Instance.playerPower.Power();
        public static int Theirs => CombatManager.Instance.opponentPower.Power();
        public static PlayerHealth Health => HealthManager.Instance.playerHealth;
        public static PlayerHealth OpponentHealth => HealthManager.Instance.opponentHealth;
    }

    public class SpellCardEffectTests : IClassFixture<CardMatch>
    {
        private readonly CardMatch match;

        public SpellCardEffectTests(CardMatch match)
        {
            this.match = match;
            Table.Regain(match.Opponent);
        }

        private static RoundData Round(bool playerAttacks, int opponentPower)
        {
            // The two sides' attack flags are opposite, and only the opponent's power is set.
            return new RoundData { playerRound = new PlayerRound(false, playerAttacks, 0), opponentRound = new OpponentRound(false, !playerAttacks, opponentPower) };
        }

        [Fact]
        public void PowerSpellsDoubleCopyAndAddPower()
        {
            Card doubled = Table.Give("SongLoiKiem"), enemyDoubled = Table.Give("SongLoiKiem", false);
            Table.Powers(6, 4);
            Table.Run(doubled.PerformEffect());
            Table.Run(enemyDoubled.PerformEffect());
            // 6 doubled is 12, and the opponent's 4 doubled is 8.
            Assert.Equal((12, 8), (Table.Mine, Table.Theirs));

            // GuongPhanChieu copies the opponent's power of the last round it attacked, and sends it (18).
            Card mirror = Table.Give("GuongPhanChieu");
            RoundManager.Instance.currentRound = 0;
            Assert.Equal("Chỉ dùng được khi đã qua vòng 1", Table.Refusal(mirror));
            // The opponent attacked in rounds 1 and 3, with 7 and then 3, and round 3 is the last
            // of them.
            RoundManager.Instance.roundData.AddRange(new[] { Round(false, 7), Round(true, 9), Round(false, 3) });
            RoundManager.Instance.currentRound = 3;
            Assert.Null(Table.Refusal(mirror));
            Table.Powers(1, 0);
            Table.Run(mirror.PerformEffect(), 0.5);
            // 1 + 3 = 4, the opponent's power in round 3.
            Assert.Equal(4, Table.Mine);
            match.Opponent.Shows("Opponent_Power", "Opponent_Power: ", "3");

            // HoiSinhKhi: three rounds of defence before this one give 10.
            Card revival = Table.Give("HoiSinhKhi");
            // Making round 2 an attack breaks the three rounds of defence, and the change is
            // undone right after.
            RoundManager.Instance.roundData[1].playerRound.attack = true;
            Assert.Equal("3 vòng trước ngươi phải ở trong trạng thái Phòng thủ", Table.Refusal(revival));
            RoundManager.Instance.roundData[1].playerRound.attack = false;
            Assert.Null(Table.Refusal(revival));
            Table.Run(revival.PerformEffect());
            // 4 + 10 = 14.
            Assert.Equal(14, Table.Mine);

            // PhanCong: in defence with no spell on the table, 5.
            Card counter = Table.Give("PhanCong");
            CombatManager.Instance.SetAttackState_Player();
            Assert.Equal("Phải ở trong trạng thái Phòng thủ và không có lá phép trên bàn đấu", Table.Refusal(counter));
            CombatManager.Instance.SetDefenseState_Player();
            Assert.Null(Table.Refusal(counter));
            Table.Run(counter.PerformEffect());
            // 14 + 5 = 19.
            Assert.Equal(19, Table.Mine);
            // The match is shared, so the round data is reset for later tests.
            RoundManager.Instance.roundData.Clear();
            RoundManager.Instance.currentRound = 0;
        }

        [Fact]
        public void HoaHuyetTranTradesFiveHealthForPowerByDemonsOfBothSides()
        {
            Card blood = Table.Give("HoaHuyetTran");
            int health = Table.Health.health;
            // 5 health is not over 5, so the card is refused.
            Table.Health.health = 5;
            Assert.Equal("Ngươi phải có trên 5 máu và tướng tham chiến phải có tộc Ma", Table.Refusal(blood));
            Table.Health.health = health;
            Table.Health.virtualHealth = 2;
            Table.Powers(0, 0);
            Table.Run(blood.PerformEffect());
            int demons = GameManager.Instance.playerCardManager.heroCards.Concat(GameManager.Instance.opponentCardManager.heroCards).Count(hero => hero.cardData.trait.Contains(Trait.Demon));
            // The card costs 5 health, of which virtual health 2 takes 2, so health drops by 3.
            Assert.Equal((health - 3, 5 + 2 * demons), (Table.Health.health, Table.Mine));
            Table.Health.virtualHealth = 0;
        }

        [Fact]
        public void CuongHoaGivesVirtualHealthAndProtectionsProtectEachSide()
        {
            Table.Health.virtualHealth = 0;
            Table.Run(Table.Give("CuongHoa").PerformEffect());
            Assert.Equal(5, Table.Health.virtualHealth);
            Table.Health.virtualHealth = 0;

            Card field = Table.Give("NguuGiacVuongCreatedCard", false);
            Table.Run(field.PerformEffect());
            Assert.True(Table.OpponentHealth.isProtected && !Table.Health.isProtected);
            // Used, it dies (flips) at the next Draw, and no later Draw reaches it.
            Image face = field.slot.cardVisual.CardSprite().GetComponent<Image>();
            bool shown = face.enabled;
            // Two Draws, but the face changes only once, so it is compared with its first state.
            HeroSkillTests.AtPhase(field, Phase.Draw);
            HeroSkillTests.AtPhase(field, Phase.Draw);
            Play.Frames(0.3);
            Assert.NotEqual(shown, face.enabled);
            // The opponent's SonDaNhanCreatedCard, whose owner sends the protection, leaves this side's health and turn alone.
            Table.Run(Table.Give("SonDaNhanCreatedCard", false).PerformEffect());
            Assert.True(!Table.Health.isProtected && Play.MyTurn);
            // SonDaNhanCreatedCard protects this side, sends it (33) and passes the turn.
            Table.Run(Table.Give("SonDaNhanCreatedCard").PerformEffect());
            Assert.True(Table.Health.isProtected);
            Play.Until(() => !Play.MyTurn);
        }

        [Fact]
        public void LoiNguyenAndTranPhapTranLockTheOpponentsSpells()
        {
            Card curse = Table.Give("LoiNguyen"), array = Table.Give("TranPhapTran");
            // No hero is slain yet.
            Assert.Equal("Ngươi phải có 3 tướng đã tử trận hoặc hơn", Table.Refusal(curse));
            Table.Run(array.PerformEffect());
            // TranPhapTran locks the opponent's spells for 2 rounds.
            Assert.Equal((false, 2), (Table.OpponentHealth.canPlaySpell, Table.OpponentHealth.spellDisabledRounds));

            // Three of the five heroes are slain, the least the curse accepts.
            HeroCard[] slain = GameManager.Instance.playerCardManager.heroCards.Skip(2).ToArray();
            Array.ForEach(slain, hero => hero.isDead = true);
            Assert.Null(Table.Refusal(curse));
            Table.Run(curse.PerformEffect());
            Array.ForEach(slain, hero => hero.isDead = false);
            Assert.Equal((false, 200), (Table.OpponentHealth.canPlaySpell, Table.OpponentHealth.spellDisabledRounds));
            Table.Run(Table.Give("TranPhapTran").PerformEffect());
            // A second TranPhapTran does not shorten the longer lock.
            Assert.Equal(200, Table.OpponentHealth.spellDisabledRounds);
            Table.Run(curse.Die());
            // The curse dying lifts the lock.
            Assert.True(Table.OpponentHealth.canPlaySpell);
            Assert.True(curse.isDead);
            Play.Until(() => curse.transform.parent.parent.name == "Graveyard (Player)");
        }

        [Fact]
        public void SpellsThatDestroyCardsAndHeroes()
        {
            // PhaTuTran (a Counter acts when played): the opponent's last effect in the chain dies, for 5 health, and has
            // no effect when the chain resolves.
            Card breaker = Table.Give("PhaTuTran"), enemySpell = Table.Give("SongLoiKiem", false);
            // Refused while no effect of the opponent is on the chain.
            Assert.Equal("Ngươi phải có trên 5 máu và cần có hiệu ứng của đối thủ để ngăn chặn", Table.Refusal(breaker));
            ChainManager.Instance.SpawnChainEffect(enemySpell);
            Assert.Null(Table.Refusal(breaker));
            int health = Table.Health.health;
            Table.Run(breaker.PerformEffect());
            Assert.True(enemySpell.isDead);
            Table.Powers(0, 4);
            Table.Run(ChainManager.Instance.ResolveChain());
            // The killed SongLoiKiem does not double 4, and 5 health is paid.
            Assert.Equal((health - 5, 4), (Table.Health.health, Table.Theirs));

            // GiaiChuThuat: every other spell on both tables dies.
            Card cleanse = Table.Give("GiaiChuThuat"), mine = Table.Give("CuongHoa"), theirs = Table.Give("CuongHoa", false);
            // Put in the holders so both cards count as spells on the tables.
            CardHolderManager.Instance.playerSpellCardHolder.AddCard(mine);
            CardHolderManager.Instance.opponentSpellCardHolder.AddCard(theirs);
            Table.Run(cleanse.PerformEffect(), 1);
            Assert.True(mine.isDead && theirs.isDead && !cleanse.isDead);

            // TrieuLucTinh: played, it opens the target popup; the card chosen is sent (42), and the confirm button puts
            // it on the chain. Its copy on the other screen takes the target sent. Resolved, each kills its target.
            Card strike = Table.Give("TrieuLucTinh"), enemyStrike = Table.Give("TrieuLucTinh", false), ownSpell = Table.Give("HoiSinhKhi");
            HeroCard victim = Table.Hero("KhuongLangThan", false);
            Assert.Null(Table.Refusal(strike));
            ((ITarget)strike).StartChoosingTarget();
            Assert.Equal(strike, SkillPopupCanvas.Instance.selectedCard);
            Table.Run(((ITarget)strike).ChooseTarget(victim));
            // Choosing a target puts nothing on the chain. The popup's confirm would, and here
            // that is done by hiding it and spawning the effect.
            Assert.Empty(ChainManager.Instance.cardEffectsList);
            SkillPopupCanvas.Instance.Hide();
            ChainManager.Instance.SpawnChainEffect(strike);
            ((ITarget)enemyStrike).ClientRPC_ChooseTarget(ownSpell);
            ChainManager.Instance.SpawnChainEffect(enemyStrike);
            Table.Run(ChainManager.Instance.ResolveChain());
            Assert.True(victim.isDead && ownSpell.isDead);
            victim.Revive();
            // Revive leaves other health, so it is put back to 2.
            victim.cardData.health = 2;
            // Spent, it leaves for the graveyard at the next Draw; one killed on the chain (as PhaTuTran kills it)
            // destroys nothing.
            HeroSkillTests.AtPhase(strike, Phase.Draw);
            Play.Until(() => strike.transform.parent.parent.name == "Graveyard (Player)");
            // Dead, it stays as it lies at a later Draw.
            Play.Frames(0.3);
            Image back = strike.slot.cardVisual.CardSprite().GetComponent<Image>();
            bool faceDown = !back.enabled;
            HeroSkillTests.AtPhase(strike, Phase.Draw);
            Play.Frames(0.3);
            Assert.Equal(faceDown, !back.enabled);
            Card cancelled = Table.Give("TrieuLucTinh", false);
            ((ITarget)cancelled).ClientRPC_ChooseTarget(victim);
            ChainManager.Instance.SpawnChainEffect(cancelled);
            // Killed while on the chain, before it resolves, so its target lives.
            Table.Run(cancelled.Die());
            Table.Run(ChainManager.Instance.ResolveChain());
            Assert.False(victim.isDead);

            // TangMocThuong: the opponent's combat hero loses its spell shield, then dies.
            HeroCard enemy = CombatManager.Instance.GetOpponentHeroCard();
            // A shield of 3 rounds, so the first TangMocThuong only strips it.
            enemy.AddBuff(new Buff(Buff.BuffType.SpellShield, 3, enemy));
            Table.Run(Table.Give("TangMocThuong").PerformEffect());
            Assert.False(enemy.isDead);
            Assert.Empty(enemy.buffs);
            Table.Run(Table.Give("TangMocThuong").PerformEffect());
            Assert.True(enemy.isDead);
            enemy.Revive();
        }

        [Fact]
        public void HoanLucBinhAndPhucSinhLienSacrificeAndReviveAnAlly()
        {
            HeroCard ally = Table.Hero("SonDaNhan");
            Card swap = Table.Give("HoanLucBinh"), lotus = Table.Give("PhucSinhLien");
            Play.Frames(0.2);
            Assert.Equal("Chưa có tướng đồng minh đã tử trận", Table.Refusal(lotus));
            Assert.Null(Table.Refusal(swap));
            // The combat hero is refused as a target.
            Table.Run(((ITarget)swap).ChooseTarget(CombatManager.Instance.GetPlayerHeroCard()));
            Assert.Equal("Mục tiêu phải là tướng đồng minh không tham chiến", Play.Text("NotificationText_Text"));
            Table.Run(((ITarget)swap).ChooseTarget(ally));
            Table.Powers(3, 8);
            Table.Run(swap.PerformEffect());
            Assert.True(ally.isDead);
            // HoanLucBinh swaps the powers: 3 and 8 become 8 and 3.
            Assert.Equal((8, 3), (Table.Mine, Table.Theirs));

            Assert.Null(Table.Refusal(lotus));
            Table.Run(((ITarget)lotus).ChooseTarget(Table.Hero("TamViHo")));
            Assert.Equal("Must be a slain allied hero", Play.Text("NotificationText_Text"));
            Table.Run(((ITarget)lotus).ChooseTarget(ally));
            Table.Run(lotus.PerformEffect());
            // Revived with 1 health.
            Assert.Equal((false, 1), (ally.isDead, ally.cardData.health));
            ally.cardData.health = 2;
        }

        [Fact]
        public void ShieldsForDragonsAndKhienTruongSonLowersTheAttackersPower()
        {
            Card armour = Table.Give("BichLongGiap", false);
            CombatManager.Instance.SetAttackState_Player();
            Assert.Equal("Ngươi phải ở trong trạng thái Phòng thủ", Table.Refusal(armour));
            CombatManager.Instance.SetDefenseState_Player();
            Assert.Null(Table.Refusal(armour));
            Table.Run(armour.PerformEffect());
            // An opponent hero has the shield exactly when it is a Dragon.
            Assert.All(GameManager.Instance.opponentCardManager.heroCards, hero => Assert.Equal(hero.cardData.trait.Contains(Trait.Dragon), hero.buffs.Any(buff => buff.buffType == Buff.BuffType.SpellShield)));
            // The shield ends with its third round.
            HeroCard dragon = Table.Hero("HoaLongKhuyen", false);
            for (int round = 0; round < 3; round++)
            {
                HeroSkillTests.AtPhase(dragon, Phase.PreCombat);
            }
            Assert.Empty(dragon.buffs);
            GameManager.Instance.opponentCardManager.heroCards.ForEach(hero => hero.buffs.Clear());

            // KhienTruongSon wants two Human heroes (here one); in defence it lowers the attacker's power by the
            // Humans of both sides, here and on the attacker's side (18). Its copy on the other screen, where that side
            // defends too, sends nothing back.
            Card shield = Table.Give("KhienTruongSon");
            // Refused with one Human, but the effect is run directly anyway, past the condition.
            Assert.NotNull(Table.Refusal(shield));
            Table.Powers(0, 0);
            Table.Run(shield.PerformEffect(), 0.5);
            // 0 - 5: five Humans on both sides.
            Assert.Equal(-5, Table.Theirs);
            match.Opponent.Shows("Player_Power", "Player_Power: ", "-5");
            Table.Run(Table.Give("KhienTruongSon", false).PerformEffect(), 0.5);
            // Now reads only what is printed after the call, so a -5 there means nothing was sent
            // back.
            Assert.Equal("-5", match.Opponent.Now("Player_Power", "Player_Power: "));
        }
    }
}
