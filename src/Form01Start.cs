/*
 * Shows the firmware, COM port and screen details, then polls every 250 ms how far the initial
 * parameter request to the machine board has got. Along the way it writes audit events and handles
 * the first-install and uninstall states. The constructor fills the version label and either
 * requests a CPU-only reset or starts the initial parameter request. Form01Start_Shown then either
 * runs the OS license reset or starts the timer. Each tick rebuilds the status label, steps the
 * uninstall phases, reacts to the PROG key, and either keeps the timer running or closes the form
 * with NONE or FORCE_RESTART.
 */
using System;
using System.Drawing;
using System.Management;
using System.Windows.Forms;
using System.IO;


namespace galneTra
{
	public class Form01Start : FormWithReturnCode
	{
		private Timer myTimer;
		private EventHandler myTimerEventHandler;
		/// <summary>
		/// Ticks since the last reset; multiplied by the 250 ms interval it gives elapsed
		/// milliseconds. It is set back to 0 when an install or uninstall step advances.
		/// </summary>
		private int myTimerCounter;
		/// <summary>
		/// Uninstall step: 0 waits for the tank to empty, 1 waits for the uninstall to complete,
		/// and 2 is done. Any other value resets it to 0.
		/// </summary>
		private byte UninstallPhase;

		private int initErrorCode;
		/// <summary>
		/// Latched once the request status has reached 3; the GPU info events are written only
		/// after that.
		/// </summary>
		private bool bIntialParamReachedStatus3;
		private bool bInitEventWritten;
		/// <summary>
		/// Stays 0 until the GPU info events are written. After that it holds their time, and the
		/// form stays open 2 s longer.
		/// </summary>
		private long timeWhenInfoGPUEventWrittenMSec;

		/// <summary>
		/// Set in Shown. From 20 s after this moment the form may close even if the GPU info events
		/// were never written.
		/// </summary>
		private long timeStartedMSec;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Label labelInitStatus;
		private System.Windows.Forms.PictureBox velroTor;

		public Form01Start(int initErrorCodeIN)
		{
			InitializeComponent();
			// On a 1050x1680 screen the form is inset by the padding, and both labels are cut to
			// end 5 px before the form's right edge.
			if (VMCConfig.isScreen_1050x1680())
			{
				this.Left = VMCConfig.SCREEN_1050_PADDING_L;
				this.Width = VMCConfig.getScreenW() - this.Left - VMCConfig.SCREEN_1050_PADDING_R;

				labelVersion.Width = this.Width - labelVersion.Left - 5;
				labelInitStatus.Width = this.Width - labelInitStatus.Left - 5;
			}
			initErrorCode = initErrorCodeIN;

			BackColor = Color.White;

			UninstallPhase = 0;

			labelVersion.Text = VersionInfo.getGPU_FW_Ver_AsString();
			// The COM port is appended only when it is nonzero.
			if (getVMCDataFile().VMCxxx.ComPortNumber != 0)
			{
				labelVersion.Text += " - COM:" + getVMCDataFile().VMCxxx.ComPortNumber.ToString();
			}

			getVMCStatus().InitDefaultSugar();
			// A missing EWF phase 2 flag file is shown as "readOnly: disabled".
			if (!File.Exists(Globals.getDirectories().EWF_FilePhase2))
			{
				labelVersion.Text += " readOnly: disabled";
			}

			labelVersion.Text += "\nScreen: " + VMCConfig.getScreenW().ToString() + "x" + VMCConfig.getScreenH().ToString() + "  GUI:  " + VMCConfig.getGUIW().ToString() + "x" + VMCConfig.getGUIH().ToString();

			labelInitStatus.Text = "";
			this.Refresh();

			// A CPU-only reset is requested whenever isVMCReady() is true; otherwise the initial
			// parameter request is started.
			if (getVMCStatus().isVMCReady() || (getVMCStatus().isVMCReady() && getVMCDataFile().VMCAdv.InstallationFlag != 1))
			{
				// if CPU board is already off, power off GPU power
				getVMCCom().RequestReset = eResetRequest.ONLY_CPU;
			}
			else
			{
				// per inizializzare il bridge sui valori di default
				getVMCCom().requestInitialParameter();
			}

			Globals.DEBUGMSG("Screen resolution: " + VMCConfig.getScreenW().ToString() + " x " + VMCConfig.getScreenH().ToString());
		}

