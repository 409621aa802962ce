/*
 * Serves the images compiled into the assembly as PNG manifest resources, one static property per
 * picture. Each property passes its resource's short name to GetBitmap, which finds the resource
 * under the "galneTra.Properties." prefix, decodes it and hands back a fresh Bitmap on every read.
 */
namespace galneTra.Properties
{
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// Pictures embedded in the exe (Properties/*.png, see galneTra.csproj)
    /// </summary>
    internal class Resources
    {
        private static Bitmap GetBitmap(string name)
        {
            // The full resource name is "galneTra.Properties." + name + ".png", so Cursor_Up reads
            // "galneTra.Properties.Cursor_Up.png"; a name with no such resource gives a null
            // stream.
            using (Stream s = typeof(Resources).Assembly.GetManifestResourceStream("galneTra.Properties." + name + ".png"))
            using (Image img = Image.FromStream(s))
            {
                // The copy keeps its own pixels, so the stream and the decoded image can both be
                // disposed here; an image read by Image.FromStream needs its stream open for as
                // long as it lives.
                return new Bitmap(img);
            }
        }

        /// <summary>
        /// Every read opens and decodes the resource again, so each caller gets its own Bitmap to
        /// keep or dispose.
        /// </summary>
        internal static Bitmap Cursor_Down { get { return GetBitmap("Cursor_Down"); } }
        internal static Bitmap Cursor_Left { get { return GetBitmap("Cursor_Left"); } }
        internal static Bitmap Cursor_Right { get { return GetBitmap("Cursor_Right"); } }
        internal static Bitmap Cursor_Up { get { return GetBitmap("Cursor_Up"); } }
        internal static Bitmap fendeLor { get { return GetBitmap("fendeLor"); } }
        internal static Bitmap go_bottom { get { return GetBitmap("go_bottom"); } }
        internal static Bitmap go_top { get { return GetBitmap("go_top"); } }
        internal static Bitmap nav_down_red { get { return GetBitmap("nav_down_red"); } }
        internal static Bitmap nav_down_red_10 { get { return GetBitmap("nav_down_red_10"); } }
        internal static Bitmap nav_down_red_100 { get { return GetBitmap("nav_down_red_100"); } }
        internal static Bitmap nav_up_blue { get { return GetBitmap("nav_up_blue"); } }
        internal static Bitmap nav_up_blue_10 { get { return GetBitmap("nav_up_blue_10"); } }
        internal static Bitmap nav_up_blue_100 { get { return GetBitmap("nav_up_blue_100"); } }
    }
}
