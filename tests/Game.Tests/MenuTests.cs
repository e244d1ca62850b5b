using System.Linq;
using System.Reflection;
using Nakama;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// This adds a sixth hero to the five in `Play.Heroes`, so `Pick(6)` can try to overfill
        /// the slots.
        /// </summary>
        private static readonly string[] Heroes = Play.Heroes.Append("AnLacTru").ToArray();

        private static void ChooseMode()
        {
            Play.Type("click ChooseModeButton");
            // Runs frames for 0.8 s so the body switch has finished before the next click.
            Play.Frames(0.8);
        }

        private static void Pick(int count)
        {
            // Clicks the first `count` heroes in the list, in order.
            Play.Type(Heroes.Take(count).Select(hero => "click Hero_" + hero).ToArray());
        }

        private static string[] Slots()
        {
            // Reads the name text of slots 1 to 5; an empty slot reads as "".
            return Enumerable.Range(1, 5).Select(i => Play.Text($"SelectedHero_{i}_Name")).ToArray();
        }

        [Fact]
        public void SignInShowsTheSessionsNameAndId()
        {
            Play.Boot();

            // The session is private, so it is read by reflection.
            var session = (ISession)typeof(NakamaServer).GetField("session", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NakamaServer.Instance);
            Assert.Equal(session.Username, Play.Text("PlayerInfoUI_Name"));
            Assert.Equal(session.UserId, Play.Text("PlayerInfoUI_Id"));
            Assert.Matches("^[0-9]+$", session.Username);
        }

        [Fact]
        public void ChooseModeHidesTheMainBodyAndShowsTheModeBody()
        {
            Play.Boot();

            ChooseMode();

            Assert.False(Play.Find<CanvasGroup>("BodyMain").blocksRaycasts);
            Assert.Equal(0, Play.Find<CanvasGroup>("BodyMain").alpha);
            Assert.True(Play.Find<CanvasGroup>("BodyMode").blocksRaycasts);
            Assert.Equal(1, Play.Find<CanvasGroup>("BodyMode").alpha);
        }

        [Fact]
        public void FiveHeroesFillTheSlotsASixthIsRefusedAndConfirmNeedsFive()
        {
            Play.Boot();
            ChooseMode();

            // With only four heroes, Confirm leaves the selection panel blocking raycasts, so it
            // stays open.
            Pick(4);
            Play.Type("click ConfirmButton");
            Assert.True(Play.Find<CanvasGroup>("HeroSelectionManager").blocksRaycasts);

            // Clicking the first four again leaves them in place. The fifth fills the last slot
            // and the sixth is refused, so the slots hold the five in order and the deck lists
            // five cards.
            Pick(6);
            Assert.Equal(new[] { "Ngo Cong", "Son Da Nhan", "Tam Vi Ho", "Tien Linh Moc", "Duong Thien Dieu" }, Slots());
            Assert.Equal(5, PlayerDeckManager.Instance.cardScriptableObjectsList.Count);

            // Clicking a filled slot empties it and drops that card from the deck. Clicking the
            // hero again refills the same slot 2.
            Play.Type("click SelectedHero_2");
            Assert.Equal("", Play.Text("SelectedHero_2_Name"));
            Assert.Equal(4, PlayerDeckManager.Instance.cardScriptableObjectsList.Count);
            Play.Type("click Hero_SonDaNhan");
            Assert.Equal("Son Da Nhan", Play.Text("SelectedHero_2_Name"));

            Play.Type("click ConfirmButton");
            Assert.False(Play.Find<CanvasGroup>("HeroSelectionManager").blocksRaycasts);
        }

        [Fact]
        public void CreateRoomNeedsFiveHeroesThenWaitsInASixDigitRoom()
        {
            Play.Boot();
            ChooseMode();

            // With four heroes, no room is made: after 0.3 s the match name is still empty.
            Pick(4);
            Play.Type("click CreateRoomButton");
            Play.Frames(0.3);
            Assert.Empty(NakamaServer.Instance.matchName);

            Pick(5);
            Play.Type("click CreateRoomButton");
            Play.Until(() => !string.IsNullOrEmpty(Play.Text("LobbyPanel_RoomId")));

            Assert.Matches("^[0-9]{6}$", NakamaServer.Instance.matchName);
            Assert.Equal(NakamaServer.Instance.matchName, Play.Text("LobbyPanel_RoomId"));
            Assert.Equal(Play.Text("PlayerInfoUI_Name"), Play.Text("WaitingForOpponentUI_Username"));
            // The waiting counter must count up at least to a text ending in 0:01.
            Play.Until(() => Play.Text("WaitingForOpponentUI_Counter").EndsWith("0:01"));
        }

        /// <summary>
        /// There are three ways to join, and `{0}` is replaced with the room number.
        /// </summary>
        [Theory]
        [InlineData("type JoinMatchInput {0}", "click JoinMatchButton")]
        [InlineData("click OpenJoinRoomButton", "type JoinRoomInput {0}", "click JoinRoomPanelButton")]
        [InlineData("click OpenJoinRoomButton", "type JoinRoomInput {0}", "click JoinRoomButton")]
        public void JoiningByTheNumberShowsBothPlayersInBothLobbies(params string[] join)
        {
            Play.Boot();
            using var creator = new Opponent();
            string creatorName = creator.WaitFor("PlayerInfoUI_Name: ");
            Play.PickHeroes(creator.Type, Play.OpponentHeroes);
            creator.Type("click CreateRoomButton");
            // The room id is printed only on request, so "show LobbyPanel" is repeated until the
            // id appears.
            string room = creator.WaitFor("LobbyPanel_RoomId: ", () => creator.Type("show LobbyPanel"));

            ChooseMode();
            Play.Type(join.Select(line => string.Format(line, room)).ToArray());
            // Each lobby puts its own player on the left and the other player on the right.
            Play.Until(() => Play.Text("RightPlayer_Name") == creatorName);

            string name = Play.Text("PlayerInfoUI_Name");
            Assert.Equal(name, Play.Text("LeftPlayer_Name"));
            Assert.Equal(room, Play.Text("LobbyPanel_RoomId"));
            creator.WaitFor("RightPlayer_Name: ", () => creator.Type("show LobbyPanel"), name);
            // No new request is needed here: the search restarts from the opponent's first output
            // line, so lines printed for the previous request are included.
            creator.WaitFor("LeftPlayer_Name: ", null, creatorName);
        }
    }
}
