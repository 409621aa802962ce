using System;
using System.Windows.Forms;

namespace galneTra.Prog
{
	/// <summary>
	/// Asks the PIN code (VMCAdv.PinCode) before the Boot screen. Right PIN: NONE (go on);
	/// after MAX_ATTEMPTS wrong PINs: FORCE_QUIT (the program quits and must be restarted).
	/// </summary>
	public partial class FormProg00PinCode : FormWithReturnCode
	{
		const int MAX_ATTEMPTS = 3;
		const int CLOSE_DELAY_MSEC = 3000;

		private int attempts = 0;

		public FormProg00PinCode()
		{
			InitializeComponent();

			TopMost = Globals.isTopMost();

			lbTitle.Text = TRANSLATE(eMsgProg.PinCodePleaseEnterPinCode);
			btnEnter.Text = TRANSLATE(eMsgProg.PinCodeEnter);
			lbMessage.Text = "";
		}

		private void btnEnter_Click(object sender, EventArgs e)
		{
			int pin;
			// Text that does not parse, including empty text, counts as a wrong attempt.
			if (int.TryParse(tbPinCode.Text, out pin) && (pin == Globals.getVMCDataFile().VMCAdv.PinCode))
			{
				lbMessage.Text = TRANSLATE(eMsgProg.PinCodeOK);
				// Repaints so the OK message shows before the form closes.
				Refresh();
				closeWithRetCode(eFormRetCode.NONE);
				return;
			}

			tbPinCode.Text = "";
			attempts++;
			if (attempts < MAX_ATTEMPTS)
			{
				lbMessage.Text = TRANSLATE(eMsgProg.PinCodeWrong);
				tbPinCode.Focus();
				return;
			}

			// troppi tentativi: si esce dal programma dopo aver mostrato il messaggio
			lbMessage.Text = TRANSLATE(eMsgProg.PinCodeWrongRestart);
			// Input is disabled so no attempt counts after the limit. The form closes
			// CLOSE_DELAY_MSEC (3 s) later, so the message can be read.
			tbPinCode.Enabled = false;
			btnEnter.Enabled = false;
			setRetCode(eFormRetCode.FORCE_QUIT);
			timerClose.Interval = CLOSE_DELAY_MSEC;
			timerClose.Enabled = true;
		}

		private void timerClose_Tick(object sender, EventArgs e)
		{
			// Stopped first so Close runs only once.
			timerClose.Enabled = false;
			Close();
		}

		private string TRANSLATE(eMsgProg i)
		{
			return Translator.Instance.Translate<eMsgProg>(i);
		}
	}
}
