namespace PrineZo.Security;

/// <summary>
/// Who may open Clerk Documents, view them, or send them.
/// Kept apart so the rule is covered by tests without opening a window.
/// </summary>
public static class ClerkDocumentsAccess
{
    /// <summary>
    /// The key this module's permissions are stored under.
    /// </summary>
    public const string ModuleKey = "ClerkDocuments";

    /// <summary>
    /// May this login see the Clerk Documents menu item at all. Administrators,
    /// developers, and the church clerk's role see it.
    /// </summary>
    public static bool MaySeeMenu(string? roleName, bool isAdmin, bool isDeveloper)
        => isAdmin || isDeveloper || ScreenAccessMap.IsChurchClerkName(roleName);

    /// <summary>
    /// Opening the window at all.
    /// </summary>
    public static bool MayOpen(bool isAdmin, bool isDeveloper, bool moduleAllows)
        => isAdmin || isDeveloper || moduleAllows;

    /// <summary>
    /// Adding, changing, and removing documents.
    /// </summary>
    public static bool MayEditSettings(bool isAdmin, bool isDeveloper, bool levelAllowsEdit)
        => isAdmin || isDeveloper || levelAllowsEdit;

    /// <summary>Reading and searching the library.</summary>
    public static bool MayView(bool isAdmin, bool isDeveloper, bool levelAllowsView)
        => isAdmin || isDeveloper || levelAllowsView;

    /// <summary>Sending a document by email. Its own grant, so a person can be allowed to look without being allowed to send.</summary>
    public static bool MaySend(bool isAdmin, bool isDeveloper, bool levelAllowsSend)
        => isAdmin || isDeveloper || levelAllowsSend;

    /// <summary>Emptying the recycle bin. Only an administrator or developer login may.</summary>
    public static bool MayPurge(bool isAdmin, bool isDeveloper)
        => isAdmin || isDeveloper;

    /// <summary>
    /// Whether an edit counts as a change to save: only once the saved text has been
    /// shown, and not while that text is being put in.
    /// </summary>
    public static bool NoteGranolaChange(bool loading, bool loaded)
        => !loading && loaded;

    /// <summary>
    /// Whether closing the window should write the changes back before it goes:
    /// only when a change counts, something is unsaved, and this login may edit.
    /// </summary>
    public static bool SaveGranolaOnClose(bool loading, bool loaded, bool dirty, bool mayEdit)
        => NoteGranolaChange(loading, loaded) && dirty && mayEdit;

    /// <summary>
    /// Whether a tab coming back into view should load the saved copy again, in case
    /// it was changed elsewhere while the tab was hidden.
    /// </summary>
    public static bool ReloadGranolaOnShow(bool wasHidden, bool loaded)
        => wasHidden && loaded;
}
