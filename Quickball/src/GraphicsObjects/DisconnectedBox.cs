/*
 * Shows a popup when a game controller is disconnected, built on TimedMessage, which supplies the
 * fade values _currentAlpha and _maxAlpha and the _mtxSpriteScale matrix. The constructor builds
 * the frame and precomputes _iconOffset, the space reserved in the bottom-right corner for the
 * "Resume" label and its A button. Draw renders the frame on every call, but renders the text and
 * button icons only once the fade has fully reached _maxAlpha. The bottom-left prompt depends on
 * how many human players are in the game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PlatformUtil.PopupMessage;

namespace Quickball.GraphicsObjects
{
	public class DisconnectedBox : TimedMessage
	{
        protected static readonly Vector2 SHADOW_OFFSET = new Vector2(2, 2);

        protected const string RESUME = "Resume";
        protected const string OPTIONS = "Options";
        protected const string REMOVE = "Remove player from game";
		protected const int TEXT_X = 20;
		protected const int TEXT_Y = 12;
		protected const int TEXT2_Y = 104;
		protected const int ICON_OFFSET = 22;

		protected Rectangle _rect;
		protected Point _center;
		protected QuickballGame _quickballGame;
		protected string _strIndexName;
		protected int _augment;
		protected Vector2 _iconOffset;
		protected DialogBox _frame;

        public DisconnectedBox(QuickballGame game, SpriteBatch spriteBatch, PopupMessageManager manager, Rectangle rect, int index)
			: base(game, spriteBatch, manager)
		{
			_rect = rect;
			_quickballGame = game;
			_strIndexName = index.ToString();
			// _strIndexName is the controller index exactly as the caller passes it, shown in both
			// lines of the message.
			_frame = new DialogBox(spriteBatch, _rect, 0.85f, false);

			SpriteFont currentFont = _quickballGame.MenuFontSmall;
			// _iconOffset is the size of "Resume" in the small font plus the A button's size plus
			// ICON_OFFSET, on each axis. It sets the x position of the Resume text and the y
			// position of the bottom row.
			_iconOffset = currentFont.MeasureString(RESUME);
			_iconOffset.X += (_quickballGame.AppSprites.ButtonA.Width + ICON_OFFSET);
			_iconOffset.Y += (_quickballGame.AppSprites.ButtonA.Height + ICON_OFFSET);
		}

		public override void Draw(GameTime gameTime)
		{
			// base.Draw runs first so the TimedMessage fade values are updated before this frame's
			// alpha is read.
			base.Draw(gameTime);

			Color white = new Color(1.0f, 1.0f, 1.0f, _currentAlpha);
			Color black = new Color(0.0f, 0.0f, 0.0f, _currentAlpha);
			_spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null,
							   _mtxSpriteScale);

			_frame.draw();

			// Calculate height fraction
			float heightFraction = _currentAlpha / _maxAlpha;

			// Text appears only when _currentAlpha equals _maxAlpha exactly. While fading in or
			// out, only the frame is drawn.
			if(heightFraction == 1.0f)
			{
				string header = "Controller " + _strIndexName + " is disconnected";
				string connect = "Press A on controller " + _strIndexName + " to resume game.";

				Vector2 origin = new Vector2(_rect.X + TEXT_X, _rect.Y + TEXT_Y);

				// Each string is drawn twice: in black, shifted by SHADOW_OFFSET, then in white on
				// top, which gives it a drop shadow.
				_spriteBatch.DrawString(_quickballGame.MenuFont, header, origin + SHADOW_OFFSET, Color.Black);
				_spriteBatch.DrawString(_quickballGame.MenuFont, header, origin, Color.White);

				origin.Y = _rect.Y + TEXT2_Y;
				_spriteBatch.DrawString(_quickballGame.MenuFontSmall, connect, origin + SHADOW_OFFSET, Color.Black);
				_spriteBatch.DrawString(_quickballGame.MenuFontSmall, connect, origin, Color.White);

				// With more than one human player, the prompt offers removing that player (X
				// button). Otherwise it offers Options (B button). In both cases the button icon
				// is drawn directly after the measured text.
				if (_quickballGame.GameInstance.getNumHumanPlayers() > 1)
				{
					origin = new Vector2(_rect.X + TEXT_X, _rect.Y + _rect.Height - _iconOffset.Y + 60);
					_spriteBatch.DrawString(_quickballGame.MenuFontSmall, REMOVE, origin + SHADOW_OFFSET, Color.Black);
					_spriteBatch.DrawString(_quickballGame.MenuFontSmall, REMOVE, origin, Color.White);
					origin.X += _quickballGame.MenuFontSmall.MeasureString(REMOVE).X;
					_spriteBatch.Draw(_quickballGame.AppSprites.ButtonX, origin, Color.White);
				}
				else
				{
					origin = new Vector2(_rect.X + TEXT_X, _rect.Y + _rect.Height - _iconOffset.Y + 60);
					_spriteBatch.DrawString(_quickballGame.MenuFontSmall, OPTIONS, origin + SHADOW_OFFSET, Color.Black);
					_spriteBatch.DrawString(_quickballGame.MenuFontSmall, OPTIONS, origin, Color.White);
					origin.X += _quickballGame.MenuFontSmall.MeasureString(OPTIONS).X;
					_spriteBatch.Draw(_quickballGame.AppSprites.ButtonB, origin, Color.White);
				}

				// The Resume text starts _iconOffset.X plus 4 from the right edge. Because
				// _iconOffset.X includes the text width, the button width and ICON_OFFSET, the
				// text ends 4 pixels before where the A button begins.
				origin = new Vector2(_rect.X + _rect.Width - _iconOffset.X - 4, _rect.Y + _rect.Height - _iconOffset.Y + 60);
				_spriteBatch.DrawString(_quickballGame.MenuFontSmall, RESUME, origin + SHADOW_OFFSET, Color.Black);
				_spriteBatch.DrawString(_quickballGame.MenuFontSmall, RESUME, origin, Color.White);

				// Draw button after text, must be calculated separately because the icon will
				// always be anchored along the right side
				origin.X = _rect.X + _rect.Width - _quickballGame.AppSprites.ButtonA.Width - ICON_OFFSET;
				_spriteBatch.Draw(_quickballGame.AppSprites.ButtonA, origin, Color.White);
			}

			// Begin and End bracket every draw call in this method, so the popup manages its own
			// batch.
			_spriteBatch.End();
		}
	}
}
