/*
 * Drives a player model's animation from per-state descriptions looked up in StateDictionary, each
 * giving a clip, a length counted in Update calls, a repeat flag, an optional next state and up to
 * three action callbacks tied to frame numbers. The constructor wraps the model in an
 * AnimationBlender, and LoadAnimations builds one instance per clip in the model's AnimationSet.
 * Each Update advances the blender by scaled time, moves a carried ball or trophy to the BallPoint
 * bone, fires due actions, applies a pending deferred state, and leaves a non-repeating state once
 * it runs out. The static action methods at the end are those callbacks.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Quickball.GameObjects;
using KiloWatt.Base.Graphics;
using KiloWatt.Base.Animation;

namespace Quickball.FieldObjects.PlayerObjects
{
    public class StateController
    {
        /// <summary>
        /// A clip's frame count from AnimationDictionary is divided by this to give its Duration,
        /// so a 45-frame clip gets 45 / 30 = 1.5.
        /// </summary>
        private const float DEFAULT_ANIM_LENGTH = 30.0f;
        /// <summary>
        /// Default blend time passed to TransitionAnimations; Update also uses it to keep a
        /// finished clip this far before its end.
        /// </summary>
        private const float DEFAULT_TRANSITION_TIME = 0.06f;

        /// <summary>
        /// Run playback multiplier is 0.5 + SpeedFactor * 0.5, so SpeedFactor 1 plays at 1.0 times
        /// and SpeedFactor 2 at 1.5 times.
        /// </summary>
        private const float BASELINE_SPEED_FACTOR = 0.5f;
        private const float SPEED_FACTOR_INCREMENT = 0.5f;
        /// <summary>
        /// Cut playback multiplier is 0.5 + QuicknessFactor * 1.0, so QuicknessFactor 0.5 gives 1.0
        /// times and QuicknessFactor 1 gives 1.5 times.
        /// </summary>
        private const float BASELINE_QUICKNESS_FACTOR = 0.5f;
        private const float QUICKNESS_FACTOR_INCREMENT = 1.0f;

        ModelDraw _modelDraw;
        AnimationSet _animations;
        /// <summary>
        /// One instance per clip in AnimationSet order; the code indexes it with a PlayerAnimation
        /// value cast to int, so the set's order has to match that enum.
        /// </summary>
        AnimationInstance[] _instances;
        /// <summary>
        /// Blender wrappers parallel to _instances, read through GetBlended.
        /// </summary>
        IBlendedAnimation[] _blended;
        AnimationBlender _blender;
        DrawDetails _drawDetails;
        PlayerState _state;
        /// <summary>
        /// State to enter while running once the run clip's time falls inside the stored window;
        /// NONE when nothing is pending.
        /// </summary>
        PlayerState _deferredState;

        /// <summary>
        /// Bone indices found by name in LoadAnimations; a bone the model lacks leaves its index at
        /// 0.
        /// </summary>
        int _ballPointIndex;
        int _chestPointIndex;
        int _leftFootPointIndex;
        int _rightFootPointIndex;

        Player _player;
        QuickballGame _game;

        /// <summary>
        /// Speed seen at the previous setCurrentState call, used to detect the player crossing the
        /// running-speed threshold between calls.
        /// </summary>
        float _prevPlayerSpeed;

        /// <summary>
        /// Counts Update calls since the last switch into a non-repeating state; it is compared
        /// with the action frames and Duration and is not scaled by getAdjustedTimeDelta.
        /// </summary>
        int _animFrames;

        /// <summary>
        /// Window, in run-clip time, inside which a deferred state may start.
        /// </summary>
        float _deferredStartTime;
        float _deferredEndTime;

        public StateController(QuickballGame game, Player player, ModelDraw model, DrawDetails drawDetails)
        {
            _drawDetails = drawDetails;
            _modelDraw = model;

            _game = game;

            // The blender becomes the model's animation instance, so the model is posed by
            // whatever the blender produces.
            _blender = new AnimationBlender(_modelDraw.Model, _modelDraw.Name);
            _modelDraw.AnimationInstance = _blender;
            _state = PlayerState.IDLE;
            _deferredState = PlayerState.NONE;

            _player = player;

            _prevPlayerSpeed = 0.0f;

            LoadAnimations();
        }

        public ModelDraw Model { get { return _modelDraw; } }
        public DrawDetails DrawDetails { get { return _drawDetails; } }
        public AnimationBlender Blender { get { return _blender; } }
        public PlayerState State { get { return _state; } }

        /// <summary>
        /// Provides the Blender with two animations, initializes each and starts the AnimationBlender
        /// </summary>
        void LoadAnimations()
        {
            // Starts from IDLE so the closing transition blends in the idle clip.
            _state = PlayerState.IDLE;

            _instances = null;
            _blended = null;
            // find the animation set in the model tag
            Dictionary<string, object> tag = _modelDraw.Model.Tag as Dictionary<string, object>;
            object tagObj = null;
            // A model with no Tag dictionary or no AnimationSet entry leaves tagObj null, and no
            // instances are built.
            if (tag != null)
            {
                tag.TryGetValue("AnimationSet", out tagObj);
            }
            // make an animation instance for each animation
            _animations = tagObj as AnimationSet;

            if (_animations != null)
            {
                _instances = new AnimationInstance[_animations.NumAnimations];
                _blended = new IBlendedAnimation[_instances.Length];
                int i = 0;
                foreach (Animation anim in _animations.Animations)
                {
                    _instances[i] = new AnimationInstance(anim);
                    _blended[i] = AnimationBlender.CreateBlendedAnimation(_instances[i]);

                    // set animations to play at appropriate speed
                    string name = _instances[i].Animation.Name;
                    int frames = AnimationDictionary.getInstance().getAnimLength(name);
                    // For a length of -1 or less the clip keeps the frame count and Duration it
                    // was loaded with.
                    if (frames > -1)
                    {
                        _instances[i].Animation.NumFrames = frames;
                        _instances[i].Duration = (float)frames / DEFAULT_ANIM_LENGTH;
                    }
                    i++;
                }
            }

            // Scans every bone; if a name appears more than once, the last match wins.
            for (int i = 0; i < _modelDraw.Model.Bones.Count; i++)
            {
                if (_modelDraw.Model.Bones[i].Name == "BallPoint")
                {
                    _ballPointIndex = i;
                }
                else if (_modelDraw.Model.Bones[i].Name == "ChestEmitter")
                {
                    _chestPointIndex = i;
                }
                else if (_modelDraw.Model.Bones[i].Name == "LeftFootEmitter")
                {
                    _leftFootPointIndex = i;
                }
                else if (_modelDraw.Model.Bones[i].Name == "RightFootEmitter")
                {
                    _rightFootPointIndex = i;
                }
            }

            // Index -1 yields a null source, so the starting state's clip is blended in from no
            // prior animation.
            _blender.TransitionAnimations(GetBlended(-1), GetBlended((int)getAnimation(_state)), DEFAULT_TRANSITION_TIME);
        }

        private PlayerAnimation getAnimation(PlayerState state)
        {
            StateDescription desc = StateDictionary.getInstance().getStateDescription(_state);
            return desc.Animation;
        }

        /// <summary>
        /// Safe way to get one of the blended animations.
        /// </summary>
        /// <param name="ix"></param>
        /// <returns></returns>
        IBlendedAnimation GetBlended(int ix)
        {
            // Negative or past-the-end indices return null instead of indexing the array.
            if (ix >= 0)
            {
                if (ix < _blended.Length)
                {
                    return _blended[ix];
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        private float getAdjustedTimeDelta(float origTime)
        {
            float adjTime = origTime;
            if (_state == PlayerState.RUN)
            {
                // Only RUN and the two cut states are rescaled; every other state advances at real
                // elapsed time.
                adjTime *= BASELINE_SPEED_FACTOR + (_player.Info.Attributes.SpeedFactor * SPEED_FACTOR_INCREMENT );
            }
            else if (_state == PlayerState.CUT_LEFT || _state == PlayerState.CUT_RIGHT)
            {
                adjTime *= BASELINE_QUICKNESS_FACTOR + (_player.Info.Attributes.QuicknessFactor * QUICKNESS_FACTOR_INCREMENT);
            }
            return adjTime;
        }

        public void Update(GameTime gameTime)
        {
            _animFrames++;
            float adjTime = getAdjustedTimeDelta((float)gameTime.ElapsedGameTime.TotalSeconds);
            // The clamp is applied after scaling, so a sped-up run on a long frame is capped as
            // well.
            if (adjTime > 0.1f)
            {
                // don't let time get so large that an animation skips completely over its trigger frame
                adjTime = 0.1f;
            }
            _blender.Advance(adjTime);

            if (_player.HasBall)
            {
                // The ball follows the BallPoint bone after the blender has advanced, and its
                // collision sphere is moved too so both stay together.
                Vector3 ballPoint = getBallPoint();
                _player.QuickballGame.GameInstance.Ball.Position = ballPoint;
                _player.QuickballGame.GameInstance.Ball.Sphere.CenterPosition = ballPoint;
            }

            if (_player.HasTrophy)
            {
                // The trophy is carried at the same bone as the ball.
                Vector3 trophyPoint = getBallPoint();
                _player.QuickballGame.GameInstance.Trophy.Position = trophyPoint; ;
            }

            StateDescription desc = StateDictionary.getInstance().getStateDescription(_state);
            // Each action fires only on the Update whose counter equals its frame number, so it
            // runs once per pass through the state.
            if (desc.ActionMethod1 != null && desc.ActionFrame1 == _animFrames)
            {
                desc.ActionMethod1(this);
            }
            if (desc.ActionMethod2 != null && desc.ActionFrame2 == _animFrames)
            {
                desc.ActionMethod2(this);
            }
            if (desc.ActionMethod3 != null && desc.ActionFrame3 == _animFrames)
            {
                desc.ActionMethod3(this);
            }
            // Deferred states are only checked while running; setDeferredRunningState switches at
            // once in any other state.
            if (_state == PlayerState.RUN && _deferredState != PlayerState.NONE)
            {
                checkDeferredState();
            }
            // A non-repeating state ends when the Update count reaches its Duration; with no next
            // state, its clip is set 0.06 before its end on every later Update, keeping it near
            // the end until another switch.
            if (desc.IsRepeating == false && _animFrames >= desc.Duration)
            {
                if (desc.NextState != PlayerState.NONE)
                {
                    setCurrentState(desc.NextState);
                }
                else
                {
                    _instances[(int)desc.Animation].Time = _instances[(int)desc.Animation].Duration - DEFAULT_TRANSITION_TIME;
                }
            }
        }

        public void setCurrentState(PlayerState state)
        {
            setCurrentState(state, DEFAULT_TRANSITION_TIME);
        }

        public void setCurrentState(PlayerState state, float transitionTime)
        {
            // Re-entering the current state skips the transition, but the run clip handling below
            // still runs.
            if (_state != state)
            {
                StateDescription desc = StateDictionary.getInstance().getStateDescription(state);

                // Non-repeating clips restart from time 0 and reset the frame counter, so their
                // action frames count from this switch; repeating clips keep their phase.
                if (desc.IsRepeating == false)
                {
                    _instances[(int)desc.Animation].Time = 0.0f;
                }
                // Blends from the current state's clip to the new one before _state is replaced.
                _blender.TransitionAnimations(GetBlended((int)getAnimation(_state)), GetBlended((int)desc.Animation), transitionTime);
                
                if (desc.IsRepeating == false)
                {
                    _animFrames = 0;
                }

                _state = state;
            }

            // set states of animations with like destinations
            if (state == PlayerState.RUN)
            {
                // Swaps between clips 0 and 1 when speed crosses the running threshold between
                // calls, matching phase: clip 0's time is twice clip 1's, so clip 1 at 0.4 puts
                // clip 0 at 0.8, and going the other way halves it.
                if (_player.isRunningSpeed(_player.Speed) == false && _player.isRunningSpeed(_prevPlayerSpeed))
                {
                    _blender.TransitionAnimations(GetBlended(1), GetBlended(0), transitionTime);
                    _instances[0].Time = _instances[1].Time * 2;
                }
                else if (_player.isRunningSpeed(_player.Speed) && _player.isRunningSpeed(_prevPlayerSpeed) == false)
                {
                    _blender.TransitionAnimations(GetBlended(0), GetBlended(1), transitionTime);
                    _instances[1].Time = _instances[0].Time / 2;
                }
            }

            // Updated on every call, including ones that do not change state.
            _prevPlayerSpeed = _player.Speed;
        }

        public float getCurrentAnimTime()
        {
            StateDescription desc = StateDictionary.getInstance().getStateDescription(_state);
            return _instances[(int)desc.Animation].Time;
        }

        /// <summary>
        /// While running, stores the state and window for checkDeferredState to apply later; a
        /// second call before it fires replaces the first.
        /// </summary>
        public void setDeferredRunningState(PlayerState state, float startTime, float endTime)
        {
            if (_state == PlayerState.RUN)
            {
                _deferredState = state;
                _deferredStartTime = startTime;
                _deferredEndTime = endTime;
            }
            else
            {
                setCurrentState(state);
            }
        }

        public bool isCoasting()
        {
            return _state == PlayerState.QUICK_THROW || _state == PlayerState.QUICK_SHOT ||
                _state == PlayerState.RUN_CATCH_RIGHT || _state == PlayerState.RUN_CATCH_LEFT ||
                _state == PlayerState.RUNNING_HOLD;
        }

        public bool isActing()
        {
            return _state == PlayerState.LONG_PASS || _state == PlayerState.SHOOT ||
                _state == PlayerState.HIT_LEFT || _state == PlayerState.HIT_RIGHT;
        }

        public bool isReady()
        {
            return _state == PlayerState.CUT_LEFT || _state == PlayerState.CUT_RIGHT ||
                _state == PlayerState.IDLE || _state == PlayerState.RUN;
        }

        public bool isGoalieReady()
        {
            return _state == PlayerState.GOALIE_READY || _state == PlayerState.GOALIE_SHUFFLE_LEFT ||
                _state == PlayerState.GOALIE_SHUFFLE_RIGHT;
        }

        /// <summary>
        /// True for any state in the ready group or the saving group below.
        /// </summary>
        public bool isGoalieState()
        {
            return isGoalieReady() || isGoalieSaving();
        }

        public bool isGoalieSaving()
        {
            return _state == PlayerState.GOALIE_SAVE_5H || _state == PlayerState.GOALIE_SAVE_HM ||
                _state == PlayerState.GOALIE_SAVE_HL || _state == PlayerState.GOALIE_SAVE_HR ||
                _state == PlayerState.GOALIE_SAVE_LL || _state == PlayerState.GOALIE_SAVE_LR;
        }

        public bool isFalling()
        {
            return _state == PlayerState.FALL_FORWARD || _state == PlayerState.FALL_BACKWARD;
        }

        public bool isJumping()
        {
            return _state == PlayerState.STANDING_JUMP || _state == PlayerState.STANDING_JUMP_LAND;
        }

        void checkDeferredState()
        {
            // Tests clip 1, the one getRunAnimation returns, inclusive at both ends, and switches
            // with zero transition so the new state starts exactly at that run phase.
            if (_instances[1].Time >= _deferredStartTime && _instances[1].Time <= _deferredEndTime)
            {
                setCurrentState(_deferredState, 0.0f);
                _deferredState = PlayerState.NONE;
            }
        }

        public AnimationInstance getRunAnimation()
        {
            return _instances[1];
        }

        public Vector3 getBallPoint()
        {
            // The bone's absolute transform is placed by the player's orientation and then the
            // model transform; with XNA's row-vector matrices, M41 to M43 hold the resulting world
            // position.
            Matrix matrix = _modelDraw.Matrices[_ballPointIndex] * _player.Orientation * _modelDraw.Transform;
            Vector3 point = new Vector3(matrix.M41, matrix.M42, matrix.M43);
            
            return point;
        }

        public Vector3 getChestPoint()
        {
            // Same composition as getBallPoint, for the chest bone.
            Matrix matrix = _modelDraw.Matrices[_chestPointIndex] * _player.Orientation * _modelDraw.Transform;
            Vector3 point = new Vector3(matrix.M41, matrix.M42, matrix.M43);

            return point;
        }

        public Vector3 getLeftFootPoint()
        {
            Matrix matrix = _modelDraw.Matrices[_leftFootPointIndex] * _player.Orientation * _modelDraw.Transform;
            Vector3 point = new Vector3(matrix.M41, matrix.M42, matrix.M43);

            return point;
        }

        public Vector3 getRightFootPoint()
        {
            Matrix matrix = _modelDraw.Matrices[_rightFootPointIndex] * _player.Orientation * _modelDraw.Transform;
            Vector3 point = new Vector3(matrix.M41, matrix.M42, matrix.M43);

            return point;
        }

        #region Action methods
        /// <summary>
        /// Static callbacks that Update invokes as desc.ActionMethodN(this); being inside the
        /// class, they can reach the controller's private fields.
        /// </summary>
        public static void setAnimTimeAfterCutLeft(StateController controller)
        {
            // Puts the run clip 75% into its cycle so running resumes at that phase after the cut;
            // the right cut below uses 25%.
            controller._instances[(int)PlayerAnimation.RUN].Time = controller._instances[(int)PlayerAnimation.RUN].Duration * 0.75f;
            controller._player.setDestinationDirection();
        }

        public static void setAnimTimeAfterCutRight(StateController controller)
        {
            controller._instances[(int)PlayerAnimation.RUN].Time = controller._instances[(int)PlayerAnimation.RUN].Duration * 0.25f;
            controller._player.setDestinationDirection();
        }

        public static void getBall(StateController controller)
        {
            controller._player.getBall();
        }

        public static void passBall(StateController controller)
        {
            // After the pass, the run clip is set to its midpoint; the quick shot, handoff and
            // long pass callbacks do the same.
            controller._player.doQuickPass();
            controller._instances[(int)PlayerAnimation.RUN].Time = controller._instances[(int)PlayerAnimation.RUN].Duration * 0.5f;
        }

        public static void quickShotBall(StateController controller)
        {
            controller._player.doQuickShot();
            controller._instances[(int)PlayerAnimation.RUN].Time = controller._instances[(int)PlayerAnimation.RUN].Duration * 0.5f;
        }

        public static void handoffBall(StateController controller)
        {
            controller._player.doHandoff();
            controller._instances[(int)PlayerAnimation.RUN].Time = controller._instances[(int)PlayerAnimation.RUN].Duration * 0.5f;
        }

        public static void longPassBall(StateController controller)
        {
            controller._player.doLongPass();
            controller._instances[(int)PlayerAnimation.RUN].Time = controller._instances[(int)PlayerAnimation.RUN].Duration * 0.5f;
        }

        public static void shootBall(StateController controller)
        {
            controller._player.doShot();
        }

        public static void doHit(StateController controller)
        {
            controller._player.doHit();
        }

        public static void loseBall(StateController controller)
        {
            controller._player.loseBall(true);
        }

        public static void maybeLoseBall(StateController controller)
        {
            controller._player.maybeLoseBall();
        }

        public static void jump(StateController controller)
        {
            controller._player.doJump();
        }

        public static void hold(StateController controller)
        {
            controller._player.doHold();
        }

        public static void playFallSound1(StateController controller)
        {
            // The sound is picked by fixed cue name; the two fall sound callbacks differ only in
            // that name.
            QuickballGame.getInstance().playAmbientSound("BODY_FALL_DIRT_1");
        }

        public static void playFallSound2(StateController controller)
        {
            QuickballGame.getInstance().playAmbientSound("BODY_FALL_DIRT_2");
        }

        public static void addFallDustParticles(StateController controller)
        {
            controller._player.addFallDustParticles();
        }

        public static void addCutLeftDustParticles(StateController controller)
        {
            controller._player.addCutLeftDustParticles();
        }

        public static void addCutRightDustParticles(StateController controller)
        {
            controller._player.addCutRightDustParticles();
        }
        #endregion
    }
}
