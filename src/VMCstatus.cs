/*
 * Keeps the GUI's copy of the vending machine controller state, as sent by the CPU in each status
 * frame, and the GUI-side selection workflow built on it. SetVMCstatus decodes a raw frame into
 * the public fields and reacts to state changes, such as the end of selection warmup and the start
 * and end of descaling. InitializeSel, isSelectionAvailable, EndSelection and the SelectionStatus
 * codes carry a drink request from key press to data audit. CheckAllSelectionAvailability and
 * GestioneErrorLog compare the current fields with their *_old snapshots, to refresh the
 * availability flags and write audit events on changes. Shared state comes through Globals: the
 * data file, the data audit, the communication object and the current form.
 */
namespace galneTra
{
    using galneTra.Prog;
    using System;
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// Holds one controller status snapshot plus the selection, preselection, free-vend and
    /// availability state derived from it. Most fields are public and written by SetVMCstatus on
    /// each frame, so readers always see the latest decoded frame.
    /// </summary>
    public class VMCstatus
{
    /// <summary>
    /// Error text shown to the user: the CPU error code in decimal followed by one character
    /// decoded from the error-type byte; refreshed only while the state is Errore, or from the
    /// espresso group branch.
    /// </summary>
    public string VMCerrorCodeString = "";
    public bool LastSetDateFlag;
    public eVMCState VMCstate;
    public const byte CoverStateOK = 100;
    public const byte TeaBagStateOK = 100;
    public const byte DBstateOK = 0;
    /// <summary>
    /// Sanitary washing status and phase from CPU extended message 83, sub-type 1.
    /// </summary>
    public byte stato_lavaggio_sanitario_cpu;
    public byte stato_lavaggio_sanitario_cpu_phase;
    /// <summary>
    /// Group init and coffee cycle status from extended message 83, sub-types 0 and 2; a
    /// stato_ciclo_caffe value from 1 to 99 makes espresso selections report VMCNotReady.
    /// </summary>
    public byte stato_gruppo_iniz;
    public byte stato_ciclo_caffe;
    /// <summary>
    /// 16-bit value built big-endian from two bytes of extended message 83, sub-type 0.
    /// </summary>
    public int stato_v24;
    public bool fc_presenza_gruppo;
    /// <summary>
    /// SRQ_ItemNum is non-zero while an item request from the CPU is pending; SRQ_ItemNumSet
    /// ignores new requests until SRQ_ItemNumClear resets it.
    /// </summary>
    public ushort SRQ_ItemNumDeny;
    public ushort SRQ_ItemNum;
    public uint SRQ_ItemOpt;
    public DateTime dt;
    public byte VMCErrorCode;
    public byte VMCErrorType;
    /// <summary>
    /// Credit from bytes 5 to 7 of the frame, little-endian, so at most 24 bits.
    /// </summary>
    public uint VMCcredit;
    /// <summary>
    /// Bit mask of the payment devices: 1 coin, 2 bill reader, 4 cashless, 16 RFID, 32 free vend
    /// from the CPU, 128 token.
    /// </summary>
    public byte CreditType;
    /// <summary>
    /// Raw status bits from frame byte 9: bit 0 change possible, bits 1-2 espresso group letter,
    /// bit 3 coin mech off, bit 4 CPU data audit, bit 6 group presence, bit 7 bingo.
    /// </summary>
    public byte StatusFlagByte_A;
    public byte StatusFlagByte_B;
    /// <summary>
    /// True when bit 0 of StatusFlagByte_A is clear; canGiveRest returns its negation.
    /// </summary>
    private bool isRestImpossible;
    public bool isCoinMechOff;
    public bool isDataAuditCPUActive;
    public byte CashlessWithHardcodedPriceList;
    public string GroupEspressCodeString = "";
    public bool isRFIDjugPresent;
    public string CPUVersionModules = "";
    public string VersionModuleCPU = "";
    public string VersionModulePow = "";
    public string VersionModuleEsp = "";
    public string VersionModuleIce = "";
    /// <summary>
    /// SelPriceGPU is the price the GUI computed from its own price lists, set in InitializeSel and
    /// by the credit check.
    /// </summary>
    public ushort SelPriceGPU;
    public ushort SelPriceCPU;
    public bool SelPriceCPUreceived;
    public ushort SelPriceIntroduced;
    public byte selSpare1;
    public byte selSpare2;
    public byte selectionStarted;
    public byte selectionToBeIgnited;
    public ushort selSpare1Price;
    public ushort selSpare2Price;
    public uint LastCreditBeforeDrink;
    public string PaymentSystemMsg = "";
    /// <summary>
    /// Cup dispenser states: 0 means cups are available; any other value makes the matching cup
    /// size unavailable.
    /// </summary>
    public byte DB1State;
    public byte DB2State;
    /// <summary>
    /// Compared with the *StateOK constants: 100 means ready; the tea bag error is logged only
    /// above 100.
    /// </summary>
    public byte CoverState;
    public byte TeaBagState;
    public bool ForceRestartF;
    public byte ForceRestartS;
    public byte ForceRestartC;
    public DateTime ForceRestartDT;
    public byte GroupEspressoCode;
    public byte GroupEspressoType;
    public byte GroupIceCode;
    public byte Sensor1;
    public byte Sensor2;
    public byte Sensor3;
    public byte Sensor4;
    /// <summary>
    /// Frame byte 21 shifted into the high byte, so 0x01 becomes 256; only a single set bit among
    /// its low four is mapped to a key number 9 to 12 in Kpressed.
    /// </summary>
    public ushort Keypad;
    public byte temperatureEsp;
    public byte temperatureCamCaffe;
    public byte temperatureSol;
    /// <summary>
    /// Ice module temperature; isColdUnitReady accepts it when it is at most TemperatureCold plus
    /// 3.
    /// </summary>
    public byte temperatureIce;
    /// <summary>
    /// Snack unit state from frame byte 26; any value other than XtraStatus_Ready resets the snack
    /// selection state on every frame.
    /// </summary>
    public byte XtraStatus;
    public byte PrinterState;
    /// <summary>
    /// CPU request byte from the frame; while a request is running it can be replaced by the
    /// request type stored in the communication object.
    /// </summary>
    public byte TMON_CPU_request;
    public const byte TMON_CPU_request_WRITE_XML = 1;
    public const byte TMON_CPU_request_READ_XML_SINGLE_SEL = 2;
    public const byte TMON_CPU_request_READ_XML_ALL_SEL = 3;
    public byte TMON_CPU_selNum;
    public byte PaymentSystemMsgTime;
    public ulong PaymentCashLess_ID;
    /// <summary>
    /// Raw bytes of the cashless or RFID identifier, copied as 4 or 8 bytes from the extended
    /// message.
    /// </summary>
    public byte[] PaymentCashLess_ID_array = new byte[8];
    public bool RFID_unlockDoor_present;
    public ushort RFID_codeB;
    public byte LastSelectionKeyPressed;
    public byte XtraConnectedNum;
    public byte XtraConnectedMask;
    public const byte XtraStatus_NotConnected = 0;
    public const byte XtraStatus_Ready = 1;
    public const byte XtraStatus_Error = 2;
    public const byte XtraStatus_ProgrammingMaster_A = 3;
    public const byte XtraStatus_ProgrammingMaster_B = 4;
    public const byte XtraStatus_MenuProgramming = 5;
    public byte[] CoinMech_CoinsTypeCashBoxOrTube = new byte[0x10];
    public ushort[] CoinMech_CoinsValue = new ushort[0x10];
    public bool[] CoinMech_Tubes_FullFlag = new bool[0x10];
    public byte[] CoinMech_Tubes_NumCoins = new byte[0x10];
    public uint CoinMech_Tubes_TotalValCoins;
    /// <summary>
    /// Printer states as reported in frame byte 28.
    /// </summary>
    public const byte PrinterStateOffline = 0xff;
    public const byte PrinterStateReady = 160;
    public const byte PrinterStateBusy = 0xb0;
    public const byte PrinterStateNoPaper = 0xa4;
    /// <summary>
    /// Counts SetVMCstatus calls so that the preselection timeout runs on every sixth frame; it
    /// restarts from zero at int.MaxValue instead of overflowing.
    /// </summary>
    private int TimerDemux;
    public byte SelectionPressed;
    public byte SelectionLast;
    public byte SelectionGroup;
    public const byte SelectionGroupSize = 4;
    /// <summary>
    /// Selection workflow step, one of the SelectionStatus* values: 1 after InitializeSel, 3 once
    /// sent to the CPU or after warmup, 4 while dispensing, 0 after EndSelection.
    /// </summary>
    public byte SelectionStatus;
    public const byte SelectionStatusNoSel = 0;
    public const byte SelectionStatusRequestFromUser = 1;
    public const byte SelectionStatusWarmup = 2;
    public const byte SelectionStatusRequestToCPU = 3;
    public const byte SelectionStatusActive = 4;
    public eSelectionMode selectionMode;
    /// <summary>
    /// Set to 1 by isSelectionAvailable when a selection falls back to the other cup size; cleared
    /// by InitializeSel and EndSelection.
    /// </summary>
    public byte EnableCupTX;
    /// <summary>
    /// Sugar deltas run from -3 to +3; the sugar bar on the user form holds the same value shifted
    /// by 3, from 0 to 6.
    /// </summary>
    public const int MinValDelta = -3;
    public const int MaxValDelta = 3;
    public int DeltaSugDefault;
    public int DeltaSug;
    public int DeltaCof;
    public int DeltaCho;
    public int DeltaMil;
    public int DeltaVan;
    public int DeltaPmx;
    public int DeltaTea;
    public DateTime TimeSelStart;
    public DateTime TimeSelEnd;
    /// <summary>
    /// Up to six active preselection numbers, filled from slot 0 upward; 0 marks a free slot.
    /// PreselActiveFlags holds per-slot bits: 32 no cup, 64 or 128 by the delta sign.
    /// </summary>
    public byte[] PreselActive = new byte[6];
    public byte[] PreselActiveFlags = new byte[6];
    public eVMCPaymentTypeUsed paymentTypeUsed;
    public byte DeviceID;
    public ushort DurationTime;
    public byte SelParam1;
    public byte SelParam2;
    public bool TestPaletteON;
    public bool TestCoverON;
    public bool TestTeaBagON;
    /// <summary>
    /// Sensor4 strictly between 0x90 and 160 means the hardware free-vend key is plugged in.
    /// </summary>
    public const byte FreeVendKey_MinValAnalogPlugged = 0x90;
    public const byte FreeVendKey_MaxValAnalogPlugged = 160;
    public bool FreeVendStartEvent_isPresent;
    public DateTime FreeVendStartEvent_DateTimeStart;
    public int FreeVendStartEvent_Nhours;
    /// <summary>
    /// Free vend is active when either the GUI side (key, timed event) or the CPU side (CreditType
    /// bit 32) enables it.
    /// </summary>
    private bool isFreeVend_Active_GPU;
    private bool isFreeVend_Active_CPU;
    public byte Variflex_PastilleHeightLastSel;
    public int Variflex_FactorCalibrationLast;
    public ushort Varigrind_Flow_LastSel;
    public ushort Varigrind_RotationFromCPU_Grinder_A;
    public ushort Varigrind_RotationFromCPU_Grinder_B;
    public const byte NumMaxPreselActive = 6;
    public DateTime PreselTouchTime;
    private DateTime RefillWaterOffTime;
    public byte RefillWaterOffStatus;
    /// <summary>
    /// Key number seen on the previous call to checkTastierinoHW, used to report a key once, on
    /// release.
    /// </summary>
    private byte lastHWKwPressed;
    public byte Kpressed;
    private static Color DEBUGCOL = Color.IndianRed;
    private bool isBingoSelection;
    private bool isCashless1;
    private bool isCashless2;
    private bool isAlwayIdle1;
    private bool isAlwayIdle2;
    public byte cashlessConnected;
    public byte SugarIncrementRequest;
    /// <summary>
    /// One flag per selection, indexed 0-based, for up to 64 selections; the Decounters array is
    /// only ever set false in the shown code, once a device decounter reaches its limit.
    /// </summary>
    public bool[] SelectionsAvailabilityFlags_Decounters = new bool[0x40];
    public bool[] SelectionsAvailabilityFlags = new bool[0x40];
    public byte SugarKeyPlus_MechPressed;
    public byte SugarKeyMinus_MechPressed;
    public bool SelectionsAvailability_isThereOneUnavailable;
    public bool SelectionsAvailability_isChanged;
    /// <summary>
    /// Snapshot of SelectionsAvailabilityFlags from the last check, used to detect changes and
    /// regenerate the JavaScript availability file.
    /// </summary>
    public bool[] SelectionsAvailabilityFlags_old = new bool[0x40];
    public const int NumSecondsTimeoutPresel = 12;
    /// <summary>
    /// Values from the previous GestioneErrorLog run; an audit error is written only when a value
    /// differs from its _old copy and is non-zero.
    /// </summary>
    public byte VMCErrorCode_old;
    public byte VMCErrorType_old;
    public byte DB1State_old;
    public byte DB2State_old;
    public byte CoverState_old;
    public byte TeaBagState_old;
    public byte GroupEspressoCode_old;
    public byte GroupEspressoType_old;
    public byte GroupIceCode_old;
    public bool isDataAuditCPUActive_old;
    public int DT_minute_old;
    /// <summary>
    /// The first GestioneErrorLog call only takes the snapshot, so errors already present at
    /// start-up are not compared against default values.
    /// </summary>
    private bool isFirstRunErrorLog = true;
    /// <summary>
    /// Starts as unknown so that the first state seen counts as a change.
    /// </summary>
    public eVMCState VMCstate_old = eVMCState.unknown;
    public bool isCoinMechOff_SetOnce;
    public bool flagErrorWritten;
    public bool flagVMCready_noError;
    public const byte WashingType_Automatic = 0;
    public const byte WashingType_Manual_Mixer = 1;
    public const byte WashingType_SanitatarioGruppo = 2;
    public const byte WashingType_Manual_Gruppo = 3;
    /// <summary>
    /// Counts Xtra_Handler calls while no snack unit is known, to delay the first query to the CPU.
    /// </summary>
    private int Xtra_Counter_init;
    public byte XtraStatus_old;

