namespace PlatformUtil.Menu.Screens
{
    /// <summary>
    /// Direction of a page change.
    /// </summary>
    public enum PageDirection
    {
        /// <summary>
        /// NONE means no page change is pending.
        /// </summary>
        NONE,
        LEFT,
        RIGHT
    }
}
