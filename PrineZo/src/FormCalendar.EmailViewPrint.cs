/*
 * Builds the calendar's birthday and anniversary cell labels and deletes birthday and anniversary
 * rows. It also emails, views, previews and prints the newest calendar document, and opens the
 * church events editor and the wall calendar. The label helpers work as a pair:
 * PeopleForCalendarLabels loads every referenced person once, and the cell-text methods use that
 * map plus name counts to add tie-breaking details only to names that repeat. The email, view and
 * print paths each pick the most recently written file in the tenant calendar folder. Printing
 * runs as confirm, optional preview, printer choice, Word printer selection, PrintOut, then
 * CloseWordQuietly in a finally block.
 */
using Google.Apis.Calendar.v3.Data;
using MimeKit;
using static PrineZo.PeopleDatabase;
using static PrineZo.PrineZoDatabase;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

public partial class FormCalendar : Form
{
    /// <summary>
    /// Gathers each positive person id once from all birthdays and from both partners of every
    /// anniversary, then loads those people in one database call. Example: a birthday for person 7
    /// and an anniversary for husband 7 and wife 9 give ids [7, 9]. Ids of zero or less are skipped
    /// because they reference no person.
    /// </summary>
    private static Dictionary<int, Person> PeopleForCalendarLabels(Dictionary<int, List<Birthday>> birthdaysByDay, Dictionary<int, List<Anniversary>> anniversariesByDay)
    {
        List<int> ids = new();
        foreach (List<Birthday> day in birthdaysByDay.Values)
        {
            foreach (Birthday birthday in day)
            {
                if (birthday.PersonId > 0 && !ids.Contains(birthday.PersonId))
                {
                    ids.Add(birthday.PersonId);
                }
            }
        }

        foreach (List<Anniversary> day in anniversariesByDay.Values)
        {
            foreach (Anniversary anniversary in day)
            {
                if (anniversary.HusbandPersonId > 0 && !ids.Contains(anniversary.HusbandPersonId))
                {
                    ids.Add(anniversary.HusbandPersonId);
                }

                if (anniversary.WifePersonId > 0 && !ids.Contains(anniversary.WifePersonId))
                {
                    ids.Add(anniversary.WifePersonId);
                }
            }
        }

        // People returned with a non-positive id are dropped, and a repeated id keeps the last
        // person returned, so the map has at most one entry per id.
        Dictionary<int, Person> byId = new();
        foreach (Person person in PeopleDatabase.Instance.GetPeopleByIds(ids))
        {
            if (person.PersonId > 0)
            {
                byId[person.PersonId] = person;
            }
        }

        return byId;
    }

    /// <summary>
    /// Appends a tie-breaker only when the name key was counted more than once. Example: two "Ann
    /// Lee" birthdays give a count of 2, so each label gets household, phone, email or comment
    /// details from its person. The duplicate flag still reaches WithTie when the tie is empty,
    /// which happens when the person id is not positive or the person was not loaded.
    /// </summary>
    private static string BirthdayCellText(Birthday birthday, Dictionary<string, int> nameCounts, Dictionary<int, Person> people)
    {
        string label = string.Format(Strings.Gen_Calendar_Birthday, birthday.FirstName, birthday.LastName);
        string key = PersonIdentity.NameKey(birthday.FirstName, birthday.LastName);
        bool duplicate = nameCounts.TryGetValue(key, out int n) && n > 1;
        string tie = string.Empty;
        if (duplicate && birthday.PersonId > 0 && people.TryGetValue(birthday.PersonId, out Person person))
        {
            tie = PersonIdentity.TieBreaker(person.HouseholdName, person.CellPhone, person.Email, person.Comments);
        }

        return PersonIdentity.WithTie(label, tie, duplicate);
    }

