/*
 * Runs the pre-game setup menu. Each connected gamepad picks the visiting team, the home team or
 * neither, and the match settings are edited here before kickoff. The constructor binds the
 * controllers that already belong to a team. Every frame, Update rereads which gamepads are
 * connected to decide whether the difficulty entry is usable and whether Start is allowed.
 * HandleInput moves unlocked controllers between the two sides and reacts to A, B and Start. After
 * Start, Draw shows a loading screen in place of the menu, and a later HandleInput starts the game
 * with the per-controller assignments.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil;
using PlatformUtil.Menu.Manager;
using PlatformUtil.Menu.Screens;
using PlatformUtil.PopupMessage;
using PlatformUtil.Settings;
using Quickball.GameObjects;
using Quickball.GraphicsObjects;
using Quickball.LeagueObjects;

namespace Quickball.Menus
{
    public class GameSetupScreen : MenuScreen
    {
        #region Constructor
        /// <summary>
        /// playerOne is bound to whichever controller last pressed a button. playerTwo, when not
        /// NONE, goes to the other of slots 0 and 1. A null league instance gives an exhibition
        /// game, which is how Draw titles it; a non-null one fixes most settings from the league.
        /// </summary>
        public GameSetupScreen(League league, TeamNames visitingTeam, TeamNames homeTeam,
            LeagueInstance li, ControlTeam playerOne, ControlTeam playerTwo, String strVisitingUser, String strHomeUser)
            : base(GameResources.GameSetup)
        {
            _league = league;
            _leagueInstance = li;

            _homeTeamName = homeTeam;
            // The TeamNames value doubles as an index into League.Teams, so it must fall within
            // that list.
            _homeTeam = _league.Teams[(int)homeTeam];

            _visitingTeamName = visitingTeam;
            _visitingTeam = _league.Teams[(int)visitingTeam];
            _controls = new ControlTeam[PlatformUtil.InputProcessor.NUM_CONTROLLERS];
            _prevControls = new ControlTeam[PlatformUtil.InputProcessor.NUM_CONTROLLERS];
            _transitionTime = new long[PlatformUtil.InputProcessor.NUM_CONTROLLERS];
            _strHomeUser = strHomeUser;
            _strVisitingUser = strVisitingUser;
            MenuSprites sprites = QuickballGame.getInstance().MenuSprites;
            _controllerIcons = new Texture2D[PlatformUtil.InputProcessor.NUM_CONTROLLERS];
            // Icons are written to slots 0 through 3 one by one, so the arrays must hold at least
            // four entries.
            _controllerIcons[0] = sprites.ControllerIconRed; 
            _controllerIcons[1] = sprites.ControllerIconBlue; 
            _controllerIcons[2] = sprites.ControllerIconYellow; 
            _controllerIcons[3] = sprites.ControllerIconGreen; 

            // Null user names become empty strings, so these fields never hold null when Draw
            // passes them to drawText.
            if (_strVisitingUser == null)
                _strVisitingUser = String.Empty;
            if (_strHomeUser == null)
                _strHomeUser = String.Empty;
            _bPressStartMsgShown = false;
            _disconnectedMessageShown = false;

            for (int index = 0; index < PlatformUtil.InputProcessor.NUM_CONTROLLERS; index++)
            {
                _controls[index] = ControlTeam.NONE;
                _prevControls[index] = ControlTeam.NONE;
                // -1 marks that no side change has happened yet. getPosition subtracts it from the
                // clock and treats the slide as finished once the clock passes the 160 ms
                // duration.
                _transitionTime[index] = -1;
            }
                
            // A locked slot stays on its side for the whole screen. Only slots left at NONE may
            // switch teams in HandleInput.
            _playerLock = new ControlTeam[InputProcessor.NUM_CONTROLLERS];

            for (int i = 0; i < InputProcessor.NUM_CONTROLLERS; ++i)
            {
                _playerLock[i] = ControlTeam.NONE;
            }

            int pIndex = PlayerHelper.getIntForPlayerIndex(QuickballGame.getInstance().InputProcessor.LastButtonPressPlayer);

            // This is stored even when playerOne is NONE, which leaves that slot unlocked and free
            // to choose.
            _playerLock[pIndex] = playerOne;

            if (_playerLock[pIndex] != ControlTeam.NONE)
            {
                _controls[pIndex] = playerOne;
                _prevControls[pIndex] = playerOne;
            }

            if (playerTwo != ControlTeam.NONE)
            {
                // Player two takes slot 1 when player one is on slot 0, and slot 0 otherwise. For
                // example, if player one last pressed on slot 2, player two is placed on slot 0.
                if (pIndex == 0)
                    pIndex = 1;
                else
                    pIndex = 0;

                _playerLock[pIndex] = playerTwo;
                _controls[pIndex] = playerTwo;
                _prevControls[pIndex] = playerTwo;
            }
            
            _settings = QuickballGame.getInstance().Settings;

            // Create our menu entries.
            _aiEntry = new MenuSetting("Difficulty", _settings.getSetting(GameResources.GS_AISkill), 1);
            MenuSetting periodLengthEntry = new MenuSetting(GameResources.PeriodLength, _settings.getSetting(GameResources.GS_PeriodLength), 1);
            MenuSetting subsEntry = new MenuSetting(GameResources.Substitutions, _settings.getSetting(GameResources.GS_Subs), 0);
            MenuSetting statsEntry = new MenuSetting(GameResources.InGameStats, _settings.getSetting(GameResources.GS_InGameStats), 0);

            // All four settings share x 1050, the value of SETTING_X, and sit 90 pixels apart
            // vertically from y 200.
            _aiEntry.Position = new Vector2(1050f, 200f);
            periodLengthEntry.Position = new Vector2(1050f, 290f);
            subsEntry.Position = new Vector2(1050f, 380f);
            statsEntry.Position = new Vector2(1050f, 470f);

            // With a league instance, difficulty and period length come from the league and
            // substitutions are forced on. Those three entries are disabled; only the in-game
            // stats entry is left as loaded from settings.
            if (_leagueInstance != null)
            {
                _aiEntry.Enabled = false;
                periodLengthEntry.Enabled = false;
                subsEntry.Enabled = false;
                _aiEntry.Setting.setIntValue((int)_leagueInstance.AISkill);
                periodLengthEntry.Setting.setIntValue(_leagueInstance.PeriodLength);
                subsEntry.Setting.setBoolValue(true);
            }

            // Insertion order fixes the indices. Difficulty is index 0, which Update relies on
            // when it moves the selection off that entry, and handleSettingEntryInput casts each
            // entry to MenuSetting.
            MenuEntries.Add(_aiEntry);
            MenuEntries.Add(periodLengthEntry);
            MenuEntries.Add(subsEntry);
            MenuEntries.Add(statsEntry);

            _launchGame = false;

            // StrButtonStart is set or cleared later by checkStartReady as the start conditions
            // change.
            _overlayData = new ButtonOverlayData();
            _overlayData.StrButtonA = "Change Setting";
            _overlayData.StrButtonB = "Cancel";
        }
        #endregion
        #region Control Handling
        /// <summary>
        /// Returns true if any controller slot is locked to the given team. Passing NONE returns
        /// true whenever at least one slot is unlocked.
        /// </summary>
        public bool isTeamLocked(ControlTeam team)
        {
            for (int index = 0; index < InputProcessor.NUM_CONTROLLERS; index++)
            {
                if (_playerLock[index] == team)
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Each call rebuilds which sides have a controller. Disconnected controllers drop to NONE.
        /// Connected locked ones snap back to their locked side. Connected unlocked ones keep their
        /// current choice.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Gather information about controls:
            //  Which teams are taken      
            bool bVisiting = false;
            bool bHome = false;
            for (int index = 0; index < InputProcessor.NUM_CONTROLLERS; index++)
            {
                PlayerIndex player = PlayerHelper.getPlayerIndexForInt(index);
                GamePadState gamepad = GamePad.GetState(player);

                if (!gamepad.IsConnected)
                {
                    // Only _controls is cleared; _prevControls and the transition time are left as
                    // they are. Draw stops drawing the icon, and a locked slot gets its side back
                    // as soon as it reconnects.
                    _controls[index] = ControlTeam.NONE;
                }
                else if (_playerLock[index] != ControlTeam.NONE)
                {
                    _controls[index] = _playerLock[index];
                }

                if (_controls[index] == ControlTeam.HOME_TEAM)
                {
                    bHome = true;
                }
                else if (_controls[index] == ControlTeam.VISITING_TEAM)
                {
                    bVisiting = true;
                }
            }

            // Difficulty only matters when at least one team is left to the AI.
            bool bAnyTeamAI = !bVisiting || !bHome;

            // Example: one controller on HOME and none on VISITING gives bAnyTeamAI true, so
            // difficulty is editable outside a league game. With both sides taken it is disabled,
            // and the selection is then moved off it.
            _aiEntry.Enabled = bAnyTeamAI && (_leagueInstance == null);
            // Move off of that entry if we are locked
            if (!bAnyTeamAI && _selectedEntry == 0)
                _selectedEntry = 1;

            // In a league game, each locked controller must still be connected. In an exhibition
            // game, a single controller on either side is enough.
            if (_leagueInstance != null)
            {
                int missingController = updateLeagueStartGame();
                if (missingController > -1)
                    showDisconnectedControllerMessage(missingController);
            }
            else
                updateStartGame();
        }

        #endregion
        #region Event Handler
        /// <summary>
        /// Start works in two stages. Pressing it sets _launchGame, Draw then renders the loading
        /// screen instead of the menu, and on a later call this branch starts the game and closes
        /// the screen.
        /// </summary>
        public override void HandleInput(InputProcessor input)
        {
            bool soundPlayed = false;

            if (_launchGame)
            {
                QuickballGame game = QuickballGame.getInstance();
                // _controls is passed as an array reference, so startNewGame receives the per-slot
                // sides as they stand at launch.
                game.startNewGame(_visitingTeamName, _homeTeamName, _controls, _leagueInstance);
                _launchGame = false;
                doCancel();
            }
            else
            {
                // Handle control selection changes
                for (int index = 0; index < InputProcessor.NUM_CONTROLLERS; index++)
                {
                    // Only unlocked controllers can make selections
                    if (_playerLock[index] == ControlTeam.NONE)
                    {
                        // The sides form a row: visiting, none, home. Right moves one step toward
                        // home and left one step toward visiting; right on home or left on
                        // visiting does nothing. Each move records the old side and the time so
                        // getPosition can animate the icon.
                        if (input.isNewButtonDown(PlayerHelper.getPlayerIndexForInt(index), Buttons.LeftThumbstickRight) ||
                            input.isNewButtonDown(PlayerHelper.getPlayerIndexForInt(index), Buttons.DPadRight))
                        {
                            if (_controls[index] == ControlTeam.VISITING_TEAM)
                            {
                                _prevControls[index] = _controls[index];
                                _controls[index] = ControlTeam.NONE;
                                _transitionTime[index] = TimeHelper.getElapsedSystemMillis();
                                soundPlayed = true;
                            }
                            else if (_controls[index] == ControlTeam.NONE)
                            {
                                _prevControls[index] = _controls[index];
                                _controls[index] = ControlTeam.HOME_TEAM;
                                _transitionTime[index] = TimeHelper.getElapsedSystemMillis();
                                soundPlayed = true;
                            }
                        }
                        else if (input.isNewButtonDown(PlayerHelper.getPlayerIndexForInt(index), Buttons.LeftThumbstickLeft) ||
                            input.isNewButtonDown(PlayerHelper.getPlayerIndexForInt(index), Buttons.DPadLeft))
                        {
                            if (_controls[index] == ControlTeam.HOME_TEAM)
                            {
                                _prevControls[index] = _controls[index];
                                _controls[index] = ControlTeam.NONE;
                                _transitionTime[index] = TimeHelper.getElapsedSystemMillis();
                                soundPlayed = true;
                            }
                            else if (_controls[index] == ControlTeam.NONE)
                            {
                                _prevControls[index] = _controls[index];
                                _controls[index] = ControlTeam.VISITING_TEAM;
                                _transitionTime[index] = TimeHelper.getElapsedSystemMillis();
                                soundPlayed = true;
                            }
                        }
                    }
                }

                // One beep plays per input pass, however many controllers moved in it.
                if (soundPlayed)
                    ScreenManager.playAmbientSound("LOW_BEEP_2");

                // Handle cancel
                if (input.isNewButtonDown(Buttons.B))
                {
                    doCancel();
                }

                // Handle start game
                if (_startGame && input.isNewButtonDown(Buttons.Start))
                {
                    // Clearing the popups removes the Press Start message before the loading
                    // screen is drawn.
                    ScreenManager.playAmbientSound(ScreenManager.MenuSoundSelect);
                    ScreenManager.PopupMessageManager.clearAllMessages();
                    _launchGame = true;
                }


                handleSettingEntryInput(input);
                base.HandleInput(input);
            }
        }

        protected void handleSettingEntryInput(InputProcessor input)
        {
            // The cast holds because the constructor adds only MenuSetting entries to this screen.
            MenuSetting se = (MenuSetting)_menuEntries[_selectedEntry];

            float increment;
            if (input.isNewButtonDown(Buttons.A))
            {
                // Left and right are taken by team selection above, so a setting only changes by
                // its own Increment when A is pressed.
                increment = se.Increment;
                ScreenManager.playAmbientSound("LOW_BEEP_2");
            }
            else
                return;

            // modify the menu setting
            se.updateMenuSetting(increment);
        }
        #endregion

        #region Utility Methods

        /// <summary>
        /// Plays the cancel sound and hands off to OnCancel. It is used both for the B button and
        /// after a game launch.
        /// </summary>
        private void doCancel()
        {
            ScreenManager.playAmbientSound(ScreenManager.MenuSoundCancel);
            OnCancel();
        }

        /// <summary>
        /// Limited functionality for league mode, handles only start game conditions.
        /// </summary>
        private int updateLeagueStartGame()
        {
            // The flag starts true and is cleared at the first locked controller found
            // disconnected, whose slot is returned. -1 means each locked controller is connected.
            // Unlocked slots are not checked here.
            _startGame = true;
            for (int index = 0; index < InputProcessor.NUM_CONTROLLERS; index++)
            {
                if (_playerLock[index] != ControlTeam.NONE)
                {
                    PlayerIndex player = PlayerHelper.getPlayerIndexForInt(index);
                    GamePadState gamepad = GamePad.GetState(player);
                    
                    if (!gamepad.IsConnected)
                    {
                        _startGame = false;
                        checkStartReady();
                        return index;
                    }
                }
            }
            checkStartReady();
            return -1;
        }

        /// <summary>
        /// Ensures that at least 1 player is controlling a team, updates the start game button prompt.
        /// </summary>
        private void updateStartGame()
        {
            // Example: a single controller moved to VISITING makes _startGame true, and the home
            // team is left to the AI.
            _startGame = false;
            for (int index = 0; index < InputProcessor.NUM_CONTROLLERS; index++)
            {
                if (_controls[index] != ControlTeam.NONE)
                {
                    _startGame = true;
                }
            }
            checkStartReady();
        }

        private void checkStartReady()
        {
            // The Start button prompt is set or cleared on every call. The Press Start popup
            // appears only the first time starting becomes possible on this screen.
            if (_startGame)
            {
                // set the start game message
                _overlayData.StrButtonStart = "Start Game!";

                // if we have never shown this message, show it now
                if (!_bPressStartMsgShown)
                {
                    _bPressStartMsgShown = true;
                    showPressStartMessage();
                }
            }
            else
                _overlayData.StrButtonStart = String.Empty;
        }

        private void showPressStartMessage()
        {
            String msg = "Press Start!";
            QuickballGame game = QuickballGame.getInstance();
            TextOnlyMessage message = new TextOnlyMessage(game, ScreenManager.SpriteBatch,
                game.FontHuge, ScreenManager.PopupMessageManager);

            Vector2 textSize = game.FontHuge.MeasureString(msg);
            message.Text = msg;
            // Centres the text horizontally at x = half the default screen width minus half the
            // measured text width, with y fixed at 600.
            message.Position = new Vector2((QuickballGame.DEFAULT_SCREEN_SIZE.X / 2) - (textSize.X / 2), 600);
            // The popup peaks at the same 0.6 opacity used for the setup frame background.
            message.MaxAlpha = FRAME_BG_ALPHA;
            message.setTimes(0, 200, 1000, 1000);
            message.Color = Color.White.ToVector3();
            message.start();
        }

        private void showDisconnectedControllerMessage(int missingControllerIndex)
        {
            if (!_disconnectedMessageShown)
            {
                // Slot 0 is named One and any other slot Two. The flag means the dialog is added
                // once per screen, even if another controller disconnects later.
                string player = (missingControllerIndex == 0) ? "One" : "Two";
                _disconnectedMessageShown = true;
                ScreenManager.AddScreen(new MessageDialog("Please connect controller " + player +  " to play this game."));
            }
        }

        #endregion
        #region Draw
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = ScreenManager.SpriteBatch;

            // if we are launching a game, then there is no need to update the
            // rest of the interface and we also definitely don't want to pop up
            // the frame while we are already showing the loading screen
            if (_launchGame)
            {
                string title;

                // Title example: a league instance with playoffs at GameIndex 8 shows
                // Championship, other playoff games show Playoff, regular league games show
                // League, and no league instance shows Exhibition.
                if (_leagueInstance != null)
                {
                    if (_leagueInstance.Playoffs != null)
                    {
                        if (_leagueInstance.Playoffs.GameIndex == 8)
                            title = "Championship";
                        else
                            title = "Playoff";
                    }
                    else
                        title = "League";
                }
                else
                    title = "Exhibition";
                
                sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                    null, null, null, null,
                    _mtxSpriteScale);

                LoadingScreen.Draw(ScreenManager.SpriteBatch,
                    _visitingTeamName, _homeTeamName, title);
                ScreenManager.clearOverlayMessagesTemp();
                sb.End();
                // Returning here skips base.Draw and the frame, so only the loading screen is
                // visible until HandleInput starts the game.
                return;
            }
            

            // base class draw must be called since we are not popping everything up
            base.Draw(gameTime);

            SpriteBatch _spriteBatch = ScreenManager.SpriteBatch;
            AppSprites atlas = QuickballGame.getInstance().AppSprites;
            MenuSprites menuSprites = QuickballGame.getInstance().MenuSprites;
            // frame code
            if (_frame == null)
            {
                // The frame is built on the first normal draw. Its left edge sits one
                // division-label width left of TEAM_TABLE_POSITION.X, and the button overlay
                // prompts are set at the same moment.
                _frame = new DialogBox(ScreenManager.SpriteBatch,
                    new Rectangle((int)TEAM_TABLE_POSITION.X - menuSprites.DivisionLabelAE.Width,
                        (int)TEAM_TABLE_POSITION.Y, FRAME_WIDTH, FRAME_HEIGHT), FRAME_BG_ALPHA, true);
                ScreenManager.ButtonOverlay.setMessages("Change Setting", "Cancel", String.Empty, String.Empty);
            }

            // Draw the frame and both teams
            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, 
                null, null, null, null,
                _mtxSpriteScale);
            // The frame slides horizontally by _transitionOffset times 256 pixels. It fades with
            // TransitionAlpha divided by 255, following the screen's own transition.
            _frame.draw(new Point((int)(_transitionOffset * 256f), 0), TransitionAlpha / 255f);

            // The visiting team occupies the left column at x 230 and the home team the right at x
            // 750. This matches the left and right directions used for team selection.
            drawSprite(_spriteBatch, _visitingTeam.Logo, new Vector2(PLAYER_ONE_LOGO_X, LOGO_Y), Color.White);
            drawSprite(_spriteBatch, _homeTeam.Logo, new Vector2(PLAYER_TWO_LOGO_X, LOGO_Y), Color.White);
            drawText(_spriteBatch, ScreenManager.FontSmall, _visitingTeam.City,
                new Vector2(PLAYER_ONE_LOGO_X, CITY_Y), Color.White, true);
            drawText(_spriteBatch, ScreenManager.FontSmall, _visitingTeam.Name,
                new Vector2(PLAYER_ONE_LOGO_X, NICKNAME_Y), Color.White, true);
            drawText(_spriteBatch, ScreenManager.FontSmall, _homeTeam.City,
                new Vector2(PLAYER_TWO_LOGO_X, CITY_Y), Color.White, true);
            drawText(_spriteBatch, ScreenManager.FontSmall, _homeTeam.Name,
                new Vector2(PLAYER_TWO_LOGO_X, NICKNAME_Y), Color.White, true);
            drawText(_spriteBatch, ScreenManager.FontSmall, "Vs.", new Vector2(CONTROLLER_CENTER_X + 16, NICKNAME_Y), Color.White, true);

            // draw icons
            for (int i = 0; i < InputProcessor.NUM_CONTROLLERS; i++)
            {
                // Draw a highlighted controller icon if connected
                if (GamePad.GetState(PlayerHelper.getPlayerIndexForInt(i)).IsConnected)
                {
                    // Disable the button if it's locked
                    Color cButtonColor = (_playerLock[i] == ControlTeam.NONE) ? Color.White : Color.DarkGray;
                    // Each controller keeps its own row from CONTROLLER_Y while its x slides
                    // between the visiting, centre and home columns. Locked controllers are tinted
                    // dark gray.
                    drawSprite(_spriteBatch, _controllerIcons[i],
                        new Vector2(getPosition(i), CONTROLLER_Y[i]),
                        cButtonColor);
                }

                // Draw the user name for a locked team
                if (_playerLock[i] == ControlTeam.HOME_TEAM)
                {
                    // User names are drawn only for locked slots, in the centre column on that
                    // controller's row, even when the controller is disconnected.
                    drawText(_spriteBatch, ScreenManager.FontSmall, _strHomeUser,
                        new Vector2(CONTROLLER_CENTER_X, CONTROLLER_Y[i]), Color.LightGray, true);
                }
                else if (_playerLock[i] == ControlTeam.VISITING_TEAM)
                {
                    drawText(_spriteBatch, ScreenManager.FontSmall, _strVisitingUser,
                        new Vector2(CONTROLLER_CENTER_X, CONTROLLER_Y[i]), Color.LightGray, true);
                }
            }

            _spriteBatch.End();
        }

        /// <summary>
        /// Gets the X-position of the controller icon for a given team.
        /// </summary>
        /// <param name="control">The team to get the X-position for.</param>
        private int getPositionForTeam(ControlTeam control)
        {
            // Visiting maps to 254, neither to the centre at 510, and home to 774, so each icon
            // sits under the side chosen in HandleInput.
            if (control == ControlTeam.NONE)
                return CONTROLLER_CENTER_X;
            if (control == ControlTeam.HOME_TEAM)
                return 774;
            return 254;
        }

        /// <summary>
        /// Gets the X-position of the controller icon for the specified player, and performs
        /// an interpolation if the controller icon is transitioning.
        /// </summary>
        /// <param name="player">The player index.</param>
        /// <returns>The interpolated X-position of the controller icon.</returns>
        private int getPosition(int player)
        {
            // fraction = sqrt(elapsed / 160 ms). The square root makes the icon move fast at first
            // and ease into place. Example: 40 ms after NONE to HOME gives sqrt(0.25) = 0.5 and
            // delta 774 - 510 = 264, so the icon is at 510 + 132 = 642.
            float fraction = (float)System.Math.Sqrt((TimeHelper.getElapsedSystemMillis() - _transitionTime[player]) / (float)CONTROLLER_TRANSITION_MILLIS);
            int current = getPositionForTeam(_controls[player]);
            int previous = getPositionForTeam(_prevControls[player]);
            
            // Complete transitioning if it's complete
            if (fraction >= 1)
                return current;
            
            int delta = (current - previous);
            return (int)(fraction * delta) + previous;
        }

        #endregion
        #region Instance Fields
        private Texture2D[] _controllerIcons;

        private DialogBox _frame;

        private League _league;
        private LeagueInstance _leagueInstance;

        private Team _homeTeam;
        private TeamNames _homeTeamName;

        private Team _visitingTeam;
        private TeamNames _visitingTeamName;

        /// <summary>
        /// The side each controller slot currently controls, or NONE when it is unassigned or
        /// disconnected.
        /// </summary>
        private ControlTeam[] _controls;
        /// <summary>
        /// The side the icon is animating from, set together with _transitionTime on each change.
        /// </summary>
        private ControlTeam[] _prevControls;
        /// <summary>
        /// Clock time in ms of each slot's last side change, or -1 before any change.
        /// </summary>
        private long[] _transitionTime;

        /// <summary>
        /// Recomputed on every Update; it gates the Start button in HandleInput and the Start
        /// prompt.
        /// </summary>
        private bool _startGame = false;
        private bool _disconnectedMessageShown;

        /// <summary>
        /// Locked side per slot, fixed by the constructor. Slots holding NONE may choose freely.
        /// </summary>
        private ControlTeam[] _playerLock;
        private String _strVisitingUser;
        private String _strHomeUser;

        private MenuSetting _aiEntry;

        private SettingsLibrary _settings;
        static private readonly Color[] EXH_SELECT_CURSOR_COLOR = new Color[] {new Color(255, 32, 48), new Color(96, 192, 255)};

        /// <summary>
        /// Set by Start. It makes Draw show the loading screen and the next HandleInput launch the
        /// game.
        /// </summary>
        private bool _launchGame;
        
        private static readonly Vector2 TEAM_TABLE_POSITION = new Vector2(200, 170);
       
        /// <summary>
        /// Icon row y for each controller slot, one entry per slot from 0 to 3.
        /// </summary>
        private static readonly int[] CONTROLLER_Y = new int[] { 410, 510, 610, 710 };

        /// <summary>
        /// Keeps the Press Start popup to a single showing per screen.
        /// </summary>
        private bool _bPressStartMsgShown;
        #endregion
        #region Constants
        /// <summary>
        /// Serves as both the frame background alpha and the Press Start popup's maximum alpha.
        /// </summary>
        private const float FRAME_BG_ALPHA = 0.6f;
        private const int FRAME_WIDTH = 800;
        private const int FRAME_HEIGHT = 650;

        private const int LOGO_Y = 175;
        private const int CITY_Y = 294;
        private const int NICKNAME_Y = 334;
        private const int PLAYER_ONE_LOGO_X = 230;
        private const int PLAYER_TWO_LOGO_X = 750;

        private const int CONTROLLER_ICON_X_OFFSET = 24;
        private const int CONTROLLER_CENTER_X = 510;

        private const int SETTING_X = 1050;

        /// <summary>
        /// Duration of the icon slide; getPosition divides elapsed time by it.
        /// </summary>
        private const long CONTROLLER_TRANSITION_MILLIS = 160;
        #endregion
    }
}
