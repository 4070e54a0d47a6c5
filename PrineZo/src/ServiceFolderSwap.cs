using System.IO;

namespace PrineZo;

/// <summary>
/// Puts a fully unpacked service package in place of the one the presentation PC shows: the
/// staging folder becomes "current", and the old "current" is kept as "previous" until the next
/// swap, so a failed move puts the old service back.
/// </summary>
public static class ServiceFolderSwap
{
    public const string CurrentName = "current";
    public const string PreviousName = "previous";

    public static bool TryCommit(string root, string staging, ref string error)
    {
        if (string.IsNullOrWhiteSpace(root))
        {
            error = "The service folder is not set.";
            return false;
        }
        if (string.IsNullOrWhiteSpace(staging) || !Directory.Exists(staging))
        {
            error = "The unpacked service package is missing.";
            return false;
        }
        string current = Path.Combine(root, CurrentName);
        string previous = Path.Combine(root, PreviousName);
        bool moved = false;
        try
        {
            Directory.CreateDirectory(root);
            if (Directory.Exists(previous)) Directory.Delete(previous, true);
            if (Directory.Exists(current))
            {
                Directory.Move(current, previous);
                moved = true;
            }
            Directory.Move(staging, current);
            return true;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            error = "The new service could not be put in place. " + ex.Message;
            // The old service goes back when it was moved aside and the new one did not land.
            if (moved && !Directory.Exists(current) && Directory.Exists(previous))
            {
                try { Directory.Move(previous, current); }
                catch (Exception restore) when (restore is IOException or UnauthorizedAccessException)
                {
                    SimpleFileLogger.LogError("The previous service folder could not be put back.", restore);
                }
            }
            return false;
        }
    }
}
