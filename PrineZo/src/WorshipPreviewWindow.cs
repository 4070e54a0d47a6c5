/*
 * Keeps a preview dialog on its opener's screen. Prepare and KeepVisible put the dialog into a
 * normal, opaque, taskbar-shown state and record its opener and label in a weak table keyed by the
 * form. KeepVisible also hooks the dialog's events once and starts a one-shot two-second timer.
 * When the timer fires, Watch checks the dialog and, if it is not usefully visible, centres it on
 * the opener's working area; if that still fails, it enables the opener. Release marks a dialog so
 * a late tick does nothing, and an active ScreenCheckSession makes the entry points return
 * unchanged.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo;

public static class WorshipPreviewWindow
{
  private const int WatchMs = 2000;
  private const string PreviewLabel = "Worship preview window";

  /// <summary>
  /// The size is floored at 160x120 and capped to the working area when that area is at least as
  /// large, then centred over the owner and pushed back inside the work area. For example, an owner
  /// at (1500,0,400,300), a 1920-wide work area and a 600x400 window give left 1500; since 2100
  /// passes the right edge, left becomes 1320.
  /// </summary>
  public static Rectangle CenterOn(Rectangle owner, Rectangle work, Size window)
  {
    var width = System.Math.Max(160, window.Width);
    var height = System.Math.Max(120, window.Height);
    if (work.Width >= 160)
      width = System.Math.Min(width, work.Width);
    if (work.Height >= 120)
      height = System.Math.Min(height, work.Height);
    var left = owner.Left + System.Math.Max(0, (owner.Width - width) / 2);
    var top = owner.Top + System.Math.Max(0, (owner.Height - height) / 2);
    // An empty working area skips clamping, so the result is simply centred on the owner.
    if (work.Width > 0 && work.Height > 0)
    {
      if (left < work.Left)
        left = work.Left;
      if (top < work.Top)
        top = work.Top;
      if (left + width > work.Right)
        left = System.Math.Max(work.Left, work.Right - width);
      if (top + height > work.Bottom)
        top = System.Math.Max(work.Top, work.Bottom - height);
    }
    return new Rectangle(left, top, width, height);
  }

  /// <summary>
  /// At least 80x60 pixels of the window must overlap the working area. For example, bounds
  /// (1900,0,400,300) on a 1920-wide area overlap only 20 pixels across, so the result is false.
  /// </summary>
  public static bool OnWorkingArea(Rectangle bounds, Rectangle work)
  {
    if (bounds.Width < 80 || bounds.Height < 60 || work.Width < 80 || work.Height < 60)
      return false;
    var visible = Rectangle.Intersect(bounds, work);
    return visible.Width >= 80 && visible.Height >= 60;
  }

  public static void Prepare(Form dialog)
  {
    Prepare(dialog, null);
  }

  public static void Prepare(Form dialog, string label)
  {
    if (dialog == null || dialog.IsDisposed || ScreenCheckSession.IsActive)
      return;
    Remember(dialog, null, label);
    dialog.ShowInTaskbar = true;
    dialog.WindowState = FormWindowState.Normal;
    // CenterParent only matters before the first show; MoveOnto switches to Manual when it places
    // the dialog.
    dialog.StartPosition = FormStartPosition.CenterParent;
    dialog.Opacity = 1;
    LogState(dialog, "prepare");
  }

  public static void KeepVisible(Form dialog, Form owner)
  {
    KeepVisible(dialog, owner, null);
  }

  /// <summary>
  /// Watch an opened preview. If the dialog is visible after 2 seconds, only diagnostics are written.
  /// Otherwise, it is moved onto the opener's current working area. If it is still invisible, disabled,
  /// minimized, transparent, or off-screen, the opener is enabled and brought back.
  /// </summary>
  public static void KeepVisible(Form dialog, Form owner, string label)
  {
    if (dialog == null || dialog.IsDisposed || ScreenCheckSession.IsActive)
      return;
    var watch = Remember(dialog, owner, label);
    // Clearing Released lets a dialog that is watched again be acted on by Watch instead of
    // skipped.
    watch.Released = false;
    dialog.ShowInTaskbar = true;
    dialog.WindowState = FormWindowState.Normal;
    dialog.Opacity = 1;
    dialog.Enabled = true;
    MoveOnto(dialog, owner);
    // Hooked makes the handlers attach once per form, so repeated KeepVisible calls do not run
    // OnShown or logging several times.
    if (!watch.Hooked)
    {
      watch.Hooked = true;
      dialog.Load += (_, _) => LogState(dialog, "load");
      dialog.Shown += (_, _) => OnShown(dialog);
      dialog.VisibleChanged += (_, _) => LogState(dialog, "visible-changed");
      // Closing stops the pending timer but does not set Released; Watch still copes with a
      // disposed dialog.
      dialog.FormClosed += (_, _) => StopTimer(watch);
    }
    ArmWatch(dialog, watch);
  }

  /// <summary>Let go once the dialog is gone, so the watchdog does not act on a dialog already closed.</summary>
  public static void Release(Form dialog)
  {
    if (dialog == null || !Watches.TryGetValue(dialog, out var watch))
      return;
    watch.Released = true;
    StopTimer(watch);
  }

  private static WatchState Remember(Form dialog, Form owner, string label)
  {
    // The owner and label are only overwritten when supplied, so a later call without them keeps
    // what an earlier call stored.
    var watch = Watches.GetOrCreateValue(dialog);
    if (owner != null)
      watch.Owner = owner;
    if (!string.IsNullOrWhiteSpace(label))
      watch.Label = label.Trim();
    return watch;
  }

  public static void LogState(Form form, string when)
  {
    if (form == null)
      return;
    var bounds = form.IsDisposed ? "disposed" : form.Bounds.X + "," + form.Bounds.Y + " " + form.Bounds.Width + "x" + form.Bounds.Height;
    var screen = "none";
    if (!form.IsDisposed)
    {
      var hosted = Screen.FromRectangle(form.Bounds);
      screen = hosted.DeviceName + " " + hosted.WorkingArea.X + "," + hosted.WorkingArea.Y
               + " " + hosted.WorkingArea.Width + "x" + hosted.WorkingArea.Height;
    }
    var owner = "none";
    // The owner is logged as its handle number only when a handle already exists, because reading
    // Handle would create one.
    if (!form.IsDisposed && form.Owner != null && !form.Owner.IsDisposed)
      owner = form.Owner.IsHandleCreated ? form.Owner.Handle.ToInt64().ToString(System.Globalization.CultureInfo.InvariantCulture) : "no-handle";
    var label = Watches.TryGetValue(form, out var watch) && watch.Label.Length > 0 ? watch.Label : PreviewLabel;

    SimpleFileLogger.LogInfo(label + " " + (when ?? string.Empty)
      + " bounds " + bounds
      + " screen " + screen
      + " visible " + (!form.IsDisposed && form.Visible)
      + " enabled " + (!form.IsDisposed && form.Enabled)
      + " state " + (form.IsDisposed ? "disposed" : form.WindowState.ToString())
      + " opacity " + (form.IsDisposed ? "0" : form.Opacity.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture))
      + " owner " + owner);
  }

  private static void OnShown(Form dialog)
  {
    // The owner may be null here when Prepare was used without KeepVisible; MoveOnto then centres
    // on the working area.
    var watch = Watches.GetOrCreateValue(dialog);
    LogState(dialog, "shown");
    if (dialog.IsDisposed || ScreenCheckSession.IsActive)
      return;
    try
    {
      dialog.ShowInTaskbar = true;
      dialog.WindowState = FormWindowState.Normal;
      dialog.Opacity = 1;
      dialog.Visible = true;
      dialog.Enabled = true;
      MoveOnto(dialog, watch.Owner);
      dialog.Activate();
      dialog.BringToFront();
    }
    catch (System.Exception ex)
    {
      SimpleFileLogger.LogError(watch.Label + " could not be shown.", ex);
    }
  }

  private sealed class WatchState
  {
    public Form Owner;
    public System.Windows.Forms.Timer Timer;
    public string Label = "Worship preview window";
    public bool Hooked;
    public bool Released;
  }

  private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Form, WatchState> Watches = new();

  private static void ArmWatch(Form dialog, WatchState watch)
  {
    // Stopping the old timer first leaves at most one pending check per dialog.
    StopTimer(watch);
    var timer = new System.Windows.Forms.Timer { Interval = WatchMs };
    watch.Timer = timer;
    bool stopped = false;
    // The stopped flag makes each armed timer call Watch at most once, even if another tick is
    // already queued.
    timer.Tick += (_, _) =>
    {
      if (stopped)
        return;
      stopped = true;
      timer.Stop();
      timer.Dispose();
      // The field is cleared only if no newer timer has replaced this one in the meantime.
      if (ReferenceEquals(watch.Timer, timer))
        watch.Timer = null;
      Watch(dialog, watch.Owner, watch.Label);
    };
    timer.Start();
  }

  private static void StopTimer(WatchState watch)
  {
    var timer = watch.Timer;
    // The field is cleared before stopping, so a second StopTimer call finds null and returns.
    watch.Timer = null;
    if (timer == null)
      return;
    timer.Stop();
    timer.Dispose();
  }

  private static void Watch(Form dialog, Form owner, string label)
  {
    // A dialog gone before the check still gets its opener enabled, so the opener is not left
    // disabled.
    if (dialog == null || dialog.IsDisposed)
    {
      SimpleFileLogger.LogInfo(label + " watchdog found the dialog already closed.");
      EnableOwner(owner);
      return;
    }
    // A dialog the caller already closed has been released; its timer firing must not show it again.
    if (Watches.TryGetValue(dialog, out var held) && held.Released)
    {
      SimpleFileLogger.LogInfo(label + " watchdog skipped a dialog that was already closed.");
      return;
    }

    LogState(dialog, "watchdog");
    if (IsOnPlanner(dialog, owner))
      return;

    SimpleFileLogger.LogInfo(label + " was not visible after 2 seconds. Moving it onto the opener.");
    try
    {
      dialog.ShowInTaskbar = true;
      dialog.WindowState = FormWindowState.Normal;
      dialog.Opacity = 1;
      dialog.Visible = true;
      dialog.Enabled = true;
      MoveOnto(dialog, owner);
      dialog.Activate();
      dialog.BringToFront();
    }
    catch (System.Exception ex)
    {
      SimpleFileLogger.LogError(label + " could not be moved onto the opener.", ex);
    }

    LogState(dialog, "watchdog-forced");
    // The second check decides whether the forced move worked; only if it did not is the opener
    // enabled and activated.
    if (!dialog.IsDisposed && IsOnPlanner(dialog, owner))
      return;

    SimpleFileLogger.LogInfo(label + " still not visible. Re-enabling the planner.");
    EnableOwner(owner);
  }

  private static void EnableOwner(Form owner)
  {
    if (owner == null || owner.IsDisposed)
      return;
    owner.Enabled = true;
    // An InvalidOperationException from Activate is swallowed, so the opener stays enabled even if
    // it cannot take focus.
    try
    {
      owner.Activate();
    }
    catch (System.InvalidOperationException)
    {
    }
  }

  private static bool IsOnPlanner(Form dialog, Form owner)
  {
    // A hidden, disabled, minimized or nearly transparent dialog (opacity below 0.2) counts as not
    // shown, whatever its bounds.
    if (dialog.IsDisposed || !dialog.Visible || !dialog.Enabled
        || dialog.Opacity < 0.2 || dialog.WindowState == FormWindowState.Minimized)
      return false;
    return OnWorkingArea(dialog.Bounds, WorkArea(owner, dialog));
  }

  /// <summary>
  /// Centre the dialog over its opener, kept inside the opener's working area.
  /// </summary>
  private static void MoveOnto(Form dialog, Form owner)
  {
    if (dialog.IsDisposed)
      return;
    // A live owner with a nonzero size supplies the centre; otherwise the working area is used, so
    // the dialog is centred on the screen.
    Rectangle ownerBounds = owner != null && !owner.IsDisposed && owner.Width > 0 && owner.Height > 0
      ? owner.Bounds : WorkArea(owner, dialog);
    var work = WorkArea(owner, dialog);
    Rectangle target = CenterOn(ownerBounds, work, dialog.Size);
    dialog.StartPosition = FormStartPosition.Manual;
    dialog.Bounds = target;
    var label = Watches.TryGetValue(dialog, out var watched) && watched.Label.Length > 0 ? watched.Label : PreviewLabel;
    SimpleFileLogger.LogInfo(
      label + " centered bounds " + target.X + "," + target.Y + " " + target.Width + "x" + target.Height
      + " work " + work.X + "," + work.Y + " " + work.Width + "x" + work.Height);
  }

  private static Rectangle WorkArea(Form owner, Form dialog)
  {
    try
    {
      return DialogScreenHost.WorkingArea(owner, dialog);
    }
    catch (System.Exception ex)
    {
      SimpleFileLogger.LogWarning("A preview could not read the screen. " + ex.Message, null);
    }
    // When the screen cannot be read, a 1920x1080 area at the origin stands in, so callers always
    // get a usable rectangle.
    return new Rectangle(0, 0, 1920, 1080);
  }
}
