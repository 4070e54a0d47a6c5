/*
 * Pulls a song's ChordPro chart out of a WebView2 page by trying several routes in turn and
 * returning the first text that passes the ChordPro checks. CaptureAsync first reads the rendered
 * page text, then runs an in-page fetch of the chord API through DevTools, then clicks the page's
 * ChordPro item while watching downloads, new windows and network responses, and finally rereads
 * the page or fetches a popup address over HTTP. Local event handlers hand their results back
 * through three completion sources that the sequence polls or awaits; handlers are attached before
 * the first step and detached in finally, where the temp download file is removed. The public
 * helpers build the API request, unwrap and vet response bodies, match a chart to lyric sections
 * and transpose a chart to a saved key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;

namespace PrineZo
{
    /// <summary>
    /// Reads a SongSelect song as ChordPro text from the loaded WebView page.
    ///
    /// <para>Script runs in the WebView page and clicks the visible ChordPro item once
    /// per song page, and again after the page path has changed.</para>
    /// </summary>
    public static class SongSelectChordPro
    {
        /// <summary>
        /// Click script, run repeatedly by CaptureAsync. It answers 'chordpro' after clicking,
        /// 'wait' once a click has already happened on the current path, and 'none' when no
        /// matching visible item exists. The click flag lives on window and is reset whenever
        /// location.pathname changes, so each song page allows one new click. An element's label
        /// joins aria-label, title, href and visible text, so a link whose href mentions chordpro
        /// matches even if its text does not; an element only counts when it is not aria-hidden and
        /// has a non-zero box.
        /// </summary>
        public const string Script =
            "(function(){\r\n"
            + "  function clean(s){ return (s||'').replace(/\\s+/g,' ').trim(); }\r\n"
            + "  function labelOf(el){\r\n"
            + "    var bits = '';\r\n"
            + "    try { bits += ' ' + (el.getAttribute('aria-label')||''); } catch (e) {}\r\n"
            + "    try { bits += ' ' + (el.getAttribute('title')||''); } catch (e2) {}\r\n"
            + "    try { bits += ' ' + (el.getAttribute('href')||''); } catch (e3) {}\r\n"
            + "    try { bits += ' ' + (el.innerText || el.textContent || ''); } catch (e4) {}\r\n"
            + "    return clean(bits);\r\n"
            + "  }\r\n"
            + "  function visible(el){\r\n"
            + "    if (!el || el.getAttribute('aria-hidden') === 'true') return false;\r\n"
            + "    var r = el.getBoundingClientRect();\r\n"
            + "    return r.width > 0 && r.height > 0;\r\n"
            + "  }\r\n"
            + "  function pathKey(){\r\n"
            + "    try { return location.pathname || ''; } catch (e) { return ''; }\r\n"
            + "  }\r\n"
            + "  var key = pathKey();\r\n"
            + "  if (window.__swCpPath !== key){\r\n"
            + "    window.__swCpPath = key;\r\n"
            + "    window.__swCpMenu = 0;\r\n"
            + "    window.__swCpClick = 0;\r\n"
            + "  }\r\n"
            + "  if (window.__swCpClick) return 'wait';\r\n"
            + "  function findChordPro(){\r\n"
            + "    var nodes = document.querySelectorAll('a, button, [role=\"menuitem\"], [role=\"option\"]');\r\n"
            + "    for (var i=0;i<nodes.length;i++){\r\n"
            + "      var label = labelOf(nodes[i]);\r\n"
            + "      if (!/chord\\s*pro/i.test(label)) continue;\r\n"
            + "      if (/^download(\\s+lyrics)?$/i.test(label)) continue;\r\n"
            + "      if (!visible(nodes[i])) continue;\r\n"
            + "      return nodes[i];\r\n"
            + "    }\r\n"
            + "    return null;\r\n"
            + "  }\r\n"
            + "  var item = findChordPro();\r\n"
            + "  if (item && typeof item.click === 'function'){\r\n"
            + "    window.__swCpClick = 1;\r\n"
            + "    try { item.click(); } catch (e) {}\r\n"
            + "    return 'chordpro';\r\n"
            + "  }\r\n"
            + "  return 'none';\r\n"
            + "})()";

        /// <summary>
        /// Collects text from the shadow root of the element with id ChordSheetViewerContainer,
        /// when present, and then the body text, joined by a newline; ExecuteScriptAsync hands this
        /// back JSON-encoded, and Unwrap decodes it.
        /// </summary>
        private const string PageTextScript =
            "(function(){\r\n"
            + "  function textOf(node){\r\n"
            + "    try { return (node && (node.innerText || node.textContent)) || ''; }\r\n"
            + "    catch (e) { return ''; }\r\n"
            + "  }\r\n"
            + "  var bits = [];\r\n"
            + "  try {\r\n"
            + "    var box = document.getElementById('ChordSheetViewerContainer');\r\n"
            + "    if (box && box.shadowRoot) bits.push(textOf(box.shadowRoot));\r\n"
            + "  } catch (e2) {}\r\n"
            + "  bits.push(textOf(document.body));\r\n"
            + "  return bits.join('\\n');\r\n"
            + "})()";

        /// <summary>
        /// Captures the song number from a path such as /songs/1234567/some-title; /songs/12 fails
        /// because at least three digits are required.
        /// </summary>
        private static readonly Regex SongNumberPath = new Regex(
            @"^/songs/(\d{3,9})(/|$)",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
        /// <summary>
        /// The whole trimmed value must be 3 to 9 digits, so "12" or "1234a" is rejected.
        /// </summary>
        private static readonly Regex SongDigits = new Regex(
            @"^\d{3,9}$",
            RegexOptions.CultureInvariant | RegexOptions.Compiled);
        /// <summary>
        /// Extended filename* form of Content-Disposition; an optional UTF-8 charset and language
        /// prefix is skipped, so filename*=UTF-8''my%20song.pro captures my%20song.pro, which
        /// CleanName later unescapes to "my song.pro".
        /// </summary>
        private static readonly Regex FileNameStar = new Regex(
            @"filename\*\s*=\s*(?:(?:UTF-8|utf-8)'[^']*')?([^;]+)",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
        /// <summary>
        /// Plain filename= form, quoted or running to the next semicolon; DownloadName tries it
        /// only after the star form fails.
        /// </summary>
        private static readonly Regex FileNamePlain = new Regex(
            @"filename\s*=\s*(""[^""]*""|[^;]+)",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);

        /// <summary>
        /// Returns ChordPro text or an empty string and does not throw for capture failures.
        /// ConfigureAwait(true) keeps continuations on the calling context, where the WebView2
        /// object has to be used.
        /// </summary>
        public static async Task<string> CaptureAsync(
            CoreWebView2 core,
            int attempts = 6,
            string? songNumber = null,
            string? key = null)
        {
            if (core is null)
                return string.Empty;

            // An attempts value of 0 or less still gives one click attempt.
            var tries = Math.Max(1, attempts);
            // A unique temp path; OnDownload redirects any download into it and finally deletes
            // it.
            var path = Path.Combine(
                Path.GetTempPath(),
                "lorlevel-chordpro-" + Guid.NewGuid().ToString("N") + ".pro");
            // RunContinuationsAsynchronously keeps the awaiting capture code from running inline
            // inside the WebView2 event callbacks that call TrySetResult.
            var captured = new TaskCompletionSource<string>(
                TaskCreationOptions.RunContinuationsAsynchronously);
            var pageBody = new TaskCompletionSource<string>(
                TaskCreationOptions.RunContinuationsAsynchronously);
            var popup = new TaskCompletionSource<string>(
                TaskCreationOptions.RunContinuationsAsynchronously);
            // Handlers are attached before the first step so that the network response from the
            // in-page fetch in AskAsync is also seen by OnResponse and can fill pageBody.
            core.DownloadStarting += OnDownload;
            core.NewWindowRequested += OnNewWindow;
            core.WebResourceResponseReceived += OnResponse;
            var askFailed = false;
            try
            {
                var direct = await ReadPageAsync(core).ConfigureAwait(true);
                if (direct.Length > 0)
                    return direct;
                // Failed is kept only to decide whether an empty final result is logged as a
                // failure.
                var ask = await AskAsync(core, songNumber, key).ConfigureAwait(true);
                if (ask.Text.Length > 0)
                    return ask.Text;
                if (ask.Failed)
                    askFailed = true;
                // The fetch made by AskAsync may have been caught by OnResponse even when its own
                // answer was unusable.
                if (pageBody.Task.IsCompletedSuccessfully)
                {
                    var body = await pageBody.Task.ConfigureAwait(true);
                    if (ChordPro.LooksLike(body))
                        return body;
                }
                // Stops once a download or a matching response has arrived. A 'none' or empty
                // answer keeps trying on the first two attempts and breaks from the third, so with
                // six tries and no item the script runs three times; 'wait' or 'chordpro' keeps
                // polling every 350 ms until tries run out.
                for (var attempt = 0; attempt < tries; attempt++)
                {
                    if (captured.Task.IsCompleted || pageBody.Task.IsCompleted)
                        break;
                    try
                    {
                        var json = await core.ExecuteScriptAsync(Script).ConfigureAwait(true);
                        // ExecuteScriptAsync returns a JSON string literal, so "\"none\"" is
                        // reduced to none by trimming the quotes.
                        var state = (json ?? string.Empty).Trim().Trim('"');
                        if (state == "none" || state.Length == 0)
                        {
                            if (attempt >= 2)
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A script error ends the click loop but the later fallbacks still run.
                        SimpleFileLogger.LogWarning(
                            "SongSelect ChordPro could not be requested. " + ex.Message);
                        break;
                    }
                    await Task.Delay(350).ConfigureAwait(true);
                }
                // Waits at most 2.5 seconds more for a download, a response body or a popup
                // request.
                if (!captured.Task.IsCompleted && !pageBody.Task.IsCompleted)
                    await Task.WhenAny(captured.Task, pageBody.Task, popup.Task, Task.Delay(2500))
                        .ConfigureAwait(true);
                var downloaded = await ReadDownloadAsync(captured, path).ConfigureAwait(true);
                if (downloaded.Length > 0)
                    return downloaded;
                if (pageBody.Task.IsCompletedSuccessfully)
                {
                    var body = await pageBody.Task.ConfigureAwait(true);
                    if (ChordPro.LooksLike(body))
                        return body;
                }
                // The click may have opened the chart in the page itself, so the page text is read
                // again.
                var fallback = await ReadPageAsync(core).ConfigureAwait(true);
                if (fallback.Length > 0)
                    return fallback;
                // A new-window request only yields an address; its content is fetched over HTTP.
                if (popup.Task.IsCompletedSuccessfully)
                {
                    var address = await popup.Task.ConfigureAwait(true);
                    if (address.Length > 0)
                    {
                        return await ReadPopupAsync(core, address).ConfigureAwait(true);
                    }
                }
                // A plain miss stays silent; the warning is written only when the API request
                // itself reported a failure.
                if (askFailed)
                    LogFailure();
                return string.Empty;
            }
            catch (Exception)
            {
                // Any unexpected error yields an empty result; finally still detaches the handlers
                // and removes the temp file.
                LogFailure();
                return string.Empty;
            }
            finally
            {
                // Detaching stops later navigations from completing these already-finished sources
                // or redirecting downloads into the deleted path.
                core.DownloadStarting -= OnDownload;
                core.NewWindowRequested -= OnNewWindow;
                core.WebResourceResponseReceived -= OnResponse;
                try
                {
                    // A file that cannot be removed is only logged, so cleanup never changes the
                    // returned result.
                    if (File.Exists(path))
                        File.Delete(path);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning(
                        "SongSelect ChordPro download could not be removed. " + ex.Message);
                }
            }

            // Every download started during the capture is redirected to the temp path and Handled
            // hides the default download UI; the content is only accepted later if
            // ReadDownloadAsync finds ChordPro in it. Completed sets the path, Interrupted sets an
            // empty string.
            void OnDownload(object? sender, CoreWebView2DownloadStartingEventArgs e)
            {
                try
                {
                    e.ResultFilePath = path;
                    e.Handled = true;
                    var operation = e.DownloadOperation;
                    operation.StateChanged += (changedSender, args) =>
                    {
                        if (operation.State == CoreWebView2DownloadState.Completed)
                            captured.TrySetResult(path);
                        else if (operation.State == CoreWebView2DownloadState.Interrupted)
                            captured.TrySetResult(string.Empty);
                    };
                    // The download may already be complete before the StateChanged subscription
                    // exists, so the state is checked once directly.
                    if (operation.State == CoreWebView2DownloadState.Completed)
                        captured.TrySetResult(path);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("SongSelect ChordPro download could not start. " + ex.Message);
                    captured.TrySetResult(string.Empty);
                }
            }

            // Handled stops the WebView from opening the window; only its address is kept, and a
            // missing address becomes an empty string.
            void OnNewWindow(object? sender, CoreWebView2NewWindowRequestedEventArgs e)
            {
                try
                {
                    e.Handled = true;
                    popup.TrySetResult(e.Uri ?? string.Empty);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("SongSelect ChordPro popup could not be read. " + ex.Message);
                    popup.TrySetResult(string.Empty);
                }
            }

            // Filters responses first, then reads the body without awaiting; ReadResponseAsync
            // logs its own errors, so nothing escapes into the event.
            void OnResponse(object? sender, CoreWebView2WebResourceResponseReceivedEventArgs e)
            {
                if (!IsChordDownload(e))
                    return;
                _ = ReadResponseAsync(e, pageBody);
            }
        }

        /// <summary>True for a ChordPro text response, not a page or image.</summary>
        private static bool IsChordDownload(CoreWebView2WebResourceResponseReceivedEventArgs e)
        {
            // Non-2xx responses and HTML, image, script or CSS content types are rejected; a
            // missing Content-Type passes and the decision falls to the file name or path.
            try
            {
                if (e.Response is null || e.Response.StatusCode < 200 || e.Response.StatusCode >= 300)
                    return false;
                var address = e.Request?.Uri ?? string.Empty;
                var type = Header(e, "Content-Type");
                var disposition = Header(e, "Content-Disposition");
                if (type.Contains("text/html", StringComparison.OrdinalIgnoreCase)
                    || type.StartsWith("image/", StringComparison.OrdinalIgnoreCase)
                    || type.Contains("javascript", StringComparison.OrdinalIgnoreCase)
                    || type.Contains("text/css", StringComparison.OrdinalIgnoreCase))
                    return false;
                return MatchesChordDownload(address, disposition);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "SongSelect ChordPro response could not be checked. " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Any failure to read the header becomes an empty string so the caller's string checks
        /// still work.
        /// </summary>
        private static string Header(CoreWebView2WebResourceResponseReceivedEventArgs e, string name)
        {
            try
            {
                return e.Response?.Headers.GetHeader(name) ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static bool IsSongSelectHost(Uri uri)
        {
            var host = uri.IdnHost;
            return host.Equals("songselect.ccli.com", StringComparison.OrdinalIgnoreCase)
                || host.EndsWith(".songselect.ccli.com", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Continues off the UI context; the first body that ChordProBody accepts wins through
        /// TrySetResult, and later responses return early once pageBody is complete.
        /// </summary>
        private static async Task ReadResponseAsync(
            CoreWebView2WebResourceResponseReceivedEventArgs e,
            TaskCompletionSource<string> pageBody)
        {
            try
            {
                if (pageBody.Task.IsCompleted || e.Response is null
                    || e.Response.StatusCode < 200 || e.Response.StatusCode >= 300)
                    return;
                using var stream = await e.Response.GetContentAsync().ConfigureAwait(false);
                if (stream is null)
                    return;
                using var reader = new StreamReader(stream);
                var text = await reader.ReadToEndAsync().ConfigureAwait(false);
                var body = ChordProBody(text);
                if (body.Length > 0)
                    pageBody.TrySetResult(body);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("SongSelect ChordPro page could not be read. " + ex.Message);
            }
        }

        /// <summary>
        /// Accepts the file only when the download completed with a non-empty path, the file exists
        /// and its text looks like ChordPro.
        /// </summary>
        private static async Task<string> ReadDownloadAsync(TaskCompletionSource<string> captured, string path)
        {
            if (!captured.Task.IsCompletedSuccessfully || !File.Exists(path))
                return string.Empty;
            var captureResult = await captured.Task.ConfigureAwait(false);
            if (captureResult.Length == 0)
                return string.Empty;
            var downloaded = await File.ReadAllTextAsync(path).ConfigureAwait(false);
            return ChordPro.LooksLike(downloaded) ? downloaded : string.Empty;
        }

        /// <summary>
        /// The page text must carry ChordPro directives and no HTML markers; otherwise the result
        /// is empty.
        /// </summary>
        private static async Task<string> ReadPageAsync(CoreWebView2 core)
        {
            try
            {
                var raw = await core.ExecuteScriptAsync(PageTextScript).ConfigureAwait(true);
                var text = Unwrap(raw);
                return IsChordProPage(text) ? text : string.Empty;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "SongSelect ChordPro page text could not be read. " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Uses its own HttpClient with an 8-second timeout. WebView cookies are attached only when
        /// the address is on the SongSelect host, joined as "a=1; b=2" in a single Cookie header.
        /// </summary>
        private static async Task<string> ReadPopupAsync(CoreWebView2 core, string address)
        {
            try
            {
                if (!Uri.TryCreate(address, UriKind.Absolute, out var uri))
                    return string.Empty;
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(8) };
                if (IsSongSelectHost(uri))
                {
                    var cookies = await core.CookieManager.GetCookiesAsync(address).ConfigureAwait(true);
                    if (cookies.Count > 0)
                        client.DefaultRequestHeaders.TryAddWithoutValidation(
                            "Cookie",
                            string.Join("; ", cookies.Select(cookie => cookie.Name + "=" + cookie.Value)));
                }
                var text = await client.GetStringAsync(uri).ConfigureAwait(true);
                return ChordPro.LooksLike(text) ? text : string.Empty;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "SongSelect ChordPro popup could not be read. " + ex.Message);
                return string.Empty;
            }
        }

        public static string ChordProRequest(string? pageAddress, string? songNumber, string? key)
        {
            if (!Uri.TryCreate(pageAddress, UriKind.Absolute, out var uri) || !IsSongSelectHost(uri))
                return string.Empty;
            // A valid explicit song number wins; an invalid one such as "12" falls back to the
            // number in the page path.
            var digits = Digits(songNumber);
            if (digits.Length == 0)
            {
                var match = SongNumberPath.Match(uri.AbsolutePath);
                digits = match.Success ? match.Groups[1].Value : string.Empty;
            }
            if (digits.Length == 0)
                return string.Empty;
            var query = new StringBuilder();
            query.Append("songNumber=").Append(Uri.EscapeDataString(digits));
            var keyPhrase = RequestKey(key);
            if (keyPhrase.Length > 0)
                query.Append("&key=").Append(Uri.EscapeDataString(keyPhrase));
            query.Append("&style=Standard&columns=1");
            // UriBuilder starts from the scheme and host only, so the page's path and query are
            // not carried over.
            var builder = new UriBuilder(uri.Scheme, uri.IdnHost)
            {
                Path = "/api/GetSongChordPro",
                Query = query.ToString(),
            };
            if (!uri.IsDefaultPort)
                builder.Port = uri.Port;
            return builder.Uri.AbsoluteUri;
        }

        /// <summary>
        /// A JSON answer such as {"payload":"{title: X}\n[G]Hi"} is reduced to its payload before
        /// the ChordPro check. If the JSON has no usable payload, the raw text itself is tested,
        /// which normally fails for JSON.
        /// </summary>
        public static string ChordProBody(string? response)
        {
            var text = (response ?? string.Empty).Trim();
            if (text.Length == 0)
                return string.Empty;
            if (text.StartsWith('{') || text.StartsWith('['))
            {
                var payload = Payload(text);
                if (payload.Length > 0)
                    return ChordPro.LooksLike(payload) ? payload : string.Empty;
            }
            return ChordPro.LooksLike(text) ? text : string.Empty;
        }

        /// <summary>
        /// Returns the lyrics unchanged in every case. Found is true whenever the parsed chart text
        /// is non-empty, even when Matched is 0. Matched counts the blocks from KeepChordOnly whose
        /// StageChords contain any non-whitespace character.
        /// </summary>
        public static SongSelectChordPlacement Place(string? lyrics, string? chordPro)
        {
            var text = lyrics ?? string.Empty;
            if (!ChordPro.LooksLike(chordPro))
                return new SongSelectChordPlacement(text, string.Empty, false, 0);
            var song = ChordPro.Parse(chordPro!);
            if (song.ChartText.Length == 0)
                return new SongSelectChordPlacement(text, string.Empty, false, 0);
            var sections = SongLyricSections.Parse(text);
            var chart = SongStageChart.Realign(song.ChartText, sections);
            var matched = 0;
            foreach (var block in SongStageChart.KeepChordOnly(sections, chart))
            {
                if (HasChordMarks(block.StageChords))
                    matched++;
            }
            return new SongSelectChordPlacement(text, chart, true, matched);
        }

        /// <summary>
        /// Writes the matched section count with invariant culture, so the number format does not
        /// depend on the machine locale.
        /// </summary>
        public static void LogImport(SongSelectChordPlacement placement)
        {
            if (placement.Found)
                SimpleFileLogger.LogInfo(
                    "SongSelect chords found. " + placement.Matched.ToString(CultureInfo.InvariantCulture) + " sections matched.");
            else
                SimpleFileLogger.LogInfo("SongSelect chords were not found. 0 sections matched.");
        }

        /// <summary>
        /// Used by CaptureAsync when the API request failed or an unexpected error occurred.
        /// </summary>
        public static void LogFailure()
        {
            SimpleFileLogger.LogWarning("SongSelect chords could not be read.");
        }

        /// <summary>Named chord or text response only, not a generic image or page.</summary>
        public static bool MatchesChordDownload(string? address, string? contentDisposition)
        {
            if (IsChordFileName(DownloadName(contentDisposition)))
                return true;
            if (IsChordFileName(PathFileName(address)))
                return true;
            if (!Uri.TryCreate(address, UriKind.Absolute, out var uri))
                return false;
            var path = Uri.UnescapeDataString(uri.AbsolutePath);
            foreach (var segment in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                if (segment.Equals("GetSongChordPro", StringComparison.OrdinalIgnoreCase)
                    || segment.Equals("chordpro", StringComparison.OrdinalIgnoreCase)
                    || segment.Equals("chord-pro", StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only the text after the last dot counts: "a.b.PRO" passes, while "song", "song." and
        /// "song.pro.txt" fail.
        /// </summary>
        public static bool IsChordFileName(string? fileName)
        {
            var name = (fileName ?? string.Empty).Trim().Trim('"');
            var dot = name.LastIndexOf('.');
            if (dot < 0 || dot >= name.Length - 1)
                return false;
            var ext = name.Substring(dot + 1);
            return ext.Equals("pro", StringComparison.OrdinalIgnoreCase)
                || ext.Equals("cho", StringComparison.OrdinalIgnoreCase)
                || ext.Equals("crd", StringComparison.OrdinalIgnoreCase)
                || ext.Equals("chordpro", StringComparison.OrdinalIgnoreCase)
                || ext.Equals("chopro", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs the page script through the given callback.
        ///
        /// <para>An answer that does not arrive within the timeout, or a callback that
        /// throws, cancels the work and counts as a failure.</para>
        /// </summary>
        public static async Task<SongSelectChordAsk> AskPageAsync(
            Func<string, CancellationToken, Task<string?>> run,
            string? script,
            TimeSpan timeout)
        {
            // The token is passed to run and is cancelled on timeout or error. Cancelling only
            // signals the token; the abandoned task is not awaited again.
            using var cancel = new CancellationTokenSource();
            try
            {
                var work = run(script ?? string.Empty, cancel.Token);
                var done = await Task.WhenAny(work, Task.Delay(timeout)).ConfigureAwait(false);
                if (!ReferenceEquals(done, work))
                {
                    cancel.Cancel();
                    return new SongSelectChordAsk(string.Empty, true);
                }
                // A null result from run is turned into a failure by ReadAsk.
                var resolved = await work.ConfigureAwait(false);
                return ReadAsk(resolved);
            }
            catch (Exception)
            {
                cancel.Cancel();
                return new SongSelectChordAsk(string.Empty, true);
            }
        }

        /// <summary>Turns the page script text into a clean chord answer.</summary>
        public static SongSelectChordAsk ReadAsk(string? resolved)
        {
            if (resolved is null)
                return new SongSelectChordAsk(string.Empty, true);
            var raw = resolved.Trim();
            if (raw.Length == 0)
                return new SongSelectChordAsk(string.Empty, false);
            if (raw == "{}")
                return new SongSelectChordAsk(string.Empty, true);
            if (TryAskState(raw, out var state, out var body))
            {
                if (state.Equals("fail", StringComparison.OrdinalIgnoreCase))
                    return new SongSelectChordAsk(string.Empty, true);
                if (state.Equals("empty", StringComparison.OrdinalIgnoreCase))
                    return new SongSelectChordAsk(string.Empty, false);
                if (state.Equals("text", StringComparison.OrdinalIgnoreCase))
                    return FromBody(body);
                return new SongSelectChordAsk(string.Empty, true);
            }
            return FromBody(raw);
        }

        /// <summary>
        /// Takes <c>Runtime.evaluate</c> protocol JSON and returns its JavaScript value,
        /// or <c>null</c> when the page did not answer.
        ///
        /// <para>A string value is returned as is, a null value as an empty string and
        /// any other value as its raw JSON.</para>
        /// </summary>
        public static string? EvaluatedValue(string protocolJson)
        {
            // Error results, exceptions reported by the page and malformed JSON all give null; a
            // numeric value such as 3 comes back as the raw text "3".
            if (string.IsNullOrWhiteSpace(protocolJson))
                return null;
            try
            {
                using var document = JsonDocument.Parse(protocolJson);
                if (document.RootElement.TryGetProperty("exceptionDetails", out _))
                    return null;
                if (!document.RootElement.TryGetProperty("result", out var result))
                    return null;
                if (result.TryGetProperty("subtype", out var subtype)
                    && string.Equals(subtype.GetString(), "error", StringComparison.OrdinalIgnoreCase))
                    return null;
                if (!result.TryGetProperty("value", out var value))
                    return null;
                if (value.ValueKind == JsonValueKind.String)
                    return value.GetString();
                if (value.ValueKind == JsonValueKind.Null)
                    return string.Empty;
                return value.GetRawText();
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>Rejects an HTML page and requires chord markup.</summary>
        public static bool IsChordProPage(string? text)
        {
            // A plain substring test: "{c: Chorus}" or "{start_of_verse}" is enough, but any
            // "<html" or "<!DOCTYPE" anywhere rejects the text.
            var sample = text ?? string.Empty;
            if (sample.Contains("<html", StringComparison.OrdinalIgnoreCase)
                || sample.Contains("<!DOCTYPE", StringComparison.OrdinalIgnoreCase))
                return false;
            return sample.Contains("{title", StringComparison.OrdinalIgnoreCase)
                || sample.Contains("{key", StringComparison.OrdinalIgnoreCase)
                || sample.Contains("{comment", StringComparison.OrdinalIgnoreCase)
                || sample.Contains("{c:", StringComparison.OrdinalIgnoreCase)
                || sample.Contains("{soc", StringComparison.OrdinalIgnoreCase)
                || sample.Contains("{start_of_", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Refits the SongSelect chord file to the saved song key.
        ///
        /// <para>When the key written in the file differs from the saved key, every
        /// bracketed chord is transposed and the key line is replaced by the saved key.</para>
        /// </summary>
        public static string InSavedKey(string? chordPro, string? savedKey)
        {
            // The text is returned unchanged when it is not ChordPro, when the saved key
            // normalizes to empty, when the file has no key, or when the key difference is zero
            // steps.
            var text = chordPro ?? string.Empty;
            if (!ChordPro.LooksLike(text))
                return text;
            var wanted = SongKeys.Normalize(savedKey);
            if (wanted.Length == 0)
                return text;
            var song = ChordPro.Parse(text);
            var from = song.Key;
            if (from.Length == 0)
                return text;
            var steps = ChordPitch.ServiceSteps(from, wanted);
            if (steps == 0)
                return text;
            return TransposeFile(text, steps, ChordPitch.SpellingFor(wanted), wanted);
        }

        private static async Task<SongSelectChordAsk> AskAsync(CoreWebView2 core, string? songNumber, string? key)
        {
            // The request is built from the WebView's current address, so it only works while a
            // SongSelect page is loaded.
            var request = ChordProRequest(core.Source, songNumber, key);
            // A page that is not on the SongSelect host gives a not-failed empty answer, so
            // CaptureAsync does not log it as a failure.
            if (request.Length == 0 || !Uri.TryCreate(request, UriKind.Absolute, out var endpoint)
                || !IsSongSelectHost(endpoint))
                return new SongSelectChordAsk(string.Empty, false);
            // Only the path and query are given to the script, so the fetch is relative to the
            // page's own origin and carries its session.
            var script = FetchScript(endpoint.PathAndQuery);
            return await AskPageAsync(
                (expression, cancel) => EvaluateAsync(core, expression, cancel),
                script,
                TimeSpan.FromSeconds(8)).ConfigureAwait(true);
        }

        /// <summary>
        /// Asks DevTools for the script result.
        ///
        /// <para><c>awaitPromise</c> and <c>returnByValue</c> return the finished
        /// JSON string.</para>
        /// </summary>
        private static async Task<string?> EvaluateAsync(
            CoreWebView2 core,
            string expression,
            CancellationToken cancel)
        {
            // awaitPromise makes DevTools wait for the async script's promise, and returnByValue
            // returns the JSON string itself instead of an object handle.
            var parameters = new JsonObject
            {
                ["expression"] = expression,
                ["awaitPromise"] = true,
                ["returnByValue"] = true,
            };
            var protocolJson = await core.CallDevToolsProtocolMethodAsync(
                "Runtime.evaluate",
                parameters.ToJsonString()).ConfigureAwait(true);
            // The token is checked only after DevTools answers, so a late answer after a timeout
            // is discarded by throwing.
            cancel.ThrowIfCancellationRequested();
            return EvaluatedValue(protocolJson);
        }

        /// <summary>
        /// A page script that fetches the ChordPro URL, checks success, type and body.
        ///
        /// <para>The path and query are embedded as a JSON string. The host is checked
        /// first, the fetch runs with same-origin credentials, and HTML or an error answer
        /// is reported as a failure rather than written out as a chord file.</para>
        /// </summary>
        private static string FetchScript(string pathAndQuery)
        {
            // Serialization yields a quoted, escaped string literal, so characters in the query
            // cannot end the literal inside the script. With redirect set to manual, a redirect
            // gives a response whose ok is false, which is reported as fail.
            var relative = JsonSerializer.Serialize(pathAndQuery);
            return "(async function(){"
                + "function pack(state,body){"
                + "return JSON.stringify({state:state,body:body||''});}"
                + "var host='';try{host=location.hostname||'';}catch(e){return pack('fail');}"
                + "if(host!=='songselect.ccli.com'&&!host.endsWith('.songselect.ccli.com'))"
                + "return pack('fail');"
                + "try{"
                + "var res=await fetch(" + relative + ",{credentials:'same-origin',redirect:'manual'});"
                + "if(!res||!res.ok)return pack('fail');"
                + "var type='';try{type=(res.headers.get('content-type')||'').toLowerCase();}catch(e2){}"
                + "if(type.indexOf('text/html')>=0)return pack('fail');"
                + "var text='';try{text=await res.text();}catch(e3){return pack('fail');}"
                + "return pack('text',text);"
                + "}catch(e4){return pack('fail');}"
                + "})()";
        }

        /// <summary>
        /// Turns a chord request body into an answer.
        ///
        /// <para>A body of <c>{"isSuccess":false}</c> would unwrap to nothing and look
        /// like an empty song, so a rejected access stays a failure.</para>
        /// </summary>
        private static SongSelectChordAsk FromBody(string? body)
        {
            // A rejected-access body becomes a failure; any other body becomes text only if
            // ChordProBody accepts it, otherwise an empty not-failed answer.
            if (AccessDenied(body))
                return new SongSelectChordAsk(string.Empty, true);
            return new SongSelectChordAsk(ChordProBody(body), false);
        }

        /// <summary>
        /// Only a JSON object whose isSuccess is the literal false counts; a string "false", a
        /// missing property or malformed JSON returns false.
        /// </summary>
        private static bool AccessDenied(string? body)
        {
            var text = (body ?? string.Empty).Trim();
            if (text.Length == 0 || text[0] != '{')
                return false;
            try
            {
                using var document = JsonDocument.Parse(text);
                return document.RootElement.ValueKind == JsonValueKind.Object
                    && document.RootElement.TryGetProperty("isSuccess", out var success)
                    && success.ValueKind == JsonValueKind.False;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// Succeeds only for a JSON object with a non-empty string state; a missing or non-string
        /// body is left empty.
        /// </summary>
        private static bool TryAskState(string raw, out string state, out string body)
        {
            state = string.Empty;
            body = string.Empty;
            if (raw.Length == 0 || raw[0] != '{')
                return false;
            try
            {
                using var document = JsonDocument.Parse(raw);
                if (document.RootElement.ValueKind != JsonValueKind.Object
                    || !document.RootElement.TryGetProperty("state", out var stateEl)
                    || stateEl.ValueKind != JsonValueKind.String)
                    return false;
                state = stateEl.GetString() ?? string.Empty;
                if (document.RootElement.TryGetProperty("body", out var bodyEl)
                    && bodyEl.ValueKind == JsonValueKind.String)
                    body = bodyEl.GetString() ?? string.Empty;
                return state.Length > 0;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        private static string TransposeFile(string raw, int steps, string spelling, string savedKey)
        {
            // Line endings are normalized so that CRLF, CR and LF all split the same way; the
            // result is always joined with LF.
            var normalized = raw.Replace("\r\n", "\n", StringComparison.Ordinal)
                .Replace('\r', '\n');
            var output = new List<string>();
            foreach (var row in normalized.Split('\n'))
            {
                // The trimmed text is used only to spot the key line; other lines keep their own
                // spacing.
                var trimmed = row.Trim();
                if (trimmed.StartsWith("{key", StringComparison.OrdinalIgnoreCase))
                {
                    // The saved key is the authority, SongSelect key line is replaced.
                    output.Add("{key: " + savedKey + "}");
                    continue;
                }
                output.Add(TransposeBrackets(row, steps, spelling));
            }
            return string.Join('\n', output);
        }

        /// <summary>Transposes each bracketed chord token, keeps unusual chords and lyric text.</summary>
        private static string TransposeBrackets(string line, int steps, string spelling)
        {
            // Walks from bracket pair to bracket pair. Each inner text is trimmed; a recognised
            // chord is replaced by its transposed token, so spaces inside such brackets are
            // dropped, while anything else is copied verbatim. An unclosed bracket, as in "Hi [G",
            // leaves the rest of the line untouched.
            var builder = new StringBuilder(line.Length);
            var index = 0;
            while (index < line.Length)
            {
                var open = line.IndexOf('[', index);
                if (open < 0)
                {
                    builder.Append(line.AsSpan(index));
                    break;
                }
                var close = line.IndexOf(']', open + 1);
                if (close < 0)
                {
                    builder.Append(line.AsSpan(index));
                    break;
                }
                builder.Append(line.AsSpan(index, open - index));
                var inner = line[(open + 1) .. close];
                if (ChordPitch.IsChordToken(inner.Trim()))
                    builder.Append('[').Append(ChordPitch.TransposeToken(inner.Trim(), steps, spelling)).Append(']');
                else
                    builder.Append(line.AsSpan(open, close - open + 1));
                index = close + 1;
            }
            return builder.ToString();
        }

        /// <summary>Uses the first key of a slash pair, written with plain sharp and flat signs.</summary>
        private static string RequestKey(string? key)
        {
            // If the key normalizes to "C♯/D♭", the request key is "C#"; the flat and sharp
            // symbols become plain b and #.
            var normalized = SongKeys.Normalize(key);
            if (normalized.Length == 0)
                return string.Empty;
            return normalized.Split('/')[0].Trim().Replace('♯', '#').Replace('♭', 'b');
        }

        /// <summary>
        /// Called only for text that starts with { or [; an array root or an object without payload
        /// gives an empty string, and a non-string payload is returned as raw JSON.
        /// </summary>
        private static string Payload(string? raw)
        {
            try
            {
                using var document = JsonDocument.Parse(raw!);
                if (document.RootElement.ValueKind != JsonValueKind.Object
                    || !document.RootElement.TryGetProperty("payload", out var payload))
                    return string.Empty;
                if (payload.ValueKind == JsonValueKind.String)
                    return payload.GetString() ?? string.Empty;
                if (payload.ValueKind == JsonValueKind.Null || payload.ValueKind == JsonValueKind.Undefined)
                    return string.Empty;
                return payload.GetRawText();
            }
            catch (JsonException)
            {
                return string.Empty;
            }
        }

        private static string Digits(string? songNumber)
        {
            // Whitespace around the number is ignored; anything else invalid yields an empty
            // string.
            var value = (songNumber ?? string.Empty).Trim();
            return SongDigits.IsMatch(value) ? value : string.Empty;
        }

        private static string PathFileName(string? address)
        {
            if (string.IsNullOrWhiteSpace(address))
                return string.Empty;
            if (!Uri.TryCreate(address, UriKind.Absolute, out var uri))
                return CleanName(address);
            var path = Uri.UnescapeDataString(uri.AbsolutePath);
            var slash = path.LastIndexOf('/');
            return slash < 0 ? path : path.Substring(slash + 1);
        }

        /// <summary>
        /// The star form is preferred when both forms appear in the header; no match gives an empty
        /// string.
        /// </summary>
        private static string DownloadName(string? header)
        {
            var value = header ?? string.Empty;
            var star = FileNameStar.Match(value);
            if (star.Success)
                return CleanName(star.Groups[1].Value);
            var plain = FileNamePlain.Match(value);
            if (!plain.Success)
                return string.Empty;
            return CleanName(plain.Groups[1].Value);
        }

        private static string CleanName(string value)
        {
            // Quotes and spaces are stripped, the name is unescaped and only the part after the
            // last slash or backslash is kept, so "dir\a%2Epro" becomes "a.pro". If unescaping
            // throws, the trimmed name is returned as is.
            var name = value.Trim().Trim('"').Trim();
            try
            {
                name = Uri.UnescapeDataString(name);
            }
            catch (UriFormatException)
            {
                return name;
            }
            var slash = Math.Max(name.LastIndexOf('/'), name.LastIndexOf('\\'));
            return slash < 0 ? name : name.Substring(slash + 1);
        }

        /// <summary>
        /// True when the text has any non-whitespace character, so a block of only spaces does not
        /// count as matched.
        /// </summary>
        private static bool HasChordMarks(string chords)
        {
            foreach (var ch in chords)
            {
                if (!char.IsWhiteSpace(ch))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Decodes the JSON string that ExecuteScriptAsync returns; if decoding fails, only the
        /// outer quotes are stripped. A non-string result such as null is returned as its raw text,
        /// which IsChordProPage then rejects.
        /// </summary>
        private static string Unwrap(string? json)
        {
            var text = (json ?? string.Empty).Trim();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                try
                {
                    return JsonSerializer.Deserialize<string>(text) ?? string.Empty;
                }
                catch (JsonException)
                {
                    return text.Trim('"');
                }
            }
            return text;
        }
    }
}
