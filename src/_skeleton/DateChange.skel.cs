// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public static class DateChange
	{
		public static bool SetmyWinCeDate(System.DateTime p0) { throw new System.NotImplementedException("SKELETON"); }
		public static void SetTimeZoneInfo(int p0) { throw new System.NotImplementedException("SKELETON"); }
	}
}
