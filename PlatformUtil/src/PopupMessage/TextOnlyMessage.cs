/*
 * A timed popup message that draws a single line of text, optionally with a drop shadow, fading by
 * the alpha the base message class holds in _currentAlpha. Callers set text, colour, position and
 * font through the properties, and center can place the text horizontally on the base screen width
 * once font and text are set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace PlatformUtil.PopupMessage
{
    public class TextOnlyMessage : TimedMessage
    {
        /// <summary>
        /// Colour as RGB components; Draw multiplies them by the current alpha to build a
        /// premultiplied colour.
        /// </summary>
        protected Vector3 _color;
        protected String _text;
        protected bool _shadow;
        protected SpriteFont _font;
        protected Vector2 _position;

        private static readonly Vector2 SHADOW_OFFSET = new Vector2(2, 2);
        private static readonly Vector3 SHADOW_COLOR = new Vector3(0.2f, 0.2f, 0.2f);

        public TextOnlyMessage(
            Game game,
            SpriteBatch spriteBatch,
            SpriteFont font,
            PopupMessageManager manager):
                base(game, spriteBatch, manager)
        {
            _game = game;
            _font = font;
            _position = Vector2.Zero;
        }

        public String Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Vector3 Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public bool Shadow
        {
            get { return _shadow; }
            set { _shadow = value; }
        }

        public SpriteFont SpriteFont
        {
            get { return _font; }
            set { _font = value; }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);

            // The shadow is drawn first, two pixels down and right, so the main text lands on top
            // of it, and it fades with the same alpha.
            if (_shadow)
            {
                _spriteBatch.DrawString(_font, _text,
                    _position + SHADOW_OFFSET,
                    new Color(new Vector4(SHADOW_COLOR * _currentAlpha, _currentAlpha)));
            }

            // we just need to draw it with _currentAlpha as its current alpha and its selected color
            _spriteBatch.DrawString(_font, _text,
                _position,
                new Color(new Vector4(_color * _currentAlpha, _currentAlpha)));

            _spriteBatch.End();
        }

        /// <param name="verticalCoord">assumes screen position</param>
        public void center(float verticalCoord)
        {
            // Both font and text are needed to measure the string, so either one missing throws.
            if (_font == null)
                throw new System.InvalidOperationException("Font not initialized.");

            if (_text == null)
                throw new System.InvalidOperationException("Text not initialized.");

            // Example: a string measuring 200 pixels on a 1280-wide base screen starts at 640 -
            // 100 = 540; the vertical position is used as given.
            Vector2 size = _font.MeasureString(_text);
            _position.X = (SystemConstants.BASE_SCREEN_SIZE.X / 2.0f) - (size.X / 2.0f);
            _position.Y = verticalCoord;
        }
    }
}
