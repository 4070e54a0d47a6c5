using System;
using System.Windows.Forms;

namespace PrineZo;

public partial class FormCalendar : Form {
  private static readonly FormCalendar _instance = new FormCalendar();

  // Saved button, cursor and form state while a window is opening.
  // Restore puts it back once.
  private sealed class WaitState {
    public bool restored;
    public Button button = null!;
    public string caption = string.Empty;
    public bool enabled;
    public bool buttonCursor;
    public FormCalendar owner = null!;
    public bool menuCursor;
    public Form? form;
    public bool formCursor;
    public Cursor savedCursor = null!;
    public EventHandler? onVisible;

    internal void Restore() {
      if (restored) {
        return;
      }
      // Set before restoring so a second call from the handler or the fallback does nothing.
      restored = true;
      if (!button.IsDisposed) {
        button.Text = caption;
        button.Enabled = enabled;
        button.UseWaitCursor = buttonCursor;
        // Refresh only when a handle exists, so no handle is created during restore.
        if (button.IsHandleCreated) {
          button.Refresh();
        }
      }
      if (!owner.IsDisposed) {
        owner.UseWaitCursor = menuCursor;
      }
      if (form != null && !form.IsDisposed) {
        form.UseWaitCursor = formCursor;
      }
      Cursor.Current = savedCursor;
    }
  }

  // Waits until the opening window is visible, then restores the saved state
  // on that window's message loop.
  private sealed class VisibleWatcher {
    public Form opening = null!;
    public WaitState state = null!;

    internal void OnVisibleChanged(object? sender, EventArgs e) {
      if (opening.IsDisposed || !opening.Visible) {
        return;
      }
      // Unsubscribing the stored handler makes this run once; a later show or hide of the window
      // cannot restore again.
      opening.VisibleChanged -= state.onVisible;
      try {
        // Queues the restore so it runs after the current visibility change finishes. BeginInvoke
        // throws InvalidOperationException when the window has no handle, so the state is restored
        // directly instead.
        opening.BeginInvoke(new Action(state.Restore));
      } catch (InvalidOperationException) {
        state.Restore();
      }
    }
  }
}