    /// <summary>
    /// Duplicates are judged by the full couple key, but the tie-breaker details come only from the
    /// husband's person record; the wife's id plays no part here.
    /// </summary>
    private static string AnniversaryCellText(Anniversary anniversary, Dictionary<string, int> nameCounts, Dictionary<int, Person> people)
    {
        string label = string.Format(Strings.Gen_Calendar_Anniversary, anniversary.HusbandFirstName, anniversary.WifeFirstName, anniversary.LastName);
        bool duplicate = nameCounts.TryGetValue(AnniversaryNameKey(anniversary), out int n) && n > 1;
        string tie = string.Empty;
        if (duplicate && anniversary.HusbandPersonId > 0 && people.TryGetValue(anniversary.HusbandPersonId, out Person person))
        {
            tie = PersonIdentity.TieBreaker(person.HouseholdName, person.CellPhone, person.Email, person.Comments);
        }

        return PersonIdentity.WithTie(label, tie, duplicate);
    }

    /// <summary>
    /// Joins the husband's name key and the normalized, lower-cased wife first name with a newline.
    /// Two couples sharing a husband name and surname but with different wives therefore get
    /// different keys and do not count as duplicates. The counts are read back with this same key.
    /// </summary>
    private static string AnniversaryNameKey(Anniversary anniversary)
    {
        return PersonIdentity.NameKey(anniversary.HusbandFirstName, anniversary.LastName) + "\n" + PersonIdentity.Normalize(anniversary.WifeFirstName).ToLowerInvariant();
    }

    /// <summary>
    /// Confirms, then resolves the database row to delete from the form's remembered ids. The ids
    /// are reset only after a successful delete, so a failed lookup leaves them as they were.
    /// </summary>
    private void ButtonBirthdayAnniversaryDelete_Click(object sender, EventArgs e)
    {
        string lastName = TextBoxBirthdayAnniversaryLastName.Text.Trim();
        string firstNameOne = TextBoxBirthdayAnniversaryFirstNameOne.Text.Trim();
        // In birthday mode the second first name is ignored, so the prompt reads "First Last". For
        // an anniversary it reads "First & Second Last".
        string firstNameTwo = RadioButtonSelectBirthday.Checked ? string.Empty : TextBoxBirthdayAnniversaryFirstNameTwo.Text.Trim();
        string display = firstNameTwo.Length > 0 ? $"{firstNameOne} & {firstNameTwo} {lastName}" : firstNameOne + " " + lastName;
        string response = PrineZoMain.Instance.PromptForResponse("Delete Birthday or Anniverary", DeleteConfirmText.Ask(display, null), "Yes", false, "", "No", false, "", false);
        // Any answer other than exactly "Yes" cancels, including a closed dialog.
        if (response is not "Yes")
        {
            return;
        }

        if (RadioButtonSelectBirthday.Checked)
        {
            // With neither a row id nor a person id known, the birthday is looked up from the
            // names typed on the form.
            if (_birthdayRowId <= 0 && _birthdayPersonId <= 0)
            {
                _birthdayRowId = FindBirthdayRowByName();
            }

            // Priority order: the stored row id, then a lookup by person id, otherwise 0, which
            // triggers the message below.
            int rowId = _birthdayRowId > 0 ? _birthdayRowId : _birthdayPersonId > 0 ? PrineZoDatabase.Instance.FindBirthdayIdByPersonId(_birthdayPersonId) : 0;
            if (rowId <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Birthday", Strings.Get("Calendar_NeedPerson"), "OK", false, string.Empty, "", false, "", false);
                return;
            }

            PrineZoDatabase.Instance.DeleteBirthdayById(rowId);
            _birthdayRowId = 0;
            _birthdayPersonId = 0;
        }
        else
        {
            // Anniversaries try the row id, then the husband's id, then the wife's id. Unlike
            // birthdays, they have no fallback to the typed names.
            int rowId = _anniversaryRowId > 0 ? _anniversaryRowId : _anniversaryHusbandPersonId > 0 ? PrineZoDatabase.Instance.FindAnniversaryIdByPersonId(_anniversaryHusbandPersonId) : _anniversaryWifePersonId > 0 ? PrineZoDatabase.Instance.FindAnniversaryIdByPersonId(_anniversaryWifePersonId) : 0;
            if (rowId <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Anniversary", Strings.Get("Calendar_NeedPerson"), "OK", false, string.Empty, "", false, "", false);
                return;
            }

            PrineZoDatabase.Instance.DeleteAnniversaryById(rowId);
            _anniversaryRowId = 0;
            _anniversaryHusbandPersonId = 0;
            _anniversaryWifePersonId = 0;
        }
    }

