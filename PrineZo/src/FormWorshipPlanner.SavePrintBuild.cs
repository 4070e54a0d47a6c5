/*
 * Runs the planner form's plan lifecycle: choosing and loading a saved plan, saving or deleting
 * it, guarding unsaved edits, printing a one-page PDF, emailing the rows, advancing the live
 * service and building the playlist or folder. Unsaved-change detection rests on a fingerprint:
 * MarkClean stores the shown date, service name and a baseline from CurrentPrint, and
 * HasUnsavedPlan compares a fresh one against it. AskLeave, AllowClose and ConfirmSwitch turn that
 * comparison into a prompt. SaveClicked, AllowClose, ConfirmSwitch and BuildAsync all save through
 * SavePlan. When _sample is set, saving, team sharing, Show Next and building skip the database
 * and outside services.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using QuestPDF.Fluent;

namespace PrineZo
{

    /// <summary>Plan the week's order of worship, save it to MySQL, build the deck, and share it.</summary>
    public partial class FormWorshipPlanner : Form
    {
        /// <summary>
        /// Lets the user pick a plan and puts it on the form. The picker gets sample rows or
        /// summaries from the database. A null pick, a refused switch or a failed lookup each stop
        /// before the form changes. A summary whose PlanId is zero or below is not looked up: its
        /// date and name are shown with the current rows.
        /// </summary>
        private void LoadClicked()
        {
            // Returns before any dialog opens when DemoCapturePrompt.ShouldAutoAnswer is true.
            if (DemoCapturePrompt.ShouldAutoAnswer())
            {
                return;
            }

            var plans = _sample
                ? SamplePlans()
                : WorshipPlannerDatabase.Instance.ListSummaries();

            var chosen = WorshipLoadPlan.Pick(this, plans);

            if (chosen == null)
            {
                return;
            }

            if (!ConfirmSwitch())
            {
                return;
            }

            // ConfirmSwitch may have just set _skipLeaveOnce after the user dropped edits. It is
            // cleared here, and MarkClean clears it again once the chosen plan is shown.
            _skipLeaveOnce = false;

            if (chosen.PlanId <= 0)
            {
                // Sample only.
                ShowChosenPlan(new WorshipPlan
                {
                    ServiceDate = chosen.ServiceDate.Date,
                    ServiceName = chosen.ServiceName,
                    Items = _items.ToList()
                });

                return;
            }

            var full = WorshipPlannerDatabase.Instance.PlanById(chosen.PlanId);

            // On a null result the form keeps its current plan and only the status line changes.
            if (full == null)
            {
                _status.Text = Strings.Get("Worship_LoadFailed");
                return;
            }

            ShowChosenPlan(full);
        }

        /// <summary>Sample rows for the README. No MySQL.</summary>
        private List<WorshipPlanSummary> SamplePlans()
        {
            // Builds one summary from the form's own date, service name and row count. PlanId 0
            // sends LoadClicked down its branch that skips the lookup.
            return new List<WorshipPlanSummary>
            {
                new WorshipPlanSummary
                {
                    PlanId = 0,
                    ServiceDate = ServiceDay(),
                    ServiceName = _service.Text.Trim(),
                    ItemCount = _items.Count
                }
            };
        }

        /// <summary>Put a saved plan on the form.</summary>
        private void ShowChosenPlan(WorshipPlan plan)
        {
            // Fills the form from a plan and makes that plan the unsaved-change baseline. A
            // non-empty service name that is missing from the drop-down is added first, so the
            // name is also offered there. The controls are filled while _loading is set;
            // RememberAlsoSend, for one, returns early then. The grid, sermon and missing decks
            // are refreshed before RememberShown takes the fingerprint.
            var name = (plan.ServiceName ?? string.Empty).Trim();

            _loading = true;
            _date.Value = plan.ServiceDate.Date;

            if (name.Length > 0 && !_service.Items.Contains(name))
            {
                _service.Items.Add(name);
            }

            _service.Text = name;
            ApplyPlan(plan);
            _loading = false;
            BindGrid();
            ApplySermonForDate();
            ShowMissingDecks(true);
            // This call must come after ApplyPlan and BindGrid. The baseline is taken from the
            // rows now on the form, so a fresh load does not count as unsaved.
            RememberShown();
            _status.Text = string.Format(
                CultureInfo.CurrentCulture,
                Strings.Get("Worship_PlanLoaded"),
                WorshipPlanDraft.Caption(name, plan.ServiceDate));
            ScheduleLyricFetch();
        }

        /// <summary>Remove only the shown date and service-name key.</summary>
        private void DeletePlanClicked()
        {
            // Uses the key that MarkClean last recorded rather than what the date and name
            // controls show now, so typing in the name box does not retarget the delete. Before
            // any plan is shown it falls back to the controls. Nothing is deleted when the name is
            // empty or when no saved plan on that date matches the name, ignoring case.
            var service = _shownReady ? _shownService : _service.Text.Trim();
            var day = _shownReady ? _shownDate : ServiceDay();

            if (service.Length == 0 ||
                !TrySavedItemCount(day, service, out var count))
            {
                PaintDeletePlan();
                _status.Text = Strings.Get("Worship_DeletePlanNone");
                return;
            }

            var caption = WorshipPlanDraft.Caption(service, day);

            if (!WorshipSavePrompt.ConfirmDelete(this, caption, count))
            {
                return;
            }

            // A false return leaves the rows and flags as they were; only the status changes.
            if (!WorshipPlannerDatabase.Instance.DeletePlan(day, service))
            {
                _status.Text = Strings.Get("Worship_DeletePlanFailed");
                return;
            }

            // After a delete the form holds an empty plan under the same key, with no rows, all
            // four flags unticked and no row selected. MarkClean then takes this empty state as
            // the baseline, so it is not reported as unsaved, and it repaints the delete button
            // from the new plan.
            _plan = new WorshipPlan
            {
                ServiceDate = day,
                ServiceName = service
            };
            _items.Clear();
            _done.Checked = false;
            _copies.Checked = false;
            _streaming.Checked = false;
            _other.Checked = false;
            _selected = -1;
            BindGrid();
            MarkClean(day, service);

            _status.Text = string.Format(
                CultureInfo.CurrentCulture,
                Strings.Get("Worship_PlanDeleted"),
                caption);
        }

        /// <summary>Enable the delete button only for a saved plan.</summary>
        private void PaintDeletePlan()
        {
            // The button is looked up by name inside _more. Nothing happens when _more or the
            // button is absent. Otherwise the button is enabled exactly when _plan.PlanId is above
            // zero.
            var button = _more?.Controls["ButtonDeletePlan"];

            if (button != null)
            {
                button.Enabled = _plan.PlanId > 0;
            }
        }
        /// <summary>Confirm, then save the plan.</summary>
        private void SaveClicked()
        {
            // Uses the same key rule as DeletePlanClicked. The prompt is told whether a plan with
            // this date and name is already saved and how many rows it has. In sample mode that
            // lookup is skipped, so existing stays false.
            var service = _shownReady ? _shownService : _service.Text.Trim();

            if (service.Length == 0)
            {
                _status.Text = Strings.Get("Worship_NeedService");
                return;
            }

            var day = _shownReady ? _shownDate : ServiceDay();
            var count = 0;
            var existing = !_sample && TrySavedItemCount(day, service, out count);
            var caption = WorshipPlanDraft.Caption(service, day);

            if (!WorshipSavePrompt.Confirm(this, caption, existing, count))
            {
                return;
            }

            // The presenter publish and the asset queue run only when SavePlan returns true.
            if (SavePlan())
            {
                PublishPresenter(FormPresenterService.OnAirIndex, FormPresenterService.OnAirSlide, false);
                QueuePlanAssets();
            }
        }

        /// <summary>Count what is already saved for this date and name.</summary>
        private static bool TrySavedItemCount(DateTime day, string service, out int count)
        {
            // Finds the saved plan for the day whose service name matches ignoring case, and
            // reports its row count, which is 0 when Items is null. It returns false for no match.
            // It also returns false after logging when the read throws, so callers treat a
            // database error as nothing saved.
            count = 0;

            try
            {
                var existing = WorshipPlannerDatabase.Instance.PlansForDate(day)
                    .FirstOrDefault(plan => string.Equals(
                        plan.ServiceName,
                        service,
                        StringComparison.OrdinalIgnoreCase));

                if (existing == null)
                {
                    return false;
                }

                count = existing.Items?.Count ?? 0;
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the saved plan before saving.", ex);
                return false;
            }
        }
        /// <summary>
        /// A normal save, which never forces past a conflict.
        /// </summary>
        private bool SavePlan()
        {
            return SavePlan(false);
        }

        /// <summary>Write the plan to MySQL. force overwrites what another PC saved; the normal save never does.</summary>
        private bool SavePlan(bool force)
        {
            // RememberNote runs first, so a pending note edit reaches _items before the rows are
            // copied into _plan. The header comes from the shown key when there is one. The four
            // checkboxes and a copy of the rows are written onto _plan before the save.
            RememberNote();

            var service = _shownReady ? _shownService : _service.Text.Trim();

            if (service.Length == 0)
            {
                _status.Text = Strings.Get("Worship_NeedService");
                return false;
            }

            var day = _shownReady ? _shownDate : ServiceDay();

            _plan.ServiceDate = day;
            _plan.ServiceName = service;
            _plan.Done = _done.Checked;
            _plan.CountCopies = _copies.Checked;
            _plan.CountStreaming = _streaming.Checked;
            _plan.CountOther = _other.Checked;
            _plan.Items = _items.ToList();

            // In sample mode nothing is written. The form is only marked clean, so the leave
            // prompts stop asking.
            if (_sample)
            {
                _status.Text = Strings.Get("Worship_Saved");
                MarkClean(day, service);
                return true;
            }

            // When a save without force hits a conflict, a prompt's answer becomes the result.
            // AskServiceOwned gets the owner id when the reason is ServiceOwned; any other
            // conflict goes to AskSharedConflict. A forced save that still fails, or any failure
            // without a conflict, reports a plain save failure. The status text set on each path
            // is what BuildAsync later shows as the reason.
            if (!WorshipPlannerDatabase.Instance.TrySavePlan(_plan, force,
                    out var conflict, out var reason, out var ownerId))
            {
                if (conflict && !force && reason == WorshipPlanSaveAttach.Reason.ServiceOwned)
                {
                    _status.Text = Strings.Get("Worship_PlanServiceOwned");
                    return AskServiceOwned(ownerId);
                }
                if (conflict && !force)
                {
                    _status.Text = Strings.Get("Worship_PlanNewer");
                    return AskSharedConflict();
                }

                _status.Text = Strings.Get("Worship_SaveFailed");
                return false;
            }

            _status.Text = Strings.Get("Worship_Saved");
            MarkClean(day, service);
            return true;
        }

        /// <summary>Close only after the user has left, saved, or sample mode.</summary>
        private bool AllowClose()
        {
            // Stay keeps the form open. Save closes only when the save succeeds. Drop closes.
            // AskLeave also returns Drop when nothing is unsaved, in sample mode and while
            // ScreenCheckSession.IsActive. _closeAllowed records that this close was approved.
            var choice = AskLeave();

            if (choice == WorshipUnsavedChoice.Stay)
            {
                return false;
            }

            if (choice == WorshipUnsavedChoice.Save && !SavePlan())
            {
                return false;
            }

            _closeAllowed = true;
            return true;
        }

        /// <summary>Ask before replacing the current unsaved plan.</summary>
        private bool ConfirmSwitch()
        {
            // A Save answer returns the save result, so a failed save cancels the switch.
            // _skipLeaveOnce is set only when the user chose Drop while edits were really unsaved.
            // When AskLeave returns Drop because nothing was unsaved, the flag is left as it was.
            var canSkip = HasUnsavedPlan();
            var choice = AskLeave();

            if (choice == WorshipUnsavedChoice.Stay)
            {
                return false;
            }

            if (choice == WorshipUnsavedChoice.Save)
            {
                return SavePlan();
            }

            if (canSkip)
            {
                _skipLeaveOnce = true;
            }

            return true;
        }

        /// <summary>Ask once at a time; sample, capture, and clean screens pass through.</summary>
        private WorshipUnsavedChoice AskLeave()
        {
            // _askingLeave blocks a second prompt while one is open: a nested call answers Stay,
            // so for example a close request during the prompt is refused. The prompt appears only
            // for unsaved edits outside sample mode and screen checks; otherwise Drop lets callers
            // go ahead. The finally block clears the flag even if the prompt throws.
            if (_askingLeave)
            {
                return WorshipUnsavedChoice.Stay;
            }

            if (_sample || ScreenCheckSession.IsActive || !HasUnsavedPlan())
            {
                return WorshipUnsavedChoice.Drop;
            }

            _askingLeave = true;

            try
            {
                return WorshipUnsavedPrompt.Show(this);
            }
            finally
            {
                _askingLeave = false;
            }
        }

        /// <summary>Return true only after a loaded or created plan was changed. Unloaded startup drafts opt out.</summary>
        private bool HasUnsavedPlan()
        {
            // Returns false in sample mode and before MarkClean has ever run. Otherwise
            // WorshipPlanDraft.Same compares the stored baseline with a fresh fingerprint.
            if (_sample || !_shownReady)
            {
                return false;
            }

            return !WorshipPlanDraft.Same(_savedPrint, CurrentPrint());
        }

        /// <summary>Fingerprint the loaded header and rows, in memory only.</summary>
        private string CurrentPrint()
        {
            // Fingerprints copies of the rows, so _items itself is never changed. The selected row
            // takes its note and time from the edit boxes, which may hold edits that have not
            // reached _items yet. An empty time clears StartTime and a parsable one replaces it.
            // Text that does not parse is handed to Fingerprint in bad instead of being dropped.
            var items = new List<WorshipPlanItem>(_items.Count);

            foreach (var item in _items)
            {
                items.Add(CopyItem(item));
            }

            var bad = string.Empty;
            var index = SelectedIndex();

            // An index outside the rows, such as -1 after a delete, leaves every copy as it was.
            if (index >= 0 && index < items.Count)
            {
                items[index].Note = _note.Text.Trim();
                var text = _time.Text.Trim();

                if (text.Length == 0)
                {
                    items[index].StartTime = null;
                }
                else if (ServiceOrderClock.TryParse(text, out var parsed))
                {
                    items[index].StartTime = parsed;
                }
                else
                {
                    bad = text;
                }
            }

            return WorshipPlanDraft.Fingerprint(
                _done.Checked,
                _copies.Checked,
                _streaming.Checked,
                _other.Checked,
                items,
                bad);
        }

        /// <summary>
        /// Takes the baseline key from the date and name controls; it runs after a load.
        /// </summary>
        private void RememberShown()
        {
            MarkClean(_date.Value.Date, _service.Text.Trim());
        }

        /// <summary>
        /// Records the shown key and a new fingerprint baseline. It then marks the key ready, so
        /// later saves and deletes use it, clears the one-time leave skip and refreshes the delete
        /// button. Load, save and delete all end here.
        /// </summary>
        private void MarkClean(DateTime day, string service)
        {
            _shownDate = day.Date;
            _shownService = (service ?? string.Empty).Trim();
            _savedPrint = CurrentPrint();
            _shownReady = true;
            _skipLeaveOnce = false;
            PaintDeletePlan();
        }

        /// <summary>Write the plan as a PDF and print it, or open it when no printer is installed.</summary>
        private void PrintPlan()
        {
            // Writes the plan as a PDF into the data directory's worship-output folder. The file
            // is named from the playlist name made file-safe, so a later print for the same date
            // and service overwrites it. With no printer the file is opened in its default
            // program; otherwise a printer dialog prints the same bytes. Each outcome ends in a
            // Notice that shows the path, and any exception becomes a detailed failure notice.
            try
            {
                SimpleFileLogger.LogInfo("Print this plan was clicked.");
                ShowWorking(Strings.Get("Worship_PrintWorking"));
                RememberNote();
                UseFullSpeakerNames();

                var directory = Path.Combine(LocalDatabaseSettings.DataDirectory, "worship-output");
                Directory.CreateDirectory(directory);
                var path = Path.Combine(
                    directory,
                    ProPresenterProFile.SafeFile(
                        WorshipPlaylistDecision.PlaylistName(ServiceDay(), _service.Text)) + ".pdf");
                var bytes = PlanPdfBytes();

                // An empty result stops the print before any file is written.
                if (bytes.Length == 0)
                {
                    SimpleFileLogger.LogWarning("Print this plan wrote an empty PDF.", null);
                    Notice(Strings.Get("Worship_PrintFailed"));
                    return;
                }

                File.WriteAllBytes(path, bytes);

                if (!PrinterInstalled())
                {
                    var message = string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.Get("Worship_PrintNoPrinter"),
                        path);
                    SimpleFileLogger.LogWarning("Print this plan found no installed printer. The PDF is at " + path, null);

                    // When opening fails, the message changes to one that carries both the path
                    // and the error text.
                    if (!TryOpenPlanPdf(path, out var openError))
                    {
                        message = string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.Get("Worship_PrintOpenFailed"),
                            path,
                            openError);
                    }

                    Notice(message);
                    return;
                }

                var ready = string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.Get("Worship_PrintReady"),
                    path);
                // printed is false when the dialog did not print, for example when it was
                // cancelled. The PDF stays on disk either way.
                var printed = PdfSheetPrint.ChoosePrinterAndPrint(
                    this,
                    bytes,
                    Strings.Get("Worship_Print"));

                if (printed)
                {
                    SimpleFileLogger.LogInfo("Printed the worship plan. The PDF is at " + path);
                    Notice(string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.Get("Worship_PrintedPath"),
                        path));
                }
                else
                {
                    SimpleFileLogger.LogInfo("Print this plan saved the PDF and the printer dialog was cancelled. The PDF is at " + path);
                    Notice(ready);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not print the worship plan.", ex);
                Notice(WithDetail("Worship_PrintFailedDetail", ex));
            }
        }

        /// <summary>One simple page listing the plan.</summary>
        private byte[] PlanPdfBytes()
        {
            // The first line is the long date in the current culture, then the playlist name. Each
            // row then gets a numbered line in list order, not sorted by SortOrder as SendPlan
            // does. A time and a space are prefixed only when ServiceOrderClock.Format returns
            // text. For example, a third row with no time reads "3. " plus the kind caption, " — "
            // and the title.
            var plan = CurrentPlan();
            var lines = new List<string>
            {
                plan.ServiceDate.ToString("dddd, MMMM d, yyyy", CultureInfo.CurrentCulture),
                WorshipPlaylistDecision.PlaylistName(plan.ServiceDate, plan.ServiceName)
            };
            var number = 1;

            foreach (var item in plan.Items)
            {
                var time = ServiceOrderClock.Format(item.StartTime);
                var prefix = time.Length == 0 ? string.Empty : time + " ";
                lines.Add(number.ToString(CultureInfo.CurrentCulture) + ". "
                    + prefix + KindCaption(item.Kind) + " — " + item.Title);
                number++;
            }

            // QuestPDF does not generate a document until a license type is set, so Community is
            // assigned before each build.
            QuestPDF.Settings.License = QuestPDF.Infrastructure.LicenseType.Community;
            return QuestPDF.Fluent.Document.Create(container =>
                    container.Page(page =>
                    {
                        // Letter page with 48-point margins; each line is its own column item with
                        // 6 points of bottom padding.
                        page.Size(QuestPDF.Helpers.PageSizes.Letter);
                        page.Margin(48);
                        page.Content().Column(column =>
                        {
                            foreach (var line in lines)
                            {
                                column.Item().PaddingBottom(6)
                                    .Text(line);
                            }
                        });
                    }))
                .GeneratePdf();
        }

        private static bool PrinterInstalled()
        {
            try
            {
                // Any failure while listing printers counts as no printer, so PrintPlan opens the
                // file instead.
                return PrinterSettings.InstalledPrinters.Count > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not list the installed printers for the worship plan.", ex);
                return false;
            }
        }

        private static bool TryOpenPlanPdf(string path, out string error)
        {
            error = string.Empty;

            try
            {
                // UseShellExecute lets the shell open the PDF with its associated program instead
                // of trying to start the path as an executable.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path)
                {
                    UseShellExecute = true
                });
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                SimpleFileLogger.LogError("Could not open the worship plan PDF " + path, ex);
                return false;
            }
        }

        /// <summary>Yellow and repainted at once. Low-power PCs must not look hung.</summary>
        private void ShowWorking(string message)
        {
            // Shows the text on a yellow bar brought to the front. Refresh paints at once, because
            // a caller that keeps the UI thread busy would otherwise hold back the repaint. It is
            // skipped when the handle does not exist yet or the control is disposed. The colours
            // are not reset here.
            _status.Text = message ?? string.Empty;
            _status.BackColor = Color.FromArgb(255, 210, 63);
            _status.ForeColor = Color.Black;
            _status.BringToFront();

            if (_status.IsHandleCreated && !_status.IsDisposed)
            {
                _status.Refresh();
            }
        }

        /// <summary>
        /// Fills the localized format with the exception message. For example, a format "Failed:
        /// {0}" and the message "Disk full" give "Failed: Disk full". A format with broken
        /// placeholders throws FormatException, and the message is then appended after a space. A
        /// null exception gives an empty detail.
        /// </summary>
        private static string WithDetail(string key, Exception ex)
        {
            var format = Strings.Get(key);
            var detail = ex?.Message ?? string.Empty;

            try
            {
                return string.Format(CultureInfo.CurrentCulture, format, detail);
            }
            catch (FormatException)
            {
                return format + " " + detail;
            }
        }

        /// <summary>Show the message in the bar and, outside sample mode, in a dialog.</summary>
        private void Notice(string message)
        {
            // Shows the text through ShowWorking, so every notice also turns the bar yellow. The
            // dialog is skipped in sample mode, when DemoCapturePrompt.ShouldAutoAnswer is true,
            // and for an empty message, which is logged as a warning. Dialog failures are logged
            // and swallowed, so a notice never throws into its caller.
            var text = (message ?? string.Empty).Trim();

            if (text.Length == 0)
            {
                SimpleFileLogger.LogWarning("A worship planner notice had no message.", null);
            }

            ShowWorking(text);

            if (_sample || DemoCapturePrompt.ShouldAutoAnswer() || text.Length == 0)
            {
                return;
            }

            try
            {
                OwnedDialog.ShowMessage(
                    this,
                    text,
                    Strings.Get("Worship_PlannerTitle"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.None);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The worship planner could not show this notice: " + text, ex);
            }
        }

        /// <summary>Email the rows without uploading anything.</summary>
        private void EmailPlan()
        {
            // The only check is that the trimmed text contains '@'. The address goes to SendPlan
            // as the single recipient.
            var address = _email.Text.Trim();

            if (!address.Contains('@', StringComparison.Ordinal))
            {
                _status.Text = Strings.Get("Worship_NeedEmail");
                return;
            }

            SendPlan(new[] { address });
        }

        /// <summary>Email the chosen Team or Group.</summary>
        private void SharePlan()
        {
            // In sample mode it reports the plan as shared without reading addresses or queueing
            // mail.
            if (_sample)
            {
                _status.Text = Strings.Get("Worship_Shared");
                return;
            }

            // Needs a WorshipShareChoice with a positive Id. The pattern also rejects no selection
            // and an item of another type. Addresses are read from the database by the choice's
            // kind and id, and an empty list stops before anything is queued.
            if (_share.SelectedItem is not WorshipShareChoice choice || choice.Id <= 0)
            {
                _status.Text = Strings.Get("Worship_ShareNeed");
                SimpleFileLogger.LogWarning("Share this plan was used with no team or group selected.", null);
                return;
            }

            var addresses = WorshipPlannerDatabase.Instance.EmailsForShare(choice.Kind, choice.Id);

            if (addresses.Count == 0)
            {
                _status.Text = Strings.Get("Worship_ShareNone");
                SimpleFileLogger.LogWarning("Share this plan found no email addresses for " + choice.Name, null);
                return;
            }

            SendPlan(addresses);
        }

        /// <summary>One place that assembles and queues a worship plan, for either screen.</summary>
        private void SendPlan(IEnumerable<string> addresses)
        {
            // The body starts with the playlist name. Each row follows in SortOrder order as the
            // kind caption, a dash and the title, with a non-blank note on its own line after it.
            // The subject date uses the invariant yyyy-MM-dd form, so it reads the same in any
            // culture. Blank addresses are dropped.
            var plan = CurrentPlan();
            var body = new StringBuilder();
            body.AppendLine(WorshipPlaylistDecision.PlaylistName(plan.ServiceDate, plan.ServiceName));

            foreach (var item in plan.Items.OrderBy(row => row.SortOrder))
            {
                body.AppendLine(KindCaption(item.Kind) + " — " + item.Title);

                if (!string.IsNullOrWhiteSpace(item.Note))
                {
                    body.AppendLine(item.Note);
                }
            }

            var queued = MailOutbox.TryEnqueue(new QueuedMail
            {
                Subject = "Worship plan " + plan.ServiceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                Recipients = addresses.Where(address => !string.IsNullOrWhiteSpace(address)).ToList(),
                Body = body.ToString()
            });
            // The status reports only whether MailOutbox accepted the mail into its queue.
            _status.Text = queued ? Strings.Get("Worship_Shared") : Strings.Get("Worship_ShareFailed");
        }

        private void ShowNextItemForScreenshot_Click(object sender, EventArgs e)
        {
            PrepareNextItemShot();
        }

        public void PrepareNextItemShot()
        {
            // Prepares the form for a screenshot of the Show Next button. The last row gets the
            // sample note and is selected, and the note box and the status show the same text.
            // With no rows, only the boxes are filled.
            var demoNote = Strings.Get("Worship_NextSample");

            if (_items.Count > 0)
            {
                // Mark the final row and select it.
                _items[_items.Count - 1].Note = demoNote;
                _selected = _items.Count - 1;
                BindGrid();
            }

            _note.Text = demoNote;
            _status.Text = demoNote;

            // Put the Show Next button at the top of the viewport and leave room below for the status bar.
            var button = Controls.Find("ButtonShowNext", true).FirstOrDefault();
            // Controls.Find with true also searches nested controls. Nothing scrolls when the
            // button is missing or its parent is not a ScrollableControl.
            var scroll = button?.Parent as ScrollableControl;
            if (scroll == null)
                return;

            scroll.AutoScroll = true;
            // For example, button.Top 900, a client height of 500 and a status height of 30 give
            // top 888 and viewHeight 640. The minimum scroll height is then 888 + 640 + 30 + 24 =
            // 1582, tall enough for the button to reach the top with room below it. The width is
            // at least 1280.
            var top = Math.Max(0, button.Top - 12);
            var viewHeight = Math.Max(scroll.ClientSize.Height, 640);
            scroll.AutoScrollMinSize = new Size(
                Math.Max(scroll.Width, 1280),
                top + viewHeight + _status.Height + 24);
            ScreenshotCaptureLayout.ScrollContentToTop(scroll, button);

            // Setting AutoScrollMinSize can make the row-detail controls auto-scroll.
            // Write the note and status again after scrolling.
            _note.Text = demoNote;
            _status.Text = demoNote;
        }


        /// <summary>Send Pro and say what happened.</summary>
        private async void ShowNext()
        {
            // This is an async void handler, so failures are caught here; an exception escaping it
            // would be raised unhandled on the UI thread. ConfigureAwait(true) resumes on the UI
            // thread, so the status label can be set after the await. Sample mode only shows the
            // sample text.
            if (_sample)
            {
                _status.Text = Strings.Get("Worship_NextSample");
                return;
            }

            _status.Text = Strings.Get("Worship_NextWorking");

            try
            {
                var step = await ServiceOrderAdvanceService.Instance.ShowNextAsync().ConfigureAwait(true);
                _status.Text = NextStatus(step);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Show next service item did not finish.", ex);
                _status.Text = Strings.Get("Worship_NextUnreachable");
            }
        }

        /// <summary>Pure text for one Show Next result, so a test can check it.</summary>
        internal static string NextStatus(ServiceOrderAdvanceStep step)
        {
            // Compares the step's Code with exact, case-sensitive equality. Advanced and
            // SkippedNoCue put the item title into their text, and the next two known codes map to
            // fixed texts. Any other code, including null, gives the finished text.
            var title = step.ItemTitle;

            if (step.Code == "Advanced")
            {
                return string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_NextShown"), title);
            }

            if (step.Code == "SkippedNoCue")
            {
                return string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_NextSkipped"), title);
            }

            if (step.Code == "NotProPresenter")
            {
                return Strings.Get("Worship_NextNeedProPresenter");
            }

            if (step.Code == "Unreachable")
            {
                return Strings.Get("Worship_NextUnreachable");
            }

            return Strings.Get("Worship_NextFinished");
        }

        /// <summary>The ProPresenter route. Builds the songs, reads the library, creates the playlist, no file.</summary>
        private async void BuildPro()
        {
            // Catches whatever escapes BuildAsync, such as failures in SavePlan or the deck
            // lookups that run before its inner try, and shows it as a detailed notice.
            try
            {
                await BuildAsync(true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Build ProPresenter playlist now did not finish.", ex);
                Notice(WithDetail("Worship_BuildFailedDetail", ex));
            }
        }

        /// <summary>The Easy Worship route. Writes a folder with everything in it, opens it, changes nothing in ProPresenter.</summary>
        private async void BuildEasy()
        {
            // The same wrapper, passing false for the folder route.
            try
            {
                await BuildAsync(false).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The Easy Worship folder was not built.", ex);
                Notice(WithDetail("Worship_BuildFailedDetail", ex));
            }
        }

        private async Task BuildAsync(bool proPresenter)
        {
            // In sample mode only the build sheet is shown, for a screenshot.
            if (_sample)
            {
                // Posing for the README never writes a playlist or a package.
                FormWorshipBuild.ShowForScreenshot(this);
                return;
            }

            SimpleFileLogger.LogInfo(proPresenter
                ? "Build ProPresenter playlist now was clicked."
                : "Build Easy Worship folder was clicked.");
            ShowWorking(Strings.Get("Worship_BuildWorking"));

            if (!SavePlan())
            {
                // SavePlan has already written why it failed to the status bar. That text becomes
                // the notice, with a generic save failure when it is blank.
                var reason = (_status.Text ?? string.Empty).Trim();

                if (reason.Length == 0)
                {
                    SimpleFileLogger.LogError("The playlist build stopped because the plan was not saved, and no reason was written.", null);
                    reason = Strings.Get("Worship_SaveFailed");
                }

                Notice(reason);
                return;
            }

            // SavePlan replaced the working text with its own status, so the yellow working
            // message is shown again.
            ShowWorking(Strings.Get("Worship_BuildWorking"));
            var announcementsFolder = PowerPointFolder(s => s.PathToAnnouncementsPowerPoints);
            var prayerFolder = PowerPointFolder(s => s.PathToPrayerRequestsPowerPoints);
            var sermonFolder = PowerPointFolder(s => s.PathToSermonPowerPoints);
            var notesFolder = PowerPointFolder(s => s.PathToSermonNotes);
            // Deck files for the plan's date are resolved from the four configured folders and the
            // default media root, and the three builds and the sermon PDF feed the playlist.
            var fromYmd = WorshipDeckResolve.Load(
                _plan.ServiceDate,
                announcementsFolder,
                prayerFolder,
                sermonFolder,
                notesFolder,
                SlideLibraryLayout.DefaultMediaRoot());
            var decks = new WorshipDecks
            {
                Announcements = fromYmd.AnnounceBuild,
                Prayer = fromYmd.PrayerBuild,
                Sermon = fromYmd.SermonBuild,
                SermonPdf = fromYmd.Located.SermonPdf
            };
            var settingsFile = ReadSettingsFromForm();
            var memory = WorshipPlaylistMemory.Load();
            // These defaults serve the folder route and an unreachable presenter: no version, no
            // library names, no client and no API.
            string version = null;
            IReadOnlyList<string> library = Array.Empty<string>();
            ProPresenterClient client = null;
            IWorshipProPresenter api = null;

            if (proPresenter)
            {
                var host = ProPresenterConnectionSettings.Host();
                var port = ProPresenterConnectionSettings.Port();

                // /version is the probe; the library names are read only after it answers.
                try
                {
                    client = new ProPresenterClient(host, port, null);
                    api = new WorshipProPresenterClient(client);
                    version = await client.GetAsync("/version", CancellationToken.None).ConfigureAwait(true);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("ProPresenter was not reached from the worship planner.", ex);
                    api = null;
                }

                // Library names are read only when the probe answered with text. If that read
                // fails, the empty list stays, so songs are reported missing while the build still
                // uses the API.
                if (api != null && !string.IsNullOrWhiteSpace(version))
                {
                    try
                    {
                        library = await WorshipPlaylistService.LibraryNamesAsync(
                                api, CancellationToken.None).ConfigureAwait(true);
                    }
                    catch (Exception ex)
                    {
                        SimpleFileLogger.LogWarning(
                            "ProPresenter libraries were not read. Songs will be listed as missing. " + ex.Message,
                            null);
                    }
                }
                else
                {
                    // api is also nulled when the probe returned a blank version, so the build
                    // never gets an API that did not answer.
                    api = null;
                    var name = host + ":" + port.ToString(CultureInfo.InvariantCulture);
                    SimpleFileLogger.LogWarning(
                        "Build ProPresenter playlist now did not reach " + name + ". A drag-in folder will be prepared.",
                        null);
                }
            }

            try
            {
                // The build gets the form's current plan run through WorshipDeckResolve.ForBuild
                // with _generatedDecks, not the stored _plan as is.
                var plan = WorshipDeckResolve.ForBuild(CurrentPlan(), _generatedDecks);
                var outcome = await WorshipPlaylistService.BuildAsync(
                    plan,
                    decks,
                    proPresenter,
                    version,
                    library,
                    api,
                    settingsFile,
                    memory,
                    CancellationToken.None,
                    announcementsFolder,
                    prayerFolder,
                    sermonFolder,
                    _librarySongs,
                    ProMethodOnScreen()).ConfigureAwait(true);
                // The last-build time is stored in local time once the build call has returned,
                // before its result is checked for being empty.
                memory.LastBuildLocal = DateTime.Now;
                memory.Save();
                WorshipPlaylistService.EmailMissing(
                    plan,
                    outcome,
                    ShareAddresses());

                // A result with neither a message nor missing items gets a generic text, so the
                // user never sees an empty notice.
                if (string.IsNullOrWhiteSpace(outcome.Message) && outcome.Missing.Count == 0)
                {
                    SimpleFileLogger.LogError("The playlist build finished with no message.", null);
                    outcome.Message = Strings.Get("Worship_BuildEmpty");
                }

                ShowBuildStatus(outcome);
                // ShowBuildStatus writes the status bar, and that text is read back as the notice,
                // with the same fallback when it is blank.
                var notice = (_status.Text ?? string.Empty).Trim();

                if (notice.Length == 0)
                {
                    SimpleFileLogger.LogError("The playlist build status was empty after the result was written.", null);
                    notice = Strings.Get("Worship_BuildEmpty");
                }

                Notice(notice);

                // Sending to the presentation PC can be slow, so it runs after the notice.
                if (PresentationPcFile.LoadSettings().AlsoSend && outcome.Folder.Length > 0)
                {
                    await SendPresentationFolder(outcome.Folder).ConfigureAwait(true);
                }

                // A week-board refresh error is logged here rather than reaching the outer catch,
                // which would report the whole build as failed.
                try
                {
                    FillWeek();
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not refresh the week board after the build.", ex);
                }

                _status.BringToFront();

                // Folder is empty when the build produced none, and only a non-empty path is
                // opened. An error while opening is logged and does not stop the order sheet.
                if (outcome.Folder.Length > 0)
                {
                    try
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(outcome.Folder)
                        {
                            UseShellExecute = true
                        });
                    }
                    catch (Exception ex)
                    {
                        SimpleFileLogger.LogError("Could not open the worship build folder " + outcome.Folder, ex);
                    }
                }

                // Show the order sheet for the build.
                ShowMissingDecks(false);
                // The sheet is disposed by the using block once OwnedDialog.Show returns.
                using (var sheet = new FormWorshipBuild(outcome))
                {
                    OwnedDialog.Show(this, sheet);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(proPresenter
                    ? "Build ProPresenter playlist now did not finish."
                    : "The Easy Worship folder was not built.", ex);
                Notice(WithDetail("Worship_BuildFailedDetail", ex));
            }
            finally
            {
                // The finally block releases the client whether the build worked or threw. It is
                // null on the folder route.
                client?.Dispose();
            }
        }


        /// <summary>
        /// Copy a song's recorded video into the package folder so the
        /// Easy Worship engineer can drag the actual file. A song with no recorded video contributes
        /// nothing here.
        /// </summary>
        private static void PackVideoFile(string folder, WorshipPlanItem item, WorshipPlannerSettings settings)
        {
            // Nothing is copied when folder is blank or the path does not name an existing file. A
            // missing Video or Reference gives an empty path, which File.Exists rejects.
            // WorshipVideoRules decides from the size, the upload setting and the cap whether the
            // file goes in. The copy's name uses SortOrder, or 1 when that is zero or below, and
            // replaces an existing file. Only IO and permission errors are logged here; any other
            // exception reaches the caller.
            var path = item.Video?.Reference ?? string.Empty;

            if (string.IsNullOrWhiteSpace(folder) || !File.Exists(path))
            {
                return;
            }

            try
            {
                var size = new FileInfo(path).Length;

                if (!WorshipVideoRules.IncludeFileInPackage(settings.UploadVideosWithPackage, settings.VideoUploadCapMb, size))
                {
                    return;
                }

                var name = WorshipVideoRules.FileName(item.SortOrder > 0 ? item.SortOrder : 1, item.Title, path);
                File.Copy(path, Path.Combine(folder, name), true);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                SimpleFileLogger.LogWarning("The video was not packed. " + ex.Message, null);
            }
        }

        /// <summary>Remember the tick the instant it changes.</summary>
        private void RememberAlsoSend()
        {
            // Saves the checkbox and build method to the presentation settings straight away. It
            // does nothing in sample mode and while _loading is set during ShowChosenPlan.
            if (_sample || _loading)
            {
                return;
            }

            SavePresentation(settings =>
                {
                    settings.AlsoSend = _alsoSend != null && _alsoSend.Checked;
                    // Index 1 saves PackagedPro. Any other index, or a missing _proMethod control,
                    // saves LocalApi.
                    settings.BuildProMethod = _proMethod != null && _proMethod.SelectedIndex == 1
                        ? "PackagedPro"
                        : "LocalApi";
                });
        }

    }
}
