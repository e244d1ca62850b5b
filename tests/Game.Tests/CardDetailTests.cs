/*
 * Drives a started match through the Play helper's typed commands to check the card detail panel.
 * Holding a hero or a hand card fills in its name, description, skills and element colour.
 * Pointing at a word of a skill text fills the keyword popup for a keyword and clears it
 * otherwise.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CardDetailTests
    {
        [Fact]
        public void ALongPressShowsAHerosNameTextSkillsAndColourAndAHandCardsName()
        {
            // The match's opponent is disposed when the test ends, whether it passes or fails.
            using var opponent = Play.StartMatch();

            Play.Type("hold HeroCard_Player_NgoCong");
            Cards.CardData hero = Play.Find<HeroCard>("HeroCard_Player_NgoCong").cardData;
            Assert.Equal("Ngo Cong", Play.Text("CardDetail_Name"));
            Assert.Equal(hero.description, Play.Text("CardDetail_Description"));
            Assert.Equal("Kĩ năng chính: " + hero.mainSkill, Play.Text("CardDetail_MainSkill_Text"));
            Assert.Equal("Kĩ năng phụ: " + hero.subSkill, Play.Text("CardDetail_SubSkill_Text"));
            // The element colour is given as bytes and compared as a Color, with each byte divided
            // by 255, so green is 135/255.
            Assert.Equal((Color)new Color32(0, 135, 7, 255), Play.Find<Image>("CardDetail_Element").color);

            Transform hand = GameObject.Find("Hand (Player)").transform;
            // Takes the first hand slot that has a child carrying a Card and skips empty slots;
            // First throws if no slot holds a card.
            Card card = Enumerable.Range(0, hand.childCount).Select(i => hand.GetChild(i)).Where(slot => slot.childCount > 0).Select(slot => slot.GetChild(0).GetComponent<Card>()).First(c => c != null);
            Play.Type("hold " + card.name);
            // A number card shows "Lá số" followed by its power, while any other card shows its
            // in-game name.
            Assert.Equal(card is NumberCard ? "Lá số " + card.cardData.power : card.cardData.inGameName, Play.Text("CardDetail_Name"));
        }

        [Fact]
        public void PointingAtAKeywordInASkillTextShowsItsDescriptionAndAnotherWordClearsIt()
        {
            using var opponent = Play.StartMatch();

            Play.Type("hold HeroCard_Enemy_AnLacTru", "point CardDetail_MainSkill_Text Choáng");
            Assert.Equal("Choáng: Đơn vị này sẽ không thể tham chiến", Play.Text("KeywordPopup_Text"));
            Assert.Equal(1f, Play.Find<CanvasGroup>("KeywordPopup").alpha);
            Play.Type("point CardDetail_MainSkill_Text tướng");
            // A word that is not a keyword empties the popup text and fades the popup out to alpha
            // 0.
            Assert.Equal("", Play.Text("KeywordPopup_Text"));
            Assert.Equal(0f, Play.Find<CanvasGroup>("KeywordPopup").alpha);
        }
    }
}