		private void Form01Start_Shown(object sender, System.EventArgs e)
		{

			// A non-null timer means start-up already ran, so a repeated Shown event is ignored.
			if (myTimer != null)
				return;

			Globals.setTopMost(true);

			string resetLicenseStatus = Globals.getDirectories().getOSResetLicenseStatusFileName();
			// While the license reset status file exists, the reset runs and no timer is started,
			// so the form is left showing only this message.
			if (File.Exists(resetLicenseStatus))
			{
				labelInitStatus.Text = "Reset OS License in progress... the machine will be rebooted";
				System.Windows.Forms.Application.DoEvents();

				doResetOSLicense();
				return;
			}

			timeStartedMSec = Globals.getTimeNowMSec();

			myTimer = new Timer();
			myTimer.Enabled = false;
			myTimer.Interval = 250;
			myTimerEventHandler = new EventHandler(myTimerTick);
			myTimer.Tick += myTimerEventHandler;
			myTimer.Enabled = true;

			bIntialParamReachedStatus3 = false;
		}

		private void myTimerTick(object sender, System.EventArgs e)
		{
			myTimerCounter += 1;

			eBtnTastierinoInterno tasti = getVMCStatus().checkTastierinoHW();

			// The status is read here and again after a fresh request; reaching 3 at either point
			// latches bIntialParamReachedStatus3.
			byte statusrequestInitialParameter = getVMCCom().getRequestInitialParameterStatus();
			if (statusrequestInitialParameter >= 3)
			{
				bIntialParamReachedStatus3 = true;
			}

			labelInitStatus.Text = string.Format("Init:{0},{1},{2},{3}", statusrequestInitialParameter, (int)getVMCStatus().VMCstate, getVMCDataFile().VMCAdv.InstallationFlag, initErrorCode);


			if (getVMCStatus().VMCstate == eVMCState.Errore)
			{
				// OFF!!!
				labelInitStatus.Text += " -OFF=" + getVMCStatus().VMCerrorCodeString;
			}

			if (initErrorCode != 0)
			{
				labelInitStatus.Text += "<Critical";
			}

			// The request is repeated on every tick unless the flag is 2, the uninstall value.
			if (getVMCDataFile().VMCAdv.InstallationFlag != 2)
			{
				getVMCCom().requestInitialParameter();  // per inizializzare il bridge sui valori di default
			}


			if (getVMCCom().getRequestInitialParameterStatus() >= 3)
			{
				bIntialParamReachedStatus3 = true;
			}

			if (getVMCCom().getRequestInitialParameterStatus() >= 2)
			{

				labelInitStatus.Text += string.Format("\nNow: {0:dd/MM/yyyy HH:mm}\n", DateTime.Now); // FOR DEBUG!!!!!
				// From status 2 the date and module versions are appended. The combined
				// CPUVersionModules string is preferred, and otherwise each non-empty module
				// version is listed.
				if (getVMCStatus().CPUVersionModules != string.Empty)
				{
					labelInitStatus.Text += getVMCStatus().CPUVersionModules;
				}
				else
				{
					if (getVMCStatus().VersionModuleCPU != "")
						labelInitStatus.Text += "CPU:" + getVMCStatus().VersionModuleCPU + "  ";
					if (getVMCStatus().VersionModulePow != "")
						labelInitStatus.Text += "Pow:" + getVMCStatus().VersionModulePow + "  ";
					if (getVMCStatus().VersionModuleEsp != "")
						labelInitStatus.Text += "Esp:" + getVMCStatus().VersionModuleEsp + "  ";
					if (getVMCStatus().VersionModuleIce != "")
						labelInitStatus.Text += "Ice:" + getVMCStatus().VersionModuleIce + "  ";
				}
			}

			if (getVMCCom().getRequestInitialParameterStatus() == 6)
			{
				labelInitStatus.Text += "\nPlease wait... " + getVMCCom().GetTotSelDisplayName();
			}

			// After 8 ticks (8 × 250 = 2000 ms), InitialCheckStart is written once. The GPU info A
			// and B events follow once status 3 has been seen, and their time is stored. The flags
			// stop both from repeating after the counter is reset.
			if (myTimerCounter * myTimer.Interval >= 2000)
			{
				if (!bInitEventWritten)
				{
					bInitEventWritten = true;
					Globals.DEBUGMSG("Evento InitialCheckStart");
					Globals.getVMCDataAudit().WriteEvent_InitialCheckStart();
				}

				if ((timeWhenInfoGPUEventWrittenMSec == 0) && bIntialParamReachedStatus3)
				{
					timeWhenInfoGPUEventWrittenMSec = Globals.getTimeNowMSec();
					Globals.DEBUGMSG("Evento VMCinfoGpuA + VMCinfoGpuB");
					Globals.getVMCDataAudit().WriteEvent_VMCinfoGpuA();
					Globals.getVMCDataAudit().WriteEvent_VMCinfoGpuB();
				}
			}

			// The uninstall steps run while the flag is 2 or the machine reports UninstallOK.
			if ((getVMCDataFile().VMCAdv.InstallationFlag == 2) || (getVMCStatus().VMCstate == eVMCState.UninstallOK))
			{
				labelInitStatus.Text += "\n*** Uninstall ***";
				switch (UninstallPhase)
				{
					case 0:
						labelInitStatus.Text += "\nPlease open valve to empty the tank and wait...";
						// forzo almeno 4 secondi qui in caso GPU risponda istantaneamente!
						if (myTimerCounter * myTimer.Interval >= 4000 && getVMCStatus().VMCstate == eVMCState.UninstallOK)
						{
							labelInitStatus.Text += "OK";
							if (getVMCStatus().isVMCReady())
							{
								getVMCCom().RequestReset = eResetRequest.ONLY_CPU;
							}

							// Resetting the counter makes step 1's 5000 ms check count from this
							// point. The request is therefore resent on the twentieth tick after
							// this step.
							myTimerCounter = 0;
							getVMCCom().requestInitialParameter();  // per inizializzare il bridge sui valori di default
							UninstallPhase++;
						}
						break;

					case 1:
						if (myTimerCounter * myTimer.Interval == 5000)
						{
							getVMCCom().requestInitialParameter();  // per inizializzare il bridge sui valori di default
						}
						labelInitStatus.Text += "\nWaiting for the uninstall to complete...";
						if (getVMCStatus().VMCstate == eVMCState.UninstallOK)
						{
							labelInitStatus.Text += "OK.\nRestart VMC";
							UninstallPhase++;
							// The flag is saved as 0, so the next power-on starts first
							// installation. It is then set back to 2 in memory only, so this
							// session keeps showing the uninstall text.
							getVMCDataFile().VMCAdv.InstallationFlag = 0;
							getVMCDataFile().save();
							getVMCDataFile().VMCAdv.InstallationFlag = 2;
						}
						break;

					case 2:
						labelInitStatus.Text += "\nUninstall OK. Please close the valve. At the next power-on the first installation will start. Please turn off both CPU and GPU";
						break;

					default:
						labelInitStatus.Text += "ZZZ";
						UninstallPhase = 0;
						break;
				}
			}

			// When first installation completes while the flag is 0, the flag becomes 1 and is
			// saved.
			if (getVMCDataFile().VMCAdv.InstallationFlag == 0 && getVMCStatus().VMCstate == eVMCState.FirstInstallOK)
			{
				getVMCDataFile().VMCAdv.InstallationFlag = 1;
				getVMCDataFile().save();
				myTimerCounter = 0;
			}

			if (getVMCDataFile().VMCAdv.InstallationFlag == 0)
			{
				labelInitStatus.Text += "\n" + TRANSLATE(eMsgSta.FirstInstall);
				labelInitStatus.Text += "\nPress Prog to quit";
				// PROG skips first installation. The flag becomes 1 in memory only and is not
				// saved here.
				if (tasti == eBtnTastierinoInterno.PROG)
				{
					getVMCDataFile().VMCAdv.InstallationFlag = 1;
					myTimerCounter = 0;
					// if CPU board is already off, power off GPU power
					getVMCCom().RequestReset = eResetRequest.ONLY_CPU;
				}
			}

			if (getVMCStatus().VMCstate == eVMCState.FirstInstallOK)
			{
				labelInitStatus.Text += "\nFirst install OK. Restart VMC";
				Globals.DEBUGMSG("First install OK. Restart VMC");
			}

			if (getVMCDataFile().VMCAdv.InstallationFlag == 1 && Directory.Exists(Form00Boot.FolderPenDrive))
			{
				labelInitStatus.Text += "\nPress Prog to check for USB updates";
				// The tick handler is detached before closing, so no further tick can run after
				// FORCE_RESTART is returned.
				if (tasti == eBtnTastierinoInterno.PROG)
				{
					labelInitStatus.Text = "Restarting...";
					this.Refresh();
					myTimer.Enabled = false;
					myTimer.Tick -= myTimerEventHandler;
					closeWithRetCode(eFormRetCode.FORCE_RESTART);
					return;
				}
			}

			// The form stays open while the status is below 7, while the flag is not 1, or while
			// init reported an error. Otherwise it closes with NONE either 20 s after Shown or 2 s
			// after the GPU events, but never while the state is FirstInstallOK. For example, with
			// the events written 3.1 s after Shown, the first tick past 5.1 s closes it.
			if (getVMCCom().getRequestInitialParameterStatus() < 7)
			{
				myTimer.Enabled = true;
			}
			else
			{
				if (getVMCDataFile().VMCAdv.InstallationFlag != 1)
				{
					myTimer.Enabled = true;
				}
				else
				{
					if (initErrorCode != 0)
					{
						myTimer.Enabled = true;
					}
					else
					{
						if (Globals.getTimeNowMSec() > timeStartedMSec + 20000 && getVMCStatus().VMCstate != eVMCState.FirstInstallOK)
						{
							myTimer.Enabled = false;
							closeWithRetCode(eFormRetCode.NONE);
						}
						else if (timeWhenInfoGPUEventWrittenMSec == 0)
						{
							myTimer.Enabled = true;
						}
						else
						{
							if (Globals.getTimeNowMSec() < timeWhenInfoGPUEventWrittenMSec + 2000)
							{
								myTimer.Enabled = true;
							}
							else
							{
								// openform vendita
								if (getVMCStatus().VMCstate == eVMCState.FirstInstallOK)
								{
									myTimer.Enabled = true;
								}
								else
								{
									myTimer.Enabled = false;
									closeWithRetCode(eFormRetCode.NONE);
								}
							}
						}
					}
				}
			}
		}

