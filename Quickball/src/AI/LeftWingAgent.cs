/*
 * Drives a computer-controlled left wing. Each frame, getInput reads the agent's possession state
 * and passes control to doBallFree, doHasBall, doOffense or doDefense. Those handlers set _target,
 * and runToTarget turns it into the Direction of the returned InputState. getDefensiveSpot and
 * getOffensiveSpot choose the positions that doBallFree falls back on. Fixed field coordinates go
 * through getAdjustedPosition, and 1 - _player.Team is the other team's index. _targetPlayer is
 * cleared at the start of getInput and set again by the defensive choices.
 */
using System;
using Microsoft.Xna.Framework;


using PlatformUtil;

using Quickball.FieldObjects.PlayerObjects;
using Quickball.FieldObjects;
using Quickball.GameObjects;


namespace Quickball.AI {
    public class LeftWingAgent : PlayerAgent {

        private const float LW_ATTACK_OFF_POS = 0.65f;
        private const float LW_NORMAL_OFF_POS = 0.55f; 
        private const float LW_DEFEND_OFF_POS = 0.42f;

        public LeftWingAgent( Player player, AgentSkill skill, bool isHumanTeammate )
            : base( player, skill, isHumanTeammate ) {

        }


        /// <summary>
        /// Picks a guarding position in priority order. First, an opponent standing in the endzone,
        /// unless the ball is in this team's own zone. Next, the player returned by
        /// isTeammateBeaten. Last, the opponent in slot 4. The first case always sets
        /// _targetPlayer; the other two set it only when _conservativeDefense is false, but still
        /// return the guarding position.
        /// </summary>
        protected override Vector3 getDefensiveSpot() {
            GameInstance gameInstance = _player.QuickballGame.GameInstance;

            Player player = gameInstance.getPlayerInEndzone( 1 - _player.Team );
            if( player != null && !_player.isBallInZone( _player.Team ) ) {
                _targetPlayer = player;
                return getGuardingPosition( player );
            }

 

            player = isTeammateBeaten();
            if( player != null ) {
                Vector3 beaten = getGuardingPosition( player );

                if( !_conservativeDefense ) {
                    _targetPlayer = player;
                }
                return beaten;
            }

            player = gameInstance.getPlayer( 1 - _player.Team, 4 );

            Vector3 guardOpp = getGuardingPosition( player );

            if( !_conservativeDefense ) {
                _targetPlayer = player;
            }
            return guardOpp;



        }


        /// <summary>
        /// The checks are ordered so that the score state and endzone runs override everything
        /// else. The crease and strategy spots are only reached during normal play.
        /// </summary>
        public override Vector3 getOffensiveSpot() {
            GameInstance gameInstance = getGameInstance();


            if( getGameInstance().State == GameState.SCORE ) {
                return getAdjustedPosition( new Vector3( -124.0f, 0.0f, 280.0f ) );
            }

            // Mirrors the endzone spot to whichever half of the width the player is already on.
            // For example, at X = 30 it picks X = 50, and at X = -10 it picks X = -50.
            if( _player.RunEndzone ) {
                if( _player.Position.X > 0 ) {
                    return getAdjustedPosition( new Vector3( 50.0f, 0.0f, 440.0f ) );
                }
                else {
                    return getAdjustedPosition( new Vector3( -50.0f, 0.0f, 440.0f ) );
                }

            }

            // When the ball is in the opponent's zone, the wing is on the far side from the
            // carrier, and no teammate is already running CRASH_GOAL, the wing may fill the top of
            // the crease.
            if( gameInstance.isBallInZone( 1 - _player.Team ) && isOppositeSideFromBallCarrier() && getTeammateRunningPlay( OffensiveState.CRASH_GOAL ) == null ) {

                // The crease is taken when no player from either team is within 20 units of it.
                if( !gameInstance.isPlayerCloseToPosition( _player.Team, getAdjustedPosition( -TOP_OF_CREASE ), 20.0f, true ) &&
                    !gameInstance.isPlayerCloseToPosition( 1 - _player.Team, getAdjustedPosition( -TOP_OF_CREASE ), 20.0f, true ) ) {
                    return getAdjustedPosition( -TOP_OF_CREASE );
                }

                Player prevCarrier = gameInstance.getPrevBallCarrier( getReactionTime() );
                // Even if the crease is occupied, the wing still goes there when the previous
                // carrier is wide (|X| > 90) and getDefendersBack reports exactly one defender
                // back.
                if( prevCarrier != null && Math.Abs( prevCarrier.Position.X ) > 90.0f && getDefendersBack() == 1 ) {
                    return getAdjustedPosition( -TOP_OF_CREASE );
                }
            
            }


            Vector3 spot;
            // The depth follows team strategy at a fixed X of -83.7: ATTACK uses Z -325, NORMAL or
            // any unlisted strategy uses -275, and DEFEND uses the shallower -210.
            switch( getStrategy() ) {
                case Strategy.ATTACK:
                    spot = getAdjustedPosition( new Vector3( -83.700005f, 0.0f, -325.0f ) );
                    break;

                case Strategy.DEFEND:
                    spot = getAdjustedPosition( new Vector3( -83.700005f, 0.0f, -210.0f ) );
                    break;

                case Strategy.NORMAL:
                default:
                    spot = getAdjustedPosition( new Vector3( -83.700005f, 0.0f, -275.0f ) );
                    break;
            }

            return spot;
        }

