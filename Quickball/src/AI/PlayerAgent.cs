/*
 * Drives one computer-controlled Player by turning the game situation into an InputState each
 * frame. getAgentState classifies possession, and doHasBall, doOffense, doDefense and doTDPass set
 * _target or _targetPlayer and the input flags. runToTarget then turns that target into a
 * normalized stick direction, steering around players and goals found by the sampled ray checks in
 * isObstructed. Spots are written for the south-side team and mirrored by getAdjustedPosition,
 * getAdjustedZPosition and getAdjustedSignedValue when the team plays north. The offensive state,
 * defensive state and ball play persist between calls, and each setter clears the other two. Most
 * decisions are random draws scaled by AgentSkill.
 */
using System;
using System.Linq;
using Quickball.FieldObjects.PlayerObjects;
using Microsoft.Xna.Framework;
using Quickball.GameObjects;
using Quickball.FieldObjects;

namespace Quickball.AI
{
    /// <summary>
    /// Represents a player in the game.
    /// This class also manages the simple AI of the game's player objects.
    /// </summary>
    public abstract class PlayerAgent
    {
        protected const float CATCH_TD_JUMP_HEIGHT_FACTOR = 1.6f;
        /// <summary>
        /// Spots in south-side coordinates; callers mirror them before use. TOP_OF_CREASE is
        /// negated to get the crease being attacked, and GOAL_AREA_CENTER is used unmirrored by
        /// isPlayerInDefensiveArea.
        /// </summary>
        protected static readonly Vector3
            GOAL_AREA_CENTER = new Vector3(300f),
            SCREEN_SPOT = new Vector3(0f, 0f, -260f),
            TOP_OF_CREASE = new Vector3(0f, 0f, 248f),
            BASE_CENTER_SPOT = new Vector3(0f, 0f, -198f),
            BASE_LEFT_SPOT = new Vector3(-58f, 0f, -218f),
            BASE_RIGHT_SPOT = new Vector3(58f, 0f, -218f);
        /// <summary>
        /// Ordered by increasing X from index 0 to 4. getAvoidDefenseStation relies on that order
        /// when it steps the index by ±1 and scans for the first station past the player; index 2
        /// is the middle station.
        /// </summary>
        protected static readonly Vector3[] AVOID_DEFENSE_STATIONS = new Vector3[5]
        {
            new Vector3(-186f, 0f, -340f), new Vector3(-108.5f, 0f, -200f), new Vector3(0f, 0f, -150f), new Vector3(108.5f, 0f, -200f), new Vector3(186f, 0f, -340f)
        };

        /// <summary>
        /// Milliseconds. isOldPossession compares this against the time elapsed since
        /// PossessionStartTime.
        /// </summary>
        protected const long OLD_POSSESSION_TIME = 8000L;
        /// <summary>
        /// Arrival radius for isAtTarget and for station matching, and the stop radius when
        /// runToTarget meets the target player as the obstruction.
        /// </summary>
        public const float TARGET_DISTANCE_TOLERANCE = 20f;
        public const float TARGET_DISTANCE_LOW_TOLERANCE = 8f;
        /// <summary>
        /// Players farther than this from a ray start are never tested as obstructions. The same
        /// value is the base breakout lead distance and the Z offset of the GET_OPEN spot.
        /// </summary>
        protected const float OBSTACLE_DISTANCE_THRESHOLD = 120f;
        /// <summary>
        /// Spacing of the sample points along each ray in checkRayCircleCollision; a ray shorter
        /// than this gets a single sample at its start.
        /// </summary>
        protected const float RAY_CAST_STEP_DIST = 8f;
        protected const float RAY_CAST_DIR_INCREMENT_FACTOR = 16f;
        protected const float OBSTACLE_PLAYER_RADIUS_PCT = 2f;
        protected const float WING_DEFAULT_X_COORD = 83.7f;
        protected const float WING_STOPPAGE_Z_OFFSET = 80f;

        /// <summary>
        /// Fraction of the net-to-opponent distance used by getGuardingPosition when it does not
        /// guard tightly.
        /// </summary>
        protected const float CONSERVATIVE_GUARDING_DISTANCE = 0.8f;

        // Free ball judgment constants.
        protected const float
            GET_FREE_BALL_TEAMMATE_TOLERANCE = 0f,
            GET_FREE_BALL_OPPONENT_TOLERANCE = 20f;

        // Defensive area constants.
        protected const float
            DEF_AREA_WIDTH = 98.8f,
            DEF_AREA_LENGTH = 104f;

        // Defense constants.
        protected const float
            SCREEN_PROXIMITY = 160f,
            SCREEN_OPPONENT_PROXIMITY = 70f,
            SCREEN_OPPONENT_TARGET_TOLERANCE = 20f,
            STOPPAGE_DEFENSIVE_DISTANCE = 80f,
            SCREEN_CHANCE = 0.5f,
            GET_OPEN_DISTANCE = 40f,
            THREAT_PROXIMITY = 28f,
            FAR_THREAT_PROXIMITY = 42f;

        protected const float OFFENSIVE_STRATEGY_ATTRIBUTE_FACTOR = 0.02f;

        // Offensive play constants.
        protected const float
            SWITCH_SIDES_POSITION_VARIANT = 75f,
            OUTSIDE_SHOT_THRESHOLD = 250f;

        // Defend chance constants.
        protected const float
            DEFEND_SHOT_CHANCE = 0.08f,
            SCREEN_HIT_CHANCE = 0.06f,
            DEFEND_TD_CHANCE = 0.06f,
            DEFEND_BALL_CARRIER_CHANCE = 0.05f,
            DEFEND_NET_CRASHER_CHANCE = 0.02f,
            DEFEND_OPPONENT_CHANCE = 0.003f;

        // Shooting constants.
        protected const float
            SCORING_AREA_LENGTH = 200f,
            SCORING_AREA_WIDTH_OVER2 = 100f,
            TD_TRY_CHANCE = 0.0005f,
            TD_TRY_BEHIND_CHANCE = 0.001f;

        /// <summary>
        /// Multipliers in getTDTryChance: 0.2 when already in the attack zone and 0.5 when this
        /// player is farthest forward, so both together give 0.1.
        /// </summary>
        protected const float IN_ATTACK_ZONE_TD_TRY_FACTOR = 0.2f, IN_FRONT_TD_TRY_FACTOR = 0.5f;

        protected const float FORWARD_CONE_SIZE = (float)Math.PI / 6f;
        protected const float FORWARD_CHECK_DIST = 80f;

        public const float SIDELINE_TARGET_OFFSET = 36f;

        /// <summary>
        /// Below this distance getPredictedPlayerPosition returns the current position with no
        /// velocity lead.
        /// </summary>
        protected const float PREDICTION_CUTOFF_THRESHOLD = 24f;

        /// <summary>
        /// Sidestep offsets doHasBall adds to the player position when an opponent blocks the
        /// forward path.
        /// </summary>
        protected const float MAKE_MOVE_X_OFFSET = 40f;
        protected const float MAKE_MOVE_Z_OFFSET = 60f;

        /// <summary>
        /// getTargetCharge maps shot distance 0..MAX_SHOT_CHARGE_DIST linearly onto charge
        /// MIN_SHOT_CHARGE..MAX_SHOT_CHARGE.
        /// </summary>
        protected const float MIN_SHOT_CHARGE = 0.8f;
        protected const float MAX_SHOT_CHARGE = 1f;
        protected const float MAX_SHOT_CHARGE_DIST = 220f;
        protected const float FORWARD_CHECK_X_OFFSET = 30f;

        /// <summary>
        /// CRASH_NET_CHANCE goes through getChance, so it is scaled down for lower skills.
        /// </summary>
        protected const float CRASH_NET_CHANCE = 0.05f;
        protected const float SET_SCREEN_CHANCE = 0.05f;

        /// <summary>
        /// doHasBall sends an unblocked breakout toward Z = -BREAKOUT_LATERAL_LIMIT + 40, i.e. -120
        /// before mirroring.
        /// </summary>
        protected const float BREAKOUT_LATERAL_LIMIT = 160f;
        protected const float BREAKOUT_LATERAL_DIST_CENTER = 50f;
        protected const float BREAKOUT_LATERAL_DIST_WING = 80f;
        protected const float BREAKOUT_SWEEPER_TRAIL = 88f;

        // Shooting spot constants.
        protected const float
            SHOOTING_SPOT_RANDOM_ADJUSTMENT_MAX_Z = 54f,
            SHOOTING_SPOT_RANDOM_ADJUSTMENT_MAX_X = 100f,
            LIKELY_TD_FACTOR = 6f;

        // Throw TD constants.
        protected const float
            BASE_TD_PASS_CHARGE_LEVEL = 0.74f,
            TD_PASS_CHARGE_VARIANCE = 0.12f,
            TD_PASS_THREAT_PROX = 80f,
            TD_PASS_Z_POS = 30f,
            TD_PASS_ANGLE_DIFF = 0.09817477f;  // PI / 32.

        /// <summary>
        /// SHOOTING_RETREAT_TIME is how long, in milliseconds, isShootingRetreatTime keeps
        /// returning true after it last decided to retreat.
        /// </summary>
        protected const long
            TD_PASS_DELAY_TIME = 140L,
            SHOOTING_RETREAT_TIME = 2400L;

        // Default in-bounds start time.
        protected const long IN_BOUNDS_START_MAX_TIME = 5000L;

        // New possession time.
        protected const long NEW_POSSESSION_TIME = 400L;

        /// <summary>
        /// Produced by getAgentState. Having the ball wins first; a free ball or no known previous
        /// carrier gives BALL_FREE; otherwise the previous carrier's team decides.
        /// </summary>
        protected enum AgentState
        {
            HAS_BALL,
            TEAM_HAS_BALL,
            BALL_FREE,
            OPP_HAS_BALL
        }

        /// <summary>
        /// doTDPass moves through POSITIONING, WAITING, STEPPING_FORWARD and CHARGING, and returns
        /// to NONE once the long pass is released.
        /// </summary>
        protected enum TDPassStage
        {
            NONE,
            POSITIONING,
            WAITING,
            STEPPING_FORWARD,
            CHARGING
        }

        /// <summary>
        /// Kind of the nearest blocker found by isObstructed; NONE means the ray is clear.
        /// </summary>
        protected enum ObstructionType
        {
            NONE,
            PLAYER,
            GOAL
        }

        /// <summary>
        /// Side on which isForwardDirectionOpen found an opponent blocking the way forward.
        /// </summary>
        protected enum MoveCheckThreat
        {
            LEFT,
            RIGHT,
            NONE
        }

        protected const float
            OFFENSE_SIDELINE_BUFFER = 76f,
            DEFENSE_SIDELINE_BUFFER = 100f;

        /// <summary>
        /// π/8 (22.5°). A pass is only requested when the teammate lies within this angle of the
        /// passer's facing.
        /// </summary>
        protected const float PASS_ANGLE_TOLERANCE = (float)Math.PI / 8f;

        // Shot constants.
        protected const float
            SHOT_CRASH_NET_CHANCE = 0.3f,
            SHOT_CENTER_CHANCE = 0.2f,
            SHOT_OUTSIDE_CHANCE = 0.45f,
            SHOT_OUTSIDE_Z_OFFSET = 60f,
            SHOT_OUTSIDE_X_OFFSET = 20f,
            SHOT_POSITION_VARIANCE = 50f,
            SHOT_POINT_TOLERANCE = 24f;

        // Offensive play chances.
        protected const float
            SWITCH_SIDES_CHANCE = 0.1f,
            GET_OPEN_CHANCE = 0.5f;

