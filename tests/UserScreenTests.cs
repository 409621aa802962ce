using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // The user screen (Form38LuceY2) on the shipped files and the board stand-in, started as BrowserTests starts it:
    // the sugar the user chooses, and Restart once the web updater's check has ended.
    public class UserScreenTests
    {
        // the start (the machine) and the user screen with its standby page; the web updater of the shipped network settings is
        // pointed at a closed local port, so a check that comes due ends without reaching any server
        static void Run(Action<Machine, Form38LuceY2> test)
        {
            using (Machine m = new Machine())
            {
                Assert.True(VMCConfig.hasWebUpdater());     // as at the program's start: the shipped network settings turn it on
                // Port 0 gets a free port. Stopping the listener leaves it closed, so the
                // updater's connection is refused at once.
                TcpListener l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                Globals.getVMCDataFile().WebUpdater_FTP_address = "ftp://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
                l.Stop();
                Form38LuceY2 form = ShowUserScreen();
                // The form is closed before the machine is disposed, so its timers stop first.
                try { test(m, form); }
                finally { Close(form); }
            }
        }

        [Fact]
        public void SugarChosenWithPlusOrMinus_IsTheSugarOfTheStartFrame()
        {
            Run((m, form) =>
            {
                Button plus = Field<Button>(form, "SugarPlus"), minus = Field<Button>(form, "SugarMinus");
                WebBrowser wb = Field<WebBrowser>(form, "webBrowser1");
                int level = Globals.getVMCStatus().DeltaSugDefault + 3;     // the bar's default level
                // So DeltaSugDefault is 0 in the shipped settings.
                Assert.Equal(3, level);
                m.Tell("freevendkey on");
                Assert.True(Pump(() => Globals.getVMCStatus().isFreeVendActive()));

                // "Sugar +" twice, then selection 2; at its end the standby page and the sugar buttons again; "Sugar -" three times
                foreach (var c in new[] { new { button = plus, times = 2, sugar = 5 }, new { button = minus, times = 3, sugar = 0 } })
                {
                    // Counted before the clicks, so only the frame of this round is looked at.
                    int frames = m.Frames('S').Count;
                    Assert.True(Pump(() => c.button.Visible));
                    for (int i = 0; i < c.times; i++) c.button.PerformClick();
                    // Sugar=0 in the address: the frame's sugar must come from the buttons, not
                    // from the page.
                    wb.Navigate(Globals.getDirectories().GUIdirPath + "/web/pageConfirm.html?Sel=2&Sugar=0");
                    Assert.True(Pump(() => m.Frames('S').Count > frames), "no S frame");
                    // Sugar is the high nibble of byte 7. 3+2 = 5, then 3−3 = 0: after the vend
                    // the level is back at the default 3, not 5.
                    Assert.Equal(c.sugar, m.Frames('S')[frames][7] >> 4);
                }
            });
        }

        [Fact]
        public void Restart_FreevendKeyWithUsbKey_RestartsOnceTheUpdateCheckHasEnded()
        {
            Run((m, form) =>
            {
                VMCdataFile df = Globals.getVMCDataFile();
                df.WebUpdaterStatus = 1;                // a check now, against the closed port: it ends without update
                // Waits until the status is neither 1 nor 2.
                Assert.True(Pump(() => df.WebUpdaterStatus != 1 && df.WebUpdaterStatus != 2));

                // The key appears only once the check has ended.
                Directory.CreateDirectory(Path.Combine(m.Exe, Form00Boot.FolderPenDrive));     // the USB key
                m.Tell("freevend");
                Assert.True(Pump(() => form.getRetCode() == eFormRetCode.FORCE_RESTART), "updater status " + df.WebUpdaterStatus);
            });
        }
    }
}
