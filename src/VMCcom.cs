/*
 * Drives the serial link to the machine's CPU board, plus a second serial port for a key and touch
 * board. A 100 ms WinForms timer tick paces all of it: while the CPU channel is free,
 * GestioneCommCPU picks at most one pending request in a fixed priority order and builds a frame
 * in TxBufCPU, then GestioneTxRxCPU writes it, and later ticks collect the reply byte by byte
 * until InterpretaRispostaCPU dispatches on CommandCPUType. Each outgoing frame is '#', a command
 * byte, a total-length byte and a trailing byte-sum checksum; each reply starts with 0x2A and
 * carries its own length in byte 1. Other code queues work by setting public request fields such
 * as RequestCPUGett, RequestPrinter, RequestReset and RequestDescaling, which the tick consumes.
 * The initial-parameter chain and the price download instead chain commands inside the reply
 * handler or send and wait synchronously. Shared machine state lives in the status, data-file and
 * audit objects reached through Globals.
 */
using System;
using System.Text;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Drawing;

namespace galneTra
{
    /// <summary>
    /// A single instance owns the CPU port, the touch port and the tick timer, and its public
    /// request fields are how the rest of the program queues work for the next free tick.
    /// </summary>
    public class VMCcom {
        /// <summary>
        /// Form ID last reported to the CPU in an F frame. It starts at default(eFormID), so the
        /// first tick with any other current form sends one.
        /// </summary>
        private eFormID OldForm;

        /// <summary>
        /// Reply deadline in ms for most commands. G frames scale it by 50 (50 s), printer frames
        /// use a fixed 2000 ms, and the synchronous price download waits this long for each list.
        /// </summary>
        const long TIMEOUT_RICEZIONE_CPU_MSec = 1000;

        /// <summary>
        /// Sub-command byte that prepareCommandZ puts at index 3 of a Z frame. Replies echo it at
        /// index 2, which is how value 1 (snack availability) and value 2 (price list) answers are
        /// told apart.
        /// </summary>
        public enum eZCommand {
            z0x01_snackGetSelAvailability = 1,
            z0x02_askPricesToCPU = 2,
            z0x03_additionalInitParam = 3,
        }
        // -------------------------------
        byte RequestInitialParameterCNT;
        /// <summary>
        /// Progress of the initial-parameter chain: 0 idle, 1 requested, 2 P sent, 3 p accepted, 4
        /// a done, 5 B accepted, 6 names being sent, 7 complete. While the machine is in
        /// InitialCheck and this is below 7, every tick calls requestInitialParameter.
        /// </summary>
        public byte bRequestInitialParameter;
        /// <summary>
        /// Earliest time in ms at which requestInitialParameter may restart the chain from scratch.
        /// Each restart pushes it 4000 ms ahead.
        /// </summary>
        long nextTimeAllowRequestInitialParams; 
        /// <summary>
        /// Consumed by GestioneCommCPU. ONLY_CPU sends U and clears. CPU_AND_GPU sends U and
        /// becomes ONLY_GPU, which TxAllDataCPU turns into a form close with FORCE_RESTART once the
        /// U frame has been written.
        /// </summary>
        public eResetRequest RequestReset;
        /// <summary>
        /// 1 asks for a C frame on the next free tick. Sending resets it to 0, and an accepted (89)
        /// reply sets it to 2.
        /// </summary>
        public byte RequestSetDateTime;
        /// <summary>
        /// 1 queues a G frame built from CommandCPUGettType and CommandCPUGettParam. It is cleared
        /// on send and set to 2 when the reply arrives. Multi-packet transfers set it back to 1 to
        /// fetch their next packet.
        /// </summary>
        public byte RequestCPUGett;
        private const byte RequestDescalingNone = 255;
        /// <summary>
        /// 255 means nothing pending. Any other value is sent as the command byte of an X descaling
        /// frame, after which this field returns to 255.
        /// </summary>
        public byte RequestDescaling = RequestDescalingNone;

        // ***DEBUG
        public int DebugCounter_AAA;
        public int DebugCounter_BBB;
        public int DebugCounter_CCC;

        // ***ERROR
        public string ComErrorString = "";
        /// <summary>
        /// Consecutive reply timeouts. At 4 the CPU port's RTS level is inverted and this count
        /// restarts from 0.
        /// </summary>
        public int ComErrorCounterTimeout = 0;
        /// <summary>
        /// Count of R replies whose checksum did not match.
        /// </summary>
        public int ComErrorCounterCk = 0;
        /// <summary>
        /// Count of exceptions raised while reading from or writing to the CPU port.
        /// </summary>
        public int ComErrorCounterGen = 0;
        /// <summary>
        /// Number of RTS inversions since a reply byte was last accepted. While it is nonzero, the
        /// receive path treats the next byte read as a probe and flushes the port instead of
        /// framing it.
        /// </summary>
        public int COMERRORCounter = 0;

        /// <summary>
        /// Reset to 0 whenever a V or warmup K frame is prepared.
        /// </summary>
        public int NumCheckRequest;
        public const int NUM_CHECK_REQUEST_MAX = 450;

        /// <summary>
        /// Outcome of the latest vend attempt as set by the reply handler. WAIT_PAYMENT is set on
        /// an 87 answer or on an R reply with 5 in byte 2. FINISHED_KO is set on other refusals and
        /// on a J reply. FINISHED_OK is set when an S frame is acknowledged.
        /// </summary>
        public eLastSelectionState LastSelectionStatus = eLastSelectionState.FINISHED_OK;

        // ===============================
        // Stati COMM CPU
        public byte ComStatus;
        /// <summary>
        /// Selection-request state machine, run inside GestioneCommCPU while
        /// isSelectionRequestToCPU is true. Init sends V. CheckWait keeps sending v. CheckOK and
        /// CheckOK_fase2 run the warmup check and then S. SelRequestWarmup polls R until the warmup
        /// state reaches 3. KO, Error and any unlisted value send R.
        /// </summary>
        public const byte ComStatusInit = 0;
        public const byte ComStatusSelRequestWarmup = 4;
        public const byte ComStatusSelRequestCheckOK = 5;
        public const byte ComStatusSelRequestCheckOK_fase2 = 8;
        public const byte ComStatusSelRequestCheckKO = 6;
        public const byte ComStatusSelRequestCheckWait = 7;
        public const byte ComStatusError = 100;

        // --------------------------------
        // --- Gestione comm_touch
        public byte CommTouchEnableFlag;
        /// <summary>
        /// Capacity of the touch frame buffer. The array has one spare slot because each byte is
        /// stored before the count is capped at 140, so index 140 can be written.
        /// </summary>
        public const byte TouchBytes_size = 140;
        public byte[] TouchBytes = new byte[TouchBytes_size + 1];
        /// <summary>
        /// Bytes collected so far of the current touch-board frame. 0 means the code is waiting for
        /// a 35 start byte.
        /// </summary>
        int TouchBytesCount;
        public int TouchPosX;
        public int TouchPosY;
        /// <summary>
        /// Expected touch frame length, taken from byte 2 of each frame. The default of 8 applies
        /// until the first length byte arrives.
        /// </summary>
        public byte TouchByteRxSize = 8;
        /// <summary>
        /// CalculateTouchPosition divides raw coordinates by this, so it must be nonzero whenever
        /// that method runs.
        /// </summary>
        public byte TouchResDivider;
        /// <summary>
        /// Clamp range is 0..2047 on both axes, and X is mirrored against TouchMaxX.
        /// </summary>
        static readonly ushort TouchMaxX = 2047;
        static readonly ushort TouchMaxY = 2047;
        static readonly ushort TouchMinX = 0;
        static readonly ushort TouchMinY = 0;

        // --------------------------------
        // --- Gestione parameters printer
        public byte RequestPrinter;
        /// <summary>
        /// Maximum number of PrinterString characters per T frame. A 400-character ticket goes out
        /// as chunks of 176, 176 and 48.
        /// </summary>
        const byte PrinterMaxBufSize = 176;
        public string PrinterString;
        /// <summary>
        /// Position in PrinterString of the next character to send. Each T frame advances it by the
        /// chunk length.
        /// </summary>
        public short PrintBufferIndex;
        //
        private Encoding myEncodingPrinter = Encoding.GetEncoding(1252);
        /// <summary>
        /// Set by PreparePrintStringBarcode. The final printer chunk then appends the barcode bytes
        /// and clears this flag.
        /// </summary>
        bool PrinterRequestBarcode;
        /// <summary>
        /// Barcode text. Exactly its first 13 characters are encoded, so it must hold at least 13.
        /// </summary>
        string PrinterStringBarcodeNum = "";

        // -----------------------------
        // --- TMON
        public byte TMON_status;
        /// <summary>
        /// FREE means no TMON buffer transfer is running. IN_PROGRESS keeps the buffer, index and
        /// sequence number, so a repeated CPU request continues the same transfer instead of
        /// starting over.
        /// </summary>
        public const byte TMON_status_FREE = 0;
        public const byte TMON_status_IN_PROGRESS = 1;

        /// <summary>
        /// Copied from the status object when a TMON request starts. 1 receives XML from the CPU
        /// into the buffer, 2 answers a selection query, and other values answer with
        /// configuration. 3 is set locally when a parse result is sent back.
        /// </summary>
        public byte TMON_CPU_request_type;
        /// <summary>
        /// Packet counter, sent low byte first at bytes 5-6 of TMON G frames and incremented on
        /// each acknowledged packet.
        /// </summary>
        public int TMON_SequenceNumber;
        /// <summary>
        /// Holds the XML being received or sent. On a received transfer the last byte is always
        /// left free for the 0 terminator added after the last packet.
        /// </summary>
        public byte[] TMON_File_Buffer = new byte[40000];
        public const int TMON_File_Buffer_MAXSIZE = 40000;
        /// <summary>
        /// Number of valid bytes to send in a READ_XML transfer.
        /// </summary>
        public int TMON_File_Buffer_size;
        /// <summary>
        /// Next buffer position to read from (READ_XML) or to write to (WRITE_XML).
        /// </summary>
        public int TMON_File_Buffer_index;
        /// <summary>
        /// Upper bound on payload bytes per READ_XML packet. A packet may be cut shorter, at a ';',
        /// '&gt;' or CR boundary.
        /// </summary>
        public const int TMON_MAX_TX_BUFFER_SIZE = 220;
        /// <summary>
        /// True when the packet just sent (READ_XML) or just received (WRITE_XML) is the final one.
        /// </summary>
        public bool TMON_flag_last_packet;
        /// <summary>
        /// Delay after a TMON transaction starts before the tick ends it through
        /// Globals.endTMONTransaction.
        /// </summary>
        const long TMON_ACTIVITY_TIMEOUT_MSec = 10000; // 10 seconds
        /// <summary>
        /// Start time of the current TMON transaction. 0 means none is being timed.
        /// </summary>
        long lastTimeTMONWasActiveMSec = 0;
        public int TMON_timer_timeout;
        public const int TMON_timeour_MSEC = 60000;

        // ===============================
        // Stati COMM CPU
        public byte CommunicationCPUStatus;
        /// <summary>
        /// Channel state of the CPU port. Free lets GestioneCommCPU prepare a new frame, Tx means a
        /// frame is ready to write, and Rx means a reply is being collected. Every Prepare method
        /// sets Tx, TxAllDataCPU sets Rx, and EndCommandCPU returns to Free.
        /// </summary>
        private const byte Comm_CPU_Free = 0;
        private const byte Comm_CPU_Tx = 1;
        private const byte Comm_CPU_Rx = 2;

        // ==============================
        // Comandi COMM CPU
        private const int IntervalCommandCPUCheckStatus = 0;
        /// <summary>
        /// Reply buffer. Byte 0 is the 0x2A start byte, byte 1 is the reply length including the
        /// checksum, and later bytes depend on the command.
        /// </summary>
        byte[] RxBufCPU = new byte[1024];
        /// <summary>
        /// Outgoing frame: '#', command, total length including the checksum, payload, then the
        /// byte-sum checksum. Its 256 bytes bound every frame, since the length field is a single
        /// byte.
        /// </summary>
        byte[] TxBufCPU = new byte[256];
        /// <summary>
        /// Expected reply length. Each Prepare method presets it, but the receive loop overwrites
        /// it with byte 1 of the reply as soon as that byte arrives.
        /// </summary>
        byte RxSizeCPU;
        /// <summary>
        /// Number of reply bytes stored so far. It is also the write position in RxBufCPU.
        /// </summary>
        byte RxCurrentCPU;
        /// <summary>
        /// Absolute reply deadline in ms. It is checked only on ticks when no bytes are waiting.
        /// </summary>
        long timeoutRxCPUMSec;
        /// <summary>
        /// Total bytes in the frame being written.
        /// </summary>
        byte TxSizeCPU;
        /// <summary>
        /// Next byte of TxBufCPU to write.
        /// </summary>
        byte TxCurrentCPU;
        /// <summary>
        /// Counts free ticks with nothing queued. An R poll goes out on the fourth such tick, and
        /// EndCommandCPU resets the count.
        /// </summary>
        short CommCPUidleCounter;
        /// <summary>
        /// 0 stops GestioneCommCPU outright and suppresses frame logging.
        /// </summary>
        public byte CommCPUEnableFlag;
        /// <summary>
        /// Command of the frame in flight. The reply handler and the timeout path both dispatch on
        /// it.
        /// </summary>
        public byte CommandCPUType;
        /// <summary>
        /// Sent as the payload of every R frame. After each send bits 0 and 1 are cleared, so those
        /// two bits reach the CPU once while bits 2-7 persist: 0x07 goes out, and 0x04 remains for
        /// later polls.
        /// </summary>
        public byte CPU_status_command_byte_A = 0; // in fase di modifica gestire per stringhe
        /// <summary>
        /// True from Init_EvaDtsDaqFromCPU until an audit-record reply flags the last packet.
        /// </summary>
        public bool Flag_isDataAuditFromCpuActive = false;
        /// <summary>
        /// Most command bytes are the ASCII code of the letter in their name suffix: 70 'F', 82
        /// 'R', 86 'V', 118 'v', 83 'S', 66 'B', 78 'N'. The reset frame uses 85 ('U') and the
        /// sub-command frame 75 ('K').
        /// </summary>
        private const byte CommandCPUCheckForm_F = 70;
        private const byte CommandCPUCheckStatus_R = 82;
        private const byte CommandCPUWithSubcommand = 75;
        private const byte CommandCPUSellRequest_V = 86;
        private const byte CommandCPUSellRequestCheck_v = 118;
        private const byte CommandCPUStartSelection_S = 83;
        private const byte CommandCPUSellRequestCheckDeny = 74;
        private const byte CommandCPUReset = 85;
        private const byte CommandCPUSetDateTime = 67;
        private const byte CommandCPUInitialParameters_P = 80;
        private const byte CommandCPUInitialParameters_p = 112;
        private const byte CommandCPUInitialParameters_a = 97;
        private const byte CommandCPUPrinter = 84;
        private const byte CommandCPUGett = 71;
        private const byte CommandCPUVersion_B = 66;
        private const byte CommandSelDisplayName_N = 78;
        private const byte CommandZ = 90;
        private const byte CommandExtended = 88;
        private const byte ExtendedSubCmdDescaling = 0;
        public byte CommandCPUSubCommand;
        /// <summary>
        /// Warmup sub-command. The K reply must echo it in byte 3 before it is accepted.
        /// </summary>
        private const byte CommandCPUSubCommandSellWarmup = 0x30;
        /// <summary>
        /// Zero-based index of the next selection whose name goes out in an N frame. It is set to 0
        /// after the B reply and advanced by every N frame, including the terminator.
        /// </summary>
        byte currentSelNameId;
        /// <summary>
        /// Set to true after a received TMON XML required a data-file reload. Nothing in this class
        /// clears it.
        /// </summary>
        public bool bNeedReloadFromTMON;
        //
        public byte CommandCPUGettType;
        /// <summary>
        /// Values for byte 3 of a G frame. PrepareCommandGett adds type-specific parameters, and
        /// the G reply handler parses by the same value.
        /// </summary>
        public const byte CommandCPUGettType_EnableDisablePaymentSys = 1;
        public const byte CommandCPUGettType_ManualEjectCoin = 2;
        public const byte CommandCPUGettType_CoinMechStatus = 3;
        public const byte CommandCPUGettType_CoinMechTubes = 4;
        public const byte CommandCPUGettType_PrintDataAudit = 5;
        public const byte CommandCPUGettType_GetDataAudit = 6;
        public const byte CommandCPUGettType_ResetCounterDA = 8;
        public const byte CommandCPUGettType_GetDataAuditPellarel = 9;
        public const byte CommandCPUGettType_LavaggioSanitario = 10;
        public const byte CommandCPUGettType_XtraCommand = 11;
        public const byte CommandCPUGettType_XtraGetNumConnected = 12;
        public const byte CommandCPUGettType_EvaDtsGetRecord = 13;
        public const byte CommandCPUGettType_TMON_WRITE_XML = 16;
        public const byte CommandCPUGettType_TMON_SEND_RESULT_CPU = 17;
        public const byte CommandCPUGettType_TMON_READ_XML = 18;
        public const byte CommandCPUGettType_ModemTest = 19;
        public const byte CommandCPUGettType_Varigrind_SetRotation = 20;
        //
        public ushort CommandCPUGettParam;
        //
        public byte LavaggioSanitario_state;
        /// <summary>
        /// Sanitation-wash step values. The current state is sent as the last byte of a type 10 G
        /// frame.
        /// </summary>
        public const byte LavaggioSanitario_state_initial = 0;
        public const byte LavaggioSanitario_state_start = 1;
        public const byte LavaggioSanitario_state_groupPositioned = 2;
        public const byte LavaggioSanitario_state_pastillePositioned = 3;
        public const byte LavaggioSanitario_state_washing = 4;
        public const byte LavaggioSanitario_state_fineOK = 5;
        public const byte LavaggioSanitario_state_fineKO = 6;
        //
        public const byte SRQDenyDAOff = 0;
        /// <summary>
        /// Refusal codes for the restype byte of PrepareCommandSellRequestDeny.
        /// </summary>
        public const byte SRQDenySelNotExist = 1;
        public const byte SRQDenySelEmpty = 2;
        public const byte SRQDenySelDefective = 3;
        public const byte SRQDenySelIngrOver = 4;
        public const byte SRQDenySelBlocked = 5;
        public const byte SRQDenySelInhibited = 6;
        public const byte SRQDenySelProdExpired = 7;
        public const byte SRQDenyTOutOfRange = 8;
        public const byte SRQDenyWrongMode = 9;
        public const byte SRQDenyNoCredit = 10;
        public const byte SRQDenyPreselBtn = 129;
        public const byte SRQDenyDABusy = 0xFF;
        //
        public ushort EvaDtsSequenceNumber;
        /// <summary>
        /// Bytes of audit data stored so far. It is also the count that Eva_WriteFileFromArray
        /// writes.
        /// </summary>
        public uint EvaDtsArrayIndex;
        /// <summary>
        /// Allocated fresh by Init_EvaDtsDaqFromCPU at the start of each download.
        /// </summary>
        public byte[] EvaDtsArray;
        /// <summary>
        /// 0x186A0 is 100000 bytes.
        /// </summary>
        public const uint EvaDtsArray_Size = 0x186A0;
        //
        private Stopwatch StopWatchSerial = new Stopwatch();
        private byte Additional_microDelayTx = 0;

