
/*
 * Declares a delegate type for animation actions that act on a StateController.
 */
using Microsoft.Xna.Framework;


using PlatformUtil;


namespace Quickball.FieldObjects.PlayerObjects {
    /// <summary>
    /// Any void method taking one StateController can be assigned here.
    /// </summary>
    public delegate void DoAnimAction( StateController obj );

}
