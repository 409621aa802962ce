// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public class FormLoadTranslations : System.Windows.Forms.Form
	{
		public FormLoadTranslations() { }
	}
}
