/*
 * Shows a sliding bar that introduces one player, with a team-colour box holding the team
 * abbreviation and a line giving position, number and full name. The text is fixed in the
 * constructor. Draw lays it out relative to the bar's current position from MessageBar and cancels
 * the bar once the game leaves its intro state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PlatformUtil.PopupMessage;
using KiloWatt.Base.Graphics;
using KiloWatt.Base.Animation;
using PlatformUtil;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.GraphicsObjects;
using Quickball.FieldObjects;
using Quickball.GameObjects;

namespace Quickball.GraphicsObjects
{
	public class PlayerIntroMessage : MessageBar
	{
		private const int TEAM_BOX_HEIGHT = 88;
		private const int TEAM_BOX_WIDTH = 160;
		private const int NAME_X_OFFSET = 200;
		private const int X_OFFSET = 120;
		private const int Y_OFFSET = 24;

		PlayerInfo _info;
		int _team;
		string _name;

		public PlayerIntroMessage(QuickballGame game, SpriteBatch spriteBatch, PopupMessageManager manager, int team, PlayerInfo info) : 
			base(game, spriteBatch, manager, MessageBarType.LEFT, 825, 1550)
		{
			_team = team;
			_info = info;
			// Reads as the position string, then ": #", the number, a space and the full name, so
			// number 9 gives the position followed by ": #9 " and the name.
			_name = Player.getFullPositionString(info.BasePosition) + @": #" + info.Number + @" " + info.getFullName();
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			// Cancelling does not end this call; the rest of Draw still renders the bar for the
			// current frame.
			if (_gi.State != GameState.INTRO)
				cancelMessage();

			Color primary = _gi.Teams[_team].PrimaryColor;
			Color secondary = _gi.Teams[_team].SecondaryColor;
			string team = _gi.Teams[_team].Abbreviation;

			// Same layout as InGameStatsMessage, but 10 px further left and with a single name
			// line in the larger MenuFont.
			Vector2 teamBoxPos = new Vector2(_currentX + X_OFFSET, _currentY + Y_OFFSET);
			Vector2 textPos = teamBoxPos;
			textPos.Y += 6;
			Rectangle boxRect = new Rectangle((int)textPos.X, (int)textPos.Y, TEAM_BOX_WIDTH, TEAM_BOX_HEIGHT);

			 _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);
			 _spriteBatch.Draw(_quickballGame.AppSprites.Square, boxRect, primary);
			textPos.X += 6;
			textPos.Y -= 4;
			// Black copy at TEXT_SHADOW_OFFSET first, then the coloured copy, for a drop shadow.
			_quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFont, team, textPos + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
			_quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFont, team, textPos, secondary);

			teamBoxPos.X += NAME_X_OFFSET;

			_quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFont, _name, teamBoxPos + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
			_quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFont, _name, teamBoxPos, Color.White); 
			
			_spriteBatch.End();
		}
	}
}
