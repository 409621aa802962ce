/*
 * Builds and reads fixed 16-byte audit event records that are stored back to back in binary log
 * files. Each record holds the event code in byte 0, then day, month, year minus 2000, hour,
 * minute and second in bytes 1–6, then event-specific payload bytes, with the last byte a
 * checksum. A writer calls begin, then any number of addByte/addBytes, then end, which returns the
 * instance's own buffer. The static readers scan a log forwards, or backwards through
 * ReverseFileEventScanner, to rebuild free-vend state, list recent errors, and count or list
 * washing events. checkIntegrityFile reconciles two copies of the same log by comparing their
 * lengths.
 */
using System;
using System.IO;
using System.Text;

namespace galneTra
{
    /// <summary>
    /// One instance assembles one record at a time in its private buffer; the static members work
    /// directly on log files.
    /// </summary>
    public class VMCAuditEvent
    {
        /// <summary>
        /// The numeric value of each code is what gets written to and compared against byte 0 of a
        /// record, so the values must stay stable for existing logs.
        /// </summary>
        public enum EventCode
        {
            Sel = 0x01,
            Error = 0x02,
            SelExtInfoDoseAdj = 0x03,
            ErrorEnd = 0x04,
            InitialCheckStart = 0x05,
            InitialCheckEnd = 0x06,
            VMCinfoGpuA = 0x07,
            VMCinfoGpuB = 0x08,
            VMCinfoStdA = 0x09,
            VMCinfoStdB = 0x0A,
            VMCinfoStdC = 0x0B,
            ProgrammingStart = 0x0D,
            ProgrammingEnd = 0x0E,
            WashingStart = 0x0F,
            WashingEnd = 0x10,
            PaymentCashLess_ID = 0x11,   // Buffer: 0x11 SubCode[1] V_B31 V_B30 V_B29 V_B28 Ch CheckSum
            ResetErrorLog = 0x12,
            WriteReadFile = 0x13,
            DebugSW = 0x14,
            FreeVendStart = 0x15,
            UnlockDoor = 0x16,
            VarigrindAdjustiment = 0x17,
            SelectionNotAvailable = 0x18,
            ResetLavaggiLog = 0x1E,
            
            // Aggiunti il 311212 per tener traccia anche degli azzeramenti e dell'avvenuta pulizia
            EVENT_CODE_ResetPartialMan = 0x1F,
            EVENT_CODE_ResetFullMan = 0x20,
            EVENT_CODE_ClearFC = 0x21,
        };

        /// <summary>
        /// Record length and the stride for every file offset. Bytes 7–14 carry payload and byte 15
        /// is the checksum written by end().
        /// </summary>
        public const byte EVENT_SIZE = 16;
        /// <summary>
        /// Write cursor into buffer; begin leaves it at 7, just past the timestamp, and addByte
        /// advances it.
        /// </summary>
        byte ct;
        /// <summary>
        /// Reused for every record; end() hands back this same array, so a caller must consume or
        /// copy it before the next begin.
        /// </summary>
        private byte[] buffer = new byte[EVENT_SIZE];

