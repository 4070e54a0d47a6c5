/*
 * Tells every subscriber that a deck file was generated, through one static event, and logs each
 * raise with its kind and path.
 */
using System;
using System.Globalization;
using System.Linq;

namespace PrineZo;

/// <summary>
/// Lets deck builders say “that file is new again” without every modal needing to know
/// who else has a deck open.
/// </summary>
public static class WorshipDeckEvents
{
    public static event EventHandler<WorshipDeckGeneratedEventArgs> Generated;

    public static void RaiseGenerated(string kind, string path)
    {
        SimpleFileLogger.LogInfo(
            "Worship deck generated " + DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture)
            + " " + (kind ?? string.Empty) + " " + (path ?? string.Empty));
        // Copying to a local keeps a subscriber removed mid-raise from changing the list being
        // called.
        EventHandler<WorshipDeckGeneratedEventArgs> handler = Generated;
        if (handler is null)
        {
            return;
        }

        var args = new WorshipDeckGeneratedEventArgs(kind ?? string.Empty, path ?? string.Empty);
        // Each handler runs on its own and its failure is logged, so one broken screen cannot stop
        // the rest from refreshing. The sender is null because the event is static.
        foreach (EventHandler<WorshipDeckGeneratedEventArgs> call in handler.GetInvocationList().Cast<EventHandler<WorshipDeckGeneratedEventArgs>>())
        {
            try
            {
                call(null, args);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("An open screen could not refresh after a deck was generated.", ex);
            }
        }
    }
}

public sealed class WorshipDeckGeneratedEventArgs : EventArgs
{
    public WorshipDeckGeneratedEventArgs(string kind, string path)
    {
        Kind = kind ?? string.Empty;
        Path = path ?? string.Empty;
    }

    public string Kind { get; }
    public string Path { get; }
}