        // ------------------------
        private System.Windows.Forms.Timer myInterruptTimer;
        /// <summary>
        /// Tick period in ms. A frame is written in the tick that prepares it, so its reply is
        /// first examined on a later tick.
        /// </summary>
        public const int TimerTickVal = 100;
        // Interrupt chiamato dal timer (gestione comunicazione)
        public const int TimerFormTickVal = 100;

        public SerialPort serialTouch;
        public SerialPort serialCPU;
        /// <summary>
        /// One-byte scratch buffer for the single-byte reads on the CPU port.
        /// </summary>
        private byte[] CPUBytesTemp = new byte[1];
        /// <summary>
        /// Reply payload copied out for other code: the type 9 data-audit payload, the
        /// sanitation-wash result bytes, and the last-packet flag of an audit-record download.
        /// </summary>
        public byte[] RxBufCPUcopy = new byte[1024];
        /// <summary>
        /// Length of the last G reply.
        /// </summary>
        public byte RxSizeCPUcopy;
        /// <summary>
        /// Debounce state for CalculateTouchPosition: the last button seen and how many consecutive
        /// calls have reported it.
        /// </summary>
        public byte Touch_SelRequest_old=0;
        public byte Touch_filter = 0;
        public byte Touch_NoPressCounter = 0;


        /// <summary>
        /// Opens the touch-board port with DTR low and RTS high and drops anything already
        /// buffered. readTimeout is in ms, as SerialPort expects.
        /// </summary>
        private void priv_initSerialTouch(String comPort,int baud, int readTimeout) {
            Globals.DEBUGMSG("PCAP COM PORT:" + comPort);
            serialTouch = new SerialPort(comPort, baud);

            serialTouch.ReadTimeout = readTimeout;
            serialTouch.DtrEnable = false;
            serialTouch.RtsEnable = true;

            serialTouch.Open();
            if (serialTouch.BytesToRead > 0) serialTouch.ReadExisting();
        }
        // ******************************************************************
        public VMCcom()
        {
            // InitCom must run first, because it creates serialCPU, which EnableCommCPU then
            // opens.
            InitCom();

            EnableCommCPU();  // sempre attiva
        }

        /// <summary>
        /// Creates both serial ports and starts the tick timer. A CPU port number of 2, 3 or 4 in
        /// the data file selects COM2-COM4, and anything else selects COM1. The touch board uses
        /// COM2, or COM3 when the CPU is on COM4 and the OS version is below 31. The CPU port is
        /// configured here but opened later, by EnableCommCPU.
        /// </summary>
        private void InitCom()
        {
            string ComCPUString = "COM1";
            if (getVMCDataFile().VMCxxx.ComPortNumber == 2)        ComCPUString = "COM2";
            else if (getVMCDataFile().VMCxxx.ComPortNumber == 3)   ComCPUString = "COM3";
            else if (getVMCDataFile().VMCxxx.ComPortNumber == 4)   ComCPUString = "COM4";

            String stringPCAP = "COM2";
            if ((ComCPUString == "COM4") && (VersionInfo.get_OS_Version() < 31))
            {
                stringPCAP = "COM3";
            }
            priv_initSerialTouch(stringPCAP, 9600, 1);
            EnableCommTouch();

            serialCPU = new SerialPort(ComCPUString, 115200);
            // A 10 ms read timeout bounds each one-byte Read in the receive loops.
            serialCPU.ReadTimeout = 10;
            serialCPU.Handshake = Handshake.None; // poi di fatto tengo alto il RTS!

            serialCPU.DtrEnable = false;

            // RTS starts high. The timeout path inverts it after every fourth consecutive timeout.
            serialCPU.RtsEnable = true;

            // A WinForms timer raises Tick on the UI thread, so the handler can touch forms
            // directly.
            myInterruptTimer = new System.Windows.Forms.Timer();
            myInterruptTimer.Interval = TimerTickVal;
            myInterruptTimer.Tick += new EventHandler(myInterruptTimerTick);
            myInterruptTimer.Enabled = true;
       
        }
        
        /// <summary>
        /// Arms the initial-parameter chain, restarting it at most once per 4 s. Once the 4 s
        /// window has passed it forces the state to 0 and opens a new window; then any 0 becomes 1,
        /// which GestioneCommCPU turns into a P frame. Trace: at t=0 the state becomes 1 and the
        /// window ends at 4000. Calls made while the chain sits at 2..6 change nothing. At t=4000
        /// an unfinished chain is reset to 0 and restarted as 1.
        /// </summary>
        public void requestInitialParameter()
        {
            long now = Globals.getTimeNowMSec();
            if (now >= nextTimeAllowRequestInitialParams)
            {
                bRequestInitialParameter = 0;
                // si necessita di un'intervallo di tempo perchè il cpu risponda sugli altri comandi
                nextTimeAllowRequestInitialParams = now + 4000;
            }
            
            if (bRequestInitialParameter == 0)
                bRequestInitialParameter = 1;
        }

        public byte getRequestInitialParameterStatus()
        {
            return bRequestInitialParameter;
        }

        // ----------------------------------------------
        private void myInterruptTimerTick(Object sender, EventArgs e)
        {
            // recupero prezzi dalla CPU
            if (getVMCStatus().hasCPUReceivedNewPrices() && (CommunicationCPUStatus == Comm_CPU_Free))
            {
                // Price download takes precedence over everything else when the CPU reports new
                // prices and the channel is free, but only in these four machine states. It runs
                // synchronously with the timer stopped, and the tick ends there.
                switch (getVMCStatus().VMCstate)
                {
                    case eVMCState.Disponibile:
                    case eVMCState.Errore:
                    case eVMCState.AttesaTemperatura:
                    case eVMCState.EnergySaving:
                        myInterruptTimer.Enabled = false;
                        priv_handleRecuperoPrezziDaCPU();
                        myInterruptTimer.Enabled = true;
                        return;
                }
            }

            // Ends a TMON transaction 10 s after it started, whether or not its transfer has
            // finished.
            if ((lastTimeTMONWasActiveMSec > 0) && (Globals.getTimeNowMSec() > lastTimeTMONWasActiveMSec + TMON_ACTIVITY_TIMEOUT_MSec))
            {
                lastTimeTMONWasActiveMSec = 0;
                Globals.endTMONTransaction();
            }

            // Stopped for the rest of the tick and restarted at the end. A WinForms timer restarts
            // its interval when re-enabled, so the next tick comes a full 100 ms after this tick's
            // work, however long the serial work took.
            myInterruptTimer.Enabled = false;
            try
            {
                // During InitialCheck the chain is re-armed on every tick until it reaches 7.
                // requestInitialParameter limits full restarts to one per 4 s.
                if ((getVMCStatus().VMCstate == eVMCState.InitialCheck) && (bRequestInitialParameter < 7))
                {
                    requestInitialParameter();
                    getVMCStatus().FreeVend_Disable();
                }

                // Prepares at most one new CPU command, then advances whatever exchange is in
                // flight.
                GestioneCommCPU();

                // Gestione Preselezione da tasto o auto
                byte SelPreRequest = 0;
                
                // Preselection from a key or automatic source. A number from 1 to NumSelections
                // acts only when no selection is already pressed.
                SelPreRequest = (byte)getVMCStatus().SRQ_ItemNumCheck();

                if ((1 <= SelPreRequest) && (SelPreRequest != 0) && (SelPreRequest <= getVMCDataFile().VMCGen.NumSelections) && (getVMCStatus().SelectionPressed==0))
                {
                    // A 0 from the availability check opens that selection's page on the current
                    // form. Any other result records the number in SelectionPressed.
                    if (getVMCStatus().isSelectionAvailableEx(SelPreRequest, true, eLockMode.UNLOCK) == 0)
                        ((Form38LuceY2)(Globals.peekCurrentForm())).LoadHtmlPageSel(SelPreRequest, "");
                    else
                        getVMCStatus().SelectionPressed = SelPreRequest;
                }

                // ---------------------
                // in caso di form utente verifica se c'è una selezione in corso
                if (Globals.peekCurrentFormID() == eFormID.user)
                {
                    // Runs only between exchanges. While a frame is pending or a reply is awaited,
                    // the idle hook is skipped for this tick.
                    Form38LuceY2 myFormSel38 = (Form38LuceY2)(Globals.peekCurrentForm());

                    if (CommunicationCPUStatus == Comm_CPU_Free)
                    {
                        myFormSel38.onVMCComIdle(null, null);
                    }
                }

            }
            catch (Exception) {
                // Any exception in the tick discards pending bytes on both ports. Errors raised
                // while discarding are ignored.
                try
                {
                    if (serialCPU != null) { 
                        serialCPU.DiscardInBuffer();
                        serialCPU.DiscardOutBuffer();
                        if (serialCPU.BytesToRead > 0) serialCPU.ReadExisting();
                    }
                    if (serialTouch != null)
                    {
                        serialTouch.DiscardInBuffer();
                        serialTouch.DiscardOutBuffer();
                        if (serialTouch.BytesToRead > 0) serialTouch.ReadExisting();
                    }
                }
                catch (Exception) { }
            }

            // Re-enabled on every path except the price-download early return, which re-enables
            // the timer itself.
            myInterruptTimer.Enabled = true;
        }

        /// <summary>
        /// Returns how many N frames the name sequence has prepared so far, terminator included.
        /// </summary>
        public byte GetTotSelDisplayName()
        {
            return currentSelNameId;
        }

        // ************************************
        // ***   COMUNICAZIONE SCHEDA CPU   ***
        // ************************************
        public byte EnableCommCPU()
        {
            // Opens the CPU port, drops stale input and resets the channel to Free.
            // SerialPort.Open throws if the port is already open or cannot be opened.
            CommCPUEnableFlag = 1;

            serialCPU.Open();
            if (serialCPU.BytesToRead > 0) serialCPU.ReadExisting();

            CommunicationCPUStatus = Comm_CPU_Free;
            CommCPUidleCounter = 0;

            return 0;
        }

        /// <summary>
        /// Stops CPU traffic. GestioneCommCPU then returns at once, the machine status is fully
        /// cleared, and the port is closed. EnableCommCPU reopens it.
        /// </summary>
        public byte DisableCommCPU()
        {
            CommCPUEnableFlag = 0;

            ClearCommunicationStatus();

            if (serialCPU.BytesToRead > 0) serialCPU.ReadExisting();
            serialCPU.Close();
            
            return 0;
        }

        /// <summary>
        /// Resets the channel and the selection state machine (ComStatus 0 is Init) together with
        /// the full machine status.
        /// </summary>
        private void ClearCommunicationStatus()
        {
            getVMCStatus().ClearVMCstatusFull();

            CommunicationCPUStatus = Comm_CPU_Free;
            CommCPUidleCounter = 0;
            ComStatus = 0;
        }

