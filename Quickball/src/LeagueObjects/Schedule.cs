/*
 * Holds the season's games in a grid of NUM_WEEKS weeks by 12 games. addGame fills the grid in
 * call order, twelve slots per week. It places each game by its own counters, not by the week and
 * game numbers it is given; those are only stored on each LeagueGame.
 */
namespace Quickball.LeagueObjects
{
    public class Schedule
    {
        public const int GAMES_PER_WEEK = 12;
       
        private LeagueGame[,] _games;
        private int _week;
        private int _game;

        public Schedule()
        {

            _games = new LeagueGame[League.NUM_WEEKS, GAMES_PER_WEEK];
            _week = 0;
            _game = 0;
        }

        public LeagueGame[,] Games
        {
            get { return _games; }
        }

        public LeagueGame getGame(int week, int gameNumber)
        {
            // Weeks past the season return null; a negative week, or a game number outside 0 to
            // 11, throws.
            if (week >= League.NUM_WEEKS) return null;

            return _games[week, gameNumber];
        }

        public void addGame(int weekNumber, TeamNames visitingTeam, TeamNames homeTeam, int gameNumber)
        {
            LeagueGame game = new LeagueGame(weekNumber, visitingTeam, homeTeam, gameNumber);
            _games[_week, _game] = game;
            _game++;
            if (_game >= GAMES_PER_WEEK)
            {
                _game = 0;
                _week++;
            }
        }


    }

    public class LeagueGame
    {
       
        public TeamNames VisitingTeam;
        public TeamNames HomeTeam;
        public int GameNumber;
        public int WeekNumber;

        public LeagueGame(int weekNumber, TeamNames visitingTeam, TeamNames homeTeam, int gameNumber)
        {
            VisitingTeam = visitingTeam;
            HomeTeam = homeTeam;
            GameNumber = gameNumber;
            WeekNumber = weekNumber;
        }
    }
}
