/*
 * Builds and hands out file system locations for a vending GUI and reads layout settings from its
 * HTML pages. The constructor takes the running executable's folder, steps up one level to a
 * shared root, and fills every path field from that root, so it must run before any other member
 * is used. Page getters add a selection number to a file name and fall back to a default page when
 * the numbered one is absent. Two parsers scan an HTML head for a meta tag and copy its values
 * into the PB_ and SB_ fields that other code reads afterwards. Zip and tar.gz helpers unpack
 * update archives into a folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Management;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using System.Drawing;

namespace galneTra
{
    public class Directories
    {

        #region variabili membro

        //	All Module Public Variables
        //	---------------------------
        //	WorkingDir full physical path of the .exe applicaion file
        //	dataFileDirectoryPath full physical path of the directory which contains  data files
        //	msgFileDirectoryPath full physical path of the directory wich contains messages files
        //	FirmwareCPUDirectoryPath full physical path of the directory wich contains CPU firmware files
        //	GUIdirPath full physical path of the directory which contains HTMLs files



        public string WorkingDir;


        /// <summary>
        /// Each directory path here is the shared root plus a fixed folder name, built with '/'
        /// separators even when the root itself uses the platform separator.
        /// </summary>
        public string dataFileDirectoryPath;
        public string msgFileDirectoryPath;
        public string FirmwareCPUDirectoryPath;
        public string dataAuditDirectoryPath;

        /// <summary>
        /// Root of the HTML GUI; page paths, selection pages and image references in meta tags are
        /// all resolved under it.
        /// </summary>
        public string GUIdirPath;

        public string ManualDirPath;
        /// <summary>
        /// Parent of WorkingDir; the constructor builds almost every other path from it.
        /// </summary>
        public string parentRoot;
        /// <summary>
        /// Folder from which the AutoUpgrade and AutoUpdate methods build their file names.
        /// </summary>
        public string autoUpdatePath;

        public string WebUpdater_NetworkConfigDirectoryPath;
        public string WebUpdater_NetworkConfigFileFullPath;
        /// <summary>
        /// Static, so it is set before any instance exists; the constructor joins it to the network
        /// folder to form the full path.
        /// </summary>
        public static string WebUpdater_NetworkConfigFileName = "NetworkSettings.txt";

        //  path files



        public string Web01Standby;
        /// <summary>
        /// Alternative standby pages; the constructor builds their paths without checking that the
        /// files exist.
        /// </summary>
        public string Web01Standby_NoRest;
        public string Web01Standby_NoCoinMech;

        public string Web02InsertCoin;
        public string Web02InsertCoin_NoRest;
        public string Web02InsertCoin_NoCoinMech;

        /// <summary>
        /// Left empty by the constructor when the credit page file is missing, so callers can test
        /// for "" instead of touching the disk.
        /// </summary>
        public string Web03Credit;

        public string Web20OutOfOrder;
        /// <summary>
        /// Like Web03Credit, set to "" when its file does not exist.
        /// </summary>
        public string Web21SelNotAvailable;
        public string Browser2_Web01Standby;
        public string Web25Ticket;
        public string Web32ProgResetBB;

        /// <summary>
        /// Text files directly under the shared root, one per phase name; this class only builds
        /// their paths.
        /// </summary>
        public string EWF_FilePhase1;
        public string EWF_FilePhase1b;
        public string EWF_FilePhase2;



        // HTML Page templates name
        public const string GUI_PAGE_STANDBY = "pageStandby01.html";
        public const string GUI_PAGE_MENU = "pageMenu.html";
        public const string GUI_PAGE_CONFIRM = "pageConfirm";




        // VMC Standard
        public const string sTagProgressBar = "<meta name=\"calvivelProgressBar\"";
        /// <summary>
        /// The closing quote inside both tag strings keeps the standard tag from matching the
        /// custom one, since the custom name goes on past the text the standard tag ends with.
        /// </summary>
        public const string sTagProgressBarCustom = "<meta name=\"calvivelProgressBarCustom\"";
        /// <summary>
        /// Set to true by GetProgressBarInfo when the custom tag is found; nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool isProgressBarCustomGUIPresent;
        /// <summary>
        /// PB_ fields are filled in the order GetProgressBarInfo reads them; any value the page
        /// does not reach keeps its earlier content, starting from 0 or "".
        /// </summary>
        public int PB_dimX;
        public int PB_dimY;
        public int PB_posX;
        public int PB_posY;
        /// <summary>
        /// After a successful parse these image fields hold full paths with platform separators, or
        /// "" when the page names no image.
        /// </summary>
        public string PB_img_background = "";
        public string PB_img_foreground = "";
        public string PB_img_overlay = "";
        public int PB_draw_background;
        public int PB_leading_background;
        public int PB_trailing_background;
        public int PB_draw_foreground;
        public int PB_leading_foreground;
        public int PB_trailing_foreground;
        public int PB_draw_overlay;
        public int PB_leading_overlay;
        public int PB_trailing_overlay;
        public int PB_mode;
        public int PB_marquee_mode;
        public int PB_marquee_width;

        // VMC Standard
        public const string sTagSugarBar = "<meta name=\"calvivelSugarBar\"";
        /// <summary>
        /// Marks a standby page whose sugar bar is drawn by custom GUI code; the parser then stops
        /// without reading any values.
        /// </summary>
        public const string sTagSugarBarCustom = "<meta name=\"calvivelSugarBarCustom\"";
        public bool isSugarBarCustomGUIPresent;
        public string SB_img_background = "";
        public string SB_img_foreground = "";
        public string SB_img_overlay = "";
        /// <summary>
        /// Size and position defaults stay in effect until GetSugarBarInfo overwrites them from the
        /// standby page.
        /// </summary>
        public int SB_dimX = 200;
        public int SB_dimY = 20;
        public int SB_posX = 20;
        public int SB_posY = 262;
        public int SB_draw_background;
        public int SB_leading_background;
        public int SB_trailing_background;
        public int SB_draw_foreground;
        public int SB_leading_foreground;
        public int SB_trailing_foreground;
        public int SB_draw_overlay;
        public int SB_leading_overlay;
        public int SB_trailing_overlay;
        public int SB_mode;
        public int SB_marquee_mode;
        public int SB_marquee_width;
        /// <summary>
        /// Default colours, replaced only when the sugar bar tag carries a CMB block followed by
        /// CMF, CPB and CPF triples.
        /// </summary>
        public System.Drawing.Color SB_CMB = System.Drawing.Color.Blue;
        public System.Drawing.Color SB_CMF = System.Drawing.Color.White;
        public System.Drawing.Color SB_CPB = System.Drawing.Color.DarkBlue;
        public System.Drawing.Color SB_CPF = System.Drawing.Color.White;
        /// <summary>
        /// True only when both plus and minus images were found on disk.
        /// </summary>
        public bool SB_isThereImagePlusMinus;
        /// <summary>
        /// Set to true when the MinusPic block is present but at least one of its two images cannot
        /// be found.
        /// </summary>
        public bool SB_isImagePlusMinusHidden;		// invisibili anche x substd
        public int SB_PicMinus_posX;
        public int SB_PicMinus_posY;
        public string SB_PicMinus;
        public int SB_PicPlus_posX;
        public int SB_PicPlus_posY;
        public string SB_PicPlus;

        #endregion variabili membro





        #region costruttore

        /// <summary>
        /// retrieve path of all directory and path
        /// </summary>
        public Directories()
		{
            // get path from context
            System.Reflection.Assembly thisExe;
            // Module 0 of the executing assembly gives the full file name, from which the working
            // directory is taken.
            thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.Module[] m;
            m = thisExe.GetModules();
            //	Directory di acquisizione parametri
            WorkingDir = Path.GetDirectoryName(m[0].FullyQualifiedName);
            // Cuts the last folder from the working directory, for example "C:\app\bin" becomes
            // "C:\app"; a working directory with no separator would make LastIndexOf return -1 and
            // Substring throw.
            parentRoot = WorkingDir.Substring(0, WorkingDir.LastIndexOf(Path.DirectorySeparatorChar));
            //
            this.GUIdirPath = parentRoot + "/calvivelGUI";
            this.autoUpdatePath = parentRoot + "/auto";




            // Standby, insert-coin and other fixed pages live in the web subfolder of the GUI
            // directory.
            Web01Standby = GUIdirPath + "/web/pageStandby01.html";
            Web01Standby_NoRest = GUIdirPath + "/web/pageStandby01_NoRest.html";
            Web01Standby_NoCoinMech = GUIdirPath + "/web/pageStandby01_NoCoinMech.html";

            Web02InsertCoin = GUIdirPath + "/web/pageInsertCoin01.html";
            Web02InsertCoin_NoRest = GUIdirPath + "/web/pageInsertCoin01_NoRest.html";
            Web02InsertCoin_NoCoinMech = GUIdirPath + "/web/pageInsertCoin01_NoCoinMech.html";

            Web03Credit = GUIdirPath + "/web/pageCredit01.html";
            // Only the credit and selection-not-available pages are checked for existence here;
            // the other page paths are kept even if their files are missing.
            if (File.Exists(Web03Credit) == false)
                Web03Credit = "";

            Web20OutOfOrder = GUIdirPath + "/web/pageOutOfOrder01.html";
            Web21SelNotAvailable = GUIdirPath + "/web/pageSelNotAvailable.html";
            if (File.Exists(Web21SelNotAvailable) == false)
                Web21SelNotAvailable = "";
            Web25Ticket = GUIdirPath + "/web/pageSelTicket.html";
            Web32ProgResetBB = GUIdirPath + "/web/pageProg02ResetBB.html";

            //20160630 Browser2
            Browser2_Web01Standby = GUIdirPath + "/web/Web2_pageStandby01.html";

            // These three files sit in the shared root, not in the GUI folder.
            EWF_FilePhase1 = parentRoot + "/EWF01.txt";
            EWF_FilePhase1b = parentRoot + "/EWF01b.txt";
            EWF_FilePhase2 = parentRoot + "/EWF02.txt";

            dataFileDirectoryPath = parentRoot + "/calvivelData";
            msgFileDirectoryPath = this.parentRoot + "/calvivelMessages";
            FirmwareCPUDirectoryPath = parentRoot + "/calvivelFirmwareCPU01";
            dataAuditDirectoryPath = parentRoot + "/calvivelDataAudit";
            ManualDirPath = parentRoot + "/calvivelManual";
            WebUpdater_NetworkConfigDirectoryPath = this.parentRoot + "/calvivelNetwork";
            // The full path is built from the directory field set one line earlier, so these two
            // assignments must stay in this order.
            WebUpdater_NetworkConfigFileFullPath = this.WebUpdater_NetworkConfigDirectoryPath + "/" + WebUpdater_NetworkConfigFileName;
        }

        /// <summary>
        /// Builds the path on each call from parentRoot, so it reflects the value the constructor
        /// set.
        /// </summary>
        public string getOSResetLicenseStatusFileName()
        {
            return this.parentRoot + "/osresetLicense.txt";
        }

        #endregion costruttore






        #region metodi


        /// <summary>
        /// Selection pages are named with a number padded to two digits, e.g. SelNum 7 gives
        /// "pageSel07.html" and 123 gives "pageSel123.html". A missing page falls back to number
        /// 01, and that fallback is returned without checking that it exists.
        /// </summary>
        public string GetSelWebPage(byte SelNum)
        {
            if (File.Exists(GUIdirPath + "/web/pageSel" + SelNum.ToString().PadLeft(2, '0') + ".html") == false)
                SelNum = 1;
            return GUIdirPath + "/web/pageSel" + SelNum.ToString().PadLeft(2, '0') + ".html";
        }

        /// <summary>
        /// Same lookup and fallback to 01 as GetSelWebPage, but for the "pageSelEnd" pages.
        /// </summary>
        public string GetSelEndWebPage(byte SelNum)
        {
            if (File.Exists(GUIdirPath + "/web/pageSelEnd" + SelNum.ToString().PadLeft(2, '0') + ".html") == false)
                SelNum = 1;
            return GUIdirPath + "/web/pageSelEnd" + SelNum.ToString().PadLeft(2, '0') + ".html";
        }

        /// <summary>
        /// Same lookup and fallback to 01 as GetSelWebPage, for the "pageSelFinal" pages.
        /// </summary>
        public string GetSelFinalWebPage(byte SelNum)
        {
            if (File.Exists(GUIdirPath + "/web/pageSelFinal" + SelNum.ToString().PadLeft(2, '0') + ".html") == false)
                SelNum = 1;
            return GUIdirPath + "/web/pageSelFinal" + SelNum.ToString().PadLeft(2, '0') + ".html";
        }

        /// <summary>
        /// Unlike the other selection getters, a missing info page yields "" instead of a fallback,
        /// so callers can tell that no info page exists.
        /// </summary>
        public string GetSelInfo_WebPage(byte SelNum)
        {
            string path = GUIdirPath + "/web/pageSel_Info_" + SelNum.ToString().PadLeft(2, '0') + ".html";
            if (File.Exists(path) == false)
                return "";
            else
                return path;
        }

        /// <summary>
        /// The index is zero-based while files are numbered from 1: index 2 looks for
        /// "pageSelWinGame03.html". If that file is missing it tries "pageSelWinGame01.html", then
        /// the unnumbered "pageSelWinGame.html". If none exist, suffix stays "" and the unnumbered
        /// name is still returned.
        /// </summary>
        public string GetWinGameWebPage(ushort WinGameIndex)
        {
            string suffix = "";
            if (File.Exists(GUIdirPath + "/web/pageSelWinGame" + (WinGameIndex + 1).ToString().PadLeft(2, '0') + ".html") == true)
                suffix = (WinGameIndex + 1).ToString().PadLeft(2, '0');
            else
                if (File.Exists(GUIdirPath + "/web/pageSelWinGame01.html") == true)
                    suffix = "01";
                else
                    if (File.Exists(GUIdirPath + "/web/pageSelWinGame.html") == true)
                        return GUIdirPath + "/web/pageSelWinGame.html";
            return GUIdirPath + "/web/pageSelWinGame" + suffix + ".html";
        }


        /// <summary>
        /// Returns true only after the standard tag has been parsed and all three image references
        /// resolved. It returns false when the page is missing, the head ends first, an image
        /// cannot be found, the custom tag is met, or parsing throws. Values parsed before a
        /// failure stay in the PB_ fields.
        /// </summary>
        public bool GetProgressBarInfo(byte SelNum)
        {
            bool ret = false;
            try
            {
                string line = null;
                StreamReader srHtmlPage;
                string htmlPagePath;
                // Reads the same numbered selection page as GetSelWebPage, but with no fallback to
                // 01.
                htmlPagePath = GUIdirPath + "/web/pageSel" + SelNum.ToString().PadLeft(2, '0') + ".html";
                if (File.Exists(htmlPagePath) == false)
                {
                    return false;
                }
                srHtmlPage = File.OpenText(htmlPagePath);
                while ((line = srHtmlPage.ReadLine()) != null)
                {
                    // Only the head is scanned; a tag on the same line as the closing head is not
                    // seen, because this check runs first.
                    if (line.IndexOf("</head>") >= 0)
                        break;	// end of section, let's stop

                    if (line.IndexOf(sTagProgressBar) >= 0)
                    {
                        string what = "";
                        what = "pos=\"";
                        // Each attribute group is found by its opening text; the line is then cut
                        // to just after the quote, so the ReadItemValue calls read from the first
                        // value onward.
                        line = line.Substring(line.IndexOf(what) + what.Length);
                        // Values inside an attribute are separated by ';' and ended by '"', e.g.
                        // pos="10;20" gives PB_posX 10 and PB_posY 20.
                        ReadItemValueInt(ref line, ref PB_posX);
                        ReadItemValueInt(ref line, ref PB_posY);
                        what = "dim=\"";
                        line = line.Substring(line.IndexOf(what) + what.Length);
                        ReadItemValueInt(ref line, ref PB_dimX);
                        ReadItemValueInt(ref line, ref PB_dimY);
                        what = "mode=\"";
                        line = line.Substring(line.IndexOf(what) + what.Length);
                        ReadItemValueInt(ref line, ref PB_mode);
                        ReadItemValueInt(ref line, ref PB_marquee_mode);
                        ReadItemValueInt(ref line, ref PB_marquee_width);
                        what = "backgroundPic=\"";
                        line = line.Substring(line.IndexOf(what) + what.Length);
                        ReadItemValueInt(ref line, ref PB_draw_background);
                        ReadItemValueInt(ref line, ref PB_leading_background);
                        ReadItemValueInt(ref line, ref PB_trailing_background);
                        ReadItemValueStr(ref line, ref PB_img_background);
                        // The image reference is rewritten in place to a full path. A name that is
                        // given but not on disk fails the whole parse, while an empty name is
                        // accepted.
                        if (getTrueImgPath(ref PB_img_background) == false)
                        {
                            srHtmlPage.Close();
                            return false;
                        }
                        what = "foregroundPic=\"";
                        line = line.Substring(line.IndexOf(what) + what.Length);
                        ReadItemValueInt(ref line, ref PB_draw_foreground);
                        ReadItemValueInt(ref line, ref PB_leading_foreground);
                        ReadItemValueInt(ref line, ref PB_trailing_foreground);
                        ReadItemValueStr(ref line, ref PB_img_foreground);
                        if (getTrueImgPath(ref PB_img_foreground) == false)
                        {
                            srHtmlPage.Close();
                            return false;
                        }
                        what = "overlayPic=\"";
                        line = line.Substring(line.IndexOf(what) + what.Length);
                        ReadItemValueInt(ref line, ref PB_draw_overlay);
                        ReadItemValueInt(ref line, ref PB_leading_overlay);
                        ReadItemValueInt(ref line, ref PB_trailing_overlay);
                        ReadItemValueStr(ref line, ref PB_img_overlay);
                        if (getTrueImgPath(ref PB_img_overlay) == false)
                        {
                            srHtmlPage.Close();
                            return false;
                        }
                        ret = true;
                        break;
                    }

                    // The custom tag sets the flag and ends the scan, but ret stays false, so
                    // callers must check isProgressBarCustomGUIPresent as well as the return
                    // value.
                    if (line.IndexOf(sTagProgressBarCustom) >= 0)
                    {
                        isProgressBarCustomGUIPresent = true;
                        break;
                    }
                }
                // Each early return above closes the reader itself; an exception skips this Close
                // and goes to the catch.
                srHtmlPage.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return ret;
        }

        /// <summary>
        /// Turns a page-relative image name into a full path. A name with no "../" is taken as
        /// relative to the web folder, e.g. "img/a.png" becomes GUIdirPath + "/web/img/a.png". With
        /// "../" the first two characters are cut and the rest is joined to the GUI folder, so
        /// "../img/a.png" becomes GUIdirPath + "/img/a.png". Returns false and clears the name when
        /// the file is missing; an empty name returns true and stays "".
        /// </summary>
        private bool getTrueImgPath(ref string partialHtmlPath)
        {
            string reference = GUIdirPath;
            bool b = false;
            if (partialHtmlPath == "")
                b = true;
            else
            {
                if (partialHtmlPath.IndexOf("../") < 0)
                    reference += "/web/";
                else
                    partialHtmlPath = partialHtmlPath.Substring(2);
                partialHtmlPath = reference + partialHtmlPath;
                // Separators are unified only after the join, because GUIdirPath may already mix
                // both kinds.
                partialHtmlPath = partialHtmlPath.Replace('/', Path.DirectorySeparatorChar);
                if (File.Exists(partialHtmlPath))
                    b = true;
                else
                    partialHtmlPath = "";
            }
            return b;
        }

		/// <summary>
		/// Reads one integer up to the nearest ';' or '"' and consumes the text through that
		/// delimiter. For example, "10;20\" dim" sets value 10 and leaves "20\" dim". With neither
		/// delimiter it sets 0 and returns 1, leaving the line untouched. Text that is not a number
		/// throws FormatException, which the callers' catch turns into a false result.
		/// </summary>
		public static int ReadItemValueInt(ref string line, ref int value)
		{
        int pos2, pos1;

			pos1 = line.IndexOf(";");
			pos2 = line.IndexOf("\"");
			int pos;
			// Nested branches pick the earlier of the two delimiters, treating a missing one (-1)
			// as absent instead of smaller.
			if ((pos1 < 0) && (pos2 < 0))
			{
				   
			   value = 0;
			   return 1;
			}
			else
			  if (pos1 < 0)
			   pos = pos2;
			else
			  if (pos2 < 0)
			   pos = pos1;
			else
			   if (pos1 < pos2)
				pos = pos1;
			   else
				pos = pos2;
			value = Convert.ToInt32(line.Substring(0, pos));
			line = line.Substring(pos + 1);
			return 0;
		}

        /// <summary>
        /// String form of ReadItemValueInt: same delimiter choice and consumption, but it keeps the
        /// raw text, e.g. "a.png\" x" gives "a.png". With neither delimiter it sets "" and returns
        /// 1.
        /// </summary>
        int ReadItemValueStr(ref string line, ref string value)
        {
            int pos2, pos1;
            pos1 = line.IndexOf(";");
            pos2 = line.IndexOf("\"");
            int pos;
            if ((pos1 < 0) && (pos2 < 0))
            {

                value = "";
                return 1;
            }
            else
                if (pos1 < 0)
                    pos = pos2;
                else
                    if (pos2 < 0)
                        pos = pos1;
                    else
                        if (pos1 < pos2)
                            pos = pos1;
                        else
                            pos = pos2;
            value = line.Substring(0, pos);
            line = line.Substring(pos + 1);
            return 0;
        }

       



        /// <summary>
        /// Parses the sugar bar tag from the standby page, not from a selection page. The mode
        /// group is optional. After the three image groups, the tag may carry either a colour block
        /// or a plus/minus image block, but not both. Return values and the custom flag behave as
        /// in GetProgressBarInfo.
        /// </summary>
        public bool GetSugarBarInfo()
        {
            //- ret = true:		success
            //- ret = false:		problems with html page, this.progressbar must be false
            bool ret = false;
			// Scratch values shared across the four colour triples; each triple overwrites all
			// three before it is used.
			int temp1 = 0, temp2 = 0;
			int temp3 = 0;

			try
            {
                string line = null;
                StreamReader srHtmlPage;
                string htmlPagePath;
                // Uses the path set by the constructor, so the sugar bar layout comes from the
                // main standby page only.
                htmlPagePath = Web01Standby;
                if (File.Exists(htmlPagePath) == false)
                    return false;
                srHtmlPage = File.OpenText(htmlPagePath);
                while ((line = srHtmlPage.ReadLine()) != null)
                {
                    if (line.IndexOf("</head>") >= 0)
                        break;	// end of section, let's stop

                    if (line.IndexOf(sTagSugarBar) >= 0)
                    {
                        string what = "";
                        what = "pos=\"";
                        line = line.Substring(line.IndexOf(what) + what.Length);
                        ReadItemValueInt(ref line, ref SB_posX);
                        ReadItemValueInt(ref line, ref SB_posY);

                        what = "dim=\"";
                        line = line.Substring(line.IndexOf(what) + what.Length);
                        ReadItemValueInt(ref line, ref SB_dimX);
                        ReadItemValueInt(ref line, ref SB_dimY);

                        what = "mode=\"";
						// Mode is read only when "mode=\"" appears after the start of the
						// remaining text; otherwise SB_mode and the marquee values keep their
						// earlier contents.
						if (line.IndexOf(what) > 0)
						{
							  line = line.Substring(line.IndexOf(what) + what.Length);
							  ReadItemValueInt(ref line, ref SB_mode);
							  ReadItemValueInt(ref line, ref SB_marquee_mode);
							  ReadItemValueInt(ref line, ref SB_marquee_width);
						}
                        what = "backgroundPic=\"";
                        line = line.Substring(line.IndexOf(what) + what.Length);
                        ReadItemValueInt(ref line, ref SB_draw_background);
                        ReadItemValueInt(ref line, ref SB_leading_background);
                        ReadItemValueInt(ref line, ref SB_trailing_background);
                        ReadItemValueStr(ref line, ref SB_img_background);
                        if (getTrueImgPath(ref SB_img_background) == false)
                        {
                            srHtmlPage.Close();
                            return false;
                        }
                        what = "foregroundPic=\"";
                        line = line.Substring(line.IndexOf(what) + what.Length);
                        ReadItemValueInt(ref line, ref SB_draw_foreground);
                        ReadItemValueInt(ref line, ref SB_leading_foreground);
                        ReadItemValueInt(ref line, ref SB_trailing_foreground);
                        ReadItemValueStr(ref line, ref SB_img_foreground);
                        if (getTrueImgPath(ref SB_img_foreground) == false)
                        {
                            srHtmlPage.Close();
                            return false;
                        }
                        what = "overlayPic=\"";
                        line = line.Substring(line.IndexOf(what) + what.Length);
                        ReadItemValueInt(ref line, ref SB_draw_overlay);
                        ReadItemValueInt(ref line, ref SB_leading_overlay);
                        ReadItemValueInt(ref line, ref SB_trailing_overlay);
                        ReadItemValueStr(ref line, ref SB_img_overlay);
                        if (getTrueImgPath(ref SB_img_overlay) == false)
                        {
                            srHtmlPage.Close();
                            return false;
                        }
                        // A colour block must list CMB, CMF, CPB and CPF in that order, each as
                        // three values such as "0;0;255". FromArgb throws for values outside 0 to
                        // 255, which makes the method return false.
                        if (line.IndexOf("CMB=\"") >= 0)
                        {
                            what = "CMB=\"";
                            line = line.Substring(line.IndexOf(what) + what.Length);
                            ReadItemValueInt(ref line, ref temp1);
                            ReadItemValueInt(ref line, ref temp2);
                            ReadItemValueInt(ref line, ref temp3);
                            SB_CMB = System.Drawing.Color.FromArgb(temp1, temp2, temp3);
                            what = "CMF=\"";
                            line = line.Substring(line.IndexOf(what) + what.Length);
                            ReadItemValueInt(ref line, ref temp1);
                            ReadItemValueInt(ref line, ref temp2);
                            ReadItemValueInt(ref line, ref temp3);
                            SB_CMF = System.Drawing.Color.FromArgb(temp1, temp2, temp3);
                            what = "CPB=\"";
                            line = line.Substring(line.IndexOf(what) + what.Length);
                            ReadItemValueInt(ref line, ref temp1);
                            ReadItemValueInt(ref line, ref temp2);
                            ReadItemValueInt(ref line, ref temp3);
                            SB_CPB = System.Drawing.Color.FromArgb(temp1, temp2, temp3);
                            what = "CPF=\"";
                            line = line.Substring(line.IndexOf(what) + what.Length);
                            ReadItemValueInt(ref line, ref temp1);
                            ReadItemValueInt(ref line, ref temp2);
                            ReadItemValueInt(ref line, ref temp3);
                            SB_CPF = System.Drawing.Color.FromArgb(temp1, temp2, temp3);
                        }
                        else
                            if (line.IndexOf("MinusPic=\"") >= 0)
                            {
                                what = "MinusPic=\"";
                                line = line.Substring(line.IndexOf(what) + what.Length);
                                ReadItemValueInt(ref line, ref SB_PicMinus_posX);
                                ReadItemValueInt(ref line, ref SB_PicMinus_posY);
                                ReadItemValueStr(ref line, ref SB_PicMinus);
                                // The result is ignored here: a missing image is not an error but
                                // leaves "" in the field, which the check below turns into hidden
                                // buttons.
                                getTrueImgPath(ref SB_PicMinus);
                                what = "PlusPic=\"";
                                line = line.Substring(line.IndexOf(what) + what.Length);
                                ReadItemValueInt(ref line, ref SB_PicPlus_posX);
                                ReadItemValueInt(ref line, ref SB_PicPlus_posY);
                                ReadItemValueStr(ref line, ref SB_PicPlus);
                                getTrueImgPath(ref SB_PicPlus);
                                // Set first and then cleared when either image is missing, so both
                                // flags end up consistent for the renderer.
                                SB_isThereImagePlusMinus = true;
                                if (SB_PicPlus == "" || SB_PicMinus == "")
                                {
                                    SB_isImagePlusMinusHidden = true;
                                    SB_isThereImagePlusMinus = false;
                                }
                            }
                        ret = true;
                        break;
                    }

                    // As with the progress bar, a custom tag ends the scan with ret still false.
                    if (line.IndexOf(sTagSugarBarCustom) >= 0)
                    {
                        isSugarBarCustomGUIPresent = true;
                        break;
                    }
                }
                srHtmlPage.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return ret;
        }


        /// <summary>
        /// Update package names are fixed and sit in the auto folder under the shared root.
        /// </summary>
        public string AutoUpgradeCpuFileName() { return autoUpdatePath + "/UpdateCPU.mhx"; }
        public string AutoUpgradeGpuFileName() { return autoUpdatePath + "/UpdateGPU.mh4"; }
        public string AutoUpdateSettingsFileName() { return autoUpdatePath + "/UpdateSettings.da2"; }
        public string AutoUpgradeGuiFileName() { return autoUpdatePath + "/UpdateGUI.zip"; }

        /// <summary>
        /// The leading '/' in UpgraderFileName lets it be joined to WorkingDir by plain
        /// concatenation.
        /// </summary>
        public string UpgraderFileNameWithPath() { return WorkingDir + UpgraderFileName(); }

        public string UpgraderFileName() { return "/driver/GpuUpgrader.exe"; }







        #region Method for unzip files

        /// <summary>
        /// Unpacks every file entry of a zip into OutputFolder, keeping its relative folders. It
        /// returns false on any exception, but files written before the failure stay on disk. An
        /// empty or null password leaves the archive's password unset.
        /// </summary>
        public bool ExtractZipContent(string FileZipPath, string password, string OutputFolder)
        {
            bool bRet = false;
            ZipFile zf = null;
            FileStream fs = null;
            try
            {
                // The file stream is opened separately so the finally block can close it even when
                // ZipFile rejects the data.
                fs = File.OpenRead(FileZipPath);
                zf = new ZipFile(fs);
                if (!String.IsNullOrEmpty(password))
                {
                    zf.Password = password;		// AES encrypted entries are handled automatically
                }
                foreach (ZipEntry zipEntry in zf)
                {
                    if (!zipEntry.IsFile)
                    {
                        continue;			// Ignore directories
                    }
                    String entryFileName = zipEntry.Name;

                    // A new buffer is allocated for each entry and reused only within that entry's
                    // copy.
                    byte[] buffer = new byte[4096];     // 4K is optimum
                    Stream zipStream = zf.GetInputStream(zipEntry);

                    String fullZipToPath = Path.Combine(OutputFolder, entryFileName);
                    // Entries whose combined path would land outside OutputFolder, for example
                    // names with "..\", are skipped rather than written.
                    if (!IsInsideFolder(OutputFolder, fullZipToPath))
                    {
                        continue;			// Ignore entries that resolve outside the output folder
                    }
                    string directoryName = Path.GetDirectoryName(fullZipToPath);
                    // Creates any missing parent folders of the entry; existing folders are left
                    // as they are.
                    if (directoryName.Length > 0)
                        Directory.CreateDirectory(directoryName);

                    // Unzip file in buffered chunks. This is just as fast as unpacking
                    // to a buffer the full size of the file, but does not waste memory.
                    // The "using" will close the stream even if an exception occurs.
                    using (FileStream streamWriter = File.Create(fullZipToPath))
                    {
                        StreamUtils.Copy(zipStream, streamWriter, buffer);
                    }
                }
                bRet = true;
            }
            catch
            {
                bRet = false;
            }
            finally
            {
                if (zf != null)
                {
                    // With IsStreamOwner set, closing the ZipFile also closes fs, so only one of
                    // the two branches needs to close anything.
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources
                }
                else if (fs != null)
                    fs.Close(); // not a zip file
            }
            return bRet;
        }

        /// <summary>
        /// Compares fully resolved paths. The root gets a trailing separator so that "C:\out" does
        /// not count as containing "C:\outside\x". The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string fullPath)
        {
            string root = Path.GetFullPath(Path.Combine(baseFolder, "."));
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return Path.GetFullPath(fullPath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Opens the file as gzip and extracts the tar inside it into destination. Returns true
        /// only when the whole extraction finished without an exception.
        /// </summary>
        public bool ExtractTgz(string compressedFile, string destination)
        {
            bool bRet = false;
            try
            {

                using (Stream inStream = File.OpenRead(compressedFile))
                using (Stream gzipStream = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(inStream))
                {
                    // The tar archive reads from the gzip stream, which decompresses the file as
                    // it goes; both streams are closed by the using blocks after extraction.
                    ICSharpCode.SharpZipLib.Tar.TarArchive tarArchive = ICSharpCode.SharpZipLib.Tar.TarArchive.CreateInputTarArchive(gzipStream);

                    tarArchive.ExtractContents(destination);
                    tarArchive.Close();
                }
                bRet = true;
            }
            catch
            {
                bRet = false;
            }
            return bRet;
        }


        #endregion

        #endregion metodi


    }
}
