/*
 * Pairs a device string with an EAE string; both start null.
 */
namespace Types
{
    public struct SwHwReference
    {
        public string Device;
        public string EAE;
    }

}