        public override InputState getInput() {

            InputState input = new InputState();

            GameInstance gameInstance = getGameInstance();
            // _currZone is computed before dispatch so the handlers can read it. It is copied into
            // _prevZone at the end for the next call.
            _currZone = getGameInstance().getZone( _player.Team, _player.Position.Z );

            _targetPlayer = null;

            // Despite its name, prevState holds this call's state. _state still holds the state
            // stored by the previous call until the end of this method.
            AgentState prevState = getAgentState();

            switch( prevState ) {
                case AgentState.BALL_FREE:

                    // A free ball is only chased during IN_GAME. During STOPPAGE the wing defends,
                    // and in any other game state the input is left at its defaults.
                    if( gameInstance.State == GameState.IN_GAME ) {
                        doBallFree( ref input );
                    }
                    else {
                        if( gameInstance.State == GameState.STOPPAGE ) {
                            doDefense( ref input );
                        }
                    }

                    clearShootingSpot();

                    break;

                // This is the only branch that keeps the shooting spot; every other branch clears
                // it.
                case AgentState.HAS_BALL:
                    doHasBall( ref input );
                    break;

                case AgentState.TEAM_HAS_BALL:
                    doOffense( ref input );
                    clearShootingSpot();
                    break;

                case AgentState.OPP_HAS_BALL:
                    doDefense( ref input );
                    clearShootingSpot();
                    break;

            }


            // A new offensive play is picked when the team has just gained the ball (TEAM_HAS_BALL
            // now, but not on the previous call), or when the _offensivePlayOver deadline has
            // passed (-1 disables it). This never happens while this player holds the ball.
            if( ( ( prevState == AgentState.TEAM_HAS_BALL && _state != AgentState.TEAM_HAS_BALL ) ||
                ( _offensivePlayOver > -1 && _offensivePlayOver <= TimeHelper.getElapsedAltMillis() ) ) && !_player.HasBall ) {
                // Pick new offensive plays
                setOffensiveState( pickOffensivePlay() );
            }

            _state = prevState;
            _prevZone = _currZone;


            return input;
        }


        /// <summary>
        /// During a stoppage, the wing guards the opponent in slot 4 using getGuardingPosition's
        /// extra arguments (80 and true). The result is pulled back inside the defensive sideline
        /// buffer.
        /// </summary>
        protected override void doStoppageDefense( ref InputState input ) {
            GameInstance gameInstance = getGameInstance();

            Player freeBallOpp = gameInstance.getPlayer( 1 - _player.Team, 4 );
            Vector3 guardPos = getGuardingPosition( freeBallOpp, 80f, true );

            _target = getSidelineBufferClampedPosition( guardPos, DEFENSE_SIDELINE_BUFFER );
            input.Direction = runToTarget( 20.0f );
        }

