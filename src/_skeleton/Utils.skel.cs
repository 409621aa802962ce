// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public static class Utils
	{
		public static void adjustFormSize(System.Windows.Forms.Form p0, object p1, System.EventArgs p2) { throw new System.NotImplementedException("SKELETON"); }
		public static string ComposeUrlParam(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public static string CurrenciesFileName;
		public static string[] FindFile(string p0, string p1) { throw new System.NotImplementedException("SKELETON"); }
		public static string formatTimeMSecToHHMMSS(long p0) { throw new System.NotImplementedException("SKELETON"); }
		public static void InstallCustomFontsFromGUI(string p0) { throw new System.NotImplementedException("SKELETON"); }
		public static System.Collections.Generic.Dictionary<string, string> LoadRheaMessagesXML(string p0) { throw new System.NotImplementedException("SKELETON"); }
		public static string LocalMsgFilePath;
		public static string LocalXmlFileName;
		public static void mySetWebBroser(System.Windows.Forms.WebBrowser p0, string p1, string p2) { throw new System.NotImplementedException("SKELETON"); }
		public static string ResetTranslationsFileName;
		public static void showMouse(bool p0) { throw new System.NotImplementedException("SKELETON"); }
		public static string TranslationsFileName;
		public static bool trySetVideoResolutionBasedOnGUI() { throw new System.NotImplementedException("SKELETON"); }
		public static string TwoLetterVersionFromByteArray(byte[] p0, int p1) { throw new System.NotImplementedException("SKELETON"); }
		public static void writeKeyCurrenUserDWORD(string p0, string p1, int p2) { throw new System.NotImplementedException("SKELETON"); }
		public static void writeKeyLocalMachine(string p0, string p1, string p2) { throw new System.NotImplementedException("SKELETON"); }
		public static void writeKeyLocalMachineDWORD(string p0, string p1, int p2) { throw new System.NotImplementedException("SKELETON"); }
	}
}
