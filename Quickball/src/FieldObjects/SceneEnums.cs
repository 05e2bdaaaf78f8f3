/*
 * Where the ball is relative to the goals, and who controls it.
 */
namespace Quickball.FieldObjects {
    public enum BallInGoalState {
        NOT_IN_GOAL,
        IN_NORTH_GOAL,
        IN_SOUTH_GOAL
    }
    public enum BallState { FREE, JUST_RELEASED, IN_POSSESSION }
}