    /// <summary>
    /// The locked label simply follows the checkbox state.
    /// </summary>
    private void CheckBoxEventsAnniversaries_CheckedChanged(object sender, EventArgs e)
    {
        if (CheckBoxEventsAnniversaries.Checked)
        {
            LabelEventsAnniversariesLocked.Visible = true;
        }
        else
        {
            LabelEventsAnniversariesLocked.Visible = false;
        }
    }

    private static string PathToCalendarWordDocuments => ChurchTenantService.Instance.CalendarFolder;

    /// <summary>
    /// Attaches the newest .docx and, if one exists, the newest .pdf from the calendar folder, then
    /// sends them and turns the outcome into a title and text. The finally block hides the progress
    /// bar on every path, including exceptions. The result prompt is shown after that, and it is
    /// skipped only when the send was declined.
    /// </summary>
    private async Task SendCalendarWordDocumentByEmail(string receiptientAddress)
    {
        string resultTitle = "Error";
        string resultText = "The calendar was not sent.";
        bool showResult = true;
        try
        {
            ProgressBarEmailCalendarToMelronorInfo.Visible = true;
            ProgressBarEmailCalendarToMelronorInfo.Value = 10;
            // The refresh runs through the form's Invoke so the bar is repainted before the folder
            // scans.
            Invoke(new MethodInvoker(() => ProgressBarEmailCalendarToMelronorInfo.Refresh()));
            ProgressBarEmailCalendarToMelronorInfo.Value = 30;
            // If the calendar folder is missing, this throws, and the catch below reports it
            // through CalendarMailDelivery.FailureText.
            string newestFile = NewestCalendarFile("*.docx");
            string newestPdfFile = NewestCalendarFile("*.pdf");
            if (newestFile.Length == 0)
            {
                resultText = "No Calendar document found.";
                SimpleFileLogger.LogInfo(ErrorReport.Redact(resultText, ErrorReportMailer.SecretsForRedaction()));
            }
            else
            {
                // With no PDF, newestPdfFile is an empty string, File.Exists returns false, and
                // only the Word file is sent.
                if (!System.IO.File.Exists(newestPdfFile))
                {
                    SimpleFileLogger.LogInfo(ErrorReport.Redact("Calendar PDF was not found, so only the Word file was attached.", ErrorReportMailer.SecretsForRedaction()));
                }

                // The Word file always comes first. The PDF is added with an application/pdf media
                // type.
                List<MinistryOutboundMail.OutgoingFile> files = new()
                {
                    new MinistryOutboundMail.OutgoingFile(newestFile, string.Empty, string.Empty)
                };
                if (System.IO.File.Exists(newestPdfFile))
                {
                    string pdfPath = newestPdfFile;
                    files.Add(new MinistryOutboundMail.OutgoingFile(pdfPath, "application", "pdf"));
                }

                ProgressBarEmailCalendarToMelronorInfo.Value = 60;
                // The file name without its extension is used both as the subject and inside the
                // body text.
                string title = System.IO.Path.GetFileNameWithoutExtension(newestFile);
                // ConfigureAwait(true) resumes on the UI thread, which the progress bar updates
                // and the prompts below rely on.
                var outcome = await MinistryOutboundMail.SendFilesAsync(
                    "Calendar email",
                    receiptientAddress,
                    title,
                    string.Format(CultureInfo.CurrentCulture, Strings.Gen_Email_CalendarAttached, title),
                    files).ConfigureAwait(true);
                // Order matters: Declined suppresses any dialog, and Queued is tested before
                // Accepted so a queued message keeps its own title and text. Anything else shows
                // the outcome's user text under the "Error" title.
                if (outcome.Declined)
                {
                    showResult = false;
                }
                else if (outcome.Queued)
                {
                    resultTitle = MinistryOutboundMail.OutcomeTitle(outcome, "Success!", "Error");
                    resultText = outcome.UserText;
                }
                else if (outcome.Accepted)
                {
                    resultTitle = "Success!";
                    resultText = string.Format(CultureInfo.CurrentCulture, Strings.Calendar_EmailSent_Text, outcome.Recipient);
                    // Example: a message id "abc" adds " Message id abc." to the success text.
                    if (outcome.MessageId.Length > 0)
                    {
                        resultText = resultText + " Message id " + outcome.MessageId + ".";
                    }

                    if (outcome.SizeWarning.Length > 0)
                    {
                        resultText = resultText + " " + outcome.SizeWarning;
                    }
                }
                else
                {
                    resultText = outcome.UserText;
                }
            }
        }
        catch (Exception e)
        {
            resultTitle = "Error";
            resultText = CalendarMailDelivery.FailureText(e);
            SimpleFileLogger.LogError(resultText, e);
        }
        finally
        {
            ProgressBarEmailCalendarToMelronorInfo.Value = 0;
            ProgressBarEmailCalendarToMelronorInfo.Visible = false;
        }

        if (showResult)
        {
            PrineZoMain.Instance.PromptForResponse(resultTitle, resultText, "OK", false, string.Empty, "", false, "", false);
        }
    }

