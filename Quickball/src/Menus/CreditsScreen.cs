/*
 * Menu screen that draws a framed credits page: two parallel columns of roles and names, contact
 * lines, a logo, and a wrapped multi-line caption. The frame and caption are created on the first
 * Draw from the ScreenManager's SpriteBatch and reused after that. Every element is shifted
 * sideways by the screen's transition offset, and the frame is faded by its transition alpha, so
 * the page slides and fades in step with menu transitions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PlatformUtil.Menu.Screens;
using PlatformUtil.GUI;
using Quickball.GraphicsObjects;

namespace Quickball.Menus
{
	//------------------------------------------------------
	// Credits screen for the game.
	//------------------------------------------------------
    public class CreditsScreen : MenuScreen
    {
		/// <summary>
		/// Row labels; RIGHT_SIDE is read with the same index, so it needs at least as many entries
		/// as this array.
		/// </summary>
		static private String[] LEFT_SIDE = new String[] { "Programming:",
										    "In-game art:",
										    "Additional art: ",
										    @"Sound effects courtesy of soundsnap.com.  Background music courtesy of loopsound.com." };
		
		static private String[] RIGHT_SIDE = new String[] { "Owen Arkwood",
											"Owen Arkwood",
											"Karim Oduya",
											""};

		/// <summary>
		/// Area in which the caption wraps its text, sharing the left column's x of 216.
		/// </summary>
		static private Rectangle SPECIAL_THANKS_RECT = new Rectangle(216, 420, 1400, 450);
		
		/// <summary>
		/// Rows start at y 200 and step down 52 px each.
		/// </summary>
		private const int FIRST_ROW_Y = 200;
		private const int ROW_HEIGHT = 52;
		private const int LEFT_COL_X = 216;
		private const int RIGHT_COL_X = 500;
		private const int CONTACT_X = 960;
		private const int LOGO_X_OFFSET = 24;
		private const int LOGO_Y_OFFSET = 40;
		private const int LOGO_SIZE = 148;
		
		private MultiLineCaption _specialThanksCaption;
		private DialogBox _frame;

		public CreditsScreen()
			: base("CREDITS")
		{
			_overlayData = new PlatformUtil.ButtonOverlayData();
			_overlayData.StrButtonB = "Back";
			// The B button is labelled Back, and the title is moved 28 px right and 74 px up from
			// the default menu title position.
			_titlePosition = QuickballGame.DEFAULT_MENU_TITLE_POS + new Vector2(28, -74);
		}

		// Handle drawing the screen.
		public override void Draw(GameTime gameTime)
		{
			SpriteBatch sb = ScreenManager.SpriteBatch;
			// Created only once, on the first draw, and kept; later frames reuse the same frame
			// and caption.
			if (_frame == null)
			{
				_frame = new DialogBox(sb, new Rectangle(180, 180, 1600, 800), 0.7f, false);
			}
			if (_specialThanksCaption == null)
			{
				_specialThanksCaption = new MultiLineCaption(QuickballGame.getInstance(), sb, SPECIAL_THANKS_RECT,
																ScreenManager.FontSmall, "Disclaimer: Several people have been instrumental in the development of Quickball as a sport, and are represented in this game.  They are: Ned Arkwood, Leo Arkwood, Gus Palmero, Rory Vendt, Milo Duret, Hugo Stenn, Felix Orrin, Ivan Portel, Caleb Quimby, Dario Velt, Simon Harrow, Wes Tolliver, Glen Marsh, Karim Oduya, Reid Castellan, Colin Ashby and Evan Redd.  All other names, teams and situations are completely fictitious.\n\nSpecial thanks to Ruth Arkwood, June Arkwood, Nora Oduya and Tessa Vendt for their help and support!", true);
			}
			sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);
			// A transition offset of 0.5 moves the whole page 128 px right; the frame's opacity
			// maps TransitionAlpha from 0–255 onto 0–1.
			int xOffset = (int)(this._transitionOffset * 256f); 
			_frame.draw(new Point(xOffset, 0), (this.TransitionAlpha / 255f));
			
			for (int i = 0; i < LEFT_SIDE.Length; i++)								   
			{
				// Black copy at the base point, coloured copy 2 px right and down, so the black
				// reads as a shadow beneath the text.
				sb.DrawString(ScreenManager.FontSmall, LEFT_SIDE[i], new Vector2(LEFT_COL_X + xOffset, FIRST_ROW_Y + i * ROW_HEIGHT), Color.Black);
				sb.DrawString(ScreenManager.FontSmall, LEFT_SIDE[i], new Vector2(LEFT_COL_X + 2 + xOffset, FIRST_ROW_Y + 2 + i * ROW_HEIGHT), Color.Khaki);
				sb.DrawString(ScreenManager.FontSmall, RIGHT_SIDE[i], new Vector2(RIGHT_COL_X + xOffset, FIRST_ROW_Y + i * ROW_HEIGHT), Color.Black);
				sb.DrawString(ScreenManager.FontSmall, RIGHT_SIDE[i], new Vector2(RIGHT_COL_X + 2 + xOffset, FIRST_ROW_Y + 2 + i * ROW_HEIGHT), Color.Khaki);
			}
			sb.DrawString(ScreenManager.FontSmall, "Web: www.game-studio.example", new Vector2(CONTACT_X + xOffset, FIRST_ROW_Y), Color.Black);
			sb.DrawString(ScreenManager.FontSmall, "Web: www.game-studio.example", new Vector2(CONTACT_X + 2 + xOffset, FIRST_ROW_Y + 2), Color.SkyBlue);
			sb.DrawString(ScreenManager.FontSmall, "Email: developer@game-studio.example", new Vector2(CONTACT_X + xOffset, FIRST_ROW_Y + 52), Color.Black);
			sb.DrawString(ScreenManager.FontSmall, "Email: developer@game-studio.example", new Vector2(CONTACT_X + 2 + xOffset, FIRST_ROW_Y + 54), Color.SkyBlue);
			Texture2D tx = QuickballGame.getInstance().AppSprites.WraithLogo;
			// The logo sits inside the frame's bottom-right corner: with the 180, 180, 1600, 800
			// frame its left edge is 180+1600-148-24 = 1608 plus the offset, and its top is
			// 180+800-148-40 = 792.
			sb.Draw(tx, new Rectangle(_frame.Rect.X + _frame.Rect.Width - LOGO_SIZE - LOGO_X_OFFSET + xOffset, _frame.Rect.Y + _frame.Rect.Height - LOGO_SIZE - LOGO_Y_OFFSET, LOGO_SIZE, LOGO_SIZE), Color.White);
			_specialThanksCaption.draw(new Point((int)(_transitionOffset * 256f), 0));
			sb.End();
			// The base drawing runs after this batch has ended, so anything it draws lands on top.
			base.Draw(gameTime);
		}
    }
}
