/*
 * Closes loading windows before a prompt opens so the prompt is not hidden behind them, logging
 * any failure as a warning instead of throwing.
 */
namespace PrineZo;

public static class StartupDialogGuard
{
    public static void ClearSplashes(string what)
    {
        try
        {
            if (SignInSplash.IsOpen)
            {
                SimpleFileLogger.LogWarning(
                    "Sign-in loading window was still up when a prompt opened (" + (what ?? string.Empty) +
                    "). It was closed first so the prompt is not hidden behind it.");
                SignInSplash.CloseAndWait(2000);
            }

            // The startup splash is closed even when the sign-in window was not open.
            StartupSplash.Close();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Closing the loading window before a prompt failed. The prompt opens anyway.", ex);
        }
    }
}
