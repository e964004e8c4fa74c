using System;
using System.IO;
using Xunit;

namespace Update_700P.Tests
{
    /// <summary>
    /// Form1 started with -auto -file runs without a prompt until the message that ends the run.
    /// </summary>
    public class UpdateFlowTests
    {
        private static string RunAuto(string firmware)
        {
            using (Form1 form = TestFiles.ShowForm("-auto", "-file", firmware))
            {
                // WaitFor pumps window messages until the message tile is visible or 30 seconds
                // pass, so work posted to this thread can run while the test waits.
                TestFiles.WaitFor(() => TestFiles.MessageTile(form).Visible);
                return TestFiles.MessageTile(form).MessageText;
            }
        }

        [Fact]
        public void FoundDeviceIsUpdated()
        {
            string device = TestFiles.Device(0x10A0);

            Assert.Equal("The update was successful.", RunAuto(TestFiles.Firmware("EAE1096")));
            Assert.Contains("FF6000=01020304", File.ReadAllLines(device));
        }

        [Fact]
        public void CorruptFileFailsTheUpdate()
        {
            TestFiles.Device(0x10A0);
            string firmware = TestFiles.Firmware("EAE1096");
            // This record's checksum is 00, but 06+FF+60+00+01+02=168 requires the complement of
            // 68, which is 97.
            File.AppendAllText(firmware, "S206FF6000010200\n");

            Assert.Equal("The update failed.", RunAuto(firmware));
        }

        [Theory]
        [InlineData("silent=24")]   // the device takes the written data but never answers it
        [InlineData("fail=56")]     // the cable is pulled as the erase starts
        public void DeviceFailingDuringTheUpdateFailsIt(string fault)
        {
            TestFiles.Device(0x10A0, fault);

            Assert.Equal("The update failed.", RunAuto(TestFiles.Firmware("EAE1096")));
        }

        [Fact]
        public void FirmwareForAnotherProductIsRefused()
        {
            // 0x101A is a product code that does not match the software number EAE1096.
            TestFiles.Device(0x101A);

            Assert.Equal("The firmware file does not fit the connected device.", RunAuto(TestFiles.Firmware("EAE1096")));
        }

        [Fact]
        public void NoDeviceShowsThePortError()
        {
            Environment.SetEnvironmentVariable("FTD2XX_DEVICES", null);

            Assert.Equal("No device was found.", RunAuto(TestFiles.Firmware("EAE1096")));
        }

        [Fact]
        public void CablePulledWhileSearchingShowsThePortError()
        {
            TestFiles.Device(0x10A0, "fail=232");

            Assert.Equal("No device was found.", RunAuto(TestFiles.Firmware("EAE1096")));
        }
    }
}
