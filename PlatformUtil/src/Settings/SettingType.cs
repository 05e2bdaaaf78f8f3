namespace PlatformUtil.Settings
{
    /// <summary>
    /// SettingType - creates a list of all built-in setting types (the "default categories" if you will)
    /// </summary>
    public enum SettingType
    {
        /// <summary>
        /// Settings of this type are always stored in the storage of this application. They are basically constants
        /// for all players
        /// </summary>
        GAME,

        /// <summary>
        /// Settings of this type are bound to a user account and in the default implementation stored in files per user
        /// </summary>
        USER
    }
}
