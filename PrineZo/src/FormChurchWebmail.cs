/*
 * Keeps at most one mailbox window per address in a static, case-insensitive table. FindOrCreate
 * hands back an open window or makes and registers a new one, which drops its own entry on close.
 * A browsing window starts the browser when first shown: it makes a profile folder, creates an
 * environment with the session's browser arguments and navigates to the mailbox URL. If the folder
 * is busy it retries in a spare folder, and any other failure is logged and replaced by a centred
 * message. After each successful page load a sign-in script runs until it reports the form
 * submitted.
 */
namespace PrineZo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

/// <summary>
/// A window showing an account's web mailbox. One is kept for each account at a time.
/// </summary>
public sealed class FormChurchWebmail : Form
{
    /// <summary>The account's open windows, by address.</summary>
    private static readonly Dictionary<string, FormChurchWebmail> OpenByAddress = new(StringComparer.OrdinalIgnoreCase);

    private readonly string _address;
    private readonly string _password;
    private readonly string _url;
    private readonly bool _browse;
    /// <summary>
    /// Becomes true once the sign-in script's result contains "submitted"; from then on later page
    /// loads are left alone.
    /// </summary>
    private bool _signInDone;

    /// <summary>Opens the window for the audio-video check: a blank page, so no mail is fetched.</summary>
    public static Form OpenForScreenCheck()
    {
        // With browse set to false, no Shown handler is attached, so the browser never starts.
        return new FormChurchWebmail("info@church.example", string.Empty, "about:blank", false);
    }

    /// <summary>The account's open window, or a new one.</summary>
    public static FormChurchWebmail FindOrCreate(string address, string password, string url)
    {
        var key = (address ?? string.Empty).Trim();
        // A disposed window left in the table is not reused; a new one overwrites its entry.
        if (OpenByAddress.TryGetValue(key, out var open) && open != null && !open.IsDisposed)
        {
            return open;
        }

        var created = new FormChurchWebmail(key, password ?? string.Empty, url, true);
        OpenByAddress[key] = created;
        created.FormClosed += (_, _) =>
        {
            // The reference check stops an older window that closes late from removing a newer
            // window stored under the same key.
            if (OpenByAddress.TryGetValue(key, out var current) && ReferenceEquals(current, created))
            {
                OpenByAddress.Remove(key);
            }
        };

        return created;
    }

    private readonly WebView2 _page = new()
    {
        Dock = DockStyle.Fill,
        Name = "WebViewChurchWebmail"
    };

    private readonly Label _message = new();

    private FormChurchWebmail(string address, string password, string url, bool browse)
    {
        _address = address ?? string.Empty;
        _password = password ?? string.Empty;
        _url = url ?? string.Empty;
        _browse = browse;

        Name = "FormChurchWebmail";
        // With no address, the title shows the failure text instead.
        Text = _address.Length == 0 ? Strings.Get("Webmail_CouldNotOpen") : _address;
        StartPosition = FormStartPosition.CenterParent;
        Size = new Size(1100, 800);
        MinimumSize = new Size(640, 480);
        ShowIcon = false;
        BackColor = Color.White;

        _message.Name = "LabelChurchWebmail";
        _message.Dock = DockStyle.Fill;
        _message.BackColor = Color.White;
        _message.ForeColor = Color.Black;
        _message.Font = new Font("Segoe UI", 16f);
        _message.TextAlign = ContentAlignment.MiddleCenter;
        _message.Padding = new Padding(24);
        _message.Visible = false;
        _message.Text = Strings.Get("Webmail_CouldNotOpen");

        WebView2Release.Watch(_page);
        Controls.Add(_page);
        // Added last, so it goes where the mailbox should appear if the engine cannot load.
        Controls.Add(_message);

        if (_browse)
        {
            // Only browsing windows start the browser, and only once the form is shown.
            Shown += async (_, _) => await StartAsync().ConfigureAwait(true);
        }
    }

