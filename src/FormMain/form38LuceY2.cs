/*
 * Drives the vending machine's customer screen: a full-screen WebBrowser shows the HTML pages, and
 * native controls sit on top of it for status, credit, big messages, the no-change warning, the
 * sugar bar, the progress bar and a PIN pad. onVMCComIdle is the periodic driver. Each call checks
 * the exit requests and the pending timers, dispatches the keypad task held in timerTask, and then
 * runs FormHandler, the screen state machine keyed on FormStatus. After that it rebuilds the
 * status line and handles auto-restart, availability refresh and the web updater.
 * webBrowser1_Navigating turns page navigations into selection requests that go through the shared
 * VMCstatus and VMCcom objects. The SetFormXX methods are the only way the screen state changes:
 * each one sets FormStatus, restamps DateTimeFormStart and TimerForm, and then loads its page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using galneTra.CustomControls;

namespace galneTra
{
	/// <summary>
	/// Closes itself through closeWithRetCode, and the return code chooses the next form (restart,
	/// programming, descaling and so on). Almost every value it reads and writes lives in the
	/// Globals singletons, not in this form.
	/// </summary>
	public class Form38LuceY2 : FormWithReturnCode
	{
		/// <summary>
		/// Records which keypad-started side task is running, a step counter the task uses as its
		/// own state index, and the millisecond time the task was started.
		/// </summary>
		class TimerTask
		{
			public enum eTask 
			{ 
				none, 
				showBagBoxPanel, 
				freevendMode, 
				showDataAudit 
			};
			eTask whatToDo;
			int counter;
			/// <summary>
			/// Set from Globals.getTimeNowMSec in setWhat. The simple data-audit display measures
			/// its 10 s timeout from this value.
			/// </summary>
			long timeStarted;

			public TimerTask()
			{
				setWhat(eTask.none);
			}
			/// <summary>
			/// Switching task always zeroes the counter and restamps the start time, so every task
			/// begins at step 0. Without this, a new data-audit request could resume in the middle
			/// of the previous sequence.
			/// </summary>
			public void setWhat(eTask what)
			{
				this.whatToDo = what;
				this.counter = 0;

				this.timeStarted = Globals.getTimeNowMSec();
			}
			public void incCounter() { this.counter++; }
			public void setCounter(int i) { this.counter = i; }
			public void zeroCounter() { this.counter = 0; }
			public eTask what() { return this.whatToDo; }
			public int getCounter() { return this.counter; }
			public long getTimeStarted() { return this.timeStarted; }
		}
		/// <summary>
		/// Owned by onVMCComIdle, which reads the hardware keypad once per tick and passes the key
		/// only to the handler of the task that is active now.
		/// </summary>
		TimerTask timerTask = new TimerTask();
		/// <summary>
		/// Gate inside onVMCComIdle: when false, only the blocks before the gate run (exit
		/// handling, descaling, sugar timers, confirm-page wait, TMON reload). It is cleared during
		/// the web updater install and before a forced restart.
		/// </summary>
		private bool myTimerEnabled;
		/// <summary>
		/// Counts idle ticks since the last SetFormXX or standby navigation and wraps to 0 at
		/// int.MaxValue. It throttles the progress bar (every 4th tick) and delays person-sensor
		/// menu loading until more than 20 ticks have passed.
		/// </summary>
		int TimerForm;
		/// <summary>
		/// Rebuilt on every tick by onVMCComIdle and then pushed to labelStatus. EnablePresel also
		/// appends it to the preselection message.
		/// </summary>
		string StatusString = string.Empty;
		string OldStatusString = string.Empty;
		bool isFirstLoadForm01 = true;
		/// <summary>
		/// Screen state read by FormHandler: 0 means not yet set up, 1 menu or standby, 4 drink in
		/// progress, 10 end page while the cup is still detected, 20 out of order, 30 bag-box
		/// panel. FormHandler has no case for 30.
		/// </summary>
		public int FormStatus;
		/// <summary>
		/// Last XtraStatus seen in the menu state. It starts at 0xff and is set back to it on
		/// ComError, so the next ready tick whose XtraStatus differs reloads the menu page.
		/// </summary>
		byte xtraStatus = 0xff;
		WebBrowserNavigatingEventHandler Webbrowser_Navigating_Event;
		Uri uri_old;
		private System.Windows.Forms.Label labelDebug;
		private System.Windows.Forms.Label labelDA;
		private System.Windows.Forms.Button buttonResetDA;
		DateTime timeToHideBigLabelmessage = DateTime.Now;
		/// <summary>
		/// Last URL accepted by webBrowser1_Navigating. A repeated URL is ignored, and the
		/// confirm-page wait aborts once this no longer contains "pageConfirm".
		/// </summary>
		string myUrl_old = "";
		const byte LanguageNum_default = 1;
		/// <summary>
		/// Passed to Utils.ComposeUrlParam on every menu, standby and not-available page load.
		/// </summary>
		byte LanguageNum = LanguageNum_default;
		/// <summary>
		/// Raised by the sugar +/- clicks. While it is set, onVMCComIdle adds 4 to
		/// sugarChangedCounter per tick; once counter*100 reaches 36000 (counter 360, i.e. 90 ticks
		/// after the last click) the sugar level goes back to the default.
		/// </summary>
		public bool sugarChangedFlag;
		public int sugarChangedCounter;

		/// <summary>
		/// The order matters. The form registers itself, builds the designer controls, sizes itself
		/// and the browser to the screen, hooks the navigation handlers, builds the overlays, asks
		/// the CPU for its initial parameters, and only then enables the idle work and starts the
		/// API thread.
		/// </summary>
		public Form38LuceY2()
		{
            // Done before InitializeComponent, so the global reference exists for the rest of
            // construction.
            Globals.form38LuceY2 = this;    // Assegnazione di se stesso

			InitializeComponent();

			// Layout is suspended while the form and browser sizes change, so it is computed once
			// at ResumeLayout(true).
			this.SuspendLayout();

			this.TopMost = Globals.isTopMost();
			this.Width = VMCConfig.getScreenW();
			this.Height = VMCConfig.getScreenH();

			webBrowser1.Left = 0;
			webBrowser1.Top = 0;
			webBrowser1.Width = this.Width;
			webBrowser1.Height = this.Height;
			// The designer also sets this; errors from page scripts are not shown as dialogs on
			// the kiosk screen.
			webBrowser1.ScriptErrorsSuppressed = true;

			Webbrowser_Navigating_Event = new WebBrowserNavigatingEventHandler(webBrowser1_Navigating);
			// The handler is kept in a field and attached here, not in the designer. All
			// page-driven selection logic runs through it.
			webBrowser1.Navigating += Webbrowser_Navigating_Event;

			// Every request to open a new window is cancelled in webBrowser1_NewWindow, so pages
			// stay inside this form.
			webBrowser1.NewWindow += new System.ComponentModel.CancelEventHandler(this.webBrowser1_NewWindow);

			this.ResumeLayout(true);

			Utils.showMouse(false);

			AddmyProgressbar();
			AddmySugarbar();

			getVMCDataFile().GenerateJsFileWithSelInfo();

			// The designer's restart button and COM combo box are taken off the form and disposed.
			// Restart is still reached by calling buttonRestart_Click from code.
			this.Controls.Remove(buttonRestart); buttonRestart.Dispose();
			this.Controls.Remove(comboBoxComNum); comboBoxComNum.Dispose();

			// The three setup calls read pageMenu.js from the GUI folder with File.ReadAllText,
			// which throws if that file is missing, so construction needs the GUI to be installed.
			labCredit_setup();
			LabNoRest_setup();
			labBigMessage_setup();

			// The debug label exists only when DisplayDebug is 1, and onVMCComIdle writes to it
			// only under the same test.
			if (getVMCDataFile().VMCxxx.DisplayDebug == 1)
			{
				labelDebug = new System.Windows.Forms.Label();
				labelDebug.BackColor = Color.LightGray;
				labelDebug.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
				labelDebug.ForeColor = Color.Red;
				labelDebug.Location = new System.Drawing.Point(50, 450);
				labelDebug.Size = new System.Drawing.Size(900, 100);
				labelDebug.Name = "labelDebug";
				labelDebug.Visible = true;
				this.Controls.Add(this.labelDebug);
				labelDebug.BringToFront();
			}

			buttonRSS.Visible = false;

			labBingo.Height = 70;
			labBingo.Width = 640;
			// Centres the bingo label horizontally and puts it one third of the way down. With an
			// 800x600 client area: Left=(800-640)/2=80, Top=(600-70)/3=176.
			labBingo.Left = (this.ClientSize.Width - labBingo.Width) / 2;
			labBingo.Top = (this.ClientSize.Height - labBingo.Height) / 3;

			// Issued before the idle work is enabled, so the first ticks already have a parameter
			// request pending.
			getVMCCom().requestInitialParameter();

			// Enabled last, after every overlay control exists, because the idle path touches most
			// of them.
			this.myTimerEnabled = true;
			Globals.calvivelAPI.ThreadStart();
		}

		//+++++++++++++++++++++++++++++++++++++++++++++++
		// priv_: HANDLE BUTTONS PRESSED - SYNCH WITH CPU
		private void priv_onBtnFREEVENDPressed()
		{
			// When the pen-drive folder exists, the FREEVEND key restarts the application instead
			// of entering bag-box or free-vend mode.
			if (System.IO.Directory.Exists(Form00Boot.FolderPenDrive))
			{
				buttonRestart_Click(null, null);
				return;
			}

			//BAG_BOX-----------------------------------------------
			if (getVMCDataFile().hasBagBoxes() == true)
			{
				// The bag-box buttons are built once per form instance. Later presses only switch
				// the task back to the panel handler.
				if (this.BB_panel_creato == false)
				{
					this.BB_CreateButtons();
				}
				// From now on the keypad keys go to BB_status_handler, not to the idle-state key
				// checks, so PROG no longer opens programming.
				this.timerTask.setWhat(TimerTask.eTask.showBagBoxPanel);
				return;
			}

			//FREEVEND----------------------------------------------
			getVMCStatus().FreeVend_Enable();
			this.timerTask.setWhat(TimerTask.eTask.freevendMode);
		}

		private void priv_onBtnTOTCOUNTPressed()
		{
			// Starts the data-audit display at step 0;
			// priv_handleShowDataAuditStatus_LuceX2_Display5_7 runs on each tick after this.
			this.timerTask.setWhat(TimerTask.eTask.showDataAudit);
		}
		private void priv_HandleFreeVendMode(eBtnTastierinoInterno tastierinoHW_BtnPressed)
		{
			// In free-vend mode only the FREEVEND key does anything; it leaves the mode.
			if (tastierinoHW_BtnPressed == eBtnTastierinoInterno.FREEVEND)
			{
				this.disableFreeVendMode();
			}
		}
		private void disableFreeVendMode()
		{
			// Guarded on the task, so FreeVend_Disable runs only when this form enabled free vend.
			// ComError calls this on every tick, and the guard turns those calls into no-ops after
			// the first one.
			if (this.timerTask.what() == TimerTask.eTask.freevendMode)
			{
				getVMCStatus().FreeVend_Disable();
				this.timerTask.setWhat(TimerTask.eTask.none);
			}
		}
		private string getMessaggioAttesaTemperatura()
		{
			//	m_message, "3/80", "5/80", "28/80" 
			byte targetTempSol = getVMCDataFile().VMCAdv.TemperatureSoluble;
			byte targetTempEsp = getVMCDataFile().VMCAdv.TemperatureEspresso;
			byte targetTempCold = getVMCDataFile().VMCAdv.TemperatureCold;
			byte curretTempSol = getVMCStatus().temperatureSol;
			byte curretTempEsp = getVMCStatus().temperatureEsp;
			byte curretTempCold = getVMCStatus().temperatureIce;

			string str_Sol = string.Format("{0}/{1}°C", curretTempSol, targetTempSol);
			string str_Esp = string.Format("{0}/{1}°C", curretTempEsp, targetTempEsp);
			string str_Cold = string.Format("{0}/{1}°C", curretTempCold, targetTempCold);

			string message = "Tsol=" + str_Sol;
			if (getVMCDataFile().VMCGen.getVMCType() != eVMCType.LF)
			{
				message += ", Tesp=" + str_Esp;
			}
			if (getVMCDataFile().isThereSel_Cold)
			{
				message += ", Tice=" + str_Cold;
			}
			return message;
		}
		//+++++++++++++++++++++++++++++++++++++++++++++++
		// Callback: VMC COM Idle
		public void onVMCComIdle(Object sender, System.EventArgs e)
		{
			//---------------------------
			// FATAL BLOCKING CONDITIONS
			if (this.getRetCode() != eFormRetCode.NONE)
			{
				// Once any return code is set, the form closes once (closeRun stops a second
				// close) and every later tick returns here before doing anything else.
				if (!this.closeRun)
				{
					this.closeRun = true;
					this.closeWithRetCode(this.getRetCode());
				}
				return;
			}
			if (this.enableDescalingDialog == true)
			{
				// Set by DescalingStartDialog. The flag is cleared before closing, so the
				// descaling close happens once, from the idle tick rather than from the caller.
				this.enableDescalingDialog = false;
				this.closeWithRetCode(eFormRetCode.FORCE_SHOW_DESCALING);
				return;
			}

			// webBrowser1_Navigating stamps this time when pageSelNotAvailable.html loads and
			// zeroes it for any other page. A value over 5000 ms returns the screen to the menu,
			// so the not-available page lasts about 5 s.
			if (this.timeFirstEnteredPageSelNotAvailMSec > 0 &&
				Globals.getTimeNowMSec() - this.timeFirstEnteredPageSelNotAvailMSec > 5000)
			{
				this.timeFirstEnteredPageSelNotAvailMSec = 0;
				this.SetForm01();
			}


			//---------------------------
			if (this.timeToResetSugarBarLevel > 0 &&
				Globals.getTimeNowMSec() >= this.timeToResetSugarBarLevel &&
				getVMCStatus().VMCstate == eVMCState.Disponibile)
			{
				// Armed 30 s ahead by the drink state in FormHandler. The reset waits for the
				// Disponibile state, so a machine that is still busy keeps the customer's sugar
				// choice until it is free.
				this.timeToResetSugarBarLevel = 0;
				getVMCStatus().DeltaSug = getVMCStatus().DeltaSugDefault;
				this.updateWebBroswerSugarBarLevel();
			}
			//---------------------------
			if (this.timeToUpdateSugarBarLevel > 0 &&
				 Globals.getTimeNowMSec() >= this.timeToUpdateSugarBarLevel)
			{
				// Navigation arms this 100 ms ahead, so the sugar level is pushed to the page
				// shortly after each navigation. Zero means nothing is pending.
				this.timeToUpdateSugarBarLevel = 0;
				this.updateWebBroswerSugarBarLevel();
			}

			//---------------------------
			if (this.isPageConfirmRequestFlag)
			{
				// The confirm-page wait is set by webBrowser1_Navigating. If the CPU starts
				// warming up or preparing, the wait ends and the drink screen opens; SetForm04
				// re-enables navigation itself before it loads the selection page.
				if (getVMCStatus().VMCstate == eVMCState.SelWarmupInProgress ||
					getVMCStatus().VMCstate == eVMCState.PreparazioneBevanda)
				{
					this.timeisWaitingForCreditMsec = 0;
					this.isPageConfirmRequestFlag = false;
					this.enableWebNav(false, "7779");
					this.SetForm04();
					return;
				}
				else
				{
					// The first tick of the wait only stamps the start time, so the timeout counts
					// from when the idle loop first saw the flag.
					if (this.timeisWaitingForCreditMsec == 0)
					{
						this.timeisWaitingForCreditMsec = Globals.getTimeNowMSec();
					}
					else
					{
						// Aborts when more than 60000 ms have passed or the browser has moved to a
						// URL without "pageConfirm". Example: confirm page seen at t, still there
						// at t+60001 ms, so the selection is ended and the menu is reloaded.
						if (Globals.getTimeNowMSec() - this.timeisWaitingForCreditMsec > 60000 ||
							this.myUrl_old.Contains("pageConfirm") == false)
						{
							Globals.DEBUGMSG("Aborting selection => PageConfirm timed out");
							this.timeisWaitingForCreditMsec = 0;
							this.isPageConfirmRequestFlag = false;
							getVMCStatus().EndSelection(false);
							getVMCCom().ComStatus = 0;
							this.enableWebNav(false, "1001");
							this.SetForm01();
							this.enableWebNav(true, "0110");
							return;
						}
					}
				}
			}
			//---------------------------
			if (getVMCCom().bNeedReloadFromTMON && getVMCStatus().VMCstate != eVMCState.DataAuditInProgress &&
				getVMCStatus().VMCstate != eVMCState.PreparazioneBevanda)
			{
				// The reload request is turned into an initial-parameter request only outside data
				// audit and drink preparation. Otherwise the flag stays set and is retried on a
				// later tick.
				getVMCCom().bNeedReloadFromTMON = false;
				getVMCCom().bRequestInitialParameter = 1;
			}
			//---------------------------
			if (this.myTimerEnabled == false) return;

			// Everything below needs myTimerEnabled. TimerForm wraps to 0 instead of overflowing
			// after int.MaxValue ticks.
			if (TimerForm != int.MaxValue) TimerForm++;
			else TimerForm = 0;

			VMCstatus vmcStatus = getVMCStatus();

			if (vmcStatus.VMCstate != this.lastVMCStatus)
			{
				this.lastVMCStatus = vmcStatus.VMCstate;
			}
			//-----------------------------------------
			eBtnTastierinoInterno tastierinoHW_BtnPressed = vmcStatus.checkTastierinoHW();

			//-----------------------------------------
			if (getVMCStatus().isSelectionRequestToCPU())
			{
				// While a selection request to the CPU is pending, two ComStatus values abort it:
				// the selection is ended, ComStatus is zeroed and the menu is reloaded with
				// navigation turned off during the reload.
				if (getVMCCom().ComStatus == 100)
				{
					Globals.DEBUGMSG("COM ERROR! Aborting selection");
					getVMCStatus().EndSelection(false);
					getVMCCom().ComStatus = 0;
					enableWebNav(false, "556");
					SetForm01();
					enableWebNav(true, "557");
					return;
				}
				if (getVMCCom().ComStatus == 6)
				{
					Globals.DEBUGMSG("Aborting selection => ComStatus == VMCcom.ComStatusSelRequestCheckKO");
					getVMCStatus().EndSelection(false);
					getVMCCom().ComStatus = 0;
					enableWebNav(false, "571");
					SetForm01();
					enableWebNav(true, "573");
					return;
				}
				if (getVMCStatus().SelPriceCPUreceived == true)
				{
					// The price-received flag is consumed on every pass, but the price is shown
					// (for 2 s) only in ExecutivePriceHolding payment mode.
					getVMCStatus().SelPriceCPUreceived = false;
					if (getVMCDataFile().VMCPay.paymentMode == eVMCPaymentMode.ExecutivePriceHolding)
					{
						labBigMessage_setText(TRANSLATE(eMsgUsr.Price, getVMCDataFile().GetMoneyWithDecimalString(getVMCStatus().SelPriceCPU)), 2000);
					}
				}
			}
			//-----------------------------------------
			if (Globals.GUIPar_changed == false)
			{
				// GUI parameters are written once, until something clears GUIPar_changed.
				// LoadHtmlMenuPage has the same block with PageMenuTimeout 90, so whichever of the
				// two runs first decides that value.
				if (Globals.NTDevice)
				{
					Globals.setGUIParameter("VisualMainPage", 1);
					Globals.setGUIParameter("PageMenuTimeout", 97);
					Globals.GUIPar_changed = true;
				}
				Globals.setGUIParameter("SugarLevelDef", vmcStatus.DeltaSugDefault);
				Globals.GUIPar_changed = true;
			}
            //-----------------------------------------
            FormHandler();
			//-----------------------------------------
			if (vmcStatus.ForceRestartF == true)
			{
				// Two-step forced restart. Step 0 asks for a CPU-only reset and stamps the time.
				// Step 1 waits until the Seconds part of the elapsed span reaches 12, then cancels
				// the initial-parameter request and closes with FORCE_RESTART. The WaitReboot
				// state and the OH.txt logic below set ForceRestartF.
				switch (vmcStatus.ForceRestartS)
				{
					case 0:
						vmcStatus.ForceRestartS++;
						getVMCCom().RequestReset = eResetRequest.ONLY_CPU;
						vmcStatus.dt = DateTime.Now;
						break;
					case 1:
						TimeSpan workingTime = DateTime.Now - vmcStatus.dt;
						if (workingTime.Seconds >= 12)
						{
							vmcStatus.ForceRestartS = 0;
							getVMCCom().bRequestInitialParameter = 0;
							this.closeWithRetCode(eFormRetCode.FORCE_RESTART);
						}
						break;
				}
			}

			//----------------------------
			switch (timerTask.what())
			{
				// With no side task active, PROG leaves for the programming form, and FREEVEND and
				// TOTCOUNT start their tasks. Inside a task the keys mean something else: PROG and
				// TOTCOUNT start a refill on the bag-box panel, and TOTCOUNT closes the audit
				// display.
				case TimerTask.eTask.none:
					if (tastierinoHW_BtnPressed == eBtnTastierinoInterno.PROG)
					{
						this.closeWithRetCode(eFormRetCode.FORCE_SHOW_FORM_PROG);
						return;
					}
					if (tastierinoHW_BtnPressed == eBtnTastierinoInterno.FREEVEND)
					{
						this.priv_onBtnFREEVENDPressed();
					}
					else if (tastierinoHW_BtnPressed == eBtnTastierinoInterno.TOTCOUNT)
					{
						this.priv_onBtnTOTCOUNTPressed();
					}
					break;
				case TimerTask.eTask.showBagBoxPanel:
					BB_status_handler(tastierinoHW_BtnPressed);
					break;
				case TimerTask.eTask.freevendMode:
					this.priv_HandleFreeVendMode(tastierinoHW_BtnPressed);
					break;
				case TimerTask.eTask.showDataAudit:
					this.priv_handleShowDataAuditStatus_LuceX2_Display5_7(tastierinoHW_BtnPressed); 
					break;
			}
			//----------------------------
			DoorOpenMagnet_Gestione();
			//----------------------------

			if (vmcStatus.IsBingoSelection() == true)
			{
				// The bingo text depends on BingoMode: 0 gives the first message, any other value
				// the second. The label is cleared and hidden whenever no bingo selection is
				// active.
				if (this.getVMCDataFile().VMCAdv.BingoMode == 0)
					this.labBingo.Text = TRANSLATE(eMsgUsr.BingoMode1Message);
				else
					this.labBingo.Text = TRANSLATE(eMsgUsr.BingoMode2Message);

				this.labBingo.Visible = true;
			}
			else
			{
				this.labBingo.Text = string.Empty;
				this.labBingo.Visible = false;
			}

			//------------------------------
			if (vmcStatus.PaymentSystemMsg != "" && this.FormStatus <= 3)
			{
				string _priv_str = "";
				// A 32-character message is split into two 16-character lines with "\r". Other
				// lengths are shown as they are. Example: "ABCDEFGHIJKLMNOP0123456789ABCDEF"
				// becomes "ABCDEFGHIJKLMNOP\r0123456789ABCDEF".
				if (vmcStatus.PaymentSystemMsg.Length != 32)
				{
					_priv_str = vmcStatus.PaymentSystemMsg;
				}
				else
				{
					_priv_str = vmcStatus.PaymentSystemMsg.Substring(0,16) + "\r" + vmcStatus.PaymentSystemMsg.Substring(16, 16);
				}

				vmcStatus.PaymentSystemMsg = "";
				labBigMessage_setText(_priv_str, 5000);
				return;
			}
			else
			{
				// Runs on every tick with no payment message, so an expired big message is hidden
				// and a newly set one appears.
				labBigMessage_check();
			}

			//-----------------------------

			this.StatusString = string.Empty;
			// Decides whether labelStatus is shown. Any warning below or any state other than
			// Disponibile sets it. It is forced off on the drink and end screens (4, 10, 11) and
			// forced on during InitialCheck.
			bool BStatus = false;

			eMsgSta msg = vmcStatus.GetVMCStatusMessage();
			byte dayIndex;

			switch (vmcStatus.VMCstate)
			{
				case eVMCState.ComError:
					this.StatusString = TRANSLATE(msg);
					// A communication error also resets xtraStatus, so the menu page reloads once
					// the machine is ready again, and it leaves free-vend mode if this form had
					// entered it.
					this.xtraStatus = 0xff;
					this.disableFreeVendMode();
					break;

				case eVMCState.PreparazioneBevanda:
				case eVMCState.RicaricaAcqua:
				case eVMCState.Programmazione:

				case eVMCState.Disponibile:
					this.StatusString = string.Empty;
					break;

				case eVMCState.InitialCheck:
				case eVMCState.AttesaTemperatura:
					string VMCNotReady1 = TRANSLATE(eMsgUsr.SelNotAvailable_VendingMachineNotReady);
					// StatusString was emptied just before the switch, so this branch produces
					// "<not-ready text>, <temperature text>", for example "…, Tsol=60/80°C".
					if (this.StatusString == string.Empty)
					{
						this.StatusString = string.Format("{0}, {1}", VMCNotReady1, getMessaggioAttesaTemperatura());
					}
					else if (!this.StatusString.Contains(VMCNotReady1))
					{
						this.OldStatusString = this.StatusString;
						this.StatusString = string.Format("{0}, {1}, {2}", VMCNotReady1, this.OldStatusString, getMessaggioAttesaTemperatura());
					}
					break;

				case eVMCState.CheckPaymentsInProgress:
				case eVMCState.WaitReboot:
					string MSG = string.Empty;
					// WaitReboot arms the forced-restart sequence at step 0 and prefixes the
					// message with dashes. CheckPaymentsInProgress gets the " - …" form instead.
					if (getVMCStatus().VMCstate == eVMCState.WaitReboot)
					{
						MSG = "--- " + TRANSLATE(msg) + " ---";
						getVMCStatus().ForceRestartS = 0;
						getVMCStatus().ForceRestartF = true;
					}
					else
					{
						MSG = " - " + TRANSLATE(msg) + "...";
					}

					if (string.IsNullOrEmpty(this.StatusString) == true)
					{
						this.StatusString = TRANSLATE(eMsgUsr.SelNotAvailable_VendingMachineNotReady) + " " + MSG;
					}
					else
					{
						this.StatusString = TRANSLATE(eMsgUsr.SelNotAvailable_VendingMachineNotReady) + " " + MSG + ", " + this.StatusString;
					}
					break;

				case eVMCState.Errore:
					this.xtraStatus = 0xff;
					// The error code is appended once. When the locale has an OFF description for
					// it, the description follows in square brackets.
					if (this.StatusString.Contains(vmcStatus.VMCerrorCodeString) == false)
					{
						this.StatusString += vmcStatus.VMCerrorCodeString;
						string OFFdescription = getLocale().getOFFDescription(vmcStatus.VMCerrorCodeString);
						if (OFFdescription != string.Empty)
						{
							this.StatusString += " [" + OFFdescription + "]";
						}
					}
					break;

				case eVMCState.LavaggioAuto:
				case eVMCState.LavaggioSanitario:
				case eVMCState.SelWarmupInProgress:
					// Wash and warm-up messages are set again on every tick for 500 ms, so they
					// stay on screen while the state lasts and disappear soon after it ends.
					labBigMessage_setText(TRANSLATE(msg), 500);
					break;

				case eVMCState.EnergySaving:
					BStatus = true;

					dayIndex = 0;
					// Maps the weekday to the power-schedule arrays with Monday as index 0 and
					// Sunday as 6. Example: Wednesday with on 6:05 and off 22:30 gives " *
					// Ton=6:05 Toff=22:30"; only the minutes are padded to two digits.
					switch (System.DateTime.Now.DayOfWeek)
					{
						case DayOfWeek.Tuesday: dayIndex = 1; break;
						case DayOfWeek.Wednesday: dayIndex = 2; break;
						case DayOfWeek.Thursday: dayIndex = 3; break;
						case DayOfWeek.Friday: dayIndex = 4; break;
						case DayOfWeek.Saturday: dayIndex = 5; break;
						case DayOfWeek.Sunday: dayIndex = 6; break;
						default: dayIndex = 0; break;
					}
					this.StatusString = string.Format(" * Ton={0}:{1} Toff={2}:{3}",
						getVMCDataFile().VMCPwr.VMC_OnHour[dayIndex],
						getVMCDataFile().VMCPwr.VMC_OnMinute[dayIndex].ToString().PadLeft(2, '0'),
						getVMCDataFile().VMCPwr.VMC_OffHour[dayIndex],
						getVMCDataFile().VMCPwr.VMC_OffMinute[dayIndex].ToString().PadLeft(2, '0')
						);
					break;

				case eVMCState.LavaggioManualeMixer:
				case eVMCState.DataAuditInProgress:
				case eVMCState.DescalingInProgress:
					break;
			}
			//-----------------------------------------

			if (getVMCDataFile().VMCxxx.DisplayDebug == 1)
			{
				string s1 = "";
				s1 += "S=" + vmcStatus.VMCstate.ToString();
				s1 += " -ECode:" + vmcStatus.VMCerrorCodeString;
				s1 += " -GE:" + vmcStatus.GroupEspressCodeString;
				s1 += " -GT:" + vmcStatus.TeaBagState.ToString();
				s1 += " -GC:" + vmcStatus.CoverState.ToString();
				s1 += " -SenCup:" + vmcStatus.Sensor1.ToString();
				s1 += " -SenPer:" + vmcStatus.Sensor2.ToString();
				s1 += " -SenCov:" + vmcStatus.Sensor3.ToString();  
				s1 += " -SenT:" + vmcStatus.Sensor4.ToString(); 
				s1 += " #" + vmcStatus.stato_v24.ToString();

				s1 += string.Format("\ndt: {0:dd/MM/yyyy HH:mm:ss} ", vmcStatus.ForceRestartDT) + " " + vmcStatus.ForceRestartC.ToString() + " " + vmcStatus.ForceRestartF.ToString();
				s1 += " -xtra:" + vmcStatus.XtraStatus.ToString();

				s1 += "\n";

				s1 += "PRO="+ vmcStatus.stato_ciclo_caffe.ToString();
				s1 += "." + vmcStatus.stato_gruppo_iniz.ToString();

				s1 += " -Tesp:" + vmcStatus.temperatureEsp.ToString();
				s1 += " -Tcca[risc]:" + vmcStatus.temperatureCamCaffe.ToString();
				s1 += " -Tsol:" + vmcStatus.temperatureSol.ToString();
				s1 += " -Tice:" + vmcStatus.temperatureIce.ToString();
				s1 += " -DB1:" + vmcStatus.DB1State.ToString();
				s1 += " -DB2:" + vmcStatus.DB2State.ToString();
				s1 += " -Dsug:" + vmcStatus.DeltaSug.ToString();

				s1 += "\n";

				s1 += " -fstat:" + this.FormStatus.ToString();

				s1 += " *SelSt=" + vmcStatus.SelectionStatus.ToString();
				s1 += " *ComSt=" + getVMCCom().ComStatus.ToString() + "." + getVMCCom().CommunicationCPUStatus.ToString();

				s1 += " -kpad:" + vmcStatus.Keypad.ToString();
				s1 += " *SelKey=" + vmcStatus.LastSelectionKeyPressed.ToString();

				if (vmcStatus.SelectionPressed != 0) s1 += " *CurrentSel=" + vmcStatus.SelectionPressed.ToString();
				if (vmcStatus.isSensorPersonDetecting() == true) s1 += " *PersonDetected*";
				if (vmcStatus.isSensorCupDetecting() == true) s1 += " *CupDetected*";
				if (getVMCDataFile().noCup == true) s1 += " *fnc*";
				if (vmcStatus.canGiveRest() == false) s1 += " -NoRest";
				if (vmcStatus.isFreeVendActive() == true) s1 += " -Freevend";

				s1 += " -cred=" + vmcStatus.VMCcredit.ToString();
				s1 += " -cType=" + vmcStatus.CreditType.ToString();

				if (vmcStatus.PaymentCashLess_ID != 0)
				{
					s1 += " -PayID=" + vmcStatus.PaymentCashLess_ID.ToString();
                    s1 += " -PayID(hex)=" + string.Format("{0:X8}", vmcStatus.PaymentCashLess_ID);

					s1 += " -PayID[0]=" + vmcStatus.PaymentCashLess_ID_array[0].ToString();	// ID_BCD[3][2][1][0]
					s1 += " -PayID[1]=" + vmcStatus.PaymentCashLess_ID_array[1].ToString();	// ID_BCD[7][6][5][4]

					s1 += " -codeB=" + vmcStatus.RFID_codeB.ToString();
				}
				
				if (vmcStatus.SelPriceGPU != 0) s1 += " -SelPriceGPU=" + vmcStatus.SelPriceGPU.ToString();
				s1 += " -NTDev=" + Globals.NTDevice.ToString();

				s1 += " -ItemNum=" + vmcStatus.SRQ_ItemNumGet();
				s1 += " -ItemOpt=" + vmcStatus.SRQ_ItemOptGet();

				s1 += string.Format(" -{0:dd/MM/yyyy HH:mm}", System.DateTime.Now);
                
				s1 += "\n";

				if (getVMCDataFile().VMCGen.getVMCType() != eVMCType.LF)
				{
					s1 += " -Varigrind_Flow_LastSel=" + vmcStatus.Varigrind_Flow_LastSel;
				}

				if (getVMCCom().Flag_isDataAuditFromCpuActive)
				{
					s1 += " -EvaIndex=" + getVMCCom().EvaDtsArrayIndex.ToString();
					s1 += " -EvaSeq=" + getVMCCom().EvaDtsSequenceNumber.ToString();
				}

				s1 += "\nPRESEL: " + vmcStatus.PreselActive[0] + " / " + vmcStatus.PreselActive[1] + " / " + vmcStatus.PreselActive[2] + " / " + vmcStatus.PreselActive[3] + " / " + vmcStatus.PreselActive[4] + " / " + vmcStatus.PreselActive[5];
				s1 += "\nPRESELFlags: " + vmcStatus.PreselActiveFlags[0] + " / " + vmcStatus.PreselActiveFlags[1] + " / " + vmcStatus.PreselActiveFlags[2] + " / " + vmcStatus.PreselActiveFlags[3] + " / " + vmcStatus.PreselActiveFlags[4] + " / " + vmcStatus.PreselActiveFlags[5];
				// PreselActive holds 1-based selection numbers with 0 for an empty slot, so 1 is
				// subtracted to index VMCSelections.
				if (vmcStatus.PreselActive[0] > 0)
				{
					s1 += "\nPRESEL TYPE: " + getVMCDataFile().VMCSelections[vmcStatus.PreselActive[0] - 1].PreSelType + " / " + getVMCDataFile().VMCSelections[vmcStatus.PreselActive[0] - 1].PreSelP1;
				}
				if (vmcStatus.PreselActive[1] > 0)
				{
					s1 += ", " + getVMCDataFile().VMCSelections[vmcStatus.PreselActive[1] - 1].PreSelType + " / " + getVMCDataFile().VMCSelections[vmcStatus.PreselActive[1] - 1].PreSelP1;
				}
				if (vmcStatus.PreselActive[2] > 0)
				{
					s1 += ", " + getVMCDataFile().VMCSelections[vmcStatus.PreselActive[2] - 1].PreSelType + " / " + getVMCDataFile().VMCSelections[vmcStatus.PreselActive[2] - 1].PreSelP1;
				}

				if (vmcStatus.SelectionPressed > 0)
				{
					s1 += "\nSEL: " + vmcStatus.SelectionPressed + " n.acc=" + getVMCDataFile().VMCSelections[vmcStatus.SelectionPressed - 1].NumAccensioni;
					// Lists one marker/adjust pair per ignition count of the pressed selection,
					// indexing the shared IgnitionMarkers and IgnitionAdjust arrays from 0.
					for (int i = 0; i < getVMCDataFile().VMCSelections[vmcStatus.SelectionPressed - 1].NumAccensioni; i++)
					{
						s1 += "\nIgnitionMarkers: " + getVMCDataFile().IgnitionMarkers[i] + "    IgnitionAdjusts: " + getVMCDataFile().IgnitionAdjust[i];
					}
				}

				this.labelDebug.Text = s1;
			}

			// From here on, each active warning is appended with a " * " separator and makes the
			// status label visible.
			if (vmcStatus.GroupEspressCodeString != string.Empty)
			{
				BStatus = true;
				this.StatusString += string.Format(" * Esp Code: {0}", vmcStatus.GroupEspressCodeString);
			}

			if (vmcStatus.DB1State != 0)
			{
				BStatus = true;
				this.StatusString += " * " + getLocale().getOFFDescription("1A");
			}

			if (getVMCDataFile().isThereSel_BigCup)
			{
				if (vmcStatus.DB2State != 0)
				{
					BStatus = true;
					this.StatusString += " * " + getLocale().getOFFDescription("1B");
				}
			}


			if (vmcStatus.isRFIDjugPresent)
			{
				BStatus = true;
				this.StatusString += " * " + TRANSLATE(eMsgUsr.RFIDjug);
			}

			if (vmcStatus.isDataAuditCPUActive && vmcStatus.VMCstate != eVMCState.DataAuditInProgress)
			{
				BStatus = true;
				this.StatusString += " * Data audit in progress - " + TRANSLATE(eMsgUsr.SelNotAvailable_VendingMachineNotReady); 
			}

			// LuceY2.2 - Click&Pay: used to show cup cover
			if (getVMCDataFile().isTherePreSel_CupCover || getVMCDataFile().isThereSel_Cover)
			{
				// Checked only when a cup-cover selection or preselection exists. Any CoverState
				// other than 100 adds the missing-cover text followed by the raw value in
				// brackets.
				if (vmcStatus.CoverState != 100)
				{
					BStatus = true;
					this.StatusString += string.Format(" * " + TRANSLATE(eMsgUsr.SelNotAvailable_NoCupCover) + ": ({0})", vmcStatus.CoverState);
				}
			}

			if (vmcStatus.isFreeVendActive())
			{
				BStatus = true;
				this.StatusString += " * "+TRANSLATE(eMsgProg.FreeVendTitle);
			}

			if (getVMCDataFile().isNowHappyHour)
			{
				BStatus = true;
				this.StatusString += " * Happy Hour";
			}
			
			if (getVMCDataFile().NumContainerFbt != 0 && vmcStatus.TeaBagState > 100)
			{
				BStatus = true;
				this.StatusString += string.Format(" * FBT group Code: {0}", vmcStatus.TeaBagState);
			}
			// Each maintenance warning compares an audit decounter with its configured limit, and
			// a limit of 0 turns that warning off. Index 0 is the water filter, 1 and 2 the bag
			// boxes, 4 the espresso group, 5 and 6 the grinders, 7 the spiral, 10 and up the
			// products.
			if (getVMCDataAudit().DACounter.decounters[0] >= getVMCDataFile().VMCAdv.Decounter[0] && getVMCDataFile().VMCAdv.Decounter[0] != 0)
			{
				BStatus = true;
				this.StatusString += " * Water filter maintenance";
			}
			if (getVMCDataAudit().DACounter.decounters[1] >= getVMCDataFile().VMCAdv.Decounter[1] && getVMCDataFile().VMCAdv.Decounter[1] != 0)
			{
				BStatus = true;
				this.StatusString += " * BB1 refill";
			}
			if (getVMCDataAudit().DACounter.decounters[2] >= getVMCDataFile().VMCAdv.Decounter[2] && getVMCDataFile().VMCAdv.Decounter[2] != 0)
			{
				BStatus = true;
				this.StatusString += " * BB2 refill";
			}
			// Decounter 3 does not add to the status text; it drives GameON, which
			// buttonTicket_Click reads. Reaching the limit with PrinterState 160 sets it. A zero
			// limit forces it off, because the comparison against 0 then holds.
			if (getVMCDataAudit().DACounter.decounters[3] >= getVMCDataFile().VMCAdv.Decounter[3])
			{
				if (vmcStatus.PrinterState == 160) GameON = true;

				if (getVMCDataFile().VMCAdv.Decounter[3] == 0) GameON = false;
			}
			if (getVMCDataAudit().DACounter.decounters[4] >= getVMCDataFile().VMCAdv.Decounter[4] && getVMCDataFile().VMCAdv.Decounter[4] != 0)
			{
				BStatus = true;
				this.StatusString += " * Espresso group maintenance";
			}
			if (getVMCDataAudit().DACounter.decounters[5] >= getVMCDataFile().VMCAdv.Decounter[5] && getVMCDataFile().VMCAdv.Decounter[5] != 0)
			{
				BStatus = true;
				this.StatusString += " * Grinder 1 maintenance";
			}
			if (getVMCDataAudit().DACounter.decounters[6] >= getVMCDataFile().VMCAdv.Decounter[6] && getVMCDataFile().VMCAdv.Decounter[6] != 0)
			{
				BStatus = true;
				this.StatusString += " * Grinder 2 maintenance";
			}
			if (getVMCDataAudit().DACounter.decounters[7] >= getVMCDataFile().VMCAdv.Decounter[7] && getVMCDataFile().VMCAdv.Decounter[7] != 0)
			{
				BStatus = true;
				this.StatusString += " * Spiral empty";
				// When the spiral is empty, the snack selection is marked unavailable only once
				// (while its flag is still true), and the availability file is generated again.
				if (getVMCDataFile().isThereSelSnackNum != 0 && vmcStatus.SelectionsAvailabilityFlags[(getVMCDataFile().isThereSelSnackNum - 1)] == true)
				{
					vmcStatus.SelectionsAvailabilityFlags[(getVMCDataFile().isThereSelSnackNum - 1)] = false;
					getVMCDataFile().GenerateJsFileWithSelAvailability();
				}
			}
			bool ThereAreMissing = false;
			string MissingSelNumbers = string.Empty;
			// Decounters from index 10 upward map to product numbers i-9. Example: indexes 10 and
			// 12 over their limits give "…: 1, 3".
			for (int i = 10; i < getVMCDataFile().VMCAdv.Decounter.Length; i++)
			{
				if (getVMCDataAudit().DACounter.decounters[i] >= getVMCDataFile().VMCAdv.Decounter[i] && getVMCDataFile().VMCAdv.Decounter[i] != 0)
				{
					ThereAreMissing = true;
					int NUM = i - 9;
					if (MissingSelNumbers == string.Empty)
					{
						MissingSelNumbers = NUM.ToString();
					}
					else
					{
						MissingSelNumbers += ", "; 
						MissingSelNumbers += NUM.ToString();
					}
				}
			}
			if (ThereAreMissing)
			{
				BStatus = true;
				string Status = TRANSLATE(eMsgUsr.ProductsMissing) + ": " + MissingSelNumbers;
				if (this.StatusString == string.Empty)
				{
					this.StatusString = Status;
				}
				else
				{
					this.StatusString = this.StatusString + " * " + Status;
				}
				ThereAreMissing = false;
			}

			// Set by webBrowser2_Navigating when the survey-end page is reached, and cleared when
			// a drink finishes in FormHandler.
			if (this.FreeSelSurvey != 0)
			{
				BStatus = true;
				this.StatusString += "  Selezione gratuita";
			}

			if (vmcStatus.VMCstate != eVMCState.Disponibile)
			{
				BStatus = true;
			}

			// The status line is hidden on the drink and end screens even when warnings exist, but
			// it always shows during InitialCheck.
			if (this.FormStatus == 4 || this.FormStatus == 10 || this.FormStatus == 11) BStatus = false;
			if (vmcStatus.VMCstate == eVMCState.InitialCheck) BStatus = true;

			if (BStatus == true)
			{
				this.labelStatus.Visible = true;
			}
			else
			{
				this.labelStatus.Visible = false;
			}

			// The text is pushed after visibility is decided. LabStatus_setText hides the label
			// anyway when UNLOCK is not granted.
			this.LabStatus_setText(this.StatusString);

			if (vmcStatus.canGiveRest() == false) this.LabNoRest_setText(TRANSLATE(eMsgUsr.NoRest));
			else this.LabNoRest_setText("");

			//----------------------------
			if (vmcStatus.VMCstate == eVMCState.Disponibile && getVMCDataFile().VMCxxx.AutoRestart != 0)
			{
				string Path = Globals.getDirectories().dataAuditDirectoryPath + "/OH.txt";
				if (File.Exists(Path) == true)
				{
					if (vmcStatus.stato_ciclo_caffe == 110 || vmcStatus.stato_gruppo_iniz == 110 || vmcStatus.GroupEspressoCode == 8)
					{
						if (vmcStatus.GroupEspressoCode == 8)
						{
							// The file is read only when the in-memory count is 0 and the restart
							// time still has DateTime's default year 1, so it is read once per
							// program run. A first line that is not a number makes Convert.ToByte
							// throw, and nothing here catches it.
							if (vmcStatus.ForceRestartC == 0 && vmcStatus.ForceRestartDT.Year <= 1)
							{
								System.IO.StreamReader SR;
								string original;
								SR = File.OpenText(Path);
								original = SR.ReadLine();
								vmcStatus.ForceRestartC = Convert.ToByte(original);
								original = SR.ReadLine();
								vmcStatus.ForceRestartDT = System.DateTime.Now;
								if (original.Length > 0)
								{
									DateTime Temp = Convert.ToDateTime(original);
									vmcStatus.ForceRestartDT = Temp;
								}
								SR.Close();
							}
							// At most 3 automatic restarts, each no earlier than the stored time.
							// Example: count 1, stored 10:00, now 10:02 gives count 2, the file is
							// rewritten with the time now+1 h (now+5 min with DisplayDebug), and
							// ForceRestartF is set.
							if (vmcStatus.ForceRestartC < 3 && System.DateTime.Now >= vmcStatus.ForceRestartDT)
							{
								vmcStatus.ForceRestartC++;
								File.Delete(Path);
								using (System.IO.StreamWriter SW = System.IO.File.CreateText(Path))
								{
									string original = vmcStatus.ForceRestartC.ToString();
									DateTime Temp;
									if (getVMCDataFile().VMCxxx.DisplayDebug == 1) Temp = System.DateTime.Now.AddMinutes(5);
									else Temp = System.DateTime.Now.AddHours(1);
									vmcStatus.ForceRestartDT = Temp;
									SW.WriteLine(original);
									SW.WriteLine(Temp.ToString());
									SW.Flush();
									SW.Close();
								}
								vmcStatus.ForceRestartF = true;
							}
						}
						else { File.Delete(Path); }
					}

					else if (vmcStatus.stato_ciclo_caffe == 100 && vmcStatus.stato_gruppo_iniz == 100)
					{
						File.Delete(Path);
					}
				}
			}
			//----------------------------
			if (vmcStatus.XtraStatus != 0)
			{
				// The Xtra handler gets this form whenever XtraStatus is nonzero and drives the
				// Xtra UI from there.
				vmcStatus.Xtra_Handler(this);
			}
			//----------------------------
			if (getVMCDataFile().isTherePreSel_NoCup && getVMCDataFile().VMCAdv.SensorCupTh != 0 && this.FormStatus <= 3 && getVMCDataFile().noCup == false)
			{
				// On the menu screens, a cup on the sensor starts the no-cup preselection. The
				// noCup flag stops it from starting again on the following ticks.
				if (vmcStatus.isSensorCupDetecting())
				{
					vmcStatus.InitializeSel(getVMCDataFile().isTherePreSel_NoCup_SelNum);
					getVMCDataFile().noCup = true;
				}
			}
			//-----------------------------
			if (this.sugarChangedFlag == true)
			{
				// The counter grows by 4 per tick from 0 set on each sugar click. The test 360*100
				// >= 36000 is reached after 90 ticks, and then both DeltaSug and the native bar go
				// back to the default.
				this.sugarChangedCounter += 4;
				if (this.sugarChangedCounter * 100 >= 36000)
				{
					this.sugarChangedFlag = false;
					vmcStatus.DeltaSug = vmcStatus.DeltaSugDefault;
					this.SetSugarBarVal(vmcStatus.DeltaSugDefault - VMCstatus.MinValDelta);
				}
			}

			//-----------------------------

			getVMCDataFile().BacklightHandler();

			//----------------------------------
			bool isFirstAvailabilityCheck = false;
			// True on the tick the machine first reaches Disponibile from InitialCheck or
			// AttesaTemperatura, which forces an availability check.
			if ((vmcStatus.VMCstate_old == eVMCState.InitialCheck || vmcStatus.VMCstate_old == eVMCState.AttesaTemperatura) &&
				vmcStatus.VMCstate == eVMCState.Disponibile) isFirstAvailabilityCheck = true;

			bool IsTimeToCheckAvailability = false;
			// Two-phase timer: one tick stamps the time; a later tick at least 1000 ms on requests
			// a check (only while Disponibile) and zeroes the stamp, so the next tick stamps
			// again. The real period is about 1 s plus one tick.
			if (this.timeRefreshSelAvailability == 0)
			{
				this.timeRefreshSelAvailability = Globals.getTimeNowMSec();
			}
			else if (Globals.getTimeNowMSec() - this.timeRefreshSelAvailability >= 1000)
			{
				IsTimeToCheckAvailability = vmcStatus.VMCstate == eVMCState.Disponibile;
				this.timeRefreshSelAvailability = 0;
			}

			// Despite its name, this is true when the state goes from Disponibile to
			// AttesaTemperatura or InitialCheck; the menu is then reloaded.
			bool isFromInitCheckOrWarmPhaseToAvail = (vmcStatus.VMCstate_old == eVMCState.Disponibile &&
				(vmcStatus.VMCstate == eVMCState.AttesaTemperatura || vmcStatus.VMCstate == eVMCState.InitialCheck));

			// prevIsNowHappyHour is updated only in the happy-hour branch below. If an
			// availability branch is taken first, the change stays flagged, and SetForm01 reads it
			// to reload Config.html.
			happyHourStatusIsChanged = !(getVMCDataFile().isNowHappyHour == this.prevIsNowHappyHour);

			if (isFirstAvailabilityCheck || IsTimeToCheckAvailability)
			{
				vmcStatus.CheckAllSelectionAvailability();
				// After a check, the menu is reloaded only when availability changed and the
				// browser is currently showing the menu page.
				if (vmcStatus.SelectionsAvailability_isChanged  && webBrowser1.Url.ToString().IndexOf(sPageMenuConstant) > 0)
				{
					this.SetForm01();
				}
			}
			else if (isFromInitCheckOrWarmPhaseToAvail)
			{
				this.SetForm01();
			}
			else if (happyHourStatusIsChanged)
			{
				this.prevIsNowHappyHour = getVMCDataFile().isNowHappyHour;
				vmcStatus.CheckAllSelectionAvailability();
				this.SetForm01();
			}
			//----------------------------

			if (VMCConfig.hasWebUpdater() && getVMCDataFile().WebUpdater_ReadNetworkConfigFileRes == 0)
			{
				// Advances the web updater each tick and shows its status. At status 6 the install
				// runs with myTimerEnabled false, so if this callback is entered again while the
				// install is pumping messages, it stops at the gate.
				getVMCDataFile().WebUpdater_Gestione(this.FormStatus);
				this.WebUpdater_UpdateStatusLabel();
				if (getVMCDataFile().WebUpdaterStatus == 6)
				{
					this.myTimerEnabled = false;

					if (getVMCDataFile().getWebUpdaterRes_Dat_Status() == VMCdataFile.eWebUpdaterRes_Dat.DownloadFinish_ReadyForInstall)
						getVMCDataFile().WebUpdater_InstallDat();
					if (getVMCDataFile().WebUpdaterRes_GUI == 2)
						WebUpdater_InstallGUI();

					getVMCDataFile().WebUpdaterDateTime = DateTime.Now;
					getVMCDataFile().WebUpdaterStatus = 7;
					this.myTimerEnabled = true;
				}
				else if (getVMCDataFile().WebUpdaterStatus == 21)
				{
					// Status 21 triggers the same restart path as the restart button. The button's
					// own guard allows it because 21 is outside the 1..20 range it blocks.
					buttonRestart_Click(null, null);
				}
			}

			vmcStatus.GestioneErrorLog();
			//--------------Visualizzazione stato stampante

			if (getVMCStatus().VMCstate == eVMCState.LavaggioManualeMixer || getVMCStatus().VMCstate == eVMCState.LavaggioManualeGruppo)
			{
				// The manual-wash text is appended after LabStatus_setText has set the base text
				// on this tick, so it is not overwritten until the next tick.
				if (getVMCStatus().PrinterState != 0)
				{
					if (getVMCStatus().VMCstate == eVMCState.LavaggioManualeMixer)
					{
						labelStatus.Text += TRANSLATE(eMsgSta.WashManualMixer);
					}
					if (getVMCStatus().VMCstate == eVMCState.LavaggioManualeGruppo)
					{
						labelStatus.Text += TRANSLATE(eMsgSta.WashManualGruppo);
					}
					labelStatus.Visible = true;
				}
			}
		}

		/// <summary>
		///  Misicronization with VMC code
		/// </summary>
		private void FormHandler()
		{
            // When the RFID jug appears or disappears, the screen goes back to state 0 with the
            // first-load flag set, so SetForm01 reloads Config.html with the new configuration.
            if (Globals.getVMCStatus().isRFIDjugPresent != this.prevRFIDJugPresence)
            {
                this.prevRFIDJugPresence = Globals.getVMCStatus().isRFIDjugPresent;
                this.FormStatus = 0;
                this.isFirstLoadForm01 = true;
                Globals.DEBUGMSG("RFIDjugPresent flag changed status");
            }

            switch (this.FormStatus)
			{
				// State 0 is left immediately: SetForm01 moves to state 1.
				case 0:
					SetForm01();
					break;

				case 1:
					if (getVMCStatus().VMCstate == eVMCState.Disponibile)
					{
						// In the menu state, a change of XtraStatus while ready reloads the menu
						// page; the break skips the rest of this tick's menu logic.
						if (getVMCStatus().XtraStatus != xtraStatus)
						{
							xtraStatus = getVMCStatus().XtraStatus;
							LoadHtmlMenuPage("1270");
							break;
						}
					}

					// The person sensor brings up the menu after more than 20 ticks on this
					// screen, once per visit. LoadHtmlMenuPage sets PersonDetected, and the
					// standby page clears it.
					if (getVMCStatus().isSensorPersonDetecting() == true && PersonDetected == false && TimerForm > 20 && getVMCStatus().SelectionStatus < 3)
					{
						LoadHtmlMenuPage("1277");
					}

					// A drink the CPU started without this page, for example from the keypad,
					// still switches to the drink screen.
					if (getVMCStatus().VMCstate == eVMCState.PreparazioneBevanda)
					{
						this.SetForm04();
						break;
					}

					// With credit inserted and no selection running, the menu page is loaded
					// unless a confirm page is showing or a person was already detected. Credit is
					// pushed on every tick either way, but calvivel_CreditUpdate calls the page
					// only when the formatted text changes.
					if (getVMCStatus().VMCcredit != 0 && getVMCStatus().SelectionStatus < 3)
					{
						if (this.webBrowser1.Url.OriginalString.Contains("pageConfirm") == false && PersonDetected == false)
						{
							LoadHtmlMenuPage("1293");
						}
						this.calvivel_CreditUpdate();
					}
					else
					{
						this.calvivel_CreditUpdate();
					}

					if (getVMCStatus().SelectionPressed != 0)
					{
						// A physical selection needs free vend, enough credit or a bingo
						// selection. Without one of these nothing happens on this tick and the
						// selection stays pressed.
						if (getVMCStatus().isFreeVendActive() || getVMCStatus().isCreditEnough() || getVMCStatus().IsBingoSelection())
						{
							eVMCSelectionAvailError err = this.CheckSelAvailability();
							if (err == eVMCSelectionAvailError.None)
							{
								if (getVMCStatus().SelectionStatus < 3)
								{
									// The CPU request is sent only while SelectionStatus is below
									// 3, so a selection already in progress is not requested
									// twice.
									getVMCStatus().SetSelectionRequestToCPU();
								}
							}
							else
							{
								Globals.DEBUGMSG("Form38:1321 => Sel not avail: " + getVMCStatus().translateSelectionAvailError(err));
								byte Code = 0;
								// CheckSelAvailability has already ended the selection and loaded
								// the not-available page. Here the error is grouped into a deny
								// code for the CPU; errors not listed leave Code at 0 and send
								// nothing.
								switch (err)
								{
									case eVMCSelectionAvailError.VMCNotReady: Code = 255; break;
									case eVMCSelectionAvailError.EspressoGroupFailure:
									case eVMCSelectionAvailError.NoColdDrinks:
									case eVMCSelectionAvailError.FBTgroupNotAvail:
									case eVMCSelectionAvailError.BB1Empty:
									case eVMCSelectionAvailError.BB2Empty:
									case eVMCSelectionAvailError.DecountersLimit: Code = 7; break;
									case eVMCSelectionAvailError.RemoveCup: Code = 3; break;
									case eVMCSelectionAvailError.NoSmallCup:
									case eVMCSelectionAvailError.NoBigCup:
									case eVMCSelectionAvailError.UseYourCup: Code = 5; break;
								}
								if (Code != 0)
								{
									getVMCCom().PrepareCommandSellRequestDeny(Code);
								}
							}
							break;
						}
					}
					// Reached when no selection was handled on this tick: an error state switches
					// to the out-of-order screen.
					if (getVMCStatus().VMCstate == eVMCState.Errore)
					{
						this.SetForm20();
					}
					break;

				// Drink screen. Elapsed time counts from SetForm04 until preparation is first
				// seen, and from then on from the start of preparation. An error aborts the
				// selection. When preparation ends after it had started, the selection ends
				// normally and an end screen follows.
				case 4:
					TimeSpan presenceTime = DateTime.Now - this.DateTimeFormStart;
					if (getVMCStatus().VMCstate == eVMCState.Errore)
					{
						Globals.DEBUGMSG("Aborting selection => VMCstate == eVMCState.Errore"); 
						getVMCStatus().EndSelection(false);
						this.SetForm20();
					}
					else
					{
						if (getVMCStatus().VMCstate == eVMCState.PreparazioneBevanda)
						{
							// Pushed 30 s ahead on every preparing tick, so the sugar reset in
							// onVMCComIdle happens about 30 s after the drink, and only once the
							// machine is Disponibile.
							this.timeToResetSugarBarLevel = Globals.getTimeNowMSec() + 30000;
							if (this.isSelStarted == false)
							{
								// The first preparing tick restamps the start, so
								// TIMEOUT_SELEZIONE2_SEC measures the preparation itself rather
								// than the wait before it.
								this.isSelStarted = true;
								this.calvivel_CreditUpdate();
								this.DateTimeFormStart = DateTime.Now;
							}
						}
						if (this.isSelStarted == true &&
							getVMCStatus().VMCstate != eVMCState.PreparazioneBevanda)
						{
							getVMCStatus().EndSelection(true);
							this.FreeSelSurvey = 0;
							// Before the end screen, the browser is stopped, the form repainted,
							// pending messages pumped and a full garbage collection forced, in
							// that order.
							this.webBrowser1.Stop();
							this.Refresh();
							System.Windows.Forms.Application.DoEvents();
							System.GC.Collect();
							System.GC.WaitForPendingFinalizers();
							
							this.timeToResetSugarBarLevel = Globals.getTimeNowMSec() + 30000;
							// With a cup-sensor threshold configured, the end page stays until the
							// cup is removed (state 10); otherwise SetForm11 goes straight back to
							// the menu.
							if (getVMCDataFile().VMCAdv.SensorCupTh != 0)
							{
								this.SetForm10();
							}
							else
							{
								this.SetForm11();
							}
						}
						else
						{
							if (this.isSelStarted == false)
							{
								// If the CPU never starts preparing within TIMEOUT_SELEZIONE1_SEC,
								// or preparation lasts longer than TIMEOUT_SELEZIONE2_SEC, the
								// selection is aborted, the CPU alone is reset and the menu
								// returns.
								if (presenceTime.TotalSeconds >= Globals.TIMEOUT_SELEZIONE1_SEC)
								{
									Globals.DEBUGMSG("Aborting selection => Form38 TIMEOUT_SELEZIONE_1");
									getVMCStatus().EndSelection(false);
									getVMCCom().RequestReset = eResetRequest.ONLY_CPU;
									this.SetForm01();
									break;
								}
							}
							else
							{
								if (presenceTime.TotalSeconds >= Globals.TIMEOUT_SELEZIONE2_SEC)
								{
									Globals.DEBUGMSG("Aborting selection => Form38 TIMEOUT_SELEZIONE_2");
									getVMCStatus().EndSelection(false);
									getVMCCom().RequestReset = eResetRequest.ONLY_CPU;
									this.SetForm01();
									break;
								}
							}
							if (this.myProgressBarPresent == true && TimerForm % 4 == 0)
							{
								// Progress is elapsed ms*100/totalSelTime, capped at 100, and
								// updated every 4th tick; the formula treats totalSelTime as
								// milliseconds. Example: totalSelTime 20000 and 5000 ms elapsed
								// give 25.
								int v = ((int)presenceTime.TotalMilliseconds * 100) / this.totalSelTime;
								if (v > 100) v = 100;
								this.SetProgressBarVal(v);
							}
						}
					}
					break;

				case 10:
					presenceTime = DateTime.Now - this.DateTimeFormStart;
					if (getVMCStatus().VMCstate == eVMCState.Errore)
					{
						this.SetForm20();
					}
					else
					{
						// The end page stays at least 2 s and leaves once the cup sensor stops
						// detecting.
						if (presenceTime.TotalSeconds > 2 && this.getVMCStatus().isSensorCupDetecting() == false)
						{
							this.SetForm11();
						}
					}
					break;

				case 20:
					// Out of order until the machine is ready and DB1State is 0. Meanwhile any
					// credit or attached payment device keeps the credit shown, through the page's
					// script when it has one and otherwise through labelCredit.
					if (getVMCStatus().isVMCReady() && getVMCStatus().DB1State == 0)
					{
						this.SetForm01();
					}
					else if (getVMCStatus().VMCcredit != 0 || getVMCStatus().isCashlessPresent() || getVMCStatus().isAIDevPresent())
					{
						if (this.calvivel_CreditUpdate_GUI == true)
						{
							this.calvivel_CreditUpdate();
						}
						else
						{
							this.labelCredit.Text = string.Format(TRANSLATE(eMsgUsr.Credit), getVMCDataFile().GetMoneyWithDecimalString(getVMCStatus().VMCcredit));
							if (this.labelCredit.Visible == false)
							{
								this.labelCredit.Visible = true;
								this.labelCredit.BringToFront();
							}
						}
					}
					else
					{
						if (this.labelCredit.Visible == true) this.labelCredit.Visible = false;
					}
					break;

				case 11:
					presenceTime = DateTime.Now - this.DateTimeFormStart;
					if (getVMCStatus().VMCstate == eVMCState.Errore)
					{
						this.SetForm20();
					}
					else if (presenceTime.TotalSeconds > 4)
					{
						// After more than 4 s the menu returns.
						this.SetForm01();
					}
					break;
			}
		}
		//+++++++++++++++++++++++++++++++++
		// Send credit to web page (in G.U.I.)
		private void calvivel_CreditUpdate()
		{
			// Pushes the formatted credit to the page script only when it differs from
			// sCreditText. Every SetFormXX and navigation clears sCreditText, so each new page
			// gets the credit on the next tick. On a script error sCreditText keeps its value, so
			// the call is retried next tick.
			uint crValue = getVMCStatus().VMCcredit;
			string crString = getVMCDataFile().GetMoneyWithDecimalString(crValue);
			if (crString != this.sCreditText)
			{
				Globals.DEBUGMSG("calvivel_CreditUpdate() -> " + crString);
				try
				{
					this.webBrowser1.Document.InvokeScript("calvivel_CreditUpdate", new string[] { crString });
					this.sCreditText = crString;
				}
				catch (System.Exception ex)
				{
					Globals.DEBUGMSG("calvivel_CreditUpdate() -> ERRORE ; " + ex.Message);
				}
			}
            // Pages without calvivel_CreditUpdate in pageMenu.js get the native credit label
            // instead.
            if (this.calvivel_CreditUpdate_GUI == false)
            {
                labCredit_onCreditChanged();
            }   
		}
        /// <summary>
        /// Public hook that passes a best-seller string to the page script. Failures, such as a
        /// missing function or document, are only logged.
        /// </summary>
        public void calvivel_BestSellerUpdate(string s)
        {
            Globals.DEBUGMSG("calvivel_BestSellerUpdate() -> " + s);
            try
            {
                this.webBrowser1.Document.InvokeScript("calvivel_BestSellerUpdate", new string[] { s });
            }
            catch (System.Exception ex)
            {
                Globals.DEBUGMSG("calvivel_BestSellerUpdate() -> ERRORE ; " + ex.Message);
            }
        }

		//+++++++++++++++++++++++++++++++++

		private bool isWebNavEnabled() { return this.bWebNavEnabled; }
		/// <summary>
		/// Only records the flag and logs the caller tag. While it is false, webBrowser1_Navigating
		/// ignores every URL except pageConfirm ones; the browser still navigates, because e.Cancel
		/// is never set.
		/// </summary>
		private void enableWebNav(bool b, string debug_str)
		{
			this.bWebNavEnabled = b;
			if (b) Globals.DEBUGMSG("nav E N A B L E D [" + debug_str + "]"); else Globals.DEBUGMSG("nav D I S A B L E D [" + debug_str + "]");
		}

		private void LoadHtmlMenuPage(string debugFrom)
		{
			Globals.DEBUGMSG("Form38::LoadHtmlMenuPage(" + debugFrom + ")");
			// Nothing loads during the web updater install (status 6).
			if (VMCConfig.hasWebUpdater() && getVMCDataFile().WebUpdaterStatus == 6)
			{
				return;
			}

			if (!Globals.GUIPar_changed)
			{
				if (Globals.NTDevice)
				{
					Globals.setGUIParameter("VisualMainPage", 1);
					Globals.setGUIParameter("PageMenuTimeout", 90); // 90 secondi
					Globals.GUIPar_changed = true;
				}
				Globals.setGUIParameter("SugarLevelDef", getVMCStatus().DeltaSugDefault);
				Globals.GUIPar_changed = true;
			}

			string url = Globals.getDirectories().GUIdirPath + "/web/pageMenu.html";
			string sUrl = Utils.ComposeUrlParam(this.LanguageNum);

			// PersonDetected is set whenever the menu file exists, even when no navigation happens
			// because the menu is already showing.
			if (File.Exists(url))
			{
				this.PersonDetected = true;
				Uri uri2 = new Uri(url);
				if (this.webBrowser1.Url.ToString().IndexOf("pageMenu.html") < 0)
				{
					Utils.mySetWebBroser(this.webBrowser1, url, sUrl);
				}
			}
		}

		// SEL=NN&pr=XX&Sugar=-3/3&Credit=XX
		public void LoadHtmlPageSel(byte sel, string optParam = "")
		{
			//+++++++++++++
			string sUrl = "Sel=" + sel.ToString() + "&Sugar=" + getVMCStatus().DeltaSug.ToString();
			// Builds the query for a selection page, for example
			// "Sel=3&Sugar=0&Credit=1.00&NoRest=0&Price=0.50&Time=25"; the money format comes from
			// GetMoneyWithDecimalString.
			sUrl += "&Credit=" + getVMCDataFile().GetMoneyWithDecimalString(getVMCStatus().VMCcredit);
			if (getVMCStatus().canGiveRest() == false)
			{
                sUrl += "&NoRest=1";
			}
			else
			{
				sUrl += "&NoRest=0";
			}
			ushort sel_price = 0;
			// With the RFID jug present the page is given a price of 0.
			if (getVMCStatus().isRFIDjugPresent)
			{
				sel_price = 0;
			}
			else
			{
				// Otherwise the price comes from the price list that PriceListCashExecToken
				// selects.
				byte iPriceList_selectFromVMC = getVMCDataFile().VMCPay.PriceListCashExecToken;
				sel_price = getVMCDataFile().GetSelectionPrice(sel, iPriceList_selectFromVMC);
			}
			sUrl += "&Price=" + getVMCDataFile().GetMoneyWithDecimalString(sel_price);
			sUrl += "&Time=" + getVMCDataFile().GetTotalTimeSelection(sel).ToString();

			if (optParam.Length > 0)
			{
				sUrl += "&" + optParam;
			}

			//+++++++++++++

			Utils.mySetWebBroser(this.webBrowser1, Globals.getDirectories().GetSelWebPage(sel), sUrl);
		}

        //++++++++++++++++++++++++++++++++++++++++++++++++++
        // Bag_Box

        private Button BB_newButton(string name, string text, int x, int y)
        {
            // Builds one 240x50 panel button at the given point.
            Button newBtn = new Button
            {
                Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0))),
                Name = name,
                Size = new System.Drawing.Size(240, 50),
                Location = new System.Drawing.Point(x, y),        //x=100, 400, 800
                Text = text,
                BackColor = System.Drawing.SystemColors.Control,
                ForeColor = System.Drawing.SystemColors.ControlText
            };
            return newBtn;
        }

        private Button BB_buttonResetBB1;
        private Button BB_buttonResetBB2;
        private Button BB_button_Restart;
        /// <summary>
        /// Set once BB_CreateButtons has run, so the buttons are created only once per form.
        /// </summary>
        private bool BB_panel_creato = false;

        /// <summary>
        /// Adds the two reset buttons and a restart button at y=800 and shows the bag-box reset
        /// page when the file exists. FormStatus 30 matches no case in FormHandler, so the screen
        /// state machine does nothing while the panel is shown.
        /// </summary>
        private void BB_CreateButtons()
        {
            this.BB_buttonResetBB1 = BB_newButton("BB_buttonResetBB1", "Reset BB1", 100, 800);
            this.BB_buttonResetBB1.Click += new EventHandler(BB_Click);
            this.Controls.Add(this.BB_buttonResetBB1);
            this.BB_buttonResetBB1.BringToFront();

            this.BB_buttonResetBB2 = BB_newButton("BB_buttonResetBB2", "Reset BB2", 400, 800);
            this.BB_buttonResetBB2.Click += new EventHandler(BB_Click);
            this.Controls.Add(this.BB_buttonResetBB2);
            this.BB_buttonResetBB2.BringToFront();

            this.BB_button_Restart = BB_newButton("BB_button_Restart", "Restart", 800, 800);
            this.BB_button_Restart.Click += new EventHandler(BB_Click);
            this.Controls.Add(this.BB_button_Restart);
            this.BB_button_Restart.BringToFront();

            if (File.Exists(Globals.getDirectories().Web32ProgResetBB))
                Utils.mySetWebBroser(webBrowser1, Globals.getDirectories().Web32ProgResetBB, "");
            this.FormStatus = 30;
            this.TimerForm = 0;

			this.BB_panel_creato = true;
        }
        private void BB_Click(object sender, EventArgs e)
        {
	        // Each reset button zeroes its decounter (1 or 2) and writes the counter file at once.
	        // The button is disabled and marked " - OK" first, and the form repainted, so a second
	        // press cannot reset again.
	        if (sender == BB_buttonResetBB1)
	        {
		        BB_buttonResetBB1.Text += " - OK";
		        BB_buttonResetBB1.Enabled = false;
		        this.Refresh();
		        getVMCDataAudit().DACounter.decounters[1] = 0;
		        getVMCDataAudit().counterFile_serializeAndWrite();
	        }
	        else if (sender == BB_buttonResetBB2)
	        {
		        BB_buttonResetBB2.Text += " - OK";
		        BB_buttonResetBB2.Enabled = false;
		        this.Refresh();
		        getVMCDataAudit().DACounter.decounters[2] = 0;
		        getVMCDataAudit().counterFile_serializeAndWrite();
	        }
	        else if (sender == this.BB_button_Restart)
	        {
		        this.buttonRestart_Click(null, null);
	        }
        }

        bool refillActive = false;
        int timerRefill = 0;
        /// <summary>
        /// While the panel is shown, PROG and TOTCOUNT start a refill test of bag box 1 or 2, but
        /// only when the machine is ready and no refill is running. After more than 5 ticks with
        /// the machine ready again, the refill's selection is ended.
        /// </summary>
        private void BB_status_handler(eBtnTastierinoInterno tastierinoHW_BtnPressed)
        {
            if (refillActive)
            {
                timerRefill++;
                if (getVMCStatus().isVMCReady() && timerRefill > 5)
                {
                    Globals.DEBUGMSG("Aborting selection => refill");
                    getVMCStatus().EndSelection(false);
                    refillActive = false;
                }
            }
            else if (getVMCStatus().isVMCReady() && refillActive == false)
            {
                if (tastierinoHW_BtnPressed == eBtnTastierinoInterno.PROG)
                {
                    refillActive = true;
                    timerRefill = 0;
                    getVMCCom().runDeviceTest((byte)DataAudit.eType.BagBox1_refill, (ushort)10, (byte)0, (byte)0);
                }
                if (tastierinoHW_BtnPressed == eBtnTastierinoInterno.TOTCOUNT)
                {
                    refillActive = true;
                    timerRefill = 0;
                    getVMCCom().runDeviceTest((byte)DataAudit.eType.BagBox2_refill, (ushort)10, (byte)0, (byte)0);
                }
            }
        }

		/// <summary>
		/// Returns the integer after "Name=" in the query, or 0 when the name is missing or the
		/// conversion throws. The match is case-sensitive and takes the first occurrence.
		/// </summary>
		int GetUrlParameterValue(string urlParam, string ParamName) // Senza il "=", ritorna zero se non esiste
		{
			int ret = 0;
			int i = urlParam.IndexOf(ParamName + "=");
			if (i < 0) return 0;
			try
			{
				string x = urlParam.Substring(i + ParamName.Length + 1);
				int j;
				for (j = 0; j < x.Length; j++)
				{
					if ((x[j] < '0' || x[j] < '9') && (x[j] != '+' && x[j] < '-')) break;
				}
				ret = System.Convert.ToInt32(urlParam.Substring(i + ParamName.Length + 1, j));
			}
			catch (Exception)
			{
				return 0;
			}
			return ret;
		}
		//+++++++++++++++++++++++++++++++++++++++++++++++++++++++
		// WEB NAVIGATION HANDLERS
		// Disabled new windows
		private void webBrowser1_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancels every new-window request.
			e.Cancel = true;
		}

		/// <summary>
		/// Set by labBigMessage_setup and LabNoRest_setup when pageMenu.js defines the matching
		/// handler. The native label is then moved off screen and the page draws the message.
		/// </summary>
		bool isGUIHandlingBigMsg;
		bool isGUIHandlingMsgNoRest;
		private bool enableDescalingDialog = false;

		/// <summary>
		/// Only one of the two progress bars is ever created. When myProgressBarPresent is false,
		/// because a custom GUI draws progress itself, neither exists and callers must check that
		/// flag first.
		/// </summary>
		public cuteProgressBar myProgressBar = null;
		public cuteProgressBarVista myProgressBarVista = null;
		private bool myProgressBarPresent = false;
		/// <summary>
		/// Expected duration of the current selection, set by SetForm04 and used as the progress
		/// divisor.
		/// </summary>
		private int totalSelTime;

		private byte FreeSelSurvey = 0;
		/// <summary>
		/// Set when the menu page is requested and cleared by the standby page. It stops the sensor
		/// and credit checks from loading the menu again and again.
		/// </summary>
		private bool PersonDetected = false;
        public bool calvivel_CreditUpdate_GUI = false;  // inizializzata da labCredit_setup, usata da Credit GUI
        /// <summary>
        /// Blocks ticket printing in buttonTicket_Click. Decounter 3 and the printer state control
        /// it in onVMCComIdle.
        /// </summary>
        public bool GameON = false;

		/// <summary>
		/// Only raises the flag; the form closes on the next idle tick.
		/// </summary>
		public void DescalingStartDialog() { this.enableDescalingDialog = true; }
		string TRANSLATE(eMsgUsr i) { return Globals.getLocale().msg(i); }
		string TRANSLATE(eMsgUsr i, object p1) { return Globals.getLocale().msg(i, p1); }
		string TRANSLATE(eMsgProg i) { return Globals.getLocale().msg(i); }
		string TRANSLATE(eMsgSta i) { return Globals.getLocale().msg(i); }
		VMClocale getLocale() { return Globals.getLocale(); }
		/// <summary>
		/// Every accessor reads through Globals on each call; nothing is cached in the form.
		/// </summary>
		VMCstatus getVMCStatus() { return Globals.getVMCStatus(); }
		VMCdataAudit getVMCDataAudit() { return Globals.getVMCDataAudit(); }
		VMCdataFile getVMCDataFile() { return Globals.getVMCDataFile(); }
		VMCcom getVMCCom() { return Globals.getVMCCom(); }

		DateTime DateTimeFormStart;
		bool isSelStarted;
		/// <summary>
		/// These timers hold millisecond values from Globals.getTimeNowMSec, and 0 means inactive.
		/// </summary>
		long timeFirstEnteredPageSelNotAvailMSec;
		long timeToResetSugarBarLevel;
		long timeToUpdateSugarBarLevel;
		long timeisWaitingForCreditMsec;
		long timeRefreshSelAvailability;

		/// <summary>
		/// Last RFID jug presence seen by FormHandler; a change restarts the screen flow.
		/// </summary>
		bool prevRFIDJugPresence = false;
		bool prevIsNowHappyHour = false;
		bool happyHourStatusIsChanged = false;
		#region SET FORM
		string sLabelPresel = string.Empty;

		private void SetForm01()
		{
			Globals.DEBUGMSG("SetForm01()");
			// Ends any selection still pending before showing the menu, so no request is left open
			// across screens.
			getVMCStatus().endSelectionIfStillPending("1611");
			this.FormStatus = 1;
			this.DateTimeFormStart = DateTime.Now;
			this.TimerForm = 0;
			this.sCreditText = "";
			// Navigation processing is off while the page is replaced and turned back on at the
			// end, so the load started here is not parsed as a customer action.
			enableWebNav(false, "1616");

			string sUrl = Utils.ComposeUrlParam(this.LanguageNum);
			// The first load, or any change in availability or happy hour, goes through
			// Config.html with the full configuration string. Otherwise the menu page is reloaded
			// when it is showing, or standby is loaded when it is not already showing.
			if (this.isFirstLoadForm01 || getVMCStatus().SelectionsAvailability_isChanged || this.happyHourStatusIsChanged)
			{
				this.isFirstLoadForm01 = false;
				getVMCStatus().SelectionsAvailability_isChanged = false;
				string sConfigUrl = getVMCDataFile().GetConfigStringUrlParameter();
				sConfigUrl += sUrl;
				Utils.mySetWebBroser(this.webBrowser1, Globals.getDirectories().GUIdirPath + "/web/Config.html", sConfigUrl);
			}
			else
			{
				try
				{
					// webBrowser1.Url is null before the first navigation; the empty catch then
					// skips the reload.
					if (this.webBrowser1.Url.OriginalString.IndexOf("pageMenu.html") >= 0)
					{
						string url = Globals.getDirectories().GUIdirPath + "/web/pageMenu.html";
						Utils.mySetWebBroser(this.webBrowser1, url, sUrl);
					}
					else if (this.webBrowser1.Url.OriginalString.IndexOf("pageStandby01.html") < 0)
					{
						Utils.mySetWebBroser(this.webBrowser1, Globals.getDirectories().Web01Standby, sUrl);
					}
				}
				catch
				{
				}
				if (this.myProgressBarPresent) this.SetProgressBarVisible(false);
			}

			// Showing the native sugar bar also resets the sugar level to the default, so every
			// return to the menu starts from the default.
			this.ShowSugarBar();
			if (this.myCuteSugarBarPresent) this.cuteSugarBar.Focus();
			else this.SugarBar.Focus();

			enableWebNav(true, "1647");
			this.updateWebBroswerSugarBarLevel();
		}

		/// <summary>
		/// Drink screen. Resets the timing fields, hides the credit and clears the big message,
		/// loads the last selection's page with the remaining credit, then shows the progress bar
		/// and hides the sugar controls.
		/// </summary>
		private void SetForm04()
		{
			Globals.DEBUGMSG("SetForm04()");
			this.FormStatus = 4;
			this.DateTimeFormStart = DateTime.Now;
			this.TimerForm = 0;
			this.isSelStarted = false;
			this.sCreditText = "";
			this.labelCredit.Visible = false;
			this.labBigMessage_setText("", -1);

			string sUrl = this.sLastSelUrlParameter;
			try
			{
				string sCredit = "";
				// Remaining credit is the credit before the drink minus the GPU price, floored at
				// 0. Example: 2.00 before and price 0.50 give "1.50".
				if (getVMCStatus().LastCreditBeforeDrink > getVMCStatus().SelPriceGPU)
				{
					sCredit = getVMCDataFile().GetMoneyWithDecimalString(getVMCStatus().LastCreditBeforeDrink - getVMCStatus().SelPriceGPU);
				}
				else
				{
					sCredit = getVMCDataFile().GetMoneyWithDecimalString(0u);
				}
				// Everything from "Credit=" on is replaced, so parameters after it (NoRest, Price,
				// Time) are dropped, and "&Time=<total>" is appended. Without "Credit=", IndexOf
				// gives -1, Substring throws, and the catch keeps the unmodified parameters.
				this.sLastSelUrlParameter = this.sLastSelUrlParameter.Substring(0, this.sLastSelUrlParameter.IndexOf("Credit=")) + "Credit=" + sCredit;
				sUrl = this.sLastSelUrlParameter + "&Time=" + getVMCDataFile().GetTotalTimeSelection(getVMCStatus().SelectionPressed).ToString();
			}
			catch (Exception)
			{
			}

			enableWebNav(true, "1684");
			if (this.isWebNavEnabled())
			{
				this.webBrowser1.Stop();
				this.webBrowser1.Refresh();
				Utils.mySetWebBroser(this.webBrowser1, Globals.getDirectories().GetSelWebPage(getVMCStatus().SelectionLast), sUrl);
			}

			if (this.myProgressBarPresent)
			{
				this.SetProgressBarVal(0);
				this.SetProgressBarVisible(true);
			}
			// Taken from SelectionPressed and used as the progress-bar divisor in FormHandler.
			this.totalSelTime = getVMCDataFile().GetTotalTimeSelection(getVMCStatus().SelectionPressed);
			this.HideSugarBar();
		}

		/// <summary>
		/// End screen: loads the end page of the last selection with the stored parameters and
		/// hides the progress bar.
		/// </summary>
		private void SetForm10()
		{
			Globals.DEBUGMSG("SetForm10()");
			this.FormStatus = 10;
			this.DateTimeFormStart = DateTime.Now;
			this.TimerForm = 0;
			this.sCreditText = "";
			this.webBrowser1.Stop();
			this.webBrowser1.Refresh();
			string sUrl = this.sLastSelUrlParameter;
			Utils.mySetWebBroser(this.webBrowser1, Globals.getDirectories().GetSelEndWebPage(getVMCStatus().SelectionLast), sUrl);
			if (this.myProgressBarPresent) this.SetProgressBarVisible(false);
		}

		/// <summary>
		/// Stamps the end state and then calls SetForm01, which sets FormStatus to 1 and restamps
		/// the same fields, so the form lands on the menu.
		/// </summary>
		private void SetForm11()
		{
			Globals.DEBUGMSG("SetForm11()");
			this.FormStatus = 11;
			this.DateTimeFormStart = DateTime.Now;
			this.TimerForm = 0;
			this.sCreditText = "";
			this.SetForm01();
		}

		/// <summary>
		/// Out-of-order screen: hides the no-change warning, backs up the logs tagged with the
		/// error string, and loads the out-of-order page with the error code and its description.
		/// </summary>
		private void SetForm20()
		{
			Globals.DEBUGMSG("SetForm20()");
			this.FormStatus = 20;
			this.LabNoRest_setText("");
			this.DateTimeFormStart = DateTime.Now;
			this.TimerForm = 0;
			this.sCreditText = "";
			this.webBrowser1.Stop();
			this.webBrowser1.Refresh();
			string sUrl = "ErrorCode=" + getVMCStatus().VMCerrorCodeString + "&ErrorDesc=" + getLocale().getOFFDescription(getVMCStatus().VMCerrorCodeString);
			getVMCDataAudit().backupLogFiles(sUrl);
			Utils.mySetWebBroser(this.webBrowser1, Globals.getDirectories().Web20OutOfOrder, sUrl);
			this.updateWebBroswerSugarBarLevel();
		}

		/// <summary>
		/// The bar runs from 0 to 6, and DeltaSug is bar+MinValDelta, so bar 0 means MinValDelta
		/// and bar 6 means MinValDelta+6. Each click restarts the 90-tick return to the default.
		/// </summary>
		private void SugarMinus_Click(object sender, System.EventArgs e)
		{
			Globals.DEBUGMSG("Form38::SugarMinus_Click()");
			int val = this.GetSugarBarVal();
			if (val > 0) val--;
			this.SetSugarBarVal(val);
			getVMCStatus().DeltaSug = val + VMCstatus.MinValDelta;
			this.sugarChangedFlag = true;
			this.sugarChangedCounter = 0;
		}

		private void SugarPlus_Click(object sender, System.EventArgs e)
		{
			Globals.DEBUGMSG("Form38::SugarPlus_Click()");
			int val = this.GetSugarBarVal();
			if (val < 6) val++;
			this.SetSugarBarVal(val);
			getVMCStatus().DeltaSug = val + VMCstatus.MinValDelta;
			this.sugarChangedFlag = true;
			this.sugarChangedCounter = 0;
		}

		/// <summary>
		///  Enable Presel
		///  sato => Sel cup is now enabled for a tot number of seconds
		/// </summary>
		/// <param name="SelNumP"> Sel number</param>
		/// <param name="PreselIndex"> Presel index</param>
		public void EnablePresel(byte SelNumP, byte PreselIndex)
		{
			sLabelPresel = string.Empty;
			if (PreselIndex != 0 && this.labelStatus.Text != string.Empty)
			{
				sLabelPresel += this.labelStatus.Text + " - ";
			}
			if (getVMCDataFile().isTherePreSel_NoCup == true)
			{
				sLabelPresel += TRANSLATE(eMsgUsr.MyCupOptionActivated);
			}
			else
			{
				sLabelPresel += Globals.getLocale().GetMsgSel(SelNumP-1);
			}

			if (this.StatusString != string.Empty)
			{
				sLabelPresel = sLabelPresel + " - " + this.StatusString;
			}
			this.labBigMessage_setText(sLabelPresel, 12000);
		}
		public void DisablePresel()
		{
			// Empty text with a 0 ms duration removes the preselection message.
			this.labBigMessage_setText("", 0);
			sLabelPresel = "";
		}
		/// <summary>
		/// True when the GUI draws its own sugar controls. The native bar is then never shown, and
		/// sugar and other deltas are read from the selection URL.
		/// </summary>
		private bool mySugarBarCustomGUIPresent = false;
		private bool myCuteSugarBarPresent = false;
		Control SugarMinus;
		private PictureBox SugarMinusPicture;
		Control SugarPlus;
		private PictureBox SugarPlusPicture;
		private cuteProgressBar cuteSugarBar = null;

		//+++++++++++++++++++++++++++++++++++++++++++++++++++++++
		// DOOR OPEN MAGNET
		//+++++++++++++++++++++++++++++++++++++++++++++++++++++++

		class DoorOpenMagnet
		{
			public string pinEntered;
			public UInt16 pinCodeRFID;

			DateTime timeStarted;
			/// <summary>
			/// STANDBY waits for an RFID unlock request, SHOWPANEL collects PIN digits, END clears
			/// the RFID data and returns to STANDBY after 2 s.
			/// </summary>
			public enum eStatus { STANDBY, SHOWPANEL, END };
			eStatus status;

			public const int NUM_SEC_TIMEOUT_INITIAL = 12;
			public const int NUM_SEC_TIMEOUT_INTRAKEY = 6;

			public DoorOpenMagnet()
			{
				status = eStatus.STANDBY;
			}
			public eStatus getStatus() { return this.status; }
			public void enterStatus_SHOWPANEL()
			{
				this.status = eStatus.SHOWPANEL;

				this.pinEntered = "";
				this.pinCodeRFID = 0;
				this.resetTimer();
			}
			public void enterStatus_END()
			{
				this.status = eStatus.END;
			}

			public void enterStatus_STANDBY()
			{
				this.status = eStatus.STANDBY;
			}

			/// <summary>
			/// The same stopwatch times the 600 ms gap after each digit and the 2 s hold in END.
			/// </summary>
			public void resetTimer() { this.timeStarted = System.DateTime.Now; }
			public int getMSecElapsed()
			{
				return (int)((DateTime.Now - this.timeStarted).TotalMilliseconds);
			}


		}
		DoorOpenMagnet doorMag = new DoorOpenMagnet();
		string sLastSelUrlParameter = "";

		/// <summary>
		/// Runs once per idle tick. An RFID card whose codeB matches one of the four configured IDs
		/// opens the PIN pad; the entered digits are then compared with a 4-digit code taken from
		/// the card ID.
		/// </summary>
		public void DoorOpenMagnet_Gestione()
		{
			switch (this.doorMag.getStatus())
			{
				case DoorOpenMagnet.eStatus.STANDBY:
					if (getVMCStatus().RFID_unlockDoor_present == true)
					{
						getVMCStatus().RFID_unlockDoor_present = false;

						if (getVMCStatus().RFID_codeB == getVMCDataFile().VMCAdv.ID_A ||
							getVMCStatus().RFID_codeB == getVMCDataFile().VMCAdv.ID_B ||
							getVMCStatus().RFID_codeB == getVMCDataFile().VMCAdv.ID_C ||
							getVMCStatus().RFID_codeB == getVMCDataFile().VMCAdv.ID_D)
						{
							this.sLabelPresel = "";
							this.labBigMessage_setText("PIN:", 12000);
							this.doorMag.enterStatus_SHOWPANEL();
							getVMCCom().TouchPosX = 0;
							getVMCStatus().LastSelectionKeyPressed = 0;
							// Places the PIN panel just above the status label, centred
							// horizontally.
							this.panelPinCode.Top = labelStatus.Top - panelPinCode.Height;
							this.panelPinCode.Left = (VMCConfig.getScreenW() - panelPinCode.Width) / 2;
							this.panelPinCode.Show();
							this.panelPinCode.BringToFront();
						}
						else
						{
							this.labBigMessage_setText("RFID code error", 12000);
						}

					}
					break;

				case DoorOpenMagnet.eStatus.SHOWPANEL:
					// The panel ends as soon as the big message is hidden. Its 12 s and 6 s
					// durations are therefore the PIN entry timeouts.
					if (this.labBigMessage.Visible == false)
					{
						this.doorMag.enterStatus_END();
					}
					else if (this.doorMag.getMSecElapsed() >= 600)
					{
						// Touches are accepted only 600 ms after the panel opened or after the
						// last digit. Earlier touches are cleared. A TouchPosX of 10 means the
						// digit 0.
						if (getVMCCom().TouchPosX != 0 && getVMCCom().TouchPosX <= 10)
						{
							if (getVMCCom().TouchPosX == 10)
							{
								this.doorMag.pinEntered += "0";
							}
							else
							{
								this.doorMag.pinEntered += getVMCCom().TouchPosX.ToString();
							}
							this.labBigMessage_addText("*", 6000);
							// Expected PIN = (low ID byte + 256*high ID byte) mod 10000, padded to
							// 4 digits, with every '0' replaced by '1'. Example: bytes 52 and 18
							// give 52+4608=4660, "4660", then "4661".
							this.doorMag.pinCodeRFID = (UInt16)(getVMCStatus().PaymentCashLess_ID_array[0] + 256 * getVMCStatus().PaymentCashLess_ID_array[1]);
							this.doorMag.pinCodeRFID = (UInt16)(this.doorMag.pinCodeRFID % 10000);
							this.doorMag.resetTimer();
							string pinCodeRFID = this.doorMag.pinCodeRFID.ToString().PadLeft(4, '0').Replace("0", "1");
							getVMCCom().TouchPosX = 0;
							// The PIN is checked once it has 4 digits; a match unlocks the door.
							// Either way the request flag is cleared and the machine goes to END.
							if (this.doorMag.pinEntered.Length == pinCodeRFID.Length)
							{
								getVMCStatus().RFID_unlockDoor_present = false;
								if (this.doorMag.pinEntered == pinCodeRFID)
								{
									this.labBigMessage_setText("PIN OK", 5000);
									getVMCStatus().UnlockDoor();
								}
								else
								{
									this.labBigMessage_setText("Wrong PIN", 5000);
								}
								this.doorMag.enterStatus_END();
							}
						}
					}
					else
					{
						getVMCCom().TouchPosX = 0; //Tolgo il rumore
					}
					break;

				case DoorOpenMagnet.eStatus.END:
					this.sLabelPresel = "";
					this.panelPinCode.Hide();
					// Clears the RFID request and card ID on every END tick. After 2 s it clears
					// stray touches and keys and returns to STANDBY.
					getVMCStatus().RFID_unlockDoor_present = false;
					getVMCStatus().PaymentCashLess_ID_array[0] = 0;
					getVMCStatus().PaymentCashLess_ID_array[1] = 0;
					getVMCStatus().PaymentCashLess_ID = 0;
					if (this.doorMag.getMSecElapsed() >= 2000)
					{
						getVMCCom().TouchPosX = 0; //Tolgo il rumore per 2sec
						getVMCStatus().LastSelectionKeyPressed = 0; //Tolgo il rumore per 2sec
						this.doorMag.enterStatus_STANDBY();
						this.labBigMessage_setText("", 0);
					}
					break;

			}
		}
		#endregion SET FORM
		/// <summary>
		/// Builds the drink progress bar. When a custom GUI handles progress, nothing is created. A
		/// progress-bar config gives a cuteProgressBar built from it; otherwise a default bar goes
		/// at the bottom-right. Both start hidden at 70.
		/// </summary>
		private void AddmyProgressbar()
		{
			bool isProgressBarCustomGUIPresent;
			isProgressBarCustomGUIPresent = Globals.getDirectories().GetProgressBarInfo(1);
			if (Globals.getDirectories().isProgressBarCustomGUIPresent) 
			{
				this.myProgressBarPresent = false;
				return;
			}
			
			this.myProgressBarPresent = true;

			if (isProgressBarCustomGUIPresent)
			{
				#region CUTE CONFIG FILE PARSE
				this.myProgressBar = new cuteProgressBar();
				if (Globals.getDirectories().PB_draw_background == 0)
					myProgressBar.BackgroundDrawMethod = cuteProgressBar.DrawMethod.DrawPicture;
				else
					myProgressBar.BackgroundDrawMethod = cuteProgressBar.DrawMethod.Color;

				myProgressBar.BackgroundLeadingSize = Globals.getDirectories().PB_leading_background;

				// Background bitmap
				if (Globals.getDirectories().PB_img_background != "") 
				{ 
					myProgressBar.BackgroundPicture = new Bitmap(Globals.getDirectories().PB_img_background); 
				}
				myProgressBar.BackgroundTrailingSize = Globals.getDirectories().PB_trailing_background;

				if (Globals.getDirectories().PB_draw_foreground == 0)
					myProgressBar.ForegroundDrawMethod = cuteProgressBar.DrawMethod.DrawPicture;
				else
					myProgressBar.ForegroundDrawMethod = cuteProgressBar.DrawMethod.Color;

				myProgressBar.ForegroundLeadingSize = Globals.getDirectories().PB_leading_foreground;

				// Foreground bitmap
				if (Globals.getDirectories().PB_img_foreground != "") 
				{ 
					myProgressBar.ForegroundPicture = new Bitmap(Globals.getDirectories().PB_img_foreground); 
				}
				myProgressBar.ForegroundTrailingSize = Globals.getDirectories().PB_trailing_foreground;

				// Posizione
				myProgressBar.Location = new Point(Globals.getDirectories().PB_posX, Globals.getDirectories().PB_posY);
				// Animazione basata su immagine o pattern...
				if (Globals.getDirectories().PB_marquee_mode == 0) 
					myProgressBar.Marquee = cuteProgressBar.MarqueeStyle.Standard;
				else if (Globals.getDirectories().PB_marquee_mode == 1) 
					myProgressBar.Marquee = cuteProgressBar.MarqueeStyle.Image;
				else 
					myProgressBar.Marquee = cuteProgressBar.MarqueeStyle.NewImage;

				myProgressBar.MarqueeWidth = Globals.getDirectories().PB_marquee_width;

				// Max e min value
				myProgressBar.Maximum = 100;
				myProgressBar.Minimum = 0;
				myProgressBar.Name = "myProgressBar";
				if (Globals.getDirectories().PB_draw_overlay == 0)
					myProgressBar.OverlayDrawMethod = cuteProgressBar.DrawMethod.DrawPicture;
				else
					myProgressBar.OverlayDrawMethod = cuteProgressBar.DrawMethod.Color;

				myProgressBar.OverlayLeadingSize = Globals.getDirectories().PB_leading_overlay;

				// Overlay bitmap
				if (Globals.getDirectories().PB_img_overlay != "") 
				{ 
					myProgressBar.OverlayPicture = new Bitmap(Globals.getDirectories().PB_img_overlay); 
				}

				myProgressBar.OverlayTrailingSize = Globals.getDirectories().PB_trailing_overlay;
				myProgressBar.Size = new Size(Globals.getDirectories().PB_dimX, Globals.getDirectories().PB_dimY);

				if (Globals.getDirectories().PB_mode == 0) 
					myProgressBar.Type = cuteProgressBar.BarType.Classical; 
				else 
					myProgressBar.Type = cuteProgressBar.BarType.Vista;

				myProgressBar.Value = 70;
				myProgressBar.Visible = false; 

				#endregion
				this.Controls.Add(myProgressBar);
				this.myProgressBar.BringToFront();
			}
			else
			{
				//--------------------------------------------------
				// Nessun file di configurazione trovato, uso i default
			
				this.myProgressBarVista = new cuteProgressBarVista();

				// Default size 384x48, placed 40 px from the right and bottom edges. On 800x600 it
				// lands at (376, 512).
				this.myProgressBarVista.Size = new Size(300+4+80, 48);
				this.myProgressBarVista.Location = new Point(VMCConfig.getScreenW() - myProgressBarVista.Width - 40, VMCConfig.getScreenH() - myProgressBarVista.Height - 40);
				this.myProgressBarVista.Name = "myProgressBar";
				this.myProgressBarVista.Value = 70;
				this.myProgressBarVista.Visible = false; 
				
				this.Controls.Add(myProgressBarVista);
				this.myProgressBarVista.BringToFront();
			}
		}
		/// <summary>
		/// Use whichever bar exists; callers check myProgressBarPresent before calling.
		/// </summary>
		private int GetProgressBarVal() { if (myProgressBar != null) return myProgressBar.Value; else return this.myProgressBarVista.Value; }
		private void SetProgressBarVal(int val) { if (myProgressBar != null) myProgressBar.Value = val; else this.myProgressBarVista.Value = val; }
		private void SetProgressBarVisible(bool isVisible) {
			if (this.myProgressBar != null)
			{
				if (isVisible)
				{
					this.myProgressBar.Visible = true;
					this.myProgressBar.BringToFront();
				}
				else
				{
					this.myProgressBar.Visible = false;
				}
			}
			else
			{
				if (isVisible)
				{
					this.myProgressBarVista.Visible = true;
					this.myProgressBarVista.BringToFront();
				}
				else
				{
					this.myProgressBarVista.Visible = false;
				}
			}
		}
		/// <summary>
		/// Sets up the sugar controls. The SugarMinus and SugarPlus references start as the
		/// designer buttons and become PictureBoxes when the config supplies images. With a custom
		/// sugar GUI nothing native is set up, and ShowSugarBar does nothing.
		/// </summary>
		private void AddmySugarbar()             
		{
			this.myCuteSugarBarPresent = Globals.getDirectories().GetSugarBarInfo();

			//
			// SugarMinus and SugarPlus include custom Picture
			//
			this.SugarMinus = SugarMinusButton;
			this.SugarPlus= SugarPlusButton;

			if (Globals.getDirectories().isSugarBarCustomGUIPresent)
			{
				this.mySugarBarCustomGUIPresent = true;
				return; 
			}

			this.mySugarBarCustomGUIPresent = false;
			
			// The native bar sits 110 px above the bottom and the buttons 80 px above it, all
			// shifted right by screen width minus 380.
			this.SugarBar.Top = VMCConfig.getScreenH() - 80 - 30;
			this.SugarMinusButton.Top = VMCConfig.getScreenH() - 80;
			this.SugarPlusButton.Top = VMCConfig.getScreenH() - 80;
			this.SugarBar.Left += VMCConfig.getScreenW() - 380;
			this.SugarMinusButton.Left += VMCConfig.getScreenW() - 380;
			this.SugarPlusButton.Left += VMCConfig.getScreenW() - 380;

			this.SugarBar.Minimum = 0;
			this.SugarBar.Maximum = 6;
			this.SugarMinusButton.Font = new System.Drawing.Font("Verdana", 12f, FontStyle.Bold);
			this.SugarPlusButton.Font = new System.Drawing.Font("Verdana", 12f, FontStyle.Bold);
			this.SugarMinusButton.ForeColor = System.Drawing.Color.Gray;
			this.SugarPlusButton.ForeColor = this.SugarMinusButton.ForeColor;
			this.SugarMinusButton.BackColor = System.Drawing.Color.White;
			this.SugarPlusButton.BackColor = this.SugarMinusButton.BackColor;

			this.SugarBar.BringToFront();
			this.SugarBar.Visible = false;
			this.SugarMinusButton.Visible = false;
			this.SugarPlusButton.Visible = false;

			// The bar index is DeltaSug minus MinValDelta, so the default level maps into the 0..6
			// range.
			this.SugarBar.Value = getVMCStatus().DeltaSugDefault - VMCstatus.MinValDelta;
			this.SugarPlusButton.Text = TRANSLATE(eMsgUsr.SugarPlus);
			this.SugarPlusButton.Click += new System.EventHandler(this.SugarPlus_Click);
			this.SugarMinusButton.Text = TRANSLATE(eMsgUsr.SugarMinus);
			this.SugarMinusButton.Click += new System.EventHandler(this.SugarMinus_Click);

			if (this.myCuteSugarBarPresent == true)
			{
				//
				// SUGAR PROGRESSBAR
				//
				this.cuteSugarBar = new cuteProgressBar();

				this.cuteSugarBar.Maximum = 6;
				this.cuteSugarBar.Minimum = 0;
				this.cuteSugarBar.Value = getVMCStatus().DeltaSugDefault - VMCstatus.MinValDelta; 
				this.cuteSugarBar.Name = "cuteSugarBar";

				if (Globals.getDirectories().SB_draw_background == 0)
					cuteSugarBar.BackgroundDrawMethod = cuteProgressBar.DrawMethod.DrawPicture;
				else
					cuteSugarBar.BackgroundDrawMethod = cuteProgressBar.DrawMethod.Color;

				cuteSugarBar.BackgroundLeadingSize = Globals.getDirectories().SB_leading_background;

				// Background bitmap
				if (Globals.getDirectories().SB_img_background != "") 
				{ 
					cuteSugarBar.BackgroundPicture = new Bitmap(Globals.getDirectories().SB_img_background); 
				}
				cuteSugarBar.BackgroundTrailingSize = Globals.getDirectories().SB_trailing_background;

				if (Globals.getDirectories().SB_draw_foreground == 0)
					cuteSugarBar.ForegroundDrawMethod = cuteProgressBar.DrawMethod.DrawPicture;
				else
					cuteSugarBar.ForegroundDrawMethod = cuteProgressBar.DrawMethod.Color;

				cuteSugarBar.ForegroundLeadingSize = Globals.getDirectories().SB_leading_foreground;

				// Foreground bitmap
				if (Globals.getDirectories().SB_img_foreground != "") 
				{ 
					cuteSugarBar.ForegroundPicture = new Bitmap(Globals.getDirectories().SB_img_foreground); 
				}
				cuteSugarBar.ForegroundTrailingSize = Globals.getDirectories().SB_trailing_foreground;

				if (Globals.getDirectories().SB_marquee_mode == 0) 
					cuteSugarBar.Marquee = cuteProgressBar.MarqueeStyle.Standard;
				else if (Globals.getDirectories().SB_marquee_mode == 1)
					cuteSugarBar.Marquee = cuteProgressBar.MarqueeStyle.Image;
				else 
					cuteSugarBar.Marquee = cuteProgressBar.MarqueeStyle.NewImage;
            
				cuteSugarBar.MarqueeWidth = Globals.getDirectories().SB_marquee_width;
				if (Globals.getDirectories().SB_draw_overlay == 0)
					cuteSugarBar.OverlayDrawMethod = cuteProgressBar.DrawMethod.DrawPicture;
				else
					cuteSugarBar.OverlayDrawMethod = cuteProgressBar.DrawMethod.Color;

				cuteSugarBar.OverlayLeadingSize = Globals.getDirectories().SB_leading_overlay;

				// Overlay bitmap
				if (Globals.getDirectories().SB_img_overlay != "") 
				{ 
					cuteSugarBar.OverlayPicture = new Bitmap(Globals.getDirectories().SB_img_overlay); 
				}

				cuteSugarBar.OverlayTrailingSize = Globals.getDirectories().SB_trailing_overlay;

				if (Globals.getDirectories().SB_mode == 0) 
					this.cuteSugarBar.Type = cuteProgressBar.BarType.Classical;
				else 
					this.cuteSugarBar.Type = cuteProgressBar.BarType.Vista;

				cuteSugarBar.Size = new Size(Globals.getDirectories().SB_dimX, Globals.getDirectories().SB_dimY);
				cuteSugarBar.Location = new Point(Globals.getDirectories().SB_posX, Globals.getDirectories().SB_posY);

				this.Controls.Add(cuteSugarBar);
				// The designer bar is removed from the form once the configured bar replaces it.
				// GetSugarBarVal and SetSugarBarVal then use cuteSugarBar.
				this.Controls.Remove(SugarBar);
				this.cuteSugarBar.BringToFront();
				this.cuteSugarBar.Visible = false;

				if (Globals.getDirectories().SB_isThereImagePlusMinus == false)
				{
					//Location relative to vmcsugarbar
					SugarMinus.Location = new Point(this.cuteSugarBar.Left - 60, this.cuteSugarBar.Top + this.cuteSugarBar.Height + 20);
					SugarMinus.BackColor = Globals.getDirectories().SB_CMB;
					SugarMinus.ForeColor = Globals.getDirectories().SB_CMF;
					SugarPlus.Location = new Point(this.cuteSugarBar.Left + this.cuteSugarBar.Width - SugarPlus.Width + 60, this.cuteSugarBar.Top + this.cuteSugarBar.Height + 20);
					SugarPlus.BackColor = Globals.getDirectories().SB_CPB;
					SugarPlus.ForeColor = Globals.getDirectories().SB_CPF;
				}
				else
				{ 
					// With images, each PictureBox takes over its button's role and click handler,
					// and the designer buttons are removed from the form.
					SugarMinusPicture = new PictureBox();
					Bitmap BMMinus = new Bitmap(Globals.getDirectories().SB_PicMinus);
					SugarMinusPicture.Size = new Size(BMMinus.Width, BMMinus.Height);
					SugarMinusPicture.Image = BMMinus;
					SugarMinusPicture.Name = "SugarMinusPicture";
					SugarMinusPicture.Location = new Point(Globals.getDirectories().SB_PicMinus_posX, Globals.getDirectories().SB_PicMinus_posY);
					SugarMinus = SugarMinusPicture;
					SugarMinus.Click += new EventHandler(this.SugarMinus_Click);
					this.Controls.Add(SugarMinus);
					this.Controls.Remove(SugarMinusButton);
					SugarPlusPicture = new PictureBox();
					BMMinus = new Bitmap(Globals.getDirectories().SB_PicPlus);
					SugarPlusPicture.Size = new Size(BMMinus.Width, BMMinus.Height);
					SugarPlusPicture.Image = BMMinus;
					SugarPlusPicture.Name = "SugarPlusPicture";
					SugarPlusPicture.Location = new Point(Globals.getDirectories().SB_PicPlus_posX, Globals.getDirectories().SB_PicPlus_posY);
					SugarPlus = SugarPlusPicture;
					SugarPlus.Click += new EventHandler(this.SugarPlus_Click);
					this.Controls.Add(SugarPlus);
					this.Controls.Remove(SugarPlusButton);
				}
			}

			this.SugarMinus.BringToFront();
			this.SugarPlus.BringToFront();

		}
		/// <summary>
		/// Switches between the configured and the designer bar with myCuteSugarBarPresent.
		/// </summary>
		int GetSugarBarVal() { if (this.myCuteSugarBarPresent) return cuteSugarBar.Value; else return this.SugarBar.Value; }
		void SetSugarBarVal(int val) { if (this.myCuteSugarBarPresent) cuteSugarBar.Value = val; else this.SugarBar.Value = val; }

		void SetSugarBarVisible(bool isVisible)
		{
			if (this.myCuteSugarBarPresent)
			{
				if (isVisible)
				{
					this.cuteSugarBar.Visible = true;
				}
				else
				{
					this.cuteSugarBar.Visible = false;
				}
			}
			else
			{
				if (isVisible)
				{
					this.SugarBar.Visible = true;
				}
				else
				{
					this.SugarBar.Visible = false;
				}
			}
		}
		void ShowSugarBar()
		{
			if (this.mySugarBarCustomGUIPresent)
			{
			}
			else
			{
				this.SetSugarBarVisible(true);
				this.SugarMinus.Visible = true;
				this.SugarPlus.Visible = true;
				// Showing the bar resets DeltaSug and the bar to the default and stops the pending
				// 90-tick reset.
				getVMCStatus().DeltaSug = getVMCStatus().DeltaSugDefault;
				this.SetSugarBarVal(getVMCStatus().DeltaSugDefault - VMCstatus.MinValDelta);
				this.sugarChangedFlag = false;
			}
		}
		void HideSugarBar()
		{
				this.SetSugarBarVisible(false);
				this.SugarMinus.Visible = false;
				this.SugarPlus.Visible = false;
		}
		//+++++++++++++++++++++++++++++++++++++++
		// set global form status
		private eVMCSelectionAvailError CheckSelAvailability()
		{
			eVMCSelectionAvailError err;
			byte iPreSel = getVMCStatus().SelectionPressed;

			// When UNLOCK is not granted every selection counts as Disabled; otherwise
			// availability is checked in FULL lock mode.
			if (getVMCDataFile().VMC_lockMode.IsGranted(eLockMode.UNLOCK) == false)
			{
				err = eVMCSelectionAvailError.Disabled;
			}
			else
			{
				err = getVMCStatus().isSelectionAvailableEx(iPreSel, true, eLockMode.FULL);
			}

			// Any error ends the selection, logs the event and loads the not-available page with
			// the numeric error code as sCode.
			if (err != eVMCSelectionAvailError.None)
			{
				Globals.DEBUGMSG("Aborting selection => err =" + getVMCStatus().translateSelectionAvailError(err));
				getVMCStatus().EndSelection(false);
				getVMCDataAudit().WriteEvent_SelectionNotAvailable(iPreSel, err);
				string sUrl = Utils.ComposeUrlParam(this.LanguageNum);
				sUrl += "&sCode=" + ((int)err).ToString();
				this.webBrowser1.Stop();
				this.webBrowser1.Refresh();
				Utils.mySetWebBroser(this.webBrowser1, Globals.getDirectories().Web21SelNotAvailable, sUrl);
			}
			return err;
		}

		//---------------------------------------
		#region CLASS FORM 38 _ CONTROL LIBRARY CODE 
		//---------------------------------------
		
		private void buttonRestart_Click(object sender, System.EventArgs e)
		{
			// The backlight is forced on first. During web updater states 1..20 the restart is
			// refused; otherwise idle work stops and the form closes with FORCE_RESTART.
			Globals.getVMCDataFile().BacklightForceOn();
			if (VMCConfig.hasWebUpdater() && getVMCDataFile().WebUpdaterStatus > 0 && getVMCDataFile().WebUpdaterStatus < 21)
			{
				return;
			}
			this.myTimerEnabled = false;
			this.closeWithRetCode(eFormRetCode.FORCE_RESTART);
		}

        private void buttonTicket_Click(object sender, EventArgs e)
        {
            // A ticket is queued only when no print request is pending and GameON is false.
            if (getVMCCom().RequestPrinter == 1) { return; }
            if (this.GameON == false)
            {
                getVMCCom().PreparePrintStringTicket();
                getVMCCom().RequestPrinter = 1;
            }
        }
		//--------------
		// Wbbrowser2:
		// Used to check succesfull freevend sel clicked for suvey: 
		private void webBrowser2_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
		{
			// Marks a free survey selection when a survey-end URL is seen. The next page selection
			// then runs in FreeVend mode.
			if (e.Url.ToString().Contains(sSurveyEndConstant))
			{
				this.FreeSelSurvey = 1;
			}
		}

		/// <summary>
		/// Starts true, so the first navigations are processed.
		/// </summary>
		bool bWebNavEnabled = true;

		//-------------------------------------------------
		private void WebUpdater_UpdateStatusLabel()
		{
			// Appends the updater state and, at state 20, the end codes and the exception text.
			// LabStatus_setText replaces the whole text when it differs, so the appended part does
			// not build up from tick to tick.
			if (getVMCDataFile().WebUpdaterStatus != 0)
			{
				string WebUpdateStrStatus = "";
				WebUpdateStrStatus += " *WebUpdater=" + getVMCDataFile().WebUpdaterStatus.ToString() + " ";
				switch (getVMCDataFile().WebUpdaterStatus)
				{
					case 1: WebUpdateStrStatus += "Starting web updater"; break;
					case 2: WebUpdateStrStatus += "Downloading..."; break;
					case 5: WebUpdateStrStatus += "Download ok, ready to install"; break;
					case 6: WebUpdateStrStatus += "Installing..."; break;
					case 21: WebUpdateStrStatus += "Restarting..."; break;
					case 20: 
						WebUpdateStrStatus += "Updater End";

						WebUpdateStrStatus += " -ConfigFileEnd=" + getVMCDataFile().getWebUpdaterRes_Dat_Status().ToString();

						WebUpdateStrStatus += " -GuiEnd=" + getVMCDataFile().WebUpdaterRes_GUI.ToString();
						switch (getVMCDataFile().WebUpdaterRes_GUI)
						{
							case 101: WebUpdateStrStatus += "Exception during download:"; break;
							case 102: WebUpdateStrStatus += "current GUI version file corrupted";  break;
							case 103: WebUpdateStrStatus += "no newer gui pack version"; break;
							case 104: WebUpdateStrStatus += "corrupted zip file"; break;
							case 105: WebUpdateStrStatus += "Exception during GUI install:"; break;
							case 106: WebUpdateStrStatus += "GUI pack too big"; break;
							case 107: WebUpdateStrStatus += "error during GUI pack move"; break;
						}
						WebUpdateStrStatus += getVMCDataFile().WebUpdaterExceptionString; 
						break;
					case 3:
					case 4:
						break;
				}
				this.LabStatus_addText(WebUpdateStrStatus);
				this.labelStatus.Visible = true;
			}
		}

		/// <summary>
		/// Installs a downloaded GUI pack. Each outcome is written to WebUpdaterRes_GUI: 3 while
		/// running, 4 on success, 104 bad zip, 106 too large, 107 copy failed, 105 exception.
		/// Everything runs on the UI thread with about 7 s of sleeps.
		/// </summary>
		private void WebUpdater_InstallGUI()
		{
			try
			{
				getVMCDataFile().WebUpdaterRes_GUI = 3;

				// The page is blanked twice and the progress bar disposed before the GUI folder is
				// replaced, with pauses, repaints and a forced collection in between.
				this.webBrowser1.Stop();
				this.webBrowser1.Navigate("about:blank");
				System.Threading.Thread.Sleep(3000);
				this.Refresh();
				System.Windows.Forms.Application.DoEvents();
				
				webBrowser1.Stop();
				webBrowser1.Navigate("about:blank");
				
				try
				{
					if (myProgressBar != null)
					{
						this.Controls.Remove(myProgressBar);
						myProgressBar.Dispose();
						myProgressBar = null;
					}
					else
					{
						this.Controls.Remove(myProgressBarVista);
						myProgressBarVista.Dispose();
						myProgressBarVista = null;
					}
				}
				catch (Exception) { }

				System.Threading.Thread.Sleep(1000);
				this.Refresh();
				System.Windows.Forms.Application.DoEvents();

				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();

				System.Threading.Thread.Sleep(3000);
				this.Refresh();
				System.Windows.Forms.Application.DoEvents();

				int res;
				res = Globals.getDirectories().ExtractZipContent(VMCdataFile.WebUpdater_tempGUI_zip_FilePath, "", getVMCDataFile().WebUpdater_destFolderGUI) ? 0 : 1;
				if (res != 0)
				{
					if (File.Exists(VMCdataFile.WebUpdater_tempGUI_zip_FilePath)) File.Delete(VMCdataFile.WebUpdater_tempGUI_zip_FilePath);
					getVMCDataFile().WebUpdaterRes_GUI = 104; // corrupted zip file
					return;
				}
				File.Delete(VMCdataFile.WebUpdater_tempGUI_zip_FilePath);

				double Size = Form00Boot.GetFolderSize(getVMCDataFile().WebUpdater_destFolderGUI);

				// GUI maxsize circa 1GB
				if (Size > (1024*1024*1000))
				{
					getVMCDataFile().WebUpdaterRes_GUI = 106;
					return;
				}

				string backupGUIdirPath = Globals.getDirectories().GUIdirPath + "_bak";
				if (Directory.Exists(backupGUIdirPath)) Directory.Delete(backupGUIdirPath, true);
				// A full update moves the current GUI to "_bak" and starts from an empty folder. A
				// partial update copies over the existing files.
				if (getVMCDataFile().WebUpdater_TypeOfGUIupdate == VMCdataFile.WebUpdater_TypeOfGUIupdate_Full)
				{
					if (Directory.Exists(Globals.getDirectories().GUIdirPath)) Directory.Move(Globals.getDirectories().GUIdirPath, backupGUIdirPath);
					Directory.CreateDirectory(Globals.getDirectories().GUIdirPath);
				}
				else
				{
					if (Directory.Exists(Globals.getDirectories().GUIdirPath) == false) Directory.CreateDirectory(Globals.getDirectories().GUIdirPath);
				}

				// If the copy fails, the backup is moved back in place of the partial GUI.
				if (Form00Boot.XdirectoryCopy(getVMCDataFile().WebUpdater_destFolderGUI, Globals.getDirectories().GUIdirPath, "*", "*", true/*recursive*/, 100) == false)
				{
					if (Directory.Exists(backupGUIdirPath))
					{
						if (Directory.Exists(Globals.getDirectories().GUIdirPath)) Directory.Delete(Globals.getDirectories().GUIdirPath, true);
						Directory.Move(backupGUIdirPath, Globals.getDirectories().GUIdirPath);
					}
					getVMCDataFile().WebUpdaterRes_GUI = 107;
					return;
				}

				// On success the backup is removed, the new version file replaces the current one,
				// and the extraction folder is deleted before the install is logged and reported.
				if (Directory.Exists(backupGUIdirPath)) Directory.Delete(backupGUIdirPath, true);
				if (File.Exists(getVMCDataFile().WebUpdater_currentGUI_ver_FilePath)) File.Delete(getVMCDataFile().WebUpdater_currentGUI_ver_FilePath);
				File.Move(VMCdataFile.WebUpdater_tempGUI_ver_FilePath, getVMCDataFile().WebUpdater_currentGUI_ver_FilePath);
				Directory.Delete(getVMCDataFile().WebUpdater_destFolderGUI, true);

				getVMCDataAudit().WriteEvent_WriteReadFile(VMCdataAudit.WriteReadFileType.WriteGUI);

				getVMCDataFile().WebUpdaterFTP_Send_GUI_install_OK_File();

				getVMCDataFile().WebUpdaterRes_GUI = 4;
			}
			catch (Exception ec)
			{
				getVMCDataFile().WebUpdaterRes_GUI = 105;
				getVMCDataFile().WebUpdaterExceptionString += (" * " + ec.Message);
			}
		}

		#endregion CLASS FORM 38 _ CONTROL LIBRARY CODE
		/// <summary>
		/// Set when a confirm page is waiting for the customer. onVMCComIdle then watches for the
		/// drink to start, for a 60 s timeout, or for the page to be left.
		/// </summary>
		private bool isPageConfirmRequestFlag = false;

		const string sSurveyEndConstant         = "/SurveyEnd.html";
		/// <summary>
		/// Matched as "/pageSel" followed by exactly two characters and ".html"; those two
		/// characters are the selection number.
		/// </summary>
		const string sPageSelConstant           = "/pageSel";
		const string sPageMenuConstant          = "/pageMenu.html";
		const string sPageConfirmConstant       = "pageConfirm.html";
        const string sPageConfirmCashlessConstant=     "pageConfirmCard.htm";
        const string sPageConfirmCashlessConstant_B =  "pageConfirmCard2.htm";
		const string sPageWasingCupStation      = "pageSelNotAvailableWashing.html";

		bool isCashlessSalesRequest = false;
		/// <summary>
		/// Turns page navigations into selections. Disabled or repeated URLs are skipped, timers
		/// are armed, and in the menu state a confirm or pageSelNN URL is parsed, validated and
		/// checked. It then requests the CPU, waits for confirmation, or returns to the menu.
		/// </summary>
		void webBrowser1_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
		{
			string url = e.Url.ToString();

			if (this.isWebNavEnabled() == false)
			{
				// Confirm pages always pass and turn navigation back on.
				if (url.Contains("pageConfirm") == true)
				{
					enableWebNav(true, "3815");
				}
				else
				{
					Globals.DEBUGMSG("NAV     D I S A B L E D: " + url);
					return;
				}
			}

			if (url == this.myUrl_old) return;
			this.myUrl_old = url;
			this.sCreditText = "";

			if (url.IndexOf("pageSelNotAvailable.html") > 0)
			{
				this.timeFirstEnteredPageSelNotAvailMSec = Globals.getTimeNowMSec();
			}
			else
			{
				this.timeFirstEnteredPageSelNotAvailMSec = 0;
			}
			Globals.DEBUGMSG("NAV: " + url);

			// Schedules the sugar-level push to the new page 100 ms from now; onVMCComIdle
			// performs it.
			this.timeToUpdateSugarBarLevel = Globals.getTimeNowMSec() + 100; // ritarda di 1/10 di secondo l'aggiornamento del valore sulla barretta

			// A plain menu URL, while some selection is unavailable, is redirected through
			// LoadHtmlMenuPage. URLs that already carry KoSel= or SA= pass.
			if (url.Contains("pageMenu.html") == true &&
				getVMCStatus().SelectionsAvailability_isThereOneUnavailable == true &&
				url.Contains("KoSel=") == false &&
				url.Contains("SA=") == false)
			{
				this.LoadHtmlMenuPage("6666");
				return;
			}

			//+++++++++++++++++++++++++++++++++++++++++

			if (this.FormStatus == 1)
			{
				if (url.IndexOf("pageMenu.html") > 0)
				{
					getVMCStatus().endSelectionIfStillPending("3853");
				}

				// Standby ends any pending selection, hides the sugar controls and resets
				// PersonDetected and TimerForm, so the person sensor can bring the menu back after
				// 20 ticks.
				if (url.IndexOf("pageStandby01.html") > 0)
				{
					getVMCStatus().endSelectionIfStillPending("3857");
					this.HideSugarBar();
					this.PersonDetected = false;
					TimerForm = 0;
					return;
				}

				//+++++++++++++++++
				bool isPageConfirmUrl = false;
				bool isRequestPayment = false;
				int pos = 0;
				if (url.IndexOf(sPageConfirmConstant) > 0)
				{
					isPageConfirmUrl = true;
				}
				else
				{
					// Example: ".../pageSel07.html": the text 8+2 characters after "/pageSel"
					// starts with ".html", so this is a payment request.
					pos = url.IndexOf(sPageSelConstant); 
					if ( pos > 0 && url.Substring(pos + sPageSelConstant.Length + 2).StartsWith(".html") )
					{
						isRequestPayment = true;
					}
				}

				if (isPageConfirmUrl || isRequestPayment)
				{
					// A selection already in progress (status 3 or higher) ignores further page
					// requests.
					if (getVMCStatus().SelectionStatus >= 3)
					{
						return;
					}

					byte SelNum = 0;
					string sUrl = "";
					// Parameters follow an encoded "?" ("%3F"). Example:
					// "pageConfirm.html%3FSel=5&Sugar=1" gives "Sel=5&Sugar=1", which is stored
					// for SetForm04 and SetForm10.
					int i = url.IndexOf("%3F");
					if (i >= 0)
					{
						sUrl = url.Substring(i + 3);
					}
					this.sLastSelUrlParameter = sUrl;
					try
					{
						if (sUrl.IndexOf("Sel=") >= 0)
						{
							SelNum = (byte)GetUrlParameterValue(sUrl, "Sel");
						}
						else
						{
							// Without Sel=, the two characters after "/pageSel" are the number,
							// for example "07" gives 7. A parse failure returns to the menu.
							SelNum = System.Convert.ToByte(url.Substring(url.IndexOf(sPageSelConstant) + sPageSelConstant.Length, 2));
						}
					}
					catch
					{
						SetForm01();
						return;
					}

					// The number must be in 1..NumSelections and refer to a normal or menu
					// selection; anything else returns to the menu.
					if (SelNum == 0 || SelNum > getVMCDataFile().VMCGen.NumSelections || 
						( getVMCDataFile().VMCSelections[SelNum - 1].getSelectionType() != eVMCSelectionType.normal
						&& getVMCDataFile().VMCSelections[SelNum - 1].getSelectionType() != eVMCSelectionType.menu
						)
						)
					{
						Globals.DEBUGMSG("Form38 => Selezione non valida [CurrentSel=" + SelNum + "][num sel=" + getVMCDataFile().VMCGen.NumSelections);
						SetForm01();
						return;
					}

					// Sugar comes from the native bar. With a custom sugar GUI it comes from the
					// URL, clamped to MinValDelta..MaxValDelta, together with the other deltas; a
					// missing parameter gives 0.
					getVMCStatus().DeltaSug = this.GetSugarBarVal() + VMCstatus.MinValDelta;
					if (this.mySugarBarCustomGUIPresent == true)
					{
						getVMCStatus().DeltaSug = this.GetUrlParameterValue(sUrl, "Sugar");
						if (getVMCStatus().DeltaSug < VMCstatus.MinValDelta) getVMCStatus().DeltaSug = VMCstatus.MinValDelta;
						if (getVMCStatus().DeltaSug > VMCstatus.MaxValDelta) getVMCStatus().DeltaSug = VMCstatus.MaxValDelta;

						getVMCStatus().DeltaCof = this.GetUrlParameterValue(sUrl, "Cof");
						getVMCStatus().DeltaCho = this.GetUrlParameterValue(sUrl, "Cho");
						getVMCStatus().DeltaMil = this.GetUrlParameterValue(sUrl, "Mil");
						getVMCStatus().DeltaVan = this.GetUrlParameterValue(sUrl, "Van");
						getVMCStatus().DeltaPmx = this.GetUrlParameterValue(sUrl, "Pmx");
						getVMCStatus().DeltaTea = this.GetUrlParameterValue(sUrl, "Tea");
					}

					// Presel is a 1-based index; it is applied before the selection only when that
					// entry is a preselection.
					byte PreselInd = (byte)this.GetUrlParameterValue(sUrl, "Presel");
					if (PreselInd > 0 && getVMCDataFile().VMCSelections[PreselInd-1].getSelectionType() == eVMCSelectionType.presel)
					{
						getVMCStatus().InitializeSel(PreselInd);
					}
					getVMCStatus().InitializeSel(SelNum); //inizializzo le quantita', preselezioni ecc. prima di verificarne la disponibilita'
					eVMCSelectionAvailError err;
					// LockCheckSkip other than 0 skips the availability check entirely.
					if (this.GetUrlParameterValue(sUrl, "LockCheckSkip") == 0)
					{
						getVMCStatus().InitializeSel(SelNum); //per applicare lo sconto di preselezione, se in uso (1613)
						err = getVMCStatus().isSelectionAvailableEx(SelNum, true, eLockMode.UNLOCK);

						Globals.DEBUGMSG(string.Format("Form::isSelectionAvailable: Cup1={0} Cup2={1} noCup={2} isTherePreSel_NoCup={3}  isSensorCupDetecting={4} EnableCupTx={5}", getVMCStatus().DB1State, getVMCStatus().DB2State, 
							getVMCDataFile().noCup, getVMCDataFile().isTherePreSel_NoCup, getVMCStatus().isSensorCupDetecting(), getVMCStatus().EnableCupTX)); 
					}
					else
					{
						//cambio prezzo per preselezione
						err = eVMCSelectionAvailError.None;
					}

					if (err != eVMCSelectionAvailError.None)
					{
						Globals.DEBUGMSG("Aborting selection => err != eVMCSelectionAvailError.None");
						getVMCStatus().EndSelection(false);
						Globals.DEBUGMSG("Selection not avail: " + getVMCStatus().translateSelectionAvailError(err));

						this.labBigMessage_setText(getVMCStatus().translateSelectionAvailError(err), 3000);

						// Navigation is turned off only while the not-available page is loaded, so
						// that load is not parsed here.
						uri_old = new Uri(this.webBrowser1.Url,"");
						enableWebNav(false, "3941");
						Utils.mySetWebBroser(this.webBrowser1, Globals.getDirectories().Web21SelNotAvailable, "");
						enableWebNav(true, "3943");
						return;
					}

					// Free vend or a finished survey runs the selection in FreeVend mode with
					// ComStatus 5.
					if (getVMCStatus().isFreeVendActive() || FreeSelSurvey != 0)
					{
						getVMCStatus().selectionMode = eSelectionMode.FreeVend;
						getVMCCom().ComStatus = 5;
					}

					if (getVMCStatus().isFreeVendActive() || getVMCStatus().isCreditEnough())
					{
						Globals.DEBUGMSG("A2 Freevend -> Sell Drink", System.Drawing.Color.BlueViolet);
						getVMCStatus().SetSelectionRequestToCPU();
						// In ExecutivePriceHolding mode a confirm page only raises the wait flag;
						// onVMCComIdle moves to the drink screen when the CPU starts. In every
						// other case the drink screen opens now.
						if (isPageConfirmUrl)
						{
							Globals.DEBUGMSG("isPageConfirmUrl");
							// se la pagina di conferma è richiesta, lascio qualche secondo alla pagina di confermare che non hanno scelto cash
							if (getVMCDataFile().VMCPay.paymentMode == eVMCPaymentMode.ExecutivePriceHolding)
							{
								this.isPageConfirmRequestFlag = true;
								return;
							}
						}
						else
						{						
							Globals.DEBUGMSG("! isPageConfirmUrl");
							enableWebNav(false, "3976");
						}
						Globals.DEBUGMSG("(1) isPageConfirmRequestFlag="+isPageConfirmRequestFlag.ToString());
						this.SetForm04();
						enableWebNav(true, "3981");
						return;
					}
					else
					{
						// Without enough credit, some cashless configurations (connection 4 or 8
						// with credit type 12) still send the request.
						if (getVMCStatus().cashlessConnected == 4 || getVMCStatus().cashlessConnected == 8)
						{
							if (getVMCStatus().CreditType == 12)
							{
								getVMCStatus().SetSelectionRequestToCPU();
							}
						}
					}
					// se la pagina di conferma è richiesta, lascio qualche secondo alla pagina di confermare che non hanno scelto cash
					if (isPageConfirmUrl)
					{
						Globals.DEBUGMSG("isPageConfirmUrl");
						this.isPageConfirmRequestFlag = true;
						Globals.DEBUGMSG("(2) isPageConfirmRequestFlag=" + isPageConfirmRequestFlag.ToString());
					}
					else
					{
						Globals.DEBUGMSG("Aborting selection => ! isPageConfirmUrl");
						this.labBigMessage_setText(TRANSLATE(eMsgUsr.Price, getVMCDataFile().GetMoneyWithDecimalString(getVMCStatus().SelPriceGPU)), 3000);
						getVMCStatus().EndSelection(false);
						SetForm01();
						Globals.DEBUGMSG("(3) isPageConfirmRequestFlag=" + isPageConfirmRequestFlag.ToString());
					}
				}
			}
		}

        /// <summary>
        /// When pageMenu.js defines calvivel_CreditUpdate, the page shows the credit and the native
        /// label is parked below the screen. Otherwise the label is set up from a meta tag in the
        /// standby page's head.
        /// </summary>
        void labCredit_setup()
		{
			this.calvivel_CreditUpdate_GUI = false;

			const string sTitle = "meta name=\"calvivelCreditLabel\"";
			if (System.IO.File.ReadAllText(Globals.getDirectories().GUIdirPath + "/web/pageMenu.js").Contains("calvivel_CreditUpdate"))
			{
				Globals.DEBUGMSG("Form38 => Found calvivel_CreditUpdate() in javascript", System.Drawing.Color.BlueViolet);
				this.labelCredit.Location = new System.Drawing.Point(0, VMCConfig.getScreenH() + 40);//y
                calvivel_CreditUpdate_GUI = true;
                this.labelCredit.Visible = false;
			}
			else
			{
				#region READ CONFIG FROM HTML
				int posX = 30;
				int posY = VMCConfig.getScreenH() / 2 + 30;
				int dimX = VMCConfig.getScreenW() / 3;
				int dimY = 30;
				int fontDim = 18;

				System.Drawing.Color crLabelBackColor = System.Drawing.Color.LightGray;
				System.Drawing.Color crLabelForeColor = System.Drawing.Color.Black;

				bool isHtmlCreditLabelFound = false;
				try
				{
					string fileName = Globals.getDirectories().Web01Standby;
					if (File.Exists(fileName))
					{
						System.IO.StreamReader SR;
						SR = System.IO.File.OpenText(fileName);
						string original = null;
						while ((original = SR.ReadLine()) != null)
						{
							// Only lines before "</head>" are scanned. The tag and all its
							// attributes must be on one line, in the order pos, dim, fontDim, CB,
							// CF, because each step cuts the line after its own token.
							if (original.IndexOf("</head>") >= 0) break;
							if (original.IndexOf("<" + sTitle) >= 0)
							{
								string sToken = "";
								int ir, ig, ib;
                                ir = 0; ig = 0; ib = 0;

								//<meta name="calvivelCreditLabel" 
								//pos="10, 515"  
								//dim="500, 35" 
								//fontDim="15" 
								//CB="128,  50,0" 
								//CF="150, 150, 0"
								//content="Credit xx.xx $." 
								///>
								//Posizione
								sToken = "pos=\"";
								original = original.Substring(original.IndexOf(sToken) + sToken.Length);
								Directories.ReadItemValueInt(ref original, ref posX);
								Directories.ReadItemValueInt(ref original, ref posY);

								//Dimensioni
								sToken = "dim=\"";
								original = original.Substring(original.IndexOf(sToken) + sToken.Length);
								Directories.ReadItemValueInt(ref original, ref dimX);
								Directories.ReadItemValueInt(ref original, ref dimY);

								//Dimensione font
								sToken = "fontDim=\"";
								original = original.Substring(original.IndexOf(sToken) + sToken.Length);
								Directories.ReadItemValueInt(ref original, ref fontDim);

								// Background color
								sToken = "CB=\"";
								original = original.Substring(original.IndexOf(sToken) + sToken.Length);
								Directories.ReadItemValueInt(ref original, ref ir);
								Directories.ReadItemValueInt(ref original, ref ig);
								Directories.ReadItemValueInt(ref original, ref ib);
								crLabelBackColor = System.Drawing.Color.FromArgb(ir, ig, ib);

								// Foreground color
								sToken = "CF=\"";
								original = original.Substring(original.IndexOf(sToken) + sToken.Length);
								Directories.ReadItemValueInt(ref original, ref ir);
								Directories.ReadItemValueInt(ref original, ref ig);
								Directories.ReadItemValueInt(ref original, ref ib);
								crLabelForeColor = System.Drawing.Color.FromArgb(ir, ig, ib);

								isHtmlCreditLabelFound = true;
								break;
							}
						}
						SR.Close();
					}
				}
				catch
				{
				}
				
				// No tag found, or a parse exception before the end, moves the label below the
				// screen (height+40) while keeping the other defaults.
				if (isHtmlCreditLabelFound == false)
				{
					Globals.DEBUGMSG("Form38 => label Credit NOT FOUND");
					posY = VMCConfig.getScreenH() + 40;
				}
				else
				{
					Globals.DEBUGMSG("Form38 => label Credit FOUND");
				}
				#endregion

				#region LABEL CONFIG
				this.labelCredit.Size = new System.Drawing.Size(dimX, dimY);
				this.labelCredit.Location = new System.Drawing.Point(posX, posY);
				this.labelCredit.TextAlign = System.Drawing.ContentAlignment.TopLeft;
				this.labelCredit.AutoSize = true;
				this.labelCredit.Font = new System.Drawing.Font("ITCOfficinaSans LT Book", fontDim, System.Drawing.FontStyle.Regular);
				this.labelCredit.BackColor = crLabelBackColor;
				this.labelCredit.ForeColor = crLabelForeColor;
				this.labelCredit.Text = "";
				this.labelCredit.Visible = false;
				#endregion
			}
		}

		/// <summary>
		/// Picks the credit text. A credit of 0xffff with cashless, or 0 with an AI device, shows
		/// ready-for-sale. Positive credit shows the amount (with token variants). Cashless or RFID
		/// with zero credit shows zero.
		/// </summary>
		void labCredit_onCreditChanged()
		{
            uint credit = this.getVMCStatus().VMCcredit;

            bool isTime2update = false;

            bool rule1 = (credit == 0xffff && getVMCStatus().isCashlessPresent());
            bool rule2 = (getVMCStatus().isAIDevPresent() && credit == 0);

            if (rule1 || rule2)
			{
                //tastierina open per cashless/ai
                labelCredit.Text = TRANSLATE(eMsgUsr.ReadyForSale);
				isTime2update = true;
			}
			else if (credit > 0)
			{
				isTime2update = true;
                labelCredit.Text = TRANSLATE(eMsgUsr.Credit, getVMCDataFile().GetMoneyWithDecimalString(credit));
				if (getVMCStatus().isTokenPresent())
				{
					if (getVMCDataFile().VMCPay.MDBTokenValue == 0)
						labelCredit.Text = TRANSLATE(eMsgProg.Token);
					else
						labelCredit.Text += " " + TRANSLATE(eMsgProg.PaymentMDBTokenValue);
				}
			}
            else if (getVMCStatus().isCashlessOrRFIDPresent() == true)
            {
                isTime2update = true;
                labelCredit.Text = TRANSLATE(eMsgUsr.Credit, getVMCDataFile().GetMoneyWithDecimalString(credit));
            }

			// The label is visible only on the menu or end-page screens.
			if (isTime2update && (FormStatus != 1 && FormStatus != 10)) isTime2update = false;
			if (isTime2update)
			{
				if (this.labelCredit.Visible == false)
				{
					this.labelCredit.Visible = true;
					this.labelCredit.BringToFront();
				}
			}
			else
			{
				if (this.labelCredit.Visible == true) this.labelCredit.Visible = false;
			}
		}
		//-----------------
		private void updateWebBroswerSugarBarLevel()
		{
			int defSugarBarLevel = getVMCDataFile().VMCAdv.DefaultSugarLevel;
			int newBarLevel = getVMCStatus().DeltaSug;
			Globals.DEBUGMSG("UPD sugar bar => set=" + newBarLevel.ToString() + ", deltaSug=" + getVMCStatus().DeltaSug.ToString() + ", deltaSugDefault=" + getVMCStatus().DeltaSugDefault.ToString() + ", def sug lev=" + defSugarBarLevel.ToString());
			this.webBrowser1.Document.InvokeScript("calvivel_SugarBarChange", new string[] { newBarLevel.ToString() });
		}

		// XtraStatus
		private void buttonXtra_Click(object sender, System.EventArgs e)
		{
			// Acts only when XtraStatus is 3: it hides the button and queues a CPU command of type
			// 11 with parameter 1.
			if (getVMCStatus().XtraStatus == 3)
			{
				this.buttonXtra.Enabled = false;
				this.buttonXtra.Visible = false;
				getVMCCom().CommandCPUGettType = 11;
				getVMCCom().CommandCPUGettParam = 1;
				getVMCCom().RequestCPUGett = 1;
			}
		}
		private void btn_pincode_1_Click(object sender, EventArgs e)
		{
			// All ten pad buttons share this handler and put the number in their own text into
			// TouchPosX for DoorOpenMagnet_Gestione.
			getVMCCom().TouchPosX = int.Parse(((Button)sender).Text);
		}


		void checkHotKeySequence(bool bisCTRLPressed, bool bIsALTPressed, Keys keyCode)
		{
			// Only the programming, data-audit and descaling hotkey results close the form; any
			// other result is ignored.
			eFormRetCode closeValue = Globals.checkHotkeysSequences(bisCTRLPressed, bIsALTPressed, keyCode);
            switch (closeValue)
            {
                case eFormRetCode.FORCE_SHOW_FORM_PROG:
                case eFormRetCode.FORCE_SHOW_DATA_AUDIT:
                case eFormRetCode.FORCE_SHOW_DESCALING:
                    this.closeWithRetCode(closeValue);
                    break;
            }
		}

		private void buttonResetDA_Click(object sender, EventArgs e)
		{
			// Queues CPU command type 8 with parameter 1 and resets the local partial counters.
			// The button is disabled after one use.
			getVMCCom().CommandCPUGettType = 8;
			getVMCCom().CommandCPUGettParam = 1;
			getVMCCom().RequestCPUGett = 1;
			getVMCDataAudit().counterFile_resetPartialCountersAndWriteFile();
			this.buttonResetDA.Text = "OK";
			this.buttonResetDA.Enabled = false;
		}

		private void createLabelDAIfNotExists()
		{
			// Created once and reused: 500x500 at a 5 px margin, shrunk to fit the screen.
			// Example: on a 480 px high screen h=480-10=470.
			if (labelDA == null)
			{
				int offX = 5;
				int offY = 5;

				int w = 500;
				int h = 500;

				if (offX + w + offX > VMCConfig.getScreenW()) w = VMCConfig.getScreenW() - offX - offX;
				if (offY + h + offY > VMCConfig.getScreenH()) h = VMCConfig.getScreenH() - offY - offY;

				this.labelDA = new System.Windows.Forms.Label();
				labelDA.BackColor = System.Drawing.Color.LightGray;
				labelDA.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
				labelDA.ForeColor = System.Drawing.Color.Red;
				labelDA.Location = new System.Drawing.Point(offX,offY);
				labelDA.Size = new System.Drawing.Size(w, h);
				labelDA.Name = "labelDA";
				this.Controls.Add(this.labelDA);
			}
			labelDA.Text = "";
			labelDA.Visible = true;
			labelDA.BringToFront();
		}
		private void destroyLabelDA()
		{
			// Only hides the label; createLabelDAIfNotExists shows it again.
			if (this.labelDA != null)
			{
				this.labelDA.Visible = false;
			}
		}

		private void priv_handleShowDataAuditStatus_simple(eBtnTastierinoInterno tastierinoHW_BtnPressed)
		{
			// Step 0 shows the total cup count. The display then stays until TOTCOUNT is pressed
			// or 10 s have passed since the task started.
			if (timerTask.getCounter() == 0)
			{
				this.createLabelDAIfNotExists();

				string str = "";

				str += TRANSLATE(eMsgProg.DA_TotalCups) + " = " + getVMCDataAudit().DACounter.selezioniNormali.numSelezioni.totale.ToString() + "\n"; ;

				labelDA.Text = str;

				timerTask.incCounter();
			}
			else
			{
				bool exitEnabled = false;

				if (tastierinoHW_BtnPressed == eBtnTastierinoInterno.TOTCOUNT)
				{
					exitEnabled = true;
				}
				if (Globals.getTimeNowMSec() - timerTask.getTimeStarted()  > 10000)
				{
					exitEnabled = true;
				}
				if (exitEnabled)
				{
					this.timerTask.setWhat(TimerTask.eTask.none);
					destroyLabelDA();
				}
			}
		}
		
		/// <summary>
		/// Step 0 starts the audit download from the CPU when the machine is ready or in error
		/// (step 1); otherwise it shows a wait text and goes to step 2. Step 1 polls until the
		/// download ends. Step 2 waits for TOTCOUNT. Steps 3-6 take four more ticks before the task
		/// goes back to none.
		/// </summary>
		private void priv_handleShowDataAuditStatus_LuceX2_Display5_7(eBtnTastierinoInterno tastierinoHW_BtnPressed)
		{
			switch (timerTask.getCounter())
			{
				case 0:
					{
						this.createLabelDAIfNotExists();

						string str = "";
						if (getVMCStatus().isVMCReady() || getVMCStatus().VMCstate == eVMCState.Errore)
						{
							getVMCCom().Init_EvaDtsDaqFromCPU();
							str += "Getting Audit...";

							timerTask.incCounter();
						}
						else
						{
							str += "Please wait, VMC not ready ("+ getVMCStatus().VMCstate.ToString() + ")\n";
							str += TRANSLATE(eMsgProg.DA_TotalCups) + " = " + getVMCDataAudit().DACounter.selezioniNormali.numSelezioni.totale.ToString() + "\n"; ;

							timerTask.setCounter(2);
						}
						
						labelDA.Text = str;
					}
					break;
				case 1:
					if (getVMCCom().Flag_isDataAuditFromCpuActive == false)
					{
						// If parsing fails, the step stays at 1, so the file is written and parsed
						// again on every tick.
						getVMCCom().Eva_WriteFileFromArray(getVMCDataAudit().getFileName_EVADTS());
						EvaDtsFile edf = new EvaDtsFile(getVMCDataAudit().getFileName_EVADTS());
						if (edf.EvaDtsFileParseRes == 0)
						{
							uint _vendCup1 = 0;
							uint _vendCup2 = 0;
							uint TestCup1 = 0;
							uint TestCup2 = 0;
							uint FreeCup1 = 0;
							uint FreeCup2 = 0;

							for (int s = 0; s < getVMCDataFile().VMCGen.NumSelections; s++)
							{
								if (getVMCDataFile().VMCSelections[s].getSelectionType() == eVMCSelectionType.normal)
								{
									if (getVMCDataFile().VMCSelections[s].FlagCupSize == 0)
									{
										// For every normal selection, sums its 2x4 block of paid
										// vend counters together with its test and free counts
										// into Cup1 (FlagCupSize 0) or Cup2 (FlagCupSize 1). Each
										// cup total is paid+test+free.
										_vendCup1 += 
											(uint)edf.PA705_Sel_Vend_F_Num[s, 0, 0] + (uint)edf.PA705_Sel_Vend_F_Num[s, 0, 1] + (uint)edf.PA705_Sel_Vend_F_Num[s, 0, 2] + (uint)edf.PA705_Sel_Vend_F_Num[s, 0, 3] + 
											(uint)edf.PA705_Sel_Vend_F_Num[s, 1, 0] + (uint)edf.PA705_Sel_Vend_F_Num[s, 1, 1] + (uint)edf.PA705_Sel_Vend_F_Num[s, 1, 2] + (uint)edf.PA705_Sel_Vend_F_Num[s, 1, 3];

										TestCup1 += edf.PA301_Sel_Test_F_Num[s];
										FreeCup1 += edf.PA401_Sel_Free_F_Num[s];
									}
									if (getVMCDataFile().VMCSelections[s].FlagCupSize == 1)
									{
										_vendCup2 +=
											(uint)edf.PA705_Sel_Vend_F_Num[s, 0, 0] + (uint)edf.PA705_Sel_Vend_F_Num[s, 0, 1] + (uint)edf.PA705_Sel_Vend_F_Num[s, 0, 2] + (uint)edf.PA705_Sel_Vend_F_Num[s, 0, 3] + 
											(uint)edf.PA705_Sel_Vend_F_Num[s, 1, 0] + (uint)edf.PA705_Sel_Vend_F_Num[s, 1, 1] + (uint)edf.PA705_Sel_Vend_F_Num[s, 1, 2] + (uint)edf.PA705_Sel_Vend_F_Num[s, 1, 3];
										TestCup2 += edf.PA301_Sel_Test_F_Num[s];
										FreeCup2 += edf.PA401_Sel_Free_F_Num[s];
									}
								}
							}

							string str = "";

							eLangCode LangCode = getVMCDataFile().VMCAdv.langCode;
							// German and Dutch get German labels; all other languages get English
							// ones. The money lines are left out when the TOTCOUNT customisation
							// is onlyTotals.
							if (LangCode == eLangCode.German || LangCode == eLangCode.Dutch)
							{
								str +=      "VA102[Total Verkauf]=" + edf.VA102_Tot_Vend_F_Num.ToString() + "\n";
								str +=      "VA202[Total Test]=" + edf.VA202_Tot_Test_F_Num.ToString() + "\n";
								str +=      "VA302[Total Frei]=" + edf.VA302_Tot_Free_F_Num.ToString() + "\n";
								str += " Cup1=" + (_vendCup1 + TestCup1 + FreeCup1).ToString() + "  -  Cup2=" + (_vendCup2 + TestCup2 + FreeCup2).ToString()+"\n";
								
								if (Globals.getGPUCustomization().getCustomization_TotCount() != GPUCustomization.eTOTCOUNT.onlyTotals)
								{
									str +=  "CA203[Barums. Periode]=" + getVMCDataFile().GetMoneyWithDecimalString(edf.CA203_TotCash_P_Val) + TRANSLATE(eMsgUsr.Currency) + "\n";
									str +=  "CA204[Barverk. Periode]=" + edf.CA204_TotCash_P_Num.ToString() + "\n";
									
									str +=  "DA203[Kartenu. Periode]=" + getVMCDataFile().GetMoneyWithDecimalString(edf.DA203_TotCashless_P_Val) + TRANSLATE(eMsgUsr.Currency) + "\n";
									str +=  "DA204[Kartenv. Periode]=" + edf.DA204_TotCashless_P_Num.ToString() + "\n";
									str +=  "DA402[Kartenla. Periode]=" + getVMCDataFile().GetMoneyWithDecimalString(edf.DA402_TotCashlessCharged_P_Val) + TRANSLATE(eMsgUsr.Currency) + "\n";
									
									str +=  "CA302[Kassa Periode]=" + getVMCDataFile().GetMoneyWithDecimalString(edf.CA302_TotCashIn_ToCashbox_P) + TRANSLATE(eMsgUsr.Currency) + "\n";
									str +=  "CA304[Noten Periode]=" + getVMCDataFile().GetMoneyWithDecimalString(edf.CA304_TotCashIn_Bill_P) + TRANSLATE(eMsgUsr.Currency) + "\n";
									str +=  "CA1501[Tubeninhalt]=" + getVMCDataFile().GetMoneyWithDecimalString(edf.CA1501_TotTubes_Val) + TRANSLATE(eMsgUsr.Currency) + "\n";
								}
							}
							else
							{
								str +=  "VA102[Num of paid vend since begin]=" + edf.VA102_Tot_Vend_F_Num.ToString() + "\n";
								str +=  "VA202[Num of test vend since begin]=" + edf.VA202_Tot_Test_F_Num.ToString() + "\n";
								str +=  "VA302[Num of free vend since begin]=" + edf.VA302_Tot_Free_F_Num.ToString() + "\n";
								str += " Cup1=" + (_vendCup1 + TestCup1 + FreeCup1).ToString() + "  -  Cup2=" + (_vendCup2 + TestCup2 + FreeCup2).ToString() + "\n";
								
								if (Globals.getGPUCustomization().getCustomization_TotCount() != GPUCustomization.eTOTCOUNT.onlyTotals)
								{
									str +=  "CA203[tot cash since last reset]=" + getVMCDataFile().GetMoneyWithDecimalString(edf.CA203_TotCash_P_Val) + TRANSLATE(eMsgUsr.Currency) + "\n";
									str +=  "CA204[Num of paid vend since last reset]=" + edf.CA204_TotCash_P_Num.ToString() + "\n";

									str +=  "DA203[tot cashless since last reset]=" + getVMCDataFile().GetMoneyWithDecimalString(edf.DA203_TotCashless_P_Val) + TRANSLATE(eMsgUsr.Currency) + "\n";
									str +=  "DA204[Num of cashless vend since last reset]=" + edf.DA204_TotCashless_P_Num.ToString() + "\n";
									str +=  "DA402[Val of credit to cashless1 since last reset]=" + getVMCDataFile().GetMoneyWithDecimalString(edf.DA402_TotCashlessCharged_P_Val) + TRANSLATE(eMsgUsr.Currency) + "\n";

									str +=  "CA302[val of cash to cash box  since last reset]=" + getVMCDataFile().GetMoneyWithDecimalString(edf.CA302_TotCashIn_ToCashbox_P) + TRANSLATE(eMsgUsr.Currency) + "\n";
									str +=  "CA304[val of bills in  since last reset]=" + getVMCDataFile().GetMoneyWithDecimalString(edf.CA304_TotCashIn_Bill_P) + TRANSLATE(eMsgUsr.Currency) + "\n";
									str +=  "CA1501[cash in tubes]=" + getVMCDataFile().GetMoneyWithDecimalString(edf.CA1501_TotTubes_Val) + TRANSLATE(eMsgUsr.Currency) + "\n";
								}
							}

							labelDA.Text = str;

							timerTask.incCounter();
						}
					}
					else
					{
						labelDA.Text = "Getting Audit... [" + "packet:" + getVMCCom().EvaDtsSequenceNumber.ToString() + "]";
					}
					break;

				case 2:
					if (tastierinoHW_BtnPressed == eBtnTastierinoInterno.TOTCOUNT)
					{
						timerTask.incCounter();
						destroyLabelDA();
					}
					break;
				case 3:
				case 4:
				case 5:
				case 6:
					timerTask.incCounter();
					break;
				case 7:
					this.timerTask.setWhat(TimerTask.eTask.none);
					break;
			}
		}

		#region FORM 38
		private void webBrowser1_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
		{
			checkHotKeySequence(e.Control, e.Alt, e.KeyCode);
		}
		private void webBrowser2_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
		{
			checkHotKeySequence(e.Control, e.Alt, e.KeyCode);
		}
		#endregion

		private void LabStatus_setText(string text)
		{
			// When UNLOCK is not granted the status label is hidden. Otherwise it is moved to a 20
			// px strip 30 px above the bottom (Top 570 on a 600 px screen) and updated only when
			// the text changes.
			if (Globals.getVMCDataFile().VMC_lockMode.IsGranted(eLockMode.UNLOCK))
			{
				const int TOP_OFFSET = 10;
				int top = VMCConfig.getScreenH() - 20 - TOP_OFFSET;
				if (text != this.labelStatus.Text)
				{
					this.labelStatus.Top = top;
					this.labelStatus.Left = 25;
					this.labelStatus.Width = VMCConfig.getScreenW() - 25 - 25;
					this.labelStatus.Height = 20;
					this.labelStatus.BringToFront();
					this.labelStatus.Text = text;
				}
			}
			else
			{
				this.labelStatus.Visible = false;
			}
		}

		private void LabStatus_addText(string text)
		{
			// Appends only when UNLOCK is granted and the text is not empty.
			if (Globals.getVMCDataFile().VMC_lockMode.IsGranted(eLockMode.UNLOCK))
			{
				if (text != "")
				{
					this.labelStatus.Text += text;
				}
			}
		}
		/// <summary>
		/// Last credit text sent to the page script; an empty value forces the next send.
		/// </summary>
		string sCreditText = "";
		eVMCState lastVMCStatus = eVMCState.unknown;
		//++++++++++++++++++++++++++++++
		//+++  BIG MESSAGE ON SCREEN ++++
		//++++++++++++++++++++++++++++++
		public void labBigMessage_setText(string text, int showMeForHowManyMSec)
		{
			VMCdataFile vmcDataFile = Globals.getVMCDataFile();
			if (vmcDataFile.VMC_lockMode.IsGranted(eLockMode.UNLOCK))
			{
				if (vmcDataFile.generalMessage.Set(text, showMeForHowManyMSec))
				{
					this.labBigMessage_check();
				}
			}
		}
		private void labBigMessage_hide()
		{ 
			if (this.labBigMessage.Visible)
			{
				this.labBigMessage.Visible = false;
				this.callJS_UserMessageHandler_bigMsg(false, string.Empty);
				this.labBigMessage.Text = string.Empty;
			}
		}
		private void labBigMessage_check()
		{
			VMCdataFile F = Globals.getVMCDataFile();
			// A null Message() means there is nothing to show. Apart from the lock case, a label
			// still visible is then hidden and the page handler is told so.
			string currentMsg = F.generalMessage.Message();
			if (currentMsg == null)
			{
				if (F.VMC_lockMode.IsLocked(eLockMode.UNLOCK) == false)
				{
					currentMsg = "LOCKED";
				}
				else if (this.labBigMessage.Visible)
				{
					this.labBigMessage.Visible = false;
					this.callJS_UserMessageHandler_bigMsg(false, string.Empty);
					this.labBigMessage.Text = "";
				}
			}
			else if (this.labBigMessage.Visible == false || this.labBigMessage.Text != currentMsg)
			{
				// A new or changed message fills a 60 px strip above the bottom, 80 px higher with
				// a custom sugar GUI. When the page handles big messages, the label is moved off
				// screen (Top 3000) and the page is given the text.
				int H;
				if (this.mySugarBarCustomGUIPresent)
				{
					H = VMCConfig.getScreenH() - 60 - 40 - 80;
				}
				else
				{
					H = VMCConfig.getScreenH() - 60 - 40;
				}

				if (this.isGUIHandlingBigMsg == true)
				{
					this.labBigMessage.Top = 3000;
				}
				else
				{
					this.labBigMessage.Top = H;
				}
				this.labBigMessage.Left = 0;
				this.labBigMessage.Width = VMCConfig.getScreenW();
				this.labBigMessage.Height = 60;
				this.labBigMessage.BackColor = System.Drawing.Color.LightGray;
				this.labBigMessage.ForeColor = System.Drawing.Color.Black;
				this.labBigMessage.Text = currentMsg;


				if (this.labBigMessage.Visible == false)
				{
					this.labBigMessage.Visible = true;
					this.labBigMessage.BringToFront();
				}

				if (isGUIHandlingBigMsg == true)
				{
					this.callJS_UserMessageHandler_bigMsg(this.labBigMessage.Visible, this.labBigMessage.Text);
				}
			}
		}
		private void labBigMessage_addText(string text, int showMeForHowManyMSec)
		{
			VMCdataFile vmcDataFile = Globals.getVMCDataFile();
			if (vmcDataFile.VMC_lockMode.IsGranted(eLockMode.UNLOCK))
			{
				// Appends only when the label already has text; the combined string is set again
				// with the new duration.
				if (labBigMessage.Text != string.Empty)
				if (vmcDataFile.generalMessage.Set(labBigMessage.Text + text, showMeForHowManyMSec))
				{
					this.labBigMessage_check();
				}
			}
		}
		void labBigMessage_setup()
		{
			this.isGUIHandlingBigMsg = false;
			// The JS big-message handler is used only when pageMenu.js contains its name.
			const string sTitle = "UserMessageHandler_bigMsg";
			if (System.IO.File.ReadAllText(Globals.getDirectories().GUIdirPath + "/web/pageMenu.js").Contains(sTitle))
			{
				Globals.DEBUGMSG("Form38 => Found UserMessageHandler_bigMsg() in javascript", System.Drawing.Color.BlueViolet);
				this.isGUIHandlingBigMsg = true;
			}
		}
		void callJS_UserMessageHandler_bigMsg(bool bVisible, string text)
		{
			if (this.isGUIHandlingBigMsg == true)
			{
				// Sends visibility as "1" or "0" together with the text.
				string sVisible = "0";
				if (bVisible) sVisible = "1";
				Globals.DEBUGMSG("BIGMessage: visible=" + sVisible + ", msg=" + text, System.Drawing.Color.BlueViolet);
				this.webBrowser1.Document.InvokeScript("UserMessageHandler_bigMsg", new string[] { sVisible, text });
			}
		}

		//++++++++++++++++++++++
		//++++ LABEL NO REST ++++
		//++++++++++++++++++++++
		void LabNoRest_setup()
		{
			// A 32 px strip whose bottom edge is 20 px above the screen bottom. It is parked at
			// Top 3000 when the page has its own no-change handler.
			this.labelNoRest.Left = 0;
			this.labelNoRest.Width = VMCConfig.getScreenW();
			this.labelNoRest.Top = VMCConfig.getScreenH() - 32 - 20;
			this.labelNoRest.Height = 32;
			this.isGUIHandlingMsgNoRest = false;
			const string sTitle = "UserMessageHandler_noRest";
			if (System.IO.File.ReadAllText(Globals.getDirectories().GUIdirPath + "/web/pageMenu.js").Contains(sTitle))
			{
				Globals.DEBUGMSG("Form38 => Found UserMessageHandler_noRest() in javascript", System.Drawing.Color.BlueViolet);
				this.isGUIHandlingMsgNoRest = true;
				this.labelNoRest.Top = 3000;
			}
		}

		void LabNoRest_setText(string text)
		{
			// The out-of-order screen never shows the warning. Empty text hides the label and
			// tells the page once; new text is set and always sent to the page.
			if (this.FormStatus == 20) text = "";
			if (text == "")
			{
				this.labelNoRest.Text = "";
				if (this.labelNoRest.Visible)
				{
					this.labelNoRest.Visible = false;
					this.callJS_UserMessageHandler_noRest(false, "");
				}
			}
			else if (text != this.labelNoRest.Text)
			{
				this.labelNoRest.Text = text;
				if (this.labelNoRest.Visible == false)
				{
					this.labelNoRest.Visible = true;
				}
				this.callJS_UserMessageHandler_noRest(this.labelNoRest.Visible, text);
			}
		}
		void callJS_UserMessageHandler_noRest(bool bVisible, string text)
		{
			// Does nothing unless pageMenu.js defines UserMessageHandler_noRest.
			if (this.isGUIHandlingMsgNoRest == false) return;

			string sVisible = "0";
			if (bVisible) sVisible = "1";
			Globals.DEBUGMSG("NoRest: visible=" + sVisible + ", msg=" + text, System.Drawing.Color.BlueViolet);
			this.webBrowser1.Document.InvokeScript("UserMessageHandler_noRest", new string[] { sVisible, text });
		}

		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components = null;
		public System.Windows.Forms.ProgressBar SugarBar;
		private System.Windows.Forms.Button SugarMinusButton;
		private System.Windows.Forms.Button SugarPlusButton;
		private System.Windows.Forms.WebBrowser webBrowser1;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.Label labelCredit;
		private System.Windows.Forms.Button buttonRestart;
		private System.Windows.Forms.Button buttonRSS;
		private System.Windows.Forms.ComboBox comboBoxComNum;
		private System.Windows.Forms.Panel panelPinCode;
		private System.Windows.Forms.Button btn_pincode_10;
		private System.Windows.Forms.Button btn_pincode_9;
		private System.Windows.Forms.Button btn_pincode_8;
		private System.Windows.Forms.Button btn_pincode_7;
		private System.Windows.Forms.Button btn_pincode_6;
		private System.Windows.Forms.Button btn_pincode_5;
		private System.Windows.Forms.Button btn_pincode_4;
		private System.Windows.Forms.Button btn_pincode_3;
		private System.Windows.Forms.Button btn_pincode_2;
		private System.Windows.Forms.Button btn_pincode_1;
		private System.Windows.Forms.Label labelNoRest;
		private System.Windows.Forms.Label labBigMessage;
		private System.Windows.Forms.PictureBox debugPictureBox;
		public System.Windows.Forms.Button buttonXtra;
		private System.Windows.Forms.Label labBingo;

		/// <summary>
		/// Disposes the designer container; controls added at run time go away with the form's
		/// Controls collection.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The constructor and the setup methods later override most sizes and
		/// positions for the real screen, and all ten PIN pad buttons share btn_pincode_1_Click.
		/// </summary>
		private void InitializeComponent()
		{
			this.SugarBar = new System.Windows.Forms.ProgressBar();
			this.SugarMinusButton = new System.Windows.Forms.Button();
			this.SugarPlusButton = new System.Windows.Forms.Button();
			this.webBrowser1 = new System.Windows.Forms.WebBrowser();
			this.labelStatus = new System.Windows.Forms.Label();
			this.labelCredit = new System.Windows.Forms.Label();
			this.buttonRestart = new System.Windows.Forms.Button();
			this.buttonRSS = new System.Windows.Forms.Button();
			this.comboBoxComNum = new System.Windows.Forms.ComboBox();
			this.panelPinCode = new System.Windows.Forms.Panel();
			this.btn_pincode_10 = new System.Windows.Forms.Button();
			this.btn_pincode_9 = new System.Windows.Forms.Button();
			this.btn_pincode_8 = new System.Windows.Forms.Button();
			this.btn_pincode_7 = new System.Windows.Forms.Button();
			this.btn_pincode_6 = new System.Windows.Forms.Button();
			this.btn_pincode_5 = new System.Windows.Forms.Button();
			this.btn_pincode_4 = new System.Windows.Forms.Button();
			this.btn_pincode_3 = new System.Windows.Forms.Button();
			this.btn_pincode_2 = new System.Windows.Forms.Button();
			this.btn_pincode_1 = new System.Windows.Forms.Button();
			this.labelNoRest = new System.Windows.Forms.Label();
			this.labBigMessage = new System.Windows.Forms.Label();
			this.debugPictureBox = new System.Windows.Forms.PictureBox();
			this.buttonXtra = new System.Windows.Forms.Button();
			this.labBingo = new System.Windows.Forms.Label();
			this.panelPinCode.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.debugPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// SugarBar
			// 
			this.SugarBar.Location = new System.Drawing.Point(83, 34);
			this.SugarBar.Name = "SugarBar";
			this.SugarBar.Size = new System.Drawing.Size(167, 23);
			this.SugarBar.TabIndex = 0;
			// 
			// SugarMinusButton
			// 
			this.SugarMinusButton.BackColor = System.Drawing.Color.RoyalBlue;
			this.SugarMinusButton.Font = new System.Drawing.Font("Arial Black", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.SugarMinusButton.ForeColor = System.Drawing.Color.White;
			this.SugarMinusButton.Location = new System.Drawing.Point(20, 75);
			this.SugarMinusButton.Name = "SugarMinusButton";
			this.SugarMinusButton.Size = new System.Drawing.Size(128, 50);
			this.SugarMinusButton.TabIndex = 1;
			this.SugarMinusButton.Text = "- Sugar";
			this.SugarMinusButton.UseVisualStyleBackColor = false;
			// 
			// SugarPlusButton
			// 
			this.SugarPlusButton.BackColor = System.Drawing.Color.RoyalBlue;
			this.SugarPlusButton.Font = new System.Drawing.Font("Arial Black", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.SugarPlusButton.ForeColor = System.Drawing.Color.White;
			this.SugarPlusButton.Location = new System.Drawing.Point(191, 75);
			this.SugarPlusButton.Name = "SugarPlusButton";
			this.SugarPlusButton.Size = new System.Drawing.Size(128, 50);
			this.SugarPlusButton.TabIndex = 2;
			this.SugarPlusButton.Text = "+ Sugar";
			this.SugarPlusButton.UseVisualStyleBackColor = false;
			// 
			// webBrowser1
			// 
			this.webBrowser1.AllowWebBrowserDrop = false;
			this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
			this.webBrowser1.Location = new System.Drawing.Point(375, 332);
			this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.ScriptErrorsSuppressed = true;
			this.webBrowser1.ScrollBarsEnabled = false;
			this.webBrowser1.Size = new System.Drawing.Size(250, 250);
			this.webBrowser1.TabIndex = 3;
			this.webBrowser1.WebBrowserShortcutsEnabled = false;
			this.webBrowser1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.webBrowser1_PreviewKeyDown);
			// 
			// labelStatus
			// 
			this.labelStatus.AutoSize = true;
			this.labelStatus.BackColor = System.Drawing.Color.LightGray;
			this.labelStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.labelStatus.ForeColor = System.Drawing.Color.Black;
			this.labelStatus.Location = new System.Drawing.Point(25, 394);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(109, 25);
			this.labelStatus.TabIndex = 4;
			this.labelStatus.Text = "labelStatus";
			this.labelStatus.Visible = false;
			// 
			// labelCredit
			// 
			this.labelCredit.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelCredit.Location = new System.Drawing.Point(50, 453);
			this.labelCredit.Name = "labelCredit";
			this.labelCredit.Size = new System.Drawing.Size(180, 30);
			this.labelCredit.TabIndex = 6;
			this.labelCredit.Text = "labelCredit";
			this.labelCredit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelCredit.Visible = false;
			// 
			// buttonRestart
			// 
			this.buttonRestart.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonRestart.Location = new System.Drawing.Point(162, 225);
			this.buttonRestart.Name = "buttonRestart";
			this.buttonRestart.Size = new System.Drawing.Size(121, 49);
			this.buttonRestart.TabIndex = 8;
			this.buttonRestart.Text = "Restart";
			this.buttonRestart.UseVisualStyleBackColor = true;
			this.buttonRestart.Click += new System.EventHandler(this.buttonRestart_Click);
			// 
			// buttonRSS
			// 
			this.buttonRSS.Location = new System.Drawing.Point(122, 187);
			this.buttonRSS.Name = "buttonRSS";
			this.buttonRSS.Size = new System.Drawing.Size(75, 23);
			this.buttonRSS.TabIndex = 9;
			this.buttonRSS.Text = "RSS";
			this.buttonRSS.UseVisualStyleBackColor = true;
			// 
			// comboBoxComNum
			// 
			this.comboBoxComNum.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.comboBoxComNum.FormattingEnabled = true;
			this.comboBoxComNum.Items.AddRange(new object[] {
			"COM1",
			"COM2",
			"COM3",
			"COM4"});
			this.comboBoxComNum.Location = new System.Drawing.Point(162, 322);
			this.comboBoxComNum.Name = "comboBoxComNum";
			this.comboBoxComNum.Size = new System.Drawing.Size(121, 38);
			this.comboBoxComNum.TabIndex = 10;
			// 
			// panelPinCode
			// 
			this.panelPinCode.Controls.Add(this.btn_pincode_10);
			this.panelPinCode.Controls.Add(this.btn_pincode_9);
			this.panelPinCode.Controls.Add(this.btn_pincode_8);
			this.panelPinCode.Controls.Add(this.btn_pincode_7);
			this.panelPinCode.Controls.Add(this.btn_pincode_6);
			this.panelPinCode.Controls.Add(this.btn_pincode_5);
			this.panelPinCode.Controls.Add(this.btn_pincode_4);
			this.panelPinCode.Controls.Add(this.btn_pincode_3);
			this.panelPinCode.Controls.Add(this.btn_pincode_2);
			this.panelPinCode.Controls.Add(this.btn_pincode_1);
			this.panelPinCode.Location = new System.Drawing.Point(20, 500);
			this.panelPinCode.Name = "panelPinCode";
			this.panelPinCode.Size = new System.Drawing.Size(674, 64);
			this.panelPinCode.TabIndex = 11;
			this.panelPinCode.Visible = false;
			// 
			// btn_pincode_10
			// 
			this.btn_pincode_10.Location = new System.Drawing.Point(620, 3);
			this.btn_pincode_10.Name = "btn_pincode_10";
			this.btn_pincode_10.Size = new System.Drawing.Size(50, 50);
			this.btn_pincode_10.TabIndex = 9;
			this.btn_pincode_10.Text = "0";
			this.btn_pincode_10.UseVisualStyleBackColor = true;
			this.btn_pincode_10.Click += new System.EventHandler(this.btn_pincode_1_Click);
			// 
			// btn_pincode_9
			// 
			this.btn_pincode_9.Location = new System.Drawing.Point(555, 3);
			this.btn_pincode_9.Name = "btn_pincode_9";
			this.btn_pincode_9.Size = new System.Drawing.Size(50, 50);
			this.btn_pincode_9.TabIndex = 8;
			this.btn_pincode_9.Text = "9";
			this.btn_pincode_9.UseVisualStyleBackColor = true;
			this.btn_pincode_9.Click += new System.EventHandler(this.btn_pincode_1_Click);
			// 
			// btn_pincode_8
			// 
			this.btn_pincode_8.Location = new System.Drawing.Point(491, 3);
			this.btn_pincode_8.Name = "btn_pincode_8";
			this.btn_pincode_8.Size = new System.Drawing.Size(50, 50);
			this.btn_pincode_8.TabIndex = 7;
			this.btn_pincode_8.Text = "8";
			this.btn_pincode_8.UseVisualStyleBackColor = true;
			this.btn_pincode_8.Click += new System.EventHandler(this.btn_pincode_1_Click);
			// 
			// btn_pincode_7
			// 
			this.btn_pincode_7.Location = new System.Drawing.Point(423, 3);
			this.btn_pincode_7.Name = "btn_pincode_7";
			this.btn_pincode_7.Size = new System.Drawing.Size(50, 50);
			this.btn_pincode_7.TabIndex = 6;
			this.btn_pincode_7.Text = "7";
			this.btn_pincode_7.UseVisualStyleBackColor = true;
			this.btn_pincode_7.Click += new System.EventHandler(this.btn_pincode_1_Click);
			// 
			// btn_pincode_6
			// 
			this.btn_pincode_6.Location = new System.Drawing.Point(355, 3);
			this.btn_pincode_6.Name = "btn_pincode_6";
			this.btn_pincode_6.Size = new System.Drawing.Size(50, 50);
			this.btn_pincode_6.TabIndex = 5;
			this.btn_pincode_6.Text = "6";
			this.btn_pincode_6.UseVisualStyleBackColor = true;
			this.btn_pincode_6.Click += new System.EventHandler(this.btn_pincode_1_Click);
			// 
			// btn_pincode_5
			// 
			this.btn_pincode_5.Location = new System.Drawing.Point(286, 3);
			this.btn_pincode_5.Name = "btn_pincode_5";
			this.btn_pincode_5.Size = new System.Drawing.Size(50, 50);
			this.btn_pincode_5.TabIndex = 4;
			this.btn_pincode_5.Text = "5";
			this.btn_pincode_5.UseVisualStyleBackColor = true;
			this.btn_pincode_5.Click += new System.EventHandler(this.btn_pincode_1_Click);
			// 
			// btn_pincode_4
			// 
			this.btn_pincode_4.Location = new System.Drawing.Point(213, 3);
			this.btn_pincode_4.Name = "btn_pincode_4";
			this.btn_pincode_4.Size = new System.Drawing.Size(50, 50);
			this.btn_pincode_4.TabIndex = 3;
			this.btn_pincode_4.Text = "4";
			this.btn_pincode_4.UseVisualStyleBackColor = true;
			this.btn_pincode_4.Click += new System.EventHandler(this.btn_pincode_1_Click);
			// 
			// btn_pincode_3
			// 
			this.btn_pincode_3.Location = new System.Drawing.Point(142, 3);
			this.btn_pincode_3.Name = "btn_pincode_3";
			this.btn_pincode_3.Size = new System.Drawing.Size(50, 50);
			this.btn_pincode_3.TabIndex = 2;
			this.btn_pincode_3.Text = "3";
			this.btn_pincode_3.UseVisualStyleBackColor = true;
			this.btn_pincode_3.Click += new System.EventHandler(this.btn_pincode_1_Click);
			// 
			// btn_pincode_2
			// 
			this.btn_pincode_2.Location = new System.Drawing.Point(73, 3);
			this.btn_pincode_2.Name = "btn_pincode_2";
			this.btn_pincode_2.Size = new System.Drawing.Size(50, 50);
			this.btn_pincode_2.TabIndex = 1;
			this.btn_pincode_2.Text = "2";
			this.btn_pincode_2.UseVisualStyleBackColor = true;
			this.btn_pincode_2.Click += new System.EventHandler(this.btn_pincode_1_Click);
			// 
			// btn_pincode_1
			// 
			this.btn_pincode_1.Location = new System.Drawing.Point(3, 3);
			this.btn_pincode_1.Name = "btn_pincode_1";
			this.btn_pincode_1.Size = new System.Drawing.Size(50, 50);
			this.btn_pincode_1.TabIndex = 0;
			this.btn_pincode_1.Text = "1";
			this.btn_pincode_1.UseVisualStyleBackColor = true;
			this.btn_pincode_1.Click += new System.EventHandler(this.btn_pincode_1_Click);
			// 
			// labelNoRest
			// 
			this.labelNoRest.BackColor = System.Drawing.Color.Transparent;
			this.labelNoRest.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelNoRest.ForeColor = System.Drawing.Color.Red;
			this.labelNoRest.Location = new System.Drawing.Point(25, 358);
			this.labelNoRest.Name = "labelNoRest";
			this.labelNoRest.Size = new System.Drawing.Size(180, 30);
			this.labelNoRest.TabIndex = 12;
			this.labelNoRest.Text = "labelNoRest";
			this.labelNoRest.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelNoRest.Visible = false;
			// 
			// labBigMessage
			// 
			this.labBigMessage.BackColor = System.Drawing.SystemColors.Control;
			this.labBigMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labBigMessage.ForeColor = System.Drawing.Color.Red;
			this.labBigMessage.Location = new System.Drawing.Point(12, 289);
			this.labBigMessage.Name = "labBigMessage";
			this.labBigMessage.Size = new System.Drawing.Size(776, 30);
			this.labBigMessage.TabIndex = 13;
			this.labBigMessage.Text = "labBigMessage";
			this.labBigMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labBigMessage.Visible = false;
			// 
			// debugPictureBox
			// 
			this.debugPictureBox.Location = new System.Drawing.Point(592, 34);
			this.debugPictureBox.Name = "debugPictureBox";
			this.debugPictureBox.Size = new System.Drawing.Size(100, 50);
			this.debugPictureBox.TabIndex = 14;
			this.debugPictureBox.TabStop = false;
			this.debugPictureBox.Visible = false;
			// 
			// buttonXtra
			// 
			this.buttonXtra.Location = new System.Drawing.Point(575, 141);
			this.buttonXtra.Name = "buttonXtra";
			this.buttonXtra.Size = new System.Drawing.Size(100, 50);
			this.buttonXtra.TabIndex = 15;
			this.buttonXtra.Text = "1-Start";
			this.buttonXtra.UseVisualStyleBackColor = true;
			this.buttonXtra.Visible = false;
			this.buttonXtra.Click += new System.EventHandler(this.buttonXtra_Click);
			// 
			// labBingo
			// 
			this.labBingo.BackColor = System.Drawing.Color.Transparent;
			this.labBingo.Font = new System.Drawing.Font("Microsoft Sans Serif", 19.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labBingo.ForeColor = System.Drawing.Color.Green;
			this.labBingo.Location = new System.Drawing.Point(23, 128);
			this.labBingo.Name = "labBingo";
			this.labBingo.Size = new System.Drawing.Size(347, 45);
			this.labBingo.TabIndex = 16;
			this.labBingo.Text = "labBingo";
			this.labBingo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labBingo.UseMnemonic = false;
			this.labBingo.Visible = false;
			// 
			// Form38LuceY2
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.ControlBox = false;
			this.Controls.Add(this.labBingo);
			this.Controls.Add(this.buttonXtra);
			this.Controls.Add(this.debugPictureBox);
			this.Controls.Add(this.labBigMessage);
			this.Controls.Add(this.labelNoRest);
			this.Controls.Add(this.panelPinCode);
			this.Controls.Add(this.comboBoxComNum);
			this.Controls.Add(this.buttonRSS);
			this.Controls.Add(this.buttonRestart);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.labelCredit);
			this.Controls.Add(this.webBrowser1);
			this.Controls.Add(this.SugarPlusButton);
			this.Controls.Add(this.SugarMinusButton);
			this.Controls.Add(this.SugarBar);
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form38LuceY2";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Form38LuceY2";
			this.TopMost = true;
			this.panelPinCode.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.debugPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