        /// <summary>
        /// Index of the middle AVOID_DEFENSE_STATIONS entry, (0, 0, -150); getAvoidDefenseStation
        /// uses the literal 2 for the same station.
        /// </summary>
        protected const int CENTER_STATION_INDEX = 2;

        /// <summary>
        /// _targetPlayer, when set, overrides _target in runToTarget and isAtTarget.
        /// _closestDefender is cached by getAvoidDefenseStation and refreshed only when the station
        /// index runs off either end.
        /// </summary>
        protected Player _player, _targetPlayer, _closestDefender;
        /// <summary>
        /// _tempTarget holds the SWITCH_SIDES destination drawn once in pickOffensivePlay;
        /// doOffense copies it into _target every frame while that state lasts.
        /// </summary>
        protected Vector3 _target, _tempTarget;
        /// <summary>
        /// Vector3.Zero means no spot has been chosen yet. doHasBall picks one lazily, and
        /// clearShootingSpot and doOffense reset it.
        /// </summary>
        protected Vector3 _shootingPosition;
        protected AgentSkill _skill;
        protected AgentState _state;
        protected Random _random;
        /// <summary>
        /// _offensivePlayOver is an absolute time in milliseconds set by setOffensivePlayOver.
        /// _shootingRetreatTime is the time isShootingRetreatTime last chose to retreat.
        /// </summary>
        protected long _offensivePlayOver, _stepForwardTime, _shootingRetreatTime;
        /// <summary>
        /// Random offset added to BASE_TD_PASS_CHARGE_LEVEL to give the charge at which doTDPass
        /// releases the long pass.
        /// </summary>
        protected float _tdPassCharge;
        protected long _tdPassChargeStartTime;
        protected GameZone _currZone, _prevZone;
        protected OffensiveState _offensiveState;
        protected DefensiveState _defensiveState;
        protected BallPlay _ballPlay;
        protected TDPassStage _tdPassStage;
        /// <summary>
        /// _prevFrameEndzone feeds isNewEndzoneFrame. getGuardingPosition resets
        /// _conservativeDefense to false. _chargingLongPass mirrors input.LongPass during the
        /// CHARGING stage.
        /// </summary>
        protected bool _isHumanTeammate, _prevFrameEndzone, _conservativeDefense, _chargingLongPass;

        /// <summary>
        /// Result of getFreeBallJudgement: chase the ball, leave it to a teammate, or treat it as
        /// the opponent's.
        /// </summary>
        protected enum FreeBallJudgement
        {
            GET_BALL,
            TEAMMATE,
            OPPONENT
        }

        /// <summary>
        /// Determine which input to return based on the current player AI state.
        /// </summary>
        /// <returns>The input to use.</returns>
        public abstract InputState getInput();

        /// <summary>
        /// Obtain the optimal offensive spot.
        /// </summary>
        /// <returns>Offensive spot.</returns>
        public abstract Vector3 getOffensiveSpot();

        /// <summary>
        /// Obtained the computed defensive spot.
        /// </summary>
        /// <returns></returns>
        protected abstract Vector3 getDefensiveSpot();

        /// <summary>
        /// Handle movement when the ball is free.
        /// </summary>
        protected abstract void doBallFree(ref InputState input);
        /// <summary>
        /// doDefense calls this instead of its own logic whenever the game is in STOPPAGE.
        /// </summary>
        protected abstract void doStoppageDefense(ref InputState input);

        /// <summary>
        /// Result record of isObstructed; Player is only filled in for PLAYER obstructions.
        /// </summary>
        protected class Obstruction
        {
            public ObstructionType Type;
            public Player Player;
            public Vector3 Position;

            public Obstruction(ObstructionType type, Player player, Vector3 pos)
            {
                Type = type;
                Position = pos;
                Player = player;
            }
        }

        /// <summary>
        /// Starts as BALL_FREE with no TD pass stage. Each agent owns its own Random, and -1 marks
        /// that no TD charge has started.
        /// </summary>
        protected PlayerAgent(Player player, AgentSkill skill, bool isHumanTeammate)
        {
            _player = player;
            _skill = skill;
            _state = AgentState.BALL_FREE;
            _random = new Random();
            _tdPassChargeStartTime = -1L;
            _isHumanTeammate = isHumanTeammate;
            _tdPassStage = TDPassStage.NONE;
        }

        public OffensiveState OffState
        {
            get { return _offensiveState; }
        }

        public DefensiveState DefState
        {
            get { return _defensiveState; }
        }

        public BallPlay Play
        {
            get { return _ballPlay; }
        }

        public Player TargetPlayer
        {
            get { return _targetPlayer; }
        }

        public bool IsHumanTeammate
        {
            get { return _isHumanTeammate; }
        }

        /// <summary>
        /// Changing the skill takes effect at once in reaction time, chance scaling and shot
        /// accuracy.
        /// </summary>
        public AgentSkill Skill
        {
            get { return _skill; }
            set { _skill = value; }
        }

        /// <summary>
        /// Obtain a random shooting spot adjustment value.
        /// </summary>
        /// <returns>Shooting spot adjustment.</returns>
        protected Vector3 getRandomShootingSpotAdjustment()
        {
            // Uniform draws shifted to be centered: X in [-50, 50) and Z in [-27, 27). For
            // example, NextDouble 0.8 gives dx 80, so the X offset is 30.
            float dx = (float)(_random.NextDouble() * SHOOTING_SPOT_RANDOM_ADJUSTMENT_MAX_X);
            float dz = (float)(_random.NextDouble() * SHOOTING_SPOT_RANDOM_ADJUSTMENT_MAX_Z);
            return new Vector3(dx - SHOOTING_SPOT_RANDOM_ADJUSTMENT_MAX_X / 2f, 0f, dz - SHOOTING_SPOT_RANDOM_ADJUSTMENT_MAX_Z / 2f);
        }

        /// <summary>
        /// Get the desired shooting spot based on current conditions.
        /// </summary>
        /// <returns>Target shooting spot.</returns>
        protected Vector3 getShootingSpot()
        {
            GameInstance gi = getGameInstance();
            float val = (float)_random.NextDouble();
            // Goes to the opposing crease plus a random offset when this player is already behind
            // the defense, or on a 30% roll. For a south team getAdjustedPosition(-TOP_OF_CREASE)
            // is (0, 0, -248).
            if (gi.isBehindDefense(1 - _player.Team, _player.Position.Z) || val < SHOT_CRASH_NET_CHANCE)
                return getAdjustedPosition(-TOP_OF_CREASE) + getRandomShootingSpotAdjustment();
            
            Vector3 shootingSpot = getAdjustedZPosition(BASE_CENTER_SPOT);
            Player sweeper = getOpposingSweeper();
            // Fresh draw. At or below 0.2 the center spot is kept. Otherwise, with the sweeper on
            // the shooter's side of X: below 0.45 the shooter takes the outside spot on their own
            // side, and at or above it the far base spot. With the sweeper on the other side the
            // shooter takes the base spot away from the sweeper.
            val = (float)_random.NextDouble();

            if (val > SHOT_CENTER_CHANCE)
            {
                if (Math.Sign(sweeper.Position.X) == Math.Sign(_player.Position.X))
                {
                    if (val < SHOT_OUTSIDE_CHANCE)
                    {
                        if (_player.Position.X > 0)
                        {
                            // Outside spot is pulled 20 toward the middle, then pushed 60 along Z.
                            // For example, a south shooter at X=50 with the sweeper at X=20 and a
                            // roll of 0.3 gets (38, 0, -158) before randomization.
                            shootingSpot = getAdjustedZPosition(BASE_RIGHT_SPOT);
                            shootingSpot.X -= SHOT_OUTSIDE_X_OFFSET;
                        }
                        else
                        {
                            shootingSpot = getAdjustedZPosition(BASE_LEFT_SPOT);
                            shootingSpot.X += SHOT_OUTSIDE_X_OFFSET;
                        }
                        shootingSpot.Z += getAdjustedSignedValue(SHOT_OUTSIDE_Z_OFFSET);
                    }
                    else
                    {
                        if (_player.Position.X > 0f)
                            shootingSpot = getAdjustedZPosition(BASE_LEFT_SPOT);
                        else
                            shootingSpot = getAdjustedZPosition(BASE_RIGHT_SPOT);
                    }
                }
                else
                {
                    if (sweeper.Position.X > 0f)
                        shootingSpot = getAdjustedZPosition(BASE_LEFT_SPOT);
                    else
                        shootingSpot = getAdjustedZPosition(BASE_RIGHT_SPOT);
                }
            }

            // Every non-crash spot is jittered by up to ±50 on X and Z.
            shootingSpot = randomizePosition(shootingSpot, SHOT_POSITION_VARIANCE);
            return shootingSpot;
        }

        /// <summary>
        /// Add minimal variance to a position.
        /// </summary>
        /// <param name="position">Target position.</param>
        /// <param name="variance">Possible extreme difference amount.</param>
        /// <returns>Randomized position.</returns>
        protected Vector3 randomizePosition(Vector3 position, float variance)
        {
            // Each of X and Z gets NextDouble·2v − v, which lies in [-v, v); Y is kept.
            return new Vector3(
                position.X + (float)_random.NextDouble() * variance * 2f - variance,
                position.Y,
                position.Z + (float)_random.NextDouble() * variance * 2f - variance);
        }

        /// <summary>
        /// Requests a teammate for the endzone run. If the farthest-forward teammate returned has
        /// field position 3 it sets EndzoneLW, and with 4 it sets EndzoneRW. Otherwise a carrier at
        /// position 4 picks EndzoneLW and any other carrier picks EndzoneRW.
        /// </summary>
        protected void doSelectPlayerToSendToEndzone(ref InputState input)
        {
            Player farthestPlayer = getGameInstance().getPlayerFarthestForward(_player.Team, _player);
            if (farthestPlayer.FieldPosition == 3)
            {
                input.EndzoneLW = true;
                return;
            }
            else if (farthestPlayer.FieldPosition == 4)
            {
                input.EndzoneRW = true;
                return;
            }

            if (_player.FieldPosition == 4)
                input.EndzoneLW = true;
            else
                input.EndzoneRW = true;
        }

