using System;
using SRec;
using Isp;
using Types;
using System.Collections.Generic;
using System.IO;

using System.Windows.Forms;
using System.Resources;

namespace Update_700P
{
    internal class UpdateProcess
    {
        #region Enums

        public enum Result
        {
            Ok,                         // no error occurred
            ComErr,                     // com-port error
            ComNotOpen,                 // com-port could not be opened
            BtlNotRunning,              // starting bootloader failed
            ReadingErr,                 // reading device information/data failed
            WritingErr,                 // writing data into flash failed
            ErasingErr,                 // erasing flash failed
            FileLoadErr,                // loading software file failed
            AccessDeniedErr             // update software file contains parts of secure flash area
        };

        /// <summary>
        /// show current state of opened file (s-record)
        /// </summary>
        public enum FileCheckState
        {
            FileOk,                      // s-record is valid
            FileErrorInvalid,            // s-record is corrupt
            FileContainsSecFlash,        // s-record contains secure flash area
            FileContainsBtlCode          // s-record contains bootloader code
        };

        #endregion

        /// <summary>
        /// bootloader information
        /// </summary>
        public BootloaderInfo Bootloader { get; }

        /// <summary>
        /// holds information about the current connected device
        /// </summary>
        public Types.DeviceRegisterData RegisterData { get { return _deviceInfo; } }

        private Types.DeviceRegisterData _deviceInfo;
        private IspMaster ispMaster;
        private bool IsComPortOpen;
        private bool IsBootloaderStarted;

        int numberOfRecords;

        /// <summary>
        /// asynchronous progress (event) handler
        /// </summary>
        public IProgress<UpdateProgressEventArgs> UpdateProgress;    // progress event handler

        /// <summary>
        /// constructor
        /// </summary>
        /// 
        public UpdateProcess()
        {
            ispMaster = new IspMaster();
            ispMaster.EraseProgress += new IspMaster.EraseProgressHandler(OnErasingProgressHandler);
            Bootloader = new BootloaderInfo();

            // initialization of private members            
            _deviceInfo = new Types.DeviceRegisterData();

            // actual update state (1. port opened, 2. bootloader running)
            IsComPortOpen = false;
            IsBootloaderStarted = false;
        }


        /// <summary>
        /// read bootloader info & start bootloader
        /// </summary>
        /// <returns> UpdateError code </returns>
        public Result ConnectBootLoader(string port)
        {        
            Result result = Result.ComErr;

            // initialize COM-port/FTDI link
            if ((port != "") && (!IsComPortOpen))
            {
                if (port.StartsWith("COM"))
                {
                    IsComPortOpen = ispMaster.OpenPort(port, 115200);
                }
                else
                {
                    try
                    {
                        uint ftdiIndex = Convert.ToUInt32(port);
                        IsComPortOpen = ispMaster.OpenFTDIPort(ftdiIndex, 115200);
                    }
                    catch { }
                }

                // start bootloader (=> present device request)
                if (IsComPortOpen)
                {
                    if (ispMaster.InitProgrammingMode() == IspMaster.IspResult.ISP_RES_OK)
                    {
                        IsBootloaderStarted = true;
                        result = _loadBootloaderInfo();    // read bootloader info
                        if (result == Result.Ok)
                            result = _readDeviceInfo();        // read device info
                    }
                    else
                    {
                        ispMaster.ClosePort();
                    }
                }
                else
                {
                    result = Result.ComNotOpen;
                }
            }

            if (result != Result.Ok)
            {
                DisconnectBootloader();
                result = Result.ComErr;
            }

            return result;
        }


        /// <summary>
        /// stop bootloader & close open COM-port
        /// </summary>
        /// <returns></returns>
        public Result DisconnectBootloader()
        {
            // stop bootloader
            if (IsBootloaderStarted)
            {
                ispMaster.ExitProgrammingMode();
                IsBootloaderStarted = false;
            }

            // close open COM port
            if (IsComPortOpen)
            {
                ispMaster.ClosePort();
                IsComPortOpen = false;
            }

            return Result.Ok;
        }


        #region Bootloader

        /// <summary>
        /// read information about bootloader (version, settings)
        /// </summary>
        private Result _loadBootloaderInfo()
        {
            Result result = Result.ReadingErr;

			// bootloader have to be run
            if (!IsBootloaderStarted)
                return result;

            byte[] version = new byte[500];
            if (ispMaster.GetBootloaderVersion(ref version) == IspMaster.IspResult.ISP_RES_OK)
            {
                Bootloader.Version = System.Text.Encoding.ASCII.GetString(version, 0, IspMaster.BTL_SOFTWARE_VERSION_LENGTH).TrimEnd('\0');
                SecFlashArea secArea = new SecFlashArea();
                if (ispMaster.GetSecureFlashArea(ref secArea) == IspMaster.IspResult.ISP_RES_OK)
                {
                    Bootloader.SecArea = secArea;
                    result = Result.Ok;
                }
            }

            return result;
        }


