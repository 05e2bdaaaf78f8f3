using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

using PlatformUtil.Menu.Manager;
using PlatformUtil.Settings;

namespace PlatformUtil
{
	/**
	 * Base XNA game object. Sits on top of a basic XNA game to provide
	 * capability for controls, settings, and other games services.
	 */
    public class XboxGame : Game
    {

        #region Constants

        /// <summary>
        /// Layout is authored at 1920x1080. The other positions here are in that space.
        /// </summary>
        public static readonly Vector2 DEFAULT_SCREEN_SIZE = new Vector2(1920, 1080);
        public static readonly Vector2 TV_SCREEN_BUFFER = new Vector2(80, 70);
        public static readonly Vector2 TEXT_SHADOW_OFFSET = new Vector2(2, 2);
        public static readonly Vector2 DEFAULT_MENU_TITLE_POS = new Vector2(150, 160);
        /// <summary>
        /// Y = 1080 - 70 - 160 = 850, a fixed distance above the bottom margin.
        /// </summary>
        public static readonly Vector2 DEFAULT_MENU_COMMENT_POS = new Vector2(150, DEFAULT_SCREEN_SIZE.Y - TV_SCREEN_BUFFER.Y - 160);
        public static readonly Vector2 TITLE_POSITION = new Vector2(660, 80);

        #endregion

        #region Fields and Properties

        protected InputProcessor _inputProcessor;
        protected SettingsLibrary _settingsLibrary;

        // graphics
        protected GraphicsDeviceManager _graphics;
        protected ContentManager _content;
        protected Matrix _spriteScale;
        protected SpriteBatch _spriteBatch;