        /************************************************************************/
        /* Nel caso di discrepanze tra i due files, copia il più grande.
        /************************************************************************/
        public static byte checkIntegrityFile(String File_A, String File_B)
        {
            // Returns 0 when either file is missing or both have the same length, 1 or 2 when the
            // shorter file was replaced by a longer one whose length is a whole number of records,
            // 3 when A was replaced by B otherwise, and 4 when both were deleted.
            FileInfo fil1, fil2;

            if (File.Exists(File_A) && File.Exists(File_B))
            {
                fil1 = new FileInfo(File_A);
                fil2 = new FileInfo(File_B);

                // Example: A is 64 bytes and B is 48 bytes; B is shorter and 64 % 16 == 0, so A is
                // copied over B and the method returns 2.
                if (fil1.Length != fil2.Length)
                {
                    if (fil1.Length < fil2.Length && fil2.Length % EVENT_SIZE == 0)
                    {
                        fil1 = null;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        fil2 = null;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        File.Delete(File_A);

                        // The target was just deleted, so the overwrite flag only matters if
                        // something recreated it in between.
                        File.Copy(File_B, File_A, true);

                        return 0x01;
                    }

                    if (fil2.Length < fil1.Length && fil1.Length % EVENT_SIZE == 0)
                    {
                        fil1 = null;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        fil2 = null;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        File.Delete(File_B);

                        File.Copy(File_A, File_B, true);

                        return 0x02;
                    }
                }

                
                // Reached only when the lengths differ and the longer file is not a whole number
                // of records. Example: A is 40 bytes and B is 32 bytes, so B wins and the method
                // returns 3. If A is 48 bytes and B is 40 bytes, both files go and the method
                // returns 4.
                if (fil1.Length != fil2.Length)
                {
                    if (fil2.Length % EVENT_SIZE == 0)
                    {
                        fil1 = null;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        fil2 = null;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        File.Delete(File_A);
                        
                        File.Copy(File_B, File_A, true);
                        
                        return 0x03;
                    }
                    else
                    {
                        fil1 = null;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        fil2 = null;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();


                        // Nel caso siano diversi cancello entrambi.... la prossima volta verra'
                        // ricreato il file da zero!!
                        File.Delete(File_A);
                        File.Delete(File_B);

                        return 0x04;
                    }
                }
                
                // Equal lengths fall through to return 0 without touching either file.
                fil1 = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();

                fil2 = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }

            return 0x00;
        }
        

        /// <summary>
        /// Walks records from the newest backwards and stops at the first FreeVendStart found, so
        /// older ones are never considered. The flag becomes true only if that record's hour count
        /// is nonzero and has not yet elapsed. Returns false only when the file is missing, and in
        /// that case no out value is changed.
        /// </summary>
        public static bool scanEventsForFreevendStart(string filename, ref bool out_bFreeVendStartEvent_isPresent, ref int out_FreeVendStartEvent_Nhours, ref DateTime out_FreeVendStartEvent_DateTimeStart)
        {
            if (!File.Exists(filename)) { return false; }
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);

            // Cleared before scanning so that an exception or a missing event leaves it false.
            out_bFreeVendStartEvent_isPresent = false;

            try
            {
                int iEventNow = 0;
                // Integer division drops any trailing partial record.
                int numTotEventi = (int)(fs.Length / EVENT_SIZE);
                while (iEventNow < numTotEventi)
                {
                    // Example: with 10 records, iEventNow 0 reads offset 144, which is record 9,
                    // the newest.
                    fs.Seek((numTotEventi - 1 - iEventNow) * EVENT_SIZE, SeekOrigin.Begin);
                    byte[] evntBuf = br.ReadBytes(EVENT_SIZE);
                    iEventNow++;
                    
                    if ((EventCode)evntBuf[0] == EventCode.FreeVendStart)
                    {
                        // The duration is little-endian in bytes 7–8. Example: 0x30, 0x01 gives 48
                        // + 256 = 304 hours.
                        out_FreeVendStartEvent_Nhours = evntBuf[7] + 256 * evntBuf[8];
                        out_FreeVendStartEvent_DateTimeStart = new DateTime(evntBuf[3] + 2000, evntBuf[2], evntBuf[1], evntBuf[4], evntBuf[5], evntBuf[6]);

                        // A zero duration, or a start older than the duration, means free vend is
                        // over. The date and duration are still reported through the out
                        // parameters.
                        if ((DateTime.Now - out_FreeVendStartEvent_DateTimeStart).TotalHours >= out_FreeVendStartEvent_Nhours || 0 == out_FreeVendStartEvent_Nhours)
                        {
                            break;
                        }
                        
                        out_bFreeVendStartEvent_isPresent = true;
                        break;
                    }
                }
            }
            catch
            {
            }

            br.Close();
            fs.Close();

            return true;
        }


