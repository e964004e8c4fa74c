/*
 * Puts two serial back ends behind one interface: a System.IO.Ports COM port and an FTDI D2XX
 * device. The constructor probes the FTDI driver and picks the default back end. Each open method
 * first closes whatever is open and sets _portType. IsOpen, Write, Read, BytesToRead, ResetCycle
 * and Close then dispatch on that field. Until a port is open, Write and Read return 0. ResetCycle
 * pulses modem-control lines to reset the target.
 */
using System;
using System.Threading;
using System.IO.Ports;
using FTD2XX_NET;

namespace Isp
{
    class IspSerialPort
    {
        /// <summary>
        /// Chooses the back end for every dispatching member; WtProgrammer is an FTDI device whose
        /// serial number starts with WT, and it differs only in which lines ResetCycle toggles.
        /// </summary>
        private SerialPortType _portType;
        System.IO.Ports.SerialPort serialPort;
        FTD2XX_NET.FTDI ftdiPort;
        
        /// <summary>
        /// Set once in the constructor; when it is false, ftdiPort is null and the type cannot
        /// leave ComPort.
        /// </summary>
        private bool _ftdiDriverInstalled = false;
        
        public IspSerialPort()
        {
            serialPort = new SerialPort();
            _ftdiDriverInstalled = LoadFtdiDriver();

            if (_ftdiDriverInstalled)
            {
                _portType = SerialPortType.FtdiD2xx;
            }
            else
            {
                _portType = SerialPortType.ComPort;
            }
        }

        /// <summary>
        /// The finalizer closes both back ends, whichever one is active.
        /// </summary>
        ~IspSerialPort()
        {
            serialPort.Close();
            if (ftdiPort != null)
                ftdiPort.Close();
        }

        public SerialPortType PortType 
        {
            get { return _portType; }
            // Requests for an FTDI type fall back to ComPort when no driver loaded, so setting the
            // type alone cannot select the missing back end.
            set 
            {
                if (!_ftdiDriverInstalled)
                {
                    _portType = SerialPortType.ComPort;
                    return;
                }
                _portType = value;
            }
        }

        /// <summary>
        /// Only FT_OTHER_ERROR from the device count is treated as a missing driver; any other
        /// status, even with zero devices, counts as installed and keeps ftdiPort.
        /// </summary>
        private bool LoadFtdiDriver()
        {
            uint count = 0;
            FTD2XX_NET.FTDI.FT_STATUS status;
            ftdiPort = new FTD2XX_NET.FTDI();
            status = ftdiPort.GetNumberOfDevices(ref count);
            if (status == FTDI.FT_STATUS.FT_OTHER_ERROR)
            {
                 ftdiPort = null;
                 return false; 
            }
            else
                return true;
        }

        /// <summary>
        /// Runs the same driver test on a temporary FTDI instance, so it works without an
        /// IspSerialPort.
        /// </summary>
        public static bool IsFtdiDriverInstalled()
        {
            /* Test if driver is installed */
            uint count = 0;
            FTD2XX_NET.FTDI.FT_STATUS status;
            FTD2XX_NET.FTDI driver = new FTD2XX_NET.FTDI();
            status = driver.GetNumberOfDevices(ref count);
            
            if (status == FTDI.FT_STATUS.FT_OTHER_ERROR)
                return false;
            
            return true;
        }

        /// <summary>
        /// The status is not checked; count starts at 0 and is returned as the driver left it.
        /// </summary>
        public static int GetNumberOfFtdiDevices()
        {
            uint count = 0;
            FTD2XX_NET.FTDI driver = new FTD2XX_NET.FTDI();
            driver.GetNumberOfDevices(ref count);

            return (int)count;
        }

        public bool IsOpen
        {
            get 
            {
                bool retVal = false;

                switch (_portType)
                {
                    case SerialPortType.ComPort:
                        retVal = serialPort.IsOpen;
                        break;
                    case SerialPortType.FtdiD2xx:
                    case SerialPortType.WtProgrammer:
                        retVal = ftdiPort.IsOpen;
                        break;
                }

                return retVal;
            }
        }

        //Close the currently open Com port or close the ftdi chip
        public void Close()
        {
            switch (_portType)
            {
                case SerialPortType.ComPort:
                    serialPort.Close();
                    break;
                case SerialPortType.FtdiD2xx:
                case SerialPortType.WtProgrammer:
                    ftdiPort.Close();
                    break;
            }
        }

        //Open the serial port with the given name and baudrate
        public bool OpenSerialPort(string portName, uint baudrate)
        {
            // Closes whichever back end is currently active before switching to the COM port.
            if(IsOpen)
                this.Close();

            try
            {
                // The type is switched before opening so that Close in the catch closes the COM
                // port, not the FTDI device.
                _portType = SerialPortType.ComPort;
                this.serialPort.PortName = portName;
                this.serialPort.BaudRate = (int)baudrate;
                this.serialPort.DataBits = 8;
                this.serialPort.StopBits = StopBits.One;
                this.serialPort.Parity = Parity.None;
                // RTS starts low because ResetCycle uses it as the reset line.
                this.serialPort.RtsEnable = false;
                // With 100 ms timeouts, a read that gets no data throws TimeoutException, which
                // Read below turns into 0.
                this.serialPort.ReadTimeout = 100;
                this.serialPort.WriteTimeout = 100;
                this.serialPort.Open(); // open it now!
            }
            catch
            {
                this.Close();
            }

            // Bad names or settings throw inside the try, and that failure shows up here only as
            // false.
            return this.serialPort.IsOpen;
        }

