/*
 * Adds three services to the settings data: an FTP web updater, exchange of settings XML with the
 * TMON through the VMCcom buffer, and .js files and URL parameters that pass selection names,
 * prices and availability to the GUI. The updater is a state machine polled by
 * WebUpdater_Gestione: once the scheduled time arrives in standby it starts a background thread
 * that compares version files on the server with the local ones and downloads newer settings or
 * GUI packages, and the result fields it writes are read only after it ends.
 * WebUpdater_initWebSettings has to run first, since it sets the file paths, reads the network
 * settings and schedules the first check.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace galneTra
{
	// VMCdataFile, seconda parte: web updater (FTP), scambio impostazioni con TMON, file js per la GUI
	public partial class VMCdataFile
	{
		#region WEB UPDATER
		//	File di configurazione di rete <root>/calvivelNetwork/NetworkSettings.txt, una voce per riga nella forma chiave=valore:
		//		NetworkSettingsFileVersion, FTP_Address (ftp://host[:porta][/cartella]), FTP_Username, FTP_Password,
		//		Proxy_Address, Proxy_Port, Proxy_Username, Proxy_Password, Proxy_Domain,
		//		CheckUpdateIntervalMinutes, CheckUpdateHour, CheckUpdateMinute,
		//		VMC_IpAddress (vuoto = IP automatico), VMC_SubnetMask, VMC_DefaultGateway, VMC_DnsList
		//	Le righe senza '=' sono ignorate (commenti).
		//
		//	Nella cartella FTP_Address il server tiene:
		//		GUI.ver + GUI.zip			pacchetto GUI (GUI.ver: Version=n, TypeOfGUIupdate=1 completo / 2 incrementale)
		//		Settings.ver + Settings.da2	file impostazioni (Settings.ver: Version=n)
		//	e riceve GUI_install_OK.txt dopo un'installazione della GUI andata a buon fine.
		//
		//	WebUpdaterStatus: 0 attesa prossimo controllo, 1 avvio, 2 download in corso, 5 download ok (installazione alla prima standby),
		//	6 installazione (fatta dalla form utente, che poi mette 7), 7 installazione finita, 20 fine, 21 riavvio
		//	WebUpdaterRes_GUI: 2 pronto per l'installazione, 3 installazione in corso, 4 installazione ok, 101..107 errori

		public enum eWebUpdaterRes_Dat
		{
			/// <summary>
			/// Reset value at the start of each check.
			/// </summary>
			NoUpdate,
			DownloadFinish_ReadyForInstall,
			ExceptionDuringDownload,
			/// <summary>
			/// The local Settings.ver exists but has no valid Version line.
			/// </summary>
			CurrentVersionFileCorrupted,
			/// <summary>
			/// Also used when the server has no Settings.ver, or when Settings.da2 is missing
			/// there.
			/// </summary>
			NoNewerVersion,
			/// <summary>
			/// InstallOK and InstallError are set only by WebUpdater_InstallDat.
			/// </summary>
			InstallOK,
			InstallError,
		}

		public const int WebUpdater_TypeOfGUIupdate_Full = 1;

		const string WebUpdater_FTP_GUI_ver_FileName = "GUI.ver";
		const string WebUpdater_FTP_GUI_zip_FileName = "GUI.zip";
		const string WebUpdater_FTP_Dat_ver_FileName = "Settings.ver";
		const string WebUpdater_FTP_Dat_FileName = "Settings.da2";
		const string WebUpdater_FTP_GUI_install_OK_FileName = "GUI_install_OK.txt";
		/// <summary>
		/// Uploaded, read back and deleted by WebUpdaterFTP_TestConnection.
		/// </summary>
		const string WebUpdater_FTP_TestConnection_FileName = "TestConnection.txt";

		/// <summary>
		/// Holds the 0..5 result code of WebUpdater_ReadNetworkConfigFile once it has run.
		/// </summary>
		public int WebUpdater_ReadNetworkConfigFileRes = -1;	// -1 non ancora letto, 0 ok
		public int WebUpdater_NetworkConfigFileVersion;
		public string WebUpdater_FTP_address = "";
		public string WebUpdater_FTP_username = "";
		public string WebUpdater_FTP_password = "";
		public string WebUpdater_Proxy_address = "";
		/// <summary>
		/// Stays 0 when Proxy_Port is empty or absent.
		/// </summary>
		public int WebUpdater_Proxy_port;
		public string WebUpdater_Proxy_username = "";
		public string WebUpdater_Proxy_password = "";
		public string WebUpdater_Proxy_domain = "";
		/// <summary>
		/// 0 selects one check per day at CheckUpdateHour:CheckUpdateMinute.
		/// </summary>
		public int WebUpdater_CheckUpdateIntervalMinutes;
		public int WebUpdater_CheckUpdateHour;
		public int WebUpdater_CheckUpdateMinute;
		public string WebUpdater_VMC_IpAddress = "";
		public string WebUpdater_VMC_SubnetMask = "";
		public string WebUpdater_VMC_DefaultGateway = "";
		public string WebUpdater_VMC_DnsList = "";

		public int WebUpdaterStatus;
		public int WebUpdaterRes_GUI;
		private eWebUpdaterRes_Dat WebUpdaterRes_Dat = eWebUpdaterRes_Dat.NoUpdate;
		/// <summary>
		/// Collects " * text" messages from every failing step of one check; cleared when a check
		/// starts and replaced outright by the connection test.
		/// </summary>
		public string WebUpdaterExceptionString = "";
		public DateTime WebUpdaterDateTime;
		/// <summary>
		/// MaxValue keeps state 0 from ever starting a check until WebUpdater_initWebSettings has
		/// scheduled one.
		/// </summary>
		private DateTime WebUpdater_NextCheckDateTime = DateTime.MaxValue;
		/// <summary>
		/// A new thread is created for each check and polled in state 2.
		/// </summary>
		private Thread WebUpdater_DownloadThread;

		/// <summary>
		/// Read from the downloaded GUI.ver after the zip arrives: 0 if that file is gone, -1 if it
		/// lacks a valid TypeOfGUIupdate line.
		/// </summary>
		public int WebUpdater_TypeOfGUIupdate;
		public string WebUpdater_destFolderGUI;
		public string WebUpdater_currentGUI_ver_FilePath;
		public string WebUpdater_currentDat_ver_FilePath;
		/// <summary>
		/// Static, so these two paths are shared by every VMCdataFile instance and hold the values
		/// of the last WebUpdater_initWebSettings call.
		/// </summary>
		public static string WebUpdater_tempGUI_zip_FilePath;
		public static string WebUpdater_tempGUI_ver_FilePath;
		private string WebUpdater_tempDat_FilePath;
		private string WebUpdater_tempDat_ver_FilePath;

		public eWebUpdaterRes_Dat getWebUpdaterRes_Dat_Status() { return WebUpdaterRes_Dat; }

		//-------------------------------------------------
		// 0 = ok, 1 = file mancante, 2 = NetworkSettingsFileVersion mancante, 3 = valore numerico non valido,
		// 4 = FTP_Address mancante o non ftp://, 5 = eccezione in lettura
		public void WebUpdater_ReadNetworkConfigFile()
		{
			// Every field is reset first, so a key missing from the file leaves its default
			// instead of a value from an earlier read.
			WebUpdater_NetworkConfigFileVersion = 0;
			WebUpdater_FTP_address = ""; WebUpdater_FTP_username = ""; WebUpdater_FTP_password = "";
			WebUpdater_Proxy_address = ""; WebUpdater_Proxy_port = 0; WebUpdater_Proxy_username = ""; WebUpdater_Proxy_password = ""; WebUpdater_Proxy_domain = "";
			WebUpdater_CheckUpdateIntervalMinutes = 0; WebUpdater_CheckUpdateHour = 0; WebUpdater_CheckUpdateMinute = 0;
			WebUpdater_VMC_IpAddress = ""; WebUpdater_VMC_SubnetMask = ""; WebUpdater_VMC_DefaultGateway = ""; WebUpdater_VMC_DnsList = "";

			string path = Globals.getDirectories().WebUpdater_NetworkConfigFileFullPath;
			if (!File.Exists(path))
			{
				// Missing file: result 1 with all fields left at their defaults.
				WebUpdater_ReadNetworkConfigFileRes = 1;
				return;
			}

			bool bVersionFound = false;
			int res = 0;
			try
			{
				// Lines are split at the first '=' only, so values such as passwords may contain
				// '='. Keys are trimmed and matched case-sensitively; unknown keys are ignored and
				// a repeated key keeps its last value.
				foreach (string line in File.ReadAllLines(path))
				{
					int iEq = line.IndexOf('=');
					if (iEq < 0) continue;
					string key = line.Substring(0, iEq).Trim();
					string value = line.Substring(iEq + 1).Trim();
					int num = 0;
					// Negative or non-numeric values make isNum false, which the numeric keys turn
					// into error 3; reading still goes on to the end.
					bool isNum = int.TryParse(value, out num) && num >= 0;

					switch (key)
					{
						case "NetworkSettingsFileVersion": bVersionFound = true; if (isNum) WebUpdater_NetworkConfigFileVersion = num; else res = 3; break;
						case "FTP_Address": WebUpdater_FTP_address = value; break;
						case "FTP_Username": WebUpdater_FTP_username = value; break;
						case "FTP_Password": WebUpdater_FTP_password = value; break;
						case "Proxy_Address": WebUpdater_Proxy_address = value; break;
						// An empty port is allowed and leaves 0; anything outside 0..65535 is
						// error 3.
						case "Proxy_Port": if (value == "") break; if (isNum && num <= 65535) WebUpdater_Proxy_port = num; else res = 3; break;
						case "Proxy_Username": WebUpdater_Proxy_username = value; break;
						case "Proxy_Password": WebUpdater_Proxy_password = value; break;
						case "Proxy_Domain": WebUpdater_Proxy_domain = value; break;
						case "CheckUpdateIntervalMinutes": if (isNum) WebUpdater_CheckUpdateIntervalMinutes = num; else res = 3; break;
						case "CheckUpdateHour": if (isNum && num < 24) WebUpdater_CheckUpdateHour = num; else res = 3; break;
						case "CheckUpdateMinute": if (isNum && num < 60) WebUpdater_CheckUpdateMinute = num; else res = 3; break;
						case "VMC_IpAddress": WebUpdater_VMC_IpAddress = value; break;
						case "VMC_SubnetMask": WebUpdater_VMC_SubnetMask = value; break;
						case "VMC_DefaultGateway": WebUpdater_VMC_DefaultGateway = value; break;
						case "VMC_DnsList": WebUpdater_VMC_DnsList = value; break;
					}
				}
			}
			catch (Exception)
			{
				// On a read exception the fields may be partly filled and the result is 5.
				WebUpdater_ReadNetworkConfigFileRes = 5;
				return;
			}

			if (!bVersionFound) res = 2;
			else if (res == 0 && !WebUpdater_FTP_address.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase)) res = 4;
			WebUpdater_ReadNetworkConfigFileRes = res;
		}

		//-------------------------------------------------
		public void WebUpdater_initWebSettings()
		{
			Directories dirs = Globals.getDirectories();
			// Downloads go to the WebUpdater folder under autoUpdatePath, which also holds the
			// folder prepared for the GUI package.
			string tempDir = Path.Combine(dirs.autoUpdatePath, "WebUpdater");

			// The installed versions are kept as GUI.ver and Settings.ver beside the network
			// settings file; a missing file reads as version 0.
			WebUpdater_currentGUI_ver_FilePath = Path.Combine(dirs.WebUpdater_NetworkConfigDirectoryPath, WebUpdater_FTP_GUI_ver_FileName);
			WebUpdater_currentDat_ver_FilePath = Path.Combine(dirs.WebUpdater_NetworkConfigDirectoryPath, WebUpdater_FTP_Dat_ver_FileName);
			WebUpdater_tempGUI_zip_FilePath = Path.Combine(tempDir, WebUpdater_FTP_GUI_zip_FileName);
			WebUpdater_tempGUI_ver_FilePath = Path.Combine(tempDir, WebUpdater_FTP_GUI_ver_FileName);
			WebUpdater_tempDat_FilePath = Path.Combine(tempDir, WebUpdater_FTP_Dat_FileName);
			WebUpdater_tempDat_ver_FilePath = Path.Combine(tempDir, WebUpdater_FTP_Dat_ver_FileName);
			WebUpdater_destFolderGUI = Path.Combine(tempDir, "GUI");

			WebUpdater_ReadNetworkConfigFile();
			WebUpdaterStatus = 0;
			// Status 0 waits for this time; calling this method again rereads the settings and
			// reschedules.
			WebUpdater_NextCheckDateTime = priv_WebUpdater_getNextCheck(DateTime.Now);
		}

		// primo controllo all'ora CheckUpdateHour:CheckUpdateMinute, poi ogni CheckUpdateIntervalMinutes (0 = una volta al giorno)
		private DateTime priv_WebUpdater_getNextCheck(DateTime from)
		{
			// Grid start: today at the configured hour and minute.
			DateTime t = from.Date.AddHours(WebUpdater_CheckUpdateHour).AddMinutes(WebUpdater_CheckUpdateMinute);
			if (WebUpdater_CheckUpdateIntervalMinutes == 0)
				return (t > from) ? t : t.AddDays(1);
			// k counts whole intervals from t to from, plus one, giving the first grid slot
			// strictly after from, which may fall before the configured hour. Example: t 03:00,
			// interval 90, from 10:00: 420/90 floors to 4, k is 5, next check 10:30; from exactly
			// 03:00 gives 04:30.
			double k = Math.Floor((from - t).TotalMinutes / WebUpdater_CheckUpdateIntervalMinutes) + 1;
			return t.AddMinutes(k * WebUpdater_CheckUpdateIntervalMinutes);
		}

		//-------------------------------------------------
		// chiamata ad ogni tick della form utente; FormStatus == 1: standby
		public void WebUpdater_Gestione(int FormStatus)
		{
			// States not listed here, such as 6, are left unchanged by this method.
			switch (WebUpdaterStatus)
			{
				case 0:
					// A check starts only in standby, so a due check waits until the machine
					// returns to standby.
					if (FormStatus == 1 && DateTime.Now >= WebUpdater_NextCheckDateTime)
						WebUpdaterStatus = 1;
					break;

				// Status 20 lasts one call, then the machine waits for the next scheduled time.
				case 20:	// fine controllo, mostrata una volta sulla riga di stato: di nuovo in attesa
					WebUpdaterStatus = 0;
					break;

				case 1:
					WebUpdaterExceptionString = "";
					WebUpdaterRes_Dat = eWebUpdaterRes_Dat.NoUpdate;
					WebUpdaterRes_GUI = 0;
					// Scheduling before the download means the next slot is counted from when this
					// check started.
					WebUpdater_NextCheckDateTime = priv_WebUpdater_getNextCheck(DateTime.Now);
					// A background thread does not keep the process alive on exit.
					WebUpdater_DownloadThread = new Thread(priv_WebUpdater_Download);
					WebUpdater_DownloadThread.IsBackground = true;
					WebUpdaterStatus = 2;
					WebUpdater_DownloadThread.Start();
					break;

				case 2:
					// The result fields are written by the thread, so they are read only after it
					// has ended.
					if (WebUpdater_DownloadThread.IsAlive) break;
					// Either a settings file or a GUI package ready moves to 5; otherwise the
					// check ends in 20.
					if (WebUpdaterRes_Dat == eWebUpdaterRes_Dat.DownloadFinish_ReadyForInstall || WebUpdaterRes_GUI == 2)
						WebUpdaterStatus = 5;
					else
						WebUpdaterStatus = 20;
					break;

				case 5:
					// Installation waits for standby.
					if (FormStatus == 1)
						WebUpdaterStatus = 6;
					break;

				case 7:
					// Either install succeeding leads to 21, otherwise 20.
					if (WebUpdaterRes_Dat == eWebUpdaterRes_Dat.InstallOK || WebUpdaterRes_GUI == 4)
						WebUpdaterStatus = 21;
					else
						WebUpdaterStatus = 20;
					break;
			}
		}

		// thread di download: confronta le versioni sul server con quelle installate e scarica quello che è più nuovo
		private void priv_WebUpdater_Download()
		{
			// The settings files share this temp folder with the GUI files.
			Directory.CreateDirectory(Path.GetDirectoryName(WebUpdater_tempGUI_zip_FilePath));

			// file impostazioni
			try
			{
				int currentVer = WebUpdater_getDatFileVersion(WebUpdater_currentDat_ver_FilePath);
				// A local version below zero means unreadable; otherwise the server Settings.ver
				// is fetched and only a strictly higher version leads to the Settings.da2
				// download. Example: local 5, server 5 gives NoNewerVersion; server 6 downloads.
				if (currentVer < 0)
					WebUpdaterRes_Dat = eWebUpdaterRes_Dat.CurrentVersionFileCorrupted;
				else if (!priv_FTP_Download(WebUpdater_FTP_Dat_ver_FileName, WebUpdater_tempDat_ver_FilePath) || WebUpdater_getDatFileVersion(WebUpdater_tempDat_ver_FilePath) <= currentVer)
					WebUpdaterRes_Dat = eWebUpdaterRes_Dat.NoNewerVersion;
				else if (priv_FTP_Download(WebUpdater_FTP_Dat_FileName, WebUpdater_tempDat_FilePath))
					WebUpdaterRes_Dat = eWebUpdaterRes_Dat.DownloadFinish_ReadyForInstall;
				else
					WebUpdaterRes_Dat = eWebUpdaterRes_Dat.NoNewerVersion;
			}
			catch (Exception ex)
			{
				// FTP errors other than file-unavailable, such as timeouts or login failures, come
				// here; the GUI check below runs regardless.
				WebUpdaterRes_Dat = eWebUpdaterRes_Dat.ExceptionDuringDownload;
				WebUpdaterExceptionString += " * " + ex.Message;
			}

			// pacchetto GUI
			try
			{
				// Same comparison for the GUI package, with 102 for an unreadable local version,
				// 103 for nothing newer or a file missing on the server, and 101 for an exception.
				int currentVer = WebUpdater_getGUIFileVersion(WebUpdater_currentGUI_ver_FilePath);
				if (currentVer < 0)
					WebUpdaterRes_GUI = 102;
				else if (!priv_FTP_Download(WebUpdater_FTP_GUI_ver_FileName, WebUpdater_tempGUI_ver_FilePath) || WebUpdater_getGUIFileVersion(WebUpdater_tempGUI_ver_FilePath) <= currentVer)
					WebUpdaterRes_GUI = 103;
				else if (priv_FTP_Download(WebUpdater_FTP_GUI_zip_FileName, WebUpdater_tempGUI_zip_FilePath))
				{
					WebUpdater_TypeOfGUIupdate = priv_WebUpdater_readVersionFileValue(WebUpdater_tempGUI_ver_FilePath, "TypeOfGUIupdate");
					// The destination folder is emptied and recreated so nothing from an earlier
					// package remains; the zip stays at its temp path.
					if (Directory.Exists(WebUpdater_destFolderGUI)) Directory.Delete(WebUpdater_destFolderGUI, true);
					Directory.CreateDirectory(WebUpdater_destFolderGUI);
					WebUpdaterRes_GUI = 2;
				}
				else
					WebUpdaterRes_GUI = 103;
			}
			catch (Exception ex)
			{
				WebUpdaterRes_GUI = 101;
				WebUpdaterExceptionString += " * " + ex.Message;
			}
		}

		//-------------------------------------------------
		// installa il file impostazioni scaricato, come la scrittura impostazioni da chiavetta del boot
		public void WebUpdater_InstallDat()
		{
			try
			{
				Directories dirs = Globals.getDirectories();
				// Conversion factors are captured from the settings in force before the new file
				// is loaded, then handed to the recipe update.
				ConvFactorP[] vecConversioneRicetteProdotto = getListaFattoriDiConversioneProd();
				ConvFactorVH[] vecConversioneRicetteValveH = getListaFattoriDiConversioneValveH();

				// The download is first loaded into a throwaway instance; if that fails, nothing
				// on disk has been changed.
				if (new VMCdataFile().load(WebUpdater_tempDat_FilePath, eReadOption.partial) != 0)
				{
					WebUpdaterRes_Dat = eWebUpdaterRes_Dat.InstallError;
					return;
				}

				// Every .da2 in the data folder is removed so the installed file is the only one;
				// this also keeps File.Move from failing on an existing target.
				foreach (string s in Directory.GetFiles(dirs.dataFileDirectoryPath, "*.da2"))
					File.Delete(s);
				string myLocalDataFile = Path.Combine(dirs.dataFileDirectoryPath, WebUpdater_FTP_Dat_FileName);
				File.Move(WebUpdater_tempDat_FilePath, myLocalDataFile);

				DataFileReadInfo readInfo = new DataFileReadInfo();
				// On a failed load the current in-memory settings are written back with save()
				// before the error is reported.
				if (load(myLocalDataFile, eReadOption.partial, ref readInfo) != 0)
				{
					save();
					WebUpdaterRes_Dat = eWebUpdaterRes_Dat.InstallError;
					return;
				}
				aggiornaRicetteDopoLetturaParzialeDaFile(vecConversioneRicetteProdotto, vecConversioneRicetteValveH, readInfo);
				saveAs(myLocalDataFile);

				// File.Move does not overwrite, so the old version file is deleted first; moving
				// it last records the new version only after the settings are saved.
				if (File.Exists(WebUpdater_currentDat_ver_FilePath)) File.Delete(WebUpdater_currentDat_ver_FilePath);
				File.Move(WebUpdater_tempDat_ver_FilePath, WebUpdater_currentDat_ver_FilePath);

				Globals.getVMCDataAudit().WriteEvent_WriteReadFile(VMCdataAudit.WriteReadFileType.WriteConfigurationFile);
				WebUpdaterRes_Dat = eWebUpdaterRes_Dat.InstallOK;
			}
			catch (Exception ex)
			{
				// Any exception, including one from a file move, reports InstallError and appends
				// its message.
				WebUpdaterRes_Dat = eWebUpdaterRes_Dat.InstallError;
				WebUpdaterExceptionString += " * " + ex.Message;
			}
		}

		//-------------------------------------------------
		// versione dal file .ver: 0 se il file non c'è (mai aggiornato), -1 se è illeggibile
		public int WebUpdater_getGUIFileVersion(string filePath) { return priv_WebUpdater_readVersionFileValue(filePath, "Version"); }
		public int WebUpdater_getDatFileVersion(string filePath) { return priv_WebUpdater_readVersionFileValue(filePath, "Version"); }

		/// <summary>
		/// Returns the value of the first line whose trimmed key matches and whose value is a
		/// non-negative integer, so "Version = 7" gives 7. A missing file gives 0; a missing key,
		/// bad value or read error gives -1.
		/// </summary>
		private int priv_WebUpdater_readVersionFileValue(string filePath, string key)
		{
			if (!File.Exists(filePath)) return 0;
			try
			{
				foreach (string line in File.ReadAllLines(filePath))
				{
					int iEq = line.IndexOf('=');
					int value;
					if (iEq > 0 && line.Substring(0, iEq).Trim() == key && int.TryParse(line.Substring(iEq + 1).Trim(), out value) && value >= 0)
						return value;
				}
			}
			catch (Exception) { }
			return -1;
		}

		//-------------------------------------------------
		// 0 = ok, 1 = errore in upload, 2 = errore in download, 3 = il file riletto è diverso
		public int WebUpdaterFTP_TestConnection()
		{
			WebUpdaterExceptionString = "";
			// The timestamp makes the content unique, so a match shows this very upload was read
			// back.
			string content = "TestConnection " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			try
			{
				priv_FTP_Upload(Encoding.ASCII.GetBytes(content), WebUpdater_FTP_TestConnection_FileName);
			}
			catch (Exception ex)
			{
				WebUpdaterExceptionString = "Upload: " + ex.Message;
				return 1;
			}

			string readBack;
			try
			{
				// Read through a plain request, not priv_FTP_Download, so the text can be compared
				// in memory.
				FtpWebRequest req = priv_FTP_Request(WebUpdater_FTP_TestConnection_FileName, WebRequestMethods.Ftp.DownloadFile);
				using (WebResponse resp = req.GetResponse())
				using (StreamReader sr = new StreamReader(resp.GetResponseStream(), Encoding.ASCII))
					readBack = sr.ReadToEnd();
				// The test file is deleted from the server; a delete failure also returns 2.
				priv_FTP_Request(WebUpdater_FTP_TestConnection_FileName, WebRequestMethods.Ftp.DeleteFile).GetResponse().Close();
			}
			catch (Exception ex)
			{
				WebUpdaterExceptionString = "Download: " + ex.Message;
				return 2;
			}

			if (readBack != content)
			{
				WebUpdaterExceptionString = "Download: file content differs";
				return 3;
			}
			return 0;
		}

		//-------------------------------------------------
		public void WebUpdaterFTP_Send_GUI_install_OK_File()
		{
			string content = "GUI install OK\r\n";
			// Reports the version found in the local GUI.ver at the time of the call, 0 if absent,
			// -1 if unreadable.
			content += "Version=" + WebUpdater_getGUIFileVersion(WebUpdater_currentGUI_ver_FilePath).ToString() + "\r\n";
			content += "DateTime=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n";
			try
			{
				priv_FTP_Upload(Encoding.ASCII.GetBytes(content), WebUpdater_FTP_GUI_install_OK_FileName);
			}
			catch (Exception ex)
			{
				// Failures are only appended to WebUpdaterExceptionString.
				WebUpdaterExceptionString += " * " + ex.Message;
			}
		}

		//-------------------------------------------------
		private FtpWebRequest priv_FTP_Request(string fileName, string method)
		{
			FtpWebRequest req = (FtpWebRequest)WebRequest.Create(WebUpdater_FTP_address.TrimEnd('/') + "/" + fileName);
			req.Method = method;
			req.Credentials = new NetworkCredential(WebUpdater_FTP_username, WebUpdater_FTP_password);
			req.UseBinary = true;
			req.UsePassive = true;
			// With keep-alive off, each request opens its own control connection, which is closed
			// after the response.
			req.KeepAlive = false;
			req.Timeout = 30000;
			// A proxy is used only when an address is set, with credentials only if a username is
			// set; otherwise the proxy is cleared so no system default applies.
			if (WebUpdater_Proxy_address != "")
			{
				WebProxy proxy = new WebProxy(WebUpdater_Proxy_address, WebUpdater_Proxy_port);
				if (WebUpdater_Proxy_username != "")
					proxy.Credentials = new NetworkCredential(WebUpdater_Proxy_username, WebUpdater_Proxy_password, WebUpdater_Proxy_domain);
				req.Proxy = proxy;
			}
			else
				req.Proxy = null;
			return req;
		}

		// false se il file non c'è sul server
		private bool priv_FTP_Download(string fileName, string localPath)
		{
			try
			{
				FtpWebRequest req = priv_FTP_Request(fileName, WebRequestMethods.Ftp.DownloadFile);
				using (WebResponse resp = req.GetResponse())
				using (Stream rs = resp.GetResponseStream())
				using (FileStream fs = File.Create(localPath))
					rs.CopyTo(fs);
			}
			catch (WebException ex)
			{
				// Any WebException removes the partial local file; a file-unavailable reply means
				// the file is absent and returns false, while other errors are rethrown to the
				// caller's catch.
				if (File.Exists(localPath)) File.Delete(localPath);
				FtpWebResponse resp = ex.Response as FtpWebResponse;
				if (resp != null && resp.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
					return false;
				throw;
			}
			return true;
		}

		private void priv_FTP_Upload(byte[] data, string fileName)
		{
			FtpWebRequest req = priv_FTP_Request(fileName, WebRequestMethods.Ftp.UploadFile);
			req.ContentLength = data.Length;
			using (Stream rs = req.GetRequestStream())
				rs.Write(data, 0, data.Length);
			// The upload completes, and server errors surface, only when the response is fetched.
			req.GetResponse().Close();
		}
		#endregion WEB UPDATER



		#region TMON
		//	Impostazioni scambiate come XML .da2 (vedi DA2Parser) con il TMON, attraverso la CPU, nel buffer TMON_File_Buffer di VMCcom.
		//	Le voci valorizzate dell'XML ricevuto aggiornano le impostazioni; le voci "?" sono domande a cui si risponde
		//	rimandando lo stesso XML con i valori attuali.

		// ritorna "" se ok, altrimenti l'errore
		public string TMON_parse_XML_received(ref bool needReloadDF2, ref bool outerxmlrequest)
		{
			VMCcom com = Globals.getVMCCom();
			// The XML text ends at the first zero byte or at TMON_File_Buffer_index, whichever
			// comes first, and is decoded as UTF-8.
			int len = 0;
			while (len < com.TMON_File_Buffer_index && com.TMON_File_Buffer[len] != 0) len++;
			string xml = Encoding.UTF8.GetString(com.TMON_File_Buffer, 0, len);

			try
			{
				DA2Parser received = new DA2Parser();
				string result = received.parseXMLFromString(xml);
				if (result != "") return result;

				// Fields with values are merged into a serialization of the current settings,
				// which is read back and saved, and the caller is told to reload.
				if (received.hasAnyValorizedField())
				{
					DA2Parser current = writeToDA2();
					result = current.updateMeWithThisOne(received);
					if (result != "") return result;
					readFromDA2(current);
					save();
					// The flags are only ever set to true here, so the caller must initialise
					// them.
					needReloadDF2 = true;
				}

				if (received.hasAnyQuestionMark())
				{
					// Question marks are filled from the settings after any update from this same
					// message, and the filled XML becomes the answer.
					result = received.resolveQuestionMarkUsingThisOne(writeToDA2());
					if (result != "") return result;
					priv_TMON_setAnswer(received);
					outerxmlrequest = true;
				}
			}
			catch (Exception ex)
			{
				// Exceptions become an error string instead of propagating.
				return "TMON: " + ex.Message;
			}
			return "";
		}

		// tutte le impostazioni
		public void TMON_answer_CONFIG()
		{
			priv_TMON_setAnswer(writeToDA2());
		}

		// la sola selezione selNum (1..)
		public void TMON_answer_SELECTION(byte selNum)
		{
			DA2Parser query = new DA2Parser();
			// A query with a single '?' entry for selection selNum, written in decimal, so only
			// that selection is filled from the current settings.
			query.parseXMLFromString("<?xml version=\"1.0\"?><quaradexVMCSettings><VMCSel S=\"" + selNum.ToString() + "\">?</VMCSel></quaradexVMCSettings>");
			query.resolveQuestionMarkUsingThisOne(writeToDA2());
			priv_TMON_setAnswer(query);
		}

		private void priv_TMON_setAnswer(DA2Parser answer)
		{
			VMCcom com = Globals.getVMCCom();
			byte[] data = Encoding.UTF8.GetBytes(answer.getDA2AsXMLString(true, "\r\n"));
			// An answer longer than TMON_File_Buffer_MAXSIZE bytes is cut at that size;
			// TMON_File_Buffer_size records how many bytes are valid.
			int size = Math.Min(data.Length, VMCcom.TMON_File_Buffer_MAXSIZE);
			Array.Copy(data, com.TMON_File_Buffer, size);
			com.TMON_File_Buffer_size = size;
		}
		#endregion TMON



		#region GUI JS / CONFIG
		//	<GUI>/web/SelInfo.js e <GUI>/web/SelAvailability.js, da includere nelle pagine con <script src="...">:
		//		SelNumMax = n;  SelName[i] = "...";  SelPrice[i] = "1.50";  SelAvailable[i] = 1/0;	(i = 1..n)
		public void GenerateJsFileWithSelInfo()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("// generated by the VMC: selections' names and prices\r\n");
			sb.Append("var SelNumMax = " + VMCGen.NumSelections.ToString() + ";\r\n");
			sb.Append("var SelName = new Array();\r\n");
			sb.Append("var SelPrice = new Array();\r\n");
			for (byte sel = 1; sel <= VMCGen.NumSelections; sel++)
			{
				// Backslashes are escaped before quotes so the escape characters added for quotes
				// are not doubled: a name 12" pizza becomes 12\" pizza inside the JS string.
				sb.Append("SelName[" + sel.ToString() + "] = \"" + GetSelectionDisplayName(sel).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"; ");
				sb.Append("SelPrice[" + sel.ToString() + "] = \"" + priv_getSelPriceString(sel) + "\";\r\n");
			}
			priv_writeGUIJsFile("SelInfo.js", sb.ToString());
		}

		public void GenerateJsFileWithSelAvailability()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("// generated by the VMC: selections' availability (1 available, 0 not available)\r\n");
			sb.Append("var SelAvailable = new Array();\r\n");
			// Availability flags are indexed from 0 while the JS array starts at 1.
			for (int i = 0; i < VMCGen.NumSelections; i++)
				sb.Append("SelAvailable[" + (i + 1).ToString() + "] = " + (Globals.getVMCStatus().SelectionsAvailabilityFlags[i] ? "1" : "0") + ";\r\n");
			priv_writeGUIJsFile("SelAvailability.js", sb.ToString());
		}

		// parametri per Config.html: NumSel=n&SelAvailable=1,0,..&SelPrice=1.50,2.00,..&
		public string GetConfigStringUrlParameter()
		{
			// Two selections give, for example, NumSel=2&SelAvailable=1,0&SelPrice=1.50,2.00&,
			// with a trailing '&'.
			string sAv = "";
			string sPrice = "";
			for (byte sel = 1; sel <= VMCGen.NumSelections; sel++)
			{
				if (sel > 1) { sAv += ","; sPrice += ","; }
				sAv += Globals.getVMCStatus().SelectionsAvailabilityFlags[sel - 1] ? "1" : "0";
				sPrice += priv_getSelPriceString(sel);
			}
			return "NumSel=" + VMCGen.NumSelections.ToString() + "&SelAvailable=" + sAv + "&SelPrice=" + sPrice + "&";
		}

		private string priv_getSelPriceString(byte sel)
		{
			byte priceList = GetPriceListInUse();
			// A price list of 0xFF from GetPriceListInUse is replaced by
			// VMCPay.PriceListCashExecToken before the price is looked up.
			if (priceList == 0xFF)
				priceList = VMCPay.PriceListCashExecToken;
			return GetMoneyWithDecimalString(GetSelectionPrice(sel, priceList));
		}

		private void priv_writeGUIJsFile(string fileName, string content)
		{
			try
			{
				// The file goes to the web folder under GUIdirPath, replacing any earlier copy; a
				// write error is only logged.
				File.WriteAllText(Path.Combine(Path.Combine(Globals.getDirectories().GUIdirPath, "web"), fileName), content);
			}
			catch (Exception ex)
			{
				Globals.DEBUGMSG("VMCdataFile: " + fileName + " not written: " + ex.Message);
			}
		}
		#endregion GUI JS / CONFIG
	}
}
