/*
 * Places a banner object at a fixed height beside one of the four field edges. The constructor
 * passes BANNER_SIZE to the base marker. It then picks an orientation matrix and X or Z
 * coordinates from the side, and from LEFT, RIGHT or a centred default. All placement happens
 * once, at construction. The class keeps the side and banner position, but nothing in it changes
 * the placement afterwards.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Quickball.FieldObjects
{
    public class FieldBanner : ObjectMarker
    {
        protected const int BANNER_SIZE = 25;

        protected const float BANNER_DEPTH_OFFSET = 0.5f;

        /// <summary>
        /// Height given to every banner before the side switch; no case overrides Y.
        /// </summary>
        protected const float BANNR_HEIGHT = 32f;
        /// <summary>
        /// Offset of left and right banners along the north and south edges; east and west banners
        /// use SIDE_Z_OFFSET along Z instead.
        /// </summary>
        protected const float END_X_OFFSET = 220f;
        protected const float SIDE_Z_OFFSET = 400.0f;

        protected BannerPosition _bannerPosition;
        protected Side _side;

        public FieldBanner (QuickballGame game, Texture2D texture, Side side, BannerPosition bannerPosition) : base(game, texture, BANNER_SIZE)
        {

            _side = side;
            _bannerPosition = bannerPosition;
            _pos.Y = BANNR_HEIGHT;
            // A side outside the four cases leaves _ori and the X and Z position as the base
            // constructor set them.
            switch (side)
            {
                case Side.NORTH:    // near side
                    // XNA matrices apply left to right, so the banner is first turned half a turn
                    // about Y and then tipped a quarter turn about X; the south case uses only the
                    // tip.
                    _ori = (Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateRotationX(MathHelper.PiOver2));

                    _pos.Z = -649.5f;
                    switch (_bannerPosition)
                    {
                        case BannerPosition.LEFT:
                            // LEFT and RIGHT take opposite signs on opposite edges: north LEFT
                            // sits at x = -220 while south LEFT sits at x = +220, and likewise
                            // east LEFT at z = -400 against west LEFT at z = +400.
                            _pos.X = -END_X_OFFSET;
                            break;
                        case BannerPosition.RIGHT:
                            _pos.X = END_X_OFFSET;
                            break;
                        default:
                            _pos.X = 0;
                            break;

                    }
                    break;

                case Side.SOUTH:        // far side
                    _ori = Matrix.CreateRotationX(MathHelper.PiOver2);
                    
                    _pos.Z = 649.5f;
                    switch (_bannerPosition)
                    {
                        case BannerPosition.LEFT:
                            _pos.X = END_X_OFFSET;
                            break;
                        case BannerPosition.RIGHT:
                            _pos.X = -END_X_OFFSET;
                            break;
                        default:
                            _pos.X = 0;
                            break;

                    }
                    break;

                case Side.EAST:
                    // A quarter turn about Y, then a quarter turn about Z; the west case uses the
                    // negated angle for both.
                    _ori = (Matrix.CreateRotationY(MathHelper.PiOver2) * Matrix.CreateRotationZ(MathHelper.PiOver2));
                    
                    _pos.X = 539.5f;
                    switch (_bannerPosition)
                    {
                        case BannerPosition.LEFT:
                            _pos.Z = -SIDE_Z_OFFSET;
                            break;
                        case BannerPosition.RIGHT:
                            _pos.Z = SIDE_Z_OFFSET;
                            break;
                        default:
                            _pos.Z = 0;
                            break;
                    }
                    break;
                case Side.WEST:
                    _ori = Matrix.CreateRotationY(-MathHelper.PiOver2) * Matrix.CreateRotationZ(-MathHelper.PiOver2);

                    _pos.X = -539.5f;
                    switch (_bannerPosition)
                    {
                        case BannerPosition.LEFT:
                            _pos.Z = SIDE_Z_OFFSET;
                            break;
                        case BannerPosition.RIGHT:
                            _pos.Z = -SIDE_Z_OFFSET;
                            break;
                        default:
                            _pos.Z = 0;
                            break;
                    }
                    break;
            }
        }

    }
}
