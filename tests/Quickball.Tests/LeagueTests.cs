/*
 * End-to-end tests of league play that drive the real game through GameDriver scripts. Some
 * scripts work the menus with the virtual pad and read screens' private fields. Others build
 * seasons directly on the game thread and check the league's results, stats and save files. The
 * internal static helpers at the top build and save seasons, find and read save files, and move
 * through the league menus. Each test runs in a game of its own on a fresh HOME, so saves from one
 * test never reach another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using PlatformUtil.Menu.Manager;
using PlatformUtil.Menu.Screens;
using Quickball.AI;
using Quickball.GameObjects;
using Quickball.LeagueObjects;
using Quickball.Menus;
using Xunit;

namespace Quickball.Tests
{
    public class LeagueTests
    {
        #region Helpers shared with PlayoffTests

        /// <summary>
        /// Any screen of type T on top is enough, even while it is still fading in. After 5 seconds
        /// the TimeoutException from Wait.Until ends the script as a failure that names the type.
        /// </summary>
        internal static Wait Top<T>(GameDriver d)
        {
            return Wait.Until(() => d.Top is T, 5, typeof(T).Name);
        }

        /// <summary>
        /// Also requires the transition to be over. Use this when the next press must reach the
        /// screen and not be lost while it is still coming in.
        /// </summary>
        internal static Wait Active<T>(GameDriver d)
        {
            return Wait.Until(() => d.Top is T && d.Top.ScreenState == ScreenState.Active, 5, typeof(T).Name + " active");
        }

        /// <summary>
        /// Types into the game window and presses Enter. The text goes in as the window's own
        /// TextInput events (GameWindow.OnTextInput, which MonoGame raises for each key typed), the
        /// path the keyboard stand-in listens on.
        /// </summary>
        internal static Wait Type(GameDriver d, string text)
        {
            // The events are raised at once, on the game thread; the two frames let the game act
            // on the text and the Enter before the script checks the result.
            Type(d.Game.Window, text);
            return Wait.Frames(2);
        }

        internal static void Type(GameWindow window, string text)
        {
            // OnTextInput is not public on GameWindow, so reflection calls it. Each character gets
            // Keys.None, and the appended carriage return is sent as Keys.Enter.
            MethodInfo raise = typeof(GameWindow).GetMethod("OnTextInput", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (char c in text + "\r")
                raise.Invoke(window, new object[] { new TextInputEventArgs(c, c == '\r' ? Keys.Enter : Keys.None) });
        }

        /// <summary>A one-player season as the new season menu makes it, its stats reset as the league home does.</summary>
        internal static LeagueInstance NewSeason(GameDriver d, string name, AgentSkill skill)
        {
            League league = d.Game.League;
            // Season stats are cleared before the new instance exists, so stats from an earlier
            // season in the same league never count toward this one.
            league.clearPlayerSeasonStats();
            LeagueInstance li = new LeagueInstance(league, 1, skill);
            li.Name = name;
            li.PeriodLength = 0;
            // Team season stats are recomputed from the league's results before the season is
            // handed back, so standings read right away agree with those results.
            league.updateTeamSeasonStats();
            return li;
        }

        internal static string SavePath(GameDriver d, string name)
        {
            // Matches the folder StorageDevice and StorageContainer build: SavedGames, then the
            // entry assembly's name, then the container QuickballLoadLeague, then SavedLeagues.
            // This assumes the game's storage folder lies under d.Home.
            return Path.Combine(d.Home, "SavedGames", Assembly.GetEntryAssembly().GetName().Name, "QuickballLoadLeague", "SavedLeagues", name + ".qbl");
        }

        internal static LeagueSaveData ReadSave(GameDriver d, string name)
        {
            // Reads the file on disk, not the game's copy, so a test sees only what was really
            // saved; a missing file throws and fails the script.
            using (FileStream stream = File.OpenRead(SavePath(d, name)))
                return (LeagueSaveData)new XmlSerializer(typeof(LeagueSaveData)).Deserialize(stream);
        }

        /// <summary>The season written as a save file holds it and loaded back over its league.</summary>
        internal static LeagueInstance RoundTrip(LeagueInstance li)
        {
            LeagueSaveData save = new LeagueSaveData();
            save.setData(li);
            XmlSerializer xml = new XmlSerializer(typeof(LeagueSaveData));
            StringWriter text = new StringWriter();
            xml.Serialize(text, save);
            // The XML never touches disk. Loading over li.League, the same league object, writes
            // the saved results and stats back into that league.
            return LeagueInstance.loadSeason((LeagueSaveData)xml.Deserialize(new StringReader(text.ToString())), li.League);
        }

        /// <summary>From the main menu, its cursor that many entries above League Play, to Load Season.</summary>
        internal static IEnumerable<Wait> ToLoadSeason(GameDriver d, int downs = 2)
        {
            // With the default of 2, two presses down from the top of the main menu reach League
            // Play. Pass 0 when the cursor already rests on it, as it does after returning from
            // the league home.
            foreach (Wait w in d.Presses(Enumerable.Repeat(Buttons.DPadDown, downs).Append(Buttons.A).ToArray())) yield return w;
            yield return Top<LeagueScreen>(d);
            // Load Season is the league screen's second entry; its first opens the new season
            // menu.
            yield return d.Press(Buttons.DPadDown);
            yield return d.Press(Buttons.A);
            yield return Top<LoadLeagueScreen>(d);
        }

        /// <summary>Plays the simulated game on top period by period, then leaves it once it is over.</summary>
        internal static IEnumerable<Wait> PlaySimulatedGame(GameDriver d)
        {
            yield return Top<AutomatedLeagueGame>(d);
            // The label is read again after each press, and each press moves the simulated game
            // on. When the label reads Exit Game the game is over and the next A leaves it.
            while (d.Game.ScreenManager.ButtonOverlay.StrButtonA != "Exit Game")
                yield return d.Press(Buttons.A);
            // The game screen is kept so the wait below can tell when some other screen is on top
            // and done with its transition.
            object game = d.Top;
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Top != game && d.Top.ScreenState == ScreenState.Active, 5, "the simulated game to close");
        }

        #endregion

        [Fact]
        public void ANewSeasonIsNamedSetUpAndPickedToTheLeagueHomeAndSaved()
        {
            GameDriver.Play(NewSeasonScript);
        }

        /// <summary>
        /// Works only through the menus, then checks the save file the game wrote for the new
        /// season.
        /// </summary>
        static IEnumerable<Wait> NewSeasonScript(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu()) yield return w;
            // Two presses down and A reach League Play; A on the league screen's first entry opens
            // the new season menu.
            foreach (Wait w in d.Presses(Buttons.DPadDown, Buttons.DPadDown, Buttons.A)) yield return w;
            yield return Top<LeagueScreen>(d);
            yield return d.Press(Buttons.A);
            yield return Top<CreateNewSeasonMenu>(d);

            // A name over 24 characters, then one with other characters, each gives its message and
            // is refused; a name of 24 is taken. Pad presses while the name is open change nothing.
            string[] names = { "ABCDEFGHIJKLMNOPQRSTUVWXY", "Bad-Name", "Season Twenty Four Chars" };
            // The loop runs three times. At i = 0 the name has 25 letters and the first message
            // must appear; at i = 1 the hyphen must give the second. At i = 2, equal to
            // messages.Length, the 24-character name is typed and the loop breaks before any
            // dialog check.
            string[] messages = { "24 characters", "letters, numbers and spaces" };
            for (int i = 0; i < names.Length; i++)
            {
                yield return d.Press(Buttons.A);
                // Guide.IsVisible shows the on-screen keyboard is open; the pad presses after it
                // must not move the menu.
                yield return Wait.Until(() => Guide.IsVisible, 5, "the keyboard");
                foreach (Wait w in d.Presses(Buttons.A, Buttons.B, Buttons.Start)) yield return w;
                Assert.IsType<CreateNewSeasonMenu>(d.Top);
                yield return Type(d, names[i]);
                if (i == messages.Length)
                    break;
                yield return Top<MessageDialog>(d);
                Assert.Contains(messages[i], GameDriver.Field<string>(d.Top, "message"));
                yield return d.Press(Buttons.A);
                yield return Top<CreateNewSeasonMenu>(d);
            }
            // Ten frames with no dialog on top confirm the 24-character name was accepted.
            yield return Wait.Frames(10);
            Assert.IsType<CreateNewSeasonMenu>(d.Top);

            // AI Skill one up (Good), Period Length one down (3), then Create.
            foreach (Wait w in d.Presses(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadRight, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadDown, Buttons.A)) yield return w;
            yield return Top<TeamSelectScreen>(d);

            // A player name over 8 characters gives the team back; a good one keeps it.
            yield return d.Press(Buttons.DPadRight);
            // Right moves the team highlight by one and A picks that team, opening the keyboard
            // for the player's name.
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => Guide.IsVisible, 5, "the keyboard");
            // "Ninechars" has nine characters, one over the limit of eight.
            yield return Type(d, "Ninechars");
            yield return d.Press(Buttons.A);
            // The keyboard opens again on A only if the team was freed by the refused name.
            Assert.True(Guide.IsVisible, "the team was not given back for another pick");
            foreach (Wait w in d.Presses(Buttons.A, Buttons.B, Buttons.Start)) yield return w;
            Assert.IsType<TeamSelectScreen>(d.Top);
            yield return Type(d, "Alice");
            // Start finishes team selection with one human, and the season is saved as the league
            // home opens.
            yield return d.Press(Buttons.Start);
            yield return Top<LeagueHomeScreen>(d);

            LeagueSaveData save = ReadSave(d, "Season Twenty Four Chars");
            Assert.Equal("Season Twenty Four Chars", save.Name);
            // One press right from the first team gives BUFFALO, so the one league player is Alice
            // on that team.
            Assert.Equal(new LeaguePlayer("Alice", TeamNames.BUFFALO), save.LeaguePlayers.Single());
            Assert.Equal(new[] { (int)AgentSkill.GOOD, 0, 0, 0 }, new[] { save.AISkill, save.PeriodLength, save.WeeksCompleted, save.Game });
        }

        [Fact]
        public void ASimulatedNextGameIsRecordedInTheStandingsAndSaved()
        {
            GameDriver.Play(SimulatedGameScript);
        }

        /// <summary>
        /// Sets up the season in code, saves it, then loads it through the menus so the game plays
        /// from what is on disk.
        /// </summary>
        static IEnumerable<Wait> SimulatedGameScript(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu()) yield return w;
            LeagueInstance li = NewSeason(d, "Sim", AgentSkill.AVERAGE);
            int week = li.Week;
            LeagueGame game = d.Game.League.Schedule.getGame(week, 0);
            // Takes the first of the 24 teams that is not in this week's first game. That game is
            // then AI against AI, and A on the league home simulates it rather than opening game
            // setup.
            li.setLeaguePlayer(0, "Me", Enumerable.Range(0, 24).Select(t => (TeamNames)t).First(t => t != game.VisitingTeam && t != game.HomeTeam));
            // The season must be on disk before ToLoadSeason, because Load Season lists only saved
            // files.
            d.Game.doStorageOperation(li.saveLeague, true);

            foreach (Wait w in ToLoadSeason(d)) yield return w;
            yield return d.Press(Buttons.A);
            yield return Top<LeagueHomeScreen>(d);
            yield return d.Press(Buttons.A);
            foreach (Wait w in PlaySimulatedGame(d)) yield return w;
            Assert.IsType<LeagueHomeScreen>(d.Top);

            GameResult result = d.Game.League.SeasonResults.getGame(week, 0);
            TeamSeasonStats visitor = d.Game.League.Teams[(int)game.VisitingTeam].SeasonStats;
            // A visitor with exactly one decision shows the game was counted once and no other
            // game was recorded.
            Assert.Equal(1, visitor.Wins + visitor.Losses + visitor.Ties);
            Assert.Equal(new[] { result.VisitingScore, result.HomeScore }, new[] { visitor.PointsFor, visitor.PointsAgainst });
            Assert.Equal(result.HomeScore, d.Game.League.Teams[(int)game.HomeTeam].SeasonStats.PointsFor);

            LeagueSaveData save = ReadSave(d, "Sim");
            Assert.Equal(1, save.Game);
            // The saved results list twelve games per week, so game 0 of a week sits at week * 12;
            // week 3, for example, is index 36.
            Assert.Equal(new[] { result.VisitingScore, result.HomeScore }, new[] { save.SeasonResults[week * 12].VisitingScore, save.SeasonResults[week * 12].HomeScore });
            // Needs at least one hit in the simulated game; a total of zero would read as stats
            // left out of the save.
            Assert.True(save.TeamData[(int)game.HomeTeam].PlayerStats.Sum(p => p.Hits) > 0, "the players' season stats were not saved");
        }

        [Fact]
        public void AHumanGameGoesThroughGameSetupToTheMatchAndIsRecordedWhenTheMatchEnds()
        {
            GameDriver.Play(HumanGameScript);
        }

        /// <summary>
        /// The human takes the home team of the week's first game, so A on the league home leads to
        /// game setup and a played match, not a simulation.
        /// </summary>
        static IEnumerable<Wait> HumanGameScript(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu()) yield return w;
            LeagueInstance li = NewSeason(d, "Match", AgentSkill.AVERAGE);
            int week = li.Week;
            LeagueGame game = d.Game.League.Schedule.getGame(week, 0);
            li.setLeaguePlayer(0, "Me", game.HomeTeam);
            d.Game.doStorageOperation(li.saveLeague, true);

            foreach (Wait w in ToLoadSeason(d)) yield return w;
            yield return d.Press(Buttons.A);
            yield return Top<LeagueHomeScreen>(d);
            yield return d.Press(Buttons.A);
            yield return Top<GameSetupScreen>(d);
            yield return d.Press(Buttons.Start);
            // Start on game setup begins the match; GameDriver's GameInstance turns non-null once
            // the match exists.
            yield return Wait.Until(() => d.Game.GameInstance != null, 10, "the match");
            GameInstance gi = d.Game.GameInstance;
            Team home = d.Game.League.Teams[(int)game.HomeTeam];
            // The match must use the league's own Team object so its score and players' stats
            // reach the league.
            Assert.Same(home, gi.Teams[GameInstance.HOME_TEAM]);

            // The league side only: every period's clock runs out at once, A moves the match on,
            // and a visitor's lead ends it after regulation; B leaves the finished match.
            gi.Options.PeriodLength = 0;
            gi.Teams[GameInstance.VISITING_TEAM].Score = 2;
            int frame = 0;
            yield return Wait.Until(() =>
            {
                // A is held for 5 frames of every 20. Frames 20 to 24, 40 to 44 and so on give a
                // fresh press every 20 frames, which moves the match through each period's end
                // screens.
                d.Pad.Set(Buttons.A, ++frame % 20 < 5);
                return gi.State == GameState.END_GAME;
            }, 120, "the end of the match");
            d.Pad.Set(Buttons.A, false);
            // The score is read at END_GAME, before the match closes, to compare with what the
            // league records.
            int[] score = { gi.Teams[GameInstance.VISITING_TEAM].Score, home.Score };
            yield return Wait.Seconds(0.5);
            yield return d.Press(Buttons.B);
            // B on the finished match closes it; a null GameInstance shows the match is gone.
            yield return Wait.Until(() => d.Game.GameInstance == null, 10, "the match to close");
            yield return Active<LeagueHomeScreen>(d);

            GameResult result = d.Game.League.SeasonResults.getGame(week, 0);
            Assert.Equal(score, new[] { result.VisitingScore, result.HomeScore });
            Assert.Equal(score[1], home.SeasonStats.PointsFor);
            Assert.Equal(1, ReadSave(d, "Match").Game);
            // NewSeason cleared season stats, so this one match must be the whole of each home
            // player's season saves and hits.
            Assert.All(home.Players, p => Assert.Equal(p.GameStats.Saves + p.GameStats.Hits, p.SeasonStats.Saves + p.SeasonStats.Hits));
        }

        [Fact]
        public void LoadSeasonListsTheSavedSeasonsLoadsOneWhereItStoodAndDeletesOneWhenAsked()
        {
            GameDriver.Play(LoadSeasonScript);
        }

        /// <summary>
        /// Alpha is saved outright; Beta is saved only by the results added to it.
        /// </summary>
        static IEnumerable<Wait> LoadSeasonScript(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu()) yield return w;
            d.Game.doStorageOperation(NewSeason(d, "Alpha", AgentSkill.AVERAGE).saveLeague, true);
            LeagueInstance beta = NewSeason(d, "Beta", AgentSkill.POOR);
            beta.setLeaguePlayer(0, "Me", TeamNames.DALLAS);
            // Thirteen results make one full week of 12 games plus one game of the next, so Beta
            // stands at WeeksCompleted 1, Game 1.
            for (int i = 0; i < 13; i++)
                beta.addResult(i, 2, false); // each result saves the season
            // A save that can't be read is left out of the list, and out of the count of its rows.
            File.WriteAllText(SavePath(d, "Aardvark"), "not a season");

            foreach (Wait w in ToLoadSeason(d)) yield return w;
            List<LeagueSaveData> listed = GameDriver.Field<List<LeagueSaveData>>(d.Top, "_leagues");
            // Aardvark would sort first, so a list of only Alpha and Beta shows the unreadable
            // file was skipped.
            Assert.Equal(new[] { "Alpha", "Beta" }, listed.Select(s => s.Name));
            Assert.Equal(new[] { 1, 1 }, new[] { listed[1].WeeksCompleted, listed[1].Game }); // "Beta - Week 2, Game 2"

            // Down moves from Alpha to Beta, the second entry.
            yield return d.Press(Buttons.DPadDown);
            yield return d.Press(Buttons.A);
            yield return Top<LeagueHomeScreen>(d);
            LeagueInstance loaded = GameDriver.Field<LeagueInstance>(d.Top, "_leagueInstance");
            Assert.Equal("Beta", loaded.Name);
            Assert.Equal(new[] { beta.Week, 1 }, new[] { loaded.Week, loaded.Game });
            Assert.Equal("Me", loaded.getUserForTeam(TeamNames.DALLAS));
            // Beta's 13 games give two teams a decision each: 13 × 2 = 26, and no results from
            // Alpha count.
            Assert.Equal(26, Enumerable.Range(0, 24).Select(t => d.Game.League.Teams[t].SeasonStats).Sum(s => s.Wins + s.Losses + s.Ties));

            // Back to the main menu and Load Season again: X asks, B keeps the season, A deletes it.
            yield return d.Press(Buttons.B);
            yield return Top<MainMenu>(d);
            foreach (Wait w in ToLoadSeason(d, 0)) yield return w;
            // The cursor is on Alpha, the first entry, each time. The first pass answers B and
            // must keep the file; the second answers A and deletes it.
            foreach (Buttons answer in new[] { Buttons.B, Buttons.A })
            {
                Assert.True(File.Exists(SavePath(d, "Alpha")), "a season was deleted without a yes");
                yield return d.Press(Buttons.X);
                yield return Top<ConfirmationDialog>(d);
                yield return d.Press(answer);
                yield return Top<LoadLeagueScreen>(d);
            }
            Assert.False(File.Exists(SavePath(d, "Alpha")));
            Assert.True(File.Exists(SavePath(d, "Beta")));
            // Only the chosen season is deleted: Beta and the unreadable Aardvark file stay.
            Assert.True(File.Exists(SavePath(d, "Aardvark")));
            Assert.Equal(new[] { "Beta" }, GameDriver.Field<List<LeagueSaveData>>(d.Top, "_leagues").Select(s => s.Name));
        }

        [Fact]
        public void TheLeagueHomeOpensTeamDetailAndTheLeagueInfoScreens()
        {
            GameDriver.Play(HomeAndInfoScript);
        }

        /// <summary>
        /// One result is added so the season has played a game; the screens are then walked in
        /// order and each one left with B.
        /// </summary>
        static IEnumerable<Wait> HomeAndInfoScript(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu()) yield return w;
            LeagueInstance li = NewSeason(d, "Info", AgentSkill.AVERAGE);
            li.setLeaguePlayer(0, "Me", TeamNames.MIAMI);
            li.addResult(7, 3, false);
            foreach (Wait w in ToLoadSeason(d)) yield return w;
            yield return d.Press(Buttons.A);
            yield return Top<LeagueHomeScreen>(d);
            LeagueHomeScreen home = (LeagueHomeScreen)d.Top;

            // The highlight starts on the human's team; Y shows it, and Y again its team stats.
            yield return d.Press(Buttons.Y);
            yield return Top<TeamDetailScreen>(d);
            // The league home highlights MIAMI, the human's team, when it opens; TeamDetailScreen
            // keeps the team as a TeamNames value.
            Assert.Equal(TeamNames.MIAMI, GameDriver.Field<TeamNames>(d.Top, "_teamIndex"));
            yield return d.Press(Buttons.Y);
            yield return Top<StatsScreen>(d);
            // StatsScreen keeps the same team as an int index.
            Assert.Equal((int)TeamNames.MIAMI, GameDriver.Field<int>(d.Top, "_teamIndex"));
            foreach (Wait w in d.Presses(Buttons.B, Buttons.B)) yield return w;
            yield return Wait.Until(() => d.Top == home, 5, "the league home");

            // Right moves the highlight to the other conference's table.
            yield return d.Press(Buttons.DPadRight);
            yield return d.Press(Buttons.Y);
            yield return Top<TeamDetailScreen>(d);
            // The team highlighted after Right is in BETA_EAST, a division of the other
            // conference.
            Assert.Equal(Division.BETA_EAST, d.Game.League.Teams[(int)GameDriver.Field<TeamNames>(d.Top, "_teamIndex")].Division);
            yield return d.Press(Buttons.B);
            yield return Wait.Until(() => d.Top == home, 5, "the league home");

            yield return d.Press(Buttons.X);
            yield return Top<LeagueInfoMenu>(d);
            LeagueInfoMenu info = (LeagueInfoMenu)d.Top;

            // Leaders: the D-pad changes the category and the table with it.
            yield return d.Press(Buttons.A);
            yield return Top<StatsScreen>(d);
            // Leaders opens StatsScreen with _teamIndex -1, not the index of a team.
            Assert.Equal(-1, GameDriver.Field<int>(d.Top, "_teamIndex"));
            yield return d.Press(Buttons.DPadRight);
            // One step right changes the category, and the table's fourth column header (index 3)
            // becomes the goals category.
            Assert.Equal(StatsScreen.STAT_CATEGORY_GOALS, GameDriver.Field<string[]>(GameDriver.Field<object>(d.Top, "_table"), "_columnHeaders")[3]);
            yield return d.Press(Buttons.B);
            yield return Wait.Until(() => d.Top == info, 5, "league info");

            // Schedule: 20 week pages.
            foreach (Wait w in d.Presses(Buttons.DPadDown, Buttons.A)) yield return w;
            yield return Top<ScheduleScreen>(d);
            // Twenty presses right leave the schedule on index 19, the last of its 20 week pages.
            foreach (Wait w in d.Presses(Enumerable.Repeat(Buttons.DPadRight, 20).ToArray())) yield return w;
            Assert.Equal(19, GameDriver.Field<int>(d.Top, "_currentWeek"));
            yield return d.Press(Buttons.B);
            yield return Wait.Until(() => d.Top == info, 5, "league info");

            // The next two entries down open the playoff race for the alpha conference and then
            // for the other one.
            foreach (bool alpha in new[] { true, false })
            {
                foreach (Wait w in d.Presses(Buttons.DPadDown, Buttons.A)) yield return w;
                yield return Top<PlayoffRaceMenu>(d);
                Assert.Equal(alpha, GameDriver.Field<bool>(d.Top, "_alphaConf"));
                yield return d.Press(Buttons.B);
                yield return Wait.Until(() => d.Top == info, 5, "league info");
            }

            // AI Skill: changed here, it is the league's once B leaves.
            foreach (Wait w in d.Presses(Buttons.DPadDown, Buttons.DPadRight, Buttons.B)) yield return w;
            yield return Wait.Until(() => d.Top == home, 5, "the league home");
            Assert.Equal(AgentSkill.GOOD, GameDriver.Field<LeagueInstance>(home, "_leagueInstance").AISkill);
            yield return d.Press(Buttons.B);
            yield return Top<MainMenu>(d);
        }

        [Fact]
        public void StandingsRankByPointsThenHeadToHeadThenPointDifferential()
        {
            GameDriver.Play(StandingsScript);
        }

        /// <summary>
        /// Works on league objects only; two frames are enough for the game to exist, and no menus
        /// are used.
        /// </summary>
        static IEnumerable<Wait> StandingsScript(GameDriver d)
        {
            yield return Wait.Frames(2);
            LeagueInstance li = NewSeason(d, "Standings", AgentSkill.AVERAGE);
            Schedule schedule = d.Game.League.Schedule;
            // Played in the league's own order: two weeks far from the schedule's first ones.
            li.WeekMappings = Enumerable.Range(0, 20).ToArray();
            li.StartingWeek = li.WeekIndex = 10;
            // a visits and b is at home in week 10's first game, the game the loop below plays
            // first.
            TeamNames a = schedule.getGame(10, 0).VisitingTeam;
            TeamNames b = schedule.getGame(10, 0).HomeTeam;

            // Week 10: A beats B by one. Week 11: A loses big, B wins big. Home teams win the rest 1-0.
            for (int i = 0; i < 24; i++)
            {
                // i runs from 0 to 23: weeks 10 and 11 in turn, twelve games each. The first
                // argument of addResult is the visitor's score, so 5-4 is a one-point win for a.
                LeagueGame g = schedule.getGame(10 + i / 12, i % 12);
                if (i == 0)
                    li.addResult(5, 4, false);
                else if (g.VisitingTeam == a || g.HomeTeam == b)
                    li.addResult(0, 20, false);
                else if (g.HomeTeam == a || g.VisitingTeam == b)
                    li.addResult(20, 0, false);
                else
                    li.addResult(0, 1, false);
            }
            // Home teams outside a's and b's games win both weeks; the first team with two wins
            // ranks above both a and b.
            TeamNames top = Enumerable.Range(0, 24).Select(t => (TeamNames)t).First(t => d.Game.League.Teams[(int)t].SeasonStats.Wins == 2);

            // A and B are level on points and wins; A won their game though B has the better differential.
            TeamNames[] teams = { b, a, top };
            TeamSorter.sortTeams(li, ref teams);
            Assert.Equal(new[] { top, a, b }, teams);

            // Level on head to head too (they tied), the differential decides.
            li.League.SeasonResults.setGame(10, 0, 4, 4, false);
            setWin(li, 11, a, 1);
            setWin(li, 11, b, 20);
            li.League.updateTeamSeasonStats();
            teams = new[] { a, b };
            TeamSorter.sortTeams(li, ref teams);
            Assert.Equal(new[] { b, a }, teams);

            // Level on points but not on wins, the wins decide before head to head: B beat A, but
            // A's two overtime wins (3 + 3) are one win more than B's win and tie (4 + 2).
            li.League.SeasonResults.setGame(10, 0, 0, 1, false);
            setWin(li, 11, a, 1, true);
            setWin(li, 11, b, 0);
            setWin(li, 12, a, 1, true);
            li.League.updateTeamSeasonStats();
            teams = new[] { b, a };
            TeamSorter.sortTeams(li, ref teams);
            Assert.Equal(new[] { a, b }, teams);
        }

        /// <summary>
        /// Finds the first of the week's 12 games that the winner plays and gives it by goals to 0
        /// on its side; a home winner by 20 gives 0-20. First throws if the team has no game that
        /// week.
        /// </summary>
        static void setWin(LeagueInstance li, int week, TeamNames winner, int by, bool ot = false)
        {
            int game = Enumerable.Range(0, 12).First(g => li.League.Schedule.getGame(week, g).VisitingTeam == winner || li.League.Schedule.getGame(week, g).HomeTeam == winner);
            bool home = li.League.Schedule.getGame(week, game).HomeTeam == winner;
            li.League.SeasonResults.setGame(week, game, home ? 0 : by, home ? by : 0, ot);
        }

        [Fact]
        public void ASeasonPlaysEveryScheduledWeekOnceInItsOwnOrderThenStartsThePlayoffs()
        {
            GameDriver.Play(SeasonWalkScript);
        }

        /// <summary>
        /// Adds all 240 results in code and checks the season's counters after each one.
        /// </summary>
        static IEnumerable<Wait> SeasonWalkScript(GameDriver d)
        {
            yield return Wait.Frames(2);
            LeagueInstance li = NewSeason(d, "Walk", AgentSkill.AVERAGE);
            List<int> weeks = new List<int>();
            for (int k = 0; k < 20; k++)
            {
                // Week is the mapped week of play k, not k itself.
                Assert.Equal(li.getActualWeek(k), li.Week);
                weeks.Add(li.Week);
                for (int game = 0; game < 12; game++)
                {
                    Assert.Equal(k, li.WeeksCompleted);
                    Assert.Null(li.Playoffs);
                    // Before the last game of a week is added, NextWeek already names the mapped
                    // week that follows.
                    if (game == 11 && k < 19)
                        Assert.Equal(li.getActualWeek(k + 1), li.NextWeek);
                    li.addResult(1, 2, game == 5);
                }
            }
            // Sorted, the weeks played are 0 to 19, so each scheduled week was played exactly
            // once.
            Assert.Equal(Enumerable.Range(0, 20), weeks.OrderBy(w => w));
            Assert.Equal(20, li.WeeksCompleted);
            Assert.NotNull(li.Playoffs);
            // All 240 results are present, 12 in each of the 20 weeks; Playoffs appear only after
            // the last one is added.
            Assert.All(Enumerable.Range(0, 240), i => Assert.NotNull(li.League.SeasonResults.getGame(i / 12, i % 12)));
            // The overtime flag was set on game 5 of play 3, so it must be found in the mapped
            // week, weeks[3].
            Assert.True(li.League.SeasonResults.getGame(weeks[3], 5).OT);
            Assert.Null(li.League.Schedule.getGame(20, 0));

            // Every team plays once a week, so 20 games each.
            li.League.updateTeamSeasonStats();
            // Every score is 1-2, so no game ends in a tie and each team has 20 wins and losses in
            // all.
            Assert.All(Enumerable.Range(0, 24), t => Assert.Equal(20, li.League.Teams[t].SeasonStats.Wins + li.League.Teams[t].SeasonStats.Losses));
        }

        [Fact]
        public void ASavedSeasonLoadsBackAsItStood()
        {
            GameDriver.Play(RoundTripScript);
        }

        /// <summary>
        /// Checks that a saved season restores its settings, results and player stats over a league
        /// that was cleared.
        /// </summary>
        static IEnumerable<Wait> RoundTripScript(GameDriver d)
        {
            yield return Wait.Frames(2);
            League league = d.Game.League;
            LeagueInstance li = NewSeason(d, "Round Trip", AgentSkill.SUPERSTAR);
            li.PeriodLength = 2;
            li.setLeaguePlayer(0, "Me", TeamNames.TORONTO);
            // Fifteen results fill week 0's 12 games and three of the next, so the season stands
            // at Game 3 with one week done; the fifth result, game 4 of the first week played, is
            // in overtime.
            for (int i = 0; i < 15; i++)
                li.addResult(i, 3, i == 4);
            // A goal count set by hand checks that player season stats come from the save, not
            // from recomputed results.
            league.Teams[3].Players[2].SeasonStats.Goals = 9;
            li.Notifications[(int)UnlockableTeams.MWF] = UnlockableNotification.NOTIFIED;
            int[] wins = Enumerable.Range(0, 24).Select(t => league.Teams[t].SeasonStats.Wins).ToArray();

            // Loaded over a league left in another state.
            LeagueSaveData save = new LeagueSaveData();
            save.setData(li);
            StringWriter xml = new StringWriter();
            new XmlSerializer(typeof(LeagueSaveData)).Serialize(xml, save);
            // Stats and results are wiped before loading, so every value asserted below must come
            // from the XML.
            league.clearPlayerSeasonStats();
            league.SeasonResults = new SeasonResults();
            league.updateTeamSeasonStats();
            LeagueInstance back = LeagueInstance.loadSeason((LeagueSaveData)new XmlSerializer(typeof(LeagueSaveData)).Deserialize(new StringReader(xml.ToString())), league);

            Assert.Equal("Round Trip", back.Name);
            Assert.Equal(new[] { 2, 3, 1 }, new[] { back.PeriodLength, back.Game, back.WeeksCompleted });
            Assert.Equal(AgentSkill.SUPERSTAR, back.AISkill);
            Assert.Equal("Me", back.getUserForTeam(TeamNames.TORONTO));
            Assert.Equal(new[] { li.Week, li.NextWeek }, new[] { back.Week, back.NextWeek });
            Assert.Equal(li.TeamStrengths, back.TeamStrengths);
            Assert.Null(back.Playoffs);
            Assert.Equal(li.Notifications, back.Notifications);
            Assert.Equal(9, league.Teams[3].Players[2].SeasonStats.Goals);
            Assert.True(league.SeasonResults.getGame(li.getActualWeek(0), 4).OT);
            // Wins captured before the save must come back the same for all 24 teams once the
            // results are loaded.
            Assert.Equal(wins, Enumerable.Range(0, 24).Select(t => league.Teams[t].SeasonStats.Wins));
        }
    }
}
