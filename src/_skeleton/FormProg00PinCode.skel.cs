// SKELETON generated from gaps.md: replace with the real class
namespace galneTra.Prog
{
	public class FormProg00PinCode : galneTra.FormWithReturnCode
	{
		public FormProg00PinCode() { }
	}
}
