namespace PrineZo
{
    /// <summary>Where the bottom bar's Choose, Help and Close buttons go.</summary>
    public readonly record struct MediaLibraryBarPlacement(Rectangle Choose, Rectangle Help, Rectangle Close);

    /// <summary>
    /// The Media Library's geometry in one place: the header slots, the bottom bar, the picture
    /// grid's tiles and columns, and the editor preview, all matching the designer's 1200-wide form.
    /// </summary>
    public static class MediaLibraryLayout
    {
        public const int Margin = 12;
        public const int CardWidth = 168;
        public const int CardHeight = 150;
        public const int CardMargin = 6;
        public const int GridPadding = 8;
        public const int EditorWidth = 400;
        public const int EditorRightMargin = 16;

        /// <summary>The header slots; a hidden button's slot has zero width.</summary>
        public readonly record struct MediaLibraryHeader(
            Rectangle Brand, Rectangle Rules, Rectangle Deck, Rectangle Restricted, Rectangle Title);

        /// <summary>One grid tile: the card size and its picture, title and kind badge boxes.</summary>
        public readonly record struct MediaBinTile(
            int Columns, int CardWidth, int CardHeight, Rectangle Picture, Rectangle Title, Rectangle KindBadge);

        /// <summary>
        /// Brand on the left, then the rules, deck and restricted-documents buttons 8 apart, then
        /// the page title in what is left up to a 20-pixel right margin.
        /// </summary>
        public static MediaLibraryHeader PlaceHeader(int width, int height, int brandWidth, int rulesWidth,
            int deckWidth, int restrictedWidth, int titleWidth, int titleHeight)
        {
            const int left = 20, gap = 8, right = 20;
            int top = Math.Max(0, (height - Math.Max(1, titleHeight)) / 2);
            var brand = new Rectangle(left, top, Math.Max(0, brandWidth), titleHeight);
            var rules = new Rectangle(brand.Right + gap, top, Math.Max(0, rulesWidth), titleHeight);
            var deck = new Rectangle(rules.Right + gap, top, Math.Max(0, deckWidth), titleHeight);
            var restricted = restrictedWidth > 0
                ? new Rectangle(deck.Right + gap, top, restrictedWidth, titleHeight)
                : new Rectangle(deck.Right, top, 0, titleHeight);
            int titleLeft = (restrictedWidth > 0 ? restricted.Right : deck.Right) + 10;
            int room = Math.Max(0, width - right - titleLeft);
            // The title takes its measured width when it fits, else what is left; it is right-aligned.
            int shown = Math.Min(room, Math.Max(0, titleWidth));
            var title = new Rectangle(width - right - shown, top, shown, titleHeight);
            return new MediaLibraryHeader(brand, rules, deck, restricted, title);
        }

        /// <summary>Close against the right edge, Help and Choose to its left, 12 apart.</summary>
        public static MediaLibraryBarPlacement Place(int width, int chooseWidth, int helpWidth, int closeWidth)
        {
            const int gap = 12, top = 12, buttonHeight = 48;
            var close = new Rectangle(width - gap - closeWidth, top, closeWidth, buttonHeight);
            var help = new Rectangle(close.X - gap - helpWidth, top, helpWidth, buttonHeight);
            var choose = new Rectangle(help.X - gap - chooseWidth, top, chooseWidth, buttonHeight);
            return new MediaLibraryBarPlacement(choose, help, close);
        }

        /// <summary>The form client width that shows exactly <paramref name="columns"/> grid columns beside the editor.</summary>
        public static int ClientWidthForColumns(int columns, int scrollBarWidth)
        {
            int grid = Math.Max(1, columns) * (CardWidth + CardMargin * 2) + GridPadding + Math.Max(0, scrollBarWidth);
            return Margin + grid + Margin + EditorWidth + EditorRightMargin;
        }

        /// <summary>
        /// As many columns of at least the designer's card width as fit <paramref name="available"/>
        /// pixels, with the cards widened to share the spare width.
        /// </summary>
        public static MediaBinTile ColumnsFor(int available, int padding, int gap, int scrollBarWidth)
        {
            int usable = Math.Max(0, available - Math.Max(0, padding) - Math.Max(0, scrollBarWidth));
            int step = CardWidth + Math.Max(0, gap);
            int columns = Math.Max(1, usable / step);
            int cardWidth = Math.Max(CardWidth, usable / columns - Math.Max(0, gap));
            int pictureWidth = cardWidth - 16;
            int pictureHeight = (int)Math.Round(pictureWidth * 96d / 152d);
            var picture = new Rectangle(8, 8, pictureWidth, pictureHeight);
            var title = new Rectangle(8, picture.Bottom + 4, pictureWidth, 36);
            var badge = new Rectangle(picture.Right - 30, picture.Bottom - 30, 26, 26);
            return new MediaBinTile(columns, cardWidth, title.Bottom + 6, picture, title, badge);
        }

        /// <summary>The editor's 16:9 preview: <paramref name="x"/> in from both sides of the panel, <paramref name="y"/> from the top.</summary>
        public static Rectangle PreviewPicture(int panelWidth, int x, int y)
        {
            int width = Math.Max(1, panelWidth - x * 2);
            return new Rectangle(x, y, width, Math.Max(1, (int)Math.Round(width * 9d / 16d, MidpointRounding.AwayFromZero)));
        }
    }
}
