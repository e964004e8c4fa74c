/*
 * Feeds S-record lines from an in-memory reader to SRecord.Read, checking the parsed type, address
 * and data and the Status left after each call, then reads firmware info from a generated file.
 */
using System.IO;
using System.Linq;
using System.Text;
using SRec;
using Xunit;

namespace Update_700P.Tests
{
    public class SRecordTests
    {
        private static StreamReader Lines(params string[] lines)
        {
            return new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(string.Join("\n", lines))));
        }

        [Fact]
        public void ReadsEachAddressWidthWithItsData()
        {
            SRecord srec = new SRecord();
            // The data length is the count byte less the address bytes and checksum: S1 05 gives
            // 5-2-1=2, S2 06 gives 6-3-1=2, S3 07 gives 7-4-1=2. For the first line,
            // 05+12+34+AB+CD=1C3, and the complement of C3 is the checksum 3C.
            StreamReader reader = Lines("S1051234ABCD3C", "S20612345601025A", "S307123456780102E1");

            SRecordStructure s1 = srec.Read(reader);
            Assert.Equal(ErrCode.ErrCode_OK, srec.Status);
            // The expected values carry the field types int, uint and byte, because boxed values
            // of different types are not equal.
            Assert.Equal(new object[] { 1, 0x1234u, 2, (byte)0xAB, (byte)0xCD }, new object[] { s1.type, s1.address, s1.dataLen, s1.data[0], s1.data[1] });

            SRecordStructure s2 = srec.Read(reader);
            Assert.Equal(new object[] { 2, 0x123456u, 2, (byte)0x01 }, new object[] { s2.type, s2.address, s2.dataLen, s2.data[0] });

            SRecordStructure s3 = srec.Read(reader);
            Assert.Equal(new object[] { 3, 0x12345678u, 2, (byte)0x02 }, new object[] { s3.type, s3.address, s3.dataLen, s3.data[1] });
        }

        [Fact]
        public void ReadsRecordLongerThan32Bytes()
        {
            byte[] data = Enumerable.Range(1, 40).Select(i => (byte)i).ToArray();
            SRecord srec = new SRecord();

            SRecordStructure record = srec.Read(Lines(TestFiles.S2(0xFF6000, data)));

            Assert.Equal(ErrCode.ErrCode_OK, srec.Status);
            Assert.Equal(40, record.dataLen);
            Assert.Equal(data, record.data.Take(40));
        }

        [Fact]
        public void StatusTellsEachBrokenLine()
        {
            SRecord srec = new SRecord();
            // After the empty line come a wrong start letter, a wrong checksum, a missing digit, a
            // count one too large, a non-hex digit and an S4 type. The final valid line still
            // reads OK after them, and the next Read reaches the end.
            StreamReader reader = Lines("", "X1051234ABCD3C", "S1051234ABCD3D", "S1051234ABCD3", "S1061234ABCD3C",
                                        "S1051234ABCG3C", "S4051234ABCD3C", "S1051234ABCD3C");
            ErrCode[] expected =
            {
                ErrCode.ErrCode_NEWLINE, ErrCode.ErrCode_INVALID_STRUCTURE, ErrCode.ErrCode_INVALID_RECORD,
                ErrCode.ErrCode_INVALID_RECORD, ErrCode.ErrCode_INVALID_RECORD, ErrCode.ErrCode_INVALID_RECORD,
                ErrCode.ErrCode_INVALID_RECORD, ErrCode.ErrCode_OK, ErrCode.ErrCode_EOF
            };

            foreach (ErrCode code in expected)
            {
                srec.Read(reader);
                Assert.Equal(code, srec.Status);
            }
        }

        [Fact]
        public void FirmwareInfoComesFromTheFile()
        {
            Types.FirmwareInfo info = UpdateProcess.GetFirmwareInfo(TestFiles.Firmware("EAE1097"));

            Assert.Equal("TMS470R1", info.CpuName);
            Assert.Equal("EAE1097", info.SoftwareNumber);
        }
    }
}