    /// <summary>
    /// Returns the full path of the most recently written file matching the pattern, or an empty
    /// string when there is none. GetFiles searches only the top level of the folder and throws
    /// when the folder is missing, so callers must handle that.
    /// </summary>
    private static string NewestCalendarFile(string pattern)
    {
        string[] files = System.IO.Directory.GetFiles(PathToCalendarWordDocuments, pattern);
        string newest = files.OrderByDescending(f => new System.IO.FileInfo(f).LastWriteTime).FirstOrDefault();
        if (!string.IsNullOrEmpty(newest))
        {
            return newest;
        }

        return string.Empty;

    }

    /// <summary>
    /// This handler is async void, so the send method catches its own failures. An invalid address
    /// stops here before any prompt is shown.
    /// </summary>
    private async void ButtonEmailCalendar_Click(object sender, EventArgs e)
    {
        if (!TryCalendarDestination(out string destination))
        {
            return;
        }

        string response = PrineZoMain.Instance.PromptForResponse("Email Calendar", "Email Calendar to " + destination + "?", "Yes", false, "", "No", false, "", false);
        if (response == "Yes")
        {
            await SendCalendarWordDocumentByEmail(destination).ConfigureAwait(true);
        }
    }

    /// <summary>
    /// The text is trimmed before validation. When it fails, a guidance prompt appears and false is
    /// returned, with destination still holding the trimmed text.
    /// </summary>
    private bool TryCalendarDestination(out string destination)
    {
        destination = (TextBoxCalendarEmail.Text ?? string.Empty).Trim();
        if (GivingStatementBuilder.LooksLikeEmail(destination))
        {
            return true;
        }

        PrineZoMain.Instance.PromptForResponse("Church Calendar", "Enter an email address. Church Email fills the ministry address. My email fills the signed-in person's address.", "Continue", false, "", "", false, "", false);
        return false;
    }

