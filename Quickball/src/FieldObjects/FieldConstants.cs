/*
 * Shared float constants: a unit factor and a ball test impulse.
 */
using Microsoft.Xna.Framework;

namespace Quickball.FieldObjects
{
    class FieldConstants
    {
        public const float FACTOR_ONE = 1f;

        public const float BALL_TEST_IMPULSE = 500f;

    }
}
