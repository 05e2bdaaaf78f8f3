/*
 * Shows a tutorial popup: a frame, a wrapped message, and a row of controller button glyphs joined
 * by "+" signs. The constructor marks the supplied TutorialData active and builds the caption and
 * frame from its Rect. On each Draw, base.Draw advances the TimedMessage fade and the frame is
 * drawn. Once the fade reaches full alpha, the message and the glyph row appear, and
 * getButtonTexture turns the data's Buttons list into textures for that row.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PlatformUtil;
using PlatformUtil.GUI;
using PlatformUtil.PopupMessage;
using Quickball.GameObjects;
using Microsoft.Xna.Framework.Graphics;
namespace Quickball.GraphicsObjects
{
    public class TutorialMessage : TimedMessage
    {
		/// <summary>
		/// Each glyph is drawn in a BUTTON_SIZE-wide slot, and the caption's LineHeight is set to
		/// the same 50, so text lines match the glyph height.
		/// </summary>
		private const int BUTTON_SIZE = 50;
		private const int PLUS_X_OFFSET = 24;

		// Position offset values
		private const int SIDE_OFFSET = 20;
		private const int RIGHT_CAPTION_OFFSET = 30;

		/// <summary>
		/// Used only inside getButtonTexture to merge left-thumbstick inputs. NONE means no stick
		/// input, so no arrow is added.
		/// </summary>
		private enum Direction
		{
			NONE,
			RIGHT,
			UP_RIGHT,
			UP,
			UP_LEFT,
			LEFT,
			DOWN_LEFT,
			DOWN,
			DOWN_RIGHT
		}

        protected static readonly Vector2 SHADOW_OFFSET = new Vector2(2, 2);

		protected Point _center;
		protected QuickballGame _quickballGame;
		protected DialogBox _frame;
		protected MultiLineCaption _message;

		private TutorialData _data;

		public TutorialMessage(QuickballGame game, SpriteBatch sb, PopupMessageManager manager, TutorialData data)
			: base(game, sb, manager)
		{
            _data = data;
			// _center holds half the width and half the height of the rect, relative to its
			// corner, not an absolute screen point.
			_center = new Point(_data.Rect.Width/2, _data.Rect.Height/2);
			_quickballGame = game;
            _data.IsActive = true;

			// The caption is inset 20 from the left and top and a further 30 on the right, and is
			// drawn with the small menu font.
			_message = new MultiLineCaption(game, sb, new Rectangle(_data.Rect.X + SIDE_OFFSET, _data.Rect.Y + SIDE_OFFSET, _data.Rect.Width - SIDE_OFFSET - RIGHT_CAPTION_OFFSET, _data.Rect.Height - SIDE_OFFSET), 
			                                QuickballGame.getInstance().MenuFontSmall, data.Message, true) {LineHeight = BUTTON_SIZE};
            _frame = new DialogBox(sb, _data.Rect, 0.75f, false);
        }

		/// <summary>
		/// The result always lists the direction arrow first (at most one), then the glyphs for A,
		/// B, X, Y, RightShoulder and RightTrigger in list order. Any other button value is
		/// skipped. An empty list gives an empty result, and a face button that appears twice gives
		/// two glyphs.
		/// </summary>
		private List<Texture2D> getButtonTexture(List<Buttons> buttons)
		{
			var returnList = new List<Texture2D>();
			Direction direction = Direction.NONE;

			// First find if there is any directional input
			foreach(Buttons button in buttons)
			{
				// Stick directions combine in list order. Up after Left, or Left after Up, gives
				// UP_LEFT. A vertical input after a diagonal replaces it, so [Left, Up, Down] ends
				// as DOWN.
				switch(button)
				{
					case (Buttons.LeftThumbstickUp):
						if(direction == Direction.LEFT)
						{
							direction = Direction.UP_LEFT;
						}
						else if(direction == Direction.RIGHT)
						{
							direction = Direction.UP_RIGHT;
						}
						else
						{
							direction = Direction.UP;
						}
						break;
					case (Buttons.LeftThumbstickDown):
						if(direction == Direction.LEFT)
						{
							direction = Direction.DOWN_LEFT;
						}
						else if(direction == Direction.RIGHT)
						{
							direction = Direction.DOWN_RIGHT;
						}
						else
						{
							direction = Direction.DOWN;
						}
						break;
					// A horizontal input combines only with a pure UP or DOWN. For [Left, Up,
					// Right], Left gives LEFT and Up gives UP_LEFT; Right then finds neither UP
					// nor DOWN and resets to RIGHT.
					case (Buttons.LeftThumbstickLeft):
						if(direction == Direction.DOWN)
						{
							direction = Direction.DOWN_LEFT;
						}
						else if(direction == Direction.UP)
						{
							direction = Direction.UP_LEFT;
						}
						else
						{
							direction = Direction.LEFT;
						}
						break;
					case (Buttons.LeftThumbstickRight):
						if(direction == Direction.DOWN)
						{
							direction = Direction.DOWN_RIGHT;
						}
						else if(direction == Direction.UP)
						{
							direction = Direction.UP_RIGHT;
						}
						else
						{
							direction = Direction.RIGHT;
						}
						break;
				}
			}

			// Add the directional arrow first
			switch(direction)
			{
				case Direction.UP:
					returnList.Add(QuickballGame.getInstance().AppSprites.ArrowUp);
					break;
				case Direction.UP_LEFT:
					returnList.Add(QuickballGame.getInstance().AppSprites.ArrowUpLeft);
					break;
				case Direction.UP_RIGHT:
					returnList.Add(QuickballGame.getInstance().AppSprites.ArrowUpRight);
					break;
				case Direction.DOWN:
					returnList.Add(QuickballGame.getInstance().AppSprites.ArrowDown);
					break;
				case Direction.DOWN_LEFT:
					returnList.Add(QuickballGame.getInstance().AppSprites.ArrowDownLeft);
					break;
				case Direction.DOWN_RIGHT:
					returnList.Add(QuickballGame.getInstance().AppSprites.ArrowDownRight);
					break;
				case Direction.LEFT:
					returnList.Add(QuickballGame.getInstance().AppSprites.ArrowLeft);
					break;
				case Direction.RIGHT:
					returnList.Add(QuickballGame.getInstance().AppSprites.ArrowRight);
					break;
			}

			// Now add the other buttons
			foreach(Buttons button in buttons)
			{
				switch(button)
				{
					case (Buttons.A):
						returnList.Add(QuickballGame.getInstance().AppSprites.ButtonA);
						break;
					case (Buttons.B):
						returnList.Add(QuickballGame.getInstance().AppSprites.ButtonB);
						break;
					case (Buttons.X):
						returnList.Add(QuickballGame.getInstance().AppSprites.ButtonX);
						break;
					case (Buttons.Y):
						returnList.Add(QuickballGame.getInstance().AppSprites.ButtonY);
						break;
					case (Buttons.RightShoulder):
						returnList.Add(QuickballGame.getInstance().AppSprites.ButtonRB);
						break;
					case (Buttons.RightTrigger):
						returnList.Add(QuickballGame.getInstance().AppSprites.ButtonRT);
						break;
				}
			}

			return returnList;
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);

			// heightFraction runs from 0 to 1 as the fade progresses, and only the value 1 unlocks
			// the text and glyphs below.
			float heightFraction = _currentAlpha / _maxAlpha;

            float barWidth = _quickballGame.AppSprites.BarNW.Width;
		    Rectangle totalArea = new Rectangle(_data.Rect.X + (int)((1.0f - heightFraction) * _center.X), 
                                                _data.Rect.Y + (int)((1.0f - heightFraction) * _center.Y), 
                                                (int)(_data.Rect.Width * heightFraction), (int)(_data.Rect.Height * heightFraction));
        
            Color white = new Color(1.0f, 1.0f, 1.0f, _currentAlpha);
            Color black = new Color(0.0f, 0.0f, 0.0f, _currentAlpha);
			SpriteFont smallFont = _quickballGame.MenuFontSmall;
            

			// The batch uses the base class's _mtxSpriteScale matrix, so all positions here are in
			// that unscaled layout space.
			_spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);
            _frame.draw();

			if(heightFraction == 1.0f)
			{
				// Fully faded in, write the message text
				_message.draw();
					
				List<Texture2D> buttons = getButtonTexture(_data.Buttons);

				// We need to calculate the x origin for drawing every button, and for every "+" they will be indented
				// slightly to the right if we are not on item 0
				int totalButtonWidth = buttons.Count * 74 - PLUS_X_OFFSET; // Assuming square button textures, and "+" textures that are 50 x 26
                // The row ends SIDE_OFFSET in from the right edge and its top sits BUTTON_SIZE
                // plus SIDE_OFFSET above the bottom edge.
                Vector2 origin = new Vector2(_data.Rect.X + _data.Rect.Width - totalButtonWidth - SIDE_OFFSET, 
				                                    _data.Rect.Y + _data.Rect.Height - BUTTON_SIZE - SIDE_OFFSET);

				bool first = true;
				foreach(Texture2D buttonTexture in buttons)
				{
					// Draw a "+"
					if(!first)
					{
						_spriteBatch.DrawString(smallFont, "+", origin+SHADOW_OFFSET, Color.Black);
                        _spriteBatch.DrawString(smallFont, "+", origin, Color.White);
						origin.X += PLUS_X_OFFSET;
					}

                    _spriteBatch.Draw(buttonTexture, origin, Color.White);
					// Advancing BUTTON_SIZE assumes every glyph texture is 50 wide. A wider
					// texture would overlap the next "+".
					origin.X += BUTTON_SIZE;
					first = false;
				}
			}

			_spriteBatch.End();
		}
	}
}
