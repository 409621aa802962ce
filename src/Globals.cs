/*
 * Central static state for the application: it owns the shared data file, locale, status,
 * communication, audit and API objects, creates them in init and hands them out through getters.
 * It also keeps a stack of open forms, which the debug window, top-most switching and form closing
 * all read. It maps speed enums to the byte values the machine uses, drives the Windows write
 * filter and OS restart through external tools, and edits numeric settings in the GUI's
 * pageMenu.js by scanning its text. init must run before the getters return anything but null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using System.Windows.Forms;

using System.Management;

using System.Diagnostics;

namespace galneTra
{
    public class Globals
    {
        public static Form38LuceY2 form38LuceY2 = null;
        public static galneTra.Prog.FormProg03Descaling formDescaling = null;
        /// <summary>
        /// Shared snack-selection state; the debug window shows it through
        /// DEBUGMSG_UPDATE_LabelSnackSel.
        /// </summary>
        public static StatoSelezioniSnack statoSelezioniSnack = new StatoSelezioniSnack();
        /// <summary>
        /// Saved GUI values that restoreGUIParameter writes back into pageMenu.js while
        /// GUIPar_changed is true; an empty value is replaced there by a default.
        /// </summary>
        public static string GUIPar_VisualMainPage = "";
        public static string GUIPar_PageMenuTimeout = "";
        public static bool GUIPar_changed = false;
 
        public static bool NTDevice = false; //Notifiche
        public static bool NTDeviceRun = false;
        public static CalvivelAPI calvivelAPI = null;

        public const byte PRIMA_SELEZIONE_SNACK = 65;
        public const byte ULTIMA_SELEZIONE_SNACK = 192;
        public static double TIMEOUT_SELEZIONE1_SEC = 300.0;
        public static double TIMEOUT_SELEZIONE2_SEC = 240.0;


        public const int TIME_TO_RESTORE_SUGARBAR_TO_DEFAULT_LEVEL_MSEC = 30000; //30 secondi, dopo questo tempo se l'operatore alza la sugar-bar resta al livello precedentemente impostato


        //variabili per accordare la comunicazione con TMON
        private static bool TMON_session_ongoing = false;

        public static System.Text.UTF7Encoding textEnconding = new System.Text.UTF7Encoding();

        /// <summary>
        /// Returns 0 when every step succeeded; otherwise it returns the code of the last step that
        /// failed, since each catch overwrites ret (1 data file not loaded, 2 data-file setup
        /// threw, 3 locale, 4 status, 6 communication, 5 audit or API). Each step has its own try,
        /// so one failure does not stop the later objects from being created.
        /// </summary>
        public static int init()
        {
             // Starts the shared stopwatch here, so times from getTimeNowMSec count from the start
             // of init.
             getTimeNowMSec();

            int ret = 0;


            getDirectories();
            gpuCustomization = new GPUCustomization();
            // The customization file is read from the parent root before the data file exists,
            // since load needs only the folder path.
            gpuCustomization.load(getDirectories().parentRoot);


            try
            {
                vmcDataFile = new VMCdataFile();

                // On a nonzero load result the language is forced to English and the locking data
                // is not read; on success the locking and selection-enable data is loaded right
                // after the file.
                if (vmcDataFile.loadFirstDA2FromCalvivelDataFolder(VMCdataFile.eReadOption.full) != 0)
                {
                    vmcDataFile.VMCAdv.langCode = eLangCode.English;//inglese di default
                    ret = 1;
                }
                else
                {
                    vmcDataFile.loadLockingAndSelEnable();
                }



                // Must follow the data-file load, because it reads and may rewrite the COM port
                // number stored in that file.
                getMotherboardInfo();



            }
            catch (System.Exception )
            {
                ret = 2;
            }



            try
            {
                // The locale is built from the data file, so it has to come after it; reloadLocale
                // rebuilds it the same way after the data file changes.
                vmcLocale = new VMClocale(vmcDataFile);
            }
            catch (System.Exception )
            {
                ret = 3;
            }

            try
            {
                vmcStatus = new VMCstatus();
            }
            catch (System.Exception)
            {
                ret = 4;
            }

            try
            {
                vmcCom = new VMCcom();
            }
            catch (System.Exception)
            {
                ret = 6;
            }

            try
            {
                vmcDataAudit = new VMCdataAudit();
            }
            catch (System.Exception)
            {
                ret = 5;
            }

            try
            {
                calvivelAPI = new CalvivelAPI();
            }
            catch (System.Exception)
            {
                ret = 5;
            }

            if (VMCConfig.hasWebUpdater())
            {
                vmcDataFile.WebUpdater_initWebSettings();
            }

            // The installation flag is raised when the data file is older than format version 2 or
            // has no machine type; for example, FileVersion 1 sets it even when the type is known.
            if (vmcDataFile.VMCGen.FileVersion < 2)
            {
                vmcDataFile.VMCAdv.InstallationFlag = 1;
            }

            if (vmcDataFile.VMCGen.getVMCType() == eVMCType.Undefined)
            {
                vmcDataFile.VMCAdv.InstallationFlag = 1;
            }
            // pageMenu.js is patched only when the GUI has a confirmation page.
            if (System.IO.File.Exists(getDirectories().GUIdirPath + "/web/pageConfirm.html"))
            {
                fixGUICheNonVannoInPaginaConferma();
            }

            return ret;
        }

        static System.Diagnostics.Stopwatch timer = null;
        /// <summary>
        /// Milliseconds since the first call, taken from a monotonic stopwatch, so the values are
        /// unaffected by changes to the wall clock.
        /// </summary>
        public static long getTimeNowMSec()
        {
            if (timer == null)
            {
                timer = System.Diagnostics.Stopwatch.StartNew();
            }
            return timer.ElapsedMilliseconds;
        }

        /// <summary>
        /// Maps the valve speed to its byte value: slow 8, normal 11, fast 15. Any other enum value
        /// falls to 11 through the default label it shares with normal.
        /// </summary>
        public static byte valveSpeedToInteger(eValveSpeed speed)
        {
            byte integerSpeed;

            switch (speed)
            {
                default:
                case eValveSpeed.normal: integerSpeed = 11; break;
                case eValveSpeed.slow: integerSpeed = 8; break;
                case eValveSpeed.fast: integerSpeed = 15; break;
            }

            return integerSpeed;
        }

        /// <summary>
        /// Inverse of valveSpeedToInteger; any byte other than 8, 11 or 15 reads as normal, so an
        /// unknown byte comes back as 11 after a round trip.
        /// </summary>
        public static eValveSpeed valveIntegerSpeedToValveSpeed(byte speed)
        {
            eValveSpeed actualSpeed;
            switch (speed)
            {
                case 8: actualSpeed = eValveSpeed.slow; break;
                default:
                case 11: actualSpeed = eValveSpeed.normal; break;
                case 15: actualSpeed = eValveSpeed.fast; break;
            }

            return actualSpeed;
        }


        /// <summary>
        /// Same scheme for the mixer: slow 6, normal 8, fast 15, with unknown enum values giving 8.
        /// </summary>
        public static byte mixerSpeedToInteger(eMixerSpeed speed)
        {
            byte integerSpeed;

            switch (speed)
            {
                default:
                case eMixerSpeed.normal: integerSpeed = 8; break;
                case eMixerSpeed.slow: integerSpeed = 6; break;
                case eMixerSpeed.fast: integerSpeed = 15; break;
            }

            return integerSpeed;
        }

        /// <summary>
        /// Any byte other than 6, 8 or 15 maps to normal.
        /// </summary>
        public static eMixerSpeed mixerIntegerSpeedToMixerSpeed(byte speed)
        {
            eMixerSpeed actualSpeed;
            switch (speed)
            {
                case 6: actualSpeed = eMixerSpeed.slow; break;
                default:
                case 8: actualSpeed = eMixerSpeed.normal; break;
                case 15: actualSpeed = eMixerSpeed.fast; break;
            }

            return actualSpeed;
        }


        /// <summary>
        /// A transaction may start in every machine state except Programmazione; the status object
        /// must already exist, so init has to have run.
        /// </summary>
        static public bool canStartTMONTransaction()
        {
            bool canDo;
            if (getVMCStatus().VMCstate == eVMCState.Programmazione)
                canDo = false;
            else
                canDo = true;

            return canDo;
        }

        /// <summary>
        /// The session flag is only set and cleared here; these methods do not consult
        /// canStartTMONTransaction, so callers check it themselves.
        /// </summary>
        static public void startTMONTransaction()
        {
            TMON_session_ongoing = true;
        }

        static public void endTMONTransaction()
        {
            TMON_session_ongoing = false;
        }

        static public bool isTMONTransactionStarted()
        {
            return TMON_session_ongoing;
        }

        /// <summary>
        /// Forms in the order they were shown. initCurrentFormID seeds the stack with a null form
        /// whose id is none, so peeking before any push returns null and eFormID.none.
        /// </summary>
        static Stack<sFormInStack> formStack = null;


        /// <summary>
        /// Mirrors the TopMost value last applied; it starts true, and setTopMost touches a form
        /// only when this value changes.
        /// </summary>
        static bool bTopMost = true;

        static Directories directories = null;
        public static Directories getDirectories()
        {
            if (directories == null)
            {
                directories = new Directories();
            }

            return directories;
        }

        static VMCdataFile vmcDataFile = null;
        static VMClocale vmcLocale = null;
        static VMCstatus vmcStatus = null;
        static VMCcom vmcCom = null;

        static VMCdataAudit vmcDataAudit = null;

        /// <summary>
        /// The single debug window and the form that owns it; priv_spawn_DEBUGMSG_window compares
        /// that owner with the current form to decide whether to move the window.
        /// </summary>
        static FormDebugCOM formDebugCOM = null;
        static Form parentOfFormDebugCOM = null;

        private static GPUCustomization gpuCustomization = null;

        static public VMClocale getLocale() { return vmcLocale; }

        // data e ora correnti come le mostrano le pagine di stato (FormBoot)
        public class DATETIMEType
        {
            public string String() { return DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"); }
        }
        public static DATETIMEType DATETIME = new DATETIMEType();

        // c'e' un file di aggiornamento (<root>/auto) che la pagina di boot deve applicare
        static public bool getVMCComStUpdateFile() { return Form00Boot.IsAutoUpgradeFilePresent(); }

        static public VMCdataFile getVMCDataFile() { return vmcDataFile; }
        static public VMCstatus getVMCStatus() { return vmcStatus; }
        static public VMCcom getVMCCom() { return vmcCom; }
        static public VMCdataAudit getVMCDataAudit() { return vmcDataAudit; }

        /// <summary>
        /// Filled by getMotherboardInfo with every processor property; the string is only appended
        /// to and never reset.
        /// </summary>
        static string processorDescriptionList = "";

        /// <summary>
        /// Stays 0 until getMotherboardInfo sets 2 on the OS threshold or 1 on the clock-speed
        /// match.
        /// </summary>
        static byte GPU_Board_Ver = 0;
        public static string getProcessorDescriptionList() { return processorDescriptionList; }
        public static byte getGPUBoardVer() {
            return GPU_Board_Ver;
        }
        public static GPUCustomization getGPUCustomization()
        {
            return gpuCustomization;
        }

        /// <summary>
        /// Each debug helper does nothing unless priv_spawn_DEBUGMSG_window reports an open window.
        /// </summary>
        static public void DEBUGMSG(string text)
        {
            if (priv_spawn_DEBUGMSG_window())
            {
                formDebugCOM.addText(text);
            }
        }

        static public void DEBUGMSG(string text, System.Drawing.Color color)
        {
            if (priv_spawn_DEBUGMSG_window())
            {
                formDebugCOM.addText(text, color);
            }
        }

        static public void DEBUG_COMM_MSG(byte[] buffer, int offset, int nBytes)
        {
            if (priv_spawn_DEBUGMSG_window())
            {
                formDebugCOM.add_COMM_Msg(buffer, offset, nBytes);
            }
        }

        static public void DEBUG_SET_USERTEXT(string text)
        {
            if (priv_spawn_DEBUGMSG_window())
            {
                formDebugCOM.setUserLabelText(text);
            }
        }

        static public void DEBUGMSG_UPDATE_LabelSnackSel()
        {
            if (priv_spawn_DEBUGMSG_window())
            {
                formDebugCOM.updateSnackSelectionLabel( statoSelezioniSnack );
            }
        }


        /// <summary>
        /// The window opens only when the data file is loaded and its DisplayDebug value is 192.
        /// The first call creates the window owned by the current top form. If the top form has
        /// changed since then, the window is cloned, the old one hidden, and the clone shown owned
        /// by the new form, so the window stays above whichever form is active.
        /// </summary>
        static private bool priv_spawn_DEBUGMSG_window()
        {
            if (getVMCDataFile() == null) return false;

            if (getVMCDataFile().VMCxxx.DisplayDebug != 192)
            {
                return false;
            }

            Form parentOfForm = peekCurrentForm();


            if (formDebugCOM == null)
            {
                formDebugCOM = new FormDebugCOM();
                formDebugCOM.Show(parentOfForm);
                formDebugCOM.BringToFront();

                parentOfFormDebugCOM = parentOfForm;

                // The mouse pointer is shown whenever the window is shown, so the window can be
                // used.
                Utils.showMouse(true);

                return true;
            }

            if (parentOfFormDebugCOM == parentOfForm)
                return true;

            FormDebugCOM form = formDebugCOM.clone();
            formDebugCOM.Hide();
            formDebugCOM = form;

            parentOfFormDebugCOM = parentOfForm;
            formDebugCOM.Show(parentOfForm);
            formDebugCOM.BringToFront();

            Utils.showMouse(true);
            return true;
        }

        /// <summary>
        /// Deletes the audit folder with all its contents and recreates the audit object. When the
        /// folder does not exist nothing is touched and true is still returned. Any exception gives
        /// false without recreating the audit object.
        /// </summary>
        static public bool fullResetDataAuditFiles()
        {
            try
            {
                if (System.IO.Directory.Exists(getDirectories().dataAuditDirectoryPath))
                {
                    System.IO.Directory.Delete(getDirectories().dataAuditDirectoryPath, true);
                    vmcDataAudit = new VMCdataAudit();
                }
            }
            catch (System.Exception )
            {
                return false;
            }


            return true;
        }


        static public void reloadLocale()
        {
            vmcLocale = new VMClocale(vmcDataFile);
        }

        /// <summary>
        /// Loads the current DA2 file into a throwaway object first, so a broken file never
        /// replaces the live one. Only a return of 0 without an exception leads to a second, fresh
        /// load into a new object; otherwise the in-memory data is saved through the current
        /// object.
        /// </summary>
        static public void reloadDataFile()
        {
            string sCurrFilePath = vmcDataFile.getCurrentDa2FilePathAndName();
            DEBUGMSG("Globals.reloadDataFile(full) => " + sCurrFilePath);

            bool bSuccess = false;
            try
            {
                VMCdataFile vmcDataFileTest = new VMCdataFile();
                int ret = vmcDataFileTest.load(sCurrFilePath, VMCdataFile.eReadOption.full);
                if (ret == 0)
                    bSuccess = true;
            }
            catch (System.Exception e)
            {
                DEBUGMSG("Globals.reloadDataFile(full) => ERROR: " + e.Message);
            }

            if (bSuccess)
            {
                vmcDataFile = new VMCdataFile();
                vmcDataFile.load(sCurrFilePath, VMCdataFile.eReadOption.full);
                DEBUGMSG("Globals.reloadDataFile(full) => done");
            }
            else
            {
                vmcDataFile.save();
            }
        }

        /// <summary>
        /// Top-most is cleared first, so the application's form no longer sits above the window of
        /// the tool started next. At or above the Windows 10 OS threshold the unified write filter
        /// tool protects C:; below it the enhanced write filter tool enables protection. The
        /// process is started without waiting for it to finish.
        /// </summary>
        static public void doEnableReadOnly()
        {
            Globals.setTopMost(false);
            Process process = new Process();
            if (VersionInfo.isWin10())
            {
                process.StartInfo.FileName = "C:/WINDOWS/system32/uwfmgr.exe";
                process.StartInfo.Arguments = " volume protect C:";
            }
            else
            {
                process.StartInfo.FileName = "C:/WINDOWS/system32/ewfmgr.exe";
                process.StartInfo.Arguments = " c: -enable";
            }
            process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            process.StartInfo.UseShellExecute = false;
            process.Start();

            // The phase-2 marker file is created empty only when the phase-1b marker exists and
            // the phase-2 marker does not; the using block closes the handle that File.Create
            // returns.
            if (!File.Exists(Globals.getDirectories().EWF_FilePhase2))
            {
                if (File.Exists(Globals.getDirectories().EWF_FilePhase1b))
                {
                    using (File.Create(Globals.getDirectories().EWF_FilePhase2))
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Removes the phase-2 marker before asking the write filter to commit and disable, or to
        /// unprotect C: at or above the Windows 10 threshold, again without waiting for the tool.
        /// </summary>
        static public void doDisableReadOnly()
        {
            Globals.setTopMost(false);
            if (File.Exists(Globals.getDirectories().EWF_FilePhase2))
            {
                File.Delete(Globals.getDirectories().EWF_FilePhase2);
            }

            Process process = new Process();
            if (VersionInfo.isWin10())
            {
                process.StartInfo.FileName = "C:/WINDOWS/system32/uwfmgr.exe";
                process.StartInfo.Arguments = " volume unprotect C:";
            }
            else
            {
                process.StartInfo.FileName = "C:/WINDOWS/system32/ewfmgr.exe";
                process.StartInfo.Arguments = " c: -commitanddisable";
            }
            process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            process.StartInfo.UseShellExecute = false;
            process.Start();
        }

        /// <summary>
        /// Pending UI messages and finalizers are processed before shutdown.exe is launched for a
        /// restart. The arguments depend on the OS version read by VersionInfo: up to 11, a plain
        /// restart after 3 seconds; from 12 up to just below the Windows 10 threshold, a forced
        /// restart after 4 seconds; at or above the threshold, a forced restart after 3 seconds.
        /// </summary>
        static public void EWF_RestartOS_StartProcess()
        {
            Process process = new Process();
            process.StartInfo.FileName = "C:/WINDOWS/system32/shutdown.exe";
            System.Windows.Forms.Application.DoEvents();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            if (VersionInfo.get_OS_Version() <= 11)
            {
                process.StartInfo.Arguments = " -r -t 03";
            }
            else if (VersionInfo.get_OS_Version() < VersionInfo.getWin10_min_os_version())
            {
                process.StartInfo.Arguments = " -r -t 04 -f";
            }
            else
            {
                process.StartInfo.Arguments = " -r -f -t 03";
            }

            process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            process.StartInfo.UseShellExecute = false;
            process.Start();
        }

        /// <summary>
        /// Every stack accessor seeds the stack first. Popping the seed entry leaves the stack
        /// empty, after which Peek and Pop throw InvalidOperationException, so callers pop only
        /// forms they pushed.
        /// </summary>
        static public Form peekCurrentForm()
        {
            initCurrentFormID();
            return formStack.Peek().form;
        }

        static public void pushForm(Form form, eFormID id)
        {
            initCurrentFormID();
            formStack.Push(new sFormInStack(form, id));
        }

        static public eFormID popCurrentFormID()
        {
            initCurrentFormID();
            return formStack.Pop().formID;
        }
        static public eFormID peekCurrentFormID()
        {
            initCurrentFormID();
            return formStack.Peek().formID;
        }

        static private void initCurrentFormID()
        {
            if (formStack == null)
            {
                formStack = new Stack<sFormInStack>();
                formStack.Push(new sFormInStack(null, eFormID.none));
            }
        }

        struct sFormInStack
        {
            public Form form;
            public eFormID formID;

            public sFormInStack(Form theForm, eFormID aFormID)
            {
                form = theForm;
                formID = aFormID;
            }
        };

        static public bool isTopMost()
        {
            return bTopMost;
        }

        /// <summary>
        /// Only the current top form is changed; forms lower in the stack keep their TopMost value,
        /// and the seed entry's null form is skipped.
        /// </summary>
        static public void setTopMost(bool b)
        {
            if (bTopMost == b)
                return;

            bTopMost = b;
            Form currForm = peekCurrentForm();

            if (currForm != null)
            {
                currForm.SuspendLayout();
                currForm.TopMost = b;
                currForm.ResumeLayout(true);
            }
        }



        //hotkeys sequences
        static HotKeySequence hotSeq_toggleTopMost = new HotKeySequence(new Keys[] { Keys.F2, Keys.F2, Keys.F3, Keys.F3, Keys.T });
        /// <summary>
        /// All four sequences share the prefix F2 F2 F3 F3 and differ only in the last key: T
        /// toggles top-most, while Q, B and P request quit, the boot page and the programming page.
        /// </summary>
        static HotKeySequence hotSeq_forceQuitApp = new HotKeySequence(new Keys[] { Keys.F2, Keys.F2, Keys.F3, Keys.F3, Keys.Q });
        static HotKeySequence hotSeq_forceShowFormBoot = new HotKeySequence(new Keys[] { Keys.F2, Keys.F2, Keys.F3, Keys.F3, Keys.B });
        static HotKeySequence hotSeq_forceShowFromProg = new HotKeySequence(new Keys[] { Keys.F2, Keys.F2, Keys.F3, Keys.F3, Keys.P });

        static public eFormRetCode checkHotkeysSequences(KeyEventArgs e)
        {
            return checkHotkeysSequences(e.Control, e.Alt, e.KeyCode);
        }

        /// <summary>
        /// Every key is offered to the sequences in this order. The top-most toggle does not
        /// return, so the same key still reaches the other sequences. The first of those that
        /// reports a match decides the return code, and NONE means no sequence completed.
        /// </summary>
        static public eFormRetCode checkHotkeysSequences(bool bisCTRLPressed, bool bIsALTPressed, Keys keyCode)
        {
            if (hotSeq_toggleTopMost.onKeyPressed(bisCTRLPressed, bIsALTPressed, keyCode))
            {
                setTopMost(! bTopMost);
            }

            if (hotSeq_forceQuitApp.onKeyPressed(bisCTRLPressed, bIsALTPressed, keyCode))
            {
                return eFormRetCode.FORCE_QUIT;
            }

            if (hotSeq_forceShowFormBoot.onKeyPressed(bisCTRLPressed, bIsALTPressed, keyCode))
            {
                return eFormRetCode.FORCE_SHOW_FORM_BOOT;
            }

            if (hotSeq_forceShowFromProg.onKeyPressed(bisCTRLPressed, bIsALTPressed, keyCode))
            {
                return eFormRetCode.FORCE_SHOW_FORM_PROG;
            }

            return eFormRetCode.NONE;
        }

        /// <summary>
        /// Collects processor properties through WMI as text such as "  *  Name=Value", then picks
        /// the board version and COM port. At or above the Windows 10 threshold the version is 2
        /// and port 4 is reset to 0. The clock-speed check runs afterwards, so a match overrides
        /// the version with 1 and turns port 0 or 1 into 4; without a match, port 4 becomes 0. Each
        /// change is saved at once.
        /// </summary>
        public static void getMotherboardInfo()
        {
            ManagementClass mosProcessor = new ManagementClass("Win32_Processor");
            foreach (ManagementObject moProcessor in mosProcessor.GetInstances())
            {
                foreach (PropertyData propData in moProcessor.Properties)
                {
                    processorDescriptionList += "  *  " + propData.Name + "=" + propData.Value;
                }
            }

            if (VersionInfo.isWin10() == true)
            {
                GPU_Board_Ver = 2;
                if (vmcDataFile.VMCxxx.ComPortNumber == 4)
                {
                    vmcDataFile.VMCxxx.ComPortNumber = 0;
                    vmcDataFile.save();
                }
            }

            if (processorDescriptionList.IndexOf("CurrentClockSpeed=1866") > 0)
            {
                GPU_Board_Ver = 1;
                if (vmcDataFile.VMCxxx.ComPortNumber == 0 || vmcDataFile.VMCxxx.ComPortNumber == 1)
                {
                    vmcDataFile.VMCxxx.ComPortNumber = 4;
                    vmcDataFile.save();
                }
            }
            else
            {
                if (vmcDataFile.VMCxxx.ComPortNumber == 4)
                {
                    vmcDataFile.VMCxxx.ComPortNumber = 0;
                    vmcDataFile.save();
                }
            }


        }



        /// <summary>
        /// Returns the index of the first character from iStart, below lenOfS, that is not in
        /// charToSkip, or -1 if every remaining character is skippable. The flag is set when the
        /// character is one to skip. Example: src "  =5", iStart 0 and the set {' '} give 2.
        /// </summary>
        static public int skipChars(string src, int iStart, int lenOfS, char[] charToSkip)
        {
            int numberOfCar = charToSkip.Length;

            for ( ; iStart < lenOfS; iStart++)
            {
                char car = src[iStart];

                bool bCarNotFound = false;
                for(int i = 0; i < numberOfCar; i++)
                {
                    if (car == charToSkip[i])
                    {
                        bCarNotFound = true;
                        break;
                    }
                }

                if (bCarNotFound == false)
                {
                    return iStart;
                }
            }

            return -1;
        }

        static public int skipChar(string src, int iStart, int lenOfS, char charToSkip)
        {
            char[] charToSkipArray = { charToSkip };
            return skipChars(src, iStart, lenOfS, charToSkipArray);
        }

        /// <summary>
        /// Skips spaces, tabs, CR and LF; the GUI file scanners call it between tokens and treat -1
        /// as the end of the text.
        /// </summary>
        static public int skipSpaziTabEtSimilia(string src, int iStart, int lenOfS)
        {
            char[] charToSkipArray = { ' ', '\t', '\r', '\n' };
            return skipChars(src, iStart, lenOfS, charToSkipArray);
        }

        /// <summary>
        /// Collects consecutive digits, '+' and '-' from iStart into out_value, which is cleared
        /// first. Signs are accepted anywhere in the run, so "3-4;" yields "3-4". Returns false
        /// when the first character is none of these.
        /// </summary>
        static public bool extractNumber(string src, int iStart, int lenOfS, ref string out_value)
        {
            out_value = "";
            for (; iStart < lenOfS; iStart++)
            {
                char car = src[iStart];

                if(car < '0' || car > '9')
                {
                    if (car != '-' && car != '+')
                    {
                        break;
                    }
                }

                out_value += car;
            }


            if (out_value == "")
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Scans pageMenu.js for assignments of the form ConfGestPayment = number; and rewrites any
        /// number other than 1 to 1; for example "ConfGestPayment = 0;" becomes "ConfGestPayment =
        /// 1;". An occurrence not followed by '=', a number and ';' is passed over. The file is
        /// written only if something changed, and an unreadable file ends the method without any
        /// change.
        /// </summary>
        public static void fixGUICheNonVannoInPaginaConferma()
        {
            string path = getDirectories().GUIdirPath + "/web/pageMenu.js";
            string textFile = "";
            bool needWrite = false;

            try
            {
                textFile = System.IO.File.ReadAllText(path);
            }
            catch
            {
                return;
            }

            string sSEARCH = "ConfGestPayment";
            int iSEARCH = 0;
            while ((iSEARCH = textFile.IndexOf(sSEARCH, iSEARCH)) >= 0)
            {
                iSEARCH += sSEARCH.Length;
                iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                if (iSEARCH < 0)
                {
                    break;
                }

                // A mismatch continues the search from the current position, so later occurrences
                // are still found.
                if (textFile.Substring(iSEARCH, 1) != "=")
                {
                    continue;
                }

                iSEARCH++;
                iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                if (iSEARCH < 0)
                {
                    break;
                }

                string value = "";
                if (extractNumber(textFile, iSEARCH, textFile.Length, ref value))
                {
                    int iHere = iSEARCH;
                    iSEARCH += value.Length;
                    iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                    if (iSEARCH < 0)
                    {
                        break;
                    }

                    if (textFile.Substring(iSEARCH, 1) != ";")
                    {
                        continue;
                    }

                    if (value == "1")
                    {
                        //OK, non c'e' da fare nulla
                        continue;
                    }

                    //altrimenti ci rimetto 1
                    textFile = textFile.Substring(0, iHere) + "1" + textFile.Substring(iHere + value.Length);
                    needWrite = true;
                }
            }

            //fix per TimeOutModal
            sSEARCH = "page_Timeout";
            // Looks for a call of the form page_Timeout ( "..." , ConfTimeout that is not already
            // preceded by // and prefixes the first one found with //, turning that line into a
            // comment. Setting iSEARCH to the text length then ends the loop, so at most one call
            // is commented per run; on the next run that call is skipped because of its //.
            iSEARCH = 0;
            while ((iSEARCH = textFile.IndexOf(sSEARCH, iSEARCH)) >= 0)
            {
                if (iSEARCH > 1 && textFile[iSEARCH - 2] == '/' && textFile[iSEARCH - 1] == '/')
                {
                    iSEARCH += sSEARCH.Length;
                    continue;
                }

                int iHere = iSEARCH;

                iSEARCH += sSEARCH.Length;
                iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                if (iSEARCH < 0)
                {
                    break;
                }

                if (textFile[iSEARCH] != '(')
                {
                    continue;
                }

                iSEARCH++;
                iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                if (iSEARCH < 0)
                {
                    break;
                }

                if (textFile[iSEARCH] != '"')
                {
                    continue;
                }

                // Moves just past the next double quote, which is taken as the end of the first
                // argument.
                iSEARCH++;
                while (iSEARCH < textFile.Length)
                {
                    if (textFile[iSEARCH++] == '"')
                    {
                        break;
                    }
                }

                iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                if (iSEARCH < 0)
                {
                    break;
                }
 
                if (textFile[iSEARCH] != ',')
                {
                    continue;
                }

                iSEARCH++;
                iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                if (iSEARCH < 0)
                {
                    break;
                }

                // The next 11 characters must be ConfTimeout, which also matches longer names that
                // begin with it.
                if (textFile.Substring(iSEARCH, 11) != "ConfTimeout")
                {
                    continue;
                }

                needWrite = true;
                textFile = textFile.Substring(0, iHere) + "//" + textFile.Substring(iHere);
                iSEARCH = textFile.Length;
            }
            
            if (needWrite)
            {
                System.IO.File.WriteAllText(path, textFile);
            }
        }

        /// <summary>
        /// Replaces the number in every assignment of the form name = number; where the name is
        /// found by substring, so a longer identifier that ends with the name also matches.
        /// Example: sSEARCH "PageMenuTimeout" with newValue 60 turns "PageMenuTimeout = 30;" into
        /// "PageMenuTimeout = 60;". Only the number's span is replaced, so the spacing stays.
        /// Returns true only when the file was rewritten; an unreadable file or no match gives
        /// false.
        /// </summary>
        public static bool setGUIParameter(string sSEARCH, int newValue)
        {
            string path = getDirectories().GUIdirPath + "/web/pageMenu.js";
            string textFile = "";
            bool needWrite = false;

            try
            {
                textFile = System.IO.File.ReadAllText(path);
            }
            catch
            {
                return needWrite;
            }




            int iSEARCH = 0;
            while ((iSEARCH = textFile.IndexOf(sSEARCH, iSEARCH)) >= 0)
            {
                iSEARCH += sSEARCH.Length;
                iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                if(iSEARCH < 0)
                {
                    break;
                }

                if(textFile.Substring(iSEARCH, 1) != "=")
                {
                    continue;
                }

                iSEARCH++;
                iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                if (iSEARCH < 0)
                {
                    break;
                }

                string value = "";
                if (extractNumber(textFile, iSEARCH, textFile.Length, ref value))
                {
                    int iHere = iSEARCH;
                    iSEARCH += value.Length;
                    iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                    if (iSEARCH < 0)
                    {
                        break;
                    }



                    if(textFile.Substring(iSEARCH, 1) != ";")
                    {
                        continue;
                    }


                    textFile = textFile.Substring(0, iHere) + newValue.ToString() +  textFile.Substring(iHere + value.Length);
                    needWrite = true;
                }
            }

            if (needWrite)
            {
                System.IO.File.WriteAllText(path, textFile);
            }

            return needWrite;

        }

        /// <summary>
        /// Writes the saved VisualMainPage and PageMenuTimeout values back into pageMenu.js using
        /// the same name = number; pattern, with 0 and 30 when nothing was saved. Does nothing
        /// unless GUIPar_changed is set. The flag is cleared at the end, but an unreadable file
        /// returns early and leaves it set.
        /// </summary>
        public static void restoreGUIParameter()
        {
            string path = getDirectories().GUIdirPath + "/web/pageMenu.js";
            string textFile = "";
            bool needWrite = false;

            if (!GUIPar_changed)
                 return;


            try
            {
                textFile = System.IO.File.ReadAllText(path);
            }
            catch
            {
                return;
            }




            int iSEARCH = 0;
            string sSEARCH = "VisualMainPage";
            while ((iSEARCH = textFile.IndexOf(sSEARCH, iSEARCH)) >= 0)
            {
                iSEARCH += sSEARCH.Length;
                iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                if (iSEARCH < 0)
                {
                    break;
                }

                if (textFile.Substring(iSEARCH, 1) != "=")
                {
                    continue;
                }

                iSEARCH++;
                iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                if (iSEARCH < 0)
                {
                    break;
                }

                string value = "";
                if (extractNumber(textFile, iSEARCH, textFile.Length, ref value))
                {
                    int iHere = iSEARCH;
                    iSEARCH += value.Length;
                    iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                    if (iSEARCH < 0)
                    {
                        break;
                    }



                    if (textFile.Substring(iSEARCH, 1) != ";")
                    {
                        continue;
                    }

                    // The default is stored into the global, so later calls see it too.
                    if(GUIPar_VisualMainPage== "")
                        GUIPar_VisualMainPage = "0";

                    textFile = textFile.Substring(0, iHere) + GUIPar_VisualMainPage + textFile.Substring(iHere + value.Length);
                    needWrite = true;
                }
            }


            iSEARCH = 0;
            sSEARCH = "PageMenuTimeout";
            while ((iSEARCH = textFile.IndexOf(sSEARCH, iSEARCH)) >= 0)
            {
                iSEARCH += sSEARCH.Length;
                iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                if (iSEARCH < 0)
                {
                    break;
                }

                if (textFile.Substring(iSEARCH, 1) != "=")
                {
                    continue;
                }

                iSEARCH++;
                iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                if (iSEARCH < 0)
                {
                    break;
                }

                string value = "";
                if (extractNumber(textFile, iSEARCH, textFile.Length, ref value))
                {
                    int iHere = iSEARCH;
                    iSEARCH += value.Length;
                    iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                    if (iSEARCH < 0)
                    {
                        break;
                    }



                    if (textFile.Substring(iSEARCH, 1) != ";")
                    {
                        continue;
                    }

                    if (GUIPar_PageMenuTimeout == "")
                        GUIPar_PageMenuTimeout = "30";

                    textFile = textFile.Substring(0, iHere) + GUIPar_PageMenuTimeout + textFile.Substring(iHere + value.Length);
                    needWrite = true;
                }
            }

            if (needWrite)
            {
                System.IO.File.WriteAllText(path, textFile);
            }

            GUIPar_changed = false;
        }
 
        /// <summary>
        /// Returns the number after the last "name =" match in the file and also stores each match
        /// in sPar, so sPar ends with the last one; no ';' check is made here. An unreadable file
        /// returns an empty string and leaves sPar as it was, and a match without a number yields
        /// empty text.
        /// </summary>
        public static string getGUIParameter(string sSEARCH, ref string sPar)
        {
            string path = getDirectories().GUIdirPath + "/web/pageMenu.js";
            string textFile = "";
            string value = "";

            try
            {
                textFile = System.IO.File.ReadAllText(path);
            }
            catch
            {
                return value;
            }




            int iSEARCH = 0;
            while ((iSEARCH = textFile.IndexOf(sSEARCH, iSEARCH)) >= 0)
            {
                iSEARCH += sSEARCH.Length;
                iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                if (iSEARCH < 0)
                {
                    break;
                }

                if (textFile.Substring(iSEARCH, 1) != "=")
                {
                    continue;
                }

                iSEARCH++;
                iSEARCH = skipSpaziTabEtSimilia(textFile, iSEARCH, textFile.Length);
                if (iSEARCH < 0)
                {
                    break;
                }

                extractNumber(textFile, iSEARCH, textFile.Length, ref value);
                sPar = value;

            }

            return value;

        }


        /// <summary>
        /// The same path that RestartBoot checks before falling back to the upgrader.
        /// </summary>
        public static string BootProgramFileName()
        {
            return getDirectories().parentRoot + "/calvivelBoot/calvivelPcVMCboot.exe";
        }

        /// <summary>
        /// Stops the API thread, turns off CPU communication, and drains and closes the touch
        /// serial port, then waits 400 ms before starting the boot program. When the boot
        /// executable is missing, the upgrader is started instead and given the working directory
        /// and this executable's path, so it can start this program again.
        /// </summary>
        public static void RestartBoot()
        {
            VMCcom com = getVMCCom();

            calvivelAPI.ThreadStop();

            com.DisableCommCPU();

            if (com.serialTouch != null)
            {
                if (com.serialTouch.BytesToRead > 0) com.serialTouch.ReadExisting();
                com.serialTouch.Close();
            }



            System.Threading.Thread.Sleep(400);


            System.Diagnostics.Process process = new System.Diagnostics.Process();

            galneTra.Directories dirs = getDirectories();


            //se non esiste il file di boot uso il programma aggiornatore come boot
            string filename = dirs.parentRoot + "/calvivelBoot/calvivelPcVMCboot.exe";

            if (!System.IO.File.Exists(filename))
            {
                filename = dirs.UpgraderFileNameWithPath();

                string thisEXE = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;

                // aggiunta opzione di rilancio
                process.StartInfo.Arguments = "-le -wd " + dirs.WorkingDir + " -w 5 -e " + thisEXE;
            }

            process.StartInfo.FileName = filename;
            process.Start();
        }

        /// <summary>
        /// Reads the stack directly without seeding it, so a form must have been pushed or peeked
        /// beforehand. Only forms pushed as user or prog are cast to FormWithReturnCode and given
        /// the code; every other entry, including the null seed, gives false.
        /// </summary>
        public static bool CloseCurrentFormWithCode(eFormRetCode retCode)
        {
            Globals.sFormInStack currFormPack = formStack.Peek();

            if (currFormPack.form != null)
            {
                if (currFormPack.formID == eFormID.user || currFormPack.formID == eFormID.prog)
                {
                    FormWithReturnCode currFormWithRetCode = (FormWithReturnCode)currFormPack.form;
                    currFormWithRetCode.setRetCode(retCode);
                    return true;
                }
            }

            return false;
        }



    }
}
