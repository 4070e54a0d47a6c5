/*
 * Lays out printable cards as images and as letter-size print sheets, and stores each tenant's
 * card designs as JSON. Load and Save read and write that file, add the two preset cards, migrate
 * older building-fund drafts and fill in site-derived links. Drawing runs Normalize, then
 * FitLayout, which shrinks type, the code and the logo until the content fits, then PaintCard,
 * which draws with the same block order and sizes the fit was measured with. DrawSheets tiles the
 * card bitmaps onto pages from SheetPlan, and PaintPrintedSheet sends one page to a printer,
 * shifted by the margins the driver reports. The only shared state is the path of a file that
 * failed to load, which Save uses to decide whether to back it up.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Text.Json;
using QRCoder;

namespace PrineZo
{
    /// <summary>
    /// All members are static; the only mutable state is the unreadable-file path at the bottom, so
    /// Load should run before Save for the backup step to mean anything.
    /// </summary>
    public static class PrintableCardCatalog
    {
        /// <summary>
        /// Fixed text for the building-fund and visitor cards; BuildingPurpose is also one of the
        /// retired purpose strings that the migrations below recognise.
        /// </summary>
        public const string VisitorPurpose = "Register your visit, share contact info, choose how we follow up.";
        public const string BuildingPurpose = "Give toward the building fund.";
        public const string ScanLine = "Scan with your phone camera";
        /// <summary>
        /// Letter paper in inches. SheetPlan, SliceFor, DrawPage and the empty-sheet fallback all
        /// assume this page.
        /// </summary>
        public const double LetterWidth = 8.5;
        public const double LetterHeight = 11;
        public const double CropGapInches = 0.04;
        public const double CropLengthInches = 0.12;
        /// <summary>
        /// Keep-out band on each page edge. With it, a letter page leaves 8.0 × 10.5 inches for
        /// tiles, which is what SheetPlan divides into columns and rows.
        /// </summary>
        public const double EdgeClearanceInches = 0.25;

        /// <summary>
        /// Keys are what PrintableCard.Size holds. Normalize copies the width and height of a
        /// matched key onto the card; the "custom" row's zeros are never copied, so a custom card
        /// keeps its own dimensions.
        /// </summary>
        public static IReadOnlyList<(string Key, string Label, double Width, double Height)> Sizes { get; } = new[]
        {
            ("3x5", "3 × 5", 3.0, 5.0),
            ("5x3", "5 × 3", 5.0, 3.0),
            ("3.5x5", "3.5 × 5", 3.5, 5.0),
            ("4x6", "4 × 6", 4.0, 6.0),
            ("5x7", "5 × 7", 5.0, 7.0),
            ("3.5x2", "3.5 × 2 business card", 3.5, 2.0),
            ("custom", "Custom", 0, 0),
        };

        /// <summary>
        /// Equal to the letter page minus the edge clearance on both sides (8.5 − 0.5), so even the
        /// largest allowed card still fits once on a sheet: Along(8.0, 8) gives one column.
        /// </summary>
        public static double MaxCardWidth => 8;
        /// <summary>
        /// Likewise 11 − 0.5, so a card of the full allowed height fits one row.
        /// </summary>
        public static double MaxCardHeight => 10.5;

        // Forward slashes only, never doubled.
        public static string VisitorCardLink(string ministryWebsite, string savedLink)
        {
            // A null saved link counts as empty.
            var saved = (savedLink ?? string.Empty).Trim();
            var site = BareSite(ministryWebsite);
            // With no site configured, whatever was saved is kept, even if it is empty.
            if (site.Length == 0) return saved;

            // A site setting that already ends in the path is used as is, so the path is never
            // appended twice.
            var suggested = site.EndsWith("/visitor-card", StringComparison.OrdinalIgnoreCase)
                ? site
                : site + "/visitor-card";

            // An empty saved link, or one that is just the site itself (with any stray slashes),
            // is replaced by the suggestion; any other saved link is treated as a deliberate
            // choice and left alone.
            if (saved.Length == 0 || string.Equals(BareSite(saved), site, StringComparison.OrdinalIgnoreCase))
                return suggested;

            return saved;
        }

        public static void FillVisitorLink(PrintableCard card, string ministryWebsite)
        {
            // Only visitor cards get the visitor link; other kinds keep their Url.
            if (card.Kind != "visitor") return;
            card.Url = VisitorCardLink(ministryWebsite, card.Url);
        }

        // Forward slashes only, never doubled.
        public static string GivingCardLink(string ministryWebsite, string savedLink)
        {
            // Same rules as VisitorCardLink, with "/giving" as the suffix.
            var saved = (savedLink ?? string.Empty).Trim();
            var site = BareSite(ministryWebsite);
            if (site.Length == 0) return saved;

            var suggested = site.EndsWith("/giving", StringComparison.OrdinalIgnoreCase)
                ? site
                : site + "/giving";

            // A saved link that already equals the suggestion reduces to a different bare site, so
            // it falls through and is returned unchanged, which gives the same result.
            if (saved.Length == 0 || string.Equals(BareSite(saved), site, StringComparison.OrdinalIgnoreCase))
                return suggested;

            return saved;
        }

        public static void FillGivingLink(PrintableCard card, string ministryWebsite)
        {
            // Only offering cards carry a giving link.
            if (card.Kind != "offering") return;
            card.Url = GivingCardLink(ministryWebsite, card.Url);
        }

        /// <summary>
        /// Reads the tenant's file, adds the presets, then upgrades and fills links on every card.
        /// A missing file yields just the two presets.
        /// </summary>
        public static List<PrintableCard> Load()
        {
            var cards = new List<PrintableCard>();
            try
            {
                // Cleared first so a good read forgets a failure recorded earlier.
                unreadablePath = null;
                var path = PathForChurch();
                if (File.Exists(path))
                {
                    var json = File.ReadAllText(path);
                    // A file holding JSON null deserializes to null, which is treated as an empty
                    // list.
                    cards = JsonSerializer.Deserialize<List<PrintableCard>>(json) ?? new List<PrintableCard>();
                }
            }
            catch
            {
                // Any read or parse failure records the path, so the next Save copies the
                // unreadable file aside before overwriting it.
                unreadablePath = PathForChurch();
                cards = new List<PrintableCard>();
            }

            // Presets are added after the read, so even a corrupt file gives the user the visitor
            // and building-fund cards.
            cards = WithPresets(cards);
            try
            {
                // The website lookup and the per-card upgrades share one guard: an exception from
                // any of them ends the pass, and the cards are returned as they stand at that
                // point.
                var website = MinistryCardIdentity.WebsiteFromSettings();
                foreach (var card in cards)
                {
                    // Layout migration runs before EnsureBuildingLines so a card moved to the
                    // welcome layout already has its Body and ScanLine set, and the split there is
                    // skipped.
                    PreferBuildingLayout(card);
                    EnsureBuildingLines(card);
                    FillVisitorLink(card, website);
                    FillGivingLink(card, website);
                }
            }
            catch
            {
            }
            return cards;
        }

        public static void Save(List<PrintableCard> cards)
        {
            // WithPresets inserts into the caller's list, so the list passed in gains any missing
            // preset.
            var all = WithPresets(cards);
            foreach (var card in all)
            {
                EnsureBuildingLines(card);
                // Every card is normalized before it is written, so the file only ever holds
                // snapped sizes, known layouts and in-range point sizes.
                Normalize(card);
            }

            var path = PathForChurch();
            // The folder under local application data may not exist yet on first save.
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            // A file that could not be read at load is copied aside before it is replaced.
            if (unreadablePath == path && File.Exists(path))
            {
                // The backup name adds a second-resolution timestamp; overwrite is false, so an
                // existing backup with the same name is not replaced.
                File.Copy(path, path + "." + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".bak", false);
                // Cleared so later saves in the same session do not make more backups.
                unreadablePath = null;
            }
            File.WriteAllText(path, JsonSerializer.Serialize(all, Json));
        }

        public static PrintableCard Create(string kind)
        {
            // Preset maps any kind other than "offering" to a visitor card, so the same is true
            // here.
            var preset = Preset(kind);
            // Example: "visitor-" followed by the first eight hex digits of a new GUID, which
            // keeps new cards distinct from the fixed preset ids "visitor-card" and
            // "building-fund".
            preset.Id = kind + "-" + Guid.NewGuid().ToString("N")[..8];
            if (preset.Kind == "visitor")
            {
                // A new visitor card starts from the default connect text, as a 3 × 5 portrait
                // welcome card.
                preset.Title = ConnectCardDesign.DefaultTitle();
                preset.Purpose = ConnectCardDesign.DefaultPurpose();
                preset.Layout = "welcome";
                preset.Orientation = "portrait";
                preset.Size = "3x5";
                preset.Width = 3;
                preset.Height = 5;
                Normalize(preset);
            }
            else
            {
                // A second building card gets the preset title with " 2" appended, plus the
                // building photo set, so it can be told apart in a list.
                preset.Title = preset.Title + " 2";
                preset.Layout = "welcome";
                preset.Orientation = "portrait";
                preset.Size = "3x5";
                preset.Width = 3;
                preset.Height = 5;
                preset.PhotoLibrary = "building-1";
                Normalize(preset);
            }
            return preset;
        }

        /// <summary>
        /// Counts letter sheets for a print order. Copies of cards with the same trim share sheets,
        /// so their requests are added up before rounding.
        /// </summary>
        public static int SheetCount(IEnumerable<(PrintableCard card, int copies)> lines)
        {
            var groups = new Dictionary<string, (int slots, int requested)>();
            foreach (var (card, copies) in lines)
            {
                // Lines with zero or negative copies add nothing.
                if (copies < 1) continue;
                var plan = SheetPlan(card.Width, card.Height);
                // A card too large for the page adds no sheets.
                if (plan.Count < 1) continue;
                // The trim rounded to hundredths is the grouping key; DrawSheets builds the same
                // key, so this count matches the pages it produces.
                var key = card.Width.ToString("0.00", CultureInfo.InvariantCulture)
                    + "|" + card.Height.ToString("0.00", CultureInfo.InvariantCulture);
                // A missing key leaves g at its default, so the first line of a trim starts from
                // zero requested.
                groups.TryGetValue(key, out var g);
                groups[key] = (plan.Count, g.requested + copies);
            }
            var sheets = 0;
            foreach (var g in groups.Values)
                sheets += (int)Math.Ceiling(g.requested / (double)g.slots);
            return sheets;
        }

        /// <summary>
        /// No printer margins: the plan uses only the fixed edge clearance.
        /// </summary>
        public static CardSheetPlan SheetPlan(double width, double height) =>
            SheetPlan(width, height, default);

        /// <summary>
        /// The margins are accepted but not used by the overload below; only the page size and the
        /// clearance shape the grid.
        /// </summary>
        public static CardSheetPlan SheetPlan(double width, double height, PrinterMargins hard) =>
            SheetPlan(width, height, LetterWidth, LetterHeight, hard);

        // The size of the paper is a parameter. Returns the biggest grid that fits inside the
        // edge clearance all around, centered on the page, or nothing.
        public static CardSheetPlan SheetPlan(double cardWidth, double cardHeight,
            double pageWidth, double pageHeight, PrinterMargins hard)
        {
            // The clearance is the same on all four sides.
            var clearLeft = EdgeClearanceInches;
            var clearTop = EdgeClearanceInches;
            var clearRight = EdgeClearanceInches;
            var clearBottom = EdgeClearanceInches;
            var printableW = Math.Max(0, pageWidth - clearLeft - clearRight);
            var printableH = Math.Max(0, pageHeight - clearTop - clearBottom);
            // Example 3 × 5 card: the printable area is 8.0 × 10.5, so Along gives 2 columns and 2
            // rows, 4 cards.
            var cols = Along(printableW, cardWidth);
            var rows = Along(printableH, cardHeight);
            var usedW = cols * cardWidth;
            var usedH = rows * cardHeight;
            // The grid is centred on the whole page, not on the printable area: 2 × 3 inches
            // leaves (8.5 − 6) / 2 = 1.25 at the left, and 2 × 5 leaves (11 − 10) / 2 = 0.5 at the
            // top.
            var x = cols > 0 ? (pageWidth - usedW) / 2 : 0;
            // A card that does not fit gives zero columns or rows and a zero origin, which callers
            // treat as nothing to print.
            var y = rows > 0 ? (pageHeight - usedH) / 2 : 0;
            return new CardSheetPlan(cols, rows, cardWidth, cardHeight, x, y);
        }

        public static int CardsForSheets(int sheets, double width, double height)
        {
            var plan = SheetPlan(width, height);
            // Returns zero for a non-positive sheet count as well as for a card that does not fit;
            // otherwise every slot on every sheet is counted.
            if (sheets < 1 || plan.Count < 1) return 0;
            return sheets * plan.Count;
        }

        // Rounds a requested count UP to the sheet. A card is cut on a whole sheet: asking for six still
        // prints every copy that fits on the sheet. Honest copies are `requested`; cutting copies are `slots`.
        public static (CardSheetPlan plan, int slots) TilesFor(PrintableCard card, int requested)
        {
            // Normalize runs first, so the plan reflects the card's snapped size and the card
            // itself may change.
            Normalize(card);
            var plan = SheetPlan(card.Width, card.Height);
            if (requested < 1 || plan.Count < 1) return (plan, 0);
            // Example: 6 copies of a 3 × 5 card, 4 per sheet, give Ceiling(1.5) = 2 sheets and 8
            // slots.
            var sheets = (int)Math.Ceiling(requested / (double)plan.Count);
            return (plan, sheets * plan.Count);
        }

        // How a whole letter sheet lands inside the margins a printer cannot reach. `hard`
        // comes from ReadPrinterMargins; when a driver reports nothing it is all zeros and
        // the slice is the 8.5 × 11 you drew.
        public readonly struct PrintedSlice
        {
            /// <summary>
            /// Destination values are in inches on the printer surface; source values are pixels in
            /// the page bitmap.
            /// </summary>
            public PrintedSlice(float destX, float destY, float destWidth, float destHeight,
                float sourceX, float sourceY, float sourceWidth, float sourceHeight)
            {
                DestX = destX;
                DestY = destY;
                DestWidth = destWidth;
                DestHeight = destHeight;
                SourceX = sourceX;
                SourceY = sourceY;
                SourceWidth = sourceWidth;
                SourceHeight = sourceHeight;
            }

            public float DestX { get; }
            public float DestY { get; }
            public float DestWidth { get; }
            public float DestHeight { get; }
            public float SourceX { get; }
            public float SourceY { get; }
            public float SourceWidth { get; }
            public float SourceHeight { get; }
        }

        /// <summary>
        /// Crops the part of the letter page the printer can reach and places it at the top-left of
        /// that area. Example: quarter-inch margins at 300 dpi give a source of 75, 75, 2400 × 3150
        /// pixels, drawn as 8.0 × 10.5 inches.
        /// </summary>
        public static PrintedSlice SliceFor(PrinterMargins hard, double dpiX, double dpiY)
        {
            var left = ClampEdge(hard.Left);
            var top = ClampEdge(hard.Top);
            var right = ClampEdge(hard.Right);
            var bottom = ClampEdge(hard.Bottom);
            // The floor of 0.1 inch keeps the slice a real rectangle even if clamped margins add
            // up to most of the page.
            var pw = Math.Max(0.1, LetterWidth - left - right);
            var ph = Math.Max(0.1, LetterHeight - top - bottom);
            return new PrintedSlice(
                destX: 0f,
                destY: 0f,
                destWidth: (float)pw,
                destHeight: (float)ph,
                sourceX: (float)(left * dpiX),
                sourceY: (float)(top * dpiY),
                sourceWidth: (float)(pw * dpiX),
                sourceHeight: (float)(ph * dpiY));
        }

        // Guards a backwards, NaN, or absurd driver reading so drawing never uses a bad rectangle.
        private static double ClampEdge(double edge)
        {
            // NaN fails every comparison, so it is tested on its own before the negative check.
            if (double.IsNaN(edge) || edge < 0) return 0;
            // Each edge is capped at 1.25 inches; larger readings are taken as 1.25.
            if (edge > 1.25) return 1.25;
            return edge;
        }

        // GDI reports lengths in hundredths of an inch. Small positive values are trusted as inches;
        // anything above 40 is treated as hundredths.
        public static double LengthInches(float raw)
        {
            // Example: 850 becomes 8.5 inches, while 8.5 is kept as 8.5. Negative values become 0.
            if (raw > 40) return raw / 100.0;
            return Math.Max(0, raw);
        }

        // Margins keep tiny leftover slivers, but not full page scale (some drivers return width there).
        public static double MarginInches(float raw)
        {
            // The threshold is much lower than for lengths, because a margin above 2.5 inches is
            // taken to be hundredths: 25 becomes 0.25, while 2 stays 2 inches.
            if (raw > 2.5f) return raw / 100.0;
            return Math.Max(0, raw);
        }

        public static PrinterMargins ReadPrinterMargins(PageSettings? settings)
        {
            // With no settings the result is all zeros, which SliceFor and DrawPage treat as no
            // margins.
            if (settings == null) return default;
            var hardX = MarginInches(settings.HardMarginX);
            var hardY = MarginInches(settings.HardMarginY);

            var paperW = LengthInches(settings.PaperSize.Width);
            var paperH = LengthInches(settings.PaperSize.Height);
            var area = settings.PrintableArea;
            var printX = MarginInches(area.X);
            var printY = MarginInches(area.Y);
            var printW = LengthInches(area.Width);
            var printH = LengthInches(area.Height);

            // Only a printable area and paper size larger than an inch are used; otherwise the
            // hard margins are mirrored onto the right and bottom edges.
            if (printW > 1 && printH > 1 && paperW > 1 && paperH > 1)
            {
                // The larger of the hard margin and the printable area's offset wins on the left
                // and top.
                hardX = Math.Max(hardX, printX);
                hardY = Math.Max(hardY, printY);
                // Example: an 8.5-inch paper with printable X 0.25 and width 8.0 leaves 0.25 on
                // the right; the result is never negative.
                var right = Math.Max(0, paperW - printX - printW);
                var bottom = Math.Max(0, paperH - printY - printH);
                // The four arguments are the left, top, right and bottom readings, in that order.
                return new PrinterMargins(hardX, hardY, right, bottom);
            }

            return new PrinterMargins(hardX, hardY, hardX, hardY);
        }

        // Start at a readable size and step down only until the quote and the code fit, or until the
        // body reaches the smallest size the catalog will ever print. A card too small for that line
        // says so (fits == false) instead of quietly drawing something no phone can scan.
        public const int ReadableTitleMin = 11;
        /// <summary>
        /// Purpose and contact type share this 8 pt floor; ClampPoints, Normalize and FitLayout all
        /// use it.
        /// </summary>
        public const int ReadableBodyMin = 8;

        /// <summary>
        /// Returns the type sizes from the same table that Normalize and FitLayout use, so a reset
        /// matches what a new card of that size gets.
        /// </summary>
        public static (int title, int purpose, int contact) SuggestedPoints(double width, double height)
        {
            var spec = TypeSpec(width, height);
            return (spec.Title, spec.Purpose, spec.Contact);
        }

        public static (int title, int purpose, int contact) PointsForSize(
            PrintableCard card, string sizeKey, double width, double height)
        {
            // Creates the per-size dictionary on the card if it has none yet.
            var sizes = SizesOf(card);
            // Sizes the user has set for this trim before take precedence, limited to the readable
            // range.
            if (sizes.TryGetValue(sizeKey, out var remembered) && remembered != null)
                return ClampPoints(remembered.TitlePt, remembered.PurposePt, remembered.ContactPt);

            var preset = SuggestedPoints(width, height);
            // The 5 × 7 row gives 40, 18 and 14 points, the preset visitor card's sizes.
            var fivePreset = SuggestedPoints(5, 7);
            // A card left on the three-inch default must not inherit five-inch type just because
            // an older draft still carries those numbers.
            var fiveDraft = card.TitlePt == fivePreset.title
                && card.PurposePt == fivePreset.purpose
                && card.ContactPt == fivePreset.contact;
            // Example: a card carrying exactly 40/18/14 and asked for "3x5" is treated as stale
            // and gets the 3 × 5 preset of 28/14/12 instead of its own numbers.
            var staleFive = sizeKey != "5x7" && fiveDraft;
            // Only when the key is the card's current size are the card's own points returned; a
            // different key falls through to that size's suggestion.
            if (!staleFive && sizeKey == card.Size)
                return ClampPoints(card.TitlePt, card.PurposePt, card.ContactPt);

            return preset;
        }

        /// <summary>
        /// Stores the table's suggestion for the trim under the size key and also applies it to the
        /// card.
        /// </summary>
        public static void ResetPoints(PrintableCard card, string sizeKey, double width, double height)
        {
            var preset = SuggestedPoints(width, height);
            RememberPoints(card, sizeKey, preset.title, preset.purpose, preset.contact);
        }

        public static void RememberPoints(PrintableCard card, string sizeKey, int title, int purpose, int contact)
        {
            // An empty key is ignored, and nothing changes on the card either.
            if (sizeKey.Length == 0) return;
            var points = ClampPoints(title, purpose, contact);
            // Any earlier entry for the key is replaced.
            SizesOf(card)[sizeKey] = new CardPointSize
            {
                TitlePt = points.title,
                PurposePt = points.purpose,
                ContactPt = points.contact,
            };
            // The card's live sizes follow whatever was just stored, so PointsForSize and the
            // drawing agree.
            card.TitlePt = points.title;
            card.PurposePt = points.purpose;
            card.ContactPt = points.contact;
        }

        /// <summary>
        /// Keys are compared case-sensitively, matching the case-sensitive size keys in Sizes.
        /// </summary>
        private static Dictionary<string, CardPointSize> SizesOf(PrintableCard card) =>
            card.PointSizes ??= new Dictionary<string, CardPointSize>(StringComparer.Ordinal);

        /// <summary>
        /// Title is kept in 11–72 points and both body roles in 8–72; out-of-range values snap to
        /// the nearest bound.
        /// </summary>
        private static (int title, int purpose, int contact) ClampPoints(int title, int purpose, int contact) =>
            (Math.Clamp(title, ReadableTitleMin, 72), Math.Clamp(purpose, ReadableBodyMin, 72), Math.Clamp(contact, ReadableBodyMin, 72));

        // Type, the code's reach, and whether this trim puts the code on the left. An exact trim uses
        // its own row; any other size takes the row nearest in area.
        public static (int Title, int Purpose, int Contact, double QrCap, double LogoCap, bool Left) TypeSpec(double width, double height)
        {
            // Each row holds a trim, its three type sizes, the largest code and logo in inches,
            // and whether the code sits on the left.
            var measures = new (double w, double h, int title, int purpose, int contact, double qr, double logo, bool left)[]
            {
                (5, 7, 40, 18, 14, 2.6, 1.25, false),
                (4, 6, 34, 16, 13, 2.2, 1.25, false),
                (3.5, 5, 28, 14, 12, 1.85, 1.25, false),
                (3, 5, 28, 14, 12, 1.7, 1.25, false),
                (5, 3, 22, 12, 11, 1.6, 1.6, false),
                (3.5, 2, 18, 11, 10, 1.6, 0.95, true),
            };

            foreach (var measure in measures)
            {
                // A match must lie within 0.06 inch on both sides, so 5 × 3 and 3 × 5 are
                // different rows.
                if (Math.Abs(width - measure.w) < 0.06 && Math.Abs(height - measure.h) < 0.06)
                    return (measure.title, measure.purpose, measure.contact, measure.qr, measure.logo, measure.left);
            }

            // Starting value only; the first row always replaces it unless the area is NaN, in
            // which case no comparison succeeds and the 3 × 5 row is used.
            var nearest = measures[3];
            var nearestDist = double.MaxValue;
            var area = Math.Max(0.1, width * height);
            foreach (var measure in measures)
            {
                // Example 4 × 4: area 16 is 1.5 from 3.5 × 5 and 1 from 3 × 5 and 5 × 3; the
                // strict less-than keeps the earlier 3 × 5 row, so 28/14/12 points and a 1.7-inch
                // code.
                var dist = Math.Abs((measure.w * measure.h) - area);
                if (dist < nearestDist) { nearestDist = dist; nearest = measure; }
            }
            // For sizes without an exact row, the code goes on the left only for a wide card no
            // taller than 2.25 inches, and only then is the row's logo figure kept; otherwise it
            // is 1.25.
            var left = height > 0 && height <= 2.25 && width > height;
            return (nearest.title, nearest.purpose, nearest.contact, nearest.qr, left ? nearest.logo : 1.25, left);
        }

        public static string SheetNote(double width, double height, int sheets)
        {
            // Bad or tiny dimensions are replaced by 1 inch so the note always has a plan to
            // describe.
            if (double.IsNaN(width) || width <= 0.05) width = 1;
            if (double.IsNaN(height) || height <= 0.05) height = 1;
            if (sheets < 1) sheets = 1;
            // Example: 3 × 5 with 3 sheets reads 2 across, 2 down, 4 per sheet, and 3 sheets for
            // 12 cards.
            var plan = SheetPlan(width, height);
            if (plan.Count < 1)
                return Strings.Get("CardDesign_SheetTooBig");

            // "{0} across, {1} down, {2} per letter sheet". "{0} across, {1} down, {2} per letter sheet,
            // times {3} sheet(s), for {4} cards" when a supply is ordered.
            if (sheets == 1)
                return string.Format(CultureInfo.CurrentCulture, Strings.Get("CardDesign_SheetLine"),
                    plan.Columns, plan.Rows, plan.Count);

            return string.Format(CultureInfo.CurrentCulture, Strings.Get("CardDesign_SheetLines"),
                plan.Columns, plan.Rows, plan.Count, sheets, sheets * plan.Count);
        }

        // The arithmetic behind the plan, as a hover, so "as many as will fit" is never a mystery.
        // Every figure comes from the same SheetPlan as the count itself; nothing here is estimated.
        public static string CountTooltip(double width, double height)
        {
            // The first figure is the plan as printed; the next two are the card rotated on the
            // same page and the card unrotated on a landscape page.
            var plan = SheetPlan(width, height);
            // Example 3 × 5: the rotated 5 × 3 fits 1 across and 3 down, 3 cards, against 4 for
            // the plan itself.
            var comfortable = SheetPlan(height, width).Count;
            // On an 11 × 8.5 page with the same clearance, the 3 × 5 card fits 3 across and 1
            // down, 3 cards.
            var uncut = SheetPlan(width, height, LetterHeight, LetterWidth, default).Count;
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("CardDesign_SheetMath"),
                plan.Columns, plan.Rows, plan.Count, comfortable, uncut);
        }

        /// <summary>
        /// The caller owns the returned bitmap; the fit flag is dropped.
        /// </summary>
        public static Bitmap DrawCard(PrintableCard card, MinistryCardIdentity church, int dpi)
            => DrawFitted(card, church, dpi).Bitmap;

        // The bitmap AND whether the type and the code actually fit at least as small as they may be.
        public static (Bitmap Bitmap, bool Fits) DrawFitted(PrintableCard card, MinistryCardIdentity church, int dpi)
        {
            // Measure normalizes the card, and the same fit result is then used for painting, so
            // the drawn sizes are the measured ones.
            var fit = Measure(card, church);
            return (PaintCard(card, church, dpi, fit), fit.Fits);
        }

        public static CardFitResult Measure(PrintableCard card, MinistryCardIdentity church)
        {
            Normalize(card);
            // Connect layouts are measured by ConnectCardDesign; the rest by the classic fit
            // below.
            return FitLayout(card, church);
        }

        // How big the picture of a trim is inside the box it is drawn in -- wide or narrow.
        public static Rectangle PreviewBounds(double widthInches, double heightInches, int boxWidth, int boxHeight)
        {
            // Box sides under one pixel are treated as one, and zero or negative inch sizes as
            // 0.01, so the ratio is never zero or infinite.
            var w = Math.Max(1, boxWidth);
            var h = Math.Max(1, boxHeight);
            var ratio = Math.Max(0.01, widthInches) / Math.Max(0.01, heightInches);
            int iw, ih;
            // A box wider than the card's ratio fills the height; otherwise it fills the width.
            // Example: a 200 × 100 box and a 3 × 5 card (ratio 0.6) give 60 × 100 at (70, 0).
            if (w / (double)h > ratio)
            {
                ih = h;
                iw = Math.Max(1, (int)Math.Round(h * ratio));
            }
            else
            {
                iw = w;
                ih = Math.Max(1, (int)Math.Round(w / ratio));
            }
            // Rounding can exceed the box by a pixel; these lines keep the picture inside.
            if (iw > w) iw = w;
            if (ih > h) ih = h;
            return new Rectangle((w - iw) / 2, (h - ih) / 2, iw, ih);
        }

        public static Bitmap DrawSheet(IReadOnlyList<(PrintableCard card, int copies)> lines,
            MinistryCardIdentity church, int dpi)
        {
            // Every page is drawn; only the first is kept.
            var pages = DrawSheets(lines, church, dpi);
            if (pages.Count == 0)
                return new Bitmap(Math.Max(1, (int)(LetterWidth * dpi)), Math.Max(1, (int)(LetterHeight * dpi)));
            // Later pages are disposed here; the caller owns the returned first page.
            for (var i = 1; i < pages.Count; i++) pages[i].Dispose();
            return pages[0];
        }

        public static List<Bitmap> DrawSheets(IReadOnlyList<(PrintableCard card, int copies)> lines,
            MinistryCardIdentity church, int dpi) =>
            DrawSheets(lines, church, dpi, default);

        // Cards are grouped by trim SIZE, not by letter sheet. Cards of the same size share
        // pages; a card at a different size gets its own sheet, because a sheet is cut and
        // sorted one size at a time.
        public static List<Bitmap> DrawSheets(IReadOnlyList<(PrintableCard card, int copies)> lines,
            MinistryCardIdentity church, int dpi, PrinterMargins hard)
        {
            // One list of tiles per trim, in the order each trim first appears among the lines.
            var groups = new List<List<(Bitmap tile, double width, double height)>>();
            var byKey = new Dictionary<string, int>();

            foreach (var (card, copies) in lines)
            {
                if (copies < 1) continue;

                // TilesFor normalizes the card and rounds the copies up to whole sheets.
                var (plan, slots) = TilesFor(card, copies);
                if (slots < 1) continue;
                // Built from the normalized plan, the same rounded key SheetCount uses, so the
                // page count matches.
                var key = plan.CardWidth.ToString("0.00", CultureInfo.InvariantCulture)
                    + "|" + plan.CardHeight.ToString("0.00", CultureInfo.InvariantCulture);
                if (!byKey.TryGetValue(key, out var index))
                {
                    index = groups.Count;
                    byKey[key] = index;
                    groups.Add(new List<(Bitmap, double, double)>());
                }

                // The card is drawn once; each slot gets its own clone, and the original is
                // disposed at the end of each loop pass.
                using var tile = DrawCard(card, church, dpi);
                for (var i = 0; i < slots; i++)
                    groups[index].Add(((Bitmap)tile.Clone(), plan.CardWidth, plan.CardHeight));
            }

            var pages = new List<Bitmap>();
            foreach (var group in groups)
            {
                if (group.Count == 0) continue;
                // Every tile in a group has the same rounded trim, so the first one decides the
                // plan for all.
                var head = SheetPlan(group[0].width, group[0].height);
                if (head.Count < 1)
                {
                    // Tiles that cannot be placed are disposed here, since no page will take them.
                    foreach (var (tile, _, _) in group) tile.Dispose();
                    continue; // a card bigger than the page prints nothing
                }
                // Each page takes up to one plan's worth of tiles in order; with whole-sheet
                // rounding every page is full except when lines of the same trim add to a partial
                // sheet.
                for (var start = 0; start < group.Count; start += head.Count)
                {
                    var take = Math.Min(head.Count, group.Count - start);
                    // DrawPage disposes the tiles it places, so no tile bitmap remains after this
                    // loop.
                    pages.Add(DrawPage(group, start, take, head, dpi, hard));
                }
            }
            return pages;
        }

        private static Bitmap DrawPage(
            List<(Bitmap tile, double width, double height)> group, int start, int take,
            CardSheetPlan plan, int dpi, PrinterMargins hard)
        {
            // The page is letter size at the given resolution; 300 dpi gives 2550 × 3300 pixels.
            var pageWidth = Math.Max(1, (int)Math.Round(LetterWidth * dpi));
            var pageHeight = Math.Max(1, (int)Math.Round(LetterHeight * dpi));
            var sheet = new Bitmap(pageWidth, pageHeight);
            // Storing the resolution lets PaintPrintedSheet recover the dpi from the bitmap.
            sheet.SetResolution(dpi, dpi);
            using var g = Graphics.FromImage(sheet);
            g.Clear(Color.White);
            g.PageUnit = GraphicsUnit.Pixel;

            // The tiles stay exactly where the plan put them. Only the paper around
            // them is clipped, so a printer that eats an edge takes nobody's card with it.
            var clipLeft = ClampEdge(hard.Left);
            var clipTop = ClampEdge(hard.Top);
            var clipRight = ClampEdge(hard.Right);
            var clipBottom = ClampEdge(hard.Bottom);
            // With no margins nothing is clipped, and the whole page is drawable.
            if (clipLeft > 0 || clipTop > 0 || clipRight > 0 || clipBottom > 0)
                g.SetClip(new RectangleF((float)(clipLeft * dpi), (float)(clipTop * dpi),
                    (float)Math.Max(1, (LetterWidth - clipLeft - clipRight) * dpi),
                    (float)Math.Max(1, (LetterHeight - clipTop - clipBottom) * dpi)));
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;

            for (var i = 0; i < take; i++)
            {
                // Tiles fill rows left to right, then top to bottom; i = 3 on a 2-column plan is
                // row 1, column 1.
                var row = i / Math.Max(1, plan.Columns);
                var col = i % Math.Max(1, plan.Columns);
                var tile = group[start + i].tile;
                // Every tile is drawn at the plan's size in pixels, whatever pixel size its own
                // bitmap has.
                var tileWidth = Math.Max(1, (int)Math.Round(plan.CardWidth * dpi));
                var tileHeight = Math.Max(1, (int)Math.Round(plan.CardHeight * dpi));
                // Example at 300 dpi for 3 × 5: origin 1.25 × 300 = 375, so column 1 starts at 375
                // + 900 = 1275 pixels.
                var x = (int)Math.Round(plan.OriginX * dpi) + col * tileWidth;
                var y = (int)Math.Round(plan.OriginY * dpi) + row * tileHeight;
                g.DrawImage(tile, new Rectangle(x, y, tileWidth, tileHeight),
                    new Rectangle(0, 0, tile.Width, tile.Height), GraphicsUnit.Pixel);
                // Crop marks are drawn after each tile so the next tile's picture never covers the
                // previous tile's marks outside the grid.
                DrawCrop(g, x, y, tileWidth, tileHeight, dpi, col, row, plan);
            }

            // Only the tiles placed on this page are disposed; the rest of the group stays usable
            // for later pages.
            for (var i = 0; i < group.Count; i++)
                if (i >= start && i < start + take) group[i].tile.Dispose();
            // The caller owns the page bitmap.
            return sheet;
        }

        public static void PaintPrintedSheet(Graphics graphics, PageSettings settings, Bitmap page)
        {
            // The printer graphics is reset and scaled from points to inches, so the slice's
            // destination, which is in inches, lands at true size. Mono's printer surface drops an
            // image drawn with PageUnit Inch and takes its Display unit as a point, not a hundredth
            // of an inch, so the unit is Point and the scale is a transform.
            graphics.ResetTransform();
            graphics.PageUnit = GraphicsUnit.Point;
            graphics.PageScale = 1f;
            graphics.ScaleTransform(72f, 72f);
            graphics.ResetClip();

            // When the bitmap carries no resolution, the dpi is worked out from its width as a
            // letter page: 2550 pixels / 8.5 gives 300.
            var dpiX = page.HorizontalResolution > 1 ? page.HorizontalResolution : page.Width / LetterWidth;
            var dpiY = page.VerticalResolution > 1 ? page.VerticalResolution : page.Height / LetterHeight;
            // The margins come straight from the page settings, so the slice matches the printer
            // this page is going to.
            var slice = SliceFor(ReadPrinterMargins(settings), dpiX, dpiY);

            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graphics.DrawImage(
                page,
                new RectangleF(slice.DestX, slice.DestY, slice.DestWidth, slice.DestHeight),
                new RectangleF(slice.SourceX, slice.SourceY, slice.SourceWidth, slice.SourceHeight),
                GraphicsUnit.Pixel);
        }

        private static void DrawCrop(
            Graphics g, int x, int y, int w, int h, int dpi, int col, int row, CardSheetPlan plan)
        {
            // At 300 dpi the gap is 12 pixels and each mark 36 pixels long, drawn with a 2-pixel
            // pen.
            var gap = 0.04f * dpi;
            var len = 0.12f * dpi;
            using var pen = new Pen(Color.Black, Math.Max(1, dpi / 150f));
            // Draws the two arms of a corner mark pointing away from the card; dx and dy give the
            // outward direction, and an arm that would run into a neighbouring tile is skipped.
            void Mark(float cx, float cy, int dx, int dy, bool intoX, bool intoY)
            {
                if (!intoX) g.DrawLine(pen, cx + dx * gap, cy, cx + dx * (gap + len), cy);
                if (!intoY) g.DrawLine(pen, cx, cy + dy * gap, cx, cy + dy * (gap + len));
            }

            // Top-left corner: its left arm is skipped beside a tile to the left, its upward arm
            // under a tile above.
            Mark(x, y, -1, -1, col > 0, row > 0);
            // Example for the top-left tile of a 2 × 2 grid: at the top-right corner only the
            // upward arm is drawn, because the rightward arm would cross the next tile.
            Mark(x + w, y, 1, -1, col + 1 < plan.Columns, row > 0);
            Mark(x, y + h, -1, 1, col > 0, row + 1 < plan.Rows);
            Mark(x + w, y + h, 1, 1, col + 1 < plan.Columns, row + 1 < plan.Rows);
        }

        /// <summary>
        /// Point sizes and inch sizes chosen by a fit, whether the content fit at them, and whether
        /// the code sits on the left. PaintCard draws with exactly these values.
        /// </summary>
        public readonly struct CardFitResult
        {
            /// <summary>
            /// Title, purpose, contact and name sizes are in points; the code and logo sizes are in
            /// inches.
            /// </summary>
            public int TitlePt { get; init; }
            public int PurposePt { get; init; }
            public int ContactPt { get; init; }
            public int NamePt { get; init; }
            public double QrInches { get; init; }
            public double LogoInches { get; init; }
            public bool Fits { get; init; }
            public bool Left { get; init; }
        }

        // Shrink type first; a big quote belongs on roomier trims. If the line still cannot fit at the
        // readability floor, shrink the QR, then the logo, until it fits.
        private static CardFitResult FitLayout(PrintableCard card, MinistryCardIdentity church)
        {
            // Connect layouts have their own fit; everything below is for the classic layouts.
            if (ConnectCardDesign.IsLayout(card.Layout))
                return ConnectCardDesign.Fit(card, church);

            var spec = TypeSpec(card.Width, card.Height);
            // The code goes on the left either because the size calls for it or because the card's
            // layout says so.
            var left = spec.Left || card.Layout == "left";
            var title = Math.Clamp(card.TitlePt, ReadableTitleMin, 72);
            var purpose = Math.Clamp(card.PurposePt, ReadableBodyMin, 72);
            var contact = Math.Clamp(card.ContactPt, ReadableBodyMin, 72);
            // The name line always uses the contact size.
            var name = contact;
            var maxEdge = 0.12f;
            // Example 3 × 5: 3 − 0.24 leaves 2.76 inches, so the table's 1.7-inch code is kept.
            // The code is never planned below 0.45 inch here.
            var available = Math.Max(0.45f, (float)Math.Min(card.Width, card.Height) - maxEdge * 2);
            var qr = Math.Min((float)spec.QrCap, available);
            // The smallest code the loop below will reach is the row's logo figure, never more
            // than the starting code size: 1.25 inches on a 3 × 5 card.
            var minQr = Math.Min((float)spec.LogoCap, qr);

            var logoMax = 0.7f;
            // A left-code card never shows a logo; an unreadable or missing logo gives aspect 0,
            // which also hides it.
            var logoAspect = left ? 0f : LogoAspect(church.Logo);
            var showLogo = !left && card.ShowLogo && logoAspect > 0;

            // A tiny 96 dpi scratch bitmap gives a Graphics to measure text with; nothing drawn on
            // it is kept.
            using var bmp = new Bitmap(4, 4);
            bmp.SetResolution(96, 96);
            using var g = Graphics.FromImage(bmp);
            g.PageUnit = GraphicsUnit.Inch;
            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

            // Measures all blocks at the current sizes. The lambdas below change those sizes
            // before each call.
            bool Fits()
            {
                var logoSize = showLogo ? logoMax : 0f;
                return ContentFits(g, card, church, left, title, purpose, contact, name, qr, logoSize, logoAspect);
            }

            // Fine-grained steps so a trim is not jumped straight to the code floor.
            contact = ShrinkRole(contact, ReadableBodyMin, size => { contact = size; name = size; return Fits(); });
            // ShrinkRole stops at the floor without trying it, so the lambda may have left name
            // one point above contact; this line brings them back in line.
            name = contact;
            purpose = ShrinkRole(purpose, ReadableBodyMin, size => { purpose = size; return Fits(); });
            // The title is shrunk last and only down to its 11-point floor.
            title = ShrinkRole(title, ReadableTitleMin, size => { title = size; return Fits(); });

            // Rechecked because each shrink may have stopped at a floor size never measured.
            var fits = Fits();
            while (!fits)
            {
                // The code shrinks in 0.05-inch steps rounded to hundredths, 1.7, 1.65, and so on
                // down to 1.25; the 0.021 margin stops it once within a step of the floor.
                if (qr > minQr + 0.021f)
                {
                    qr = Math.Max(minQr, (float)Math.Round(qr - 0.05f, 2));
                    fits = Fits();
                }
                else if (showLogo && logoMax > 0.34f)
                {
                    logoMax -= 0.04f;
                    fits = Fits();
                }
                else
                {
                    // With code and logo at their floors, the sizes stand and Fits stays false for
                    // the caller to report.
                    break;
                }
            }

            return new CardFitResult
            {
                TitlePt = title,
                PurposePt = purpose,
                ContactPt = contact,
                NamePt = name,
                QrInches = qr,
                LogoInches = showLogo ? logoMax : 0f,
                Fits = fits,
                Left = left,
            };
        }

        internal static int ShrinkRole(int size, int minimum, Func<int, bool> fits)
        {
            while (size > minimum && !fits(size)) size--;
            return size;
        }

        // Measures every block at the given sizes, so the chosen QR is the largest that FITS.
        private static bool ContentFits(
            Graphics g, PrintableCard card, MinistryCardIdentity church,
            bool left, int titlePt, int purposePt, int contactPt, int namePt, float qr,
            float logoMax, float logoAspect)
        {
            using var title = new Font("Segoe UI", titlePt, FontStyle.Bold, GraphicsUnit.Point);
            using var purpose = new Font("Segoe UI", purposePt, FontStyle.Regular, GraphicsUnit.Point);
            using var contact = new Font("Segoe UI", contactPt, FontStyle.Regular, GraphicsUnit.Point);
            using var name = new Font("Segoe UI", namePt, FontStyle.Bold, GraphicsUnit.Point);

            // The same 0.12-inch pad and block order as PaintCard, so a true result here means the
            // painted card fits.
            var pad = 0.12f;
            if (left)
            {
                // Beside the code, every block and the footer have to fit inside the height.
                var bottom = card.Height - pad;
                // The text column starts 0.12 inch right of the code.
                var measureX = pad + qr + 0.12f;
                var measureWidth = (float)card.Width - measureX - pad;
                // Fails at once if the text column would be narrower than 0.7 inch or the code
                // taller than the card.
                if (measureWidth < 0.7f || pad + qr > bottom + 0.02f) return false;
                // The code's height is not added here because the text runs beside it; only the
                // stacked text has to fit.
                var heightLeft = pad
                    + Block(g, ClassicName(card, church), name, measureWidth)
                    + Block(g, card.Title, title, measureWidth)
                    + Block(g, ClassicBody(card, church), purpose, measureWidth)
                    + Block(g, ClassicGoal(card, church), contact, measureWidth)
                    + Block(g, ClassicScan(card, church), contact, measureWidth)
                    + Block(g, ClassicThanks(card, church), contact, measureWidth)
                    + Block(g, ClassicTimes(card, church), contact, measureWidth)
                    + FooterHeight(g, ClassicFooter(card, church), contact, measureWidth);
                // A 0.02-inch tolerance keeps rounding in measurement from failing a fit that is
                // only just tight.
                return heightLeft <= bottom + 0.02f;
            }

            var measureWidth2 = (float)card.Width - pad * 2;
            // The code must fit in the column's width.
            if (measureWidth2 < 0.6f || qr > measureWidth2 + 0.02f) return false;

            var measureY = pad;
            var logoHeight = LogoDrawnHeight(logoAspect, measureWidth2, logoMax);
            // A logo adds its drawn height plus a 0.06-inch gap, as DrawLogo does.
            if (logoHeight > 0.01f) measureY += logoHeight + 0.06f;
            measureY += Block(g, ClassicName(card, church), name, measureWidth2);
            measureY += Block(g, card.Title, title, measureWidth2);
            measureY += Block(g, ClassicBody(card, church), purpose, measureWidth2);
            measureY += Block(g, ClassicGoal(card, church), contact, measureWidth2);
            // The code sits between the goal and the scan prompt, followed by the same 0.06-inch
            // gap PaintCard leaves.
            measureY += qr + 0.06f;
            measureY += Block(g, ClassicScan(card, church), contact, measureWidth2);
            measureY += Block(g, ClassicThanks(card, church), contact, measureWidth2);
            measureY += Block(g, ClassicTimes(card, church), contact, measureWidth2);
            measureY += FooterHeight(g, ClassicFooter(card, church), contact, measureWidth2);
            return measureY <= card.Height - pad + 0.02f;
        }

        private static Bitmap PaintCard(PrintableCard card, MinistryCardIdentity church, int dpi, CardFitResult fit)
        {
            // Example: a 3 × 5 card at 300 dpi is 900 × 1500 pixels. The caller owns the bitmap.
            var width = Math.Max(1, (int)Math.Round(card.Width * dpi));
            var height = Math.Max(1, (int)Math.Round(card.Height * dpi));
            var bmp = new Bitmap(width, height);
            bmp.SetResolution(dpi, dpi);
            using var g = Graphics.FromImage(bmp);
            g.Clear(Color.White);
            // Drawing from here on is in inches; TextInches switches to pixels for text and back.
            g.PageUnit = GraphicsUnit.Inch;
            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // Clip to the finished card so nothing paints past its own edges.
            g.SetClip(new RectangleF(0, 0, (float)card.Width, (float)card.Height));

            if (ConnectCardDesign.IsLayout(card.Layout))
            {
                // Connect layouts paint themselves from the fit result.
                ConnectCardDesign.Paint(g, card, church, fit);
                return bmp;
            }

            var pad = 0.12f;
            var bottom = (float)card.Height - pad;

            using var titleFont = new Font("Segoe UI", fit.TitlePt, FontStyle.Bold, GraphicsUnit.Point);
            using var purposeFont = new Font("Segoe UI", fit.PurposePt, FontStyle.Regular, GraphicsUnit.Point);
            using var contactFont = new Font("Segoe UI", fit.ContactPt, FontStyle.Regular, GraphicsUnit.Point);
            using var nameFont = new Font("Segoe UI", fit.NamePt, FontStyle.Bold, GraphicsUnit.Point);
            using var ink = new SolidBrush(Color.Black);

            // The code size comes from the fit and is not recomputed here.
            var qr = (float)fit.QrInches;

            if (fit.Left)
            {
                // QR on the left; the text column runs beside it.
                var codeLeft = pad + qr + 0.12f;
                // The text column is kept at least 0.2 inch wide.
                var textWidth = Math.Max(0.2f, (float)card.Width - codeLeft - pad);
                DrawQr(g, card.Url, pad, pad, qr);

                // Each DrawBlock returns the y below the block it drew, so blocks stack in the
                // measured order.
                var measureY = pad;
                measureY = DrawBlock(g, ClassicName(card, church), nameFont, ink, codeLeft, measureY, textWidth);
                measureY = DrawBlock(g, card.Title, titleFont, ink, codeLeft, measureY, textWidth);
                measureY = DrawBlock(g, ClassicBody(card, church), purposeFont, ink, codeLeft, measureY, textWidth);
                measureY = DrawBlock(g, ClassicGoal(card, church), contactFont, ink, codeLeft, measureY, textWidth);
                measureY = DrawBlock(g, ClassicScan(card, church), contactFont, ink, codeLeft, measureY, textWidth);
                measureY = DrawBlock(g, ClassicThanks(card, church), contactFont, ink, codeLeft, measureY, textWidth);
                measureY = DrawBlock(g, ClassicTimes(card, church), contactFont, ink, codeLeft, measureY, textWidth);

                DrawFooter(g, ClassicFooter(card, church), contactFont, ink, codeLeft, measureY, textWidth, bottom);
                return bmp;
            }

            var columnWidth = (float)card.Width - pad * 2;
            var y = pad;
            // The logo is drawn only if the fit kept it and the church has one.
            if (fit.LogoInches > 0.01 && church.Logo != null)
                y = DrawLogo(g, church.Logo, pad, y, columnWidth, (float)fit.LogoInches);
            y = DrawBlock(g, ClassicName(card, church), nameFont, ink, pad, y, columnWidth);
            y = DrawBlock(g, card.Title, titleFont, ink, pad, y, columnWidth);
            y = DrawBlock(g, ClassicBody(card, church), purposeFont, ink, pad, y, columnWidth);
            y = DrawBlock(g, ClassicGoal(card, church), contactFont, ink, pad, y, columnWidth);
            // The code is centred in the column; a code wider than the column starts at the pad.
            var qrX = pad + Math.Max(0, (columnWidth - qr) / 2);
            DrawQr(g, card.Url, qrX, y, qr);
            y += qr + 0.06f;
            y = DrawBlock(g, ClassicScan(card, church), contactFont, ink, pad, y, columnWidth);
            y = DrawBlock(g, ClassicThanks(card, church), contactFont, ink, pad, y, columnWidth);
            y = DrawBlock(g, ClassicTimes(card, church), contactFont, ink, pad, y, columnWidth);
            DrawFooter(g, ClassicFooter(card, church), contactFont, ink, pad, y, columnWidth, bottom);

            return bmp;
        }

        // A logo is scaled by its own picture, so fitting and drawing agree on the height it occupies.
        private static float LogoAspect(byte[]? bytes)
        {
            // Returns the logo's height over width, or 0 for a missing, unreadable or empty image;
            // 0 hides the logo.
            if (bytes == null || bytes.Length == 0) return 0;
            try
            {
                using var ms = new MemoryStream(bytes);
                using var image = Image.FromStream(ms);
                if (image.Width < 1 || image.Height < 1) return 0;
                return image.Height / (float)image.Width;
            }
            catch
            {
                return 0;
            }
        }

        private static float LogoDrawnHeight(float aspect, float width, float maxHeight)
        {
            // The height follows the column width and the aspect, capped at the limit. Example:
            // 2.76 inches wide with aspect 0.25 gives 0.69; a square logo is held to the 0.7
            // limit.
            if (aspect <= 0 || maxHeight <= 0.01f || width <= 0.01f) return 0;
            return Math.Min(maxHeight, width * aspect);
        }

        private static float DrawLogo(Graphics g, byte[] bytes, float x, float y, float width, float maxHeight)
        {
            // Uses the same height calculation as ContentFits, so the drawn logo takes the space
            // that was measured.
            var drawn = LogoDrawnHeight(LogoAspect(bytes), width, maxHeight);
            if (drawn <= 0.01f) return y;
            try
            {
                using var ms = new MemoryStream(bytes);
                using var image = Image.FromStream(ms);
                // The width the image will take is fixed by its height and its own shape,
                // so a wordmark keeps its proportions and is centered in the column.
                var drawnWidth = drawn / ((float)image.Height / image.Width);
                g.DrawImage(image, x + (width - drawnWidth) / 2, y, drawnWidth, drawn);
                // The next block starts 0.06 inch below the logo, as ContentFits counts it.
                return y + drawn + 0.06f;
            }
            catch
            {
                // A logo that fails to draw takes no space, and the blocks move up.
                return y;
            }
        }

        internal static void DrawQr(Graphics g, string url, float x, float y, float size)
        {
            // The square is whitened first so the code sits on white whatever is behind it.
            g.FillRectangle(Brushes.White, x, y, size, size);
            // A blank link draws an outlined empty square in place of the code.
            if (string.IsNullOrWhiteSpace(url))
            {
                using var pen = new Pen(Color.Black, 0.01f);
                g.DrawRectangle(pen, x, y, size, size);
                return;
            }

            using var generator = new QRCodeGenerator();
            // Error-correction level H, the highest, is used on the trimmed link.
            using var data = generator.CreateQrCode(url.Trim(), QRCodeGenerator.ECCLevel.H);
            using var code = new PngByteQRCode(data);
            // Rendered at 8 pixels per module with quiet zones, then scaled into the square, so
            // the printed size is set by the size argument, not by the module count.
            var png = code.GetGraphic(8, Color.Black, Color.White, drawQuietZones: true);
            using var ms = new MemoryStream(png);
            using var image = Image.FromStream(ms);
            g.DrawImage(image, x, y, size, size);
        }

        private static float Block(Graphics g, string text, Font font, float width)
        {
            // Empty or whitespace text takes no space, so an omitted line leaves no gap.
            if (string.IsNullOrWhiteSpace(text)) return 0;
            // The 40-inch box height does not limit wrapping in practice; the 0.04-inch gap after
            // each block is part of its height.
            return TextInches(g, text, font, new RectangleF(0, 0, Math.Max(0.2f, width), 40f)).Height + 0.04f;
        }

        // Text is measured and drawn in pixels with a pixel-sized font, the box given in inches:
        // Mono's libgdiplus lays text out in pixels whatever the page unit and sizes point fonts at
        // 96 dpi, so in inches a title wrapped one letter a line in the corner. A brush draws it.
        internal static SizeF TextInches(Graphics g, string text, Font font, RectangleF box, Brush? brush = null, StringFormat? format = null)
        {
            var unit = g.PageUnit;
            g.PageUnit = GraphicsUnit.Pixel;
            float dx = g.DpiX, dy = g.DpiY;
            // Example: a 12-point font at 300 dpi becomes 12 × 300 / 72 = 50 pixels.
            using var pixels = new Font(font.FontFamily, font.SizeInPoints * dy / 72f, font.Style, GraphicsUnit.Pixel);
            var size = g.MeasureString(text, pixels, new SizeF(box.Width * dx, box.Height * dy));
            if (brush != null) g.DrawString(text, pixels, brush, new RectangleF(box.X * dx, box.Y * dy, box.Width * dx, box.Height * dy), format);
            // The caller's page unit is put back, so inch drawing continues unchanged.
            g.PageUnit = unit;
            // Measured pixels are turned back into inches with the same dpi.
            return new SizeF(size.Width / dx, size.Height / dy);
        }

        private static float DrawBlock(Graphics g, string text, Font font, Brush brush, float x, float y, float width)
        {
            if (string.IsNullOrWhiteSpace(text)) return y;
            var height = Block(g, text, font, width);
            // The box is at least 0.12 inch tall so a very short block still has room to draw.
            TextInches(g, text, font, new RectangleF(x, y, width, Math.Max(0.12f, height)), brush);
            return y + height;
        }

        // The footer runs on from the last block; nothing is drawn once the bottom is reached.
        private static void DrawFooter(Graphics g, string text, Font font, Brush brush,
            float x, float y, float width, float bottom)
        {
            // A footer that starts at or below the bottom pad is skipped; one that starts above it
            // is drawn in full, and the card clip cuts it at the edge.
            if (text.Length == 0 || y >= bottom) return;
            var height = FooterHeight(g, text, font, width);
            TextInches(g, text, font, new RectangleF(x, y, width, height + 0.02f), brush);
        }

        private static string ClassicName(PrintableCard card, MinistryCardIdentity church) =>
            ConnectCardDesign.LineText(ConnectTextKind.Name, card, church);

        /// <summary>
        /// Offering cards take their body text from ConnectCardDesign; visitor cards use their own
        /// Purpose, null meaning empty.
        /// </summary>
        private static string ClassicBody(PrintableCard card, MinistryCardIdentity church) =>
            card.Kind == "offering" ? ConnectCardDesign.LineText(ConnectTextKind.Purpose, card, church) : card.Purpose ?? string.Empty;

        /// <summary>
        /// Only offering cards have a goal line; empty text takes no space.
        /// </summary>
        private static string ClassicGoal(PrintableCard card, MinistryCardIdentity church) =>
            card.Kind == "offering" ? ConnectCardDesign.LineText(ConnectTextKind.Goal, card, church) : string.Empty;

        private static string ClassicScan(PrintableCard card, MinistryCardIdentity church)
        {
            if (card.Kind == "offering")
                return ConnectCardDesign.LineText(ConnectTextKind.Scan, card, church);
            // A null scan line falls back to the localized default; an empty one stays empty and
            // removes the line.
            var scan = card.ScanLine;
            return scan != null ? scan.Trim() : Strings.Get("CardDesign_Scan");
        }

        private static string ClassicThanks(PrintableCard card, MinistryCardIdentity church) =>
            card.Kind == "offering" ? ConnectCardDesign.LineText(ConnectTextKind.Thanks, card, church) : string.Empty;

        private static string ClassicTimes(PrintableCard card, MinistryCardIdentity church) =>
            ConnectCardDesign.LineText(ConnectTextKind.Times, card, church);

        private static string ClassicFooter(PrintableCard card, MinistryCardIdentity church)
        {
            if (card.Kind == "offering")
                return ConnectCardDesign.LineText(ConnectTextKind.Footer, card, church);

            // A card that carries its own overrides is composed from them; otherwise the footer
            // stays exactly what it was: address, phone, website.
            if (card.AddressText == null && card.PhoneText == null && card.WebsiteText == null)
                return FooterText(church);

            var lines = new List<string>();
            // With overrides, each field on its own: null falls back to the church value, and text
            // that trims to empty drops that line.
            var address = card.AddressText != null
                ? card.AddressText.Trim()
                : null;
            if (card.AddressText != null)
            {
                if (address.Length > 0) lines.Add(address);
            }
            else if (church.Address != null)
            {
                // Address lines come from the church only when the card has no address override.
                lines.AddRange(church.Address);
            }
            var phone = card.PhoneText == null ? church.Phone : card.PhoneText.Trim();
            if (phone.Length > 0) lines.Add(phone);
            var site = card.WebsiteText == null ? church.Website : card.WebsiteText.Trim();
            if (site.Length > 0) lines.Add(site);
            // Lines are joined with newlines, so each item wraps as its own line in the footer
            // block.
            return string.Join("\n", lines);
        }

        // Doubled slashes after the scheme collapse to one and trailing slashes are dropped.
        // The scheme's own pair of slashes is never touched.
        private static string BareSite(string? website)
        {
            var site = (website ?? string.Empty).Trim();
            if (site.Length == 0) return string.Empty;

            var scheme = string.Empty;
            var body = site;
            var cut = site.IndexOf("://", StringComparison.Ordinal);
            // A "://" at the very start, or one after a non-letter, does not count as a scheme,
            // and the whole text is cleaned as a path.
            if (cut > 0)
            {
                var isScheme = true;
                for (var i = 0; i < cut; i++)
                    if (!char.IsLetter(site[i])) { isScheme = false; break; }
                if (isScheme)
                {
                    scheme = site[..(cut + 3)];
                    body = site[(cut + 3)..];
                }
            }

            // Repeated because a single Replace turns "///" into "//"; the loop keeps going until
            // no pair is left.
            while (body.Contains("//", StringComparison.Ordinal))
                body = body.Replace("//", "/", StringComparison.Ordinal);
            // Trailing slashes are removed after collapsing, so "c/d/" ends as "c/d".
            return scheme + body.TrimEnd('/');
        }

        private static string FooterText(MinistryCardIdentity church)
        {
            var lines = new List<string>();
            // Address lines first, then phone and website, each only if present.
            if (church.Address != null) lines.AddRange(church.Address);
            if (church.Phone.Length > 0) lines.Add(church.Phone);
            if (church.Website.Length > 0) lines.Add(church.Website);
            return string.Join("\n", lines);
        }

        private static float FooterHeight(Graphics g, string text, Font font, float width)
        {
            if (text.Length == 0) return 0;
            // Measured without the block gap, since nothing is stacked below the footer.
            return TextInches(g, text, font, new RectangleF(0, 0, Math.Max(0.2f, width), 40f)).Height;
        }

        private static int Along(double area, double size)
        {
            // Sizes of 0.05 inch or less, and sizes larger than the area, give zero.
            if (size <= 0.05 || size > area + 0.001) return 0;
            // The small tolerance keeps an exact fit from losing a tile to float error: 8.0 / 4
            // gives 2.
            return (int)Math.Floor((area + 1e-6) / size);
        }

        private static List<PrintableCard> WithPresets(List<PrintableCard> cards)
        {
            // Presets are recognised by their fixed ids; a missing visitor card goes first and a
            // missing building card last.
            if (!cards.Exists(card => card.Id == "visitor-card"))
                cards.Insert(0, Preset("visitor"));
            if (!cards.Exists(card => card.Id == "building-fund"))
                cards.Add(Preset("offering"));
            return cards;
        }

        private static PrintableCard Preset(string kind)
        {
            // Any kind other than "offering" builds the visitor preset.
            var offering = kind == "offering";
            var card = new PrintableCard
            {
                Id = offering ? "building-fund" : "visitor-card",
                Kind = offering ? "offering" : "visitor",
                Title = offering ? ConnectCardDesign.DefaultBuildingTitle() : ConnectCardDesign.DefaultTitle(),
                Purpose = offering ? ConnectCardDesign.DefaultBuildingBody() : ConnectCardDesign.DefaultPurpose(),
                Body = offering ? ConnectCardDesign.DefaultBuildingBody() : null,
                ScanLine = offering ? ConnectCardDesign.DefaultBuildingScan() : null,
                Goal = offering ? ConnectCardDesign.DefaultBuildingGoal() : null,
                Thanks = offering ? ConnectCardDesign.DefaultBuildingThanks() : null,
                Size = offering ? "3x5" : "5x7",
                Width = offering ? 3 : 5,
                Height = offering ? 5 : 7,
                ShowLogo = true,
                Layout = offering ? "welcome" : "below",
                Orientation = "portrait",
                PhotoLibrary = offering ? "building-1" : "fellowship-1",
            };
            // Normalizing here gives the preset the same snapped size and point sizes as a saved
            // card.
            Normalize(card);
            return card;
        }

        // Older drafts saved a single Purpose line; split it into a body and a scan prompt.
        public static void EnsureBuildingLines(PrintableCard card)
        {
            // Only offering cards have these lines.
            if (card.Kind != "offering") return;

            // Only a card with neither line set is split, so a card that has one of them is left
            // alone.
            if (card.Body == null && card.ScanLine == null)
            {
                var purpose = (card.Purpose ?? string.Empty).Trim();
                if (IsOldBuildingScan(purpose))
                {
                    // A retired scan prompt is kept as the scan line, an empty one becomes the
                    // default, and the body falls back to the default body.
                    card.ScanLine = purpose.Length == 0 ? ConnectCardDesign.DefaultBuildingScan() : purpose;
                    card.Body = ConnectCardDesign.DefaultBuildingBody();
                }
                else
                {
                    // Any other purpose text is taken as the body the user wrote.
                    card.Body = purpose;
                    card.ScanLine = ConnectCardDesign.DefaultBuildingScan();
                }
                // Purpose mirrors Body so the older field and the new one agree.
                card.Purpose = card.Body;
            }

            // Goal and thanks are filled only when null; empty strings set by the user are kept.
            card.Goal ??= ConnectCardDesign.DefaultBuildingGoal();
            card.Thanks ??= ConnectCardDesign.DefaultBuildingThanks();
        }

        // Moves an untouched building-fund card from the old default to the welcome layout.
        public static void PreferBuildingLayout(PrintableCard card)
        {
            // Applies only to the preset building card, and not once it is on a connect layout or
            // the left layout.
            if (card.Kind != "offering" || card.Id != "building-fund") return;
            if (ConnectCardDesign.IsLayout(card.Layout) || card.Layout == "left") return;
            // A card with its own photo counts as customised and is left alone.
            if (!string.IsNullOrWhiteSpace(card.PhotoPath)) return;

            // Because this changes the size to 3x5, the check here stops a second run on the same
            // card.
            if (card.Size != "5x7") return;

            var title = (card.Title ?? string.Empty).Trim();
            var purpose = (card.Purpose ?? string.Empty).Trim();
            var untouchedTitle = title.Length == 0 || title == "Building Fund" || title == "Building Fund";
            var untouchedPurpose = purpose.Length == 0
                || purpose == BuildingPurpose
                || purpose == BuildingPurpose
                || purpose == "Scan to give toward our building.";
            // Any edited title or purpose leaves the card as it is.
            if (!untouchedTitle || !untouchedPurpose) return;

            // Every text line is reset to the defaults together, so the new layout starts
            // complete.
            card.Title = ConnectCardDesign.DefaultBuildingTitle();
            card.Body = ConnectCardDesign.DefaultBuildingBody();
            card.Purpose = card.Body;
            card.ScanLine = ConnectCardDesign.DefaultBuildingScan();
            card.Goal = ConnectCardDesign.DefaultBuildingGoal();
            card.Thanks = ConnectCardDesign.DefaultBuildingThanks();
            card.Layout = "welcome";
            card.Orientation = "portrait";
            card.Size = "3x5";
            card.Width = 3;
            card.Height = 5;
            card.PhotoLibrary = "building-1";
        }

        // True for retired defaults and older prompts: English, Spanish, Portuguese, Korean.
        private static bool IsOldBuildingScan(string purpose)
        {
            // Empty text also counts as a retired default, so a blank purpose gets the default
            // scan line.
            if (purpose.Length == 0 || purpose == "Scan to give toward our building." || purpose == BuildingPurpose
                || purpose == BuildingPurpose
                || purpose == ConnectCardDesign.DefaultBuildingScan()
                || purpose == "Escanee para aportar a nuestro edificio."
                || purpose == "Escaneie para contribuir com a nossa construção."
                || purpose == "스캔하여 우리 건축에 헌금하세요.")
                return true;
            return false;
        }

        private static void Normalize(PrintableCard card)
        {
            var matched = false;
            (string Key, string Label, double Width, double Height) preset = default;
            // Looks up the card's size key; an unknown key leaves matched false and the card keeps
            // its dimensions.
            foreach (var item in Sizes)
            {
                if (item.Key == card.Size)
                {
                    preset = item;
                    matched = true;
                    break;
                }
            }

            // A preset size always overwrites the dimensions, so a size key and its inches cannot
            // disagree.
            if (matched && card.Size != "custom")
            {
                card.Width = preset.Width;
                card.Height = preset.Height;
            }

            // Each side is held between 1 inch and the largest card that fits a letter sheet.
            card.Width = Math.Min(MaxCardWidth, Math.Max(1, card.Width));
            card.Height = Math.Min(MaxCardHeight, Math.Max(1, card.Height));
            // Any kind other than "offering" becomes "visitor".
            card.Kind = card.Kind == "offering" ? "offering" : "visitor";
            // An unknown or null layout becomes "below".
            card.Layout = card.Layout switch
            {
                "left" => "left",
                "welcome" => "welcome",
                "coffee" => "coffee",
                "family" => "family",
                _ => "below",
            };

            if (ConnectCardDesign.IsLayout(card.Layout))
            {
                // Connect layouts only come in 3 × 5 and 5 × 3, so any other size or orientation
                // is replaced.
                var landscape = string.Equals(card.Orientation, "landscape", StringComparison.OrdinalIgnoreCase);
                card.Orientation = landscape ? "landscape" : "portrait";
                card.Size = landscape ? "5x3" : "3x5";
                card.Width = landscape ? 5 : 3;
                card.Height = landscape ? 3 : 5;
            }

            // Uses the final size, after any connect-layout change.
            var type = TypeSpec(card.Width, card.Height);
            // A size whose row puts the code on the left forces the left layout for classic cards.
            if (type.Left && !ConnectCardDesign.IsLayout(card.Layout)) card.Layout = "left";
            // A size below its floor is replaced by the table's suggestion, not raised to the
            // floor. Example: a title of 0 on a 3 × 5 card becomes 28.
            if (card.TitlePt < ReadableTitleMin) card.TitlePt = type.Title;
            if (card.PurposePt < ReadableBodyMin) card.PurposePt = type.Purpose;
            if (card.ContactPt < ReadableBodyMin) card.ContactPt = type.Contact;
            // Each role is capped at 72 points.
            card.TitlePt = Math.Min(72, card.TitlePt);
            card.PurposePt = Math.Min(72, card.PurposePt);
            card.ContactPt = Math.Min(72, card.ContactPt);
            card.PhotoLibrary = ConnectCardDesign.NormalizeLibrary(card.PhotoLibrary, card.Kind);
            // A blank id gets a kind prefix and eight hex digits, as Create does.
            if (string.IsNullOrWhiteSpace(card.Id))
                card.Id = card.Kind + "-" + Guid.NewGuid().ToString("N")[..8];
        }

        private static string PathForChurch()
        {
            // Each tenant's card designs live in their own file.
            var id = 0;
            try
            {
                // Any failure to read the tenant falls back to id 0, so loading and saving still
                // find a file.
                id = ChurchTenantService.Instance.ActiveTenantId;
            }
            catch
            {
                id = 0;
            }

            var dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // One JSON file per tenant id under local application data; the id is written with
            // invariant digits.
            return Path.Combine(dir, "LorleVel", $"printable-cards-{id.ToString(CultureInfo.InvariantCulture)}.json");
        }

        /// <summary>
        /// Indented output, shared by every Save.
        /// </summary>
        private static readonly JsonSerializerOptions Json = new() { WriteIndented = true };

        /// <summary>
        /// Set by Load when the file exists but cannot be read or parsed, cleared by a good Load or
        /// by the backup in Save.
        /// </summary>
        private static string? unreadablePath;
    }
}
