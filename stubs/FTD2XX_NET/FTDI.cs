/*
 * Stand-in for FTDI's D2XX .NET wrapper (FTD2XX_NET.dll, class FTDI), whose native driver can't be
 * had here. It holds only what Isp/IspSerialPort.cs calls. The attached devices are the device
 * files named in the environment variable FTD2XX_DEVICES (separated by Path.PathSeparator), index 0
 * the first; behind each one answers a BootloaderDevice, the stand-in for the device itself. The
 * settings calls answer FT_OK and change nothing.
 */
using System;
using System.IO;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK,
            FT_OTHER_ERROR
        }

        private BootloaderDevice device;

        public bool IsOpen
        {
            get { return device != null; }
        }

        private static string[] DeviceFiles()
        {
            string list = Environment.GetEnvironmentVariable("FTD2XX_DEVICES");
            return string.IsNullOrEmpty(list) ? new string[0] : list.Split(Path.PathSeparator);
        }

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = (uint)DeviceFiles().Length;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenByIndex(uint index)
        {
            string[] files = DeviceFiles();
            if ((index >= files.Length) || !File.Exists(files[index]))
                return FT_STATUS.FT_OTHER_ERROR;

            device = new BootloaderDevice(files[index]);
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetSerialNumber(out string serialNumber)
        {
            serialNumber = device.SerialNumber;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetBitMode(byte mask, byte mode) { return FT_STATUS.FT_OK; }
        public FT_STATUS SetTimeouts(uint readTimeout, uint writeTimeout) { return FT_STATUS.FT_OK; }
        public FT_STATUS SetBaudRate(uint baudRate) { return FT_STATUS.FT_OK; }
        public FT_STATUS SetDataCharacteristics(byte dataBits, byte stopBits, byte parity) { return FT_STATUS.FT_OK; }
        public FT_STATUS SetLatency(byte latency) { return FT_STATUS.FT_OK; }
        public FT_STATUS SetRTS(bool enable) { return FT_STATUS.FT_OK; }
        public FT_STATUS SetDTR(bool enable) { return FT_STATUS.FT_OK; }

        public FT_STATUS Write(byte[] data, int numBytesToWrite, ref uint numBytesWritten)
        {
            device.Receive(data, numBytesToWrite);
            numBytesWritten = (uint)numBytesToWrite;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Read(byte[] data, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = device.Send(data, (int)numBytesToRead);
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetRxBytesAvailable(ref uint rxQueue)
        {
            rxQueue = device.BytesAvailable;
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Writes the device's memory back to its file; a device that isn't open is left alone.
        /// </summary>
        public FT_STATUS Close()
        {
            if (device != null)
            {
                device.Save();
                device = null;
            }
            return FT_STATUS.FT_OK;
        }
    }
}
