// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public class ComboItem
	{
		public ComboItem() { }
		public string Text;
		public int Value;
	}
}
