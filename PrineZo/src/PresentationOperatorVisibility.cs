/*
 * Decides which operator status rows and setup controls appear for the chosen presentation
 * program, and stacks the visible rows vertically. Each choice is first normalised by
 * PresentationSoftware.Canonical, so case and surrounding spaces don't matter. StatusFor maps a
 * choice to a StatusKind, and StatusHeightFor and StatusText give that row's height and note.
 * Arrange turns the visibility flags into y positions for the status, pause, last-switch, warning
 * and next rows, with the progress bar and text below them.
 */
namespace PrineZo;

public static class PresentationOperatorVisibility
{
    public const int StackLeft = 632;
    public const int StackTop = 476;
    public const int RowGap = 8;
    public const int StatusHeight = 28;
    public const int FreeShowStatusHeight = 44;
    public const int PauseHeight = 48;
    public const int LastSwitchHeight = 44;
    public const int WarningHeight = 40;
    public const int ProgressHeight = 18;
    public const int ProgressGap = 6;

    public enum StatusKind
    {
        Hidden = 0,
        Off = 1,
        ProPresenterSelected = 2,
        FreeShowScenes = 3,
        LorleVelPresenter = 4
    }

    /// <summary>
    /// Each Y is where its row sits. A hidden row still gets a Y, equal to the next row's, and
    /// takes no space. ProgressY and PowerPointTextY follow the last visible row.
    /// </summary>
    public readonly record struct Stack(bool ShowStatus, int StatusY, bool ShowPause, int PauseY,
        bool ShowLast, int LastY, bool ShowWarning, int WarningY, int ProgressY, int PowerPointTextY,
        bool ShowNext = false, int ShowNextY = 0);

    /// <summary>
    /// An unrecognised or empty choice canonicalises to empty and falls through to Hidden.
    /// </summary>
    public static StatusKind StatusFor(string? choice)
    {
        string software = PresentationSoftware.Canonical(choice);
        if (software == PresentationSoftware.ProPresenter) return StatusKind.ProPresenterSelected;
        if (software == PresentationSoftware.FreeShow) return StatusKind.FreeShowScenes;
        if (software == PresentationSoftware.None) return StatusKind.Off;
        if (software == PresentationSoftware.LorleVel) return StatusKind.LorleVelPresenter;
        return StatusKind.Hidden;
    }

    public static bool ShowsServiceItem(string? choice) =>
        PresentationSoftware.Canonical(choice) == PresentationSoftware.ProPresenter;

    /// <summary>
    /// The last-switch, paused-badge and warning checks below all reuse this one ProPresenter test.
    /// </summary>
    public static bool ShowsPause(string? choice) =>
        PresentationSoftware.Canonical(choice) == PresentationSoftware.ProPresenter;

    public static bool ShowsLastSwitch(string? choice) => ShowsPause(choice);

    public static bool ShowsPausedBadge(string? choice, bool paused) => ShowsPause(choice) && paused;

    public static bool ShowsWarning(string? choice, bool hasWarning) => ShowsPause(choice) && hasWarning;

    public static bool ShowsObsControls(string? choice)
    {
        string software = PresentationSoftware.Canonical(choice);
        // Canonical returns only one of the six listed constants or an empty string, and all of
        // them are accepted here, so any input gives true.
        return software.Length == 0
            || software == PresentationSoftware.FreeShow
            || software == PresentationSoftware.ProPresenter
            || software == PresentationSoftware.EasyWorship
            || software == PresentationSoftware.OpenLp
            || software == PresentationSoftware.LorleVel
            || software == PresentationSoftware.None;
    }

    public static bool ShowsProPresenterSetup(string? choice) =>
        PresentationSoftware.Canonical(choice) == PresentationSoftware.ProPresenter;

    public static bool ShowsObsConnection(string? choice) => true;

    public static bool ShowsSceneRules(string? choice) => ShowsProPresenterSetup(choice);

    public static bool ShowsChooseAnotherProgramNote(string? choice)
    {
        _ = PresentationSoftware.Canonical(choice);
        return false;
    }

    public static string StatusText(string? choice) => StatusFor(choice) switch
    {
        StatusKind.Off => Strings.LiveStream_PresentationOffNote,
        StatusKind.ProPresenterSelected => Strings.LiveStream_PresentationProPresenterNote,
        StatusKind.FreeShowScenes => Strings.LiveStream_PresentationFreeShowScenesNote,
        StatusKind.LorleVelPresenter => Strings.Get("LiveStream_PresentationLorleVelNote"),
        _ => string.Empty
    };

    public static int StatusHeightFor(StatusKind kind)
    {
        if (kind == StatusKind.FreeShowScenes) return FreeShowStatusHeight;
        // The LorleVel note gets a taller row than the other programs; 64 is not one of the named
        // height constants.
        if (kind == StatusKind.LorleVelPresenter) return 64;
        return StatusHeight;
    }

    public static Stack Arrange(bool status, bool pause, bool last, bool warning, int statusHeight,
        bool showNext = false) =>
        ArrangeFrom(StackTop, status, pause, last, warning, statusHeight, showNext);

    /// <summary>
    /// Rows stack in a fixed order, and each visible row adds its height plus RowGap. Example:
    /// origin 476, status height 28, with pause and warning shown. Status is at 476, pause at 512,
    /// last and warning both at 568, progress at 616, and PowerPoint text at 616 + 18 + 6 = 640.
    /// </summary>
    public static Stack ArrangeFrom(int origin, bool status, bool pause, bool last, bool warning,
        int statusHeight, bool showNext = false)
    {
        int y = origin;
        int statusY = y;
        if (status) y += statusHeight + RowGap;
        int pauseY = y;
        if (pause) y += PauseHeight + RowGap;
        int lastY = y;
        if (last) y += LastSwitchHeight + RowGap;
        int warningY = y;
        if (warning) y += WarningHeight + RowGap;
        int nextY = y;
        // The next row takes the same height as the pause row.
        if (showNext) y += PauseHeight + RowGap;
        return new Stack(status, statusY, pause, pauseY, last, lastY, warning, warningY,
            y, y + ProgressHeight + ProgressGap, showNext, nextY);
    }
}
