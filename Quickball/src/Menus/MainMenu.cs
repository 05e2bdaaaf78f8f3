using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using PlatformUtil.Menu.Manager;
using PlatformUtil.Menu.Screens;
using Quickball.LeagueObjects;

namespace Quickball.Menus
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    public class MainMenu : MenuScreen
    {
        private const int ROW_HEIGHT = 90;

        private const string LEAGUE_PLAY_LABEL = "League Play";

        /// <summary>
        /// 0 means show the menu, 1 means draw the loading screen this frame and 2 means start the
        /// game on the next Draw, so the loading screen is on screen before the game load begins.
        /// </summary>
        private int _launchGame;
        /// <summary>
        /// Both team indices are replaced by random picks before they are used, so these starting
        /// values never reach startNewGame.
        /// </summary>
        private int _homeTeam = 1;
        private int _visitingTeam = 0;
        private MenuEntry _unlockEntry;

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenu()
            : base(GameResources.MainMenu)
        {
            // The Exhibition entry is held in quickGameEntry and the Quick Game entry in
            // testQuickGameEntry; the handlers wired below follow the entry, not the variable
            // name.
            MenuEntry quickGameEntry = new MenuEntry(GameResources.ExhibitionGame);
            MenuEntry testQuickGameEntry = new MenuEntry(GameResources.QuickGame);
            MenuEntry leaguePlayEntry = new MenuEntry(LEAGUE_PLAY_LABEL);
            testQuickGameEntry.Comment = GameResources.QuickGameCommentXbox;
            MenuEntry exitGameEntry = new MenuEntry(GameResources.ExitGameXbox);
            MenuEntry optionsMenuEntry = new MenuEntry("Help & Options");
            MenuEntry creditsEntry = new MenuEntry("Credits");

            // Offer to unlock the full version of the game via the 
            // Xbox Live Marketplace.
            if (Guide.IsTrialMode)
            {
                _unlockEntry = new MenuEntry("Purchase Full Version");
                _unlockEntry.Comment = "Purchase the full version of this game";
                _unlockEntry.Selected += OnUnlock;
            }

            quickGameEntry.Comment = GameResources.ExhibitionGameComment;
            leaguePlayEntry.Comment = GameResources.LeaguePlayComment;
            optionsMenuEntry.Comment = GameResources.OptionsComment;
            exitGameEntry.Comment = GameResources.ExitGameComment;
            creditsEntry.Comment = "Meet the people responsible for the NAQL";

            quickGameEntry.Selected += ExhibitionGameEntrySelected;
            testQuickGameEntry.Selected += QuickGameEntrySelected;
            leaguePlayEntry.Selected += LeagueEntrySelected;
            optionsMenuEntry.Selected += OptionsEntrySelected;
            exitGameEntry.Selected += OnExit;
            creditsEntry.Selected += CreditsEntrySelected;

            // Entries are stacked from y = 330 in steps of ROW_HEIGHT: 330, 420, 510, 600, 690,
            // 780, and 870 for the unlock entry.
            int rowPosition = 330;
            quickGameEntry.Position = new Vector2(150, rowPosition);
            rowPosition += ROW_HEIGHT;
            testQuickGameEntry.Position = new Vector2(150, rowPosition);
            rowPosition += ROW_HEIGHT;
            leaguePlayEntry.Position = new Vector2(150, rowPosition);
            rowPosition += ROW_HEIGHT;
            optionsMenuEntry.Position = new Vector2(150, rowPosition);
            rowPosition += ROW_HEIGHT;
            creditsEntry.Position = new Vector2(150, rowPosition);
            rowPosition += ROW_HEIGHT;
            exitGameEntry.Position = new Vector2(150, rowPosition);

            if (Guide.IsTrialMode)
            {
                rowPosition += ROW_HEIGHT;
                _unlockEntry.Position = new Vector2(150, rowPosition);
            }

            // Add order sets the selection order, and it matches the on-screen order given by the
            // positions above.
            MenuEntries.Add(quickGameEntry);
            MenuEntries.Add(testQuickGameEntry);
            MenuEntries.Add(leaguePlayEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(creditsEntry);
            MenuEntries.Add(exitGameEntry);
            if (Guide.IsTrialMode)
            {
                MenuEntries.Add(_unlockEntry);
            }

            _titlePosition = QuickballGame.DEFAULT_MENU_TITLE_POS;
            // Reset so a rebuilt menu never starts a game on its first Draw.
            _launchGame = 0;

            _overlayData = new PlatformUtil.ButtonOverlayData();
            _overlayData.StrButtonA = "Select";
        }

        private void QuickGameEntrySelected(object sender, EventArgs e)
        {
            // Only sets the state; Draw then does the team pick, the loading screen and the launch
            // over the next two frames.
            _launchGame = 1;
        }

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        private void ExhibitionGameEntrySelected(object sender, EventArgs e)
        {
            // A null LeagueInstance goes to the team select screen when the game is not played
            // inside a league.
            ScreenManager.AddScreen(new TeamSelectScreen(QuickballGame.getInstance().League, (LeagueInstance)null));
        }

        /// <summary>
        /// Event handler for when the Live menu entry is selected.
        /// </summary>
        private void LiveMenuEntrySelected(object sender, EventArgs e)
        {
            CreateOrFindSession(NetworkSessionType.PlayerMatch);
        }


        /// <summary>
        /// Event handler for when the System Link menu entry is selected.
        /// </summary>
        private void SystemLinkMenuEntrySelected(object sender, EventArgs e)
        {
            CreateOrFindSession(NetworkSessionType.SystemLink);
        }

        private void LeagueEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new LeagueScreen());
        }

        void CreateOrFindSession(NetworkSessionType sessionType)
        {
        }


        /// <summary>
        /// Asks the user whether they want to exit the program.
        /// </summary>
        protected void OnExit(object sender, EventArgs e)
        {
            ConfirmationDialog cMessageBox = new ConfirmationDialog(
                    GameResources.QuitGameConfirmationMessage, "Exit", false);

            cMessageBox.Accepted += ConfirmExitMessageBoxAccepted;


            ScreenManager.AddScreen(cMessageBox);
        }

        /// <summary>
        /// When the user is ready to exit the game, this is the real exit function. 
        /// </summary>
        private void ConfirmExitMessageBoxAccepted(object sender, EventArgs e)
        {
            QuickballGame.getInstance().exitGame();
        }

        /// <summary>
        /// Left empty so that backing out of the main menu does nothing; leaving goes only through
        /// the Exit entry and its confirmation.
        /// </summary>
        protected override void OnCancel()
        {
        }

        /// <summary>
        /// Updates the state of the trial offer.
        /// </summary>
        public override void Update(GameTime gameTime,
                                          bool otherScreenHasFocus,
                                          bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The purpose of allowing the player to play during the trial
            // is to get that one purchase. If the player is buying the full
            // version of the game, they already own it, so is useless to
            // even offer them the chance to buy it again.
            if (!Guide.IsTrialMode && _unlockEntry != null)
            {
                // This removes the entry from the menu.
                MenuEntries.Remove(_unlockEntry);
                // Keeps the selection within range after the last entry is removed; with the
                // unlock entry selected, index 6 becomes 5.
                _selectedEntry = Math.Min(_selectedEntry, MenuEntries.Count - 1);
                // Cleared so the removal runs only once.
                _unlockEntry = null;
            }
        }
        /// <summary>
        /// Draws the main menu screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (_launchGame == 2)
            {
                // Controls come from the pad that last pressed a button, so the player who chose
                // Quick Game gets the default controls.
                QuickballGame.getInstance().startNewGame((TeamNames)_visitingTeam, (TeamNames)_homeTeam, QuickballGame.getInstance().getDefaultControls(this.ScreenManager.InputProcessor.LastButtonPressPlayer), null);
                // Back to the menu state, so no second game is started on the next Draw.
                _launchGame = 0;
            }
            else if (_launchGame == 1)
            {
                // Next(24) returns 0 to 23, one for each value cast to TeamNames. The loop redraws
                // the home team until it differs from the visiting team.
                _visitingTeam = QuickballGame.getInstance().Random.Next(24);
                do
                {
                    _homeTeam = QuickballGame.getInstance().Random.Next(24);
                } while (_homeTeam == _visitingTeam);

                SpriteBatch sb = ScreenManager.SpriteBatch;
                // The menu is not drawn in this frame, so only the loading screen shows. The
                // launch is left to the next Draw so this frame is presented first.
                sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);

                LoadingScreen.Draw(ScreenManager.SpriteBatch, (TeamNames)_visitingTeam, (TeamNames)_homeTeam, "Exhibition");

                // Called before End so that no overlay messages appear on the loading frame.
                base.ScreenManager.clearOverlayMessagesTemp();

                sb.End();

                _launchGame = 2;
            }
            else
            {
                base.Draw(gameTime);
            }
        }

        /// <summary>
        /// Event handler for when the Unlock menu entry is 
        /// selected.
        /// </summary>
        protected void OnUnlock(object sender, EventArgs e)
        {
            SignedInGamer gamer = QuickballGame.getInstance().getGamer(this.ScreenManager.InputProcessor.LastButtonPressPlayer);
            if (gamer == null)
            {
                // No gamer on the last-used pad, so the sign-in guide opens first; the player has
                // to pick Purchase again after signing in.
                Guide.ShowSignIn(4, true);
            }
            else if (gamer.IsSignedInToLive)
            {
                // The marketplace opens for the pad that made the selection, since the purchase
                // belongs to that profile.
                Guide.ShowMarketplace(this.ScreenManager.InputProcessor.LastButtonPressPlayer);
            }
            else
            {
                // If the player is not signed into Xbox Live, display a message
                // box informing them that they must be signed in to unlock the
                // full version of the game.
                MessageDialog messageBox = new MessageDialog("You must be signed in to Xbox Live to purchase the full version.");
                ScreenManager.AddScreen(messageBox);
            }
        }



        protected void OptionsEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenu());
        }

        protected void CreditsEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new CreditsScreen());
        }


    }
}
