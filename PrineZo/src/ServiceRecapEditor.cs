/*
 * Lets an approver pick a recent service video, generate a recap from it in the background, edit
 * the transcript and recap side by side, mark sermon start and stop times, and save, publish or
 * discard the result; users who fail the role check see only a locked message. The working state
 * is the single _record, which each action changes and writes back through ServiceRecapStore.
 * Background listing, generation and publishing report back through ticket counters, so a result
 * whose ticket is no longer current is dropped, and their UI updates are posted to the UI thread
 * with BeginInvoke. Generation and publishing share one cancellation source, so starting either
 * one cancels whichever is running.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>Sermon recap maker: service video → AI notes → review → publish.</summary>
    public sealed partial class ServiceRecapEditor : UserControl
    {
        /// <summary>
        /// These five alias controls built by InitializeComponent; being readonly, they can only be
        /// assigned in the constructor, after that call has created the controls.
        /// </summary>
        private readonly Label _badge;
        private readonly TextBox _transcript;
        private readonly TextBox _editor;
        private readonly ComboBox _past;
        private readonly Label _status;
        /// <summary>
        /// Started when the control is constructed, so Mark stores whole seconds since then, not a
        /// position in any video: a click at 95.7 s stores 95.
        /// </summary>
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        /// <summary>
        /// Cancelled only when the handle is destroyed; it guards the past-services listing, which
        /// has no restart of its own.
        /// </summary>
        private readonly CancellationTokenSource _lifetime = new CancellationTokenSource();
        /// <summary>
        /// Replaced by RestartMake on each Make or Approve, so its token belongs to the latest run
        /// only.
        /// </summary>
        private CancellationTokenSource _makeCancel = new CancellationTokenSource();
        /// <summary>
        /// Stays 0 until the first Make or Approve; ApplyList treats any other value as meaning
        /// that run owns the status line.
        /// </summary>
        private int _makeTicket;
        /// <summary>
        /// Bumped per listing so that only the newest listing's result fills the combo box.
        /// </summary>
        private int _listTicket;
        /// <summary>
        /// Starts as an empty record so design-time and locked instances still hold a non-null
        /// record.
        /// </summary>
        private ServiceRecapRecord _record = new ServiceRecapRecord();

        public ServiceRecapEditor()
        {
            InitializeComponent();
            _badge = LabelRecapBadge;
            _past = ComboRecapPastService;
            _status = LabelRecapMakeStatus;
            _transcript = TextBoxRecap_Transcript;
            _editor = TextBoxRecap_Editor;
            LabelRecapPastService.Text = Strings.Get("Recap_PastService");
            LabelRecapLocked.Text = Strings.Get("Recap_DraftOnly");
            ButtonRecap_Make.Text = Strings.Get("Recap_Make");
            ButtonRecap_MarkStart.Text = Strings.Get("Recap_MarkStart");
            ButtonRecap_MarkStop.Text = Strings.Get("Recap_MarkStop");
            ButtonRecap_Approve.Text = Strings.Get("Recap_Approve");
            ButtonRecap_Update.Text = Strings.Get("Recap_Update");
            ButtonRecap_Discard.Text = Strings.Get("Recap_Discard");
            ButtonRecap_Make.SetChromeFace(ServiceRecapButtonFaces.Make);
            ButtonRecap_MarkStart.SetChromeFace(ServiceRecapButtonFaces.Mark);
            ButtonRecap_MarkStop.SetChromeFace(ServiceRecapButtonFaces.Mark);
            ButtonRecap_Approve.SetChromeFace(ServiceRecapButtonFaces.Approve);
            ButtonRecap_Update.SetChromeFace(ServiceRecapButtonFaces.Approve);
            ButtonRecap_Discard.SetChromeFace(ServiceRecapButtonFaces.Discard);
            ButtonRecap_Make.ForeColor = ServiceRecapButtonFaces.Caption(ServiceRecapButtonFaces.Make);
            ButtonRecap_MarkStart.ForeColor = ServiceRecapButtonFaces.Caption(ServiceRecapButtonFaces.Mark);
            ButtonRecap_MarkStop.ForeColor = ServiceRecapButtonFaces.Caption(ServiceRecapButtonFaces.Mark);
            ButtonRecap_Approve.ForeColor = ServiceRecapButtonFaces.Caption(ServiceRecapButtonFaces.Approve);
            ButtonRecap_Update.ForeColor = ServiceRecapButtonFaces.Caption(ServiceRecapButtonFaces.Approve);
            ButtonRecap_Discard.ForeColor = ServiceRecapButtonFaces.Caption(ServiceRecapButtonFaces.Discard);
            LorleVelToolTips.Set(LabelRecapLocked, "Recap_DraftOnly_ToolTip", false);
            LorleVelToolTips.Set(ComboRecapPastService, "Recap_PastService_ToolTip", false);
            LorleVelToolTips.Set(ButtonRecap_Make, "Recap_Make_ToolTip", false);
            LorleVelToolTips.Set(LabelRecapMakeStatus, "Recap_MakeStatus_ToolTip", false);
            LorleVelToolTips.Set(ButtonRecap_MarkStart, "Recap_MarkStart_ToolTip", false);
            LorleVelToolTips.Set(ButtonRecap_MarkStop, "Recap_MarkStop_ToolTip", false);
            LorleVelToolTips.Set(ButtonRecap_Approve, "Recap_Approve_ToolTip", false);
            LorleVelToolTips.Set(ButtonRecap_Update, "Recap_Update_ToolTip", false);
            LorleVelToolTips.Set(ButtonRecap_Discard, "Recap_Discard_ToolTip", false);
            LorleVelToolTips.Set(TextBoxRecap_Transcript, "Recap_Transcript_ToolTip", false);
            LorleVelToolTips.Set(TextBoxRecap_Editor, "Recap_Editor_ToolTip", false);
            ButtonRecap_Make.Click += (_, _) => MakeRecap();
            ButtonRecap_MarkStart.Click += (_, _) => Mark(start: true);
            ButtonRecap_MarkStop.Click += (_, _) => Mark(start: false);
            ButtonRecap_Approve.Click += (_, _) => Publish();
            ButtonRecap_Update.Click += (_, _) => UpdateDraft();
            ButtonRecap_Discard.Click += (_, _) => Discard();
            // At design time the handlers are wired but no role check, store read or network
            // listing runs.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }

            // Checked once here to choose the layout; each action calls CanApprove again, so
            // hiding the panel is not the only check.
            var approver = ServiceRecapText.MayApprove(UserContext.Current?.RoleName, UserContext.Current?.IsAdmin ?? false);
            if (!approver)
            {
                LabelRecapLocked.Visible = true;
                PanelRecapActions.Visible = false;
                TableRecapColumns.Visible = false;
                return;
            }

            // Resumes the newest open record from the store, or starts a fresh one, and shows its
            // body in the editor's text format.
            _record = ServiceRecapStore.LatestOpen() ?? NewRecord();
            _badge.Text = BadgeText();
            _transcript.Text = _record.Transcript;
            _editor.Text = ServiceRecapText.FormatEditor(BodyFromRecord());
            // Demo mode never queries Mux, so the past-services list stays empty.
            if (!DemoCaptureMinistry.IsApplied)
            {
                BeginLoadAssets();
            }
        }

        private static ServiceRecapRecord NewRecord()
        {
            var record = new ServiceRecapRecord();
            // Builds an id of the local date as yyyyMMdd, a dash and the first 8 hex digits of a
            // new GUID, so two records made on one day still differ.
            record.ServiceId = DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture)
                + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            record.ServiceDate = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            // "waiting" matches no named case in BadgeText, so a new record shows the waiting
            // badge.
            record.Status = "waiting";
            return record;
        }

        /// <summary>Loads the recent Mux-hosted service videos into the past-services list.</summary>
        private async void BeginLoadAssets()
        {
            if (_past == null || _status == null)
            {
                return;
            }

            // The ticket is taken before awaiting; a listing started later makes this one's result
            // stale.
            var ticket = ++_listTicket;
            ShowIdle("Recap_MakeListing");
            try
            {
                // ConfigureAwait(true) resumes on the captured context, and ApplyList still
                // marshals if it finds itself off the UI thread.
                var (ok, error, assets) = await new ServiceRecapMuxClient().ListRecentAsync(_lifetime.Token).ConfigureAwait(true);
                ApplyList(ticket, ok, error, assets);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
                // Any failure other than cancellation is shown as a failed listing with an empty
                // list.
                ApplyList(ticket, ok: false, errorKey: "Recap_MakeListFailed", assets: Array.Empty<ServiceRecapAsset>());
            }
        }

        private void ApplyList(int ticket, bool ok, string errorKey,
            IReadOnlyList<ServiceRecapAsset> assets)
        {
            // Drops stale or late results, including any arriving after disposal.
            if (IsDisposed || ticket != _listTicket || _past == null || _status == null)
            {
                return;
            }

            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new Action(() => ApplyList(ticket, ok, errorKey, assets)));
                return;
            }

            // The list is cleared even on failure, so a failed refresh never leaves old rows
            // selectable.
            _past.Items.Clear();
            if (!ok)
            {
                // A listing error only shows while no Make or Approve has run, so it never
                // overwrites their progress text.
                if (_makeTicket == 0)
                {
                    _status.Text = Strings.Get(string.IsNullOrEmpty(errorKey)
                        ? "Recap_MakeListFailed" : errorKey);
                }
                return;
            }

            var untitled = Strings.Get("Recap_MakeUntitled");
            foreach (var asset in assets)
            {
                // Each row keeps the asset and its display text; the combo box shows
                // PastRow.ToString.
                _past.Items.Add(new PastRow(asset, asset.Display(untitled, CultureInfo.CurrentCulture)));
            }

            if (_makeTicket != 0)
            {
                return;
            }

            // An empty list shows the no-services message; a filled one clears the status line.
            _status.Text = _past.Items.Count == 0 ? Strings.Get("Recap_MakeNone") : string.Empty;
        }

        /// <summary>Generates a recap for the picked service video in the background.</summary>
        private void MakeRecap()
        {
            if (!CanApprove() || _past == null)
            {
                return;
            }
            // Demo mode only shows a status line and never reaches a live backend.
            if (DemoCaptureMinistry.IsApplied)
            {
                ShowIdle("Recap_MakeDemo");
                return;
            }

            // Nothing starts unless a listed service is selected.
            if (_past.SelectedItem is not PastRow row)
            {
                ShowIdle("Recap_MakeSelect");
                return;
            }

            var settings = ServiceRecapStore.LoadSettings();
            // Settings and any saved sermon marks for this playback id and date are read on the UI
            // thread before the background work starts.
            var marks = ServiceRecapAssets.SavedMarks(ServiceRecapStore.LoadRecords(), row.Asset.PlaybackId, row.Asset.ServiceDate);
            // Cancels any running Make or Approve and bumps the ticket; the captured ticket ties
            // every progress message of this run to it.
            var token = RestartMake();
            var ticket = _makeTicket;
            ShowMake(ticket, "Recap_MakeReading", false);
            _ = Task.Run(async () =>
            {
                try
                {
                    // Progress keys from the run go through ShowMake, which drops them once a
                    // newer run has started and posts them to the UI thread.
                    var outcome = await ServiceRecapMake.RunAsync(
                        row.Asset,
                        settings,
                        marks,
                        new ServiceRecapMuxClient(),
                        new ServiceRecapBackupClient(),
                        new ServiceRecapAiWriter(),
                        new ServiceRecapArchiveClient(),
                        key => ShowMake(ticket, key, false),
                        token).ConfigureAwait(false);
                    ApplyOutcome(ticket, outcome);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception)
                {
                    // Any non-cancellation failure is reported with the archive-failed message.
                    ShowMake(ticket, "Recap_MakeArchiveFailed", false);
                }
            });
        }

        private void ApplyOutcome(int ticket, ServiceRecapMakeOutcome outcome)
        {
            if (IsDisposed || ticket != _makeTicket || _transcript == null || _editor == null)
            {
                return;
            }

            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new Action(() => ApplyOutcome(ticket, outcome)));
                return;
            }

            // An outcome with neither transcript nor title leaves the current record and editors
            // alone, and only its status key is shown.
            if (outcome.Record.Transcript.Length > 0 || outcome.Record.Title.Length > 0)
            {
                _record = outcome.Record;
                _transcript.Text = _record.Transcript;
                _editor.Text = ServiceRecapText.FormatEditor(BodyFromRecord());
                ServiceRecapStore.SaveRecord(_record);
                _badge.Text = BadgeText();
            }
            // When the whole transcript was used, the status text is prefixed with the
            // whole-transcript message.
            ShowMake(ticket, outcome.StatusKey, outcome.UsedWholeTranscript);
        }

        /// <summary>Cancels any in-flight generation and starts a fresh one.</summary>
        private CancellationToken RestartMake()
        {
            // The old source is cancelled before disposal so its token, still held by the running
            // task, reads as cancelled; the ticket bump then mutes that task's messages.
            _makeCancel.Cancel();
            _makeCancel.Dispose();
            _makeCancel = new CancellationTokenSource();
            _makeTicket++;
            return _makeCancel.Token;
        }

        private void ShowIdle(string key)
        {
            if (_status == null || IsDisposed)
            {
                return;
            }
            // Writes directly without marshalling; its callers here run on the UI thread and
            // belong to no ticket.
            _status.Text = Strings.Get(key);
        }

        private void ShowMake(int ticket, string key, bool prefixWhole)
        {
            // Checked here and again inside the posted delegate, since a newer run may start
            // between posting and running.
            if (ticket != _makeTicket || _status == null || IsDisposed)
            {
                return;
            }

            var text = Strings.Get(key);
            // With prefixWhole set, a status key K shows as the whole-transcript text, a space,
            // then K's text, unless K is the whole-transcript key itself.
            if (prefixWhole && !string.Equals(key, "Recap_MakeWhole", StringComparison.Ordinal))
            {
                text = Strings.Get("Recap_MakeWhole") + " " + text;
            }

            if (IsHandleCreated && InvokeRequired)
            {
                try
                {
                    BeginInvoke(new Action(() =>
                    {
                        if (ticket != _makeTicket || _status == null || IsDisposed)
                        {
                            return;
                        }
                        _status.Text = text;
                    }));
                }
                catch (InvalidOperationException)
                {
                }
                return;
            }
            _status.Text = text;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Cancels the listing and any Make or Approve run so their results stop arriving for a
            // control whose handle is gone.
            _lifetime.Cancel();
            _makeCancel.Cancel();
            base.OnHandleDestroyed(e);
        }

        private void Mark(bool start)
        {
            if (!CanApprove())
            {
                return;
            }

            // The cast truncates toward zero, so marks are in whole seconds.
            var seconds = (int)_clock.Elapsed.TotalSeconds;
            if (start)
            {
                _record.SermonStartSeconds = seconds;
            }
            else
            {
                _record.SermonStopSeconds = seconds;
            }

            // Published stays published; any other status, waiting included, becomes draft.
            _record.Status = _record.Status == "published" ? "published" : "draft";
            ServiceRecapStore.SaveRecord(_record);
            _badge.Text = BadgeText();
        }

        private void UpdateDraft()
        {
            if (!CanApprove())
            {
                return;
            }

            // Editor text is taken into the record before the status changes and the save.
            CopyEditor();
            // Saving edits never demotes a published record.
            if (_record.Status != "published")
            {
                _record.Status = "draft";
            }

            ServiceRecapStore.SaveRecord(_record);
            _badge.Text = BadgeText();
        }

        private void Publish()
        {
            if (!CanApprove())
            {
                return;
            }

            CopyEditor();
            var settings = ServiceRecapStore.LoadSettings();
            _record.Status = "published";
            // Decide this service's caption setting once, at Approval: captions are shown
            // only when the job is set to do it and Mux captions exist for the recap language.
            _record.ShowCaptions = settings.CaptionsOnVideo
                && ServiceRecapLanguage.MuxCaptionsAvailable(settings.RecapLanguage);
            // Sermon notes are prefilled from the recap only when the setting is on and the notes
            // are blank, so existing notes are kept.
            if (settings.PrefillSermonNotes && string.IsNullOrWhiteSpace(_record.NotesText))
            {
                _record.NotesText = ServiceRecapText.SermonNotesText(BodyFromRecord(), _record.ServiceDate);
            }

            ServiceRecapStore.SaveRecord(_record);
            _badge.Text = BadgeText();
            // Without a playback id the record is published only in the local store and nothing is
            // sent to the archive.
            if (string.IsNullOrWhiteSpace(_record.PlaybackId))
            {
                return;
            }

            // The background task posts its own copy with new lists, so later edits to _record
            // cannot change what is sent.
            var posted = Clone(_record);
            // Approving cancels any running Make, since both share one cancellation source and
            // ticket.
            var token = RestartMake();
            var ticket = _makeTicket;
            ShowMake(ticket, "Recap_MakeSaving", false);
            _ = Task.Run(async () =>
            {
                try
                {
                    var (ok, error) = await new ServiceRecapArchiveClient().AttachAsync(posted, token)
                        .ConfigureAwait(false);
                    // A failed attach maps its error string to a message key through AttachKey.
                    ShowMake(ticket, ok ? "Recap_MakePublished" : AttachKey(error), false);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception)
                {
                    ShowMake(ticket, "Recap_MakeArchiveFailed", false);
                }
            });
        }

        private void Discard()
        {
            if (!CanApprove())
            {
                return;
            }

            // The discarded record is saved with that status, and a fresh waiting record with
            // empty editors takes its place.
            _record.Status = "discarded";
            ServiceRecapStore.SaveRecord(_record);
            _record = NewRecord();
            _transcript.Text = string.Empty;
            _editor.Text = string.Empty;
            _badge.Text = BadgeText();
        }

        private void CopyEditor()
        {
            // The transcript is always copied; a null Text becomes an empty string.
            _record.Transcript = _transcript.Text ?? string.Empty;
            // Recap fields change only when the editor text parses; otherwise the record keeps its
            // previous recap fields.
            if (ServiceRecapText.TryParseRecap(_editor.Text, out var body))
            {
                _record.Title = body.Title;
                _record.Points = body.Points;
                _record.Scripture = body.Scripture;
                _record.Questions = body.Questions;
                _record.EnglishTitle = body.EnglishTitle;
                _record.EnglishPoints = body.EnglishPoints;
                _record.EnglishScripture = body.EnglishScripture;
                _record.EnglishQuestions = body.EnglishQuestions;
            }
        }

        private ServiceRecapBody BodyFromRecord()
        {
            // The body takes the record's list references directly rather than copying them.
            return new ServiceRecapBody
            {
                Title = _record.Title,
                Points = _record.Points,
                Scripture = _record.Scripture,
                Questions = _record.Questions,
                EnglishTitle = _record.EnglishTitle,
                EnglishPoints = _record.EnglishPoints,
                EnglishScripture = _record.EnglishScripture,
                EnglishQuestions = _record.EnglishQuestions
            };
        }

        private static string AttachKey(string error)
        {
            // Unknown error strings, null included, fall back to the archive-failed message.
            switch (error)
            {
                case "no-signin":
                    return "Recap_MakeSignIn";
                case "no-match":
                    return "Recap_MakeNoMatch";
                default:
                    return "Recap_MakeArchiveFailed";
            }
        }

        private static ServiceRecapRecord Clone(ServiceRecapRecord record)
        {
            // Lists are copied into new lists, and a null list becomes an empty one, so the clone
            // shares no list with the source.
            return new ServiceRecapRecord
            {
                ServiceId = record.ServiceId,
                ServiceDate = record.ServiceDate,
                Status = record.Status,
                SermonStartSeconds = record.SermonStartSeconds,
                SermonStopSeconds = record.SermonStopSeconds,
                PlaybackId = record.PlaybackId,
                Transcript = record.Transcript,
                CaptionsVtt = record.CaptionsVtt,
                ShowCaptions = record.ShowCaptions,
                Title = record.Title,
                Points = new List<string>(record.Points ?? new List<string>()),
                Scripture = new List<string>(record.Scripture ?? new List<string>()),
                Questions = new List<string>(record.Questions ?? new List<string>()),
                EnglishTitle = record.EnglishTitle,
                EnglishPoints = new List<string>(record.EnglishPoints ?? new List<string>()),
                EnglishScripture = new List<string>(record.EnglishScripture ?? new List<string>()),
                EnglishQuestions = new List<string>(record.EnglishQuestions ?? new List<string>()),
                NotesText = record.NotesText
            };
        }

        private string BadgeText()
        {
            // Discarded and any unrecognised status show the waiting badge.
            switch (_record.Status)
            {
                case "published":
                    return Strings.Get("Recap_BadgePublished");
                case "draft":
                    return Strings.Get("Recap_BadgeDraft");
                default:
                    return Strings.Get("Recap_BadgeWaiting");
            }
        }

        private static bool CanApprove()
        {
            // Reads the current user on each call, so a change of user is seen by the next action.
            return ServiceRecapText.MayApprove(UserContext.Current?.RoleName, UserContext.Current?.IsAdmin ?? false);
        }

        private sealed class PastRow
        {
            public PastRow(ServiceRecapAsset asset, string text)
            {
                Asset = asset;
                Text = text;
            }

            public ServiceRecapAsset Asset { get; }

            public string Text { get; }

            /// <summary>
            /// The combo box shows this text for the row.
            /// </summary>
            public override string ToString()
            {
                return Text;
            }
        }
    }
}
