using PrineZo.UI;
using System.Globalization;

namespace PrineZo
{
    /// <summary>
    /// Lists the recent notes in a Granola folder and reads the one the volunteer picks,
    /// with its transcript when asked. A note already filed is not read again.
    /// </summary>
    public partial class FormGranolaImport : Form
    {
        public FormGranolaImport()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            Shown += FormGranolaImport_Shown;
        }

        /// <summary>Builds the form filled with sample rows, for checking the screen without calling Granola.</summary>
        public static FormGranolaImport OpenForScreenCheck()
        {
            FormGranolaImport form = new FormGranolaImport();
            form.LabelProgress.Text = Strings.ClerkGranola_ProgressList;

            // Ids are invented and nothing reaches Granola's API: this is a screenshot page,
            // not a fetch.
            form.ListNotes.Items.Add(new NoteRow(new GranolaNoteListItem
            { Id = "not_sample00000001", Title = "Board meeting", CreatedLocal = new DateTime(2026, 11, 16), Owner = "Clerk" }));
            form.ListNotes.Items.Add(new NoteRow(new GranolaNoteListItem
            { Id = "not_sample00000002", Title = "Planning meeting", CreatedLocal = new DateTime(2026, 11, 9), Owner = "Clerk" }));

            // Fitted the same way as the real list.
            form.FitNoteScroll();

            return form;
        }

        /// <summary>
        /// Takes the token, the folder and whether to ask for transcripts. The list itself is
        /// asked for once the form is shown; the values are held for the visit, never reread.
        /// </summary>
        public void Prepare(string apiKey, string folderName, bool includeTranscript)
        {
            _apiKey = apiKey ?? string.Empty;
            _folder = folderName ?? string.Empty;
            _includeTranscript = includeTranscript;
            _prepared = true;
        }

        /// <summary>
        /// Asks for the list once, when the form is shown after <see cref="Prepare"/> and the
        /// list is still empty.
        /// </summary>
        private async void FormGranolaImport_Shown(object? sender, EventArgs e)
        {
            // Shown can fire with no Prepare call, and the screen-check form already holds rows;
            // either way no call is made.
            if (!_prepared || ListNotes.Items.Count > 0)
            {
                return;
            }

            await LoadNotesAsync();
        }

        private async Task LoadNotesAsync()
        {
            _busy = true;
            ButtonUse.Enabled = false;
            LabelProgress.Text = Strings.Get("ClerkGranola_ProgressList");

            try
            {
                (GranolaCallKind kind, List<GranolaNoteListItem> items, bool noFolder) = await GranolaClient.ListRecentAsync(_apiKey, _folder);

                // The await can finish after the volunteer closed the form; touching its controls
                // then would throw.
                if(IsDisposed)
                {
                    return;
                }

                if(kind == GranolaCallKind.BadKey)
                {
                    LabelProgress.Text = Strings.Get("ClerkGranola_BadKeyImport");
                    return;
                }

                if(kind == GranolaCallKind.Incomplete)
                {
                    LabelProgress.Text = Strings.Get("ClerkGranola_PageFailed");
                    return;
                }

                // Any kind other than BadKey, Incomplete or Ok is reported as the service being
                // down.
                if(kind != GranolaCallKind.Ok)
                {
                    LabelProgress.Text = Strings.Get("ClerkGranola_Down");
                    return;
                }

                // A missing folder is told apart from an empty one so the volunteer knows which to
                // fix.
                if (noFolder)
                {
                    LabelProgress.Text = Strings.Get("ClerkGranola_NoFolder");
                    return;
                }

                if (items.Count == 0)
                {
                    LabelProgress.Text = Strings.Get("ClerkGranola_NoNotes");
                    return;
                }

                foreach (GranolaNoteListItem item in items)
                {
                    ListNotes.Items.Add(new NoteRow(item));
                }

                LabelProgress.Text = string.Empty;
                // The Use button is only re-enabled once rows exist; every early return above
                // leaves it off.
                ButtonUse.Enabled = true;
                FitNoteScroll();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Granola notes could not be listed.", ex);

                if(!IsDisposed)
                {
                    LabelProgress.Text = Strings.Get("ClerkGranola_Down");
                }
            }
            finally
            {
                // Cleared on every path, including the early returns, so a later Use press is
                // never locked out.
                _busy = false;
            }
        }

