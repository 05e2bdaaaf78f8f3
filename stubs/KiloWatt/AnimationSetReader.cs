// Stand-in for the KiloWatt animation library's content reader for AnimationSet
// (KiloWatt.Base.Animation), which no registry serves. A model whose Tag holds an AnimationSet names
// this reader in its .xnb as "KiloWatt.Base.Animation.AnimationSetReader, Stubs"; MonoGame finds
// it by that name and makes it with its public parameterless constructor.
// Payload: Int32 count, then per animation String name, Int32 frame count, Single seconds.
using Microsoft.Xna.Framework.Content;

namespace KiloWatt.Base.Animation
{
    public class AnimationSetReader : ContentTypeReader<AnimationSet>
    {
        protected override AnimationSet Read(ContentReader input, AnimationSet existingInstance)
        {
            int count = input.ReadInt32();
            Animation[] animations = new Animation[count];
            for (int i = 0; i < count; i++)
            {
                string name = input.ReadString();
                int numFrames = input.ReadInt32();
                float duration = input.ReadSingle();
                animations[i] = new Animation(name, numFrames, duration);
            }
            return new AnimationSet(animations);
        }
    }
}
