/*
 * Shows the steps of a descaling cycle from status data sent by the machine. ReceiveBufferProcess
 * decodes a buffer into step, message, remaining time and button fields and queues a redraw only
 * when something changed. A 250 ms timer, created by Enable, carries out the queued task on the
 * form's own thread. Button clicks send a request code back through VMCcom.RequestDescaling, and
 * CloseDialog queues EndProg so the next tick stops the timer and closes the form.
 */
using System;
using System.Windows.Forms;

namespace galneTra.Prog
{
	public partial class FormProg03Descaling : FormWithReturnCode {
		private System.Windows.Forms.Timer myTimer;

		/// <summary>
		/// Holds one pending action for the timer; setWhat replaces it and zeroes the counter, so
		/// only the latest request is left for the next tick.
		/// </summary>
		private class TimerTask {
			public enum eTask {
				None = 0,
				updateForm = 1,
				debugMessage = 100,

				EndProg = 99,
			};
			private eTask whatToDo;
			private int counter;    // Contatore che si puo' utilizzare dentro un Task (default 0)

			public TimerTask() {
				setWhat(eTask.None);
			}

			public void setWhat(eTask what) {
				whatToDo = what;
				counter = 0;
			}

			public void incCounter() {
				counter++;
			}
			public void zeroCounter() {
				counter = 0;
			}

			public eTask what() {
				return whatToDo;
			}

			public int getCounter() {
				return counter;
			}
		}
		private TimerTask timerTask = new TimerTask();


		/// <summary>
		/// 0xFF means the value has not been received yet; the constructor starts both step fields
		/// at it.
		/// </summary>
		const byte stepInvalid = 0xFF;
		byte stepCurrent = stepInvalid;
		byte stepLimit = stepInvalid;
		
		const byte messageIndexInvalid = 0xFF;
		byte messageIndex = messageIndexInvalid;
		/// <summary>
		/// Request code that the left button writes to RequestDescaling.
		/// </summary>
		const byte BUTTON_1 = 1;
		const byte BUTTON_2 = 13;
		/// <summary>
		/// Message index for the left (slot 0) and right (slot 1) button; 0xFF hides that button.
		/// </summary>
		byte[] buttonIndex = { 0xFF, 0xFF };
		byte[] buttonKey = { BUTTON_1, BUTTON_2 };

		/// <summary>
		/// 0xFFFF hides the remaining-time label; any other value is shown as minutes and seconds.
		/// </summary>
		const UInt16 timeInvalid = 0xFFFF;
		UInt16 timeRemain = timeInvalid;

		DateTime DateTimeLastClick = DateTime.Now;

		bool refreshRequire = false;
		uint numCount;

		public FormProg03Descaling() {
			InitializeComponent();

            this.SuspendLayout();
            if (VMCConfig.isScreen_1050x1680()) {
                this.Left = VMCConfig.SCREEN_1050_PADDING_L;
                this.Width = VMCConfig.getScreenW() - this.Left - VMCConfig.SCREEN_1050_PADDING_R;
            }
            TopMost = Globals.isTopMost();
            this.ResumeLayout(true);

			TitleText.Text = "";
			Progress.Text = "";
			TimeRemain.Text = "";
			stepLimit = stepCurrent = stepInvalid;

			myTimer = null;
		}

		// Abilita il form
		public bool Enable() {
			// Creates the timer only on the first call and returns false if one already exists;
			// queueing updateForm draws the current fields on the first tick.
			if (myTimer == null) {
				myTimer = new System.Windows.Forms.Timer();
				myTimer.Interval = 250; // 0,25 sec
				myTimer.Tick += new EventHandler(myTimerTick);
				myTimer.Enabled = true;
				timerTask.setWhat(TimerTask.eTask.updateForm);
				return true;
			} else return false;
		}

