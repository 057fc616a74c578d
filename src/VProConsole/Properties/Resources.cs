using System;
using System.Drawing;

using Alvovio.Resources;

namespace Alvovio.VPro.VProConsole.Properties
{
    /// <summary>
    /// The console's images. The art is missing: each is a plain grey 16x16 placeholder.
    /// </summary>
    internal class Resources
    {
        internal static Image Tasks16 = ImageService.CreatePlaceholder(16);
        internal static Image ViewDetails16 = ImageService.CreatePlaceholder(16);
    }
}
