namespace PlatformUtil.Menu.Manager
{
    /// <summary>
    /// Different states a screen may be in
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// Transitioning on: The screen is partially visible and going through a transition onto the screen
        /// </summary>
        TransitionOn,
        /// <summary>
        /// Active: The screen is fully visible, and is interactive as its on top
        /// </summary>
        Active,
        /// <summary>
        /// Transitioning off: The screen is partially visible and going through a transition off of the screen
        /// </summary>
        TransitionOff,
        /// <summary>
        /// Hidden: The screen is fully off of the screen and is inactive
        /// </summary>
        Hidden,
    }

}
