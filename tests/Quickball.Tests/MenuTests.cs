/*
 * Drives the running game through its menus with scripted gamepad presses, checking which screen
 * is on top, values held inside screens, and settings that outlast a restart. Each test opens a
 * GameDriver in a using block and hands it a script: an iterator yielding Waits (a press, a fixed
 * delay, a frame count, or a condition with a timeout and a description) that the driver steps
 * through between frames. Scripts call d.ToMainMenu() first and forward its Waits, so every menu
 * walk starts from the main menu's first entry. The music-volume test points a second driver at
 * the first one's HOME so the saved settings carry over, and the purchase test changes the static
 * Guide.SimulateTrialMode and sets it back in finally. The crash-screen test skips the driver: it
 * runs ExceptionGame directly, with a GameComponent that answers its message box, and keeps each
 * game in a static list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using PlatformUtil.Menu.Manager;
using PlatformUtil.Menu.Screens;
using Quickball.AI;
using Quickball.CameraObjects;
using Quickball.GameObjects;
using Quickball.Menus;
using Xunit;

namespace Quickball.Tests
{
    public class MenuTests
    {
        [Fact]
        public void TheGameStartsThroughTheSplashAndStartScreenToTheMainMenu()
        {
            using (GameDriver d = new GameDriver())
            {
                d.Run(x => x.ToMainMenu());
            }
        }

        [Fact]
        public void ASkipsTheSplashOnlyWhileItHoldsAndStartLeavesTheStartScreen()
        {
            using (GameDriver d = new GameDriver())
            {
                d.Run(SplashScript);
            }
        }

        static IEnumerable<Wait> SplashScript(GameDriver d)
        {
            // The first press falls in the 0.6 s fade-in and is ignored.
            yield return d.Press(Buttons.A);
            yield return Wait.Seconds(1.2);
            Assert.True(d.Game.Components.OfType<SplashScreen>().Any(), "the splash ended before its time");
            // The second press comes at about 1.2 s, so the 2 s limit below runs out near 3.2 s,
            // well before the unskipped 6.2 s; only a real skip passes.
            yield return d.Press(Buttons.A);
            // Without the skip the splash holds until 6.2 s.
            yield return Wait.Until(() => d.Top is QuickballStartScreen, 2, "the skipped splash to end");
            yield return Wait.Seconds(0.5);
            yield return d.Press(Buttons.Start);
            yield return Wait.Until(() => d.Top is MainMenu, 5, "the main menu");
        }

        [Fact]
        public void TheMainMenuWrapsToHelpAndOptionsWhoseControlsAndHowToPlayPagesOpen()
        {
            using (GameDriver d = new GameDriver())
            {
                d.Run(HelpScript);
            }
        }

        static IEnumerable<Wait> HelpScript(GameDriver d)
        {
            // ToMainMenu is itself a script, so its Waits are forwarded one by one and run in
            // order inside this one.
            foreach (Wait w in d.ToMainMenu()) yield return w;
            // Up from the first entry wraps to the last (Purchase), down from there back to the
            // first; three more down is Help & Options.
            foreach (Wait w in d.Presses(Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A)) yield return w;
            yield return Wait.Until(() => d.Top is OptionsMenu, 5, "the options menu");
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Top is ControllerLayoutScreen, 5, "the controller layout");
            yield return Wait.Seconds(0.5);
            yield return d.Press(Buttons.B);
            // Checking IsActive as well waits until the options menu takes input again, not merely
            // until it is topmost while the layout screen is still leaving.
            yield return Wait.Until(() => d.Top is OptionsMenu && d.Top.IsActive, 5, "the options menu again");
            // A opened Controls from the first entry, so three down from there reaches How To
            // Play.
            foreach (Wait w in d.Presses(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A)) yield return w;
            yield return Wait.Until(() => d.Top is InstructionsScreen, 5, "How To Play");
            InstructionsScreen help = (InstructionsScreen)d.Top;
            string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "instructions.txt"));
            // The screen must hold one page for each '$'-separated section of the shipped file;
            // text with two '$' splits into three pages.
            Assert.Equal(text.Split('$').Length, GameDriver.Field<List<InstructionsPage>>(help, "_pages").Count);
            // Left on the first page stays; each turn waits out the 0.3 s slide.
            foreach (Buttons b in new[] { Buttons.DPadLeft, Buttons.DPadRight, Buttons.DPadRight, Buttons.DPadLeft })
            {
                yield return d.Press(b);
                yield return Wait.Seconds(0.4);
            }
            // Left on page 0 stays at 0, Right goes to 1, Right to 2, and Left returns to 1.
            Assert.Equal(1, GameDriver.Field<int>(help, "_currentPage"));
            yield return d.Press(Buttons.B);
            yield return Wait.Until(() => d.Top is OptionsMenu, 5, "the options menu after How To Play");
        }

        [Fact]
        public void GameDefaultsChangedInTheMenuAreUsedByTheNextGame()
        {
            using (GameDriver d = new GameDriver())
            {
                d.Run(DefaultsScript);
            }
        }

        static IEnumerable<Wait> DefaultsScript(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu()) yield return w;
            // From the first entry, three down is Help & Options.
            foreach (Wait w in d.Presses(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A)) yield return w;
            yield return Wait.Until(() => d.Top is OptionsMenu, 5, "the options menu");
            // In the options menu, four down from the first entry is the game defaults screen.
            foreach (Wait w in d.Presses(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A)) yield return w;
            yield return Wait.Until(() => d.Top is GameDefaultsScreen, 5, "the game defaults");
            // Difficulty Average -> Good, Period 5 -> 10, Substitutions on, Camera Perspective ->
            // Overhead, In-game stats on.
            foreach (Wait w in d.Presses(Buttons.A, Buttons.DPadDown, Buttons.DPadRight, Buttons.DPadDown, Buttons.A,
                Buttons.DPadDown, Buttons.A, Buttons.DPadDown, Buttons.A, Buttons.B)) yield return w;
            yield return Wait.Until(() => d.Top is OptionsMenu && d.Top.IsActive, 5, "the options menu again");
            yield return d.Press(Buttons.B);
            yield return Wait.Until(() => d.Top is MainMenu && d.Top.IsActive, 5, "the main menu again");
            // Still on Help & Options: Quick Game is two up.
            foreach (Wait w in d.Presses(Buttons.DPadUp, Buttons.DPadUp, Buttons.A)) yield return w;
            // The 30 s limit leaves room for the quick game to load.
            yield return Wait.Until(() => d.Game.GameInstance != null, 30, "the quick game");
            // The options are read from the game actually started, so the values set in the
            // defaults screen must have been carried into it.
            GameOptions options = d.Game.GameInstance.Options;
            Assert.Equal(AgentSkill.GOOD, options.AISkill);
            Assert.Equal(10, options.PeriodLength);
            Assert.True(options.Substitutions);
            Assert.True(options.InGameStats);
            Assert.Equal(CameraStyle.OVERHEAD, d.Game.Camera.Style);
        }

        [Fact]
        public void MusicVolumeAppliesAtOnceAndSurvivesAnExitAndRestart()
        {
            using (GameDriver first = new GameDriver())
            {
                first.Run(AudioAndExitScript);
                // The second driver is created inside the first's block, so the first is not yet
                // disposed when its HOME is reused.
                using (GameDriver second = new GameDriver())
                {
                    // The second run uses the first one's HOME (disposing second restores it).
                    Environment.SetEnvironmentVariable("HOME", first.Home);
                    second.Run(RestartScript);
                }
            }
        }

        static IEnumerable<Wait> AudioAndExitScript(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu()) yield return w;
            foreach (Wait w in d.Presses(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A)) yield return w;
            yield return Wait.Until(() => d.Top is OptionsMenu, 5, "the options menu");
            // Up from the options menu's first entry wraps to its last, the audio menu.
            foreach (Wait w in d.Presses(Buttons.DPadUp, Buttons.A)) yield return w;
            yield return Wait.Until(() => d.Top is AudioMenu, 5, "the audio menu");
            // The volume can only be read from a playing cue, so this waits for the music to
            // start.
            yield return Wait.Until(() => MusicVolume(d) >= 0, 10, "the music");
            // The music starts at 0.5, compared to three decimal places.
            Assert.Equal(0.5f, MusicVolume(d), 3);
            // Two down in the audio menu, then Left, lowers the music by one step from 0.5 to 0.4;
            // the check comes with no wait, so the new volume must reach the playing cue at once.
            foreach (Wait w in d.Presses(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadLeft)) yield return w;
            Assert.Equal(0.4f, MusicVolume(d), 3);
            yield return d.Press(Buttons.B);
            yield return Wait.Until(() => d.Top is OptionsMenu && d.Top.IsActive, 5, "the options menu again");
            yield return d.Press(Buttons.B);
            yield return Wait.Until(() => d.Top is MainMenu && d.Top.IsActive, 5, "the main menu again");
            // Exit Game is two down from Help & Options; B in its confirmation stays, A exits.
            foreach (Wait w in d.Presses(Buttons.DPadDown, Buttons.DPadDown, Buttons.A)) yield return w;
            yield return Wait.Until(() => d.Top is ConfirmationDialog, 5, "the exit confirmation");
            yield return d.Press(Buttons.B);
            yield return Wait.Until(() => d.Top is MainMenu && d.Top.IsActive, 5, "the main menu after B");
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Top is ConfirmationDialog, 5, "the exit confirmation again");
            yield return d.Press(Buttons.A);
            // The condition never holds, so this wait ends only when the run stops, here by the
            // game exiting, or at its 5 s limit.
            yield return Wait.Until(() => false, 5, "the game to exit");
        }

        static IEnumerable<Wait> RestartScript(GameDriver d)
        {
            yield return Wait.Seconds(1);
            // After a second the splash is past its fade-in, so A skips it.
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Top is QuickballStartScreen, 10, "the start screen");
            // The music starts on the start screen, before the saved settings are read.
            yield return Wait.Until(() => MusicVolume(d) >= 0, 10, "the music");
            // The cue still has the default 0.5, not the 0.4 saved by the first run.
            Assert.Equal(0.5f, MusicVolume(d), 3);
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Top is MainMenu, 5, "the main menu");
            // Leaving the start screen loads the settings: the 0.4 saved by the first run is read
            // back.
            Assert.Equal(0.4f, d.Game.Settings.getFloatSetting("MusicVolume"), 3);
            Assert.Equal(1, d.Game.Settings.getIntSetting("PeriodLength"));
            // Once loaded, the saved volume is applied to the music already playing.
            Assert.Equal(0.4f, MusicVolume(d), 3);
        }

        [Fact]
        public void TheTrialOffersPurchaseWhichNeedsLiveAndIsWithdrawnOncePaid()
        {
            try
            {
                using (GameDriver d = new GameDriver())
                {
                    d.Run(PurchaseScript);
                }
            }
            finally
            {
                // Guide is static and shared by every test in the process, so trial simulation is
                // turned back on even when the script fails.
                Guide.SimulateTrialMode = true;
            }
        }

        static IEnumerable<Wait> PurchaseScript(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu()) yield return w;
            // Purchase is the last entry, one up from the first; the local profile is not on Live.
            foreach (Wait w in d.Presses(Buttons.DPadUp, Buttons.A)) yield return w;
            yield return Wait.Until(() => d.Top is MessageDialog, 5, "the Live sign-in message");
            // Dismissing the sign-in message leaves the game still in trial mode.
            Assert.True(Guide.IsTrialMode);
            yield return d.Press(Buttons.B);
            yield return Wait.Until(() => d.Top is MainMenu && d.Top.IsActive, 5, "the main menu again");
            // Once paid the entry goes and the selection moves up to Exit Game.
            Guide.SimulateTrialMode = false;
            // Two frames let the main menu see the change and drop its Purchase entry before the
            // next press.
            yield return Wait.Frames(2);
            // A now lands on Exit Game; the confirmation proves the selection moved up.
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Top is ConfirmationDialog, 5, "the exit confirmation");
        }

        [Theory]
        // A folder where the settings file should be cannot be read as one.
        [InlineData("QuickballSettingsFile/Settings/settings.qb", "An error was encountered while reading")]
        // A file where the saved games folder should be leaves the device disconnected.
        [InlineData("", "Storage Device not selected or has become disconnected")]
        public void StorageErrorsShowTheirDialogsAndKeepTheDefaults(string folder, string message)
        {
            using (GameDriver d = new GameDriver())
            {
                // Storage lives in SavedGames under the driver's HOME, with a folder named after
                // the entry assembly.
                string games = Path.Combine(d.Home, "SavedGames");
                // A non-empty case makes a folder at the settings file's path; an empty one makes
                // SavedGames itself a plain file.
                if (folder.Length > 0)
                    Directory.CreateDirectory(Path.Combine(games, Assembly.GetEntryAssembly().GetName().Name, folder));
                else
                    File.WriteAllText(games, "");
                d.Run(x => StorageErrorScript(x, message));
            }
        }

        static IEnumerable<Wait> StorageErrorScript(GameDriver d, string message)
        {
            // The start up to the press that leaves the start screen and loads the settings.
            foreach (Wait w in d.ToMainMenu().Take(5)) yield return w;
            yield return Wait.Until(() => d.Top is MessageDialog, 5, "the storage error");
            // StartsWith, as the dialog's message can go on past the checked text.
            Assert.StartsWith(message, GameDriver.Field<string>(d.Top, "message"));
            // Nothing could be read, so the music volume keeps its default 0.5.
            Assert.Equal(0.5f, d.Game.Settings.getFloatSetting("MusicVolume"), 3);
            yield return d.Press(Buttons.B);
            yield return Wait.Until(() => d.Top is MainMenu && d.Top.IsActive, 5, "the main menu");
        }

        [Fact]
        public void APopupTakesTheInputOverAMenuAndHandsItBackRefreshingTheMenu()
        {
            using (GameDriver d = new GameDriver())
            {
                d.Run(StackScript);
            }
        }

        static IEnumerable<Wait> StackScript(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu()) yield return w;
            // The main menu is kept so later checks can compare the top screen to it by reference.
            GameScreen menu = d.Top;
            // From the first entry, up wraps to Purchase and a second up reaches Exit Game.
            foreach (Wait w in d.Presses(Buttons.DPadUp, Buttons.DPadUp, Buttons.A)) yield return w;
            yield return Wait.Until(() => d.Top is ConfirmationDialog, 5, "the exit confirmation");
            // The menu stays drawn under the popup but gets no input: Down goes to the popup.
            Assert.Equal(ScreenState.Active, menu.ScreenState);
            Assert.False(menu.IsActive);
            yield return d.Press(Buttons.DPadDown);
            // B cancels the popup; if Down had gone to the menu, the selection would have moved
            // off Exit Game.
            yield return d.Press(Buttons.B);
            yield return Wait.Until(() => d.Top == menu, 5, "the popup to go");
            Assert.True(menu.IsActive);
            // Still on Exit Game.
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Top is ConfirmationDialog, 5, "the exit confirmation again");
            yield return d.Press(Buttons.B);
            yield return Wait.Until(() => d.Top == menu, 5, "the popup to go again");

            // A probe menu with a popup added right above it: when the popup closes, the probe
            // must be refreshed exactly once.
            RefreshProbe probe = new RefreshProbe();
            d.Game.ScreenManager.AddScreen(probe);
            d.Game.ScreenManager.AddScreen(new MessageDialog("Over the probe"));
            // Half a second for both added screens to come in.
            yield return Wait.Seconds(0.5);
            Assert.False(probe.IsActive);
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Top == probe, 5, "the message to go");
            Assert.True(probe.IsActive);
            Assert.Equal(1, probe.Refreshes);
        }

        /// <summary>
        /// Counts refreshScreen calls, so the test can check that regaining the top refreshes a
        /// menu once.
        /// </summary>
        sealed class RefreshProbe : MenuScreen
        {
            public int Refreshes;

            public RefreshProbe() : base("PROBE")
            {
            }

            public override void refreshScreen()
            {
                Refreshes++;
            }
        }

        /// <summary>Never disposed, and kept from the finalizer: once a game is disposed, MonoGame crashes
        /// starting the next game in this process.</summary>
        static readonly List<ExceptionGame> s_crashScreens = new List<ExceptionGame>();

        [Fact]
        public void TheCrashScreenShowsItsDetailsWhenAskedAndOtherwiseEndsByItself()
        {
            // 2 picks View Error Details: the details are drawn, and the screen stays.
            CrashScript details = RunCrashScreen("2");
            // The crash screen's text is read from the window title captured while its box was
            // open.
            Assert.Contains("Unexpected Error", details.Title);
            Assert.Contains("[1] Exit to Dashboard [2] View Error Details", details.Title);
            // Picking 2 leaves the screen up, so only the 5 s limit ended this run.
            Assert.True(details.TimedOut, "The crash screen ended after its details were asked for.");
            Assert.True(GameDriver.Field<bool>(details.Game, "displayException"), "The details are not shown.");
            // The box closed once the answer was typed.
            Assert.False(Guide.IsVisible);

            // Enter alone picks the focus button, Exit to Dashboard.
            CrashScript exit = RunCrashScreen(string.Empty);
            // Enter alone made the screen exit within the 5 s limit.
            Assert.False(exit.TimedOut, "The crash screen did not end by itself.");
        }

        static CrashScript RunCrashScreen(string answer)
        {
            // Each run gets a fresh game, since Run returns only once that game exits.
            ExceptionGame game = new ExceptionGame(new InvalidOperationException("A test crash"));
            s_crashScreens.Add(game);
            CrashScript script = new CrashScript(game, answer);
            game.Components.Add(script);
            // Blocks until the game exits, by its own choice or by CrashScript's limit; the script
            // then holds what it saw.
            game.Run();
            return script;
        }

        /// <summary>Once the crash screen's message box is open, reads the window title and types the
        /// answer and Enter into the window; ends the game after five seconds.</summary>
        sealed class CrashScript : GameComponent
        {
            /// <summary>
            /// The 5 s limit counts from construction, just before the game runs.
            /// </summary>
            readonly DateTime _end = DateTime.UtcNow.AddSeconds(5);
            readonly string _answer;

            public string Title { get; private set; }
            public bool TimedOut { get; private set; }

            public CrashScript(Game game, string answer) : base(game)
            {
                _answer = answer;
            }

            public override void Update(GameTime gameTime)
            {
                // Checking Title for null types the answer only once, on the first update where
                // the box is visible.
                if (Title == null && Guide.IsVisible)
                {
                    Title = Game.Window.Title;
                    LeagueTests.Type(Game.Window, _answer);
                }
                // Past the limit the game is ended here, and TimedOut tells the test that it did
                // not end by itself.
                if (DateTime.UtcNow > _end)
                {
                    TimedOut = true;
                    Game.Exit();
                }
            }
        }

        /// <summary>The volume the playing background music was given, or -1 before it starts.</summary>
        static float MusicVolume(GameDriver d)
        {
            Cue music = GameDriver.Field<Cue>(d.Game, "_bgMusicCue");
            // Reads the Volume variable the game set on the cue in its _bgMusicCue field.
            return music == null ? -1 : music.GetVariable("Volume");
        }

    }
}