    /// <summary>
    /// Opens the newest .docx in a visible Word window in print layout, then waits on a modal
    /// prompt. Word is closed and quit as soon as the user presses OK. Only folder errors are
    /// caught around the scan; the COM references are released in the finally block either way.
    /// </summary>
    private void ViewMonthlyCalendar()
    {
        string newestFile = string.Empty;
        try
        {
            string[] files = System.IO.Directory.GetFiles(PathToCalendarWordDocuments, "*.docx");
            newestFile = files.OrderByDescending(f => new System.IO.FileInfo(f).LastWriteTime).FirstOrDefault();
        }
        catch (Exception)
        {
            PrineZoMain.Instance.PromptForResponse("Error", "Cannot find any Calendars.", "OK", false, string.Empty, "", false, "", false);
            return;
        }

        // FirstOrDefault yields null when the folder has no .docx files, which leads to the
        // message below.
        if (newestFile != null)
        {
            Microsoft.Office.Interop.Word.Application wordApp = null;
            Microsoft.Office.Interop.Word.Document wordDoc = null;
            try
            {
                wordApp = OfficeApplicationMissing.OpenWord();
                wordDoc = wordApp.Documents.Open(newestFile);
                wordDoc.ActiveWindow.View.Type = Microsoft.Office.Interop.Word.WdViewType.wdPrintView;
                wordApp.Visible = true;

                // The prompt blocks until the user is done reading. The document is closed right
                // after, so the Word window does not stay open.
                PrineZoMain.Instance.PromptForResponse("Calendar Displayed", "Calendar displayed.  Press OK to continue.", "OK", false, string.Empty, "", false, "", false);
                CloseViewedCalendarDocument(wordDoc);
                QuitViewedCalendarWord(wordApp);
            }
            catch (OfficeApplicationMissingException e)
            {
                OfficeApplicationMissing.Show(this, e.Program);
            }
            finally
            {
                ReleaseCalendarCom(wordDoc);
                ReleaseCalendarCom(wordApp);
            }
        }
        else
        {
            PrineZoMain.Instance.PromptForResponse("Error", "No Calendar document found.", "OK", false, string.Empty, "", false, "", false);
        }
    }

    /// <summary>
    /// Tests whether the event overlaps the half-open range from this day's midnight to the next
    /// midnight. Timed events use the DateTime of their offset value, and all-day events parse the
    /// Date string with the invariant culture. An event without a start never matches.
    /// </summary>
    private static bool GoogleEventTouchesDay(Event calendarEvent, DateTime day)
    {
        DateTime dayStart = day.Date;
        DateTime dayEnd = dayStart.AddDays(1);
        DateTime? startTime = calendarEvent.Start?.DateTimeDateTimeOffset?.DateTime;
        DateTime? endTime = calendarEvent.End?.DateTimeDateTimeOffset?.DateTime;
        if (!startTime.HasValue && DateTime.TryParse(calendarEvent.Start?.Date, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime startDate))
        {
            startTime = startDate;
        }

        if (!endTime.HasValue && DateTime.TryParse(calendarEvent.End?.Date, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime endDate))
        {
            endTime = endDate;
        }

        if (!startTime.HasValue)
        {
            return false;
        }

        DateTime start = startTime.Value;
        // A missing end, or an end not after the start, becomes one minute past the start, so a
        // zero-length event still counts on its own day.
        DateTime end = endTime ?? start;
        if (end <= start)
        {
            end = start.AddMinutes(1);
        }

        // Example: an all-day event from 00:00 to the next 00:00 touches that day. On the
        // following day, end equals dayStart, so end > dayStart fails and it does not match.
        return start < dayEnd && end > dayStart;
    }

    private async void ButtonViewCalendar_Click(object sender, EventArgs e)
    {
        // OpenMenuAsync wraps the work. Viewing runs synchronously inside it and returns an
        // already completed task.
        await OpenMenuAsync(ButtonViewCalendar, () =>
        {
            ViewMonthlyCalendar();
            return Task.CompletedTask;
        });
    }

    private async void ButtonPrintCalendar_Click(object sender, EventArgs e)
    {
        // "Yes" prints directly and "Preview" previews first; every other answer returns without
        // opening Word.
        string response = PrineZoMain.Instance.PromptForResponse("Print Calendar", "Print the most recent calendar?", "Yes", false, "", "Preview", false, "No", false);
        bool preview = string.Equals(response, "Preview", StringComparison.Ordinal);
        if (!preview && !string.Equals(response, "Yes", StringComparison.Ordinal))
        {
            return;
        }

        await OpenMenuAsync(ButtonPrintCalendar, () =>
        {
            // After the preview's Word instance has been closed, printing starts a new one. A
            // declined or failed preview prints nothing.
            if (preview && !PreviewMonthlyCalendar())
            {
                return Task.CompletedTask;
            }

            PrintMonthlyCalendar();
            return Task.CompletedTask;
        });
    }

