/*
 * Holds per-game match settings: substitution, penalty and in-game-stats flags, AI skill, the
 * controlling teams and the period length. Setting the period length also stores the period's
 * duration in milliseconds. The clock queries subtract elapsed game time from that duration, and
 * the seconds and under-a-minute checks build on the clamped millisecond value.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using PlatformUtil;
using Quickball.AI;
using Quickball.Menus;

namespace Quickball.GameObjects
{
  public class GameOptions
  {
    private const int MILLIS_IN_MINUTE = 60000;
    // Everything is per game...

    private bool _substitutions;
    private bool _penalties;
    private bool _lockControls;
    private int _periodLength;
    private long _millisInPeriod;
    private ControlTeam[] _controls;
    private AgentSkill _aiSkill;

    public GameOptions(ControlTeam[] controls)
    {
      _substitutions = true;
      _penalties = false;
      _lockControls = false;
      // Assigned through the property so that the millisecond duration is computed too: 5 minutes
      // gives 300000.
      PeriodLength = 5;
      _controls = controls;
    }

    public bool Substitutions
    {
      get { return _substitutions; }
      set { _substitutions = value; }
    }

    /// <summary>
    /// Backed by _lockControls.
    /// </summary>
    public bool InGameStats
    {
      get { return _lockControls; }
      set { _lockControls = value; }
    }

    public ControlTeam[] Controls { get { return _controls; } }

    public AgentSkill AISkill
    {
      get { return this._aiSkill; }
      set { this._aiSkill = value; }
    }

    public bool Penalties
    {
      get { return _penalties; }
      set { _penalties = value; }
    }

    public int PeriodLength
    {
      get { return _periodLength; }
      set 
      { 
        _periodLength = value;
        // For example, 10 minutes gives 10 * 60000 = 600000 milliseconds.
        _millisInPeriod = _periodLength * MILLIS_IN_MINUTE;
      }
    }

    /// <summary>
    /// Settings 0, 1, 2 map to 3, 5, 10 minutes; other values leave the length unchanged.
    /// </summary>
    public void setPeriodLengthFromSetting(int setting)
    {
      if (setting == 0)
        PeriodLength = 3;
      else if (setting == 1)
        PeriodLength = 5;
      else if (setting == 2)
        PeriodLength = 10;
    }

    public int getMillisLeftInPeriod()
    {
      // Clamped so the clock never shows negative time after the period runs out.
      int millis = (int)(_millisInPeriod - TimeHelper.getElapsedGameMillis());
      return Math.Max(millis, 0);
    }

    public bool isUnderOneMinute()
    {
      // Also true at zero, once the clamp holds the remaining time there after the period ends.
      return getMillisLeftInPeriod() < MILLIS_IN_MINUTE;
    }

    public int getSecondsLeftInPeriod()
    {
      // Integer division truncates, so 59999 milliseconds reports 59 seconds.
      return getMillisLeftInPeriod()/1000;
    }
  }
}
