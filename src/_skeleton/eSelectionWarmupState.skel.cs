// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public enum eSelectionWarmupState
	{
		SEL_WARMUP_IDLE,
		SEL_WARMUP_COMMAND,
	}
}
