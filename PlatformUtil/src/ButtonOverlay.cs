/*
 * Draws controller button icons, each with a drop-shadowed text label, as an overlay drawn after
 * components with a lower DrawOrder. LoadContent runs init, which loads the icon textures and a
 * fallback font, builds the SpriteBatch and a uniform scale matrix from the viewport width, and
 * resets the labels to the Continue/Cancel preset, so labels set earlier are replaced. Callers
 * then change labels through the properties or the setMessages overloads. Each Draw picks
 * drawCorners or drawCenter from the DrawFormat value. Both lay out in base-screen coordinates,
 * skip any button whose label is empty, and reuse the _spritePos field as a scratch cursor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PlatformUtil
{
    /// <summary>
    /// Selects which layout Draw uses; it is read on every frame, so a switch takes effect on the
    /// next Draw.
    /// </summary>
    public enum DrawFormat
    {
        /// <summary>
        /// Y and X at the lower left, B and A at the lower right, Back and Start centered along the
        /// bottom.
        /// </summary>
        CORNERS,
        /// <summary>
        /// A single column left of screen center, one row per visible button in the order A, B, X,
        /// Y, Back, Start.
        /// </summary>
        CENTER
    };

    /// <summary>
    /// Label presets applied by setMessages(StandardMessages); each one touches only the A, B, X
    /// and Y labels.
    /// </summary>
    public enum StandardMessages
    {
        CONTINUE_CANCEL,
        CONFIRM_CANCEL,
        SELECT_BACK,
        /// <summary>
        /// Empties all four face-button labels, which hides those buttons in the corner layout.
        /// </summary>
        BLANK
    }

    /// <summary>
    /// Relies on the framework calling LoadContent before the first Draw, since the textures, the
    /// fallback font and the SpriteBatch are created there.
    /// </summary>
    public class ButtonOverlay : DrawableGameComponent
    {
        /// <summary>
        /// Margins in base-screen units between the screen edges and the outermost button rows and
        /// columns; they are not multiplied by Scale.
        /// </summary>
        public const int TV_SCREEN_OFFSET_X = 100;
        public const int TV_SCREEN_OFFSET_Y = 60;
        /// <summary>
        /// Slot size at Scale 1: row heights and text gaps use this number times Scale, not each
        /// texture's own size.
        /// </summary>
        public const int BUTTON_SIZE = 52;
        /// <summary>
        /// At Scale 1 the upper row starts 32 units further in from the side than the lower row, so
        /// Y sits right of X and B sits left of A.
        /// </summary>
        public const int SECOND_LEVEL_X_OFFSET = 32; // for Y/B
        /// <summary>
        /// Gap between an icon slot and its label.
        /// </summary>
        public const int TEXT_SPACING = 8;
        /// <summary>
        /// The label is drawn this far up and left of its shadow, so the shadow shows below and to
        /// the right.
        /// </summary>
        public const int TEXT_SHADOW_OFFSET = 2;
        public static readonly Color TEXT_SHADOW_COLOR = new Color(32, 32, 32);
        /// <summary>
        /// Used only by drawCenter: the column's left edge is 150 left of center and its first row
        /// is 60 below center.
        /// </summary>
        private const int   CENTER_X_OFFSET = 150;
        private const int   CENTER_Y_OFFSET = 60;

        public const float  DEFAULT_BUTTON_SCALE = 1f;

        /// <summary>
        /// All layout math works in this base resolution; _mtxSpriteScale maps it onto the real
        /// viewport.
        /// </summary>
        private static readonly Vector2 DEFAULT_SCREEN_SIZE = SystemConstants.BASE_SCREEN_SIZE;

        private Game            _game;

        /// <summary>
        /// Labels for the six buttons; an empty label hides both the icon and its text.
        /// </summary>
        private string          _strButtonA;
        private string          _strButtonB;
        private string          _strButtonX;
        private string          _strButtonY;
        private string          _strButtonStart;
        private string          _strButtonBack;

        private SpriteBatch     _spriteBatch;
        private Texture2D       _texButtonA;
        private Texture2D       _texButtonB;
        private Texture2D       _texButtonX;
        private Texture2D       _texButtonY;
        private Texture2D       _texButtonAGrey;
        private Texture2D       _texButtonBGrey;
        private Texture2D       _texButtonXGrey;
        private Texture2D       _texButtonYGrey;
        private Texture2D       _texButtonStart;
        private Texture2D       _texButtonBack;
        /// <summary>
        /// Tints the icons as well as the label text, since every icon Draw call passes this color.
        /// </summary>
        private Color           _fontColor;
        private SpriteFont      _font;    
        /// <summary>
        /// Scratch cursor shared by both draw methods; each button overwrites it before use, except
        /// that drawCenter carries Y from one row to the next.
        /// </summary>
        private Vector2         _spritePos;
        /// <summary>
        /// Extra inset for the corner layout: X pushes the side columns inward, leaving Start and
        /// Back centered, and Y lifts every row; drawCenter ignores it.
        /// </summary>
        private Vector2         _cornerOffsets;
        private DrawFormat      _drawFormat;
        /// <summary>
        /// Multiplies icon draw size and slot spacing; label text is drawn at the font's own size.
        /// </summary>
        private float           _buttonScale;
        /// <summary>
        /// Added to each label's Y, to line the text up with its icon.
        /// </summary>
        private int             _textYOffset;
        /// <summary>
        /// Uniform scale from base width to viewport width, applied to both axes; it is computed
        /// once in init, so later viewport changes are not picked up.
        /// </summary>
        private Matrix          _mtxSpriteScale;

        /// <summary>
        /// Defaults to the corner layout with no extra inset.
        /// </summary>
        public ButtonOverlay (Game game) : base (game)
        {
            _game       = game;
            _font       = null; // assign in load content after content manager gets instantiated
            _drawFormat = DrawFormat.CORNERS;
            _cornerOffsets = Vector2.Zero;
        }

        /// <summary>
        /// The given font is kept by init instead of the fallback; _drawFormat and _cornerOffsets
        /// keep their default values, which are CORNERS and zero.
        /// </summary>
        public ButtonOverlay(Game game, SpriteFont font) : base(game)
        {
            _game = game;
            _font = font;
        }

        public DrawFormat DrawFormat
        {
            set { _drawFormat = value; }
            get { return _drawFormat; }
        }

        /// <summary>
        /// Assigning before LoadContent skips the fallback load; assigning later replaces the font
        /// for the next Draw.
        /// </summary>
        public SpriteFont Font
        {
            set { _font = value; }
            get { return _font; }
        }

        public Vector2 CornerOffsets
        {
            set { _cornerOffsets = value; }
            get { return _cornerOffsets; }
        }

        /// <summary>
        /// Loads all assets and resets every display setting, including Scale, FontColor,
        /// TextYOffset and all six labels, so any of those set before LoadContent are overwritten.
        /// </summary>
        private void init()
        {
            // A separate ContentManager on the game's services with no root directory set, so each
            // asset path names the Content folder itself.
            ContentManager content = new ContentManager(_game.Services);

            _strButtonA = String.Empty;
            _strButtonB = String.Empty;
            _strButtonX = String.Empty;
            _strButtonY = String.Empty;
            _strButtonStart = String.Empty;
            _strButtonBack = String.Empty;
            
            _texButtonA       = content.Load<Texture2D>("Content/sprites/button_a");
            _texButtonB       = content.Load<Texture2D>("Content/sprites/button_b");
            _texButtonX       = content.Load<Texture2D>("Content/sprites/button_x");
            _texButtonY       = content.Load<Texture2D>("Content/sprites/button_y");
            _texButtonStart   = content.Load<Texture2D>("Content/sprites/button_start");
            _texButtonBack    = content.Load<Texture2D>("Content/sprites/button_back");
            
            _texButtonAGrey   = content.Load<Texture2D>("Content/sprites/button_a_grey");
            _texButtonBGrey   = content.Load<Texture2D>("Content/sprites/button_b_grey");
            _texButtonXGrey   = content.Load<Texture2D>("Content/sprites/button_x_grey");
            _texButtonYGrey   = content.Load<Texture2D>("Content/sprites/button_y_grey");
            
            // assign default font if it wasn't set yet
            if (_font == null)
            {
                _font = content.Load<SpriteFont>("Content/Tahoma");
            }

            _spriteBatch = new SpriteBatch(_game.GraphicsDevice);
        
            // Example: a viewport twice as wide as the base width gives ratio 2, so a base point
            // (100, 60) lands at (200, 120); the height is scaled by this same width ratio.
            float ratio = (float) _game.GraphicsDevice.Viewport.Width / DEFAULT_SCREEN_SIZE.X;

            _mtxSpriteScale = Matrix.CreateScale(ratio, ratio, 1f);

            _fontColor = Color.White;
        
            _spritePos = Vector2.Zero;

            _buttonScale = DEFAULT_BUTTON_SCALE;

            _textYOffset = 0;
        
            // A higher DrawOrder draws later, so the overlay appears over components with lower
            // values.
            DrawOrder = 2000;

            // set default messages
            setMessages(StandardMessages.CONTINUE_CANCEL);
        }

        protected override void LoadContent()
        {
            base.LoadContent();
 
            init();
        }

        public int TextYOffset
        {
            get { return _textYOffset; }
            set { _textYOffset = value; }
        }

        /// <summary>
        /// Label setters take effect on the next Draw; an A, B, X or Y label set before LoadContent
        /// is replaced by init.
        /// </summary>
        public string StrButtonA
        {
            get { return _strButtonA; }
            set { _strButtonA = value; }
        }

        public string StrButtonB
        {
            get { return _strButtonB; }
            set { _strButtonB = value; }
        }

        public string StrButtonX
        {
            get { return _strButtonX; }
            set { _strButtonX = value; }
        }

        public string StrButtonY
        {
            get { return _strButtonY; }
            set { _strButtonY = value; }
        }
        
        /// <summary>
        /// Start and Back labels change only through these setters, setMessages(ButtonOverlayData)
        /// and init, which empties them.
        /// </summary>
        public string StrButtonStart
        {
            get { return _strButtonStart; }
            set { _strButtonStart = value; }
        }

        public string StrButtonBack
        {
            get { return _strButtonBack; }
            set { _strButtonBack = value; }
        }
        
        public Color FontColor
        {
            get { return _fontColor; }
            set { _fontColor = value; }
        }
        
        public float Scale
        {
            get { return _buttonScale; }
            set { _buttonScale = value; }
        }

        /// <summary>
        /// Replaces the four face-button labels and leaves Start and Back as they were.
        /// </summary>
        public void setMessages(string strButtonA, string strButtonB, string strButtonX, string strButtonY)
        {
            _strButtonA = strButtonA;
            _strButtonB = strButtonB;
            _strButtonX = strButtonX;
            _strButtonY = strButtonY;

        }

        /// <summary>
        /// Copies all six labels from data, including Start and Back, which the other overloads do
        /// not touch.
        /// </summary>
        public void setMessages(ButtonOverlayData data)
        {
            _strButtonA = data.StrButtonA;
            _strButtonB = data.StrButtonB;
            _strButtonX = data.StrButtonX;
            _strButtonY = data.StrButtonY;
            _strButtonStart = data.StrButtonStart;
            _strButtonBack = data.StrButtonBack;
        }

        /// <summary>
        /// Each preset puts a fixed word on A and B and empties X and Y.
        /// </summary>
        public void setMessages(StandardMessages type)
        {
            switch (type)
            {
                case StandardMessages.CONTINUE_CANCEL:
                    _strButtonA = "Continue";
                    _strButtonB = "Cancel";
                    _strButtonX = String.Empty;
                    _strButtonY = String.Empty;
                    break;

                case StandardMessages.CONFIRM_CANCEL:
                    _strButtonA = "Confirm";
                    _strButtonB = "Cancel";
                    _strButtonX = String.Empty;
                    _strButtonY = String.Empty;
                    break;

                case StandardMessages.SELECT_BACK:
                    _strButtonA = "Select";
                    _strButtonB = "Back";
                    _strButtonX = String.Empty;
                    _strButtonY = String.Empty;
                    break;

                case StandardMessages.BLANK:
                    _strButtonA = String.Empty;
                    _strButtonB = String.Empty;
                    _strButtonX = String.Empty;
                    _strButtonY = String.Empty;
                    break;

                // An undefined enum value changes no label.
                default:
                    break;
            }
        }

        /// <summary>
        /// Neither layout runs when _drawFormat holds a value outside the two members; base.Draw
        /// still runs.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if(_drawFormat == DrawFormat.CORNERS)
            {
                drawCorners();
            }
            else if(_drawFormat == DrawFormat.CENTER)
            {
                drawCenter();
            }
           
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the corner layout in one SpriteBatch pass: upper-left Y, lower-left X, upper-right
        /// B, lower-right A, then Start in the lower row and Back in the upper row, both centered.
        /// </summary>
        public void drawCorners()
        {
            // Truncates toward zero: Scale 1 gives 52 and 32, Scale 0.75 gives 39 and 24, Scale
            // 1.1 gives 57 and 35.
            int buttonSize = (int)(ButtonOverlay.BUTTON_SIZE * _buttonScale);
            int secondOffset = (int)(ButtonOverlay.SECOND_LEVEL_X_OFFSET * _buttonScale);

            Texture2D sprite;

            // Deferred mode draws in call order, so each label's shadow stays under its text; the
            // matrix scales every position, icon and glyph from base size to viewport size.
            _spriteBatch.Begin(SpriteSortMode.Deferred,
                                BlendState.AlphaBlend,
                                null,
                                null,
                                null,
                                null,
                                _mtxSpriteScale);


            // Y and X are on the left, B and A are on the right
            // Y and B sit one level above X and A
            // draws the left side first, then the right side, each top to bottom

            if(!String.IsNullOrEmpty(_strButtonY))
            {
                // Worked at Scale 1 with zero CornerOffsets: X = 32 + 100 = 132 and Y = base
                // height - 104 - 60, which is two slots above the bottom margin.
                _spritePos.X = secondOffset + TV_SCREEN_OFFSET_X + _cornerOffsets.X;
                _spritePos.Y = DEFAULT_SCREEN_SIZE.Y - 2 * buttonSize - TV_SCREEN_OFFSET_Y - _cornerOffsets.Y;
           
                sprite = _texButtonY;

                _spriteBatch.Draw(sprite, _spritePos, null, _fontColor, 0f, Vector2.Zero, _buttonScale, SpriteEffects.None, 0f);
           
                // The label begins one slot plus 8 right of the icon, here 132 + 52 + 8 = 192.
                _spritePos.X += buttonSize + ButtonOverlay.TEXT_SPACING;
                _spritePos.Y += _textYOffset;

                // draw shadow
                _spriteBatch.DrawString(_font, _strButtonY, _spritePos, ButtonOverlay.TEXT_SHADOW_COLOR);

                // shift everything to top-left corner by TEXT_SHADOW_OFFSET
                _spritePos.X -= ButtonOverlay.TEXT_SHADOW_OFFSET;
                _spritePos.Y -= ButtonOverlay.TEXT_SHADOW_OFFSET;

                // draw string
                _spriteBatch.DrawString(_font, _strButtonY, _spritePos, _fontColor);
            }

            if(!String.IsNullOrEmpty(_strButtonX))
            {
                _spritePos.X = ButtonOverlay.TV_SCREEN_OFFSET_X + _cornerOffsets.X;
                // One slot above the bottom margin: at Scale 1, Y = base height - 52 - 60, and X
                // sits on the margin at 100.
                _spritePos.Y = DEFAULT_SCREEN_SIZE.Y - buttonSize - ButtonOverlay.TV_SCREEN_OFFSET_Y - _cornerOffsets.Y;
           
                sprite = _texButtonX;

                _spriteBatch.Draw(sprite, _spritePos, null, _fontColor, 0f, Vector2.Zero, _buttonScale, SpriteEffects.None, 0f);
           
                _spritePos.X += buttonSize + ButtonOverlay.TEXT_SPACING;
                _spritePos.Y += _textYOffset;

                // draw shadow
                _spriteBatch.DrawString(_font, _strButtonX, _spritePos, ButtonOverlay.TEXT_SHADOW_COLOR);

                // shift everything to top-left corner by TEXT_SHADOW_OFFSET
                _spritePos.X -= ButtonOverlay.TEXT_SHADOW_OFFSET;
                _spritePos.Y -= ButtonOverlay.TEXT_SHADOW_OFFSET;

                // draw string
                _spriteBatch.DrawString(_font, _strButtonX, _spritePos, _fontColor);
            }

            if (!String.IsNullOrEmpty(_strButtonB))
            {
                // Mirror of Y: at Scale 1, X = base width - 52 - 32 - 100, so the icon's right
                // edge is 132 from the right side.
                _spritePos.X = DEFAULT_SCREEN_SIZE.X - buttonSize - secondOffset - ButtonOverlay.TV_SCREEN_OFFSET_X - _cornerOffsets.X;
                _spritePos.Y = DEFAULT_SCREEN_SIZE.Y - 2 * buttonSize - ButtonOverlay.TV_SCREEN_OFFSET_Y - _cornerOffsets.Y;

                sprite = _texButtonB;
                _spriteBatch.Draw(sprite, _spritePos, null, _fontColor, 0f, Vector2.Zero, _buttonScale, SpriteEffects.None, 0f);

                // calculate text size

                Vector2 textSize = _font.MeasureString(_strButtonB);

                // Right-side labels end 8 left of the icon; a 90-wide label starts textSize.X + 8
                // = 98 left of the icon's left edge.
                _spritePos.X   -= textSize.X + ButtonOverlay.TEXT_SPACING;
                _spritePos.Y   += _textYOffset;

                // draw shadow text first
                _spriteBatch.DrawString(_font, _strButtonB, _spritePos, ButtonOverlay.TEXT_SHADOW_COLOR);

                // shift everything to top-left corner by TEXT_SHADOW_OFFSET
                _spritePos.X -= ButtonOverlay.TEXT_SHADOW_OFFSET;
                _spritePos.Y -= ButtonOverlay.TEXT_SHADOW_OFFSET;

                // draw normal text
                _spriteBatch.DrawString(_font, _strButtonB, _spritePos, _fontColor);
            }

            if(!String.IsNullOrEmpty(_strButtonA))
            {
                // The icon's right edge sits on the margin: at Scale 1, X = base width - 52 - 100.
                _spritePos.X = DEFAULT_SCREEN_SIZE.X - buttonSize - ButtonOverlay.TV_SCREEN_OFFSET_X - _cornerOffsets.X;
                _spritePos.Y = DEFAULT_SCREEN_SIZE.Y - buttonSize - ButtonOverlay.TV_SCREEN_OFFSET_Y - _cornerOffsets.Y;

                sprite = _texButtonA;
                _spriteBatch.Draw(sprite, _spritePos, null, _fontColor, 0f, Vector2.Zero, _buttonScale, SpriteEffects.None, 0f);

                // calculate text size

                Vector2 textSize = _font.MeasureString(_strButtonA);

                _spritePos.X   -= textSize.X + ButtonOverlay.TEXT_SPACING;
                _spritePos.Y   += _textYOffset;

                // draw shadow text first
                _spriteBatch.DrawString(_font, _strButtonA, _spritePos, ButtonOverlay.TEXT_SHADOW_COLOR);

                // shift everything to top-left corner by TEXT_SHADOW_OFFSET
                _spritePos.X -= ButtonOverlay.TEXT_SHADOW_OFFSET;
                _spritePos.Y -= ButtonOverlay.TEXT_SHADOW_OFFSET;

                // draw normal text
                _spriteBatch.DrawString(_font, _strButtonA, _spritePos, _fontColor);
            }

            // START button
            if (!StringHelper.isEmpty(_strButtonStart))
            {
                // Centers icon, gap and label as one group: with a 64-wide texture and a 100-wide
                // label at Scale 1 the group spans 172, so it starts 86 left of center.
                _spritePos.X = DEFAULT_SCREEN_SIZE.X / 2f - (_texButtonStart.Width + _font.MeasureString(_strButtonStart).X + ButtonOverlay.TEXT_SPACING) / 2f;
                // Start shares the lower row with X and A.
                _spritePos.Y = DEFAULT_SCREEN_SIZE.Y - buttonSize - ButtonOverlay.TV_SCREEN_OFFSET_Y - _cornerOffsets.Y;

                _spriteBatch.Draw(_texButtonStart, _spritePos, null, _fontColor, 0f, Vector2.Zero, _buttonScale, SpriteEffects.None, 0f);

                // add button width

                _spritePos.X += _texButtonStart.Width * _buttonScale + ButtonOverlay.TEXT_SPACING;
                _spritePos.Y   += _textYOffset;

                // draw shadow text first
                _spriteBatch.DrawString(_font, _strButtonStart, _spritePos, ButtonOverlay.TEXT_SHADOW_COLOR);

                // shift everything to top-left corner by TEXT_SHADOW_OFFSET
                _spritePos.X -= ButtonOverlay.TEXT_SHADOW_OFFSET;
                _spritePos.Y -= ButtonOverlay.TEXT_SHADOW_OFFSET;

                // draw normal text
                _spriteBatch.DrawString(_font, _strButtonStart, _spritePos, _fontColor);

            }

            // BACK button
            if (!StringHelper.isEmpty(_strButtonBack))
            {
                // Centered the same way as Start.
                _spritePos.X = DEFAULT_SCREEN_SIZE.X / 2f - (_texButtonBack.Width + _font.MeasureString(_strButtonBack).X + ButtonOverlay.TEXT_SPACING) / 2f;
                // Back shares the upper row with Y and B.
                _spritePos.Y = DEFAULT_SCREEN_SIZE.Y - 2 * buttonSize - ButtonOverlay.TV_SCREEN_OFFSET_Y - _cornerOffsets.Y;

                _spriteBatch.Draw(_texButtonBack, _spritePos, null, _fontColor, 0f, Vector2.Zero, _buttonScale, SpriteEffects.None, 0f);

                // add button width

                _spritePos.X += _texButtonBack.Width * _buttonScale + ButtonOverlay.TEXT_SPACING;
                _spritePos.Y   += _textYOffset;

                // draw shadow text first
                _spriteBatch.DrawString(_font, _strButtonBack, _spritePos, ButtonOverlay.TEXT_SHADOW_COLOR);

                // shift everything to top-left corner by TEXT_SHADOW_OFFSET
                _spritePos.X -= ButtonOverlay.TEXT_SHADOW_OFFSET;
                _spritePos.Y -= ButtonOverlay.TEXT_SHADOW_OFFSET;

                // draw normal text
                _spriteBatch.DrawString(_font, _strButtonBack, _spritePos, _fontColor);
            }

            _spriteBatch.End();
        }

        /// <summary>
        /// Stacks the visible buttons in one column; hidden ones take no row, so the rows below
        /// close up.
        /// </summary>
        public void drawCenter()
        {
            // Same truncation as in drawCorners; only the slot size is needed here.
            int buttonSize = (int)(ButtonOverlay.BUTTON_SIZE * _buttonScale);

            _spriteBatch.Begin(SpriteSortMode.Deferred,
                                BlendState.AlphaBlend,
                                null,
                                null,
                                null,
                                null,
                                _mtxSpriteScale);

           // The first row starts 60 below vertical center, and each visible button then moves Y
           // down.
           _spritePos.Y = DEFAULT_SCREEN_SIZE.Y / 2f + CENTER_Y_OFFSET;

            Texture2D sprite;

            // each one draws under the other one

            if(!StringHelper.isEmpty(_strButtonA))
            {
                // Every row resets X to 150 left of center, so all icons line up in one column.
                _spritePos.X = DEFAULT_SCREEN_SIZE.X / 2f - CENTER_X_OFFSET;

                sprite = _texButtonA;
                _spriteBatch.Draw(sprite, _spritePos, null, _fontColor, 0f, Vector2.Zero, this._buttonScale, SpriteEffects.None, 0f);
           
                _spritePos.X += buttonSize + ButtonOverlay.TEXT_SPACING;
                _spritePos.Y += _textYOffset;

                // draw shadow
                _spriteBatch.DrawString(_font, _strButtonA, _spritePos, ButtonOverlay.TEXT_SHADOW_COLOR);

                // shift everything to top-left corner by TEXT_SHADOW_OFFSET
                _spritePos.X -= ButtonOverlay.TEXT_SHADOW_OFFSET;
                _spritePos.Y -= ButtonOverlay.TEXT_SHADOW_OFFSET;

                // draw string
                _spriteBatch.DrawString(_font, _strButtonA, _spritePos, _fontColor);
           
                // The net step between rows is slot + 8 + TextYOffset - 2, since Y already carries
                // the text offset and the shadow shift: at Scale 1 with TextYOffset 0 that is 58.
                _spritePos.Y += buttonSize + ButtonOverlay.TEXT_SPACING;
            }
        
            if(!StringHelper.isEmpty(_strButtonB))
            {
                _spritePos.X = DEFAULT_SCREEN_SIZE.X / 2f - CENTER_X_OFFSET;

                sprite = _texButtonB;
                _spriteBatch.Draw(sprite, _spritePos, null, _fontColor, 0f, Vector2.Zero, this._buttonScale, SpriteEffects.None, 0f);
           
                _spritePos.X += buttonSize + ButtonOverlay.TEXT_SPACING;
                _spritePos.Y += _textYOffset;

                // draw shadow
                _spriteBatch.DrawString(_font, _strButtonB, _spritePos, ButtonOverlay.TEXT_SHADOW_COLOR);

                // shift everything to top-left corner by TEXT_SHADOW_OFFSET
                _spritePos.X -= ButtonOverlay.TEXT_SHADOW_OFFSET;
                _spritePos.Y -= ButtonOverlay.TEXT_SHADOW_OFFSET;

                // draw string
                _spriteBatch.DrawString(_font, _strButtonB, _spritePos, _fontColor);
           
                _spritePos.Y += buttonSize + ButtonOverlay.TEXT_SPACING;
            }

            if(!StringHelper.isEmpty(_strButtonX))
            {
                _spritePos.X = DEFAULT_SCREEN_SIZE.X / 2f - CENTER_X_OFFSET;

                sprite = _texButtonX;
                _spriteBatch.Draw(sprite, _spritePos, null, _fontColor, 0f, Vector2.Zero, this._buttonScale, SpriteEffects.None, 0f);
           
                _spritePos.X += buttonSize + ButtonOverlay.TEXT_SPACING;
                _spritePos.Y += _textYOffset;

                // draw shadow
                _spriteBatch.DrawString(_font, _strButtonX, _spritePos, ButtonOverlay.TEXT_SHADOW_COLOR);

                // shift everything to top-left corner by TEXT_SHADOW_OFFSET
                _spritePos.X -= ButtonOverlay.TEXT_SHADOW_OFFSET;
                _spritePos.Y -= ButtonOverlay.TEXT_SHADOW_OFFSET;

                // draw string
                _spriteBatch.DrawString(_font, _strButtonX, _spritePos, _fontColor);
           
                _spritePos.Y += buttonSize + ButtonOverlay.TEXT_SPACING;
            }

            if(!StringHelper.isEmpty(_strButtonY))
            {
                _spritePos.X = DEFAULT_SCREEN_SIZE.X / 2f - CENTER_X_OFFSET;

                sprite = _texButtonY;
                _spriteBatch.Draw(sprite, _spritePos, null, _fontColor, 0f, Vector2.Zero, this._buttonScale, SpriteEffects.None, 0f);
           
                _spritePos.X += buttonSize + ButtonOverlay.TEXT_SPACING;
                _spritePos.Y += _textYOffset;

                // draw shadow
                _spriteBatch.DrawString(_font, _strButtonY, _spritePos, ButtonOverlay.TEXT_SHADOW_COLOR);

                // shift everything to top-left corner by TEXT_SHADOW_OFFSET
                _spritePos.X -= ButtonOverlay.TEXT_SHADOW_OFFSET;
                _spritePos.Y -= ButtonOverlay.TEXT_SHADOW_OFFSET;

                // draw string
                _spriteBatch.DrawString(_font, _strButtonY, _spritePos, _fontColor);
           
                _spritePos.Y += buttonSize + ButtonOverlay.TEXT_SPACING;
            }

            // Back comes before Start in this column, the reverse of drawCorners.
            if(!StringHelper.isEmpty(_strButtonBack))
            {
                _spritePos.X = DEFAULT_SCREEN_SIZE.X / 2f - CENTER_X_OFFSET;

                sprite = _texButtonBack;
                _spriteBatch.Draw(sprite, _spritePos, null, _fontColor, 0f, Vector2.Zero, this._buttonScale, SpriteEffects.None, 0f);
           
                _spritePos.X += buttonSize + ButtonOverlay.TEXT_SPACING;
                _spritePos.Y += _textYOffset;

                // draw shadow
                _spriteBatch.DrawString(_font, _strButtonBack, _spritePos, ButtonOverlay.TEXT_SHADOW_COLOR);

                // shift everything to top-left corner by TEXT_SHADOW_OFFSET
                _spritePos.X -= ButtonOverlay.TEXT_SHADOW_OFFSET;
                _spritePos.Y -= ButtonOverlay.TEXT_SHADOW_OFFSET;

                // draw string
                _spriteBatch.DrawString(_font, _strButtonBack, _spritePos, _fontColor);
           
                _spritePos.Y += buttonSize + ButtonOverlay.TEXT_SPACING;
            }

            if(!StringHelper.isEmpty(_strButtonStart))
            {
                // Label X uses the slot size, not the Start texture's width as in drawCorners.
                _spritePos.X = DEFAULT_SCREEN_SIZE.X / 2f - CENTER_X_OFFSET;

                sprite = _texButtonStart;
                _spriteBatch.Draw(sprite, _spritePos, null, _fontColor, 0f, Vector2.Zero, this._buttonScale, SpriteEffects.None, 0f);
           
                _spritePos.X += buttonSize + ButtonOverlay.TEXT_SPACING;
                _spritePos.Y += _textYOffset;

                // draw shadow
                _spriteBatch.DrawString(_font, _strButtonStart, _spritePos, ButtonOverlay.TEXT_SHADOW_COLOR);

                // shift everything to top-left corner by TEXT_SHADOW_OFFSET
                _spritePos.X -= ButtonOverlay.TEXT_SHADOW_OFFSET;
                _spritePos.Y -= ButtonOverlay.TEXT_SHADOW_OFFSET;

                // draw string
                _spriteBatch.DrawString(_font, _strButtonStart, _spritePos, _fontColor);
           
                _spritePos.Y += buttonSize + ButtonOverlay.TEXT_SPACING;
            }

            _spriteBatch.End();
        }
    }
}
