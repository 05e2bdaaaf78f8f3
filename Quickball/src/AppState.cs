/*
 * The top-level screens the application can be in.
 */
namespace Quickball {
    public enum AppState {
        SPLASH,
        MENUS,
        GAME
    }

}
