/*
 * Builds year-end giving statements for either everyone with linked gifts in the chosen year or
 * one picked person, and then previews them, prints them, saves one PDF per person to a folder, or
 * emails each person their own PDF. The preview, print, save and email paths all start with
 * SelectedStatements. It reads the year spinner and the All/One radios, and returns null once it
 * has already shown the user why nothing can be built. Three flags guard the event handlers:
 * _ready blocks events raised during setup, _busy locks the controls through SetBusy while emails
 * go out, and _memberHistoryLoading stops switch changes made from code from being saved. A
 * code-built toggle stores the member giving history setting through OfferingDatabase.
 * ApplyPermissions ties Email and that toggle to the Offering update right.
 */
using PrineZo.CustomControls;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    public class FormGivingStatements : Form
    {
        /// <summary>
        /// Legal name of the last person chosen. It is empty until someone is chosen, and while it
        /// is empty the RadioOne handler shows the "need a choice" prompt instead.
        /// </summary>
        private string _personName = string.Empty;

        /// <summary>
        /// Placed into PanelBody by the constructor, not by InitializeComponent. Its PersonChosen
        /// event feeds RememberChosenPerson.
        /// </summary>
        private readonly PersonNameContactControl _personPicker = new PersonNameContactControl();
        /// <summary>
        /// Stays false until the constructor has set the default year, so the ValueChanged and
        /// radio handlers ignore events raised during setup.
        /// </summary>
        private bool _ready;
        /// <summary>
        /// Set only through SetBusy. It is true for the length of an email run, and it is read by
        /// OnFormClosing, the RadioOne handler, SaveMemberHistorySwitch and ApplyPermissions.
        /// </summary>
        private bool _busy;
        /// <summary>
        /// Null until a person with a positive PersonId is chosen. SelectedStatements passes it on
        /// only while RadioOne is checked.
        /// </summary>
        private int? _personId;
        /// <summary>
        /// Created in the constructor after InitializeComponent, which is why the methods below
        /// check it for null before use.
        /// </summary>
        private RockToggle _memberHistory;
        /// <summary>
        /// True while the switch is being set from code, so SaveMemberHistorySwitch does not write
        /// that value back to the database.
        /// </summary>
        private bool _memberHistoryLoading;

        private IContainer components;
        /// <summary>
        /// Designer controls. InitializeComponent creates them, positions them and wires their
        /// events.
        /// </summary>
        private Label LabelStatementsTitle;
        private Label LabelYear;
        private NumericUpDown NumericUpDownYear;
        private RadioButton RadioAll;
        private RadioButton RadioOne;
        private RockPillButton ButtonChoosePerson;
        private Label LabelPerson;
        private Label LabelSummary;
        private Label LabelAccess;
        private RockPillButton ButtonPreview;
        private RockPillButton ButtonPrint;
        private RockPillButton ButtonSaveFolder;
        private RockPillButton ButtonEmail;
        private RockPillButton ButtonUnassigned;
        private Label LabelEmailProgress;
        private ProgressBar ProgressBarEmail;
        private RockPillButton ButtonCloseStatements;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonHelp;

public FormGivingStatements()
        {
            // InitializeComponent must run first, because every later line uses the controls it
            // creates.
            InitializeComponent();
            ButtonChoosePerson.Visible = false;
            // The picker replaces the hidden ButtonChoosePerson. It stays disabled until "one
            // person" is chosen.
            _personPicker.PlaceNamesOnly(PanelBody, 24, 108, 720);
            _personPicker.Enabled = false;
            // Picking a name in the picker records the person the same way as the button handler
            // does.
            _personPicker.PersonChosen += (_, _) => RememberChosenPerson();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // The default year is clamped to the picker's range (2000 to 9999 in
            // InitializeComponent), because setting NumericUpDown.Value outside Minimum..Maximum
            // throws ArgumentOutOfRangeException.
            int defaultYear = GivingStatementBuilder.DefaultYear(DateTime.Today);
            if (defaultYear > NumericUpDownYear.Maximum)
            {
                defaultYear = (int)NumericUpDownYear.Maximum;
            }

            if (defaultYear < NumericUpDownYear.Minimum)
            {
                defaultYear = (int)NumericUpDownYear.Minimum;
            }

            NumericUpDownYear.Value = defaultYear;
            // Positioned in PanelBody below the email progress bar, which ends at y 442. Its
            // tooltip is set separately from the LorleVelToolTips.Attach call above.
            _memberHistory = new RockToggle
            {
                Name = "ToggleMemberGivingHistory",
                Text = Strings.Get("MemberGiving_Toggle"),
                Font = new Font("Segoe UI Semibold", 16F),
                Location = new Point(24, 450),
                Size = new Size(920, 56),
            };
            LorleVelToolTips.Set(_memberHistory, "MemberGiving_Toggle_ToolTip", false);
            // Subscribed before LoadMemberHistorySwitch sets Checked, so that method has to raise
            // _memberHistoryLoading to keep the initial load from being saved back.
            _memberHistory.CheckedChanged += (_, _) => SaveMemberHistorySwitch();
            PanelBody.Controls.Add(_memberHistory);
            // Set before the loads below so later year changes refresh the summary. RefreshSummary
            // is also called once here, since the year was set while _ready was still false.
            _ready = true;
            // A load failure is only logged. The form still opens, with the summary or switch
            // possibly left at their designer defaults.
            try
            {
                LoadMemberHistorySwitch();
                // Runs after the switch has been loaded, so the switch's final Enabled state comes
                // from the permission check. If it throws, RefreshSummary below is skipped and the
                // summary keeps its designer text.
                ApplyPermissions();
                RefreshSummary();
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Year-end giving statements could not load.", error);
            }
        }

        /// <summary>
        /// While emails are going out, only a user close is cancelled. Closes for other reasons,
        /// such as Windows shutdown, still go through, and the email loop checks IsDisposed for
        /// that case.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (_busy && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }

            // The base call still runs when the close is cancelled, so FormClosing subscribers see
            // e.Cancel already set.
            base.OnFormClosing(e);
        }

        private void NumericUpDownYear_ValueChanged(object sender, EventArgs e)
        {
            if (_ready)
            {
                RefreshSummary();
            }
        }

        private void RadioAll_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both on the radio being cleared and on the one being checked.
            // The Checked test means only the newly checked radio acts.
            if (!_ready || !RadioAll.Checked)
            {
                return;
            }

            ButtonChoosePerson.Enabled = false;
            _personPicker.Enabled = false;
            // _personId and _personName are kept, so switching back to one person restores the
            // earlier choice in both the label and SelectedStatements.
            LabelPerson.Text = "All people with gifts this year";
        }

        private void RadioOne_CheckedChanged(object sender, EventArgs e)
        {
            // Ignored while busy so the picker is not switched on in the middle of an email run.
            if (!_ready || !RadioOne.Checked || _busy)
            {
                return;
            }

            ButtonChoosePerson.Enabled = true;
            _personPicker.Enabled = true;
            LabelPerson.Text = _personName.Length > 0 ? _personName : Strings.Get("PersonPicker_NeedChoice");
        }

        private void ButtonChoosePerson_Click(object sender, EventArgs e)
        {
            // Shares RememberChosenPerson with the picker's PersonChosen event, so both routes
            // record the choice the same way.
            RememberChosenPerson();
        }

        /// <summary>
        /// Records the picker's choice. A missing choice or a PersonId of zero or below leaves the
        /// earlier person in place.
        /// </summary>
        private void RememberChosenPerson()
        {
            PeopleDatabase.Person? chosen = _personPicker.ChosenPerson;
            if (chosen is null || chosen.Value.PersonId <= 0)
            {
                return;
            }

            _personId = chosen.Value.PersonId;
            _personName = GivingStatementBuilder.LegalName(chosen.Value);
            // Needed when RadioOne is already checked: setting Checked to true again raises no
            // CheckedChanged, so the handler would not update the label.
            LabelPerson.Text = _personName;
            // Checking RadioOne raises RadioOne_CheckedChanged, which enables the picker and shows
            // _personName in LabelPerson.
            RadioOne.Checked = true;
        }

        private void ButtonPreview_Click(object sender, EventArgs e)
        {
            // All selected statements go into a single PDF for preview. The Save Folder path
            // instead builds one PDF per person.
            List<GivingStatement>? statements = SelectedStatements();
            if (statements is null)
            {
                return;
            }

            try
            {
                // The letterhead is loaded inside the try, so a letterhead failure is logged and
                // reported like a build failure.
                byte[] pdf = GivingStatementReport.BuildStatements(GivingStatementBuilder.LoadLetterhead(), statements);
                // The title is the selected year followed by " Giving Statements" (see
                // StatementTitle).
                GivingStatementPrint.PreviewPdf(this, pdf, StatementTitle());
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Giving statement preview failed", error);
                OwnedDialog.ShowMessage(this, "The statement could not be previewed.",
                    "Giving Statements", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void ButtonPrint_Click(object sender, EventArgs e)
        {
            List<GivingStatement>? statements = SelectedStatements();
            if (statements is null)
            {
                return;
            }

            try
            {
                // Same build as the preview. Only the output call differs.
                byte[] pdf = GivingStatementReport.BuildStatements(GivingStatementBuilder.LoadLetterhead(), statements);
                GivingStatementPrint.PrintPdf(this, pdf, StatementTitle());
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Giving statement print failed", error);
                OwnedDialog.ShowMessage(this, "The statement could not be printed.",
                    "Giving Statements", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void ButtonSaveFolder_Click(object sender, EventArgs e)
        {
            // Statements are checked before the folder dialog, so the user is not asked for a
            // folder when there is nothing to save.
            List<GivingStatement>? statements = SelectedStatements();
            if (statements is null)
            {
                return;
            }

            using FolderBrowserDialog dialog = new()
            {
                Description = "Choose a folder. One PDF is saved for each person.",
                UseDescriptionForTitle = true,
            };
            // Any result other than OK ends here, and no file is written.
            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
            {
                return;
            }

            GivingLetterhead letterhead = GivingStatementBuilder.LoadLetterhead();
            int saved = 0;
            List<string> failed = new();
            // Each person gets a separate PDF. One failure is logged and named in the summary, and
            // the loop moves on. File.WriteAllBytes replaces any file already at that path.
            foreach (GivingStatement statement in statements)
            {
                try
                {
                    // A one-item list, so each PDF holds only that person's statement.
                    byte[] pdf = GivingStatementReport.BuildStatements(letterhead, new List<GivingStatement> { statement });
                    string path = Path.Combine(dialog.SelectedPath, GivingStatementBuilder.FileName(statement));
                    File.WriteAllBytes(path, pdf);
                    saved++;
                }
                catch (Exception error)
                {
                    // The log records the PersonId, while the user-facing list uses the person's
                    // name.
                    SimpleFileLogger.LogError("Failed to save giving statement for person " + statement.PersonId, error);
                    failed.Add(statement.PersonName);
                }
            }

            // Example: 3 saved and 1 failed gives "Saved 3 PDF files." followed by "Could not
            // save: " and that person's name.
            string message = "Saved " + saved + " PDF file" + (saved == 1 ? "" : "s") + ".";
            if (failed.Count > 0)
            {
                message += "\r\nCould not save: " + string.Join(", ", failed);
            }

            OwnedDialog.ShowMessage(this, message, "Save PDF Folder",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// async void handler: an exception that escaped here would reach the UI thread unhandled,
        /// so everything is caught, logged and reported.
        /// </summary>
        private async void ButtonEmail_Click(object sender, EventArgs e)
        {
            try
            {
                await EmailStatementsAsync();
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Giving statement email failed", error);
                OwnedDialog.ShowMessage(this, "Statement email stopped.",
                    "Giving Statements", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Repeats the reset the finally block in EmailStatementsAsync performs. SetBusy
                // returns at once if the form is already disposed.
                SetBusy(false);
            }
        }

        private async Task EmailStatementsAsync()
        {
            // Permission is checked again here even though ApplyPermissions disables the button
            // without it.
            if (!UserContext.CanUpdate("Offering"))
            {
                OwnedDialog.ShowMessage(this, "You do not have permission to email giving statements.",
                    "Giving Statements", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            List<GivingStatement>? statements = SelectedStatements();
            if (statements is null)
            {
                return;
            }

            string confirmation = PrineZoMain.Instance.PromptForResponse(
                "Email Statements",
                "Email " + statements.Count + " statement(s)? People without an email address are skipped and listed.",
                "Email",
                false,
                string.Empty,
                "Cancel");
            // Only an answer of "Email", in any letter case, goes ahead. Cancel or any other reply
            // stops before anything is sent.
            if (!string.Equals(confirmation, "Email", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // From here until the finally block the form is busy: the other controls are disabled
            // and a user close is cancelled.
            SetBusy(true);
            // Each statement handled by the loop lands in exactly one of sent, queued or failures.
            // A run stopped by disposal ends before the summary is shown.
            int sent = 0;
            int queued = 0;
            List<string> failures = new();
            try
            {
                // The range is reset on each run, so a later run with a different count starts the
                // bar empty.
                ProgressBarEmail.Minimum = 0;
                ProgressBarEmail.Maximum = statements.Count;
                ProgressBarEmail.Value = 0;
                // Loaded once and reused for every person's PDF, subject and body.
                GivingLetterhead letterhead = GivingStatementBuilder.LoadLetterhead();
                for (int index = 0; index < statements.Count; index++)
                {
                    // The form can be closed and disposed while a send is awaited. Returning here
                    // still runs the finally block, which then leaves the controls alone.
                    if (IsDisposed)
                    {
                        return;
                    }

                    GivingStatement statement = statements[index];
                    LabelEmailProgress.Text =
                        "Sending " + (index + 1) + " of " + statements.Count + ": " + statement.PersonName;
                    // Repaints the label at once so the current name shows while the send is
                    // awaited.
                    LabelEmailProgress.Refresh();
                    // Statements without a usable address are counted as failures and never built
                    // or sent.
                    if (!GivingStatementBuilder.LooksLikeEmail(statement.Email))
                    {
                        failures.Add(statement.PersonName + " — no email address");
                    }
                    else
                    {
                        byte[] pdf = GivingStatementReport.BuildStatements(letterhead, new List<GivingStatement> { statement });
                        List<string> detail = new();
                        // The address is trimmed before sending. The detail list is filled by the
                        // send call and then checked by WasQueued.
                        bool accepted = await BrevoEmail.Instance.SendChurchNotificationAsync(
                            GivingStatementBuilder.EmailSubject(letterhead, statement),
                            new List<string> { statement.Email.Trim() },
                            GivingStatementBuilder.EmailBody(letterhead, statement),
                            false,
                            false,
                            GivingStatementBuilder.FileName(statement),
                            pdf,
                            failureDetail: detail);
                        // Queued is checked before accepted, so a queued message is counted as
                        // queued and never also as sent.
                        if (BrevoEmail.WasQueued(detail))
                        {
                            queued++;
                        }
                        else if (accepted)
                        {
                            sent++;
                        }
                        else
                        {
                            failures.Add(statement.PersonName + " — the email was not accepted");
                        }
                    }

                    // The bar's Maximum is statements.Count, so after the last person Value equals
                    // Maximum.
                    ProgressBarEmail.Value = index + 1;
                }
            }
            finally
            {
                // This resets the busy state whether the loop finished, returned early or threw.
                // The catch in ButtonEmail_Click then only reports the error.
                if (!IsDisposed)
                {
                    SetBusy(false);
                    LabelEmailProgress.Text = string.Empty;
                    ProgressBarEmail.Value = 0;
                }
            }

            // Built after the finally block, so the controls are already re-enabled. Example: 10
            // statements with 7 sent, 2 queued and 1 without an address give "Sent 7. Failed 1.",
            // then the queued note, then that person's failure line.
            StringBuilder text = new();
            text.Append("Sent ");
            text.Append(sent);
            text.Append(". Failed ");
            text.Append(failures.Count);
            text.Append('.');
            // Queued messages are not counted in "Sent". The note on queued mail is added only
            // when at least one message was queued.
            if (queued > 0)
            {
                text.Append(' ');
                text.Append(Strings.Offline_EmailQueued);
            }

            // At most 20 failure lines are listed. Example: 25 failures give 20 names and then
            // "And 5 more."
            int shown = 0;
            foreach (string failure in failures)
            {
                if (shown == 20)
                {
                    text.AppendLine();
                    text.Append("And ");
                    text.Append(failures.Count - 20);
                    text.Append(" more.");
                    break;
                }

                text.AppendLine();
                text.Append(failure);
                shown++;
            }

            // The form may have been closed during the sends, and a disposed form cannot own the
            // message box.
            if (!IsDisposed)
            {
                OwnedDialog.ShowMessage(this, text.ToString(), "Email Statements",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Unassigned gifts ignore the All/One choice and use only the year.
        /// </summary>
        private void ButtonUnassigned_Click(object sender, EventArgs e)
        {
            // Read before the try. The report does not depend on SelectedStatements, so no person
            // choice is needed.
            int year = SelectedYear();
            try
            {
                List<OfferingDatabase.OfferingGift> gifts = GivingStatementBuilder.UnassignedGifts(year);
                byte[] pdf = GivingStatementReport.BuildUnassigned(GivingStatementBuilder.LoadLetterhead(), year, gifts);
                // The year in the file name is formatted with InvariantCulture, so the name does
                // not vary with the user's culture settings.
                GivingStatementPrint.Offer(this, pdf, "Unassigned gifts " + year,
                    "Unassigned-Gifts-" + year.ToString(CultureInfo.InvariantCulture) + ".pdf", "Print the unassigned list, or save the PDF?");
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Unassigned gifts report failed", error);
                OwnedDialog.ShowMessage(this, "The unassigned list could not be created.",
                    "Giving Statements", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void ButtonCloseStatements_Click(object sender, EventArgs e)
        {
            // Goes through OnFormClosing. During an email run this button is also disabled by
            // SetBusy.
            Close();
        }

        /// <summary>
        /// Recounts the year on every year change. Gifts with no PersonId, or that
        /// BelongsOnStatement rejects, count as unassigned.
        /// </summary>
        private void RefreshSummary()
        {
            int year = SelectedYear();
            List<OfferingDatabase.OfferingGift> gifts = OfferingDatabase.Instance.GetGiftsForYear(year);
            int linkedGifts = 0;
            int unassignedGifts = 0;
            decimal linkedTotal = 0;
            // A set, so a person with several gifts counts once in "people", while every gift adds
            // to the gift count and total.
            HashSet<int> people = new();
            foreach (OfferingDatabase.OfferingGift gift in gifts)
            {
                // The pattern match succeeds only for a non-null PersonId, so a gift that passes
                // BelongsOnStatement but has no person still counts as unassigned.
                if (GivingStatementBuilder.BelongsOnStatement(gift) && gift.PersonId is int personId)
                {
                    linkedGifts++;
                    linkedTotal += gift.Amount;
                    people.Add(personId);
                }
                else
                {
                    unassignedGifts++;
                }
            }

            // Example: gifts of 10 and 20 from person 5, 30 from person 8, and one gift with no
            // person give 2 people, 3 gifts and a total of 60, formatted as currency in the
            // current culture, then "1 unassigned gift".
            LabelSummary.Text = people.Count + " people with linked gifts. " + linkedGifts + " gifts, "
                + linkedTotal.ToString("C2", CultureInfo.CurrentCulture) + ". "
                + unassignedGifts + " unassigned gift" + (unassignedGifts == 1 ? "" : "s") + ".";
        }

        private List<GivingStatement>? SelectedStatements()
        {
            // With "one person" checked but nobody picked, this stops before any statements are
            // built.
            if (RadioOne.Checked && (!_personId.HasValue || _personId.Value <= 0))
            {
                OwnedDialog.ShowMessage(this, "Choose a person, or use all people with gifts.",
                    "Giving Statements", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            // Null asks Build for every person with gifts in the year.
            int? personId = RadioOne.Checked ? _personId : null;
            List<GivingStatement> statements = GivingStatementBuilder.Build(SelectedYear(), personId);
            // An empty result is reported here, so callers can treat null as "already told the
            // user" and just return.
            if (statements.Count == 0)
            {
                OwnedDialog.ShowMessage(this, "No linked gifts for that choice. Gifts without a person stay on the unassigned list.",
                    "Giving Statements", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            return statements;
        }

        private int SelectedYear()
        {
            // Value stays within the designer range of 2000 to 9999, so the cast to int cannot
            // overflow.
            return (int)NumericUpDownYear.Value;
        }

        private string StatementTitle()
        {
            return SelectedYear().ToString(CultureInfo.InvariantCulture) + " Giving Statements";
        }

        private void ApplyPermissions()
        {
            // Read again on every call, so SetBusy(false) picks up the current permission.
            bool canChange = UserContext.CanUpdate("Offering");
            // Email and the switch need both the Offering update right and no run in progress.
            // This overrides what SetBusy set just before it.
            ButtonEmail.Enabled = canChange && !_busy;
            if (_memberHistory != null)
            {
                _memberHistory.Enabled = canChange && !_busy;
            }

            // Without update rights, the label explains why Email is disabled.
            LabelAccess.Text = canChange
                ? string.Empty
                : "Email needs Offering update permission. Preview, print, and save are available.";
        }

        private void LoadMemberHistorySwitch()
        {
            if (_memberHistory == null)
            {
                return;
            }

            // The flag stops the Checked assignment below from raising a save.
            _memberHistoryLoading = true;
            try
            {
                // MemberGivingHistory.Enabled combines the stored setting with MemberGivingIsOn to
                // decide the switch's starting state.
                bool saved = MemberGivingHistory.Enabled(
                    OfferingDatabase.Instance.GetMemberHistoryEnabled(),
                    OfferingDatabase.Instance.MemberGivingIsOn());
                _memberHistory.Checked = saved;
                // When history is on and the user may update, the current letterhead is written
                // again each time the form opens.
                if (saved && UserContext.CanUpdate("Offering"))
                {
                    OfferingDatabase.Instance.SaveMemberGivingLetterhead(GivingStatementBuilder.LoadLetterhead());
                }
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Member giving history could not be read", error);
            }
            finally
            {
                _memberHistoryLoading = false;
            }
        }

        // A switch that could not be saved is put back the way it was, with a message.
        private void SaveMemberHistorySwitch()
        {
            // Skips changes made from code, and changes while an email run is in progress.
            if (_memberHistoryLoading || _memberHistory is null || _busy)
            {
                return;
            }
            // Without update rights the switch is left as the user set it and nothing is saved.
            if (!UserContext.CanUpdate("Offering"))
            {
                return;
            }
            // The letterhead is passed with the new setting. On failure, SaveMemberHistoryEnabled
            // returns false and supplies the message shown below.
            bool wanted = _memberHistory.Checked;
            GivingLetterhead words = GivingStatementBuilder.LoadLetterhead();
            if (!OfferingDatabase.Instance.SaveMemberHistoryEnabled(wanted, words, out string message))
            {
                // The switch is put back with the loading flag raised, so undoing it does not
                // start a second save.
                _memberHistoryLoading = true;
                _memberHistory.Checked = !wanted;
                _memberHistoryLoading = false;
                // The message box uses the form's own title.
                OwnedDialog.ShowMessage(this, message, Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Does nothing once disposed, because the email loop can finish after the form has closed.
        /// </summary>
        private void SetBusy(bool busy)
        {
            if (IsDisposed)
            {
                return;
            }

            // Set before the controls change, so the handlers and ApplyPermissions below see the
            // new state.
            _busy = busy;
            ButtonPreview.Enabled = !busy;
            ButtonPrint.Enabled = !busy;
            ButtonSaveFolder.Enabled = !busy;
            ButtonUnassigned.Enabled = !busy;
            // Choose Person is enabled only when "one person" is selected.
            ButtonChoosePerson.Enabled = !busy && RadioOne.Checked;
            NumericUpDownYear.Enabled = !busy;
            RadioAll.Enabled = !busy;
            RadioOne.Enabled = !busy;
            ButtonCloseStatements.Enabled = !busy;
            if (_memberHistory != null)
            {
                _memberHistory.Enabled = !busy;
            }

            // Called last so Email and the switch also respect the update permission, not just the
            // busy state.
            ApplyPermissions();
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            FormOfferingHelp.Show(this, "Offering");
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true, meaning during Dispose() rather
            // than finalization.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. ButtonCloseStatements and ButtonHelp go into RockBottomBar, the brand
        /// and page title go into RockHeaderBar, and everything else goes into PanelBody. Docking
        /// is applied in reverse z-order. Because the Fill panel is added before the two bars, the
        /// header and bottom bar take their edges first and PanelBody fills the rest.
        /// NumericUpDownYear is wrapped in BeginInit and EndInit, so its Minimum, Maximum and Value
        /// are applied together.
        /// </summary>
        private void InitializeComponent()
        {
            this.ButtonHelp = new RockPillButton();
            this.RockBottomBar = new RockBottomBar();
            this.LabelStatementsTitle = new Label();
            this.LabelYear = new Label();
            this.NumericUpDownYear = new NumericUpDown();
            this.RadioAll = new RadioButton();
            this.RadioOne = new RadioButton();
            this.ButtonChoosePerson = new RockPillButton();
            this.LabelPerson = new Label();
            this.LabelSummary = new Label();
            this.LabelAccess = new Label();
            this.ButtonPreview = new RockPillButton();
            this.ButtonPrint = new RockPillButton();
            this.ButtonSaveFolder = new RockPillButton();
            this.ButtonEmail = new RockPillButton();
            this.ButtonUnassigned = new RockPillButton();
            this.LabelEmailProgress = new Label();
            this.ProgressBarEmail = new ProgressBar();
            this.ButtonCloseStatements = new RockPillButton();
            ((ISupportInitialize)this.NumericUpDownYear).BeginInit();
            this.SuspendLayout();
            //
            // LabelStatementsTitle
            //
            this.LabelStatementsTitle.Font = new Font("Segoe UI", 24F, FontStyle.Bold);
            this.LabelStatementsTitle.Location = new Point(24, 16);
            this.LabelStatementsTitle.Name = "LabelStatementsTitle";
            this.LabelStatementsTitle.Visible = false;
            this.LabelStatementsTitle.Size = new Size(700, 44);
            this.LabelStatementsTitle.Text = Strings.GivingStatements_LabelStatementsTitle_Text;
            //
            // LabelYear
            //
            this.LabelYear.Font = new Font("Segoe UI", 16F);
            this.LabelYear.Location = new Point(24, 20);
            this.LabelYear.Name = "LabelYear";
            this.LabelYear.Size = new Size(70, 32);
            this.LabelYear.Text = Strings.GivingStatements_LabelYear_Text;
            //
            // NumericUpDownYear
            //
            this.NumericUpDownYear.Font = new Font("Segoe UI", 16F);
            this.NumericUpDownYear.Location = new Point(100, 16);
            this.NumericUpDownYear.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.NumericUpDownYear.Minimum = new decimal(new int[] { 2000, 0, 0, 0 });
            this.NumericUpDownYear.Name = "NumericUpDownYear";
            this.NumericUpDownYear.Size = new Size(120, 36);
            this.NumericUpDownYear.Value = new decimal(new int[] { 2000, 0, 0, 0 });
            this.NumericUpDownYear.ValueChanged += new EventHandler(this.NumericUpDownYear_ValueChanged);
            //
            // RadioAll
            //
            this.RadioAll.Checked = true;
            this.RadioAll.Font = new Font("Segoe UI", 14F);
            this.RadioAll.Location = new Point(250, 18);
            this.RadioAll.Name = "RadioAll";
            this.RadioAll.Size = new Size(280, 32);
            this.RadioAll.TabStop = true;
            this.RadioAll.Text = Strings.GivingStatements_RadioAll_Text;
            this.RadioAll.CheckedChanged += new EventHandler(this.RadioAll_CheckedChanged);
            //
            // RadioOne
            //
            this.RadioOne.Font = new Font("Segoe UI", 14F);
            this.RadioOne.Location = new Point(540, 18);
            this.RadioOne.Name = "RadioOne";
            this.RadioOne.Size = new Size(140, 32);
            this.RadioOne.Text = Strings.GivingStatements_RadioOne_Text;
            this.RadioOne.CheckedChanged += new EventHandler(this.RadioOne_CheckedChanged);
            //
            // ButtonChoosePerson
            //
            this.ButtonChoosePerson.BackColor = Color.WhiteSmoke;
            this.ButtonChoosePerson.Enabled = false;
            this.ButtonChoosePerson.FlatStyle = FlatStyle.Popup;
            this.ButtonChoosePerson.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonChoosePerson.ForeColor = Color.White;
            this.ButtonChoosePerson.Location = new Point(690, 12);
            this.ButtonChoosePerson.Name = "ButtonChoosePerson";
            this.ButtonChoosePerson.CenterText = true;
            this.ButtonChoosePerson.IsLight = true;
            this.ButtonChoosePerson.ForeColor = RockTheme.Header;
            this.ButtonChoosePerson.Size = new Size(200, 48);
            this.ButtonChoosePerson.Text = Strings.GivingStatements_ButtonChoosePerson_Text;
            this.ButtonChoosePerson.UseVisualStyleBackColor = false;
            this.ButtonChoosePerson.Click += new EventHandler(this.ButtonChoosePerson_Click);
            //
            // LabelPerson
            //
            this.LabelPerson.Font = new Font("Segoe UI", 14F);
            this.LabelPerson.Location = new Point(24, 72);
            this.LabelPerson.Name = "LabelPerson";
            this.LabelPerson.Size = new Size(920, 32);
            this.LabelPerson.Text = Strings.GivingStatements_LabelPerson_Text;
            //
            // LabelSummary
            //
            this.LabelSummary.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            this.LabelSummary.Location = new Point(24, 188);
            this.LabelSummary.Name = "LabelSummary";
            this.LabelSummary.Size = new Size(920, 56);
            this.LabelSummary.Text = Strings.GivingStatements_LabelSummary_Text;
            //
            // LabelAccess
            //
            this.LabelAccess.Font = new Font("Segoe UI", 12F);
            this.LabelAccess.Location = new Point(24, 244);
            this.LabelAccess.Name = "LabelAccess";
            this.LabelAccess.Size = new Size(920, 28);
            //
            // ButtonPreview
            //
            this.ButtonPreview.BackColor = Color.WhiteSmoke;
            this.ButtonPreview.FlatStyle = FlatStyle.Popup;
            this.ButtonPreview.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonPreview.ForeColor = Color.White;
            this.ButtonPreview.Location = new Point(24, 274);
            this.ButtonPreview.Name = "ButtonPreview";
            this.ButtonPreview.CenterText = true;
            this.ButtonPreview.IsPrimary = true;
            this.ButtonPreview.Size = new Size(200, 48);
            this.ButtonPreview.Text = Strings.GivingStatements_ButtonPreview_Text;
            this.ButtonPreview.UseVisualStyleBackColor = false;
            this.ButtonPreview.Click += new EventHandler(this.ButtonPreview_Click);
            //
            // ButtonPrint
            //
            this.ButtonPrint.BackColor = Color.WhiteSmoke;
            this.ButtonPrint.FlatStyle = FlatStyle.Popup;
            this.ButtonPrint.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonPrint.ForeColor = Color.White;
            this.ButtonPrint.Location = new Point(236, 274);
            this.ButtonPrint.Name = "ButtonPrint";
            this.ButtonPrint.CenterText = true;
            this.ButtonPrint.IsLight = true;
            this.ButtonPrint.ForeColor = RockTheme.Header;
            this.ButtonPrint.Size = new Size(200, 48);
            this.ButtonPrint.Text = Strings.GivingStatements_ButtonPrint_Text;
            this.ButtonPrint.UseVisualStyleBackColor = false;
            this.ButtonPrint.Click += new EventHandler(this.ButtonPrint_Click);
            //
            // ButtonSaveFolder
            //
            this.ButtonSaveFolder.BackColor = Color.WhiteSmoke;
            this.ButtonSaveFolder.FlatStyle = FlatStyle.Popup;
            this.ButtonSaveFolder.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonSaveFolder.ForeColor = Color.White;
            this.ButtonSaveFolder.Location = new Point(448, 274);
            this.ButtonSaveFolder.Name = "ButtonSaveFolder";
            this.ButtonSaveFolder.CenterText = true;
            this.ButtonSaveFolder.IsLight = true;
            this.ButtonSaveFolder.ForeColor = RockTheme.Header;
            this.ButtonSaveFolder.Size = new Size(200, 48);
            this.ButtonSaveFolder.Text = Strings.GivingStatements_ButtonSaveFolder_Text;
            this.ButtonSaveFolder.UseVisualStyleBackColor = false;
            this.ButtonSaveFolder.Click += new EventHandler(this.ButtonSaveFolder_Click);
            //
            // ButtonEmail
            //
            this.ButtonEmail.BackColor = Color.WhiteSmoke;
            this.ButtonEmail.FlatStyle = FlatStyle.Popup;
            this.ButtonEmail.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonEmail.ForeColor = Color.White;
            this.ButtonEmail.Location = new Point(660, 274);
            this.ButtonEmail.Name = "ButtonEmail";
            this.ButtonEmail.CenterText = true;
            this.ButtonEmail.IsLight = true;
            this.ButtonEmail.ForeColor = RockTheme.Header;
            this.ButtonEmail.Size = new Size(200, 48);
            this.ButtonEmail.Text = Strings.GivingStatements_ButtonEmail_Text;
            this.ButtonEmail.UseVisualStyleBackColor = false;
            this.ButtonEmail.Click += new EventHandler(this.ButtonEmail_Click);
            //
            // ButtonUnassigned
            //
            this.ButtonUnassigned.BackColor = Color.WhiteSmoke;
            this.ButtonUnassigned.FlatStyle = FlatStyle.Popup;
            this.ButtonUnassigned.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonUnassigned.ForeColor = Color.White;
            this.ButtonUnassigned.Location = new Point(24, 330);
            this.ButtonUnassigned.Name = "ButtonUnassigned";
            this.ButtonUnassigned.CenterText = true;
            this.ButtonUnassigned.IsLight = true;
            this.ButtonUnassigned.ForeColor = RockTheme.Header;
            this.ButtonUnassigned.Size = new Size(280, 48);
            this.ButtonUnassigned.Text = Strings.GivingStatements_ButtonUnassigned_Text;
            this.ButtonUnassigned.UseVisualStyleBackColor = false;
            this.ButtonUnassigned.Click += new EventHandler(this.ButtonUnassigned_Click);
            //
            // LabelEmailProgress
            //
            this.LabelEmailProgress.Font = new Font("Segoe UI", 12F);
            this.LabelEmailProgress.Location = new Point(24, 386);
            this.LabelEmailProgress.Name = "LabelEmailProgress";
            this.LabelEmailProgress.Size = new Size(920, 28);
            //
            // ProgressBarEmail
            //
            this.ProgressBarEmail.Location = new Point(24, 418);
            this.ProgressBarEmail.Name = "ProgressBarEmail";
            this.ProgressBarEmail.Size = new Size(920, 24);
            //
            // ButtonCloseStatements
            //
            this.ButtonCloseStatements.BackColor = Color.WhiteSmoke;
            this.ButtonCloseStatements.FlatStyle = FlatStyle.Popup;
            this.ButtonCloseStatements.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonCloseStatements.ForeColor = Color.White;
            this.ButtonCloseStatements.Location = new Point(764, 12);
            this.ButtonCloseStatements.Name = "ButtonCloseStatements";
            this.ButtonCloseStatements.CenterText = true;
            this.ButtonCloseStatements.IsLight = true;
            this.ButtonCloseStatements.ForeColor = RockTheme.Header;
            this.ButtonCloseStatements.Size = new Size(200, 48);
            this.ButtonCloseStatements.Text = Strings.GivingStatements_ButtonCloseStatements_Text;
            this.ButtonCloseStatements.UseVisualStyleBackColor = false;
            this.ButtonCloseStatements.Click += new EventHandler(this.ButtonCloseStatements_Click);
            this.RockHeaderBar = new RockHeaderBar();
            this.LabelBrand = new Label();
            this.LabelPageTitle = new Label();
            this.PanelBody = new Panel();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            //
            // RockHeaderBar
            //
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = DockStyle.Top;
            this.RockHeaderBar.ForeColor = RockTheme.HeaderText;
            this.RockHeaderBar.Location = new Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new Size(980, 64);
            this.RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            this.LabelBrand.BackColor = RockTheme.Header;
            this.LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelBrand.ForeColor = RockTheme.HeaderText;
            this.LabelBrand.Location = new Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new Size(220, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = Strings.GivingStatements_LabelBrand_Text;
            this.LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            this.LabelPageTitle.BackColor = RockTheme.Header;
            this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new Point(250, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new Size(710, 36);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = Strings.GivingStatements_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            this.PanelBody.BackColor = RockTheme.Page;
            this.PanelBody.Dock = DockStyle.Fill;
            this.PanelBody.Location = new Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Size = new Size(980, 518);
            this.PanelBody.TabIndex = 1;
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Dock = DockStyle.Bottom;
            this.RockBottomBar.ForeColor = RockTheme.HeaderText;
            this.RockBottomBar.Location = new Point(0, 582);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Controls.Add(this.ButtonCloseStatements);
            this.RockBottomBar.Controls.Add(this.ButtonHelp);
            this.RockBottomBar.Size = new Size(980, 72);
            this.RockBottomBar.TabIndex = 2;
            //
            // ButtonHelp
            //
            this.ButtonHelp.BackColor = RockTheme.Header;
            this.ButtonHelp.CenterText = true;
            this.ButtonHelp.FlatStyle = FlatStyle.Flat;
            this.ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonHelp.ForeColor = RockTheme.Danger;
            this.ButtonHelp.IsDanger = true;
            this.ButtonHelp.Location = new Point(632, 12);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new Size(120, 48);
            this.ButtonHelp.TabStop = false;
            this.ButtonHelp.Text = Strings.GivingStatements_ButtonHelp_Text;
            this.ButtonHelp.UseVisualStyleBackColor = false;
            this.ButtonHelp.Click += new EventHandler(this.ButtonHelp_Click);
            //
            // FormGivingStatements
            //
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = RockTheme.Page;
            this.ClientSize = new Size(980, 654);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.PanelBody.Controls.Add(this.LabelStatementsTitle);
            this.PanelBody.Controls.Add(this.LabelYear);
            this.PanelBody.Controls.Add(this.NumericUpDownYear);
            this.PanelBody.Controls.Add(this.RadioAll);
            this.PanelBody.Controls.Add(this.RadioOne);
            this.PanelBody.Controls.Add(this.ButtonChoosePerson);
            this.PanelBody.Controls.Add(this.LabelPerson);
            this.PanelBody.Controls.Add(this.LabelSummary);
            this.PanelBody.Controls.Add(this.LabelAccess);
            this.PanelBody.Controls.Add(this.ButtonPreview);
            this.PanelBody.Controls.Add(this.ButtonPrint);
            this.PanelBody.Controls.Add(this.ButtonSaveFolder);
            this.PanelBody.Controls.Add(this.ButtonEmail);
            this.PanelBody.Controls.Add(this.ButtonUnassigned);
            this.PanelBody.Controls.Add(this.LabelEmailProgress);
            this.PanelBody.Controls.Add(this.ProgressBarEmail);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.ActiveControl = this.NumericUpDownYear;
            this.Name = "FormGivingStatements";
            this.Text = Strings.GivingStatements_Form_Text;
            ((ISupportInitialize)this.NumericUpDownYear).EndInit();
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.PanelBody.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
