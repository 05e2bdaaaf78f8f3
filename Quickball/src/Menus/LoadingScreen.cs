/*
 * Draws the loading screen for a match into the spriteBatch passed in. It shows a frame, each
 * team's logo and full name, a "vs." label, a loading label, a heading built from the game type,
 * and a random tip centred near the bottom. LoadingScreen keeps its state in statics: the frame is
 * built on the first call and reused after that, and _leagueGame is recomputed on every call from
 * the game-type string. The method calls neither Begin nor End on the batch itself.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PlatformUtil.Menu.Screens;
using Quickball.GameObjects;
using Quickball.GraphicsObjects;
using Quickball.LeagueObjects;

namespace Quickball.Menus
{
	public static class LoadingScreen
	{
        private const float TIP_Y = 870.0f;
        /// <summary>
        /// Only the first 13 TIPS entries can appear outside league games. The entries after index
        /// 12 are the ones that refer to league play.
        /// </summary>
        private const int NON_LEAGUE_TIPS = 13;
        private const float TEAM_TEXT_X_OFFSET = 12.0f;
        private const float TEAM_TEXT_Y_OFFSET = 12.0f;
        private const int SCREEN_SIDE_BUFFER = 80;
        private static readonly Vector2 VISTING_TEAM_POINT = new Vector2(400, 300);
        private static readonly Vector2 HOME_TEAM_POINT = new Vector2(400, 600);
        private static readonly Vector2 VS_POINT = new Vector2(600, 450);
        private static readonly Vector2 LOADING_POINT = new Vector2(400, 740);
        private static readonly Vector2 HEADING_POINT = new Vector2(300, 120);
        private static readonly string VS_TEXT = "vs.";
        private static readonly string LOADING_TEXT = "Loading...";
        /// <summary>
        /// The order of this array matters: non-league tips must stay in front of index
        /// NON_LEAGUE_TIPS, and league-only tips must come after it.
        /// </summary>
        private static readonly string[] TIPS = new[] {"Game not going well?  You can change the difficulty in the in-game options menu.",
                                                       "If you're not winning many games, try the tutorials in the Help & Options menu.",
                                                       "Don't shoot right at the goalie.  Aim your shots with LS when shooting.",
                                                       "Touchdowns are worth 5 points.  Try a TD pass once in a while.",
                                                       "The best time to try a TD pass is when your teammates are already ahead of you.",
                                                       "Most TD passes need about 75% power to be accurate.",
                                                       "You can view a team's roster and attributes by pressing Y on the team select screen.",
                                                       "Don't be afraid to knock your opponent down after the whistle!",
                                                       "Overtime is sudden-death.",
                                                       "You can disable in-game stats displays in the main options menu.",
                                                       "Use RS to change your team's strategy.",
                                                       "Use B to swat the ball away from an opponent who's too big to hit.",
                                                       "The best way to defend a TD pass is to not let it be thrown.  Knock down the passer!",
                                                       "Winning in regulation is worth more league points than winning in overtime.",
                                                       "Five teams make the playoffs from each conference.",
                                                       "The first tiebreaker in league play is total league points head-to-head.",
                                                       "You can view all league game results by pressing X on the League Home screen.",
                                                       "You can view the current playoff race by pressing X on the League Home screen.",
                                                       "You can view the league schedule by pressing X on the League Home screen.",
                                                       "A Quickball season consists of 20 games.",
                                                       "The playoffs are single-elimination."};
        private static readonly Random RANDOM = new Random();

        /// <summary>
        /// The frame is built once and cached across calls, so it keeps the spriteBatch from the
        /// first call that created it.
        /// </summary>
        private static DialogBox _frame = null;
        private static bool _leagueGame;
	    static public void Draw(SpriteBatch spriteBatch, TeamNames visitingTeamName, TeamNames homeTeamName, string strGameType)
	    {
			// Any game type other than "Exhibition" or "Tutorial" counts as a league game and
			// unlocks the full tip list.
			_leagueGame = !strGameType.Equals("Exhibition") && !strGameType.Equals("Tutorial");

			// Create frame if it has not already been created
            if(_frame == null)
            {
                // The frame fills the default screen size minus an 80-pixel border on every side.
                _frame = new DialogBox(spriteBatch, new Rectangle(SCREEN_SIDE_BUFFER, SCREEN_SIDE_BUFFER,
				                                                  (int)QuickballGame.DEFAULT_SCREEN_SIZE.X - (SCREEN_SIDE_BUFFER * 2),
                                                                  (int)QuickballGame.DEFAULT_SCREEN_SIZE.Y - (SCREEN_SIDE_BUFFER * 2)), 0.7f, false);
            }

			// Draw DialogBoxes, header, logo of visiting team, logo of home team, vs. text, loading text
            var quickballGame = QuickballGame.getInstance();
			// The TeamNames enum values are cast to int and used directly as indexes into
			// League.Teams.
			Team visitingTeam = quickballGame.League.Teams[(int)visitingTeamName];
			Team homeTeam = quickballGame.League.Teams[(int)homeTeamName];

            Vector2 origin = VISTING_TEAM_POINT;
            _frame.draw();
			spriteBatch.Draw(visitingTeam.Logo, origin, Color.White);

			// Each team's name starts 12 pixels to the right of its logo and 12 pixels below the
			// logo's top.
			origin += new Vector2(TEAM_TEXT_X_OFFSET + visitingTeam.Logo.Width, TEAM_TEXT_Y_OFFSET);
			string teamName = visitingTeam.getFullTeamName();
			// Each label is drawn in black, shifted by MenuScreen.SHADOW_OFFSET, and then in its
			// main color on top, which gives it a drop shadow.
			spriteBatch.DrawString(quickballGame.MenuFont, teamName, origin + MenuScreen.SHADOW_OFFSET, Color.Black);
			spriteBatch.DrawString(quickballGame.MenuFont, teamName, origin, Color.White);

		    origin = HOME_TEAM_POINT;

			spriteBatch.Draw(homeTeam.Logo, origin, Color.White);

			origin += new Vector2(TEAM_TEXT_X_OFFSET + homeTeam.Logo.Width, TEAM_TEXT_Y_OFFSET);
			teamName = homeTeam.getFullTeamName();
			spriteBatch.DrawString(quickballGame.MenuFont, teamName, origin + MenuScreen.SHADOW_OFFSET, Color.Black);
			spriteBatch.DrawString(quickballGame.MenuFont, teamName, origin, Color.White);

		    spriteBatch.DrawString(quickballGame.MenuFont, VS_TEXT, VS_POINT + MenuScreen.SHADOW_OFFSET, Color.Black);
		    spriteBatch.DrawString(quickballGame.MenuFont, VS_TEXT, VS_POINT, Color.White);

		    spriteBatch.DrawString(quickballGame.MenuFontSmall, LOADING_TEXT, LOADING_POINT + MenuScreen.SHADOW_OFFSET, Color.Black);
		    spriteBatch.DrawString(quickballGame.MenuFontSmall, LOADING_TEXT, LOADING_POINT, Color.White);

			// A new tip is drawn at random on every call. Random.Next(n) returns 0 to n - 1, so a
			// league game picks from all 21 tips and any other game from the first 13.
			string tip = "Tip: " + TIPS[RANDOM.Next(_leagueGame ? TIPS.Length : NON_LEAGUE_TIPS)];
			float strSize = quickballGame.MenuFontSmall.MeasureString(tip).X;
			float centerDisplay = QuickballGame.DEFAULT_SCREEN_SIZE.X / 2.0f;
			// Centres the tip horizontally. For example, an 800-pixel tip on a 1920-pixel default
			// width starts at 960 - 400 = 560.
			float origin_X = centerDisplay - strSize / 2.0f;
			spriteBatch.DrawString(quickballGame.MenuFontSmall, tip, new Vector2(origin_X, TIP_Y) + MenuScreen.SHADOW_OFFSET, Color.Black);
			spriteBatch.DrawString(quickballGame.MenuFontSmall, tip, new Vector2(origin_X, TIP_Y), Color.Tan);

			// Draw heading text at top
			teamName = "NAQL " + strGameType + " Game";
			spriteBatch.DrawString(quickballGame.MenuFont, teamName, HEADING_POINT + MenuScreen.SHADOW_OFFSET, Color.Black);
			spriteBatch.DrawString(quickballGame.MenuFont, teamName, HEADING_POINT, Color.White);
	    }
	}
}
