/*
 * Drives a computer-controlled center player each frame by choosing a target spot from the game
 * situation and turning it into an InputState. getInput asks getAgentState for the situation and
 * dispatches to the ball-free, has-ball, offense or defense routines. Those routines set the
 * inherited _target (and sometimes _targetPlayer) and call runToTarget to produce a direction.
 * Afterwards getInput may re-pick the offensive play, then stores this frame's state and zone so
 * the next call can detect changes. getDefensiveSpot and getOffensiveSpot supply the positions
 * that the defense, offense and free-ball logic steer toward.
 */
using Microsoft.Xna.Framework;
using PlatformUtil;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.GameObjects;

namespace Quickball.AI
{
    /// <summary>
    /// Agent subclass that controls defensive AI.
    /// </summary>
    public class CenterAgent : PlayerAgent
    {
        public CenterAgent(Player player, AgentSkill skill, bool isHumanTeammate) :
            base(player, skill, isHumanTeammate) { }

        public override InputState getInput()
        {
            InputState input = new InputState();

            GameInstance game = getGameInstance();

            // update the current zone
            _currZone = game.getZone(_player.Team, _player.Position.Z);
            // Cleared every frame so that only the routine running this frame can name a player to
            // target; getDefensiveSpot sets it only when _conservativeDefense is false.
            _targetPlayer = null;

            AgentState state = getAgentState();

            // call the specialized subroutines
            switch (state)
            {
                case AgentState.BALL_FREE:
                    // With the ball free, live play goes to doBallFree and a stoppage uses
                    // defensive positioning; in any other game state this case sets no direction.
                    if (game.State == GameState.IN_GAME)
                    {
                        doBallFree(ref input);
                    }
                    else if (game.State == GameState.STOPPAGE)
                    {
                        doDefense(ref input);
                    }
                    // The shooting spot is cleared in every state except HAS_BALL, so it survives
                    // only while this player carries the ball.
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

            // revalidate whether or not the player is the proper breakout man or not
            if (state == AgentState.TEAM_HAS_BALL && _state != AgentState.TEAM_HAS_BALL ||
                (_offensivePlayOver > -1 && _offensivePlayOver <= TimeHelper.getElapsedAltMillis()))
            {
                // Reached when the team has just gained the ball (the previous frame's _state
                // differs) or when a timed play has expired (_offensivePlayOver is set and the
                // clock has reached it); the ball carrier keeps its current play.
                if (!_player.HasBall)
                {
                    // determine if coming from the back is the best play at the time
                    setOffensiveState(pickOffensivePlay());
                }
            }

            // These must be written after the check above, which compares the new state against
            // last frame's _state.
            _state = state;
            _prevZone = _currZone;

            return input;
        }

        protected override void doStoppageDefense(ref InputState input)
        {
            GameInstance game = getGameInstance();
            // Mirrors the opponent whose FieldPosition matches this player's; 1 - _player.Team
            // selects the opposing side.
            Player ballCarrier = game.getPlayer(1 - _player.Team, _player.FieldPosition);
            Vector3 guardingPos = getGuardingPosition(ballCarrier, 80, true);
            // The guarding spot is pulled in by DEFENSE_SIDELINE_BUFFER before becoming the run
            // target, so the player is never sent out to the sideline.
            _target = getSidelineBufferClampedPosition(guardingPos, DEFENSE_SIDELINE_BUFFER);
            input.Direction = runToTarget(20);
        }

        /// <summary>
        /// Get the spot to defend.
        /// </summary>
        protected override Vector3 getDefensiveSpot()
        {
            GameInstance game = _player.QuickballGame.GameInstance;

            // first, check for teammates
            Player teammateBeaten = isTeammateBeaten();
            // Priority order: a beaten teammate's man first, then the sweeper case, then the
            // opposing ball carrier.
            if (teammateBeaten != null)
            {
                Vector3 spot = getGuardingPosition(teammateBeaten);
                if (!_conservativeDefense)
                {
                    _targetPlayer = teammateBeaten;
                }
                return spot;
            }
            // then check for goalie out of net
            Player ballCarrier = game.getPlayer(1 - _player.Team, _player.FieldPosition);
            // special judgements for the goalie
            if (getTargetPlayer(getAdjustedPosition(GOAL_AREA_CENTER)) == ballCarrier &&
                System.Math.Abs(ballCarrier.Position.Z) - System.Math.Abs(_player.Position.Z) > 0)
            {
                // look at the defender to guard
                Player defender = game.getPlayer(1 - _player.Team, GameInstance.POS_SWEEPER);
                // Reached when getTargetPlayer for the adjusted goal-area center returns the ball
                // carrier and the carrier's |Z| exceeds this player's; the center then covers the
                // opposing sweeper instead.
                Vector3 guardingPos = getGuardingPosition(defender);
                if (!_conservativeDefense)
                {
                    _targetPlayer = defender;
                }
                return guardingPos;
            }
            else
            {
                // Default case: mark the opposing ball carrier directly.
                Vector3 guardingPos = getGuardingPosition(ballCarrier);
                if (!_conservativeDefense)
                {
                    _targetPlayer = ballCarrier;
                }
                return guardingPos;
            }
        }

        protected override void doOffense(ref InputState input)
        {
            // The branches are tried in priority order, and each early branch returns, so exactly
            // one of them sets the target.
            if (OffState == OffensiveState.STOPPAGE)
            {
                Player lastBallCarrier = getGameInstance().getPrevBallCarrier(getReactionTime());
                if (lastBallCarrier != null)
                {
                    // The stoppage spot follows the previous carrier: if |X| > 310 the X is scaled
                    // to 70% (X=400 gives 280), otherwise Z is scaled to 80% (Z=300 gives 240); Y
                    // is zeroed.
                    if (System.Math.Abs(lastBallCarrier.Position.X) > 310)
                    {
                        _target = new Vector3(lastBallCarrier.Position.X * 0.7f, 0, lastBallCarrier.Position.Z);
                    }
                    else
                    {
                        _target = new Vector3(lastBallCarrier.Position.X, 0, lastBallCarrier.Position.Z * .8f);
                    }
                    _target = getSidelineBufferClampedPosition(_target, OFFENSE_SIDELINE_BUFFER);
                    input.Direction = runToTarget(20);
                }
                return;
            }
            else if (_player.RunEndzone)
            {
                // The adjusted end-zone spot has its X sign flipped whenever the ball's X is
                // positive.
                _target = getAdjustedPosition(new Vector3(-66, 0, -440));
                if (_player.Ball.Position.X > 0)
                {
                    _target.X = -_target.X;
                }
                input.Direction = runToTarget(20);
                return;
            }
            // if the net is empty, retreat to the net (and then attempt shot on net)
            else if (isShootingRetreatTime())
            {
                _target = getAdjustedPosition(GameInstance.GOALLINE_CENTER);
                input.Direction = runToTarget(20);
                return;
            }
            else if (_player.isBallInZone(1 - _player.Team))
            {
                // When isBallInZone reports the opposing team's zone, the base-class offense takes
                // over.
                base.doOffense(ref input);
                return;
            }
            // if I'm not already in the zone, support when possible
            GameInstance game = getGameInstance();
            Player prevBallCarrier = game.getPrevBallCarrier(getReactionTime());
            if (prevBallCarrier.Team == _player.Team)
            {
                // The support spot sits 50 units across from the carrier and
                // getBreakoutLeadDistance ahead in Z, with Z flipped for a north-side team.
                // Example: carrier at (100,0,0), lead 80, south side gives offset (-50,0,-80) and
                // target (50,0,-80).
                Vector3 displacementSpot = new Vector3(50, 0, -getBreakoutLeadDistance());
                if (prevBallCarrier.Position.X > 0)
                {
                    displacementSpot.X = -50;
                }
                if (game.isNorthSide(_player.Team))
                {
                    displacementSpot.Z = -displacementSpot.Z;
                }
                _target = prevBallCarrier.Position + displacementSpot;
                // check to see if there is a free lane of traffic ahead of the breakout man
                if (!isPlayerOpen(prevBallCarrier))
                {
                    // When the carrier has no open lane and this player is the carrier's closest
                    // teammate, the target moves to X=0.
                    if (game.getClosestPlayer(_player.Team, prevBallCarrier.Position, true) as Player == _player)
                    {
                        _target.X = 0;
                    }
                }
                input.Direction = runToTarget(20);
            }
        }

        public override Vector3 getOffensiveSpot()
        {
            GameInstance game = getGameInstance();

            // Checked in order: SCORE state, then RunEndzone (X of ±50 on the player's current
            // side, Z 440), then strategy depth: ATTACK -300, NORMAL -260, DEFEND -220, each
            // passed through getAdjustedPosition.
            if (game.State == GameState.SCORE)
            {
                return getAdjustedPosition(new Vector3(0, 0, 200));
            }
            else if (_player.RunEndzone)
            {
                if (_player.Position.X > 0)
                {
                    return getAdjustedPosition(new Vector3(50, 0, 440));
                }
                return getAdjustedPosition(new Vector3(-50, 0, 440));
            }
            switch (getStrategy())
            {
                case Strategy.ATTACK:
                    return getAdjustedPosition(new Vector3(0, 0, -300));
                case Strategy.DEFEND:
                    return getAdjustedPosition(new Vector3(0, 0, -220));
                case Strategy.NORMAL:
                default:
                    return getAdjustedPosition(new Vector3(0, 0, -260));
            }
        }

        protected override void doBallFree(ref InputState input)
        {
            // Default arrival tolerance; it is tightened to 8 when chasing the ball or a pass
            // target.
            float tolerance = 20;
            if (isShootingRetreatTime())
            {
                _target = getAdjustedPosition(GameInstance.GOALLINE_CENTER);
            }
            else if (!_player.PassedTo && !_player.RunEndzone)
            {
                FreeBallJudgement judgement = getFreeBallJudgement();
                switch (judgement)
                {
                    case FreeBallJudgement.GET_BALL:
                        // The chase target is the ball's actual position clamped to X in [-274,
                        // 274] and Z in [-464, 464]; a ball at X=300 gives a target X of 274.
                        _target = new Vector3(MathHelper.Clamp(_player.Ball.getActualBallPosition().X, -274, 274), 0,
                                              MathHelper.Clamp(_player.Ball.getActualBallPosition().Z, -464, 464));
                        tolerance = 8;
                        break;
                    default:
                        {
                            GameInstance game = getGameInstance();
                            Player oppGoalie = game.Players[1 - _player.Team, GameInstance.POS_GOALIE];
                            // opposing goalie shooting retreat does not apply if the other team is defensive 
                            if (oppGoalie.Source == PlayerSource.AI && oppGoalie.Agent.isShootingRetreatTime() && 
                                game.Teams[_player.Team].Strategy != Strategy.DEFEND)
                            {
                                // While an AI opposing goalie is in shooting retreat and this team
                                // is not on DEFEND, the target is a fixed point at Z=-24 (or +24
                                // for the north side). This point is not passed through
                                // getAdjustedPosition.
                                int goalZ = -24;
                                if (game.isNorthSide(_player.Team))
                                {
                                    goalZ = 24;
                                }
                                _target = new Vector3(0, 0, goalZ);
                            }
                            else if (judgement == FreeBallJudgement.OPPONENT || _player.isBallInZone(_player.Team))
                            {
                                // The defensive spot is used on an OPPONENT judgement or when the
                                // ball is in this team's zone; otherwise the offensive spot is
                                // used.
                                _target = getDefensiveSpot();
                            }
                            else
                            {
                                _target = getOffensiveSpot();
                            }
                            break;
                        }
                }
            }
            else if (_player.RunEndzone)
            {
                // Depth comes from the adjusted end-zone spot, but X is then overwritten to track
                // the ball's actual X.
                _target = getAdjustedPosition(new Vector3(-54, 0, -440));
                _target.X = _player.Ball.getActualBallPosition().X;
                // Jump when the ball is deeper than |Z| 374 and higher than the player's height
                // times CATCH_TD_JUMP_HEIGHT_FACTOR; otherwise check if threatened.
                if (System.Math.Abs(_player.Ball.Position.Z) > 374 && _player.Ball.Position.Y > _player.Info.Attributes.Height * CATCH_TD_JUMP_HEIGHT_FACTOR)
                {
                    input.Jump = true;
                }
                else if (isThreatened())
                {
                    input.Check = true;
                }
            }
            else
            {
                // A player who has been passed to runs to the pass target with the tight tolerance
                // of 8.
                _target = _player.PassTarget;
                tolerance = 8;
            }
            input.Direction = runToTarget(tolerance);
        }
    }
}
