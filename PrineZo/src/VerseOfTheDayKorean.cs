/*
 * Maps English verse references to entries in one static dictionary, offering lookup and count.
 */
#nullable enable
using System;
using System.Collections.Generic;

namespace PrineZo
{
    public static class VerseOfTheDayKorean
    {
        /// <summary>
        /// Ordinal comparison means keys must match exactly, including letter case.
        /// </summary>
        private static readonly Dictionary<string, VerseOfTheDay.Entry> ByEnglishReference = new(StringComparer.Ordinal);
        public static bool TryGet(string englishReference, out VerseOfTheDay.Entry entry) => ByEnglishReference.TryGetValue(englishReference, out entry);
        public static int Count => ByEnglishReference.Count;
    }
}
