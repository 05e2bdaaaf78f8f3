using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil.Menu.Manager;
using Microsoft.Xna.Framework;

namespace PlatformUtil.Menu.Screens {
  /// <summary>
  /// A list of entries with gamepad navigation. Entries slide horizontally during transitions, and
  /// the selected entry's comment is drawn at CommentPosition.
  /// </summary>
  public abstract class MenuScreen : GameScreen {
    /// <summary>
    /// The slide distance at full transition: 256 units to the left coming on, 512 to the right
    /// going off.
    /// </summary>
    public const float TRANSITION_ON_FACTOR  = 256.0f;
    public const float TRANSITION_OFF_FACTOR = 512.0f;

    protected int       _selectedEntry; // Index of the menu entry currently selected.
    protected List<MenuEntry> _menuEntries = new List<MenuEntry>(); // List of menu entries.
    protected string    _menuTitle;     // The title of the menu.
    protected Vector2   _titlePosition;
    protected float     _transitionOffset;  // The position offset of the screen during transition.
    protected Matrix    _mtxSpriteScale;
    protected bool      _bMatrixInitialized; // we might attempt to init the matrix too soon
    protected Vector2   _commentPosition;
    protected bool      _disableCancel;
    protected bool      _bInit;

    // allows for a footer with buttons that apply to the screen in general
    protected ButtonOverlayData     _overlayData;

    public static readonly Vector2 SHADOW_OFFSET = new Vector2(3,3);

    /// <summary>
    /// Gets an enumerator allowing read access to the _menuEntries.
    /// </summary>
    protected IList<MenuEntry> MenuEntries {
      get { return _menuEntries; }
    }

    // public accessors
    public string Title {
      get { return _menuTitle;   }
      set { _menuTitle = value;  }
    }
    public float TransitionOffset {
      get { return _transitionOffset;   }
      set { _transitionOffset = value;  }
    }
    public Vector2 CommentPosition {
      get { return _commentPosition;   }
      set { _commentPosition = value;  }
    }


    /// <summary>
    /// Constructor.
    /// </summary>
    public MenuScreen( string menuTitle) {
      _menuTitle = menuTitle;

      TransitionOnTime = TimeSpan.FromSeconds( 0.5);
      TransitionOffTime = TimeSpan.FromSeconds( 0.5);

      _titlePosition = new Vector2( 500, 80);
      _disableCancel = false;
    }
    public MenuScreen( string menuTitle, string comment) {
      _menuTitle = menuTitle;

      TransitionOnTime = TimeSpan.FromSeconds( 0.5);
      TransitionOffTime = TimeSpan.FromSeconds( 0.5);

      _titlePosition = new Vector2( 500, 80);
      _disableCancel = false;
    }

