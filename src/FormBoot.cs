using System;
using System.Net;
using System.Windows.Forms;


namespace galneTra
{
	public partial class FormBoot : FormWithReturnCode
	{
		// Usato per far vedere la pagina di Boot per ogni tanto
		#if (APPLICATION_BEENUP)
		private const long WarmBootInSec = 100;
		private const long WarmBootAtStartInSec = 30;
		#else
		private const long WarmBootInSec = 45;
		private const long WarmBootAtStartInSec = 7;
		#endif
		private const string IP_NOT_VALID = "?";

		long timeRefresh, // ogni 0,5 sec aggiorno ora e status maccina
			timeForWarmBoot;
		bool bDisabled = false;
		string lastIPaddress = "";
		private IComm internetCheck = null;

		public void Clear() {
			bDisabled = false;
			timeRefresh = Globals.getTimeNowMSec();
			timeForWarmBoot = Globals.getTimeNowMSec() + WarmBootAtStartInSec * 1000;
			lbDateTime.Text = lbExtMessage.Text = lbFirmwareVers.Text = lbEspid.Text = "";
			ShowConnectionStatus(VMCConfig.getInternetConnectionStatus(), true);
		}

		public FormBoot() {
			InitializeComponent();
			this.SuspendLayout();
			if (VMCConfig.isScreen_1050x1680())
            {
                this.Left = VMCConfig.SCREEN_1050_PADDING_L;
                this.Width = VMCConfig.getScreenW() - this.Left - VMCConfig.SCREEN_1050_PADDING_R;
            }

			Translator.Instance.TranslateThis<eMsgExt>(this.lbExtMessage);
			ShowConnectionStatus(eInternetConnectionStatus.Unknown);
			Clear(); // Setta i valori partenza
			ResumeLayout();
		}

		/// <summary>
		/// Viene chiamato con un certo timer per eseguire le azioni richieste sulla maschera
		/// 
		/// </summary>
		/// <returns></returns>
		public eFormRetCode checkQuit() {
			if (bDisabled || Globals.getVMCComStUpdateFile() || !Globals.getVMCCom().isCPUConnectionActive()) {
				setRetCode(eFormRetCode.FORCE_RESTART);
			}
			return getRetCode();
		}

		/// <summary>
		/// Ultima azione prima dell'uscita...puo' anche essere chiamata più volte
		/// </summary>
		public void Terminate() {
			bDisabled = true;
		}

		/// <summary>
		/// Impostazioni generali della form
		/// </summary>
		/// <returns></returns>
		public eFormRetCode checkTempo() {
			if (timeForWarmBoot <= Globals.getTimeNowMSec()) // Passato il tempo di warm boot, permetto di andare avanti
			{
				timeForWarmBoot = Globals.getTimeNowMSec() + WarmBootInSec * 1000;
				setRetCode(eFormRetCode.FORCE_RESTART);
			}

			if (timeRefresh <= Globals.getTimeNowMSec()) {
				eInternetConnectionStatus connection = VMCConfig.getInternetConnectionStatus();

				int msgIndex = Globals.getVMCStatus().getExtendedMessageIndex();
				if (Globals.getVMCStatus().VMCstate == eVMCState.ErroreVMC)
				{
					lbExtMessage.Text = Translator.Instance.Translate<eMsgExt>((eMsgExt)msgIndex);
				} else
				{
					lbExtMessage.Text = "";
				}
				lbDateTime.Text = Globals.DATETIME.String();

				lbFirmwareVers.Text = Globals.getVMCCom().getCPUVersion().ToString();

				if (Globals.getVMCCom().checkStEspPart2()) {
					ShowConnectionStatus(eInternetConnectionStatus.Connected);
					IPAddress ipaddr = Globals.getVMCCom().getSTA_IPaddr();
					lastIPaddress = ipaddr.ToString();
					lbIP.Text = (lastIPaddress == "0.0.0.0") ? IP_NOT_VALID : lastIPaddress;
					// ESPID is DEC: destra la stringa e riempio con 0 a sinistra
					string espid = Globals.getVMCCom().getESPid().ToString();
					lbEspid.Text = espid.PadLeft(8, '0');
				} else ShowConnectionStatus(eInternetConnectionStatus.NotConnected);
				
				timeRefresh = Globals.getTimeNowMSec() + (long)(0.5 * 1000);
			}
			return eFormRetCode.NONE;
		}

		private void ShowConnectionStatus(eInternetConnectionStatus connection, bool forced = false) {
			if (forced || checkChangeState(connection)) {
				if (connection == eInternetConnectionStatus.Connected) {
					lbIP.Visible = true;
					lbIPText.Visible = true;
					lbMacText.Visible = true;
					lbEspid.Visible = true;
					lbIPText.Text = "IP address:";
					lbMacText.Text = "Mac address:";
				} else if (connection == eInternetConnectionStatus.Connecting) {
					lbEspid.Visible = false;
					lbMacText.Visible = false;
					lbIP.Visible = false;
					lbIPText.Visible = true;
					lbIPText.Text = "Connessione in progress...\n";
				} else if (connection == eInternetConnectionStatus.Disabled) {
					lbEspid.Visible = true;
					lbMacText.Visible = true;
					lbIP.Visible = false;
					lbIPText.Visible = true;
					lbIPText.Text = "Connessione disabilitata";
					lbMacText.Text = "Mac address:";
					lbEspid.Text = "";
					// Puo uscire se mi disconnetto andando dalla configurazione
					ShowConnectionStatus(VMCConfig.getInternetConnectionStatus());
				} else {
					lbEspid.Visible = false;
					lbMacText.Visible = false;
					lbIP.Visible = false;
					lbIPText.Visible = true;
					lbIPText.Text = "Connessione non attiva...\n";
				}
			}
		}

		/// <summary>
		/// Nuovo valore: <newStatus    > Vado a verificare i vari if
		/// Vecchio valore <currentStatus   > e vedo cosa devo prendere
		/// </summary>
		/// <param name="newStatus"></param>
		/// <returns></returns>
		private bool checkChangeState(eInternetConnectionStatus newStatus) {
			eInternetConnectionStatus currentStatus = VMCConfig.getInternetConnectionStatus();
			if ((currentStatus == eInternetConnectionStatus.Connecting && newStatus == eInternetConnectionStatus.NotConnected)
				|| (currentStatus == eInternetConnectionStatus.Unknown && newStatus == eInternetConnectionStatus.NotConnected)
				|| (currentStatus == eInternetConnectionStatus.Connected && newStatus == eInternetConnectionStatus.Connecting)
				|| (currentStatus == eInternetConnectionStatus.NotConnected && newStatus == eInternetConnectionStatus.Connecting)
				|| (currentStatus == eInternetConnectionStatus.Connecting && newStatus == eInternetConnectionStatus.Connected)
				|| (currentStatus == eInternetConnectionStatus.NotConnected && newStatus == eInternetConnectionStatus.Connected)
				) {
				return true;
			} else return false;
		}
	}
}