		private void Form01Start_Click(System.Object sender, System.EventArgs e)
		{
			// 24 ticks × 250 ms = 6000 ms. This affects only the counter-based checks, such as the
			// 2000 ms audit threshold and the uninstall timing.
			myTimerCounter = 24;	// spinge in avanti il controllo di 6 seconds (in maniera da forzare l'apertura della form)
		}

		/// <summary>
		/// Deleting the status file keeps the next start from running the license reset again,
		/// since Form01Start_Shown checks for that file.
		/// </summary>
		private void doResetOSLicense()
		{
			// open (asynchronous)
			Program.executeBatch(Globals.getDirectories().parentRoot + "/normeTo/driver/Software_Protection.bat");

			Globals.doEnableReadOnly();
			File.Delete(Globals.getDirectories().getOSResetLicenseStatusFileName());
			Globals.EWF_RestartOS_StartProcess();
		}

		private string TRANSLATE(eMsgSta i)
		{
			return Globals.getLocale().msg(i);
		}

		private VMCdataFile getVMCDataFile()
		{
			return Globals.getVMCDataFile();
		}

		private VMCstatus getVMCStatus()
		{
			return Globals.getVMCStatus();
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
			this.labelVersion = new System.Windows.Forms.Label();
			this.labelInitStatus = new System.Windows.Forms.Label();
			this.velroTor = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.velroTor)).BeginInit();
			this.SuspendLayout();
			// 
			// labelVersion
			// 
			this.labelVersion.BackColor = System.Drawing.Color.Transparent;
			this.labelVersion.Font = new System.Drawing.Font("Arial Black", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelVersion.Location = new System.Drawing.Point(164, 222);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new System.Drawing.Size(800, 99);
			this.labelVersion.TabIndex = 8;
			this.labelVersion.Text = "Firmware: V1.00\r\nRiga 2\r\nRiga 3";
			this.labelVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInitStatus
			// 
			this.labelInitStatus.BackColor = System.Drawing.Color.Transparent;
			this.labelInitStatus.Font = new System.Drawing.Font("Arial Black", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelInitStatus.Location = new System.Drawing.Point(164, 321);
			this.labelInitStatus.Name = "labelInitStatus";
			this.labelInitStatus.Size = new System.Drawing.Size(800, 192);
			this.labelInitStatus.TabIndex = 9;
			this.labelInitStatus.Text = "Init";
			// 
			// velroTor
			// 
			this.velroTor.Image = Properties.Resources.fendeLor;
			this.velroTor.InitialImage = null;
			this.velroTor.Location = new System.Drawing.Point(159, 583);
			this.velroTor.Name = "velroTor";
			this.velroTor.Size = new System.Drawing.Size(656, 80);
			this.velroTor.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.velroTor.TabIndex = 10;
			this.velroTor.TabStop = false;
			// 
			// Form01Start
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(1050, 768);
			this.ControlBox = false;
			this.Controls.Add(this.velroTor);
			this.Controls.Add(this.labelInitStatus);
			this.Controls.Add(this.labelVersion);
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form01Start";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.Shown += new System.EventHandler(this.Form01Start_Shown);
			this.Click += new System.EventHandler(this.Form01Start_Click);
			((System.ComponentModel.ISupportInitialize)(this.velroTor)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
