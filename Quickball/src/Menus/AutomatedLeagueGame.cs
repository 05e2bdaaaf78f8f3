/*
 * Simulates a league game between two teams one period at a time on a menu screen, and draws a
 * running linescore and scoring summary. The constructor picks the two teams, sets the home
 * advantage and the display colours, and then calls setTeamStrengths. That method turns player
 * attributes into offensive and defensive power numbers and clears each player's game stats. Each
 * press of the single menu entry runs playOnePeriod, which advances _period and rolls scoring
 * chances into _periodScore, _totalScore, player game stats and the summary array that Draw reads
 * every frame. After the final period it sets _gameOver, and the next press closes the screen and
 * records the result through _li.addResult.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using PlatformUtil.Menu.Screens;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.GameObjects;
using Quickball.GraphicsObjects;
using Quickball.LeagueObjects;
using PlatformUtil;

namespace Quickball.Menus
{
    /// <summary>
    /// This screen implements the automated league game.
    /// </summary>
    public class AutomatedLeagueGame : MenuScreen
    {
        /// <summary>
        /// Rounds per regulation period, indexed by _li.PeriodLength, so PeriodLength must be 0, 1
        /// or 2. Each round gives both teams one attempt, so a PeriodLength of 1 means 9 rounds and
        /// up to 18 attempts.
        /// </summary>
        static readonly int[] SCORING_CHANCES_PER_PERIOD = { 6, 9, 16 };
        /// <summary>
        /// Weight of each roster slot when a non-scoring shot on goal is credited. The weights add
        /// up to 258, which the constructor stores in _sogChanceSum, so slot 0 takes 1 in 258 shots
        /// and slots 3 and 4 take 60 in 258 each.
        /// </summary>
        static readonly int[] PLAYER_SOG_CHANCES = { 1, 12, 50, 60, 60, 15, 15, 15, 15, 15 };

        /// <summary>
        /// Rounds in an overtime period. The loop in playOnePeriod also stops at the first score in
        /// overtime.
        /// </summary>
        private const int SCORING_CHANCES_PER_OT = 4;
        /// <summary>
        /// The raw weighted attribute sums become power as sum / 8 - 34. For example, a raw sum of
        /// 400 gives 50 - 34 = 16 before team strength and home advantage are applied.
        /// </summary>
        private const float STRENGTH_FACTOR = 8.0f;
        private const float STRENGTH_DIFFERENCE = 34f;
        private const int TOUCHDOWN_CHANCE = 16;
        /// <summary>
        /// Weight of the no-assist outcome in the goal assister roll. If the eligible passers'
        /// weights add up to 162, the roll runs over 180, so 18 / 180 = 10% of goals are
        /// unassisted.
        /// </summary>
        private const float ASSIST_OFFSET = 18f;
        /// <summary>
        /// Total shots on goal are (opponent offense / own defense) * (NextDouble * 20 + 40). At a
        /// ratio of 1.0 this gives 40 to 59 after truncation to int.
        /// </summary>
        private const float SOG_OFFSET = 40f;
        private const float SOG_FACTOR = 20f;
        /// <summary>
        /// A goal becomes a three-pointer when r.Next(200) returns 0, a 1 in 200 chance, and the
        /// three-pointer adds one point on top of the usual two.
        /// </summary>
        private const int THREE_POINTER_CHANCE = 200;
        /// <summary>
        /// Screen layout in sprite-scale pixels. Several of these values also size the two frame
        /// rectangles in the constructor.
        /// </summary>
        private const int LINESCORE_ROW_HEIGHT = 54;
        private const int NUM_SUMMARY_STRINGS = 60;
        private const int PERIOD_COLUMN_WIDTH = 80;
        private const int LINESCORE_X_OFFSET = 40;
        private const int LINESCORE_Y_OFFSET = 50;
        private const int TEXT_X = 20;
        private const int SUMMARY_X_OFFSET = 20;
        private const int SUMMARY_Y_OFFSET = 48;
        private const int SUMMARY_ROW_HEIGHT = 28;
        private const int VISITING_LOGO_X = 150;
        private const int HOME_LOGO_X = 550;
        private const int LOGO_Y = 660;
        private const int CITY_Y = 800;
        private const int NICKNAME_Y = 840;
        private const int VS_X = 380;
        /// <summary>
        /// Each team's hits are 130 + Next(40) minus the opponent's total score, so 130 to 169
        /// before that subtraction.
        /// </summary>
        private const int HITS_BASELINE = 130;
        private const int HITS_VARIANCE = 40;
        /// <summary>
        /// Multiplier applied to both home powers. It is used outside the playoffs, while the
        /// playoff value is larger, except in the case handled in the constructor.
        /// </summary>
        private const float HOME_FIELD_ADVANTAGE = 1.1f;
        private const float PLAYOFF_HOME_FIELD_ADVANTAGE = 1.15f;
        /// <summary>
        /// One line of the scoring summary. Team is -1 for a period header and 0 or 1 for a score,
        /// and Draw uses that index into _colors.
        /// </summary>
        private struct ScoreSummaryEntry
        {
            public int Team;
            public string Text;

            public ScoreSummaryEntry(int t, string s)
            {
                Team = t;
                Text = s;
            }
        }


        #region Fields

        // this object actually contains the game state
        LeagueInstance _li;

        /// <summary>
        /// These enum values index _li.League.Teams, _li.TeamStrengths and the team arrays in Draw.
        /// </summary>
        TeamNames _visitingTeam;
        TeamNames _homeTeam;

        /// <summary>
        /// Slot 0 is the visiting team and slot 1 the home team. Throughout the simulation t is the
        /// attacking team and 1 - t its opponent.
        /// </summary>
        Team[] _teams;
        /// <summary>
        /// Starts at 0 and is incremented at the start of each period, so it is 1-based while a
        /// period plays. Values 1 to 3 are regulation and anything above 3 is overtime. Draw also
        /// uses it as the number of linescore columns.
        /// </summary>
        int _period;
        /// <summary>
        /// Decides whether a tie after overtime keeps the game going and whether season stats are
        /// merged at the end.
        /// </summary>
        bool _playoffs;
        /// <summary>
        /// Once set, the menu entry switches from playing a period to closing the screen.
        /// </summary>
        bool _gameOver;

        // the game scoreboard and display of players
        DialogBox _gameFrame;

        // the scoring summary display
        DialogBox _scoreSummaryFrame;

        // the game scoreboard and display of players
        Rectangle _rectGameFrame;

        // the scoring summary display
        Rectangle _rectScoreSummary;

        // array of scoring summary strings
        ScoreSummaryEntry[] _scoreSummaryEntries;
        /// <summary>
        /// Number of summary slots filled so far. It never exceeds NUM_SUMMARY_STRINGS.
        /// </summary>
        int _numEntries;

        /// <summary>
        /// Per-team power, indexed like _teams. A team's chance on an attempt compares its offense
        /// against the other team's defense.
        /// </summary>
        float[] _defensivePower;
        float[] _offensivePower;

        /// <summary>
        /// Points indexed by [team, period - 1], with room for three regulation periods plus up to
        /// nine overtime periods.
        /// </summary>
        int[,] _periodScore;
        int[] _totalScore;
        /// <summary>
        /// Sum of PLAYER_SOG_CHANCES, the range of the roll that picks a shooter.
        /// </summary>
        int _sogChanceSum;

        MenuEntry _playNextPeriodEntry;
        MenuScreen _callingScreen;

        /// <summary>
        /// Colours used for each team's summary lines, indexed by team slot.
        /// </summary>
        Color[] _colors;
        float _homeFieldAdv;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor. Sets up a simulated game between the visiting and home teams.
        /// </summary>
        public AutomatedLeagueGame(LeagueInstance li, MenuScreen callingScreen, TeamNames visitingTeam, TeamNames homeTeam, string strTitle, bool playoffs) :
            base("Simulated Game")
        {
            // The TeamNames values are kept because Draw and setTeamStrengths look teams up by
            // them again.
            _visitingTeam = visitingTeam;
            _homeTeam = homeTeam;
            _li = li;

            _gameOver = false;

            _teams = new Team[2];
            _teams[0] = _li.League.Teams[(int) visitingTeam];
            _teams[1] = _li.League.Teams[(int) homeTeam];

            _callingScreen = callingScreen;

            _period = 0;
            _playoffs = playoffs;

            // The home multiplier is chosen by whether _li.Playoffs is set, not by the playoffs
            // argument.
            if (_li.Playoffs != null)
            {
                // if game 8, then use 1.0 to simulate that the first team has home ice
                if (_li.Playoffs.GameIndex == 8)
                    _homeFieldAdv = 1f;
                else
                    _homeFieldAdv = PLAYOFF_HOME_FIELD_ADVANTAGE;
            }
            else
                _homeFieldAdv = HOME_FIELD_ADVANTAGE;


            // The summary starts empty. Unused slots keep a null Text, which Draw skips.
            _numEntries = 0;

            // add the menu entries
            _scoreSummaryEntries = new ScoreSummaryEntry[NUM_SUMMARY_STRINGS];

            // The screen's only menu entry. Its Selected handler plays a period, or closes the
            // game once it is over.
            _playNextPeriodEntry = new MenuEntry(GameResources.PlayNextPeriod);
            _playNextPeriodEntry.Position = new Vector2(150, 610);
            _playNextPeriodEntry.Selected += playOnePeriod;
            MenuEntries.Add(_playNextPeriodEntry);

            // The scoreboard frame is placed at (150, 140) with width 550 + 150 = 700 and height
            // 660 - 320 = 340.
            _rectGameFrame = new Rectangle(VISITING_LOGO_X, 140, HOME_LOGO_X + 150, LOGO_Y - 320);
            // The summary frame sits to the right at (900, 140) and measures 800 by 880.
            _rectScoreSummary = new Rectangle(900, 140, CITY_Y, 880);
            _periodScore = new int[2, 12];
            _totalScore = new int[2];

            // Each team shows its primary colour, or its secondary colour when the primary is
            // black. If the two chosen colours are similar, the visiting team alone switches to
            // its secondary colour. Both are then brightened for display.
            _colors = new Color[2];
            _colors[0] = _teams[0].PrimaryColor;
            _colors[1] = _teams[1].PrimaryColor;

            if (_colors[0] == Color.Black)
                _colors[0] = _teams[0].SecondaryColor;

            if (_colors[1] == Color.Black)
                _colors[1] = _teams[1].SecondaryColor;

            if (UniformGenerator.areColorsSimilar(_colors[0], _colors[1]))
                _colors[0] = _teams[0].SecondaryColor;

            _colors[0] = UniformGenerator.getBrighterColor(_colors[0]);
            _colors[1] = UniformGenerator.getBrighterColor(_colors[1]);

            // Accumulates 258 into _sogChanceSum. The field starts at 0 because this constructor
            // is its only writer.
            for (int x = 0; x < PLAYER_SOG_CHANCES.Length; x++)
            {
                _sogChanceSum += PLAYER_SOG_CHANCES[x];
            }

            // With cancel disabled, the game is closed through the menu entry once it ends.
            _disableCancel = true;
            // Must run after _teams and _homeFieldAdv are set, because it reads both.
            setTeamStrengths();

            // Moves the title up 30 pixels from the base screen's position.
            _titlePosition -= new Vector2(0, 30);
        }

        /// <summary>
        /// this method calculates the defensive and offensive strengths of the two teams, given the league parameters
        /// </summary>
        void setTeamStrengths()
        {
            // Fresh arrays are made on each call, and each team's value is built up across its ten
            // roster slots.
            _defensivePower = new float[2];
            _offensivePower = new float[2];

            for (int x = 0; x < 2; x++)
            {
                Team t = _teams[x];
                // Slot 0's defensive weight rests mostly on the save and reaction factors. This is
                // the slot that later receives GoalsAllowed and Saves.
                PlayerAttributes pa = t.Players[0].Attributes;

                _defensivePower[x] = (pa.ReactionTimeFactor * 30.0f) + (pa.QuicknessFactor * 33.0f) + (pa.SaveHighFactor * 31.0f) + (pa.SaveLowFactor * 34.0f) +
                    (pa.HandsFactor * 25.0f) + (pa.JumpFactor * 22.0f) + (pa.SpeedFactor * 24.0f) + (pa.PassAccFactor * 20.0f);

                pa = t.Players[1].Attributes;
                _defensivePower[x] += (pa.SpeedFactor * 6.0f) + (pa.QuicknessFactor * 11.0f) + (pa.PassAccFactor * 8.0f) + (pa.HandsFactor * 10.0f) +
                    (pa.JumpFactor * 6.0f) + (pa.PowerFactor * 18.0f) + (pa.ToughnessFactor * 16.0f) + (pa.StaminaFactor * 10.0f);

                pa = t.Players[2].Attributes;
                _defensivePower[x] += (pa.SpeedFactor * 13.0f) + (pa.QuicknessFactor * 13.0f) + (pa.PassAccFactor * 12.0f) + (pa.ShotAccFactor * 3.0f) +
                    (pa.ShotPowerFactor * 2.0f) + (pa.HandsFactor * 12.0f) + (pa.JumpFactor * 3.0f) + (pa.PowerFactor * 14.0f) + (pa.ToughnessFactor * 14.0f) +
                    (pa.StaminaFactor * 11.0f);

                pa = t.Players[3].Attributes;
                _defensivePower[x] += (pa.SpeedFactor * 8.0f) + (pa.QuicknessFactor * 7.0f) + (pa.PassAccFactor * 6.0f) + (pa.ShotAccFactor * 9.0f) +
                    (pa.ShotPowerFactor * 10.0f) + (pa.HandsFactor * 13.0f) + (pa.JumpFactor * 11.0f) + (pa.PowerFactor * 15.0f) + (pa.ToughnessFactor * 15.0f) +
                    (pa.StaminaFactor * 11.0f);

                pa = t.Players[4].Attributes;
                _defensivePower[x] += (pa.SpeedFactor * 11.0f) + (pa.QuicknessFactor * 12.0f) + (pa.PassAccFactor * 6.0f) + (pa.ShotAccFactor * 7.0f) +
                    (pa.ShotPowerFactor * 6.0f) + (pa.HandsFactor * 10.0f) + (pa.JumpFactor * 7.0f) + (pa.PowerFactor * 10.0f) + (pa.ToughnessFactor * 11.0f) +
                    (pa.StaminaFactor * 11.0f);

                // Slots 5 to 9 share one set of small weights.
                for (int y = 5; y < 10; y++)
                {
                    pa = t.Players[y].Attributes;
                    _defensivePower[x] += (pa.SpeedFactor * 4.0f) + (pa.QuicknessFactor * 4.0f) + (pa.PassAccFactor * 3.0f) + (pa.ShotAccFactor * 3.0f) +
                        (pa.ShotPowerFactor * 3.0f) + (pa.HandsFactor * 5.0f) + (pa.JumpFactor * 4.0f) + (pa.PowerFactor * 6.0f) + (pa.ToughnessFactor * 6.0f) +
                        (pa.StaminaFactor * 2.0f);
                }

                // Scales the raw sum into the working range, for example 400 / 8 - 34 = 16.
                _defensivePower[x] = _defensivePower[x] / STRENGTH_FACTOR - STRENGTH_DIFFERENCE;

                // Offense uses the same ten slots with different weights. Slot 0 contributes
                // little here.
                pa = t.Players[0].Attributes;
                _offensivePower[x] = (pa.ReactionTimeFactor * 1.0f) + (pa.QuicknessFactor * 2.0f) + (pa.SaveHighFactor * 1.0f) + (pa.SaveLowFactor * 1.0f) +
                    (pa.HandsFactor * 4.0f) + (pa.JumpFactor * 2.0f) + (pa.SpeedFactor * 6.0f) + (pa.PassAccFactor * 9.0f);

                pa = t.Players[1].Attributes;
                _offensivePower[x] += (pa.SpeedFactor * 4.0f) + (pa.QuicknessFactor * 7.0f) + (pa.PassAccFactor * 12.0f) + (pa.ShotAccFactor * 6.0f) +
                    (pa.ShotPowerFactor * 7.0f) + (pa.HandsFactor * 10.0f) + (pa.JumpFactor * 4.0f) + (pa.PowerFactor * 11.0f) + (pa.ToughnessFactor * 12.0f) +
                    (pa.StaminaFactor * 7.0f);

                pa = t.Players[2].Attributes;
                _offensivePower[x] += (pa.SpeedFactor * 14.0f) + (pa.QuicknessFactor * 15.0f) + (pa.PassAccFactor * 14.0f) + (pa.ShotAccFactor * 9.0f) +
                    (pa.ShotPowerFactor * 9.0f) + (pa.HandsFactor * 13.0f) + (pa.JumpFactor * 8.0f) + (pa.PowerFactor * 8.0f) + (pa.ToughnessFactor * 10.0f) +
                    (pa.StaminaFactor * 14.0f);

                pa = t.Players[3].Attributes;
                _offensivePower[x] += (pa.SpeedFactor * 7.0f) + (pa.QuicknessFactor * 10.0f) + (pa.PassAccFactor * 7.0f) + (pa.ShotAccFactor * 15.0f) +
                    (pa.ShotPowerFactor * 13.0f) + (pa.HandsFactor * 14.0f) + (pa.JumpFactor * 15.0f) + (pa.PowerFactor * 9.0f) + (pa.ToughnessFactor * 13.0f) +
                    (pa.StaminaFactor * 11.0f);

                pa = t.Players[4].Attributes;
                _offensivePower[x] += (pa.SpeedFactor * 15.0f) + (pa.QuicknessFactor * 13.0f) + (pa.PassAccFactor * 8.0f) + (pa.ShotAccFactor * 15.0f) +
                    (pa.ShotPowerFactor * 11.0f) + (pa.HandsFactor * 16.0f) + (pa.JumpFactor * 9.0f) + (pa.PowerFactor * 5.0f) + (pa.ToughnessFactor * 6.0f) +
                    (pa.StaminaFactor * 12.0f);

                for (int y = 5; y < 10; y++)
                {
                    pa = t.Players[y].Attributes;
                    _offensivePower[x] += (pa.SpeedFactor * 5.0f) + (pa.QuicknessFactor * 6.0f) + (pa.PassAccFactor * 4.0f) + (pa.ShotAccFactor * 6.0f) +
                        (pa.ShotPowerFactor * 5.0f) + (pa.HandsFactor * 4.0f) + (pa.JumpFactor * 4.0f) + (pa.PowerFactor * 3.0f) + (pa.ToughnessFactor * 3.0f) +
                        (pa.StaminaFactor * 1.0f);
                }

                _offensivePower[x] = _offensivePower[x] / STRENGTH_FACTOR - STRENGTH_DIFFERENCE;

                // clear player game stats
                for (int y = 0; y < 10; y++)
                {
                    t.Players[y].GameStats.resetStats();
                }
            }

            // The league's per-team strength adjustment is added to both powers before the home
            // multiplier.
            _defensivePower[0] += _li.TeamStrengths[(int) _visitingTeam];
            _defensivePower[1] += _li.TeamStrengths[(int) _homeTeam];
            _offensivePower[0] += _li.TeamStrengths[(int) _visitingTeam];
            _offensivePower[1] += _li.TeamStrengths[(int) _homeTeam];

            // Only the home team is scaled. For example, a home defense of 20 becomes 22 with the
            // regular-season factor of 1.1.
            _defensivePower[1] *= _homeFieldAdv;
            _offensivePower[1] *= _homeFieldAdv;
        }

        /// <summary>
        /// this method adds the player stats to their season stats
        /// </summary>
        void updatePlayerLeagueStats()
        {
            // Adds each of the ten players' game stats for both teams into their season stats. It
            // runs once, when the finished game is closed outside the playoffs.
            for (int x = 0; x < 2; x++)
            {
                for (int p = 0; p < 10; p++)
                {
                    _teams[x].Players[p].SeasonStats.addStats(_teams[x].Players[p].GameStats);
                }
            }
        }
        #endregion

        // plays one period
        void playOnePeriod(object sender, EventArgs e)
        {
            if (_gameOver)
            {
                // Once the game is over, the same menu entry closes the screen. Season stats are
                // merged only at this point, exactly once, and, as for a played match, only
                // outside the playoffs. The result is recorded as an overtime game if a fourth
                // period was played.
                this.OnCancel();
                if (!_playoffs)
                    updatePlayerLeagueStats(); // update the player league stats with the ones from this game

                if (_callingScreen is LeagueHomeScreen)
                    ((LeagueHomeScreen) _callingScreen).updateScreen();

                // Scores are passed visiting first, then home.
                _li.addResult(_totalScore[0], _totalScore[1], _period > 3);
                return;
            }

            // Incremented before simulating, so period n writes into column n - 1 of _periodScore.
            _period++;
            Random r = QuickballGame.getInstance().Random;
            // Scratch weight buffer, one entry per roster slot, reused for every weighted pick
            // below.
            float[] chances = new float[10];
            PlayerInfo[] players;
            PlayerAttributes attrs;
            float chanceSum;
            int playerID;
            bool otPeriod = _period > 3;
            bool goalScored = false;
            int idx;

            // Regulation periods get " Period" appended to the shared period label, while overtime
            // labels are used as returned.
            string strPeriodTitle = GameInstance.getPeriodString(_period);

            if (_period <= 3)
                strPeriodTitle += " Period";

            // The period header is stored with team -1, so Draw shows it in white instead of a
            // team colour. The summary array holds NUM_SUMMARY_STRINGS entries, and entries past
            // that are not stored.
            addSummaryEntry(-1, strPeriodTitle);

            // Overtime always uses SCORING_CHANCES_PER_OT, whatever the league's period length.
            int scoringChances = otPeriod ? SCORING_CHANCES_PER_OT : SCORING_CHANCES_PER_PERIOD[_li.PeriodLength];
            // goalScored is set only in overtime, so regulation always plays every round and
            // overtime stops at the first score.
            for (int x = 0; x < scoringChances && !goalScored; x++)
            {
                // The visiting team attempts first in each round, so in overtime it can end the
                // game before the home team's attempt in that round.
                for (int t = 0; t < 2 && !goalScored; t++)
                {
                    // in OT, the visiting team only gets half of its chances
                    if (otPeriod && t == 0 && r.Next(2) == 0)
                        continue;

                    players = _teams[t].Players;
                    // Rolls uniformly over offense plus the opponent's defense, and the attempt
                    // scores when the roll exceeds the defense. The chance is offense / (offense +
                    // defense), for example 20 / (20 + 30) = 40%.
                    float random = (float)r.NextDouble() * (_offensivePower[t] + _defensivePower[1 - t]);

                    // if offensive power first, then team is scoring
                    if (random > _defensivePower[1 - t])
                    {
                        if (otPeriod) // end game as soon as this happens
                            goalScored = true;

                        // Defaults to a two-point goal. The touchdown branch passes its own type
                        // to the summary.
                        ScoreType scoreType = ScoreType.GOAL;

                        // One 0 to 200 roll picks between a touchdown and a goal.
                        random = (float)r.NextDouble() * 200.0f;

                        // A score is a five-point touchdown when a 0–200 roll lands under
                        // TOUCHDOWN_CHANCE (16), which is an 8% chance.
                        if (random < TOUCHDOWN_CHANCE)
                        {
                            // touchdown pass
                            _periodScore[t, _period - 1] += 5;
                            _totalScore[t] += 5;
                            // Both start at -1 and are set by the weighted picks below.
                            int scorer = -1, assister = -1;
                            chanceSum = 0;

                            // first find the scorer
                            chances[0] = 0;
                            attrs = players[1].Attributes;
                            chances[1] = 1.0f * (attrs.JumpFactor + attrs.ToughnessFactor + attrs.HandsFactor);
                            chanceSum += chances[1];

                            attrs = players[2].Attributes;
                            chances[2] = 6.0f * (attrs.JumpFactor + attrs.ToughnessFactor + attrs.HandsFactor);
                            chanceSum += chances[2];

                            attrs = players[3].Attributes;
                            chances[3] = 12.0f * (attrs.JumpFactor + attrs.ToughnessFactor + attrs.HandsFactor);
                            chanceSum += chances[3];

                            attrs = players[4].Attributes;
                            chances[4] = 8.0f * (attrs.JumpFactor + attrs.ToughnessFactor + attrs.HandsFactor);
                            chanceSum += chances[4];

                            for (int d = 5; d < 10; d++)
                            {
                                attrs = players[d].Attributes;
                                chances[d] = 1.5f * (attrs.JumpFactor + attrs.ToughnessFactor + attrs.HandsFactor);
                                chanceSum += chances[d];
                            }

                            // Weighted pick: each slot's weight is subtracted until the roll falls
                            // under one. With weights 0, 30 and 60 and a roll of 70, the roll
                            // passes slot 0, drops to 40 after slot 1, and lands on slot 2.
                            random = (float)r.NextDouble() * chanceSum;
                            for (idx = 0; idx < 10; idx++)
                            {
                                if (random < chances[idx])
                                {
                                    scorer = idx;
                                    break;
                                }
                                else
                                    random -= chances[idx];
                            }

                            // now find the assister
                            chanceSum = 0;

                            attrs = players[0].Attributes;
                            chances[0] = 5 * attrs.PassAccFactor;
                            chanceSum += chances[0];

                            attrs = players[1].Attributes;
                            chances[1] = 11 * attrs.PassAccFactor;
                            chanceSum += chances[1];

                            attrs = players[2].Attributes;
                            chances[2] = 10 * attrs.PassAccFactor;
                            chanceSum += chances[2];

                            attrs = players[3].Attributes;
                            chances[3] = 3 * attrs.PassAccFactor;
                            chanceSum += chances[3];

                            attrs = players[4].Attributes;
                            chances[4] = 4 * attrs.PassAccFactor;
                            chanceSum += chances[4];

                            for (int d = 5; d < 10; d++)
                            {
                                attrs = players[d].Attributes;
                                chances[d] = 2 * attrs.PassAccFactor;
                                chanceSum += chances[d];
                            }

                            // Removing the scorer's weight stops the scorer from being picked as
                            // their own passer.
                            chanceSum -= chances[scorer];
                            chances[scorer] = 0;

                            random = (float)r.NextDouble() * chanceSum;
                            for (idx = 0; idx < 10; idx++)
                            {
                                if (random < chances[idx])
                                {
                                    assister = idx;
                                    break;
                                }
                                else
                                    random -= chances[idx];
                            }

                            players[scorer].GameStats.Touchdowns++;
                            players[assister].GameStats.TDPasses++;
                            // Two-letter abbreviations are padded to three so the summary lines
                            // align.
                            string team = _teams[t].Abbreviation;
                            if (team.Length == 2) team += " ";

                            addSummaryEntry(t, team + "   " + getScoreSummaryEntry(players[scorer], players[assister], ScoreType.TOUCHDOWN));
                        }
                        else
                        {
                            // A regular goal is worth two points, and the three-point roll below
                            // may add one more.
                            _periodScore[t, _period - 1] += 2;
                            _totalScore[t] += 2;
                            chanceSum = 0;
                            int scorer = -1;
                            int assister = -1;

                            // first find the scorer
                            chances[0] = 0;
                            attrs = players[1].Attributes;
                            chances[1] = 4 * (attrs.ShotPowerFactor + attrs.ShotAccFactor + attrs.HandsFactor);
                            chanceSum += chances[1];

                            attrs = players[2].Attributes;
                            chances[2] = 8 * (attrs.ShotPowerFactor + attrs.ShotAccFactor + attrs.HandsFactor);
                            chanceSum += chances[2];

                            attrs = players[3].Attributes;
                            chances[3] = 10 * (attrs.ShotPowerFactor + attrs.ShotAccFactor + attrs.HandsFactor);
                            chanceSum += chances[3];

                            attrs = players[4].Attributes;
                            chances[4] = 12 * (attrs.ShotPowerFactor + attrs.ShotAccFactor + attrs.HandsFactor);
                            chanceSum += chances[4];

                            for (int d = 5; d < 10; d++)
                            {
                                attrs = players[d].Attributes;
                                chances[d] = 2 * (attrs.ShotPowerFactor + attrs.ShotAccFactor + attrs.HandsFactor);
                                chanceSum += chances[d];
                            }

                            random = (float)r.NextDouble() * chanceSum;
                            for (idx = 0; idx < 10; idx++)
                            {
                                if (random < chances[idx])
                                {
                                    scorer = idx;
                                    break;
                                }
                                else
                                    random -= chances[idx];
                            }

                            // now find the assister
                            chanceSum = 0;

                            attrs = players[0].Attributes;
                            chances[0] = 4 * attrs.PassAccFactor;
                            chanceSum += chances[0];

                            attrs = players[1].Attributes;
                            chances[1] = 7 * attrs.PassAccFactor;
                            chanceSum += chances[1];

                            attrs = players[2].Attributes;
                            chances[2] = 14 * attrs.PassAccFactor;
                            chanceSum += chances[2];

                            attrs = players[3].Attributes;
                            chances[3] = 6 * attrs.PassAccFactor;
                            chanceSum += chances[3];

                            attrs = players[4].Attributes;
                            chances[4] = 9 * attrs.PassAccFactor;
                            chanceSum += chances[4];

                            for (int d = 5; d < 10; d++)
                            {
                                attrs = players[d].Attributes;
                                chances[d] = 2 * (attrs.JumpFactor + attrs.ToughnessFactor + attrs.HandsFactor);
                                chanceSum += chances[d];
                            }

                            chanceSum -= chances[scorer];
                            chances[scorer] = 0;
                            // The extra weight lies past all ten slots. A roll landing there
                            // leaves the loop without a match and keeps assister at -1, which
                            // produces the unassisted line.
                            chanceSum += ASSIST_OFFSET; // the chance with no assister

                            random = (float)r.NextDouble() * chanceSum;
                            for (idx = 0; idx < 10; idx++)
                            {
                                if (random < chances[idx])
                                {
                                    assister = idx;
                                    break;
                                }
                                else
                                    random -= chances[idx];
                            }

                            if (r.Next(THREE_POINTER_CHANCE) == 0) // three pointer
                            {
                                scoreType = ScoreType.THREE;
                                players[scorer].GameStats.Threes++;
                                _periodScore[t, _period - 1]++;
                                _totalScore[t]++;
                            }

                            // Stays null for an unassisted goal, and getScoreSummaryEntry then
                            // writes "(unassisted)".
                            PlayerInfo ast = null;

                            // A goal also counts as a shot taken, while the remaining shots are
                            // spread out after the game.
                            players[scorer].GameStats.Goals++;
                            players[scorer].GameStats.ShotsTaken++;
                            if (assister > -1)
                            {
                                ast = players[assister];
                                ast.GameStats.Assists++;
                            }
                            // Each goal is charged to slot 0 of the defending team. The
                            // shots-on-goal step later subtracts these from that slot's shots
                            // faced to get saves.
                            _teams[1 - t].Players[0].GameStats.GoalsAllowed++;

                            string team = _teams[t].Abbreviation;
                            if (team.Length == 2) team += " ";

                            addSummaryEntry(t, team + "   " + getScoreSummaryEntry(players[scorer], ast, scoreType));
                        }


                    }
                }
            }

            // Ends after period 3 if the score is not tied. In the regular season it also ends
            // after period 4 whatever the score, so a tie is possible. In the playoffs overtime
            // periods repeat until the score differs at the end of one. For example, a
            // regular-season 10–10 after period 3 plays one overtime period and ends.
            if ((_period >= 3 && _totalScore[0] != _totalScore[1]) || (_period >= 4 && !_playoffs))
            {
                // compute shots on goal
                for (int t = 0; t < 2; t++)
                {
                    // Shots faced by team t's slot 0 come from the opponent's offense over this
                    // team's defense. A ratio of 30 / 25 = 1.2 with a base of 50 gives 60 shots.
                    int totalSOG = (int)((_offensivePower[1 - t] / _defensivePower[t]) * ((float)r.NextDouble() * SOG_FACTOR + SOG_OFFSET));

                    // Shots that were not goals are counted as saves for slot 0 and credited one
                    // by one as attacker shots below.
                    int shotsOnGoal = totalSOG - _teams[t].Players[0].GameStats.GoalsAllowed;
                    _teams[t].Players[0].GameStats.Saves += shotsOnGoal;
                    for (int s = 0; s < shotsOnGoal; s++)
                    {
                        // Picks the shooter with the same subtract-until-under walk, using the
                        // PLAYER_SOG_CHANCES weights over a range of 258.
                        int scorer = r.Next(_sogChanceSum);
                        for (int p = 0; p < 10; p++)
                        {
                            if (scorer < PLAYER_SOG_CHANCES[p])
                            {
                                _teams[1 - t].Players[p].GameStats.ShotsTaken++;
                                break;
                            }
                            else
                                scorer -= PLAYER_SOG_CHANCES[p];
                        }
                    }

                    // Hits are credited to team t, reduced by the points the other team scored.
                    int totalHits = r.Next(HITS_VARIANCE) + HITS_BASELINE - _totalScore[1 - t];

                    for (int h = 0; h < totalHits; h++)
                    {
                        // There are 26 buckets. Slots 1 and 2 get 5 each, slots 3 and 4 get 3
                        // each, and slots 5 to 9 get 2 each, so slot 0 never records a hit.
                        int hitter = r.Next(26);
                        if (hitter < 5)
                            _teams[t].Players[1].GameStats.Hits++;
                        else if (hitter < 10)
                            _teams[t].Players[2].GameStats.Hits++;
                        else if (hitter < 13)
                            _teams[t].Players[3].GameStats.Hits++;
                        else if (hitter < 16)
                            _teams[t].Players[4].GameStats.Hits++;
                        else if (hitter < 18)
                            _teams[t].Players[5].GameStats.Hits++;
                        else if (hitter < 20)
                            _teams[t].Players[6].GameStats.Hits++;
                        else if (hitter < 22)
                            _teams[t].Players[7].GameStats.Hits++;
                        else if (hitter < 24)
                            _teams[t].Players[8].GameStats.Hits++;
                        else
                            _teams[t].Players[9].GameStats.Hits++;

                    }

                }

                // The same menu entry is relabelled, and its next selection takes the _gameOver
                // branch at the top of this method.
                _gameOver = true;
                ScreenManager.ButtonOverlay.StrButtonA = "Exit Game";
                _playNextPeriodEntry.Text = "Exit Game";
            }
        }

        /// <summary>
        /// Builds a summary line such as "G  #12 &lt;scorer&gt; from #7 &lt;passer&gt;". The type
        /// codes are padded to three characters, and any type not listed leaves the code empty.
        /// </summary>
        string getScoreSummaryEntry(PlayerInfo scorer, PlayerInfo assister, ScoreType scoreType)
        {
            string strScoreEntry;

            string strScoreType = string.Empty;
            if (scoreType == ScoreType.GOAL)
                strScoreType = "G  ";
            else if (scoreType == ScoreType.THREE)
                strScoreType = "G3 ";
            else if (scoreType == ScoreType.TOUCHDOWN)
                strScoreType = "TD ";

            strScoreEntry = strScoreType + "#" + scorer.Number.ToString() + " " + scorer.getFirstInitLastName();

            if (assister != null)
                strScoreEntry += " from #" + assister.Number.ToString() + " " + assister.getFirstInitLastName();
            else
                strScoreEntry += " (unassisted)";

            return strScoreEntry;
        }

        /// <summary>
        /// Stores a summary entry while the summary array has room.
        /// </summary>
        private void addSummaryEntry(int team, string text)
        {
            // Entries beyond the array's capacity are dropped without an error, so a long overtime
            // cannot overrun the summary.
            if (_numEntries < _scoreSummaryEntries.Length)
                _scoreSummaryEntries[_numEntries++] = new ScoreSummaryEntry(team, text);
        }

        #region Update and Draw


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // create the frames on this screen
            if (_gameFrame == null)
            {
                _gameFrame = new DialogBox(ScreenManager.SpriteBatch, _rectGameFrame, 0.6f, false);
                _scoreSummaryFrame = new DialogBox(ScreenManager.SpriteBatch, _rectScoreSummary, 0.6f, false);
                ScreenManager.ButtonOverlay.setMessages("Select", "", "", "");

                ScreenManager.ButtonOverlay.StrButtonStart = "";
            }

            SpriteBatch sb = ScreenManager.SpriteBatch;

            // The scale matrix maps the fixed layout coordinates onto the actual screen size.
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null,
                _mtxSpriteScale);

            // draw game related stuff
            _gameFrame.draw(new Point((int) (_transitionOffset * 256), 0), TransitionAlpha / 255f);
            _scoreSummaryFrame.draw(new Point((int) (_transitionOffset * 256), 0), TransitionAlpha / 255f);

            Vector2 vecPos;

            // draw the linescore
            vecPos = new Vector2(_rectGameFrame.X + 20, _rectGameFrame.Y + 20);
            StringHelper.drawShadowedString("Game Linescore", sb, ScreenManager.FontSmall, vecPos, Color.White);

            // draw the home and visiting teams on the left
            vecPos = new Vector2(_rectGameFrame.X + 20 + LINESCORE_X_OFFSET, _rectGameFrame.Y +
                LINESCORE_ROW_HEIGHT + LINESCORE_Y_OFFSET + LINESCORE_ROW_HEIGHT);

            string strTeamName = _li.League.Teams[(int) _visitingTeam].Abbreviation;
            StringHelper.drawShadowedString(strTeamName, sb, ScreenManager.FontSmall, vecPos, Color.White);

            vecPos.Y += LINESCORE_ROW_HEIGHT;

            strTeamName = _li.League.Teams[(int) _homeTeam].Abbreviation;
            StringHelper.drawShadowedString(strTeamName, sb, ScreenManager.FontSmall, vecPos, Color.White);

            int x;
            // One column is drawn per period played so far, and the loop leaves x at _period + 1.
            for (x = 1; x <= _period; x++)
            {
                vecPos = new Vector2(_rectGameFrame.X + 20 + LINESCORE_X_OFFSET + (x * PERIOD_COLUMN_WIDTH), _rectGameFrame.Y + LINESCORE_ROW_HEIGHT +
                    LINESCORE_Y_OFFSET);

                strTeamName = GameInstance.getPeriodString(x);
                StringHelper.drawShadowedString(strTeamName, sb, ScreenManager.FontSmall, vecPos, Color.White);

                vecPos.Y += LINESCORE_ROW_HEIGHT;

                strTeamName = StringHelper.getFormattedInt(_periodScore[0, x - 1], 3, true);
                StringHelper.drawShadowedString(strTeamName, sb, ScreenManager.FontSmall, vecPos, Color.White);

                vecPos.Y += LINESCORE_ROW_HEIGHT;

                strTeamName = StringHelper.getFormattedInt(_periodScore[1, x - 1], 3, true);
                StringHelper.drawShadowedString(strTeamName, sb, ScreenManager.FontSmall, vecPos, Color.White);
            }

            strTeamName = "Total";
            // Total sits in column max(x, 4). After one period x is 2, so Total is in column 4,
            // and after four periods it moves to column 5, staying right of the last period.
            vecPos = new Vector2(_rectGameFrame.X + 20 + LINESCORE_X_OFFSET + (Math.Max(x, 4) * PERIOD_COLUMN_WIDTH), _rectGameFrame.Y +
                LINESCORE_ROW_HEIGHT + LINESCORE_Y_OFFSET);
            StringHelper.drawShadowedString(strTeamName, sb, ScreenManager.FontSmall, vecPos, Color.Yellow);

            vecPos.Y += LINESCORE_ROW_HEIGHT;
            strTeamName = StringHelper.getFormattedInt(_totalScore[0], 3, true);
            StringHelper.drawShadowedString(strTeamName, sb, ScreenManager.FontSmall, vecPos, Color.Yellow);

            vecPos.Y += LINESCORE_ROW_HEIGHT;
            strTeamName = StringHelper.getFormattedInt(_totalScore[1], 3, true);
            StringHelper.drawShadowedString(strTeamName, sb, ScreenManager.FontSmall, vecPos, Color.Yellow);

            // now draw the scoring summary
            vecPos = new Vector2(_rectScoreSummary.X + TEXT_X, _rectScoreSummary.Y + TEXT_X);
            StringHelper.drawShadowedString("Scoring Summary", sb, ScreenManager.FontTiny, vecPos, Color.White);

            // All slots are scanned, and slots with no text are skipped. Row n is drawn at Y = 140
            // + 48 + n * 28.
            for (x = 0; x < NUM_SUMMARY_STRINGS; x++)
            {
                strTeamName = _scoreSummaryEntries[x].Text;

                if (!string.IsNullOrEmpty(strTeamName))
                {
                    vecPos = new Vector2(_rectScoreSummary.X + SUMMARY_X_OFFSET, _rectScoreSummary.Y + SUMMARY_Y_OFFSET + (x * SUMMARY_ROW_HEIGHT));
                    Color c = Color.White;
                    // Score lines take their team's colour, while period headers stored with team
                    // -1 stay white.
                    if (_scoreSummaryEntries[x].Team >= 0)
                        c = _colors[_scoreSummaryEntries[x].Team];
                    drawText(sb, ScreenManager.FontTiny, strTeamName, vecPos, c, true);
                }
            }

            // Logos, city and nickname are drawn under the frames, visiting on the left and home
            // on the right, with "Vs." between them.
            drawSprite(sb, _teams[0].Logo, new Vector2(VISITING_LOGO_X, LOGO_Y), Color.White);
            drawSprite(sb, _teams[1].Logo, new Vector2(HOME_LOGO_X, LOGO_Y), Color.White);
            drawText(sb, ScreenManager.FontSmall, _teams[0].City, new Vector2(VISITING_LOGO_X, CITY_Y), Color.White, true);
            drawText(sb, ScreenManager.FontSmall, _teams[0].Name, new Vector2(VISITING_LOGO_X, NICKNAME_Y), Color.White, true);
            drawText(sb, ScreenManager.FontSmall, _teams[1].City, new Vector2(HOME_LOGO_X, CITY_Y), Color.White, true);
            drawText(sb, ScreenManager.FontSmall, _teams[1].Name, new Vector2(HOME_LOGO_X, NICKNAME_Y), Color.White, true);
            drawText(sb, ScreenManager.FontSmall, "Vs.", new Vector2(VS_X, NICKNAME_Y), Color.White, true);
            sb.End();
        }


        #endregion
    }
}
