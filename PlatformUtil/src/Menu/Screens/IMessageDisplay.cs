using Microsoft.Xna.Framework;

namespace PlatformUtil.Menu.Screens
{
    /// <summary>
    /// Service for displaying text messages to the user.
    /// </summary>
    public interface IMessageDisplay : IDrawable, IUpdateable
    {
        /// <summary>
        /// Queues a message for display to the user.
        /// </summary>
        void ShowMessage(string message, params object[] parameters);
    }
}
