/*
 * Talks to a device's programming firmware over a serial or FTDI port. Each message goes in a
 * frame made of a start byte, a 16-bit little-endian length, the payload and an 8-bit additive
 * checksum, and each command is answered with a two-byte status reply. Bulk data moves in segments
 * of up to 514 bytes, with a 16-bit CRC covering the whole block. The public info, read, write and
 * erase calls wrap these exchanges in retry loops that count failures by kind. A 100 ms timer
 * counts down a shared counter while Read busy-polls the port, so each exchange sets its timeout
 * before reading, and all calls share that one port and counter.
 */
namespace Isp
{
    using System;
    using System.Timers;

    internal class IspMaster
    {
        /// <summary>
        /// Timer period in milliseconds; SetReceiveTimeout converts millisecond timeouts into a
        /// number of ticks of this period.
        /// </summary>
        private const int TimerReloadTime = 100;

        // Software Version
        //
        public const byte BTL_SOFTWARE_VERSION_LENGTH = 11;

        // sizes for ram buffers
        //
        public const int MAX_PAY_LOAD_SIZE_UART = 516;
        /// <summary>
        /// The frame payload of a data segment also carries a command byte and a control byte, so
        /// 516 - 2 = 514 data bytes fit in one segment.
        /// </summary>
        public const int MAX_SEG_DATA_SIZE_UART = MAX_PAY_LOAD_SIZE_UART - 2;



        #region MASTER_ERASE_BYTE
        //--- Uppermost byte relevantly for erasing functionality.
        //--- Always unused flash in 1 flash block.
        //
        public const byte ERASE_TYPE_MASK = 0x01;

        /// <summary>
        /// EraseFlashMemory sends ERASE_TYPE_AREA as the first erase argument, which SendCommand
        /// packs into a single byte.
        /// </summary>
        public const byte ERASE_TYPE_AREA = 0x02;
        public const byte ERASE_TYPE_STADR = 0x03;
        #endregion


        #region CONVERT_ADDR
        //--- TMS Flash
        //
        public const int FLASH_TYPE_MAIN = 1;
        public const int FLASH_TYPE_BOOT = 2;
        public const int FLASH_TYPE_DATA = 4;
        #endregion

        // InfoType
        public const byte INFO_TYPE_VERSION = 0x01;
        public const byte INFO_TYPE_SEC_FLASH = 0x02;

        /// <summary>
        /// Control byte of a data segment. The top bit marks the first segment, and the low seven
        /// bits hold how many segments still follow it, so counts above 127 wrap.
        /// </summary>
        public const byte CNTRL_SOF = 0x80;
        public const byte CNTRL_CNT_MSK = 0x7F;

        public enum IspResult
        {
            ISP_RES_OK      = 0,
            ISP_RES_NOANSWER   ,
            ISP_RES_NOTRDY     ,        
            ISP_RES_CMD_ERR    ,
            ISP_RES_UNKNOWN    ,
            ISP_RES_ERR_GENERAL  ,
            ISP_RES_ERR_PROTOCOL ,
            ISP_RES_ERR_WRITE_DATA,
            ISP_RES_ERR_READ_DATA,
            ISP_RES_ERR_CRC,
            ISP_RES_ERR_VERIFY,
            ISP_RES_ERR_TIMEOUT,
            ISP_RES_ERR_CHANNEL,
        }
             
        public delegate void EraseProgressHandler(object sender, EraseProgressEventArgs e);

        /// <summary>
        /// Raised directly by EraseFlashMemory, so a handler has to be attached before erasing.
        /// </summary>
        public event EraseProgressHandler EraseProgress;

        private IspSerialPort serialPort;

        private System.Timers.Timer receiveTimer;
        /// <summary>
        /// Ticks left before Read gives up. Read loads it and polls it, while the timer's Elapsed
        /// handler decrements it on its own thread.
        /// </summary>
        private int receiveTimeoutCounter;
        /// <summary>
        /// Tick count that Read loads into the counter; set by SetReceiveTimeout before each
        /// exchange.
        /// </summary>
        private int receiveTimeout;

        public IspMaster()
        {
            receiveTimer = new System.Timers.Timer(TimerReloadTime);
            receiveTimer.Elapsed +=
                new ElapsedEventHandler(OnReceiveTimeoutHandler);
            // With AutoReset on, the timer keeps firing every period from Read's Start until its
            // Stop.
            receiveTimer.AutoReset = true;
            receiveTimer.Enabled = false;

            serialPort = new IspSerialPort();
        }

