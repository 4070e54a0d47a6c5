using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using PrineZo.Forms;

namespace PrineZo;

/// <summary>
/// Stamps each screenshot window with the language it was built in, and retires any window whose language
/// no longer matches.
/// </summary>
public static class CapturePassLanguage
{
    /// <summary>
    /// Weak keys let a closed window be collected without being removed from the table.
    /// </summary>
    private static readonly ConditionalWeakTable<Form, string> BuiltIn = new();

    /// <summary>Records the language a window was built in, unless one is already recorded.</summary>
    public static void Note(Form form)
    {
        if (form == null || form.IsDisposed)
        {
            return;
        }

        // TryAdd keeps the first recorded language; only Restamp replaces it.
        BuiltIn.TryAdd(form, CultureInfo.CurrentUICulture.Name);
    }

    /// <summary>
    /// Replaces a window's recorded language with the current one after its captions were rewritten.
    /// </summary>
    public static void Restamp(Form form)
    {
        if (form == null || form.IsDisposed)
        {
            return;
        }

        // Remove then Add, because Add throws when the key is already present.
        BuiltIn.Remove(form);
        BuiltIn.Add(form, CultureInfo.CurrentUICulture.Name);
    }

    public static bool WasNoted(Form form) =>
        form is not null && BuiltIn.TryGetValue(form, out string? built) && !string.IsNullOrEmpty(built);

    /// <summary>
    /// True outside a screenshot session, or when the window was recorded in the current UI language.
    /// </summary>
    public static bool BuiltForCurrentLanguage(Form form)
    {
        if (form == null || form.IsDisposed)
        {
            return false;
        }

        // Outside a screenshot session every window counts as current, so Keep never retires
        // anything then.
        if (!FormManualScreenshotCapture.IsSessionOpen)
        {
            return true;
        }

        return BuiltIn.TryGetValue(form, out string? built)
               && !string.IsNullOrEmpty(built)
               && string.Equals(built, CultureInfo.CurrentUICulture.Name, StringComparison.Ordinal);
    }

    /// <summary>Keeps a window only after proving it belongs to the current language; otherwise retires it.</summary>
    public static bool Keep(Form form)
    {
        if (form == null || form.IsDisposed)
        {
            return false;
        }

        if (BuiltForCurrentLanguage(form))
        {
            return true;
        }

        Retire(form);
        return false;
    }

    /// <summary>Closes and disposes a stale capture window so its Load can replay in the next language.</summary>
    public static void Retire(Form form)
    {
        if (form == null || form.IsDisposed)
        {
            return;
        }

        try
        {
            form.Close();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("A screenshot window from another language could not be closed.", ex);
        }

        // A successful Close on a modeless window already disposes it; Dispose is only needed when
        // it did not.
        if (form.IsDisposed)
        {
            return;
        }

        try
        {
            form.Dispose();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("A screenshot window from another language could not be disposed.", ex);
        }
    }

    /// <summary>
    /// During a screenshot session, rewrites the main window and every singleton window in the current language
    /// (hiding the singletons), and retires every other window built in another language.
    /// </summary>
    public static void RetireStaleForms()
    {
        if (!FormManualScreenshotCapture.IsSessionOpen)
        {
            return;
        }

        // The capture language is pinned before any window is checked, so every comparison below
        // uses the same culture.
        FormManualScreenshotCapture.PinCaptureLanguage();
        var open = new List<Form>();
        try
        {
            // Copied into a list first, since closing windows while enumerating OpenForms would
            // change the collection.
            foreach (Form form in Application.OpenForms)
            {
                if (form != null)
                {
                    open.Add(form);
                }
            }
        }
        catch (InvalidOperationException)
        {
            return;
        }

        // The login window is rewritten even when it is not among the open forms collected above.
        RelocalizeIfAlive(FormLogin.Instance);

        foreach (Form form in open)
        {
            if (form.IsDisposed || form is FormManualScreenshotCapture)
            {
                continue;
            }

            // The main window and singleton windows are rewritten in place instead of retired,
            // since their shared instances must survive.
            if (form is PrineZoMain || IsSingleton(form))
            {
                Relocalize(form);
                if (form is not PrineZoMain)
                {
                    HideForNextLanguage(form);
                }
            }
            else if (!BuiltForCurrentLanguage(form))
            {
                Retire(form);
            }
        }

        // Runs after retiring, so closed sample windows are forgotten for the next language.
        ScreenshotSampleWindow.ForgetClosed();
    }

