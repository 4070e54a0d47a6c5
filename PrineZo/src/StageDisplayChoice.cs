/*
 * Reads and stores the chosen stage display id through PresenterDisplayChoice, pointing it at the
 * stage's own file under local application data unless a non-blank path is given.
 */
using System;
using System.IO;
using PrineZo;

namespace PrineZo
{
    public static class StageDisplayChoice
    {
        public static string DefaultPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "LorleVel", "stage-display.json");

        public static string? Load(string path = "") => PresenterDisplayChoice.Load(Explicit(path));

        public static void Save(string displayId, string path) =>
            PresenterDisplayChoice.Save(displayId, Explicit(path));

        /// <summary>
        /// A null or blank path falls back to DefaultPath; a given path is trimmed first.
        /// </summary>
        private static string Explicit(string path)
        {
            if (!string.IsNullOrWhiteSpace(path)) return path.Trim();
            return DefaultPath;
        }
    }
}
