/*
 * Lists the player appearance styles, numbered from 0, with a final member that counts them.
 */
namespace Quickball.GameObjects
{
    public enum UniformStyle
    {
        WHITESKIN_DARKHAIR = 0,
        WHITESKIN_LIGHTHAIR,
        WHITESKIN_BALD,
        WHITESKIN_REDHEAD,
        WHITESKIN_BROWNHAIR,
        BLACKSKIN_HAIR,
        BLACKSKIN_BALD,
        BROWNSKIN,
        /// <summary>
        /// GOALIE is 8 and comes after all the skin and hair styles.
        /// </summary>
        GOALIE,

        /// <summary>
        /// Equals 9, the number of styles above it, so new styles belong above this line.
        /// </summary>
        NUM_STYLES
    }

}