		// Disabilita il form
		public bool Disable() {
			// Stops and drops the timer so a later Enable builds a new one; returns false if none
			// exists.
			if (myTimer != null) {
				myTimer.Enabled = false;
				myTimer = null;
				return true;
			} else return false;
		}
		public bool CloseDialog() {
			timerTask.setWhat(TimerTask.eTask.EndProg);
			return true;
		}

		string debugMessage = "";
		public void DebugMessage(string msg) {
			debugMessage = msg;
			timerTask.setWhat(TimerTask.eTask.debugMessage);
		}

		private void DisplayPrepare() {
			Globals.DEBUGMSG(string.Format("showFormDescaling displayPrepare"));

			// TitleText
			if (stepCurrent == 0) {
				TitleText.Text = "";
			}
			else {
				TitleText.Text = string.Format("{0} {1} / {2}", TRANSLATE(eMsgDescaling.DESCALING_TITLE), stepCurrent, stepLimit);
			}

			// Progress
			if (messageIndex == messageIndexInvalid) {
				Progress.Text = TRANSLATE(eMsgDescaling.DESCALING_PLEASEWAIT);
			}
			else {
				// Received message indexes start at 1: index 1 maps to DESCALING001, whose value
				// is 3, since 1 + 3 - 1 = 3.
				eMsgDescaling progressMessage=(eMsgDescaling)((int)messageIndex + (int)eMsgDescaling.DESCALING001 - 1);
				Progress.Text = TRANSLATE(progressMessage);
			}

			// None time to remain
			if (timeInvalid == timeRemain) {
				TimeRemain.Visible = false;
			}
			else {
				TimeRemain.Visible = true;
				// Seconds are split into minutes and two-digit seconds, so 125 is shown as 2:05.
				TimeRemain.Text = string.Format("{0} {1:0}:{2:00}", TRANSLATE(eMsgDescaling.DESCALING_TIME_REMAIN), timeRemain / 60, timeRemain % 60);
			}

			// Clear button
			ButtonLeft.Visible = ButtonRight.Visible = WaitString.Visible = false;
			// Both buttons and the wait text are hidden first, then each slot with a valid index
			// is shown; the index is shifted by one into eMsgDescalingBtn, so 0 shows
			// DESCALING_BUTTON_DONE.
			for (int i = 0; i < buttonIndex.Length; i++) {
				if (buttonIndex[i] != 0xFF) {
					if (i == 0) {
						// Gives focus to the left button whenever it is shown.
						ButtonLeft.Select();
						eMsgDescalingBtn msg = (eMsgDescalingBtn)((int)buttonIndex[i] + 1);
						ButtonLeft.Text = TRANSLATE(msg);
						ButtonLeft.Visible = true;
					}
					else if (1 == i) {
						eMsgDescalingBtn msg = (eMsgDescalingBtn)((int)buttonIndex[i] + 1);
						ButtonRight.Text = TRANSLATE(msg);
						ButtonRight.Visible = true;
					}
				}
			}
			bool bHasButton = ButtonLeft.Visible || ButtonRight.Visible;
			// When no button is shown, the wait text takes their place.
			if (!bHasButton) {
				WaitString.Visible = true;
				WaitString.Text = TRANSLATE(eMsgDescaling.DESCALING_PLEASEWAIT);
			}
		}

