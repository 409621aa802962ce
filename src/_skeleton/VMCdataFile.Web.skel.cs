// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public partial class VMCdataFile
	{
		public void GenerateJsFileWithSelAvailability() { throw new System.NotImplementedException("SKELETON"); }
		public void GenerateJsFileWithSelInfo() { throw new System.NotImplementedException("SKELETON"); }
		public string GetConfigStringUrlParameter() { throw new System.NotImplementedException("SKELETON"); }
		public galneTra.VMCdataFile.eWebUpdaterRes_Dat getWebUpdaterRes_Dat_Status() { throw new System.NotImplementedException("SKELETON"); }
		public void TMON_answer_CONFIG() { throw new System.NotImplementedException("SKELETON"); }
		public void TMON_answer_SELECTION(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public string TMON_parse_XML_received(ref bool p0, ref bool p1) { throw new System.NotImplementedException("SKELETON"); }
		public static int UnzipToFolder(string p0, string p1, string p2) { throw new System.NotImplementedException("SKELETON"); }
		public int WebUpdater_CheckUpdateHour;
		public int WebUpdater_CheckUpdateIntervalMinutes;
		public int WebUpdater_CheckUpdateMinute;
		public string WebUpdater_currentDat_ver_FilePath;
		public string WebUpdater_currentGUI_ver_FilePath;
		public string WebUpdater_destFolderGUI;
		public string WebUpdater_FTP_address;
		public string WebUpdater_FTP_password;
		public string WebUpdater_FTP_username;
		public void WebUpdater_Gestione(int p0) { throw new System.NotImplementedException("SKELETON"); }
		public int WebUpdater_getDatFileVersion(string p0) { throw new System.NotImplementedException("SKELETON"); }
		public int WebUpdater_getGUIFileVersion(string p0) { throw new System.NotImplementedException("SKELETON"); }
		public void WebUpdater_initWebSettings() { throw new System.NotImplementedException("SKELETON"); }
		public void WebUpdater_InstallDat() { throw new System.NotImplementedException("SKELETON"); }
		public int WebUpdater_NetworkConfigFileVersion;
		public string WebUpdater_Proxy_address;
		public string WebUpdater_Proxy_domain;
		public string WebUpdater_Proxy_password;
		public int WebUpdater_Proxy_port;
		public string WebUpdater_Proxy_username;
		public void WebUpdater_ReadNetworkConfigFile() { throw new System.NotImplementedException("SKELETON"); }
		public int WebUpdater_ReadNetworkConfigFileRes;
		public static string WebUpdater_tempGUI_ver_FilePath;
		public static string WebUpdater_tempGUI_zip_FilePath;
		public int WebUpdater_TypeOfGUIupdate;
		public const int WebUpdater_TypeOfGUIupdate_Full = default;
		public string WebUpdater_VMC_DefaultGateway;
		public string WebUpdater_VMC_DnsList;
		public string WebUpdater_VMC_IpAddress;
		public string WebUpdater_VMC_SubnetMask;
		public System.DateTime WebUpdaterDateTime;
		public string WebUpdaterExceptionString;
		public void WebUpdaterFTP_Send_GUI_install_OK_File() { throw new System.NotImplementedException("SKELETON"); }
		public int WebUpdaterFTP_TestConnection() { throw new System.NotImplementedException("SKELETON"); }
		public int WebUpdaterRes_GUI;
		public int WebUpdaterStatus;
		public static bool XdirectoryCopy(System.IO.DirectoryInfo p0, System.IO.DirectoryInfo p1, string p2, string p3, bool p4, int p5) { throw new System.NotImplementedException("SKELETON"); }
		public enum eWebUpdaterRes_Dat
		{
			DownloadFinish_ReadyForInstall,
		}
	}
}
