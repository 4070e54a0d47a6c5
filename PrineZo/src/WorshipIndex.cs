/*
 * Classifies how well each supported presentation program handles a worship item kind, and turns a
 * plan into notes for items that do not carry over natively. For finds the map whose id matches
 * the program name, ignoring case and surrounding spaces, normalizes the kind and asks that map,
 * while NotesFor calls For once per plan item. Each map is a stateless switch that returns one of
 * three fits through the Native, Sub and Note helpers, with one key per program and fit.
 */
using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// Fit is the verdict for one kind in one program; TipKey is picked per program and fit, so two
    /// kinds with the same fit in the same program share the same key.
    /// </summary>
    public readonly record struct WorshipProgramAnswer(WorshipProgramFit Fit, string TipKey);

    public static class WorshipProgramSupport
    {
        private interface IWorshipProgramMap
        {
            string ProgramId { get; }
            WorshipProgramAnswer Answer(string kind);
        }

        /// <summary>
        /// For searches these in this order; their ids are distinct, so the order does not change
        /// the result.
        /// </summary>
        private static readonly IReadOnlyList<IWorshipProgramMap> Maps = new IWorshipProgramMap[]
        {
            new EasyWorshipProgramMap(),
            new ProPresenterProgramMap(),
            new FreeShowProgramMap(),
            new OpenLpProgramMap()
        };

        /// <summary>
        /// Kept apart from Maps, so a new map's ProgramId does not appear here unless it is also
        /// added by hand.
        /// </summary>
        public static IReadOnlyList<string> ProgramIds { get; } = new[]
        {
            "EasyWorship",
            "ProPresenter",
            "FreeShow",
            "OpenLP"
        };

        /// <summary>
        /// Lists each item whose fit is not Native as the fit's enum name, a colon and the trimmed
        /// title, so a text item sent to OpenLP gives "Substitute: " and then its title; a null
        /// plan or item list gives an empty list.
        /// </summary>
        public static List<string> NotesFor(WorshipPlan plan, string program)
        {
            var notes = new List<string>();
            if (plan?.Items == null)
                return notes;
            foreach (var item in plan.Items)
            {
                var answer = For(program, item.Kind);
                if (answer.Fit == WorshipProgramFit.Native)
                    continue;
                var title = (item.Title ?? string.Empty).Trim();
                notes.Add(answer.Fit + ": " + title);
            }
            return notes;
        }

        /// <summary>
        /// An empty or unmatched program name does not throw; it falls through to a generic Note
        /// answer.
        /// </summary>
        public static WorshipProgramAnswer For(string program, string kind)
        {
            var programId = (program ?? string.Empty).Trim();
            foreach (var map in Maps)
            {
                if (string.Equals(map.ProgramId, programId, StringComparison.OrdinalIgnoreCase))
                    return map.Answer(WorshipItemKinds.Normalize(kind));
            }
            return new WorshipProgramAnswer(WorshipProgramFit.Note, "Worship_ProgramNote");
        }

        private static WorshipProgramAnswer Native(string key) => new(WorshipProgramFit.Native, key);
        private static WorshipProgramAnswer Sub(string key) => new(WorshipProgramFit.Substitute, key);
        private static WorshipProgramAnswer Note(string key) => new(WorshipProgramFit.Note, key);

        private sealed class EasyWorshipProgramMap : IWorshipProgramMap
        {
            public string ProgramId => "EasyWorship";

            /// <summary>
            /// Text, countdown and pdf are shown by substitution; fade and any kind not listed get
            /// a Note.
            /// </summary>
            public WorshipProgramAnswer Answer(string kind)
            {
                return kind switch
                {
                    "song" or "scripture" or "generated" or "powerpoint"
                        or "video" or "image" or "audio" or "camera"
                        => Native("Worship_ProgramEasyNative"),
                    "text" or "countdown" or "pdf" => Sub("Worship_ProgramEasySubstitute"),
                    "fade" => Note("Worship_ProgramEasyNote"),
                    _ => Note("Worship_ProgramEasyNote")
                };
            }
        }

        private sealed class ProPresenterProgramMap : IWorshipProgramMap
        {
            public string ProgramId => "ProPresenter";

            /// <summary>
            /// Every kind except scripture, fade and moment is reported as Native, including kinds
            /// that no other map names.
            /// </summary>
            public WorshipProgramAnswer Answer(string kind)
            {
                return kind switch
                {
                    "scripture" => Sub("Worship_ProgramProSubstitute"),
                    "fade" => Note("Worship_ProgramProNote"),
                    "moment" => Note("Worship_ProgramProNote"),
                    _ => Native("Worship_ProgramProNative")
                };
            }
        }

        private sealed class FreeShowProgramMap : IWorshipProgramMap
        {
            public string ProgramId => "FreeShow";

            public WorshipProgramAnswer Answer(string kind)
            {
                return kind switch
                {
                    "moment" => Note("Worship_ProgramFreeNote"),
                    "fade" => Note("Worship_ProgramFreeNote"),
                    _ => Native("Worship_ProgramFreeNative")
                };
            }
        }

        private sealed class OpenLpProgramMap : IWorshipProgramMap
        {
            public string ProgramId => "OpenLP";

            public WorshipProgramAnswer Answer(string kind)
            {
                // Unlike the EasyWorship map, pdf is native here, while countdown and camera fall
                // to the Note default.
                return kind switch
                {
                    "song" or "scripture" or "generated" or "powerpoint"
                        or "video" or "image" or "audio" or "pdf"
                        => Native("Worship_ProgramOpenNative"),
                    "text" => Sub("Worship_ProgramOpenSubstitute"),
                    "fade" => Note("Worship_ProgramOpenNote"),
                    _ => Note("Worship_ProgramOpenNote")
                };
            }
        }
    }
}
