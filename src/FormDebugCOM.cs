/*
 * Shows a live, decoded log of the serial traffic between the GPU and the CPU, plus changes of
 * machine status, sensor readings and snack selection availability. add_COMM_Msg sorts each packet
 * by its first byte and decodes it into one text line that addText timestamps and appends to the
 * console; status changes also go to the small newest-first box at the top. Each GPU command
 * letter is stored in lastGPUCommand, and the next CPU packet is decoded by that letter, so a
 * reply is only read correctly when its request was passed in before it. The last* fields hold the
 * most recent reported status so that unchanged repeats are not logged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace galneTra
{
    public partial class FormDebugCOM : Form
    {
        /// <summary>
        /// Start values that no real reply is expected to carry, so the first status reply always
        /// differs from them and gets logged.
        /// </summary>
        eVMCState lastCPUStatus = eVMCState.unknown;
        int lastCredito = -1;
        byte lastErrCode = 255;
        byte lastErrType = 255;
        byte lastCodiceErroreEspresso = 255;

        /// <summary>
        /// Written by the GPU decoder and read by the CPU decoder to choose how the next reply is
        /// laid out.
        /// </summary>
        char lastGPUCommand = (char)0;

        /// <summary>
        /// When true, the next 'R' reply is logged even if nothing changed; it is cleared as soon
        /// as that happens.
        /// </summary>
        bool bForceStateRefresh;

        /// <summary>
        /// While set, addText drops its lines instead of buffering them, so traffic during a pause
        /// is lost from the console.
        /// </summary>
        bool bPause;

        public FormDebugCOM()
        {
            InitializeComponent();
            this.Text = VersionInfo.getGPU_FW_Ver_AsString();
        }        

        /// <summary>
        /// Lays the top row out left to right with 10 pixel gaps. Both sensor labels get the same
        /// Left because they sit one above the other. The status box fills the space up to the
        /// pause button, which is pinned 5 pixels from the right edge. With a width of 1153, for
        /// example, the button goes to 1153 - 95 - 5 = 1053.
        /// </summary>
        private void FormDebugCOM_Resize(object sender, EventArgs e)
        {
            btnClearConsole.Left = 5;

            btnPROG.Left = btnClearConsole.Left + btnClearConsole.Width + 10;

            btnFREEVEND.Left = btnPROG.Left + btnPROG.Width + 10;

            labPersonSensor.Left = btnFREEVEND.Left + btnFREEVEND.Width + 10;

            labCupSensor.Left = btnFREEVEND.Left + btnFREEVEND.Width + 10;

            btnToggleScrollLock.Left = this.Width - btnToggleScrollLock.Width - 5;

            textBox2.Left = labCupSensor.Left + labCupSensor.Width + 10;
            textBox2.Width = btnToggleScrollLock.Left - textBox2.Left - 5;

            laSnackSelAvail.Width = this.Width - laSnackSelAvail.Left;
            labUser.Width = this.Width - labUser.Left;

            richTextBox1.Left = 5;
            // Leaves 30 pixels in all beside the console: 5 on the left, 5 on the right, and 20
            // more for the window border and scroll bar.
            richTextBox1.Width = this.Width - 5 - 5 - 20;

            richTextBox1.Height = this.Height - richTextBox1.Top - 50;
        }

        /// <summary>
        /// Newest message goes on top. Past 1000 characters, only the first 500, the newest part,
        /// are kept before prepending.
        /// </summary>
        void addStatusMessage(string text)
        {
            if (text == "")
                return;

            if (textBox2.Text.Length > 1000)
            {
                textBox2.Text = textBox2.Text.Substring(0, 500);
            }
            textBox2.Text = text + "\r\n" + textBox2.Text;
        }

        /// <summary>
        /// Copies only the two text areas and the window bounds. The last-seen status fields start
        /// fresh, so the next status reply is logged again in the copy.
        /// </summary>
        public FormDebugCOM clone()
        {
            return new FormDebugCOM {
                richTextBox1 = { Text = this.richTextBox1.Text },
                textBox2 = { Text = this.textBox2.Text },
                Top = this.Top,
                Left = this.Left,
                Width = this.Width,
                Height = this.Height,
            };

        }
        /// <summary>
        /// Writes one character per selection 1 to 64, e.g. with only selections 1 and 3 available
        /// the label starts "Snack sel: 101000". Any exception is swallowed, leaving the label as
        /// far as it was built.
        /// </summary>
        public void updateSnackSelectionLabel(StatoSelezioniSnack s)
        { 
            laSnackSelAvail.Text="Snack sel: ";

            try
            {
                if (Globals.getVMCStatus().XtraStatus != 1) // NO XTRA
                {
                    laSnackSelAvail.Text = "Snack sel: err [1]";
                    return;
                }

                for (int i = 0; i < 64; i++)
                {
                    if (s.isSelectionAvail(i + 1))
                    {
                        laSnackSelAvail.Text += "1";
                    }
                    else
                    {
                        laSnackSelAvail.Text += "0";
                    }
                }
            }
            catch
            {
            }
        }

        public void addText(string text)
        {
            addText(text, richTextBox1.ForeColor);
        }

            /// <summary>
            /// Past 12000 characters the oldest 6000 are dropped. Each line gets the current time
            /// as a prefix and a line break at the end.
            /// </summary>
            public void addText(string text, Color color)
        {
            if (text == "" ||bPause)
                return;

            if (richTextBox1.Text.Length > 12000)
            {
                richTextBox1.Text = richTextBox1.Text.Substring(6000);
            }

            text = Utils.formatTimeMSecToHHMMSS(Globals.getTimeNowMSec()) + " " + text;

            text += "\r\n";

            // The caret is moved to the end with an empty selection so that SelectionColor applies
            // to the appended text only. It is then reset so that later plain text keeps the
            // default colour.
            richTextBox1.SelectionStart = richTextBox1.TextLength;
            richTextBox1.SelectionLength = 0;

            richTextBox1.SelectionColor = color;
            
            richTextBox1.AppendText(text);

            richTextBox1.SelectionColor = richTextBox1.ForeColor;

            richTextBox1.ScrollToCaret();
        }

        public void setUserLabelText(string text)
        {
            labUser.Text = text;
        }

        /// <summary>
        /// '#' marks a GPU-to-CPU packet and '*' a CPU-to-GPU packet. Anything else is dumped as
        /// hex. A decoder may return an empty string, and addText then logs nothing.
        /// </summary>
        public void add_COMM_Msg(byte[] buffer, int offset, int nBytes)
        {
            string s = "";
            if (buffer[0] == '#')
            {
                s = priv_handle_GPU_to_CPU_Msg(buffer, offset, nBytes);
            }
            else if (buffer[0] == '*')
            {
                s = priv_handle_CPU_to_GPU_Msg(buffer, offset, nBytes);
            }
            else
            {
                s = priv_addRawBuffer(buffer, offset, nBytes);
            }
            addText(s);
        }

        /// <summary>
        /// Logs the current state to the status box only when it differs from the last one seen.
        /// Does nothing while no status object exists.
        /// </summary>
        public void onComError()
        {
            if (Globals.getVMCStatus() == null) return;
            if (Globals.getVMCStatus().VMCstate != lastCPUStatus)
            {
                lastCPUStatus = Globals.getVMCStatus().VMCstate;
                addStatusMessage(CPUStatusToString(lastCPUStatus));
            }
        }

        /// <summary>
        /// Returns an empty string for any state not listed, and callers then show the raw byte
        /// instead.
        /// </summary>
        String CPUStatusToString(eVMCState status)
        {
            switch (status)
            {
                case eVMCState.ComError:
                    return "COM_ERR";

                case eVMCState.Disponibile:
                    return "DISP";

                case eVMCState.PreparazioneBevanda:
                    return "PREP_BEVANDA";

                case eVMCState.Programmazione:
                    return "PROG";

                case eVMCState.InitialCheck:
                    return "INIT_CHECK";

                case eVMCState.Errore:
                    return "ERR";

                case eVMCState.LavaggioManualeMixer:
                    return "LAVAG_MAN_MIX";

                case eVMCState.LavaggioManualeGruppo:
                    return "LAVAG_MAN_BREW";

                case eVMCState.LavaggioAuto:
                    return "LAVAG_AUTO";

                case eVMCState.RicaricaAcqua:
                    return "RICARICA_H2O";

                case eVMCState.AttesaTemperatura:
                    return "ATTESA_TEMP";

                case eVMCState.LoadCPUFirmware:
                    return "LOAD_CUP_FW";

                case eVMCState.FirstInstall:
                    return "FIRST_INST";

                case eVMCState.Uninstall:
                    return "UNINST";

                case eVMCState.FirstInstallOK:
                    return "FIRST_INST_OK";

                case eVMCState.UninstallOK:
                    return "UNINST_OK";

                case eVMCState.EnergySaving:
                    return "ENERGY_SAV";

                case eVMCState.LavaggioSanitario:
                    return "LAV_SAN"; 

                case eVMCState.DataAuditInProgress:
                    return "DATA_AUDIT";

                case eVMCState.CheckPaymentsInProgress:
                    return "CHECK_PAYMENTS";
                        
                case eVMCState.WaitReboot:
                    return "REBOOTING";
                        
                case eVMCState.SelectionAlmostFinished:
                    return "SEL_ALMOST_FINISHED";                        
            }
            return "";
        }

        /// <summary>
        /// Each byte becomes two hex digits and a space, e.g. 0x23, 0x52 gives "23 52 ".
        /// </summary>
        private String priv_addRawBuffer(byte[] buffer, int offset, int nBytes)
        {
            String packet = "";
            for(int n=0;n<nBytes;n++)
            {
                packet += buffer[offset+n].ToString("X2")+" ";
            }
            return packet;
        }

        /// <summary>
        /// Byte 1 is the command letter and byte 2 is shown in hex. The rest is decoded by letter,
        /// and unknown letters are dumped raw from byte 3.
        /// </summary>
        private String priv_handle_GPU_to_CPU_Msg(byte[] buffer, int offset, int nBytes)
        {
            lastGPUCommand = (char)buffer[1];
            String packet = "GPU: # " + lastGPUCommand + " " + buffer[2].ToString("X2") + "      ";
            switch (lastGPUCommand)
            {
                case 'P':
                    packet += " initial param A";
                    break;

                case 'p':
                    packet += " initial param B";
                    break;

                case 'a':
                    packet += " initial param C";
                    break;
                case 'R':
                    // Status polls are not logged; their replies are reported through the 'R'
                    // branch of the CPU decoder instead.
                    return "";

                case 'S':   // setCmd: '# S ...'
                    // Layout: bytes 3 to 8 are dumped raw, byte 9 is the entry count, and entries
                    // of 6 bytes start at byte 10. nBytes counts what is left after the header and
                    // each entry, and any remainder is dumped as hex.
                    byte numAccetationCounts = buffer[9];
                    eSelectionMode mode = (eSelectionMode)buffer[3];

                    packet += priv_addRawBuffer(buffer, 3, 6);

                    packet += "num_acc:" + (buffer[9]).ToString("X2") + ", [mode=" + mode + "]\r\n";

                    int iBase = 10;
                    nBytes -= 10;

                    for (; numAccetationCounts > 0; numAccetationCounts--)
                    {
                        byte gpuSnackDevice = buffer[iBase];
                        int initial_delay = buffer[iBase + 1];
                        int duration = buffer[iBase + 3];

                        byte param1 = buffer[iBase + 4];
                        byte param2 = buffer[iBase + 5];

                        // Byte 2 of an entry packs the high nibble of the duration above the high
                        // nibble of the delay. E.g. entry bytes 0x10, 0x21, 0x05 give a delay of
                        // 0x10 + 1 * 0x100 = 272 and a duration of 0x05 + 2 * 0x100 = 517.
                        int v = (buffer[iBase + 2] & 0xF0) >> 4;
                        duration = duration + v * 0x100;

                        v = (buffer[iBase + 2] & 0x0F);
                        initial_delay = initial_delay + v * 0x100;

                        string productName = Globals.getVMCDataFile().fromDeviceToProductName(gpuSnackDevice);
                        packet += "    " + "[" + productName + "]"
                            + "[dly:" + initial_delay.ToString() + "]"
                            + "[dur:" + duration.ToString() + "]"
                            + "[p1:" + param1.ToString() + "]"
                            + "[p2:" + param2.ToString() + "]"
                                + "\r\n";

                        iBase += 6;
                        nBytes -= 6;
                    }
                    if (nBytes > 0)
                    {
                        packet += priv_addRawBuffer(buffer, iBase, nBytes);
                    }
                    break;   //setCmd

                case 'V':
                case 'v':
                    packet += priv_addRawBuffer(buffer, 3, nBytes - 3);

                    // The price is little-endian in bytes 4 and 5, e.g. 0x2C, 0x01 gives 300.
                    int multiplier = buffer[4] + 256 * buffer[5];

                    packet += "[sel:" + buffer[3].ToString() + "][price:" + multiplier.ToString() + "]";

                    break;


                default:
                    packet += priv_addRawBuffer(buffer, 3, nBytes - 3);
                    break;
            }

            return packet;
        }

        /// <summary>
        /// Every CPU packet refreshes both sensor labels: red when the sensor is disabled, green
        /// while it detects, grey otherwise. The remaining bytes are decoded by the letter of the
        /// last GPU command.
        /// </summary>
        private String priv_handle_CPU_to_GPU_Msg(byte[] buffer, int offset, int nBytes)
        {
            labPersonSensor.Text = "p sens:"+Globals.getVMCStatus().Sensor2.ToString();
            if (!Globals.getVMCStatus().isSensorPersonEnabled())
            {
                labPersonSensor.ForeColor = Color.Red;
            }
            else if (Globals.getVMCStatus().isSensorPersonDetecting())
            {
                labPersonSensor.ForeColor = Color.Green;
            }
            else
            {
                labPersonSensor.ForeColor = Color.Gray;
            }


            labCupSensor.Text = "cup-sens:" + Globals.getVMCStatus().Sensor1.ToString();
            if (!Globals.getVMCStatus().isSensorCupEnabled())
            {
                labCupSensor.ForeColor = Color.Red;
            }
            else if (Globals.getVMCStatus().isSensorCupDetecting())
            {
                labCupSensor.ForeColor = Color.Green;
            }
            else
            {
                labCupSensor.ForeColor = Color.Gray;
            }

            String packet = "CPU: * " + buffer[1].ToString("X2") + "      ";
            
            switch (lastGPUCommand)
            {
                case 'R':
                    eVMCState stato = (eVMCState)buffer[2];
                    byte codiceErrore = buffer[3];
                    byte tipoErrore = buffer[4];
                    // The credit is a 24-bit little-endian value in bytes 5 to 7, e.g. 0x10, 0x27,
                    // 0x00 gives 10000.
                    int credito = (int)buffer[5] + (int)(buffer[6] << 8) + (int)(buffer[7] << 16);

                    byte codiceErroreEspresso = buffer[14];
                    
                    // Logs only when something differs from the last logged values or from the
                    // global state. Otherwise repeated poll replies would flood both boxes.
                    if ((bForceStateRefresh == true || (Globals.getVMCStatus().VMCstate != stato) || (stato != lastCPUStatus) || (credito != lastCredito) || (codiceErrore != lastErrCode) || (tipoErrore != lastErrType) || (codiceErroreEspresso != lastCodiceErroreEspresso)))
                    {
                        bForceStateRefresh = false;

                        lastCPUStatus = stato;
                        lastCredito = credito;
                        lastErrCode = codiceErrore;
                        lastErrType = tipoErrore;
                        lastCodiceErroreEspresso = codiceErroreEspresso;

                        packet = CPUStatusToString(stato);
                        if (packet == "")
                        {
                            packet = buffer[2].ToString("X2");
                        }

                        packet += " " + codiceErrore.ToString("X2");
                        // A non-zero error type is shown as its character, and zero as "0".
                        if (tipoErrore > 0)
                        {
                            packet += ((char)tipoErrore).ToString();
                        }
                        else
                        {
                            packet += "0";
                        }
                        packet += " cred:" + credito.ToString();

                        if (codiceErroreEspresso > 0)
                        {
                            packet += " esp:" + codiceErroreEspresso.ToString();
                        }

                        addStatusMessage(packet);

                        addText("VMCSTATUS=" + packet, Color.Maroon); 
                    }
                    // Always empty, so add_COMM_Msg logs nothing more; any change has already been
                    // written above in maroon.
                    return "";

                case 'V':
                case 'v':
                    // The reply letter is matched in either case: W, N and Y become WAIT, NO and
                    // YES, and any other letter is shown as is.
                    switch ((char)buffer[2])
                    {
                        case 'W':
                        case 'w': packet += "WAIT "; break;
                        case 'N':
                        case 'n': packet += "NO "; break;
                        case 'Y':
                        case 'y': packet += "YES "; break;
                        default: packet += ((char)buffer[2]).ToString() + " "; break;
                    }

                    packet += priv_addRawBuffer(buffer, 3, nBytes - 3);
                    break;

                case 'P':
                case 'a':
                case 'p':
                    packet += ((char)buffer[2]).ToString() + " ";
                    packet += priv_addRawBuffer(buffer, 3, nBytes - 3);
                    break;

                case 'G':
                default:
                    packet += priv_addRawBuffer(buffer, 2, nBytes - 2);
                    break;
                }

            return packet;
        }


        private void btnClearConsole_Click(object sender, EventArgs e)
        {
            richTextBox1.Text = "";
        }

        private void btnPROG_Click(object sender, EventArgs e)
        {
            Globals.getVMCStatus().debug_simulaPressioneTastoPROG();
        }

        private void btnFREEVEND_Click(object sender, EventArgs e)
        {
            Globals.getVMCStatus().debug_simulaPressioneTastoFREEVEND();
        }

        /// <summary>
        /// Only a close by the user is cancelled, so the window stays open. Closes started by the
        /// application or by Windows go ahead.
        /// </summary>
        private void FormDebugCOM_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                return;
            }
        }

        private void btnToggleScrollLock_Click(object sender, EventArgs e)
        {
            if (bPause)
            {
                bPause = false;
                btnToggleScrollLock.Text = "pause";
            }
            else
            {
                // The button shows the action the next click will take.
                btnToggleScrollLock.Text = "play";
                bPause = true;
            }
        }
    }
}
