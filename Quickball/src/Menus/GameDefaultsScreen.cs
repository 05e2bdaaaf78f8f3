/*
 * Builds the Game Defaults menu from five settings. Each MenuSetting is bound to a value read from
 * the shared SettingsLibrary by a GameResources key and is given a fixed position and a comment.
 * The entries are then added to MenuEntries, and the title, comment position and A/B button hints
 * are set.
 */
using Microsoft.Xna.Framework;
using PlatformUtil;
using PlatformUtil.Menu.Manager;
using PlatformUtil.Menu.Screens;
using PlatformUtil.Settings;

namespace Quickball.Menus
{
    public class GameDefaultsScreen : MenuScreen
    {
        /// <summary>
        /// The X value of the menu settings
        /// </summary>
        private const int SETTING_X = 150;

        /// <summary>
        /// A read-only instance of the settings library
        /// </summary>
        private SettingsLibrary _settings;

        /// <summary>
        /// Initialize a new instance of the Game Defaults Menu
        /// </summary>
        public GameDefaultsScreen(SettingsLibrary settings) :
            base("GAME DEFAULTS")
        {
            // keep a reference to the settings
            _settings = settings;

            // prepare the entries
            MenuEntry ai = new MenuSetting("Difficulty",
                _settings.getSetting(GameResources.GS_AISkill), 
                1f, false);
            MenuEntry periodLength = new MenuSetting(GameResources.PeriodLength,
                _settings.getSetting(GameResources.GS_PeriodLength), 
                1f, false);
            // Created second, but its position and the order it is added both put it last on
            // screen.
            MenuEntry inGameStats = new MenuSetting(GameResources.InGameStats,
                _settings.getSetting(GameResources.GS_InGameStats), 0f, false);
            MenuEntry subs = new MenuSetting(GameResources.Substitutions,
                _settings.getSetting(GameResources.GS_Subs), 0f, false);
            MenuEntry camera = new MenuSetting("Camera Angle",
                _settings.getSetting(GameResources.GS_CameraStyle), 1f, false);

            // assign positions
            ai.Position = new Vector2(SETTING_X, 380);
            // Entries sit 90 pixels apart at the same X, from 380 down to 740.
            periodLength.Position = new Vector2(SETTING_X, 470);
            subs.Position = new Vector2(SETTING_X, 560);
            camera.Position = new Vector2(SETTING_X, 650);
            inGameStats.Position = new Vector2(SETTING_X, 740);
            
            //assign comments
            ai.Comment = "Default skill of all AI controlled players";
            periodLength.Comment = "Length (in minutes) of each period.";
            subs.Comment = "Do players get tired and require substitutions?";
            camera.Comment = "The default angle of the camera.";
            inGameStats.Comment = "Display random player stats during the game?";

            // add the entries
            MenuEntries.Add(ai);
            // Added in the same order as their Y positions, so the list order matches the
            // on-screen order from top to bottom.
            MenuEntries.Add(periodLength);
            MenuEntries.Add(subs);
            MenuEntries.Add(camera);
            MenuEntries.Add(inGameStats);

            // display coordinates
            _titlePosition = QuickballGame.DEFAULT_MENU_TITLE_POS;
            // Uses the shared title and comment positions so this screen lines up with the other
            // menus.
            CommentPosition = QuickballGame.DEFAULT_MENU_COMMENT_POS;

            // bottom overlay
            _overlayData = new ButtonOverlayData();
            // Only the A and B hints are filled in; the labels describe what those buttons do on
            // this screen.
            _overlayData.StrButtonA = "Change Setting";
            _overlayData.StrButtonB = "Back";
        }

    }
}
