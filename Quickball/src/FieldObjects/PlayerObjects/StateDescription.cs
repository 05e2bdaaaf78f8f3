/*
 * Holds the data for one player animation state: the animation to play, the state that follows, a
 * duration, whether it repeats, and up to three DoAnimAction slots, each paired with a frame
 * number. The three constructors differ only in how many action slots they fill. Any slot left
 * unused is set to null with frame -1, so every field has a defined value whichever constructor is
 * used.
 */
using Quickball.CameraObjects;
using Quickball.GameObjects;

namespace Quickball.FieldObjects.PlayerObjects
{
    /// <summary>
    /// The fields are public and mutable, and none of the constructors check their arguments.
    /// Durations, frame numbers and null actions are stored exactly as passed.
    /// </summary>
    public class StateDescription
    {
        public PlayerAnimation Animation;
        public PlayerState     NextState;
        public int             Duration;
        public bool            IsRepeating;

        public DoAnimAction ActionMethod1;
        public int          ActionFrame1;

        public DoAnimAction ActionMethod2;
        public int          ActionFrame2;
        
        public DoAnimAction ActionMethod3;
        public int          ActionFrame3;

        /// <summary>
        /// Fills only the first action slot. Slots two and three get null with frame -1.
        /// </summary>
        public StateDescription(PlayerAnimation anim, PlayerState nextState, int duration, bool repeating, DoAnimAction action, int actionFrame)
        {
            Animation   = anim;
            NextState   = nextState;
            Duration    = duration;
            IsRepeating = repeating;
            ActionMethod1 = action;
            ActionFrame1 = actionFrame;
            ActionMethod2 = null;
            ActionFrame2 = -1;
            ActionMethod3 = null;
            ActionFrame3 = -1;
        }

        /// <summary>
        /// Fills the first two action slots. Slot three gets null with frame -1.
        /// </summary>
        public StateDescription(PlayerAnimation anim, PlayerState nextState, int duration, bool repeating, DoAnimAction action1, int actionFrame1, DoAnimAction action2, int actionFrame2)
        {
            Animation = anim;
            NextState = nextState;
            Duration = duration;
            IsRepeating = repeating;
            ActionMethod1 = action1;
            ActionFrame1 = actionFrame1;
            ActionMethod2 = action2;
            ActionFrame2 = actionFrame2;
            ActionMethod3 = null;
            ActionFrame3 = -1;
        }

        /// <summary>
        /// Fills all three action slots. No slot is given the null/-1 default here, so -1 appears
        /// only if a caller passes it.
        /// </summary>
        public StateDescription(PlayerAnimation anim, PlayerState nextState, int duration, bool repeating, DoAnimAction action1, int actionFrame1, DoAnimAction action2, int actionFrame2, DoAnimAction action3, int actionFrame3)
        {
            Animation = anim;
            NextState = nextState;
            Duration = duration;
            IsRepeating = repeating;
            ActionMethod1 = action1;
            ActionFrame1 = actionFrame1;
            ActionMethod2 = action2;
            ActionFrame2 = actionFrame2;
            ActionMethod3 = action3;
            ActionFrame3 = actionFrame3;
        }
    }
}
