using System;
using System.Collections;
using System.Drawing;

namespace Alvovio.Resources
{
    /// <summary>
    /// The product's small images. The art is missing: each image is a plain grey 16x16 placeholder.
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

        // A plain opaque square that stands in for missing art, so that it is seen.
        public static Bitmap CreatePlaceholder(int size)
        {
            Bitmap bitmap = new Bitmap(size, size);
            using (Graphics graphics = Graphics.FromImage(bitmap))
                graphics.Clear(Color.Gray);
            return bitmap;
        }

        public static Image GetImage(Image16 image)
        {
            Image bitmap = (Image) m_Images[image];
            if (bitmap == null)
            {
                bitmap = CreatePlaceholder(16);
                m_Images[image] = bitmap;
            }
            return bitmap;
        }
    }
}
