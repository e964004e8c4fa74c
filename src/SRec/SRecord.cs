/*
 * Reads a firmware file one S-record line at a time. Read returns the line as a new record and
 * Status tells what it found: a good record, the end of the file, an empty line, a line that is no
 * S-record, or an S-record that is broken (bad hex, odd length, wrong byte count or checksum).
 */
using System;
using System.Globalization;
using System.IO;

namespace SRec
{
    public class SRecord
    {
        // address bytes of S0 ... S9; S4 is reserved and has no layout
        private static readonly int[] addressLength = { 2, 2, 3, 4, 0, 2, 3, 4, 3, 2 };

        public ErrCode Status { get; private set; }

        public SRecordStructure Read(StreamReader reader)
        {
            SRecordStructure record = new SRecordStructure();
            string line = reader.ReadLine();

            if (line == null)
            {
                Status = ErrCode.ErrCode_EOF;
            }
            else if (line.Length == 0)
            {
                Status = ErrCode.ErrCode_NEWLINE;
            }
            else if ((line.Length < 2) || (line[0] != 'S') || (line[1] < '0') || (line[1] > '9'))
            {
                Status = ErrCode.ErrCode_INVALID_STRUCTURE;
            }
            else
            {
                Status = Parse(line, record);
            }

            return record;
        }

        private static ErrCode Parse(string line, SRecordStructure record)
        {
            record.type = line[1] - '0';
            int addrLen = addressLength[record.type];

            if ((addrLen == 0) || ((line.Length % 2) != 0))
                return ErrCode.ErrCode_INVALID_RECORD;

            // count, address, data and checksum bytes
            byte[] bytes = new byte[(line.Length - 2) / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(line.Substring(2 + (2 * i), 2), NumberStyles.AllowHexSpecifier, null, out bytes[i]))
                    return ErrCode.ErrCode_INVALID_RECORD;
            }

            if ((bytes.Length < addrLen + 2) || (bytes[0] != bytes.Length - 1))
                return ErrCode.ErrCode_INVALID_RECORD;

            int sum = 0;
            for (int i = 0; i < bytes.Length - 1; i++)
            {
                sum += bytes[i];
            }

            record.checksum = bytes[bytes.Length - 1];
            if (record.checksum != (byte)~sum)
                return ErrCode.ErrCode_INVALID_RECORD;

            for (int i = 1; i <= addrLen; i++)
            {
                record.address = (record.address << 8) | bytes[i];
            }

            record.dataLen = bytes.Length - addrLen - 2;
            if (record.dataLen > record.data.Length)
            {
                record.data = new byte[record.dataLen];
            }
            Array.Copy(bytes, 1 + addrLen, record.data, 0, record.dataLen);

            return ErrCode.ErrCode_OK;
        }
    }
}
