/*
 * Opens the debug window by setting DisplayDebug while the user screen is up. It then checks that
 * a credit change on the board shows up as a decoded status frame, and that the window's FREEVEND
 * and PROG buttons have the same effect as the machine's own keys. The window is kept in a global,
 * so cleanup resets DisplayDebug and disposes it.
 */
using System.Windows.Forms;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // The debug window (FormDebugCOM) that the settings' DisplayDebug=192 opens over the current form, here the user screen
    public class DebugWindowTests
    {
        /// <summary>
        /// Read by reflection; it stays null until the window has been opened.
        /// </summary>
        static FormDebugCOM DebugWindow() { return Global<FormDebugCOM>("formDebugCOM"); }

        [Fact]
        public void DebugWindow_ShowsTheFrames_ItsFreeVendAndProgButtonsActAsTheMachinesKeys()
        {
            using (Machine m = new Machine(networkSettings: false))
            {
                Form38LuceY2 form = ShowUserScreen();
                try
                {
                    Globals.getVMCDataFile().VMCxxx.DisplayDebug = 192;
                    // The window appears asynchronously, so the test pumps until it exists and is
                    // visible.
                    Assert.True(Pump(() => DebugWindow() != null && DebugWindow().Visible));
                    FormDebugCOM debug = DebugWindow();
                    Control frames = debug.Controls["richTextBox1"];

                    // the board's status frame, decoded, when the credit changes
                    m.Tell("credit 50");
                    // The frame text is passed as the failure message so a mismatch shows what was
                    // received.
                    Assert.True(Pump(() => frames.Text.Contains("VMCSTATUS=DISP 000 cred:50")), frames.Text);
                    Assert.Contains("DISP 000 cred:50", debug.Controls["textBox2"].Text);
                    m.Tell("refund");

                    ((Button)debug.Controls["btnFREEVEND"]).PerformClick();
                    // The first click turns free vend on, and the second click turns it off again.
                    Assert.True(Pump(() => Globals.getVMCStatus().isFreeVendActive()));
                    ((Button)debug.Controls["btnFREEVEND"]).PerformClick();
                    Assert.True(Pump(() => !Globals.getVMCStatus().isFreeVendActive()));

                    ((Button)debug.Controls["btnPROG"]).PerformClick();
                    // PROG closes the user screen, and the reason is left in its return code.
                    Assert.True(Pump(() => !form.Visible));
                    Assert.Equal(eFormRetCode.FORCE_SHOW_FORM_PROG, form.getRetCode());
                }
                finally
                {
                    // Cleared first so the window is not reopened while being disposed or in a
                    // later test.
                    Globals.getVMCDataFile().VMCxxx.DisplayDebug = 0;
                    DebugWindow()?.Dispose();
                    Close(form);
                }
            }
        }
    }
}
