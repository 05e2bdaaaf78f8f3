/*
 * Builds and draws one flat, textured strip on the field: a quad lying at a fixed height in the XZ
 * plane between two 2D points, where each point's Y becomes world Z. The constructor loads the
 * texture and derives the half-width and end extension. It then builds a four-vertex buffer and a
 * six-index buffer once in initGeometry and configures a private BasicEffect in initShader. Draw
 * reuses those buffers every frame, taking World from the base transformation and View and
 * Projection from the running game's camera. updateColor can retint the effect at any time after
 * construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quickball.CameraObjects;
using System;

namespace Quickball.FieldObjects
{
  public class FieldLine : SceneObjectBase
  {
    /// <summary>
    /// Fraction of the half-width added to each end when extraLong is set; e.g. a width of 2 gives
    /// a half-width of 1 and an extension of 0.675 at both ends.
    /// </summary>
    private const float EXTENSION_FACTOR = 0.675f;
    private VertexPositionNormalTexture[] _vertexArray;
    private VertexBuffer _vertexBuffer;
    private IndexBuffer _lineIndexBuffer;
    private BasicEffect _shaderEffect;
    private Texture2D _lineTexture;
    private Vector2 _point1;
    private Vector2 _point2;
    private float _height;
    private float _width;
    private float _extension;
    private bool _extraLong;

    public FieldLine(QuickballGame game, Vector2 point1, Vector2 point2, float height, float width, bool extraLong) : base(game)
    {
      _game = game;
      _lineTexture = _game.Content.Load<Texture2D>("meshes/field/line");
      _point1 = point1;
      _point2 = point2;
      _height = height;
      // Stored as half the width because the geometry offsets each edge by this amount on either
      // side of the centerline.
      _width = width / 2.0f;
      
      // NHL-penalty-line style extension of the top right/left line a bit
      _extension = _width * EXTENSION_FACTOR;
      _extraLong = extraLong;
      initGeometry();
      initShader();
    }

    private void initShader()
    {
      _shaderEffect = new BasicEffect(_game.GraphicsDevice);
      _shaderEffect.Alpha = 1.0f;
      _shaderEffect.DiffuseColor = new Vector3(1, 1, 1);
      _shaderEffect.EmissiveColor = new Vector3(1, 1, 1);

      _shaderEffect.SpecularColor = new Vector3(.75f, .75f, .75f);
      _shaderEffect.SpecularPower = 500;

      _shaderEffect.AmbientLightColor = new Vector3(.75f, .75f, .75f);
      _shaderEffect.LightingEnabled = true;

      _shaderEffect.Texture = _lineTexture;
      _shaderEffect.TextureEnabled = true;
    }

    private void initGeometry()
    {
      // The flag below is true when the segment changes more in X than in Y, e.g. (0,0) to (10,1);
      // that strip runs along X, so its thickness is spread along Z, and otherwise along X.
      Vector2 direction = _point1 - _point2;
      // Determine if it is horizontal or vertical
      bool vertical = Math.Abs(direction.Y) < Math.Abs(direction.X);

      _vertexBuffer = new VertexBuffer(_game.GraphicsDevice, typeof(VertexPositionNormalTexture), 4, BufferUsage.WriteOnly);
      _vertexArray = new VertexPositionNormalTexture[4];
      Vector3 normal = Vector3.Up;
      Vector2 t1,t2,t3,t4;
      if (vertical)
      {
        Vector3 startPos1 = new Vector3(_point1.X, _height, _point1.Y - _width);
        Vector3 startPos2 = new Vector3(_point1.X, _height, _point1.Y + _width);
        Vector3 endPos1 = new Vector3(_point2.X, _height, _point2.Y - _width);
        Vector3 endPos2 = new Vector3(_point2.X, _height, _point2.Y + _width);
        if (_extraLong)
        {
          // Each end is pushed outward, away from the other end, whichever point has the smaller
          // X, so the strip grows by twice the extension in length.
          if (_point1.X < _point2.X)
          {
            startPos1.X -= _extension;
            startPos2.X -= _extension;
            endPos1.X += _extension;
            endPos2.X += _extension;
          } else
          {
            startPos1.X += _extension;
            startPos2.X += _extension;
            endPos1.X -= _extension;
            endPos2.X -= _extension;
          }
        }

        // u runs across the width and v along the length, so the texture's v axis follows the
        // line.
        t1 = new Vector2(0, 0);
        t2 = new Vector2(1, 0);
        t3 = new Vector2(1, 1);
        t4 = new Vector2(0, 1);

        // Vertices go around the quad's perimeter (start edge, then end edge in reverse), so
        // vertices 0 and 2 are opposite corners.
        _vertexArray[0] = new VertexPositionNormalTexture(startPos1, normal, t1);
        _vertexArray[1] = new VertexPositionNormalTexture(startPos2, normal, t2);
        _vertexArray[2] = new VertexPositionNormalTexture(endPos2, normal, t3);
        _vertexArray[3] = new VertexPositionNormalTexture(endPos1, normal, t4);
      }
      else
      {
        Vector3 startPos1 = new Vector3(_point1.X - _width, _height, _point1.Y);
        Vector3 startPos2 = new Vector3(_point1.X + _width, _height, _point1.Y);
        Vector3 endPos1 = new Vector3(_point2.X + _width, _height, _point2.Y);
        Vector3 endPos2 = new Vector3(_point2.X - _width, _height, _point2.Y);
        if (_extraLong)
        {
          if (_point1.Y < _point2.Y)
          {
            startPos1.Z -= _extension;
            endPos2.Z += _extension;
            startPos2.Z -= _extension;
            endPos1.Z += _extension;
          } else
          {
            startPos1.Z += _extension;
            endPos2.Z -= _extension;
            startPos2.Z += _extension;
            endPos1.Z -= _extension;
          }
        }

        // Same layout as the other branch, with u across the width; v here runs from 1 at point1
        // to 0 at point2.
        t1 = new Vector2(0, 1);
        t2 = new Vector2(0, 0);
        t3 = new Vector2(1, 0);
        t4 = new Vector2(1, 1);

        _vertexArray[0] = new VertexPositionNormalTexture(startPos1, normal, t1);
        _vertexArray[1] = new VertexPositionNormalTexture(endPos2, normal, t2);
        _vertexArray[2] = new VertexPositionNormalTexture(endPos1, normal, t3);
        _vertexArray[3] = new VertexPositionNormalTexture(startPos2, normal, t4);
      }

      _vertexBuffer.SetData(_vertexArray);

      // Create a new index buffer.
      int[] lineListIndices = new int[]{ 0, 2, 1, 0, 3, 2 };
      // The two triangles 0-2-1 and 0-3-2 share the 0–2 diagonal and together cover the quad;
      // 32-bit elements match the int array.
      _lineIndexBuffer = new IndexBuffer(
          _game.GraphicsDevice,
          IndexElementSize.ThirtyTwoBits,
          24, BufferUsage.None);

      // Set the data into the index buffer.
      // There are 2 triangles in the list, so there are 6 index values.
      _lineIndexBuffer.SetData(lineListIndices);


    }

    /// <summary>
    /// Left empty: this strip renders with its own _shaderEffect, not the effect passed in.
    /// </summary>
    public override void ApplyEffects(BasicEffect effect)
    {
    }

    /// <summary>
    /// Diffuse and emissive are set together so the tint applies to both the lit and the self-lit
    /// terms.
    /// </summary>
    public void updateColor(Vector3 color)
    {
      _shaderEffect.DiffuseColor = color;
      _shaderEffect.EmissiveColor = color;
    }

    public override void Draw(GameTime gameTime)
    {
      // Skipped when no game is running, since the camera comes from GameInstance.
      if (_game.GameInstance != null)
      {
        GraphicsDevice gd = _game.GraphicsDevice;
        QBCamera camera = _game.GameInstance.Camera;

        // Refreshes the inherited _transformation before it is used as World.
        updateTransformation();
        _shaderEffect.World = _transformation;
        _shaderEffect.View = camera.View;
        _shaderEffect.Projection = camera.Projection;
        for (int i = 0; i < _shaderEffect.CurrentTechnique.Passes.Count; i++)
        {
          EffectPass pass = _shaderEffect.CurrentTechnique.Passes[i];
          pass.Apply();
          // Buffers are bound inside each pass, and two triangles are drawn starting at the first
          // index.
          gd.Indices = _lineIndexBuffer;
          gd.SetVertexBuffer(_vertexBuffer);
          gd.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 6, 0, 2);
        }
      }
    }
  }
}
