/*
 * Shows one conference's playoff standings as a coloured table, with a key next to it explaining
 * the colours. The table is built lazily on the first Draw, from the conference's sorted team
 * order. Each row gets a colour from its rank: division leader, wildcard or outside the playoffs.
 * Pressing B plays a sound and closes the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil;
using PlatformUtil.Menu.Screens;
using Quickball.GameObjects;
using Quickball.GraphicsObjects;
using Quickball.LeagueObjects;

namespace Quickball.Menus
{
    public class PlayoffRaceMenu : MenuScreen
    {
        private const int TEAM_NAME_COL_WIDTH = 450;
        private const int TABLE_Y = 170;
        private const int KEY_ROWHEIGHT = 46;
        private const int KEY_X = 850;

        private static readonly Color ALPHA_HEADER_COLOR = new Color(128, 64, 64);
        private static readonly Color BETA_HEADER_COLOR = new Color(64, 64, 128);

        private static readonly Color DIV_LEADER_COLOR = new Color(64, 255, 96);
        private static readonly Color WILDCARD_COLOR = new Color(255, 255, 92);
        private static readonly Color OUTSIDER_COLOR = new Color(255, 104, 128);

        private LeagueInstance _li;
        private Conference _conf;
        private TableFrame _frame;

        private bool _alphaConf;

        /// <summary>
        /// The title names the Alpha conference for Conference.ONE and the Beta conference for any
        /// other value. _alphaConf keeps the same choice for the header colour and the sort.
        /// </summary>
        public PlayoffRaceMenu(LeagueInstance li, Conference conf) : base("PLAYOFF RACE: " + (conf == Conference.ONE ? "Alpha Conference" : "Beta Conference"))
        {
            _li = li;
            _conf = conf;

            _alphaConf = conf == Conference.ONE;

            _overlayData = new ButtonOverlayData();
            _overlayData.StrButtonB = "Back";
        }

        private void initTable()
        {
            _frame = new TableFrame(this.ScreenManager.SpriteBatch, new Point(130, TABLE_Y), 0.6f, ScreenManager.FontTiny, true, 2, 2);
            _frame.setColumnHeaders(new string[] { "Team", " GP", "Wins", " Pts" });
            _frame.setColumnWidth(0, TEAM_NAME_COL_WIDTH);
            _frame.setHeaderColor(_alphaConf ? ALPHA_HEADER_COLOR : BETA_HEADER_COLOR);

            // Rows are added in the order this returns, so a team's rank is its index i.
            TeamNames[] teamSort = TeamSorter.sortConference(_li, _alphaConf);

            for (int i = 0; i < teamSort.Length; i++)
            {
                Team t = _li.League.Teams[(int)teamSort[i]];
                string teamName = t.getFullTeamName();
                string strUser = _li.getUserForTeam(teamSort[i]);
                if (!string.IsNullOrEmpty(strUser))
                {
                    teamName = teamName + " (" + strUser + ")";
                }
                Color c;
                // The first two rows are leaders and the next three are wildcards, so indexes 2 to
                // 4 qualify. Example: i = 4 gives 4 - 2 = 2 < 3, which is wildcard; i = 5 gives 3,
                // which is outsider.
                if (i < 2)
                {
                    c = DIV_LEADER_COLOR;
                }
                else if (i - 2 < 3)
                {
                    c = WILDCARD_COLOR;
                }
                else
                {
                    c = OUTSIDER_COLOR;
                }
                // Games played is counted as wins + losses + ties. The points column comes from
                // getTotalPoints.
                _frame.addData(new object[] { teamName, t.SeasonStats.Wins + t.SeasonStats.Losses + t.SeasonStats.Ties, t.SeasonStats.Wins, t.SeasonStats.getTotalPoints() }, c);
            }
        }

        /// <summary>
        /// Returns true only when t1 has strictly more total points, so equal points give false.
        /// </summary>
        private bool compareTeams(TeamNames t1, TeamNames t2)
        {
            Team team1 = _li.League.Teams[(int)t1];
            Team team2 = _li.League.Teams[(int)t2];
            return team1.SeasonStats.getTotalPoints() > team2.SeasonStats.getTotalPoints();
        }

        public override void HandleInput(InputProcessor input)
        {
            // Only a fresh press of B acts, so holding the button does not repeat the cancel.
            if (input.isNewButtonDown(Buttons.B))
            {
                this.ScreenManager.playAmbientSound("TWO_TONES_5");
                this.OnCancel();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            // _frame is null until the first draw. Building it here creates it once, after
            // ScreenManager is available, and the overlay messages are set at the same moment.
            if (_frame == null)
            {
                // Initialize the table here so that it's after transitions
                initTable();
                this.ScreenManager.ButtonOverlay.setMessages("", "Back", "", "");
            }

            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);

            drawText(spriteBatch, this.ScreenManager.FontSmall, "Key:", new Vector2(KEY_X, TABLE_Y ), Color.White, true);
            drawText(spriteBatch, this.ScreenManager.FontSmall, "Division Leader", new Vector2(KEY_X, TABLE_Y + KEY_ROWHEIGHT), DIV_LEADER_COLOR, true);
            drawText(spriteBatch, this.ScreenManager.FontSmall, "Wildcard", new Vector2(KEY_X, TABLE_Y + 2*KEY_ROWHEIGHT), WILDCARD_COLOR, true);
            drawText(spriteBatch, this.ScreenManager.FontSmall, "Outside of playoffs", new Vector2(KEY_X, TABLE_Y + 3*KEY_ROWHEIGHT), OUTSIDER_COLOR, true);

            // The table slides horizontally by _transitionOffset * 256 px. TransitionAlpha is
            // divided by 255 to give the float alpha the frame takes.
            _frame.draw(new Point((int)(_transitionOffset*256), 0), this.TransitionAlpha / 255.0f);
            spriteBatch.End();
        }
    }
}
