using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quickball.GraphicsObjects
{
    /// <summary>
    /// Simple little class to draw a MegaMan style dialog box
    /// </summary>
    public class DialogBox
    {
        /// <summary>
        /// The size of the bars at the four corners of the box
        /// </summary>
        public const int BAR_SIZE = 16;

        /// <summary>
        /// Main graphics object
        /// </summary>
        protected SpriteBatch _spriteBatch;
        /// <summary>
        /// Rectangle to use when placing this box
        /// </summary>
        protected Rectangle _rect;
        /// <summary>
        /// Transparency of box (0 - 1)
        /// </summary>
        protected float _alpha;

        /// <summary>
        /// Initialize a new dialog box instance
        /// </summary>
        /// <param name="spriteBatch">Reference to sprite batch</param>
        /// <param name="rect">Rectangle dictating where this is drawn</param>
        /// <param name="alpha">Level of transparency for the BACKGROUND of the box</param>
        /// <param name="insideCoords">Are coords given for inside the box?  If 
        /// true, size will grow</param>
        public DialogBox(SpriteBatch spriteBatch, Rectangle rect, float alpha, bool insideCoords)
        {
            _spriteBatch = spriteBatch;
            _rect = rect;
            _alpha = alpha;
            // Inside coordinates are grown by one bar on every side so the frame sits outside the
            // given area. For example, (100, 100, 200, 50) becomes (84, 84, 232, 82).
            if (insideCoords)
            {
                _rect.X -= BAR_SIZE;
                _rect.Y -= BAR_SIZE;
                _rect.Width += 2 * BAR_SIZE;
                _rect.Height += 2 * BAR_SIZE;
            }
        }
        /// <summary>
        /// returns the rectangle
        /// </summary>
        public Rectangle Rect
        {
            // When insideCoords was set, this is the grown rectangle, not the one passed in.
            get 
            {
                return _rect;
            }
        }
        /// <summary>
        /// Draw the dialog box
        /// </summary>
        public void draw()
        {
            // Draws with no offset and the frame fully opaque.
            draw(Point.Zero, 1f);
        }
        /// <summary>
        /// Draws the dialog box
        /// </summary>
        public void draw(Point offset, float alpha)
        {
            draw(_rect, offset, alpha);
        }
        /// <summary>
        /// rect is a struct copy, so applying the offset below never moves _rect.
        /// </summary>
        public virtual void draw(Rectangle rect, Point offset, float alpha)
        {
            AppSprites sprites = QuickballGame.getInstance().AppSprites;
            // alpha fades the frame directly and scales the background's own _alpha. For example,
            // _alpha 0.8 with alpha 0.5 gives a background of 0.4.
            Color c = new Color(1.0f, 1.0f, 1.0f, alpha);

            rect.X += offset.X;
            rect.Y += offset.Y;

            //big square of 'alpha'
            _spriteBatch.Draw(sprites.Square, rect,
                new Color(0.0f, 0.0f, 0.0f, _alpha * alpha));
            //corners
            _spriteBatch.Draw(sprites.BarNW, new Vector2(rect.X, rect.Y), c);
            // Corner sprites are placed BAR_SIZE in from the right and bottom edges so they sit
            // flush with the rectangle.
            _spriteBatch.Draw(sprites.BarNE, new Vector2(rect.X + rect.Width - BAR_SIZE,
                rect.Y), c);
            _spriteBatch.Draw(sprites.BarSW, new Vector2(rect.X, 
                rect.Y + rect.Height - BAR_SIZE), c);
            _spriteBatch.Draw(sprites.BarSE, new Vector2(rect.X + rect.Width - BAR_SIZE, 
                rect.Y + rect.Height - BAR_SIZE), c);

            //sides
            _spriteBatch.Draw(sprites.BarVert, new Rectangle(rect.X, rect.Y + BAR_SIZE,
                BAR_SIZE, rect.Height - 2 * BAR_SIZE), c);
            // Sides stretch between the corners, each one 2 * BAR_SIZE shorter than the rectangle.
            // Width and height need to be at least 32 for these lengths to stay non-negative.
            _spriteBatch.Draw(sprites.BarVert, new Rectangle(rect.X + rect.Width - BAR_SIZE, 
                rect.Y + BAR_SIZE, BAR_SIZE, rect.Height - 2 * BAR_SIZE), c);

            _spriteBatch.Draw(sprites.BarHoriz, new Rectangle(rect.X + BAR_SIZE,
                rect.Y, rect.Width - 2 * BAR_SIZE, BAR_SIZE), c);
            _spriteBatch.Draw(sprites.BarHoriz, new Rectangle(rect.X + BAR_SIZE,
                rect.Y + rect.Height - BAR_SIZE, rect.Width - 2 * BAR_SIZE, BAR_SIZE), c);


        }
    }
}
