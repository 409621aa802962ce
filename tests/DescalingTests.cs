/*
 * Follows the descaling dialog from the moment the board starts descaling in the programming menu.
 * First the menu must close with the descaling return code. Then the dialog is built and shown the
 * way the main form does it, and the test clicks through the board's steps until the dialog
 * closes. At the end the machine must be available again and the finish must be logged.
 */
using System.Windows.Forms;
using galneTra.Prog;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // The descaling dialog (FormProg03Descaling) as the program opens it when the board starts descaling (R state 21)
    public class DescalingTests
    {
        [Fact]
        public void BoardStartsDescaling_MenuGivesWayToDialog_DialogFollowsBoardStepsToTheEnd()
        {
            // ProgMachine is built with boardPastPowerUp set to true, so the board is already past
            // power-up when the menu opens.
            using (ProgMachine m = new ProgMachine())
            {
                FormProg01 menu = m.OpenMenu();
                try
                {
                    m.Tell("descaling");
                    // Once the board reports descaling, the menu disposes itself instead of
                    // waiting for user input.
                    Assert.True(Pump(() => menu.IsDisposed), "the menu did not close");
                    Assert.Equal(eFormRetCode.FORCE_SHOW_DESCALING_FROM_PROG, menu.getRetCode());
                }
                finally { Close(menu); }

                // as Form00Main.showFormDescaling
                FormProg03Descaling dialog = Globals.formDescaling = new FormProg03Descaling();
                // Enable is called before Show, in the same order the main form uses.
                dialog.Enable();
                Show(dialog, eFormID.descaling);
                try
                {
                    // The controls are private fields, so they are read by reflection.
                    Label title = Field<Label>(dialog, "TitleText");
                    Button left = Field<Button>(dialog, "ButtonLeft"), right = Field<Button>(dialog, "ButtonRight");
                    // the board's steps: 1 waits for Continue, 2 runs, 3 waits for Continue, 4 runs, 5 offers Repeat or Finish
                    foreach (int step in new[] { 1, 3, 5 })
                    {
                        // Each waiting step can take up to 30 s to appear. The title must end with
                        // " n / 5" and the right button must be visible before it is clicked.
                        Assert.True(Pump(() => title.Text.EndsWith(" " + step + " / 5") && right.Visible, 30000), "step " + step + ": " + title.Text);
                        // The left button appears only at step 5, so steps 1 and 3 offer Continue
                        // alone.
                        Assert.Equal(step == 5, left.Visible);
                        right.PerformClick();
                    }
                    // The right click at step 5 ends the process and the dialog disposes itself.
                    Assert.True(Pump(() => dialog.IsDisposed), "the dialog did not close");
                    Assert.Equal(eVMCState.Disponibile, Globals.getVMCStatus().VMCstate);
                    m.AssertLogged("descaling finished");
                }
                finally { Close(dialog); }
            }
        }
    }
}