        /// <summary>
        /// Lists Error records newest first. It stops after numMaxEventsToRead entries, at the
        /// start of the file, at an unreadable record or at the most recent ResetErrorLog.
        /// Non-error records are skipped without using a slot. The array always has
        /// numMaxEventsToRead slots, and only the first out_nEventiLetti of them are filled; the
        /// rest stay null.
        /// </summary>
        public static string[] readErrorsFromFiles(string filename, int numMaxEventsToRead, ref int out_nEventiLetti)
        {
            out_nEventiLetti = 0;
            string[] ret = new string[numMaxEventsToRead];

            ReverseFileEventScanner R = new ReverseFileEventScanner();
            if (R.open(filename))
            {
                out_nEventiLetti = 0;
                EventCode out_EventCode = 0;
                DateTime out_EventDateTime = default(DateTime);
                
                while (out_nEventiLetti < numMaxEventsToRead)
                {
                    byte[] evntBuf = R.getEvent(ref out_EventDateTime, ref out_EventCode);

                    // getEvent returns null both at the start of the file and when a record's date
                    // bytes can't form a DateTime, so either one ends the listing.
                    if (evntBuf == null || out_EventCode == VMCAuditEvent.EventCode.ResetErrorLog)
                        break;

                    if (out_EventCode == VMCAuditEvent.EventCode.Error)
                    {
                        ret[out_nEventiLetti] = string.Format("{0:dd/MM/yyyy HH:mm} - ",out_EventDateTime);

                        // Byte 7 is the device code. A code with no matching case adds no prefix,
                        // and the line is still emitted.
                        switch ((VMCdataAudit.ErrorDeviceCode)evntBuf[ 7])
                        {
                            case VMCdataAudit.ErrorDeviceCode.VMC: ret[out_nEventiLetti] += "VMC:"; break;
                            case VMCdataAudit.ErrorDeviceCode.EspressoGroup: ret[out_nEventiLetti] += "ESP:"; break;
                            case VMCdataAudit.ErrorDeviceCode.IceModule: ret[out_nEventiLetti] += "ICE:"; break;
                            case VMCdataAudit.ErrorDeviceCode.DB1: ret[out_nEventiLetti] += "DB1:"; break;
                            case VMCdataAudit.ErrorDeviceCode.DB2: ret[out_nEventiLetti] += "DB2:"; break;
                            case VMCdataAudit.ErrorDeviceCode.TeaBag: ret[out_nEventiLetti] += "TEA:"; break;
                            case VMCdataAudit.ErrorDeviceCode.CupCover: ret[out_nEventiLetti] += "COV:"; break;
                        }

                        // The line ends with byte 8 as a decimal number followed by byte 9 decoded
                        // as one character. Example: byte 8 = 12 and byte 9 decoding to 'E' give
                        // "12E". The post-increment commits the slot.
                        ret[out_nEventiLetti++] += string.Format("{0}{1}", evntBuf[8], Globals.textEnconding.GetString(evntBuf, 9, 1));
                    }
                }

                R.close();
            }

            return ret;
        }


        /************************************************************************/
        /* RICONTA il numero msg relativi AI LAVAGGI
        /************************************************************************/
        public static bool countTotNumLavaggiFromFile(  string filename, 
                                                        ref int out_nLavaggiManualiMixer,
                                                        ref int out_nLavaggiManualiGruppo,
                                                        ref int out_nLavaggiSanitari, 
                                                        ref int out_nLavaggiAutomatici)
        {
            // Zeroed before the existence check, so a missing file yields all zeros and false.
            out_nLavaggiManualiMixer    = 
            out_nLavaggiManualiGruppo   = 
            out_nLavaggiSanitari        = 
            out_nLavaggiAutomatici      = 0;

            if (!File.Exists(filename)) { return false; }

            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);

