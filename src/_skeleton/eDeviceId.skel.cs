// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public enum eDeviceId
	{
		led,
		miscela0,
		pgIntegrato1,
	}
}
