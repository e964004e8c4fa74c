/*
 * Drives a firmware update of a connected device as a state machine shown in one window. Each step
 * goes through SetNextUpdateState: gotoNextState advances updateState, updateForm shows the
 * matching tile, and processState starts any work for the new state. Steps are triggered by the
 * constructor, by the message and disclaimer tiles, and by the async search and update methods
 * when their background tasks finish. The code after each await resumes on the UI thread, while
 * _registerData is written from inside the search task. A file is chosen, the device is found by
 * FTDI index or COM port and checked against the file, and then the file is written through the
 * bootloader.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Resources;

namespace Update_700P
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// States in the order the flow normally passes them. gotoNextState holds the transitions,
        /// which can also loop back: PortError and a failed or repeated update return to SetPort,
        /// and CheckSWVersionError returns to LoadFile.
        /// </summary>
        private enum UpdateState
        {
            Initialize,
            Welcome,
            Disclaimer,
            InitLoadFile,
            LoadFile,
            SetPort,
            PortError,
            CheckSWVersionError,
            StartUpdate,
            Update,
            UpdateFailed,
            UpdateSuccess,
            Finished,
            Exit
        }

        /// <summary>
        /// Chosen in SetupLanguage and read by updateForm and SetProgress for every displayed text,
        /// so it has to be set before the first state change.
        /// </summary>
        private ResourceManager res_man;    // declare Resource manager to access to specific cultureinfo

        UpdateState updateState;            // actuall update state
        /// <summary>
        /// Outcome of the last piece of work. gotoNextState reads it in LoadFile and Update to pick
        /// the success or failure branch, and processState resets it to true before each step.
        /// </summary>
        bool lastProcessResult;             // last process result
        /// <summary>
        /// Button last pressed on the message tile; it decides the branch taken after UpdateFailed
        /// and UpdateSuccess.
        /// </summary>
        MsgResult lastMsgResult;            // last message result
        /// <summary>
        /// Device data read by whichever connection attempt in the search succeeded. It is checked
        /// against the firmware in SetPort and shown in the device info tile.
        /// </summary>
        Types.DeviceRegisterData _registerData;
        /// <summary>
        /// After a search it holds the FTDI device index as text or the serial port name that
        /// answered. Empty means no device was found.
        /// </summary>
        string portName;                    // actuall name of ComPort
        /// <summary>
        /// Empty or null makes LoadFile open a file dialog. It is cleared after a missing file or a
        /// failed version check, so the next LoadFile asks again.
        /// </summary>
        string fileName;                    // file to load for update software of device
        /// <summary>
        /// Filled from the chosen file in _setHexFile. Its SoftwareNumber goes to the status strip,
        /// and SetPort checks it against _registerData.
        /// </summary>
        Types.FirmwareInfo firmwareInfo;    
        /// <summary>
        /// When set, the welcome prompt, the disclaimer and the start confirmation are passed over.
        /// </summary>
        bool skipPrompts;                   // skip messages
        /// <summary>
        /// Offers a yes/no prompt after a successful update; Yes leads back to SetPort so another
        /// device can be updated.
        /// </summary>
        bool repeatingEnabled;              // repeating update enabled
        int updateProgress;                 // progress value for update

        /// <summary>
        /// Constructor of class for update Printer using parameters.
        /// </summary>
        /// <param name="args"></param>
        public Form1(ArgumentValues args)
        {
            InitializeComponent();

            portName = args.comPort;
            fileName = args.fileName;
            skipPrompts = args.automaticEnabled;
            repeatingEnabled = args.repeatingEnabled;

            // The progress tile lies on the same spot as the message tile, so it starts hidden.
            progressTile1.Visible = false;

            // Button presses and the disclaimer's notification are the user-driven ways to advance
            // the state machine.
            disclaimerTile1.NotifyEvent += DisclaimerTile1_NotifyEvent;
            messageTile1.ButtonClickedEvent += MessageTile1_ButtonClickedEvent;

            updateState = UpdateState.Initialize;

            // Language must be set before the first transition, because updateForm reads its texts
            // from res_man. Example with skipPrompts and a file name given: Initialize moves
            // straight through Welcome, Disclaimer and InitLoadFile to LoadFile, so the first
            // visible action is loading the file.
            SetupLanguage();
            SetNextUpdateState();
        }
        /// <summary>
        /// Method to load form and initial
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form1_Load(object sender, EventArgs e)
        {

        }
        
        /// <summary>
        /// Uses the German resources when the current culture's language is German, and the English
        /// ones for any other language. The choice holds for the life of the form.
        /// </summary>
        private void SetupLanguage()
        {
            // determine actual language to set resource manager
            if (System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName == "de")
            {
                res_man = ResourceDE.ResourceManager;
            }
            else
            {
                res_man = ResourceEN.ResourceManager;
            }

            // pass language to displayed tiles
            disclaimerTile1.bindResource(res_man);
            messageTile1.bindResource(res_man);
        }

        /// <summary>
        /// message handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MessageTile1_ButtonClickedEvent(object sender, MsgClickedArgs e)
        {
            // Stored before advancing so that gotoNextState can branch on it in UpdateFailed and
            // UpdateSuccess.
            lastMsgResult = e.EventType;

            SetNextUpdateState();
        }

        /// <summary>
        /// notify handler from disclaimer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisclaimerTile1_NotifyEvent(object sender, EventArgs e)
        {
            SetNextUpdateState();
        }

        /// <summary>
        /// goto next state
        /// </summary>
        internal void gotoNextState()
        {
            // Only changes updateState; display and work are left to updateForm and processState.
            // Some cases call this method again, so several states can be passed in one
            // transition.
            switch (updateState)
            {
                case UpdateState.Initialize:
                    updateState = UpdateState.Welcome;

                    // Automatic mode passes over the welcome prompt.
                    if (skipPrompts)
                    {
                        gotoNextState();
                    }
                    break;

                case UpdateState.Welcome:
                    updateState = UpdateState.Disclaimer;

                    if (skipPrompts)
                    {
                        gotoNextState();
                    }
                    break;

                case UpdateState.Disclaimer:
                    updateState = UpdateState.InitLoadFile;

                    // With a file name already known, the InitLoadFile prompt is skipped and
                    // LoadFile is entered directly.
                    if ((fileName != null) && (fileName != ""))
                    {
                        gotoNextState();
                    }
                    break;

                case UpdateState.InitLoadFile:
                    updateState = UpdateState.LoadFile;
                    break;

                case UpdateState.LoadFile:
                    // A failed or cancelled load returns to the InitLoadFile prompt, from which
                    // the user can try again.
                    if (lastProcessResult == false)     // if load of file was wrong
                    {
                        updateState = UpdateState.InitLoadFile;
                    }
                    else
                    {
                        updateState = UpdateState.SetPort;
                    }
                    break;

                case UpdateState.SetPort:
                    // Reached after the search has finished; an empty port means no device
                    // answered.
                    if (string.IsNullOrEmpty(portName))
                    {
                        updateState = UpdateState.PortError;
                    }
                    else if (UpdateProcess.VerifySoftware(firmwareInfo, _registerData) == false)
                    {
                        // The file does not fit the device data read during the search. The file
                        // name is cleared so the next LoadFile opens the dialog.
                        updateState = UpdateState.CheckSWVersionError;

                        fileName = "";
                    }
                    else
                    {
                        // Automatic mode starts writing at once instead of asking for
                        // confirmation.
                        updateState = skipPrompts ? UpdateState.Update : UpdateState.StartUpdate;

                    }
                    break;

                case UpdateState.PortError:
                    // Continuing after a port error searches for the device again.
                    updateState = UpdateState.SetPort;
                    break;

                case UpdateState.CheckSWVersionError:
                    // Goes back to LoadFile directly, skipping the InitLoadFile prompt.
                    updateState = UpdateState.LoadFile;
                    break;

                case UpdateState.StartUpdate:
                    updateState = UpdateState.Update;
                    break;

                case UpdateState.Update:
                    if (lastProcessResult == false)
                    {
                        updateState = UpdateState.UpdateFailed;
                    }
                    else
                    {
                        updateState = UpdateState.UpdateSuccess;
                    }
                    break;

                case UpdateState.UpdateFailed:
                    // Yes retries starting from the device search; any other answer ends the
                    // program.
                    updateState = lastMsgResult == MsgResult.mbYes ? UpdateState.SetPort : UpdateState.Exit;
                    break;

                case UpdateState.UpdateSuccess:
                    // Yes repeats the update starting from the search, so another device can be
                    // used. OK or No ends the program. Any other answer keeps the state, so
                    // updateForm shows the same message again.
                    switch (lastMsgResult)
                    {
                        case MsgResult.mbOK:
                        case MsgResult.mbNo:
                            updateState = UpdateState.Exit;
                            break;

                        case MsgResult.mbYes:
                            updateState = UpdateState.SetPort;
                            break;

                        case MsgResult.mbCancel:
                            break;

                        default:
                            break;
                    }
                    break;

                case UpdateState.Finished:
                case UpdateState.Exit:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// goto next state and show necessary form and process
        /// </summary>
        private void SetNextUpdateState()
        {
            // Order matters: the state changes before the form is drawn, and work starts only
            // after the matching tile is visible. processState can call back in here, directly for
            // LoadFile or after a background task for SetPort and Update.
            gotoNextState();
            updateForm();
            processState();
        }

        /// <summary>
        /// updateForm, show determined form tile and display message
        /// </summary>
        private void updateForm()
        {
            // Runs on every transition so the strip shows the current file, software number and
            // port.
            updateStatusStrip();

            switch (updateState)
            {
                #region Start
                case UpdateState.Initialize:

                    disclaimerTile1.Visible = false;
                    progressTile1.Visible = false;
                    messageTile1.Visible = true;
                    deviceInfoTile1.Clear();

                    break;

                case UpdateState.Welcome:
                    disclaimerTile1.Visible = false;
                    progressTile1.Visible = false;
                    messageTile1.Visible = true;
                    deviceInfoTile1.Clear();

                    messageTile1.ShowMessage(res_man.GetString("MsgWelcome"),
                                             res_man.GetString("PromptWelcome"),
                                             messageTile.BtnStyle.btnStart,
                                             messageTile.MsgIndication.mbNone);
                    break;

                case UpdateState.Disclaimer:
                    disclaimerTile1.Visible = true;
                    messageTile1.Visible = false;
                    progressTile1.Visible = false;

                    // The disclaimer tile covers the area of the device info tile, so it is
                    // brought to the front.
                    disclaimerTile1.BringToFront();
                    break;

                case UpdateState.InitLoadFile:
                    disclaimerTile1.Visible = false;
                    progressTile1.Visible = false;
                    messageTile1.Visible = true;
                    deviceInfoTile1.Clear();

                    messageTile1.ShowMessage(res_man.GetString("Message_MsgInitLoadFile"),
                                             res_man.GetString("Message_PromptInitLoadFile"),
                                             messageTile.BtnStyle.btnContinue,
                                             messageTile.MsgIndication.mbExclamation);
                    break;

                case UpdateState.LoadFile:
                    disclaimerTile1.Visible = false;
                    progressTile1.Visible = false;
                    // Every tile is hidden because LoadFile either opens a modal file dialog or
                    // finishes at once.
                    messageTile1.Visible = false;

                    break;
                #endregion

                #region Initialization
                case UpdateState.SetPort:
                    disclaimerTile1.Visible = false;
                    progressTile1.Visible = true;
                    messageTile1.Visible = false;

                    // Searching has no measurable progress, so the working style is used.
                    progressTile1.ProgressMessage = res_man.GetString("Progress_MessageSearching");
                    progressTile1.SetProgressStyle(ProgressTile.ProgressStyle.Style_Working);
                    progressTile1.SetStatus(res_man.GetString("Progress_StateSearching"));

                    progressTile1.BringToFront();
                    break;

                case UpdateState.PortError:

                    disclaimerTile1.Visible = false;
                    progressTile1.Visible = false;
                    messageTile1.Visible = true;

                    messageTile1.ShowMessage(res_man.GetString("Message_MsgPortError"),
                                             res_man.GetString("Message_PromptPortError"),
                                             messageTile.BtnStyle.btnContinue,
                                             messageTile.MsgIndication.mbCritical);
                    break;

                case UpdateState.CheckSWVersionError:

                    disclaimerTile1.Visible = false;
                    progressTile1.Visible = false;
                    messageTile1.Visible = true;
                    // Shows the device data so the user can compare it with the file that did not
                    // match.
                    deviceInfoTile1.SetDeviceRegisterData(_registerData);

                    messageTile1.ShowMessage(res_man.GetString("Message_MsgFileMatchError"),
                                             res_man.GetString("Message_PromptFileMatchError"),
                                             messageTile.BtnStyle.btnContinue,
                                             messageTile.MsgIndication.mbCritical);
                    break;

                case UpdateState.StartUpdate:
                    disclaimerTile1.Visible = false;
                    progressTile1.Visible = false;
                    messageTile1.Visible = true;
                    deviceInfoTile1.SetDeviceRegisterData(_registerData);

                    messageTile1.ShowMessage(res_man.GetString("Message_MsgStartUpdate"),
                                             res_man.GetString("Message_PromptStartUpdate"),
                                             messageTile.BtnStyle.btnStart,
                                             messageTile.MsgIndication.mbInformation);
                break;
                #endregion

                #region Update
                case UpdateState.Update:

                    disclaimerTile1.Visible = false;
                    messageTile1.Visible = false;
                    progressTile1.Visible = true;
                    deviceInfoTile1.SetDeviceRegisterData(_registerData);

                    progressTile1.ProgressMessage = res_man.GetString("Progress_MessageUpdate");

                    progressTile1.BringToFront();
                    break;

                case UpdateState.UpdateFailed:

                    progressTile1.Visible = false;
                    messageTile1.Visible = true;

                    messageTile1.ShowMessage(res_man.GetString("Message_MsgUpdateFailed"),
                                                res_man.GetString("Message_PromptUpdateFailed"),
                                                messageTile.BtnStyle.btnYesNo,
                                                messageTile.MsgIndication.mbCritical);
                    break;

                case UpdateState.UpdateSuccess:

                    progressTile1.Visible = false;
                    messageTile1.Visible = true;

                    // With repeating enabled, a yes/no prompt is shown, and Yes restarts at
                    // SetPort in gotoNextState.
                    if (repeatingEnabled == true)
                    {
                        messageTile1.ShowMessage(res_man.GetString("Message_MsgUpdateSuccess"),
                                                    res_man.GetString("Message_PromptUpdateRepeate"),
                                                    messageTile.BtnStyle.btnYesNo,
                                                    messageTile.MsgIndication.mbInformation);
                    }
                    else
                    {
                        messageTile1.ShowMessage(res_man.GetString("Message_MsgUpdateSuccess"),
                                                    res_man.GetString("Message_PromptUpdateClose"),
                                                    messageTile.BtnStyle.btnOk,
                                                    messageTile.MsgIndication.mbInformation);
                    }
                    break;

                case UpdateState.Finished:
                case UpdateState.Exit:
                    break;
                default:
                    break;
                #endregion
            }       // end of switch
        }

        /// <summary>
        /// process the state of the update
        /// in returns the result of process, if last process step was not passed the
        /// update will stopped
        /// </summary>
        /// <returns></returns>
        private bool processState()
        {
            // Reset before each step. Only LoadFile sets it here; for Update it is set later, when
            // the background task ends.
            lastProcessResult = true;      // init with process was successfull -> true

            switch (updateState)
            {
                case UpdateState.InitLoadFile:
                    break;

                case UpdateState.LoadFile:

                    // Loading is synchronous, so the next transition is made right here. The
                    // nested gotoNextState reads the load result before the nested processState
                    // resets it.
                    lastProcessResult = _setHexFile();
                    SetNextUpdateState();

                    break;

                case UpdateState.SetPort:
                    // Starts an async search and returns at once; the search makes the next
                    // transition itself when it ends.
                    StartSearchDevice();
                    break;

                case UpdateState.Update:
                    StartUpdate();
                    break;

                case UpdateState.Exit:
                    // Reached after the final message when the user declines to retry or repeat.
                    Application.Exit();
                    break;

                case UpdateState.Initialize:
                case UpdateState.Welcome:
                case UpdateState.Disclaimer:
                default:
                    break;
            }

            return lastProcessResult;
        }

        /// <summary>
        /// Sets the port COM1, COM2, ...
        /// </summary>
        /// <param name="name"></param>
        public void setComport(string name)
        {
            // The new name is used by the next search or update step.
            portName = name;
        }

        /// <summary>
        /// process the state LoadFile
        /// using dlg for select a file to load
        /// 
        /// if fileName is not empty it tryes to load this file
        /// 
        /// </summary>
        /// <returns>true at success</returns>
        private bool _setHexFile()
        {
            bool rv_Success = false;
            System.IO.Stream stream = null;

            if ((fileName == null) || (fileName == ""))
            {
                // Without a file name the user picks one; cancelling the dialog leaves the result
                // false.
                OpenFileDialog openFileDialog1 = new OpenFileDialog();

                openFileDialog1.Filter = "S format files (*.mhx, *.cnv, *.ahx)|*.mhx;*.cnv;*.ahx|All files (*.*)|*.*";
                openFileDialog1.FilterIndex = 1;
                openFileDialog1.RestoreDirectory = true;

                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // The file is opened only to prove it is readable. The using block closes
                        // the stream again, and only the name is kept.
                        if ((stream = openFileDialog1.OpenFile()) != null)
                        {
                            using (stream)
                            {
                                fileName = openFileDialog1.FileName;

                                rv_Success = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Read errors are reported and the result stays false, which leads back to
                        // the InitLoadFile prompt.
                        MessageBox.Show("Error: Could not read file from disk. Original error: " + ex.Message);
                    }
                }
            }
            else if (System.IO.File.Exists(fileName))
            {
                // A given name only needs to exist; it is not opened here.
                rv_Success = true;
            }
            else
            {
                MessageBox.Show(string.Format("The given file '{0}' doesn't exists ", fileName));
                // Cleared so the next attempt opens the dialog instead of failing on the same
                // name.
                fileName = "";
            }

            if (rv_Success == true)
            {
                // Firmware details are read only for a file that passed the checks above.
                this.firmwareInfo = UpdateProcess.GetFirmwareInfo(fileName);
            }

            return rv_Success;
        }

        private void updateStatusStrip()
        {
            // set the correct info for HEX-File this may be used in later output
            toolStripFileName.Text = System.IO.Path.GetFileName(fileName);
            toolStripEAENumber.Text = firmwareInfo.SoftwareNumber;
            toolStripComPort.Text = portName;

            statusStrip1.Refresh();
        }

        private void SetProgress(UpdateProgressEventArgs e)
        {
            // Runs on the UI thread, because the Progress instance in StartUpdate was created
            // there and posts its callbacks to that thread. Erasing uses the working style and
            // writing uses a progress bar; other event types only store the value.
            updateProgress = e.Progress;

            switch (e.EventType)
            {
                case UpdateEvent.Event_Erasing_Main:

                    progressTile1.SetProgressStyle(ProgressTile.ProgressStyle.Style_Working);
                    progressTile1.SetStatus(res_man.GetString("Progress_StateErasing"));
                    progressTile1.SetProgress(updateProgress);

                    break;

                case UpdateEvent.Event_Writing_Main:

                    progressTile1.SetProgressStyle(ProgressTile.ProgressStyle.Style_Progress);
                    progressTile1.SetStatus(res_man.GetString("Progress_StateWriting"));
                    progressTile1.SetProgress(updateProgress);

                    break;
            }       // end of switch - event type

        }           // end of method "SetProgress"

        /// <summary>
        /// starts the update
        /// </summary>
        private async void StartUpdate()
        {
            try
            {
                // create callback progress function and
                // hand over to UpdateTask
                var progress = new Progress<UpdateProgressEventArgs>(s => SetProgress(s));

                // The transfer runs on a thread pool thread so the window stays responsive. The
                // code after the await returns to the UI thread, where the state fields and tiles
                // are changed.
                UpdateProcess.Result rv_Result = await Task.Run(() => UpdateTask(progress));

                // Any result other than Ok counts as a failure and leads to UpdateFailed.
                lastProcessResult = rv_Result == UpdateProcess.Result.Ok;

                SetNextUpdateState();
            }
            catch (Exception)
            {
                // An exception is treated like a failed update, so the user still gets the retry
                // prompt.
                lastProcessResult = false;
                SetNextUpdateState();
            }
        }

        /// <summary>
        /// start search for boot loader on USB
        /// </summary>
        private async void StartSearchDevice()
        {
            try
            {
                // The local result shadows the field, which is written only after the task ends. A
                // null result becomes an empty name, which gotoNextState turns into PortError.
                var portName = await Task.Run(()=>SearchDeviceTask(this.portName));
                if (portName != null)
                {
                    this.portName = portName;
                }
                else
                {
                    this.portName = "";
                }
                SetNextUpdateState();
            }
            catch
            {
                // On an exception the port is cleared as well, so the SetPort transition also ends
                // in PortError.
                lastProcessResult = false;
                this.portName = "";
                SetNextUpdateState();
            }
        }

        /// <summary>
        /// progress event for update process
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnUpdateProgressHandler(object source, UpdateProgressEventArgs e)
        {
            SetProgress(e);
        }
        /// <summary>
        /// search device in background, try to find on USB and on ComPort
        /// </summary>
        /// <returns></returns>
        private string SearchDeviceTask(string portName)
        {
            // Without a port name, FTDI devices are probed by index first and serial ports after
            // that. The first bootloader that connects wins, and its index or port name is
            // returned. With a port name only that port is tried. Example: no port given and two
            // FTDI devices where only the second answers returns "1".
            UpdateProcess process = new UpdateProcess();
            try
            {
                if (string.IsNullOrEmpty(portName))
                {
                    int index;
                    if (SearchDeviceOnUSB(process, out index))
                    {
                        return index.ToString();
                    }
                    string port;
                    if (SearchDeviceOnCOM(process, out port))
                    {
                        return port;
                    }
                }
                else
                {
                    UpdateProcess.Result rv_Result = process.ConnectBootLoader(portName);
                    if (rv_Result == UpdateProcess.Result.Ok)
                    {
                        this._registerData = process.RegisterData;
                        process.DisconnectBootloader();
                        return portName;
                    }
                }
            }
            finally
            {
                // Disconnects on every exit path, exceptions included, so the port is free for the
                // update step, which connects again.
                process.DisconnectBootloader();
            }
            // Null means no device answered.
            return null;
        }
        private bool SearchDeviceOnUSB(UpdateProcess process, out int index)
        {
            // -1 stays in index when the driver is missing or no device answers.
            index = -1;
            if(Isp.IspSerialPort.IsFtdiDriverInstalled())
            { 
                var numberOfDevices = Isp.IspSerialPort.GetNumberOfFtdiDevices();
                for (int i = 0; i < numberOfDevices; i++)
                {
                    // The index as text serves as the port name for ConnectBootLoader, the same
                    // form that is later stored in portName.
                    UpdateProcess.Result rv_Result = process.ConnectBootLoader(i.ToString());
                    if (rv_Result == UpdateProcess.Result.Ok)
                    {
                        this._registerData = process.RegisterData;
                        process.DisconnectBootloader();
                        index = i;
                        return true;
                    }
                }
            }
            return false;
        }
        private bool SearchDeviceOnCOM(UpdateProcess process,out string port)
        {
            port = "";
            // Ports are tried in the order the system reports them, stopping at the first
            // bootloader that connects.
            string[] Ports = System.IO.Ports.SerialPort.GetPortNames();
            foreach(var item in Ports)
            {
                UpdateProcess.Result rv_Result = process.ConnectBootLoader(item);
                if (rv_Result == UpdateProcess.Result.Ok)
                {
                    this._registerData = process.RegisterData;
                    process.DisconnectBootloader();
                    port = item;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// update software over bootloader in the background
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        private UpdateProcess.Result UpdateTask(IProgress<UpdateProgressEventArgs> progress)
        {
            UpdateProcess process = new UpdateProcess();
            process.UpdateProgress = progress;
            // ComErr is returned when no connection is attempted because the file or port name is
            // empty.
            var rv_Result = UpdateProcess.Result.ComErr;

            if (fileName != "" && portName != "")
            {
                try
                {
                    // Priority is raised only for the transfer. The finally block restores it and
                    // disconnects whether writing succeeded, failed or threw.
                    Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
                    rv_Result = process.ConnectBootLoader(portName);
                    if (rv_Result == UpdateProcess.Result.Ok)
                    {
                        // Writing starts only after a successful bootloader connection, and its
                        // result is returned as is.
                        rv_Result = process.WriteSrecFile(fileName);
                    }
                }
                finally
                {
                    Thread.CurrentThread.Priority = ThreadPriority.Normal;
                    process.DisconnectBootloader();
                }
            }
            return rv_Result;
        }
        /// <summary>
        /// go to next state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click(object sender, EventArgs e)
        {
            // Advances the state machine the same way the tile events do.
            SetNextUpdateState();
        }
        /// <summary>
        /// close Form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button2_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }
    }
}
