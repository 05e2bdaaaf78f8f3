/*
 * Loads the menu textures up front through a ContentManager and exposes each one as a public
 * field. All loading happens in the constructor, so an instance is fully populated once built. A
 * missing or misnamed asset makes ContentManager.Load throw, which fails construction. Menu
 * screens read these fields through the game object, as ControllerLayoutScreen does for its two
 * controller diagrams.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil.Menu.Screens;
using Quickball.GraphicsObjects;

namespace Quickball.Menus
{
    /// <summary>
    /// Sprites used by the menus
    /// </summary>
    public class MenuSprites
    {
        //Main Menu Stuff
        public Texture2D DivisionLabelAE;
        public Texture2D DivisionLabelAW;
        public Texture2D DivisionLabelBE;
        public Texture2D DivisionLabelBW;
        public Texture2D DivisionLabelSpecial;
        /// <summary>
        /// Each field is a plain public reference set once by the constructor; reassigning one
        /// changes what every reader of this instance draws.
        /// </summary>
        public Texture2D TeamLocked;

        //Tutorial Stuff
        public Texture2D ArrowLeft;
        public Texture2D ArrowRight;
        public Texture2D ArrowUp;
        public Texture2D ArrowDown;

        /// <summary>
        /// Four controller icons, one per colour.
        /// </summary>
        public Texture2D ControllerIconRed;
        public Texture2D ControllerIconBlue;
        public Texture2D ControllerIconYellow;
        public Texture2D ControllerIconGreen;

        /// <summary>
        /// Drawn by ControllerLayoutScreen as its offense and defense diagrams.
        /// </summary>
        public Texture2D ControllerLayoutOffense;
        public Texture2D ControllerLayoutDefense;

        //Help Screens
        public Texture2D HelpDisplay;
        /// <summary>
        /// Help pages; surge, goal and TD each come as a numbered pair.
        /// </summary>
        public Texture2D HelpSurge1;
        public Texture2D HelpSurge2;
        public Texture2D HelpGameplay;
        public Texture2D HelpPositions;
        public Texture2D HelpGoal1;
        public Texture2D HelpGoal2;
        public Texture2D HelpTD1;
        public Texture2D HelpTD2;
        public Texture2D HelpSubs;

        /// <summary>
        /// Asset paths resolve relative to content's RootDirectory. ContentManager caches by asset
        /// name, so other loads of the same name through this manager get the same texture, and
        /// unloading that manager disposes these textures.
        /// </summary>
        public MenuSprites(ContentManager content)
        {
            // Asset names carry no extension and must match the built content, so renaming an
            // asset means updating these strings as well.
            this.DivisionLabelAE = content.Load<Texture2D>("sprites/menu/division_label_AQCE");
            this.DivisionLabelAW = content.Load<Texture2D>("sprites/menu/division_label_AQCW");
            this.DivisionLabelBE = content.Load<Texture2D>("sprites/menu/division_label_BQCE");
            this.DivisionLabelBW = content.Load<Texture2D>("sprites/menu/division_label_BQCW");
            this.DivisionLabelSpecial = content.Load<Texture2D>("sprites/menu/division_label_special");
            this.TeamLocked = content.Load<Texture2D>("sprites/menu/team_locked");

            this.ControllerIconRed = content.Load<Texture2D>("sprites/menu/controller_icon_red");
            this.ControllerIconBlue = content.Load<Texture2D>("sprites/menu/controller_icon_blue");
            this.ControllerIconYellow = content.Load<Texture2D>("sprites/menu/controller_icon_yellow");
            this.ControllerIconGreen = content.Load<Texture2D>("sprites/menu/controller_icon_green");

            // Field and asset names differ here: the layout textures come from the
            // ortho_controller_* assets.
            this.ControllerLayoutOffense = content.Load<Texture2D>("sprites/menu/ortho_controller_offense");
            this.ControllerLayoutDefense = content.Load<Texture2D>("sprites/menu/ortho_controller_defense");

            // Arrows are loaded after the controller textures although declared before them; the
            // order has no effect, because each Load stands alone.
            this.ArrowLeft = content.Load<Texture2D>("sprites/menu/arrow_left");
            this.ArrowRight = content.Load<Texture2D>("sprites/menu/arrow_right");
            this.ArrowUp = content.Load<Texture2D>("sprites/menu/arrow_up");
            this.ArrowDown = content.Load<Texture2D>("sprites/menu/arrow_down");

            //Help
            this.HelpDisplay = content.Load<Texture2D>("sprites/menu/help/help_display");
            // The help pages come from the help subfolder under the menu sprites.
            this.HelpSurge1 = content.Load<Texture2D>("sprites/menu/help/help_surge_1");
            this.HelpSurge2 = content.Load<Texture2D>("sprites/menu/help/help_surge_2");
            this.HelpGameplay = content.Load<Texture2D>("sprites/menu/help/help_gameplay");
            this.HelpPositions = content.Load<Texture2D>("sprites/menu/help/help_positions");
            this.HelpGoal1 = content.Load<Texture2D>("sprites/menu/help/help_goal_1");
            this.HelpGoal2 = content.Load<Texture2D>("sprites/menu/help/help_goal_2");
            this.HelpTD1 = content.Load<Texture2D>("sprites/menu/help/help_td_1");
            this.HelpTD2 = content.Load<Texture2D>("sprites/menu/help/help_td_2");
            this.HelpSubs = content.Load<Texture2D>("sprites/menu/help/help_subs");
        }
    }
}
