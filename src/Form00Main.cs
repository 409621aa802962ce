/*
 * Runs the application's start-up and then a loop that opens one modal form after another,
 * choosing the next from the code the previous one returned. When the form is first shown, a
 * one-shot timer calls runOnce. runOnce loads translations and initialises Globals, then may show
 * the PIN and boot forms until the settings file loads without error. It then cycles through the
 * start, user, descaling and programming forms. Every form goes through priv_doShowForm, which
 * keeps it on the Globals form stack while it is open and turns an exception into FORCE_RESTART.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Management;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Security.Cryptography;
using System.Linq;
using galneTra.Prog;

namespace galneTra
{
	public partial class Form00Main : FormWithReturnCode
	{
		/// <summary>
		/// One-shot timer that moves the blocking start-up sequence out of the Shown event; runOnce
		/// turns it off on its first tick.
		/// </summary>
		private Timer timerRunOnce;

		const string TRANSLATIONS_FILE_NAME = "Translations.json";
		const string RESET_TRANSLATIONS_FILE_NAME = "ResetTranslations.json";
		const string CURRENCIES_FILE_NAME = "Currencies.json";

		private System.ComponentModel.IContainer components;

		public Form00Main()
		{
			InitializeComponent();

			// The JSON files are looked up in the folder of the executing assembly's first module,
			// and the local message folder is placed beside that folder.
			string curDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			Utils.TranslationsFileName = Path.Combine(curDir, TRANSLATIONS_FILE_NAME);
			Utils.ResetTranslationsFileName = Path.Combine(curDir, RESET_TRANSLATIONS_FILE_NAME);
			Utils.CurrenciesFileName = Path.Combine(curDir, CURRENCIES_FILE_NAME);

			Utils.LocalMsgFilePath = Path.Combine(Directory.GetParent(curDir).FullName, "bridaLor");

			Utils.adjustFormSize(this, null, null);
		}

		/// <summary>
		/// Pushes theForm on the Globals form stack for as long as its dialog is open, then pops
		/// it. If ShowDialog or getRetCode throws, a debug audit event is written and FORCE_RESTART
		/// is returned, so the main loop restarts instead of failing. Pass bDisposeForm false for a
		/// form that is kept and shown again, such as the descaling form.
		/// </summary>
		private eFormRetCode priv_doShowForm(FormWithReturnCode theForm, eFormID formID, bool bDisposeForm)
		{
			eFormRetCode retCode = eFormRetCode.NONE;
			Globals.pushForm(theForm, formID);
			try
			{
				theForm.ShowDialog();
				retCode = theForm.getRetCode();
			}
			catch (Exception ex)
			{
				Globals.getVMCDataAudit().WriteEvent_DebugSW(VMCdataAudit.DebugSWcode.ErrorUserForm);
				retCode = eFormRetCode.FORCE_RESTART;
			}

			Globals.popCurrentFormID();
			if (bDisposeForm)
			{
				theForm.Dispose();
			}
			return retCode;
		}

		private eFormRetCode showFormBoot()
		{
			getVMCCom().requestInitialParameter();  // per inizializzare il bridge sui valori di default
			Form00Boot theForm = new Form00Boot();
			return priv_doShowForm(theForm, eFormID.boot, true);
		}

		private eFormRetCode showFormStart(int initErrorCode)
		{
			Form01Start theForm = new Form01Start(initErrorCode);
			return priv_doShowForm(theForm, eFormID.start, true);
		}

		private eFormRetCode showForm38Luce()
		{
			Form38LuceY2 theForm = new Form38LuceY2();
			return priv_doShowForm(theForm, eFormID.user, true);
		}

		private eFormRetCode showPinForm()
		{
			// The PIN form appears only when a nonzero PIN is configured; otherwise NONE lets
			// runOnce go straight on to the boot form.
			if (Globals.getVMCDataFile().VMCAdv.PinCode != 0)
			{
				FormProg00PinCode theForm = new FormProg00PinCode();
				return priv_doShowForm(theForm, eFormID.pinCode, true);
			}
			return eFormRetCode.NONE;
		}

		private eFormRetCode showFormProg(bool bFull)
		{
			eFormRetCode retCode;

			// With bFull false, FormProg01(1) is shown first, and its code is returned unless it
			// is FORCE_SHOW_FORM_PROG, which falls through to FormProg01(0). The main loop here
			// always passes true.
			if (!bFull)
			{
				FormProg01 theForm1 = new FormProg01(1);
				retCode = priv_doShowForm(theForm1, eFormID.prog,true);
				theForm1 = null;
				if (retCode != eFormRetCode.FORCE_SHOW_FORM_PROG)
				{
					return retCode;
				}
			}

			FormProg01 theForm = new FormProg01(0);
			retCode = priv_doShowForm(theForm, eFormID.prog,true);
			theForm = null;

			Globals.DEBUGMSG(string.Format("showFormProg return code {0}", retCode));
			return retCode;
		}

		private eFormRetCode showFormLoadTranslations()
		{
			eFormRetCode retCode = eFormRetCode.NONE;
			using (FormLoadTranslations f = new FormLoadTranslations())
			{
				// Any result other than OK yields FORCE_QUIT, which makes runOnce close this form
				// without starting anything else.
				if(f.ShowDialog() != DialogResult.OK)
				{
					retCode = eFormRetCode.FORCE_QUIT;;
				}
			}

			return retCode;
		}


		private void Form00Main_Shown(object sender, EventArgs e)
		{
			// A non-null data file means the start-up sequence is not started again when Shown
			// fires a second time.
			if (Globals.getVMCDataFile() != null)
				return;

			Globals.pushForm(this, eFormID.main);

			// The 200 ms delay lets this form finish appearing before runOnce blocks inside modal
			// dialogs.
			timerRunOnce = new Timer();
			timerRunOnce.Interval = 200;
			timerRunOnce.Tick += runOnce;
			timerRunOnce.Enabled = true;
		}

		private eFormRetCode showFormDescaling(bool displayFormProg)
		{
			// The descaling form is created once, kept in Globals and never disposed here. It is
			// enabled only while it is shown.
			if (Globals.formDescaling == null)
			{
				Globals.DEBUGMSG("showFormDescaling create form in memory");
				Globals.formDescaling = new FormProg03Descaling();
				if (Globals.formDescaling == null)
				{
					Globals.DEBUGMSG("showFormDescaling unable to create form in memory");
				}
				else
				{
					Globals.DEBUGMSG("showFormDescaling after create form in memory");
				}
			}

			Globals.formDescaling.Enable();
			Globals.DEBUGMSG("showFormDescaling executing form");
			eFormRetCode retCode = priv_doShowForm(Globals.formDescaling, eFormID.descaling, false);
			Globals.DEBUGMSG(string.Format("showFormDescaling return code {0}", retCode));
			Globals.formDescaling.Disable();

			// The descaling form's own return code is only logged. The result depends on
			// displayFormProg alone: true goes back to the programming form, and false returns
			// NONE, which reopens the user form.
			retCode = (displayFormProg) ? eFormRetCode.FORCE_SHOW_FORM_PROG : eFormRetCode.NONE;

			return retCode;
		}

		private void runOnce(object sender, EventArgs e)
		{
			// Disabled first so the timer cannot fire again while this handler waits in modal
			// dialogs.
			timerRunOnce.Enabled = false;

			DateChange.SetTimeZoneInfo(0);
			Form00Boot.buttonSetRunOnceStatic(VersionInfo.get_OS_Version());

			if (showFormLoadTranslations() == eFormRetCode.FORCE_QUIT)
			{
				closeWithRetCode(eFormRetCode.NONE);
				return;
			}

			int initErrorCode = Globals.init();
			string flag = Globals.getDirectories().EWF_FilePhase1;

			// The EWF phase 1 flag file records that EWF preparation has run, so later starts skip
			// it.
			if (!File.Exists(flag))
			{
				Form00Boot.EWF_Prepare_StartProcess(VersionInfo.get_OS_Version());

				FileStream file = File.Create(flag);
				file.Close();
			}

			// The boot path runs when USB updates are found or init reported an error. The loop
			// repeats, with a message box each time, while the settings file reports a load error.
			// It stops only when the file loads cleanly or a form asks to quit or restart.
			bool bRetry = true;
			while (bRetry)
			{
				if ((Form00Boot.CheckUSBForUpdates() != 0) || (initErrorCode != 0))
				{
					if (eFormRetCode.FORCE_QUIT == showPinForm())
					{
						closeWithRetCode(eFormRetCode.NONE);
						return;
					}

					switch (showFormBoot())
					{
						case eFormRetCode.FORCE_QUIT:
							closeWithRetCode(eFormRetCode.NONE);
							return;

						case eFormRetCode.FORCE_RESTART:
							Globals.RestartBoot();
							closeWithRetCode(eFormRetCode.NONE);
							Application.Exit();
							return;
					}

					Globals.getMotherboardInfo();
				}
				if (Globals.getVMCDataFile().getLastLoadErrorCode() != 0)
				{
					MessageBox.Show("VMC settings file (.da2) is missing or corrupted. Please insert an USB with a proper VMC settings file. [" + Globals.getVMCDataFile().getLastLoadErrorCode().ToString() + "]", "Critical Error");
				}
				else
				{
					break;
				}
			}

			Utils.InstallCustomFontsFromGUI(Globals.getDirectories().GUIdirPath + "/web/Fonts");

			Globals.getVMCDataAudit().scanEventsForFreevendStart();

			// Installation flag 1 stops the start form from entering first installation.
			if (Globals.getVMCDataFile().VMCGen.FileVersion < 2)
			{
				Globals.getVMCDataFile().VMCAdv.InstallationFlag = 1; // skip first install
			}

			if (Globals.getVMCDataFile().VMCGen.getVMCType() == eVMCType.PasabanconotaNoFiscal)
			{
				Globals.getVMCDataFile().VMCAdv.InstallationFlag = 1;
			}

			eFormRetCode retCode = eFormRetCode.NONE;
			bool bExit = false;

			// Only the first NONE shows the start form; every later NONE shows the user form. For
			// example, start returns NONE, then the user form returns FORCE_SHOW_DESCALING, then
			// descaling returns NONE, and the user form opens again.
			bool bFirstLoop = true;
			do
			{
				// Lets pending window messages be processed between two modal dialogs.
				Application.DoEvents();
				switch (retCode)
				{
					case eFormRetCode.NONE:
						if (bFirstLoop)
						{
							bFirstLoop = false;
							retCode = showFormStart(initErrorCode);
						}
						else
						{
							retCode = showForm38Luce();
							Globals.DEBUGMSG(string.Format("showForm38Luce retCode={0}", retCode));
						}
						break;

					case eFormRetCode.FORCE_QUIT:
						bExit = true; // exit from Form
						break;

					case eFormRetCode.FORCE_RESTART:
						Globals.RestartBoot();
						bExit = true;
						break;

					case eFormRetCode.FORCE_SHOW_DESCALING:
						retCode = showFormDescaling(false);
						break;

					case eFormRetCode.FORCE_SHOW_DESCALING_FROM_PROG:
						retCode = showFormDescaling(true);
						break;

					case eFormRetCode.FORCE_SHOW_FORM_PROG:
						retCode = showFormProg(true);
						Globals.DEBUGMSG(string.Format("MainLoop showFormProg return code {0}", retCode));
						break;

				}
			} while (!bExit);

			closeWithRetCode(eFormRetCode.NONE);
			Application.Exit();
		}

		private VMCcom getVMCCom()
		{
			return Globals.getVMCCom();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// Form00Main
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.ClientSize = new System.Drawing.Size(1024, 768);
			this.ControlBox = false;
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form00Main";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.Shown += new System.EventHandler(this.Form00Main_Shown);
			this.ResumeLayout(false);
		}
	}
}
