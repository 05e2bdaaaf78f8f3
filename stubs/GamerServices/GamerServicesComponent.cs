// Stand-in for XNA's GamerServicesComponent (Microsoft.Xna.Framework.GamerServices), which MonoGame
// does not have. The Guide stand-in needs no pumping: it listens to the running game's window itself.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }
}
