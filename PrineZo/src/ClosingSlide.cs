/*
 * Builds the closing slide for the coming Sunday and keeps its picture redrawn.
 * ClosingSlideComposer turns a date, events, serving slots and church details into
 * ClosingSlideContent, using ClosingSlideWeek for the Sunday and ClosingSlideFiles for the file
 * name. ClosingSlideService must be given a form through Start. Its timer then runs TickAsync,
 * which loads content and writes the PNG on a worker thread at most once per day. The service
 * keeps its state in static fields that are only touched on the UI thread.
 */
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>The church's name and contact lines, as read from its settings.</summary>
public sealed class ClosingSlideChurch
{
    public string Name { get; init; } = string.Empty;
    public string Phone { get; init; } = string.Empty;
    public string Email { get; init; } = string.Empty;
    public string Website { get; init; } = string.Empty;
}

/// <summary>Everything the closing slide shows: a header and three columns of lines.</summary>
public sealed class ClosingSlideContent
{
    public DateTime Sunday { get; init; }
    public string Title { get; init; } = string.Empty;
    public string DateLine { get; init; } = string.Empty;
    public string EventsTitle { get; init; } = string.Empty;
    public IReadOnlyList<string> Events { get; init; } = Array.Empty<string>();
    public string ServingTitle { get; init; } = string.Empty;
    public IReadOnlyList<string> Serving { get; init; } = Array.Empty<string>();
    public string ContactTitle { get; init; } = string.Empty;
    public IReadOnlyList<string> Contact { get; init; } = Array.Empty<string>();
}

/// <summary>The Sunday a closing slide belongs to.</summary>
public static class ClosingSlideWeek
{
    /// <summary>The same day when it is a Sunday, else the Sunday after it.</summary>
    public static DateTime NextSunday(DateTime date)
    {
        var day = date.Date;
        // The sum is kept non-negative before the modulo. A Wednesday (3) gives (0 - 3 + 7) % 7 =
        // 4 days on, and a Sunday gives 0.
        return day.AddDays(((int)DayOfWeek.Sunday - (int)day.DayOfWeek + 7) % 7);
    }
}

/// <summary>Who counts as serving on the slide.</summary>
public static class ClosingSlideServing
{
    /// <summary>Only people who accepted the slot; pending and declined answers are left off.</summary>
    public static bool Include(string response)
        => string.Equals((response ?? string.Empty).Trim(), "Accepted", StringComparison.OrdinalIgnoreCase);
}

/// <summary>Puts the slide's lines together from the events, the serving slots and the church contact.</summary>
public static class ClosingSlideComposer
{
    /// <summary>Events are listed from <paramref name="today"/> through the Sunday after the coming one.</summary>
    public const int MaxEvents = 8;

    public static ClosingSlideContent Compose(
        DateTime today,
        IEnumerable<ClosingSlideEvent> events,
        IEnumerable<ClosingSlideShift> serving,
        ClosingSlideChurch church)
    {
        var culture = CultureInfo.CurrentCulture;
        var date = today.Date;
        var sunday = ClosingSlideWeek.NextSunday(date);
        // The bound is exclusive. If today is a Wednesday, Sunday is 4 days on and until is 12
        // days on, so all of the following Sunday (day 11) still counts.
        var until = sunday.AddDays(8);
        // An empty church lets the title and contact steps below read its fields without a null
        // test.
        church ??= new ClosingSlideChurch();

        // Sorting comes before Take, so the eight kept are the earliest in the window; later ones
        // are dropped, not truncated.
        var eventLines = (events ?? Array.Empty<ClosingSlideEvent>())
            .Where(e => e != null && e.When >= date && e.When < until && !string.IsNullOrWhiteSpace(e.Title))
            .OrderBy(e => e.When)
            .Take(MaxEvents)
            .Select(e =>
            {
                var line = e.When.ToString("ddd MMM d, h:mm tt", culture) + " - " + e.Title.Trim();
                return string.IsNullOrWhiteSpace(e.Location) ? line : line + " (" + e.Location.Trim() + ")";
            })
            .ToList();

        var servingLines = (serving ?? Array.Empty<ClosingSlideShift>())
            .Where(s => s != null && !string.IsNullOrWhiteSpace(s.Role))
            .Select(s =>
            {
                // Blank names are dropped, so a slot holding only blank names shows as "Open"
                // rather than as an empty list.
                var names = (s.Names ?? Array.Empty<string>()).Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()).ToList();
                return s.Role.Trim() + ": " + (names.Count == 0 ? "Open" : string.Join(", ", names));
            })
            .ToList();

