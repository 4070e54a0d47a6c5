using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// What the download menu script reports back: the trigger's address, whether that address asks for
/// sign-in, and whether the MP4 entry was clicked.
/// </summary>
public readonly record struct ChosenClipOffer(string Href, bool Blocked, bool Clicked);

/// <summary>
/// Pure decisions behind the Chosen clips viewer: address checks, clip titles, file names, progress
/// text and the script that opens the download menu. It holds no webview and no prompt, so a unit test
/// checks each path directly.
/// </summary>
public static class ChosenClip
{
    /// <summary>The canonical address of the one page this viewer belongs to.</summary>
    public const string PageUrl = "https://resources.comeandseefoundation.org/clips";

    /// <summary>The address fragment the service menu serves this screen under.</summary>
    public const string MenuToken = "chosen";

    /// <summary>The name the customiser knows this screen by.</summary>
    public const string MenuItemName = "MenuChosenClip";

    /// <summary>The group key the worship production runs under.</summary>
    public const string MainGroupKey = "Worship_InsertGroupMain";

    /// <summary>The label the staged media carries in the library.</summary>
    public const string LibraryTag = "The Chosen";

    /// <summary>The credit placed in the slides.</summary>
    public const string Credit = "The Chosen, Come and See Foundation";

    /// <summary>The host every clips address resolves under.</summary>
    public const string HostSuffix = "comeandseefoundation.org";

    /// <summary>The script use that puts the clip on screen while a plan runs.</summary>
    public const string SlidesUse = "Slides";

    /// <summary>The script use that reserves the stream for the clip.</summary>
    public const string StreamUse = "Stream";

    /// <summary>The status shown while the clip saves.</summary>
    public const string WaitingStatusKey = "Worship_ChosenClipStatus";

    /// <summary>The status shown when the clip was saved for the running plan.</summary>
    public const string SavedStatusKey = "Worship_ChosenClipSaved";

    /// <summary>The status shown when the clip was saved to the library without a plan running.</summary>
    public const string LibrarySavedStatusKey = "Worship_ChosenClipLibrarySaved";

    /// <summary>The status shown when the download was cancelled before it finished.</summary>
    public const string ClosedStatusKey = "Worship_ChosenClipClosed";

    /// <summary>The status shown when the download could not be stored.</summary>
    public const string FailedStatusKey = "Worship_ChosenClipFailed";

    /// <summary>The fallback title the screen is brought up under.</summary>
    public const string DefaultTitleKey = "Worship_ChosenClipDefaultTitle";

    /// <summary>The live progress note shown while a download runs.</summary>
    public const string ProgressKey = "Worship_ChosenClipProgress";

    /// <summary>The live count of bytes received, shown while no total length is known.</summary>
    public const string ProgressBytesKey = "Worship_ChosenClipProgressBytes";

    /// <summary>A percentage done meter for one clip.</summary>
    public const string ProgressMeterKey = "Worship_ChosenClipProgressMeter";

    /// <summary>The note shown as a marquee while a download runs with no length to meter.</summary>
    public const string ProgressMarqueeKey = "Worship_ChosenClipProgressMarquee";

    /// <summary>The prompt question behind a download.</summary>
    public const string DownloadAskKey = "Worship_ChosenClipDownloadAsk";

    /// <summary>The caption over that prompt.</summary>
    public const string DownloadAskCaptionKey = "Worship_ChosenClipDownloadAskCaption";

    /// <summary>The question behind a menu entry with no downloadable address.</summary>
    public const string DownloadMissingKey = "Worship_ChosenClipDownloadMissing";

    /// <summary>The question behind a download that asks for sign-in.</summary>
    public const string DownloadSignInKey = "Worship_ChosenClipDownloadSignIn";

    /// <summary>The question asked while downloads are already running.</summary>
    public const string DownloadBusyKey = "Worship_ChosenClipDownloadBusy";

    /// <summary>The shortest heading or title that can name a clip.</summary>
    public const int MinTitleChars = 3;

    /// <summary>
    /// The shortest run of hexadecimal characters, hyphens and spaces left aside, that reads as a hash
    /// rather than a name.
    /// </summary>
    public const int HashTitleChars = 16;

    /// <summary>The longest accepted base clip title after sanitising.</summary>
    public const int MaxFileNameChars = 80;

    /// <summary>The most numbered copies of one clip title before Destination stops looking for a free name.</summary>
    public const int MaxCopies = 50;

    /// <summary>The number the first numbered copy of a title gets.</summary>
    public const int FirstCopyNumber = 2;

