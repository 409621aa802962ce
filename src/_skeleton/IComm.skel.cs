// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public interface IComm
	{
	}
}
