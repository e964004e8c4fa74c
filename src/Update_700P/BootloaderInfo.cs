/*
 * What UpdateProcess reads from the bootloader: its version and the secure flash bounds. SecArea
 * starts empty, so the device data can be read even where the bounds could not be.
 */
namespace Update_700P
{
    internal class BootloaderInfo
    {
        public string Version { get; set; }
        public Isp.SecFlashArea SecArea { get; set; } = new Isp.SecFlashArea();
    }
}