        /// <summary>
        /// read actual device register content 
        /// </summary>
        /// <returns></returns>
        private Result _readDeviceInfo()
        {
            Result result = Result.BtlNotRunning;

            // bootloader have to be run
            if (!IsBootloaderStarted)
                return result;

            uint dataReadAddress = Bootloader.SecArea.datLow;
            int length = 125;

            byte[] deviceData = new byte[length];
            if (ispMaster.ReadFromFlashMemory(deviceData, dataReadAddress, length) == IspMaster.IspResult.ISP_RES_OK)
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(deviceData));
                _deviceInfo.VendorID = reader.ReadUInt32();
                _deviceInfo.ProductCode = reader.ReadUInt32();
                _deviceInfo.RevisionNr = reader.ReadUInt32();
                _deviceInfo.SerialNr = reader.ReadUInt32();
                _deviceInfo.Name = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(31)).TrimEnd('\0');
                _deviceInfo.Type = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(31)).TrimEnd('\0');
                _deviceInfo.HwVersion = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(16)).TrimEnd('\0');
                _deviceInfo.Partnumber = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(21)).TrimEnd('\0');
                _deviceInfo.FamilyCode = reader.ReadUInt32();
                _deviceInfo.FirstProgDate = reader.ReadUInt32();
                result = Result.Ok;
            }

            return result;
        }
#endregion

#region ErasingProgress

        Result _eraseFlash(FlashArea flashArea)
        {
            Result result = Result.ErasingErr;

            // bootloader have to be run
            if (!IsBootloaderStarted)
                return Result.BtlNotRunning;

            if (ispMaster.EraseFlashMemory(flashArea) == IspMaster.IspResult.ISP_RES_OK)
            {
                result = Result.Ok;
            }

            return result;

        }
        
        private void OnErasingProgressHandler(Object source, EraseProgressEventArgs e)
        {
            switch (e.EventType)
            {
                case FlashArea.MainFlash: UpdateProgress.Report(new UpdateProgressEventArgs(UpdateEvent.Event_Erasing_Main, e.Progress)); break;
                case FlashArea.BootFlash: UpdateProgress.Report(new UpdateProgressEventArgs(UpdateEvent.Event_Erasing_Boot, e.Progress)); break;
                case FlashArea.DataFlash: UpdateProgress.Report(new UpdateProgressEventArgs(UpdateEvent.Event_Erasing_Data, e.Progress)); break;
                default: break;
            }
        }
        
#endregion

#region WritingProgress
        /// <summary>
        /// write software file (s-record) into flash memory (main, boot, data)
        /// </summary>
        /// <param name="fileName">Path to S-Record-File</param>
        /// <returns> UpdateError code </returns>
        public Result WriteSrecFile(string fileName)
        {
            Result result = Result.WritingErr;
            UpdateEvent writeEvent = UpdateEvent.Event_Writing_Main;

            int percent = 0;                                    // progress in percent [%]
            FlashArea eraseArea = FlashArea.MainFlash;          // target memory area [main/data/boot]

            // bootloader have to be run
            if (!IsBootloaderStarted)
                return Result.BtlNotRunning;

            // open input file
            switch (CheckRecordFile(fileName))
            {
                case FileCheckState.FileOk:
                    eraseArea = FlashArea.MainFlash; 
                    writeEvent = UpdateEvent.Event_Writing_Main;
                    result = Result.Ok;
                    break;

                case FileCheckState.FileContainsBtlCode:
                    eraseArea = FlashArea.BootFlash; 
                    writeEvent = UpdateEvent.Event_Writing_Boot;
                    result = Result.Ok;
                    break; 

                case FileCheckState.FileContainsSecFlash:
                    result = Result.AccessDeniedErr;
                    break;

                case FileCheckState.FileErrorInvalid:
                default:
                    result = Result.FileLoadErr;
                    break;
            }

            // erase flash memory (main/data/boot)
            if ((result == Result.Ok) && (_eraseFlash(eraseArea) != Result.Ok))
            {
                result = Result.ErasingErr;
            }

            // write whole s-record-file into flash memory
            if (result == Result.Ok)
            {
                // open software file
                StreamReader prgFile = new StreamReader(fileName);

                SRec.SRecord srec = new SRec.SRecord();
                SRec.SRecordStructure record;

                int rcnt = 0;
                using (prgFile)
                while (!prgFile.EndOfStream)
                {
                    record = srec.Read(prgFile);                // read single record
                    if (srec.Status == ErrCode.ErrCode_OK)      // record is ok
                    {
                        if ((record.type >= (int)SRecType.Type_S1) && (record.type <= (int)SRecType.Type_S3))
                        {
                            percent = (rcnt++ * 100) / numberOfRecords;
                            UpdateProgress.Report(new UpdateProgressEventArgs(writeEvent, percent));
                           
                            if (ispMaster.WriteToFlashMemory(record.data, record.address, record.dataLen) != IspMaster.IspResult.ISP_RES_OK)
                            {
                                result = Result.WritingErr;
                                break;  // stop session
                            }
                        }
                    }
                }
            }

            return result;
        }
