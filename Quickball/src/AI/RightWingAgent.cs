/*
 * Per-frame AI controller for the player in team slot 3, which turns game state into an
 * InputState. getInput sorts the frame by who has the ball and calls doBallFree, doHasBall,
 * doOffense or doDefense. Each handler sets _target and steers with runToTarget, using a stopping
 * tolerance. getOffensiveSpot and getDefensiveSpot supply the positions those handlers aim at;
 * getDefensiveSpot may also set _targetPlayer, which getInput clears at the start of every call.
 * After dispatch, getInput may pick a new offensive play, then saves _state and _prevZone so the
 * next frame can compare against them.
 */
using System;
using PlatformUtil;
using Microsoft.Xna.Framework;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.GameObjects;

using TimeHelper = PlatformUtil.TimeHelper;

namespace Quickball.AI {
    public class RightWingAgent : PlayerAgent {
        private const float RW_ATTACK_OFF_POS = .65f;
        private const float RW_NORMAL_OFF_POS = .55f;
        private const float RW_DEFEND_OFF_POS = .42f;

        public RightWingAgent(Player player, AgentSkill skill, bool isHumanTeammate)
            : base(player, skill, isHumanTeammate) {
        }

        /// <summary>
        /// If isTeammateBeaten returns a player, guards that player; otherwise guards the opponent
        /// in slot 3. 1 - Team swaps team 0 and team 1. _targetPlayer is set only when
        /// _conservativeDefense is false, so in conservative mode the guard position is returned
        /// with no player marked.
        /// </summary>
        protected override Microsoft.Xna.Framework.Vector3 getDefensiveSpot() {
            GameInstance gi = _player.QuickballGame.GameInstance;
            Microsoft.Xna.Framework.Vector3 target;
            Player teammateBeaten = isTeammateBeaten();
            if (null != teammateBeaten) {
                target = getGuardingPosition(teammateBeaten);
                if (!_conservativeDefense) {
                    _targetPlayer = teammateBeaten;
                }
            }
            else {
                Player opp = gi.getPlayer(1 - _player.Team, 3);
                target = getGuardingPosition(opp);
                if (!_conservativeDefense) {
                    _targetPlayer = opp;
                }
            }

            return target;
        }

        public override Microsoft.Xna.Framework.Vector3 getOffensiveSpot() {
            GameInstance gi = this.getGameInstance();

            if (getGameInstance().State == GameState.SCORE) {
                return getAdjustedPosition(new Vector3(124f, 0f, 280f));
            }
            else if (_player.RunEndzone) {
                // Keeps the player on the side of x it already occupies; an x of exactly 0 goes to
                // the -50 spot.
                if (_player.Position.X > 0) {
                    return getAdjustedPosition(new Vector3(50f, 0f, 440f));
                }
                else {
                    return getAdjustedPosition(new Vector3(-50f, 0f, 440f));
                }
            }
            else if (gi.isBallInZone(1 - _player.Team)
                    && isOppositeSideFromBallCarrier() && null == getTeammateRunningPlay(OffensiveState.CRASH_GOAL)) {
                // Crashes the goal only when no player of either team is within 20 of the adjusted
                // top-of-crease point.
                if (!gi.isPlayerCloseToPosition(_player.Team, getAdjustedPosition(-TOP_OF_CREASE), 20f, true)
                        && !gi.isPlayerCloseToPosition(1 - _player.Team, getAdjustedPosition(-TOP_OF_CREASE), 20f, true)) {
                    setOffensiveState(OffensiveState.CRASH_GOAL);
                    return getAdjustedPosition(-TOP_OF_CREASE);
                }
                Player prevBallCarrier = gi.getPrevBallCarrier(getReactionTime());
                // Second crash case: the recent ball carrier is more than 90 from center in x and
                // getDefendersBack returns exactly 1.
                if (null != prevBallCarrier && Math.Abs(prevBallCarrier.Position.X) > 90f && getDefendersBack() == 1) {
                    setOffensiveState(OffensiveState.CRASH_GOAL);
                    return getAdjustedPosition(-TOP_OF_CREASE);
                }
            }

            // Fallback depth by team strategy: z of -325 for ATTACK, -210 for DEFEND, -275
            // otherwise, before adjustment.
            switch (getStrategy()) {
                case Strategy.ATTACK:
                    return getAdjustedPosition(new Vector3(WING_DEFAULT_X_COORD, 0f, -325f));
                case Strategy.DEFEND:
                    return getAdjustedPosition(new Vector3(WING_DEFAULT_X_COORD, 0f, -210f));
                default:
                    return getAdjustedPosition(new Vector3(WING_DEFAULT_X_COORD, 0f, -275f));
            }
        }

