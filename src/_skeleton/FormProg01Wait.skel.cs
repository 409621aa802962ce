// SKELETON generated from gaps.md: replace with the real class
namespace galneTra.Prog
{
	public class FormProg01Wait : System.Windows.Forms.Form
	{
		public FormProg01Wait() { }
		public void hideMe(bool p0) { throw new System.NotImplementedException("SKELETON"); }
		public void showMe(galneTra.Prog.FormProg01 p0, int p1) { throw new System.NotImplementedException("SKELETON"); }
	}
}
