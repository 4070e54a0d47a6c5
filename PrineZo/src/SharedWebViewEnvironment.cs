namespace PrineZo;

using System.Runtime.InteropServices;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

/// <summary>
/// The one WebView2 environment for the whole app.
///
/// Every web view creates its environment with the same browser folder.
///
/// When that folder cannot be opened because it is already in use with other settings, move new web views
/// to a spare folder and warn once. This can happen when another program, such as Acrobat or a Kiosk copy,
/// inherited the folder.
/// </summary>
public static class SharedWebViewEnvironment
{
    /// <summary>0x8007139F, ERROR_INVALID_STATE: the folder is already owned with other settings.</summary>
    public const int InvalidStateHResult = unchecked((int)0x8007139F);

    /// <summary>
    /// Guards _creating, _folder and _onSpare together, so a reader never sees a new folder paired
    /// with an environment built for the old one.
    /// </summary>
    static readonly object Gate = new();

    static Task<CoreWebView2Environment> _creating;
    static string _folder;
    static bool _onSpare;

    /// <summary>The folder the shared environment writes to.</summary>
    public static string UserDataFolder { get { lock (Gate) return _folder; } }

    /// <summary>
    /// Set the folder new web views use, drop the cached environment and leave the spare folder.
    /// </summary>
    public static void Configure(string folder)
    {
        lock (Gate)
        {
            _folder = string.IsNullOrWhiteSpace(folder) ? null : folder;
            _creating = null;
            _onSpare = false;
        }
    }

    /// <summary>Creation properties for every control, with the folder and browser options set in one place.</summary>
    public static CoreWebView2CreationProperties CreationProperties()
    {
        var options = GraphicsDeviceSession.Current.BrowserArguments;
        return new CoreWebView2CreationProperties
        {
            UserDataFolder = UserDataFolder,
            AdditionalBrowserArguments = options.Length == 0 ? null : options,
        };
    }

    /// <summary>
    /// Drop the environment the next page would reuse, so the next page does not inherit a broken shared environment.
    /// </summary>
    public static void Retire()
    {
        lock (Gate) _creating = null;
    }

    /// <summary>The environment the next web view should run on.</summary>
    public static Task<CoreWebView2Environment> GetAsync()
    {
        lock (Gate)
        {
            // A faulted or canceled task is not handed out again; the next caller starts a fresh
            // create instead of awaiting the old failure.
            if (_creating == null || _creating.IsFaulted || _creating.IsCanceled)
            {
                var arguments = GraphicsDeviceSession.Current.BrowserArguments;
                var options = arguments.Length == 0 ? null : new CoreWebView2EnvironmentOptions(arguments);
                // Every caller gets the same cached task, so concurrent web views share one create
                // rather than racing several environments onto the folder.
                _creating = CoreWebView2Environment.CreateAsync(null, _folder, options);
            }

            return _creating;
        }
    }

    /// <summary>
    /// Forget a failed create so the next GetAsync() tries again. Only the task still cached is dropped.
    /// </summary>
    public static void Forget(Task<CoreWebView2Environment> failed)
    {
        lock (Gate)
        {
            // A caller holding an older failed task must not wipe a newer create that another
            // caller already started.
            if (failed != null && ReferenceEquals(_creating, failed)) _creating = null;
        }
    }

    /// <summary>True when the error is the folder-in-use COM error, see <see cref="MoveToSpareFolder"/>.</summary>
    public static bool IsFolderInUse(Exception ex)
    {
        return ex is COMException c && c.HResult == InvalidStateHResult;
    }

    /// <summary>
    /// Switch new web views to a folder of their own, once. Returns false when the error was something 
    /// else, when there is already a spare, or when there is no folder to work around.
    /// </summary>
    public static bool MoveToSpareFolder(Task<CoreWebView2Environment> failed, Exception ex, string who)
    {
        string inUse;
        string spare;
        lock (Gate)
        {
            if (!IsFolderInUse(ex) || string.IsNullOrEmpty(_folder)) return false;

            // The retry path saw the same failure later. Use the spare it already set.
            if (failed != null && !ReferenceEquals(_creating, failed)) return true;

            // Only one move is made. Once on the spare, a second folder-in-use error returns false
            // so the caller does not loop between folders.
            if (_onSpare) return false;

            inUse = _folder;
            // Trailing slashes are trimmed so the suffix joins the folder name. For example
            // "C:\Data\Web\" becomes "C:\Data\Web-Spare", not a child folder.
            spare = _folder.TrimEnd('\\', '/') + "-Spare";
            _folder = spare;
            _onSpare = true;
            // The cached task still points at the locked folder, so it is dropped and the next
            // GetAsync builds on the spare.
            _creating = null;
        }

        // The warning is written outside the lock, because logging does file work and reads other
        // state that should not wait on Gate.
        SimpleFileLogger.LogWarning(who + ": WebView2 could not open in " + inUse + " (0x8007139F, the browser for that folder is running with other settings, often another program that inherited the folder, such as Acrobat or a Kiosk copy). Using " + spare + " for new web views. Browser version " + BrowserVersion() + ". " + ex.GetType().Name + ": " + ex.Message, ex);
        return true;
    }

    /// <summary>The installed WebView2 runtime version, for the log.</summary>
    public static string BrowserVersion()
    {
        try
        {
            // Looking up the version can throw when no runtime is installed. The log line still
            // needs some text, so both cases fall back to "unknown".
            return CoreWebView2Environment.GetAvailableBrowserVersionString() ?? "unknown";
        }
        catch (Exception ex)
        {
            return "unknown (" + ex.GetType().Name + ")";
        }
    }
}
