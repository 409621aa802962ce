// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public static class CpuCom
	{
		public static class ivaloaderCOMSTATUS
		{
			public const byte communicationNow = default;
			public const byte ok = default;
		}
	}
}
