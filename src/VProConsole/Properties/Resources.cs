using System;
using System.Drawing;

namespace Alvovio.VPro.VProConsole.Properties
{
    /// <summary>
    /// The console's images. The art is missing: each is a blank 16x16 placeholder.
    /// </summary>
    internal class Resources
    {
        internal static Image Tasks16 = new Bitmap(16, 16);
        internal static Image ViewDetails16 = new Bitmap(16, 16);
    }
}
