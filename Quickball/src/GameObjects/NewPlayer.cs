/*
 * Pairs a player's info with a new position index; the constructor sets both fields together.
 */
using Quickball.FieldObjects.PlayerObjects;

namespace Quickball.GameObjects
{
    public struct NewPlayer
    {
        public PlayerInfo Player;
        public int NewPosition;

        public NewPlayer(PlayerInfo p, int np)
        {
            Player = p; NewPosition = np;
        }
    }
}
