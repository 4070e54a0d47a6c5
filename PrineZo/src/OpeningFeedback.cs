using System;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// OpeningFeedback: while the target surface is constructed, the clicked control carries its
/// own 'Opening…' label, disabled, with the wait cursor; both are unwound in a finally block
/// even when construction throws.
/// </summary>
internal static class OpeningFeedback
{
    public const string Caption = "Opening…";

    public static void Run(
        Form? host,
        Button? button,
        Func<Form?> resolveForm,
        Action<Form?> open,
        bool showFeedback = true,
        bool restoreWhenVisible = false)
    {
        if (host == null || button == null) { open(resolveForm()); return; }
        // Without feedback, or with a disposed button, the form is resolved and opened with
        // nothing changed.
        if (!showFeedback || button.IsDisposed)
        {
            open(resolveForm());
            return;
        }

        // Original text, enabled state and cursors are captured before any change so they are put
        // back exactly.
        string caption = button.Text;
        bool enabled = button.Enabled;
        bool buttonCursor = button.UseWaitCursor;
        bool hostCursor = host.UseWaitCursor;
        Cursor savedCursor = Cursor.Current ?? Cursors.Default;
        Form? form = null;
        bool formCursor = false;
        bool restored = false;
        EventHandler? onVisible = null;

        void Restore()
        {
            // Guards against running twice, since both the visibility handler and the finally
            // block call it.
            if (restored) return;
            restored = true;
            if (!button.IsDisposed)
            {
                button.Text = caption;
                button.Enabled = enabled;
                button.UseWaitCursor = buttonCursor;
                if (button.IsHandleCreated) button.Refresh();
            }
            if (!host.IsDisposed) host.UseWaitCursor = hostCursor;
            if (form != null && !form.IsDisposed) form.UseWaitCursor = formCursor;
            Cursor.Current = savedCursor;
        }

        button.Text = Caption;
        button.Enabled = false;
        button.UseWaitCursor = true;
        host.UseWaitCursor = true;
        Cursor.Current = Cursors.WaitCursor;
        // Repaints now because the UI thread is blocked while the form is built, so the caption
        // would otherwise not show.
        button.Refresh();
        try
        {
            form = resolveForm();
            if (form != null && !form.IsDisposed)
            {
                Form opening = form;
                formCursor = opening.UseWaitCursor;
                opening.UseWaitCursor = true;

                // When requested, the first time the surface becomes visible the feedback is
                // restored, deferred through BeginInvoke so it does not run inside this handler.
                if (restoreWhenVisible)
                {
                    onVisible = delegate
                    {
                        // Ignores the hide transition and disposed forms; only the first real show
                        // unhooks and restores.
                        if (opening.IsDisposed || !opening.Visible) return;
                        opening.VisibleChanged -= onVisible;
                        try { opening.BeginInvoke((Action)Restore); }
                        catch (InvalidOperationException) { Restore(); }
                    };
                    opening.VisibleChanged += onVisible;
                }
            }
            open(form);
        }
        finally
        {
            // Unhooks the handler if the form never became visible, so a later show cannot restore
            // a second time.
            if (form != null && onVisible != null) form.VisibleChanged -= onVisible;
            Restore();
        }
    }
}
