using System;
using System.Collections.Generic;
using System.Linq;
using Quickball.FieldObjects;
using Quickball.FieldObjects.PlayerObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Quickball.GraphicsObjects;
using Quickball.CameraObjects;
using Quickball.AI;
using BEPUphysics;
using Quickball.LeagueObjects;
using PlatformUtil;
using PlatformUtil.Settings;
using Quickball.Menus;
using BEPUphysics.Entities;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using PlatformUtil.PopupMessage;

namespace Quickball.GameObjects
{
    /// <summary>
    /// Runs one match: owns the players, ball, teams and on-field objects, and moves play through
    /// the GameState values each frame. It also handles scoring, violations, substitutions,
    /// momentum, the scoreboard and the optional tutorial steps.
    /// </summary>
    public class GameInstance
    {
        /// <summary>
        /// GOAL_MIDDLE packs two goal measurements into one Vector2. X is the goal's half-width
        /// (28). Y is the Z of the goal's middle (412), halfway between its front face at 388 and
        /// its back at 436. enforceGoalBoundary negates Y for the north goal.
        /// </summary>
        private static readonly Vector2 GOAL_MIDDLE = new Vector2(28f, 412f);

        /// <summary>
        /// Screen-space HUD anchors, each indented 16 px from the TV-safe left margin.
        /// drawOtherGraphics writes the visiting strategy line at y 860, the home strategy line at
        /// 904 and the ball-carrier line at 960, so the three lines stack from top to bottom.
        /// </summary>
        private static readonly Vector2 BALL_CARRIER_TEXT_POS = new Vector2(QuickballGame.TV_SCREEN_BUFFER.X + 16f, 960f);
        private static readonly Vector2 STRATEGY_POS_AWAY = new Vector2(QuickballGame.TV_SCREEN_BUFFER.X + 16f, 860f);
        private static readonly Vector2 STRATEGY_POS_HOME = new Vector2(QuickballGame.TV_SCREEN_BUFFER.X + 16f, 904f);

        /// <summary>
        /// Goalie spot for the south end, 38 units in front of the goal line at Z = 400.
        /// setTargetsToSurgeStartPoints negates the whole vector for a team on the north side,
        /// which puts that goalie at Z = -362.
        /// </summary>
        public static readonly Vector3 GOALIE_READY_SPOT = new Vector3(0, 0, 362f);

        /// <summary>
        /// GOALLINE_CENTER is the midpoint of the south goal line, and switchToReceiver uses it as
        /// the search point. TROPHY_POINT is where createTrophy places the hidden trophy and where
        /// doEndOFPeriod sends the championship winner's goalie.
        /// </summary>
        public static readonly Vector3 GOALLINE_CENTER = new Vector3(0, 0, GOALLINE);
        public static readonly Vector3 TROPHY_POINT = new Vector3(-400f, 1f, 0f);

        /// <summary>
        /// Flash colors for a scoring team's score box: touchdowns use the blue one and every other
        /// score type uses the red one. generateScoreboardTexture scales them every frame by the
        /// fraction returned from getIntervalPct, so they pulse instead of blinking.
        /// </summary>
        private static readonly Color GOAL_FLASH_COLOR = new Color(255, 24, 48);
        private static readonly Color TD_FLASH_COLOR = new Color(96, 140, 255);

        /// <summary>
        /// Green flash drawn over the clock box during the first END_PERIOD_TIME of an
        /// intermission.
        /// </summary>
        private static readonly Color PERIOD_FLASH_COLOR = new Color(0, 255, 64);

        /// <summary>
        /// Alpha of the dimmed score boxes shown when no score is flashing. Their RGB is the team's
        /// primary color divided by 6.
        /// </summary>
        private static readonly byte TEAM_SCOREBOX_ALPHA = 60;

        /// <summary>
        /// Banner colors for the tutorial's "Well done." and "Try Again." messages.
        /// </summary>
        private static readonly Color SUCCESS_GREEN = Color.Lime;
        private static readonly Color FAILURE_RED = new Color(255, 52, 72);

        /// <summary>
        /// Surge lineup spots for a team on the south side, all near the south goal line at Z = 400
        /// to 440. Each vector is negated for a north-side team, so the south-side left wing at
        /// (-50, 0, 400) becomes (50, 0, -400) on the north side.
        /// </summary>
        public static readonly Vector3 SWEEPER_START_POINT = new Vector3(-76f, 0f, 440f);
        public static readonly Vector3 CENTER_START_POINT = new Vector3(50f, 0f, 400f);
        public static readonly Vector3 LEFT_WING_START_POINT = new Vector3(-50f, 0f, 400f);
        public static readonly Vector3 RIGHT_WING_START_POINT = new Vector3(78f, 0f, 400f);

        /// <summary>
        /// Momentum tables indexed by team (0 = visiting, 1 = home). updateMomentum uses index 0
        /// for both teams in a championship game. The home entries are larger, so home gains more
        /// per event and may rise to 1.2 instead of 1.12. For example, a home touchdown adds 0.15
        /// to home and takes 0.15 from visiting, whose momentum is floored at 0.88.
        /// </summary>
        public static readonly float[] MOMENTUM_MAX = new float[]{1.12f, 1.2f};
        public static readonly float[] MOMENTUM_MIN = new float[]{0.8f, 0.88f};
        public static readonly float[] MOMENTUM_HIT = new float[]{0.002f, 0.003f};
        public static readonly float[] MOMENTUM_SHOT = new float[]{0.005f, 0.008f};
        public static readonly float[] MOMENTUM_GOAL = new float[]{0.05f, 0.08f};
        public static readonly float[] MOMENTUM_TD = new float[]{0.1f, 0.15f};
        /// <summary>
        /// Per-frame drift back toward 1 that adjustMomentum applies during live play. It is the
        /// same for both teams.
        /// </summary>
        public static readonly float[] MOMENTUM_ADJUSTMENT = new float[] {0.00003f, 0.00003f};

        /// <summary>
        /// Shadow markers are drawn at alpha 0.6 and 0.5 above the ground. That is higher than
        /// every painted line, which sits between 0.1 and 0.3.
        /// </summary>
        public const float SHADOW_ALPHA = .6f;
        public const float PLAYER_SHADOW_HEIGHT = (.5f);
        /// <summary>
        /// Field line heights. Vertical lines are 0.1 higher than horizontal ones, so where the two
        /// cross, the vertical line is the upper surface.
        /// </summary>
        private const float HORIZ_LINE_HEIGHT = (.2f);
        private const float VERT_LINE_HEIGHT = (.3f);
        /// <summary>
        /// Opacity cap for addHugeMessage. getPassingElevationPct also reuses the value 0.7 as the
        /// lower clamp of its arc factor.
        /// </summary>
        public const float HUGE_MSG_ALPHA = .7f;

        /// <summary>
        /// Field-position codes. They index the starting roster (_teams[t].Players[0-4]), they are
        /// the values of each player's FieldPosition, and at load time they also equal the slot in
        /// _players. Substitutions can make the slot and the position differ, which is why
        /// getPlayer searches by FieldPosition.
        /// </summary>
        public const int POS_GOALIE = 0;
        public const int POS_SWEEPER = 1;
        public const int POS_CENTER = 2;
        public const int POS_LEFT_WING = 3;
        public const int POS_RIGHT_WING = 4;
        public const int NUM_POSITIONS = 5;

        /// <summary>
        /// Team indices for the first dimension of _players and for _teams. Because they are 0 and
        /// 1, the expression 1 - team always gives the opponent, a pattern used throughout this
        /// class.
        /// </summary>
        public const int VISITING_TEAM = 0;
        public const int HOME_TEAM = 1;

        /// <summary>
        /// Regulation has three periods, and any period number above NUM_PERIODS is overtime.
        /// NUM_PREV_BALL_CARRIERS sizes the per-frame carrier history, so it covers the last 80
        /// Update frames.
        /// </summary>
        public const int NUM_PERIODS = 3;
        public const int NUM_PREV_BALL_CARRIERS = 80;
        
        /// <summary>
        /// Intro lineup spots. X is indexed by array slot (goalie at 60 down to right wing at -60)
        /// and Z by team (-50 visiting, 50 home), so the two teams stand in facing rows across the
        /// center line.
        /// </summary>
        public static readonly float[] INTRO_X_LOCATIONS = new float[] { GOALIE_X, SWEEPER_X, CENTER_X, LEFT_WING_X, RIGHT_WING_X };
        public static readonly float[] INTRO_Z_LOCATIONS = new float[] {-50f, 50f};
        
        /// <summary>
        /// Pass tuning distances for getPassingVelocity. Receivers closer than 60 are aimed at
        /// where they stand. Pass power is 70% of maximum for any distance up to 70 and reaches
        /// full power at 100 and beyond. A target 500 or more away is never chosen.
        /// </summary>
        private const float SHORT_PASS_DISTANCE = 24f;
        private const float SEMI_SHORT_PASS_DISTANCE = 60f;
        private const float FULL_POWER_PASS_DISTANCE = 100f;
        private const float MIN_POWER_PASS_DISTANCE = 70f;
        private const float QUICK_PASS_MAX_DISTANCE = 500f;

        /// <summary>
        /// Half-width of the blocking cone in isPositionOpen: π/10 radians, or 18 degrees.
        /// </summary>
        private const float POSITION_OPEN_TOLERANCE = MathHelper.Pi / 10f;

        private const float PLAYER_SWITCH_Z_OFFSET = 60f;
        /// <summary>
        /// The four celebrating field players form a square around the field center, each standing
        /// 16 units from it along both X and Z.
        /// </summary>
        private const float CELEBRATION_OFFSET_DISTANCE = 16f;

        /// <summary>
        /// Heights of the end-zone trim lines drawn by createEndzoneTrim. Update also uses
        /// TRIM_VERT_LINE_HEIGHT's value, 0.25, as the ball's bounciness after a score.
        /// </summary>
        private const float TRIM_HORIZ_LINE_HEIGHT = (.2f);
        private const float TRIM_VERT_LINE_HEIGHT = (.25f);

        private const float BOUNDARY_LINE_WIDTH = 10f;
        private const float INTERIOR_LINE_WIDTH = 10f;
        private const float ZONE_LINE_WIDTH = 6f;
        private const float SECOND_ZONE_LINE_OFFSET = 2f;
        private const float MIDFIELD_CIRCLE_SIZE = 24f;


        /// <summary>
        /// Factor that getDarkerColor applies to every team color painted on the field. 0.6 keeps
        /// 60% of each channel.
        /// </summary>
        private const float DARKER_COLOR_PCT = .6f;
        private const float TRIM_OFFSET = 6f;
        private const float ENDZONE_LOGO_SIZE = 24f;

        /// <summary>
        /// Field geometry in world units, centered on the origin. Sidelines are at X = ±310,
        /// baselines at Z = ±500, zone lines at Z = ±100 and goal lines at Z = ±400. The end zone
        /// lies between the goal line and the baseline for |X| &lt; 90, and the crease markers have
        /// radius 56.
        /// </summary>
        public const float SIDELINE = 310f;
        public const float BASELINE = 500f;
        public const float ZONELINE = 100f;
        public const float GOALLINE = 400f;
        public const float ENDZONE_SIDE = 90f;
        public const float CREASE_RADIUS = 56f;
        public const float CREASE_EXTENSION = 26f;

        /// <summary>
        /// movePlayersAwayFromSideline keeps defenders this far inside each boundary: |X| ≤ 190 and
        /// |Z| ≤ 380.
        /// </summary>
        public const float SIDELINE_BUFFER = 120f;

        public const float BENCH_LOCATION = 430f;
        /// <summary>
        /// Benches sit at Z = ±110. setupBenches places them at X = ±450, outside the sidelines at
        /// ±310.
        /// </summary>
        public const float BENCH_Z = 110f;

        /// <summary>
        /// Z rows used while loading the two teams. Home is the mirror of visiting, at +50.
        /// </summary>
        public const float VISITING_TEAM_Z = -50f;
        public const float HOME_TEAM_Z = -VISITING_TEAM_Z;

        /// <summary>
        /// X spots for the intro lineup, one per position. Some of these values are also used
        /// elsewhere as plain numbers: ±30 bounds the goal check in enforcePlayerRadius.
        /// </summary>
        public const float GOALIE_X = 60f;
        public const float SWEEPER_X = 30f;
        public const float CENTER_X = 0f;
        public const float LEFT_WING_X = -30f;
        public const float RIGHT_WING_X = -60f;

        public const float OFF_FIELD_OFFSET = 430f;

        /// <summary>
        /// Every time below is in milliseconds and is compared against TimeHelper's alt watch,
        /// which stops while paused. Play restarts by itself 30 s after a score, and 60 s is both
        /// the intermission limit and the display time of the end-of-period box.
        /// </summary>
        public const long SCORE_TIME = 30000;
        public const long END_PERIOD_TIME = 60000;
        /// <summary>
        /// Waits measured on the alt watch: 6 s between the start of a surge lineup and its
        /// whistle, 2.5 s before a restart can begin after a score or stoppage, and 4 s of crease
        /// holding before a goalie is called for delay of game.
        /// </summary>
        public const long SURGE_DELAY_TIME = 6000;
        public const long DEFAULT_DEBUG_MSG_TIME = 2000;
        public const long RESTART_DELAY_TIME = 2500;
        public const long VIOLATION_BOX_TIME = 2500;
        public const long DELAY_OF_GAME_TIME = 4000;
        /// <summary>
        /// Possession limit for the shot clock. drawOtherGraphics and getShotClockSeconds show it
        /// rounded up to whole seconds.
        /// </summary>
        public const long SHOT_CLOCK_TIME = 20000;
        /// <summary>
        /// Substitution banners stay up for 6 s. SUBS_MESSAGE_FADE_TIME (400 ms) is also the fade
        /// length most popup boxes in this class use.
        /// </summary>
        public const long SUBS_MESSAGE_TIME = 6000;
        public const long SUBS_MESSAGE_FADE_TIME = 400;
        /// <summary>
        /// Delay before a score close-up begins. addHugeMessage also uses this value as its
        /// fade-out length.
        /// </summary>
        public const long SCORE_CLOSE_UP_DELAY_TIME = 1000;

        public const float VOL_CROWD_CHEER = 1f;
        public const float VOL_CROWD_BASE = 0.3f;
        
        /// <summary>
        /// Stamina limits for AI substitutions in doAISubs. A starter below 0.6 is replaced, and it
        /// comes back once it is above 0.8.
        /// </summary>
        public const float AI_SUB_STAMINA_THRESHOLD = .6f;
        public const float AI_STARTER_STAMINA_THRESHOLD = .8f;

        /// <summary>
        /// When two bench players list the same position, getSub picks the second one 30% of the
        /// time.
        /// </summary>
        public const float AI_SECOND_SUB_PROBABILITY = .3f;
        public const float AI_SUB_PROBABILITY = .6f;

        public const float HEIGHT_BASELINE = 20f;
        public const float HEIGHT_VARIANCE = 80f;
        public const float DISTANCE_BASELINE = 80f;
        public const float DISTANCE_VARIANCE = 50f;

        /// <summary>
        /// Intro card timings passed to setTimes in setIntroTarget. showFailureMessage and the
        /// intermission surge backdating also reuse the 3000 ms value.
        /// </summary>
        public const long INTRO_GRAPHIC_TIME = 3000;
        public const long INTRO_GRAPHIC_TRANSITION_TIME = 250;

        /// <summary>
        /// Popup layout for intro and tutorial messages, in screen pixels.
        /// </summary>
        public const int INTRO_MSG_Y = 825;
        public const int INTRO_MSG_WIDTH = 1550;

        private const int TUTORIAL_MSG_Y = 240;
        private const int TUTORIAL_MSG_WIDTH = 1340;

        /// <summary>
        /// Chance per stoppage of showing a player stats card. setGameState rolls it only once the
        /// combined score is above 12.
        /// </summary>
        public const double IN_GAME_STATS_MSG_CHANCE = .5;

        public const long STATS_MSG_TRANSITION_TIME = 250;
        /// <summary>
        /// Each stats card stays up for 10 s, with 250 ms transitions on either side.
        /// </summary>
        public const long STATS_MSG_TIME = 10000;

        /// <summary>
        /// Chance of a chase-cam close-up after a score. Only doGoalScored rolls it.
        /// </summary>
        public const double SCORE_CLOSE_UP_CHANCE = 0.2;

        /// <summary>
        /// Scoreboard layout in pixels. Each team box is 112 by 46, text is inset 10 across and
        /// raised 4, and scores and the clock are right-aligned to x = 210.
        /// </summary>
        private const int TEAM_BOX_HEIGHT = 46;
        private const int TEAM_BOX_WIDTH = 112;
        private const int TEAM_TEXT_X_OFFSET = 10;
        private const int TEAM_TEXT_Y_OFFSET = -4;

        /// <summary>
        /// Substitution banners stack upward from y = 825 in 162 px steps, as computed in
        /// addSubsMessage.
        /// </summary>
        private const int SUBS_MSG_Y = 825;
        private const int SUBS_MSG_HEIGHT = 162;
        private const int SCORE_RIGHT_EDGE = 210;

        /// <summary>
        /// Length of one score or period flash cycle, passed to TimeHelper.getIntervalPct.
        /// </summary>
        private const long SCORE_FLASH_INTERVAL = 600;

        /// <summary>
        /// Height of one button row in the pause box. pauseGame adds or removes one row.
        /// </summary>
        private const int BUTTON_ICON_HEIGHT = 48;

        /// <summary>
        /// Side length of the square render target the scoreboard is drawn into.
        /// </summary>
        private const int SCOREBOARD_TEXTURE_SIZE = 320;

        private const int SUBS_WAITING_MSG_Y = 300;
        
        /// <summary>
        /// Limit on camera re-rolls for close-ups and stats cards. Both loops stop after at most
        /// MAX_RANDOMIZATIONS + 1 rolls, even if no roll gives a clear view.
        /// </summary>
        public const int MAX_RANDOMIZATIONS = 20;

        /// <summary>
        /// _camera is the normal game camera and _chaseCam follows one player. _useChaseCam decides
        /// which one the Camera property returns, and setChaseCam and clearChaseCam keep it in step
        /// with the two cameras' Enabled flags.
        /// </summary>
        private QuickballGame _game;
        private QBCamera _camera;
        private ChaseCamera _chaseCam;
        private bool _useChaseCam;
        /// <summary>
        /// _state drives Update's branching and is written only by setGameState.
        /// </summary>
        private GameState _state;
        private GameScope _scope;
        private GameOptions _options;
        private GameSprites _sprties;

        /// <summary>
        /// Score bookkeeping filled in by doGoalScored or doTouchdownScored. _scoringTeam and
        /// _scoreType drive the scoreboard flash until restartGame sets the type back to NONE.
        /// _stoppageType records why the current stoppage began.
        /// </summary>
        private int _scoringTeam;
        private ScoreType _scoreType;
        private StoppageType _stoppageType;
        /// <summary>
        /// Popup boxes. Each one that registers a Disposed handler is set back to null when its
        /// fade-out ends. The Is...ScreenUp properties and Update's input routing test these fields
        /// for null to know what is on screen.
        /// </summary>
        private ScoreNotificationBox _scoreBox;
        private GameStatsBox _statsBox;
        private ControllerLayoutBox _controllerBox;
        private PausedBox _pausedBox;
        private EndOfPeriodBox _periodBox;
        private SubstituesDialog _subsBox;
        private InGameOptionsDialog _optionsBox;
        private QuitGameConfirmationBox _quitBox;
        private TutorialMessage _tutorialMsg;
        private InGameStatsMessage _statsMsg;
        /// <summary>
        /// Where and across which side the ball left play. prepOutOfBounds and the violation
        /// methods fill these in. doOutOfBounds then moves the ball to the point and shifts the
        /// point 24 units farther out for the thrower.
        /// </summary>
        private BoundarySide _boundary;
        private Vector3 _outOfBoundsPoint;
        /// <summary>
        /// Null outside league play. Its Playoffs member is null during the regular season, and
        /// updateStats and doEndOFPeriod branch on both.
        /// </summary>
        private LeagueInstance _leagueInstance;
        /// <summary>
        /// Per-team "waiting for subs" popups created by setNewPlayers; isSubbingAllowed blocks new
        /// requests until both have finished. _subMsgV0 holds the visiting team's first
        /// substitution banner, so the HUD can hide the strategy lines while it shows.
        /// </summary>
        private SubsWaitingMessage[] _subsWaitingMessages;
        private SubstitutionsMessage _subMsgV0;
        /// <summary>
        /// XACT cue for crowd noise. Pausing stops it, and resumeGame replaces it with a freshly
        /// fetched cue.
        /// </summary>
        private Cue _crowdCue;

        /// <summary>
        /// Flags that coordinate restarts. _restartReady says the conditions for an early restart
        /// hold. _restartBegun makes beginRestart and doOutOfBounds run only once per dead ball.
        /// _restartNow is true for a single frame after a restart or a resume.
        /// </summary>
        private bool _paused;
        private bool _restartReady;
        private bool _ballTouchedInsideZone;
        private bool _restartNow;
        private bool _restartBegun;
        /// <summary>
        /// Inbound state, also writable through public properties. checkRestartTime waits for
        /// _inBoundsPassMade before it restarts the clock, and prepOutOfBounds checks the same flag
        /// to decide which throw-in point to use.
        /// </summary>
        private bool _inBoundsReady;
        private bool _inBoundsPassMade;
        /// <summary>
        /// _scoreCloseUp is rolled in doGoalScored and cleared once the close-up ends.
        /// _isControllerDisconnected is rebuilt every frame by checkDisconnectedController and
        /// blocks resuming from the pause menu.
        /// </summary>
        private bool _scoreCloseUp;
        private bool _isControllerDisconnected;

        /// <summary>
        /// Array slot of the scoring player, or -1. It is used as the chase-cam target for a
        /// close-up.
        /// </summary>
        private int _scoringPlayerIndex;

        /// <summary>
        /// One flag and one popup per controller, indexed 0 to 3 like PlayerIndex.
        /// </summary>
        private bool[] _disconnectedController;
        private DisconnectedBox[] _disconnectedControllerBoxes;
        /// <summary>
        /// Team awarded the latest throw-in, or -1 before the first doOutOfBounds.
        /// </summary>
        private int _oobTeam;

        /// <summary>
        /// Five-character buffer that getFormattedTime reuses; it holds either "MM:SS" or "SS.t ".
        /// </summary>
        private char[] _clockChars;

        private DustParticleSystem _particleSystem;

        /// <summary>
        /// Alt-watch timestamps. _scoreTime marks a score and is set to -1 when the restart fires.
        /// _periodEndTime marks the horn at the end of a period. _restartTimer marks the start of a
        /// surge lineup or a stoppage.
        /// </summary>
        private long _scoreTime, _periodEndTime, _restartTimer;
        /// <summary>
        /// Shot-clock origin; Update re-stamps it every frame outside IN_GAME. _delayOfGameStart is
        /// -1 while the goalie delay check is off.
        /// </summary>
        private long _possessionStartTime;
        private long _delayOfGameStart;
        /// <summary>
        /// Stamped in the constructor and by setInBoundsStartTime, and read only through
        /// InBoundsStartTime.
        /// </summary>
        private long _inBoundsStartTime;

        private Ball _ball;
        private Field _field;
        /// <summary>
        /// _players is indexed [team, slot], and substitutePlayer replaces its entries in place.
        /// _playersCopy is the reference snapshot that startSubstitutions takes at each dead ball.
        /// </summary>
        private Player[,] _players, _playersCopy;
        /// <summary>
        /// The two league Team objects chosen in setTeam: index 0 is visiting and 1 is home.
        /// </summary>
        private Team[] _teams;
        private VisibleObject _trophy;
        private ControlManager _controlManager;
        private RumbleManager _rumbleManager;

        private int _period;
        /// <summary>
        /// Shift buffer of recent ball carriers, one entry per Update frame. See
        /// addPrevBallCarrier.
        /// </summary>
        private Player[] _ballCarriers;

        /// <summary>
        /// Every component added through addGameObject, so dispose can remove and dispose all of
        /// them together.
        /// </summary>
        private List<GameComponent> _gameObjects;
        private PlayerInfo[,] _newPlayers; // position defines who should be on field
        /// <summary>
        /// _markerRefs is only exposed through PlayerMarkers. _playerShadows holds one shadow per
        /// [team, slot], and each shadow follows whichever player currently occupies that slot.
        /// </summary>
        private ObjectMarker[,] _markerRefs, _playerShadows;
        /// <summary>
        /// Per-team map from a leaving player's info to the bench player entering for it.
        /// startSubstitutions rebuilds it at every dead ball.
        /// </summary>
        private Dictionary<PlayerInfo, NewPlayer>[] _substitutionDictionary;
        /// <summary>
        /// Shared player mesh. substitutePlayer reuses it to dress bench players the first time
        /// they enter.
        /// </summary>
        private Model _playerModel;
        private Arena _arena;

        /// <summary>
        /// _scoreboardTexture is replaced by _renderTarget after the first
        /// generateScoreboardTexture call.
        /// </summary>
        private Texture2D _scoreboardTexture;
        private RenderTarget2D _renderTarget;
        /// <summary>
        /// Team and slot the intro camera is currently showing. incrementChaseCam advances them.
        /// </summary>
        private int _introTeam, _introPlayer;
        private PopupMessageManager _popupMessageManager;

        /// <summary>
        /// Tutorial progress. _tutorialIndex selects the current step in _tutorialList, which stays
        /// null outside tutorials. _tutorialLastFailureTime is measured on the system clock rather
        /// than the alt watch, so pauses do not stop it.
        /// </summary>
        private int _tutorialIndex;
        private TutorialState _tutorialState;
        private List<TutorialData> _tutorialList;
        private long _tutorialLastFailureTime;

        /// <summary>
        /// Sets up only the state that needs no content. Players, ball and field are built later in
        /// LoadContent, which must run before Update or Draw. The team array is created before
        /// setTeam fills it further down.
        /// </summary>
        public GameInstance(QuickballGame game, TeamNames visitingTeam, TeamNames homeTeam, GameOptions options, LeagueInstance leagueInstance, TutorialState tutoralState)
        {
            _paused = false;
            _game = game;
            _gameObjects = new List<GameComponent>();

            // Both cameras are registered as components, but only one is enabled at a time. The
            // chase cam serves the intro, score close-ups and stats cards.
            _camera = new QBCamera(_game, this);
            _camera.Enabled = true;
            addGameObject(_camera);
            _chaseCam = new ChaseCamera(_game, this);
            _chaseCam.Enabled = false;
            addGameObject(_chaseCam);
            _useChaseCam = false;

            _options = options;

            _tutorialIndex = 0;
            _tutorialState = tutoralState;
            _tutorialList = null;
            _tutorialLastFailureTime = 0;

            // The tutorial steps are built here purely as data holding delegates. None of those
            // delegates touch players or the ball until Update runs the first step.
            if (tutoralState == TutorialState.GAMEPLAY)
            {
                setupTutorial1();
            }
            else if (tutoralState == TutorialState.SCORING)
            {
                setupTutorial2();
            }

            // Fixed at 2 teams × 5 positions, indexed [team, slot]. Slot order matches POS_* at
            // load time but can change with substitutions.
            _players = new Player[2, 5];
            // Created before the two setTeam calls below, which fill it.
            _teams = new Team[2];
            // All 80 history slots start null, the same as after a stretch of frames with no
            // carrier.
            _ballCarriers = new Player[NUM_PREV_BALL_CARRIERS];
            
            _controlManager = new ControlManager(options);
            _rumbleManager = new RumbleManager(_game);
            addGameObject(_rumbleManager);

            // Read from the alt watch before startAltWatch is called further down.
            _inBoundsStartTime = TimeHelper.getElapsedAltMillis();

            _scope = GameScope.LOCAL;
            _scoreType = ScoreType.NONE;
            // -1 means no throw-in has been awarded yet.
            _oobTeam = -1;
            _stoppageType = StoppageType.NONE;

            _period = 1;

            setTeam(VISITING_TEAM, visitingTeam);
            setTeam(HOME_TEAM, homeTeam);

            _scoreBox = null;
            _pausedBox = null;
            _statsBox = null;
            _quitBox = null;
            _statsMsg = null;
            _subMsgV0 = null;

            // One slot per team; setNewPlayers fills a slot when that team queues real
            // substitutes.
            _subsWaitingMessages = new SubsWaitingMessage[2];

            _scoreCloseUp = false;
            _restartBegun = false;
            _inBoundsReady = false;

            _isControllerDisconnected = false;
            // Sized for the four XNA controller indices. checkDisconnectedController loops up to
            // _options.Controls.Length and indexes these arrays with the same counter.
            _disconnectedController = new bool[4];
            _disconnectedControllerBoxes = new DisconnectedBox[4];

            _particleSystem = new DustParticleSystem(game, _game.Content);
            _particleSystem.Initialize();
            _particleSystem.Visible = true;

            // Buffer for the five clock characters.
            _clockChars = new char[5];

            _leagueInstance = leagueInstance;

            // The crowd cue is fetched now with the saved volume, but it only starts playing at
            // the end of initialize.
            _crowdCue = _game.SoundBank.GetCue("CROWD_AMBIENT_2");
            _crowdCue.SetVariable("Volume", _game.Settings.getFloatSetting(GameResources.GS_CrowdVolume));

            _markerRefs = new ObjectMarker[2, 5];
            _playerShadows = new ObjectMarker[2, 5];

            // Both entries stay null until the first startSubstitutions call.
            _substitutionDictionary = new Dictionary<PlayerInfo, NewPlayer>[2];
            // Starts the alt watch that every in-match timer in this class is measured on.
            TimeHelper.startAltWatch();

            // Square scoreboard render target using the back buffer's depth format.
            // generateScoreboardTexture draws into it each time it runs.
            _renderTarget = new RenderTarget2D(_game.GraphicsDevice, SCOREBOARD_TEXTURE_SIZE, SCOREBOARD_TEXTURE_SIZE, false, SurfaceFormat.Color, _game.GraphicsDevice.PresentationParameters.DepthStencilFormat);
        }

        #region GET & SET

        /// <summary>
        /// Callers always get whichever camera is currently enabled: the chase cam while
        /// _useChaseCam is set, the normal camera otherwise.
        /// </summary>
        public QBCamera Camera
        {
            get
            {
                if (_useChaseCam)
                {
                    return _chaseCam;
                }

                return _camera;
            }
        }

        public Ball Ball
        {
            get { return _ball; }
        }

        public VisibleObject Trophy
        {
            get { return _trophy; }
        }

        public Boolean Paused
        {
            get { return _paused; }
        }

        public Team[] Teams
        {
            get { return _teams; }            
        }

        public Vector3 OutOfBoundsPoint
        {
            get { return _outOfBoundsPoint; }
        }

        public ObjectMarker[,] PlayerMarkers
        {
            get { return _markerRefs; }
            set { _markerRefs = value; }
        }    
    
