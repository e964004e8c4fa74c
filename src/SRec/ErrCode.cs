/*
 * Record reader status: zero means success and every failure is negative; the file check rejects
 * only INVALID_RECORD and skips other failed reads.
 */
namespace SRec
{
    public enum ErrCode
    {
        ErrCode_OK = 0,
        ErrCode_FILE = -1,
        ErrCode_EOF = -2,
        ErrCode_INVALID_RECORD = -3,
        ErrCode_INVALID_ARGUMENTS = -4,
        ErrCode_NEWLINE = -5,
        ErrCode_INVALID_STRUCTURE = -6
    };
}
