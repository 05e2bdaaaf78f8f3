/*
 * Builds the stadium around the field and animates its crowd. The constructor loads each arena
 * mesh, wraps it in a wall, decoration, scoreboard or crowd component, and adds all nineteen to
 * the game's component list; Dispose removes and disposes that same set. Each Crowd is given this
 * Arena, and CrowdTexture exposes the texture that Update picks each frame through
 * setCrowdPosition. Nothing changes while paused. While team 1 is scoring, the crowd alternates
 * between two cheer frames on a fixed timer; otherwise it flips at random between two idle frames,
 * more often as home momentum rises.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Quickball.GameObjects;
using PlatformUtil;

namespace Quickball.FieldObjects
{
    public class Arena : GameComponent
    {
        public const float WALL_HEIGHT = 60f;
        public const float WALL_OPENING_RADIUS = 100f;

        /// <summary>
        /// Each outer boundary is its inner one plus a fixed thickness, so the side wall spans X
        /// 540 to 550 and Z 485 to 490.
        /// </summary>
        public const float WALL_SIDE_INNER_X = 540f;
        public const float WALL_SIDE_OUTER_X = WALL_SIDE_INNER_X + 10;
        public const float WALL_SIDE_INNER_Z = 485f;
        public const float WALL_SIDE_OUTER_Z = WALL_SIDE_INNER_Z + 5;

        public const float WALL_END_INNER_X = 375;
        public const float WALL_END_OUTER_X = WALL_END_INNER_X + 5;
        /// <summary>
        /// The end wall is placed relative to the side wall: its inner Z is 485 + 165 = 650 and its
        /// outer Z is 660.
        /// </summary>
        public const float WALL_END_INNER_Z = WALL_SIDE_INNER_Z + 165;
        public const float WALL_END_OUTER_Z = WALL_END_INNER_Z + 10;

        public static readonly Vector3 STADIUM_STD_EMISSIVE_COLOR = new Vector3(0.04f, 0.04f, 0.04f);

        /// <summary>
        /// This is the chance per Update call of swapping idle frames before momentum scaling, so
        /// at momentum 1 it is 2.5% per call.
        /// </summary>
        private const float SHIFT_CROWD_CHANCE = 0.025f;
        /// <summary>
        /// This is half the cheer cycle, in the units returned by TimeHelper.getElapsedAltMillis; a
        /// full two-frame cheer cycle is 320.
        /// </summary>
        private const long CROWD_CHEER_INTERVAL = 160;

        /// <summary>
        /// These are the four crowd poses; setCrowdPosition maps each one to exactly one crowd
        /// sprite.
        /// </summary>
        private enum CrowdPosition
        {
            NORMAL = 0,
            NORMAL_2 = 1,
            CHEER = 2,
            CHEER_2 = 3
        }

        private ArenaWall _wall;
        private ArenaDecoration _doorFrame;
        private ArenaDecoration _door;
        private ArenaDecoration _outerWall;
        private ArenaDecoration _upperDeckFrames;
        private ArenaDecoration _scoreboardFrame;
        private ArenaScoreboard _scoreboard;
        /// <summary>
        /// There are ten lower-deck sections plus the two upper decks; setFullVisibility toggles
        /// only sections 6 to 10 and the upper decks.
        /// </summary>
        private Crowd _lowerDeck;
        private Crowd _lowerDeck2;
        private Crowd _lowerDeck3;
        private Crowd _lowerDeck4;
        private Crowd _lowerDeck5;
        private Crowd _lowerDeck6;
        private Crowd _lowerDeck7;
        private Crowd _lowerDeck8;
        private Crowd _lowerDeck9;
        private Crowd _lowerDeck10;
        private Crowd _upperDeckWest;
        private Crowd _upperDeckEast;

        /// <summary>
        /// This starts at the enum default NORMAL, which matches the Crowd1 texture set in the
        /// constructor, so the first idle flip goes to NORMAL_2.
        /// </summary>
        private CrowdPosition _currentCrowdPosition;
        private Texture2D _currentCrowdTexture;

        private QuickballGame _game;

        public Arena(QuickballGame game, GameInstance gi, ContentManager content)
            : base(game)
        {
            _game = game;
            _currentCrowdTexture = _game.GameInstance.Sprites.Crowd1;

            Model m;
            
            // The same local is reused for every load; each model is handed straight to the
            // component that owns it.
            m = content.Load<Model>("meshes/field/arena/wall");
            _wall = new ArenaWall(game, m);

            m = content.Load<Model>("meshes/field/arena/door_frame");
            _doorFrame = new ArenaDecoration(game, m);

            m = content.Load<Model>("meshes/field/arena/door");
            _door = new ArenaDecoration(game, m);

            m = content.Load<Model>("meshes/field/arena/outer_wall");
            _outerWall = new ArenaDecoration(game, m);

            m = content.Load<Model>("meshes/field/arena/upper_deck_frames");
            _upperDeckFrames = new ArenaDecoration(game, m);

            m = content.Load<Model>("meshes/field/arena/scoreboard_frame");
            _scoreboardFrame = new ArenaDecoration(game, m);
            // The Color built from floats is converted back to a Vector3 of 0.4 on each channel, a
            // much stronger emissive term than STADIUM_STD_EMISSIVE_COLOR.
            _scoreboardFrame.EmissiveColor = new Color(0.4f, 0.4f, 0.4f).ToVector3();

            m = content.Load<Model>("meshes/field/arena/scoreboard");
            _scoreboard = new ArenaScoreboard(game, m);
            _scoreboard.EmissiveColor = new Color(1f, 1f, 1f).ToVector3();

            m = content.Load<Model>("meshes/field/arena/stands_lower_deck");
            _lowerDeck = new Crowd(game, m, this);

            m = content.Load<Model>("meshes/field/arena/stands_lower_deck2");
            _lowerDeck2 = new Crowd(game, m, this);

            m = content.Load<Model>("meshes/field/arena/stands_lower_deck3");
            _lowerDeck3 = new Crowd(game, m, this);

            m = content.Load<Model>("meshes/field/arena/stands_lower_deck4");
            _lowerDeck4 = new Crowd(game, m, this);

            m = content.Load<Model>("meshes/field/arena/stands_lower_deck5");
            _lowerDeck5 = new Crowd(game, m, this);

            m = content.Load<Model>("meshes/field/arena/stands_lower_deck6");
            _lowerDeck6 = new Crowd(game, m, this);

            m = content.Load<Model>("meshes/field/arena/stands_lower_deck7");
            _lowerDeck7 = new Crowd(game, m, this);

            m = content.Load<Model>("meshes/field/arena/stands_lower_deck8");
            _lowerDeck8 = new Crowd(game, m, this);

            m = content.Load<Model>("meshes/field/arena/stands_lower_deck9");
            _lowerDeck9 = new Crowd(game, m, this);

            m = content.Load<Model>("meshes/field/arena/stands_lower_deck10");
            _lowerDeck10 = new Crowd(game, m, this);

            m = content.Load<Model>("meshes/field/arena/stands_upper_deck_west");
            _upperDeckWest = new Crowd(game, m, this);

            m = content.Load<Model>("meshes/field/arena/stands_upper_deck_east");
            _upperDeckEast = new Crowd(game, m, this);

            // The components are only built above and start running once they are added here;
            // Dispose removes this exact set of nineteen, and the Arena itself is not added by
            // this constructor.
            game.Components.Add(_wall);
            game.Components.Add(_doorFrame);
            game.Components.Add(_door);
            game.Components.Add(_lowerDeck);
            game.Components.Add(_lowerDeck2);
            game.Components.Add(_lowerDeck3);
            game.Components.Add(_lowerDeck4);
            game.Components.Add(_lowerDeck5);
            game.Components.Add(_lowerDeck6);
            game.Components.Add(_lowerDeck7);
            game.Components.Add(_lowerDeck8);
            game.Components.Add(_lowerDeck9);
            game.Components.Add(_lowerDeck10);
            game.Components.Add(_upperDeckWest);
            game.Components.Add(_upperDeckEast);
            game.Components.Add(_outerWall);
            game.Components.Add(_upperDeckFrames);
            game.Components.Add(_scoreboardFrame);
            game.Components.Add(_scoreboard);
        }

        public ArenaScoreboard Scoreboard
        {
            get { return _scoreboard; }
        }

        public Texture2D CrowdTexture
        {
            get
            {
                return _currentCrowdTexture;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // While paused, the crowd keeps whatever frame it last had, including a cheer frame.
            if (!_game.GameInstance.Paused)
            {
                float shiftChance = SHIFT_CROWD_CHANCE;
                // Only a score by team 1 starts the cheer animation; a score by any other team
                // falls through to the idle branch.
                if (_game.GameInstance.State == GameState.SCORE && _game.GameInstance.ScoringTeam == 1)
                {
                    // This team has just scored a goal
                    long cheerPosition = TimeHelper.getElapsedAltMillis() % (CROWD_CHEER_INTERVAL * 2);
                    // Integer division by 160 gives 0 for the first half of the cycle and 1 for
                    // the second, so the two cheer frames alternate every 160 units.
                    if (cheerPosition / CROWD_CHEER_INTERVAL > 0)
                    {
                        setCrowdPosition(CrowdPosition.CHEER);
                    } 
                    else
                    {
                        setCrowdPosition(CrowdPosition.CHEER_2);
                    }
                }
                else
                {
                    // Throw a little more chance into switching crowd positions
                    // depending how much the home team has momentum
                    shiftChance *= (float)Math.Pow(_game.GameInstance.Teams[
                        GameInstance.HOME_TEAM].Momentum, 2);
                    // NextDouble is in [0, 1), so a chance of 1 or more flips on every call.
                    // Because the roll happens once per Update, the flip rate also depends on the
                    // update frequency.
                    if (_game.Random.NextDouble() < shiftChance)
                    {
                        // Every pose other than NORMAL_2 goes to NORMAL_2, including a cheer pose
                        // left over from a goal. After scoring ends, the crowd therefore stays
                        // cheering until this roll first succeeds.
                        if (_currentCrowdPosition == CrowdPosition.NORMAL_2)
                        {
                            setCrowdPosition(CrowdPosition.NORMAL);
                        }
                        else
                        {
                            setCrowdPosition(CrowdPosition.NORMAL_2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This shows or hides the scoreboard, the upper-deck frames and crowds, and lower-deck
        /// sections 6 to 10. The walls, door, outer wall, scoreboard frame and sections 1 to 5 stay
        /// visible either way.
        /// </summary>
        public void setFullVisibility(bool bFull)
        {
            _scoreboard.Visible = bFull;
            _upperDeckFrames.Visible = bFull;
            _upperDeckEast.Visible = bFull;
            _upperDeckWest.Visible = bFull;
            _lowerDeck6.Visible = bFull;
            _lowerDeck7.Visible = bFull;
            _lowerDeck8.Visible = bFull;
            _lowerDeck9.Visible = bFull;
            _lowerDeck10.Visible = bFull;
        }

        /// <summary>
        /// This records the pose and swaps the shared texture that CrowdTexture returns. A value
        /// outside the four poses would update the pose but leave the texture unchanged.
        /// </summary>
        private void setCrowdPosition(CrowdPosition cp)
        {
            _currentCrowdPosition = cp;
            if (cp == CrowdPosition.CHEER)
            {
                _currentCrowdTexture = _game.GameInstance.Sprites.Crowd2;
            }
            else if (cp == CrowdPosition.CHEER_2)
            {
                _currentCrowdTexture = _game.GameInstance.Sprites.Crowd2a;
            }
            else if (cp == CrowdPosition.NORMAL)
            {
                _currentCrowdTexture = _game.GameInstance.Sprites.Crowd1;
            }
            else if (cp == CrowdPosition.NORMAL_2)
            {
                _currentCrowdTexture = _game.GameInstance.Sprites.Crowd1a;
            }
        }

        /// <summary>
        /// Each child is taken out of the game's component list before it is disposed, so the game
        /// no longer updates or draws it. This runs regardless of the disposing flag, and base
        /// disposal comes last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _game.Components.Remove(_wall);
            _wall.Dispose();
            _game.Components.Remove(_doorFrame);
            _doorFrame.Dispose();
            _game.Components.Remove(_door);
            _door.Dispose();
            _game.Components.Remove(_lowerDeck);
            _lowerDeck.Dispose();
            _game.Components.Remove(_lowerDeck2);
            _lowerDeck2.Dispose();
            _game.Components.Remove(_lowerDeck3);
            _lowerDeck3.Dispose();
            _game.Components.Remove(_lowerDeck4);
            _lowerDeck4.Dispose();
            _game.Components.Remove(_lowerDeck5);
            _lowerDeck5.Dispose();
            _game.Components.Remove(_lowerDeck6);
            _lowerDeck6.Dispose();
            _game.Components.Remove(_lowerDeck7);
            _lowerDeck7.Dispose();
            _game.Components.Remove(_lowerDeck8);
            _lowerDeck8.Dispose();
            _game.Components.Remove(_lowerDeck9);
            _lowerDeck9.Dispose();
            _game.Components.Remove(_lowerDeck10);
            _lowerDeck10.Dispose();
            _game.Components.Remove(_upperDeckWest);
            _upperDeckWest.Dispose();
            _game.Components.Remove(_upperDeckEast);
            _upperDeckEast.Dispose();
            _game.Components.Remove(_outerWall);
            _outerWall.Dispose();
            _game.Components.Remove(_upperDeckFrames);
            _upperDeckFrames.Dispose();
            _game.Components.Remove(_scoreboardFrame);
            _scoreboardFrame.Dispose();
            _game.Components.Remove(_scoreboard);
            _scoreboard.Dispose();
            base.Dispose(disposing);
        }
    }
}
