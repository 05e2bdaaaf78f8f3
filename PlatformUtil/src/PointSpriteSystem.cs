/*
 * Keeps a fixed-size array of coloured vertices and draws it with the "PS_Shader" effect and a
 * named texture, both loaded in the constructor. Callers set positions and colours by index. Draw
 * clears the device to black, then sends the whole array once for each camera as a line list, two
 * vertices per line. Cameras must be assigned before the first Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PlatformUtil
{
    public class PointSpriteSystem : DrawableGameComponent
    {
        private Effect _pointSpritesEffect;
        private VertexPositionColor[] _spriteArray;
        private VertexDeclaration _vertexPosColDecl;
        private ContentManager _content;
        private string _textureName;
        private int _arraySize;
        private Game _game;
        private BaseCamera[] _cameras;

        /// <summary>
        /// Content loads at once, so game.Content must be usable when the component is constructed.
        /// </summary>
        public PointSpriteSystem( Game game, string textureName, int arraySize )
            : base( game )
        {
            _game = game;
            _content = game.Content;
            _textureName = textureName;
            _arraySize = arraySize;
            loadContent();
        }

        /// <summary>
        /// Array.Resize keeps the existing entries up to the new length. Added entries have zero
        /// position and a zero colour, so isVisible reports them as hidden.
        /// </summary>
        public int ArraySize
        {
            get { return _arraySize; }
            set { _arraySize = value; Array.Resize( ref _spriteArray, value ); }
        }

        public BaseCamera[] Cameras
        {
            get { return _cameras; }
            set { _cameras = value; }
        }

        private void loadContent()
        {
            // The effect must expose the parameters "SpriteTexture" and "WVPMatrix", which are set
            // here and in Draw.
            _pointSpritesEffect = _content.Load<Effect>( "PS_Shader" );

            _pointSpritesEffect.Parameters["SpriteTexture"].SetValue( _content.Load<Texture2D>( _textureName ) );

            _spriteArray = new VertexPositionColor[_arraySize];
        }

        /// <summary>
        /// _arraySize is kept equal to the array length by the constructor and by the ArraySize
        /// setter, so this check covers the array.
        /// </summary>
        public void setPosition( int index, float x, float y, float z )
        {
            if ( index < 0 || index >= _arraySize )
                throw new InvalidOperationException( "Invalid Array Index.  Array size: " + _arraySize + ", Index: " + index );
                
            _spriteArray[index].Position.X = x;
            _spriteArray[index].Position.Y = y;
            _spriteArray[index].Position.Z = z;
        }

        /// <summary>
        /// Visibility means only a non-zero alpha. Hidden entries are still sent to the device in
        /// Draw and simply blend to nothing.
        /// </summary>
        public bool isVisible( int index )
        {
            if ( index < 0 || index >= _arraySize )
                throw new InvalidOperationException( "Invalid Array Index.  Array size: " + _arraySize + ", Index: " + index );

            return _spriteArray[index].Color.A > 0;
        }

        public void setColor( int index, Color color )
        {
            if ( index < 0 || index >= _arraySize )
                throw new InvalidOperationException( "Invalid Array Index.  Array size: " + _arraySize + ", Index: " + index );

            _spriteArray[index].Color = color;
        }

        public Color getColor( int index )
        {
            if ( index < 0 || index >= _arraySize )
                throw new InvalidOperationException( "Invalid Array Index.  Array size: " + _arraySize + ", Index: " + index );

            return _spriteArray[index].Color;
        }

        public override void Draw( GameTime gameTime )
        {
            GraphicsDevice device = _game.GraphicsDevice;

            device.Clear( Color.Black );
            device.BlendState = BlendState.AlphaBlend;
            // DepthRead tests against the depth buffer but does not write to it, so overlapping
            // translucent vertices do not hide each other. The state goes back to Default after
            // the loop.
            device.DepthStencilState = DepthStencilState.DepthRead;

            for ( int i = 0; i < _cameras.Length; ++i )
            {
                // The world matrix is the identity, so vertex positions are treated as world
                // coordinates.
                Matrix worldViewProjection = Matrix.Identity * _cameras[i].ViewProjection;
                _pointSpritesEffect.Parameters["WVPMatrix"].SetValue( worldViewProjection );

                foreach ( EffectPass pass in _pointSpritesEffect.CurrentTechnique.Passes )
                {
                    pass.Apply();

                    device.DrawUserPrimitives( PrimitiveType.LineList, _spriteArray, 0, _spriteArray.Length / 2 );
                }
            }

            device.DepthStencilState = DepthStencilState.Default;

            base.Draw( gameTime );
        }
    }
}
