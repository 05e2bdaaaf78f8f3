/*
 * Runs a goalie player each frame. processInput hands control to doGoalieAction, which picks one
 * GoalieState from getGoalieState in a fixed priority order and acts on it: walking to spots
 * mirrored for the team's side, chasing a loose ball, guarding the goal line against a touchdown,
 * or tracking a shot. In the READY_FOR_SHOT state, doGoalieMovement places the goalie between a
 * focus point behind the goal and where the ball was a reaction time ago. Once the ball reaches
 * the save zone, getSaveResult rolls weighted factors against the shared _random to choose between
 * a catch and a deflection. getSaveSection sorts the ball's projected position into high or low
 * and left, middle or right, and that section feeds the save animation, the skill factor, the
 * catch odds and the sound.
 */
#region using block
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using KiloWatt.Base.Animation;
using KiloWatt.Base.Graphics;
using PlatformUtil;
using Quickball.GameObjects;
#endregion

namespace Quickball.FieldObjects.PlayerObjects
{
    public class Goalie: Player
    {
        /// <summary>
        /// The model argument is not passed to the base constructor. The position is always
        /// GameInstance.POS_GOALIE. Each goalie gets its own Random, which is used for save rolls,
        /// catch rolls and rebound scatter.
        /// </summary>
        public Goalie(QuickballGame game, ModelDraw model, DrawDetails drawDetails, int team, PlayerInfo info) :
            base(game, drawDetails, team, GameInstance.POS_GOALIE, info)
        {
            _random = new Random();
            _defendTD = false;
        }

        /// <summary>
        /// Checks run in priority order and the first match wins. Restart and intermission states
        /// come first, then end of game, then the opponent-scored case, then holding the ball,
        /// being outside the box, a touchdown threat, a nearby loose ball, and finally a ball in
        /// the zone. Anything else is RELAXED.
        /// </summary>
        public GoalieState getGoalieState()
        {
            // During surge lineup or intermission the goalie always heads for its ready spot, even
            // while holding the ball.
            if(_game.GameInstance.State == GameState.SURGE_LINEUP || _game.GameInstance.State == GameState.INTERMISSION)
            {
                return GoalieState.RESTART_READY;
            }
            else if(_game.GameInstance.State == GameState.END_GAME)
            {
                return GoalieState.RELAXED;
            }
            else if(_game.GameInstance.State == GameState.SCORE && _game.GameInstance.ScoringTeam != _team)
            {
                if(_hasBall)
                {
                    return GoalieState.RESTART_READY;
                }
                else if(_retrieveBall && (long)TimeHelper.getElapsedAltMillis() > _game.GameInstance.ScoreTime + 2500)
                {
                    return GoalieState.RETRIEVE_BALL_AFTER_SCORE;
                }
                return GoalieState.RELAXED;
            }
            else if(_hasBall)
            {
                return GoalieState.HAS_BALL;
            }
            else if(!isInGoalieBox(_pos))
            {
                return GoalieState.RETURNING_TO_POSITION;
            }
            else if(checkDefendTouchdown())
            {
                return GoalieState.DEFEND_TD;
            }
            else if(_ball.State == BallState.FREE && _game.GameInstance.State == GameState.IN_GAME)
            {
                float distToBall = Vector3.Distance(_ball.getActualBallPosition(), _pos);
                float ballSpeed = _ball.Sphere.LinearVelocity.Length();
                if(distToBall < POUNCE_MAX_DISTANCE && ballSpeed < POUNCE_MAX_SPEED)
                {
                    return GoalieState.LOOSE_BALL_NEARBY;
                }
            }
            if(isBallInZone(_team))
            {
                return GoalieState.READY_FOR_SHOT;
            }
            return GoalieState.RELAXED;
        }

        /// <summary>
        /// The ready spot constant is for the south side. The north-side team uses its negation, so
        /// both goalies mirror each other through the field origin.
        /// </summary>
        protected Vector3 getReadySpot()
        {
            Vector3 readySpot = GameInstance.GOALIE_READY_SPOT;
            if(_game.GameInstance.isNorthSide(_team))
            {
                readySpot = -GameInstance.GOALIE_READY_SPOT;
            }
            return readySpot;
        }

