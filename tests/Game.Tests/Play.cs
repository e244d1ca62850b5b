using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Nakama;
using TMPro;
using UnityEngine;
using Xunit.Sdk;

namespace Game.Tests
{
    // Drives this process's client as the example host does, against the Nakama server stand-in started here.
    internal static class Play
    {
        private static WebApplication server;
        private static NakamaServer client;

        public static void Boot()
        {
            // The stub server starts once per process and serves every later Boot. Port 0 lets the
            // OS pick a free port, which reaches the client through NAKAMA_PORT.
            if (server == null)
            {
                // Started on a pool thread, so blocking on the result here cannot wait on a
                // continuation queued to this thread.
                server = Task.Run(() => NakamaStub.Program.StartAsync(0)).GetAwaiter().GetResult();
                Environment.SetEnvironmentVariable("NAKAMA_PORT", NakamaStub.Program.GetPort(server).ToString());
            }
            // The previous client leaves and the engine is cleared before the host boots again, so
            // the client found below belongs to this boot.
            Leave();
            Engine.Clear();
            Host.Boot();
            Until(() => NakamaServer.Instance != null);
            client = NakamaServer.Instance;
        }

        // This client leaves the server, so that no event of its socket reaches a later test's scene.
        public static void Leave()
        {
            if (client != null)
            {
                // The socket is read from the private field "socket" by reflection, so renaming
                // that field breaks this line.
                var socket = (ISocket)typeof(NakamaServer).GetField("socket", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
                // Closed on a pool thread and waited for, so the socket is shut before the next
                // scene exists.
                Task.Run(() => socket.CloseAsync()).Wait();
                client = null;
            }
        }

        public static readonly string[] Heroes = { "NgoCong", "SonDaNhan", "TamViHo", "TienLinhMoc", "DuongThienDieu" };
        public static readonly string[] OpponentHeroes = { "AnLacTru", "ChauPhongMa", "CuuDaTuong", "KhuongLangThan", "HoaLongKhuyen" };

        // Main menu to a confirmed pick of heroes, typed into either client.
        public static void PickHeroes(Action<string[]> type, string[] heroes)
        {
            type(new[] { "click ChooseModeButton" });
            // Gives the mode screen 0.8 s of frames before the hero buttons are clicked.
            Frames(0.8);
            type(heroes.Select(hero => "click Hero_" + hero).Append("click ConfirmButton").ToArray());
        }

        // This client creates a room, a second client joins it; returns the second client once both are in
        // Play_Scene, the dice have said who acts first and this client has dealt both sides' five heroes.
        public static Opponent StartMatch()
        {
            Boot();
            var opponent = new Opponent();
            PickHeroes(Type, Heroes);
            PickHeroes(opponent.Type, OpponentHeroes);
            Type("click CreateRoomButton");
            // The room's name is set only once it exists, and the opponent types that name to
            // join.
            Until(() => !string.IsNullOrEmpty(NakamaServer.Instance.matchName));
            opponent.Type("type JoinMatchInput " + NakamaServer.Instance.matchName, "click JoinMatchButton");
            Until(() => Text("NotificationText_Text")?.EndsWith("act first") == true, 30);
            // The opponent's screen shows the reverse of this client's dice result: if this client
            // acts first, the opponent shows "Opponent act first".
            opponent.WaitFor("NotificationText_Text: ", () => opponent.Type("show NotificationText"), MyTurn ? "Opponent act first" : "You act first");
            Until(() => GameManager.Instance.playerCardManager.heroCards.Count == 5 && GameManager.Instance.opponentCardManager.heroCards.Count == 5, 30);
            return opponent;
        }

        public static bool MyTurn => TurnManager.Instance.IsMyTurn();

        // Typed input, one pointer action on a named object.
        public static void Type(params string[] lines)
        {
            foreach (string line in lines)
            {
                Host.Run(line);
                // 0.05 s of frames after each line, so one action lands before the next is typed.
                Frames(0.05);
            }
        }

        /// <summary>
        /// Runs an engine frame about every 5 ms until the condition holds, and throws
        /// XunitException after the given seconds. A condition that is already true runs no frame.
        /// </summary>
        public static void Until(Func<bool> condition, double seconds = 15)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                {
                    throw new XunitException("timed out waiting");
                }
                Engine.Frame();
                Thread.Sleep(5);
            }
        }

