using System.Drawing;

namespace VelneBex.Properties
{
    // Hand-written in place of the designer resources: the original art is not shipped, so the icon is blank.
    internal class Resources
    {
        internal static Icon solvonix
        {
            get { return Icon.FromHandle(new Bitmap(16, 16).GetHicon()); }
        }
    }
}
