/*
 * Records vending-machine audit data in pairs of files under the data audit folder: selection
 * events, general event log entries and a counter snapshot. The constructor builds the paths and
 * creates the folder. It checks the two event file pairs, optionally starts serial port loggers
 * from a configuration file, and loads counters from either counter file or starts them fresh.
 * UpdateDataAudit runs on a timer: after each new selection it appends events, updates DACounter
 * and rewrites both counter files. Each WriteEvent_ method builds a VMCAuditEvent, adds its
 * payload bytes, closes it with end() and appends the result to both files of a pair. Live machine
 * state comes from the global VMCstatus and VMCdataFile on every call.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO.Ports;

namespace galneTra
{
    public class VMCdataAudit
    {
        #region moved from frmVMC 

        public uint Varigrind_avg_A;
        public byte Varigrind_counter_sel_A;

        public uint Varigrind_avg_B;
        public byte Varigrind_counter_sel_B;

        /// <summary>
        /// Root for every audit file, for the backup subfolder and for the *.sniff files collected
        /// by backupLogFiles.
        /// </summary>
        string dataFolder;

        /// <summary>
        /// Each record lives in two files. Writes go to both, and some reads fall back to the
        /// second file when the first fails.
        /// </summary>
        string FileNameDASel1;
        string FileNameDASel2;

        string FileNameDACounter1;
        string FileNameDACounter2;

        string FileNameDAEventLog1;
        string FileNameDAEventLog2;

        public string FileNameDA_EVA;

        /// <summary>
        /// Loaded in the constructor, changed by counterFile_update and resetPartialCounters, and
        /// saved to both counter files by counterFile_serializeAndWrite.
        /// </summary>
        public VMCAuditContatoreDAv1 DACounter;
        /// <summary>
        /// Stay null unless the matching section is enabled and the logger constructor did not
        /// throw.
        /// </summary>
        private VMCSerialPortLogger cpuBusSniffer;
        private VMCSerialPortLogger potenzaBus0Sniffer;

        public VMCdataAudit()
        {
            dataFolder = Globals.getDirectories().dataAuditDirectoryPath;

            FileNameDASel1 = dataFolder + "/eventS1.ds1";
            FileNameDASel2 = dataFolder + "/eventS2.ds1";

            FileNameDACounter1 = dataFolder + "/counter1.dc1";
            FileNameDACounter2 = dataFolder + "/counter2.dc1";

            FileNameDAEventLog1 = dataFolder + "/event1.de1";
            FileNameDAEventLog2 = dataFolder + "/event2.de1";

            FileNameDA_EVA = dataFolder + "/Eva.txt";

            // se non esiste la cartella Data Audit allora la creo
            if (!System.IO.Directory.Exists(dataFolder))
            {
                System.IO.Directory.CreateDirectory(dataFolder);
            }


            // Only the selection pair and the event log pair are passed here. The counter pair is
            // handled by the read fallback further down.
            VMCAuditEvent.checkIntegrityFile(FileNameDASel1, FileNameDASel2);
            VMCAuditEvent.checkIntegrityFile(FileNameDAEventLog1, FileNameDAEventLog2);


            // controlla se devo registrare una o più seriali
            {
                // The file is read through the INI reader despite its .xml name. If it is missing,
                // no logger is created.
                INIFileReader configurator = new INIFileReader(dataFolder + "/sniffer.xml");
                if (configurator.fileExists())
                {
                    {
                        string sectionName = "CPU_BUS_SNIFFER";
                        // Only the exact string "1" enables a logger; any other value, including
                        // the default "0", leaves it off.
                        string enabled = configurator.readString(sectionName, "enabled", "0");
                        if (enabled == "1")
                        {
                            String portaSeriale = configurator.readString(sectionName, "portaSeriale", "");
                            // int.Parse sits outside the try block, so a non-numeric value throws
                            // out of the constructor instead of just disabling the logger.
                            int numFilesToKeep = int.Parse(configurator.readString(sectionName, "numFilesToKeep", "4"));
                            try
                            {
                                // Any exception from the logger constructor is swallowed, the
                                // field stays null and construction goes on.
                                cpuBusSniffer = new VMCSerialPortLogger(portaSeriale, dataFolder, "cpu_bus_rs485", numFilesToKeep);
                            }
                            catch 
                            {
                                cpuBusSniffer = null;
                            }
                        }
                    }

                    {
                        string sectionName = "POTENZA_BUS0_SNIFFER";
                        string enabled = configurator.readString(sectionName, "enabled", "0");
                        if (enabled == "1")
                        {
                            String portaSeriale = configurator.readString(sectionName, "portaSeriale", "");
                            int numFilesToKeep = int.Parse(configurator.readString(sectionName, "numFilesToKeep", "4"));
                            try
                            {
                                potenzaBus0Sniffer = new VMCSerialPortLogger(portaSeriale, dataFolder, "potenza_bus0_rs232", numFilesToKeep);
                            }
                            catch 
                            {
                                potenzaBus0Sniffer = null;
                            }
                        }
                    }
                }
            }


            


            DACounter = new VMCAuditContatoreDAv1();
            // Because of short-circuit evaluation, the second file is read only when the first
            // read fails, and counters are reset only when both reads fail.
            if (!DACounter.readFromFile(FileNameDACounter1) && !DACounter.readFromFile(FileNameDACounter2))
            {
                // creo il nuovo file
                DACounter.reset();
                DateTime now = DateTime.Now;
                // Packs the date one field per byte: year minus 2000 in the low byte, month in the
                // next, day in the third. The next line packs the time the same way, so 14:05:30
                // gives 14 + 5*256 + 30*65536 = 1967374.
                DACounter.dateFirstInstall = (uint)((now.Year - 2000) + (now.Month * 256) + (now.Day * 65536));
                DACounter.timeFirstInstall = (uint)((now.Hour) + (now.Minute * 256) + (now.Second * 65536));
            }
            
        }

       

        public string getFileName_EVADTS()
        {
            return FileNameDA_EVA;
        }
        #endregion // moved from frmVMC


        public string getFileName_DAEventLog1()
        {
            return FileNameDAEventLog1;
        }


        #region public_functions

        /// <summary>
        /// Called timer function
        /// </summary>
        public void UpdateDataAudit() 
        {
            // SelectionPressed is 0x00 when no new selection is pending. Nothing is written in
            // that case.
            VMCstatus vmcStatus = getVMCStatus(); 

            // retrun quando non c'è una selezione nuova
            if (vmcStatus.SelectionPressed == 0x00)
            {
                return;
            }
            
            // The selection event goes to the Sel file pair before counters change. The cashless
            // ID event goes to the event log pair.
            WriteEvent_Sel();

            // An ID of 0 means no cashless payment, and uint.MaxValue means the ID could not be
            // read. Neither produces an event.
            if (vmcStatus.PaymentCashLess_ID != 0) // si ha un ID cashless
            {
                if (vmcStatus.PaymentCashLess_ID != uint.MaxValue)  // errore di lettura: ho ottenuto UINT.MAXVALUE
                {
                    WriteEvent_PaymentCashLess_ID();
                }
            }


            // Happy hour is judged at update time, which decides which counter set receives this
            // selection.
            counterFile_update( getVMCDataFile().isNowWithinHappyHourFunction() );

            counterFile_serializeAndWrite();

            // Runs after the counter files were written, so the snapshot saved in this call holds
            // the counters as they were before it.
            DACounter.CheckBestSeller();

        }

        /// <summary>
        /// Starts at construction time, so the first backup call runs at once. Later calls within
        /// 60 seconds of the last accepted one return without doing anything.
        /// </summary>
        DateTime nextTimeBackupLogFilesAllowed = DateTime.Now; //problema della scrittura dei file su disco
        public void backupLogFiles(string  errorMessage) //problema della scrittura dei file su disco
        {
            if (DateTime.Now < nextTimeBackupLogFilesAllowed) //problema della scrittura dei file su disco
                return; //problema della scrittura dei file su disco
            // The next allowed time is set before any folder or file work, so a failing backup
            // still starts the 60-second wait.
            nextTimeBackupLogFilesAllowed = DateTime.Now;
            nextTimeBackupLogFilesAllowed = nextTimeBackupLogFilesAllowed.AddSeconds(60); //problema della scrittura dei file su disco

            string ADDIONALdataFolderName = dataFolder + "/backup";
            if (!System.IO.Directory.Exists(ADDIONALdataFolderName))
            {
                System.IO.Directory.CreateDirectory(ADDIONALdataFolderName);
            }

            // Each accepted backup gets its own subfolder named from the current time to the
            // second. The 60-second throttle keeps two backups from sharing a folder.
            ADDIONALdataFolderName = ADDIONALdataFolderName + "/" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
            if (!System.IO.Directory.Exists(ADDIONALdataFolderName))
            {
                System.IO.Directory.CreateDirectory(ADDIONALdataFolderName);
            }
            // errorMsg.txt is written only for a non-empty message; a null message throws on
            // Length.
            if (errorMessage.Length > 0)
                System.IO.File.WriteAllText(ADDIONALdataFolderName + "/errorMsg.txt", errorMessage);


            // Only the bare file name is passed, because priv_copyFileToBackupFolder rebuilds the
            // source path from dataFolder.
            priv_copyFileToBackupFolder(System.IO.Path.GetFileName(FileNameDASel1), ADDIONALdataFolderName);
            priv_copyFileToBackupFolder(System.IO.Path.GetFileName(FileNameDASel2), ADDIONALdataFolderName);
            priv_copyFileToBackupFolder(System.IO.Path.GetFileName(FileNameDAEventLog1), ADDIONALdataFolderName);
            priv_copyFileToBackupFolder(System.IO.Path.GetFileName(FileNameDAEventLog2), ADDIONALdataFolderName);
            priv_copyFileToBackupFolder(System.IO.Path.GetFileName(FileNameDACounter1), ADDIONALdataFolderName);
            priv_copyFileToBackupFolder(System.IO.Path.GetFileName(FileNameDACounter2), ADDIONALdataFolderName);
            // Serial logger output is found by the .sniff extension in the data folder itself, not
            // in subfolders.
            foreach (string fileSniff in System.IO.Directory.GetFiles(dataFolder, "*.sniff"))
            {
                priv_copyFileToBackupFolder(System.IO.Path.GetFileName(fileSniff), ADDIONALdataFolderName);
            }

        }

        void priv_copyFileToBackupFolder(string filenameSRC, string folderDST)
        {
            try
            {
                // File.Copy without overwrite throws when the destination exists or the source is
                // missing. The empty catch skips that file so the other copies still run.
                System.IO.File.Copy(dataFolder + "/" + filenameSRC, folderDST + "/" + filenameSRC);
            }
            catch (Exception)
            {}
        }


        #region counter_resource
        /// <summary>
        /// Only UpdateDataAudit calls this, and only after checking that SelectionPressed is
        /// non-zero. That keeps the minus-one below from wrapping to 255.
        /// </summary>
        void counterFile_update(bool bIsHappyHour)
        {
            VMCstatus vmcStatus = getVMCStatus(); // momentaneo

            // SelectionPressed is one-based and the counters are zero-based, so selection 5 is
            // recorded at index 4.
            byte pressedSelection = (byte)((byte)vmcStatus.SelectionPressed - 1);

            ushort durata;

            if (vmcStatus.selectionMode == eSelectionMode.FreeVend)
            {
                DACounter.selezioniFreevend.registra(pressedSelection, eVMCPaymentTypeUsed.None, 0);
                // PreselActive holds up to six one-based preselections, and the first 0x00 ends
                // the list.
                for (int k = 0; k < 6; k++)
                {
                    if (vmcStatus.PreselActive[k] == 0x00)
                        break;
                    byte preselPressed = (byte)((byte)vmcStatus.PreselActive[k] - 1);
                    DACounter.selezioniFreevend.registra(preselPressed, eVMCPaymentTypeUsed.None, 0 );
                }
            }
            else if (vmcStatus.selectionMode == eSelectionMode.TestVend)
            {
                // Test vends add only to a single total, with no per-selection, payment or price
                // data.
                DACounter.selezioniDiTest.add(1);
            }
            else // nominal vend or happy hour
            {
                // Price and payment type belong to the main selection only. Preselections are
                // recorded with None and 0, so each charge is counted once.
                eVMCPaymentTypeUsed paymentType = vmcStatus.paymentTypeUsed;
                uint priceCharged = vmcStatus.SelPriceCPU;

                if (bIsHappyHour)
                    DACounter.selezioniHappyhour.registra(pressedSelection, paymentType, priceCharged);
                else
                    DACounter.selezioniNormali.registra(pressedSelection, paymentType, priceCharged);

                for (int k = 0; k < 6; k++)
                {
                    if (vmcStatus.PreselActive[k] == 0x00)
                        break;
                    byte preselPressed = (byte)((byte)vmcStatus.PreselActive[k] - 1);

                    if (bIsHappyHour)
                        DACounter.selezioniHappyhour.registra(preselPressed, eVMCPaymentTypeUsed.None, 0);
                    else
                        DACounter.selezioniNormali.registra(preselPressed, eVMCPaymentTypeUsed.None, 0);
                }
                
            }
           
            // ========== DECOUNTERS =======
            if (getVMCDataFile().VMCAdv.Decounter[0] != 0)
            {
                // Decounter indexes 0, 1, 2, 4, 5, 6 and 10 onward are updated here. Indexes 3, 7,
                // 8 and 9 are not touched by this method.
                DACounter.decounters[0]++;
            }
            if (getVMCDataFile().getTotalDurationDevice(vmcStatus.SelectionPressed, 91) != 0)
            {
                DACounter.decounters[1]++;
            }
            if (getVMCDataFile().getTotalDurationDevice(vmcStatus.SelectionPressed, 92) != 0)
            {
                DACounter.decounters[2]++;
            }

            // The returned value is a bit mask. Any non-zero value counts toward index 4, bit 0
            // toward index 5 and bit 1 toward index 6. A value of 3 increments all three.
            Byte Espresso = getVMCDataFile().isSelectionWithEspress(vmcStatus.SelectionPressed);
            if (Espresso != 0)
            {
                DACounter.decounters[4]++;
            }
            if ((Espresso & 0x01) != 0x00) // mixer 1
            {
                DACounter.decounters[5]++;
            }
            if ((Espresso & 0x02) != 0x00) // mixer 2
            {
                DACounter.decounters[6]++;
            }

            // Product nProd is looked up as device nProd + 1, and its duration is added, not
            // counted, to decounter 10 + nProd. Product 2 uses device 3 and adds to
            // decounters[12].
            for (int nProd = 0; nProd < getVMCDataFile().VMCGen.NumProducts; nProd++)
            {
                // Varigrind Decounter
                durata = getVMCDataFile().getTotalDurationDevice(vmcStatus.SelectionPressed, (byte)(nProd + 1));

                if (durata != 0)
                {
                    DACounter.decounters[10 + nProd] += durata; 
                }
            }

        }


        /// <summary>
        /// Rewrites the whole counter snapshot into both counter files, not an append.
        /// </summary>
        public void counterFile_serializeAndWrite()
        {
            // Scrivo e leggo subito da file
            DACounter.writeToFileTwice(FileNameDACounter1, FileNameDACounter2);
        }

        public void counterFile_resetPartialCountersAndWriteFile()
        {
            // Partial counters are cleared and saved at once, so a restart cannot reload the old
            // partial values.
            DACounter.resetParziali();
            counterFile_serializeAndWrite();
        }
        #endregion // counter_resources



        public void countTotNumLavaggiFromFile( ref int out_nLavaggiManualiMixer, ref int out_nLavaggiManualiGruppo, ref int out_nLavaggiSanitari, ref int out_nLavaggiAutomatici)
        {
            // The second file is consulted only when reading the first returns false.
            if (!VMCAuditEvent.countTotNumLavaggiFromFile(FileNameDAEventLog1, ref out_nLavaggiManualiMixer, ref out_nLavaggiManualiGruppo, ref out_nLavaggiSanitari, ref out_nLavaggiAutomatici))
            {
                VMCAuditEvent.countTotNumLavaggiFromFile(FileNameDAEventLog2, ref out_nLavaggiManualiMixer, ref out_nLavaggiManualiGruppo, ref out_nLavaggiSanitari, ref out_nLavaggiAutomatici);
            }
        }

        public string[] readLastEvents_Errors(int numMaxEventsToRead, ref int out_nEventiLetti)
        {
            string[] returnData;
            

            // Reads only the first event log file, with no fallback to the second.
            returnData = VMCAuditEvent.readErrorsFromFiles(FileNameDAEventLog1,  numMaxEventsToRead,ref out_nEventiLetti);

            return  returnData ;
        }

        public string[] readLastEvents_Lavaggi(int numMaxEventsToRead, ref int out_nEventiLetti)
        {
            string[] returnData;

            returnData = VMCAuditEvent.readLavaggiFromFiles(FileNameDAEventLog1, numMaxEventsToRead, ref out_nEventiLetti);

            return returnData;
        }

        /// <summary>
        /// si analizzano gli eventi della giornata corrente per capire se c'è un evento di tipo FreeVendStart
        /// e in tal caso popola le proprietà VMCsatus.FreeVendStartEvent_
        /// </summary>
        public void scanEventsForFreevendStart()
        {
            bool isPresent = false;
            int nHours = 0;
            DateTime dateTimeStart = DateTime.Now;

            if (VMCAuditEvent.scanEventsForFreevendStart(FileNameDAEventLog1,
                                                                    ref isPresent,
                                                                    ref nHours,
                                                                    ref dateTimeStart
                                                                   ))
            {
                // On success the three values found are copied into the global status.
                getVMCStatus().FreeVendStartEvent_isPresent = isPresent;
                getVMCStatus().FreeVendStartEvent_Nhours = nHours;
                getVMCStatus().FreeVendStartEvent_DateTimeStart = dateTimeStart;
            }
            else
            {
                // When the scan fails, only the presence flag is cleared, and the hours and start
                // time keep their previous values.
                getVMCStatus().FreeVendStartEvent_isPresent = false;
            }

        }

        #endregion // public_functions

        #region private_functions


        #region write_events_dataaudit_files

        void WriteEvent_Sel()
        {
            VMCstatus vmcStatus = getVMCStatus(); // momentaneo

            TimeSpan Timing;
            Byte[] ByteBufferReadyToBeSent;

            // Built from the start and end stamps kept in the global status for the selection just
            // completed.
            Timing = vmcStatus.TimeSelEnd - vmcStatus.TimeSelStart;

            VMCAuditEvent selEvent = new VMCAuditEvent(VMCAuditEvent.EventCode.Sel);
            selEvent.addByte(vmcStatus.SelectionPressed);
            // Payload order: selection number, price low byte, price high byte, mode, payment
            // type, first preselection, duration. A price of 300 is stored as 44 and 1, and only
            // the low 16 bits of the price survive.
            selEvent.addByte((Byte)(vmcStatus.SelPriceCPU));
            selEvent.addByte((Byte)(vmcStatus.SelPriceCPU / 256));
            selEvent.addByte((Byte)vmcStatus.selectionMode);   // foreseeing FreeVend and TestVend
            selEvent.addByte((Byte)vmcStatus.paymentTypeUsed);
            selEvent.addByte(vmcStatus.PreselActive[0]);
            // Hours are dropped, and the byte cast keeps the total modulo 256, so 4 min 20 s = 260
            // s is stored as 4.
            selEvent.addByte((Byte)(Timing.Seconds + (Timing.Minutes * 60)));
            ByteBufferReadyToBeSent = selEvent.end();

            // Selection events alone go to the Sel pair. Every other WriteEvent_ method appends to
            // the event log pair.
            BufferUtils.writeToFileTwice(ByteBufferReadyToBeSent, selEvent.getBufferSize(), FileNameDASel1, FileNameDASel2, System.IO.FileMode.Append);
        }


        public void WriteEvent_SelectionNotAvailable(byte selPressed, eVMCSelectionAvailError errorCode)
        {
            Byte[] ByteBufferReadyToBeSent;

            VMCAuditEvent event_SelectionNotAvailable = new VMCAuditEvent(VMCAuditEvent.EventCode.SelectionNotAvailable);
            event_SelectionNotAvailable.addByte(selPressed);
            event_SelectionNotAvailable.addByte((byte)errorCode);
            ByteBufferReadyToBeSent = event_SelectionNotAvailable.end();

            BufferUtils.writeToFileTwice(ByteBufferReadyToBeSent, event_SelectionNotAvailable.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

        }

        /// <summary>
        /// Written as the first payload byte of an Error event, ahead of the device error code and
        /// type.
        /// </summary>
        public enum ErrorDeviceCode
        {
            VMC = 0x00,
            EspressoGroup = 0x01,
            IceModule = 0x02,
            DB1 = 0x03,
            DB2 = 0x04,
            TeaBag = 0x05,
            CupCover = 0x06
        };
        public void WriteEvent_Error(ErrorDeviceCode errCode, byte ErrorCode, byte ErrorType)
        {
            VMCAuditEvent event_error = new VMCAuditEvent(VMCAuditEvent.EventCode.Error);
            event_error.addBytes((byte)errCode, ErrorCode, ErrorType);
            Byte[] ByteBufferReadyToBeSent = event_error.end();

            BufferUtils.writeToFileTwice(ByteBufferReadyToBeSent, event_error.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

            VMCstatus vmcStatus = getVMCStatus(); // momentaneo
            // se VMC ina ha il webupdater, devo recepire immediatamente l'evento di errore
            if (VMCConfig.hasWebUpdater())
            {
                // Set only on machines with a web updater, and only after the event has been
                // appended to both files.
                vmcStatus.flagErrorWritten = true;
            }
        }




        /// <summary>
        /// Reset, clear and programming events carry no payload beyond what VMCAuditEvent itself
        /// adds.
        /// </summary>
        public void WriteEvent_ResetPartialMan()
        {
            VMCAuditEvent EVENT_CODE_ResetPartialMan = new VMCAuditEvent(VMCAuditEvent.EventCode.EVENT_CODE_ResetPartialMan);
            Byte[] data = EVENT_CODE_ResetPartialMan.end();
            BufferUtils.writeToFileTwice(data, EVENT_CODE_ResetPartialMan.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);
        }

        public void WriteEvent_ResetFullMan()
        {
            VMCAuditEvent EVENT_CODE_ResetFullMan = new VMCAuditEvent(VMCAuditEvent.EventCode.EVENT_CODE_ResetFullMan);
            Byte[] data = EVENT_CODE_ResetFullMan.end();
            BufferUtils.writeToFileTwice(data, EVENT_CODE_ResetFullMan.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);
        }


        public void WriteEvent_ClearFC()
        {
            VMCAuditEvent EVENT_CODE_ClearFC = new VMCAuditEvent(VMCAuditEvent.EventCode.EVENT_CODE_ClearFC);
            Byte[] data = EVENT_CODE_ClearFC.end();
            BufferUtils.writeToFileTwice(data, EVENT_CODE_ClearFC.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);
        }

        public void WriteEvent_ResetErrorLog()
        {
            VMCAuditEvent EventResetErrorLog = new VMCAuditEvent(VMCAuditEvent.EventCode.ResetErrorLog);
            Byte[] data = EventResetErrorLog.end();
            BufferUtils.writeToFileTwice(data, EventResetErrorLog.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

        }

        /// <summary>
        /// Written as a single payload byte, counting up from 0 for WriteConfigurationFile.
        /// </summary>
        public enum WriteReadFileType
        {
            WriteConfigurationFile = 0,
            WriteCPU,
            WriteGUI,
            ReadConfigurationfile,
            DownloadGUI,
        };
        public void WriteEvent_WriteReadFile(WriteReadFileType fileType)
        {
            VMCAuditEvent EventWriteReadFile = new VMCAuditEvent(VMCAuditEvent.EventCode.WriteReadFile);
            EventWriteReadFile.addByte((byte)fileType);
            Byte[] data = EventWriteReadFile.end();
            BufferUtils.writeToFileTwice(data, EventWriteReadFile.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

        }

        public enum DebugSWcode
        {
            ErrorUserForm = 0x01,
        };

        public void WriteEvent_DebugSW(DebugSWcode dbgCode)
        {
            VMCAuditEvent eventDebugSoftware = new VMCAuditEvent(VMCAuditEvent.EventCode.DebugSW);
            eventDebugSoftware.addByte((byte)dbgCode);
            Byte[] data = eventDebugSoftware.end();
            BufferUtils.writeToFileTwice(data, eventDebugSoftware.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

        }





        public void WriteEvent_FreeVendStart(int pFreeVendStart_N_Hours)
        {
            VMCAuditEvent eventFreeVendStart = new VMCAuditEvent(VMCAuditEvent.EventCode.FreeVendStart);
            // Hours are stored as a 16-bit little-endian value: 48 becomes bytes 48 and 0, and
            // anything above 65535 loses its upper bits.
            eventFreeVendStart.addByte((byte)(pFreeVendStart_N_Hours));
            eventFreeVendStart.addByte((byte)(pFreeVendStart_N_Hours / 256));

            Byte[] data = eventFreeVendStart.end();
            BufferUtils.writeToFileTwice(data, eventFreeVendStart.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);
        }

        public void WriteEvent_UnlockDoor()
        {
            VMCAuditEvent event_UnlockDoor = new VMCAuditEvent(VMCAuditEvent.EventCode.UnlockDoor);
            // Writes all eight bytes of the cashless ID array, whereas
            // WriteEvent_PaymentCashLess_ID writes only the first four.
            event_UnlockDoor.addByte(getVMCStatus().PaymentCashLess_ID_array[0]);
            event_UnlockDoor.addByte(getVMCStatus().PaymentCashLess_ID_array[1]);
            event_UnlockDoor.addByte(getVMCStatus().PaymentCashLess_ID_array[2]);
            event_UnlockDoor.addByte(getVMCStatus().PaymentCashLess_ID_array[3]);
            event_UnlockDoor.addByte(getVMCStatus().PaymentCashLess_ID_array[4]);
            event_UnlockDoor.addByte(getVMCStatus().PaymentCashLess_ID_array[5]);
            event_UnlockDoor.addByte(getVMCStatus().PaymentCashLess_ID_array[6]);
            event_UnlockDoor.addByte(getVMCStatus().PaymentCashLess_ID_array[7]);



            byte[] ByteBufferReadyToBeSent = event_UnlockDoor.end();

            BufferUtils.writeToFileTwice(ByteBufferReadyToBeSent, event_UnlockDoor.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

        }

        public void WriteEvent_VarigrindAdjustiment(byte grinderIndex, ushort Varigrind_flow_mid_measured, ushort Varigrind_Rotation_Grinder_x_new)
        {
            VMCAuditEvent event_Varigrind_Adjustment = new VMCAuditEvent(VMCAuditEvent.EventCode.VarigrindAdjustiment);

            // Grinder index first, then the measured flow and the new rotation value, each as a
            // 16-bit little-endian pair.
            event_Varigrind_Adjustment.addByte(grinderIndex);
            event_Varigrind_Adjustment.addByte((byte)Varigrind_flow_mid_measured);
            event_Varigrind_Adjustment.addByte((byte)(Varigrind_flow_mid_measured / 256));
            event_Varigrind_Adjustment.addByte((byte)(Varigrind_Rotation_Grinder_x_new));
            event_Varigrind_Adjustment.addByte((byte)(Varigrind_Rotation_Grinder_x_new / 256));

            byte[] ByteBufferReadyToBeSent = event_Varigrind_Adjustment.end();

            BufferUtils.writeToFileTwice(ByteBufferReadyToBeSent, event_Varigrind_Adjustment.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

        }

        public void WriteEvent_ErrorEnd()
        {
            VMCAuditEvent event_ErrorEnd = new VMCAuditEvent(VMCAuditEvent.EventCode.ErrorEnd);

            Byte[] ByteBufferReadyToBeSent = event_ErrorEnd.end();
            BufferUtils.writeToFileTwice(ByteBufferReadyToBeSent, event_ErrorEnd.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

        }

        public void WriteEvent_InitialCheckStart()
        {
            VMCAuditEvent EVENT_CODE_InitialCheckStart = new VMCAuditEvent(VMCAuditEvent.EventCode.InitialCheckStart); 
            // Four temperature bytes followed by the machine state. The end event below repeats
            // the temperatures but not the state.
            EVENT_CODE_InitialCheckStart.addByte(getVMCStatus().temperatureSol);
            EVENT_CODE_InitialCheckStart.addByte(getVMCStatus().temperatureEsp);
            EVENT_CODE_InitialCheckStart.addByte(getVMCStatus().temperatureCamCaffe);
            EVENT_CODE_InitialCheckStart.addByte(getVMCStatus().temperatureIce);
            EVENT_CODE_InitialCheckStart.addByte((byte)getVMCStatus().VMCstate);

            Byte[] data = EVENT_CODE_InitialCheckStart.end();
            BufferUtils.writeToFileTwice(data, EVENT_CODE_InitialCheckStart.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);
        }

        public void WriteEvent_InitialCheckEnd()
        {
            VMCAuditEvent EVENT_CODE_InitialCheckEnd = new VMCAuditEvent(VMCAuditEvent.EventCode.InitialCheckEnd);
           
            EVENT_CODE_InitialCheckEnd.addByte(getVMCStatus().temperatureSol);
            EVENT_CODE_InitialCheckEnd.addByte(getVMCStatus().temperatureEsp);
            EVENT_CODE_InitialCheckEnd.addByte(getVMCStatus().temperatureCamCaffe);
            EVENT_CODE_InitialCheckEnd.addByte(getVMCStatus().temperatureIce);

            Byte[] data = EVENT_CODE_InitialCheckEnd.end();
            BufferUtils.writeToFileTwice(data, EVENT_CODE_InitialCheckEnd.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

            if (VMCConfig.hasWebUpdater()) {
                // On web-updater machines, copies the finished event bytes, up to the event's
                // buffer size, into the data file's alarm backup array.
                for (int i = 0; i < EVENT_CODE_InitialCheckEnd.getBufferSize(); i++)
                {
                    getVMCDataFile().Alarm_EventArray_backup[i] = data[i];
                }
            }
        }

        public void WriteEvent_VMCinfoGpuA()
        {
            DateTime gpuDateCompiled = VersionInfo.getGPU_FW_DateCompiled();

            VMCAuditEvent EVENT_CODE_VMCinfoGpuA = new VMCAuditEvent(VMCAuditEvent.EventCode.VMCinfoGpuA);
            // Compile date as day, month and two-digit year, then two fixed bytes and an encoded
            // version that is always 0, so two zero bytes, then the operating system version byte.
            EVENT_CODE_VMCinfoGpuA.addByte((byte)gpuDateCompiled.Day);
            EVENT_CODE_VMCinfoGpuA.addByte((byte)gpuDateCompiled.Month);
            EVENT_CODE_VMCinfoGpuA.addByte((byte)(gpuDateCompiled.Year - 2000)); //YY
            EVENT_CODE_VMCinfoGpuA.addByte(3);
            EVENT_CODE_VMCinfoGpuA.addByte(6);
            uint encodedVersion = 0;
            EVENT_CODE_VMCinfoGpuA.addByte((byte)(encodedVersion % 256));
            EVENT_CODE_VMCinfoGpuA.addByte((byte)(encodedVersion / 256));
            EVENT_CODE_VMCinfoGpuA.addByte((byte)VersionInfo.get_OS_Version());
            BufferUtils.writeToFileTwice(EVENT_CODE_VMCinfoGpuA.end(), EVENT_CODE_VMCinfoGpuA.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

        }

        public void WriteEvent_VMCinfoGpuB()
        {
            VMCAuditEvent EVENT_CODE_VMCinfoGpuB = new VMCAuditEvent(VMCAuditEvent.EventCode.VMCinfoGpuB);
            // Two bytes per module version, in the order CPU, power, espresso and ice.
            EVENT_CODE_VMCinfoGpuB.addByte((byte)getVMCStatus().VersionModuleCPU[0]);
            EVENT_CODE_VMCinfoGpuB.addByte((byte)getVMCStatus().VersionModuleCPU[1]);
            EVENT_CODE_VMCinfoGpuB.addByte((byte)getVMCStatus().VersionModulePow[0]);
            EVENT_CODE_VMCinfoGpuB.addByte((byte)getVMCStatus().VersionModulePow[1]);
            EVENT_CODE_VMCinfoGpuB.addByte((byte)getVMCStatus().VersionModuleEsp[0]);
            EVENT_CODE_VMCinfoGpuB.addByte((byte)getVMCStatus().VersionModuleEsp[1]);
            EVENT_CODE_VMCinfoGpuB.addByte((byte)getVMCStatus().VersionModuleIce[0]);
            EVENT_CODE_VMCinfoGpuB.addByte((byte)getVMCStatus().VersionModuleIce[1]);
            BufferUtils.writeToFileTwice(EVENT_CODE_VMCinfoGpuB.end(), EVENT_CODE_VMCinfoGpuB.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

        }

        public void WriteEvent_ProgrammingStart()
        {
            VMCAuditEvent EVENT_CODE_ProgrammingStart = new VMCAuditEvent(VMCAuditEvent.EventCode.ProgrammingStart);
            BufferUtils.writeToFileTwice(EVENT_CODE_ProgrammingStart.end(), EVENT_CODE_ProgrammingStart.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

        }

        public void WriteEvent_ProgrammingEnd()
        {
            VMCAuditEvent EVENT_CODE_ProgrammingEnd = new VMCAuditEvent(VMCAuditEvent.EventCode.ProgrammingEnd);
            BufferUtils.writeToFileTwice(EVENT_CODE_ProgrammingEnd.end(), EVENT_CODE_ProgrammingEnd.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

        }

        public void WriteEvent_WashingStart(byte washingType)
        {
            VMCAuditEvent EVENT_CODE_WashingStart = new VMCAuditEvent(VMCAuditEvent.EventCode.WashingStart);
            EVENT_CODE_WashingStart.addByte(washingType);
            BufferUtils.writeToFileTwice(EVENT_CODE_WashingStart.end(), EVENT_CODE_WashingStart.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

        }

        public void WriteEvent_WashingEnd()
        {
            VMCAuditEvent EVENT_CODE_WashingEnd = new VMCAuditEvent(VMCAuditEvent.EventCode.WashingEnd);
            BufferUtils.writeToFileTwice(EVENT_CODE_WashingEnd.end(), EVENT_CODE_WashingEnd.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

        }

        public void WriteEvent_ResetLogLavaggi()
        {
            VMCAuditEvent EVENT_CODE_ResetLogLavaggi = new VMCAuditEvent(VMCAuditEvent.EventCode.ResetLavaggiLog);
            BufferUtils.writeToFileTwice(EVENT_CODE_ResetLogLavaggi.end(), EVENT_CODE_ResetLogLavaggi.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);
        }

        public void WriteEvent_PaymentCashLess_ID()
        {
            VMCAuditEvent EVENT_CODE_PaymentCashLess_ID = new VMCAuditEvent(VMCAuditEvent.EventCode.PaymentCashLess_ID);
            // Only the first four bytes of the cashless ID array are logged here.
            EVENT_CODE_PaymentCashLess_ID.addByte(getVMCStatus().PaymentCashLess_ID_array[0]);
            EVENT_CODE_PaymentCashLess_ID.addByte(getVMCStatus().PaymentCashLess_ID_array[1]);
            EVENT_CODE_PaymentCashLess_ID.addByte(getVMCStatus().PaymentCashLess_ID_array[2]);
            EVENT_CODE_PaymentCashLess_ID.addByte(getVMCStatus().PaymentCashLess_ID_array[3]);
            BufferUtils.writeToFileTwice(EVENT_CODE_PaymentCashLess_ID.end(), EVENT_CODE_PaymentCashLess_ID.getBufferSize(), FileNameDAEventLog1, FileNameDAEventLog2, System.IO.FileMode.Append);

        }
        #endregion // write_events_dataaudit_files

        #region helper_functions

        /// <summary>
        /// Both helpers fetch the global objects on every call, so nothing is cached in this class.
        /// </summary>
        VMCdataFile getVMCDataFile()
        {
            return Globals.getVMCDataFile();
        }
        VMCstatus getVMCStatus()
        {
            return Globals.getVMCStatus();
        }

        #endregion // helper_functions
        #endregion //private_functions
    }
}
