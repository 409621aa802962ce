using System;
using System.Drawing;
using System.Windows.Forms;

namespace galneTra.Prog
{
	/// <summary>
	/// "Please wait" window of the programming menu: showMe shows it over the menu for at least the given seconds,
	/// hideMe hides it (at once, or when that time has passed).
	/// </summary>
	public partial class FormProg01Wait : Form
	{
		private DateTime timeShown;
		private int minTimeVisibleSec;

		public FormProg01Wait()
		{
			InitializeComponent();
		}

		public void showMe(FormProg01 parent, int min_time_sec_to_let_this_win_visible)
		{
			// stops a delayed hide still pending from hideMe, so a new showMe keeps the window up
			// and its minimum time counts again from now
			timerHide.Enabled = false;
			timeShown = DateTime.Now;
			minTimeVisibleSec = min_time_sec_to_let_this_win_visible;

			TopMost = parent.TopMost;
			Location = new Point(parent.Left + (parent.Width - Width) / 2, parent.Top + (parent.Height - Height) / 2);
			if (!Visible)
				Show(parent);
			Refresh();
		}

		public void hideMe(bool bNow)
		{
			// remaining minimum time, e.g. 3 s asked and shown 1200 ms ago gives 1800 ms; zero or
			// less hides at once
			int msecToWait = minTimeVisibleSec * 1000 - (int)(DateTime.Now - timeShown).TotalMilliseconds;
			if (bNow || (msecToWait <= 0))
			{
				timerHide.Enabled = false;
				Hide();
				return;
			}
			// the timer fires once after the remaining time, since timerHide_Tick disables it
			timerHide.Interval = msecToWait;
			timerHide.Enabled = true;
		}

		private void timerHide_Tick(object sender, EventArgs e)
		{
			timerHide.Enabled = false;
			Hide();
		}
	}
}