        /// <summary>
        /// Called once per frame from processInput outside the intro. It resets _isTargetControlled
        /// to false so that only the current state's branch can turn on target-driven movement.
        /// Player input is processed at the end, and only when a branch asks for movement.
        /// </summary>
        protected void doGoalieAction(GameTime gameTime)
        {
            bool doMovement = false;
            _isTargetControlled = false;
            // During a stoppage, a goalie already in its box idles and returns right away. A
            // goalie outside the box is aimed at the ready spot and then still runs the state
            // machine below, which can override that target.
            if(_game.GameInstance.State == GameState.STOPPAGE)
            {
                if(isInGoalieBox(_pos))
                {
                    setCurrentState(PlayerState.IDLE);
                    return;
                }
                else
                {
                    setTarget(getReadySpot(), getForwardDirection());
                }
            }
            GoalieState gState = getGoalieState();
            switch(gState)
            {
                case GoalieState.HAS_BALL:
                    doMovement = true;
                    // While holding the ball, the player's normal input handles movement. A
                    // controller still in a goalie pose is dropped to IDLE so that it can move.
                    if(_controller.isGoalieState())
                    {
                        setCurrentState(PlayerState.IDLE);
                    }
                    break;
                case GoalieState.LOOSE_BALL_NEARBY:
                    // A radius of 0 asks whether the goalie is touching the ball right now. If it
                    // is not caught, the goalie keeps retargeting the ball's current position each
                    // frame. If it is caught, the pickup waits until the controller reports ready.
                    CatchResult cResult = checkBall(0f);
                    if(cResult != CatchResult.CAUGHT)
                    {
                        setTarget(_ball.Position, getForwardDirection());
                    }
                    else if(_controller.isReady())
                    {
                        setCurrentState(PlayerState.PICKUP);
                    }
                    break;
                case GoalieState.RETURNING_TO_POSITION:
                    setTarget(getReadySpot(), getForwardDirection());
                    break;
                case GoalieState.RESTART_READY:
                    Vector3 readySpot = getReadySpot();
                    // The goalie is settled only when it is within 1.33 units of the spot and has
                    // fully stopped. Otherwise it keeps being targeted, with IDLE as the state to
                    // enter on arrival.
                    if(Vector3.Distance(readySpot, _pos) < 1.33f && _currSpeed == 0.0f)
                    {
                        setCurrentState(PlayerState.IDLE);
                    }
                    else
                    {
                        setTarget(readySpot, getForwardDirection(), PlayerState.IDLE);
                    }
                    break;
                case GoalieState.RETRIEVE_BALL_AFTER_SCORE:
                    // Outside the tutorial the goalie takes the ball directly. In the tutorial the
                    // tutorial's own score restart runs instead. Either way the flag is cleared,
                    // so this state fires at most once per score.
                    if(_game.GameInstance.TutorialState == TutorialState.NONE)
                    {
                        getBallAlways();
                    }
                    else
                    {
                        _game.GameInstance.tutorialScoreRestart();
                    }
                    _retrieveBall = false;
                    break;
                case GoalieState.DEFEND_TD:
                    // The guard spot sits at Z = 384 toward the goalie's own end, negated for the
                    // north side. Its X follows the ball but is clamped to ±26, the same lateral
                    // limit used for goalie movement.
                    float southZ = _game.GameInstance.isNorthSide(_team) ? -384f : 384f;
                    Vector3 tdSpot = new Vector3(MathHelper.Clamp(_ball.getActualBallPosition().X,
                                                                  -26f,
                                                                  26f), 0f, southZ);
                    // The goalie jumps once the ball is past the 318-unit line and higher than 1.6
                    // times the goalie's height. For a height of 10, that means higher than 16.
                    // Otherwise it only repositions when it is more than 20 units from the guard
                    // spot, which avoids retargeting on every frame.
                    if(Math.Abs(_ball.Position.Z) > DEFEND_TD_JUMP_POINT && _ball.Position.Y > _info.Attributes.Height * DEFEND_TD_JUMP_HEIGHT_FACTOR)
                    {
                        jump();
                    }
                    else if(Vector3.Distance(tdSpot, _pos) > 20f)
                    {
                        setTarget(tdSpot, getForwardDirection(), PlayerState.IDLE);
                    }
                    break;
                case GoalieState.READY_FOR_SHOT:
                    doGoalieMovement();
                    break;
                case GoalieState.RELAXED:
                    // At the end of a championship game, a goalie whose team is level or ahead
                    // switches to target control and sets _isCelebrating. From the next frame on,
                    // processInput bypasses goalie logic entirely. The opponent is indexed as 1 -
                    // _team, so team indices are 0 and 1.
                    if(_game.GameInstance.State == GameState.END_GAME && _game.GameInstance.isChampionshipGame() && _game.GameInstance.Teams[_team].Score >= _game.GameInstance.Teams[1 - _team].Score)
                    {
                        _isTargetControlled = true;
                        _isCelebrating = true;
                    }
                    else
                    {
                        Vector3 relaxSpot = getReadySpot();
                        // A 12-unit slack around the ready spot keeps a relaxed goalie from
                        // constantly re-walking small distances.
                        if(Vector3.Distance(_pos, relaxSpot) > 12f)
                        {
                            setTarget(relaxSpot, getForwardDirection(), PlayerState.IDLE);
                        }
                        else
                        {
                            setCurrentState(PlayerState.IDLE);
                        }
                    }
                    break;
            }
            // Target control is run here, after the switch, so the state branches above decide the
            // target before the goalie is moved toward it.
            if(_isTargetControlled)
            {
                doMovement = true;
                doTargetControl();
            }
            // If the control manager reports this goalie as player-controlled while it lacks the
            // ball, switchPlayers is called.
            if(!_hasBall && _game.GameInstance.ControlManager.isPlayerControlled(this))
            {
                switchPlayers();
            }
            if(doMovement)
            {
                base.processInput(gameTime);
            }
        }

        /// <summary>
        /// Goalie logic is skipped during the intro and while celebrating. In those cases plain
        /// player input handling runs instead.
        /// </summary>
        public override void processInput(GameTime gameTime)
        {
            if(_game.GameInstance.State != GameState.INTRO && !_isCelebrating)
            {
                doGoalieAction(gameTime);
            }
            else
            {
                base.processInput(gameTime);
            }
        }

