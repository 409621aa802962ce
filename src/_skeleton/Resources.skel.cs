// SKELETON generated from gaps.md: replace with the real class
namespace galneTra.Properties
{
	internal class Resources
	{
		public static System.Drawing.Image Cursor_Down;
		public static System.Drawing.Image Cursor_Left;
		public static System.Drawing.Image Cursor_Right;
		public static System.Drawing.Image Cursor_Up;
		public static System.Drawing.Image fendeLor;
		public static System.Drawing.Image go_bottom;
		public static System.Drawing.Image go_top;
		public static System.Drawing.Image nav_down_red;
		public static System.Drawing.Image nav_down_red_10;
		public static System.Drawing.Image nav_down_red_100;
		public static System.Drawing.Image nav_up_blue;
		public static System.Drawing.Image nav_up_blue_10;
		public static System.Drawing.Image nav_up_blue_100;
	}
}
