/*
 * Tracks one running league season: a shuffled order of 20 regular-season weeks of 12 games,
 * per-team random strength offsets, the human players and their teams, unlock notifications, and
 * the playoffs once the season ends. A fresh league builds its schedule and offsets in the first
 * constructor. A loaded one is made with the short constructor and then filled by
 * LeagueSaveData.loadData through loadSeason. Each addResult records a score into team stats and
 * season results, advances the game and week counters, starts the playoffs after 20 weeks, and
 * writes the league to storage through saveLeague.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;
using Quickball.GraphicsObjects;

namespace Quickball.LeagueObjects
{

  public struct LeaguePlayer
  {
    public String Name;
    public TeamNames Team;

    public LeaguePlayer(String name, TeamNames team) 
    {
       Name = name;
       Team = team;
    }
  }
  public class LeagueInstance
  {
    /// <summary>
    /// Strides for the week order. Each shares no factor with 20, so stepping by one of them mod 20
    /// reaches all 20 weeks once; e.g. 3 gives 0, 3, 6, 9, 12, 15, 18, 1, 4, and so on.
    /// </summary>
    private static readonly int[] WEEK_PRIME_SEED = {1,3,7,11,13,17};
    /// <summary>
    /// Each team's strength offset is drawn uniformly from the range -2 up to but not including 2.
    /// </summary>
    private const float TEAM_STRENGTH_VARIANCE = 2.0f;

    // Stored parameters
    private League _league;
    private int _numPlayers;
    private Quickball.AI.AgentSkill _aiSkill;
    private Quickball.AI.AgentSkill _minAiSkill;
    private String _name;
    private int _periodLength;
    private int _weekIndex;
    private int[] _weekMappings;
    private int _weeksCompleted;
    private int _game;
    private int _startingWeek;
    private float[] _teamStrengthOffset;
    private PlayoffInstance _playoffs;
    private UnlockableNotification[] _notifications;
    private LeaguePlayer[] _players;
    

    // Made for a fresh league.

    public LeagueInstance(League league, int players, Quickball.AI.AgentSkill aiSkill)
    {
      _league = league;
      _league.SeasonResults = new SeasonResults();
      _game = 0;
      _numPlayers = players;
      _aiSkill = aiSkill;
      _minAiSkill = aiSkill;
      _players = new LeaguePlayer[_numPlayers];

      // One notification slot for each of the unlockable teams, indexed by UnlockableTeams.
      _notifications = new UnlockableNotification[(int)UnlockableTeams.NUM_UNLOCKABLES];
      // One offset per team; the team loops further down also assume 24 teams.
      _teamStrengthOffset = new float[24];
      Random rand = new Random();
      for (int i = 0; i < _teamStrengthOffset.Length; i++)
        _teamStrengthOffset[i] = ((float)rand.NextDouble())*2*TEAM_STRENGTH_VARIANCE - TEAM_STRENGTH_VARIANCE;

      initSchedule();
    }

    /// <summary>
    /// Loading constructor, called by loadSeason: fields not set here are left for
    /// LeagueSaveData.loadData. The minimum skill starts at the top level so the AISkill setter can
    /// only lower it.
    /// </summary>
    public LeagueInstance(League league)
    {
      _league = league;
      _minAiSkill = AI.AgentSkill.SUPERSTAR;
      _notifications = new UnlockableNotification[6];
    }

    public int NumPlayers
    {
      get { return _numPlayers; }
      set { _numPlayers = value; }
    }
 

    public LeaguePlayer[] Players
    {
      get { return _players; }
      set { _players = value; }
    }

    public League League
    {
      get { return _league; }
    }

    public Quickball.AI.AgentSkill MinAISkill
    {
      get { return _minAiSkill; }
    }

    public Quickball.AI.AgentSkill AISkill
    {
      get { return _aiSkill; }
      // The minimum only ever drops, so MinAISkill keeps the lowest skill the season has been set
      // to.
      set 
      { 
        _aiSkill = value; 
        if (value < _minAiSkill)
          _minAiSkill = value;
      }
    }

    public PlayoffInstance Playoffs
    {
      get { return _playoffs; }
      set { _playoffs = value; }
    }

    public String Name
    {
      get { return _name; }
      set { _name = value; }
    }

    public int PeriodLength
    {
      get { return _periodLength; }
      set { _periodLength = value; }
    }

    public int Week
    {
      get { return _weekMappings[_weekIndex]; }
    }

    /// <summary>
    /// The week after the current one, wrapping index 19 back to 0.
    /// </summary>
    public int NextWeek
    {
      get 
      { 
        int index = _weekIndex+1;
        if (index >= 20)
          index = 0;
        return _weekMappings[index]; 
      }
    }

    public int WeeksCompleted
    {
      get { return _weeksCompleted; }
      // Reaching 20 completed weeks through this setter also starts the playoffs.
      set 
      { 
        _weeksCompleted = value;
        if (_weeksCompleted >= 20)
          startPlayoffs();
      }
    }

    public int Game
    {
      get { return _game; }
      set { _game = value; }
    }

    public int WeekIndex
    {
      get { return _weekIndex; }
      set { _weekIndex = value; }
    }

    public int StartingWeek
    {
      get { return _startingWeek; }
      set { _startingWeek = value; }
    }

    public int[] WeekMappings
    {
      get { return _weekMappings; }
      set { _weekMappings = value; }
    }

    public float[] TeamStrengths
    {
      get { return _teamStrengthOffset; }
      set { _teamStrengthOffset = value; }
    }

    public UnlockableNotification[] Notifications
    {
      get { return _notifications; }
      set { _notifications = value; }
    }

    /// <summary>
    /// Fills _weekMappings with multiples of a random stride mod 20, then picks a random starting
    /// position in that order and resets the game counter.
    /// </summary>
    private void initSchedule()
    {
      Random rand = new Random();
      int multIndex = rand.Next(WEEK_PRIME_SEED.Length);
      int multByPrime = WEEK_PRIME_SEED[multIndex];
      int val = 0;
      _weekMappings = new int[20];
      for (int i = 0; i < 20; i++)
      {
        _weekMappings[i] = val % 20;
        val += multByPrime;
      }

      _startingWeek = rand.Next(20);
      _weekIndex = _startingWeek;
      _game = 0;
    }

    /// <summary>
    /// Get the actual week (from our scheduled weeks) for a given week (of weeks 0 through 19 for each game).
    /// </summary>
    /// <param name="weekIndex"></param>
    /// <returns></returns>
    public int getActualWeek(int weekIndex)
    {
      // Counts from the starting position; e.g. start 18 and weekIndex 5 give position 3, which
      // with stride 3 maps to week 9.
      int tmpWeek = (weekIndex+_startingWeek)%20;
      return _weekMappings[tmpWeek];
    }

    /// <summary>
    /// Returns null when no human controls the team; checkUnlocks uses this as its test for a user
    /// team.
    /// </summary>
    public String getUserForTeam(TeamNames team)
    {
      for (int i = 0; i < _players.Length; i++ )
        if (_players[i].Team == team)
          return _players[i].Name;
      return null;
    }

    /// <summary>
    /// Builds an empty instance with the loading constructor, then lets saveData fill its fields by
    /// reference.
    /// </summary>
    public static LeagueInstance loadSeason(LeagueSaveData saveData, League league)
    {
      LeagueInstance season = new LeagueInstance(league);
      saveData.loadData(ref season);
      return season;
    }

    /// <summary>
    /// player must be below NumPlayers, the length of _players.
    /// </summary>
    public void setLeaguePlayer(int player, String name, TeamNames team)
    {
      LeaguePlayer p = new LeaguePlayer(name, team);
      _players[player] = p;
    }

    public void addResult(int visitingScore, int homeScore, bool ot)
    {
      // In the playoffs the result goes to PlayoffInstance, and the regular-season counters are
      // left unchanged.
      if (_playoffs != null)
      {
        _playoffs.addResult(visitingScore, homeScore, ot);
        QuickballGame.getInstance().doStorageOperation(new QuickballGame.StorageDeviceOperation(saveLeague), true);
        checkUnlocks();
        return;
      }
      // Teams are looked up with the current mapped Week and game before _game advances.
      int visitingTeam = (int)(_league.Schedule.getGame(Week, _game).VisitingTeam);
      int homeTeam = (int)(_league.Schedule.getGame(Week, _game).HomeTeam);
      _league.Teams[visitingTeam].SeasonStats.addResult(visitingScore, homeScore, ot);
      // The home team's stats take the two scores in its own for/against order.
      _league.Teams[homeTeam].SeasonStats.addResult(homeScore, visitingScore, ot);

      _league.SeasonResults.setGame(Week, _game, visitingScore, homeScore, ot);

      _game++;
      // Twelve games make a week. After the last one, the week position wraps at 20, while
      // completed weeks keep counting until the playoffs start at 20.
      if (_game >= 12)
      {
        _game = 0;
        _weekIndex++;
        _weeksCompleted++;
        if (_weekIndex >= 20) 
        { 
          _weekIndex = 0;
        }
        if (_weeksCompleted >= 20)
        {
          startPlayoffs();
        }
      }

      // Every regular-season result is saved immediately.
      QuickballGame.getInstance().doStorageOperation(new QuickballGame.StorageDeviceOperation(saveLeague), true);
    }

    // Starts the playoffs, duh
    private void startPlayoffs()
    {
      // Creates the playoffs only once, so repeated calls just recheck the unlocks.
      if (_playoffs == null)
        _playoffs = new PlayoffInstance(this);
      checkUnlocks();
    }

    /// <summary>
    /// An unlock is granted when a human's team leads the league: the most points scored for MWF,
    /// the fewest points conceded for PIRATE.
    /// </summary>
    public void checkUnlocks()
    {
      // Only player 1 unlocks, only vs CPU, only for challenging+ levels
      if (_numPlayers == 1 && _aiSkill >= Quickball.AI.AgentSkill.GOOD)
      { 
        TeamNames team = (TeamNames)getHighestScoringTeam();
        if (getUserForTeam(team) != null)
          _notifications[(int)UnlockableTeams.MWF] = UnlockableNotification.UNLOCKED;
        
        team = (TeamNames)getBestDefensiveTeam();
        if (getUserForTeam(team) != null)
          _notifications[(int)UnlockableTeams.PIRATE] = UnlockableNotification.UNLOCKED;
      }
    }

    private int getHighestScoringTeam()
    {
      // The strict comparison keeps the first team on a tie; if no team has scored, -1 is
      // returned.
      int largest = 0;
      int index = -1;
      for (int i = 0; i < 24; i++)
      {
        int score = _league.Teams[i].SeasonStats.PointsFor;
        if (score > largest)
        {
          largest = score;
          index = i;
        }
      }
      return index;
    }

    private int getBestDefensiveTeam()
    {
      // Starts above any expected total; on a tie the first team wins.
      int smallest = 99999;
      int index = -1;
      for (int i = 0; i < 24; i++)
      {
        int score = _league.Teams[i].SeasonStats.PointsAgainst;
        if (score < smallest)
        {
          smallest = score;
          index = i;
        }
      }
      return index;
    }

    /// <summary>
    /// Opens the storage container synchronously by blocking on the async wait handle.
    /// </summary>
    private static StorageContainer openContainer(StorageDevice storageDevice)
    {

        IAsyncResult result = storageDevice.BeginOpenContainer("QuickballLoadLeague", null, null);

        result.AsyncWaitHandle.WaitOne();

        StorageContainer container = storageDevice.EndOpenContainer(result);

        result.AsyncWaitHandle.Close();

        return container;
    }

    /// <summary>
    /// Saves down the league file. 
    /// </summary>
    /// <param name="device"></param>
    public void saveLeague(StorageDevice device)
    {
        // With no connected device, the save is skipped without error.
        if (device == null || !device.IsConnected)
        {
            return;
        }

        StorageContainer container = openContainer(device);

        try
        {
            // define a directory name in the savegame container
            string saveGameName = "SavedLeagues/";

            // check if directory already exists
            if (!container.DirectoryExists(saveGameName))
            {
                container.CreateDirectory(saveGameName);
            }

            // Save the save game data
            string filename = Path.Combine(saveGameName, _name + ".qbl");

            // open a file, this will create it if it doesn't exist
            StreamWriter writeStream;
            System.IO.Stream stream = container.OpenFile(filename, FileMode.Create);
            writeStream = new System.IO.StreamWriter(stream);

            // A LeagueSaveData snapshot of this instance is serialized as XML to
            // SavedLeagues/<name>.qbl, replacing any earlier file.
            XmlSerializer x = new XmlSerializer(typeof(LeagueSaveData));

            LeagueSaveData saveData = new LeagueSaveData();
            saveData.setData(this);
            x.Serialize(stream, saveData);

            // close the stream to ensure it saves the data
            stream.Close();
        }
        finally
        {
            // The container is disposed even when writing throws, so it is not left open.
            if (container != null)
            {
                container.Dispose();
            }
        }
    }
  }
}
