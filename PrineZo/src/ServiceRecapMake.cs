/*
 * Makes one recap for one service video and reports every result, success or failure, as an
 * outcome that carries a resource key and the record built so far. RunAsync first gets a
 * transcript, either from Mux through ReadMuxAsync or from the backup transcriber, as
 * ServiceRecapText.ChooseTranscriptSource decides. It then narrows the text to the sermon through
 * ServiceRecapSummary.Choose, has the writer draft the recap, copies the parsed parts into the
 * record and hands the record to the archive. Progress keys are sent in that order, and the same
 * cancellation token is passed to every awaited call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>
    /// What making a recap leaves behind: the record saved against the asset, or the key naming
    /// what went wrong.
    /// </summary>
    public sealed class ServiceRecapMakeOutcome
    {
        /// <summary>True when the recap is made and attached to its video.</summary>
        public bool Ok { get; init; }

        /// <summary>The resource key of the explanation to look up.</summary>
        public string StatusKey { get; init; } = string.Empty;

        /// <summary>
        /// True when the service had no sermon marks and so the recap was written from the whole
        /// transcript.
        /// </summary>
        public bool UsedWholeTranscript { get; init; }

        /// <summary>The record, on success and on failure alike.</summary>
        public ServiceRecapRecord Record { get; init; } = new ServiceRecapRecord();
    }

    /// <summary>
    /// Makes a recap for one service video: the transcript, the written recap, and the saved record.
    /// </summary>
    public static class ServiceRecapMake
    {
        /// <summary>How many times the caption file is looked for after it is asked for.</summary>
        public const int MaxPolls = 8;

        /// <summary>
        /// Reads or transcribes the service and writes the recap, reporting progress as resource
        /// keys. Each step watches the cancellation.
        /// </summary>
        public static async Task<ServiceRecapMakeOutcome> RunAsync(
            ServiceRecapAsset asset,
            ServiceRecapSettings settings,
            (int StartSeconds, int StopSeconds) marks,
            IServiceRecapMux mux,
            IServiceRecapBackup backup,
            IServiceRecapWriter writer,
            IServiceRecapArchive archive,
            Action<string> progress,
            CancellationToken cancellationToken,
            Func<CancellationToken, Task>? wait = null)
        {
            // Null settings, asset and progress are replaced here so the rest of the method never
            // checks them; a null asset gives a record filled from an empty ServiceRecapAsset.
            settings ??= ServiceRecapSettings.CreateDefault();
            asset ??= new ServiceRecapAsset();
            progress ??= _ => { };
            // Without a wait, polling pauses four seconds between reads, so with MaxPolls of 8 the
            // caption search waits at most about 32 seconds.
            wait ??= token => Task.Delay(TimeSpan.FromSeconds(4), token);

            // The playback id doubles as the service id. The record starts as waiting and is
            // returned even on failure, so its fields show how far the run got.
            ServiceRecapRecord record = new ServiceRecapRecord
            {
                ServiceId = asset.PlaybackId,
                ServiceDate = asset.ServiceDate,
                PlaybackId = asset.PlaybackId,
                SermonStartSeconds = marks.StartSeconds,
                SermonStopSeconds = marks.StopSeconds,
                Status = "waiting",
            };

            // Mux is tried for every transcription source except pc and key, compared without
            // case, so an empty or unknown setting also tries Mux first.
            bool wantMux = !string.Equals(settings.TranscriptionSource, "pc", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(settings.TranscriptionSource, "key", StringComparison.OrdinalIgnoreCase);

            string transcript = string.Empty;
            bool hasMux = false;
            bool muxFailed = false;
            if (wantMux)
            {
                progress("Recap_MakeReading");
                (transcript, hasMux, muxFailed, string vtt) = await ReadMuxAsync(asset, settings, mux, progress, cancellationToken, wait).ConfigureAwait(false);
                record.CaptionsVtt = vtt;
                // Captions go on the video only when the setting asks for them, the caption file
                // came back non-empty and captions are available.
                record.ShowCaptions = settings.CaptionsOnVideo && vtt.Length > 0 && settings.CaptionsAvailable;
            }

            // hasMux says a Mux transcript was read, and muxFailed says Mux reported failure or
            // returned nothing; both feed the source choice.
            string source = ServiceRecapText.ChooseTranscriptSource(settings, hasMux, muxFailed);
            if (!string.Equals(source, "mux", StringComparison.OrdinalIgnoreCase))
            {
                // Once another source wins, everything the Mux read left behind is cleared, so
                // captions from a discarded read are not saved with the record.
                transcript = string.Empty;
                record.CaptionsVtt = string.Empty;
                record.ShowCaptions = false;

                // need-key and none end the run before any backup call, and the record goes back
                // still marked waiting.
                if (source == "need-key")
                    return Fail(record, "Recap_MakeNeedKey");
                if (source == "none")
                    return Fail(record, "Recap_MakeNoTranscript");

                progress("Recap_MakeReading");
                (bool backupOk, string backupText, string backupKey) = await backup
                    .TranscribeAsync(source, settings.BackupApiKey, asset.PlaybackId, cancellationToken)
                    .ConfigureAwait(false);
                if (!backupOk || string.IsNullOrWhiteSpace(backupText))
                {
                    // The backup's own key is passed on only when it is a resource key starting
                    // with Recap_; any other key becomes the generic backup failure key.
                    string failKey = backupKey.StartsWith("Recap_", StringComparison.Ordinal) ? backupKey : "Recap_MakeBackupFailed";
                    return Fail(record, failKey);
                }

                transcript = backupText;
            }

            // The plain transcript is sliced by default; the caption file replaces it below only
            // when it has time codes to match against the marks.
            string sliceSource = transcript;

            // When the sermon alone is wanted and both marks are set, the timed caption file is
            // sliced, so its time codes can be matched against the marks.
            if (settings.SermonOnly && marks.StartSeconds >= 0 && marks.StopSeconds > marks.StartSeconds
                && record.CaptionsVtt.Contains("-->", StringComparison.Ordinal))
            {
                // For example, with SermonOnly on, marks of 600 and 2400 and a caption file
                // holding cue lines such as 00:10:00.000 --> 00:10:04.000, the caption file is
                // sliced; with a start mark of -1 the plain text is used.
                sliceSource = record.CaptionsVtt;
            }

            ServiceRecapSlice slice = ServiceRecapSummary.Choose(sliceSource, settings.SermonOnly, marks.StartSeconds, marks.StopSeconds);
            // UsedWholeBecauseUnmarked is true only when the sermon was wanted alone without valid
            // marks, so an empty result then means the transcript itself was empty; every other
            // empty slice reports Recap_MakeMarkedEmpty.
            if (slice.Text.Length == 0)
                return Fail(record, slice.UsedWholeBecauseUnmarked ? "Recap_MakeNoTranscript" : "Recap_MakeMarkedEmpty");

            // This is only a notice: the run goes on with the whole transcript.
            if (slice.UsedWholeBecauseUnmarked)
                progress("Recap_MakeWhole");

            record.Transcript = slice.Text;

            progress("Recap_MakeWriting");
            string prompt = ServiceRecapText.BuildPrompt(slice.Text, settings.RecapLanguage, settings.AlsoIncludeEnglish);
            (bool drafted, string raw, string aiError) = await writer.WriteAsync(prompt, cancellationToken).ConfigureAwait(false);
            // A failed call and an unparseable reply end the same way, and only the writer's
            // no-key error gets its own key; unlike Fail, this outcome keeps the whole-transcript
            // flag.
            if (!drafted || !ServiceRecapText.TryParseRecap(raw, out ServiceRecapBody body))
                return new ServiceRecapMakeOutcome { Ok = false, StatusKey = aiError == "no-key" ? "Recap_MakeAiMissing" : "Recap_MakeAiFailed", UsedWholeTranscript = slice.UsedWholeBecauseUnmarked, Record = record };

            record.Title = body.Title;
            record.Points = body.Points;
            record.Scripture = body.Scripture;
            record.Questions = body.Questions;
            record.EnglishTitle = body.EnglishTitle;
            record.EnglishPoints = body.EnglishPoints;
            record.EnglishScripture = body.EnglishScripture;
            record.EnglishQuestions = body.EnglishQuestions;
            // The status comes from the auto-publish setting; only the published status is
            // compared below.
            record.Status = ServiceRecapText.StatusAfterDraft(settings.AutoPublish);

            // Sermon notes are prefilled only for a published recap, using the service date taken
            // from the asset.
            if (settings.PrefillSermonNotes && record.Status == "published")
                record.NotesText = ServiceRecapText.SermonNotesText(body, record.ServiceDate);

            progress("Recap_MakeSaving");
            (bool archived, string archiveError) = await archive.AttachAsync(record, cancellationToken).ConfigureAwait(false);
            // Only no-signin and no-match get their own keys; any other archive error reads as a
            // general archive failure.
            if (!archived)
            {
                return new ServiceRecapMakeOutcome
                {
                    Ok = false,
                    StatusKey = archiveError == "no-signin" ? "Recap_MakeSignIn" : archiveError == "no-match" ? "Recap_MakeNoMatch" : "Recap_MakeArchiveFailed",
                    UsedWholeTranscript = slice.UsedWholeBecauseUnmarked,
                    Record = record,
                };
            }

            return new ServiceRecapMakeOutcome
            {
                Ok = true,
                StatusKey = record.Status == "published" ? "Recap_MakePublished" : "Recap_MakeDraft",
                UsedWholeTranscript = slice.UsedWholeBecauseUnmarked,
                Record = record,
            };
        }

        /// <summary>
        /// Mux's transcript and caption file, asking Mux for captions once when no track is ready
        /// and then polling for the track a limited number of times.
        /// </summary>
        private static async Task<(string Transcript, bool HasMux, bool MuxFailed, string Vtt)> ReadMuxAsync(
            ServiceRecapAsset asset,
            ServiceRecapSettings settings,
            IServiceRecapMux mux,
            Action<string> progress,
            CancellationToken cancellationToken,
            Func<CancellationToken, Task> wait)
        {
            ServiceRecapTrack track = await mux.ReadTrackAsync(asset.AssetId, cancellationToken).ConfigureAwait(false);
            // Captions are requested for any state but Ready, including Failed, and only when
            // captions are available; otherwise the first read stands.
            if (track.State != ServiceRecapTrackState.Ready && settings.CaptionsAvailable)
            {
                progress("Recap_MakeGenerating");
                string language = ServiceRecapLanguage.MuxLanguageCode(settings.RecapLanguage);
                bool asked = await mux.RequestCaptionsAsync(asset.AssetId, language, cancellationToken).ConfigureAwait(false);
                // If Mux refuses the request, nothing is polled and the first read decides the
                // result.
                if (asked)
                {
                    // The asset is re-read at most MaxPolls times, and polling stops as soon as
                    // the track leaves Missing and Pending; a track still pending after eight
                    // reads falls through as not ready.
                    for (int poll = 0; poll < MaxPolls && (track.State == ServiceRecapTrackState.Missing || track.State == ServiceRecapTrackState.Pending); poll++)
                    {
                        progress("Recap_MakeWaiting");
                        await wait(cancellationToken).ConfigureAwait(false);
                        track = await mux.ReadTrackAsync(asset.AssetId, cancellationToken).ConfigureAwait(false);
                    }
                }
            }

            // Without a usable track the transcript is empty, and muxFailed is set only for a
            // Failed track, so a track still pending after polling counts as no Mux transcript
            // rather than as a Mux failure.
            if (track.State != ServiceRecapTrackState.Ready || track.TrackId.Length == 0)
                return (string.Empty, false, track.State == ServiceRecapTrackState.Failed, string.Empty);

            // The plain text and the timed caption file come from the same track; the caption file
            // is kept for sermon slicing and for captions on the video.
            string text = await mux.DownloadAsync(asset.PlaybackId, track.TrackId, "txt", cancellationToken).ConfigureAwait(false);
            string vtt = await mux.DownloadAsync(asset.PlaybackId, track.TrackId, "vtt", cancellationToken).ConfigureAwait(false);
            // When the plain text is blank, the caption file stands in as the transcript.
            if (string.IsNullOrWhiteSpace(text))
                text = vtt;

            // A ready track whose downloads both came back blank counts as a Mux failure.
            bool has = !string.IsNullOrWhiteSpace(text);
            return (text, has, !has, vtt);
        }

        /// <summary>
        /// Early failures leave UsedWholeTranscript false because no slice has been chosen yet.
        /// </summary>
        private static ServiceRecapMakeOutcome Fail(ServiceRecapRecord record, string key) =>
            new ServiceRecapMakeOutcome { Ok = false, StatusKey = key, Record = record };
    }
}
