using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.LeagueObjects;
using Quickball.GameObjects;



namespace Quickball.GameObjects
{
    /// <summary>
    /// A Team model that contains methods and members specific to a team during gameplay,
    /// as well as those used for league play and beyond.
    /// </summary>
    public class Team
    {


        /// <summary>
        /// Every loop in this class walks exactly ROSTER_SIZE entries of _players. Any Players
        /// array assigned later must hold at least this many non-null entries.
        /// </summary>
        public const int ROSTER_SIZE = 10;
        private static readonly string[] TEXTURE_STYLE_NAMES = {
                "whiteskin_darkhair",
                "whiteskin_blond",
                "whiteskin_bald",
                "whiteskin_redhead", 
                "blackskin_hair",
                "blackskin_bald",
                "brownskin"};

        // the amount each attribute should decrement
        private const float ATTRIBUTE_DECREMENT = 0.3f;

        private const string BASE_TEXTURE_PATH = "teams/";


        private string _city, _name, _abbreviation, _synopsis;
        private Color _primaryColor, _secondaryColor;
        
        private Conference _conference;
        private Division _division;

        private PlayerInfo[] _players;
        
        
        private Texture2D[] _textures;
        private Texture2D _logo, _captain;
        private ContentManager _content;
        
        
        // fonts for number text
        private string _numberFontName;
        private ColorType _homeNumberColor;
        private ColorType _homeNumberTrimColor;
        private ColorType _awayNumberColor;
        private ColorType _awayNumberTrimColor;
        private bool _trimShadow;


        private TeamSeasonStats _seasonStats;

        private int _score;
        private int[] _periodScore;

        private Strategy _strategy;

        private float _momentum = 0f;


