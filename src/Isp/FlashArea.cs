/*
 * Flash regions; erase progress reports map each one to its own update event.
 */
namespace Isp
{
    public enum FlashArea
    {
        MainFlash  = 0x1,
        BootFlash  = 0x2,
        DataFlash  = 0x4
    }
}
