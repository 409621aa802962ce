using System;
using System.Runtime.InteropServices;

namespace galneTra
{
    /// <summary>
    /// Imposta orologio e fuso orario di sistema (Windows API di kernel32).
    /// </summary>
    public static class DateChange
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEMTIME
        {
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct TIME_ZONE_INFORMATION
        {
            public int Bias;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string StandardName;
            public SYSTEMTIME StandardDate;
            public int StandardBias;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DaylightName;
            public SYSTEMTIME DaylightDate;
            public int DaylightBias;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetLocalTime(ref SYSTEMTIME lpSystemTime);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetTimeZoneInformation(ref TIME_ZONE_INFORMATION lpTimeZoneInformation);

        // imposta l'ora locale (quella della CPU); true se il sistema l'ha accettata
        public static bool SetmyWinCeDate(DateTime dt)
        {
            SYSTEMTIME st = new SYSTEMTIME();
            st.wYear = (ushort)dt.Year;
            st.wMonth = (ushort)dt.Month;
            st.wDayOfWeek = (ushort)dt.DayOfWeek;
            st.wDay = (ushort)dt.Day;
            st.wHour = (ushort)dt.Hour;
            st.wMinute = (ushort)dt.Minute;
            st.wSecond = (ushort)dt.Second;
            st.wMilliseconds = (ushort)dt.Millisecond;
            return SetLocalTime(ref st);
        }

        // fuso fisso senza ora legale: biasMinutes = UTC - ora locale, in minuti (0 = l'ora locale e' quella della CPU)
        public static void SetTimeZoneInfo(int biasMinutes)
        {
            TIME_ZONE_INFORMATION tz = new TIME_ZONE_INFORMATION();
            tz.Bias = biasMinutes;
            tz.StandardName = String.Format("UTC{0:+00;-00}:{1:00}", -biasMinutes / 60, Math.Abs(biasMinutes) % 60);
            tz.DaylightName = tz.StandardName;
            tz.StandardBias = 0;
            tz.DaylightBias = 0;
            SetTimeZoneInformation(ref tz);
        }
    }
}
