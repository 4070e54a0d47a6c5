/*
 * The private constructor that OpenExisting and OpenSavedAs go through keeps the PowerPoint
 * application and deck, refusing null for either, and follows slide-selection changes until
 * ReleaseForm.
 */
using Microsoft.Office.Interop.PowerPoint;

namespace PrineZo;

public sealed partial class AnnouncementLiveSession
{
    /// <summary>Holds the open deck and follows PowerPoint's slide selection until the session is closed.</summary>
    private AnnouncementLiveSession(Microsoft.Office.Interop.PowerPoint.Application application, Presentation presentation, string path)
    {
        _application = application ?? throw new ArgumentNullException(nameof(application));
        _presentation = presentation ?? throw new ArgumentNullException(nameof(presentation));
        DeckPath = path ?? string.Empty;
        _pictureWords = new Dictionary<int, string>();
        // The handler is kept in a field so ReleaseForm can remove the same delegate that was
        // added here.
        _selectionChanged = OnSelectionChanged;
        _application.WindowSelectionChange += _selectionChanged;
    }
}
