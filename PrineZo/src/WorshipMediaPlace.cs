using System.Drawing;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// Where Worship Builder and the media library window stand.  One question,
/// asked in one place: do they fit side by side in the screen they are on,
/// and if not, where is each of them?  They are placed as a pair.
/// </summary>
public static class WorshipMediaPlace
{
    /// <summary>
    /// How much room past the Worship Builder window the library still
    /// reaches while the two do not fit side by side, kept between a floor
    /// and a ceiling.
    /// </summary>
    public const int PeekMin = 80;
    public const int PeekMax = 220;
    public const int Gap = 12;

    /// <summary>
    /// The two windows' bounds for a work area.  Side by side when together
    /// they fit - Worship Builder on the left, the library beside it, the
    /// pair centred - or, when they do not, the board at the left edge and
    /// the library ending a strip past it.  Sizes are kept as given; each
    /// window is centred vertically when it is shorter than the work area.
    /// </summary>
    public static Pair Arrange(Rectangle work, Size worship, Size library)
    {
        int worshipTop = Top(work, worship.Height);
        int libraryTop = Top(work, library.Height);

        int together = worship.Width + Gap + library.Width;
        if (work.Width > 0 && together <= work.Width)
        {
            int left = work.Left + (work.Width - together) / 2;
            return new Pair(
                new Rectangle(left, worshipTop, worship.Width, worship.Height),
                new Rectangle(left + worship.Width + Gap, libraryTop, library.Width, library.Height),
                true);
        }

        // Peek is clamped to 80..220. Example: work 1000 wide, board 950 wide gives 50, raised to
        // 80.
        int peek = work.Width - worship.Width;
        if (peek < PeekMin)
        {
            peek = PeekMin;
        }

        if (peek > PeekMax)
        {
            peek = PeekMax;
        }

        int boardLeft = work.Left;
        int librarySpot = boardLeft + worship.Width + peek;
        // If the library would end past the right edge, the whole pair shifts left and the board
        // may start off screen.
        if (work.Width > 0 && librarySpot > work.Right)
        {
            boardLeft -= librarySpot - work.Right;
            librarySpot = work.Right;
        }

        return new Pair(
            new Rectangle(boardLeft, worshipTop, worship.Width, worship.Height),
            new Rectangle(librarySpot - library.Width, libraryTop, library.Width, library.Height),
            false);
    }

    /// <summary>
    /// Moves the board window aside when it still overlaps the library: it
    /// goes to the left edge of the work area, as wide as the room left of
    /// the library allows but never narrower than its floor, and its height
    /// and top are clamped inside the work area.
    /// </summary>
    public static Rectangle OwnerClearOf(Rectangle work, Rectangle owner, Rectangle library)
    {
        if (work.Width <= 0 || !owner.IntersectsWith(library))
        {
            return owner;
        }

        int space = library.Left - Gap - work.Left;
        // A board width of at least 320 is kept even if that still overlaps the library.
        space = Math.Max(320,
            Math.Min(owner.Width, space));
        if (work.Width > 0 && space > work.Width)
        {
            space = work.Width;
        }
        int height = owner.Height;
        if (work.Height > 0)
        {
            height = Math.Min(height, work.Height);
        }

        int top = owner.Top;
        if (work.Height > 0)
        {
            if (top < work.Top)
            {
                top = work.Top;
            }

            if (top + height > work.Bottom)
            {
                top = Math.Max(work.Top, work.Bottom - height);
            }
        }

        return new Rectangle(work.Left, top, Math.Max(1, space), Math.Max(1, height));
    }

