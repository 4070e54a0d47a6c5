/*
 * Shows email tracking results read from EmailTrackingServices.Store. The constructor sets a
 * thirty-day range, fills the kind list, builds the grid columns and loads the report.
 * RefreshReport fills the sends grid and selects its first row. Each send row's Tag holds its
 * PublicId, and SelectedSendId reads it back to drive the links grid, the schedule label and the
 * cancel button. The history grid depends only on the person box. Export sends the same filters to
 * the store and writes CSV. Store failures are logged and leave the grids as far as they got.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    // A newsletter's open and click rates, the links, and the people.
    //
    // Three lists. First, the sends, newest first, with their numbers. Second, the links
    // of the send the volunteer picked, most clicked first. Third, a person's whole history,
    // typed under "see one person".
    public partial class FormEmailResults : Form
    {
        public FormEmailResults()
        {
            // Must run first, because every line below reads or changes controls that it creates.
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // The default range runs from thirty days before today through today; FromUtc and
            // ToUtc widen it to whole local days.
            DateFrom.Value = DateTime.Today.AddDays(-30);
            DateTo.Value = DateTime.Today;

            // FillKinds selects the "all" entry, so SelectedKind returns null on the first load.
            // BuildColumns must run before RefreshReport adds its eleven-value rows.
            FillKinds();
            BuildColumns();
            RefreshReport();
        }

        private void ButtonRefresh_Click(object sender, EventArgs e)
        {
            // The date pickers and the kind list have no change handlers here, so new filters take
            // effect only through this button.
            RefreshReport();
        }

        private void ButtonExport_Click(object sender, EventArgs e)
        {
            using SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "CSV|*.csv";
            dialog.FileName = "email-results.csv";
            // A cancelled dialog or a blank file name returns without writing anything.
            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK || string.IsNullOrWhiteSpace(dialog.FileName))
            {
                return;
            }
            try
            {
                // The export asks the store again with the current filters and person text, so it
                // can differ from the grids if the filters changed after the last refresh.
                string csv = EmailTrackingMath.ToCsv(LoadExport(), CsvWords());
                // The encoder is built to emit a UTF-8 byte order mark ahead of the text.
                File.WriteAllText(dialog.FileName, csv, new UTF8Encoding(encoderShouldEmitUTF8Identifier: true));
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Email Results could not be saved.", error);
                PrineZoMain.Instance.PromptForResponse(
                    Strings.EmailResults_Form_Text,
                    Strings.EmailResults_LoadFailed,
                    Strings.EmailResults_ButtonClose_Text,
                    false, "", "", true, "", false);
            }
        }

        private void ButtonClose_Click(object sender, EventArgs e) => Close();

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            PrineZoMain.Instance.PromptForResponse(
                Strings.EmailResults_Form_Text,
                Strings.EmailResults_Help_Text,
                Strings.EmailResults_ButtonClose_Text,
                false,
                "", "",
                true,
                "",
                true);
        }

        private void ButtonHistory_Click(object sender, EventArgs e) => ShowHistory();

        private void GridSends_SelectionChanged(object sender, EventArgs e)
        {
            ShowLinks();
            ShowSchedule();
        }

        // Takes back the resend queued for the selected send.
        private void ButtonCancelResend_Click(object sender, EventArgs e)
        {
            string id = SelectedSendId();
            // An empty id means no send is selected. A false result from the store means there was
            // nothing to take back, and the method returns without a message.
            if (id.Length == 0 || !EmailTrackingServices.Store.TryCancelResend(id))
            {
                return;
            }
            // The refresh comes before the message, so the schedule label and the disabled button
            // already show the cancelled state.
            RefreshReport();
            PrineZoMain.Instance.PromptForResponse(
                Strings.EmailResults_Form_Text,
                Strings.EmailResults_CancelDone,
                Strings.EmailResults_ButtonClose_Text,
                false, "", "", true, "", false);
        }

        private void FillKinds()
        {
            ComboKind.Items.Clear();
            // A null Kind stands for every kind. It is first, so index 0 is the default.
            ComboKind.Items.Add(new KindChoice(null, Strings.EmailResults_Kind_All));
            ComboKind.Items.Add(new KindChoice(EmailSendKind.Newsletter, Strings.EmailResults_Kind_Newsletter));
            ComboKind.Items.Add(new KindChoice(EmailSendKind.NewsletterAndCalendar, Strings.EmailResults_Kind_NewsletterAndCalendar));
            ComboKind.Items.Add(new KindChoice(EmailSendKind.WelcomeSeries, Strings.EmailResults_Kind_WelcomeSeries));
            ComboKind.Items.Add(new KindChoice(EmailSendKind.Poll, Strings.EmailResults_Kind_Poll));
            ComboKind.Items.Add(new KindChoice(EmailSendKind.Other, Strings.EmailResults_Kind_Other));
            ComboKind.SelectedIndex = 0;
        }

        private void BuildColumns()
        {
            // There are eleven titles, in the same order as the values RefreshReport passes to
            // Rows.Add.
            AddColumns(GridSends,
                Strings.EmailResults_Column_When,
                Strings.EmailResults_Column_Type,
                Strings.EmailResults_Column_Subject,
                Strings.EmailResults_Column_Sent,
                Strings.EmailResults_Column_Delivered,
                Strings.EmailResults_Column_Bounced,
                Strings.EmailResults_Column_Opens,
                Strings.EmailResults_Column_UniqueOpens,
                Strings.EmailResults_Column_Clicks,
                Strings.EmailResults_Column_CombinedOpens,
                Strings.EmailResults_Column_CombinedClicks);

            AddColumns(GridLinks,
                Strings.EmailResults_Column_Link,
                Strings.EmailResults_Column_Clicks);

            // There are eleven titles, in the same order as the values ShowHistory adds per row.
            AddColumns(GridHistory,
                Strings.EmailResults_Column_When,
                Strings.EmailResults_Column_Type,
                Strings.EmailResults_Column_Subject,
                Strings.EmailResults_Column_Opened,
                Strings.EmailResults_Column_OpenCount,
                Strings.EmailResults_Csv_FirstOpen,
                Strings.EmailResults_Column_LastOpen,
                Strings.EmailResults_Column_Link,
                Strings.EmailResults_Column_ClickCount,
                Strings.EmailResults_Csv_FirstClick,
                Strings.EmailResults_Column_LastClick);
        }

        private static void AddColumns(DataGridView grid, params string[] titles)
        {
            // Clearing first keeps a second call from doubling the columns. Each title serves as
            // both column name and header text.
            grid.Columns.Clear();
            foreach (string title in titles)
            {
                grid.Columns.Add(title, title);
            }
        }

        private void RefreshReport()
        {
            // Both grids are emptied first. ShowLinks refills the links once a row is selected
            // again.
            GridSends.Rows.Clear();
            GridLinks.Rows.Clear();
            try
            {
                foreach (EmailSendSummary send in EmailTrackingServices.Store.Sends(FromUtc(), ToUtc(), SelectedKind()))
                {
                    int index = GridSends.Rows.Add(
                        When(send.CreatedUtc),
                        // A resend is marked in the Type column.
                        send.IsResend ? Strings.EmailResults_Kind_Resend : KindName(send.Kind),
                        send.Subject,
                        send.Sent.ToString(),
                        send.Delivered.ToString(),
                        send.Bounced.ToString(),
                        send.Opens.ToString(),
                        send.UniqueOpens.ToString(),
                        send.Clicks.ToString(),
                        send.CombinedOpens.ToString(),
                        send.CombinedClicks.ToString());
                    // The PublicId is kept on the row. It is the key for links, schedule and
                    // cancel.
                    GridSends.Rows[index].Tag = send.PublicId;
                }
            }
            catch (Exception error)
            {
                // Rows added before a failure stay in the grid, and the rest of the method still
                // runs.
                SimpleFileLogger.LogError("Email Results could not be loaded.", error);
            }

            if (GridSends.Rows.Count > 0)
            {
                // The first row is the newest send. Selecting it gives the links and schedule
                // something to show. With no rows, those helpers return early because the id is
                // empty.
                GridSends.Rows[0].Selected = true;
            }
            ShowLinks();
            ShowSchedule();
            // History is reloaded with whatever text is in the person box at the time.
            ShowHistory();
        }

        private void ShowSchedule()
        {
            // The reset comes first, so every early return leaves the label blank and the button
            // disabled. Only the scheduled case below turns the button on.
            LabelSchedule.Text = string.Empty;
            ButtonCancelResend.Enabled = false;
            string sendId = SelectedSendId();
            if (sendId.Length == 0)
            {
                return;
            }
            try
            {
                EmailResendSchedule schedule = EmailTrackingServices.Store.ResendSchedule(sendId);
                // The status must equal "scheduled" exactly; the comparison is ordinal and
                // case-sensitive.
                if (schedule != null && schedule.Status == "scheduled")
                {
                    // The due time is converted to local time and shown as a date only.
                    string date = schedule.DueUtc.ToLocalTime().ToString("yyyy-MM-dd");
                    // NoOpen gets the open wording; every other audience gets the click wording.
                    string pattern = schedule.Audience == EmailResendAudience.NoOpen
                        ? Strings.EmailResults_ScheduleOpen
                        : Strings.EmailResults_ScheduleClick;
                    LabelSchedule.Text = string.Format(pattern, date);
                    ButtonCancelResend.Enabled = true;
                    return;
                }

                // Not queued any more. If this row is the copy a resend made, say whose it
                // is, so the report is not read as two different mailings.
                EmailSendRecord row = EmailTrackingServices.Store.FindSend(sendId);
                if (row != null && row.ParentPublicId.Length > 0)
                {
                    EmailSendRecord original = EmailTrackingServices.Store.FindSend(row.ParentPublicId);
                    // If the parent send can no longer be found, the row's own subject is used
                    // instead.
                    string subject = original == null ? row.Subject : original.Subject;
                    LabelSchedule.Text = string.Format(Strings.EmailResults_LinkedResend, subject);
                }
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Email Results could not load a scheduled resend.", error);
            }
        }

        private void ShowLinks()
        {
            GridLinks.Rows.Clear();
            string sendId = SelectedSendId();
            if (sendId.Length == 0)
            {
                return;
            }
            try
            {
                // The store is asked for at most twenty links for this send.
                foreach (EmailLinkTotal link in EmailTrackingServices.Store.TopLinks(sendId, 20))
                {
                    GridLinks.Rows.Add(link.Url, link.Clicks.ToString());
                }
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Email Results could not load links.", error);
            }
        }

        private void ShowHistory()
        {
            GridHistory.Rows.Clear();
            try
            {
                // The person text is passed exactly as typed, without trimming.
                foreach (EmailPersonRow row in EmailTrackingServices.Store.PersonHistory(TextBoxPerson.Text))
                {
                    GridHistory.Rows.Add(
                        When(row.WhenUtc),
                        // A resend shows under its own name here, as in the sends grid.
                        row.IsResend ? Strings.EmailResults_Kind_Resend : KindName(row.Kind),
                        row.Subject,
                        row.Opened ? Strings.EmailResults_Csv_Yes : Strings.EmailResults_Csv_No,
                        row.OpenCount.ToString(),
                        When(row.FirstOpenUtc),
                        When(row.LastOpenUtc),
                        row.Link,
                        row.ClickCount.ToString(),
                        When(row.FirstClickUtc),
                        When(row.LastClickUtc));
                }
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Email Results could not load a person.", error);
            }
        }

        private IReadOnlyList<EmailExportRow> LoadExport()
        {
            // KindName is passed as a delegate, along with the resend word, so exported rows name
            // their type the same way the grids do.
            return EmailTrackingServices.Store.Export(
                FromUtc(),
                ToUtc(),
                SelectedKind(),
                TextBoxPerson.Text,
                KindName,
                Strings.EmailResults_Kind_Resend);
        }

        /// <summary>
        /// A new object is built on each call. The sixteen headers are passed to ToCsv in this
        /// order.
        /// </summary>
        private EmailCsvWords CsvWords() => new EmailCsvWords
        {
            Yes = Strings.EmailResults_Csv_Yes,
            No = Strings.EmailResults_Csv_No,
            Headers = new[]
            {
                Strings.EmailResults_Csv_When,
                Strings.EmailResults_Csv_Type,
                Strings.EmailResults_Csv_Subject,
                Strings.EmailResults_Csv_Email,
                Strings.EmailResults_Csv_Name,
                Strings.EmailResults_Csv_Sent,
                Strings.EmailResults_Csv_Delivered,
                Strings.EmailResults_Csv_Bounced,
                Strings.EmailResults_Csv_Opened,
                Strings.EmailResults_Csv_OpenCount,
                Strings.EmailResults_Csv_FirstOpen,
                Strings.EmailResults_Csv_LastOpen,
                Strings.EmailResults_Csv_Link,
                Strings.EmailResults_Csv_ClickCount,
                Strings.EmailResults_Csv_FirstClick,
                Strings.EmailResults_Csv_LastClick
            }
        };

        private string SelectedSendId()
        {
            if (GridSends.SelectedRows.Count == 0)
            {
                return string.Empty;
            }
            // MultiSelect is off, so there is at most one selected row. A missing or non-string
            // Tag gives an empty id, the same as no selection.
            return GridSends.SelectedRows[0].Tag as string ?? string.Empty;
        }

        private EmailSendKind? SelectedKind()
        {
            KindChoice choice = ComboKind.SelectedItem as KindChoice;
            // This is null both when nothing is selected and when the "all" entry is chosen.
            return choice == null ? (EmailSendKind?)null : choice.Kind;
        }

        // The date pickers carry a time, so the range is written out on both edges rather
        // than left to whatever the control holds. From starts at midnight, and the To day
        // is taken through to its last tick.
        private DateTime FromUtc()
        {
            // Only the date part of the picker is kept. It is read as local time and then
            // converted to UTC, so the day boundary is the local calendar day the volunteer
            // picked, not a shifted one.
            return DateTime.SpecifyKind(DateFrom.Value.Date, DateTimeKind.Local).ToUniversalTime();
        }

        private DateTime ToUtc()
        {
            // For a picked day, adding one day and removing one tick gives 23:59:59.9999999 local
            // time on that day. That value is then converted to UTC, so sends late in the evening
            // are still included.
            return DateTime.SpecifyKind(DateTo.Value.Date.AddDays(1).AddTicks(-1), DateTimeKind.Local).ToUniversalTime();
        }

        private static string KindName(EmailSendKind kind)
        {
            // Other, and any value not listed, falls to the default wording.
            switch (kind)
            {
                case EmailSendKind.Newsletter: return Strings.EmailResults_Kind_Newsletter;
                case EmailSendKind.NewsletterAndCalendar: return Strings.EmailResults_Kind_NewsletterAndCalendar;
                case EmailSendKind.WelcomeSeries: return Strings.EmailResults_Kind_WelcomeSeries;
                case EmailSendKind.Poll: return Strings.EmailResults_Kind_Poll;
                default: return Strings.EmailResults_Kind_Other;
            }
        }

        private static string When(DateTime? value)
        {
            // Values are shown in local time as yyyy-MM-dd HH:mm. Null gives an empty cell, for
            // example a first open that never happened.
            return value.HasValue ? value.Value.ToLocalTime().ToString("yyyy-MM-dd HH:mm") : string.Empty;
        }

        private static string When(DateTime value)
        {
            // The cast always has a value, so this overload never returns empty.
            return When((DateTime?)value);
        }

        /// <summary>
        /// This is the item type the kind list holds. The ComboBox displays ToString, so Text is
        /// what the volunteer sees, while Kind is what SelectedKind returns.
        /// </summary>
        private sealed class KindChoice
        {
            public KindChoice(EmailSendKind? kind, string text)
            {
                Kind = kind;
                Text = text;
            }

            public EmailSendKind? Kind { get; }
            public string Text { get; }
            public override string ToString() => Text;
        }
    }
}
