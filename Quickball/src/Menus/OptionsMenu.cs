/*
 * Builds the options menu with entries for controls, two tutorials, help, game defaults and audio,
 * each wired to its own handler. The defaults, audio and controls entries push their own screens.
 * How To Play assembles a framed instructions screen with images. A tutorial entry only records
 * which tutorial was picked. Draw then shows a loading screen on one pass and calls startTutorial
 * on the next, so the loading screen is displayed before the tutorial starts.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using PlatformUtil;
using PlatformUtil.GUI;
using PlatformUtil.Menu.Manager;
using PlatformUtil.Menu.Screens;
using PlatformUtil.Settings;
using Quickball.GameObjects;

namespace Quickball.Menus
{
    public class OptionsMenu : MenuScreen
    {
        /// <summary>
        /// The tutorial picked by a menu entry, or NONE. Any other value makes Draw replace the
        /// menu with the loading screen.
        /// </summary>
        private TutorialState _startTutorial;
        /// <summary>
        /// Set after the loading screen has been drawn once, so the following Draw launches the
        /// tutorial.
        /// </summary>
        private bool _launchTutorial;
        #region Constructor
        public OptionsMenu()
            : base("OPTIONS")
        {
            // Create menu entries
            MenuEntry tutorialEntry = new MenuEntry(GameResources.Tutorial1);
            MenuEntry tutorial2Entry = new MenuEntry(GameResources.Tutorial2);
            MenuEntry howToPlayEntry = new MenuEntry("How To Play");
            MenuEntry gameDefaultsEntry = new MenuEntry("Game Defaults");
            MenuEntry audioOptionEntry = new MenuEntry("Audio");
            MenuEntry controlsOptionsEntry = new MenuEntry("Controls");

            // set menu entry positions
            tutorialEntry.Position = new Vector2(150f, 420);
            tutorial2Entry.Position = new Vector2(150f, 510);
            howToPlayEntry.Position = new Vector2(150f, 600);
            gameDefaultsEntry.Position = new Vector2(150f, 690);
            audioOptionEntry.Position = new Vector2(150f, 780);
            // Controls sits above the other entries at y 330 and is added first, so list order
            // follows the on-screen order. The remaining entries run 90 pixels apart from y 420
            // down.
            controlsOptionsEntry.Position = new Vector2(150f, 330);

            // set menu entry comments
            tutorialEntry.Comment = GameResources.Tutorial1Comment;
            tutorial2Entry.Comment = GameResources.Tutorial2Comment;
            howToPlayEntry.Comment = "Learn how to play Quickball";
            gameDefaultsEntry.Comment = "Set up default settings";
            audioOptionEntry.Comment = "Set audio levels";
            controlsOptionsEntry.Comment = "View the game controls";

            // hook up menu event handlers
            tutorialEntry.Selected += Tutorial1EntrySelected;
            tutorial2Entry.Selected += Tutorial2EntrySelected;
            howToPlayEntry.Selected += HowToPlayEntrySelected;
            gameDefaultsEntry.Selected += GameDefaultsEntrySelected;
            audioOptionEntry.Selected += AudioOptionsEntrySelected;
            controlsOptionsEntry.Selected += ControlsOptionsEntrySelected;

            // Add entries to the menu
            MenuEntries.Add(controlsOptionsEntry);
            MenuEntries.Add(tutorialEntry);
            MenuEntries.Add(tutorial2Entry);
            MenuEntries.Add(howToPlayEntry);
            MenuEntries.Add(gameDefaultsEntry);
            MenuEntries.Add(audioOptionEntry);

            // set menu properties
            _titlePosition = QuickballGame.DEFAULT_MENU_TITLE_POS;
            CommentPosition = QuickballGame.DEFAULT_MENU_COMMENT_POS;

            _overlayData = new ButtonOverlayData();
            _overlayData.StrButtonA = "Select";
            _overlayData.StrButtonB = "Back";
            _launchTutorial = false;
            _startTutorial = TutorialState.NONE;
        }
        #endregion
        #region Event Handler
        protected void GameDefaultsEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new GameDefaultsScreen(QuickballGame.getInstance().Settings));
        }
        protected void AudioOptionsEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new AudioMenu(QuickballGame.getInstance().Settings));
        }
        protected void ControlsOptionsEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new ControllerLayoutScreen());
        }

        protected void Tutorial1EntrySelected(object sender, EventArgs e)
        {
            // Only records the choice; the tutorial is started later from Draw.
            _startTutorial = TutorialState.GAMEPLAY;
        }

        protected void Tutorial2EntrySelected(object sender, EventArgs e)
        {
            _startTutorial = TutorialState.SCORING;
        }

        protected void HowToPlayEntrySelected(object sender, EventArgs e)
        {
            QuickballGame game = QuickballGame.getInstance();
            // The frame spans 1600 x 800 from (150, 180). The instructions text area at (176,
            // 206), 1548 x 420, sits 26 pixels inside it.
            GUIFrame guiFrame = new GUIFrame(game, ScreenManager.SpriteBatch,
                new Rectangle(150, 180, 1600, 800));
            guiFrame.initialize(game.AppSprites.BarNW,
                game.AppSprites.BarNE,
                game.AppSprites.BarSW,
                game.AppSprites.BarSE,
                game.AppSprites.BarHoriz,
                game.AppSprites.BarHoriz,
                game.AppSprites.BarVert,
                game.AppSprites.BarVert,
                game.AppSprites.BlackSquare);

            // add help text and images
            InstructionsScreen helpScreen = new InstructionsScreen(game,
                game.SpriteBatch, game.MenuFontTiny,
                "How To Play Quickball", game.HelpText,
                new Rectangle(176, 206, 1548, 420), guiFrame);
            // Numbers 2, 5 and 6 each carry two images, placed side by side in RECT_1 at x 80 and
            // RECT_2 at x 850. The other numbers use the large or centred rectangle.
            helpScreen.addImage(1, game.MenuSprites.HelpDisplay, HELP_IMAGE_RECT_LARGE);
            helpScreen.addImage(2, game.MenuSprites.HelpSurge1, HELP_IMAGE_RECT_1);
            helpScreen.addImage(2, game.MenuSprites.HelpSurge2, HELP_IMAGE_RECT_2);
            helpScreen.addImage(3, game.MenuSprites.HelpGameplay, HELP_IMAGE_RECT_CENTER);
            helpScreen.addImage(4, game.MenuSprites.HelpPositions, HELP_IMAGE_RECT_CENTER);
            helpScreen.addImage(5, game.MenuSprites.HelpGoal1, HELP_IMAGE_RECT_1);
            helpScreen.addImage(5, game.MenuSprites.HelpGoal2, HELP_IMAGE_RECT_2);
            helpScreen.addImage(6, game.MenuSprites.HelpTD1, HELP_IMAGE_RECT_1);
            helpScreen.addImage(6, game.MenuSprites.HelpTD2, HELP_IMAGE_RECT_2);
            helpScreen.addImage(7, game.MenuSprites.HelpSubs, HELP_IMAGE_RECT_CENTER);
            
            // show the help screen
            ScreenManager.AddScreen(helpScreen);
        }
        #endregion
        #region Draw
        public override void Draw(GameTime gameTime)
        {
            // if we are starting a tutorial, then do not
            // draw the menu
            if (_launchTutorial)
            {
                QuickballGame game = QuickballGame.getInstance();
                game.startTutorial(_startTutorial);
                // Resetting both fields returns Draw to the normal menu when this screen is drawn
                // again.
                _startTutorial = TutorialState.NONE;
                _launchTutorial = false;
            }
            else if (_startTutorial != TutorialState.NONE)
            {
                ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                    null, null, null, null,
                    _mtxSpriteScale);
                // The tutorial loading screen always shows the same two teams with the title
                // Tutorial.
                LoadingScreen.Draw(ScreenManager.SpriteBatch, LeagueObjects.TeamNames.SAN_FRANCISCO, LeagueObjects.TeamNames.NEW_YORK, "Tutorial");
                ScreenManager.clearOverlayMessagesTemp();
                ScreenManager.SpriteBatch.End();
                _launchTutorial = true;
            }
            else
                base.Draw(gameTime);

        }
        #endregion
        #region Instance Fields
        /// <summary>
        /// Help image rectangles: one large one, a centred one, and a left and right pair, each of
        /// the last three 690 x 380.
        /// </summary>
        static protected readonly Rectangle HELP_IMAGE_RECT_LARGE = new Rectangle(416, 310, 816, 450);
        static protected readonly Rectangle HELP_IMAGE_RECT_CENTER = new Rectangle(480, 380, 690, 380);
        static protected readonly Rectangle HELP_IMAGE_RECT_1 = new Rectangle(80, 380, 690, 380);
        static protected readonly Rectangle HELP_IMAGE_RECT_2 = new Rectangle(850, 380, 690, 380);
        #endregion
    }
}