    // Opens the newest calendar read-only in Word's own print preview and asks whether to print it.
    private bool PreviewMonthlyCalendar()
    {
        if (!TryLatestCalendarDocument(out string documentPath))
        {
            return false;
        }

        Microsoft.Office.Interop.Word.Application wordApp = null;
        Microsoft.Office.Interop.Word.Document wordDoc = null;
        // This form would otherwise stay above Word's preview window.
        bool wasTopMost = TopMost;
        try
        {
            // TopMost is lowered for the duration so Word's preview window can come to the front.
            TopMost = false;
            wordApp = OfficeApplicationMissing.OpenWord();
            wordApp.Visible = true;
            wordApp.DisplayAlerts = Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsNone;
            // Read-only opening and the disabled alerts keep Word from prompting while the preview
            // is shown.
            wordDoc = wordApp.Documents.Open(documentPath, ReadOnly: true);
            if (wordDoc == null)
            {
                throw new InvalidOperationException("The calendar could not be opened.");
            }

            // The modal prompt blocks until the user chooses. Only the exact "Print" answer
            // returns true.
            wordDoc.PrintPreview();
            wordApp.Activate();
            string choice = PrineZoMain.Instance.PromptForResponse("Print Preview", "Preview is open. Print this calendar?", "Close", false, "", "Print", false, "", false);
            return string.Equals(choice, "Print", StringComparison.Ordinal);
        }
        catch (OfficeApplicationMissingException e)
        {
            OfficeApplicationMissing.Show(this, e.Program);
            return false;
        }
        catch (Exception e)
        {
            SimpleFileLogger.LogError("Calendar print preview failed", e);
            PrineZoMain.Instance.PromptForResponse("Print Preview", "The calendar could not be previewed.", "OK", false, string.Empty, "", false, "", false);
            return false;
        }
        finally
        {
            // Closed without saving so Word never asks to save the document.
            CloseWordQuietly(wordDoc, wordApp);
            // The form may have been disposed while the prompt was open, so TopMost is restored
            // only on a live form.
            if (!IsDisposed)
            {
                TopMost = wasTopMost;
            }
        }
    }

    // Prints the newest calendar on the printer and settings the user picks.
    private void PrintMonthlyCalendar()
    {
        if (!TryLatestCalendarDocument(out string documentPath))
        {
            return;
        }

        // The printer is chosen before Word starts, so cancelling the choice never launches Word.
        if (!WindowsPrinterChoice.TryChoose(this, out WindowsPrinterChoice.Choice choice))
        {
            return;
        }

        const string printJobTitle = "Calendar print job sent to printer.";
        Microsoft.Office.Interop.Word.Application wordApp = null;
        Microsoft.Office.Interop.Word.Document wordDoc = null;
        bool printed = false;
        try
        {
            wordApp = OfficeApplicationMissing.OpenWord();
            // Word stays hidden and silent during printing.
            wordApp.Visible = false;
            wordApp.DisplayAlerts = Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsNone;
            wordDoc = wordApp.Documents.Open(documentPath, ReadOnly: true);
            if (wordDoc == null)
            {
                throw new InvalidOperationException("The calendar could not be opened.");
            }

            // If the printer cannot be selected, an exception is thrown that lands in the general
            // catch, which shows the printer-connection message.
            SelectWordPrinter(wordApp, choice.PrinterName);
            PrintWordDocument(wordDoc, choice);
            printed = true;
        }
        catch (OfficeApplicationMissingException e)
        {
            OfficeApplicationMissing.Show(this, e.Program);
        }
        catch (Exception e)
        {
            SimpleFileLogger.LogError("Calendar print failed", e);
            PrineZoMain.Instance.PromptForResponse("Print Calendar", "The calendar could not be sent to the printer. Check that the printer is connected and try again.", "OK", false, string.Empty, "", false, "", false);
        }
        finally
        {
            // The document closes without saving - never prompts "save this document?" - and Word
            // is quit as well.
            CloseWordQuietly(wordDoc, wordApp);
        }

        // The success message appears only after Word has been closed and released.
        if (printed)
        {
            PrineZoMain.Instance.PromptForResponse("Print Job Sent", printJobTitle, "OK", false, string.Empty, "", false, "", false);
        }
    }

