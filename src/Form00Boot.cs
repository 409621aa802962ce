/*
 * Runs the maintenance screen shown before the vending program starts. From fixed folders on a USB
 * pen drive it can install a settings data file, CPU or CIO firmware, a GUI folder, message files
 * and manuals, and it can export them and the data audit back to the drive. It also exposes
 * read-only filter, restart, touch and video tools. The constructor scans the drive and fills one
 * list per tab, and each button handler is guarded by OperationActive. Long jobs run on the shared
 * myTimer, either as tick-driven state machines or as thread-pool workers that the timer polls
 * through shared completion, abort and message fields. When auto-upgrade files are present,
 * UpgradeProcedure chains GUI, settings and CPU updates, and each finished step calls it again
 * until nothing is left and the form closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Management;
using System.Threading;
using Timer = System.Windows.Forms.Timer;

namespace galneTra {
    public class Form00Boot : FormWithReturnCode {
        /// <summary>
        /// File name looked for in the pen-drive settings folder. The constructor matches it
        /// case-insensitively to arm the ID prompt, and parseIDABCDFile loads it as XML from the
        /// same folder.
        /// </summary>
        private static string NOME_FILE_ID_A_B_C_D = "IDABCD.txt";
        //
        bool bUSBPenDriveHasNetworkFolder = false;
        /// <summary>
        /// Root of the pen drive as a fixed drive path. The folder paths below are built from it
        /// once when the type is initialised, so reassigning it later does not move them. Several
        /// handlers test Directory.Exists on it to decide whether a pen drive is inserted.
        /// </summary>
        public static string FolderPenDrive = "e:";
        /// <summary>
        /// Each pen-drive folder feeds one tab: .da2 settings and the ID file; firmware files; GUI
        /// subfolders; network .txt files; message files; the data-audit export target, which also
        /// holds the full-reset marker; and manual subfolders.
        /// </summary>
        public static string FolderVMCSettingsPenDrive = FolderPenDrive + "/rhea/rheaData";
        public static string FolderFirmwareCPUPenDrive = FolderPenDrive + "/rhea/rheaFirmwareCPU01";
        public static string FolderGUIPenDrive = FolderPenDrive + "/rhea/rheaGUI";
        public static string FolderNetworkSettingsPenDrive = FolderPenDrive + "/rhea/rheaNetwork";
        public static string FolderGUIPenDriveAuto = FolderPenDrive + "/rhea/rheaGUIAuto";
        public static String FolderMsgPenDrive = FolderPenDrive + "/rhea/rheaMessages";
        public static String FolderDAPenDrive = FolderPenDrive + "/rhea/rheaDataAudit";
        public static string FolderManualPenDrive = FolderPenDrive + "/rhea/rheaManual";

        /// <summary>
        /// Static error text shared between worker code and the timer callbacks.
        /// GetDestinationFolder and XdirectoryCopy report failures here instead of throwing, and
        /// callers decide whether to abort by comparing it with String.Empty. For that reason every
        /// caller clears it before the call.
        /// </summary>
        private static string _abortErrorMsg = String.Empty;
        /// <summary>
        /// Success text written by a worker or by GestioneUpdateEVA and shown by the matching
        /// callback once _operationCompleted is seen.
        /// </summary>
        private string _currentMsg = String.Empty;
        private string _prevCurrentMsg = String.Empty;
        /// <summary>
        /// Re-entry guard for every write and read handler, which return at once while it is true.
        /// Each completion, failure and timeout path has to clear it, otherwise the buttons stop
        /// responding until restart.
        /// </summary>
        public bool OperationActive = false;
        /// <summary>
        /// Set last by the worker or polling step when it finishes, so that the messages it wrote
        /// are already in place. The timer callback shows the result and resets it to false.
        /// </summary>
        private bool _operationCompleted = false;
        /// <summary>
        /// Tells the callback whether to show _abortErrorMsg or _currentMsg. It is reset together
        /// with _operationCompleted.
        /// </summary>
        private bool _operationAborted = false;
        /// <summary>
        /// Maximum of the audit progress bar: the counted audit files plus one for the data file in
        /// a Data Analysis export, or a fixed 70 for a full reset.
        /// </summary>
        private int _progressBarMax = 0;
        /// <summary>
        /// Set by FullResetDA when the local audit files were reset. The callback then also waits
        /// for the communication object to go idle, so the CPU reset request has gone out before
        /// success is shown.
        /// </summary>
        private bool _partialOperationCompleted = false;
        /// <summary>
        /// Static count of files copied, incremented by XdirectoryCopy on every call whatever the
        /// caller and read by ReadDACallback for the progress bar. Only ReadDACallback resets it to
        /// zero.
        /// </summary>
        private static int _elementsProcessed = 0;

        /// <summary>
        /// Single timer shared by the CPU, CIO and GUI state machines, the audit callbacks and the
        /// auto-upgrade kick-off. Each flow creates a new Timer with its own Tick handler, so only
        /// one flow can own it at a time; OperationActive keeps a second flow from starting over
        /// it.
        /// </summary>
        Timer myTimer;
        /// <summary>
        /// Two units share this counter. The CPU, CIO and GUI tick handlers add the interval in
        /// milliseconds, while the audit callbacks reset it to 0 and count ticks to detect their
        /// time-outs.
        /// </summary>
        int myTimerCounter = 0;

        /// <summary>
        /// Current step of GestioneUpdateCPU, one of the stato_updateCPU_* values. The end step
        /// sets it to 0, and 0 falls into the default case, so late ticks do nothing.
        /// </summary>
        byte stato_updateCPU;
        /// <summary>
        /// Outcome code shared by the CPU and CIO flows. 0 means success; any other value names the
        /// step that failed and is shown in the failure label.
        /// </summary>
        byte resultCPU;
        /// <summary>
        /// Tick counter for the bootloader handshake in both flows. The CIO flow also uses it for
        /// its erase wait loop and stores diagnostic values in it (bytes read, or the received
        /// checksum) for the failure label.
        /// </summary>
        int numRetryCPU;
        /// <summary>
        /// Becomes 1 once a record whose type character is 0x31 is read from the CPU firmware file.
        /// It changes which count length marks a line as skipped and which terminator byte is sent
        /// at the end.
        /// </summary>
        byte flag_8bit;
        /// <summary>
        /// Number of bytes currently batched in TxBuf for the CPU transfer. WriteByteMasterNext
        /// sends the batch when it reaches max_check_cont and sets it back to 0 only after the
        /// device echoes the right checksum.
        /// </summary>
        int SerialIndex;
        private string _configFile = String.Empty;
        private string _daEvaPath = String.Empty;
        /// <summary>
        /// CPU batch size and also the length of TxBuf, so a full batch fills the buffer exactly
        /// and the index never passes its end.
        /// </summary>
        private const int max_check_cont = 400;
        String CPUFirmFile = "";
        /// <summary>
        /// Receive buffer. Most handshake steps read single bytes into index 0 and test that byte,
        /// so an earlier value stays there when nothing new arrives.
        /// </summary>
        private byte[] RxBuf = new byte[150];
        /// <summary>
        /// Transmit buffer for handshake commands, the batched CPU firmware bytes and each CIO
        /// record, which is laid out as 4 header bytes followed by the data bytes.
        /// </summary>
        private byte[] TxBuf = new byte[max_check_cont];
        /// <summary>
        /// Port opened by UpgradeCPU at 115200 baud on the same port name the communication object
        /// uses for the CPU, after that object's traffic has been disabled. It is closed in the end
        /// step.
        /// </summary>
        private SerialPort serialCPU;
        /// <summary>
        /// Read once in the constructor. When it is true, each finished step deletes its source
        /// file and calls UpgradeProcedure to continue the chain.
        /// </summary>
        bool autoUpdateRunning = false;
        /// <summary>
        /// 200 ms poll driving onCheckVmcReady for the whole life of the form. It is stopped only
        /// when Start VMC is pressed.
        /// </summary>
        Timer vmcReadyTimer;
        #region Dichiarazioni per timer
        /// <summary>
        /// CPU update steps run in this order: initial sends the start command, waitk waits for the
        /// bootloader reply, waitM waits for the erase acknowledgement, waith waits for the erase
        /// to finish and then streams the file, and end cleans up.
        /// </summary>
        const byte stato_updateCPU_initial = 1;
        const byte stato_updateCPU_waitk = 2;
        const byte stato_updateCPU_waitM = 3;
        const byte stato_updateCPU_waith = 4;
        const byte stato_updateCPU_end = 99;

        /// <summary>
        /// StartUpdateCIOFirmware is the only place that assigns PicType in this form and it sets
        /// PIC18, so the PIC16 branches in GestioneUpdateCIO run only if another value is assigned.
        /// </summary>
        const byte PicType_PIC16 = 0;
        const byte PicType_PIC18 = 1;

        /// <summary>
        /// CIO update steps: initial sends the start command, waitj waits for the bootloader reply
        /// and runs the erase exchange, hex streams the file record by record, and end reports the
        /// result.
        /// </summary>
        const byte stato_updateCIO_initial = 1;
        const byte stato_updateCIO_waitj = 2;
        const byte stato_updateCIO_hex = 3;
        const byte stato_updateCIO_end = 99;
        byte stato_updateCIO;
        String CIOFirmFile;
        byte PicType;

        /// <summary>
        /// Besides 1 (full) and 2 (incremental), GestioneGUIupdate treats 0 as idle and 99 as "copy
        /// done, waiting to finalise".
        /// </summary>
        const byte TypeOfGUIupdate_Full = 1;
        const byte TypeOfGUIupdate_Incremental = 2;
        byte TypeOfGUIupdate;

        String myFullDirName;
        /// <summary>
        /// 1048576 = 1024 × 1024, used to turn byte counts into megabytes.
        /// </summary>
        public const int MegaByteDivider = 1048576;
        /// <summary>
        /// Size in bytes of the chosen GUI source folder, measured before copying. It is used for
        /// the 1000 MB limit, for lengthening the settling wait and for the final label.
        /// </summary>
        double FolderGUIsize;
        /// <summary>
        /// Added to the GUI settling wait at 14000 / 200 = 70 ms per file.
        /// </summary>
        int XcopyFileCounter;

        /// <summary>
        /// Export folders on the drive are named 001 to 999. When all of them exist,
        /// GetDestinationFolder reports the drive as full.
        /// </summary>
        const int NumMaxDAperKey = 999;
        #endregion

        /// <summary>
        /// Builds the screen and arms every feature before the operator can act. Layout is
        /// suspended while the size is set and the ready poll starts. Then labels are translated
        /// and the pen-drive folders are scanned. Optional parts come last: web buttons, the
        /// free-vend panel, the ID prompt timer and the auto-upgrade timer. The ID timer is created
        /// disabled during the scan and enabled only at the end, so its prompt appears after
        /// everything else exists.
        /// </summary>
        public Form00Boot() {
            InitializeComponent();

            this.SuspendLayout();
            TopMost = Globals.isTopMost();

            // On a 1050x1680 screen the form is shifted right by the left padding and narrowed by
            // both paddings, keeping it centred.
            if (VMCConfig.isScreen_1050x1680()) { // centro le form nel caso di schermo a risoluzione elevata
                this.Left = VMCConfig.SCREEN_1050_PADDING_L;
                this.Width = VMCConfig.getScreenW() - this.Left - VMCConfig.SCREEN_1050_PADDING_R;
            }

            vmcReadyTimer = new Timer();
            vmcReadyTimer.Interval = 200;
            vmcReadyTimer.Tick += new EventHandler(onCheckVmcReady);
            this.vmcReadyTimer.Enabled = true;

            this.ResumeLayout(true);

            // The full-reset button is designer-hidden and appears only when this marker file is
            // on the pen drive.
            if (File.Exists(FolderDAPenDrive + "/rheaFullResetDA.res")) {
                this.buttonFullResetDA.Visible = true;
            }

            this.tabControl1.SelectedIndex = 0;
            this.labelBootVersion.Text += " - " + this.TRANSLATE(eMsgProg.Boot_Title);
            this.buttonStartVMC.Text = this.TRANSLATE(eMsgProg.Boot_ButtonStartVMC);
            this.tabControl1.TabPages[0].Text = this.TRANSLATE(eMsgProg.Boot_DAT_Title);
            this.tabControl1.TabPages[1].Text = this.TRANSLATE(eMsgProg.Boot_CPU_Title);
            this.tabControl1.TabPages[2].Text = this.TRANSLATE(eMsgProg.Boot_GUI_Title);
            this.tabControl1.TabPages[3].Text = this.TRANSLATE(eMsgProg.Boot_MSG_Title);
            this.tabControl1.TabPages[4].Text = this.TRANSLATE(eMsgProg.Boot_DAQ_Title);
            this.labelSelectVMCSettings.Text = this.TRANSLATE(eMsgProg.Boot_DAT_Select);
            this.labelSelectFirmwareCPU.Text = this.TRANSLATE(eMsgProg.Boot_CPU_Select);
            this.labelSelectGUI.Text = this.TRANSLATE(eMsgProg.Boot_GUI_Select);
            this.labelSelectMsg.Text = this.TRANSLATE(eMsgProg.Boot_MSG_Select);
            this.buttonWriteSettings.Text = this.TRANSLATE(eMsgProg.Boot_DAT_ButtonWrite);
            this.buttonWriteCPU.Text = this.TRANSLATE(eMsgProg.Boot_CPU_ButtonWrite);
            this.buttonWriteGUIfull.Text = this.TRANSLATE(eMsgProg.Boot_GUI_ButtonWriteFull);
            this.buttonWriteGUIincr.Text = this.TRANSLATE(eMsgProg.Boot_GUI_ButtonWriteInc);
            this.buttonWriteMsg.Text = this.TRANSLATE(eMsgProg.Boot_MSG_ButtonWrite);
            this.buttonReadSettings.Text = this.TRANSLATE(eMsgProg.Boot_DAT_ButtonRead);
            this.buttonReadMsg.Text = this.TRANSLATE(eMsgProg.Boot_MSG_ButtonRead);
            this.buttonReadDA.Text = this.TRANSLATE(eMsgProg.Boot_DAQ_ButtonRead) + "(Data Analysis)";
            this.buttonReadDAcsv.Text = this.TRANSLATE(eMsgProg.Boot_DAQ_ButtonRead) + "(csv)";
            this.buttonReadDAeva.Text = this.TRANSLATE(eMsgProg.Boot_DAQ_ButtonRead) + "(eva)";
            this.buttonReadGUI.Text = this.TRANSLATE(eMsgProg.Boot_GUI_ReadGUI);
            this.buttonRestartOnly.Text = this.TRANSLATE(eMsgProg.Boot_Restart);
            this.buttonPrepareEWF.Text = this.TRANSLATE(eMsgProg.Boot_EwfPrepare);
            this.buttonEnableEWF.Text = this.TRANSLATE(eMsgProg.Boot_EwfEnable);
            this.buttonDisableEWF.Text = this.TRANSLATE(eMsgProg.Boot_EwfDisable);
            this.buttonTouch2.Text = this.TRANSLATE(eMsgProg.Boot_TouchRecalibrate);
            this.buttonTestTouch.Text = this.TRANSLATE(eMsgProg.Boot_TouchTest);
            this.btnResetOSLicense.Text = this.TRANSLATE(eMsgProg.Boot_ResetLicenseOS);
            this.buttonRestartOS.Text = this.TRANSLATE(eMsgProg.Boot_RestartOS);

            #region Setting buttons enabled
            // Also creates the local auto-update directory when it is missing, as a side effect of
            // the check.
            autoUpdateRunning = IsAutoUpgradeFilePresent();
            this.listBoxVMCSettingsfiles.Items.Clear();
            if (Directory.Exists(FolderVMCSettingsPenDrive)) {
                String[] myList = Directory.GetFiles(FolderVMCSettingsPenDrive);
                // The case-insensitive sort is on full paths. Every entry shares the same folder
                // prefix, so the order follows the file names.
                Array.Sort(myList, new System.Collections.CaseInsensitiveComparer());

                if (myList.Length != 0) {
                    foreach (String myStr in myList) {
                        // Keeps only the text after the last directory separator, so the list
                        // shows bare file names. The write handler rebuilds full paths from the
                        // folder constants.
                        String shortName = myStr.Substring(1 + myStr.LastIndexOf(Path.DirectorySeparatorChar));
                        if (Path.GetExtension(shortName).ToLower() == ".da2") {
                            this.listBoxVMCSettingsfiles.Items.Add(shortName);
                        } else if (string.Compare(shortName, NOME_FILE_ID_A_B_C_D, true)==0 && idABCD.timer==null) { // verifico se presente file di personalizzazione IDs ABCD
                            idABCD.timer = new Timer();
                            idABCD.timer.Interval = 100;
                            idABCD.timer.Tick += new EventHandler(onTimerID_A_B_C_D);
                            idABCD.timer.Enabled = false;
                        }
                    }
                }
            }

            // Network .txt files go into the same list as the .da2 files.
            // buttonWriteSettings_Click tells them apart by ".txt" in the name.
            if (Directory.Exists(FolderNetworkSettingsPenDrive)) {
                bUSBPenDriveHasNetworkFolder = true;
                String[] myList = Directory.GetFiles(FolderNetworkSettingsPenDrive);
                Array.Sort(myList, new System.Collections.CaseInsensitiveComparer());
                if (myList.Length != 0) {
                    foreach (String myStr in myList) {
                        if (Path.GetExtension(myStr).ToLower() == ".txt") {
                            this.listBoxVMCSettingsfiles.Items.Add(myStr.Substring(1 + myStr.LastIndexOf(Path.DirectorySeparatorChar)));
                        }
                    }
                    // Setting the index raises SelectedIndexChanged, which enables the write
                    // button. Without a network folder the settings list gets no initial
                    // selection, and the button stays disabled until the user picks a file.
                    if (this.listBoxVMCSettingsfiles.Items.Count > 0) {
                        this.listBoxVMCSettingsfiles.SelectedIndex = 0;
                    }
                }
            }

            this.listBoxFirmwareCPUfiles.Items.Clear();
            if (Directory.Exists(FolderFirmwareCPUPenDrive)) {
                String[] myList = Directory.GetFiles(FolderFirmwareCPUPenDrive);
                Array.Sort(myList, new System.Collections.CaseInsensitiveComparer());

                if (myList.Length != 0) {
                    foreach (String myStr in myList) {
                        // Both extensions are listed here. UpgradeCPU later routes ".hex" names to
                        // the CIO path and everything else to the CPU path.
                        if (Path.GetExtension(myStr).ToLower() == ".mhx" || Path.GetExtension(myStr).ToLower() == ".hex") {
                            this.listBoxFirmwareCPUfiles.Items.Add(myStr.Substring(1 + myStr.LastIndexOf(Path.DirectorySeparatorChar)));
                        }
                    }
                    if (this.listBoxFirmwareCPUfiles.Items.Count > 0) {
                        this.listBoxFirmwareCPUfiles.SelectedIndex = 0;
                    }
                }
            }

            this.listBoxGUIfiles.Items.Clear();
            if (Directory.Exists(FolderGUIPenDrive)) {
                String[] myList = Directory.GetDirectories(FolderGUIPenDrive);
                Array.Sort(myList, new System.Collections.CaseInsensitiveComparer());

                if (myList.Length != 0) {
                    foreach (String myStr in myList) {
                        // Only subfolders that contain a "web" directory count as installable
                        // GUIs.
                        if (Directory.Exists(myStr + "/web")) {
                            this.listBoxGUIfiles.Items.Add(myStr.Substring(1 + myStr.LastIndexOf(Path.DirectorySeparatorChar)));
                        }
                    }
                    if (this.listBoxGUIfiles.Items.Count > 0) {
                        this.listBoxGUIfiles.SelectedIndex = 0;
                    }
                }
            }

            this.listBoxMsgfiles.Items.Clear();
            if (Directory.Exists(FolderMsgPenDrive)) {
                String[] myList = Directory.GetFiles(FolderMsgPenDrive);
                Array.Sort(myList, new System.Collections.CaseInsensitiveComparer());

                if (myList.Length != 0) {
                    foreach (String myStr in myList) {
                        // No extension filter is applied here. buttonWriteMsg_Click acts only on
                        // .json and .xml and reports failure for anything else.
                        this.listBoxMsgfiles.Items.Add(myStr.Substring(1 + myStr.LastIndexOf(Path.DirectorySeparatorChar)));
                    }
                    if (this.listBoxMsgfiles.Items.Count > 0) {
                        this.listBoxMsgfiles.SelectedIndex = 0;
                    }
                }
            }

            this.listBoxManualfiles.Items.Clear();
            if (Directory.Exists(FolderManualPenDrive)) {
                String[] myList = Directory.GetDirectories(FolderManualPenDrive);
                Array.Sort(myList, new System.Collections.CaseInsensitiveComparer());

                if (myList.Length != 0) {
                    foreach (String myStr in myList) {
                        // Manuals are offered by subfolder name. buttonWriteManual_Click copies
                        // the whole chosen subfolder.
                        this.listBoxManualfiles.Items.Add(myStr.Substring(1 + myStr.LastIndexOf(Path.DirectorySeparatorChar)));
                    }
                    if (this.listBoxManualfiles.Items.Count > 0) {
                        this.listBoxManualfiles.SelectedIndex = 0;
                    }
                }
            }

            
            // Any exception here is swallowed, so a failure only leaves the labels without their
            // "(current: …)" suffixes.
            try { // labels with info on file currently in use
                string currentDa2 = getVMCDataFile().getCurrentDa2FilePathAndName();
                if (currentDa2 != "")
                    labelSelectVMCSettings.Text += String.Format("  ({0}: {1})", this.TRANSLATE(eMsgProg.Boot_Current), currentDa2.Substring(currentDa2.LastIndexOf(Path.DirectorySeparatorChar) + 1));

                if (Directory.Exists(Globals.getDirectories().FirmwareCPUDirectoryPath)) {
                    string[] currentFirmware = Directory.GetFiles(Globals.getDirectories().FirmwareCPUDirectoryPath);
                    Array.Sort(currentFirmware, new System.Collections.CaseInsensitiveComparer());
                    // Shows the first file in case-insensitive order. UpgradeCPU recreates this
                    // directory with a single file, so normally there is only one.
                    if (currentFirmware.Length > 0) {
                        labelSelectFirmwareCPU.Text += String.Format("  ({0}: {1})", this.TRANSLATE(eMsgProg.Boot_Current), currentFirmware[0].Substring(currentFirmware[0].LastIndexOf(Path.DirectorySeparatorChar) + 1));
                    }
                }
                // The message label gets the "current" suffix whenever a local message path is
                // set, and the file name is appended only when one is known.
                if (Utils.LocalMsgFilePath != string.Empty) {
                    labelSelectMsg.Text += String.Format("  ({0}: )", this.TRANSLATE(eMsgProg.Boot_Current));
                    if (!string.IsNullOrEmpty(Utils.LocalXmlFileName))
                        labelSelectMsg.Text += Utils.LocalXmlFileName.Substring(Utils.LocalXmlFileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                }
            } catch {
            }
            #endregion   
         
            // Hides the mouse pointer while this form is in use.
            Utils.showMouse(false);
         
            #region EWF handling
            // These buttons are hidden in the designer and made visible here. Their click handlers
            // are also attached here rather than in InitializeComponent.
            buttonTouch2.Visible = true;
            buttonEnableEWF.Visible = true;
            buttonDisableEWF.Visible = true;
            buttonRestartOS.Visible = true;
            buttonPrepareEWF.Visible = true;
            this.buttonEnableEWF.Click += new System.EventHandler(this.buttonEnableEWF_Click);
            this.buttonDisableEWF.Click += new System.EventHandler(this.buttonDisableEWF_Click);
            this.buttonRestartOS.Click += new System.EventHandler(this.buttonRestartOS_Click);
            this.buttonPrepareEWF.Click += new System.EventHandler(this.buttonPrepareEWF_Click);

            // Builds a status suffix for the version label. "enabled" or "disabled" comes from the
            // phase-2 marker file, and the bracket lists A, B and C for the phase files present.
            // For example, with only the phase-1 and phase-1b markers the suffix reads "  -
            // readonlyStatus=disabled [AB ]".
            String addMsg = "";
            addMsg += "  - readonlyStatus=";
            // With the phase-2 marker present, the file explorer and video utility buttons stay
            // hidden.
            if (File.Exists(Globals.getDirectories().EWF_FilePhase2)) {
                addMsg += "enabled";
                buttonStartFileExplorer.Visible = false;
                buttonVideoUtilities.Visible = false;
            } else {
                addMsg += "disabled";
                buttonStartFileExplorer.Visible = true;
                buttonVideoUtilities.Visible = true;
            }
            addMsg += " [";
            if (File.Exists(Globals.getDirectories().EWF_FilePhase1)) {
                addMsg += "A";
            }
            if (File.Exists(Globals.getDirectories().EWF_FilePhase1b)) {
                addMsg += "B";
            }
            if (File.Exists(Globals.getDirectories().EWF_FilePhase2)) {
                addMsg += "C";
            }
            addMsg += " ]";
            this.labelBootVersion.Text += addMsg;
            #endregion

            #region WebUpdater
            // The network buttons and their handlers are added only when the pen drive has a
            // network folder or the machine config enables the web updater.
            if (this.showWebUpdaterStuff()) {
                this.buttonViewNetworkSettings.Visible = true;
                this.buttonViewNetworkSettings.Click += new System.EventHandler(this.buttonViewNetworkSettings_Click);
                this.buttonTestWebConnection.Visible = true;
                this.buttonTestWebConnection.Click += new System.EventHandler(this.buttonTestWebConnection_Click);
            }
            #endregion

            #region FreeVend handling
            // The free-vend panel is built last and brought to front, so it covers the tabs while
            // it is visible.
            if (FreeV_isUsbKey_FreevendEnable_X_hours_present()) {
                this.FreeV_build_panel();
            }
            #endregion
            #region ID A/B/C/D chiavetta personalizzatoini azienda
            // First tick after 100 ms shows the ID overwrite question.
            if (idABCD.timer != null) {
                idABCD.timer.Enabled = true;
            }
            #endregion
            #region Automatic Upgrade Feature
            // One-shot timer: UpgradeTimer disposes it on the first tick, 1 s after construction,
            // and then starts UpgradeProcedure.
            if (autoUpdateRunning) {
                this.myTimer = new System.Windows.Forms.Timer();
                this.myTimer.Interval = 1000;
                this.myTimer.Tick += new System.EventHandler(this.UpgradeTimer);
                this.myTimer.Enabled = true;
            }
            #endregion
        }
        /// <summary>
        /// Returns the code of the first condition that holds, checked in priority order. A local
        /// auto-upgrade file wins even without a pen drive. A missing drive gives 0 before any
        /// folder is checked. A drive with both settings and GUI folders gives 1, because settings
        /// are checked first.
        /// </summary>
        public static byte CheckUSBForUpdates() {
            byte type = 0;

            if (IsAutoUpgradeFilePresent()) {
                type = 7;
            }
            else if (!Directory.Exists(FolderPenDrive)) {
                type = 0;
            }
            else if (Directory.Exists(FolderVMCSettingsPenDrive)) {
                type = 1;
            }
            else if (Directory.Exists(FolderFirmwareCPUPenDrive)) {
                type = 2;
            }
            else if (Directory.Exists(FolderGUIPenDrive)) {
                type = 3;
            }
            else if (Directory.Exists(FolderMsgPenDrive)) {
                type = 4;
            }
            else if (Directory.Exists(FolderDAPenDrive)) {
                type = 5;
            }
            else if (FreeV_isUsbKey_FreevendEnable_X_hours_present()) {
                type = 6;
            }
            else {
                type = 0;
            }
            return type; // 0 = not found, 1=update Settings, 2=update CPU, 3=update GUI, 4=update Msg, 5=da eva, 6=free vend X ore, 7=auto upgrade
        }

        /// <summary>
        /// Stops the ready poll and disables the button before closing, so a second click cannot
        /// close the form twice.
        /// </summary>
        private void buttonStartVMC_Click(object sender, EventArgs e) {
            vmcReadyTimer.Enabled = false;
            this.buttonStartVMC.Enabled = false;
            this.closeWithRetCode(eFormRetCode.NONE);
        }

        /// <summary>
        /// Static helper that reads the date and time from the CPU on COM4 at 9600 baud. It sends
        /// one request byte, reads an 11-byte reply and answers with a one-byte sum of reply bytes
        /// 4 to 9. It then checks a 4-byte header and sets the clock. Returns 0 on success, 1 when
        /// the port object cannot be created, 2 on any I/O error or timeout, 3 on a header
        /// mismatch, and 4 when setting the clock fails. Here RxBuf carries what is sent and TxBuf
        /// holds what is received.
        /// </summary>
        public static byte UpdateDateTimeFromSerial() {
            byte[] RxBuf = new byte[2];
            byte[] TxBuf = new byte[12];
            SerialPort sp;

            try {
                sp = new SerialPort("COM4", 9600); // when porting to Linux, this will not be a serial port anymore
            }
            catch(Exception) {
                return 1;
            }

            try { // riceve data/ora da CPU
                // Each Read waits at most 30 ms. The TimeoutException lands in the catch below and
                // gives result 2.
                sp.ReadTimeout = 30;
                sp.DtrEnable = false;
                sp.RtsEnable = false;
                sp.Open();
                RxBuf[0] = 100;
                sp.Write(RxBuf, 0, 1);
                int rxCount = 0;
                // Read can return fewer bytes than asked for, so the loop keeps requesting the
                // remainder until 11 bytes are in.
                while (rxCount < 11) {
                    rxCount += sp.Read(TxBuf, rxCount, 11 - rxCount);
                }
                RxBuf[0] = 0;
                // The byte addition wraps modulo 256; for example, fields summing to 300 send 44.
                for (int i = 4; i <= 9; i++) {
                    RxBuf[0] += TxBuf[i];
                }
                sp.Write(RxBuf, 0, 1);
                sp.Close();
                sp.Dispose();
            }
            catch (Exception) {
                if (sp != null) {
                    if (sp.IsOpen)
                        sp.Close();
                    sp.Dispose();
                }
                return 2;
            }
            // The header is checked only after the port is closed, so the clock is never set from
            // an unrecognised reply.
            if (TxBuf[0] != 100 || TxBuf[1] != 97 || TxBuf[2] != 116 || TxBuf[3] != 101)
                return 3;

            int day = TxBuf[4];
            int month = TxBuf[5];
            // The year byte is an offset from 2000. This code is outside the try, so out-of-range
            // fields make the DateTime constructor throw ArgumentOutOfRangeException to the caller
            // instead of returning a code.
            int year = TxBuf[6] + 2000;
            int hour = TxBuf[7];
            int minute = TxBuf[8];
            int second = TxBuf[9];
            if (DateChange.SetmyWinCeDate(new DateTime(year, month, day, hour, minute, second)) == false)
                return 4;
            return 0;
        }

        private void listBoxVMCSettingsFiles_SelectedValueChanged(object sender, EventArgs e) {
            this.buttonWriteSettings.Enabled = true;
        }

        /// <summary>
        /// Validates by loading into a throwaway VMCdataFile, so the live data is untouched.
        /// Returns true when the load error code is 0; otherwise it returns false and passes the
        /// code out.
        /// </summary>
        private bool priv_isValidDA2(String fullFilePathAndName, VMCdataFile.eReadOption readOption, ref int out_errorCode) {
            out_errorCode = 0;
            VMCdataFile vmcDataFile = new VMCdataFile();
            VMCdataFile.DataFileReadInfo readInfo = new VMCdataFile.DataFileReadInfo();
            vmcDataFile.load(fullFilePathAndName, readOption, ref readInfo);
            if (vmcDataFile.getLastLoadErrorCode() == 0) {
                return true;
            }
            else {
                out_errorCode = vmcDataFile.getLastLoadErrorCode();
                return false;
            }
        }
        
        /// <summary>
        /// Writes the selected entry: a network .txt goes to the web updater config, anything else
        /// is treated as a .da2 settings file.
        /// </summary>
        private void buttonWriteSettings_Click(object sender, System.EventArgs e) {
            if (this.OperationActive == true)
                return;

            string myFilename = this.listBoxVMCSettingsfiles.SelectedItem.ToString();
            string myFullFileName = "";
            // ".txt" means a network file only while the web updater UI is active. Otherwise the
            // name is looked up in the settings folder.
            if (this.showWebUpdaterStuff() && myFilename.ToLower().Contains(".txt")) { // is a network config file
                myFullFileName = FolderNetworkSettingsPenDrive + "/" + myFilename;
            } else // is a data file
                myFullFileName = FolderVMCSettingsPenDrive + "/" + myFilename;

            if (!File.Exists(myFullFileName)) {
                this.labelSettings.Text = "file not found: " + myFullFileName;
                this.labelSettings.Visible = true;
                this.Refresh();
                return;
            }

            this.OperationActive = true;

            // A network file is accepted only if its text contains the
            // "NetworkSettingsFileVersion" marker. Read errors leave it marked invalid.
            if (this.showWebUpdaterStuff() && myFilename.ToLower().Contains(".txt")) { // network config file
                bool bIsValidNetworSettingsFile = false;
                try {
                    System.IO.StreamReader file = System.IO.File.OpenText(myFullFileName);
                    string fileContent = file.ReadToEnd();
                    file.Close();
                    if (fileContent.IndexOf("NetworkSettingsFileVersion") >= 0) {
                        bIsValidNetworSettingsFile = true;
                    }
                }
                catch (Exception) {
                }
                if (bIsValidNetworSettingsFile) {
                    this.WebUpdater_CopyNewNetworkConfigFile(myFullFileName);
                    // Marks the machine as having a web updater, so showWebUpdaterStuff stays true
                    // after the pen drive is removed.
                    VMCConfig.hasWebUpdater(true);
                } else {
                    this.labelSettings.Text = "Not a valid NetworkSettings file";
                }

                this.labelSettings.Visible = true;
                this.Refresh();
            } else { // data file (.da2)
                this.UpdateSettings(myFullFileName);
            }
            
            // Cleared here for both branches. UpdateSettings also clears it on its own failure
            // paths.
            this.OperationActive = false;
        }

        /// <summary>
        /// Installs a .da2 in these steps: empty the local data directory, copy the file in,
        /// validate it in a scratch object, save the current conversion factors, and load the file
        /// into the live data file. Then apply the saved factors to the recipes, save, reload the
        /// global data and locale, and log an audit event. In auto-upgrade mode the source is
        /// deleted and the chain continues whatever the outcome.
        /// </summary>
        private void UpdateSettings(String fileName) {
            this.labelSettings.Text = this.TRANSLATE(eMsgProg.Boot_Writing);
            this.labelSettings.Visible = true;
            this.Refresh();
            // cancello eventuali file in cartella di salvataggio
            if (Directory.Exists(Globals.getDirectories().dataFileDirectoryPath)) {
                try {
                    string[] currentSettings = Directory.GetFiles(Globals.getDirectories().dataFileDirectoryPath);
                    foreach (String s in currentSettings) {
                        File.Delete(s);
                    }

                }
                catch (Exception) {
                }
            }
            else {
                Directory.CreateDirectory(Globals.getDirectories().dataFileDirectoryPath);
            }

            // salvataggio nuovo file
            String myShortFilename = Path.GetFileName(fileName);
            String myLocalDataFileFullPathAndFileName = Globals.getDirectories().dataFileDirectoryPath + "/" + myShortFilename;
            // Copies without overwrite. The folder was just emptied, so this throws only if a
            // delete above failed silently.
            File.Copy(fileName, myLocalDataFileFullPathAndFileName);

            int myErrCode = 0;

            // Uses a partial read for the check, the same option used for the live load below.
            if (!this.priv_isValidDA2(myLocalDataFileFullPathAndFileName, VMCdataFile.eReadOption.partial, ref myErrCode)) {
                this.labelSettings.Text = this.TRANSLATE(eMsgProg.Boot_DAT_Failed) + "(" + myErrCode.ToString() + ")";
                this.Refresh();
                Thread.Sleep(100);

                // Removes the rejected copy and re-saves the data still held in memory, since the
                // wipe above deleted the files on disk.
                File.Delete(myLocalDataFileFullPathAndFileName);
                getVMCDataFile().save(); // riscrivo datafile.xml
                this.OperationActive = false;
            } else {
                // The factors are taken before the load because loading replaces the live data.
                // aggiornaRicetteDopoLetturaParzialeDaFile then uses them with readInfo to adjust
                // the recipes after the partial read.
                VMCdataFile.ConvFactorP[] vecConversioneRicetteProdotto = this.getVMCDataFile().getListaFattoriDiConversioneProd();
                VMCdataFile.ConvFactorVH[] vecConversioneRicetteValveH = this.getVMCDataFile().getListaFattoriDiConversioneValveH();

                VMCdataFile.DataFileReadInfo readInfo = new VMCdataFile.DataFileReadInfo();
                myErrCode = getVMCDataFile().load(myLocalDataFileFullPathAndFileName, VMCdataFile.eReadOption.partial, ref readInfo);
                if (myErrCode != 0) {
                    this.labelSettings.Text = this.TRANSLATE(eMsgProg.Boot_DAT_Failed) + "(" + myErrCode.ToString() + ")";
                    this.Refresh();
                    Thread.Sleep(100);
                    this.OperationActive = false;
                } else {
                    // aggiorno le ricette prodotto, già convertite, con gli stessi fattori di conversione
                    getVMCDataFile().aggiornaRicetteDopoLetturaParzialeDaFile(vecConversioneRicetteProdotto, vecConversioneRicetteValveH, readInfo);

                    // Saves the adjusted data over the copied file, then reloads the globals so
                    // the rest of the program and the locale see the new settings.
                    getVMCDataFile().saveAs(myLocalDataFileFullPathAndFileName);
                    Globals.reloadDataFile();
                    Globals.reloadLocale();

                    this.labelSettings.Text = this.TRANSLATE(eMsgProg.Boot_DAT_WriteOK);
                    getVMCDataAudit().WriteEvent_WriteReadFile(VMCdataAudit.WriteReadFileType.WriteConfigurationFile);
                    this.Refresh();
                    Thread.Sleep(100);
                }
            }

            #region Automatic Upgrade Feature
            // The auto-upgrade source is deleted even when validation failed, so UpgradeProcedure
            // does not pick the same file again.
            if (autoUpdateRunning) {
                File.Delete(fileName);
                UpgradeProcedure();
            }
            #endregion
        }

        /// <summary>
        /// Copies the first local .da2 to the pen drive as &lt;name&gt;_Read&lt;n&gt;.da2, using
        /// the first n whose file does not exist yet. If abc_Read0.da2 and abc_Read1.da2 exist, the
        /// copy becomes abc_Read2.da2.
        /// </summary>
        private void buttonReadSettings_Click(object sender, System.EventArgs e) {
            if (this.OperationActive == true)
                return;

            string[] myFilename = Directory.GetFiles(Globals.getDirectories().dataFileDirectoryPath, "*.da2");

            if (myFilename.Length == 0) {
                this.labelSettings.Text = this.TRANSLATE(eMsgProg.Boot_DAT_MissingFile);
                this.labelSettings.Visible = true;
                return;
            }

            this.OperationActive = true;
            this.labelSettings.Text = this.TRANSLATE(eMsgProg.Boot_Reading);
            this.labelSettings.Visible = true;
            this.Refresh();

            try {
                string myFullFilename = myFilename[0];
                string myShortFilename = myFullFilename.Substring(1 + myFullFilename.LastIndexOf(Path.DirectorySeparatorChar));
                // Drops the last four characters, the ".da2" extension, before the suffix is
                // added.
                myShortFilename = myShortFilename.Substring(0, myShortFilename.Length - 4);
                string copyPath;
                int myCounter = 0;

                do {
                    copyPath = FolderVMCSettingsPenDrive + "/" + myShortFilename + "_Read" + myCounter.ToString() + ".da2";
                    myCounter++;
                } while (File.Exists(copyPath));

                if (!Directory.Exists(FolderVMCSettingsPenDrive))
                    Directory.CreateDirectory(FolderVMCSettingsPenDrive);
                File.Copy(myFullFilename, copyPath);
            } catch (Exception) {
                this.labelSettings.Text = "Read failed";
                this.Refresh();
                System.Threading.Thread.Sleep(200);
                this.OperationActive = false;
                return;
            }

            this.labelSettings.Text = this.TRANSLATE(eMsgProg.Boot_DAT_ReadOK);
            getVMCDataAudit().WriteEvent_WriteReadFile(VMCdataAudit.WriteReadFileType.ReadConfigurationfile);
            this.Refresh();
            Thread.Sleep(200);
            this.OperationActive = false;
        }

        private void listBoxFirmwareCPUfiles_SelectedValueChanged(object sender, EventArgs e) {
            this.buttonWriteCPU.Enabled = true;
        }

        /// <summary>
        /// The write button is enabled only after a selection, so SelectedItem is set here.
        /// </summary>
        private void buttonWriteCPU_Click(object sender, System.EventArgs e) {
            if (this.OperationActive == true)
                return;

            string myFilename = this.listBoxFirmwareCPUfiles.SelectedItem.ToString();
            string myFullFileName = FolderFirmwareCPUPenDrive + "/" + myFilename;

            if (!File.Exists(myFullFileName))
                return;
            // Stays true until the end step of the CPU or CIO state machine clears it.
            this.OperationActive = true;
            this.UpgradeCPU(myFullFileName);
        }

        /// <summary>
        /// Starts a firmware update and returns at once; the timer ticks do the work. A name
        /// containing ".hex" (a case-sensitive match) goes to the CIO flow on the touch port. Any
        /// other file is copied into a freshly recreated local firmware folder, sent over a
        /// dedicated CPU port, and driven by a 100 ms timer. Returns true when either flow was
        /// started. Exceptions from the copy or the port open go to the caller.
        /// </summary>
        private bool UpgradeCPU(String fullFileName) {
            this.labelUpdatingCPU.Text = this.TRANSLATE(eMsgProg.Boot_CPU_Initializing);
            this.labelUpdatingCPU.Visible = true;
            this.Refresh();
            bool ret = false;

            if (fullFileName.IndexOf(".hex") > 0) {
                this.StartUpdateCIOFirmware(fullFileName);
                ret = true;
            }
            else {
                // Stops the communication object's CPU traffic before another SerialPort opens the
                // same port name. The end step re-enables it.
                getVMCCom().DisableCommCPU();

                // cancello eventuali file in cartella di salvataggio
                try {
                    if (Directory.Exists(Globals.getDirectories().FirmwareCPUDirectoryPath)) {
                        // The folder is deleted and recreated so it ends up holding only the new
                        // firmware file. Errors here are swallowed, and the copy below then fails
                        // on its own if the folder is missing.
                        Directory.Delete(Globals.getDirectories().FirmwareCPUDirectoryPath, true);
                    }
                    Directory.CreateDirectory(Globals.getDirectories().FirmwareCPUDirectoryPath);
                }
                catch (Exception) {
                }

                // salvataggio nuovo file
                String myShortFilename = Path.GetFileName(fullFileName);
                File.Copy(fullFileName, Globals.getDirectories().FirmwareCPUDirectoryPath + "/" + myShortFilename, true);
                CPUFirmFile = Globals.getDirectories().FirmwareCPUDirectoryPath + "/" + myShortFilename;

                flag_8bit = 0;
                // In auto-upgrade mode the source is removed only after the local copy exists.
                if (autoUpdateRunning) {
                    File.Delete(fullFileName);
                }
                serialCPU = new SerialPort(getVMCCom().serialCPU.PortName, 115200);
                serialCPU.ReadTimeout = 10;
                serialCPU.DtrEnable = false;
                // RTS is raised and DTR kept low for the bootloader. The 10 ms read timeout is the
                // unit of RxDataCPU's retry count.
                serialCPU.RtsEnable = true;
                serialCPU.Open();
                // Discards stale bytes so the handshake below reads only replies to its own
                // commands.
                if (serialCPU.BytesToRead > 0) serialCPU.ReadExisting();

                numRetryCPU = 0;
                stato_updateCPU = stato_updateCPU_initial;

                myTimer = new Timer();
                myTimer.Interval = 100;
                myTimer.Tick += new EventHandler(myTimerTickCPU);
                myTimer.Enabled = true;

                ret = true;
            }

            return ret;
        }

        private void listBoxGUI_SelectedIndexChanged(object sender, EventArgs e) {
            this.buttonWriteGUIfull.Enabled = true;
            this.buttonWriteGUIincr.Enabled = true;
        }

        /// <summary>
        /// One step of the CPU update per tick. Long steps disable the timer first so a tick cannot
        /// re-enter while they block, then re-enable it with the interval for the next step. Any
        /// failure stores a code in resultCPU and moves to the end step, which releases the port
        /// and reports. The waith step blocks the UI thread for the whole file transfer.
        /// </summary>
        private void GestioneUpdateCPU() {
            switch (stato_updateCPU) {
                case stato_updateCPU_initial:
                    myTimer.Enabled = false;
                    myTimer.Interval = 100;
                    // Sends the 4-byte start command one byte at a time, 10 ms apart, because
                    // TxDataCPU sleeps twice the delay argument. Stale input is then cleared
                    // before waiting for the reply.
                    TxBuf[0] = 0x23;
                    TxBuf[1] = 0x55;
                    TxBuf[2] = 0x04;
                    TxBuf[3] = 0x7C;
                    TxDataCPU(4, 5);
                    if (serialCPU.BytesToRead > 0) serialCPU.ReadExisting();
                    stato_updateCPU = stato_updateCPU_waitk;
                    myTimer.Enabled = true;
                    break;
                case stato_updateCPU_waitk:
                    // Attendo una k (uscito dalla bootloader)
                    myTimer.Interval = 10;
                    numRetryCPU++;
                    // Ticks are 10 ms here. Every 340 ticks (about 3.4 s) the start command is
                    // resent. At 200 × 6 + 80 = 1280 ticks the update fails with 1, so the command
                    // is resent three times (at 340, 680 and 1020) before giving up.
                    if ((numRetryCPU % 340) == 0) {
                        if (serialCPU.BytesToRead > 0) serialCPU.ReadExisting();
                        stato_updateCPU = stato_updateCPU_initial;
                        break;
                    }
                    else if (numRetryCPU >= (200 * 6 + 80)) {
                        resultCPU = 1;
                        stato_updateCPU = stato_updateCPU_end;
                        break;
                    }


                    // No reply yet, so the step ends and the next tick checks again.
                    if (serialCPU.BytesToRead == 0)
                        break;
                    myTimer.Enabled = false;

                    // Drains every pending byte and keeps only the last one in RxBuf[0]. Only that
                    // byte is compared with the expected reply.
                    while (serialCPU.BytesToRead != 0) {
                        serialCPU.Read(RxBuf, 0, 1);
                    }
                    if (RxBuf[0] != 0x6B) {
                        myTimer.Enabled = true;
                        break;
                    }

                    // Start cancellaione memoria
                    TxBuf[0] = 0x6B;
                    TxBuf[1] = 0x4D;
                    TxDataCPU(2, 01);
                    stato_updateCPU = stato_updateCPU_waitM;
                    myTimer.Interval = 500;
                    myTimer.Enabled = true;
                    break;
                case stato_updateCPU_waitM:
                    // Attendo una M (apggio cancellazione memoria)
                    myTimer.Enabled = false;
                    // Reads until the expected acknowledgement byte appears and discards anything
                    // before it. If nothing has arrived, RxBuf[0] still holds the previous reply,
                    // which does not match, so the step fails with 3.
                    int rxBytes = serialCPU.BytesToRead;
                    while (serialCPU.BytesToRead != 0) {
                        serialCPU.Read(RxBuf, 0, 1);
                        if (RxBuf[0] == 0x4D)
                            break;
                    }

                    if (RxBuf[0] != 0x4D) {
                        resultCPU = 3;
                        stato_updateCPU = stato_updateCPU_end;
                        myTimer.Enabled = true;
                        break;
                    }

                    labelUpdatingCPU.Text = this.TRANSLATE(eMsgProg.Boot_CPU_Erasing);

                    stato_updateCPU = stato_updateCPU_waith;
                    myTimer.Interval = 100;
                    myTimer.Enabled = true;
                    break;
                case stato_updateCPU_waith:
                    // Attendo una h (fine cancellazione)
                    myTimer.Enabled = false;
                    myTimer.Interval = 100;

                    // Waits for the end-of-erase byte with up to 23 checked reads. Each
                    // RxDataCPU(1, 1000) allows 100 read timeouts of 10 ms, so each read can take
                    // about 1 s. The 24th read fails with 4 before its byte is checked.
                    byte ret;
                    if (serialCPU.BytesToRead > 0) serialCPU.ReadExisting();
                    int retry = 0;
                    do {
                        ret = RxDataCPU(1, 1000);
                        retry++;
                        if (retry == 24) {
                            resultCPU = 4;
                            stato_updateCPU = stato_updateCPU_end;
                            myTimer.Enabled = true;
                            return;
                        }
                    } while (RxBuf[0] != 0x68);

                    labelUpdatingCPU.Text = this.TRANSLATE(eMsgProg.Boot_CPU_Writing);
                    progressBarCPU.Visible = true;
                    this.Refresh();
                    byte[] fileBuf = new byte[1];
                    byte recordType;
                    FileStream FileS;
                    try {
                        // Streams the firmware file line by line. Each line must start with the
                        // record start byte (else 6), followed by a type character and a two-digit
                        // hex count. readByte counts the characters consumed so the progress bar
                        // can show readByte × 100 / file length; 4 covers the start byte, the type
                        // character and the count pair.
                        FileS = new FileStream(CPUFirmFile, FileMode.Open, FileAccess.Read);
                        long TotalBytes = FileS.Length;
                        int readByte = 0;
                        SerialIndex = 0;

                        do {
                            FileS.Read(fileBuf, 0, 1);
                            if (fileBuf[0] != 0x53) {
                                resultCPU = 6;
                                stato_updateCPU = stato_updateCPU_end;
                                myTimer.Enabled = true;
                                return;
                            }

                            FileS.Read(fileBuf, 0, 1);
                            recordType = fileBuf[0];
                            byte nBytes = ConvertToNum(FileS);
                            readByte += 4;
                            if (recordType == 0x31)
                                flag_8bit = 1;

                            bool skipLine;
                            // Lines of types 0x30, 0x33, 0x38 and 0x39 are always skipped. Other
                            // lines are skipped when the count is 4 while flag_8bit is 0, or 3
                            // while it is 1. flag_8bit is updated before this test, so a 0x31 line
                            // already uses the second rule.
                            switch (recordType) {
                                case 0x30:
                                case 0x33:
                                case 0x38:
                                case 0x39:
                                    skipLine = true;
                                    break;
                                default:
                                    skipLine = ((flag_8bit == 0) && (nBytes == 4)) || ((flag_8bit == 1) && (nBytes == 3));
                                    break;
                            }
                            // A skipped line is consumed as count + 1 two-character pairs: the
                            // count's worth of pairs plus the line ending, which ConvertToNum
                            // reads as one more pair.
                            if (skipLine) {
                                // se entro qui devo skippare la riga
                                for (int i = 0; i < (nBytes + 1); i++)
                                    ConvertToNum(FileS);
                                readByte += (nBytes + 1) * 2;
                                continue;
                            }

                            // Ora devo trasferire una linea
                            if (WriteByteMasterNext(nBytes, 0) != 0) {
                                resultCPU = 7;
                                stato_updateCPU = stato_updateCPU_end;
                                myTimer.Enabled = true;
                                return;
                            }
                            for (int i = 0; i < (nBytes - 1); i++) {
                                byte num1 = ConvertToNum(FileS);
                                readByte += 2;
                                if (WriteByteMasterNext(num1, 0) != 0) {
                                    resultCPU = 8;
                                    stato_updateCPU = stato_updateCPU_end;
                                    myTimer.Enabled = true;
                                    return;
                                }
                            }
                            // The first call reads the line's checksum pair and the second reads
                            // the two-character line ending, so the file must use CR LF line
                            // endings. With any other ending the next start-byte check fails with
                            // 6.
                            byte num = ConvertToNum(FileS);
                            num = ConvertToNum(FileS);
                            readByte += 4;
                            progressBarCPU.Value = (int)((readByte * 100) / TotalBytes);
                        } while (recordType < 0x37);

                        // Queues the terminator byte matching the address mode, then flushes the
                        // partial batch with the last flag. That send does not wait for an
                        // acknowledgement.
                        if (flag_8bit == 1)
                            WriteByteMasterNext(3, 0);
                        else
                            WriteByteMasterNext(4, 0);
                        WriteByteMasterNext(0, 1);

                        // Verifico correttezza passaggio dati tramite checksum
                        byte RemoteCheckSum = 0;
                        for (int i = 0; i < SerialIndex; i++) {
                            RemoteCheckSum += TxBuf[i];
                        }
                        RxDataCPU(1, 20);
                        if (RxBuf[0] != RemoteCheckSum) {
                            resultCPU = 9;
                            stato_updateCPU = stato_updateCPU_end;
                            myTimer.Enabled = true;
                            break;
                        }
                    } catch (Exception) {
                        resultCPU = 5;
                        stato_updateCPU = stato_updateCPU_end;
                        myTimer.Enabled = true;
                        break;
                    }
                    FileS.Close();
                    resultCPU = 0;
                    stato_updateCPU = stato_updateCPU_end;
                    myTimer.Enabled = true;
                    break;
                // Stops and disposes the timer and sets the state to 0 so stray ticks do nothing.
                // Closes the dedicated port and shows the result, logging an audit event on
                // success. Finally it hands the port back to the communication object. In
                // auto-upgrade mode OperationActive stays set and the chain continues; otherwise
                // the guard is released.
                case stato_updateCPU_end:
                    myTimer.Enabled = false;
                    myTimer.Dispose();
                    stato_updateCPU = 0;
                    serialCPU.Close();
                    if (resultCPU != 0) {
                        labelUpdatingCPU.Text = this.TRANSLATE(eMsgProg.Boot_CPU_Failed) + "(" + resultCPU.ToString() + ")";
                    }
                    else {
                        labelUpdatingCPU.Text = this.TRANSLATE(eMsgProg.Boot_CPU_WriteOK);
                        getVMCDataAudit().WriteEvent_WriteReadFile(VMCdataAudit.WriteReadFileType.WriteCPU);
                    }
                    this.progressBarCPU.Value = 0;
                    this.progressBarCPU.Visible = false;
                    getVMCCom().EnableCommCPU();
                    if (autoUpdateRunning) {
                        UpgradeProcedure();
                    }
                    else
                        this.OperationActive = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Accumulates elapsed milliseconds and runs one state-machine step.
        /// </summary>
        private void myTimerTickCPU(System.Object sender, EventArgs e) {
            myTimerCounter += myTimer.Interval;
            this.GestioneUpdateCPU();
        }

        /// <summary>
        /// Queues one byte for the CPU. When the batch reaches max_check_cont bytes, or isLastFlag
        /// is 1, it writes the whole batch, sleeps 10 ms, and (unless last) reads a one-byte reply
        /// within an 80 ms budget. The reply must equal the batch sum modulo 256; for 400 bytes
        /// summing to 51000 that is 56. Returns 1 on mismatch and keeps the batch in place, 0
        /// otherwise.
        /// </summary>
        private byte WriteByteMasterNext(byte dato_8, byte isLastFlag) {
            byte myCheckSum = 0;

            if (isLastFlag == 0) {
                TxBuf[SerialIndex++] = dato_8;
                if (SerialIndex != max_check_cont)
                    return 0;
            }

            serialCPU.Write(TxBuf, 0, SerialIndex);
            for (int i = 0; i < SerialIndex; i++) {
                myCheckSum += TxBuf[i];
            }
            System.Threading.Thread.Sleep(10);
            if (isLastFlag == 1)
                return 0;

            RxDataCPU(1, 80);
            if (RxBuf[0] != myCheckSum) {
                return 1;
            }
            SerialIndex = 0;
            return 0;
        }

        /// <summary>
        /// Turns two ASCII hex characters into a byte. Digits '0' to '9' subtract 0x30 and any
        /// other character subtracts 0x37, so uppercase 'A' to 'F' become 10 to 15; "3F" gives 3 ×
        /// 16 + 15 = 63. Lowercase letters are not mapped to 10 to 15.
        /// </summary>
        private byte ConvertToNum(System.IO.FileStream FileS) {
            byte[] Buf = new byte[2];
            FileS.Read(Buf, 0, 2);

            if ((Buf[0] >= 0x30) && (Buf[0] <= 0x39))
                Buf[0] = (byte)(Buf[0] - 0x30);
            else
                Buf[0] = (byte)(Buf[0] - 0x37);
            if ((Buf[1] >= 0x30) && (Buf[1] <= 0x39))
                Buf[1] = (byte)(Buf[1] - 0x30);
            else
                Buf[1] = (byte)(Buf[1] - 0x37);
            return (byte)(Buf[1] + Buf[0] * 0x10);
        }

        /// <summary>
        /// Writes NumByte bytes from TxBuf one at a time, sleeping 2 × msecDelay ms after each when
        /// the delay is nonzero. Returns 1 if the port throws, else 0.
        /// </summary>
        private int TxDataCPU(int NumByte, byte msecDelay) {
            try {
                for (int i = 0; i < NumByte; i++) {
                    serialCPU.Write(TxBuf, i, 1);
                    if (msecDelay != 0) System.Threading.Thread.Sleep(2 * msecDelay);
                }
            }
            catch (Exception) {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Reads pRxSize bytes into RxBuf one at a time. Each read timeout counts as one try, and
        /// after totalTimeout / 10 tries it returns 2, so 80 gives 8 tries of 10 ms. The index is
        /// kept across retries, so a partly received reply resumes where it stopped. Returns 0 on
        /// success. Most callers test RxBuf[0] rather than this value.
        /// </summary>
        private byte RxDataCPU(int pRxSize, int totalTimeout) {
            byte ret;
            int tryReadCnt = 0;
            int i = 0;
            while (true) {
                try {
                    for (; i < pRxSize; i++) {
                        serialCPU.Read(RxBuf, i, 1);
                    }
                    ret = 0;
                    break;
                }
                catch (Exception) {
                    tryReadCnt++;
                    if (tryReadCnt >= (totalTimeout / 10)) {
                        ret = 2;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Accumulates elapsed milliseconds and runs one CIO state-machine step.
        /// </summary>
        private void myTimerTickCIO(System.Object sender, EventArgs e) {
            myTimerCounter += myTimer.Interval;
            this.GestioneUpdateCIO();
        }

        /// <summary>
        /// Stops the communication object's touch traffic, because the CIO flow writes directly on
        /// that object's already open touch port. The first tick comes after 500 ms.
        /// </summary>
        private void StartUpdateCIOFirmware(String sourceFile) {
            getVMCCom().DisableCommTouch();

            CIOFirmFile = sourceFile;
            PicType = PicType_PIC18;

            numRetryCPU = 0;
            stato_updateCIO = stato_updateCIO_initial;

            myTimer = new Timer();
            myTimer.Interval = 500;
            myTimer.Tick += new EventHandler(myTimerTickCIO);
            myTimer.Enabled = true;
        }

        /// <summary>
        /// One step of the CIO update per tick, over the communication object's touch port.
        /// Failures set resultCPU and move to the end step.
        /// </summary>
        private void GestioneUpdateCIO() {
            switch (stato_updateCIO) {
                case stato_updateCIO_initial:
                    myTimer.Enabled = false;
                    myTimer.Interval = 10;
                    if (PicType == PicType_PIC18)
                        TxBuf[0] = 0x2A;
                    else
                        TxBuf[0] = 0x23;
                    TxBuf[1] = 0x55;
                    TxBuf[2] = 0x04;
                    // The fourth byte is the byte-wrapped sum of the first three.
                    TxBuf[3] = (byte)(TxBuf[0] + 0x55 + 0x04);
                    if (getVMCCom().serialTouch.BytesToRead > 0) getVMCCom().serialTouch.ReadExisting();
                    TxDataCIO(4, 1);
                    stato_updateCIO = stato_updateCIO_waitj;
                    myTimer.Enabled = true;
                    break;
                case stato_updateCIO_waitj:
                    // Attendo una j (uscito dalla bootloader)
                    myTimer.Interval = 10;
                    numRetryCPU++;
                    // Ticks are 10 ms here. Every 480 ticks (about 4.8 s) the start command is
                    // resent. At 1280 ticks the update fails with 1.
                    if ((numRetryCPU % 480) == 0) {
                        if (getVMCCom().serialTouch.BytesToRead > 0) getVMCCom().serialTouch.ReadExisting();
                        stato_updateCIO = stato_updateCIO_initial;
                        break;
                    }

                    else if (numRetryCPU >= (200 * 6 + 80)) {
                        resultCPU = 1;
                        stato_updateCIO = stato_updateCIO_end;
                        break;
                    }

                    int rxBytes = getVMCCom().serialTouch.BytesToRead;
                    if (rxBytes == 0)
                        break;
                    myTimer.Enabled = false;

                    // Reads everything available and compares only the last byte received with the
                    // expected reply.
                    getVMCCom().serialTouch.Read(RxBuf, 0, rxBytes);
                    if (RxBuf[rxBytes - 1] != 0x6A) {
                        myTimer.Enabled = true;
                        break;
                    }

                    // Start cancellazione memoria
                    TxBuf[0] = 0x6A;
                    // Sends one byte and expects a single reply within 100 ms, else 2. That reply
                    // byte is echoed back together with the erase command.
                    TxDataCIO(1, 0);
                    System.Threading.Thread.Sleep(100);
                    if (getVMCCom().serialTouch.BytesToRead == 0) {
                        resultCPU = 2;
                        stato_updateCIO = stato_updateCIO_end;
                        myTimer.Enabled = true;
                        break;
                    }
                    getVMCCom().serialTouch.Read(RxBuf, 0, 1);

                    TxBuf[0] = RxBuf[0];
                    TxBuf[1] = 0x4D;
                    TxDataCIO(2, 2);
                    numRetryCPU = 0;
                    // Polls every 10 ms for the erase reply, up to 1500 times (about 15 s). On
                    // timeout the update fails with 3.
                    do {
                        System.Threading.Thread.Sleep(10);
                        if (getVMCCom().serialTouch.BytesToRead != 0)
                            break;
                        numRetryCPU++;
                    } while (numRetryCPU < 1500);

                    if (numRetryCPU == 1500) {
                        resultCPU = 3;
                        stato_updateCIO = stato_updateCIO_end;
                        myTimer.Enabled = true;
                        break;
                    }

                    getVMCCom().serialTouch.Read(RxBuf, 0, 1);

                    stato_updateCIO = stato_updateCIO_hex;
                    myTimer.Interval = 100;
                    myTimer.Enabled = true;
                    break;
                // Streams the file record by record. Each record needs the start byte (else 6),
                // followed by count, high and low address and type pairs, which are copied into
                // TxBuf[0..3], and then count data pairs into TxBuf[4..]. 9 characters are counted
                // for the start byte and the four header pairs.
                case stato_updateCIO_hex:
                    myTimer.Enabled = false;
                    myTimer.Interval = 100;
                    if (getVMCCom().serialTouch.BytesToRead > 0) getVMCCom().serialTouch.ReadExisting();
                    labelUpdatingCPU.Text = "Writing CIO Flash";
                    progressBarCPU.Visible = true;
                    this.Refresh();
                    byte recordType = 0;
                    byte pic16HeaderState = 0;
                    byte nBytes;
                    byte myLowAddress, myHighAddress;
                    int devAddress = 0;
                    int readByte = 0;
                    FileStream FileS;
                    int lastAddress = -1;
                    long lastRecordAddress = -1;
                    try {
                        FileS = new FileStream(CIOFirmFile, FileMode.Open, FileAccess.Read);
                        long TotalBytes = FileS.Length;
                        do {
                            lastRecordAddress = FileS.Position;
                            FileS.Read(TxBuf, 0, 1);
                            if (TxBuf[0] != 0x3A) {
                                resultCPU = 6;
                                stato_updateCIO = stato_updateCIO_end;
                                myTimer.Enabled = true;
                                return;
                            }
                            TxBuf[0] = nBytes = ConvertToNum(FileS);
                            TxBuf[1] = myHighAddress = ConvertToNum(FileS);
                            TxBuf[2] = myLowAddress = ConvertToNum(FileS);
                            TxBuf[3] = recordType = ConvertToNum(FileS);

                            readByte += 9;
                            for (int i = 0; i < nBytes; i++) {
                                TxBuf[4 + i] = ConvertToNum(FileS);
                                readByte += 2;
                            }

                            // A type 0x04 record sets the current upper address from its two data
                            // bytes.
                            if (recordType == 0x04)
                                devAddress = TxBuf[4] * 256 + TxBuf[5];

                            bool sendRecord = true;
                            // For PIC18, every record except the end record is dropped when the
                            // upper address is nonzero or the address is below 2048. When a kept
                            // record does not start where the last sent one ended, a zero-filled
                            // record covering the gap is sent instead. The file is then rewound to
                            // re-read the current record. For example, if the last write ended at
                            // 2064 and the next record starts at 2072, an 8-byte zero record is
                            // written at 2064 first.
                            if (PicType == PicType_PIC18 && recordType != 0x01) {
                                int NextAddress = myHighAddress * 256 + myLowAddress;
                                if ((devAddress != 0) || (NextAddress < 2048)) {
                                    sendRecord = false;
                                }
                                else if (lastAddress >= 0 && NextAddress != lastAddress) {
                                    // riempio con zeri il buco dall'ultimo indirizzo scritto, poi rileggo il record corrente
                                    TxBuf[0] = nBytes = (byte)(NextAddress - lastAddress);
                                    TxBuf[1] = myHighAddress = (byte)(lastAddress / 256);
                                    TxBuf[2] = myLowAddress = (byte)lastAddress;
                                    for (int i = 0; i < nBytes; i++) {
                                        TxBuf[i + 4] = 0;
                                    }
                                    // Rewinds to 4 characters before this record's start byte. The
                                    // two ConvertToNum calls at the end of the loop then consume
                                    // those 4 characters, the previous line's checksum and line
                                    // ending, and leave the stream at this record again.
                                    FileS.Position = lastRecordAddress - 4;
                                }
                            }

                            // For PIC16, the first record at address 0 is sent with its first four
                            // data bytes replaced by fixed values, and parsing restarts from the
                            // start of the file. On the second pass that record is sent with its
                            // high address byte changed. Records whose high address byte is 0x40
                            // are not sent.
                            if (PicType == PicType_PIC16) {
                                if ((myLowAddress + myHighAddress) == 0 && pic16HeaderState == 0) {
                                    pic16HeaderState = 1;
                                    TxBuf[4] = 0x8A;
                                    TxBuf[5] = 0x15;
                                    TxBuf[6] = 0xFB;
                                    TxBuf[7] = 0x2F;
                                    TxDataCIO(4 + nBytes, 6);
                                    System.Threading.Thread.Sleep(6);
                                    if (getVMCCom().serialTouch.BytesToRead == 0) {
                                        resultCPU = 7;
                                        stato_updateCIO = stato_updateCIO_end;
                                        myTimer.Enabled = true;
                                        numRetryCPU = readByte;
                                        return;
                                    }
                                    getVMCCom().serialTouch.Read(RxBuf, 0, 1);
                                    // Progress restarts with the rewound file.
                                    readByte = 0;
                                    FileS.Position = 0;
                                    continue;
                                }
                                if ((myLowAddress + myHighAddress) == 0 && pic16HeaderState == 1) {
                                    pic16HeaderState = 2;
                                    TxBuf[1] = 0x1E;
                                }
                                if (myHighAddress == 0x40)
                                    sendRecord = false;
                            }

                            if (sendRecord) {
                                // Sends 4 + count bytes without delays. The device must answer
                                // within 200 × 2 ms = 400 ms (else 7) with the low byte of the sum
                                // of those bytes (else 8, and the received byte is kept for the
                                // label).
                                TxDataCIO(4 + nBytes, 0);
                                int CheckSum = 0;
                                for (int i = 0; i < (4 + nBytes); i++) {
                                    CheckSum += TxBuf[i];
                                }

                                // Only records that were sent move lastAddress, to the address
                                // just past their data; skipped records leave it alone.
                                lastAddress = myHighAddress * 256 + myLowAddress + nBytes;

                                int Retry = 0;
                                while (getVMCCom().serialTouch.BytesToRead == 0) {
                                    System.Threading.Thread.Sleep(2);
                                    Retry++;
                                    if (Retry == 200) {
                                        resultCPU = 7;
                                        stato_updateCIO = stato_updateCIO_end;
                                        myTimer.Enabled = true;
                                        numRetryCPU = readByte;
                                        return;
                                    }
                                }
                                getVMCCom().serialTouch.Read(RxBuf, 0, 1);

                                if (RxBuf[0] != (byte)CheckSum) {
                                    resultCPU = 8;
                                    stato_updateCIO = stato_updateCIO_end;
                                    myTimer.Enabled = true;
                                    numRetryCPU = (int)RxBuf[0];
                                    return;
                                }
                            }

                            ConvertToNum(FileS);
                            ConvertToNum(FileS);
                            readByte += 4;

                            progressBarCPU.Value = (int)((readByte * 100) / TotalBytes);
                        } while (recordType != 0x01);
                    } catch (Exception exc) {
                        // The exception message is shown together with the number of characters
                        // consumed, which helps locate the failing record.
                        MessageBox.Show(exc.Message + " ** count=" + readByte.ToString());
                        resultCPU = 5;
                        stato_updateCIO = stato_updateCIO_end;
                        myTimer.Enabled = true;
                        return;
                    }
                    FileS.Close();
                    resultCPU = 0;
                    stato_updateCIO = stato_updateCIO_end;
                    myTimer.Enabled = true;

                    break;
                // Reports the code and the diagnostic value on failure. Touch traffic is
                // re-enabled only on success, and the guard is released in both cases.
                case stato_updateCIO_end:
                    myTimer.Enabled = false;
                    myTimer.Dispose();
                    stato_updateCIO = 0;

                    if (resultCPU != 0) {
                        labelUpdatingCPU.Text = "CIO fail(" + resultCPU.ToString() + "," + numRetryCPU.ToString() + ")";
                    }
                    else {
                        labelUpdatingCPU.Text = "CIO update OK. Restart";
                        getVMCCom().EnableCommTouch();
                    }
                    this.progressBarCPU.Value = 0;
                    this.progressBarCPU.Visible = false;
                    this.OperationActive = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same byte-by-byte sender as TxDataCPU, but on the communication object's touch port.
        /// </summary>
        private int TxDataCIO(int NumByte, byte msecDelay) {
            try {
                for (int i = 0; i < NumByte; i++) {
                    getVMCCom().serialTouch.Write(TxBuf, i, 1);
                    if (msecDelay != 0)
                        System.Threading.Thread.Sleep(2 * msecDelay);
                }
            }
            catch (Exception) {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Accumulates elapsed milliseconds and runs one GUI update step.
        /// </summary>
        private void myTimerTickGUI(System.Object sender, EventArgs e) {
            myTimerCounter += myTimer.Interval;
            this.GestioneGUIupdate();
        }

        /// <summary>
        /// Shared by both GUI buttons: the sender decides between a full and an incremental update.
        /// The guard is released here only if the update could not be started.
        /// </summary>
        private void buttonWriteGUI_Click(object sender, System.EventArgs e) {
            if (this.OperationActive)
                return;
            this.OperationActive = true;
            String myFilename = this.listBoxGUIfiles.SelectedItem.ToString();

            if (sender == this.buttonWriteGUIfull)
                TypeOfGUIupdate = 1; //complete
            else
                TypeOfGUIupdate = 2; //incremental
            if (!this.UpgradeGUI(FolderGUIPenDrive + "/" + myFilename))
                this.OperationActive = false;
        }

        /// <summary>
        /// Only checks that the source folder exists, remembers it and starts a 250 ms timer. The
        /// real work happens in GestioneGUIupdate on the first tick.
        /// </summary>
        private bool UpgradeGUI(String fullFileName) {
            if (!Directory.Exists(fullFileName))
                return false;

            labelUpdatingGUI.Text = this.TRANSLATE(eMsgProg.Boot_GUI_Checking);
            labelUpdatingGUI.Visible = true;
            this.Refresh();
            myFullDirName = fullFileName;
            myTimer = new Timer();
            myTimer.Interval = 250;
            myTimer.Tick += new EventHandler(myTimerTickGUI);
            myTimer.Enabled = true;

            return true;
        }

        /// <summary>
        /// Copies the installed GUI to the pen drive as GUI_Read_&lt;n&gt;, using the first n from
        /// 0 whose folder does not exist.
        /// </summary>
        private void buttonReadGUI_Click(object sender, System.EventArgs e) {
            if (this.OperationActive == true)
                return;

            this.OperationActive = true;

            labelUpdatingGUI.Text = this.TRANSLATE(eMsgProg.Boot_Reading);
            labelUpdatingGUI.Visible = true;
            this.Refresh();
            string copyPath;
            int myCounter = 0;

            do {
                copyPath = FolderGUIPenDrive + "/GUI_Read_" + myCounter.ToString();
                myCounter++;
            } while (Directory.Exists(copyPath));



            // provo copia
            if (!Directory.Exists(FolderGUIPenDrive))
                Directory.CreateDirectory(FolderGUIPenDrive);

            if (XdirectoryCopy(Globals.getDirectories().GUIdirPath, copyPath, "*", "*", true, 100) == true) {
                labelUpdatingGUI.Text = this.TRANSLATE(eMsgProg.Boot_MSG_ReadOK);
            }
            else
                labelUpdatingGUI.Text = "error 8";

            this.OperationActive = false;
        }

        /// <summary>
        /// Runs twice per update. The first tick prepares the target, checks the size and copies
        /// synchronously, then sets the type to 99 and re-arms the timer with a settling delay. The
        /// second tick reports the size, logs the audit event, adjusts the video resolution and
        /// releases the guard, or continues the auto-upgrade chain. Type 0 means there is nothing
        /// to do.
        /// </summary>
        private void GestioneGUIupdate() {
            if (TypeOfGUIupdate == 0)
                return;

            myTimer.Enabled = false;

            if (TypeOfGUIupdate == 99) { // vorrebbe dire che sono in attesa di finire la copia asincrona che è stata invocata
                labelUpdatingGUI.Text = String.Format(this.TRANSLATE(eMsgProg.Boot_GUI_WriteOK) + "({0:0.0}Mb)", (FolderGUIsize / MegaByteDivider));
                getVMCDataAudit().WriteEvent_WriteReadFile(VMCdataAudit.WriteReadFileType.WriteGUI);
                this.progressBarGUI.Visible = false;
                this.TypeOfGUIupdate = 0;
                this.OperationActive = false;
                myTimer.Dispose();
                Utils.trySetVideoResolutionBasedOnGUI();
                if (autoUpdateRunning) {
                    
                    UpgradeProcedure();
                }
                return;
            }

            // cancellazione cartella precedente
            try {
                // A full update deletes and recreates the GUI folder. An incremental update only
                // makes sure it exists, so the copy overwrites matching files and leaves others in
                // place.
                if (TypeOfGUIupdate == TypeOfGUIupdate_Full) {
                    if (Directory.Exists(Globals.getDirectories().GUIdirPath)) {
                        Directory.Delete(Globals.getDirectories().GUIdirPath, true);
                    }
                    Directory.CreateDirectory(Globals.getDirectories().GUIdirPath);
                }
                else if (!Directory.Exists(Globals.getDirectories().GUIdirPath)) {
                    Directory.CreateDirectory(Globals.getDirectories().GUIdirPath);
                }
            } catch (Exception) {
                this.labelUpdatingGUI.Text = this.TRANSLATE(eMsgProg.Boot_GUI_Failed);
                this.progressBarGUI.Visible = false;
                this.OperationActive = false;

#region Cancello cartella GUI e invoco chkntfs.exe
                try {
                    String destName = "";
                    int i = 1;
                    do {
                        destName = Globals.getDirectories().parentRoot + "/rheaGUI_bad" + i.ToString();
                        i++;
                    } while (Directory.Exists(destName));

                    Directory.Move(Globals.getDirectories().GUIdirPath, destName);
                    MessageBox.Show("old GUI is corrupted and it has been moved, try to copy GUI again");
                }
                catch (Exception) {
                }
                // Drops the form's topmost flag so the message box and the launched process can
                // appear above it.
                TopMost = false;
                this.labelUpdatingGUI.Text += " - launched chkntfs - please remove usb and click on 'restart'";
                Process chkntfs = new Process();
                chkntfs.StartInfo.FileName = "C:/WINDOWS/system32/chkntfs.exe";
                chkntfs.StartInfo.Arguments = "/x d:";
                chkntfs.StartInfo.UseShellExecute = false;
                chkntfs.Start();
#endregion
                return;
            }

            this.Refresh();

            // verifico dimensione GUI
            FolderGUIsize = GetFolderSize(myFullDirName);
            // Refuses sources over 1000 × 1048576 bytes and shows the size in MB.
            if (FolderGUIsize > 1000.0 * MegaByteDivider) {
                labelUpdatingGUI.Text = String.Format(this.TRANSLATE(eMsgProg.Boot_GUI_FailedBig) + ": {0:0.0}Mb", (FolderGUIsize / MegaByteDivider));
                return;
            }

            // procedo a copiare
            labelUpdatingGUI.Text = this.TRANSLATE(eMsgProg.Boot_Writing);
            this.Refresh();

            // The copy runs on the UI thread, so the screen does not redraw until it returns.
            if (XdirectoryCopy(myFullDirName, Globals.getDirectories().GUIdirPath, "*", "*", true, 100) == false) {
                labelUpdatingGUI.Text = this.TRANSLATE(eMsgProg.Boot_GUI_Failed);
                this.progressBarGUI.Visible = false;
                this.OperationActive = false;
            }
            else {
                this.OperationActive = true;
                labelUpdatingGUI.Text = "Finalizing GUI copy... please wait";

                // aspetto che abbia finito la copia e poi verifico contenuto GUI
                if (TypeOfGUIupdate == TypeOfGUIupdate_Full)
                    myTimer.Interval = 10000;
                else
                    myTimer.Interval = 7000;

                myTimer.Interval += this.XcopyFileCounter * 14 * 1000 / 200; // let's wait here some seconds for each 200 files, due to large folders checking
                // The cast to int happens before the multiplication, so the fraction of a megabyte
                // is dropped.
                myTimer.Interval += (int)(FolderGUIsize / MegaByteDivider) * 11 * 1000 / 50; // let'w wait more time for each 50Mbyte size

                if (VersionInfo.isWin10())
                    myTimer.Interval = 3000;

                this.TypeOfGUIupdate = 99;
                myTimer.Enabled = true;
            }
            return;
        }

        /// <summary>
        /// Static recursive copy in three passes. It lists directories breadth-first, enumerating
        /// the contents of only the first FolderLimit of them. Then it creates every listed
        /// directory under the destination and copies every listed file. Target paths come from
        /// removing the source FullName prefix. Bad arguments return false with a reason in
        /// _abortErrorMsg; any exception returns false without one. With a limit of 100, a 101st
        /// directory found is still created, but its files and subfolders are not listed.
        /// </summary>
        public static bool XdirectoryCopy(string sourcePath, string destinationPath, string FileFilter, string DirectoryFilter, bool Overwrite, int FolderLimit) {
#region Local Constructors
            DirectoryInfo directory = new DirectoryInfo(sourcePath);
            DirectoryInfo directoryToCopy = new DirectoryInfo(destinationPath);
#endregion
#region Simple Integrity Checks
            try {
                if (directory == null) { _abortErrorMsg = "Source Directory: NULL"; return false; }
                if (directoryToCopy == null) { _abortErrorMsg = "Destination Directory: NULL"; return false; }
                if (!directory.Exists) { _abortErrorMsg = "Source Directory: Does Not Exist"; return false; }
                if (FolderLimit < 1) { _abortErrorMsg = "Folder Limit: Less Than 1"; return false; }
#endregion
#region Local Data Tables
                List<DirectoryInfo> directories = new List<DirectoryInfo>();
                List<FileInfo> files = new List<FileInfo>();
                // Null or empty filters fall back to "*".
                if (DirectoryFilter == null || DirectoryFilter == string.Empty) { DirectoryFilter = "*"; }
                if (FileFilter == null || FileFilter == string.Empty) { FileFilter = "*"; }
                //Add the first directory for the running sequence.
                directories.Add(directory);

                //Iterate the directory collection and their respective
                //files while populating the collections as you go.
                int fCnt;

                for (fCnt = 0; fCnt < directories.Count && fCnt < FolderLimit; fCnt++) {
                    foreach (DirectoryInfo directoryInList in directories[fCnt].GetDirectories(DirectoryFilter)) {
                        directories.Add(directoryInList);
                    }
                    foreach (FileInfo fileInList in directories[fCnt].GetFiles((FileFilter))) {
                        files.Add(fileInList);
                    }
                }



                //Now that the DIRS and FILES tables are all loaded with
                //information for this round of processing, create the
                //DIRS structures in the target directory right away.
                foreach (DirectoryInfo dir in directories) {
                    if (dir.Exists) {
                        //Now that the target DIRECTORY is there,
                        //build all sub-directories right away.
                        // If not exists, create the folder in the target
                        String tempDestinationDir = directoryToCopy.FullName + @"/" + dir.FullName.Remove(0, directory.FullName.Length);
                        if (!Directory.Exists(tempDestinationDir)) { Directory.CreateDirectory(tempDestinationDir); }
                    }
                }


                //Immediately copy all files to their new home
                foreach (FileInfo file in files) {
                    if (file.Exists) {
                        //Now that the target DIRECTORY is there,
                        //copy all files into their new directory.
                        //If not exists, or Overwrite is set to true, write file to new directory.
                        string tempFilePath = directoryToCopy.FullName + @"/" + file.FullName.Remove(0, directory.FullName.Length);
                        // Without Overwrite, files already at the destination are kept and
                        // skipped.
                        if (Overwrite) { file.CopyTo(tempFilePath, true); }
                        else { if (!File.Exists(tempFilePath)) { file.CopyTo(tempFilePath, true); } }
                        _elementsProcessed++;
                    }
                }
#endregion
            } catch { return false; }
            return true;
        }


        /// <summary>
        /// Recursively sums file lengths in bytes, including every subfolder. A missing path throws
        /// DirectoryNotFoundException to the caller.
        /// </summary>
        public static double GetFolderSize(String physicalPath) {

            double folderSize = 0;
            DirectoryInfo currentPathInfo = new DirectoryInfo(physicalPath);

            System.Array files = currentPathInfo.GetFiles();
            System.Array directoris = currentPathInfo.GetDirectories();

            foreach (FileInfo file in files) {
                folderSize += file.Length;
            }

            foreach (DirectoryInfo directory in directoris) {
                folderSize += GetFolderSize(directory.FullName);
            }

            return folderSize;
        }

        /// <summary>
        /// Replaces the installed manual with the chosen pen-drive subfolder. The old folder is
        /// deleted before the copy starts, so a failed copy leaves a partial manual.
        /// </summary>
        private void buttonWriteManual_Click(object sender, EventArgs e) {
            if (this.OperationActive)
                return;
            this.OperationActive = true;
            String myFilename = this.listBoxManualfiles.SelectedItem.ToString();
            myFullDirName = FolderManualPenDrive + "/" + myFilename;

            if (!Directory.Exists(myFullDirName)) {
                this.OperationActive = false;
                return;
            }

            labelManual.Text = this.TRANSLATE(eMsgProg.Boot_Writing);
            labelManual.Visible = true;
            this.Refresh();

            // cancellazione cartella precedente
            if (Directory.Exists(Globals.getDirectories().ManualDirPath)) {
                Directory.Delete(Globals.getDirectories().ManualDirPath, true);
            }
            Directory.CreateDirectory(Globals.getDirectories().ManualDirPath);

            // procedo a copiare
            if (XdirectoryCopy(myFullDirName, Globals.getDirectories().ManualDirPath, "*", "*", true, 100)) {
                labelManual.Text = this.TRANSLATE(eMsgProg.Boot_DAT_WriteOK);
            }
            else
                labelManual.Text = "error 7";
            this.OperationActive = false;
        }

        private void listBoxManualfiles_SelectedIndexChanged(object sender, EventArgs e) {
            this.buttonWriteManual.Enabled = true;
        }

        /// <summary>
        /// Shows the manual dialog only when the form reports that a manual is present.
        /// </summary>
        private void buttonManualOpen_Click(object sender, EventArgs e) {
            FormManual frm = new FormManual();
            if (!frm.isManualPresent)
                return;
            else
                frm.ShowDialog();
            frm.Dispose();
        }

        /// <summary>
        /// A new selection re-enables writing and clears any status left by the previous write.
        /// </summary>
        private void listBoxMsgFiles_SelectedValueChanged(object sender, EventArgs e) {
            this.buttonWriteMsg.Enabled = true;
            if (this.labelMsg.Visible) {
                this.labelMsg.Text = String.Empty;
                this.labelMsg.Visible = false;
            }
        }

        /// <summary>
        /// Installs a message file. A .json file is loaded into the translator and the current
        /// language and currency are re-applied; the &amp;&amp; chain stops at the first step that
        /// fails. An .xml file with messages replaces every local .xml with it and loads it as the
        /// custom set. An .xml file without messages clears the custom set and deletes the local
        /// .xml files. Any other extension, or any exception, is reported as a failure.
        /// </summary>
        private void buttonWriteMsg_Click(object sender, System.EventArgs e) {
            if (this.OperationActive == true)
                return;

            bool bCopiaFile = false; 

            try {
                this.buttonWriteMsg.Enabled = false;
                this.buttonStartVMC.Enabled = false;
                string myFilename = this.listBoxMsgfiles.SelectedItem.ToString();
                string myFullFileName = Path.Combine(FolderMsgPenDrive, myFilename);
                this.OperationActive = true;
                this.labelMsg.Text = this.TRANSLATE(eMsgProg.Boot_Writing);

                string ext = Path.GetExtension(myFilename);
                if (ext == ".json") { // file means it uses new json language
                    int currentLang = (int)getVMCDataFile().VMCAdv.langCode;
                    if (Translator.Instance.UpdateJson(myFullFileName) && 
                        Translator.Instance.SetLanguage(currentLang) &&
                        Translator.Instance.SetCurrency(getVMCDataFile().VMCPay.CurrencySymbol)) {
                        if (Translator.Instance.GetCurrentLanguageCode() != currentLang) {
                            // The translator may end up on a different language than requested. In
                            // that case the code it chose is stored in the in-memory data file;
                            // nothing is saved here.
                            getVMCDataFile().VMCAdv.langCode = (eLangCode)Translator.Instance.GetCurrentLanguageCode();
                        }
                        bCopiaFile = true;
                    }
                }
                else if (ext == ".xml") {
                    var customMessages = Utils.LoadRheaMessagesXML(myFullFileName);
                    if (customMessages != null) {
                        if (customMessages.Count > 0) {
                            string myDestFile = Path.Combine(Utils.LocalMsgFilePath, myFilename);
                            // Existing .xml files are removed first, so the one just copied is the
                            // only one left.
                            foreach (string s in Directory.GetFiles(Utils.LocalMsgFilePath, "*.xml")) File.Delete(s); // the file written last is the one in use
                            File.Copy(myFullFileName, myDestFile, true);
                            Translator.Instance.InitCustomMessages(customMessages);
                        }
                        else {
                            Translator.Instance.DeleteCustomMessages();
                            var currentMsg = Directory.GetFiles(Utils.LocalMsgFilePath, "*.xml");
                            if (currentMsg != null) {
                                foreach (string s in currentMsg) {
                                    File.Delete(s);
                                }
                            }
                        }
                        bCopiaFile = true;
                    }
                }
            } catch {
                bCopiaFile = false;
            }
            // The guard and both buttons are restored on every outcome.
            this.OperationActive = false;

            this.labelMsg.Visible = true;
            if (bCopiaFile)
                this.labelMsg.Text = this.TRANSLATE(eMsgProg.Boot_MSG_WriteOK);
            else
                this.labelMsg.Text = this.TRANSLATE(eMsgProg.Boot_MSG_Failed);

            this.buttonStartVMC.Enabled = true;
            this.buttonWriteMsg.Enabled = true;
        }

        /// <summary>
        /// Copies the first local message file to the pen drive as &lt;name&gt;_Read&lt;n&gt;.xml.
        /// The name is cut at its first dot, and the new file always gets .xml, even when the
        /// source is another format.
        /// </summary>
        private void buttonReadMsg_Click(object sender, System.EventArgs e) {
            if (!Directory.Exists(Globals.getDirectories().msgFileDirectoryPath)) {
                this.labelMsg.Text = this.TRANSLATE(eMsgProg.Boot_MSG_MissingFile);
                this.labelMsg.Visible = true;
                return;
            }
            string[] myFilename = Directory.GetFiles(Globals.getDirectories().msgFileDirectoryPath, "*.*");

            if (myFilename.Length == 0) {
                this.labelMsg.Text = this.TRANSLATE(eMsgProg.Boot_MSG_MissingFile);
                this.labelMsg.Visible = true;
                return;
            }
            this.OperationActive = true;
            this.labelMsg.Text = this.TRANSLATE(eMsgProg.Boot_Reading);
            this.labelMsg.Visible = true;

            string myFullFilename = myFilename[0];
            string myShortFilename = myFullFilename.Substring(1 + myFullFilename.LastIndexOf(Path.DirectorySeparatorChar));
            myShortFilename = myShortFilename.Substring(0, myShortFilename.IndexOf("."));
            string copyPath;
            int myCounter = 0;

            do {
                copyPath = FolderMsgPenDrive + "/" + myShortFilename + "_Read" + myCounter.ToString() + ".xml";
                myCounter++;
            } while (File.Exists(copyPath));

            if (!Directory.Exists(FolderMsgPenDrive))
                Directory.CreateDirectory(FolderMsgPenDrive);
            File.Copy(myFullFilename, copyPath);

            this.labelMsg.Text = this.TRANSLATE(eMsgProg.Boot_MSG_ReadOK);
            this.labelMsg.Visible = true;
            System.Threading.Thread.Sleep(200);
            this.OperationActive = false;
        }

        

        /// <summary>
        /// Returns the first numbered folder, 001 to 999, that does not exist yet under the
        /// pen-drive audit folder; for example, with 001 and 002 present it returns .../003. The
        /// folder is not created here. On failure it returns an empty string and puts the reason in
        /// _abortErrorMsg, which callers must clear beforehand.
        /// </summary>
        private string GetDestinationFolder() {
            string myPath = string.Empty;
            try {
                if (!Directory.Exists(FolderPenDrive)) {
                    _abortErrorMsg = this.TRANSLATE(eMsgProg.Boot_DAQ_FailedUSBnotPresent);
                    return string.Empty;
                }

                int i;
                for (i = 1; i <= NumMaxDAperKey; i++) {
                    myPath = FolderDAPenDrive + "/" + i.ToString().PadLeft(3, '0');
                    if (!Directory.Exists(myPath)) {
                        break;
                    }
                }
                // The loop only ends with i at 1000 when folders 001 to 999 all exist.
                if (i > NumMaxDAperKey) {
                    _abortErrorMsg = this.TRANSLATE(eMsgProg.Boot_DAQ_FailedUSBfull);
                    return string.Empty;
                }
            }
            catch (Exception) {
                _abortErrorMsg = "USB pen drive general error. Try with another one.";
                return string.Empty;
            }

            return myPath;
        }

        /// <summary>
        /// Starts a Data Analysis export. It counts the files to size the progress bar, starts a
        /// 100 ms UI timer that polls for completion, and runs ReadDA on a thread-pool thread. Only
        /// the callback touches controls.
        /// </summary>
        private void buttonReadDA_Click(object sender, System.EventArgs e) {
            if (this.OperationActive == true)
                return;


            this.OperationActive = true;

            this.labelDA.Text = this.TRANSLATE(eMsgProg.Boot_CPU_Initializing);
            this.labelDA.Visible = true;
            this.EnableAuditControls(false, true);

            #region Calcolo il numero di file da copiare
            this._progressBarMax = 0;
            // countFileInFolder counts files in subfolders only. Files directly in the audit
            // folder are still copied and counted by XdirectoryCopy, which is why the callback
            // clamps the progress value.
            countFileInFolder(Globals.getDirectories().dataAuditDirectoryPath, ref _progressBarMax);
            this._progressBarMax++; // aggiungo per copia file Data Analysis (giusto per non lasciare barra di progressione a 0% x troppo tempo)
            #endregion

            #region Timer callback
            myTimerCounter = 0;
            this.progressBarDA.Minimum = 0;
            this.progressBarDA.Maximum = this._progressBarMax;
            this.progressBarDA.Value = 0;
            this.progressBarDA.Visible = true;

            myTimer = new Timer();
            myTimer.Interval = 100;
            myTimer.Tick += new EventHandler(ReadDACallback);
            myTimer.Enabled = true;
            #endregion

            ThreadPool.QueueUserWorkItem(o =>
            {
                ReadDA(null);
            });
        }

        /// <summary>
        /// Worker body that runs off the UI thread and touches no controls. It picks a fresh export
        /// folder, copies the whole audit directory into it, and then copies the current .da2
        /// beside it. The result goes into the shared message fields, and _operationCompleted is
        /// set last so the callback reads finished messages.
        /// </summary>
        private void ReadDA(object threadNumber) {
            _abortErrorMsg = String.Empty;
            string myDestinationFolder = this.GetDestinationFolder();
            if (_abortErrorMsg != String.Empty) {
                _operationAborted = true;
            }
            if (!_operationAborted) {
                try {
                    if (!Directory.Exists(FolderDAPenDrive)) {
                        Directory.CreateDirectory(FolderDAPenDrive);
                    }
                    Directory.CreateDirectory(myDestinationFolder);
                    string myOriginalFolder = Globals.getDirectories().dataAuditDirectoryPath;
                    if (XdirectoryCopy(myOriginalFolder, myDestinationFolder, "*", "*", true, 100) == true) {
                        string currentDa2 = getVMCDataFile().getCurrentDa2FilePathAndName();
                        string myDaFileName = currentDa2.Substring(1 + currentDa2.LastIndexOf(Path.DirectorySeparatorChar));
                        File.Copy(currentDa2, Path.Combine(myDestinationFolder, myDaFileName));
                        _elementsProcessed += 1; // aggiungo per copia file Data Analysis (giusto per non lasciare barra di progressione a 0% x troppo tempo)
                    }
                    else {
                        _operationAborted = true;
                    }
                }
                catch {
                    _operationAborted = true;
                }
                if (_operationAborted) {
                    _abortErrorMsg = this.TRANSLATE(eMsgProg.Boot_DAQ_Failed);
                }
                else {
                    _currentMsg = this.TRANSLATE(eMsgProg.Boot_DAQ_ReadOK);
                }
            }
            this._operationCompleted = true;
        }

        /// <summary>
        /// Polls every 100 ms. If the VMC stops being ready, it resets the flags and stops without
        /// re-enabling buttons, leaving that to onCheckVmcReady. On completion it fills the bar,
        /// shows the result and re-enables the audit buttons. It gives up after 30 × 60 = 1800
        /// ticks, about 3 minutes, but the worker itself is not stopped.
        /// </summary>
        private void ReadDACallback(System.Object sender, EventArgs e) {
            if (!getVMCStatus().isVMCReady()) { // VMC not in a valid state, abort operation
                this.OperationActive = false;
                this._operationCompleted = false;
                _operationAborted = false;
                myTimerCounter = 0;
                myTimer.Enabled = false;
                return;
            }

            if (this._operationCompleted) {
                myTimer.Enabled = false;

                this.progressBarDA.Value = this._progressBarMax;
                if (this._operationAborted) {
                    this.labelDA.Text = _abortErrorMsg;
                }
                else {
                    this.labelDA.Text = this._currentMsg;
                }

                this.OperationActive = false;
                this._operationCompleted = false;
                _operationAborted = false;
                myTimerCounter = 0;
                _elementsProcessed = 0;
                if (getVMCStatus().isVMCReady()) { // last resource to avoid buttons permanently disabled (after operation competion). Maybe too much
                    EnableAuditControls(true, true);
                }
            }
            else {
                if (myTimerCounter == 30 * 60) {
                    myTimer.Enabled = false;

                    this.OperationActive = false;
                    this._operationCompleted = false;
                    _operationAborted = false;
                    myTimerCounter = 0;
                    _elementsProcessed = 0;
                    if (getVMCStatus().isVMCReady()) { // last resource to avoid buttons permanently disabled (after operation competion). Maybe too much
                        EnableAuditControls(true, true);
                    }
                    labelDA.Text = this.TRANSLATE(eMsgProg.Operation_TimedOut);
                }
                else {
                    myTimerCounter++;
                    // Copied files can outnumber the counted ones (see the count above), so the
                    // value is held at the bar maximum.
                    if (_elementsProcessed > _progressBarMax) {
                        _elementsProcessed = _progressBarMax;
                    }

                    // The label switches to "in progress" once, when the first file has been
                    // copied.
                    if (_elementsProcessed > 0 && labelDA.Text == this.TRANSLATE(eMsgProg.Boot_CPU_Initializing)) { // changing text to inform the user that copy is running
                        labelDA.Text = this.TRANSLATE(eMsgProg.Operation_InProgress);
                    }

                    // changing progress bar status with current folders/files counted
                    progressBarDA.Value = _elementsProcessed;
                }
            }
        }

        /// <summary>
        /// Starts the CSV export on a worker thread, polled every 1 s. The progress bar stays
        /// hidden.
        /// </summary>
        private void buttonReadDAcsv_Click(object sender, EventArgs e) {
            if (this.OperationActive == true)
                return;

            this.OperationActive = true;

            labelDA.Text = this.TRANSLATE(eMsgProg.Boot_DAQ_ButtonRead);
            this.labelDA.Visible = true;
            this.EnableAuditControls(false, false);

            #region Timer callback
            myTimerCounter = 0;
            myTimer = new Timer();
            myTimer.Interval = 1000;
            myTimer.Tick += new EventHandler(ReadDAcsvCallback);
            myTimer.Enabled = true;
            #endregion

            ThreadPool.QueueUserWorkItem(o =>
            {
                ReadDAcsv(null);
            });
        }

        /// <summary>
        /// Builds a one-row CSV in memory and writes it to a new file in a fresh export folder. The
        /// separator is a semicolon and lines end with CR LF. The header has fixed columns followed
        /// by S1..Sn and P1..Pn, where n is the number of selections; with 2 selections it ends
        /// "S1;S2;P1;P2;". The row holds ID A, model name, local date (dd-MM-yyyy) and time
        /// (HH:mm), the counters, a literal 0 under Total Tube, then each selection's total and
        /// partial counts.
        /// </summary>
        private void ReadDAcsv(object state) {
            _abortErrorMsg = String.Empty;
            string myDestinationFolder = this.GetDestinationFolder();
            if (_abortErrorMsg != String.Empty) {
                _operationAborted = true;
            }
            else {
            #region Scrivo file analysis in cartella creata
                try {
                    String tempStr = "";
	                tempStr = tempStr + "Code;Machine Name;Date;Hour;Main Counter;Partial Counter;Total Revenue;Test Counter;Total Tube;";
	                for (int i=0; i<getVMCDataFile().VMCGen.NumSelections; i++) {
	                    tempStr = tempStr + "S" + (i+1).ToString() + ";";
	                }
	                for (int i=0; i<getVMCDataFile().VMCGen.NumSelections; i++) {
	                    tempStr = tempStr + "P" + (i+1).ToString() + ";";
	                }
	                tempStr = tempStr + "\r\n";
	
			    // values
	                tempStr = tempStr + getVMCDataFile().VMCAdv.ID_A.ToString() + ";";
	                tempStr = tempStr + getVMCDataFile().VMCGen.VMCModelName + ";";
	                tempStr = tempStr + String.Format("{0:dd-MM-yyyy}", DateTime.Now) + ";";
	                tempStr = tempStr + String.Format("{0:HH:mm}", DateTime.Now) + ";";
	                tempStr = tempStr + getVMCDataAudit().DACounter.selezioniNormali.numSelezioni.totale.ToString() + ";";
	                tempStr = tempStr + getVMCDataAudit().DACounter.selezioniNormali.numSelezioni.parziale.ToString() + ";";
	                tempStr = tempStr + getVMCDataAudit().DACounter.selezioniNormali.euro.totale.ToString() + ";";
	                tempStr = tempStr + getVMCDataAudit().DACounter.selezioniDiTest.totale.ToString() + ";";
	                tempStr = tempStr + "0" + ";";
	                for (int i=0; i<getVMCDataFile().VMCGen.NumSelections; i++) {
	                    tempStr = tempStr + getVMCDataAudit().DACounter.selezioniNormali.dettaglioPerSelezione[i].totale.ToString() + ";";
	                }
    	            for (int i=0; i<getVMCDataFile().VMCGen.NumSelections; i++) {
	                    tempStr = tempStr + getVMCDataAudit().DACounter.selezioniNormali.dettaglioPerSelezione[i].parziale.ToString() + ";";
	                }
	                tempStr = tempStr + "\r\n";
	
	                if (!Directory.Exists(FolderDAPenDrive)) {
		                Directory.CreateDirectory(FolderDAPenDrive);
	                }
		            Directory.CreateDirectory(myDestinationFolder);
		
		            // CreateNew throws if the file exists, but the export folder was just created,
		            // so it starts empty.
		            using (FileStream fs = new FileStream(Path.Combine(myDestinationFolder, "rheaDA.csv"), FileMode.CreateNew, FileAccess.Write)) {
	                    using (StreamWriter streamWriter = new StreamWriter(fs)) {
	                        streamWriter.Write(tempStr);
	                    }
			        }
			        _currentMsg = this.TRANSLATE(eMsgProg.Boot_DAQ_ReadOK);
                } 
                catch { 
                    this._operationAborted = true;
                    _abortErrorMsg = this.TRANSLATE(eMsgProg.Boot_DAQ_Failed);
                }
            }
            _operationCompleted = true;
            #endregion
        }

        /// <summary>
        /// Same polling as the Data Analysis callback at 1 s ticks, with no progress bar. It times
        /// out after 10 ticks, about 10 s.
        /// </summary>
        private void ReadDAcsvCallback(System.Object sender, EventArgs e) {
            if (!getVMCStatus().isVMCReady()) { // VMC not in a valid state, abort operation
                this.OperationActive = false;
                this._operationCompleted = false;
                _operationAborted = false;
                myTimerCounter = 0;
                myTimer.Enabled = false;
                return;
            }
            if (this._operationCompleted) {
                myTimer.Enabled = false;

                if (this._operationAborted) {
                    this.labelDA.Text = _abortErrorMsg;
                }
                else {
                    this.labelDA.Text = this._currentMsg;
                }

                this.OperationActive = false;
                this._operationCompleted = false;
                _operationAborted = false;
                myTimerCounter = 0;
                if (getVMCStatus().isVMCReady()) { // last resource to avoid buttons permanently disabled (after operation competion). Maybe too much
                    EnableAuditControls(true, false);
                }
            }
            else {
                if (myTimerCounter == 10) {
                    myTimer.Enabled = false;

                    this.OperationActive = false;
                    this._operationCompleted = false;
                    _operationAborted = false;
                    myTimerCounter = 0;
                    if (getVMCStatus().isVMCReady()) { // last resource to avoid buttons permanently disabled (after operation competion). Maybe too much
                        EnableAuditControls(true, false);
                    }
                    labelDA.Text = this.TRANSLATE(eMsgProg.Operation_TimedOut);
                }
                else {
                    myTimerCounter++;
                }
            }
        }

        /// <summary>
        /// Asks the communication object to start pulling the EVA audit from the CPU, then polls
        /// every 1 s. ReadDAeva runs the first poll right away on the UI thread.
        /// </summary>
        private void buttonReadDAeva_Click(object sender, System.EventArgs e) {
            if (this.OperationActive == true)
                return;

            this.OperationActive = true;

            this.labelDA.Text = this.TRANSLATE(eMsgProg.Boot_CPU_Initializing);
            this.labelDA.Visible = true;
            this.EnableAuditControls(false, false);

            getVMCCom().Init_EvaDtsDaqFromCPU();

            #region Timer callback
            myTimerCounter = 0;
            myTimer = new Timer();
            myTimer.Interval = 1000;
            myTimer.Tick += new EventHandler(ReadDAevaCallback);
            myTimer.Enabled = true;
            #endregion

            ReadDAeva();
        }

        /// <summary>
        /// Picks the export folder. If none is available it ends the operation at once; otherwise
        /// it runs the first poll step.
        /// </summary>
        private void ReadDAeva() {
            _abortErrorMsg = String.Empty;
            _daEvaPath = this.GetDestinationFolder();
            if (_abortErrorMsg != String.Empty) {
                _operationAborted = true;
                _operationCompleted = true;
                return;
            }
            GestioneUpdateEVA(_daEvaPath);
        }

        /// <summary>
        /// Each tick before completion runs one more GestioneUpdateEVA step, so the file is written
        /// on the first tick after the transfer flag drops. Gives up after 60 ticks, about 60 s.
        /// </summary>
        private void ReadDAevaCallback(System.Object sender, EventArgs e) {
            if (!getVMCStatus().isVMCReady()) { // VMC not in a valid state, abort operation
                this.OperationActive = false;
                this._operationCompleted = false;
                _operationAborted = false;
                myTimerCounter = 0;
                myTimer.Enabled = false;
                return;
            }
            if (this._operationCompleted) {
                myTimer.Enabled = false;

                if (this._operationAborted) {
                    if (_abortErrorMsg != String.Empty)
                        this.labelDA.Text = _abortErrorMsg;
                    else
                        this.labelDA.Text = this.TRANSLATE(eMsgProg.Boot_DAQ_Failed);
                }
                else {
                    if (this._currentMsg != String.Empty)
                        this.labelDA.Text = this._currentMsg;
                    else
                        this.TRANSLATE(eMsgProg.Boot_DAQ_ReadOK);
                }

                this.OperationActive = false;
                this._operationCompleted = false;
                _operationAborted = false;
                myTimerCounter = 0;
                if (getVMCStatus().isVMCReady()) { // last resource to avoid buttons permanently disabled (after operation competion). Maybe too much
                    EnableAuditControls(true, false);
                }
            }
            else {
                if (myTimerCounter == (60)) {
                        myTimer.Enabled = false;
                        this.OperationActive = false;
                        this._operationCompleted = false;
                        _operationAborted = false;
                        myTimerCounter = 0;
                        this.labelDA.Text = this.TRANSLATE(eMsgProg.Operation_TimedOut);
                    if (getVMCStatus().isVMCReady()) { // last resource to avoid buttons permanently disabled (after operation competion). Maybe too much
                        EnableAuditControls(true, false);
                    }
                }
                else {
                    myTimerCounter++;
                    GestioneUpdateEVA(_daEvaPath);
                }
            }
        }

        /// <summary>
        /// Starts a full audit reset with a 70-step bar and 200 ms ticks. The button exists only
        /// when the marker file was on the pen drive at start-up.
        /// </summary>
        private void buttonFullResetDA_Click(object sender, EventArgs e) {
            if (this.OperationActive == true)
                return;

            this.OperationActive = true;

            this.labelDA.Text = this.TRANSLATE(eMsgProg.Boot_CPU_Initializing);
            this.labelDA.Visible = true;
            this.EnableAuditControls(false, false);

            labelDA.Text = "Resetting data audit...";

            #region Timer callback
            myTimerCounter = 0;
            this._progressBarMax = 70;
            this.progressBarDA.Minimum = 0;
            this.progressBarDA.Maximum = this._progressBarMax;
            this.progressBarDA.Value = 0;
            this.progressBarDA.Visible = true;

            myTimer = new Timer();
            myTimer.Interval = 200;
            myTimer.Tick += new EventHandler(FullResetDACallback);
            myTimer.Enabled = true;
            #endregion

            FullResetDA();
        }

        /// <summary>
        /// Sets the request fields the communication object uses to send a full-reset command to
        /// the CPU, then resets the local audit files. If the local reset succeeds, completion
        /// waits for the CPU exchange; if it fails, the operation is marked aborted and complete at
        /// once.
        /// </summary>
        private void FullResetDA() {
            // avvio comunicazione per reset statistiche da cpu
            getVMCCom().CommandCPUGettType = 0x08;	// setta 0x08
            getVMCCom().CommandCPUGettParam = 0x02;	// param=2, full reset
            getVMCCom().RequestCPUGett = 0x01;

            if (Globals.fullResetDataAuditFiles()) {
                this._partialOperationCompleted = true;
                return;
            }
            else {
                _operationAborted = true;
                this._operationCompleted = true;
            }
        }

        /// <summary>
        /// Finishes when the local reset succeeded and communication is idle, or when FullResetDA
        /// already marked completion. It times out after 100 ticks, about 20 s. The bar shows 100 ×
        /// ticks / 70, capped at 70: 35 ticks give 50, and from 49 ticks on the bar is full.
        /// </summary>
        private void FullResetDACallback(System.Object sender, EventArgs e) {
            if (!getVMCStatus().isVMCReady()) { // VMC not in a valid state, abort operation
                this.OperationActive = false;
                this._operationCompleted = false;
                _operationAborted = false;
                myTimerCounter = 0;
                myTimer.Enabled = false;
                return;
            }
            if ((_partialOperationCompleted && getVMCCom().IsCommunicationIdle()) || this._operationCompleted ) {
                myTimer.Enabled = false;

                this.progressBarDA.Value = this._progressBarMax;
                if (this._operationAborted) {
                    if (_abortErrorMsg != String.Empty) {
                        this.labelDA.Text = _abortErrorMsg;
                        _abortErrorMsg = string.Empty;
                    }
                    else {
                        this.labelDA.Text = this.TRANSLATE(eMsgProg.Operation_Failed);
                    }
                }
                else {
                    this.labelDA.Text = this.TRANSLATE(eMsgProg.DA_ResetFullFinished);
                }

                this.OperationActive = false;
                this._operationCompleted = false;
                _operationAborted = false;
                _partialOperationCompleted = false;
                myTimerCounter = 0;
                if (getVMCStatus().isVMCReady()) { // last resource to avoid buttons permanently disabled (after operation competion). Maybe too much
                    EnableAuditControls(true, false);
                }
            }
            else {
                if (myTimerCounter == 100) {
                    myTimer.Enabled = false;

                    this.OperationActive = false;
                    this._operationCompleted = false;
                    _operationAborted = false;
                    _partialOperationCompleted = false;
                    myTimerCounter = 0;
                    labelDA.Text = this.TRANSLATE(eMsgProg.Operation_TimedOut);
                    if (getVMCStatus().isVMCReady()) { // last resource to avoid buttons permanently disabled (after operation competion). Maybe too much
                        EnableAuditControls(true, false);
                    }
                }
                else {
                    myTimerCounter++;
                    double tempStatus = ((100d * myTimerCounter) / _progressBarMax);
                    if (tempStatus > _progressBarMax) {
                        tempStatus = _progressBarMax;
                    }
                    progressBarDA.Value = (int)Math.Ceiling(tempStatus);
                }
            }
        }

        /// <summary>
        /// Opens the driver dialog modally after dropping the global topmost flag, so the dialog
        /// can appear in front.
        /// </summary>
        private void buttonTouch2_Click(object sender, System.EventArgs e) {
            Globals.setTopMost(false);
            FormDrivers frm = new FormDrivers();
            frm.ShowDialog(this);
            frm.Dispose();
        }

        /// <summary>
        /// The "*" prefix marks the button as clicked. The message box repeats until the pen-drive
        /// path is gone, and only then is read-only enabled.
        /// </summary>
        private void buttonEnableEWF_Click(object sender, EventArgs e) {
            buttonEnableEWF.Text = "*" + buttonEnableEWF.Text;
            System.Threading.Thread.Sleep(200);
            while (Directory.Exists(Form00Boot.FolderPenDrive)) {
                MessageBox.Show("Please remove your USB pen drive and click OK");
            }

            Globals.doEnableReadOnly();
        }

        /// <summary>
        /// Requires the pen drive to be removed and an explicit Yes before read-only is disabled.
        /// </summary>
        private void buttonDisableEWF_Click(object sender, EventArgs e) {
            while (Directory.Exists(Form00Boot.FolderPenDrive)) {
                MessageBox.Show("Please remove your USB pen drive and click OK");
            }

            if (DialogResult.No == MessageBox.Show("Are you sure you want to disable read-only? After the next remember to press re-enable read-only",
                                                    "Warning", MessageBoxButtons.YesNo)) {
                return;
            }

            buttonDisableEWF.Text = "*" + buttonDisableEWF.Text;

            Globals.doDisableReadOnly();
        }

        /// <summary>
        /// After the pen drive is removed, it starts the OS-specific filter preparation and creates
        /// the phase-1 and phase-1b marker files. It then reboots through the restart handler.
        /// </summary>
        private void buttonPrepareEWF_Click(object sender, EventArgs e) {
            while (Directory.Exists(Form00Boot.FolderPenDrive)) {
                MessageBox.Show("Please remove your USB pen drive and click OK");
            }

            buttonPrepareEWF.Text = "*" + buttonPrepareEWF.Text;
            Globals.setTopMost(false);
            EWF_Prepare_StartProcess(VersionInfo.get_OS_Version());
            if (!File.Exists(Globals.getDirectories().EWF_FilePhase1)) {
                using (File.Create(Globals.getDirectories().EWF_FilePhase1)) {
                }
            }
            if (!File.Exists(Globals.getDirectories().EWF_FilePhase1b)) {
                using (File.Create(Globals.getDirectories().EWF_FilePhase1b)) {
                }
            }
            MessageBox.Show("The system will reboot now");
            buttonRestartOS_Click(null, null);
        }

        /// <summary>
        /// Static launcher, not waited on. OS versions below the Windows 10 minimum run rundll32
        /// with ewfdll's ConfigureEwf; newer ones run uwfmgr "filter enable".
        /// </summary>
        public static void EWF_Prepare_StartProcess(int p_OS_ver) {
            if (p_OS_ver < VersionInfo.getWin10_min_os_version()) {
                Process ewf_prepare = new Process();
                ewf_prepare.StartInfo.FileName = "C:/WINDOWS/system32/rundll32.exe";
                ewf_prepare.StartInfo.Arguments = " ewfdll.dll,ConfigureEwf";
                ewf_prepare.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                ewf_prepare.StartInfo.UseShellExecute = false;
                ewf_prepare.Start();
            }
            else {
                Process ewf_prepare = new Process();
                ewf_prepare.StartInfo.FileName = "C:/WINDOWS/system32/uwfmgr.exe";
                ewf_prepare.StartInfo.Arguments = " filter enable";
                ewf_prepare.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                ewf_prepare.StartInfo.UseShellExecute = false;
                ewf_prepare.Start();
            }
        }

        /// <summary>
        /// A restart is refused while the pen drive is present; the operator must remove it and
        /// click again.
        /// </summary>
        private void buttonRestartOS_Click(object sender, EventArgs e) {
            buttonRestartOS.Text = "*" + buttonRestartOS.Text;

            if(Directory.Exists(Form00Boot.FolderPenDrive)) {
                MessageBox.Show("Please remove your USB pen drive, click OK and retry");
                return;
            }

            buttonRestartOS.Text = "Restarting";
            doRestartOS(sender);
        }

        /// <summary>
        /// Starts the OS restart, and creates the phase-1b marker unless called from the
        /// restart-only button. It waits 600 ms, stops any active myTimer and closes with
        /// FORCE_RESTART.
        /// </summary>
        private void doRestartOS(object sender) {
            Globals.setTopMost(false);
            Globals.EWF_RestartOS_StartProcess();
            if (sender != buttonRestartOnly && File.Exists(Globals.getDirectories().EWF_FilePhase1b) == false) { // se chiamo da pulsante restart non imposto B
                using (File.Create(Globals.getDirectories().EWF_FilePhase1b)) {
                }
            }

            System.Threading.Thread.Sleep(600);
            if (myTimer != null) {
                myTimer.Enabled = false;
                myTimer.Dispose();
            }
            this.closeWithRetCode(eFormRetCode.FORCE_RESTART);
        }

        /// <summary>
        /// Static helper. For GPU/OS versions below 6 it registers the boot program under RunOnce
        /// with an empty value name; from 6 on it does nothing.
        /// </summary>
        public static void buttonSetRunOnceStatic(int GPU_OS_Version) {
            if (GPU_OS_Version >= 6) // dal 6 in poi non è necessario perché c'è il driver ed è possibile cambiare risoluzione da setup gpu
                return;
            Utils.writeKeyLocalMachine(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", "", @"d:\rhea\rheaBoot\weldeVioVMCboot.exe");
        }

        /// <summary>
        /// Picks the video utility: the V2 tool by default, V1 when the GPU board version is 0, and
        /// the Windows 10 graphics UI on Windows 10. It falls back to Explorer when the chosen file
        /// is missing.
        /// </summary>
        private void buttonVideoUtilities_Click(object sender, EventArgs e) {
            Globals.setTopMost(false);
            Process videoutilities = new Process();
            string utilityPath = "C:/VideoDriver_V2/Utilities/EMGDGUI.exe";
            if (Globals.getGPUBoardVer() == 0) { // V1
                utilityPath = "C:/VideoDriver_V1/Utilities/IEGDGUI.exe";
            }
#region controllo se windows10 per aprire la new UI
            if (VersionInfo.isWin10()) {
                utilityPath = "C:/Windows/System32/GfxUIEx.exe";
            }
#endregion
            if (!File.Exists(utilityPath)) {
                utilityPath = "C:/WINDOWS/explorer.exe";
            }
            videoutilities.StartInfo.FileName = utilityPath;

            videoutilities.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            videoutilities.StartInfo.UseShellExecute = false;
            videoutilities.Start();
        }

        /// <summary>
        /// The V1 button launches the V1 setup and any other sender the V2 setup.
        /// </summary>
        private void buttonVideoDriverInstall_Click(object sender, EventArgs e) {
            Process videoSetup = new Process();
            string driverPath = "C:/VideoDriver_V2/Utilities/Setup.exe";
            if(sender == buttonVideoDriverInstall_V1) {
                driverPath = "C:/VideoDriver_V1/Utilities/Setup.exe";
            }
            if (!File.Exists(driverPath)) {
                videoSetup.StartInfo.FileName = "C:/WINDOWS/explorer.exe";
            }
            videoSetup.StartInfo.FileName = driverPath;
            videoSetup.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            videoSetup.StartInfo.UseShellExecute = false;
            videoSetup.Start();
        }

        /// <summary>
        /// Starts Explorer after dropping the topmost flag, so it can be used above this form.
        /// </summary>
        private void buttonStartFileExplorer_Click(object sender, EventArgs e) {
            Globals.setTopMost(false);
            Process explorer = new Process();
            string explorerPath = "C:/WINDOWS/explorer.exe";
            explorer.StartInfo.FileName = explorerPath;

            explorer.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            explorer.StartInfo.UseShellExecute = false;
            explorer.Start();
        }

        /// <summary>
        /// Replaces the local network config with the chosen file and parses it. A nonzero parse
        /// result is appended to the status; on success the web settings are initialised from it.
        /// Any exception shows the failure text with its message.
        /// </summary>
        private void WebUpdater_CopyNewNetworkConfigFile(String myFullFileName) {
            try {
                labelSettings.Text = this.TRANSLATE(eMsgProg.Boot_Writing);
                labelSettings.Visible = true;
                this.Refresh();
                // cancello eventuali file in cartella di salvataggio
                if (!Directory.Exists(Globals.getDirectories().WebUpdater_NetworkConfigDirectoryPath)) {
                    Directory.CreateDirectory(Globals.getDirectories().WebUpdater_NetworkConfigDirectoryPath);
                }

                if (File.Exists(Globals.getDirectories().WebUpdater_NetworkConfigFileFullPath)) {
                    File.Delete(Globals.getDirectories().WebUpdater_NetworkConfigFileFullPath);
                }

                // salvataggio nuovo file
                File.Copy(myFullFileName, Globals.getDirectories().WebUpdater_NetworkConfigFileFullPath);

                // lettura nuovo file
                getVMCDataFile().WebUpdater_ReadNetworkConfigFile();
                labelSettings.Text = "Network configuration file copy OK";
                if (getVMCDataFile().WebUpdater_ReadNetworkConfigFileRes != 0) {
                    labelSettings.Text += " - Error parsing file:" + getVMCDataFile().WebUpdater_ReadNetworkConfigFileRes.ToString();
                }
                else {
                    getVMCDataFile().WebUpdater_initWebSettings();
                }
            }
            catch (Exception exc) {
                labelSettings.Text = "Network configuration file copy failed: " + exc.Message;
            }
        }

        /// <summary>
        /// Re-parses the stored network config and shows every value, plus the current GUI and
        /// config file versions, in one message box. Lines are separated by "\r".
        /// </summary>
        private void buttonViewNetworkSettings_Click(object sender, EventArgs e) {
            this.Cursor = Cursors.WaitCursor;
            getVMCDataFile().WebUpdater_ReadNetworkConfigFile();
            this.Cursor = Cursors.Default;

            if (getVMCDataFile().WebUpdater_ReadNetworkConfigFileRes != 0) {
                MessageBox.Show("Error while parsing network config file");
                return;
            }
            int GUIVersion = getVMCDataFile().WebUpdater_getGUIFileVersion(getVMCDataFile().WebUpdater_currentGUI_ver_FilePath);
            int DatVersion = getVMCDataFile().WebUpdater_getDatFileVersion(getVMCDataFile().WebUpdater_currentDat_ver_FilePath);

            String myMessage = "";
            myMessage += "NETWORK SETTINGS:" + "\r";
            myMessage += "NetworkSettingsFileVersion: " + getVMCDataFile().WebUpdater_NetworkConfigFileVersion.ToString() + "\r";
            myMessage += "FTP_Address: " + getVMCDataFile().WebUpdater_FTP_address + "\r";
            myMessage += "FTP_Username: " + getVMCDataFile().WebUpdater_FTP_username + "\r";
            myMessage += "FTP_Password: " + getVMCDataFile().WebUpdater_FTP_password + "\r";
            myMessage += "Proxy_Address: " + getVMCDataFile().WebUpdater_Proxy_address + "\r";
            myMessage += "Proxy_Port: " + getVMCDataFile().WebUpdater_Proxy_port.ToString() + "\r";
            myMessage += "Proxy_Username: " + getVMCDataFile().WebUpdater_Proxy_username + "\r";
            myMessage += "Proxy_Password: " + getVMCDataFile().WebUpdater_Proxy_password + "\r";
            myMessage += "Proxy_Domain: " + getVMCDataFile().WebUpdater_Proxy_domain + "\r";
            myMessage += "CheckUpdateIntervalMinutes: " + getVMCDataFile().WebUpdater_CheckUpdateIntervalMinutes.ToString() + "\r";
            myMessage += "CheckUpdateHour: " + getVMCDataFile().WebUpdater_CheckUpdateHour.ToString() + "\r";
            myMessage += "CheckUpdateMinute: " + getVMCDataFile().WebUpdater_CheckUpdateMinute.ToString() + "\r";
            if (getVMCDataFile().WebUpdater_VMC_IpAddress == "") {
                myMessage += "VMC_IpAddress: Obtain IP automatically" + "\r";
            }
            else {
                myMessage += "VMC_IpAddress: " + getVMCDataFile().WebUpdater_VMC_IpAddress + "\r";
                myMessage += "VMC_SubnetMask: " + getVMCDataFile().WebUpdater_VMC_SubnetMask + "\r";
                myMessage += "VMC_DefaultGateway: " + getVMCDataFile().WebUpdater_VMC_DefaultGateway + "\r";
                myMessage += "VMC_DnsList: " + getVMCDataFile().WebUpdater_VMC_DnsList + "\r";
            }

            myMessage += "\rGUI version (current): " + GUIVersion.ToString();
            myMessage += "\rConfig File version (current): " + DatVersion.ToString();
            myMessage += "\r\r";
            MessageBox.Show(myMessage);
        }

        /// <summary>
        /// Runs the connection test on the UI thread with a wait cursor. Failures show the
        /// updater's exception text and the result code.
        /// </summary>
        private void buttonTestWebConnection_Click(object sender, EventArgs e) {
            if (this.OperationActive)
                return;

            if (getVMCDataFile().WebUpdater_ReadNetworkConfigFileRes != 0) {
                MessageBox.Show("Error while parsing network config file");
                return;
            }
            this.OperationActive = true;
            this.Cursor = Cursors.WaitCursor;
            int myRes = getVMCDataFile().WebUpdaterFTP_TestConnection();
            this.Cursor = Cursors.Default;
            if (myRes == 0) {
                labelSettings.Text = "Connection test OK for upload and download";
                labelSettings.Visible = true;
            }
            else {
                MessageBox.Show(getVMCDataFile().WebUpdaterExceptionString);
                labelSettings.Text = "Connection error: " + myRes.ToString();
                labelSettings.Visible = true;
            }

            this.OperationActive = false;
        }

#region FreeVend: gestione chiavetta bianca
        /// <summary>
        /// Free vend is offered when a specific marker file exists in the pen-drive folder.
        /// </summary>
        static private bool FreeV_isUsbKey_FreevendEnable_X_hours_present() {
            //Cerco chiavetta con file
            if (File.Exists(FolderPenDrive + "/rhea/rheaHappyHour.res")) {
                return true;
            }
            return false;
        }

        private Panel panel_FreeV;
        private Button button_FreeV_Start;
        private Label label_FreeV;
        private NumericUpDown numericUpDown_FreeV;
        /// <summary>
        /// Adds a panel covering the whole screen, with a label, an hours selector from 1 to 1000
        /// (default 1) and a Start button, and brings it to front over the tabs.
        /// </summary>
        private void FreeV_build_panel() {
            this.panel_FreeV = new System.Windows.Forms.Panel();
            label_FreeV = new System.Windows.Forms.Label();
            this.numericUpDown_FreeV = new System.Windows.Forms.NumericUpDown();
            this.button_FreeV_Start = new System.Windows.Forms.Button();
            // 
            // panel_FreeV
            // 
            this.panel_FreeV.Controls.Add(this.label_FreeV);
            this.panel_FreeV.Controls.Add(this.numericUpDown_FreeV);
            this.panel_FreeV.Controls.Add(this.button_FreeV_Start);
            this.panel_FreeV.Location = new System.Drawing.Point(0, 0);
            this.panel_FreeV.Name = "panel_FreeV";
            this.panel_FreeV.Size = new System.Drawing.Size(VMCConfig.getScreenW(), VMCConfig.getScreenH());
            this.panel_FreeV.TabIndex = 99;
            // 
            // label_FreeV
            // 
            this.label_FreeV.Location = new System.Drawing.Point(10, 20);
            this.label_FreeV.Name = "label_FreeV";
            this.label_FreeV.Size = new System.Drawing.Size(VMCConfig.getScreenW() - 20, 50);
            this.label_FreeV.TabIndex = 1;
            this.label_FreeV.Text = "Number of hours to activate the freevend:";
            // 
            // numericUpDown_FreeV
            // 
            this.numericUpDown_FreeV.Location = new System.Drawing.Point(10, 70);
            this.numericUpDown_FreeV.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericUpDown_FreeV.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numericUpDown_FreeV.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown_FreeV.Name = "numericUpDown_FreeV";
            this.numericUpDown_FreeV.Size = new System.Drawing.Size(120, 38);
            this.numericUpDown_FreeV.TabIndex = 0;
            this.numericUpDown_FreeV.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // button_FreeV_Start
            // 
            this.button_FreeV_Start.Location = new System.Drawing.Point(10, 124);
            this.button_FreeV_Start.Name = "button_FreeV_Start";
            this.button_FreeV_Start.Size = new System.Drawing.Size(176, 47);
            this.button_FreeV_Start.TabIndex = 2;
            this.button_FreeV_Start.Text = "Start";
            this.button_FreeV_Start.Click += new System.EventHandler(this.FreeV_Start_Click);
            //
            this.Controls.Add(this.panel_FreeV);
            this.panel_FreeV.BringToFront();
        }

        /// <summary>
        /// Writes one discount band into the data file, starting now and ending now plus the chosen
        /// hours, then saves and reloads the current .da2 in full before hiding the panel. The
        /// button stays disabled, so the panel acts once.
        /// </summary>
        private void FreeV_Start_Click(object sender, EventArgs e) {
            this.button_FreeV_Start.Enabled = false;
            int ore = (int)this.numericUpDown_FreeV.Value;
            string da2filename = getVMCDataFile().getCurrentDa2FilePathAndName();
            //Mod DA2
            getVMCDataFile().VMCPwr.YearDiscountBandNum = 1;
            getVMCDataFile().VMCPwr.YearDiscountStrings[0] = FreeV_convertDateTime_ToString(DateTime.Now);
            getVMCDataFile().VMCPwr.YearDiscountStrings[1] = FreeV_convertDateTime_ToString(DateTime.Now.AddHours(ore));
            //Scrivi DA2
            getVMCDataFile().save();
            getVMCDataFile().load(da2filename, VMCdataFile.eReadOption.full);
            this.panel_FreeV.Visible = false;
        }

        /// <summary>
        /// Formats as yyMMddHHmm by hand: the last two digits of the year, then month, day, hour
        /// and minute padded to two digits. For example, hour 9 and minute 5 end the string with
        /// "0905".
        /// </summary>
        private string FreeV_convertDateTime_ToString(DateTime dt) {
            return "" +
                dt.Year.ToString().Substring(2) +
                dt.Month.ToString().PadLeft(2, '0') +
                dt.Day.ToString().PadLeft(2, '0') +
                dt.Hour.ToString().PadLeft(2, '0') +
                dt.Minute.ToString().PadLeft(2, '0');
        }
#endregion

        /// <summary>
        /// Passes each key to the global hotkey sequence check and closes with its code when it
        /// returns quit or restart.
        /// </summary>
        private void Form00Boot_KeyDown(object sender, KeyEventArgs e) {
            eFormRetCode ret = Globals.checkHotkeysSequences(e);
            if (ret == eFormRetCode.FORCE_QUIT || ret == eFormRetCode.FORCE_RESTART) {
                this.closeWithRetCode(ret);
            }
        }

        /// <summary>
        /// Looks for the multipoint test tool in a Touch_firmware subfolder of the parent of
        /// parentRoot. It starts the tool when present, otherwise it shows the missing path.
        /// </summary>
        private void buttonTestTouch_Click(object sender, System.EventArgs e) {
            Globals.setTopMost(false);
            Process mtTest = new Process();

            String parentDir = Directory.GetParent(Globals.getDirectories().parentRoot).FullName;
            String subfolder = "Touch_firmware/MultiPointTEST";
            String driverName = "MultiPointTest.exe";
            String driverFullPath = Path.Combine(parentDir, Path.Combine(subfolder, driverName));

            if (File.Exists(driverFullPath)) {
                Globals.DEBUGMSG(String.Format("driverFullPath = {0}", driverFullPath));
                mtTest.StartInfo.FileName = driverFullPath;

                mtTest.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                mtTest.Start();
            }
            else {
                MessageBox.Show(String.Format("File not found: {0}", driverFullPath));
            }
        }

        /// <summary>
        /// Restituisce 'true' se la chiavetta presenta la cartella NETWORK o se il machine-config dice hasWebUpdater = yes
        /// </summary>
        private bool showWebUpdaterStuff() {
            // The pen-drive network folder takes precedence. Without one, the machine
            // configuration decides.
            if (bUSBPenDriveHasNetworkFolder) {
                return true;
            }
            return VMCConfig.hasWebUpdater();
        }

        /// <summary>
        /// Holds the ID prompt's timer and its step counter.
        /// </summary>
        private class ID_A_B_C_D {
            public System.Windows.Forms.Timer timer;
            public int stato;
            public ID_A_B_C_D() {
                timer = null;
                stato = 0;
            }
        }
        private ID_A_B_C_D idABCD = new ID_A_B_C_D();
        //
        private void onTimerID_A_B_C_D(object sender, EventArgs e) {
            switch (this.idABCD.stato) {
            case 0: // iniziale: chiedo se fare personalizzazione vmc
                this.idABCD.timer.Enabled = false;
                if (System.Windows.Forms.DialogResult.No == System.Windows.Forms.MessageBox.Show(
                    "A file with new ID A,B,C,D has been found.\nDo you want to overwrite current IDs with the new ones?",
                    "Information", 
                    System.Windows.Forms.MessageBoxButtons.YesNo, 
                    System.Windows.Forms.MessageBoxIcon.Question, 
                    System.Windows.Forms.MessageBoxDefaultButton.Button1)) {
                    break;
                }
                this.idABCD.stato++;
                this.idABCD.timer.Enabled = true;
                break;
            case 1: // leggo file, salvo datafile.xml
                this.idABCD.timer.Enabled = false;
                this.parseIDABCDFile();
                break;
            default:
                break;
            }
        }
        //
        private bool parseIDABCDFile() {
            bool bRet = false;
            try {
                XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(Path.GetFullPath(Form00Boot.FolderVMCSettingsPenDrive + "/" + Form00Boot.NOME_FILE_ID_A_B_C_D));
                int id_A = 0, id_B = 0, id_C = 0, id_D = 0;
                //
                if ((id_A = this.parseIDABCDFile_singleNode(doc, "/IDs/A")) >= 0) {
                    if ((id_B = this.parseIDABCDFile_singleNode(doc, "/IDs/B")) >= 0) {
                        if ((id_C = this.parseIDABCDFile_singleNode(doc, "/IDs/C")) >= 0) {
                            if ((id_D = this.parseIDABCDFile_singleNode(doc, "/IDs/D")) >= 0) {
                                bRet = true;
                            }
                        }
                    }
                }
                //
                if (!bRet) {
                    System.Windows.Forms.MessageBox.Show("The file does not contains valid data");
                } else {
                    this.getVMCDataFile().VMCAdv.ID_A = id_A;
                    this.getVMCDataFile().VMCAdv.ID_B = id_B;
                    this.getVMCDataFile().VMCAdv.ID_C = id_C;
                    this.getVMCDataFile().VMCAdv.ID_D = id_D;
                    this.getVMCDataFile().save();
                    System.Windows.Forms.MessageBox.Show("New IDs have been set");
                }
            }
            catch (Exception exc) {
                System.Windows.Forms.MessageBox.Show(exc.Message);
            }
            return bRet;
        }
        //
        private int parseIDABCDFile_singleNode(XmlDocument xml, string nodePath) {
            int ret = -1;
            try {
                ret = int.Parse(xml.SelectSingleNode(nodePath).InnerText);
            }
            catch (Exception exc) {
                System.Windows.Forms.MessageBox.Show(exc.Message);
            }
            return ret;
        }

        /// <summary>
        /// After the pen drive is removed and the operator confirms, it writes the reset marker
        /// file if missing, disables the form and read-only, and restarts.
        /// </summary>
        private void btnResetOSLicense_Click(object sender, EventArgs e) {
            while (Directory.Exists(Form00Boot.FolderPenDrive)) {
                MessageBox.Show("Please remove your USB pen drive and try again");
                return;
            }
            String Title = "Reset OS license status";
            String Message = "This procedure will first disable the readonly status, then it will reboot the machine, " +
                "then it will restore the OS license status, re-eanble the readonly status and, finally, reboot the machine again.\n\n" +
                "Do you want to procede?";
            if (DialogResult.No == MessageBox.Show(Message, Title, MessageBoxButtons.YesNo)) {
                return;
            }
            String filePath = Globals.getDirectories().getOSResetLicenseStatusFileName();
            if (!File.Exists(filePath)) {
                File.WriteAllText(filePath, "1");
            }
            this.Enabled = false;
            Globals.doDisableReadOnly(); // non sono sicuro che possa andare del tutto bene, ma è il metodo più semplice x fare il reset su licenza. Poi si attivano i timer del form boot manager
            this.doRestartOS(null);
        }

#region Automatic Upgrade Feature
        /// <summary>
        /// Static. A missing local auto-update folder is created and reported as empty. Otherwise
        /// it returns true when any of the GUI, CPU or settings auto files exists.
        /// </summary>
        public static bool IsAutoUpgradeFilePresent() {
            Directories myDirs = Globals.getDirectories();

            string autoUpdateDir = myDirs.autoUpdatePath;
            bool found = false;
            if (!Directory.Exists(autoUpdateDir)) {
                Directory.CreateDirectory(autoUpdateDir);
            }
            else if ((File.Exists(myDirs.AutoUpgradeGuiFileName())) ||
                (File.Exists(myDirs.AutoUpgradeCpuFileName())) ||
                (File.Exists(myDirs.AutoUpdateSettingsFileName()))) {
                found = true;
            }

            return found;
        }

        /// <summary>
        /// Runs the next pending auto step in the order GUI, settings, CPU. When none is left it
        /// closes the form, which ends the chain. The GUI archive is extracted into a "_Upgrade"
        /// folder beside the GUI folder, trying zip first and tgz second. Its first top-level
        /// subfolder is installed as a full update, and the archive is deleted in every case.
        /// </summary>
        private void UpgradeProcedure() {
            Directories myDirs = Globals.getDirectories();
            string fullAutoFileName;
            if (File.Exists(fullAutoFileName = myDirs.AutoUpgradeGuiFileName())) {
                this.tabControl1.SelectTab(2);
                string newGUIfilesPath = myDirs.GUIdirPath + "_Upgrade";

                if (Directory.Exists(newGUIfilesPath))
                    Directory.Delete(newGUIfilesPath, true);
                Directory.CreateDirectory(newGUIfilesPath);

                bool res = myDirs.ExtractZipContent(fullAutoFileName, null, newGUIfilesPath);
                if (!res) {
                    res = myDirs.ExtractTgz(fullAutoFileName, newGUIfilesPath);
                }

                if (res) {
                    string[] myList = Directory.GetDirectories(newGUIfilesPath);
                    if (myList.Length != 0) {
                        // GestioneGUIupdate reads this value on its first tick, so it has to be
                        // set before the timer starts.
                        this.TypeOfGUIupdate = 1; //complete
                        this.UpgradeGUI(myList[0]);
                        res = true;
                    }
                    else {
                        res = false;
                    }
                }

                File.Delete(fullAutoFileName);
            }

            else if (File.Exists(myDirs.AutoUpdateSettingsFileName())) { //AutoConfigUpdateFilePathAndName
                this.tabControl1.SelectTab(0);
                this.UpdateSettings(myDirs.AutoUpdateSettingsFileName());
            }

            else if (File.Exists(fullAutoFileName = myDirs.AutoUpgradeCpuFileName())) {
                this.tabControl1.SelectTab(1);
                this.progressBarCPU.Value = 0;
                this.progressBarCPU.Visible = false;
                this.UpgradeCPU(fullAutoFileName);

            } else {
                this.closeWithRetCode(eFormRetCode.NONE);
            }
        }

        /// <summary>
        /// Disposes the one-shot timer before UpgradeProcedure, because the next step assigns a new
        /// Timer to myTimer.
        /// </summary>
        private void UpgradeTimer(System.Object sender, EventArgs e) {
            myTimer.Enabled = false;
            myTimer.Dispose();
            this.UpgradeProcedure();
        }

#endregion

        /// <summary>
        /// Sets all four audit buttons together and shows or hides the progress bar.
        /// </summary>
        private void EnableAuditControls(bool enableButtons, bool showProgBar) {
            buttonReadDAcsv.Enabled = enableButtons;
            buttonReadDA.Enabled = enableButtons;
            buttonReadDAeva.Enabled = enableButtons;
            buttonFullResetDA.Enabled = enableButtons;
            progressBarDA.Visible = showProgBar;
        }

        /// <summary>
        /// One poll of the EVA export. While the transfer flag is set, a communication timeout
        /// cancels the CPU request and aborts; otherwise the label shows the packet number. Once
        /// the flag is clear, it writes EVA_&lt;id&gt;.txt into the export folder. The id is the
        /// machine's unique string, else the first EVA-DTS parameter if nonzero, else ID A. The
        /// result text reports the array size in bytes.
        /// </summary>
        private void GestioneUpdateEVA(String destFolderName) {
            if (!getVMCCom().Flag_isDataAuditFromCpuActive) {
                #region creazione directory
                try {
                    Directory.CreateDirectory(destFolderName);
                }
                catch {
                    _abortErrorMsg = "Error creating path!";
                    this._operationAborted = true;
                    this._operationCompleted = true;
                }
                #endregion
                if (!_operationAborted) {
                    try {
                        string id = getVMCDataFile().VMCxxx.MachineUniqueStringIdentifier;
                        if (id == string.Empty && getVMCDataFile().VMCPay.EVADTS_Param[0] != 0) {
                            id = getVMCDataFile().VMCPay.EVADTS_Param[0].ToString();
                        }
                        if (id == string.Empty) {
                            id = getVMCDataFile().VMCAdv.ID_A.ToString();
                        }

                        id = "EVA_" + id + ".txt";
                        string myFullFileName = Path.Combine(destFolderName, id);
                        getVMCCom().Eva_WriteFileFromArray(myFullFileName);
                    }
                    catch {
                        _operationAborted = true;
                    }
                    if (!_operationAborted) {
                        _currentMsg = this.TRANSLATE(eMsgProg.Boot_DAQ_ReadOK) + " [size:" + getVMCCom().EvaDtsArrayIndex.ToString() + "b]";
                    }
                    else {
                        _abortErrorMsg = this.TRANSLATE(eMsgProg.Boot_DAQ_Failed) + " [size:" + getVMCCom().EvaDtsArrayIndex.ToString() + "b]";
                    }
                    this._operationCompleted = true;
                }
            }
            else { // polling per comunicazione
                if (getVMCCom().ComErrorCounterTimeout >= 1) {
                    getVMCCom().Flag_isDataAuditFromCpuActive = false;
                    getVMCCom().ComErrorCounterTimeout = 0;
                    getVMCCom().RequestCPUGett = 0;	// Stoppa ciclo GEt
                    getVMCCom().CommandCPUGettType = 0;
                    _abortErrorMsg = this.TRANSLATE(eMsgProg.Boot_DAQ_Failed) + " - timeout";
                    this._operationAborted = true;
                    this._operationCompleted = true;
                }
                else {
                    labelDA.Text = "Getting Audit... [packet:" + getVMCCom().EvaDtsSequenceNumber.ToString() + "]";
                }
            }
        }

        /// <summary>
        /// Adds the number of files in every subfolder at any depth, without the files directly
        /// inside path. If the root holds 1 file, sub1 holds 2 and sub1/sub2 holds 3, the count
        /// grows by 5. Errors are swallowed and leave a partial count.
        /// </summary>
        private void countFileInFolder(String path, ref int count) {
            try {
                foreach (String strDir in Directory.GetDirectories(path)) {
                    foreach (String s in Directory.GetFiles(strDir)) {
                        count++;
                    }
                    countFileInFolder(strDir, ref count);
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Last ready state seen by onCheckVmcReady, used to re-enable the audit controls only on
        /// the not-ready-to-ready transition.
        /// </summary>
        private bool _oldIsVmcReady = true;

        /// <summary>
        /// While the VMC is not ready, every 200 ms tick disables the audit buttons and shows why.
        /// On the first ready tick after that, it clears the label and re-enables the buttons.
        /// </summary>
        private void onCheckVmcReady(Object sender, EventArgs e) {
            if (!getVMCStatus().isVMCReady()) {
                this.EnableAuditControls(false, false);
                this.labelDA.Visible = true;
                this.labelDA.Text = this.GetVmcNotReadyMessage();
                _oldIsVmcReady = false;
            }
            else {
                if (!_oldIsVmcReady) {
                    this.labelDA.Visible = true;
                    labelDA.Text = String.Empty;
                    EnableAuditControls(true, false);
                    _oldIsVmcReady = true;
                }
            }
        }

        /// <summary>
        /// Fills the state into the message. Communication error and initial check use translated
        /// texts, the error state shows "OFF=" with the error code, and other states show the enum
        /// name.
        /// </summary>
        private string GetVmcNotReadyMessage() {
            string result = "Please wait, VMC not ready ({0})";
            switch (getVMCStatus().VMCstate) {
                case eVMCState.ComError:
                    result = String.Format(result, this.TRANSLATE(eMsgSta.ComErr));
                    break;

                case eVMCState.InitialCheck:
                    result = String.Format(result, this.TRANSLATE(eMsgSta.InitialCheck));
                    break;

                case eVMCState.Errore:
                    result = String.Format(result, "OFF=" + getVMCStatus().VMCerrorCodeString);
                    break;

                default:
                    result = String.Format(result, getVMCStatus().VMCstate.ToString());
                    break;
            }
            return result;
        }

        /// <summary>
        /// The TRANSLATE overloads all go through the global locale, so a locale reload takes
        /// effect on the next call.
        /// </summary>
        private string TRANSLATE(eMsgProg i) {
            return Globals.getLocale().msg(i);
        }

        private string TRANSLATE(eMsgProg i, object p1) {
            return Globals.getLocale().msg(i, p1);
        }

        private string TRANSLATE(eMsgSta i) {
            return Globals.getLocale().msg(i);
        }

        private VMClocale getLocale() {
            return Globals.getLocale();
        }

        /// <summary>
        /// These accessors ask Globals on every call instead of caching, so each call uses whatever
        /// object Globals holds at that moment.
        /// </summary>
        private VMCdataFile getVMCDataFile() {
            return Globals.getVMCDataFile();
        }

        private VMCstatus getVMCStatus() {
            return Globals.getVMCStatus();
        }

        private VMCcom getVMCCom() {
            return Globals.getVMCCom();
        }

        private VMCdataAudit getVMCDataAudit() {
            return Globals.getVMCDataAudit();
        }

        #region Windows Form Designer generated code
        private const byte KEY_DOWN = 1;
        private const byte KEY_UP = 6;
        private const byte KEY_LEFT = 3;
        private const byte KEY_RIGHT = 2;
        private const byte KEY_W1 = 4;
        private const byte KEY_W2 = 5;
        private const byte KEY_W8 = 8;
        private const byte KEY_W9 = 9;
        private const byte KEY_STARTVMC = 7;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageVMCSettings;
        private System.Windows.Forms.TabPage tabPageFirmwareCPU;
        private System.Windows.Forms.Button buttonStartVMC;
        private System.Windows.Forms.Label labelBootVersion;
        private System.Windows.Forms.ListBox listBoxVMCSettingsfiles;
        private System.Windows.Forms.Button buttonWriteSettings;
        private System.Windows.Forms.Label labelSelectVMCSettings;
        private System.Windows.Forms.Button buttonWriteCPU;
        private System.Windows.Forms.Label labelSelectFirmwareCPU;
        private System.Windows.Forms.ListBox listBoxFirmwareCPUfiles;
        private System.Windows.Forms.Label labelUpdatingCPU;
        private System.Windows.Forms.ProgressBar progressBarCPU;
        private System.Windows.Forms.TabPage tabPageGUI;
        private System.Windows.Forms.Button buttonWriteGUIfull;
        private System.Windows.Forms.Label labelSelectGUI;
        private System.Windows.Forms.ListBox listBoxGUIfiles;
        private System.Windows.Forms.Button buttonWriteGUIincr;
        private System.Windows.Forms.ProgressBar progressBarGUI;
        private System.Windows.Forms.Label labelUpdatingGUI;
        private System.Windows.Forms.Label labelSettings;
        private System.Windows.Forms.Button buttonReadSettings;
        private System.Windows.Forms.Button buttonTouch2;
        private System.Windows.Forms.TabPage tabPageMsg;
        private System.Windows.Forms.Button buttonReadMsg;
        private System.Windows.Forms.Label labelMsg;
        private System.Windows.Forms.Button buttonWriteMsg;
        private System.Windows.Forms.Label labelSelectMsg;
        private System.Windows.Forms.ListBox listBoxMsgfiles;
        private System.Windows.Forms.TabPage tabPageDA;
        private System.Windows.Forms.Label labelDA;
        private System.Windows.Forms.Button buttonReadDAcsv;
        private System.Windows.Forms.Button buttonEnableEWF;
        private System.Windows.Forms.Button buttonDisableEWF;
        private System.Windows.Forms.Button buttonRestartOS;
        private System.Windows.Forms.Button buttonFullResetDA;
        private System.Windows.Forms.Button buttonViewNetworkSettings;
        private System.Windows.Forms.Button buttonReadDAeva;
        private System.Windows.Forms.Button buttonVideoDriverInstall_V1;
        private System.Windows.Forms.Button buttonVideoUtilities;
        private System.Windows.Forms.Button buttonVideoDriverInstall_V2;
        private System.Windows.Forms.Button buttonStartFileExplorer;
        private System.Windows.Forms.Button buttonPrepareEWF;
        private System.Windows.Forms.Button buttonRestartOnly;
        private System.Windows.Forms.Button buttonTestWebConnection;
        private System.Windows.Forms.TabPage tabPageManuals;
        private System.Windows.Forms.Button buttonReadGUI;
        private System.Windows.Forms.Label labelManual;
        private System.Windows.Forms.Button buttonWriteManual;
        private System.Windows.Forms.Label labelSelectManual;
        private System.Windows.Forms.ListBox listBoxManualfiles;
        private System.Windows.Forms.Button buttonManualOpen;
        private System.Windows.Forms.Button buttonTestTouch;
        private System.Windows.Forms.Button btnResetOSLicense;
        private System.Windows.Forms.Button buttonReadDA;
        private System.Windows.Forms.ProgressBar progressBarDA;

        /// <summary>
        /// Disposes the designer container, if any, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates six tabs, in the order settings, firmware, GUI, messages, audit, manuals, plus
        /// the buttons around them. The constructor depends on that order: it translates pages 0 to
        /// 4, and UpgradeProcedure selects pages 0 to 2. Many buttons start hidden or disabled, to
        /// be shown by the constructor or enabled by a list selection. The read-only, restart and
        /// network buttons get their click handlers in the constructor, not here.
        /// </summary>
        private void InitializeComponent() {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageVMCSettings = new System.Windows.Forms.TabPage();
            this.buttonTestWebConnection = new System.Windows.Forms.Button();
            this.buttonViewNetworkSettings = new System.Windows.Forms.Button();
            this.buttonReadSettings = new System.Windows.Forms.Button();
            this.labelSettings = new System.Windows.Forms.Label();
            this.buttonWriteSettings = new System.Windows.Forms.Button();
            this.labelSelectVMCSettings = new System.Windows.Forms.Label();
            this.listBoxVMCSettingsfiles = new System.Windows.Forms.ListBox();
            this.tabPageFirmwareCPU = new System.Windows.Forms.TabPage();
            this.progressBarCPU = new System.Windows.Forms.ProgressBar();
            this.labelUpdatingCPU = new System.Windows.Forms.Label();
            this.buttonWriteCPU = new System.Windows.Forms.Button();
            this.labelSelectFirmwareCPU = new System.Windows.Forms.Label();
            this.listBoxFirmwareCPUfiles = new System.Windows.Forms.ListBox();
            this.tabPageGUI = new System.Windows.Forms.TabPage();
            this.buttonReadGUI = new System.Windows.Forms.Button();
            this.labelUpdatingGUI = new System.Windows.Forms.Label();
            this.progressBarGUI = new System.Windows.Forms.ProgressBar();
            this.buttonWriteGUIincr = new System.Windows.Forms.Button();
            this.buttonWriteGUIfull = new System.Windows.Forms.Button();
            this.labelSelectGUI = new System.Windows.Forms.Label();
            this.listBoxGUIfiles = new System.Windows.Forms.ListBox();
            this.tabPageMsg = new System.Windows.Forms.TabPage();
            this.buttonReadMsg = new System.Windows.Forms.Button();
            this.labelMsg = new System.Windows.Forms.Label();
            this.buttonWriteMsg = new System.Windows.Forms.Button();
            this.labelSelectMsg = new System.Windows.Forms.Label();
            this.listBoxMsgfiles = new System.Windows.Forms.ListBox();
            this.tabPageDA = new System.Windows.Forms.TabPage();
            this.progressBarDA = new System.Windows.Forms.ProgressBar();
            this.buttonReadDA = new System.Windows.Forms.Button();
            this.buttonReadDAeva = new System.Windows.Forms.Button();
            this.buttonFullResetDA = new System.Windows.Forms.Button();
            this.buttonReadDAcsv = new System.Windows.Forms.Button();
            this.labelDA = new System.Windows.Forms.Label();
            this.tabPageManuals = new System.Windows.Forms.TabPage();
            this.buttonManualOpen = new System.Windows.Forms.Button();
            this.labelManual = new System.Windows.Forms.Label();
            this.buttonWriteManual = new System.Windows.Forms.Button();
            this.labelSelectManual = new System.Windows.Forms.Label();
            this.listBoxManualfiles = new System.Windows.Forms.ListBox();
            this.buttonStartVMC = new System.Windows.Forms.Button();
            this.labelBootVersion = new System.Windows.Forms.Label();
            this.buttonTouch2 = new System.Windows.Forms.Button();
            this.buttonEnableEWF = new System.Windows.Forms.Button();
            this.buttonDisableEWF = new System.Windows.Forms.Button();
            this.buttonRestartOS = new System.Windows.Forms.Button();
            this.buttonVideoDriverInstall_V1 = new System.Windows.Forms.Button();
            this.buttonVideoUtilities = new System.Windows.Forms.Button();
            this.buttonVideoDriverInstall_V2 = new System.Windows.Forms.Button();
            this.buttonStartFileExplorer = new System.Windows.Forms.Button();
            this.buttonPrepareEWF = new System.Windows.Forms.Button();
            this.buttonRestartOnly = new System.Windows.Forms.Button();
            this.buttonTestTouch = new System.Windows.Forms.Button();
            this.btnResetOSLicense = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabPageVMCSettings.SuspendLayout();
            this.tabPageFirmwareCPU.SuspendLayout();
            this.tabPageGUI.SuspendLayout();
            this.tabPageMsg.SuspendLayout();
            this.tabPageDA.SuspendLayout();
            this.tabPageManuals.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageVMCSettings);
            this.tabControl1.Controls.Add(this.tabPageFirmwareCPU);
            this.tabControl1.Controls.Add(this.tabPageGUI);
            this.tabControl1.Controls.Add(this.tabPageMsg);
            this.tabControl1.Controls.Add(this.tabPageDA);
            this.tabControl1.Controls.Add(this.tabPageManuals);
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new System.Drawing.Point(46, 60);
            this.tabControl1.Multiline = true;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(916, 600);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPageVMCSettings
            // 
            this.tabPageVMCSettings.Controls.Add(this.buttonTestWebConnection);
            this.tabPageVMCSettings.Controls.Add(this.buttonViewNetworkSettings);
            this.tabPageVMCSettings.Controls.Add(this.buttonReadSettings);
            this.tabPageVMCSettings.Controls.Add(this.labelSettings);
            this.tabPageVMCSettings.Controls.Add(this.buttonWriteSettings);
            this.tabPageVMCSettings.Controls.Add(this.labelSelectVMCSettings);
            this.tabPageVMCSettings.Controls.Add(this.listBoxVMCSettingsfiles);
            this.tabPageVMCSettings.Location = new System.Drawing.Point(4, 92);
            this.tabPageVMCSettings.Name = "tabPageVMCSettings";
            this.tabPageVMCSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageVMCSettings.Size = new System.Drawing.Size(908, 504);
            this.tabPageVMCSettings.TabIndex = 0;
            this.tabPageVMCSettings.Text = "VMC Settings";
            this.tabPageVMCSettings.UseVisualStyleBackColor = true;
            // 
            // buttonTestWebConnection
            // 
            this.buttonTestWebConnection.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonTestWebConnection.ForeColor = System.Drawing.Color.MidnightBlue;
            this.buttonTestWebConnection.Location = new System.Drawing.Point(584, 461);
            this.buttonTestWebConnection.Name = "buttonTestWebConnection";
            this.buttonTestWebConnection.Size = new System.Drawing.Size(300, 40);
            this.buttonTestWebConnection.TabIndex = 10;
            this.buttonTestWebConnection.Text = "Test web connection";
            this.buttonTestWebConnection.UseVisualStyleBackColor = true;
            this.buttonTestWebConnection.Visible = false;
            // 
            // buttonViewNetworkSettings
            // 
            this.buttonViewNetworkSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonViewNetworkSettings.ForeColor = System.Drawing.Color.MidnightBlue;
            this.buttonViewNetworkSettings.Location = new System.Drawing.Point(584, 415);
            this.buttonViewNetworkSettings.Name = "buttonViewNetworkSettings";
            this.buttonViewNetworkSettings.Size = new System.Drawing.Size(300, 40);
            this.buttonViewNetworkSettings.TabIndex = 9;
            this.buttonViewNetworkSettings.Text = "View Network settings";
            this.buttonViewNetworkSettings.UseVisualStyleBackColor = true;
            this.buttonViewNetworkSettings.Visible = false;
            // 
            // buttonReadSettings
            // 
            this.buttonReadSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonReadSettings.Location = new System.Drawing.Point(204, 473);
            this.buttonReadSettings.Name = "buttonReadSettings";
            this.buttonReadSettings.Size = new System.Drawing.Size(300, 40);
            this.buttonReadSettings.TabIndex = 8;
            this.buttonReadSettings.Text = "Read settings from VMC";
            this.buttonReadSettings.UseVisualStyleBackColor = true;
            this.buttonReadSettings.Click += new System.EventHandler(this.buttonReadSettings_Click);
            // 
            // labelSettings
            // 
            this.labelSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSettings.ForeColor = System.Drawing.Color.Red;
            this.labelSettings.Location = new System.Drawing.Point(100, 373);
            this.labelSettings.Name = "labelSettings";
            this.labelSettings.Size = new System.Drawing.Size(700, 24);
            this.labelSettings.TabIndex = 7;
            this.labelSettings.Text = "status";
            this.labelSettings.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelSettings.Visible = false;
            // 
            // buttonWriteSettings
            // 
            this.buttonWriteSettings.Enabled = false;
            this.buttonWriteSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonWriteSettings.Location = new System.Drawing.Point(204, 415);
            this.buttonWriteSettings.Name = "buttonWriteSettings";
            this.buttonWriteSettings.Size = new System.Drawing.Size(300, 40);
            this.buttonWriteSettings.TabIndex = 2;
            this.buttonWriteSettings.Text = "Write settings to VMC";
            this.buttonWriteSettings.UseVisualStyleBackColor = true;
            this.buttonWriteSettings.Click += new System.EventHandler(this.buttonWriteSettings_Click);
            // 
            // labelSelectVMCSettings
            // 
            this.labelSelectVMCSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSelectVMCSettings.Location = new System.Drawing.Point(20, 18);
            this.labelSelectVMCSettings.Name = "labelSelectVMCSettings";
            this.labelSelectVMCSettings.Size = new System.Drawing.Size(850, 40);
            this.labelSelectVMCSettings.TabIndex = 1;
            this.labelSelectVMCSettings.Text = "Select the settings file to download to the VMC:";
            // 
            // listBoxVMCSettingsfiles
            // 
            this.listBoxVMCSettingsfiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listBoxVMCSettingsfiles.FormattingEnabled = true;
            this.listBoxVMCSettingsfiles.ItemHeight = 29;
            this.listBoxVMCSettingsfiles.Location = new System.Drawing.Point(100, 63);
            this.listBoxVMCSettingsfiles.Name = "listBoxVMCSettingsfiles";
            this.listBoxVMCSettingsfiles.Size = new System.Drawing.Size(700, 265);
            this.listBoxVMCSettingsfiles.TabIndex = 0;
            this.listBoxVMCSettingsfiles.SelectedIndexChanged += new System.EventHandler(this.listBoxVMCSettingsFiles_SelectedValueChanged);
            this.listBoxVMCSettingsfiles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form00Boot_KeyDown);
            // 
            // tabPageFirmwareCPU
            // 
            this.tabPageFirmwareCPU.Controls.Add(this.progressBarCPU);
            this.tabPageFirmwareCPU.Controls.Add(this.labelUpdatingCPU);
            this.tabPageFirmwareCPU.Controls.Add(this.buttonWriteCPU);
            this.tabPageFirmwareCPU.Controls.Add(this.labelSelectFirmwareCPU);
            this.tabPageFirmwareCPU.Controls.Add(this.listBoxFirmwareCPUfiles);
            this.tabPageFirmwareCPU.Location = new System.Drawing.Point(4, 48);
            this.tabPageFirmwareCPU.Name = "tabPageFirmwareCPU";
            this.tabPageFirmwareCPU.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageFirmwareCPU.Size = new System.Drawing.Size(908, 548);
            this.tabPageFirmwareCPU.TabIndex = 1;
            this.tabPageFirmwareCPU.Text = "CPU firmware";
            this.tabPageFirmwareCPU.UseVisualStyleBackColor = true;
            // 
            // progressBarCPU
            // 
            this.progressBarCPU.Location = new System.Drawing.Point(291, 457);
            this.progressBarCPU.Name = "progressBarCPU";
            this.progressBarCPU.Size = new System.Drawing.Size(300, 34);
            this.progressBarCPU.TabIndex = 7;
            this.progressBarCPU.Visible = false;
            // 
            // labelUpdatingCPU
            // 
            this.labelUpdatingCPU.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelUpdatingCPU.ForeColor = System.Drawing.Color.Red;
            this.labelUpdatingCPU.Location = new System.Drawing.Point(100, 346);
            this.labelUpdatingCPU.Name = "labelUpdatingCPU";
            this.labelUpdatingCPU.Size = new System.Drawing.Size(700, 39);
            this.labelUpdatingCPU.TabIndex = 6;
            this.labelUpdatingCPU.Text = "Updating CPU firmware...";
            this.labelUpdatingCPU.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelUpdatingCPU.Visible = false;
            // 
            // buttonWriteCPU
            // 
            this.buttonWriteCPU.Enabled = false;
            this.buttonWriteCPU.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonWriteCPU.Location = new System.Drawing.Point(291, 403);
            this.buttonWriteCPU.Name = "buttonWriteCPU";
            this.buttonWriteCPU.Size = new System.Drawing.Size(300, 40);
            this.buttonWriteCPU.TabIndex = 5;
            this.buttonWriteCPU.Text = "Update CPU Firmware";
            this.buttonWriteCPU.UseVisualStyleBackColor = true;
            this.buttonWriteCPU.Click += new System.EventHandler(this.buttonWriteCPU_Click);
            // 
            // labelSelectFirmwareCPU
            // 
            this.labelSelectFirmwareCPU.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSelectFirmwareCPU.Location = new System.Drawing.Point(20, 18);
            this.labelSelectFirmwareCPU.Name = "labelSelectFirmwareCPU";
            this.labelSelectFirmwareCPU.Size = new System.Drawing.Size(850, 40);
            this.labelSelectFirmwareCPU.TabIndex = 4;
            this.labelSelectFirmwareCPU.Text = "Select the CPU Firmware file to download to the VMC:";
            // 
            // listBoxFirmwareCPUfiles
            // 
            this.listBoxFirmwareCPUfiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listBoxFirmwareCPUfiles.FormattingEnabled = true;
            this.listBoxFirmwareCPUfiles.ItemHeight = 29;
            this.listBoxFirmwareCPUfiles.Location = new System.Drawing.Point(100, 63);
            this.listBoxFirmwareCPUfiles.Name = "listBoxFirmwareCPUfiles";
            this.listBoxFirmwareCPUfiles.Size = new System.Drawing.Size(700, 265);
            this.listBoxFirmwareCPUfiles.TabIndex = 3;
            this.listBoxFirmwareCPUfiles.SelectedValueChanged += new System.EventHandler(this.listBoxFirmwareCPUfiles_SelectedValueChanged);
            // 
            // tabPageGUI
            // 
            this.tabPageGUI.Controls.Add(this.buttonReadGUI);
            this.tabPageGUI.Controls.Add(this.labelUpdatingGUI);
            this.tabPageGUI.Controls.Add(this.progressBarGUI);
            this.tabPageGUI.Controls.Add(this.buttonWriteGUIincr);
            this.tabPageGUI.Controls.Add(this.buttonWriteGUIfull);
            this.tabPageGUI.Controls.Add(this.labelSelectGUI);
            this.tabPageGUI.Controls.Add(this.listBoxGUIfiles);
            this.tabPageGUI.Location = new System.Drawing.Point(4, 48);
            this.tabPageGUI.Name = "tabPageGUI";
            this.tabPageGUI.Size = new System.Drawing.Size(908, 548);
            this.tabPageGUI.TabIndex = 2;
            this.tabPageGUI.Text = "GUI";
            this.tabPageGUI.UseVisualStyleBackColor = true;
            // 
            // buttonReadGUI
            // 
            this.buttonReadGUI.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonReadGUI.Location = new System.Drawing.Point(500, 444);
            this.buttonReadGUI.Name = "buttonReadGUI";
            this.buttonReadGUI.Size = new System.Drawing.Size(300, 40);
            this.buttonReadGUI.TabIndex = 10;
            this.buttonReadGUI.Text = "Read GUI";
            this.buttonReadGUI.UseVisualStyleBackColor = true;
            this.buttonReadGUI.Click += new System.EventHandler(this.buttonReadGUI_Click);
            // 
            // labelUpdatingGUI
            // 
            this.labelUpdatingGUI.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelUpdatingGUI.ForeColor = System.Drawing.Color.Red;
            this.labelUpdatingGUI.Location = new System.Drawing.Point(104, 362);
            this.labelUpdatingGUI.Name = "labelUpdatingGUI";
            this.labelUpdatingGUI.Size = new System.Drawing.Size(696, 61);
            this.labelUpdatingGUI.TabIndex = 9;
            this.labelUpdatingGUI.Text = "Updating GUI settings...";
            this.labelUpdatingGUI.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelUpdatingGUI.Visible = false;
            // 
            // progressBarGUI
            // 
            this.progressBarGUI.Location = new System.Drawing.Point(264, 520);
            this.progressBarGUI.Name = "progressBarGUI";
            this.progressBarGUI.Size = new System.Drawing.Size(300, 23);
            this.progressBarGUI.TabIndex = 8;
            this.progressBarGUI.Visible = false;
            // 
            // buttonWriteGUIincr
            // 
            this.buttonWriteGUIincr.Enabled = false;
            this.buttonWriteGUIincr.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonWriteGUIincr.Location = new System.Drawing.Point(100, 472);
            this.buttonWriteGUIincr.Name = "buttonWriteGUIincr";
            this.buttonWriteGUIincr.Size = new System.Drawing.Size(300, 40);
            this.buttonWriteGUIincr.TabIndex = 6;
            this.buttonWriteGUIincr.Text = "Incremental GUI update";
            this.buttonWriteGUIincr.UseVisualStyleBackColor = true;
            this.buttonWriteGUIincr.Click += new System.EventHandler(this.buttonWriteGUI_Click);
            // 
            // buttonWriteGUIfull
            // 
            this.buttonWriteGUIfull.Enabled = false;
            this.buttonWriteGUIfull.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonWriteGUIfull.Location = new System.Drawing.Point(100, 426);
            this.buttonWriteGUIfull.Name = "buttonWriteGUIfull";
            this.buttonWriteGUIfull.Size = new System.Drawing.Size(300, 40);
            this.buttonWriteGUIfull.TabIndex = 5;
            this.buttonWriteGUIfull.Text = "Full GUI update";
            this.buttonWriteGUIfull.UseVisualStyleBackColor = true;
            this.buttonWriteGUIfull.Click += new System.EventHandler(this.buttonWriteGUI_Click);
            // 
            // labelSelectGUI
            // 
            this.labelSelectGUI.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSelectGUI.Location = new System.Drawing.Point(20, 18);
            this.labelSelectGUI.Name = "labelSelectGUI";
            this.labelSelectGUI.Size = new System.Drawing.Size(500, 40);
            this.labelSelectGUI.TabIndex = 4;
            this.labelSelectGUI.Text = "Select the GUI to download to the VMC:";
            // 
            // listBoxGUIfiles
            // 
            this.listBoxGUIfiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listBoxGUIfiles.FormattingEnabled = true;
            this.listBoxGUIfiles.ItemHeight = 29;
            this.listBoxGUIfiles.Location = new System.Drawing.Point(100, 63);
            this.listBoxGUIfiles.Name = "listBoxGUIfiles";
            this.listBoxGUIfiles.Size = new System.Drawing.Size(700, 265);
            this.listBoxGUIfiles.TabIndex = 3;
            this.listBoxGUIfiles.SelectedIndexChanged += new System.EventHandler(this.listBoxGUI_SelectedIndexChanged);
            // 
            // tabPageMsg
            // 
            this.tabPageMsg.Controls.Add(this.buttonReadMsg);
            this.tabPageMsg.Controls.Add(this.labelMsg);
            this.tabPageMsg.Controls.Add(this.buttonWriteMsg);
            this.tabPageMsg.Controls.Add(this.labelSelectMsg);
            this.tabPageMsg.Controls.Add(this.listBoxMsgfiles);
            this.tabPageMsg.Location = new System.Drawing.Point(4, 48);
            this.tabPageMsg.Name = "tabPageMsg";
            this.tabPageMsg.Size = new System.Drawing.Size(908, 548);
            this.tabPageMsg.TabIndex = 3;
            this.tabPageMsg.Text = "Messages";
            this.tabPageMsg.UseVisualStyleBackColor = true;
            // 
            // buttonReadMsg
            // 
            this.buttonReadMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonReadMsg.Location = new System.Drawing.Point(204, 473);
            this.buttonReadMsg.Name = "buttonReadMsg";
            this.buttonReadMsg.Size = new System.Drawing.Size(300, 40);
            this.buttonReadMsg.TabIndex = 13;
            this.buttonReadMsg.Text = "Read messages from VMC";
            this.buttonReadMsg.UseVisualStyleBackColor = true;
            this.buttonReadMsg.Visible = false;
            this.buttonReadMsg.Click += new System.EventHandler(this.buttonReadMsg_Click);
            // 
            // labelMsg
            // 
            this.labelMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMsg.ForeColor = System.Drawing.Color.Red;
            this.labelMsg.Location = new System.Drawing.Point(100, 373);
            this.labelMsg.Name = "labelMsg";
            this.labelMsg.Size = new System.Drawing.Size(700, 24);
            this.labelMsg.TabIndex = 12;
            this.labelMsg.Text = "status";
            this.labelMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelMsg.Visible = false;
            // 
            // buttonWriteMsg
            // 
            this.buttonWriteMsg.Enabled = false;
            this.buttonWriteMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonWriteMsg.Location = new System.Drawing.Point(204, 415);
            this.buttonWriteMsg.Name = "buttonWriteMsg";
            this.buttonWriteMsg.Size = new System.Drawing.Size(300, 40);
            this.buttonWriteMsg.TabIndex = 11;
            this.buttonWriteMsg.Text = "Write messages to VMC";
            this.buttonWriteMsg.UseVisualStyleBackColor = true;
            this.buttonWriteMsg.Click += new System.EventHandler(this.buttonWriteMsg_Click);
            // 
            // labelSelectMsg
            // 
            this.labelSelectMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSelectMsg.Location = new System.Drawing.Point(20, 18);
            this.labelSelectMsg.Name = "labelSelectMsg";
            this.labelSelectMsg.Size = new System.Drawing.Size(850, 40);
            this.labelSelectMsg.TabIndex = 10;
            this.labelSelectMsg.Text = "Select the messages file (language file) to download to the VMC:";
            // 
            // listBoxMsgfiles
            // 
            this.listBoxMsgfiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listBoxMsgfiles.FormattingEnabled = true;
            this.listBoxMsgfiles.ItemHeight = 29;
            this.listBoxMsgfiles.Location = new System.Drawing.Point(100, 63);
            this.listBoxMsgfiles.Name = "listBoxMsgfiles";
            this.listBoxMsgfiles.Size = new System.Drawing.Size(700, 265);
            this.listBoxMsgfiles.TabIndex = 9;
            this.listBoxMsgfiles.SelectedIndexChanged += new System.EventHandler(this.listBoxMsgFiles_SelectedValueChanged);
            // 
            // tabPageDA
            // 
            this.tabPageDA.Controls.Add(this.progressBarDA);
            this.tabPageDA.Controls.Add(this.buttonReadDA);
            this.tabPageDA.Controls.Add(this.buttonReadDAeva);
            this.tabPageDA.Controls.Add(this.buttonFullResetDA);
            this.tabPageDA.Controls.Add(this.buttonReadDAcsv);
            this.tabPageDA.Controls.Add(this.labelDA);
            this.tabPageDA.Location = new System.Drawing.Point(4, 92);
            this.tabPageDA.Name = "tabPageDA";
            this.tabPageDA.Size = new System.Drawing.Size(908, 504);
            this.tabPageDA.TabIndex = 4;
            this.tabPageDA.Text = "Audit";
            this.tabPageDA.UseVisualStyleBackColor = true;
            // 
            // progressBarDA
            // 
            this.progressBarDA.Location = new System.Drawing.Point(232, 406);
            this.progressBarDA.Name = "progressBarDA";
            this.progressBarDA.Size = new System.Drawing.Size(433, 35);
            this.progressBarDA.TabIndex = 20;
            this.progressBarDA.Visible = false;
            // 
            // buttonReadDA
            // 
            this.buttonReadDA.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonReadDA.Location = new System.Drawing.Point(232, 307);
            this.buttonReadDA.Name = "buttonReadDA";
            this.buttonReadDA.Size = new System.Drawing.Size(433, 40);
            this.buttonReadDA.TabIndex = 19;
            this.buttonReadDA.Text = "Read Audit from VMC (Data Analysis)";
            this.buttonReadDA.UseVisualStyleBackColor = true;
            this.buttonReadDA.Click += new System.EventHandler(this.buttonReadDA_Click);
            // 
            // buttonReadDAeva
            // 
            this.buttonReadDAeva.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonReadDAeva.Location = new System.Drawing.Point(232, 354);
            this.buttonReadDAeva.Name = "buttonReadDAeva";
            this.buttonReadDAeva.Size = new System.Drawing.Size(433, 40);
            this.buttonReadDAeva.TabIndex = 18;
            this.buttonReadDAeva.Text = "Read Audit from VMC (eva)";
            this.buttonReadDAeva.UseVisualStyleBackColor = true;
            this.buttonReadDAeva.Click += new System.EventHandler(this.buttonReadDAeva_Click);
            // 
            // buttonFullResetDA
            // 
            this.buttonFullResetDA.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonFullResetDA.ForeColor = System.Drawing.Color.Red;
            this.buttonFullResetDA.Location = new System.Drawing.Point(232, 452);
            this.buttonFullResetDA.Name = "buttonFullResetDA";
            this.buttonFullResetDA.Size = new System.Drawing.Size(433, 40);
            this.buttonFullResetDA.TabIndex = 17;
            this.buttonFullResetDA.Text = "Full Reset Data Audit";
            this.buttonFullResetDA.UseVisualStyleBackColor = true;
            this.buttonFullResetDA.Visible = false;
            this.buttonFullResetDA.Click += new System.EventHandler(this.buttonFullResetDA_Click);
            // 
            // buttonReadDAcsv
            // 
            this.buttonReadDAcsv.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonReadDAcsv.Location = new System.Drawing.Point(232, 258);
            this.buttonReadDAcsv.Name = "buttonReadDAcsv";
            this.buttonReadDAcsv.Size = new System.Drawing.Size(433, 40);
            this.buttonReadDAcsv.TabIndex = 16;
            this.buttonReadDAcsv.Text = "Read Audit from VMC (csv)";
            this.buttonReadDAcsv.UseVisualStyleBackColor = true;
            this.buttonReadDAcsv.Click += new System.EventHandler(this.buttonReadDAcsv_Click);
            // 
            // labelDA
            // 
            this.labelDA.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDA.ForeColor = System.Drawing.Color.Red;
            this.labelDA.Location = new System.Drawing.Point(47, 207);
            this.labelDA.Name = "labelDA";
            this.labelDA.Size = new System.Drawing.Size(802, 24);
            this.labelDA.TabIndex = 14;
            this.labelDA.Text = "status";
            this.labelDA.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelDA.Visible = false;
            // 
            // tabPageManuals
            // 
            this.tabPageManuals.Controls.Add(this.buttonManualOpen);
            this.tabPageManuals.Controls.Add(this.labelManual);
            this.tabPageManuals.Controls.Add(this.buttonWriteManual);
            this.tabPageManuals.Controls.Add(this.labelSelectManual);
            this.tabPageManuals.Controls.Add(this.listBoxManualfiles);
            this.tabPageManuals.Location = new System.Drawing.Point(4, 92);
            this.tabPageManuals.Name = "tabPageManuals";
            this.tabPageManuals.Size = new System.Drawing.Size(908, 504);
            this.tabPageManuals.TabIndex = 5;
            this.tabPageManuals.Text = "Manuals";
            this.tabPageManuals.UseVisualStyleBackColor = true;
            // 
            // buttonManualOpen
            // 
            this.buttonManualOpen.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonManualOpen.Location = new System.Drawing.Point(532, 438);
            this.buttonManualOpen.Name = "buttonManualOpen";
            this.buttonManualOpen.Size = new System.Drawing.Size(300, 40);
            this.buttonManualOpen.TabIndex = 14;
            this.buttonManualOpen.Text = "Open Manual";
            this.buttonManualOpen.UseVisualStyleBackColor = true;
            this.buttonManualOpen.Click += new System.EventHandler(this.buttonManualOpen_Click);
            // 
            // labelManual
            // 
            this.labelManual.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelManual.ForeColor = System.Drawing.Color.Red;
            this.labelManual.Location = new System.Drawing.Point(111, 374);
            this.labelManual.Name = "labelManual";
            this.labelManual.Size = new System.Drawing.Size(696, 61);
            this.labelManual.TabIndex = 13;
            this.labelManual.Text = "Updating manual...";
            this.labelManual.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelManual.Visible = false;
            // 
            // buttonWriteManual
            // 
            this.buttonWriteManual.Enabled = false;
            this.buttonWriteManual.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonWriteManual.Location = new System.Drawing.Point(107, 438);
            this.buttonWriteManual.Name = "buttonWriteManual";
            this.buttonWriteManual.Size = new System.Drawing.Size(300, 40);
            this.buttonWriteManual.TabIndex = 12;
            this.buttonWriteManual.Text = "Manual update";
            this.buttonWriteManual.UseVisualStyleBackColor = true;
            this.buttonWriteManual.Click += new System.EventHandler(this.buttonWriteManual_Click);
            // 
            // labelSelectManual
            // 
            this.labelSelectManual.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSelectManual.Location = new System.Drawing.Point(27, 30);
            this.labelSelectManual.Name = "labelSelectManual";
            this.labelSelectManual.Size = new System.Drawing.Size(500, 40);
            this.labelSelectManual.TabIndex = 11;
            this.labelSelectManual.Text = "Select the manual to download to the VMC:";
            // 
            // listBoxManualfiles
            // 
            this.listBoxManualfiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listBoxManualfiles.FormattingEnabled = true;
            this.listBoxManualfiles.ItemHeight = 29;
            this.listBoxManualfiles.Location = new System.Drawing.Point(107, 75);
            this.listBoxManualfiles.Name = "listBoxManualfiles";
            this.listBoxManualfiles.Size = new System.Drawing.Size(700, 265);
            this.listBoxManualfiles.TabIndex = 10;
            this.listBoxManualfiles.SelectedIndexChanged += new System.EventHandler(this.listBoxManualfiles_SelectedIndexChanged);
            // 
            // buttonStartVMC
            // 
            this.buttonStartVMC.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonStartVMC.Location = new System.Drawing.Point(773, 690);
            this.buttonStartVMC.Name = "buttonStartVMC";
            this.buttonStartVMC.Size = new System.Drawing.Size(186, 40);
            this.buttonStartVMC.TabIndex = 1;
            this.buttonStartVMC.Text = "Start VMC";
            this.buttonStartVMC.UseVisualStyleBackColor = true;
            this.buttonStartVMC.Click += new System.EventHandler(this.buttonStartVMC_Click);
            // 
            // labelBootVersion
            // 
            this.labelBootVersion.AutoSize = true;
            this.labelBootVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelBootVersion.Location = new System.Drawing.Point(23, 21);
            this.labelBootVersion.Name = "labelBootVersion";
            this.labelBootVersion.Size = new System.Drawing.Size(132, 25);
            this.labelBootVersion.TabIndex = 2;
            this.labelBootVersion.Text = "quaradex";
            // 
            // buttonTouch2
            // 
            this.buttonTouch2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonTouch2.Location = new System.Drawing.Point(46, 712);
            this.buttonTouch2.Name = "buttonTouch2";
            this.buttonTouch2.Size = new System.Drawing.Size(177, 40);
            this.buttonTouch2.TabIndex = 3;
            this.buttonTouch2.Text = "Recalibrate touch";
            this.buttonTouch2.UseVisualStyleBackColor = true;
            this.buttonTouch2.Click += new System.EventHandler(this.buttonTouch2_Click);
            // 
            // buttonEnableEWF
            // 
            this.buttonEnableEWF.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonEnableEWF.ForeColor = System.Drawing.Color.DarkRed;
            this.buttonEnableEWF.Location = new System.Drawing.Point(565, 666);
            this.buttonEnableEWF.Name = "buttonEnableEWF";
            this.buttonEnableEWF.Size = new System.Drawing.Size(180, 40);
            this.buttonEnableEWF.TabIndex = 5;
            this.buttonEnableEWF.Text = "Enable readOnly";
            this.buttonEnableEWF.UseVisualStyleBackColor = true;
            this.buttonEnableEWF.Visible = false;
            // 
            // buttonDisableEWF
            // 
            this.buttonDisableEWF.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonDisableEWF.ForeColor = System.Drawing.Color.DarkRed;
            this.buttonDisableEWF.Location = new System.Drawing.Point(565, 712);
            this.buttonDisableEWF.Name = "buttonDisableEWF";
            this.buttonDisableEWF.Size = new System.Drawing.Size(180, 40);
            this.buttonDisableEWF.TabIndex = 6;
            this.buttonDisableEWF.Text = "Disable readOnly";
            this.buttonDisableEWF.UseVisualStyleBackColor = true;
            this.buttonDisableEWF.Visible = false;
            // 
            // buttonRestartOS
            // 
            this.buttonRestartOS.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonRestartOS.Location = new System.Drawing.Point(352, 712);
            this.buttonRestartOS.Name = "buttonRestartOS";
            this.buttonRestartOS.Size = new System.Drawing.Size(180, 40);
            this.buttonRestartOS.TabIndex = 7;
            this.buttonRestartOS.Text = "Restart OS";
            this.buttonRestartOS.UseVisualStyleBackColor = true;
            this.buttonRestartOS.Visible = false;
            // 
            // buttonVideoDriverInstall_V1
            // 
            this.buttonVideoDriverInstall_V1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonVideoDriverInstall_V1.ForeColor = System.Drawing.Color.DarkRed;
            this.buttonVideoDriverInstall_V1.Location = new System.Drawing.Point(892, 132);
            this.buttonVideoDriverInstall_V1.Name = "buttonVideoDriverInstall_V1";
            this.buttonVideoDriverInstall_V1.Size = new System.Drawing.Size(120, 40);
            this.buttonVideoDriverInstall_V1.TabIndex = 9;
            this.buttonVideoDriverInstall_V1.Text = "Video Driver inst/unist - V1";
            this.buttonVideoDriverInstall_V1.UseVisualStyleBackColor = true;
            this.buttonVideoDriverInstall_V1.Visible = false;
            this.buttonVideoDriverInstall_V1.Click += new System.EventHandler(this.buttonVideoDriverInstall_Click);
            // 
            // buttonVideoUtilities
            // 
            this.buttonVideoUtilities.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonVideoUtilities.ForeColor = System.Drawing.Color.DarkRed;
            this.buttonVideoUtilities.Location = new System.Drawing.Point(797, 14);
            this.buttonVideoUtilities.Name = "buttonVideoUtilities";
            this.buttonVideoUtilities.Size = new System.Drawing.Size(78, 40);
            this.buttonVideoUtilities.TabIndex = 10;
            this.buttonVideoUtilities.Text = "Video Utility";
            this.buttonVideoUtilities.UseVisualStyleBackColor = true;
            this.buttonVideoUtilities.Visible = false;
            this.buttonVideoUtilities.Click += new System.EventHandler(this.buttonVideoUtilities_Click);
            // 
            // buttonVideoDriverInstall_V2
            // 
            this.buttonVideoDriverInstall_V2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonVideoDriverInstall_V2.ForeColor = System.Drawing.Color.DarkRed;
            this.buttonVideoDriverInstall_V2.Location = new System.Drawing.Point(892, 178);
            this.buttonVideoDriverInstall_V2.Name = "buttonVideoDriverInstall_V2";
            this.buttonVideoDriverInstall_V2.Size = new System.Drawing.Size(120, 40);
            this.buttonVideoDriverInstall_V2.TabIndex = 11;
            this.buttonVideoDriverInstall_V2.Text = "Video Driver inst/unist - V2";
            this.buttonVideoDriverInstall_V2.UseVisualStyleBackColor = true;
            this.buttonVideoDriverInstall_V2.Visible = false;
            this.buttonVideoDriverInstall_V2.Click += new System.EventHandler(this.buttonVideoDriverInstall_Click);
            // 
            // buttonStartFileExplorer
            // 
            this.buttonStartFileExplorer.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonStartFileExplorer.ForeColor = System.Drawing.Color.DarkRed;
            this.buttonStartFileExplorer.Location = new System.Drawing.Point(721, 14);
            this.buttonStartFileExplorer.Name = "buttonStartFileExplorer";
            this.buttonStartFileExplorer.Size = new System.Drawing.Size(69, 40);
            this.buttonStartFileExplorer.TabIndex = 12;
            this.buttonStartFileExplorer.Text = "File Explorer";
            this.buttonStartFileExplorer.UseVisualStyleBackColor = true;
            this.buttonStartFileExplorer.Visible = false;
            this.buttonStartFileExplorer.Click += new System.EventHandler(this.buttonStartFileExplorer_Click);
            // 
            // buttonPrepareEWF
            // 
            this.buttonPrepareEWF.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonPrepareEWF.ForeColor = System.Drawing.Color.DarkRed;
            this.buttonPrepareEWF.Location = new System.Drawing.Point(352, 666);
            this.buttonPrepareEWF.Name = "buttonPrepareEWF";
            this.buttonPrepareEWF.Size = new System.Drawing.Size(180, 40);
            this.buttonPrepareEWF.TabIndex = 13;
            this.buttonPrepareEWF.Text = "Prepare readOnly";
            this.buttonPrepareEWF.UseVisualStyleBackColor = true;
            this.buttonPrepareEWF.Visible = false;
            // 
            // buttonRestartOnly
            // 
            this.buttonRestartOnly.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonRestartOnly.ForeColor = System.Drawing.Color.DarkRed;
            this.buttonRestartOnly.Location = new System.Drawing.Point(919, 60);
            this.buttonRestartOnly.Name = "buttonRestartOnly";
            this.buttonRestartOnly.Size = new System.Drawing.Size(82, 34);
            this.buttonRestartOnly.TabIndex = 14;
            this.buttonRestartOnly.Text = "Restart";
            this.buttonRestartOnly.UseVisualStyleBackColor = true;
            this.buttonRestartOnly.Visible = false;
            // 
            // buttonTestTouch
            // 
            this.buttonTestTouch.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonTestTouch.Location = new System.Drawing.Point(46, 666);
            this.buttonTestTouch.Name = "buttonTestTouch";
            this.buttonTestTouch.Size = new System.Drawing.Size(177, 40);
            this.buttonTestTouch.TabIndex = 18;
            this.buttonTestTouch.Text = "Test touch";
            this.buttonTestTouch.UseVisualStyleBackColor = true;
            this.buttonTestTouch.Click += new System.EventHandler(this.buttonTestTouch_Click);
            // 
            // btnResetOSLicense
            // 
            this.btnResetOSLicense.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnResetOSLicense.ForeColor = System.Drawing.Color.DarkRed;
            this.btnResetOSLicense.Location = new System.Drawing.Point(881, 14);
            this.btnResetOSLicense.Name = "btnResetOSLicense";
            this.btnResetOSLicense.Size = new System.Drawing.Size(120, 40);
            this.btnResetOSLicense.TabIndex = 19;
            this.btnResetOSLicense.Text = "Reset OS license status";
            this.btnResetOSLicense.UseVisualStyleBackColor = true;
            this.btnResetOSLicense.Click += new System.EventHandler(this.btnResetOSLicense_Click);
            // 
            // Form00Boot
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1024, 768);
            this.ControlBox = false;
            this.Controls.Add(this.btnResetOSLicense);
            this.Controls.Add(this.buttonTestTouch);
            this.Controls.Add(this.buttonRestartOnly);
            this.Controls.Add(this.buttonPrepareEWF);
            this.Controls.Add(this.buttonStartFileExplorer);
            this.Controls.Add(this.buttonVideoDriverInstall_V2);
            this.Controls.Add(this.buttonVideoUtilities);
            this.Controls.Add(this.buttonVideoDriverInstall_V1);
            this.Controls.Add(this.buttonRestartOS);
            this.Controls.Add(this.buttonDisableEWF);
            this.Controls.Add(this.buttonEnableEWF);
            this.Controls.Add(this.buttonTouch2);
            this.Controls.Add(this.labelBootVersion);
            this.Controls.Add(this.buttonStartVMC);
            this.Controls.Add(this.tabControl1);
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form00Boot";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form00Boot_KeyDown);
            this.tabControl1.ResumeLayout(false);
            this.tabPageVMCSettings.ResumeLayout(false);
            this.tabPageFirmwareCPU.ResumeLayout(false);
            this.tabPageGUI.ResumeLayout(false);
            this.tabPageMsg.ResumeLayout(false);
            this.tabPageDA.ResumeLayout(false);
            this.tabPageManuals.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