        protected override void doOffense( ref InputState input ) {

            // At a stoppage, the wing sets up relative to the previous carrier. If there is no
            // previous carrier, no branch sets Direction and the input stays neutral.
            if( OffState == OffensiveState.STOPPAGE ) {
                GameInstance gameInstance = getGameInstance();

                Player prevCarrier = gameInstance.getPrevBallCarrier( getReactionTime() );

                // xDirection is -80 for the north-side team and 80 for the south-side team, so the
                // offsets below point the same way for either team.
                float xDirection = gameInstance.isNorthSide( _player.Team ) ? -80.0f : 80.0f;


                if( prevCarrier != null ) {
                    // For a carrier near a sideline (|X| > 310), the wing moves 30% in toward the
                    // middle and shifts along Z. Example: north side, carrier at (350, 0, -100)
                    // gives a target of (245, 0, -180).
                    if( Math.Abs( prevCarrier.Position.X ) > 310.0f ) {
                        _target = new Vector3( prevCarrier.Position.X * 0.7f, 0.0f, prevCarrier.Position.Z + xDirection );
                    }
                    else if( ( gameInstance.isNorthSide( _player.Team ) && prevCarrier.Position.X > 0.0f ) || ( !gameInstance.isNorthSide( _player.Team ) && prevCarrier.Position.X < 0.0f ) ) {
                        _target = new Vector3( prevCarrier.Position.X - xDirection, 0.0f, prevCarrier.Position.Z * 0.7f );
                    }
                    else {
                        _target = getAdjustedPosition( new Vector3( 0.0f, 0.0f, 300.0f ) );
                    }

                    _target = getSidelineBufferClampedPosition( _target, OFFENSE_SIDELINE_BUFFER );
                    input.Direction = runToTarget( 20.0f );
                    return;
                }

            }
            else {

                // On an endzone run, the wing heads for the back line on the same side of the
                // width as the ball. The X of the adjusted point is negated when the ball's X is
                // positive.
                if( _player.RunEndzone ) {
                    _target = getAdjustedPosition( new Vector3( -54.0f, 0.0f, -440.0f ) );
                    if( _player.Ball.Position.X > 0 ) {
                        _target.X = -_target.X;
                    }


                    input.Direction = runToTarget( 20.0f );
                    return;
                }


                if( isShootingRetreatTime() ) {
                    _target = getAdjustedPosition( GameInstance.GOALLINE_CENTER );
                    input.Direction = runToTarget( 20.0f );

                    return;
                }

                // Once the ball is in the opponent's zone, positioning is handed to the base
                // class. The breakout logic below only runs outside that zone.
                if( _player.isBallInZone( 1 - _player.Team ) ) {
                    base.doOffense( ref input );
                    return;
                }


                GameInstance gameInstance = getGameInstance();

                Player prevCarrier = gameInstance.getPrevBallCarrier( getReactionTime() );

                // The breakout spot trails the previous carrier by 80 units across and by
                // getBreakoutLeadDistance along the field.
                Vector3 targetDisplacementBase = new Vector3( -80.0f, 0, -getBreakoutLeadDistance() );

                bool northSide = gameInstance.isNorthSide( _player.Team );

                // If the wing is on the far side of the carrier for its field direction, the spot
                // goes 1.4 times wider and 0.8 times as deep. Example: on the south side with a
                // lead of 100 and the wing at lower X than the carrier, the offset is (-112, 0,
                // -80). A carrier at (20, 0, 50) then gives a target of (-92, 0, -30).
                if( ( northSide && _player.Position.X > prevCarrier.Position.X ) || ( !northSide && _player.Position.X < prevCarrier.Position.X ) ) {
                    targetDisplacementBase.X *= 1.4f;
                    targetDisplacementBase.Z *= 0.8f;
                }


                if( northSide ) {
                    // If on north side, flip numbers
                    targetDisplacementBase.X = -targetDisplacementBase.X;
                    targetDisplacementBase.Z = -targetDisplacementBase.Z;
                }


                _target = prevCarrier.Position + targetDisplacementBase;

                // When the carrier is covered and this wing is the teammate closest to the
                // carrier, it cuts to the centre line (X = 0) instead of staying wide.
                if( !isPlayerOpen( prevCarrier ) && gameInstance.getClosestPlayer( _player.Team, prevCarrier.Position, true ) == _player ) {                    
                    _target.X = 0f;
                }

                input.Direction = runToTarget( 20.0f );

            }
        }

