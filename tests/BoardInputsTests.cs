using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // The user screen (Form38LuceY2) on what the machine's board sends besides drinks: a card at the card reader (door
    // unlock), the espresso-group error code (auto-restart) and the Xtra module's state, as Form00Main runs it with the
    // shipped files as <root>
    public class BoardInputsTests : IDisposable
    {
        readonly Machine m = new Machine();
        readonly Form38LuceY2 form;

        public BoardInputsTests()
        {
            // xUnit cannot call Dispose when the constructor throws, so the machine is released
            // here before rethrowing.
            try { form = ShowUserScreen(); }
            catch (Exception) { m.Dispose(); throw; }
        }

        public void Dispose()
        {
            if (form != null) Close(form);
            m.Dispose();
        }

        int UnlockDoorEvents()
        {
            string file = Globals.getVMCDataAudit().getFileName_DAEventLog1();
            byte[] log = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
            // The event log is read as 16-byte records with the event code in the first byte; a
            // missing file counts 0 and a trailing partial record is ignored (50 bytes give 3
            // records).
            return Enumerable.Range(0, log.Length / 16).Count(i => log[i * 16] == (byte)VMCAuditEvent.EventCode.UnlockDoor);
        }

        // card 1234 at the reader: its PIN is 1234 (the card number's last four digits, 0 read as 1)
        bool ReadCardAndEnter(string code, string pin)
        {
            m.Tell("rfid " + code + " 1234");
            // False when the PIN panel does not appear within 5 s, as for a code the machine does
            // not know.
            if (!Pump(() => Field<Panel>(form, "panelPinCode").Visible, 5000)) return false;
            foreach (char digit in pin)
            {
                // 800 ms leaves a margin over the pad's 600 ms per key.
                Pump(() => false, 800);     // the pad takes one key each 600 ms
                Field<Button>(form, "btn_pincode_" + digit).PerformClick();
            }
            return true;
        }

        [Fact]
        public void CardWithIdA_RightPinUnlocksTheDoor_WrongPinOrUnknownCodeDoNot()
        {
            Label message = Field<Label>(form, "labBigMessage");
            int unlocks = UnlockDoorEvents();

            Assert.True(ReadCardAndEnter("1", "1234"));
            Assert.True(Pump(() => message.Text == "PIN OK", 5000), message.Text);
            Assert.Equal(unlocks + 1, UnlockDoorEvents());
            Assert.True(Pump(() => !Field<Panel>(form, "panelPinCode").Visible && message.Text == "", 10000));

            Assert.True(ReadCardAndEnter("1", "1243"));
            Assert.True(Pump(() => message.Text == "Wrong PIN", 5000), message.Text);
            Assert.True(Pump(() => message.Text == "", 10000));

            // Code 7 is unknown: the panel never shows, so no PIN is typed and no unlock is
            // logged.
            Assert.False(ReadCardAndEnter("7", ""));
            Assert.Equal("RFID code error", message.Text);
            Assert.Equal(unlocks + 1, UnlockDoorEvents());
        }

        // OH.txt: restarts done, next time one is allowed; the group error 8 restarts the machine once per allowed time
        [Fact]
        public void EspressoGroupError8_RestartsOncePerAllowedTime()
        {
            string oh = Globals.getDirectories().dataAuditDirectoryPath + "/OH.txt";
            VMCstatus st = Globals.getVMCStatus();
            m.Tell("group 8");      // the board: group init and coffee cycle failed (110), error 8
            Assert.True(Pump(() => st.GroupEspressoCode == 8 && st.stato_gruppo_iniz == 110, 5000));
            // Zero restarts and the next allowed time a minute past, so a restart is due as soon
            // as AutoRestart is on.
            File.WriteAllLines(oh, new[] { "0", DateTime.Now.AddMinutes(-1).ToString() });
            Globals.getVMCDataFile().VMCxxx.AutoRestart = 1;
            Assert.True(Pump(() => st.ForceRestartF, 5000));
            // Gives the program time to write OH.txt back.
            Pump(() => false, 3000);

            string[] lines = File.ReadAllLines(oh);
            Assert.Equal("1", lines[0]);
            Assert.Equal(1, st.ForceRestartC);
            // After the restart, the next allowed time lies more than 50 minutes ahead.
            Assert.True(Convert.ToDateTime(lines[1]) > DateTime.Now.AddMinutes(50));

            // the group fine again (init and coffee cycle done): the counter starts over
            m.Tell("group 0");
            Assert.True(Pump(() => !File.Exists(oh), 5000));
        }

        // the Xtra (snack) module in state 3 shows "1-Start"; each click starts it on the board (G 11), each time it comes back
        [Fact]
        public void XtraState3_ShowsOneStart_EachTimeAClickSendsItToTheBoard()
        {
            // Two rounds, so the button must come back after state 1 and then 3 again.
            for (int i = 0; i < 2; i++)
            {
                m.Tell("xtra 3");
                Assert.True(Pump(() => form.buttonXtra.Visible, 5000));
                // Only frames logged after the click count.
                int from = m.LogCount;
                form.buttonXtra.PerformClick();
                Assert.True(Pump(() => m.Frames('G', from).Any(f => f[3] == 11), 5000), "no G 11 in cycle " + (i + 1));
                Assert.False(form.buttonXtra.Visible);
                m.Tell("xtra 1");
                Assert.True(Pump(() => Globals.getVMCStatus().XtraStatus_old == 1, 5000));
            }
        }
    }

    // the window of free vend for X hours (boot screen) goes to the board with the initial parameters 'a'
    public class FreeVendBandsTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "freevend-" + Guid.NewGuid().ToString("N"));

        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void FreeVendWindowSavedInTheSettings_IsSentWithTheInitialParameters_a()
        {
            Directory.CreateDirectory(dir);
            string da2 = Path.Combine(dir, "VMCSettings.da2");
            // Works on a copy in a temp folder so save() leaves the shipped file untouched;
            // reloading proves the values survive the file.
            File.Copy(Path.Combine(Repo, "src/root/calvivelData/VMCSettings.da2"), da2);
            VMCdataFile data = new VMCdataFile();
            Assert.Equal(0, data.load(da2, VMCdataFile.eReadOption.full));
            data.VMCPwr.YearDiscountBandNum = 1;                 // as the boot screen's panel writes it
            data.VMCPwr.YearDiscountStrings[0] = "2612101959";
            data.VMCPwr.YearDiscountStrings[1] = "2612102359";
            data.VMCxxx.CalibP[0] = -5;
            data.save();
            Assert.Equal(0, data.load(da2, VMCdataFile.eReadOption.full));

            byte[] buf = new byte[256];
            Assert.Equal(118, data.PrepareInitialParameters_a(buf));
            // Byte 49 is the band count, then each string goes in as two-digit pairs: "2612101959"
            // gives 26 12 10 19 59.
            Assert.Equal(new byte[] { 1, 26, 12, 10, 19, 59, 26, 12, 10, 23, 59, 0 }, buf.Skip(49).Take(12).ToArray());
            Assert.All(buf.Skip(60).Take(30), b => Assert.Equal(0, b));
            // CalibP[0] = -5 stored as one byte: 256 - 5 = 251.
            Assert.Equal(251, buf[90]);
        }
    }
}
