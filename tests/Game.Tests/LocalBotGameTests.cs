/*
 * Runs a Server component inside this process and tests it through its editor buttons, which
 * `Press` finds and invokes by reflection. The test reads the client the server holds in a private
 * field and checks the bot game dealt to both sides. It then captures console output while sending
 * a message to confirm the message arrived.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using EditorAttributes;
using JALDALIX.Duel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LocalBotGameTests
    {
        /// <summary>
        /// Finds the field whose ButtonField attribute names `method`; `Single` throws unless
        /// exactly one such field exists. It then invokes the public, parameterless method of that
        /// name.
        /// </summary>
        private static void Press(MonoBehaviour component, string method)
        {
            var button = component.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                .Select(field => field.GetCustomAttribute<ButtonFieldAttribute>())
                .Single(attribute => attribute != null && attribute.FunctionName == method);
            component.GetType().GetMethod(button.FunctionName).Invoke(component, null);
        }

        [Fact]
        public void StartServerDealsTheBotGameAndSendMessageReachesTheLocalServer()
        {
            Engine.Clear();
            var server = new GameObject("Server").AddComponent<Server>();

            Press(server, "StartServer");

            // `_client` is private, so it is read by reflection.
            var client = (Client)typeof(Server).GetField("_client", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            var duel = client.DuelManager;
            Assert.Equal(2, duel.GameData.PlayerDatas.Length);
            Assert.All(duel.GameData.PlayerDatas, player => Assert.Equal(30, player.LifePoint));
            Assert.Equal(10, duel.GetPlayerData(duel.UserPlayerIdx).Hands.Count);
            // The opponent draws as many, unknown to this side, from a deck like this side's.
            Assert.Equal(10, duel.GetPlayerData(duel.OppPlayerIdx).Hands.Count);
            Assert.Equal(duel.GetPlayerData(duel.UserPlayerIdx).DrawPileNumber, duel.GetPlayerData(duel.OppPlayerIdx).DrawPileNumber);

            var output = new StringWriter();
            // The previous writer is kept so the `finally` block can restore it even when the
            // press throws, which keeps later output off the capture.
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Press(server, "SendMessage");
            }
            finally
            {
                Console.SetOut(console);
            }
            // The expected line carries the message type's full name, namespace included.
            Assert.Contains("Next turn message received: " + typeof(NextTurnMessage).FullName, output.ToString());
            Engine.Clear();
        }
    }
}
