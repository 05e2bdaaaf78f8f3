/*
 * Model drawer that runs the base scene draw, then has the game singleton restore its render state
 * before passing back the base result.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using KiloWatt.Base.Animation;
using KiloWatt.Base.Graphics;
using Quickball.FieldObjects.PlayerObjects;

namespace Quickball.GraphicsObjects
{
	public class QModelDraw : ModelDraw
	{
		public QModelDraw(Model m, string name, Texture2D newTexture) : base(m, name, newTexture){}

		public override bool SceneDraw(DrawDetails dd)
		{
			bool finished = base.SceneDraw(dd);
			QuickballGame.getInstance().RestoreRenderState();
			return finished;
		}
	}
}
