/*
 * Shows a window that lists logged slide rows for one chosen service date and saves that same list
 * as CSV or PDF. A single shared instance is reused through Open, and the FormClosed handler
 * clears it so the next call builds a fresh one. The constructor builds the grid's columns before
 * any rows are written, because ShowRows fills cells by position. The _loading and _sample flags
 * stop the date picker's ValueChanged from reloading during setup and in sample mode. Both exports
 * write the _rows list, so a saved file matches what the grid shows.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Modeless window listing the ProPresenter slides that were shown during a live
    /// stream, one service date at a time.
    /// </summary>
    public partial class FormProPresenterSlideLog : Form
    {
        /// <summary>
        /// The one shared window; it is null until the first Open and again after that window
        /// closes.
        /// </summary>
        private static FormProPresenterSlideLog? _open;

        /// <summary>
        /// Set only by PrepareSample; while true, neither Load nor a date change reads the
        /// database.
        /// </summary>
        private bool _sample;

        public FormProPresenterSlideLog()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            BuildGrid();
            // _loading is still true here, so this change to the picker does not trigger Reload;
            // the first load happens in the Load event instead.
            DateTimePickerServiceDate.Value = DateTime.Today;
            _loading = false;
        }

        public static void Open(Form? owner)
        {
            // Falls back to the main window when no usable owner is given, for example when the
            // caller's form is already disposed.
            Form parent = owner != null && !owner.IsDisposed ? owner : PrineZoMain.Instance;
            if (_open == null || _open.IsDisposed)
            {
                _open = new FormProPresenterSlideLog();
                _open.FormClosed += (_, _) => _open = null;
            }
            OwnedDialog.ShowOwnedInFront(parent, _open);
        }

        /// <summary>
        /// Switches into sample mode with several slides from one service.
        /// Database-free, used only to preview the page.
        /// </summary>
        public void PrepareSample()
        {
            _sample = true;
            // Raised so that setting the picker below does not start a reload, then cleared once
            // the sample rows are shown.
            _loading = true;
            DateTime day = new DateTime(2026, 10, 11);
            DateTimePickerServiceDate.Value = day;
            _rows = new System.Collections.Generic.List<ProPresenterSlideLogRow>
            {
                Sample(1, day, 10, 2, "Opening", 0, "Welcome"),
                Sample(2, day, 10, 8, "Holy Forever", 2, "Chorus"),
                Sample(3, day, 10, 41, "Sermon", 4, "Point 1")
            };
            ShowRows();
            _loading = false;
        }

        private static ProPresenterSlideLogRow Sample(int id, DateTime day, int hour,
                                                      int minute, string presentation,
                                                      int index, string label)
        {
            // ShownAt combines the day's date with the given hour and minute, with seconds at
            // zero: for example hour 10 and minute 8 on the sample day give 10:08:00 on that day.
            return new ProPresenterSlideLogRow
            {
                Id = id,
                ShownAt = new DateTime(day.Year, day.Month, day.Day, hour, minute, 0),
                ServiceDate = day,
                Presentation = presentation,
                SlideIndex = index,
                SlideLabel = label
            };
        }

        /// <summary>
        /// Sets up the grid's columns. The designer leaves the grid empty, so the
        /// columns are added after start-up, in the same order the grid displays them.
        /// </summary>
        private void BuildGrid()
        {
            _timeColumn.Name = "ColumnTime";
            _timeColumn.HeaderText = Strings.ProPresenterSlideLog_ColumnTime;
            _timeColumn.FillWeight = 22F;

            _presentationColumn.Name = "ColumnPresentation";
            _presentationColumn.HeaderText = Strings.ProPresenterSlideLog_ColumnPresentation;
            _presentationColumn.FillWeight = 26F;

            _slideColumn.Name = "ColumnSlide";
            _slideColumn.HeaderText = Strings.ProPresenterSlideLog_ColumnSlide;
            _slideColumn.FillWeight = 12F;

            _labelColumn.Name = "ColumnLabel";
            _labelColumn.HeaderText = Strings.ProPresenterSlideLog_ColumnLabel;
            _labelColumn.FillWeight = 22F;

            _dateColumn.Name = "ColumnServiceDate";
            _dateColumn.HeaderText = Strings.ProPresenterSlideLog_ColumnServiceDate;
            _dateColumn.FillWeight = 18F;

            // The fill weights add up to 100, so in Fill mode each column takes that percentage of
            // the width; for example, the presentation column gets 26 of every 100 pixels.
            GridLog.AutoGenerateColumns = false;
            GridLog.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // The order these columns are added sets the cell indexes 0 to 4 that ShowRows writes
            // to.
            GridLog.Columns.Add(_timeColumn);
            GridLog.Columns.Add(_presentationColumn);
            GridLog.Columns.Add(_slideColumn);
            GridLog.Columns.Add(_labelColumn);
            GridLog.Columns.Add(_dateColumn);
            GridLog.RowTemplate.Height = 32;
            GridLog.Font = new System.Drawing.Font("Segoe UI", 12F);
            GridLog.ColumnHeadersDefaultCellStyle.Font =
                new System.Drawing.Font("Segoe UI Semibold", 12F);
        }

        private void FormProPresenterSlideLog_Load(object? sender, EventArgs? e)
        {
            // The sample data is already in the grid.
            if (_sample) return;
            Reload();
        }

        private void DateTimePickerServiceDate_ValueChanged(object? sender, EventArgs? e)
        {
            if (_loading || _sample) return;
            Reload();
        }

        /// <summary>Fetches the rows for the selected service date and fills the grid.</summary>
        private void Reload()
        {
            // .Date drops the time part of the picker's value, so the query uses the calendar day
            // alone.
            _rows = PrineZoDatabase.Instance.ListProPresenterSlideLog(
                DateTimePickerServiceDate.Value.Date);
            ShowRows();
        }

        /// <summary>
        /// Writes <see cref="_rows"/> into the grid and shows the empty notice when
        /// there are none.
        /// </summary>
        private void ShowRows()
        {
            // Clearing first keeps rows from an earlier date from staying in the grid alongside
            // the new ones.
            GridLog.Rows.Clear();
            foreach (ProPresenterSlideLogRow row in _rows)
            {
                int index = GridLog.Rows.Add();
                DataGridViewRow target = GridLog.Rows[index];
                // "g" gives the short date and short time in the user's culture, and "d" below
                // gives the short date only.
                target.Cells[0].Value = row.ShownAt.ToString("g", CultureInfo.CurrentCulture);
                target.Cells[1].Value = row.Presentation;
                target.Cells[2].Value = ProPresenterSlideLog.IndexText(row.SlideIndex);
                target.Cells[3].Value = row.SlideLabel;
                target.Cells[4].Value = row.ServiceDate.ToString("d", CultureInfo.CurrentCulture);
            }
            // The empty notice is shown only when there are no rows; the grid itself stays
            // visible.
            LabelEmpty.Visible = _rows.Count == 0;
        }

        /// <summary>
        /// Uses the same strings as the grid's column headers, so the exported column names match
        /// the screen.
        /// </summary>
        private ProPresenterSlideLogHeaders Headers()
        {
            return new ProPresenterSlideLogHeaders
            {
                Time = Strings.ProPresenterSlideLog_ColumnTime,
                Presentation = Strings.ProPresenterSlideLog_ColumnPresentation,
                Slide = Strings.ProPresenterSlideLog_ColumnSlide,
                Label = Strings.ProPresenterSlideLog_ColumnLabel,
                ServiceDate = Strings.ProPresenterSlideLog_ColumnServiceDate
            };
        }

        private void ButtonCsv_Click(object? sender, EventArgs? e)
        {
            DateTime day = DateTimePickerServiceDate.Value.Date;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = Strings.ProPresenterSlideLog_CsvFilter;
                // The invariant culture keeps the suggested name the same in every locale, for
                // example propresenter-slide-log-2026-10-11.csv.
                dialog.FileName = "propresenter-slide-log-" +
                    day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".csv";
                dialog.OverwritePrompt = true;
                // If the user cancels or leaves a blank name, nothing is written and no message is
                // shown.
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK ||
                    string.IsNullOrWhiteSpace(dialog.FileName))
                {
                    return;
                }
                try
                {
                    // UTF8Encoding(true) writes a byte order mark at the start of the file.
                    File.WriteAllText(dialog.FileName,
                        ProPresenterSlideLogExport.Csv(_rows, Headers()),
                        new System.Text.UTF8Encoding(true));
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("ProPresenter slide log CSV was not saved.", ex);
                    OwnedDialog.ShowMessage(this, Strings.ProPresenterSlideLog_SaveFailed,
                        Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void ButtonPdf_Click(object? sender, EventArgs? e)
        {
            DateTime day = DateTimePickerServiceDate.Value.Date;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = Strings.ProPresenterSlideLog_PdfFilter;
                dialog.FileName = "propresenter-slide-log-" +
                    day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".pdf";
                dialog.OverwritePrompt = true;
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK ||
                    string.IsNullOrWhiteSpace(dialog.FileName))
                {
                    return;
                }
                try
                {
                    // The day and the empty-list text are passed along with the rows, so the PDF
                    // gets them even when _rows is empty.
                    ProPresenterSlideLogExport.WritePdf(dialog.FileName, day, _rows,
                        Headers(), Strings.ProPresenterSlideLog_PdfTitle,
                        Strings.ProPresenterSlideLog_Empty);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("ProPresenter slide log PDF was not saved.", ex);
                    OwnedDialog.ShowMessage(this, Strings.ProPresenterSlideLog_SaveFailed,
                        Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void ButtonHelp_Click(object? sender, EventArgs? e)
        {
            FormGeneralHelp.Show(this, Strings.ProPresenterSlideLog_Form_Text,
                Strings.ProPresenterSlideLog_Help, "Live Stream");
        }

        private void ButtonClose_Click(object? sender, EventArgs? e)
        {
            // Closing raises FormClosed, which clears the shared instance used by Open.
            Close();
        }
    }
}