    /// <summary>
    /// Where the library goes beside a board that stays put: to the right of
    /// the board when there is room for its floor, to its left otherwise,
    /// and at the right edge of the work area when neither side has room.
    /// Its size is the desired one, never below its floor, and clamped
    /// inside the work area.
    /// </summary>
    public static Rectangle LibraryBeside(Rectangle work, Rectangle owner, Size desired, Size minimum)
    {
        int floorWidth = Math.Max(320,
            minimum.Width);
        int floorHeight = Math.Max(240,
            minimum.Height);
        int width = Math.Max(floorWidth, desired.Width);
        int height = Math.Max(floorHeight, desired.Height);
        if (work.Width > 0)
        {
            width = Math.Min(width, Math.Max(1, work.Width));
        }

        if (work.Height > 0)
        {
            height = Math.Min(height, Math.Max(1, work.Height));
        }

        // With no usable work area, the right side always counts as having room and the left side
        // never does.
        int rightSpace = work.Width > 0 ? work.Right - owner.Right - Gap : width;
        int leftSpace = work.Width > 0 ? owner.Left - work.Left - Gap : 0;
        int placedWidth = width;
        int left;
        if (rightSpace >= floorWidth)
        {
            placedWidth = Math.Min(width, rightSpace);
            left = owner.Right + Gap;
        }
        else if (leftSpace >= floorWidth)
        {
            placedWidth = Math.Min(width, leftSpace);
            left = owner.Left - Gap - placedWidth;
        }
        else
        {
            // Neither side has room: take up to half the screen at its
            // right edge, never below the library's floor when the screen
            // can hold it.
            int shared = work.Width > Gap + floorWidth
                ? Math.Max(floorWidth, Math.Min(width, (work.Width - Gap) / 2))
                : Math.Min(width, Math.Max(1, work.Width));
            placedWidth = shared;
            left = work.Width > 0 ? work.Right - placedWidth : owner.Right + Gap;
        }

        int placedHeight = work.Height > 0 ? Math.Min(height, work.Height) : height;

        int top = owner.Top;
        if (work.Height > 0)
        {
            if (top < work.Top)
            {
                top = work.Top;
            }

            if (top + placedHeight > work.Bottom)
            {
                top = Math.Max(work.Top, work.Bottom - placedHeight);
            }
        }

        return new Rectangle(left, top, Math.Max(1, placedWidth), Math.Max(1, placedHeight));
    }

    /// <summary>
    /// Put the pair in place: both windows restored to normal, the library
    /// beside the board when both floors fit the screen, and the board
    /// brought to the front and activated so shortcuts stay on it.
    /// </summary>
    public static Pair Apply(Form worship, Form library, Rectangle work)
    {
        if (worship.WindowState != FormWindowState.Normal)
        {
            worship.WindowState = FormWindowState.Normal;
        }

        if (library.WindowState != FormWindowState.Normal)
        {
            library.WindowState = FormWindowState.Normal;
        }

        int floor = worship.MinimumSize.Width > 0 ? worship.MinimumSize.Width : 480;
        int libraryFloor = library.MinimumSize.Width > 0 ? library.MinimumSize.Width : 320;
        Pair pair;
        // Unset minimum sizes default to 480 for the board and 320 for the library when checking
        // whether both fit.
        if (work.Width > 0 && floor + Gap + libraryFloor > work.Width)
        {
            // The two floors do not fit this screen: use the generic arrangement.
            pair = Arrange(work, worship.Size, library.Size);
        }
        else
        {
            Rectangle libraryBounds = LibraryBeside(work, worship.Bounds, library.Size, library.MinimumSize);
            Rectangle owner = OwnerClearOf(work, worship.Bounds, libraryBounds);
            // The library is placed again beside the moved board, because the first placement used
            // the board's old bounds.
            if (owner != worship.Bounds)
            {
                libraryBounds = LibraryBeside(work, owner, library.Size, library.MinimumSize);
            }

            pair = new Pair(owner, libraryBounds,
                !owner.IntersectsWith(libraryBounds));
        }

        // The library is set first and the board last, so the board ends up in front and active.
        library.Bounds = pair.Library;
        worship.Bounds = pair.Worship;
        worship.BringToFront();
        worship.Activate();
        return pair;
    }

    private static int Top(Rectangle work, int height)
    {
        // A window taller than the work area is pinned to its top edge, never placed above it.
        if (height >= work.Height)
        {
            return work.Top;
        }

        return work.Top + (work.Height - height) / 2;
    }

    /// <summary>
    /// The two windows' bounds and whether they end up side by side (true)
    /// or overlapping (false).
    /// </summary>
    public readonly struct Pair
    {
        public Pair(Rectangle worship, Rectangle library, bool sideBySide)
        {
            Worship = worship;
            Library = library;
            SideBySide = sideBySide;
        }

        public Rectangle Worship { get; }

        public Rectangle Library { get; }

        public bool SideBySide { get; }
    }
}
