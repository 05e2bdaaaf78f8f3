/*
 * Turns per-attribute ratings into the physical and skill numbers a player uses in play, and
 * scales them each time they are read. Each set...Factor method stores a derived base value and
 * the scaled rating. The public getters then chain up to three multipliers: the owning Player's
 * current stamina, the player's own agent skill, and a catch-up factor built from score, period
 * and team momentum in the running game instance. Speed also gets a multiplier from the game-wide
 * AI skill option. The stamina and skill adjusters leave values unchanged without a player, and
 * the momentum adjuster does so without a game instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Quickball;
using Quickball.GameObjects;

namespace Quickball.FieldObjects.PlayerObjects {
	public class PlayerAttributes {
	
		/// <summary>
		/// Starting height and weight the constructor gives every new instance.
		/// </summary>
		public const float BASELINE_PLAYER_HEIGHT = 54.0f;
		public const float BASELINE_PLAYER_WEIGHT = 190.0f;
    /// <summary>
    /// Rating the constructor passes to every setter; after each setter's 0.1 scaling it becomes a
    /// factor of 0.05.
    /// </summary>
    public const float DEFAULT_PLAYER_ATTRIBUTE = 0.5f;

		/// <summary>
		/// Each BASELINE/FACTOR pair feeds a setter as baseline + FACTOR * rating *
		/// GOALIE_CATCH_FACTOR; for speed at rating 0.5 that is 2.9 + 0.7 * 0.5 * 0.1 = 2.935.
		/// </summary>
		private const float BASELINE_SPEED = 2.9f;
		private const float SPEED_FACTOR = 0.7f;
		
		private const float BASELINE_ACCEL = 0.06f;
		private const float ACCEL_FACTOR = 0.08f;
		public const float IDLE_DECEL_RATE = 0.14f;
		
		private const float BASELINE_GOALIE_AGILITY = 1.6f;
		private const float GOALIE_AGILITY_FACTOR = 2.2f;
		
		private const float BASELINE_SHOT_POWER = 15.0f;
		private const float SHOT_POWER_FACTOR = 7.0f;
		
		private const float BASELINE_PASS_POWER = 7.0f;
		private const float PASS_POWER_FACTOR = 5.0f;
		
		/// <summary>
		/// The pass value grows with the rating (6 + 30 * 0.05 = 7.5 at the default), while the
		/// negative shot factor makes the shot value shrink with it (26 - 14 * 0.05 = 25.3).
		/// </summary>
		private const float BASELINE_PASS_ACC_DEVIATION = 6.0f;
		private const float PASS_ACC_DEVIATION_FACTOR = 30.0f;
		
		private const float BASELINE_SHOT_ACC_DEVIATION = 26.0f;
		private const float SHOT_ACC_DEVIATION_FACTOR = -14.0f;
		
		private const float BASELINE_HANDS_CHANCE = 0.3f;
		private const float HANDS_CHANCE_FACTOR = 0.65f;

    /// <summary>
    /// Besides its use in getGoalieCatchFactor, GOALIE_CATCH_FACTOR is the 0.1 multiplier every
    /// setter applies to its rating.
    /// </summary>
    private const float BASELINE_GOALIE_CATCH = 0.05f;
    private const float GOALIE_CATCH_FACTOR = 0.1f;

    private const float BASELINE_GOALIE_REBOUND = 0.8f;
    private const float GOALIE_REBOUND_FACTOR = -0.4f;
		
		private const float BASELINE_JUMP = 1.0f;
		private const float JUMP_FACTOR = 1.4f;
		
		/// <summary>
		/// With zero baselines and factors of 10, the 0.1 setter scaling makes _power and
		/// _toughness come out equal to the rating passed in.
		/// </summary>
		private const float BASELINE_POWER = 0.0f;
		public const float POWER_FACTOR = 10.0f;
		
		public const float HIT_STUMBLE_MARGIN = 4.0f;
		
		private const float BASELINE_TOUGHNESS = 0.0f;
		public const float TOUGHNESS_FACTOR = 10.0f;
		
		/// <summary>
		/// Negative factor: a higher rating lowers _stamina, e.g. 2.6 - 2.2 * 0.05 = 2.49 at the
		/// default.
		/// </summary>
		private const float BASELINE_STAMINA = 2.6f;
		private const float STAMINA_FACTOR = -2.2f;
		
		private const float BASELINE_REACTION_TIME = 26.0f;
		private const float REACTION_TIME_FACTOR = -12.0f;
      
    private const float BASELINE_REACTION_TIME_DISTANCE = 0.3f;
    private const float REACTION_TIME_DISTANCE_FACTOR = 0.3f;

    private const float BASELINE_REACTION_TIME_MS = 1200.0f;
    private const float REACTION_TIME_MS_FACTOR = -500.0f;

    private const float BASELINE_SAVE_HIGH = 0.07f;
    private const float SAVE_HIGH_FACTOR = 0.18f;

    private const float BASELINE_SAVE_LOW = 0.07f;
    private const float SAVE_LOW_FACTOR = 0.18f;
		
		/// <summary>
		/// getStaminaAdjustedValue multiplies by 0.76 + Player.Stamina * 0.24, so a Player.Stamina
		/// of 1 leaves values unchanged and 0 cuts them to 76%.
		/// </summary>
		private const float BASELINE_STAMINA_FACTOR = 0.76f;
		private const float STAMINA_FACTOR_FACTOR = 0.24f; // make this lower to increase the drain of stamina
		
		/// <summary>
		/// Bounds of the catch-up multiplier in getMomentumAdjustedValue, and the score gaps
		/// (opponent minus own, doubled in period 3) at which it stops changing.
		/// </summary>
		private const float MIN_CA = 0.8f;
		private const float MAX_CA = 1.4f;
		private const int MIN_CA_DEFECIT = -8;
		private const int MAX_CA_DEFECIT = 16;

    /// <summary>
    /// Multipliers keyed on the player's own agent skill in getSkillAdjustedValue;
    /// SUPERSTAR_AI_BUMP is reused for speed in getSkillAdjustedSpeedValue.
    /// </summary>
    private const float POOR_AI_HANDICAP = 0.85f;
    private const float AVERAGE_AI_HANDICAP = 0.925f;
    private const float SUPERSTAR_AI_BUMP = 1.04f;

		//============================= AI INFLUENCED =======================
		public float Height; // player height in inches
		public float Weight; // player weight in pounds
    /// <summary>
    /// Derived values written by the setters and read only through the adjusting properties below;
    /// _stamina is returned as is.
    /// </summary>
    private float _speed;
    private float _quickness; // based on legs
    private float _passAcc;
    private float _passPower; // based on legs+arms
    private float _shotAcc;
    private float _shotPower; // based on arms
    private float _hands;
    private float _jump; // based on legs, shoot higher, weak shot get blocked, need to jump for bouncing shot
    private float _power; // body-->legs+back+arms block shots, power through shot, able to catch strong shot
    private float _toughness; // body changes speed and stumbling
    private float _stamina; // based on endurance (i.e., stamina...it lasts longer in long games)

    private float _reactionTime; // based on brain
    private float _saveHigh;
    private float _saveLow;

    /// <summary>
    /// Ratings already scaled by 0.1 in the setters; the goalie helpers read some of these
    /// directly, with no stamina, skill or momentum scaling.
    /// </summary>
    private float _speedFactor = 0f;
    private float _quicknessFactor = 0f;
    private float _passAccFactor = 0f;
    private float _shotAccFactor = 0f;
    private float _shotPowerFactor = 0f;
    private float _handsFactor = 0f;
    private float _jumpFactor = 0f;
    private float _powerFactor = 0f;
		private float _toughnessFactor = 0f;
		private float _staminaFactor = 0f;
    private float _saveLowFactor = 0f;
    private float _saveHighFactor = 0f;
    private float _reactionTimeFactor = 0f;
		
		// get attributes adjusted for stamina
		public float Speed { get { return getSkillAdjustedSpeedValue(getSkillAdjustedValue( getStaminaAdjustedValue( _speed ) )); } }
		/// <summary>
		/// Properties differ in which adjusters they chain: stamina only (Jump, Power), stamina
		/// then skill (Quickness, Toughness), stamina then momentum, or momentum only (saves,
		/// reaction time, speed and quickness factors). Momentum already includes the skill step,
		/// and Speed adds the game-option speed multiplier last.
		/// </summary>
		public float Quickness { get { return getSkillAdjustedValue( getStaminaAdjustedValue( _quickness ) ); } }
		public float PassPower { get { return getMomentumAdjustedValue( getStaminaAdjustedValue( _passPower ) ); } }
		public float ShotPower { get { return getMomentumAdjustedValue( getStaminaAdjustedValue( _shotPower ) ); } }
    public float ShotPowerFactor { get { return getMomentumAdjustedValue( getStaminaAdjustedValue( _shotPowerFactor ) ); } }
    public float PassAcc { get { return getMomentumAdjustedValue( getStaminaAdjustedValue( _passAcc ) ); } }
    public float PassAccFactor { get { return getMomentumAdjustedValue( getStaminaAdjustedValue( _passAccFactor ) ); } }
    public float ShotAcc { get { return getMomentumAdjustedValue( getStaminaAdjustedValue( _shotAcc ) ); } }
    public float ShotAccFactor { get { return getMomentumAdjustedValue( getStaminaAdjustedValue( _shotAccFactor ) ); } }
    public float Hands { get { return getMomentumAdjustedValue( getStaminaAdjustedValue( _hands ) ); } }
    public float HandsFactor { get { return getMomentumAdjustedValue( getStaminaAdjustedValue( _handsFactor ) ); } }
    public float Jump { get { return getStaminaAdjustedValue( _jump ); } }
    public float JumpFactor { get { return getStaminaAdjustedValue( _jumpFactor ); } }
    public float Power { get { return getStaminaAdjustedValue( _power ); } }
    public float PowerFactor { get { return getStaminaAdjustedValue( _powerFactor ); } }
		public float Toughness { get { return getSkillAdjustedValue( getStaminaAdjustedValue( _toughness ) ); } }
		public float ToughnessFactor { get { return getSkillAdjustedValue( getStaminaAdjustedValue( _toughnessFactor ) ); } }
		/// <summary>
		/// The stamina scaling used by the other properties reads Player.Stamina rather than this
		/// field.
		/// </summary>
		public float Stamina { get { return _stamina; } }
		public float StaminaFactor { get { return _staminaFactor; } }
    public float SaveHigh { get { return getMomentumAdjustedValue( _saveHigh ); } }
    public float SaveHighFactor { get { return getMomentumAdjustedValue( _saveHighFactor ); } }
    public float SaveLow { get { return getMomentumAdjustedValue( _saveLow ); } }
    public float SaveLowFactor { get { return getMomentumAdjustedValue( _saveLowFactor ); } }
    public float ReactionTime { get { return getMomentumAdjustedValue( _reactionTime ); } }
    public float ReactionTimeFactor { get { return getMomentumAdjustedValue( _reactionTimeFactor ); } }
    public float SpeedFactor { get { return getMomentumAdjustedValue( _speedFactor ); } }
    public float QuicknessFactor { get { return getMomentumAdjustedValue( _quicknessFactor ); } }
		//===================================================================
		
		//============================= GAMEPLAY RELATED ======================
		public bool Orthodox;
		private Player _player;
		//=====================================================================
		
		public PlayerAttributes( Player p ) {
			// The setters don't read _player, so running them before the player is linked gives
			// the same base values; p may be null, in which case the stamina and skill adjusters
			// return values unchanged.
			Height = BASELINE_PLAYER_HEIGHT;
      Weight = BASELINE_PLAYER_WEIGHT;
      setSpeedFactor( DEFAULT_PLAYER_ATTRIBUTE );
      setQuicknessFactor( DEFAULT_PLAYER_ATTRIBUTE );
      setShotPowerFactor( DEFAULT_PLAYER_ATTRIBUTE );
      setPassAccuracyFactor( DEFAULT_PLAYER_ATTRIBUTE );
      setShotAccuracyFactor( DEFAULT_PLAYER_ATTRIBUTE );
      setHandsFactor( DEFAULT_PLAYER_ATTRIBUTE );
      setJumpFactor( DEFAULT_PLAYER_ATTRIBUTE );
      setPowerFactor( DEFAULT_PLAYER_ATTRIBUTE );
      setToughnessFactor( DEFAULT_PLAYER_ATTRIBUTE );
      setStaminaFactor( DEFAULT_PLAYER_ATTRIBUTE );
      setReactionTimeFactor( DEFAULT_PLAYER_ATTRIBUTE );
      setSaveHighFactor( DEFAULT_PLAYER_ATTRIBUTE );
      setSaveLowFactor( DEFAULT_PLAYER_ATTRIBUTE );
			
			_player = p;
		}
		
		/// <summary>
		/// Nothing is cached, so reassigning the player changes every adjusted property on its next
		/// read.
		/// </summary>
		public Player Player {
			get { return _player; }
			set { _player = value; }
		}
		
		/// <summary>
		/// Without a player the value passes through; e.g. a Player.Stamina of 0.5 scales a value
		/// of 10 to 10 * (0.76 + 0.12) = 8.8.
		/// </summary>
		private float getStaminaAdjustedValue( float value ) {
			float rVal = value;
			
			if ( _player != null ) {
				rVal = value * ( BASELINE_STAMINA_FACTOR + _player.Stamina * STAMINA_FACTOR_FACTOR );
			}
			
			return rVal;
		}
		
		/// <summary>
		/// Uses the player's own agent skill: AVERAGE is handicapped only when IsHumanTeammate is
		/// false, POOR always, SUPERSTAR raised. Other skills, an AVERAGE human teammate, or no
		/// player or agent leave the value unchanged.
		/// </summary>
		private float getSkillAdjustedValue( float value ) {
			float rVal = value;
			
			if ( _player != null && _player.Agent != null ) {
				if ( _player.Agent.Skill == AI.AgentSkill.AVERAGE &&
             !_player.Agent.IsHumanTeammate ) {

					// E.g. 10 becomes 9.25.
					rVal = rVal * AVERAGE_AI_HANDICAP;
				} else if ( _player.Agent.Skill == AI.AgentSkill.POOR ) {
					rVal = rVal * POOR_AI_HANDICAP;
				} else if ( _player.Agent.Skill == AI.AgentSkill.SUPERSTAR ) {
					rVal = rVal * SUPERSTAR_AI_BUMP;
				}
			}
			
			return rVal;
		}
		
		/// <summary>
		/// With no game instance it returns the raw value, skipping even the skill step; otherwise
		/// the result is catch-up factor * skill-adjusted value * team momentum. _player must be
		/// set whenever a game instance exists, since its Team is read here.
		/// </summary>
		private float getMomentumAdjustedValue( float value ) {
			GameInstance gi = QuickballGame.getInstance().GameInstance;
			
			if ( gi != null ) {
				float skillAdjusted = getSkillAdjustedValue( value );
				float factor = 1.0f;
				
				// The CPU catchup-factor comes in here!
				if ( gi.isTeamAllAI( _player.Team ) ) {
					// Positive when this team trails; teams are indexed 0 and 1, so 1 - Team picks
					// the opponent.
					int apparentDifference = gi.Teams[1-_player.Team].Score - gi.Teams[_player.Team].Score;
					if ( gi.Period == 3 ) // period 3 is clutch factor
						apparentDifference *= 2;

					// Above 16 the factor is held at 1.4.
					if ( apparentDifference > MAX_CA_DEFECIT ) {
						return MAX_CA * skillAdjusted * gi.Teams[_player.Team].Momentum; // max out the amount that the CA wants the AI to win
					} else if ( apparentDifference > MIN_CA_DEFECIT ) {
						// Float division: trailing by 4 gives 4/16 = 0.25 and factor 1 + 0.25 *
						// 0.4 = 1.1; leading by 5 gives 1 - 0.3125 * 0.4 = 0.875; trailing by 8 in
						// period 3 counts as 16 and gives 1.4.
						float delta = ((float)apparentDifference)/((float)MAX_CA_DEFECIT);
						factor += delta * (MAX_CA-1.0f);
					} else { // the human has got a "real" 8+ goal advantage here...let him keep it
						// At a gap of -8 or below the factor is 0.8; at -7 the middle branch gives
						// 0.825, so the step between branches is small.
						return MIN_CA * skillAdjusted * gi.Teams[_player.Team].Momentum;
					}
				}
				return factor * skillAdjusted * gi.Teams[_player.Team].Momentum;
			}
			
			return value;
		}
      
    /// <summary>
    /// Scales by the game-wide AI skill option, not this player's agent, so it applies to every
    /// player whenever isGameTwoHumans is false. With no game instance, or any other skill setting,
    /// the value is unchanged. E.g. an AVERAGE agent that is not a human's teammate, under the
    /// AVERAGE option, moves at 0.925 * 0.96 = 0.888 of its stamina-adjusted speed.
    /// </summary>
    private float getSkillAdjustedSpeedValue( float value ) {
      GameInstance gi = QuickballGame.getInstance().GameInstance;

      if ( gi != null && !gi.isGameTwoHumans() ) {
        if ( gi.Options.AISkill == AI.AgentSkill.AVERAGE ) {
          return (value *= 0.96f);
        } else if ( gi.Options.AISkill == AI.AgentSkill.POOR ) {
          return (value *= 0.90f);
        } else if ( gi.Options.AISkill == AI.AgentSkill.SUPERSTAR ) {
          return (value *= SUPERSTAR_AI_BUMP);
        }
      }

      return value;
    }
		
		public void setSpeedFactor( float factor ) {
			// Every setter scales the rating by GOALIE_CATCH_FACTOR (0.1) both for the derived
			// value and the stored factor; a rating of 1 gives speed 2.9 + 0.07 = 2.97.
			_speed			      = BASELINE_SPEED + SPEED_FACTOR * factor * GOALIE_CATCH_FACTOR; // goalies have 10% of the factor---make them slower
			_speedFactor	    = factor * GOALIE_CATCH_FACTOR;
		}
		
		public void setQuicknessFactor( float factor ) {
      _quickness		    = BASELINE_ACCEL + ACCEL_FACTOR * factor * GOALIE_CATCH_FACTOR; // goalies have 10% of the factor---make them slower
      _quicknessFactor  = factor * GOALIE_CATCH_FACTOR;
		}
		
		/// <summary>
		/// One rating drives both pass accuracy and pass power; the default gives pass power 7 + 5
		/// * 0.05 = 7.25.
		/// </summary>
		public void setPassAccuracyFactor( float factor ) {
      _passAcc		      = BASELINE_PASS_ACC_DEVIATION + PASS_ACC_DEVIATION_FACTOR * factor * GOALIE_CATCH_FACTOR; // goalies have 10% of the factor---make them slower
			_passPower		  = BASELINE_PASS_POWER + PASS_POWER_FACTOR * factor * GOALIE_CATCH_FACTOR; // goalies have 10% of the factor---make them slower
      _passAccFactor  = factor * GOALIE_CATCH_FACTOR;
		}
		
		public void setShotAccuracyFactor( float factor ) {
      _shotAcc		      = BASELINE_SHOT_ACC_DEVIATION + SHOT_ACC_DEVIATION_FACTOR * factor * GOALIE_CATCH_FACTOR; // goalies have 10% of the factor---make them slower
      _shotAccFactor  = factor * GOALIE_CATCH_FACTOR;
		}
		
		public void setShotPowerFactor( float factor ) {
      _shotPower		  = BASELINE_SHOT_POWER + SHOT_POWER_FACTOR * factor * GOALIE_CATCH_FACTOR; // goalies have 10% of the factor---make them slower
      _shotPowerFactor = factor * GOALIE_CATCH_FACTOR;
		}
		
		/// <summary>
		/// The default rating gives 0.3 + 0.65 * 0.05 = 0.3325.
		/// </summary>
		public void setHandsFactor( float factor ) {
      _hands			    = BASELINE_HANDS_CHANCE + HANDS_CHANCE_FACTOR * factor * GOALIE_CATCH_FACTOR;
      _handsFactor    = factor * GOALIE_CATCH_FACTOR;
		}
		
		public void setJumpFactor( float factor ) {
			_jump			      = BASELINE_JUMP + JUMP_FACTOR * factor * GOALIE_CATCH_FACTOR;
      _jumpFactor     = factor * GOALIE_CATCH_FACTOR;
		}
		
		public void setPowerFactor( float factor ) {
			_power			    = BASELINE_POWER + POWER_FACTOR * factor * GOALIE_CATCH_FACTOR;
      _powerFactor    = factor * GOALIE_CATCH_FACTOR;
		}
		
		public void setToughnessFactor( float factor ) {
			_toughness		  = BASELINE_TOUGHNESS + TOUGHNESS_FACTOR * factor * GOALIE_CATCH_FACTOR;
      _toughnessFactor = factor * GOALIE_CATCH_FACTOR;
		}
		
		public void setStaminaFactor( float factor ) {
			_stamina		    = BASELINE_STAMINA + STAMINA_FACTOR * factor * GOALIE_CATCH_FACTOR;
      _staminaFactor  = factor * GOALIE_CATCH_FACTOR;
		}
		
		/// <summary>
		/// Negative factor: a higher rating lowers the value, 26 - 12 * 0.05 = 25.4 at the default.
		/// </summary>
		public void setReactionTimeFactor( float factor ) {
			_reactionTime	  = BASELINE_REACTION_TIME + REACTION_TIME_FACTOR * factor * GOALIE_CATCH_FACTOR;
      _reactionTimeFactor = factor * GOALIE_CATCH_FACTOR;
		}
		
		public void setSaveHighFactor( float factor ) {
			_saveHigh		    = BASELINE_SAVE_HIGH + SAVE_HIGH_FACTOR * factor * GOALIE_CATCH_FACTOR;
      _saveHighFactor = factor * GOALIE_CATCH_FACTOR;
		}
		
		public void setSaveLowFactor( float factor ) {
			_saveLow		    = BASELINE_SAVE_LOW + SAVE_LOW_FACTOR * factor * GOALIE_CATCH_FACTOR;
      _saveLowFactor  = factor * GOALIE_CATCH_FACTOR;
		}
		
		/// <summary>
		/// The goalie helpers read the stored factors directly, so stamina, skill and momentum
		/// don't affect them; the default quickness factor 0.05 gives 1.6 + 0.11 = 1.71.
		/// </summary>
		public float getGoalieAgility() {
			return BASELINE_GOALIE_AGILITY + _quicknessFactor * GOALIE_AGILITY_FACTOR;
		}

    /// <summary>
    /// The default reaction factor gives 0.3 + 0.05 * 0.3 = 0.315.
    /// </summary>
    public float getGoalieReactionTimeDistance() {
      return (BASELINE_REACTION_TIME_DISTANCE + _reactionTimeFactor*REACTION_TIME_DISTANCE_FACTOR); 
    }

    /// <summary>
    /// Cast truncates to whole milliseconds; the default gives 1200 - 25 = 1175, and a rating of 1
    /// gives 1200 - 50 = 1150.
    /// </summary>
    public long getGoalieReactionTimeMS() {
      return (long)(BASELINE_REACTION_TIME_MS + _reactionTimeFactor*REACTION_TIME_MS_FACTOR);
    }
		
		/// <summary>
		/// The default hands factor 0.05 gives 0.05 + 0.005 = 0.055.
		/// </summary>
		public float getGoalieCatchFactor() {
			return BASELINE_GOALIE_CATCH + _handsFactor * GOALIE_CATCH_FACTOR;
		}

    /// <summary>
    /// Negative factor: better hands lower this, giving 0.8 - 0.02 = 0.78 at the default.
    /// </summary>
    public float getGoalieReboundFactor() {
      return BASELINE_GOALIE_REBOUND + _handsFactor * GOALIE_REBOUND_FACTOR;
    }
	}
}
