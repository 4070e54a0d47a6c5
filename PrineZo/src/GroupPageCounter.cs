using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>Prints a class's card: its name, when it meets, the ages it serves, and a scannable code
    /// leading to the class's own page.
    /// </summary>
    public static class GroupPageCard
    {
        public static void Print(Form owner, string className, string meetings, string ages, string url)
        {
            // The code is only worth printing where the page it points to actually answers.
            ClassLocationSheet sheet = new() { PhoneUrl = url ?? string.Empty };
            // This may show a dialog and blanks the address when the page fails the check, so the
            // probe runs before the print dialog opens.
            GroupPageProbe.Apply(owner, sheet);
            // Captured once so every printed page draws the checked address, not the original one.
            string shownUrl = sheet.PhoneUrl;

            using PrintDocument document = new() { DocumentName = string.IsNullOrWhiteSpace(className)
                ? Strings.Get("ClassPage_PrintCard") : className };
            // Draw runs per page on the printing thread; the values are captured here so nothing
            // reads the form later.
            document.PrintPage += (_, page) => Draw(page, className, meetings, ages, shownUrl);
            using PrintDialog dialog = new() { Document = document, AllowSomePages = false, UseEXDialog = true };
            if (OwnedDialog.ShowFileDialog(owner, dialog) != DialogResult.OK)
            {
                return;
            }
            try
            {
                // Printer faults are reported to the office instead of being thrown out of the
                // click handler.
                TestRun.TryPrint(document);
            }
            catch (Exception ex) when (ex is InvalidPrinterException or InvalidOperationException)
            {
                OwnedDialog.ShowMessage(owner, ex.Message, Strings.Get("ClassPage_Form_Text"),
                    MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }

        private static void Draw(PrintPageEventArgs page, string className, string meetings, string ages, string url)
        {
            // Without a graphics surface there is nothing to draw; ending the job stops the
            // spooler asking for more pages.
            if (page.Graphics is null)
            {
                page.HasMorePages = false;
                return;
            }
            Graphics graphics = page.Graphics;
            Rectangle bounds = page.MarginBounds;
            using Font title = new("Segoe UI", 28f, FontStyle.Bold, GraphicsUnit.Pixel);
            using Font detail = new("Segoe UI", 16f, FontStyle.Regular, GraphicsUnit.Pixel);

            float y = bounds.Top;
            graphics.DrawString(className ?? string.Empty, title, Brushes.Black, new RectangleF(bounds.Left, y, bounds.Width, 80f));
            // The title box is 80 high and the next line starts 90 down, leaving a 10 gap; each
            // detail line takes 40 plus 8.
            y += 90f;
            if (!string.IsNullOrWhiteSpace(meetings))
            {
                graphics.DrawString(meetings, detail, Brushes.Black, new RectangleF(bounds.Left, y, bounds.Width, 40f));
                y += 48f;
            }
            if (!string.IsNullOrWhiteSpace(ages))
            {
                graphics.DrawString(ages, detail, Brushes.Black, new RectangleF(bounds.Left, y, bounds.Width, 40f));
            }
            if (!string.IsNullOrWhiteSpace(url))
            {
                // The code sits in a 200 by 200 square in the bottom-left corner, 20 above the
                // bottom margin.
                Rectangle codeSlot = new(bounds.Left, bounds.Bottom - 220, 200, 200);
                DrawCode(graphics, url, codeSlot);
            }
            // The card is always exactly one page.
            page.HasMorePages = false;
        }
        private static void DrawCode(Graphics graphics, string url, Rectangle slot)
        {
            using Pen border = new(Color.Black, 2f);
            // A white fill under the code keeps it scannable on any background, and the border
            // still shows if the code fails to draw.
            graphics.FillRectangle(Brushes.White, slot);
            graphics.DrawRectangle(border, slot);
            try
            {
                using QRCoder.QRCodeGenerator generator = new();
                using QRCoder.QRCodeData data = generator.CreateQrCode(url.Trim(), QRCoder.QRCodeGenerator.ECCLevel.M);
                using QRCoder.PngByteQRCode code = new(data);
                // Eight pixels per module; the image is then scaled down to fit the slot.
                byte[] png = code.GetGraphic(8, Color.Black, Color.White);
                using MemoryStream stream = new(png);
                using Image image = Image.FromStream(stream);
                // An 8-unit white inset inside the border; 200 minus 16 leaves a 184 square.
                // Math.Max keeps a tiny slot from going zero or negative.
                int quiet = 8;
                graphics.DrawImage(image, new Rectangle(slot.X + quiet, slot.Y + quiet,
                    Math.Max(1, slot.Width - quiet * 2), Math.Max(1, slot.Height - quiet * 2)));
            }
            catch (Exception ex) when (ex is ArgumentException or OutOfMemoryException)
            {
                // A code that cannot be built only leaves an empty box; the rest of the card still
                // prints.
                SimpleFileLogger.LogWarning("The find-your-class code could not be drawn.", ex);
            }
        }
    }

    /// <summary>One photograph already held for a class's page, represented by its row in the database's
    /// <c>group_page_photos</c> so approving or deleting it later can address the same row.</summary>
    public sealed class GroupPagePhotoRow
    {
        /// <summary>The row's own identifier in <c>group_page_photos</c>.</summary>
        public int PhotoId { get; set; }
        /// <summary>The photograph's own caption; empty when none was given.</summary>
        public string Caption { get; set; } = string.Empty;
        /// <summary>Whether a managing volunteer has already passed the photograph for publishing.</summary>
        public bool Approved { get; set; }
        /// <inheritdoc />
        public override string ToString() => Caption.Length > 0
            ? Caption
            : string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("ClassPage_PhotoItem"), PhotoId);
    }

    /// <summary>One recorded change to a field of a class's page, as kept in <c>group_page_edits</c>.
    /// </summary>
    public sealed class GroupPageEditRow
    {
        /// <summary>The edit row's own identifier in <c>group_page_edits</c>.</summary>
        public int EditId { get; set; }
        /// <summary>The name of the editor's field that was changed.</summary>
        public string FieldName { get; set; } = string.Empty;
        /// <summary>The field's text before this edit.</summary>
        public string OldText { get; set; } = string.Empty;
        /// <summary>The field's text after this edit.</summary>
        public string NewText { get; set; } = string.Empty;
        /// <summary>The editor's own display name, as recorded with the change.</summary>
        public string PersonName { get; set; } = string.Empty;
        /// <summary>When the edit row was recorded in the database.</summary>
        public DateTime ChangedAt { get; set; }
        /// <inheritdoc />
        public override string ToString()
        {
            // MinValue means no time was loaded, so the time is left out instead of printing year
            // 1.
            string when = ChangedAt == DateTime.MinValue
                ? string.Empty
                : ChangedAt.ToString("g", System.Globalization.CultureInfo.CurrentCulture);
            return (when + " " + PersonName + " " + FieldName).Trim();
        }
    }

    /// <summary>One class's own page as the form that writes it: what may show and the two free-text fields.
    /// </summary>
    public sealed class GroupPageRecord
    {
        /// <summary>The group's identifier.</summary>
        public int GroupId { get; set; }
        /// <summary>Which kind of group's page this row describes, e.g. the Sunday School's own page.</summary>
        public string GroupType { get; set; } = GroupPageKinds.SundaySchool;
        /// <summary>Whether the page shows where the class meets.</summary>
        public bool ShowMap { get; set; } = true;
        /// <summary>Whether the page shows when the class meets.</summary>
        public bool ShowTime { get; set; } = true;
        /// <summary>Whether the page shows the ages the class serves.</summary>
        public bool ShowAges { get; set; } = true;
        /// <summary>Whether the page shows who teaches the class.</summary>
        public bool ShowTeacher { get; set; } = true;
        /// <summary>Whether the page shows the class's study entry.</summary>
        public bool ShowStudy { get; set; } = true;
        /// <summary>Whether the page shows the class's activities entry.</summary>
        public bool ShowActivities { get; set; } = true;
        /// <summary>Whether the page shows the class's photographs.</summary>
        public bool ShowPhotos { get; set; } = true;
        /// <summary>Whether the page shows the class's prayer requests.</summary>
        public bool ShowPrayer { get; set; } = true;
        /// <summary>The class's own study entry.</summary>
        public string StudyText { get; set; } = string.Empty;
        /// <summary>The class's own activities entry.</summary>
        public string ActivitiesText { get; set; } = string.Empty;
    }
}
