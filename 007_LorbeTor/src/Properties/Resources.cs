using System.Drawing;

namespace LorbeTor.Properties
{
    // Hand-written in place of the designer resources: the original art is not shipped, so the bitmaps are blank.
    internal class Resources
    {
        internal static Bitmap DemoExpires { get { return new Bitmap(1, 1); } }
        internal static Bitmap DemoExpires_PW { get { return new Bitmap(1, 1); } }
        internal static Bitmap LicenseExpires { get { return new Bitmap(1, 1); } }
        internal static Bitmap LicenseExpires_PW { get { return new Bitmap(1, 1); } }
    }
}
