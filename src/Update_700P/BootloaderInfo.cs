/*
 * What UpdateProcess reads from the bootloader: its version and the secure flash bounds. SecArea
 * starts empty until a connect reads the bounds.
 */
namespace Update_700P
{
    internal class BootloaderInfo
    {
        public string Version { get; set; }
        public Isp.SecFlashArea SecArea { get; set; } = new Isp.SecFlashArea();
    }
}
