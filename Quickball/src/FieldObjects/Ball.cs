/*
 * A ball backed by a BEPU Sphere. It tracks whether the ball is FREE, JUST_RELEASED or
 * IN_POSSESSION, who carried it recently, and where it has been. Each Update copies the physics
 * position into Position and turns JUST_RELEASED into FREE after a delay. On the ground it applies
 * drag, shows the marker, plays landing sounds and may restart play from a stoppage. It also
 * detects goals and records position history. grabBall starts possession, which switches off the
 * sphere's physics and gravity. releaseBall or handoffBall ends possession, and a launch velocity
 * must be applied after either call, because both zero it.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using BEPUphysics;
using BEPUphysics.Entities;

using PlatformUtil;

using Quickball.FieldObjects.PlayerObjects;
using Quickball.GameObjects;


namespace Quickball.FieldObjects {

    public class Ball : SceneObjectBase {

        public static readonly Vector3 DEFAULT_BALL_COLOR = new Vector3( 1.0f, 0.4f, 0.7f );
        /// <summary>
        /// BALL_COLOR is shared by every Ball. randomizeBallColor replaces it, and ApplyEffects
        /// draws with it.
        /// </summary>
        public static Vector3 BALL_COLOR = DEFAULT_BALL_COLOR;

        private static readonly Vector3 MARKER_FLASH_DIFFERENCE = new Vector3( 0.4f, 0.4f, 0.4f );
        private static readonly Vector3 MARKER_FLASH_COLOR1 = new Vector3( 0.1f, 0.1f, 0.1f );

        public const float BALL_MARKER_HEIGHT = 0.6f;
        public const float BALL_SHADOW_HEIGHT = 0.4f;

        public const float BALL_RADIUS = 2.2f;
        /// <summary>
        /// The marker and the ground checks treat the ball as grounded below 2.35 units (the 2.2
        /// radius plus 0.15).
        /// </summary>
        private const float SHOW_MARKER_HEIGHT = BALL_RADIUS + 0.15f;

        public const float BALL_MASS = 1.0f;

        public const float NORMAL_BALL_BOUNCINESS = .25f;
        public const float SCORE_BALL_BOUNINESS = .04f;

        private const long PASS_RELEASE_FREE_TIME = 80L;
        private const long SHOT_RELEASE_FREE_TIME = 150L;

        private const int NUM_PREV_CARRIERS = 6;
        private const float GROUND_DRAG_FACTOR = -.1f;

        private const int NUM_PREVIOUS_POSITIONS = 260; // For tutorial recording purposes

        /// <summary>
        /// _releaseTime is -1 while no release is recorded (at construction and after grabBall).
        /// </summary>
        private long _releaseTime;
        /// <summary>
        /// _saveTime is -1 when no save attempt is active. isSaveable depends on that value.
        /// </summary>
        private long _saveTime;

        private BallState _state;
        private ObjectMarker _marker;
        private ObjectMarker _shadow;

        private Sphere _sphere;
        private Vector3 _releasePoint;

        /// <summary>
        /// _previousPositions holds the newest entry at index 0, with one entry added per unpaused
        /// Update, up to 260 frames back.
        /// </summary>
        private Vector3[] _previousPositions;

        private bool _pass;

        /// <summary>
        /// _prevCarriers is ordered newest first. It holds up to six entries, and unused slots stay
        /// null.
        /// </summary>
        private Player[] _prevCarriers;
        private Player _lastContact;

        private bool _hitGround;

        private const long SAVE_ATTEMPT_DURATION = 200L;

        public const float MAX_VOLUME_VELOCITY = 200.0f;
        public const float MIN_VOLUME_VELOCITY = 10.0f;
        public const float POST_VOLUME_VELOCITY = 60.0f;

        private const float PARTICLES_PER_SECOND_PER_VELOCITY = 1.2f;
        private const int STATIONARY_PARTICLES_PER_SECOND = 0;
        private const float STATIONARY_THRESHOLD = 0.1f;


        public Ball( QuickballGame game, Model model, float radius, Vector3 position ) : base( game, model ) {

            // The sphere is added to the physics space at (0, 5, 0) and then teleported to the
            // requested position.
            _sphere = new Sphere( new Vector3( 0.0f, 5.0f, 0.0f ), radius, BALL_MASS );
            _sphere.Bounciness = NORMAL_BALL_BOUNCINESS;
            game.addPhysicsObject( _sphere );
            _sphere.TeleportTo( position );
            // The post-hit sound is played from the moment a collision pair is removed, that is,
            // as the contact ends.
            _sphere.EventManager.CollisionPairRemoved += postCollisionDetected;
            
            _scale = Vector3.One * radius;

            _state = BallState.FREE;

            _releaseTime = -1;
            _saveTime = -1;

            Texture2D markerTex = _game.Content.Load<Texture2D>( "meshes/markers/circle_marker" );
            Texture2D shadowTex = _game.Content.Load<Texture2D>( "meshes/field/ball_shadow" );
            _marker = new ObjectMarker( _game, MarkerType.CIRCLE );
            _shadow = new ObjectMarker( _game, shadowTex, 2.0f );
            _shadow.Visible = true;
            // The shadow is coloured grey by reusing the values of STATIONARY_THRESHOLD (0.1) and
            // BALL_MARKER_HEIGHT (0.6 alpha).
            _shadow.updateDiffuseColor( new Vector3( STATIONARY_THRESHOLD, STATIONARY_THRESHOLD, STATIONARY_THRESHOLD ) );
            _shadow.updateAlpha( BALL_MARKER_HEIGHT );

            _previousPositions = new Vector3[NUM_PREVIOUS_POSITIONS];

            _hitGround = false;

            _prevCarriers = new Player[NUM_PREV_CARRIERS];
        }


        public ObjectMarker Marker {
            get { return _marker; }
            set { _marker = value; }
        }


        public ObjectMarker Shadow {
            get { return _shadow; }
            set { _shadow = value; }
        }

        /// <summary>
        /// LastTouch and PreviousTouch return null until one or two carriers have been recorded.
        /// </summary>
        public Player LastTouch { get { return _prevCarriers[0]; } }
        public Player PreviousTouch { get { return _prevCarriers[1]; } }


        public Vector3 ReleasePoint {
            get { return _releasePoint; }
        }


        public Sphere Sphere {
            get { return _sphere; }
        }

        public BallState State {
            get { return _state; }
        }

        public Player LastContact {
            get { return _lastContact; }
            set { _lastContact = value; }
        }

        public long ReleaseTime {
            get { return _releaseTime; }
        }


        public bool HitGround {
            get { return _hitGround; }
        }


        public bool WasPassed {
            get { return _pass; }
        }


        public static void randomizeBallColor() {

            // A new Random is created on each call. The colour change affects every ball, since
            // BALL_COLOR is static.
            Random random = new Random();
            BALL_COLOR = new Color( (float)random.NextDouble(), (float)random.NextDouble(), (float)random.NextDouble() ).ToVector3();
        }

        /// <summary>
        /// Shifts each entry one slot older, drops the sixth, and puts the player at index 0. The
        /// same player can fill several slots if added repeatedly.
        /// </summary>
        public void addPrevCarrier( Player player ) {

            for( int i = NUM_PREV_CARRIERS - 1; i > 0; i-- ) {
                _prevCarriers[i] = _prevCarriers[i - 1];
            }
            _prevCarriers[0] = player;
        }


        /// <summary>
        /// Scans newest to oldest and returns the first carrier from the given team. It returns
        /// null if none of the last six touches belong to that team.
        /// </summary>
        public Player getMostRecentCarrier( int team ) {

            for( int i = 0; i < NUM_PREV_CARRIERS; i++ ) {
                if( _prevCarriers[i] != null && _prevCarriers[i].Team == team ) {
                    return _prevCarriers[i];
                }
            }

            return null;
        }


        public override void ApplyEffects( BasicEffect effect ) {
            effect.DiffuseColor = BALL_COLOR;
        }

        public override void Update( GameTime gameTime ) {
            // While paused, nothing updates, including the position history.
            if( _game.GameInstance.Paused ) {
                return;
            }

            Position = _sphere.CenterPosition;

            // A released ball stays JUST_RELEASED for 80 ms after a pass or 150 ms after a shot.
            // In a tutorial, when team 0 made the last contact, it stays 1500 ms. Example: a shot
            // released at 1000 ms becomes FREE on the first Update after 1150 ms.
            long releaseFreeTime = ( _game.GameInstance.TutorialState != TutorialState.NONE && _lastContact != null && _lastContact.Team == 0 ) ? 1500 : ( _pass ? PASS_RELEASE_FREE_TIME : SHOT_RELEASE_FREE_TIME );
            if( _state == BallState.JUST_RELEASED && TimeHelper.getElapsedAltMillis() - _releaseTime > releaseFreeTime ) {
                _state = BallState.FREE;
            }
            

            _shadow.Position = new Vector3( _pos.X, BALL_MARKER_HEIGHT, _pos.Z );

            updateSphereActiveness();


            // Ground handling and goal detection only run while the ball is not held.
            if( _state == BallState.FREE || _state == BallState.JUST_RELEASED ) {
                if( isOnGround() ) {
                    addFieldDrag();

                    _marker.Visible = true;
                    _marker.updateColor( DEFAULT_BALL_COLOR - MARKER_FLASH_COLOR1 );
                    _marker.Position = new Vector3( _pos.X, BALL_MARKER_HEIGHT, _pos.Z );

                    _hitGround = true;

                    float yVelocity = _sphere.LinearVelocity.Y;

                    // A landing sound plays only when falling faster than 10 units per second.
                    // Volume is |vy| / 200, capped at 1, so vy = -50 gives 0.25. The same bounce
                    // also clears every player's passed-to flag.
                    if( yVelocity < -MIN_VOLUME_VELOCITY ) {
                        float volume = Math.Min( Math.Abs( yVelocity ) / MAX_VOLUME_VELOCITY, 1.0f );
                        _game.playAmbientSound( SoundNames.BALL_HIT_2, volume );
                        _game.GameInstance.clearPassedToFlags();
                    }


                    // During a stoppage, once in-bounds play is armed, an inbound pass that
                    // nobody catches restarts play where it lands inside the field bounds.
                    if( _game.GameInstance.InBoundsReady && _game.GameInstance.isInBounds( getActualBallPosition() ) && _game.GameInstance.State == GameState.STOPPAGE ) {
                        _game.GameInstance.setGameState( GameState.IN_GAME );
                    }
                }
                else {
                    _marker.Visible = false;
                }


                // Goals count only during IN_GAME. The lower bounciness keeps the ball settled in
                // the net, and a crease violation replaces the goal when isCreaseViolation reports
                // one.
                if( checkBallInGoal() != BallInGoalState.NOT_IN_GOAL && _game.GameInstance.State == GameState.IN_GAME ) {
                    _game.GameInstance.ScoreTime = TimeHelper.getElapsedAltMillis();

                    _sphere.Bounciness = SCORE_BALL_BOUNINESS;
                    _game.playAmbientSound( SoundNames.BALL_NET_2 );

                    if( _game.GameInstance.isCreaseViolation() ) {
                        _game.GameInstance.doCreaseViolation();
                    }
                    else {
                        _game.GameInstance.doGoalScored();
                    }


                }

                _marker.Scale = Vector3.One;

            }
            else {
                _marker.Visible = true;
                // While held, the marker pulses on a 600 ms cycle and is drawn 1.8 times larger.
                _marker.updateColor( DEFAULT_BALL_COLOR - ( MARKER_FLASH_DIFFERENCE * TimeHelper.getIntervalPct( 600L ) ) );
                _marker.Scale = Vector3.One * 1.8f;
            }


            // A save attempt blocks further saves for 200 ms and then expires here.
            if( _saveTime > -1 && TimeHelper.getElapsedAltMillis() - _saveTime > SAVE_ATTEMPT_DURATION ) {
                _saveTime = -1;
            }

            addPreviousPosition( getActualBallPosition() );

            updateParticleSystem();
        }



        private void updateSphereActiveness() {
            // The held ball is left out of the physics simulation and gravity. Its position then
            // comes from whoever holds it.
            _sphere.IsActive = !( _state == BallState.IN_POSSESSION );
            _sphere.IsAffectedByGravity = !( _state == BallState.IN_POSSESSION );
        }



        /// <summary>
        /// Clears both velocities and sets the centre position before teleporting, so the ball
        /// appears at the new spot at rest. Position is synced so _pos is correct before the next
        /// Update.
        /// </summary>
        public void moveTo( Vector3 position ) {
            Sphere.LinearVelocity = Vector3.Zero;
            Sphere.AngularVelocity = Vector3.Zero;
            Sphere.CenterPosition = position;
            Sphere.TeleportTo( position );
            Position = position;
        }


        /// <summary>
        /// Uses _pos, which is only refreshed in Update or moveTo, not the live sphere position.
        /// </summary>
        public bool isOnGround() {
            return _pos.Y < SHOW_MARKER_HEIGHT;
        }

        private void updateParticleSystem() {

            if( _state != BallState.IN_POSSESSION ) {
                float velocity = _sphere.LinearVelocity.Length();               
            }
        }


        private void addFieldDrag() {
            // With mass 1, an impulse of -0.1 times the velocity removes a tenth of the current
            // velocity on each call. Example: 50 becomes 45.
            _sphere.ApplyImpulse( _sphere.CenterOfMass, _sphere.LinearVelocity * GROUND_DRAG_FACTOR );

            // Any ground contact inside either zone marks the ball as having touched down in a
            // zone.
            if( _game.GameInstance.isBallInEitherZone() ) {
                _game.GameInstance.BallTouchedInZone = true;
            }
        }


        /// <summary>
        /// Starts flight from the last synced position with zero velocity, and restarts the release
        /// timer. _pass chooses the 80 ms or 150 ms free delay.
        /// </summary>
        public void releaseBall( bool pass ) {
            _hitGround = false;
            _state = BallState.JUST_RELEASED;
            _releaseTime = TimeHelper.getElapsedAltMillis();
            _sphere.TeleportTo( _pos );
            _sphere.LinearVelocity = Vector3.Zero;
            _sphere.AngularVelocity = Vector3.Zero;
            _sphere.IsActive = true;
            _pass = pass;
        }

        /// <summary>
        /// Unlike releaseBall, the ball becomes FREE at once, with no JUST_RELEASED window, and
        /// _pass is left unchanged.
        /// </summary>
        public void handoffBall() {
            _hitGround = false;
            _state = BallState.FREE;
            _releaseTime = TimeHelper.getElapsedAltMillis();
            _sphere.TeleportTo( _pos );
            _sphere.LinearVelocity = Vector3.Zero;
            _sphere.AngularVelocity = Vector3.Zero;
            _sphere.IsActive = true;
        }


        /// <summary>
        /// While the ball is held, this returns the holder's position by scanning the 2 × 5 player
        /// grid. It returns Vector3.Zero if no player reports HasBall.
        /// </summary>
        public Vector3 getActualBallPosition() {

            if( _state == BallState.IN_POSSESSION ) {
                for( int i = 0; i < 2; i++ ) {
                    for( int j = 0; j < 5; j++ ) {
                        if( _game.GameInstance.Players[i, j].HasBall ) {
                            return _game.GameInstance.Players[i, j].Position;
                        }
                    }
                }
                return Vector3.Zero;
            }
            return _sphere.CenterPosition;
        }

        /// <summary>
        /// _releaseTime becomes -1, so getFlightTime gives no real flight time until the next
        /// release or setReleasePoint.
        /// </summary>
        public void grabBall() {
            _state = BallState.IN_POSSESSION;
            _releaseTime = -1L;
            _sphere.IsActive = false;
            _game.GameInstance.clearPassedToFlags();
            _hitGround = false;

            if( _game.GameInstance.isBallInEitherZone() ) {
                _game.GameInstance.BallTouchedInZone = true;
            }
        }


        public void setReleasePoint() {
            _releasePoint = _pos;
            // This also overwrites the release time, so getFlightTime counts from this point.
            _releaseTime = TimeHelper.getElapsedAltMillis();
        }


        public bool isInPossession() {
            return _state == BallState.IN_POSSESSION;
        }

        public bool isFree() {
            return _state == BallState.FREE;
        }


        public bool isSaveable() {
            return _saveTime == -1L;
        }


        public void setSaveAttempt() {
            _saveTime = TimeHelper.getElapsedAltMillis();
        }


        public long getFlightTime() {
            return TimeHelper.getElapsedAltMillis() - _releaseTime;
        }


        /// <summary>
        /// The goal volume is |X| &lt; 23.8 and Y &lt; 43.8, between 402.2 and 421.8 units deep.
        /// Negative Z is the north goal and positive Z is the south goal.
        /// </summary>
        public BallInGoalState checkBallInGoal() {

            if( _pos.Y < 43.8f && Math.Abs( _pos.X ) < 23.8f ) {
                if( _pos.Z < -402.2f && _pos.Z > -421.8f ) {
                    return BallInGoalState.IN_NORTH_GOAL;
                }
                if( _pos.Z > 402.2f && _pos.Z < 421.8f ) {
                    return BallInGoalState.IN_SOUTH_GOAL;
                }
            }
            return BallInGoalState.NOT_IN_GOAL;
        }


        public Vector3 getPreviousPosition( int index ) {
            // Valid indices run from 0 to 259, where 0 is the latest frame. Anything else throws.
            if( index >= NUM_PREVIOUS_POSITIONS || index < 0 ) {
                throw new InvalidOperationException( "Illegal time index: " + index );
            }
            return _previousPositions[index];
        }


        private void addPreviousPosition( Vector3 position ) {
            for( int i = NUM_PREVIOUS_POSITIONS - 1; i > 0; i-- ) {
                // While the ball is held, every slot is overwritten with the current position.
                // History after a catch therefore starts flat at the holder's position and only
                // spreads out once the ball is free.
                if( _state == BallState.IN_POSSESSION ) {
                    _previousPositions[i] = position;
                }
                else {
                    _previousPositions[i] = _previousPositions[i - 1];
                }
            }
            _previousPositions[0] = position;
        }



        public void postCollisionDetected( Entity sender, Entity other ) {
            // Which one's the ball                 
            Entity ball = other;
            // The ball is whichever of the two entities is a Sphere.
            if( sender is Sphere ) {
                ball = sender;
            }

            // The post sound plays when the ball's centre is above 4.55 or the other entity is a
            // Cylinder. It stays silent in the SCORE state, with volume equal to speed / 60,
            // capped at 1.
            if( ball.CenterPosition.Y > 4.55f || other is Cylinder ) {
                
                if ( _game.GameInstance.State != GameState.SCORE ) {
                    float velocity = _sphere.LinearVelocity.Length();
                    float normalVolume = Math.Min( velocity / POST_VOLUME_VELOCITY, 1.0f );
                    _game.playAmbientSound( SoundNames.BALL_HIT_POST_1, normalVolume );
                }
            }
        }
    }
}
