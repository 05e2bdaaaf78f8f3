/*
 * Lists saved seasons from the storage container and lets the player load or delete one.
 * initFileList runs through the game's storage operation when the screen is built, after a
 * deletion and on refresh; it reads every file in SavedLeagues/ in sorted name order and keeps
 * each that deserializes as LeagueSaveData, with _leagues and _leagueFiles filled in step so the
 * same index names the data and its file. HandleInput moves a cursor (_fileIndex) over that list
 * with a scrolling window of NUM_ROWS rows starting at _displayOffset, loads the selected season
 * on A, and on X asks for confirmation through a ConfirmationDialog whose Accepted event deletes
 * the file. Draw shows the visible window, a pulsing cursor bar and scroll arrows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using PlatformUtil;
using PlatformUtil.Menu.Screens;
using Quickball.GraphicsObjects;
using Quickball.LeagueObjects;

namespace Quickball.Menus
{
    public class LoadLeagueScreen:MenuScreen
    {
    #region Constants
        private const int DIALOG_BOX_HEIGHT = 700;
        private const int ARROW_HEIGHT = 30;
        private const int ARROW_X_OFFSET = 200;
        /// <summary>
        /// Height of one list row; the cursor bar and text rows both step by this amount.
        /// </summary>
        private const int ROW_HEIGHT = 48;
        private const int X_OFFSET = 6;
        private const int CURSOR_Y_OFFSET = 4;
        /// <summary>
        /// Number of seasons visible at once; _displayOffset scrolls the window when the cursor
        /// leaves it.
        /// </summary>
        private const int NUM_ROWS = 13;
        private static readonly Rectangle DIALOG_BOX_RECT = new Rectangle(130, 170, 900, DIALOG_BOX_HEIGHT);
        private static readonly Color CURSOR_COLOR = new Color(192, 172, 0);
    #endregion

    #region Member Variables
        private DialogBox _frame;
        private List<LeagueSaveData> _leagues;
        /// <summary>
        /// All file names found, including ones that failed to load; only _leagueFiles lines up
        /// with _leagues.
        /// </summary>
        private string[] _files;
        private List<string> _leagueFiles = new List<string>();
        /// <summary>
        /// Cursor index into _leagues and _leagueFiles, kept between 0 and Count - 1 when there are
        /// entries.
        /// </summary>
        private int _fileIndex;
        /// <summary>
        /// Index of the first visible row; the cursor stays within _displayOffset to _displayOffset
        /// + NUM_ROWS - 1.
        /// </summary>
        private int _displayOffset;
    #endregion

    #region Constructors
        public LoadLeagueScreen() : base("LOAD SEASON")
        {
            _leagues = new List<LeagueSaveData>();
            _frame = null;
            // Loads the season list right away so the screen has data before its first draw.
            QuickballGame.getInstance().doStorageOperation(initFileList, true);
            _overlayData = new ButtonOverlayData();
            _overlayData.StrButtonA = "Select";
            _overlayData.StrButtonB = "Back";
            _overlayData.StrButtonX = "Delete Season";
            _titlePosition = new Vector2(114, 70);
        }
    #endregion

    #region Methods
        /// <summary>
        /// Opens the container synchronously by waiting on the async handle before ending the
        /// operation; the caller owns the returned container and disposes it.
        /// </summary>
        private static StorageContainer openContainer(StorageDevice storageDevice)
        {
            IAsyncResult async = storageDevice.BeginOpenContainer("QuickballLoadLeague", null, null);
            async.AsyncWaitHandle.WaitOne();
            StorageContainer container = storageDevice.EndOpenContainer(async);
            async.AsyncWaitHandle.Close();

            return container;
        }

        private void initFileList(StorageDevice device)
        {
            // Reloading always puts the cursor and window back at the top, which keeps the cursor
            // inside the new list after a delete.
            _fileIndex = 0;
            _displayOffset = 0;
            if (_leagues != null)
                _leagues.Clear();
            _leagueFiles.Clear();

            using (StorageContainer container = openContainer(device))
            {
                string strSubDir = "SavedLeagues/";
                try
                {
                    _files = container.GetFileNames(strSubDir);
                    // Sorting by name makes the on-screen order match the file name order on every
                    // load.
                    Array.Sort<string>(_files);
                    for (int i = 0; i < _files.Length; i++)
                    {
                        Stream stream = container.OpenFile(_files[i], FileMode.Open);
                        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(LeagueSaveData));
                        XmlReaderSettings settings = new XmlReaderSettings();
                        // DTDs are prohibited and external resolution is disabled, so a save file
                        // cannot pull in outside content while it is parsed.
                        settings.DtdProcessing = DtdProcessing.Prohibit;
                        settings.XmlResolver = null;
                        try
                        {
                            LeagueSaveData lsd = (LeagueSaveData)serializer.Deserialize(XmlReader.Create(stream, settings));
                            _leagues.Add(lsd);
                            _leagueFiles.Add(_files[i]);
                        }
                        catch (InvalidOperationException e)
                        {
                            Console.WriteLine(e.Message);
                        }
                        stream.Close();
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    //no files
                }
            }
        }

        public override void HandleInput(InputProcessor input)
        {
            if (input.isNewButtonDown(Buttons.DPadDown) || input.isNewButtonDown(Buttons.LeftThumbstickDown))
            {
                // Stops at the last entry. Example: at index 12 with offset 0, moving down gives
                // index 13, and 13 - 0 >= 13 scrolls the window to offset 1.
                if (_fileIndex < _leagues.Count - 1)
                {
                    ScreenManager.playAmbientSound("LOW_BEEP_2");
                    _fileIndex++;
                    if (_fileIndex - _displayOffset >= NUM_ROWS)
                        _displayOffset++;
                }
            }
            else if (input.isNewButtonDown(Buttons.DPadUp) || input.isNewButtonDown(Buttons.LeftThumbstickUp))
            {
                if (_fileIndex > 0)
                {
                    ScreenManager.playAmbientSound("LOW_BEEP_2");
                    _fileIndex--;
                    // Moving above the first visible row scrolls the window up by one.
                    if (_fileIndex - _displayOffset < 0)
                        _displayOffset--;
                }
            }

            if (input.isNewButtonDown(Buttons.B))
            {
                ScreenManager.playAmbientSound("TWO_TONES_5");
                // Clears the Delete Season hint so it does not stay on the screen that this one
                // returns to.
                ScreenManager.ButtonOverlay.StrButtonX = string.Empty;
                OnCancel();
            }
            else if (input.isNewButtonDown(Buttons.A))
            {
                if (_leagues.Count > 0)
                {
                    ScreenManager.playAmbientSound("TWO_TONES_6");
                    // The cursor is already kept below Count, so this re-check guards the index
                    // read.
                    if (_fileIndex < _leagues.Count)
                    {
                        // Builds the league instance from the save data and the game's league,
                        // then opens its home screen on top of this one.
                        LeagueInstance li = LeagueInstance.loadSeason(_leagues[_fileIndex], QuickballGame.getInstance().League);
                        ScreenManager.AddScreen(new LeagueHomeScreen(li));
                    }
                }
            }
            else if (input.isNewButtonDown(Buttons.X))
            {
                if (_leagues.Count > 0)
                {
                    ScreenManager.playAmbientSound("TWO_TONES_6");
                    ConfirmationDialog d = new ConfirmationDialog("Are you sure you want to delete this Season?", "Delete", false);
                    // Deletion happens only if the player accepts; cancelling leaves the file
                    // untouched.
                    d.Accepted += doDelete;
                    ScreenManager.AddScreen(d);
                }
            }
        }

        private void doDelete(object sender, EventArgs e)
        {
            QuickballGame.getInstance().doStorageOperation(deleteFile, true);
        }

        /// <summary>
        /// Deletes the file at the cursor and then reloads the list, which resets the cursor to the
        /// top.
        /// </summary>
        private void deleteFile(StorageDevice device)
        {
            using (StorageContainer container = openContainer(device))
            {
                // The file name is taken from _leagueFiles at the cursor position, which matches
                // the position in _leagues.
                container.DeleteFile(_leagueFiles[_fileIndex]);
            }
            ScreenManager.playAmbientSound("TWO_TONES_5");
            QuickballGame.getInstance().doStorageOperation(initFileList, true);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            AppSprites asp = QuickballGame.getInstance().AppSprites;
            MenuSprites msp = QuickballGame.getInstance().MenuSprites;

            if (_frame == null)
                _frame = new DialogBox(spriteBatch, DIALOG_BOX_RECT, 0.6f, true);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                null, null, null, null, _mtxSpriteScale);
            // Slides the frame horizontally with the transition offset (256 pixels per unit) and
            // fades it with the transition alpha scaled to 0-1.
            _frame.draw(new Point((int)(_transitionOffset * 256.0f), 0),
                TransitionAlpha/(float)byte.MaxValue);

            // Pulses the cursor on an 800 ms interval; RGB and alpha are scaled by the same
            // fraction, with alpha capped at 60%.
            float fAlpha = TimeHelper.getIntervalPct(800);
            Color colorCursor = new Color((CURSOR_COLOR.R / (float)byte.MaxValue) * fAlpha,
                (CURSOR_COLOR.G / (float)byte.MaxValue) * fAlpha,
                (CURSOR_COLOR.B / (float)byte.MaxValue) * fAlpha, fAlpha*0.6f);
            // Cursor bar top: below the arrow band, one row per visible position, plus a 4 pixel
            // offset.
            int y = DIALOG_BOX_RECT.Y + ARROW_HEIGHT + (_fileIndex - _displayOffset) * ROW_HEIGHT + CURSOR_Y_OFFSET;

            drawSprite(spriteBatch, asp.Square, new Rectangle(DIALOG_BOX_RECT.X, y, DIALOG_BOX_RECT.Width, ROW_HEIGHT),
                colorCursor);

            // Draws only the visible window and stops at the end of the list when fewer than
            // NUM_ROWS remain.
            for (int i = _displayOffset; i < NUM_ROWS + _displayOffset; i++)
            {
                if (i < _leagues.Count)
                {
                    LeagueSaveData lsd = _leagues[i];
                    string strInfo;
                    // Week and game are shown as one-based; for example WeeksCompleted 3 and Game
                    // 0 read "Week 4, Game 1", and a value of 20 shows "Playoffs" instead.
                    if (lsd.WeeksCompleted == 20)
                        strInfo = lsd.Name + " - Playoffs";
                    else
                        strInfo = lsd.Name + " - Week " + (lsd.WeeksCompleted + 1) + ", Game " + (lsd.Game + 1);
                    y = DIALOG_BOX_RECT.Y + ARROW_HEIGHT + (i - _displayOffset) * ROW_HEIGHT;
                    drawText(spriteBatch, ScreenManager.FontSmall, strInfo,
                        new Vector2(DIALOG_BOX_RECT.X + X_OFFSET, y), Color.White, true);
                }
            }

            // Up arrow whenever the window has scrolled past the first entry.
            if (_displayOffset > 0)
                drawSprite(spriteBatch, msp.ArrowUp,
                    new Vector2(DIALOG_BOX_RECT.X + ARROW_X_OFFSET, DIALOG_BOX_RECT.Y + CURSOR_Y_OFFSET/2), Color.White);

            // Down arrow while entries lie below the window; for example 15 seasons at offset 1
            // leave 14 > 13, so it shows.
            if (_leagues.Count - _displayOffset > NUM_ROWS)
                drawSprite(spriteBatch, msp.ArrowDown,
                    new Vector2(DIALOG_BOX_RECT.X + ARROW_X_OFFSET,
                        DIALOG_BOX_RECT.Y + ARROW_HEIGHT + NUM_ROWS * ROW_HEIGHT + CURSOR_Y_OFFSET/2), Color.White);


            spriteBatch.End();
        }

        /// <summary>
        /// Reloads the list when asked to refresh, for example after another screen has changed the
        /// saved seasons.
        /// </summary>
        public override void refreshScreen()
        {
            if (_leagues != null)
                _leagues.Clear();
            QuickballGame.getInstance().doStorageOperation(initFileList, true);
        }
    #endregion
    }
}
