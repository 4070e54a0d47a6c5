using System;
using System.Collections.Generic;
using System.IO;

namespace PrineZo;

/// <summary>
/// A worship slide deck produces two files: the PowerPoint the preview shows and a PDF of
/// the same slides. The PDF sits next to the PowerPoint with the same name and the rest of
/// the system learns about it by looking there.
/// </summary>
public static class WorshipDeckPdfFile
{
    private static readonly HashSet<string> Claimed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Joins a folder and a bare file name.</summary>
    public static string Combine(string folder, string fileName)
    {
        // Path.GetFileName strips any folder in fileName, so the result always sits in the given
        // folder.
        string dir = (folder ?? string.Empty).Trim().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        string name = Path.GetFileName((fileName ?? string.Empty).Trim());
        if (dir.Length == 0)
        {
            return name;
        }

        if (name.Length == 0)
        {
            return dir;
        }

        return Path.Combine(dir, name);
    }

    public static string Beside(string powerPoint)
    {
        if (string.IsNullOrWhiteSpace(powerPoint))
        {
            return string.Empty;
        }

        // Replaces only the last extension, so "a.b.pptx" becomes "a.b.pdf".
        return Path.ChangeExtension(powerPoint, ".pdf");
    }

    public static bool NeedsPdf(string powerPoint)
    {
        if (string.IsNullOrWhiteSpace(powerPoint) || !File.Exists(powerPoint))
        {
            return false;
        }

        string pdf = Beside(powerPoint);
        // Returns false when the PowerPoint itself is missing, since there is nothing to export.
        return pdf.Length == 0 || !File.Exists(pdf);
    }

    /// <summary>
    /// Several decks can save at once. Only the call that claims a given file here makes
    /// the PDF for it; the others leave it to them.
    /// </summary>
    public static bool TryClaim(string powerPoint)
    {
        if (string.IsNullOrWhiteSpace(powerPoint))
        {
            return false;
        }

        lock (Claimed)
        {
            // Keys are full paths and compared case-insensitively, so two spellings of one file
            // share a single claim. Claims last until ReleaseClaims.
            return Claimed.Add(Path.GetFullPath(powerPoint));
        }
    }

    public static void ExportBeside(string powerPoint)
    {
        if (string.IsNullOrWhiteSpace(powerPoint) || !File.Exists(powerPoint))
        {
            return;
        }

        PrineZoMain app;
        try
        {
            app = PrineZoMain.Instance;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not reach LorleVel to make the PDF beside " + powerPoint, ex);
            return;
        }

        if (app is null)
        {
            SimpleFileLogger.LogWarning("Could not make the PDF beside " + powerPoint + " because the main window is not open.", null);
            return;
        }

        app.CreatePdfFromPowerPointPresentation(powerPoint);
    }

    /// <summary>Forgets every claimed file so each can be claimed again.</summary>
    public static void ReleaseClaims()
    {
        lock (Claimed)
        {
            Claimed.Clear();
        }
    }
}
