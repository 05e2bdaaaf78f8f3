namespace Quickball.FieldObjects.PlayerObjects
{
    using System;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    using BEPUphysics.Entities;

    using KiloWatt.Base.Animation;
    using KiloWatt.Base.Graphics;

    using PlatformUtil;
    using Quickball.AI;
    using Quickball.GameObjects;

    /// <summary>
    /// Player object for use in Quickball.
    /// </summary>
    public class Player : SceneObjectBase
    {
        #region Private Static Members

        /// <summary>
        /// Baseline scale for the player models.
        /// </summary>
        private const float BASELINE_PLAYER_SCALE = 9.2f;

        /// <summary>
        /// Max radius around each player that will continue to run freely.
        /// </summary>
        private const float PLAYER_MOVEMENT_DEADZONE = 0.3f;

        /// <summary>
        /// Height of the player position marker above the ground.
        /// </summary>
        private const float MARKER_HEIGHT = 0.7f;

        /// <summary>
        /// Minimum height that a player can be
        /// </summary>
        private const float MIN_HEIGHT = 66.0f;

        /// <summary>
        /// Maximum height a player can be
        /// </summary>
        private const float MAX_HEIGHT = 80.0f;

        /// <summary>
        /// Factor of the height difference to compare for scaling
        /// </summary>
        private const float HEIGHT_FACTOR = 2.8f;

        /// <summary>
        /// Minimum weight that a player can be
        /// </summary>
        private const float MIN_WEIGHT = 160.0f;

        /// <summary>
        /// Maximum weigth a player can be
        /// </summary>
        private const float MAX_WEIGHT = 270.0f;

        /// <summary>
        /// Factor of teh weight difference to comapre for scaling
        /// </summary>
        private const float WEIGHT_FACTOR = 4.6f;

        /// <summary>
        /// Deadzone that needs to be surpassed to register a strategy change
        /// </summary>
        private const float STRATEGY_THUMBSTICK_DEADZONE = 0.8f;

        /// <summary>
        /// Player's radius.
        /// </summary>
        public const float PLAYER_RADIUS = 12f;

        /// <summary>
        /// Factor to multipy the player's running speed by to see if his jogging.
        /// </summary>
        private const float JOG_SPEED_FACTOR = 0.6f;

        /// <summary>
        /// Factor to multipy the player's running speed by to be in a cut.
        /// </summary>
        private const float CUT_SPEED_FACTOR = 0.6f;

        /// <summary>
        /// Threshold in radians that determines if a player is changing direction.
        /// </summary>
        private const float CHANGE_DIRECTION_THRESHOLD = (float)(Math.PI / 2);

        /// <summary>
        /// Maxiumum difference a quickshot is behind the goalie.
        /// </summary>
        public const float MAX_QUICK_PASS_CONE = (float)(Math.PI * 0.4);

        /// <summary>
        /// How fast does the pass aim leading advance
        /// </summary>
        public const float PASS_LEAD_FACTOR = 2.2f;

        /// <summary>
        /// Number of previous directions to keep track of.
        /// </summary>
        private const int NUM_PREV_DIRECTIONS = 100;

        /// <summary>
        /// Time between cuts in MS.
        /// </summary>
        private const float CUT_INTERVAL = 600f;

        /// <summary>
        /// Heigh of the ball to catch with the hands.
        /// </summary>
        private const float BALL_CATCH_HEIGHT = 18f;

        /// <summary>
        /// Radius around the player to catch the ball in.
        /// </summary>
        private const float BALL_CATCH_RADIUS = 14f;

        /// <summary>
        /// Amount in front of the player where the radius is.
        /// </summary>
        private const float BASE_BALL_CIRCLE_DISTANCE = 6f;

        /// <summary>
        /// How much in front of the player (along his velocity) the radius for catching is.
        /// </summary>
        private const float SECONDARY_CATCH_CIRCLE_DISTANCE_FACTOR = 0.11f;

        /// <summary>
        /// Original non-adjusted maximum catch speed (hit 100% of the time).
        /// </summary>
        private const float MAX_CATCH_SPEED = 180.0f;

        /// <summary>
        /// Original non-adjusted minimum catch speed.  Player has a chance to fumble under it.
        /// </summary>
        private const float MIN_CATCH_SPEED = 40.0f;

        /// <summary>
        /// Time after missing the ball before the player can catch it.
        /// </summary>
        private const long MISSED_BALL_TIME = 500;

        /// <summary>
        /// Default elevation for the player aiming a pass.
        /// </summary>
        public const float DEFAULT_PASSING_ELEVATION = 0.05f;

        /// <summary>
        /// Amount of elevation needed per unit of distance from the player to aim a pass.
        /// </summary>
        public const float PASSING_ELEVATION_PER_DISTANCE = 0.105f;

        /// <summary>
        /// Affects the elevation of the ball when the power fill is up.
        /// </summary>
        public const float PASSING_POWER_ELEVATION_FACTOR = 0.7f;

        /// <summary>
        /// The minimum elevation the ball can be during a pass, percent of speed.
        /// </summary>
        public const float PASSING_POWER_ELEVATION_MIN = 68.0f;

        /// <summary>
        /// Distance at which the pass speed deteriorates.
        /// </summary>
        public const float MAXIMUM_PASSING_SPEED_DISTANCE = 200.0f;

        /// <summary>
        /// At ranges past MAXIMUM_PASSING_SPEED_DISTANCE, the pass deteriorates to this factor of MAX_PASSING_SPEED.
        /// </summary>
        public const float MINIMUM_PASSING_SPEED_FACTOR = 0.4f;
        
        /// <summary>
        /// The ball's speed is faster in longer passes because it must travel higher to clear same-team players
        /// </summary>
        public const float LONG_PASSING_ELEVATION = 0.75f;

        /// <summary>
        /// Baseline throwing speed added for quick passing.
        /// </summary>
        public const float BASE_THROWING_SPEED = 12.0f;

        /// <summary>
        /// Baseline long passing speed.
        /// </summary>
        private const float BASE_LONG_PASSING_SPEED = 30.0f;

        /// <summary>
        /// Max increment in speed in long passing.
        /// </summary>
        private const float MAX_LONG_PASS_INCREMENT = 50.0f;

        /// <summary>
        /// Height of the net relative to the center of the goal.
        /// </summary>
        private const float SHOT_TARGET_POST_OFFSET = 6.0f;

        /// <summary>
        /// Base hit radius
        /// </summary>
        public const float HIT_RADIUS_BASE = 28f;

        /// <summary>
        /// Hit cone - scales with hit radius
        /// </summary>
        public const float HIT_CONE = (float)(Math.PI / 2);

        /// <summary>
        /// How fast does the falling after a hit proceed
        /// </summary>
        private const float GOT_HIT_FLY_SPEED = 0.25f;

        /// <summary>
        /// Max volume of the hit results
        /// </summary>
        private const float HIT_RESULT_MAX_VOLUME = 0.50f;

        /// <summary>
        /// Set the max speed at which a player can lose the ball
        /// </summary>
        private const float MAX_LOSE_BALL_SPEED = 40.0f;

        /// <summary>
        /// Max speed a player can lose the ball when stumbling
        /// </summary>
        private const float MAX_STUMBLE_LOSE_BALL_SPEED = 20.0f;

        /// <summary>
        /// Y offset for player info
        /// </summary>
        private const float PLAYER_INFO_Y_OFFSET = 38.0f;

        /// <summary>
        /// Y offset of the stamina bar.
        /// </summary>
        private const float STAMINA_BAR_Y_OFFSET = 68.0f;

        /// <summary>
        /// Default charge level.
        /// </summary>
        private const float BASE_CHARGE_LEVEL = 0.5f;

        /// <summary>
        /// Increment of the charge level when shooting.
        /// </summary>
        private const float SHOT_CHARGE_INCREMENT = 0.035f;

        /// <summary>
        /// Increment of the charge level when long passing.
        /// </summary>
        private const float LONG_PASS_CHARGE_INCREMENT = 0.025f;

        /// <summary>
        /// Charge level of the quick shot.
        /// </summary>
        public const float QUICK_SHOT_CHARGE = 0.68f;

        /// <summary>
        /// Acceptable angle (from straight on) to shoot the ball into the goal.
        /// </summary>
        public const float QUICK_SHOT_ANGLE_TOLERANCE = (float)(Math.PI / 4);

        /// <summary>
        /// How much random deviation from the target when quick shooting.
        /// </summary>
        private const float QUICK_SHOT_ACCURACY_VARIANCE = 1.5f;
        
        /// <summary>
        /// Extra multiplier on the random accuracy offset for missing wide, to make sure we don't go out of bounds
        /// </summary>
        private const float MISS_WIDE_INACURACY_DROPOFF_FACTOR = 0.6f;

        /// <summary>
        /// Range that the shots are accurate
        /// </summary>
        private const float SHOT_ACCURACY_VARIANCE_MIN_DISTANCE = 300.0f;

        /// <summary>
        /// Range that the amount of inaccuracy caps out at for shots
        /// </summary>
        private const float SHOT_ACCURACY_VARIANCE_MAX_DISTANCE = 600.0f;

        /// <summary>
        /// Factor to multiply shot accuracy over distance
        /// </summary>
        private const float SHOT_ACCURACY_VARIANCE_DISTANCE_FACTOR = 0.02f;

        /// <summary>
        /// Number of particles at a time when cutting.
        /// </summary>
        private const int NUM_DUST_PARTICLES_CUT = 180;

        /// <summary>
        /// Number of particles when a player falls.
        /// </summary>
        private const int NUM_DUST_PARTICLES_FALL = 600;

        /// <summary>
        /// Time a player is protected after being held.
        /// </summary>
        private const long HELD_TIME = 1000;

        /// <summary>
        /// Time after the last hit that a player can't hit.
        /// </summary>
        private const long GOT_HIT_CHECK_TIME = 1500;

        /// <summary>
        /// Player's gravity factor.
        /// </summary>
        private const float PLAYER_GRAVITY = 0.06f;

        /// <summary>
        /// threshold to determine a hit.
        /// </summary>
        private const float HIT_THRESHOLD = 3f;

        #endregion

        protected const float TARGET_TOLERANCE = 1.9f;
        protected const float SUB_TARGET_TOLERANCE = 8f;
        protected const float STRAIGHT_LINE_ANGLE_THRESHOLD = 15f * (float)(Math.PI / 180f);

        private const float TIP_LATERAL_BOUNCE_FORCE = 80.0f;
        private const float TIP_VERTICAL_BOUNCE_FORCE = 160.0f;

        /// <summary>
        /// Percentage in toward the center of the net that counts as the center
        /// </summary>
        private const float SHOT_CENTER_THRESHOLD = 0.3f;

        /// <summary>
        /// Number of previous positions to keep track of.
        /// </summary>
        private const int NUM_PREVIOUS_POSITIONS = 40;

        /// <summary>
        /// Opacity factor for the info sprites
        /// </summary>
        private const float INFO_DISPLAY_ALPHA = 0.8f;

        /// <summary>
        /// Factors for increasing stamina drain based on what the player is doing
        /// </summary>
        private const float STAMINA_FACTOR_RUN = 0.000025f;
        private const float STAMINA_FACTOR_THROW = 0.0006f;
        private const float STAMINA_FACTOR_CHECK = 0.0022f;
        private const float STAMINA_FACTOR_JUMP = 0.0017f;
        private const float STAMINA_FACTOR_GOT_HIT = 0.009f;

        /// <summary>
        /// Factor to recover stamina, used also for GameInstance when on the bench.
        /// </summary>
        public const float STAMINA_RECOVERY = -0.000016f;

        /// <summary>
        /// Stamina recovery is reset anyway at the base, so proportionally increase recovery rate for subs
        /// </summary>
        public const float BENCH_RECOVERY_FACTOR = 2.6f;

        private enum DirectionChange
        {
            LEFT, NONE, RIGHT
        }

        /// <summary>
        /// Instance of the FSM that controls the player's animation.
        /// </summary>
        protected StateController _controller;

        /// <summary>
        /// Info about the player (stats, etc.)
        /// </summary>
        protected PlayerInfo _info;

        /// <summary>
        /// Source of the player's input: AI or local.
        /// </summary>
        protected PlayerSource _source;

        /// <summary>
        /// Gamepad index in the case of a local player.
        /// </summary>
        protected PlayerIndex _index;

        /// <summary>
        /// Player's input.
        /// </summary>
        private InputState _input;

        /// <summary>
        /// Charge level.
        /// </summary>
        private ChargeState _chargeState;

        /// <summary>
        /// Charge level (0 to 1).
        /// </summary>
        private float _chargeLevel;

        /// <summary>
        /// Stored shot target.  Used instead of input in case of AI.
        /// </summary>
        private Vector2 _shotTarget;

        /// <summary>
        /// Player's team: 0 or 1.
        /// </summary>
        protected int _team;

        /// <summary>
        /// Position index: 0 goalie, 1 sweeper, 2 center, 3 left, 4 right wings.
        /// </summary>
        private int _fieldPosition;

        /// <summary>
        /// Stores the field position for when a substitution request has been processed
        /// </summary>
        private int _newFieldPosition;

        /// <summary>
        /// Current sub action state
        /// </summary>
        private SubAction _subAction;

        /// <summary>
        /// Player's direction (from gamepad or AI).
        /// </summary>
        protected float _direction;

        /// <summary>
        /// For cutting: the angle we're trying to pivot towards.
        /// </summary>
        protected float _destDirection;

        /// <summary>
        /// Direction (world space) that the player had when he started shooting.
        /// </summary>
        protected float _directionPriorToShooting;

        /// <summary>
        /// Buffer of previous directions.
        /// </summary>
        protected float[] _prevDirections;

        /// <summary>
        /// Current running speed.
        /// </summary>
        protected float _currSpeed;

        /// <summary>
        /// Last time the player made a lateral cut.
        /// </summary>
        protected long _lastCutTime;

        /// <summary>
        /// Last time the player got hit/fell down.
        /// </summary>
        protected long _lastGotHitTime;

        /// <summary>
        /// Current vertical speed for jumping/falling.
        /// </summary>
        protected float _verticalSpeed;

        /// <summary>
        /// Whether or not the player is in the air;
        /// </summary>
        protected bool _inAir;

        /// <summary>
        /// Buffter of all previous player positions (used for getting body part points in collisions).
        /// </summary>
        protected Vector3[] _previousPositions;

        /// <summary>
        /// Position when leaving/entering the game
        /// </summary>
        protected Vector3 _leaveGamePosition;

        /// <summary>
        /// Does the player need to run back to get the ball?
        /// </summary>
        protected bool _retrieveBall;

        /// <summary>
        /// Does the player need to get the ball when at target (for refs)?
        /// </summary>
        protected bool _getBallAtTarget;

        /// <summary>
        /// Time that the ball was missed by the player.
        /// </summary>
        protected long _missedBallTime;

        /// <summary>
        /// Target position for auto control of the player.
        /// </summary>
        protected Vector3 _targetPosition;

        /// <summary>
        /// Target direction for auto control of the player.
        /// </summary>
        protected float _targetDirection;

        /// <summary>
        /// Target controlled player state.
        /// </summary>
        protected PlayerState _targetState;

        /// <summary>
        /// True if the player is under automatic control (going to target position).
        /// </summary>
        protected bool _isTargetControlled;

        /// <summary>
        /// Flag used to enforce AI behavior to get to the endzone
        /// </summary>
        protected bool _isGoingToEndzone;

        /// <summary>
        /// Flagged to let AI know that its player was passed to.
        /// </summary>
        protected bool _passedTo;

        /// <summary>
        /// Target of the pass for AI
        /// </summary>
        protected Vector3 _passTarget;
        
        /// <summary>
        /// Player's AI control.
        /// </summary>
        protected PlayerAgent _agent;

        /// <summary>
        /// Player's color.
        /// </summary>
        protected Color _alphaWhite;
        
        /// <summary>
        /// Player's color.
        /// </summary>
        protected Color _alphaBlack;

        #region the holding

        /// <summary>
        /// Is the player being held up by another player?
        /// </summary>
        protected bool _held;

        /// <summary>
        /// Start time of the holding event.
        /// </summary>
        protected long _heldStartTime;

        #endregion

        #region the ball

        /// <summary>
        /// True is the player has the ball.
        /// </summary>
        protected bool _hasBall;

        /// <summary>
        /// True if the player won (or is about to win) the championship game.
        /// </summary>
        protected bool _hasTrophy;

        #endregion

        /// <summary>
        /// Reference to the Quickball game instance.
        /// </summary>
        private QuickballGame _ballGame;

        /// <summary>
        /// Reference to the ball (for ease of access).
        /// </summary>
        protected Ball _ball;

        /// <summary>
        /// Random number generator.
        /// </summary>
        private Random _random = new Random();

        /// <summary>
        /// Constructs a new player game object.
        /// </summary>
        /// <param name="game">The Quickball game instance.</param>
        /// <param name="drawDetails">Draw details for the player's animated model.</param>
        /// <param name="team">Player's team index: 0 or 1.</param>
        /// <param name="fieldPosition">Player's field position index.</param>
        /// <param name="info">Info about the player (name, points, attributes, etc.)</param>
        public Player(
            QuickballGame game,
            DrawDetails drawDetails,
            int team,
            int fieldPosition,
            PlayerInfo info) : base(game)
        {
            _ballGame = game;
            _ball = game.GameInstance.Ball;
            _team = team;
            _fieldPosition = fieldPosition;

            _scale.X = BASELINE_PLAYER_SCALE;
            _scale.Y = BASELINE_PLAYER_SCALE;
            _scale.Z = BASELINE_PLAYER_SCALE;

            Info = info;
            _info.Attributes.Player = this;

            _input = new InputState();

            _direction = 0f;

            _prevDirections = new float[NUM_PREV_DIRECTIONS];
            for (int i = 0; i < NUM_PREV_DIRECTIONS; i++)
            {
                _prevDirections[i] = 0;
            }

            _controller = new StateController(game, this, info.ModelDraw, drawDetails);

            // Markers are shared per team and field position, so a player who takes over that slot
            // reuses the existing marker instead of creating a second one.
            if (_ballGame.GameInstance.PlayerMarkers[_team, _fieldPosition] == null)
            {
                _ballGame.GameInstance.PlayerMarkers[_team, _fieldPosition] = new ObjectMarker(_game, MarkerType.ARROWS);
                _ballGame.GameInstance.PlayerMarkers[_team, _fieldPosition].Visible = false;
            }

            // Goes through the property so the marker's visibility follows the source: it is
            // hidden for AI players.
            Source = PlayerSource.AI;

            _lastCutTime = 0;
            _hasBall = false;
            _hasTrophy = false;
            _info.Stamina = 1;
            _chargeState = ChargeState.NONE;
            _chargeLevel = 0f;

            _verticalSpeed = 0;
            _inAir = false;
            _previousPositions = new Vector3[NUM_PREVIOUS_POSITIONS];

            _isGoingToEndzone = false;
            _isTargetControlled = false;
            _passedTo = false;

            _held = false;
            _heldStartTime = -1;

            _missedBallTime = -1;

            _alphaWhite = new Color(1f, 1f, 1f, INFO_DISPLAY_ALPHA);
            _alphaBlack = new Color(0f, 0f, 0f, INFO_DISPLAY_ALPHA);
        }

        #region GET/SET Functions

        /// <summary>
        /// Gets/sets the player's source (AI or local).
        /// </summary>
        public PlayerSource Source
        {
            get { return _source; }
            set
            {
                _source = value;
                // The arrow marker is shown only while a gamepad controls this player.
                _ballGame.GameInstance.PlayerMarkers[_team, _fieldPosition].Visible = (_source == PlayerSource.LOCAL);
            }
        }

        /// <summary>
        /// Gets/sets the player's GamePadIndex.
        /// </summary>
        public PlayerIndex Index
        {
            get { return _index; }
            set
            {
                _index = value;
                // Setting a gamepad index always makes the player locally controlled, which also
                // shows the marker.
                Source = PlayerSource.LOCAL;
                _ballGame.GameInstance.PlayerMarkers[_team, _fieldPosition].updateColor(ObjectMarker.getColorForIndex(_index));
            }
        }

        /// <summary>
        /// Gets/sets the player's input state, which aggregates his input from gamepads or AI.
        /// </summary>
        public InputState Input
        {
            get { return _input; }
            set { _input = value; }
        }

        /// <summary>
        /// Returns the charge state, which can be none, pass, or shot.
        /// </summary>
        public ChargeState Charge
        {
            get { return _chargeState; }
        }

        /// <summary>
        /// Gets/sets the player's info
        /// </summary>
        public PlayerInfo Info
        {
            get { return _info; }
            set
            {
                // Assigning Info recomputes the model scale, which is why the constructor assigns
                // through the property rather than the field.
                _info = value;

                // Height maps linearly onto the Y scale; 14 is the MAX_HEIGHT - MIN_HEIGHT span,
                // so 66 gives 9.2, 73 gives 9.2 + 0.5 * 2.8 = 10.6 and 80 gives 12.0. Heights
                // outside the range extrapolate.
                float h = (_info.Attributes.Height - MIN_HEIGHT) / 14.0f;
                h *= HEIGHT_FACTOR;
                _scale.Y = BASELINE_PLAYER_SCALE + h;

                // Weight scales X and Z together; 110 is the MAX_WEIGHT - MIN_WEIGHT span, so 215
                // gives 9.2 + 0.5 * 4.6 = 11.5 and 270 gives 13.8.
                float w = (_info.Attributes.Weight - MIN_WEIGHT) / 110.0f;
                w *= WEIGHT_FACTOR;
                _scale.X = BASELINE_PLAYER_SCALE + w;
                _scale.Z = BASELINE_PLAYER_SCALE + w;
            }
        }

        /// <summary>
        /// Gets the reference to the Quickball game instance.
        /// </summary>
        public QuickballGame QuickballGame
        {
            get { return _game; }
        }

        /// <summary>
        /// Gets the reference to the ball.
        /// </summary>
        public Ball Ball
        {
            get { return _ball; }
        }

        /// <summary>
        /// Gets the object marker (arrow that marks each player)
        /// </summary>
        public ObjectMarker Marker
        {
            get
            {
                return _ballGame.GameInstance.PlayerMarkers[_team, _fieldPosition];
            }
        }

        /// <summary>
        /// Gets/sets the player's current running speed.
        /// </summary>
        public float Speed
        {
            get { return _currSpeed; }
            set { _currSpeed = value; }
        }

        /// <summary>
        /// Gets/sets the player's stamina level.
        /// </summary>
        public float Stamina
        {
            get { return _info.Stamina; }
            set { _info.Stamina = value; }
        }

        /// <summary>
        /// Gets/sets the player's direction.
        /// </summary>
        public float Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        /// <summary>
        /// Gets/sets the player's AI agent.
        /// </summary>
        public PlayerAgent Agent
        {
            get { return _agent; }
            set { _agent = value; }
        }

        /// <summary>
        /// Returns the position
        /// </summary>
        public Vector3 LeaveGamePosition
        {
            get { return _leaveGamePosition; }
        }

        /// <summary>
        /// Gets/sets if the AI should run for the endzone.
        /// </summary>
        public bool RunEndzone
        {
            get { return _isGoingToEndzone; }
            set { _isGoingToEndzone = value; }
        }

        /// <summary>
        /// Gets/sets if the AI was just passed to.
        /// </summary>
        public bool PassedTo
        {
            get { return _passedTo; }
            set { _passedTo = value; }
        }

        /// <summary>
        /// Gets/sets the sub action
        /// </summary>
        public SubAction SubAction
        {
            get { return _subAction; }
            set { _subAction = value; }
        }

        /// <summary>
        /// Returns true if the player has the ball.
        /// </summary>
        public bool HasBall
        {
            get { return _hasBall; }
        }

        /// <summary>
        /// Returns true if the player has the championship trophy.
        /// </summary>
        public bool HasTrophy
        {
            get { return _hasTrophy; }
        }

        /// <summary>
        /// Returns true if the player is controlled externally (ref).
        /// </summary>
        public bool IsTargetControlled
        {
            get { return _isTargetControlled; }
        }

        /// <summary>
        /// Gets/sets if the player needs to retrieve the ball.
        /// </summary>
        public bool RetrieveBall
        {
            get { return _retrieveBall; }
            set { _retrieveBall = value; }
        }

        /// <summary>
        /// Gets the team number [0,1].
        /// </summary>
        public int Team
        {
            get { return _team; }
        }

        /// <summary>
        /// Gets field position {0, 5}.
        /// </summary>
        public int FieldPosition
        {
            get { return _fieldPosition; }
            set { _fieldPosition = value; }
        }

        /// <summary>
        /// Gets the target field position for the subtitution.
        /// </summary>
        public int NewFieldPosition
        {
            get { return _newFieldPosition; }
            set { _newFieldPosition = value; }
        }

        /// <summary>
        /// Returns the last time the player was hit/fell.
        /// </summary>
        public long GotHitTime
        {
            get { return _lastGotHitTime; }
            set { _lastGotHitTime = value; }
        }

        /// <summary>
        /// Gets the player's charge level (for passing, etc.).
        /// </summary>
        public float ChargeLevel
        {
            get { return _chargeLevel; }
        }

        /// <summary>
        /// Gets/sets the AI's pass target
        /// </summary>
        public Vector3 PassTarget
        {
            get { return _passTarget; }
            set { _passTarget = value; }
        }

        #endregion

        public override void ApplyEffects(BasicEffect effect)
        {
        }

        private bool canPlayerMove()
        {
            return _game.GameInstance.State != GameState.SURGE_LINEUP &&
                _game.GameInstance.State != GameState.INTERMISSION &&
                _game.GameInstance.State != GameState.INTRO &&
                _game.GameInstance.State != GameState.END_GAME &&
                (_game.GameInstance.State != GameState.SCORE || !_game.GameInstance.RestartReady);
        }

        public void leaveGame()
        {
            _leaveGamePosition = _pos;
            
            // The exit point is mirrored for team 0, so each team walks off toward its own bench
            // corner.
            Vector3 dest = new Vector3(430, 0, 110);
            if (_team == 0)
            {
                dest = -dest;
            }
            // setTarget ignores requests once the sub action is LEAVE_GAME, so the target must be
            // set before the state changes.
            setTarget(dest, getForwardDirection());
            _subAction = SubAction.LEAVE_GAME;

            if (_hasBall)
            {
                // A leaving player must not carry the ball off; it is released as a non-pass.
                dropBall(false);
            }
        }

        /// <summary>
        /// Updates the player gameobject.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        public override void Update(GameTime gameTime)
        {
            if (!_game.GameInstance.Paused)
            {
                _input.clear();

                // When the championship winner's players are not being walked to a spot, they jump
                // in celebration instead of reading pads or AI.
                if (_game.GameInstance.State == GameState.END_GAME && _game.GameInstance.isChampionshipGame() &&
                    _game.GameInstance.Teams[_team].Score > _game.GameInstance.Teams[1 - _team].Score)
                {
                    if (!this.isTargetControlled())
                    {
                        _input.Jump = true;
                    }
                }
                // parse local input
                else if (_source == PlayerSource.LOCAL)
                {
                    if (canPlayerMove())
                    {
                        updateLocalInput();
                    }
                }
                // or parse input from the AI
                else if (_source == PlayerSource.AI && _agent != null)
                {
                    if (_game.GameInstance.State == GameState.IN_GAME || (_game.GameInstance.State == GameState.STOPPAGE && _game.GameInstance.RestartBegun))
                    {
                        // AI input is used only when that side's AI is active; otherwise the
                        // cleared input leaves the player idle.
                        if ((_team == 1 && _game.GameInstance.isHomeAIActive()) || (_team == 0 && _game.GameInstance.isVisitingAIActive()))
                        {
                            _input = _agent.getInput();
                        }
                    }
                }

                if (_game.GameInstance.State != GameState.STATS)
                {
                    processInput(gameTime);
                }

                if (_controller.State == PlayerState.RUN)
                {
                    updateRunningAnimation();
                }

                // Catch checks run only while the ball is loose and play is live, or during a
                // stoppage once the in-bounds restart is ready.
                if (_ballGame.GameInstance.Ball.isFree())
                {
                    if (_ballGame.GameInstance.State == GameState.IN_GAME ||
                        _ballGame.GameInstance.State == GameState.SCORE ||
                        (_ballGame.GameInstance.State == GameState.STOPPAGE && _ballGame.GameInstance.InBoundsReady))
                    {
                        this.doBallCatch();
                    }
                }

                _controller.Update(gameTime);

                //when not playing the marker is visible so update the animation
                if (_ballGame.GameInstance.PlayerMarkers[_team, _fieldPosition].Visible)
                {
                    _ballGame.GameInstance.PlayerMarkers[_team, _fieldPosition].Position = new Vector3(_pos.X, MARKER_HEIGHT, _pos.Z);
                }

                if (_hasBall)
                {
                    _ball.Marker.Position = new Vector3(_pos.X, 0.6f, _pos.Z);
                }

                //update the vertical speed for jumping and falling
                updateVerticalPosition();

                //update player world position and keep track of our previous positions
                addPreviousPosition(_pos);
                
                if (_held)
                {
                    // Being held lasts HELD_TIME (1000 ms) from setHeld, and the speed cap in
                    // movePlayer applies only during that time.
                    if (TimeHelper.getElapsedAltMillis() > _heldStartTime + HELD_TIME)
                    {
                        _held = false;
                        _heldStartTime = -1;
                    }
                }

                base.Update(gameTime);
            }

            if (!_game.GameInstance.Paused)
            {
                // Stamina is charged every unpaused frame: 0.000025 while moving, or a recovery of
                // 0.000016 when standing still.
                if (_currSpeed > 0)
                {
                    updateStamina(STAMINA_FACTOR_RUN);
                }
                else
                {
                    updateStamina(STAMINA_RECOVERY);
                }
            }

            // A goalie outside the crease keeps the restart delay cleared, so AI does not take
            // over while he walks back.
            if (_fieldPosition == 0 && this.isInCrease() == false)
            {
                // RESTART: we're currently moving towards a spot, so don't let AI take control of the goalie
                QuickballGame.getInstance().GameInstance.clearDelayStartTime();
            }
        }

        /// <summary>
        /// Updates the vertical position of the player in the case of jumping or falling.
        /// </summary>
        private void updateVerticalPosition()
        {
            // Vertical speed is per frame. With gravity 0.06 and a jump speed of 3, the peak is 3
            // * 3 / (2 * 0.06) = 75 units above the ground.
            _pos.Y += _verticalSpeed;

            // Landing clamps to ground level and stops the fall; only a standing jump switches to
            // its landing animation.
            if (_pos.Y < 0)
            {
                _verticalSpeed = 0;
                _pos.Y = 0;
                _inAir = false;
                if (_controller.State == PlayerState.STANDING_JUMP)
                {
                    setCurrentState(PlayerState.STANDING_JUMP_LAND);
                }
            }

            // Gravity applies only while airborne, so a grounded player keeps zero vertical speed.
            if (_inAir)
            {
                _verticalSpeed -= PLAYER_GRAVITY;
            }
        }

        /// <summary>
        /// Updates the animation of the player based on his current speed (idle or running).
        /// </summary>
        private void updateRunningAnimation()
        {
            if (_currSpeed > 0)
            {
                _controller.setCurrentState(PlayerState.RUN);
            }
            else if (this.isGoalie() && this.isInCrease())
            {
                _controller.setCurrentState(PlayerState.GOALIE_READY);
            }
            else
            {
                _controller.setCurrentState(PlayerState.IDLE);
            }
        }

        /// <summary>
        /// Draws the player gameobject (actually draws the model via the state controller).
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        public override void Draw(GameTime gameTime)
        {
            if (_controller.Model != null)
            {
                DrawDetails drawDetails = _controller.DrawDetails;

                Matrix view = _ballGame.Camera.View;
                drawDetails.viewInv = Matrix.Invert(view);
                drawDetails.viewProj = _ballGame.Camera.ViewProjection;
                drawDetails.world = Matrix.Identity;

                // The transformation is rebuilt before being handed to the model, so scale and
                // orientation changes from this frame show up.
                this.updateTransformation();
                _controller.Model.Transform = _transformation;
                _controller.Model.Orientation = _ori;

                _controller.Model.SceneDraw(drawDetails);
                _controller.Model.SceneDrawTransparent(drawDetails);
            }

            base.Draw(gameTime);
        }

        public PlayerState getCurrentState()
        {
            return _controller.State;
        }

        public void drawPlayerInfo()
        {
            if (_hasBall || _game.GameInstance.ControlManager.isPlayerControlled(this))
            {
                BoundingSphere sphere = new BoundingSphere();
                // The merged mesh bounds give an on-screen anchor for the labels; they start from
                // an empty sphere at the origin.
                foreach (ModelMesh mesh in _controller.Model.Model.Meshes)
                {
                    sphere = BoundingSphere.CreateMerged(sphere, mesh.BoundingSphere);
                }

                Vector3 playerCenter = _game.GraphicsDevice.Viewport.Project(
                    sphere.Center, _game.Camera.Projection, _game.Camera.View, _transformation);

                string numberPositionString = "#" + _info.Number + " (" + getPositionString() + ")";

                float stringOffset = _game.Font.MeasureString(numberPositionString).X * 0.5f * _game.ScreenScale;
                float offsetY = PLAYER_INFO_Y_OFFSET * _game.ScreenScale;

                // Projected pixels are divided by ScreenScale so text is laid out in
                // default-screen coordinates, the space the sprite batch uses.
                Vector2 namePosition = new Vector2(playerCenter.X - stringOffset,
                    playerCenter.Y + offsetY) / _game.ScreenScale;

                _game.beginSpriteBatch();
                _game.SpriteBatch.DrawString(
                    _game.Font,
                    numberPositionString,
                    namePosition + QuickballGame.TEXT_SHADOW_OFFSET,
                    _alphaBlack);
                _game.SpriteBatch.DrawString(
                    _game.Font,
                    numberPositionString,
                    namePosition,
                    _alphaWhite);

                if (_game.GameInstance.Options.Substitutions)
                {
                    this.drawStaminBar(playerCenter);
                }

                if (_controller.State == PlayerState.LONG_PASS || _controller.State == PlayerState.LONG_PASS_FINAL)
                {
                    this.drawPassPowerBar(playerCenter);
                }

                // draw an arrow if its a user playing
                if (_game.GameInstance.ControlManager.isPlayerControlled(this))
                {
                    // draw arrows to point at the player when offscreen
                    if (namePosition.Y < QuickballGame.TV_SCREEN_BUFFER.Y)
                    {
                        // The arrow is clamped within the safe area and left at least one arrow
                        // width from the right edge.
                        float arrowX = MathHelper.Clamp(namePosition.X, QuickballGame.TV_SCREEN_BUFFER.X, QuickballGame.DEFAULT_SCREEN_SIZE.X - QuickballGame.TV_SCREEN_BUFFER.X - _game.GameInstance.Sprites.SingleArrowUp.Width);

                        _game.SpriteBatch.Draw(_game.GameInstance.Sprites.SingleArrowUp,
                            new Vector2(arrowX, QuickballGame.TV_SCREEN_BUFFER.Y),
                            new Color(ObjectMarker.getColorForIndex(_index)));
                    }
                    else if (namePosition.Y > QuickballGame.DEFAULT_SCREEN_SIZE.Y - QuickballGame.TV_SCREEN_BUFFER.Y)
                    {
                        float arrowX = MathHelper.Clamp(namePosition.X, QuickballGame.TV_SCREEN_BUFFER.X, QuickballGame.DEFAULT_SCREEN_SIZE.X - QuickballGame.TV_SCREEN_BUFFER.X - _game.GameInstance.Sprites.SingleArrowUp.Width);
                        float arrowY = QuickballGame.DEFAULT_SCREEN_SIZE.Y - QuickballGame.TV_SCREEN_BUFFER.Y - _game.GameInstance.Sprites.SingleArrowDown.Height;

                        _game.SpriteBatch.Draw(_game.GameInstance.Sprites.SingleArrowDown,
                            new Vector2(arrowX, arrowY),
                            new Color(ObjectMarker.getColorForIndex(_index)));

                        if (_game.GameInstance.TutorialState != TutorialState.NONE)
                        {

                            string text = "Player is off screen!";
                            SpriteFont font = _game.MenuFontSmall;
                            Vector2 textSize = font.MeasureString(text);
                            Vector2 textPos = new Vector2(arrowX - textSize.X / 2 + _game.GameInstance.Sprites.SingleArrowDown.Width / 2, arrowY - textSize.Y - 6);

                            _game.SpriteBatch.DrawString(font, text, textPos, Color.Black);
                            _game.SpriteBatch.DrawString(font, text, textPos + QuickballGame.TEXT_SHADOW_OFFSET, Color.White);
                        }
                    }
                    else if (namePosition.X < QuickballGame.TV_SCREEN_BUFFER.X)
                    {
                        _game.SpriteBatch.Draw(_game.GameInstance.Sprites.SingleArrowLeft,
                            new Vector2(QuickballGame.TV_SCREEN_BUFFER.X, namePosition.Y),
                            new Color(ObjectMarker.getColorForIndex(_index)));
                    }
                    else if (namePosition.X > QuickballGame.DEFAULT_SCREEN_SIZE.X - QuickballGame.TV_SCREEN_BUFFER.X)
                    {
                        _game.SpriteBatch.Draw(_game.GameInstance.Sprites.SingleArrowRight,
                            new Vector2(QuickballGame.DEFAULT_SCREEN_SIZE.X - QuickballGame.TV_SCREEN_BUFFER.X - _game.GameInstance.Sprites.SingleArrowRight.Width, namePosition.Y),
                            new Color(ObjectMarker.getColorForIndex(_index)));
                    }
                }
                _game.endSpriteBatch();
            }
        }

        /// <summary>
        /// Draws the player's stamina bar.
        /// </summary>
        /// <param name="center">Player's center (projected into screen space).</param>
        private void drawStaminBar(Vector3 center)
        {
            float backgroundOffsetX = _game.GameInstance.Sprites.StaminaBackground.Width * 0.5f * _game.ScreenScale;
            float backgroundOffsetY = STAMINA_BAR_Y_OFFSET * _game.ScreenScale;
            int indent = _game.GameInstance.Sprites.StaminaBackground.Width / 2 - _game.GameInstance.Sprites.StaminaBar.Width / 2;
            Vector2 staminaBarPos = new Vector2(center.X - backgroundOffsetX, center.Y + backgroundOffsetY) / _game.ScreenScale;

            _game.SpriteBatch.Draw(_game.GameInstance.Sprites.StaminaBackground, staminaBarPos, _alphaWhite);

            staminaBarPos.X += indent;
            staminaBarPos.Y += indent;

            Rectangle barRect = new Rectangle(
                (int)staminaBarPos.X,
                (int)staminaBarPos.Y,
                (int)(_game.GameInstance.Sprites.StaminaBar.Width * _info.Stamina),
                _game.GameInstance.Sprites.StaminaBar.Height);

            _game.SpriteBatch.Draw(_game.GameInstance.Sprites.StaminaBar, barRect,
                    new Rectangle(0, 0, barRect.Width, _game.GameInstance.Sprites.StaminaBar.Height), _alphaWhite);
        }

        /// <summary>
        /// Draws the player's pass power bar.
        /// </summary>
        /// <param name="center">Player's center (projected into screen space).</param>
        private void drawPassPowerBar(Vector3 center)
        {
            float backgroundOffsetX = _game.GameInstance.Sprites.StaminaBackground.Width * 0.5f * _game.ScreenScale;
            float backgroundOffsetY = STAMINA_BAR_Y_OFFSET * _game.ScreenScale;
            int indent = _game.GameInstance.Sprites.StaminaBackground.Width / 2 - _game.GameInstance.Sprites.PassPowerBar.Width / 2;
            Vector2 staminaBarPos = new Vector2(center.X - backgroundOffsetX, center.Y + backgroundOffsetY) / _game.ScreenScale;

            if (_game.GameInstance.Options.Substitutions)
            {
                staminaBarPos.Y += MAX_STUMBLE_LOSE_BALL_SPEED;
            }

            _game.SpriteBatch.Draw(_game.GameInstance.Sprites.StaminaBackground, staminaBarPos, _alphaWhite);

            staminaBarPos.X += indent;
            staminaBarPos.Y += indent;

            Rectangle barRect = new Rectangle(
                (int)staminaBarPos.X,
                (int)staminaBarPos.Y,
                (int)(_game.GameInstance.Sprites.PassPowerBar.Width * _chargeLevel),
                _game.GameInstance.Sprites.PassPowerBar.Height);

            _game.SpriteBatch.Draw(_game.GameInstance.Sprites.PassPowerBar, barRect,
                    new Rectangle(0, 0, barRect.Width, _game.GameInstance.Sprites.PassPowerBar.Height), _alphaWhite);
        }

        /// <summary>
        /// Updates the player's input state when control by a gamepad.
        /// </summary>
        private void updateLocalInput()
        {
            _input.Direction = _game.InputProcessor.getLeftStick(_index);
            _input.LongPass = _game.InputProcessor.isButtonDown(_index, Buttons.B);
            // The B button does two things: holding it charges a long pass, and the press frame
            // also requests a quick shot or hold.
            _input.HoldQuickShoot = _game.InputProcessor.isNewButtonDown(_index, Buttons.B);
            _input.Shoot = _game.InputProcessor.isButtonDown(_index, Buttons.X);
            _input.Check = _game.InputProcessor.isNewButtonDown(_index, Buttons.X) ||
                    _game.InputProcessor.isNewButtonDown(_index, Buttons.RightTrigger);
            _input.Jump = _game.InputProcessor.isNewButtonDown(_index, Buttons.Y);
            // Pass/switch is ignored on the frame a restart happens.
            _input.PassSwitch = _game.InputProcessor.isNewButtonDown(_index, Buttons.A) && !_game.GameInstance.RestartNow;

            float rightStickY = _game.InputProcessor.getRightStickY(_index);

            // Up and down on the stick mean attack or defend relative to the screen, so the
            // mapping flips for the north-side team.
            if (rightStickY > STRATEGY_THUMBSTICK_DEADZONE)
            {
                if (_game.GameInstance.isNorthSide(_team))
                {
                    _input.Strategy = Strategy.DEFEND;
                }
                else
                {
                    _input.Strategy = Strategy.ATTACK;
                }
            }
            else if (rightStickY < -STRATEGY_THUMBSTICK_DEADZONE)
            {
                if (_game.GameInstance.isNorthSide(_team))
                {
                    _input.Strategy = Strategy.ATTACK;
                }
                else
                {
                    _input.Strategy = Strategy.DEFEND;
                }
            }
            else if (Math.Abs(_game.InputProcessor.getRightStickX(_index)) > STRATEGY_THUMBSTICK_DEADZONE)
            {
                _input.Strategy = Strategy.NORMAL;
            }
            else
            {
                _input.Strategy = Strategy.NONE;
            }

            _input.EndzoneLW = _game.InputProcessor.isNewButtonDown(_index, Buttons.LeftShoulder);
            _input.EndzoneRW = _game.InputProcessor.isNewButtonDown(_index, Buttons.RightShoulder);
        }

        private float getTargetTolerance()
        {
            if (_subAction == SubAction.LEAVE_GAME)
            {
                // A player leaving the game only needs to get within 8 units of the exit, instead
                // of the 1.9 used for exact placement.
                return SUB_TARGET_TOLERANCE;
            }
            else
            {
                return TARGET_TOLERANCE;
            }
        }

        /// <summary>
        /// Update the player's input when under target control (for ref purposes)
        /// </summary>
        protected void doTargetControl()
        {
            Vector3 toTarget = _targetPosition - _pos;
            float dist = toTarget.Length();

            // On arrival the player snaps exactly onto the target, faces the requested direction
            // and stops.
            if (dist < getTargetTolerance())
            {
                _isTargetControlled = false;
                updateDirection(_targetDirection);
                _pos = _targetPosition;

                if (_controller.isReady())
                {
                    setCurrentState(_targetState);
                }

                _currSpeed = 0.0f;

                if (_getBallAtTarget)
                {
                    // The in-bounds clock starts only once, when the first player arrives to take
                    // the ball.
                    if (!_game.GameInstance.InBoundsReady)
                    {
                        _game.GameInstance.InBoundsReady = true;
                        _game.GameInstance.setInBoundsStartTime();
                    }

                    getBall();
                }

                if (_subAction == SubAction.ENTER_GAME)
                {
                    _subAction = SubAction.NO_ACTION;
                }

                // During the welcome message, each arrival advances the chase camera.
                if (_game.GameInstance.State == GameState.INTRO)
                {
                    _game.GameInstance.incrementChaseCam();
                }
                else if (_game.GameInstance.State == GameState.END_GAME &&
                    _game.GameInstance.isChampionshipGame() &&
                    _fieldPosition == 0 && !_hasTrophy)
                {
                    // The championship goalie is sent once more to centre field with the trophy;
                    // _hasTrophy stops this from repeating.
                    _hasTrophy = true;
                    setTarget(new Vector3(0, 0, 0), -MathHelper.PiOver2);
                }
            }
            else
            {
                Vector3 collisionPoint = Vector3.Zero;

                // When something blocks the straight path, the heading rotates 10 degrees at a
                // time away from the side the obstacle lies on.
                if (_agent.isObstructedPublic(_pos, toTarget, ref collisionPoint))
                {
                    Vector3 toCollision = collisionPoint - _pos;
                    float toLinear = MathHelper.WrapAngle(
                        (float)Math.Atan2(toCollision.Z, toCollision.X) -
                        (float)Math.Atan2(toTarget.Z, toTarget.X));
                    Matrix rots;

                    if (toLinear > 0)
                    {
                        rots = Matrix.CreateRotationY(MathHelper.ToRadians(10f));
                    }
                    else
                    {
                        rots = Matrix.CreateRotationY(-MathHelper.ToRadians(10f));
                    }

                    Vector3 destToTarget = Vector3.Transform(toTarget, rots);
                    int count = 0;

                    // The loop stops after at most 10 extra turns (110 degrees in all, counting
                    // the first turn), even if the path stays blocked.
                    while (this._agent.checkRayCircleCollision(_pos, destToTarget, collisionPoint, 31.2f))
                    {
                        destToTarget = Vector3.Transform(destToTarget, rots);
                        if (count++ >= 9)
                        {
                            break;
                        }
                    }

                    toTarget = destToTarget;
                }

                toTarget.Normalize();
                // Field Z is negated into stick Y, matching how movePlayer maps input back to the
                // field.
                _input.Direction = new Vector2(toTarget.X, -toTarget.Z);
            }
        }

        /// <summary>
        /// Determines the input for the player's new state FSM, gets new input states from
        /// the user and updates the player accordingly.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        public virtual void processInput(
            GameTime gameTime)
        {
            if (_isTargetControlled)
            {
                // A jump is not interrupted by target control; steering resumes after landing.
                if (_controller.isJumping())
                {
                    return;
                }

                doTargetControl();
            }

            if (_controller.State == PlayerState.IDLE || _controller.State == PlayerState.RUN ||
                _controller.State == PlayerState.QUICK_SHOT || _controller.State == PlayerState.GOALIE_READY)
            {
                if (_input.Direction.Length() > PLAYER_MOVEMENT_DEADZONE)
                {
                    // A ball carrier during a stoppage can only turn in place, not move.
                    if (_game.GameInstance.State == GameState.STOPPAGE &&
                        _hasBall)
                    {
                        doStoppageMovement(_input.Direction);
                    }
                    else
                    {
                        movePlayer(_input.Direction, gameTime);
                    }
                }
                else
                {
                    slowPlayerDown();
                }

                // handle receiver switch
                if (_input.PassSwitch)
                {
                    if (_hasBall)
                    {
                        quickPass();
                    }
                    else
                    {
                        switchPlayers();
                    }
                }
                // handle check
                else if (_input.Check)
                {
                    if (!_hasBall)
                    {
                        check();
                    }
                }
                // quick shot
                else if (_input.HoldQuickShoot)
                {
                    //  Hack : Check if in position to score
                    if (_hasBall)
                    {
                        if (this.isPlayerInZone(1 - _team, this))
                        {
                            quickShot();
                        }
                    }
                    else
                    {
                        hold();
                    }

                }
                else if (_input.Jump)
                {
                    jump();
                }
            }
            else if (_controller.isCoasting())
            {
                // Coasting keeps the player moving along his current heading; a running hold moves
                // at 60% of the input length.
                Vector2 smallDir = new Vector2((float)Math.Cos(_direction),
                            (float)Math.Sin(_direction));
                
                if (_controller.State == PlayerState.RUNNING_HOLD)
                {
                    smallDir *= JOG_SPEED_FACTOR;
                }

                movePlayer(smallDir, gameTime);
            }
            else if (_controller.isActing() ||
                (_controller.isFalling() && _controller.getCurrentAnimTime() > 0.35f))
            {
                slowPlayerDown();
            }
            else if (_controller.isFalling())
            {
                movePlayerInAir();
            }

            // Long-pass charging is allowed only in live play outside the opponent's zone, where
            // the same button quick-shoots instead.
            if (_input.LongPass && _game.GameInstance.State == GameState.IN_GAME && !this.isPlayerInZone(1 - _team, this))
            {
                if (_controller.isReady() || _chargeState == ChargeState.PASS)
                {
                    if (_hasBall)
                    {
                        if (_chargeState == ChargeState.NONE)
                        {
                            setCurrentState(PlayerState.LONG_PASS);
                        }

                        _chargeState = ChargeState.PASS;
                        // The charge rises 0.025 per frame held, so it goes from 0 to full in 40
                        // frames.
                        _chargeLevel = MathHelper.Clamp(_chargeLevel + LONG_PASS_CHARGE_INCREMENT, 0, 1);
                    }
                    else
                    {
                        _chargeState = ChargeState.NONE;
                        _chargeLevel = 0;

                        setCurrentState(PlayerState.IDLE);
                    }
                }
            }

            if (_input.Shoot)
            {
                if (_controller.isReady() ||
                    _chargeState == ChargeState.SHOT)
                {
                    if (_game.GameInstance.State == GameState.IN_GAME && _hasBall)
                    {
                        // On the first frame this increment is overwritten by BASE_CHARGE_LEVEL;
                        // later frames add 0.035 each, so the charge goes from 0.5 to 1 in about
                        // 15 frames.
                        _chargeLevel = MathHelper.Clamp(_chargeLevel + SHOT_CHARGE_INCREMENT, 0, 1);

                        if (_chargeState == ChargeState.NONE)
                        {
                            // The player first turns toward the goal target; his previous heading
                            // is kept so he keeps drifting along it during the windup.
                            Vector3 to = getShootingVelocity(false, 1f);

                            _directionPriorToShooting = _direction;
                            updateDirection((float)Math.Atan2(-to.Z, to.X));

                            _chargeLevel = BASE_CHARGE_LEVEL;

                            setCurrentState(PlayerState.SHOOT);
                        }
                        _chargeState = ChargeState.SHOT;
                    }
                }
            }

            // handle lost charge
            if (_chargeLevel > 0 && !_hasBall)
            {
                _chargeState = ChargeState.NONE;
                _chargeLevel = 0;

                setCurrentState(PlayerState.IDLE);
            }

            // handle shots and passes
            if (_chargeState == ChargeState.PASS && !_input.LongPass)
            {
                if (_hasBall && !_controller.isFalling())
                {
                    longPass();
                    _chargeState = ChargeState.NONE;
                }
            }
            else if (_chargeState == ChargeState.SHOT && !_input.Shoot)
            {
                if (_hasBall && !_controller.isFalling())
                {
                    shoot();
                    // The stick direction at release becomes the aim for the next shot's velocity.
                    _shotTarget = _input.Direction;
                    _chargeState = ChargeState.NONE;
                }
            }

            // reset charge
            if (!_hasBall)
            {
                clearCharge();
            }

            processStrategyInput();
        }

        /// <summary>
        /// Processes strategy input from the player, which is changing the strategy or toggling an endzone run.
        /// </summary>
        protected void processStrategyInput()
        {
            Strategy currStrat = _game.GameInstance.Teams[_team].Strategy;

            // Only the team's base user can change strategy or endzone runs, and only a change of
            // strategy triggers the beep.
            if (_input.Strategy != Strategy.NONE &&
                _input.Strategy != currStrat &&
                _game.GameInstance.isPlayerBaseUser(this))
            {
                _game.GameInstance.Teams[_team].Strategy = _input.Strategy;
                showStrategyMessage();
            }

            if (_input.EndzoneLW && _game.GameInstance.isPlayerBaseUser(this))
            {
                // Toggles the left wing's endzone run, or the center's when the left wing himself
                // presses it.
                int targetPos = 3;
                
                if (_fieldPosition == 3)
                {
                    targetPos = 2;
                }

                bool current = _game.GameInstance.getPlayer(_team, targetPos).RunEndzone;

                _game.GameInstance.getPlayer(_team, targetPos).RunEndzone = !current;
            }

            if (_input.EndzoneRW && _game.GameInstance.isPlayerBaseUser(this))
            {
                // Same for the right wing (4), falling back to the center (2).
                int targetPos = 4;
                
                if (_fieldPosition == 4)
                {
                    targetPos = 2;
                }

                bool current = _game.GameInstance.getPlayer(_team, targetPos).RunEndzone;

                _game.GameInstance.getPlayer(_team, targetPos).RunEndzone = !current;
            }
        }

        /// <summary>
        /// Returns a string corresponding to a given team strategy
        /// </summary>
        /// <param name="strategy"></param>
        /// <returns></returns>
        public static string getStrategyString(Strategy strategy)
        {
            switch (strategy)
            {
                case Strategy.NORMAL:
                    return "Normal";
                case Strategy.ATTACK:
                    return "Attack";
                case Strategy.DEFEND:
                    return "Defend";

                default:
                    return "None";
            }
        }

        /// <summary>
        /// Returns a tint color for the chosen strategy
        /// </summary>
        /// <param name="strategy"></param>
        /// <returns></returns>
        protected Color getStrategyColor(Strategy strategy)
        {
            switch (strategy)
            {
                case Strategy.NORMAL:
                    return new Color(192, 212, 255);
                case Strategy.ATTACK:
                    return new Color(255, 204, 172);
                case Strategy.DEFEND:
                    return new Color(255, 255, 128);

                default:
                    return Color.White;
            }
        }

        /// <summary>
        /// Determines if the player has been moving in one direction for the frames specified.
        /// </summary>
        /// <param name="numPrevFrames">Number of frames to check.</param>
        /// <returns>True if no significant lateral cuts are detected.</returns>
        public bool isPlayerRunningStraight(int numPrevFrames)
        {
            float minVal = _direction;
            float maxVal = _direction;
            // Angles are unwrapped around the current heading so that 6.2 and 0.1 radians count as
            // close; the spread must stay under 15 degrees.
            bool isNearZero = _direction > MathHelper.Pi;

            for (int i = 0; i < numPrevFrames; i++)
            {
                float adjusted = _prevDirections[i];
                if (isNearZero && adjusted < MathHelper.Pi)
                {
                    adjusted += 2 * MathHelper.Pi;
                }
                else if (!isNearZero && adjusted > MathHelper.Pi)
                {
                    adjusted -= 2 * MathHelper.Pi;
                }

                if (adjusted < minVal)
                {
                    minVal = adjusted;
                }
                else if (adjusted > maxVal)
                {
                    maxVal = adjusted;
                }
            }

            return (maxVal - minVal) < STRAIGHT_LINE_ANGLE_THRESHOLD;
        }

        protected void showStrategyMessage()
        {
            _game.playAmbientSound("LOW_BEEP_3");
        }

        public virtual bool isGoalie()
        {
            return false;
        }

        public bool isTargetControlled()
        {
            return _isTargetControlled;
        }

        public void clearTarget()
        {
            _isTargetControlled = false;
        }

        public bool isInCrease()
        {
            Vector3 creasePos = new Vector3(0, 0, -374);
            if (_game.GameInstance.isNorthSide(_team))
            {
                creasePos = -creasePos;
            }

            if (this.isGoalie())
            {
                creasePos.Z = -creasePos.Z;
            }

            // In the crease means within 56 units of the crease centre (Z = ±374) and not past Z =
            // ±400; the goalie's crease is mirrored to the other end.
            return Vector3.Distance(_pos, creasePos) < 56 && Math.Abs(_pos.Z) < 400;
        }

        /// <summary>
        /// Slows the player down if he no longer receiving input.
        /// </summary>
        private void slowPlayerDown()
        {
            if (_currSpeed > 0)
            {
                // Decelerates 0.14 per frame down to zero, so a speed of 1.4 stops in 10 frames.
                _currSpeed -= 0.14f;
                if (_currSpeed < 0)
                {
                    _currSpeed = 0;
                }
            }

            // A backward fall slides opposite the heading; a shot windup slides along the heading
            // held before shooting.
            if (_controller.State == PlayerState.FALL_BACKWARD)
            {
                _pos.X -= _currSpeed * (float)(Math.Cos(_direction));
                _pos.Z -= _currSpeed * -(float)(Math.Sin(_direction));
            }
            else if (_controller.State == PlayerState.SHOOT)
            {
                _pos.X += _currSpeed * (float)(Math.Cos(_directionPriorToShooting));
                _pos.Z += _currSpeed * -(float)(Math.Sin(_directionPriorToShooting));
            }
            else
            {
                _pos.X += _currSpeed * (float)(Math.Cos(_direction));
                _pos.Z += _currSpeed * -(float)(Math.Sin(_direction));
            }

            // Each movement path ends by pushing players apart with enforcePlayerRadius.
            _game.GameInstance.enforcePlayerRadius(this);
        }

        /// <summary>
        /// Moves the player in the air (with limited speed)
        /// </summary>
        private void movePlayerInAir()
        {
            Vector2 dir = getVectorFromDirection(_direction);
            if (_controller.State == PlayerState.FALL_BACKWARD)
            {
                _pos.X -= _currSpeed * dir.X;
                _pos.Z -= _currSpeed * dir.Y;
            }
            else
            {
                _pos.X += _currSpeed * dir.X;
                _pos.Z += _currSpeed * dir.Y;
            }

            _game.GameInstance.enforcePlayerRadius(this);
        }

        /// <summary>
        /// If the ball carrier is on stoppage, face the direction he's moving
        /// </summary>
        /// <param name="dir"></param>
        private void doStoppageMovement(Vector2 dir)
        {
            float destDirection = (float)Math.Atan2(dir.Y, dir.X);

            updateDirection(destDirection);
        }

        /// <summary>
        /// Moves the player at a certain vector, with a certain speed.
        /// </summary>
        /// <param name="dir">New direction.</param>
        /// <param name="gameTime">Game time.</param>
        private void movePlayer(Vector2 dir,
            GameTime gameTime)
        {
            if (_game.GameInstance.State == GameState.INTRO)
            {
                // During the welcome message players are capped at jogging speed; while held they
                // are capped at 0.75 of top speed.
                _currSpeed = Math.Min(_currSpeed, _info.Attributes.Speed * JOG_SPEED_FACTOR);
            }
            else if (_held)
            {
                _currSpeed = Math.Min(_currSpeed, _info.Attributes.Speed * LONG_PASSING_ELEVATION);
            }

            _pos.X += _currSpeed * dir.X;
            // Stick Y is negated into field Z, the same as in getVectorFromDirection.
            _pos.Z += _currSpeed * -dir.Y;

            _game.GameInstance.enforcePlayerRadius(this);

            float destDir = (float)Math.Atan2(dir.Y, dir.X);

            {
                DirectionChange directionChange = checkPreviousDirections(destDir);

                // A cut needs both a heading change of more than 90 degrees and enough speed and
                // time since the last cut; otherwise the player just turns.
                if (directionChange == DirectionChange.LEFT &&
                    this.isCutNecessary(_currSpeed, gameTime))
                {
                    _controller.setCurrentState(PlayerState.CUT_LEFT);
                    _destDirection = destDir;
                    _lastCutTime = TimeHelper.getElapsedAltMillis();
                }
                else if (directionChange == DirectionChange.RIGHT &&
                    this.isCutNecessary(_currSpeed, gameTime))
                {
                    _controller.setCurrentState(PlayerState.CUT_RIGHT);
                    _destDirection = destDir;
                    _lastCutTime = TimeHelper.getElapsedAltMillis();
                }
                else
                {
                    if (_controller.isReady())
                    {
                        _controller.setCurrentState(PlayerState.RUN);
                    }
                    updateDirection(destDir);
                }
            }

            // Acceleration scales with stick deflection times Quickness and is capped at the Speed
            // attribute.
            _currSpeed += dir.Length() * _info.Attributes.Quickness;

            if (_currSpeed > _info.Attributes.Speed)
            {
                _currSpeed = _info.Attributes.Speed;
            }

            this.enforceSidelineRestrictions();
        }

        public void updateStamina(float increment)
        {
            // Stamina changes only with substitutions on, and never for the goalie slot. Positive
            // values drain and negative values recover.
            if (_game.GameInstance.Options.Substitutions && _fieldPosition != 0)
            {
                _info.updateStamina(increment);
            }
        }

        /// <summary>
        /// Sets the autonomous target control of the player.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="direction"></param>
        /// <param name="state"></param>
        /// <param name="getBall"></param>
        public void setTarget(Vector3 position, float direction, PlayerState state, bool getBall)
        {
            // disable target control if the player has been oob called
            if (_subAction != SubAction.LEAVE_GAME)
            {
                _targetDirection = direction;
                // Targets are flattened to ground level so the arrival distance ignores height.
                _targetPosition = GameInstance.getYZeroedVector(position);
                _targetState = state;
                _isTargetControlled = true;
                _controller.setCurrentState(PlayerState.RUN);
                _getBallAtTarget = getBall;
            }
        }

        public void setTarget(Vector3 position, float direction, PlayerState state)
        {
            this.setTarget(position, direction, state, false);
        }

        public void setTarget(Vector3 position, float direction)
        {
            this.setTarget(position, direction, PlayerState.IDLE);
        }

        /// <summary>
        /// Rejigger the player to run in the direction they should have ben when the last
        /// target finished.
        /// </summary>
        public void setDestinationDirection()
        {
            updateDirection(_destDirection);
        }

        /// <summary>
        /// Determines if the ball's release point is in a given team's offensive zone.
        /// </summary>
        /// <param name="team">Team index: 0 or 1.</param>
        /// <returns>True if the ball's release is in the specificed team's zone, false otherwise.</returns>
        public bool isThrowInZone(int team)
        {
            float zMid = 100f;

            if (_game.GameInstance.isNorthSide(team))
            {
                zMid = -zMid;
            }

            // A release counts as in the zone when it is past Z = ±100 on the given team's
            // attacking side.
            return ((_ball.ReleasePoint.Z < zMid && zMid < 0) ||
                (_ball.ReleasePoint.Z > zMid && zMid > 0));
        }

        /// <summary>
        /// Determines if the ball is in a given team's offensive zone.
        /// </summary>
        /// <param name="team">Team index: 0 or 1.</param>
        /// <returns>True if the ball's release is in the specificed team's zone, false otherwise.</returns>
        public bool isBallInZone(int team)
        {
            return _game.GameInstance.isBallInZone(team);
        }

        public bool isPlayerInZone(int team, Player target)
        {
            float zMid = 100f;

            if (_game.GameInstance.isNorthSide(team))
            {
                zMid = -zMid;
            }

            return ((target.Position.Z < zMid && zMid < 0) || (target.Position.Z > zMid && zMid > 0));
        }

        /// <summary>
        /// Updates the player's direction directly (doesn't animate).
        /// Also updates the pieces of the object's transformation that are affected by direction/rotation.
        /// </summary>
        /// <param name="direction">New direction.</param> 
        public void updateDirection(
            float direction)
        {
            _direction = direction;
            // The model's forward axis is 90 degrees off the heading, hence the PiOver2 offset.
            _ori = Matrix.CreateRotationY(direction + MathHelper.PiOver2);
        }

        public string getPositionString()
        {
            switch (_fieldPosition)
            {
                case 0:
                    return "G";
                case 1:
                    return "SW";
                case 2:
                    return "C";
                case 3:
                    return "LW";
                case 4:
                    return "RW";
                default:
                    // An unknown position gives an empty string here, while the static overload
                    // returns "Sub".
                    return string.Empty;
            }
        }

        public static string getPositionString(int position)
        {
            switch (position)
            {
                case 0:
                    return "G";
                case 1:
                    return "SW";
                case 2:
                    return "C";
                case 3:
                    return "LW";
                case 4:
                    return "RW";
                default:
                    return "Sub";
            }
        }

        public static string getFullPositionString(int position)
        {
            switch (position)
            {
                case 0:
                    return "Goalie";
                case 1:
                    return "Sweeper";
                case 2:
                    return "Center";
                case 3:
                    return "Left Wing";
                case 4:
                    return "Right Wing";
                default:
                    return "Substitue";
            }
        }

        /// <summary>
        /// Determines if any of the previous N directions are different than the given direction by a
        /// significant amount (used for cutting).
        /// </summary>
        /// <param name="direction">Direction to compare to.</param>
        /// <returns>True if a significant difference is detected.</returns>
        private DirectionChange checkPreviousDirections(float direction)
        {
            DirectionChange ret = DirectionChange.NONE;

            for (int i = 0; i < NUM_PREV_DIRECTIONS; i++)
            {
                // The direction is compared with every buffered heading; the first difference
                // above 90 degrees decides the side, negative meaning LEFT.
                float dif = MathHelper.WrapAngle(_prevDirections[i] - direction);
                if (Math.Abs(dif) > CHANGE_DIRECTION_THRESHOLD)
                {
                    if (dif < 0)
                    {
                        ret = DirectionChange.LEFT;
                    }
                    else
                    {
                        ret = DirectionChange.RIGHT;
                    }
                    break;
                }
            }

            for (int i = NUM_PREV_DIRECTIONS - 2; i >= 0; i--)
            {
                if (ret == DirectionChange.NONE)
                {
                    _prevDirections[i + 1] = _prevDirections[i];
                }
                else
                {
                    _prevDirections[i + 1] = direction;
                }
            }

            // Slot 0 always holds the newest heading.
            _prevDirections[0] = direction;

            return ret;
        }

        /// <summary>
        /// Determines the player's direction is forward, accounting the players team.
        /// </summary>
        /// <returns>Forward direction based on the team.</returns>
        public float getForwardDirection()
        {
            if (_game.GameInstance.isNorthSide(_team))
            {
                return -(float)(Math.PI / 2.0);
            }
            else
            {
                return (float)(Math.PI / 2.0);
            }
        }

        /// <summary>
        /// Determines the player's direction is backward, accounting the players team.
        /// </summary>
        /// <returns>Backward direction based on the team.</returns>
        protected float getBackwardDirection()
        {
            if (!_game.GameInstance.isNorthSide(_team))
            {
                return -(float)(Math.PI / 2.0);
            }
            else
            {
                return (float)(Math.PI / 2.0);
            }

        }

        /// <summary>
        /// Determines if the ball is moving towards the player (at an angle away from his current position).
        /// </summary>
        /// <returns>True if the ball is coming at him.</returns>
        private bool isBallMovingTowardPlayer()
        {
            Vector3 contactToPlayer = _pos - _game.GameInstance.Ball.Position;
            contactToPlayer.Y = 0;
            contactToPlayer.Normalize();
            float toBallAngle = (float)Math.Atan2(contactToPlayer.Z, contactToPlayer.X);
            float ballAngle = (float)Math.Atan2(_ball.Sphere.LinearVelocity.Z, _ball.Sphere.LinearVelocity.X);

            // The ball counts as coming at the player when its velocity is within 90 degrees of
            // the ball-to-player line.
            return Math.Abs(MathHelper.WrapAngle(toBallAngle - ballAngle)) < MathHelper.PiOver2;
        }

        /// <summary>
        /// Gets the player's speed and direction in a single vector.
        /// </summary>
        /// <returns>Player's velocity.</returns>
        public Vector3 getVelocityVector()
        {
            return new Vector3(
                (float)Math.Cos(_direction),
                0,
                (float)Math.Sin(_direction));
        }

        /// <summary>
        /// Determines whether or not a player is able to handle the ball (or just tip it away).
        /// </summary>
        /// <returns>True if the player catches the ball.</returns>
        protected CatchResult getCatchResult()
        {
            float speed = _ball.Sphere.LinearVelocity.Length();
            // Slow balls, and any ball during the tutorial, are always caught.
            if (speed < MIN_CATCH_SPEED || _game.GameInstance.TutorialState != TutorialState.NONE)
            {
                return CatchResult.CAUGHT;
            }

            // The difficulty grows with the square of speed between 40 and 180. At 110 it is (70 /
            // 140)^2 = 0.25, so Hands + [-0.2, 0.3) must beat 0.325. At 180 or faster it reaches 1
            // or more.
            float minHands = (float)Math.Pow((speed - MIN_CATCH_SPEED) / (MAX_CATCH_SPEED - MIN_CATCH_SPEED), 2);
            float hands = _info.Attributes.Hands;
            float randomFloat = (float)_random.NextDouble() * 0.5f - 0.2f;

            if (hands + randomFloat > minHands * 1.3f)
            {
                return CatchResult.CAUGHT;
            }

            // A failed catch is a clean miss with probability 0.2 plus a third of the difficulty
            // (0.28 at 110); otherwise the ball is tipped.
            if (_random.NextDouble() < (0.2f + minHands / 3f))
            {
                return CatchResult.MISSED;
            }

            return CatchResult.TIPPED;
        }

        /// <summary>
        /// Determines if the player has caught the ball, handling the animation if so.
        /// </summary>
        protected CatchResult checkBall(float anticipationDistance)
        {
            // No catch of one's own throw within 500 ms, or within 1000 ms of a teammate's
            // unpassed touch that has not hit the ground.
            if ((this == _ball.LastTouch && _ball.getFlightTime() < MISSED_BALL_TIME) ||
                (!_ball.WasPassed && !_ball.HitGround && _ball.LastTouch != null &&
                    _ball.LastTouch.Team == _team && _ball.getFlightTime() < HELD_TIME))
            {
                return CatchResult.NOT_CLOSE;
            }

            CatchResult result = CatchResult.NOT_CLOSE;

            // The main catch circle sits 6 units ahead of the player along his heading, at ground
            // level.
            Vector3 ballCirclePos = new Vector3(
                _pos.X + (float)(Math.Cos(_direction) * BASE_BALL_CIRCLE_DISTANCE),
                0,
                _pos.Z + (float)(Math.Sin(_direction) * BASE_BALL_CIRCLE_DISTANCE));

            float height = _game.GameInstance.Ball.Position.Y;

            float velMag = _game.GameInstance.Ball.Sphere.LinearVelocity.Length();

            Vector3 ballCircleAdvancedPos = _game.GameInstance.Ball.Position - _pos;
            ballCircleAdvancedPos.Y = 0;
            ballCircleAdvancedPos.Normalize();
            // The second circle is pushed toward the ball by 0.11 times the ball speed, letting
            // players reach fast incoming balls sooner.
            ballCircleAdvancedPos *= anticipationDistance * velMag;
            ballCircleAdvancedPos += _pos;

            bool isBallMoving = this.isBallMovingTowardPlayer();

            float dist = Vector3.Distance(ballCirclePos,
                new Vector3(_game.GameInstance.Ball.Position.X, 0, _game.GameInstance.Ball.Position.Z));
            float altDist = Vector3.Distance(ballCircleAdvancedPos,
                new Vector3(_game.GameInstance.Ball.Position.X, 0, _game.GameInstance.Ball.Position.Z));

            if (_ball.LastTouch != null && _ball.LastTouch.Team != _team
                && _fieldPosition != 0)
            {
                // For non-goalies, the extended circle is turned off when an opponent touched the
                // ball last.
                altDist = 1000;
            }

            if (dist < BALL_CATCH_RADIUS ||
                (altDist < BALL_CATCH_RADIUS && isBallMoving == true))
            {
                // both circles connect on ball in the y direction
                if (_pos.Y < _game.GameInstance.Ball.Position.Y &&
                    height < _pos.Y + _info.Attributes.Height * 1.0f &&
                    height >= (_pos.Y))
                {
                    result = getCatchResult();
                }
            }

            return result;
        }

        protected bool hasMissedBall()
        {
            return TimeHelper.getElapsedAltMillis() < (_missedBallTime + MISSED_BALL_TIME);
        }

        protected bool isRestarting()
        {
            return _game.GameInstance.RestartBegun && _game.GameInstance.State == GameState.STOPPAGE;
        }

        /// <summary>
        /// Checks to see if the player can catch the ball.
        /// </summary>
        private void doBallCatch()
        {
            if ((_controller.isReady() && (_game.GameInstance.State == GameState.IN_GAME || this.isRestarting())) ||
                (_game.GameInstance.State == GameState.SCORE && _fieldPosition == 0))
            {
                if (!this.hasMissedBall())
                {
                    CatchResult result = this.checkBall(SECONDARY_CATCH_CIRCLE_DISTANCE_FACTOR);
                    if (result == CatchResult.CAUGHT)
                    {
                        float height = _game.GameInstance.Ball.Position.Y;
                        // Balls below 40% of the player's height are picked up; higher ones use a
                        // catch animation.
                        if (height - _pos.Y < _info.Attributes.Height / 2.5f)
                        {
                            _controller.setCurrentState(PlayerState.PICKUP);
                        }
                        else
                        {
                            if (_controller.State == PlayerState.IDLE)
                            {
                                _controller.setCurrentState(PlayerState.IDLE_CATCH);
                            }
                            else
                            {
                                AnimationInstance anim = _controller.getRunAnimation();
                                // The catch side follows the run cycle: from 25% to 75% of the
                                // stride catches left, otherwise right.
                                if (anim.Time >= anim.Duration * GOT_HIT_FLY_SPEED &&
                                    anim.Time < anim.Duration * LONG_PASSING_ELEVATION)
                                {
                                    _controller.setCurrentState(PlayerState.RUN_CATCH_LEFT);
                                }
                                else
                                {
                                    _controller.setCurrentState(PlayerState.RUN_CATCH_RIGHT);
                                }
                            }
                        }
                    }
                    else if (result == CatchResult.TIPPED)
                    {
                        _game.playAmbientSound("BALL_HIT_1");
                        this.tipBall();
                    }
                    else if (result == CatchResult.MISSED)
                    {
                        // A miss blocks further catch attempts for 500 ms.
                        _missedBallTime = TimeHelper.getElapsedAltMillis();
                    }
                }
            }
            else if (_controller.isJumping() && !this.hasMissedBall())
            {
                if (_game.GameInstance.State == GameState.IN_GAME && this.checkBall(0) == CatchResult.CAUGHT)
                {
                    this.getBall();
                }
            }
        }

        /// <summary>
        /// Sets the player's PlayerInfo object.
        /// </summary>
        public void setPlayerInfo(PlayerInfo info)
        {
            // Unlike the Info setter, this leaves the model scale and the attribute back-reference
            // untouched.
            _info = info;
        }

        /// <summary>
        /// Determines if the player's speed is considered 'running' (vs jogging).
        /// </summary>
        /// <param name="speed">Player's speed.</param>
        /// <returns>True if the player's running.</returns>
        public bool isRunningSpeed(float speed)
        {
            return speed > _info.Attributes.Speed * JOG_SPEED_FACTOR;
        }

        /// <summary>
        /// Determines if the player should cut (based on tendancies, speed, etc.).
        /// </summary>
        /// <param name="speed">Player's speed.</param>
        /// <param name="gameTime">Game time.</param>
        /// <returns>True if the player should make a lateral cut.</returns>
        public bool isCutNecessary(float speed, GameTime gameTime)
        {
            // A cut needs more than 60% of top speed and at least 600 ms since the last cut.
            return (speed > _info.Attributes.Speed * CUT_SPEED_FACTOR && TimeHelper.getElapsedAltMillis() - _lastCutTime > CUT_INTERVAL);
        }

        /// <summary>
        /// Determines if the player is in his endzone.
        /// </summary>
        public bool isInEndzone()
        {
            float zMax, zMin;

            if (_game.GameInstance.isNorthSide(_team))
            {
                zMax = 500f;
                zMin = 400f;
            }
            else
            {
                zMax = -400f;
                zMin = -500f;
            }

            // The endzone is the band 400 to 500 deep on the team's attacking end, within 90 units
            // of the centre line; the "near" check widens it to 320.
            return _pos.Z < zMax && _pos.Z > zMin &&
                _pos.X > -90f &&
                _pos.X < 90f;
        }

        /// <summary>
        /// Determines if the player is near his endzone.
        /// </summary>
        public bool isNearEndzone()
        {
            float zMax, zMin;

            if (_game.GameInstance.isNorthSide(_team))
            {
                zMax = 500f;
                zMin = 320f;
            }
            else
            {
                zMax = -320f;
                zMin = -500f;
            }

            return _pos.Z < zMax && _pos.Z > zMin &&
                _pos.X > -90f &&
                _pos.X < 90f;
        }

        /// <summary>
        /// Restrict players' movement to field bounds
        /// </summary>
        private void enforceSidelineRestrictions()
        {
            // During a restart, players on the team not taking the in-bounds stay within the inner
            // ±190 x ±380 area; otherwise the limit is ±530 x ±630, except during lineups.
            if (_game.GameInstance.State == GameState.STOPPAGE && _game.GameInstance.OobTeam != _team &&
                !_isTargetControlled && _game.GameInstance.RestartBegun)
            {
                if (_pos.X < -190f)
                {
                    _pos.X = -190f;
                }
                if (_pos.X > 190f)
                {
                    _pos.X = 190f;
                }
                if (_pos.Z < -380f)
                {
                    _pos.Z = -380f;
                }
                if (_pos.Z > 380f)
                {
                    _pos.Z = 380f;
                }
            }
            else if (_game.GameInstance.State != GameState.INTRO && _game.GameInstance.State != GameState.SURGE_LINEUP)
            {
                if (_pos.X < -530f)
                {
                    _pos.X = -530f;
                }
                if (_pos.X > 530f)
                {
                    _pos.X = 530f;
                }
                if (_pos.Z < -630f)
                {
                    _pos.Z = -630f;
                }
                if (_pos.Z > 630f)
                {
                    _pos.Z = 630f;
                }
            }
        }

        public void checkTouchdown()
        {
            // anyone except the guy that made the pass can get the TD
            if (_game.GameInstance.isTDPassInAir(_team) && this.isInEndzone() &&
                _ball.LastTouch != this)
            {
                _game.GameInstance.doTouchdownScored(this);
            }
        }

        /// <summary>
        /// Converts a direction to a vector along the X/Z plane.
        /// </summary>
        /// <param name="direction">Direction to convert.</param>
        /// <returns>2D vector (looks at -PI to Pi to decide, rather than 0-2*PI).</returns>
        public Vector2 getVectorFromDirection(float direction)
        {
            return new Vector2((float)Math.Cos(direction), -(float)Math.Sin(direction));
        }

        /// <summary>
        /// Forces a state on the player.
        /// </summary>
        /// <param name="state">New state.</param>
        public void setCurrentState(PlayerState state)
        {
            _controller.setCurrentState(state);
        }

        public void getBallAlways()
        {
            // Possession time restarts only when the ball changes teams.
            if (_ball.LastTouch == null || _ball.LastTouch.Team != _team)
            {
                _game.GameInstance.PossessionStartTime = TimeHelper.getElapsedAltMillis();
            }

            // Unlike getBall, this takes the ball even from a current carrier, who drops it first.
            Player carrier = _game.GameInstance.getBallCarrier();
            if (carrier != null)
            {
                carrier.dropBall(false);
            }

            _ball.addPrevCarrier(this);
            _ball.LastContact = this;
            _ball.grabBall();
            _hasBall = true;
            _lastCutTime = TimeHelper.getElapsedAltMillis();

            if (_source == PlayerSource.AI)
            {
                // let the AI know that he's the new ball carrier
                _game.GameInstance.setClosestLocalTeammate(_team, _pos, this);
            }

            _game.playAmbientSound("CATCH_2", 0.8f);

            _game.GameInstance.clearEndzoneFlags();
        }

        /// <summary>
        /// Can you get the ball?
        /// </summary>
        public void getBall()
        {
            if (_ball.isFree())
            {
                // The touchdown check runs before possession is taken, while the ball is still in
                // the air.
                checkTouchdown();

                if (_ball.LastTouch == null || _ball.LastTouch.Team != _team)
                {
                    _game.GameInstance.PossessionStartTime = TimeHelper.getElapsedAltMillis();
                }

                _ball.addPrevCarrier(this);
                _ball.LastContact = this;
                _ball.grabBall();
                _hasBall = true;
                _lastCutTime = TimeHelper.getElapsedAltMillis();

                if (_source == PlayerSource.AI)
                {
                    // let the AI know that he's the new ball carrier
                    _game.GameInstance.setClosestLocalTeammate(_team, _pos, this);
                }

                _game.playAmbientSound("CATCH_2", 0.8f);

                _game.GameInstance.clearEndzoneFlags();

                // A goalie holding the ball starts the restart delay; anyone else clears it.
                if (_fieldPosition == 0)
                {
                    // RESTART: knowing that the goalie has the ball, let AI have control of him.
                    QuickballGame.getInstance().GameInstance.setDelayStartTime();
                }
                else
                {
                    QuickballGame.getInstance().GameInstance.clearDelayStartTime();
                }
            }
        }

        /// <summary>
        /// Starts a quick shot if the player is facing the goal closely enough.
        /// </summary>
        public void quickShot()
        {
            if (_game.GameInstance.State == GameState.IN_GAME)
            {
                // The quick shot aims at the goal in whichever half the player stands and needs
                // him facing within 45 degrees of it.
                Vector3 target = _pos.Z > 0
                    ? GameInstance.GOALLINE_CENTER
                    : -GameInstance.GOALLINE_CENTER;
                Vector3 dif = target - _pos;
                float toTarget = MathHelper.WrapAngle((float)Math.Atan2(-dif.Z, dif.X) - _direction);

                if (Math.Abs(toTarget) < QUICK_SHOT_ANGLE_TOLERANCE)
                {
                    _controller.setCurrentState(PlayerState.QUICK_SHOT, 0);
                }
            }
        }

        /// <summary>
        /// Does the player want to throw/handoff the ball immediately?
        /// </summary>
        public void quickPass()
        {
            // With a teammate close enough and play live, the quick pass becomes a handoff instead
            // of a throw.
            Player teammate = _game.GameInstance.isTeammateClose(this);
            if (teammate != null && _game.GameInstance.State == GameState.IN_GAME)
            {
                if (_controller.State == PlayerState.IDLE)
                {
                    _controller.setCurrentState(PlayerState.IDLE_HANDOFF);
                }
                else
                {
                    _controller.setCurrentState(PlayerState.RUN_HANDOFF);
                }
            }
            else
            {
                _controller.setCurrentState(PlayerState.QUICK_THROW, 0);
            }
        }

        /// <summary>
        /// Does the processor control want to let the player switch between players?
        /// </summary>
        public void switchPlayers()
        {
            _game.GameInstance.setControlToClosestLocalTeammate(_team, _game.GameInstance.Ball.Position, _index);
        }

        /// <summary>
        /// Does the player want to long pass?
        /// </summary>
        public void longPass()
        {
            if (_hasBall && _game.GameInstance.State == GameState.IN_GAME)
            {
                _controller.setCurrentState(PlayerState.LONG_PASS_FINAL, 0);
            }
        }

        /// <summary>
        /// Does the player want to shoot?
        /// </summary>
        public void shoot()
        {
            if (_hasBall && _game.GameInstance.State == GameState.IN_GAME)
            {
                _controller.setCurrentState(PlayerState.SHOOT_FINAL, 0);
            }
        }

        /// <summary>
        /// Does the player want to hold up another player?
        /// </summary>
        public void hold()
        {
            if (this.isRunningSpeed(_currSpeed))
            {
                _controller.setCurrentState(PlayerState.RUNNING_HOLD);
            }
            else
            {
                _controller.setCurrentState(PlayerState.IDLE_HOLD);
            }
        }

        /// <summary>
        /// Does the player want to hit the ball carrier?
        /// </summary>
        public void check()
        {
            if (TimeHelper.getElapsedAltMillis() - _lastGotHitTime > GOT_HIT_CHECK_TIME)
            {
                Player target = _game.GameInstance.getTargetForHit(this);

                if (target != null && _game.GameInstance.isLeftShoulderHit(this, target))
                {
                    _controller.setCurrentState(PlayerState.HIT_LEFT);
                }
                else
                {
                    _controller.setCurrentState(PlayerState.HIT_RIGHT);
                }

                updateStamina(STAMINA_FACTOR_CHECK);
            }
        }

        /// <summary>
        /// Does the player want to jump?
        /// </summary>
        public void jump()
        {
            _controller.setCurrentState(PlayerState.STANDING_JUMP);
        }

        /// <summary>
        /// Processes a long pass based on current player charge and direction.
        /// </summary>
        /// <param name="direction">Direction of the pass.</param>
        /// <returns>Passing velocity.</returns>
        public Vector3 getLongPassingVelocity(Vector2 direction)
        {
            Vector3 velocity = new Vector3(
                direction.X,
                LONG_PASSING_ELEVATION,
                direction.Y);
            velocity.Normalize();
            // Speed is 30 plus 50 times the charge, so 30 at no charge and 80 at full. The fixed
            // 0.75 Y component gives a climb of about 37 degrees for a unit direction.
            velocity *= BASE_LONG_PASSING_SPEED + _chargeLevel * MAX_LONG_PASS_INCREMENT;

            return velocity;
        }

        /// <summary>
        /// Processes a shot based on current player charge, direction, and selected target.
        /// The idea is to keep the shot accuracy the same no matter which end the ball is at.
        /// </summary>
        /// <param name="bUseBallPos">Whether to compute velocity relative to ball pos (true) or player pos (false)</param>
        /// <param name="accuracyFactor">Factor for adjusting pass difficulty for in air catches</param>
        /// <returns>Shooting velocity.</returns>
        private Vector3 getShootingVelocity(bool bUseBallPos, float accuracyFactor)
        {
            return getShootingVelocity(bUseBallPos, accuracyFactor, false);
        }
        
        private Vector3 getShootingVelocity(bool bUseBallPos, float accuracyFactor, bool bQuickShot)
        {
		    //Coordinates of selected target
            Vector2 targetCoord = new Vector2(MathHelper.Clamp(_shotTarget.X * (float)Math.Sqrt(2), -1, 1) *
                20f, (MathHelper.Clamp(_shotTarget.Y * (float)Math.Sqrt(2), -1, 1) + 1) * 21f);
            //check if the shot was plotted to one of the goal corners or
            //the horizontal sides
            if ((float)Math.Abs(_shotTarget.X) < SHOT_CENTER_THRESHOLD &&
                !bQuickShot)
            {
                if (_shotTarget.X > 0)
                {
                    _shotTarget.X = SHOT_CENTER_THRESHOLD;
                }
                else if (_shotTarget.X < 0)
                {
                    _shotTarget.X = -SHOT_CENTER_THRESHOLD;
                }
                else
                {
                    _shotTarget.X = (_random.Next(2) == 0
                            ? SHOT_CENTER_THRESHOLD
                            : -SHOT_CENTER_THRESHOLD);
                }
            }

            Vector3 adjusted = new Vector3(targetCoord.X, targetCoord.Y, 400f);
            if (!_game.GameInstance.isNorthSide(_team))
            {
                adjusted.Z = -400f;
            }
            // add some randomized accuracy based on player attributes
            Vector3 randomOffset = new Vector3((float)_random.NextDouble() * _info.Attributes.ShotAcc,
                (float)_random.NextDouble() * _info.Attributes.ShotAcc * accuracyFactor, 0.0f);

            // dampen out the offset if its the same side for corners
            if ((adjusted.X > 0 && randomOffset.X > 0) || (adjusted.X < 0 && randomOffset.X < 0))
            {
                 randomOffset.X *= MISS_WIDE_INACURACY_DROPOFF_FACTOR;
            }

            // Error grows past 300 units from the goal and stops growing at 600. At 450 it is
            // multiplied by 1 + 150 * 0.02 = 4; at 600 or more, by 7.
            float dist = Math.Min(Vector3.Distance(_pos, adjusted), SHOT_ACCURACY_VARIANCE_MAX_DISTANCE) -
                SHOT_ACCURACY_VARIANCE_MIN_DISTANCE;
            if (dist > 0)
            {
                float offsetFactor = 1.0f + dist * SHOT_ACCURACY_VARIANCE_DISTANCE_FACTOR;
                randomOffset *= offsetFactor;
            }
            // SW/tutorial: dampen player inaccuracy and move any targets on the center line either direction
            if (_game.GameInstance.TutorialState == TutorialState.NONE)
            {
                adjusted += randomOffset;
            }
            else if (adjusted.X == 0)
            {
                adjusted.X += MAX_STUMBLE_LOSE_BALL_SPEED;
            }

            Vector3 rot;
            if (bUseBallPos)
            {
                rot = adjusted - _game.GameInstance.Ball.Position;
            }
            else
            {
                rot = adjusted - _pos;
            }

            rot.Normalize();
            // Speed is 12 times ShotPower times the charge. A quick shot uses a fixed charge of
            // 0.68.
            rot *= BASE_THROWING_SPEED * _info.Attributes.ShotPower * _chargeLevel;

            return rot;
        }

        /// <summary>
        /// Performs a pass from teh player with the current velocity.
        /// </summary>
        public void doQuickPass()
        {
            Vector2 dirVector = this.getVectorFromDirection(_direction);
            Vector3 velocity = _game.GameInstance.getPassingVelocity(this, dirVector);

            if (_game.GameInstance.State == GameState.STOPPAGE)
            {
                _game.GameInstance.InBoundsPassMade = true;
            }

            throwBall(velocity, true);
        }

        /// <summary>
        /// Does the player want to quickshot
        /// </summary>
        public void doQuickShot()
        {
            Vector3 target = _pos.Z > 0
                ? GameInstance.GOALLINE_CENTER
                : -GameInstance.GOALLINE_CENTER;
            Vector3 dif = target - _pos;

            float opposite = target.Z - _pos.Z;
            // Guards the division below when the player is level with the goal line.
            if (dif.Z == 0) dif.Z = 0.0001f;
            float adjacent = dif.X / dif.Z;
            // Since opposite equals dif.Z, this works out to dif.X, so the aim X becomes the
            // goal's X.
            float target_x = opposite * adjacent;

            _shotTarget.X = _pos.X + target_x;
            // The aim height is random in [-1, 0.9).
            _shotTarget.Y = TARGET_TOLERANCE * (float)_random.NextDouble() - 1;
            _chargeLevel = QUICK_SHOT_CHARGE;

            Vector3 vel = this.getShootingVelocity(true, QUICK_SHOT_ACCURACY_VARIANCE, true);

            throwBall(vel, false);

            clearCharge();
        }

        /// <summary>
        /// Handles a handoff between the player and a closer teammate.
        /// </summary>
        public void doHandoff()
        {
            Player teammate = _game.GameInstance.isTeammateClose(this);
            if (teammate != null)
            {
                // The carrier's flag is cleared before the teammate takes the ball, because
                // getBall only takes a free ball.
                _hasBall = false;
                _ball.handoffBall();
                teammate.getBall();
                QuickballGame.getInstance().GameInstance.clearDelayStartTime();
            }
            else
            {
                 this.doQuickPass();
            }
        }

        /// <summary>
        /// Handles an intended handoff between the player and a teammate.
        /// </summary>
        public void doForcedHandoff(Player player)
        {
            _hasBall = false;
            _ball.handoffBall();
            player.getBall();
            QuickballGame.getInstance().GameInstance.clearDelayStartTime();
        }

        /// <summary>
        /// Performs a long pass from teh player with the current velocity.
        /// </summary>
        public void doLongPass()
        {
            Vector2 dirVector = this.getVectorFromDirection(_direction);
            Vector3 velocity = this.getLongPassingVelocity(dirVector);

            throwBall(velocity, false);
            clearCharge();
        }

        /// <summary>
        /// Performs a shot from the player with the current velocity.
        /// </summary>
        public void doShot()
        {
            Vector3 velocity = this.getShootingVelocity(true, 1.0f);

            throwBall(velocity, false);
            clearCharge();
        }

        /// <summary>
        /// Throws the ball with the given velocity.
        /// </summary>
        /// <param name="velocity"></param>
        private void throwBall(Vector3 velocity, bool pass)
        {
            // The ball is released first so it is free before its velocity is set.
            this.dropBall(pass);

            // Teleporting in place resets the physics body before the new velocity is applied.
            _ball.Sphere.TeleportTo(_ball.Position);
            _ball.Sphere.LinearVelocity = velocity;
            _ball.setReleasePoint();
            this.updateStamina(STAMINA_FACTOR_THROW);
        }

        /// <summary>
        /// Performs a drop pass from teh player with the current velocity.
        /// </summary>
        public void dropBall(bool pass)
        {
            if (_hasBall)
            {
                _ball.releaseBall(pass);
                _hasBall = false;
                QuickballGame.getInstance().GameInstance.clearDelayStartTime();
            }
        }

        /// <summary>
        /// Returns a random offset to be applied to a player's direction to lose the ball.
        /// </summary>
        /// <param name="range">For example, if range = Math.PI, them the offset could be from -Math.Pi to Math.Pi</param>
        /// <returns>Offset float</returns>
        private float getRandomRadianRange(float range)
        {
            return (float)(_random.NextDouble() * 2 * range) - range;
        }

        /// <summary>
        /// The player was hit, so do funky physics stuff to make a player lose the ball.
        /// </summary>
        public void loseBall(bool gotHit)
        {
            if (_hasBall)
            {
                // The sum of two uniform offsets of ±90 degrees spreads the ball up to ±180
                // degrees, most often straight ahead.
                float randomLooseDir = this.getRandomRadianRange((float)Math.PI / 2.0f) + this.getRandomRadianRange((float)Math.PI / 2.0f);

                float direction = _direction;
                if (_controller.State == PlayerState.FALL_BACKWARD)
                {
                    // A backward faller loses the ball behind him.
                    direction = MathHelper.WrapAngle(_direction + MathHelper.Pi);
                }
                float throwAngle = MathHelper.WrapAngle(direction + randomLooseDir);
                Vector2 throwDir = this.getVectorFromDirection(throwAngle);
                float velRandom = (float)_random.NextDouble() * MAX_LOSE_BALL_SPEED;
                if (!gotHit)
                {
                    // Being stripped by a hold gives half the speed of being hit (0 to 20 instead
                    // of 0 to 40).
                    velRandom *= 0.5f;
                }

                this.throwBall(new Vector3(throwDir.X, 0, throwDir.Y) * velRandom, false);
            }
        }

        /// <summary>
        /// The player lost the ball on his own.  Sound effect and anim are triggered by StateController.
        /// </summary>
        public void maybeLoseBall()
        {
            const float BASE_BALL_LOSE_CHANCE = 0.6f;
            // The chance is 0.6 times (1 - HandsFactor). The tutorial uses 1.01 so the fumble
            // always happens.
            float loseBallChance = (1 - this._info.Attributes.HandsFactor) * BASE_BALL_LOSE_CHANCE;

            if (_game.GameInstance.TutorialState != TutorialState.NONE)
            {
                loseBallChance = 1.01f;
            }

            if (_hasBall && _random.NextDouble() < loseBallChance)
            {
                float randomLooseDir = this.getRandomRadianRange((float)Math.PI / 2.0f) + this.getRandomRadianRange((float)Math.PI / 2.0f);

                float direction = _direction;
                if (_controller.State == PlayerState.FALL_BACKWARD)
                {
                    direction = MathHelper.WrapAngle(_direction + MathHelper.Pi);
                }
                float throwAngle = MathHelper.WrapAngle(direction + randomLooseDir);
                Vector2 throwDir = this.getVectorFromDirection(throwAngle);
                float velRandom = (float)_random.NextDouble() * MAX_STUMBLE_LOSE_BALL_SPEED;

                this.throwBall(new Vector3(throwDir.X, 0, throwDir.Y) * velRandom, false);

                setCurrentState(PlayerState.IDLE);
            }
        }

        protected void tipBall()
        {
            bool bAbovePlayer = _ball.getActualBallPosition().Y > BALL_CATCH_HEIGHT;
            _ball.LastContact = this;

            Vector3 velocity = _ball.Sphere.LinearVelocity;
            
            if (bAbovePlayer)
            {
                // For a ball above catch height, the velocity is scaled by Hands - 1, which
                // reverses it whenever Hands is below 1. Random spin is then added, and the final
                // speed is between 0.2 and half the scaled speed plus 0.2.
                float bounceFactor = (this._info.Attributes.Hands - 1.0f);
                velocity *= bounceFactor;
                float mag = velocity.Length();
                float randomMagFactor = (float)(_random.NextDouble() + _random.NextDouble());    // value from 0 to 2
                velocity.X += (TIP_LATERAL_BOUNCE_FORCE * randomMagFactor - TIP_LATERAL_BOUNCE_FORCE / 2);
                velocity.Y += (TIP_VERTICAL_BOUNCE_FORCE * (float)_random.NextDouble() - TIP_VERTICAL_BOUNCE_FORCE / 2);
                velocity.Z += (TIP_LATERAL_BOUNCE_FORCE * randomMagFactor - TIP_LATERAL_BOUNCE_FORCE / 2);
                velocity.Normalize();
                velocity *= (mag * (float)_random.NextDouble() * 0.5f + 0.2f);
                _ball.Sphere.LinearVelocity = velocity;
            }
            else
            {
                // For a low ball, each axis is scaled by a squared random factor, so the ball
                // usually loses most of its horizontal speed.
                float randomXVelFactor = (float)Math.Pow(_random.NextDouble() * 2 - 1, 2);        // value from 0 to 1
                float randomYVelFactor = (float)Math.Pow(_random.NextDouble() * 4 - 2, 2);        // value from 0 to 4
                float randomZVelFactor = (float)Math.Pow(_random.NextDouble() * 2 - 1, 2);        // value from 0 to 1
                  
                velocity.X *= randomXVelFactor;
                velocity.Y *= randomYVelFactor;
                velocity.Z *= randomZVelFactor;

                _ball.Sphere.LinearVelocity = velocity;
            }
        }

        /// <summary>
        /// Sets the player's hold state to held.
        /// </summary>
        public void setHeld()
        {
            _held = true;
            _heldStartTime = TimeHelper.getElapsedAltMillis();
        }

        /// <summary>
        /// Clears the player's charge.
        /// </summary>
        public void clearCharge()
        {
            _chargeState = ChargeState.NONE;
            _chargeLevel = 0;
        }

        /// <summary>
        /// Get's the players current state.
        /// </summary>
        /// <returns>Player's current state.</returns>
        public PlayerState getState()
        {
            return _controller.State;
        }

        /// <summary>
        /// Does the player want to hold up another player?
        /// </summary>
        public void doHold()
        {
            Player target = _game.GameInstance.getTargetForHit(this);

            if (target != null)
            {
                // Only a running target is slowed by the hold; a stumbling target always loses the
                // ball, and others lose it when a roll exceeds their Hands.
                if (target.getCurrentState() == PlayerState.RUN)
                {
                    target.setHeld();
                }

                bool shouldLoseBall = false;
                if (target.getCurrentState() == PlayerState.STUMBLE)
                {
                    shouldLoseBall = true;
                }
                else
                {
                    float chance = (float)_random.NextDouble();
                    if (chance > target.Info.Attributes.Hands)
                    {
                        shouldLoseBall = true;
                    }
                }

                if (shouldLoseBall)
                {
                    target.loseBall(false);
                    _game.playAmbientSound("SLAP_1");
                }
            }
        }

        /// <summary>
        /// Does the player want to hit the ball carrier?
        /// </summary>
        public void doHit()
        {
            Player target = _game.GameInstance.getTargetForHit(this);

            if (target != null)
            {
                // Hit strength is Power - Toughness plus a bonus in [0, 8). Above 3 the target is
                // knocked down; above -1 he stumbles; otherwise nothing happens.
                float bonus = 8f * (float)_random.NextDouble();
                float diff = _info.Attributes.Power - target.Info.Attributes.Toughness + bonus;

                // Hitting a goalie in his crease always fails: the hitter falls backward instead,
                // with speed -1 * 0.25.
                if (target.isGoalie() && target.isInCrease())
                {
                    diff = -1;
                    setCurrentState(PlayerState.FALL_BACKWARD);
                    updateDirection(MathHelper.WrapAngle(_direction + MathHelper.Pi));
                    Speed = diff * GOT_HIT_FLY_SPEED;
                }

                if (diff > HIT_THRESHOLD || _game.GameInstance.TutorialState != TutorialState.NONE)
                {
                    // flung the player
                    float destDir = target.Direction;

                    // A target facing roughly the same way as the hitter falls forward; otherwise
                    // he falls backward. Fall speed is 0.25 times the strength, so 7 gives 1.75.
                    if (Math.Abs(MathHelper.WrapAngle(_direction - destDir)) < MathHelper.PiOver2)
                    {
                        target.setCurrentState(PlayerState.FALL_FORWARD);
                        target.updateDirection(_direction);
                        target.Speed = diff * GOT_HIT_FLY_SPEED;
                    }
                    else
                    {
                        target.setCurrentState(PlayerState.FALL_BACKWARD);
                        target.updateDirection(MathHelper.WrapAngle(_direction + MathHelper.Pi));
                        target.Speed = diff * GOT_HIT_FLY_SPEED;
                    }
                    //play sound now
                    String aSound = (_random.Next(2) == 0)
                        ? "HIT_4"
                        : "HIT_2";
                    QuickballGame.getInstance().playAmbientSound(aSound);

                    target.GotHitTime = TimeHelper.getElapsedAltMillis();
                    target.clearCharge();

                    target.updateStamina(STAMINA_FACTOR_GOT_HIT);

                    _game.GameInstance.updateMomentum(MomentumType.HIT, _team);

                    _info.GameStats.Hits += 1;
                    target.Info.GameStats.HitsTaken += 1;

                    ControlManager cm = _game.GameInstance.ControlManager;
                    if (cm.isPlayerControlled(target))
                    {
                        PlayerIndex user = cm.getUserForPlayer(target);
                        // Rumble strength is a tenth of the hit strength, capped at 1.
                        _game.GameInstance.setHitRumble(user, Math.Min(diff * 0.1f, 1f));
                    }
                }
                else
                {
                    //play sound too
                    string aSound;
                    if (diff + 4 > HIT_THRESHOLD)
                    {
                        target.setCurrentState(PlayerState.STUMBLE);
                        aSound = (_random.Next(2) == 0)
                            ? "HIT_1"
                            : "HIT_2";
                        QuickballGame.getInstance().playAmbientSound(aSound);
                        target.clearCharge();
                    }
                    else
                    {
                        aSound = (_random.Next(2) == 0)
                            ? "HIT_3"
                            : "HIT_1";
                        QuickballGame.getInstance().playAmbientSound(aSound);
                    }
                }
            }
        }

        /// <summary>
        /// Time to rise from the ground!
        /// </summary>
        public void doJump()
        {
            // Jump sets a starting vertical speed; updateVerticalPosition applies gravity each
            // frame until landing.
            _verticalSpeed = _info.Attributes.Jump;
            this.updateStamina(STAMINA_FACTOR_JUMP);
            _inAir = true;
        }

        /// <summary>
        /// Gets the position of the player at a time in the past.
        /// </summary>
        /// <param name="prevFrame">Frame number.</param>
        /// <returns>Player position in the past.</returns>
        public Vector3 getPreviousPosition(int prevFrame)
        {
            // Index 0 is the current frame; valid indexes are 0 to 39.
            return _previousPositions[prevFrame];
        }

        /// <summary>
        /// Adds to the buffer of previous player positions.
        /// </summary>
        /// <param name="position">Position to add</param>
        private void addPreviousPosition(Vector3 position)
        {
            // Entries shift toward older slots, so the oldest of the 40 frames drops off the end.
            for (int i = NUM_PREVIOUS_POSITIONS - 1; i > 0; i--)
            {
                _previousPositions[i] = _previousPositions[i - 1];
            }

            _previousPositions[0] = position;
        }

        /// <summary>
        /// Adds #ofParticles dust around the chest.
        /// </summary>
        public void addFallDustParticles()
        {
            Vector3 chestPoint = _controller.getChestPoint();
            _game.GameInstance.addDustParticles(chestPoint, NUM_DUST_PARTICLES_FALL);
        }

        /// <summary>
        /// Adds a moment of dust around the player's right foot (as they're cutting left).
        /// </summary>
        public void addCutLeftDustParticles()
        {
            Vector3 footPoint = _controller.getRightFootPoint();
            _game.GameInstance.addDustParticles(footPoint, NUM_DUST_PARTICLES_CUT);
        }

        /// <summary>
        /// Adds a moment of dust around the player's left foot (as they're cutting right).
        /// </summary>
        public void addCutRightDustParticles()
        {
            Vector3 footPoint = _controller.getLeftFootPoint();
            _game.GameInstance.addDustParticles(footPoint, NUM_DUST_PARTICLES_CUT);
        }

        protected override void Dispose(bool disposing)
        {
            _agent = null;
            base.Dispose(disposing);
        }

    }
}