    /// <summary>
    /// Starts in the ComError state with cleared selection data; every selection is marked
    /// available, and the _old flags start false, so the first availability check sees a change for
    /// each available selection.
    /// </summary>
    public VMCstatus()
    {
        this.ClearVMCstatusFull();
        this.VersionModuleCPU = "";
        this.VersionModulePow = "";
        this.VersionModuleEsp = "";
        this.VersionModuleIce = "";
        for (int i = 0; i < 0x10; i++)
        {
            this.CoinMech_CoinsTypeCashBoxOrTube[i] = 0;
            this.CoinMech_CoinsValue[i] = 0;
            this.CoinMech_Tubes_FullFlag[i] = false;
            this.CoinMech_Tubes_NumCoins[i] = 0;
        }
        for (int j = 0; j < 0x40; j++)
        {
            this.SelectionsAvailabilityFlags[j] = true;
            this.SelectionsAvailabilityFlags_old[j] = false;
            this.SelectionsAvailabilityFlags_Decounters[j] = true;
        }
    }

    /// <summary>
    /// Resets communication-derived state through ClearVMCstatusCom, then the pressed selection,
    /// its status, all six preselection slots, both prices and status byte B.
    /// </summary>
    public void ClearVMCstatusFull()
    {
        this.ClearVMCstatusCom();
        this.SelectionPressed = 0;
        this.SelectionStatus = 0;
        for (int i = 0; i < NumMaxPreselActive; i++)
        {
            this.PreselActive[i] = 0;
            this.PreselActiveFlags[i] = 0;
        }
        this.SelPriceCPU = 0;
        this.SelPriceGPU = 0;
        this.StatusFlagByte_B = 0;
    }

    // messaggio esteso (eMsgExt) dell'errore VMC in corso: il codice d'errore della CPU
    public int getExtendedMessageIndex()
    {
        return this.VMCErrorCode;
    }

    /// <summary>
    /// Resets the snack selection state and puts the status back to ComError with no credit, so
    /// nothing depending on a ready state proceeds until a new frame arrives.
    /// </summary>
    public void ClearVMCstatusCom()
    {
        Globals.statoSelezioniSnack.reset();
        Globals.DEBUGMSG_UPDATE_LabelSnackSel();
        this.VMCstate = eVMCState.ComError;
        this.VMCerrorCodeString = "";
        this.VMCcredit = 0;
        this.XtraStatus = 0;
        this.CreditType = 0;
        this.isRestImpossible = false;
    }

