/*
 * Shows the league schedule as a horizontal strip of 20 week panels, with the selected week
 * centered. HandleInput moves the selection one week left or right and records the time and
 * direction, which Draw uses to slide the strip. B cancels the screen. Draw builds the panel
 * frames on first use and renders only panels near the selection. Each drawn panel lists its 12
 * games, showing either scores or an upcoming "visitor at home" pairing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil;
using PlatformUtil.Menu.Screens;
using Quickball.GraphicsObjects;
using Quickball.GameObjects;
using Quickball.LeagueObjects;

namespace Quickball.Menus
{
    /// <summary>
    /// Displays the schedule.
    /// </summary>
    public class ScheduleScreen : MenuScreen
    {
        /// <summary>
        /// Length of the slide in milliseconds, compared against elapsed system millis.
        /// </summary>
        private const long TRANSITION_TIME = 200;

        /// <summary>
        /// Centers the table horizontally: half the screen width minus half of TABLE_WIDTH (320
        /// &gt;&gt; 1 = 160).
        /// </summary>
        private static readonly Vector2 CENTER_PANEL_POS = new Vector2(QuickballGame.DEFAULT_SCREEN_SIZE.X / 2 - (TABLE_WIDTH >> 1), TABLE_Y);

        private const byte SIDE_PANEL_COLOR_OFFSET = 128;

        private const int NUM_SIDE_PANELS = 2;

        private const int TABLE_Y = 170;
        private const int TABLE_HEIGHT = 540;
        private const int TABLE_WIDTH = 320;

        private const int TABLE_SPACING = 60;
        /// <summary>
        /// One panel step is 380 pixels, the distance the strip slides per week.
        /// </summary>
        private const int TOTAL_SPACE = TABLE_WIDTH + TABLE_SPACING;

        private const int TEXT_X_OFFSET = 20;
        private const int AT_TEXT_X_OFFSET = 72;
        private const int HOME_TEXT_X_OFFSET = 116;
        private const int OT_TEXT_X_OFFSET = 220;

        private const int TEXT_Y_OFFSET = 20;

        private const int ROW_HEIGHT = 34;
        private const int CAPTION_HEIGHT = 58;

        private LeagueInstance _li;

        private DialogBox[] _frames;

        private int _currentWeek;

        private long _transitionTime;

        private int _lastMove;

        public ScheduleScreen(LeagueInstance li) : base("LEAGUE SCHEDULE")
        {
            _li = li;
            // The week index runs 0 to 19, so a league past week 19 still opens on the last panel.
            _currentWeek = Math.Min(_li.WeeksCompleted, 19);
            // -1 means no move has happened yet; Draw uses this to choose a narrower visibility
            // window.
            _transitionTime = -1;
            _lastMove = 0;
            _overlayData = new ButtonOverlayData();
            _overlayData.StrButtonB = "Back";
        }

        /// <summary>
        /// Initializes the message frames to display.
        /// </summary>
        public void initFrames()
        {
            // Each frame's rectangle is placed relative to the current week, but Draw passes its
            // own rectangle and offset on every call.
            int frameOffset = -_currentWeek * TOTAL_SPACE;
            _frames = new DialogBox[20];
            for (int i = 0; i < 20; i++)
            {
                int xPos = frameOffset + i * TOTAL_SPACE;
                _frames[i] = new DialogBox(ScreenManager.SpriteBatch, new Rectangle(xPos, TABLE_Y,
                    TABLE_WIDTH, TABLE_HEIGHT), 0.8f, false);
            }
        }

        public override void HandleInput(InputProcessor input)
        {
            // handle screen transition events
            if (input.isNewButtonDown(Buttons.LeftThumbstickRight) || input.isNewButtonDown(Buttons.DPadRight))
            {
                // Moving right stores _lastMove = -1. From week 3 to 4, Draw then keeps w at 3
                // while the offset goes from 0 to -380, so panel 4 slides into the center.
                if (_currentWeek < 19)
                {
                    _currentWeek++;
                    _transitionTime = TimeHelper.getElapsedSystemMillis();
                    _lastMove = -1;
                    ScreenManager.playAmbientSound("LOW_BEEP_2");
                }
            } 
            else if (input.isNewButtonDown(Buttons.LeftThumbstickLeft) || input.isNewButtonDown(Buttons.DPadLeft))
            {
                if (_currentWeek > 0)
                {
                    _currentWeek--;
                    _transitionTime = TimeHelper.getElapsedSystemMillis();
                    _lastMove = 1;
                    ScreenManager.playAmbientSound("LOW_BEEP_2");
                }
            }
            if (input.isNewButtonDown(Buttons.B))
            {
                ScreenManager.playAmbientSound(ScreenManager.MenuSoundCancel);
                OnCancel();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (_frames == null)
            {
                initFrames();
            }

            SpriteBatch batch = ScreenManager.SpriteBatch;
            batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);

            for (int i = 0; i < 20; i++)
            {
                // Panels within 2 weeks of the selection are drawn at rest, and 3 once a move has
                // been made; _transitionTime is -1 only before the first move.
                int vizCheck = _transitionTime == -1 ? 2 : 3;
                if (Math.Abs(_currentWeek - i) <= vizCheck)
                {
                    // The square root makes the slide fast at first: after 50 ms progress is
                    // sqrt(50/200) = 0.5. Once 200 ms have passed, progress reaches 1 and the
                    // panels rest.
                    float progress = (float)Math.Sqrt(((float)TimeHelper.getElapsedSystemMillis() - _transitionTime) / TRANSITION_TIME);
                    int offset = 0;
                    int w = _currentWeek;
                    // During the slide, w stays on the previous week, so that panel remains
                    // highlighted and the layout starts from the old position.
                    if (progress < 1)
                    {
                        offset = (int)(progress * TOTAL_SPACE * _lastMove);
                        w = w + _lastMove;
                    }

                    Color textColor;
                    float alpha;
                    // Amount subtracted from each color channel for dimmed text: 64 on background
                    // panels and 128 on the highlighted one, so its white becomes 127 gray.
                    int mutation = 64;

                    // draw the highlighted frame
                    if (w == i)
                    {
                        textColor = Color.White;
                        alpha = 0.6f;
                        mutation = 128;

                    }
                    // draw the background frames
                    else
                    {
                        textColor = new Color(0.35f, 0.35f, 0.5f);
                        alpha = 0.4f;
                    }

                    // get the movement offset
                    int frameOffset = (i - w) * TOTAL_SPACE + offset;
                    // Every panel uses the same centered rectangle; horizontal placement comes
                    // only from frameOffset, which is passed to draw and added to the text X.
                    Rectangle frameRect = new Rectangle((int)CENTER_PANEL_POS.X, (int)CENTER_PANEL_POS.Y,
                                                        TABLE_WIDTH, TABLE_HEIGHT);
                    _frames[i].draw(frameRect, new Point(frameOffset, 0), alpha);

                    // get the title and start the text internals
                    int xPos = frameRect.X + TEXT_X_OFFSET + frameOffset;
                    int yPos = frameRect.Y + TEXT_Y_OFFSET;

                    // The label is 1-based, while i and _currentWeek are 0-based.
                    drawText(batch, ScreenManager.FontSmall, "Week " + (i + 1), new Vector2(xPos, yPos), textColor, true);
                    yPos += CAPTION_HEIGHT; // caption height

                    // The display index is mapped through getActualWeek to the schedule's own week
                    // order.
                    int actualWeek = _li.getActualWeek(i);
                    for (int j = 0; j < 12; j++)
                    {
                        LeagueGame game = _li.League.Schedule.getGame(actualWeek, j);
                        GameResult result = _li.League.SeasonResults.getGame(actualWeek, j);
                        Team homeTeam = _li.League.Teams[(int)game.HomeTeam];
                        Team visTeam = _li.League.Teams[(int)game.VisitingTeam];
                        Color dimColor = new Color(textColor.R - mutation, textColor.G - mutation, textColor.B - mutation);
                        string visText, homeText;
                        Color visColor, homeColor;
                        // For a played game the winner keeps the full color and the loser is
                        // dimmed; a tie dims both teams.
                        if (result != null)
                        {
                            visText = visTeam.Abbreviation + " " + result.VisitingScore + ",";
                            homeText = homeTeam.Abbreviation + " " + result.HomeScore;
                            if(result.HomeScore > result.VisitingScore)
                            {
                                visColor = dimColor;
                                homeColor = textColor;
                            }
                            else if(result.HomeScore < result.VisitingScore)
                            {
                                visColor = textColor;
                                homeColor = dimColor;
                            }
                            else
                            {
                                visColor = dimColor;
                                homeColor = dimColor;
                            }
                        }
                        else
                        {
                            // An unplayed game shows bare abbreviations, with the "at" text drawn
                            // between them below.
                            visText = visTeam.Abbreviation;
                            homeText = homeTeam.Abbreviation;
                            visColor = textColor;
                            homeColor = textColor;
                        }
                        drawText(batch, ScreenManager.FontTiny, visText,
                                 new Vector2(xPos, yPos), visColor, true);
                        drawText(batch, ScreenManager.FontTiny, homeText, 
                                 new Vector2(xPos + HOME_TEXT_X_OFFSET, yPos), homeColor, true);
                        // "(OT)" appears only for played overtime games, and "at" only for games
                        // with no result yet.
                        if (result != null && result.OT)
                        {
                            drawText(batch, ScreenManager.FontTiny, "(OT)",
                                 new Vector2(xPos + OT_TEXT_X_OFFSET, yPos), textColor, true);
                        }
                        else if (result == null)
                        {
                            drawText(batch, ScreenManager.FontTiny, "at",
                                 new Vector2(xPos + AT_TEXT_X_OFFSET, yPos), textColor, true);
                        }
                        yPos += ROW_HEIGHT;
                    }
                }
            }

            batch.End();

            // The base draw runs after this batch has ended, so it is drawn on top of the panels.
            base.Draw(gameTime);
        }
    }
}
