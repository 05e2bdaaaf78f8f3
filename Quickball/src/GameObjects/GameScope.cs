/*
 * Says whether the game runs locally, as network host, or as client.
 */
namespace Quickball.GameObjects
{
    public enum GameScope
    {
        LOCAL,
        HOST,
        CLIENT
    }
}
