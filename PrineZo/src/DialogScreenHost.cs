/*
 * Chooses a monitor for each application dialog and moves the dialog there, while treating screens
 * that show the presenter output or the stage display as projectors. Monitors collects the bounds
 * of open output windows and of saved display choices, then flags every screen they cover. Choose
 * collects the usable owner, active and main windows and passes them to DialogPlacement.Choose.
 * Place and PlaceIn then either center the dialog or set it beside a keep-clear rectangle, and
 * Apply sets the bounds and logs the move. DialogShutdown closes and disposes the other open forms
 * when the main window closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace PrineZo
{
  /// <summary>Puts every app dialog on the screen the user opened it from; projector screens are only a fallback.</summary>
  public static class DialogScreenHost
  {
    /// <summary>
    /// Output windows are skipped by placement and are removed as owner or active-window
    /// candidates.
    /// </summary>
    public static bool IsOutput(Form form)
    {
      return form is FormPresenterOutput || form is FormStageDisplay;
    }

    public static IReadOnlyList<DialogMonitor> Monitors()
    {
      List<Rectangle> outputs = new List<Rectangle>();

      // Any exception while reading the open forms is logged, and the bounds gathered before it
      // are still used.
      try
      {
        foreach (Form form in Application.OpenForms)
          if (form != null && !form.IsDisposed && IsOutput(form) && form.Bounds.Width > 0 && form.Bounds.Height > 0)
            outputs.Add(form.Bounds);
      }
      catch (Exception ex)
      {
        SimpleFileLogger.LogWarning("The projector windows could not be read. " + ex.Message);
      }

      // A projector may have been chosen before the slides window was opened.
      RememberChoice(outputs, PresenterDisplayChoice.Load());
      RememberChoice(outputs, StageDisplayChoice.Load());

      Screen[] screens;
      try { screens = Screen.AllScreens; }
      catch (Exception ex)
      {
        SimpleFileLogger.LogWarning("The screens could not be read. " + ex.Message);
        // With no screens, callers get an empty list, so DialogPlacement.Containing finds nothing
        // and AreaIsProjector returns false.
        return Array.Empty<DialogMonitor>();
      }

      List<DialogMonitor> monitors = new List<DialogMonitor>(screens.Length);
      foreach (Screen screen in screens)
      {
        bool projector = false;
        // One covering output is enough to flag the screen, so the loop stops at the first match.
        foreach (Rectangle outuput in outputs) { if (Covers(screen.Bounds, outuput)) { projector = true; break; } }

        monitors.Add(new DialogMonitor(Label(screen.DeviceName), screen.Bounds, screen.WorkingArea, projector));
      }
      return monitors;
    }

    public static bool AreaIsProjector(Rectangle area)
    {
      // True only when some monitor contains the area and that monitor is flagged as a projector.
      DialogMonitor? found = DialogPlacement.Containing(Monitors(), area);
      return found.HasValue && found.Value.Projector;
    }

    public static Rectangle WorkingArea(Form owner, Form dialog)
    {
      DialogMonitor chosen = Choose(dialog, owner, Rectangle.Empty);
      // An empty working area falls back to the screen's full bounds.
      return chosen.WorkingArea.Width > 0 && chosen.WorkingArea.Height > 0 ? chosen.WorkingArea : chosen.Bounds;
    }

    public static DialogMonitor Choose(Form dialog, IWin32Window owner)
    {
      return Choose(dialog, owner, Rectangle.Empty);
    }

    public static void Place(Form dialog, IWin32Window owner)
    {
      Place(dialog, owner, Rectangle.Empty, false);
    }

    public static void Place(Form dialog, IWin32Window owner, Rectangle keepClear)
    {
      Place(dialog, owner, keepClear, true);
    }

    /// <summary>Centers a dialog in a specific area, such as a sub-window's working area; no projector avoidance.</summary>
    public static void PlaceIn(Form dialog, Rectangle area)
    {
      // The area serves as both bounds and working area of an unflagged monitor, so Center works
      // within it; the looked-up name only labels the log line.
      if (Skip(dialog) || dialog == null) return;

      DialogMonitor? found = DialogPlacement.Containing(Monitors(), area);
      string screen = found.HasValue && !string.IsNullOrWhiteSpace(found.Value.Name) ? found.Value.Name : "screen";
      DialogMonitor monitor = new DialogMonitor(screen, area, area, false);

      Apply(dialog, DialogPlacement.Center(monitor, dialog.Size), screen);
    }

    public static string DialogName(Form dialog)
    {
      // The name is used only for logging: the trimmed title first, then the control name, then
      // the type name.
      if (!string.IsNullOrWhiteSpace(dialog.Text)) return dialog.Text.Trim();
      return !string.IsNullOrWhiteSpace(dialog.Name) ? dialog.Name.Trim() : dialog.GetType().Name;
    }

    /// <summary>
    /// When force is false, a dialog whose current position passes KeepSaved may stay where it is;
    /// the keep-clear overload always repositions.
    /// </summary>
    private static void Place(Form dialog, IWin32Window owner, Rectangle keepClear, bool force)
    {
      if (Skip(dialog) || dialog == null) return;

      IReadOnlyList<DialogMonitor> monitors = Monitors();
      DialogMonitor monitor = Choose(dialog, owner, keepClear);

      // A hidden dialog is only left alone when it is on the wanted screen.
      bool kept = DialogPlacement.KeepSaved(dialog.Bounds, monitors, IsOutput(dialog));
      DialogMonitor? current = DialogPlacement.Containing(monitors, dialog.Bounds);
      // The dialog is on the wanted screen only when its current monitor has the same name as the
      // chosen one and is not a projector.
      bool onWanted = current.HasValue && string.Equals(current.Value.Name, monitor.Name, StringComparison.Ordinal) && !current.Value.Projector;

      if (!force)
      {
        if (dialog.Visible && kept) return;
        // A hidden dialog is kept only if it already uses manual positioning, passes KeepSaved and
        // sits on the wanted screen.
        if (!dialog.Visible && dialog.StartPosition == FormStartPosition.Manual && kept && onWanted) return;
      }

      Rectangle area = monitor.WorkingArea.Width > 0 && monitor.WorkingArea.Height > 0 ? monitor.WorkingArea : monitor.Bounds;
      // The dialog goes beside keepClear only when the chosen monitor is not a projector and the
      // rectangle is non-empty and overlaps the area; otherwise it is centered.
      Rectangle bounds = !monitor.Projector && keepClear.Width > 0 && keepClear.Height > 0 && area.IntersectsWith(keepClear)
        ? WorshipPopupPlace.Beside(keepClear, area, Rectangle.Empty, dialog.Size)
        : DialogPlacement.Center(monitor, dialog.Size);

      // An empty result from Beside falls back to centering.
      if (bounds.Width <= 0 || bounds.Height <= 0) bounds = DialogPlacement.Center(monitor, dialog.Size);
      Apply(dialog, bounds, monitor.Name);
    }

    private static DialogMonitor Choose(Form dialog, IWin32Window owner, Rectangle hint)
    {
      // The explicit owner comes first, then the dialog's own Owner; a disposed, self-owned or
      // output owner is dropped.
      Form ownerForm = FormOf(owner);
      if (ownerForm != null && (ownerForm.IsDisposed || ownerForm == dialog || IsOutput(ownerForm))) ownerForm = null;
      if (ownerForm == null && dialog != null && dialog.Owner != null && !dialog.Owner.IsDisposed && dialog.Owner != dialog && !IsOutput(dialog.Owner))
        ownerForm = dialog.Owner;

      Form caller = null;
      try
      {
        Form active = Form.ActiveForm;
        // The active form counts as the caller unless it is disposed, is the dialog itself, or is
        // an output window.
        if (active != null && !active.IsDisposed && active != dialog && !IsOutput(active)) caller = active;
      }
      catch (Exception ex)
      {
        SimpleFileLogger.LogWarning("The active window could not be read. " + ex.Message);
      }

      Form main = PrineZoMain.IsInstanceCreated ? PrineZoMain.Instance : null;
      if (main != null && (main.IsDisposed || main == dialog)) main = null;
      bool ownerUsable = ownerForm != null && ownerForm.Bounds.Width > 0 && ownerForm.Bounds.Height > 0;
      bool callerUsable = caller != null && caller.Bounds.Width > 0 && caller.Bounds.Height > 0;
      // The main window is a candidate only while it is visible and has a non-empty size.
      bool mainUsable = main != null && main.Visible && main.Bounds.Width > 0 && main.Bounds.Height > 0;

      // The hint counts only when it has a positive width and height; here it is the keep-clear
      // rectangle, or empty.
      return DialogPlacement.Choose(ownerUsable, ownerForm?.Bounds ?? Rectangle.Empty, callerUsable, caller?.Bounds ?? Rectangle.Empty, mainUsable,
        main?.Bounds ?? Rectangle.Empty, hint.Width > 0 && hint.Height > 0, hint, Monitors(), dialog != null && IsOutput(dialog));
    }

    private static void Apply(Form dialog, Rectangle bounds, string screen)
    {
      // Manual start position stops the form from choosing its own location, and resetting the
      // window state first makes the new bounds apply to a normal window.
      dialog.StartPosition = FormStartPosition.Manual;
      if (dialog.WindowState != FormWindowState.Normal) dialog.WindowState = FormWindowState.Normal;
      dialog.Bounds = bounds;

      SimpleFileLogger.LogInfo(DialogPlacement.LogLine(DialogName(dialog), screen));
    }

    private static bool Skip(Form dialog)
    {
      // Placement is also skipped while a screen-check session is active.
      return dialog == null || dialog.IsDisposed || ScreenCheckSession.IsActive || IsOutput(dialog);
    }

    private static Form FormOf(IWin32Window owner)
    {
      Form form = owner as Form;
      if (form != null && !form.IsDisposed) return form;

      Control control = owner as Control;
      // A control owner resolves to the form that contains it; any other IWin32Window yields null.
      return control != null && !control.IsDisposed ? control.FindForm() : null;
    }

    private static void RememberChoice(List<Rectangle> outputs, string id)
    {
      // A blank id means no display was saved, so nothing is added.
      if (string.IsNullOrWhiteSpace(id)) return;
      try
      {
        Screen screen = WallDisplays.ScreenFor(id);
        if (screen != null) outputs.Add(screen.Bounds);
      }
      catch (Exception ex)
      {
        SimpleFileLogger.LogWarning("A saved projector screen could not be read. " + ex.Message);
      }
    }

    // A screen counts as a projector when the output's middle lies on it or the output covers the screen's middle.
    private static bool Covers(Rectangle screen, Rectangle output)
    {
      if (output.Width <= 0 || output.Height <= 0 || screen.Width <= 0 || screen.Height <= 0) return false;

      // Example: an output at (1920,0) sized 1920×1080 has its middle at (2880,540), which lies on
      // a screen with the same bounds, so that screen is flagged.
      Point outputMiddle = new Point(output.Left + output.Width / 2, output.Top + output.Height / 2);
      Point screenMiddle = new Point(screen.Left + screen.Width / 2, screen.Top + screen.Height / 2);

      return screen.Contains(outputMiddle) || output.Contains(screenMiddle);
    }

    private static string Label(string deviceName)
    {
      string id = deviceName ?? string.Empty;
      // A device name such as \\.\DISPLAY2 becomes DISPLAY2; names without DISPLAY are kept as
      // given, and blank names become "screen".
      int index = id.IndexOf("DISPLAY", StringComparison.OrdinalIgnoreCase);
      if (index >= 0) return id.Substring(index);
      return !string.IsNullOrWhiteSpace(id) ? id : "screen";
    }
  }

  /// <summary>Closes the other windows when the main window closes.</summary>
  public static class DialogShutdown
  {
    /// <summary>
    /// The flag is 0 or 1; Interlocked.Exchange makes a second call that arrives during a pass
    /// return at once.
    /// </summary>
    private static int _busy;

    public static bool Closing
    {
      get;
      private set;
    }

    public static void CloseOthers(Form main)
    {
      if (Interlocked.Exchange(ref _busy, 1) == 1) return;

      // Closing is set to true and is not cleared here, so it stays true after the pass.
      Closing = true;
      try
      {
        // Forms are copied into a list first, because closing them removes them from OpenForms
        // during enumeration.
        List<Form> frames = new List<Form>();
        foreach (Form form in Application.OpenForms)
          if (form != null && !form.IsDisposed && form != main) frames.Add(form);
        // Forms are closed in reverse order of OpenForms.
        for (int i = frames.Count - 1; i >= 0; i--) CloseOne(frames[i]);
      }
      finally
      {
        _busy = 0;
      }
    }

    private static void CloseOne(Form form)
    {
      // Close and Dispose are caught separately, so a failed Close still allows Dispose and one
      // failing form does not stop the loop.
      try { if (!form.IsDisposed) form.Close(); }
      catch (Exception ex)
      {
        SimpleFileLogger.LogWarning("A window could not be closed with the main window. " + ex.Message);
      }
      try { if (!form.IsDisposed) form.Dispose(); }
      catch (Exception ex)
      {
        SimpleFileLogger.LogWarning("A window could not be disposed with the main window. " + ex.Message);
      }
    }
  }
}