    /// <summary>
    /// Uses the same newest-.docx rule but logs folder errors. Both a missing folder and an empty
    /// folder show a message and return false with path empty.
    /// </summary>
    private bool TryLatestCalendarDocument(out string path)
    {
        path = string.Empty;
        try
        {
            string[] files = System.IO.Directory.GetFiles(PathToCalendarWordDocuments, "*.docx");
            path = files.OrderByDescending(f => new System.IO.FileInfo(f).LastWriteTime).FirstOrDefault() ?? string.Empty;
        }
        catch (Exception e)
        {
            SimpleFileLogger.LogError("Cannot find any calendars", e);
            PrineZoMain.Instance.PromptForResponse("Error", "Cannot find any Calendars.", "OK", false, string.Empty, "", false, "", false);
            return false;
        }

        if (string.IsNullOrEmpty(path))
        {
            PrineZoMain.Instance.PromptForResponse("Error", "No Calendar document found.", "OK", false, string.Empty, "", false, "", false);
            return false;
        }

        return true;
    }

    // FilePrintSetup picks the printer without making it the system default; ActivePrinter is
    // set directly only when Word did not take it, and the choice is checked afterwards.
    private static void SelectWordPrinter(Microsoft.Office.Interop.Word.Application wordApp, string printerName)
    {
        try
        {
            // WordBasic is reached late-bound through reflection, passing the printer name and 1
            // by the named arguments Printer and DoNotSetAsSysDefault. A failure here is only
            // logged, because the fallback below still gets a chance.
            object basic = wordApp.WordBasic;
            basic.GetType().InvokeMember("FilePrintSetup",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                basic,
                new object[] { printerName, 1 },
                null,
                System.Globalization.CultureInfo.InvariantCulture,
                new[] { "Printer", "DoNotSetAsSysDefault" });
        }
        catch (Exception e)
        {
            SimpleFileLogger.LogError("Word FilePrintSetup failed for " + printerName, e);
        }

        bool selected = false;
        try
        {
            selected = WindowsPrinterChoice.WordSelected(wordApp.ActivePrinter, printerName);
        }
        catch (Exception e)
        {
            SimpleFileLogger.LogError("Could not read Word's active printer", e);
        }

        // The fallback builds Word's ActivePrinter string from the printer name and its port.
        if (!selected)
        {
            wordApp.ActivePrinter = WindowsPrinterChoice.WordActivePrinter(printerName, WindowsPrinterChoice.PortOf(printerName));
        }

        // The final check throws if neither route selected the chosen printer, so a job never goes
        // to the wrong printer.
        if (!WindowsPrinterChoice.WordSelected(wordApp.ActivePrinter, printerName))
        {
            throw new InvalidOperationException("The chosen printer could not be selected.");
        }
    }