    /// <summary>The red part of the navigation blue.</summary>
    public const int NavigationRed = 29;

    /// <summary>The green part of that blue.</summary>
    public const int NavigationGreen = 78;

    /// <summary>The blue part of that blue.</summary>
    public const int NavigationBluePart = 216;

    /// <summary>The partial-download suffix Chrome and Edge keep while a video is still being saved.</summary>
    public const string PartialCrdownload = ".crdownload";

    /// <summary>Firefox's partial-download suffix.</summary>
    public const string PartialDownload = ".partial";

    /// <summary>A generic incomplete-download suffix.</summary>
    public const string PartialTmp = ".tmp";

    /// <summary>The title used when a file gives nothing intelligible to read.</summary>
    public const string FallbackFileName = "The Chosen clip";

    /// <summary>The slot a clip occupies before it is stored.</summary>
    public const int NoInsertSlot = -1;

    /// <summary>The first media slot in the insert.</summary>
    public const int FirstSlot = 0;

    /// <summary>The starting value of the not-found scan Id.</summary>
    public const int LastMissingId = 0;

    /// <summary>The step between ids when walking through media items.</summary>
    public const int NextClipOffset = 1;

    /// <summary>The value that marks something as not stored.</summary>
    public const int NotStored = -1;

    /// <summary>The scale a percentage is measured on.</summary>
    public const int PercentScale = 100;

    /// <summary>What a download without a total length is worth as a percentage.</summary>
    public const int UnknownPercent = 0;

    /// <summary>The count of bytes in one kilobyte, used to form the progress note.</summary>
    public const int BytesPerKilobyte = 1024;

    /// <summary>The count of bytes in one megabyte, used to form the progress note.</summary>
    public const int BytesPerMegabyte = 1048576;

    /// <summary>What a download that has not sent its total length yet reports as the total.</summary>
    public const ulong UnknownByteCount = 0UL;

    /// <summary>What a download received before anything was written reports.</summary>
    public const long EmptyReceived = 0L;

    /// <summary>The suffix on a megabyte count.</summary>
    public const string MegabyteSuffix = " MB";

    /// <summary>The format of that megabyte count.</summary>
    public const string MegabyteFormat = "0.0";

    /// <summary>The suffix on a percentage count.</summary>
    public const string PercentMark = "%";

    /// <summary>The suffix on a kilobyte count.</summary>
    public const string KilobyteSuffix = " KB";

    /// <summary>The suffix on bytes below one kilobyte.</summary>
    public const string ByteSuffix = " B";

    /// <summary>How long the Saved confirmation stays before the viewer closes.</summary>
    public const int SavedPauseMilliseconds = 1500;

    /// <summary>How often the viewer looks for the menu entry to appear.</summary>
    public const int MenuPollMilliseconds = 400;

    /// <summary>How long the viewer waits for the menu to report back before giving up.</summary>
    public const int MenuContentTimeoutMilliseconds = 2000;

    /// <summary>The pointer index of the left mouse button.</summary>
    public const int PointerButton = 0;

    /// <summary>The pointer-down event name.</summary>
    public const string PointerDownEvent = "pointerdown";

    /// <summary>The pointer-up event name.</summary>
    public const string PointerUpEvent = "pointerup";

    /// <summary>The click event name.</summary>
    public const string ClickEvent = "click";

    /// <summary>The keyboard-down event name.</summary>
    public const string KeyDownEvent = "keydown";

    /// <summary>The Enter key code.</summary>
    public const string EnterKey = "Enter";

    /// <summary>The arrow-down key code.</summary>
    public const string ArrowDownKey = "ArrowDown";

    /// <summary>The escape key code.</summary>
    public const string EscapeKey = "Escape";

    /// <summary>The pointer type written into synthetic menu clicks.</summary>
    public const string PointerTypeMouse = "mouse";

    /// <summary>The aria attribute that tells a trigger which element it controls.</summary>
    public const string AriaControlsAttribute = "aria-controls";

    /// <summary>The menu content role.</summary>
    public const string MenuRole = "menu";

    /// <summary>The menu item role.</summary>
    public const string MenuItemRole = "menuitem";

    /// <summary>How long the viewer waits for a video element to report a duration and a frame.</summary>
    public const int ClipReadyTimeoutMilliseconds = 8000;

    /// <summary>How often the viewer re-checks a video element that has not reported its duration yet.</summary>
    public const int ClipReadyPollMilliseconds = 200;

    /// <summary>The pixels-per-second speed title marquees scroll at.</summary>
    public const int MarqueeSpeed = 30;