        /// <summary>
        /// buffer is how close counts as arrived. It defaults to 20, and drops to 8 when chasing
        /// the ball or a pass target so the wing gets closer before stopping.
        /// </summary>
        protected override void doBallFree( ref InputState input ) {

            float buffer = 20.0f;

            if( isShootingRetreatTime() ) {
                _target = getAdjustedPosition( GameInstance.GOALLINE_CENTER ); // We want to use shooting retreat time to fill the middle of the ice
            }
            else if( !_player.PassedTo && !_player.RunEndzone ) {
                // The judgement applies only when the wing is neither being passed to nor running
                // the endzone.
                FreeBallJudgement judgement = getFreeBallJudgement();

                if( judgement == FreeBallJudgement.GET_BALL ) {
                    // The chase target is the ball's real position, clamped to X in [-274, 274]
                    // and Z in [-464, 464]. This keeps the wing on the field even if the ball is
                    // outside those bounds.
                    _target = new Vector3( MathHelper.Clamp( _player.Ball.getActualBallPosition().X, -274.0f, 274.0f ), 0.0f, MathHelper.Clamp( _player.Ball.getActualBallPosition().Z, -464.0f, 464.0f ) );
                    buffer = 8.0f;
                }
                else {

                    GameInstance gi = getGameInstance();
                    Player oppGoalie = gi.Players[1 - _player.Team, 4];

                    // When the AI opponent in slot 4 reports its shooting retreat time and this
                    // team's strategy is not DEFEND, the wing waits just off centre. It uses Z =
                    // 24 on the north side and -24 otherwise.
                    if( oppGoalie.Source == PlayerSource.AI && oppGoalie.Agent.isShootingRetreatTime() && gi.Teams[_player.Team].Strategy != Strategy.DEFEND ) {
                        int goalZ = -24;
                        if( gi.isNorthSide( _player.Team ) ) {
                            goalZ = 24;
                        }

                        _target = new Vector3( 0.0f, 0.0f, goalZ );
                    }
                    else {

                        // The wing falls back to its defensive spot if the opponent is judged to
                        // get the ball or the ball is in the team's own zone. Otherwise it uses
                        // its offensive spot.
                        if( judgement == FreeBallJudgement.OPPONENT || _player.isBallInZone( _player.Team ) ) {
                            _target = getDefensiveSpot();
                        }
                        else {
                            _target = getOffensiveSpot();
                        }
                    }
                }
            }
            else if( _player.RunEndzone ) {
                _target = getAdjustedPosition( new Vector3( -54.0f, 0.0f, -440.0f ) );
                _target.X = _player.Ball.getActualBallPosition().X;


                // The wing jumps for a ball deep in either end (|Z| > 374) that is above its
                // height times CATCH_TD_JUMP_HEIGHT_FACTOR. Otherwise it checks if isThreatened
                // reports a threat.
                if( Math.Abs( _player.Ball.Position.Z ) > 374.0f && _player.Ball.Position.Y > _player.Info.Attributes.Height * CATCH_TD_JUMP_HEIGHT_FACTOR ) {
                    input.Jump = true;
                }
                else if( isThreatened() ) {
                    input.Check = true;
                }
            }
            else {
                // Here the wing was passed to and is not on an endzone run, so it runs to the pass
                // target with the tighter buffer.
                _target = _player.PassTarget;
                buffer = 8.0f;
            }


            input.Direction = runToTarget( buffer );

        }
    }
}
