/*
 * Polls the application's open forms until the one a ManualScreenshotEntry describes is present,
 * not minimized and settled, then returns it for capture. On each pass it sends localized status
 * text to the caller's report callback. Find snapshots the open forms, re-applies the active
 * language to forms of the wanted type, and lets the entry pick one by type name and caption. It
 * then checks the entry's required visible and hidden controls. IsReadyAsync waits for two passes
 * through the form's message queue, using InvokeOnFormAsync, and then a fixed render delay.
 * BusyOverlayVisible separately looks for named loading controls on any visible form.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo;

public static class ManualScreenshotWindowWait
{
    public const int RenderDelayMilliseconds = 400;

    /// <summary>
    /// Returns the ready form, or null when cancellation is seen at the loop check. A cancellation
    /// during a delay surfaces instead as a TaskCanceledException from Task.Delay. Each pass either
    /// returns or waits: 200 ms when nothing matches or after restoring a minimized form, and 100
    /// ms when the form is not ready.
    /// </summary>
    public static async Task<Form> WaitAsync(
        ManualScreenshotEntry entry,
        Form prompt,
        Action<string> report,
        CancellationToken cancellationToken)
    {
        // Lock the caption language so the prompt and the wait text match
        // the form we will screenshot (not a later default-culture change).
        FormManualScreenshotCapture.PinCaptureLanguage();
        var name = ManualScreenshotEntry.LocalizedCaption(entry.Title);
        var waiting = entry.OpenFromHandler
            ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Capture_OpeningWait"), name)
            : string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Capture_Waiting"), name);
        report(waiting);

        while (!cancellationToken.IsCancellationRequested)
        {
            var candidate = Find(entry, prompt);
            if (candidate is null)
            {
                // Re-sent on every empty pass, so after a minimized or loading message the status
                // goes back to the waiting text.
                report(waiting);
                await Task.Delay(200, cancellationToken);
                continue;
            }

            // A form can be open but not usable yet. Restoring the same
            // minimized instance is enough (no duplicate to close).
            if (candidate.WindowState == FormWindowState.Minimized)
            {
                FormManualScreenshotCapture.PinCaptureLanguage();
                report(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Capture_Minimized"),
                    ManualScreenshotEntry.LocalizedCaption(entry.Title)));
                try
                {
                    // Errors from a form closing in the meantime are ignored; the next pass runs
                    // Find again and so skips a disposed form.
                    candidate.WindowState = FormWindowState.Normal;
                }
                catch (ObjectDisposedException)
                {
                }
                catch (InvalidOperationException)
                {
                }
                await Task.Delay(200, cancellationToken);
                continue;
            }

            // A form can also be visible before its pending layout is in its
            // final state. Wait for queued UI work to complete, then give
            // layout and painting a short delay to settle before the capture.
            FormManualScreenshotCapture.PinCaptureLanguage();
            report(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Capture_WaitingLoad"), ManualScreenshotEntry.LocalizedCaption(entry.Title)));
            var ready = await IsReadyAsync(candidate, cancellationToken);
            if (ready)
            {
                return candidate;
            }
            await Task.Delay(100, cancellationToken);
        }

        return null;
    }

    internal static Form Find(ManualScreenshotEntry entry, Form prompt)
    {
        FormManualScreenshotCapture.PinCaptureLanguage();
        // Apply the active language to every matching candidate before its
        // caption is read. Refresh first, then match, then do the strict
        // per-form check.
        var candidates = new List<Form>();
        // Copies OpenForms into an array so the refresh calls below don't iterate the live
        // collection. The bounds check leaves trailing slots null if forms close while copying,
        // and the loop below skips those nulls.
        var openForms = new Form[Application.OpenForms.Count];
        for (var position = 0; position < openForms.Length; position++)
        {
            if (position < Application.OpenForms.Count)
            {
                openForms[position] = Application.OpenForms[position];
            }
        }

        foreach (var openForm in openForms)
        {
            if (openForm is not null && !openForm.IsDisposed && !ReferenceEquals(openForm, prompt) && openForm.Visible)
            {
                candidates.Add(openForm);
            }
        }

        foreach (var openForm in candidates)
        {
            // Only forms whose type name matches the entry, or one of its alternates, are
            // refreshed; other visible forms stay in the list and still reach ChooseOpenFormIndex.
            if (string.Equals(openForm.GetType().Name, entry.FormType, StringComparison.Ordinal) || entry.IsAlternateForm(openForm.GetType().Name))
            {
                try
                {
                    // Re-translate the form to the active language before any
                    // caption is read or rasterised.
                    ManualScreenshotLanguageRefresh.Apply(openForm);
                    CapturePassLanguage.Restamp(openForm);
                }
                catch (ObjectDisposedException)
                {
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        // Drops forms disposed during the refresh, so captions keep the same order as candidates
        // and the chosen index maps back to a live form. A negative index means no match.
        candidates.RemoveAll(form => form.IsDisposed);
        var captions = new List<(string TypeName, string Caption)>(candidates.Count);
        foreach (var candidate in candidates)
        {
            captions.Add((candidate.GetType().Name, candidate.Text));
        }

        var index = entry.ChooseOpenFormIndex(captions);
        if (index < 0)
        {
            return null;
        }

        var form = candidates[index];

        // Buttons and rows can exist before layout places them. Wait until the
        // required controls are shown or hidden as the entry expects.
        if (!ControlsAreReady(form, entry))
        {
            return null;
        }

        return form;
    }

    /// <summary>
    /// Blank names are ignored. A required visible control that doesn't exist fails the check,
    /// while a required hidden control that doesn't exist counts as hidden.
    /// </summary>
    public static bool ControlsAreReady(Form form, ManualScreenshotEntry entry)
    {
        if (!string.IsNullOrWhiteSpace(entry.RequireVisibleControl) && !ControlIsVisible(form, entry.RequireVisibleControl))
        {
            return false;
        }

        if (entry.RequireHiddenControls is not null)
        {
            foreach (var control in entry.RequireHiddenControls)
            {
                if (!string.IsNullOrWhiteSpace(control) && ControlIsVisible(form, control))
                {
                    return false;
                }
            }
        }

        return true;
    }

    public static bool BusyOverlayVisible()
    {
        // Returns true as soon as any visible form, the prompt included, has a visible control
        // with either loading name.
        var forms = new Form[System.Windows.Forms.Application.OpenForms.Count];
        for (var index = 0; index < forms.Length; index++)
        {
            if (index < System.Windows.Forms.Application.OpenForms.Count)
            {
                forms[index] = System.Windows.Forms.Application.OpenForms[index];
            }
        }

        foreach (var open in forms)
        {
            if (open is not null && !open.IsDisposed && open.Visible)
            {
                if (ControlIsVisible(open, "PanelMediaLibraryLoading"))
                {
                    return true;
                }

                if (ControlIsVisible(open, "PictureMediaLibraryLoading"))
                {
                    return true;
                }
            }
        }

        return false;
    }

    internal static bool ControlIsVisible(Control form, string controlName)
    {
        // FindControl returns the first exact name match in a depth-first, pre-order search that
        // includes the starting control, so when names repeat only that first control decides.
        var control = FindControl(form, controlName);
        return control is not null && control.Visible;
    }

    private static Control FindControl(Control parent, string name)
    {
        if (string.Equals(parent.Name, name, StringComparison.Ordinal))
        {
            return parent;
        }

        foreach (Control child in parent.Controls)
        {
            var match = FindControl(child, name);
            if (match is not null) return match;
        }

        return null;
    }

    private static async Task<bool> IsReadyAsync(Form form, CancellationToken cancellationToken)
    {
        if (form.IsDisposed || !form.IsHandleCreated || !form.Visible || form.WindowState == FormWindowState.Minimized)
        {
            return false;
        }

        var sawLoad = false;
        var sawShown = false;
        void OnLoad(object sender, EventArgs args) => sawLoad = true;
        void OnShown(object sender, EventArgs args) => sawShown = true;
        // The handlers are attached only for this call and detached in finally, even when an await
        // throws on cancellation.
        form.Load += OnLoad;
        form.Shown += OnShown;
        try
        {
            // Posting a continuation behind already-queued initialization is
            // deterministic and does not depend on an arbitrary delay. Two
            // complete queue passes let repeated UI completion work run.

            var firstQueueCompleted = await InvokeOnFormAsync(form, cancellationToken);
            if (!firstQueueCompleted)
            {
                return false;
            }

            // Checked again because the form can close, hide or be minimized while the first
            // callback is queued.
            if (form.IsDisposed || !form.IsHandleCreated || !form.Visible || form.WindowState == FormWindowState.Minimized)
            {
                return false;
            }

            var secondQueueCompleted = await InvokeOnFormAsync(form, cancellationToken);
            if (!secondQueueCompleted)
            {
                return false;
            }

            var sawDisplayEvent = sawLoad || sawShown || form.Visible && form.IsHandleCreated;
            if (sawDisplayEvent && !form.IsDisposed && form.IsHandleCreated && form.Visible && form.WindowState != FormWindowState.Minimized)
            {
                // The state is checked again after the delay, so a form minimized or closed during
                // these 400 ms returns false and WaitAsync starts another pass.
                await Task.Delay(RenderDelayMilliseconds, cancellationToken);
                return !form.IsDisposed && form.IsHandleCreated && form.Visible && form.WindowState != FormWindowState.Minimized;
            }
            return false;
        }
        finally
        {
            form.Load -= OnLoad;
            form.Shown -= OnShown;
        }
    }

    private static Task<bool> InvokeOnFormAsync(Form form, CancellationToken cancellationToken)
    {
        if (form.IsDisposed || !form.IsHandleCreated)
        {
            return Task.FromResult(false);
        }

        // RunContinuationsAsynchronously keeps the awaiting code from running inline inside the
        // posted callback. The result is true only if the form is still undisposed, has a handle
        // and is visible when the callback runs.
        var ready = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        try
        {
            // BeginInvoke queues the callback behind work already posted to the form's thread, so
            // its completion marks that earlier work as done.
            form.BeginInvoke(new Action(() =>
            {
                try
                {
                    ready.TrySetResult(!form.IsDisposed && form.IsHandleCreated && form.Visible);
                }
                catch (ObjectDisposedException)
                {
                    ready.TrySetResult(false);
                }
            }));
        }
        catch (InvalidOperationException)
        {
            // BeginInvoke throws this when the form has no usable window handle, which counts as
            // not ready.
            return Task.FromResult(false);
        }

        // Cancellation completes the task as cancelled, so awaiting it throws. Because both sides
        // use TrySet, whichever of callback and cancellation comes first decides the result.
        cancellationToken.Register(() => ready.TrySetCanceled(cancellationToken));
        return ready.Task;
    }
}
