// SKELETON generated from gaps.md: replace with the real class
namespace galneTra.CustomControls
{
	public class cuteProgressBarVista : System.Windows.Forms.Control
	{
		public cuteProgressBarVista() { }
		public int Value;
	}
}