		public void ReceiveBufferProcess(byte[] buffer, int start) {
			// The last two bytes are a CRC trailer and are kept out of the readable length.
			int len = buffer.Length - 2 /* CRC */;
            string debugLine = string.Format("Variazione stato messaggi. ");
            Globals.DEBUGMSG(string.Format("Descaling buffer. step:{0} MsgIdx:{1} Btn1:{2} Btn2:{3}", buffer[start], buffer[start + 2], buffer[start + 5], buffer[start + 6]));
			refreshRequire = false;
			// Layout from start: step, step limit, message index, remaining time in two bytes,
			// then one byte per button slot; each changed value sets refreshRequire.
			if (start < len) {
				if (stepCurrent != buffer[start]) {
					stepCurrent = buffer[start];
					refreshRequire = true;
				}
				if (stepLimit != buffer[++start]) {
					stepLimit = buffer[start];
					refreshRequire = true;
				}
				if (messageIndex != buffer[++start]) {
                    debugLine += string.Format("MsgIdx {0}->{1}", messageIndex, buffer[start]);
                    messageIndex = buffer[start];
					refreshRequire = true;
				}
				start++;
				// High byte first: bytes 0x01 and 0x2C give 300 seconds.
				UInt16 localTimeRemain = (UInt16)((buffer[start] << 8) + buffer[start + 1]);
				if (localTimeRemain != timeRemain) {
					timeRemain = localTimeRemain;
					refreshRequire = true;
				}
				start += 2;
				// Button bytes are read only if both fit before the CRC; otherwise both slots are
				// reset to 0xFF, which hides the buttons.
				if (start + buttonIndex.Length <= len) {
					for (int i = 0; i < buttonIndex.Length; i++) {
						if (buffer[start] != buttonIndex[i]) {
                            debugLine += string.Format("BtnIdx[{0}] {1}->{2} ", i+1, buttonIndex[i], buffer[start]);
							refreshRequire = true;
							buttonIndex[i] = buffer[start];
						}
						start++;
					}
				}
				else {
                    for (int i = 0; i < buttonIndex.Length; i++) {
                        debugLine += string.Format("Reset button message because no data in message");
                        if (0xFF != buttonIndex[i]) {
							refreshRequire = true;
							buttonIndex[i] = 0xFF;
						}
					}
				}
				if (numCount > 0) {
					refreshRequire = true;
				}
			}

			// Drawing is left to the timer tick; this method only queues it.
			if (refreshRequire) {
                Globals.DEBUGMSG(debugLine);
                timerTask.setWhat(TimerTask.eTask.updateForm);
			}
		}

		private void myTimerTick(object sender, EventArgs e) {
			switch (timerTask.what()) {
			// The timer is stopped before closing so no further tick runs.
			case TimerTask.eTask.EndProg:
				myTimer.Enabled = false;
				closeWithRetCode(eFormRetCode.NONE);
				break;

			case TimerTask.eTask.updateForm:
				DisplayPrepare();
				this.Refresh();
				// Going back to None leaves later ticks idle until new data or a request queues
				// another task.
				timerTask.setWhat(TimerTask.eTask.None);
				break;

			case TimerTask.eTask.debugMessage:
				this.Refresh();
				debugMessage = "";
				timerTask.setWhat(TimerTask.eTask.None);
				break;

			case TimerTask.eTask.None:
				break;

			default:
				this.Refresh();
				timerTask.setWhat(TimerTask.eTask.None);
				break;
			}
		}

		private void ButtonLeft_Click(object sender, EventArgs e) {
			Globals.DEBUGMSG(string.Format("FormDescaling leftbutton pressed"));
            // Sends request code 1 through VMCcom.
            getVMCCom().RequestDescaling = BUTTON_1;
		}

		private void ButtonRight_Click(object sender, EventArgs e) {
			Globals.DEBUGMSG(string.Format("FormDescaling rigtbutton pressed"));
			getVMCCom().RequestDescaling = 2;
		}

		private string TRANSLATE(eMsgDescaling i) {
			return Translator.Instance.Translate<eMsgDescaling>(i);
		}

		private string TRANSLATE(eMsgDescalingBtn i) {
			return Translator.Instance.Translate<eMsgDescalingBtn>(i);
		}
		private VMCcom getVMCCom() {
			return Globals.getVMCCom();
		}

		private void ButtonRight_Enter(object sender, EventArgs e) {
			// When the right button gets focus while the left slot holds a valid index, the same
			// code 2 as a right click is requested.
			if (buttonIndex[0] != 0xFF) {
				getVMCCom().RequestDescaling = 2;
			}
		}

		
	}
}
