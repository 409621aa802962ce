#region usings

using System.Windows.Forms;


#endregion

namespace galneTra.Prog {
	/// <summary>
	/// Description of FormProg01.
	/// </summary>
	public partial class FormProg01 : FormWithReturnCode {

		#region open, save, load & close

		/// <summary>
		/// Only queues the descaling activation on the timer task; the timer carries it out later.
		/// </summary>
		public void DescalingStartDialog() {
			this.timerTask.setWhat(TimerTask.eTask.DescalingActivation);
		}

		#endregion

		#region Debugging

		/// <summary>
		/// post a message which will be displayed and closed later
		/// </summary>
		/// <param name="text"></param>
		public void DebugMessage(string text) {
			// post a message only if status not changed
			if (this.timerTask.what() != TimerTask.eTask.none)
				return;
			// The text is stored before the task is queued, so the debugMessage handling finds it.
			this.debugMessage = text;
			this.timerTask.setWhat(TimerTask.eTask.debugMessage);
		}

		#endregion

		#region dispose

		/// <summary>
		/// Disposes resources used by the form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			// Components are disposed only on an explicit Dispose, but the base class is always
			// called.
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

	}
}
