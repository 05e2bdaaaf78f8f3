/*
 * Loads the textures the match scene draws from, once, in the constructor, and keeps them in
 * public fields for other code to read. These cover HUD bars, the scoreboard, particles, arrows,
 * field markers, the goal crease, crowd tiles and shared player face, limb and facial-hair pieces.
 * Each field is set by exactly one ContentManager.Load call, so after construction every field
 * holds a loaded texture. If any asset is missing, Load throws and no object is produced. Nothing
 * here reloads or unloads, so the textures stay valid until the ContentManager that loaded them is
 * unloaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Quickball.GameObjects
{
    /// <summary>
    /// Plain holder with no methods besides the constructor; the fields are public and writable, so
    /// any caller may swap a texture after loading.
    /// </summary>
    public class GameSprites
    {
        /// <summary>
        /// Bar textures for the stamina and pass-power meters, plus the backdrop drawn behind the
        /// stamina bar.
        /// </summary>
        public Texture2D StaminaBar;
        public Texture2D PassPowerBar;
        public Texture2D StaminaBackground;
        
        /// <summary>
        /// The scoreboard body and the frame loaded from a separate asset for its front.
        /// </summary>
        public Texture2D Scoreboard;
        public Texture2D ScoreboardFrame;
        
        /// <summary>
        /// Texture loaded from the "particle2" asset.
        /// </summary>
        public Texture2D Particle;

        /// <summary>
        /// One arrow per direction, each from its own asset rather than a rotation of a single
        /// image; SingleArrowUp uses the asset name without a direction suffix.
        /// </summary>
        public Texture2D SingleArrowUp;
        public Texture2D SingleArrowDown;
        public Texture2D SingleArrowLeft;
        public Texture2D SingleArrowRight;

        /// <summary>
        /// MarkerArrows and MarkerCircle are generic markers; the lettered fields each load a
        /// circle-marker asset carrying the same suffix.
        /// </summary>
        public Texture2D MarkerArrows;
        public Texture2D MarkerCircle;
        public Texture2D MarkerG;
        public Texture2D MarkerSW;
        public Texture2D MarkerC;
        public Texture2D MarkerLW;
        public Texture2D MarkerRW;

        /// <summary>
        /// Crease texture taken from the field mesh folder.
        /// </summary>
        public Texture2D GoalCrease;


        /// <summary>
        /// Two crowd tiles, each paired with an "a" variant from the arena folder.
        /// </summary>
        public Texture2D Crowd1;
        public Texture2D Crowd1a;
        public Texture2D Crowd2;
        public Texture2D Crowd2a;

        /// <summary>
        /// Face textures shared by all teams, loaded from the teams/ALL folder rather than a
        /// per-team folder.
        /// </summary>
        public Texture2D FaceWhiteskinBlond;
        public Texture2D FaceWhiteskinBald;
        public Texture2D FaceWhiteskinRedhead;
        public Texture2D FaceWhiteskinBrown;
        public Texture2D FaceBlackskinHair;
        public Texture2D FaceBlackskinBald;
        public Texture2D FaceBrownskin;

        /// <summary>
        /// Arm and leg textures in two colour variants each.
        /// </summary>
        public Texture2D ArmBlack;
        public Texture2D ArmBrown;
        public Texture2D LegBlack;
        public Texture2D LegBrown;

        /// <summary>
        /// Moustache, goatee and beard sets each come in the same three colours: dark, blond and
        /// red.
        /// </summary>
        public Texture2D MoustacheDark;
        public Texture2D MoustacheBlond;
        public Texture2D MoustacheRed;

        public Texture2D GoateeDark;
        public Texture2D GoateeBlond;
        public Texture2D GoateeRed;

        public Texture2D BeardDark;
        public Texture2D BeardBlond;
        public Texture2D BeardRed;



        /// <summary>
        /// Loading happens eagerly here, so construction costs disk reads. The given ContentManager
        /// must already be able to resolve these asset names relative to its root.
        /// </summary>
        public GameSprites( ContentManager content )
        {
            // Asset names are content-relative and have no file extension.
            StaminaBar = content.Load<Texture2D>( "sprites/stamina_bar" );
            PassPowerBar = content.Load<Texture2D>( "sprites/pass_power_bar" );
            StaminaBackground = content.Load<Texture2D>( "sprites/stamina_bkg" );
            Scoreboard = content.Load<Texture2D>( "sprites/scoreboard" );
            ScoreboardFrame = content.Load<Texture2D>( "sprites/scoreboard_front_frame" );

            Particle = content.Load<Texture2D>( "sprites/particle2" );

            SingleArrowUp    = content.Load<Texture2D>( "sprites/single_arrow_marker" );
            SingleArrowDown  = content.Load<Texture2D>( "sprites/single_arrow_marker_down" );
            SingleArrowLeft  = content.Load<Texture2D>( "sprites/single_arrow_marker_left" );
            SingleArrowRight = content.Load<Texture2D>( "sprites/single_arrow_marker_right" );

            // Marker textures sit under meshes/markers even though they are loaded as plain 2D
            // textures.
            MarkerArrows = content.Load<Texture2D>( "meshes/markers/marker_white" );
            MarkerCircle = content.Load<Texture2D>( "meshes/markers/circle_marker" );
            MarkerG      = content.Load<Texture2D>( "meshes/markers/circle_marker_G" );
            MarkerSW     = content.Load<Texture2D>( "meshes/markers/circle_marker_SW" );
            MarkerC      = content.Load<Texture2D>( "meshes/markers/circle_marker_C" );
            MarkerLW     = content.Load<Texture2D>( "meshes/markers/circle_marker_LW" );
            MarkerRW     = content.Load<Texture2D>( "meshes/markers/circle_marker_RW" );

            GoalCrease = content.Load<Texture2D>( "meshes/field/crease2" );

            Crowd1 = content.Load<Texture2D>( "meshes/field/arena/stadium_tile_1_s" );
            Crowd1a = content.Load<Texture2D>( "meshes/field/arena/stadium_tile_1a_s" );
            Crowd2 = content.Load<Texture2D>( "meshes/field/arena/stadium_tile_2_s" );
            Crowd2a = content.Load<Texture2D>( "meshes/field/arena/stadium_tile_2a_s" );

            // Some field names differ from their asset names, for example FaceWhiteskinBrown loads
            // "whiteskin_brownhair".
            FaceWhiteskinBlond = content.Load<Texture2D>( "teams/ALL/whiteskin_blond" );
            FaceWhiteskinBald = content.Load<Texture2D>( "teams/ALL/whiteskin_bald" );
            FaceWhiteskinRedhead = content.Load<Texture2D>( "teams/ALL/whiteskin_redhead" );
            FaceWhiteskinBrown = content.Load<Texture2D>( "teams/ALL/whiteskin_brownhair" );
            FaceBlackskinHair = content.Load<Texture2D>( "teams/ALL/blackskin_hair" );
            FaceBlackskinBald = content.Load<Texture2D>( "teams/ALL/blackskin_bald" );
            FaceBrownskin = content.Load<Texture2D>( "teams/ALL/brownskin" );

            ArmBlack = content.Load<Texture2D>( "teams/ALL/arm_black" );
            ArmBrown = content.Load<Texture2D>( "teams/ALL/arm_brown" );
            LegBlack = content.Load<Texture2D>( "teams/ALL/leg_black" );
            LegBrown = content.Load<Texture2D>( "teams/ALL/leg_brown" );

            MoustacheDark = content.Load<Texture2D>( "teams/ALL/moustache_dark" );
            MoustacheBlond = content.Load<Texture2D>( "teams/ALL/moustache_blond" );
            MoustacheRed = content.Load<Texture2D>( "teams/ALL/moustache_red" );

            GoateeDark = content.Load<Texture2D>( "teams/ALL/goatee_dark" );
            GoateeBlond = content.Load<Texture2D>( "teams/ALL/goatee_blond" );
            GoateeRed = content.Load<Texture2D>( "teams/ALL/goatee_red" );

            BeardDark = content.Load<Texture2D>( "teams/ALL/beard_dark" );
            BeardBlond = content.Load<Texture2D>( "teams/ALL/beard_blond" );
            BeardRed = content.Load<Texture2D>( "teams/ALL/beard_red" );
        }


    }
}