#endregion

#region VerifySoftware

        public static bool VerifySoftware(FirmwareInfo info, DeviceRegisterData registerData)
        {
            string partner;
            bool result = false;

            // search for assigned partner
            Dictionary<uint, string> softwareReferences = new Dictionary<uint, string>
            {
            {0x10A0, "EAE1096" },
	        {0x101A, "EAE1097" },
	        {0x1070, "EAE1112" },
	        {0x1071, "EAE1112" },
	        {0x1050, "EAE1112" },
	        {0x1021, "EAE1112" }
            };

            if (softwareReferences.TryGetValue(registerData.ProductCode, out partner))
            {
                if (info.SoftwareNumber == partner)
                {
                    result = true;
                }
            }

            return result;
        }
#endregion

#region FileAccess
        /// <summary>
        /// parse srec file for cpu name and software number
        /// </summary>
        /// <param name="fileName">absolute path to software file</param>
        /// <returns>firmware information (empty on error)</returns>
        public static FirmwareInfo GetFirmwareInfo(string fileName)
        {
            FirmwareInfo info = new FirmwareInfo();

            try
            {
                // open software file
                StreamReader prgFile = new StreamReader(fileName);

                SRec.SRecord srec = new SRec.SRecord();
                SRec.SRecordStructure record;

                MemoryImage firmware = new MemoryImage(0xFF8000, 24);
                Types.AddressRange flashReadArea = new AddressRange(0xFF8000, 24);

                using (prgFile)
                while (!prgFile.EndOfStream)
                {
                    // read single record
                    record = srec.Read(prgFile);

                    // record is ok
                    if (srec.Status == ErrCode.ErrCode_OK)
                    {
                        if ((record.type >= (int)SRecType.Type_S1) && (record.type <= (int)SRecType.Type_S3))
                        {
                            AddressRange recordRange = new AddressRange(record.address, record.dataLen);
                            if (flashReadArea.IntersectsRange(recordRange))
                            {
                                firmware.Write(record.address, record.data, record.dataLen);
                            }
                        }
                    }
                }

                // required parts for checks
                info.CpuName = System.Text.Encoding.Default.GetString(firmware.GetAt(0x00, 16)).TrimEnd('\0');
                info.SoftwareNumber = System.Text.Encoding.Default.GetString(firmware.GetAt(0x10, 8)).TrimEnd('\0');
            }
            catch  // ignore every error while opening and reading exisiting firmware
            {
            }

            return info;
        }

#endregion
 
        /// <summary>
        /// checking content of S-Record-File
        /// </summary>
        /// <param name="fileName">absolute path to file for checking</param>
        /// <returns>FileOk: no corrupt data, FileErrorInvalid: incorrect structure, FileContainsSecFlash: includes protected memory area, FileContainsBtlCode: includes bootloader code</returns>
        internal FileCheckState CheckRecordFile(string fileName)
        {
            StreamReader prgFile;

            // open software file
            try
            {
                prgFile = new StreamReader(fileName);
            }
            catch (Exception) { return FileCheckState.FileErrorInvalid; }

            SRec.SRecord srec = new SRec.SRecord();
            SRec.SRecordStructure record;

            AddressRange btlRange = new AddressRange(Bootloader.SecArea.btlLow, Bootloader.SecArea.btlHigh);
            AddressRange dataRange = new AddressRange(Bootloader.SecArea.datLow, Bootloader.SecArea.datHigh);

            FileCheckState fileCheckState = FileCheckState.FileOk;

            numberOfRecords = 0;
            using (prgFile)
            while (!prgFile.EndOfStream)
            {
                record = srec.Read(prgFile);            // read single record
                if (srec.Status == ErrCode.ErrCode_OK)  // record is ok
                {
                    if ((record.type >= (int)SRecType.Type_S1) && (record.type <= (int)SRecType.Type_S3))
                    {
                        AddressRange recordRange = new AddressRange(record.address, record.dataLen);

                        // file contains bootloader code
                        if (btlRange.IntersectsRange(recordRange))
                        {
                            fileCheckState = FileCheckState.FileContainsBtlCode;
                        }

                        if (dataRange.IntersectsRange(recordRange))
                        {
                            // file contains secure flash area
                            fileCheckState = FileCheckState.FileContainsSecFlash;
                            break;
                        }

                        ++numberOfRecords;
                    }
                }
                else if (srec.Status == ErrCode.ErrCode_INVALID_RECORD) // record is not ok
                {
                    fileCheckState = FileCheckState.FileErrorInvalid;
                    break;
                }
            }

            return fileCheckState;
        }
    }
}
