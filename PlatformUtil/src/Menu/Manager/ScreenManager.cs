/*
 * Manages a stack of game screens as a drawable game component, updating them from the top down
 * and drawing them from the bottom up. Each Update walks a copy of the stack from the top. When
 * the game window is active, the first screen in TransitionOn or Active state takes input, and
 * every non-popup screen in those states marks all screens beneath it as covered. Draw paints an
 * optional background, then each non-hidden screen, then the button overlay last. The manager also
 * holds the fonts, menu colors, sound names and sound bank that screens read. Once Initialize has
 * run, AddScreen and RemoveScreen load and unload a screen's content themselves.
 */
using System;
using System.Collections.Generic;
using PlatformUtil.Menu.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace PlatformUtil.Menu.Manager {

	public class ScreenManager : DrawableGameComponent {
        /// <summary>
        /// Effect volume used by playAmbientSound when no VolumeSetting is assigned.
        /// </summary>
        private const float DEFAULT_VOLUME = 0.5f;
        public SpriteBatch SpriteBatch {
            get { return _spriteBatch; }
        }
        public PlatformUtil.Settings.GameSetting VolumeSetting { get { return _volumeSetting; } set { _volumeSetting = value; } }
        public Texture2D BackgroundTexture { get { return _backgroundTexture; } set { _backgroundTexture = value; } }
		public InputProcessor InputProcessor {
			get { return _input; }
		}
		public PopupMessage.PopupMessageManager PopupMessageManager {
			get {
				return _popupMessageManager;
			}
		}
		/// <summary>
		/// The last element is the topmost screen, returned by CurrentScreen.
		/// </summary>
		List<GameScreen> _screens = new List<GameScreen>();
		/// <summary>
		/// Rebuilt on every Update so screens can add or remove screens during their own Update
		/// without disturbing the walk; RemoveScreen also removes from it so a removed screen is
		/// skipped for the rest of that pass.
		/// </summary>
		List<GameScreen> _screensToUpdate = new List<GameScreen>();
		InputProcessor _input;
		SpriteBatch _spriteBatch;
		SpriteFont _font, _smallFont, _tinyFont, _titleFont, _superTinyFont;
        Texture2D _blankTexture, _backgroundTexture;
		SoundBank _soundBank;
		/// <summary>
		/// Set at the end of Initialize; before that, screen content is loaded in LoadContent
		/// instead of AddScreen.
		/// </summary>
		bool _isInitialized;
        bool _traceEnabled;
		Vector3 _normalColor;
		Vector3 _selectedColor1, _selectedColor2;
		Vector3 _disabledColor;
		long _flashInterval;
		float _pulsateRatio;

		string _menuSelectSoundName, _menuCancelSoundName, _menuMoveSoundName, _menuSettingSoundName;

        Game _game;
		ButtonOverlay _buttonOverlay;
		bool _ignoreInput;
		PlatformUtil.Settings.GameSetting _volumeSetting;
		PlatformUtil.PopupMessage.PopupMessageManager _popupMessageManager;
		
		public SpriteFont Font {
			get {
				return _font;
			}
			// Setting Font before Initialize builds the overlay early; Initialize then replaces it
			// with a fresh overlay.
			set {
				_font = value;
                if (_buttonOverlay == null)
                {
                    initButtonOverlay();
                }
                _buttonOverlay.Font = _font;
			}
		}
        public SpriteFont FontSmall {
            get { return _smallFont; }
            set { _smallFont = value; }
        }
        public SpriteFont FontTiny {
            get { return _tinyFont; }
            set { _tinyFont = value; }
        }
        public SpriteFont FontSuperTiny {
            get { return _superTinyFont; }
            set { _superTinyFont = value; }
        }
        public SpriteFont TitleFont {
            get { return _titleFont; }
            set { _titleFont = value; }
        }
		public SoundBank SoundBank {
			get { return _soundBank; }
			set { _soundBank = value; }
		}
		public bool IgnoreInput {
			get {
				return _ignoreInput;
			}
			set {
				_ignoreInput = value;
			}
		}
        public bool TraceEnabled {
            get {
                return _traceEnabled;
            }
            set {
                _traceEnabled = value;
            }
        }
        public Vector3 NormalColor {
			get { return _normalColor;	}
			set { _normalColor = value; }
		}
		public Vector3 SelectedColor1 {
			get { return _selectedColor1; }
			set { _selectedColor1 = value; }
		}
		public Vector3 SelectedColor2 {
			get { return _selectedColor2; }
			set { _selectedColor2 = value; }
		}
		public Vector3 DisabledColor {
			get { return _disabledColor; }
			set { _disabledColor = value; }
		}
		public ButtonOverlay ButtonOverlay {
			get { return _buttonOverlay; }
            set { _buttonOverlay = value; }
		}
		public long FlashInterval {
			get { return _flashInterval; }
			set { _flashInterval = value; }
		}
		public float PulsateRatio {
			get { return _pulsateRatio; }
			set { _pulsateRatio = value; }
		}
		public string MenuSoundMove {
			get { return _menuMoveSoundName; }
		}
		public string MenuSoundCancel {
			get { return _menuCancelSoundName; }
		}
		public string MenuSoundSelect {
			get { return _menuSelectSoundName; }
		}
		public string MenuSoundSetting {
			get { return _menuSettingSoundName; }
		}
		public GameScreen CurrentScreen {
			// Throws ArgumentOutOfRangeException when the stack is empty, because the index
			// becomes -1.
			get { return _screens[_screens.Count - 1]; }
		}
		/// <summary>
		/// Returns null when fewer than two screens are on the stack.
		/// </summary>
		public GameScreen PreviousScreen {
			get {
				if (_screens.Count > 1) {
					return _screens[_screens.Count - 2];
				} else {
					return null;
				}
			}
		}
        public void updateColors(Vector3 normalColor, Vector3 selectedColor1, Vector3 selectedColor2, Vector3 disabledColor) {
            _normalColor = normalColor;
            _selectedColor1 = selectedColor1;
            _selectedColor2 = selectedColor2;
            _disabledColor = disabledColor;
        }
		/// <summary>
		/// Defaults are white for normal entries, a flash between yellow and red for selected ones,
		/// gray for disabled ones, a 600 ms flash period and no pulsation.
		/// </summary>
		public ScreenManager(Game game, InputProcessor input) : base(game) {
			_input = input;
			_normalColor = Color.White.ToVector3();
			_selectedColor1 = Color.Yellow.ToVector3();
            _selectedColor2 = Color.Red.ToVector3();
			_disabledColor = Color.Gray.ToVector3();
			_flashInterval= 600L;
			_pulsateRatio = 0f;
            _game = game;
		}
        /// <summary>
        /// Scale 0.9 and text offset 7 are fixed here; the font may still be null if this runs
        /// before LoadContent.
        /// </summary>
        private void initButtonOverlay() {
            _buttonOverlay = new ButtonOverlay(_game, _font);
            _buttonOverlay.Initialize();
            _buttonOverlay.Scale = 0.9f;
            _buttonOverlay.TextYOffset = 7;
            _buttonOverlay.Font = _font;
            setDefaultButtonText();
        }
		/// <summary>
		/// base.Initialize of a DrawableGameComponent calls LoadContent, so _font is already loaded
		/// when the overlay is built on the next line, and screens added earlier get their content
		/// loaded there.
		/// </summary>
		public override void Initialize() {
			base.Initialize();
            initButtonOverlay();
            _popupMessageManager = new PopupMessage.PopupMessageManager(_game.GraphicsDevice.Viewport);
			_isInitialized = true;
		}
		/// <summary>
		/// Only the main, small and title fonts and the blank texture are loaded here; the tiny
		/// fonts stay null until assigned through their properties.
		/// </summary>
		protected override void LoadContent() {
			ContentManager content = Game.Content;
			_spriteBatch = new SpriteBatch(GraphicsDevice);
			content.RootDirectory = "Content";
			_font = content.Load<SpriteFont>("menufont");
			_smallFont = content.Load<SpriteFont>("menufontSmall");
			_titleFont = content.Load<SpriteFont>("menufontTitle");
			_blankTexture = content.Load<Texture2D>("blank");
			for (int i = 0; i < _screens.Count; i++) {
				GameScreen screen = _screens[i];
				if (screen != null) {
					screen.LoadContent();
				}
			}
        }
        public void setDefaultButtonText()
        {
            _buttonOverlay.StrButtonA = "Select";
            _buttonOverlay.StrButtonB = "Back";
            _buttonOverlay.StrButtonX = "";
            _buttonOverlay.StrButtonY = "";
        }
		protected override void UnloadContent() {
			for (int i = 0; i < _screens.Count; i++) {
				GameScreen screen = _screens[i];
				screen.UnloadContent();
			}
		}
		/// <summary>
		/// Example: a stack of background, menu and popup, all active, with the window focused. The
		/// popup updates first, takes input and sets focus to true, but does not cover anything.
		/// The menu then updates with focus taken and, not being a popup, sets covered. The
		/// background updates with both flags true.
		/// </summary>
		public override void Update(GameTime gameTime) {
			_screensToUpdate.Clear();
			for (int i = 0; i < _screens.Count; i++) {
				GameScreen screen = _screens[i];
				if (screen != null) {
					_screensToUpdate.Add(screen);
				}
			}
			// An inactive window counts as focus being elsewhere, so no screen gets input.
			bool otherScreenHasFocus = !Game.IsActive;
			bool coveredByOtherScreen = false;
			while (_screensToUpdate.Count > 0) {
				GameScreen screen = _screensToUpdate[_screensToUpdate.Count - 1];
				// Popping from the end of the copy makes the walk run from top to bottom.
				_screensToUpdate.RemoveAt(_screensToUpdate.Count - 1);
				screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
				// Screens that are transitioning off or hidden neither take input nor cover the
				// screens below them.
				if (screen.ScreenState == ScreenState.TransitionOn ||
				    screen.ScreenState == ScreenState.Active) {
					if (!otherScreenHasFocus) {
						screen.HandleInput(_input);
						otherScreenHasFocus = true;
					}
					if (!screen.IsPopup) {
						coveredByOtherScreen = true;
					}
				}
			}
            if (_traceEnabled)
            {
                TraceScreens();
            }
		}
		/// <summary>
		/// Has no effect until the overlay exists.
		/// </summary>
		public void setOverlayFont(SpriteFont font, int offset) {
			if (_buttonOverlay != null) {
				_buttonOverlay.Font = font;
				_buttonOverlay.TextYOffset = offset;
			}
		}
		void TraceScreens() {
			List<string> screenNames = new List<string>();
			for (int i = 0; i < _screens.Count; i++) {
				GameScreen screen = _screens[i];
				if (screen != null) {
					screenNames.Add(screen.GetType().Name);
				}
			}
		}
		/// <summary>
		/// Screens are drawn in stack order, so the topmost ends up in front; the overlay must
		/// exist by now, which Initialize ensures.
		/// </summary>
		public override void Draw(GameTime gameTime) {
			if (_backgroundTexture != null) {
				_spriteBatch.Begin();
				_spriteBatch.Draw(_backgroundTexture, Vector2.Zero, Color.White);
				_spriteBatch.End();
			}
			for (int i = 0; i < _screens.Count; i++) {
				GameScreen screen = _screens[i];
				if (screen == null) {
					continue;
				}
				if (screen.ScreenState == ScreenState.Hidden) {
					continue;
				}
				screen.Draw(gameTime);
			}
			_buttonOverlay.Draw(gameTime);
		}
		/// <summary>
		/// The manager is assigned before LoadContent so the screen can use it while loading; menu
		/// screens get their default entry settings after being pushed.
		/// </summary>
		public void AddScreen(GameScreen screen) {
			screen.ScreenManager = this;
			screen.IsExiting = false;
			if (_isInitialized) {
				screen.LoadContent();
			}
			_screens.Add(screen);
			if (screen is MenuScreen) {
				((MenuScreen)(screen)).setDefaultMenuEntrySettings();
			}
		}
		/// <summary>
		/// Content is unloaded only after Initialize, matching AddScreen.
		/// </summary>
		public void RemoveScreen(GameScreen screen) {
			if (_isInitialized) {
				screen.UnloadContent();
			}
			_screens.Remove(screen);
            _screensToUpdate.Remove(screen);
            // The screen below becomes current and is refreshed. When no screen is left, nothing
            // is refreshed.
            if (_screens.Count > 0) {
                CurrentScreen.refreshScreen();
            }
		}
		public GameScreen[] GetScreens() {
			return _screens.ToArray();
		}
		/// <summary>
		/// Alpha is meant to be 0 to 255; it draws a black rectangle of that alpha over the whole
		/// viewport, using the blank texture from LoadContent.
		/// </summary>
		public void FadeBackBufferToBlack(int alpha) {
			Viewport viewPort = GraphicsDevice.Viewport;
			_spriteBatch.Begin();
			_spriteBatch.Draw(_blankTexture,
			                  new Rectangle(0, 0, viewPort.Width, viewPort.Height),
			                  new Color(0, 0, 0, alpha));
			_spriteBatch.End();
		}
		/// <summary>
		/// Parameter order is move, select, cancel, setting, which differs from the field order.
		/// </summary>
		public void setSoundNames(string moveSound, string selectSound, string cancelSound, string settingSound) {
			_menuMoveSoundName = moveSound;
			_menuSelectSoundName = selectSound;
			_menuCancelSoundName = cancelSound;
			_menuSettingSoundName = settingSound;
		}
		public void playAmbientSound(string soundName) {
			playAmbientSound(soundName, 1f);
		}
		/// <summary>
		/// Example: volume 1 with a VolumeSetting of 0.8 sets the cue's Volume variable to 0.8;
		/// with no setting it is 0.5. Nothing plays when no sound bank is assigned.
		/// </summary>
		void playAmbientSound(string soundName, float volume) {
			if (_soundBank != null) {
				Cue cue = _soundBank.GetCue(soundName);
				float effectVolume = (_volumeSetting != null) ? _volumeSetting.getFloatValue() : DEFAULT_VOLUME;
				cue.SetVariable("Volume", volume * effectVolume);
				cue.Play();
			}
		}
		/// <summary>
		/// Blanks all six labels, including Back and Start, which setDefaultButtonText does not
		/// restore.
		/// </summary>
		public void clearOverlayMessagesTemp() {
			_buttonOverlay.StrButtonA = String.Empty;
			_buttonOverlay.StrButtonB = String.Empty;
			_buttonOverlay.StrButtonX = String.Empty;
			_buttonOverlay.StrButtonY = String.Empty;
			_buttonOverlay.StrButtonBack = String.Empty;
			_buttonOverlay.StrButtonStart = String.Empty;
		}
	}
}
