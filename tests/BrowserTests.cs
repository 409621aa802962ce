using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace galneTra.Tests
{
    // The user screen (Form38LuceY2) as Form00Main shows it, on the stand-in browser engine (stubs/mono-webkit, loaded by
    // Mono's WebBrowser through MONO_PATH and MONO_BROWSER_ENGINE=webkit), with the shipped GUI pages (src/root laid out
    // as <root>) and the stand-in controller board on ./COM1 and ./COM2.
    public class BrowserTests
    {
        [Fact]
        public void UserScreen_ShowsStandbyPage_AndConfirmOfSel2BecomesSelectionRequest()
        {
            string exeDir = Path.GetDirectoryName(typeof(Globals).Assembly.Location);
            string repo = Path.GetFullPath(Path.Combine(exeDir, "../../../.."));
            CopyTree(Path.Combine(repo, "src/root"), Path.GetDirectoryName(exeDir));
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = exeDir;   // Mono opens "COM1" as ./COM1
            var board = Process.Start(new ProcessStartInfo("python3", repo + "/stubs/board/board.py --dir . --cpu COM1 --touch COM2")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true });
            board.BeginErrorReadLine();   // its exchange log
            Form38LuceY2 form = null;
            try
            {
                Assert.Equal("ready", board.StandardOutput.ReadLine());
                Assert.Equal(0, Globals.init());
                Assert.True(Pump(() => { Globals.getVMCCom().requestInitialParameter(); return Globals.getVMCCom().getRequestInitialParameterStatus() >= 7; }));

                form = new Form38LuceY2();
                Globals.pushForm(form, eFormID.user);
                form.Show();
                var wb = (WebBrowser)typeof(Form38LuceY2).GetField("webBrowser1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

                // Config.html first, which goes on to the standby page
                Assert.True(Pump(() => wb.Url != null && wb.Url.ToString().Contains("/pageStandby01.html")), "page: " + wb.Url);

                // with the machine's free-vend key on, a touch on selection 2 of the menu page
                board.StandardInput.WriteLine("freevendkey on");
                Assert.True(Pump(() => Globals.getVMCStatus().isFreeVendActive()));
                wb.Navigate(Globals.getDirectories().GUIdirPath + "/web/pageConfirm.html?Sel=2&Sugar=0");

                Assert.True(Globals.getVMCStatus().isSelectionRequestToCPU());
                Assert.Equal(2, Globals.getVMCStatus().SelectionLast);
                Assert.DoesNotContain("pageConfirm", wb.Url.ToString());    // the selection page instead
                Assert.Contains("/pageSel0", wb.Url.ToString());
            }
            finally
            {
                if (form != null)
                {
                    Globals.popCurrentFormID();
                    form.Dispose();
                }
                VMCcom com = Globals.getVMCCom();
                if (com != null)
                {   // later tests replace the globals its timer reads
                    ((System.Windows.Forms.Timer)typeof(VMCcom).GetField("myInterruptTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(com)).Enabled = false;
                    com.DisableCommCPU();
                    com.serialTouch.Close();
                }
                board.Kill();
                Environment.CurrentDirectory = cwd;
            }
        }

        static bool Pump(Func<bool> done)
        {
            var sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < 20000)
                for (int i = 0; i < 25; i++) { Application.DoEvents(); Thread.Sleep(10); }
            return done();
        }

        static void CopyTree(string from, string to)
        {
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(to + dir.Substring(from.Length));
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, to + file.Substring(from.Length), true);
        }
    }
}