        /// <summary>
        /// A touchdown threat needs all four of these together: a free ball, the ball not in this
        /// team's throw-in zone, an opponent standing in the end zone, and no touch of the ball in
        /// the zone yet. When all hold, the goalie targets Z = 400 (negated for the north side) at
        /// the ball's X.
        /// </summary>
        private bool checkDefendTouchdown()
        {
            bool defendTD = false;

            if(_ball.isFree() && !isThrowInZone(_team) && _game.GameInstance.getPlayerInEndzone(1 - _team) != null && !_game.GameInstance.BallTouchedInZone)
            {
                Vector3 tdSpot = new Vector3(_ball.getActualBallPosition().X, 0f, 400f);
                if(_game.GameInstance.isNorthSide(_team))
                {
                    tdSpot.Z *= -1;
                }
                // While _defendTD is false, the target is set and true is returned whenever the
                // threat conditions hold. Otherwise a retarget happens only when the goalie is
                // more than 12 units from the spot.
                if(!_defendTD || Vector3.Distance(_pos, tdSpot) > 12f)
                {
                    setTarget(tdSpot, getForwardDirection(), PlayerState.IDLE);
                    defendTD = true;
                }
            }
            return defendTD;
        }

        /// <summary>
        /// Computes the goalie's position for the shot, the shuffle state and the facing, then
        /// resolves a save if the ball is in reach. It writes _pos directly instead of going
        /// through target control.
        /// </summary>
        private void doGoalieMovement()
        {
            // The reaction time in milliseconds is used as a look-back. The goalie reacts to where
            // the ball was this long ago, not where it is now.
            int timeToReact = (int)_info.Attributes.ReactionTime;
            Vector3 saveFocus = GOALIE_MOVEMENT_FOCUS;
            if(_game.GameInstance.isNorthSide(_team))
            {
                saveFocus *= -1;
            }
            // The focus point sits 600 units out on Z, mirrored for the north side. The vector
            // from it to the lagged, flattened ball position sets the direction the goalie slides
            // along.
            Vector3 ballMovement = GameInstance.getYZeroedVector(_ball.getPreviousPosition(timeToReact)) - saveFocus;
            // This is the distance from the focus point to the ready spot along Z, which is the
            // base length of the goalie's offset from the focus.
            float goalieSpaceZ = GOALIE_MOVEMENT_FOCUS.Z - GameInstance.GOALIE_READY_SPOT.Z;
            //these four lines affect how the goalie approach advances, based on the location of the ball in the zone (between the x boundaries)
            float ballPctX = 1f;
            if(_ball.State == BallState.IN_POSSESSION)
            {
                // This only applies while the ball is carried. The factor is (500 - |Z|) / 400, so
                // a carrier at |Z| = 300 gives 0.5 and a depth of 0.8 + 0.1 = 0.9. A carrier at
                // |Z| = 100 gives 1.0, the same as a free ball.
                ballPctX = (500f - Math.Abs(_ball.getActualBallPosition().Z)) / 400f;
            }
            float goalieMinDepth = BASELINE_GOALIE_DEPTH_FACTOR + ballPctX * GOALIE_DEPTH_FACTOR_INCREMENT;
            // After normalizing, the offset length is goalieSpaceZ times the depth. A depth under
            // 1 leaves the goalie short of the ready distance from the focus, which is nearer the
            // ball.
            ballMovement.Normalize();
            ballMovement *= goalieSpaceZ * goalieMinDepth;

            //the newLocalCenter is based on where the ball has been, and where it's moving over the next X milliseconds
            Vector3 newLocalCenter = saveFocus + ballMovement;
            // X is scaled by 0.4 to 0.65 depending on how deep the ball is, so the goalie covers
            // only part of the ball's lateral offset.
            newLocalCenter.X *= getLateralPositionFactor();

            Vector3 neededMovement = newLocalCenter - _pos;
            float movementMagnitude = neededMovement.Length();
            PlayerState newState = PlayerState.GOALIE_READY;
            // Moves of 0.2 units or less keep the GOALIE_READY pose. Larger moves pick a shuffle
            // animation. Left and right are swapped according to whether Period % 2 equals the
            // team index, which tracks which end the team defends.
            if(movementMagnitude > GOALIE_STEP_THRESHOLD)
            {
                if((neededMovement.X < 0f && _game.GameInstance.Period % 2 != _team) ||
                    (neededMovement.X > 0f && _game.GameInstance.Period % 2 == _team))
                {
                    newState = PlayerState.GOALIE_SHUFFLE_RIGHT;
                }
                else
                {
                    newState = PlayerState.GOALIE_SHUFFLE_LEFT;
                }
            }

            // The agility value is the largest step per call. A shorter move lands exactly on the
            // target. A longer one moves only agility units toward it. In both cases X is clamped
            // to ±26 and Z to ±400.
            if(movementMagnitude < _info.Attributes.getGoalieAgility())
            {
                _pos = newLocalCenter;
                _pos.X = MathHelper.Clamp(_pos.X, -26f, 26f);
                _pos.Z = MathHelper.Clamp(_pos.Z, -400f, 400f);
            }
            else
            {
                neededMovement.Normalize();
                neededMovement *= _info.Attributes.getGoalieAgility();
                // The step is taken only if at least one axis can still move in the wanted
                // direction. When the goalie is pinned at both limits, it stays put in the ready
                // pose.
                if((_pos.X > -26f && neededMovement.X < 0f) || 
                    (_pos.X < 26f && neededMovement.X > 0f) ||
                    (_pos.Z > -400f && neededMovement.Z < 0f) ||
                    (_pos.Z < 400f && neededMovement.Z > 0f))
                {
                    _pos += neededMovement;
                    _pos.X = MathHelper.Clamp(_pos.X, -26f, 26f);
                    _pos.Z = MathHelper.Clamp(_pos.Z, -400f, 400f);
                }
                else
                {
                    newState = PlayerState.GOALIE_READY;
                }
            }
            // State and save animation change only when the controller is in a goalie-ready pose
            // during live play, so a save animation already playing is not cut off.
            if(_controller.isGoalieReady() && _game.GameInstance.State == GameState.IN_GAME)
            {
                setCurrentState(newState);
                doSaveAnimation();
            }

            ballMovement = GameInstance.getYZeroedVector(_ball.getPreviousPosition(timeToReact)) - _pos;
            // The facing angle is measured with Z negated, matching getShotAngleFactor. For the
            // north side, positive angles snap to 0 when inside the hit cone and to π otherwise.
            // For the south side, negative angles snap to π below -π/2 and to 0 otherwise.
            float relativeFacing = (float)Math.Atan2(-ballMovement.Z, ballMovement.X);
            //this section ensures that the goalie always faces towards their own goal, even if they're outside the box
            if(_game.GameInstance.isNorthSide(_team))
            {
                if(relativeFacing > 0f)
                {
                    if(relativeFacing < HIT_CONE)
                    {
                        relativeFacing = 0f;
                    }
                    else
                    {
                        relativeFacing = (float)Math.PI;
                    }
                }
            }
            else
            {
                if(relativeFacing < 0f)
                {
                    if(relativeFacing < -(float)Math.PI / 2f)
                    {
                        relativeFacing = (float)Math.PI;
                    }
                    else
                    {
                        relativeFacing = 0f;
                    }
                }
            }
            updateDirection(relativeFacing);

            // The save check runs on every frame the ball is in the zone. A positive catch value
            // gives the ball to the goalie and counts a save. Any other value deflects the ball.
            if(isBallInSaveZone())
            {
                SaveResult mySaveResult = getSaveResult();
                if(mySaveResult.Catch > 0f)
                {
                    updateStats();
                    getBall();
                }
                else
                {
                    affectBallOnSave(mySaveResult);
                    // A deflection off a shot by the other team restarts the possession clock.
                    if(_game.GameInstance.Ball.LastTouch != null && _team != _game.GameInstance.Ball.LastTouch.Team)
                    {
                        _game.GameInstance.PossessionStartTime = TimeHelper.getElapsedAltMillis();
                    }
                }
            }
            // If the controller has left its goalie poses while the ball is in the zone and the
            // goalie has no ball, it is forced back to GOALIE_READY and target-driven movement is
            // cancelled.
            if(!_controller.isGoalieState() && isBallInZone(_team) && !_hasBall)
            {
                setCurrentState(PlayerState.GOALIE_READY);
                _isTargetControlled = false;
            }
        }

