/*
 * Lists the player states, with NONE at 0 and a final member that counts all of them.
 */
namespace Quickball.FieldObjects.PlayerObjects
{
    public enum PlayerState
    {
        NONE = 0,
        RUN,
        IDLE,
        CUT_LEFT,
        CUT_RIGHT,
        PICKUP,
        QUICK_THROW,
        SHOOT,
        /// <summary>
        /// From here down, the numbers stop matching PlayerAnimation (SHOOT_FINAL is 8 here but 18
        /// there), so convert between the two by name, not by casting.
        /// </summary>
        SHOOT_FINAL,
        LONG_PASS,
        LONG_PASS_FINAL,
        IDLE_CATCH,
        RUN_CATCH_RIGHT,
        RUN_CATCH_LEFT,
        HIT_RIGHT,
        HIT_LEFT,
        STUMBLE,
        FALL_BACKWARD,
        FALL_FORWARD,
        STANDING_JUMP,
        STANDING_JUMP_LAND,
        IDLE_HOLD,
        RUNNING_HOLD,
        GOALIE_READY,
        GOALIE_SHUFFLE_LEFT,
        GOALIE_SHUFFLE_RIGHT,
        GOALIE_SAVE_HL,
        GOALIE_SAVE_HM,
        GOALIE_SAVE_HR,
        GOALIE_SAVE_LL,
        GOALIE_SAVE_LR,
        GOALIE_SAVE_5H,
        IDLE_HANDOFF,
        RUN_HANDOFF,
        QUICK_SHOT,
        /// <summary>
        /// Equals 35 and counts NONE as well as the 34 real states, since NONE sits at 0.
        /// </summary>
        NUM_STATES
    }
}
