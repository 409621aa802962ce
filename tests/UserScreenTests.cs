using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // The user screen (Form38LuceY2) on the shipped files and the board stand-in, started as BrowserTests starts it:
    // the sugar the user chooses, and Restart once the web updater's check has ended.
    public class UserScreenTests
    {
        static readonly BindingFlags Priv = BindingFlags.NonPublic | BindingFlags.Instance;

        // runs the start, shows the user screen and waits for its standby page; the web updater of the shipped network
        // settings is pointed at a closed local port, so a check that comes due ends without reaching any server
        static Form38LuceY2 ShowUserScreen()
        {
            Assert.True(VMCConfig.hasWebUpdater(true));     // as at the program's start: the shipped network settings turn it on
            Assert.Equal(0, Globals.init());
            Assert.True(Pump(() => { Globals.getVMCCom().requestInitialParameter(); return Globals.getVMCCom().getRequestInitialParameterStatus() >= 7; }));
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Globals.getVMCDataFile().WebUpdater_FTP_address = "ftp://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
            l.Stop();
            Form38LuceY2 form = new Form38LuceY2();
            Globals.pushForm(form, eFormID.user);
            form.Show();
            var wb = (WebBrowser)typeof(Form38LuceY2).GetField("webBrowser1", Priv).GetValue(form);
            Assert.True(Pump(() => wb.Url != null && wb.Url.ToString().Contains("/pageStandby01.html")), "page: " + wb.Url);
            return form;
        }

        static void Run(Action<Form38LuceY2, Process, List<string>> test)
        {
            string exeDir = Path.GetDirectoryName(typeof(Globals).Assembly.Location);
            CopyTree(Path.Combine(Repo, "src/root"), Path.GetDirectoryName(exeDir));
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = exeDir;
            Process board = StartBoard(".");
            var log = new List<string>();
            board.ErrorDataReceived += (s, e) => { lock (log) log.Add(e.Data); };
            Form38LuceY2 form = null;
            try
            {
                form = ShowUserScreen();
                test(form, board, log);
            }
            finally
            {
                if (form != null)
                {
                    Globals.popCurrentFormID();
                    form.Dispose();
                }
                Stop(Globals.getVMCCom());
                board.Kill();
                Environment.CurrentDirectory = cwd;
            }
        }

        // the S frames the board received: "<- 23 53 LEN mode sel price price cup|sugar<<4 ..."
        static List<byte[]> StartFrames(List<string> log)
        {
            lock (log)
                return log.Where(x => x != null && x.Contains("<- 23 53 "))
                          .Select(x => x.Substring(x.IndexOf("<- ") + 3).Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray()).ToList();
        }

        [Fact]
        public void SugarChosenWithPlusOrMinus_IsTheSugarOfTheStartFrame()
        {
            Run((form, board, log) =>
            {
                var plus = (Button)typeof(Form38LuceY2).GetField("SugarPlus", Priv).GetValue(form);
                var minus = (Button)typeof(Form38LuceY2).GetField("SugarMinus", Priv).GetValue(form);
                var wb = (WebBrowser)typeof(Form38LuceY2).GetField("webBrowser1", Priv).GetValue(form);
                int level = Globals.getVMCStatus().DeltaSugDefault + 3;     // the bar's default level
                Assert.Equal(3, level);
                Tell(board, "freevendkey on");
                Assert.True(Pump(() => Globals.getVMCStatus().isFreeVendActive()));

                // "Sugar +" twice, then selection 2; at its end the standby page and the sugar buttons again; "Sugar -" three times
                foreach (var c in new[] { new { button = plus, times = 2, sugar = 5 }, new { button = minus, times = 3, sugar = 0 } })
                {
                    int frames = StartFrames(log).Count;
                    Assert.True(Pump(() => c.button.Visible));
                    for (int i = 0; i < c.times; i++) c.button.PerformClick();
                    wb.Navigate(Globals.getDirectories().GUIdirPath + "/web/pageConfirm.html?Sel=2&Sugar=0");
                    Assert.True(Pump(() => StartFrames(log).Count > frames), "no S frame");
                    Assert.Equal(c.sugar, StartFrames(log)[frames][7] >> 4);
                }
            });
        }

        [Fact]
        public void Restart_FreevendKeyWithUsbKey_RestartsOnceTheUpdateCheckHasEnded()
        {
            string usbKey = Path.Combine(Path.GetDirectoryName(typeof(Globals).Assembly.Location), Form00Boot.FolderPenDrive);
            try
            {
                Run((form, board, log) =>
                {
                    VMCdataFile df = Globals.getVMCDataFile();
                    df.WebUpdaterStatus = 1;                // a check now, against the closed port: it ends without update
                    Assert.True(Pump(() => df.WebUpdaterStatus != 1 && df.WebUpdaterStatus != 2));

                    Directory.CreateDirectory(usbKey);
                    Tell(board, "freevend");
                    Assert.True(Pump(() => form.getRetCode() == eFormRetCode.FORCE_RESTART), "updater status " + df.WebUpdaterStatus);
                });
            }
            finally
            {
                if (Directory.Exists(usbKey)) Directory.Delete(usbKey, true);
            }
        }
    }
}