        /// <summary>
        /// Closes the port on finalization if ClosePort was not called earlier.
        /// </summary>
        ~IspMaster()
        {
            serialPort.Close();
        }

        public bool OpenPort(String portName, UInt32 baudrate)
        {
            return serialPort.OpenSerialPort(portName, baudrate);
        }
        
        public bool OpenFTDIPort(UInt32 index, UInt32 baudrate)
        {
            return serialPort.OpenFtdiPort(index, baudrate);
        }
        
        public void ClosePort()
        {
            serialPort.Close();
        }

        private void SetReceiveTimeout(int time)
        {
            // Divides with rounding down and adds one tick: 200 ms gives 3 ticks, 300 gives 4, and
            // 100 or 5 give 2 and 1. Because the first tick comes one full period after Start, the
            // real wait is about ticks × 100 ms.
            receiveTimeout = (time / TimerReloadTime) + 1;
        }

        private IspResult EvaluateResponse(byte [] data)
        {
            IspResult result = IspResult.ISP_RES_UNKNOWN;
                        
            // A status reply has the response command in payload byte 0 and the status code in
            // byte 1.
            if(data[0] != (byte)Command.CMD_RESPONSE)
            {
                return IspResult.ISP_RES_ERR_PROTOCOL;
            }

            switch(data[1])  
            {
                case (byte)Response.RES_OK:
                    result = IspResult.ISP_RES_OK;
                    break;

                case (byte)Response.RES_ASK:
                    // RES_ASK counts as success, the same as RES_OK.
                    result = IspResult.ISP_RES_OK;
                    break;

                case (byte)Response.RES_ERR:
                    result = IspResult.ISP_RES_CMD_ERR;
                    break;

                case (byte)Response.RES_CRC_ERR:
                    result = IspResult.ISP_RES_ERR_CRC;
                    break;

                case (byte)Response.RES_WRITE_ERR:
                    result = IspResult.ISP_RES_ERR_WRITE_DATA;
                    break;

                default:
                    result = IspResult.ISP_RES_UNKNOWN;
                    break;
            }
           
            return result;
        }

        private IspResult Write(byte[] buffer, int length)
        {
            IspResult result = IspResult.ISP_RES_UNKNOWN;
            Byte crc = 0;

            // Frame layout: 0x05, length low byte, length high byte, then the payload, then one
            // checksum byte, which makes 4 bytes of overhead.
            Byte[] myBuffer = new Byte[length + 4];

            myBuffer[0] = 0x05;
            myBuffer[1] = (byte)(length & 0xFF);
            myBuffer[2] = (byte)((length & 0xFF00) >> 8);
            Array.Copy(buffer, 0, myBuffer, 3, length);

            // The checksum is the byte sum of the payload only, wrapping at 256. For example, 0xF0
            // + 0x20 gives 0x10.
            for (int i = 0; i < length; i++)
            {
                crc += buffer[i];
            }

            myBuffer[length + 3] = crc;

            // Anything short of the whole frame counts as a write error.
            if (serialPort.Write(myBuffer, length + 4) != (length + 4))
            {
                result = IspResult.ISP_RES_ERR_WRITE_DATA;
            }
            else
            {
                result = IspResult.ISP_RES_OK;
            }

            return result; 
        }

