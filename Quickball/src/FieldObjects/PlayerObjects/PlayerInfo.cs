/*
 * Holds one player's roster data: names, number, captaincy, uniform style, facial-hair flags, base
 * and sub positions, stamina, and separate statistics for the current game and the season. The
 * helper methods build display names, score points from the game statistics, and drain stamina
 * scaled by the player's stamina attribute.
 */
using Microsoft.Xna.Framework;
using Quickball;
using Quickball.GameObjects;
using Microsoft.Xna.Framework.Graphics;
using Quickball.GraphicsObjects;

namespace Quickball.FieldObjects.PlayerObjects
{
    public class PlayerInfo
    {
        //OBJECTS
        public PlayerStatistics SeasonStats;
        /// <summary>
        /// This is the statistics object handed to the constructor; SeasonStats instead starts as a
        /// new empty object.
        /// </summary>
        public PlayerStatistics GameStats;
        public PlayerAttributes Attributes;
        private string _firstName;
        private string _lastName;
        private int _number;
        private bool _captain;
        private UniformStyle _style;
        private bool _moustache;
        private bool _goatee;
        private bool _beard;
        private int _basePosition;
        private int _subPosition;
        /// <summary>
        /// Stays null until something assigns ModelDraw.
        /// </summary>
        private QModelDraw _modelDraw;

        // VARIABLES
        protected float _stamina;

        public PlayerInfo(PlayerStatistics stats, PlayerAttributes attributes, string firstName, string lastName, 
                          int number, UniformStyle style, bool captain, int basePosition)
        {
            // The sub position, facial-hair flags and stamina keep their default values of zero or
            // false until set through their properties.
            this.GameStats = stats;
            this.Attributes = attributes;
            this._firstName = firstName;
            this._lastName = lastName;
            this._number = number;
            this._style = style;
            this._captain = captain;
            this._basePosition = basePosition;
            this.SeasonStats = new PlayerStatistics();
            this._modelDraw = null;
        }

        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }

        public string LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }

        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        public int BasePosition
        {
            get { return _basePosition; }
            set { _basePosition = value; }
        }

        public QModelDraw ModelDraw
        {
            get { return _modelDraw; }
            set { _modelDraw = value; }
        }

        public int SubPosition
        {
            get { return _subPosition; }
            set { _subPosition = value; }
        }

        public float Stamina
        {
            get { return _stamina; }
            set { _stamina = value; }
        }

        public bool Captain
        {
            get { return _captain; }
            set { _captain = value; }
        }

        public bool Beard
        {
            get { return _beard; }
            set { _beard = value; }
        }

        public bool Goatee
        {
            get { return _goatee; }
            set { _goatee = value; }
        }

        public bool Moustache
        {
            get { return _moustache; }
            set { _moustache = value; }
        }

        /// <summary>
        /// Read-only, so a player's uniform style is fixed at construction.
        /// </summary>
        public UniformStyle Style
        {
            get { return _style; }
        }

        public string getFullName()
        {
            // A missing or empty first name leaves just the last name, with no leading space.
            if (string.IsNullOrEmpty(_firstName))
                return _lastName;
            return (_firstName + " " + _lastName);
        }

        public string getFirstInitLastName()
        {
            if (string.IsNullOrEmpty(_firstName))
                return _lastName;
            // The empty check above guarantees at least one character, so taking the first letter
            // cannot fail.
            return _firstName.Substring(0, 1) + ". " + _lastName;
        }

        public int getTotalPoints()
        {
            // Goals count 2, threes count 1 and touchdowns count 5, e.g. 3 goals, 1 three and 1
            // touchdown give 6 plus 1 plus 5, which is 12.
            return (GameStats.Goals * 2 + GameStats.Threes + GameStats.Touchdowns * 5);
        }

        public void updateStamina(float increment)
        {
            // The drain is scaled by the stamina attribute and the result kept between 0 and 1,
            // e.g. 0.5 minus 0.1 times 2 gives 0.3, while a larger drain stops at 0.
            Stamina = MathHelper.Clamp(Stamina - increment * Attributes.Stamina, 0.0f, 1.0f);
        }
    }
}