        public override Quickball.FieldObjects.PlayerObjects.InputState getInput() {
            InputState input = new InputState();

            GameInstance gi = this.getGameInstance();
            // The zone is recomputed each frame; _targetPlayer is cleared so only handlers that
            // run this frame can set it.
            _currZone = gi.getZone(_player.Team, _player.Position.Z);
            _targetPlayer = null;

            AgentState currState = getAgentState();

            switch (currState) {
                case AgentState.BALL_FREE:
                    // A free ball is chased only during IN_GAME; during STOPPAGE the player
                    // defends, and in any other game state no direction is set.
                    if (gi.State == GameState.IN_GAME) {
                        doBallFree(ref input);
                    }
                    else if (gi.State == GameState.STOPPAGE) {
                        doDefense(ref input);
                    }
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

            // A new play is picked when the team has just gained the ball (the previous frame's
            // _state differs) or when a set _offensivePlayOver time (above -1) has been reached.
            // It is skipped while this player holds the ball.
            if ((currState == AgentState.TEAM_HAS_BALL && _state != AgentState.TEAM_HAS_BALL) ||
                (_offensivePlayOver > -1 && _offensivePlayOver <= TimeHelper.getElapsedAltMillis())) {
                if (!_player.HasBall) {
                    this.setOffensiveState(pickOffensivePlay());
                }
            }

            // Must come after the check above, which compares against the previous frame's state.
            _state = currState;
            _prevZone = _currZone;
            return input;
        }

        protected override void doBallFree(ref InputState input) {
            // Default stopping tolerance is 20; the ball and pass-target cases tighten it to 8.
            float tol = 20f;
            if (isShootingRetreatTime()) {
                _target = getAdjustedPosition(GameInstance.GOALLINE_CENTER);
            }
            else if (!_player.PassedTo && !_player.RunEndzone) {
                FreeBallJudgement judgment = getFreeBallJudgement();
                if (judgment == FreeBallJudgement.GET_BALL) {
                    // Aims at the ball's ground position, clamped to x in ±274 and z in ±464; a
                    // ball at x 300, z -500 gives a target of (274, 0, -464).
                    _target =
                        new Vector3(
                            MathHelper.Clamp(_player.Ball.getActualBallPosition().X, -274f, 274f),
                            0f,
                            MathHelper.Clamp(_player.Ball.getActualBallPosition().Z, -464f, 464f));
                    tol = 8f;
                }
                else {
                    GameInstance gi = getGameInstance();
                    // The opposing slot-3 player. If it is AI-controlled and in its
                    // shooting-retreat window, and this team is not defending, this player moves
                    // to a point 24 from center along z. The sign of z comes from isNorthSide.
                    Player wing = gi.Players[1 - _player.Team, 3];
                    if (wing.Source == PlayerSource.AI && wing.Agent.isShootingRetreatTime() &&
                        gi.Teams[_player.Team].Strategy != Strategy.DEFEND) {
                        int z = -24;
                        if (gi.isNorthSide(_player.Team)) {
                            z = 24;
                        }
                        _target = new Microsoft.Xna.Framework.Vector3(0, 0, z);
                    }
                    else if (judgment == FreeBallJudgement.OPPONENT || _player.isBallInZone(_player.Team)) {
                        _target = getDefensiveSpot();
                    }
                    else {
                        _target = getOffensiveSpot();
                    }
                }
            }
            else if (_player.RunEndzone) {
                // Depth comes from the adjusted endzone point, while x follows the ball.
                _target = getAdjustedPosition(new Vector3(-54, 0, -440));
                _target.X = _player.Ball.getActualBallPosition().X;
                // go up and get it
                if (Math.Abs(_player.Ball.Position.Z) > 374f && _player.Ball.Position.Y >
                        _player.Info.Attributes.Height * CATCH_TD_JUMP_HEIGHT_FACTOR) {
                    // Jumps only when the ball is deeper than 374 in z and higher than the
                    // player's height times CATCH_TD_JUMP_HEIGHT_FACTOR; otherwise it checks if
                    // threatened.
                    input.Jump = true;
                }
                else if (isThreatened()) {
                    input.Check = true;
                }
            }
            else {
                _target = _player.PassTarget;
                tol = 8f;
            }
            input.Direction = runToTarget(tol);
        }

        protected override void doStoppageDefense(ref InputState input) {
            GameInstance gi = getGameInstance();
            Player opp = gi.getPlayer(1 - _player.Team, 3);
            // Guards the opposing slot-3 player using the 80 and true arguments, then keeps the
            // point within DEFENSE_SIDELINE_BUFFER of the sideline.
            Vector3 marker = getGuardingPosition(opp, 80f, true);
            _target = getSidelineBufferClampedPosition(marker, DEFENSE_SIDELINE_BUFFER);
            input.Direction = runToTarget(20f);
        }

        protected override void doOffense(ref InputState input) {
            if (this.OffState == OffensiveState.STOPPAGE) {
                GameInstance gi = getGameInstance();
                Player ballCarrier = gi.getPrevBallCarrier(getReactionTime());
                // The sign of this offset depends on the team's side. It shifts z in the first
                // branch and x in the second.
                float xDelta = gi.isNorthSide(_player.Team) ? -80f : 80f;
                if (null != ballCarrier) {
                    // A carrier wider than 310 gives a target at 70% of its x and offset in z; a
                    // south-side carrier at (320, 0, 100) gives (224, 0, 180). With no recent
                    // carrier, no direction is set.
                    if (Math.Abs(ballCarrier.Position.X) > 310f) {
                        _target = new Vector3(ballCarrier.Position.X * .7f, 0f, ballCarrier.Position.Z + xDelta);
                    }
                    else if ((gi.isNorthSide(_player.Team) && ballCarrier.Position.X < 0f) ||
                            (!gi.isNorthSide(_player.Team) && ballCarrier.Position.X > 0f)) {
                        _target = new Vector3(ballCarrier.Position.X + xDelta, 0f, ballCarrier.Position.Z * .7f);
                    }
                    else {
                        _target = getAdjustedPosition(new Vector3(0f, 0f, 300f));
                    }

                    _target = this.getSidelineBufferClampedPosition(_target, OFFENSE_SIDELINE_BUFFER);
                    input.Direction = runToTarget(20f);
                }
            }
            else if (_player.RunEndzone) {
                _target = getAdjustedPosition(new Vector3(-42f, 0, -440));
                // The adjusted x is negated when the ball is on positive x.
                if (_player.Ball.Position.X > 0) {
                    _target.X = -_target.X;
                }
                input.Direction = runToTarget(20f);
            }
            else if (isShootingRetreatTime()) {
                _target = getAdjustedPosition(GameInstance.GOALLINE_CENTER);
                input.Direction = runToTarget(20f);
            }
            else if (_player.isBallInZone(1 - _player.Team)) {
                base.doOffense(ref input);
            }
            else {
                GameInstance gi = getGameInstance();
                Player ballCarrier = gi.getPrevBallCarrier(getReactionTime());
                // If the recent carrier is an opponent, the method returns with no direction set.
                if (ballCarrier.Team != _player.Team) {
                    return;
                }
                else {
                    // Breakout lead point: 80 across and the lead distance ahead of the carrier.
                    Vector3 breakoutV = new Vector3(80f, 0, -getBreakoutLeadDistance());
                    bool northSide = gi.isNorthSide(_player.Team);
                    if ((northSide && _player.Position.X > ballCarrier.Position.X) ||
                            (!northSide && _player.Position.X < ballCarrier.Position.X)) {
                        // When this player is past the carrier in x in the team's direction, the
                        // point widens to 112 across and shrinks to 0.8 of the lead.
                        breakoutV.X *= 1.4f;
                        breakoutV.Z *= .8f;
                    }
                    // North-side teams mirror both axes of the offset.
                    if (gi.isNorthSide(_player.Team)) {
                        breakoutV.X = -breakoutV.X;
                        breakoutV.Z = -breakoutV.Z;
                    }
                    _target = ballCarrier.Position + breakoutV;
                    // If the carrier is not open and this player is its closest teammate, x is set
                    // to 0 so the player cuts to the middle.
                    if (!this.isPlayerOpen(ballCarrier) &&
                            gi.getClosestPlayer(_player.Team, ballCarrier.Position, true) == _player) {
                        _target.X = 0;
                    }
                    input.Direction = runToTarget(20f);
                }
            }
        }
    }
}