        public GameState State
        {
            get { return _state; }
        }      

        public GameSprites Sprites
        {
            get { return _sprties; }
        }

        public int Period
        {
            get { return _period; }
        }

        public int ScoringTeam
        {
            get { return _scoringTeam; }
        }

        public Boolean RestartReady
        {
            get { return _restartReady; }
        }      

        /// <summary>
        /// The dialog fields are set to null by their Disposed handlers, so these properties are
        /// true from the moment a dialog is shown until its fade-out finishes.
        /// </summary>
        public Boolean IsSubsScreenUp
        {
            get { return _subsBox != null; }
        }

        public Boolean IsControllerScreenUp
        {
            get { return _controllerBox != null; }
        }

        public Boolean IsOptionsScreenUp
        {
            get { return _optionsBox != null; }
        }

        public Boolean IsQuitBoxUp
        {
            get { return _quitBox != null; }
        }

        public bool InBoundsReady
        {
            get { return _inBoundsReady; }
            set { _inBoundsReady = value; }
        }

        public bool InBoundsPassMade
        {
            get { return _inBoundsPassMade; }
            set { _inBoundsPassMade = value; }
        }

        public bool RestartNow
        {
            get { return _restartNow; }
        }

        public int OobTeam
        {
            get { return _oobTeam; }
        }

        public bool BallTouchedInZone
        {
            get { return _ballTouchedInsideZone; }
            set { _ballTouchedInsideZone = value; }
        }

        public ScoreType ScoreType
        {
            get { return _scoreType; }
        }

        public GameOptions Options
        {
            get { return _options; }
        }

        public bool RestartBegun
        {
            get { return _restartBegun; }
        }

        public PopupMessageManager PopupManager
        {
            get { return _popupMessageManager; }
        }

        public DustParticleSystem ParticleSystem
        {
            get { return _particleSystem; }
        }

        public Dictionary<PlayerInfo, NewPlayer>[] SubstitutionsDictionary
        {
            get { return _substitutionDictionary; }
        }

        public Player[,] Players
        {
            get { return _players; }
        }

        public ControlManager ControlManager
        {
            get { return _controlManager; }
        }

        public long ScoreTime
        {
            get { return _scoreTime; }
            set { _scoreTime = value; }
        }

        public long PossessionStartTime
        {
            get { return _possessionStartTime; }
            set { _possessionStartTime = value; }
        }

        public long InBoundsStartTime
        {
            get { return _inBoundsStartTime; }
        }

        public TutorialState TutorialState
        {
            get { return _tutorialState; }
        }

        #endregion

        /// <summary>
        /// Builds everything that needs content, in an order later steps rely on. The teams were
        /// already set by the constructor. Each player needs its Info and model before its agent.
        /// Shadows must exist before addObjects registers them. initialize runs near the end
        /// because it assigns controllers and starts the intro.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            // Background Graphics
            _sprties = new GameSprites(content);

            // Field
            _field = new Field(_game);

            //Ball
            Model ballModel = content.Load<Model>("meshes/ball/sphere");
            // Ball with radius 2.2, created 50 above center. initialize later moves it to height
            // 10.
            _ball = new Ball(_game, ballModel, 2.2f, new Vector3(0, 50, 0));            

            // Arena
            _arena = new Arena(_game, this, content);

            // Scoreboard
            _scoreboardTexture = new Texture2D(_game.GraphicsDevice, SCOREBOARD_TEXTURE_SIZE, SCOREBOARD_TEXTURE_SIZE, false, SurfaceFormat.Color);
            // Just before this, a plain texture is made for the scoreboard, used only until the
            // first render-target frame replaces it. Total scores are zeroed here on the shared
            // Team objects, because setTeam clears only the per-period scores.
            resetScores();

            // A team with any human user gets AVERAGE agents. Only an all-computer team uses the
            // AI skill chosen in the options.
            bool bTeamHuman = isTeamHuman(HOME_TEAM);            
            AgentSkill skill = bTeamHuman ? AgentSkill.AVERAGE : _options.AISkill;

            // HomeTeam
            _playerModel = content.Load<Model>("meshes/player/player4");

            QModelDraw model;
            // getUniformTexture's third argument is true for every home call, and its fourth is
            // true only for goalie calls. Each uniform is stored on the PlayerInfo as ModelDraw,
            // which endGame clears for the whole roster.
            Texture2D text = UniformGenerator.getInstance().getUniformTexture(_teams[HOME_TEAM], _teams[HOME_TEAM].Players[POS_GOALIE], true, true);
            // Mesh part names are "Player" followed by the team index and the slot, so home slots
            // are Player10 to Player14 and visiting slots Player00 to Player04.
            model = new QModelDraw(_playerModel, "Player10", text);
            PlayerInfo playerInfo = _teams[HOME_TEAM].Players[POS_GOALIE];
            playerInfo.ModelDraw = model;
            // Goalies use the Goalie class, which takes the model directly. Field players get
            // their model through playerInfo.ModelDraw.
            _players[HOME_TEAM, POS_GOALIE] = new Goalie(_game, model, _game.DrawDetails, HOME_TEAM, playerInfo);
            // Players spawn in a line at X = -370 to -490, beyond the west sideline at -310. The
            // intro then walks them one at a time to their intro spots.
            _players[HOME_TEAM, POS_GOALIE].Position = new Vector3(-370f, 0, HOME_TEAM_Z);
            _players[HOME_TEAM,POS_GOALIE].Agent = new GoalieAgent(_players[HOME_TEAM, POS_GOALIE], skill, bTeamHuman);

            text = UniformGenerator.getInstance().getUniformTexture(_teams[HOME_TEAM], _teams[HOME_TEAM].Players[POS_SWEEPER], true, false);
            model = new QModelDraw(_playerModel, "Player11", text);
            playerInfo = _teams[HOME_TEAM].Players[POS_SWEEPER];
            playerInfo.ModelDraw = model;
            _players[HOME_TEAM, POS_SWEEPER] = new Player(_game, _game.DrawDetails, HOME_TEAM, POS_SWEEPER, playerInfo);
            _players[HOME_TEAM, POS_SWEEPER].Position = new Vector3(-400f, 0, HOME_TEAM_Z);
            _players[HOME_TEAM, POS_SWEEPER].Agent = new SweeperAgent(_players[HOME_TEAM, POS_SWEEPER], skill, bTeamHuman);

            text = UniformGenerator.getInstance().getUniformTexture(_teams[HOME_TEAM], _teams[HOME_TEAM].Players[POS_CENTER], true, false);
            model = new QModelDraw(_playerModel, "Player12", text);
            playerInfo = _teams[HOME_TEAM].Players[POS_CENTER];
            playerInfo.ModelDraw = model;
            _players[HOME_TEAM, POS_CENTER] = new Player(_game, _game.DrawDetails, HOME_TEAM, POS_CENTER, playerInfo);
            _players[HOME_TEAM, POS_CENTER].Position = new Vector3(-430f, 0, HOME_TEAM_Z);
            _players[HOME_TEAM, POS_CENTER].Agent = new CenterAgent(_players[HOME_TEAM, POS_CENTER], skill, bTeamHuman);

            text = UniformGenerator.getInstance().getUniformTexture(_teams[HOME_TEAM], _teams[HOME_TEAM].Players[POS_LEFT_WING], true, false);
            model = new QModelDraw(_playerModel, "Player13", text);
            playerInfo = _teams[HOME_TEAM].Players[POS_LEFT_WING];
            playerInfo.ModelDraw = model;
            _players[HOME_TEAM, POS_LEFT_WING] = new Player(_game, _game.DrawDetails, HOME_TEAM, POS_LEFT_WING, playerInfo);
            _players[HOME_TEAM, POS_LEFT_WING].Position = new Vector3(-460f, 0, HOME_TEAM_Z);
            _players[HOME_TEAM, POS_LEFT_WING].Agent = new LeftWingAgent(_players[HOME_TEAM, POS_LEFT_WING], skill, bTeamHuman);

            text = UniformGenerator.getInstance().getUniformTexture(_teams[HOME_TEAM], _teams[HOME_TEAM].Players[POS_RIGHT_WING], true, false);
            model = new QModelDraw(_playerModel, "Player14", text);
            playerInfo = _teams[HOME_TEAM].Players[POS_RIGHT_WING];
            playerInfo.ModelDraw = model;
            _players[HOME_TEAM, POS_RIGHT_WING] = new Player(_game, _game.DrawDetails, HOME_TEAM, POS_RIGHT_WING, playerInfo);
            _players[HOME_TEAM, POS_RIGHT_WING].Position = new Vector3(-490f, 0, HOME_TEAM_Z);
            _players[HOME_TEAM, POS_RIGHT_WING].Agent = new RightWingAgent(_players[HOME_TEAM, POS_RIGHT_WING], skill, bTeamHuman);

            // Visiting Team

            bTeamHuman = isTeamHuman(VISITING_TEAM);
            // The same construction follows for the visiting team, with its own human check and
            // skill choice.
            skill = bTeamHuman ? AgentSkill.AVERAGE : _options.AISkill;

            text = UniformGenerator.getInstance().getUniformTexture(_teams[VISITING_TEAM], _teams[VISITING_TEAM].Players[POS_GOALIE], false, true);
            model = new QModelDraw(_playerModel, "Player00", text);
            playerInfo = _teams[VISITING_TEAM].Players[POS_GOALIE];
            playerInfo.ModelDraw = model;
            _players[VISITING_TEAM, POS_GOALIE] = new Goalie(_game, model, _game.DrawDetails, VISITING_TEAM, playerInfo);
            _players[VISITING_TEAM,POS_GOALIE].Position = new Vector3(-370f, 0, VISITING_TEAM_Z);
            _players[VISITING_TEAM,POS_GOALIE].Agent = new GoalieAgent(_players[VISITING_TEAM, POS_GOALIE], skill, bTeamHuman);

            text = UniformGenerator.getInstance().getUniformTexture(_teams[VISITING_TEAM], _teams[VISITING_TEAM].Players[POS_SWEEPER], false, false);
            model = new QModelDraw(_playerModel, "Player01", text);
            playerInfo = _teams[VISITING_TEAM].Players[POS_SWEEPER];
            playerInfo.ModelDraw = model;
            _players[VISITING_TEAM, POS_SWEEPER] = new Player(_game, _game.DrawDetails, VISITING_TEAM, POS_SWEEPER, playerInfo);
            _players[VISITING_TEAM, POS_SWEEPER].Position = new Vector3(-400f, 0, VISITING_TEAM_Z);
            _players[VISITING_TEAM, POS_SWEEPER].Agent = new SweeperAgent(_players[VISITING_TEAM, POS_SWEEPER], skill, bTeamHuman);

            text = UniformGenerator.getInstance().getUniformTexture(_teams[VISITING_TEAM], _teams[VISITING_TEAM].Players[POS_CENTER], false, false);
            model = new QModelDraw(_playerModel, "Player02", text);
            playerInfo = _teams[VISITING_TEAM].Players[POS_CENTER];
            playerInfo.ModelDraw = model;
            _players[VISITING_TEAM, POS_CENTER] = new Player(_game, _game.DrawDetails, VISITING_TEAM, POS_CENTER, playerInfo);
            _players[VISITING_TEAM,POS_CENTER].Position = new Vector3(-430f, 0, VISITING_TEAM_Z);
            _players[VISITING_TEAM, POS_CENTER].Agent = new CenterAgent(_players[VISITING_TEAM, POS_CENTER], skill, bTeamHuman);

            text = UniformGenerator.getInstance().getUniformTexture(_teams[VISITING_TEAM], _teams[VISITING_TEAM].Players[POS_LEFT_WING], false, false);
            model = new QModelDraw(_playerModel, "Player03", text);
            playerInfo = _teams[VISITING_TEAM].Players[POS_LEFT_WING];
            playerInfo.ModelDraw = model;
            _players[VISITING_TEAM, POS_LEFT_WING] = new Player(_game, _game.DrawDetails, VISITING_TEAM, POS_LEFT_WING, playerInfo);
            _players[VISITING_TEAM,POS_LEFT_WING].Position = new Vector3(-460f, 0, VISITING_TEAM_Z);
            _players[VISITING_TEAM,POS_LEFT_WING].Agent = new LeftWingAgent(_players[VISITING_TEAM, POS_LEFT_WING], skill, bTeamHuman);

            text = UniformGenerator.getInstance().getUniformTexture(_teams[VISITING_TEAM], _teams[VISITING_TEAM].Players[POS_RIGHT_WING], false, false);
            model = new QModelDraw(_playerModel, "Player04", text);
            playerInfo = _teams[VISITING_TEAM].Players[POS_RIGHT_WING];
            playerInfo.ModelDraw = model;
            _players[VISITING_TEAM, POS_RIGHT_WING] = new Player(_game, _game.DrawDetails, VISITING_TEAM, POS_RIGHT_WING, playerInfo);
            _players[VISITING_TEAM,POS_RIGHT_WING].Position = new Vector3(-490f, 0, VISITING_TEAM_Z);
            _players[VISITING_TEAM, POS_RIGHT_WING].Agent = new RightWingAgent(_players[VISITING_TEAM, POS_RIGHT_WING], skill, bTeamHuman);

            // createPlayerShadows must run before addObjects, which registers the shadows.
            // initNewPlayers records the current lineup as the queued lineup, so the first dead
            // ball changes nobody unless a request was made.
            createPlayerShadows();
            initNewPlayers();

            addObjects();

            // Position Camera and look at 0,0,0
            _camera.setPosition(new Vector3(0, 370f, 260f));
            // Starting overhead view: the camera sits 370 up and 260 south of center, pitched down
            // by 7/8 rad.
            _camera.Angles = new Vector2(-7f/8f, 0);

            // The popup manager must exist before initialize, because the intro cards it starts
            // are drawn through it.
            _popupMessageManager = new PopupMessageManager(_game.GraphicsDevice.Viewport);
            initialize();
            // The particle system is registered last, after every other component.
            addGameObject(_particleSystem);
        }

        /// <summary>
        /// Assigns controllers to players, sets the starting lineups and enters INTRO. LoadContent
        /// calls it once.
        /// </summary>
        private void initialize()
        {
            int humanIndex = 2;
            int aiIndex = 2;

            // Human users start on the center (index 2) and take 3 and then 4 for each extra user
            // on the same side. For example, users One to Three on home control 2, 3 and 4.
            // aiIndex is the counter for the visiting side.
            if (_options.Controls[0] == Menus.ControlTeam.HOME_TEAM)
                _controlManager.addUser(PlayerIndex.One, _players[HOME_TEAM,humanIndex++]);
            else if (_options.Controls[0] == Menus.ControlTeam.VISITING_TEAM)
                _controlManager.addUser(PlayerIndex.One, _players[VISITING_TEAM,aiIndex++]);
            if (_options.Controls[1] == Menus.ControlTeam.HOME_TEAM)
                _controlManager.addUser(PlayerIndex.Two, _players[HOME_TEAM,humanIndex++]);
            else if (_options.Controls[1] == Menus.ControlTeam.VISITING_TEAM)
                _controlManager.addUser(PlayerIndex.Two, _players[VISITING_TEAM,aiIndex++]);
            if (_options.Controls[2] == Menus.ControlTeam.HOME_TEAM)
                _controlManager.addUser(PlayerIndex.Three, _players[HOME_TEAM,humanIndex++]);
            else if (_options.Controls[2] == Menus.ControlTeam.VISITING_TEAM)
                _controlManager.addUser(PlayerIndex.Three, _players[VISITING_TEAM,aiIndex++]);
            // The fourth user wraps to the sweeper (index 1) if 2-4 are already taken. Four home
            // users therefore get 2, 3, 4 and 1, and the goalie is never user-controlled here.
            if (_options.Controls[3] == Menus.ControlTeam.HOME_TEAM)
            {
                if (humanIndex > 4)
                    humanIndex = 1;
                _controlManager.addUser(PlayerIndex.Four, _players[HOME_TEAM,humanIndex]);
            }
            else if (_options.Controls[3] == Menus.ControlTeam.VISITING_TEAM)
            {
                if (aiIndex > 4)
                    aiIndex = 1;
                _controlManager.addUser(PlayerIndex.Four, _players[VISITING_TEAM,aiIndex]);
            }

            // The starting lineup must be assigned before the intro, which reads each player's
            // Info.
            setDefaultStartingLineup(VISITING_TEAM);
            setDefaultStartingLineup(HOME_TEAM);

            // setGameState(INTRO) starts no substitutions and keeps the chase cam enabled, so the
            // intro camera set a few lines below is not cleared.
            setGameState(GameState.INTRO);
            // Balls from a previous state are dropped and the ball starts at center height 10.
            recenterBall();

            // Crowd noise starts together with the intro.
            _crowdCue.Play();
            initIntroCam();
        }

        /// <summary>
        /// The order of addGameObject calls sets the component order, which sets the draw order.
        /// Shadows and markers go in before the ball and players they sit under, and the north goal
        /// goes in before the ball while the south goal goes in after it.
        /// </summary>
        private void addObjects()
        {            
            // Only championship games get a trophy. It stays hidden until doEndOFPeriod shows it
            // for the celebration.
            if (isChampionshipGame())
                createTrophy();

            // The field is the first component, so it is drawn beneath everything else.
            addGameObject(_field);

            // Bench
            setupBenches();

            // Players
            addPlayers();

            // Lines
            createFieldLines();

            // ball shadow needs to be added before player shadows
            addGameObject(_ball.Shadow);

            // ball marker
            addBallObjectMarker();

            // player shadows
            addPlayerShadows();

            // player marker
            addPlayerObjectMarkers();

            // add the goals
            setupNorthGoal();

            //Add Ball
            addGameObject(_ball);

            // add the goals
            setupSouthGoal();

            // Add Scoreboard
            addGameObject(_arena);

            // Banners
            setupBanners();
        }

        private void addPlayers()
        {            
            
            addGameObject(_players[VISITING_TEAM,0]);
            addGameObject(_players[VISITING_TEAM,1]);
            addGameObject(_players[VISITING_TEAM,2]);
            addGameObject(_players[VISITING_TEAM,3]);
            addGameObject(_players[VISITING_TEAM,4]);
            addGameObject(_players[HOME_TEAM,POS_GOALIE]);
            // Players are added in team/slot order, so components follow the same order as
            // _players at load time.
            addGameObject(_players[HOME_TEAM,POS_SWEEPER]);
            addGameObject(_players[HOME_TEAM,POS_CENTER]);
            addGameObject(_players[HOME_TEAM,POS_LEFT_WING]);
            addGameObject(_players[HOME_TEAM,POS_RIGHT_WING]);
        }

        /// <summary>
        /// Home markers are registered before visiting markers, the reverse of the player order in
        /// addPlayers.
        /// </summary>
        private void addPlayerObjectMarkers()
        {            
            addGameObject(_players[HOME_TEAM,POS_GOALIE].Marker);
            addGameObject(_players[HOME_TEAM,POS_SWEEPER].Marker);
            addGameObject(_players[HOME_TEAM,POS_CENTER].Marker);
            addGameObject(_players[HOME_TEAM,POS_LEFT_WING].Marker);
            addGameObject(_players[HOME_TEAM,POS_RIGHT_WING].Marker);
            addGameObject(_players[VISITING_TEAM,POS_GOALIE].Marker);
            addGameObject(_players[VISITING_TEAM,POS_SWEEPER].Marker);
            addGameObject(_players[VISITING_TEAM,POS_CENTER].Marker);
            addGameObject(_players[VISITING_TEAM,POS_LEFT_WING].Marker);
            addGameObject(_players[VISITING_TEAM,POS_RIGHT_WING].Marker);
        }

        private void addShadows()
        {
        }

        private void addBallObjectMarker()
        {
            addGameObject(_ball.Marker);
        }

        /// <summary>
        /// Starts the intro at visiting slot 0. setIntroTarget calls updateIntroCam again, so the
        /// first camera angle is rolled twice.
        /// </summary>
        private void initIntroCam()
        {
            _introTeam = 0;
            _introPlayer = 0;

            updateIntroCam();
            setIntroTarget();
        }

        private void updateIntroCam()
        {
            setChaseCam(_introTeam, _introPlayer);
            randomizeChaseCam();
        }

        private void randomizeChaseCam()
        {
            // Random chase-cam placement: any angle, height 20-100 above the target, distance
            // 80-130 from it.
            _chaseCam.AngleFromTarget = (float) _game.Random.NextDouble() * MathHelper.TwoPi;
            _chaseCam.HeightFromTarget = (float) _game.Random.NextDouble() * HEIGHT_VARIANCE + HEIGHT_BASELINE;
            _chaseCam.DistanceFromTarget = (float) _game.Random.NextDouble() * DISTANCE_VARIANCE + DISTANCE_BASELINE;
        }

        /// <summary>
        /// Moves the intro on by one player. Each call sends the next player to its spot, points
        /// the camera at it and shows its card.
        /// </summary>
        public void incrementChaseCam()
        {
            _introPlayer++;

            // The intro walks through all five players of team 0 and then team 1. After the tenth
            // player the surge lineup begins instead of showing another intro.
            if (_introPlayer == 5)
            {
                _introPlayer = 0;
                _introTeam++;

                if (_introTeam == 2)
                {
                    setGameState(GameState.SURGE_LINEUP);
                    return;
                }
            }

            setIntroTarget();
        }

        /// <summary>
        /// Places a team directly on its intro spots. Any walk target is cleared, and each player
        /// is left idle and facing forward.
        /// </summary>
        private void movePlayersToStartingPoints(int team)
        {            
            for (int i = 0; i < 5; i++)
            {
                Player player = _players[team, i];

                player.clearTarget();
                player.setCurrentState(PlayerState.IDLE);
                // Intro spots put players along X at their INTRO_X_LOCATIONS, at Z = -50 for
                // visiting and +50 for home.
                player.Position = new Vector3(INTRO_X_LOCATIONS[i], 0, INTRO_Z_LOCATIONS[team]);
                player.updateDirection(player.getForwardDirection());
            }
        }

        /// <summary>
        /// Skipping puts everyone on their intro spots at once. SURGE_LINEUP's
        /// setTargetsToSurgeStartPoints then walks them from there.
        /// </summary>
        private void skipTeamIntro()
        {
            movePlayersToStartingPoints(VISITING_TEAM);
            movePlayersToStartingPoints(HOME_TEAM);
            setGameState(GameState.SURGE_LINEUP);
        }

        /// <summary>
        /// Sends the current intro player to its spot and starts its player card, which has no
        /// Disposed handler and ends on its own timings.
        /// </summary>
        private void setIntroTarget()
        {
            _players[_introTeam, _introPlayer].setTarget(new Vector3(INTRO_X_LOCATIONS[_introPlayer], 0, INTRO_Z_LOCATIONS[_introTeam]), _players[_introTeam, _introPlayer].getForwardDirection(), PlayerState.IDLE);
            updateIntroCam();

            PlayerIntroMessage message = new PlayerIntroMessage(_game, _game.SpriteBatch, _popupMessageManager, _introTeam, _players[_introTeam, _introPlayer].Info);
            message.setTimes(0, INTRO_GRAPHIC_TRANSITION_TIME, INTRO_GRAPHIC_TIME, INTRO_GRAPHIC_TRANSITION_TIME);
            message.MaxAlpha = 1.0f;
            message.start();            
        }

        /// <summary>
        /// Looks up by the player's current FieldPosition, not by array slot. The two can differ
        /// after substitutions switch positions. Returns null if no player holds that position.
        /// </summary>
        public Player getPlayer(int team, int position)
        {
            for (int i = 0; i < 5; i++)
            {
                Player player = _players[team, i];
                if (player.FieldPosition == position)
                    return player;
            }
            return null;
        }

        /// <summary>
        /// Builds one 12-unit, near-black shadow marker per [team, slot] at alpha 0.6.
        /// updatePlayerShadows sets their positions every frame.
        /// </summary>
        private void createPlayerShadows()
        {            
            Texture2D shadowTexture = _game.Content.Load<Texture2D>("meshes/field/player_shadow");
            for (int team = 0; team < 2; team++)
            {
                for (int i = 0; i < 5; i++)
                {
                    _playerShadows[team, i] = new ObjectMarker(_game, shadowTexture, 12f);
                    _playerShadows[team, i].updateColor(new Vector3(0.1f, 0.1f, 0.1f));
                    _playerShadows[team, i].updateAlpha(SHADOW_ALPHA);
                }
            }
        }

        private void addPlayerShadows()
        {
            for (int team = 0; team < 2; team++)
            {
                for (int i = 0; i < 5; i++)
                {
                    addGameObject(_playerShadows[team, i]);
                }
            }
        }

        /// <summary>
        /// Shadows belong to slots, not players, so a substituted player takes over the old
        /// player's shadow. Y is fixed at PLAYER_SHADOW_HEIGHT, so a jumping player's shadow stays
        /// on the ground.
        /// </summary>
        private void updatePlayerShadows()
        {
            for (int team = 0; team < 2; team++)
            {                
                for (int i = 0; i < 5; i++)
                {
                    _playerShadows[team,i].Position = new Vector3(_players[team,i].Position.X, PLAYER_SHADOW_HEIGHT, _players[team,i].Position.Z);
                    _playerShadows[team, i].Orientation = _players[team, i].Orientation;
                }
            }
        }

        /// <summary>
        /// Surge spots are defined for the south side and negated for a team playing north, which
        /// mirrors them through the center.
        /// </summary>
        public void setTargetsToSurgeStartPoints()
        {
            // The ball goes back to center before any target is set, so both lineups form around a
            // neutral ball.
            recenterBall();            

            // getPlayer looks players up by FieldPosition, so after position swaps each player
            // still gets the spot for the position it now plays.
            Player player = getPlayer(VISITING_TEAM, POS_GOALIE);
            // Only goalies get an arrival state, GOALIE_READY. Field players use setTarget's
            // default.
            player.setTarget(isNorthSide(VISITING_TEAM) ? -GOALIE_READY_SPOT : GOALIE_READY_SPOT, player.getForwardDirection(), PlayerState.GOALIE_READY);
            
            player = getPlayer(VISITING_TEAM, POS_SWEEPER);
            player.setTarget(isNorthSide(VISITING_TEAM) ? -SWEEPER_START_POINT : SWEEPER_START_POINT, player.getForwardDirection());

            player = getPlayer(VISITING_TEAM, POS_CENTER);
            player.setTarget(isNorthSide(VISITING_TEAM) ? -CENTER_START_POINT : CENTER_START_POINT, player.getForwardDirection());

            player = getPlayer(VISITING_TEAM, POS_LEFT_WING);
            player.setTarget(isNorthSide(VISITING_TEAM) ? -LEFT_WING_START_POINT : LEFT_WING_START_POINT, player.getForwardDirection());

            player = getPlayer(VISITING_TEAM, POS_RIGHT_WING);
            player.setTarget(isNorthSide(VISITING_TEAM) ? -RIGHT_WING_START_POINT : RIGHT_WING_START_POINT, player.getForwardDirection());

            player = getPlayer(HOME_TEAM, POS_GOALIE);
            player.setTarget(isNorthSide(HOME_TEAM) ? -GOALIE_READY_SPOT : GOALIE_READY_SPOT, player.getForwardDirection(), PlayerState.GOALIE_READY);

            player = getPlayer(HOME_TEAM, POS_SWEEPER);
            player.setTarget(isNorthSide(HOME_TEAM) ? -SWEEPER_START_POINT : SWEEPER_START_POINT, player.getForwardDirection());

            player = getPlayer(HOME_TEAM, POS_CENTER);
            player.setTarget(isNorthSide(HOME_TEAM) ? -CENTER_START_POINT : CENTER_START_POINT, player.getForwardDirection());

            player = getPlayer(HOME_TEAM, POS_LEFT_WING);
            player.setTarget(isNorthSide(HOME_TEAM) ? -LEFT_WING_START_POINT : LEFT_WING_START_POINT, player.getForwardDirection());

            player = getPlayer(HOME_TEAM, POS_RIGHT_WING);
            player.setTarget(isNorthSide(HOME_TEAM) ? -RIGHT_WING_START_POINT : RIGHT_WING_START_POINT, player.getForwardDirection());
        }

        /// <summary>
        /// One frame of match logic, in this order: dialog input, controller and focus checks, the
        /// INTRO early return, pause handling (which can return), then the branch for the current
        /// state. After that come physics, carrier history, bench stamina, shadows and tutorial
        /// checks.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // This flag is true for one frame only. It is cleared at the start of every Update and
            // set when play restarts or the game resumes.
            _restartNow = false;

            // Only one dialog handles input per frame: the subs dialog first, then options. While
            // the controller layout is shown over the options dialog, A only fades the layout out.
            if (IsSubsScreenUp)
            {
                _subsBox.processInput(_game.InputProcessor);
            }
            else if (IsOptionsScreenUp && !IsControllerScreenUp)
            {
                _optionsBox.processInput(_game.InputProcessor);
            }
            else if (IsOptionsScreenUp && IsControllerScreenUp)
            {
                if (_game.InputProcessor.isNewButtonDown(Buttons.A))
                {
                    _game.playAmbientSound("TWO_TONES_5");
                    _controllerBox.startFadeOut();
                }
            }

            // Both checks can pause the game during this frame, so the paused branches below
            // already see the new pause.
            checkDisconnectedController();
            checkInactiveGame();

            if (_state == GameState.INTRO)
            {
                // A on any of the four pads skips the intro.
                if (isButtonPressed(Buttons.A))
                {
                    skipTeamIntro();
                }

                // During the intro only physics and shadows update. No pause, clock, momentum or
                // tutorial handling happens in this state.
                _game.updatePhysics(gameTime);
                updatePlayerShadows();
                return;
            }

            if (_state != GameState.IN_GAME)
            {
                // The shot clock is pinned to "now" whenever play is dead, so it restarts from the
                // full 20 s when play goes live.
                _possessionStartTime = TimeHelper.getElapsedAltMillis();
            }

            // While the quit box is up, X ends the game without saving stats and B closes the box.
            if (_paused && _quitBox != null)
            {                
                if (isButtonPressed(Buttons.X))
                {
                    endGame(false);
                }
                else if (isButtonPressed(Buttons.B))
                {
                    _quitBox.startFadeOut();
                }
            }

