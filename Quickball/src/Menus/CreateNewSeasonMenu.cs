/*
 * Collects the settings for a new season and starts it. The season name is typed through the Guide
 * keyboard dialog, whose async callback validates it and, on failure, clears it and shows a
 * message dialog. Update enables the create entry each frame only while the name is non-empty.
 * Choosing create clears the league's season stats, builds a LeagueInstance from the player count,
 * AI skill and period length in the settings library, and pushes a team select screen. Draw shows
 * the current name under its entry.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using PlatformUtil;
using PlatformUtil.Menu;
using PlatformUtil.Menu.Manager;
using PlatformUtil.Menu.Screens;
using PlatformUtil.Settings;
using Quickball.AI;
using Quickball.LeagueObjects;

namespace Quickball.Menus
{
    public class CreateNewSeasonMenu : MenuScreen
    {
        #region Fields
        private string _seasonName;

        private SettingsLibrary _settings;

        private MenuEntry _createLeagueEntry;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public CreateNewSeasonMenu()
            : base(GameResources.CreateLeagueScreenTitle)
        {
            _seasonName = string.Empty;
            // The three MenuSetting entries are built on settings from this library, and
            // LaunchTeamSelect reads the values back from it.
            _settings = QuickballGame.getInstance().Settings;

            MenuEntry seasonNameEntry = new MenuEntry(GameResources.SeasonName + ":");
            MenuSetting leaguePlayers = new MenuSetting(GameResources.LeaguePlayers, _settings.getSetting(GameResources.GS_LeaguePlayers), 1f, false);
            MenuSetting AISkill = new MenuSetting(GameResources.AISkill, _settings.getSetting(GameResources.GS_LeagueAISkill), 1f, false);
            MenuSetting periodLength = new MenuSetting(GameResources.PeriodLength, _settings.getSetting(GameResources.GS_PeriodLength), 1f, false);
            _createLeagueEntry = new MenuEntry(GameResources.CreateLeague);

            seasonNameEntry.Comment = "Please enter the filename used to identify this season.";
            leaguePlayers.Comment = GameResources.LeaguePlayersComment;
            AISkill.Comment = GameResources.AISkillComment;
            _createLeagueEntry.Comment = GameResources.CreateLeagueComment;

            seasonNameEntry.Selected += LaunchNameDialog;
            _createLeagueEntry.Selected += LaunchTeamSelect;

            // Entries are spaced 90 apart vertically, with a 180 gap after the name entry that
            // leaves room for the name drawn at Y 390.
            seasonNameEntry.Position = new Vector2(150, 360);
            leaguePlayers.Position = new Vector2(150, 540);
            AISkill.Position = new Vector2(150, 630);
            periodLength.Position = new Vector2(150, 720);
            _createLeagueEntry.Position = new Vector2(150, 810);

            MenuEntries.Add(seasonNameEntry);
            MenuEntries.Add(leaguePlayers);
            MenuEntries.Add(AISkill);
            MenuEntries.Add(periodLength);
            MenuEntries.Add(_createLeagueEntry);
            // Create starts disabled; Update enables it once a name exists.
            _createLeagueEntry.Enabled = false;

            CommentPosition = new Vector2(420, 930);
            _titlePosition = QuickballGame.DEFAULT_MENU_TITLE_POS;
            _overlayData = new ButtonOverlayData();
            _overlayData.StrButtonA = "Select";
            _overlayData.StrButtonB = "Back";
        }

        private void LaunchNameDialog(object sender, EventArgs e)
        {
            // Pre-fills the keyboard dialog with the current name so it can be edited, or leaves
            // it empty if none is set.
            string prevName = string.Empty;

            if (!string.IsNullOrEmpty(_seasonName))
            {
                prevName = _seasonName;
            }

            // The dialog is tied to the player who last pressed a button, and the result arrives
            // later in updateSeasonName.
            Guide.BeginShowKeyboardInput(ScreenManager.InputProcessor.LastButtonPressPlayer,
                                            GameResources.SeasonName,
                                            GameResources.SeasonNameComment,
                                            prevName,
                                            new AsyncCallback(updateSeasonName), "GetNewSeasonName"
                                            );
        }

        /// <summary>
        /// Updates the season name field
        /// </summary>
        /// <param name="result"></param>
        private void updateSeasonName(IAsyncResult result)
        {
            _seasonName = Guide.EndShowKeyboardInput(result);

            // A name over 24 characters, or one that checkString rejects, is reset to empty and a
            // message dialog explains why; a 25-character name, for example, is dropped. A null
            // result skips the length test and goes to checkString.
            if (_seasonName != null && _seasonName.Length > 24)
            {
                _seasonName = string.Empty;
                ScreenManager.AddScreen(new MessageDialog("The maximum length season name is 24 characters."));
            }
            else if (!QuickballGame.getInstance().checkString(_seasonName))
            {
                _seasonName = string.Empty;
                ScreenManager.AddScreen(new MessageDialog("Only letters, numbers and spaces are allowed."));
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Recomputed each frame, so clearing the name in the callback also disables create.
            _createLeagueEntry.Enabled = !string.IsNullOrEmpty(_seasonName);
        }

        private void LaunchTeamSelect(object sender, EventArgs e)
        {
            League l = QuickballGame.getInstance().League;
            // Season stats on the shared League are cleared before the new LeagueInstance is built
            // on it.
            l.clearPlayerSeasonStats();

            // The stored AI skill integer is cast straight to AgentSkill.
            LeagueInstance li = new LeagueInstance(l, _settings.getIntSetting(GameResources.GS_LeaguePlayers), (AgentSkill)_settings.getIntSetting(GameResources.GS_LeagueAISkill));
            li.Name = _seasonName;
            li.PeriodLength = _settings.getIntSetting(GameResources.GS_PeriodLength);

            ScreenManager.AddScreen(new TeamSelectScreen(l, li));
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws the options screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // The name is drawn in its own sprite batch with the screen's scale matrix, and only
            // when checkStringFont accepts it for the menu font. It sits at Y 390, just under its
            // entry at 360.
            if (_seasonName != null)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);

                if (QuickballGame.getInstance().checkStringFont(ScreenManager.Font, _seasonName))
                {
                    drawText(ScreenManager.SpriteBatch, ScreenManager.Font, _seasonName, new Vector2(150, 390), Color.White, true);
                }

                spriteBatch.End();
            }
        }
        #endregion
    }
}