        /// <summary>
        /// The box is symmetric for both ends: |X| under 90 and |Z| between 318 and 500, both
        /// bounds exclusive. So the area between the 318 line and midfield is outside the box.
        /// </summary>
        protected bool isInGoalieBox(Vector3 position)
        {
            return position.X > -90f &&
                position.X < 90f &&
                Math.Abs(position.Z) < 500f &&
                Math.Abs(position.Z) > DEFEND_TD_JUMP_POINT;
        }

        /// <summary>
        /// Both counts rise only when the last touch was by the other team. Stopping a teammate's
        /// ball records nothing.
        /// </summary>
        protected void updateStats()
        {
            if(_ball.LastTouch.Team != _team)
            {
                _info.GameStats.Saves++;
                _ball.LastTouch.Info.GameStats.ShotsTaken++;
            }
        }

        /// <summary>
        /// Classification uses the position projected forward to the goalie's Z line. A ball above
        /// the goalie's height gives NONE. Above 14 counts as high, with a middle band of ±7. Below
        /// that counts as low, with a middle band of ±12. Left and right swap for the north side so
        /// that they stay relative to the goalie.
        /// </summary>
        private SaveSection getSaveSection()
        {
            Vector3 saveBallPos = getProjectedSaveBallPosition();
            if(saveBallPos.Y > _info.Attributes.Height)
            {
                return SaveSection.NONE;
            }
            else if(saveBallPos.Y > SAVE_HIGH_HEIGHT)
            {
                if(Math.Abs(saveBallPos.X - _pos.X) < MIDDLE_SAVE_WIDTH)
                {
                    return SaveSection.HIGH_MIDDLE;
                }
                else if(saveBallPos.X > _pos.X)
                {
                    if(!_game.GameInstance.isNorthSide(_team))
                    {
                        return SaveSection.HIGH_RIGHT;
                    }
                    return SaveSection.HIGH_LEFT;
                }
                else
                {
                    if(!_game.GameInstance.isNorthSide(_team))
                    {
                        return SaveSection.HIGH_LEFT;
                    }
                    return SaveSection.HIGH_RIGHT;
                }
            }
            else
            {
                if(Math.Abs(saveBallPos.X - _pos.X) < 12f)
                {
                    return SaveSection.LOW_MIDDLE;
                }
                else if(saveBallPos.X > _pos.X)
                {
                    if(!_game.GameInstance.isNorthSide(_team))
                    {
                        return SaveSection.LOW_RIGHT;
                    }
                    return SaveSection.LOW_LEFT;
                }
                else
                {
                    if(!_game.GameInstance.isNorthSide(_team))
                    {
                        return SaveSection.LOW_LEFT;
                    }
                    return SaveSection.LOW_RIGHT;
                }
            }

        }

