/*
 * Tests league playoffs over seasons whose regular games are filled in by rule rather than played.
 * One builds a season in memory, feeds fixed playoff scores and checks seeding, pairings,
 * tie-breaks, a save and reload mid-way, the champion, the unlocked teams and the messages
 * announcing them. The other saves the season one game short, loads it through the menus, and
 * plays the last regular game and every playoff game as simulated games. Both use LeagueTests
 * helpers imported statically, and run through GameDriver.Play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using PlatformUtil.Menu.Manager;
using PlatformUtil.Menu.Screens;
using Quickball.AI;
using Quickball.LeagueObjects;
using Quickball.Menus;
using Xunit;
using static Quickball.Tests.LeagueTests;

namespace Quickball.Tests
{
    public class PlayoffTests
    {
        /// <summary>Plays the regular season's first games: the human's team wins or loses every game, the lower team number wins the others.</summary>
        static void playSeason(LeagueInstance li, TeamNames human, bool humanWins, int games)
        {
            for (int i = 0; i < games; i++)
            {
                // Each pass reads the current scheduled game, so addResult must move the instance
                // on to the next one.
                LeagueGame g = li.League.Schedule.getGame(li.Week, li.Game);
                // Without the human, the lower team number wins: team 3 visiting team 7 wins, team
                // 7 visiting team 3 loses.
                bool visitorWins = g.VisitingTeam == human ? humanWins : g.HomeTeam == human ? !humanWins : g.VisitingTeam < g.HomeTeam;
                // The winner scores 30 and the loser 1, the visitor's score given first.
                li.addResult(visitorWins ? 30 : 1, visitorWins ? 1 : 30, false);
            }
        }

        static TeamNames seed(LeagueInstance li, int conference, int seed)
        {
            return li.Playoffs.getTeamFromSeed(conference, seed);
        }

        [Fact]
        public void ThePlayoffsRunFromTheSeedsToAChampionAndItsUnlocksAreAnnouncedOnce()
        {
            GameDriver.Play(BracketScript);
        }

        static IEnumerable<Wait> BracketScript(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu()) yield return w;
            LeagueInstance li = NewSeason(d, "Bracket", AgentSkill.SUPERSTAR);
            li.setLeaguePlayer(0, "Me", TeamNames.BOSTON);
            // 240 games is the whole regular season.
            playSeason(li, TeamNames.BOSTON, true, 240);

            // The human's team scored the most and allowed the fewest.
            Assert.Equal(UnlockableNotification.UNLOCKED, li.Notifications[(int)UnlockableTeams.MWF]);
            Assert.Equal(UnlockableNotification.UNLOCKED, li.Notifications[(int)UnlockableTeams.PIRATE]);

            // Five seeds a conference, the two division leaders first.
            const int A = PlayoffInstance.ALPHA_CONFERENCE, B = PlayoffInstance.BETA_CONFERENCE;
            foreach (int conf in new[] { A, B })
            {
                // conf == A picks the alpha conference in sortConference.
                Assert.Equal(TeamSorter.sortConference(li, conf == A).Take(5), Enumerable.Range(1, 5).Select(s => seed(li, conf, s)));
                Assert.NotEqual(li.League.Teams[(int)seed(li, conf, 1)].Division, li.League.Teams[(int)seed(li, conf, 2)].Division);
            }
            // Boston won every game, so it is the alpha first seed.
            Assert.Equal(TeamNames.BOSTON, seed(li, A, 1));

            // Who meets whom, each result, and who then plays whom next; ties go to the home team.
            var games = new[]
            {
                new { visitor = seed(li, A, 5), home = seed(li, A, 4), vs = 3, hs = 2 },
                new { visitor = seed(li, B, 5), home = seed(li, B, 4), vs = 2, hs = 2 },
                new { visitor = seed(li, A, 5), home = seed(li, A, 1), vs = 0, hs = 5 },
                new { visitor = seed(li, A, 3), home = seed(li, A, 2), vs = 3, hs = 1 },
                new { visitor = seed(li, B, 4), home = seed(li, B, 1), vs = 2, hs = 1 },
                new { visitor = seed(li, B, 3), home = seed(li, B, 2), vs = 0, hs = 0 },
                new { visitor = seed(li, A, 3), home = seed(li, A, 1), vs = 1, hs = 1 },
                new { visitor = seed(li, B, 4), home = seed(li, B, 2), vs = 6, hs = 2 },
                new { visitor = seed(li, B, 4), home = seed(li, A, 1), vs = 3, hs = 3 },
            };
            // Traced: alpha 5 wins 3-2 and meets alpha 1; beta 5 ties 2-2, so home seed 4 goes on
            // to beta 1 and wins 2-1; beta 3 and 2 tie 0-0, so 2 goes on; alpha 1 beats 3 on a 1-1
            // tie; beta 4 beats 2 6-2; the 3-3 final goes to home alpha 1, Boston.
            for (int i = 0; i < games.Length; i++)
            {
                if (i == 5)
                {
                    // Saved and loaded again mid-way, the playoffs go on where they stood.
                    li = RoundTrip(li);
                    // A wildcard game played before the reload ended with home score 2, which must
                    // survive it.
                    Assert.Equal(2, li.Playoffs.getMatchup(PlayoffInstance.BQC_WILDCARD).Result.HomeScore);
                }
                Assert.Equal(i, li.Playoffs.GameIndex);
                LeagueGame next = li.Playoffs.getNextGame();
                Assert.Equal(games[i].visitor, next.VisitingTeam);
                Assert.Equal(games[i].home, next.HomeTeam);
                // No champion until the final's result is in.
                Assert.Equal(TeamNames.NO_TEAM, li.Playoffs.Champ);
                li.addResult(games[i].vs, games[i].hs, false);
            }
            Assert.Equal(TeamNames.BOSTON, li.Playoffs.Champ);
            // After the final the index stays at FINALS.
            Assert.Equal(PlayoffInstance.FINALS, li.Playoffs.GameIndex);
            Assert.Equal(UnlockableNotification.UNLOCKED, li.Notifications[(int)UnlockableTeams.ELITE]);
            Assert.Equal(UnlockableNotification.UNLOCKED, li.Notifications[(int)UnlockableTeams.LEGENDS]);

            // The league home announces the Pirates and MWF, the playoffs screen the Elite and Legends, each once.
            List<string> messages = new List<string>();
            // The league home is put on top directly, over the main menu.
            d.Game.ScreenManager.AddScreen(new LeagueHomeScreen(li));
            foreach (Wait w in closeMessages(d, messages)) yield return w;
            // A on the league home opens the playoffs home, which then shows its own two messages.
            yield return d.Press(Buttons.A);
            foreach (Wait w in closeMessages(d, messages)) yield return w;
            Assert.IsType<PlayoffsHomeScreen>(d.Top);
            string[] teams = { "MWF", "Pirates", "Legends", "Elite" };
            // Messages come in the order shown: the league home's two, then the playoffs home's.
            for (int i = 0; i < teams.Length; i++)
                Assert.Contains("unlocked the " + teams[i] + " Team", messages[i]);
            foreach (string setting in new[] { "UnlockMWF", "UnlockPirate", "UnlockElite", "UnlockLegends" })
                Assert.True(d.Game.Settings.getBoolSetting(setting), setting);
            yield return d.Press(Buttons.B);
            yield return Active<LeagueHomeScreen>(d);
            yield return d.Press(Buttons.A);
            // Opened again, the playoffs home shows no messages: after 30 frames it is still on
            // top.
            yield return Wait.Frames(30);
            Assert.IsType<PlayoffsHomeScreen>(d.Top);
        }

        /// <summary>Reads and closes the two messages a screen puts up over itself, then waits for the screen.</summary>
        static IEnumerable<Wait> closeMessages(GameDriver d, List<string> messages)
        {
            // Each message must be active before it is read and closed, so A reaches it and not
            // the screen below.
            for (int i = 0; i < 2; i++)
            {
                yield return Active<MessageDialog>(d);
                messages.Add(GameDriver.Field<string>(d.Top, "message"));
                yield return d.Press(Buttons.A);
            }
            yield return Wait.Until(() => !(d.Top is MessageDialog) && d.Top.ScreenState == ScreenState.Active, 5, "the screen under the messages");
        }

        [Fact]
        public void ASeasonSimulatedToItsEndOpensThePlayoffsWhoseGamesArePlayedToAChampion()
        {
            GameDriver.Play(PlayoffScreenScript);
        }

        static IEnumerable<Wait> PlayoffScreenScript(GameDriver d)
        {
            foreach (Wait w in d.ToMainMenu()) yield return w;
            LeagueInstance li = NewSeason(d, "Finale", AgentSkill.POOR);
            // The human's team loses every game, so every playoff game is simulated; the last game of the season is left to play.
            LeagueGame last = li.League.Schedule.getGame(li.getActualWeek(19), 11);
            // The first of the 24 teams not in the last game, so the human takes no part in it and
            // it is simulated.
            TeamNames human = Enumerable.Range(0, 24).Select(t => (TeamNames)t).First(t => t != last.VisitingTeam && t != last.HomeTeam);
            li.setLeaguePlayer(0, "Me", human);
            // 239 games leaves only that last game unplayed.
            playSeason(li, human, false, 239);

            foreach (Wait w in ToLoadSeason(d)) yield return w;
            yield return d.Press(Buttons.A);
            yield return Active<LeagueHomeScreen>(d);
            LeagueHomeScreen home = (LeagueHomeScreen)d.Top;
            // No game is on deck behind the season's last one, nor in the playoffs.
            Assert.Equal(string.Empty, GameDriver.Field<string>(home, "_onDeckGame"));
            yield return d.Press(Buttons.A);
            foreach (Wait w in PlaySimulatedGame(d)) yield return w;
            // Later checks use the season the screen holds, not li.
            LeagueInstance loaded = GameDriver.Field<LeagueInstance>(home, "_leagueInstance");
            Assert.NotNull(loaded.Playoffs);
            Assert.Equal(string.Empty, GameDriver.Field<string>(home, "_onDeckGame"));

            yield return d.Press(Buttons.A);
            yield return Active<PlayoffsHomeScreen>(d);
            // Playoff games add nothing to the players' season stats.
            Func<int> seasonHits = () => Enumerable.Range(0, 24).Sum(t => loaded.League.Teams[t].Players.Sum(p => p.SeasonStats.Hits));
            int hits = seasonHits();
            // Every playoff game is simulated, since the human's team is in none of them.
            for (int i = 0; i < PlayoffInstance.NUM_PLAYOFF_GAMES; i++)
            {
                Assert.Equal(i, loaded.Playoffs.GameIndex);
                yield return d.Press(Buttons.A);
                foreach (Wait w in PlaySimulatedGame(d)) yield return w;
                Assert.IsType<PlayoffsHomeScreen>(d.Top);
                GameResult result = loaded.Playoffs.getMatchup(i).Result;
                // A simulated playoff game never ends tied.
                Assert.NotEqual(result.VisitingScore, result.HomeScore);
            }
            Assert.Equal(hits, seasonHits());
            TeamNames champ = loaded.Playoffs.Champ;
            Matchup finals = loaded.Playoffs.getMatchup(PlayoffInstance.FINALS);
            // The champion is the finals winner.
            Assert.Equal(finals.Result.VisitingScore > finals.Result.HomeScore ? finals.VisitingTeam : finals.HomeTeam, champ);

            // Nothing is left to play, and the champion is saved.
            yield return d.Press(Buttons.A);
            yield return Wait.Frames(30);
            Assert.IsType<PlayoffsHomeScreen>(d.Top);
            Assert.Equal(champ, loaded.Playoffs.Champ);
            // The save read back from disk stores the champion as its team number.
            Assert.Equal((int)champ, ReadSave(d, "Finale").Playoffs.Champ);
        }
    }
}
