/*
 * Tells whether a player is driven locally, by AI, or over the network.
 */
namespace Quickball.FieldObjects.PlayerObjects
{
    public enum PlayerSource
    {
        LOCAL,
        AI,
        NETWORK
    }
}