            try
            {
                // Reads every whole record from the start; nothing in the file resets the counts.
                int numTotEventi = (int)(fs.Length / EVENT_SIZE);
                while (numTotEventi > 0)
                {
                    numTotEventi--;
                    byte[] evntBuf = br.ReadBytes(EVENT_SIZE);


                    if (evntBuf[0] == (byte)EventCode.WashingStart)
                    {
                        // Byte 7 is the wash subtype. Values other than 0–3 are not counted.
                        switch (evntBuf[7])
                        {
                            case 0x02:      // Sanitario
                                out_nLavaggiSanitari++;
                                break;

                            case 0x01:      // Manuale MIXER
                                out_nLavaggiManualiMixer++;
                                break;

                            case 0x03:      // Manuale GRUPPO
                                out_nLavaggiManualiGruppo++;
                                break;

                            case 0x00:      // Automatico
                                out_nLavaggiAutomatici++;
                                break;
                        }
                    }

                }
            }
            catch
            {                
            }

            br.Close();
            fs.Close();

            return true;
        }

        /************************************************************************/
        /* LE specifiche per il conteggio dei LAVAGGI:
        /*  1. Il controllo va effettuato su tutto il file di log
        /************************************************************************/
        public static string[] readLavaggiFromFiles(string filename, int numMaxEventsToRead, ref int out_nEventiLetti)
        {
            // Replays the whole log forwards through a small state machine and keeps the most
            // recent numMaxEventsToRead lines in a ring buffer. It then copies them out newest
            // first. Any exception during reading returns ret with no slots filled.
            out_nEventiLetti = 0;
            string[] ret = new string[numMaxEventsToRead];


            try
            {
                if (File.Exists(filename))
                {
                    // Index of the oldest kept line in buf; -1 while buf is empty. It starts
                    // following the write position once the buffer has wrapped.
                    int riempimentoBuffer = -1;
                    // Next slot to write in buf; it wraps to 0 at buf.Length.
                    int ctLav = 0;      // Ct txt su array di ritorno
                    // Subtype of the wash in progress, or 0xFF when no wash is open.
                    byte ctWash = 0xFF; // Contatore del lavaggio
                    // WashingEnd means no wash is open; WashingStart means one is.
                    EventCode lastMsg = EventCode.WashingEnd;

                    string[] buf = new string[numMaxEventsToRead];


                    FileStream fsr = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    BinaryReader br = new BinaryReader(fsr);

                    byte[] payload = br.ReadBytes(EVENT_SIZE);

                    // ReadBytes returns an empty array at end of file, which ends the loop.
                    while (payload.Length != 0)
                    {
                        switch (payload[0])
                        {
                            case (byte)EventCode.WashingStart:
                                // A start is accepted only when no wash is open and the subtype is
                                // 0–3, so a second start before an end is ignored.
                                if ((lastMsg == EventCode.WashingEnd) && ((payload[7] == 0x02) || ((payload[7] == 0x01)) || ((payload[7] == 0x03)) || ((payload[7] == 0x00))))
                                {
                                    DateTime tw = new DateTime(payload[3] + 2000, payload[2], payload[1], payload[4], payload[5], payload[6]);
                                    string tipoLavaggio = string.Empty;
                                    if (payload[7] == 0x02)
                                    {
                                        tipoLavaggio = Globals.getLocale().msg(eMsgSta.LavaggioSanitario);
                                    }
                                    else if (payload[7] == 0x01)
                                    {
                                        tipoLavaggio = Globals.getLocale().msg(eMsgSta.WashManualMixer);
                                    }
                                    else if (payload[7] == 0x03)
                                    {
                                        tipoLavaggio = Globals.getLocale().msg(eMsgSta.WashManualGruppo);
                                    }
                                    else if (payload[7] == 0x00)
                                    {
                                        tipoLavaggio = Globals.getLocale().msg(eMsgSta.WashAuto);
                                    }
                                    lastMsg = EventCode.WashingStart;
                                    ctWash = payload[7];
                                    buf[ctLav] = String.Format("{0:dd/MM/yyyy HH:mm} - {1}", tw, tipoLavaggio);
                                    // Inizio, qualora non siano pieno
                                    if (ctLav == riempimentoBuffer || -1 == riempimentoBuffer)
                                    {
                                        // Example with buf.Length 3 and four washes a, b, c, d: a
                                        // goes in slot 0 and sets the oldest index to 0; b and c
                                        // fill slots 1 and 2 and ctLav wraps to 0; d overwrites
                                        // slot 0, which equals the oldest index, so the oldest
                                        // index moves to 1.
                                        riempimentoBuffer = (-1 == riempimentoBuffer) ? ctLav : (ctLav + 1) % buf.Length;
                                    }
                                    ctLav++;
                                    if (ctLav == buf.Length)
                                    {
                                        ctLav = 0;
                                    }
                                }
                                break;
                            case (byte)EventCode.WashingEnd:
                                // An end with no open wash changes nothing.
                                if (0xFF != ctWash)
                                {
                                    // Lavaggio passato
                                    lastMsg = EventCode.WashingEnd;
                                    ctWash = 0xFF;
                                }
                                break;
                            case (byte)EventCode.InitialCheckEnd:
                                // An initial-check end while a sanitary wash (0x02) is open adds
                                // its own line and keeps the wash open. During any other open wash
                                // it closes that wash instead.
                                if (EventCode.WashingStart == lastMsg)
                                {
                                    if (0x02 == ctWash)
                                    {   // Ok, Questo era un Lavaggio Sanitario
                                        DateTime tw = new DateTime(payload[3] + 2000, payload[2], payload[1], payload[4], payload[5], payload[6]);
                                        string tipoLavaggio = Globals.getLocale().msg(eMsgSta.InitialCheck);
                                        buf[ctLav] = String.Format("{0:dd/MM/yyyy HH:mm} - {1}", tw, tipoLavaggio);
                                        // Inizio, qualora non siano pieno
                                        if (ctLav == riempimentoBuffer || -1 == riempimentoBuffer)
                                        {
                                            riempimentoBuffer = (-1 == riempimentoBuffer) ? ctLav : (ctLav + 1) % buf.Length;
                                        }
                                        ctLav++;
                                        if (ctLav == buf.Length)
                                        {
                                            ctLav = 0;
                                        }
                                    }
                                    else
                                    {   // Resetto tutto!
                                        lastMsg = EventCode.WashingEnd;
                                        ctWash = 0xFF;
                                    }
                                }
                                break;
                            // Discards every line collected so far, so only washes after the last
                            // reset are listed.
                            case (byte)EventCode.ResetLavaggiLog:
                                lastMsg = EventCode.WashingEnd;
                                ctWash = 0xFF;
                                ctLav = 0;
                                riempimentoBuffer = -1;
                                break;
                        }


                        payload = br.ReadBytes(EVENT_SIZE);
                    }


                    br.Close();
                    fsr.Close();


                    // Alla fine del ciclo, controllo se ci sono elementi da passare!
                    if (ctLav > 0 || riempimentoBuffer > -1)
                    {
                        bool esci = false;
                        if (ctLav == 0)
                            ctLav = buf.Length - 1;
                        else
                            ctLav--;
                        do
                        {
                            ret[out_nEventiLetti++] = buf[ctLav];
                            if (ctLav == riempimentoBuffer)
                                esci = true;
                            else
                            {
                                if (ctLav == 0)
                                    ctLav = buf.Length;
                                ctLav--;
                            }
                        } while (!esci);
                    }
                    

                }
            }
            catch
            {
            }

            return ret;
        }


        /// <summary>
        /// Leaves the buffer zeroed and ct at 0, so the caller must call begin before adding bytes.
        /// </summary>
        public VMCAuditEvent()
        {
        }

        /// <summary>
        /// Starts a record stamped with the current local time.
        /// </summary>
        public VMCAuditEvent(EventCode evCode)
        {
            begin(evCode);
        }

        public int getBufferSize() { return EVENT_SIZE; }

        /// <summary>
        /// Zeroes the whole buffer so unused payload bytes read as 0. It then writes the code and
        /// the six timestamp bytes. The year is stored minus 2000, and the byte cast keeps only the
        /// low eight bits, so years outside 2000–2255 wrap.
        /// </summary>
        public void begin(EventCode evCode)
        {
            BufferUtils.zeroBuffer(buffer, EVENT_SIZE);
            DateTime d = System.DateTime.Now;
            ct = 0;

            buffer[ct++] = (byte)evCode;
            buffer[ct++] = (byte)d.Day;
            buffer[ct++] = (byte)d.Month;
            buffer[ct++] = (byte)(d.Year - 2000);
            buffer[ct++] = (byte)d.Hour;
            buffer[ct++] = (byte)d.Minute;
            buffer[ct++] = (byte)d.Second;
        }

        /// <summary>
        /// Bytes beyond the buffer's end are dropped without error; ct stops at 16.
        /// </summary>
        public void addByte(byte b)
        {
            if (ct < EVENT_SIZE)
            {
                buffer[ct++] = b;
            }
        }

        public void addBytes(byte b1, byte b2)
        {
            addByte(b1);
            addByte(b2);
        }

        public void addBytes(byte b1, byte b2, byte b3)
        {
            addByte(b1);
            addByte(b2);
            addByte(b3);
        }

        public void addBytes(byte b1, byte b2, byte b3, byte b4)
        {
            addByte(b1);
            addByte(b2);
            addByte(b3);
            addByte(b4);
        }

        /// <summary>
        /// The checksum covers bytes 0–14 and replaces whatever addByte put in byte 15. The
        /// returned array is the instance field itself, not a copy.
        /// </summary>
        public byte[] end()
        {
            buffer[EVENT_SIZE - 1] = BufferUtils.calcChecksumAsByte(buffer, (byte)(EVENT_SIZE - 1));

            return buffer;
        }
        

        /************************************************************************************/
        /* Classe interna usata per l'esaminazione inversa degli eventi del file di audit
        /************************************************************************************/
        class ReverseFileEventScanner
        {
            /// <summary>
            /// Held open between open() and close(); the caller must call close().
            /// </summary>
            FileStream fs;
            BinaryReader br;
            int numTotEventi;
            /// <summary>
            /// Number of records not yet returned. It starts at the total, so the next record read
            /// is the newest one.
            /// </summary>
            int curEvento;

            public ReverseFileEventScanner()
            {
            }

            /// <summary>
            /// Returns false without opening anything when the file is missing; a trailing partial
            /// record is never visited.
            /// </summary>
            public bool open(string filename)
            {
                if (!File.Exists(filename)) { return false; }
                
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                br = new BinaryReader(fs);
                numTotEventi = (int)(fs.Length / EVENT_SIZE);
                curEvento = numTotEventi;
                return true;
            }

            public void close()
            {
                if (br != null) br.Close();
                if (fs != null) fs.Close();
            }

            /// <summary>
            /// Returns records newest first and decrements the counter only after a successful
            /// read. If a record's date bytes are invalid it returns null without advancing, so
            /// every later call returns null as well.
            /// </summary>
            public byte[] getEvent(ref DateTime out_eventDatetime, ref EventCode out_eventCode)
            {
                if (curEvento == 0) return null;

                try
                {
                    fs.Seek((long)((curEvento - 1) * EVENT_SIZE), SeekOrigin.Begin);
                    byte[] evntBuf = br.ReadBytes(EVENT_SIZE);

                    out_eventCode = (VMCAuditEvent.EventCode)evntBuf[0];
                    out_eventDatetime = new DateTime(evntBuf[3] + 2000, evntBuf[2], evntBuf[1], evntBuf[4], evntBuf[5], evntBuf[6]);

                    curEvento--;
                    return evntBuf;
                }
                catch
                {
                }

                return null;
            }
        }

        
    }
}
