/*
 * Puts the app into the sign-in state one screenshot needs: guest pictures sign out the current
 * user, and every other picture signs in as the demo church administrator. Both paths finish by
 * asking the main window to redraw its signed-in menu, and the demo path first closes any visible
 * Ministry Login so that window does not cover the menu.
 */
using System;
using System.Windows.Forms;
using PrineZo.Forms;
using PrineZo.Security;

namespace PrineZo;

/// <summary>
/// Decides who the signed-in user is while one picture is captured, and closes Ministry Login, so the picture
/// shows the state its <see cref="ManualScreenshotEntry"/> needs.
/// </summary>
public static class CaptureSignIn
{
    /// <summary>Ministry Login is a guest surface: it must show its own form, which the signed-in menu replaces.</summary>
    public static bool PictureIsGuest(ManualScreenshotEntry entry) =>
        entry.WaitForSignIn
        || string.Equals(entry.FormType, "FormLogin", StringComparison.Ordinal)
        || string.Equals(entry.FileName, "ministry-login.png", StringComparison.OrdinalIgnoreCase);

    public static void Prepare(ManualScreenshotEntry entry)
    {
        // Any one of the three tests in PictureIsGuest makes the picture a guest picture, so a
        // login picture is never taken while a user is signed in.
        if (PictureIsGuest(entry))
        {
            BecomeGuest();
            return;
        }

        BecomeDemoAdmin();
    }

    public static void BecomeGuest()
    {
        CurrentUser? user = UserContext.Current;
        if (user != null)
        {
            try
            {
                // A failure here is logged and does not stop the sign-out, so the user context is
                // still cleared.
                AuthService.Instance.EndRememberedPc(user.UserId);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not end Remember this PC before a guest screenshot.", ex);
            }

            UserContext.Clear();
        }

        ShowMenu();
    }

    public static bool BecomeDemoAdmin()
    {
        // Already signed in as the demo administrator: no new sign-in is needed.
        bool demoSignedIn = DemoChurchSeed.IsDemoAdministrator(UserContext.Current);
        if (!demoSignedIn)
        {
            try
            {
                demoSignedIn = DemoChurchSeed.TrySignInAdmin(out string error);
                if (!demoSignedIn)
                {
                    // A blank error message falls back to the localized demo sign-in failure text.
                    SimpleFileLogger.LogError(
                        string.IsNullOrWhiteSpace(error) ? Strings.Capture_DemoSignInFailed : error, null);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not sign in to the demo church for a screenshot.", ex);
                demoSignedIn = false;
            }
        }

        // Login closes with OK after a successful sign-in and with Cancel otherwise; it is closed
        // in both cases.
        CloseLogin(demoSignedIn);
        ShowMenu();
        return demoSignedIn;
    }

    private static void ShowMenu()
    {
        // Nothing to redraw while the main window has not been created or is already disposed.
        if (!PrineZoMain.IsInstanceCreated || PrineZoMain.Instance.IsDisposed)
        {
            return;
        }

        PrineZoMain.Instance.ShowSignedInUser();
    }

    private static void CloseLogin(bool signedIn)
    {
        Form? login = null;
        // Only the first visible, undisposed FormLogin in the open-forms list is closed; any
        // others stay open.
        for (int i = 0; i < Application.OpenForms.Count; i++)
        {
            Form form = Application.OpenForms[i];
            if (form is FormLogin && form.Visible && !form.IsDisposed)
            {
                login = form;
                break;
            }
        }

        if (login is null)
        {
            return;
        }

        try
        {
            login.DialogResult = signedIn ? DialogResult.OK : DialogResult.Cancel;
            login.Close();
        }
        catch (Exception ex) when (ex is InvalidOperationException)
        {
            SimpleFileLogger.LogError("Could not close Ministry Login after the demo sign-in.", ex);
        }
    }
}
