/*
 * Runs the whole game application: it owns the window, audio, fonts, settings and physics, and
 * moves between three states, splash, menus and a match. The constructor sizes the back buffer and
 * creates input and the menu screen manager; Initialize then sets up lighting, audio banks and
 * settings, and its base call loads fonts, sprites, the league and the splash screen. Update and
 * Draw send each frame to the splash screen, the menus or the running GameInstance by state.
 * launchGame builds a fresh physics Space and GameInstance and removes the menus; quitGame undoes
 * this. Settings are loaded and saved through doStorageOperation, which either runs at once or
 * waits for the asynchronous storage selector.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using KiloWatt.Base.Graphics;

using BEPUphysics;
using BEPUphysics.Entities;
using BEPUphysics.SimulationSettings;


using Quickball.CameraObjects;
using Quickball.GameObjects;

using Quickball.LeagueObjects;

using Quickball.Menus;

using PlatformUtil;
using PlatformUtil.Menu.Screens;
using PlatformUtil.Menu.Manager;
using PlatformUtil.Settings;

namespace Quickball
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class QuickballGame : Game
    {       
        //Constants ------------------------------------------------------
        public static readonly Vector2 DEFAULT_SCREEN_SIZE = new Vector2(1920f, 1080f);
        /// <summary>
        /// Margins kept clear of the screen edges, in the 1920x1080 design space that every GUI
        /// position below uses.
        /// </summary>
        public static readonly Vector2 TV_SCREEN_BUFFER = new Vector2(100, 86);
        public static readonly Vector2 TEXT_SHADOW_OFFSET = new Vector2(2, 2);
        public static readonly Vector2 DEFAULT_MENU_TITLE_POS = new Vector2(150, 160);
        /// <summary>
        /// Static initializers run in the order they are written, so constants built from
        /// DEFAULT_SCREEN_SIZE and TV_SCREEN_BUFFER must stay below them. Here Y = 1080 - 86 - 160
        /// = 834.
        /// </summary>
        public static readonly Vector2 DEFAULT_MENU_COMMENT_POS = new Vector2(150, 
            QuickballGame.DEFAULT_SCREEN_SIZE.Y - TV_SCREEN_BUFFER.Y - 160);
        public static readonly Vector2 TITLE_POSITION = new Vector2(660, 80);
        /// <summary>
        /// 1080 - 86 - 220 = 774 in design coordinates.
        /// </summary>
        public static readonly int MESSAGE_Y_COORD1 = 
            (int)DEFAULT_SCREEN_SIZE.Y - (int)TV_SCREEN_BUFFER.Y - 220;
        /// <summary>
        /// 1080 - 86 - 130 = 864, one line below MESSAGE_Y_COORD1.
        /// </summary>
        public static readonly int MESSAGE_Y_COORD2 =
            (int)DEFAULT_SCREEN_SIZE.Y - (int)TV_SCREEN_BUFFER.Y - 130;
        /// <summary>
        /// 1920 - 100 - 150 = 1670.
        /// </summary>
        public static readonly int MESSAGE_RIGHT_X_COORD = 
            (int)DEFAULT_SCREEN_SIZE.X - (int)TV_SCREEN_BUFFER.X - 150;
        //  
        const int NUM_DEBUG_STRINGS = 10;
        /// <summary>
        /// Delay between startMusic and the start of the background loop, in the units of
        /// TimeHelper.getElapsedSystemMillis; Draw checks it.
        /// </summary>
        const long MUSIC_DELAY_TIME = 4000;
        /// <summary>
        /// Default settings values; createGameSettings limits all three volumes to 0..1.
        /// </summary>
        const float DEFAULT_SOUND_EFFECTS_VOLUME = 0.6f;
        const float DEFAULT_CROWD_VOLUME = 0.3f;
        const float DEFAULT_MUSIC_VOLUME = 0.5f;

        /// <summary>
        /// Fixed teams that startTutorial passes to launchGame.
        /// </summary>
        public const TeamNames TUTORIAL_VISITING_TEAM = TeamNames.SAN_FRANCISCO;
        public const TeamNames TUTORIAL_HOME_TEAM = TeamNames.NEW_YORK;

        /// <summary>
        /// Used for the red, green and blue of the diffuse light, and also assigned as the input
        /// deadzone in the constructor.
        /// </summary>
        public const float PLAYER_DIFFUSE_LIGHT_LEVEL = 0.7f;
        public const float PLAYER_AMBIENT_LIGHT_LEVEL = 0.5f;

        /// <summary>
        /// Becomes the physics TimeScale in launchGame, so simulated time runs three times as fast
        /// as game time.
        /// </summary>
        public const float PHYSICS_SPEED_FACTOR = 3f;
        public const float PHYSICS_FRAMES_PER_TIME = 10f;

        //Delegates ---------------------------------------------------------
        public delegate void StorageDeviceOperation(StorageDevice device);
        /// <summary>
        /// Set by the constructor and returned by getInstance, so it holds the last QuickballGame
        /// built.
        /// </summary>
        private static QuickballGame _instance = null;

        //Members -------------------------------------------------------
           
        Matrix _projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), 1.3333333f, 10, 10000);
        Matrix _view = Matrix.CreateLookAt(new Vector3(0, 150, 300), Vector3.Zero, Vector3.Up);

        /// <summary>
        /// Replaced in Initialize once the graphics device exists; this initializer only keeps the
        /// field non-null before that.
        /// </summary>
        DrawDetails _drawDetails = new DrawDetails();
        /// <summary>
        /// Polled once at the start of each Update, before the splash screen or any game code reads
        /// it.
        /// </summary>
        PlatformUtil.InputProcessor _inputProcessor = null;
        SettingsLibrary _settingsLibrary = null;
        
        GraphicsDeviceManager _graphics = null;
        ContentManager _content = null;

        /// <summary>
        /// Null until the storage selector returns a device. Once it is non-null,
        /// doStorageOperation never opens the selector again.
        /// </summary>
        StorageDevice _storageDevice = null;

        Effect _shaderEffect = null;
        SamplerState _samplerState = null;
        Random _random = new Random();
        /// <summary>
        /// Keeps the disconnected-device dialog to one showing per run.
        /// </summary>
        bool _bSDErrorShown;

        /// <summary>
        /// Always 1920x1080, the design size, whatever the back buffer size is.
        /// </summary>
        RenderTarget2D _screenCaptureTarget;
        /// <summary>
        /// SPLASH until the splash screen finishes, then MENUS; launchGame sets GAME and quitGame
        /// sets MENUS again.
        /// </summary>
        AppState _state = AppState.SPLASH;

        GameInstance _gameInstance = null;

        /// <summary>
        /// Null until the first launchGame, then replaced by a new Space for each match.
        /// </summary>
        Space _space = null;

        //scaling factor from GUI sprite vector to screen coordinates
        float _scale = 0;
        
        //Audio        
        AudioEngine _audioEngine = null;
        SoundBank _soundBank = null;
        WaveBank _waveBank = null;
        
        /// <summary>
        /// Created in LoadContent, after fonts and sprites are loaded.
        /// </summary>
        League _league = null;
        
        SpriteFont _fontArial;
        SpriteFont _fontScoreboard;
        SpriteFont _fontHuge;
        SpriteFont _fontMenus;
        SpriteFont _fontMenusSmall;
        SpriteFont _fontMenusTiny;
        SpriteFont _fontMenusSuperTiny;

        SpriteBatch _spriteBatch = null;
        /// <summary>
        /// Uniform scale from design coordinates to the back buffer, built from _scale in
        /// LoadContent and applied by beginSpriteBatch.
        /// </summary>
        Matrix _spriteScale;
        string _helpText = null;
        AppSprites _appSprites = null;
        MenuSprites _menuSprites = null;

        /// <summary>
        /// Added as a component in LoadContent and removed in Update once it reports finished.
        /// </summary>
        PlatformUtil.Menu.Screens.SplashScreen _splashScreen1 = null;

        /// <summary>
        /// NUM_DEBUG_STRINGS slots; drawDebugStrings draws only the ones that are not null or
        /// empty.
        /// </summary>
        string[] _debugStrings = null;

        ScreenManager _screenManager = null;

        /// <summary>
        /// Null until Draw first starts the music loop; a later start replaces it with a new cue.
        /// </summary>
        Cue _bgMusicCue = null;

        /// <summary>
        /// -1 means no music start is pending; startMusic records the current time and Draw resets
        /// it to -1 after the delay.
        /// </summary>
        long _musicStartTime = -1;

        /// <summary>
        /// False means the next Update must push the settings out through updateGameSettings. It
        /// starts true, and initGameSettings clears it.
        /// </summary>
        bool _settingsUpdated = false;

        public static GamerServicesComponent GamerServices { get; private set; }

        public QuickballGame() : base()
        {
            // Makes this object reachable through getInstance from any code that has no reference
            // to it.
            _instance = this;
            // Nothing needs pushing before settings are loaded; initGameSettings clears this flag
            // to request a push.
            this._settingsUpdated = true;

            this._debugStrings = new string[NUM_DEBUG_STRINGS];

            _graphics = new GraphicsDeviceManager(this);
            this._content = new ContentManager(base.Services);
            this._content.RootDirectory = "Content";
            this._graphics.SynchronizeWithVerticalRetrace = true;
            // Wrap addressing on both axes; RestoreRenderState puts this sampler back into slot 0
            // each frame.
            this._samplerState = new SamplerState();
            this._samplerState.AddressU = TextureAddressMode.Wrap;
            this._samplerState.AddressV = TextureAddressMode.Wrap;
            _bSDErrorShown = false;
            
            this._musicStartTime = -1;

            //Sets up gui coordinates
            if (GraphicsAdapter.Adapters[0].CurrentDisplayMode.Width > 1300)
            {
                // A primary display wider than 1300 pixels gets its full desktop resolution, for
                // example 1920x1080 giving a _scale of 1.0. Otherwise the back buffer is 1280x720,
                // giving 1280 / 1920 = 0.667.
                this._graphics.PreferredBackBufferWidth = GraphicsAdapter.Adapters[0].CurrentDisplayMode.Width;
                this._graphics.PreferredBackBufferHeight = GraphicsAdapter.Adapters[0].CurrentDisplayMode.Height;
            }
            else
            {
                this._graphics.PreferredBackBufferWidth = 1280;
                this._graphics.PreferredBackBufferHeight = 720;
            }

            this.IsFixedTimeStep = true;
            this._inputProcessor = new InputProcessor();

            // The deadzone takes the diffuse light constant, 0.7.
            this._inputProcessor.Deadzone = PLAYER_DIFFUSE_LIGHT_LEVEL;
            this._inputProcessor.setDefaultKeymap(PlayerIndex.One);

            _state = AppState.SPLASH;

            // The screen manager reads the same InputProcessor that Update refreshes each frame.
            _screenManager = new ScreenManager(this, this._inputProcessor);
            _screenManager.updateColors(Color.White.ToVector3(), TeamSelectScreen.EXH_SELECT_CURSOR_COLOR[1].ToVector3(),
                TeamSelectScreen.EXH_SELECT_CURSOR_COLOR[0].ToVector3(), new Vector3(0.4f, 0.4f, 0.4f));
            this.Components.Add(this._screenManager);
            // Kept hidden while the splash screen runs; addFirstMenu makes it visible.
            _screenManager.Visible = false;

            // Add an additional MessageDisplayComponent.
            Components.Add(new MessageDisplayComponent(this));                                                       
            // Added here, so the background and title are already present when addFirstMenu pushes
            // the main menu and start screen.
            _screenManager.AddScreen(new QuickballBackgroundScreen("sprites/menu/background_1c", "sprites/menu/quickball_title",
                TITLE_POSITION));
        }

        /// <summary>
        /// Allow Drawable game components to initialize.
        /// </summary>
        protected override void Initialize()
        {            
            // Rebuilt here because the graphics device only exists after the constructor.
            this._drawDetails = new DrawDetails();
            this._drawDetails.dev = this._graphics.GraphicsDevice;
            this._drawDetails.fogColor = new Vector4(0.5f, 0.5f, 0.5f, 1);
            this._drawDetails.fogDistance = 20000f;
            this._drawDetails.lightAmbient = new Vector4(0.5f, 0.5f, 0.5f, 1);
            this._drawDetails.lightDiffuse = new Vector4(PLAYER_DIFFUSE_LIGHT_LEVEL, PLAYER_DIFFUSE_LIGHT_LEVEL, PLAYER_DIFFUSE_LIGHT_LEVEL, 0);
            // (-1, 3, 2) has length sqrt(14), about 3.742, so the light direction is about
            // (-0.267, 0.802, 0.535).
            _drawDetails.lightDir = Vector3.Normalize(new Vector3(-1, 3, 2));

            // The engine must exist before the sound and wave banks that are built on it. These
            // files are opened by path, not through the content manager.
            _audioEngine = new AudioEngine("Content/audio/QuickballAudio.xgs");
            _soundBank = new SoundBank(_audioEngine, "Content/audio/Sound Bank.xsb");
            _waveBank = new WaveBank(_audioEngine, "Content/audio/Wave Bank.xwb");

            // Must come before the next lines, which read _settingsLibrary; it is only created in
            // createGameSettings.
            createGameSettings();
            this._screenManager.SoundBank = this._soundBank;
            this._screenManager.setSoundNames("LOW_BEEP_3", "TWO_TONES_6", "TWO_TONES_5", "LOW_BEEP_2");
            _screenManager.VolumeSetting = _settingsLibrary.getSetting(GameResources.GS_SoundEffectsVolume);

            // In XNA, base.Initialize initializes the components added so far and then calls
            // LoadContent, so fonts, sprites and the splash screen are loaded during this call.
            base.Initialize();

            GamerServices = new GamerServicesComponent(this);
            this.Components.Add(GamerServices);
            // This component is added after base.Initialize has already initialized components, so
            // its Initialize is called directly.
            GamerServices.Initialize();

            this._screenCaptureTarget = new RenderTarget2D(
                _graphics.GraphicsDevice,
                (int)DEFAULT_SCREEN_SIZE.X,
                (int)DEFAULT_SCREEN_SIZE.Y,
                false, SurfaceFormat.Color, DepthFormat.Depth24);

            // A default BasicEffect built on the current graphics device.
            this._shaderEffect = new BasicEffect(GraphicsDevice);
        }

        /// <summary>
        /// Load all graphic content.
        /// </summary>
        protected override void LoadContent()
        {
            _fontArial = this._content.Load<SpriteFont>("Font");            // Load fonts
            _fontScoreboard = this._content.Load<SpriteFont>("Scoreboard");
            
            this._spriteBatch = new SpriteBatch(_graphics.GraphicsDevice);  // Create scenegraph sprite batch
            // The factor comes from width alone and is used for both axes. For example, a 1280
            // wide viewport gives 1280 / 1920 = 0.667.
            this._scale = this._graphics.GraphicsDevice.Viewport.Width / QuickballGame.DEFAULT_SCREEN_SIZE.X;
            this._spriteScale = Matrix.CreateScale(this._scale);

            this._fontMenus = this._content.Load<SpriteFont>("Zyphyte");    // Load fonts
            this._fontMenusSmall = this._content.Load<SpriteFont>("ZyphyteSmall");
            this._fontMenusTiny = this._content.Load<SpriteFont>("ZyphyteTiny");
            this._fontMenusSuperTiny = this._content.Load<SpriteFont>("ZyphyteSuperTiny");
            this._fontHuge = this._content.Load<SpriteFont>("Huge");
            // The menu screens draw with the fonts handed to the screen manager here.
            _screenManager.Font = this._fontMenus;
            _screenManager.FontSmall = this._fontMenusSmall;
            _screenManager.FontTiny = this._fontMenusTiny;
            _screenManager.FontSuperTiny = this._fontMenusSuperTiny;
            _screenManager.setOverlayFont(this._fontMenusSmall,0);
            
            this._appSprites = new AppSprites(this._content);
            _menuSprites = new MenuSprites(this._content);

            this._league = new League(this);
            // Read once at startup and kept as a string for the HelpText property.
            this._helpText = this.loadHelpText();
            // Built with the shared sprite batch and _scale, so it is drawn at the same scale as
            // the rest of the GUI.
            this._splashScreen1 = new SplashScreen(this._content.Load<Texture2D>("sprites/menu/wraithlogo_720"),
                this._content.Load<Texture2D>("sprites/square"), new Color(12, 0, 32), this, _spriteBatch, this._scale);
            
            this.Components.Add(this._splashScreen1);
        }

        /// <summary>
        /// Reads the whole instructions file from the title's read-only content with TitleContainer
        /// and returns it as one string.
        /// </summary>
        protected string loadHelpText()
        {
            string fileName = "Data/instructions.txt";

            Stream s = TitleContainer.OpenStream(fileName);
            StreamReader sr = new StreamReader(s);

            string retVal = sr.ReadToEnd();
            sr.Close();

            return retVal;
        }
        /// <summary>
        /// Releases only what was loaded through _content; assets loaded through the Game's own
        /// Content property are not included.
        /// </summary>
        protected override void UnloadContent()
        {
            _content.Unload();
        }

        /// <summary>
        /// Sprites drawn between this call and endSpriteBatch use 1920x1080 design coordinates,
        /// scaled by _spriteScale. At 0.667, design point (1920, 1080) lands on (1280, 720). Calls
        /// must pair with endSpriteBatch, because SpriteBatch rejects a second Begin before End.
        /// </summary>
        public void beginSpriteBatch()
        {
            this._spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, this._spriteScale);
        }

        public void endSpriteBatch()
        {
            this._spriteBatch.End();
        }
        
        /// <summary>
        /// Runs once, in the frame the splash screen finishes.
        /// </summary>
        void addFirstMenu()
        {
            this._screenManager.Visible = true;
            MainMenu menu = new MainMenu();
            // In trial mode the comment text sits further down, at (150, 834 + 105) = (150, 939),
            // instead of (150, 884).
            int titleOffset = Guide.IsTrialMode ? 105 : 50;
            menu.CommentPosition = 
                DEFAULT_MENU_COMMENT_POS + new Vector2(0, titleOffset);
            this._screenManager.AddScreen(menu);

            // Loaded through the Game's Content property rather than _content.
            Texture2D texture = this.Content.Load<Texture2D>("sprites/menu/background_1c");
            // Starts the start screen at an x left of the screen by the texture width plus 650, at
            // the title's height, with TITLE_POSITION as its second position.
            QuickballStartScreen startScreen = new QuickballStartScreen(texture, _fontMenus, 800,
                new Vector2((-texture.Width - 650),
                    TITLE_POSITION.Y), TITLE_POSITION);
            _screenManager.AddScreen(startScreen);
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            KeyboardState keyState = Keyboard.GetState();

            // Input is sampled once per frame, before anything reads it.
            this._inputProcessor.updateState();
            // In the frame the splash screen finishes, the state becomes MENUS, so the GAME branch
            // below is skipped that frame.
            if (_state == AppState.SPLASH)
            {
                this._splashScreen1.HandleInput(this._inputProcessor);
                if (this._splashScreen1.isFinished())
                {
                    this._state = AppState.MENUS;
                    this.Components.Remove(this._splashScreen1);
                    this.addFirstMenu();
                }
            }
            if (this._state == AppState.GAME)
            {
                if (_gameInstance != null)
                {
                    this._gameInstance.Update(gameTime);
                }
            }
            // Runs once after initGameSettings clears the flag, because updateGameSettings sets it
            // back to true.
            if (!this._settingsUpdated && (this._settingsLibrary != null))
            {
                this.updateGameSettings();
            }
            // Updates the components, including the screen manager while it is in Components. It
            // is absent during a match.
            base.Update(gameTime);
        }

        /// <summary>
        /// Saves settings only if a connected device was already chosen; false keeps the selector
        /// from opening during exit.
        /// </summary>
        public void exitGame()
        {
            this.doStorageOperation(this._settingsLibrary.persistSettings, false);
            this.Exit();
        }

        /// <summary>
        /// Puts back the blend, depth, sampler and rasterizer states before 3D drawing, with the
        /// wrap sampler in slot 0.
        /// </summary>
        public void RestoreRenderState()
        {
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.SamplerStates[0] = this._samplerState;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            this.beginSpriteBatch();
            this.endSpriteBatch();
            // Runs every frame that a GameInstance exists, before the 3D scene is drawn.
            if (this._gameInstance != null)
            {
                this._gameInstance.generateScoreboardTexture();
            }
            // Render states are reset here, after the scoreboard pass and before the scene is
            // drawn.
            this.RestoreRenderState();
            
            if (this._state == AppState.GAME)
            {
                if (_gameInstance != null)
                {
                    this._gameInstance.Draw(gameTime);
                }
            }
            else if (_state == AppState.SPLASH)
            {
                _splashScreen1.Draw(gameTime);
            }
            
            // Do the various draw components
            base.Draw(gameTime);

            // And everything else.
            if (this._gameInstance != null)
            {
                // These overlays are drawn after base.Draw, so they appear over the components.
                // Player info and the scoreboard are skipped during INTRO.
                if (this._gameInstance.State != GameState.INTRO)
                {
                    this._gameInstance.drawPlayerInfo();
                    this._gameInstance.drawScoreboard();
                }
                this._gameInstance.drawOtherGraphics();
                this._gameInstance.PopupManager.drawMessages();
            }
            else
            {
                // With no match, popups come from the screen manager's own popup manager.
                ScreenManager.PopupMessageManager.drawMessages();
            }

            // For example, startMusic at 10000 lets the loop start on the first Draw after 14000.
            // The pending start is cleared either way, so leaving MENUS before the delay ends
            // drops the music for that start.
            if ((this._musicStartTime > -1) && ((TimeHelper.getElapsedSystemMillis() - this._musicStartTime) > MUSIC_DELAY_TIME))
            {
                if(this._state == AppState.MENUS)
                {
                    // A new cue is taken on each start and given the current music volume setting.
                    this._bgMusicCue = this._soundBank.GetCue("bg_music");
                    
                    float volume = this._settingsLibrary.getFloatSetting(GameResources.GS_MusicVolume);
                    this._bgMusicCue.SetVariable("Volume", volume);
                    this._bgMusicCue.Play();
                }
                this._musicStartTime = -1;
            }
        }

        /// <summary>
        /// Needs a Space, so it can only be called after launchGame.
        /// </summary>
        public void addPhysicsObject(Entity e)
        {
            this._space.Add(e);
        }

        #region Settings

        /// <summary>
        /// Marks settings as applied. Music volume is the only value re-applied here; other
        /// settings are read where they are used.
        /// </summary>
        public void updateGameSettings()
        {
            this._settingsUpdated = true;
            updateMusicVolume();
        }

        /// <summary>
        /// Passes true, so the selector may open; loading then finishes later in getDevice instead
        /// of during this call.
        /// </summary>
        public void initGameSettings()
        {
            this.doStorageOperation(this._settingsLibrary.loadSettings, true);
            // The music may already be playing at the default volume: Update pushes the loaded one.
            this._settingsUpdated = false;
        }
        /// <summary>
        /// With a connected device, the operation runs at once. With none chosen and bTrySelect
        /// true, the selector opens and getDevice runs the operation later. A chosen but
        /// disconnected device shows the one-time error. With bTrySelect false and no usable
        /// device, nothing happens. Any exception shows a dialog saying data will not be loaded or
        /// saved.
        /// </summary>
        public void doStorageOperation(StorageDeviceOperation operation, bool bTrySelect)
        {
            try
            {

                if ((this._storageDevice != null) && this._storageDevice.IsConnected)
                {
                    operation(this._storageDevice);
                }
                else if (bTrySelect)
                {
                    if (this._storageDevice == null)
                    {
                        // The operation is passed as the async state, and getDevice takes it back
                        // from result.AsyncState.
                        StorageDevice.BeginShowSelector(getDevice, operation);
                    }
                    else
                    {
                        this.showStorageDeviceError();
                    }
                }
            }
            catch (Exception)
            {
                this._screenManager.AddScreen(new MessageDialog("An error was encountered while reading" +
                    " from the Storage Device.  Your data will not be loaded or saved."));
            }
        }

        /// <summary>
        /// Shows its dialog only the first time it is called.
        /// </summary>
        private void showStorageDeviceError()
        {
            if (!this._bSDErrorShown)
            {
                this._screenManager.AddScreen(new MessageDialog("Storage Device not selected or has become disconnected." +
                    "  Your data will not be loaded or saved."));
                this._bSDErrorShown = true;
            }
        }

        /// <summary>
        /// Callback of the storage selector. The returned device is stored even when null, so a
        /// later doStorageOperation with selection allowed opens the selector again. A non-null but
        /// disconnected device makes later calls show the error instead.
        /// </summary>
        private void getDevice(IAsyncResult result)
        {
            try
            {
                this._storageDevice = StorageDevice.EndShowSelector(result);
                if ((this._storageDevice != null) && this._storageDevice.IsConnected)
                {
                    StorageDeviceOperation operation = (StorageDeviceOperation)result.AsyncState;
                    operation(this._storageDevice);
                }
                else if (this._state == AppState.MENUS)
                {
                    this.showStorageDeviceError();
                }
            }
            catch (Exception)
            {
                this._screenManager.AddScreen(new MessageDialog("An error was encountered while reading" +
                    " from the Storage Device.  Your data will not be loaded or saved."));
            }
        }

        /// <summary>
        /// Registers every setting with its default value. Setting names are identifiers in
        /// GameResources, and several integer settings take an index into their names array.
        /// </summary>
        private void createGameSettings()
        {
            GameSetting _gameSetting;
            string[] gSLengthNames = { "3", "5", "10" };
            string[] gSCPUNames = { "Poor", "Average", "Good", "Superstar" };
            string[] gSStatNames = { "Low", "Perspective", "Overhead" };
            string[] gSStatTypeNames = { "Points", "Goals", "Assists", "TDs", "TD Passes", "Threes", "Hits", "Shots" };

            this._settingsLibrary = new SettingsLibrary();
            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_AISkill, SettingType.GAME);
            _gameSetting.IntValueNames = gSCPUNames;
            // Index 1 of gSCPUNames, "Average"; launchGame casts this index straight to
            // AgentSkill.
            _gameSetting.setIntValue(1);

            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_LeagueAISkill, SettingType.GAME);
            _gameSetting.IntValueNames = gSCPUNames;
            _gameSetting.setIntValue(1);

            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_LeaguePlayers, SettingType.GAME);
            // Range 1 to 24, with no default value set here.
            _gameSetting.setIntMin(1);
            _gameSetting.setIntMax(24);

            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_PeriodLength, SettingType.GAME);
            _gameSetting.IntValueNames = gSLengthNames;
            // Index 1 of gSLengthNames, "5", which launchGame turns into the period length through
            // setPeriodLengthFromSetting.
            _gameSetting.setIntValue(1);

            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_StatType, SettingType.GAME);
            _gameSetting.IntValueNames = gSStatTypeNames;
            _gameSetting.setIntValue(0);

            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_CameraStyle, SettingType.GAME);
            _gameSetting.IntValueNames = gSStatNames;
            // Index 1 of gSStatNames, "Perspective".
            _gameSetting.setIntValue(1);

            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_InGameStats, SettingType.GAME);
            _gameSetting.setBoolValue(false);

            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_Subs, SettingType.GAME);
            _gameSetting.setBoolValue(false);

            // The unlock flags start false; checkUnlocks sets the AAS and BAS ones.
            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_UnlockAAS, SettingType.GAME);
            _gameSetting.setBoolValue(false);

            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_UnlockBAS, SettingType.GAME);
            _gameSetting.setBoolValue(false);

            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_UnlockElite, SettingType.GAME);
            _gameSetting.setBoolValue(false);

            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_UnlockPirate, SettingType.GAME);
            _gameSetting.setBoolValue(false);

            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_UnlockMWF, SettingType.GAME);
            _gameSetting.setBoolValue(false);

            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_UnlockLegends, SettingType.GAME);
            _gameSetting.setBoolValue(false);

            // Sound-effects volume is also given to the screen manager in Initialize and scales
            // every playAmbientSound call.
            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_SoundEffectsVolume, SettingType.GAME);
            _gameSetting.setFloatMin(0);
            _gameSetting.setFloatMax(1);
            _gameSetting.setFloatValue(QuickballGame.DEFAULT_SOUND_EFFECTS_VOLUME);

            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_CrowdVolume, SettingType.GAME);
            _gameSetting.setFloatMin(0);
            _gameSetting.setFloatMax(1);
            _gameSetting.setFloatValue(QuickballGame.DEFAULT_CROWD_VOLUME);

            _gameSetting = this._settingsLibrary.addSetting(GameResources.GS_MusicVolume, SettingType.GAME);
            _gameSetting.setFloatMin(0);
            _gameSetting.setFloatMax(1);
            _gameSetting.setFloatValue(QuickballGame.DEFAULT_MUSIC_VOLUME);

        }

        #endregion
        /// <summary>
        /// Plays at full volume before the sound-effects setting is applied.
        /// </summary>
        public void playAmbientSound(string soundName)
        {
            this.playAmbientSound(soundName, 1f);
        }

        /// <summary>
        /// The cue volume is the requested volume times the sound-effects setting, for example 0.8
        /// * 0.6 = 0.48. The music volume is then re-applied.
        /// </summary>
        public void playAmbientSound(string soundName, float volume)
        {
            Cue menuCue = this._soundBank.GetCue(soundName);
            float sfxVol = this._settingsLibrary.getFloatSetting(GameResources.GS_SoundEffectsVolume);
            menuCue.SetVariable("Volume", volume * sfxVol);
            menuCue.Play();
            this.updateMusicVolume();
        }

        /// <summary>
        /// Does nothing until the music cue exists.
        /// </summary>
        public void updateMusicVolume()
        {
            if (this._bgMusicCue != null)
            {
                float volume = this._settingsLibrary.getFloatSetting(GameResources.GS_MusicVolume);
                this._bgMusicCue.SetVariable("Volume", volume);
            }
        }

        /// <summary>
        /// AsAuthored lets the cue end as set in the sound bank rather than cutting it off.
        /// </summary>
        public void stopMusic()
        {
            if (this._bgMusicCue != null)
            {
                this._bgMusicCue.Stop(AudioStopOptions.AsAuthored);
            }
        }

        /// <summary>
        /// Plays a short note now and schedules the background loop; Draw starts the loop once
        /// MUSIC_DELAY_TIME has passed, if still in the menus.
        /// </summary>
        public void startMusic()
        {
            this._musicStartTime = TimeHelper.getElapsedSystemMillis();
            this.playAmbientSound("GUITAR_NOTE_FADE");
        }

        /// <summary>
        /// Slot j is drawn at (1920 - 300, 1080 - (320 - 30j)), so slot 0 is at y 760 and slot 9 at
        /// y 1030.
        /// </summary>
        private void drawDebugStrings()
        {
            this.beginSpriteBatch();
            for (int j = 0; j < NUM_DEBUG_STRINGS; j++)
            {
                if (!string.IsNullOrEmpty(this._debugStrings[j]))
                {
                    this._spriteBatch.DrawString(this._fontArial, this._debugStrings[j],
                        DEFAULT_SCREEN_SIZE - new Vector2(300,
                        320 - j * 30), Color.White);
                }
            }
            this.endSpriteBatch();
        }

        /// <summary>
        /// Returns the instance set by the last constructor call, or null before one has run.
        /// </summary>
        public static QuickballGame getInstance()
        {
            return _instance;
        }

        //Menu options: State, Team (Team 1 or 2), Competitor, League Instance, Stats for this competitor, Logo

        public void startNewGame(TeamNames visitingTeam, TeamNames homeTeam, ControlTeam[] controls, LeagueInstance li)
        {
            // A normal match, with no tutorial state.
            this.launchGame(visitingTeam, homeTeam, controls, li, TutorialState.NONE);
        }
        /// <summary>
        /// Any state other than NONE is a tutorial, which turns substitutions off and fixes the AI
        /// skill at POOR. A new Space is built for each match, and the screen manager leaves
        /// Components so it neither updates nor draws until quitGame adds it back.
        /// </summary>
        public void launchGame(TeamNames visitingTeam, TeamNames homeTeam, ControlTeam[] controls, LeagueInstance li,
            TutorialState state)
        {
            bool tutorial = false;

            if (state != TutorialState.NONE)
            {
                tutorial = true;
            }

            this.stopMusic();

            this._space = new Space();
            // Earth gravity of 9.81 along -Y, which runs three times as fast because of the time
            // scale below.
            this._space.SimulationSettings.MotionUpdate.Gravity = new Vector3(0, -9.81f, 0);
            TimeStepSettings updateSettings = new TimeStepSettings();
            updateSettings.TimeScale = PHYSICS_SPEED_FACTOR;
            CollisionDetectionSettings cDSettings = new CollisionDetectionSettings();
            cDSettings.CollisionDetectionType = CollisionDetectionType.FullyContinuous;
            this._space.SimulationSettings.TimeStep = updateSettings;
            this._space.SimulationSettings.CollisionDetection = cDSettings;

            this._state = AppState.GAME;
            // Menus stop receiving Update and Draw from this point.
            this.Components.Remove(this._screenManager);

            GameOptions options = new GameOptions(controls);

            options.InGameStats = this._settingsLibrary.getBoolSetting(GameResources.GS_InGameStats);
            options.Substitutions = (!tutorial) && this._settingsLibrary.getBoolSetting(GameResources.GS_Subs);
            options.setPeriodLengthFromSetting(this._settingsLibrary.getIntSetting(GameResources.GS_PeriodLength));
            // The stored index maps straight onto AgentSkill, so the names order in
            // createGameSettings must match the enum order.
            options.AISkill = tutorial ? Quickball.AI.AgentSkill.POOR : 
                (Quickball.AI.AgentSkill)this._settingsLibrary.getIntSetting(GameResources.GS_AISkill);

            this._gameInstance = new GameInstance(this, visitingTeam, homeTeam, options, li, state);

            // Match assets are loaded through _content, the same manager UnloadContent releases.
            _gameInstance.LoadContent(this._content);           // Load any gameplay-related content.
        }

        /// <summary>
        /// The controller that last pressed a button plays the home team, with no league instance.
        /// </summary>
        public void startTutorial(TutorialState state)
        {
            this.launchGame(QuickballGame.TUTORIAL_VISITING_TEAM, TUTORIAL_HOME_TEAM,
                this.getDefaultControls(this._inputProcessor.LastButtonPressPlayer), null, state);
        }

        /// <summary>
        /// Returns four slots indexed by controller, all NONE except the given player's, which is
        /// HOME_TEAM. For example, Three gives [NONE, NONE, HOME_TEAM, NONE].
        /// </summary>
        public ControlTeam[] getDefaultControls(PlayerIndex player)
        {
            ControlTeam[] retval = new ControlTeam[4];

            for (int i = 0; i < 4; i++)
            {
                retval[i] = ControlTeam.NONE;
            }
            if (player == PlayerIndex.One)
            {
                retval[0] = ControlTeam.HOME_TEAM;
            }
            if (player == PlayerIndex.Two)
            {
                retval[1] = ControlTeam.HOME_TEAM;
            }
            if (player == PlayerIndex.Three)
            {
                retval[2] = ControlTeam.HOME_TEAM;
            }
            if (player == PlayerIndex.Four)
            {
                retval[3] = ControlTeam.HOME_TEAM;
            }

            return retval;
        }

        ///<returns>A read-only collection of all physics _space objects in _space.</returns>
        public ReadOnlyCollection<Entity> getPhysicsObjects()
        {
            // Null before the first match, since _space is only created in launchGame.
            if (this._space != null)
            {
                return this._space.Entities;
            }
            return null;
        }
        
        ///<summary>Simulates the _space up to the current game time.</summary>
        public void updatePhysics(GameTime gameTime)
        {
            // The important part!
            this._space.Update(gameTime);
        }

       /// <summary>
       /// Unlocks are checked only when exactly one team is human; human is that team's index (0 or
       /// 1) and 1 - human is the opponent's. Both checks also need AI skill GOOD or higher and
       /// period length 5. New flags are set in memory and saved with the other settings.
       /// </summary>
       private void checkUnlocks()
        {
            int human = -1;
            if (this._gameInstance.isTeamHuman(0) && !this._gameInstance.isTeamHuman(1))
            {
                human = 0;
            }
            else if (this._gameInstance.isTeamHuman(1) && !this._gameInstance.isTeamHuman(0))
            {
                human = 1;
            }

            // Check AAS
            GameSetting setting = this._settingsLibrary.getSetting(GameResources.GS_UnlockAAS);
            // Unlocking needs AI at Good or above and a period length of 5. Settings already
            // unlocked are skipped, so each message appears once.
            if ((setting != null) && (!setting.getBoolValue()) && 
                (this._gameInstance.Options.AISkill >= Quickball.AI.AgentSkill.GOOD) && 
                (this._gameInstance.Options.PeriodLength == 5) && (human > -1))
            {
                // A 45 to 24 game gives diff = 21, which unlocks.
                int diff = this._gameInstance.Teams[human].Score - this._gameInstance.Teams[1 - human].Score;
                if (diff >= 20)
                {
                    this.ScreenManager.AddScreen(new MessageDialog("For winning a game by 20 points, " +
                        "you've unlocked the Alpha Conference All Star Team."));
                    setting.setBoolValue(true);
                }
            }
            //Check BAS
            setting = this._settingsLibrary.getSetting(GameResources.GS_UnlockBAS);
            if ((setting != null) && (!setting.getBoolValue()) && 
                (this._gameInstance.Options.AISkill >= Quickball.AI.AgentSkill.GOOD) && 
                (this._gameInstance.Options.PeriodLength == 5) && (human > -1))
            {
                // Only the opponent's score counts here: a human score of 10 against 12 also
                // unlocks.
                int score = this._gameInstance.Teams[1-human].Score;
                if (score < 13)
                {
                    this.ScreenManager.AddScreen(new MessageDialog("For holding your opponent below 13 pts, " +
                        "you've unlocked the Beta Conference All Star Team."));
                    setting.setBoolValue(true);
                }
            }
        }

        /// <summary>
        /// checkUnlocks runs first because it reads the GameInstance that is disposed below.
        /// IgnoreInput is set as the menus return. Entities are removed from the end down, so each
        /// removal leaves the indices still to visit in place.
        /// </summary>
        public void quitGame(bool gameFinished)
        {
            if (gameFinished)
            {
                this.checkUnlocks();
            }
            this._state = AppState.MENUS;
            TimeHelper.stopGamewatch();
            TimeHelper.resetGamewatch();
            this._gameInstance.dispose();
            this._gameInstance = null;
            this.Components.Add(this._screenManager);
            this._screenManager.IgnoreInput = true;
            this._screenManager.setOverlayFont(this._screenManager.FontSmall, 0);
            for (int i = this._space.Entities.Count - 1; i >= 0; i--)
            {
                this._space.Remove(this._space.Entities[i]);
            }
            // Schedules the menu music again with the same delay as at startup.
            this.startMusic();
            GC.Collect();
        }

        //Mainly for getting the names of active players.
        public SignedInGamer getGamer(PlayerIndex index)
        {
            // Returns the signed-in gamer on that controller, or null if there is none.
            for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
            {
                SignedInGamer retval = Gamer.SignedInGamers[i];

                if (retval.PlayerIndex == index)
                {
                    return retval;
                }
            }
            return null;
        }

        //Properties-------------------------------------
        public QBCamera Camera
        {
            // Valid only during a match, since _gameInstance is null otherwise.
            get { return this._gameInstance.Camera; }
        }

        public DrawDetails DrawDetails
        {
            get { return this._drawDetails; }
        }

        public ScreenManager ScreenManager
        {
            get { return this._screenManager; }
        }
        
        public SpriteBatch SpriteBatch
        {
            get { return this._spriteBatch; }
        }
        
        public SpriteFont Font
        {
            get { return this._fontArial; }
        }

        public SpriteFont MenuFontSmall
        {
            get { return this._fontMenusSmall; }
        }
        public SpriteFont MenuFontTiny
        {
            get { return this._fontMenusTiny; }
        }

        public SpriteFont ScoreboardFont
        {
            get { return this._fontScoreboard; }
        }

        public SpriteFont FontHuge
        {
            get { return this._fontHuge; }
        }

        public SpriteFont MenuFont
        {
            get { return this._fontMenus; }
        }
        
        public InputProcessor InputProcessor
        {
            get { return this._inputProcessor; }
        }

        public GameInstance GameInstance
        {
            get { return this._gameInstance; }
        }

        public SoundBank SoundBank
        {
            get { return this._soundBank; }
        }
        
        public string HelpText
        {
            get { return this._helpText; }
        }

        public League League
        {
            get { return this._league; }
        }

        public AppSprites AppSprites
        {
            get { return this._appSprites; }
        }

        public MenuSprites MenuSprites
        {
            get { return _menuSprites; }
        }
        
        public Random Random
        {
            get { return this._random; }
        }

        public SettingsLibrary Settings
        {
            get { return this._settingsLibrary; }
        }

        /// <summary>
        /// Returns the array itself, so callers write directly into the slots that drawDebugStrings
        /// reads.
        /// </summary>
        public string[] DebugStrings
        {
            get { return this._debugStrings; }
        }

        /// <summary>
        /// The factor from design coordinates to the back buffer, computed in LoadContent.
        /// </summary>
        public float ScreenScale
        {
            get { return this._scale; }
        }
        /// <summary>
        /// Accepts null and empty strings. Otherwise every character must be a letter, a digit or a
        /// space with a code below 128. The c &gt;= 128 test rules out non-ASCII letters that
        /// Char.IsLetterOrDigit accepts. For example, "Team 7" passes, while "A-B" and "é" fail.
        /// </summary>
        public bool checkString(string str)
        {
            if (str == null)
            {
                return true;
            }
            foreach (char c in str.ToCharArray())
            {
                if (((!Char.IsLetterOrDigit(c) && c != ' ')) || (c >= 128))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// True when the font has a glyph for every character, so the string can be drawn with it.
        /// Null and empty strings pass.
        /// </summary>
        public bool checkStringFont(SpriteFont font, string str)
        {
            if (str == null)
            {
                return true;
            }
            foreach (char c in str.ToCharArray())
            {
                if (!font.Characters.Contains(c))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