        /// <summary>
        /// Asks Granola for the whole note, with the transcript when <see cref="Prepare"/> said to.
        /// </summary>
        private async void ButtonUse_Click(object? sender, EventArgs e)
        {
            // Blocks a second press while the list or a note is still being fetched.
            if (_busy)
            {
                return;
            }

            if (!(ListNotes.SelectedItem is NoteRow row))
            {
                LabelProgress.Text = Strings.Get("ClerkGranola_NeedNote");
                return;
            }

            // The ledger reads before anything else spends an answer — a file kept once is
            // never kept again, so the second press says so instead of narrating a fetch.
            if (ClerkDocumentsDatabase.Instance.TryFindGranolaNote(row.Item.Id, out DateTime existing))
            {
                // Builds month/day/year by hand rather than from the culture's date pattern,
                // matching the list rows.
                LabelProgress.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("ClerkGranola_AlreadyFiled"), existing.Month.ToString() + "/" + existing.Day.ToString() + "/" + existing.Year.ToString());

                return;
            }

            // Set only after the ledger check, so a press that stops at "already filed" never
            // marks the form busy.
            _busy = true;
            ButtonUse.Enabled = false;
            LabelProgress.Text = Strings.Get("ClerkGranola_ProgressNote");

            try
            {
                (GranolaCallKind kind, GranolaFiledNote? note) = await GranolaClient.ReadNoteAsync(_apiKey, row.Item.Id, _includeTranscript);

                if(IsDisposed)
                {
                    return;
                }

                if(kind == GranolaCallKind.BadKey)
                {
                    LabelProgress.Text = Strings.Get("ClerkGranola_BadKeyImport");
                    // Each failure re-enables Use so the same row can be tried again without
                    // reopening the form.
                    ButtonUse.Enabled = true;
                    return;
                }

                if(kind == GranolaCallKind.Incomplete)
                {
                    LabelProgress.Text = Strings.Get("ClerkGranola_PageFailed");
                    ButtonUse.Enabled = true;
                    return;
                }

                // An Ok answer with no note is treated like an outage, so Chosen is never set to
                // null on success.
                if(kind != GranolaCallKind.Ok || note == null)
                {
                    LabelProgress.Text = Strings.Get("ClerkGranola_Down");
                    ButtonUse.Enabled = true;
                    return;
                }

                Chosen = note;
                // True only when a transcript was asked for; an empty transcript on a note fetched
                // without one is not flagged.
                TranscriptMissing = _includeTranscript && note.Transcript.Length == 0;

                // Chosen and TranscriptMissing are set before closing so the caller reads them
                // after ShowDialog returns OK.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A Granola note could not be read.", ex);

                if(!IsDisposed)
                {
                    LabelProgress.Text = Strings.Get("ClerkGranola_Down");
                    ButtonUse.Enabled = true;
                }
            }
            finally
            {
                _busy = false;
            }
        }

        /// <summary>
        /// Widens the list's horizontal extent to the widest row, so a long title can be
        /// scrolled into view.
        /// </summary>
        private void FitNoteScroll()
        {
            // Starts from the visible width so the extent never shrinks below the list itself.
            int widest = ListNotes.ClientSize.Width;

            foreach (object? row in ListNotes.Items)
            {
                // The 24 pixels of slack keep the last characters clear of the list's edge when
                // scrolled fully right.
                int width = TextRenderer.MeasureText(row.ToString() ?? string.Empty, ListNotes.Font).Width + 24;
                if (width > widest)
                {
                    widest = width;
                }
            }
            ListNotes.HorizontalExtent = widest;
        }

        /// <summary>
        /// One list row: the date, the title (or the id when untitled), then the owner when
        /// one is known.
        /// </summary>
        private sealed class NoteRow
        {
            public NoteRow(GranolaNoteListItem item)
            {
                Item = item;
            }

            public GranolaNoteListItem Item { get; }

            public override string ToString()
            {
                DateTime d = Item.CreatedLocal.Date;
                // Built as month/day/year whatever the culture; for 16 Nov 2026 this gives
                // "11/16/2026".
                string date = d.Month.ToString() + "/" + d.Day.ToString() + "/" + d.Year.ToString();
                // An untitled note shows its id so each row still reads as distinct.
                string title = Item.Title.Length == 0 ? Item.Id : Item.Title;
                string owner = Item.Owner.Length == 0 ? string.Empty : "   " + Item.Owner;

                return date + "   " + title + owner;
            }
        }
    }
}