    private static void RelocalizeIfAlive(Form? form)
    {
        if (form == null || form.IsDisposed || form is FormManualScreenshotCapture)
        {
            return;
        }

        Relocalize(form);
        if (form is not PrineZoMain)
        {
            HideForNextLanguage(form);
        }
    }

    private static void Relocalize(Form form)
    {
        try
        {
            ManualScreenshotLanguageRefresh.Apply(form);
            Restamp(form);
        }
        catch (Exception ex) when (ex is ObjectDisposedException or InvalidOperationException)
        {
            SimpleFileLogger.LogWarning("A screenshot window could not be rewritten in the next language.", ex);
        }
    }

    private static void HideForNextLanguage(Form form)
    {
        if (form.IsDisposed || form is PrineZoMain)
        {
            return;
        }

        CloseOwnedModals(form);
        if (!form.Visible)
        {
            return;
        }

        try
        {
            if (form.Modal)
            {
                // Setting DialogResult on a modal window ends its ShowDialog; Hide is used only
                // for modeless windows.
                form.DialogResult = DialogResult.Cancel;
            }
            else
            {
                form.Hide();
            }
        }
        catch (Exception ex) when (ex is ObjectDisposedException or InvalidOperationException)
        {
            SimpleFileLogger.LogWarning("A screenshot window could not be hidden before the next language.", ex);
        }
    }

    /// <summary>
    /// Cancels and closes the visible modal windows the owner owns, so the owner can be hidden.
    /// </summary>
    private static void CloseOwnedModals(Form owner)
    {
        var owned = new List<Form>();
        try
        {
            foreach (Form form in owner.OwnedForms)
            {
                if (form != null)
                {
                    owned.Add(form);
                }
            }
        }
        catch (InvalidOperationException)
        {
            return;
        }

        try
        {
            // A form can name this owner without appearing in OwnedForms, so OpenForms is checked
            // too, skipping duplicates.
            foreach (Form form in Application.OpenForms)
            {
                if (form != null && ReferenceEquals(form.Owner, owner) && !owned.Contains(form))
                {
                    owned.Add(form);
                }
            }
        }
        catch (InvalidOperationException)
        {
        }

        foreach (Form child in owned)
        {
            if (child.IsDisposed || !child.Visible || !child.Modal || child is FormManualScreenshotCapture)
            {
                continue;
            }

            try
            {
                child.DialogResult = DialogResult.Cancel;
                child.Close();
            }
            catch (Exception ex) when (ex is ObjectDisposedException or InvalidOperationException)
            {
                SimpleFileLogger.LogWarning("A screenshot dialog could not be closed before the next language.", ex);
            }
        }
    }

    public static bool IsSingleton(Form form)
    {
        if (form is PrineZoMain)
        {
            return true;
        }

        // Any form type with a public static Instance property that returns this same object
        // counts as a singleton.
        PropertyInfo? property = form.GetType().GetProperty("Instance",
            BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
        if (property?.GetMethod == null)
        {
            return false;
        }

        try
        {
            // A getter that throws while reading counts as "not a singleton" instead of stopping
            // the pass.
            return ReferenceEquals(property.GetValue(null), form);
        }
        catch (TargetInvocationException)
        {
            return false;
        }
        catch (InvalidOperationException)
        {
            return false;
        }
    }
}