        // ------------------
        private void GestioneCommCPU()
        {
            // With the channel disabled, nothing is prepared and the send/receive step is skipped
            // as well.
            if (CommCPUEnableFlag == 0) return;

            // Warmup state read once per tick: 0 idle, 1 K frame requested, 2 K sent, 3 done or
            // not needed. Later assignments keep this local in step with the data file inside the
            // selection case.
            byte setWarmup = getVMCDataFile().SelectionWarmupState;

            // New work is picked only when no exchange is in flight. The else-if chain fixes the
            // priority: reset, form change, descaling, warmup, selection, printer, G, date/time,
            // initial parameters, TMON, then idle polling.
            if (CommunicationCPUStatus == Comm_CPU_Free)
            {
                if ((eResetRequest.ONLY_CPU == RequestReset) ||
                    (eResetRequest.CPU_AND_GPU == RequestReset))
                {
                    PrepareCommandCPUReset();

                    // CPU_AND_GPU becomes ONLY_GPU so that the GUI restart happens only after the
                    // U frame has actually been written.
                    if (eResetRequest.ONLY_CPU == RequestReset) RequestReset = eResetRequest.NONE;
                    else RequestReset = eResetRequest.ONLY_GPU;
                } else if (OldForm != Globals.peekCurrentFormID())
                {
                    // OldForm is updated at once, so one F frame goes out per form change.
                    PrepareCommandShareCurrentForm();
                    OldForm = Globals.peekCurrentFormID();
                }
                    
                else if (255 != RequestDescaling)
                {
                    PrepareCommandDescalingRequest(RequestDescaling);
                    RequestDescaling = 255;
                }
                
                //****at richiesta warmup
                else if (getVMCDataFile().SelectionWarmupState == 1)
                {
                    // The warmup branch sits ahead of the selection branch, so a K frame requested
                    // by the CheckOK step below goes out on the next free tick. State 2 then marks
                    // the request as sent.
                    PrepareCommandSellWarmup();
                    getVMCDataFile().SelectionWarmupState = 2;
                    getVMCDataFile().SelectionWarmupCommandTimeoutSet();
                    Globals.DEBUGMSG("SelWarmup command sended");
                }
                // send request selection command to  CPU
                
                else if (getVMCStatus().isSelectionRequestToCPU())
                {
                    switch (ComStatus)
                    {
                        case ComStatusInit:
                            PrepareCommandSellRequest_V();
                            break;

                        case ComStatusSelRequestWarmup:
                            // Polls R until the warmup state reaches 3, then moves to
                            // CheckOK_fase2 so that the next free tick starts the selection.
                            if (getVMCDataFile().SelectionWarmupState != 3)
                            {
                                PrepareCommandCheckStatus_R();
                            }
                            else
                            {
                                ComStatus = ComStatusSelRequestCheckOK_fase2;
                            }
                            break;

                        case ComStatusSelRequestCheckWait:
                            // While the CPU keeps answering 87, v is resent on every free tick.
                            // Each reply can move the state machine to CheckOK or KO.
                            PrepareCommandSellRequestCheck_v();
                            break;

                            // ADDED V 0.0.7 USA. 
                        case ComStatusSelRequestCheckOK_fase2:
                        case ComStatusSelRequestCheckOK:
                            Globals.DEBUGMSG(string.Format("ComStatusSelRequestCheckOK_fase2. WarmupState={0}", setWarmup));
                            // Idle warmup: the data file decides whether this selection needs
                            // warming. If it does, state 1 and ComStatus Warmup hand over to the K
                            // frame branch. If not, state 3 lets S go out in this same tick.
                            if (setWarmup == 0) // check if must warmup
                            {
                                // must warmup
                                Globals.DEBUGMSG(string.Format("Selection warmup idle SelectionPressed={0}", getVMCStatus().SelectionPressed));
                                if (getVMCDataFile().SelectionWarmupBySelection(getVMCStatus().SelectionPressed, false) == true)
                                {
                                    // SEL needs warmup
                                     Globals.DEBUGMSG("Selection warmup activated");
                                    setWarmup = getVMCDataFile().SelectionWarmupState = 1;
                                    ComStatus = ComStatusSelRequestWarmup;
                                }
                                else
                                {
                                    // ignore
                                    Globals.DEBUGMSG("Selection warmup skipped");
                                    setWarmup = getVMCDataFile().SelectionWarmupState = 3;
                                }
                                Globals.DEBUGMSG("Selection warmup idle end");
                            }
                            else
                            {
                                // busy, no action
                                Globals.DEBUGMSG("Selection warmup not idle");
                            }
                            // State 3 means warmup is done or was skipped: send S and reset the
                            // warmup bookkeeping. States 1 and 2 prepare nothing here, so the
                            // channel stays free this tick.
                            if (setWarmup == 3) // check if ok
                            {
                                PrepareCommandStartSelection_S();
                                getVMCDataFile().SelectionWarmupReset();
                            }
                            break;

                        // step test S
                        case ComStatusSelRequestCheckKO:
                        // KO, Error and unknown states send an R poll on each free tick, which
                        // refreshes the machine status from the CPU.
                        default:
                            PrepareCommandCheckStatus_R();
                            break;
                    }
                }
                else if ((RequestPrinter == 1) && (getVMCStatus().PrinterState == 0xa0))
                {
                    RequestPrinter = 0;
                    getVMCStatus().PrinterState = 0xb0;
                    PrepareCommandPrinter();
                }
                else if (RequestCPUGett == 1)
                {
                    RequestCPUGett = 0;
                    PrepareCommandGett();
                }
                else if (RequestSetDateTime == 1)
                {
                    RequestSetDateTime = 0;
                    PrepareCommandSetDateTime();
                }
                else if (bRequestInitialParameter == 1)
                {
                    // State 2 marks P as sent. The rest of the chain runs from the reply handler,
                    // not from here.
                    bRequestInitialParameter = 2;
                    PrepareCommandInitialParameters_P();
                }
                else if (getVMCStatus().TMON_CPU_request != 0)
                {
                    // If a TMON transaction cannot start, the tick returns before GestioneTxRxCPU.
                    // The channel is free at this point, so nothing is left unsent, and
                    // TMON_CPU_request stays set for the next tick.
                    if (Globals.canStartTMONTransaction() == false)
                    {
                        Globals.DEBUGMSG("TMON: cpu requeset type=" + TMON_CPU_request_type.ToString());
                        return; // busy
                    }
                    // Timestamp used by the tick's 10 s cutoff.
                    lastTimeTMONWasActiveMSec = Globals.getTimeNowMSec();
                    Globals.startTMONTransaction();

                    TMON_CPU_request_type = getVMCStatus().TMON_CPU_request;
                    Globals.DEBUGMSG("TMON: cpu requeset type=" + TMON_CPU_request_type.ToString());

                    if (TMON_CPU_request_type == 1) // WRITE_XML
                    {
                        Globals.DEBUGMSG("TMON: TMON_CPU_request_WRITE_XML");
                        CommandCPUGettType = CommandCPUGettType_TMON_WRITE_XML;
                    }
                    else
                    {
                        // The answer XML is built only when no transfer is running. A repeated
                        // request during IN_PROGRESS therefore continues the same buffer instead
                        // of rebuilding it.
                        if (TMON_status == TMON_status_FREE)
                        {
                            if (TMON_CPU_request_type == 2) // SELECTION
                            {
                                getVMCDataFile().TMON_answer_SELECTION(getVMCStatus().TMON_CPU_selNum);
                            }
                            else
                            {
                                getVMCDataFile().TMON_answer_CONFIG();
                            }
                        }
                        CommandCPUGettType = CommandCPUGettType_TMON_READ_XML;
                    }

                    // A fresh transfer starts at buffer index 0 and sequence 0. One already in
                    // progress keeps both.
                    if (TMON_status == TMON_status_FREE)
                    {
                        TMON_File_Buffer_index = 0;
                        TMON_SequenceNumber = 0;
                        TMON_status = TMON_status_IN_PROGRESS;
                    }

                    // Request consumed here. This G frame carries one packet.
                    getVMCStatus().TMON_CPU_request = 0;
                    TMON_timer_timeout = 0;

                    PrepareCommandGett();
                }
                else
                {
                    // ----------------
                    // check periodico dello stato comunicazione con la CPU
                    CommCPUidleCounter++;
                    // The fourth consecutive idle tick sends R. The three ticks before it may
                    // instead send a snack-availability Z request, when the machine is available
                    // and the Xtra status is 1.
                    if (CommCPUidleCounter > 3)
                    {
                        PrepareCommandCheckStatus_R();
                    }
                    else
                    {
                        if ((getVMCStatus().VMCstate == eVMCState.Disponibile) && (getVMCStatus().XtraStatus==1))
                            Globals.statoSelezioniSnack.sendRequestToCPUIfNeeded(this);
                    }
                }
            }

            // Runs on every enabled tick, advancing whatever frame is in flight, including one
            // prepared just above.
            GestioneTxRxCPU();
        }

        /// <summary>
        /// Byte sum of the first dim bytes, wrapping modulo 256. Callers write TxBufCPU[n++] =
        /// EvalChecksum(TxBufCPU, n - 1). The index is taken before n increments and the argument
        /// after it, so n - 1 is the checksum's own position and every byte before it is summed.
        /// Example: the R frame 23 52 05 00 gives 35+82+5+0 = 122 = 0x7A.
        /// </summary>
        public byte EvalChecksum(byte[] Buf, int dim)
        {
            byte chksum = 0;

            for (int i = 0; i < dim; i++)
                chksum += Buf[i];

            return chksum;
        }

        /// <summary>
        /// Builds a Z frame: '#', 'Z', length, sub-command, payload, checksum. With cmd 2 and
        /// payload {1} the frame is 23 5A 06 02 01 86 (35+90+6+2+1 = 134). RxSizeCPU starts at 0
        /// and is replaced by the reply's byte 1. The payload must fit in TxBufCPU alongside five
        /// framing bytes.
        /// </summary>
        public void prepareCommandZ(eZCommand cmd, byte[] payload) {
            byte size = 0;
            CommandCPUType = CommandZ;

            TxBufCPU[size++] = 0x23;
            TxBufCPU[size++] = this.CommandCPUType;
            TxBufCPU[size++] = 0; // size
            TxBufCPU[size++] = (byte)cmd;
            if (payload != null) {
                for (int i = 0; i < payload.Length; i++) {
                    TxBufCPU[size++] = payload[i];
                }
            }
            // The length counts the checksum: size is the checksum's position, so the total is
            // size + 1.
            TxBufCPU[2] = (byte)(size + 1);
            TxBufCPU[size++] = EvalChecksum(TxBufCPU, size - 1);

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = size;
            RxSizeCPU = 0;
            timeoutRxCPUMSec = Globals.getTimeNowMSec()+ TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;
        }

        /// <summary>
        /// Builds the 5-byte R status poll carrying CPU_status_command_byte_A. The 0x22 reply
        /// length preset only lasts until the reply's own length byte arrives.
        /// </summary>
        private void PrepareCommandCheckStatus_R()
        {
            byte n=0;

            CommandCPUType = CommandCPUCheckStatus_R;
            TxBufCPU[n++] = 0x23;            // carattere #
            TxBufCPU[n++] = CommandCPUType;		    // comando R (lettura stato vmc)
            TxBufCPU[n++] = 5;    // SizeComm=5

            TxBufCPU[n++] = CPU_status_command_byte_A;
            CPU_status_command_byte_A &= 0b11111100; // bit 0 e 1 non inviati piu'.
            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            Additional_microDelayTx = 0;

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = n;
            RxSizeCPU = 0x22;   // 34
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;
        }

        /// <summary>
        /// Requests the module version string with a bare 4-byte B frame. It also resets the
        /// refusal counter that the a and N reply handlers use.
        /// </summary>
        private void PrepareCommandCPUVersion_B()
        {
            byte n = 0;
            RequestInitialParameterCNT = 0;

            CommandCPUType = CommandCPUVersion_B;
            TxBufCPU[n++] = 0x23;
            TxBufCPU[n++] = CommandCPUType;
            TxBufCPU[n++] = 4; // size is 4

            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = n;
            RxSizeCPU = 4;
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;
        }

        /// <summary>
        /// Sends the display name of selection currentSelNameId + 1 and advances the index. It
        /// returns true when it has prepared the length-0 terminator instead, because every
        /// selection has been sent. The name is the display name, or the friendly name when that is
        /// empty. Each char is cast to a byte, keeping its low 8 bits. Example: "Tea" at index 0
        /// gives 23 4E 09 01 03 54 65 61 plus the checksum, 9 bytes in all.
        /// </summary>
        private bool PrepareCommandSelDisplayName_N()
        {
            bool lastCommand = false;
            byte n = 0;
            RequestInitialParameterCNT = 0;

            CommandCPUType = CommandSelDisplayName_N;
            TxBufCPU[n++] = 0x23;
            TxBufCPU[n++] = CommandCPUType;
            n++; // leave space for S

            if (currentSelNameId == getVMCDataFile().VMCGen.NumSelections) // last command
            {
                TxBufCPU[n++] = 0; // 0 dimension name: no name specified => use default for this language
                lastCommand = true;
            }
            else
            {
                String ss = (getVMCDataFile().VMCSelections[currentSelNameId].SelDisplayName != String.Empty) ? getVMCDataFile().VMCSelections[currentSelNameId].SelDisplayName : getVMCDataFile().VMCSelections[currentSelNameId].SelFriendlyName;

                char[] charSS = ss.ToCharArray();
                Byte Lenght = (byte)ss.Length;
                TxBufCPU[n++] = (byte)(currentSelNameId+1);
                TxBufCPU[n++] = Lenght;

                for (int i = 0; i < Lenght; i++) TxBufCPU[n++] = (byte)charSS[i];
            }

            currentSelNameId++;

            TxBufCPU[2] = (byte)(n+1);
            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = n;
            RxSizeCPU = 4;
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;

            return lastCommand;
        }

        /// <summary>
        /// Builds the 4-byte U reset frame. TxAllDataCPU recognises this frame by its first two
        /// bytes (0x23, 85) to trigger the GUI restart.
        /// </summary>
        private void PrepareCommandCPUReset()
        {
            byte n = 0;
            RequestInitialParameterCNT = 0;
            CommandCPUType = CommandCPUReset;
            TxBufCPU[n++] = 0x23;
            TxBufCPU[n++] = CommandCPUType;
            TxBufCPU[n++] = 4; // size is 4

            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = n;
            RxSizeCPU = 4;
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;
        }

        /// <summary>
        /// Sends the current form ID as a single byte. The reply is accepted without further
        /// effect.
        /// </summary>
        private void PrepareCommandShareCurrentForm()
        {
            byte n = 0;
            RequestInitialParameterCNT = 0;
            CommandCPUType = CommandCPUCheckForm_F;
            TxBufCPU[n++] = 0x23;
            TxBufCPU[n++] = CommandCPUType;
            TxBufCPU[n++] = 5; // size is 5
            TxBufCPU[n++] = (byte)Globals.peekCurrentFormID();

            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = n;
            RxSizeCPU = 4;
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;
        }
        /// <summary>
        /// Sends local time as: year minus 2000, month, day, hour, minute, second, weekday, then
        /// three 0xFF bytes, 14 bytes in all. The weekday runs 1..7 starting on Monday. Monday
        /// falls through to the default 0 and goes out as 1. Sunday maps to 6 and goes out as 7.
        /// </summary>
        private void PrepareCommandSetDateTime()
        {
            byte n = 0;
            RequestInitialParameterCNT = 0;

            CommandCPUType = CommandCPUSetDateTime;
            TxBufCPU[n++] = 0x23;
            TxBufCPU[n++] = CommandCPUType;
            TxBufCPU[n++] = 14;

            TxBufCPU[n++] = (byte)(DateTime.Now.Year - 2000);
            TxBufCPU[n++] = (byte)(DateTime.Now.Month);
            TxBufCPU[n++] = (byte)(DateTime.Now.Day);
            TxBufCPU[n++] = (byte)(DateTime.Now.Hour);
            TxBufCPU[n++] = (byte)(DateTime.Now.Minute);
            TxBufCPU[n++] = (byte)(DateTime.Now.Second);
            
            byte day = 0;
            
            switch (DateTime.Now.DayOfWeek)
            {
            case DayOfWeek.Tuesday:
            day = 1;
            break;
            case DayOfWeek.Wednesday:
            day = 2;
            break;
            case DayOfWeek.Thursday:
            day = 3;
            break;
            case DayOfWeek.Friday:
            day = 4;
            break;
            case DayOfWeek.Saturday:
            day = 5;
            break;
            case DayOfWeek.Sunday:
            day = 6;
            break;
            default:
            day = 0;
            break;
            }
            TxBufCPU[n++] = (byte)(day+1);
            TxBufCPU[n++] = 0xFF;
            TxBufCPU[n++] = 0xFF;
            TxBufCPU[n++] = 0xFF;

            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = n;
            RxSizeCPU = 4;
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;
        }

        /// <summary>
        /// First step of the initial-parameter chain. The data file writes the payload after the
        /// two header bytes and returns the checksum position, which also fixes the length byte. An
        /// 89 reply carries the CPU clock and module versions, and the handler chains straight into
        /// p.
        /// </summary>
        private void PrepareCommandInitialParameters_P() {

            byte n = 0;
            RequestInitialParameterCNT = 0;

            CommandCPUType = CommandCPUInitialParameters_P;
            TxBufCPU[n++] = 0x23;
            TxBufCPU[n++] = CommandCPUType;
            n = getVMCDataFile().PrepareInitialParameters_P(TxBufCPU);
            TxBufCPU[2] = (byte)(n + 1);

            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = n;
            RxSizeCPU = 16;
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;
        }

        /// <summary>
        /// Second step. The data file builds the payload, and an 89 reply sets state 3 and chains
        /// into a.
        /// </summary>
        private void PrepareCommandInitialParameters_p()
        {
            byte n = 0;
            RequestInitialParameterCNT = 0;

            CommandCPUType = CommandCPUInitialParameters_p;
            TxBufCPU[n++] = 0x23;
            TxBufCPU[n++] = CommandCPUType;
            n = getVMCDataFile().PrepareInitialParameters_p(TxBufCPU);
            TxBufCPU[2] = (byte)(n + 1);

            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = n;
            RxSizeCPU = 4;
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;
        }
        /// <summary>
        /// Third step. Its reply leads on to B.
        /// </summary>
        private void PrepareCommandInitialParameters_a()
        {
            byte n = 0;
            RequestInitialParameterCNT = 0;

            CommandCPUType = CommandCPUInitialParameters_a;
            TxBufCPU[n++] = 0x23;
            TxBufCPU[n++] = CommandCPUType;
            n = getVMCDataFile().PrepareInitialParameters_a(TxBufCPU);
            TxBufCPU[2] = (byte)(n + 1);

            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = n;
            RxSizeCPU = 4;
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;
        }