        // 3d stuff
        protected Matrix _projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), 4.0f / 3.0f, 10, 10000);
        /// <summary>
        /// Camera sits at (0, 150, 300) looking at the origin, with Y up.
        /// </summary>
        protected Matrix _view = Matrix.CreateLookAt(new Vector3(0.0f, 150f, 300f), Vector3.Zero, Vector3.Up);

        // screen scaling
        protected float _scale;

		// screen manager and games
        protected ScreenManager _screenManager;
        protected XboxGameSession _gameSession;

        // sound engine
        private AudioEngine _audioEngine;
        private SoundBank _soundBank;
        private WaveBank _waveBank;

        // storage device
        private StorageDevice _storageDevice;

        // random
        protected Random _random = new Random();

        /// <summary>
        /// Run once a connected storage device is available, either the cached one or one the
        /// player picks.
        /// </summary>
        public delegate void StorageDeviceOperation(StorageDevice device);

        /** Return the XBox 360 specific screen manager. **/
        public ScreenManager ScreenManager
        {
            get { return _screenManager; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return _spriteBatch; }
        }

        public InputProcessor InputProcessor
        {
            get { return _inputProcessor; }
        }

        /** Return the settings library for this object. **/
        public SettingsLibrary Settings
        {
            get { return _settingsLibrary; }
        }

        public float ScreenScale
        {
            get { return _scale; }
        }

        public Random Random
        {
            get { return _random; }
        }

        public XboxGameSession GameSession
        {
            get { return _gameSession; }
        }

        #endregion

        /** Constructor. 1) Initializes the settings and input requirements for an Xbox 360 game. **/
        public XboxGame()
        {
            // Setup settings
            _graphics = new GraphicsDeviceManager(this);
            _content = new ContentManager(Services);
            _content.RootDirectory = "Content";
            _graphics.SynchronizeWithVerticalRetrace = true;

            _gameSession = null;

            // Displays wider than 1300 pixels use the adapter's own mode. Anything smaller falls
            // back to 1280x720.
            if (GraphicsAdapter.Adapters[0].CurrentDisplayMode.Width > 1300)
            {
                _graphics.PreferredBackBufferWidth = GraphicsAdapter.Adapters[0].CurrentDisplayMode.Width;
                _graphics.PreferredBackBufferHeight = GraphicsAdapter.Adapters[0].CurrentDisplayMode.Height;
            }
            else
            {
                _graphics.PreferredBackBufferWidth = 1280;
                _graphics.PreferredBackBufferHeight = 720;
            }

            // Update runs at a fixed rate, independent of how long Draw takes.
            IsFixedTimeStep = true;        

            // Setup GamerServices
            Components.Add(new GamerServicesComponent(this));

            //Setup XNA InputProcessor
            _inputProcessor = new InputProcessor();
            // Stick readings inside 0.7 of full travel are ignored by the input processor.
            _inputProcessor.Deadzone = 0.7f;
            _inputProcessor.setDefaultKeymap(PlayerIndex.One);

            //Setup ScreenManager
            _screenManager = new ScreenManager(this, _inputProcessor);
            _screenManager.updateColors(Color.White.ToVector3(), Color.Red.ToVector3(), Color.Yellow.ToVector3(), Color.Gray.ToVector3());
            Components.Add(_screenManager);
            // The screen manager stays in Components so it keeps updating, but it starts hidden.
            _screenManager.Visible = false;
            // Added after the screen manager, so it updates after it within a frame.
            Components.Add(new PlatformUtil.Menu.Screens.MessageDisplayComponent(this));

        }

        /** XNA LoadContent function. Loads basic resources like spritebatch. **/
        protected override void LoadContent()
        {
            base.LoadContent();

            // Created here rather than in the constructor because GraphicsDevice only exists once
            // the device is set up.
            _spriteBatch = new SpriteBatch(GraphicsDevice);
        }
        
        /** XNA Initialize function. Loads the settings for this game. **/
        protected override void Initialize()
        {
            // base.Initialize runs LoadContent and component initialization first, so settings are
            // not yet available to LoadContent or to components during their own Initialize.
            base.Initialize();

            // Initialize game settings
            initGameSettings();
        }

        /** XNA Update function. Updates the input state. **/
        protected override void Update(GameTime gameTime)
        {
            // Update InputProcessor
            _inputProcessor.updateState();

            // Input is refreshed before the components update, so every component reads the same
            // state this frame.
            base.Update(gameTime);
        }

        /** XNA Draw function. Begins and ends the sprite batch, then draws the components. **/
        protected override void Draw(GameTime gameTime)
        {
            beginSpriteBatch();
            endSpriteBatch();

            base.Draw(gameTime);

            
        }

        /** Perform the given operation on the available game device. If no game
         * device is available, query the user until the operation can be performed
         * or the available game device is disconnected. **/
        public void doStorageOperation(StorageDeviceOperation operation, bool bTrySelect)
        {
            // A cached device is reused only while it is still connected. Without bTrySelect and
            // without such a device, the operation is dropped.
            if (_storageDevice != null && _storageDevice.IsConnected)
            {
                operation.Invoke(_storageDevice);
            }
            else if(bTrySelect)
            {
                // The operation travels as the async state and is read back in getDevice.
                StorageDevice.BeginShowSelector(getDevice, operation);
            }
        }

        #region Methods

        /** Return the common SpriteBatch begin tasks. **/
        public void beginSpriteBatch()
        {
            // Every sprite drawn between begin and end is transformed by _spriteScale.
            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _spriteScale);
        }

        /** Return the common SpriteBatch end tasks. **/
        public void endSpriteBatch()
        {
            _spriteBatch.End();
        }

        /** Initialize the settings. **/
        public virtual void initGameSettings()
        {
            // No setup provided
            _settingsLibrary = new SettingsLibrary();
        }

        /// <summary>
        /// Must run after construction, since it hands the sound bank to the screen manager created
        /// there.
        /// </summary>
        protected virtual void initBaseSounds(String strEngineFilename, String strWaveBankFilename, String strSoundBankFilename)
        {
            _audioEngine = new AudioEngine(strEngineFilename);
            _soundBank = new SoundBank(_audioEngine, strSoundBankFilename);
            _waveBank = new WaveBank(_audioEngine, strWaveBankFilename);

            _screenManager.SoundBank = _soundBank;
        }

        /** Return the signedIngamer object for a particular player. **/
        public SignedInGamer getGamer(PlayerIndex index)
        {
            // Returns the first signed-in gamer on that controller, or null when none is signed in
            // there.
            for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
            {
                SignedInGamer gamer = Gamer.SignedInGamers[i];
                if(gamer.PlayerIndex == index)
                {
                    return gamer;
                }
            }
            return null;
        }

        /** When a device is retrieved, perform the operation. **/
        private void getDevice(IAsyncResult result)
        {
            // The result replaces the cached device even when nothing was chosen. The operation
            // then runs only for a connected device and is not retried.
            _storageDevice = StorageDevice.EndShowSelector(result);
            if ((_storageDevice != null) && (_storageDevice.IsConnected))
            {
                StorageDeviceOperation operation = (StorageDeviceOperation)result.AsyncState;
                operation.Invoke(_storageDevice);
            }
        }

        #endregion

    }
}
