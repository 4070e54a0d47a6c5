/*
 * Reads scanned sign-in sheets into a meeting's roll and defines the small display wrappers that
 * the clerk screen puts in its combo boxes and lists. A scanned file goes through ReadScanFile,
 * which renders each PDF page or loads an image, and then ReadBitmap. ReadBitmap reads the printed
 * code, matches it to one of the sides in _signInSides and reads the marks with ReadMatched. Each
 * page is then stored through KeepScan and StoreScan, which share the _checksums, _rollScans,
 * _waiting and _unreadNames lists with RememberScan, which rebuilds them from stored scans. Pages
 * that can't be matched wait in _waiting until the clerk assigns a side or skips them. The
 * screenshot handlers at the end switch tabs and, when _screenshotSample is set, fill the lists
 * with sample text first.
 */
using System.Globalization;
using System.IO.Compression;
using QuestPDF.Infrastructure;
using PrineZo.Properties;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormClerkDocuments : Form
    {
        /// <summary>
        /// Pairs an agenda row with the text shown for it, so a combo box shows that text and the
        /// selection still carries the row.
        /// </summary>
        private sealed class AgendaChoice
        {
            public AgendaChoice(ClerkAgendaItemRow item, string text) { Item = item; Text = text; }
            public ClerkAgendaItemRow Item { get; }
            public string Text { get; }
            public override string ToString() { return Text; }
        }

        /// <summary>
        /// Shows a motion by its original text.
        /// </summary>
        private sealed class MotionChoice
        {
            public MotionChoice(ClerkMotionRow motion) { Motion = motion; }
            public ClerkMotionRow Motion { get; }
            public override string ToString() { return Motion.OriginalText; }
        }

        /// <summary>
        /// Holds a numeric vote code and a string key; only the key is used for display, looked up
        /// through Strings when the item is drawn.
        /// </summary>
        private sealed class VoteChoice
        {
            public VoteChoice(int code, string key) { Code = code; Key = key; }
            public int Code { get; }
            public string Key { get; }
            public override string ToString() { return Strings.Get(Key); }
        }

        /// <summary>
        /// Describes one line offered when closing a motion. The line either names a motion and
        /// agenda item by id, is marked NoMotion, or holds a suggestion in Held; the ids stay 0
        /// unless they are set in the initializer.
        /// </summary>
        private sealed class CloseChoice
        {
            public string Text { get; init; } = string.Empty;
            public int MotionId { get; init; }
            public int AgendaItemId { get; init; }
            public bool NoMotion { get; init; }
            public ClerkMotionSuggestion Held { get; init; }
            public override string ToString() { return Text; }
        }

        private sealed class CloseItemChoice
        {
            public CloseItemChoice(ClerkAgendaItemRow item, string text) { Item = item; Text = text; }
            public ClerkAgendaItemRow Item { get; }
            public string Text { get; }
            public override string ToString() { return Text; }
        }

        /// <summary>
        /// Identifies one checklist duty for one year and month. StatusCode is the only settable
        /// property, so a status change updates the object in place while its key fields stay
        /// fixed.
        /// </summary>
        private sealed class ChecklistChoice
        {
            public ChecklistChoice(string dutyCode, int periodYear, int periodMonth, string statusCode)
            {
                DutyCode = dutyCode;
                PeriodYear = periodYear;
                PeriodMonth = periodMonth;
                StatusCode = statusCode;
            }
            public string DutyCode { get; }
            public int PeriodYear { get; }
            public int PeriodMonth { get; }
            public string StatusCode { get; set; }
        }

        private sealed class StatusChoice
        {
            public StatusChoice(string code, string label) { Code = code; Label = label; }
            public string Code { get; }
            public string Label { get; }
            public override string ToString() { return Label; }
        }

        /// <summary>
        /// Text fields for a minutes stamp; each one defaults to an empty string, so a stamp built
        /// with only some fields set has no null text.
        /// </summary>
        private sealed class MinutesStamp
        {
            public string Church { get; init; } = string.Empty;
            public string Meeting { get; init; } = string.Empty;
            public string Date { get; init; } = string.Empty;
            public string Attendees { get; init; } = string.Empty;
            public string Author { get; init; } = string.Empty;
            public string Summary { get; init; } = string.Empty;
            public string Attendance { get; init; } = string.Empty;
        }
        /// <summary>
        /// A null row stands for the "all kinds" entry: its Code is an empty string and its label
        /// comes from Strings instead of the row.
        /// </summary>
        private sealed class KindChoice
        {
            public KindChoice(ClerkDocumentTypeRow row) { Row = row; }
            public ClerkDocumentTypeRow Row { get; }
            public string Code { get { return Row == null ? string.Empty : Row.Code; } }
            public override string ToString() { return Row == null ? Strings.Get("ClerkFind_AllKinds") : Row.Label; }
        }

        private sealed class TypeChoice
        {
            public TypeChoice(ClerkDocumentTypeRow row) { Row = row; }
            public ClerkDocumentTypeRow Row { get; }
            public override string ToString() { return Row.Label; }
        }

        private sealed class FiledChoice
        {
            public FiledChoice(ClerkDocumentRow row, string approved)
            {
                Row = row;
                Approved = approved ?? string.Empty;
            }
            public ClerkDocumentRow Row { get; }
            public string Approved { get; }
            /// <summary>
            /// Builds month/day/year from the integer parts without zero padding, then the type
            /// label, the title and the attachment count suffix. The approval text is appended only
            /// when it is not empty; the constructor turns a null approval into an empty string.
            /// </summary>
            public override string ToString()
            {
                string text = Row.DocumentDate.Month + "/" + Row.DocumentDate.Day + "/" + Row.DocumentDate.Year + "   "
                    + Row.TypeLabel + "   " + Row.Title + ClerkDocumentCatalog.CountSuffix(Row.AttachmentCount);
                return Approved.Length == 0 ? text : text + "   " + Approved;
            }
        }

        /// <summary>
        /// An attachment chosen but not yet filed. Role starts as "supporting", and ToString shows
        /// the file name, the role label, the size from Length and the label only when one is set.
        /// </summary>
        private sealed class PendingAttachment
        {
            public string Path { get; set; } = string.Empty;
            public string FileName { get; set; } = string.Empty;
            public byte[] Bytes { get; set; }
            public long Length { get; set; }
            public string Role { get; set; } = "supporting";
            public string Label { get; set; } = string.Empty;
            public override string ToString()
            {
                string role = RoleLabel(Role);
                string tag = Label.Length == 0 ? string.Empty : "   " + Label;
                return FileName + "   " + role + "   " + ByteText(Length) + tag;
            }
        }

        private sealed class RoleChoice
        {
            public RoleChoice(string code, string label) { Code = code; Label = label; }
            public string Code { get; }
            public string Label { get; }
            public override string ToString() { return Label; }
        }

        private sealed class PartChoice
        {
            public PartChoice(ClerkDocumentPart part) { Part = part; }
            public ClerkDocumentPart Part { get; }
            /// <summary>
            /// A part with an AttachmentId of zero or less is shown with the main-document role
            /// label; any other part shows the label for its own Role.
            /// </summary>
            public override string ToString()
            {
                string role = Part.AttachmentId <= 0 ? Strings.Get("ClerkAttach_MainRole") : RoleLabel(Part.Role);
                string tag = Part.Label.Length == 0 ? string.Empty : "   " + Part.Label;
                return Part.FileName + "   " + role + "   " + ByteText(Part.Size) + tag;
            }
        }

        private sealed class FileMeetingChoice
        {
            public FileMeetingChoice(ClerkMeetingRow meeting) { Meeting = meeting; }
            public ClerkMeetingRow Meeting { get; }
            public override string ToString() { return FileLabel(Meeting); }
        }

        private sealed class CalendarChoice
        {
            public CalendarChoice(ClerkAgendaRules.CalendarSuggestion suggestion) { Suggestion = suggestion; }
            public ClerkAgendaRules.CalendarSuggestion Suggestion { get; }
            public override string ToString() { return CalendarLine(Suggestion.Event); }
        }

        private sealed class MeetingChoice
        {
            public MeetingChoice(ClerkMeetingRow meeting) { Meeting = meeting; }
            public ClerkMeetingRow Meeting { get; }
            public override string ToString() { return MeetingLine(Meeting); }
        }

        private sealed class MeetingKindChoice
        {
            public MeetingKindChoice(int typeId, string code, string label)
            {
                TypeId = typeId;
                Code = code;
                Label = label;
            }
            public int TypeId { get; }
            public string Code { get; }
            public string Label { get; }
            public override string ToString() { return Label; }
        }

        private sealed class FindMeetingChoice
        {
            public FindMeetingChoice(int meetingId, string label) { MeetingId = meetingId; Label = label; }
            public int MeetingId { get; }
            public string Label { get; }
            public override string ToString() { return Label; }
        }

        private sealed class QuorumChoice
        {
            public QuorumChoice(int mode, string label) { Mode = mode; Label = label; }
            public int Mode { get; }
            public string Label { get; }
            public override string ToString() { return Label; }
        }

        private sealed class MeetingStatusChoice
        {
            public MeetingStatusChoice(int status, string label) { Status = status; Label = label; }
            public int Status { get; }
            public string Label { get; }
            public override string ToString() { return Label; }
        }

        /// <summary>
        /// A scan waiting for the clerk to assign a sign-in side. Png holds the stored image bytes,
        /// and a page with no name is listed by its scan id.
        /// </summary>
        private sealed class WaitingPage
        {
            public int ScanId { get; init; }
            public string Name { get; init; } = string.Empty;
            public byte[] Png { get; init; } = Array.Empty<byte>();
            public override string ToString() { return Name.Length == 0 ? ScanId.ToString(CultureInfo.InvariantCulture) : Name; }
        }

        private sealed class SideChoice
        {
            public SideChoice(SignInSide side) { Side = side; }
            public SignInSide Side { get; }
            /// <summary>
            /// Shows the side as layout, page and face; for example, layout 3, page 2, front gives
            /// "L3 P2 " followed by the front text from Strings.
            /// </summary>
            public override string ToString()
            {
                return "L" + Side.LayoutId.ToString(CultureInfo.InvariantCulture)
                    + " P" + Side.PageNumber.ToString(CultureInfo.InvariantCulture) + " "
                    + Strings.Get(Side.Front ? "ClerkRoll_Front" : "ClerkRoll_Back");
            }
        }

        private sealed class RollListItem
        {
            public RollListItem(RollPerson person) { Person = person; }
            public RollPerson Person { get; }
            /// <summary>
            /// NeedsLook is checked first, so a person needing a look never shows present or
            /// absent. The duplicate note is added only when PossibleDuplicate is set.
            /// </summary>
            public override string ToString()
            {
                string state = Person.NeedsLook ? Strings.Get("ClerkRoll_NeedsLook")
                    : (Person.Present ? Strings.Get("ClerkRoll_ButtonPresent_Text") : Strings.Get("ClerkRoll_ButtonAbsent_Text"));
                string vote = Person.Voting ? Strings.Get("ClerkRoll_Voting") : Strings.Get("ClerkRoll_NotVoting");
                string dup = Person.PossibleDuplicate ? " — " + Strings.Get("ClerkRoll_PossibleDuplicate") : string.Empty;
                return Person.Name + " — " + state + " — " + vote + dup;
            }
        }

        /// <summary>
        /// The values are set explicitly, so each member keeps its number if members are reordered.
        /// </summary>
        private enum CalendarReadKind
        {
            Pending = 0,
            Ready = 1,
            NotSetUp = 2,
            Failed = 3,
        }

        /// <summary>
        /// Lets the clerk read a waiting page against a side picked by hand. The side's own Mark is
        /// passed as the header text in place of a code read from the page.
        /// </summary>
        private void ButtonRollSide_Click(object sender, EventArgs e)
        {
            WaitingPage page = ClerkRollRules.PageAt(_waiting, ComboRollPage.SelectedIndex);
            if (!MayChangeRoll() || page == null || !(ComboRollSide.SelectedItem is SideChoice choice))
            {
                LabelRollSummary.Text = Strings.Get("ClerkRoll_NeedSide");
                return;
            }
            // The page bytes are decoded into a bitmap that lives only for this read.
            using (MemoryStream stream = new MemoryStream(page.Png))
            using (Bitmap bitmap = new Bitmap(stream))
            {
                PageRead read = ReadMatched(bitmap, choice.Side, choice.Side.Mark);
                // An unreliable read leaves the page in _waiting and its stored status unchanged,
                // so the clerk can try another side.
                if (!read.Reliable)
                {
                    LabelRollSummary.Text = Strings.Get("ClerkRoll_Corners");
                    ShowPagePreview();
                    return;
                }
                // The scan's status is saved before the page is taken out of _waiting. If that
                // save fails, the page stays listed and the roll is not touched.
                if (!ClerkDocumentsDatabase.Instance.SetScanStatus(_editingMeetingId, page.ScanId, 0))
                {
                    LabelRollSummary.Text = Strings.Get("ClerkMeet_SaveFailed");
                    return;
                }
                _waiting.Remove(page);
                List<PageRead> reads = new List<PageRead> { read };
                List<RollHit> readPeople = ClerkRollRules.ReadSides(_signInSides, reads, _editingMeetingId);
                // Merge builds a new list from the current roll and the people on this page before
                // _rollPeople is cleared, so clearing it does not lose the current entries.
                List<RollPerson> merged = ClerkRollRules.Merge(_rollPeople, readPeople);
                _rollPeople.Clear();
                _rollPeople.AddRange(merged);
                // The whole roll is rewritten from the merged list, so the stored entries match
                // what is on screen; a failed save is reported after the roll refresh.
                bool saved = ClerkDocumentsDatabase.Instance.ReplaceRollEntries(_editingMeetingId, _rollPeople);
                FillWaitingPages();
                ShowRollList();
                if (!saved)
                {
                    LabelRollSummary.Text = Strings.Get("ClerkDoc_DatabaseUnavailable");
                }
            }
        }

        /// <summary>
        /// Sets the selected waiting page to status 2 and drops it from _waiting without reading
        /// it; the roll itself is not changed.
        /// </summary>
        private void ButtonRollSkip_Click(object sender, EventArgs e)
        {
            WaitingPage page = ClerkRollRules.PageAt(_waiting, ComboRollPage.SelectedIndex);
            if (!MayChangeRoll() || page == null)
            {
                LabelRollSummary.Text = Strings.Get("ClerkRoll_NeedSide");
                return;
            }
            // As in ButtonRollSide_Click, the page leaves the list only after the status save
            // succeeds.
            if (!ClerkDocumentsDatabase.Instance.SetScanStatus(_editingMeetingId, page.ScanId, 2))
            {
                LabelRollSummary.Text = Strings.Get("ClerkMeet_SaveFailed");
                return;
            }
            _waiting.Remove(page);
            FillWaitingPages();
            ShowRollList();
        }
        /// <summary>
        /// Reads every page of one scanned file into pages. A PDF is rendered at 120 dpi per page,
        /// labelled with the file name and a 1-based page number, for example "sheet.pdf 2". Any
        /// other file is loaded as a bitmap.
        /// </summary>
        private void ReadScanFile(string path, List<PageRead> pages)
        {
            string name = System.IO.Path.GetFileName(path);
            try
            {
                if (path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    using (PdfiumViewer.PdfDocument doc = PdfiumViewer.PdfDocument.Load(path))
                    {
                        for (int page = 0; page < doc.PageCount; page++)
                        {
                            using (System.Drawing.Image image = doc.Render(page, 120f, 120f, PdfiumViewer.PdfRenderFlags.None))
                            using (Bitmap bitmap = new Bitmap(image))
                            {
                                string label = name + " " + (page + 1).ToString(CultureInfo.InvariantCulture);
                                ReadBitmap(bitmap, label, pages);
                            }
                        }
                        return;
                    }
                }
                using (Bitmap bitmap = new Bitmap(path))
                    ReadBitmap(bitmap, name, pages);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A sign-in scan could not be read.", ex);
                NoteUnread(path, name);
            }
        }
        /// <summary>
        /// Reads one page image. The printed code is cut out and OCR'd; a page whose code doesn't
        /// match this meeting, or matches no known side, is kept with status 1 so it waits for the
        /// clerk. A blank page returns true without storing anything. A reliable read is stored
        /// with status 0 and added to pages. The result is the store result, which is false only
        /// when the database save fails.
        /// </summary>
        private bool ReadBitmap(Bitmap bitmap, string name, List<PageRead> pages)
        {
            // CodePng also returns the sheet alignment it found, which is passed to ReadMatched so
            // the alignment need not be worked out again.
            byte[] codePng = ClerkRollImage.CodePng(bitmap, out SheetAlign align);
            String visible = codePng.Length == 0 ? string.Empty : ClerkRollOcr.Read(codePng);
            if (!ClerkRollRules.TryMatch(visible, _editingMeetingId, out int layoutId, out int page, out bool front, out bool church))
                return KeepScan(bitmap, name, 1);
            SignInSide side = null;
            // The side must match the layout, the page number and the front or back face all
            // together; the first match is used.
            foreach (SignInSide candidate in _signInSides)
            {
                if (candidate.LayoutId == layoutId && candidate.PageNumber == page && candidate.Front == front)
                {
                    side = candidate;
                    break;
                }
            }
            if (side == null)
                return KeepScan(bitmap, name, 1);
            PageRead read = ReadMatched(bitmap, side, visible, align);
            if (read.Blank)
                return true;
            // An unreliable read is kept as a waiting page and is not added to pages, so the clerk
            // can assign it later.
            if (!read.Reliable)
            {
                bool retained = KeepScan(bitmap, name, 1);
                LabelRollSummary.Text = Strings.Get("ClerkRoll_Corners");
                return retained;
            }
            bool ok = KeepScan(bitmap, name, 0);
            pages.Add(read);
            return ok;
        }
        /// <summary>
        /// Used where no alignment is known yet; ReadMatched then computes one from the grayscale
        /// image.
        /// </summary>
        private PageRead ReadMatched(Bitmap bitmap, SignInSide side, String header)
        {
            return ReadMatched(bitmap, side, header, null);
        }
        /// <summary>
        /// Reads the marks for one side and, for each write-in slot that has a nonzero mark, crops
        /// and OCRs the handwritten line. An unreliable read is returned before alignment, with
        /// only LayoutId set.
        /// </summary>
        private PageRead ReadMatched(Bitmap bitmap, SignInSide side, String header, SheetAlign align)
        {
            PageRead read = ClerkRollImage.Read(bitmap, side, header);
            read.LayoutId = side.LayoutId;
            if (!read.Reliable)
                return read;
            SheetAlign placed = align ?? ClerkRollRules.AlignSheet(
                GrayOf(bitmap), bitmap.Width, bitmap.Height);
            foreach (SignInSlot slot in side.Slots)
            {
                // The key combines column and row; for example, column 2, row 5 gives 2*31+5 = 67.
                // Two slots get different keys as long as Row stays below 31. The same key is used
                // to look up Marks and to store WriteInText and LineImages.
                int mark = slot.Column * 31 + slot.Row;
                // Slots that aren't write-in, or whose mark is missing or 0, get no line image or
                // text.
                if (!slot.WriteIn || !read.Marks.TryGetValue(mark, out int code) || code == 0)
                    continue;
                byte[] line = ClerkRollImage.LinePng(bitmap, placed, slot.Column, slot.Row);
                String text = line.Length == 0 ? string.Empty : ClerkRollOcr.Read(line);
                read.WriteInText[mark] = text;
                read.LineImages[mark] = line;
                // Only text that is not empty updates the OCR label, so the label ends up showing
                // the last line that read as text.
                if (text.Length > 0)
                    LabelRollOcr.Text = text;
            }
            return read;
        }

        /// <summary>
        /// Converts the bitmap to one byte per pixel, row by row, using the weights 30/59/11 over
        /// 100. For example, R=200, G=100, B=50 gives (6000+5900+550)/100 = 124. The largest result
        /// is 255, so the value always fits in a byte.
        /// </summary>
        private static byte[] GrayOf(Bitmap bitmap)
        {
            byte[] gray = new byte[bitmap.Width * bitmap.Height];
            for (int y = 0; y < bitmap.Height; y++)
            {
                int row = y * bitmap.Width;
                for (int x = 0; x < bitmap.Width; x++)
                {
                    System.Drawing.Color pixel = bitmap.GetPixel(x, y);
                    gray[row + x] = (byte)((pixel.R * 30 + pixel.G * 59 + pixel.B * 11) / 100);
                }
            }
            return gray;
        }
        /// <summary>
        /// Re-encodes the bitmap as PNG before storing, so a page rendered from a PDF or loaded
        /// from another image format is stored as PNG bytes.
        /// </summary>
        private bool KeepScan(Bitmap bitmap, string name, int status)
        {
            using (MemoryStream output = new MemoryStream())
            {
                bitmap.Save(output, System.Drawing.Imaging.ImageFormat.Png);
                return StoreScan(output.ToArray(), name, status);
            }
        }

        /// <summary>
        /// Stores the raw bytes of a file that could not be read, with status 3. When the file
        /// can't be opened, or is empty, a one-byte array is stored, so StoreScan never gets an
        /// empty array from here.
        /// </summary>
        private void NoteUnread(string path, string name)
        {
            byte[] data;
            try { data = File.ReadAllBytes(path); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A sign-in file could not be opened.", ex);
                data = new byte[1];
            }
            if (data.Length == 0)
                data = new byte[1];
            StoreScan(data, name, 3);
            if (!_unreadNames.Contains(name))
                _unreadNames.Add(name);
        }

        /// <summary>
        /// Saves one scan and updates the in-memory lists. It returns false only when the database
        /// save fails and the scan is not a duplicate; a file that is too large or already added
        /// returns true.
        /// </summary>
        private bool StoreScan(byte[] data, string name, int status)
        {
            // The limit is 33,554,432 bytes (32 MiB). A larger file is not saved; its name is
            // added to the unread list and the packet-too-big message is shown.
            if (data.Length > 33554432)
            {
                LabelRollSummary.Text = Strings.Get("ClerkFile_PacketTooBig");
                if (!_unreadNames.Contains(name))
                    _unreadNames.Add(name);
                return true;
            }
            string checksum = ClerkDocumentCatalog.Checksum(data);
            // The checksums already seen in this session are checked first, which catches a
            // repeated file before the database is asked.
            if (ClerkRollRules.IsKnownChecksum(_checksums, checksum))
            {
                _notice = string.Format(CultureInfo.CurrentCulture, Strings.Get("ClerkRoll_AlreadyAdded"), name);
                return true;
            }
            bool duplicate;
            int scanId;
            if (!ClerkDocumentsDatabase.Instance.SaveRollScan(
                _editingMeetingId, data, name, status, out scanId, out duplicate, _pageSource))
            {
                // The database may also report a duplicate, for example a scan stored in an
                // earlier session; that is shown as a notice and not as a failure.
                if (duplicate)
                {
                    _notice = string.Format(CultureInfo.CurrentCulture, Strings.Get("ClerkRoll_AlreadyAdded"), name);
                    return true;
                }
                LabelRollSummary.Text = Strings.Get("ClerkDoc_DatabaseUnavailable");
                return false;
            }
            // The checksum is recorded only after a successful save, so a failed save can be tried
            // again with the same file.
            _checksums.Add(checksum);
            // Status 3 scans are only listed by name; their bytes are not added to _rollScans or
            // _waiting.
            if (status == 3)
            {
                if (!_unreadNames.Contains(name))
                    _unreadNames.Add(name);
                return true;
            }
            _rollScans.Add(data);
            // Only status 1 scans become waiting pages, and those use the scan id the database
            // returned.
            if (status == 1)
                _waiting.Add(new WaitingPage { ScanId = scanId, Name = name, Png = data });
            return true;
        }

        /// <summary>
        /// Rebuilds the in-memory lists from one stored scan, following the same rules as
        /// StoreScan. Unread scans are listed by name only, with "scan" used when the name is
        /// empty. Scans with data are added to _rollScans, and waiting scans with data also become
        /// waiting pages.
        /// </summary>
        private void RememberScan(ClerkRollScan scan)
        {
            if (!string.IsNullOrWhiteSpace(scan.Checksum))
                _checksums.Add(scan.Checksum);
            if (ClerkRollRules.IsUnread(scan.Status))
            {
                string name = scan.FileName.Length == 0 ? "scan" : scan.FileName;
                if (!_unreadNames.Contains(name))
                    _unreadNames.Add(name);
                return;
            }
            if (scan.Data.Length > 0)
                _rollScans.Add(scan.Data);
            if (ClerkRollRules.IsWaiting(scan.Status) && scan.Data.Length > 0)
                _waiting.Add(new WaitingPage
                {
                    ScanId = scan.ScanId,
                    Name = scan.FileName.Length == 0 ? "scan" : scan.FileName,
                    Png = scan.Data
                });
        }

        /// <summary>
        /// Lists every sign-in side and selects the first one when there is any.
        /// </summary>
        private void FillSideChoices()
        {
            ComboRollSide.Items.Clear();
            foreach (SignInSide side in _signInSides)
                ComboRollSide.Items.Add(new SideChoice(side));
            if (ComboRollSide.Items.Count > 0)
                ComboRollSide.SelectedIndex = 0;
        }
        /// <summary>
        /// Rebuilds the waiting-page list from _waiting. When the list is empty, ShowPagePreview is
        /// called directly so the preview of a page that was removed is cleared.
        /// </summary>
        private void FillWaitingPages()
        {
            ComboRollPage.Items.Clear();
            foreach (WaitingPage page in _waiting)
                ComboRollPage.Items.Add(page);
            if (ComboRollPage.Items.Count > 0)
                ComboRollPage.SelectedIndex = 0;
            else
                ShowPagePreview();
        }

        /// <summary>
        /// Clears the preview and, if a waiting page is selected, shows it. The old image is
        /// detached from the picture box before it is disposed.
        /// </summary>
        private void ShowPagePreview()
        {
            WaitingPage page = ClerkRollRules.PageAt(_waiting, ComboRollPage.SelectedIndex);
            System.Drawing.Image previous = PictureRollLine.Image;
            PictureRollLine.Image = null;
            previous?.Dispose();
            if (page == null || page.Png.Length == 0)
                return;
            try
            {
                // The loaded image is copied into a new Bitmap so the stream can be closed when
                // the using block ends; an Image from FromStream needs its stream for as long as
                // it is used. A page that won't decode is logged and leaves the preview empty.
                using (MemoryStream stream = new MemoryStream(page.Png))
                using (System.Drawing.Image loaded = System.Drawing.Image.FromStream(stream))
                    PictureRollLine.Image = new Bitmap(loaded);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A waiting page could not be previewed.", ex);
            }
        }

        /// <summary>
        /// Shows the cropped write-in line for the selected roll person, or an empty picture when
        /// nobody is selected or the person has no line image.
        /// </summary>
        private void ShowSelectedLine()
        {
            System.Drawing.Image previous = PictureRollLine.Image;
            PictureRollLine.Image = null;
            previous?.Dispose();
            if (!(ListRoll.SelectedItem is RollListItem item))
                return;
            if (item.Person.LineImage == null || item.Person.LineImage.Length == 0)
                return;
            using (MemoryStream stream = new MemoryStream(item.Person.LineImage))
            using (System.Drawing.Image loaded = System.Drawing.Image.FromStream(stream))
                PictureRollLine.Image = new Bitmap(loaded);
        }

        /// <summary>
        /// With no current user, both the admin flag and the clerk role check are passed as false.
        /// </summary>
        private static bool MayReopenRoll()
        {
            CurrentUser user = UserContext.Current;
            return ClerkRollRules.MayReopen(user?.IsAdmin ?? false,
                ScreenAccessMap.IsChurchClerkName(user?.RoleName));
        }

        /// <summary>
        /// Any error reading the current church is logged, and an empty name is returned so
        /// building the sheet can go on.
        /// </summary>
        private string ChurchName()
        {
            try { return ChurchTenantService.Instance.Current.ChurchName ?? string.Empty; }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The church name could not be read for the sign-in sheet.", ex);
                return string.Empty;
            }
        }

        // What the sign-in sheet says the meeting is: the title if one is
        // typed, otherwise the meeting type's own name.
        private string MeetingTitle()
        {
            string title = TextMeetingTitle.Text.Trim();
            if (title.Length > 0)
                return title;
            return ComboMeetingKind.SelectedItem is MeetingKindChoice kind ? kind.Label : string.Empty;
        }

        /// <summary>
        /// The date part comes from the day argument, and the time always comes from the time
        /// picker, formatted like "7:05 PM" in the current culture.
        /// </summary>
        private string MeetingWhen(DateTime day)
        {
            return ClerkMeetingRules.Day(day) + " "
                + PickerMeetingTime.Value.ToString("h:mm tt", CultureInfo.CurrentCulture);
        }
        /// <summary>
        /// Puts fixed sample text into the clerk screen's lists and boxes. It does nothing if
        /// ListFiled already has entries, so repeated tab switches don't add the samples twice.
        /// </summary>
        private void FillScreenshotSample()
        {
            if (ListFiled.Items.Count > 0)
                return;
            bool previousFill = _filling;
            // _filling is set for the duration of the fill and its earlier value is put back in
            // finally, so an outer fill keeps its flag even if a line here throws.
            _filling = true;
            try
            {
                // The samples are plain strings and not the choice wrappers above, so code that
                // casts selected items to those types won't match them.
                ComboType.Items.Add("Minutes");
                ComboType.SelectedIndex = 0;
                TextTitle.Text = "Board minutes";
                TextMeeting.Text = "Board meeting";
                ListFiled.Items.Add("3/2/2026   Minutes   Board minutes");
                ListAttachments.Items.Add("minutes.pdf");
                ListChecklist.Items.Add(new ListViewItem(new[] { "File the minutes", "11/16/2026", "Open" }));
                ListMeetings.Items.Add("11/16/2026   Board meeting");
                TextMeetingTitle.Text = "Board meeting";
                TextMeetingPlace.Text = "Meeting room";
                ListAgenda.Items.Add("1   Opening prayer");
                ListAgenda.Items.Add("2   Approve the minutes");
                TextAgendaLine.Text = "Opening prayer";
                TextMotion.Text = "Approve the minutes of the last meeting.";
                ListMotions.Items.Add("Approve the minutes");
                ListRoll.Items.Add("Sample Person");
                ListCloseSuggestions.Items.Add("Suggested: Approve the minutes");
                ComboCloseItem.Items.Add("Approve the minutes");
                ComboCloseItem.SelectedIndex = 0;
            }
            finally
            {
                _filling = previousFill;
            }
        }

        private void ShowClerkFileForScreenshot_Click(object sender, EventArgs e)
        {
            ShowClerkTab(TabPageFile, null);
        }

        private void ShowClerkFindForScreenshot_Click(object sender, EventArgs e)
        {
            ShowClerkTab(TabPageFind, null);
        }

        private void ShowClerkChecklistForScreenshot_Click(object sender, EventArgs e)
        {
            ShowClerkTab(TabPageChecklist, null);
        }

        /// <summary>
        /// Shows the meetings tab with the title and place boxes empty, and selects the first
        /// meeting when one is listed.
        /// </summary>
        private void ShowClerkMeetingsForScreenshot_Click(object sender, EventArgs e)
        {
            ShowClerkTab(TabPageMeetings, null);
            TextMeetingTitle.Clear();
            TextMeetingPlace.Clear();
            if (ListMeetings.Items.Count > 0)
                ListMeetings.SelectedIndex = 0;
        }

        /// <summary>
        /// Opens the meeting details tab with sample title and place text filled in.
        /// </summary>
        private void ShowClerkDetailsForScreenshot_Click(object sender, EventArgs e)
        {
            ShowClerkTab(TabPageMeetings, TabPageMeetingDetails);
            TextMeetingTitle.Text = "Board meeting";
            TextMeetingPlace.Text = "Meeting room";
        }

        private void ShowClerkAgendaForScreenshot_Click(object sender, EventArgs e)
        {
            ShowClerkTab(TabPageMeetings, TabPageMeetingAgenda);
        }

        private void ShowClerkMotionForScreenshot_Click(object sender, EventArgs e)
        {
            ShowClerkTab(TabPageMeetings, TabPageMeetingMotion);
        }

        private void ShowClerkPrepForScreenshot_Click(object sender, EventArgs e)
        {
            ShowClerkTab(TabPageMeetings, TabPageMeetingPrep);
        }

        private void ShowClerkRollForScreenshot_Click(object sender, EventArgs e)
        {
            ShowClerkTab(TabPageMeetings, TabPageMeetingRoll);
        }

        private void ShowClerkCloseForScreenshot_Click(object sender, EventArgs e)
        {
            ShowClerkTab(TabPageMeetings, TabPageMeetingClose);
        }

        /// <summary>
        /// Selects the outer tab and, when inner is not null, the inner meeting tab. When
        /// _screenshotSample is set, the sample data is filled in first.
        /// </summary>
        private void ShowClerkTab(TabPage outer, TabPage inner)
        {
            if (_screenshotSample)
                FillScreenshotSample();
            TabsClerk.SelectedTab = outer;
            if (inner != null)
                TabsMeeting.SelectedTab = inner;
        }
    }
}
