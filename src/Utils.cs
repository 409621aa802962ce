/*
 * Static helpers shared across the program: registry writes that log failures instead of throwing,
 * full-screen form sizing, Win32 cursor and font calls, matching the video mode to the resolution
 * declared in the GUI standby page, building browser URLs, recursive file search, small
 * formatters, and loading a key-to-text dictionary from an XML messages file. The methods keep no
 * state between calls except the public static path fields, which have to be set before
 * LocalXmlFileName reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

namespace galneTra
{
    public static class Utils
    {
        // file di traduzione/valute accanto all'exe (impostati da Form00Main)
        public static string TranslationsFileName = string.Empty;
        public static string ResetTranslationsFileName = string.Empty;
        public static string CurrenciesFileName = string.Empty;

        // cartella dei messaggi personalizzati (*.xml copiati da USB rheaMessages)
        public static string LocalMsgFilePath = string.Empty;

        // il file xml dei messaggi personalizzati attualmente in uso ("" se nessuno)
        public static string LocalXmlFileName
        {
            get
            {
                // The folder is scanned on every read; an unset or missing folder gives an empty
                // string instead of an exception.
                if (string.IsNullOrEmpty(LocalMsgFilePath) || !Directory.Exists(LocalMsgFilePath))
                    return string.Empty;
                string[] files = Directory.GetFiles(LocalMsgFilePath, "*.xml");
                // With several .xml files present, the one chosen is whichever Directory.GetFiles
                // lists first, which depends on the file system's enumeration order.
                return (files.Length > 0) ? files[0] : string.Empty;
            }
        }

        // meta tag della GUI (pageStandby01.html, prima di </head>) con la risoluzione per cui e' fatta:
        // <meta name="calvivelResolution" dim="1024;768">
        public const string sTagResolution = "<meta name=\"calvivelResolution\"";

        [DllImport("user32.dll")]
        private static extern int ShowCursor(bool bShow);

        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        private static extern int AddFontResource(string lpFileName);

        #region registro

        /// <summary>
        /// Writing under HKEY_LOCAL_MACHINE usually needs administrative rights, and a denial shows
        /// up only in the debug log.
        /// </summary>
        public static void writeKeyLocalMachine(string subKey, string name, string value)
        {
            priv_writeKey(Registry.LocalMachine, subKey, name, value, RegistryValueKind.String);
        }

        public static void writeKeyLocalMachineDWORD(string subKey, string name, int value)
        {
            priv_writeKey(Registry.LocalMachine, subKey, name, value, RegistryValueKind.DWord);
        }

        public static void writeKeyCurrenUserDWORD(string subKey, string name, int value)
        {
            priv_writeKey(Registry.CurrentUser, subKey, name, value, RegistryValueKind.DWord);
        }

        /// <summary>
        /// CreateSubKey opens the key or creates it if missing; any exception is caught and logged
        /// with the full key path, so callers get no signal that the write failed.
        /// </summary>
        private static void priv_writeKey(RegistryKey root, string subKey, string name, object value, RegistryValueKind kind)
        {
            try
            {
                using (RegistryKey key = root.CreateSubKey(subKey))
                {
                    key.SetValue(name, value, kind);
                }
            }
            catch (Exception e)
            {
                Globals.DEBUGMSG("Utils: registry write " + root.Name + "\\" + subKey + "\\" + name + " failed: " + e.Message);
            }
        }

        #endregion

        #region video, mouse, font

        // la form occupa tutto lo schermo
        public static void adjustFormSize(Form form, object sender, EventArgs e)
        {
            form.Left = 0;
            form.Top = 0;
            form.Width = VMCConfig.getScreenW();
            form.Height = VMCConfig.getScreenH();
        }

        // ShowCursor tiene un contatore: il cursore e' visibile con contatore >= 0
        public static void showMouse(bool bShow)
        {
            if (bShow)
            {
                // Each call raises the counter by one, so this loops until it reaches zero: from
                // -3 the calls return -2, -1, 0 and the loop stops after three calls.
                while (ShowCursor(true) < 0) { }
            }
            else
            {
                // Each call lowers the counter by one until it is negative: from 1 the calls
                // return 0 then -1, and the cursor is hidden.
                while (ShowCursor(false) >= 0) { }
            }
        }

        public static void InstallCustomFontsFromGUI(string fontsFolder)
        {
            if (!Directory.Exists(fontsFolder))
                return;
            foreach (string file in Directory.GetFiles(fontsFolder))
            {
                // The extension is lower-cased so .TTF and .ttf are both accepted; other files are
                // ignored and subfolders are not searched.
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext == ".ttf" || ext == ".otf" || ext == ".ttc" || ext == ".fon")
                {
                    if (AddFontResource(file) == 0)
                        Globals.DEBUGMSG("Utils: font not installed " + file);
                }
            }
        }

        /// <summary>
        /// legge dalla GUI la risoluzione per cui e' fatta (VMCConfig.getGUIW/H) e, se lo schermo ne ha un'altra,
        /// cambia modo video. Ritorna true se il modo video e' stato cambiato (serve ripartire).
        /// </summary>
        public static bool trySetVideoResolutionBasedOnGUI()
        {
            int w = 0, h = 0;
            if (!priv_readGUIResolution(Globals.getDirectories().Web01Standby, ref w, ref h))
                return false;
            // The GUI size is stored even when it matches the screen, so VMCConfig holds it
            // whenever the tag was found.
            VMCConfig._guiW = w;
            VMCConfig._guiH = h;
            if (VMCConfig.getScreenW() == w && VMCConfig.getScreenH() == h)
                return false;
            Display.eSetDisplayResult reason = Display.eSetDisplayResult.success;
            bool changed = Display.setDisplayModeByWidthAndHeight(w, h, ref reason);
            Globals.DEBUGMSG(String.Format("Utils: video mode {0}x{1} -> {2}", w, h, reason));
            return changed;
        }

        private static bool priv_readGUIResolution(string htmlPagePath, ref int w, ref int h)
        {
            if (!File.Exists(htmlPagePath))
                return false;
            try
            {
                // Only lines up to the first one containing </head> are examined, and the tag and
                // its dim attribute must sit on the same line.
                foreach (string l in File.ReadLines(htmlPagePath))
                {
                    if (l.IndexOf("</head>") >= 0)
                        break;
                    if (l.IndexOf(sTagResolution) >= 0)
                    {
                        string what = "dim=\"";
                        string line = l.Substring(l.IndexOf(what) + what.Length);
                        // Width is read first, then height, from the text after dim=", for example
                        // 1024 and 768 from "1024;768".
                        Directories.ReadItemValueInt(ref line, ref w);
                        Directories.ReadItemValueInt(ref line, ref h);
                        // A zero or negative size counts as not found; read errors also end in
                        // false.
                        return (w > 0 && h > 0);
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        #endregion

        #region browser

        // naviga la pagina url della GUI passandole i parametri (es. "Sel=1&Sugar=2")
        public static void mySetWebBroser(WebBrowser webBrowser, string url, string urlParam)
        {
            if (string.IsNullOrEmpty(url))
                return;
            // new Uri throws if url is relative or malformed; a non-empty urlParam replaces any
            // query already in url.
            UriBuilder uri = new UriBuilder(new Uri(url));
            if (!string.IsNullOrEmpty(urlParam))
                uri.Query = urlParam;
            webBrowser.Navigate(uri.Uri);
        }

        // parametri comuni a tutte le pagine della GUI
        public static string ComposeUrlParam(byte languageNum)
        {
            return "Language=" + languageNum.ToString();
        }

        #endregion

        #region varie

        // tutti i file di nome fileName sotto rootDir (cartelle non leggibili saltate); null se nessuno
        public static string[] FindFile(string rootDir, string fileName)
        {
            List<string> found = new List<string>();
            priv_findFile(rootDir, fileName, found);
            // Returns null, not an empty array, when nothing matches, so callers must test for
            // null.
            return (found.Count > 0) ? found.ToArray() : null;
        }

        private static void priv_findFile(string dir, string fileName, List<string> found)
        {
            try
            {
                // Files of a folder are added before its subfolders are listed, so if listing
                // fails the files already found stay in the result while that subtree is skipped.
                found.AddRange(Directory.GetFiles(dir, fileName));
                foreach (string sub in Directory.GetDirectories(dir))
                    priv_findFile(sub, fileName, found);
            }
            catch (Exception)
            {
            }
        }

        public static string formatTimeMSecToHHMMSS(long msec)
        {
            TimeSpan t = TimeSpan.FromMilliseconds(msec);
            // TotalHours is cast instead of using Hours so durations over a day keep counting:
            // 90,061,000 ms gives 25:01:01.
            return String.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
        }

        // versione modulo CPU: due caratteri ASCII a partire da index
        public static string TwoLetterVersionFromByteArray(byte[] buffer, int index)
        {
            // Each byte becomes one char, and index + 1 must lie inside buffer; bytes 65 and 66
            // give "AB".
            return new string(new char[] { (char)buffer[index], (char)buffer[index + 1] });
        }

        /// <summary>
        /// messaggi personalizzati: &lt;rheaMessages&gt;&lt;msg key="eMsgProg.Boot_Title"&gt;testo&lt;/msg&gt;...&lt;/rheaMessages&gt;.
        /// La chiave e' "enum.valore"; il valore puo' essere anche numerico ("eMsgProg.1"), e viene convertito nel nome.
        /// Ritorna null se il file non si legge (vuoto = nessun messaggio).
        /// </summary>
        public static Dictionary<string, string> LoadRheaMessagesXML(string xmlFile)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(Path.GetFullPath(xmlFile));
                Dictionary<string, string> messages = new Dictionary<string, string>();
                // Only direct children of the root are read, whatever their element name; elements
                // without a key attribute are skipped.
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    XmlElement el = node as XmlElement;
                    if (el == null || !el.HasAttribute("key"))
                        continue;
                    string[] k = el.GetAttribute("key").Split('.');
                    // Keys must contain exactly one dot, so "eMsgProg" or "a.b.c" are dropped.
                    if (k.Length != 2)
                        continue;
                    int n;
                    // The enum is looked up by name in namespace galneTra; if the type is not
                    // found, is not an enum, or the number is undefined, the key is kept as
                    // written. "eMsgProg.1" becomes "eMsgProg." plus the name of member 1 when one
                    // exists.
                    Type t = Type.GetType("galneTra." + k[0]);
                    if (t != null && t.IsEnum && int.TryParse(k[1], out n) && Enum.IsDefined(t, n))
                        k[1] = Enum.GetName(t, n);
                    // A repeated key overwrites the earlier text; InnerText joins the text of any
                    // child nodes.
                    messages[k[0] + "." + k[1]] = el.InnerText;
                }
                return messages;
            }
            catch (Exception)
            {
                // A missing file or malformed XML gives null, whereas a valid file with no usable
                // entries gives an empty dictionary.
                return null;
            }
        }

        #endregion
    }
}
