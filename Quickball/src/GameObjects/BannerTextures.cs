/*
 * Picks one of the banner textures, with a final member that counts them.
 */
namespace Quickball.GameObjects
{
    public enum BannerTextures
    {
        THE_REV,
        WRAITH,
        NAQL,
        HOME_TEAM,
        OTHER,
        NUM_BANNERS
    }
}