        /// <summary>
        /// Runs while ready or just after a score. The reaction-time distance is used as the check
        /// radius, and any result other than NOT_CLOSE starts the animation for the section. A NONE
        /// section leaves the state unchanged.
        /// </summary>
        private void doSaveAnimation()
        {
            if(_controller.isGoalieReady() || _game.GameInstance.State == GameState.SCORE)
            {
                float checkRange = _info.Attributes.getGoalieReactionTimeDistance();
                if(checkBall(checkRange) != CatchResult.NOT_CLOSE)
                {
                    SaveSection saveSection = getSaveSection();
                    if(saveSection == SaveSection.HIGH_LEFT)
                    {
                        setCurrentState(PlayerState.GOALIE_SAVE_HL);
                    }
                    else if(saveSection == SaveSection.HIGH_MIDDLE)
                    {
                        setCurrentState(PlayerState.GOALIE_SAVE_HM);
                    }
                    else if(saveSection == SaveSection.HIGH_RIGHT)
                    {
                        setCurrentState(PlayerState.GOALIE_SAVE_HR);
                    }
                    else if(saveSection == SaveSection.LOW_LEFT)
                    {
                        setCurrentState(PlayerState.GOALIE_SAVE_LL);
                    }
                    else if(saveSection == SaveSection.LOW_MIDDLE)
                    {
                        setCurrentState(PlayerState.GOALIE_SAVE_5H);
                    }
                    else if(saveSection == SaveSection.LOW_RIGHT)
                    {
                        setCurrentState(PlayerState.GOALIE_SAVE_LR);
                    }
                }
            }
        }

        /// <summary>
        /// A ball at Z = 0 gives 0.65 - 1 × 0.25 = 0.4. A ball at Z = 200 gives 0.65 - 0.5 × 0.25 =
        /// 0.525. At |Z| of 400 or more the value is the full 0.65.
        /// </summary>
        private float getLateralPositionFactor()
        {
            float pctAngle = MathHelper.Clamp((400f - Math.Abs(_ball.Position.Z)) / 400f, 0f, 1f);
            float angleFact = pctAngle * (MAX_GOALIE_LATERAL_ANGLE_FACTOR - MIN_GOALIE_LATERAL_ANGLE_FACTOR);
            return MAX_GOALIE_LATERAL_ANGLE_FACTOR - angleFact;
        }

        /// <summary>
        /// These thresholds are compared with the ball's raw height. From highest band down, the
        /// results are 0.12, then CFW_HEIGHT (0.1), then 0, then the HEIGHT_SHIN value 0.15, then
        /// the HEIGHT_KNEE value 0.25.
        /// </summary>
        private float getSaveHeightFactor()
        {
            Vector3 ballPos = _ball.getActualBallPosition();
            if(ballPos.Y > HEIGHT_WAIST)
            {
                return 0.12f;
            }
            else if(ballPos.Y > HEIGHT_MID_THIGH)
            {
                return CFW_HEIGHT;
            }
            else if(ballPos.Y > HEIGHT_KNEE)
            {
                return 0f;
            }
            else if(ballPos.Y > HEIGHT_SHIN)
            {
                return HEIGHT_SHIN;
            }
            else
            {
                return HEIGHT_KNEE;
            }
        }

        /// <summary>
        /// The factor grows with the square of the time since release until it reaches the goalie's
        /// reaction time, then stays at 1. With 200 ms elapsed and a 400 ms reaction time it is
        /// 0.25.
        /// </summary>
        private float getReactionTimeFactor()
        {
            long howLong = TimeHelper.getElapsedAltMillis() - _ball.ReleaseTime;
            long reactionTime = _info.Attributes.getGoalieReactionTimeMS();
            float factor;
            if(howLong > reactionTime)
            {
                factor = 1f;
            }
            else
            {
                factor = (float)Math.Pow(howLong / (float)reactionTime, 2);
            }
            return factor;
        }

        /// <summary>
        /// Slower shots are easier. A speed of 150 gives ((300 - 150) / 300)² = 0.25, and anything
        /// faster than 300 gives 0.
        /// </summary>
        private float getShotSpeedFactor()
        {
            float ballSpeed = _ball.Sphere.LinearVelocity.Length();
            float factor;
            if(ballSpeed > MAX_BALL_SPEED_FACTOR)
            {
                factor = 0f;
            }
            else
            {
                factor = (float)Math.Pow((MAX_BALL_SPEED_FACTOR - ballSpeed) / MAX_BALL_SPEED_FACTOR, 2);
            }
            return factor;
        }