        /// <summary>
        /// Sends the push-notification mode byte as Z sub-command 3. It is called from the B reply
        /// handler, which writes it and waits for the answer synchronously.
        /// </summary>
        private void PrepareCommandInitialParameters_Z0x03()
        {
            RequestInitialParameterCNT = 0;
            byte[] z0x03_payload = new byte[]{
                getVMCDataFile().VMCxxx.pushNotificationMode,
            };
            this.prepareCommandZ(eZCommand.z0x03_additionalInitParam, z0x03_payload);
        }

        /// <summary>
        /// Moves a step-selection preselection to the front of the three slots. Each nonzero value
        /// is used directly as the index into VMCSelections to look up its type, and zeros keep
        /// type 0. Each later slot holding a step type is swapped with slot 0. With {a, b, c} where
        /// only c is a step type, the result is {c, b, a}. When both b and c are, the result is {c,
        /// a, b}.
        /// </summary>
        private void organizzaPreselezioniDaInviareAllaCPU(ref byte in_out_presel1, ref byte in_out_presel2, ref byte in_out_presel3) {
            byte[] presels = new byte[] { in_out_presel1, in_out_presel2, in_out_presel3 };
            byte[] presels_type = new byte[] { 0, 0, 0 };
            for (byte xx = 0; xx < 3; xx++) {
                if (presels[xx] != 0) {
                    presels_type[xx] = this.getVMCDataFile().VMCSelections[presels[xx]].PreSelType;
                }
            }
            for (byte xx = 1; xx < 3; xx++) {
                if (presels_type[xx] == (byte)eSelectionMode.StepSelezione) {
                    // move step selection at first position
                    byte tmp = presels[0]; presels[0] = presels[xx]; presels[xx] = tmp;
                    tmp = presels_type[0]; presels_type[0] = presels_type[xx]; presels_type[xx] = tmp;
                }
            }
            in_out_presel1 = presels[0];
            in_out_presel2 = presels[1];
            in_out_presel3 = presels[2];
        }

        //
        private void PrepareCommandSellWarmup()
        {
            // K frame with sub-command 0x30 and six bytes from the data file's warmup buffer. The
            // reply must echo 'K' and 0x30. Its byte 4 is then 0 to confirm (state 2, timeout
            // re-armed), or anything else to drop warmup (state 0). Preparing this frame also
            // clears the pending item request.
            VMCstatus vmcState = getVMCStatus();

            byte[] warmupBuffer = getVMCDataFile().SelectionWarmupBuffer();

            byte n = 0;
            CommandCPUType = CommandCPUWithSubcommand;
            CommandCPUSubCommand = CommandCPUSubCommandSellWarmup;

            TxBufCPU[n++] = 0x23;
            TxBufCPU[n++] = CommandCPUType;
            n++; // SIZE da aggiornare a fine funzione

            TxBufCPU[n++] = CommandCPUSubCommand;

            // Frame length is 3 header bytes, the sub-command, 6 data bytes and the checksum, 11
            // in all.
            for (int i = 0; i < 6; i++)
                TxBufCPU[n++] = warmupBuffer[i];

            TxBufCPU[2] = (byte)(n + 1);
            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = n;
            RxSizeCPU = 6; 
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;

            NumCheckRequest = 0;
            vmcState.SRQ_ItemNumClear();
        }

        /// <summary>
        /// Vend request V. After the header come: selection, price low and high, a 0 byte,
        /// preselections A-C, two spare selections each with a 16-bit price, eleven 0 bytes,
        /// preselections D-F, and one byte per PreselActiveFlags entry. The price is 0 for bingo,
        /// test-vend, free-vend or RFID jug cases. Otherwise it comes from the price list in use,
        /// or from the cash/token list when that list is 0xFF. The reply decides between CheckOK
        /// (89), CheckWait (87) and KO.
        /// </summary>
        private void PrepareCommandSellRequest_V()
        {
            byte n = 0;
            VMCstatus vmcState = getVMCStatus();

            CommandCPUType = CommandCPUSellRequest_V;

            TxBufCPU[n++] = 0x23;
            TxBufCPU[n++] = CommandCPUType;
            n++; // SIZE da aggiornare a fine funzione
            TxBufCPU[n++] = vmcState.SelectionPressed;

            // PRICE!!!!
            if (vmcState.IsBingoSelection() || vmcState.selectionMode==eSelectionMode.TestVend || vmcState.selectionMode == eSelectionMode.FreeVend || vmcState.isRFIDjugPresent) {
                vmcState.SelPriceGPU = 0;
            } else {
                byte prezioIndex = getVMCDataFile().GetPriceListInUse();
                if (prezioIndex == 0xFF) {
                    prezioIndex = getVMCDataFile().VMCPay.PriceListCashExecToken;
                }
                vmcState.SelPriceGPU = getVMCDataFile().GetSelectionPrice(vmcState.SelectionPressed, prezioIndex);
            }
            Globals.DEBUGMSG(string.Format("PrepareCommandSellRequest_V | SEL: {0} | PRICE: {1}", vmcState.SelectionPressed, vmcState.SelPriceGPU), Color.DarkGreen);
            
            //
            TxBufCPU[n++] = (byte)(vmcState.SelPriceGPU & 0x00FF);            // price low
            // Example: a price of 300 goes out as low byte 0x2C and high byte 0x01.
            TxBufCPU[n++] = (byte)(vmcState.SelPriceGPU / 256);
            TxBufCPU[n++] = 0x00;                                       // changeMakerMinCoin	    

            byte presel1 = vmcState.PreselActive[0];
            byte presel2 = vmcState.PreselActive[1];
            byte presel3 = vmcState.PreselActive[2];
            
            TxBufCPU[n++] = presel1;   // preselA
            TxBufCPU[n++] = presel2;   // preselB
            TxBufCPU[n++] = presel3;   // preselC
            TxBufCPU[n++] = vmcState.selSpare1;
            TxBufCPU[n++] = (byte)(vmcState.selSpare1Price & 0x00FF);
            TxBufCPU[n++] = (byte)(vmcState.selSpare1Price / 256);
            TxBufCPU[n++] = vmcState.selSpare2;
            TxBufCPU[n++] = (byte)(vmcState.selSpare2Price & 0x00FF);
            TxBufCPU[n++] = (byte)(vmcState.selSpare2Price / 256);
            TxBufCPU[n++] = 0;
            TxBufCPU[n++] = 0; // was selection setup flags (ice/cup cold/form)
            TxBufCPU[n++] = 0; // evadts delay
            TxBufCPU[n++] = 0; // evadts baseAdr
            TxBufCPU[n++] = 0; // evadts datasize
            TxBufCPU[n++] = 0; // evadts units
            TxBufCPU[n++] = 0; // evadts freqDiv
            TxBufCPU[n++] = 0; // venova encoding
            TxBufCPU[n++] = 0; // frozen ice
            TxBufCPU[n++] = 0; // pwm speed percent
            TxBufCPU[n++] = 0; // abilitazione caffe 2

            TxBufCPU[n++] = vmcState.PreselActive[3];   // preselD
            TxBufCPU[n++] = vmcState.PreselActive[4];   // preselE
            TxBufCPU[n++] = vmcState.PreselActive[5];   // preselF
            // With a nonzero MDB offset, the preselF byte becomes 0x66 when there is no cup, and
            // the preselE byte becomes 0x65 when the pressed selection has cup-size flag 1.
            // SelectionPressed is 1-based, hence the - 1.
            if ((getVMCDataFile().VMCPay.MDBOffsetSel) != 0)
            {
                if (getVMCDataFile().noCup)
                    TxBufCPU[n - 1] = 0x66;

                if ((getVMCDataFile().VMCSelections[getVMCStatus().SelectionPressed - 1]).FlagCupSize == 1)
                    TxBufCPU[n - 2] = 0x65;
            }

            //Gestione del campo Esclusioni presenti all'interno della request della SEL
            for (int i = 0; i < getVMCStatus().PreselActiveFlags.Length; i++)
            {
                // One byte per exclusion flag follows the fixed part.
                TxBufCPU[n++] = getVMCStatus().PreselActiveFlags[i];
            }

            // With N exclusion flags the frame is 31 + N bytes, checksum included.
            TxBufCPU[2] = (byte)(n + 1);
            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            Additional_microDelayTx = 2;
            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = n;
            RxSizeCPU = 7;
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;

            NumCheckRequest = 0;
            vmcState.SRQ_ItemNumClear();
        }
        //
        private void PrepareCommandSellRequestCheck_v()
        {
            // Re-check frame v with selection and price, sent on each free tick while ComStatus is
            // CheckWait. Its reply can also carry the credit and a price-received flag.
            byte n = 0;

            CommandCPUType = CommandCPUSellRequestCheck_v;

            TxBufCPU[n++] = 0x23;
            TxBufCPU[n++] = CommandCPUType;
            TxBufCPU[n++] = 7;
            
            TxBufCPU[n++] = getVMCStatus().SelectionPressed;
            TxBufCPU[n++] = (byte)(getVMCStatus().SelPriceGPU & 0x00FF);            // price low
            TxBufCPU[n++] = (byte)(getVMCStatus().SelPriceGPU / 256);

            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = n;
            RxSizeCPU = 7;
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;
        }
        //
        public void PrepareCommandSellRequestDeny(byte restype)
        {
            // J frame refusing the pending selection with one of the SRQDeny codes. It reuses
            // TxBufCPU and the channel state, replacing any frame not yet written. Its reply
            // returns the state machine to Init with FINISHED_KO.
            byte n = 0;

            CommandCPUType = CommandCPUSellRequestCheckDeny;

            TxBufCPU[n++] = 0x23;
            TxBufCPU[n++] = this.CommandCPUType;
            TxBufCPU[n++] = 8;

            TxBufCPU[n++] = getVMCStatus().SelectionPressed;
            TxBufCPU[n++] = (byte)(getVMCStatus().SelPriceGPU & 0x00FF);            // price low
            TxBufCPU[n++] = (byte)(getVMCStatus().SelPriceGPU / 256);
            TxBufCPU[n++] = restype;

            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            TxCurrentCPU = 0;
            TxSizeCPU = n;
            RxCurrentCPU = 0;
            RxSizeCPU = 7;
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;

            getVMCStatus().SRQ_ItemNumClear();
        }

        /// <summary>
        /// Start command S. Device tests and manual washing take their frame from the timing-test
        /// builder. Otherwise the data file builds the timing frame for selectionToBeIgnited with a
        /// price-list index. That index is 1 for bingo, test-vend, free-vend or RFID jug cases;
        /// otherwise it is the list in use, or the cash/token list when that is 0xFF, and a 0
        /// becomes 1. The builder returns the checksum position.
        /// </summary>
        private void PrepareCommandStartSelection_S()
        {
            byte cmdBufferLenght;
            byte prezioIndex;

            CommandCPUType = CommandCPUStartSelection_S;

            if (getVMCStatus().selectionMode == eSelectionMode.DeviceTest || getVMCStatus().selectionMode == eSelectionMode.WashingManual)
            {
                cmdBufferLenght = getVMCDataFile().PrepareSelTimingTestSel(TxBufCPU);
            }
            else
            {
                prezioIndex = 0xFF;
                if (getVMCStatus().IsBingoSelection() || getVMCStatus().selectionMode == eSelectionMode.TestVend || getVMCStatus().selectionMode == eSelectionMode.FreeVend || getVMCStatus().isRFIDjugPresent) {
                    prezioIndex = (byte)1;  // hotPrice
                } else {
                    prezioIndex = getVMCDataFile().GetPriceListInUse();
                    if (prezioIndex == 0xFF) prezioIndex = getVMCDataFile().VMCPay.PriceListCashExecToken;
                }
                if (prezioIndex == 0) prezioIndex = 1;

                Globals.DEBUGMSG(string.Format("COMMAND START SELECTION S | SEL NR: {0} | PL: {1} ", getVMCStatus().selectionToBeIgnited, prezioIndex),Color.DarkGreen);

                cmdBufferLenght = getVMCDataFile().PrepareSelTiming(TxBufCPU, getVMCStatus().selectionToBeIgnited, prezioIndex);
            }

            TxBufCPU[2] = (byte)(cmdBufferLenght + 1);
            TxBufCPU[cmdBufferLenght++] = EvalChecksum(TxBufCPU, cmdBufferLenght - 1);

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = cmdBufferLenght;
            RxSizeCPU = 4;
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;
        }

        /// <summary>
        /// Sends the next chunk of PrinterString, up to 176 characters, in a T frame. After the
        /// final chunk it appends the barcode bytes when requested, then a fixed trailer. The worst
        /// case is 4 + 176 + 17 + 8 + 1 = 206 bytes, which fits TxBufCPU. The reply sets
        /// RequestPrinter to 1 while text remains and to 2 once all of it has gone.
        /// </summary>
        private void PrepareCommandPrinter()
        {
            byte n = 0;

            CommandCPUType = CommandCPUPrinter;

            TxBufCPU[n++] = 0x23;
            TxBufCPU[n++] = CommandCPUType;
            TxBufCPU[n++] = 0;
            // Byte 3 is a fixed 0 ahead of the text.
            TxBufCPU[n++] = 0;

            int len;
            if ((PrinterString.Length - PrintBufferIndex) > PrinterMaxBufSize)
                len = PrinterMaxBufSize;
            else
                len = PrinterString.Length - PrintBufferIndex;

            // GetBytes writes straight into TxBufCPU at offset 4. Code page 1252 encodes one byte
            // per character, so len characters take len bytes.
            myEncodingPrinter.GetBytes(PrinterString, PrintBufferIndex, len, TxBufCPU, n);

            n += (byte)len;
            PrintBufferIndex += (Int16)len;

            DebugCounter_AAA++;
            DebugCounter_BBB = len;
            if (PrintBufferIndex == PrinterString.Length)
            {
                if (PrinterRequestBarcode)
                {
                    PrinterRequestBarcode = false;
                    // IN CASO INSERISCO CODICE A BARRE
                    TxBufCPU[n++] = 0x1D;
                    TxBufCPU[n++] = 0x6B;
                    TxBufCPU[n++] = 2;
                    // Encodes exactly 13 characters from PrinterStringBarcodeNum. A shorter string
                    // makes GetBytes throw.
                    myEncodingPrinter.GetBytes(PrinterStringBarcodeNum, 0, 13, TxBufCPU, n);
                    n += 13;
                    TxBufCPU[n++] = 0;
                }
                // MODIFICA : 19/04/2011 : cambiamento codice di taglio
                // in esp on card prima c'era 1B 6D ora c'è 1B 4A F0  1B 6D
                TxBufCPU[n++] = 0x1B;
                TxBufCPU[n++] = 0x4A;
                TxBufCPU[n++] = 0xF0;
                TxBufCPU[n++] = 0x1B;
                TxBufCPU[n++] = 0x6D;
                // FINE MODIFICA ------------
                TxBufCPU[n++] = 0x1B;
                TxBufCPU[n++] = 0x4A;
                TxBufCPU[n++] = 0x90;
            }

            TxBufCPU[2] = (byte)(n + 1);
            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            Additional_microDelayTx = 0;

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = n;
            RxSizeCPU = 4;
            timeoutRxCPUMSec = Globals.getTimeNowMSec()+ 2000; // 500 msec troppo poco per la stampa
            CommunicationCPUStatus = Comm_CPU_Tx;
        }