        /// <summary>
        /// Handle movement when player is in middle of TD pass delivery.
        /// </summary>
        protected virtual void doTDPass(ref InputState input)
        {
            // Entering from NONE starts positioning. While no teammate is running the endzone, the
            // method only asks for one and leaves the stage where it is.
            if (_tdPassStage == TDPassStage.NONE)
                _tdPassStage = TDPassStage.POSITIONING;

            Player runningPlayer = getTeammateRunningEndzone();
            if (runningPlayer == null)
            {
                doSelectPlayerToSendToEndzone(ref input);
                return;
            }
            runningPlayer = getTeammateRunningEndzone();
            GameInstance gameInstance = getGameInstance();
            switch (_tdPassStage)
            {
                case TDPassStage.POSITIONING:
                    // Sets up at Z = ±30 with X following the runner but limited to ±26. A runner
                    // at X=80 gives a target of (26, 0, z).
                    float z = gameInstance.isNorthSide(_player.Team) ? TD_PASS_Z_POS : -TD_PASS_Z_POS;
                    if (runningPlayer.Position.X > 26f)
                        _target = new Vector3(26f, 0f, z);
                    else if (runningPlayer.Position.X < -26f)
                        _target = new Vector3(-26f, 0f, z);
                    else
                        _target = new Vector3(0f, 0f, z);

                    // The stage advances once within 20 units, but this frame still runs with the
                    // tighter 8-unit tolerance.
                    if (isAtTarget())
                        _tdPassStage = TDPassStage.WAITING;
                    input.Direction = runToTarget(TARGET_DISTANCE_LOW_TOLERANCE);
                    break;
                case TDPassStage.WAITING:
                    // No direction is set while waiting; the carrier holds until the runner is
                    // inside the opposing team's zone.
                    if (gameInstance.isPlayerInZone(runningPlayer, 1 - _player.Team))
                    {
                        _tdPassStage = TDPassStage.STEPPING_FORWARD;
                        break;
                    }
                    break;
                case TDPassStage.STEPPING_FORWARD:
                    {
                        // Pushes straight forward and compares the facing with a point 100 units
                        // ahead. Once the error is under π/32 (about 5.6°) the stage moves to
                        // charging.
                        input.Direction = getForwardInputDirection();

                        float offsetZ = gameInstance.isNorthSide(_player.Team) ? 100 : -100;
                        float angleDiff = getAngleDifference(new Vector3(_player.Position.X, 0f, _player.Position.Z + offsetZ));
                        if (Math.Abs(angleDiff) < TD_PASS_ANGLE_DIFF)
                        {
                            _tdPassStage = TDPassStage.CHARGING;
                            break;
                        }
                        break;
                    }
                case TDPassStage.CHARGING:
                    {
                        // Holds LongPass until ChargeLevel passes 0.74 + _tdPassCharge, then drops
                        // it to release and resets the stage. With _tdPassCharge = -0.05 the
                        // release comes above 0.69.
                        float targetChargeLevel = BASE_TD_PASS_CHARGE_LEVEL + _tdPassCharge;

                        if (_player.ChargeLevel > targetChargeLevel)
                        {
                            input.LongPass = false;
                            _chargingLongPass = false;
                            _tdPassStage = TDPassStage.NONE;
                        }
                        else
                        {
                            input.LongPass = true;
                            _chargingLongPass = true;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Handle movement when player has the ball.
        /// </summary>
        protected virtual void doHasBall(ref InputState input)
        {
            // Three branches: in-bounds stoppage; attack (the ball is in the opposing zone or
            // their goalie is out of the crease); and breakout otherwise. Unless a branch returns
            // early, the final runToTarget call replaces any direction set on the way.
            GameInstance gameInstance = getGameInstance();
            updateTeamStrategy(ref input);
            bool shoot = false;
            if (gameInstance.State == GameState.STOPPAGE)
            {
                // On a stoppage it passes to any open teammate, and forces a pass once 5000 ms
                // have passed since the in-bounds start.
                Player teammate = isAnyTeammateOpen();
                if (teammate != null)
                {
                    _target = teammate.Position;
                    input.PassSwitch = true;
                }

                long currTime = PlatformUtil.TimeHelper.getElapsedAltMillis();
                // Emergency logic to ensure we don't stall during in bounds start.
                if (currTime - gameInstance.InBoundsStartTime > IN_BOUNDS_START_MAX_TIME)
                {
                    input.PassSwitch = true;
                }

                clearShootingSpot();
            }
            else if (_player.isBallInZone(1 - _player.Team) || !isOpposingGoalieInNet())
            {
                // Re-picks the ball play every frame unless a TD throw is already committed, so a
                // screen or avoid-defense choice can flip from frame to frame.
                if (Play != BallPlay.THROW_TD)
                    setBallPlay(pickBallPlay());

                // Vector3.Zero is the unset marker, so the spot is drawn once per attack and kept.
                if (_shootingPosition == Vector3.Zero)
                    _shootingPosition = getShootingSpot();

                if (Play == BallPlay.GET_SHOT)
                {
                    _target = _shootingPosition;

                    // Ensure we're not in front of the net.
                    if ((isInScoringArea(_player) || !isOpposingGoalieInNet() || _player.ChargeLevel > 0f) &&
                        Math.Abs(_player.Position.Z) < 374f)
                    {
                        // Stops holding Shoot when an opponent within 42 threatens before charging
                        // starts, when the charge passes the distance-based target, or when it
                        // passes 0.8 with the crease empty. Returning here keeps the random aim
                        // from pickShootingTarget as the direction.
                        float targetCharge = getTargetCharge();
                        if (isThreatened(FAR_THREAT_PROXIMITY) && (_player.Charge == ChargeState.NONE) ||
                            _player.ChargeLevel > targetCharge ||
                            _player.ChargeLevel > MAX_SHOT_CHARGE * 0.8f && !isOpposingGoalieInNet())
                        {
                            input.Direction = pickShootingTarget();
                            shoot = false;
                            return;
                        }
                        else if(isThreatened(FAR_THREAT_PROXIMITY) ||
                            Vector3.Distance(_player.Position, _target) < TARGET_DISTANCE_TOLERANCE
                            || !isOpposingGoalieInNet() || _player.ChargeLevel > 0f)
                        {
                            // Line up the shot.
                            shoot = true;
                        }
                    }
                    else
                    {
                        // Without the shooting conditions, a close threat (28) leads to a pass if
                        // an open teammate lies within the pass angle. With no open teammate it
                        // takes an outside shot when within 250 of
                        // getAdjustedPosition(TOP_OF_CREASE) and |Z| < 248.
                        float distToGoal = Vector3.Distance(_player.Position, getAdjustedPosition(TOP_OF_CREASE));
                        if (isThreatened(THREAT_PROXIMITY))
                        {
                            Player teammateOpen = isAnyTeammateOpen();
                            if (teammateOpen != null)
                            {
                                _targetPlayer = teammateOpen;
                                if (Math.Abs(getAngleDifference(teammateOpen.Position)) < PASS_ANGLE_TOLERANCE)
                                    input.PassSwitch = true;
                            }
                            else if (distToGoal < OUTSIDE_SHOT_THRESHOLD && Math.Abs(_player.Position.Z) < Math.Abs(TOP_OF_CREASE.Z))
                                shoot = true;
                        }
                        else if (getOpponentsInScoringArea() >= 2 && distToGoal < OUTSIDE_SHOT_THRESHOLD && Math.Abs(_player.Position.Z) < Math.Abs(TOP_OF_CREASE.Z))
                            shoot = true;
                    }
                }
                else if (Play == BallPlay.AVOID_DEFENSE)
                {
                    _target = getAvoidDefenseStation();
                }
                else if (Play == BallPlay.THROW_TD)
                {
                    doTDPass(ref input);
                    return;
                }
            }
            else
            {
                // A committed TD throw takes over the breakout as well.
                if (_ballPlay == BallPlay.THROW_TD)
                {
                    doTDPass(ref input);
                    return;
                }

                clearShootingSpot();
                bool passSwitch = false;
                Player teammateOpen = isAnyTeammateOpen();
                // When an opponent blocks the forward path and also threatens, the carrier passes
                // to an open teammate. If not threatened, it sidesteps away from the blocker. For
                // a south carrier at (10, 0, 100) blocked on the LEFT, the target becomes (50, 0,
                // 40).
                MoveCheckThreat threat = isForwardDirectionOpen();
                if (threat != MoveCheckThreat.NONE)
                {
                    if (isThreatened())
                    {
                        if (teammateOpen != null)
                        {
                            _targetPlayer = teammateOpen;
                            passSwitch = true;
                        }
                        else
                            teammateOpen = getOpposingPlayer(0);
                    }
                    else if (threat == MoveCheckThreat.LEFT)
                        _target = _player.Position + getAdjustedZPosition(new Vector3(MAKE_MOVE_X_OFFSET, 0f, -MAKE_MOVE_Z_OFFSET));
                    else if (threat == MoveCheckThreat.RIGHT)
                        _target = _player.Position + getAdjustedZPosition(new Vector3(-MAKE_MOVE_X_OFFSET, 0f, -MAKE_MOVE_Z_OFFSET));
                }
                else
                    _target = getAdjustedPosition(new Vector3(_player.Position.X, 0f, -BREAKOUT_LATERAL_LIMIT + 40f));

                // The pass is only requested when the chosen teammate lies within π/8 of the
                // current facing.
                if (teammateOpen != null && passSwitch)
                {
                    float angleDiff = Math.Abs(getAngleDifference(teammateOpen.Position));
                    if (angleDiff < PASS_ANGLE_TOLERANCE)
                        input.PassSwitch = true;
                }

                // Determine whether to try a TD pass.
                float tdChance = getTDTryChance();
                if ((float)_random.NextDouble() < tdChance)
                {
                    setBallPlay(BallPlay.THROW_TD);
                }
            }

            if (shoot)
            {
                input.Shoot = true;
            }
            else
            {
                if (_player.Charge == ChargeState.NONE)
                    input.Direction = pickShootingTarget();
                input.Shoot = false;
            }

            // The direction is always the steering result toward _target or _targetPlayer, with
            // the 8-unit arrival tolerance.
            input.Direction = runToTarget(TARGET_DISTANCE_LOW_TOLERANCE);
        }

        /// <summary>
        /// Looks at field position 0 of the other team and reports whether that player is in the
        /// crease.
        /// </summary>
        protected bool isOpposingGoalieInNet()
        {
            GameInstance gameInstance = getGameInstance();
            Player opponentCarrier = gameInstance.getPlayer(1 - _player.Team, 0);
            return opponentCarrier.isInCrease();
        }

        /// <summary>
        /// Linear in distance to the opposing crease: 110 units gives 0.5·0.2 + 0.8 = 0.9, and
        /// anything beyond 220 gives 1.
        /// </summary>
        protected float getTargetCharge()
        {
            float dist = Vector3.Distance(_player.Position, getAdjustedPosition(-TOP_OF_CREASE));
            if (dist > MAX_SHOT_CHARGE_DIST)
                return MAX_SHOT_CHARGE;

            float variableChargeRange = MAX_SHOT_CHARGE - MIN_SHOT_CHARGE;
            float distPct = dist / MAX_SHOT_CHARGE_DIST;
            return distPct * variableChargeRange + MIN_SHOT_CHARGE;
        }

        /// <summary>
        /// lastFiveMinutes is true only in period 3 with under 60 seconds left. When trailing by
        /// more than the required difference, that last stretch returns 1 when down three or more
        /// and 0 otherwise; earlier it returns 0.003 times the position factor. Otherwise the base
        /// is 0.0005 (0.001 when down three or more), times a skill factor and the position factor.
        /// For example, an AVERAGE player down 1 in period 2 gets 0.0005 · 0.75 = 0.000375 per
        /// call.
        /// </summary>
        protected float getTDTryChance()
        {
            GameInstance gameInstance = getGameInstance();
            int scoreDifference = getRequiredScoreDifference();
            int lead = getLead();

            bool lastFiveMinutes = gameInstance.Period == 3 && gameInstance.Options.getSecondsLeftInPeriod() < 60;

            float attributeFactor = 1f;
            if (gameInstance.isPlayerInZone(_player, 1 - _player.Team))
                attributeFactor *= IN_ATTACK_ZONE_TD_TRY_FACTOR;
            Player forwardPlayer = gameInstance.getPlayerFarthestForward(_player.Team);
            if ((object)forwardPlayer == _player)
                attributeFactor *= IN_FRONT_TD_TRY_FACTOR;

            if (lead < -scoreDifference)
            {
                if (lastFiveMinutes)
                {
                    if (lead < -2)
                        return 1f;
                    else
                        return 0f;
                }
                else
                    return DEFEND_OPPONENT_CHANCE * attributeFactor;
            }

            float skillFactor = 1f;
            if (_skill < AgentSkill.GOOD)
                skillFactor = 0.75f;
            else if (_skill < AgentSkill.SUPERSTAR)
                skillFactor = 0.875f;
            float tdTryBase = lead < -2 ? TD_TRY_BEHIND_CHANCE : TD_TRY_CHANCE;
            return tdTryBase * skillFactor * attributeFactor;
        }

        /// <summary>
        /// Positive when this player's team is ahead.
        /// </summary>
        protected int getLead()
        {
            return getGameInstance().Teams[_player.Team].Score - getGameInstance().Teams[1 - _player.Team].Score;
        }

        /// <summary>
        /// Compares only field positions 1–4. A tie counts as closest because only a strictly
        /// nearer teammate makes it false.
        /// </summary>
        protected bool isClosestTeammateToBall()
        {
            GameInstance gameInstance = getGameInstance();
            float distToBall = Vector3.Distance(_player.Position, _player.Ball.getActualBallPosition());
            for (int i = 1; i < 5; i++)
            {
                Player player = gameInstance.Players[_player.Team, i];
                if ((object)player != _player)
                {
                    float dist = Vector3.Distance(player.Position, _player.Ball.getActualBallPosition());
                    if (dist < distToBall)
                        return false;
                }
            }

            return true;
        }

        protected bool getChance(float chance)
        {
            return getChance(chance, true);
        }

        /// <summary>
        /// For example, a chance of 0.05 for an AVERAGE agent becomes 0.0325 before the roll.
        /// </summary>
        protected bool getChance(float chance, bool adjusted)
        {
            float val = adjusted ? getValueAdjustedForSkill(chance) : chance;
            return ((float)_random.NextDouble() < val);
        }

        /// <summary>
        /// A target player's live position takes priority over _target; arrival means strictly
        /// within 20.
        /// </summary>
        protected bool isAtTarget()
        {
            Vector3 targetPos;
            if (_targetPlayer != null)
                targetPos = _targetPlayer.Position;
            else
                targetPos = _target;
            return Vector3.Distance(_player.Position, targetPos) < TARGET_DISTANCE_TOLERANCE;
        }

        protected void clearShootingSpot()
        {
            _shootingPosition = Vector3.Zero;
        }

        /// <summary>
        /// Outside stoppages it heads for the subclass's defensive spot. If it is the teammate
        /// nearest the ball, it chases the carrier as seen a reaction time ago, unless that carrier
        /// is a goalie standing in the crease.
        /// </summary>
        protected virtual void doDefense(ref InputState input)
        {
            if (getGameInstance().State == GameState.STOPPAGE)
            {
                // Preset stoppage defense.
                doStoppageDefense(ref input);
                return;
            }

            _target = getDefensiveSpot();

            if (isClosestTeammateToBall())
            {
                Player prevCarrier = getGameInstance().getPrevBallCarrier(getReactionTime());
                if (!prevCarrier.isGoalie() || !isOpposingGoalieInNet())
                    _targetPlayer = prevCarrier;
            }

            // Check and HoldQuickShoot are set so at most one is true, following getDefendAction.
            input.Direction = runToTarget(TARGET_DISTANCE_LOW_TOLERANCE);
            DefendAction action = getDefendAction();
            if (action == DefendAction.CHECK)
            {
                input.Check = true;
                input.HoldQuickShoot = false;
            }
            else if (action == DefendAction.HOLD)
            {
                input.Check = false;
                input.HoldQuickShoot = true;
            }
            else
            {
                input.Check = false;
                input.HoldQuickShoot = false;
            }
        }

        /// <summary>
        /// Clears any shooting spot and steers by offensive state. Screening moves to the screen
        /// spot, then locks onto the ball carrier's target player. GET_OPEN and REST may switch to
        /// CRASH_GOAL or SET_SCREEN, with new play-over times of 1500+[0,500) or 2000+[0,1500) ms.
        /// </summary>
        protected virtual void doOffense(ref InputState input)
        {
            _shootingPosition = Vector3.Zero;
            Vector3 offensivePlay = getOffensiveSpot();
            if (OffState == OffensiveState.SET_SCREEN)
            {
                Player prevCarrier = getGameInstance().getPrevBallCarrier(getReactionTime());
                if (prevCarrier != null && prevCarrier.Agent.TargetPlayer != null)
                {
                    float distToScreenSpot = Vector3.Distance(_player.Position, getAdjustedPosition(SCREEN_SPOT));
                    if (distToScreenSpot < TARGET_DISTANCE_TOLERANCE)
                        _targetPlayer = prevCarrier.Agent.TargetPlayer;
                    else
                        _target = getAdjustedPosition(SCREEN_SPOT);
                }
            }
            else if (OffState == OffensiveState.CRASH_GOAL)
                _target = getAdjustedPosition(-TOP_OF_CREASE);
            else if (OffState == OffensiveState.SWITCH_SIDES)
            {
                _target = _tempTarget;
            }
            else if (OffState == OffensiveState.GET_OPEN)
            {
                _target = offensivePlay;
                // The GET_OPEN offset is 20 sideways and 120 along Z. On the negative-X side its X
                // is forced to -20 after mirroring.
                Vector3 offsetPos = getAdjustedPosition(new Vector3(GET_OPEN_DISTANCE / 2f, 0f, OBSTACLE_DISTANCE_THRESHOLD));
                if (_player.Position.X < 0f)
                    offsetPos.X = -GET_OPEN_DISTANCE / 2f;
                _target += offsetPos;
                if (isTimeToCrashNet() && getChance(CRASH_NET_CHANCE))
                {
                    setOffensiveState(OffensiveState.CRASH_GOAL);
                    setOffensivePlayOver(1500L, 500);
                }
                else if (isTimeToScreen())
                {
                    setOffensiveState(OffensiveState.SET_SCREEN);
                    setOffensivePlayOver(2000L, 1500);
                }
            }
            else if (OffState == OffensiveState.REST)
            {
                _target = offensivePlay;
                if (isTimeToCrashNet() && getChance(CRASH_NET_CHANCE))
                {
                    setOffensiveState(OffensiveState.CRASH_GOAL);
                    setOffensivePlayOver(1500L, 500);
                }
                else if (isTimeToScreen())
                {
                    setOffensiveState(OffensiveState.SET_SCREEN);
                    setOffensivePlayOver(2000L, 1500);
                }
            }

            // A crash whose conditions no longer hold drops back to GET_OPEN.
            if (OffState == OffensiveState.CRASH_GOAL && !isTimeToCrashNet())
                setOffensiveState(OffensiveState.GET_OPEN);

            input.Direction = runToTarget(GET_OPEN_DISTANCE / 2f);
        }

        /// <summary>
        /// Casts along the facing vector first. An opponent within 80 reports the side by comparing
        /// X. Then two probes with the vector's X shifted by +30 and −30 report RIGHT or LEFT
        /// without the 80-unit limit.
        /// </summary>
        protected MoveCheckThreat isForwardDirectionOpen()
        {
            float d = _player.getForwardDirection();
            Vector2 vec = _player.getVectorFromDirection(d);
            Obstruction o = isObstructed(_player.Position, new Vector3(vec.X, 0f, vec.Y));

            if (o.Type == ObstructionType.PLAYER && o.Player.Team != _player.Team &&
                Vector3.Distance(_player.Position, o.Player.Position) < FORWARD_CHECK_DIST)
            {
                if (o.Player.Position.X < _player.Position.X)
                    return MoveCheckThreat.LEFT;
                else
                    return MoveCheckThreat.RIGHT;
            }

            vec.X += FORWARD_CHECK_X_OFFSET;

            o = isObstructed(_player.Position, new Vector3(vec.X, 0f, vec.Y));

            if (o.Type == ObstructionType.PLAYER && o.Player.Team != _player.Team)
                return MoveCheckThreat.RIGHT;

            vec.X -= FORWARD_CHECK_X_OFFSET * 2f;
            o = isObstructed(_player.Position, new Vector3(vec.X, 0f, vec.Y));
            if (o.Type == ObstructionType.PLAYER && o.Player.Team != _player.Team)
                return MoveCheckThreat.LEFT;
            return MoveCheckThreat.NONE;
        }

        /// <summary>
        /// The bearing uses -Z, matching the Vector2(X, -Z) input convention in runToTarget. The
        /// result is wrapped into [-π, π]; for example, a target 45° to the left of a player facing
        /// angle 0 gives π/4.
        /// </summary>
        protected float getAngleDifference(Vector3 position)
        {
            Vector3 diff = position - _player.Position;
            float angleTo = (float)Math.Atan2(-diff.Z, diff.X);
            return MathHelper.WrapAngle(angleTo - _player.Direction);
        }

        /// <summary>
        /// True only on the frame RunEndzone turns on, provided _prevFrameEndzone holds the
        /// previous frame's value.
        /// </summary>
        protected bool isNewEndzoneFrame()
        {
            return !_prevFrameEndzone && _player.RunEndzone;
        }

        protected Player getClosestOpponent()
        {
            return getClosestPlayer(1 - _player.Team);
        }

        protected Player getClosestTeammate()
        {
            return getClosestPlayer(_player.Team);
        }

        /// <summary>
        /// Field positions 1–4 of the given team, excluding this player. It returns null only if
        /// nobody is within the 9999 sentinel.
        /// </summary>
        protected Player getClosestPlayer(int team)
        {
            float closestDist = 9999f;
            Player closestPlayer = null;
            GameInstance gameInstance = getGameInstance();
            for (int i = 1; i < 5; i++)
            {
                Player player = gameInstance.getPlayer(team, i);
                if ((object)player != _player)
                {
                    float dist = Vector3.Distance(_player.Position, player.Position);
                    if (dist < closestDist)
                    {
                        closestPlayer = player;
                        closestDist = dist;
                    }
                }
            }
            return closestPlayer;
        }

        /// <summary>
        /// 160 when attacking, 60 when defending, 120 otherwise.
        /// </summary>
        protected float getBreakoutLeadDistance()
        {
            switch (getStrategy())
            {
                case Strategy.ATTACK:
                    return OBSTACLE_DISTANCE_THRESHOLD + 40f;
                case Strategy.DEFEND:
                    return OBSTACLE_DISTANCE_THRESHOLD - 60f;
                case Strategy.NORMAL:
                default:
                    return OBSTACLE_DISTANCE_THRESHOLD;
            }
        }

        protected AgentState getAgentState()
        {
            if (_player.HasBall)
                return AgentState.HAS_BALL;

            Player previousCarrier = getGameInstance().getPrevBallCarrier(getReactionTime());
            if (_player.Ball.isFree() || previousCarrier == null)
                return AgentState.BALL_FREE;

            if (previousCarrier.Team == _player.Team)
                return AgentState.TEAM_HAS_BALL;
            return AgentState.OPP_HAS_BALL;
        }

        /// <summary>
        /// Random.Next(variance) adds [0, variance). setDefensiveState passes (-1, 0), which puts
        /// the end one millisecond in the past.
        /// </summary>
        protected void setOffensivePlayOver(long time, int variance)
        {
            _offensivePlayOver = PlatformUtil.TimeHelper.getElapsedAltMillis() + time + _random.Next(variance);
        }

        protected GameInstance getGameInstance()
        {
            return _player.QuickballGame.GameInstance;
        }

        protected Strategy getStrategy()
        {
            return getGameInstance().Teams[_player.Team].Strategy;
        }

        /// <summary>
        /// Obtain a position adjusted to the player's team. (i.e., reversed)
        /// </summary>
        /// <param name="origPosition">Original position.</param>
        /// <returns>Adjusted position.</returns>
        protected Vector3 getAdjustedPosition(Vector3 origPosition)
        {
            if (getGameInstance().isNorthSide(_player.Team))
                return new Vector3(-origPosition.X, origPosition.Y, -origPosition.Z);
            return origPosition;
        }

        /// <summary>
        /// Obtain a position with an adjusted Z value.
        /// </summary>
        /// <param name="origPosition">Original position.</param>
        /// <returns>Adjusted position.</returns>
        protected Vector3 getAdjustedZPosition(Vector3 origPosition)
        {
            if (getGameInstance().isNorthSide(_player.Team))
                return new Vector3(origPosition.X, origPosition.Y, -origPosition.Z);
            return origPosition;
        }

        protected float getAdjustedSignedValue(float value)
        {
            if (getGameInstance().isNorthSide(_player.Team))
                return -value;
            return value;
        }

        /// <summary>
        /// Verify if a vector3 that simulates a ray intersects the side view of a cylinder within a certain threshold.
        /// Range is limited by the direction vector. THIS IS AN ANNOYINGLY INACCURATE METHOD THAT ACTS MORE LIKE A TRIPLE RAY-POINT CHECK LOL
        /// </summary>
        /// <param name="start">The center point of the ray.</param>
        /// <param name="direction">The direction of the ray. Used to determine the stopping point.</param>
        /// <param name="circleCenter">The circle that is tested for collision.</param>
        /// <param name="radius">The radius of the circle.</param>
        /// <returns>Whether or not the ray collides with the circle.</returns>
        public bool checkRayCircleCollision(Vector3 start, Vector3 direction, Vector3 circleCenter, float radius)
        {
            // Normalize the direction vector.
            Vector3 dir = direction;
            Vector3 original = direction;
            original.Normalize();
            Vector3 perpendicularVector = original;

            // The perpendicular vector is the vector we will use to shift 
            // the two rays.
            perpendicularVector *= 8.4f;

            // Matrices that will allow us to derive the left and right vectors.
            Matrix neg = Matrix.CreateRotationY(-(float)(Math.PI / 2.0));
            // Rotating the scaled unit direction by ±90° about Y gives the two sideways offsets.
            Matrix pos = Matrix.CreateRotationY((float)(Math.PI / 2.0));

            // Derived left and right vectors.
            Vector3 right = start + Vector3.Transform(perpendicularVector, pos);
            Vector3 left = start + Vector3.Transform(perpendicularVector, neg);

            // The ray distance is now equal to the vector magnitude.
            float rayDist = direction.Length();

            // Normalize the direction vector. We will multiply it
            // by the RAY_CAST_STEP_DIST incrementally.
            dir.Normalize();
            dir *= RAY_CAST_STEP_DIST;

            // Start our ray.
            float currDist = 0f;
            Vector3 currPos = start;

            // Main ray.
            while (currDist < rayDist)
            {
                if (Vector3.Distance(currPos, circleCenter) < radius)
                    return true;
                currPos += dir;
                currDist += RAY_CAST_STEP_DIST;
            }

            currDist = 0f;
            currPos = right;
            // Right ray.
            while (currDist < rayDist)
            {
                if (Vector3.Distance(currPos, circleCenter) < radius)
                    return true;
                currPos += dir;
                currDist += RAY_CAST_STEP_DIST;
            }

            currDist = 0f;
            currPos = left;
            // Left ray.
            while (currDist < rayDist)
            {
                if (Vector3.Distance(currPos, circleCenter) < radius)
                    return true;
                currPos += dir;
                currDist += RAY_CAST_STEP_DIST;
            }

            return false;
        }

        /// <summary>
        /// Never reports this agent's own player, and only tests players within 120 of start, using
        /// a radius of 24.
        /// </summary>
        protected bool isObstructedByPlayer(Vector3 start, Vector3 direction, Player target)
        {
            if ((object)target == _player)
                return false;

            float distToPlayer = Vector3.Distance(target.Position, start);
            // See if the player is too far away.
            if (distToPlayer < OBSTACLE_DISTANCE_THRESHOLD)
            {
                if (checkRayCircleCollision(start, direction, target.Position, 24f))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only goal hits count here; position is written only when the result is true.
        /// </summary>
        public bool isObstructedPublic(Vector3 start, Vector3 direction, ref Vector3 position)
        {
            Obstruction o = isObstructed(start, direction);
            if (o.Type == ObstructionType.GOAL)
            {
                position = o.Position;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests all ten players, goalies included, and keeps the hit nearest to this player rather
        /// than to start. It then tests each goal circle at z = ±400 with radius 70. A hit on the z
        /// = -400 goal is taken regardless of closestDist.
        /// </summary>
        protected Obstruction isObstructed(Vector3 start, Vector3 direction)
        {
            GameInstance gi = QuickballGame.getInstance().GameInstance;
            float closestDist = 9999f;
            Obstruction o = new Obstruction(ObstructionType.NONE, null, Vector3.Zero);

            // Check players on both sides.
            for (int team = 0; team < 2; team++)
                for (int pos = 0; pos < 5; pos++)
                {
                    Player player = gi.Players[team, pos];
                    if (player != _player)
                    {
                        float distToPlayer = Vector3.Distance(player.Position, _player.Position);
                        if (isObstructedByPlayer(start, direction, player) && distToPlayer < closestDist)
                        {
                            closestDist = distToPlayer;
                            o.Player = player;
                            o.Type = ObstructionType.PLAYER;
                            o.Position = player.Position;
                        }
                    }
                }

            // Check the goal.
            Vector3 goal = new Vector3(0f, 0f, 400f);
            float distToGoal = Vector3.Distance(_player.Position, goal);
            if (checkRayCircleCollision(start, direction, goal, SCREEN_OPPONENT_PROXIMITY) &&
                distToGoal < closestDist)
            {
                closestDist = distToGoal;
                o.Type = ObstructionType.GOAL;
                o.Position = goal;
            }

            goal = new Vector3(0f, 0f, -400f);
            distToGoal = Vector3.Distance(_player.Position, goal);
            if (checkRayCircleCollision(start, direction, goal, SCREEN_OPPONENT_PROXIMITY))
            {
                closestDist = distToGoal;
                o.Type = ObstructionType.GOAL;
                o.Position = goal;
            }
            return o;
        }

        /// <summary>
        /// Clearing _targetPlayer makes the new point the one runToTarget and isAtTarget use.
        /// </summary>
        public void setTarget(Vector3 target)
        {
            _target = target;
            _targetPlayer = null;
        }

        protected int getPreviousDirectionFrames()
        {
            switch (_skill)
            {
                case AgentSkill.POOR:
                    return -1;
                case AgentSkill.AVERAGE:
                    return 100;
                case AgentSkill.GOOD:
                    return 75;
                case AgentSkill.SUPERSTAR:
                    return 40;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// The velocity is scaled by the current distance, so the lead grows with range. At
        /// distance 100 with velocity (0.5, 0, 0) the prediction is 50 units ahead in X.
        /// </summary>
        protected Vector3 getPredictedPlayerPosition(Player targetPlayer)
        {
            float dist = Vector3.Distance(_player.Position, targetPlayer.Position);
            if (dist < PREDICTION_CUTOFF_THRESHOLD) return targetPlayer.Position;
            Vector3 velVector = targetPlayer.getVelocityVector();
            velVector *= dist;
            return targetPlayer.Position + velVector;
        }

        /// <summary>
        /// Use the direction of the _target member to compute which direction to go.
        /// </summary>
        /// <param name="tolerance">Max distance to _target.</param>
        /// <returns>The direction vector.</returns>
        public Vector2 runToTarget(float tolerance)
        {
            // Set the target to the target player if there is one.
            if ((object)_targetPlayer != null)
            {
                if (_targetPlayer.Team == _player.Team)
                    _target = _targetPlayer.Position;
                else
                    _target = _targetPlayer.getPreviousPosition(getReactionTime());
            }

            GameInstance gameInstance = getGameInstance();
            if (gameInstance.State == GameState.IN_GAME)
            {
                // Clamp target.
                if (_target.X < -310f)
                    _target.X = -274f;
                else if (_target.X > 310f)
                    _target.X = 274f;
            }

            // Get the magnitude difference. If the difference is less than tolerance, just return ZERO.
            Vector3 direction = _target - _player.Position;
            float magnitudeDifference = direction.Length();
            if (magnitudeDifference < tolerance)
                return Vector2.Zero;

            // Check for an obstruction with a ray to the target.
            Obstruction o = isObstructed(_player.Position, direction);

            if (o.Type == ObstructionType.PLAYER)
            {
                // Rotates the desired direction in π/16 steps, trying one side then the other, for
                // up to 55 rounds. Each round re-tests only the same blocker, and the first clear
                // direction wins. If none clears, the original direction stands.
                if ((object)o.Player != _targetPlayer)
                {
                    Vector3 obsDiff = o.Player.Position - _player.Position;
                    float ang1 = (float)Math.Atan2(obsDiff.Z, obsDiff.X);
                    float ang2 = (float)Math.Atan2(direction.Z, direction.X);
                    float angleBetween = MathHelper.WrapAngle(ang1 - ang2);
                    Matrix rotNeg = Matrix.CreateRotationY(MathHelper.Pi / 16f);
                    Matrix rotPos = Matrix.CreateRotationY(-MathHelper.Pi / 16f);

                    // Try to run around the obstruction.
                    Vector3 rotTemp = direction, pRotTemp = direction;
                    int i = 0;
                    do
                    {
                        rotTemp = Vector3.Transform(rotTemp, rotPos);
                        pRotTemp = Vector3.Transform(pRotTemp, rotNeg);
                        if (!isObstructedByPlayer(_player.Position, rotTemp, o.Player))
                        {
                            direction = rotTemp;
                            break;
                        }
                        // Try the negative rotation.
                        if (!isObstructedByPlayer(_player.Position, pRotTemp, o.Player))
                        {
                            direction = pRotTemp;
                            break;
                        }
                    } while (i++ < 54);
                }
                else if (magnitudeDifference < TARGET_DISTANCE_TOLERANCE)
                    return Vector2.Zero;
            }
            else if (o.Type == ObstructionType.GOAL)
            {
                // Run around the goal.
                Vector3 left, right, fwd;
                fwd = o.Position - _player.Position;

                // Turns away from the goal on the side set by the sign of the angle between the
                // goal and the path. Each turn is π/16, up to eleven turns in total, while the ray
                // still touches a circle of radius 31.2.
                float angleBetween = MathHelper.WrapAngle((float)Math.Atan2(fwd.Z, fwd.X) - (float)Math.Atan2(direction.Z, direction.X));
                Matrix m;
                if (angleBetween > 0)
                    m = Matrix.CreateRotationY(MathHelper.Pi / 16f);
                else
                    m = Matrix.CreateRotationY(-MathHelper.Pi / 16f);

                Vector3 dir = Vector3.Transform(direction, m);
                int j = 0;
                while (checkRayCircleCollision(_player.Position, dir, o.Position, 31.2f))
                {
                    dir = Vector3.Transform(dir, m);
                    if (j++ >= 9)
                        break;
                }

                direction = dir;
            }

            // Converts to input space by negating Z, then normalizes to unit length.
            Vector2 dirInput = new Vector2(direction.X, -direction.Z);

            dirInput.Normalize();
            return dirInput;
        }

        /// <summary>
        /// Look-back passed to getPrevBallCarrier and getPreviousPosition; better skill reacts to
        /// more recent positions. An unknown skill throws.
        /// </summary>
        protected int getReactionTime()
        {
            switch (_skill)
            {
                case AgentSkill.POOR:
                    return 12;
                case AgentSkill.AVERAGE:
                    return 8;
                case AgentSkill.GOOD:
                    return 5;
                case AgentSkill.SUPERSTAR:
                    return 2;
                default:
                    throw new InvalidOperationException("Invalid AgentSkill!");
            }
        }

        protected bool isOldPossession()
        {
            return PlatformUtil.TimeHelper.getElapsedAltMillis() - getGameInstance().PossessionStartTime > OLD_POSSESSION_TIME;
        }

        /// <summary>
        /// Only in period 3. It is true when down by more than 5, by more than 2 with under 3 whole
        /// minutes left, or by any amount with under 60 seconds left. The minutes are truncated, so
        /// 179 seconds counts as 2.
        /// </summary>
        protected bool isTeamBehindLate()
        {
            GameInstance gameInstance = getGameInstance();
            int ourScore = gameInstance.Teams[_player.Team].Score;
            int theirScore = gameInstance.Teams[1 - _player.Team].Score;
            int period = gameInstance.Period;

            int deficit = theirScore - ourScore;
            int mins = gameInstance.Options.getSecondsLeftInPeriod() / 60;

            if (period == 3)
            {
                if (deficit > 5)
                    return true;
                if (deficit > 2 && mins < 3)
                    return true;
                if (deficit > 0 && mins < 1)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The direction is -1 when the player is left of the cached defender, moving away from
        /// them. Standing on a station moves it one index further; running off an end refreshes the
        /// defender and holds the current position. Otherwise it scans for the nearest station past
        /// the player in that direction, falling back to the middle. For example, a player at X=-50
        /// with the defender at X=0 gets station 1 (-108.5).
        /// </summary>
        protected Vector3 getAvoidDefenseStation()
        {
            GameInstance gameInstance = getGameInstance();
            bool foundBestStation = false;
            float dist;
            int direction = 1;
            int bestStationIndex = 2;
            if ((object)_closestDefender == null)
                _closestDefender = gameInstance.getClosestPlayer(1 - _player.Team, _player.Position, true);
            if (_player.Position.X < _closestDefender.Position.X)
                direction = -1;

            for (int i = 0; i < AVOID_DEFENSE_STATIONS.Length; i++)
            {
                dist = Vector3.Distance(_player.Position, getAdjustedZPosition(AVOID_DEFENSE_STATIONS[i]));
                if (dist < TARGET_DISTANCE_TOLERANCE)
                {
                    bestStationIndex = i + direction;
                    if (bestStationIndex < 0 || bestStationIndex >= AVOID_DEFENSE_STATIONS.Length)
                    {
                        _closestDefender = gameInstance.getClosestPlayer(1 - _player.Team, _player.Position, true);
                        return _player.Position;
                    }
                    foundBestStation = true;
                    break;
                }
            }

            if (!foundBestStation && direction == 1)
            {
                for (int i = 0; i < AVOID_DEFENSE_STATIONS.Length; i++)
                {
                    if (_player.Position.X < AVOID_DEFENSE_STATIONS[i].X)
                    {
                        bestStationIndex = i;
                        foundBestStation = true;
                        break;
                    }
                }
            }
            else if (!foundBestStation)
            {
                for (int i = AVOID_DEFENSE_STATIONS.Length - 1; i >= 0; i--)
                {
                    if (_player.Position.X > AVOID_DEFENSE_STATIONS[i].X)
                    {
                        bestStationIndex = i;
                        foundBestStation = true;
                        break;
                    }
                }
            }

            if (!foundBestStation || bestStationIndex < 0 || bestStationIndex >= AVOID_DEFENSE_STATIONS.Length)
                bestStationIndex = 2;

            Vector3 pos = getAdjustedZPosition(AVOID_DEFENSE_STATIONS[bestStationIndex]);

            // If the position is close to a defender, then shift over.
            if (gameInstance.isPlayerCloseToPosition(1 - _player.Team, pos, TARGET_DISTANCE_TOLERANCE, true))
            {
                bestStationIndex += direction;
                if (bestStationIndex < 0 || bestStationIndex >= AVOID_DEFENSE_STATIONS.Length)
                    pos = getAdjustedZPosition(AVOID_DEFENSE_STATIONS[2]);
                else
                    pos = getAdjustedZPosition(AVOID_DEFENSE_STATIONS[bestStationIndex]);
            }

            return pos;
        }

        /// <summary>
        /// Runs to a point 25.2 beyond the teammate on the line from the net, always in absolute
        /// mode.
        /// </summary>
        protected Vector3 getScreenRunPosition(Player teammate)
        {
            return getGuardingPosition(teammate, 25.2f, true);
        }

        protected Vector3 getGuardingPosition(Player opponent)
        {
            return getGuardingPosition(opponent, -18f, false);
        }

        /// <summary>
        /// The result lies on the line from netPos to the opponent's lagged position. In tight mode
        /// it sits at that distance plus absoluteDistance; otherwise at 0.8 of it. An opponent 200
        /// from the net gives 182 with the default −18 and 160 when conservative. It also sets
        /// BEATEN or GUARDING_OPPONENT, which resets the play timer, and targets the opponent.
        /// </summary>
        protected Vector3 getGuardingPosition(Player opponent, float absoluteDistance, bool forceAbsolute)
        {
            _conservativeDefense = false;
            Vector3 netPos;
            if (getGameInstance().isNorthSide(_player.Team))
                netPos = new Vector3(0f, 0f, -400f);
            else
                netPos = new Vector3(0f, 0f, 400f);

            Vector3 oldPosition = opponent.getPreviousPosition(getReactionTime());
            Vector3 distanceToOpp = oldPosition - netPos;
            float dist;
            GameInstance gameInstance = getGameInstance();
            if (gameInstance.Teams[_player.Team].Strategy == Strategy.ATTACK
                || gameInstance.getPlayerInEndzone(1 - _player.Team) != null
                || isOldPossession() || isTeamBehindLate()
                || opponent.HasBall || forceAbsolute || _player.isPlayerInZone(_player.Team, opponent))
            {
                dist = distanceToOpp.Length() + absoluteDistance;
            }
            else
            {
                dist = distanceToOpp.Length() * CONSERVATIVE_GUARDING_DISTANCE;
            }
            if (isPlayerBeaten(opponent))
                setDefensiveState(DefensiveState.BEATEN);
            else
                setDefensiveState(DefensiveState.GUARDING_OPPONENT);

            if (!_conservativeDefense)
                _targetPlayer = opponent;

            Vector3 prefix = distanceToOpp;
            prefix.Length();
            prefix.Normalize();
            // After Normalize the length is 1, so this scales the unit vector by dist.
            prefix *= prefix.Length() * dist;
            Vector3 finalPosition = netPos + prefix;
            return finalPosition;
        }

        /// <summary>
        /// X is clamped to [-310 + distance, 234] and Z to [-500 + distance, 424]; distance only
        /// moves the lower bounds, and Y becomes 0.
        /// </summary>
        protected Vector3 getSidelineBufferClampedPosition(Vector3 position, float distance)
        {
            return new Vector3(
                MathHelper.Clamp(position.X, -310f + distance, 234f),
                0f,
                MathHelper.Clamp(position.Z, -500f + distance, 500f - 76f));
        }

        /// <summary>
        /// Beaten means this player is farther from netPos than the opponent is.
        /// </summary>
        protected bool isPlayerBeaten(Player opponent)
        {
            Vector3 netPos;
            if (getGameInstance().isNorthSide(_player.Team))
                netPos = new Vector3(0f, 0f, -400f);
            else
                netPos = new Vector3(0f, 0f, 400f);

            float dist = Vector3.Distance(_player.Position, netPos);
            float oppDist = Vector3.Distance(opponent.Position, netPos);
            return dist > oppDist;
        }

        /// <summary>
        /// A band at either end: |X| &lt; 100 and 118 &lt; |Z| &lt; 318.
        /// </summary>
        protected bool isInScoringArea(Player player)
        {
            float z = 318f;
            return (Math.Abs(player.Position.X) < SCORING_AREA_WIDTH_OVER2 &&
                Math.Abs(player.Position.Z) < z &&
                Math.Abs(player.Position.Z) > (z - SCORING_AREA_LENGTH));
        }

        /// <summary>
        /// Looks at opponents 1–4 inside a ±98.8 × ±104 box around the given center. A ball carrier
        /// there is returned at once; otherwise the one nearest this player is returned, or null if
        /// the box is empty.
        /// </summary>
        protected Player getTargetPlayer(Vector3 centerOfDefensiveZone)
        {
            float closestDist = 9999f;
            Player closestPlayer = null;
            for (int i = 1; i < 5; i++)
            {
                Player player = getGameInstance().Players[1 - _player.Team, i];
                Vector3 diff = player.Position - centerOfDefensiveZone;
                if (Math.Abs(diff.X) < DEF_AREA_WIDTH && Math.Abs(diff.Z) < DEF_AREA_LENGTH)
                {
                    if (player.HasBall)
                        return player;
                    else
                    {
                        if (Vector3.Distance(player.Position, _player.Position) < closestDist)
                        {
                            closestPlayer = player;
                            closestDist = diff.Length();
                        }
                    }
                }
            }
            return closestPlayer;
        }

        protected int getOpponentsInScoringArea()
        {
            int count = 0;
            GameInstance gameInstance = getGameInstance();
            for (int i = 1; i < 5; i++)
                if (isInScoringArea(gameInstance.Players[1 - _player.Team, i]))
                    count++;
            return count;
        }

        /// <summary>
        /// The box test uses only X and Z around X = 300, Z = 300.
        /// </summary>
        protected bool isPlayerInDefensiveArea(Player player)
        {
            Vector3 diff = player.Position - GOAL_AREA_CENTER;
            return Math.Abs(diff.X) < DEF_AREA_WIDTH && Math.Abs(diff.Z) < DEF_AREA_LENGTH;
        }

        /// <summary>
        /// Needs strictly opposite X signs, so a player at X = 0 is never on the opposite side, and
        /// no carrier gives false.
        /// </summary>
        protected bool isOppositeSideFromBallCarrier()
        {
            Player ballCarrier = getGameInstance().getPrevBallCarrier(getReactionTime());
            if ((object)ballCarrier == null) return false;
            return (_player.Position.X > 0f && ballCarrier.Position.X < 0f) ||
                (_player.Position.X < 0f && ballCarrier.Position.X > 0f);
        }

        /// <summary>
        /// Counts opponents 1–4 whose Z lies past this player: greater Z for a north team, smaller
        /// for a south team.
        /// </summary>
        protected int getDefendersBack()
        {
            GameInstance gameInstance = getGameInstance();
            int count = 0;
            for (int i = 1; i < 5; i++)
            {
                Player opponent = gameInstance.Players[1 - _player.Team, i];
                if ((object)opponent != null)
                {
                    bool north = gameInstance.isNorthSide(_player.Team);
                    if ((north && opponent.Position.Z > _player.Position.Z) ||
                        (!north && opponent.Position.Z < _player.Position.Z))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Also drops any offensive state and ball play and expires the offensive play timer. Only
        /// guarding and beaten states keep the target player.
        /// </summary>
        protected void setDefensiveState(DefensiveState state)
        {
            _defensiveState = state;
            _offensiveState = OffensiveState.NONE;
            _ballPlay = BallPlay.NONE;
            if (state != DefensiveState.GUARDING_OPPONENT && state != DefensiveState.BEATEN)
                _targetPlayer = null;
            setOffensivePlayOver(-1L, 0);
        }

        /// <summary>
        /// Leaves _targetPlayer and the play timer alone; callers set the timer right after.
        /// </summary>
        protected void setOffensiveState(OffensiveState state)
        {
            _offensiveState = state;
            _defensiveState = DefensiveState.NONE;
            _ballPlay = BallPlay.NONE;
        }

        /// <summary>
        /// For THROW_TD it draws _tdPassCharge uniformly in [-v/2, v/2), caps it below 1 and
        /// restarts at POSITIONING. For AVERAGE, v = 0.264, so the release charge falls between
        /// about 0.608 and 0.872.
        /// </summary>
        protected void setBallPlay(BallPlay play)
        {
            _ballPlay = play;
            if (_ballPlay == BallPlay.NONE)
                _defensiveState = DefensiveState.NONE;
            else if (_ballPlay == BallPlay.THROW_TD)
            {
                float variance = getWeightedTDPassVariance();

                _tdPassCharge = (float)_random.NextDouble() * variance - variance / 2f;
                _tdPassCharge = Math.Min(_tdPassCharge, 0.9999f);
                _tdPassStage = TDPassStage.POSITIONING;
            }
            _defensiveState = DefensiveState.NONE;
            _offensiveState = OffensiveState.NONE;
        }

        /// <summary>
        /// POOR ×3, AVERAGE ×2.2, GOOD ×1.5, any other ×1.
        /// </summary>
        private float getWeightedTDPassVariance()
        {
            switch (_skill)
            {
                case AgentSkill.POOR:
                    return TD_PASS_CHARGE_VARIANCE * 3f;
                case AgentSkill.AVERAGE:
                    return TD_PASS_CHARGE_VARIANCE * 2.2f;
                case AgentSkill.GOOD:
                    return TD_PASS_CHARGE_VARIANCE * 1.5f;
                default:
                    return TD_PASS_CHARGE_VARIANCE * 1f;
            }
        }

        /// <summary>
        /// The thrower of the team's own TD pass in the air leaves it alone. The teammate nearest
        /// the ball goes for it. Otherwise the team of the nearest field player (positions 1–4,
        /// both teams) decides.
        /// </summary>
        protected FreeBallJudgement getFreeBallJudgement()
        {
            GameInstance gameInstance = getGameInstance();
            if (gameInstance.isTDPassInAir(_player.Team) && gameInstance.Ball.LastTouch == _player)
                return FreeBallJudgement.TEAMMATE;

            if (isClosestTeammateToBall())
                return FreeBallJudgement.GET_BALL;

            float distToBall = Vector3.Distance(_player.Ball.getActualBallPosition(), _player.Position);

            GameInstance gi = getGameInstance();
            float closestDist = 9999f;
            Player closestPlayer = null;
            for (int team = 0; team < 2; team++)
                for (int index = 1; index < 5; index++)
                {
                    Player player = gi.Players[team, index];
                    if ((object)player != _player)
                    {
                        float dist = Vector3.Distance(_player.Ball.getActualBallPosition(), player.Position);
                        if (dist < closestDist)
                        {
                            closestPlayer = player;
                            closestDist = dist;
                        }
                    }
                }

            if (closestPlayer.Team == _player.Team)
                return FreeBallJudgement.TEAMMATE;
            return FreeBallJudgement.OPPONENT;
        }

        /// <summary>
        /// Check if this player is the closest teammate to a certain position.
        /// (Note: this just checks for x,y,z coords, so it's not for ball position only.
        /// </summary>
        /// <param name="position">3 dimensional position to use.</param>
        /// <returns>Whether or not this is the closest teammate to position.</returns>
        public bool amIClosestTeammateInPosition(Vector3 position)
        {
            GameInstance gameInstance = getGameInstance();
            float distToPosition = Vector3.Distance(position, _player.Position);

            float minimumDist = 9999f;
            for (int i = 1; i < 5; i++)
            {
                Player teammate = gameInstance.Players[_player.Team, i];
                if ((object)teammate != _player &&
                    !(Math.Abs(teammate.Position.Z) < Math.Abs(position.Z)))
                {
                    float distToOtherPlayer = Vector3.Distance(position, teammate.Position);
                    if (distToOtherPlayer < minimumDist)
                        minimumDist = distToOtherPlayer;
                }
            }

            return minimumDist > distToPosition;
        }

        /// <summary>
        /// Returns the ball-carrying opponent that a BEATEN teammate was guarding, if this player
        /// is the closest eligible teammate to that opponent; otherwise null.
        /// </summary>
        public Player isTeammateBeaten()
        {
            GameInstance gameInstance = getGameInstance();
            for (int i = 1; i < 5; i++)
            {
                Player teammate = gameInstance.Players[_player.Team, i];

                // if this player is beaten, return it.
                if ((object)teammate != _player && teammate.Agent.DefState == DefensiveState.BEATEN &&
                    teammate.Agent.TargetPlayer != null && teammate.Agent.TargetPlayer.HasBall &&
                    amIClosestTeammateInPosition(teammate.Agent.TargetPlayer.Position))
                {
                    return teammate.Agent.TargetPlayer;
                }
            }

            return null;
        }

        /// <summary>
        /// First teammate at positions 2–4, not carrying, whose RunEndzone is set.
        /// </summary>
        protected Player getTeammateRunningEndzone()
        {
            GameInstance gameInstance = getGameInstance();
            for (int i = 2; i < 5; i++)
            {
                Player player = gameInstance.Players[_player.Team, i];
                if ((object)player != null && (object)player != _player && !player.HasBall && player.RunEndzone)
                    return player;
            }
            return null;
        }

        protected Player getTeammateRunningPlay(OffensiveState offensiveState)
        {
            GameInstance gameInstance = getGameInstance();
            for (int i = 2; i < 5; i++)
            {
                Player player = gameInstance.Players[_player.Team, i];
                if ((object)player != null && (object)player != _player && !player.HasBall && player.Agent.OffState == offensiveState)
                    return player;
            }
            return null;
        }

        /// <summary>
        /// Field position 1 of the other team.
        /// </summary>
        protected Player getOpposingSweeper()
        {
            return getOpposingPlayer(1);
        }

        protected Player getOpposingPlayer(int fieldPosition)
        {
            return getGameInstance().getPlayer(1 - _player.Team, fieldPosition);
        }

        /// <summary>
        /// Ties count as closest. With excludeBallBarrier set, a teammate holding the ball is
        /// ignored.
        /// </summary>
        protected bool isClosestTeammateToPoint(Vector3 position, bool excludeBallBarrier)
        {
            GameInstance gameInstance = getGameInstance();
            float dist = Vector3.Distance(_player.Position, position);
            for (int i = 1; i < 5; i++)
            {
                Player player = gameInstance.Players[_player.Team, i];
                if ((object)player != null &&
                    (object)player != _player &&
                    (!excludeBallBarrier || !player.HasBall))
                {
                    float playerDist = Vector3.Distance(player.Position, position);
                    if (playerDist < dist)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// All must hold: the opposing sweeper's agent is marking someone; this player is not at
        /// field position 1; the sweeper is more than 70 from the crease being attacked; this is
        /// the nearest non-carrier teammate to it; and no teammate is already crashing.
        /// </summary>
        protected bool isTimeToCrashNet()
        {
            Player sweeper = getOpposingSweeper();
            if (sweeper.Agent.TargetPlayer != null &&
                _player.FieldPosition != 1 &&
                Vector3.Distance(sweeper.Position, getAdjustedPosition(-TOP_OF_CREASE)) > SCREEN_OPPONENT_PROXIMITY &&
                isClosestTeammateToPoint(getAdjustedPosition(-TOP_OF_CREASE), true) &&
                getTeammateRunningPlay(OffensiveState.CRASH_GOAL) == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs a known carrier, the ball in the opposing zone, and no teammate already screening.
        /// It also needs this player within 160 of the carrier and the carrier's nearest defender
        /// within 70. The final 50% roll is not skill scaled.
        /// </summary>
        protected bool isTimeToScreen()
        {
            GameInstance gameInstance = getGameInstance();
            Player prevCarrier = gameInstance.getPrevBallCarrier(getReactionTime());
            if (prevCarrier != null &&
                OffState != OffensiveState.SET_SCREEN &&
                getGameInstance().isBallInZone(1 - _player.Team) &&
                getTeammateRunningPlay(OffensiveState.SET_SCREEN) == null)
            {
                float distToPrev = Vector3.Distance(_player.Position, prevCarrier.Position);
                float distToDefender = Vector3.Distance(prevCarrier.Position,
                    getGameInstance().getClosestPlayer(1 - _player.Team, prevCarrier.Position, true).Position);
                if (distToPrev < SCREEN_PROXIMITY && distToDefender < SCREEN_OPPONENT_PROXIMITY && _random.NextDouble() < SCREEN_CHANCE)
                    return true;
            }
            return false;
        }

        protected Player getTeammateShooting()
        {
            GameInstance gameInstance = getGameInstance();
            for (int i = 1; i < 5; i++)
            {
                if (i != _player.FieldPosition)
                {
                    Player teammate = gameInstance.getPlayer(_player.Team, i);
                    PlayerState state = teammate.getState();
                    if (state == PlayerState.SHOOT || state == PlayerState.SHOOT_FINAL || state == PlayerState.QUICK_SHOT)
                        return teammate;
                }
            }
            return null;
        }

        public void clearShootingRetreatTime()
        {
            _shootingRetreatTime = 0L;
        }

        /// <summary>
        /// In the first 400 ms of a possession the team holds the ball, the latch clears and the
        /// answer is false. Otherwise it stays true for 2400 ms after the last decision. With a
        /// shooting teammate under NORMAL, it retreats when another teammate at positions 2–4 is
        /// closer in X to the shooter. Under a strategy other than NORMAL or ATTACK, positions 2
        /// and up always retreat.
        /// </summary>
        public bool isShootingRetreatTime()
        {
            if (PlatformUtil.TimeHelper.getElapsedAltMillis() - getGameInstance().PossessionStartTime < NEW_POSSESSION_TIME &&
                _state == AgentState.TEAM_HAS_BALL)
            {
                clearShootingRetreatTime();
                return false;
            }

            if (PlatformUtil.TimeHelper.getElapsedAltMillis() - _shootingRetreatTime < SHOOTING_RETREAT_TIME)
                return true;

            Player shootingPlayer = getTeammateShooting();
            if ((object)shootingPlayer == null)
                return false;

            GameInstance gameInstance = getGameInstance();
            float teammateDist = Math.Abs(_player.Position.X - shootingPlayer.Position.X);

            if (gameInstance.Teams[_player.Team].Strategy == Strategy.NORMAL)
            {
                for (int pos = 2; pos < 5; pos++)
                {
                    Player teammate = gameInstance.getPlayer(_player.Team, pos);
                    if ((object)teammate != _player && (object)teammate != shootingPlayer)
                    {
                        float dist = Math.Abs(teammate.Position.X - shootingPlayer.Position.X);
                        if (teammateDist > dist)
                        {
                            _shootingRetreatTime = PlatformUtil.TimeHelper.getElapsedAltMillis();
                            return true;
                        }
                    }
                }
                return false;
            }
            else if (gameInstance.Teams[_player.Team].Strategy != Strategy.ATTACK && _player.FieldPosition >= 2)
            {
                _shootingRetreatTime = PlatformUtil.TimeHelper.getElapsedAltMillis();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stoppage first, then RUN_FORWARD while the ball is outside the opposing zone, then a
        /// screen if timely. Otherwise a roll gives SWITCH_SIDES (10%), GET_OPEN (40%) or REST
        /// (50%), each with its own play-over window.
        /// </summary>
        public OffensiveState pickOffensivePlay()
        {
            GameInstance gameInstance = getGameInstance();
            gameInstance.getPrevBallCarrier(getReactionTime());
            if (gameInstance.State == GameState.STOPPAGE)
                return OffensiveState.STOPPAGE;
            if (!_player.isBallInZone(1 - _player.Team))
            {
                setOffensivePlayOver(1000L, 300);
                return OffensiveState.RUN_FORWARD;
            }
            if (isTimeToScreen())
            {
                setOffensivePlayOver(3000L, 1500);
                return OffensiveState.SET_SCREEN;
            }

            float chance = (float)_random.NextDouble();
            if (chance < SWITCH_SIDES_CHANCE)
            {
                // The switch target is the offensive spot plus [0, 75) on X and Z, with X flipped
                // when it lands on the player's current side.
                _tempTarget = getOffensiveSpot() +
                    new Vector3((float)_random.NextDouble() * SWITCH_SIDES_POSITION_VARIANT, 0f, (float)_random.NextDouble() * SWITCH_SIDES_POSITION_VARIANT);
                if (Math.Sign(_tempTarget.X) == Math.Sign(_player.Position.X))
                    _tempTarget.X = -_tempTarget.X;
                setOffensivePlayOver(1500L, 2000);
                return OffensiveState.SWITCH_SIDES;
            }
            else if (chance < GET_OPEN_CHANCE)
            {
                setOffensivePlayOver(1000L, 1500);
                return OffensiveState.GET_OPEN;
            }
            else
            {
                setOffensivePlayOver(1000L, 1000);
                return OffensiveState.REST;
            }
        }

        protected Vector2 getForwardInputDirection()
        {
            // Straight-ahead stick input: (0, -1) for a north team, (0, 1) otherwise.
            float directionZ = getGameInstance().isNorthSide(_player.Team) ? -1 : 1;
            return new Vector2(0f, directionZ);
        }

        protected BallPlay pickBallPlay()
        {
            GameInstance gameInstance = getGameInstance();

            if (gameInstance.State == GameState.STOPPAGE)
                return BallPlay.STOPPAGE;

            // The mirrored crease point is passed as the ray's direction vector, so the ray from
            // the player is 248 long. The play is a shot when behind the defense, when the ray is
            // clear, or when only a teammate blocks it.
            Obstruction o = isObstructed(_player.Position, getAdjustedPosition(-TOP_OF_CREASE));
            if (gameInstance.isBehindDefense(1 - _player.Team, _player.Position.Z) ||
                o.Type == ObstructionType.NONE || (o.Type == ObstructionType.PLAYER && o.Player.Team == _player.Team))
            {
                return BallPlay.GET_SHOT;
            }

            // Otherwise, inside |Z| < 248, a 0.0005 roll picks a TD throw; anything left avoids
            // the defense.
            if (Math.Abs(_player.Position.Z) < TOP_OF_CREASE.Z && _random.NextDouble() < TD_TRY_CHANCE)
            {
                return BallPlay.THROW_TD;
            }

            return BallPlay.AVOID_DEFENSE;
        }

        /// <summary>
        /// Field position 1 always checks. Others hold when the roll exceeds 1 + (power −
        /// toughness). Power 0.6 against toughness 0.8 gives -0.2, so holding happens 20% of the
        /// time; a factor of 0 or more always checks.
        /// </summary>
        protected DefendAction getSuggestedAction(Player opponent)
        {
            if (_player.FieldPosition == 1)
                return DefendAction.CHECK;

            float attributeFactor = _player.Info.Attributes.PowerFactor - opponent.Info.Attributes.ToughnessFactor;
            float val = (float)_random.NextDouble();
            if (val > 1f + attributeFactor)
                return DefendAction.HOLD;
            return DefendAction.CHECK;
        }

        /// <summary>
        /// Uses Ball.Position, not getActualBallPosition, and the 28-unit threat radius.
        /// </summary>
        protected bool isBallClose()
        {
            return Vector3.Distance(_player.Position, _player.Ball.Position) < THREAT_PROXIMITY;
        }

        /// <summary>
        /// Takes the first matching case: ball close in the defensive area, screening, a TD pass in
        /// the air to an opponent in the endzone, ball close, defensive area, anything else. For
        /// example, an AVERAGE defender with the ball close in the area gets 0.08 · 0.75 = 0.06 per
        /// frame.
        /// </summary>
        protected DefendAction getDefendAction()
        {
            if (getGameInstance().State == GameState.STOPPAGE)
                return DefendAction.NONE;
            Player o = getGameInstance().getTargetForHit(_player);
            if (o != null)
            {
                float val = (float)_random.NextDouble();
                bool ballIsClose = o.HasBall || isBallClose();
                bool isInDefensiveArea = isPlayerInDefensiveArea(o);

                float chance;
                if (ballIsClose && isInDefensiveArea)
                    chance = getDefendActionValueAdjustedForSkill(DEFEND_SHOT_CHANCE);
                else if (OffState == OffensiveState.SET_SCREEN)
                    chance = getDefendActionValueAdjustedForSkill(SCREEN_HIT_CHANCE);
                else if (getGameInstance().isTDPassInAir(1 - _player.Team) &&
                    o.isInEndzone())
                    chance = getDefendActionValueAdjustedForSkill(DEFEND_TD_CHANCE);
                else if (ballIsClose)
                    chance = getDefendActionValueAdjustedForSkill(DEFEND_BALL_CARRIER_CHANCE);
                else if (isInDefensiveArea)
                    chance = getDefendActionValueAdjustedForSkill(DEFEND_NET_CRASHER_CHANCE);
                else
                    chance = getDefendActionValueAdjustedForSkill(DEFEND_OPPONENT_CHANCE);

                if (val < chance)
                    return getSuggestedAction(o);
            }

            return DefendAction.NONE;
        }

        protected Player isAnyTeammateOpen()
        {
            return isAnyTeammateOpen(false);
        }

        /// <summary>
        /// True for a south team at Z &gt; 0 and for a north team at Z ≤ 0.
        /// </summary>
        protected bool isPlayerInDefensiveHalf()
        {
            bool northAndAboveCenter = _player.Position.Z > 0f;
            if (!getGameInstance().isNorthSide(_player.Team))
                return northAndAboveCenter;
            return !northAndAboveCenter;
        }

        /// <summary>
        /// The nearest open teammate among positions 1–4. With forwardOnly it keeps only those
        /// ahead: greater Z for a north team, smaller for a south team.
        /// </summary>
        protected Player isAnyTeammateOpen(bool forwardOnly)
        {
            GameInstance gameInstance = getGameInstance();
            float dist = 9999f;
            Player returnVal = null;
            for (int pos = 1; pos < 5; pos++)
            {
                Player teammate = gameInstance.Players[_player.Team, pos];
                if (teammate != _player)
                {
                    bool northSide = gameInstance.isNorthSide(_player.Team);
                    bool forward = (northSide && teammate.Position.Z > _player.Position.Z) ||
                        (!northSide && teammate.Position.Z < _player.Position.Z);
                    float d = Vector3.Distance(_player.Position, teammate.Position);

                    if (isPlayerOpen(teammate) && d < dist)
                    {
                        if (!forwardOnly || forward)
                        {
                            dist = d;
                            returnVal = teammate;
                        }
                    }
                }
            }

            return returnVal;
        }

        public bool isPlayerOpen(Player teammate)
        {
            return getGameInstance().isPositionOpen(_player, teammate.Position);
        }

        protected bool isThreatened()
        {
            return isThreatened(THREAT_PROXIMITY);
        }

        /// <summary>
        /// Threatened when an opponent is within proximity and both this player's facing and the
        /// opponent's facing lie within π/3 of the bearing from this player to that opponent.
        /// </summary>
        protected bool isThreatened(float proximity)
        {
            GameInstance gameInstance = getGameInstance();
            for (int pos = 1; pos < 5; pos++)
            {
                Player opponent = gameInstance.Players[1 - _player.Team, pos];
                Vector3 diff = opponent.Position - _player.Position;
                if (diff.Length() < proximity)
                {
                    float angleBetween = (float)Math.Atan2(-diff.Z, diff.X);
                    if (Math.Abs(MathHelper.WrapAngle(_player.Direction - angleBetween)) < (Math.PI / 3.0) &&
                        Math.Abs(MathHelper.WrapAngle(opponent.Direction - angleBetween)) < (Math.PI / 3.0))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Milder skill scaling than getValueAdjustedForSkill: 0.6, 0.75, 0.9, then 1.
        /// </summary>
        protected float getDefendActionValueAdjustedForSkill(float value)
        {
            // Use less skill adjustment here.
            switch (_skill)
            {
                case AgentSkill.POOR:
                    return value * 0.6f;
                case AgentSkill.AVERAGE:
                    return value * 0.75f;
                case AgentSkill.GOOD:
                    return value * 0.9f;
                default:
                    return value;
            }
        }

        /// <summary>
        /// POOR 0.5, AVERAGE 0.65, GOOD 0.8, other skills unchanged.
        /// </summary>
        protected float getValueAdjustedForSkill(float value)
        {
            switch (_skill)
            {
                case AgentSkill.POOR:
                    return value * 0.5f;
                case AgentSkill.AVERAGE:
                    return value * 0.65f;
                case AgentSkill.GOOD:
                    return value * 0.8f;
                default:
                    return value;
            }
        }

        protected Vector2 pickShootingTarget()
        {
            // The spread is 1.1 minus the skill scale: 0.6 POOR, 0.45 AVERAGE, 0.3 GOOD, 0.1
            // otherwise. |X| lies in (1 − spread, 1] with a random sign, and Z is uniform in [-1,
            // 1).
            float shootingFactor = (1f + 0.1f) - getValueAdjustedForSkill(1f);
            float xValue = 1f - (float)_random.NextDouble() * shootingFactor;
            if (_random.Next(2) == 0)
                xValue = -xValue;

            float zValue = (float)_random.NextDouble() * 2f - 1f;
            return new Vector2(xValue, zValue);
        }

        /// <summary>
        /// 15 in period 1 and 10 in period 2. Later it is 1 with under 60 seconds left, 3 with
        /// under 120, else 5.
        /// </summary>
        protected int getRequiredScoreDifference()
        {
            GameInstance gameInstance = getGameInstance();
            if (gameInstance.Period == 1)
                return 15;
            if (gameInstance.Period == 2)
                return 10;
            if (gameInstance.Options.getSecondsLeftInPeriod() < 60)
                return 1;
            if (gameInstance.Options.getSecondsLeftInPeriod() < 120)
                return 3;
            return 5;
        }

        /// <summary>
        /// Writes input.Strategy only when it differs from the team's current strategy. In period 3
        /// with 90 seconds left the margin is 3, so a 3-goal lead asks for DEFEND.
        /// </summary>
        protected void updateTeamStrategy(ref InputState input)
        {
            GameInstance gameInstance = getGameInstance();
            Strategy newStrategy;

            int scoreDifference = getRequiredScoreDifference();
            int lead = getLead();

            if (lead >= scoreDifference)
                newStrategy = Strategy.DEFEND;
            else if (lead <= -scoreDifference)
                newStrategy = Strategy.ATTACK;
            else
                newStrategy = Strategy.NORMAL;

            if (newStrategy != gameInstance.Teams[_player.Team].Strategy)
                input.Strategy = newStrategy;
        }

        protected string getOffensivePlayString()
        {
            // An endzone run is reported ahead of any offensive state.
            if (_player.RunEndzone)
                return "Endzone";
            switch (OffState)
            {
                case OffensiveState.NONE:
                    return "<NONE>";
                case OffensiveState.CRASH_GOAL:
                    return "Crash Goal";
                case OffensiveState.GET_OPEN:
                    return "Get Open";
                case OffensiveState.REST:
                    return "Rest";
                case OffensiveState.RUN_FORWARD:
                    return "Run Forward";
                case OffensiveState.SET_SCREEN:
                    return "Set Screen";
                case OffensiveState.SWITCH_SIDES:
                    return "Switch Sides";
                default:
                    return string.Empty;
            }
        }

        protected string getBallPlayString()
        {
            switch (Play)
            {
                case BallPlay.NONE:
                    return "<NONE>";
                case BallPlay.AVOID_DEFENSE:
                    return "Avoid Defense";
                case BallPlay.GET_SHOT:
                    return "Get Shot";
                case BallPlay.THROW_TD:
                    return "Throw TD";
                case BallPlay.USE_SCREEN:
                    return "Use Screen";
                default:
                    return string.Empty;
            }
        }
    }
}
