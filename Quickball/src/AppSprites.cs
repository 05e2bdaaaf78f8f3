/*
 * Loads the game's shared sprite textures from the content pipeline in one constructor and exposes
 * each as a public field, so drawing code elsewhere reads ready textures instead of calling the
 * content manager itself. Each field is assigned exactly once, in the constructor, and nothing
 * here reassigns it, so the object is complete as soon as it is built. The textures are frame
 * pieces, solid squares, message-bar segments, controller button and arrow glyphs, and one logo.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace Quickball
{
    public class AppSprites
    {
        /// <summary>
        /// Plain square tiles in three variants, loaded from the sprites root folder rather than a
        /// subfolder.
        /// </summary>
        public Texture2D Square;
        public Texture2D BlackSquare;
        public Texture2D ClearSquare;
        public Texture2D AttributeBar;
        /// <summary>
        /// Thick frame pieces: straight horizontal and vertical runs plus four corners named by
        /// compass direction, all loaded from sprites/bars.
        /// </summary>
        public Texture2D BarHoriz;
        public Texture2D BarVert;
        public Texture2D BarNE;
        public Texture2D BarSE;
        public Texture2D BarSW;
        public Texture2D BarNW;
        /// <summary>
        /// Thin frame set: besides runs and corners it has four T-junctions and a cross, which the
        /// thick set lacks.
        /// </summary>
        public Texture2D ThinBarHoriz;
        public Texture2D ThinBarVert;
        public Texture2D ThinBarNE;
        public Texture2D ThinBarSE;
        public Texture2D ThinBarSW;
        public Texture2D ThinBarNW;
        public Texture2D ThinBarLeftT;
        public Texture2D ThinBarRightT;
        public Texture2D ThinBarUpT;
        public Texture2D ThinBarDownT;
        public Texture2D ThinBarCross;
        /// <summary>
        /// Message-bar segments come as left and right ends plus a center piece, each in a normal
        /// and a thin variant.
        /// </summary>
        public Texture2D MessageBarLeft;
        public Texture2D MessageBarRight;
        public Texture2D MessageBarCenter;
        public Texture2D MessageBarThinLeft;
        public Texture2D MessageBarThinRight;
        public Texture2D MessageBarThinCenter;

        /// <summary>
        /// Controller glyphs; ButtonRB and ButtonRT load the bumper_right and trigger_right assets,
        /// so these field names and asset names differ.
        /// </summary>
        public Texture2D ButtonA;
        public Texture2D ButtonB;
        public Texture2D ButtonX;
        public Texture2D ButtonY;
        public Texture2D ButtonRB;
        public Texture2D ButtonRT;
        public Texture2D ButtonBack;
        public Texture2D ButtonStart;
        /// <summary>
        /// Eight single-direction arrows and two thumbstick glyphs, all loaded from
        /// sprites/directional_arrows.
        /// </summary>
        public Texture2D ArrowUp;
        public Texture2D ArrowRight;
        public Texture2D ArrowDown;
        public Texture2D ArrowLeft;
        public Texture2D ArrowUpLeft;
        public Texture2D ArrowUpRight;
        public Texture2D ArrowDownLeft;
        public Texture2D ArrowDownRight;
        public Texture2D LeftThumbstick;
        public Texture2D RightThumbstick;

        public Texture2D WraithLogo;

        /// <summary>
        /// Asset names are paths under the content manager's root directory, without file
        /// extension. Load throws if an asset is missing, so construction fails outright rather
        /// than leaving some fields null. The content manager owns and caches the loaded textures
        /// by name; they stay valid until it is unloaded, and a repeated Load of the same name
        /// returns the cached instance.
        /// </summary>
        public AppSprites(ContentManager content)
        {
            Square = content.Load<Texture2D>("sprites/square");
            BlackSquare = content.Load<Texture2D>("sprites/black_square");
            ClearSquare = content.Load<Texture2D>("sprites/clear_square");
            BarHoriz = content.Load<Texture2D>("sprites/bars/bar_horiz");
            BarVert = content.Load<Texture2D>("sprites/bars/bar_vert");
            BarNE = content.Load<Texture2D>("sprites/bars/bar_ne");
            BarSE = content.Load<Texture2D>("sprites/bars/bar_se");
            BarSW = content.Load<Texture2D>("sprites/bars/bar_sw");
            BarNW = content.Load<Texture2D>("sprites/bars/bar_nw");
            ThinBarHoriz = content.Load<Texture2D>("sprites/bars/thinbar_horiz");
            ThinBarVert = content.Load<Texture2D>("sprites/bars/thinbar_vert");
            ThinBarNE = content.Load<Texture2D>("sprites/bars/thinbar_ne");
            ThinBarSE = content.Load<Texture2D>("sprites/bars/thinbar_se");
            ThinBarSW = content.Load<Texture2D>("sprites/bars/thinbar_sw");
            ThinBarNW = content.Load<Texture2D>("sprites/bars/thinbar_nw");
            ThinBarLeftT = content.Load<Texture2D>("sprites/bars/thinbar_left_t");
            ThinBarRightT = content.Load<Texture2D>("sprites/bars/thinbar_right_t");
            ThinBarUpT = content.Load<Texture2D>("sprites/bars/thinbar_up_t");
            ThinBarDownT = content.Load<Texture2D>("sprites/bars/thinbar_down_t");
            ThinBarCross = content.Load<Texture2D>("sprites/bars/thinbar_cross");
            MessageBarLeft = content.Load<Texture2D>("sprites/bars/message_bar_left");
            MessageBarRight = content.Load<Texture2D>("sprites/bars/message_bar_right");
            MessageBarCenter = content.Load<Texture2D>("sprites/bars/message_bar_center");
            MessageBarThinLeft = content.Load<Texture2D>("sprites/bars/message_bar_thin_left");
            MessageBarThinRight = content.Load<Texture2D>("sprites/bars/message_bar_thin_right");
            MessageBarThinCenter = content.Load<Texture2D>("sprites/bars/message_bar_thin_center");

            // AttributeBar is loaded after the bar set and from the sprites root, not from
            // sprites/bars, even though its field sits with the bar pieces.
            AttributeBar = content.Load<Texture2D>("sprites/attribute_bar");

            ButtonA = content.Load<Texture2D>("sprites/controller_buttons/button_a");
            ButtonB = content.Load<Texture2D>("sprites/controller_buttons/button_b");
            ButtonX = content.Load<Texture2D>("sprites/controller_buttons/button_x");
            ButtonY = content.Load<Texture2D>("sprites/controller_buttons/button_y");
            ButtonBack = content.Load<Texture2D>("sprites/controller_buttons/button_back");
            ButtonStart = content.Load<Texture2D>("sprites/controller_buttons/button_start");
            ButtonRB = content.Load<Texture2D>("sprites/controller_buttons/bumper_right");
            ButtonRT = content.Load<Texture2D>("sprites/controller_buttons/trigger_right");
            ArrowUp = content.Load<Texture2D>("sprites/directional_arrows/simple_arrow_up");
            ArrowRight = content.Load<Texture2D>("sprites/directional_arrows/simple_arrow_right");
            ArrowDown = content.Load<Texture2D>("sprites/directional_arrows/simple_arrow_down");
            ArrowLeft = content.Load<Texture2D>("sprites/directional_arrows/simple_arrow_left");
            ArrowUpLeft = content.Load<Texture2D>("sprites/directional_arrows/simple_arrow_up_left");
            ArrowUpRight = content.Load<Texture2D>("sprites/directional_arrows/simple_arrow_up_right");
            ArrowDownLeft = content.Load<Texture2D>("sprites/directional_arrows/simple_arrow_down_left");
            ArrowDownRight = content.Load<Texture2D>("sprites/directional_arrows/simple_arrow_down_right");
            LeftThumbstick = content.Load<Texture2D>("sprites/directional_arrows/stick_left");
            RightThumbstick = content.Load<Texture2D>("sprites/directional_arrows/stick_right");

            WraithLogo = content.Load<Texture2D>("sprites/menu/wraithlogo_720");
        }
    }
}
