/*
 * Tracks an unlockable through locked, unlocked, and notified.
 */
namespace Quickball.LeagueObjects
{
    public enum UnlockableNotification
    {
        LOCKED,
        UNLOCKED,
        NOTIFIED
    }
}
