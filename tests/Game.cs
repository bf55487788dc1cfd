using System;
using System.IO;
using System.Linq;
using FeedAndGrow;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // the example's scenes and assets on the stand-in loop, with simulated time and the console captured
    public class Game : IDisposable
    {
        public const float Step = 1f / 30f;
        public readonly StringWriter Log = new StringWriter();
        readonly TextWriter console = Console.Out;
        readonly Commands commands;

        public Game(string promo = null, string prefs = null)
        {
            // the host is reset before the statics, so nothing left from an earlier game sees the
            // new values
            Host.Reset();
            // the game's statics as a new process starts them
            SpectateButton.IsSpectating = true;
            Assets.Code.UI.PlaytimeMenu.STATE = false;
            Assets.Code.UI.MyFishState.RespawnTimer = 5f;
            PlayerCurrency.Amount = 0;
            Assets.Code.LivingEntity.FishAmountList.Clear();
            // captured before the menu loads, so everything the game prints lands in Log
            Console.SetOut(Log);
            // a fresh temporary prefs file per game unless one is given, so settings never carry
            // from one test to the next
            Host.PrefsFile = prefs ?? Path.GetTempFileName();
            // by default the promo is fetched from port 1 on this machine, where nothing is
            // expected to answer
            World.Setup(null, promo ?? "http://127.0.0.1:1/");
            Host.Play("MainMenu");
            commands = new Commands(Run);
            // one frame, so the menu has run its first frame when the constructor returns
            Run(0f);
        }

        // a game on the Reef, spectating, with the given points
        public static Game Reef(int points = 0)
        {
            var game = new Game();
            // set before the Reef loads, so the fish lists and the currency label start from these
            // points
            PlayerCurrency.Amount = points;
            game.Do("click Play", "click Reef", "wait 1");
            return game;
        }

        // the components T of every live object
        public static T[] All<T>() where T : Component
        {
            return Host.Objects.Select(o => o.GetComponent<T>()).Where(c => c != null).ToArray();
        }

        // runs frames of simulated time (at least one)
        public void Run(float seconds)
        {
            // the t == 0 test makes Run(0) one frame; Run(1f) runs about 30 frames of 1/30 s
            for (float t = 0f; t == 0f || t < seconds; t += Step) Host.Frame(Step);
        }

        // runs frames until done, for at most 10 s of real time (what other threads or processes do takes real time)
        public void Until(Func<bool> done)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < 10)
            {
                // gives other threads and processes real time between frames
                System.Threading.Thread.Sleep(5);
                Run(0f);
            }
        }

        public void Do(params string[] lines)
        {
            foreach (var line in lines) commands.Run(line);
        }

        public string Screen()
        {
            // only what this call prints is returned, not the earlier log
            var before = Log.ToString().Length;
            Commands.Screen();
            return Log.ToString().Substring(before);
        }

        public void Dispose()
        {
            // the host is reset while output is still captured, so teardown messages do not reach
            // the real console
            Host.Reset();
            Console.SetOut(console);
        }
    }
}
