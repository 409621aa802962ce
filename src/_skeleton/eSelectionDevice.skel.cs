// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public enum eSelectionDevice
	{
		DEV_GRIND_2,
		DEV_GRIND_5,
	}
}
