/*
 * Builds a one-page landscape month calendar as a Word document through Office interop. It fills
 * each day cell with birthdays, anniversaries and public Google Calendar events, lays a seasonal
 * background picture behind the table, saves the document, converts it to PDF and publishes the
 * PDF. The create button asks for a month, picks the background by season or Easter month, calls
 * CreateCalendar and then refreshes the preview, while a shared progress bar is stepped throughout
 * and reset when the work ends. Small helpers close, quit and release Word objects used for
 * viewing. The rest of the file downloads and opens event attachments and keeps lock labels and
 * name fields in step with the form's check boxes and radio buttons.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;


namespace PrineZo
{
    public partial class FormCalendar : System.Windows.Forms.Form
    {
        #region Create Calendar

        /// <summary>
        /// Builds, saves and publishes the calendar for the given month and year, with
        /// backgroundImage as the fill of a picture shape behind the table. The table has 8 rows by
        /// 7 columns: row 1 is the merged title, row 2 holds the weekday names, and rows 3 to 8
        /// hold up to six weeks of days. An exception inside the main body shows a message, closes
        /// the document and quits Word, and the finally block releases both COM objects, so those
        /// failures end the method without throwing.
        /// </summary>
        public void CreateCalendar(int month, int year, string backgroundImage)
        {
            // Shows the bar first so progress is visible while Word starts; each exit path below
            // hides it again and sets its value to zero.
            ProgressBarCalendarCreation.Visible = true;
            UpdateProgressBar(ProgressBarCalendarCreation, 1);

            Microsoft.Office.Interop.Word.Application wordApp;
            Document wordDoc;

            try
            {
                // OpenWord throws OfficeApplicationMissingException when Word cannot be opened. In
                // that case the bar is reset, the user is told which program is missing, and the
                // method leaves without creating anything.
                wordApp = OfficeApplicationMissing.OpenWord();
            }
            catch (OfficeApplicationMissingException ex)
            {
                ProgressBarCalendarCreation.Visible = false;
                ProgressBarCalendarCreation.Value = 0;
                OfficeApplicationMissing.Show(this, ex.Program);
                return;
            }

            UpdateProgressBar(ProgressBarCalendarCreation, 5);

            Documents docs = wordApp.Documents;
            object missingFormat = Type.Missing;
            object missingTemplate = Type.Missing;
            object missingDocumentType = Type.Missing;
            object visible = Type.Missing;
            // Adds a blank document with every optional argument left as Type.Missing so Word uses
            // its defaults. The code below works through both wordDoc and wordApp.ActiveDocument,
            // which relies on the new document being the active one.
            wordDoc = docs.Add(ref missingFormat, ref missingTemplate, ref missingDocumentType, ref visible);
            UpdateProgressBar(ProgressBarCalendarCreation, 5);

            try
            {
                //----------------------------------- page setup
                wordApp.ActiveDocument.PageSetup.Orientation = WdOrientation.wdOrientLandscape;
                // Sizes are in points. 792 by 612 is an 11 by 8.5 inch landscape page, and
                // 36-point margins are half an inch each, leaving a 720 by 540 point text area
                // that later sizes the columns and the background shape.
                wordApp.ActiveDocument.PageSetup.PageWidth = 792;
                wordApp.ActiveDocument.PageSetup.PageHeight = 612;
                wordApp.ActiveDocument.PageSetup.TopMargin = 36;
                wordApp.ActiveDocument.PageSetup.BottomMargin = 36;
                wordApp.ActiveDocument.PageSetup.LeftMargin = 36;
                wordApp.ActiveDocument.PageSetup.RightMargin = 36;

                //---------------------------------- create table
                Microsoft.Office.Interop.Word.Range wordRange = wordDoc.Range(ref missing, ref missing);
                // Eight rows give the title row, the weekday row and six week rows. Six are needed
                // because a 31-day month starting on a Friday reaches row 8: offset 5 plus day 31
                // is cellIndex 36, and row (36 - 1) / 7 + 3 = 8.
                int totalRows = 8;
                int totalColumns = 7;
                // The table is inserted at the document's whole range. Borders and a 12-point base
                // font apply to every cell before later steps override single rows and cells.
                Table tableCalendar = wordDoc.Tables.Add(wordRange, totalRows, totalColumns, ref missing, ref missing);
                tableCalendar.Borders.Enable = 1;
                tableCalendar.Range.Font.Size = 12;
                UpdateProgressBar(ProgressBarCalendarCreation, 2);

                //--- make each cell the same width
                for (int i = 1; i <= totalColumns; i++)
                {
                    // Each column gets an equal share of the usable width: (792 - 36 - 36) / 7 is
                    // about 102.9 points.
                    tableCalendar.Columns[i].Width = (wordApp.ActiveDocument.PageSetup.PageWidth -
                       wordApp.ActiveDocument.PageSetup.LeftMargin - wordApp.ActiveDocument.PageSetup.RightMargin) / totalColumns;

                    UpdateProgressBar(ProgressBarCalendarCreation, 1);
                }

                //-------- set the height of all rows:
                tableCalendar.Rows[1].Height = wordApp.InchesToPoints(0.2f);
                // The title row is 0.2 inch (14.4 points) and the weekday row is 0.05 inch (3.6
                // points).
                tableCalendar.Rows[2].Height = wordApp.InchesToPoints(0.05f);
                // Height left after the margins and the title row: 612 - 36 - 36 - 14.4 = 525.6
                // points.
                float myHeight = wordApp.ActiveDocument.PageSetup.PageHeight - wordApp.ActiveDocument.PageSetup.TopMargin -
                    wordApp.ActiveDocument.PageSetup.BottomMargin - tableCalendar.Rows[1].Height;
                // The remainder is divided by all eight rows, not only the six week rows, and then
                // reduced by 7.2 points: 525.6 / 8 - 7.2 = 58.5 points per week row.
                float calCellHeight = ((myHeight / totalRows) - 7.2f);
                // Only rows 3 to 8, the week rows, get the computed height.
                for (int i = 3; i <= totalRows; i++)
                {
                    tableCalendar.Rows[i].Height = calCellHeight;
                    UpdateProgressBar(ProgressBarCalendarCreation, 1);
                }

                //------------------------------------ write calendar header and day-of-week numbers
                string monthTitle = string.Format(Strings.Gen_Calendar_Header, ChurchTenantService.Instance.ShortName, new DateTime(year, month, 1).ToString("MMMM yyyy", CultureInfo.CurrentCulture));
                // Merging cells 1 through 7 of row 1 turns the title row into one cell, so Cell(1,
                // 1) afterwards refers to the whole merged row.
                tableCalendar.Cell(1, 1).Merge(tableCalendar.Cell(1, 7));
                tableCalendar.Cell(1, 1).Range.Text = monthTitle;
                tableCalendar.Cell(1, 1).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
                tableCalendar.Cell(1, 1).Range.Font.Size = 18;
                tableCalendar.Cell(1, 1).Range.Font.Bold = 1;
                // AbbreviatedDayNames is ordered Sunday first in every culture. This matches the
                // DayOfWeek numbering used below to place days, so column 1 is always Sunday.
                string[] weeksdays = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames;

                for (int i = 0; i < weeksdays.Length; i++)
                {
                    tableCalendar.Cell(2, i + 1).Range.Text = weeksdays[i];
                    tableCalendar.Cell(2, i + 1).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
                    UpdateProgressBar(ProgressBarCalendarCreation, 1);
                }

                //-------- open next cell for each day of the month and fill it with calendar data
                DateTime calendarDate = new DateTime(year, month, 1);
                // DayOfWeek counts Sunday as 0 through Saturday as 6, so this is the number of
                // empty cells before day 1 in the first week row.
                int dayOfFirstDayOfWeek = (int)calendarDate.DayOfWeek;
                int totalDaysInMonth = DateTime.DaysInMonth(year, month);
                // Fetches events from the first of the month up to the first of the next month in
                // one call. The whole list is then scanned again for each day below.
                List<Google.Apis.Calendar.v3.Data.Event> events = PrineZoMain.Instance.GetGooglePublicCalendarEvents(calendarDate, calendarDate.AddMonths(1), true);
                // Birthday and anniversary lookups are keyed by day of month and are loaded only
                // when their check box is on. Otherwise an empty dictionary is used, so the
                // TryGetValue lookups below still work and find nothing.
                Dictionary<int, List<PrineZoDatabase.Birthday>> birthdaysDictionary = CheckBoxEventsBirthdays.Checked ? PrineZoDatabase.Instance.GetBirthdaysForMonth(month) : new Dictionary<int, List<PrineZoDatabase.Birthday>>();
                Dictionary<int, List<PrineZoDatabase.Anniversary>> anniversaryDictionary = CheckBoxEventsAnniversaries.Checked ? PrineZoDatabase.Instance.GetAnniversariesForMonth(month) : new Dictionary<int, List<PrineZoDatabase.Anniversary>>();
                // Name counts and the label-people map are computed once for the month. They are
                // then passed to BirthdayCellText and AnniversaryCellText for each entry shown.
                Dictionary<string, int> birthdayNamesList = CountBirthdayNames(birthdaysDictionary);
                Dictionary<string, int> anniversaryNamesList = CountAnniversaryNames(anniversaryDictionary);
                Dictionary<int, PeopleDatabase.Person> calendarLabelPeople = PeopleForCalendarLabels(birthdaysDictionary, anniversaryDictionary);

                for (int i = 1; i <= totalDaysInMonth; i++)
                {
                    // Maps day i to a row and column. For a month starting on a Wednesday (offset
                    // 3), day 1 gives cellIndex 4, row (4 - 1) / 7 + 3 = 3 and column 4. Day 4
                    // gives cellIndex 7, whose remainder 0 becomes column 7, Saturday. Day 5 gives
                    // cellIndex 8, row 4 and column 1.
                    int cellIndex = i + dayOfFirstDayOfWeek;
                    int myRow = (cellIndex - 1) / 7 + 3;
                    int myCol = cellIndex % 7;
                    // A remainder of 0 means the seventh cell of a week, which is Saturday.
                    if (myCol == 0)
                    {
                        myCol = 7;
                    }

                    // Stops placing days if a computed position would fall outside the 8 by 7
                    // table.
                    if (myRow > totalRows || myCol > totalColumns)
                    {
                        break;
                    }

                    // Each cell's text starts with the day number. Every birthday, anniversary and
                    // event line is appended after a newline character.
                    string calendarEventData = i.ToString();

                    //------ first add any birthdays or anniversaries for this day
                    try
                    {
                        // An entry is added only when its check box is on, the day has entries,
                        // and the entry's IncludeInCalendar flag is set. If an exception occurs
                        // here, a message is shown and the day still gets its number and events.
                        if (CheckBoxEventsBirthdays.Checked && birthdaysDictionary.TryGetValue(i, out List<PrineZoDatabase.Birthday> dayBirthdays))
                        {
                            foreach (PrineZoDatabase.Birthday myBirthday in dayBirthdays)
                            {
                                if (myBirthday.IncludeInCalendar)
                                {
                                    calendarEventData = calendarEventData + "\n" + BirthdayCellText(myBirthday, birthdayNamesList, calendarLabelPeople);
                                }
                            }
                        }

                        if (CheckBoxEventsAnniversaries.Checked && anniversaryDictionary.TryGetValue(i, out List<PrineZoDatabase.Anniversary> dayAnniversaries))
                        {
                            foreach (PrineZoDatabase.Anniversary myAnniversaries in dayAnniversaries)
                            {
                                if (myAnniversaries.IncludeInCalendar)
                                {
                                    calendarEventData = calendarEventData + "\n" + AnniversaryCellText(myAnniversaries, anniversaryNamesList, calendarLabelPeople);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        OwnedDialog.ShowMessage(this, "Create calendar birthdays and anniversaries exception: " + ex.ToString(), "Church Calendar", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    //------- now add any events to this day
                    List<Google.Apis.Calendar.v3.Data.Event> filteredEvents = new List<Google.Apis.Calendar.v3.Data.Event>();
                    // Keeps only events whose visibility passes the public filter and that
                    // GoogleEventTouchesDay reports for this day's date.
                    foreach (Google.Apis.Calendar.v3.Data.Event googleEvent in events)
                    {
                        if (PrineZo.Security.PublicEventFilter.IsPublicGoogle(googleEvent.Visibility) &&
                            GoogleEventTouchesDay(googleEvent, new DateTime(year, month, i)))
                        {
                            filteredEvents.Add(googleEvent);
                        }
                    }

                    try
                    {
                        foreach (Google.Apis.Calendar.v3.Data.Event googleEvent in filteredEvents)
                        {
                            string eventSummary = googleEvent.Summary;
                            // Events with no DateTimeDateTimeOffset, such as all-day events that
                            // carry only a date, fall back to the current time. Their start time
                            // is blanked below, so the fallback value never reaches the cell.
                            DateTime eventStart = googleEvent.Start.DateTimeDateTimeOffset != null ? googleEvent.Start.DateTimeDateTimeOffset.GetValueOrDefault().DateTime : DateTime.Now;
                            DateTime eventEnd = googleEvent.End.DateTimeDateTimeOffset != null ? googleEvent.End.DateTimeDateTimeOffset.GetValueOrDefault().DateTime : DateTime.Now;
                            string eventPlace = googleEvent.Location;
                            string eventDescription = googleEvent.Description;
                            string eventStartDate = eventStart.ToShortDateString();
                            string eventStartTime = eventStart.ToShortTimeString();
                            string eventEndTime = eventStart.ToShortTimeString();
                            IList<Google.Apis.Calendar.v3.Data.EventAttachment> attachments = googleEvent.Attachments;
                            bool isWorshipService = false;
                            // Exactly four summary titles mark an event as a worship service. Any
                            // other title, including one that differs only in case or spacing,
                            // counts as a church event. The two groups are shown or hidden by the
                            // worship services and church events check boxes.
                            if (eventSummary == "Morning Worship Service" || eventSummary == "Prayer - United Servants Classroom" || eventSummary == "Sunday School" || eventSummary == "Bible Study, Youth and God's Kids") { isWorshipService = true; }
                            else { isWorshipService = false; }

                            //-- truncate field over 30 characters (30 is a magic number for this program because it will fit on screen cell)
                            string eventActivity = eventSummary.Length > 30 ? eventSummary.Substring(0, 30) : eventSummary;

                            //-- if time is midnight, then there is no time for this field
                            if (eventStartTime == "12:00 AM" || googleEvent.Start.DateTimeDateTimeOffset == null)
                            {
                                // A start time that the current culture formats as exactly 12:00
                                // AM, or an event with no timed start, leaves only the title on
                                // the line.
                                eventStartTime = "";
                            }

                            // Both branches append the same text: the title of at most 30
                            // characters, a space, then the start time, for example Sunday School
                            // 9:45 AM. An event whose group's check box is off is skipped.
                            if (isWorshipService && CheckBoxEventsWorshipServices.Checked)
                            {
                                calendarEventData = calendarEventData + "\n" + eventActivity + " " + eventStartTime;
                            }
                            else if (!isWorshipService && CheckBoxEventsChurchEvents.Checked)
                            {
                                calendarEventData = calendarEventData + "\n" + eventActivity + " " + eventStartTime;
                            }
                        }
                    }

                    catch (Exception ex)
                    {
                        OwnedDialog.ShowMessage(this, "Create calendar events exception: " + ex.ToString(), "Church Calendar", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    //------- insert data into calendar cell
                    tableCalendar.Cell(myRow, myCol).Range.Text = calendarEventData;
                    // Setting Text replaces the whole cell, so formatting is applied afterwards.
                    // The cell is first set to regular 9-point text, and then the day number's
                    // characters are made bold at 14 points.
                    tableCalendar.Cell(myRow, myCol).Range.Font.Bold = 0;
                    tableCalendar.Cell(myRow, myCol).Range.Font.Size = 9;
                    tableCalendar.Cell(myRow, myCol).Range.Characters[1].Font.Bold = 1;
                    tableCalendar.Cell(myRow, myCol).Range.Characters[1].Font.Size = 14;
                    // Characters[1] and Characters[length of the day number] together cover the
                    // number. For day 12 they are characters 1 and 2; for day 5 both refer to
                    // character 1.
                    tableCalendar.Cell(myRow, myCol).Range.Characters[i.ToString().Length].Font.Bold = 1;
                    tableCalendar.Cell(myRow, myCol).Range.Characters[i.ToString().Length].Font.Size = 14;

                    //------- reduce space between first line of calendar cell date, and allow for up to 4 lines to the calendar cell
                    try
                    {
                        // Sets exact 9-point line spacing, with no space before or after, on the
                        // cell's paragraphs from the second up to but not including the last. For
                        // a cell of four paragraphs, paragraphs 2 and 3 change. Cells with two or
                        // fewer paragraphs are left as they are.
                        Cell currentCell = tableCalendar.Rows[myRow].Cells[myCol];
                        Microsoft.Office.Interop.Word.Paragraphs cellParagraphs = currentCell.Range.Paragraphs;
                        if (cellParagraphs.Count > 2)
                        {
                            for (int i2 = 2; i2 < cellParagraphs.Count; i2++)
                            {
                                Microsoft.Office.Interop.Word.Paragraph cellParagraph = cellParagraphs[i2];
                                cellParagraph.Format.LineSpacingRule = WdLineSpacing.wdLineSpaceExactly;
                                cellParagraph.Format.LineSpacing = 9;
                                cellParagraph.Format.SpaceBefore = 0;
                                cellParagraph.Format.SpaceAfter = 0;
                            }
                        }
                        // Progress steps once per day. An exception while spacing shows a message,
                        // and work continues with the next day.
                        UpdateProgressBar(ProgressBarCalendarCreation, 2);
                    }
                    catch (Exception ex)
                    {
                        OwnedDialog.ShowMessage(this, "Create calendar line spacing exception: " + ex.ToString(), "Church Calendar", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }


                }

                //------------------------------------ calendar table has been constructed
                tableCalendar.Range.Font.Color = WdColor.wdColorBlack;
                // Colors are applied once after all days are filled. The table gets black text and
                // borders, then the title row gets a dark red background and white text, which
                // overrides the black set for the whole table.
                tableCalendar.Borders.InsideColor = WdColor.wdColorBlack;
                tableCalendar.Borders.OutsideColor = WdColor.wdColorBlack;
                tableCalendar.Rows[1].Shading.BackgroundPatternColor = WdColor.wdColorDarkRed;
                tableCalendar.Rows[1].Range.Font.Color = WdColor.wdColorWhite;
                UpdateProgressBar(ProgressBarCalendarCreation, 2);
                //------------------------------------- determine word document size so can add a picture background to cells instead of a reusing the same background picture for all months
                float pageWidth = wordApp.ActiveDocument.PageSetup.PageWidth - wordApp.ActiveDocument.PageSetup.LeftMargin - wordApp.ActiveDocument.PageSetup.RightMargin;
                // The shape covers the 720 by 540 point text area rather than the full page. It is
                // offset by -0.01 inch, which is -0.72 points, up and to the left.
                float pageHeight = wordApp.ActiveDocument.PageSetup.PageHeight - wordApp.ActiveDocument.PageSetup.TopMargin - wordApp.ActiveDocument.PageSetup.BottomMargin;
                //------------------------------------- this function will position the picture flush agains the page edges
                float topSpace = wordApp.InchesToPoints(-0.01f);
                float leftSpace = wordApp.InchesToPoints(-0.01f);
                // The shape is filled with the chosen background picture and wrapped behind text,
                // so the table is drawn over it.
                Shape newShape = wordDoc.Shapes.AddShape(1, leftSpace, topSpace, pageWidth, pageHeight, ref missing);

                newShape.Fill.UserPicture(backgroundImage);

                newShape.Fill.Visible = Microsoft.Office.Core.MsoTriState.msoTrue;
                UpdateProgressBar(ProgressBarCalendarCreation, 2);
                newShape.WrapFormat.Type = WdWrapType.wdWrapBehind;
                UpdateProgressBar(ProgressBarCalendarCreation, 2);
                //---------------------------- save and convert to pdf
                var monthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);

                // The document path comes from the tenant service, using the culture's full month
                // name and the year. The PDF is later expected beside it with the same name and a
                // .pdf extension.
                var newCalendarDocPath = ChurchTenantService.Instance.CalendarDocumentPath(monthName, year);


                // Any existing file at that path is deleted before SaveAs2 writes the new
                // document.
                if (File.Exists(newCalendarDocPath))
                {
                    File.Delete(newCalendarDocPath);
                }
                UpdateProgressBar(ProgressBarCalendarCreation, 2);
                wordDoc.SaveAs2(newCalendarDocPath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                // Word is closed and quit before the PDF step, which receives only the saved path.
                // The bar reads 100 while the conversion and publishing run.
                wordDoc.Close(ref missing, ref missing, ref missing);
                wordApp.Quit(ref missing, ref missing, ref missing);
                ProgressBarCalendarCreation.Value = 100;
                PrineZoMain.Instance.CreatePdfFromWordDocument(newCalendarDocPath);
                // Publishes the PDF path, found by swapping the extension of the saved document's
                // path.
                ChurchMonthCalendar.Publish(Path.ChangeExtension(newCalendarDocPath, ".pdf"));


            }

            catch (OfficeApplicationMissingException ex)
            {
                // Close and Quit are attempted here, and in the general handler below, with any
                // exception from them ignored, so a failure while closing does not replace the
                // message already shown.
                OfficeApplicationMissing.Show(this, ex.Program);

                try
                {
                    if (wordDoc != null)
                    {
                        wordDoc.Close(ref missing, ref missing, ref missing);
                    }
                    if (wordApp != null)
                    {
                        wordApp.Quit(ref missing, ref missing, ref missing);
                    }
                }
                catch (Exception)
                {
                }
            }

            catch (Exception ex)
            {
                // Only ex.Message is shown here, whereas the per-day handlers above show the full
                // ex.ToString().
                OwnedDialog.ShowMessage(this, "Create calendar overall exception: " + ex.Message, "Church Calendar", MessageBoxButtons.OK, MessageBoxIcon.Information);
                try
                {
                    if (wordDoc != null)
                    {
                        wordDoc.Close(ref missing, ref missing, ref missing);
                    }
                    if (wordApp != null)
                    {
                        wordApp.Quit(ref missing, ref missing, ref missing);
                    }
                }
                catch (Exception)
                {
                }
            }

            finally
            {
                // Releases the runtime wrappers for the document and the application after Close
                // and Quit have run or been attempted.
                if (wordDoc != null)
                {
                    Marshal.ReleaseComObject(wordDoc);
                }
                if (wordApp != null)
                {
                    Marshal.ReleaseComObject(wordApp);
                }
                ProgressBarCalendarCreation.Visible = false;
                ProgressBarCalendarCreation.Value = 0;
            }

            ProgressBarCalendarCreation.Visible = false;
            ProgressBarCalendarCreation.Value = 0;
        }

        /// <summary>
        /// Closes a document opened for viewing. If Word reports the WordAlreadyClosed HRESULT, the
        /// error is logged and swallowed; any other COM error still reaches the caller.
        /// </summary>
        private void CloseViewedCalendarDocument(Document wordDoc)
        {
            try
            {
                wordDoc.Close(ref missing, ref missing, ref missing);
            }
            catch (COMException exception) when (exception.HResult == WordAlreadyClosed)
            {
                // The viewer window was already closed, which makes this method a harmless fallback.
                SimpleFileLogger.LogError("Word was already closed. The calendar document was not closed again.", exception);
            }
        }

        /// <summary>
        /// Follows the same pattern as CloseViewedCalendarDocument, but for quitting Word: only the
        /// WordAlreadyClosed HRESULT is logged and ignored.
        /// </summary>
        private void QuitViewedCalendarWord(Microsoft.Office.Interop.Word.Application wordApp)
        {
            try
            {
                wordApp.Quit(ref missing, ref missing, ref missing);
            }
            catch (COMException exception) when (exception.HResult == WordAlreadyClosed)
            {
                SimpleFileLogger.LogError("Word was already closed. The calendar did not quit Word again.", exception);
            }
        }

        /// <summary>
        /// Releases a COM wrapper left over from viewing. Null or non-COM objects are ignored, and
        /// COM or invalid-object errors during release are logged instead of thrown.
        /// </summary>
        private static void ReleaseCalendarCom(object com)
        {
            if (com == null || !Marshal.IsComObject(com))
            {
                return;
            }

            try
            {
                Marshal.ReleaseComObject(com);
            }
            catch (Exception exception) when (exception is COMException || exception is InvalidComObjectException)
            {
                SimpleFileLogger.LogError("Could not release Word after viewing the calendar.", exception);
            }
        }

        /// <summary>
        /// Hides the form rather than closing it, so the same form instance can be shown again.
        /// </summary>
        private void ButtonCalendarEventClose_Click(object sender, EventArgs e)
        {
            Hide();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The shared window only hides when the user closes it, so it can be shown again.
            if (!OwnedDialog.HideOnUserClose(this, _instance, e)) base.OnFormClosing(e);
        }

        /// <summary>
        /// Chooses the background by month, checking the Easter month first so that it takes
        /// priority over the season. If GetEasterMonth returns April, April gets LightEaster.jpg
        /// while March and May get LightSpring.png. December uses the Christmas image, and the
        /// remaining months map to the winter, spring, summer or fall image, each resolved through
        /// the tenant's ImagePath.
        /// </summary>
        private string GetAppropriateBackgroundImagePath(DateTime calendarDate)
        {
            int calendarYear = calendarDate.Year;
            int easterMonth = GetEasterMonth(calendarYear);

            var tenant = ChurchTenantService.Instance;

            if (calendarDate.Month == easterMonth)
            {
                return tenant.ImagePath("LightEaster.jpg");
            }
            else if (calendarDate.Month == 12)  // December
            {
                return tenant.ImagePath("LightChristmas.png");
            }
            else if (calendarDate.Month >= 1 && calendarDate.Month <= 2) // January or February
            {
                return tenant.ImagePath("LightWinter.png");
            }
            else if (calendarDate.Month >= 3 && calendarDate.Month <= 5) // March, April, May
            {
                return tenant.ImagePath("LightSpring.png");
            }
            else if (calendarDate.Month >= 6 && calendarDate.Month <= 8)  // June, July, August 
            {
                return tenant.ImagePath("LightSummer.png");
            }
            else // September, October, November
            {
                return tenant.ImagePath("LightFall.png");
            }
        }

        /// <summary>
        /// Prompts for a month and year, then builds the calendar, waits half a second, shows the
        /// newest calendar in the picture box and hides the create group box. If neither parser can
        /// read the response, the method returns and nothing is created.
        /// </summary>
        private void ButtonCreateMonthlyCalendar_Click(object sender, EventArgs e)
        {

            string defaultMonth = string.Empty;
            int calendarDay = DateTime.Now.Day;
            // Prefill as "MM/YYYY".
            // After the 7th, default to next calendar month
            if (calendarDay > 7)
            {
                // From the 8th of the month onward, the prompt defaults to next month. AddMonths
                // carries December into January, giving 01 and the next year.
                DateTime nextMonth = DateTime.Now.AddMonths(1);
                defaultMonth = nextMonth.Month.ToString("D2") + "/" + nextMonth.Year.ToString();
            }
            else
            {
                defaultMonth = DateTime.Now.Month.ToString("D2") + "/" + DateTime.Now.Year.ToString();
            }

            string response = PrineZoMain.Instance.PromptForResponse("Calendar Month", "Date:", "Continue", true, defaultMonth, "", false, "", false);
            DateTime parsedMonth;
            // Only Month and Year of the parsed value are used, so the day part of the response
            // has no effect.
            if (!AppLanguage.TryParseMonthFirst(response, out parsedMonth))
            {
                // Fall back to .NET's invariant parser (accepts "yyyy-MM-dd" etc.).
                if (!DateTime.TryParse(response, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedMonth))
                {
                    return;
                }
            }

            var backgroundImage = GetAppropriateBackgroundImagePath(parsedMonth);
            CreateCalendar(parsedMonth.Month, parsedMonth.Year, backgroundImage);
            // Waits 500 milliseconds on the UI thread before loading the newest calendar for
            // display.
            System.Threading.Thread.Sleep(500);
            DisplayLatestCalendarInPictureBox();

            GroupBoxCreateNewCalendar.Visible = false;
        }


        /// <summary>
        /// Loads public calendar events starting from today. For each public event that has
        /// attachments, each attachment is passed to HandleAttachment along with the tenant's
        /// attachments folder.
        /// </summary>
        private void LoadGoogleCalendarEvents()
        {
            int currentYear = DateTime.Now.Year;
            int currentMonth = DateTime.Now.Month;
            int currentDay = DateTime.Now.Day;
            List<Google.Apis.Calendar.v3.Data.Event> events = PrineZoMain.Instance.GetGooglePublicCalendarEvents(FormApplicationSettings.Instance.GetPublicCalendarId(), currentYear, currentMonth, currentDay, true);



            foreach (Google.Apis.Calendar.v3.Data.Event googleEvent in events)
            {
                if (PrineZo.Security.PublicEventFilter.IsPublicGoogle(googleEvent.Visibility))
                {
                    string eventSummary = googleEvent.Summary;
                    DateTime eventStart = googleEvent.Start.DateTimeDateTimeOffset != null ? googleEvent.Start.DateTimeDateTimeOffset.GetValueOrDefault().DateTime : DateTime.Now;
                    DateTime eventEnd = googleEvent.End.DateTimeDateTimeOffset != null ? googleEvent.End.DateTimeDateTimeOffset.GetValueOrDefault().DateTime : DateTime.Now;
                    string eventPlace = googleEvent.Location;
                    string eventDescription = googleEvent.Description;
                    string eventStartDate = eventStart.ToShortDateString();
                    string eventStartTime = eventStart.ToShortTimeString();
                    string eventEndTime = eventStart.ToShortTimeString();
                    IList<Google.Apis.Calendar.v3.Data.EventAttachment> attachments = googleEvent.Attachments;

                    if (attachments != null)
                    {
                        foreach (Google.Apis.Calendar.v3.Data.EventAttachment attachment in attachments)
                        {
                            string fileUrl = attachment.FileUrl;
                            HandleAttachment(attachment, ChurchTenantService.Instance.AttachmentsFolderForwardSlash);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Downloads one attachment using the Google access token as a bearer header, saves it in
        /// downloadPath under the file-name part of its title, and then opens it with the program
        /// registered for its type.
        /// </summary>
        private void HandleAttachment(Google.Apis.Calendar.v3.Data.EventAttachment attachment, string downloadPath)
        {
            string fileUrl = attachment.FileUrl;
            string attachmentTitle = attachment.Title;
            // Path.GetFileName drops any directory part of the title. An empty result skips the
            // attachment.
            string fileName = Path.GetFileName(attachmentTitle);
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            // An empty downloadPath means the current directory. The resolved file must sit
            // directly in that folder, compared without regard to case. For example, a title of ..
            // keeps that name, resolves to the folder's parent, fails the comparison and is
            // skipped.
            string folder = Path.TrimEndingDirectorySeparator(Path.GetFullPath(string.IsNullOrEmpty(downloadPath) ? "." : downloadPath));
            string filePath = Path.GetFullPath(Path.Combine(folder, fileName));
            if (!string.Equals(Path.TrimEndingDirectorySeparator(Path.GetDirectoryName(filePath) ?? string.Empty), folder, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            using (HttpClient client = new HttpClient())
            {
                // With no token, nothing is downloaded or opened.
                string accessToken = PrineZoMain.Instance.GetGoogleAccessToken();
                if (string.IsNullOrWhiteSpace(accessToken))
                {
                    return;
                }
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                // Blocks on the request and on reading the body with .Result. A non-success status
                // returns without writing or opening anything.
                HttpResponseMessage response = client.GetAsync(fileUrl).Result;
                if (response != null && !response.IsSuccessStatusCode)
                {
                    return;
                }

                if (response != null)
                {
                    byte[] fileBytes = response.Content.ReadAsByteArrayAsync().Result;
                    // WriteAllBytes replaces any existing file with the same name.
                    File.WriteAllBytes(filePath, fileBytes);
                }
            }

            // The file is routed by registry MIME type, checked in order for the substrings image,
            // word and presentation. Everything else, including the application/unknown default,
            // gets a not-supported message.
            string mimeType = GetMimeType(filePath);

            if (mimeType.Contains("image"))
            {
                OpenImageViewer(filePath);  // Custom method to open an image viewer
            }
            else if (mimeType.Contains("word"))
            {
                OpenWordProcessor(filePath);  // Custom method to open Word
            }
            else if (mimeType.Contains("presentation"))
            {
                OpenPresentationSoftware(filePath);  // Custom method to open PowerPoint
            }
            else
            {
                OwnedDialog.ShowMessage(this, "Attachment type not supported.", "Church Calendar", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Reads the Content Type value under HKEY_CLASSES_ROOT for the lowercased extension, such
        /// as .png. When the key or the value is absent, it returns application/unknown.
        /// </summary>
        private string GetMimeType(string filePath)
        {
            string mimeType = "application/unknown";
            string extension = Path.GetExtension(filePath).ToLower();
            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(extension);

            if (regKey != null && regKey.GetValue("Content Type") != null)
            {
                mimeType = regKey.GetValue("Content Type").ToString();
            }

            return mimeType;
        }

        /// <summary>
        /// Opens the file with its associated program through the shell. The Word and presentation
        /// openers below do the same.
        /// </summary>
        private void OpenImageViewer(string filePath)
        {
            Process.Start(new ProcessStartInfo { FileName = filePath, UseShellExecute = true });
        }

        private void OpenWordProcessor(string filePath)
        {
            Process.Start(new ProcessStartInfo { FileName = filePath, UseShellExecute = true });
        }

        private void OpenPresentationSoftware(string filePath)
        {
            Process.Start(new ProcessStartInfo { FileName = filePath, UseShellExecute = true });
        }

        /// <summary>
        /// Each lock label's visibility mirrors the checked state of its check box.
        /// </summary>
        private void CheckBoxEventsBirthdaysAnniversaries_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckBoxEventsBirthdays.Checked)
            {
                LabelEventsBirthdaysLocked.Visible = true;
            }
            else
            {
                LabelEventsBirthdaysLocked.Visible = false;
            }
        }

        private void CheckBoxEventsChurchEvents_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckBoxEventsChurchEvents.Checked)
            {
                LabelEventsChurchEventsLocked.Visible = true;
            }
            else
            {
                LabelEventsChurchEventsLocked.Visible = false;
            }
        }

        private void CheckBoxEventsWorshipServices_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckBoxEventsWorshipServices.Checked)
            {
                LabelEventsWorshipServicesLocked.Visible = true;
            }
            else
            {
                LabelEventsWorshipServicesLocked.Visible = false;
            }
        }

        private void CheckBoxBirthdayAnniversaryShowOnCalendar_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckBoxBirthdayAnniversaryShowOnCalendar.Checked)
            {
                LabelBirthdayAnniversaryShowOnCalendarLocked.Visible = true;
            }
            else
            {
                LabelBirthdayAnniversaryShowOnCalendarLocked.Visible = false;
            }
        }

        /// <summary>
        /// Clears the identity fields, then switches between the single first-name layout for a
        /// birthday and the husband's first name plus a second name box for an anniversary.
        /// Finally, it repositions the date block to match.
        /// </summary>
        private void RadioButtonSelectBirthday_CheckedChanged(object sender, EventArgs e)
        {
            ClearBirthdayIdentity();
            if (RadioButtonSelectBirthday.Checked)
            {
                LabelBirthdayLocked.Visible = true;
                LabelFirstNameTwo.Visible = false;
                LabelFirstNameOne.Text = "First Name:";
                TextBoxBirthdayAnniversaryFirstNameTwo.Visible = false;
            }
            else
            {
                LabelBirthdayLocked.Visible = false;
                LabelFirstNameTwo.Visible = true;
                LabelFirstNameOne.Text = "Husband's First Name:";
                TextBoxBirthdayAnniversaryFirstNameTwo.Visible = true;
            }
            PlaceBirthdayDateBlock();
        }

        /// <summary>
        /// Mirrors RadioButtonSelectBirthday_CheckedChanged from the anniversary button's side, so
        /// either event leaves the same layout for the selected type.
        /// </summary>
        private void RadioButtonSelectAnniversary_CheckedChanged(object sender, EventArgs e)
        {
            ClearBirthdayIdentity();
            if (RadioButtonSelectAnniversary.Checked)
            {
                LabelAnniversaryLocked.Visible = true;
                LabelFirstNameTwo.Visible = true;
                LabelFirstNameOne.Text = "Husband's First Name:";
                TextBoxBirthdayAnniversaryFirstNameTwo.Visible = true;
            }
            else
            {
                LabelAnniversaryLocked.Visible = false;
                LabelFirstNameTwo.Visible = false;
                LabelFirstNameOne.Text = "First Name:";
                TextBoxBirthdayAnniversaryFirstNameTwo.Visible = false;
            }
            PlaceBirthdayDateBlock();
        }

        #endregion
    }
}
