using System;
using System.Collections.Generic;
using System.Diagnostics;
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

        public static void Boot()
        {
            if (server == null)
            {
                server = Task.Run(() => NakamaStub.Program.StartAsync(0)).GetAwaiter().GetResult();
                Environment.SetEnvironmentVariable("NAKAMA_PORT", NakamaStub.Program.GetPort(server).ToString());
            }
            if (NakamaServer.Instance != null)
            {
                // The last test's client leaves, so that no event of its socket reaches this one's scene.
                var socket = (ISocket)typeof(NakamaServer).GetField("socket", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NakamaServer.Instance);
                Task.Run(() => socket.CloseAsync()).Wait();
            }
            Engine.Clear();
            Host.Boot();
            Until(() => NakamaServer.Instance != null);
        }

        // Typed input, one pointer action on a named object.
        public static void Type(params string[] lines)
        {
            foreach (string line in lines)
            {
                Host.Run(line);
                Frames(0.05);
            }
        }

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
            Until(() => clock.Elapsed.TotalSeconds >= seconds, seconds + 1);
        }

        public static string Text(string name)
        {
            GameObject go = GameObject.Find(name);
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
            var start = new ProcessStartInfo("dotnet", "\"" + typeof(Host).Assembly.Location + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            process = Process.Start(start);
            process.OutputDataReceived += (sender, line) =>
            {
                lock (output)
                {
                    output.Add(line.Data ?? "");
                }
            };
            process.BeginOutputReadLine();
            WaitFor("PlayerInfoUI_Name: ", () => Type("show PlayerInfoUI"));
        }

        public void Type(params string[] lines)
        {
            foreach (string line in lines)
            {
                process.StandardInput.WriteLine(line);
            }
        }

        // Runs this process's frames until the opponent prints a line starting with prefix, followed by value when
        // given, else by any text; returns the rest. ask, when given, is done every 0.2 s until then.
        public string WaitFor(string prefix, Action ask = null, string value = null, double seconds = 15)
        {
            string found = null;
            int seen = 0;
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
                    for (; seen < output.Count && found == null; seen++)
                    {
                        string rest = output[seen].StartsWith(prefix) ? output[seen].Substring(prefix.Length) : null;
                        if (rest != null && (value == null ? rest != "" : rest == value))
                        {
                            found = rest;
                        }
                    }
                }
                return found != null;
            }, seconds);
            return found;
        }

        public void Dispose()
        {
            Type("quit");
            if (!process.WaitForExit(3000))
            {
                process.Kill();
            }
        }
    }
}
