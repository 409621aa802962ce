/*
 * Lists the display modes that user32 reports for the primary display, keeps those at least 800
 * pixels wide at 32 bits per pixel, and switches the screen to one of them. setup fills the shared
 * static list that getNumMode, getModeByIndex and setDisplayModeByIndex read, so it must run
 * before them; setDisplayModeByWidthAndHeight calls it itself. Each kept mode remembers its driver
 * mode number. A switch re-reads the full DEVMODE for that number and passes it to
 * ChangeDisplaySettings, whose return code becomes an eSetDisplayResult.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace galneTra
{
    class Display
    {
        public class Mode
        {
            public int w;
            public int h;
            public int bpp;
            public int freqHz;
            /// <summary>
            /// Driver mode number for EnumDisplaySettings, not the position in modeList; the two
            /// differ because filtered modes are skipped. Example: if driver modes 1 to 3 are
            /// 640x480, 800x600 at 16 bpp and 1024x768 at 32 bpp, list index 0 holds iMode 3.
            /// </summary>
            public int iMode;
        }

        /// <summary>
        /// Values 1 to 6 mirror the ChangeDisplaySettings return codes 1 and -1 to -5; the last two
        /// are set by this class when a mode cannot be re-read, no size matches, or the API returns
        /// an unlisted code.
        /// </summary>
        public enum eSetDisplayResult
        {
            success = 0,
            need_restart = 1,
            failed = 2,
            badmode = 3,
            notupdated = 4,
            badFlags = 5,
            badParam = 6,

            invalid_display_mode = 0xFE,
            failed_unknown = 0xFF
        }

        const int ENUM_CURRENT_SETTINGS = -1;	// special value from EnumDisplaySettings

        const int DMDO_DEFAULT = 0;
        const int DMDO_90 = 1;
        const int DMDO_180 = 2;
        const int DMDO_270 = 3;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            // common fields
            public int dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public short dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }


        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern int EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern int ChangeDisplaySettings(ref DEVMODE lpDevMode, int dwFlags);


        /// <summary>
        /// Both fixed strings get their 32 characters, and dmSize holds the marshaled size, which
        /// the API reads to know how much of the structure the caller supplied.
        /// </summary>
        private static DEVMODE newDevmode()
        {
            DEVMODE dm = new DEVMODE();
            dm.dmDeviceName = new string(new char[32]);
            dm.dmFormName = new string(new char[32]);
            dm.dmSize = (short)Marshal.SizeOf(dm);
            return dm;
        }

        /// <summary>
        /// Replaced on every setup call and null until the first one.
        /// </summary>
        static List<Mode> modeList;

        /// <summary>
        /// Walks driver mode numbers upward until EnumDisplaySettings returns 0, reusing one
        /// DEVMODE for every call. Number 0 is queried before the loop and the loop starts at 1, so
        /// only numbers from 1 up can enter the list.
        /// </summary>
        private static List<Mode> enumDisplayMode()
        {
            List<Mode> listMode = new List<Mode>();

            DEVMODE vDevMode = newDevmode();

            int i = 0;

            EnumDisplaySettings(null, i, ref vDevMode);
            while (true)
            {
                i++;
                if (0 == EnumDisplaySettings(null, i, ref vDevMode)) { break; }

                int w = vDevMode.dmPelsWidth;
                if (w >= 800)
                {
                    int bpp = vDevMode.dmBitsPerPel;
                    if (bpp == 32)
                    {
                        Mode m = new Mode();

                        m.iMode = i;
                        m.w = w;
                        m.h = vDevMode.dmPelsHeight;
                        m.bpp = bpp;
                        m.freqHz = vDevMode.dmDisplayFrequency;

                        listMode.Add(m);
                    }
                }
            }

            return listMode;
        }


        /// <summary>
        /// Flags 0 asks for a dynamic change of the current screen. Only return code 0 gives true;
        /// code 1, restart needed, is reported as a failure with need_restart.
        /// </summary>
        private static bool setDisplayMode(ref DEVMODE dm, ref eSetDisplayResult reason)
        {
            reason = eSetDisplayResult.success;
            switch (ChangeDisplaySettings(ref dm, 0))
            {
                case 0:
                    return true;

                case 1:
                    reason = eSetDisplayResult.need_restart;
                    return false;

                case -1:
                    reason = eSetDisplayResult.failed;
                    return false;
                case -2:
                    reason = eSetDisplayResult.badmode;
                    return false;
                case -3:
                    reason = eSetDisplayResult.notupdated;
                    return false;
                case -4:
                    reason = eSetDisplayResult.badFlags;
                    return false;
                case -5:
                    reason = eSetDisplayResult.badParam;
                    return false;
                default:
                    reason = eSetDisplayResult.failed_unknown;
                    return false;
            }
        }

        public static void setup()
        {
            modeList = enumDisplayMode();
        }
        
        public static int getNumMode()
        {
            return modeList.Count;
            
        }

        /// <summary>
        /// Indexes at or past the end are clamped to the last mode, e.g. 10 with 4 modes gives
        /// index 3; lower indexes are used as given.
        /// </summary>
        public static Mode getModeByIndex(int iMode)
        {
            int numModes = getNumMode();
            if (iMode >= numModes){
                iMode = numModes - 1;
            }

            return modeList[iMode];
        }

        /// <summary>
        /// Re-reads the driver's own DEVMODE for the stored iMode instead of building one from
        /// Mode's fields, so every field the driver filled in is passed on.
        /// </summary>
        public static bool setDisplayModeByIndex(int iMode, ref eSetDisplayResult reason)
        {
            Mode m = getModeByIndex(iMode);
            reason = eSetDisplayResult.success;

            DEVMODE dm = newDevmode();

            if (0 == EnumDisplaySettings(null, m.iMode, ref dm))
            {
                reason = eSetDisplayResult.invalid_display_mode;
                return false;
            }

            return setDisplayMode(ref dm, ref reason);
        }

        /// <summary>
        /// Takes the first matching size in driver order, whatever its frequency; e.g. with
        /// 1024x768 listed at 60 Hz before 75 Hz, 60 Hz is chosen.
        /// </summary>
        public static bool setDisplayModeByWidthAndHeight(int w, int h, ref eSetDisplayResult reason)
        {
            setup();

            int numModes = getNumMode();

            for (int i=0;i<numModes;i++)
            {
                Mode m = getModeByIndex(i);
                if (m.w == w && m.h == h)
                {
                    return setDisplayModeByIndex(i, ref reason);
                }
            }
            reason = eSetDisplayResult.invalid_display_mode;
            return false;
        }
    }
}
