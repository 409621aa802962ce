using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // The machine as Form00Main starts it: the shipped files (src/root) laid out as <root>, the parent of the exe folder,
    // without the web updater's network settings unless a test writes its own, the board stand-in on ./COM1 and ./COM2 of
    // a temporary working folder, then Globals.init(). Dispose stops VMCcom and the board and empties <root> again.
    public class StartedMachine : IDisposable
    {
        public static readonly string ExeDir = Path.GetDirectoryName(typeof(Globals).Assembly.Location);
        public static readonly string Root = Path.GetDirectoryName(ExeDir);
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "machine_" + Guid.NewGuid().ToString("N"));
        readonly string cwd = Environment.CurrentDirectory;
        readonly StringBuilder boardLog = new StringBuilder();
        readonly Process board;

        public StartedMachine() : this(null) { }

        // prepareRoot: changes to the shipped files before the start
        internal StartedMachine(Action prepareRoot)
        {
            Assert.StartsWith(Repo, Root);      // the tests' own build folder (no shadow copy): Dispose empties it
            Directory.CreateDirectory(Dir);
            CopyTree(Path.Combine(Repo, "src/root"), Root);
            File.Delete(Path.Combine(Root, "calvivelNetwork", Directories.WebUpdater_NetworkConfigFileName));
            try
            {
                prepareRoot?.Invoke();
                WebUpdaterTests.SetGlobal("directories", null);
                VMCConfig.hasWebUpdater(true);
                Environment.CurrentDirectory = Dir;
                board = StartBoard(".");
                board.ErrorDataReceived += (s, e) => { lock (boardLog) boardLog.AppendLine(e.Data); };
                Assert.Equal(0, Globals.init());
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Tell(string action) { TestMachine.Tell(board, action); }

        public bool BoardSaid(string text) { lock (boardLog) return boardLog.ToString().Contains(text); }

        // the user screen as Form00Main.showForm38Luce shows it once the start's init chain is done: it reaches the standby page
        public Form38LuceY2 ShowUserScreen()
        {
            if (Globals.getVMCCom().getRequestInitialParameterStatus() < 7)
                Globals.getVMCCom().requestInitialParameter();
            Assert.True(Pump(() => Globals.getVMCCom().getRequestInitialParameterStatus() >= 7));
            Form38LuceY2 form = new Form38LuceY2();
            Globals.pushForm(form, eFormID.user);
            form.Show();
            Assert.True(Pump(() => Url(form).Contains("/pageStandby01.html")), "page: " + Url(form));
            return form;
        }

        public static void Close(Form form)
        {
            Globals.popCurrentFormID();
            form.Dispose();
        }

        public static string Url(Form38LuceY2 form)
        {
            Uri url = Field<WebBrowser>(form, "webBrowser1").Url;
            return url == null ? "" : url.ToString();
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public void Dispose()
        {
            Stop(Globals.getVMCCom());
            if (board != null && !board.HasExited) { board.Kill(); board.WaitForExit(); }
            Environment.CurrentDirectory = cwd;
            Globals.setTopMost(true);
            Globals.form38LuceY2 = null;
            typeof(VMCConfig).GetField("iWebUpdater", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, (byte)0);
            foreach (string dir in Directory.GetDirectories(Root))
                if (dir != ExeDir) Directory.Delete(dir, true);
            foreach (string file in Directory.GetFiles(Root))
                File.Delete(file);
            Directory.Delete(Dir, true);
        }
    }

    // The start screen (Form01Start) as Form00Main.showFormStart shows it, right after Globals.init()
    public class StartScreenTests
    {
        static Form01Start ShowStart()
        {
            Form01Start form = new Form01Start(0);
            Globals.pushForm(form, eFormID.start);
            form.Show();
            return form;
        }

        static void Close(Form01Start form)
        {
            StartedMachine.Field<Timer>(form, "myTimer")?.Stop();
            StartedMachine.Close(form);
        }

        [Fact]
        public void FirstInstallation_StaysUntilProg_ThenTheBoardIsResetAndTheStartHandsOver()
        {
            string da2 = Path.Combine(StartedMachine.Root, "calvivelData", "VMCSettings.da2");
            using (StartedMachine m = new StartedMachine(() => File.WriteAllText(da2, File.ReadAllText(da2).Replace("InstallationFlag=1;", "InstallationFlag=0;"))))
            {
                Form01Start form = ShowStart();
                try
                {
                    Control status = form.Controls["labelInitStatus"];
                    Assert.True(Pump(() => Globals.getVMCCom().getRequestInitialParameterStatus() >= 7 && status.Text.Contains("Press Prog to quit")), status.Text);
                    Assert.Contains(Globals.getLocale().msg(eMsgSta.FirstInstall), status.Text);
                    Assert.False(Pump(() => !form.Visible, 5000));     // a start with the installation done would have handed over by now

                    m.Tell("prog");
                    Assert.True(Pump(() => !form.Visible));
                    Assert.Equal(eFormRetCode.NONE, form.getRetCode());
                    Assert.Equal(1, Globals.getVMCDataFile().VMCAdv.InstallationFlag);
                    Assert.True(Pump(() => m.BoardSaid("reset requested")));
                }
                finally
                {
                    Close(form);
                }
            }
        }

        [Fact]
        public void OSLicenceReset_RunsTheLicenceBatch_ProtectsTheDiskAndRestartsTheOS()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            using (StartedMachine m = new StartedMachine())
            {
                // the Windows programs it starts (stand-ins): C:/WINDOWS/system32/... of the working folder, cmd.exe on PATH
                string winprog = Path.Combine(Repo, "stubs/winprog/bin/winprog.exe");
                foreach (string p in new[] { "C:/WINDOWS/system32/uwfmgr.exe", "C:/WINDOWS/system32/ewfmgr.exe", "C:/WINDOWS/system32/shutdown.exe", "bin/cmd.exe" })
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(m.Dir, p)));
                    File.Copy(winprog, Path.Combine(m.Dir, p));
                }
                string log = Path.Combine(m.Dir, "standin.log");
                Environment.SetEnvironmentVariable("PATH", Path.Combine(m.Dir, "bin") + ":" + path);
                Environment.SetEnvironmentVariable("STANDIN_LOG", log);
                string flag = Globals.getDirectories().getOSResetLicenseStatusFileName();
                File.WriteAllText(flag, "");

                Form01Start form = ShowStart();
                try
                {
                    Assert.True(Pump(() => form.Controls["labelInitStatus"].Text.Contains("Reset OS License in progress")));
                    Assert.True(Pump(() => File.Exists(log) && File.ReadAllText(log).Contains("shutdown.exe -r")));
                    string asked = File.ReadAllText(log);
                    Assert.Contains("cmd.exe /c " + Globals.getDirectories().parentRoot + "/normeTo/driver/Software_Protection.bat", asked);
                    Assert.True(asked.Contains("uwfmgr.exe volume protect C:") || asked.Contains("ewfmgr.exe c: -enable"), asked);
                    Assert.False(File.Exists(flag));
                    Assert.Null(StartedMachine.Field<Timer>(form, "myTimer"));    // no start: the OS restarts
                }
                finally
                {
                    Close(form);
                    Environment.SetEnvironmentVariable("PATH", path);
                    Environment.SetEnvironmentVariable("STANDIN_LOG", null);
                }
            }
        }
    }

    // The operator's jobs on the user screen (Form38LuceY2) with the machine's keys, on one started machine
    public class UserScreenOperatorTests : IClassFixture<StartedMachine>
    {
        readonly StartedMachine m;

        public UserScreenOperatorTests(StartedMachine machine) { m = machine; }

        static void Select(Form38LuceY2 form, int sel)
        {
            StartedMachine.Field<WebBrowser>(form, "webBrowser1").Navigate(Globals.getDirectories().GUIdirPath + "/web/pageConfirm.html?Sel=" + sel + "&Sugar=0");
        }

        static string TimerTask(Form38LuceY2 form)
        {
            object task = StartedMachine.Field<object>(form, "timerTask");
            return task.GetType().GetMethod("what").Invoke(task, null).ToString();
        }

        [Fact]
        public void TotCount_ShowsTheBoardsAuditTotals_AndOnlyTheTotalsWhenCustomizedSo()
        {
            Form38LuceY2 form = m.ShowUserScreen();
            string custom = Path.Combine(StartedMachine.Root, "calvivelCustomization");
            try
            {
                Control overlay = null;
                Func<string, bool> shows = text => (overlay = form.Controls["labelDA"]) != null && overlay.Visible && overlay.Text.Contains(text);

                // a paid drink, then TOTCOUNT: the totals of the EVA-DTS the board sends
                m.Tell("credit 100");
                Assert.True(Pump(() => Globals.getVMCStatus().VMCcredit == 100));
                Select(form, 1);
                Assert.True(Pump(() => m.BoardSaid("paid vend of selection 1 (100) counted") && Globals.getVMCStatus().isVMCReady()));
                m.Tell("totcount");
                Assert.True(Pump(() => shows("VA102[Num of paid vend since begin]=1\n")), overlay?.Text);
                Assert.Contains("CA203[tot cash since last reset]=1.00", overlay.Text);
                Assert.Contains("CA204[Num of paid vend since last reset]=1\n", overlay.Text);
                m.Tell("totcount");
                Assert.True(Pump(() => !overlay.Visible && TimerTask(form) == "none"));

                // totcount=1 of the GPU customization: the totals without the cash lines
                Directory.CreateDirectory(custom);
                File.WriteAllText(Path.Combine(custom, "customization.xml"), "<customization><totcount>1</totcount></customization>");
                Globals.getGPUCustomization().load(Globals.getDirectories().parentRoot);
                m.Tell("totcount");
                Assert.True(Pump(() => shows("VA102[Num of paid vend since begin]=1\n")), overlay.Text);
                Assert.DoesNotContain("CA203", overlay.Text);
                Assert.DoesNotContain("CA302", overlay.Text);
            }
            finally
            {
                StartedMachine.Close(form);
                if (Directory.Exists(custom)) Directory.Delete(custom, true);
                Globals.getGPUCustomization().setDefault();
            }
        }

        [Fact]
        public void FreeVendKey_TurnsFreeVendOnAndOff_AndADrinkInFreeVendIsCountedFree()
        {
            Form38LuceY2 form = m.ShowUserScreen();
            VMCAuditContatoreDAv1 counters = Globals.getVMCDataAudit().DACounter;
            uint free = counters.selezioniFreevend.numSelezioni.totale, paid = counters.selezioniNormali.numSelezioni.totale;
            string title = Globals.getLocale().msg(eMsgProg.FreeVendTitle);
            try
            {
                m.Tell("freevend");
                Assert.True(Pump(() => Globals.getVMCStatus().isFreeVendActive() && form.Controls["labelStatus"].Text.Contains(title)), form.Controls["labelStatus"].Text);

                Select(form, 1);
                Assert.True(Pump(() => counters.selezioniFreevend.numSelezioni.totale == free + 1), StartedMachine.Url(form));
                Assert.Equal(paid, counters.selezioniNormali.numSelezioni.totale);
                Assert.True(Pump(() => m.BoardSaid("free vend of selection 1 (100) counted")));

                m.Tell("freevend");
                Assert.True(Pump(() => !Globals.getVMCStatus().isFreeVendActive() && !form.Controls["labelStatus"].Text.Contains(title)));
                Assert.True(Pump(() => m.BoardSaid("free-vend on the GPU off")));
            }
            finally
            {
                StartedMachine.Close(form);
                Globals.getVMCStatus().FreeVend_Disable();
            }
        }

        [Fact]
        public void OutOfOrder_ShowsTheOutOfOrderPageWithTheError_ThenBackToStandby()
        {
            Form38LuceY2 form = m.ShowUserScreen();
            try
            {
                m.Tell("error on 12 A");
                Assert.True(Pump(() => StartedMachine.Url(form).Contains("/pageOutOfOrder01.html%3FErrorCode=12A")), StartedMachine.Url(form));    // "?" as IE reports it
                Assert.Contains("12A", form.Controls["labelStatus"].Text);
                Assert.Equal(20, form.FormStatus);

                m.Tell("error off");
                Assert.True(Pump(() => StartedMachine.Url(form).Contains("/pageStandby01.html")), StartedMachine.Url(form));
                Assert.Equal(1, form.FormStatus);
                Assert.True(Pump(() => !form.Controls["labelStatus"].Text.Contains("12A")));
            }
            finally
            {
                StartedMachine.Close(form);
                m.Tell("error off");
            }
        }

        [Fact]
        public void BagBox_FreeVendKeyShowsThePanel_ResetBB1ZeroesItsDecounter()
        {
            VMCdataFile df = Globals.getVMCDataFile();
            VMCAuditContatoreDAv1 counters = Globals.getVMCDataAudit().DACounter;
            byte device = df.VMCSelections[4].DeviceID[0];
            int limit = df.VMCAdv.Decounter[1];
            uint count = counters.decounters[1];
            df.VMCSelections[4].DeviceID[0] = 91;      // hot water from bag box 1
            df.VMCAdv.Decounter[1] = 3;                 // to be refilled after 3 drinks
            counters.decounters[1] = 3;
            Form38LuceY2 form = m.ShowUserScreen();
            try
            {
                Assert.True(Pump(() => form.Controls["labelStatus"].Text.Contains("BB1 refill")));
                m.Tell("freevend");
                Assert.True(Pump(() => form.Controls["BB_buttonResetBB1"] != null));
                Assert.False(Globals.getVMCStatus().isFreeVendActive());

                Button reset = (Button)form.Controls["BB_buttonResetBB1"];
                reset.PerformClick();
                Assert.Equal("Reset BB1 - OK", reset.Text);
                Assert.False(reset.Enabled);
                Assert.Equal(0u, counters.decounters[1]);
                VMCAuditContatoreDAv1 written = new VMCAuditContatoreDAv1();
                Assert.True(written.readFromFile(Globals.getDirectories().dataAuditDirectoryPath + "/counter1.dc1"));
                Assert.Equal(0u, written.decounters[1]);
                Assert.True(Pump(() => !form.Controls["labelStatus"].Text.Contains("BB1 refill")));
            }
            finally
            {
                StartedMachine.Close(form);
                df.VMCSelections[4].DeviceID[0] = device;
                df.VMCAdv.Decounter[1] = limit;
                counters.decounters[1] = count;
            }
        }
    }
}
