using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PlatformUtil.Menu.Manager;
using Quickball.Menus;

namespace Quickball.Tests
{
    /// <summary>
    /// Runs the real QuickballGame from its start and plays a script on the game's own thread: the
    /// script yields to let frames pass, and presses buttons on a virtual pad in between.
    /// </summary>
    public sealed class GameDriver : IDisposable
    {
        readonly TempHome _home = new TempHome();

        public QuickballGame Game { get; private set; }
        public VirtualPad Pad { get; private set; }

        public void Dispose()
        {
            _home.Dispose();
        }

        public string Home { get { return _home.Path; } }

        public GameScreen Top { get { return Game.ScreenManager.CurrentScreen; } }

        /// <summary>
        /// MonoGame's desktop platform can't start a game in a process where another was disposed
        /// (disposing shuts SDL down), so the games of earlier tests are kept, not disposed.
        /// </summary>
        static readonly List<QuickballGame> s_games = new List<QuickballGame>();
        static VirtualPad s_pad;

        /// <summary>Starts the game and runs it until the script ends; rethrows what the script throws.</summary>
        public void Run(Func<GameDriver, IEnumerable<Wait>> script)
        {
            Exception failure = null;
            // The loading screen keeps its frame, built on the sprite batch of the game that first
            // drew it, in a static field: in this process each game needs its own.
            typeof(LoadingScreen).GetField("_frame", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Game = new QuickballGame();
            s_games.Add(Game);
            if (s_pad == null)
                s_pad = new VirtualPad();
            Pad = s_pad;
            IEnumerator<Wait> steps = script(this).GetEnumerator();
            Wait current = Wait.Frames(1);
            Game.Components.Add(new ScriptRunner(Game, () =>
            {
                try
                {
                    if (!current.Done())
                        return;
                    if (steps.MoveNext())
                        current = steps.Current;
                    else
                        Game.Exit();
                }
                catch (Exception e)
                {
                    failure = e;
                    Game.Exit();
                }
            }));
            Game.Run();
            if (failure != null)
                throw new Exception("The script failed: " + failure.Message, failure);
        }

        /// <summary>
        /// Holds the button a tenth of a second, lets it go and waits as long again. By time, not
        /// by frames: when the game runs behind, several updates share one read of the pad.
        /// </summary>
        public Wait Press(Buttons button)
        {
            Pad.Set(button, true);
            DateTime release = DateTime.UtcNow.AddSeconds(0.1);
            bool released = false;
            return Wait.When(() =>
            {
                if (!released && DateTime.UtcNow >= release)
                {
                    Pad.Set(button, false);
                    released = true;
                }
                return released && DateTime.UtcNow >= release.AddSeconds(0.1);
            });
        }

        public IEnumerable<Wait> Presses(params Buttons[] buttons)
        {
            foreach (Buttons button in buttons)
                yield return Press(button);
        }

        /// <summary>From the program's start through the splash and start screens to the main menu.</summary>
        public IEnumerable<Wait> ToMainMenu()
        {
            yield return Wait.Seconds(1);
            yield return Press(Buttons.A);
            yield return Wait.Until(() => Top is QuickballStartScreen, 10, "the start screen");
            yield return Wait.Seconds(1);
            yield return Press(Buttons.A);
            yield return Wait.Until(() => Top is MainMenu, 10, "the main menu");
            yield return Wait.Seconds(0.6);
        }

        /// <summary>Runs one script in a game of its own, on a fresh HOME.</summary>
        public static void Play(Func<GameDriver, IEnumerable<Wait>> script)
        {
            using (GameDriver d = new GameDriver())
                d.Run(script);
        }

        /// <summary>Reads a field the game's classes keep to themselves.</summary>
        public static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        sealed class ScriptRunner : GameComponent
        {
            readonly Action _step;

            public ScriptRunner(Game game, Action step) : base(game)
            {
                _step = step;
                UpdateOrder = int.MaxValue;
            }

            public override void Update(GameTime gameTime)
            {
                _step();
            }
        }
    }

    /// <summary>What a script waits for before its next step.</summary>
    public sealed class Wait
    {
        readonly Func<bool> _done;

        Wait(Func<bool> done)
        {
            _done = done;
        }

        public bool Done()
        {
            return _done();
        }

        public static Wait When(Func<bool> done)
        {
            return new Wait(done);
        }

        public static Wait Frames(int count)
        {
            int left = count;
            return new Wait(() => --left <= 0);
        }

        public static Wait Seconds(double seconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            return new Wait(() => DateTime.UtcNow >= end);
        }

        /// <summary>Waits until the condition holds; fails after the timeout.</summary>
        public static Wait Until(Func<bool> condition, double timeoutSeconds, string what)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            return new Wait(() =>
            {
                if (condition())
                    return true;
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("Timed out waiting for " + what);
                return false;
            });
        }
    }
}
