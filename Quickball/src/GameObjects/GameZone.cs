/*
 * Names field zones relative to a team: offensive, neutral, and defensive.
 */
namespace Quickball.GameObjects
{
    public enum GameZone
    {
        OFFENSIVE,
        NEUTRAL,
        DEFENSIVE
    }
}