        /// <summary>
        /// This compares the ball's travel angle with the goalie's backward direction. A shot
        /// straight along it gives 0. A difference of half the hit cone gives 0.25. Any difference
        /// beyond the cone gives 1.
        /// </summary>
        private float getShotAngleFactor()
        {
            float shotAngle = (float)Math.Atan2(-_ball.Sphere.LinearVelocity.Z, _ball.Sphere.LinearVelocity.X);
            float diff = Math.Abs(shotAngle - getBackwardDirection());
            float factor;
            if(diff > HIT_CONE)
            {
                factor = 1f;
            }
            else
            {
                factor = (float)Math.Pow(diff / HIT_CONE, 2);
            }
            return factor;
        }

        /// <summary>
        /// Smaller lateral gaps between ball and goalie score higher. A gap of 11 gives ((22 - 11)
        /// / 22)² = 0.25, and gaps over 22 give 0.
        /// </summary>
        private float getShotProxFactor()
        {
            float shotProx = Math.Abs(_ball.getActualBallPosition().X - _pos.X);
            float factor;
            if(shotProx > SAVE_LATERAL_DISTANCE)
            {
                factor = 0f;
            }
            else
            {
                factor = (float)Math.Pow((SAVE_LATERAL_DISTANCE - shotProx)/SAVE_LATERAL_DISTANCE, 2);
            }
            return factor;
        }

        /// <summary>
        /// A high-middle ball uses a fixed 1. High sides use the SaveHigh attribute. Every other
        /// section, including NONE, uses SaveLow. In the tutorial the result is cut to a fifth.
        /// </summary>
        private float getGoalieSkillFactor()
        {
            SaveSection saveSection = getSaveSection();
            float factor;
            if(saveSection == SaveSection.HIGH_MIDDLE)
            {
                factor = 1f;
            }
            else if(saveSection == SaveSection.HIGH_LEFT || saveSection == SaveSection.HIGH_RIGHT)
            {
                factor = _info.Attributes.SaveHigh;
            }
            else
            {
                factor = _info.Attributes.SaveLow;
            }
            if(_game.GameInstance.TutorialState != TutorialState.NONE)
            {
                factor *= 0.2f;
            }
            return factor;
        }

        /// <summary>
        /// A failed save (negative result) returns -1, which is never a catch. Low sections get no
        /// height bonus. A ball last touched by a teammate adds 0.4. The weighted sum minus a
        /// uniform random value in [0, 1) is the catch value, and the caller treats only a positive
        /// value as a catch.
        /// </summary>
        private float getCatchFactor(float react, float prox, float speed, float saveResult)
        {
            float skillFactor = _info.Attributes.getGoalieCatchFactor();
            float heightFactor = 0.2f;
            float teamFactor = _ball.LastTouch.Team == _team ? 0.4f : 0f;
            if(saveResult < 0)
            {
                return -1f;
            }
            SaveSection ss = getSaveSection();
            if(ss == SaveSection.LOW_LEFT || ss == SaveSection.LOW_MIDDLE || ss == SaveSection.LOW_RIGHT)
            {
                heightFactor = 0f;
            }
            float catchResult = heightFactor * CFW_HEIGHT +
                                react * CFW_REACTION +
                                speed * CFW_SPEED +
                                prox * CFW_PROX +
                                skillFactor * CFW_SKILL +
                                saveResult * CFW_SAVE_RESULT +
                                teamFactor;
            float random = catchResult - (float)_random.NextDouble();
            return random;
        }

        /// <summary>
        /// Runs only on a positive save quality, and never for a ball this goalie touched last.
        /// negateFactor ranges from -0.2 to -0.4 as the catch value goes from 0 to -1, so the
        /// velocity is reversed and damped. A catch value of -0.5 gives -0.3.
        /// </summary>
        private void affectBallOnSave(SaveResult saveResult)
        {
            float reboundFactor = _info.Attributes.getGoalieReboundFactor();
            if(saveResult.Quality > 0 && _ball.LastTouch != this)
            {
                Vector3 newVelocity = _ball.Sphere.LinearVelocity;
                float negateFactor = CATCH_REBOUND_BASELINE + MathHelper.Clamp(saveResult.Catch, -1f, 0f) * CATCH_REBOUND_FACTOR;
                newVelocity = newVelocity * reboundFactor * negateFactor;
                float currSpeed = newVelocity.Length();
                // The sum of two uniform values lies in [0, 2), so the X nudge lies in [-80, 80)
                // and peaks near 0. The Y nudge is 160 times a uniform value minus 80, also in
                // [-80, 80). Normalizing and rescaling then keep the damped speed and change only
                // the direction.
                float rndModifier = (float)(_random.NextDouble() + _random.NextDouble());
                newVelocity.X += (SAVE_LATERAL_BOUNCE_FORCE * rndModifier - SAVE_LATERAL_BOUNCE_FORCE);
                newVelocity.Y += ((SAVE_VERTICAL_BOUNCE_FORCE * (float)_random.NextDouble()) - SAVE_LATERAL_BOUNCE_FORCE);
                newVelocity.Normalize();
                newVelocity *= currSpeed;
                // This speed is read before the new velocity is assigned, so only an incoming ball
                // faster than 20 counts as a saved shot and momentum for the shooting side.
                if(_ball.Sphere.LinearVelocity.Length() > 20)
                {
                    updateStats();
                    _game.GameInstance.updateMomentum(MomentumType.SHOT, 1 - _team);
                }
                _ball.Sphere.LinearVelocity = newVelocity;
                _ball.LastContact = this;
                playSaveSound();
            }
        }

