
/*
 * Positions a banner can take: left, centre or right.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


using PlatformUtil;

namespace Quickball.FieldObjects {
    public enum BannerPosition {
        LEFT,
        CENTER,
        RIGHT
    }



}
