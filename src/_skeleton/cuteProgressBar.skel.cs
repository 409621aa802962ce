// SKELETON generated from gaps.md: replace with the real class
namespace galneTra.CustomControls
{
	public class cuteProgressBar : System.Windows.Forms.Control
	{
		public cuteProgressBar() { }
		public galneTra.CustomControls.cuteProgressBar.DrawMethod BackgroundDrawMethod;
		public int BackgroundLeadingSize;
		public System.Drawing.Bitmap BackgroundPicture;
		public int BackgroundTrailingSize;
		public galneTra.CustomControls.cuteProgressBar.DrawMethod ForegroundDrawMethod;
		public int ForegroundLeadingSize;
		public System.Drawing.Bitmap ForegroundPicture;
		public int ForegroundTrailingSize;
		public galneTra.CustomControls.cuteProgressBar.MarqueeStyle Marquee;
		public int MarqueeWidth;
		public int Maximum;
		public int Minimum;
		public galneTra.CustomControls.cuteProgressBar.DrawMethod OverlayDrawMethod;
		public int OverlayLeadingSize;
		public System.Drawing.Bitmap OverlayPicture;
		public int OverlayTrailingSize;
		public galneTra.CustomControls.cuteProgressBar.BarType Type;
		public int Value;
		public enum BarType
		{
			Classical,
			Vista,
		}
		public enum DrawMethod
		{
			Color,
			DrawPicture,
		}
		public enum MarqueeStyle
		{
			Standard,
			Image,
			NewImage,
		}
	}
}