        // Contact lines keep this fixed order, with any blank field left out.
        var contactLines = new[] { church.Name, church.Phone, church.Email, church.Website }
            .Where(line => !string.IsNullOrWhiteSpace(line))
            .Select(line => line.Trim())
            .ToList();

        return new ClosingSlideContent
        {
            Sunday = sunday,
            Title = string.IsNullOrWhiteSpace(church.Name) ? "Thank you for worshiping with us" : "Thank you for worshiping at " + church.Name.Trim(),
            DateLine = sunday.ToString("dddd, MMMM d, yyyy", culture),
            EventsTitle = "This week",
            Events = eventLines,
            ServingTitle = "Serving " + sunday.ToString("MMM d", culture),
            Serving = servingLines,
            ContactTitle = "Stay in touch",
            Contact = contactLines,
        };
    }
}

/// <summary>Where each week's closing slide is kept.</summary>
public static class ClosingSlideFiles
{
    public static string Folder => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorleVel", "ClosingSlides");

    public static string PngPath(DateTime sunday, string? folder = null)
        => Path.Combine(string.IsNullOrWhiteSpace(folder) ? Folder : folder, FileName(sunday) + ".png");

    public static string PptxPath(DateTime sunday, string? folder)
        => Path.Combine(string.IsNullOrWhiteSpace(folder) ? Folder : folder, FileName(sunday) + ".pptx");

    /// <summary>
    /// The invariant culture keeps the file name the same whatever the PC's date format is.
    /// </summary>
    static string FileName(DateTime sunday) => "closing-" + sunday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
}

/// <summary>Keeps the coming Sunday's closing slide drawn while the weekly closing slide is switched on.</summary>
public static class ClosingSlideService
{
    static System.Windows.Forms.Timer? _timer;
    static Form? _owner;
    /// <summary>
    /// Guards against a tick starting while an earlier TickAsync is still awaiting its worker task.
    /// </summary>
    static bool _busy;
    /// <summary>
    /// The day of the last successful draw; MinValue means nothing has been drawn since start.
    /// </summary>
    static DateTime _writtenOn = DateTime.MinValue;

    public static void Start(Form owner)
    {
        // A second Start is ignored, so only one timer ever exists.
        if (owner == null || _timer != null) return;
        _owner = owner;
        // First look after one minute, then every half hour; the slide is redrawn once a day.
        _timer = new System.Windows.Forms.Timer { Interval = 60_000 };
        _timer.Tick += async (_, _) =>
        {
            // The first tick comes after one minute; this switches every later wait to thirty
            // minutes.
            if (_timer != null) _timer.Interval = 30 * 60_000;
            await TickAsync().ConfigureAwait(true);
        };
        _timer.Start();
    }

    static async Task TickAsync()
    {
        if (_busy || _owner == null || _owner.IsDisposed) return;
        // Once today's slide is written, later ticks that day return at once, so a new day
        // triggers the next redraw.
        if (_writtenOn == DateTime.Today) return;
        _busy = true;
        try
        {
            var settings = ProPresenterServiceFeatureStore.Load();
            // Returning here still runs the finally, and _writtenOn stays unset, so switching the
            // feature on later is picked up on the next tick.
            if (settings == null || !settings.ClosingSlideEnabled || !PresentationSoftware.IsProPresenter) return;
            // Loading and drawing run off the UI thread. ConfigureAwait(true) resumes on the UI
            // thread, so the static fields are never written from the worker.
            bool written = await Task.Run(() =>
            {
                var content = ClosingSlideLoader.Load(DateTime.Today);
                return ClosingSlideArt.TryWrite(content, ClosingSlideFiles.PngPath(content.Sunday));
            }).ConfigureAwait(true);
            if (written)
            {
                // Set only on success. A failed draw is tried again on the next half-hourly tick.
                _writtenOn = DateTime.Today;
                SimpleFileLogger.LogInfo("Closing slide drawn for " + ClosingSlideWeek.NextSunday(DateTime.Today).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".");
            }
            else
            {
                SimpleFileLogger.LogWarning("The closing slide could not be drawn.");
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The closing slide service failed.", ex);
        }
        finally
        {
            _busy = false;
        }
    }
}
