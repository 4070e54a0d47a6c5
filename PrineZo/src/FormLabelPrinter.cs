/*
 * Lets a user pick a label printer and a label size, stores both choices in the application
 * settings, and draws and prints test, visitor, child, pickup and family-card labels on that
 * printer. Changing either combo box saves the choice and pushes the chosen size into the printer
 * driver through winspool DocumentProperties. The label print methods read the saved printer and
 * size through ApplySavedLabelPage, attach a one-page PrintPage handler that lays text out in
 * bands, and pass the document to TestRun.TryPrint. A reset button, refused unless the process
 * runs as administrator, deletes the printer's queued jobs, rewrites its WMI error state, pauses
 * and resumes it, and restarts the print spooler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Speech.Synthesis;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using QRCoder;

namespace PrineZo
{
    /// <summary>
    /// One window acts both as the settings dialog and as the holder of the public print methods.
    /// Those methods are reached through the shared Instance and depend on this form's printer
    /// combo and on the saved user settings.
    /// </summary>
    public class FormLabelPrinter : Form
    {
        /// <summary>
        /// Created as soon as the type is first used. The Instance getter replaces it only after it
        /// has been disposed.
        /// </summary>
        private static FormLabelPrinter _instance = new FormLabelPrinter();

        private IContainer components;
        private PrineZo.UI.RockStyleHeader RockStyleHeader;
        private Panel PanelBody;
        private PrineZo.UI.RockCardPanel PanelCard;
        private PrineZo.UI.RockPillButton ButtonPrintTestLabel;
        private PrineZo.UI.RockPillButton ButtonClose;
        private Label LabelLastName;
        private ComboBox ComboBoxPrinterName;
        private ComboBox ComboBoxPrinterLabelSize;
        private Label label1;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonModuleHelp;
        private PrineZo.UI.RockPillButton ButtonResetPrinter;

        #region Properties
        /// <summary>
        /// Returns one shared window. ButtonClose only hides the form, so the same object comes
        /// back with its combo selections intact. A new form is built only after disposal, and that
        /// rebuild runs the constructor again, including the settings writes its size selection
        /// triggers.
        /// </summary>
        public static FormLabelPrinter Instance
        {
            get
            {
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new FormLabelPrinter();
                }
                return _instance;
            }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Builds the window, fills the printer list, then fills the size list and selects the
        /// saved size or 4x3. Selecting a size runs the size handler. Constructing the form
        /// therefore saves the size and applies it to the driver settings of whichever printer is
        /// selected at that moment, which is the first one listed.
        /// </summary>
        public FormLabelPrinter()
        {
            InitializeComponent();
            PrineZo.UI.LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
            // Populate available printers
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            PopulatePrinterList();
            ResumeLayout(false);

            // Both plain and inch-marked spellings are listed. SetLabelPrinterLabelSize has a
            // dictionary key for every entry here, and TryParseLabelSize strips the quote marks,
            // so "4\"x3\"" and "4x3" both give 400 by 300.
            ComboBoxPrinterLabelSize.Items.AddRange(new object[]
            {
                "4x6",
                "4\"x6\"",
                "4x3",
                "4\"x3\"",
                "3x2",
                "3\"x2\"",
                "2x2",
                "2\"x2\"",
                "1x1",
                "1\"x1\"",
                "50x30mm",
                "70x36mm",
                "80x50mm",
                "90x50mm",
                "100x150mm",
                "102x152mm",
                "2x1",
                "2\"x1\"",
                "62x29mm",
                "roll62mm"
            });
            string lasstlabelSize = FormApplicationSettings.Instance.UserSettings.LabelPrinterLabelSize;

            // Falls back to 4x3 when nothing is saved or when the saved text does not equal any
            // listed entry, for example a size saved in another spelling. Either assignment moves
            // the index away from -1 and so raises SelectedIndexChanged.
            if (!string.IsNullOrEmpty(lasstlabelSize) && ComboBoxPrinterLabelSize.Items.Contains(lasstlabelSize))
            {
                ComboBoxPrinterLabelSize.SelectedItem = lasstlabelSize;
            }
            else
            {
                ComboBoxPrinterLabelSize.SelectedItem = "4x3";
            }

            string lastlabelPrinterName = FormApplicationSettings.Instance.UserSettings.LabelPrinterName;
        }
        #endregion
        /// <summary>
        /// Runs after the constructor, so the printer combo already holds the installed printers.
        /// If the saved name is no longer installed, the first printer stays selected. If a
        /// different printer gets selected here, the printer handler runs, reapplies the size to
        /// that printer and saves the name.
        /// </summary>
        public void FormLabelPrinter_Load(object sender, EventArgs e)
        {
            // Get last saved printer name
            string lastlabelPrinterName = FormApplicationSettings.Instance.UserSettings.LabelPrinterName;

            if (!string.IsNullOrEmpty(lastlabelPrinterName) && ComboBoxPrinterName.Items.Contains(lastlabelPrinterName))
            {
                ComboBoxPrinterName.SelectedItem = lastlabelPrinterName;
            }

            string lastlabelSize= FormApplicationSettings.Instance.UserSettings.LabelPrinterLabelSize;

            // Repeats the constructor's size selection. When that item is already selected the
            // index does not change and the size handler does not run a second time.
            if (!string.IsNullOrEmpty(lastlabelSize) && ComboBoxPrinterLabelSize.Items.Contains(lastlabelSize))
            {
                ComboBoxPrinterLabelSize.SelectedItem = lastlabelSize;
            }
        }
        /// <summary>
        /// Lists the installed printer names in the order PrinterSettings.InstalledPrinters yields
        /// them. With no printers the combo stays empty and unselected. The test print then stops
        /// at its message, while the other print paths can still use a saved printer name.
        /// </summary>
        private void PopulatePrinterList()
        {
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                ComboBoxPrinterName.Items.Add(printer);
            }
            if (ComboBoxPrinterName.Items.Count > 0)
            {
                // This raises the printer handler. During construction the handler returns at
                // once, because the size combo has no selection yet, so no settings are written.
                ComboBoxPrinterName.SelectedIndex = 0; // Default to first printer
            }
        }
        /// <summary>
        /// Prints one sample label on the printer selected in the combo, not on the saved one. The
        /// size comes from the saved LabelPrinterLabelSize setting, which the size handler keeps
        /// equal to the size combo. Any exception raised inside the try, including one from
        /// TestRun.TryPrint, is shown in a message box instead of being thrown.
        /// </summary>
        private void ButtonPrintTestLabel_Click(object sender, EventArgs e)
        {
            string selectedPrinter = ComboBoxPrinterName.SelectedItem?.ToString();


            if (string.IsNullOrEmpty(selectedPrinter))
            {
                OwnedDialog.ShowMessage("Please select a printer.", "No Printer Selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                PrintDocument labelPrint = new PrintDocument();
                labelPrint.PrinterSettings.PrinterName = selectedPrinter;

                // Set paper size based on combo box selection
                string sizeStr = FormApplicationSettings.Instance.UserSettings.LabelPrinterLabelSize ?? "4x3";
                int widthInHundredths, heightInHundredths;

                // Inch sizes parse directly; "4\"x3\"" becomes 400 by 300 hundredths of an inch.
                // Millimetre entries such as "50x30mm" and "roll62mm" fail the parse, so they
                // print at the 4x3 fallback and show a warning.
                if (TryParseLabelSize(sizeStr, out widthInHundredths, out heightInHundredths))
                {
                    labelPrint.DefaultPageSettings.PaperSize = new PaperSize("Custom Label", widthInHundredths, heightInHundredths);
                }
                else
                {
                    // Default fallback = 4x3.
                    labelPrint.DefaultPageSettings.PaperSize = new PaperSize("Custom Label", 400, 300);
                    OwnedDialog.ShowMessage("Could not parse label size '" + sizeStr + "'. Using default 4\"x3\".", "Label Size Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                // Small margins for a tighter print area
                labelPrint.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

                string logoPath = "C:\\Users\\Public\\PrineZo\\PrineZo\\Resources\\PrineZoLogo.png";
                // The logo is optional. Without the file, the text blocks start higher on the
                // label. The image is loaded once here and captured by the PrintPage handler.
                Image logo = File.Exists(logoPath) ? Image.FromFile(logoPath) : null;

                // The handler draws in the printer Graphics' default page unit, which for
                // PrintDocument is hundredths of an inch, the same unit as MarginBounds.
                labelPrint.PrintPage += (s, args) =>
                {
                    Graphics g = args.Graphics;
                    // With a 4x3 page and margins of 20, MarginBounds is at 20,20 with a size of
                    // 360 by 260.
                    Rectangle printMargins = args.MarginBounds;

                    // In that example the border is at 32,22 with a size of 355 by 255. The 4-unit
                    // pen straddles this outline.
                    Rectangle border = new Rectangle(printMargins.Left + 12, printMargins.Top + 2, printMargins.Width - 5, printMargins.Height - 5);
                    using (Pen borderPen = new Pen(Color.Black, 4))
                        g.DrawRectangle(borderPen, border);

                    // Each block moves y down by a fixed step rather than by the measured height
                    // of its text.
                    float y = border.Top + 40;
                    if (logo != null)
                    {
                        // The logo takes 60% of the border width and keeps its aspect ratio. For a
                        // 355-wide border it is 213 wide, so a 400 by 100 image is drawn 53.25
                        // high at x = 32 + (355 - 213) / 2 = 103.
                        float logoWidth = border.Width * 0.6f;
                        float logoHeight = logo.Height * (logoWidth / logo.Width);
                        float logoX = border.Left + (border.Width - logoWidth) / 2;

                        g.DrawImage(logo, logoX, y, logoWidth, logoHeight);
                        y += logoHeight + 40;
                    }

                    using (Font testFont = OutputFonts.Create(28, FontStyle.Bold))
                    using (Brush brush = new SolidBrush(Color.Black))
                    using (StringFormat centerFormat = new StringFormat { Alignment = StringAlignment.Center })
                    {
                        // border.Width / 2 is integer division: 355 gives 177, so centerX is 209.
                        // The centred StringFormat puts the middle of the text at that x.
                        float centerX = border.Left + border.Width / 2;
                        g.DrawString(Strings.Gen_Label_Test, testFont, brush, centerX, y, centerFormat);
                        y += 60;
                    }

                    using (Font infoFont = OutputFonts.Create(18))
                    {
                        // The resource is a format string that takes the printer name as argument
                        // 0.
                        g.DrawString(string.Format(Strings.Gen_Label_Printer, selectedPrinter), infoFont, Brushes.Black, border.Left + 30, y);
                        y += 50;
                    }

                    using (Font dateFont = OutputFonts.Create(18))
                    {
                        // "g" is the current culture's short date followed by its short time.
                        string now = DateTime.Now.ToString("g", CultureInfo.CurrentCulture);
                        g.DrawString(string.Format(Strings.Gen_Label_Date, now), dateFont, Brushes.Black, border.Left + 30, y);
                    }

                    args.HasMorePages = false;
                };

                TestRun.TryPrint(labelPrint);
            }
            catch (Exception ex)
            {
                OwnedDialog.ShowMessage("Print failed: " + ex.Message,"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Prints a visitor badge on the saved label printer and size. A blank first name becomes
        /// the Gen_Label_VisitorName resource and a blank last name becomes nothing. So "  Ann "
        /// with a null last name gives "Ann " after the join, and "Ann" after the final Trim.
        /// </summary>
        public void PrintVisitorLabel(string firstName, string lastName)
        {
            if (string.IsNullOrWhiteSpace(firstName)) firstName = Strings.Gen_Label_VisitorName;
            if (string.IsNullOrWhiteSpace(lastName)) lastName = "";
            string visitorFullName = $"{firstName.Trim()} {lastName.Trim()}".Trim();
            try
            {
                PrintDocument doc = new PrintDocument();
                // ApplySavedLabelPage has already shown a message when it returns false, so this
                // method just stops without printing.
                if (!ApplySavedLabelPage(doc, "Visitor label"))
                {
                    return;
                }
                doc.PrintPage += (s, args) =>
                {
                    // Drawing is handed to the static DrawVisitorLabel, which uses no form state.
                    DrawVisitorLabel(args.Graphics, args.MarginBounds, visitorFullName);
                    args.HasMorePages = false;
                };

                TestRun.TryPrint(doc);
            }
            catch (Exception ex)
            {
                OwnedDialog.ShowMessage("Failed to print visitor label:\n" + ex.Message,
                          "Print Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Draws a visitor badge inside area, which is given in hundredths of an inch like
        /// MarginBounds. The heading, the name and the welcome line are stacked, each placed at the
        /// height the previous lines used. The time stamp is pinned near the bottom edge,
        /// independent of that stack. With the saved-page margins of 8 on a 4x3 page, area is at
        /// 8,8 with a size of 384 by 284, and the border is at 10,18 with a size of 374 by 264.
        /// </summary>
        public static void DrawVisitorLabel(Graphics g, Rectangle area, string visitorFullName)
        {
            // Inner border rectangle (inside margin)
            Rectangle border = new Rectangle(area.Left + 2, area.Top + 10,
                                             area.Width - 10, area.Height - 20);
            using (Pen borderPen = new Pen(Color.Black, 5))
                g.DrawRectangle(borderPen, border);

            // The text is laid out in inches and drawn through PrintableCardCatalog.TextInches, as
            // on the printable cards, each line below the one before. Mono's printer graphics
            // takes text positions and pixel font sizes in points whatever the page unit, so there
            // the pixels are scaled to points and the text is left unclipped.
            float left = border.Left / 100f + 0.1f, width = border.Width / 100f - 0.2f;
            // Line draws one string in a box that starts at x,y, ends at the padded right edge and
            // is three inches tall. It returns the height TextInches reports, which callers add to
            // y to place the next line. The graphics state is saved and restored around each call,
            // so the Mono scaling never accumulates. The left and width locals turn the border
            // into inches with 0.1 inch padding: a left of 10 gives 0.2, a width of 374 gives
            // 3.54, and the text ends at 3.74 inches.
            float Line(string text, Font font, Brush brush, float x, float y, StringFormat format)
            {
                System.Drawing.Drawing2D.GraphicsState state = g.Save();
                if (Type.GetType("Mono.Runtime") != null)
                {
                    g.ScaleTransform(72f / g.DpiX, 72f / g.DpiY);
                    // NoClip is set on the caller's StringFormat object itself. It therefore stays
                    // set for every later line drawn with that same format.
                    format.FormatFlags |= StringFormatFlags.NoClip;
                }
                float height = PrintableCardCatalog.TextInches(g, text, font, new RectangleF(x, y, left + width - x, 3f), brush, format).Height;
                g.Restore(state);
                return height;
            }

            // Start Y inside the border with padding
            float y = border.Top / 100f + 0.15f;
            // In the 4x3 example, y starts at 0.18 + 0.15 = 0.33 inch. The heading's height is
            // added, then the name's height plus a 0.05 inch gap. The welcome line's height is
            // dropped because nothing follows it in this stack.
            using (StringFormat center = new StringFormat { Alignment = StringAlignment.Center })
            {
                using (Font bigFont = OutputFonts.Create(32, FontStyle.Bold))
                    y += Line(Strings.Gen_Label_Visitor, bigFont, Brushes.DarkRed, left, y, center);
                using (Font nameFont = OutputFonts.Create(26, FontStyle.Bold))
                    y += Line(visitorFullName, nameFont, Brushes.Black, left, y, center) + 0.05f;
                // The welcome text is read from ChurchTenantService at draw time, not passed in by
                // the caller.
                using (Font subFont = OutputFonts.Create(20, FontStyle.Italic))
                    Line(ChurchTenantService.Instance.VisitorLabelWelcome, subFont, Brushes.Gray, left, y, center);
            }

            // The time stamp sits on the bottom of the border.
            string timestamp = DateTime.Now.ToString("MMM dd, yyyy - hh:mm tt",
              CultureInfo.CurrentCulture);
            // The stamp's box starts 0.6 inch in from the border's left and 0.35 inch above its
            // bottom; in the example, a bottom of 282 gives a y of 2.47 inches. Its width still
            // ends at the padded right edge, because Line computes width as left + width - x, here
            // 3.74 - 0.7 = 3.04.
            using (Font dateFont = OutputFonts.Create(14))
            using (StringFormat format = new StringFormat())
                Line(timestamp, dateFont, Brushes.Black, border.Left / 100f + 0.6f, border.Bottom / 100f - 0.35f, format);
        }

        /// <summary>
        /// Checks the records before touching the printer. A zero ID or blank first name on either
        /// record, or a blank matching number, shows an error and prints nothing. A missing last
        /// name is allowed: the null-conditional Trim yields an empty part that the outer Trim
        /// removes, so "Sam" with a null last name prints as "Sam".
        /// </summary>
        public void PrintChildLabel(PrineZoDatabase.Child child, PrineZoDatabase.AuthorizedPickup authorizedPickup, string matchingNumber)
        {
            if (child.ID == 0 || string.IsNullOrWhiteSpace(child.ChildFirstName))
            {
                OwnedDialog.ShowMessage("Invalid child data.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (authorizedPickup.ID == 0 || string.IsNullOrWhiteSpace(authorizedPickup.FirstName))
            {
                OwnedDialog.ShowMessage("Invalid authorized pickup data.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (string.IsNullOrWhiteSpace(matchingNumber))
            {
                OwnedDialog.ShowMessage("Matching number cannot be empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string childFullName = $"{child.ChildFirstName.Trim()} {child.ChildLastName?.Trim()}".Trim();
            string pickupName = $"{authorizedPickup.FirstName.Trim()} {authorizedPickup.LastName?.Trim()}".Trim();

            try
            {
                PrintDocument doc = new PrintDocument();
                if (!ApplySavedLabelPage(doc, "Child tag"))
                {
                    return;
                }

                doc.PrintPage += (s, args) =>
                {
                    // Uses the five-argument overload, which draws the tag without a notes band.
                    DrawFittedChildTag(args.Graphics, args.MarginBounds, childFullName, pickupName, matchingNumber);
                    args.HasMorePages = false;
                };

                TestRun.TryPrint(doc);
            }
            catch (Exception ex)
            {
                OwnedDialog.ShowMessage("Failed to print child label:\n" + ex.Message,
                    "Print Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Takes plain strings instead of database records. A blank child name or matching number
        /// makes it return without any message. A null pickup name or null notes becomes empty
        /// text, and empty notes select the layout without a notes band.
        /// </summary>
        public void PrintEventChildTag(string childName, string pickupName, string matchingNumber,
            string notes)
        {
            if (string.IsNullOrWhiteSpace(childName) || string.IsNullOrWhiteSpace(matchingNumber))
            {
                return;
            }
            try
            {
                var document = new PrintDocument();
                if (!ApplySavedLabelPage(document, "Child tag"))
                {
                    return;
                }
                document.PrintPage += (_, args) =>
                {
                    DrawFittedChildTag(args.Graphics, args.MarginBounds, childName.Trim(),
                        (pickupName ?? string.Empty).Trim(), matchingNumber.Trim(), notes ?? string.Empty);
                    args.HasMorePages = false;
                };
                TestRun.TryPrint(document);
            }
            catch (Exception ex)
            {
                OwnedDialog.ShowMessage("Failed to print child label:\n" + ex.Message,
                    "Print Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Follows the same input rules as PrintEventChildTag but prints the pickup stub. The
        /// stub's QR code encodes the trimmed matching number.
        /// </summary>
        public void PrintEventPickupTag(string childName, string pickupName, string matchingNumber)
        {
            if (string.IsNullOrWhiteSpace(childName) || string.IsNullOrWhiteSpace(matchingNumber))
            {
                return;
            }
            try
            {
                var document = new PrintDocument();
                if (!ApplySavedLabelPage(document, "Pickup stub"))
                {
                    return;
                }
                document.PrintPage += (_, args) =>
                {
                    DrawFittedPickupStub(args.Graphics, args.MarginBounds,
                        childName.Trim(), (pickupName ?? string.Empty).Trim(), matchingNumber.Trim());
                    args.HasMorePages = false;
                };
                TestRun.TryPrint(document);
            }
            catch (Exception ex)
            {
                OwnedDialog.ShowMessage("Failed to print authorized pickup label:\n" + ex.Message,
                    "Print Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Applies the same three checks and the same name building as PrintChildLabel, then prints
        /// the pickup stub. Its QR code encodes matchingNumber exactly as passed.
        /// </summary>
        public void PrintAuthorizedPickupLabel(PrineZoDatabase.Child child, PrineZoDatabase.AuthorizedPickup authorizedPickup, string matchingNumber)
        {
            if (child.ID == 0 || string.IsNullOrWhiteSpace(child.ChildFirstName))
            {
                OwnedDialog.ShowMessage("Invalid child data.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (authorizedPickup.ID == 0 || string.IsNullOrWhiteSpace(authorizedPickup.FirstName))
            {
                OwnedDialog.ShowMessage("Invalid authorized pickup data.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (string.IsNullOrWhiteSpace(matchingNumber))
            {
                OwnedDialog.ShowMessage("Matching number cannot be empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string childFullName = $"{child.ChildFirstName.Trim()} {child.ChildLastName?.Trim()}".Trim();
            string pickupName = $"{authorizedPickup.FirstName.Trim()} {authorizedPickup.LastName?.Trim()}".Trim();

            try
            {
                PrintDocument doc = new PrintDocument();
                if (!ApplySavedLabelPage(doc, "Pickup stub"))
                {
                    return;
                }

                doc.PrintPage += (s, args) =>
                {
                    DrawFittedPickupStub(args.Graphics, args.MarginBounds, childFullName, pickupName, matchingNumber);
                    args.HasMorePages = false;
                };

                TestRun.TryPrint(doc);
            }
            catch (Exception ex)
            {
                OwnedDialog.ShowMessage("Failed to print authorized pickup label:\n" + ex.Message,
                    "Print Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Converts a "WxH" label size in inches like "4x6" or "4\"x3\""
        /// into a (width, height) pair in hundredths of an inch.
        /// </summary>
        private bool TryParseLabelSize(string sizeText, out int widthHundredths, out int heightHundredths)
        {
            // Callers must check the return value. On failure the out values keep these 400 by 600
            // defaults, while the test print replaces them with its own 400 by 300 fallback.
            widthHundredths = 400;   // default 4 inch
            heightHundredths = 600;  // default 6 inch

            if (string.IsNullOrWhiteSpace(sizeText))
                return false;

            // Removes inch marks and spaces and lower-cases the text, so "4\" X 6\"" becomes
            // "4x6".
            string cleaned = sizeText.Trim().Replace("\"", "").Replace(" ", "").ToLowerInvariant();

            int xIndex = cleaned.IndexOf('x');
            // The x needs at least one character on each side, so "x3" and "4x" are rejected. Only
            // the first x splits the text: "4x3x2" leaves "3x2" as the height text, which then
            // fails to parse.
            if (xIndex <= 0 || xIndex >= cleaned.Length - 1)
                return false;

            string widthText = cleaned.Substring(0, xIndex);
            string heightText = cleaned.Substring(xIndex + 1);

            // float.TryParse uses the current culture, so a decimal size such as "2.5x1" depends
            // on that culture's separators. Unit suffixes are not removed, which is why "30mm"
            // fails here.
            if (float.TryParse(widthText, out float x) && float.TryParse(heightText, out float y))
            {
                // Rounds to whole hundredths with Math.Round's default to-even rule: 2.125 inches
                // gives 212.5, which rounds to 212.
                widthHundredths = (int)Math.Round(x * 100f);
                heightHundredths = (int)Math.Round(y * 100f);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Pushes a label size into the driver settings of the selected printer, not just into one
        /// document. It needs a selected, valid printer and a size listed in the table; each
        /// failure shows a message and changes nothing. The PrintDocument here only checks the
        /// printer and carries the page settings that are passed on, and it is disposed before
        /// returning.
        /// </summary>
        private void SetLabelPrinterLabelSize (string labelSize)
        {
            string selectedPrinter = ComboBoxPrinterName.SelectedItem?.ToString() ?? "";

            if (string.IsNullOrEmpty(selectedPrinter))
            {
                OwnedDialog.ShowMessage("Please select a printer first.", "No Printer Selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                using (PrintDocument pd = new PrintDocument())
                {
                    pd.PrinterSettings.PrinterName = selectedPrinter;

                    if (!pd.PrinterSettings.IsValid)
                    {
                        OwnedDialog.ShowMessage("Printer '" + selectedPrinter + "' is not available.", "Invalid Printer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // Define common label sizes (in hundredths of a millimetre)
                    var sizes = new Dictionary<string, (int Width, int Height, string Name)>(StringComparer.OrdinalIgnoreCase)
                {
                    { "4x6",   (4  * 2540, 6  * 2540, "4\" × 6\" Label") },
                    { "4\"x6\"", (4  * 2540, 6  * 2540, "4\" × 6\" Label") },
                    { "4x3",   (4  * 2540, 3  * 2540, "4\" × 3\" Label") },
                    { "4\"x3\"", (4  * 2540, 3  * 2540, "4\" × 3\" Label") },
                    { "2x2",   (2  * 2540, 2  * 2540, "2\" × 2\" Label") },
                    { "2\"x2\"", (2  * 2540, 2  * 2540, "2\" × 2\" Label") },
                    { "3x2",   (3  * 2540, 2  * 2540, "3\" × 2\" Label") },
                    { "3\"x2\"", (3  * 2540, 2  * 2540, "3\" × 2\" Label") },
                    { "1x1",   (1  * 2540, 1  * 2540, "1\" × 1\" Label") },
                    { "1\"x1\"", (1  * 2540, 1  * 2540, "1\" × 1\" Label") },
                    { "50x30mm",  (5000, 3000, "50 × 30 mm") },
                    { "70x36mm",  (7000, 3600, "70 × 36 mm") },
                    { "80x50mm",  (8000, 5000, "80 × 50 mm") },
                    { "90x50mm",  (9000, 5000, "90 × 50 mm") },
                    { "100x150mm",(10000,15000, "100 × 150 mm") },
                    { "102x152mm",(10200,15200, "102 × 152 mm") },
                    { "2x1",   (2  * 2540, 1  * 2540, "2\" × 1\" Label") },
                    { "2\"x1\"", (2  * 2540, 1  * 2540, "2\" × 1\" Label") },
                    { "62x29mm",(6200,2900,"62 × 29 mm (Brother QL)") },
                    { "roll62mm",(6200,0,"62mm Continuous Roll") }
                };

                    // The lookup ignores case and surrounding spaces, so " 4X6 " finds the "4x6"
                    // entry. Inch entries use 2540 hundredths of a millimetre per inch.
                    if (!sizes.TryGetValue(labelSize.Trim(), out var sizeInfo))
                    {
                        OwnedDialog.ShowMessage("Label size '" + labelSize + "' is not supported.\nSupported: " + string.Join(", ", sizes.Keys), "Unknown Size", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // Convert hundredths of a millimetre → hundredths of an inch, which PaperSize uses
                    int pageWidthTenthsMm = (int)Math.Round(sizeInfo.Width / 25.4);
                    // Dividing by 25.4 turns hundredths of a millimetre into hundredths of an
                    // inch. Four inches is 10160 / 25.4 = 400, and 50 mm is 5000 / 25.4 = 196.85,
                    // which rounds to 197. The continuous roll's zero height stays zero.
                    int pageHeightTenthsMm = (int)Math.Round(sizeInfo.Height / 25.4);
                    var paperSize = new PaperSize(sizeInfo.Name, pageWidthTenthsMm, pageHeightTenthsMm);
                    paperSize.RawKind = 0; // Custom paper size

                    // Apply to print document
                    pd.DefaultPageSettings.PaperSize = paperSize;
                    // Landscape is chosen when the width exceeds the height. That holds for 4x3,
                    // 3x2, 2x1, the wide millimetre sizes and the roll with its zero height.
                    // Square sizes and the taller-than-wide sizes stay portrait.
                    pd.DefaultPageSettings.Landscape = sizeInfo.Width > sizeInfo.Height;
                    bool setSucceeded = SetPrinterDefaultPaperSize(selectedPrinter, paperSize, pd.DefaultPageSettings.Landscape);
                }
            }
            catch (Exception ex)
            {
                OwnedDialog.ShowMessage("Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Reads the printer's current DEVMODE from its driver, overwrites the orientation and
        /// paper fields, and hands the buffer back through DocumentProperties. The first call, with
        /// no buffers and mode 0, returns the size the driver needs, including any driver-specific
        /// data beyond the public fields. Returns false when any call fails or throws. The printer
        /// handle is closed on every path once OpenPrinter has produced it.
        /// </summary>
        private bool SetPrinterDefaultPaperSize(string printerName, PaperSize paperSize, bool landscape)
        {
            IntPtr hPrinter = IntPtr.Zero;
            try
            {
                if (!OpenPrinter(printerName, out hPrinter, IntPtr.Zero))
                    return false;

                int bufferSize = DocumentProperties(IntPtr.Zero, hPrinter, printerName, IntPtr.Zero, IntPtr.Zero, 0);
                if (bufferSize <= 0) return false;

                IntPtr buffer = Marshal.AllocCoTaskMem(bufferSize);
                try
                {
                    if (DocumentProperties(IntPtr.Zero, hPrinter, printerName, buffer, IntPtr.Zero, DM_OUT_BUFFER) < 0)
                        return false;

                    // The managed DEVMODE covers only the leading fields. Reading and writing it
                    // leaves the rest of the driver's buffer as the driver filled it.
                    DEVMODE dm = Marshal.PtrToStructure<DEVMODE>(buffer);
                    // dmFields is replaced rather than OR-ed, so only these four fields are
                    // flagged in the structure passed back.
                    dm.dmFields = DM_ORIENTATION | DM_PAPERSIZE | DM_PAPERWIDTH | DM_PAPERLENGTH;
                    dm.dmOrientation = (short)(landscape ? 2 : 1);  // 1 = Portrait, 2 = Landscape
                    dm.dmPaperSize = 0;                              // 0 = custom size
                    // PaperSize is in hundredths of an inch and these fields take tenths of a
                    // millimetre. 400 becomes 400 * 254 / 100 = 1016, and 197 becomes 500 because
                    // integer division drops the 0.38.
                    dm.dmPaperWidth = (short)(paperSize.Width * 254 / 100);   // hundredths of inch → 0.1mm
                    dm.dmPaperLength = (short)(paperSize.Height * 254 / 100);

                    // Writes the edited prefix back into the same buffer, which then serves as the
                    // input of the next call.
                    Marshal.StructureToPtr(dm, buffer, true);

                    // A negative result means the driver rejected the call; zero or more is
                    // reported as success.
                    long tempResult = DocumentProperties(IntPtr.Zero, hPrinter, printerName, IntPtr.Zero, buffer,
                        DM_OUT_BUFFER | DM_IN_BUFFER);
                    return tempResult >= 0;
                }
                finally
                {
                    // Freed in finally, so the early return after a failed read releases the
                    // buffer too.
                    Marshal.FreeCoTaskMem(buffer);
                }
            }
            catch
            {
                // Any exception, including a marshalling error, becomes false instead of reaching
                // the caller.
                return false;
            }
            finally
            {
                if (hPrinter != IntPtr.Zero) ClosePrinter(hPrinter);
            }
        }
        #region Printer Win32 & COM Interop
        /// <summary>
        /// Mode flags for DocumentProperties, followed by DEVMODE dmFields bits, with the Win32
        /// values. DM_IN_BUFFER and DM_PAPERWIDTH are both 8 but belong to different parameters.
        /// </summary>
        private const int DM_IN_BUFFER = 8;
        private const int DM_OUT_BUFFER = 2;
        private const int DM_ORIENTATION = 1;
        private const int DM_PAPERSIZE = 2;
        private const int DM_PAPERWIDTH = 8;
        private const int DM_PAPERLENGTH = 4;

        /// <summary>
        /// Sequential Unicode layout that mirrors the start of the Win32 DEVMODEW structure up to
        /// dmPrintQuality. Field order must not change, because marshalling maps the fields by
        /// position.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public short dmOrientation;
            public short dmPaperSize;
            public short dmPaperLength;
            public short dmPaperWidth;
            public short dmScale;
            public short dmCopies;
            public short dmDefaultSource;
            public short dmPrintQuality;
        }

        /// <summary>
        /// OpenPrinter and DocumentProperties use CharSet.Unicode, so their wide-character forms
        /// are called and the device names match the Unicode DEVMODE.
        /// </summary>
        [DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern int DocumentProperties(IntPtr hWnd, IntPtr hPrinter,
            string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);
        #endregion
        /// <summary>
        /// Hides instead of closing, so the form is not disposed and Instance keeps returning it
        /// with its current selections.
        /// </summary>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Opens the shared help window owned by this form, with text describing this screen's
        /// controls.
        /// </summary>
        private void ButtonModuleHelp_Click(object sender, EventArgs e)
        {
            HelpForms.FormGeneralHelp.Show(this,"Label Printer",
                "Choose the printer and the label size. Print Test Label prints one sample. Reset Printer clears a stuck label printer and needs an administrator. Close hides this window. LorleVel™ keeps the printer and size that were saved.",
                "Label Printer", null, null);
        }
        /// <summary>
        /// Applies the newly selected size to the selected printer's driver first, then saves it in
        /// two places. One is Properties.Settings, which Save writes out. The other is the
        /// in-memory UserSettings value that ApplySavedLabelPage and the test print read. The size
        /// is saved even when applying it failed, because SetLabelPrinterLabelSize only reports
        /// errors through messages.
        /// </summary>
        private void ComboBoxPrinterLabelSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetLabelPrinterLabelSize(ComboBoxPrinterLabelSize.SelectedItem?.ToString() ?? "");

            if (ComboBoxPrinterLabelSize.SelectedItem == null) return;
            Properties.Settings.Default.LabelPrinterLabelSize = ComboBoxPrinterLabelSize.SelectedItem?.ToString() ?? "";
            Properties.Settings.Default.Save();
            FormApplicationSettings.Instance.UserSettings.LabelPrinterLabelSize = ComboBoxPrinterLabelSize.SelectedItem?.ToString() ?? "";
            Properties.Settings.Default.LabelPrinterLabelSize = ComboBoxPrinterLabelSize.SelectedItem?.ToString() ?? "";

        }
        /// <summary>
        /// Does nothing until both combos have a selection, which is why filling the printer list
        /// in the constructor writes nothing. Otherwise it reapplies the current size to the newly
        /// chosen printer and saves the name in the same two places as the size.
        /// </summary>
        private void ComboBoxPrinterName_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ComboBoxPrinterName.SelectedItem == null || ComboBoxPrinterLabelSize.SelectedItem == null) return;

            SetLabelPrinterLabelSize(ComboBoxPrinterLabelSize.SelectedItem?.ToString() ?? "");

            Properties.Settings.Default.LabelPrinterName = ComboBoxPrinterName.SelectedItem?.ToString() ?? "";
            Properties.Settings.Default.Save();
            FormApplicationSettings.Instance.UserSettings.LabelPrinterName = ComboBoxPrinterName.SelectedItem?.ToString() ?? "";
        }
        /// <summary>
        /// With no printer selected, an empty name is passed on. The administrator check still runs
        /// first.
        /// </summary>
        private void ButtonResetPrinter_Click(object sender, EventArgs e)
        {
            string selectedPrinter = ComboBoxPrinterName.SelectedItem?.ToString() ?? "";
            ClearBT320Error(selectedPrinter);
        }
        /// <summary>
        /// Clears stuck 'Printer Error' state (the '3 Printer error' status seen in Settings > Bluetooth & devices > Printers & scanners).
        /// Requires Administrator.
        /// </summary>
        private void ClearBT320Error(string printerName)
        {
            // Must be running as Administrator
            bool isAdmin;
            // The check uses the process token. Under UAC, a member of the Administrators group
            // who did not start the program elevated is still refused.
            using (var identity = System.Security.Principal.WindowsIdentity.GetCurrent())
            {
                var principal = new System.Security.Principal.WindowsPrincipal(identity);
                isAdmin = principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }

            if (!isAdmin)
            {
                OwnedDialog.ShowMessage("Please run the program as Administrator to fix the printer error.",
                    "Administrator required", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // Any exception from the three steps after the first stops the remaining steps and
                // replaces the success message with an error. CancelAllPrintJobs swallows its own
                // errors, so it never stops the sequence. All of this runs on the UI thread, so
                // the window stops responding during the waits, at least 5.8 seconds when the
                // printer and the spooler are found.
                CancelAllPrintJobs(printerName);           // Remove all stuck jobs
                ClearPrinterErrorViaWMI(printerName);       // Reset error state via WMI
                PauseThenResumePrinter(printerName);        // Reset printer core/port
                RestartPrintSpooler();                      // Restart spooler

                OwnedDialog.ShowMessage(
                    "BT320 error cleared successfully!\nThe printer should now show \"Ready\" in Settings.",
                    "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                OwnedDialog.ShowMessage("Failed:\n" + ex.Message +
                    (ex.InnerException != null ? "\n\nInner: " + ex.InnerException.Message : ""),
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Lists every print job on the local machine and deletes the jobs whose printer part
        /// equals printerName, ignoring case.
        /// </summary>
        private void CancelAllPrintJobs(string printerName)
        {
            try
            {
                var scope = new ManagementScope(@"\\.\root\cimv2");
                scope.Connect();
                var query = new ObjectQuery("SELECT * FROM Win32_PrintJob");
                using (var searcher = new ManagementObjectSearcher(scope, query))
                {
                    foreach (ManagementObject job in searcher.Get())
                    {
                        // Name has the form "printer, job id"; the printer part is the text before
                        // the last comma.
                        string jobName = job["Name"]?.ToString() ?? "";
                        // LastIndexOf keeps printer names that contain commas whole: "Lab, Front,
                        // 14" yields "Lab, Front". A comma at position 0 yields an empty printer
                        // part.
                        string jobPrinter = jobName.LastIndexOf(',') > 0 ? jobName.Substring(0, jobName.LastIndexOf(',')) : "";
                        // A job with no printer part reads as empty, so it never matches a selected
                        // printer.
                        if (jobPrinter.Equals(printerName, StringComparison.OrdinalIgnoreCase))
                        {
                            job.InvokeMethod("Delete", null);
                        }
                    }
                }
            }
            catch { /* ignore */ }
        }

        /// <summary>
        /// Prepares a value for a single-quoted WQL string literal: backslashes are doubled and
        /// each single quote gets a backslash, and null becomes empty. Doubling the backslashes
        /// first keeps the backslash added before a quote from being doubled again, so \\srv\Kid's
        /// becomes \\\\srv\\Kid\'s.
        /// </summary>
        private static string EscapeWql(string value)
        {
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Sets two Win32_Printer properties on each printer whose name matches and commits them
        /// with Put. Whether the writes take effect is up to the WMI provider. A Put that fails
        /// throws, which stops the reset sequence. When no printer matches, nothing happens.
        /// </summary>
        private void ClearPrinterErrorViaWMI(string printerName)
        {
            var query = new SelectQuery("SELECT * FROM Win32_Printer WHERE Name = '" + EscapeWql(printerName) + "'");
            using (var searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementObject printer in searcher.Get())
                {
                    printer["ErrorCleared"] = true;
                    printer["DetectedErrorState"] = 2; // 2 = No Error
                    printer.Put(); // Commit the change
                }
            }
        }

        /// <summary>
        /// Each matching printer is paused, left for 800 ms, then resumed through WMI methods.
        /// </summary>
        private void PauseThenResumePrinter(string printerName)
        {
            var query = new SelectQuery("SELECT * FROM Win32_Printer WHERE Name = '" + EscapeWql(printerName) + "'");
            using (var searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementObject printer in searcher.Get())
                {
                    printer.InvokeMethod("Pause", null);
                    System.Threading.Thread.Sleep(800);
                    printer.InvokeMethod("Resume", null);
                }
            }
        }

        /// <summary>
        /// Stops the Spooler service, waits 3 seconds, starts it again, then waits 2 more seconds
        /// before returning. The break limits this to the first result; with no result nothing
        /// happens.
        /// </summary>
        private void RestartPrintSpooler()
        {
            var query = new SelectQuery("SELECT * FROM Win32_Service WHERE Name = 'Spooler'");
            using (var searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementObject service in searcher.Get())
                {
                    service.InvokeMethod("StopService", null);
                    System.Threading.Thread.Sleep(3000);
                    service.InvokeMethod("StartService", null);
                    System.Threading.Thread.Sleep(2000);
                    break;
                }
            }
        }
        /// <summary>
        /// Disposes the designer components. Once this has run, the next Instance access builds a
        /// new form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            RockStyleHeader = new PrineZo.UI.RockStyleHeader();
            PanelBody = new Panel();
            PanelCard = new PrineZo.UI.RockCardPanel();
            LabelLastName = new Label();
            ComboBoxPrinterName = new ComboBox();
            label1 = new Label();
            ComboBoxPrinterLabelSize = new ComboBox();
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            ButtonModuleHelp = new PrineZo.UI.RockPillButton();
            ButtonResetPrinter = new PrineZo.UI.RockPillButton();
            ButtonPrintTestLabel = new PrineZo.UI.RockPillButton();
            ButtonClose = new PrineZo.UI.RockPillButton();
            PanelBody.SuspendLayout();
            PanelCard.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            // 
            // RockStyleHeader
            // 
            RockStyleHeader.BackColor = PrineZo.UI.RockTheme.Header;
            RockStyleHeader.Dock = DockStyle.Top;
            RockStyleHeader.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            RockStyleHeader.Location = new Point(0, 0);
            RockStyleHeader.Margin = new Padding(0);
            RockStyleHeader.Name = "RockStyleHeader";
            RockStyleHeader.PageTitle = "Label Printer";
            RockStyleHeader.Size = new Size(780, 64);
            RockStyleHeader.TabIndex = 0;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            PanelBody.Controls.Add(PanelCard);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(780, 244);
            PanelBody.TabIndex = 1;
            // 
            // PanelCard
            // 
            PanelCard.BackColor = PrineZo.UI.RockTheme.Card;
            PanelCard.Controls.Add(LabelLastName);
            PanelCard.Controls.Add(ComboBoxPrinterName);
            PanelCard.Controls.Add(label1);
            PanelCard.Controls.Add(ComboBoxPrinterLabelSize);
            PanelCard.Dock = DockStyle.Fill;
            PanelCard.Location = new Point(12, 12);
            PanelCard.Name = "PanelCard";
            PanelCard.Size = new Size(756, 220);
            PanelCard.TabIndex = 0;
            // 
            // LabelLastName
            // 
            LabelLastName.AutoSize = true;
            LabelLastName.BackColor = PrineZo.UI.RockTheme.Card;
            LabelLastName.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point);
            LabelLastName.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelLastName.Location = new Point(16, 28);
            LabelLastName.Name = "LabelLastName";
            LabelLastName.Size = new Size(141, 30);
            LabelLastName.TabIndex = 14;
            LabelLastName.Text = Strings.LabelPrinter_LabelLastName_Text;
            // 
            // ComboBoxPrinterName
            // 
            ComboBoxPrinterName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            ComboBoxPrinterName.BackColor = Color.White;
            ComboBoxPrinterName.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point);
            ComboBoxPrinterName.ForeColor = PrineZo.UI.RockTheme.Label;
            ComboBoxPrinterName.FormattingEnabled = true;
            ComboBoxPrinterName.Location = new Point(200, 24);
            ComboBoxPrinterName.Name = "ComboBoxPrinterName";
            ComboBoxPrinterName.Size = new Size(536, 38);
            ComboBoxPrinterName.TabIndex = 15;
            ComboBoxPrinterName.SelectedIndexChanged += ComboBoxPrinterName_SelectedIndexChanged;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.BackColor = PrineZo.UI.RockTheme.Card;
            label1.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point);
            label1.ForeColor = PrineZo.UI.RockTheme.Label;
            label1.Location = new Point(16, 108);
            label1.Name = "label1";
            label1.Size = new Size(109, 30);
            label1.TabIndex = 17;
            label1.Text = Strings.LabelPrinter_label1_Text;
            // 
            // ComboBoxPrinterLabelSize
            // 
            ComboBoxPrinterLabelSize.BackColor = Color.White;
            ComboBoxPrinterLabelSize.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point);
            ComboBoxPrinterLabelSize.ForeColor = PrineZo.UI.RockTheme.Label;
            ComboBoxPrinterLabelSize.FormattingEnabled = true;
            ComboBoxPrinterLabelSize.Items.AddRange(new object[] { "2\"x2\"", "4\"x3\"", "4\"x6\"" });
            ComboBoxPrinterLabelSize.Location = new Point(200, 104);
            ComboBoxPrinterLabelSize.Name = "ComboBoxPrinterLabelSize";
            ComboBoxPrinterLabelSize.Size = new Size(280, 38);
            ComboBoxPrinterLabelSize.TabIndex = 16;
            ComboBoxPrinterLabelSize.SelectedIndexChanged += ComboBoxPrinterLabelSize_SelectedIndexChanged;
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonModuleHelp);
            RockBottomBar.Controls.Add(ButtonResetPrinter);
            RockBottomBar.Controls.Add(ButtonPrintTestLabel);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 308);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(780, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // ButtonModuleHelp
            // 
            ButtonModuleHelp.AccessibleName = Strings.LabelPrinter_ButtonModuleHelp_AccessibleName;
            ButtonModuleHelp.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonModuleHelp.CenterText = true;
            ButtonModuleHelp.FlatStyle = FlatStyle.Flat;
            ButtonModuleHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonModuleHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
            ButtonModuleHelp.IsDanger = true;
            ButtonModuleHelp.Location = new Point(472, 12);
            ButtonModuleHelp.Name = "ButtonModuleHelp";
            ButtonModuleHelp.Size = new Size(120, 48);
            ButtonModuleHelp.TabIndex = 19;
            ButtonModuleHelp.TabStop = false;
            ButtonModuleHelp.Text = Strings.LabelPrinter_ButtonModuleHelp_Text;
            ButtonModuleHelp.UseVisualStyleBackColor = false;
            ButtonModuleHelp.Click += ButtonModuleHelp_Click;
            // 
            // ButtonResetPrinter
            // 
            ButtonResetPrinter.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonResetPrinter.CenterText = true;
            ButtonResetPrinter.FlatStyle = FlatStyle.Flat;
            ButtonResetPrinter.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonResetPrinter.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonResetPrinter.IsLight = true;
            ButtonResetPrinter.Location = new Point(12, 12);
            ButtonResetPrinter.Name = "ButtonResetPrinter";
            ButtonResetPrinter.Size = new Size(160, 48);
            ButtonResetPrinter.TabIndex = 18;
            ButtonResetPrinter.Text = Strings.LabelPrinter_ButtonResetPrinter_Text;
            ButtonResetPrinter.UseVisualStyleBackColor = false;
            ButtonResetPrinter.Click += ButtonResetPrinter_Click;
            // 
            // ButtonPrintTestLabel
            // 
            ButtonPrintTestLabel.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonPrintTestLabel.CenterText = true;
            ButtonPrintTestLabel.FlatStyle = FlatStyle.Flat;
            ButtonPrintTestLabel.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonPrintTestLabel.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonPrintTestLabel.IsLight = true;
            ButtonPrintTestLabel.Location = new Point(184, 12);
            ButtonPrintTestLabel.Name = "ButtonPrintTestLabel";
            ButtonPrintTestLabel.Size = new Size(220, 48);
            ButtonPrintTestLabel.TabIndex = 10;
            ButtonPrintTestLabel.Text = Strings.LabelPrinter_ButtonPrintTestLabel_Text;
            ButtonPrintTestLabel.UseVisualStyleBackColor = false;
            ButtonPrintTestLabel.Click += ButtonPrintTestLabel_Click;
            // 
            // ButtonClose
            // 
            ButtonClose.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonClose.CenterText = true;
            ButtonClose.FlatStyle = FlatStyle.Flat;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonClose.ForeColor = Color.White;
            ButtonClose.IsPrimary = true;
            ButtonClose.Location = new Point(604, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.TabIndex = 12;
            ButtonClose.Text = Strings.LabelPrinter_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += ButtonClose_Click;
            // 
            // FormLabelPrinter
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = PrineZo.UI.RockTheme.Page;
            ClientSize = new Size(780, 380);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockStyleHeader);
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            Name = "FormLabelPrinter";
            Text = Strings.LabelPrinter_Form_Text;
            Load += FormLabelPrinter_Load;
            PanelBody.ResumeLayout(false);
            PanelCard.ResumeLayout(false);
            PanelCard.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Prints a card with a heading, the household name and a QR code of payload on the saved
        /// label setup. The PrintDocument sits in a using block, so it is disposed once
        /// TestRun.TryPrint returns.
        /// </summary>
        public void PrintFamilyCard(string householdName, string payload)
        {
            try
            {
                using (var document = new PrintDocument())
                {
                    if (!ApplySavedLabelPage(document, "Family card"))
                    {
                        return;
                    }
                    document.PrintPage += (_, args) =>
                    {
                        DrawFamilyCard(args.Graphics, args.MarginBounds,
                            householdName, payload);
                        args.HasMorePages = false;
                    };
                    TestRun.TryPrint(document);
                }
            }
            catch (Exception ex)
            {
                OwnedDialog.ShowMessage("Failed to print the family card:\n" + ex.Message,
                    "Print Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Prepares a document for the saved label setup. The printer is the saved name, or the
        /// combo's selection if none is saved. The page size comes from the saved size text through
        /// LabelSheetLayout.TryParse, falling back to 4x3, and paperName only labels the PaperSize.
        /// Returns false after a message when neither source names a printer, and callers then
        /// print nothing. Margins are 8 hundredths, 0.08 inch per side.
        /// </summary>
        private bool ApplySavedLabelPage(PrintDocument document, string paperName)
        {
            string printerName = FormApplicationSettings.Instance.UserSettings.LabelPrinterName ?? string.Empty;
            if (string.IsNullOrWhiteSpace(printerName))
            {
                printerName = ComboBoxPrinterName.SelectedItem?.ToString() ?? string.Empty;
            }
            if (string.IsNullOrWhiteSpace(printerName))
            {
                OwnedDialog.ShowMessage("No printer selected!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            document.PrinterSettings.PrinterName = printerName;

            string labelSize = FormApplicationSettings.Instance.UserSettings.LabelPrinterLabelSize;
            if (!LabelSheetLayout.TryParse(labelSize, out int width, out int height))
            {
                LabelSheetLayout.TryParse("4x3", out width, out height);
            }
            // PaperSize treats width and height as hundredths of an inch.
            document.DefaultPageSettings.PaperSize = new PaperSize(paperName, width, height);
            document.DefaultPageSettings.Margins = new Margins(8, 8, 8, 8);
            return true;
        }

        /// <summary>
        /// Draws the child tag without a notes band.
        /// </summary>
        private static void DrawFittedChildTag(Graphics graphics, Rectangle page,
            string childName, string pickupName, string matchingNumber)
        {
            DrawFittedChildTag(graphics, page, childName, pickupName, matchingNumber, string.Empty);
        }

        /// <summary>
        /// Splits the page into horizontal bands and draws each line centred in its own band, in a
        /// font LabelSheetLayout sizes for that band. With notes, six values go to Bands and the
        /// notes take bands[3], which moves the match and date lines to bands[4] and bands[5].
        /// Without notes, five values go to Bands and those two lines use bands[3] and bands[4].
        /// </summary>
        private static void DrawFittedChildTag(Graphics graphics, Rectangle page,
            string childName, string pickupName, string matchingNumber, string notes)
        {
            bool hasNotes = !string.IsNullOrWhiteSpace(notes);
            // The note, when present, gets its own band above the matching number.
            var bands = hasNotes
                ? LabelSheetLayout.Bands(page, 14, 18, 14, 16, 22, 16)
                : LabelSheetLayout.Bands(page, 16, 22, 18, 28, 16);
            // minimumPoints is handed to FontPoints along with the band. Among the child tag's
            // lines the match line gets the highest value, 16.
            DrawCentered(graphics, Strings.Gen_Label_Child, bands[0], minimumPoints: 12,
                FontStyle.Bold, Brushes.DarkBlue);
            DrawCentered(graphics, childName, bands[1], minimumPoints: 14, FontStyle.Bold, Brushes.Black);
            DrawCentered(graphics, string.Format(Strings.Gen_Label_Pickup, pickupName), bands[2],
                minimumPoints: 10, FontStyle.Regular, Brushes.DarkGreen);
            int offset = 0;
            if (hasNotes)
            {
                DrawCentered(graphics, notes.Trim(), bands[3], minimumPoints: 9,
                    FontStyle.Bold, Brushes.DarkRed);
                offset = 1;
            }
            DrawCentered(graphics, string.Format(Strings.Gen_Label_Match, matchingNumber),
                bands[3 + offset], minimumPoints: 16, FontStyle.Bold, Brushes.Red);
            // The date uses the current culture's month names and the time the page is drawn.
            DrawCentered(graphics, DateTime.Now.ToString("MMM dd, yyyy h:mm tt", CultureInfo.CurrentCulture),
                bands[4 + offset], minimumPoints: 8, FontStyle.Regular, Brushes.Black);
        }

        /// <summary>
        /// Five bands: heading, child name, pickup line, the bare matching number, and a QR code of
        /// that same number in the last band.
        /// </summary>
        private static void DrawFittedPickupStub(Graphics graphics, Rectangle page,
            string childName, string pickupName, string matchingNumber)
        {
            var bands = LabelSheetLayout.Bands(page, 14, 22, 16, 28, 20);
            DrawCentered(graphics, Strings.Gen_Label_Authorized, bands[0], minimumPoints: 11,
                FontStyle.Bold, Brushes.DarkGreen);
            DrawCentered(graphics, childName, bands[1], minimumPoints: 14, FontStyle.Bold, Brushes.Black);
            DrawCentered(graphics, string.Format(Strings.Gen_Label_PickUpBy, pickupName), bands[2],
                minimumPoints: 10, FontStyle.Bold, Brushes.DarkGreen);
            DrawCentered(graphics, matchingNumber, bands[3], minimumPoints: 18, FontStyle.Bold, Brushes.Red);
            DrawQr(graphics, bands[4], matchingNumber);
        }

        /// <summary>
        /// Three bands: heading, household name, and a QR square for payload.
        /// </summary>
        private static void DrawFamilyCard(Graphics graphics, Rectangle page, string householdName, string payload)
        {
            var bands = LabelSheetLayout.Bands(page, 14, 22, 64);
            DrawCentered(graphics, Strings.CheckIn_FamilyCard, bands[0], minimumPoints: 12, FontStyle.Bold, Brushes.DarkBlue);
            DrawCentered(graphics, householdName, bands[1], minimumPoints: 14, FontStyle.Bold, Brushes.Black);
            DrawQr(graphics, bands[2], payload);
        }

        /// <summary>
        /// Draws text centred both ways in the band rectangle, with a null text drawn as empty. On
        /// Windows the layout rectangle wraps long text and clips what does not fit; on Mono,
        /// NoClip lets it run past the band. The saved graphics state undoes the Mono scaling after
        /// each call.
        /// </summary>
        private static void DrawCentered(Graphics graphics, string text, Rectangle band,
            float minimumPoints, FontStyle style, Brush brush)
        {
            using (Font font = OutputFonts.Create(LabelSheetLayout.FontPoints(band, minimumPoints), style))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                // Mono's printer graphics lay text out in points (1/72 inch) but lines, pictures
                // and the text's clip in hundredths of an inch, so there the text is scaled back to
                // hundredths and left unclipped to stay in its band.
                System.Drawing.Drawing2D.GraphicsState state = graphics.Save();
                if (Type.GetType("Mono.Runtime") != null)
                {
                    graphics.ScaleTransform(0.72f, 0.72f);
                    format.FormatFlags |= StringFormatFlags.NoClip;
                }
                graphics.DrawString(text ?? string.Empty, font, brush, band, format);
                graphics.Restore(state);
            }
        }

        private static void DrawQr(Graphics graphics, Rectangle band, string payload)
        {
            Rectangle square = LabelSheetLayout.QrSquare(band);
            // A band with no room, or a blank payload, draws nothing instead of failing.
            if (square.Width <= 0 || string.IsNullOrWhiteSpace(payload))
            {
                return;
            }

            // Error-correction level Q lets a reader recover the code with about a quarter of it
            // damaged, at the cost of a denser symbol.
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(payload, QRCodeGenerator.ECCLevel.Q))
            using (var code = new PngByteQRCode(data))
            {
                // Renders four pixels per module with the quiet-zone border. DrawImage then
                // stretches the bitmap to the square, so this sets the source resolution, not the
                // printed size. Image.FromStream needs its stream open while the image is in use,
                // which is why both stay in scope until drawing is done.
                byte[] png = code.GetGraphic(4, true);
                using (var stream = new MemoryStream(png))
                using (Image image = Image.FromStream(stream))
                {
                    graphics.DrawImage(image, square);
                }
            }
        }
    }
}
