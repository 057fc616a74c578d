using System;
using System.Collections;
using System.Drawing;

namespace Alvovio.Resources
{
    /// <summary>
    /// The product's small images. The art is missing: each image is a blank 16x16 placeholder.
    /// </summary>
    public class ImageService
    {
        public enum Image16
        {
            VolumeLocalActiveProtection16,
            VolumeLocalActiveProtectionOff16,
            FileVolume16
        }

        private static Hashtable m_Images = new Hashtable();

        public static Image GetImage(Image16 image)
        {
            Image bitmap = (Image) m_Images[image];
            if (bitmap == null)
            {
                bitmap = new Bitmap(16, 16);
                m_Images[image] = bitmap;
            }
            return bitmap;
        }
    }
}
