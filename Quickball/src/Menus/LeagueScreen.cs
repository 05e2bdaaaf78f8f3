using System;
using PlatformUtil;
using PlatformUtil.Menu.Screens;
using PlatformUtil.Menu.Manager;
using Microsoft.Xna.Framework;

namespace Quickball.Menus
{
    /// <summary>
    /// Provides options for League Play, such as Start a New Season 
    /// and Load a Season
    /// </summary>
    public class LeagueScreen : MenuScreen
    {
        #region Constructors
        /// <summary>
        /// Default constructor.  Instantiates members
        /// </summary>
        public LeagueScreen()
            : base(GameResources.LeagueScreenTitle)
        {
            //instantiate entries
            MenuEntry newSeason = new MenuEntry(GameResources.StartNewSeason);
            // Two entries: start a new season, or load an existing one.
            MenuEntry continueSeason = new MenuEntry(GameResources.LoadSeason);            

            //assign values
            newSeason.Comment = GameResources.ExhibitionGameComment;
            continueSeason.Comment = GameResources.LeaguePlayComment;

            //add actions handlers
            newSeason.Selected += 
                new EventHandler<EventArgs>(newSeasonEntrySelected);
            // Each entry pushes its own screen through ScreenManager when selected.
            continueSeason.Selected += 
                new EventHandler<EventArgs>(loadSeasonEntrySelected);

            //assign coordinates            
            newSeason.Position = new Vector2(150, 380);
            // This uses the same X and 90-pixel spacing as the other menus.
            continueSeason.Position = new Vector2(150, 470);
            // These are the comments that get shown, because they replace the ones assigned above.
            newSeason.Comment = "Start a new season.";
            continueSeason.Comment = "Load an existing season.";

            //add to menu list
            MenuEntries.Add(newSeason);
            MenuEntries.Add(continueSeason);

            //assign display variables
            CommentPosition = QuickballGame.DEFAULT_MENU_COMMENT_POS;
            // The shared title and comment positions keep this screen consistent with the other
            // menus.
            _titlePosition = QuickballGame.DEFAULT_MENU_TITLE_POS;

            //assign bottom overlay
            _overlayData = new ButtonOverlayData();
            _overlayData.StrButtonA = "Select";
            _overlayData.StrButtonB = "Back";
        }
        #endregion

        #region Game Related Functions

        /// <summary>
        /// The newSeason function for this screen
        /// </summary>
        /// <param name="sender">Ignored</param>
        /// <param name="e">Ignored</param>
        private void newSeasonEntrySelected(object sender, EventArgs e)
        {
            // A new menu instance is built on every selection, so nothing carries over from an
            // earlier visit.
            ScreenManager.AddScreen(new CreateNewSeasonMenu());
        }

        /// <summary>
        /// The loadSeason function for this screen
        /// </summary>
        /// <param name="sender">Ignored</param>
        /// <param name="e">Ignored</param>
        private void loadSeasonEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new LoadLeagueScreen());
        }

        #endregion
    }
}
