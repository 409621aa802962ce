/*
 * Main part of the programming form. It declares the controls, constants, tree index fields and
 * state shared with the timer partial. The constructor adapts the layout to the screen, resets
 * selection adjustments, builds the tree and only then starts a 250 ms timer, whose tick drives
 * all asynchronous operations. The device helpers map a device type to the labels and editor for
 * two selection parameters. handleBtnProgAndFreevend turns the hardware PROG and FREEVEND keys
 * into save-and-restart, closing, calibration runs started as timer tasks, or a forwarded
 * parameter-button press.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace galneTra.Prog
{
    public partial class FormProg01 : FormWithReturnCode
    {
        #region Gestione comandi keyboard & mouse
        /// <summary>
        /// Win32 input injection; the constants below are the standard Win32 mouse-event flags and
        /// virtual-key codes.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, int dwExtraInfo);
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void mouse_event(int dwFlags, int dx, int dy, int cButtons, int dwExtraInfo);
        private const int MOUSEEVENTF_LEFTDOWN = 0x02;
        private const int MOUSEEVENTF_LEFTUP = 0x04;
        private const int MOUSEEVENTF_RIGHTDOWN = 0x08;
        private const int MOUSEEVENTF_RIGHTUP = 0x10;
        private const byte VK_PRIOR = 0x21; //Page Up key
        private const byte VK_NEXT = 0x22; //Pge Down key
        private const byte VK_LEFT = 0x25; //Left Arrow key
        private const byte VK_UP = 0x26; //Up Arrow key
        private const byte VK_RIGHT = 0x27; //Right Arrow key
        private const byte VK_DOWN = 0x28; //Down Arrow key 
        #endregion

        #region Gestione finestra "Please Wait"
        private FormProg01Wait winPleaseWait;
        private int Cursor_X;
        private int Cursor_Y;
        private System.Windows.Forms.Timer myTimer;
        private System.Windows.Forms.Label labelProgTree;
        private System.Windows.Forms.TreeView treeViewProg;
        private System.Windows.Forms.Label labelParamDesc;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.ComboBox paramCombo;
        private System.Windows.Forms.Button paramButton;
        public System.Windows.Forms.NumericUpDown paramNumeric;
        private System.Windows.Forms.PictureBox pictureBoxParamUp;
        private System.Windows.Forms.PictureBox pictureBoxParamDown;
        private System.Windows.Forms.PictureBox pictureBoxGoTop;
        private System.Windows.Forms.PictureBox pictureBoxGoBottom;
        private System.Windows.Forms.TextBox paramString;
        private PictureBox pictureBoxParamDown_x10;
        private PictureBox pictureBoxParamUp_x10;
        private PictureBox pictureBoxParamDown_x100;
        private PictureBox pictureBoxParamUp_x100;
        private PictureBox pictureBox_Cursor_Up;
        private PictureBox pictureBox_Cursor_Down;
        private PictureBox pictureBox_Cursor_Left;
        private PictureBox pictureBox_Cursor_Right;
        private Panel panelSpareUnoEDue;
        private NumericUpDown numericPrezzoSpare2;
        private Label labelPrezzoSpare2;
        private Label labelNumericSpare2;
        private NumericUpDown numericSpare2;
        private NumericUpDown numericPrezzoSpare1;
        private Label labelPrezzoSpare1;
        private Label labelNumericSpare1;
        private NumericUpDown numericSpare1;
        private Label labelUnitaMisura;
        private Label label1;
        private Label label4;
        private Label label3;
        private Label label2;
        private Panel panelHHMMInizioFine;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label10;
        private Label label12;
        private CustomNumericUpDown numericMMStart;
        private CustomNumericUpDown numericHHStart;
        private CustomNumericUpDown numericHHEnd;
        private CustomNumericUpDown numericMMEnd;
        private Button btnPCClose;
        private Button btnPCRestart;
        /// <summary>
        /// The active timed operation; myTimerTick dispatches on its what(), and None means idle.
        /// </summary>
        private FormProg01.TimerTask timerTask = new FormProg01.TimerTask();
        /// <summary>
        /// Progress of a device or free-vend test; the FreeVend and DeviceTest tasks poll it with
        /// test_update on each tick.
        /// </summary>
        private FormProg01.FullMachineTestStatus fms = new FormProg01.FullMachineTestStatus();
        /// <summary>
        /// One element per programming entry, indexed by IndexSelected; capacity is fixed at
        /// ProgElNum (3000).
        /// </summary>
        private ProgEl[] myProgEl = new ProgEl[ProgElNum];
        private System.ComponentModel.IContainer components;
        private int defaultParamComboTop;
        private int defaultParamComboLeft;
        private byte FreeVend_AccLess_FlagCupSize_backup;
        private byte FreeVend_AccLess_FlagSpade_backup;
        private bool FreeVend_AccLess_isTherePreSel_NoCup_backup;
        /// <summary>
        /// Courier New is monospaced, so space-padded text keeps its columns aligned.
        /// </summary>
        private System.Drawing.Font fontFixedSize = new System.Drawing.Font("Courier New", 15f);
        #endregion
        #region Costanti
        /// <summary>
        /// Passed as the fourth runDeviceTest argument when calibrating the hot valve conversion
        /// factor.
        /// </summary>
        private const byte TEMPERATURA_DA_USARE_DURANTE_CALIBRAZIONE_EVHot = 90;
        private const int NUM_EVENTS_TO_DISPLAY = 50;
        private const string INDENTAZIONE_4 = "    ";
        private string debugMessage;
        /// <summary>
        /// Phase of the audit-ticket print task: 0 before the ticket is requested, 1 after.
        /// </summary>
        private byte PrintDAticketStatus;
        /// <summary>
        /// Released by the timer when a task ends or reaches an operator step; some tasks, such as
        /// the integrated calibration, leave it as it is.
        /// </summary>
        public bool OperationActive;
        // the maximum number of elements that can be included in a program are defined here
        private const int ProgElNum = 3000;
        private int pIndex;             /////indice corrente
        private int IndexSelected;      /////indice dell'elemento selezionato
        private eLangCode oldLangCode;
        private ushort oldCurrencySymbol;
        private bool VarigrindPresent;
        private int numTotNodes;
        private bool SaveEnabled;
        private byte myDeviceID;
        //DM96-313
        private byte L0;
        private byte L1;
        private byte L2;
        private byte L3;
        private byte L4; 
        #endregion
        #region Attributi
        private System.Windows.Forms.TreeNode nodeDataAudit;
        /// <summary>
        /// Step counter of the audit download driven by myTimerTick; buildTree resets it to 0.
        /// </summary>
        public int havetoreadDataAudit;
        // DM 100-520
        private bool integratedCalibrationInProgress;
        private bool integratedCalibrationKO;
        #endregion
        #region Indici nodi principali nell'albero di programmazione
        private int TAGINDEX_OPZIONI_AVANZATE;
        private int TAGINDEX_DAYLIGHT_SAVING_ON;
        private int TAGINDEX_DECOUNTER;
        //
        private int TAGINDEX_ORARI_LAVAGGI;
        private int TAGINDEX_ORARI_ENERGYSAVINGS;
        private int TAGINDEX_ORARI_HAPPYHOUR;
        //
        private int TAGINDEX_LOG_LAVAGGI;
        private int TAGINDEX_VARIE;
        private int TAGINDEX_REGISTRAZIONE_GUASTI;
        //
        private int TAGINDEX_INIZIO_SELEZIONI;
        private int TAGINDEX_FINE_SELEZIONI;
        //
        private int TAGINDEX_FCONVP_START;
        private int TAGINDEX_FCONVP_END;
        private int TAGINDEX_FCONVVH_START;
        private int TAGINDEX_FCONVVH_END;
        //
        private int TAGINDEX_MACHINE_UID;
        private int TAGINDEX_DATA_ORA;
        private int TAGINDEX_CALIB_MOTORI;
        private int TAGINDEX_DEVICE_TEST_PARAM1;
        private int TAGINDEX_GRINDER_CALIB_FACTOR1;
        private int TAGINDEX_GRINDER_CALIB_FACTOR2;
        private int TAGINDEX_VARIGRIND_1;
        private int TAGINDEX_VARIGRIND_2;
        private int TAGINDEX_PAYMENT_SYSTEM; 
        //DM 95 520
        private byte NumDecounterItemTree;
        private int TAGINDEX_NUM_CIFRE_DECIMALI;
        private int TAGINDEX_PAYMENT_CURRENCY;
        #endregion
        #region Indici primi node di ciascuna selezione
        private int[] TAGINDEX_INIZIO_SINGOLA_SELEZIONE = new int[64];
        private int[] TAGINDEX_INIZIO_SELEZIONE = new int[64];
        /// <summary>
        /// Both tag ranges start at ProgElNum or above, so these tags never match a valid myProgEl
        /// index (0 to 2999).
        /// </summary>
        private const int TAGINDEX_NODE_SELNAME = 3000;
        private const int TAGINDEX_NODE_SELNAME_MAX = 3500;
        private const int TAGINDEX_NODE_AUDITFIELD = 4000;
        private const int TAGINDEX_NODE_AUDITFIELD_MAX = 4500;
        #endregion
        #region Gestione tipo programmazione
        /// <summary>
        /// PROG_MENU_FULL or PROG_MENU_SHORT; it chooses which tree buildTree builds and whether
        /// PROG saves and restarts or only closes.
        /// </summary>
        private byte ProgrammingType;
        public const byte PROG_MENU_FULL = 0;
        public const byte PROG_MENU_SHORT = 1;
        #endregion
        private int TAGINDEX_FAST_DISPENSING;
        //
        #region Costruttore
        public FormProg01(byte pProgrammingType)
        {
            InitializeComponent();            
            this.SuspendLayout();
            // The left padding shifts the form, and the right padding is subtracted together with
            // it from the screen width.
            if (VMCConfig.isScreen_1050x1680())
            {
                // sul 7" 1050x1680 occorre definire il "padding" attorno alla form
                this.Left = VMCConfig.SCREEN_1050_PADDING_L;
                this.Width = VMCConfig.getScreenW() - this.Left - VMCConfig.SCREEN_1050_PADDING_R;
            }
            TopMost = Globals.isTopMost();
            this.ResumeLayout(true);

            labelParamDesc.ForeColor = Color.Blue;
            ProgrammingType = pProgrammingType;
            // Requests a CPU GETT of type 4 by setting RequestCPUGett to 1, the same request
            // pattern the timer tasks use.
            getVMCCom().CommandCPUGettType = 4;
            getVMCCom().RequestCPUGett = 1;
            labelProgTree.Text = TRANSLATE(eMsgProg.ProgrammingMainTitle);
            getVMCStatus().LastSelectionKeyPressed = 0; // DM 88 520
            // Sugar goes back to its default delta, and the other product deltas are zeroed.
            getVMCStatus().DeltaSug = getVMCStatus().DeltaSugDefault;
            getVMCStatus().DeltaCof = 0;
            getVMCStatus().DeltaCho = 0;
            getVMCStatus().DeltaMil = 0;
            getVMCStatus().DeltaVan = 0;
            getVMCStatus().DeltaPmx = 0; // DM 87 518
            getVMCStatus().DeltaTea = 0; // DM 93 518
            // se c'è spazio in verticale rendiamo l'albero più grande
            int delta = Screen.PrimaryScreen.Bounds.Height - this.Height;
            // With more than 300 px of spare height, the tree grows by the spare height minus 150
            // px and every control below it moves down by the same amount. For example, a 1280 px
            // screen and an 800 px form give 480 - 150 = 330 px. The cursor arrows are shown only
            // in this case.
            if (delta > 300)
            {
                delta -= 150;
                treeViewProg.Height = treeViewProg.Height + delta;
                paramNumeric.Top = paramNumeric.Top + delta;
                paramCombo.Top = paramCombo.Top + delta;
                paramButton.Top = paramButton.Top + delta;
                paramString.Top = paramString.Top + delta;
                labelParamDesc.Top = labelParamDesc.Top + delta;
                pictureBoxGoBottom.Top = pictureBoxGoBottom.Top + delta;
                pictureBoxParamUp.Top = pictureBoxParamUp.Top + delta;
                pictureBoxParamDown.Top = pictureBoxParamDown.Top + delta;
                pictureBoxParamUp_x10.Top = pictureBoxParamUp_x10.Top + delta;
                pictureBoxParamDown_x10.Top = pictureBoxParamDown_x10.Top + delta;
                pictureBoxParamUp_x100.Top = pictureBoxParamUp_x100.Top + delta;
                pictureBoxParamDown_x100.Top = pictureBoxParamDown_x100.Top + delta;
                pictureBox_Cursor_Down.Top = pictureBox_Cursor_Down.Top + delta;
                pictureBox_Cursor_Up.Top = pictureBox_Cursor_Up.Top + delta;
                pictureBox_Cursor_Left.Top = pictureBox_Cursor_Left.Top + delta;
                pictureBox_Cursor_Right.Top = pictureBox_Cursor_Right.Top + delta;
                pictureBox_Cursor_Down.Visible = true;
                pictureBox_Cursor_Up.Visible = true;
                pictureBox_Cursor_Left.Visible = true;
                pictureBox_Cursor_Right.Visible = true;
                this.Height = this.Height + delta;
            }
            // Recorded after the possible shift, so the saved position already includes it.
            defaultParamComboTop = paramCombo.Top; // DM 80 103
            defaultParamComboLeft = paramCombo.Left; // DM 80 103
            // visualizzo il mouse
            Utils.showMouse(true);
            // The tree is built before the timer is created, so no tick can run against a partly
            // built tree or myProgEl.
            buildTree();
            labelParamDesc.Left = treeViewProg.Left;
            // evento in VMC_DataAudit
            getVMCDataAudit().WriteEvent_ProgrammingStart();
            oldLangCode = getVMCDataFile().VMCAdv.langCode;
            oldCurrencySymbol = getVMCDataFile().VMCPay.CurrencySymbol;
            myTimer = new System.Windows.Forms.Timer();
            // All time thresholds in myTimerTick are computed from this interval.
            myTimer.Interval = 250;
            myTimer.Tick += new EventHandler(myTimerTick);
            myTimer.Enabled = true;
        }
        #endregion
        #region Utility
        /// <summary>
        /// Generic message ids are set first and then overridden for espresso, soluble, hot and
        /// cold valve, and hot mixer devices. Every path returns true, so parameter 1 is reported
        /// as present for every device type.
        /// </summary>
        private bool device_hasParam1(byte deviceID, ref eMsgProg msgParamName, ref eMsgProg msgParamDescr)
        {
            msgParamName = eMsgProg.SelIgnParam1;
            msgParamDescr = eMsgProg.SelIgnParam1_Desc;
            switch (getVMCDataFile().getDeviceType(deviceID))
            {
                case eVMCDeviceType.espresso:
                    msgParamName = eMsgProg.SelIgnTempoDiMacina;
                    msgParamDescr = eMsgProg.None;
                    return true;
                case eVMCDeviceType.solubile:
                    msgParamName = eMsgProg.SelIgnTopStop;
                    msgParamDescr = eMsgProg.SelIgnTopStop_Desc;
                    return true;
                case eVMCDeviceType.EVHot:
                case eVMCDeviceType.EVCold:
                case eVMCDeviceType.mixerHot:
                    msgParamName = eMsgProg.SelIgnSpeed;
                    msgParamDescr = eMsgProg.SelIgnSpeed_Desc;
                    return true;
            }
            return true;
        }
        private bool device_hasParam1(byte deviceID)
        {
            eMsgProg e1 = eMsgProg.None;
            eMsgProg e2 = eMsgProg.None;
            return device_hasParam1(deviceID, ref e1, ref e2);
        }
        /// <summary>
        /// Without Variflex there is no parameter 2. Soluble and hot mixer devices have none; hot
        /// valves have one only on the LuceZeroIH model; espresso and cold valves have one; any
        /// other type gets the generic messages and returns true.
        /// </summary>
        private bool device_hasParam2(byte deviceID, ref eMsgProg msgParamName, ref eMsgProg msgParamDescr)
        {
            if (!getVMCDataFile().isThereVariflex)
            {
                return false;
            }
            msgParamName = eMsgProg.SelIgnParam2;
            msgParamDescr = eMsgProg.SelIgnParam2_Desc;
            switch (getVMCDataFile().getDeviceType(deviceID))
            {
                case eVMCDeviceType.espresso:
                    msgParamName = eMsgProg.SelIgnDecompressionePastiglia;
                    msgParamDescr = eMsgProg.None;
                    return true;
                case eVMCDeviceType.solubile:
                case eVMCDeviceType.mixerHot:
                    return false;
                case eVMCDeviceType.EVHot:
                    if (!getVMCDataFile().isVMCModelCode_LuceZeroIH())
                    {
                        return false;
                    }
                    msgParamName = eMsgProg.SelIgnTemperature;
                    msgParamDescr = eMsgProg.SelIgnTemperature_Desc;
                    return true;
                case eVMCDeviceType.EVCold:
                    msgParamName = eMsgProg.SelIgnTemperature;
                    msgParamDescr = eMsgProg.SelIgnTemperature_Desc;
                    return true;
            }
            return true;
        }
        private bool device_hasParam2(byte deviceID)
        {
            eMsgProg e1 = eMsgProg.None;
            eMsgProg e2 = eMsgProg.None;
            return device_hasParam2(deviceID, ref e1, ref e2);
        }
        /// <summary>
        /// When the device has parameter 1, its translated label and description are returned with
        /// a numeric editor; otherwise the "not used" texts are returned with no editor.
        /// </summary>
        private void device_getParam1LabelDescriptionAndAction(byte deviceID, ref string out_label, ref string out_descr, ref ProgEl.eShow out_action)
        {
            eMsgProg l = eMsgProg.None;
            eMsgProg d = eMsgProg.None;
            if (device_hasParam1(deviceID, ref l, ref d))
            {
                out_label = TRANSLATE(l);
                out_descr = TRANSLATE(d);
                out_action = ProgEl.eShow.numericUpDown;
                return;
            }
            out_label = TRANSLATE(eMsgProg.SelIgnParamNotUsed);
            out_descr = TRANSLATE(eMsgProg.SelIgnParamNotUsed_Desc);
            out_action = ProgEl.eShow.none;
        }
        /// <summary>
        /// Same result rule as for parameter 1, but based on device_hasParam2.
        /// </summary>
        private void device_getParam2LabelDescriptionAndAction(byte deviceID, ref string out_label, ref string out_descr, ref ProgEl.eShow out_action)
        {
            eMsgProg l = eMsgProg.None;
            eMsgProg d = eMsgProg.None;
            {
                if (device_hasParam2(deviceID, ref l, ref d))
                {
                    out_label = TRANSLATE(l);
                    out_descr = TRANSLATE(d);
                    out_action = ProgEl.eShow.numericUpDown;
                    return;
                }
                out_label = TRANSLATE(eMsgProg.SelIgnParamNotUsed);
                out_descr = TRANSLATE(eMsgProg.SelIgnParamNotUsed_Desc);
                out_action = ProgEl.eShow.none;
            };
        }
        /// <summary>
        /// The label is "[n]" plus the product name, where n is accNum + 1; for example accNum 0
        /// gives "[1]". A product number of 255 from the lookup yields an empty label.
        /// </summary>
        private string device_getDeviceNodeLabelName(byte deviceID, byte accNum)
        {
            byte myProdottoNum = getVMCDataFile().fromDeviceIDToProdottoNum(deviceID);
            return myProdottoNum == 255 ? "" : "[" + (accNum + 1).ToString() + "]" + getVMCDataFile().getDeviceStringByIndex(myProdottoNum);
        }
        #endregion
        #region Build Tree
        /// <summary>
        /// Rebuilding resets the audit counter to 0, so the audit download starts over the next
        /// time its node is selected.
        /// </summary>
        private void buildTree()
        {
            havetoreadDataAudit = 0;
            this.SuspendLayout();
            treeViewProg.Nodes.Clear();
            if (ProgrammingType == PROG_MENU_FULL)
            {
                BuildProgTree();
            }
            else
            {
                BuildProgTree_Short();
            }
            this.ResumeLayout();
        }
        #endregion
        #region Handle Events
        private void handleBtnProgAndFreevend(eBtnTastierinoInterno tastierinoHW_BtnPressed)
        {
            // In the short menu PROG simply closes. In the full menu it saves, requests a CPU-only
            // reset and ends the selection. It then sets the EndProg task, which closes with a
            // restart once communication is ok or 15 s have passed.
            if (tastierinoHW_BtnPressed == eBtnTastierinoInterno.PROG)
            {
                if (ProgrammingType == PROG_MENU_SHORT)
                {
                    // se ero in menu ridotto esco
                    myTimer.Enabled = false;
                    closeWithRetCode(eFormRetCode.FORCE_SHOW_FORM_PROG);
                }
                else
                {
                    showPleaseWait(500);
                    // The timer stays off while saving so that no tick runs in between, and
                    // Refresh paints the rebooting text before the timer is turned back on.
                    myTimer.Enabled = false;
                    // siamo in menu completo, facciamo il save e usciamo
                    labelProgTree.Text = TRANSLATE(eMsgProg.SavingSettings);
                    labelProgTree.ForeColor = Color.Red;
                    getVMCCom().RequestReset = eResetRequest.ONLY_CPU;
                    buttonSave_Click(null, null);
                    getVMCStatus().EndSelection(false);
                    timerTask.setWhat(FormProg01.TimerTask.eTask.EndProg);
                    getVMCDataAudit().WriteEvent_ProgrammingEnd();
                    labelProgTree.Text = TRANSLATE(eMsgProg.Rebooting);
                    Refresh();
                    myTimer.Enabled = true;
                }
            }
            // freevend
            if (tastierinoHW_BtnPressed == eBtnTastierinoInterno.FREEVEND)
            {
                // Inside the selection range, FREEVEND only forwards to the parameter button for a
                // few keys, and only when the selection number is above 0 and the button is
                // visible. In every other case it does nothing.
                if (IndexSelected >= this.TAGINDEX_INIZIO_SELEZIONI && IndexSelected < TAGINDEX_FINE_SELEZIONI)
                {
                    if (myProgEl[IndexSelected].SelNum > 0)
                    {
                        if (myProgEl[IndexSelected].ParamKey == "VMCSelections_DurationTime")
                        {
                            if (paramButton.Visible)
                                paramButton_Click(null, null);
                            return;
                        }
                        if (myProgEl[IndexSelected].ParamKey == "VMCSelections_SelParam1" || 
                            myProgEl[IndexSelected].ParamKey == "VMCSelections_AddAccensione" || 
                            myProgEl[IndexSelected].ParamKey == "VMCSelections_RemoveAccensione")
                        {
                            if (paramButton.Visible)
                                paramButton_Click(null, null);
                            return;
                        }
                    }
                    return;
                }
                if (myProgEl[IndexSelected].ParamKey == "VMCGen_ConvFactor_Prod")
                {
                    // The device id is parsed from the element's additional parameter; a
                    // non-numeric value throws FormatException.
                    byte deviceID = (byte)int.Parse(myProgEl[IndexSelected].getAdditionalParam1());
                    if (deviceID == 21 || deviceID == 22)
                    {
                        // For devices 21 and 22, nothing is started when fc_presenza_gruppo is
                        // set; only OperationActive is released.
                        if (getVMCStatus().fc_presenza_gruppo)
                        {
                            OperationActive = false;
                            return;
                        }
                    }
                    if (!getVMCStatus().isVMCReady()) 
                    {
                        labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestVmcNotReady);
                        return;
                    }
                    if (!canConversionFactorPBeSet(deviceID))
                        return;

                    ushort qty = 0;
                    byte param1 = 0;
                    // Espresso devices run with param1 = 100 and quantity 0; all other devices run
                    // with quantity 100 and param1 0.
                    if (getVMCDataFile().isIgnition_Espresso(deviceID))
                    {
                        param1 = 100;  // durata di funzionamento macina (in 1/10 di sec) 
                    }
                    else
                    {
                        qty = (ushort)Math.Floor(100.00M);
                    }
                    getVMCCom().runDeviceTest(deviceID, qty, param1, 0);
                    showPleaseWait(1);
                    // The GrinderCalibration task picks up the result after 2500 ms and hides the
                    // wait window shown just above.
                    timerTask.setWhat(FormProg01.TimerTask.eTask.GrinderCalibration);
                    return;
                }
                if (myProgEl[IndexSelected].ParamKey == "VMCGen_ConvFactor_ValveH")
                {
                    if (!getVMCStatus().isVMCReady())
                    {
                        labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestVmcNotReady);
                        return;
                    }
                    // The valve id is 31 plus the element's array index; for example, index 2
                    // gives 33. The speed comes from the additional parameter, and the temperature
                    // is fixed at 90.
                    byte deviceID = (byte)(31 + myProgEl[IndexSelected].ArrayIndex); 
                    eValveSpeed prgVmcValveSpeed = (eValveSpeed)int.Parse(myProgEl[IndexSelected].getAdditionalParam1());
                    ushort qty = (ushort)Math.Floor(100.00M);
                    byte speed = Globals.valveSpeedToInteger(prgVmcValveSpeed);
                    byte temp = TEMPERATURA_DA_USARE_DURANTE_CALIBRAZIONE_EVHot;
                    getVMCCom().runDeviceTest(deviceID, qty, speed, temp);
                    showPleaseWait(1);
                    // This reuses the GrinderCalibration task. Its key matches neither calibration
                    // branch there, so on completion the timer only appends " - OK".
                    timerTask.setWhat(FormProg01.TimerTask.eTask.GrinderCalibration);
                    return;
                }
                if (paramButton.Visible)                     // ENTER ha la priorità sul valore editato
                    paramButton_Click(null, null);
                return;
            }
        }        
        #endregion
    }
}
