/*
 * Selects a uniform color slot, numbered from 1 rather than 0.
 */
namespace Quickball.GameObjects
{
    public enum ColorType
    {
        /// <summary>
        /// Because PRIMARY starts at 1, the default value 0 matches no named member.
        /// </summary>
        PRIMARY = 1,
        SECONDARY,
        WHITE,
        NONE
    }
}
