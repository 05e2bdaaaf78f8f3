/*
 * Adds to a menu entry a bound GameSetting that left and right input step by a fixed increment.
 * MenuScreen.HandleInput calls handleSettingEntryInput for the selected entry when DefaultInput is
 * true. That method turns the input into plus or minus Increment and passes it to
 * updateMenuSetting, which applies it according to the setting's data type and raises Changed.
 * Draw rebuilds the shown text from BaseText and the current value on every frame before the base
 * entry draws it.
 */
using System;
using PlatformUtil.Settings;
using PlatformUtil.Menu.Manager;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PlatformUtil.Menu.Screens {
  public class MenuSetting : MenuEntry {
    protected GameSetting  _setting;
    protected float        _increment;
    protected bool         _repeat;
    protected bool         _defaultInput;

    /// <summary>
    /// The label without the value; Draw builds the shown text from this each frame.
    /// </summary>
    protected string       _baseText;

    public event EventHandler<EventArgs> Changed;

    protected internal virtual void OnChangeEntry() {
      if (Changed != null) {
        Changed(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// An entry whose screen handles the input itself (GameSetupScreen moves pads with left and
    /// right): no repeat and no default input.
    /// </summary>
    public MenuSetting(string text, GameSetting setting, float increment) : this( text, setting, increment, false, false) {
    }

    /// <summary>
    /// Unlike the other constructors, this one leaves DefaultInput on, so the screen routes left,
    /// right and A input to this entry.
    /// </summary>
    public MenuSetting(string text, GameSetting setting, float increment, bool repeat) : base( text)  {
      _setting    = setting;
      _increment  = increment;
      _repeat     = repeat;
      _baseText   = text;
      _defaultInput = true;
    }

    public MenuSetting(string text, GameSetting setting, float increment, bool repeat, bool defaultInput) : base( text)  {
      _setting      = setting;
      _increment    = increment;
      _repeat       = repeat;
      _baseText     = text;
      _defaultInput = defaultInput;
    }

    // public accessors

    public string BaseText {
      get { return _baseText;   }
      set { _baseText = value;  }
    }
    public GameSetting Setting {
      get { return _setting;   }
    }

    public float Increment {
      get { return _increment;   }
    }
    public bool Repeat {
      get { return _repeat;   }
    }
    public bool DefaultInput {
      get { return _defaultInput;   }
    }

    public virtual void handleSettingEntryInput( InputProcessor input, ScreenManager screenManager, bool aButton) {
      bool left;
      bool right;
      if( Repeat) { // continuous input
        left  = input.isButtonDown( Buttons.LeftThumbstickLeft) || input.isButtonDown( Buttons.DPadLeft);
        // With Repeat, a held direction changes the value on every frame. A only counts as right
        // when aButton is set, and it counts only on the frame it is newly pressed, even with
        // Repeat.
        right = input.isButtonDown( Buttons.LeftThumbstickRight) || input.isButtonDown( Buttons.DPadRight) || (input.isNewButtonDown( Buttons.A) && aButton);
      } else {
        left  = input.isNewButtonDown( Buttons.LeftThumbstickLeft) || input.isNewButtonDown( Buttons.DPadLeft);
        right = input.isNewButtonDown( Buttons.LeftThumbstickRight) || input.isNewButtonDown( Buttons.DPadRight) || (input.isNewButtonDown( Buttons.A) && aButton);
      }

      float inc;
      // Left is checked first, so holding both directions decrements.
      if( left) {
        inc = -Increment;
      } else if( right) {
        inc =  Increment;
      } else return;

      // Reached only when a direction was pressed, so the sound plays only when the value steps.
      screenManager.playAmbientSound( screenManager.MenuSoundSetting);      

      updateMenuSetting( inc);
    }

    public void updateMenuSetting( float increment) {
      // determine increment value
      if( Setting.TypeOfData == DataType.INT) {
        int val = Setting.getIntValue();
        // The cast truncates toward zero, so an increment of 0.5 adds nothing and -1.5 subtracts
        // 1; this branch does not clamp.
        val += (int)increment;
        Setting.setIntValue( val);
      } else if( Setting.TypeOfData == DataType.FLOAT) {
        float val = Setting.getFloatValue();
        val += increment;
        // Clamps to the setting's range: with a range of 0 to 1, 0.9 plus 0.2 gives 1.1, which is
        // stored as 1.
        if( val < Setting.getFloatMin()) {
          val = Setting.getFloatMin();
        } else  if( val > Setting.getFloatMax()) {
          val = Setting.getFloatMax();
        }
        Setting.setFloatValue( val);
      } else if( Setting.TypeOfData == DataType.BOOL) {
        bool val = Setting.getBoolValue();
        // The value flips whatever the sign or size of the increment.
        Setting.setBoolValue( !val);
      }

      // Raised for every data type, including STRING, where this method leaves the value as it is.
      OnChangeEntry();
    }

		public override void Draw( MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime) {
      // Stays null for a type not handled below, which makes the text just the label followed by
      // ": ".
      string itemValue = null;

      // determine increment value
      if( _setting.TypeOfData == DataType.INT) {
        int val = _setting.getIntValue();
        // The int value is used as the index into IntValueNames, so it must lie inside that array.
        if( _setting.UsesNames)
          itemValue = _setting.IntValueNames[val];
        else itemValue = val.ToString();
      } else if( _setting.TypeOfData == DataType.FLOAT) {
        float val = _setting.getFloatValue();
        // Shows one decimal place, for example 3 becomes "3.0".
        itemValue = val.ToString("F1");
      } else if( _setting.TypeOfData == DataType.BOOL) {
        bool val = _setting.getBoolValue();
        if( val)
          itemValue = "Yes";
        else itemValue = "No";
      } else if( _setting.TypeOfData == DataType.STRING) {
        itemValue = _setting.getStringValue();
      }

      // don't use parenthesis if there isnt any title
      if( string.IsNullOrEmpty( _baseText)) {
        // Text is overwritten on every draw, so to change the label, set BaseText and not Text;
        // with BaseText "Volume" and a value of 5, the text is "Volume: 5".
        _text = itemValue;
      } else {
        _text = _baseText + ": " + itemValue;
      }

      base.Draw( screen, position, isSelected, gameTime);
    }

  } // class MenuSetting
} // namespace PlatformUtil.Menu.Screens
