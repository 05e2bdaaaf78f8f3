/*
 * Shows one page of instructions: a background frame, a block of wrapped text and any number of
 * extra images, all moved together by a single offset. Callers add images with addImage, then call
 * draw each frame. draw makes its SpriteBatch.Draw calls without Begin or End, so it must run
 * inside a batch that the caller has already begun.
 */
using System;
using System.Collections.Generic;
using PlatformUtil.GUI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework;

namespace PlatformUtil.Menu.Screens
{
    public class InstructionsPage
    {
        /// <summary>
        /// Pairs a texture with the rectangle it fills, measured from the top-left of the frame and
        /// not of the screen.
        /// </summary>
        protected class InstructionsImage
        {
            public Texture2D Image;
            public Rectangle Rect;
        }

        protected MultiLineCaption _caption;
        protected List<InstructionsImage> _images;
        protected GUIFrame _bgImage;

        protected SpriteBatch _sb;
        protected Rectangle _frameRect;
        protected MenuScreen _screen;
        protected Game _game;
        protected string _text;
        protected Rectangle _textRect;
        protected SpriteFont _font;

        public InstructionsPage( Game game, MenuScreen screen, SpriteFont font, string text, Rectangle textRect, Rectangle frameRect, GUIFrame bgImage )
        {
            _font = font;
            _game = game;
            _screen = screen;
            _frameRect = frameRect;
            _bgImage = bgImage;
            _text = text;
            _textRect = textRect;
            _images = new List<InstructionsImage>();
        }

        public void addImage( Texture2D image, Rectangle rect )
        {
            InstructionsImage im = new InstructionsImage();
            im.Image = image;
            im.Rect = rect;
            _images.Add( im );
        }

        /// <summary>
        /// The caption is built on the first draw and not in the constructor, because it needs the
        /// screen manager's SpriteBatch.
        /// </summary>
        public void draw( Point offset )
        {
            // Lazy initialization for string binder
            if ( _caption == null )
                _caption = new MultiLineCaption( _game, _screen.ScreenManager.SpriteBatch, _textRect, _font, _text, true );

            _bgImage.draw( offset );
            _caption.draw( offset );

            // Each image moves by both the draw offset and the frame origin, and keeps its size.
            // For example, Rect (10,20) with offset (100,0) and the frame at (50,50) is drawn at
            // (160,70).
            foreach ( InstructionsImage im in _images )
                _screen.ScreenManager.SpriteBatch.Draw( im.Image, new Rectangle( im.Rect.X + offset.X + _frameRect.X, im.Rect.Y + offset.Y + _frameRect.Y, im.Rect.Width, im.Rect.Height ), Color.White );
        }
    }
}
