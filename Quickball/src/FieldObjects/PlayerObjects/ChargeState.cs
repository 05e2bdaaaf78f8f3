/*
 * Which kind of throw is being charged, if any.
 */
using Microsoft.Xna.Framework;


namespace Quickball.FieldObjects.PlayerObjects {
    public enum ChargeState {
        SHOT,
        PASS,
        NONE
    }



}