    /// <summary>
    /// Responds to user input, changing the selected entry and cancelling the menu.
    /// </summary>
    public override void HandleInput(InputProcessor input) {
      // Swallows input for exactly one call, then clears the flag.
      if( ScreenManager.IgnoreInput) {
        ScreenManager.IgnoreInput = false;
        return;
      }

      if( _menuEntries.Count > 0) {
        // INTERESTING.  This will only work if the screen has only one MenuSetting.
        if( _menuEntries[_selectedEntry] is MenuSetting) {
          MenuSetting ms = (MenuSetting)_menuEntries[_selectedEntry];
          // A setting with DefaultInput false gets no left/right/A handling here, leaving that to
          // the derived screen.
          if( ms.DefaultInput) {
            ms.handleSettingEntryInput( input, ScreenManager, true);
          }
        } else {
          handleLinkEntryInput( input);
        }

        // Move to the previous menu entry if the user moves the selection up.
        if (input.isNewButtonDown(Buttons.LeftThumbstickUp) || input.isNewButtonDown(Buttons.DPadUp)) {
          ScreenManager.playAmbientSound( ScreenManager.MenuSoundMove);

          // Follows UpLink if set, wraps to the last entry, then skips disabled entries backwards.
          // At least one entry must be enabled or this loop never ends.
          if( _menuEntries[_selectedEntry].UpLink > -1) {
            _selectedEntry =  _menuEntries[_selectedEntry].UpLink;
          } else {
            _selectedEntry --;
          }

          if (_selectedEntry < 0)
            _selectedEntry = _menuEntries.Count - 1;
          while( _menuEntries[_selectedEntry].Enabled == false) {
            _selectedEntry --;
            if (_selectedEntry < 0)
              _selectedEntry = _menuEntries.Count - 1;
          }
        }

        // Move to the next menu entry if the user moves the selection down.
        if( input.isNewButtonDown( Buttons.LeftThumbstickDown) || input.isNewButtonDown( Buttons.DPadDown)) {
          ScreenManager.playAmbientSound( ScreenManager.MenuSoundMove);

          // Mirrors the Up case: DownLink, wrap to 0, then skip disabled entries forwards.
          if( _menuEntries[_selectedEntry].DownLink > -1) {
            _selectedEntry =  _menuEntries[_selectedEntry].DownLink;
          } else {
            _selectedEntry ++;
          }

          if( _selectedEntry >= _menuEntries.Count)
            _selectedEntry = 0;
          while( _menuEntries[_selectedEntry].Enabled == false) {
            _selectedEntry ++;
            if( _selectedEntry >= _menuEntries.Count)
              _selectedEntry = 0;
          }
        }
      }

      // Cancel the menu?
      if (input.isNewButtonDown(Buttons.Back) || input.isNewButtonDown( Buttons.B)) {
        if( !_disableCancel) {
          ScreenManager.playAmbientSound( ScreenManager.MenuSoundCancel);
          OnCancel();
        }
      }
    }

    /// <summary>
    /// Left and right follow links only. Unlike up and down, they do not skip disabled targets.
    /// </summary>
    private void handleLinkEntryInput( InputProcessor input) {
      if( input.isNewButtonDown( Buttons.LeftThumbstickLeft) || input.isNewButtonDown( Buttons.DPadLeft)) {
        if( _menuEntries[_selectedEntry].LeftLink > -1) {
          _selectedEntry =  _menuEntries[_selectedEntry].LeftLink;
        }
      }
      if( input.isNewButtonDown( Buttons.LeftThumbstickRight) || input.isNewButtonDown( Buttons.DPadRight)) {
        if( _menuEntries[_selectedEntry].RightLink > -1) {
          _selectedEntry =  _menuEntries[_selectedEntry].RightLink;
        }
      }
      if( input.isNewButtonDown( Buttons.A)) {
        ScreenManager.playAmbientSound( ScreenManager.MenuSoundSelect);        
        OnSelectEntry( _selectedEntry);
      }
    }

    /// <summary>
    /// The entry at selected must be a MenuSetting. Here the sound is played in each branch before
    /// updating.
    /// </summary>
    protected virtual void handleSettingEntryInput( InputProcessor input, int selected, bool aButton) {
      MenuSetting ms = (MenuSetting)_menuEntries[selected];

      bool left;
      bool right;
      if( ms.Repeat) { // continuous input
        left  = input.isButtonDown( Buttons.LeftThumbstickLeft) || input.isButtonDown( Buttons.DPadLeft);
        right = input.isButtonDown( Buttons.LeftThumbstickRight) || input.isButtonDown( Buttons.DPadRight) || (input.isNewButtonDown( Buttons.A) && aButton);
      } else {
        left  = input.isNewButtonDown( Buttons.LeftThumbstickLeft) || input.isNewButtonDown( Buttons.DPadLeft);
        right = input.isNewButtonDown( Buttons.LeftThumbstickRight) || input.isNewButtonDown( Buttons.DPadRight) || (input.isNewButtonDown( Buttons.A) && aButton);
      }
      float inc;
      if( left) {
        ScreenManager.playAmbientSound( ScreenManager.MenuSoundSetting);
        inc = -ms.Increment;
      } else if( right) {
        ScreenManager.playAmbientSound( ScreenManager.MenuSoundSetting);
        inc =  ms.Increment;
      } else return;
  
      // determine increment value
      ms.updateMenuSetting( inc);
    }