        /// <summary>
        /// Marks the ball as having faced a save attempt, then sums six weighted factors with the
        /// same weights (sum 4.58) times the multiplier. In multi-teammate games that multiplier is
        /// 0.92. A teammate's ball adds 0.5.
        /// </summary>
        private SaveResult getSaveResult()
        {
            _ball.setSaveAttempt();
            float heightFactor = getSaveHeightFactor();
            float reactionFactor = getReactionTimeFactor();
            float speedFactor = getShotSpeedFactor();
            float angleFactor = getShotAngleFactor();
            float proxFactor = getShotProxFactor();
            float skillFactor = getGoalieSkillFactor();
            float goalieBonus = _ball.LastTouch.Team == _team ? 0.5f : 0f;

            float multiplier = _game.GameInstance.isGameMultipleTeammates() ? MULTI_TEAMMATE_FACTOR : 1f;

            float saveM = heightFactor * SFW_HEIGHT * multiplier +
                          reactionFactor * SFW_REACTION * multiplier +
                          speedFactor * SFW_SPEED * multiplier +
                          angleFactor * SFW_ANGLE * multiplier +
                          proxFactor * SFW_PROX * multiplier + 
                          skillFactor * SFW_SKILL * multiplier + 
                          goalieBonus;
            // Goalies on non-human teams get a small reduction below GOOD skill: 0.4% below
            // AVERAGE and 0.2% between AVERAGE and GOOD.
            if(!_game.GameInstance.isTeamHuman(_team))
            {
                if(_agent.Skill < Quickball.AI.AgentSkill.AVERAGE)
                {
                    saveM *= 0.992f;
                }
                else if(_agent.Skill < Quickball.AI.AgentSkill.GOOD)
                {
                    saveM *= 0.996f;
                }
            }
            // The save quality is the sum minus a uniform value in [0, 1), so any sum of 1 or more
            // always saves. The same quality is passed into the catch roll.
            float random = saveM - (float)_random.NextDouble();
            return new SaveResult(random, getCatchFactor(reactionFactor, proxFactor, speedFactor, random));
        }

        /// <summary>
        /// Advances the ball along its current velocity in 0.016-second steps, up to 100 steps (1.6
        /// seconds), until it is within 12 units of the goalie's Z. If no step gets that close, the
        /// ball's current position is used instead.
        /// </summary>
        private Vector3 getProjectedSaveBallPosition()
        {
            Vector3 saveBallPos = _ball.getActualBallPosition();
            int numChecked = 100;
            while(Math.Abs(saveBallPos.Z - _pos.Z) > 12f && numChecked > 0)
            {
                saveBallPos += _ball.Sphere.LinearVelocity * 0.016f;
                numChecked--;
            }
            if(numChecked > 0)
            {
                return saveBallPos;
            }
            else
            {
                return _ball.getActualBallPosition();
            }
        }

        /// <summary>
        /// Every condition must hold: the ball is in the goalie's half (same Z sign), within 12
        /// units on Z and 22 on X, below the goalie's height, marked saveable, and in live play.
        /// </summary>
        private bool isBallInSaveZone()
        {
            Vector3 ballPos = _ball.getActualBallPosition();
            return 
                Math.Sign(ballPos.Z) == Math.Sign(_pos.Z) &&
                Math.Abs(ballPos.Z - _pos.Z) < 12f &&
                Math.Abs(ballPos.X - _pos.X) < SAVE_LATERAL_DISTANCE &&
                ballPos.Y < _info.Attributes.Height &&
                _ball.isSaveable() &&
                _game.GameInstance.State == GameState.IN_GAME;
        }
        /// <summary>
        /// The sound comes from the save section, and the volume scales with ball speed over 200,
        /// capped at 1. A speed of 100 plays at 0.5.
        /// </summary>
        private void playSaveSound()
        {
            string soundString;
            float volumeScale = 1f;
            float speed = _ball.Sphere.LinearVelocity.Length();
            SaveSection ss = getSaveSection();
            if(ss == SaveSection.LOW_MIDDLE)
            {
                soundString = "BALL_HIT_3";
            }
            else if(ss == SaveSection.LOW_LEFT || ss == SaveSection.LOW_RIGHT)
            {
                soundString = "BALL_HIT_4";
            }
            else
            {
                soundString = "BALL_HIT_1";
            }
            volumeScale = (float)Math.Min(speed / 200f, 1f);
            QuickballGame.getInstance().playAmbientSound(soundString, volumeScale);
        }

        public override bool isGoalie()
        {
            return true;
        }

