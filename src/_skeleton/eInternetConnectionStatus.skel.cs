// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public enum eInternetConnectionStatus
	{
		Unknown,
		Connected,
		NotConnected,
		Connecting,
		Disabled,
	}
}
