namespace PrineZo;

/// <summary>
/// The gate's startup policy and wording: what happens when the trial is over and what the
/// buttons say. Keeping the wording here makes the text directly testable.
/// </summary>
public static class PrineZoLicenseGate
{
    /// <summary>The trial-over title and message. Enter License is the first button because
    /// a customer who BOUGHT the software must never be told to "buy" it again - their
    /// purchase is proven when they enter the seller-signed license.</summary>
    public const string TrialEndedTitle = "LorleVel™ trial ended";

    public const string TrialEndedMessage =
        "The 45-day LorleVel™ trial has ended. Buy a lifetime license at https://licensing.example" +
        ". Then press Enter License and paste the license from that email. " +
        "LorleVel™ stays closed until a license is accepted.";

    /// <summary>The trial-over title translated into the program's current language.</summary>
    public static string TrialEndedTitleText => Strings.LicenseGate_Title;

    /// <summary>The trial-over message translated into the program's current language.</summary>
    public static string TrialEndedMessageText => Strings.LicenseGate_Message;

    /// <summary>
    /// Whether startup may continue, with the trial-ended screen shown when it may not.
    /// Enter License opens a window to paste or pick the license file; once one is saved the
    /// program continues. Buy opens the website and shows the screen again. Anything else
    /// keeps the program closed.
    /// </summary>
    public static bool AllowStartup()
    {
        PrineZoLicenseState state = PrineZoLicense.Evaluate();
        // Licensed, trial and unarmed builds all start normally. Only an expired trial reaches the
        // dialog loop.
        if (state.Kind != PrineZoLicenseKind.Expired)
            return true;

        // The startup window must not cover the dialog: nobody can see a dialog that opens
        // behind their own splash.
        StartupSplash.Close();

        // The dialog repeats until a license is accepted or the user picks anything other than
        // Enter License or Buy.
        while (true)
        {
            string enter = Strings.LicenseGate_Enter;
            string buy = Strings.LicenseGate_Buy;
            string pressed = FormPromptResponse.Show(
                TrialEndedTitleText,
                TrialEndedMessageText,
                enter,
                false,
                "",
                buy,
                true,
                Strings.LicenseGate_Exit,
                true);

            // The pressed button is recognised by its translated label, so the labels compared
            // here must be the same strings passed to the dialog.
            if (string.Equals(pressed, enter, StringComparison.Ordinal))
            {
                using FormEnterLicense form = new();
                if (OwnedDialog.ShowDialogInFront(null, form) == DialogResult.OK)
                    return true;
                // A cancelled or refused license entry shows the trial-ended screen again rather
                // than closing the program.
                continue;
            }

            if (string.Equals(pressed, buy, StringComparison.Ordinal))
            {
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://licensing.example") { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not open licensing.example", ex);
                }
                // Even when the browser opens, the program stays gated. The screen returns so the
                // license can be entered after buying.
                continue;
            }

            // Exit, or closing the dialog, ends the loop and startup is refused.
            break;
        }

        return false;
    }
}
