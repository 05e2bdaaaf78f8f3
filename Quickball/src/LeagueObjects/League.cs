/*
 * Builds the league from three semicolon-separated data files read through TitleContainer: teams
 * first, then players, then the schedule. The constructor keeps that order because each player
 * line is placed into a team that must already be loaded. Each loader strips or splits a line,
 * converts the file's 1-based ids to 0-based indexes and fills Team, PlayerInfo or Schedule
 * objects. Once a SeasonResults object is assigned, updateTeamSeasonStats rebuilds every team's
 * record from the schedule and the results. clearPlayerSeasonStats resets the player statistics of
 * the regular teams.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Quickball.GameObjects;
using Quickball.FieldObjects.PlayerObjects;

namespace Quickball.LeagueObjects
{
    public class League
    {
        public const int NUM_DIVISIONS = 5;
        public const int NUM_DIVISIONS_PER_CONFERENCE = 2;
        public const int NUM_TEAMS_PER_DIVISION = 6;
        public const int NUM_REGULAR_TEAMS = 24;
        public const int NUM_WEEKS = 20;
        public const int NUM_WILDCARD_TEAMS = 3;

        public const string CONFERENCE_1_NAME = "Alpha Conference";
        public const string CONFERENCE_2_NAME = "Beta Conference";

        /// <summary>
        /// Indexed by zero-based team id; sized 30 in the constructor.
        /// </summary>
        Team[] _teams;
        Schedule _schedule;
        SeasonResults _results;

        /// <summary>
        /// Zero-based column positions in a line of the team file after splitting on semicolons.
        /// </summary>
        private const int COL_TEAM_ID = 0;
        private const int COL_TEAM_CITY = 1;
        private const int COL_TEAM_NAME = 2;
        private const int COL_TEAM_DIVISION = 3;
        private const int COL_TEAM_CONFERENCE = 4;
        private const int COL_TEAM_PRI_COLOR_R = 5;
        private const int COL_TEAM_PRI_COLOR_G = 6;
        private const int COL_TEAM_PRI_COLOR_B = 7;
        private const int COL_TEAM_SEC_COLOR_R = 8;
        private const int COL_TEAM_SEC_COLOR_G = 9;
        private const int COL_TEAM_SEC_COLOR_B = 10;
        private const int COL_TEAM_ABBREV = 11;
        private const int COL_TEAM_HOME_COLOR_TYPE = 12;
        private const int COL_TEAM_HOME_TRIM_COLOR_TYPE = 13;
        private const int COL_TEAM_AWAY_COLOR_TYPE = 14;
        private const int COL_TEAM_AWAY_TRIM_COLOR_TYPE = 15;
        private const int COL_TEAM_LETTERING_FONT = 16;
        private const int COL_TEAM_TRIM_SHADOW_FLAG = 17;
        private const int COL_TEAM_SYNOPSIS = 18;

        /// <summary>
        /// Column positions in a line of the player file. The sub-position and facial hair columns
        /// are read on every line, so every line must have them.
        /// </summary>
        private const int COL_PLAYER_ID = 0;
        private const int COL_PLAYER_NAME = 1;
        private const int COL_PLAYER_NUMBER = 2;
        private const int COL_PLAYER_TEAM = 3;
        private const int COL_PLAYER_HEIGHT = 4;
        private const int COL_PLAYER_WEIGHT = 5;
        private const int COL_PLAYER_HAIR_COLOR = 6;
        private const int COL_PLAYER_SKIN_COLOR = 7;

        private const int COL_PLAYER_SPEED = 8;
        private const int COL_PLAYER_QUICKNESS = 9;
        private const int COL_PLAYER_PASS_ACC = 10;
        private const int COL_PLAYER_SHOT_ACC = 11;
        private const int COL_PLAYER_SHOT_POWER = 12;
        private const int COL_PLAYER_HANDS = 13;
        private const int COL_PLAYER_JUMP = 14;
        private const int COL_PLAYER_POWER = 15;
        private const int COL_PLAYER_TOUGHNESS = 16;
        private const int COL_PLAYER_STAMINA = 17;
        private const int COL_PLAYER_POSITION = 18;
        private const int COL_PLAYER_PREV_TEAM = 19;
        private const int COL_PLAYER_CAPTAIN_FLAG = 20;
        private const int COL_PLAYER_LEFT_HANDED_FLAG = 21;

        private const int COL_PLAYER_SUB_POSITION_ID = 22;

        private const int COL_BEARD = 23;
        private const int COL_MOUSTACHE = 24;
        private const int COL_GOATEE = 25;


        /// <summary>
        /// Column positions in a schedule line. The week and game columns are parsed, but where a
        /// game lands in the schedule follows line order.
        /// </summary>
        private const int COL_SCHED_WEEK = 0;
        private const int COL_SCHED_VISITOR = 1;
        private const int COL_SCHED_HOME = 2;
        private const int COL_SCHED_GAME = 3;

        /// <summary>
        /// Hair and skin codes as stored in the player file, used only by getUniformStyle.
        /// </summary>
        private const int HAIR_BROWN = 1;
        private const int HAIR_BLOND = 2;
        private const int HAIR_BLACK = 3;
        private const int HAIR_BALD = 4;
        private const int HAIR_REDHEAD = 5;
        private const int SKIN_WHITE = 1;
        private const int SKIN_BROWN = 2;
        private const int SKIN_BLACK = 3;

        QuickballGame _game;
        public League(QuickballGame game)
        {
            _game = game;
            // Room for 30 teams; slots with no line in the team file stay null.
            _teams = new Team[30];
            string strPath = "Data/team.txt";
            // Teams must load before players, since loadPlayers looks up each player's team in
            // _teams.
            loadTeams(strPath);
            strPath = "Data/player.txt";
            loadPlayers(strPath);

            strPath = "Data/schedule.txt";
            loadSchedule(strPath);
        }

        public Team[] Teams
        {
            get { return _teams; }
        }

        public Schedule Schedule
        {
            get { return _schedule; }
        }

        public SeasonResults SeasonResults
        {
            get { return _results; }
            set { _results = value; }
        }

        /// <summary>
        /// Reads one team per line until the end of the stream. A line with too few columns or a
        /// non-numeric field throws and stops construction.
        /// </summary>
        private void loadTeams(string strPath)
        {
            string sLine;
            int id;

            System.IO.Stream stream = Microsoft.Xna.Framework.TitleContainer.OpenStream(strPath);
            StreamReader reader = new StreamReader(stream);

            while ((sLine = reader.ReadLine()) != null)
            {
                // All double quotes are stripped before splitting, so none survive into any field.
                sLine = sLine.Replace("\"", System.String.Empty);
                string[] cols = sLine.Split(';');
                // File ids start at 1, so id 1 fills slot 0; a repeated id replaces the earlier
                // team.
                id = Int32.Parse(cols[COL_TEAM_ID]) - 1;
                _teams[id] = new Team(_game.Content);
                _teams[id].City = cols[COL_TEAM_CITY];
                _teams[id].Name = cols[COL_TEAM_NAME];
                _teams[id].Abbreviation = cols[COL_TEAM_ABBREV];
                // Because quotes were stripped above, '@' is turned back into a quote character in
                // the synopsis text.
                _teams[id].Synopsis = cols[COL_TEAM_SYNOPSIS].Replace('@', '"');
                // Conference and division are 1-based in the file and shifted to 0-based enum
                // values; the colour types below are cast without a shift.
                _teams[id].Conference = (Conference)(Int32.Parse(cols[COL_TEAM_CONFERENCE]) - 1);
                _teams[id].Division = (Division)(Int32.Parse(cols[COL_TEAM_DIVISION]) - 1);
                _teams[id].NumberFontName = cols[COL_TEAM_LETTERING_FONT];

               _teams[id].HomeNumberColor = (ColorType)Int32.Parse(cols[COL_TEAM_HOME_COLOR_TYPE]);
                _teams[id].HomeNumberTrimColor = (ColorType)Int32.Parse(cols[COL_TEAM_HOME_TRIM_COLOR_TYPE]);

                _teams[id].AwayNumberColor = (ColorType)Int32.Parse(cols[COL_TEAM_AWAY_COLOR_TYPE]);
                _teams[id].AwayNumberTrimColor = (ColorType)Int32.Parse(cols[COL_TEAM_AWAY_TRIM_COLOR_TYPE]);

                // Only the value 1 sets the flag; any other number clears it.
                _teams[id].TrimShadow = (Int32.Parse(cols[COL_TEAM_TRIM_SHADOW_FLAG]) == 1);

                // Colour channels are stored as 0-255 and divided by 255, so 255 becomes 1.0 and
                // 51 becomes 0.2.
                float red = Int32.Parse(cols[COL_TEAM_PRI_COLOR_R]) / 255f;
                float green = Int32.Parse(cols[COL_TEAM_PRI_COLOR_G]) / 255f;
                float blue = Int32.Parse(cols[COL_TEAM_PRI_COLOR_B]) / 255f;
                _teams[id].PrimaryColor = new Color(red, green, blue);
                red = Int32.Parse(cols[COL_TEAM_SEC_COLOR_R]) / 255f;
                green = Int32.Parse(cols[COL_TEAM_SEC_COLOR_G]) / 255f;
                blue = Int32.Parse(cols[COL_TEAM_SEC_COLOR_B]) / 255f;
                _teams[id].SecondaryColor = new Color(red, green, blue);

                // The logo and captain are loaded after every field above has been set.
                _teams[id].loadLogo();
                _teams[id].loadCaptain();
            }

        }
        /// <summary>
        /// Picks a uniform style from the skin and hair codes. Brown skin ignores hair. White skin
        /// maps each hair code and falls back to bald for any other code. Every other skin value
        /// splits only on bald or not bald. For example, skin 3 with blond hair gives
        /// BLACKSKIN_HAIR, and skin 1 with hair 4 gives WHITESKIN_BALD.
        /// </summary>
        public static UniformStyle getUniformStyle(int skinColor, int hairColor)
        {
            if (skinColor == SKIN_BROWN)
            {
                return UniformStyle.BROWNSKIN;
            }
            if (skinColor == SKIN_WHITE)
            {
                if (hairColor == HAIR_BLACK)
                    return UniformStyle.WHITESKIN_DARKHAIR;
                if (hairColor == HAIR_BROWN)
                    return UniformStyle.WHITESKIN_BROWNHAIR;
                if (hairColor == HAIR_BLOND)
                    return UniformStyle.WHITESKIN_LIGHTHAIR;
                if (hairColor == HAIR_REDHEAD)
                    return UniformStyle.WHITESKIN_REDHEAD;

                return UniformStyle.WHITESKIN_BALD;
            }
            if (hairColor == HAIR_BALD)
                return UniformStyle.BLACKSKIN_BALD;

            return UniformStyle.BLACKSKIN_HAIR;
        }
        /// <summary>
        /// Reads one player per line and stores it in its team's Players array, at the zero-based
        /// position from the position column. A second player with the same team and position
        /// replaces the first.
        /// </summary>
        private void loadPlayers(string strPath)
        {
            string sLine;
            string FirstName, LastName;
            int id, teamId, idInTeam, number;

            PlayerAttributes attributes;
            System.IO.Stream stream = Microsoft.Xna.Framework.TitleContainer.OpenStream(strPath);
            StreamReader reader = new StreamReader(stream);

            while ((sLine = reader.ReadLine()) != null)
            {
                sLine = sLine.Replace("\"", System.String.Empty);
                string[] cols = sLine.Split(';');
                // Team ids are 1-based. A team id whose slot was not loaded leaves team null, and
                // the assignment at the end of the loop then throws.
                teamId = Int32.Parse(cols[COL_PLAYER_TEAM]) - 1;
                idInTeam = Int32.Parse(cols[COL_PLAYER_POSITION]) - 1;
                
                Team team = _teams[teamId];
                
                attributes = new PlayerAttributes(null);
                attributes.Height = Int32.Parse(cols[COL_PLAYER_HEIGHT]);
                attributes.Weight = Int32.Parse(cols[COL_PLAYER_WEIGHT]);
                // Position 1 in the file (index 0) uses its own set of factors, read from the
                // columns as listed here, plus a fixed shot power of 4, power of 3 and toughness
                // of 5. Every other position reads each factor from its own column.
                if (idInTeam == 0)
                {
                    attributes.setSpeedFactor(Int32.Parse(cols[COL_PLAYER_QUICKNESS]));
                    attributes.setQuicknessFactor(Int32.Parse(cols[COL_PLAYER_QUICKNESS]));
                    attributes.setPassAccuracyFactor(Int32.Parse(cols[COL_PLAYER_STAMINA]));
                    attributes.setJumpFactor(Int32.Parse(cols[COL_PLAYER_POWER]));
                    attributes.setHandsFactor(Int32.Parse(cols[COL_PLAYER_JUMP]));
                    attributes.setSaveHighFactor(Int32.Parse(cols[COL_PLAYER_PASS_ACC]));
                    attributes.setSaveLowFactor(Int32.Parse(cols[COL_PLAYER_SHOT_POWER]));
                    attributes.setReactionTimeFactor(Int32.Parse(cols[COL_PLAYER_SPEED]));
                    attributes.Orthodox = Int32.Parse(cols[COL_PLAYER_PASS_ACC]) == 1;
                    attributes.setShotPowerFactor(4);
                    attributes.setPowerFactor(3f);
                    attributes.setToughnessFactor(5);
                }
                else
                {
                    attributes.setSpeedFactor(Int32.Parse(cols[COL_PLAYER_SPEED]));
                    attributes.setQuicknessFactor(Int32.Parse(cols[COL_PLAYER_QUICKNESS]));
                    attributes.setPassAccuracyFactor(Int32.Parse(cols[COL_PLAYER_PASS_ACC]));
                    attributes.setShotAccuracyFactor(Int32.Parse(cols[COL_PLAYER_SHOT_ACC]));
                    attributes.setShotPowerFactor(Int32.Parse(cols[COL_PLAYER_SHOT_POWER]));
                    attributes.setHandsFactor(Int32.Parse(cols[COL_PLAYER_HANDS]));
                    attributes.setJumpFactor(Int32.Parse(cols[COL_PLAYER_JUMP]));
                    attributes.setPowerFactor(Int32.Parse(cols[COL_PLAYER_POWER]));
                    attributes.setToughnessFactor(Int32.Parse(cols[COL_PLAYER_TOUGHNESS]));
                    attributes.setStaminaFactor(Int32.Parse(cols[COL_PLAYER_STAMINA]));
                }

                FirstName = string.Empty;
                LastName = string.Empty;
                number = Int32.Parse(cols[COL_PLAYER_NUMBER]);

                // Splits the full name on single spaces. One part is a last name only, and two
                // give first and last. Three or four parts keep the first as the first name and
                // join the rest into the last name. Five or more parts leave both names empty.
                string[] nameParts = cols[COL_PLAYER_NAME].Split(' ');
                if (nameParts.Length == 2)
                {
                    FirstName = nameParts[0];
                    LastName = nameParts[1];
                }
                else if (nameParts.Length == 1)
                {
                    LastName = nameParts[0];
                }
                else if (nameParts.Length == 3)
                {
                    FirstName = nameParts[0];
                    LastName = nameParts[1] + " " + nameParts[2];
                }
                else if (nameParts.Length == 4)
                {
                    FirstName = nameParts[0];
                    LastName = nameParts[1] + " " + nameParts[2] + " " + nameParts[3];
                }


                int skinColor = Int32.Parse(cols[COL_PLAYER_SKIN_COLOR]);
                int hairColor = Int32.Parse(cols[COL_PLAYER_HAIR_COLOR]);
                bool bIsCaptain = (Int32.Parse(cols[COL_PLAYER_CAPTAIN_FLAG]) == 1);
                // The same zero-based position value as idInTeam, passed as the last PlayerInfo
                // argument.
                int leftHandIndex = (Int32.Parse(cols[COL_PLAYER_POSITION]) -1);

                UniformStyle style = getUniformStyle(skinColor, hairColor);
                PlayerInfo playerInfo = new PlayerInfo(new PlayerStatistics(), attributes, FirstName, LastName, number, style, bIsCaptain, leftHandIndex);
                // Facial hair flags follow the same rule as the other flags: 1 means yes, anything
                // else means no.
                playerInfo.Beard = (Int32.Parse(cols[COL_BEARD]) == 1);
                playerInfo.Moustache = (Int32.Parse(cols[COL_MOUSTACHE]) == 1);
                playerInfo.Goatee = (Int32.Parse(cols[COL_GOATEE]) == 1);

                string subposstr = cols[COL_PLAYER_SUB_POSITION_ID];
                // An empty sub-position column is stored as -1.
                if (!string.IsNullOrEmpty(subposstr))
                {
                    playerInfo.SubPosition = Int32.Parse(subposstr);
                }
                else
                {
                    playerInfo.SubPosition = -1;
                }

                team.Players[idInTeam]= playerInfo;
            }
        }


        /// <summary>
        /// Unlike the other loaders, this one does not strip quotes, so schedule fields must be
        /// bare numbers.
        /// </summary>
        private void loadSchedule( string strPath)
        {
            _schedule = new Schedule();

            string sLine;
            int week, gameNumber;
            TeamNames visitor, home;

            System.IO.Stream stream = Microsoft.Xna.Framework.TitleContainer.OpenStream(strPath);
            StreamReader reader = new StreamReader(stream);

            while ((sLine = reader.ReadLine()) != null)
            {
                string[] cols = sLine.Split(';');
                // Week and game number are 1-based in the file. addGame stores them on the
                // LeagueGame but places the game by its own running counter.
                week = Int32.Parse(cols[COL_SCHED_WEEK]) - 1;
                gameNumber = Int32.Parse(cols[COL_SCHED_GAME]) - 1;
                visitor = (TeamNames)(Int32.Parse(cols[COL_SCHED_VISITOR]) - 1);
                home = (TeamNames)(Int32.Parse(cols[COL_SCHED_HOME]) - 1);

                // Lines must be grouped by week, exactly 12 per week, because Schedule fills each
                // week's 12 slots in call order before moving on.
                _schedule.addGame(week, visitor, home, gameNumber);
            }
        }

        /// <summary>
        /// Rebuilds every team's season record from scratch; _results must be assigned first, or
        /// getGame is called on null.
        /// </summary>
        public void updateTeamSeasonStats()
        {
            // Resets all 30 slots, so every slot must hold a team.
            for (int i = 0; i < 30; i++)
            {
                _teams[i].SeasonStats = new TeamSeasonStats();
            }

            for (int week = 0; week < 20; week++)
            {
                // Walks all 20 weeks by 12 games; a null result means the game has not been
                // played, and it is skipped.
                for (int game = 0; game < 12; game ++)
                {
                    LeagueGame gameschedule = _schedule.Games[week, game];
                    int homeid = (int)gameschedule.HomeTeam;
                    int visitingid = (int)gameschedule.VisitingTeam;

                    GameResult result = _results.getGame(week, game);
                    if (result != null)
                    {
                        int homescore = result.HomeScore;
                        int visitingscore = result.VisitingScore;
                        bool ot = result.OT;

                        // Each played game is recorded twice, once from each side's view. Home 5
                        // and visitors 3 in overtime adds (5, 3, OT) to the home team and (3, 5,
                        // OT) to the visitors.
                        _teams[homeid].SeasonStats.addResult(homescore, visitingscore, ot);
                        _teams[visitingid].SeasonStats.addResult(visitingscore, homescore, ot);
                    }
                }
            }

        }


        /// <summary>
        /// Gives each of the 10 players on the first 24 teams a fresh statistics object; teams
        /// beyond NUM_REGULAR_TEAMS are left untouched.
        /// </summary>
        public void clearPlayerSeasonStats()
        {
            for (int i = 0; i < NUM_REGULAR_TEAMS; i++)
            {
                for (int p = 0; p < 10; p++)
                {
                    _teams[i].Players[p].SeasonStats = new PlayerStatistics();
                }
            
            }
        }
    }
}