        /// <summary>
        /// Construct a new Team object.
        /// </summary>
        /// <param name="content">ContentManager needed to load Team textures.</param>
        public Team( ContentManager content )
        {
            _players = new Quickball.FieldObjects.PlayerObjects.PlayerInfo[ROSTER_SIZE];
            
            // The array has one slot per style plus two. loadTextures fills index 0 and index 8,
            // the last slot, with the goalie texture.
            _textures = new Texture2D[TEXTURE_STYLE_NAMES.Length + 2];
            _content = content;

            // set default strategy
            _strategy = Strategy.NORMAL;

            // This holds per-period scores for up to 20 periods. Any higher period index would run
            // past the array.
            _periodScore = new int[20];
        }
    
    
        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        /// <value>
        /// The city.
        /// </value>
        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                _city = value;
            }
        }
    
     
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }


        /// <summary>
        /// Gets or sets the season stats.
        /// </summary>
        /// <value>
        /// The season stats.
        /// </value>
        public TeamSeasonStats SeasonStats
        {
            get
            {
                return _seasonStats;
            }
            set
            {
                _seasonStats = value;
            }
        }


        /// <summary>
        /// Gets or sets the name of the number font, which is the name used to look up the bitmap font.
        /// </summary>
        /// <value>
        /// The name of the number font.
        /// </value>
        public string NumberFontName
        {
            get
            {
                return _numberFontName;
            }
            set
            {
                _numberFontName = value;
            }
        }


        /// <summary>
        /// Gets or sets the color of the home uniform numbers.
        /// This value is the name of the color, but the actual color is based
        /// on the game instance being played
        /// </summary>
        /// <value>
        /// The color of the home uniform numbers.
        /// </value>
        public ColorType HomeNumberColor
        {
            get
            {
                return _homeNumberColor;
            }
            set
            {
                _homeNumberColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the home uniform number trim.
        /// This value is the name of the color, but the actual color is based
        /// on the game instance being played
        /// </summary>
        /// <value>
        /// The color of the home uniform number trim.
        /// </value>
        public ColorType HomeNumberTrimColor
        {
            get
            {
                return _homeNumberTrimColor;
            }
            set
            {
                _homeNumberTrimColor = value;
            }
        }


        /// <summary>
        /// Gets or sets the color of the away uniform numbers.
        /// This value is the name of the color, but the actual color is based
        /// on the game instance being played
        /// </summary>
        /// <value>
        /// The color of the away uniform numbers.
        /// </value>
        public ColorType AwayNumberColor
        {
            get
            {
                return _awayNumberColor;
            }
            set
            {
                _awayNumberColor = value;
            }
        }


        /// <summary>
        /// Gets or sets the color of the away uniform number trim.
        /// This value is the name of the color, but the actual color is based
        /// on the game instance being played
        /// </summary>
        /// <value>
        /// The color of the away uniform number trim.
        /// </value>
        public ColorType AwayNumberTrimColor
        {
            get
            {
                return _awayNumberTrimColor;
            }
            set
            {
                _awayNumberTrimColor = value;
            }
        }

    
    
        /// <summary>
        /// Gets or sets the abbreviation.
        /// </summary>
        /// <value>
        /// The abbreviation.
        /// </value>
        public string Abbreviation
        {
            get
            {
                return _abbreviation;
            }
            set
            {
                _abbreviation = value;
            }
        }
    
    
        /// <summary>
        /// Gets or sets the synopsis.
        /// </summary>
        /// <value>
        /// The synopsis.
        /// </value>
        public string Synopsis
        {
            get
            {
                return _synopsis;
            }
            set
            {
                _synopsis = value;
            }
        }

            
        /// <summary>
        /// Gets or sets the primary color.
        /// </summary>
        /// <value>
        /// The primary color.
        /// </value>
        public Color PrimaryColor
        {
            get
            {
                return _primaryColor;
            }
            set
            {
                _primaryColor = value;
            }
        }
    
        
        /// <summary>
        /// Gets or sets the secondary color.
        /// </summary>
        /// <value>
        /// The secondary color.
        /// </value>
        public Color SecondaryColor
        {
            get
            {
                return _secondaryColor;
            }
            set
            {
                _secondaryColor = value;
            }
        }



        /// <summary>
        /// Gets or sets a value indicating whether [trim shadow].
        /// </summary>
        /// <value>
        /// <c>true</c> if [trim shadow]; otherwise, <c>false</c>.
        /// </value>
        public bool TrimShadow
        {
            get
            {
                return _trimShadow;
            }
            set
            {
                _trimShadow = value;
            }
        }

            
        /// <summary>
        /// Gets or sets the conference.
        /// </summary>
        /// <value>
        /// The conference.
        /// </value>
        public Conference Conference
        {
            get
            {
                return _conference;
            }
            set
            {
                _conference = value;
            }
        }
    
    
        /// <summary>
        /// Gets or sets the division.
        /// </summary>
        /// <value>
        /// The division.
        /// </value>
        public Division Division
        {
            get
            {
                return _division;
            }
            set
            {
                _division = value;
            }
        }


        /// <summary>
        /// Gets or sets the players.
        /// </summary>
        /// <value>
        /// The players.
        /// </value>
        public PlayerInfo[] Players
        {
            get
            {
                return _players;
            }
            set
            {
                _players = value;
            }
        }


        /// <summary>
        /// Gets or sets the score.
        /// </summary>
        /// <value>
        /// The score.
        /// </value>
        public int Score
        {
            get
            {
                return _score;
            }
            set
            {
                _score = value;
            }
        }


        /// <summary>
        /// Gets or sets the momentum of a team. This is a modifier applied to overall
        /// team skill during a game.
        /// </summary>
        /// <value>
        /// The momentum.
        /// </value>
        public float Momentum
        {
            get
            {
                return _momentum;
            }
            set
            {
                _momentum = value;
            }
        }
    
    
        /// <summary>
        /// Gets or sets the period score.
        /// </summary>
        /// <value>
        /// The period score.
        /// </value>
        public int[] PeriodScore
        {
            get
            {
                return _periodScore;
            }
            set
            {
                _periodScore = value;
            }
        }


        /// <summary>
        /// Gets or sets the strategy.
        /// </summary>
        /// <value>
        /// The strategy.
        /// </value>
        public Strategy Strategy
        {
            get
            {
                return _strategy;
            }
            set
            {
                _strategy = value;
            }
        }


        /// <summary>
        /// Gets the player body textures, in a rage, normal, and goalie versions.
        /// </summary>
        /// <value>
        /// The textures.
        /// </value>
        public Texture2D[] Textures
        {
            get
            {
                return _textures;
            }
        }

        
        /// <summary>
        /// Gets the team logo texture.
        /// </summary>
        /// <value>
        /// The logo texture.
        /// </value>
        public Texture2D Logo
        {
            get
            {
                return _logo;
            }
        }

        
        /// <summary>
        /// Gets team captain profile texture.
        /// </summary>
        /// <value>
        /// The captain texture.
        /// </value>
        public Texture2D Captain
        {
            get
            {
                return _captain;
            }
        }


        /// <summary>
        /// Loads the logo.
        /// </summary>
        public void loadLogo()
        {
            // The path is built as teams/ABB/ABB_logo. Unlike loadTextures, there is no check here
            // that the abbreviation is set.
            string path = BASE_TEXTURE_PATH + _abbreviation + "/" + _abbreviation + "_";
            _logo = _content.Load<Texture2D>( path + "logo" );
        }

        
        /// <summary>
        /// Loads the captain portrait.
        /// </summary>
        public void loadCaptain()
        {
            string path = BASE_TEXTURE_PATH + _abbreviation + "/" + _abbreviation + "_";
            _captain = _content.Load<Texture2D>( path + "captain" );
        }

        /// <summary>
        /// Loads the textures based on the Team Abbreviation.
        /// If the Abbreviation is null or empty, an InvalidOperationException is thrown
        /// </summary>
        /// <param name="homeOrAway">Index value that is either 0 or 1 to indicate home or away uniform.</param>
        public void loadTextures( int homeOrAway, TeamNames team )
        {
            // if team abbreviation is not set throw an exception
            if ( string.IsNullOrEmpty( _abbreviation ) )
            {
                throw new InvalidOperationException( "Team Abbreviation is null; cannot load textures" );
            }

            string path = BASE_TEXTURE_PATH + _abbreviation + "/" + _abbreviation + "_";
            // 0 selects the away_ textures, and any other value selects home_.
            string homeAway = ( homeOrAway == 0 ? "away_" : "home_" );


            string name = path + homeAway + TEXTURE_STYLE_NAMES[0];
           
            _textures[0] = _content.Load<Texture2D>( name );
            // The goalie texture does not depend on home or away.
            _textures[8] = _content.Load<Texture2D>( path + "goalie" );
        }


        /// <summary>
        /// Gets the team speed based on relevant attributes from each player stat.
        /// </summary>
        /// <remarks>
        /// <para>The attributes return a value between 0.1 to 1.0, which is then affected
        /// by a 0.8 factor to put it in a range from 0.1 to 0.9. This is then reduced by
        /// 0.3 (ATTRIBUTE_DECREMENT) to get a final range of -0.2 to 0.7</para>
        /// </remarks>
        /// <returns>The team speed value.</returns>
        public float getTeamSpeed()
        {
            // Only indices 1 to 9 count here, and index 0 is skipped. Index 2 weighs 0.2, 3 and 4
            // weigh 0.16 each, and the other six weigh 0.08 each. The weights total 1.0, so the
            // sum is a weighted average.
            float speed = 0f;
            for ( int i = 1; i < ROSTER_SIZE; ++i )
            {
                PlayerAttributes attr = _players[i].Attributes;
                float factor = 0.08f;

                // check for offense attributes
                if ( i == 2 )
                {
                    factor = 0.2f;
                }
                else if ( i == 3 || i == 4 )
                {
                    factor = 0.16f;
                }

                speed += attr.SpeedFactor * factor;
            }
            // multiply the factor by 2 to give a final range of -0.2 to 1.1
            return ( speed - ATTRIBUTE_DECREMENT ) * 2f;
        }


        /// <summary>
        /// Gets the team quickness based on relevant attributes from each player stat.
        /// </summary>
        /// <remarks>
        /// <para>The attributes return a value between 0.1 to 1.0, which is then affected
        /// by a 0.8 factor to put it in a range from 0.1 to 0.9. This is then reduced by
        /// 0.3 (ATTRIBUTE_DECREMENT) to get a final range of -0.2 to 0.7</para>
        /// </remarks>
        /// <returns>The team quickness value.</returns>
        public float getTeamQuickness()
        {
            // This uses the same weights as getTeamSpeed, which total 1.0 over indices 1 to 9.
            float quick = 0f;
            for ( int i = 1; i < ROSTER_SIZE; ++i )
            {
                PlayerAttributes attr = _players[i].Attributes;
                float factor = 0.08f;

                // check for offense attributes
                if ( i == 2 )
                {
                    factor = 0.2f;
                }
                else if ( i == 3 || i == 4 )
                {
                    factor = 0.16f;
                }

                quick += attr.QuicknessFactor * factor;
            }
            // multiply the factor by 2 to give a final range of -0.2 to 1.1
            return ( quick - ATTRIBUTE_DECREMENT ) * 2f;
        }


        /// <summary>
        /// Gets the team pass skill based on relevant attributes from each player stat.
        /// </summary>
        /// <remarks>
        /// <para>The attributes return a value between 0.1 to 1.0, which is then affected
        /// by a 0.8 factor to put it in a range from 0.1 to 0.9. This is then reduced by
        /// 0.3 (ATTRIBUTE_DECREMENT) to get a final range of -0.2 to 0.7</para>
        /// </remarks>
        /// <returns>The team pass skill value.</returns>
        public float getTeamPassAcc()
        {
            float pass = 0f;
            // This loop includes index 0. Index 2 weighs 0.2, 1 weighs 0.12, 3 and 4 weigh 0.14
            // each, and the remaining six weigh 0.07 each. The weights total 1.02.
            for ( int i = 0; i < ROSTER_SIZE; ++i )
            {
                PlayerAttributes attr = _players[i].Attributes;
                float factor = 0.07f;

                // check for offense attributes
                if ( i == 2 )
                {
                    factor = 0.2f;
                }
                else if ( i == 1 )
                {
                    factor = 0.12f;
                }
                else if ( i == 3 || i == 4 )
                {
                    factor = 0.14f;
                }

                pass += attr.PassAccFactor * factor;
            }
            // multiply the factor by 2 to give a final range of -0.2 to 1.1
            return ( pass - ATTRIBUTE_DECREMENT ) * 2f;
        }


        /// <summary>
        /// Gets the team shot skill based on relevant attributes from each player stat.
        /// </summary>
        /// <remarks>
        /// <para>The attributes return a value between 0.1 to 1.0, which is then affected
        /// by a 0.8 factor to put it in a range from 0.1 to 0.9. This is then reduced by
        /// 0.3 (ATTRIBUTE_DECREMENT) to get a final range of -0.2 to 0.7</para>
        /// </remarks>
        /// <returns>The team shot skill value.</returns>
        public float getTeamShotAcc()
        {
            // Index 2 weighs 0.16, 3 and 4 weigh 0.18 each, and the other six weigh 0.08 each, for
            // a total of 1.0. The result is scaled by 2.2 rather than 2, so all factors at 0.5
            // give 0.44.
            float shot = 0f;
            for ( int i = 1; i < ROSTER_SIZE; ++i )
            {
                PlayerAttributes attr = _players[i].Attributes;
                float factor = 0.08f;

                // check for offense attributes
                if ( i == 2 )
                {
                    factor = 0.16f;
                }
                else if ( i == 3 || i == 4 )
                {
                    factor = 0.18f;
                }

                shot += attr.ShotAccFactor * factor;
            }
            // multiply the factor by 2.2
            return ( shot - ATTRIBUTE_DECREMENT ) * 2.2f;
        }


        /// <summary>
        /// Gets the team shot power based on relevant attributes from each player stat.
        /// </summary>
        /// <remarks>
        /// <para>The attributes return a value between 0.1 to 1.0, which is then affected
        /// by a 0.8 factor to put it in a range from 0.1 to 0.9. This is then reduced by
        /// 0.3 (ATTRIBUTE_DECREMENT) to get a final range of -0.2 to 0.7</para>
        /// </remarks>
        /// <returns>The team shot power value.</returns>
        public float getTeamShotPower()
        {
            // These weights match getTeamShotAcc and total 1.0, but the result is scaled by 2.
            float shot = 0f;
            for ( int i = 1; i < ROSTER_SIZE; ++i )
            {
                PlayerAttributes attr = _players[i].Attributes;
                float factor = 0.08f;

                // check for offense attributes
                if ( i == 2 )
                {
                    factor = 0.16f;
                }
                else if ( i == 3 || i == 4 )
                {
                    factor = 0.18f;
                }

                shot += attr.ShotPowerFactor * factor;
            }
            // multiply the factor by 2 to give a final range of -0.2 to 1.1
            return ( shot - ATTRIBUTE_DECREMENT ) * 2f;
        }


        /// <summary>
        /// Gets the team hands skill based on relevant attributes from each player stat.
        /// </summary>
        /// <remarks>
        /// <para>The attributes return a value between 0.1 to 1.0, which is then affected
        /// by a 0.8 factor to put it in a range from 0.1 to 0.9. This is then reduced by
        /// 0.3 (ATTRIBUTE_DECREMENT) to get a final range of -0.2 to 0.7</para>
        /// </remarks>
        /// <returns>The team hands skill value.</returns>
        public float getTeamHands()
        {
            // Index 2 weighs 0.18, 3 and 4 weigh 0.17 each, and the other six weigh 0.08 each, for
            // a total of 1.0.
            float hands = 0f;
            for ( int i = 1; i < ROSTER_SIZE; ++i )
            {
                PlayerAttributes attr = _players[i].Attributes;
                float factor = 0.08f;

                // check for offense attributes
                if ( i == 2 )
                {
                    factor = 0.18f;
                }
                else if ( i == 3 || i == 4 )
                {
                    factor = 0.17f;
                }

                hands += attr.HandsFactor * factor;
            }
            // multiply the factor by 2 to give a final range of -0.2 to 1.1
            return ( hands - ATTRIBUTE_DECREMENT ) * 2f;
        }


        /// <summary>
        /// Gets the team jump skill based on relevant attributes from each player stat.
        /// </summary>
        /// <remarks>
        /// <para>The attributes return a value between 0.1 to 1.0, which is then affected
        /// by a 0.8 factor to put it in a range from 0.1 to 0.9. This is then reduced by
        /// 0.3 (ATTRIBUTE_DECREMENT) to get a final range of -0.2 to 0.7</para>
        /// </remarks>
        /// <returns>The team jump skill value.</returns>
        public float getTeamJump()
        {
            // Index 0 weighs 0.19 here. Indices 3 and 4 weigh 0.16, and the rest, including index
            // 2, weigh 0.07, for a total of 1.0.
            float jump = 0f;
            for ( int i = 0; i < ROSTER_SIZE; ++i )
            {
                PlayerAttributes attr = _players[i].Attributes;
                float factor = 0.07f;

                // check for offense attributes
                if ( i == 2 )
                {
                    factor = 0.07f;
                }
                // This is a separate if, not an else-if, so it is checked even after the index 2
                // branch. It only changes index 0.
                if ( i == 0 )
                {
                    factor = 0.19f;
                }
                else if ( i == 3 || i == 4 )
                {
                    factor = 0.16f;
                }

                jump += attr.JumpFactor * factor;
            }
            // multiply the factor by 2 to give a final range of -0.2 to 1.1
            return ( jump - ATTRIBUTE_DECREMENT ) * 2f;
        }


        /// <summary>
        /// Gets the team power skill based on relevant attributes from each player stat.
        /// </summary>
        /// <remarks>
        /// <para>The attributes return a value between 0.1 to 1.0, which is then affected
        /// by a 0.8 factor to put it in a range from 0.1 to 0.9. This is then reduced by
        /// 0.3 (ATTRIBUTE_DECREMENT) to get a final range of -0.2 to 0.7</para>
        /// </remarks>
        /// <returns>The team power skill value.</returns>
        public float getTeamPower()
        {
            // Index 1 weighs 0.2, 2 weighs 0.10, 3 and 4 weigh 0.14 each, and 5 to 9 weigh 0.07
            // each. The total is 0.93, so all factors at 1.0 give (0.93 - 0.3) * 2.2 = 1.386.
            float pow = 0f;
            for ( int i = 1; i < ROSTER_SIZE; ++i )
            {
                PlayerAttributes attr = _players[i].Attributes;
                float factor = 0.07f;

                if ( i == 2 )
                {
                    factor = 0.10f;
                }
                else // defense
                {
                    if ( i == 1 )
                    {
                        factor = 0.2f;
                    }
                    else if ( i == 3 || i == 4 )
                    {
                        factor = 0.14f;
                    }
                }
                pow += attr.PowerFactor * factor;
            }
            // multiply the factor by 2.2
            return ( pow - ATTRIBUTE_DECREMENT ) * 2.2f;
        }


        /// <summary>
        /// Gets the team Toughness skill based on relevant attributes from each player stat.
        /// </summary>
        /// <remarks>
        /// <para>The attributes return a value between 0.1 to 1.0, which is then affected
        /// by a 0.8 factor to put it in a range from 0.1 to 0.9. This is then reduced by
        /// 0.3 (ATTRIBUTE_DECREMENT) to get a final range of -0.2 to 0.7</para>
        /// </remarks>
        /// <returns>The team Toughness skill value.</returns>
        public float getTeamToughness()
        {
            // These weights match getTeamPower and total 0.93.
            float toughness = 0f;
            for ( int i = 1; i < ROSTER_SIZE; ++i )
            {
                PlayerAttributes attr = _players[i].Attributes;
                float factor = 0.07f;

                if ( i == 2 )
                {
                    factor = 0.1f;
                }
                else // defense
                {
                    if ( i == 1 )
                    {
                        factor = 0.2f;
                    }
                    else if ( i == 3 || i == 4 )
                    {
                        factor = 0.14f;
                    }
                }
                toughness += attr.ToughnessFactor * factor;
            }
            // multiply the factor by 2.2
            return ( toughness - ATTRIBUTE_DECREMENT ) * 2.2f;
        }


        /// <summary>
        /// Gets the team stamina skill based on relevant attributes from each player stat.
        /// </summary>
        /// <remarks>
        /// <para>The attributes return a value between 0.1 to 1.0, which is then affected
        /// by a 0.8 factor to put it in a range from 0.1 to 0.9. This is then reduced by
        /// 0.3 (ATTRIBUTE_DECREMENT) to get a final range of -0.2 to 0.7</para>
        /// </remarks>
        /// <returns>The team stamina skill value.</returns>
        public float getTeamStamina()
        {
            // Indices 1 and 2 weigh 0.18, 3 and 4 weigh 0.17, and 5 to 9 weigh 0.05 each, for a
            // total of 0.95.
            float stamina = 0f;
            for ( int i = 1; i < ROSTER_SIZE; ++i )
            {
                PlayerAttributes attr = _players[i].Attributes;
                float factor = 0.05f;

                if ( i == 2 )
                {
                    factor = 0.18f;
                }
                else
                {
                    if ( i == 1 )
                    {
                        factor = 0.18f;
                    }
                    else if ( i == 3 || i == 4 )
                    {
                        factor = 0.17f;
                    }
                }
                stamina += attr.StaminaFactor * factor;
            }
            // multiply the factor by 2 to give a final range of -0.2 to 1.1
            return ( stamina - ATTRIBUTE_DECREMENT ) * 2f;
        }


        /// <summary>
        /// Gets the team goalie skill based on relevant attributes from each player stat.
        /// </summary>
        /// <remarks>
        /// <para>The attributes return a value between 0.1 to 1.0, which is then affected
        /// by a 0.8 factor to put it in a range from 0.1 to 0.9. This is then reduced by
        /// 0.3 (ATTRIBUTE_DECREMENT) to get a final range of -0.2 to 0.7</para>
        /// </remarks>
        /// <returns>The team goalie skill value.</returns>
        public float getGoalieSkill()
        {
            // get high save, low save, reaction time, pass accuracy, quickness
            // speed, hands, jump

            float goalie = 0f;

            // Only the player at index 0 is rated here, so that slot must hold the goalie.
            PlayerAttributes attr = _players[0].Attributes;

            // These eight weights total 1.10, so every input at 1.0 gives (1.10 - 0.3) * 2 = 1.6.
            goalie += attr.SaveHighFactor   * 0.17f;
            goalie += attr.SaveLowFactor    * 0.17f;
            goalie += attr.ReactionTimeFactor * 0.19f;
            goalie += attr.QuicknessFactor  * 0.11f;
            goalie += attr.JumpFactor       * 0.16f;
            goalie += attr.HandsFactor      * 0.16f;
            goalie += attr.PassAccFactor    * 0.06f;
            goalie += attr.SpeedFactor      * 0.08f;

            // multiply the factor by 2 to give a final range of -0.2 to 1.1
            return ( goalie - ATTRIBUTE_DECREMENT ) * 2f;
        }



        /// <summary>
        /// Gets the player that is the current team captain.
        /// </summary>
        /// <returns>Reference to the current team captain.</returns>
        public PlayerInfo getCaptain()
        {
            // The first flagged player wins. This returns null when no one is flagged, so callers
            // must handle null.
            for ( int i = 0; i < ROSTER_SIZE; ++i )
            {
                if ( _players[i].Captain == true )
                {
                    return _players[i];
                }
            }
            return null;
        }
    


        /// <summary>
        /// Gets the index of the specified player info.
        /// Mostly used for comparing player identities.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <returns>Index of the specified player info in the Players array</returns>
        public int getPlayerIndex( PlayerInfo info )
        {
            for ( int i = 0; i < ROSTER_SIZE; ++i )
            {
                // This compares with == on PlayerInfo. It returns -1 when the player is not on
                // this roster.
                if ( info == _players[i] )
                {
                    return i;
                }
            }
            return -1;
        }



        /// <summary>
        /// Gets the full name of the team ( city + name )
        /// </summary>
        /// <returns></returns>
        public string getFullTeamName()
        {
            // Both null and empty city fall back to the name alone, which avoids a leading space.
            if ( string.IsNullOrEmpty( _city ) )
            {
                return _name;
            }
            return _city + " " + _name;
        }



    }
}
