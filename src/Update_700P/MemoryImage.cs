/*
 * Holds a byte array that stands for a block of memory starting at StartAddress. Write places data
 * by absolute address, while GetAt and Buffer work with offsets into the same array.
 */
using System;

namespace Update_700P
{
    class MemoryImage
    {
        private byte[] _content;

        public MemoryImage()
        {
            StartAddress = 0;
            Size = 1;
        }

        public MemoryImage(uint startAddress, int size)
        {
            StartAddress = startAddress;
            Size = size;
        }

        public UInt32 StartAddress { get; set; }

        /// <summary>
        /// Setting Size replaces the buffer with a new zeroed array and discards earlier content.
        /// </summary>
        public int Size
        {
            get
            {
                return _content.Length;
            }
            set
            {
                _content = new byte[value];
            }
        }


        public Boolean Write(uint address, Byte[] data, int datalen)
        {
            Boolean rv_Success = false;

            // Accepted only when the start address lies inside the block; data running past the
            // end is cut. Example: StartAddress 0x1000, Size 16, address 0x100C and 8 bytes gives
            // 4 bytes copied.
            if ((address >= StartAddress) && (address < (StartAddress + Size)))
            {
                int len = datalen;
                if (len > (Size - (address - StartAddress)))
                    len = (int)(Size - (address - StartAddress));

                Array.Copy(data, 0, _content, address - StartAddress, len);
                rv_Success = true;
            }

            return rv_Success;
        }

        public Byte[] Buffer
        {
            get
            {
                return _content;
            }
        }

        /// <summary>
        /// index is an offset into the buffer, not a memory address.
        /// </summary>
        public Byte[] GetAt(int index, int length)
        {
            Byte[] data = new byte[length];

            Array.Copy(_content, index, data, 0, length);

            return data;
        }
    }
}
