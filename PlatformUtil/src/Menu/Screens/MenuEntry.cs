/*
 * Holds one menu line's text, colours, position, font and neighbour links, and draws it with a
 * shadow. Update eases a selection fade between 0 and 1 each frame. Draw uses that fade, together
 * with a sine wave from the system clock, to scale the text and blend the selected colour. The
 * owning MenuScreen calls Update and Draw for every entry each frame, reads the links to move the
 * selection, and calls OnSelectEntry to raise Selected.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace PlatformUtil.Menu.Screens {
  public class MenuEntry {
    public static readonly Vector2 TEXT_SHADOW_OFFSET = new Vector2(2, 2);
    /// <summary>
    /// Drawn first, at TEXT_SHADOW_OFFSET from the text, so the real text sits on top of it.
    /// </summary>
    public static readonly Color   TEXT_SHADOW_COLOR  = new Color(  32,  32,  32);

    protected string            _text;
    protected string            _comment;
    /// <summary>
    /// Kept in the range 0 to 1 by Update; Draw multiplies the pulsate scale by it, so an
    /// unselected entry that has fully faded draws at scale 1.
    /// </summary>
    protected float             _selectionFade;  // Entry selection transition fade value.
    protected Vector3           _normalColor;
    protected Vector3           _selectedColor1;
    protected Vector3           _selectedColor2;
    protected Vector3           _disabledColor;
    /// <summary>
    /// Draw uses it both as the modulus of the clock and as the divisor of the angle, so it must be
    /// non-zero; the default of 600 gives one sine half-wave every 0.6 s.
    /// </summary>
    protected long              _flashInterval;  // Flash interval in milliseconds.
    protected float             _pulsateRatio;   // Text pulsate ratio.  0.0 = no pulsating
    /// <summary>
    /// The value -1 means no link; MenuScreen only follows a link when it is greater than -1.
    /// </summary>
    protected int               _leftLink;       // index of left linked entry
    protected int               _rightLink;      // index of right linked entry
    protected int               _upLink;         // index of up linked entry
    protected int               _downLink;       // index of down linked entry
    protected Vector2           _position;
    protected bool              _enabled;
    protected SpriteFont        _font;           // Screen specific font


    // public accessors
    public string Text {
      get { return _text;    }
      set { _text = value;   }
    }
    public string Comment {
      get { return _comment;    }
      set { _comment = value;   }
    }

    public bool Enabled {
      get { return _enabled;    }
      set { _enabled  = value;  }
    }

    public SpriteFont Font {
      get { return _font;   }
      set { _font = value;  }
    }

    public Vector2 Position {
      get { return _position;    }
      set { _position   = value; }
    }

    public Vector3 NormalColor {
      get { return _normalColor;   }
      set { _normalColor = value;  }
    }
    public Vector3 SelectedColor1 {
      get { return _selectedColor1;   }
      set { _selectedColor1 = value;  }
    }
    public Vector3 SelectedColor2 {
      get { return _selectedColor2;   }
      set { _selectedColor2 = value;  }
    }
    public Vector3 DisabledColor {
      get { return _disabledColor;   }
      set { _disabledColor = value;  }
    }
    public long FlashInterval {
      get { return _flashInterval;   }
      set { _flashInterval = value;  }
    }
    public float PulsateRatio {
      get { return _pulsateRatio;   }
      set { _pulsateRatio = value;  }
    }
    public int LeftLink {
      get { return _leftLink;   }
      set { _leftLink = value;  }
    }
    public int RightLink {
      get { return _rightLink;   }
      set { _rightLink = value;  }
    }
    public int UpLink {
      get { return _upLink;   }
      set { _upLink = value;  }
    }
    public int DownLink {
      get { return _downLink;   }
      set { _downLink = value;  }
    }

    // event
    /// <summary>
    /// Event raised when the menu entry is selected.
    /// </summary>
    public event EventHandler<EventArgs> Selected;

    /// <summary>
    /// Method for raising the Selected event.
    /// </summary>
    protected internal virtual void OnSelectEntry() {
      // With no subscribers Selected is null, so selecting the entry then does nothing.
      if (Selected != null) {
        Selected(this, EventArgs.Empty);
      }
    }

    public MenuEntry( string text) {
      _text = text;

      _normalColor    = Color.White.ToVector3();
      _selectedColor1 = Color.Yellow.ToVector3();
      _selectedColor2 = Color.Red.ToVector3();
      _disabledColor  = Color.Gray.ToVector3();
      _flashInterval  = 600;  // ms
      _pulsateRatio   = 0.0f;

      // All links start unset, so up and down fall back to moving by one index, and left and right
      // do nothing.
      _leftLink   = -1;
      _rightLink  = -1;
      _upLink     = -1;
      _downLink   = -1;

      _position   = Vector2.Zero;
      // A null font makes Draw use the screen manager's font.
      _font       = null;
      _enabled    = true;

      _comment    = string.Empty;
    }

    public void updateColors( Vector3 normalColor, Vector3 selectedColor1, Vector3 selectedColor2, Vector3 disabledColor) {
      _normalColor    = normalColor;
      _selectedColor1 = selectedColor1;
      _selectedColor2 = selectedColor2;
      _disabledColor  = disabledColor;
    }

    /// <summary>
    /// Updates the menu entry.
    /// </summary>
    public virtual void Update( MenuScreen screen, bool isSelected, GameTime gameTime) {
      // Four units per second, so a full fade takes 0.25 s; at 60 fps each frame adds about 0.067,
      // about 15 frames.
      float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

      if( isSelected)
        _selectionFade = Math.Min( _selectionFade + fadeSpeed, 1);
      else _selectionFade = Math.Max( _selectionFade - fadeSpeed, 0);
    }

    /// <summary>
    /// Draws the menu entry. This can be overridden to customize the appearance.
    /// </summary>
    public virtual void Draw( MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime) {
      // Draw the selected entry in yellow/red, otherwise white.
      long time = TimeHelper.getElapsedSystemMillis();
      // The clock modulo the interval maps to an angle in [0, π). For example, 150 ms into a 600
      // ms cycle gives π/4, and sin gives about 0.707.
      double radians = time % _flashInterval * (MathHelper.Pi / _flashInterval);
      float pulsate = (float)Math.Sin( radians );

      // normalize to the 0 - 1.0 range
      float normalPulsate = pulsate + 1.0f;

      // Only grows the text: with normalPulsate at 1.707, ratio 0.1 and fade 1 the scale is about
      // 1.17; a ratio of 0 keeps it at 1.
      float scale = 1.0f + normalPulsate * _pulsateRatio * _selectionFade;

      // Disabled wins over selected. A selected entry blends from SelectedColor2 when pulsate is 0
      // towards SelectedColor1 at the peak of the wave.
      Vector3 color = (_enabled == false) ? _disabledColor : ((!isSelected) ? _normalColor : 
        (_selectedColor1 - _selectedColor2) * pulsate + _selectedColor2);

      Color renderColor;
      float alpha = 255;
      if( screen != null)
        alpha = screen.TransitionAlpha;
      // TransitionAlpha is on the 0–255 scale, so dividing by 255 gives the 0–1 alpha a Vector4
      // colour expects; with no screen it is 1.
      renderColor = new Color( new Vector4(color.X, color.Y, color.Z, alpha / 255));

      // font may be null
      SpriteFont usedFont = (_font == null) ? screen.ScreenManager.Font : _font;

      // Half the line spacing as the origin centres the text vertically on the given position, and
      // scaling happens about that point.
      Vector2 origin = new Vector2( 0, usedFont.LineSpacing / 2);
      Vector2 textShadowPos = position + TEXT_SHADOW_OFFSET;

      // Draw text shadow, then text itself.
      screen.ScreenManager.SpriteBatch.DrawString( usedFont, _text, textShadowPos,
                                                 TEXT_SHADOW_COLOR, 0, origin, scale, SpriteEffects.None, 0);
      screen.ScreenManager.SpriteBatch.DrawString( usedFont, _text, position,
                                                 renderColor, 0, origin, scale, SpriteEffects.None, 0);
    }

    /// <summary>
    /// Queries how much space this menu entry requires.
    /// </summary>
    public virtual int GetHeight( MenuScreen screen) {
      // Uses the screen manager's font even when the entry has its own font.
      return screen.ScreenManager.Font.LineSpacing;
    }
  } // class MenuEntry
} // namespace PlatformUtil.Menu.Screens
