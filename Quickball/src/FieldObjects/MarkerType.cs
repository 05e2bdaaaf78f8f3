
/*
 * The kinds of field marker that ObjectMarker can draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using PlatformUtil;


namespace Quickball.FieldObjects {
    public enum MarkerType { 
        ARROWS,
        CIRCLE,
        GOAL_CREASE,
        TEXTURE
    }
}