    /// <summary>
    /// Starts the browser in the account's profile folder and opens the mailbox, or shows the
    /// failure message when that is not possible.
    /// </summary>
    private async Task StartAsync()
    {
        // A missing URL goes straight to the failure message, with nothing logged.
        if (IsDisposed || !_browse || _url.Length == 0)
        {
            ShowFailure();
            return;
        }

        var folder = ChurchWebmail.ProfileFolder(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            _address);

        try
        {
            await OpenBrowserAsync(folder).ConfigureAwait(true);
        }
        catch (Exception ex) when (SharedWebViewEnvironment.IsFolderInUse(ex))
        {
            // The profile folder is in use, so a spare folder is tried instead.
            try
            {
                // Trimming trailing separators puts the suffix on the folder name itself, so
                // "C:\p\a\" becomes "C:\p\a-spare" rather than a subfolder.
                await OpenBrowserAsync(folder.TrimEnd('\\', '/') + "-spare").ConfigureAwait(true);
            }
            catch (Exception again)
            {
                LogOpenFailure(again);
                ShowFailure();
            }
        }
        catch (Exception ex)
        {
            GraphicsWebView.Note(ex, "Church webmail", _address);
            LogOpenFailure(ex);
            ShowFailure();
        }
    }

    private async Task OpenBrowserAsync(string folder)
    {
        Directory.CreateDirectory(folder);
        var session = GraphicsDeviceSession.Current;
        // An empty argument string means null options, so the environment uses its defaults.
        var options = session.BrowserArguments.Length == 0 ? null : new CoreWebView2EnvironmentOptions(session.BrowserArguments);
        var environment = await CoreWebView2Environment.CreateAsync(null, folder, options).ConfigureAwait(true);
        await _page.EnsureCoreWebView2Async(environment).ConfigureAwait(true);
        // The form may have closed during the awaits above, so nothing is wired up then.
        if (IsDisposed || _page.CoreWebView2 == null)
        {
            return;
        }

        // The handler is attached before Navigate so that the first load is also caught.
        _page.CoreWebView2.NavigationCompleted += OnNavigationCompleted;
        _page.CoreWebView2.Navigate(_url);
    }

    /// <summary>Tries to sign the mailbox in after each page load until the form was submitted.</summary>
    private async void OnNavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        // Failed loads are skipped, but every successful load retries the script until it reports
        // a submission.
        if (_signInDone || IsDisposed || _page.CoreWebView2 == null || !e.IsSuccess)
        {
            return;
        }

        var script = ChurchWebmail.RoundcubeSignInScript(_address, _password);
        // A null script means there is nothing to fill, so the page is left for the person.
        if (script == null)
        {
            return;
        }

        try
        {
            var result = await _page.CoreWebView2.ExecuteScriptAsync(script).ConfigureAwait(true);
            // The result is the script's return value as JSON text; any occurrence of "submitted"
            // counts.
            if (result != null && result.Contains("submitted", StringComparison.Ordinal))
            {
                _signInDone = true;
            }
        }
        catch (Exception)
        {
            // The person can still sign in by hand.
            SimpleFileLogger.LogWarning("The mailbox page could not fill the sign-in form for " + _address + ".");
        }
    }

    private void ShowFailure()
    {
        if (IsDisposed)
        {
            return;
        }

        // Hiding the page lets the docked label fill the whole window.
        _page.Visible = false;
        _message.Visible = true;
        _message.BringToFront();
    }

    private void LogOpenFailure(Exception ex)
    {
        var message = FormsMailboxLogin.WithoutSecret(ex.Message, _password);
        var prefix = "The mailbox window could not open for " + _address + ". " + message;
        // If removing the password changed the message, the exception object is not passed on, so
        // its unredacted text stays out of the log.
        if (!string.Equals(message, (ex.Message ?? string.Empty), StringComparison.Ordinal))
        {
            SimpleFileLogger.LogError(prefix);
        }
        else
        {
            SimpleFileLogger.LogError(prefix, ex);
        }
    }
}
