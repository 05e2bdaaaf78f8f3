/*
 * Draws a resizable nine-piece frame: the four corner textures stay at their own size while the
 * border textures and the center are stretched to fill whatever rectangle the control occupies.
 * initialize must be called with all nine textures before draw, which throws otherwise. draw takes
 * a parent offset, moves the control's own rectangle by it and issues every Draw call on the
 * shared sprite batch, so the caller must already have begun that batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PlatformUtil.GUI
{
    public class GUIFrame : GUIControl
    {
        /// <summary>
        /// Set only by initialize; draw refuses to run while it is false, since the texture fields
        /// would still be unset.
        /// </summary>
        protected bool _initialized;
        protected Texture2D _nwCorner;
        protected Texture2D _neCorner;
        protected Texture2D _swCorner;
        protected Texture2D _seCorner;
        protected Texture2D _topBorder;
        protected Texture2D _bottomBorder;
        protected Texture2D _leftBorder;
        protected Texture2D _rightBorder;
        protected Texture2D _center;

        public GUIFrame(Game game, SpriteBatch sb, Rectangle rect)
            : base(game, sb, rect)
        {
            _initialized = false;
        }

        public void initialize(Texture2D nwCorner, Texture2D neCorner, Texture2D swCorner, Texture2D seCorner,
            Texture2D topBorder, Texture2D bottomBorder, Texture2D leftBorder, Texture2D rightBorder, Texture2D center)
        {
            _nwCorner = nwCorner;
            _neCorner = neCorner;
            _swCorner = swCorner;
            _seCorner = seCorner;
            _topBorder = topBorder;
            _bottomBorder = bottomBorder;
            _leftBorder = leftBorder;
            _rightBorder = rightBorder;
            _center = center;

            _initialized = true;
        }

        public override void draw(Point offset)
        {
            if (!_initialized)
            {
                throw new InvalidOperationException("GUIFrame must be initialize()'d before being drawn.");
            }

            // Rectangle is a struct, so this copy moves the frame into screen space without
            // changing the stored _rect.
            Rectangle rectScreen = _rect;
            rectScreen.X += offset.X;
            rectScreen.Y += offset.Y;

            _spriteBatch.Draw(_nwCorner, new Vector2(rectScreen.X, rectScreen.Y), Color.White);

            // The top edge stretches across whatever the two top corners leave: for a 200x100
            // frame with 16x16 corners it is 200 - 16 - 16 = 168 pixels wide, drawn at the
            // northwest corner's height.
            int topBorderWidth = rectScreen.Width - _nwCorner.Width - _neCorner.Width;
            _spriteBatch.Draw(_topBorder, new Rectangle(rectScreen.X + _nwCorner.Width, rectScreen.Y,
                topBorderWidth, _nwCorner.Height), Color.White);

            _spriteBatch.Draw(_neCorner, new Vector2(rectScreen.X + _nwCorner.Width + topBorderWidth, rectScreen.Y), Color.White);

            // The side borders fill the height left between the top-left and bottom-left corners;
            // with the same numbers this is 100 - 16 - 16 = 68.
            int leftRightBorderHeight = rectScreen.Height - _nwCorner.Height - _swCorner.Height;
            _spriteBatch.Draw(_leftBorder, new Rectangle(rectScreen.X, rectScreen.Y + _nwCorner.Height,
                _nwCorner.Width, leftRightBorderHeight), Color.White);

            int centerHeight = rectScreen.Height - _neCorner.Height - _seCorner.Height;
            _spriteBatch.Draw(_rightBorder, new Rectangle(rectScreen.X + _nwCorner.Width + topBorderWidth, rectScreen.Y + _neCorner.Height,
                _neCorner.Width, leftRightBorderHeight), Color.White);

            _spriteBatch.Draw(_swCorner, new Vector2(rectScreen.X, rectScreen.Y + _nwCorner.Height + leftRightBorderHeight),
                Color.White);
            int bottomBorderWidth = rectScreen.Width - _swCorner.Width - _seCorner.Width;
            _spriteBatch.Draw(_bottomBorder, new Rectangle(rectScreen.X + _nwCorner.Width, rectScreen.Y + _nwCorner.Height + leftRightBorderHeight,
                bottomBorderWidth, _swCorner.Height), Color.White);

            _spriteBatch.Draw(_seCorner, new Vector2(rectScreen.X + _nwCorner.Width + bottomBorderWidth, rectScreen.Y + _nwCorner.Height + centerHeight),
                    Color.White);

            // The center fills the gap inside the borders, using the top border's width and the
            // left border's height, 168x68 in the example.
            _spriteBatch.Draw(_center, new Rectangle(rectScreen.X + _nwCorner.Width, rectScreen.Y + _nwCorner.Height, topBorderWidth, leftRightBorderHeight),
                Color.White);
        }
    }
}
