/*
 * One parsed firmware record: address, length, type, payload and checksum.
 */
namespace SRec
{
    public class SRecordStructure
    {
        public uint address;
        public int  dataLen;
        public int  type;
        public byte[]   data = new byte[32];
        public byte checksum;
    }
}
