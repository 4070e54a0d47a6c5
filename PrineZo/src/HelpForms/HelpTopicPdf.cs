using System;
using System.IO;

namespace PrineZo.HelpForms
{
    /// <summary>
    /// Finds the printed copy of a help topic, kept in a folder beside the program.
    /// </summary>
    public static class HelpTopicPdf
    {
        /// <summary>The folder beside the program.</summary>
        public const string FolderName = "Help";

        /// <summary>The Help folder beside the running executable.</summary>
        public static string FolderBesideApp
        {
            // AppContext.BaseDirectory is the executable's folder, not the working directory, so
            // starting the program from elsewhere makes no difference.
            get { return Path.Combine(AppContext.BaseDirectory, FolderName); }
        }

        /// <summary>
        /// The file a topic's book is stored under: the trimmed topic id, with every
        /// character not allowed in a file name swapped for '-', trailing dots
        /// removed, and ".pdf" added. Empty when nothing is left.
        /// </summary>
        public static string FileNameFor(string topicId)
        {
            if (string.IsNullOrWhiteSpace(topicId))
            {
                return string.Empty;
            }

            // The invalid characters depend on the platform, so the same id can give different
            // names.
            char[] invalid = Path.GetInvalidFileNameChars();
            string cleaned = topicId.Trim();
            char[] chars = new char[cleaned.Length];
            for (int i = 0; i < cleaned.Length; i++)
            {
                char c = cleaned[i];
                chars[i] = Array.IndexOf(invalid, c) >= 0 ? '-' : c;
            }

            // Trailing dots are dropped because Windows removes them from file names; an id made
            // only of dots becomes empty.
            string stem = new string(chars).Trim().TrimEnd('.');
            if (stem.Length == 0)
            {
                return string.Empty;
            }

            return stem + ".pdf";
        }

        /// <summary>
        /// The full path of the topic's book inside the given folder, or null when
        /// it is not there. Kept apart from <see cref="FindBesideApp"/> so the lookup
        /// can be tested without the file sitting beside the executable.
        /// </summary>
        public static string FindIn(string folder, string topicId)
        {
            string fileName = FileNameFor(topicId);
            // A blank folder gives null instead of a path relative to the working directory.
            if (fileName.Length == 0 || string.IsNullOrWhiteSpace(folder))
            {
                return null;
            }

            string candidate = Path.Combine(folder, fileName);
            // Only whether the file exists is checked; it is not opened, so it can still be gone
            // when read.
            return File.Exists(candidate) ? candidate : null;
        }

        /// <summary>The full path of the topic's book beside the executable, if there is one.</summary>
        public static string FindBesideApp(string topicId)
        {
            return FindIn(FolderBesideApp, topicId);
        }
    }
}
