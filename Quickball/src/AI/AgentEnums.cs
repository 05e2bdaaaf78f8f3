/*
 * Enumerations for the AI agents: player skill tiers, ball-carrier plays, defensive actions, and
 * the defensive and offensive states an agent can be in. Each set includes a NONE or STOPPAGE
 * value for when no normal play applies.
 */
namespace Quickball.AI {
    public enum AgentSkill {
        POOR,
        AVERAGE,
        GOOD,
        SUPERSTAR
    }

    public enum BallPlay {
        NONE,
        GET_SHOT,
        USE_SCREEN,
        AVOID_DEFENSE,
        THROW_TD,
        MAKE_MOVE,
        STOPPAGE
    }

    public enum DefendAction {
        NONE,
        CHECK,
        HOLD
    }

    public enum DefensiveState {
        NONE,
        GUARDING_OPPONENT,
        BEATEN,
        ZONE,
        CHERRY_PICKING,
        STOPPAGE
    }

    public enum OffensiveState {
        NONE,
        RUN_FORWARD,
        GET_OPEN,
        SET_SCREEN,
        SWITCH_SIDES,
        CRASH_GOAL,
        REST,
        SHOOTING_RETREAT,
        STOPPAGE
    }
}
