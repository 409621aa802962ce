using System.Windows.Forms;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // The start as Form00Main.runOnce and Form01Start run it, then the user screen (Form38LuceY2) as Form00Main shows
    // it: the shipped files (src/root laid out as <root>), the stand-ins (WMI through MONO_PATH, the controller board on
    // ./COM1 and ./COM2) and the stand-in browser engine (stubs/mono-webkit, loaded by Mono's WebBrowser through MONO_PATH
    // and MONO_BROWSER_ENGINE=webkit).
    public class BrowserTests
    {
        [Fact]
        public void Start_InitAndBoardChain_ThenUserScreenShowsStandby_AndConfirmOfSel2BecomesSelectionRequest()
        {
            // the machine's start: the two conditions on which the start screen hands over to the user screen (Globals.init()
            // and the board's init chain), then the user screen: Config.html first, which goes on to the standby page
            using (Machine m = new Machine())
            {
                Form38LuceY2 form = ShowUserScreen();
                try
                {
                    WebBrowser wb = Field<WebBrowser>(form, "webBrowser1");

                    // with the machine's free-vend key on, a touch on selection 2 of the menu page
                    m.Tell("freevendkey on");
                    // The board reports the key back on its own time, so the status is polled
                    // before the touch, or the confirm page would see free vend still off.
                    Assert.True(Pump(() => Globals.getVMCStatus().isFreeVendActive()));
                    // The checks below run without Pump: the selection request and the new page
                    // are expected to be in place by the time Navigate returns.
                    wb.Navigate(Globals.getDirectories().GUIdirPath + "/web/pageConfirm.html?Sel=2&Sugar=0");

                    Assert.True(Globals.getVMCStatus().isSelectionRequestToCPU());
                    Assert.Equal(2, Globals.getVMCStatus().SelectionLast);
                    Assert.DoesNotContain("pageConfirm", wb.Url.ToString());    // the selection page instead
                    // The user screen leaves the confirm page for the selection page of the
                    // request.
                    Assert.Contains("/pageSel0", wb.Url.ToString());
                }
                finally { Close(form); }
            }
        }
    }
}
