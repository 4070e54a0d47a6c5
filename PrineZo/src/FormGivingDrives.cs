/*
 * Lists giving drives, edits the selected one, and lets staff add or cancel a person's pledge
 * toward it. Nothing is loaded in the constructor: the first time the form becomes visible, Reload
 * fetches the drives and funds and restores the list selection, then LoadSelected, ShowCampaign
 * and ShowFulfillment draw the drive, its commitments and its totals. The fields _editing,
 * _campaigns and _commitments hold that state, and the _loading flag stops list-selection events
 * while controls are being filled in code. The New, Save, Pledge and Cancel Pledge handlers check
 * RequireUpdate first, validate through PledgeRules, save through PledgeDatabase, and then refresh
 * the form.
 */
using PrineZo.CustomControls;
using PrineZo.UI;
using PrineZo.Security;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Give to a drive: continuing gifts toward one goal, sharing the giving-by-fund permissions.
    /// </summary>
    public partial class FormGivingDrives : Form
    {
        /// <summary>
        /// The drive on screen, which is also the object inside _campaigns when it came from the
        /// list; the code treats a CampaignId of zero or less as not yet saved.
        /// </summary>
        private PledgeCampaignModel _editing;
        /// <summary>
        /// True while controls are being set in code, so ListBoxCampaigns_SelectedIndexChanged
        /// ignores the selection changes this causes.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// Read once in the constructor from the "Offering" update right; it is not checked again
        /// while the form is open.
        /// </summary>
        private bool _canUpdate;

        // Person choice picked in the name control for the member pledge being added by staff.
        private readonly PersonNameContactControl _person = new PersonNameContactControl();

        /// <summary>
        /// Same order as ListBoxCampaigns.Items, so a list index is also an index into this list.
        /// </summary>
        private List<PledgeCampaignModel> _campaigns = new List<PledgeCampaignModel>();
        /// <summary>
        /// Commitments of the drive on screen; always empty for an unsaved drive.
        /// </summary>
        private List<PledgeCommitmentModel> _commitments = new List<PledgeCommitmentModel>();

        public FormGivingDrives()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // Places the person picker's name fields in PanelBody; ButtonPledge_Click later reads
            // its PersonId.
            _person.PlaceNamesOnly(PanelBody, 16, 600, 520);
            LorleVelToolTips.Set(_person, "GivingDrives_PersonPicker_ToolTip", false);

            // Frequencies and grid columns must exist before any drive is shown, because
            // ShowFulfillment adds rows by column position.
            FillFrequencies();
            BuildGrid();

            _canUpdate = UserContext.CanUpdate("Offering");
            ApplyPermissions();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Loads only on the first show, when nothing has been listed or edited. A load failure
            // is logged and the form stays empty, with no message to the user.
            if (Visible && _campaigns.Count == 0 && _editing == null)
            {
                try
                {
                    Reload();
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Giving drives could not load.", ex);
                }
            }
        }

        /// <summary>
        /// Each item holds a fixed code, which is passed to PledgeRules, and a localized label,
        /// which the combo box shows through ToString; index 0, Once, is the default.
        /// </summary>
        private void FillFrequencies()
        {
            ComboBoxFrequency.Items.Clear();
            ComboBoxFrequency.Items.Add(new FrequencyChoice("Once", Strings.Get("GivingDrives_FreqOnce")));
            ComboBoxFrequency.Items.Add(new FrequencyChoice("Weekly", Strings.Get("GivingDrives_FreqWeekly")));
            ComboBoxFrequency.Items.Add(new FrequencyChoice("Biweekly", Strings.Get("GivingDrives_FreqBiweekly")));
            ComboBoxFrequency.Items.Add(new FrequencyChoice("Monthly", Strings.Get("GivingDrives_FreqMonthly")));
            ComboBoxFrequency.Items.Add(new FrequencyChoice("Semiannual", Strings.Get("GivingDrives_FreqSemiannual")));
            ComboBoxFrequency.SelectedIndex = 0;
        }

        /// <summary>
        /// Columns are built by hand and cleared first. Their order must match the argument order
        /// of GridPledges.Rows.Add in ShowFulfillment.
        /// </summary>
        private void BuildGrid()
        {
            GridPledges.AutoGenerateColumns = false;
            GridPledges.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            GridPledges.Font = new Font("Segoe UI", 13f);
            GridPledges.RowTemplate.Height = 34;
            GridPledges.Columns.Clear();

            // Kept hidden so ButtonCancelPledge_Click can read the selected row's CommitmentId by
            // column name.
            GridPledges.Columns.Add(Hidden("CommitmentId"));
            GridPledges.Columns.Add(Hidden("PersonId"));
            GridPledges.Columns.Add(TextColumn("Person", Strings.Get("GivingDrives_ColumnPerson"), 24f));
            GridPledges.Columns.Add(TextColumn("Frequency", Strings.Get("GivingDrives_ColumnFrequency"), 16f));
            GridPledges.Columns.Add(Money("Amount", Strings.Get("GivingDrives_ColumnAmount")));
            GridPledges.Columns.Add(Money("Pledged", Strings.Get("GivingDrives_ColumnPledged")));
            GridPledges.Columns.Add(Money("Given", Strings.Get("GivingDrives_ColumnGiven")));
            GridPledges.Columns.Add(TextColumn("Status", Strings.Get("GivingDrives_ColumnStatus"), 14f));
        }

        /// <summary>
        /// A column that only holds a value for code to read.
        /// </summary>
        private static DataGridViewTextBoxColumn Hidden(string name)
        {
            var column = new DataGridViewTextBoxColumn
            {
                Name = name
            };
            column.Visible = false;
            return column;
        }

        /// <summary>
        /// Fill weights share the grid width: Person 24, Frequency 16, the three money columns 14
        /// each and Status 14 add up to 96, so Person gets 24/96, a quarter of the width.
        /// </summary>
        private static DataGridViewTextBoxColumn TextColumn(string name, string header, float weight)
        {
            var column = new DataGridViewTextBoxColumn
            {
                Name = name,
                HeaderText = header,
                FillWeight = weight,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            return column;
        }

        private static DataGridViewTextBoxColumn Money(string name, string header)
        {
            DataGridViewTextBoxColumn column = TextColumn(name, header, 14f);
            // C2 shows current-culture currency with two decimals, such as 1,250.00 with the
            // culture's symbol.
            column.DefaultCellStyle.Format = "C2";
            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            return column;
        }

        /// <summary>
        /// Rebuilds the drive list and fund box, restores the selection by CampaignId, and then
        /// draws the selected drive once _loading is cleared.
        /// </summary>
        private void Reload()
        {
            _loading = true;
            try
            {
                // Keep the drive that was being shown across the refresh.
                int keepSelected = _editing != null ? _editing.CampaignId : 0;
                _campaigns = PledgeDatabase.Instance.ListCampaigns();
                FillFunds();

                ListBoxCampaigns.Items.Clear();
                int restore = -1;
                for (int i = 0; i < _campaigns.Count; i++)
                {
                    PledgeCampaignModel campaign = _campaigns[i];
                    // List text is the name, two spaces, then the start date in the current
                    // culture's short date format.
                    ListBoxCampaigns.Items.Add(campaign.Name + "  " + campaign.StartDate.ToString("d", CultureInfo.CurrentCulture));
                    if (campaign.CampaignId == keepSelected)
                    {
                        restore = i;
                    }
                }

                // A SelectedIndex set here fires SelectedIndexChanged, but _loading makes the
                // handler return. If the edited drive is saved but no longer listed, neither
                // branch runs and the fields keep what they showed.
                if (restore >= 0)
                {
                    ListBoxCampaigns.SelectedIndex = restore;
                }
                else if (_editing == null || _editing.CampaignId == 0)
                {
                    // Nothing selected and nothing waiting to be added, so open on a blank drive page.
                    ShowCampaign(_editing ?? Blank());
                }
            }
            finally
            {
                _loading = false;
            }

            // It was still loading while the first pick fired, so nothing had shown yet. The
            // selection itself never changes, so nothing else would draw this drive otherwise.
            if (ListBoxCampaigns.SelectedIndex >= 0)
            {
                LoadSelected();
            }
        }

        /// <summary>
        /// Rebuilds the fund box while keeping a choice. It keeps the selected fund if there is
        /// one, otherwise the edited drive's FundId. If that fund is gone, it falls back to the
        /// first fund, and it selects nothing when no funds exist.
        /// </summary>
        private void FillFunds()
        {
            int keep = ComboBoxFund.SelectedItem is OfferingDatabase.OfferingFund picked
                ? picked.FundId
                : (_editing?.FundId ?? 0);

            ComboBoxFund.Items.Clear();
            foreach (OfferingDatabase.OfferingFund fund in OfferingDatabase.Instance.GetFunds(false))
            {
                ComboBoxFund.Items.Add(fund);
            }

            for (int i = 0; i < ComboBoxFund.Items.Count; i++)
            {
                if (ComboBoxFund.Items[i] is OfferingDatabase.OfferingFund fund && fund.FundId == keep)
                {
                    ComboBoxFund.SelectedIndex = i;
                    return;
                }
            }

            if (ComboBoxFund.Items.Count > 0)
            {
                ComboBoxFund.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Selections made by Reload and ShowCampaign are drawn by their own code instead.
        /// </summary>
        private void ListBoxCampaigns_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_loading)
            {
                return;
            }

            LoadSelected();
        }

        private void LoadSelected()
        {
            // This is -1 after ClearSelected, and the bounds check also covers a list that is out
            // of step with _campaigns.
            int index = ListBoxCampaigns.SelectedIndex;
            if (index < 0 || index >= _campaigns.Count)
            {
                return;
            }

            ShowCampaign(_campaigns[index]);
        }

        private void ShowCampaign(PledgeCampaignModel campaign)
        {
            // Set before FillFunds runs, because FillFunds falls back to _editing.FundId.
            _editing = campaign;
            _loading = true;
            try
            {
                TextBoxName.Text = campaign.Name;
                TextBoxGoal.Text = campaign.GoalAmount.HasValue ? campaign.GoalAmount.Value.ToString("0.00", CultureInfo.CurrentCulture) : string.Empty;
                // DateTimePicker rejects values below its MinDate, so an unset date is shown as
                // today.
                DateTimePickerStart.Value = campaign.StartDate == default(DateTime) ? DateTime.Today : campaign.StartDate;
                DateTimePickerEnd.Value = campaign.EndDate == default(DateTime) ? DateTime.Today : campaign.EndDate;
                TogglePublished.Checked = campaign.Published;
                ToggleProgress.Checked = campaign.ShowProgress;

                // Runs after the flag is set so the fund box can fall back to this drive's fund.
                // The previous pick is cleared first so the drive's own fund is shown.
                ComboBoxFund.SelectedIndex = -1;
                FillFunds();
                DateTimePickerStartsOn.Value = DefaultPledgeStart(campaign);
            }
            finally
            {
                _loading = false;
            }

            // Commitments load after _loading is cleared; a drive with no id gets an empty list
            // without a database call.
            _commitments = campaign.CampaignId > 0 ? PledgeDatabase.Instance.ListCommitments(campaign.CampaignId) : new List<PledgeCommitmentModel>();
            ShowFulfillment();
        }

        private void ShowFulfillment()
        {
            // ShowFulfillment reads the live fields through ReadCampaign, so the totals reflect
            // unsaved edits and those edits are written into _editing.
            PledgeCampaignModel campaign = ReadCampaign();
            // Gifts are fetched only for a saved drive whose end date is not before its start;
            // otherwise no slices are passed, so given amounts come from none.
            List<PledgeGiftSlice> slices = campaign.CampaignId > 0 && campaign.EndDate.Date >= campaign.StartDate.Date
                ? PledgeRules.Slices(OfferingDatabase.Instance.GetGiftsForDateRange(campaign.StartDate, campaign.EndDate))
                : new List<PledgeGiftSlice>();

            PledgeCampaignTotals totals = PledgeRules.Summarize(campaign, _commitments, slices);

            GridPledges.Rows.Clear();
            foreach (PledgeFulfillmentRow row in totals.Rows)
            {
                GridPledges.Rows.Add(
                    row.CommitmentId,
                    row.PersonId,
                    row.PersonName,
                    FrequencyLabel(row.Frequency),
                    row.Amount,
                    row.Pledged,
                    row.Given,
                    StatusLabel(row.Status));
            }

            string goal = campaign.GoalAmount.HasValue
                ? string.Format(CultureInfo.CurrentCulture, Strings.Get("GivingDrives_GoalLine"), campaign.GoalAmount.Value.ToString("C2", CultureInfo.CurrentCulture))
                : Strings.Get("GivingDrives_NoGoal");
            // The totals template takes the committed and given amounts, then four spaces and the
            // goal text are appended.
            LabelTotals.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("GivingDrives_LabelTotals_Text"),
                totals.Committed.ToString("C2", CultureInfo.CurrentCulture),
                totals.Given.ToString("C2", CultureInfo.CurrentCulture))
                + "    " + goal;
        }

        /// <summary>
        /// Copies the fields into _editing in place, or into a new blank drive when nothing is
        /// edited. With no fund selected, FundId is 0 and FundName is empty. Dates lose their time
        /// part.
        /// </summary>
        private PledgeCampaignModel ReadCampaign()
        {
            PledgeCampaignModel campaign = _editing ?? Blank();
            campaign.Name = TextBoxName.Text.Trim();
            campaign.FundId = ComboBoxFund.SelectedItem is OfferingDatabase.OfferingFund fund ? fund.FundId : 0;
            campaign.FundName = ComboBoxFund.SelectedItem is OfferingDatabase.OfferingFund chosen ? chosen.Name : string.Empty;
            campaign.StartDate = DateTimePickerStart.Value.Date;
            campaign.EndDate = DateTimePickerEnd.Value.Date;
            campaign.Published = TogglePublished.Checked;
            campaign.ShowProgress = ToggleProgress.Checked;
            // A goal that does not parse leaves the previous GoalAmount unchanged, which is why
            // ButtonSave_Click checks the goal before calling this.
            if (PledgeRules.TryParseGoal(TextBoxGoal.Text, out decimal? goal))
            {
                campaign.GoalAmount = goal;
            }

            return campaign;
        }

        private void ButtonNew_Click(object sender, EventArgs e)
        {
            if (!RequireUpdate())
            {
                return;
            }

            // Clearing the selection fires SelectedIndexChanged, but LoadSelected returns at index
            // -1, so only the blank drive below is drawn.
            ListBoxCampaigns.ClearSelected();
            TextBoxAmount.Clear();
            ShowCampaign(Blank());
            TextBoxName.Focus();
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            if (!RequireUpdate())
            {
                return;
            }

            // Checked up front because ReadCampaign would quietly keep the old goal if the text
            // did not parse.
            if (!PledgeRules.TryParseGoal(TextBoxGoal.Text, out decimal? goal))
            {
                Warn(Strings.Get("GivingDrives_NeedGoal"));
                return;
            }

            PledgeCampaignModel campaign = ReadCampaign();
            string validation = PledgeRules.ValidateCampaign(campaign);
            // Validation returns the code "Ok" on success; any other code is turned into a message
            // by Sentence.
            if (validation != "Ok")
            {
                Warn(Sentence(validation));
                return;
            }

            if (!PledgeDatabase.Instance.SaveCampaign(campaign, Actor(), out string saveError))
            {
                Warn(Sentence(saveError));
                return;
            }

            _editing = campaign;
            // Reload reselects this drive by its CampaignId and redraws it from the database.
            Reload();
        }

        private void ButtonPledge_Click(object sender, EventArgs e)
        {
            if (!RequireUpdate())
            {
                return;
            }

            // Pledges need a saved drive, because commitments are tied to a CampaignId.
            if (_editing == null || _editing.CampaignId <= 0)
            {
                Warn(Strings.Get("GivingDrives_SelectDrive"));
                return;
            }

            if (!PledgeRules.TryParseAmount(TextBoxAmount.Text, out decimal amount))
            {
                Warn(Strings.Get("GivingDrives_NeedAmount"));
                return;
            }

            string frequency = ComboBoxFrequency.SelectedItem is FrequencyChoice choice ? choice.Code : string.Empty;
            // The fourth argument is false here and true in ButtonCancelPledge_Click, and that is
            // the only argument that differs in kind between the two calls. An unselected
            // frequency is passed as an empty code.
            PledgeMemberDecision decision = PledgeRules.ApplyStaff(_editing, _commitments,
                _person.PersonId, false, amount, frequency, DateTimePickerStartsOn.Value.Date, DateTime.Now);
            if (decision.Code != "Ok" || decision.Commitment == null)
            {
                Warn(Sentence(decision.Code));
                return;
            }

            if (!PledgeDatabase.Instance.SaveCommitment(decision.Commitment, Actor(), out string saveError))
            {
                Warn(Sentence(saveError));
                return;
            }

            TextBoxAmount.Clear();
            // The refresh goes through the list selection; it redraws nothing if no drive is
            // selected.
            LoadSelected();
        }

        private void ButtonCancelPledge_Click(object sender, EventArgs e)
        {
            if (!RequireUpdate())
            {
                return;
            }

            if (GridPledges.SelectedRows.Count == 0)
            {
                Warn(Strings.Get("GivingDrives_NeedActive"));
                return;
            }

            DataGridViewRow row = GridPledges.SelectedRows[0];
            // The id comes from the hidden column and is checked against _commitments below, so a
            // stale row cannot cancel a commitment that is not loaded.
            int commitmentId = Convert.ToInt32(row.Cells["CommitmentId"].Value, CultureInfo.InvariantCulture);
            PledgeCommitmentModel existing = _commitments.Find(item => item.CommitmentId == commitmentId);
            // Only commitments whose Status is exactly "Active" (ordinal comparison) can be
            // cancelled.
            if (existing == null || !string.Equals(existing.Status, "Active", StringComparison.Ordinal))
            {
                Warn(Strings.Get("GivingDrives_NeedActive"));
                return;
            }

            string confirm = PrineZoMain.Instance.PromptForResponse(
                Strings.Get("GivingDrives_ConfirmCancelTitle"),
                Strings.Get("GivingDrives_ConfirmCancel"),
                Strings.Get("GivingDrives_ButtonCancelPledge_Text"),
                false,
                string.Empty,
                Strings.Get("GivingDrives_KeepPledge"));
            // The prompt returns the text of the button pressed; anything other than the cancel
            // button's text, including the keep choice, leaves the pledge as it is.
            if (confirm != Strings.Get("GivingDrives_ButtonCancelPledge_Text"))
            {
                return;
            }

            // Resubmits the existing commitment's own person, amount, frequency and start date,
            // with the flag set to true.
            PledgeMemberDecision decision = PledgeRules.ApplyStaff(_editing, _commitments,
                existing.PersonId, true, existing.Amount, existing.Frequency, existing.StartsOn, DateTime.Now);
            if (decision.Code != "Ok" || decision.Commitment == null)
            {
                Warn(Sentence(decision.Code));
                return;
            }

            if (!PledgeDatabase.Instance.SaveCommitment(decision.Commitment, Actor(), out string saveError))
            {
                Warn(Sentence(saveError));
                return;
            }

            LoadSelected();
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            // While a screenshot session is open, the help form is shown through
            // ScreenshotSampleWindow, and a failure is logged only.
            if (FormManualScreenshotCapture.IsSessionOpen)
            {
                try
                {
                    ScreenshotSampleWindow.Show(new HelpForms.FormGivingDrivesHelp(), this);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Giving drives help did not open for the picture.", ex);
                }
                return;
            }

            HelpForms.FormGivingDrivesHelp.Show(this);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Editing buttons and toggles are disabled and text boxes are made read-only; the access
        /// label is empty when updates are allowed.
        /// </summary>
        private void ApplyPermissions()
        {
            ButtonNew.Enabled = _canUpdate;
            ButtonSave.Enabled = _canUpdate;
            ButtonPledge.Enabled = _canUpdate;
            ButtonCancelPledge.Enabled = _canUpdate;
            TextBoxName.ReadOnly = !_canUpdate;
            TextBoxGoal.ReadOnly = !_canUpdate;
            TextBoxAmount.ReadOnly = !_canUpdate;
            TogglePublished.Enabled = _canUpdate;
            ToggleProgress.Enabled = _canUpdate;

            LabelAccess.Text = _canUpdate ? string.Empty : Strings.Get("GivingDrives_ViewOnly");
        }

        /// <summary>
        /// Checked again in each handler, even though the buttons are already disabled without the
        /// right.
        /// </summary>
        private bool RequireUpdate()
        {
            if (_canUpdate)
            {
                return true;
            }

            Warn(Strings.Get("GivingDrives_ViewOnly"));
            return false;
        }

        private void Warn(string message)
        {
            OwnedDialog.ShowMessage(this, message, Strings.Get("GivingDrives_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Turns a rule or save code into a localized sentence. Unknown non-empty text is shown as
        /// it is, and a null or blank code becomes the database error message. NotPublished maps to
        /// the PublishedOff text.
        /// </summary>
        private static string Sentence(string code)
        {
            switch (code)
            {
                case "NeedName":
                    return Strings.Get("GivingDrives_NeedName");
                case "NeedFund":
                    return Strings.Get("GivingDrives_NeedFund");
                case "NeedDates":
                    return Strings.Get("GivingDrives_NeedDates");
                case "NeedGoal":
                    return Strings.Get("GivingDrives_NeedGoal");
                case "NeedPerson":
                    return Strings.Get("GivingDrives_NeedPerson");
                case "NeedAmount":
                    return Strings.Get("GivingDrives_NeedAmount");
                case "NeedFrequency":
                    return Strings.Get("GivingDrives_NeedFrequency");
                case "NeedActive":
                    return Strings.Get("GivingDrives_NeedActive");
                case "NotPublished":
                    return Strings.Get("GivingDrives_PublishedOff");
                default:
                    return string.IsNullOrWhiteSpace(code) ? Strings.Get("GivingDrives_DbError") : code;
            }
        }

        /// <summary>
        /// Any code not listed, including "Once" and null, shows the Once label.
        /// </summary>
        private static string FrequencyLabel(string code)
        {
            switch (code)
            {
                case "Weekly":
                    return Strings.Get("GivingDrives_FreqWeekly");
                case "Biweekly":
                    return Strings.Get("GivingDrives_FreqBiweekly");
                case "Monthly":
                    return Strings.Get("GivingDrives_FreqMonthly");
                case "Semiannual":
                    return Strings.Get("GivingDrives_FreqSemiannual");
                default:
                    return Strings.Get("GivingDrives_FreqOnce");
            }
        }

        private static string StatusLabel(string code)
        {
            // Only the exact code "Cancelled" shows as cancelled; every other status, null
            // included, shows as active.
            return string.Equals(code, "Cancelled", StringComparison.Ordinal) ? Strings.Get("GivingDrives_StatusCancelled") : Strings.Get("GivingDrives_StatusActive");
        }

        private static PledgeCampaignModel Blank()
        {
            // A new drive covers January 1 through December 31 of the current year, and its
            // CampaignId is left unset.
            DateTime start = new DateTime(DateTime.Today.Year, 1, 1);
            return new PledgeCampaignModel
            {
                StartDate = start,
                EndDate = new DateTime(DateTime.Today.Year, 12, 31)
            };
        }

        // The first payment defaults to today, kept inside the drive's dates.
        private static DateTime DefaultPledgeStart(PledgeCampaignModel campaign)
        {
            DateTime first = campaign.StartDate == default(DateTime) ? DateTime.Today : campaign.StartDate.Date;
            // With no end date the window shrinks to its first day, so a pledge then defaults to
            // the drive's start or to today, whichever is later.
            DateTime last = campaign.EndDate == default(DateTime) ? first : campaign.EndDate.Date;
            DateTime today = DateTime.Today;
            if (today < first)
            {
                return first;
            }

            // Example: a drive runs from the 10th to the 20th of a month. On the 5th the result is
            // the 10th, on the 15th it is the 15th, and on the 25th it is the 20th.
            return today > last ? last : today;
        }

        private static string Actor()
        {
            string name = UserContext.Current?.Username ?? string.Empty;
            // The trimmed username is recorded with each save, or a fixed name when no user name
            // is available.
            return string.IsNullOrWhiteSpace(name) ? "LorleVel" : name.Trim();
        }

        /// <summary>
        /// Combo box item pairing a frequency code with its label; ToString returns Label for
        /// display.
        /// </summary>
        private sealed class FrequencyChoice
        {
            public FrequencyChoice(string code, string label)
            {
                Code = code;
                Label = label;
            }

            public string Code { get; }

            public string Label { get; }

            public override string ToString()
            {
                return Label;
            }
        }
    }
}
