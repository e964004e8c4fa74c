/*
 * One-byte command codes; the byte base type lets each value cast to exactly one byte.
 */
namespace Isp
{
    public enum Command : byte
    {
        CMD_READ     =  40,
        CMD_WRITE    =   8,
        CMD_DATA     =  24,
        CMD_TEST     = 232,
        CMD_ERASE    =  56,
        CMD_RESET    =  72,
        CMD_RESPONSE = 168,
        CMD_INFO     =  88
    }
}
