/*
 * Builds a per-player 512x512 uniform texture. It copies the team's base or goalie uniform, then
 * pastes face, arm and leg, and facial-hair sprites chosen by the player's style. Last, it renders
 * the upper-cased last name and the jersey number into temporary render targets with SpriteBatch
 * at half scale and copies them onto the texture. A lazily created single instance holds the
 * lettering font, the half-scale matrix and a dictionary of number fonts, all loaded in its
 * constructor. Each number font is a sprite sheet of digits located by their right-edge
 * x-coordinates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PlatformUtil;

using Quickball.GameObjects;
using Quickball.FieldObjects.PlayerObjects;

namespace Quickball.GameObjects
{
    public class UniformGenerator
    {
        /// <summary>
        /// Used when a team's number font name is null or empty, and also the key of the first
        /// dictionary entry.
        /// </summary>
        private const string DEFAULT_NUMBERING_FONT = "college";
        private static readonly Point ARM_POINT = new Point(0, 287);
        private static readonly Point LEG_POINT = new Point(135, 331);
        private static readonly Point FACE_POINT = new Point(255, 332);
        /// <summary>
        /// Beard and moustache anchors are relative to FACE_POINT and get added to it when pasted;
        /// a beard lands at (73+255, 101+332) = (328, 433).
        /// </summary>
        private static readonly Point BEARD_POINT = new Point(104 - 31, 143 - 42);
        private static readonly Point MOUSTACHE_POINT = new Point(137 - 32, 158 - 42);
        private const int PLAYER_TEXTURE_WIDTH = 512;
        private const int PLAYER_TEXTURE_HEIGHT = 512;
        /// <summary>
        /// Horizontal center for both name and number. SpriteBatch draws at half scale, so visible
        /// content is half its render target's width, and each copy is placed at CENTER_X minus a
        /// quarter of that width.
        /// </summary>
        private const int CENTER_X = 390;
        private const int NAME_CENTER_Y = 115;
        private const int NUMBER_CENTER_Y = 160;
        /// <summary>
        /// Added after the number's vertical placement is derived from half the font's YPos minus
        /// half its height.
        /// </summary>
        private const int NUMBER_Y_OFFSET = 24;
        /// <summary>
        /// Shadow displacement in SpriteBatch coordinates; the 0.5 scale matrix halves it on the
        /// finished texture.
        /// </summary>
        private const int NUMBER_SHADOW_OFFSET = 5;
        /// <summary>
        /// Fraction of each channel's remaining distance to 255 that getBrighterColor adds.
        /// </summary>
        private const float BRIGHTER_FACTOR = 0.4f;

        private static UniformGenerator _instance;
        /// <summary>
        /// Number fonts by name. Fill glyphs come from the row at y=Height and trim glyphs from the
        /// row at y=0. Digits run left to right, and EndPoints[d] is digit d's right edge.
        /// </summary>
        private Dictionary<string, UniformNumberData> _numberDataDictionary;
        private SpriteFont _fontLettering;
        private PresentationParameters _pp;
        private Matrix _scale;

        /// <summary>
        /// Needs QuickballGame's Content and GraphicsDevice ready, since it loads the lettering
        /// font and every number sprite sheet here.
        /// </summary>
        private UniformGenerator()
        {
            _fontLettering = QuickballGame.getInstance().Content.Load<SpriteFont>("Lettering");

            _pp = QuickballGame.getInstance().GraphicsDevice.PresentationParameters;
            
            _numberDataDictionary = new Dictionary<string, UniformNumberData>();

            // Dictionary.Add throws on a duplicate key, so each font name can be registered only
            // once.
            _numberDataDictionary.Add(DEFAULT_NUMBERING_FONT, new UniformNumberData(82, new int[] { 50, 88, 140, 193, 245, 297, 349, 401, 453, 505 }, true, 1.3f, 230, QuickballGame.getInstance().Content.Load<Texture2D>("sprites/numbers/nf_" + DEFAULT_NUMBERING_FONT)));
            _numberDataDictionary.Add("planet_benson", new UniformNumberData(108, new int[] { 82, 136, 215, 296, 388, 466, 543, 624, 724, 819 }, true, 1.0f, 244, QuickballGame.getInstance().Content.Load<Texture2D>("sprites/numbers/nf_planet_benson")));
            _numberDataDictionary.Add("thwack", new UniformNumberData(104, new int[] { 94, 130, 195, 271, 343, 405, 481, 539, 608, 679 }, true, 1.0f, 240, QuickballGame.getInstance().Content.Load<Texture2D>("sprites/numbers/nf_thwack")));
            _numberDataDictionary.Add("olde_english", new UniformNumberData(76, new int[] { 47, 83, 133, 180, 232, 279, 330, 377, 428, 478 }, false, 1.32f, 230, QuickballGame.getInstance().Content.Load<Texture2D>("sprites/numbers/nf_olde_english")));
            _numberDataDictionary.Add("zyphite", new UniformNumberData(96, new int[] { 72, 111, 184, 256, 329, 401, 474, 546, 617, 690 }, true, 1.1f, 244, QuickballGame.getInstance().Content.Load<Texture2D>("sprites/numbers/nf_zyphite")));
            _numberDataDictionary.Add("nightmare", new UniformNumberData(92, new int[] { 44, 84, 129, 176, 224, 271, 318, 364, 411, 456 }, true, 1.2f, 234, QuickballGame.getInstance().Content.Load<Texture2D>("sprites/numbers/nf_nightmare")));
            _numberDataDictionary.Add("roman_caps", new UniformNumberData(96, new int[] { 64, 103, 182, 245, 335, 409, 466, 525, 578, 633 }, true, 1.0f, 240, QuickballGame.getInstance().Content.Load<Texture2D>("sprites/numbers/nf_roman_caps")));
            _numberDataDictionary.Add("forgotten", new UniformNumberData(96, new int[] { 60, 96, 156, 217, 277, 338, 399, 456, 516, 576 }, true, 1.0f, 240, QuickballGame.getInstance().Content.Load<Texture2D>("sprites/numbers/nf_forgotten")));

            // Halves x and y in every SpriteBatch pass of getUniformTexture, while render targets
            // are sized at full scale; this is why placements divide widths by 4.
            _scale = Matrix.CreateScale(0.5f, 0.5f, 1);
        }

        /// <summary>
        /// The first call builds the instance and pays all content loading; later calls return that
        /// same object.
        /// </summary>
        public static UniformGenerator getInstance()
        {
            if (_instance == null)
            {
                _instance = new UniformGenerator();
            }

            return _instance;
        }

        /// <summary>
        /// Sums absolute RGB differences and ignores alpha; (200,0,0) against (150,30,20) gives
        /// 50+30+20 = 100, under 120, so they count as similar.
        /// </summary>
        public static bool areColorsSimilar(Color color1, Color color2)
        {
            int dif = Math.Abs(color1.R - color2.R) + Math.Abs(color1.G - color2.G) + Math.Abs(color1.B - color2.B);

            return dif < 120;
        }

        /// <summary>
        /// Moves each channel 40% of the way toward 255, truncating through the byte casts: R=100
        /// gives (155*0.4)=62, so 162. Source alpha is not carried into the result.
        /// </summary>
        public static Color getBrighterColor(Color srcColor)
        {
            Color brighter = new Color((byte)((255 - srcColor.R) * BRIGHTER_FACTOR), (byte)((255 - srcColor.G) * BRIGHTER_FACTOR), (byte)((255 - srcColor.B) * BRIGHTER_FACTOR));

            return new Color((byte)(srcColor.R + brighter.R), (byte)(srcColor.G + brighter.G), (byte)(srcColor.B + brighter.B));
        }

        /// <summary>
        /// Light hair maps to blond and redhead to red; every other style, bald and non-white
        /// styles included, gets the dark variant. The moustache and goatee pickers below follow
        /// the same mapping.
        /// </summary>
        private Texture2D getBeardTexture(PlayerInfo info, GameSprites sprites)
        {
            if (info.Style == UniformStyle.WHITESKIN_LIGHTHAIR)
            {
                return sprites.BeardBlond;
            }
            else if (info.Style == UniformStyle.WHITESKIN_REDHEAD)
            {
                return sprites.BeardRed;
            }
            else
            {
                return sprites.BeardDark;
            }
        }

        private Texture2D getMoustacheTexture(PlayerInfo info, GameSprites sprites)
        {
            if (info.Style == UniformStyle.WHITESKIN_LIGHTHAIR)
            {
                return sprites.MoustacheBlond;
            }
            else if (info.Style == UniformStyle.WHITESKIN_REDHEAD)
            {
                return sprites.MoustacheRed;
            }
            else
            {
                return sprites.MoustacheDark;
            }
        }

        private Texture2D getGoateeTexture(PlayerInfo info, GameSprites sprites)
        {
            if (info.Style == UniformStyle.WHITESKIN_LIGHTHAIR)
            {
                return sprites.GoateeBlond;
            }
            else if (info.Style == UniformStyle.WHITESKIN_REDHEAD)
            {
                return sprites.GoateeRed;
            }
            else
            {
                return sprites.GoateeDark;
            }
        }

        /// <summary>
        /// Composites in this order: base uniform, face, arms and legs, facial hair, name, number.
        /// Throws InvalidOperationException when the team names a font that is not in the
        /// dictionary.
        /// </summary>
        public Texture2D getUniformTexture(Team team, PlayerInfo info, bool homeTeam, bool useGoalieTexture)
        {
            UniformNumberData numberData;

            string font = team.NumberFontName;

            if (string.IsNullOrEmpty(font))
            {
                font = DEFAULT_NUMBERING_FONT;
            }

            if (!_numberDataDictionary.TryGetValue(font, out numberData))
            {
                throw new InvalidOperationException("Invalid Numbering Font Name.");
            }
            
            Texture2D numberSpriteSheet = numberData.Texture;
            

            // Each call creates a new texture that the caller takes over, and two render targets
            // that are released before returning. None is cached here.
            Texture2D uniformTexture = new Texture2D(QuickballGame.getInstance().GraphicsDevice, PLAYER_TEXTURE_WIDTH, PLAYER_TEXTURE_HEIGHT, false, SurfaceFormat.Color);

            Texture2D uniformSource;

            // The goalie sheet at index 8 needs both base position 0 and useGoalieTexture. The
            // name and number colors below test useGoalieTexture alone.
            if (info.BasePosition == 0 && useGoalieTexture == true)
            {
                uniformSource = team.Textures[8];
            }
            else
            {
                uniformSource = team.Textures[0];
            }

            GraphicsUtil.copyTextureSimple(uniformSource, uniformTexture);

            GraphicsDevice gd = QuickballGame.getInstance().GraphicsDevice;
            GameSprites sprites = QuickballGame.getInstance().GameInstance.Sprites;

            // Styles not matched below leave this null, so no face is pasted and the base
            // uniform's face area stays as copied.
            Texture2D faceTexture = null;

            if (info.Style == UniformStyle.WHITESKIN_LIGHTHAIR)
            {
                faceTexture = sprites.FaceWhiteskinBlond;
            }
            else if (info.Style == UniformStyle.WHITESKIN_BALD)
            {
                faceTexture = sprites.FaceWhiteskinBald;
            }
            else if (info.Style == UniformStyle.WHITESKIN_REDHEAD)
            {
                faceTexture = sprites.FaceWhiteskinRedhead;
            }
            else if (info.Style == UniformStyle.WHITESKIN_BROWNHAIR)
            {
                faceTexture = sprites.FaceWhiteskinBrown;
            }
            else if (info.Style == UniformStyle.BLACKSKIN_HAIR)
            {
                faceTexture = sprites.FaceBlackskinHair;
            }
            else if (info.Style == UniformStyle.BLACKSKIN_BALD)
            {
                faceTexture = sprites.FaceBlackskinBald;
            }
            else if (info.Style == UniformStyle.BROWNSKIN)
            {
                faceTexture = sprites.FaceBrownskin;
            }

            if (faceTexture != null)
            {
                GraphicsUtil.copyTexture(faceTexture, uniformTexture, new Rectangle(0, 0, faceTexture.Width, faceTexture.Height), FACE_POINT);
            }

            Texture2D armTexture = null;
            Texture2D legTexture = null;

            // Only brown and black skin styles replace the arm and leg areas; all other styles
            // keep the base uniform's pixels there.
            if (info.Style == UniformStyle.BROWNSKIN)
            {
                armTexture = sprites.ArmBrown;
                legTexture = sprites.LegBrown;
            }
            else if (info.Style == UniformStyle.BLACKSKIN_BALD || info.Style == UniformStyle.BLACKSKIN_HAIR)
            {
                armTexture = sprites.ArmBlack;
                legTexture = sprites.LegBlack;
            }

            // legTexture is set whenever armTexture is, so checking the arm alone covers both
            // copies.
            if (armTexture != null)
            {
                GraphicsUtil.copyTexture(armTexture, uniformTexture, new Rectangle(0, 0, armTexture.Width, armTexture.Height), ARM_POINT);
                GraphicsUtil.copyTexture(legTexture, uniformTexture, new Rectangle(0, 0, legTexture.Width, legTexture.Height), LEG_POINT);
            }

            

            SpriteBatch sb = QuickballGame.getInstance().SpriteBatch;

            // A beard excludes moustache and goatee. Without a beard, either or both may be drawn,
            // and both use the moustache anchor.
            if (info.Beard)
            {
                Texture2D beard = getBeardTexture(info, sprites);
                GraphicsUtil.copyTexture(beard, uniformTexture, new Rectangle(0, 0, beard.Width, beard.Height), new Point(BEARD_POINT.X + FACE_POINT.X, BEARD_POINT.Y + FACE_POINT.Y));
            }
            else
            {
                if (info.Moustache)
                {
                    Texture2D moustache = getMoustacheTexture(info, sprites);
                    GraphicsUtil.copyTexture(moustache, uniformTexture, new Rectangle(0, 0, moustache.Width,moustache.Height), new Point(MOUSTACHE_POINT.X + FACE_POINT.X, MOUSTACHE_POINT.Y + FACE_POINT.Y));
                }

                if (info.Goatee)
                {
                    Texture2D goatee = getGoateeTexture(info, sprites);
                    GraphicsUtil.copyTexture(goatee, uniformTexture, new Rectangle(0, 0, goatee.Width, goatee.Height), new Point(MOUSTACHE_POINT.X + FACE_POINT.X, MOUSTACHE_POINT.Y + FACE_POINT.Y));
                }
            }

            

            StringBuilder nameBuilder;

            nameBuilder = new StringBuilder(info.LastName.ToUpper());

            // Turns a leading "MC" into "Mc", so "MCDONALD" becomes "McDONALD". The length check
            // keeps single-letter names from indexing past the end.
            if (nameBuilder.Length > 1 && nameBuilder[0] == 'M' && nameBuilder[1] == 'C')
            {
                nameBuilder[1] = 'c';
            }

            string name = nameBuilder.ToString();

            // Measured at full font size; the render target gets this size, but the half-scale
            // draw fills only its top-left quarter.
            Vector2 nameSize = _fontLettering.MeasureString(name);

            RenderTarget2D nameTex = new RenderTarget2D(gd, (int)nameSize.X, (int)nameSize.Y, false, SurfaceFormat.Color, gd.PresentationParameters.DepthStencilFormat);

            // The target must be bound before Clear and drawing, and unbound with
            // SetRenderTarget(null) before it is read as a texture for the copy.
            gd.SetRenderTarget(nameTex);

            Color primaryColor;
            // Alpha 0 here means no trim: trim draws run only when a branch below assigns a color
            // with nonzero alpha.
            Color shadowColor = new Color(0, 0, 0, 0);

            // Goalie styling takes precedence over home and away: team primary color with white
            // trim.
            if (useGoalieTexture)
            {
                primaryColor = team.PrimaryColor;
                shadowColor = Color.White;
            }
            else if (homeTeam)
            {
                if (team.HomeNumberColor == ColorType.PRIMARY || useGoalieTexture)
                {
                    primaryColor = team.PrimaryColor;
                }
                else if (team.HomeNumberColor == ColorType.SECONDARY)
                {
                    primaryColor = team.SecondaryColor;
                }
                else
                {
                    primaryColor = Color.White;
                }

                if (team.HomeNumberTrimColor == ColorType.PRIMARY)
                {
                    shadowColor = team.PrimaryColor;
                }
                else if (team.HomeNumberTrimColor == ColorType.SECONDARY)
                {
                    shadowColor = team.SecondaryColor;
                }
                else if (team.HomeNumberTrimColor == ColorType.WHITE)
                {
                    shadowColor = Color.White;
                }
            }
            else
            {
                if (team.AwayNumberColor == ColorType.PRIMARY || useGoalieTexture)
                {
                    primaryColor = team.PrimaryColor;
                }
                else if (team.AwayNumberColor == ColorType.SECONDARY)
                {
                    primaryColor = team.SecondaryColor;
                }
                else
                {
                    primaryColor = Color.White;
                }

                if (team.AwayNumberTrimColor == ColorType.PRIMARY)
                {
                    shadowColor = team.PrimaryColor;
                }
                else if (team.AwayNumberTrimColor == ColorType.SECONDARY)
                {
                    shadowColor = team.SecondaryColor;
                }
                else if (team.AwayNumberTrimColor == ColorType.WHITE)
                {
                    shadowColor = Color.White;
                }
            }

            // Clears to transparent so only glyph pixels carry alpha.
            gd.Clear(new Color(255, 255, 255, 0));

            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _scale);

            sb.DrawString(_fontLettering, name, Vector2.Zero, primaryColor);

            sb.End();

            gd.SetRenderTarget(null);
            Texture2D uniformName = nameTex;


            // For a name measured 200 wide, x = 390 - 50 = 340, and the 100-pixel drawn text spans
            // 340 to 440, centered on CENTER_X. The top sits at NAME_CENTER_Y minus the full
            // measured height.
            GraphicsUtil.copyTexture(uniformName, uniformTexture, new Rectangle(0, 0, (int)nameSize.X, (int)nameSize.Y), new Point(CENTER_X - (int)nameSize.X / 4, NAME_CENTER_Y - (int)nameSize.Y));
            // Disposed only after copyTexture has read it.
            nameTex.Dispose();

            int destWidth = 0;
            bool hasTensDigit = false;

            // Number must be 0 to 99. EndPoints has ten entries, so a tens digit of 10 or more, or
            // a negative number, indexes outside it and throws.
            if (info.Number >= 10)
            {
                destWidth += numberData.EndPoints[info.Number / 10] - numberData.EndPoints[info.Number / 10 - 1];
                hasTensDigit = true;
            }

            // For 23 with the default font, the tens digit is 140-88 = 52 wide and the units digit
            // 193-140 = 53, so the total is 105. A units digit of 0 spans 0 to EndPoints[0].
            destWidth += info.Number % 10 == 0 ? numberData.EndPoints[0] : numberData.EndPoints[info.Number % 10] - numberData.EndPoints[info.Number % 10 - 1];

            // Continuing, (int)(105*1.3) = 136; the height becomes (int)(82*1.3) = 106.
            destWidth = (int)(destWidth * numberData.Scale);

            // Sized at full scale; after the 0.5 matrix the digits fill only its left and top
            // halves.
            RenderTarget2D numberTex = new RenderTarget2D(gd, destWidth, (int)(numberData.Height * numberData.Scale), false, SurfaceFormat.Color, gd.PresentationParameters.DepthStencilFormat);

            gd.SetRenderTarget(numberTex);

            gd.Clear(new Color(255, 255, 255, 0));

            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _scale);

            // X where the units digit starts in the number target: the scaled tens width,
            // (int)(52*1.3) = 67 for 23, or 0 when there is no tens digit.
            int offset = 0;
            int width = 0;

            int index = 0;
            int startPoint = 0;

            Rectangle srcRectange;
            Rectangle destRectange;

            if (hasTensDigit)
            {
                index = info.Number / 10;
                width = numberData.EndPoints[index] - numberData.EndPoints[index - 1];
                offset = (int)(width * numberData.Scale);
                srcRectange = new Rectangle(numberData.EndPoints[index - 1], numberData.Height, width, numberData.Height);
                destRectange = new Rectangle(0, 0, (int)(width * numberData.Scale), (int)(numberData.Height * numberData.Scale));

                // With TrimShadow, trim is a drop shadow of the fill glyph, drawn first and
                // shifted down-right, so the fill lands on top of it.
                if (shadowColor.A > 0 && team.TrimShadow)
                {
                    destRectange.X += NUMBER_SHADOW_OFFSET;
                    destRectange.Y += NUMBER_SHADOW_OFFSET;

                    sb.Draw(numberSpriteSheet, destRectange, srcRectange, shadowColor);

                    destRectange.X -= NUMBER_SHADOW_OFFSET;
                    destRectange.Y -= NUMBER_SHADOW_OFFSET;
                }

                sb.Draw(numberSpriteSheet, destRectange, srcRectange, primaryColor);

                // Without TrimShadow, trim is the sheet's separate trim row at y=0, drawn over the
                // fill in the same rectangle.
                if (shadowColor.A > 0 && !team.TrimShadow)
                {
                    srcRectange = new Rectangle(numberData.EndPoints[index - 1], 0, width, numberData.Height);

                    sb.Draw(numberSpriteSheet, destRectange, srcRectange, shadowColor);
                }
            }

            index = info.Number % 10;

            // Digit 0 is the first glyph on the sheet, so it starts at x=0 and ends at
            // EndPoints[0].
            if (index == 0)
            {
                width = numberData.EndPoints[index];
                startPoint = 0;
            }
            else
            {
                width = numberData.EndPoints[index] - numberData.EndPoints[index - 1];
                startPoint = numberData.EndPoints[index - 1];
            }

            srcRectange = new Rectangle(startPoint, numberData.Height, width, numberData.Height);
            destRectange = new Rectangle(offset, 0, (int)(width * numberData.Scale), (int)(numberData.Height * numberData.Scale));
            
            if (shadowColor.A > 0 && team.TrimShadow)
            {
                destRectange.X += NUMBER_SHADOW_OFFSET;
                destRectange.Y += NUMBER_SHADOW_OFFSET;

                sb.Draw(numberSpriteSheet, destRectange, srcRectange, shadowColor);

                destRectange.X -= NUMBER_SHADOW_OFFSET;
                destRectange.Y -= NUMBER_SHADOW_OFFSET;
            }

            // Drawn between the optional shadow and the optional trim-row overlay, matching the
            // tens digit's order.
            sb.Draw(numberSpriteSheet, destRectange, srcRectange, primaryColor);

            if (shadowColor.A > 0 && !team.TrimShadow)
            {
                srcRectange = new Rectangle(startPoint, 0, width, numberData.Height);

                sb.Draw(numberSpriteSheet, destRectange, srcRectange, shadowColor);
            }
            
            sb.End();

            gd.SetRenderTarget(null);


            Texture2D number = numberTex;

            // y comes from the font's YPos; for the default font, 230/2 - 82/2 + 24 = 98. x
            // centers the half-scale digits, e.g. 390 - 136/4 = 356.
            GraphicsUtil.copyTexture(number, uniformTexture, new Rectangle(0, 0, destWidth, (int)(numberData.Height * numberData.Scale)), new Point(CENTER_X - destWidth / 4, numberData.YPos / 2 - numberData.Height / 2 + NUMBER_Y_OFFSET));
            // Released only after its pixels have been copied into the uniform texture.
            numberTex.Dispose();

            return uniformTexture;
        }


    }
}
