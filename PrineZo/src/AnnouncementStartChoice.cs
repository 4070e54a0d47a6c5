/*
 * Decides how to start a Sunday's announcement deck and returns the decision as a plan. Resolve
 * looks for a deck already filed for the Sunday; with none it plans a copy, otherwise the caller's
 * useExisting answer picks between asking, opening and copying, and replace decides whether the
 * copy overwrites the existing file.
 */
using System;

namespace PrineZo
{
    public readonly struct AnnouncementStartPlan
    {
        public AnnouncementStartKind Kind { get; init; }
        public string? OpenPath { get; init; }
        public AnnouncementWeekCopy Copy { get; init; }
        /// <summary>
        /// NeedsChoice and None are never ready; OpenExisting needs a non-blank path and CopyPrior
        /// defers to the copy's own readiness.
        /// </summary>
        public bool Ready => Kind switch
        {
            AnnouncementStartKind.OpenExisting => !string.IsNullOrWhiteSpace(OpenPath),
            AnnouncementStartKind.CopyPrior => Copy.Ready,
            _ => false,
        };
    }
    /// <summary>
    /// Pure deck chooser. WinForms owns the dialog; tests keep making decisions
    /// without depending on a desktop window.
    /// </summary>
    public static class AnnouncementSundayStart
    {
        public static bool HasSundayDeck(string? folder, DateTime sunday)
            => !string.IsNullOrWhiteSpace(AnnouncementWeekFiles.ForSunday(folder, sunday, ".pptx"));
        public static AnnouncementStartPlan Resolve(
            string? folder,
            DateTime sunday,
            string templatePath,
            bool? useExisting,
            bool replace)
        {
            string existing = AnnouncementWeekFiles.ForSunday(folder, sunday, ".pptx") ?? string.Empty;
            if (existing.Length == 0)
                return new AnnouncementStartPlan
                {
                    Kind = AnnouncementStartKind.CopyPrior,
                    Copy = AnnouncementWeekFiles.Prepare(folder, sunday, templatePath, null),
                };

            if (useExisting == null)
                return new AnnouncementStartPlan
                {
                    Kind = AnnouncementStartKind.NeedsChoice,
                    OpenPath = existing,
                };
            if (useExisting == true)
                return new AnnouncementStartPlan
                {
                    Kind = AnnouncementStartKind.OpenExisting,
                    OpenPath = existing,
                };

            AnnouncementWeekCopy source = AnnouncementWeekFiles.Prepare(folder, sunday, templatePath, null);
            // Without a usable source there is nothing to copy, so the plan is None and the
            // existing deck is left alone.
            if (!source.Ready)
                return new AnnouncementStartPlan
                {
                    Kind = AnnouncementStartKind.None,
                    OpenPath = existing,
                };
            // Without replace, the copy keeps the destination Prepare chose and the existing path
            // is only reported.
            if (!replace)
                return new AnnouncementStartPlan
                {
                    Kind = AnnouncementStartKind.CopyPrior,
                    OpenPath = existing,
                    Copy = source,
                };
            // Copying a file onto itself is refused: when the source already is the existing deck,
            // the plan is None.
            if (AnnouncementWeekFiles.SameFile(source.SourcePath, existing))
                return new AnnouncementStartPlan
                {
                    Kind = AnnouncementStartKind.None,
                    OpenPath = existing,
                };

            // With replace, the prepared source is redirected to overwrite the existing deck in
            // place.
            return new AnnouncementStartPlan
            {
                Kind = AnnouncementStartKind.CopyPrior,
                OpenPath = existing,
                Copy = new AnnouncementWeekCopy
                {
                    SourcePath = source.SourcePath,
                    DestinationPath = existing,
                    FromTemplate = source.FromTemplate,
                },
            };
        }
    }
}
