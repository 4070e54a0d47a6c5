using System.Drawing;
using System.IO;

namespace PrineZo
{
    /// <summary>Campus and floor map pictures as stored with a facility.</summary>
    public static class FacilityMapPictures
    {
        /// <summary>
        /// The stored picture as an image the caller disposes, or null when there is none or it
        /// cannot be read. The image is copied, so it does not depend on the bytes' stream.
        /// </summary>
        public static Image? FromBytes(byte[]? picture)
        {
            if (picture == null || picture.Length == 0)
            {
                return null;
            }
            try
            {
                using (var stream = new MemoryStream(picture))
                using (Image loaded = Image.FromStream(stream))
                {
                    return new Bitmap(loaded);
                }
            }
            catch (System.Exception ex) when (ex is System.ArgumentException || ex is System.Runtime.InteropServices.ExternalException || ex is OutOfMemoryException)
            {
                SimpleFileLogger.LogWarning("A facility map picture could not be read.", ex);
                return null;
            }
        }
    }
}
