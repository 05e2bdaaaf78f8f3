/*
 * Draws a menu setting as its label followed by a horizontal slider bar with a knob that marks
 * where an INT or FLOAT setting's value lies between its minimum and maximum. The constructor
 * reads the bounds from the setting once. Draw measures the label height on its first call and
 * uses it for the bar's height and for the knob's width and height. The two textures are loaded
 * lazily into static fields shared by every slider. Screen must be set before Draw, because the
 * bar's slide-in offset comes from that screen's transition position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PlatformUtil;
using PlatformUtil.Menu.Screens;
using PlatformUtil.Settings;
using System;
namespace PlatformUtil.Menu.Screens {
	public class MenuSettingSlider : MenuSetting {
		protected float TEXT_LENGTH_FACTOR = 1.2f;
		protected static Texture2D s_sliderBar;
		protected static Texture2D s_sliderButton;
		protected int _barX;
		/// <summary>
		/// 0 means the label has not been measured yet.
		/// </summary>
		protected int _textHeight;
		protected float _min;
		protected float _max;
		protected int _barWidth;
		protected MenuScreen _screen;

		/// <summary>
		/// Throws InvalidOperationException for any data type other than INT or FLOAT; the bounds
		/// are captured here, so later changes to them are not seen.
		/// </summary>
		public MenuSettingSlider(string text, GameSetting setting, float increment, bool repeat, int barX, int barWidth)
			: base(text, setting, increment, repeat) {
			_barX = barX;
			_textHeight = 0;
			_barWidth = barWidth;
			if (setting.TypeOfData != DataType.FLOAT && setting.TypeOfData != DataType.INT) {
				throw new InvalidOperationException("Data type of setting must be INT or FLOAT.");
			} else if (_setting.TypeOfData == DataType.INT) {
				_min = _setting.getIntMin();
				_max = _setting.getIntMax();
			} else {
				_min = _setting.getFloatMin();
				_max = _setting.getFloatMax();
			}
		}
		public MenuScreen Screen {
			get { return _screen; }
			set { _screen = value; }
		}
		public static Texture2D getSliderBarTexture(Game game) {
			if (s_sliderBar == null) {
				s_sliderBar = game.Content.Load<Texture2D>("sprites/slider_bar");
			}
			return s_sliderBar;
		}
		public static Texture2D getSliderButtonTexture(Game game) {
			if (s_sliderButton == null) {
				s_sliderButton = game.Content.Load<Texture2D>("sprites/slider_button");
			}
			return s_sliderButton;
		}
		public override void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime) {
			SpriteFont font = (_font == null) ? screen.ScreenManager.Font : _font;
			Vector2 textSize;
			if (_textHeight == 0) {
				textSize = font.MeasureString(_text);
				_textHeight = (int)(textSize.Y);
			}
			SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;

			// Pulsate the size if selected.
			long time = (long)gameTime.TotalGameTime.TotalMilliseconds;
			// t runs from 0 to π over each interval, so sin(t) rises from 0 to 1 and back to 0;
			// with a 600 ms interval, at 1500 ms the remainder is 300, t is π/2 and flashFactor is
			// 1.
			double t = (time % _flashInterval) * ((float)Math.PI / _flashInterval);
			float flashFactor = (float)Math.Sin(t);
			float flashFactor1 = flashFactor + 1f;

			// With a pulsate ratio of 0 the scale stays 1.
			float pulsate = 1.0f + (flashFactor1 * _pulsateRatio * _selectionFade);

			Vector3 color;
			if (!_enabled) {
				color = _disabledColor;
			} else if (!isSelected) {
				color = _normalColor;
			} else {
				// flashFactor 0 gives SelectedColor2, and 1 gives SelectedColor1.
				color = (_selectedColor1 - _selectedColor2) * flashFactor + _selectedColor2;
			}
			// The screen's TransitionAlpha, from 0 to 255, is scaled to 0 to 1.
			Color menuColor = new Color(new Vector4(color.X, color.Y, color.Z, screen.TransitionAlpha / 255f));

			// A half-line-height origin centres the text vertically on position.
			Vector2 origin = new Vector2(0, (font.LineSpacing / 2));
			Vector2 textShadowOffset = position + TEXT_SHADOW_OFFSET;

			// Draw text, centered on the middle of the line.
			spriteBatch.DrawString(font, _baseText,
								   textShadowOffset, TEXT_SHADOW_COLOR,
								   0, origin, pulsate, SpriteEffects.None, 0);
			spriteBatch.DrawString(font, _baseText,
								   position, menuColor,
								   0, origin, pulsate, SpriteEffects.None, 0);
			float val;
			if (_setting.TypeOfData == DataType.INT) {
				val = _setting.getIntValue();
			} else {
				val = _setting.getFloatValue();
			}
			Texture2D sliderBar = getSliderBarTexture(screen.ScreenManager.Game);
			Texture2D sliderButton = getSliderButtonTexture(screen.ScreenManager.Game);
			// Example: an INT setting from 0 to 10 holding 5 gives 0.5, so with a bar width of 200
			// the knob's centre sits 100 pixels into the bar.
			float fraction = (val - _min) / (_max - _min);
			// Shifts the bar and knob sideways by up to 256 pixels while the screen transitions.
			int transitionPos = (int)(_screen.TransitionPosition * 256f);
			int xLoc = _barX + transitionPos;
			// Subtracting half the knob width centres the knob on the value's point.
			int buttonX = _barX + transitionPos + (int)(fraction * _barWidth) - _textHeight / 2;
			// The vertical placement uses the inherited _position, not the position argument.
			spriteBatch.Draw(s_sliderBar,
							 new Rectangle(xLoc, (int)_position.Y - (_textHeight / 2), _barWidth, _textHeight),
							 Color.White);
			spriteBatch.Draw(s_sliderButton,
							 new Rectangle(buttonX, (int)_position.Y - (_textHeight / 2), _textHeight, _textHeight),
							 Color.White);
		}
	}
}