    /// <summary>
    /// Prints the whole document content with the chosen copies and collation; arguments set to
    /// Type.Missing leave Word's own defaults. Background is false, so Word finishes printing
    /// before the call returns; the caller closes the document right after.
    /// </summary>
    private static void PrintWordDocument(Microsoft.Office.Interop.Word.Document wordDoc, WindowsPrinterChoice.Choice choice)
    {
        object background = false;
        object append = false;
        object range = Microsoft.Office.Interop.Word.WdPrintOutRange.wdPrintAllDocument;
        object outputFileName = System.Type.Missing;
        object from = System.Type.Missing;   // From/To only apply when Range is a page range.
        object to = System.Type.Missing;
        object item = Microsoft.Office.Interop.Word.WdPrintOutItem.wdPrintDocumentContent;
        object copies = choice.Copies;
        object pages = System.Type.Missing;   // pages within the document to print - none limits it
        object pageType = Microsoft.Office.Interop.Word.WdPrintOutPages.wdPrintAllPages;
        object printToFile = false;
        object collate = choice.Collate;
        object activePrinterMacGX = System.Type.Missing;
        object manualDuplexPrint = false;
        object printZoomColumn = System.Type.Missing;
        object printZoomRow = System.Type.Missing;
        object printZoomPaperWidth = System.Type.Missing;
        object printZoomPaperHeight = System.Type.Missing;

        wordDoc.PrintOut(ref background, ref append, ref range,
            ref outputFileName, ref from, ref to, ref item, ref copies,
            ref pages, ref pageType, ref printToFile, ref collate,
            ref activePrinterMacGX, ref manualDuplexPrint, ref printZoomColumn,
            ref printZoomRow, ref printZoomPaperWidth, ref printZoomPaperHeight);
    }

    /// <summary>
    /// Closes the document and quits Word, both without saving, then releases both COM references.
    /// Each step has its own try, so a failure in one still lets the later steps run. Null
    /// arguments are skipped, so this also works when Word never opened.
    /// </summary>
    private void CloseWordQuietly(Microsoft.Office.Interop.Word.Document wordDoc, Microsoft.Office.Interop.Word.Application wordApp)
    {
        object saveChanges = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
        try
        {
            wordDoc?.Close(ref saveChanges, ref missing, ref missing);
        }
        catch (Exception e)
        {
            SimpleFileLogger.LogError("Could not close the calendar document", e);
        }

        try
        {
            wordApp?.Quit(ref saveChanges, ref missing, ref missing);
        }
        catch (Exception e)
        {
            SimpleFileLogger.LogError("Could not quit Word after the calendar print", e);
        }

        try
        {
            if (wordDoc != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(wordDoc);
            }

            if (wordApp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(wordApp);
            }
        }
        catch (Exception e)
        {
            SimpleFileLogger.LogError("Could not release Word after the calendar print", e);
        }
    }

    private void ButtonShowCreateNewCalendar_Click(object sender, EventArgs e)
    {
        // Reveals the panel for creating a new calendar.
        GroupBoxCreateNewCalendar.Visible = true;
    }
    private async void ButtonChurchEvents_Click(object sender, EventArgs e)
    {
        // Group choices and church events are read on a background thread. The editor is then
        // created and bound after the await, on the calling thread.
        await OpenMenuAsync(ButtonChurchEvents, async () =>
        {
            (List<(int, string)> groups, List<EventsDatabase.ChurchEventEditorRow> events) = await Task.Run(() =>
                (NotificationsDatabase.Instance.ListGroupChoices(), EventsDatabase.Instance.ListChurchEventsForEditor()));
            FormChurchEvents editor = new();
            editor.Bind(groups, events);
            return editor;
        }, form =>
        {
            // A null form means nothing was built, so no dialog is shown. Otherwise the using
            // block disposes the editor once the owned dialog closes.
            if (form == null)
            {
                return;
            }

            using (form)
            {
                OwnedDialog.Show(this, form);
            }
        }, true);
    }
    private async void ButtonWallCalendar_Click(object sender, EventArgs e)
    {
        await OpenMenuAsync(ButtonWallCalendar, async () =>
        {
            // An already open wall calendar is just brought up again, without reloading events.
            if (WallCalendarHost.IsOpen)
            {
                WallCalendarHost.Open();
                return;
            }

            // Read the saved church events off the UI thread before the wall calendar opens.
            FormApplicationSettings.SettingsData settings = FormApplicationSettings.Instance.UserSettings ?? new FormApplicationSettings.SettingsData();
            bool weekView = settings.WallCalendarWeekView;
            FormWallCalendar.EventLoad load = await Task.Run(() => FormWallCalendar.ReadEvents(weekView, DateTime.Today));
            WallCalendarHost.Open(load);
        });
    }
}
