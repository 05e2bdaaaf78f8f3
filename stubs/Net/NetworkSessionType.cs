// Stand-in for XNA's NetworkSessionType (Microsoft.Xna.Framework.Net), which MonoGame does not have.
// Only the names the main menu passes; no network session exists here.
namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        SystemLink,
        PlayerMatch
    }
}
