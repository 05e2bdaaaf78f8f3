/*
 * Menu of league information for one league instance: league leaders, schedule, the two conference
 * playoff races, and an AI skill setting. The AI skill is edited through the shared game settings
 * rather than directly: the constructor copies the league's skill into the GS_LeagueAISkill
 * setting, the MenuSetting reads and changes that setting, and OnCancel writes it back into the
 * league. The menu entries open their screens on top of this one through the screen manager, while
 * B leaving the menu also tells the calling league home screen to update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PlatformUtil;
using PlatformUtil.Menu.Manager;
using PlatformUtil.Menu.Screens;
using Quickball.LeagueObjects;
using Quickball.AI;

namespace Quickball.Menus
{
    public class LeagueInfoMenu : MenuScreen
    {
        private LeagueInstance _li;
        /// <summary>
        /// Home screen that opened this menu; it is told to update when the player backs out with
        /// B.
        /// </summary>
        private LeagueHomeScreen _callingScreen;

        public LeagueInfoMenu(LeagueInstance leagueInstance, LeagueHomeScreen callingScreen)
            : base(leagueInstance.Name + ": " + GameResources.LeagueInfo)
        {

            _li = leagueInstance;
            _callingScreen = callingScreen;
            // Seeds the shared setting with the league's current skill so the AI Skill entry
            // starts at the league's value.
            QuickballGame.getInstance().Settings.setIntSetting(GameResources.GS_LeagueAISkill, (int)_li.AISkill);

            MenuEntry leagueLeadersEntry = new MenuEntry(GameResources.LeagueLeadersEntry);
            MenuEntry scheduleEntry = new MenuEntry(GameResources.ScheduleEntry);
            MenuEntry alphaPlayoffRaceEntry = new MenuEntry(GameResources.AlphaPlayoffRace);
            MenuEntry betaPlayoffRaceEntry = new MenuEntry(GameResources.BetaPlayoffRace);
            // Reads its initial value from the setting written just above, so that write must come
            // first.
            MenuSetting aiSkillSetting = new MenuSetting("AI Skill",
                QuickballGame.getInstance().Settings.getSetting(GameResources.GS_LeagueAISkill), 1, false);

            leagueLeadersEntry.Comment = GameResources.LeagueLeadersEntryComment;
            scheduleEntry.Comment = GameResources.ScheduleEntryComment;
            alphaPlayoffRaceEntry.Comment = GameResources.AlphaPlayoffRaceComment;
            betaPlayoffRaceEntry.Comment = GameResources.BetaPlayoffRaceComment;
            aiSkillSetting.Comment = "Change the difficulty of the league";

            // Entries are placed in a column at X 150, 90 pixels apart from Y 380 to 740.
            leagueLeadersEntry.Position = new Vector2(150, 380);
            scheduleEntry.Position = new Vector2(150, 470);
            alphaPlayoffRaceEntry.Position = new Vector2(150, 560);
            betaPlayoffRaceEntry.Position = new Vector2(150, 650);
            aiSkillSetting.Position = new Vector2(150, 740);

            leagueLeadersEntry.Selected += launchLeagueLeadersScreen;
            scheduleEntry.Selected += launchScheduleScreen;
            alphaPlayoffRaceEntry.Selected += launchAlphaPlayoffRaceScreen;
            betaPlayoffRaceEntry.Selected += launchBetaPlayoffRaceScreen;

            // Add order sets the menu's navigation order, top to bottom.
            MenuEntries.Add(leagueLeadersEntry);
            MenuEntries.Add(scheduleEntry);
            MenuEntries.Add(alphaPlayoffRaceEntry);
            MenuEntries.Add(betaPlayoffRaceEntry);
            MenuEntries.Add(aiSkillSetting);
            CommentPosition = QuickballGame.DEFAULT_MENU_COMMENT_POS;
            _titlePosition = QuickballGame.DEFAULT_MENU_TITLE_POS;
        }

        public override void HandleInput(PlatformUtil.InputProcessor input)
        {
            // The button hints are reset to Select/Back on every input pass, so they return after
            // a child screen has changed them.
            QuickballGame.getInstance().ScreenManager.ButtonOverlay.
                setMessages(StandardMessages.SELECT_BACK);
                               
            // B is handled here and not passed to base; every other input goes to the base menu
            // handling.
            if (input.isNewButtonDown(Buttons.B))
            {
                ScreenManager.playAmbientSound("TWO_TONES_5");
                _callingScreen.updateScreen();
                OnCancel();
            }
            else
                base.HandleInput(input);
        }

        /// <summary>
        /// Copies the possibly edited setting back into the league as an AgentSkill, then exits
        /// through the base cancel.
        /// </summary>
        protected override void OnCancel()
        {
            _li.AISkill = (AgentSkill)QuickballGame.getInstance().Settings.getIntSetting(GameResources.GS_LeagueAISkill);
            base.OnCancel();
        }

        private void launchLeagueLeadersScreen(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new StatsScreen(_li, -1));
        }

        private void launchScheduleScreen(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new ScheduleScreen(_li));
        }

        private void launchAlphaPlayoffRaceScreen(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new PlayoffRaceMenu(_li, LeagueObjects.Conference.ONE));
        }

        private void launchBetaPlayoffRaceScreen(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new PlayoffRaceMenu(_li, LeagueObjects.Conference.TWO));
        }
    }
}
