/*
 * Holds one plan line's selected song, arrangement and person, plus its text and checkbox values;
 * WorshipFieldPerson pairs a person id with a name.
 */
using System;
using System.Collections.Generic;

namespace PrineZo
{
    public sealed class WorshipFieldPerson
    {
        public int PersonId { get; init; }
        public string Name { get; init; } = string.Empty;
    }

    public sealed class WorshipFieldInput
    {
        public int SongId { get; set; }
        public int ArrangementId { get; set; }
        public int PersonId { get; set; }
        /// <summary>
        /// Both maps are get-only with case-sensitive keys, so callers fill them rather than
        /// replace them.
        /// </summary>
        public Dictionary<string, string> Text { get; } = new Dictionary<string, string>(StringComparer.Ordinal);
        public Dictionary<string, bool> Checks { get; } = new Dictionary<string, bool>(StringComparer.Ordinal);
    }

}