        public static void Frames(double seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            // The limit is one second over the wait, so waiting out the frames never times out.
            Until(() => clock.Elapsed.TotalSeconds >= seconds, seconds + 1);
        }

        public static string Text(string name)
        {
            GameObject go = GameObject.Find(name);
            // Null when no object has this name.
            return go == null ? null : go.GetComponent<TMP_Text>().text;
        }

        public static T Find<T>(string name) where T : Component
        {
            return GameObject.Find(name).GetComponent<T>();
        }
    }

    // A second client: the example program, driven by its typed input.
    internal sealed class Opponent : IDisposable
    {
        private readonly Process process;
        private readonly List<string> output = new List<string>();

        public Opponent()
        {
            // Runs the host assembly with dotnet as a second process, with its input and output
            // redirected so lines can be typed to it and read back.
            var start = new ProcessStartInfo("dotnet", "\"" + typeof(Host).Assembly.Location + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            process = Process.Start(start);
            process.OutputDataReceived += (sender, line) =>
            {
                // Output lines arrive on another thread, so every read and write of output takes
                // this lock.
                lock (output)
                {
                    // A null line (end of stream) is kept as an empty one, which never matches a
                    // non-empty value.
                    output.Add(line.Data ?? "");
                }
            };
            process.BeginOutputReadLine();
            // The constructor returns only once the opponent prints a player name, or throws after
            // 15 s.
            WaitFor("PlayerInfoUI_Name: ", () => Type("show PlayerInfoUI"));
        }

        public void Type(params string[] lines)
        {
            foreach (string line in lines)
            {
                process.StandardInput.WriteLine(line);
            }
        }

        // Runs this process's frames until the opponent prints (from its line from on) a line starting with prefix, followed by value when
        // given (which may go on over the next lines), else by any text; returns the rest of that line. ask, when given, is done every 0.2 s until then.
        public string WaitFor(string prefix, Action ask = null, string value = null, double seconds = 15, int from = 0)
        {
            string found = null;
            int seen = from;
            // Starts at -1 so ask runs on the first check.
            double asked = -1;
            Stopwatch clock = Stopwatch.StartNew();
            Play.Until(() =>
            {
                if (ask != null && clock.Elapsed.TotalSeconds - asked >= 0.2)
                {
                    asked = clock.Elapsed.TotalSeconds;
                    ask();
                }
                lock (output)
                {
                    // seen carries over between checks, so each printed line is examined once and
                    // the first match ends the scan.
                    for (; seen < output.Count && found == null; seen++)
                    {
                        string rest = output[seen].StartsWith(prefix) ? output[seen].Substring(prefix.Length) : null;
                        // rest plus the next two lines, so value may span up to three lines: value
                        // "A\nB" matches rest "A" when the next line is "B".
                        string lines = rest + "\n" + string.Join("\n", output.Skip(seen + 1).Take(2));
                        // With no value, any non-empty rest matches, and an empty rest never does.
                        if (rest != null && (value == null ? rest != "" : rest == value || lines.StartsWith(value + "\n")))
                        {
                            found = rest;
                        }
                    }
                }
                return found != null;
            }, seconds);
            return found;
        }

        // What the opponent's screen shows under name: a line prefix + value.
        public void Shows(string name, string prefix, string value)
        {
            WaitFor(prefix, () => Type($"show \"{name}\""), value);
        }

        // What the opponent's screen shows under name now: the first line starting with prefix that it prints after this call.
        public string Now(string name, string prefix)
        {
            int from;
            lock (output)
            {
                // Only lines printed after this point count, so an earlier answer to the same show
                // is not taken.
                from = output.Count;
            }
            return WaitFor(prefix, () => Type($"show \"{name}\""), from: from);
        }

        public void Dispose()
        {
            // This process's client leaves first. The opponent then gets 3 s to quit on "quit"
            // before it is killed.
            Play.Leave();
            Type("quit");
            if (!process.WaitForExit(3000))
            {
                process.Kill();
            }
        }
    }
}
