/*
 * Exercises the start screen and the user screen against a simulated machine: tests send board
 * events with Tell, wait for conditions with Pump and check board reports with BoardSaid.
 * StartScreenTests builds a new Machine for each test. UserScreenOperatorTests share one started
 * MachineWithoutNetworkSettings through xUnit's class fixture, so each of their tests restores the
 * settings, counters and board state it changed in a finally block. Forms are shown through
 * helpers and closed in finally.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // The machine without the web updater's network settings, for all the operator's tests on the user screen
    public class MachineWithoutNetworkSettings : Machine
    {
        /// <summary>
        /// Only switches off the network settings; xUnit creates it once for
        /// UserScreenOperatorTests.
        /// </summary>
        public MachineWithoutNetworkSettings() : base(networkSettings: false) { }
    }

    // The start screen (Form01Start) as Form00Main.showFormStart shows it, right after Globals.init()
    public class StartScreenTests
    {
        static Form01Start ShowStart() { return Show(new Form01Start(0), eFormID.start); }

        [Fact]
        public void FirstInstallation_StaysUntilProg_ThenTheBoardIsResetAndTheStartHandsOver()
        {
            // prepareRoot edits the settings file before start and sets InstallationFlag to 0, so
            // the start screen runs as a first installation.
            using (Machine m = new Machine(networkSettings: false, initChain: false, prepareRoot: machine =>
            {
                string da2 = Path.Combine(machine.Root, "calvivelData", "VMCSettings.da2");
                File.WriteAllText(da2, File.ReadAllText(da2).Replace("InstallationFlag=1;", "InstallationFlag=0;"));
            }))
            {
                Form01Start form = ShowStart();
                try
                {
                    Control status = form.Controls["labelInitStatus"];
                    // Waits until the initial-parameter status reaches at least 7 and the label
                    // asks for Prog; the label text becomes the failure message.
                    Assert.True(Pump(() => Globals.getVMCCom().getRequestInitialParameterStatus() >= 7 && status.Text.Contains("Press Prog to quit")), status.Text);
                    Assert.Contains(Globals.getLocale().msg(eMsgSta.FirstInstall), status.Text);
                    // With a 5000 ms limit, Pump returns false when the form stays visible that
                    // long.
                    Assert.False(Pump(() => !form.Visible, 5000));     // a start with the installation done would have handed over by now

                    m.Tell("prog");
                    Assert.True(Pump(() => !form.Visible));
                    // After Prog the form closes with NONE, the flag is stored as 1 and the board
                    // reports a reset request.
                    Assert.Equal(eFormRetCode.NONE, form.getRetCode());
                    Assert.Equal(1, Globals.getVMCDataFile().VMCAdv.InstallationFlag);
                    Assert.True(Pump(() => m.BoardSaid("reset requested")));
                }
                finally { Close(form); }
            }
        }

        [Fact]
        public void OSLicenceReset_RunsTheLicenceBatch_ProtectsTheDiskAndRestartsTheOS()
        {
            // the Windows programs it starts are the machine's stand-ins
            using (Machine m = new Machine(networkSettings: false, initChain: false))
            {
                // An existing licence-reset status file makes the start screen run the licence
                // reset, and the file is expected to be gone afterwards.
                string flag = Globals.getDirectories().getOSResetLicenseStatusFileName();
                File.WriteAllText(flag, "");

                Form01Start form = ShowStart();
                try
                {
                    Assert.True(Pump(() => form.Controls["labelInitStatus"].Text.Contains("Reset OS License in progress")));
                    Assert.True(Pump(() => m.StandInLog().Contains("shutdown.exe -r")));
                    string asked = m.StandInLog();
                    Assert.Contains("cmd.exe /c " + Globals.getDirectories().parentRoot + "/normeTo/driver/Software_Protection.bat", asked);
                    // Either disk protection tool is accepted.
                    Assert.True(asked.Contains("uwfmgr.exe volume protect C:") || asked.Contains("ewfmgr.exe c: -enable"), asked);
                    Assert.False(File.Exists(flag));
                    // A null timer shows the normal start never began.
                    Assert.Null(Field<Timer>(form, "myTimer"));    // no start: the OS restarts
                }
                finally { Close(form); }
            }
        }
    }

    // The operator's jobs on the user screen (Form38LuceY2) with the machine's keys, on one started machine
    public class UserScreenOperatorTests : IClassFixture<MachineWithoutNetworkSettings>
    {
        readonly Machine m;

        public UserScreenOperatorTests(MachineWithoutNetworkSettings machine) { m = machine; }

        /// <summary>
        /// Drives the user screen the way its web page does, by navigating to pageConfirm with the
        /// selection number and Sugar=0.
        /// </summary>
        static void Select(Form38LuceY2 form, int sel)
        {
            Field<WebBrowser>(form, "webBrowser1").Navigate(Globals.getDirectories().GUIdirPath + "/web/pageConfirm.html?Sel=" + sel + "&Sugar=0");
        }

        /// <summary>
        /// Reads the private timerTask and returns its what() value, which is "none" when idle.
        /// </summary>
        static string TimerTask(Form38LuceY2 form)
        {
            object task = Field<object>(form, "timerTask");
            return task.GetType().GetMethod("what").Invoke(task, null).ToString();
        }

        [Fact]
        public void TotCount_ShowsTheBoardsAuditTotals_AndOnlyTheTotalsWhenCustomizedSo()
        {
            Form38LuceY2 form = ShowUserScreen();
            string custom = Path.Combine(m.Root, "calvivelCustomization");
            try
            {
                Control overlay = null;
                // Also stores the overlay label in overlay, so failure messages and later
                // assertions can read its text.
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
                // A second TOTCOUNT hides the overlay and leaves no timer task.
                m.Tell("totcount");
                Assert.True(Pump(() => !overlay.Visible && TimerTask(form) == "none"));

                // totcount=1 of the GPU customization: the totals without the cash lines
                Directory.CreateDirectory(custom);
                File.WriteAllText(Path.Combine(custom, "customization.xml"), "<customization><totcount>1</totcount></customization>");
                // Reloads the customization from parentRoot; setDefault in finally returns it to
                // defaults for the other tests.
                Globals.getGPUCustomization().load(Globals.getDirectories().parentRoot);
                m.Tell("totcount");
                Assert.True(Pump(() => shows("VA102[Num of paid vend since begin]=1\n")), overlay.Text);
                Assert.DoesNotContain("CA203", overlay.Text);
                Assert.DoesNotContain("CA302", overlay.Text);
            }
            finally
            {
                Close(form);
                if (Directory.Exists(custom)) Directory.Delete(custom, true);
                Globals.getGPUCustomization().setDefault();
            }
        }

        [Fact]
        public void FreeVendKey_TurnsFreeVendOnAndOff_AndADrinkInFreeVendIsCountedFree()
        {
            Form38LuceY2 form = ShowUserScreen();
            VMCAuditContatoreDAv1 counters = Globals.getVMCDataAudit().DACounter;
            uint free = counters.selezioniFreevend.numSelezioni.totale, paid = counters.selezioniNormali.numSelezioni.totale;
            string title = Globals.getLocale().msg(eMsgProg.FreeVendTitle);
            VMCdataFile.VMCSelectionType chocolate = Globals.getVMCDataFile().VMCSelections[2];
            try
            {
                // selection 3 the most sold but no longer active: the best sellers handed to the menu page leave it out
                counters.selezioniNormali.dettaglioPerSelezione[2].totale += 1000000;
                chocolate.setSelectionType(eVMCSelectionType.notActive);
                m.Tell("freevend");
                Assert.True(Pump(() => Globals.getVMCStatus().isFreeVendActive() && form.Controls["labelStatus"].Text.Contains(title)), form.Controls["labelStatus"].Text);

                Select(form, 1);
                // In free vend the drink is counted among the free-vend selections, and the paid
                // total must stay unchanged.
                Assert.True(Pump(() => counters.selezioniFreevend.numSelezioni.totale == free + 1), Url(form));
                Assert.Equal(paid, counters.selezioniNormali.numSelezioni.totale);
                Assert.True(Pump(() => m.BoardSaid("free vend of selection 1 (100) counted")));
                Assert.Matches("[=@]1>", counters.bestseller_last);
                Assert.DoesNotMatch("[=@]3>", counters.bestseller_last);

                m.Tell("freevend");
                Assert.True(Pump(() => !Globals.getVMCStatus().isFreeVendActive() && !form.Controls["labelStatus"].Text.Contains(title)));
                Assert.True(Pump(() => m.BoardSaid("free-vend on the GPU off")));
            }
            finally
            {
                Close(form);
                // Free vend is switched off here too, in case the test stopped while it was on,
                // because the machine is shared.
                Globals.getVMCStatus().FreeVend_Disable();
                counters.selezioniNormali.dettaglioPerSelezione[2].totale -= 1000000;
                chocolate.setSelectionType(eVMCSelectionType.product);
            }
        }

        [Fact]
        public void OutOfOrder_ShowsTheOutOfOrderPageWithTheError_ThenBackToStandby()
        {
            Form38LuceY2 form = ShowUserScreen();
            try
            {
                m.Tell("error on 12 A");
                // The query's "?" shows as %3F in the reported URL.
                Assert.True(Pump(() => Url(form).Contains("/pageOutOfOrder01.html%3FErrorCode=12A")), Url(form));    // "?" as IE reports it
                Assert.Contains("12A", form.Controls["labelStatus"].Text);
                // FormStatus is 20 while out of order and 1 back in standby.
                Assert.Equal(20, form.FormStatus);

                m.Tell("error off");
                Assert.True(Pump(() => Url(form).Contains("/pageStandby01.html")), Url(form));
                Assert.Equal(1, form.FormStatus);
                Assert.True(Pump(() => !form.Controls["labelStatus"].Text.Contains("12A")));
            }
            finally
            {
                Close(form);
                // Clears the error again so later tests on the shared machine start without it.
                m.Tell("error off");
            }
        }

        [Fact]
        public void BagBox_FreeVendKeyShowsThePanel_ResetBB1ZeroesItsDecounter()
        {
            VMCdataFile df = Globals.getVMCDataFile();
            VMCAuditContatoreDAv1 counters = Globals.getVMCDataAudit().DACounter;
            // Saves selection 5's device, the decounter limit and the count so finally can restore
            // them.
            byte device = df.VMCSelections[4].DeviceID[0];
            int limit = df.VMCAdv.Decounter[1];
            uint count = counters.decounters[1];
            df.VMCSelections[4].DeviceID[0] = 91;      // hot water from bag box 1
            df.VMCAdv.Decounter[1] = 3;                 // to be refilled after 3 drinks
            // A count equal to the limit of 3 makes the status label show the BB1 refill notice.
            counters.decounters[1] = 3;
            Form38LuceY2 form = ShowUserScreen();
            try
            {
                Assert.True(Pump(() => form.Controls["labelStatus"].Text.Contains("BB1 refill")));
                // With a bag box due, the free-vend key opens the bag-box panel instead of turning
                // on free vend.
                m.Tell("freevend");
                Assert.True(Pump(() => form.Controls["BB_buttonResetBB1"] != null));
                Assert.False(Globals.getVMCStatus().isFreeVendActive());

                Button reset = (Button)form.Controls["BB_buttonResetBB1"];
                reset.PerformClick();
                Assert.Equal("Reset BB1 - OK", reset.Text);
                Assert.False(reset.Enabled);
                Assert.Equal(0u, counters.decounters[1]);
                VMCAuditContatoreDAv1 written = new VMCAuditContatoreDAv1();
                // Reads counter1.dc1 back from the audit folder to check that the zeroed count was
                // saved.
                Assert.True(written.readFromFile(Globals.getDirectories().dataAuditDirectoryPath + "/counter1.dc1"));
                Assert.Equal(0u, written.decounters[1]);
                Assert.True(Pump(() => !form.Controls["labelStatus"].Text.Contains("BB1 refill")));
            }
            finally
            {
                Close(form);
                df.VMCSelections[4].DeviceID[0] = device;
                df.VMCAdv.Decounter[1] = limit;
                counters.decounters[1] = count;
            }
        }
    }
}
