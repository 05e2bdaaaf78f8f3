/*
 * Builds the audio settings screen with three sliders bound to the sound effect, crowd and music
 * volume settings, each stepping by 0.1, and labels the A and B buttons. Input goes first to the
 * base menu, which moves the selected slider. The override then pushes the music volume to the
 * game so the change is heard at once.
 */
using Microsoft.Xna.Framework;
using PlatformUtil.Menu.Screens;
using PlatformUtil.Settings;
using Microsoft.Xna.Framework.Input;

namespace Quickball.Menus
{
    public class AudioMenu : MenuScreen
    {
        private const int SLIDER_X = 400;
        public AudioMenu(SettingsLibrary settings) 
            : base("AUDIO SETTINGS")
        {
            // The three sliders share every argument except their label and setting. Their screen
            // positions are set below, 120 pixels apart vertically.
            MenuSettingSlider sfx = new MenuSettingSlider("Sound", settings.getSetting(GameResources.GS_SoundEffectsVolume), 0.1f, false, SLIDER_X, 360);
            MenuSettingSlider crowd = new MenuSettingSlider("Crowd", settings.getSetting(GameResources.GS_CrowdVolume), 0.1f, false, SLIDER_X, 360);

            MenuSettingSlider music = new MenuSettingSlider("Music", settings.getSetting(GameResources.GS_MusicVolume), 0.1f, false, SLIDER_X, 360);
            sfx.Position = new Vector2(150, 380);
            crowd.Position = new Vector2(150, 500);
            music.Position = new Vector2(150, 620);

            sfx.Comment = "";
            crowd.Comment = "";
            music.Comment = "";
            sfx.Screen = this;
            crowd.Screen = this;
            music.Screen = this;
            MenuEntries.Add(sfx);
            MenuEntries.Add(crowd);
            MenuEntries.Add(music);
            _titlePosition = QuickballGame.DEFAULT_MENU_TITLE_POS;
            _overlayData = new PlatformUtil.ButtonOverlayData();
            _overlayData.StrButtonA = "Increment Volume";
            _overlayData.StrButtonB = "Back";
        }

        public override void HandleInput(PlatformUtil.InputProcessor input)
        {
            base.HandleInput(input);
            // Index 2 is the music slider, since it is the third entry added to MenuEntries.
            if (_selectedEntry == 2)
            {
                // Music volume is reapplied only on new presses of A or the stick or d-pad left or
                // right after the base class has moved the slider, so the change takes effect at
                // once; the other sliders are not pushed here.
                if (input.isNewButtonDown(Buttons.A) ||input.isNewButtonDown(Buttons.LeftThumbstickLeft) ||   input.isNewButtonDown( Buttons.LeftThumbstickRight) ||
                    input.isNewButtonDown(Buttons.DPadLeft) || input.isNewButtonDown(Buttons.DPadRight))
                {
                    QuickballGame.getInstance().updateMusicVolume();
                }
            }
                
        }
    }  
}
