/*
 * Names the player animations one per member, numbered in order from 0, with a final member that
 * counts them.
 */
namespace Quickball.FieldObjects.PlayerObjects
{
    public enum PlayerAnimation
    {
        JOG,
        RUN,
        IDLE,
        CUT_LEFT,
        CUT_RIGHT,
        PICKUP,
        QUICK_THROW,
        SHOOT,
        IDLE_CATCH,
        RUN_CATCH_RIGHT,
        RUN_CATCH_LEFT,
        HIT_RIGHT,
        HIT_LEFT,
        STUMBLE,
        FALL_BACK,
        FALL_FORWARD,
        STANDING_JUMP,
        STANDING_JUMP_LAND,
        SHOOT_FINAL,
        GOALIE_READY,
        GOALIE_SHUFFLE_LEFT,
        GOALIE_SHUFFLE_RIGHT,
        GOALIE_SAVE_HL,
        GOALIE_SAVE_HR,
        GOALIE_SAVE_LL,
        GOALIE_SAVE_LR,
        GOALIE_SAVE_5H,
        IDLE_HANDOFF,
        RUN_HANDOFF,

        /// <summary>
        /// Equals the number of animations listed above it (29, from JOG at 0 to RUN_HANDOFF at
        /// 28), so new animations belong above this line.
        /// </summary>
        NUM_ANIMS
    }
}
