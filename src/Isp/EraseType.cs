/*
 * Three erase modes numbered 1 to 3, keeping the default int type.
 */
namespace Isp
{
    public enum EraseType
    {
        Mask  = 0x01,
        Area  = 0x02,
        Stadr = 0x03
    }
}
