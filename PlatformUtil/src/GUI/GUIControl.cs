using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace PlatformUtil.GUI
{
    /**
     * Control class for handling the drawing and positioning of GUI controls.
     */
    public abstract class GUIControl
    {

        protected Game _game;
        protected SpriteBatch _spriteBatch;
        /// <summary>
        /// Position and size of the control. draw receives an offset, so the same rectangle can be
        /// placed relative to a parent.
        /// </summary>
        protected Rectangle _rect;

        /** Constructor. Accepts a spritebatch and a rectangle that describes the position of this control. **/
        public GUIControl(Game game, SpriteBatch sb, Rectangle rect)
        {
            _spriteBatch = sb;
            _rect = rect;
            _game = game;
        }

        /** Return the rectangle for this control. **/
        public Rectangle Rect
        {
            // Rectangle is a struct, so callers get a copy and cannot move the control through it.
            get { return _rect; }
        }

        /** Draw this control. **/
        public abstract void draw(Point offset);

    }

    
}
