/*
 * Tells PowerPoint decks apart by file extension: .pptx or .ppt in any case is a deck, a null path
 * is not.
 */
using System;

namespace PrineZo
{
    public static class WorshipPowerPoint
    {
        public static bool IsDeck(string path)
        {
            string extension = System.IO.Path.GetExtension(path ?? string.Empty);
            return extension.Equals(".pptx", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".ppt", StringComparison.OrdinalIgnoreCase);
        }
    }
}
