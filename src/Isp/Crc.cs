/*
 * Computes a CRC with polynomial 0x1021 and start value 0, bit by bit, most significant bit first.
 * Only bit 15 is tested at each step, so the low 16 bits of the result hold the CRC; the uint is
 * not masked to 16 bits.
 */
namespace Isp
{
    class Crc
    {
        const ushort POLYNOMIAL = 0x1021;

        static uint crc_upd(uint crc, uint data)
        {
            unchecked
            {
                uint i;

                // Shifting left by 8 lines the byte's top bit up with bit 15 of crc for the XOR
                // test.
                data <<= 8;

                for (i = 0; i < 8; ++i)
                {
                    if (((crc ^ data) & 0x8000) > 0)
                    {
                        crc = (crc << 1) ^ POLYNOMIAL;
                    }
                    else
                    {
                        crc <<= 1;
                    }
                    data <<= 1;
                }

                return crc;
            }
        }

        public static uint calc(byte[] data, int length)
        {
            unchecked
            {
                uint crc;
                uint i;

                crc = 0;

                for (i = 0; i < length; ++i)
                {
                    crc = crc_upd(crc, data[i]);
                }

                return crc;
            }
        }
    }
}
