/*
 * Exposes four bitmaps from the project's embedded resources as static read-only properties:
 * demo-expiry and license-expiry images, each with a _PW variant. Each getter reads
 * Properties.Resources again on every access.
 */
using System.Drawing;

namespace LorbeTor
{
    public class Gfx
    {
        public static Bitmap DemoExpires
        {
            get { return Properties.Resources.DemoExpires; }
        }

        public static Bitmap DemoExpires_PW
        {
            get { return Properties.Resources.DemoExpires_PW; }
        }

        public static Bitmap LicenseExpires
        {
            get { return Properties.Resources.LicenseExpires; }
        }

        public static Bitmap LicenseExpires_PW
        {
            get { return Properties.Resources.LicenseExpires_PW; }
        }
    }
}
