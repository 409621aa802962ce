/*
 * Drives the boot screen (Form00Boot) through its own buttons, with a folder named "e:" under the
 * exe folder acting as the USB key, on one Machine shared by every test in the class. Each test
 * lays files on the key with Key, shows the form with ShowBoot, presses buttons with Click, and
 * then checks the form's labels, the files on disk and the Globals state. Click first brings the
 * button's tab forward and picks an item in its list, so the form's handlers can enable the
 * button. Dispose stops the message-box timer, closes the form and deletes the key and auto-update
 * folders, so files one test leaves behind cannot reach the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // Form00Boot's jobs, through its own handlers, with a USB key (the exe folder's e:), on one machine for all the boot
    // screen tests: the init chain with the board takes seconds
    public class BootScreenTests : IClassFixture<Machine>, IDisposable
    {
        /// <summary>
        /// xUnit builds this fixture once for the class and passes the same instance to each test,
        /// so the board and Globals carry over from test to test; that is why Dispose has to clean
        /// up.
        /// </summary>
        readonly Machine m;
        /// <summary>
        /// Null while no boot screen is open; CloseForm and Dispose both depend on this.
        /// </summary>
        Form00Boot form;
        /// <summary>
        /// Set only by Answer, so it stays null in tests that never answer message boxes.
        /// </summary>
        Timer answering;

        public BootScreenTests(Machine machine) { m = machine; }

        public void Dispose()
        {
            // The timer is stopped before the form closes, so it cannot set DialogResult on forms
            // while they are closing.
            if (answering != null) answering.Dispose();
            if (form != null) CloseForm();
            if (Directory.Exists(Path.Combine(m.Exe, "e:"))) Directory.Delete(Path.Combine(m.Exe, "e:"), true);
            // The boot screen installs whatever it finds in the auto-update folder as soon as it
            // is shown (see the AutoUpgrade test), so leftover files there would change every
            // later boot.
            if (Directory.Exists(Globals.getDirectories().autoUpdatePath)) Directory.Delete(Globals.getDirectories().autoUpdatePath, true);
        }

        // as Form00Main.showFormBoot
        void ShowBoot()
        {
            // The board is asked for its initial parameters before the form exists, and the form
            // is registered under eFormID.boot.
            Globals.getVMCCom().requestInitialParameter();
            form = Show(new Form00Boot(), eFormID.boot);
            // Lets the form's load and first-paint handlers run before the test reads or clicks
            // any control.
            Application.DoEvents();
        }

        void CloseForm()
        {
            Close(form);
            // Cleared so that Dispose does not close the same form a second time.
            form = null;
        }

        // a path on the USB key; with text, the file is put there
        string Key(string path, string text = null)
        {
            // "e:" is a plain folder name here, so the result is <exe>/e:/path; Key("") returns
            // the key root itself.
            string full = Path.Combine(m.Exe, "e:", path);
            // With null text nothing is written, and only the path is returned.
            if (text != null) { Directory.CreateDirectory(Path.GetDirectoryName(full)); File.WriteAllText(full, text); }
            return full;
        }

        // the files under a folder, as paths inside it
        static string[] Tree(string dir)
        {
            // Substring keeps the leading separator, so dir "/g" with file "/g/web/a.html" gives
            // "/web/a.html". The ordinal sort makes array comparisons independent of culture.
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(f => f.Substring(dir.Length)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Searches nested controls; Single throws when no control, or more than one, has that
        /// name.
        /// </summary>
        T Find<T>(string name) where T : Control { return (T)form.Controls.Find(name, true).Single(); }

        void Click(string button, object listItem = null)
        {
            Button b = Find<Button>(button);
            // A button on a tab that is not selected reports Visible false, so every TabPage above
            // the button is selected first.
            for (Control c = b.Parent; c != null; c = c.Parent)
                if (c is TabPage) ((TabControl)c.Parent).SelectedTab = (TabPage)c;
            if (listItem != null)
                ((ListBox)b.Parent.Controls.Cast<Control>().Single(c => c is ListBox && ((ListBox)c).Items.Contains(listItem))).SelectedItem = listItem;
            // Processes the tab and selection changes so the form's handlers can enable the button
            // before the check below.
            Application.DoEvents();
            Assert.True(b.Enabled && b.Visible, button);
            b.PerformClick();
        }

        /// <summary>
        /// Read straight after a click; for work that runs in the background, the tests first Pump
        /// until OperationActive is false.
        /// </summary>
        string Text(string label) { return Find<Label>(label).Text; }

        // answers every message box the form shows, as a person would
        void Answer(DialogResult r)
        {
            answering = new Timer { Interval = 100 };
            answering.Tick += (s, e) => {
                // OpenForms is copied first because setting DialogResult closes a modal box and
                // changes the collection. The timer keeps answering until Dispose.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    if (f.GetType().Name.Contains("MessageBox")) f.DialogResult = r;
            };
            answering.Start();
        }

        static string Da2(string name)
        {
            // Every "Luce X2" in the shipped settings becomes name, which the tests then expect
            // back as VMCModelName.
            return File.ReadAllText(Path.Combine(Repo, "src/root/calvivelData/VMCSettings.da2")).Replace("Luce X2", name);
        }

        [Fact]
        public void WriteSettings_GoodDa2BecomesActive_BrokenOneRefused()
        {
            string current = Globals.getVMCDataFile().getCurrentDa2FilePathAndName(), dataDir = Globals.getDirectories().dataFileDirectoryPath;
            string model = Globals.getVMCDataFile().VMCGen.VMCModelName, id = Globals.getVMCDataFile().VMCxxx.MachineUniqueStringIdentifier;
            // Only the first 900 characters are kept, so the file is cut short and cannot load.
            Key("rhea/rheaData/Broken.da2", Da2("Broken").Substring(0, 900));
            // The key's copy carries another machine identifier, KEY-9, to show that the machine's
            // own identifier is not taken from the key.
            Key("rhea/rheaData/FromKey.da2", Da2("Luce Key").Replace(id, "KEY-9"));
            ShowBoot();

            Click("buttonWriteSettings", "Broken.da2");
            Assert.StartsWith(Msg(eMsgProg.Boot_DAT_Failed), Text("labelSettings"));
            // After the refusal, the data folder holds only the file that was in use.
            Assert.Equal(new[] { "/" + Path.GetFileName(current) }, Tree(dataDir));     // the settings in use written back
            Assert.Equal(model, Globals.getVMCDataFile().VMCGen.VMCModelName);

            Click("buttonWriteSettings", "FromKey.da2");
            Assert.Equal(Msg(eMsgProg.Boot_DAT_WriteOK), Text("labelSettings"));
            // A successful write replaces the old settings file instead of adding one next to it.
            Assert.Equal(new[] { "/FromKey.da2" }, Tree(dataDir));
            VMCdataFile active = Globals.getVMCDataFile(), saved = new VMCdataFile();
            Assert.Equal("FromKey.da2", Path.GetFileName(active.getCurrentDa2FilePathAndName()));
            Assert.Equal("Luce Key", active.VMCGen.VMCModelName);
            Assert.Equal(id, active.VMCxxx.MachineUniqueStringIdentifier);      // the machine's own section is kept
            // A load result of 0 means success, so the file on disk is complete, not just the copy
            // in memory.
            Assert.Equal(0, saved.load(dataDir + "/FromKey.da2", VMCdataFile.eReadOption.full));
            Assert.Equal("Luce Key", saved.VMCGen.VMCModelName);
        }

        [Fact]
        public void WriteSettings_NetworkSettingsTxt_InstalledOnlyWithItsVersionLine()
        {
            string installed = Globals.getDirectories().WebUpdater_NetworkConfigFileFullPath, before = File.ReadAllText(installed);
            // A one-line file without the version line, so it must be refused and the installed
            // file left as it was.
            Key("rhea/rheaNetwork/Other.txt", "FTP_Address=ftp://10.9.9.9/\n");
            // A copy of the installed file with only the username changed, so it keeps every other
            // line, the version line included.
            string site = Key("rhea/rheaNetwork/Site.txt", before.Replace("FTP_Username=vmc", "FTP_Username=site7"));
            ShowBoot();

            Click("buttonWriteSettings", "Other.txt");
            Assert.Equal("Not a valid NetworkSettings file", Text("labelSettings"));
            Assert.Equal(before, File.ReadAllText(installed));

            Click("buttonWriteSettings", "Site.txt");
            Assert.Equal("Network configuration file copy OK", Text("labelSettings"));
            Assert.Equal(File.ReadAllText(site), File.ReadAllText(installed));
            // Installing the file also reloads the FTP username into the settings held in memory.
            Assert.Equal("site7", Globals.getVMCDataFile().WebUpdater_FTP_username);
            Assert.True(VMCConfig.hasWebUpdater());
        }

        [Fact]
        public void ReadSettings_CopiesTheSettingsInUseToTheKey_AsRead0ThenRead1()
        {
            // The name without its extension forms the _Read0 and _Read1 copy names.
            string current = Globals.getVMCDataFile().getCurrentDa2FilePathAndName(), name = Path.GetFileNameWithoutExtension(current);
            // An empty key root, so the read has somewhere to write.
            Directory.CreateDirectory(Key(""));
            ShowBoot();

            Click("buttonReadSettings");
            // A second read takes the next index instead of overwriting: Read0, then Read1, and
            // Read1 matches the settings in use byte for byte.
            Click("buttonReadSettings");
            Assert.Equal(Msg(eMsgProg.Boot_DAT_ReadOK), Text("labelSettings"));
            Assert.Equal(new[] { "/" + name + "_Read0.da2", "/" + name + "_Read1.da2" }, Tree(Key("rhea/rheaData")));
            Assert.Equal(File.ReadAllBytes(current), File.ReadAllBytes(Key("rhea/rheaData/" + name + "_Read1.da2")));
        }

        [Fact]
        public void Gui_ReadGui_IncrementalUpdateAddsTheKeysFiles_FullUpdateReplacesTheGui()
        {
            string gui = Globals.getDirectories().GUIdirPath, page = "<html><head><title>new</title></head></html>";
            Key("rhea/rheaGUI/NewGUI/web/pageStandby01.html", page);
            Key("rhea/rheaGUI/NewGUI/web/img/logo.png", "png");
            ShowBoot();

            Click("buttonReadGUI");
            // Two reads leave GUI_Read_0 and GUI_Read_1 on the key; the second must match the
            // installed GUI exactly.
            Click("buttonReadGUI");
            Assert.Equal(Msg(eMsgProg.Boot_MSG_ReadOK), Text("labelUpdatingGUI"));
            Assert.True(Directory.Exists(Key("rhea/rheaGUI/GUI_Read_0")));
            Assert.Equal(Tree(gui), Tree(Key("rhea/rheaGUI/GUI_Read_1")));

            string[] before = Tree(gui);
            Click("buttonWriteGUIincr", "NewGUI");
            // The incremental copy runs in the background, so the test waits for OperationActive
            // to turn false.
            Assert.True(Pump(() => !form.OperationActive));
            Assert.StartsWith(Msg(eMsgProg.Boot_GUI_WriteOK), Text("labelUpdatingGUI"));
            // Incremental means the files already there stay and the key's files are added: before
            // ∪ {logo.png, pageStandby01.html}.
            Assert.Equal(before.Union(new[] { "/web/img/logo.png", "/web/pageStandby01.html" }).OrderBy(f => f, StringComparer.Ordinal), Tree(gui));
            Assert.Equal(page, File.ReadAllText(gui + "/web/pageStandby01.html"));

            Click("buttonWriteGUIfull", "NewGUI");
            // The full copy is waited for until the label shows its finalizing text; after that
            // the GUI holds only the key's two files.
            Assert.True(Pump(() => Text("labelUpdatingGUI") == "Finalizing GUI copy... please wait"));
            Assert.Equal(new[] { "/web/img/logo.png", "/web/pageStandby01.html" }, Tree(gui));
        }

        [Fact]
        public void WriteMessages_JsonLanguageFileChangesTheTexts_BrokenOneRefused()
        {
            string before = Msg(eMsgProg.Boot_Current);
            // Cut off in the middle, so it is not valid JSON.
            Key("rhea/rheaMessages/Broken.json", "{ \"lang_code\": ");
            // Sets only Prog.Boot_Current, to show that a loaded file changes that text.
            Key("rhea/rheaMessages/English.json", "{\"lang_code\":\"0\",\"lang_name\":\"eng\",\"lang_name_ext\":\"English\",\"Prog.Boot_Current\":\"In use\"}");
            ShowBoot();

            Click("buttonWriteMsg", "Broken.json");
            Assert.Equal(Msg(eMsgProg.Boot_MSG_Failed), Text("labelMsg"));
            // A refused file leaves the current texts as they were.
            Assert.Equal(before, Msg(eMsgProg.Boot_Current));

            Click("buttonWriteMsg", "English.json");
            Assert.Equal(Msg(eMsgProg.Boot_MSG_WriteOK), Text("labelMsg"));
            Assert.Equal("In use", Msg(eMsgProg.Boot_Current));
        }

        [Fact]
        public void ManualUpdate_ReplacesTheManualWithTheKeys()
        {
            string manual = Globals.getDirectories().ManualDirPath;
            Directory.CreateDirectory(manual);
            // The old file shows that the manual is replaced, not merged: old.html must be gone
            // afterwards.
            File.WriteAllText(manual + "/old.html", "old");
            Key("rhea/rheaManual/Luce/index.html", "manual");
            Key("rhea/rheaManual/Luce/img/a.png", "a");
            ShowBoot();

            Click("buttonWriteManual", "Luce");
            Assert.Equal(Msg(eMsgProg.Boot_DAT_WriteOK), Text("labelManual"));
            Assert.Equal(new[] { "/img/a.png", "/index.html" }, Tree(manual));
        }

        [Fact]
        public void AuditExport_DataAnalysisCsvAndEva_EachInTheFirstFreeFolder()
        {
            // The audit exports read from the board, so its init chain must have finished first.
            Assert.True(Pump(() => Globals.getVMCStatus().isVMCReady()));
            // With 001 taken, the three exports below land in 002, 003 and 004, each taking the
            // first free number.
            Directory.CreateDirectory(Key("rhea/rheaDataAudit/001"));          // an earlier export
            VMCAuditContatoreDAv1.ContatoriSelezioni sel = Globals.getVMCDataAudit().DACounter.selezioniNormali;
            sel.numSelezioni.totale = 7;
            sel.numSelezioni.parziale = 3;
            sel.euro.totale = 450;
            sel.dettaglioPerSelezione[1].totale = 5;
            sel.dettaglioPerSelezione[1].parziale = 1;
            Globals.getVMCDataAudit().DACounter.selezioniDiTest.totale = 2;
            // The counters are written to the counter files, so the exports read these values.
            Globals.getVMCDataAudit().counterFile_serializeAndWrite();
            string da = Globals.getDirectories().dataAuditDirectoryPath;
            VMCdataFile df = Globals.getVMCDataFile();
            ShowBoot();

            Click("buttonReadDA");
            Assert.True(Pump(() => !form.OperationActive));
            Assert.Equal(Msg(eMsgProg.Boot_DAQ_ReadOK), Text("labelDA"));
            // The plain export copies every file of the audit folder plus the settings file in
            // use.
            string[] copied = Tree(da).Concat(new[] { "/" + Path.GetFileName(df.getCurrentDa2FilePathAndName()) }).ToArray();
            Assert.Equal(copied.OrderBy(f => f, StringComparer.Ordinal), Tree(Key("rhea/rheaDataAudit/002")));
            Assert.Equal(File.ReadAllBytes(da + "/counter1.dc1"), File.ReadAllBytes(Key("rhea/rheaDataAudit/002/counter1.dc1")));

            Click("buttonReadDAcsv");
            Assert.True(Pump(() => !form.OperationActive));
            Assert.Equal(Msg(eMsgProg.Boot_DAQ_ReadOK), Text("labelDA"));
            string[] csv = File.ReadAllLines(Key("rhea/rheaDataAudit/003/rheaDA.csv"));
            Assert.Equal("Code;Machine Name;Date;Hour;Main Counter;Partial Counter;Total Revenue;Test Counter;Total Tube;S1;S2;S3;S4;S5;P1;P2;P3;P4;P5;", csv[0]);
            string[] v = csv[1].Split(';');
            Assert.Equal(df.VMCAdv.ID_A + ";" + df.VMCGen.VMCModelName, v[0] + ";" + v[1]);
            // The fields after Code, Machine Name, Date and Hour are: main 7, partial 3, revenue
            // 450, test 2, tube 0, then S1..S5 = 0;5;0;0;0 (the total of dettaglioPerSelezione[1]
            // falls in S2), then P1..P5 = 0;1;0;0;0. The trailing empty field comes from the
            // closing ';'.
            Assert.Equal("7;3;450;2;0;0;5;0;0;0;0;1;0;0;0;", string.Join(";", v.Skip(4)));

            Click("buttonReadDAeva");
            Assert.True(Pump(() => !form.OperationActive));
            Assert.StartsWith(Msg(eMsgProg.Boot_DAQ_ReadOK), Text("labelDA"));
            // The EVA file is named after the machine's unique identifier.
            EvaDtsFile eva = new EvaDtsFile(Key("rhea/rheaDataAudit/004/EVA_" + df.VMCxxx.MachineUniqueStringIdentifier + ".txt"));
            Assert.Equal(EvaDtsFile.EvaDtsFileParseRes_OK, eva.EvaDtsFileParseRes);
            Assert.NotEqual("", eva.ID101_MachineSerialNumber);                   // the board's audit, not an empty file
        }

        [Fact]
        public void FullDataAuditReset_ResetsTheBoardsCountersAndWipesTheAuditFiles()
        {
            Assert.True(Pump(() => Globals.getVMCStatus().isVMCReady()));
            // The reset only runs when this file is on the key; its contents are empty.
            Key("rhea/rheaDataAudit/rheaFullResetDA.res", "");
            VMCdataAudit before = Globals.getVMCDataAudit();
            before.DACounter.selezioniNormali.numSelezioni.totale = 7;
            // 7 is written first, so the 0 read afterwards shows that the counters were really
            // cleared.
            before.counterFile_serializeAndWrite();
            ShowBoot();

            Click("buttonFullResetDA");
            Assert.True(Pump(() => !form.OperationActive));
            Assert.Equal(Msg(eMsgProg.DA_ResetFullFinished), Text("labelDA"));
            Assert.True(Pump(() => m.BoardSaid("audit counters reset (total)")));
            Assert.Equal(0u, Globals.getVMCDataAudit().DACounter.selezioniNormali.numSelezioni.totale);   // anew, its files wiped
        }

        [Fact]
        public void CpuFirmware_WrittenThroughTheBoardsFlashLoader_ThenTheBoardRunsAgain()
        {
            Assert.True(Pump(() => Globals.getVMCStatus().isVMCReady()));
            string mhx = Key("rhea/rheaFirmwareCPU01/Luce_v2.mhx", "S00600004844521B\r\nS1130000000102030405060708090A0B0C0D0E0F74\r\n" +
                "S1130010101112131415161718191A1B1C1D1E1F64\r\nS9030000FC\r\n");
            ShowBoot();

            Click("buttonWriteCPU", "Luce_v2.mhx");
            // Flashing through the board's loader and the board's restart take longer than the
            // default wait, hence 40 s.
            Assert.True(Pump(() => !form.OperationActive, 40000));
            Assert.Equal(Msg(eMsgProg.Boot_CPU_WriteOK), Text("labelUpdatingCPU"));
            Assert.True(m.BoardSaid("flash loader: 2 records, 36 bytes written"));
            // The firmware file is also kept, unchanged, in the CPU firmware folder.
            Assert.Equal(File.ReadAllText(mhx), File.ReadAllText(Globals.getDirectories().FirmwareCPUDirectoryPath + "/Luce_v2.mhx"));
            Assert.True(Pump(() => Globals.getVMCStatus().isVMCReady()));      // the board restarted: the init chain ran again
        }

        [Fact]
        public void TouchBoardFirmware_HexWrittenThroughItsFlashLoader()
        {
            Key("rhea/rheaFirmwareCPU01/Cio.hex", ":020000040000FA\r\n:10080000000102030405060708090A0B0C0D0E0F70\r\n" +
                ":10081000101112131415161718191A1B1C1D1E1F60\r\n:00000001FF\r\n");
            ShowBoot();

            // The same button takes the .hex file, but reports on it with a label text of its own.
            Click("buttonWriteCPU", "Cio.hex");
            Assert.True(Pump(() => !form.OperationActive));
            Assert.Equal("CIO update OK. Restart", Text("labelUpdatingCPU"));
            Assert.True(Pump(() => m.BoardSaid("touch board: flash written")));
        }

        [Fact]
        public void AutoUpgrade_GuiZipAndSettingsFromRootAuto_InstalledThenTheScreenCloses()
        {
            Directories d = Globals.getDirectories();
            string zipped = Path.Combine(m.Root, "zipped");
            Directory.CreateDirectory(zipped + "/AutoGUI/web");
            File.WriteAllText(zipped + "/AutoGUI/web/pageStandby01.html", "<html><head><title>auto</title></head></html>");
            Directory.CreateDirectory(d.autoUpdatePath);
            // Zips the folder recursively with no file filter; the folder is deleted so only the
            // zip remains. The GUI later shows /web/... without AutoGUI, so the top folder inside
            // the zip is dropped on install.
            new ICSharpCode.SharpZipLib.Zip.FastZip().CreateZip(d.AutoUpgradeGuiFileName(), zipped, true, null);
            Directory.Delete(zipped, true);
            File.WriteAllText(d.AutoUpdateSettingsFileName(), Da2("Luce Auto"));
            // No click: the boot screen finds and installs the auto-update files by itself once
            // shown.
            ShowBoot();

            Assert.True(Pump(() => form.IsDisposed, 40000));                   // closed by itself when all is done
            Assert.Equal(eFormRetCode.NONE, form.getRetCode());
            Assert.Equal(new[] { "/web/pageStandby01.html" }, Tree(d.GUIdirPath));
            Assert.Equal(new[] { "/UpdateSettings.da2" }, Tree(d.dataFileDirectoryPath));
            Assert.Equal("Luce Auto", Globals.getVMCDataFile().VMCGen.VMCModelName);
            // Installed files are removed from the auto-update folder.
            Assert.Empty(Directory.GetFiles(d.autoUpdatePath));
        }

        [Fact]
        public void WriteFilterAndRestartTools_StartTheirProgramsAndLeaveTheirFlags()
        {
            Directories d = Globals.getDirectories();
            // Counts how many times a command line appears at the end of a line in the machine's
            // log, that is, how often the form started that program.
            Func<string, int> asked = line => m.StandInLog().Split('\n').Count(l => l.EndsWith(" " + line));
            // Every message box from here on is answered Yes.
            Answer(DialogResult.Yes);
            Directory.CreateDirectory(Key(""));
            ShowBoot();
            // The bracket shows which EWF flag files exist: empty here, "AB " once both phase-1
            // files are written, "ABC " once phase 2 is written too.
            Assert.Contains("readonlyStatus=disabled [ ]", Text("labelBootVersion"));
            Click("buttonRestartOS");                                           // not with the USB key in
            Assert.Equal(eFormRetCode.NONE, form.getRetCode());
            Directory.Delete(Key(""));

            Click("buttonPrepareEWF");
            Assert.Equal(eFormRetCode.FORCE_RESTART, form.getRetCode());
            Assert.True(File.Exists(d.EWF_FilePhase1) && File.Exists(d.EWF_FilePhase1b));
            Assert.True(Pump(() => asked("rundll32.exe ewfdll.dll,ConfigureEwf") == 1 && asked("shutdown.exe -r -t 03") == 1));
            // Closing and showing the form again plays the part of the restart.
            CloseForm();

            ShowBoot();                                                         // after the restart
            Assert.Contains("readonlyStatus=disabled [AB ]", Text("labelBootVersion"));
            Click("buttonEnableEWF");
            Assert.True(File.Exists(d.EWF_FilePhase2));
            Assert.True(Pump(() => asked("ewfmgr.exe c: -enable") == 1));
            CloseForm();

            ShowBoot();
            Assert.Contains("readonlyStatus=enabled [ABC ]", Text("labelBootVersion"));
            Click("buttonDisableEWF");
            // Disabling removes the phase-2 flag file.
            Assert.False(File.Exists(d.EWF_FilePhase2));
            Assert.True(Pump(() => asked("ewfmgr.exe c: -commitanddisable") == 1));

            Click("btnResetOSLicense");
            Assert.Equal("1", File.ReadAllText(d.getOSResetLicenseStatusFileName()));
            Assert.Equal(eFormRetCode.FORCE_RESTART, form.getRetCode());
            // The license reset runs commit-and-disable and the restart once more, so both counts
            // reach 2.
            Assert.True(Pump(() => asked("ewfmgr.exe c: -commitanddisable") == 2 && asked("shutdown.exe -r -t 03") == 2));
        }
    }
}
