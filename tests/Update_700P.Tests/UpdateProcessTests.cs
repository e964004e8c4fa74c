using System;
using System.IO;
using Types;
using Xunit;

namespace Update_700P.Tests
{
    public class UpdateProcessTests
    {
        private static UpdateProcess Connect()
        {
            UpdateProcess process = new UpdateProcess();
            // UpdateProgress gets a Progress with no handler, so progress reports have a target
            // but nothing acts on them.
            process.UpdateProgress = new Progress<UpdateProgressEventArgs>();
            Assert.Equal(UpdateProcess.Result.Ok, process.ConnectBootLoader("0"));
            return process;
        }

        /// <summary>
        /// Updates a device holding the given memory lines and returns its device file afterwards.
        /// </summary>
        private static string[] Update(string firmware, UpdateProcess.Result expected, params string[] memory)
        {
            // Every device here has product code 0x10A0, which VerifySoftware accepts for EAE1096.
            // The device file is read only after disconnecting.
            string device = TestFiles.Device(0x10A0, memory);
            UpdateProcess process = Connect();
            Assert.Equal(expected, process.WriteSrecFile(firmware));
            process.DisconnectBootloader();
            return File.ReadAllLines(device);
        }

        [Fact]
        public void ConnectReadsBootloaderAndRegisterData()
        {
            TestFiles.Device(0x10A0);
            UpdateProcess process = Connect();
            process.DisconnectBootloader();

            // These are the values TestFiles.Device wrote: 0x10A0 and 4711 are the second and
            // fourth numbers of the register data, and the name and part number compare equal
            // without their padding nulls. All of them stay readable after DisconnectBootloader.
            Assert.Equal("BTL V1.02", process.Bootloader.Version);
            Isp.SecFlashArea area = process.Bootloader.SecArea;
            Assert.Equal(new uint[] { 0xFF0000, 0xFF3FFF, 0xFF4000, 0xFF5FFF }, new[] { area.btlLow, area.btlHigh, area.datLow, area.datHigh });
            Assert.Equal(0x10A0u, process.RegisterData.ProductCode);
            Assert.Equal(4711u, process.RegisterData.SerialNr);
            Assert.Equal("Test printer", process.RegisterData.Name);
            Assert.Equal("P700-0001", process.RegisterData.Partnumber);
        }

        [Fact]
        public void NoDeviceOrNoBootloaderInfoGivesNoConnection()
        {
            Environment.SetEnvironmentVariable("FTD2XX_DEVICES", null);
            Assert.Equal(UpdateProcess.Result.ComErr, new UpdateProcess().ConnectBootLoader("0"));

            TestFiles.Device(0x10A0, "silent=88");    // version and areas never answered
            Assert.Equal(UpdateProcess.Result.ComErr, new UpdateProcess().ConnectBootLoader("0"));
        }

        [Fact]
        public void UpdateErasesMainFlashAndWritesEveryRecord()
        {
            // FF0000 lies in the bootloader area FF0000-FF3FFF, and FF7000 lies in main flash
            // outside both protected areas. The update erases FF7000, keeps FF0000 and writes both
            // records of the firmware.
            string[] memory = Update(TestFiles.Firmware("EAE1096"), UpdateProcess.Result.Ok, "FF0000=0102", "FF7000=AABB");

            Assert.Contains("FF6000=01020304", memory);
            // This prefix is the 24-byte info record: the CPU name padded to 16 bytes, then the
            // software number padded to 8.
            Assert.Contains(memory, line => line.StartsWith("FF8000=544D53343730523100000000000000004541453130393600"));
            Assert.DoesNotContain("FF7000=AABB", memory);
            Assert.Contains("FF0000=0102", memory);
        }

        [Fact]
        public void FileWithBootloaderCodeErasesTheBootloaderArea()
        {
            string firmware = TestFiles.SRecordFile(TestFiles.S2(0xFF0000, 9, 9));

            // Here the only record lies in the bootloader area. That area is erased and rewritten,
            // while main flash at FF7000 is left as it was.
            string[] memory = Update(firmware, UpdateProcess.Result.Ok, "FF0100=0102", "FF7000=AABB");

            Assert.Contains("FF0000=0909", memory);
            Assert.DoesNotContain("FF0100=0102", memory);
            Assert.Contains("FF7000=AABB", memory);
        }

        [Fact]
        public void FileTouchingTheDataAreaIsRefused()
        {
            string firmware = TestFiles.SRecordFile(TestFiles.S2(0xFF6000, 1), TestFiles.S2(0xFF5000, 7));

            // FF5000 lies in the data area FF4000-FF5FFF, and the refusal leaves the device
            // untouched: FF7000 survives, and even the earlier FF6000 record is not written.
            string[] memory = Update(firmware, UpdateProcess.Result.AccessDeniedErr, "FF7000=AABB");

            Assert.Contains("FF7000=AABB", memory);
            Assert.DoesNotContain(memory, line => line.StartsWith("FF5000") || line.StartsWith("FF6000"));
        }

        [Fact]
        public void CorruptFileFailsToLoad()
        {
            // The second record has checksum 00, where 06+FF+60+00+01+02=168 needs 97.
            string firmware = TestFiles.SRecordFile(TestFiles.S2(0xFF6000, 1, 2), "S206FF6000010200");

            Update(firmware, UpdateProcess.Result.FileLoadErr);
        }

        [Fact]
        public void ProductCodePicksTheSoftwareNumber()
        {
            // VerifySoftware is static and compares only the device's product code against the
            // firmware's software number.
            FirmwareInfo firmware = new FirmwareInfo { SoftwareNumber = "EAE1096" };

            Assert.True(UpdateProcess.VerifySoftware(firmware, new DeviceRegisterData { ProductCode = 0x10A0 }));
            Assert.False(UpdateProcess.VerifySoftware(firmware, new DeviceRegisterData { ProductCode = 0x101A }));
            Assert.False(UpdateProcess.VerifySoftware(firmware, new DeviceRegisterData { ProductCode = 0x1234 }));
        }
    }
}
