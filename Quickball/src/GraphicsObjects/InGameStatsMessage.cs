/*
 * Builds a sliding message bar that shows one player's team abbreviation, number and name, plus a
 * one-line summary of one game stat picked at random. The constructor fixes the name and calls
 * generateMessage once, so the text reflects the stats when the bar is created, and Draw only
 * re-renders the stored strings. generateMessage asks getAvailableStatTypes and
 * getAvailableSpecialStatTypes which stats pass their thresholds. It then formats one pick with
 * getStatMessage or getSpecialStatMessage, using the game's shared Random. Draw lays the text out
 * relative to the bar's current position from the MessageBar base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PlatformUtil.PopupMessage;
using KiloWatt.Base.Graphics;
using KiloWatt.Base.Animation;
using PlatformUtil;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.GraphicsObjects;
using Quickball.FieldObjects;

namespace Quickball.GraphicsObjects
{
	public class InGameStatsMessage : MessageBar
	{
		/// <summary>
		/// Kinds of themed one-liners; each value's integer is used as an index into
		/// SPECIAL_STAT_MESSAGES, so the enum order and the array order must stay in step.
		/// </summary>
		enum SpecialStatType
		{
			GOOD_SHOOTING_1,
			GOOD_SHOOTING_2,
			BAD_SHOOTING,
			UNSELFISH,
			BALL_HOG,
			PHYSICAL_PLAY_1,
			PHYSICAL_PLAY_2,
			GETTING_BEAT_DOWN_1,
			GETTING_BEAT_DOWN_2,
			POINTS,
			WALL,
			SIEVE,
			INACTIVITY,
			INACTIVITY_G // goalkeeper
		}
		/// <summary>
		/// Pixel layout relative to the bar's current position, given to a sprite batch that is
		/// scaled by _mtxSpriteScale.
		/// </summary>
		private const int TEAM_BOX_HEIGHT = 88;
		private const int TEAM_BOX_WIDTH = 160;
		private const int NAME_X_OFFSET = 200;
		private const int MSG_Y_OFFSET = 48;
		private const int X_OFFSET = 130;
		private const int Y_OFFSET = 24;
		/// <summary>
		/// Probability that generateMessage uses a special stat when at least one qualifies; it is
		/// compared with a fresh NextDouble draw.
		/// </summary>
		private const double SPECIAL_STAT_CHANCE = 0.00;

		PlayerInfo _info;
		int _team;
		string _name;
		string _message;

		/// <summary>
		/// Entries line up one-to-one with SpecialStatType, 14 of each; getSpecialStatMessage
		/// appends a bracketed stat figure after the chosen text.
		/// </summary>
		private static readonly string[] SPECIAL_STAT_MESSAGES = new string[] { @"Deadly accurate ",
																				@"Sharp shooter ",
																				@"Should think about getting glasses ",
																				@"Cares about his friends ",
																				@"Needs to learn how to share ",
																				@"Wreaking havoc ",
																				@"Handing out beatdowns ",
																				@"Going to be sore tomorrow ",
																				@"Should've tried ballroom dancing ",
																				@"Scoring machine ",
																				@"Unbeatable ",
																				@"Like a sieve ",
																				@"Should've bought a ticket (0 Pts, 0 Ast, 0 TDP)",
																				@"Hasn't seen much action (0 shots faced)" };

		/// <summary>
		/// The display name is "#" plus number, a space and the full name, so number 7 gives "#7 "
		/// followed by the name; the message is generated here, so the stats and the random choice
		/// are read only once per bar.
		/// </summary>
		public InGameStatsMessage(QuickballGame game, SpriteBatch spriteBatch, PopupMessageManager manager, int team, PlayerInfo info) : 
			base(game, spriteBatch, manager, MessageBarType.LEFT, 825, 1550)
		{
			_team = team;
			_info = info;
			_name = @"#" + info.Number + @" " + info.getFullName();
			_message = generateMessage();
		}

		/// <summary>
		/// Falls back to POINTS when no regular stat passes its threshold, so there is always
		/// something to pick, and a player with no stats gets "0 Points". A uniform Random.Next
		/// index picks from whichever list is used, so a type added twice is twice as likely.
		/// </summary>
		string generateMessage()
		{
			string msg = string.Empty;
			List<StatType> availableStats = getAvailableStatTypes();
			List<SpecialStatType> availableSpecialStats = getAvailableSpecialStatTypes();
			if (availableStats.Count == 0)
				availableStats.Add(StatType.POINTS);
			if (availableSpecialStats.Count > 0 && _quickballGame.Random.NextDouble() < SPECIAL_STAT_CHANCE)
			{
				int stat = _quickballGame.Random.Next(availableSpecialStats.Count);
				SpecialStatType type = availableSpecialStats[stat];
				msg = getSpecialStatMessage(type);
			}
			else
			{
				int stat = _quickballGame.Random.Next(availableStats.Count);
				StatType type = availableStats[stat];
				msg = getStatMessage(type);
			}
			return msg;
		}

		string getSpecialStatMessage(SpecialStatType statType)
		{
			// Looks the text up by enum position and opens a bracket that is closed after the
			// switch.
			string msg = SPECIAL_STAT_MESSAGES[(int)statType] + @" (";
			switch (statType)
			{
				case SpecialStatType.GOOD_SHOOTING_1:
				case SpecialStatType.GOOD_SHOOTING_2:
				case SpecialStatType.BAD_SHOOTING:
					msg += _info.GameStats.Goals + @" Goals, " + _info.GameStats.ShotsTaken + @" Shots";
					break;
				case SpecialStatType.UNSELFISH:
				case SpecialStatType.BALL_HOG:
					int goals = _info.GameStats.Goals;
					// "Goal" is singular only for exactly one goal; assists always take the
					// plural.
					msg += _info.GameStats.Assists + @" Assists, " + goals + ((goals == 1) ? @" Goal" : @" Goals");
					break;
				case SpecialStatType.PHYSICAL_PLAY_1:
				case SpecialStatType.PHYSICAL_PLAY_2:
					msg += _info.GameStats.Hits + @" Hits";
					break;
				case SpecialStatType.GETTING_BEAT_DOWN_1:
				case SpecialStatType.GETTING_BEAT_DOWN_2:
					msg += _info.GameStats.HitsTaken + @" Hits Taken";
					break;
				case SpecialStatType.WALL:
				case SpecialStatType.SIEVE:
					// Save fraction printed with three decimals, e.g. 9 saves and 1 goal allowed
					// give 9/10, shown as "0.900"; SIEVE is only offered when saves plus goals
					// allowed is above zero.
					float savePct = ((float)_info.GameStats.Saves / (float)(_info.GameStats.Saves + _info.GameStats.GoalsAllowed));
					string pctStr = savePct.ToString(@"F3");
					msg += _info.GameStats.Saves + @" Saves, " + (_info.GameStats.Saves + _info.GameStats.GoalsAllowed) + @" Shots: " + pctStr;
					break;
				case SpecialStatType.POINTS:
					msg += _info.GameStats.getTotalPoints() + @" Points";
					break;
			}
			msg += @")";
			return msg;
		}

		/// <summary>
		/// Produces a count followed by a label, such as "3 Goals" or "1 Assist"; the save case
		/// builds its whole text itself and skips the count step.
		/// </summary>
		string getStatMessage(StatType statType)
		{
			string msg = string.Empty;
			int value = 0;
			bool tdPass = false; // special handling for td passes
			bool saveStat = false; 

			switch (statType)
			{
				case StatType.GOALS:
					msg = @"Goal";
					value = _info.GameStats.Goals;
					break;
				case StatType.ASSISTS:
					msg = @"Assist";
					value = _info.GameStats.Assists;
					break;
				case StatType.TOUCHDOWNS:
					msg = @"Touchdown";
					value = _info.GameStats.Touchdowns;
					break;
				case StatType.TD_PASSES:
					msg = @"TD Pass";
					value = _info.GameStats.TDPasses;
					tdPass = true;
					break;
				case StatType.POINTS:
					msg = @"Point";
					value = _info.GameStats.getTotalPoints();
					break;
				case StatType.SHOTS:
					msg = @"Shot";
					value = _info.GameStats.ShotsTaken;
					break;
				case StatType.HITS:
					msg = @"Hit";
					value = _info.GameStats.Hits;
					break;
				case StatType.SAVE_PCT:
					// Only reached when getAvailableStatTypes offered SAVE_PCT, which needs at
					// least one save, so the denominator is positive; e.g. 18 saves and 2 goals
					// allowed give "18 Saves, 20 Shots (0.900)".
					float savePct = ((float)_info.GameStats.Saves / (float)(_info.GameStats.Saves + _info.GameStats.GoalsAllowed));
					string pctStr = savePct.ToString(@"F3");
					msg = _info.GameStats.Saves + @" Saves, " +
							(_info.GameStats.Saves + _info.GameStats.GoalsAllowed) + @" Shots (" +
							pctStr + @")";
					saveStat = true;
					break;
			}
			// Tack on the corresponding number.
			if (!saveStat)
			{
				// Any count other than one is plural, including zero: 0 gives "0 Shots", 1 gives
				// "1 Hit", and 2 TD passes take the "es" ending as "2 TD Passes".
				msg = value + @" " + msg;
				if (value != 1)
					msg += tdPass ? @"es" : @"s";
			}
			return msg;
		}

		/// <summary>
		/// Returns the themed stats this player qualifies for, judging goalkeepers (BasePosition 0)
		/// and outfielders by separate rules; the list may be empty.
		/// </summary>
		List<SpecialStatType> getAvailableSpecialStatTypes()
		{
			List<SpecialStatType> types = new List<SpecialStatType>();

			// GK stat.
			if (_info.BasePosition == 0)
			{
				float savePct = 0.0f;
				int saveTotal = _info.GameStats.Saves + _info.GameStats.GoalsAllowed;
				if (saveTotal > 0)
				{
					// SIEVE needs a save fraction under 0.725, e.g. 5 saves against 5 goals
					// allowed gives 0.5.
					savePct = ((float)_info.GameStats.Saves / (float)saveTotal);
					if (savePct < 0.725f)
						types.Add(SpecialStatType.SIEVE);
				}
				else
				{
					if (savePct > 0.875f)
						types.Add(SpecialStatType.WALL);
				}
			}
			// Outfielders stat.
			else
			{
				float goalRatio = 0f;
				// The ratio stays 0 when no shots were taken, which avoids dividing by zero.
				if (_info.GameStats.ShotsTaken > 0)
					goalRatio = ((float)_info.GameStats.Goals / (float)_info.GameStats.ShotsTaken);
				// Good shooting needs more than 20% conversion and at least two goals, e.g. 3
				// goals on 10 shots gives 0.3.
				if (goalRatio > .2f && _info.GameStats.Goals > 1)
				{
					// Both variants are added so either text can be drawn, which also doubles this
					// category's weight in the random pick.
					types.Add(SpecialStatType.GOOD_SHOOTING_1);
					types.Add(SpecialStatType.GOOD_SHOOTING_2);
				}
				else
				{
					// Bad shooting means no goals from five or more shots.
					if (goalRatio == 0.0f && _info.GameStats.ShotsTaken > 4)
						types.Add(SpecialStatType.BAD_SHOOTING);
				}
				// Unselfish needs more assists than goals and at least two assists; the ball-hog
				// check runs only when that fails and needs zero assists with four or more goals.
				if (_info.GameStats.Assists > _info.GameStats.Goals && _info.GameStats.Assists > 1)
				{
					types.Add(SpecialStatType.UNSELFISH);
				}
				else
				{
					if (_info.GameStats.Assists == 0 && _info.GameStats.Goals > 3)
						types.Add(SpecialStatType.BALL_HOG);
				}

				// The ratio defaults to 1 when no hits were taken, which lies between both
				// thresholds so neither fires on it; beat-down needs more than 15 hits taken, so
				// its ratio is always a real quotient.
				float hitRatio = 1f;
				if (_info.GameStats.HitsTaken > 0)
					hitRatio = ((float)_info.GameStats.Hits / (float)_info.GameStats.HitsTaken);
				// Physical play needs more than 1.4 hits given per hit taken and over 15 hits,
				// e.g. 20 hits against 12 taken gives about 1.67.
				if (hitRatio > 1.4f && _info.GameStats.Hits > 15)
				{
					types.Add(SpecialStatType.PHYSICAL_PLAY_1);
					types.Add(SpecialStatType.PHYSICAL_PLAY_2);
				}
				else
				{
					if (hitRatio < .72f && _info.GameStats.HitsTaken > 15)
					{
						types.Add(SpecialStatType.GETTING_BEAT_DOWN_1);
						types.Add(SpecialStatType.GETTING_BEAT_DOWN_2);
					}
				}
				// Ten or more total points earns POINTS for outfielders only, since this check
				// sits in the outfield branch.
				if (_info.GameStats.getTotalPoints() >= 10)
					types.Add(SpecialStatType.POINTS);
			}

			return types;
		}

		/// <summary>
		/// Each regular stat is offered once its count passes a small threshold: goals and shots
		/// need two or more, hits three or more, the others one or more.
		/// </summary>
		List<StatType> getAvailableStatTypes()
		{
			List<StatType> types = new List<StatType>();
			if (_info.GameStats.Goals > 1)
				types.Add(StatType.GOALS);
			if (_info.GameStats.Assists > 0)
				types.Add(StatType.ASSISTS);
			if (_info.GameStats.Touchdowns > 0)
				types.Add(StatType.TOUCHDOWNS);
			if (_info.GameStats.TDPasses > 0)
				types.Add(StatType.TD_PASSES);
			if (_info.GameStats.getTotalPoints() > 0)
				types.Add(StatType.POINTS);
			if (_info.GameStats.ShotsTaken > 1)
				types.Add(StatType.SHOTS);
			if (_info.GameStats.Hits > 2)
				types.Add(StatType.HITS);
			if (_info.GameStats.Saves > 0)
				types.Add(StatType.SAVE_PCT);

			return types;
		}
		
		
		/// <summary>
		/// Drawn after the base bar so the team box and text sit on top of it; all positions follow
		/// _currentX and _currentY, so they slide with the bar.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);

			Color primary = _gi.Teams[_team].PrimaryColor;
			Color secondary = _gi.Teams[_team].SecondaryColor;
			string team = _gi.Teams[_team].Abbreviation;

			Vector2 teamBoxPos = new Vector2(_currentX + X_OFFSET, _currentY + Y_OFFSET);
			Vector2 textPos = teamBoxPos;
			// The box starts 6 px below the anchor, and the abbreviation is then moved 6 px right
			// and 4 px up, ending 2 px below the anchor.
			textPos.Y += 6;
			Rectangle boxRect = new Rectangle((int)textPos.X, (int)textPos.Y, TEAM_BOX_WIDTH, TEAM_BOX_HEIGHT);

			 _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);
			 _spriteBatch.Draw(_quickballGame.AppSprites.Square, boxRect, primary);
			textPos.X += 6;
			textPos.Y -= 4;
			// Each string is drawn twice, first in black shifted by TEXT_SHADOW_OFFSET and then in
			// its colour, giving a drop shadow.
			_quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFont, team, textPos + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
			_quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFont, team, textPos, secondary);

			// The name starts 200 px right of the team box's anchor, and the message goes 48 px
			// below the name.
			teamBoxPos.X += NAME_X_OFFSET;

			_quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, _name, teamBoxPos + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
			_quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, _name, teamBoxPos, Color.White); 

			teamBoxPos.Y += MSG_Y_OFFSET;

			_quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, _message, teamBoxPos + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
			_quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, _message, teamBoxPos, Color.Yellow); 
			
			_spriteBatch.End();
		}
	}
}
