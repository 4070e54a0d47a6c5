using System;
using System.IO;

namespace PrineZo
{
    /// <summary>
    /// The picture a library video wears in the row, when one is stored beside
    /// the file under the same name. Pure and testable: no media engine, one
    /// rule.
    /// </summary>
    public static class WorshipThumbStill
    {
        /// <summary>The still for a video, or empty when there is none.
        /// One name, three extensions, checked in order: <c>.jpg</c>, then
        /// .jpeg, then .png. Other extensions are ignored.</summary>
        public static string Beside(string videoPath)
        {
            string value = (videoPath ?? string.Empty).Trim();
            if (value.Length == 0) return string.Empty;
            string folder = Path.GetDirectoryName(value);
            string name = Path.GetFileNameWithoutExtension(value);
            // A bare file name with no folder gives no still.
            if (string.IsNullOrEmpty(folder) || name.Length == 0) return string.Empty;

            string[] extensions = new[] { ".jpg", ".jpeg", ".png" };
            foreach (string extension in extensions)
            {
                string candidate = Path.Combine(folder, name + extension);
                // The first existing file in the order .jpg, .jpeg, .png wins.
                if (File.Exists(candidate)) return candidate;
            }
            return string.Empty;
        }
    }
}
