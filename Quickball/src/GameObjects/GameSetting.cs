/*
 * Identifiers for configurable match settings, plus small enums for game type, crowd mood and ball
 * play style. The numbered groups pair a time-limit mode with its game time and score limits.
 * InboundActions is a parameterless callback type.
 */
namespace Quickball.GameObjects {
    public enum GameSettingID {

        ////////// Setting Types //////////
        TIME_LIMIT_1,
        GAME_TIME_LIMIT,
        GAME_SCORE_LIMIT,


        TIME_LIMIT_2,
        GAME_TIME_LIMIT_2,
        GAME_SCORE_LIMIT_2,

        TIME_LIMIT_3,
        GAME_TIME_LIMIT_3,
        GAME_SCORE_LIMIT_3,

        ////////// Choices //////////

        TEAM_1_SETUP,
        TEAM_2_SETUP,

        HALVES_TYPE,
        MERCY_SETTING,

        THIRD_GOAL_SETTING,

        BALL_COLOR_SETTING,
        PERIOD_COUNT,
        

        WIN_BY_SETTING,
        COUNTER_BY
    }
    public enum GameType { DUAL, TRIPLE }
    public enum AudienceState { QUIET, STANDARD, JUBILANT }

    
    public enum BallPlayType { NORMAL, FOLLOW }

    public delegate void InboundActions();

}
