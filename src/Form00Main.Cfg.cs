/*
 * Main-form part holding a help-button mouse-down handler with an empty body.
 */
using System.Windows.Forms;

using galneTra;

namespace galneTra
{
    partial class Form00Main
    {
        private void bHelp_MouseDown(object sender, MouseEventArgs e)
        {
        }
    }
}
