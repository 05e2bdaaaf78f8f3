/*
 * Builds the match ground: a flat grass quad drawn with its own lit, textured BasicEffect, plus a
 * static box added to the physics world. The constructor loads the texture, creates the box, then
 * sets up the effect and the buffers, and Draw reuses those buffers each frame with the camera's
 * matrices. The texture must load before initShaders runs, because the effect takes it there.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil;
using Quickball;
using Quickball.CameraObjects;
using Quickball.FieldObjects;
namespace Quickball.FieldObjects
{
	public  class Field : SceneObjectBase
	{
		/// <summary>
		/// These are half-extents: the quad spans -550 to 550 in X and -650 to 650 in Z, so 1100 by
		/// 1300 units.
		/// </summary>
		public const float FIELD_WIDTH = 550f;
		public const float FIELD_LENGTH = 650f;
		public const float HORIZON_DIST = 1800f;

		/// <summary>
		/// Number of times the grass texture repeats along each side of the quad, through texture
		/// coordinates running from 0 to 16.
		/// </summary>
		public const float GRASS_TILES = 16f;

		VertexPositionNormalTexture[] _vertexArray;
		VertexBuffer _courtVertexBuffer;
		IndexBuffer _courtIndexBuffer;
		
		BasicEffect shaderEffect;
	
		Texture2D _fieldTexture;
		
		public Field(QuickballGame game) : base(game)
		{
			_game=game;
			_fieldTexture=_game.Content.Load<Texture2D>("meshes/field/grass_sm2");
			// The box is 10 units tall and centred at y = -5, so its top face is at y = 0, level
			// with the drawn quad. Its 4400 by 5200 footprint is four times the visible field in
			// each direction.
			BEPUphysics.Entities.Box groundBox=new BEPUphysics.Entities.Box(new Vector3(0.0f,-5,0.0f),FIELD_WIDTH*8,10,FIELD_LENGTH*8);
			groundBox.Bounciness=0.1f;
			groundBox.DynamicFriction=1.0f;
			_game.addPhysicsObject(groundBox);

			initShaders();
			initField();
		}

		private void initShaders()
		{
			shaderEffect=new BasicEffect(_game.GraphicsDevice);
			shaderEffect.Alpha=1.0f;
			shaderEffect.DiffuseColor=new Vector3(0.8f,0.8f,0.8f);
			shaderEffect.SpecularColor=new Vector3(0.75f,0.75f,0.75f);
			shaderEffect.SpecularPower=10.0f;
			shaderEffect.AmbientLightColor=new Vector3(0.25f,0.25f,0.25f);
			shaderEffect.LightingEnabled=true;
			shaderEffect.Texture=_fieldTexture;
			shaderEffect.TextureEnabled=true;
			GraphicsDevice gd=	_game.GraphicsDevice;
			// This sets alpha blending on the shared device, not only on this effect, so it stays
			// in force for later draws until something else changes it.
			gd.BlendState=BlendState.AlphaBlend;
		}

		#region Field Initialization



		private void initField()
		{
			_courtVertexBuffer = new VertexBuffer(_game.GraphicsDevice, typeof(VertexPositionNormalTexture),
				4, BufferUsage.WriteOnly);
			_vertexArray = new VertexPositionNormalTexture[4];


			Vector3 tleft = new Vector3(-FIELD_WIDTH, 0, -FIELD_LENGTH);
			Vector3 bleft = tleft;
			bleft.Z += FIELD_LENGTH*2;
			Vector3 bright = bleft;
			bright.X += FIELD_WIDTH*2;
			Vector3 tright = bright;
			tright.Z -= FIELD_LENGTH*2;

			Vector3 normal = Vector3.Up;

			Vector2 tleftTexCoord = new Vector2(0.0f,GRASS_TILES);
			Vector2 bleftTexCoord = new Vector2(0.0f,0.0f);
			Vector2 brightTexCoord = new Vector2(GRASS_TILES,0.0f);
			Vector2 trightTexCoord = new Vector2(GRASS_TILES,GRASS_TILES);

			_vertexArray[0] = new VertexPositionNormalTexture(tleft, normal, tleftTexCoord);
			_vertexArray[1] = new VertexPositionNormalTexture(bleft, normal, bleftTexCoord);
			_vertexArray[2] = new VertexPositionNormalTexture(bright, normal, brightTexCoord);
			_vertexArray[3] = new VertexPositionNormalTexture(tright, normal, trightTexCoord);
			_courtVertexBuffer.SetData(_vertexArray);

			// The two triangles share the diagonal from vertex 0 to vertex 2 (top-left to
			// bottom-right) and together cover the quad.
			int[] indices=new int[6];
			indices[0]=0;
			indices[1]=2;
			indices[2]=1;
			indices[3]=0;
			indices[4]=3;
			indices[5]=2;
			// Save index data to index buffer
			_courtIndexBuffer = new IndexBuffer(_game.GraphicsDevice, IndexElementSize.ThirtyTwoBits, sizeof(int)*6, BufferUsage.None);
			_courtIndexBuffer.SetData(indices);
		}
		#endregion





		/// <summary>
		/// Left empty: the field draws with its own shaderEffect, so it does not configure the
		/// passed effect.
		/// </summary>
		public override void ApplyEffects(BasicEffect effect)
		{
        }

		public override void Draw(GameTime gameTime)
		{
		
			GraphicsDevice gd = _game.GraphicsDevice;
			QBCamera cam=_game.GameInstance.Camera;
			// The world matrix is identity because the vertices are already built in world
			// coordinates.
			shaderEffect.World=Matrix.Identity;
			shaderEffect.View=cam.View;
			shaderEffect.Projection=cam.Projection;


			for (int i=0; i < shaderEffect.CurrentTechnique.Passes.Count; i++)
			{
				var pass = shaderEffect.CurrentTechnique.Passes[i];
				pass.Apply();
				gd.Indices=_courtIndexBuffer;
				gd.SetVertexBuffer(_courtVertexBuffer);
				gd.DrawIndexedPrimitives(PrimitiveType.TriangleList,0,0,6,0,2);
			}
		}
	}
}