        /// <summary>
        /// G frame: '#', 'G', length, CommandCPUGettType, a 0 byte, then type-specific parameters,
        /// mostly 16-bit values sent low byte first. Types not listed below get no parameters.
        /// </summary>
        private void PrepareCommandGett()
        {
            byte n = 0; // # cmd L Subcmd SubSubCmd Checksum
            CommandCPUType = CommandCPUGett;

            TxBufCPU[n++] = 0x23;
            TxBufCPU[n++] = CommandCPUType;
            TxBufCPU[n++] = 0;

            TxBufCPU[n++] = CommandCPUGettType;
            TxBufCPU[n++] = 0; // ristvuto dalla CPU
            // Grinder rotation: the param byte selects grinder A (0) or B (any other value),
            // followed by that grinder's 16-bit rotation value.
            if (CommandCPUGettType == CommandCPUGettType_Varigrind_SetRotation) {
                TxBufCPU[n++] = (byte)(CommandCPUGettParam);
                if (CommandCPUGettParam==0) {
                    TxBufCPU[n++] = (byte)(getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_A);
                    TxBufCPU[n++] = (byte)(getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_A / 256);
                } else {
                    TxBufCPU[n++] = (byte)(getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_B);
                    TxBufCPU[n++] = (byte)(getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_B / 256);
                }
            } else if (CommandCPUGettType == CommandCPUGettType_EnableDisablePaymentSys) {
                TxBufCPU[n++] = (byte)(CommandCPUGettParam);

                TxBufCPU[n++] = (byte)(CommandCPUGettParam / 256);
            } else if (CommandCPUGettType == CommandCPUGettType_ManualEjectCoin) {
                TxBufCPU[n++] = (byte)(CommandCPUGettParam);
                TxBufCPU[n++] = 0x01;
            } else if (CommandCPUGettType == CommandCPUGettType_GetDataAudit) {
                TxBufCPU[n++] = (byte)(CommandCPUGettParam);

                TxBufCPU[n++] = (byte)(CommandCPUGettParam / 256);
            } else if (CommandCPUGettType == CommandCPUGettType_ResetCounterDA) {
                TxBufCPU[n++] = (byte)(CommandCPUGettParam);

                TxBufCPU[n++] = (byte)(CommandCPUGettParam / 256);
            } else if (CommandCPUGettType == CommandCPUGettType_PrintDataAudit) {
                // Data-audit print: bytes 5-6 start as 8 and 0, then byte 5 is overwritten with
                // the length of the machine-ID text that follows. A 30-character text leaves bytes
                // 5-6 as 30 and 0.
                TxBufCPU[n++] = 0x08;
                TxBufCPU[n++] = 0x00;

                String firstLine = "PELLAREL\r" + GetPellarelID();
                myEncodingPrinter.GetBytes(firstLine, 0, firstLine.Length, TxBufCPU, n);
                n += (byte)firstLine.Length;

                TxBufCPU[5] = (byte)firstLine.Length;
            } else if (CommandCPUGettType == CommandCPUGettType_LavaggioSanitario) {
                TxBufCPU[n++] = (byte)CommandCPUGettParam;
                TxBufCPU[n++] = (byte)(CommandCPUGettParam / 256);
                TxBufCPU[n++] = LavaggioSanitario_state;
            } else if (CommandCPUGettType == CommandCPUGettType_XtraCommand) {
                TxBufCPU[n++] = (byte)CommandCPUGettParam;
            } else if (CommandCPUGettType == CommandCPUGettType_EvaDtsGetRecord) {
                TxBufCPU[n++] = (byte)EvaDtsSequenceNumber;
                TxBufCPU[n++] = (byte)(EvaDtsSequenceNumber / 256);
            } else if (CommandCPUGettType == CommandCPUGettType_TMON_WRITE_XML) {
                Globals.DEBUGMSG("TMON: CommandCPUGettType_TMON_WRITE_XML " + TMON_SequenceNumber.ToString());
                TxBufCPU[n++] = (byte)TMON_SequenceNumber;
                TxBufCPU[n++] = (byte)(TMON_SequenceNumber / 256);
            } else if (CommandCPUGettType == CommandCPUGettType_TMON_SEND_RESULT_CPU) {
                Globals.DEBUGMSG("TMON: CommandCPUGettType_TMON_SEND_RESULT_CPU");
                TxBufCPU[n++] = (byte)CommandCPUGettParam;
            } else if (CommandCPUGettType == CommandCPUGettType_TMON_READ_XML) {
                Globals.DEBUGMSG("TMON: preparing CommandCPUGettType_TMON_READ_XML: seq=" + TMON_SequenceNumber.ToString() + ", buffersize=" + TMON_File_Buffer_size.ToString() + ", buffer index=" + TMON_File_Buffer_index.ToString());
                TxBufCPU[n++] = (byte)TMON_SequenceNumber;
                TxBufCPU[n++] = (byte)(TMON_SequenceNumber / 256);

                int DimToTx = 0;
                // It is the last packet when the rest fits in 220 bytes: flag 1 plus the
                // remainder. Otherwise the flag is 0 and the cut is found by scanning back from
                // index + 220 for ';', '>' or CR. The chunk stops just before that byte, which
                // then starts the next packet. Example: index 0, size 1000, '>' at 215 and none in
                // 216-220 gives 215 bytes. If no such byte is found down to index + 1, all 220 go.
                if ((TMON_File_Buffer_index + TMON_MAX_TX_BUFFER_SIZE) >= TMON_File_Buffer_size) {
                    // è l'ultimo pacchetto !
                    TxBufCPU[n++] = 1;
                    TMON_flag_last_packet = true;
                    DimToTx = TMON_File_Buffer_size - TMON_File_Buffer_index;
                } else {
                    TxBufCPU[n++] = 0;
                    TMON_flag_last_packet = false;
                    // determina punto di taglio:  deve essere prima di un ';', '>' oppure 'CR'
                    bool flag = true;
                    int index = TMON_File_Buffer_index + TMON_MAX_TX_BUFFER_SIZE;
                    while (flag) {
                        if (index == TMON_File_Buffer_index) {
                            // non l'ha trovato !!
                            DimToTx = TMON_MAX_TX_BUFFER_SIZE;
                            flag = false;
                        } else if ((TMON_File_Buffer[index] == 0x3b) || (TMON_File_Buffer[index] == 0x3e) || (TMON_File_Buffer[index] == 0x0d)) {
                            DimToTx = index - TMON_File_Buffer_index;
                            flag = false;
                        } else
                            index--;
                    }
                }
                Globals.DEBUGMSG("DimToTx=" + DimToTx.ToString());
                for (int i = 0; i < DimToTx; i++) {
                    TxBufCPU[n++] = (byte)TMON_File_Buffer[TMON_File_Buffer_index++];
                }
            }

            TxBufCPU[2] = (byte)(n + 1); // Size
            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = n;
            RxSizeCPU = 4;
            // G replies get a 50 s deadline, 50 times the usual one.
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec * 50;
            CommunicationCPUStatus = Comm_CPU_Tx;
        }

        
        public void runDeviceTest(byte deviceID, ushort durationUSec, byte param1, byte param2)
        {
            runDeviceTest(deviceID, durationUSec, param1, param2, false, false, false);
        }
        /// <summary>
        /// Queues a single-device test as a selection. It fills the status object and normalises
        /// param1. Espresso gets at least 20: 5 becomes 20. Hot and cold valves and the hot mixer
        /// fall back to normal speed unless given one of their three speed values. It then jumps
        /// the state machine straight to CheckOK, so the next free tick runs the warmup check and S
        /// with the timing-test builder.
        /// </summary>
        public void runDeviceTest(byte deviceID, ushort durationUSec, byte param1, byte param2,  bool testPalette, bool testTeaBag, bool testCover)
        {
            Globals.DEBUGMSG("VMCCom::runDeviceTest() -> deviceID=" + deviceID.ToString() + ",durationUSec=" + durationUSec.ToString() + ",param1=" + param1.ToString());

            getVMCStatus().selectionMode = eSelectionMode.DeviceTest;
            getVMCStatus().TestPaletteON = testPalette;
            getVMCStatus().TestTeaBagON = testTeaBag;
            getVMCStatus().TestCoverON = testCover;
            getVMCStatus().DeviceID = deviceID;
            getVMCStatus().DurationTime = durationUSec;

            VMCdataFile vmcDataFile = getVMCDataFile();
            if (vmcDataFile.isIgnition_Espresso(deviceID)) {
                if (param1 < 20) param1 = 20;
            } else if (vmcDataFile.IsIgnition_EVhot(deviceID) || vmcDataFile.IsIgnition_EVCold(deviceID)) {
                if (param1 != Globals.valveSpeedToInteger(eValveSpeed.slow)
                    && param1 != Globals.valveSpeedToInteger(eValveSpeed.normal)
                    && param1 != Globals.valveSpeedToInteger(eValveSpeed.fast)
                ) {
                    param1 = Globals.valveSpeedToInteger(eValveSpeed.normal);
                }
            } else if (vmcDataFile.isIgnition_MixerHot(deviceID)) {
                if (param1 != Globals.mixerSpeedToInteger(eMixerSpeed.slow)
                    && param1 != Globals.mixerSpeedToInteger(eMixerSpeed.normal)
                    && param1 != Globals.mixerSpeedToInteger(eMixerSpeed.fast)
                ) {
                    param1 = Globals.mixerSpeedToInteger(eMixerSpeed.normal);
                }
            }
            getVMCStatus().SelParam1 = param1;
            getVMCStatus().SelParam2 = param2;

            ComStatus = ComStatusSelRequestCheckOK;
            getVMCStatus().SetSelectionRequestToCPU();

        }

        // -------------------------------------
        // Acquisizione EVA, DTS da scheda CPU
        public bool Init_EvaDtsDaqFromCPU() {
            // Starts an audit-record download using G type 13, from sequence 0, into a fresh
            // 100000-byte array. The fields are set on the instance from Globals.getVMCCom(). Each
            // reply appends its payload and requests the next sequence until byte 4 is nonzero. It
            // returns true in every case.
            VMCcom vmcCom = Globals.getVMCCom();

            Flag_isDataAuditFromCpuActive = true;
            vmcCom.EvaDtsArrayIndex = 0;
            vmcCom.EvaDtsSequenceNumber = 0;
            vmcCom.EvaDtsArray = new byte[EvaDtsArray_Size];
            vmcCom.ComErrorCounterTimeout = 0;

            // Prepara primo comando
            vmcCom.CommandCPUGettType = VMCcom.CommandCPUGettType_EvaDtsGetRecord;
            vmcCom.RequestCPUGett = 1;
            return true;
        }
        public bool EvaDts_IsAcquireActive() {
            return Flag_isDataAuditFromCpuActive;
        }

        /// <summary>
        /// Replaces the destination file with the first EvaDtsArrayIndex bytes of the array, that
        /// is, only the audit data received so far.
        /// </summary>
        public void Eva_WriteFileFromArray(String destFileFullPath) {
            if (File.Exists(destFileFullPath)) File.Delete(destFileFullPath);
            FileStream outputStream = new FileStream(destFileFullPath, FileMode.Create);
            BinaryWriter outputFile = new BinaryWriter(outputStream);

            outputFile.Write(Globals.getVMCCom().EvaDtsArray, 0, (int)Globals.getVMCCom().EvaDtsArrayIndex);

            outputFile.Close();
            outputStream.Close();
        }

        /// <summary>
        /// Advances the exchange in flight. In Tx it writes the whole frame and returns; in Rx it
        /// reads whatever has arrived. A reply starts at the first 42 (0x2A) byte and earlier bytes
        /// are dropped, except after a reset frame, where any first byte is taken. Byte 1 sets the
        /// expected length, and when that many bytes are in, InterpretaRispostaCPU runs. Bytes
        /// after a complete reply stay in the port for the next read.
        /// </summary>
        private void GestioneTxRxCPU()
        {
            if (CommunicationCPUStatus == Comm_CPU_Free)
                return;

            if (CommunicationCPUStatus == Comm_CPU_Tx)
            {
                TxAllDataCPU(1);
                return;
            }

            if (CommunicationCPUStatus != Comm_CPU_Rx)
                return;

            int bytesToRead = serialCPU.BytesToRead;
            // The timeout counts only when nothing is waiting, so a reply that is still arriving
            // is not cut off.
            if ((bytesToRead == 0) && (Globals.getTimeNowMSec() > timeoutRxCPUMSec))
            {
                Globals.DEBUGMSG("Timeout CPU Rx (" + ((char)CommandCPUType) + ") " + ComErrorCounterTimeout.ToString());
                
                // During a vend request a timeout only moves the state machine to KO, which sends
                // an R poll next.
                if (getVMCStatus().isSelectionRequestToCPU() == true)
                {
                    ComStatus = ComStatusSelRequestCheckKO;
                    EndCommandCPU();
                    
                    return;
                }

                // Timeouts on B, N and a free the channel silently and the chain stops there.
                // During InitialCheck, requestInitialParameter restarts it from P once its 4 s
                // window has passed.
                if ((CommandCPUType == CommandCPUVersion_B) || (CommandSelDisplayName_N == CommandCPUType) || (CommandCPUInitialParameters_a == CommandCPUType))
                {
                    EndCommandCPU();
                    return;
                }

                getVMCStatus().ClearVMCstatusCom();

                ComErrorString = " TimeoutResponse " + ComErrorCounterTimeout.ToString();
                ComErrorCounterTimeout++;
                EndCommandCPU();

                // Every fourth consecutive timeout inverts the CPU port's RTS, so the line
                // alternates between its two levels until replies return. The touch port's RTS is
                // held high.
                if (ComErrorCounterTimeout >= 4)
                {
                    String rs232IsolatorInfo = "with";
                    if (serialCPU.RtsEnable) rs232IsolatorInfo = "without";

                    Globals.DEBUGMSG("Try " + rs232IsolatorInfo + " RS232Isolator " + ComErrorCounterTimeout.ToString() + " [" + COMERRORCounter.ToString() + "] " + bRequestInitialParameter.ToString() + " , " + RxCurrentCPU.ToString());
                    // invert rts enabled
                    serialCPU.DtrEnable = false;

                    serialCPU.RtsEnable = !serialCPU.RtsEnable;
                    serialTouch.DtrEnable = false;
                    
                    serialTouch.RtsEnable = true;
                    ComErrorCounterTimeout = 0;
                    COMERRORCounter++;
                }
                
                return;
            }

            while (bytesToRead > 0)
            {
                try
                {
                    serialCPU.Read(CPUBytesTemp, 0, 1);
                    // After an RTS inversion, the byte just read is logged instead of framed. If
                    // more bytes are waiting, the port is flushed, the counters are cleared and
                    // the initial-parameter chain is reset to 0. Either way the method returns
                    // with the channel still in Rx.
                    if (COMERRORCounter > 0)
                    {
                        Globals.DEBUGMSG(string.Format("!!! {0} [{1}] {2}, {3}: {4}->{5}", ComErrorCounterTimeout, COMERRORCounter, bRequestInitialParameter, RxCurrentCPU, bytesToRead, CPUBytesTemp[0]));
                        if (bytesToRead > 1)
                        {
                            serialCPU.ReadExisting();
                            ComErrorCounterTimeout = 0;
                            COMERRORCounter = 0;

                            // richiedi di nuovo la versione!
                            bRequestInitialParameter = 0;
                        }
                        
                        return;
                    }
                    if ((RxCurrentCPU > 0) || (CPUBytesTemp[0] == 42) || (CommandCPUType == CommandCPUReset))
                    {
                        bytesToRead--;
                        RxBufCPU[RxCurrentCPU] = CPUBytesTemp[0];
                        // Byte 1 of every reply is its total length, checksum included.
                        if (RxCurrentCPU == 1) 
                            RxSizeCPU = RxBufCPU[1];

                        RxCurrentCPU++;
                        COMERRORCounter = 0;

                        if (RxCurrentCPU == RxSizeCPU)
                        {
                            InterpretaRispostaCPU();
                            return;
                        }
                        
                        continue;
                    } 
                    bytesToRead--;
                    
                    continue;
                }
                catch (Exception)
                {
                    // A read failure drops the exchange. A vend request in progress moves to
                    // Error, which sends an R poll next.
                    getVMCStatus().ClearVMCstatusCom();
                    ComErrorString = " RxException " + ComErrorCounterGen.ToString();
                    ComErrorCounterGen++;
                    
                    EndCommandCPU();
                    if (getVMCStatus().isSelectionRequestToCPU() == true)
                        ComStatus = ComStatusError;
                }
            }
        }

        // ---------------------
        private void EndCommandCPU()
        {
            // Frees the channel and restarts the idle count, so an R poll follows four idle ticks
            // later.
            if (CommandCPUType != CommandCPUCheckStatus_R) Globals.DEBUGMSG(string.Format("VMCCom::EndCommandCPU({0})", CommandCPUType));
            CommCPUidleCounter = 0;
            CommunicationCPUStatus = Comm_CPU_Free;

            RxBufCPU[0] = 0;
            RxBufCPU[1] = 0;
            RxBufCPU[2] = 0;
            RxBufCPU[3] = 0;
        }

