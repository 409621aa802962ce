// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public static class DataAudit
	{
		public enum eType
		{
			BagBox1_refill,
			BagBox2_refill,
		}
	}
}