            // The pause menu only reacts when no sub-dialog is open and no tutorial is running.
            // Tutorials use processTutorialInput instead.
            if (_paused && !IsSubsScreenUp && !IsOptionsScreenUp && _tutorialState == TutorialState.NONE)
            {
                // Receives the index of the pad that pressed B or X, so the dialog opens for that
                // user.
                PlayerIndex pi = PlayerIndex.One;
                // With the stats box open, A only closes it. Resuming while a controller is still
                // marked disconnected is blocked.
                if (isButtonPressed(Buttons.A) || isButtonPressed(Buttons.Start))
                {
                    if (_statsBox != null)
                    {
                        _statsBox.startFadeOut();
                        _game.playAmbientSound("TWO_TONES_5");
                    }
                    else if (!_isControllerDisconnected)
                    {
                        resumeGame();
                        return;
                    }
                }
                else if (isButtonPressed(Buttons.B, ref pi))
                {
                    // The options dialog is never opened over the stats box, or a second time.
                    if (_optionsBox == null && _statsBox == null)
                        showOptionsScreen(pi);
                }
                else if (isButtonPressed(Buttons.X, ref pi))
                {
                    // The subs dialog opens only for a pad assigned to a team, and never over the
                    // stats box. The dialog then serves that pad's team.
                    if (_statsBox == null && isSubbingAllowed(pi))
                        showSubsScreen(pi);
                }
                else if (isButtonPressed(Buttons.Y))
                {
                    if (_statsBox == null)
                    {
                        _game.playAmbientSound("TWO_TONES_5");
                        // The stats box gets an effectively endless display time. nullifyStatsBox
                        // clears _statsBox once its fade-out ends, which lets Y open it again.
                        _statsBox = new GameStatsBox(_game, this, _game.SpriteBatch, _popupMessageManager);
                        _statsBox.MaxAlpha = 0.6f;
                        _statsBox.setTimes(0, SUBS_MESSAGE_FADE_TIME, 1000000000L, 200);
                        _statsBox.Disposed += new EventHandler<EventArgs>(nullifyStatsBox);
                        _statsBox.start();
                    }
                }
            }

            // tutorial stuff
            if (_paused && _tutorialState != TutorialState.NONE)
            {
                // In a tutorial the pause menu is replaced: A resumes and X quits the tutorial.
                processTutorialInput();
            }

            // Back cycles the camera style by incrementing the stored setting. Any wrap-around is
            // up to GameSetting/CameraStyle.
            if (isButtonPressed(Buttons.Back))
            {
                // The new style is written back to the saved setting and applied to the game's
                // camera at once. Back works in every state except INTRO, including while paused.
                GameSetting setting = _game.Settings.getSetting(GameResources.GS_CameraStyle);
                setting.setIntValue(setting.getIntValue() + 1);
                _game.Camera.Style = (CameraStyle)setting.getIntValue();
            }

            // Nothing past this point runs while paused, including physics, shot clock, momentum
            // and tutorial checks.
            if (_paused)
                return;

            if (_state == GameState.IN_GAME)
            {
                // The arena is fully shown only when the camera is higher than 430.
                _arena.setFullVisibility(_game.Camera.Position.Y > 430f);

                // Period end is detected by the remaining time reaching exactly 0.
                if (_options.getMillisLeftInPeriod() == 0)
                {
                    doEndOFPeriod();                    
                }

                // Out-of-bounds is tested on every live frame, so play stops on the first frame
                // the ball is fully past a line.
                checkBallOutOfBounds();


                // The zone-touch flag is reset whenever the ball is outside the zone test.
                if (!isBallInEitherZone())
                {
                    // BallTouchedInZone is set elsewhere through its property. Here it is only
                    // cleared.
                    _ballTouchedInsideZone = false;
                }

                if (isButtonPressed(Buttons.Start))
                {
                    // Start pauses live play. The same check appears in every later state branch
                    // except STATS.
                    pauseGame();
                }

                // goalie holding the ball in the crease too long?
                if (_delayOfGameStart > -1)
                {
                    // A goalie holding the ball in the crease for more than 4 s after the timer
                    // was set gives up the ball. _delayOfGameStart = -1 turns the check off.
                    if (TimeHelper.getElapsedAltMillis() > _delayOfGameStart + DELAY_OF_GAME_TIME)
                    {
                        // The carrier must still be the goalie, holding the ball inside the
                        // crease, when the 4 s run out. Otherwise nothing happens and the check
                        // repeats on the next frame.
                        Player player = getBallCarrier();
                        if (player != null)
                        {
                            if (player.FieldPosition == POS_GOALIE)
                            {
                                if (player.HasBall && player.isInCrease())
                                {
                                    doDelayOfGame();
                                }
                            }
                        }
                    }
                }

                // A team gets 20 s of possession. The timer is measured from _possessionStartTime
                // on the alt watch, and tutorials are exempt.
                if (_possessionStartTime + SHOT_CLOCK_TIME < TimeHelper.getElapsedAltMillis() && _tutorialState == TutorialState.NONE)
                {
                    // doShotClockViolation returns early when nobody has touched the ball, so the
                    // check repeats every frame until someone has.
                    doShotClockViolation();
                }

                // Momentum drifts toward 1 only during live play, never during dead balls or
                // pauses.
                adjustMomentum();
            }
            else if (_state == GameState.INTERMISSION)
            {
                // Ready once no player, goalie included, is still walking to a scripted target.
                _restartReady = readyForPeriodStart();

                // A first closes an open stats box, so it takes a second press of A to start the
                // period.
                if (isButtonPressed(Buttons.A) && _statsBox != null)
                {
                    _statsBox.startFadeOut();
                }
                else if (TimeHelper.getElapsedAltMillis() - _periodEndTime > END_PERIOD_TIME || (isButtonPressed(Buttons.A) && _restartReady && isSubbingCompleted()))
                {
                    // Switching to SURGE_LINEUP sets new surge targets. The period counter was
                    // already advanced in doEndOFPeriod.
                    setGameState(GameState.SURGE_LINEUP);
                    // The game watch is reset before the new period starts.
                    TimeHelper.resetGamewatch();
                    _periodBox.startFadeOut();
                    // Must come after setGameState(SURGE_LINEUP), which stamps _restartTimer with
                    // the current time. Backdating it by INTRO_GRAPHIC_TIME shortens the wait
                    // after an intermission. With SURGE_DELAY_TIME = 6000 and INTRO_GRAPHIC_TIME =
                    // 3000, the surge starts about 3000 ms later.
                    _restartTimer = TimeHelper.getElapsedAltMillis() - INTRO_GRAPHIC_TIME;
                    if (_statsBox != null)
                        _statsBox.startFadeOut();
                }
                else if (isButtonPressed(Buttons.Y))
                {
                    if (_statsBox == null)
                    {
                        _game.playAmbientSound("TWO_TONES_5");
                        _statsBox = new GameStatsBox(_game, this, _game.SpriteBatch, _popupMessageManager);
                        _statsBox.MaxAlpha = 0.6f;
                        _statsBox.setTimes(0, SUBS_MESSAGE_FADE_TIME, 1000000000L, 200);
                        _statsBox.Disposed += new EventHandler<EventArgs>(nullifyStatsBox);
                        _statsBox.start();
                    }
                }

                // check if substituting
                checkSubs();
                if (isButtonPressed(Buttons.Start))
                {
                    pauseGame();
                }
            }
            else if (_state == GameState.END_GAME)
            {
                // At game end, once the end-of-game box is up: B saves stats and leaves (unless
                // the stats box is open), A closes the stats box and Y opens it.
                if (_periodBox != null)
                {
                    if (isButtonPressed(Buttons.B))
                    {
                        if (_statsBox == null)
                        {
                            _game.playAmbientSound("TWO_TONES_5");
                            // endGame(true) records the result in the league before quitting.
                            endGame(true);
                        }
                    }
                    else if (isButtonPressed(Buttons.A))
                    {
                        if (_statsBox != null)
                        {
                            _game.playAmbientSound("TWO_TONES_5");
                            _statsBox.startFadeOut();
                        }
                    }
                    else if (isButtonPressed(Buttons.Y))
                    {
                        if (_statsBox == null)
                        {
                            _game.playAmbientSound("TWO_TONES_5");
                            _statsBox = new GameStatsBox(_game, this, _game.SpriteBatch, _popupMessageManager);
                            _statsBox.MaxAlpha = 0.6f;
                            _statsBox.setTimes(0, SUBS_MESSAGE_FADE_TIME, 1000000000L, 200);
                            _statsBox.Disposed += new EventHandler<EventArgs>(nullifyStatsBox);
                            _statsBox.start();
                        }
                    }
                }
                else
                {
                    // During a championship celebration, the end box appears only after the
                    // winning goalie is near center and A is pressed.
                    if (isCelebrating() && isGoalieCelebrating() && isButtonPressed(Buttons.A) && _periodBox == null)
                    {
                        _game.playAmbientSound("TWO_TONES_5");
                        showEndOfPeriodBox(1000000000L);
                    }
                }
            }
            else if (_state == GameState.SCORE)
            {
                // The goalie of the team that conceded.
                Player goalie = getPlayer(ScoringTeam == VISITING_TEAM ? HOME_TEAM : VISITING_TEAM, POS_GOALIE);                
                // Play can restart only after the conceding goalie holds the ball and every
                // non-goalie on the scoring team is back past its zone line. That check can also
                // hand the ball to the goalie as a side effect.
                _restartReady = goalie.HasBall && areAllPlayersOutOfOffensiveZone(_scoringTeam);

                // Restart happens after 30 s automatically, or sooner on A once the restart
                // conditions hold and no substitution is in progress.
                if (TimeHelper.getElapsedAltMillis() - _scoreTime > SCORE_TIME || (isButtonPressed(Buttons.A) && _restartReady && isSubbingCompleted()))
                {
                    // restart game
                    setDelayStartTime();

                    // -1 marks this score as handled. The state change below means this branch
                    // does not run again for it.
                    _scoreTime = -1;
                    _scoreBox.startFadeOut();

                    // A score after regulation (period 4+, overtime) goes back through
                    // end-of-period handling instead of restarting play. The first overtime goal
                    // therefore decides the game.
                    if (_period > NUM_PERIODS)
                    {
                        // doEndOFPeriod then finds the scores different in overtime and ends the
                        // game.
                        doEndOFPeriod();
                    }
                    else
                    {
                        // The close-up camera is dropped before play goes live.
                        clearChaseCam();
                        setGameState(GameState.IN_GAME);
                        // Sets the ball's bounciness to 0.25, the value of TRIM_VERT_LINE_HEIGHT,
                        // before play restarts.
                        _ball.Sphere.Bounciness = TRIM_VERT_LINE_HEIGHT;
                        // restartGame sets IN_GAME again and blows the whistle.
                        restartGame();
                        // Lets other objects see, for this frame only, that play has just
                        // restarted.
                        _restartNow = true;
                    }
                }
                else if (TimeHelper.getElapsedAltMillis() - _scoreTime > RESTART_DELAY_TIME && !_restartBegun && isSubbingCompleted() && _tutorialState == TutorialState.NONE)
                {
                    // Runs once per score, because beginRestart sets _restartBegun, which this
                    // condition tests.
                    beginRestart();
                }

                if (_scoreCloseUp)
                {
                    // The close-up starts 1 s after the score. The camera angle is re-rolled until
                    // the view is accepted, up to MAX_RANDOMIZATIONS + 1 tries. An out-of-range
                    // scorer index, such as -1 from getPlayerIndex, stops the loop before it can
                    // index _players.
                    if (TimeHelper.getElapsedAltMillis() - _scoreTime > SCORE_CLOSE_UP_DELAY_TIME && !_useChaseCam)
                    {
                        // Points the chase cam at the scorer. setChaseCam ignores a negative
                        // index, so an own goal keeps the normal camera.
                        setChaseCam(_scoringTeam, _scoringPlayerIndex);

                        int counter = 0;
                        do 
                        {
                            randomizeChaseCam();
                            counter++;

                            if (counter > MAX_RANDOMIZATIONS || _scoringTeam > 1 || _scoringTeam < 0 || _scoringPlayerIndex < 0 || _scoringPlayerIndex >= 5)
                            {
                                break;
                            }
                        }
                        while (!clearPathToChaseCam(_players[_scoringTeam, _scoringPlayerIndex]));                        
                    }
                    else if (_restartReady)
                    {
                        // Once the restart conditions hold after the close-up has begun, the
                        // normal camera returns and the close-up ends.
                        clearChaseCam();
                        _scoreCloseUp = false;
                    }
                }

                if (isButtonPressed(Buttons.Start))
                {
                    pauseGame();
                }

                // check if substituting
                checkSubs();
            }
            else if (_state == GameState.SURGE_LINEUP)
            {
                // The surge starts 6 s after the lineup began, and only once no field player is
                // still walking to a target.
                if (TimeHelper.getElapsedAltMillis() - _restartTimer > SURGE_DELAY_TIME && !isPlayerTargetControlled())
                {
                    // -1 marks the timer as used until the next surge lineup or stoppage stamps it
                    // again.
                    _restartTimer = -1;
                    // restartGame switches to IN_GAME, and setGameState shows "SURGE!" because the
                    // previous state was SURGE_LINEUP.
                    restartGame();
                }

                if (isButtonPressed(Buttons.Start))
                {
                    pauseGame();
                }
            }
            else if (_state == GameState.STOPPAGE)
            {
                // The ball is placed and the throw-in set up once, when _restartBegun is false.
                // After that, checkRestartTime is polled each frame until the inbound pass lands
                // in play.
                if (TimeHelper.getElapsedAltMillis() - _restartTimer > RESTART_DELAY_TIME && isSubbingCompleted())
                {
                    if (!_restartBegun)
                    {
                        // doOutOfBounds sets _restartBegun, so the ball is placed and the thrower
                        // sent only once per stoppage.
                        doOutOfBounds();

                        // Crease and delay-of-game stoppages move the ball to the violation spot
                        // after doOutOfBounds, because doOutOfBounds may have shifted
                        // _outOfBoundsPoint.
                        if (_stoppageType == StoppageType.CREASE_VIOLATION || _stoppageType == StoppageType.DELAY_OF_GAME)
                        {
                            _ball.moveTo(_outOfBoundsPoint);
                        }
                    }
                    // Polled every frame after the delay. It restarts the clock only once the
                    // inbound pass has been caught inside the lines.
                    checkRestartTime();
                }

                // If a landed inbound pass is outside the lines, it is treated as a new
                // out-of-bounds.
                if (_ball.HitGround && _inBoundsPassMade)
                {
                    // checkBallOutOfBounds then calls prepOutOfBounds, which reuses the earlier
                    // throw-in point because _inBoundsPassMade is set.
                    checkBallOutOfBounds();                    
                }

                if (isButtonPressed(Buttons.Start))
                {
                    pauseGame();
                }

                // check if substituting
                checkSubs();
            }
            else if (_state == GameState.STATS)
            {
                // A dismisses the stats card early.
                if (isButtonPressed(Buttons.A) && _statsMsg != null)
                {
                    _statsMsg.startFadeOut();
                }

                if (_statsMsg == null)
                {
                    // This call reaches STOPPAGE for real: _state is STATS, so nothing is rolled
                    // again, and startSubstitutions runs now because the earlier call returned
                    // before it. The stoppage's restart timer was stamped when play stopped, so
                    // the 2.5 s wait has already passed unless the card was closed within 2.5 s.
                    setGameState(GameState.STOPPAGE);
                    clearChaseCam();
                }
            }
            
            
            // Physics, the carrier history, bench stamina and shadows update in every unpaused
            // state except INTRO, which returns earlier.
            _game.updatePhysics(gameTime);            
            // These run in every unpaused state after INTRO, including dead-ball states, so the
            // carrier history and bench stamina count frames, not live play.
            addPrevBallCarrier(getBallCarrier());
            updateSubsStamina();
            updatePlayerShadows();

