/*
 * Holds the bootloader and data flash bounds decoded from a 16-byte buffer as four uint values.
 */
using System;

namespace Isp
{
    class SecFlashArea
    {
        public uint btlLow;
        public uint btlHigh;
        public uint datLow;
        public uint datHigh;
        public const int bufferSize = 16;

        //Convert data in buffer
        public void SetByBuffer(byte[] data)
        {
            // BitConverter uses the machine byte order, and the buffer must hold at least 16
            // bytes.
            this.btlLow = BitConverter.ToUInt32(data, 0);
            this.btlHigh = BitConverter.ToUInt32(data, 4);
            this.datLow = BitConverter.ToUInt32(data, 8);
            this.datHigh = BitConverter.ToUInt32(data, 12);
        }
    }
}
