/*
 * Six value kinds, from integer to color, with no behavior attached.
 */
namespace PlatformUtil.Settings
{
    public enum DataType
    {
        INT,
        FLOAT,
        BOOL,
        STRING,
        DATE_TIME,
        COLOR
    }
}