            // tutorial stuff
            if (_tutorialState != TutorialState.NONE)
            {
                // A tutorial step waits until its StartMethod returns true, then shows its
                // message. After that, CheckMethod is polled each frame to choose success or
                // failure.
                TutorialData data = _tutorialList[_tutorialIndex];
                if (data.IsActive)
                {
                    // SUCCESS runs the step's SuccessProc, which usually advances the index.
                    // FAILURE runs FailureProc with the step's message, which usually jumps to the
                    // step's failure index.
                    TutorialStepResult result = data.CheckMethod();

                    if (result == TutorialStepResult.SUCCESS)
                    {
                        data.SuccessProc();
                    }
                    else if (result == TutorialStepResult.FAILURE)
                    {
                        data.FailureProc(data.FailureMessage);
                    }
                }
                else
                {
                    // StartMethod gates the step. For example, checkInGameTutorial holds a step
                    // back until play is live.
                    if (data.StartMethod())
                    {
                        showNextTutorial();
                    }
                }
            }
        }

        /// <summary>
        /// The default queued lineup is exactly the players now in each slot, goalies included, so
        /// a dead ball with no requests changes nobody.
        /// </summary>
        private void initNewPlayers()
        {            
            _newPlayers = new PlayerInfo[2, 5];
            for (int team = 0; team < 2; team++)
            {
                for (int i = 0; i < 5; i++)
                {
                    _newPlayers[team, i] = _players[team, i].Info;
                }
            }
        }

        /// <summary>
        /// Leaves the match. bUpdateStats is true only from the end-of-game box; quitting from the
        /// pause menu or a tutorial passes false.
        /// </summary>
        private void endGame(Boolean bUpdateStats)
        {
            // The uniform models for all ten roster entries are cleared so a later game builds new
            // ones.
            if( bUpdateStats)
                updateStats();
            // Covers ten roster entries per team, starters and bench.
            for (int team = 0; team < 2; team++)
            {
                for (int i = 0; i < 10; i++)
                {
                    _teams[team].Players[i].ModelDraw = null;
                }
            }
            // quitGame is called before the crowd cue is stopped.
            _game.quitGame(bUpdateStats);
            _crowdCue.Stop(AudioStopOptions.Immediate);
        }

        /// <summary>
        /// Puts back the blend, depth and sampler states that SpriteBatch changes, so later 3D
        /// drawing uses alpha blending, depth testing and wrapped linear sampling.
        /// </summary>
        public void RestoreRenderState()
        {
            _game.GraphicsDevice.BlendState = BlendState.AlphaBlend;
            _game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            _game.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
        }

        private void addPrevBallCarrier(Player player)
        {
            // This is a shifting history with one entry per Update frame. Index 0 is the current
            // frame's carrier (or null) and index 79 is 79 frames ago. The oldest entry drops off.
            for (int i = NUM_PREV_BALL_CARRIERS - 1; i > 0; i--)
            {
                _ballCarriers[i] = _ballCarriers[i - 1];
            }

            _ballCarriers[0] = player;
        }

        public Player getPrevBallCarrier(int i)
        {
            // i must be 0 to NUM_PREV_BALL_CARRIERS - 1. Entries can be null for frames with no
            // carrier.
            return _ballCarriers[i];
        }

        /// <summary>
        /// Clears the frame and gives the particle system the normal camera's matrices. It uses
        /// _camera directly rather than the Camera property, so particles are set up with the
        /// overhead view even while the chase cam is active.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            _game.GraphicsDevice.Clear(Color.CornflowerBlue);

            _particleSystem.SetCamera(_camera.View, _camera.Projection);

            RestoreRenderState();
        }

        /// <summary>
        /// Asks each player, in team and slot order, to draw its own info.
        /// </summary>
        public void drawPlayerInfo()
        {
            for (int team = 0; team < 2; team++)
            {
                for (int player = 0; player < 5; player++)
                {
                    _players[team, player].drawPlayerInfo();
                }
            }
        }

        /// <summary>
        /// Resets the team's per-game state: strategy, neutral momentum (1), period scores, and
        /// stats and stamina for the whole roster.
        /// </summary>
        public void setTeam(int whichTeam, TeamNames team)
        {
            // TeamNames doubles as an index into the league's team list.
            _teams[whichTeam] = _game.League.Teams[(int)team];
            _teams[whichTeam].loadTextures(whichTeam, team);

            _teams[whichTeam].Strategy = Strategy.NORMAL;
            // 1 is neutral momentum. updateMomentum moves it away from this value and
            // adjustMomentum moves it back.
            _teams[whichTeam].Momentum = 1f;

            for (int i = 0; i < _teams[whichTeam].PeriodScore.Length; i++)
            {
                _teams[whichTeam].PeriodScore[i] = 0;
            }

            // TEAM_TEXT_X_OFFSET is 10 here and is used as the roster size. Roster slots 0-4 are
            // starters and 5-9 are the bench.
            for (int i = 0; i < TEAM_TEXT_X_OFFSET; i++)
            {
                _teams[whichTeam].Players[i].GameStats.resetStats();
                _teams[whichTeam].Players[i].Stamina = 1f;
            }
        }

        /// <summary>
        /// Sets the default starting lineup for a team
        /// </summary>
        /// <param name="whichTeam">VISITING or HOME</param>
        private void setDefaultStartingLineup(int whichTeam)
        {
            for (int i = 0; i < 5; i++)
            {
                // Slot i gets roster entry i, so slots and starter positions line up.
                if (_players[whichTeam, i] != null)
                {
                    _players[whichTeam, i].Info = _teams[whichTeam].Players[i];
                }
            }
        }

        /// <summary>
        /// Total scores live on the Team objects. Per-period scores are cleared in setTeam.
        /// </summary>
        private void resetScores()
        {
            _teams[0].Score = 0;
            _teams[1].Score = 0;
        }

        /// <summary>
        /// Six banners, each picking its texture independently, so the same image can appear more
        /// than once.
        /// </summary>
        private void setupBanners()
        {
            FieldBanner banner;

            int numBanners = 5;

            Texture2D[] banners = new Texture2D[numBanners];
            banners[0] = _game.Content.Load<Texture2D>("meshes/field/banners/the_rev");
            banners[1] = _game.Content.Load<Texture2D>("meshes/field/banners/wraithlogo_128");
            banners[2] = _game.Content.Load<Texture2D>("meshes/field/banners/naql_logo_half");
            banners[3] = _teams[HOME_TEAM].Logo;
            // Only a championship game shows the visiting logo. Otherwise slot 4 repeats banner 1.
            banners[4] = isChampionshipGame() ? _teams[VISITING_TEAM].Logo : banners[1];

            // Next(n) returns 0 to n - 1.
            Texture2D myTexture = banners[_game.Random.Next(numBanners)];
            banner = new FieldBanner(_game, myTexture, Side.WEST, BannerPosition.RIGHT);
            addGameObject(banner);

            myTexture = banners[_game.Random.Next(numBanners)];
            banner = new FieldBanner(_game, myTexture, Side.WEST, BannerPosition.LEFT);
            addGameObject(banner);

            myTexture = banners[_game.Random.Next(numBanners)];
            banner = new FieldBanner(_game, myTexture, Side.EAST, BannerPosition.CENTER);
            addGameObject(banner);

            myTexture = banners[_game.Random.Next(numBanners)];
            banner = new FieldBanner(_game, myTexture, Side.EAST, BannerPosition.LEFT);
            addGameObject(banner);

            // North banners draw from slots 0-3 only, so the visiting logo never appears there.
            myTexture = banners[_game.Random.Next(numBanners - 1)];
            banner = new FieldBanner(_game, myTexture, Side.NORTH, BannerPosition.LEFT);
            addGameObject(banner);

            myTexture = banners[_game.Random.Next(numBanners - 1)];
            banner = new FieldBanner(_game, myTexture, Side.NORTH, BannerPosition.RIGHT);
            addGameObject(banner);
        }

        /// <summary>
        /// The north goal sits at Z = -400 in the model's own orientation. The south goal needs a
        /// half turn to face center.
        /// </summary>
        private void setupNorthGoal()
        {            
            Model model = _game.Content.Load<Model>("meshes/field/goal");
            Goal goal = new Goal(_game, model, new Vector3(0, 0, -GOALLINE));

            goal.DrawOrder = 1;
            addGameObject(goal);
        }

        private void setupSouthGoal()
        {            
            Model model = _game.Content.Load<Model>("meshes/field/goal");
            Goal goal = new Goal(_game, model, new Vector3(0, 0, GOALLINE));

            // south goal needs to point toward 0,0,0
            goal.Orientation = Matrix.CreateRotationY(MathHelper.Pi);
            goal.DrawOrder = 1;
            addGameObject(goal);
        }

        /// <summary>
        /// Four benches at X = ±450, outside the sidelines at ±310, and at Z = ±110, all given a
        /// quarter turn. Each bench's shadow is registered right after the bench.
        /// </summary>
        private void setupBenches()
        {            
            Model model = _game.Content.Load<Model>("meshes/field/bench");
            Bench bench = new Bench(_game, model, new Vector3(450f, 0, BENCH_Z));

            bench.Orientation = Matrix.CreateRotationY(MathHelper.PiOver2);
            addGameObject(bench);
            addGameObject(bench.Shadow);

            bench = new Bench(_game, model, new Vector3(-450f, 0, BENCH_Z));
            bench.Orientation = Matrix.CreateRotationY(MathHelper.PiOver2);
            addGameObject(bench);
            addGameObject(bench.Shadow);

            bench = new Bench(_game, model, new Vector3(450f, 0, -BENCH_Z));
            bench.Orientation = Matrix.CreateRotationY(MathHelper.PiOver2);
            addGameObject(bench);
            addGameObject(bench.Shadow);

            bench = new Bench(_game, model, new Vector3(-450f, 0, -BENCH_Z));
            bench.Orientation = Matrix.CreateRotationY(MathHelper.PiOver2);
            addGameObject(bench);
            addGameObject(bench.Shadow);
        }

        /// <summary>
        /// The period may start only once no player, goalies included, is still walking to a
        /// scripted target.
        /// </summary>
        private bool readyForPeriodStart()
        {
            for (int team = 0; team < 2; team++)
            {
                for (int i = 0; i < 5; i++)
                {
                    Player player = _players[team, i];
                    if (player != null && player.isTargetControlled())
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Handles the horn at the end of a period, or after an overtime score. It either ends the
        /// game or enters intermission and prepares the next period. Then it stamps _periodEndTime
        /// and, unless a championship celebration is starting, shows the period box.
        /// </summary>
        private void doEndOFPeriod()
        {
            // By default the box stays up for 60 s, the same length as the intermission limit.
            long endTime = END_PERIOD_TIME;
            bool gameOver = false;

            if (_period >= NUM_PERIODS)
            {
                // The game can only end from period 3 on. It ends when the scores differ, or when
                // it is a league regular-season game (no Playoffs) that is still tied after
                // overtime. Exhibition and playoff ties keep adding overtime periods.
                if (_teams[VISITING_TEAM].Score != _teams[HOME_TEAM].Score || (_period > NUM_PERIODS && _leagueInstance != null && _leagueInstance.Playoffs == null))
                {
                    gameOver = true;
                    // END_GAME starts no substitutions; setGameState only does that for SCORE,
                    // STOPPAGE and INTERMISSION.
                    setGameState(GameState.END_GAME);
                    // The end-of-game box uses a very long display time so it stays up until
                    // dismissed.
                    endTime = 1000000000L;

                    if (_teams[HOME_TEAM].Score > _teams[VISITING_TEAM].Score || isChampionshipGame())
                    {
                        // The crowd cheers for a home win, or for any championship result.
                        _game.playAmbientSound("CROWD_CHEER_1");
                    }

                    if (isChampionshipGame())
                    {
                        // The trophy celebration goes to the team with more points. A tie can't
                        // reach here in a championship game because Playoffs is non-null.
                        int index = (_teams[HOME_TEAM].Score > _teams[VISITING_TEAM].Score) ? HOME_TEAM : VISITING_TEAM;

                        // The goalie (index 0) walks to the trophy while players 1-4 form a square
                        // 16 units from center, each facing inward.
                        _players[index, 0].setTarget(TROPHY_POINT, _players[index, 0].getForwardDirection());
                        // Each celebrating player drops the ball as it is sent to its spot.
                        _players[index, 0].dropBall(false);

                        _players[index, 1].setTarget(new Vector3(-CELEBRATION_OFFSET_DISTANCE, 0, -CELEBRATION_OFFSET_DISTANCE), -MathHelper.PiOver4);
                        _players[index, 1].dropBall(false);

                        _players[index, 2].setTarget(new Vector3(-CELEBRATION_OFFSET_DISTANCE, 0, CELEBRATION_OFFSET_DISTANCE), MathHelper.PiOver4);
                        _players[index, 2].dropBall(false);

                        _players[index, 3].setTarget(new Vector3(CELEBRATION_OFFSET_DISTANCE, 0, -CELEBRATION_OFFSET_DISTANCE), -(MathHelper.PiOver2 + MathHelper.PiOver4));
                        _players[index, 3].dropBall(false);

                        _players[index, 4].setTarget(new Vector3(CELEBRATION_OFFSET_DISTANCE, 0, CELEBRATION_OFFSET_DISTANCE), MathHelper.PiOver2 + MathHelper.PiOver4);
                        _players[index, 4].dropBall(false);

                        // The trophy created hidden in createTrophy appears now.
                        _trophy.Visible = true;
                    }
                }                
            }

            // For a non-final period, the state changes and the period counter increments here.
            // The next period's lineup targets are set now, while player positions are still
            // valid.
            if (!gameOver)
            {
                // The period actual ends after the intermission is over
                // However, the players need to start moving for the next period
                // as soon as possible.
                setGameState(GameState.INTERMISSION);
                // recenterBall takes the ball from any carrier and sets it at center for the next
                // surge.
                recenterBall();

                // but the counter gets incremented now.
                _period++;

                // We start to set the target here because the position is
                // currently reliable.
                setTargetsToSurgeStartPoints();

                _restartReady = false;
            }

            // Stamped for both intermission and game end. Update's 60 s intermission limit and the
            // clock-box flash both measure from here.
            _periodEndTime = TimeHelper.getElapsedAltMillis();

            _game.playAmbientSound("HORN");

            // During a championship celebration the period box is not shown here. Update shows it
            // later, once the goalie reaches center and A is pressed.
            if (!isCelebrating())
                showEndOfPeriodBox(endTime);
        }

        /// <summary>
        /// nullifyPeriodBox clears _periodBox after the fade-out. The END_GAME branch of Update and
        /// drawOtherGraphics test that field.
        /// </summary>
        private void showEndOfPeriodBox(long time)
        {
            _periodBox = new EndOfPeriodBox(_game, _game.SpriteBatch, _popupMessageManager, new Rectangle(500, 340, 900, 292));
            _periodBox.setTimes(0, SUBS_MESSAGE_FADE_TIME, time, SUBS_MESSAGE_FADE_TIME);
            _periodBox.MaxAlpha = 1.0f;
            _periodBox.Disposed += new EventHandler<EventArgs>(nullifyPeriodBox);
            _periodBox.start();
        }

        /// <summary>
        /// Identity test of the PlayerInfo reference against the five current slots.
        /// </summary>
        private bool isInGame(PlayerInfo info, int team)
        {
            for (int i = 0; i < 5; i++)
            {
                if (info == _players[team, i].Info)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Calls updateStamina on every roster entry not currently on the field. For example, a
        /// player benched for 10000 frames has received a total of 0.416 in these calls.
        /// </summary>
        private void updateSubsStamina()
        {
            for (int team = 0; team < 2; team++)
            {
                for (int i = 0; i < TEAM_TEXT_X_OFFSET; i++)
                {
                    PlayerInfo info = _teams[team].Players[i];
                    if (!isInGame(info, team))
                    {
                        // Bench players change stamina by a fixed amount once per Update frame, so
                        // the rate depends on frame rate, not elapsed time.
                        info.updateStamina(-0.0000416f);
                    }
                }
            }
        }

        /// <summary>
        /// Only league games record anything. Exhibition games leave this method with no effect.
        /// </summary>
        private void updateStats()
        {
            if (_leagueInstance != null)
            {
                // update player stats
                if (_leagueInstance.Playoffs == null)
                {
                    for (int team = 0; team < 2; team++)
                    {
                        for (int i = 0; i < TEAM_TEXT_X_OFFSET; i++)
                        {
                            // Season totals are only updated outside the playoffs. The league
                            // result is recorded in both cases, along with whether overtime was
                            // played.
                            _teams[team].Players[i].SeasonStats.addStats(_teams[team].Players[i].GameStats);                            
                        }
                    }
                }

                _leagueInstance.addResult(_teams[VISITING_TEAM].Score, _teams[HOME_TEAM].Score, _period > NUM_PERIODS);

                // updates the league home screen (game result count)
                PlatformUtil.Menu.Manager.GameScreen screen = QuickballGame.getInstance().ScreenManager.CurrentScreen;
                // If the league home screen is showing, it is refreshed to count the new result.
                if (screen is LeagueHomeScreen)
                {
                    ((LeagueHomeScreen)screen).updateScreen();
                }
            }
        }

        /// <summary>
        /// Any carrier drops the ball first so it isn't pulled along with the player.
        /// </summary>
        public void recenterBall()
        {
            Player player = getBallCarrier();
            if (player != null)
            {
                player.dropBall(true);
            }

            _ball.moveTo(new Vector3(0, 10, 0));
        }

        /// <summary>
        /// Live play resumes from a surge or after a score. Setting _scoreType to NONE ends the
        /// scoreboard flash. setGameState(IN_GAME) clears every player's target and starts the game
        /// watch outside tutorials.
        /// </summary>
        public void restartGame()
        {
            _scoreType = ScoreType.NONE;
            setGameState(GameState.IN_GAME);            
            _game.playAmbientSound("SINGLE_WHISTLE");
            _restartReady = false;
            _restartBegun = false;
        }

        /// <summary>
        /// With the 2.2 margin, the limits work out to |Z| ≤ 497.8 and |X| ≤ 307.8, so a ball
        /// resting on a line does not yet count.
        /// </summary>
        protected void checkRestartTime()
        {            
            // The ball's radius is 2.2, so the whole ball must be inside the lines, resting, and
            // past the inbound pass before the clock restarts.
            if (Math.Abs(_ball.getActualBallPosition().Z) <= BASELINE - 2.2f &&
                Math.Abs(_ball.getActualBallPosition().X) <= SIDELINE - 2.2f &&
                _state == GameState.STOPPAGE &&
                _inBoundsPassMade &&
                _ball.State == BallState.IN_POSSESSION)
            {
                restartClock();
            }
        }

        /// <summary>
        /// Ends a stoppage. The game watch starts only outside tutorials, while the alt watch
        /// always starts. setGameState(IN_GAME) also clears every player's target, the thrower's
        /// included.
        /// </summary>
        public void restartClock()
        {
            if (_tutorialState == TutorialState.NONE)
                TimeHelper.startGamewatch();

            TimeHelper.startAltWatch();
            _restartReady = false;
            _restartBegun = false;
            _inBoundsPassMade = false;
            setGameState(GameState.IN_GAME);
        }

        /// <summary>
        /// Builds the painted lines as components. The order matters, because trim copies must be
        /// added before the lines drawn over them.
        /// </summary>
        private void createFieldLines()
        {            
            // Center circle of size 24, drawn 0.2 above the ground.
            ObjectMarker circle = new ObjectMarker(_game, MarkerType.CIRCLE, MIDFIELD_CIRCLE_SIZE);
            circle.Position = new Vector3(0, 0.2f, 0);
            circle.Visible = true;
            circle.updateColor(Color.White.ToVector3());
            addGameObject(circle);

            // The end-zone trim is added before the main lines, so the white lines are drawn over
            // it.
            createEndzoneTrim();

            // south baseline
            addGameObject(new FieldLine(_game, new Vector2(-SIDELINE, BASELINE), new Vector2(SIDELINE, BASELINE), HORIZ_LINE_HEIGHT, BOUNDARY_LINE_WIDTH, true));

            // north baseline
            addGameObject(new FieldLine(_game, new Vector2(-SIDELINE, -BASELINE), new Vector2(SIDELINE, -BASELINE), HORIZ_LINE_HEIGHT, BOUNDARY_LINE_WIDTH, true));

            // north endzone front
            addGameObject(new FieldLine(_game, new Vector2(-ENDZONE_SIDE, -GOALLINE), new Vector2(ENDZONE_SIDE, -GOALLINE), HORIZ_LINE_HEIGHT, BOUNDARY_LINE_WIDTH, true));

            // south endzone front
            addGameObject(new FieldLine(_game, new Vector2(-ENDZONE_SIDE, GOALLINE), new Vector2(ENDZONE_SIDE, GOALLINE), HORIZ_LINE_HEIGHT, BOUNDARY_LINE_WIDTH, true));

            // north zone line trim
            FieldLine fieldLine = new FieldLine(_game, new Vector2(-SIDELINE, -ZONELINE - SECOND_ZONE_LINE_OFFSET), new Vector2(SIDELINE, -ZONELINE - SECOND_ZONE_LINE_OFFSET), 0.1f, ZONE_LINE_WIDTH, true);
            // Each zone line is a slightly lower, offset copy in the secondary color drawn under
            // the primary line, so it shows as a two-color trim.
            fieldLine.updateColor(getDarkerColor(_teams[VISITING_TEAM].SecondaryColor.ToVector3()));
            addGameObject(fieldLine);

            // north zone line (this line is in front of the previous one, so the trim covers it)
            fieldLine = new FieldLine(_game, new Vector2(-SIDELINE, -ZONELINE), new Vector2(SIDELINE, -ZONELINE), HORIZ_LINE_HEIGHT, ZONE_LINE_WIDTH, true);
            fieldLine.updateColor(getDarkerColor(_teams[VISITING_TEAM].PrimaryColor.ToVector3()));
            addGameObject(fieldLine);

            // south zone line trim
            fieldLine = new FieldLine(_game, new Vector2(-SIDELINE, ZONELINE + SECOND_ZONE_LINE_OFFSET), new Vector2(SIDELINE, ZONELINE + SECOND_ZONE_LINE_OFFSET), 0.1f, ZONE_LINE_WIDTH, true);
            fieldLine.updateColor(getDarkerColor(_teams[HOME_TEAM].SecondaryColor.ToVector3()));
            addGameObject(fieldLine);

            // south zone line (this line is in front of the previous one, so the trim covers it)
            fieldLine = new FieldLine(_game, new Vector2(-SIDELINE, ZONELINE), new Vector2(SIDELINE, ZONELINE), HORIZ_LINE_HEIGHT, ZONE_LINE_WIDTH, true);
            fieldLine.updateColor(getDarkerColor(_teams[HOME_TEAM].PrimaryColor.ToVector3()));
            addGameObject(fieldLine);

            // left sideline
            addGameObject(new FieldLine(_game, new Vector2(-SIDELINE, -BASELINE), new Vector2(-SIDELINE, BASELINE), VERT_LINE_HEIGHT, INTERIOR_LINE_WIDTH, true));

            // right sideline
            addGameObject(new FieldLine(_game, new Vector2(SIDELINE, -BASELINE), new Vector2(SIDELINE, BASELINE), VERT_LINE_HEIGHT, INTERIOR_LINE_WIDTH, true));

            // endzone left limit
            addGameObject(new FieldLine(_game, new Vector2(-ENDZONE_SIDE, -BASELINE), new Vector2(-ENDZONE_SIDE, -GOALLINE), VERT_LINE_HEIGHT, INTERIOR_LINE_WIDTH, true));            

            // endzone right limit
            addGameObject(new FieldLine(_game, new Vector2(ENDZONE_SIDE, -BASELINE), new Vector2(ENDZONE_SIDE, -GOALLINE), VERT_LINE_HEIGHT, INTERIOR_LINE_WIDTH, true));

            // other endzone left limit
            addGameObject(new FieldLine(_game, new Vector2(-ENDZONE_SIDE, GOALLINE), new Vector2(-ENDZONE_SIDE, BASELINE), VERT_LINE_HEIGHT, INTERIOR_LINE_WIDTH, true));            

            // other endzone right limit
            addGameObject(new FieldLine(_game, new Vector2(ENDZONE_SIDE, GOALLINE), new Vector2(ENDZONE_SIDE, BASELINE), VERT_LINE_HEIGHT, INTERIOR_LINE_WIDTH, true));

            // goal creases
            ObjectMarker marker = new ObjectMarker(_game, MarkerType.GOAL_CREASE, CREASE_RADIUS);
            // The crease markers sit at Z = ±374, 26 (CREASE_EXTENSION) in front of each goal
            // line, and each is rotated to face the field.
            marker.Position = new Vector3(0, 0.3f, 374f);
            marker.Visible = true;
            marker.updateColor(Color.White.ToVector3());
            marker.Orientation = Matrix.CreateRotationY(MathHelper.Pi);
            addGameObject(marker);

            marker = new ObjectMarker(_game, MarkerType.GOAL_CREASE, CREASE_RADIUS);
            marker.Position = new Vector3(0, 0.3f, -374f);
            marker.Visible = true;
            marker.updateColor(Color.White.ToVector3());
            marker.Orientation = Matrix.CreateRotationY(0);
            addGameObject(marker);
        }

        /// <summary>
        /// The trophy is built hidden at TROPHY_POINT and registered like every other component.
        /// </summary>
        private void createTrophy()
        {
            _trophy = new VisibleObject(_game, _game.Content.Load<Model>("meshes/field/trophy"));
            _trophy.Position = TROPHY_POINT;
            _trophy.Visible = false;
            addGameObject(_trophy);
        }

        /// <summary>
        /// The trim is a rectangle at |X| = 84, running from 6 inside the baseline to 6 beyond the
        /// goal line. Its front edge stops at |X| = 28 on each side, leaving a gap the width of the
        /// goal.
        /// </summary>
        private void createEndzoneTrim()
        {
            // The south end zone always uses home colors. The north end zone uses home colors
            // except in a championship game, where the visiting team's color and logo are used.
            Vector3 color = getDarkerColor(_teams[HOME_TEAM].PrimaryColor.ToVector3());
            int teamIndex = HOME_TEAM;

            if (isChampionshipGame())
            {
                color = getDarkerColor(_teams[VISITING_TEAM].PrimaryColor.ToVector3());
                teamIndex = VISITING_TEAM;
            }

            // north endzone trim
            // back horizontal
            FieldLine fieldLine = new FieldLine(_game, new Vector2(-84f, -BASELINE + TRIM_OFFSET), new Vector2(84f, -BASELINE + TRIM_OFFSET), HORIZ_LINE_HEIGHT, BOUNDARY_LINE_WIDTH, true);
            fieldLine.updateColor(color);
            addGameObject(fieldLine);

            // front horizontal left
            fieldLine = new FieldLine(_game, new Vector2(-84f, -GOALLINE - TRIM_OFFSET), new Vector2(-28f, -GOALLINE - TRIM_OFFSET), HORIZ_LINE_HEIGHT, BOUNDARY_LINE_WIDTH, true);
            fieldLine.updateColor(color);
            addGameObject(fieldLine);

            // front horizontal right
            fieldLine = new FieldLine(_game, new Vector2(28f, -GOALLINE - TRIM_OFFSET), new Vector2(84f, -GOALLINE - TRIM_OFFSET), HORIZ_LINE_HEIGHT, BOUNDARY_LINE_WIDTH, true);
            fieldLine.updateColor(color);
            addGameObject(fieldLine);

            // Left vertical
            fieldLine = new FieldLine(_game, new Vector2(-84f, -BASELINE + TRIM_OFFSET), new Vector2(-84f, -GOALLINE - TRIM_OFFSET), TRIM_VERT_LINE_HEIGHT, BOUNDARY_LINE_WIDTH, true);
            fieldLine.updateColor(color);
            addGameObject(fieldLine);

            // Right vertical
            fieldLine = new FieldLine(_game, new Vector2(84f, -BASELINE + TRIM_OFFSET), new Vector2(84f, -GOALLINE - TRIM_OFFSET), TRIM_VERT_LINE_HEIGHT, BOUNDARY_LINE_WIDTH, true);
            fieldLine.updateColor(color);
            addGameObject(fieldLine);

            // logo
            ObjectMarker logo = new ObjectMarker(_game, _teams[teamIndex].Logo, ENDZONE_LOGO_SIZE, false);
            // Logos lie flat at Z = ±458, inside the end zone, at 90% opacity.
            logo.Position = new Vector3(0, 0.3f, -458f);
            logo.Visible = true;
            logo.updateColor(Color.White.ToVector3());
            logo.updateAlpha(0.9f);
            logo.Orientation = Matrix.CreateRotationY(0f);
            addGameObject(logo);

            // south endzone trim
            color = getDarkerColor(_teams[HOME_TEAM].PrimaryColor.ToVector3());
            
            // back horizontal
            fieldLine = new FieldLine(_game, new Vector2(-84f, BASELINE - TRIM_OFFSET), new Vector2(84f, BASELINE - TRIM_OFFSET), HORIZ_LINE_HEIGHT, BOUNDARY_LINE_WIDTH, true);
            fieldLine.updateColor(color);
            addGameObject(fieldLine);

            // front horizontal left
            fieldLine = new FieldLine(_game, new Vector2(-84f, GOALLINE + TRIM_OFFSET), new Vector2(-28f, GOALLINE + TRIM_OFFSET), HORIZ_LINE_HEIGHT, BOUNDARY_LINE_WIDTH, true);
            fieldLine.updateColor(color);
            addGameObject(fieldLine);

            // front horizontal right
            fieldLine = new FieldLine(_game, new Vector2(28f, GOALLINE + TRIM_OFFSET), new Vector2(84f, GOALLINE + TRIM_OFFSET), HORIZ_LINE_HEIGHT, BOUNDARY_LINE_WIDTH, true);
            fieldLine.updateColor(color);
            addGameObject(fieldLine);

            // Left vertical
            fieldLine = new FieldLine(_game, new Vector2(-84f, GOALLINE + TRIM_OFFSET), new Vector2(-84f, BASELINE - TRIM_OFFSET), TRIM_VERT_LINE_HEIGHT, BOUNDARY_LINE_WIDTH, true);
            fieldLine.updateColor(color);
            addGameObject(fieldLine);

            // Right vertical
            fieldLine = new FieldLine(_game, new Vector2(84f, GOALLINE + TRIM_OFFSET), new Vector2(84f, BASELINE - TRIM_OFFSET), TRIM_VERT_LINE_HEIGHT, BOUNDARY_LINE_WIDTH, true);
            fieldLine.updateColor(color);
            addGameObject(fieldLine);

            // logo
            logo = new ObjectMarker(_game, _teams[1].Logo, ENDZONE_LOGO_SIZE, false);
            // Home logo at the south end, turned half a turn so it reads from the field side.
            logo.Position = new Vector3(0, 0.3f, 458f);
            logo.Visible = true;
            logo.updateColor(Color.White.ToVector3());
            logo.updateAlpha(0.9f);
            logo.Orientation = Matrix.CreateRotationY(MathHelper.Pi);
            addGameObject(logo);
        }

        /// <summary>
        /// Opens the current tutorial step. Update calls it once the step's StartMethod returns
        /// true.
        /// </summary>
        private void showNextTutorial()
        {
            TutorialData data = _tutorialList[_tutorialIndex];

            // HoldInput steps pause the game and both watches while the message is up. goToStep
            // resumes them.
            if (data.HoldInput)
            {
                _paused = true;
                _crowdCue.Stop(AudioStopOptions.Immediate);
                TimeHelper.stopGamewatch();
                TimeHelper.stopAltWatch();
            }

            // SetupProc runs before the message is created, so any setup moves have already begun
            // when the text appears.
            data.SetupProc();

            _tutorialMsg = new TutorialMessage(_game, _game.SpriteBatch, _popupMessageManager, data);
            _tutorialMsg.setTimes(0, 200, 1000000000L, 200);
            _tutorialMsg.MaxAlpha = 1.0f;
            _tutorialMsg.start();

            if (_pausedBox != null)
            {
                // An open pause box is hidden while the tutorial message is shown.
                _pausedBox.Visible = false;
            }
        }

        /// <summary>
        /// Used for Start presses, loss of window focus and controller disconnects. Stopping both
        /// watches freezes the shot clock, restart timers and period clock together.
        /// </summary>
        private void pauseGame()
        {
            _paused = true;
            _game.playAmbientSound("TWO_TONES_5");

            // The pause box loses one button row in tutorials and gains one when substitutions are
            // allowed.
            int height = 292;

            if (_tutorialState != TutorialState.NONE)
            {
                height -= BUTTON_ICON_HEIGHT;
            }
            else if (isSubbingAllowed())
            {
                height += BUTTON_ICON_HEIGHT;
            }

            // 900 px wide box at (500, 370), with the height computed above.
            _pausedBox = new PausedBox(_game, _game.SpriteBatch, _popupMessageManager, new Rectangle(500, 370, 900, height));
            _pausedBox.setTimes(0, 200, 1000000000L, 200);
            _pausedBox.MaxAlpha = 1.0f;
            _pausedBox.start();
            // The box is started but left invisible here.
            _pausedBox.Visible = false;            
            _crowdCue.Stop(AudioStopOptions.Immediate);
            TimeHelper.stopGamewatch();
            TimeHelper.stopAltWatch();            
        }

        /// <summary>
        /// Does nothing while the subs dialog is open, so the game stays paused until that dialog
        /// closes.
        /// </summary>
        private void resumeGame()
        {
            if (!IsSubsScreenUp)
            {
                _paused = false;
                _game.playAmbientSound("TWO_TONES_6");

                if (_pausedBox != null)
                {
                    _pausedBox.startFadeOut();
                }

                _restartNow = true;

                // Pausing stops the crowd cue, and a stopped XACT cue can't be replayed, so a new
                // cue is fetched.
                if (_crowdCue != null && !_crowdCue.IsPlaying)
                {
                    _crowdCue = _game.SoundBank.GetCue("CROWD_AMBIENT_2");
                    _crowdCue.SetVariable("Volume", _game.Settings.getFloatSetting(GameResources.GS_CrowdVolume));
                    _crowdCue.Play();
                }

                // The game clock resumes only during live play and outside tutorials. The alt
                // watch, used for shot clock and timers, always resumes.
                if (_state == GameState.IN_GAME && _tutorialState == TutorialState.NONE)
                {
                    TimeHelper.startGamewatch();
                }

                TimeHelper.startAltWatch();
            }
        }

        /// <summary>
        /// Scales each channel by 0.6, so (1, 0.5, 0) becomes (0.6, 0.3, 0).
        /// </summary>
        private Vector3 getDarkerColor(Vector3 color)
        {
            return new Vector3(color.X * DARKER_COLOR_PCT, color.Y * DARKER_COLOR_PCT, color.Z * DARKER_COLOR_PCT);
        }

        /// <summary>
        /// Checks the ball's own possession state first, then returns the first player in
        /// team-then-slot order whose HasBall is set. Returns null when nobody holds the ball.
        /// </summary>
        public Player getBallCarrier()
        {
            if (_ball.isInPossession())
            {
                for (int team = 0; team < 2; team++)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        if (_players[team, i].HasBall)
                        {
                            return _players[team, i];
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Hands player to whichever user controls the nearest local teammate: that user's index is
        /// moved onto player, and updateAIPlayers returns the teammate the user left to AI.
        /// </summary>
        public void setClosestLocalTeammate(int team, Vector3 position, Player player)
        {
            // 9999 means "none found". Only locally controlled teammates closer than this can take
            // over control.
            float closestDistance = 9999f;
            PlayerIndex closestPlayerIndex = PlayerIndex.One;

            for (int i = 0; i < 5; i++)
            {
                Player targetPlayer = _players[team, i];

                if (targetPlayer != null && targetPlayer != player)
                {
                    float difference = Vector3.Distance(position, targetPlayer.Position);

                    if (difference < closestDistance)
                    {
                        if (targetPlayer.Source == PlayerSource.LOCAL)
                        {
                            closestPlayerIndex = targetPlayer.Index;
                            closestDistance = difference;
                        }
                    }
                }
            }

            if (closestDistance < 9999f)
            {
                _controlManager.updateUser(closestPlayerIndex, player);
                updateAIPlayers();
            }
        }

        /// <summary>
        /// Decided from the controller options, not from the players' current Source, so it stays
        /// true even while every player is momentarily AI-driven.
        /// </summary>
        public bool isTeamHuman(int team)
        {
            for (int i = 0; i < 4; i++)
            {
                if ((_options.Controls[i] == ControlTeam.HOME_TEAM && team == HOME_TEAM) ||
                    (_options.Controls[i] == ControlTeam.VISITING_TEAM && team == VISITING_TEAM))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses each player's current Source, unlike isTeamHuman.
        /// </summary>
        public bool isTeamAllAI(int team)
        {
            for (int i = 0; i < 5; i++)
            {
                Player player = _players[team, i];
                if (player != null && player.Source != PlayerSource.AI)
                {
                    return false;
                }
            }

            return true;
        }

        public void updateAIPlayers()
        {
            for (int team = 0; team < 2; team++)
            {
                for (int i = 0; i < 5; i++)
                {
                    // Every player that no user is controlling becomes AI-driven again.
                    if (!_controlManager.isPlayerControlled(_players[team, i]))
                    {
                        _players[team, i].Source = PlayerSource.AI;
                    }
                }
            }
        }

        /// <summary>
        /// True if any of the four pads pressed the button this frame.
        /// </summary>
        public Boolean isButtonPressed(Buttons button)
        {
            for (int i = 0; i < 4; i++)
            {
                if (_game.InputProcessor.isNewButtonDown((PlayerIndex) i, button))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reports the lowest-numbered pad that pressed the button. pi is left unchanged when no
        /// pad did.
        /// </summary>
        public bool isButtonPressed(Buttons button, ref PlayerIndex pi)
        {
            for (int i = 0; i < 4; i++)
            {
                if (_game.InputProcessor.isNewButtonDown((PlayerIndex)i, button))
                {
                    pi = (PlayerIndex) i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the clock text from the time left in the options, reusing _clockChars so only the
        /// final string is allocated.
        /// </summary>
        private String getFormattedTime()
        {
            int minutes;
            int seconds;
            int centis;

            if (_options.isUnderOneMinute())
            {
                centis = _options.getMillisLeftInPeriod();
                seconds = _options.getSecondsLeftInPeriod();

                // Under a minute the clock shows seconds and tenths. With 12345 ms left and 12
                // seconds reported, this gives "12.3". The leading digit becomes a space when
                // seconds < 10 and is trimmed.
                _clockChars[0] = (seconds / 10) > 0 ? (char)((seconds / 10) + '0') : ' ';
                _clockChars[1] = (char)((seconds % 10) + '0');
                _clockChars[2] = '.';
                _clockChars[3] = (char)((centis / 100) % 10 + '0');
                _clockChars[4] = ' ';
            }
            else
            {
                // Otherwise it shows minutes and seconds. For 754 s: minutes = 12, tens = 34 / 10
                // = 3, units = 4, giving "12:34".
                seconds = _options.getSecondsLeftInPeriod();
                minutes = seconds / 60;

                _clockChars[0] = (minutes / 10) > 0 ? (char)((minutes / 10) + '0') : ' ';
                _clockChars[1] = (char)((minutes % 10) + '0');
                _clockChars[2] = ':';
                _clockChars[3] = (char)((seconds % 60)/ 10 + '0');
                _clockChars[4] = (char)((seconds % 10) + '0');
            }

            // The shared buffer is reused each frame. The trailing space in the tenths form and
            // the leading space for single digits are removed here.
            return new string(_clockChars).Trim();
        }

        /// <summary>
        /// Lists, by position name, the center and wings (positions 2 to 4) on the team that have
        /// RunEndzone set, joined with ", ". Returns an empty string when none do.
        /// </summary>
        private String getEndzoneRunnersString(int team)
        {
            string endzoneRunners = string.Empty;

            for (int i = 2; i < 5; i++)
            {
                Player player = getPlayer(team, i);

                if (player != null && player.RunEndzone)
                {
                    if (endzoneRunners != string.Empty)
                    {
                        endzoneRunners += ", ";
                    }

                    endzoneRunners += Player.getPositionString(i);
                }
            }

            return endzoneRunners;
        }

        /// <summary>
        /// Draws the scoreboard background sprite, then the texture that generateScoreboardTexture
        /// last rendered, at the top-left corner.
        /// </summary>
        public void drawScoreboard()
        {
            _game.beginSpriteBatch();            

            _game.SpriteBatch.Draw(_sprties.Scoreboard,
                                   new Vector2(8f, 12f),
                                   Color.White);

            _game.SpriteBatch.Draw(_scoreboardTexture,
                                   Vector2.Zero,
                                   Color.White);

            _game.endSpriteBatch();
        }

        /// <summary>
        /// True only after a championship game has ended.
        /// </summary>
        private bool isCelebrating()
        {
            return _state == GameState.END_GAME && isChampionshipGame();
        }

        /// <summary>
        /// Picks the winner by score, with a tie counted as home, and tests whether its goalie is
        /// within 36 of the field center on the ground plane.
        /// </summary>
        private bool isGoalieCelebrating()
        {
            int team = _teams[VISITING_TEAM].Score > _teams[HOME_TEAM].Score ? VISITING_TEAM : HOME_TEAM;
            Player goalie = _players[team, POS_GOALIE];
            return getYZeroedVector(goalie.Position).Length() < 36f;
        }

        /// <summary>
        /// Draws the on-screen HUD apart from the scoreboard. INTRO shows a skip prompt. STATS and
        /// a championship celebration show a continue prompt until the end box is up. Every other
        /// state shows the shot clock, both strategies and the ball carrier.
        /// </summary>
        public void drawOtherGraphics()
        {
            _game.beginSpriteBatch();            

            if (_state == GameState.INTRO)
            {
                string skipMessage = " Skip Intro";
                Vector2 position = new Vector2(QuickballGame.DEFAULT_SCREEN_SIZE.X - 340f, 905f);
                _game.SpriteBatch.Draw(_game.AppSprites.ButtonA, position, Color.White);
                position.X += _game.AppSprites.ButtonA.Width;
                // Each string is drawn twice: first in black at a shadow offset, then in its color
                // on top.
                _game.SpriteBatch.DrawString(_game.ScoreboardFont, skipMessage, position + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
                _game.SpriteBatch.DrawString(_game.ScoreboardFont, skipMessage, position, Color.White);
            }
            else if (_state == GameState.STATS || (isCelebrating() && isGoalieCelebrating()))
            {
                if (_periodBox == null)
                {
                    string continueMessage = " Continue";
                    Vector2 position = new Vector2(QuickballGame.DEFAULT_SCREEN_SIZE.X - 340f, 905f);
                    _game.SpriteBatch.Draw(_game.AppSprites.ButtonA, position, Color.White);
                    position.X += _game.AppSprites.ButtonA.Width;
                    _game.SpriteBatch.DrawString(_game.ScoreboardFont, continueMessage, position + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
                    _game.SpriteBatch.DrawString(_game.ScoreboardFont, continueMessage, position, Color.White);
                }
            }
            else
            {
                // The Scoreboard sprite that drawScoreboard uses is drawn again at the top right
                // as the shot-clock panel.
                _game.SpriteBatch.Draw(_sprties.Scoreboard,
                       new Vector2(QuickballGame.DEFAULT_SCREEN_SIZE.X - QuickballGame.TV_SCREEN_BUFFER.X - TEAM_BOX_WIDTH, 
                                   QuickballGame.TV_SCREEN_BUFFER.Y + TEAM_BOX_HEIGHT + 50f - _sprties.Scoreboard.Height),
                       Color.White);

                // The shot clock display is computed here rather than stored. Tutorials always
                // show the full 20 s.
                long millisLeft = (_possessionStartTime + SHOT_CLOCK_TIME) - TimeHelper.getElapsedAltMillis();
                if (_tutorialState != TutorialState.NONE)
                {
                    millisLeft = SHOT_CLOCK_TIME;
                }
                // The millisecond count is truncated to whole seconds and then rounded up, capped
                // at 20. So 19500 ms shows 20, 450 ms shows 1, and anything <= 0 shows "0".
                int secondsLeft = Math.Min((int)millisLeft / 1000 + 1, 20);
                // StringHelper formats the seconds with two digits.
                string shotString = millisLeft > 0 ? StringHelper.getFormattedInt(secondsLeft, 2, true) : "0";

                Vector2 pos = new Vector2(QuickballGame.DEFAULT_SCREEN_SIZE.X - QuickballGame.TV_SCREEN_BUFFER.X - TEAM_BOX_WIDTH + 14f, QuickballGame.TV_SCREEN_BUFFER.Y + TEAM_TEXT_Y_OFFSET);
                _game.SpriteBatch.DrawString(_game.ScoreboardFont, "Shot", pos + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
                _game.SpriteBatch.DrawString(_game.ScoreboardFont, "Shot", pos, Color.White);

                pos = new Vector2(QuickballGame.DEFAULT_SCREEN_SIZE.X - QuickballGame.TV_SCREEN_BUFFER.X - TEAM_BOX_WIDTH + 14f, QuickballGame.TV_SCREEN_BUFFER.Y + TEAM_TEXT_Y_OFFSET + 40f);
                _game.SpriteBatch.DrawString(_game.ScoreboardFont, shotString, pos + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
                _game.SpriteBatch.DrawString(_game.ScoreboardFont, shotString, pos, Color.Yellow);
            
                String str;

                // The strategy lines are hidden while the first visiting substitution banner is on
                // screen, since both would occupy the lower-left area.
                if (_subMsgV0 == null || _subMsgV0.IsFinished)
                {
                    // draw the teams' strategies
                    string endzoneRunners = getEndzoneRunnersString(VISITING_TEAM);

                    if (!string.IsNullOrEmpty(endzoneRunners))
                    {
                        endzoneRunners = " (" + endzoneRunners + ")";
                    }

                    str = _teams[VISITING_TEAM].Abbreviation + " Strategy: " + Player.getStrategyString(_teams[VISITING_TEAM].Strategy) + endzoneRunners;
                    _game.SpriteBatch.DrawString(_game.MenuFontSmall, str, STRATEGY_POS_AWAY + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
                    _game.SpriteBatch.DrawString(_game.MenuFontSmall, str, STRATEGY_POS_AWAY, Color.White);

                    endzoneRunners = getEndzoneRunnersString(HOME_TEAM);

                    if (!string.IsNullOrEmpty(endzoneRunners))
                    {
                        endzoneRunners = " (" + endzoneRunners + ")";
                    }

                    str = _teams[HOME_TEAM].Abbreviation + " Strategy: " + Player.getStrategyString(_teams[HOME_TEAM].Strategy) + endzoneRunners;
                    _game.SpriteBatch.DrawString(_game.MenuFontSmall, str, STRATEGY_POS_HOME + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
                    _game.SpriteBatch.DrawString(_game.MenuFontSmall, str, STRATEGY_POS_HOME, Color.White);
                }

                // draw the ball carrier
                Player player = getBallCarrier();

                // The carrier line shows number, full name and position, and only when someone
                // holds the ball.
                if (player != null)
                {
                    string ballcarrier = "Ball Carrier: #" + player.Info.Number.ToString() + " " + player.Info.getFullName() + " (" + player.getPositionString() + ")";
                    _game.SpriteBatch.DrawString(_game.MenuFontSmall, ballcarrier, BALL_CARRIER_TEXT_POS + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
                    _game.SpriteBatch.DrawString(_game.MenuFontSmall, ballcarrier, BALL_CARRIER_TEXT_POS, Color.White);
                }
            }

            _game.endSpriteBatch();
        }

        /// <summary>
        /// Renders the score panel into _renderTarget: two team rows with abbreviation and score,
        /// then the period and clock below them. The result replaces the arena's scoreboard texture
        /// on each call.
        /// </summary>
        public void generateScoreboardTexture()
        {
            _game.GraphicsDevice.SetRenderTarget(_renderTarget);

            // Cleared to transparent black, so only the drawn boxes and text show on the arena
            // screen.
            _game.GraphicsDevice.Clear(new Color(0, 0, 0, 0));
            
            _game.SpriteBatch.Begin();
            
            Vector2 textPosition;
            
            Vector2 boxShadowOffset = new Vector2(-3f, -3f);
            
            Color awayPrimaryColor = _teams[VISITING_TEAM].PrimaryColor;
            // Score boxes are dimmed to one sixth of the team's primary color, at alpha 60.
            Color awayPrimarySemiAlpha = new Color(awayPrimaryColor.R / 6, awayPrimaryColor.G / 6, awayPrimaryColor.B / 6, TEAM_SCOREBOX_ALPHA);

            Color awaySecondaryColor = _teams[VISITING_TEAM].SecondaryColor;

            Color homePrimaryColor = _teams[HOME_TEAM].PrimaryColor;
            Color homePrimarySemiAlpha = new Color(homePrimaryColor.R / 6, homePrimaryColor.G / 6, homePrimaryColor.B / 6, TEAM_SCOREBOX_ALPHA);
            
            Color homeSecondaryColor = _teams[HOME_TEAM].SecondaryColor;

            // First column: the team boxes at the TV-safe corner, with visiting on top and home
            // one box height below.
            Rectangle scoreRect = new Rectangle((int)QuickballGame.TV_SCREEN_BUFFER.X,
                                                (int)QuickballGame.TV_SCREEN_BUFFER.Y,
                                                TEAM_BOX_WIDTH,
                                                TEAM_BOX_HEIGHT);

            boxShadowOffset += new Vector2(scoreRect.Left, scoreRect.Top);

            // away team score box
            _game.SpriteBatch.Draw(_game.AppSprites.Square,
                                   scoreRect,
                                   awayPrimaryColor);

            // away team abbreviation
            textPosition = new Vector2(scoreRect.X + TEAM_TEXT_X_OFFSET,
                                       scoreRect.Y + TEAM_TEXT_Y_OFFSET);

            _game.SpriteBatch.DrawString(_game.ScoreboardFont,
                                         _teams[VISITING_TEAM].Abbreviation,
                                         textPosition + QuickballGame.TEXT_SHADOW_OFFSET,
                                         Color.Black);

            _game.SpriteBatch.DrawString(_game.ScoreboardFont,
                                         _teams[VISITING_TEAM].Abbreviation,
                                         textPosition,
                                         awaySecondaryColor);

            scoreRect.Y += TEAM_BOX_HEIGHT;

            // home team score box
            _game.SpriteBatch.Draw(_game.AppSprites.Square,
                                   scoreRect,
                                   homePrimaryColor);

            // home team abbreviation
            textPosition = new Vector2(scoreRect.X + TEAM_TEXT_X_OFFSET,
                                       scoreRect.Y + TEAM_TEXT_Y_OFFSET);

            _game.SpriteBatch.DrawString(_game.ScoreboardFont,
                                         _teams[HOME_TEAM].Abbreviation,
                                         textPosition + QuickballGame.TEXT_SHADOW_OFFSET,
                                         Color.Black);

            _game.SpriteBatch.DrawString(_game.ScoreboardFont,
                                         _teams[HOME_TEAM].Abbreviation,
                                         textPosition,
                                         homeSecondaryColor);

            // next column
            String scoreText;

            // Second column: the score boxes, one box width to the right of the team boxes.
            scoreRect = new Rectangle((int)QuickballGame.TV_SCREEN_BUFFER.X + TEAM_BOX_WIDTH,
                                      (int)QuickballGame.TV_SCREEN_BUFFER.Y,
                                      TEAM_BOX_WIDTH,
                                      TEAM_BOX_HEIGHT);

            Color scoreBoxColor;

            if (_scoreType != ScoreType.NONE && _scoringTeam == VISITING_TEAM)
            {
                // Fraction through the current 600 ms flash cycle, taken from TimeHelper.
                float scoreFlashPct = TimeHelper.getIntervalPct(SCORE_FLASH_INTERVAL);

                // The flash color is scaled by the flash fraction in RGB and alpha, so it fades in
                // and out as premultiplied color. Touchdowns flash blue and goals red.
                Color goalFlashColor = _scoreType == ScoreType.TOUCHDOWN
                                                   ? new Color(TD_FLASH_COLOR.R / 255.0f * scoreFlashPct, TD_FLASH_COLOR.G / 255.0f * scoreFlashPct, TD_FLASH_COLOR.B / 255.0f * scoreFlashPct, scoreFlashPct)
                                                   : new Color(GOAL_FLASH_COLOR.R / 255.0f * scoreFlashPct, GOAL_FLASH_COLOR.G / 255.0f * scoreFlashPct, GOAL_FLASH_COLOR.B / 255.0f * scoreFlashPct, scoreFlashPct);
                
                scoreBoxColor = goalFlashColor;
            }
            else
            {
                scoreBoxColor = awayPrimarySemiAlpha;
            }

            // Away score
            _game.SpriteBatch.Draw(_game.AppSprites.Square,
                                   scoreRect,
                                   scoreBoxColor);

            scoreText = _teams[VISITING_TEAM].Score.ToString();
            // Right-aligned: a score whose text measures w pixels starts at x = 210 - w.
            textPosition = new Vector2(SCORE_RIGHT_EDGE - _game.ScoreboardFont.MeasureString(scoreText).X, QuickballGame.TV_SCREEN_BUFFER.Y + TEAM_TEXT_Y_OFFSET);
            _game.SpriteBatch.DrawString(_game.ScoreboardFont, scoreText, textPosition + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
            _game.SpriteBatch.DrawString(_game.ScoreboardFont, scoreText, textPosition, Color.White);

            scoreRect.Y += TEAM_BOX_HEIGHT;

            if (_scoreType != ScoreType.NONE && _scoringTeam == HOME_TEAM)
            {
                float scoreFlashPct = TimeHelper.getIntervalPct(SCORE_FLASH_INTERVAL);

                Color goalFlashColor = _scoreType == ScoreType.TOUCHDOWN
                                                   ? new Color(TD_FLASH_COLOR.R / 255.0f * scoreFlashPct, TD_FLASH_COLOR.G / 255.0f * scoreFlashPct, TD_FLASH_COLOR.B / 255.0f * scoreFlashPct, scoreFlashPct)
                                                   : new Color(GOAL_FLASH_COLOR.R / 255.0f * scoreFlashPct, GOAL_FLASH_COLOR.G / 255.0f * scoreFlashPct, GOAL_FLASH_COLOR.B / 255.0f * scoreFlashPct, scoreFlashPct);

                scoreBoxColor = goalFlashColor;
            }
            else
            {
                scoreBoxColor = homePrimarySemiAlpha;
            }

            // Home score
            _game.SpriteBatch.Draw(_game.AppSprites.Square,
                                   scoreRect,
                                   scoreBoxColor);

            scoreText = _teams[HOME_TEAM].Score.ToString();
            textPosition = new Vector2(SCORE_RIGHT_EDGE - _game.ScoreboardFont.MeasureString(scoreText).X, QuickballGame.TV_SCREEN_BUFFER.Y + TEAM_TEXT_Y_OFFSET + TEAM_BOX_HEIGHT);
            _game.SpriteBatch.DrawString(_game.ScoreboardFont, scoreText, textPosition + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
            _game.SpriteBatch.DrawString(_game.ScoreboardFont, scoreText, textPosition, Color.White);

            // Period/Time
            textPosition = new Vector2(QuickballGame.TV_SCREEN_BUFFER.X + TEAM_TEXT_X_OFFSET, QuickballGame.TV_SCREEN_BUFFER.Y + 92);
            // The period label and the clock share a row 92 px below the top of the panel.
            String periodString = getPeriodString(_period);
            _game.SpriteBatch.DrawString(_game.ScoreboardFont, periodString, textPosition + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
            _game.SpriteBatch.DrawString(_game.ScoreboardFont, periodString, textPosition, Color.White);

            String timeString = getFormattedTime();
            textPosition.X = SCORE_RIGHT_EDGE - _game.ScoreboardFont.MeasureString(timeString).X;

            // The clock box flashes green for the first 60 s of intermission.
            if (_state == GameState.INTERMISSION && TimeHelper.getElapsedAltMillis() - _periodEndTime < END_PERIOD_TIME)
            {
                scoreRect = new Rectangle((int)QuickballGame.TV_SCREEN_BUFFER.X + TEAM_BOX_WIDTH, (int)textPosition.Y, TEAM_BOX_WIDTH, TEAM_BOX_HEIGHT);
                float periodFlashPct = TimeHelper.getIntervalPct(SCORE_FLASH_INTERVAL);
                Color periodFlashColor = new Color(PERIOD_FLASH_COLOR.R / 255.0f * periodFlashPct, PERIOD_FLASH_COLOR.G / 255.0f * periodFlashPct, PERIOD_FLASH_COLOR.B / 255.0f * periodFlashPct, periodFlashPct);
                _game.SpriteBatch.Draw(_game.AppSprites.Square, scoreRect, periodFlashColor);
            }

            _game.SpriteBatch.DrawString(_game.ScoreboardFont, timeString, textPosition + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
            _game.SpriteBatch.DrawString(_game.ScoreboardFont, timeString, textPosition, Color.Yellow);            

            _game.endSpriteBatch();

            // Drawing returns to the back buffer.
            _game.GraphicsDevice.SetRenderTarget(null);

            // The render target is itself a Texture2D and becomes the scoreboard texture each
            // frame. The texture made in LoadContent is no longer used after this.
            _scoreboardTexture = _renderTarget;
            _arena.Scoreboard.Texture = _scoreboardTexture;
        }

        public bool isTDPassInAir(int team)
        {
            // A touchdown pass is "in the air" when the team's own throw hasn't landed and was
            // released outside the attack zone. For a north-side team that means a release at Z <
            // 100.
            return _ball.LastTouch != null &&
                   _ball.LastTouch.Team == team &&
                   !_ball.HitGround &&
                   ((_game.GameInstance.isNorthSide(team) && _ball.ReleasePoint.Z < 100) ||
                       (!_game.GameInstance.isNorthSide(team) && _ball.ReleasePoint.Z > -100));
        }

        /// <summary>
        /// Strict test with no allowance for the ball's radius, unlike checkBallOutOfBounds.
        /// </summary>
        public bool isInBounds(Vector3 position)
        {
            return Math.Abs(position.X) < SIDELINE && Math.Abs(position.Z) < BASELINE;
        }

        /// <summary>
        /// Moves user index to the best teammate near position. Only field players (slots 1 to 4)
        /// are considered, and only those run by AI or already run by this user.
        /// </summary>
        public void setControlToClosestLocalTeammate(int team, Vector3 position, PlayerIndex index)
        {
            float closestDistance = 9999f;
            Player closestPlayer = null;

            Vector3 newPos = position;
            Player carrier = getBallCarrier();

            // When the opponent has the ball outside its zone, the search point shifts 60 units
            // along Z. RIGHT_WING_X (-60) and GOALIE_X (60) are used here only as Z offsets.
            if (carrier != null && carrier.Team != team && !isBallInZone(carrier.Team))
            {
                newPos.Z += isNorthSide(team) ? RIGHT_WING_X : GOALIE_X;
            }

            // Goalies are never candidates.
            for (int i = 1; i < 5; i++)
            {
                Player targetPlayer = _players[team, i];
                if (targetPlayer != null)
                {
                    if (targetPlayer.Source == PlayerSource.AI || _controlManager.getPlayerForUser(index) == targetPlayer)
                    {
                        // During a touchdown pass in flight, control jumps straight to an end-zone
                        // teammate, unless the opponent has the ball.
                        if (targetPlayer.isInEndzone())
                        {
                            if (isTDPassInAir(team) || isTDPassInAir(1-team))
                            {                                
                                if (carrier == null || carrier.Team == team)
                                {
                                    _controlManager.updateUser(index, targetPlayer);
                                    updateAIPlayers();
                                    return;
                                }
                            }
                        }

                        float difference = Vector3.Distance(newPos, targetPlayer.Position);
                        if (difference < closestDistance)
                        { 
                            closestPlayer = targetPlayer;
                            closestDistance = difference;
                        }
                    }
                }
            }

            // If the user's own player is the closest, nothing changes.
            if (closestPlayer != null)
            {
                // A player already controlled by another user is never taken. Only AI players
                // change hands.
                if (closestPlayer.Source == PlayerSource.AI)
                {
                    _controlManager.updateUser(index, closestPlayer);
                    updateAIPlayers();
                }
            }
        }

        /// <summary>
        /// Returns the teammate in front of player within 24 units, or null if there is none.
        /// </summary>
        public Player isTeammateClose(Player player)
        {
            // Only teammates within 24 units whose direction is less than 2π/5 (72 degrees) from
            // the player's facing are considered. The smallest angle difference wins.
            float closestFrontDistance = MathHelper.TwoPi;
            Player closestPlayer = null;

            for (int i = 0; i < 5; i++)
            {
                Player targetPlayer = _players[player.Team, i];
                if (targetPlayer != player)
                {
                    Vector3 vector = targetPlayer.Position - player.Position;
                    if (vector.Length() < 24f && vector.Length() > 0)
                    {
                        // Angles use Atan2(-dz, dx): 0 points to +X and π/2 points to -Z (north),
                        // matching getDirection.
                        float angle = (float)Math.Atan2(-vector.Z, vector.X);
                        float diff = Math.Abs(MathHelper.WrapAngle(angle - player.Direction));
                        if (diff < MathHelper.TwoPi / 5f)
                        {
                            if (diff < closestFrontDistance)
                            {
                                closestFrontDistance = diff;
                                closestPlayer = targetPlayer;
                            }
                        }
                    }
                }
            }

            return closestPlayer;
        }

        public bool isPositionOpen(Player sourcePlayer, Vector3 position)
        {
            Vector3 diffPosition = position - sourcePlayer.Position;
            // Targets outside the field are never open.
            if (Math.Abs(position.X) > SIDELINE || Math.Abs(position.Z) > BASELINE)
            {
                return false;
            }

            // An opponent closes a spot when it is no farther away than the spot and within π/10
            // (18 degrees) of the same bearing. Opposing goalies are ignored.
            for (int i = 1; i < 5; i++)
            {
                // Only the other team's field players are checked.
                Player targetPlayer = _players[1 - sourcePlayer.Team, i];
                Vector3 difference = targetPlayer.Position - sourcePlayer.Position;
                if (difference.Length() <= diffPosition.Length())
                {
                    float positionAngle = (float)Math.Atan2(-diffPosition.Z, diffPosition.X);
                    float playerPositionAngle = (float)Math.Atan2(-difference.Z, difference.X);

                    if (Math.Abs(MathHelper.WrapAngle(positionAngle - playerPositionAngle)) < POSITION_OPEN_TOLERANCE)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Forwards to the rumble manager's coarse motor rate for that pad.
        /// </summary>
        public void setHitRumble(PlayerIndex index, float rate)
        {
            _rumbleManager.setCoarseRate(index, rate);
        }

        /// <summary>
        /// Chooses a receiver and returns the ball's launch velocity. Each teammate's run is led by
        /// its speed and facing, the target is checked for openness and clamped into the field, and
        /// the receiver most in line with the passer's facing wins. The chosen receiver is flagged
        /// PassedTo and given its PassTarget.
        /// </summary>
        public Vector3 getPassingVelocity(Player sourcePlayer, Vector2 direction)
        {
            Vector3 result = Vector3.Zero;

            // maxPassPower is 12 times the passer's PassPower attribute.
            float maxPassPower = sourcePlayer.Info.Attributes.PassPower * 12f;
            float minimumAngle = MathHelper.Pi;

            float minAngleDifference = MathHelper.Pi;
            Vector3 passTarget = Vector3.Zero;
            Player target = null;

            bool foundPosition = false;

            // MAX speeds need to be higher for fast throws
            float passPower = maxPassPower;
            float actualPower = maxPassPower;

            for (int i = 0; i < 5; i++)
            {
                Player player = _players[sourcePlayer.Team, i];

                if (i != sourcePlayer.FieldPosition && player != null)
                {
                    // The receiver's motion is estimated from its facing and speed, with the same
                    // angle convention as isTeammateClose.
                    float angle = player.Direction;
                    float ballDistance = Vector3.Distance(player.Position, sourcePlayer.Position);
                    // Power scales with distance, clamped to 70-100 and divided by 100. A teammate
                    // 40 away gets 0.7 of max and one 85 away gets 0.85.
                    float powerPct = MathHelper.Clamp(ballDistance, MIN_POWER_PASS_DISTANCE, FULL_POWER_PASS_DISTANCE) / FULL_POWER_PASS_DISTANCE;
                    passPower = maxPassPower * powerPct;
                    
                    Vector3 velocity = new Vector3((float)Math.Cos(angle), 0f, -(float)Math.Sin(angle)) * player.Speed;                    
                    // Flight time is estimated as distance × 10 / power and used to lead a moving
                    // receiver.
                    float time = Vector3.Distance(_ball.Position, player.Position) * 10f / passPower;
                    // Worked example: a receiver 100 from the ball with pass power 60 gets time
                    // 100 × 10 / 60 ≈ 16.7, and is led by its velocity times that.
                    Vector3 predictedPosition = player.Position + velocity * time;

                    // The receiver's current position is used instead of the lead when the lead is
                    // covered but the current spot is open, or when the receiver is closer than
                    // 60.
                    if (!isPositionOpen(sourcePlayer, predictedPosition) && isPositionOpen(sourcePlayer, player.Position) || Vector3.Distance(sourcePlayer.Position,player.Position) < SEMI_SHORT_PASS_DISTANCE)
                    {
                        predictedPosition = player.Position;
                    }

                    // The target is clamped to ±274 in X and Z to keep passes off the walls.
                    predictedPosition = new Vector3(MathHelper.Clamp(predictedPosition.X, -274f, 274f),
                                                    predictedPosition.Y,
                                                    MathHelper.Clamp(predictedPosition.Z, -274f, 274f));
                    
                    float targetDistance = Vector3.Distance(sourcePlayer.Position, predictedPosition);
                    float playerDirection = sourcePlayer.Direction;
                    // Bearing from passer to target, in the same Atan2(-dz, dx) convention as a
                    // player's Direction.
                    float directionAngle = (float)Math.Atan2(sourcePlayer.Position.Z - predictedPosition.Z, -sourcePlayer.Position.X + predictedPosition.X);
                    float angleDifference = Math.Abs(MathHelper.WrapAngle(directionAngle - playerDirection));

                    if (angleDifference < minAngleDifference)
                    {
                        minAngleDifference = angleDifference;
                    }

                    // The teammate most in line with the passer's facing wins, within 500 units
                    // and within 72 degrees. Angles are compared before any pass power is applied.
                    if (targetDistance < QUICK_PASS_MAX_DISTANCE && angleDifference < MathHelper.TwoPi / 5f && angleDifference < minimumAngle)
                    {
                        minimumAngle = angleDifference;
                        foundPosition = true;
                        passTarget = predictedPosition;
                        target = player;
                        actualPower = passPower;
                    }
                }
            }

            if (foundPosition)
            {
                // The arc is based on the distance from the ball, not from the passer.
                float newDist = Vector3.Distance(passTarget, _ball.Position);
                // Passes shorter than about 60 are flat. Longer passes rise 0.105 per unit before
                // scaling, so a 200-unit pass starts with 21 of lift.
                float elevation = newDist < 60.000004f ? 0f : newDist * .105f;
                float elevationPct = getPassingElevationPct(actualPower);
                elevation *= elevationPct;
                result = new Vector3(passTarget.X - _ball.Position.X, elevation, passTarget.Z - _ball.Position.Z);                
                target.PassedTo = true;
                target.PassTarget = passTarget;
            }
            else
            {
                // With no teammate in line, the ball goes along the stick direction with a small
                // upward tilt.
                result = new Vector3(direction.X, .05f, direction.Y);
            }

            // The vector is normalized and then scaled, so its length always equals actualPower.
            // Elevation changes only the launch angle, not the speed.
            result.Normalize();
            result *= actualPower;
            return result;
        }

        private float getPassingElevationPct(float rawPassPower)
        {
            // Stronger passers get flatter arcs: 68 / power, kept between 0.7 (HUGE_MSG_ALPHA) and
            // 1. For example, power 80 gives 0.85 and power 50 gives 1.
            return MathHelper.Clamp(68f / rawPassPower, HUGE_MSG_ALPHA, 1f);
        }

        private void tellTeamToClearZone(int team)
        {
            for (int i = 1; i < 5; i++)
            {
                Player targetPlayer = _players[team, i];

                if (targetPlayer != null)
                {
                    // Clearing the zone means walking each non-goalie straight to the center line
                    // (Z = 0) at its current X.
                    targetPlayer.setTarget(new Vector3(targetPlayer.Position.X, 0, 0), targetPlayer.getForwardDirection(), PlayerState.IDLE);
                }
            }
        }

        /// <summary>
        /// Sends every field player with an agent to its agent's offensive spot, arriving idle.
        /// </summary>
        private void tellTeamToGetReadyForRestart(int team)
        {
            for (int i = 1; i < 5; i++)
            {
                Player targetPlayer = _players[team, i];

                if (targetPlayer != null && targetPlayer.Agent != null)
                {
                    targetPlayer.setTarget(targetPlayer.Agent.getOffensiveSpot(), targetPlayer.getForwardDirection(), PlayerState.IDLE);
                }
            }
        }

        /// <summary>
        /// Same as the restart version, except that the carrier is left where it is so it keeps the
        /// ball.
        /// </summary>
        private void tellTeamToGetReadyForOffense(int team)
        {
            for (int i = 1; i < 5; i++)
            {
                Player targetPlayer = _players[team, i];

                if (targetPlayer != null && targetPlayer.Agent != null && !targetPlayer.HasBall)
                {
                    targetPlayer.setTarget(targetPlayer.Agent.getOffensiveSpot(), targetPlayer.getForwardDirection(), PlayerState.IDLE);
                }
            }
        }

        /// <summary>
        /// Opens the 4 s goalie delay-of-game window. Update calls this at each restart after a
        /// score.
        /// </summary>
        public void setDelayStartTime()
        {
            _delayOfGameStart = TimeHelper.getElapsedAltMillis();
        }

        /// <summary>
        /// -1 switches the delay-of-game check off until setDelayStartTime runs again.
        /// </summary>
        public void clearDelayStartTime()
        {
            _delayOfGameStart = -1;
        }

        private bool areAllPlayersOutOfOffensiveZone(int team)
        {
            for (int i = 1; i < 5; i++)
            {
                Player targetPlayer = _players[team, i];
                bool isNorth = isNorthSide(team);

                if ((isNorth && targetPlayer.Position.Z > ZONELINE) ||
                    (!isNorth && targetPlayer.Position.Z < -ZONELINE))
                {
                    return false;
                }
            }

            // Besides testing, this gives the conceding goalie the ball whenever the scoring team
            // still holds it once everyone has cleared.
            Player player = getBallCarrier();
            if (player != null)
            {
                if (player.Team == ScoringTeam)
                {                    
                    _players[1 - ScoringTeam, POS_GOALIE].getBallAlways();
                }
            }

            return true;
        }

        private void nullifyStatsBox(object sender, EventArgs evet)
        {
            _statsBox = null;
        }

        /// <summary>
        /// Pushes sourcePlayer out of other players and out of the goals. It acts only during live
        /// play; in every other state players may overlap.
        /// </summary>
        public void enforcePlayerRadius(Player sourcePlayer)
        {
            if (_state == GameState.IN_GAME)
            {
                for (int team = 0; team < 2; team++)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        Player player = _players[team, i];
                        if (player != null)
                        {
                            if (player != sourcePlayer)
                            {
                                Vector3 difference = getYZeroedVector(sourcePlayer.Position - player.Position);

                                // Players at the same spot would produce a zero vector and a NaN
                                // after Normalize, so they are nudged apart first.
                                if (difference.Equals(Vector3.Zero))
                                {
                                    difference.Z += 0.1f;
                                }

                                float dist = difference.Length();
                                
                                // Keeps at least 12 units between player centers. Only
                                // sourcePlayer is moved, by the full overlap, so a player at
                                // distance 8 is pushed 4 units away.
                                if (dist < 12f)
                                {
                                    float overlap = 12f - dist;
                                    difference.Normalize();
                                    difference = difference * overlap;
                                    sourcePlayer.Position += difference;
                                }
                            }
                        }
                    }
                }

                // Inside the goal structure's area (X between -30 and 30, |Z| between 388 and
                // 436), the player is pushed out of the goal.
                if (sourcePlayer.Position.X > LEFT_WING_X && sourcePlayer.Position.X < SWEEPER_X)
                {
                    if ((sourcePlayer.Position.Z < -388f && sourcePlayer.Position.Z > -436f) ||
                        (sourcePlayer.Position.Z > 388f && sourcePlayer.Position.Z < 436f))
                    {
                        enforceGoalBoundary(sourcePlayer);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the nearest opponent, goalie included, that is within reach and roughly ahead.
        /// Returns null when none qualifies.
        /// </summary>
        public Player getTargetForHit(Player sourcePlayer)
        {
            Player targetPlayer = null;
            float smallestDistance = 9999;
            for( int i = 0; i < 5; i++)
            {
                Player opponent = _players[1 - sourcePlayer.Team, i];
                float distance = Vector3.Distance(sourcePlayer.Position, opponent.Position);
                // Hit reach is 28 plus 2 × height / 54, so a height of 81 gives a reach of 31.
                if(distance < 28f + 2f * sourcePlayer.Info.Attributes.Height / 54f && distance < smallestDistance)
                {
                    Vector3 difference = sourcePlayer.Position - opponent.Position;
                    if (difference.Equals(Vector3.Zero))
                    {
                        difference.Z += 0.01f;
                    }
                    float angle = (float)Math.Atan2(difference.Z, -difference.X);
                    // This compares raw angles without wrapping, so it only accepts targets within
                    // 90 degrees as measured directly.
                    if (Math.Abs(sourcePlayer.Direction - angle) < MathHelper.PiOver2)
                    {
                        targetPlayer = opponent;
                        smallestDistance = distance;
                    }
                }
            }

            return targetPlayer;
        }

        public bool isLeftShoulderHit(Player sourcePlayer, Player targetPlayer)
        {
            Vector3 difference = sourcePlayer.Position - targetPlayer.Position;
            float angle = (float)Math.Atan2(difference.Z, difference.X);
            // A positive wrapped angle counts as a left-shoulder hit.
            return MathHelper.WrapAngle(sourcePlayer.Direction - angle) > 0;
        }

        /// <summary>
        /// Clears the scripted walk target of all ten players.
        /// </summary>
        private void clearTargets()
        {
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    _players[i,j].clearTarget();
                }
            }
        }

        public void setGameState(GameState state)
        {
            // When a stoppage begins, in-game stats are on and the combined score is above 12,
            // there is a 50% chance of showing a player stats message instead. The early return
            // means _state is never set to STOPPAGE here. The STATS branch of Update switches to
            // STOPPAGE once the message is disposed. The _state != STATS check lets that later
            // call go through without rolling again.
            if (state == GameState.STOPPAGE && _state != GameState.STATS && _game.Settings.getBoolSetting(GameResources.GS_InGameStats) && _teams[0].Score + _teams[1].Score > 12)
            {
                if (_game.Random.NextDouble() < IN_GAME_STATS_MSG_CHANCE)
                {
                    int team = _game.Random.Next(2);
                    int position = _game.Random.Next(5);

                    showStatsMessage(team, position);
                    return;
                }
            }

            // This must be tested before _state is overwritten below, because it depends on the
            // previous state.
            if (_state == GameState.SURGE_LINEUP && state == GameState.IN_GAME)
            {
                addHugeMessage("SURGE!", SUBS_MESSAGE_FADE_TIME, Color.LightGreen);
            }

            _state = state;

            // Only live play runs the game clock, and tutorials never start it. Clearing targets
            // here stops scripted movement from fighting player control once play resumes.
            if (_state == GameState.IN_GAME)
            {
                if (_tutorialState == TutorialState.NONE)
                    TimeHelper.startGamewatch();
                clearTargets();
            }
            else
            {
                TimeHelper.stopGamewatch();

                // Every kind of dead ball starts a substitution pass, so this may throw from
                // startSubstitutions if the queued lineup is inconsistent.
                if (_state == GameState.SCORE ||
                    _state == GameState.STOPPAGE ||
                    _state == GameState.INTERMISSION)
                {
                    startSubstitutions();
                }
            }

            if (_state == GameState.SURGE_LINEUP)
            {
                setTargetsToSurgeStartPoints();
                // This records when the surge lineup started. The intermission branch of Update
                // overwrites it right after this call, so the order of those two statements
                // matters.
                _restartTimer = TimeHelper.getElapsedAltMillis();
                addHugeMessage("Get Ready!", SCORE_CLOSE_UP_DELAY_TIME, new Color(255, 255, 96));
            }

            if (_state != GameState.INTRO && _state != GameState.STATS)
            {
                clearChaseCam();
            }

            if (_state == GameState.INTRO || _state == GameState.INTERMISSION || _state == GameState.SURGE_LINEUP || _state == GameState.STATS)
            {
                // The intro, intermission, surge lineup and stats views all show the whole arena.
                _arena.setFullVisibility(true);
            }
        }

        /// <summary>
        /// Returns true as soon as any other player lies within 12 units of the ray from the target
        /// toward the camera. The loops in Update and showStatsMessage keep re-rolling while this
        /// returns false.
        /// </summary>
        private bool clearPathToChaseCam(Player target)
        {
            // The ray runs from the target toward the camera. The test is delegated to each other
            // player's agent, so every player needs an Agent here.
            Vector3 difference = _chaseCam.Position - target.Position;

            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    Player player = _players[i, j];

                    if (player != target &&
                        (player.Agent.checkRayCircleCollision(target.Position, difference, player.Position, 12f)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Shows a random player's stats card during a stoppage. The state becomes STATS, the chase
        /// cam frames the player, and every player stands idle while the card shows for 10 s.
        /// </summary>
        private void showStatsMessage(int team, int playerIndex)
        {
            // STATS must be set before the chase cam, because setGameState clears the chase cam
            // for any state other than INTRO or STATS.
            setGameState(GameState.STATS);
            setChaseCam(team, playerIndex);

            int counter = 0;
            do
            {
                randomizeChaseCam();
                counter++;
            }
            while (counter <= MAX_RANDOMIZATIONS && !clearPathToChaseCam(_players[team, playerIndex]));

            // Every player is set to IDLE before the card appears.
            setAllPlayersToIdle();
            _statsMsg = new InGameStatsMessage(_game, _game.SpriteBatch, _popupMessageManager, team, _players[team, playerIndex].Info);
            _statsMsg.setTimes(0, STATS_MSG_TRANSITION_TIME, STATS_MSG_TIME, STATS_MSG_TRANSITION_TIME);
            _statsMsg.MaxAlpha = 1.0f;
            _statsMsg.Disposed += new EventHandler<EventArgs>(nullifyInGameStatsBox);
            _statsMsg.start();
        }

        /// <summary>
        /// Moves player out of the goal footprint. Worked cases for the south goal: (10, 420) is
        /// within the width and past 412, so Z becomes 436. (32, 400) has X overlap 4 and Z offset
        /// -12, so Z becomes 388. (30, 411) has overlap 2 and offset -1, so X becomes 38.
        /// </summary>
        private void enforceGoalBoundary(Player player)
        {
            // A goalie is allowed inside the goal while a score is being processed.
            if (player.FieldPosition == POS_GOALIE && _state == GameState.SCORE)
                return;

            // Starts from the south goal's numbers, which are mirrored below when the player is in
            // the north half.
            float goalZ = GOAL_MIDDLE.Y;
            float zBackDown = 436f;
            float zBackUp = 388f;

            float xNegAcross = -38f;
            float xPosAcross = 38f;

            // The goal footprint is defined for the south goal (Z 388-436, X ±28) and mirrored for
            // the north goal.
            if (player.Position.Z < 0)
            {
                goalZ = -goalZ;

                float tempFloat = zBackDown;
                zBackDown = -zBackUp;
                zBackUp = -tempFloat;
            }

            // Inside the goal's width, the player is moved to the back or front face depending on
            // which side of the goal's middle Z (412) they are on.
            if (player.Position.X < GOAL_MIDDLE.X && player.Position.X > -GOAL_MIDDLE.X)
            {
                if (player.Position.Z > goalZ)
                {
                    player.Position = new Vector3(player.Position.X, player.Position.Y, zBackDown);
                }
                else
                {
                    player.Position = new Vector3(player.Position.X, player.Position.Y, zBackUp);
                }
                return;
            }

            float xOverlap = Math.Abs(player.Position.X) - GOAL_MIDDLE.X;
            float zOffset = player.Position.Z - goalZ;

            // Near a post, the player is pushed along whichever axis has the smaller penetration.
            // A larger Z offset moves them out along Z, otherwise out to X = ±38.
            if (Math.Abs(zOffset) > xOverlap)
            {
                if (zOffset > 0)
                {
                    player.Position = new Vector3(player.Position.X, player.Position.Y, zBackDown);
                }
                else
                {
                    player.Position = new Vector3(player.Position.X, player.Position.Y, zBackUp);
                }
            }
            else
            {
                // push out to the nearer side
                if (player.Position.X < 0)
                {
                    player.Position = new Vector3(xNegAcross, player.Position.Y, player.Position.Z);
                }
                else
                {
                    player.Position = new Vector3(xPosAcross, player.Position.Y, player.Position.Z);
                }
            }
        }

        /// <summary>
        /// Resets the PassedTo flag that getPassingVelocity sets on a receiver.
        /// </summary>
        public void clearPassedToFlags()
        {
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (_players[i,j] != null)
                    _players[i,j].PassedTo = false;
                }
            }
        }

        /// <summary>
        /// Does nothing when nobody holds the ball.
        /// </summary>
        public void clearEndzoneFlags()
        {
            Player player = getBallCarrier();

            if (player != null)
            {
                for (int i = 1; i < 5; i++)
                {
                    // Only the non-carrier team's end-zone run orders are cleared.
                    _players[1 - player.Team, i].RunEndzone = false;
                }
            }
        }

        private void beginRestart()
        {
            // The scoring team backs out of its zone while the other team lines up to attack. Any
            // carrier hands the ball to the conceding goalie.
            tellTeamToClearZone(_scoringTeam);
            tellTeamToGetReadyForRestart(1 - _scoringTeam);
            _restartReady = false;
            _restartBegun = true;

            Player carrier = getBallCarrier();

            if (carrier != null)
            {
                Player goalie = getPlayer(1 - _scoringTeam, POS_GOALIE);
                carrier.doForcedHandoff(goalie);
            }
        }

        /// <summary>
        /// Scores a touchdown for receiver's team. setGameState(SCORE) runs first, so the
        /// substitution pass starts before the score is recorded.
        /// </summary>
        public void doTouchdownScored(Player receiver)
        {
            setGameState(GameState.SCORE);

            _scoringTeam = receiver.Team;
            _scoreType = ScoreType.TOUCHDOWN;
            // Starts both the 30 s auto-restart and the 2.5 s wait before beginRestart.
            _scoreTime = TimeHelper.getElapsedAltMillis();

            _game.playAmbientSound("HORN_2", 0.9f);
            // A touchdown is worth 5. The passer is the ball's last toucher, and the conceding
            // goalie is sent to fetch the ball.
            _teams[_scoringTeam].Score += 5;
            _teams[_scoringTeam].PeriodScore[_period - 1] += 5;

            Player passer = _ball.LastTouch;
            Player catcher = getPlayer(1 - _scoringTeam, POS_GOALIE);
            catcher.RetrieveBall = true;

            receiver.Info.GameStats.Touchdowns++;
            // _ball.LastTouch must be set here, because the passer's stats are updated through it.
            passer.Info.GameStats.TDPasses++;

            _restartBegun = false;
            
            // A touchdown moves momentum by 0.15 when home scores and by 0.1 when visiting scores;
            // in a championship game both use 0.1.
            updateMomentum(MomentumType.TOUCHDOWN, _scoringTeam);
            showScoreMessage(receiver, passer);
        }

        /// <summary>
        /// Switches rendering to the chase cam following _players[team, player], looked up by slot.
        /// </summary>
        public void setChaseCam(int team, int player)
        {
            // Negative indices leave the camera unchanged.
            if (player > -1 && team > -1)
            {
                _arena.setFullVisibility(true);

                _useChaseCam = true;

                _chaseCam.Enabled = true;
                _chaseCam.TargetPlayer = _players[team, player];

                _camera.Enabled = false;
            }
        }

        /// <summary>
        /// Returns rendering to the normal camera.
        /// </summary>
        public void clearChaseCam()
        {
            _useChaseCam = false;
            _chaseCam.Enabled = false;
            _camera.Enabled = true;
        }

        public Player getPlayerFarthestForward(int team)
        {
            return getPlayerFarthestForward(team, null);
        }

        public Player getPlayerFarthestForward(int team, Player ignorePlayer)
        {
            bool northSide = isNorthSide(team);
            Player farthestPlayer = null;
            // Goalies are skipped. For a north-side team "forward" means larger Z, for a
            // south-side team smaller Z. Returns null only when every field player is
            // ignorePlayer.
            for (int i = 1; i < 5; i++)
            {
                Player player = getPlayer(team, i);

                // Ignore the player if it equals the ignore player
                if (player != ignorePlayer)
                {
                    // Keep track of the farthest player
                    if (farthestPlayer == null)
                    {                        
                        farthestPlayer = player;
                    }
                    else if (northSide && player.Position.Z > farthestPlayer.Position.Z ||
                        !northSide && player.Position.Z < farthestPlayer.Position.Z)
                    {
                        farthestPlayer = player;
                    }
                }
            }

            return farthestPlayer;
        }

        public bool isBehindDefense(int team, float position)
        {
            bool northSide = isNorthSide(team);

            for (int i = 1; i < 5; i++)
            {
                Player player = _players[team, i];

                // True only when position is behind every non-goalie on the team, in that team's
                // attacking direction.
                if (northSide && position > player.Position.Z ||
                    !northSide && position < player.Position.Z)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Like readyForPeriodStart, but goalies are skipped, so the surge can begin while a goalie
        /// is still walking.
        /// </summary>
        private bool isPlayerTargetControlled()
        {
            for (int j = 0; j < 2; j++)
            {
                for (int i = 1; i < 5; i++)
                {
                    if (_players[j, i].isTargetControlled())
                    {                        
                        return true;
                    }
                }
            }
            return false;
        }

        public int getAttackingTeam()
        {
            // The attacking team is judged purely by which half the ball is in.
            if (isNorthSide(0))
            {
                if (_ball.getActualBallPosition().Z > 0)
                    return 0;
                else
                    return 1;
            }
            else
            {
                if (_ball.getActualBallPosition().Z < 0)
                    return 0;
                else
                    return 1;
            }
        }

        public bool isCreaseViolation()
        {
            // Tutorials never call crease violations.
            if (_tutorialState != TutorialState.NONE)
                return false;

            int offenseTeam = getAttackingTeam();

            for (int i = 1; i < 5; i++)
            {
                Player player = _players[offenseTeam, i];
                if (player != null)
                {
                    if (player.isInCrease())
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The pad must also have a team assigned.
        /// </summary>
        public bool isSubbingAllowed(PlayerIndex index)
        {
            // Let's see if these players are computers.
            return _options.Controls[PlayerHelper.getIntForPlayerIndex(index)] != ControlTeam.NONE && isSubbingAllowed();
        }

        /// <summary>
        /// Counts the pads assigned to either team.
        /// </summary>
        public int getNumHumanPlayers()
        {
            int count = 0;
            // Let's see if these players are computers.
            for (int i = 0; i < 4; i++)
            {
                if (_options.Controls[i] != ControlTeam.NONE)
                    count++;
            }

            return count;
        }

        public bool isSubbingAllowed()
        {
            // Subs are allowed during live play, or during a stoppage once neither team's "waiting
            // for subs" message is still showing.
            return _options.Substitutions && (_state == GameState.IN_GAME || ((_subsWaitingMessages[VISITING_TEAM] == null || _subsWaitingMessages[VISITING_TEAM].IsFinished) && (_subsWaitingMessages[HOME_TEAM] == null || _subsWaitingMessages[HOME_TEAM].IsFinished)));
        }

        public GameZone getZone(int team, float position)
        {
            // |Z| < 100 is neutral for both teams. Otherwise the half the team attacks is its
            // offensive zone.
            if (Math.Abs(position) < ZONELINE)
            {
                return GameZone.NEUTRAL;
            }

            bool northSide = isNorthSide(team);
            if (northSide && position > 0 || !northSide && position < 0)
            {
                return GameZone.OFFENSIVE;
            }
            else
            {
                return GameZone.DEFENSIVE;
            }
        }

        /// <summary>
        /// Stops play for a crease violation by the attacking team and awards the ball to the
        /// defenders. The restart point is behind the baseline at the defenders' end, and Update
        /// moves the ball there after the 2.5 s delay.
        /// </summary>
        public void doCreaseViolation()
        {
            int offenseTeam = getAttackingTeam();
            setGameState(GameState.STOPPAGE);
            _stoppageType = StoppageType.CREASE_VIOLATION;
            _restartTimer = TimeHelper.getElapsedAltMillis();
            _restartBegun = false;
            _inBoundsReady = false;

            // doOutOfBounds later gives the throw-in to the opponent of LastContact's team, so
            // copying LastTouch here decides who restarts.
            _ball.LastContact = _ball.LastTouch;
            // Violations restart from a point 24 beyond the baseline at X = 90. It is on the south
            // end for a team defending south and negated for the north end.
            _outOfBoundsPoint = new Vector3(ENDZONE_SIDE, 0, BASELINE + 24f);
            _boundary = BoundarySide.SOUTH;

            if (isNorthSide(1-offenseTeam))
            {
                _outOfBoundsPoint = -_outOfBoundsPoint;
                _boundary = BoundarySide.NORTH;
            }

            // Crease Violations now take control to the non-offending team
            showViolationMessage(StoppageType.CREASE_VIOLATION, 1 - offenseTeam);            
            _game.playAmbientSound("SINGLE_WHISTLE");
        }

        /// <summary>
        /// Stops play against the team that last touched the ball. The restart point is behind the
        /// baseline on the north end when that team is on the north side, and on the south end
        /// otherwise.
        /// </summary>
        public void doShotClockViolation()
        {
            // With no last toucher there is no team to penalize, so the violation is skipped.
            if (_ball.LastTouch == null)
            {
                return;
            }

            int offenseTeam = _ball.LastTouch.Team;
            setGameState(GameState.STOPPAGE);
            _stoppageType = StoppageType.DELAY_OF_GAME;
            _restartTimer = TimeHelper.getElapsedAltMillis();
            _restartBegun = false;
            _inBoundsReady = false;

            _outOfBoundsPoint = new Vector3(ENDZONE_SIDE, 0, BASELINE + 24f);
            _boundary = BoundarySide.SOUTH;

            if (isNorthSide(offenseTeam))
            {
                _outOfBoundsPoint = -_outOfBoundsPoint;
                _boundary = BoundarySide.NORTH;
            }

            Player carrier = getBallCarrier();
            if (carrier != null)
            {
                // The carrier drops the ball so it can be placed at the restart point.
                carrier.dropBall(false);
            }

            showViolationMessage(StoppageType.SHOT_CLOCK_VIOLATION, 1 - offenseTeam);
            _game.playAmbientSound("SINGLE_WHISTLE");
        }

        public void doDelayOfGame()
        {
            // Requires a current carrier. Update only calls this after checking that the goalie
            // holds the ball.
            int offenseTeam = getBallCarrier().Team;
            setGameState(GameState.STOPPAGE);
            _stoppageType = StoppageType.DELAY_OF_GAME;
            _restartTimer = TimeHelper.getElapsedAltMillis();
            _restartBegun = false;
            _inBoundsReady = false;

            // As in doCreaseViolation, LastContact decides which team doOutOfBounds sends to take
            // the throw-in.
            _ball.LastContact = _ball.LastTouch;
            _outOfBoundsPoint = new Vector3(ENDZONE_SIDE, 0, BASELINE + 24f);
            _boundary = BoundarySide.SOUTH;

            if (isNorthSide(offenseTeam))
            {
                _outOfBoundsPoint = -_outOfBoundsPoint;
                _boundary = BoundarySide.NORTH;
            }

            Player carrier = getBallCarrier();
            if (carrier != null)
            {
                carrier.dropBall(false);
            }

            // Delay of Game violations now take control to the non-offending team
            showViolationMessage(StoppageType.DELAY_OF_GAME, 1 - offenseTeam);
            _game.playAmbientSound("SINGLE_WHISTLE");
        }

        /// <summary>
        /// Array slot of player on team, or -1 when it is not there, for example when it belongs to
        /// the other team.
        /// </summary>
        private int getPlayerIndex(int team, Player player)
        {
            for (int i = 0; i < 5; i++)
            {
                if (_players[team, i] == player)
                    return i;
            }

            return -1;
        }

        public void doGoalScored()
        {
            setGameState(GameState.SCORE);

            // A ball at negative Z went into the north goal. The team attacking north scores,
            // which is home in odd periods and visiting in even ones, matching isNorthSide.
            if (_ball.Position.Z < 0)
            {
                if (_period % 2 == 0)
                {
                    _scoringTeam = VISITING_TEAM;
                }
                else
                {
                    _scoringTeam = HOME_TEAM;
                }
    
                // Distance Metric for shots
                if (_ball.ReleasePoint.Z > -ZONELINE)
                {
                    // Released at Z > -100 means the shot came from outside the north zone, so it
                    // is worth three.
                    _scoreType = ScoreType.THREE;
                }
                else
                {
                    _scoreType = ScoreType.GOAL;
                }
            }
            else
            {
                if (_period % 2 == 0)
                {
                    _scoringTeam = HOME_TEAM;
                }
                else
                {
                    _scoringTeam = VISITING_TEAM;
                }

                // Distance Metric for shots
                if (_ball.ReleasePoint.Z < ZONELINE)
                {
                    // Mirror test for the south goal: a release at Z < 100 makes it a three.
                    _scoreType = ScoreType.THREE;
                }
                else
                {
                    _scoreType = ScoreType.GOAL;
                }
            }

            Player scorer = null;
            Player assister = null;

            // The ball must have a last toucher here, because scorer is dereferenced below.
            scorer = _ball.LastTouch;            
            // Computed from the last toucher before the own-goal check, so an own goal leaves -1
            // and gets no close-up.
            _scoringPlayerIndex = getPlayerIndex(_scoringTeam, scorer);

            bool ownGoal = false;

            // The last touch came from the defending side, so this is an own goal. Credit goes to
            // the scoring team's most recent carrier, which may be null, and no assist is
            // recorded.
            if (scorer.Team != ScoringTeam)
            {
                // Own Goal
                scorer = _ball.getMostRecentCarrier(_scoringTeam);
                ownGoal = true;
            }

            if (scorer != null)
            {
                // A goal also counts as a shot taken by the scorer.
                scorer.Info.GameStats.Goals++;
                scorer.Info.GameStats.ShotsTaken++;
                if (_scoreType == ScoreType.THREE)
                {
                    scorer.Info.GameStats.Threes++;
                }
            }

            // Did player assist?
            if (!ownGoal)
            {
                // PreviousTouch counts as an assist only if it is a different player on the
                // scoring team.
                assister = _ball.PreviousTouch;
                if (assister != null)
                {
                    if (assister.Team == ScoringTeam && assister != scorer)
                    {
                        assister.Info.GameStats.Assists++;
                    }
                    else
                    {
                        assister = null;
                    }
                }
            }

            // Two null entries go into the ball's carrier history so that touches from before the
            // goal are not reused after the restart.
            _ball.addPrevCarrier(null);
            _ball.addPrevCarrier(null);

            Player goalie = getPlayer(1 - _scoringTeam, POS_GOALIE);
            goalie.Info.GameStats.GoalsAllowed++;
            // The conceding goalie is sent to fetch the ball. The SCORE branch of Update waits for
            // it to hold the ball before allowing a restart.
            goalie.RetrieveBall = true;

            _game.playAmbientSound("HORN_1", 0.9f);
            // A three is worth 3 and a goal is worth 2. Touchdowns add 5 in doTouchdownScored.
            _teams[_scoringTeam].Score += _scoreType == ScoreType.THREE ? 3 : 2;
            // PeriodScore is indexed by period - 1. Overtime (period 4) writes index 3, so
            // PeriodScore must have at least as many slots as the highest period reached.
            _teams[_scoringTeam].PeriodScore[_period - 1] += _scoreType == ScoreType.THREE ? 3 : 2;
            _restartBegun = false;
            // Tutorials never get a close-up. Otherwise 20% of goals get a chase-cam shot of the
            // scorer.
            _scoreCloseUp = _tutorialState == TutorialState.NONE ? _game.Random.NextDouble() < SCORE_CLOSE_UP_CHANCE : false;            

            updateMomentum(MomentumType.GOAL, _scoringTeam);
            showScoreMessage(scorer, assister);
        }

        private Rectangle getCenteredRect(int width, int height)
        {
            return new Rectangle((int)QuickballGame.DEFAULT_SCREEN_SIZE.X / 2 - width / 2, (int)QuickballGame.DEFAULT_SCREEN_SIZE.Y / 2 - height / 2, width, height);
        }

        /// <summary>
        /// Sizes the box to the confirmation text plus 92 px of padding each way, with another 64
        /// px in height.
        /// </summary>
        public void showQuitBox()
        {
            SpriteFont font = QuickballGame.getInstance().MenuFontSmall;

            int width = (int)font.MeasureString(GameResources.QuitGameConfirmationMessage).X + 92;
            int height = (int)font.MeasureString(GameResources.QuitGameConfirmationMessage).Y + 92 + 64; // Add width for icon

            Rectangle rect = getCenteredRect(width, height);

            _quitBox = new QuitGameConfirmationBox(_game, _game.SpriteBatch, _popupMessageManager, rect);
            _quitBox.setTimes(0, SUBS_MESSAGE_FADE_TIME, 1000000000L, SUBS_MESSAGE_FADE_TIME);
            _quitBox.MaxAlpha = 1.0f;
            _quitBox.start();
            // nullifyQuitBox clears _quitBox after the fade-out, so IsQuitBoxUp turns false.
            _quitBox.Disposed += new EventHandler<EventArgs>(nullifyQuitBox);

            QuickballGame.getInstance().playAmbientSound("TWO_TONES_6");
        }

        /// <summary>
        /// Opens the controller layout. It closes when A is pressed in Update, and
        /// nullifyControllerBox clears the field.
        /// </summary>
        public void showControllerBox()
        {
            _controllerBox = new ControllerLayoutBox(_game, _game.SpriteBatch, _popupMessageManager);
            _controllerBox.setTimes(0, SUBS_MESSAGE_FADE_TIME, 1000000000L, SUBS_MESSAGE_FADE_TIME);
            _controllerBox.MaxAlpha = 1.0f;
            _controllerBox.start();
            _controllerBox.Disposed += new EventHandler<EventArgs>(nullifyControllerBox);

            QuickballGame.getInstance().playAmbientSound("TWO_TONES_6");
        }

        /// <summary>
        /// The score box sits at y 150 during a close-up and at y 400 otherwise.
        /// </summary>
        private void showScoreMessage(Player scorer, Player assister)
        {
            _scoreBox = new ScoreNotificationBox(_game, this, _game.SpriteBatch, _popupMessageManager, new Rectangle(500, _scoreCloseUp ? 150 : 400, 900, 250), scorer, assister);
            _scoreBox.setTimes(0, SUBS_MESSAGE_FADE_TIME, 1000000000L, SUBS_MESSAGE_FADE_TIME);
            _scoreBox.MaxAlpha = 1.0f;
            _scoreBox.start();

            // The crowd cheers for every home score and for every score in a championship game.
            if (_scoringTeam == 1 || isChampionshipGame())
                QuickballGame.getInstance().playAmbientSound("CROWD_CHEER_1");
        }

        private void nullifySubsBox(Object o, EventArgs ea)
        {
            _subsBox = null;
        }

        private void nullifyOptionsBox(Object o, EventArgs ea)
        {
            _optionsBox = null;
        }

        private void nullifyInGameStatsBox(Object o, EventArgs ea)
        {
            _statsMsg = null;
        }

        private void nullifyQuitBox(Object o, EventArgs ea)
        {
            _quitBox = null;
        }

        private void nullifyControllerBox(Object o, EventArgs ea)
        {
            _controllerBox = null;
        }

        private void nullifyPeriodBox(Object o, EventArgs ea)
        {
            _periodBox = null;
        }

        private void setAllPlayersToIdle()
        {
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    _players[i, j].setCurrentState(PlayerState.IDLE);
                }
            }
        }        

        /// <summary>
        /// Uses the team of the player the pressing pad controls, so that pad must control a
        /// player.
        /// </summary>
        private void showSubsScreen(PlayerIndex buttonPresser)
        {
            int team = _controlManager.getPlayerForUser(buttonPresser).Team;
            _subsBox = new SubstituesDialog(_game, _game.SpriteBatch, _popupMessageManager, new Rectangle(200, SUBS_WAITING_MSG_Y, 1500, 490), team, buttonPresser);
            _subsBox.setTimes(0, SUBS_MESSAGE_FADE_TIME, 1000000000L, SUBS_MESSAGE_FADE_TIME);
            _subsBox.MaxAlpha = 1.0f;
            _subsBox.start();
            _subsBox.Disposed += new EventHandler<EventArgs>(nullifySubsBox);
            _game.playAmbientSound("TWO_TONES_5");
        }

        private void showOptionsScreen(PlayerIndex buttonPresser)
        {
            _optionsBox = new InGameOptionsDialog(_game, _game.SpriteBatch, _popupMessageManager, new Rectangle(650, SUBS_WAITING_MSG_Y, 600, 490), buttonPresser);
            _optionsBox.setTimes(0, SUBS_MESSAGE_FADE_TIME, 1000000000L, SUBS_MESSAGE_FADE_TIME);
            _optionsBox.MaxAlpha = 1.0f;
            _optionsBox.start();
            _optionsBox.Disposed += new EventHandler<EventArgs>(nullifyOptionsBox);
            _game.playAmbientSound("TWO_TONES_5");
        }

        /// <summary>
        /// Stores a new queued lineup for a team from the subs dialog. The swap waits for the next
        /// dead ball, when startSubstitutions compares the queue with the field.
        /// </summary>
        public void setNewPlayers(PlayerInfo[,] newPlayers, int team)
        {
            if (_newPlayers == null)
            {
                initNewPlayers();
            }

            for (int i = 1; i < 5; i++)
            {
                // The dialog supplies the four field players in row 0, slots 0-3, which map to
                // positions 1-4. The goalie slot is never replaced.
                _newPlayers[team, i] = newPlayers[0, i - 1];
            }

            int subsCount = getSubsCount(team);

            if (subsCount > 0)
            {
                if ((_subsWaitingMessages[team] == null || _subsWaitingMessages[team].IsFinished))
                {
                    _subsWaitingMessages[team] = new SubsWaitingMessage(_game, _game.SpriteBatch, _popupMessageManager, team);
                    _subsWaitingMessages[team].MaxAlpha = 1.0f;
                    _subsWaitingMessages[team].setTimes(0, SUBS_MESSAGE_FADE_TIME, 1000000000L, SUBS_MESSAGE_FADE_TIME);
                    _subsWaitingMessages[team].start();
                }
            }
        }

        /// <summary>
        /// All five agents get the new skill, goalie included.
        /// </summary>
        public void updateAISkill(int team, AgentSkill skill)
        {
            for (int i = 0; i < 5; i++)
            {
                _players[team, i].Agent.Skill = skill;
            }
        }

        /// <summary>
        /// Field position 1 to 4 queued for info, or -1 if it is not queued or no lineup exists
        /// yet.
        /// </summary>
        private int getNewPosition(PlayerInfo info, int team)
        {
            if (_newPlayers != null)
            {
                for (int i = 1; i < 5; i++)
                {
                    if (_newPlayers[team, i] == info)
                        return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Runs once the leaving players have walked off. Each changed slot is looked up in the
        /// swap table by the info of the player it held at the dead ball (from _playersCopy), and
        /// the bench player comes in at that same slot.
        /// </summary>
        private void doSubstitutions(int team)
        {
            for (int i = 1; i < 5; i++)
            {
                // Don't mess with the Goalie
                if (_newPlayers[team, i] != _playersCopy[team, i].Info)
                {
                    NewPlayer result;

                    if (_substitutionDictionary[team].TryGetValue(_playersCopy[team, i].Info, out result))
                    {
                        substitutePlayer(_players[team, i], result.Player, result.NewPosition, i, false);
                    }
                }
            }
            
            // After swaps, each player's FieldPosition and agent are brought in line with
            // _newPlayers.
            updateNewPositions(team);
        }

        /// <summary>
        /// Gives the player now at oldPosition the agent for newPosition and records the move in
        /// NewFieldPosition, without the player leaving the field.
        /// </summary>
        private void switchPositions(int team, int oldPosition, int newPosition)
        {
            Player player = getPlayer(team, oldPosition);
            player.Agent = getNewAgent(player, newPosition, team);
            player.SubAction = SubAction.NO_ACTION;
            player.NewFieldPosition = newPosition;
        }

        /// <summary>
        /// Unlike the other overload, this one searches all five slots, so a goalie maps to 0, and
        /// it throws instead of returning -1.
        /// </summary>
        private int getNewPosition(int team, PlayerInfo info)
        {
            // search array for player info then return position of match
            for (int i = 0; i < 5; i++)
            {
                if (info == _newPlayers[team, i])
                {
                    return i;
                }
            }

            // Every player on the field must be in _newPlayers, otherwise substitutions have
            // failed.
            throw new InvalidOperationException("Couldn't find player in newPlayers list!");
        }

        /// <summary>
        /// Each slot's FieldPosition is set to the queued position. Agents are replaced only where
        /// the position changed.
        /// </summary>
        private void updateNewPositions(int team)
        {
            for (int i = 0; i < 5; i++)
            {
                int position = getNewPosition(team, _players[team, i].Info);
                if (_players[team, i].FieldPosition != position)
                {
                    _players[team, i].FieldPosition = position;
                    _players[team, i].Agent = getNewAgent(_players[team, i], position, team);
                }
            }
        }

        /// <summary>
        /// Counts only real substitutes for positions 1 to 4.
        /// </summary>
        public int getSubsCount(int team)
        {
            int count = 0;

            for (int i = 1; i < 5; i++)
            {
                Player player = getPlayer(team, i);

                // This counts queued players who are not already on the field. Position swaps
                // among current players don't count.
                if (_newPlayers[team, i] != null && _newPlayers[team, i] != player.Info &&
                    !isPlayerInGame(_newPlayers[team, i], team))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Starts a substitution pass at a dead ball. Players missing from the queued lineup start
        /// walking off, and queued bench players are paired with them in the per-team swap table.
        /// For example, if a team queues bench player B at position 2 in place of A, A leaves and
        /// the table holds A → (B, 2).
        /// </summary>
        public void startSubstitutions()
        {
            // All-AI teams pick their subs before the lineup is compared.
            checkAISubs();

            for (int team = 0; team < 2; team++)
            {
                // A new swap table is built for each dead ball.
                _substitutionDictionary[team] = new Dictionary<PlayerInfo, NewPlayer>(4);

                List<PlayerInfo> playersToRemove = new List<PlayerInfo>();
                List<NewPlayer> playersToAdd = new List<NewPlayer>();

                for (int i = 1; i < 5; i++)
                {
                    Player player = getPlayer(team, i);

                    // if they're not going to be in the game for the next period, then start the walkoff.
                    if (!isPlayerGoingToBeInGame(player.Info, team))
                    {
                        playersToRemove.Add(player.Info);
                        // leaveGame starts the walk off. havePlayersLeftField waits for it to
                        // finish.
                        player.leaveGame();
                    }

                    // set up the substitutions
                    if (_newPlayers[team, i] != null && _newPlayers[team, i] != player.Info)
                    {
                        // we only need to add this player if he wasn't in the game
                        if (!isPlayerInGame(_newPlayers[team, i], team))
                        {
                            playersToAdd.Add(new NewPlayer(_newPlayers[team, i], i));
                        }
                    }
                    else
                    {
                        // Slots with no change are marked as having nothing to do.
                        player.SubAction = SubAction.NO_ACTION;
                    }
                }

                // Each player leaving is paired, in order, with a player entering. Unequal counts
                // mean the queued lineup is inconsistent, and this throws.
                if (playersToRemove.Count == playersToAdd.Count)
                {
                    for (int i = 0; i < playersToRemove.Count; i++)
                    {
                        _substitutionDictionary[team].Add(playersToRemove[i], playersToAdd[i]);
                        addSubsMessage(team, i);
                    }
                }
                else
                {
                    throw new InvalidOperationException("The lists of players leaving the game and entering the game are not equal!");
                }
            }
            // A snapshot of the lineup before substitution. doSubstitutions uses it to compare
            // against, because _players changes as replacements arrive.
            createPlayerArrayCopy();
        }

        /// <summary>
        /// Index 0 is the lowest banner, and each later index sits one banner height higher.
        /// </summary>
        private void addSubsMessage(int team, int index)
        {
            // Each message stacks upward from y = 825 by 162 per entry.
            int y = SUBS_MSG_Y - index * SUBS_MSG_HEIGHT;
            SubstitutionsMessage subsMsg = new SubstitutionsMessage(_game, _game.SpriteBatch, _popupMessageManager, team, y, index);
            subsMsg.MaxAlpha = 1.0f;
            subsMsg.setTimes(0, SUBS_MESSAGE_FADE_TIME, SUBS_MESSAGE_TIME, SUBS_MESSAGE_FADE_TIME);
            subsMsg.start();

            // The first visiting banner is remembered for drawOtherGraphics.
            if (team == 0 && index == 0)
                _subMsgV0 = subsMsg;
        }

        /// <summary>
        /// True only when at least one player is leaving and none of them are still walking to
        /// their exit target.
        /// </summary>
        private bool havePlayersLeftField(int team)
        {
            bool hasLeft = false;
            bool hasTime = true;

            for (int i = 1; i < 5; i++)
            {
                Player player = _players[team, i];
                if (player.SubAction == SubAction.LEAVE_GAME)
                {
                    hasLeft = true;

                    if (player.IsTargetControlled)
                    {
                        hasTime = false;
                    }
                }
            }

            if (hasLeft)
            {
                return hasTime;
            }

            return false;
        }

        /// <summary>
        /// False while anyone, goalies included, is still leaving or entering. The score, stoppage
        /// and intermission restarts all wait for this to turn true.
        /// </summary>
        public bool isSubbingCompleted()
        {
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    Player player = _players[i, j];
                    if (player.SubAction == SubAction.LEAVE_GAME || player.SubAction == SubAction.ENTER_GAME)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces oldPlayer in slot arrayIndex with a new Player built from newPlayerInfo. The
        /// new player starts where the old one stands, with the old position's agent, walks toward
        /// the old player's exit point, and keeps ENTER_GAME until that is cleared elsewhere.
        /// </summary>
        public void substitutePlayer(Player oldPlayer, PlayerInfo newPlayerInfo, int newPosition, int arrayIndex, bool switchPositions)
        {
            int team = oldPlayer.Team;

            // Bench players get a uniform model the first time they enter.
            if (newPlayerInfo.ModelDraw == null)
            {
                Texture2D texture = UniformGenerator.getInstance().getUniformTexture(_teams[team], newPlayerInfo, team == HOME_TEAM, false);
                QModelDraw model = new QModelDraw(_playerModel, "Player", texture);
                newPlayerInfo.ModelDraw = model;
            }

            // Created at the old player's FieldPosition; NewFieldPosition below holds the queued
            // position.
            Player newPlayer = new Player(_game, _game.DrawDetails, team, oldPlayer.FieldPosition, newPlayerInfo);
            newPlayer.Position = oldPlayer.Position;
            newPlayer.Orientation = oldPlayer.Orientation;
            newPlayer.Agent = getNewAgent(newPlayer, oldPlayer.FieldPosition, team);
            newPlayer.SubAction = SubAction.ENTER_GAME;
            newPlayer.NewFieldPosition = newPosition;

            // The new player walks to the leaving player's exit X at half its Z.
            newPlayer.setTarget(new Vector3(oldPlayer.LeaveGamePosition.X, 0, oldPlayer.LeaveGamePosition.Z / 2), oldPlayer.getForwardDirection(), PlayerState.IDLE);

            addGameObject(newPlayer);

            // The new player takes the old one's array slot, and control moves with it.
            _players[oldPlayer.Team, arrayIndex] = newPlayer;

            // A user who controlled the old player moves to the new one.
            if (_controlManager.isPlayerControlled(oldPlayer))
            {
                PlayerIndex index = _controlManager.getUserForPlayer(oldPlayer);
                _controlManager.updateUser(index, newPlayer);
            }

            // The replaced player is removed from the component list and disposed. It stays in
            // _gameObjects.
            _game.Components.Remove(oldPlayer);
            oldPlayer.Dispose();
        }

        /// <summary>
        /// Field slot 1 to 4 that info held in the dead-ball snapshot, or -1.
        /// </summary>
        private int getOriginalPosition(PlayerInfo info, int team)
        {
            for (int i = 1; i < 5; i++)
            {
                if (_playersCopy[team, i].Info == info)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Copies references only, so the snapshot still points at the old Player objects after
        /// substitutePlayer replaces slots.
        /// </summary>
        private void createPlayerArrayCopy()
        {
            _playersCopy = new Player[2, 5];
            for (int team = 0; team < 2; team++)
            {
                for (int i = 0; i < 5; i++)
                {
                    _playersCopy[team, i] = _players[team, i];
                }
            }
        }

        /// <summary>
        /// AI substitutions run only for teams with no human-controlled player at that moment.
        /// </summary>
        private void checkAISubs()
        {
            if (isTeamAllAI(VISITING_TEAM))
            {
                doAISubs(VISITING_TEAM);
            }

            if (isTeamAllAI(HOME_TEAM))
            {
                doAISubs(HOME_TEAM);
            }
        }

        /// <summary>
        /// Polled every frame in SCORE, STOPPAGE and INTERMISSION. A team's swaps run as soon as
        /// all its leaving players have reached their exits.
        /// </summary>
        private void checkSubs()
        {
            if (havePlayersLeftField(VISITING_TEAM))
                doSubstitutions(VISITING_TEAM);
            if (havePlayersLeftField(HOME_TEAM))
                doSubstitutions(HOME_TEAM);
        }

        /// <summary>
        /// Game.IsActive turns false when the window loses focus, and the match pauses then.
        /// </summary>
        private void checkInactiveGame()
        {
            if (!_game.IsActive && !_paused)
            {
                pauseGame();
            }
        }

        /// <summary>
        /// Unassigns controller i in the options and in the control manager, so its team can fall
        /// back to AI.
        /// </summary>
        private void removeHumanPlayer(int i)
        {
            _options.Controls[i] = ControlTeam.NONE;
            _controlManager.removeUser(PlayerHelper.getPlayerIndexForInt(i));
        }

        /// <summary>
        /// Runs every frame, paused or not, so a reconnect prompt can be answered while the game is
        /// paused.
        /// </summary>
        private void checkDisconnectedController()
        {
            _isControllerDisconnected = false;
            for (int i = 0; i < _options.Controls.Length; i++)
            {
                if (_disconnectedController[i])
                {
                    // A on the reconnected pad clears its prompt and resumes the game.
                    if (_game.InputProcessor.isNewButtonDown((PlayerIndex)i, Buttons.A))
                    {
                        _disconnectedController[i] = false;
                        _disconnectedControllerBoxes[i].startFadeOut();
                        resumeGame();
                    }
                    else if (_game.InputProcessor.isNewButtonDown(Buttons.X) && getNumHumanPlayers() > 1)
                    {
                        // X drops this controller's user, but only while another human remains.
                        removeHumanPlayer(i);

                        _disconnectedController[i] = false;
                        _disconnectedControllerBoxes[i].startFadeOut();
                        resumeGame();
                    }

                    // Set for every controller flagged at the start of this check, even on the
                    // frame the flag is cleared.
                    _isControllerDisconnected = true;
                }

                // A controller assigned to a human that disconnects during play pauses the game
                // and shows a prompt. A reconnect is answered with A, or X drops that player when
                // more than one human remains.
                if (!GamePad.GetState((PlayerIndex)i).IsConnected && (_options.Controls[i] != ControlTeam.NONE) && !_paused)
                {
                    _disconnectedController[i] = true;
                    showDisconnectedMessage(i);
                }
            }
        }

        /// <summary>
        /// Pauses the game and shows one prompt per controller. An unfinished prompt for the same
        /// controller is not duplicated.
        /// </summary>
        private void showDisconnectedMessage(int index)
        {            
            pauseGame();

            if (_disconnectedControllerBoxes[index] == null || _disconnectedControllerBoxes[index].IsFinished)
            {
                // index + 1 gives the one-based controller number shown in the prompt.
                _disconnectedControllerBoxes[index] = new DisconnectedBox(_game, _game.SpriteBatch, _popupMessageManager, new Rectangle(500, 388, 900, 250), index + 1);
                _disconnectedControllerBoxes[index].MaxAlpha = 1.0f;
                _disconnectedControllerBoxes[index].setTimes(0, SUBS_MESSAGE_FADE_TIME, 1000000000L, SUBS_MESSAGE_FADE_TIME);
                _disconnectedControllerBoxes[index].start();
            }
        }

        private PlayerAgent getNewAgent(Player player, int position, int team)
        {
            bool bTeamHuman = isTeamHuman(team);
            AgentSkill skill = bTeamHuman ? AgentSkill.AVERAGE : _options.AISkill;

            // Goalies get no new agent (null). Callers pass only positions 1-4.
            switch (position)
            {
                case POS_SWEEPER:
                    return new SweeperAgent(player, skill, bTeamHuman);
                case POS_CENTER:
                    return new CenterAgent(player, skill, bTeamHuman);
                case POS_LEFT_WING:
                    return new LeftWingAgent(player, skill, bTeamHuman);
                case POS_RIGHT_WING:
                    return new RightWingAgent(player, skill, bTeamHuman);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Roster entries 0 to 4 are the starters, one per position.
        /// </summary>
        private PlayerInfo getStarter(int team, int position)
        {
            return _teams[team].Players[position];
        }

        /// <summary>
        /// True when the player now at that field position is its starter.
        /// </summary>
        private bool isStarterInGame(int team, int position)
        {
            return getPlayer(team, position).Info == getStarter(team, position);
        }

        /// <summary>
        /// Keeps the first and the last bench player listed at position. With only one, that one is
        /// returned, and with none the result is null.
        /// </summary>
        private PlayerInfo getSub(int team, int position)
        {
            PlayerInfo firstSub = null;
            PlayerInfo secondSub = null;

            // Bench slots 5-9 are searched for players listed at this position.
            for (int i = 5; i < TEAM_TEXT_X_OFFSET; i++)
            {
                PlayerInfo info = _teams[team].Players[i];
                if (info.SubPosition == position)
                {
                    if (firstSub == null)
                    {
                        firstSub = info;
                    }
                    else
                    {
                        secondSub = info;
                    }
                }
            }

            if (secondSub == null)
            {
                return firstSub;
            }

            // should the second string guy play?
            if ((float)_game.Random.NextDouble() < AI_SECOND_SUB_PROBABILITY)
            {
                return secondSub;
            }

            return firstSub;
        }

        /// <summary>
        /// Queues AI substitutions for field positions 1 to 4; the goalie is never replaced.
        /// </summary>
        private void doAISubs(int team)
        {
            for (int i = 1; i < 5; i++)
            {
                PlayerInfo starter = getStarter(team, i);
                if (isStarterInGame(team, i))
                {                    
                    // A starter goes out below 0.6 stamina and comes back above 0.8. The gap
                    // between the two limits keeps a player from being swapped every stoppage.
                    if (starter.Stamina < AI_SUB_STAMINA_THRESHOLD)
                    {
                        // getSub can return null when no bench player lists this position.
                        _newPlayers[team, i] = getSub(team, i);
                    }
                }
                else
                {
                    // The starter returns only once its stamina is above 0.8, whoever is playing
                    // in its place.
                    if (starter.Stamina > AI_STARTER_STAMINA_THRESHOLD)
                        _newPlayers[team, i] = starter;
                }
            }
        }

        /// <summary>
        /// Clears every player's pending substitution action.
        /// </summary>
        private void resetSubActions()
        {
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    _players[i, j].SubAction = SubAction.NO_ACTION;
                }
            }
        }

        private void showViolationMessage(StoppageType type, int team)
        {
            // The violation box sits higher while the stats message is on screen.
            int offset = 400;

            if (_state == GameState.STATS)
            {
                offset = 120;
            }

            ViolationBox box = new ViolationBox(_game, this, _game.SpriteBatch, _popupMessageManager, new Rectangle(500, offset, 900, 220), type, team);
            box.setTimes(0, SUBS_MESSAGE_FADE_TIME, VIOLATION_BOX_TIME, SUBS_MESSAGE_FADE_TIME);
            box.MaxAlpha = 1.0f;
            box.start();
        }

        /// <summary>
        /// True when the ball is past either zone line.
        /// </summary>
        public bool isBallInEitherZone()
        {
            return isBallInZone(1) || isBallInZone(0);
        }

        public void checkBallOutOfBounds()
        {
            Vector3 ballPosition = _ball.getActualBallPosition();

            // The ball is out only when it is fully past the line, by more than its 2.2 radius.
            if (ballPosition.X > (SIDELINE + 2.2f))
            {
                prepOutOfBounds(BoundarySide.EAST);
            }
            else if (ballPosition.X < -(SIDELINE + 2.2f))
            {
                prepOutOfBounds(BoundarySide.WEST);
            }
            else if (ballPosition.Z > (BASELINE + 2.2f))
            {
                prepOutOfBounds(BoundarySide.SOUTH);
            }
            else if (ballPosition.Z < -(BASELINE + 2.2f))
            {
                prepOutOfBounds(BoundarySide.NORTH);
            }
        }

        /// <summary>
        /// Stops play after the ball leaves the field across side.
        /// </summary>
        private void prepOutOfBounds(BoundarySide side)
        {
            // Tutorials just recenter the ball with no stoppage.
            if (_tutorialState != TutorialState.NONE)
            {
                recenterBall();
                return;
            }

            TimeHelper.stopGamewatch();

            // After an inbound pass the previous throw-in point is reused instead of where the
            // ball went out.
            if (_inBoundsPassMade)
            {
                _inBoundsPassMade = false;
            }
            else
            {
                // The throw-in point is where the ball is, projected to the ground.
                _outOfBoundsPoint = getYZeroedVector(_ball.Position);
            }
            
            // setGameState may turn this into a STATS pause. The lines below still run and set up
            // the stoppage, which begins once the card closes.
            setGameState(GameState.STOPPAGE);

            _stoppageType = StoppageType.OUT_OF_BOUNDS;
            _restartTimer = TimeHelper.getElapsedAltMillis();

            // Throw-ins are never taken within the end-zone width. X between -90 and 90 is pushed
            // out to ±90.
            if (_outOfBoundsPoint.X > 0 && _outOfBoundsPoint.X < ENDZONE_SIDE)
            {
                _outOfBoundsPoint.X = ENDZONE_SIDE;
            }
            else if (_outOfBoundsPoint.X < 0 && _outOfBoundsPoint.X > -ENDZONE_SIDE)
            {
                _outOfBoundsPoint.X = -ENDZONE_SIDE;
            }

            _boundary = side;

            _restartBegun = false;
            _inBoundsReady = false;

            Player carrier = getBallCarrier();
            if (carrier != null)
            {
                carrier.dropBall(false);
            }

            // Possession goes to the opponent of the team that last touched the ball.
            showViolationMessage(StoppageType.OUT_OF_BOUNDS, 1 - _ball.LastContact.Team);
            _game.playAmbientSound("SINGLE_WHISTLE");
        }

        /// <summary>
        /// Facing angle pointing out through the given side, in the Atan2(-dz, dx) convention: east
        /// 0, north π/2, west π, south -π/2. doOutOfBounds passes the opposite side so the thrower
        /// faces into the field.
        /// </summary>
        public float getDirection(BoundarySide side)
        {
            switch (side)
            {
                case BoundarySide.EAST:
                    return 0;
                case BoundarySide.NORTH:
                    return MathHelper.PiOver2;
                case BoundarySide.WEST:
                    return MathHelper.Pi;
                case BoundarySide.SOUTH:
                    return -MathHelper.PiOver2;
            }

            return 0;
        }

        /// <summary>
        /// Sets up the throw-in once per stoppage. Update calls it after the restart delay and once
        /// substitutions are done.
        /// </summary>
        private void doOutOfBounds()
        {
            _restartBegun = true;

            // The throw-in goes to the opponent of the last team to touch the ball.
            int offenseTeam = 1 - _ball.LastContact.Team;

            _oobTeam = offenseTeam;

            // The thrower stands 24 beyond the line and faces into the field. Which position takes
            // the throw depends on the team's side and the boundary.
            _ball.moveTo(_outOfBoundsPoint);
            // The sweeper takes throw-ins behind the baseline at the end the team defends (north
            // for a north-side team, south for a south-side team). Wings take throw-ins at the
            // other end and on the sidelines.
            if (isNorthSide(offenseTeam))
            {
                if (_boundary == BoundarySide.NORTH)
                {
                    _outOfBoundsPoint.Z -= 24f;
                    getPlayer(offenseTeam, POS_SWEEPER).setTarget(_outOfBoundsPoint, getDirection(BoundarySide.SOUTH), PlayerState.IDLE, true);
                }
                else if (_boundary == BoundarySide.SOUTH)
                {
                    _outOfBoundsPoint.Z += 24f;
                    
                    // At the south end, a north-side team sends its left wing when X > 0 and its
                    // right wing otherwise.
                    int position = _outOfBoundsPoint.X > 0 ? POS_LEFT_WING : POS_RIGHT_WING;
                    getPlayer(offenseTeam, position).setTarget(_outOfBoundsPoint, getDirection(BoundarySide.NORTH), PlayerState.IDLE, true);
                }
                else if (_boundary == BoundarySide.EAST)
                {
                    _outOfBoundsPoint.X += 24f;
                    getPlayer(offenseTeam, POS_LEFT_WING).setTarget(_outOfBoundsPoint, getDirection(BoundarySide.WEST), PlayerState.IDLE, true);
                }
                else if (_boundary == BoundarySide.WEST)
                {
                    _outOfBoundsPoint.X -= 24f;
                    getPlayer(offenseTeam, POS_RIGHT_WING).setTarget(_outOfBoundsPoint, getDirection(BoundarySide.EAST), PlayerState.IDLE, true);
                }
            }
            else
            {
                if (_boundary == BoundarySide.NORTH)
                {
                    _outOfBoundsPoint.Z -= 24f;
                    
                    int position = _outOfBoundsPoint.X < 0 ? POS_LEFT_WING : POS_RIGHT_WING;
                    getPlayer(offenseTeam, position).setTarget(_outOfBoundsPoint, getDirection(BoundarySide.SOUTH), PlayerState.IDLE, true);
                }
                else if (_boundary == BoundarySide.SOUTH)
                {
                    _outOfBoundsPoint.Z += 24f;
                    getPlayer(offenseTeam, POS_SWEEPER).setTarget(_outOfBoundsPoint, getDirection(BoundarySide.NORTH), PlayerState.IDLE, true);
                }
                else if (_boundary == BoundarySide.EAST)
                {
                    _outOfBoundsPoint.X += 24f;
                    getPlayer(offenseTeam, POS_RIGHT_WING).setTarget(_outOfBoundsPoint, getDirection(BoundarySide.WEST), PlayerState.IDLE, true);
                }
                else if (_boundary == BoundarySide.WEST)
                {
                    _outOfBoundsPoint.X -= 24f;
                    getPlayer(offenseTeam, POS_LEFT_WING).setTarget(_outOfBoundsPoint, getDirection(BoundarySide.EAST), PlayerState.IDLE, true);
                }
            }
            // Cleared so checkRestartTime waits for a new inbound pass.
            _inBoundsPassMade = false;

            // Defenders are pulled in to within 190 of center in X and 380 in Z so the thrower has
            // room.
            movePlayersAwayFromSideline(1 - offenseTeam);
        }

        private void movePlayersAwayFromSideline(int team)
        {
            // Line up players
            for (int i = 1; i < 5; i++)
            {
                Player player = _players[team, i];
                
                if (player != null)
                {
                    if (Math.Abs(player.Position.X) > SIDELINE - SIDELINE_BUFFER || Math.Abs(player.Position.Z) > BASELINE - SIDELINE_BUFFER)
                    {
                        player.setTarget(new Vector3(MathHelper.Clamp(player.Position.X, -(SIDELINE - SIDELINE_BUFFER), SIDELINE - SIDELINE_BUFFER), 0, MathHelper.Clamp(player.Position.Z, -(BASELINE - SIDELINE_BUFFER), BASELINE - SIDELINE_BUFFER)), player.getForwardDirection(), PlayerState.IDLE);
                    }
                }
            }
        }

        public bool isBallInZone(int team)
        {
            float currentLimit = ZONELINE;

            if (isNorthSide(team))
            {
                currentLimit = -currentLimit;
            }

            // True when the ball is past the zone line on the team's target side. A north-side
            // team uses -100, so Z = -150 is in its zone.
            return _ball.getActualBallPosition().Z < currentLimit && currentLimit < 0 ||
                _ball.getActualBallPosition().Z > currentLimit && currentLimit > 0;
        }

        /// <summary>
        /// Same test as isBallInZone, applied to a player's position.
        /// </summary>
        public bool isPlayerInZone(Player player, int team)
        {
            float currentLimit = ZONELINE;

            if (isNorthSide(team))
            {
                currentLimit = -currentLimit;
            }

            return player.Position.Z < currentLimit && currentLimit < 0 ||
                player.Position.Z > currentLimit && currentLimit > 0;
        }

        public bool isNorthSide(int team)
        {
            // Sides swap every period. In odd periods team 1 (home) is south and the visiting team
            // is north; in even periods they switch. For example, period 1 gives isNorthSide(0) ==
            // true and isNorthSide(1) == false. Every mirrored position, zone test and scoring
            // rule depends on this.
            return !((_period % 2 == team));
        }

        /// <summary>
        /// Checks the current slots by PlayerInfo reference.
        /// </summary>
        public bool isPlayerInGame(PlayerInfo info, int team)
        {
            for (int i = 0; i < 5; i++)
            {
                if (_players[team, i].Info == info)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same check as isPlayerInGame, against the current slots.
        /// </summary>
        public bool wasPlayerInGame(PlayerInfo info, int team)
        {
            for (int i = 0; i < 5; i++)
            {
                if (_players[team, i].Info == info)
                {
                    return true;
                }
            }
            return false;
        }

        public bool isPlayerGoingToBeInGame(PlayerInfo info, int team)
        {
            // A team with no queued lineup (all nulls) keeps everyone.
            bool allNulls = true;

            for (int i = 0; i < 5; i++)
            {
                if (_newPlayers[team, i] == info)
                {
                    return true;
                }
                else if (_newPlayers[team, i] != null)
                {
                    allNulls = false;
                }
            }

            return allNulls;
        }

        /// <summary>
        /// First player in slot order inside the end zone, or null.
        /// </summary>
        public Player getPlayerInEndzone(int team)
        {
            for (int i = 0; i < 5; i++)
            {
                if (_players[team, i].isInEndzone())
                {
                    return _players[team, i];
                }
            }

            return null;
        }

        /// <summary>
        /// First player in slot order near the end zone, or null.
        /// </summary>
        public Player getPlayerNearEndzone(int team)
        {
            for (int i = 0; i < 5; i++)
            {
                if (_players[team, i].isNearEndzone())
                {
                    return _players[team, i];
                }
            }

            return null;
        }

        /// <summary>
        /// True if the player is the one a human controls, or is on a team with no human users.
        /// False for the other players on a human's team.
        /// </summary>
        public bool isPlayerBaseUser(Player player)
        {
            // Starts true and turns false once a human-controlled player is found on player's
            // team.
            bool noHumanOnTeam = true;

            for (int i = 0; i < 4; i++)
            {
                Player controlledPlayer = _controlManager.getPlayerForUser((PlayerIndex)i);
                if (controlledPlayer != null)
                {
                    if (controlledPlayer.Source != PlayerSource.AI)
                    {
                        // This team has a human
                        if (controlledPlayer.Team == player.Team)
                        {
                            noHumanOnTeam = false;
                        }

                        if (controlledPlayer != player && controlledPlayer.Team == player.Team)
                        {
                            // This guy is a sub. Therefore not a base user.
                            return false;
                        }
                       
                        // This player is the player the user is controlling
                        if (controlledPlayer == player)
                        {
                            return true;
                        }
                    }
                }
            }
            
            return noHumanOnTeam;
        }

        /// <summary>
        /// 9999 stands for "none found", so null comes back only when every checked slot is empty.
        /// </summary>
        public Player getClosestPlayer(int team, Vector3 position, bool excludeGoalie)
        {
            Player closestPlayer = null;
            float closestDistance = 9999f;

            // excludeGoalie skips slot 0.
            for (int i = excludeGoalie ? 1 : 0; i < 5; i++)
            {                
                Player player = _players[team, i];

                if (player != null)
                {
                    float difference = Vector3.Distance(player.Position, position);

                    if (difference < closestDistance)
                    {
                        closestDistance = difference;
                        closestPlayer = player;
                    }
                }
            }

            return closestPlayer;
        }

        /// <summary>
        /// True as soon as any checked player is closer than tolerance.
        /// </summary>
        public bool isPlayerCloseToPosition(int team, Vector3 position, float tolerance, bool excludeGoalie)
        {
            for (int i = excludeGoalie ? 1 : 0; i < 5; i++)
            {
                Player player = _players[team, i];

                if (player != null)
                {
                    float difference = Vector3.Distance(player.Position, position);

                    if (difference < tolerance)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// team is the team that gains. The opponent loses the same amount.
        /// </summary>
        public void updateMomentum(MomentumType type, int team)
        {
            int momentumIndex = team;

            // A championship game uses the visiting team's values for both sides.
            if (isChampionshipGame())
            {
                momentumIndex = VISITING_TEAM;
            }

            // Momentum moves in opposite directions for the two teams, and only the side moving
            // toward its limit is clamped. For a home goal: +0.08 for home, capped at 1.2, and
            // -0.08 for visiting, floored at 0.88.
            _teams[team].Momentum += getMomentumValue(type, momentumIndex);
            _teams[1 - team].Momentum -= getMomentumValue(type, momentumIndex);

            if (_teams[team].Momentum > MOMENTUM_MAX[momentumIndex])
            {
                _teams[team].Momentum = MOMENTUM_MAX[momentumIndex];
            }

            if (_teams[1 - team].Momentum < MOMENTUM_MIN[momentumIndex])
            {
                _teams[1 - team].Momentum = MOMENTUM_MIN[momentumIndex];
            }
        }

        private void adjustMomentum()
        {
            for (int team = 0; team < 2; team++)
            {
                if (_teams[team].Momentum > 1f)
                {
                    // Each live frame momentum drifts 0.00003 back toward 1. Going from 1.2 back
                    // to 1 takes about 6667 frames.
                    _teams[team].Momentum -= MOMENTUM_ADJUSTMENT[team];
                }
                else if (_teams[team].Momentum < 1f)
                {
                    _teams[team].Momentum += MOMENTUM_ADJUSTMENT[team];
                }
            }
        }

        public void setInBoundsStartTime()
        {
            _inBoundsStartTime = TimeHelper.getElapsedAltMillis();
        }

        /// <summary>
        /// Adds number particles at position, each with zero initial velocity.
        /// </summary>
        public void addDustParticles(Vector3 position, int number)
        {
            for (int i = 0; i < number; i++)
            {
                _particleSystem.AddParticle(position, Vector3.Zero);
            }
        }

        public void addDebugMessage(string str)
        {
            addDebugMessage(str, DEFAULT_DEBUG_MSG_TIME, Color.White);
        }

        public void addDebugMessage(string str, long time, Color color)
        {
            addDebugMessage(str, time, color, 0);
        }

        /// <summary>
        /// Text rows start at y 280 and move down 40 px per slot.
        /// </summary>
        public void addDebugMessage(string str, long time, Color color, int slot)
        {
            TextOnlyMessage msg = new TextOnlyMessage(_game, _game.SpriteBatch, _game.MenuFontSmall, _popupMessageManager);
            msg.Text = str;
            msg.setTimes(0, 200, time, 200);
            msg.Position = new Vector2(QuickballGame.TV_SCREEN_BUFFER.X, 280 + slot * 40);
            msg.Color = color.ToVector3();
            msg.start();
        }

        /// <summary>
        /// Centered on screen by its measured size, fades out over 1000 ms, and is at most 70%
        /// opaque.
        /// </summary>
        public void addHugeMessage(string str, long time, Color color)
        {
            TextOnlyMessage msg = new TextOnlyMessage(_game, _game.SpriteBatch, _game.FontHuge, _popupMessageManager);
            msg.Text = str;
            msg.setTimes(0, 200, time, SCORE_CLOSE_UP_DELAY_TIME);

            Vector2 fontSize = _game.FontHuge.MeasureString(str);
            msg.Position = new Vector2(QuickballGame.DEFAULT_SCREEN_SIZE.X / 2f - fontSize.X / 2f, QuickballGame.DEFAULT_SCREEN_SIZE.Y / 2f - fontSize.Y / 2f);
            msg.Color = color.ToVector3();
            msg.MaxAlpha = HUGE_MSG_ALPHA;
            msg.start();
        }

        public bool isLeagueGame()
        {
            return _leagueInstance != null;
        }

        public bool isChampionshipGame()
        {
            // The championship is the playoff game with GameIndex 8.
            return _leagueInstance != null && _leagueInstance.Playoffs != null && _leagueInstance.Playoffs.GameIndex == 8;
        }

        /// <summary>
        /// True when two or more pads are on the same team.
        /// </summary>
        public bool isGameMultipleTeammates()
        {
            int homeControls = 0;
            int awayControls = 0;

            for (int i = 0; i < 4; i++)
            {
                if (_options.Controls[i] == ControlTeam.HOME_TEAM)
                    homeControls++;
                else if(_options.Controls[i] == ControlTeam.VISITING_TEAM)
                    awayControls++;
            }

            return homeControls > 1 || awayControls > 1;
        }

        /// <summary>
        /// True when pads are assigned to both teams.
        /// </summary>
        public bool isGameTwoHumans()
        {
            bool bHomeTeam = false;
            bool bAwayTeam = false;
            for (int i = 0; i < 4; i++)
            {
                if (_options.Controls[i] == ControlTeam.HOME_TEAM)
                    bHomeTeam = true;
                else if (_options.Controls[i] == ControlTeam.VISITING_TEAM)
                    bAwayTeam = true;
            }

            return bHomeTeam && bAwayTeam;
        }

        /// <summary>
        /// Periods 4 and above all show "OT".
        /// </summary>
        public static string getPeriodString(int period)
        {
            switch (period)
            {
                case 1:
                    return "1st";
                case 2:
                    return "2nd";
                case 3:
                    return "3rd";
                default:
                    return "OT";
            }
        }

        /// <summary>
        /// team here is the momentum table index. Unknown types add 0.
        /// </summary>
        public static float getMomentumValue(MomentumType type, int team)
        {
            switch (type)
            {
                case MomentumType.HIT:
                    return MOMENTUM_HIT[team];
                case MomentumType.SHOT:
                    return MOMENTUM_SHOT[team];
                case MomentumType.GOAL:
                    return MOMENTUM_GOAL[team];
                case MomentumType.TOUCHDOWN:
                    return MOMENTUM_TD[team];
            }

            return 0;
        }

        /// <summary>
        /// Every object added here is removed and disposed by dispose().
        /// </summary>
        public void addGameObject(GameComponent component)
        {
            _game.Components.Add(component);
            _gameObjects.Add(component);
        }

        /// <summary>
        /// Projects a vector onto the ground plane.
        /// </summary>
        public static Vector3 getYZeroedVector(Vector3 v)
        {
            return new Vector3(v.X, 0, v.Z);
        }

        /// <summary>
        /// Labels for violation messages; any other type gives an empty string.
        /// </summary>
        public static string getStopageTypeString(StoppageType type)
        {
            switch (type)
            {
                case StoppageType.CREASE_VIOLATION:
                    return "Crease violation";
                case StoppageType.DELAY_OF_GAME:
                    return "Delay of game";
                case StoppageType.OUT_OF_BOUNDS:
                    return "Out of bounds";
                case StoppageType.SHOT_CLOCK_VIOLATION:
                    return "Shot clock violation";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Removes and disposes every component ever added through addGameObject.
        /// </summary>
        public void dispose()
        {
            foreach (GameComponent component in _gameObjects)
            {
                _game.Components.Remove(component);
                component.Dispose();
            }
        }

        #region Tutorial Stuff

        /// <summary>
        /// Tutorial shortcut after a score: the most recent home carrier gets the ball back and
        /// play goes live at once, with no surge and no restart delay.
        /// </summary>
        public void tutorialScoreRestart()
        {
            Player player = _ball.getMostRecentCarrier(HOME_TEAM);
            player.getBallAlways();
           

            setGameState(GameState.IN_GAME);
            _scoreBox.startFadeOut();
        }

        /// <summary>
        /// First pad assigned to the home team, or One if there is none.
        /// </summary>
        private PlayerIndex getTutorialPlayerIndex()
        {
            for (int i = 0; i < 4; i++)
            {
                if (_options.Controls[i] == ControlTeam.HOME_TEAM)
                {
                    return PlayerHelper.getPlayerIndexForInt(i);
                }
            }
            return PlayerIndex.One;
        }

        /// <summary>
        /// Builds the six-step gameplay tutorial, indexes 0 to 5. The passing, checking and swiping
        /// steps (2, 3 and 4) name their own index as the failure step, so a failure repeats the
        /// same step. The other steps use -1 and have no failure path.
        /// </summary>
        private void setupTutorial1()
        {
            _tutorialList = new List<TutorialData>();
            Rectangle halfRect = new Rectangle(400, 64, 1000, 400);
            Rectangle quarterRect = new Rectangle(400, 64, 1000, 200);
            Rectangle thirdRect = new Rectangle(74, TUTORIAL_MSG_Y, 500, 550);

            // Names the arrow color of the pad that plays the tutorial.
            string colorString = getPlayerColorString(getTutorialPlayerIndex());
            TutorialData data = new TutorialData("Welcome to Quickball, rookie.  In this tutorial, you'll learn how to move your player, pass the ball and play defense.  You'll be controlling New York, the black team at the bottom of the screen.  The " + colorString + " arrows indicate which player you are currently controlling.  Press A to continue.", true, TutorialAIActive.NONE,
                                                 halfRect,
                                                 -1,
                                                 null,
                                                 setControlPlayer,
                                                 stepSuccess,
                                                 standardFailure,
                                                 checkStartSurgeLineupTutorial,
                                                 checkAButtonPressed);
            data.addCommand(Buttons.A);
            _tutorialList.Add(data);

            data = new TutorialData("Each of a game's 3 periods begins with a \"Surge\".  When the whistle blows, run toward the pink ball at the center of the field.  Simply run over it to pick it up.", true, TutorialAIActive.HOME,
                                                 quarterRect,
                                                 -1,
                                                 null,
                                                 doNothing,
                                                 stepSuccess,
                                                 standardFailure,
                                                 checkInGameTutorial,
                                                 checkPlayerHasBall);
            data.addCommand(Buttons.A);
            _tutorialList.Add(data);

            data = new TutorialData("A flashing pink circle appears around the feet of the ball carrier.  When you have the ball, you can pass it to any teammate by pointing the LS at them and pressing A.  Pass the ball to one of your teammates now.", false, TutorialAIActive.HOME,
                                                 thirdRect,
                                                 2,
                                                 "Try again.  Remember to point the LS in the direction of a teammate.",
                                                 setupStationaryPassing,
                                                 stepSuccess,
                                                 passingFailure,
                                                 alwaysReady,
                                                 checkCompletedPass);
            data.addCommand(Buttons.A);
            _tutorialList.Add(data);

            data = new TutorialData("When your opponent has the ball, there are two ways to get it from him.  The first is to body-check him.  Run up to the ball carrier and press X or RT while facing him.  You can press A to switch control to the player closest to the ball.", false, TutorialAIActive.NONE,
                                                 thirdRect,
                                                 3,
                                                 "Come on, man.  You're tougher than that.  Hit the guy!",
                                                 setupChecking,
                                                 stepSuccess,
                                                 standardFailure,
                                                 alwaysReady,
                                                 checkSuccessfulCheck);
            data.addCommand(Buttons.RightTrigger);
            _tutorialList.Add(data);

            data = new TutorialData("When the ball carrier is too strong for you to check, you can try to swipe the ball away.  Press B to swipe the ball away from your opponent.", false, TutorialAIActive.NONE,
                                                 thirdRect,
                                                 4,
                                                 "Whoa, buddy.  Take it easy.  Just knock the ball away for now.",
                                                 setupChecking,
                                                 stepSuccess,
                                                 standardFailure,
                                                 isBallOnGround,
                                                 checkSuccessfulHold);
            data.addCommand(Buttons.B);
            _tutorialList.Add(data);

            data = new TutorialData("That concludes the first tutorial.  Try the shooting/scoring tutorial next!", false, TutorialAIActive.NONE,                                                 
                                                 quarterRect,
                                                 -1,
                                                 null,
                                                 doNothing,
                                                 stepSuccess,
                                                 standardFailure,
                                                 alwaysReady,
                                                 checkAButtonPressed);
            data.addCommand(Buttons.A);
            _tutorialList.Add(data);
        }

        /// <summary>
        /// Builds the twelve-step scoring tutorial, indexes 0 to 11. The touchdown steps at 7, 8
        /// and 10 all fall back to step 6, so any failure in them restarts the touchdown sequence
        /// from running behind the zone line.
        /// </summary>
        private void setupTutorial2()
        {
            _tutorialList = new List<TutorialData>();
            Rectangle thirdRect = new Rectangle(74, TUTORIAL_MSG_Y, 500, 550);
            Rectangle oneQuarterRect = new Rectangle(74, TUTORIAL_MSG_Y, 400, 400);

            TutorialData data = new TutorialData("Now it's time to learn how to score.  Grab the ball and run into your opponents' zone (the area above the blue line).", false, TutorialAIActive.NONE,
                                                 thirdRect,
                                                 0,
                                                 "Don't pass the ball to the other team.",
                                                 setControlPlayer,
                                                 stepSuccess,
                                                 returnBallToShooter,
                                                 checkInGameTutorial,
                                                 checkBallCarrierInZone);
            data.addCommand(Buttons.LeftThumbstickUp);
            _tutorialList.Add(data);

            data = new TutorialData("Goals are worth 2 points, and are the most common way of scoring.  To take a quick shot, run toward the opponents' goal and tap B while you're facing the goal.  Keep trying until you score.", false, TutorialAIActive.NONE,
                                                 thirdRect,
                                                 1,
                                                 "Use Quick Shot only to throw the ball in your opponents' goal.",
                                                 setControlPlayer,
                                                 stepSuccess,
                                                 resetShooterState,
                                                 alwaysReady,
                                                 checkQuickShotGoalScored);
            data.addCommand(Buttons.LeftThumbstickUp);
            data.addCommand(Buttons.B);
            _tutorialList.Add(data);

            data = new TutorialData("You can aim your shots by holding the X button and pointing the LS at the corner of the goal you'd like to shoot at.  Hold X and point the LS up and right.  Then release X to shoot.  Keep trying until you score.", false, TutorialAIActive.NONE,
                                                 thirdRect,
                                                 2,
                                                 "Use the X button to take a full power shot.",
                                                 setControlPlayer,
                                                 stepSuccess,
                                                 resetShooterState,
                                                 checkShooterHasBallAgain,
                                                 checkFullShotGoalScored);
            data.addCommand(Buttons.LeftThumbstickUp);
            data.addCommand(Buttons.LeftThumbstickRight);
            data.addCommand(Buttons.X);
            _tutorialList.Add(data);

            data = new TutorialData("The dashed line in front of the goal is the goal crease.  If a goal is scored while any member of the offense is within this area, the goal will be disallowed and the ball awarded to the other team.", true, TutorialAIActive.NONE,
                                                 new Rectangle(250, 280, 600, 440),
                                                 -1,
                                                 null,
                                                 doNothing,
                                                 stepSuccess,
                                                 showFailureMessage,
                                                 checkInGameTutorial,
                                                 checkAButtonPressed);
            data.addCommand(Buttons.A);
            _tutorialList.Add(data);

            data = new TutorialData("The timer in the upper right corner of the screen is the shot clock.  When a team takes possession, it has 20 seconds to take a shot on goal.  If they don't, the ball is awarded to the other team.", true, TutorialAIActive.NONE,
                                                 new Rectangle(1100, 80, 600, 440),
                                                 -1,
                                                 null,
                                                 doNothing,
                                                 stepSuccess,
                                                 showFailureMessage,
                                                 alwaysReady,
                                                 checkAButtonPressed);
            data.addCommand(Buttons.A);
            _tutorialList.Add(data);

            data = new TutorialData("If a goal is scored on a shot taken from behind the attack zone line (the blue and red line in this tutorial) 3 points are awarded to the offense.", true, TutorialAIActive.NONE,
                                                 new Rectangle(74, 500, 600, 340),
                                                 -1,
                                                 null,
                                                 doNothing,
                                                 stepSuccess,
                                                 showFailureMessage,
                                                 alwaysReady,
                                                 checkAButtonPressed);
            data.addCommand(Buttons.A);
            _tutorialList.Add(data);

            data = new TutorialData("Touchdowns are worth 5 points.  To throw a touchdown pass, the passer must be outside the attack zone.  Run behind the blue and red line with the ball.", false, TutorialAIActive.HOME,
                                                 thirdRect,
                                                 6,
                                                 "Don't pass the ball, yet.",
                                                 moveVisitingPlayers,
                                                 stepSuccess,
                                                 returnBallToShooter,
                                                 alwaysReady,
                                                 checkTDPassClearZone);
            data.addCommand(Buttons.LeftThumbstickDown);
            _tutorialList.Add(data);

            data = new TutorialData("The Endzone is that small box behind the goal.  You can tell one of your AI teammates to run there at any time by tapping the LB or RB.  Click one of them now.", false, TutorialAIActive.HOME,
                                                 thirdRect,
                                                 6,
                                                 "Don't pass the ball yet and don't enter the attack zone.",
                                                 doNothing,
                                                 stepSuccess,
                                                 returnBallToShooter,
                                                 alwaysReady,
                                                 checkTDPassReceiverReady);
            data.addCommand(Buttons.RightShoulder);
            _tutorialList.Add(data);

            data = new TutorialData("While facing your teammate in the endzone, hold B for a little less than 1 second and release it.  Timing is critical...if you hold it too long, the pass will go over his head.  Too short, and it won't make it to him.  The blue meter represents the strength of the pass.", false, TutorialAIActive.HOME,
                                                 thirdRect,
                                                 6,
                                                 "Make sure you stay outside the attack zone and the receiver stays inside the endzone, and don't shoot the ball.",
                                                 doNothing,
                                                 switchToReceiver,
                                                 returnBallToShooter,
                                                 alwaysReady,
                                                 checkTDPassAway);
            data.addCommand(Buttons.B);
            _tutorialList.Add(data);

            data = new TutorialData("When the ball gets close, press Y to jump for it.  Press A to close this dialog and continue the tutorial, then press Y to jump.", true, TutorialAIActive.HOME,
                                                 thirdRect,
                                                 -1,
                                                 null,
                                                 doNothing,
                                                 stepSuccess,
                                                 returnBallToShooter,
                                                 alwaysReady,
                                                 checkAButtonPressed);
            data.addCommand(Buttons.A);
            _tutorialList.Add(data);            

            data = new TutorialData("Press Y to jump for the ball!", false, TutorialAIActive.NONE,
                                                 thirdRect,
                                                 6,
                                                 "Completing a touchdown is difficult.  Try again from the beginning.",
                                                 doNothing,
                                                 stepSuccess,
                                                 returnBallToCenter,
                                                 alwaysReady,
                                                 checkTDScored);
            data.addCommand(Buttons.Y);
            _tutorialList.Add(data);        

            data = new TutorialData("That concludes the final tutorial.  You're ready for a live game!  Good luck!", false, TutorialAIActive.NONE,                                             
                                                 oneQuarterRect,
                                                 -1,
                                                 null,                                                 
                                                 doNothing,
                                                 stepSuccess, 
                                                 standardFailure,
                                                 alwaysReady,
                                                 checkAButtonPressed);
            data.addCommand(Buttons.A);
            _tutorialList.Add(data);

        }

        public bool isVisitingAIActive()
        {
            // Outside tutorials AI always runs. Otherwise the current step decides which sides' AI
            // is active.
            return _tutorialState == TutorialState.NONE || _tutorialList[_tutorialIndex].AIActive == TutorialAIActive.VISITING || _tutorialList[_tutorialIndex].AIActive == TutorialAIActive.BOTH;
        }

        /// <summary>
        /// Same rule as isVisitingAIActive, for the home side.
        /// </summary>
        public bool isHomeAIActive()
        {
            return _tutorialState == TutorialState.NONE || _tutorialList[_tutorialIndex].AIActive == TutorialAIActive.HOME || _tutorialList[_tutorialIndex].AIActive == TutorialAIActive.BOTH;
        }

        /// <summary>
        /// A resumes the tutorial and X quits it without saving stats.
        /// </summary>
        private void processTutorialInput()
        {
            if (_game.InputProcessor.isNewButtonDown(Buttons.A))
            {
                resumeGame();
            }
            
            if (_game.InputProcessor.isNewButtonDown(Buttons.X))
            {
                endGame(false);
            }
        }

        private void goToNextStep()
        {
            goToStep(_tutorialIndex + 1);
        }

        /// <summary>
        /// Closes the current step and moves to index. The next Update polls the new step's
        /// StartMethod.
        /// </summary>
        private void goToStep(int index)
        {
            _tutorialMsg.startFadeOut();
            _tutorialList[_tutorialIndex].IsActive = false;

            if (_tutorialList[_tutorialIndex].HoldInput)
            {
                // A HoldInput step paused the game in showNextTutorial, and resumeGame undoes that
                // pause.
                resumeGame();
            }

            _tutorialIndex = index;

            // Stepping past the last tutorial step ends the tutorial and quits the game.
            if (_tutorialIndex >= _tutorialList.Count)
            {
                _tutorialIndex = _tutorialList.Count - 1;

                _crowdCue.Stop(AudioStopOptions.Immediate);
                _game.quitGame(false);
            }
        }

        public void doNothing()
        {
        }

        /// <summary>
        /// Gives the tutorial pad control of the home player nearest the ball.
        /// </summary>
        public void setControlPlayer()
        {
            setControlToClosestLocalTeammate(1, _ball.Position, getTutorialPlayerIndex());
        }

        /// <summary>
        /// Home field players walk to their offensive spots, while the carrier stays put.
        /// </summary>
        public void setupStationaryPassing()
        {
            tellTeamToGetReadyForOffense(1);
        }

        /// <summary>
        /// The visiting center takes the ball and walks toward the field center, where the learner
        /// can check or strip it.
        /// </summary>
        public void setupChecking()
        {
            Player player = _players[VISITING_TEAM, POS_CENTER];
            player.getBallAlways();

            player.setTarget(new Vector3(0, 0, 0), player.getForwardDirection());
        }

        /// <summary>
        /// Moves the four visiting field players 250 units sideways: sweeper and left wing toward
        /// +X, center and right wing toward -X.
        /// </summary>
        public void moveVisitingPlayers()
        {
            Player player = _players[VISITING_TEAM, POS_SWEEPER];
            player.setTarget(new Vector3(player.Position.X + 250f, 0, player.Position.Z), player.getForwardDirection(), PlayerState.IDLE);

            player = _players[VISITING_TEAM, POS_CENTER];
            player.setTarget(new Vector3(player.Position.X - 250f, 0, player.Position.Z), player.getForwardDirection(), PlayerState.IDLE);

            player = _players[VISITING_TEAM, POS_LEFT_WING];
            player.setTarget(new Vector3(player.Position.X + 250f, 0, player.Position.Z), player.getForwardDirection(), PlayerState.IDLE);

            player = _players[VISITING_TEAM, POS_RIGHT_WING];
            player.setTarget(new Vector3(player.Position.X - 250f, 0, player.Position.Z), player.getForwardDirection(), PlayerState.IDLE);
        }

        public void stepSuccess()
        {
            long timeDiff = TimeHelper.getElapsedSystemMillis() - _tutorialLastFailureTime;

            // The "Well done" banner is skipped for HoldInput steps and within 500 ms of a
            // failure.
            if (!_tutorialList[_tutorialIndex].HoldInput && timeDiff > 500)
            {
                TwoLineMessageBar box = new TwoLineMessageBar(_game, _game.SpriteBatch, _popupMessageManager, MessageBarType.RIGHT, TUTORIAL_MSG_Y, 574, "Well done.", string.Empty, SUCCESS_GREEN);
                box.MaxAlpha = 0.75f;
                box.setTimes(0, 200, DEFAULT_DEBUG_MSG_TIME, 200);
                box.start();
            }
            
            goToNextStep();
        }

        /// <summary>
        /// Searches from GOALLINE_CENTER. During a touchdown pass in flight,
        /// setControlToClosestLocalTeammate switches straight to an end-zone teammate.
        /// </summary>
        public void switchToReceiver()
        {
            setControlToClosestLocalTeammate(1, GOALLINE_CENTER, getTutorialPlayerIndex());
            stepSuccess();
        }

        /// <summary>
        /// The red banner stays up for 3 s.
        /// </summary>
        private void showFailureMessage(string msg)
        {            
            TwoLineMessageBar box = new TwoLineMessageBar(_game, _game.SpriteBatch, _popupMessageManager, MessageBarType.RIGHT, TUTORIAL_MSG_Y, TUTORIAL_MSG_WIDTH, "Try Again.", msg, FAILURE_RED);
            box.MaxAlpha = 0.75f;
            box.setTimes(0, 200, INTRO_GRAPHIC_TIME, 200);
            box.start();
        }

        /// <summary>
        /// After a failed pass, the home center gets the ball back once the failure has been
        /// handled.
        /// </summary>
        private void passingFailure(string msg)
        {
            standardFailure(msg);
            _players[HOME_TEAM, POS_CENTER].getBallAlways();
        }

        private void standardFailure(string msg)
        {
            showFailureMessage(msg);
            // A failure jumps to the step's FailureIndex. Steps with -1 never reach this in their
            // checks.
            goToStep(_tutorialList[_tutorialIndex].FailureIndex);
            _tutorialLastFailureTime = TimeHelper.getElapsedSystemMillis();
        }

        /// <summary>
        /// The home player who last held the ball gets it back before the step repeats.
        /// </summary>
        private void returnBallToShooter(string msg)
        {            
            Player player = _ball.getMostRecentCarrier(HOME_TEAM);
            player.getBallAlways();
            standardFailure(msg);
        }

        private void returnBallToCenter(string msg)
        {
            _players[HOME_TEAM, POS_CENTER].getBallAlways();
            standardFailure(msg);
        }

        /// <summary>
        /// The last home carrier is set idle and given the ball again if it lost it.
        /// </summary>
        private void resetShooterState(string msg)
        {
            Player player = _ball.getMostRecentCarrier(HOME_TEAM);
            player.setCurrentState(PlayerState.IDLE);

            if (!player.HasBall)
            {
                player.getBallAlways();
            }

            standardFailure(msg);
        }

        /// <summary>
        /// Start check for the first step: it waits until the intro has ended.
        /// </summary>
        private bool checkStartSurgeLineupTutorial()
        {
            return _state == GameState.SURGE_LINEUP;
        }

        private bool checkInGameTutorial()
        {
            return _state == GameState.IN_GAME;
        }

        /// <summary>
        /// Start check: play is live and a home player holds the ball.
        /// </summary>
        private bool checkShooterHasBallAgain()
        {
            return _state == GameState.IN_GAME && getBallCarrier() != null && getBallCarrier().Team == 1;
        }

        private bool alwaysReady()
        {
            return true;
        }

        public bool isBallOnGround()
        {
            return _ball.isOnGround();
        }

        private TutorialStepResult checkAButtonPressed()
        {
            if (_game.InputProcessor.isNewButtonDown(Buttons.A))
            {
                return TutorialStepResult.SUCCESS;
            }

            return TutorialStepResult.IN_PROGRESS;
        }

        /// <summary>
        /// Any home player picking up the ball counts. This check has no failure case.
        /// </summary>
        private TutorialStepResult checkPlayerHasBall()
        {
            for (int i = 0; i < 5; i++)
            {
                if (_players[1, i].HasBall)
                {
                    return TutorialStepResult.SUCCESS;
                }
            }

            return TutorialStepResult.IN_PROGRESS;
        }

        /// <summary>
        /// A loose ball on the ground or a visiting carrier counts as a failed pass.
        /// </summary>
        private TutorialStepResult checkCompletedPass()
        {
            Player carrier = getBallCarrier();

            // A completed pass means a home player holds the ball and its last two touches came
            // from different players.
            if (carrier != null && carrier.Team == HOME_TEAM && _ball.LastTouch != _ball.PreviousTouch && _ball.PreviousTouch != null)
            {
                return TutorialStepResult.SUCCESS;
            }

            if (_ball.isOnGround() || (carrier != null && carrier.Team == VISITING_TEAM))
            {
                return TutorialStepResult.FAILURE;
            }

            return TutorialStepResult.IN_PROGRESS;
        }

        /// <summary>
        /// Success when the visiting center is knocked down. A loose ball counts as failure.
        /// </summary>
        private TutorialStepResult checkSuccessfulCheck()
        {
            if (_players[VISITING_TEAM, POS_CENTER].getState() == PlayerState.FALL_BACKWARD || _players[VISITING_TEAM, POS_CENTER].getState() == PlayerState.FALL_FORWARD)
                    return TutorialStepResult.SUCCESS;

            if (isBallOnGround())
                return TutorialStepResult.FAILURE;

            return TutorialStepResult.IN_PROGRESS;
        }

        /// <summary>
        /// The reverse of checkSuccessfulCheck: a loose ball is success, and knocking the center
        /// down is failure.
        /// </summary>
        private TutorialStepResult checkSuccessfulHold()
        {
            if (isBallOnGround())
                    return TutorialStepResult.SUCCESS;
            
            if (_players[VISITING_TEAM, POS_CENTER].getState() == PlayerState.FALL_BACKWARD || _players[VISITING_TEAM, POS_CENTER].getState() == PlayerState.FALL_FORWARD)
                    return TutorialStepResult.FAILURE;
            
            return TutorialStepResult.IN_PROGRESS;
        }

        /// <summary>
        /// Success once a home carrier is inside the visiting team's zone. A visiting carrier fails
        /// the step.
        /// </summary>
        private TutorialStepResult checkBallCarrierInZone()
        {
            Player carrier = getBallCarrier();

            if (carrier != null)
            {
                if (carrier.Team == HOME_TEAM)
                {
                    if (isPlayerInZone(carrier, VISITING_TEAM))
                        return TutorialStepResult.SUCCESS;
                    else
                        return TutorialStepResult.IN_PROGRESS;
                }
                else
                    return TutorialStepResult.FAILURE;
            }

            return TutorialStepResult.IN_PROGRESS;
        }

        private TutorialStepResult checkGoalScored()
        {
            if (_state == GameState.SCORE)
            {
                if (_scoreType == ScoreType.GOAL && _scoringTeam == HOME_TEAM)
                    return TutorialStepResult.SUCCESS;
                else
                    return TutorialStepResult.FAILURE;
            }
            else
            {
                Player carrier = getBallCarrier();

                if (carrier != null)
                {
                    if (carrier.Team == VISITING_TEAM || carrier.getState() == PlayerState.SHOOT_FINAL)
                        return TutorialStepResult.FAILURE;
                }                
            }

            return TutorialStepResult.IN_PROGRESS;
        }

        /// <summary>
        /// The full-shot step fails if the carrier used a quick shot. The quick-shot step fails on
        /// a full shot.
        /// </summary>
        private TutorialStepResult checkFullShotGoalScored()
        {
            return checkGoalScored(PlayerState.QUICK_SHOT);
        }

        private TutorialStepResult checkQuickShotGoalScored()
        {
            return checkGoalScored(PlayerState.SHOOT_FINAL);
        }
        
        /// <summary>
        /// A home GOAL-type score succeeds. Any other score, a visiting carrier, or a carrier in
        /// badState fails.
        /// </summary>
        private TutorialStepResult checkGoalScored(PlayerState badState)
        {
            if (_state == GameState.SCORE)
            {
                if (_scoreType == ScoreType.GOAL && _scoringTeam == HOME_TEAM)
                    return TutorialStepResult.SUCCESS;
                else
                    return TutorialStepResult.FAILURE;
            }
            else
            {
                Player carrier = getBallCarrier();

                if (carrier != null)
                {
                    if (carrier.Team == VISITING_TEAM || carrier.getState() == badState)
                        return TutorialStepResult.FAILURE;
                }
            }

            return TutorialStepResult.IN_PROGRESS;
        }

        /// <summary>
        /// Succeeds once the home carrier is out of the visiting zone. Losing the ball fails the
        /// step.
        /// </summary>
        private TutorialStepResult checkTDPassClearZone()
        {
            Player carrier = getBallCarrier();
            if (carrier == null)
            {
                return TutorialStepResult.FAILURE;
            }

            if (!isPlayerInZone(carrier, VISITING_TEAM))
            {
                return TutorialStepResult.SUCCESS;
            }
            else
            {
                return TutorialStepResult.IN_PROGRESS;
            }
        }

        /// <summary>
        /// Fails if nobody holds the ball or the carrier is in the visiting zone. Succeeds once a
        /// home player is in the end zone.
        /// </summary>
        private TutorialStepResult checkTDPassReceiverReady()
        {
            Player carrier = getBallCarrier();
            if (carrier == null || isPlayerInZone(carrier, VISITING_TEAM))
            {
                return TutorialStepResult.FAILURE;
            }

            Player receiver = getPlayerInEndzone(HOME_TEAM);
            if (receiver == null)
            {
                return TutorialStepResult.IN_PROGRESS;
            }
            else
            {
                return TutorialStepResult.SUCCESS;
            }
        }

        /// <summary>
        /// Fails if the carrier steps into the zone during live play, if no home receiver is in the
        /// end zone, or if the carrier shoots or quick-throws.
        /// </summary>
        private TutorialStepResult checkTDPassAway()
        {
            Player carrier = getBallCarrier();
            Player receiver = getPlayerInEndzone(HOME_TEAM);
            if ((carrier != null && isPlayerInZone(carrier, VISITING_TEAM) && _state == GameState.IN_GAME) || receiver == null)
            {
                return TutorialStepResult.FAILURE;
            }

            if (carrier != null)
            {
                PlayerState state = carrier.getState();
                if (state == PlayerState.QUICK_SHOT || state == PlayerState.QUICK_THROW || state == PlayerState.SHOOT_FINAL)
                {
                    return TutorialStepResult.FAILURE;
                }
            }

            // The pass counts as away once nobody holds the ball and it is coming down.
            if (carrier == null && _ball.Sphere.LinearVelocity.Y < 0)
            {
                return TutorialStepResult.SUCCESS;
            }
            else
            {
                return TutorialStepResult.IN_PROGRESS;
            }
        }

        public int getShotClockSeconds()
        {
            long millisLeft = (_possessionStartTime + SHOT_CLOCK_TIME) - TimeHelper.getElapsedAltMillis();
            if (_tutorialState != TutorialState.NONE)
            {
                millisLeft = SHOT_CLOCK_TIME;
            }

            // Same rounding as the on-screen shot clock: 450 ms left returns 1, and a full clock
            // returns 20.
            int secondsLeft = Math.Min((int)millisLeft / 1000 + 1, 20);

            return secondsLeft;
        }

        /// <summary>
        /// Only a touchdown succeeds. A visiting carrier, a home carrier inside the zone, or a ball
        /// on the ground fails.
        /// </summary>
        private TutorialStepResult checkTDScored()
        {
            if (_state == GameState.SCORE)
            {
                if (_scoreType == ScoreType.TOUCHDOWN)
                    return TutorialStepResult.SUCCESS;
                else
                    return TutorialStepResult.FAILURE;
            }
            else
            {
                Player carrier = getBallCarrier();

                if (carrier != null)
                {
                    if (carrier.Team == VISITING_TEAM || isPlayerInZone(carrier, VISITING_TEAM))
                        return TutorialStepResult.FAILURE;
                }
            }

            if (_ball.isOnGround())
            {
                return TutorialStepResult.FAILURE;
            }

            return TutorialStepResult.IN_PROGRESS;
        }

        /// <summary>
        /// Color names for each pad's player arrows.
        /// </summary>
        private string getPlayerColorString(PlayerIndex index)
        {
            switch (index)
            {
                case PlayerIndex.One:
                    return "red";
                case PlayerIndex.Two:
                    return "blue";
                case PlayerIndex.Three:
                    return "yellow";
                case PlayerIndex.Four:
                    return "green";
                default:
                    return "error";
            }
        }
        #endregion
    }
}
