using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// Reuses the shared sample dialog instance while it still matches, centers
/// the dialog over its owner, and fits it to the working area.
/// </summary>
public static class ScreenshotSampleWindow
{
    /// <summary>
    /// Keyed by dialog type, so at most one sample instance per type is tracked.
    /// </summary>
    private static readonly Dictionary<Type, Form> Open = new();

    public static void Show(Form dialog, Form owner)
    {
        var type = dialog.GetType();

        // Reuse the open instance only while its preview is still the same
        // sample (same language, caption and message) as this build.
        if (Open.TryGetValue(type, out var existing) && existing is not null && !existing.IsDisposed)
        {
            var sameLanguage = CapturePassLanguage.BuiltForCurrentLanguage(existing);
            var sameCaption = string.Equals(existing.Text ?? "", dialog.Text ?? "", StringComparison.Ordinal);
            var sameSample = FormPromptResponse.SameCapturedSample(existing, dialog);

            // Non-short-circuit & evaluates all three checks on every call.
            if (sameLanguage & sameCaption & sameSample)
            {
                // The new dialog is discarded and the existing instance is reused instead.
                dialog.Dispose();
                if (!existing.Visible) { existing.Show(); }
                Raise(existing);
                return;
            }

            // Shown while building a different language, or a stale sample
            // whose preview no longer matches this build.
            Open.Remove(type);
            // The stale instance is only untracked and handed to Retire here, not closed.
            CapturePassLanguage.Retire(existing);
        }

        Open[type] = dialog;
        CapturePassLanguage.Note(dialog);

        dialog.FormClosed += (_, _) =>
        {
            // Removes the entry only if it still belongs to this dialog, so a replacement
            // registered later stays tracked.
            if (Open.TryGetValue(type, out var registered) && ReferenceEquals(registered, dialog))
            {
                Open.Remove(type);
            }
        };

        dialog.StartPosition = owner is not null && !owner.IsDisposed && owner.Visible
            ? FormStartPosition.CenterParent
            : FormStartPosition.CenterScreen;
        if (owner is not null && !owner.IsDisposed && owner.Visible)
        {
            // Owned so the preview centers over its parent form.
            dialog.Show(owner);
        }
        else
        {
            dialog.Show();
        }
        Raise(dialog);
    }

    private static void Raise(Form form)
    {
        // Briefly topmost so a focused owner cannot draw over it.
        form.TopMost = true;
        form.BringToFront();
        // Fitting runs while the form is topmost, right after it is raised.
        ScreenshotCaptureLayout.FitToWorkArea(form);
        form.TopMost = false;
    }

    /// <summary>Forgets disposed instances so the next layout reopens them.</summary>
    public static void ForgetClosed()
    {
        var stale = new List<Type>();
        foreach (var pair in Open)
        {
            var form = pair.Value;
            if (form is null || form.IsDisposed)
            {
                stale.Add(pair.Key);
            }
        }

        foreach (var type in stale)
        {
            Open.Remove(type);
        }
    }
}
