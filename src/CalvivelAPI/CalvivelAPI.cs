/*
 * Runs a serial-line command server for a machine controller that handles selections, prices,
 * credit and lock mode. ThreadStart opens a COM port through InitCom and starts Process on a
 * background thread. Process gathers bytes into a 1024-byte buffer, aligns on the header byte, and
 * matches the command label against rcvPacketArray; fixed-length entries are validated by an 8-bit
 * sum or a CRC16 before dispatch. Each handler reads or changes the global machine objects from
 * Globals and usually answers through Send, which frames replies the same way. A command runs only
 * when the stored lock mode grants its table entry's eLockMode; otherwise its bytes are dropped
 * unanswered.
 */
using System;
using System.Linq;
using System.Threading;
using System.IO.Ports;
using System.Text;

namespace galneTra
{
    public class CalvivelAPI
    {
        /// <summary>
        /// One row of the receive table. PacketLen is the byte count after the header and the first
        /// label character, including payload and the trailing 8-bit sum. For example, "S1" with 3
        /// is header, 'S', '1', one payload byte, sum. A negative PacketLen is only the minimum to
        /// wait for; the handler then decides how many bytes it consumed. Crc16 adds one more byte,
        /// making a two-byte CRC instead of the sum.
        /// </summary>
        private struct ePacketRcvLen
        {
            string label;
            int packetLen;
            bool crc16;
            eLockMode lockMode;
            public ePacketRcvLen(string label, int len, bool crc16, eLockMode lockMode)
            {
                this.label = label;
                packetLen = len;
                this.crc16 = crc16;
                this.lockMode = lockMode;
            }
            public string Label
            {
                get { return label; }
            }
            public int PacketLen
            {
                get { return packetLen; }
            }
            public eLockMode LockMode
            {
                get { return lockMode; }
            }
            public bool Crc16
            {
                get { return crc16; }
            }
        }

        /// <summary>
        /// Reply result codes; only OK is sent, by DisplayMessage and SelectionParamSet.
        /// </summary>
        private enum eErrorCode : byte
        {
            OK = 0,
            SELECTION_INVALID = 1,
            GENERIC_ERR = 255
        }

        /// <summary>
        /// Process scans this table in order and takes the first label that matches, comparing only
        /// Label.Length bytes after the header. "A5" would therefore also match the first two
        /// characters of "A5b", so the longer label must come first. Required lengths with header:
        /// "A1" needs 4 bytes; "X0" needs 7+2+1 = 10; "S6" needs at least 6.
        /// </summary>
        static readonly ePacketRcvLen[] rcvPacketArray =
        {
            new ePacketRcvLen(RCV_PACKET_TYPE_API_CURR, 2, false, eLockMode.FULL),
            new ePacketRcvLen(RCV_PACKET_TYPE_MACHINE_ID, 2, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_REBOOT_ALL, 2, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_GPU_VER, 2, false, eLockMode.FULL),
            new ePacketRcvLen(RCV_PACKET_TYPE_CPU_VER_EXT,3, false, eLockMode.FULL), // don't swap order with the following
            new ePacketRcvLen(RCV_PACKET_TYPE_CPU_VER,    2, false, eLockMode.FULL),
            new ePacketRcvLen(RCV_PACKET_TYPE_SEL_START, 3, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_SEL_STATE, 2, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_SEL_PAYED_START, 5, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_BUTTON_PRESS, 3, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_LOCK_SET, 3, false, eLockMode.FULL),
            new ePacketRcvLen(RCV_PACKET_TYPE_MSG_DISPLAY, -4, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_SEL_ENABLE, 4, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_MSG_CPU_GET, 2, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_SEL_AVAIL, 2, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_SEL_PRICE, 3, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_BTN_LED_STATE, 2, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_SEL_NAME, 3, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_CUP_SENSOR, 2, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_CPU_STATE, 2, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_SALES_DAILY, 2, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_LOCK_STATE, 2, false, eLockMode.FULL),
            new ePacketRcvLen(RCV_PACKET_TYPE_SEL_PARAM_SET, 7, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_SEL_PARAM_GET, 4, false, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_DATAFILE_HEADER, 7, true, eLockMode.ONLY_API),
            new ePacketRcvLen(RCV_PACKET_TYPE_DATAFILE_CHUNK, -6, true, eLockMode.ONLY_API)
        };
        /// <summary>
        /// threadRun is set true by Process itself and cleared by ThreadStop; the loop checks it on
        /// every pass.
        /// </summary>
        Thread threadProcedure = null;
        bool threadRun = false;
        SerialPort serialCom = null;
        /// <summary>
        /// Chosen port name; once set by InitCom it is reused on later InitCom calls without
        /// rescanning.
        /// </summary>
        string serialComPort = null;
        /// <summary>
        /// ASCII '#'; every received and sent frame starts with this byte.
        /// </summary>
        const byte PACKET_HEADER = 35;
        const string RCV_PACKET_TYPE_API_CURR = "A1";
        const string RCV_PACKET_TYPE_MACHINE_ID = "A2";
        const string RCV_PACKET_TYPE_REBOOT_ALL = "A3";
        const string RCV_PACKET_TYPE_GPU_VER = "A4";
        const string RCV_PACKET_TYPE_CPU_VER_EXT = "A5b";
        const string RCV_PACKET_TYPE_CPU_VER = "A5";
        const string RCV_PACKET_TYPE_SEL_START = "S1";
        const string RCV_PACKET_TYPE_SEL_STATE = "S2";
        const string RCV_PACKET_TYPE_SEL_PAYED_START = "S3";
        const string RCV_PACKET_TYPE_BUTTON_PRESS = "S4";
        const string RCV_PACKET_TYPE_LOCK_SET = "S5";
        const string RCV_PACKET_TYPE_MSG_DISPLAY = "S6";
        const string RCV_PACKET_TYPE_SEL_ENABLE = "S7";
        const string RCV_PACKET_TYPE_MSG_CPU_GET = "C1";
        const string RCV_PACKET_TYPE_SEL_AVAIL = "C2";
        const string RCV_PACKET_TYPE_SEL_PRICE = "C3";
        const string RCV_PACKET_TYPE_BTN_LED_STATE = "C4";
        const string RCV_PACKET_TYPE_SEL_NAME = "C5";
        const string RCV_PACKET_TYPE_CUP_SENSOR = "C6";
        const string RCV_PACKET_TYPE_CPU_STATE = "C7";
        const string RCV_PACKET_TYPE_SALES_DAILY = "C8";
        const string RCV_PACKET_TYPE_LOCK_STATE = "C9";
        const string RCV_PACKET_TYPE_SEL_PARAM_SET = "PS";
        const string RCV_PACKET_TYPE_SEL_PARAM_GET = "PG";
        const string RCV_PACKET_TYPE_DATAFILE_HEADER = "X0";
        const string RCV_PACKET_TYPE_DATAFILE_CHUNK = "X1";
        /// <summary>
        /// Read position in vmcCom.EvaDtsArray during a DailySalesData transfer; reset to 0 when
        /// the transfer ends.
        /// </summary>
        UInt32 EvaDtsBufferIndex = 0;
        /// <summary>
        /// Separate from the VMCdataFile local of the same name in Process. This object supplies
        /// the CRC16, the upgrade hooks and the data-file receive handlers.
        /// </summary>
        MineRel_Files dataFile = new MineRel_Files();
        /// <summary>
        /// Payload of the "A1" reply.
        /// </summary>
        readonly byte[] MINEREL_VER = { 0x01, 0x03, 0x04 };

