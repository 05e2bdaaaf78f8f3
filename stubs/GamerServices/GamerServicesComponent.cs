// Stand-in for XNA's GamerServicesComponent (Microsoft.Xna.Framework.GamerServices), which MonoGame
// does not have. It hands the game's window to the Guide so typed text reaches its keyboard input.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
            Guide.attachWindow(game.Window);
        }
    }
}
