using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil;
using Quickball.AI;
using Quickball.FieldObjects;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.GameObjects;
using Quickball.LeagueObjects;
using Quickball.Menus;
using Xunit;

namespace Quickball.Tests
{
    public class MatchTests
    {
        /// <summary>Main menu, Quick Game, the intro skipped with A, until the surge starts play.</summary>
        static IEnumerable<Wait> ToQuickGame(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu())
                yield return w;
            yield return d.Press(Buttons.DPadDown);
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Game.GameInstance != null, 10, "the match");
            yield return Wait.Seconds(1);
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Game.GameInstance.State == GameState.IN_GAME, 15, "the surge");
        }

        [Fact]
        public void ExhibitionPicksTeamsAndSetsUpTheMatch()
        {
            GameDriver.Play(d => Exhibition(d));
        }

        static IEnumerable<Wait> Exhibition(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu())
                yield return w;
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Top is TeamSelectScreen, 5, "team select");
            yield return Wait.Seconds(0.6);
            // The visitor, then a wrong home pick taken back with X, then the home team.
            yield return d.Press(Buttons.A);
            yield return d.Press(Buttons.DPadRight);
            yield return d.Press(Buttons.A);
            yield return d.Press(Buttons.X);
            yield return d.Press(Buttons.DPadRight);
            yield return d.Press(Buttons.A);
            yield return d.Press(Buttons.Start);
            yield return Wait.Until(() => d.Top is GameSetupScreen, 5, "game setup");
            yield return Wait.Seconds(0.6);
            // A steps the difficulty once; right moves pad one to the home side.
            yield return d.Press(Buttons.A);
            yield return d.Press(Buttons.DPadRight);
            yield return Wait.Seconds(0.3);
            yield return d.Press(Buttons.Start);
            yield return Wait.Until(() => d.Game.GameInstance != null, 10, "the match");

            GameInstance gi = d.Game.GameInstance;
            Assert.Same(d.Game.League.Teams[(int)TeamNames.BOSTON], gi.Teams[GameInstance.VISITING_TEAM]);
            Assert.Same(d.Game.League.Teams[(int)TeamNames.MIAMI], gi.Teams[GameInstance.HOME_TEAM]);
            Assert.Equal(AgentSkill.GOOD, gi.Options.AISkill);
            Assert.Equal(5, gi.Options.PeriodLength);
            Assert.Equal(new[] { ControlTeam.HOME_TEAM, ControlTeam.NONE, ControlTeam.NONE, ControlTeam.NONE }, gi.Options.Controls);

            yield return Wait.Seconds(1);
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => gi.State == GameState.IN_GAME, 15, "the surge");
            Assert.True(TimeHelper.isGamewatchRunning());
        }

        [Fact]
        public void QuickGameGivesTheHomeTeamToThePadThatChoseIt()
        {
            GameDriver.Play(d => QuickGame(d));
        }

        /// <summary>Pad one goes down to Quick Game; a second pad plugged in chooses it.</summary>
        static IEnumerable<Wait> QuickGameOnPadTwo(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu())
                yield return w;
            VirtualPad two = new VirtualPad();
            yield return Wait.Seconds(0.3);
            yield return d.Press(Buttons.DPadDown);
            two.Set(Buttons.A, true);
            yield return Wait.Frames(4);
            two.Set(Buttons.A, false);
            yield return Wait.Until(() => d.Game.GameInstance != null, 10, "the match");
        }

        static IEnumerable<Wait> QuickGame(GameDriver d)
        {
            foreach (Wait w in QuickGameOnPadTwo(d))
                yield return w;
            GameInstance gi = d.Game.GameInstance;
            Assert.NotSame(gi.Teams[0], gi.Teams[1]);
            Assert.Equal(new[] { ControlTeam.NONE, ControlTeam.HOME_TEAM, ControlTeam.NONE, ControlTeam.NONE }, gi.Options.Controls);
            Assert.Equal(PlayerIndex.Two, gi.getPlayer(GameInstance.HOME_TEAM, GameInstance.POS_CENTER).Index);
            yield return Unplug();
        }

        static bool Showing<T>(GameInstance gi)
        {
            return gi.PopupManager.MessageList.Exists(m => m is T && !m.IsFinished);
        }

        [Fact]
        public void PauseStatsOptionsAndQuitGoBackToTheMenus()
        {
            GameDriver.Play(d => PauseAndQuit(d));
        }

        static IEnumerable<Wait> PauseAndQuit(GameDriver d)
        {
            foreach (Wait w in ToQuickGame(d))
                yield return w;
            GameInstance gi = d.Game.GameInstance;

            // Back cycles the camera style and keeps it in the settings.
            yield return d.Press(Buttons.Back);
            Assert.Equal(CameraObjects.CameraStyle.OVERHEAD, d.Game.Camera.Style);
            Assert.Equal(2, d.Game.Settings.getIntSetting("CameraStyle"));

            yield return d.Press(Buttons.Start);
            Assert.True(gi.Paused);
            Assert.False(TimeHelper.isGamewatchRunning());
            yield return d.Press(Buttons.Start);
            Assert.False(gi.Paused);
            Assert.True(TimeHelper.isGamewatchRunning());

            yield return d.Press(Buttons.Start);
            yield return d.Press(Buttons.Y);
            Assert.True(Showing<GraphicsObjects.GameStatsBox>(gi));
            // A closes the stats box, not the pause.
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => !Showing<GraphicsObjects.GameStatsBox>(gi), 3, "the stats box to close");
            Assert.True(gi.Paused);

            yield return d.Press(Buttons.B);
            Assert.True(gi.IsOptionsScreenUp);
            float volume = d.Game.Settings.getFloatSetting("SoundEffectsVolume");
            yield return d.Press(Buttons.DPadLeft);
            Assert.Equal(volume - 0.1f, d.Game.Settings.getFloatSetting("SoundEffectsVolume"), 3);
            // The menus' sounds follow the same setting.
            Assert.Same(d.Game.Settings.getSetting("SoundEffectsVolume"), d.Game.ScreenManager.VolumeSetting);
            // Up from the first row wraps to Quit Game; B on the confirmation goes back.
            yield return d.Press(Buttons.DPadUp);
            yield return d.Press(Buttons.A);
            Assert.True(gi.IsQuitBoxUp);
            yield return d.Press(Buttons.B);
            yield return Wait.Until(() => !gi.IsQuitBoxUp, 3, "the quit box to close");
            Assert.True(gi.IsOptionsScreenUp);
            yield return d.Press(Buttons.A);
            yield return d.Press(Buttons.X);
            Assert.Null(d.Game.GameInstance);
            yield return Wait.Until(() => d.Top is MainMenu, 3, "the main menu");
            // The quit game counted for nothing.
            Assert.False(d.Game.Settings.getBoolSetting("UnlockBAS"));
        }

        [DllImport("libSDL2-2.0.so.0")] static extern uint SDL_GetWindowID(IntPtr window);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_PushEvent(ref WindowEvent e);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_NumJoysticks();
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickDetachVirtual(int index);

        /// <summary>SDL_WindowEvent, padded to the size of SDL_Event.</summary>
        [StructLayout(LayoutKind.Sequential, Size = 56)]
        struct WindowEvent
        {
            public uint Type;
            public uint Timestamp;
            public uint WindowId;
            public byte Event;
        }

        static void PushWindowEvent(GameDriver d, byte windowEvent)
        {
            WindowEvent e = new WindowEvent { Type = 0x200, WindowId = SDL_GetWindowID(d.Game.Window.Handle), Event = windowEvent };
            SDL_PushEvent(ref e);
        }

        [Fact]
        public void LosingFocusOrThePadPausesTheMatch()
        {
            GameDriver.Play(d => FocusAndPad(d));
        }

        static IEnumerable<Wait> FocusAndPad(GameDriver d)
        {
            // The match is played with a second pad, which is then pulled out.
            foreach (Wait w in QuickGameOnPadTwo(d))
                yield return w;
            GameInstance gi = d.Game.GameInstance;
            yield return Wait.Seconds(1);
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => gi.State == GameState.IN_GAME, 15, "the surge");

            PushWindowEvent(d, 13); // focus lost
            yield return Wait.Until(() => gi.Paused, 3, "the pause on losing focus");
            PushWindowEvent(d, 12); // focus gained
            yield return Wait.Frames(5);
            Assert.True(gi.Paused);
            yield return d.Press(Buttons.Start);
            Assert.False(gi.Paused);

            yield return Unplug();
            Assert.True(gi.Paused);
            Assert.True(Showing<GraphicsObjects.DisconnectedBox>(gi));
            // Start does not resume while the pad is gone; A on the pad plugged back in does.
            yield return d.Press(Buttons.Start);
            Assert.True(gi.Paused);
            VirtualPad again = new VirtualPad();
            yield return Wait.Frames(5);
            again.Set(Buttons.A, true);
            yield return Wait.Frames(4);
            again.Set(Buttons.A, false);
            yield return Wait.Frames(2);
            Assert.False(gi.Paused);
            yield return Wait.Until(() => !Showing<GraphicsObjects.DisconnectedBox>(gi), 3, "the disconnected box to go");
            yield return Unplug();
        }

        /// <summary>
        /// Pulls out the virtual pad plugged in last. Virtual pads outlive the game in the test
        /// process; the game's own pad one is left alone, as later games attach theirs after it.
        /// </summary>
        static Wait Unplug()
        {
            SDL_JoystickDetachVirtual(SDL_NumJoysticks() - 1);
            return Wait.Frames(10);
        }

        /// <summary>
        /// The player takes the ball, lets it go, and it flies from the release point to the
        /// given spot, where the game's own checks take it on the next frames.
        /// </summary>
        static void Throw(GameInstance gi, Player thrower, Vector3 release, Vector3 to)
        {
            thrower.getBallAlways();
            thrower.dropBall(true);
            gi.Ball.moveTo(release);
            gi.Ball.setReleasePoint();
            gi.Ball.moveTo(to);
        }

        [Fact]
        public void GoalsThreesTouchdownsAndTheCreaseScoreByTheRules()
        {
            GameDriver.Play(d => Scoring(d));
        }

        static IEnumerable<Wait> Scoring(GameDriver d)
        {
            foreach (Wait w in ToQuickGame(d))
                yield return w;
            GameInstance gi = d.Game.GameInstance;
            Team home = gi.Teams[GameInstance.HOME_TEAM];
            Player center = gi.getPlayer(GameInstance.HOME_TEAM, GameInstance.POS_CENTER);
            Player wing = gi.getPlayer(GameInstance.HOME_TEAM, GameInstance.POS_LEFT_WING);
            Vector3 northGoal = new Vector3(0, 10, -412);
            // In the first period the home team attacks the north goal; its zone line is Z = -100.
            Assert.False(gi.isNorthSide(GameInstance.HOME_TEAM));
            for (int i = 1; i < 5; i++)
                gi.getPlayer(GameInstance.HOME_TEAM, i).Position = new Vector3(-150 + 60 * i, 0, -150);

            Throw(gi, center, new Vector3(0, 10, -300), northGoal);
            yield return Wait.Until(() => gi.State == GameState.SCORE, 2, "the goal");
            Assert.Equal(2, home.Score);
            Assert.Equal(ScoreType.GOAL, gi.ScoreType);
            Assert.Equal(1, center.Info.GameStats.Goals);

            gi.restartGame();
            Throw(gi, center, new Vector3(0, 10, -50), northGoal);
            yield return Wait.Until(() => gi.State == GameState.SCORE, 2, "the three");
            Assert.Equal(5, home.Score);
            Assert.Equal(ScoreType.THREE, gi.ScoreType);
            Assert.Equal(1, center.Info.GameStats.Threes);

            // A shot in while an attacker stands in the crease is no goal: the ball changes sides.
            gi.restartGame();
            wing.Position = new Vector3(0, 0, -380);
            Throw(gi, center, new Vector3(0, 10, -300), northGoal);
            yield return Wait.Until(() => gi.State == GameState.STOPPAGE, 2, "the crease violation");
            Assert.Equal(5, home.Score);

            // A pass thrown from outside the zone and caught in the endzone is a touchdown; one
            // thrown from inside the zone is not.
            gi.restartGame();
            wing.Position = new Vector3(0, 0, -450);
            Throw(gi, center, new Vector3(0, 20, -150), new Vector3(0, 30, -450));
            yield return Wait.Until(() => gi.Ball.isFree(), 2, "the pass");
            wing.getBall();
            Assert.Equal(GameState.IN_GAME, gi.State);
            Throw(gi, center, new Vector3(0, 20, 50), new Vector3(0, 30, -450));
            yield return Wait.Until(() => gi.Ball.isFree(), 2, "the pass");
            wing.getBall();
            Assert.Equal(GameState.SCORE, gi.State);
            Assert.Equal(10, home.Score);
            Assert.Equal(ScoreType.TOUCHDOWN, gi.ScoreType);
            Assert.Equal(1, wing.Info.GameStats.Touchdowns);
            Assert.Equal(1, center.Info.GameStats.TDPasses);
            Assert.Equal(new[] { 10, 0, 0 }, home.PeriodScore[..3]);
        }

        [Fact]
        public void AnInboundPassNobodyCatchesRestartsPlay()
        {
            GameDriver.Play(d => Inbound(d));
        }

        static IEnumerable<Wait> Inbound(GameDriver d)
        {
            foreach (Wait w in ToQuickGame(d))
                yield return w;
            GameInstance gi = d.Game.GameInstance;
            // Out over the east sideline off a home player: the visitors throw it in.
            Throw(gi, gi.getPlayer(GameInstance.HOME_TEAM, GameInstance.POS_CENTER), new Vector3(300, 10, 0), new Vector3(330, 3, 0));
            yield return Wait.Until(() => gi.State == GameState.STOPPAGE, 2, "the stoppage");
            Assert.False(TimeHelper.isGamewatchRunning());
            yield return Wait.Until(() => gi.InBoundsReady && gi.getBallCarrier() != null, 20, "the thrower to take the ball");
            Player thrower = gi.getBallCarrier();
            Assert.Equal(GameInstance.VISITING_TEAM, thrower.Team);
            // The throw-in lands where nobody is.
            thrower.dropBall(true);
            gi.InBoundsPassMade = true;
            gi.Ball.moveTo(new Vector3(270, 3, -300));
            yield return Wait.Until(() => gi.State == GameState.IN_GAME, 2, "play to go on");
            Assert.True(TimeHelper.isGamewatchRunning());
        }

        /// <summary>
        /// The period clock runs in real minutes; the test ends each period at once through the
        /// match's own GameOptions.PeriodLength and gives the 5 minutes back where play or the
        /// unlock rule needs them.
        /// </summary>
        [Fact]
        public void PeriodsEndWithSubstitutionsAndTheGameEndsBackInTheMenus()
        {
            GameDriver.Play(d => Periods(d));
        }

        static IEnumerable<Wait> Periods(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu())
                yield return w;
            d.Game.Settings.setBoolSetting("Subs", true);
            d.Game.Settings.setIntSetting("AISkill", (int)AgentSkill.GOOD);
            yield return d.Press(Buttons.DPadDown);
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Game.GameInstance != null, 10, "the match");
            GameInstance gi = d.Game.GameInstance;
            yield return Wait.Seconds(1);
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => gi.State == GameState.IN_GAME, 15, "the surge");

            // Pause, Substitutes, Y for the second string, A to send them on at the next stop. A
            // player picked with X before Y is let go, so X after it picks, and swaps nobody.
            List<PlayerInfo> starters = new List<PlayerInfo>();
            for (int i = 1; i < 5; i++)
                starters.Add(gi.getPlayer(GameInstance.HOME_TEAM, i).Info);
            yield return d.Press(Buttons.Start);
            yield return d.Press(Buttons.X);
            Assert.True(gi.IsSubsScreenUp);
            foreach (Wait w in d.Presses(Buttons.X, Buttons.Y, Buttons.DPadDown, Buttons.X))
                yield return w;
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => !gi.IsSubsScreenUp, 3, "the substitutes box to close");
            yield return d.Press(Buttons.Start);
            Assert.False(gi.Paused);

            gi.Options.PeriodLength = 0;
            yield return Wait.Until(() => gi.State == GameState.INTERMISSION, 2, "the end of the first period");
            Assert.Equal(2, gi.Period);
            Assert.True(Showing<GraphicsObjects.EndOfPeriodBox>(gi));
            yield return Wait.Until(() => gi.isSubbingCompleted() && !starters.Contains(gi.getPlayer(GameInstance.HOME_TEAM, 1).Info), 20, "the substitutions");
            for (int i = 1; i < 5; i++)
                Assert.DoesNotContain(gi.getPlayer(GameInstance.HOME_TEAM, i).Info, starters);

            // A starts the next period once everyone is in place; the second one ends at once.
            for (int period = 2; period <= 3; period++)
            {
                yield return Wait.Until(() => gi.RestartReady, 20, "the lineup for the next period");
                yield return d.Press(Buttons.A);
                Assert.Equal(GameState.SURGE_LINEUP, gi.State);
                if (period == 3)
                    gi.Options.PeriodLength = 5;
                yield return Wait.Until(() => gi.State != GameState.SURGE_LINEUP, 10, "the surge");
            }

            // The third period: home scores, and the period's end ends the game.
            Assert.Equal(3, gi.Period);
            Throw(gi, gi.getPlayer(GameInstance.HOME_TEAM, GameInstance.POS_CENTER), new Vector3(0, 10, -300), new Vector3(0, 10, -412));
            yield return Wait.Until(() => gi.State == GameState.SCORE, 2, "the goal");
            gi.restartGame();
            gi.Options.PeriodLength = 0;
            yield return Wait.Until(() => gi.State == GameState.END_GAME, 2, "the end of the game");
            Assert.True(Showing<GraphicsObjects.EndOfPeriodBox>(gi));
            gi.Options.PeriodLength = 5;

            yield return d.Press(Buttons.Y);
            Assert.True(Showing<GraphicsObjects.GameStatsBox>(gi));
            // B does not leave while the stats are up.
            yield return d.Press(Buttons.B);
            Assert.NotNull(d.Game.GameInstance);
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => !Showing<GraphicsObjects.GameStatsBox>(gi), 3, "the stats box to close");
            yield return d.Press(Buttons.B);
            Assert.Null(d.Game.GameInstance);
            // Won 2-0 on Good in 5-minute periods: the opponent held under 13 unlocks the Beta
            // Conference All Stars, the margin is too small for the Alpha ones.
            Assert.True(d.Game.Settings.getBoolSetting("UnlockBAS"));
            Assert.False(d.Game.Settings.getBoolSetting("UnlockAAS"));
            Assert.IsType<PlatformUtil.Menu.Screens.MessageDialog>(d.Top);
        }

        [Fact]
        public void TheAllStarTeamsUnlockOnlyByTheirRules()
        {
            GameDriver.Play(d => Unlocks(d));
        }

        static readonly ControlTeam[] HomeHuman = { ControlTeam.HOME_TEAM, ControlTeam.NONE, ControlTeam.NONE, ControlTeam.NONE };
        static readonly ControlTeam[] VisitorHuman = { ControlTeam.VISITING_TEAM, ControlTeam.NONE, ControlTeam.NONE, ControlTeam.NONE };
        static readonly ControlTeam[] BothHuman = { ControlTeam.VISITING_TEAM, ControlTeam.HOME_TEAM, ControlTeam.NONE, ControlTeam.NONE };
        static readonly ControlTeam[] NoHuman = { ControlTeam.NONE, ControlTeam.NONE, ControlTeam.NONE, ControlTeam.NONE };

        /// <summary>
        /// Plays a match to the given score under the given skill and period setting (1: 5
        /// minutes) and ends it; returns what it unlocked, "A" and/or "B".
        /// </summary>
        static string Finish(GameDriver d, ControlTeam[] controls, AgentSkill skill, int periodSetting, int visitor, int home, bool finished = true)
        {
            d.Game.Settings.setBoolSetting("UnlockAAS", false);
            d.Game.Settings.setBoolSetting("UnlockBAS", false);
            d.Game.Settings.setIntSetting("AISkill", (int)skill);
            d.Game.Settings.setIntSetting("PeriodLength", periodSetting);
            d.Game.startNewGame(TeamNames.BOSTON, TeamNames.MIAMI, (ControlTeam[])controls.Clone(), null);
            d.Game.GameInstance.Teams[GameInstance.VISITING_TEAM].Score = visitor;
            d.Game.GameInstance.Teams[GameInstance.HOME_TEAM].Score = home;
            d.Game.quitGame(finished);
            return (d.Game.Settings.getBoolSetting("UnlockAAS") ? "A" : "") + (d.Game.Settings.getBoolSetting("UnlockBAS") ? "B" : "");
        }

        static IEnumerable<Wait> Unlocks(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu())
                yield return w;
            // Alpha: win by 20 or more; Beta: hold the opponent under 13.
            Assert.Equal("A", Finish(d, HomeHuman, AgentSkill.GOOD, 1, 13, 33));
            Assert.Equal("B", Finish(d, HomeHuman, AgentSkill.GOOD, 1, 12, 31));
            Assert.Equal("AB", Finish(d, VisitorHuman, AgentSkill.SUPERSTAR, 1, 32, 12));
            Assert.Equal("", Finish(d, VisitorHuman, AgentSkill.GOOD, 1, 10, 30));
            // Only against the computer, on a hard enough setting, in 5-minute periods, played out.
            Assert.Equal("", Finish(d, HomeHuman, AgentSkill.POOR, 1, 0, 30));
            Assert.Equal("", Finish(d, HomeHuman, AgentSkill.GOOD, 0, 0, 30));
            Assert.Equal("", Finish(d, HomeHuman, AgentSkill.GOOD, 2, 0, 30));
            Assert.Equal("", Finish(d, BothHuman, AgentSkill.GOOD, 1, 0, 30));
            Assert.Equal("", Finish(d, NoHuman, AgentSkill.GOOD, 1, 0, 30));
            Assert.Equal("", Finish(d, HomeHuman, AgentSkill.GOOD, 1, 0, 30, false));
        }

        internal static Player Human(GameInstance gi)
        {
            for (int i = 0; i < 5; i++)
            {
                if (gi.Players[GameInstance.HOME_TEAM, i].Source == PlayerSource.LOCAL)
                    return gi.Players[GameInstance.HOME_TEAM, i];
            }
            return null;
        }

        /// <summary>Points the left stick from the player toward a spot on the field.</summary>
        static void Aim(GameDriver d, Player from, Vector3 to)
        {
            Vector3 way = Vector3.Normalize(to - from.Position);
            d.Pad.LeftStick(way.X, way.Z);
        }

        [Fact]
        public void ThePadPlayerRunsJumpsChecksSwitchesPassesAndShootsAmongAIPlayers()
        {
            GameDriver.Play(d => PadPlayer(d));
        }

        static IEnumerable<Wait> PadPlayer(GameDriver d)
        {
            foreach (Wait w in ToQuickGame(d))
                yield return w;
            GameInstance gi = d.Game.GameInstance;
            Vector3[] start = new Vector3[10];
            for (int i = 0; i < 10; i++)
                start[i] = gi.Players[i / 5, i % 5].Position;
            gi.getPlayer(GameInstance.VISITING_TEAM, GameInstance.POS_GOALIE).getBallAlways();

            Player human = Human(gi);
            float x = human.Position.X;
            d.Pad.LeftStick(1, 0);
            yield return Wait.Seconds(0.5);
            Assert.Equal(PlayerState.RUN, human.getState());
            Assert.True(human.Position.X > x + 5);
            d.Pad.LeftStick(0, 0);
            yield return Wait.Until(() => human.getState() == PlayerState.IDLE, 3, "the player to stop");

            // Each move plays its animation and comes back to the ready states when it is timed out;
            // away from the play, so no one checks him meanwhile.
            human.Position = new Vector3(-250, 0, 350);
            d.Pad.Set(Buttons.Y, true);
            yield return Wait.Until(() => human.getState() == PlayerState.STANDING_JUMP, 1, "the jump");
            d.Pad.Set(Buttons.Y, false);
            yield return Wait.Until(() => human.getState() == PlayerState.IDLE, 3, "the landing");
            d.Pad.Set(Buttons.X, true);
            yield return Wait.Until(() => human.getState() == PlayerState.HIT_LEFT || human.getState() == PlayerState.HIT_RIGHT, 1, "the check");
            d.Pad.Set(Buttons.X, false);
            yield return Wait.Until(() => human.getState() == PlayerState.IDLE, 3, "the check to end");

            // The AI field players have all been on the move meanwhile.
            int moved = 0;
            for (int i = 0; i < 10; i++)
            {
                if (i % 5 != GameInstance.POS_GOALIE && Vector3.Distance(start[i], gi.Players[i / 5, i % 5].Position) > 10)
                    moved++;
            }
            Assert.Equal(8, moved);

            // A switches to the teammate nearest the ball, here its carrier.
            Player other = gi.getPlayer(GameInstance.HOME_TEAM, human.FieldPosition == GameInstance.POS_SWEEPER ? GameInstance.POS_CENTER : GameInstance.POS_SWEEPER);
            other.Position = new Vector3(250, 0, 250);
            other.getBallAlways();
            yield return d.Press(Buttons.A);
            Assert.Same(other, Human(gi));
            human = other;

            // A pass to a teammate flies and is caught.
            Player mate = gi.getPlayer(GameInstance.HOME_TEAM, human.FieldPosition == GameInstance.POS_CENTER ? GameInstance.POS_LEFT_WING : GameInstance.POS_CENTER);
            human.Position = new Vector3(0, 0, 150);
            mate.Position = new Vector3(0, 0, 60);
            human.getBallAlways();
            Aim(d, human, mate.Position);
            yield return Wait.Frames(2);
            yield return d.Press(Buttons.A);
            d.Pad.LeftStick(0, 0);
            yield return Wait.Until(() => !human.HasBall, 2, "the pass");
            Assert.Same(human, gi.Ball.LastTouch);
            yield return Wait.Until(() => gi.Ball.isInPossession(), 5, "the catch");

            // A shot held on X and let go flies at the north goal.
            human.Position = new Vector3(0, 0, -250);
            human.getBallAlways();
            d.Pad.Set(Buttons.X, true);
            yield return Wait.Until(() => human.getState() == PlayerState.SHOOT, 1, "the wind-up");
            yield return Wait.Frames(10);
            d.Pad.Set(Buttons.X, false);
            yield return Wait.Until(() => !human.HasBall, 2, "the shot");
            Assert.True(gi.Ball.Sphere.LinearVelocity.Z < -10);
        }

        [Fact]
        public void DustParticlesShowAndAreRetiredAfterTheirDuration()
        {
            GameDriver.Play(d => Dust(d));
        }

        static IEnumerable<Wait> Dust(GameDriver d)
        {
            yield return Wait.Frames(2);
            GraphicsDevice device = d.Game.GraphicsDevice;
            DustParticleSystem dust = new DustParticleSystem(d.Game, d.Game.Content);
            dust.Initialize();
            dust.SetCamera(Matrix.CreateLookAt(new Vector3(0, 10, 40), Vector3.Zero, Vector3.Up),
                Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1, 1, 200));
            RenderTarget2D target = new RenderTarget2D(device, 64, 64);
            Color[] pixels = new Color[64 * 64];
            Func<int> drawn = () =>
            {
                device.SetRenderTarget(target);
                device.Clear(Color.White);
                dust.Draw(new GameTime());
                device.SetRenderTarget(null);
                target.GetData(pixels);
                return Array.FindAll(pixels, p => p != Color.White).Length;
            };

            for (int i = 0; i < 50; i++)
                dust.AddParticle(Vector3.Zero, Vector3.Zero);
            // Particles fade in from nothing, show for their life and are gone after at most 1.2 s.
            Assert.Equal(0, drawn());
            dust.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.3)));
            Assert.True(drawn() > 20);
            dust.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.95)));
            Assert.Equal(0, drawn());
            target.Dispose();
            dust.Dispose();
        }
    }
}
