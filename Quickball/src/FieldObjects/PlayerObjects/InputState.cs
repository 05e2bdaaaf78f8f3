/*
 * Holds one set of player controls: a movement direction, a chosen strategy and on/off flags for
 * passing, checking, shooting, jumping and endzone actions.
 */
using Microsoft.Xna.Framework;

namespace Quickball.FieldObjects.PlayerObjects
{
    public class InputState
    {
        public Vector2 Direction;
        public bool PassSwitch;
        public bool LongPass;
        public bool Check;
        public bool Shoot;
        public bool Jump;
        public bool HoldQuickShoot;
        public GameObjects.Strategy Strategy;
        public bool EndzoneLW;
        public bool EndzoneRW;

        public InputState()
        {
            Direction = Vector2.Zero;
            Strategy = GameObjects.Strategy.NONE;
        }

        /// <summary>
        /// Resets all ten fields to the same state a new instance starts with, so the object can be
        /// reused.
        /// </summary>
        public void clear()
        {
            Direction = Vector2.Zero;
            Strategy = GameObjects.Strategy.NONE;
            PassSwitch = false;
            LongPass = false;
            Check = false;
            Jump = false;
            HoldQuickShoot = false;
            Shoot = false;
            EndzoneLW = false;
            EndzoneRW = false;
        }
    }
}
