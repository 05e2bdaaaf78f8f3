/*
 * Drives one computer-controlled player each frame. getInput reads the game's zone for the
 * player's Z, picks an AgentState and passes a shared InputState by ref to one of the do*
 * handlers. Each handler sets either _target (a field point) or _targetPlayer (a player to mark).
 * It then calls runToTarget with a speed-boost threshold to fill input.Direction, and may raise
 * Check or PassSwitch. getDefensiveSpot and getOffensiveSpot supply fallback depths on the Z axis,
 * passed through getAdjustedPosition. After handling, getInput may pick a new offensive play, then
 * saves _state and _prevZone for the next frame to compare against.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using PlatformUtil;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.GameObjects;

namespace Quickball.AI
{
    /// <summary>
    /// An agent-controlled player, the Sweeper is similar to the Grinder, except it plays a Defensive Defenseman role meaning he is in charge of Defensive situations in the 
    /// defensive zone.
    /// </summary>
    public class SweeperAgent : PlayerAgent
    {
        public const float SW_DEFEND_DEF_POS = 0.62f;
        public const float SW_NORMAL_DEF_POS = 0.56f;
        private const float SW_ATTACK_OFF_POS = 0.26f;
        private const float SW_NORMAL_OFF_POS = 0.25f;
        private const float SW_DEFEND_OFF_POS = 0.21f;
        /// <summary>
        /// Z gap kept between the ball's depth and the sweeper's offensive depth; see
        /// getOffensiveSpot.
        /// </summary>
        private const float SW_TRAIL_BALL_DIST = 40f;
        /// <summary>
        /// How far the sweeper trails the ball along Z when defending outside its own zone; the
        /// ATTACK strategy uses the shorter 150.
        /// </summary>
        private const float SW_TRAIL_BALL_DEF_DIST_NORMAL = 200f;
        private const float SW_TRAIL_BALL_DEF_DIST_ATTACK = 150f;
        /// <summary>
        /// Speed-boost thresholds passed to runToTarget: 8 while chasing a free ball or a pass, 20
        /// while carrying or supporting; the other calls in this class also pass 20.
        /// </summary>
        private const float PALYER_SPEED_BOOST_THRESHOLD_FREEBALL = 8f;
        private const float PALYER_SPEED_BOOST_THRESHOLD_HASBALL = 20f;

        public SweeperAgent(Player player, AgentSkill skill, bool isHumanTeammate)
            : base(player, skill, isHumanTeammate)
        {
        }

        /// <summary>
        /// Picks a depth of 310 when the ball's actual Z is beyond 280 in either direction, else
        /// 280; for example a ball at Z = -300 gives 310.
        /// </summary>
        protected override Vector3 getDefensiveSpot()
        {
            Vector3 spot;

            //if the ball is in the high slot or behind the goal.
            if (Math.Abs(_player.Ball.getActualBallPosition().Z) > 280f)
            {
                spot = getAdjustedPosition(new Vector3(0, 0, 310f));
            }
            else {
                spot = getAdjustedPosition(new Vector3(0, 0, 280f));
            }

            return spot;
        }

        /// <summary>
        /// During a SCORE state the depth is a fixed 340. Otherwise it is -|ballZ| + 40, but never
        /// below the strategy's floor, since Math.Max keeps the larger value. With ATTACK (-130), a
        /// ball at Z = 100 gives -60, while a ball at Z = 200 gives -160 and is held at -130.
        /// </summary>
        public override Vector3 getOffensiveSpot()
        {
            if (getGameInstance().State == GameState.SCORE)
            {
                return getAdjustedPosition(new Vector3(0f, 0f, 340f));
            }
            else
            {
                float sideOffset = -Math.Abs(_player.Ball.getActualBallPosition().Z) + SW_TRAIL_BALL_DIST;
                float depthOffset;
                switch (getStrategy())
                {
                    case Strategy.ATTACK:
                        depthOffset = -130f;
                        break;
                    case Strategy.DEFEND:
                        depthOffset = -105f;
                        break;
                    default:
                        depthOffset = -125f;
                        break;
                }

                Vector3 position;
                position = getAdjustedPosition(new Vector3(0, 0, Math.Max(sideOffset, depthOffset)));

                // When the ball is in the zone of team 1 - Team, the sweeper follows the ball's X,
                // kept within -90 to 90.
                if (_player.isBallInZone(1 - _player.Team))
                {
                    position.X = MathHelper.Clamp(_player.Ball.Position.X, -90f, 90f);
                }

                return position;
            }
        }

        public override InputState getInput()
        {
            InputState input = new InputState();
            GameInstance gi = getGameInstance();

            // _targetPlayer is cleared every frame so a mark from an earlier frame does not
            // linger; handlers that need one set it again.
            _currZone = gi.getZone(_player.Team, _player.Position.Z);
            _targetPlayer = null;


            AgentState state = getAgentState();

            switch (state)
            {
                // With a free ball, only IN_GAME chases and STOPPAGE positions defensively; any
                // other game state leaves input at its defaults.
                case AgentState.BALL_FREE:
                    if (gi.State == GameState.IN_GAME)
                    {
                        doBallFree(ref input);
                    }
                    else if (gi.State == GameState.STOPPAGE)
                    {
                        doDefense(ref input);
                    }

                    // Every state except HAS_BALL clears the shooting spot.
                    clearShootingSpot();
                    break;
                case AgentState.HAS_BALL:
                    doHasBall(ref input);
                    break;
                case AgentState.TEAM_HAS_BALL:
                    doOffense(ref input);
                    clearShootingSpot();
                    break;
                case AgentState.OPP_HAS_BALL:
                    doDefense(ref input);
                    clearShootingSpot();
                    break;
            }

            // Picks a new offensive play when the team has just gained the ball or when a set
            // _offensivePlayOver time has passed (-1 means no timer). "Just gained" compares this
            // frame's state with the previous _state, so this must run before _state is
            // overwritten below.
            if ((state == AgentState.TEAM_HAS_BALL && _state != AgentState.TEAM_HAS_BALL) || (_offensivePlayOver > -1L && _offensivePlayOver <= TimeHelper.getElapsedAltMillis()))
            {
                setOffensiveState(pickOffensivePlay());
            }


            _state = state;
            _prevZone = _currZone;


            return input;
        }

        protected override void doBallFree(ref InputState input)
        {
            // The default threshold of 20 applies while marking or repositioning; it drops to 8
            // when going for the ball or a pass.
            float speedBoostThreshold = 20f;
            Player playerInEndZone = getGameInstance().getPlayerInEndzone(1 - _player.Team);
            bool pEndZoneTarget = false;
            // When a touchdown pass is in the air toward an opponent in the end zone, skill above
            // POOR marks that receiver instead of chasing the ball.
            if (playerInEndZone != null && _skill > AgentSkill.POOR && getGameInstance().isTDPassInAir(1 - _player.Team))
            {
                _targetPlayer = playerInEndZone;
                pEndZoneTarget = true;
            }
            else if (!_player.PassedTo)
            {
                FreeBallJudgement judgment = getFreeBallJudgement();

                if (judgment == FreeBallJudgement.GET_BALL)
                {
                    // Runs to the ball's actual spot, clamped to X within ±274 and Z within ±464.
                    _target = new Vector3(MathHelper.Clamp(_player.Ball.getActualBallPosition().X, -274f, 274f),
                                          0, MathHelper.Clamp(_player.Ball.getActualBallPosition().Z, -464f, 464f));

                    speedBoostThreshold = PALYER_SPEED_BOOST_THRESHOLD_FREEBALL;
                }
                else if (judgment == FreeBallJudgement.OPPONENT || _player.isBallInZone(_player.Team))
                {
                    _target = getDefensiveSpot();
                }
                else {
                    _target = getOffensiveSpot();
                }
            }
            else {
                // Once passed to, the player runs to the pass target instead of judging the free
                // ball.
                _target = _player.PassTarget;
                speedBoostThreshold = PALYER_SPEED_BOOST_THRESHOLD_FREEBALL;

            }

            input.Direction = runToTarget(speedBoostThreshold);

            // Checks only while marking the end-zone receiver and getDefendAction says CHECK;
            // Check is cleared in every other case.
            if (pEndZoneTarget && getDefendAction() == DefendAction.CHECK)
            {
                input.Check = true;
            }
            else {
                input.Check = false;
            }

        }

        /// <summary>
        /// Supports a teammate's possession. mod is an 88-unit Z offset, flipped to -88 for the
        /// north-side team. In a stoppage it is tripled to 264 when the carrier's X is within ±310,
        /// and the target becomes the carrier's Z plus that offset on the centre line.
        /// </summary>
        protected override void doOffense(ref InputState input)
        {
            GameInstance gi = getGameInstance();
            Player ballCarrier = gi.getPrevBallCarrier(getReactionTime());
            Vector3 mod = new Vector3(0, 0, 88);

            if (gi.isNorthSide(_player.Team))
            {
                mod.Z = -mod.Z;
            }

            if (OffState == OffensiveState.STOPPAGE)
            {
                if (ballCarrier != null && Math.Abs(ballCarrier.Position.X) < 310.00f) mod *= 3;

                if (ballCarrier != null)
                {
                    _target = new Vector3(0, 0, ballCarrier.Position.Z + mod.Z);
                    input.Direction = runToTarget(PALYER_SPEED_BOOST_THRESHOLD_HASBALL);
                }

                // Keeps the target inside the offense sideline buffer; this runs even without a
                // carrier, in which case the previous _target is clamped.
                _target = getSidelineBufferClampedPosition(_target, OFFENSE_SIDELINE_BUFFER);
            }
            else {
                //teammate gets behind defense during TD pass.
                if (ballCarrier != null && ballCarrier.Agent.Play == BallPlay.THROW_TD &&
                    ballCarrier.Team == _player.Team && !getGameInstance().isBallInEitherZone())
                {
                    // During a teammate's touchdown throw outside both zones, the sweeper marks
                    // the opponent nearest the carrier. It checks only if the game's hit target
                    // for this player is that opponent and getDefendAction is not NONE.
                    _targetPlayer = getGameInstance().getClosestPlayer(1 - _player.Team, ballCarrier.Position, true);

                    input.Direction = runToTarget(PALYER_SPEED_BOOST_THRESHOLD_HASBALL);

                    //check the player if the target was kinda checked
                    if (getGameInstance().getTargetForHit(_player) == _targetPlayer)
                    {
                        DefendAction action = getDefendAction();

                        if (action != DefendAction.NONE)
                        {
                            input.Check = true;
                        }
                    }
                }
                //offense with the puck
                else if (_player.isBallInZone(1 - _player.Team))
                {
                    base.doOffense(ref input);
                }
                else if (ballCarrier != null && ballCarrier.Team == _player.Team)
                {
                    // Follows the carrier at the mod offset, with Z held within ±288 and X at half
                    // the carrier's X. For a team not on the north side, a carrier at X = 100, Z =
                    // 50 gives X = 50, Z = 138.
                    _target = ballCarrier.Position + mod;
                    _target.Z = MathHelper.Clamp(_target.Z, -288f, 288f);
                    _target.X = ballCarrier.Position.X / 2;
                    //head towards him
                    input.Direction = runToTarget(PALYER_SPEED_BOOST_THRESHOLD_HASBALL);
                }
            }
        }

        /// <summary>
        /// Sets only the target, using SW_NORMAL_DEF_POS as the depth and clamping to the defense
        /// sideline buffer; it does not fill input.
        /// </summary>
        protected override void doStoppageDefense(ref InputState input)
        {
            _target = getSidelineBufferClampedPosition(getAdjustedPosition(new Vector3(0, 0, SW_NORMAL_DEF_POS)), DEFENSE_SIDELINE_BUFFER);
        }

        protected override void doHasBall(ref InputState input)
        {
            // isAnyTeammateOpen may return null; both the run target and the pass decision depend
            // on it.
            Player open = isAnyTeammateOpen();

            // With no open teammate, the carrier advances to a fallback spot. In its own zone that
            // is depth 100 keeping its X; in the zone of team 1 - Team it is centre at depth -120;
            // elsewhere it is depth -100 keeping its X.
            if (_player.isBallInZone(_player.Team))
            {
                if (open != null)
                {
                    _target = open.Position;
                }
                else {
                    _target = getAdjustedPosition(new Vector3(_player.Position.X, 0, 100f));
                }
            }
            else if (_player.isBallInZone(1 - _player.Team))
            {
                if (open != null)
                {
                    _target = open.Position;
                }
                else {
                    _target = getAdjustedPosition(new Vector3(0, 0, -120f));
                }
            }
            else
            {
                if (open != null)
                {
                    _target = open.Position;
                }
                else {
                    _target = getAdjustedPosition(new Vector3(_player.Position.X, 0, -100f));
                }
            }

            // Passes only when getAngleDifference to the open teammate is within
            // PASS_ANGLE_TOLERANCE either way.
            if (open != null && Math.Abs(getAngleDifference(open.Position)) < PASS_ANGLE_TOLERANCE)
            {
                input.PassSwitch = true;
            }

            input.Direction = runToTarget(PALYER_SPEED_BOOST_THRESHOLD_HASBALL);
        }

        protected override void doDefense(ref InputState input)
        {
            // A player returned for the defensive spot becomes the mark, and _target is left
            // unchanged.
            Player t = getTargetPlayer(getDefensiveSpot());

            //got a direct player to attack
            if (t != null)
            {
                _targetPlayer = t;
                setDefensiveState(DefensiveState.GUARDING_OPPONENT);
            }
            //sit back in the defensive zone
            else if (_player.isBallInZone(_player.Team))
            {
                // In its own zone the sweeper holds the defensive depth and shifts sideways by
                // half the ball's X, limited to ±26; a ball at X = 80 gives 26.
                _target = getDefensiveSpot();
                _target.X = MathHelper.Clamp(_player.Ball.getActualBallPosition().X / 2, -26f, 26f);

                //set new attributes
                setDefensiveState(DefensiveState.ZONE);
            }
            //handle more like the grinder.
            else {

                float sweeperDefenseDistance;

                // Outside its own zone the sweeper trails the ball along Z by 150 under ATTACK or
                // 200 otherwise, with the sign flipped for the north side. A ball at Z = 50, off
                // the north side with the normal strategy, gives Z = 250. During a stoppage that Z
                // is held within ±100.
                if (getStrategy() == Strategy.ATTACK)
                {
                    sweeperDefenseDistance = SW_TRAIL_BALL_DEF_DIST_ATTACK;
                }
                else {
                    sweeperDefenseDistance = SW_TRAIL_BALL_DEF_DIST_NORMAL;
                }

                if (getGameInstance().isNorthSide(_player.Team))
                {
                    sweeperDefenseDistance = -sweeperDefenseDistance;
                }

                _target = new Vector3(_player.Ball.Position.X / 2, 0, _player.Ball.Position.Z + sweeperDefenseDistance);

                if (getGameInstance().State == GameState.STOPPAGE)
                {
                    _target.Z = MathHelper.Clamp(_target.Z, -100f, 100f);
                }
            }

            // Check is set only on a CHECK defend action.
            input.Direction = runToTarget(20f);
            if (getDefendAction() == DefendAction.CHECK)
            {
                input.Check = true;
            }
            else {
                input.Check = false;
            }
        }
    }
}