        /// <summary>
        /// Fails when the loop is already running or the port cannot be opened. The thread is a
        /// background thread, so it does not keep the process alive.
        /// </summary>
        public bool ThreadStart()
        {
            if (!threadRun && InitCom())
            {
                threadProcedure = new Thread(this.Process) { IsBackground = true };
                threadProcedure.Start();

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Does not join the thread. It clears the flag, then sleeps one ReadTimeout (500 ms) so
        /// the blocking Read in Process can time out. This lets the loop see the flag and close the
        /// port.
        /// </summary>
        public bool ThreadStop()
        {
            if (threadRun)
            {
                threadRun = false;
                Thread.Sleep(serialCom.ReadTimeout);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks the first port whose name, after its first three characters, parses to a number
        /// above 2. For example, COM1, COM3, COM4 gives COM3, and COM1, COM2 gives none, so the
        /// method returns false. The loop stops as soon as iPortNum is non-zero, which only happens
        /// for a number above 2.
        /// </summary>
        public bool InitCom()
        {
            if (serialComPort == null)
            {
                int iPortNum = 0;
                string[] serialPortAvaliable = SerialPort.GetPortNames();
                // Non-numeric suffixes sort last through int.MaxValue.
                if (Environment.OSVersion.Platform == PlatformID.Unix) serialPortAvaliable = System.IO.Directory.GetFiles(".", "COM*").Select(System.IO.Path.GetFileName).OrderBy(n => int.TryParse(n.Substring(3), out int k) ? k : int.MaxValue).ToArray(); // Mono opens "COMn" as ./COMn; by port number

                for (int i = 0; iPortNum == 0 && i < serialPortAvaliable.Length; i++)
                {
                    if (!int.TryParse(serialPortAvaliable[i].Substring(3), out iPortNum))
                    {
                        iPortNum = 0; // redundant
                    }
                    else if (iPortNum > 2)
                    {
                        serialComPort = serialPortAvaliable[i];
                    }
                    else
                    {
                        iPortNum = 0;
                    }
                }
            }

            if (serialComPort != null)
            {
                serialCom = new SerialPort(serialComPort, 115200);
                // Process relies on this timeout: Read throws after 500 ms without data, which
                // drives the upgrade branch, and ThreadStop waits this long.
                serialCom.ReadTimeout = 500;
                serialCom.DtrEnable = false; // prevent CPU reset on uSD app connection
                serialCom.RtsEnable = true;
                try
                {
                    // Closing a port object that was never opened is harmless here; any exception
                    // is swallowed so Open is still tried.
                    serialCom.Close();
                }
                catch { }
                try
                {
                    serialCom.Open();
                    // Bytes queued before the loop starts are dropped so the first frame starts
                    // clean.
                    if (serialCom.BytesToRead > 0) serialCom.ReadExisting();
                    return true;
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Receive loop. On each pass it reads what is available, discards bytes before the first
        /// header, and matches one frame at a time. It then removes only the bytes that frame used,
        /// keeping any following bytes for the next pass. Unrecognised data is dropped one header
        /// byte at a time until a valid frame aligns.
        /// </summary>
        public void Process()
        {
            int bufferIndex = 0;
            int bytesToRemove;
            int packetDataLen = 0;
            // ComError is not an upgradable state, so starting in an upgradable state counts as a
            // transition on the first pass.
            eVMCState lastState = eVMCState.ComError;
            VMCstatus vmcStatus = Globals.getVMCStatus();
            VMCdataFile dataFile = Globals.getVMCDataFile();

            threadRun = true;
            byte[] buffer = new byte[1024];
            while (threadRun)
            {
                // UpgradeUpdateTime is called only on a change from a non-upgradable state into an
                // upgradable one, not on every pass.
                if (vmcStatus.VMCstate != lastState)
                {
                    if (!IsSoftwareUpgradable(lastState) && IsSoftwareUpgradable(vmcStatus.VMCstate))
                        this.dataFile.UpgradeUpdateTime();
                    lastState = vmcStatus.VMCstate;
                }
                try
                {
                    // Zeroes the free tail so bytes left from earlier frames cannot be mistaken
                    // for new data.
                    Array.Clear(buffer, bufferIndex, buffer.Length - bufferIndex);
                    // Blocks up to ReadTimeout; the inner loop then drains whatever the driver
                    // already holds, up to the buffer size.
                    bufferIndex += serialCom.Read(buffer, bufferIndex, buffer.Length - bufferIndex);
                    while (threadRun && bufferIndex < buffer.Length && serialCom.BytesToRead > 0)
                    {
                        bufferIndex += serialCom.Read(buffer, bufferIndex, buffer.Length - bufferIndex);
                    }
                }
                catch
                {
                    // Reached mainly on a read timeout, so an upgrade attempt only happens when
                    // the line is idle and the machine is in an upgradable state. The port is
                    // closed when UpgradeProcedure returns true.
                    if (IsSoftwareUpgradable(lastState))
                    {
                        if (this.dataFile.UpgradeProcedure())
                            serialCom.Close();
                    }
                }
                // Finds the first header byte; bytesToRemove equals bufferIndex when there is
                // none, and then nothing is processed this pass.
                for (bytesToRemove = 0; bytesToRemove < bufferIndex; bytesToRemove++)
                {
                    if (buffer[bytesToRemove] == PACKET_HEADER)
                        break;
                }
                if (bytesToRemove < bufferIndex)
                {
                    bool rcPacketOK = false;
                    bool rcPacketPending = false;
                    int i = 0;

                    if (bytesToRemove > 0)
                    {
                        // Shifts the data so the header sits at buffer[0]; all later offsets
                        // (label at 1, payload at 3) depend on this.
                        byte[] localBuffer = new byte[bufferIndex - bytesToRemove];
                        Array.Copy(buffer, bytesToRemove, localBuffer, 0, bufferIndex - bytesToRemove);
                        Array.Copy(localBuffer, buffer, bufferIndex - bytesToRemove);
                        bufferIndex -= bytesToRemove;
                        Array.Clear(buffer, bufferIndex, buffer.Length - bufferIndex);
                    }

                    while (!rcPacketOK && i < rcvPacketArray.Length)
                    {
                        if (rcvPacketArray[i].PacketLen < 0)
                        {
                            packetDataLen = -rcvPacketArray[i].PacketLen;
                        }
                        else
                        {
                            packetDataLen = rcvPacketArray[i].PacketLen;
                        }
                        // For example, "A1" with PacketLen 2 gives 4: '#', 'A', '1', sum.
                        packetDataLen += 2; // PACKET_HEADER + 1 PKT type char at least
                        if (rcvPacketArray[i].Crc16)
                        {
                            packetDataLen += 1; // for sum check
                        }
                        if (packetDataLen <= bufferIndex)
                        {
                            byte[] current_label = new byte[rcvPacketArray[i].Label.Length];
                            Array.Copy(buffer, 1, current_label, 0, rcvPacketArray[i].Label.Length);
                            // For a negative length, a label match is enough; the handler
                            // validates the rest. A fixed entry needs its sum or CRC to match.
                            if (Encoding.ASCII.GetString(current_label, 0, current_label.Length) == rcvPacketArray[i].Label)
                            {
                                if (rcvPacketArray[i].PacketLen < 0)
                                {
                                    rcPacketOK = true;
                                }
                                else if (!rcvPacketArray[i].Crc16)
                                {
                                    // The sum covers every byte before it, header included.
                                    if (CheckSum(ref buffer, packetDataLen - 1) == buffer[packetDataLen - 1])
                                        rcPacketOK = true;
                                }
                                else if (rcvPacketArray[i].Crc16)
                                {
                                    // The CRC covers header, label and payload; it is compared
                                    // with the two bytes that follow them, read by BytesToLsbMsb.
                                    if (this.dataFile.Crc16(ref buffer, packetDataLen - 2) == this.dataFile.BytesToLsbMsb(ref buffer, packetDataLen - 2, 2))
                                        rcPacketOK = true;
                                }
                            }
                        }
                        else
                        {
                            // When fewer bytes are present than this entry needs but what is
                            // present still matches the start of its label, the frame may be
                            // incomplete. The data is then kept for the next read. A lone header
                            // (bufferIndex 1) compares empty strings and always counts as pending.
                            int availLen = Math.Min(rcvPacketArray[i].Label.Length, bufferIndex - 1);
                            if (Encoding.ASCII.GetString(buffer, 1, availLen) == rcvPacketArray[i].Label.Substring(0, availLen))
                                rcPacketPending = true;
                        }
                        i++;
                    }

                    if (rcPacketOK)
                    {
                        // The scan incremented i once past the matched entry.
                        i--;
                        // When the lock mode refuses the command, the handler is skipped and this
                        // length is still removed. The frame is consumed without a reply; for
                        // negative-length entries only the minimum length is removed.
                        int processedBufferLen = packetDataLen;
                        if (dataFile.VMC_lockMode.IsGranted(rcvPacketArray[i].LockMode))
                        {
                            // Offset of the first payload byte after header and label (3 for
                            // two-character labels), passed to the PS, PG and X0 handlers.
                            bytesToRemove = rcvPacketArray[i].Label.Length + 1/*header*/;
                            switch (rcvPacketArray[i].Label)
                            {
                                case RCV_PACKET_TYPE_API_CURR: SendApiCurrentVersion(); break;
                                case RCV_PACKET_TYPE_MACHINE_ID: SendMachineId(); break;
                                case RCV_PACKET_TYPE_REBOOT_ALL: RebootCPUandGPU(); break;
                                case RCV_PACKET_TYPE_GPU_VER: SendGPUversion(); break;
                                case RCV_PACKET_TYPE_CPU_VER_EXT: SendCPUversionExt(); break;
                                case RCV_PACKET_TYPE_CPU_VER: SendCPUversion(); break;
                                case RCV_PACKET_TYPE_SEL_START: SelectionStart(buffer[3]); break;
                                case RCV_PACKET_TYPE_SEL_STATE: SelectionState(); break;
                                case RCV_PACKET_TYPE_SEL_PAYED_START: SelectionStartCashless(buffer[3]); break;
                                case RCV_PACKET_TYPE_BUTTON_PRESS: ButtonPress(buffer[3]); break;
                                case RCV_PACKET_TYPE_LOCK_SET: MachineLock(buffer[3]); break;
                                case RCV_PACKET_TYPE_MSG_DISPLAY: processedBufferLen = DisplayMessage(ref buffer, bufferIndex); break;
                                case RCV_PACKET_TYPE_SEL_ENABLE: SelectionEnable(ref buffer); break;
                                case RCV_PACKET_TYPE_MSG_CPU_GET: DisplayCPUMessage(); break;
                                case RCV_PACKET_TYPE_SEL_AVAIL: SelectionAvailability(); break;
                                case RCV_PACKET_TYPE_SEL_PRICE: SelectionPrice(ref buffer); break;
                                case RCV_PACKET_TYPE_BTN_LED_STATE: ButtonLedState(); break;
                                case RCV_PACKET_TYPE_SEL_NAME: SelectionName(buffer[3]); break;
                                case RCV_PACKET_TYPE_CUP_SENSOR: CupSensorState(); break;
                                case RCV_PACKET_TYPE_CPU_STATE: CpuState(); break;
                                case RCV_PACKET_TYPE_SALES_DAILY: DailySalesData(); break;
                                case RCV_PACKET_TYPE_LOCK_STATE: MachineLock(); break;
                                case RCV_PACKET_TYPE_SEL_PARAM_SET: SelectionParamSet(ref buffer, bytesToRemove); break;
                                case RCV_PACKET_TYPE_SEL_PARAM_GET: SelectionParamGet(ref buffer, bytesToRemove); break;
                                case RCV_PACKET_TYPE_DATAFILE_HEADER: DataFileHeader(ref buffer, bytesToRemove); break;
                                case RCV_PACKET_TYPE_DATAFILE_CHUNK: processedBufferLen = DataFileChunk(ref buffer, bufferIndex); break;
                            }
                        }

                        // A handler returning 0 means the frame is not complete yet. Nothing is
                        // removed, and the same bytes are matched again after the next read.
                        if (processedBufferLen > 0)
                        {
                            if (processedBufferLen == bufferIndex)
                            {
                                Array.Clear(buffer, 0, buffer.Length);
                                bufferIndex = 0;
                                // When the frame used everything buffered, bytes still waiting in
                                // the driver are thrown away as well.
                                serialCom.DiscardInBuffer();
                            }
                            else
                            {
                                byte[] localBuffer = new byte[bufferIndex - processedBufferLen];
                                Array.Copy(buffer, processedBufferLen, localBuffer, 0, localBuffer.Length);
                                Array.Clear(buffer, 0, buffer.Length);
                                Array.Copy(localBuffer, buffer, localBuffer.Length);
                                bufferIndex = localBuffer.Length;
                            }
                        }
                    }
                    else if (!rcPacketPending)
                    {
                        // No entry matched and none is waiting for more bytes, so the header byte
                        // is dropped. The next pass then searches for the next header.
                        Array.Copy(buffer, 1, buffer, 0, bufferIndex - 1);
                        bufferIndex--;
                        buffer[bufferIndex] = 0;
                    }
                }
            }
            // Reached after ThreadStop clears threadRun.
            serialCom.Close();
        }

        /// <summary>
        /// States in which Process may start a software upgrade on a read timeout.
        /// </summary>
        bool IsSoftwareUpgradable(eVMCState state)
        {
            if (state == eVMCState.Disponibile ||
                state == eVMCState.Errore ||
                state == eVMCState.EnergySaving ||
                state == eVMCState.AttesaTemperatura ||
                state == eVMCState.InitialCheck)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 8-bit sum of the first len bytes, wrapping modulo 256 in the default unchecked context.
        /// For example, '#','A','1' is 35+65+49 = 149.
        /// </summary>
        byte CheckSum(ref byte[] buffer, int len)
        {
            byte sum = 0;
            for (int i = 0; i < len; i++)
            {
                sum += buffer[i];
            }
            return sum;
        }

        /// <summary>
        /// Builds header, ASCII label, optional payload, then the sum of all preceding bytes. For
        /// example, the "A1" reply with payload 1,3,4 ends with the sum 35+65+49+1+3+4 = 157. A
        /// null buffer sends only header, label and sum. Write errors return false.
        /// </summary>
        bool Send(string label, ref byte[] buffer)
        {
            Encoding enc = Encoding.ASCII;
            int bufferLen;

            bufferLen = 1 + label.Length + 1;
            if (buffer != null)
                bufferLen += buffer.Length;
            byte[] str = new byte[bufferLen];

            byte[] strHeader = enc.GetBytes(label);
            str[0] = PACKET_HEADER;
            Array.Copy(strHeader, 0, str, 1, strHeader.Length);
            if (buffer != null)
            {
                Array.Copy(buffer, 0, str, strHeader.Length + 1, buffer.Length);
            }
            str[str.Length - 1] = CheckSum(ref str, str.Length - 1);

            try
            {
                serialCom.Write(str, 0, str.Length);
                return true;
            }
            catch
            {
                return false;
            }
        }

        bool Send(string label, byte par)
        {
            byte[] single = new byte[1]{ par };
            return Send(label, ref single);
        }

        /// <summary>
        /// The copy is needed because a readonly field cannot be passed by ref outside a
        /// constructor.
        /// </summary>
        bool SendApiCurrentVersion()
        {
            byte[] buffer = new byte[MINEREL_VER.Length];

            Array.Copy(MINEREL_VER, buffer, MINEREL_VER.Length);
            return Send(RCV_PACKET_TYPE_API_CURR, ref buffer);
        }

        /// <summary>
        /// Builds a 14-character ID: the prefix plus the first EVADTS parameter padded to 9 digits.
        /// For example, 1234 gives "RHV20000001234". Only the first 14 bytes are copied.
        /// </summary>
        bool SendMachineId()
        {
            Encoding enc = Encoding.ASCII;
            byte[] buffer = new byte[14];
            string serial;
            VMCdataFile vmcDataFile = Globals.getVMCDataFile();

            serial = "RHV20" + vmcDataFile.VMCPay.EVADTS_Param[0].ToString().PadLeft(9, '0');
            Array.Copy(enc.GetBytes(serial), buffer, buffer.Length);

            return Send(RCV_PACKET_TYPE_MACHINE_ID, ref buffer);
        }

        bool RebootCPUandGPU()
        {
            VMCcom vmcCom = Globals.getVMCCom();
            vmcCom.RequestReset = eResetRequest.CPU_AND_GPU;

            byte[] buffer = null;
            return Send(RCV_PACKET_TYPE_REBOOT_ALL, ref buffer);
        }

        /// <summary>
        /// Sends a fixed 8-byte field. When CPUVersionModules has a space after index 0, the word
        /// between the first and second spaces is used; otherwise the whole string is. For example,
        /// "CPU 1.2.3 x" yields "1.2.3". Longer text is cut to 8 bytes and shorter text is padded
        /// with zero bytes.
        /// </summary>
        bool SendCPUversion()
        {
            Encoding enc = Encoding.ASCII;
            VMCstatus vmcStatus = Globals.getVMCStatus();
            byte[] buffer = new byte[8];
            string cpuVersion;
            int ic = vmcStatus.CPUVersionModules.IndexOf(' ');
            if (ic > 0)
            {
                int iLast = vmcStatus.CPUVersionModules.IndexOf(' ', ++ic);
                cpuVersion = vmcStatus.CPUVersionModules.Substring(ic, iLast - ic);
            }
            else
            {
                cpuVersion = vmcStatus.CPUVersionModules;
            }
            if (cpuVersion.Length > buffer.Length)
                cpuVersion = cpuVersion.Substring(0, buffer.Length);
            byte[] local = enc.GetBytes(cpuVersion);
            int lenToCopy;
            if (local.Length > buffer.Length)
                lenToCopy = buffer.Length;
            else
                lenToCopy = local.Length;
            Array.Copy(local, buffer, lenToCopy);

            return Send(RCV_PACKET_TYPE_CPU_VER, ref buffer);
        }

        /// <summary>
        /// Same word extraction as SendCPUversion, but without truncation: the payload is one
        /// length byte followed by the ASCII text.
        /// </summary>
        bool SendCPUversionExt()
        {
            Encoding enc = Encoding.ASCII;
            VMCstatus vmcStatus = Globals.getVMCStatus();
            string cpuVersionString;
            int ic = vmcStatus.CPUVersionModules.IndexOf(' ');
            if (ic > 0)
            {
                int iLast = vmcStatus.CPUVersionModules.IndexOf(' ', ++ic);
                cpuVersionString = vmcStatus.CPUVersionModules.Substring(ic, iLast - ic);
            }
            else
            {
                cpuVersionString = vmcStatus.CPUVersionModules;
            }
            byte[] verBytes = enc.GetBytes(cpuVersionString);
            byte[] buffer = new byte[verBytes.Length + 1];
            buffer[0] = (byte)verBytes.Length;
            Array.Copy(verBytes, 0, buffer, 1, verBytes.Length);
            return Send(RCV_PACKET_TYPE_CPU_VER_EXT, ref buffer);
        }

        /// <summary>
        /// Fixed three-byte payload.
        /// </summary>
        bool SendGPUversion()
        {
            byte[] buffer = { 3, 6, 0 };

            return Send(RCV_PACKET_TYPE_GPU_VER, ref buffer);
        }

        /// <summary>
        /// Replies with selNum when the request was accepted, or 0 when the selection is not
        /// available through the API or the credit is too low. When free vend is off and credit is
        /// short, InitializeSel has still run, but no request reaches the CPU.
        /// </summary>
        bool SelectionStart(byte selNum)
        {
            VMCstatus vmcStatus = Globals.getVMCStatus();
            VMCcom vmcCom = Globals.getVMCCom();
            VMCdataFile vmcDataFile = Globals.getVMCDataFile();

            if (eVMCSelectionAvailError.None == vmcStatus.isSelectionAvailableEx(selNum, true, eLockMode.ONLY_API))
            {
                vmcStatus.InitializeSel(selNum);
                if (vmcStatus.isFreeVendActive())
                {
                    vmcStatus.selectionMode = eSelectionMode.FreeVend;
                    vmcCom.ComStatus = 5;//CPU_SEL_VEND;
                }
                if (vmcStatus.isFreeVendActive() || vmcStatus.isCreditEnough())
                {
                    // The page refresh only happens when the user form is on top.
                    if (Globals.peekCurrentFormID() == eFormID.user)
                    {
                        ((Form38LuceY2)Globals.peekCurrentForm()).LoadHtmlPageSel(selNum, "LockCheckSkip=1");
                    }
                    vmcStatus.SetSelectionRequestToCPU();
                }
                else
                {
                    selNum = 0;
                }
            }
            else
            {
                selNum = 0;
            }

            return Send(RCV_PACKET_TYPE_SEL_START, selNum);
        }

        /// <summary>
        /// Starts the selection without a credit check. CreditType bit 0x04 is forced on only while
        /// the selection is initialised and requested, and then the previous value is restored. The
        /// reply echoes selNum on success, or 0 when the selection is not available.
        /// </summary>
        bool SelectionStartCashless(byte selNum)
        {
            VMCstatus vmcStatus = Globals.getVMCStatus();
            VMCcom vmcCom = Globals.getVMCCom();

            if (eVMCSelectionAvailError.None == vmcStatus.isSelectionAvailableEx(selNum, true, eLockMode.ONLY_API))
            {
                byte creditTypeBackup = vmcStatus.CreditType;
                if ((vmcStatus.CreditType & 0x04) == 0)
                    vmcStatus.CreditType |= 0x04;

                vmcStatus.InitializeSel(selNum);
                if (Globals.peekCurrentFormID() == eFormID.user)
                {
                    ((Form38LuceY2)Globals.peekCurrentForm()).LoadHtmlPageSel(selNum, "LockCheckSkip=1");
                }
                vmcCom.ComStatus = 8;//CPU_SEL_CASH
                vmcStatus.SetSelectionRequestToCPU();

                vmcStatus.CreditType = creditTypeBackup;
            }
            else
            {
                selNum = 0;
            }

            return Send(RCV_PACKET_TYPE_SEL_PAYED_START, selNum);
        }

        /// <summary>
        /// Maps the machine state and last selection result to codes 1 to 4, checked in order. A
        /// payment check always reports 1. Preparing, or a request still pending, reports 1, 3 or 2
        /// by last result. In the ready state, KO reports 3. Any other case leaves the default 4.
        /// </summary>
        bool SelectionState()
        {
            byte selectionState = 4;//NA_SEL_PROSSIMA;
            eVMCState iCpuReadyNotReadySate = Globals.getVMCStatus().VMCstate;
            byte curComStatus = Globals.getVMCCom().ComStatus;
            eLastSelectionState lastSelState = Globals.getVMCCom().LastSelectionStatus;

            if (eVMCState.CheckPaymentsInProgress == iCpuReadyNotReadySate)
            { // this state fallow any selection start
                selectionState = 1;// NA_SEL_INCORSO_PAG;
            }
            else if (iCpuReadyNotReadySate == eVMCState.PreparazioneBevanda || Globals.getVMCStatus().isSelectionRequestToCPU())
            {
                if (eLastSelectionState.WAIT_PAYMENT == lastSelState)
                {
                    selectionState = 1;// NA_SEL_INCORSO_PAG;
                }
                else if (eLastSelectionState.FINISHED_KO == lastSelState) // wait until machine returns ready for error
                {
                    selectionState = 3;// NA_SEL_TERMINATA_NO;
                }
                else
                {
                    selectionState = 2;// NA_SEL_INCORSO;
                }
            }
            else if (eVMCState.Disponibile == iCpuReadyNotReadySate)
            {
                if (eLastSelectionState.FINISHED_KO == lastSelState)
                {
                    selectionState = 3;// NA_SEL_TERMINATA_NO;
                }
                else if (eLastSelectionState.FINISHED_OK == lastSelState)
                {
                    selectionState = 4;//NA_SEL_PROSSIMA;
                }
            }
            return Send(RCV_PACKET_TYPE_SEL_STATE, selectionState);
        }

        bool ButtonPress(byte button)
        {
            // serialCmd = 0 picco
            // serialCmd = 2 medio
            // serialCmd = 4 grande
            button = 0; // by now only small button
            // The requested button byte is ignored; the reply always carries 0.
            return Send(RCV_PACKET_TYPE_BUTTON_PRESS, button);
        }

        /// <summary>
        /// Wire codes for the lock mode; any mode other than the three listed is reported as 1.
        /// </summary>
        byte MachineLockDecode()
        {
            byte state;

            switch (Globals.getVMCDataFile().VMC_lockMode.Mode)
            {
                case eLockMode.UNLOCK: state = 0; break;
                case eLockMode.FULL: state = 1; break;
                case eLockMode.ONLY_API: state = 2; break;
                default: state = 1; break;
            }
            return state;
        }

        /// <summary>
        /// Request codes 0, 1 and 2 select a mode; other values change nothing. Only a real change
        /// sets the mode, switches touch input and saves the setting. Touch stays enabled only when
        /// the new mode's numeric value is 0. The reply always reports the resulting mode, so the
        /// sender can tell whether the request took effect.
        /// </summary>
        bool MachineLock(byte stateReq)
        {
            eLockMode lockMode;
            bool validPar = true;
            VMCdataFile vmcDataFile = Globals.getVMCDataFile();

            if (stateReq == 0)
                lockMode = eLockMode.UNLOCK;
            else if (1 == stateReq)
                lockMode = eLockMode.FULL;
            else if (2 == stateReq)
                lockMode = eLockMode.ONLY_API;
            else
            {
                lockMode = eLockMode.UNLOCK;
                validPar = false;
            }

            if (validPar && lockMode != vmcDataFile.VMC_lockMode.Mode)
            {
                VMCcom vmcCom = Globals.getVMCCom();
                vmcDataFile.VMC_lockMode.Mode = lockMode;
                if ((byte)lockMode == 0/*VMC_LOCK_CUSTOMER*/)
                    vmcCom.EnableCommTouch();
                else
                    vmcCom.DisableCommTouch();
                vmcDataFile.saveLockingAndSelEnable();
            }
            return Send(RCV_PACKET_TYPE_LOCK_SET, MachineLockDecode());
        }

        /// <summary>
        /// Read-only query of the current lock mode.
        /// </summary>
        bool MachineLock()
        {
            return Send(RCV_PACKET_TYPE_LOCK_STATE, MachineLockDecode());
        }

        // External Graphic User Interface Messages to VMC
        // buffer[0] = the PACKET_HEADER
        // buffer[1]:[2]
        // buffer[3] = MessageParam: at least VMC_Message_Type as CUP_ALLARME = 0, CUP_ERR_LETTURA = 1, CUP_INFORM = 2
        // buffer[4]:[5] = Len_of_Message
        // buffer[6]:[6+Len_of_Message-1] = MessageToUser
        // buffer[6+Len_of_Message+0] = SUM
        int DisplayMessage(ref byte[] buffer, int bufferLen)
        {
            // The length is little-endian in buffer[4] and buffer[5]. For example, messageLen 5
            // gives toBeReceivedLen 11, so at least 12 bytes must be buffered. The sum of bytes 0
            // to 10 must equal buffer[11], and then 12 bytes are consumed. Otherwise 0 is returned
            // and Process waits for more data.
            int processedLen = 0;

            if (bufferLen >= 6)
            {
                byte msgClass = buffer[3];
                int messageLen = buffer[4] + (buffer[5] << 8);
                int toBeReceivedLen = 6 + messageLen;
                if (bufferLen > toBeReceivedLen && CheckSum(ref buffer, toBeReceivedLen) == buffer[toBeReceivedLen])
                {
                    string message = Encoding.UTF8.GetString(buffer, 6, messageLen);
                    eFormID formId = Globals.peekCurrentFormID();
                    // The message class is stored negated.
                    Globals.getVMCDataFile().generalMessage.Set(message, -msgClass);
                    eErrorCode ret = eErrorCode.OK;
                    Send(RCV_PACKET_TYPE_MSG_DISPLAY, (byte)ret);

                    processedLen = toBeReceivedLen + 1/*OK so the message is fully processed can discard from buffer*/;
                }
            }
            return processedLen;
        }

        /// <summary>
        /// Replies with two zero bytes.
        /// </summary>
        bool DisplayCPUMessage()
        {
            byte[] type = new byte[2];

            return Send(RCV_PACKET_TYPE_MSG_CPU_GET, ref type);
        }

        /// <summary>
        /// Replies only when IsLocked(eLockMode.ONLY_API) is true; otherwise nothing is sent. The
        /// payload is a 16-byte bitmap covering up to 128 selections, most significant bit first.
        /// Selection index 0 is buffer[0] bit 0x80, and index 10 is buffer[1] bit 0x20. A set bit
        /// means the selection is not notActive.
        /// </summary>
        bool SelectionAvailability()
        {
            bool bRet;
            VMCdataFile vmcDataFile = Globals.getVMCDataFile();

            if (vmcDataFile.VMC_lockMode.IsLocked(eLockMode.ONLY_API))
            {
                byte[] buffer = new byte[16];
                byte iBuffer = 0x00;
                byte ibit = 0x80;

                for (byte i = 0; iBuffer < buffer.Length && i < vmcDataFile.VMCSelections.Length; i++)
                {
                    if (vmcDataFile.VMCSelections[i].getSelectionTypeAndEnable() != eVMCSelectionType.notActive)
                        buffer[iBuffer] |= ibit;

                    if (ibit == 0x01)
                    {
                        iBuffer++;
                        ibit = 0x80;
                    }
                    else
                    {
                        ibit >>= 1;
                    }
                }
                bRet = Send(RCV_PACKET_TYPE_SEL_AVAIL, ref buffer);
            }
            else
            {
                bRet = false; // NAK since not in API control (maybe available only)
            }
            return bRet;
        }

        /// <summary>
        /// selNum is 1-based here. The price list 0xFF means none is in use, so the cash/token list
        /// is used instead. The reply is selNum, the text length, then the price as ASCII text
        /// formatted with decimals. An out-of-range number sends nothing.
        /// </summary>
        bool SelectionPrice(ref byte[] buffer)
        {
            bool bRet;
            byte selNum = buffer[3];
            VMCdataFile vmcDataFile = Globals.getVMCDataFile();

            if (selNum > 0 && selNum <= vmcDataFile.VMCSelections.Length)
            {
                Encoding enc = Encoding.ASCII;
                ushort price = 1;
                byte pListInUse = vmcDataFile.GetPriceListInUse();

                if (pListInUse == 0xFF)
                {
                    pListInUse = Globals.getVMCDataFile().VMCPay.PriceListCashExecToken;
                }
                price = vmcDataFile.GetSelectionPrice(selNum, pListInUse);
                string sPrice = vmcDataFile.GetMoneyWithDecimalString(price);
                byte[] priceBuffer = enc.GetBytes(sPrice);

                byte[] str = new byte[priceBuffer.Length + 2];
                str[0] = selNum;
                str[1] = (byte)priceBuffer.Length;
                Array.Copy(priceBuffer, 0, str, 2, priceBuffer.Length);

                bRet = Send(RCV_PACKET_TYPE_SEL_PRICE, ref str);
            }
            else
            {
                bRet = false; //NAK since the selection number is invalid
            }
            return bRet;
        }

        /// <summary>
        /// buffer[3] is the 1-based selection and buffer[4] is 0 to disable or 1 to enable; it is
        /// passed on 0-based. The reply is 0x00 on success, or 0xFF for an unknown command code or
        /// when VMCdataFile.SelectionEnable returns false.
        /// </summary>
        bool SelectionEnable(ref byte[] buffer)
        {
            bool bRet;
            bool invalidCmd = false;
            byte selNum = buffer[3];
            VMCdataFile vmcDataFile = Globals.getVMCDataFile();

            if (buffer[4] == 0x00) // command code = 0
                bRet = false;
            else if (0x01 == buffer[4]) // command code = 1
                bRet = true;
            else
            {
                invalidCmd = true;
                bRet = invalidCmd;
            }
            if (invalidCmd || !vmcDataFile.SelectionEnable(selNum - 1, bRet))
            {
                selNum = 0xFF;
            }
            else
            {
                selNum = 0x00;
            }
            return Send(RCV_PACKET_TYPE_SEL_ENABLE, selNum);
        }

        /// <summary>
        /// Sends no reply.
        /// </summary>
        bool ButtonLedState()
        {
            return true;
        }

        /// <summary>
        /// The name is sent as UTF-16 bytes with a one-byte byte count. For example, an 8-character
        /// name gives 16 bytes. An invalid number or a missing name still gets a reply, with length
        /// 0.
        /// </summary>
        bool SelectionName(byte selNum)
        {
            bool bRet;
            VMCdataFile vmcDataFile = Globals.getVMCDataFile();

            if (selNum > 0 && selNum <= vmcDataFile.VMCSelections.Length &&
                vmcDataFile.VMCSelections[selNum - 1].SelDisplayName != null)
            {
                byte[] priceBuffer = Encoding.Unicode.GetBytes(vmcDataFile.VMCSelections[selNum - 1].SelDisplayName);
                byte[] str = new byte[2 + priceBuffer.Length];
                str[0] = selNum;
                str[1] = (byte)priceBuffer.Length;
                if (priceBuffer.Length != 0)
                    Array.Copy(priceBuffer, 0, str, 2, priceBuffer.Length);

                bRet = Send(RCV_PACKET_TYPE_SEL_NAME, ref str);
            }
            else
            {
                byte[] str = new byte[2] { selNum, 0 };

                bRet = Send(RCV_PACKET_TYPE_SEL_NAME, ref str);
            }
            return bRet;
        }

        /// <summary>
        /// Replies with ASCII 'Y' while the cup sensor detects a cup, or 'N' otherwise.
        /// </summary>
        bool CupSensorState()
        {
            byte state;
            if (Globals.getVMCStatus().isSensorCupDetecting())
                state = (byte)'Y';
            else
                state = (byte)'N';
            return Send(RCV_PACKET_TYPE_CUP_SENSOR, state);
        }

        bool CpuState()
        {
            // Sends the raw numeric value of the state enum.
            byte state = (byte)Globals.getVMCStatus().VMCstate;

            return Send(RCV_PACKET_TYPE_CPU_STATE, state);
        }

        /// <summary>
        /// Blocks the receive thread for the whole transfer. When no acquisition is running, one is
        /// started, and the method polls three times at 500 ms for data. If none arrives, nothing
        /// is sent and false is returned. Data is then streamed as it arrives, in length-prefixed
        /// chunks of at most 200 bytes. For example, 450 bytes give chunks of 200, 200 and 50. A
        /// final frame with length 0 ends the transfer.
        /// </summary>
        bool DailySalesData()
        {
            bool bReq;
            VMCcom vmcCom = Globals.getVMCCom();

            if (EvaDtsBufferIndex == 0 && !vmcCom.EvaDts_IsAcquireActive())
            {
                vmcCom.Init_EvaDtsDaqFromCPU();
                int countdown = 0;
                do
                {
                    Thread.Sleep(500);
                    if (vmcCom.EvaDts_IsAcquireActive() && vmcCom.EvaDtsArrayIndex != 0)
                        break;
                } while (++countdown < 3);
                // countdown reaches 3 only when no poll saw an active acquisition with data; data
                // that arrived anyway still counts as success.
                if (countdown == 3 && vmcCom.EvaDtsArrayIndex == 0)
                    bReq = false;
                else
                    bReq = true;
            }
            else
            {
                bReq = true;
            }

            if (bReq)
            {
                // Keeps going while the CPU is still acquiring, or while collected bytes remain
                // unsent.
                while (vmcCom.EvaDts_IsAcquireActive() || EvaDtsBufferIndex < vmcCom.EvaDtsArrayIndex)
                {
                    UInt32 EvaDtsBufferToSend = vmcCom.EvaDtsArrayIndex - EvaDtsBufferIndex;
                    if (EvaDtsBufferToSend > 0)
                    {
                        if (EvaDtsBufferToSend > 200)
                            EvaDtsBufferToSend = 200;

                        byte[] buffer = new byte[EvaDtsBufferToSend + 1];
                        buffer[0] = (byte)EvaDtsBufferToSend;
                        if (EvaDtsBufferToSend > 0)
                        {
                            Array.Copy(vmcCom.EvaDtsArray, EvaDtsBufferIndex, buffer, 1, EvaDtsBufferToSend);
                            EvaDtsBufferIndex += EvaDtsBufferToSend;
                        }
                        else
                        {
                            EvaDtsBufferIndex = 0;
                        }
                        bReq = Send(RCV_PACKET_TYPE_SALES_DAILY, ref buffer);
                    }
                    else
                    {
                        // Waits for the CPU to deliver more bytes.
                        Thread.Sleep(80);
                    }
                }
                byte[] localBuffer = new byte[1];
                localBuffer[0] = 0;
                // The return value reflects only this end-of-data frame, not the chunk sends.
                bReq = Send(RCV_PACKET_TYPE_SALES_DAILY, ref localBuffer);
                EvaDtsBufferIndex = 0;
                // Requests that arrived during the blocking transfer are dropped.
                serialCom.DiscardInBuffer();
            }
            return bReq;
        }

        /// <summary>
        /// Expects buffer[start] as the selection, buffer[start+1] as a parameter from 1 to 7, and
        /// buffer[start+2] equal to 0x10. The selection must be below VMCSelections.Length. A valid
        /// request is answered with selection, parameter and OK, then the data file is saved.
        /// Anything else sends no reply and returns false.
        /// </summary>
        bool SelectionParamSet(ref byte[] buffer, int start)
        {
            bool validPar;
            byte selNum = buffer[start];
            VMCdataFile vmcDataFile = Globals.getVMCDataFile();

            if (selNum < vmcDataFile.VMCSelections.Length && 0x10 == buffer[start + 2])
            {
                byte param = buffer[start + 1];
                eErrorCode result = eErrorCode.OK;

                validPar = true;
                if (0x01 != param && 0x02 != param && 0x03 != param && 0x04 != param &&
                    0x05 != param && 0x06 != param && 0x07 != param)
                {
                    validPar = false;
                }

                if (validPar)
                {
                    byte[] args = { selNum, param, (byte)result };
                    validPar = Send(RCV_PACKET_TYPE_SEL_PARAM_SET, ref args);
                    vmcDataFile.save();
                }
            }
            else
            {
                validPar = false;
            }

            return validPar;
        }

        /// <summary>
        /// Only parameter 7 is answered. The reply is selection, parameter, 0x00, 0x10, then the
        /// value low byte first; the value stays 0 here.
        /// </summary>
        bool SelectionParamGet(ref byte[] buffer, int start)
        {
            bool validPar;
            byte selNum = buffer[start];
            VMCdataFile vmcDataFile = Globals.getVMCDataFile();

            if (selNum < vmcDataFile.VMCSelections.Length)
            {
                byte param = buffer[start + 1];
                ushort value = 0;

                validPar = true;
                if (0x07 != param)
                    validPar = false;

                if (validPar)
                {
                    byte[] args = { selNum, param, 0x00, 0x10, (byte)(value & 0xFF), (byte)(value >> 8) };
                    validPar = Send(RCV_PACKET_TYPE_SEL_PARAM_GET, ref args);
                }
            }
            else
            {
                validPar = false;
            }

            return validPar;
        }

        /// <summary>
        /// The returned bytes are written as they are, without Send framing. Process has already
        /// checked this frame's CRC before the call.
        /// </summary>
        bool DataFileHeader(ref byte[] buffer, int start)
        {
            byte[] args = dataFile.DataReceiveHeader(ref buffer, start);
            try
            {
                serialCom.Write(args, 0, args.Length);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Receives the count of buffered bytes; DataReceiveChunk may change it, and the result
        /// tells Process how many bytes were consumed. A result of 0 keeps the data buffered for
        /// the next read. Process does no checksum on this entry before the call. A reply is
        /// written only when both the count and the reply are non-zero, and write errors are
        /// ignored.
        /// </summary>
        int DataFileChunk(ref byte[] buffer, int start)
        {
            byte[] args;
            int bufferIndex = start;
            args = dataFile.DataReceiveChunk(ref buffer, ref bufferIndex);
            if (bufferIndex != 0 && args.Length != 0)
            {
                try
                {
                    serialCom.Write(args, 0, args.Length);
                }
                catch { }
            }
            return bufferIndex;
        }
    }
}
