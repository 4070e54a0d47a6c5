/*
 * Shows a dialog where the user picks a date range and sees, for each person, how many times they
 * were present at worship in that range, and can print the same list as a PDF. The constructor
 * builds the layout, then calls LoadRows once so the list opens filled for the last 90 days.
 * LoadRows rebuilds _rows and the list view and stores the ordered range it used. PrintRows reads
 * only that stored state, so a printout matches the last Show and not dates edited since. When
 * sample is true, fixed rows replace the database query.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    public class FormWorshipRange : Form
    {
        /// <summary>
        /// When true, LoadRows fills _rows with built-in example rows and makes no database call.
        /// </summary>
        private readonly bool _sample;
        private readonly DateTimePicker _from = new DateTimePicker();
        private readonly DateTimePicker _to = new DateTimePicker();
        private readonly ListView _list = new ListView();
        /// <summary>
        /// Results of the most recent LoadRows, shared with PrintRows; cleared and refilled on
        /// every load.
        /// </summary>
        private readonly List<WorshipPresentTotal> _rows = new List<WorshipPresentTotal>();
        /// <summary>
        /// The range of the last load, earlier date first, with time of day removed; only PrintRows
        /// reads it.
        /// </summary>
        private DateTime _loadedFrom;
        private DateTime _loadedTo;

        public FormWorshipRange(bool sample)
        {
            PrineZo.UI.LorleVelToolTips.Set(_from, "WorshipRange_From_ToolTip", false);
            PrineZo.UI.LorleVelToolTips.Set(_to, "WorshipRange_To_ToolTip", false);
            PrineZo.UI.LorleVelToolTips.Set(_list, "WorshipRange_List_ToolTip", false);
            _sample = sample;
            Text = Strings.Get("WorshipRoll_RangeForm_Text");
            Name = "FormWorshipRange";
            ClientSize = new Size(860, 640);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            BackColor = PrineZo.UI.RockTheme.Page;
            Font = new Font("Segoe UI", 11F);
            TopMost = true;

            var titleBar = new PrineZo.UI.RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
            titleBar.Controls.Add(new Label {
                Text = Strings.Get("WorshipRoll_RangeForm_Text"),
                ForeColor = PrineZo.UI.RockTheme.HeaderText,
                Font = new Font("Segoe UI Semibold", 18F),
                AutoSize = false,
                Bounds = new Rectangle(20, 14, 700, 36),
                TextAlign = ContentAlignment.MiddleLeft,
            });
            var bottomBar = new PrineZo.UI.RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
            var helpButton = MakeButton("ButtonHelp", Strings.Get("WorshipRoll_Help"), "WorshipRoll_Help_ToolTip", (_, _) => this.ShowHelp());
            helpButton.IsDanger = true;
            helpButton.ForeColor = PrineZo.UI.RockTheme.Danger;
            helpButton.Bounds = new Rectangle(16, 12, 120, 48);
            var closeButton = MakeButton("ButtonClose", Strings.Get("WorshipRoll_Close"), "WorshipRoll_Close_ToolTip", (_, _) => Close());
            closeButton.Bounds = new Rectangle(700, 12, 140, 48);
            bottomBar.Controls.Add(helpButton);
            bottomBar.Controls.Add(closeButton);
            // Pressing Escape triggers the Close button.
            CancelButton = closeButton;

            var content = new Panel { Dock = DockStyle.Fill, BackColor = PrineZo.UI.RockTheme.Page };
            content.Controls.Add(new Label { Text = Strings.Get("WorshipRoll_RangeFrom"), Bounds = new Rectangle(16, 16, 80, 28) });
            _from.Format = DateTimePickerFormat.Short;
            _from.Bounds = new Rectangle(100, 12, 160, 32);
            content.Controls.Add(new Label { Text = Strings.Get("WorshipRoll_RangeTo"), Bounds = new Rectangle(280, 16, 60, 28) });
            _to.Format = DateTimePickerFormat.Short;
            _to.Bounds = new Rectangle(340, 12, 160, 32);
            // The default range runs from 90 days before today up to today, which is the range the
            // constructor's first load uses.
            _from.Value = DateTime.Today.AddDays(-90);
            _to.Value = DateTime.Today;
            content.Controls.Add(_from);
            content.Controls.Add(_to);

            var showButton = MakeButton("ButtonShowPresentCounts", Strings.Get("WorshipRoll_RangeShow"), "WorshipRoll_RangeShow_ToolTip", (_, _) => this.LoadRows());
            showButton.IsPrimary = true;
            showButton.Bounds = new Rectangle(520, 8, 220, 40);
            var printButton = MakeButton("ButtonPrintPresentCounts", Strings.Get("WorshipRoll_RangePrint"), "WorshipRoll_RangePrint_ToolTip", (_, _) => this.PrintRows());
            printButton.Bounds = new Rectangle(520, 56, 220, 40);
            content.Controls.Add(showButton);
            content.Controls.Add(printButton);

            _list.View = View.Details;
            _list.FullRowSelect = true;
            _list.HideSelection = false;
            _list.Bounds = new Rectangle(16, 108, 820, 380);
            _list.Columns.Add(Strings.Get("WorshipRoll_ColName"), 280);
            _list.Columns.Add(Strings.Gen_Pdf_Family, 280);
            _list.Columns.Add(Strings.Get("WorshipRoll_RangeColPresent"), 120);
            content.Controls.Add(_list);

            Controls.Add(content);
            Controls.Add(bottomBar);
            Controls.Add(titleBar);


            // Called after every control has been added to the form, so both calls are given the
            // finished control tree.
            PrineZo.UI.LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
            // Loads once at construction so the list is not empty when the dialog first appears.
            LoadRows();
        }

        private void LoadRows()
        {
            _rows.Clear();
            // Orders the two picker dates so a reversed choice still gives a valid range: From on
            // the 10th and To on the 3rd gives _loadedFrom on the 3rd and _loadedTo on the 10th.
            // This runs in sample mode too.
            _loadedFrom = _to.Value.Date < _from.Value.Date ? _to.Value.Date : _from.Value.Date;
            _loadedTo = _to.Value.Date < _from.Value.Date ? _from.Value.Date : _to.Value.Date;
            if (_sample)
            {
                _rows.Add(new WorshipPresentTotal { PersonId = 1, Name = "Helen Marlowe", FamilyName = "Marlowe", PresentCount = 4 });
                _rows.Add(new WorshipPresentTotal { PersonId = 2, Name = "James Marlowe", FamilyName = "Marlowe", PresentCount = 3 });
                _rows.Add(new WorshipPresentTotal { PersonId = 3, Name = "Miles Okonkwo", FamilyName = "Okonkwo", PresentCount = 2 });
                _rows.Add(new WorshipPresentTotal { PersonId = 4, Name = "Ruth Okonkwo", FamilyName = "Okonkwo", PresentCount = 1 });
            }
            else
            {
                // Recomputes the same ordered range as _loadedFrom and _loadedTo for the query, so
                // the rows and the stored dates always agree.
                DateTime from = _from.Value.Date;
                DateTime to = _to.Value.Date;
                if (to < from)
                {
                    DateTime swap = from;
                    from = to;
                    to = swap;
                }

                // Rows are appended in the order the database returns them, and the list view
                // shows them in that order.
                _rows.AddRange(PrineZoDatabase.Instance.LoadWorshipPresentTotals(from, to));
            }

            _list.Items.Clear();
            foreach (WorshipPresentTotal row in _rows)
            {
                var item = new ListViewItem(row.Name);
                // A blank or whitespace-only family name shows placeholder text in the family
                // column instead of an empty cell.
                item.SubItems.Add(string.IsNullOrWhiteSpace(row.FamilyName) ? Strings.Get("WorshipRoll_NoFamily") : row.FamilyName);
                // The count is formatted with the current culture, matching the user's locale.
                item.SubItems.Add(row.PresentCount.ToString(System.Globalization.CultureInfo.CurrentCulture));
                _list.Items.Add(item);
            }
            // The placeholder row is added only to the list view and never to _rows, so PrintRows
            // still sees zero rows.
            if (_rows.Count == 0)
            {
                _list.Items.Add(new ListViewItem(Strings.Get("WorshipRoll_RangeEmpty")));
            }
        }

        private void PrintRows()
        {
            // Tests _rows instead of the list view, so the "empty" placeholder row never leads to
            // an empty PDF. The user gets a message instead.
            if (_rows.Count == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("WorshipRoll_RangeEmpty"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The dates and _rows both come from the last load, with the range in order.
            byte[] pdf = WorshipRollReports.BuildRangePdf(_loadedFrom, _loadedTo, _rows);
            // Passes the PDF bytes, the dialog title and a suggested file name; what happens with
            // the document from here is decided by Offer.
            SundaySchoolPrint.Offer(this, pdf, Text, "worship-present-counts.pdf");
        }

        private void ShowHelp()
        {
            PrineZo.HelpForms.FormGeneralHelp.Show(this, Text, Strings.Get("WorshipRoll_RangeHelp"), "Attendance", null, null);
        }

        /// <summary>
        /// Gives every button the same light pill style, header colour, font and tooltip, and wires
        /// its click handler. Callers set Bounds and any primary or danger variant after the call.
        /// </summary>
        private static PrineZo.UI.RockPillButton MakeButton(string name, string text, string toolTipKey, EventHandler click)
        {
            var button = new PrineZo.UI.RockPillButton
            {
                Name = name,
                Text = text,
                CenterText = true,
                IsLight = true,
                ForeColor = PrineZo.UI.RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 12F),
            };
            PrineZo.UI.LorleVelToolTips.Set(button, toolTipKey, false);
            button.Click += click;
            return button;
        }
    }
}