    /// <summary>The widest edge of the thumbnail derived from one video frame, in pixels.</summary>
    public const int ThumbnailLongEdge = 160;

    /// <summary>The one path segment the clips page uses for a single clip.</summary>
    public const string ClipsSegment = "clips";

    /// <summary>The number of path segments the clips page uses for a single clip.</summary>
    public const int ClipPathDepth = 2;

    /// <summary>The index of a clip's slug within its path segments.</summary>
    public const int ClipSlugIndex = 1;

    /// <summary>The path the service answers a download request on.</summary>
    public const string DownloadApiPath = "/api/download";

    /// <summary>The path fragment a download address carries when it asks for sign-in.</summary>
    public const string AuthPathMark = "/auth/";

    /// <summary>The only extension a clip downloads under.</summary>
    public const string Mp4Extension = ".mp4";

    /// <summary>The marker on the element that holds the clip's title.</summary>
    public const string ClipTitleTestId = "clip-title";

    /// <summary>The marker on the element the service menu hangs off.</summary>
    public const string DownloadMenuTestId = "clip-download-menu";

    /// <summary>The marker on the service menu's MP4 entry.</summary>
    public const string DownloadMp4TestId = "clip-download-mp4";

    /// <summary>The href the script reports once it clicked the MP4 entry.</summary>
    public const string DownloadClicked = "clicked";

    /// <summary>The viewer's one fixed navigation blue.</summary>
    public static Color NavigationBlue =>
        Color.FromArgb(NavigationRed, NavigationGreen, NavigationBluePart);