        // ----------------------
        private byte TxAllDataCPU(byte microDelayTx)
        {
            // Logs the unsent part of the frame, but only while the channel is enabled.
            if (CommCPUEnableFlag != 0) Globals.DEBUG_COMM_MSG(TxBufCPU, TxCurrentCPU, TxSizeCPU - TxCurrentCPU);

            try
            {
                // Writes byte by byte from TxCurrentCPU. After each byte it busy-waits for 2500
                // ticks of Stopwatch elapsed time; TimeSpan ticks are 100 ns, so that is 0.25 ms,
                // or about 2.25 ms extra for a 9-byte frame. It returns 0 and switches the channel
                // to Rx on success, and 1 after a write failure.
                int posIniziale = TxCurrentCPU;

                //Write Buffered Messages
                while (TxCurrentCPU < TxSizeCPU)
                {
                    serialCPU.Write(TxBufCPU, TxCurrentCPU, 1); // byte x byte (because SerialPort have internal buffer!)

                    StopWatchSerial.Reset();
                    StopWatchSerial.Start();

                    // Gestione TimeOut "RTS CPU" (dipendente da velocità porta)
                    long msecTimeout = 2500; // per 115200
                    long halfmSec = 22;
                    while (StopWatchSerial.Elapsed.Ticks < msecTimeout) { halfmSec++; }

                    halfmSec = 30;
                    
                    TxCurrentCPU++;
                }

                // Once a reset frame (0x23, 85) has been written with a GUI restart pending, the
                // current form is closed with FORCE_RESTART and the request is cleared.
                if ((TxBufCPU[posIniziale] == 0x23) && (TxBufCPU[posIniziale+1] == 85))
                {
                    if ((RequestReset == eResetRequest.CPU_AND_GPU) || (RequestReset == eResetRequest.ONLY_GPU))
                    {
                        Globals.CloseCurrentFormWithCode( eFormRetCode.FORCE_RESTART);

                        RequestReset = eResetRequest.NONE;
                    }
                }
            }
            catch (Exception txUsciReatt)
            {
                // On a write failure the port is closed and the exchange is dropped; a vend
                // request moves to Error. The port is reopened after 2 ms. The timer is switched
                // back on because callers in the tick have it stopped.
                getVMCStatus().ClearVMCstatusCom();
                serialCPU.Close();
                ComErrorString = "*Exception1W*" + ComErrorCounterGen.ToString() + "-" + txUsciReatt.Message+"**"+txUsciReatt.StackTrace;

                ComErrorCounterGen++;

                EndCommandCPU();
                if (getVMCStatus().isSelectionRequestToCPU() == true)
                    ComStatus = ComStatusError;

                Thread.Sleep(2);
                serialCPU.Open();

                myInterruptTimer.Enabled = true;
                
                return 1;
            }

            // Only a fully written frame moves the channel to Rx. The reply deadline still counts
            // from when the frame was prepared.
            CommunicationCPUStatus = Comm_CPU_Rx;

            return 0;
        }

