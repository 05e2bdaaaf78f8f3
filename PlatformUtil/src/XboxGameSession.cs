using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PlatformUtil;
using PlatformUtil.GUI;
using PlatformUtil.Menu.Manager;
using PlatformUtil.PopupMessage;

namespace PlatformUtil
{
    /// <summary>
    /// a game session; represents a single "running" of the Xbox game, with a
    /// main camera
    /// </summary>
    public class XboxGameSession : GameScreen
    {
        protected PopupMessageManager _popupMessageManager;

        /// <summary>main perspective camera used to render the scene</summary>
        protected BaseCamera _mainCamera;

        protected XboxGame _xboxGame;

        protected bool _paused;

        /// <summary>
        /// base constructor. The main camera is initialized through initCamera
        /// </summary>
        /// <param name="xboxGame"></param>
        public XboxGameSession(XboxGame xboxGame)
            : base()
        {
            // No camera is created here. initCamera must run before _mainCamera is used.
            _paused = false;

            _xboxGame = xboxGame;
        }

        /// <summary>initializes the main perspective camera</summary>
        public void initCamera(
            float nearPlaneDistance,
            float farPlaneDistance)
        {
            // The camera reads the window's client size when it is built, so this should run once
            // the window has its final size.
            _mainCamera = new BaseCamera(_xboxGame, nearPlaneDistance, farPlaneDistance);
        }
    }
}
