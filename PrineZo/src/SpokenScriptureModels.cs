/*
 * Small immutable types hold a spoken scripture reference, the book and chapter context it was
 * heard in, and a result carrying that context plus scored hits.
 */
using System;
using System.Collections.Generic;

namespace PrineZo
{
    public readonly record struct ScriptureReference(string Book, int Chapter, int Verse, int VerseEnd)
    {
        /// <summary>
        /// Picks the shortest fitting form: ("John",3,16,18) gives "John 3:16-18", a VerseEnd of 0
        /// or 16 gives "John 3:16", Verse 0 gives "John 3", and Chapter 0 gives just "John".
        /// </summary>
        public string Display =>
            Chapter <= 0
                ? Book ?? string.Empty
                : Verse <= 0
                    ? FormattableString.Invariant($"{Book} {Chapter}")
                    : VerseEnd > Verse
                        ? FormattableString.Invariant($"{Book} {Chapter}:{Verse}-{VerseEnd}")
                        : FormattableString.Invariant($"{Book} {Chapter}:{Verse}");

        /// <summary>
        /// Upper-casing makes "john 3:16" and "John 3:16" produce the same key.
        /// </summary>
        public string Key => Display.ToUpperInvariant();
    }

    public readonly record struct ScriptureContext(string Book, int Chapter)
    {
        public static ScriptureContext None => new(string.Empty, 0);
        /// <summary>
        /// Needs both a non-empty book and a positive chapter, so None reports false.
        /// </summary>
        public bool HasChapter => !string.IsNullOrEmpty(Book) && Chapter > 0;
    }

    public sealed class SpokenScriptureHit
    {
        public ScriptureReference Reference { get; init; }
        public double Confidence { get; init; }
        public string Style { get; init; } = string.Empty;
    }

    public sealed class SpokenScriptureResult
    {
        public ScriptureContext Context { get; init; }
        public IReadOnlyList<SpokenScriptureHit> Hits { get; init; } = Array.Empty<SpokenScriptureHit>();
    }
}
