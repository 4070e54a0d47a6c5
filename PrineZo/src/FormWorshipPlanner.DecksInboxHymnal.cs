/*
 * Runs the worship planner's deck-file, mailbox and hymnal-card work. ReadInboxAsync checks the
 * Forms mailbox and then the church mailbox, and turns both outcomes into one status line through
 * InboxFinishedText and JoinInboxNotes. When either check completes, it queues background PDF
 * exports for the sermon and prayer decks. ArmDeckFolderWatch puts FileSystemWatchers on the
 * configured PowerPoint folders; their events restart a 600 ms timer, whose tick calls
 * RefreshDeckStatus, which compares a signature of file paths and write times to decide whether to
 * rebind the deck cards. The hymnal tools share _hymnalCardsOn: Browse, Save and Toggle commit
 * through HymnalCardEditor, and ShowHymnalPlan repaints the controls from the settings that come
 * back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Database;
using PrineZo.Localization;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>Orders the worship items and opens each deck.</summary>
    public partial class FormWorshipPlanner : Form
    {
        /// <summary>Starts a deck's PDF work without blocking the computer.</summary>
        private void QueuePdf(string powerPoint)
        {
            // Three gates must pass before a worker starts: the deck must need a PDF, it must not
            // be open for editing, and TryClaim must succeed. Any failing gate returns without
            // starting work.
            if (!WorshipDeckPdfFile.NeedsPdf(powerPoint))
            {
                return;
            }
            // Nothing in this method retries a deck that is open. Only a later call to QueuePdf
            // tries again, and the log line records why this call did not.
            if (PowerPointExportSafety.IsOpenForEdit(powerPoint))
            {
                PowerPointExportSafety.Log("PDF beside the deck waits until PowerPoint closes " + powerPoint);
                return;
            }
            if (!WorshipDeckPdfFile.TryClaim(powerPoint))
            {
                return;
            }
            string path = powerPoint;
            System.Threading.Thread worker = new System.Threading.Thread(delegate () {
                // Export errors are logged, not rethrown, because an exception escaping a thread's
                // delegate would end the process. The worker still goes on to refresh the planner.
                try { WorshipDeckPdfFile.ExportBeside(path); }
                catch (Exception ex) { SimpleFileLogger.LogError("Could not make the PDF beside " + path, ex); }
                // BeginInvoke throws once the form is gone, so a closed form stops here. The form
                // can still close between this check and the call, which the catch below covers.
                if (IsDisposed)
                {
                    return;
                }
                try
                {
                    BeginInvoke(new Action(() => {
                        // The form may close between posting the work and the UI thread running
                        // it, so disposal is checked again there.
                        if (!IsDisposed)
                        {
                            // Worker threads must not touch controls, so the missing-deck refresh
                            // runs inside BeginInvoke on the UI thread.
                            ShowMissingDecks(true);
                        }
                    }));
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not refresh the planner after making a deck PDF.", ex);
                }
            });
            // SetApartmentState only takes effect before Start, so the export thread is put in a
            // single-threaded apartment first.
            worker.SetApartmentState(System.Threading.ApartmentState.STA);
            // As a background thread, an unfinished export does not keep the application alive
            // after the main window exits.
            worker.IsBackground = true;
            worker.Start();
        }

        /// <summary>Reads the dedicated Worship mail folder and adopts only Sunday deck PowerPoints.</summary>
        private async Task ReadInboxAsync()
        {
            // The whole check sits in try/finally so WorshipDeckInbox.Finish runs on every path,
            // including the early returns after the form closes.
            try
            {
                FormsMailboxLogin login = FormsMailboxLogin.ForActiveChurch();
                ChurchMailboxLogin livePresenterMail = ChurchMailboxLogin.ForActiveChurch();
                // The log gets the address, or "(none)" when it is empty, plus host and port. The
                // password is never part of this line.
                SimpleFileLogger.LogInfo(
                    "Worship planner Check email uses the Forms mailbox " +
                    (login.Address.Length == 0 ? "(none)" : login.Address) +
                    " on " + login.Host + ":" + login.Port + ".");
                SimpleFileLogger.LogInfo(livePresenterMail.Describe());
                // Later steps compare _status.Text with this same localized string to tell whether
                // anything has replaced the "checking" text.
                _status.Text = Strings.Get("Worship_InboxChecking");
                bool workedFormsMail = false;
                string formsError = string.Empty;
                // When the Forms login is not ready, no download is tried and formsError becomes
                // the missing-settings message.
                if (login.IsReady)
                {
                    // Each mailbox gets a 60-second timeout, progress lines go to the log, and
                    // nothing can cancel the check. When it is called from the UI thread, the
                    // await resumes there, which the _status writes below rely on.
                    LiveStreamDeckDownloadOutcome result = await LiveStreamDeckDownload.DownloadAsync(
                        login.Host,
                        login.Port,
                        login.Address,
                        login.Password,
                        TimeSpan.FromSeconds(60),
                        delegate (string text) {
                            SimpleFileLogger.LogInfo("Worship planner Forms mailbox " + login.Address + ": " + text);
                        },
                        System.Threading.CancellationToken.None,
                        LiveStreamMailboxRole.Forms);
                    // The form may have closed during the await. Returning here skips the status
                    // and deck work, but the finally block still runs.
                    if (IsDisposed)
                    {
                        return;
                    }
                    if (result.Kind == LiveStreamDeckDownloadKind.SignInFailed)
                    {
                        // The server reply is passed through WithoutSecret with the password
                        // before it reaches the log.
                        string reply = FormsMailboxLogin.WithoutSecret(result.Detail, login.Password);
                        SimpleFileLogger.LogWarning(
                            "Worship planner Forms mailbox sign-in failed for " + login.Address +
                            " on " + login.Host + ":" + login.Port +
                            ". Server reply: " + reply,
                            null);
                        // The localized sign-in text receives the address, host and port as format
                        // arguments 0, 1 and 2.
                        formsError = string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.Get("Worship_InboxSignIn"),
                            login.Address,
                            login.Host,
                            login.Port);
                    }
                    else if (result.Kind != LiveStreamDeckDownloadKind.Completed)
                    {
                        // Any kind other than SignInFailed or Completed ends up here and yields
                        // the generic failure text.
                        string reply = FormsMailboxLogin.WithoutSecret(result.Detail, login.Password);
                        SimpleFileLogger.LogWarning(
                            "Worship planner Forms mailbox check failed for " + login.Address +
                            " on " + login.Host + ":" + login.Port +
                            ". Server reply: " + reply,
                            null);
                        formsError = Strings.Get("Worship_InboxFailed");
                    }
                    else
                    {
                        // On success, Detail becomes the note. When Detail is empty,
                        // InboxFinishedText can show the plain "done" text instead.
                        workedFormsMail = true;
                        formsError = result.Detail;
                    }
                }
                else
                {
                    formsError = Strings.Get("Worship_InboxMissing");
                }

                // The church mailbox is checked after Forms, only when its settings are complete.
                bool workedLiveMail = false;
                // An empty message from MissingSettingMessage means the church settings are
                // complete. Otherwise that message becomes the church note and no download is
                // tried.
                string liveError = livePresenterMail.MissingSettingMessage();
                if (liveError.Length == 0)
                {
                    LiveStreamDeckDownloadOutcome liveResult =
                        await LiveStreamDeckDownload.DownloadAsync(
                            livePresenterMail.Host,
                            livePresenterMail.Port,
                            livePresenterMail.Address,
                            livePresenterMail.Password,
                            TimeSpan.FromSeconds(60),
                            delegate (string text) {
                                SimpleFileLogger.LogInfo("Worship planner Church mailbox " + livePresenterMail.Address + ": " + text);
                            },
                            System.Threading.CancellationToken.None,
                            LiveStreamMailboxRole.Church);
                    if (IsDisposed)
                    {
                        return;
                    }
                    if (liveResult.Kind == LiveStreamDeckDownloadKind.SignInFailed)
                    {
                        // The same WithoutSecret helper strips the church password from the reply.
                        string reply = FormsMailboxLogin.WithoutSecret(liveResult.Detail, livePresenterMail.Password);
                        SimpleFileLogger.LogWarning(
                            "Worship planner Church mailbox sign-in failed for " + livePresenterMail.Address +
                            " on " + livePresenterMail.Host + ":" + livePresenterMail.Port +
                            ". Server reply: " + reply,
                            null);
                        liveError = string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.Get("Worship_InboxLiveSignIn"),
                            livePresenterMail.Address,
                            livePresenterMail.Host,
                            livePresenterMail.Port);
                    }
                    else if (liveResult.Kind != LiveStreamDeckDownloadKind.Completed)
                    {
                        string reply = FormsMailboxLogin.WithoutSecret(liveResult.Detail, livePresenterMail.Password);
                        SimpleFileLogger.LogWarning(
                            "Worship planner Church mailbox check failed for " + livePresenterMail.Address +
                            " on " + livePresenterMail.Host + ":" + livePresenterMail.Port +
                            ". Server reply: " + reply,
                            null);
                        liveError = Strings.Get("Worship_InboxLiveFailed");
                    }
                    else
                    {
                        workedLiveMail = true;
                        liveError = liveResult.Detail;
                    }
                }

                // For example, if Forms is not ready and the church check completes with an empty
                // Detail, the line is just the Forms missing-settings text. "Done" appears only
                // when both notes are empty.
                string finished = InboxFinishedText(workedFormsMail, formsError, workedLiveMail, liveError);
                // The note is kept in a field so the finally block can put it back if the status
                // still reads as checking.
                _inboxNote = finished;
                if (!IsDisposed)
                {
                    _status.Text = finished;
                }
                // When neither mailbox completed, there is nothing new to export, so the PDF and
                // deck refresh are skipped.
                if (!workedFormsMail && !workedLiveMail)
                {
                    return;
                }
                // Only the sermon and prayer decks are queued for PDFs here. The announcement deck
                // is not.
                WorshipDecks each = CurrentDecks();
                QueuePdf(each.Sermon);
                QueuePdf(each.Prayer);
                ShowMissingDecks(true);
                // ShowMissingDecks may write its own status. The finished text is restored only
                // when the status still shows the checking string.
                if (!IsDisposed && _status.Text == Strings.Get("Worship_InboxChecking"))
                {
                    _status.Text = finished;
                }
            }
            catch (Exception ex)
            {
                // Because the status is set to the failure text here, the finally block sees it is
                // no longer "checking" and leaves it alone.
                SimpleFileLogger.LogError("The worship planner could not check the Forms mailbox.", ex);
                if (!IsDisposed)
                {
                    _status.Text = Strings.Get("Worship_InboxFailed");
                }
            }
            finally
            {
                // Finish receives the current UTC time after every check, whether it succeeded,
                // failed or was cut short.
                WorshipDeckInbox.Finish(DateTime.UtcNow);
                if (!IsDisposed && _status.Text == Strings.Get("Worship_InboxChecking"))
                {
                    // As a last safeguard, a status still stuck on "checking" shows the stored
                    // note, or the generic done text when the note is empty.
                    _status.Text = _inboxNote.Length > 0 ? _inboxNote : Strings.Get("Worship_InboxDone");
                }
            }
        }

        /// <summary>
        /// Builds the status line that ends a worship deck check.
        /// The mailbox notes are shown when there are any; otherwise a worked check reads as done.
        /// </summary>
        private static string InboxFinishedText(bool formsWorked, string formsNote, bool churchWorked, string churchNote)
        {
            // Null notes count as empty. If both notes are empty and at least one mailbox worked,
            // the result is the done text. If both are empty and neither worked, the result is an
            // empty string.
            string notes = JoinInboxNotes(formsNote ?? string.Empty, churchNote ?? string.Empty);
            if (notes.Length == 0 && (formsWorked || churchWorked))
            {
                return Strings.Get("Worship_InboxDone");
            }
            return notes;
        }

        /// <summary>Puts two short lines together with a space between them.</summary>
        private static string JoinInboxNotes(string first, string second)
        {
            // Examples: ("A", "") gives "A", ("", "B") gives "B", and ("A", "B") gives "A B".
            if (first.Length == 0)
            {
                return second;
            }
            if (second.Length == 0)
            {
                return first;
            }
            return first + " " + second;
        }

        /// <summary>Opens the form that edits the deck, on the main window.</summary>
        private void OpenDeck(string screen)
        {
            // In sample mode no deck form is opened; only a notice appears.
            if (_sample)
            {
                _status.Text = Strings.Get("Worship_SampleOpen");
                return;
            }
            // The deck forms open from the main window, so without its instance the planner
            // reports a build failure and logs the reason.
            PrineZoMain main = PrineZoMain.Instance;
            if (main == null)
            {
                _status.Text = Strings.Get("Worship_BuildFailed");
                SimpleFileLogger.LogWarning("The worship planner could not open " + screen + " because the main window is not open.", null);
                return;
            }
            // WorshipDeckOpen.Screen maps the card's screen name to a form key. Only these three
            // keys, compared exactly, open a form; any other result falls through to the "nothing
            // to open" notice.
            string speaks = WorshipDeckOpen.Screen(screen);
            SimpleFileLogger.LogInfo("Worship planner Open " + (screen ?? string.Empty) + " as " + speaks);
            if (speaks == "PrayerRequests")
            {
                main.OpenPrayerRequestsFromPlanner();
                return;
            }
            if (speaks == "Announcements")
            {
                main.OpenAnnouncementsFromPlanner();
                return;
            }
            if (speaks == "SermonNotes")
            {
                main.OpenSermonNotesFromPlanner();
                return;
            }
            _status.Text = Strings.Get("Worship_CardNothingToOpen");
            SimpleFileLogger.LogWarning("The worship planner has no form for " + (screen ?? string.Empty), null);
        }

        /// <summary>Makes a planned speaker read as First + " " + Last, whatever was typed by hand.</summary>
        private void UseFullSpeakerNames()
        {
            foreach (WorshipPlanItem item in _items)
            {
                // Only speaker items linked to a positive person id are renamed. Typed titles on
                // other items stay as they are.
                if (WorshipItemKinds.Normalize(item.Kind) != "speaker" || item.PersonId <= 0)
                {
                    continue;
                }
                PeopleDatabase.Person person = _speakers.FirstOrDefault(row => row.PersonId == item.PersonId);
                // A matched row without a positive person id leaves the typed title unchanged.
                if (person.PersonId <= 0)
                {
                    continue;
                }
                string name = PersonName(person);
                // An empty full name never overwrites the title, so a partial record cannot blank
                // a typed speaker.
                if (name.Length > 0)
                {
                    item.Title = name;
                }
            }
        }

        /// <summary>Reads one stored folder path, never letting a missing preference block the form.</summary>
        private static string PowerPointFolder(Func<FormApplicationSettings.SettingsData, string> read)
        {
            try
            {
                // A null setting or any exception reading the settings yields an empty string,
                // which AddDeckFolder then ignores.
                return read(FormApplicationSettings.Instance.UserSettings) ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        // ---------------------------------------------------------------- building

        private static void AddLabel(Control parent, string text, int x, int y, string name = "")
        {
            // UseMnemonic is false so an ampersand in the text shows literally instead of marking
            // an access key.
            parent.Controls.Add(new Label
            {
                Name = name,
                Text = text,
                Location = new Point(x, y),
                AutoSize = true,
                UseMnemonic = false,
                ForeColor = RockTheme.Label,
                BackColor = RockTheme.Page
            });
        }

        /// <summary>Adds a pill button with its text and tooltip.  IsPrimary fills it for the main action.</summary>
        private static RockPillButton AddButton(Control parent, string name, string textKey, string toolTipKey, EventHandler click, int x, int y, int width, bool primary = false)
        {
            // Every button is 40 pixels tall. A primary button gets the filled look and any other
            // button gets the light look.
            RockPillButton button = new RockPillButton
            {
                Name = name,
                Text = Strings.Get(textKey),
                CenterText = true,
                IsPrimary = primary,
                IsLight = !primary,
                Font = new Font("Segoe UI Semibold", 12f),
                Size = new Size(width, 40),
                Location = new Point(x, y)
            };
            LorleVelToolTips.Set(button, toolTipKey, false);
            button.Click += click;
            parent.Controls.Add(button);
            return button;
        }

        /// <summary>Paints a button green for saving.</summary>
        private static void PaintSave(RockPillButton button)
        {
            // Each Paint method first clears the flags AddButton set, then gives the button white
            // text and a fixed face colour.
            button.IsPrimary = false;
            button.IsLight = false;
            button.IsDanger = false;
            button.ForeColor = Color.White;
            button.SetChromeFace(Color.FromArgb(22, 163, 74));
        }

        /// <summary>Paints a button in the theme's primary colour.</summary>
        private static RockPillButton PaintView(RockPillButton button)
        {
            // This variant returns the button so it can be painted inline as it is created.
            button.IsPrimary = false;
            button.IsLight = false;
            button.IsDanger = false;
            button.ForeColor = Color.White;
            button.SetChromeFace(RockTheme.Primary);
            return button;
        }

        /// <summary>Paints a button in the danger colour.</summary>
        private static void PaintDanger(RockPillButton button)
        {
            button.IsPrimary = false;
            button.IsLight = false;
            // Unlike the other painters, this one leaves IsDanger set along with the danger face.
            button.IsDanger = true;
            button.ForeColor = Color.White;
            button.SetChromeFace(RockTheme.Danger);
        }

        /// <summary>Paints a button purple.</summary>
        private static void PaintUpload(RockPillButton button)
        {
            button.IsPrimary = false;
            button.IsLight = false;
            button.IsDanger = false;
            button.ForeColor = Color.White;
            button.SetChromeFace(Color.FromArgb(124, 58, 237));
        }

        /// <summary>Re-reads which decks are in their folders and paints what is there.</summary>
        internal void RefreshDeckStatus(string reason)
        {
            // The method skips sample mode and closed forms. The _refreshingDecks flag also stops
            // a second refresh from starting while one is running.
            if (_sample || IsDisposed || _refreshingDecks)
            {
                return;
            }
            // The flag is cleared in finally, so an exception cannot leave refreshes blocked for
            // good.
            _refreshingDecks = true;
            try
            {
                string before = _deckSignature;
                SimpleFileLogger.LogInfo(
                    "Worship decks rechecked " +
                    DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + reason);
                RefreshDecks();
                // The new signature is taken after RefreshDecks and stored before the comparison,
                // so the next call compares against the state just read.
                string after = DeckSignature();
                _deckSignature = after;
                // An unchanged signature ends the refresh for timer and generated calls, for
                // example. A "manual" reason always rebinds the cards.
                if (after == before && !string.Equals(reason, "manual", StringComparison.Ordinal))
                {
                    SimpleFileLogger.LogInfo("Worship decks unchanged " + reason);
                    return;
                }
                // The card list may not exist yet, so rebinding and thumbnail queueing wait until
                // _order is set.
                if (_order != null)
                {
                    _order.Bind(CardRows(), _selected, OpenDeck, StartBlank, StartTemplate, CopyLast);
                    QueueThumbs();
                }
                // The presenter is republished at its current on-air index and slide, so changed
                // decks reach it without moving the slide.
                PublishPresenter(FormPresenterService.OnAirIndex, FormPresenterService.OnAirSlide, false);
                SimpleFileLogger.LogInfo("Worship deck cards updated " + reason);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not refresh the worship deck status.", ex);
            }
            finally
            {
                _refreshingDecks = false;
            }
        }

        private void OnDeckGenerated(object sender, WorshipDeckGeneratedEventArgs args)
        {
            // Deck-generated events are ignored while the planner is hidden or closed.
            if (IsDisposed || !Visible)
            {
                return;
            }
            // The event may come from another thread. The method re-posts itself to the UI thread,
            // where the disposed and visible checks run again.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => OnDeckGenerated(sender, args)));
                return;
            }
            RefreshDeckStatus("generated");
        }

        /// <summary>
        /// Watches only the chosen PowerPoint folders, so a changed PowerPoint or PDF
        /// rechecks the deck cards.
        /// </summary>
        private void ArmDeckFolderWatch()
        {
            if (_sample || IsDisposed)
            {
                return;
            }
            // The debounce timer is created once and reused by every later arm.
            EnsureDeckFolderTimer();

            // The four folder settings can overlap or be missing. AddDeckFolder drops blanks,
            // missing folders and duplicates.
            List<string> folders = new List<string>();
            AddDeckFolder(folders, PowerPointFolder(settings => settings.PathToAnnouncementsPowerPoints));
            AddDeckFolder(folders, PowerPointFolder(settings => settings.PathToPrayerRequestsPowerPoints));
            AddDeckFolder(folders, PowerPointFolder(settings => settings.PathToSermonPowerPoints));
            AddDeckFolder(folders, PowerPointFolder(settings => settings.PathToSermonNotes));
            // Folders are joined with "|", for example "A|B". If the joined list matches the last
            // arm and every folder got a watcher, nothing is rebuilt. If B failed last time, one
            // watcher is not two, so the method re-arms.
            string signature = string.Join("|", folders);
            if (string.Equals(signature, _watchedDeckFolders, StringComparison.OrdinalIgnoreCase) &&
                _deckFolderWatchers.Count == folders.Count)
            {
                return;
            }

            // Old watchers are disposed before new ones are made, so a folder is never watched
            // twice.
            StopDeckFolderWatch();
            _watchedDeckFolders = signature;
            foreach (string folder in folders)
            {
                try
                {
                    // Setting EnableRaisingEvents in the initializer starts events at once. The
                    // watcher covers name, size, write and creation changes in the top folder
                    // only.
                    FileSystemWatcher watcher = new FileSystemWatcher(folder)
                    {
                        NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.CreationTime,
                        Filter = "*.*",
                        IncludeSubdirectories = false,
                        EnableRaisingEvents = true
                    };
                    watcher.Changed += OnDeckFolderChanged;
                    watcher.Created += OnDeckFolderChanged;
                    watcher.Renamed += OnDeckFolderChanged;
                    watcher.Deleted += OnDeckFolderChanged;
                    _deckFolderWatchers.Add(watcher);
                    SimpleFileLogger.LogInfo("Worship deck folder watched " + folder);
                }
                catch (Exception ex) when (ex is ArgumentException || ex is IOException)
                {
                    SimpleFileLogger.LogWarning("A worship deck folder could not be watched. " + ex.Message, null);
                }
            }
        }

        private static void AddDeckFolder(List<string> folders, string folder)
        {
            // Null, blank and nonexistent folders are dropped before any path work.
            string trimmed = (folder ?? string.Empty).Trim();
            if (trimmed.Length == 0 || !Directory.Exists(trimmed))
            {
                return;
            }
            try
            {
                // GetFullPath turns the setting into one absolute form so duplicates compare
                // equal; a malformed path is skipped instead of thrown.
                trimmed = Path.GetFullPath(trimmed);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                return;
            }
            // The duplicate check ignores case. If the sermon decks and the sermon notes share a
            // folder, it gets a single watcher.
            foreach (string existing in folders)
            {
                if (string.Equals(existing, trimmed, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }
            folders.Add(trimmed);
        }

        private void EnsureDeckFolderTimer()
        {
            if (_deckFolderTimer != null)
            {
                return;
            }
            // The timer is one-shot in effect: each tick stops it first, so a burst of file events
            // produces a single refresh about 600 ms after the last one.
            _deckFolderTimer = new System.Windows.Forms.Timer { Interval = 600 };
            _deckFolderTimer.Tick += delegate {
                _deckFolderTimer?.Stop();
                RefreshDeckStatus("watch");
            };
        }

        private void OnDeckFolderChanged(object sender, FileSystemEventArgs args)
        {
            // Names starting with "~$" are skipped; Office creates these owner files while a
            // document is open.
            string fileName = Path.GetFileName(args.FullPath ?? string.Empty);
            if (fileName.StartsWith("~$", StringComparison.Ordinal))
            {
                return;
            }
            // Only .pptx, .ppt and .pdf changes restart the timer, so other files in the folder
            // cause no rechecks.
            string extension = Path.GetExtension(fileName);
            if (!extension.Equals(".pptx", StringComparison.OrdinalIgnoreCase) &&
                !extension.Equals(".ppt", StringComparison.OrdinalIgnoreCase) &&
                !extension.Equals(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            try
            {
                // Watcher events arrive off the UI thread, so the timer is restarted through
                // BeginInvoke. Stop then Start resets the countdown: events at 0, 200 and 500 ms
                // give one tick near 1100 ms.
                BeginInvoke(new Action(() => {
                    if (IsDisposed || _deckFolderTimer == null)
                    {
                        return;
                    }
                    _deckFolderTimer.Stop();
                    _deckFolderTimer.Start();
                }));
            }
            catch (InvalidOperationException)
            {
                // The form closed between the watcher event and the requested UI work.
            }
        }

        private void StopDeckFolderWatch()
        {
            // Clearing the stored folder list makes the next ArmDeckFolderWatch rebuild even for
            // the same folders.
            _deckFolderTimer?.Stop();
            foreach (FileSystemWatcher watcher in _deckFolderWatchers)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
            }
            _deckFolderWatchers.Clear();
            _watchedDeckFolders = string.Empty;
        }

        private string DeckSignature()
        {
            // The signature joins nine stamps: the PowerPoint, PDF and show file for each of three
            // decks. A missing file contributes an empty piece, so a file appearing or vanishing
            // also changes the signature.
            return FileStamp(_sermonPptx) + "|" + FileStamp(_prayerPptx) + "|" + FileStamp(_announcePptx) + "|" +
                   FileStamp(_sermonPdf) + "|" + FileStamp(_prayerPdf) + "|" + FileStamp(_announcePdf) + "|" +
                   FileStamp(_sermonDeck.Show) + "|" + FileStamp(_prayerDeck.Show) + "|" + FileStamp(_announceDeck.Show);
        }

        private static string FileStamp(string path)
        {
            string trimmed = (path ?? string.Empty).Trim();
            if (trimmed.Length == 0 || !File.Exists(trimmed))
            {
                return string.Empty;
            }
            // A stamp is the path, "@" and the UTC write time in ticks, for example "a.pptx@100".
            // Saving the file changes the ticks and therefore the stamp; UTC keeps clock changes
            // from altering it.
            return trimmed + "@" + File.GetLastWriteTimeUtc(trimmed).Ticks.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Adds the hymnal card tools: the path, the template, the alignment and the on/off switch.</summary>
        private void AddHymnalPlanTools(Panel more)
        {
            Label title = new Label
            {
                Name = "LabelHymnalPlanTitle",
                Text = Strings.Get("Hymnal_CardTitle"),
                Font = new Font("Segoe UI Semibold", 13f),
                ForeColor = Color.Black,
                BackColor = RockTheme.Page,
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleLeft
            };
            more.Controls.Add(title);

            _hymnalPlanPath = new TextBox
            {
                Name = "TextHymnalPlanPath",
                Font = new Font("Segoe UI", 12f),
                ForeColor = Color.Black,
                BackColor = Color.White,
                AccessibleName = Strings.Get("Hymnal_Path")
            };
            LorleVelToolTips.Set(_hymnalPlanPath, "Hymnal_Path_ToolTip", false);
            more.Controls.Add(_hymnalPlanPath);

            // The browse button is kept in a field so ShowHymnalPlan can repaint it when the cards
            // are switched on or off.
            RockPillButton browse = AddButton(
                more,
                "ButtonHymnalPlanBrowse",
                "Hymnal_Browse",
                "Hymnal_Browse_ToolTip",
                delegate {
                    BrowseHymnalPlan();
                },
                0, 0, 160, false);
            _hymnalPlanBrowse = browse;
            PaintHymnalBrowse(browse);

            // The template box accepts Enter and wraps, so a template can span several lines.
            _hymnalPlanTemplate = new TextBox
            {
                Name = "TextHymnalPlanTemplate",
                Font = new Font("Segoe UI", 12f),
                ForeColor = Color.Black,
                BackColor = Color.White,
                AccessibleName = Strings.Get("Hymnal_Template"),
                Multiline = true,
                AcceptsReturn = true,
                WordWrap = true,
                ScrollBars = ScrollBars.None
            };
            LorleVelToolTips.Set(_hymnalPlanTemplate, "Hymnal_Template_ToolTip", false);
            more.Controls.Add(_hymnalPlanTemplate);

            Label alignLabel = new Label
            {
                Name = "LabelHymnalPlanAlign",
                Text = Strings.Get("Hymnal_Align"),
                Font = new Font("Segoe UI Semibold", 12f),
                ForeColor = Color.Black,
                BackColor = RockTheme.Page,
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleLeft
            };
            more.Controls.Add(alignLabel);

            _hymnalPlanAlign = new ComboBox
            {
                Name = "ComboHymnalPlanAlign",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 12f),
                ForeColor = Color.Black,
                BackColor = Color.White,
                AccessibleName = Strings.Get("Hymnal_Align")
            };
            HymnalCardEditor.FillAlign(_hymnalPlanAlign);
            LorleVelToolTips.Set(_hymnalPlanAlign, "Hymnal_Align_ToolTip", false);
            more.Controls.Add(_hymnalPlanAlign);

            RockPillButton save = AddButton(
                more,
                "ButtonHymnalPlanSave",
                "Hymnal_Save",
                "Hymnal_Save_ToolTip",
                delegate {
                    SaveHymnalPlan();
                },
                0, 0, 180, false);
            PaintSave(save);

            // This button does not clear anything itself. It flips _hymnalCardsOn and saves, and
            // ShowHymnalPlan repaints it for the new state.
            RockPillButton power = AddButton(
                more,
                "ButtonHymnalPlanClear",
                "Hymnal_Clear",
                "Hymnal_Clear_ToolTip",
                delegate {
                    ToggleHymnalPlan();
                },
                0, 0, 200, false);
            _hymnalPlanPower = power;
            PaintDanger(power);

            _hymnalPlanStatus = new Label
            {
                Name = "LabelHymnalPlanStatus",
                Font = new Font("Segoe UI", 12f),
                ForeColor = Color.Black,
                BackColor = RockTheme.Page,
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleLeft
            };
            more.Controls.Add(_hymnalPlanStatus);

            // Saves made by any hymnal editor raise Changed, which reloads the stored settings
            // into these tools. The same load fills them when they are first built.
            HymnalCardEditor.Changed += OnHymnalPlanChanged;
            ShowHymnalPlan(HymnalCardSettings.Load(null));
        }

        private void OnHymnalPlanChanged()
        {
            if (IsDisposed)
            {
                return;
            }
            // Changed may fire off the UI thread, so the handler re-posts itself before touching
            // controls.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(OnHymnalPlanChanged));
                return;
            }
            ShowHymnalPlan(HymnalCardSettings.Load(null));
        }

        private void ShowHymnalPlan(HymnalCardSettings settings)
        {
            if (_hymnalPlanPath != null)
            {
                _hymnalPlanPath.Text = settings.Path;
            }
            if (_hymnalPlanTemplate != null)
            {
                _hymnalPlanTemplate.Text = HymnalCardEditor.ForBox(settings.Template);
            }
            HymnalCardEditor.SelectAlign(_hymnalPlanAlign, settings.Align);
            // The loaded settings decide _hymnalCardsOn, which Browse, Save and Toggle then read.
            _hymnalCardsOn = settings.CardsOn;
            HymnalCardEditor.PaintPath(_hymnalPlanPath, settings.CardsOn);
            HymnalCardEditor.PaintBrowse(_hymnalPlanBrowse, settings.CardsOn);
            HymnalCardEditor.PaintPower(_hymnalPlanPower, settings.CardsOn);
            if (_hymnalPlanStatus != null)
            {
                _hymnalPlanStatus.Text = HymnalCardEditor.Status(settings);
            }
            // The layout is redone only after the window has been fitted, not while ArrangeShell
            // is already running, and only when the extra panel is showing.
            if (_fittedWindow && !_arrangingShell && _more != null && _more.Visible)
            {
                ArrangeShell();
            }
        }

        private void BrowseHymnalPlan()
        {
            // Browsing does nothing while hymnal cards are off, matching the browse button painted
            // for that state.
            if (!_hymnalCardsOn)
            {
                return;
            }
            string picked;
            if (!HymnalCardEditor.TryPick(this, _hymnalPlanPath?.Text, out picked))
            {
                return;
            }
            if (_hymnalPlanPath != null)
            {
                _hymnalPlanPath.Text = picked;
            }
            // A picked path is saved at once; no separate Save press is needed.
            SaveHymnalPlan();
        }

        private void SaveHymnalPlan()
        {
            // Commit returns the settings as stored, and those are shown, not the raw control
            // values.
            HymnalCardSettings saved = HymnalCardEditor.Commit(
                _hymnalPlanPath?.Text,
                _hymnalPlanTemplate?.Text,
                HymnalCardEditor.ReadAlign(_hymnalPlanAlign),
                _hymnalCardsOn,
                null);
            ShowHymnalPlan(saved);
            // The editor warns about the saved settings only when cards are on.
            if (_hymnalCardsOn)
            {
                HymnalCardEditor.Warn(this, saved);
            }
        }

        private void ToggleHymnalPlan()
        {
            // The flag flips before saving so Commit stores the new on/off state.
            _hymnalCardsOn = !_hymnalCardsOn;
            SaveHymnalPlan();
        }

        /// <summary>Paints the hymnal browse button blue.</summary>
        private static void PaintHymnalBrowse(RockPillButton button)
        {
            button.IsPrimary = false;
            button.IsLight = false;
            button.IsDanger = false;
            button.ForeColor = Color.White;
            button.SetChromeFace(Color.FromArgb(29, 78, 216));
        }
    }
}
