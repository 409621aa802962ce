/*
 * Builds the version text shown for the program and answers OS-version questions. The version
 * string combines a fixed prefix, major and minor digits, the build time rebuilt from the assembly
 * version, the OS version and an optional web-updater tag. The OS version is read once from a text
 * file on drive C and cached; isWin10 and the restart logic in Globals compare it against the
 * threshold.
 */
using System;

using System.Windows.Forms;

namespace galneTra
{
    internal class VersionInfo
    {
        public const int VERSION_MAJOR = 3; //da 1 a 4 (ovvero da A a D)
        public const int VERSION_MINOR = 6; //da 0 a 99
        public const int VERSION_BETA = 0;  //da 0 a 99 -> la beta non serve piu'
        public const int VERSION_HOTFIX = 0;
        /// <summary>
        /// -1 means the file has not been read yet; any value from zero up is the cached result.
        /// </summary>
        static private int OSversion = -1;
        const int WIN10_MIN_OS_VERSION = 30; //30 => 3.0

        public static string getGPU_FW_Ver_AsString()
        {
            string beta = string.Empty;

            string debugString = "FS_More_Touch";
            string GPU = "";
            if(debugString == "DesignLinePremium")
            {
                GPU = "GPU_LZLX2_TP_DLP_v";
            }
            else if (debugString == "FS_DesignLine_More_Touch")
            {
                GPU = "GPU_LZLX2_TS_DL_v";
            }
            else
            {
                GPU = "GPU_LZLX2_TS_x_v";
            }
            GPU += 3.ToString();
            GPU += "." + 6.ToString();

            GPU += " [" + VersionInfo.getGPU_FW_DateCompiled_AsString() + "]";
            if (!String.IsNullOrEmpty(beta))
                GPU += beta;

            GPU += " [OS " + VersionInfo.get_OS_Version().ToString() + "]";

            if (VMCConfig.hasWebUpdater())
            {
                GPU += " [WebUpdater]";
            }

            return (GPU);
        }

        public static string getGPU_FW_DateCompiled_AsString()
        {
            System.DateTime now = getGPU_FW_DateCompiled();

            return (now.Day.ToString("D2") + "/" + now.Month.ToString("D2") + "/" + now.Year.ToString() + " " + now.Hour.ToString("D2") + ":" + now.Minute.ToString("D2"));
        }

        /// <summary>
        /// Rebuilds the build time from the automatic assembly version: Build counts days from the
        /// base date in the code, and Revision counts two-second steps since midnight. For example,
        /// Revision 21600 adds 43200 seconds, which gives 12:00. One hour is added when the current
        /// moment, not the build moment, falls in daylight saving time.
        /// </summary>
        public static System.DateTime getGPU_FW_DateCompiled()
        {
            System.Version myVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            bool IsDst = System.TimeZone.CurrentTimeZone.IsDaylightSavingTime(System.DateTime.Now);

            System.DateTime now = new System.DateTime(2000, 1, 1);
            now = now.AddDays((double)myVersion.Build);
            now = now.AddSeconds((double)(myVersion.Revision * 2));
            now = now.AddHours((double)(IsDst ? 1 : 0));
            return now;
        }

        public static bool isWin10()
        {
            return (get_OS_Version() >= WIN10_MIN_OS_VERSION);
        }

        public static int getWin10_min_os_version()
        {
            return WIN10_MIN_OS_VERSION;
        }

        /// <summary>
        /// OSversion is set to 0 before reading, so a missing file, an unreadable file or a
        /// non-numeric first line all cache 0, and the file is not read again. The first line is
        /// taken as a whole number, for example 30 for 3.0.
        /// </summary>
        public static int get_OS_Version()
        {
            if(OSversion >= 0)
            {
                return OSversion;
            }
            OSversion = 0;

            try
            {
                string fileName = "c:/BoardVer.txt";
                if(! System.IO.File.Exists(fileName))
                {
                    return OSversion;
                }

                System.IO.StreamReader file = System.IO.File.OpenText(fileName);
                OSversion = Convert.ToInt32(file.ReadLine());
                file.Close();
            }
            catch(Exception)
            {
                //void
            }

            return OSversion;
        }
    }
}
