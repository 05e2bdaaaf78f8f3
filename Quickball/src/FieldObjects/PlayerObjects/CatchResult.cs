namespace Quickball.FieldObjects.PlayerObjects {
    public enum GoalieState {
        RELAXED, DEFEND_TD, READY_FOR_SHOT, LOOSE_BALL_NEARBY, HAS_BALL, RETRIEVE_BALL_AFTER_SCORE, RESTART_READY, RETURNING_TO_POSITION
    }

    /// <summary>
    /// Outcome of a goalie catch attempt, listed from no attempt to a full catch.
    /// </summary>
    public enum CatchResult {
        NOT_CLOSE,  // Not a catch attempt, just a pre-run
        MISSED, // Attempt wasn't close enough
        TIPPED, // Ball barely touched Goalie's stick
        CAUGHT  // Goalie caught ball
    }
}
