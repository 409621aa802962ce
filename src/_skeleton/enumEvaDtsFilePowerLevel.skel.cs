// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public enum enumEvaDtsFilePowerLevel
	{
		enumEvaDtsFilePowerLevel_HIGH,
		enumEvaDtsFilePowerLevel_MED,
		enumEvaDtsFilePowerLevel_LOW,
		enumEvaDtsFilePowerLevel_NOPOWER,
	}
}