        private void InterpretaRispostaCPU()
        {
            // Dispatches the completed reply by the command that was sent. The cases that chain
            // into another command (P, p, a, B, N) return early, so the closing EndCommandCPU
            // cannot free the channel over the frame they just prepared. Every other case ends
            // with EndCommandCPU.
            if (CommCPUEnableFlag != 0) Globals.DEBUG_COMM_MSG(RxBufCPU, 0, RxSizeCPU);

            switch (CommandCPUType)
            {
                #region CMD CommandCPUCheckStatus_R
                case CommandCPUCheckStatus_R:
                    // Only the R reply is checksum-checked. A mismatch clears the communication
                    // status and is counted in ComErrorCounterCk.
                    if (ControlChecksum(RxBufCPU, RxSizeCPU) == 0)
                    {
                        // A 5 in byte 2 sets ComStatus to KO and marks the selection as waiting
                        // for payment. The whole buffer goes to the status object either way.
                        if ((int)RxBufCPU[2] == 5) {
                            ComStatus = ComStatusSelRequestCheckKO;
                            LastSelectionStatus = eLastSelectionState.WAIT_PAYMENT;
                        }
                        getVMCStatus().SetVMCstatus(RxBufCPU);
                    }
                    else
                    {
                        getVMCStatus().ClearVMCstatusCom();
                        ComErrorCounterCk++;
                    }

                    break;
                #endregion
                #region CMD CommandCPUWithSubcommand
                case CommandCPUWithSubcommand:
                    // Accepted only for the warmup sub-command, and only when the start byte is
                    // 0x2A, byte 2 echoes 'K' and byte 3 echoes 0x30.
                    if ((RxBufCPU[0] == 0x2a) && (RxBufCPU[2] == CommandCPUWithSubcommand) && (0x30 == RxBufCPU[3]) && (CommandCPUSubCommand== CommandCPUSubCommandSellWarmup))
                    {
                        String wtMsg = String.Format("SelWarmup CPU Answer {0} -> ", RxBufCPU[4]);
                        if ((int)RxBufCPU[4] == 0)
                        {
                            getVMCDataFile().SelectionWarmupState = 2;
                            getVMCDataFile().SelectionWarmupCommandTimeoutSet();
                            wtMsg += "wait";
                        }
                        else
                        {
                            getVMCDataFile().SelectionWarmupState = 0;
                            wtMsg += "ERROR";
                        }
                        Globals.DEBUGMSG(wtMsg);
                        CommandCPUType = 0;
                    }
                    break;
                #endregion
                #region CMD CommandCPUSellRequest_V
                case CommandCPUSellRequest_V:	// Response VMC
                    // Byte 5 is the machine state. Byte 2 is 89 (CheckOK), 87 (CheckWait with
                    // WAIT_PAYMENT) or any other refusal (KO with FINISHED_KO). Bytes 3-4 carry
                    // the CPU's price, low byte first, so 2C 01 is 300. A bad start byte sets
                    // Error.
                    if (RxBufCPU[0] == 0x2a)
                    {

                        // 1) Global VMC Status Update
                        getVMCStatus().VMCstate = (eVMCState)RxBufCPU[5];
                        if ((int)RxBufCPU[2] == 89) {
                            ComStatus = ComStatusSelRequestCheckOK;
                            getVMCStatus().SelPriceCPU = (ushort)((int)RxBufCPU[3] + (int)RxBufCPU[4] * 256);
                        }
                        else
                        {
                            if ((int)RxBufCPU[2] == 87) {
                                ComStatus = ComStatusSelRequestCheckWait;
                                LastSelectionStatus = eLastSelectionState.WAIT_PAYMENT;
                            } else {
                                ComStatus = ComStatusSelRequestCheckKO;
                                LastSelectionStatus = eLastSelectionState.FINISHED_KO;
                                getVMCStatus().SelPriceCPU = (ushort)((int)RxBufCPU[3] + (int)RxBufCPU[4] * 256);
                            }
                            getVMCStatus().SelPriceCPU = (ushort)((int)RxBufCPU[3] + (int)RxBufCPU[4] * 256);
                        }
                    }
                    else
                    {
                        ComStatus = ComStatusError;
                    }
                    break;
                #endregion
                #region CMD CommandCPUSellRequestCheck_v
                case CommandCPUSellRequestCheck_v:	// Comando End Credit to pulse credit
                    // Same mapping as the V reply. A reply longer than 7 bytes also carries the
                    // credit in bytes 6-8, as a 24-bit value low byte first (10 27 00 gives
                    // 10000). One longer than 11 bytes with byte 10 nonzero marks the CPU price as
                    // received.
                    if (RxBufCPU[0] == 0x2a)
                    {
                        getVMCStatus().VMCstate = (eVMCState)RxBufCPU[5];
                        if ((int)RxBufCPU[2] == 89) {
                            ComStatus = ComStatusSelRequestCheckOK;
                            getVMCStatus().SelPriceCPU = (ushort)((int)RxBufCPU[3] + (int)RxBufCPU[4] * 256);
                        } else {
                            if ((int)RxBufCPU[2] == 87) {
                                ComStatus = ComStatusSelRequestCheckWait;
                                LastSelectionStatus = eLastSelectionState.WAIT_PAYMENT;
                            } else {
                                ComStatus = ComStatusSelRequestCheckKO;
                                LastSelectionStatus = eLastSelectionState.FINISHED_KO;
                                getVMCStatus().SelPriceCPU = (ushort)((int)RxBufCPU[3] + (int)RxBufCPU[4] * 256);
                            }
                            getVMCStatus().SelPriceCPU = (ushort)((int)RxBufCPU[3] + (int)RxBufCPU[4] * 256);
                        }

                        getVMCStatus().SelPriceCPU = (ushort)((int)RxBufCPU[3] + (int)RxBufCPU[4] * 256);
                        if (RxSizeCPU > 7)
                            getVMCStatus().VMCcredit = RxBufCPU[6] + RxBufCPU[7] * 256u + RxBufCPU[8] * 65536u;

                        if ((RxSizeCPU > 11) && (RxBufCPU[10] != 0x00))
                        {
                            getVMCStatus().SelPriceCPUreceived = true;
                        }
                    }
                    break;
                #endregion
                #region CMD CommandCPUSellRequestCheckDeny
                case CommandCPUSellRequestCheckDeny:
                    // The refused selection ends as FINISHED_KO, and the state machine is ready
                    // for a new V.
                    if (RxBufCPU[0] == 0x2a)
                    {
                        LastSelectionStatus = eLastSelectionState.FINISHED_KO;
                        ComStatus = ComStatusInit;
                    }
                    break;
                #endregion
                #region CMD CommandCPUStartSelection_S
                case CommandCPUStartSelection_S:	// Comando S
                    // Byte 2 of the S reply is the new machine state. The selection becomes
                    // active, and the state machine returns to Init for the next request.
                    if (RxBufCPU[0] == 0x2a)
                    {
                        getVMCStatus().VMCstate = (eVMCState)RxBufCPU[2];
                        getVMCStatus().SetSelectionActive();
                        ComStatus = ComStatusInit;
                        LastSelectionStatus = eLastSelectionState.FINISHED_OK;
                    }
                    break;
                #endregion
                #region CMD CommandCPUReset
                case CommandCPUReset:
                    // An 89 reply while a GUI restart is still requested reboots through
                    // Globals.RestartBoot.
                    if (RxBufCPU[2] == 89)
                    {
                        if ((eResetRequest.CPU_AND_GPU == RequestReset)
                           || (eResetRequest.ONLY_GPU == RequestReset))
                        {
                            Globals.RestartBoot();
                        }

                    }
                    break;
                #endregion
                #region CMD CommandCPUCheckForm_F
                case CommandCPUCheckForm_F:
                    if (RxBufCPU[2] != 89)
                        break;
                    break;
                #endregion
                #region CMD CommandCPUSetDateTime
                case CommandCPUSetDateTime:
                    if (RxBufCPU[2] != 89)
                        break;

                    // 2 marks the clock as accepted. The request is not sent again.
                    RequestSetDateTime = 2;
                    break;
                #endregion
                #region CMD CommandCPUInitialParameters_P
                case CommandCPUInitialParameters_P:
                    // Bytes 3-8 hold the CPU clock, year offset from 2000 first; an invalid date
                    // throws inside the try and is ignored. Longer replies add module versions as
                    // two-byte pairs at 13, 15, 17 and 19, each read only when the reply is long
                    // enough to hold it.
                    if (RxBufCPU[2] != 89)
                        break;

                    DateTime dt;
                    try {
                        dt = new DateTime(RxBufCPU[3] + 2000, RxBufCPU[4], RxBufCPU[5], RxBufCPU[6], RxBufCPU[7], RxBufCPU[8]);
                        getVMCStatus().LastSetDateFlag = DateChange.SetmyWinCeDate(dt);
                    } catch (Exception) { }

                    if (RxSizeCPU > 14)
                    {
                        getVMCStatus().VersionModuleCPU = Utils.TwoLetterVersionFromByteArray(RxBufCPU, 13);
                    }
                    if (RxSizeCPU > 16)
                    {
                        getVMCStatus().VersionModulePow = Utils.TwoLetterVersionFromByteArray(RxBufCPU, 15);
                    }
                    if (RxSizeCPU > 18)
                    {
                        getVMCStatus().VersionModuleEsp = Utils.TwoLetterVersionFromByteArray(RxBufCPU, 17);
                    }

                    if (RxSizeCPU > 20)
                    {
                        getVMCStatus().VersionModuleIce = Utils.TwoLetterVersionFromByteArray(RxBufCPU, 19);
                        Globals.DEBUGMSG(string.Format("VersionModuleIce {0} {1} -> {2}", RxBufCPU[19], RxBufCPU[20], getVMCStatus().VersionModuleIce));
                    }

                    // Chains to p at once. The return leaves the new frame queued for the next
                    // tick's send.
                    EndCommandCPU();
                    PrepareCommandInitialParameters_p();

                    return;
                #endregion
                #region CMD CommandCPUInitialParameters_p
                case CommandCPUInitialParameters_p:
                    if (RxBufCPU[2] != 89)
                    {
                        EndCommandCPU();
                        break;
                    }

                    // p accepted. A refusal frees the channel and the chain stops until
                    // requestInitialParameter restarts it.
                    bRequestInitialParameter = 3;
                    EndCommandCPU();
                    
                    PrepareCommandInitialParameters_a();
                        
                    return;
                #endregion
                #region CMD CommandCPUInitialParameters_a
                case CommandCPUInitialParameters_a:	// Response CPU -> CPU_CONFIG_REQ
                    // A refusal increments RequestInitialParameterCNT before the test below, so
                    // the chain still moves on to B. The break is reached only if that byte
                    // counter has wrapped to 0.
                    if (RxBufCPU[2] != 89)
                        RequestInitialParameterCNT++;

                    if ((RxBufCPU[2] != 89) && (RequestInitialParameterCNT <= 0))
                        break;

                    bRequestInitialParameter = 4;
                    EndCommandCPU();
                    
                    PrepareCommandCPUVersion_B();
                    return;
                #endregion
                #region CMD CommandCPUVersion_B
                case CommandCPUVersion_B:
                    if (RxBufCPU[2] != 89)
                        break;

                    // B accepted. The version text is decoded next, then the name sequence starts.
                    bRequestInitialParameter = 5;

                    String concatenate = "";

                    getVMCStatus().CPUVersionModules = String.Empty;
                    // The version text runs from byte 4 up to the checksum. Control bytes become
                    // spaces and bytes above 127 become "[n]", so 41 0A C8 yields "A [200]".
                    for (int i = 4; i < RxSizeCPU-1; i++)
                    {
                        byte ch = RxBufCPU[i];
                        
                        if (ch < 32)
                        {
                            concatenate += " ";
                        }
                        else if (ch>127)
                        {
                            concatenate += String.Format("[{0}]", (int)ch);
                        }
                        else
                        {
                            concatenate += ((char)ch).ToString();
                           
                        }
                    }
                    getVMCStatus().CPUVersionModules = concatenate;
                    EndCommandCPU();
                    currentSelNameId = 0;
                    Globals.DEBUGMSG("** sending Z0x03");
                    // Z 0x03 is written and awaited synchronously inside this handler, for up to
                    // 500 ms with the answer left unparsed, before the first N frame is prepared.
                    this.PrepareCommandInitialParameters_Z0x03();
                    this.TxAllDataCPU(1);
                    this.priv_waitCPUAnswer(500);
                    Globals.DEBUGMSG("** sending Z0x03::finished");
                    this.PrepareCommandSelDisplayName_N();
                    return;
                #endregion
                #region CMD CommandSelDisplayName_N
                case CommandSelDisplayName_N:	// Response VMC
                    // A refusal sets the counter, ends the chain at 7 and hands the channel to an
                    // R poll. On 89 the next name is prepared and state 6 records progress. When
                    // PrepareCommandSelDisplayName_N reports the list exhausted, the chain also
                    // ends at 7 and the channel gets an R poll instead.
                    if (RxBufCPU[2] != 89)
                    {
                        RequestInitialParameterCNT++;
                    }
                    if ((RxBufCPU[2] != 89) && (RequestInitialParameterCNT <= 0))
                        break;

                    if (RequestInitialParameterCNT > 0)
                    {
                        bRequestInitialParameter = 7;
                        EndCommandCPU();
                        PrepareCommandCheckStatus_R();
                        return;
                    }
                    if (PrepareCommandSelDisplayName_N())
                    {
                        bRequestInitialParameter = 7;
                        EndCommandCPU();
                        PrepareCommandCheckStatus_R();
                        return;
                    }
                    bRequestInitialParameter = 6;

                    return;
                #endregion
                #region CMD CommandCPUPrinter
                case CommandCPUPrinter:	// Response VMC
                    DebugCounter_CCC++;
                    // Any reply advances the printer, whatever its content.
                    if (PrintBufferIndex < PrinterString.Length)
                        RequestPrinter = 1;
                    else
                        RequestPrinter = 2;

                    getVMCStatus().PrinterState = 0xB0;
                    break;
                #endregion
                #region CMD CommandCPUGett
                case CommandCPUGett:
                    // Any reply counts as completion (2) unless the type-specific handling below
                    // asks for another packet.
                    RequestCPUGett = 2; // completato
                    RxSizeCPUcopy = RxSizeCPU;

                    // Bits of byte 4 map tube 15 down to tube 8, and bits of byte 5 map tube 7
                    // down to tube 0, so 0x81 in byte 4 flags tubes 15 and 8. Flags are only ever
                    // set here, never cleared. Coin counts follow in bytes 6-21, and the total
                    // value in bytes 22-25, low byte first.
                    if (CommandCPUGettType == CommandCPUGettType_CoinMechTubes)
                    {
                        Byte tmp;

                        // tubo 15-8
                        tmp = RxBufCPU[4];
                        if ((tmp & 0x80) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[15] = true;
                        if ((tmp & 0x40) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[14] = true;
                        if ((tmp & 0x20) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[13] = true;
                        if ((tmp & 0x10) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[12] = true;
                        if ((tmp & 0x08) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[11] = true;
                        if ((tmp & 0x04) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[10] = true;
                        if ((tmp & 0x02) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[9] = true;
                        if ((tmp & 0x01) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[8] = true;

                        // tubo 7-0 
                        tmp = RxBufCPU[5];
                        if ((tmp & 0x80) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[7] = true;
                        if ((tmp & 0x40) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[6] = true;
                        if ((tmp & 0x20) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[5] = true;
                        if ((tmp & 0x10) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[4] = true;
                        if ((tmp & 0x08) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[3] = true;
                        if ((tmp & 0x04) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[2] = true;
                        if ((tmp & 0x02) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[1] = true;
                        if ((tmp & 0x01) != 0)
                            getVMCStatus().CoinMech_Tubes_FullFlag[0] = true;

                        // numero monete
                        for (tmp = 0; tmp < 16; tmp++)
                            getVMCStatus().CoinMech_Tubes_NumCoins[tmp] = RxBufCPU[6 + tmp];

                        // Total Coins
                        int indice = 6 + 16;
                        getVMCStatus().CoinMech_Tubes_TotalValCoins = RxBufCPU[indice] + 256u * RxBufCPU[indice + 1] + 65536u * RxBufCPU[indice + 2] + 16777216u * RxBufCPU[indice + 3];
                    }
                    else if (CommandCPUGettType == CommandCPUGettType_CoinMechStatus)
                    {
                        // Same bit-to-coin mapping as the tube flags, marking type 1. Coin values
                        // follow as sixteen 16-bit pairs from byte 6, low byte first: coin 3 uses
                        // bytes 12-13, so 32 00 means 50.
                        Byte tmp;

                        // busy/cashbox
                        tmp = RxBufCPU[4];
                        if ((tmp & 0x80) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[15] = 1;
                        if ((tmp & 0x40) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[14] = 1;
                        if ((tmp & 0x20) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[13] = 1;
                        if ((tmp & 0x10) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[12] = 1;
                        if ((tmp & 0x08) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[11] = 1;
                        if ((tmp & 0x04) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[10] = 1;
                        if ((tmp & 0x02) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[9] = 1;
                        if ((tmp & 0x01) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[8] = 1;

                        // tube
                        tmp = RxBufCPU[5];
                        if ((tmp & 0x80) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[7] = 1;
                        if ((tmp & 0x40) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[6] = 1;
                        if ((tmp & 0x20) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[5] = 1;
                        if ((tmp & 0x10) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[4] = 1;
                        if ((tmp & 0x08) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[3] = 1;
                        if ((tmp & 0x04) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[2] = 1;
                        if ((tmp & 0x02) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[1] = 1;
                        if ((tmp & 0x01) != 0)
                            getVMCStatus().CoinMech_CoinsTypeCashBoxOrTube[0] = 1;

                        for (int i = 0; i < 16; i++)
                            getVMCStatus().CoinMech_CoinsValue[i] = (UInt16)(RxBufCPU[6 + i * 2] + 256*RxBufCPU[6 + i * 2 + 1]); 
                    }
                    else if (CommandCPUGettType == CommandCPUGettType_GetDataAuditPellarel)
                    {
                        // Type 9 copies bytes 4 through the end, checksum included, into
                        // RxBufCPUcopy. A reply shorter than 10 bytes requests again.
                        for (int i = 0; i < (RxSizeCPUcopy - 4); i++)
                            RxBufCPUcopy[i] = RxBufCPU[i + 4];

                        if (RxSizeCPU < 0x0A)
                            RequestCPUGett = 1;
                    }
                    else if (CommandCPUGettType == CommandCPUGettType_LavaggioSanitario)
                    {
                        RxBufCPUcopy[0] = RxBufCPU[4];
                        RxBufCPUcopy[1] = RxBufCPU[5];
                    }
                    else if (CommandCPUGettType == CommandCPUGettType_XtraGetNumConnected) {
                        // Counts bits 0-2 of the mask, so 0x05 gives 2.
                        getVMCStatus().XtraConnectedNum = 0;
                        getVMCStatus().XtraConnectedMask = RxBufCPU[4];
                        if ((getVMCStatus().XtraConnectedMask & 0x04) != 0) getVMCStatus().XtraConnectedNum += 1;
                        if ((getVMCStatus().XtraConnectedMask & 0x02) != 0) getVMCStatus().XtraConnectedNum += 1;
                        if ((getVMCStatus().XtraConnectedMask & 0x01) != 0) getVMCStatus().XtraConnectedNum += 1;
                    }
                    else if (CommandCPUGettType == CommandCPUGettType_EvaDtsGetRecord)
                    {
                        // The payload runs from byte 5 up to the checksum and is appended while
                        // the array has room. A 0 in byte 4 asks for the next sequence. Anything
                        // else ends the download and is kept in RxBufCPUcopy[4].
                        for (int i = 0; i < (RxSizeCPU - 5 - 1) && EvaDtsArrayIndex < EvaDtsArray.Length; i++) {
                            EvaDtsArray[EvaDtsArrayIndex++] = RxBufCPU[i + 5];
                        }
                        // Controllo presenza ultimo pacchetto
                        if (RxBufCPU[4] == 0) {
                            EvaDtsSequenceNumber++;
                            RequestCPUGett = 1;
                        } else {
                            RxBufCPUcopy[4] = RxBufCPU[4];
                            Flag_isDataAuditFromCpuActive = false;
                            CommandCPUGettType = 0;
                        }

                    }
                    else if (CommandCPUGettType == CommandCPUGettType_TMON_WRITE_XML)
                    {
                        // Received XML packets use the same payload range as audit records, with
                        // one buffer byte always kept free for the terminator. A nonzero byte 4
                        // marks the last packet. The whole XML is then parsed, which can lead to a
                        // READ_XML reply transfer, a data-file and locale reload, or a result
                        // frame reporting the error.
                        TMON_SequenceNumber++;
                        if (RxBufCPU[4] == 0)
                            TMON_flag_last_packet = false;
                        else
                            TMON_flag_last_packet = true;

                        for (int i = 0; i < (RxSizeCPU - 5 - 1) && TMON_File_Buffer_index < TMON_File_Buffer.Length - 1; i++)
                            TMON_File_Buffer[TMON_File_Buffer_index++] = RxBufCPU[i + 5];

                        if(TMON_flag_last_packet)
                        {
                            TMON_File_Buffer[TMON_File_Buffer_index] = 0; // add stop char
                            bool needReloadDF2 = false;
                            bool outerxmlrequest = false;
                            String result = getVMCDataFile().TMON_parse_XML_received(ref needReloadDF2, ref outerxmlrequest);
                            if (result != "") Globals.DEBUGMSG("VMCCom::1527  ERR = " + result);
                            TMON_status = TMON_status_FREE;
                            if (result == "")
                            {
                                if (outerxmlrequest)
                                {
                                    // send back a result
                                    Globals.DEBUGMSG("VMCCom::1527  sending back data to TMON");
                                    CommandCPUGettType = VMCcom.CommandCPUGettType_TMON_READ_XML;
                                    TMON_CPU_request_type = 3; // TMON_RESULT

                                    TMON_File_Buffer_index = 0;
                                    TMON_SequenceNumber = 0;

                                    TMON_status = TMON_status_IN_PROGRESS;

                                    TMON_timer_timeout = 0;
                                    getVMCStatus().TMON_CPU_request = 0;

                                    RequestCPUGett = 1;
                                }

                                if (needReloadDF2)
                                {
                                    // The reload path frees the channel itself and returns,
                                    // skipping the closing EndCommandCPU.
                                    EndCommandCPU();

                                    Globals.DEBUGMSG("VMCCom::1527  reloading DA2");
                                    Globals.reloadDataFile();

                                    Globals.reloadLocale();

                                    bNeedReloadFromTMON = needReloadDF2;  
                                    
                                    return;
                                }
                            }
                            else
                            {
                                // A parse error is reported back to the CPU as a type 17 G frame
                                // carrying one result byte.
                                CommandCPUGettType = VMCcom.CommandCPUGettType_TMON_SEND_RESULT_CPU;
                                CommandCPUGettParam = 78; // card error

                                RequestCPUGett = 1;
                            }
                        }
                    }
                    else if (CommandCPUGettType == CommandCPUGettType_TMON_SEND_RESULT_CPU)
                    {
                        // do nothing but free comms-tmon semaphore!
                        TMON_status = TMON_status_FREE;
                    }
                    else if (CommandCPUGettType == CommandCPUGettType_TMON_READ_XML)
                    {
                        // Each acknowledged READ_XML packet advances the sequence number. The
                        // transfer becomes FREE once the last packet is acknowledged.
                        TMON_SequenceNumber++;
                        
                        if (TMON_flag_last_packet)
                        {
                            TMON_status = TMON_status_FREE; // received by cpu!
                        }
                    }
                    break;
                #endregion
                #region CMD CommandExtended
                case CommandExtended:
                    // Only sub-command 0 (descaling) is handled. With the programming form open,
                    // the payload from byte 4 goes to the descaling form and its dialog starts.
                    if (RxBufCPU[3] != 0)
                        break;

                    if (Globals.peekCurrentFormID() == eFormID.prog) {
                        Prog.FormProg01 myForm = ((Prog.FormProg01)(Globals.peekCurrentForm()));

                        Globals.formDescaling.ReceiveBufferProcess(RxBufCPU, 4);
                        myForm.DescalingStartDialog();
                    }
                    CommunicationCPUStatus = Comm_CPU_Free;
                    CommCPUidleCounter = 0;
                    break;
                #endregion
                #region CMD CommandZ
                case CommandZ:
                    Globals.DEBUGMSG("rcv #Z len=" + RxBufCPU[1].ToString() + " cmd=" + RxBufCPU[2].ToString("X2"));
                    // Sub-command 1 replies (snack availability) go to the snack selection state
                    // along with the received length. Price-list replies are read by the
                    // synchronous download, not here.
                    if (RxBufCPU[2] == 1) {
                        Globals.statoSelezioniSnack.parseCPUAnswer(RxBufCPU, RxCurrentCPU);
                        Globals.DEBUGMSG_UPDATE_LabelSnackSel();
                    }
                    break;
                #endregion
                default:
                    break;
            }
            EndCommandCPU();
        }

        /// <summary>
        /// Returns 0 when the last of bufSize bytes equals the byte sum of those before it, and 1
        /// otherwise.
        /// </summary>
        private byte ControlChecksum(byte[] myBuf, ushort bufSize)
        {
            byte chksum = 0;
            for (ushort i = 0; i < (bufSize - 1); i++)
                chksum += myBuf[i];


            if (chksum != myBuf[bufSize - 1])
                return 1;

            return 0;
        }



        // ---------------------
        public byte EnableCommTouch()
        {
            // Sets the touch flag and drops bytes already received. The port itself stays as
            // InitCom opened it.
            CommTouchEnableFlag = 1;

            if (serialTouch.BytesToRead > 0) serialTouch.ReadExisting();
            return 0;
        }

        public byte DisableCommTouch()
        {
            CommTouchEnableFlag = 0;
            return 0;
        }

        /// <summary>
        /// Turns raw touch coordinates into a selection. It divides by TouchResDivider, clamps to
        /// 0..2047, mirrors X (raw 1000 with divider 1 gives 1047) and looks the point up as a
        /// button. A button starts a selection only when the machine is ready and none is pressed.
        /// With a nonzero TimeTh, the same button must arrive on more than TimeTh consecutive calls
        /// (TimeTh 2 fires on the third), and a different button restarts the count.
        /// </summary>
        private void CalculateTouchPosition(int tempPosX, int tempPosY)
        {
            tempPosX /= TouchResDivider;
            tempPosY /= TouchResDivider;

            if (tempPosX < TouchMinX) tempPosX = TouchMinX;
            else if (tempPosX > TouchMaxX) tempPosX = TouchMaxX;

            if (tempPosY < TouchMinY) tempPosY = TouchMinY;
            else if (tempPosY > TouchMaxY) tempPosY = TouchMaxY;

            TouchPosX = TouchMaxX - tempPosX;
            TouchPosY = tempPosY;

            byte touchButton = getVMCDataFile().GetTouchButton(TouchPosX, TouchPosY);
            getVMCStatus().LastSelectionKeyPressed = touchButton;

            if ((touchButton != 0) && (getVMCStatus().isVMCReady()) && (getVMCStatus().SelectionPressed == 0))
            {
                if (getVMCDataFile().VMCTouch.TimeTh != 0)
                {
                    if (touchButton != Touch_SelRequest_old)
                        Touch_filter = 0;

                    Touch_filter++;
                    Touch_SelRequest_old = touchButton;

                    if (Touch_filter <= getVMCDataFile().VMCTouch.TimeTh)
                        return;

                    Touch_NoPressCounter = 0;
                    Touch_filter = 0;
                    Touch_SelRequest_old = 0;
                }
                getVMCStatus().InitializeSel(touchButton);
            }
        }

        // ---------------------
        // Stampa scontrino
        public void PreparePrintStringTicket()
        {
            // Builds the receipt text and rewinds PrintBufferIndex. RequestPrinter is not set
            // here, so the tick sends nothing until another caller sets it. For non-coin payment
            // the introduced amount is taken to equal the CPU price, so change is printed only for
            // coins.
            PrinterString = "";
            byte selNum = getVMCStatus().SelectionLast;
            ushort prezzo = getVMCStatus().SelPriceCPU;

            if (getVMCStatus().paymentTypeUsed != eVMCPaymentTypeUsed.Coin)
                getVMCStatus().SelPriceIntroduced = getVMCStatus().SelPriceCPU;

            PrinterString += Globals.getLocale().msg(eMsgExt.m01);
            PrinterString += GetPellarelID() + "\r";
            PrinterString += "Boisson " + selNum.ToString() + " : " + getVMCDataFile().GetMoneyWithDecimalString(prezzo) + "€\r";
            // Tax share of a tax-inclusive price at 10%: price × 10 / 110 in integer arithmetic,
            // so 150 gives 13.
            PrinterString += "Dont TVA : " + getVMCDataFile().GetMoneyWithDecimalString((uint)(prezzo * 10 / 110)) + "€\r";
            if (getVMCStatus().paymentTypeUsed == eVMCPaymentTypeUsed.Coin)
            {
                PrinterString += "Payes:" + getVMCDataFile().GetMoneyWithDecimalString(getVMCStatus().SelPriceIntroduced) + "€ - ";
                PrinterString += "Rest:" + getVMCDataFile().GetMoneyWithDecimalString((uint)getVMCStatus().SelPriceIntroduced - (uint)prezzo) + "€\r";
            }
            PrinterString += DateTime.Now.Day.ToString() + "/" + DateTime.Now.Month.ToString() + "/" + DateTime.Now.Year.ToString() + "\r";
            PrinterString += Globals.getLocale().msg(eMsgExt.m02);

            // Accented e's become plain e, and literal backslash-r sequences from the locale texts
            // become real CR characters.
            PrinterString = PrinterString.Replace('è', 'e').Replace('é', 'e').Replace("\\r", "\r");
            PrintBufferIndex = 0;
        }

        public void PreparePrintStringDataAuditTicket(byte TicketType)
        {
            // Audit ticket: total and partial counts, right-aligned in 24 columns. Type 1 adds a
            // line pair per selection with the name cut to 25 characters, the list-0 price and the
            // selection's total count in 14 columns. A date and time line ends the ticket.
            PrinterString = "";
            PrinterString += string.Format("TOTAL SELECTIONS\r{0}\r", getVMCDataAudit().DACounter.selezioniNormali.numSelezioni.totale.ToString().PadLeft(24, ' '));
            PrinterString += string.Format("PARTIAL SELECTION\r{0}\r", getVMCDataAudit().DACounter.selezioniNormali.numSelezioni.parziale.ToString().PadLeft(24, ' '));

            if (TicketType == 1)
            {
                for (int i = 0; i < getVMCDataFile().VMCGen.NumSelections; i++)
                {
                    string selName = Globals.getLocale().GetMsgSel(i);
                    if (selName.Length > 25)
                        selName = selName.Substring(0, 25);

                    PrinterString += string.Format("S{0} {1}\r {2}€  {3}\r",
                        (i + 1).ToString().PadLeft(2, '0'),
                        selName,
                        getVMCDataFile().GetMoneyWithDecimalString(getVMCDataFile().VMCSelections[i].Prices[0]),
                        getVMCDataAudit().DACounter.selezioniNormali.dettaglioPerSelezione[i].totale.ToString().PadLeft(14, ' '));
                }
            }

            PrinterString += DateTime.Now.Day.ToString() + "/" + DateTime.Now.Month.ToString() + "/" + DateTime.Now.Year.ToString() + " " + DateTime.Now.Hour.ToString() + ":" + DateTime.Now.Minute.ToString().PadLeft(2, '0') + "\r";

            PrinterString = PrinterString.Replace('è', 'e').Replace('é', 'e').Replace("\\r", "\r");
            PrintBufferIndex = 0;
        }

        /// <summary>
        /// Short text plus a barcode. The final printer chunk adds the barcode bytes using the
        /// first 13 characters of the string passed in.
        /// </summary>
        public void PreparePrintStringBarcode(string PrinterStringBarcodeNumPassed)
        {
            PrinterString = "";
            PrinterString += "Pellarel\r";
            PrinterStringBarcodeNum = PrinterStringBarcodeNumPassed;
            PrinterRequestBarcode = true;
            PrintBufferIndex = 0;
        }

        /// <summary>
        /// Machine ID line: the configured machine name, ID_A zero-padded to 3 digits, a dash, then
        /// ID_B zero-padded to 4, so 7 and 42 give 007-0042.
        /// </summary>
        public string GetPellarelID()
        {
            VMCdataFile vmcDataFile = Globals.getVMCDataFile();
            return "N.Distrib.: " + vmcDataFile.sPellarelMachineName + vmcDataFile.VMCAdv.ID_A.ToString().PadLeft(3, '0') + "-" + vmcDataFile.VMCAdv.ID_B.ToString().PadLeft(4, '0');
        }

        /// <summary>
        /// Little-endian 32-bit read: bytes 10 27 00 00 give 10000.
        /// </summary>
        public uint Get4BytesValue(byte[] buf, byte index)
        {
            return buf[index] + buf[index + 1] * 256u + buf[index + 2] * 65536u + buf[index + 3] * 16777216u;
        }

        public bool IsCommunicationIdle()
        {
            return CommunicationCPUStatus == Comm_CPU_Free;
        }

        // porta CPU aperta e la CPU risponde (in timeout VMCstatus.ClearVMCstatusCom mette ComError)
        public bool isCPUConnectionActive()
        {
            return serialCPU != null && serialCPU.IsOpen && getVMCStatus().VMCstate != eVMCState.ComError;
        }

        // versione firmware CPU come ricevuta con la risposta B
        public string getCPUVersion()
        {
            return getVMCStatus().CPUVersionModules;
        }

        // modulo Wi-Fi (ESP) della CPU: questo protocollo non ne riceve lo stato, quindi resta "non connesso"
        byte[] ESP_STA_IPaddr = new byte[4];
        uint ESP_id;
        bool ESP_statusPart2Received;

        public bool checkStEspPart2()
        {
            return ESP_statusPart2Received;
        }

        public System.Net.IPAddress getSTA_IPaddr()
        {
            return new System.Net.IPAddress(ESP_STA_IPaddr);
        }

        public uint getESPid()
        {
            return ESP_id;
        }

        /// <summary>
        /// X frame with sub-command 0 and the descaling command byte, 6 bytes in all. Its reply is
        /// handled in the CommandExtended case.
        /// </summary>
        private void PrepareCommandDescalingRequest(byte cmd)
        {
            byte n = 0;

            CommandCPUType = CommandExtended;
            TxBufCPU[n++] = 0x23;
            TxBufCPU[n++] = CommandExtended;
            n++; // SIZE da aggiornare a fine funzione
            TxBufCPU[n++] = ExtendedSubCmdDescaling;
            TxBufCPU[n++] = cmd;

            TxBufCPU[2] = (byte)(n + 1);
            TxBufCPU[n++] = EvalChecksum(TxBufCPU, n - 1);

            Additional_microDelayTx = 0;

            TxCurrentCPU = 0;
            RxCurrentCPU = 0;
            TxSizeCPU = n;
            RxSizeCPU = 34;
            timeoutRxCPUMSec = Globals.getTimeNowMSec() + TIMEOUT_RICEZIONE_CPU_MSec;
            CommunicationCPUStatus = Comm_CPU_Tx;
        }

        // ************************************
        // ***   COMUNICAZIONE SCHEDA TOUCH   ***
        // ************************************
        private void GestioneSchedaTastiLuceX2()
        {
            // Runs only while the touch link is enabled and IsLocked(eLockMode.UNLOCK) returns
            // true.
            if ((CommTouchEnableFlag == 0) || (!Globals.getVMCDataFile().VMC_lockMode.IsLocked(eLockMode.UNLOCK)))
                return;

            VMCstatus vmcStatus = Globals.getVMCStatus();

            int bytesToRead; 
            try
            {
                bytesToRead = serialTouch.BytesToRead;

                byte[] ByteTemp = new byte[1];

                // Frames start at byte 35 (0x23) and byte 2 gives their length. When a frame
                // completes with less than a full frame still waiting, it is the newest one and
                // gets decoded; otherwise it is skipped in favour of a later one. A key from 1 to
                // NumSelections starts a selection when the machine is ready and none is pressed.
                while (bytesToRead > 0)
                {
                    serialTouch.Read(ByteTemp, 0, 1);
                    bytesToRead--;
                    if ((TouchBytesCount != 0) || (ByteTemp[0] == 35))
                    {
                        if (TouchBytesCount == 2) TouchByteRxSize = ByteTemp[0];

                        TouchBytes[TouchBytesCount] = ByteTemp[0];

                        if (TouchBytesCount < TouchBytes_size) TouchBytesCount++;

                        if (TouchBytesCount == TouchByteRxSize)
                        {
                            TouchBytesCount = 0;
                            if (bytesToRead < TouchByteRxSize)
                            {
                                TouchPosX = lettura_tastiera_LuceX2();
                                vmcStatus.LastSelectionKeyPressed = (byte)TouchPosX;

                                if (((1 <= TouchPosX) && (TouchPosX <= getVMCDataFile().VMCGen.NumSelections)) && (vmcStatus.isVMCReady()) && (vmcStatus.SelectionPressed == 0))
                                {
                                        vmcStatus.InitializeSel((byte)TouchPosX);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A read error reopens the port and restarts framing from the next start byte.
                serialTouch.Close();
                TouchBytesCount = 0;
                serialTouch.Open();
                return;
            }
        }
        /// <summary>
        /// Decodes a key-board frame. In frames of 8 bytes or more, bits 0 and 1 of byte 6 track
        /// the plus and minus keys and raise a sugar request if none is pending. Bytes 3-5 are key
        /// bitmaps: in each byte, bits 0-3 give keys 1-4 and bits 4-7 give keys 8 down to 5, offset
        /// by 8 per byte. So 0x10 in byte 3 is key 8, and 0x80 in byte 4 is key 13. The first set
        /// bit in that order wins, and no set bit gives 0.
        /// </summary>
        private byte lettura_tastiera_LuceX2()
        {

            // ------    
            // x ora utilizzo solo i tasti + e -, da scheda LUCE X2
            if (TouchByteRxSize >= 8)
            {
                if ((TouchBytes[6] & 0x01) != 0)
                {
                    getVMCStatus().SugarKeyPlus_MechPressed = 1;
                    if (getVMCStatus().SugarIncrementRequest == 0)
                        getVMCStatus().SugarIncrementRequest = 1;
                }
                else
                {
                    getVMCStatus().SugarKeyPlus_MechPressed = 0;
                }

                if ((TouchBytes[6] & 0x02) != 0)
                {
                    getVMCStatus().SugarKeyMinus_MechPressed = 1;
                    if (getVMCStatus().SugarIncrementRequest == 0)
                        getVMCStatus().SugarIncrementRequest = 1;
                }
                else
                {
                    getVMCStatus().SugarKeyMinus_MechPressed = 0;
                }

            }
            // ---------

            if ((TouchBytes[3] + TouchBytes[4] + TouchBytes[5]) == 0)
                return 0;

            // matrice tasti selezione
            if ((TouchBytes[3] & 0x01) != 0)
                return 1;
            if ((TouchBytes[3] & 0x02) != 0)
                return 2;
            if ((TouchBytes[3] & 0x04) != 0)
                return 3;
            if ((TouchBytes[3] & 0x08) != 0)
                return 4;
            if ((TouchBytes[3] & 0x10) != 0)
                return 8;
            if ((TouchBytes[3] & 0x20) != 0)
                return 7;
            if ((TouchBytes[3] & 0x40) != 0)
                return 6;
            if ((TouchBytes[3] & 0x80) != 0)
                return 5;

            if ((TouchBytes[4] & 0x01) != 0)
                return 9;
            if ((TouchBytes[4] & 0x02) != 0)
                return 10;
            if ((TouchBytes[4] & 0x04) != 0)
                return 11;
            if ((TouchBytes[4] & 0x08) != 0)
                return 12;
            if ((TouchBytes[4] & 0x10) != 0)
                return 16;
            if ((TouchBytes[4] & 0x20) != 0)
                return 15;
            if ((TouchBytes[4] & 0x40) != 0)
                return 14;
            if ((TouchBytes[4] & 0x80) != 0)
                return 13;

            if ((TouchBytes[5] & 0x01) != 0)
                return 17;
            if ((TouchBytes[5] & 0x02) != 0)
                return 18;
            if ((TouchBytes[5] & 0x04) != 0)
                return 19;
            if ((TouchBytes[5] & 0x08) != 0)
                return 20;
            if ((TouchBytes[5] & 0x10) != 0)
                return 24;
            if ((TouchBytes[5] & 0x20) != 0)
                return 23;
            if ((TouchBytes[5] & 0x40) != 0)
                return 22;
            if ((TouchBytes[5] & 0x80) != 0)
                return 21; 
            
            return 0;
        }

        #region gestione Touch PCAP
        /// <summary>
        /// returns the size of the frame received from serial, or 0 if timeout occurred.
        /// </summary>
        private byte priv_waitCPUAnswer(long timeout_msec) {
            // Blocking form of the receive loop, used by the synchronous Z exchanges. It polls
            // until a full reply arrives or the deadline passes, applies the same start-byte and
            // length rules, and leaves CommunicationCPUStatus untouched.
            long timeoutMSec = Globals.getTimeNowMSec() + timeout_msec;
            RxCurrentCPU = 0;

            while (Globals.getTimeNowMSec() < timeoutMSec) {
                int bytesToRead = serialCPU.BytesToRead;
                while (bytesToRead > 0) {
                    try {
                        serialCPU.Read(this.CPUBytesTemp, 0, 1);
                        if ((RxCurrentCPU > 0) || (CPUBytesTemp[0] == 42)) {
                            bytesToRead--;
                            RxBufCPU[RxCurrentCPU] = CPUBytesTemp[0];
                            if (RxCurrentCPU == 1)
                                RxSizeCPU = RxBufCPU[1];
                            RxCurrentCPU++;
                            if (RxCurrentCPU == RxSizeCPU) {
                                return RxCurrentCPU;
                            }
                            continue;
                        }
                        bytesToRead--;
                        continue;
                    } catch (Exception) {}
                }
            }
            return 0;
        }

        /// <summary>
        /// Synchronous price download, run from the tick with the timer stopped. For each of price
        /// lists 0-3 it sends Z sub-command 2 and waits up to 1000 ms. A reply echoing 2 and the
        /// list index carries a selection count in byte 4, followed by 16-bit prices low byte first
        /// from byte 5 (F4 01 is 500). Afterwards it saves the data file, sends a CPU reset, clears
        /// the machine status, re-arms the initial-parameter chain and closes the user form for a
        /// restart.
        /// </summary>
        private void priv_handleRecuperoPrezziDaCPU() {
            Globals.DEBUGMSG("BEGIN _handleRecuperoPrezziDaCP");
            getVMCStatus().CheckAllSelectionAvailability();
            if (Globals.peekCurrentFormID() == eFormID.user) {
                ((Form38LuceY2)(Globals.peekCurrentForm())).labBigMessage_setText("Price update in progress...",180000);
            }
            for (byte listIndex = 0; listIndex < 4; listIndex++) {
                Globals.DEBUGMSG("  asking price list " + listIndex.ToString());
                byte[] payload = new byte[] { listIndex };
                this.prepareCommandZ(VMCcom.eZCommand.z0x02_askPricesToCPU, payload);
                this.TxAllDataCPU(1);
                if (priv_waitCPUAnswer(VMCcom.TIMEOUT_RICEZIONE_CPU_MSec) > 4) {
                    if ((RxBufCPU[2] == 2)&&(RxBufCPU[3] == listIndex)) {
                        Globals.DEBUG_COMM_MSG(RxBufCPU, 0, RxCurrentCPU);
                        byte parsed_plIdx = RxBufCPU[3];
                        byte parsed_selectionCount = RxBufCPU[4];
                        byte parsed_packetSelectionOffset = 5;
                        for (byte xx = 0; xx < parsed_selectionCount; xx++) {
                            int price = 0xFFFF;
                            // C# evaluates the two post-increments left to right, so the low byte
                            // is read first.
                            price = (RxBufCPU[parsed_packetSelectionOffset++] + (RxBufCPU[parsed_packetSelectionOffset++]<<8));
                            if (xx < 6) {
                                Globals.DEBUGMSG("  list=" + parsed_plIdx.ToString() + ", sel=" + (xx + 1).ToString() + ", price=" + price.ToString());
                            }
                            ushort parsed_sel_price = (ushort)price;
                            // A price is stored only if it is below 65535, the list index is below
                            // 6 and xx is at most 64. Selection xx goes to VMCSelections[xx],
                            // counting from zero.
                            if (price < 65535 && parsed_plIdx < 6 && xx <= 64) {
                                getVMCDataFile().VMCSelections[xx].Prices[parsed_plIdx] = (ushort)parsed_sel_price;
                            }
                        }
                    }
                } else {
                    Globals.DEBUGMSG("  FAILED!");
                }
            }
            // Prices are saved before the reset frame goes out, so the restart uses the downloaded
            // values.
            getVMCDataFile().save();
            Globals.DEBUGMSG("  sending cpu reset");
            this.PrepareCommandCPUReset();
            TxAllDataCPU(1);
            this.getVMCStatus().ClearVMCstatusFull();
            Globals.DEBUGMSG("END _handleRecuperoPrezziDaCP");
            bRequestInitialParameter = 0;
            if (Globals.peekCurrentFormID() == eFormID.user) {
                ((Form38LuceY2)(Globals.peekCurrentForm())).closeWithRetCode(eFormRetCode.FORCE_RESTART);
            }
        }

        #endregion // gestione Touch PCAP

        private VMCdataFile getVMCDataFile()
        {
            return Globals.getVMCDataFile();
        }

        private VMCdataAudit getVMCDataAudit() {
            return Globals.getVMCDataAudit();
        }


        private VMCstatus getVMCStatus()
        {
            return Globals.getVMCStatus();
        }
    }
}
