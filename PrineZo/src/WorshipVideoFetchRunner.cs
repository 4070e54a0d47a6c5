using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace PrineZo;

/// <summary>
/// Brings the coming week's permitted video links down to this PC before the service, so they play
/// from a file: a link straight to a video file, or a MUX.com recording (its MP4 rendition). A
/// stream page or an HLS playlist cannot be saved and stays a link. Each line's state (downloading
/// with its percent, ready, or link only) is stored on the line as it goes.
/// </summary>
public static class WorshipVideoFetchRunner
{
    const int DaysAhead = 7;
    static int _running;

    /// <summary>Where fetched videos are kept on this PC.</summary>
    internal static string Folder => Path.Combine(LocalDatabaseSettings.DataDirectory, "WorshipVideos");

    public static async Task RunAsync(DateTime now)
    {
        // One fetch at a time; a tick during a long download is dropped.
        if (System.Threading.Interlocked.CompareExchange(ref _running, 1, 0) != 0) return;
        try
        {
            List<WorshipPlan> plans = WorshipPlannerDatabase.Instance.PlansBetween(now.Date, now.Date.AddDays(DaysAhead));
            foreach (WorshipPlan plan in plans)
            {
                foreach (WorshipPlanItem item in plan.Items)
                {
                    if (WorshipItemKinds.Normalize(item.Kind) != "video" || item.Video == null) continue;
                    if (item.Video.Source != "download" || item.Video.Status == "ready") continue;
                    await FetchAsync(plan, item).ConfigureAwait(false);
                }
            }
        }
        finally
        {
            System.Threading.Interlocked.Exchange(ref _running, 0);
        }
    }

    /// <summary>How a link can be brought down, if at all.</summary>
    public static WorshipVideoPrefetch Kind(string reference)
    {
        string link = (reference ?? string.Empty).Trim();
        if (!Uri.TryCreate(link, UriKind.Absolute, out Uri uri)
            || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
        {
            return WorshipVideoPrefetch.None;
        }
        if (uri.AbsolutePath.EndsWith(".m3u8", StringComparison.OrdinalIgnoreCase)) return WorshipVideoPrefetch.Hls;
        if (string.Equals(uri.Host, "stream.mux.com", StringComparison.OrdinalIgnoreCase)
            && uri.AbsolutePath.Trim('/').Length > 0)
        {
            return WorshipVideoPrefetch.Mux;
        }
        return WorshipVideoRules.IsVideoFile(link) ? WorshipVideoPrefetch.File : WorshipVideoPrefetch.None;
    }

    static async Task FetchAsync(WorshipPlan plan, WorshipPlanItem item)
    {
        WorshipVideo video = item.Video;
        string link = video.Reference.Trim();
        WorshipVideoPrefetch kind = Kind(link);
        string address = kind == WorshipVideoPrefetch.File ? link
            : kind == WorshipVideoPrefetch.Mux ? "https://stream.mux.com/" + new Uri(link).AbsolutePath.Trim('/').Split('/')[0] + "/medium.mp4"
            : string.Empty;
        if (address.Length == 0)
        {
            Store(plan, item, "link", 0, 0, link);
            return;
        }

        string extension = kind == WorshipVideoPrefetch.Mux ? ".mp4" : Path.GetExtension(new Uri(link).AbsolutePath);
        string target = Path.Combine(Folder, Name(link) + extension);
        string partial = target + ".part";
        try
        {
            Directory.CreateDirectory(Folder);
            Store(plan, item, "downloading", 0, 0, link);
            using HttpClient client = new() { Timeout = TimeSpan.FromMinutes(30) };
            using HttpResponseMessage response = await client.GetAsync(address, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                Store(plan, item, "link", 0, 0, link);
                return;
            }
            long total = response.Content.Headers.ContentLength ?? 0;
            long written = 0;
            int shown = 0;
            using (Stream source = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
            using (FileStream file = new FileStream(partial, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                byte[] buffer = new byte[81920];
                int read;
                while ((read = await source.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                {
                    await file.WriteAsync(buffer, 0, read).ConfigureAwait(false);
                    written += read;
                    int percent = total > 0 ? (int)Math.Min(99, written * 100 / total) : 0;
                    // The line's percent is stored every tenth of the way, not on every block.
                    if (percent >= shown + 10)
                    {
                        shown = percent;
                        Store(plan, item, "downloading", percent, written, link);
                    }
                }
            }
            if (File.Exists(target)) File.Delete(target);
            File.Move(partial, target);
            // The line now plays from this PC's copy.
            Store(plan, item, "ready", 100, written, target);
            SimpleFileLogger.LogInfo("Worship video fetched: " + target);
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is HttpRequestException || ex is TaskCanceledException)
        {
            SimpleFileLogger.LogWarning("A worship video was not fetched. " + ex.Message);
            try { if (File.Exists(partial)) File.Delete(partial); } catch (IOException) { }
            Store(plan, item, "link", 0, 0, link);
        }
    }

    static void Store(WorshipPlan plan, WorshipPlanItem item, string status, int percent, long bytes, string reference)
    {
        item.Video.Status = status;
        item.Video.Percent = percent;
        if (bytes > 0) item.Video.Bytes = bytes;
        item.Video.Reference = reference;
        WorshipPlannerDatabase.Instance.UpdateVideoJson(plan.PlanId, item.SortOrder, WorshipVideo.ToJson(item.Video));
    }

    /// <summary>A stable file name for a link, so a second run finds the same file.</summary>
    static string Name(string link)
    {
        using SHA1 sha = SHA1.Create();
        byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(link));
        var name = new StringBuilder(16);
        for (int i = 0; i < 8; i++) name.Append(hash[i].ToString("x2", CultureInfo.InvariantCulture));
        return name.ToString();
    }
}