    // assumes the menu entries have been initialized
    public void setDefaultMenuEntrySettings() {
      // Overwrites each entry's colours, flash interval and pulsate ratio with the screen
      // manager's values. Entries added later keep their own.
      foreach( MenuEntry me in _menuEntries) {
        me.updateColors( ScreenManager.NormalColor, ScreenManager.SelectedColor1, ScreenManager.SelectedColor2, ScreenManager.DisabledColor);
        me.FlashInterval = ScreenManager.FlashInterval;
        me.PulsateRatio = ScreenManager.PulsateRatio;
      }
    }

    /// <summary>
    /// Handler for when the user has chosen a menu entry.
    /// </summary>
    protected virtual void OnSelectEntry(int entryIndex) {
      _menuEntries[_selectedEntry].OnSelectEntry();
    }

    /// <summary>
    /// Handler for when the user has cancelled the menu.
    /// </summary>
    protected virtual void OnCancel() {
      // exit the menu
      ExitScreen();
      // Refreshes whichever screen the manager reports as current once ExitScreen has been called.
      GameScreen gs = ScreenManager.CurrentScreen;
      gs.refreshScreen();
    }

    /// <summary>
    /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
    /// </summary>
    protected void OnExitGame( object sender, EventArgs e) {
      OnCancel();
    }

    /// <summary>
    /// Allows the screen the chance to react now that its transition has ended.
    /// </summary>
    public override void Update( GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
      base.Update( gameTime, otherScreenHasFocus, coveredByOtherScreen);

      bool endOfSelectedEntries = false;

      // Update each nested MenuEntry object.
      for (int i = 0; i < _menuEntries.Count; i++) {
        // Only the active screen shows a selection, so covered screens fade their highlights out.
        bool isSelected = IsActive && isSelectedSetting( i);
        _menuEntries[i].Update( this, isSelected, gameTime);

        // update currently selected entry in case we jump one
        if( (endOfSelectedEntries == false) && (_selectedEntry == i) && (_menuEntries[i].Enabled == false)) {
          _selectedEntry ++;
          if( _selectedEntry >= _menuEntries.Count)
            _selectedEntry = 0;
        }
      }

      if (IsActive && (_overlayData != null)) {
        ScreenManager.ButtonOverlay.setMessages(_overlayData);
      }
    }

    /// <summary>
    /// Draws the menu.
    /// </summary>
    public override void Draw( GameTime gameTime) {
      SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
      SpriteFont font = ScreenManager.TitleFont;

      // This should only be done again if we're resizing the screen, but it's cheap
      // enough that we don't really even need to check...
      if( !_bMatrixInitialized) {
        // Scales everything from base-screen units to the viewport width. A viewport twice the
        // base width gives a scale of 2. This is computed once.
        float ratio = ScreenManager.GraphicsDevice.Viewport.Width /
                      SystemConstants.BASE_SCREEN_SIZE.X;
        _mtxSpriteScale = Matrix.CreateScale( ratio, ratio, 1);
        _bMatrixInitialized = true;
      }

      // Make the menu slide into place during transitions, using a
      // power curve to make things look more interesting (this makes
      // the movement slow down as it nears the end).
      _transitionOffset = (float)Math.Pow(TransitionPosition, 2);

      // All positions below are in base-screen units, because the scale matrix is applied here.
      spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);

      string commentStr = string.Empty;