    /// <summary>
    /// Decodes one CPU status frame by fixed byte offsets: 2 state, 3-4 error, 5-7 credit, 8 credit
    /// type, 9 flags A, 10-15 devices, 16-19 sensors, 20-21 Variflex height and keys, 22-25
    /// temperatures, 26 snack unit, 27 flags B, 28 printer, 29-30 requests, 31 cashless, 32 on an
    /// optional extended message. The buffer must reach every fixed offset. It then handles state
    /// changes and runs the preselection timeout every sixth call. It always returns 0.
    /// </summary>
    public int SetVMCstatus(byte[] RxBufCPU)
    {
        // VMCstate still holds the previous frame's state here because it is assigned further
        // down, so this detects entry into state byte 21 and opens the descaling dialog on the
        // user or programming form.
        if ((RxBufCPU[2] == 21) && (this.VMCstate != eVMCState.DescalingInProgress))
        {
            if (Globals.peekCurrentFormID() == eFormID.user)
            {
                ((Form38LuceY2)Globals.peekCurrentForm()).DescalingStartDialog();
            }
            else if (Globals.peekCurrentFormID() == eFormID.prog)
            {
                ((galneTra.Prog.FormProg01)Globals.peekCurrentForm()).DescalingStartDialog();
            }
        }
        // Leaving state 21: closes the descaling dialog if it is the current form, otherwise only
        // logs.
        if ((this.VMCstate == eVMCState.DescalingInProgress) && (RxBufCPU[2] != 21))
        {
            if (Globals.peekCurrentFormID() == eFormID.descaling)
            {
                galneTra.Prog.FormProg03Descaling descalingForm = (galneTra.Prog.FormProg03Descaling)Globals.peekCurrentForm();
                descalingForm.DebugMessage(string.Format("End descaling dialog {0}", RxBufCPU[2]));
                descalingForm.CloseDialog();
            }
            else if (Globals.peekCurrentFormID() == eFormID.prog)
            {
                ((galneTra.Prog.FormProg01)Globals.peekCurrentForm()).DebugMessage("End descaling dialog");
            }
            this.DebugMessage("End Descaling status message");
        }

        // Kept to compare against the new state after the whole frame is decoded.
        eVMCState previousState = this.VMCstate;
        this.VMCstate = (eVMCState)RxBufCPU[2];
        this.VMCErrorCode = RxBufCPU[3];
        this.VMCErrorType = RxBufCPU[4];
        if (this.VMCstate == eVMCState.Errore)
        {
            // Example: error code 12 with the type byte decoding to a letter gives "12" plus that
            // letter; Trim removes padding if the type byte decodes to whitespace.
            this.VMCerrorCodeString = this.VMCErrorCode.ToString() + Globals.textEnconding.GetString(RxBufCPU, 4, 1);
            this.VMCerrorCodeString = this.VMCerrorCodeString.Trim();
        }
        // Example: bytes 0x10, 0x27, 0x00 give 16 + 39 * 256 = 10000.
        this.VMCcredit = RxBufCPU[5] + (RxBufCPU[6] * 256u) + (RxBufCPU[7] * 65536u);
        this.CreditType = RxBufCPU[8];
        this.StatusFlagByte_A = RxBufCPU[9];
        // Bits of flags byte A; bit 1 and bit 2 are read below as the espresso group letter.
        this.isRestImpossible = (this.StatusFlagByte_A & 1) == 0;
        this.isCoinMechOff = (this.StatusFlagByte_A & 8) != 0;
        this.isDataAuditCPUActive = (this.StatusFlagByte_A & 16) != 0;
        this.isBingoSelection = (this.StatusFlagByte_A & 128) != 0;
        this.fc_presenza_gruppo = (this.StatusFlagByte_A & 64) != 0;
        this.DB1State = RxBufCPU[10];
        this.DB2State = RxBufCPU[11];
        this.CoverState = RxBufCPU[12];
        this.TeaBagState = RxBufCPU[13];
        this.GroupEspressoCode = RxBufCPU[14];
        if (this.GroupEspressoCode != 0)
        {
            // Bits 1-2 of flags byte A choose the group letter: 2 gives A, 4 gives B, 6 gives C;
            // the type is set to 65, 66 or 67, the character codes of those letters. Example: code
            // 9 with bits 0b100 gives "9B".
            switch (RxBufCPU[9] & 6)
            {
                case 2:
                    this.GroupEspressoType = 65;
                    this.GroupEspressCodeString = this.GroupEspressoCode.ToString() + "A";
                    break;

                case 4:
                    this.GroupEspressoType = 66;
                    this.GroupEspressCodeString = this.GroupEspressoCode.ToString() + "B";
                    break;

                case 6:
                    this.GroupEspressoType = 67;
                    this.GroupEspressCodeString = this.GroupEspressoCode.ToString() + "C";
                    break;

                default:
                    this.GroupEspressoType = 0;
                    this.GroupEspressCodeString = this.GroupEspressoCode.ToString();
                    // With no letter bits and no VMC error, the error-type byte is reused as the
                    // group type and its decoded character is appended to both strings; decoding
                    // errors are ignored so the frame keeps being parsed.
                    if (this.VMCstate != eVMCState.Errore)
                    {
                        this.GroupEspressoType = RxBufCPU[4];
                        try
                        {
                            this.VMCerrorCodeString = this.VMCErrorCode.ToString() + Globals.textEnconding.GetString(RxBufCPU, 4, 1);
                            this.GroupEspressCodeString += Globals.textEnconding.GetString(RxBufCPU, 4, 1);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    break;
            }
        }
        else
        {
            // No group error: type and text are cleared so isSelectionAvailable and the error log
            // see a clean group.
            this.GroupEspressoType = 0;
            this.GroupEspressCodeString = "";
        }
        this.GroupIceCode = RxBufCPU[15];
        this.Sensor1 = RxBufCPU[16];
        this.Sensor2 = RxBufCPU[17];
        this.Sensor3 = RxBufCPU[18];
        this.Sensor4 = RxBufCPU[19];
        this.temperatureEsp = RxBufCPU[22];
        this.temperatureCamCaffe = RxBufCPU[23];
        this.temperatureSol = RxBufCPU[24];
        this.temperatureIce = RxBufCPU[25];
        this.XtraStatus = RxBufCPU[26];
        // Snack data is reset whenever the snack unit is not ready, so stale availability is not
        // offered.
        if (this.XtraStatus != XtraStatus_Ready)
        {
            Globals.statoSelezioniSnack.reset();
            Globals.DEBUGMSG_UPDATE_LabelSnackSel();
        }
        this.StatusFlagByte_B = RxBufCPU[27];
        // Bit 0 of flags byte B flags an RFID jug; bit 7 is read by hasCPUReceivedNewPrices.
        this.isRFIDjugPresent = (this.StatusFlagByte_B & 1) == 1;
        this.PrinterState = RxBufCPU[28];
        this.TMON_CPU_request = RxBufCPU[29];
        this.TMON_CPU_selNum = RxBufCPU[30];
        // While a request is running, the timeout count rises by one per frame; at 300 frames 300
        // * 100 * 2 reaches 60000 and the request status goes back to 0.
        if (Globals.getVMCCom().TMON_status != 0)
        {
            Globals.getVMCCom().TMON_timer_timeout++;
            if ((Globals.getVMCCom().TMON_timer_timeout * 100 * 2) >= 60000)
            {
                Globals.getVMCCom().TMON_status = 0;
            }
            // On the first frame of a read request, the CPU request byte is replaced by the stored
            // request type, so readers of TMON_CPU_request see the read request.
            if ((Globals.getVMCCom().TMON_timer_timeout == 1) && ((Globals.getVMCCom().TMON_CPU_request_type == TMON_CPU_request_READ_XML_ALL_SEL) || (Globals.getVMCCom().TMON_CPU_request_type == TMON_CPU_request_READ_XML_SINGLE_SEL)))
            {
                this.TMON_CPU_request = Globals.getVMCCom().TMON_CPU_request_type;
            }
        }
        // The pastille height is taken only while a drink is being prepared; at other times byte
        // 20 is ignored and the last value is kept.
        if (this.VMCstate == eVMCState.PreparazioneBevanda)
        {
            this.Variflex_PastilleHeightLastSel = RxBufCPU[20];
        }
        this.Keypad = (ushort)(256 * RxBufCPU[21]);
        this.Kpressed = 0;
        if (this.Keypad != 0)
        {
            // Looks for the one bit that equals Keypad: 256 gives key 9, 512 key 10, 1024 key 11,
            // 2048 key 12. Any other value, such as two keys at once (768), runs keyNum past 12
            // and leaves Kpressed at 0.
            ushort keyMask = 256;
            byte keyNum = 9;
            while ((keyMask != this.Keypad) && (keyNum <= 12))
            {
                keyNum++;
                keyMask *= 2;
            }
            if (keyNum <= 12)
            {
                this.Kpressed = keyNum;
            }
        }
        // Byte 31 holds cashless 1 and 2 in bits 0-1 and the always-idle flags in bits 2-3; the
        // whole byte is also kept in cashlessConnected.
        this.isCashless1 = (RxBufCPU[31] & 1) != 0;
        this.isCashless2 = (RxBufCPU[31] & 2) != 0;
        this.isAlwayIdle1 = (RxBufCPU[31] & 4) != 0;
        this.isAlwayIdle2 = (RxBufCPU[31] & 8) != 0;
        this.cashlessConnected = RxBufCPU[31];

        // Byte 32 is the extended message type, 0 when absent; after it is read, index points at
        // byte 33.
        byte index = 32;
        if (RxBufCPU[32] != 0)
        {
            byte msgType = RxBufCPU[index++];
            switch (msgType)
            {
                case 67:
                    // Type 67: byte 33 is the identifier length; 4 reads a 32-bit identifier from
                    // byte 34, any other value reads 64 bits.
                    if (RxBufCPU[33] == 4)
                    {
                        this.PaymentCashLess_ID = BitConverter.ToUInt32(RxBufCPU, 34);
                        Array.Copy(RxBufCPU, 34, this.PaymentCashLess_ID_array, 0, 4);
                    }
                    else
                    {
                        this.PaymentCashLess_ID = BitConverter.ToUInt64(RxBufCPU, 34);
                        Array.Copy(RxBufCPU, 34, this.PaymentCashLess_ID_array, 0, 8);
                    }
                    break;

                case 68:
                    // Type 68: three 16-bit little-endian values from bytes 34 to 39: flow of the
                    // last selection and rotations of grinders A and B.
                    this.Varigrind_Flow_LastSel = (ushort)(RxBufCPU[34] + (RxBufCPU[35] * 256));
                    this.Varigrind_RotationFromCPU_Grinder_A = (ushort)(RxBufCPU[36] + (RxBufCPU[37] * 256));
                    this.Varigrind_RotationFromCPU_Grinder_B = (ushort)(RxBufCPU[38] + (RxBufCPU[39] * 256));
                    break;

                case 69:
                    // Type 69: an RFID door-unlock card; 8 identifier bytes from 34, then a 16-bit
                    // little-endian code from bytes 42-43.
                    this.RFID_unlockDoor_present = true;
                    this.PaymentCashLess_ID = BitConverter.ToUInt64(RxBufCPU, 34);
                    Array.Copy(RxBufCPU, 34, this.PaymentCashLess_ID_array, 0, 8);
                    this.RFID_codeB = (ushort)(RxBufCPU[42] + (256 * RxBufCPU[43]));
                    break;

                case 77:
                    this.PaymentSystemMsgTime = RxBufCPU[34];
                    // Type 77: byte 33 is the length including the time byte at 34, so the text is
                    // length minus 1 characters from byte 35.
                    this.PaymentSystemMsg = Globals.textEnconding.GetString(RxBufCPU, 35, RxBufCPU[33] - 1);
                    break;

                case 83:
                    // Type 83: byte 33 is a sub-type and the data starts at byte 34; index
                    // advances over each byte read.
                    byte subType = RxBufCPU[index++];
                    switch (subType)
                    {
                        case 0:
                            this.stato_gruppo_iniz = RxBufCPU[index++];
                            this.stato_ciclo_caffe = RxBufCPU[index++];
                            // Sub-type 0: after the two status bytes comes a data length; more
                            // than 0 means two bytes of stato_v24, more than 2 adds the two device
                            // flags.
                            byte dataLen = RxBufCPU[index++];
                            if (dataLen > 0)
                            {
                                this.stato_v24 = RxBufCPU[index++];
                                // Builds the value big-endian: bytes 0x12, 0x34 give 0x1234.
                                this.stato_v24 = (this.stato_v24 << 8) & 0xff00;
                                this.stato_v24 += RxBufCPU[index++];
                                if (dataLen > 2)
                                {
                                    Globals.NTDevice = RxBufCPU[index++] > 0;
                                    Globals.NTDeviceRun = RxBufCPU[index++] > 0;
                                }
                            }
                            break;

                        case 1:
                            this.stato_lavaggio_sanitario_cpu = RxBufCPU[index++];
                            this.stato_lavaggio_sanitario_cpu_phase = RxBufCPU[index++];
                            break;

                        case 2:
                            this.stato_gruppo_iniz = RxBufCPU[index++];
                            this.stato_ciclo_caffe = RxBufCPU[index++];
                            // Sub-type 2: a length of at least 6 carries a 16-bit item number and
                            // a 32-bit option, both little-endian, passed to SRQ_ItemNumSet, which
                            // keeps any request already pending.
                            if (RxBufCPU[index++] >= 6)
                            {
                                ushort itemNum = (ushort)(RxBufCPU[index] + (RxBufCPU[index + 1] * 256));
                                uint itemOpt = RxBufCPU[index + 2] + (RxBufCPU[index + 3] * 256u) + (RxBufCPU[index + 4] * 65536u) + (RxBufCPU[index + 5] * 16777216u);
                                this.SRQ_ItemNumSet(itemNum, itemOpt);
                            }
                            break;

                        case 3:
                            // Sub-type 3 is used only while descaling; the descaling form parses
                            // the data from index itself.
                            if (this.VMCstate == eVMCState.DescalingInProgress)
                            {
                                if (Globals.peekCurrentFormID() == eFormID.descaling)
                                {
                                    ((galneTra.Prog.FormProg03Descaling)Globals.peekCurrentForm()).ReceiveBufferProcess(RxBufCPU, index);
                                }
                                else if (Globals.peekCurrentFormID() == eFormID.prog)
                                {
                                    // Remaining time from byte 3 as high byte and byte 5 as low
                                    // byte, shown as minutes and seconds: 2 and 30 give 542,
                                    // printed 9:02.
                                    ushort remainingTime = (ushort)((RxBufCPU[3] * 256) + RxBufCPU[5]);
                                    this.DebugMessage(string.Format("DESCALING STATE {0}/{1} msg{2} {3:0}:{4:00} {5}-{6}", RxBufCPU[index], RxBufCPU[index + 1], RxBufCPU[index + 2], remainingTime / 60, remainingTime % 60, RxBufCPU[index + 5], RxBufCPU[index + 6]));
                                }
                            }
                            break;
                    }
                    break;
            }
        }

        if (this.VMCstate != previousState)
        {
            Globals.DEBUGMSG(string.Format("Cambio stato CPU da {0} a {1}", previousState, this.VMCstate), Color.BlueViolet);
            // Leaving warmup: if no selection is pending or the machine is not ready, the warmup
            // is reset and the selection dropped; otherwise the warmup is marked done (3) and the
            // selection goes on to the CPU.
            if (previousState == eVMCState.SelWarmupInProgress)
            {
                Globals.DEBUGMSG("End of Selection warmup");
                if ((this.SelectionPressed == 0) || (this.VMCstate != eVMCState.Disponibile))
                {
                    if (this.VMCstate == eVMCState.Errore)
                    {
                        Globals.DEBUGMSG("Condizione di errore: " + this.VMCerrorCodeString);
                    }
                    this.getVMCDataFile().SelectionWarmupReset();
                    this.SelectionStatus = SelectionStatusNoSel;
                }
                else
                {
                    this.getVMCDataFile().SelectionWarmupState = 3;
                    this.SetSelectionRequestToCPU();
                }
            }
            else if (this.VMCstate == eVMCState.InitialCheck)
            {
                // Entering InitialCheck clears the initial-parameter request flag in the
                // communication object.
                Globals.getVMCCom().bRequestInitialParameter = 0;
            }
        }
        // Wraps to 0 before int.MaxValue so the modulo below never sees an overflowed value.
        if (this.TimerDemux != int.MaxValue)
        {
            this.TimerDemux++;
        }
        else
        {
            this.TimerDemux = 0;
        }
        if ((this.TimerDemux % 6) == 0)
        {
            this.GestioneTimeoutPresel();
        }
        return 0;
    }

    /// <summary>
    /// Sets the previous key to 10 and clears Kpressed, so the next checkTastierinoHW returns
    /// FREEVEND as if the key had just been released.
    /// </summary>
    public void debug_simulaPressioneTastoFREEVEND()
    {
        this.lastHWKwPressed = 10;
        this.Kpressed = 0;
    }

    /// <summary>
    /// Same as above with key 9, giving PROG on the next check.
    /// </summary>
    public void debug_simulaPressioneTastoPROG()
    {
        this.lastHWKwPressed = 9;
        this.Kpressed = 0;
    }

    /// <summary>
    /// Reports a key on release: a button is returned only when no key is pressed now and the
    /// previous call saw 9 (PROG), 10 (FREEVEND) or 11 (TOTCOUNT). Key 12 is never reported. The
    /// current key is stored for the next call, so each release is reported once.
    /// </summary>
    public eBtnTastierinoInterno checkTastierinoHW()
    {
        eBtnTastierinoInterno button = eBtnTastierinoInterno.NONE;
        if (this.Kpressed == 0)
        {
            switch (this.lastHWKwPressed)
            {
                case 9:
                    button = eBtnTastierinoInterno.PROG;
                    break;

                case 10:
                    button = eBtnTastierinoInterno.FREEVEND;
                    break;

                case 11:
                    button = eBtnTastierinoInterno.TOTCOUNT;
                    break;
            }
        }
        this.lastHWKwPressed = this.Kpressed;
        return button;
    }

    public void SetSelectionRequestToCPU()
    {
        this.SelectionStatus = SelectionStatusRequestToCPU;
    }

    public void SetSelectionActive()
    {
        this.SelectionStatus = SelectionStatusActive;
    }

    /// <summary>
    /// A user request counts as pending only once warmup is over, so a request made during warmup
    /// waits for the state change handled in SetVMCstatus.
    /// </summary>
    public bool isSelectionRequestFromUser()
    {
        return (this.SelectionStatus == SelectionStatusRequestFromUser) && (this.VMCstate != eVMCState.SelWarmupInProgress);
    }

    public bool isSelectionRequestToCPU()
    {
        return this.SelectionStatus == SelectionStatusRequestToCPU;
    }

    public bool isSelectionActive()
    {
        return this.SelectionStatus == SelectionStatusActive;
    }

    /// <summary>
    /// Starts a selection for a 1-based SelNum; 0 would index entry -1 and throw. Inactive
    /// selections are denied with code 6. Preselections are denied with 129 and only recorded in a
    /// slot. Menu and normal selections get prices and spares and end in
    /// SelectionStatusRequestFromUser, waiting for isSelectionAvailable and the credit check.
    /// </summary>
    public void InitializeSel(byte SelNum)
    {
        Globals.DEBUGMSG("VMCStatus::InitializeSel(" + SelNum.ToString() + ")", DEBUGCOL);
        this.selectionStarted = this.selSpare1 = this.selSpare2 = 0;
        this.selSpare1Price = this.selSpare2Price = 0;
        this.selectionToBeIgnited = 0;
        this.EnableCupTX = 0;
        // Resets the communication step before a deny command is prepared or a new request starts.
        Globals.getVMCCom().ComStatus = 0;
        switch (this.getVMCDataFile().VMCSelections[SelNum - 1].getSelectionType())
        {
            case eVMCSelectionType.notActive:
                Globals.getVMCCom().PrepareCommandSellRequestDeny(6);
                return;

            case eVMCSelectionType.presel:
            {
                // A preselection is never sent as a sale, so the deny is prepared first and only
                // local state changes below.
                Globals.getVMCCom().PrepareCommandSellRequestDeny(129);
                // Type 29 only raises SugarIncrementRequest from 0 to 1 and uses no slot.
                if (this.getVMCDataFile().VMCSelections[SelNum - 1].PreSelType == 29)
                {
                    if (this.SugarIncrementRequest == 0)
                    {
                        this.SugarIncrementRequest = 1;
                    }
                    return;
                }
                // A preselection already active is not added twice.
                for (byte i = 0; i < NumMaxPreselActive; i++)
                {
                    if (this.PreselActive[i] == SelNum)
                    {
                        return;
                    }
                }
                byte slot = 0;
                for (; slot < NumMaxPreselActive; slot++)
                {
                    if (this.PreselActive[slot] == 0)
                    {
                        break;
                    }
                }
                // All six slots in use: the new preselection is ignored.
                if (slot >= NumMaxPreselActive)
                {
                    return;
                }
                this.PreselActive[slot] = SelNum;
                this.PreselTouchTime = DateTime.Now;
                Globals.form38LuceY2.EnablePresel(SelNum, slot);
                // Type 25 (no cup) ends the current selection first; that call clears noCup
                // through ClearPreselFlag, so noCup must be set after it.
                if (this.getVMCDataFile().VMCSelections[SelNum - 1].PreSelType == 25)
                {
                    this.EndSelection(false);
                    this.getVMCDataFile().noCup = true;
                    this.PreselActiveFlags[slot] |= 32;
                }
                // Type 28 (cup cover) is accepted only when the cover unit reports 100; otherwise
                // its slot is freed again.
                if (this.getVMCDataFile().VMCSelections[SelNum - 1].PreSelType == 28)
                {
                    if (this.CoverState == CoverStateOK)
                    {
                        this.getVMCDataFile().withCupCover = true;
                    }
                    else
                    {
                        this.PreselActive[slot] = 0;
                    }
                }
                // Slot flag 128 for a delta sign of 0, 64 for any other sign.
                if (this.getVMCDataFile().VMCSelections[SelNum - 1].PreSelDeltaSign == 0)
                {
                    this.PreselActiveFlags[slot] |= 128;
                }
                else
                {
                    this.PreselActiveFlags[slot] |= 64;
                }
                return;
            }
        }

        // Menu selection: the price is the menu's own price in the current list, left unchanged
        // when the list is 0xff; the dispensed selection is the menu's SelSpare1, and SelSpare2
        // with Prices[5] becomes spare 1.
        if (this.getVMCDataFile().VMCSelections[SelNum - 1].getSelectionType() == eVMCSelectionType.menu)
        {
            byte menuSel = SelNum;
            byte ignitedSel = this.getVMCDataFile().VMCSelections[SelNum - 1].SelSpare1;
            byte priceList = this.getVMCDataFile().GetPriceListInUse();
            if (priceList != 0xff)
            {
                this.SelPriceGPU = this.getVMCDataFile().GetSelectionPrice(menuSel, priceList);
            }
            Globals.DEBUGMSG(string.Format("VmcStatus::InitializeSel | SEL: {0} | PRICE: {1} | PL: {2}", menuSel, this.SelPriceGPU, priceList));
            this.selSpare1 = this.getVMCDataFile().VMCSelections[menuSel - 1].SelSpare2;
            this.selSpare1Price = this.getVMCDataFile().VMCSelections[menuSel - 1].Prices[5];
            this.selSpare2 = 0;
            this.selSpare2Price = 0;
            this.selectionToBeIgnited = ignitedSel;
            this.selectionMode = eSelectionMode.Menu;
        }
        else
        {
            this.selSpare1 = this.getVMCDataFile().VMCSelections[SelNum - 1].SelSpare1;
            this.selSpare1Price = this.getVMCDataFile().VMCSelections[SelNum - 1].Prices[4];
            this.selSpare2 = this.getVMCDataFile().VMCSelections[SelNum - 1].SelSpare2;
            this.selSpare2Price = this.getVMCDataFile().VMCSelections[SelNum - 1].Prices[5];
            // selectionMode still holds the value from before this call, as it is set to Normal
            // only below; free vend or an RFID jug makes the price 0.
            if ((this.selectionMode == eSelectionMode.FreeVend) || this.isRFIDjugPresent)
            {
                this.SelPriceGPU = 0;
            }
            else
            {
                byte priceList = this.getVMCDataFile().GetPriceListInUse();
                // 0xff means no price list is in use, so the cash/executive/token list is used.
                if (priceList == 0xff)
                {
                    priceList = Globals.getVMCDataFile().VMCPay.PriceListCashExecToken;
                }
                this.SelPriceGPU = this.getVMCDataFile().GetSelectionPrice(SelNum, priceList);
                Globals.DEBUGMSG(string.Format("VmcStatus::InitializeSel | SEL: {0} | PRICE: {1} | PL: {2}", this.selectionToBeIgnited, this.SelPriceGPU, priceList));
            }
            this.selectionToBeIgnited = SelNum;
            this.selectionMode = eSelectionMode.Normal;
        }
        // All three selection numbers refer to the key pressed, while selectionToBeIgnited may be
        // another selection for a menu.
        this.selectionStarted = SelNum;
        this.SelectionPressed = SelNum;
        this.SelectionLast = SelNum;
        this.SelectionStatus = SelectionStatusRequestFromUser;
        try
        {
            // Ignition setup errors are swallowed so the selection still starts.
            this.getVMCDataFile().InitCurrentSelIgnitions(this.selectionToBeIgnited);
        }
        catch (Exception)
        {
        }
        this.TimeSelStart = DateTime.Now;
    }

    public void endSelectionIfStillPending(string debugStr)
    {
    }

    /// <summary>
    /// Ends the current selection: finishes its warmup, clears any pending CPU item request, and
    /// resets the selection fields and preselection options. With performDataAudit the sale is
    /// written to the audit and the preselection slots and cashless identifier are cleared; without
    /// it, as InitializeSel does for the no-cup preselection, the slots are kept.
    /// </summary>
    public void EndSelection(bool performDataAudit)
    {
        Globals.DEBUGMSG("VMCStatus::EndSelection(" + performDataAudit.ToString() + ").\n  Sel num: " + this.selectionStarted.ToString() + "\n  Sel mode: " + this.selectionMode.ToString() + "\n  Sel ignited: " + this.selectionToBeIgnited.ToString() + "\n  Price: " + this.SelPriceGPU.ToString() + "\n  Sel num: " + this.selectionStarted.ToString() + "\n    Spare1: " + this.selSpare1.ToString() + "\n    Spare1 price: " + this.selSpare1Price.ToString() + "\n    Spare2: " + this.selSpare2.ToString() + "\n    Spare2 price: " + this.selSpare2Price.ToString() + "\n", DEBUGCOL);
        this.getVMCDataFile().SelectionWarmupBySelection(this.selectionStarted, true);
        this.TimeSelEnd = DateTime.Now;
        this.SRQ_ItemNumClear();
        if (performDataAudit)
        {
            this.getVMCDataAudit().UpdateDataAudit();
            for (int i = 0; i < NumMaxPreselActive; i++)
            {
                this.PreselActive[i] = 0;
                this.PreselActiveFlags[i] = 0;
            }
            this.PaymentCashLess_ID = 0L;
        }
        this.SelectionPressed = 0;
        this.SelectionStatus = 0;
        this.selectionToBeIgnited = this.selectionStarted = 0;
        this.EnableCupTX = 0;
        this.ClearPreselFlag();
    }

    /// <summary>
    /// Clears the no-cup, no-sugar and cup-cover options in the data file; InitializeSel sets noCup
    /// again after calling EndSelection.
    /// </summary>
    public void ClearPreselFlag()
    {
        this.getVMCDataFile().noCup = false;
        this.getVMCDataFile().noSugar = false;
        this.getVMCDataFile().withCupCover = false;
    }

    private void GestioneRefillWaterOff()
    {
        switch (this.RefillWaterOffStatus)
        {
            case 0:
                if ((this.VMCErrorCode == 6) || (this.GroupEspressoCode == 6))
                {
                    this.RefillWaterOffStatus = 1;
                    this.RefillWaterOffTime = DateTime.Now;
                }
                break;

            case 1:
                if ((DateTime.Now - this.RefillWaterOffTime).Minutes >= 10)
                {
                    this.RefillWaterOffStatus = 2;
                    Globals.getVMCCom().RequestReset = eResetRequest.ONLY_CPU;
                    this.RefillWaterOffTime = DateTime.Now;
                }
                else if ((this.isVMCReady() && (this.GroupEspressoCode != 6)) && (this.VMCErrorCode != 6))
                {
                    this.RefillWaterOffStatus = 0;
                }
                break;

            case 2:
                if ((DateTime.Now - this.RefillWaterOffTime).Seconds >= 13)
                {
                    this.RefillWaterOffStatus = 0;
                    Globals.getVMCCom().requestInitialParameter();
                }
                break;
        }
    }

    /// <summary>
    /// Runs every sixth frame. It acts only while slot 0 holds a preselection and no selection is
    /// pressed. The preselections are dropped when noCup is set and Sensor1 is below the cup
    /// threshold, or when the Seconds component of the time since the last touch exceeds 12.
    /// </summary>
    private void GestioneTimeoutPresel()
    {
        bool flag = false;
        if (0 != this.PreselActive[0])
        {
            if (0 == this.SelectionPressed)
            {
                if (this.getVMCDataFile().noCup && (this.Sensor1 < this.getVMCDataFile().VMCAdv.SensorCupTh))
                {
                    flag = true;
                }
                if (((DateTime.Now - this.PreselTouchTime).Seconds > 12) || flag)
                {
                    this.ClearPreselFlag();
                    Globals.form38LuceY2.DisablePresel();
                    // Slots are filled from the front, so clearing stops at the first empty slot.
                    for (byte index = 0; index < 6; index = (byte)(index + 1))
                    {
                        if (this.PreselActive[index] == 0)
                        {
                            break;
                        }
                        this.PreselActive[index] = 0;
                        this.PreselActiveFlags[index] = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Forwards a message to the programming form when it is the current form; returns false when
    /// no message was shown.
    /// </summary>
    private bool DebugMessage(string message)
    {
        bool flag = true;
        if (Globals.peekCurrentFormID() == eFormID.prog)
        {
            ((galneTra.Prog.FormProg01)Globals.peekCurrentForm()).DebugMessage(message);
        }
        else
        {
            flag = false;
        }
        return flag;
    }

    public bool IsVMCInDescaling()
    {
        return this.VMCstate == eVMCState.DescalingInProgress;
    }

    /// <summary>
    /// Checks one 1-based selection in a fixed order and returns the first failure. The order is
    /// machine state and CPU audit, RFID jug, espresso group, cups, tea bag, cold, FBT, BB
    /// decounters, snack, cup already present, then device decounters. On success it also records
    /// the credit and the payment type used. CheckAllSelectionAvailability passes
    /// callerIsCheckAllSelectionAvailability true to skip the jug check, which it does itself.
    /// </summary>
    public eVMCSelectionAvailError isSelectionAvailable(byte selNum1Based, bool bFailIfCupAlreadyPresent, bool callerIsCheckAllSelectionAvailability = false)
    {
        if (this.VMCstate != eVMCState.Disponibile)
        {
            return eVMCSelectionAvailError.VMCNotReady;
        }
        if (this.isDataAuditCPUActive || Globals.getVMCCom().Flag_isDataAuditFromCpuActive)
        {
            return eVMCSelectionAvailError.VMCNotReady;
        }
        if (selNum1Based == 0)
        {
            return eVMCSelectionAvailError.unknown;
        }
        // With an RFID jug, a multi-portion selection (NumRepJugRFID above 1) needs the jug
        // detected by the cup sensor.
        if (this.isRFIDjugPresent && !callerIsCheckAllSelectionAvailability && (this.getVMCDataFile().VMCSelections[selNum1Based - 1].NumRepJugRFID > 1) && !this.isSensorCupDetecting())
        {
            return eVMCSelectionAvailError.PlaceJug;
        }
        // Bit 1 of the mask means espresso coffee 1, bit 2 coffee 2.
        byte espressoMask = this.getVMCDataFile().isSelectionWithEspress(selNum1Based);
        if (espressoMask != 0)
        {
            // Any group code other than 9 is a failure. Code 9 with type C lacks both coffees;
            // with type A or B it fails only selections using coffee 1 or 2. Example: type 66 and
            // mask 1 passes.
            if (this.GroupEspressoCode != 0)
            {
                if (this.GroupEspressoCode != 9)
                {
                    return eVMCSelectionAvailError.EspressoGroupFailure;
                }
                if (this.GroupEspressoType == 67)
                {
                    return eVMCSelectionAvailError.MissingEspressoCoffee12;
                }
                if ((this.GroupEspressoType == 65) && ((espressoMask & 1) != 0))
                {
                    return eVMCSelectionAvailError.MissingEspressoCoffee1;
                }
                if ((this.GroupEspressoType == 66) && ((espressoMask & 2) != 0))
                {
                    return eVMCSelectionAvailError.MissingEspressoCoffee2;
                }
            }
            else if ((this.stato_ciclo_caffe > 0) && (this.stato_ciclo_caffe < 100))
            {
                return eVMCSelectionAvailError.VMCNotReady;
            }
        }
        if (!this.getVMCDataFile().noCup)
        {
            // Cup size 0 needs the small cup dispenser, 1 the big one, 2 fails only when a no-cup
            // preselection exists. Sizes 3 and 4 try one dispenser and fall back to the other,
            // setting EnableCupTX. With a no-cup preselection configured, an empty dispenser
            // returns UseYourCup instead of the cup error.
            switch (this.getVMCDataFile().VMCSelections[selNum1Based - 1].FlagCupSize)
            {
                case 0:
                    if (this.DB1State != 0)
                    {
                        if (this.getVMCDataFile().isTherePreSel_NoCup)
                        {
                            return eVMCSelectionAvailError.UseYourCup;
                        }
                        return eVMCSelectionAvailError.NoSmallCup;
                    }
                    break;

                case 1:
                    if (this.DB2State != 0)
                    {
                        if (this.getVMCDataFile().isTherePreSel_NoCup)
                        {
                            return eVMCSelectionAvailError.UseYourCup;
                        }
                        return eVMCSelectionAvailError.NoBigCup;
                    }
                    break;

                case 2:
                    if (this.getVMCDataFile().isTherePreSel_NoCup)
                    {
                        return eVMCSelectionAvailError.UseYourCup;
                    }
                    break;

                case 3:
                    if (this.DB1State != 0)
                    {
                        if (this.DB2State != 0)
                        {
                            if (this.getVMCDataFile().isTherePreSel_NoCup)
                            {
                                return eVMCSelectionAvailError.UseYourCup;
                            }
                            return eVMCSelectionAvailError.NoSmallCup;
                        }
                        this.EnableCupTX = 1;
                    }
                    break;

                case 4:
                    if (this.DB2State != 0)
                    {
                        if (this.DB1State != 0)
                        {
                            if (this.getVMCDataFile().isTherePreSel_NoCup)
                            {
                                return eVMCSelectionAvailError.UseYourCup;
                            }
                            return eVMCSelectionAvailError.NoBigCup;
                        }
                        this.EnableCupTX = 1;
                    }
                    break;
            }
        }
        else if (this.getVMCDataFile().isTherePreSel_NoCup)
        {
            bool noCupPreselActive = false;
            for (byte i = 0; i < NumMaxPreselActive; i++)
            {
                if (this.PreselActive[i] == this.getVMCDataFile().isTherePreSel_NoCup_SelNum)
                {
                    noCupPreselActive = true;
                }
            }
            if (!noCupPreselActive)
            {
                return eVMCSelectionAvailError.UseYourCup;
            }
        }
        if (this.getVMCDataFile().isSelectionWithTeaBag(selNum1Based) && (this.TeaBagState != TeaBagStateOK))
        {
            return eVMCSelectionAvailError.TeaBagNotReady;
        }
        // Sets the isSelWith* flags in the data file for this selection; the next four checks read
        // them, so the call must come first.
        this.getVMCDataFile().isSelectionWith_Cold_Fbt_BB(selNum1Based);
        if (this.getVMCDataFile().isSelWithCold && !this.isColdUnitReady())
        {
            return eVMCSelectionAvailError.NoColdDrinks;
        }
        if (this.getVMCDataFile().isSelWithFbt && (this.TeaBagState != TeaBagStateOK))
        {
            return eVMCSelectionAvailError.FBTgroupNotAvail;
        }
        // A decounter limit of 0 disables the check; otherwise the count in the audit reaching the
        // limit empties BB1.
        if (this.getVMCDataFile().isSelWithBB1 && (this.getVMCDataFile().VMCAdv.Decounter[3] != 0) && (this.getVMCDataAudit().DACounter.decounters[3] >= this.getVMCDataFile().VMCAdv.Decounter[3]))
        {
            return eVMCSelectionAvailError.BB1Empty;
        }
        if (this.getVMCDataFile().isSelWithBB2 && (this.getVMCDataFile().VMCAdv.Decounter[4] != 0) && (this.getVMCDataAudit().DACounter.decounters[4] >= this.getVMCDataFile().VMCAdv.Decounter[4]))
        {
            return eVMCSelectionAvailError.BB2Empty;
        }
        byte snackSel1 = 0;
        byte snackSel2 = 0;
        if (this.getVMCDataFile().isSelectionWithSnack(selNum1Based, ref snackSel1, ref snackSel2))
        {
            if (this.XtraStatus != XtraStatus_Ready)
            {
                return eVMCSelectionAvailError.SnackNotReady;
            }
            // Snack selections are letters; 'A' maps to snack 1, so 'C' checks snack 3. Values
            // below 'A' are not checked.
            if ((snackSel1 >= 'A') && !Globals.statoSelezioniSnack.isSelectionAvail(snackSel1 - 'A' + 1))
            {
                return eVMCSelectionAvailError.SnackNotReady;
            }
            if ((snackSel2 >= 'A') && !Globals.statoSelezioniSnack.isSelectionAvail(snackSel2 - 'A' + 1))
            {
                return eVMCSelectionAvailError.SnackNotReady;
            }
        }
        // Only when the caller asks for it: a cup already under the spout blocks the selection
        // unless the user is using their own cup.
        if (bFailIfCupAlreadyPresent && this.isSensorCupDetecting() && !Globals.getVMCDataFile().noCup)
        {
            return eVMCSelectionAvailError.RemoveCup;
        }
        if (!this.SelectionsAvailabilityFlags_Decounters[selNum1Based - 1])
        {
            return eVMCSelectionAvailError.DecountersLimit;
        }
        // Reached only when all checks pass: credit is captured for the sale and audit.
        this.SelPriceIntroduced = (ushort)this.VMCcredit;
        this.LastCreditBeforeDrink = this.VMCcredit;
        // The first matching bit wins: bill reader, cashless, RFID, token, else coin. Example:
        // CreditType 0x06 gives BillReader.
        if ((this.CreditType & 2) != 0)
        {
            this.paymentTypeUsed = eVMCPaymentTypeUsed.BillReader;
        }
        else if ((this.CreditType & 4) != 0)
        {
            this.paymentTypeUsed = eVMCPaymentTypeUsed.Cashless1;
        }
        else if ((this.CreditType & 16) != 0)
        {
            this.paymentTypeUsed = eVMCPaymentTypeUsed.RFID;
        }
        else if ((this.CreditType & 128) != 0)
        {
            this.paymentTypeUsed = eVMCPaymentTypeUsed.Token;
        }
        else
        {
            this.paymentTypeUsed = eVMCPaymentTypeUsed.Coin;
        }
        return eVMCSelectionAvailError.None;
    }

    /// <summary>
    /// Adds the lock-mode and enable checks before the full check; SelectionEnable takes the
    /// 0-based index while the number passed on is 1-based.
    /// </summary>
    public eVMCSelectionAvailError isSelectionAvailableEx(byte selNumNonZeroBased, bool bFailIfCupAlreadyPresent, eLockMode lockMode)
    {
        VMCdataFile dataFile = Globals.getVMCDataFile();
        if (!dataFile.VMC_lockMode.IsGranted(lockMode))
        {
            return eVMCSelectionAvailError.Locked;
        }
        if (!dataFile.SelectionEnable(selNumNonZeroBased - 1))
        {
            return eVMCSelectionAvailError.Disabled;
        }
        return this.isSelectionAvailable(selNumNonZeroBased, bFailIfCupAlreadyPresent, false);
    }

    /// <summary>
    /// True when the helper below returns 0.
    /// </summary>
    public bool isCreditEnough()
    {
        return this.renmenia_bridavik_isCreditEnought() == 0;
    }

    /// <summary>
    /// Returns 0 when the credit is enough and 1 when not. No pressed selection gives 1, executive
    /// price holding gives 0, and a cashless device or RFID jug gives 0. With a price list in use
    /// the price is compared with VMCcredit, a price of 0 always being enough. Cashless 4 or 8 with
    /// credit type 12 and no payment page gives 1.
    /// </summary>
    private byte renmenia_bridavik_isCreditEnought()
    {
        if (this.SelectionPressed == 0)
        {
            return 1;
        }
        if (this.getVMCDataFile().VMCPay.paymentMode == eVMCPaymentMode.ExecutivePriceHolding)
        {
            return 0;
        }
        if ((VMCConfig.getGUIShowPaymentPage() == 0) && (((this.cashlessConnected == 4) || (this.cashlessConnected == 8)) && (this.CreditType == 12)))
        {
            return 1;
        }
        if (!this.isCashlessPresent())
        {
            ushort num;
            byte priceListInUse = this.getVMCDataFile().GetPriceListInUse();
            if (priceListInUse != 0xff)
            {
                this.SelPriceGPU = this.getVMCDataFile().GetSelectionPrice(this.SelectionPressed, priceListInUse);
                if (this.SelPriceGPU == 0)
                {
                    return 0;
                }
                if (this.VMCcredit < this.SelPriceGPU)
                {
                    return 1;
                }
                return 0;
            }
            if (this.isRFIDjugPresent)
            {
                this.SelPriceGPU = 0;
                return 0;
            }
            num = 0;
            if (0 < this.getVMCDataFile().VMCPay.PriceListCashExecToken)
            {
                // PriceListCashExecToken is 1-based, so list 3 reads Prices[2]; 0 reads Prices[0].
                num = Convert.ToUInt16(this.getVMCDataFile().VMCPay.PriceListCashExecToken - 1);
            }
            this.SelPriceGPU = this.getVMCDataFile().VMCSelections[this.SelectionPressed - 1].Prices[num];
            if (this.SelPriceGPU != 0)
            {
                return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Rebuilds SelectionsAvailabilityFlags for every configured selection, at most 64, and
    /// regenerates the JavaScript availability file if any flag differs from the last check. Every
    /// selection is first marked available, then cleared by the first failing rule: lock, inactive,
    /// new prices, RFID jug, isSelectionAvailable, espresso group, tea bag, device decounters, cup
    /// dispensers.
    /// </summary>
    public void CheckAllSelectionAvailability()
    {
        VMCdataFile dataFile = Globals.getVMCDataFile();
        // isMachineLocked is true when IsLocked(eLockMode.UNLOCK) returns false; it then marks
        // every selection unavailable.
        bool isMachineLocked = !dataFile.VMC_lockMode.IsLocked(eLockMode.UNLOCK);
        for (int i = 0; i < dataFile.VMCGen.NumSelections; i++)
        {
            this.SelectionsAvailabilityFlags[i] = true;
        }
        this.SelectionsAvailability_isThereOneUnavailable = false;
        for (int sel = 0; sel < dataFile.VMCGen.NumSelections; sel++)
        {
            eVMCSelectionType selType = dataFile.VMCSelections[sel].getSelectionTypeAndEnable();
            // Bit 7 of flags byte B marks all selections unavailable.
            if (isMachineLocked || (selType == eVMCSelectionType.notActive) || this.hasCPUReceivedNewPrices())
            {
                this.SelectionsAvailabilityFlags[sel] = false;
                this.SelectionsAvailability_isThereOneUnavailable = true;
                continue;
            }
            // Selections of any type other than the enum default keep the available flag set above
            // and skip the checks.
            if (selType != default(eVMCSelectionType))
            {
                continue;
            }
            this.SelectionsAvailabilityFlags[sel] = true;
            // Outside the programming form, an RFID jug restricts the offer to selections with at
            // least two jug portions.
            if (this.isRFIDjugPresent && (Globals.peekCurrentFormID() != eFormID.prog) && (dataFile.VMCSelections[sel].NumRepJugRFID < 2))
            {
                this.SelectionsAvailabilityFlags[sel] = false;
                this.SelectionsAvailability_isThereOneUnavailable = true;
                continue;
            }
            byte selNum = Convert.ToByte(sel + 1);
            if (this.isSelectionAvailable(selNum, false, true) != eVMCSelectionAvailError.None)
            {
                this.SelectionsAvailabilityFlags[sel] = false;
                this.SelectionsAvailability_isThereOneUnavailable = true;
                continue;
            }
            byte espressoMask = this.getVMCDataFile().isSelectionWithEspress(selNum);
            if (espressoMask != 0)
            {
                bool espressoUnavailable = false;
                // Group codes 7 and 8, and code 9 with a missing coffee, block espresso
                // selections.
                if ((this.GroupEspressoCode == 7) || (this.GroupEspressoCode == 8))
                {
                    espressoUnavailable = true;
                }
                else if (this.GroupEspressoCode == 9)
                {
                    if (this.GroupEspressoType == 67)
                    {
                        espressoUnavailable = true;
                    }
                    else if ((this.GroupEspressoType == 65) && ((espressoMask & 1) != 0))
                    {
                        espressoUnavailable = true;
                    }
                    else if ((this.GroupEspressoType == 66) && ((espressoMask & 2) != 0))
                    {
                        espressoUnavailable = true;
                    }
                }
                if (espressoUnavailable)
                {
                    this.SelectionsAvailabilityFlags[sel] = false;
                    this.SelectionsAvailability_isThereOneUnavailable = true;
                    continue;
                }
            }
            if (this.getVMCDataFile().isSelectionWithTeaBag(selNum) && (this.TeaBagState != TeaBagStateOK))
            {
                this.SelectionsAvailabilityFlags[sel] = false;
                this.SelectionsAvailability_isThereOneUnavailable = true;
                continue;
            }
            for (int ignition = 0; ignition < this.getVMCDataFile().VMCSelections[sel].NumAccensioni; ignition++)
            {
                // Devices 21 and 22 share the decounters of devices 1 and 2; the decounter index
                // is 10 + device - 1, so device 3 uses index 12. Devices 21 and above, after the
                // mapping, are not checked. A limit of 0 disables the check.
                byte device = this.getVMCDataFile().VMCSelections[sel].DeviceID[ignition];
                if (device == 21)
                {
                    device = 1;
                }
                else if (device == 22)
                {
                    device = 2;
                }
                if (device < 21)
                {
                    byte decounterIndex = (byte)(10 + device - 1);
                    if ((this.getVMCDataFile().VMCAdv.Decounter[decounterIndex] != 0) && (this.getVMCDataAudit().DACounter.decounters[decounterIndex] >= this.getVMCDataFile().VMCAdv.Decounter[decounterIndex]))
                    {
                        this.SelectionsAvailabilityFlags_Decounters[sel] = false;
                        this.SelectionsAvailabilityFlags[sel] = false;
                        this.SelectionsAvailability_isThereOneUnavailable = true;
                        break;
                    }
                }
            }
            // The cup dispenser check here applies only when no no-cup preselection is configured.
            if (this.getVMCDataFile().isTherePreSel_NoCup_SelNum == 0)
            {
                if (this.getVMCDataFile().VMCSelections[sel].FlagCupSize == 1)
                {
                    if (this.DB2State != 0)
                    {
                        this.SelectionsAvailabilityFlags[sel] = false;
                        this.SelectionsAvailability_isThereOneUnavailable = true;
                    }
                }
                else if ((this.getVMCDataFile().VMCSelections[sel].FlagCupSize == 0) && (this.DB1State != 0))
                {
                    this.SelectionsAvailabilityFlags[sel] = false;
                    this.SelectionsAvailability_isThereOneUnavailable = true;
                }
            }
        }
        // SelectionsAvailability_isChanged is only set true here, not cleared.
        for (int i = 0; i < this.getVMCDataFile().VMCGen.NumSelections; i++)
        {
            if (this.SelectionsAvailabilityFlags[i] != this.SelectionsAvailabilityFlags_old[i])
            {
                this.SelectionsAvailability_isChanged = true;
            }
            this.SelectionsAvailabilityFlags_old[i] = this.SelectionsAvailabilityFlags[i];
        }
        if (this.SelectionsAvailability_isChanged)
        {
            this.getVMCDataFile().GenerateJsFileWithSelAvailability();
        }
    }

    public bool isFreeVendActive()
    {
        return this.isFreeVend_Active_GPU || this.isFreeVend_Active_CPU;
    }

    /// <summary>
    /// Sets bit 2 (value 4) of the CPU command byte once; the guard keeps repeated calls from
    /// logging again.
    /// </summary>
    public void FreeVend_Enable()
    {
        if (!this.isFreeVend_Active_GPU)
        {
            Globals.DEBUGMSG("VMCStatus:FreeVend_Enable()", DEBUGCOL);
            this.isFreeVend_Active_GPU = true;
            Globals.getVMCCom().CPU_status_command_byte_A |= 4;
        }
    }

    public void FreeVend_Disable()
    {
        if (this.isFreeVend_Active_GPU)
        {
            Globals.DEBUGMSG("VMCStatus:FreeVend_Disable()", DEBUGCOL);
            this.isFreeVend_Active_GPU = false;
            // 0xfb clears only bit 2, leaving the other command bits.
            Globals.getVMCCom().CPU_status_command_byte_A &= 0xfb;
        }
    }

    /// <summary>
    /// Clamps the stored level to 6, then maps level 0..6 to delta -3..+3: level 4 gives +1.
    /// </summary>
    public void InitDefaultSugar()
    {
        if (this.getVMCDataFile().VMCAdv.DefaultSugarLevel > 6)
        {
            this.getVMCDataFile().VMCAdv.DefaultSugarLevel = 6;
        }
        this.DeltaSugDefault = this.getVMCDataFile().VMCAdv.DefaultSugarLevel + MinValDelta;
        this.DeltaSug = this.DeltaSugDefault;
    }

    /// <summary>
    /// On success clears the selection numbers and puts the status in the request-to-CPU step with
    /// communication step 4.
    /// </summary>
    public bool SelectionWarmupStart(byte deviceMask, int value)
    {
        bool started = this.getVMCDataFile().SelectionWarmupDirect(deviceMask, value);
        if (started)
        {
            this.selectionStarted = this.selSpare1 = this.selSpare2 = 0;
            this.selSpare1Price = this.selSpare2Price = 0;
            this.selectionToBeIgnited = 0;
            this.SelectionStatus = SelectionStatusRequestToCPU;
            Globals.getVMCCom().ComStatus = 4;
        }
        return started;
    }

    /// <summary>
    /// Runs the periodic GUI-side checks and error log. The first call only saves the snapshot.
    /// Later calls update free vend from the hardware key, the timed event and CreditType bit 32.
    /// In the ready, preparing and error states they log each device error that changed to
    /// non-zero, and on a state change they log initial check end, error end and washing start and
    /// end. The snapshot is saved again at the end.
    /// </summary>
    public void GestioneErrorLog()
    {
        if (this.isFirstRunErrorLog)
        {
            this.isFirstRunErrorLog = false;
            this.SaveCurrentStateForErrorLog();
            return;
        }
        if (this.getVMCDataFile().VMCAdv.FreevendKeyHW != 0)
        {
            if ((this.Sensor4 > FreeVendKey_MinValAnalogPlugged) && (this.Sensor4 < FreeVendKey_MaxValAnalogPlugged))
            {
                this.FreeVend_Enable();
            }
            else
            {
                this.FreeVend_Disable();
            }
        }
        // A timed free-vend event stays on until FreeVendStartEvent_Nhours have passed since its
        // start, then clears itself.
        if (this.FreeVendStartEvent_isPresent)
        {
            if ((DateTime.Now - this.FreeVendStartEvent_DateTimeStart).TotalHours < this.FreeVendStartEvent_Nhours)
            {
                this.FreeVend_Enable();
            }
            else
            {
                this.FreeVendStartEvent_isPresent = false;
                this.FreeVend_Disable();
            }
        }
        this.isFreeVend_Active_CPU = (this.CreditType & 32) != 0;
        switch (this.VMCstate)
        {
            case eVMCState.Disponibile:
            case eVMCState.PreparazioneBevanda:
            case eVMCState.Errore:
                if (this.VMCstate_old != default(eVMCState))
                {
                    // Coming out of the initial check, the old values are set to no-error, so any
                    // device error still present is logged once. With MDB payment, CPU data of
                    // type 3 is requested.
                    if (this.VMCstate_old == eVMCState.InitialCheck)
                    {
                        this.GroupEspressoCode_old = 0;
                        this.GroupIceCode_old = 0;
                        this.TeaBagState_old = TeaBagStateOK;
                        this.CoverState_old = CoverStateOK;
                        this.DB1State_old = 0;
                        this.DB2State_old = 0;
                        if (this.getVMCDataFile().VMCPay.paymentMode == eVMCPaymentMode.MDB)
                        {
                            Globals.getVMCCom().CommandCPUGettType = 3;
                            Globals.getVMCCom().RequestCPUGett = 1;
                        }
                    }
                    if ((this.VMCErrorCode != this.VMCErrorCode_old) && (this.VMCErrorCode != 0))
                    {
                        this.getVMCDataAudit().WriteEvent_Error(VMCdataAudit.ErrorDeviceCode.VMC, this.VMCErrorCode, this.VMCErrorType);
                    }
                    if ((this.GroupEspressoCode != this.GroupEspressoCode_old) && (this.GroupEspressoCode != 0))
                    {
                        this.getVMCDataAudit().WriteEvent_Error(VMCdataAudit.ErrorDeviceCode.EspressoGroup, this.GroupEspressoCode, this.GroupEspressoType);
                        // With auto restart on, espresso group code 8 writes OH.txt in the data
                        // audit directory with "0" and a restart time: 5 minutes ahead when
                        // DisplayDebug is 1, else one hour. An existing file is left untouched.
                        if ((this.GroupEspressoCode == 8) && (this.getVMCDataFile().VMCxxx.AutoRestart != 0))
                        {
                            string path = Globals.getDirectories().dataAuditDirectoryPath + @"/OH.txt";
                            if (!File.Exists(path))
                            {
                                using (StreamWriter writer = File.CreateText(path))
                                {
                                    DateTime restartTime;
                                    if (this.getVMCDataFile().VMCxxx.DisplayDebug == 1)
                                    {
                                        restartTime = DateTime.Now.AddMinutes(5.0);
                                    }
                                    else
                                    {
                                        restartTime = DateTime.Now.AddHours(1.0);
                                    }
                                    writer.WriteLine("0");
                                    writer.WriteLine(restartTime.ToString());
                                    writer.Flush();
                                    writer.Close();
                                }
                            }
                        }
                    }
                    // Ice errors are logged only when cold selections exist and an ice module
                    // version is known (non-empty and not starting with a zero character).
                    if (this.getVMCDataFile().isThereSel_Cold && (this.GroupIceCode != this.GroupIceCode_old) && (this.GroupIceCode != 0) && (this.VersionModuleIce.Length > 0) && (this.VersionModuleIce[0] != 0))
                    {
                        this.getVMCDataAudit().WriteEvent_Error(VMCdataAudit.ErrorDeviceCode.IceModule, this.GroupIceCode, 32);
                    }
                    if ((this.DB1State != this.DB1State_old) && (this.DB1State != 0))
                    {
                        this.getVMCDataAudit().WriteEvent_Error(VMCdataAudit.ErrorDeviceCode.DB1, this.DB1State, 32);
                    }
                    if ((this.DB2State != this.DB2State_old) && (this.DB2State != 0) && this.getVMCDataFile().isThereSel_BigCup)
                    {
                        this.getVMCDataAudit().WriteEvent_Error(VMCdataAudit.ErrorDeviceCode.DB2, this.DB2State, 32);
                    }
                    if ((this.TeaBagState != this.TeaBagState_old) && (this.TeaBagState > TeaBagStateOK))
                    {
                        this.getVMCDataAudit().WriteEvent_Error(VMCdataAudit.ErrorDeviceCode.TeaBag, this.TeaBagState, 32);
                    }
                    // The coin mechanism off event is written once, as isCoinMechOff_SetOnce is
                    // not reset in the shown code.
                    if (this.isCoinMechOff && !this.isCoinMechOff_SetOnce)
                    {
                        this.getVMCDataAudit().WriteEvent_Error(VMCdataAudit.ErrorDeviceCode.VMC, 80, 32);
                        this.isCoinMechOff_SetOnce = true;
                    }
                }
                break;
        }
        if (this.VMCstate != this.VMCstate_old)
        {
            if ((this.VMCstate == eVMCState.Disponibile) && (this.VMCstate_old == eVMCState.InitialCheck))
            {
                this.getVMCDataAudit().WriteEvent_InitialCheckEnd();
            }
            if ((this.VMCstate == eVMCState.Disponibile) && (this.VMCstate_old == eVMCState.Errore))
            {
                this.getVMCDataAudit().WriteEvent_ErrorEnd();
            }
            if (this.VMCstate == eVMCState.LavaggioManualeMixer)
            {
                this.getVMCDataAudit().WriteEvent_WashingStart(WashingType_Manual_Mixer);
            }
            if (this.VMCstate == eVMCState.LavaggioManualeGruppo)
            {
                this.getVMCDataAudit().WriteEvent_WashingStart(WashingType_Manual_Gruppo);
            }
            if (this.VMCstate == eVMCState.LavaggioAuto)
            {
                this.getVMCDataAudit().WriteEvent_WashingStart(WashingType_Automatic);
            }
            if (this.VMCstate == eVMCState.LavaggioSanitario)
            {
                this.getVMCDataAudit().WriteEvent_WashingStart(WashingType_SanitatarioGruppo);
            }
            // Leaving any of the four washing states ends the washing event; a direct switch
            // between two of them writes an end followed by a start.
            if ((this.VMCstate_old == eVMCState.LavaggioManualeMixer) || (this.VMCstate_old == eVMCState.LavaggioManualeGruppo) || (this.VMCstate_old == eVMCState.LavaggioAuto) || (this.VMCstate_old == eVMCState.LavaggioSanitario))
            {
                this.getVMCDataAudit().WriteEvent_WashingEnd();
            }
        }
        this.SaveCurrentStateForErrorLog();
    }

    /// <summary>
    /// Copies the current values into the _old fields. It also runs the happy hour check once each
    /// time the clock minute changes.
    /// </summary>
    private void SaveCurrentStateForErrorLog()
    {
        this.VMCstate_old = this.VMCstate;
        this.VMCErrorCode_old = this.VMCErrorCode;
        this.VMCErrorType_old = this.VMCErrorType;
        this.DB1State_old = this.DB1State;
        this.DB2State_old = this.DB2State;
        this.CoverState_old = this.CoverState;
        this.TeaBagState_old = this.TeaBagState;
        this.GroupEspressoCode_old = this.GroupEspressoCode;
        this.GroupEspressoType_old = this.GroupEspressoType;
        this.GroupIceCode_old = this.GroupIceCode;
        this.isDataAuditCPUActive_old = this.isDataAuditCPUActive;
        int minute = DateTime.Now.Minute;
        if (minute != this.DT_minute_old)
        {
            this.getVMCDataFile().isNowWithinHappyHourFunction();
        }
        this.DT_minute_old = minute;
    }

    public bool canGiveRest()
    {
        return !this.isRestImpossible;
    }

    public bool isVMCReady()
    {
        return this.VMCstate == eVMCState.Disponibile;
    }

    public bool isSensorPersonEnabled()
    {
        return this.getVMCDataFile().VMCAdv.SensorPersonTh != 0;
    }

    /// <summary>
    /// A threshold of 0 disables the sensor; otherwise Sensor2 at or above it counts as a person.
    /// </summary>
    public bool isSensorPersonDetecting()
    {
        if (this.getVMCDataFile().VMCAdv.SensorPersonTh == 0)
        {
            return false;
        }
        return this.Sensor2 >= this.getVMCDataFile().VMCAdv.SensorPersonTh;
    }

    public bool isSensorCupEnabled()
    {
        return this.getVMCDataFile().VMCAdv.SensorCupTh != 0;
    }

    /// <summary>
    /// Cup detected when the threshold is non-zero and Sensor1 is at least the threshold.
    /// </summary>
    public bool isSensorCupDetecting()
    {
        if ((this.getVMCDataFile().VMCAdv.SensorCupTh == 0) || (this.Sensor1 < this.getVMCDataFile().VMCAdv.SensorCupTh))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Example: ice 8 with TemperatureCold 5 gives 5 &lt;= 5, so ready; ice 9 is not.
    /// </summary>
    public bool isColdUnitReady()
    {
        return (this.temperatureIce - 3) <= this.getVMCDataFile().VMCAdv.TemperatureCold;
    }

    public bool isCashlessPresent()
    {
        return (this.CreditType & 4) != 0;
    }

    public bool isCashlessOrTokenPresent()
    {
        return ((this.CreditType & 4) != 0) || ((this.CreditType & 128) != 0);
    }

    public bool isCashlessOrRFIDPresent()
    {
        return ((this.CreditType & 4) != 0) || ((this.CreditType & 16) != 0);
    }

    public bool isRFIDPresent()
    {
        return (this.CreditType & 16) != 0;
    }

    public bool isCoinPresent()
    {
        return (this.CreditType & 1) != 0;
    }

    public bool isCashless1Present()
    {
        return this.isCashless1;
    }

    public bool isCashless2Present()
    {
        return this.isCashless2;
    }

    public bool isExecutivePresent()
    {
        return (this.getVMCDataFile().VMCPay.paymentMode == eVMCPaymentMode.ExecutivePriceHolding) || (this.getVMCDataFile().VMCPay.paymentMode == eVMCPaymentMode.ExecutiveNormal);
    }

    public bool isBillReaderPresent()
    {
        return (this.CreditType & 2) != 0;
    }

    /// <summary>
    /// Both bits 2 and 3 must be set: a CreditType of 12 counts, 4 alone does not.
    /// </summary>
    public bool isAIDevPresent()
    {
        return (this.CreditType & 12) == 12;
    }

    public bool isTokenPresent()
    {
        return (this.CreditType & 128) != 0;
    }

    public bool isAlwaysIdle1Present()
    {
        return this.isAlwayIdle1;
    }

    public bool isAlwaysIdle2Present()
    {
        return this.isAlwayIdle2;
    }

    public ushort SRQ_ItemNumCheck()
    {
        return this.SRQ_ItemNum;
    }

    public void SRQ_ItemNumClear()
    {
        this.SRQ_ItemNum = 0;
        this.SRQ_ItemNumDeny = 0;
    }

    /// <summary>
    /// Returns the deny code only while an item is pending; otherwise 0.
    /// </summary>
    public ushort SRQ_ItemNumDenyCheck()
    {
        if ((this.SRQ_ItemNum != 0) && (this.SRQ_ItemNumDeny != 0))
        {
            return this.SRQ_ItemNumDeny;
        }
        return 0;
    }

    public ushort SRQ_ItemNumDenyGet()
    {
        return this.SRQ_ItemNumDeny;
    }

    public ushort SRQ_ItemNumGet()
    {
        return this.SRQ_ItemNum;
    }

    /// <summary>
    /// The first request wins: while SRQ_ItemNum is non-zero later requests are dropped, until
    /// SRQ_ItemNumClear (called by EndSelection). Accepting one also applies its sugar level.
    /// </summary>
    public void SRQ_ItemNumSet(ushort num, uint opt)
    {
        if (this.SRQ_ItemNum == 0)
        {
            this.SRQ_ItemNum = num;
            this.SRQ_ItemOpt = opt;
            this.SRQ_ItemNumDeny = 0;
            this.SRQ_ItemOptSetSugar();
        }
    }

    /// <summary>
    /// Bits 2-4 of the option hold the sugar level: 0 means the default, n from 1 to 7 puts the bar
    /// at n - 1 and the delta at n - 4. Example: option 0x0C gives n = 3, bar 2, delta -1.
    /// </summary>
    public void SRQ_ItemOptSetSugar()
    {
        int num = (int)this.SRQ_ItemOptGet();
        num = (num >> 2) & 7;
        switch (num)
        {
            case 0:
                this.DeltaSug = this.DeltaSugDefault;
                // The bar holds the delta shifted by 3, so a default delta of 0 shows as 3.
                Globals.form38LuceY2.SugarBar.Value = this.DeltaSugDefault - MinValDelta;
                break;

            default:
                Globals.form38LuceY2.SugarBar.Value = num - 1;
                this.DeltaSug = Globals.form38LuceY2.SugarBar.Value + MinValDelta;
                break;
        }
        // Tells the user form the sugar level changed and restarts its counter.
        Globals.form38LuceY2.sugarChangedFlag = true;
        Globals.form38LuceY2.sugarChangedCounter = 0;
    }

    /// <summary>
    /// The option is meaningful only while an item is pending; otherwise 0 is returned.
    /// </summary>
    public uint SRQ_ItemOptGet()
    {
        if (this.SRQ_ItemNumGet() != 0)
        {
            return this.SRQ_ItemOpt;
        }
        return 0x00000000;
    }

    private VMCdataAudit getVMCDataAudit()
    {
        return Globals.getVMCDataAudit();
    }

    private VMCdataFile getVMCDataFile()
    {
        return Globals.getVMCDataFile();
    }

    /// <summary>
    /// Maps the controller state to its status message; Errore shows Off, and ComError or any state
    /// not listed shows ComErr.
    /// </summary>
    public eMsgSta GetVMCStatusMessage()
    {
        switch (this.VMCstate)
        {
            case eVMCState.Disponibile:
                return eMsgSta.Ready;

            case eVMCState.PreparazioneBevanda:
                return eMsgSta.PrepDrinkStatus;

            case eVMCState.Programmazione:
                return eMsgSta.Prog;

            case eVMCState.InitialCheck:
                return eMsgSta.InitialCheck;

            case eVMCState.Errore:
                return eMsgSta.Off;

            case eVMCState.LavaggioManualeMixer:
                return eMsgSta.WashManualMixer;

            case eVMCState.LavaggioManualeGruppo:
                return eMsgSta.WashManualGruppo;

            case eVMCState.LavaggioAuto:
                return eMsgSta.WashAuto;

            case eVMCState.RicaricaAcqua:
                return eMsgSta.RefillWater;

            case eVMCState.AttesaTemperatura:
                return eMsgSta.WaitTemperature;

            case eVMCState.LoadCPUFirmware:
                return eMsgSta.LoadCPUFirmware;

            case eVMCState.FirstInstall:
                return eMsgSta.FirstInstall;

            case eVMCState.Uninstall:
                return eMsgSta.Uninstall;

            case eVMCState.FirstInstallOK:
                return eMsgSta.FirstInstallOK;

            case eVMCState.UninstallOK:
                return eMsgSta.UninstallOK;

            case eVMCState.EnergySaving:
                return eMsgSta.EnergySaving;

            case eVMCState.LavaggioSanitario:
                return eMsgSta.LavaggioSanitario;

            case eVMCState.DataAuditInProgress:
                return eMsgSta.DataAuditInProgress;

            case eVMCState.CheckPaymentsInProgress:
                return eMsgSta.CheckPaymentsInProgress;

            case eVMCState.WaitReboot:
                return eMsgSta.WaitReboot;

            case eVMCState.SelWarmupInProgress:
                return eMsgSta.SelWarmupInProgress;
        }
        return eMsgSta.ComErr;
    }

    /// <summary>
    /// A bingo selection counts only when the payment type used is not the bill reader.
    /// </summary>
    public bool IsBingoSelection()
    {
        bool result = false;
        if (this.paymentTypeUsed != eVMCPaymentTypeUsed.BillReader)
        {
            result = this.isBingoSelection;
        }
        return result;
    }

    public bool hasCPUReceivedNewPrices()
    {
        return (this.StatusFlagByte_B & 128) != 0;
    }

    /// <summary>
    /// While no snack unit is known, counts calls. Past 10 calls, with no CPU request pending, it
    /// asks the CPU for data type 12 and sets XtraConnectedNum to 1 so this happens once. When
    /// XtraStatus changes to 3 it shows and raises buttonXtra near the bottom of the form.
    /// </summary>
    public void Xtra_Handler(Form38LuceY2 myUserForm)
    {
        if (this.XtraConnectedNum == 0)
        {
            this.Xtra_Counter_init++;
            if ((this.Xtra_Counter_init > 10) && (Globals.getVMCCom().RequestCPUGett != 1))
            {
                this.Xtra_Counter_init = 0;
                this.XtraConnectedNum = 1;
                Globals.getVMCCom().CommandCPUGettType = 12;
                Globals.getVMCCom().RequestCPUGett = 1;
            }
        }
        if ((this.XtraStatus != this.XtraStatus_old) && (this.XtraStatus == 3))
        {
            myUserForm.buttonXtra.Location = new Point(myUserForm.Width / 3, myUserForm.Height - 300);
            myUserForm.buttonXtra.Enabled = true;
            myUserForm.buttonXtra.Visible = true;
            myUserForm.buttonXtra.BringToFront();
        }
        this.XtraStatus_old = this.XtraStatus;
    }

    /// <summary>
    /// Turns an availability error into user text; most come from the locale, while FBT, BB,
    /// disabled, locked and snack errors use fixed English text. Values not listed give "unknown
    /// error".
    /// </summary>
    public string translateSelectionAvailError(eVMCSelectionAvailError i)
    {
        switch (i)
        {
            case eVMCSelectionAvailError.None:
                return "";

            case eVMCSelectionAvailError.VMCNotReady:
                return this.TRANSLATE(eMsgUsr.SelNotAvailable_VendingMachineNotReady);

            case eVMCSelectionAvailError.MissingEspressoCoffee12:
                return (this.TRANSLATE(eMsgUsr.SelNotAvailable_MissingEspressoCoffee) + " (1 & 2)");

            case eVMCSelectionAvailError.MissingEspressoCoffee1:
                return (this.TRANSLATE(eMsgUsr.SelNotAvailable_MissingEspressoCoffee) + " (1)");

            case eVMCSelectionAvailError.MissingEspressoCoffee2:
                return (this.TRANSLATE(eMsgUsr.SelNotAvailable_MissingEspressoCoffee) + " (2)");

            case eVMCSelectionAvailError.EspressoGroupFailure:
                // Appends the group code text built in SetVMCstatus, such as "(9B)".
                return (this.TRANSLATE(eMsgUsr.SelNotAvailable_EspressoGroupFailure) + string.Format(" ({0})", this.GroupEspressCodeString));

            case eVMCSelectionAvailError.NoSmallCup:
                return this.TRANSLATE(eMsgUsr.SelNotAvailable_NoSmallCup);

            case eVMCSelectionAvailError.NoBigCup:
                return this.TRANSLATE(eMsgUsr.SelNotAvailable_NoBigCup);

            case eVMCSelectionAvailError.TeaBagNotReady:
                return this.TRANSLATE(eMsgProg.DeviceTestTeaBagNotReady);

            case eVMCSelectionAvailError.RemoveCup:
                return this.TRANSLATE(eMsgUsr.SelNotAvailable_RemoveCup);

            case eVMCSelectionAvailError.NoColdDrinks:
                return this.TRANSLATE(eMsgUsr.SelNotAvailable_NoColdDrinks);

            case eVMCSelectionAvailError.UseYourCup:
                return this.TRANSLATE(eMsgUsr.SelNotAvailable_UseYourCup);

            case eVMCSelectionAvailError.FBTgroupNotAvail:
                return ("FBT group not available - " + this.TeaBagState.ToString());

            case eVMCSelectionAvailError.BB1Empty:
                return "BB1 empty";

            case eVMCSelectionAvailError.BB2Empty:
                return "BB2 empty";

            case eVMCSelectionAvailError.Disabled:
                return "Selection disabled";

            case eVMCSelectionAvailError.Locked:
                return "Vending machine is locked";

            case eVMCSelectionAvailError.PlaceJug:
                return this.TRANSLATE(eMsgUsr.SelNotAvailable_PlaceJug);

            case eVMCSelectionAvailError.SnackNotReady:
                return "Snack not ready";

            case eVMCSelectionAvailError.DecountersLimit:
                return this.TRANSLATE(eMsgUsr.SelNotAvailable_DecountersLimit);
        }
        return "unknown error";
    }

    /// <summary>
    /// Assigns 1 to the whole CPU command byte, so every other bit, including the free-vend bit 2
    /// from FreeVend_Enable, is cleared too; the unlock is also written to the data audit.
    /// </summary>
    public void UnlockDoor()
    {
        Globals.getVMCCom().CPU_status_command_byte_A = 1;
        this.getVMCDataAudit().WriteEvent_UnlockDoor();
    }

    private string TRANSLATE(eMsgUsr i)
    {
        return Globals.getLocale().msg(i);
    }

    private string TRANSLATE(eMsgUsr i, object p1)
    {
        return Globals.getLocale().msg(i, p1);
    }

    private string TRANSLATE(eMsgProg i)
    {
        return Globals.getLocale().msg(i);
    }

    private string TRANSLATE(eMsgSta i)
    {
        return Globals.getLocale().msg(i);
    }
}
}
