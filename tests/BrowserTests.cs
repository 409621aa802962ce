using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // The start as Form00Main.runOnce and Form01Start run it, then the user screen (Form38LuceY2) as Form00Main shows
    // it: the shipped files (src/root laid out as <root>, the parent of the exe folder), the stand-ins (WMI through
    // MONO_PATH, the controller board on ./COM1 and ./COM2) and the stand-in browser engine (stubs/mono-webkit, loaded by
    // Mono's WebBrowser through MONO_PATH and MONO_BROWSER_ENGINE=webkit).
    public class BrowserTests
    {
        [Fact]
        public void Start_InitAndBoardChain_ThenUserScreenShowsStandby_AndConfirmOfSel2BecomesSelectionRequest()
        {
            string exeDir = Path.GetDirectoryName(typeof(Globals).Assembly.Location);
            CopyTree(Path.Combine(Repo, "src/root"), Path.GetDirectoryName(exeDir));
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = exeDir;
            Process board = StartBoard(".");
            Form38LuceY2 form = null;
            try
            {
                // the two conditions on which the start screen hands over to the user screen
                Assert.Equal(0, Globals.init());
                Assert.True(Pump(() => { Globals.getVMCCom().requestInitialParameter(); return Globals.getVMCCom().getRequestInitialParameterStatus() >= 7; }));

                form = new Form38LuceY2();
                Globals.pushForm(form, eFormID.user);
                form.Show();
                var wb = (WebBrowser)typeof(Form38LuceY2).GetField("webBrowser1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

                // Config.html first, which goes on to the standby page
                Assert.True(Pump(() => wb.Url != null && wb.Url.ToString().Contains("/pageStandby01.html")), "page: " + wb.Url);

                // with the machine's free-vend key on, a touch on selection 2 of the menu page
                Tell(board, "freevendkey on");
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
                Stop(Globals.getVMCCom());
                board.Kill();
                Environment.CurrentDirectory = cwd;
            }
        }
    }
}