    /// <summary>True only for an address under the clips host.</summary>
    public static bool PageIsClips(string? pageUrl)
    {
        if (!Uri.TryCreate(pageUrl, UriKind.Absolute, out Uri? uri))
            return false;
        string host = uri.Host;
        // The host must equal the suffix or end in "." plus it, so a host that merely ends in the
        // same letters is rejected.
        return host.Equals(HostSuffix, StringComparison.OrdinalIgnoreCase)
            || host.EndsWith("." + HostSuffix, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The file name a completed download saved to, falling back on the address when the result path
    /// names no video. Empty when neither is a finished video.
    /// </summary>
    public static string DownloadName(string? resultPath, string? downloadUri)
    {
        // The result path is preferred; the address is used only when that path names no finished
        // video.
        string fileName = Path.GetFileName(resultPath ?? string.Empty);
        if (IsFinishedVideo(fileName))
            return fileName;
        if (Uri.TryCreate(downloadUri, UriKind.Absolute, out Uri? uri))
        {
            string fromAddress = Path.GetFileName(uri.LocalPath);
            if (IsFinishedVideo(fromAddress))
                return fromAddress;
        }
        return string.Empty;
    }

    /// <summary>
    /// True for a finished video file. A partial download holds only part of the video, so it is never
    /// treated as finished.
    /// </summary>
    public static bool IsFinishedVideo(string? fileName)
    {
        string value = fileName ?? string.Empty;
        // Partial suffixes are checked first, because a name such as "clip.mp4.crdownload" still
        // contains a video extension before the suffix.
        if (value.EndsWith(PartialCrdownload, StringComparison.OrdinalIgnoreCase)
            || value.EndsWith(PartialDownload, StringComparison.OrdinalIgnoreCase)
            || value.EndsWith(PartialTmp, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        return MediaVideoPrep.IsVideoFile(value);
    }

    /// <summary>
    /// Works out the clip's title: a usable document title first, then the file name.
    /// </summary>
    public static string ClipTitle(string? fileName, string? documentTitle)
    {
        return ClipTitle(fileName, documentTitle, null);
    }

    /// <summary>
    /// Works out the clip's title: a heading naming the clip first, then the page title, then the file.
    /// </summary>
    public static string ClipTitle(string? fileName, string? documentTitle, string? heading)
    {
        // The heading goes first because it names the clip itself, while the page title may carry
        // site suffixes or be generic.
        string fromHeading = StripSite(Words(heading ?? string.Empty));
        if (UsableTitle(fromHeading))
            return fromHeading;
        string fromTitle = StripSite(Words(documentTitle ?? string.Empty));
        if (UsableTitle(fromTitle))
            return fromTitle;
        // When neither text is usable, the cleaned file stem is the last choice, and it may be
        // empty.
        return CleanedFileTitle(fileName);
    }

    /// <summary>True only for a single clip under the clips host, not the catalogue or a download path.</summary>
    public static bool IsSingleClip(string? pageUrl)
    {
        // Checking the host first means a look-alike path on another host never counts as a clip.
        if (!PageIsClips(pageUrl) || !Uri.TryCreate(pageUrl, UriKind.Absolute, out Uri? uri))
            return false;
        string[] segments = uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
        // Exactly two segments are required, so "/clips" (the catalogue) and deeper paths under a
        // clip are both rejected.
        return segments.Length == ClipPathDepth
            && segments[0].Equals(ClipsSegment, StringComparison.OrdinalIgnoreCase)
            && segments[ClipSlugIndex].Length > 0;
    }

    /// <summary>True only for an https address under the clips host.</summary>
    public static bool IsClipDownload(string? href)
    {
        if (!Uri.TryCreate(href, UriKind.Absolute, out Uri? uri))
            return false;
        // Only https is accepted; an http address on the same host is refused.
        if (!uri.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
            return false;
        return PageIsClips(href);
    }

    /// <summary>
    /// Turns a file stem into a display title: separators to spaces, repeats collapsed, every word capitalised.
    /// Empty when the result is not a usable title.
    /// </summary>
    public static string CleanedFileTitle(string? fileName)
    {
        string stem = Path.GetFileNameWithoutExtension(fileName ?? string.Empty);
        var words = new System.Text.StringBuilder();
        bool gap = false;
        string trimmed = stem.Trim();
        for (int i = 0; i < trimmed.Length; i++)
        {
            char c = trimmed[i];
            // Underscores and hyphens count as word breaks, so "the_last-supper" becomes "The Last
            // Supper".
            char separated = c == '_' || c == '-' ? ' ' : c;
            if (char.IsWhiteSpace(separated))
            {
                if (!gap && words.Length > 0) { words.Append(' '); gap = true; }
                continue;
            }
            words.Append(separated);
            gap = false;
        }
        // The text is lowercased first because ToTitleCase leaves words that are all capitals
        // unchanged.
        string lower = words.ToString().Trim().ToLower(CultureInfo.CurrentCulture);
        string titled = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(lower);
        // A title that is still not usable comes back empty rather than as a poor name.
        return UsableTitle(titled) ? titled : string.Empty;
    }

    /// <summary>True only for an address at the clips service's download path.</summary>
    public static bool IsDownloadPath(string? pageUrl)
    {
        return Uri.TryCreate(pageUrl, UriKind.Absolute, out Uri? uri)
            && uri.AbsolutePath.StartsWith(DownloadApiPath, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Unwraps a script result into its text. A script result arrives JSON-encoded, so a string comes
    /// with its own quotes around escaped content.
    /// </summary>
    public static string ScriptText(string? raw)
    {
        string trimmed = (raw ?? string.Empty).Trim();
        // A script that returns nothing or undefined yields "null" or an empty result, and both
        // mean no text.
        if (trimmed.Length == 0 || trimmed.Equals("null", StringComparison.Ordinal))
            return string.Empty;
        try
        {
            // Deserialising removes the outer quotes and unescapes the content that the script
            // result carries.
            return JsonSerializer.Deserialize<string>(trimmed) ?? string.Empty;
        }
        catch (JsonException)
        {
            // When the result is not a JSON string, it falls back to the raw text with any outer
            // quotes removed.
            return trimmed.Trim('"');
        }
    }

    /// <summary>Reads the offer the download menu script reported back.</summary>
    public static ChosenClipOffer ReadOffer(string? scriptResult)
    {
        string text = ScriptText(scriptResult);
        if (text.Length == 0)
            return new ChosenClipOffer(string.Empty, false, false);
        try
        {
            using JsonDocument document = JsonDocument.Parse(text);
            JsonElement root = document.RootElement;
            string hrefValue;
            if (root.TryGetProperty("href", out JsonElement hrefElement))
            {
                hrefValue = hrefElement.GetString() ?? string.Empty;
            }
            else
            {
                hrefValue = string.Empty;
            }
            string href = hrefValue;
            // Only a literal JSON true counts as blocked; a missing flag or any other value reads
            // as not blocked.
            bool blocked = root.TryGetProperty("blocked", out JsonElement flag) && flag.ValueKind == JsonValueKind.True;
            // The script reports the clicked marker in the href field, so it is turned into the
            // flag and never passed on as an address.
            bool clicked = string.Equals(href, DownloadClicked, StringComparison.Ordinal);
            return new ChosenClipOffer(clicked ? string.Empty : href, blocked, clicked);
        }
        catch (JsonException)
        {
            // Output that cannot be parsed reads as an empty offer: no address, not blocked, not
            // clicked.
            return new ChosenClipOffer(string.Empty, false, false);
        }
    }

    /// <summary>
    /// The script run inside the live page to activate the clip's download trigger.
    ///
    /// It finds the trigger by its marker and reports a blocked download when the trigger's address asks
    /// for sign-in. Otherwise it opens the menu with pointer events and waits for the MP4 entry, found by
    /// its marker or by its text, and activates it. When no entry appears at once it tries the Enter and
    /// arrow keys, and gives up with Escape once the timeout has passed.
    /// </summary>
    public static string DownloadMenuScript()
    {
        // The numbers are formatted invariantly so that no culture's digit or group marks end up
        // inside the script.
        string poll = MenuPollMilliseconds.ToString(CultureInfo.InvariantCulture);
        string timeout = MenuContentTimeoutMilliseconds.ToString(CultureInfo.InvariantCulture);
        string buttonDown = PointerButton.ToString(CultureInfo.InvariantCulture);
        return
            "(function(){var trigger=document.querySelector('[data-testid=\"" + DownloadMenuTestId + "\"]');" +
            "if(!trigger){return JSON.stringify({href:'',blocked:false});}" +
            "var href=trigger.getAttribute('href')||'';" +
            "if(href.indexOf('" + AuthPathMark + "')>=0){return JSON.stringify({href:'',blocked:true});}" +
            "function pointerInit(){return {bubbles:true,cancelable:true,button:" + buttonDown + ",pointerType:'" + PointerTypeMouse + "'};}" +
            "function openTrigger(node){var init=pointerInit();node.dispatchEvent(new PointerEvent('" + PointerDownEvent + "',init));node.dispatchEvent(new PointerEvent('" + PointerUpEvent + "',init));node.dispatchEvent(new MouseEvent('" + ClickEvent + "',init));}" +
            "function pressKey(node,key){node.dispatchEvent(new KeyboardEvent('" + KeyDownEvent + "',{bubbles:true,cancelable:true,key:key,code:key}));}" +
            "function findItem(root){if(!root){return null;}var marked=root.querySelector('[data-testid=\"" + DownloadMp4TestId + "\"]');if(marked){return marked;}" +
            "var items=root.querySelectorAll('[role=\"" + MenuItemRole + "\"],a,button');for(var i=0;i<items.length;i++){var text=(items[i].innerText||items[i].textContent||'').toLowerCase();if(text.indexOf('" + Mp4Extension + "')>=0){return items[i];}}return null;}" +
            "function menuContent(node){var id=node.getAttribute('" + AriaControlsAttribute + "')||'';" +
            "if(id){var owned=document.getElementById(id);if(owned){return findItem(owned);}}" +
            "return findItem(document.querySelector('[role=\"" + MenuRole + "\"]'));}" +
            "function activateItem(node){openTrigger(node);}" +
            "openTrigger(trigger);" +
            "var started=Date.now();var keyed=false;" +
            "return new Promise(function(resolve){" +
            "function tick(){var item=menuContent(trigger);if(item){activateItem(item);resolve(JSON.stringify({href:'" + DownloadClicked + "',blocked:false}));return true;}return false;}" +
            "if(tick()){return;}" +
            "var timer=setInterval(function(){" +
            "if(tick()){clearInterval(timer);return;}" +
            "if(!keyed){keyed=true;pressKey(trigger,'" + EnterKey + "');pressKey(trigger,'" + ArrowDownKey + "');}" +
            "if(Date.now()-started>=" + timeout + "){clearInterval(timer);pressKey(trigger,'" + EscapeKey + "');resolve(JSON.stringify({href:'',blocked:false}));}" +
            "}," + poll + ");});})()";
    }

    /// <summary>A byte count as megabytes with one decimal.</summary>
    public static string MegabyteText(ulong bytes)
    {
        // The megabyte count is formatted in the current culture, so the decimal mark follows the
        // user's settings.
        return (bytes / (double)BytesPerMegabyte).ToString(MegabyteFormat, CultureInfo.CurrentCulture) + MegabyteSuffix;
    }

    /// <summary>
    /// The path a clip saves to: its title in the given folder, with an increasing number added when a
    /// file of that name is already there.
    /// </summary>
    public static string Destination(string folder, string title, string extension)
    {
        return Destination(folder, title, extension, null);
    }

    /// <summary>
    /// The path a clip saves to, avoiding both the files already on disk and any destinations other
    /// downloads have already reserved.
    /// </summary>
    public static string Destination(string folder, string title, string extension,
                                     IEnumerable<string>? reserved)
    {
        // Reserved paths compare without regard to case, matching the way Windows compares file
        // names.
        var claimed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (reserved != null)
            foreach (string r in reserved)
                if (!string.IsNullOrEmpty(r)) claimed.Add(r);

        string safeTitle = SafeFileName(title);
        // The extension may arrive with or without its dot, and either form yields one dot in the
        // result.
        string ext = extension.StartsWith(".", StringComparison.Ordinal) ? extension : "." + extension;

        string destination = Path.Combine(folder, safeTitle + ext);
        // Numbering starts at the first copy number, so the second file of a title is "Title 2",
        // the next "Title 3", and so on.
        int exists = FirstCopyNumber;
        // This bounds the search at MaxCopies numbered names; with both constants as shown, the
        // last name tried is "Title 51".
        int lastCopy = FirstCopyNumber + MaxCopies;
        // A name counts as taken when it is on disk or already reserved by another download, so
        // two downloads that start together never pick the same path.
        while ((File.Exists(destination) || claimed.Contains(destination)) && exists < lastCopy)
        {
            destination = Path.Combine(folder,
                safeTitle + " " + exists.ToString(CultureInfo.InvariantCulture) + ext);
            exists++;
        }

        // When every numbered name is taken, the last name tried comes back even though it is
        // taken, so the caller must cope with an existing file.
        return destination;
    }

    /// <summary>
    /// The key that identifies one in-flight download: its file name, or its address when there is no name.
    /// </summary>
    public static string DownloadKey(string? fileName, string? downloadUri)
    {
        // The file name is preferred as the key; the address is used only when there is no name,
        // so one download keeps one key.
        string name = Path.GetFileName(fileName ?? string.Empty).Trim();
        if (name.Length > 0)
            return name;
        return (downloadUri ?? string.Empty).Trim();
    }

    /// <summary>True only when the exact clip is already being downloaded.</summary>
    public static bool AlreadyDownloading(string? key, IEnumerable<string> active)
    {
        string wanted = (key ?? string.Empty).Trim();
        // A blank key never matches, so a download with neither a name nor an address is never
        // held back as a duplicate.
        if (wanted.Length == 0)
            return false;
        foreach (string value in active)
        {
            if (string.Equals(value, wanted, StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    /// <summary>
    /// A received byte count as an unsigned count. A negative reading counts as unknown rather than
    /// being read as a huge number.
    /// </summary>
    public static ulong ReceivedCount(long received)
    {
        // A negative reading would wrap to a huge unsigned value when cast, so it is reported as
        // the unknown count instead.
        return received >= EmptyReceived ? (ulong)received : UnknownByteCount;
    }

    /// <summary>
    /// The measure of one download in progress: a percentage when the total is known, and the amount
    /// received.
    /// </summary>
    public static ChosenClipProgress Measure(ulong received, ulong total)
    {
        // A zero total means the length is not known yet, so no percentage can be formed and only
        // the received amount is shown.
        if (total <= UnknownByteCount)
            return new ChosenClipProgress(false, UnknownPercent, ByteAmount(received));
        // Received is capped at the total so a server that sends more than it announced never
        // reads past one hundred percent.
        ulong sofar = received > total ? total : received;
        // Multiplying before dividing keeps whole-number precision, so 512 of 2048 bytes gives
        // 51200 / 2048 = 25 percent.
        ulong share = sofar * PercentScale / total;
        // The cap is kept as a guard, so the cast to int always receives a value no greater than
        // one hundred.
        int percent = share > PercentScale ? PercentScale : (int)share;
        return new ChosenClipProgress(true, percent, ByteAmount(sofar));
    }

    /// <summary>How much is already received, in the largest whole unit.</summary>
    public static string ByteAmount(ulong bytes)
    {
        if (bytes >= BytesPerMegabyte)
        {
            // Both operands are whole numbers, so the division truncates before the result becomes
            // a double; 1572864 bytes reads as "1 MB", not "1.5 MB".
            double megabytes = bytes / BytesPerMegabyte;
            return megabytes.ToString(CultureInfo.CurrentCulture) + MegabyteSuffix;
        }
        if (bytes >= BytesPerKilobyte)
        {
            // The same whole-number division applies here, so 1536 bytes reads as "1 KB".
            double kilobytes = bytes / BytesPerKilobyte;
            return kilobytes.ToString(CultureInfo.CurrentCulture) + KilobyteSuffix;
        }
        return bytes.ToString(CultureInfo.CurrentCulture) + ByteSuffix;
    }

    /// <summary>
    /// True only for a local path to a finished video that is not one of the plan's own cached copies.
    /// </summary>
    public static bool ReferenceIsShared(string? path)
    {
        string value = (path ?? string.Empty).Trim();
        if (value.Length == 0) return false;
        // Web addresses are excluded so that only files on this machine count as shared
        // references.
        if (value.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
            || value.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            return false;
        if (PlanAssetIdentity.IsCachePath(value)) return false;
        return IsFinishedVideo(value);
    }

    /// <summary>
    /// The outcome once a download ends: whether the plan takes the clip, and the status to show.
    /// </summary>
    public static ChosenClipDecision Decide(bool forPlan, bool downloadCompleted, bool stored)
    {
        // The checks run in order of failure: a download that did not complete reports closed even
        // when other flags are set.
        if (!downloadCompleted)
            return new ChosenClipDecision(false, ClosedStatusKey);
        if (!stored)
            return new ChosenClipDecision(false, FailedStatusKey);
        // A stored clip without a running plan goes to the library only, and the plan does not
        // take it.
        if (!forPlan)
            return new ChosenClipDecision(false, LibrarySavedStatusKey);
        return new ChosenClipDecision(true, SavedStatusKey);
    }

    private static string Words(string value)
    {
        return value.Replace('_', ' ').Trim();
    }

    private static string StripSite(string title)
    {
        string[] suffixes =
        {
            "- Clip - Come and See Foundation", "- Clip - Come and See", "| Come and See Foundation",
            "| Come and See", "- Come and See Foundation", "- Come and See", "- Clip",
        };
        string cleaned = title;
        foreach (string suffix in suffixes)
        {
            int at = cleaned.IndexOf(suffix, StringComparison.OrdinalIgnoreCase);
            // Only a suffix found after the first character is cut, so a title that starts with a
            // site name is left as it is.
            if (at > 0)
                cleaned = cleaned.Substring(0, at).Trim();
        }
        return cleaned;
    }

    /// <summary>
    /// True when a title says something rather than naming nothing. A title without a letter, one that
    /// names the site, and a long hexadecimal run that reads as a hash are rejected. Hyphens and spaces
    /// count toward the hexadecimal run so a spaced or hyphenated hash still reads as one.
    /// </summary>
    private static bool UsableTitle(string value)
    {
        if (value.Length < MinTitleChars) return false;
        // Site and library names are rejected, so a generic heading falls through to the next
        // source.
        if (IsSiteName(value)) return false;
        bool letter = false;
        bool hex = true;
        foreach (char c in value)
        {
            if (char.IsLetter(c)) letter = true;
            // Hyphens and spaces do not break the hex run, so "3f2a-9b1c-..." is still recognised
            // as a hash.
            if (!Uri.IsHexDigit(c) && c != '-' && c != ' ') hex = false;
        }
        if (!letter) return false;
        // The length is counted with separators removed, so sixteen hex digits reject the title
        // however they are spaced.
        if (hex && value.Replace(" ", string.Empty)
                             .Replace("-", string.Empty).Length >= HashTitleChars) return false;
        return true;
    }

    /// <summary>
    /// True when a heading names the site or its clips library rather than a clip, so a site name never
    /// becomes the clip's title.
    /// </summary>
    private static bool IsSiteName(string value)
    {
        string s = value.Trim();
        return s.Equals(ClipsSegment, StringComparison.OrdinalIgnoreCase)
            || s.Equals("resources", StringComparison.OrdinalIgnoreCase)
            || s.Equals(LibraryTag, StringComparison.OrdinalIgnoreCase)
            || s.Equals("the chosen clips", StringComparison.OrdinalIgnoreCase)
            || s.Equals("come and see", StringComparison.OrdinalIgnoreCase)
            || s.Equals("come and see foundation", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Strips path characters, collapses repeats, and keeps a usable length; falls back when nothing remains.</summary>
    private static string SafeFileName(string title)
    {
        char[] invalid = Path.GetInvalidFileNameChars();
        var clean = new char[Math.Max(0, title.Length)];
        int length = 0;
        bool gap = false;
        string trimmed = title.Trim();
        for (int i = 0; i < trimmed.Length; i++)
        {
            char c = trimmed[i];
            // Dots become spaces as well as invalid characters, so a title cannot add a second
            // extension or end in a dot.
            char sanitized = Array.IndexOf(invalid, c) >= 0 || c == '.' ? ' ' : c;
            if (char.IsWhiteSpace(sanitized))
            {
                // A leading space and any repeated space are dropped, so runs of separators
                // collapse to one space.
                if (gap || length == 0)
                    continue;
                sanitized = ' ';
                gap = true;
            }
            else
            {
                gap = false;
            }
            clean[length++] = sanitized;
            // Output stops at MaxFileNameChars, which keeps the base name short enough to leave
            // room for a copy number and the extension.
            if (length >= MaxFileNameChars)
                break;
        }

        // A trailing space left by the cut is trimmed, and a title with nothing usable falls back
        // to the fixed clip name.
        string safeTitle = new string(clean, 0, length).Trim();
        return safeTitle.Length > 0 ? safeTitle : FallbackFileName;
    }
}

/// <summary>Checks on a staged clip's thumbnail.</summary>
public static class ChosenClipFrames
{
    /// <summary>How far a measured channel may stray from the navy the play icon is drawn in.</summary>
    public const int PlayIconChannelSlack = 18;

    /// <summary>How much of the sampled thumbnail must be play-icon navy for it to count as one.</summary>
    public const int PlayIconNavyPercent = 70;

    /// <summary>The luma above which a sample counts as the play icon's white.</summary>
    public const int PlayIconWhiteLuma = 220;

    /// <summary>The white samples the thumbnail must hold, so a blank frame is not mistaken for the icon.</summary>
    public const int PlayIconWhiteSamples = 3;

    /// <summary>The scale a percentage is measured on.</summary>
    public const int PercentScale = 100;

    /// <summary>
    /// True when a staged clip's thumbnail must be replaced: when it is missing, cannot be read, is
    /// nearly black, or is the clip page's play icon.
    /// </summary>
    public static bool NeedsReplacement(byte[]? thumbnail)
    {
        // A missing or empty thumbnail always needs replacing.
        if (thumbnail == null || thumbnail.Length == 0)
            return true;
        try
        {
            using var stream = new MemoryStream(thumbnail);
            using var image = Image.FromStream(stream);
            if (WorshipVideoFrame.IsNearlyBlack(image))
                return true;
            return IsPlayIcon(image);
        }
        catch (Exception ex) when (ex is ArgumentException or OutOfMemoryException or IOException)
        {
            return true;
        }
    }

    /// <summary>
    /// True when an image is the clip page's play icon: a thumbnail-sized frame that is mostly the
    /// icon's navy with some white in it.
    /// </summary>
    public static bool IsPlayIcon(Image image)
    {
        // Only a thumbnail of exactly 160 by 90 pixels can be the play icon; any other size is
        // never matched.
        if (image.Width != ChosenClip.ThumbnailLongEdge || image.Height != 90)
            return false;
        int navy = 0;
        int white = 0;
        int total = 0;
        // Sampling every eighth pixel on both axes checks 20 by 12 = 240 points on a 160 by 90
        // image.
        int stride = Math.Max(1, 8);
        for (int y = 0; y < image.Height; y += stride)
            for (int x = 0; x < image.Width; x += stride)
            {
                Color sample = Sample(image, x, y);
                total++;
                if (Near(sample.R, 15)
                    && Near(sample.G, 37)
                    && Near(sample.B, 71))
                    navy++;
                // Integer Rec. 601 luma weights; pure white gives (255*1000)/1000 = 255.
                int luma = (sample.R * 299
                    + sample.G * 587
                    + sample.B * 114) / 1000;
                if (luma >= PlayIconWhiteLuma)
                    white++;
            }
        if (total == 0)
            return false;
        // Both tests must pass: at least 70 percent navy and at least three white samples, so a
        // flat navy frame with no white is kept.
        return navy * PercentScale / total >= PlayIconNavyPercent
            && white >= PlayIconWhiteSamples;
    }

    private static bool Near(int channel, int target)
    {
        return Math.Abs(channel - target) <= PlayIconChannelSlack;
    }

    /// <summary>
    /// Reads one pixel of an image, copying it into a bitmap first when it is not one. A pixel that
    /// cannot be read counts as black.
    /// </summary>
    private static Color Sample(Image image, int x, int y)
    {
        if (image is Bitmap typed)
        {
            // A pixel that cannot be read counts as black rather than failing the whole check.
            try { return typed.GetPixel(x, y); }
            catch (ArgumentException) { return Color.Black; }
            catch (InvalidOperationException) { return Color.Black; }
        }
        using Bitmap raw = new Bitmap(image);
        return raw.GetPixel(x, y);
    }
}

/// <summary>The result of saving one downloaded clip's media item.</summary>
public readonly record struct ChosenClipStored(int Id, MediaItem Item);
