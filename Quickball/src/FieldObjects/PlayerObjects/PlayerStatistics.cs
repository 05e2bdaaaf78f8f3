/*
 * Holds one player's counters as public fields, zeroed on creation or reset, summed from another
 * instance with addStats, and turned into a point total with getTotalPoints.
 */
namespace Quickball.FieldObjects.PlayerObjects
{
  public class PlayerStatistics
  {
    public int Goals;
    public int Assists;
    public int Threes;
    public int Touchdowns;
    public int TDPasses;
    public int ShotsTaken;
    public int Hits;
    public int HitsTaken;
    public int Saves;
    public int GoalsAllowed;

    public PlayerStatistics()
    {
      resetStats();
    }

    public void resetStats()
    {
      Goals = 0;
      Assists = 0;
      Threes = 0;
      Touchdowns = 0;
      TDPasses = 0;
      ShotsTaken = 0;
      Hits = 0;
      HitsTaken = 0;
      Saves = 0;
      GoalsAllowed = 0;
    }

    /// <summary>
    /// Only hits, hits taken, saves, goals allowed and shots taken decide emptiness; goals,
    /// assists, threes, touchdowns and TD passes are not checked.
    /// </summary>
    public bool isEmpty()
    {
      return Hits == 0 && HitsTaken == 0 && Saves == 0 && GoalsAllowed == 0 && ShotsTaken == 0;
    }

    public void addStats(PlayerStatistics stats)
    {
      Goals += stats.Goals;
      Assists += stats.Assists;
      Threes += stats.Threes;
      Touchdowns += stats.Touchdowns;
      TDPasses += stats.TDPasses;
      ShotsTaken += stats.ShotsTaken;
      Hits += stats.Hits;
      HitsTaken += stats.HitsTaken;
      Saves += stats.Saves;
      GoalsAllowed += stats.GoalsAllowed;
    }

    /// <summary>
    /// Goals count 2, threes 1 and touchdowns 5; e.g. 2 goals, 1 three and 1 touchdown give 4 + 1 +
    /// 5 = 10 points.
    /// </summary>
    public int getTotalPoints()
    {
      return Goals*2 + Threes + Touchdowns*5;
    }
  }
}
