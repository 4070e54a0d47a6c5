/*
 * Builds feedback reports and works out where they go. Compose turns a typed draft, the identity
 * lines and translated labels into a mail with redacted text and deduplicated developer addresses.
 * RecipientLog, MissingDeveloperNote and AllAccepted then describe that routing and how the sends
 * went, and SaveLocal keeps a copy on disk. FeedbackReportLayout holds the feedback window's fixed
 * design rectangles, with one screenshot slot for each of the MaxScreenshots allowed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace PrineZo
{
    /// <summary>What the person typed into the feedback window.</summary>
    public sealed class FeedbackDraft
    {
        public FeedbackKind Kind { get; init; }
        public string Title { get; init; } = string.Empty;
        public string Description { get; init; } = string.Empty;
        public string Steps { get; init; } = string.Empty;
        public string Expected { get; init; } = string.Empty;
    }

    /// <summary>The system and sender lines that go with a report.</summary>
    public sealed class FeedbackIdentity
    {
        public string AppVersion { get; init; } = string.Empty;
        public string WindowsVersion { get; init; } = string.Empty;
        public string Language { get; init; } = string.Empty;
        public string ChurchName { get; init; } = string.Empty;
        public string UserName { get; init; } = string.Empty;
        public string Email { get; init; } = string.Empty;
    }

    /// <summary>One composed report: its fields, who it goes to, and the mail subject and body.</summary>
    public sealed class FeedbackMessage
    {
        public FeedbackKind Kind { get; init; }
        public string Title { get; init; } = string.Empty;
        public string Description { get; init; } = string.Empty;
        public string Steps { get; init; } = string.Empty;
        public string Expected { get; init; } = string.Empty;
        public FeedbackIdentity Identity { get; init; } = new FeedbackIdentity();
        /// <summary>
        /// Filled by Compose with trimmed addresses that contain an '@' after the first character,
        /// each kept once in developer order.
        /// </summary>
        public IReadOnlyList<string> Recipients { get; init; } = Array.Empty<string>();
        public string Subject { get; init; } = string.Empty;
        /// <summary>
        /// The plain-text body, which also carries the identity lines at its end.
        /// </summary>
        public string Body { get; init; } = string.Empty;
    }

    /// <summary>Composes, routes and keeps feedback reports (bugs and feature requests).</summary>
    public static class FeedbackReport
    {
        /// <summary>At most three screenshots go with one report.</summary>
        public const int MaxScreenshots = 3;

        /// <summary>
        /// Counts below the limit allow one more, so two attached gives true and three gives false.
        /// </summary>
        public static bool CanAttachAnother(int attached) => attached < MaxScreenshots;

        /// <summary>The identity as "label: value" lines, in the order the info box shows them.</summary>
        public static string FormatIdentity(FeedbackIdentity identity, FeedbackLabels labels)
        {
            // Null arguments are replaced by empty defaults, so the method always returns six
            // lines, even if some values are blank.
            identity ??= new FeedbackIdentity();
            labels ??= new FeedbackLabels();
            var lines = new List<string>
            {
                labels.AppVersion + ": " + identity.AppVersion,
                labels.WindowsVersion + ": " + identity.WindowsVersion,
                labels.Language + ": " + identity.Language,
                labels.Church + ": " + identity.ChurchName,
                labels.User + ": " + identity.UserName,
                labels.Email + ": " + identity.Email
            };
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Builds the report mail. Each developer with an address gets it once (addresses compared
        /// without case); the typed text has the given secrets blanked out.
        /// </summary>
        public static FeedbackMessage Compose(FeedbackDraft draft, FeedbackIdentity identity, FeedbackLabels labels,
            IReadOnlyList<FeedbackDeveloper> developers, IEnumerable<string> secrets)
        {
            draft ??= new FeedbackDraft();
            identity ??= new FeedbackIdentity();
            labels ??= new FeedbackLabels();
            // The secrets are read into a list once, because Clean runs up to four times and each
            // run passes the same list to Redact.
            var secretList = (secrets ?? Array.Empty<string>()).ToList();
            // Each field is trimmed before redaction, and a null field becomes the empty string.
            string Clean(string text) => ErrorReport.Redact((text ?? string.Empty).Trim(), secretList);

            bool bug = draft.Kind == FeedbackKind.Bug;
            string title = Clean(draft.Title);
            string description = Clean(draft.Description);
            // For a feature request the steps and expected text are dropped from both the message
            // and the body, even if the draft still holds them.
            string steps = bug ? Clean(draft.Steps) : string.Empty;
            string expected = bug ? Clean(draft.Expected) : string.Empty;
            string kindText = bug ? labels.Bug : labels.Feature;

            var body = new StringBuilder();
            body.AppendLine(labels.Type + ": " + kindText);
            body.AppendLine(labels.Title + ": " + title);
            body.AppendLine();
            body.AppendLine(labels.Description + ":");
            body.AppendLine(description);
            if (bug)
            {
                body.AppendLine();
                body.AppendLine(labels.Steps + ":");
                body.AppendLine(steps);
                body.AppendLine();
                body.AppendLine(labels.Expected + ":");
                body.AppendLine(expected);
            }
            body.AppendLine();
            body.AppendLine(FormatIdentity(identity, labels));

            var recipients = new List<string>();
            foreach (FeedbackDeveloper developer in developers ?? Array.Empty<FeedbackDeveloper>())
            {
                string address = (developer?.PersonEmail ?? string.Empty).Trim();
                // IndexOf('@') <= 0 rejects an address with no '@' and one that starts with it, so
                // "a@b" is kept but "@b" and "ab" are skipped; null developers end up here too and
                // are skipped.
                if (address.IndexOf('@') <= 0) continue;
                // Duplicates are compared without case, so the first spelling met is the one kept
                // and sent to.
                if (recipients.Any(known => string.Equals(known, address, StringComparison.OrdinalIgnoreCase))) continue;
                recipients.Add(address);
            }

            return new FeedbackMessage
            {
                Kind = draft.Kind,
                Title = title,
                Description = description,
                Steps = steps,
                Expected = expected,
                Identity = identity,
                Recipients = recipients,
                Subject = "[" + kindText + "] " + title,
                Body = body.ToString()
            };
        }

        /// <summary>The log line that names where a report was routed.</summary>
        public static string RecipientLog(IReadOnlyList<FeedbackDeveloper> developers, IReadOnlyList<string> recipients)
        {
            // The developer count only appears in the message for the no-recipient case; a routed
            // report lists the addresses instead.
            int count = developers?.Count ?? 0;
            if (recipients == null || recipients.Count == 0)
            {
                return "Feedback report: no developer address among " + count.ToString(CultureInfo.InvariantCulture) + " developer(s).";
            }
            return "Feedback report routed to " + string.Join(", ", recipients) + ".";
        }

        /// <summary>The user names of developers who have no usable e-mail address, or empty.</summary>
        public static string MissingDeveloperNote(IReadOnlyList<FeedbackDeveloper> developers)
        {
            // The '@' test matches the one Compose uses, so these are the developers Compose
            // skipped; null entries and blank user names are left out of the list.
            var names = (developers ?? Array.Empty<FeedbackDeveloper>())
                .Where(developer => developer != null && (developer.PersonEmail ?? string.Empty).Trim().IndexOf('@') <= 0)
                .Select(developer => (developer.Username ?? string.Empty).Trim())
                .Where(name => name.Length > 0)
                .ToList();
            // Names are joined with ", ", and the result is empty when every developer has a
            // usable address.
            return string.Join(", ", names);
        }

        /// <summary>True when there was at least one recipient and every one of them accepted.</summary>
        public static bool AllAccepted(IReadOnlyList<bool> accepted, int recipientCount)
            => recipientCount > 0 && accepted != null && accepted.Count == recipientCount && accepted.All(ok => ok);

        /// <summary>
        /// Writes the report text and copies its pictures into a new folder under directory.
        /// Returns the folder, or empty when nothing could be written.
        /// </summary>
        public static string SaveLocal(string directory, FeedbackMessage message, IReadOnlyList<string> pictures)
        {
            // With no directory or no message nothing is written and the empty string comes back.
            if (string.IsNullOrWhiteSpace(directory) || message == null) return string.Empty;
            try
            {
                // The folder name is the local time to the second plus six hex digits of a new
                // GUID, so two saves in the same second still get different folders.
                string folder = Path.Combine(directory, DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture) + "-" + Guid.NewGuid().ToString("N").Substring(0, 6));
                Directory.CreateDirectory(folder);
                // report.txt repeats the To and Subject lines above the body, so the saved copy
                // shows where the mail was meant to go.
                string text = "To: " + string.Join(", ", message.Recipients) + Environment.NewLine
                    + "Subject: " + message.Subject + Environment.NewLine + Environment.NewLine + message.Body;
                File.WriteAllText(Path.Combine(folder, "report.txt"), text, Encoding.UTF8);
                int index = 1;
                foreach (string picture in pictures ?? Array.Empty<string>())
                {
                    // Missing or blank picture paths are skipped without using up a number, so the
                    // copies stay screenshot-1, screenshot-2 and so on with no gaps, each keeping
                    // its own extension.
                    if (string.IsNullOrEmpty(picture) || !File.Exists(picture)) continue;
                    File.Copy(picture, Path.Combine(folder, "screenshot-" + index.ToString(CultureInfo.InvariantCulture) + Path.GetExtension(picture)), true);
                    index++;
                }
                return folder;
            }
            catch (Exception ex)
            {
                // Any failure, including one after the folder was made, is logged and turns into
                // the empty return value.
                SimpleFileLogger.LogError("The feedback report could not be saved locally.", ex);
                return string.Empty;
            }
        }

        public static string AppVersion()
        {
            // The assembly version in its four-part form, or empty when it has none.
            var version = typeof(FeedbackReport).Assembly.GetName().Version;
            return version == null ? string.Empty : version.ToString();
        }

        /// <summary>
        /// Appends the bitness of the operating system, not of this process, to the OS version
        /// string.
        /// </summary>
        public static string WindowsVersionText() => Environment.OSVersion.VersionString + (Environment.Is64BitOperatingSystem ? " (64-bit)" : " (32-bit)");

        /// <summary>
        /// The UI culture's display name followed by its code, such as "English (United States)
        /// (en-US)".
        /// </summary>
        public static string LanguageText() => CultureInfo.CurrentUICulture.DisplayName + " (" + CultureInfo.CurrentUICulture.Name + ")";
    }

    /// <summary>Design placements (96 dpi) of the feedback window's controls.</summary>
    public static class FeedbackReportLayout
    {
        public static readonly Rectangle HelpButton = new Rectangle(24, 14, 120, 44);
        /// <summary>
        /// Close and Send share their x positions and widths with the Capture and Browse buttons of
        /// the content area, so the two rows line up.
        /// </summary>
        public static readonly Rectangle CloseButton = new Rectangle(776, 14, 150, 44);
        public static readonly Rectangle SendButton = new Rectangle(936, 14, 160, 44);

        /// <summary>Where each control of the content area goes.</summary>
        public sealed class Arrangement
        {
            public Rectangle TypeLabel { get; init; }
            public Rectangle Type { get; init; }
            public Rectangle TitleLabel { get; init; }
            public Rectangle Title { get; init; }
            public Rectangle DescriptionLabel { get; init; }
            public Rectangle Description { get; init; }
            public Rectangle StepsLabel { get; init; }
            public Rectangle Steps { get; init; }
            public Rectangle ExpectedLabel { get; init; }
            public Rectangle Expected { get; init; }
            public Rectangle ShotsLabel { get; init; }
            public Rectangle Capture { get; init; }
            public Rectangle Browse { get; init; }
            public Rectangle[] Pictures { get; init; } = Array.Empty<Rectangle>();
            public Rectangle[] Removes { get; init; } = Array.Empty<Rectangle>();
            public Rectangle[] Retakes { get; init; } = Array.Empty<Rectangle>();
            public Rectangle Reminder { get; init; }
            public Rectangle InfoLabel { get; init; }
            public Rectangle Info { get; init; }
        }

        /// <summary>
        /// The text fields on the left, the screenshots and the info box on the right. A feature
        /// request has no steps or expected fields, so its description takes their room.
        /// </summary>
        public static Arrangement Arrange(bool bug)
        {
            // The three slot arrays are sized from MaxScreenshots, so each screenshot has its own
            // picture, remove and retake rectangles.
            var pictures = new Rectangle[FeedbackReport.MaxScreenshots];
            var removes = new Rectangle[FeedbackReport.MaxScreenshots];
            var retakes = new Rectangle[FeedbackReport.MaxScreenshots];
            for (int i = 0; i < pictures.Length; i++)
            {
                // Slots start at 576 and step 176, leaving 16 between 160-wide pictures: 576, 752
                // and 928, the last ending at 1088.
                int x = 576 + (i * 176);
                pictures[i] = new Rectangle(x, 56, 160, 96);
                removes[i] = new Rectangle(x, 156, 78, 32);
                // Remove and retake split the picture's width into two 78-wide buttons with a
                // 4-pixel gap, retake starting at x + 82.
                retakes[i] = new Rectangle(x + 82, 156, 78, 32);
            }

            return new Arrangement
            {
                TypeLabel = new Rectangle(24, 12, 120, 32),
                Type = new Rectangle(150, 12, 394, 32),
                TitleLabel = new Rectangle(24, 52, 520, 24),
                Title = new Rectangle(24, 78, 520, 32),
                DescriptionLabel = new Rectangle(24, 116, 520, 24),
                Description = bug ? new Rectangle(24, 142, 520, 80) : new Rectangle(24, 142, 520, 272),
                StepsLabel = new Rectangle(24, 228, 520, 24),
                Steps = new Rectangle(24, 254, 520, 64),
                ExpectedLabel = new Rectangle(24, 324, 520, 24),
                Expected = new Rectangle(24, 350, 520, 64),
                ShotsLabel = new Rectangle(576, 12, 190, 32),
                Capture = new Rectangle(776, 8, 150, 40),
                Browse = new Rectangle(936, 8, 160, 40),
                Pictures = pictures,
                Removes = removes,
                Retakes = retakes,
                InfoLabel = new Rectangle(576, 200, 520, 24),
                Info = new Rectangle(576, 226, 520, 188),
                Reminder = new Rectangle(24, 424, 1072, 48)
            };
        }
    }
}
