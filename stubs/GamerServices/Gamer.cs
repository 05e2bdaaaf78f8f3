// Stand-in for XNA's Gamer and SignedInGamer (Microsoft.Xna.Framework.GamerServices), which MonoGame
// does not have. Sign-in is not rebuilt: one local profile is signed in on pad one, not to Live.
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        static readonly ReadOnlyCollection<SignedInGamer> _signedInGamers =
            new ReadOnlyCollection<SignedInGamer>(new[] { new SignedInGamer(PlayerIndex.One) });

        public static ReadOnlyCollection<SignedInGamer> SignedInGamers { get { return _signedInGamers; } }
    }

    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex index)
        {
            PlayerIndex = index;
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public bool IsSignedInToLive { get { return false; } }
    }
}
