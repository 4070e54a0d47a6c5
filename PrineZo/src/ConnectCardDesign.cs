/*
 * Lays out and paints the stacked text column of a 3 x 5 Connect card under a QR code, and stores
 * and rates card photos. LineText resolves each line's wording from the card's override or the
 * church defaults. Measure and Paint walk the same Order with the same fonts and widths, so the
 * height that Fit checks is the height Paint draws. Fit shrinks sizes one step at a time and
 * re-measures until the column fits, and Paint then draws with the sizes Fit returned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PrineZo
{
    // The "Connect" card layouts (welcome, coffee, family): 3 x 5 cards with a stacked column of
    // lines, plus the default wording and photo storage the card designer uses.
    public static class ConnectCardDesign
    {
        /// <summary>
        /// Layout names that IsLayout accepts, matched case-insensitively after trimming; null is
        /// never a layout.
        /// </summary>
        private static readonly string[] Layouts = { "welcome", "coffee", "family" };
        /// <summary>
        /// Canonical library names: NormalizeLibrary returns one of these spellings, or the list's
        /// first entry when nothing matches.
        /// </summary>
        private static readonly string[] VisitorLibraries = { "fellowship-1", "fellowship-2", "fellowship-3" };
        private static readonly string[] BuildingLibraries = { "building-1", "building-2", "building-3" };

        public static bool IsLayout(string layout) =>
            layout != null && Layouts.Contains(layout.Trim(), StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Fallback wording LineText uses when a card's own field is null; offering cards take the
        /// building set, all others the visitor set.
        /// </summary>
        public static string DefaultTitle() => "FIRST STEP!";
        public static string DefaultPurpose() => PrintableCardCatalog.VisitorPurpose;
        public static string DefaultBuildingTitle() => "BUILDING FUND";
        public static string DefaultBuildingBody() => PrintableCardCatalog.BuildingPurpose;
        public static string DefaultBuildingScan() => "Scan to give";
        public static string DefaultBuildingGoal() => "Every gift brings us closer to our goal.";
        public static string DefaultBuildingThanks() => "Thank you for your generosity!";

        public static string NormalizeLibrary(string library, string kind)
        {
            // Any kind other than "offering" uses the visitor list. For example, " Building-2 "
            // with "offering" gives "building-2", while "fellowship-2" with "offering" gives
            // "building-1".
            var known = kind == "offering" ? BuildingLibraries : VisitorLibraries;
            return known.FirstOrDefault(k => string.Equals(k, library?.Trim(), StringComparison.OrdinalIgnoreCase)) ?? known[0];
        }

        // The text of one line of the card: the card's own override where set, else the default.
        public static string LineText(ConnectTextKind kind, PrintableCard card, MinistryCardIdentity church)
        {
            bool offering = card.Kind == "offering";
            // An override that is set wins even when it trims to empty, which blanks the line;
            // Measure and Paint then skip it. A null fallback becomes "".
            string Pick(string own, string fallback) => own != null ? own.Trim() : fallback ?? string.Empty;
            switch (kind)
            {
                case ConnectTextKind.Name: return Pick(card.ChurchName, church?.Name);
                case ConnectTextKind.Title: return Pick(card.Title, offering ? DefaultBuildingTitle() : DefaultTitle());
                case ConnectTextKind.Purpose:
                    return offering ? Pick(card.Body, DefaultBuildingBody()) : Pick(card.Purpose, DefaultPurpose());
                case ConnectTextKind.Url: return card.Url ?? string.Empty;
                case ConnectTextKind.Times: return Pick(card.TimesText, church?.ServiceTimes);
                case ConnectTextKind.Goal: return offering ? Pick(card.Goal, DefaultBuildingGoal()) : string.Empty;
                case ConnectTextKind.Thanks: return offering ? Pick(card.Thanks, DefaultBuildingThanks()) : string.Empty;
                case ConnectTextKind.Scan:
                    return Pick(card.ScanLine, offering ? DefaultBuildingScan() : PrintableCardCatalog.ScanLine);
                case ConnectTextKind.Footer:
                    var lines = new List<string>();
                    // The address override is used as typed. Without one, the church's address
                    // lines are joined with newlines, and an empty or missing address adds no
                    // footer line.
                    var address = card.AddressText != null ? card.AddressText.Trim() : string.Join("\n", church?.Address ?? new List<string>());
                    if (address.Length > 0) lines.Add(address);
                    var phone = Pick(card.PhoneText, church?.Phone);
                    if (phone.Length > 0) lines.Add(phone);
                    var site = Pick(card.WebsiteText, church?.Website);
                    if (site.Length > 0) lines.Add(site);
                    return string.Join("\n", lines);
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Top-to-bottom order of the text lines below the QR. Url is not listed, so the web
        /// address shows only as the QR code.
        /// </summary>
        private static readonly ConnectTextKind[] Order =
        {
            ConnectTextKind.Name, ConnectTextKind.Title, ConnectTextKind.Purpose, ConnectTextKind.Goal,
            ConnectTextKind.Scan, ConnectTextKind.Thanks, ConnectTextKind.Times, ConnectTextKind.Footer,
        };

        /// <summary>
        /// Title, Name and Purpose each have their own size; Goal, Scan, Thanks, Times and Footer
        /// all use ContactPt.
        /// </summary>
        private static int PointsFor(ConnectTextKind kind, PrintableCardCatalog.CardFitResult fit) =>
            kind == ConnectTextKind.Title ? fit.TitlePt
            : kind == ConnectTextKind.Name ? fit.NamePt
            : kind == ConnectTextKind.Purpose ? fit.PurposePt : fit.ContactPt;

        /// <summary>
        /// Inches, since Fit measures with PageUnit set to Inch: Pad is the margin at each side and
        /// at the top, and Gap is the space after the QR and after each line.
        /// </summary>
        private const float Pad = 0.18f;
        private const float Gap = 0.05f;

        private static float Measure(Graphics g, PrintableCard card, MinistryCardIdentity church, PrintableCardCatalog.CardFitResult fit)
        {
            float width = (float)card.Width - Pad * 2;
            // The QR square is always reserved, even when Paint draws no code, so the measured and
            // painted columns start at the same height.
            float y = Pad + (float)fit.QrInches + Gap;
            foreach (var kind in Order)
            {
                var text = LineText(kind, card, church);
                if (text.Length == 0) continue;
                using var font = new Font("Segoe UI", PointsFor(kind, fit), kind == ConnectTextKind.Title ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Point);
                y += PrintableCardCatalog.TextInches(g, text, font, new RectangleF(0, 0, width, 100f)).Height + Gap;
            }
            return y;
        }

        // Shrinks the type (then the QR) until the column fits the card.
        public static PrintableCardCatalog.CardFitResult Fit(PrintableCard card, MinistryCardIdentity church)
        {
            // A 1 x 1 bitmap only gives a Graphics to measure text in inches; nothing is drawn on
            // it.
            using var bmp = new Bitmap(1, 1);
            using var g = Graphics.FromImage(bmp);
            g.PageUnit = GraphicsUnit.Inch;
            // Sizes start at the card's own but no larger than 28/14/10 pt. The QR starts at 35%
            // of the shorter side, for example 3 × 0.35 = 1.05 inches on a 3 x 5 card.
            int title = Math.Min(card.TitlePt, 28), purpose = Math.Min(card.PurposePt, 14), contact = Math.Min(card.ContactPt, 10);
            double qr = Math.Min(card.Width, card.Height) * 0.35;
            while (true)
            {
                var fit = new PrintableCardCatalog.CardFitResult
                {
                    TitlePt = title, PurposePt = purpose, ContactPt = contact, NamePt = Math.Max(contact, purpose - 2),
                    QrInches = qr, LogoInches = 0, Left = false, Fits = true,
                };
                // The column's bottom, which includes a trailing Gap, must stay above the bottom
                // margin with 0.02 inch of slack.
                if (Measure(g, card, church, fit) <= card.Height - Pad + 0.02) return fit;
                // One step per pass: title down to 14, then purpose to 9, then contact to 7, then
                // the QR by 0.1 inch while it is above 0.8 (1.05 → 0.95 → 0.85 → about 0.75).
                // After that the smallest sizes come back with Fits = false.
                if (title > 14) title--;
                else if (purpose > 9) purpose--;
                else if (contact > 7) contact--;
                else if (qr > 0.8) qr -= 0.1;
                else return new PrintableCardCatalog.CardFitResult
                {
                    TitlePt = title, PurposePt = purpose, ContactPt = contact, NamePt = contact,
                    QrInches = qr, LogoInches = 0, Left = false, Fits = false,
                };
            }
        }

        // Paints the QR at the top, then the stacked lines, centered.
        public static void Paint(Graphics g, PrintableCard card, MinistryCardIdentity church, PrintableCardCatalog.CardFitResult fit)
        {
            float width = (float)card.Width - Pad * 2;
            float qr = (float)fit.QrInches;
            float y = Pad;
            // The QR is drawn only with a non-blank Url and a positive size, but y still advances
            // by the QR size below, matching Measure.
            if (!string.IsNullOrWhiteSpace(card.Url) && qr > 0)
            {
                using var gen = new QRCoder.QRCodeGenerator();
                using var data = gen.CreateQrCode(card.Url, QRCoder.QRCodeGenerator.ECCLevel.M);
                // The code is rendered at 8 pixels per module with quiet zones, then scaled into a
                // qr-inch square centred across the card.
                var png = new QRCoder.PngByteQRCode(data).GetGraphic(8, Color.Black, Color.White, drawQuietZones: true);
                using var ms = new MemoryStream(png);
                using var img = Image.FromStream(ms);
                g.DrawImage(img, new RectangleF(((float)card.Width - qr) / 2, y, qr, qr));
            }
            y += qr + Gap;
            using var format = new StringFormat { Alignment = StringAlignment.Center };
            foreach (var kind in Order)
            {
                var text = LineText(kind, card, church);
                if (text.Length == 0) continue;
                using var font = new Font("Segoe UI", PointsFor(kind, fit), kind == ConnectTextKind.Title ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Point);
                var h = PrintableCardCatalog.TextInches(g, text, font, new RectangleF(0, 0, width, 100f)).Height;
                // The line is measured first, then drawn centred in a box 0.02 inch taller than
                // its measured height, starting at the left pad.
                PrintableCardCatalog.TextInches(g, text, font, new RectangleF(Pad, y, width, h + 0.02f), Brushes.Black, format);
                y += h + Gap;
            }
        }

        public static string PhotoFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorleVel", "card-photos");

        // Copies a chosen photo into the card-photo folder under the given base name; returns the
        // stored file name, or "" when storing failed.
        public static string StorePhoto(string baseName, string sourcePath)
        {
            try
            {
                Directory.CreateDirectory(PhotoFolder);
                // The stored name keeps the source extension in lower case, so base "card7" with
                // "Photo.JPG" gives "card7.jpg". An existing file of that name is overwritten, and
                // a null source makes File.Copy throw, which returns "".
                var name = baseName + Path.GetExtension(sourcePath ?? string.Empty).ToLowerInvariant();
                File.Copy(sourcePath, Path.Combine(PhotoFolder, name), true);
                return name;
            }
            catch
            {
                return string.Empty;
            }
        }

        // The resolution the stored photo prints at across a 5-inch card side; 0 when unknown.
        public static double FilePrintDpi(string name)
        {
            try
            {
                var path = Path.IsPathRooted(name) ? name : Path.Combine(PhotoFolder, name);
                using var img = Image.FromFile(path);
                // The longer pixel side is spread over 5 inches, so a 1500 x 1000 image gives 300.
                // A rooted name is read as given, any other from PhotoFolder.
                return Math.Max(img.Width, img.Height) / 5.0;
            }
            catch
            {
                return 0;
            }
        }
    }
}
