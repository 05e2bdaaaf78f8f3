/*
 * Extends the arena decoration's effect hook so a scoreboard model can also carry an assignable
 * texture on top of the inherited emissive color.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quickball.CameraObjects;

namespace Quickball.FieldObjects
{
   public class ArenaScoreboard : ArenaDecoration
   {
      protected Texture2D _texture;

      public ArenaScoreboard(Game game, Model model) : base(game, model)
      {
         _texture = null;
      }

      public Texture2D Texture
      {
         get { return _texture; }
         set { _texture = value; }
      }

      public override void ApplyEffects(BasicEffect effect)
      {
         base.ApplyEffects(effect);
         // A null texture leaves whatever Texture the effect already holds.
         if (_texture != null)
         {
            effect.Texture = _texture;
         }
      }
   }
}
