using System;
using System.Linq;
using System.Reflection;
using Cards;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this constructor and its Regain call run
    /// before each test, while the CardMatch fixture and its heroes are shared by all tests in the
    /// class. Each test therefore puts back what it changes.
    /// </summary>
    public class HeroSkillTests : IClassFixture<CardMatch>
    {
        private readonly CardMatch match;

        public HeroSkillTests(CardMatch match)
        {
            this.match = match;
            Table.Regain(match.Opponent);
        }

        /// <summary>
        /// true picks this side's number holder, false the opponent's.
        /// </summary>
        private static CardHolder Holder(bool player) => player ? CardHolderManager.Instance.playerNumberCardHolder : CardHolderManager.Instance.opponentCardHolder;

        // Number cards played into a side's number holder, as a played card arrives there (main skill: a 6 of the
        // combat hero's trait; sub skill: two 1s); the holder emptied first, into the graveyard. Returns once they
        // are in and their power, which this path adds to the opponent's side, has landed.
        private static void Numbers(bool player, params string[] assets)
        {
            CardHolder holder = Holder(player);
            // The children are copied to an array first, so the loop does not walk a child list
            // that changes as cards go to the graveyard.
            foreach (Transform container in Enumerable.Range(0, holder.transform.childCount).Select(i => holder.transform.GetChild(i)).ToArray())
            {
                GraveyardManager.Instance.SendToGraveyard(container.GetComponentInChildren<Card>());
            }
            holder.Cards().Clear();
            Card[] cards = assets.Select(asset => Table.Give(asset, player)).ToArray();
            // The target power is taken before the drop. For example, with Theirs at 0, one 6
            // waits for 6 and two 1s wait for 2. With no assets it is Theirs unchanged, and the
            // wait is only for an empty holder.
            int power = Table.Theirs + cards.Sum(card => card.cardData.power);
            foreach (Card card in cards)
            {
                card.slot.GetDroppedToNewParent_Server(holder);
            }
            Play.Until(() => holder.transform.childCount == assets.Length && Table.Theirs == power, 5);
        }

        // The card's handlers of TurnManager.OnPhaseChanged, as the phase's start calls them.
        internal static void AtPhase(Card card, Phase phase)
        {
            // Reads the private event's delegate by reflection. The event is null when nothing is
            // subscribed, so GetInvocationList would throw; at least one handler must be
            // registered. Filtering on Target calls only this card's handlers, not those of other
            // cards.
            var changed = (Action<Phase>)typeof(TurnManager).GetField("OnPhaseChanged", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(TurnManager.Instance);
            foreach (Action<Phase> handler in changed.GetInvocationList().Where(handler => handler.Target == card))
            {
                handler(phase);
            }
        }

        // The combat phase: the card is among its effects, and uses it.
        private static void AtCombat(Card card)
        {
            // Checks that the skill registered the card for the combat phase before its effect is
            // run by hand.
            Assert.Contains(card, TurnManager.Instance.cardEffectsOnCombatCalculationList);
            Table.Run(card.UseAbilityOnCombatPhase(), 0);
        }

        /// <summary>
        /// The popup is taken to be UIManager's last child, the most recently added one, with a
        /// TMP_Text under it.
        /// </summary>
        private static string Popup()
        {
            Transform ui = UIManager.Instance.transform;
            return ui.GetChild(ui.childCount - 1).GetComponentInChildren<TMP_Text>().text;
        }

        private static string Note() => Play.Text("NotificationText_Text");

        // The card's refusal while each side has only its combat hero.
        private static string AloneRefusal(Card card)
        {
            // The hero lists are swapped for one-hero lists so the refusal can be read. They are
            // restored afterwards so the following steps see every hero again.
            CardManager mine = GameManager.Instance.playerCardManager, theirs = GameManager.Instance.opponentCardManager;
            var (myHeroes, theirHeroes) = (mine.heroCards, theirs.heroCards);
            mine.heroCards = new() { CombatManager.Instance.GetPlayerHeroCard() };
            theirs.heroCards = new() { CombatManager.Instance.GetOpponentHeroCard() };
            string refusal = Table.Refusal(card);
            (mine.heroCards, theirs.heroCards) = (myHeroes, theirHeroes);
            return refusal;
        }

        [Fact]
        public void PowerSkillsOfBothSides()
        {
            // KhuongLangThan (the opponent's, resolved here): main skill doubles the power, sub skill gives it a
            // virtual life point; each skill costs 2 power.
            HeroCard khuong = Table.Hero("KhuongLangThan", false);
            Numbers(false, "NumberCard_Human_6");
            Table.Powers(0, 7);
            // The 2 power is paid before doubling: (7 - 2) × 2 = 10.
            Table.Run(khuong.PerformEffect());
            Assert.Equal(10, Table.Theirs);
            Numbers(false, "NumberCard_Human_1", "NumberCard_Human_1");
            Table.Powers(0, 10);
            // The sub skill only pays: 10 - 2 = 8, and it adds one virtual life point.
            Table.Run(khuong.PerformEffect());
            Assert.Equal((8, 1), (Table.Theirs, ((KhuongLangThan)khuong).virtualHealth));

            // NgoCong drains 1 health from an ally (not an enemy) for 4 power, 8 from a Demon, shown in a popup.
            HeroCard ngoCong = Table.Hero("NgoCong"), demon = Table.Hero("TamViHo");
            Assert.Equal("Cần có tướng đồng minh không tham chiến để hút sinh lực", AloneRefusal(ngoCong));
            Table.Run(((ITarget)ngoCong).ChooseTarget(Table.Hero("AnLacTru", false)));
            Assert.Equal("Mục tiêu phải là tướng đồng minh", Note());
            Table.Run(((ITarget)ngoCong).ChooseTarget(demon));
            Table.Powers(1, 0);
            Table.Run(ngoCong.PerformEffect(), 0.1);
            // The Demon's 2 health drops by the 1 drained.
            Assert.Equal((7, 1), (Table.Mine, demon.cardData.health));
            Assert.Equal("+8", Popup());
            // Puts back the 2 health each hero starts with.
            demon.cardData.health = 2;

            // CamLacTienNgu copies a non-combat hero's skill: CuuDaTuong's, power by the Humans of both sides.
            HeroCard camLac = Table.MakeHero("CamLacTienNgu");
            // Lets the newly made hero settle before its refusal is read.
            Play.Frames(0.1);
            Assert.Equal("Must have non-combat hero", AloneRefusal(camLac));
            Table.Run(((ITarget)camLac).ChooseTarget(CombatManager.Instance.GetPlayerHeroCard()));
            Assert.Equal("Target must be a non-combat hero", Note());
            HeroCard cuuDa = Table.Hero("CuuDaTuong", false);
            Table.Run(((ITarget)camLac).ChooseTarget(cuuDa));
            Table.Powers(0, 0);
            Table.Run(camLac.PerformEffect(), 0);
            Assert.Equal((1, false), (Table.Mine, cuuDa.cardData.isPlayer));
            // Its copy on the other screen takes the target sent (42); the hero it copies there, one of this side's, acts
            // for the copier's side, then stays this side's.
            HeroCard enemyCamLac = Table.MakeHero("CamLacTienNgu", false), ownCuuDa = Table.MakeHero("CuuDaTuong");
            ((ITarget)enemyCamLac).ClientRPC_ChooseTarget(ownCuuDa);
            Table.Powers(0, 0);
            Table.Run(enemyCamLac.PerformEffect(), 0);
            // The copied power lands on the copier's side (Theirs = 1), and the copied hero stays
            // this side's.
            Assert.Equal((0, 1, true), (Table.Mine, Table.Theirs, ownCuuDa.cardData.isPlayer));
        }

        [Fact]
        public void NhatGiacTrungCopiesASlainHeroesSkill()
        {
            HeroCard nhatGiac = Table.MakeHero("NhatGiacTrung"), cuuDa = Table.Hero("CuuDaTuong", false);
            Play.Frames(0.1);
            Assert.Equal("Ngươi phải có trên 5 máu và có tướng đã tử trận", Table.Refusal(nhatGiac));
            cuuDa.isDead = true;
            // One dead hero is enough to lift the refusal.
            Assert.Null(Table.Refusal(nhatGiac));
            Table.Run(((ITarget)nhatGiac).ChooseTarget(Table.Hero("TamViHo")));
            Assert.Equal("Target must be dead hero", Note());
            cuuDa.isDead = false;

            // A slain hero with a target (HoaLongKhuyen) opens the skill popup to choose its target as this side's.
            HeroCard hound = Table.Hero("HoaLongKhuyen", false);
            hound.isDead = true;
            Table.Run(((ITarget)nhatGiac).ChooseTarget(hound));
            Table.Run(nhatGiac.PerformEffect(), 0);
            Assert.Equal((hound, true, true), (SkillPopupCanvas.Instance.selectedCard, SkillPopupCanvas.Instance.canChooseTarget, hound.cardData.isPlayer));
            SkillPopupCanvas.Instance.Hide();
            // The chained assignment sets all three back to false, so the hound is alive and the
            // opponent's again.
            SkillPopupCanvas.Instance.canChooseTarget = hound.isDead = hound.cardData.isPlayer = false;

            // Its copy on the other screen: a slain hero of this side, copied there, stays this side's.
            HeroCard enemyNhatGiac = Table.MakeHero("NhatGiacTrung", false), slain = Table.Hero("TienLinhMoc");
            slain.isDead = true;
            ((ITarget)enemyNhatGiac).ClientRPC_ChooseTarget(slain);
            Table.Run(enemyNhatGiac.PerformEffect(), 0);
            slain.isDead = false;
            Assert.True(slain.cardData.isPlayer);
        }

        [Fact]
        public void SkillsOnTheOpponentsHeroes()
        {
            // AnLacTru (the opponent's) stuns this side's combat hero for 3 rounds (and the one starting).
            HeroCard mine = CombatManager.Instance.GetPlayerHeroCard();
            Table.Run(Table.Hero("AnLacTru", false).PerformEffect());
            Assert.False(mine.FreeFromDebuff());
            // 3 rounds plus the one starting gives the 4 in the notice.
            Assert.Equal("This card got stunned for 4 rounds", Note());
            Assert.Equal("Stunned", Popup());
            // Clears the stun so later skills find this side's combat hero free.
            mine.cardData.cardDebuffList.Clear();

            // HoaLongKhuyen (the opponent's) hunts the hero it chose (42): the hunted one loses health as it attacks.
            HeroCard hound = Table.Hero("HoaLongKhuyen", false), prey = Table.Hero("TienLinhMoc");
            Table.Run(((ITarget)hound).ChooseTarget(prey));
            // The local pick is refused, so the target is set through the RPC path below instead.
            Assert.Equal("Mục tiêu phải là tướng đối phương", Note());
            ((ITarget)hound).ClientRPC_ChooseTarget(prey);
            Table.Run(hound.PerformEffect());
            Assert.Equal(1, ((IHuntedHandler)prey).huntMarkCount);
            ((IHuntedHandler)prey).huntMarkCount = 0;

            // SongHaiNgu (the opponent's) main skill kills a non-combat hero of this side.
            HeroCard songHai = Table.MakeHero("SongHaiNgu", false);
            Play.Frames(0.1);
            Assert.Equal("Đối thủ không còn tướng không tham chiến", AloneRefusal(songHai));
            Table.Run(((ITarget)songHai).ChooseTarget(prey));
            Assert.Equal("Target must be opponent non-combat hero", Note());
            ((ITarget)songHai).ClientRPC_ChooseTarget(prey);
            // The opponent's holder needs a 6 for the main skill to run.
            Numbers(false, "NumberCard_Human_6");
            Table.Run(songHai.PerformEffect());
            Assert.True(prey.isDead);
            prey.Revive();
            // Revive alone is not relied on to bring back the starting 2 health.
            prey.cardData.health = 2;

            // ThaiLongNuong destroys two of the opponent's spells (and sends each death, 24).
            HeroCard thaiLong = Table.MakeHero("ThaiLongNuong");
            Card first = Table.Give("CuongHoa", false), second = Table.Give("SongLoiKiem", false);
            // A spell of this side is refused; only the opponent's spells count as targets.
            Table.Run(((ITarget)thaiLong).ChooseTarget(Table.Give("CuongHoa")));
            Assert.Equal("Target must be opponent spell card", Note());
            Table.Run(((ITarget)thaiLong).ChooseTarget(first));
            Table.Run(((ITarget)thaiLong).ChooseTarget(second));
            Table.Run(thaiLong.PerformEffect());
            Assert.True(first.isDead && second.isDead);
        }

        [Fact]
        public void SkillsThatActAtRoundStartOrInCombat()
        {
            // TamViHo bleeds the opponent 1 a round; DuongThienDieu adds 1 power in each attacking combat, and,
            // used again, doubles the Fire heroes' effects (TamViHo's bleed).
            HeroCard tamVi = Table.Hero("TamViHo"), duong = Table.Hero("DuongThienDieu");
            Table.Run(tamVi.PerformEffect());
            int health = Table.OpponentHealth.health;
            // One Draw phase bleeds 1.
            AtPhase(tamVi, Phase.Draw);
            Assert.Equal(health - 1, Table.OpponentHealth.health);
            Table.Run(duong.PerformEffect());
            CombatManager.Instance.SetAttackState_Player();
            AtPhase(duong, Phase.CombatCalculation);
            // Powers are set after the phase handler and before the combat effect, so only the
            // effect's +1 shows: 3 → 4.
            Table.Powers(3, 0);
            AtCombat(duong);
            Assert.Equal(4, Table.Mine);
            Table.Run(duong.PerformEffect());
            AtPhase(tamVi, Phase.Draw);
            // The second use doubles the bleed: 1 earlier plus 2 now makes health - 3.
            Assert.Equal(health - 3, Table.OpponentHealth.health);
            ((TamViHo)tamVi).isTriggered = false;
            ((DuongThienDieu)duong).isTriggeredFirstTime = ((DuongThienDieu)duong).isTriggeredSecondTime = false;
            ((DuongThienDieu)duong).fireHeroPowerMultiplier = 1;
            TurnManager.Instance.RemoveOnCombatCalculationPhaseEffects(duong);

            // ChauPhongMa (the opponent's) main skill brings both powers down to 1 in each combat for 5 rounds.
            HeroCard chau = Table.Hero("ChauPhongMa", false);
            Numbers(false, "NumberCard_Human_6");
            Table.Run(chau.PerformEffect());
            Table.Powers(6, 9);
            AtCombat(chau);
            // Both powers go to 1; the opponent's 9 loses 8, the number in the popup. One combat
            // leaves 4 of the 5 rounds.
            Assert.Equal((1, 1, 4), (Table.Mine, Table.Theirs, ((ChauPhongMa)chau).roundsRemaining));
            Assert.Equal("-8", Popup());
            TurnManager.Instance.RemoveOnCombatCalculationPhaseEffects(chau);

            // TayNamThanHau: 3 power to an attacking Fairy combat hero in each combat, for 5 rounds.
            HeroCard tayNam = Table.MakeHero("TayNamThanHau"), fairy = Table.Hero("TienLinhMoc"), ngoCong = CombatManager.Instance.GetPlayerHeroCard();
            Table.Run(tayNam.PerformEffect());
            Table.Powers(0, 0);
            AtCombat(tayNam);
            // NgoCong is not a Fairy, so nothing is added.
            Assert.Equal(0, Table.Mine);
            CombatManager.Instance.SetPlayerHeroCard(fairy);
            AtCombat(tayNam);
            AtPhase(tayNam, Phase.Draw);
            // One Draw phase after the combat leaves 4 of the 5 rounds.
            Assert.Equal((3, 4), (Table.Mine, ((TayNamThanHau)tayNam).roundsRemaining));
            CombatManager.Instance.SetPlayerHeroCard(ngoCong);
            TurnManager.Instance.RemoveOnCombatCalculationPhaseEffects(tayNam);

            // DuongThienDieu and TayNamThanHau on the other screen, where the owner attacks with a Fairy (the copy of
            // DuongThienDieu) and this side defends: each adds its power to that side.
            HeroCard enemyDuong = Table.MakeHero("DuongThienDieu", false), enemyTayNam = Table.MakeHero("TayNamThanHau", false), anLac = CombatManager.Instance.GetOpponentHeroCard();
            Table.Run(enemyDuong.PerformEffect());
            Table.Run(enemyTayNam.PerformEffect());
            CombatManager.Instance.SetOpponentHeroCard(enemyDuong);
            CombatManager.Instance.SetDefenseState_Player();
            CombatManager.Instance.SetAttackState_Opponent();
            AtPhase(enemyDuong, Phase.CombatCalculation);
            Table.Powers(0, 0);
            AtCombat(enemyDuong);
            AtCombat(enemyTayNam);
            // Both land on the opponent's side: 1 from DuongThienDieu plus 3 from TayNamThanHau
            // makes 4.
            Assert.Equal((0, 4), (Table.Mine, Table.Theirs));
            CombatManager.Instance.SetOpponentHeroCard(anLac);
            TurnManager.Instance.RemoveOnCombatCalculationPhaseEffects(enemyDuong);
            TurnManager.Instance.RemoveOnCombatCalculationPhaseEffects(enemyTayNam);

            // ThietDuongLang: after a round, gains 2 power (up to 6) in each defending combat, spent on the next attack.
            HeroCard thiet = Table.MakeHero("ThietDuongLang");
            Table.Run(thiet.PerformEffect());
            CombatManager.Instance.SetDefenseState_Player();
            Table.Powers(0, 0);
            // Five defending combats store more than the cap allows, so the stored power stops at
            // 6.
            for (int i = 0; i < 5; i++)
            {
                AtCombat(thiet);
            }
            CombatManager.Instance.SetAttackState_Player();
            AtCombat(thiet);
            // The attack spends all 6 and clears the trigger.
            Assert.Equal((6, false), (Table.Mine, ((ThietDuongLang)thiet).isTriggered));
            TurnManager.Instance.RemoveOnCombatCalculationPhaseEffects(thiet);
        }

        [Fact]
        public void MainAndSubSkillsOfThisSide()
        {
            // With a 6 of the combat hero's trait (NgoCong, Demon): TienLinhMoc heals 10 and defends; SonDaNhan
            // summons a chosen ally into combat.
            HeroCard tien = Table.Hero("TienLinhMoc"), son = Table.Hero("SonDaNhan"), ally = Table.Hero("TamViHo");
            Numbers(true, "NumberCard_Demon_6");
            int health = Table.Health.health;
            CombatManager.Instance.SetAttackState_Player();
            Table.Run(tien.PerformEffect());
            // The skill turns this side from attack to defense.
            Assert.Equal((health + 10, CombatManager.State.Defense), (Table.Health.health, CombatManager.Instance.playerState));
            Table.Run(((ITarget)son).ChooseTarget(Table.Hero("AnLacTru", false)));
            Assert.Equal("You can only summon another alive allied hero", Note());
            ally.isDead = true;
            Table.Run(((ITarget)son).ChooseTarget(ally));
            ally.isDead = false;
            // A dead ally is refused, leaving the target list empty.
            Assert.Empty(((ITarget)son).target);
            Table.Run(((ITarget)son).ChooseTarget(ally));
            float y = ally.slot.transform.localPosition.y;
            Table.Run(son.PerformEffect());
            // The summoned ally's slot rises 35; the next line moves it back.
            Assert.Equal((ally, y + 35), (CombatManager.Instance.additionalPlayerSelectedHeroCard, ally.slot.transform.localPosition.y));
            ally.slot.transform.localPosition -= Vector3.up * 35;

            // The same skills on the other screen, where the owner is the opponent and the 6 (of AnLacTru's trait) is in
            // the opponent's holder: TienLinhMoc heals and defends that side; SonDaNhan summons the ally sent (42).
            HeroCard enemySon = Table.MakeHero("SonDaNhan", false), enemyAlly = Table.Hero("CuuDaTuong", false);
            // Empties this side's holder so only the opponent's 6 is counted.
            Numbers(true);
            Numbers(false, "NumberCard_Human_6");
            int theirs = HealthManager.Instance.opponentHealth.health;
            CombatManager.Instance.SetAttackState_Opponent();
            Table.Run(Table.MakeHero("TienLinhMoc", false).PerformEffect());
            Assert.Equal((theirs + 10, CombatManager.State.Defense), (HealthManager.Instance.opponentHealth.health, CombatManager.Instance.opponentState));
            ((ITarget)enemySon).ClientRPC_ChooseTarget(enemyAlly);
            y = enemyAlly.slot.transform.localPosition.y;
            Table.Run(enemySon.PerformEffect());
            // On the opponent's side the slot moves down 35 instead of up.
            Assert.Equal(y - 35, enemyAlly.slot.transform.localPosition.y);
            enemyAlly.slot.transform.localPosition += Vector3.up * 35;

            // With two 1s: TienLinhMoc cleanses the debuffs of the non-Demons; SonDaNhan wants 3 Earth heroes (here
            // one), and makes a protection card in hand, also in the opponent's (34).
            Numbers(true, "NumberCard_Demon_1", "NumberCard_Demon_1");
            // One Debuff object in both lists: TienLinhMoc loses it, and the Demon ally keeps it,
            // giving counts 0 and 1.
            Debuff stun = new Debuff { conditionName = "stunned", roundsRemaining = 2 };
            tien.cardData.cardDebuffList.Add(stun);
            ally.cardData.cardDebuffList.Add(stun);
            Table.Run(tien.PerformEffect());
            Assert.Equal((0, 1), (tien.cardData.cardDebuffList.Count, ally.cardData.cardDebuffList.Count));
            ally.cardData.cardDebuffList.Clear();
            // One Earth hero is short of the 3 needed, so the sub skill is refused.
            Assert.NotNull(Table.Refusal(son));
            // Its copy on the other screen (two 1s in the opponent's holder) makes no card there: the owner's is sent.
            Numbers(false, "NumberCard_Human_1", "NumberCard_Human_1");
            Table.Run(enemySon.PerformEffect(), 0.8);
            Assert.Null(GameObject.Find("SpellCard_Player_SonDaNhanCreatedCard"));
            Table.Run(son.PerformEffect(), 0.8);
            Assert.NotNull(GameObject.Find("SpellCard_Player_SonDaNhanCreatedCard"));
            match.Opponent.Shows("SpellCard_Enemy_SonDaNhanCreatedCard", "Face: ", "SpellCard_Enemy_SonDaNhanCreatedCard");

            // NguuGiacVuong makes its protection card in hand (34 too); TruongXuanLoc makes this side regenerate (30).
            Table.Run(Table.MakeHero("NguuGiacVuong").PerformEffect(), 0.8);
            Assert.NotNull(GameObject.Find("SpellCard_Player_NguuGiacVuongCreatedCard"));
            Assert.False(Table.Health.isRegenerating);
            Table.Run(Table.MakeHero("TruongXuanLoc").PerformEffect());
            Assert.True(Table.Health.isRegenerating);

            // ChauPhongMa's sub skill burns (Fire heroes of both sides) cards of the opponent's hand (24).
            HeroCard chau = Table.MakeHero("ChauPhongMa");
            Transform enemyHand = CardHolderManager.Instance.opponentHand.transform;
            Card[] given = Enumerable.Range(0, 5).Select(i => Table.Give("CuongHoa", false)).ToArray();
            // Waits until every given card sits under a slot of the opponent's hand, since the
            // hand is read from slots below.
            Play.Until(() => given.All(card => card.transform.parent.parent == enemyHand));
            // Reads the whole hand, including cards that were already there.
            Card[] hand = Enumerable.Range(0, enemyHand.childCount).Select(i => enemyHand.GetChild(i).GetChild(0).GetComponent<Card>()).ToArray();
            Table.Run(chau.PerformEffect());
            // The burn count equals the number of Fire heroes on both sides, so the hand must hold
            // at least that many cards.
            int fire = GameManager.Instance.playerCardManager.heroCards.Concat(GameManager.Instance.opponentCardManager.heroCards).Count(hero => hero.cardData.element == Element.Fire);
            Assert.Equal(fire, hand.Count(card => card.isDead));
            // Leaves this side's holder empty for later tests.
            Numbers(true);
        }
    }
}
