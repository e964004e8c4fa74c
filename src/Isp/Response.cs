/*
 * One-byte response codes, each fitting a single byte through the byte base type.
 */
namespace Isp
{
    public enum Response : byte
    {
        RES_OK       = 0x31,
        RES_ERR      = 0x34,
        RES_ASK      = 0x30,
        RES_CRC_ERR  = 0x35,
        RES_WRITE_ERR= 0x33
    }
}