        private IspResult Read(ref byte [] buffer, ref int length, int bytesToRead)
        {
            IspResult result = IspResult.ISP_RES_UNKNOWN;
            int size;
            Byte crc = 0;
            
            // Busy-waits until a full frame (4 framing bytes plus the expected payload) is
            // buffered or the counter reaches zero. The loop does not sleep between checks.
            receiveTimer.Start();
            receiveTimeoutCounter = receiveTimeout;

            try
            {
                while ((receiveTimeoutCounter > 0) && (result != IspResult.ISP_RES_OK))
                {
                    if (serialPort.BytesToRead >= ( 4 + bytesToRead ))
                    {
                        result = IspResult.ISP_RES_OK;
                    }
                }

                receiveTimer.Stop();

                if (result == IspResult.ISP_RES_OK)
                {
                    Byte[] myBuffer = new Byte[4 + bytesToRead];
                    // Reads exactly the expected frame size; any extra bytes stay in the port
                    // buffer for the next Read.
                    UInt32 bytesread = serialPort.Read(myBuffer, 4 + bytesToRead);

                    if (myBuffer[0] == 0x05)
                    {
                        // The length field is little-endian, as in Write.
                        size = myBuffer[1];
                        size += myBuffer[2] << 8;

                        // The declared length has to account for every byte actually read, so a
                        // frame of a different size is rejected with length 0.
                        if (size > 0)
                        {
                            //Check data length
                            if (bytesread != size + 4)
                            {
                                result = IspResult.ISP_RES_ERR_PROTOCOL;
                                length = 0;
                            }
                            else
                            {
                                // The caller's buffer has to hold size bytes; length is set only
                                // when the checksum also matches.
                                Array.Copy(myBuffer, 3, buffer, 0, size);

                                for (int i = 0; i < size; i++)
                                {
                                    crc += myBuffer[i+3];
                                }

                                if (myBuffer[size + 3] == crc)
                                {
                                    result = IspResult.ISP_RES_OK;
                                    length = size;
                                }
                                else
                                {
                                    result = IspResult.ISP_RES_ERR_PROTOCOL;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The counter ran out before enough bytes arrived.
                    result = IspResult.ISP_RES_NOANSWER;
                }
            }
            catch
            {
                // Any exception thrown by the port during the read becomes a read-data error.
                result = IspResult.ISP_RES_ERR_READ_DATA;
            }

            return result;
        }

        private void ResetCycle()
        {
            serialPort.ResetCycle();
        }

        private void OnReceiveTimeoutHandler(Object source, ElapsedEventArgs e)
        {
            // The guard keeps the counter at zero if ticks arrive after it runs out but before
            // Read stops the timer.
            if (receiveTimeoutCounter > 0)
            {
                receiveTimeoutCounter --;
            }          
        }

        /// <summary>
        /// Receives length data bytes plus a 2-byte CRC as numbered segments. Each segment frame
        /// carries CMD_DATA, the expected control byte and up to 514 data bytes. Segments are
        /// appended in order, and on a CRC match the data is copied to the caller's buffer, which
        /// must hold length bytes.
        /// </summary>
        private IspResult GetData(ref byte[] data, int length)
        {
            IspResult result = IspResult.ISP_RES_OK;
            int size = 0;
            UInt32 crc;
            int  cntr, seg_cnt;
            int data_length = length + 2;
            int seg_data_buf_length, seg_data_length;
            byte[] seg_data_in;
            byte[] seg_data_out;
            int seg_data_out_p=0;

            //Data 
            seg_data_out = new byte[data_length];

            // prozess beginnt
            seg_cnt = data_length / MAX_SEG_DATA_SIZE_UART;
            // Rounds the segment count up. Example: length 1000 gives data_length 1002, which is
            // one full 514-byte segment plus a 488-byte remainder, so 2 segments.
            if ((data_length % MAX_SEG_DATA_SIZE_UART) > 0) seg_cnt++;
                    seg_data_buf_length = MAX_SEG_DATA_SIZE_UART;
                    seg_data_in = new byte[seg_data_buf_length + 2];
            // The first expected control byte is SOF plus the number of segments that follow. For
            // 2 segments that is 0x80 | 1 = 0x81.
            cntr = CNTRL_SOF | ((seg_cnt - 1) & CNTRL_CNT_MSK);

              // 100 ms becomes 2 ticks, which Read reloads at the start of every segment.
              this.SetReceiveTimeout(TimerReloadTime);

            while ((seg_cnt > 0) && (result == IspResult.ISP_RES_OK))
                        {
                // Full 514-byte segments, then the last one takes whatever remains, e.g. 488.
                seg_data_length = data_length > seg_data_buf_length ? seg_data_buf_length : data_length;
                result = Read(ref seg_data_in, ref size, seg_data_length + 2);

                if (result == IspResult.ISP_RES_OK)
                {
                    // A 2-byte payload that starts with the response command is treated as a
                    // status reply, not data.
                    if ((size == 2) && (seg_data_in[0] == (byte)Command.CMD_RESPONSE))
                    {
                        result = EvaluateResponse(seg_data_in);
                    }
                    else if (size != (seg_data_length + 2))
                    {
                        result = IspResult.ISP_RES_ERR_READ_DATA;
                    }
                    else if (seg_data_in[0] != (byte)Command.CMD_DATA)
                    {
                        result = IspResult.ISP_RES_ERR_PROTOCOL;
                    }
                    else if (seg_data_in[1] != cntr)
                    {
                        // A control byte other than the expected one means a segment is out of
                        // order or missing.
                        result = IspResult.ISP_RES_ERR_PROTOCOL;
                    }
                            else
                            {
                        Array.Copy(seg_data_in, 2, seg_data_out, seg_data_out_p, seg_data_length);
                        seg_data_out_p += seg_data_length;
                        seg_cnt--;
                        data_length -= seg_data_length;
                        // Later segments carry no SOF bit, only the count still to come. In the
                        // 2-segment example the second segment expects 0x00.
                        cntr = (seg_cnt - 1) & CNTRL_CNT_MSK;
                    }
                }
            }

            // prozess beendet!

            if (result == IspResult.ISP_RES_OK)
            {
                // The CRC covers only the data bytes, and the sender puts its high byte before its
                // low byte after the data.
                crc = Crc.calc(seg_data_out, length);

                if ((seg_data_out[length] != (byte)(crc >> 8)) ||
                    (seg_data_out[length+1] != (byte)crc))
                {
                    result = IspResult.ISP_RES_ERR_CRC;
                }
                else
                {
                    // Copies only after the CRC matches, so the caller's buffer is left untouched
                    // on any failure.
                    for (int i=0; i<length; i++)
                    {
                        data[i] = seg_data_out[i];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sends length bytes plus a CRC, split into segments the same way GetData expects them.
        /// Between segments it briefly listens for an early reply from the device, and after the
        /// last segment it waits for the final status reply.
        /// </summary>
        private IspResult WriteData(byte[] data, int length)
        {
            IspResult result = IspResult.ISP_RES_OK;
            IspResult answer;
            UInt32 crc;
            byte  cntr;
            int seg_cnt, seg_buf_length, seg_length;
            int data_length = length + 2;
            int data_out_p = 0;
            byte[] segDataOut;

            segDataOut = new byte[data_length];

            // CRC über alle Daten bilden
            crc = Crc.calc(data, length);

            //add crc to data
            Array.Copy(data, 0, segDataOut, 0, length);
            // Appends the CRC high byte first, matching the order GetData checks on receive.
            segDataOut[length] = (byte)(crc >> 8);
            segDataOut[length+1] = (byte)crc;

            //segment data if nessessary
            seg_cnt = data_length / MAX_SEG_DATA_SIZE_UART;
            if ((data_length % MAX_SEG_DATA_SIZE_UART) > 0) seg_cnt++; 

            seg_buf_length = MAX_SEG_DATA_SIZE_UART;
            Byte[] seg_buf = new Byte[seg_buf_length + 2];

            // The control byte is built as in GetData: SOF plus the remaining count first, then
            // only the count.
            cntr = (byte) (CNTRL_SOF | ((seg_cnt - 1) & CNTRL_CNT_MSK));

            while ((seg_cnt > 0) && (result == IspResult.ISP_RES_OK))
            {
                seg_length = data_length > seg_buf_length ? seg_buf_length : data_length;

                seg_buf[0] = (byte)Command.CMD_DATA;
                seg_buf[1] = cntr;
                Array.Copy(segDataOut, data_out_p, seg_buf, 2, seg_length);
                if ((result = Write(seg_buf, seg_length + 2)) == IspResult.ISP_RES_OK)
                {
                    seg_cnt--;
                    data_out_p += seg_length;
                    data_length -= seg_length;
                    cntr = (byte) ((seg_cnt - 1) & CNTRL_CNT_MSK);

                    if (seg_cnt > 0)
                    {
                        // GetResponse(5) waits about one tick. Silence means the device wants the
                        // next segment; any reply ends the loop and becomes the result.
                        if ((answer = GetResponse(5)) != IspResult.ISP_RES_NOANSWER)
                        {
                            result = answer;
                            break;
                        }
                    }
                }
            }

            // The final reply gets 300 ms, which is 4 ticks.
            if (result == IspResult.ISP_RES_OK)
            {
                // Antwort des Targets
                result = GetResponse(300);
            }

            return result;
        }

        /// <summary>
        /// Calls the port's ResetCycle, then sends the test command up to 10 times. Each try waits
        /// for a reply with the default 200 ms timeout, and the last result is returned.
        /// </summary>
        public IspResult InitProgrammingMode()
        {
            IspResult result = IspResult.ISP_RES_UNKNOWN;

            ResetCycle();

            for (int i=0; i<10; i++)
            {
                result = SendCommand(Command.CMD_TEST, 0, 0, 0);
                if (result == IspResult.ISP_RES_OK)
                {
                    break;
                }
            }

            return result;
        }

        public IspResult ExitProgrammingMode()
        {
            return SendCommand(Command.CMD_RESET, 0, 0, 0);
        }

        /// <summary>
        /// Waits for a frame with a 2-byte payload and maps it through EvaluateResponse.
        /// </summary>
        public IspResult GetResponse(int readTimeout=200)
        {
            Byte[] myBuffer = new Byte[10];
            int length = 0;

            SetReceiveTimeout(readTimeout);

            Read(ref myBuffer, ref length, 2);

            // Read sets length only for a well-formed frame with a matching checksum. Timeouts,
            // bad frames, checksum mismatches and port exceptions therefore all come back as
            // NOANSWER.
            if(length != 2)
            {
                return IspResult.ISP_RES_NOANSWER;
            }

            return EvaluateResponse(myBuffer); 
        }

        /// <summary>
        /// Packs the command and its arguments into a payload, sends it as one frame, and waits for
        /// the status reply with GetResponse's default timeout.
        /// </summary>
        public IspResult SendCommand(Command cmd, UInt32 arg1 = 0, UInt32 arg2 = 0, UInt32 arg3 = 0)
        {
            IspResult result = IspResult.ISP_RES_UNKNOWN;
            Byte[] cmdBuffer = new byte[1];

            int size = 0;

            switch (cmd)
            {
                case Command.CMD_RESET:
                case Command.CMD_TEST:
                    size = 1;
                    cmdBuffer = new byte[size];  
                    cmdBuffer[0] = (Byte)cmd;
                    break;

                case Command.CMD_WRITE:
                case Command.CMD_READ:
                    size = 6;
                    cmdBuffer = new byte[size];                          // arg3 nicht verwendet
                    cmdBuffer[0] = (Byte)cmd;
                    // arg1 is a 24-bit little-endian address and arg2 a 16-bit little-endian
                    // length. Example: address 0x012345 and length 0x0100 give payload cmd, 45,
                    // 23, 01, 00, 01.
                    cmdBuffer[1] = (Byte)((arg1 & 0x000000FF) >> 0);
                    cmdBuffer[2] = (Byte)((arg1 & 0x0000FF00) >> 8);
                    cmdBuffer[3] = (Byte)((arg1 & 0x00FF0000) >> 16);
                    cmdBuffer[4] = (Byte)((arg2 & 0x000000FF) >> 0);
                    cmdBuffer[5] = (Byte)((arg2 & 0x0000FF00) >> 8);
                    break;

                case Command.CMD_ERASE:
                    size = 8;
                    cmdBuffer = new byte[size];
                    cmdBuffer[0] = (Byte)cmd;
                    // Erase payload: one byte from arg1, then arg2 and arg3 each as 24-bit
                    // little-endian values.
                    cmdBuffer[1] = (Byte)((arg1 & 0x000000FF) >> 0);
                    cmdBuffer[2] = (Byte)((arg2 & 0x000000FF) >> 0);
                    cmdBuffer[3] = (Byte)((arg2 & 0x0000FF00) >> 8);
                    cmdBuffer[4] = (Byte)((arg2 & 0x00FF0000) >> 16);
                    cmdBuffer[5] = (Byte)((arg3 & 0x000000FF) >> 0);
                    cmdBuffer[6] = (Byte)((arg3 & 0x0000FF00) >> 8);
                    cmdBuffer[7] = (Byte)((arg3 & 0x00FF0000) >> 16);
                    break;

                case Command.CMD_INFO:
                    size = 2;
                    cmdBuffer = new byte[size];
                    cmdBuffer[0] = (Byte)cmd;
                    cmdBuffer[1] = (Byte)((arg1 & 0x000000FF) >> 0);
                    break;

                // Any other command keeps size 0, so Write sends a frame with an empty payload.
                default:
                    break;
            }

            result = Write(cmdBuffer, size);

            if (result == IspResult.ISP_RES_OK)
            {
                result = GetResponse();
            }

            return result; 
        }

        /// <summary>
        /// Retries the info request while it fails with a timeout, read error or CRC error, each
        /// allowed two occurrences. The loop stops when any budget reaches zero, so there are at
        /// most 4 attempts: one of each kind, then a fourth failure of any kind.
        /// </summary>
        public IspResult GetBootloaderVersion(ref byte[] btlVersion)
        {
            IspResult result;

            int NUMBER_OF_CRC_TRIES = 2;
            int NUMBER_OF_READ_TRIES = 2;
            int NUMBER_OF_TIMEOUT_TRIES = 2;

            do
            {
                if ((result = SendCommand(Command.CMD_INFO, INFO_TYPE_VERSION)) == IspResult.ISP_RES_OK)
                {
                    // btlVersion has to hold at least BTL_SOFTWARE_VERSION_LENGTH (11) bytes.
                    result = GetData(ref btlVersion, BTL_SOFTWARE_VERSION_LENGTH);
                }

                switch  (result)
                {
                    case IspResult.ISP_RES_NOANSWER:
                        NUMBER_OF_TIMEOUT_TRIES--;
                        break;

                    case IspResult.ISP_RES_ERR_READ_DATA:
                        NUMBER_OF_READ_TRIES--;
                        break;

                    case IspResult.ISP_RES_ERR_CRC:
                        NUMBER_OF_CRC_TRIES--;
                        break;

                    // Success and every result not counted above return at once.
                    default:
                        return result;
                }  
    
            } while ((NUMBER_OF_CRC_TRIES > 0) && (NUMBER_OF_READ_TRIES > 0) && (NUMBER_OF_TIMEOUT_TRIES > 0));
              
            return result;      
        }

        /// <summary>
        /// Uses the same retry budgets as GetBootloaderVersion. The area is filled from the
        /// received buffer only when the read succeeds.
        /// </summary>
        public IspResult GetSecureFlashArea(ref SecFlashArea secFlashArea)
        {
            IspResult result;

            int NUMBER_OF_CRC_TRIES = 2;
            int NUMBER_OF_READ_TRIES = 2;
            int NUMBER_OF_TIMEOUT_TRIES = 2;
            byte[] outBuffer = new byte[SecFlashArea.bufferSize];

            do
            {
                if ((result = SendCommand(Command.CMD_INFO, INFO_TYPE_SEC_FLASH)) == IspResult.ISP_RES_OK)
                {
                    result = GetData(ref outBuffer, outBuffer.Length);
                }

                switch (result)
                {
                    case IspResult.ISP_RES_ERR_CRC:
                        NUMBER_OF_CRC_TRIES--;
                        break;

                    case IspResult.ISP_RES_NOANSWER:
                        NUMBER_OF_TIMEOUT_TRIES--;
                        break;

                    case IspResult.ISP_RES_ERR_READ_DATA:
                        NUMBER_OF_READ_TRIES--;
                        break;

                    default:
                        // Any other result is returned unchanged, with secFlashArea left as it
                        // was.
                        if (result == IspResult.ISP_RES_OK)
                            secFlashArea.SetByBuffer(outBuffer);
                        return result;
                }

            } while ((NUMBER_OF_CRC_TRIES > 0) && (NUMBER_OF_READ_TRIES > 0) && (NUMBER_OF_TIMEOUT_TRIES > 0));

            return result;
        }

        /// <summary>
        /// Requests length bytes from address and receives them into data. Length is sent as 16
        /// bits, so it has to fit in that field, and the caller's array is filled in place.
        /// </summary>
        public IspResult ReadFromFlashMemory(Byte[] data, UInt32 address, int length)
        {
            IspResult result;

            int NUMBER_OF_CRC_TRIES = 2;
            int NUMBER_OF_READ_TRIES = 2;

            do
            {
                // EEPROM lesen
                if ((result = SendCommand(Command.CMD_READ, address, (UInt32)length)) == IspResult.ISP_RES_OK)
                {
                    result = GetData(ref data, length);
                }
                else
                {
                    // A failed read command is returned at once without a retry.
                    return result;
                }

                switch (result)
                {
                    case IspResult.ISP_RES_ERR_READ_DATA:
                        NUMBER_OF_READ_TRIES--;
                        break;

                    case IspResult.ISP_RES_ERR_CRC:
                        NUMBER_OF_CRC_TRIES--;
                        break;

                    default:
                        return result;
                }

                // This check ends the loop as soon as either budget reaches zero, so the while
                // condition never decides. That allows at most 3 attempts: one read error, one CRC
                // error, then any third failure.
                if ((NUMBER_OF_CRC_TRIES <= 0) ||
                    (NUMBER_OF_READ_TRIES <= 0))
                {
                    return result;
                }

            } while ((NUMBER_OF_CRC_TRIES >= 0) &&
                     (NUMBER_OF_READ_TRIES >= 0));


            return result;
        }

        /// <summary>
        /// Sends the write command, then the data. The whole pair is repeated on read errors (2
        /// allowed), missing replies (3) or CRC errors (2), which allows at most 5 passes.
        /// </summary>
        public IspResult WriteToFlashMemory(Byte[] data, UInt32 address, int size)
        {
            IspResult result; 
     
            int NUMBER_OF_CRC_TRIES = 2;
            int NUMBER_OF_READ_TRIES = 2;
            int NUMBER_OF_TIMEOUT_TRIES = 2;
            int NUMBER_OF_DATA_TIMEOUT_TRIES = 3;

            // FLASH beschreiben
            do
            {
                // Retries the command itself on any failure. The first pass gets 2 tries; later
                // passes get 3 because of the reset below.
                do
                {
                    result = SendCommand(Command.CMD_WRITE, address, (UInt32)size);
                    if (result != IspResult.ISP_RES_OK)
                    {
                        NUMBER_OF_TIMEOUT_TRIES--;
                    }
                } while ((result != IspResult.ISP_RES_OK) && 
                         (NUMBER_OF_TIMEOUT_TRIES > 0));

                if (result != IspResult.ISP_RES_OK)
                {
                    return result;
                }

                // Resets the command retry budget for the next pass.
                NUMBER_OF_TIMEOUT_TRIES = 3;

                // Daten schreiben
                result = WriteData(data, size);

                switch (result)
                {
                    case IspResult.ISP_RES_ERR_READ_DATA:
                        NUMBER_OF_READ_TRIES--;
                        break;

                    case IspResult.ISP_RES_NOANSWER:
                        NUMBER_OF_DATA_TIMEOUT_TRIES--;
                        break;

                    case IspResult.ISP_RES_ERR_CRC:
                        NUMBER_OF_CRC_TRIES--;
                        break;

                    default:
                        return result;
                }

            } while ((NUMBER_OF_CRC_TRIES > 0) &&
                     (NUMBER_OF_READ_TRIES > 0) &&
                     (NUMBER_OF_DATA_TIMEOUT_TRIES > 0));
            
            return result;
        }

        /// <summary>
        /// Starts an area erase, then polls for the completion reply up to 20 times at about 200 ms
        /// each. Before each poll it raises EraseProgress; an unanswered erase becomes a timeout
        /// result.
        /// </summary>
        public IspResult EraseFlashMemory(FlashArea flashArea)
        {
            // Flash-Bereich löschen
            IspResult result = SendCommand(Command.CMD_ERASE, ERASE_TYPE_AREA, (byte)flashArea);
            if (result == IspResult.ISP_RES_OK)
            {
                const int eraseTimeout = 20; // 2 Sekunden auf Antwort warten
                int timeout = eraseTimeout;
                int progress;

                do
                {
                    // Progress rises in 5 % steps: poll 1 reports (0 × 100) / 20 = 0, poll 2
                    // reports 5, and the 20th poll reports 95.
                    progress = (((eraseTimeout - timeout) * 100) / eraseTimeout);
                    EraseProgress(this, new EraseProgressEventArgs(flashArea, progress));
                    result = GetResponse(TimerReloadTime);
                } while (--timeout > 0 && result == IspResult.ISP_RES_NOANSWER);

                // Reports the last computed progress once more after polling, which is at most 95.
                EraseProgress(this, new EraseProgressEventArgs(flashArea, progress));

                // All 20 polls passed without a reply.
                if(result == IspResult.ISP_RES_NOANSWER)
                {
                    return IspResult.ISP_RES_ERR_TIMEOUT;
                }
            }

            return result; 
        }
    }
}