      // Draw each menu entry in turn.
      for( int i = 0; i < _menuEntries.Count; i ++) {
        bool isSelected = IsActive && isSelectedSetting( i);
        MenuEntry me = _menuEntries[i];

        Vector2 pos = me.Position;

        // slide these from whatever movement is calculated based on curved ease in formula
        if (ScreenState == ScreenState.TransitionOn) {
          pos.X -= (_transitionOffset * MenuScreen.TRANSITION_ON_FACTOR);
        } else {
          pos.X += (_transitionOffset * MenuScreen.TRANSITION_OFF_FACTOR);
        }

        me.Draw( this, pos, isSelected, gameTime);
        // This is a local copy, so the stored Position is unchanged.
        pos.Y += me.GetHeight( this); // update position

        // At most one entry is selected, so this picks that entry's comment.
        if( isSelected)
          commentStr = me.Comment;
      }

      // Draw the menu title.
      Vector2 titlePosition = _titlePosition;
      Vector2 titleOrigin = font.MeasureString( _menuTitle) / 2;
      Color titleColor = new Color( 255, 255, 96, (int)TransitionAlpha);

      // Make the title slide too
      titlePosition.X -= (_transitionOffset * TRANSITION_ON_FACTOR);
      
      // The shadow is drawn at the given position and the title one shadow offset up-left, so the
      // shadow appears 2,2 below-right of the title.
      spriteBatch.DrawString( ScreenManager.Font, _menuTitle, titlePosition, MenuEntry.TEXT_SHADOW_COLOR);
      titlePosition -= MenuEntry.TEXT_SHADOW_OFFSET;
      spriteBatch.DrawString( ScreenManager.Font, _menuTitle, titlePosition, titleColor);


      Color commentColor = new Color( 255, 255, 128, (int)TransitionAlpha);

      // Draw comment
      if( !string.IsNullOrEmpty( commentStr)) {
        titlePosition = _commentPosition;

        spriteBatch.DrawString( ScreenManager.FontSmall, commentStr, titlePosition, MenuEntry.TEXT_SHADOW_COLOR);
        titlePosition -= MenuEntry.TEXT_SHADOW_OFFSET;
        spriteBatch.DrawString( ScreenManager.FontSmall, commentStr, titlePosition, commentColor);
      }

      spriteBatch.End();
    }
    /// <summary>
    /// Virtual to allow more complex screens with a cursor as different from a link based display
    /// </summary>
    public virtual bool isSelectedSetting( int index) {
      // Derived screens can override this to select by cursor instead of by index, which changes
      // highlighting, entry updates and the comment shown.
      return index == _selectedEntry;
    }

    protected void drawSprite( SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Color color) {
      Vector2 pos = position;
      // Make the sprite slide too
      pos.X += (_transitionOffset * MenuScreen.TRANSITION_ON_FACTOR);

      Color drawColor = new Color( (int)color.R, (int) color.G, (int) color.B, (int)TransitionAlpha);
      spriteBatch.Draw( texture, pos, color);
    }
    protected void drawSprite( SpriteBatch spriteBatch, Texture2D texture, Rectangle rect, Color color) {
      Rectangle mrect = rect;
      // Make the sprite slide too
      mrect.X += (int)(_transitionOffset * MenuScreen.TRANSITION_ON_FACTOR);

      Color drawColor = new Color( (int)color.R, (int) color.G, (int) color.B, (int)TransitionAlpha);
      spriteBatch.Draw( texture, mrect, color);
    }
    protected void drawText( SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, bool bShadow) {
      Vector2 pos = position;
      // Make the text slide too
      pos.X += (_transitionOffset * MenuScreen.TRANSITION_ON_FACTOR);

      Color drawColor = new Color( (int)color.R, (int) color.G, (int) color.B, (int)TransitionAlpha);
      Color shadowColor = new Color( 0, 0, 0, (int)TransitionAlpha);

      // A black shadow 3,3 below-right that fades with TransitionAlpha.
      spriteBatch.DrawString( font, text, pos + SHADOW_OFFSET, shadowColor);
      spriteBatch.DrawString( font, text, pos, color);
    }
	}  // class MenuScreen
} // namespace PlatformUtil.Menu.Screens