        /// <summary>
        /// Maps each goalie state to a readable label. States without a case give "&lt;NONE&gt;".
        /// </summary>
        protected string getGoalieStateString(GoalieState state)
        {
            switch(state)
            {
                case GoalieState.DEFEND_TD:
                    return "Defend TD";
                case GoalieState.HAS_BALL:
                    return "Has Ball";
                case GoalieState.LOOSE_BALL_NEARBY:
                    return "Loose Ball";
                case GoalieState.READY_FOR_SHOT:
                    return "Ready For Shot";
                case GoalieState.RELAXED:
                    return "Relaxed";
                case GoalieState.RESTART_READY:
                    return "Restart Ready";
                case GoalieState.RETRIEVE_BALL_AFTER_SCORE:
                    return "Retrieve Ball";
                default:
                    return "<NONE>";
            }
        }

        #region private class fields and methods
        /// <summary>
        /// Quality is the save roll and decides whether a save happens. Catch is the catch roll and
        /// must be positive for the goalie to keep the ball.
        /// </summary>
        private struct SaveResult
        {
            public float Quality;
            public float Catch;
            public SaveResult(float q, float c)
            {
                Quality = q;
                Catch = c;
            }
        }
        private enum SaveSection
        {
            NONE,
            HIGH_LEFT,
            HIGH_MIDDLE,
            HIGH_RIGHT,
            LOW_LEFT,
            LOW_MIDDLE,
            LOW_RIGHT
        }

        //determines best spot for the goalie to be, relative to the position of the ball 
        //note that this is the point with relation to the goal itself, the distance after we've corrected for our own ready position
        private static readonly Vector3 GOALIE_MOVEMENT_FOCUS = new Vector3(0f, 0f, 600f);
        /// <summary>
        /// This is the lateral reach for both the save zone and the proximity factor.
        /// </summary>
        private const float SAVE_LATERAL_DISTANCE = 22f;
        public const float HEIGHT_WAIST = 0.5f;
        public const float HEIGHT_MID_THIGH = 0.375f;
        public const float HEIGHT_KNEE = 0.25f;
        public const float HEIGHT_SHIN = 0.15f;
        public const float MAX_BALL_SPEED_FACTOR = 300f;
        private const float SAVE_HIGH_HEIGHT = 14f;
        private const float MIDDLE_SAVE_WIDTH = 7f;
        /// <summary>
        /// This sets both the inner Z edge of the goalie box and the Z beyond which a
        /// touchdown-guarding jump is allowed.
        /// </summary>
        private const float DEFEND_TD_JUMP_POINT = 318f;
        private const float DEFEND_TD_JUMP_HEIGHT_FACTOR = 1.6f;
        private const float BASELINE_GOALIE_DEPTH_FACTOR = 0.8f;
        private const float GOALIE_DEPTH_FACTOR_INCREMENT = 0.2f;
        private const float GOALIE_STEP_THRESHOLD = 0.2f;
        private const float SAVE_LATERAL_BOUNCE_FORCE = 80f;
        private const float SAVE_VERTICAL_BOUNCE_FORCE = 160f;

        private const float MIN_GOALIE_LATERAL_ANGLE_FACTOR = 0.4f;
        private const float MAX_GOALIE_LATERAL_ANGLE_FACTOR = 0.65f;

        private const float SHOT_SPEED = MAX_BALL_SPEED_FACTOR / 2f;

        private const float CATCH_REBOUND_BASELINE = -0.2f;
        private const float CATCH_REBOUND_FACTOR = 0.2f;

        /// <summary>
        /// One generator is shared by all random draws in this goalie, so the order of calls
        /// changes the results.
        /// </summary>
        private System.Random _random;

        //bool values used to determine if we really need to do goalie checks or not
        private bool _defendTD;
        /// <summary>
        /// Once set, this routes processInput to the base player logic.
        /// </summary>
        private bool _isCelebrating;

        private const float POUNCE_MAX_SPEED = 15f;
        /// <summary>
        /// This is the radius within which a slow free ball makes the goalie leave its position to
        /// pounce.
        /// </summary>
        private const float POUNCE_MAX_DISTANCE = 84f;
        //save contribution factor weights (save, final weights) (these three factors describe the chance the goalie gets to any position on net
        private const float SFW_HEIGHT = 0.4f;
        /// <summary>
        /// Reaction and skill carry the most weight in the save roll.
        /// </summary>
        private const float SFW_REACTION = 1.16f;
        private const float SFW_SPEED = 0.45f;
        private const float SFW_ANGLE = 0.4f;
        private const float SFW_PROX = 0.27f;
        private const float SFW_SKILL = 1.9f;
        private const float MULTI_TEAMMATE_FACTOR = 0.92f;
        //catch contribution weights
        private const float CFW_HEIGHT = 0.1f;
        /// <summary>
        /// Reaction timing is the largest weighted term in the catch roll.
        /// </summary>
        private const float CFW_REACTION = 0.3f;
        private const float CFW_SPEED = 0.04f;
        private const float CFW_PROX = 0.03f;
        private const float CFW_SKILL = 0.08f;
        private const float CFW_SAVE_RESULT = 0.05f;
        #endregion
    }
}