        //Open the ftdi chip with the given device index and baudrate
        public bool OpenFtdiPort(uint index, uint baudrate)
        {
            if (IsOpen)
                this.Close();
            
            if (_ftdiDriverInstalled)
            {
                uint devFound = 0;
                try
                {
                    ftdiPort.GetNumberOfDevices(ref devFound);
                    // The index is zero-based, so it must be below the number of attached devices.
                    if (index < devFound)
                    {
                        if (ftdiPort.OpenByIndex(index) == FTDI.FT_STATUS.FT_OK)
                        {
                            _portType = SerialPortType.FtdiD2xx;
                            string deviceSerialNo;
                            if (ftdiPort.GetSerialNumber(out deviceSerialNo) == FTDI.FT_STATUS.FT_OK)
                            {
                                // A WT serial prefix switches to WtProgrammer, which changes the
                                // lines ResetCycle drives.
                                if (deviceSerialNo.StartsWith("WT"))
                                    _portType = SerialPortType.WtProgrammer;
                            }
                            ftdiPort.SetBitMode(0x44, 0x20);
                            ftdiPort.SetTimeouts(100, 100);
                            ftdiPort.SetBaudRate(baudrate);
                            ftdiPort.SetDataCharacteristics(8, 0, 0);
                            // A 1 ms latency timer passes short replies on without waiting for the
                            // USB buffer to fill.
                            ftdiPort.SetLatency(1);
                        }
                    }
                }
                catch
                {
                    this.Close();
                }
            }
            // If opening fails, _portType still names the previous back end, which was closed
            // above, so this reports false.
            return IsOpen;
        }

        //Write data to the serial port
        public uint Write(byte[] buffer, int length)
        {
            // For the COM port the full length is reported because SerialPort.Write blocks until
            // it is done or throws; unlike Read, exceptions here propagate.
            uint BytesWritten = 0;

            if (!IsOpen)
                return 0;

            switch (_portType)
            {
                case SerialPortType.ComPort:
                    this.serialPort.Write(buffer, 0, length);
                    BytesWritten = (uint)length;
                    break;
                case SerialPortType.FtdiD2xx:
                case SerialPortType.WtProgrammer:
                    ftdiPort.Write(buffer, length, ref BytesWritten);
                    break;
            }

            return BytesWritten;
        }

        //Read from serial port until maxLength signs where read or no more signs where available.
        public uint Read(byte[] buffer, int maxLength)
        {
            uint bytesRead = 0;
            if (!IsOpen)
                return 0;

            // Any exception, including the COM port's read timeout, is reported as 0 bytes read.
            try
            {
                switch (_portType)
                {
                    case SerialPortType.ComPort:
                        // SerialPort.Read returns once any bytes are available, so it can return
                        // fewer than maxLength.
                        bytesRead = (uint)serialPort.Read(buffer, 0, maxLength);
                        break;
                    case SerialPortType.FtdiD2xx:
                    case SerialPortType.WtProgrammer:
                        ftdiPort.Read(buffer, (uint)maxLength, ref bytesRead);
                        break;
                }
            }
            catch
            {
                bytesRead = 0;
            }

            return bytesRead;
        }

        //Bytes available to read
        public int BytesToRead
        {
            get
            {
                uint BytesAvailable = 0;
                // Errors are reported as 0 bytes available, and so is a port type not listed.
                try
                {
                    switch (_portType)
                    {
                        case SerialPortType.ComPort:
                            BytesAvailable = (uint)serialPort.BytesToRead;
                            break;
                        case SerialPortType.FtdiD2xx:
                        case SerialPortType.WtProgrammer:
                            ftdiPort.GetRxBytesAvailable(ref BytesAvailable);
                            break;
                    }
                }
                catch
                {
                    BytesAvailable = 0;
                }

                return (int)BytesAvailable;
            }
        }

        // reset cycle
        public void ResetCycle()
        {
            // Asserts the reset line for 500 ms, then releases it and waits briefly. On a WT
            // programmer both RTS and DTR are raised but only DTR is released, so RTS stays set
            // afterwards.
            switch (_portType)
            {
                case SerialPortType.ComPort:
                    {
                        serialPort.RtsEnable = true; // set Reset
                        Thread.Sleep(500);
                        serialPort.RtsEnable = false;
                        Thread.Sleep(50);
                        break;
                    }
                case SerialPortType.FtdiD2xx:
                    {
                        ftdiPort.SetRTS(true);
                        Thread.Sleep(500);
                        ftdiPort.SetRTS(false);
                        Thread.Sleep(10);
                        break;
                    }
                case SerialPortType.WtProgrammer:
                    {
                        ftdiPort.SetRTS(true);
                        ftdiPort.SetDTR(true);
                        Thread.Sleep(500);
                        ftdiPort.SetDTR(false);
                        Thread.Sleep(10);
                        break;
                    }
            }
        }
    }
}
