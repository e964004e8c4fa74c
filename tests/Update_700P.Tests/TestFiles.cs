using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The device stand-in is chosen by an environment variable, and the forms share one thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Update_700P.Tests
{
    /// <summary>
    /// Device files for the FTDI stand-in, S-record files, and Form1 as Program starts it.
    /// </summary>
    internal static class TestFiles
    {
        /// <summary>
        /// Attaches one device: bootloader FF0000-FF3FFF, data area FF4000-FF5FFF starting with the
        /// register data, and the given memory lines.
        /// </summary>
        public static string Device(uint productCode, params string[] memory)
        {
            byte[] numbers = new uint[] { 1, productCode, 2, 4711 }.SelectMany(BitConverter.GetBytes).ToArray();
            string texts = "Test printer".PadRight(31, '\0') + "700P".PadRight(31, '\0')
                         + "HW 1.0".PadRight(16, '\0') + "P700-0001".PadRight(21, '\0');
            byte[] registerData = numbers.Concat(Encoding.ASCII.GetBytes(texts)).Concat(new byte[10]).ToArray();

            string path = Path.GetTempFileName();
            File.WriteAllLines(path, new[] { "serial=FT0001", "version=BTL V1.02", "btl=FF0000 FF3FFF",
                                             "dat=FF4000 FF5FFF", "FF4000=" + Hex(registerData) }.Concat(memory));
            Environment.SetEnvironmentVariable("FTD2XX_DEVICES", path);
            return path;
        }

        public static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        public static string S2(uint address, params byte[] data)
        {
            byte[] body = new byte[] { (byte)(data.Length + 4), (byte)(address >> 16), (byte)(address >> 8), (byte)address }
                          .Concat(data).ToArray();
            return "S2" + Hex(body) + ((byte)~body.Sum(b => b)).ToString("X2");
        }

        public static string SRecordFile(params string[] lines)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// Firmware with CPU name and software number at 0xFF8000 and one main flash record.
        /// </summary>
        public static string Firmware(string softwareNumber)
        {
            byte[] info = Encoding.ASCII.GetBytes("TMS470R1".PadRight(16, '\0') + softwareNumber.PadRight(8, '\0'));
            return SRecordFile("S00600004844521B", S2(0xFF8000, info), S2(0xFF6000, 1, 2, 3, 4), "S804FF60009C");
        }

        public static Form1 ShowForm(params string[] args)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Form1 form = new Form1(Program.ParseArguments(args));
            form.Show();
            return form;
        }

        public static messageTile MessageTile(Form form)
        {
            return (messageTile)form.Controls["messageTile1"];
        }

        public static void Click(Control parent, string name)
        {
            ((Button)parent.Controls.Find(name, true)[0]).PerformClick();
        }

        public static void WaitFor(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done() && (DateTime.Now < end))
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }
    }
}
