using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>The kinds of group that have a page of their own, and the path each kind's page lives at.</summary>
    public static class GroupPageKinds
    {
        public const string SundaySchool = "sunday-school";
        public const string Choir = "choir";
        public const string Youth = "youth";

        /// <summary>
        /// Only the Sunday School kind is switched on; choir and youth have paths but answer false
        /// here.
        /// </summary>
        public static bool Enabled(string kind) => kind == SundaySchool;

        public static string PublicPath(string kind, int id)
        {
            // An unsaved group (id zero or below) has no page yet, so it gets no path rather than
            // "class-0".
            if (id <= 0)
            {
                return string.Empty;
            }
            if (kind == SundaySchool)
            {
                return "/sunday-school/class-" + id.ToString(CultureInfo.InvariantCulture) + "/";
            }
            if (kind == Choir)
            {
                return "/choir/choir-" + id.ToString(CultureInfo.InvariantCulture) + "/";
            }
            // Any kind not listed also yields an empty path, which callers treat as no page.
            return kind == Youth ? "/youth/youth-" + id.ToString(CultureInfo.InvariantCulture) + "/" : string.Empty;
        }
    }

    /// <summary>What reading a page returned: its status and text, and whether the site was reached at all.</summary>
    public readonly struct GroupPageFetch
    {
        public int Status { get; init; }
        public string Body { get; init; }
        public bool Reached { get; init; }
    }

    /// <summary>
    /// Whether a group's page address is blank, answers as the group's page, or could not be reached, so the
    /// office can be told why the link was left off the printout.
    /// </summary>
    public readonly struct GroupPageProbeResult
    {
        public bool Empty { get; init; }
        public bool Ready { get; init; }
        public bool Unreachable { get; init; }
    }

    public static class GroupPageProbe
    {
        /// <summary>The marker a group's page carries: a success status alone cannot tell that page from
        /// anything else the site serves.</summary>
        public const string Marker = "sw-group-page";

        /// <summary>The network call, swapped in when set so checking the probe never needs a live
        /// site behind it.</summary>
        public static Func<string, GroupPageFetch> Fetch { get; set; }

        /// <summary>Whether <paramref name="status"/> and <paramref name="body"/> really are a group's own
        /// page: a success status with the marker in the text.</summary>
        public static bool ServesGroupPage(int status, string body)
        {
            // Both halves are needed: a 200 from an error or login page lacks the marker, and the
            // marker on a 404 page does not count. A null body is read as empty.
            return status is >= 200 and <= 299 && (body ?? string.Empty).Contains(Marker, StringComparison.Ordinal);
        }

        /// <summary>Asks the site whether <paramref name="url"/> really is this class's page.</summary>
        public static GroupPageProbeResult Check(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return new GroupPageProbeResult { Empty = true };
            }
            try
            {
                // A test hook replaces the network call when set; otherwise the live site is read.
                GroupPageFetch fetch = Fetch is null ? Live(url) : Fetch(url);
                if (!fetch.Reached)
                {
                    return new GroupPageProbeResult { Unreachable = true };
                }
                // Reached but not the class's page (wrong status or no marker) returns all flags
                // false, which the caller reports as missing rather than unreachable.
                return ServesGroupPage(fetch.Status, fetch.Body) ? new GroupPageProbeResult { Ready = true } : new GroupPageProbeResult();
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or IOException)
            {
                // These exceptions can only come from a swapped-in fetch, since the live read
                // catches its own.
                return new GroupPageProbeResult { Unreachable = true };
            }
        }

        /// <summary>Reads <paramref name="url"/> with an eight-second limit and returns its status and the start
        /// of its text. A site that cannot be reached comes back as not reached.</summary>
        private static GroupPageFetch Live(string url)
        {
            try
            {
                using HttpClient client = new() { Timeout = TimeSpan.FromSeconds(8) };
                using HttpRequestMessage request = new(HttpMethod.Get, url);
                using HttpResponseMessage response = client.Send(request);
                using Stream stream = response.Content.ReadAsStream();
                using StreamReader reader = new(stream, System.Text.Encoding.UTF8, true);
                // Only the first 512K characters are read; the marker is expected near the top,
                // and a huge page cannot tie up memory.
                char[] buffer = new char[512 * 1024];
                int read = reader.ReadBlock(buffer, 0, buffer.Length);
                string body = read > 0 ? new string(buffer, 0, read) : string.Empty;
                return new GroupPageFetch { Status = (int)response.StatusCode, Body = body, Reached = true };
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or IOException or InvalidOperationException or UriFormatException)
            {
                // A bad address (UriFormatException, InvalidOperationException for a relative URL)
                // is treated as unreachable, not as a crash.
                return new GroupPageFetch { Reached = false, Body = string.Empty };
            }
        }

        /// <summary>
        /// Leaves the class's page off the sheet when the page does not answer as the class's page, rather than
        /// sending whoever scans it somewhere wrong, and tells the office why.
        /// </summary>
        public static void Apply(Form owner, ClassLocationSheet sheet)
        {
            // No address means nothing to check, and the office is not warned.
            if (string.IsNullOrWhiteSpace(sheet.PhoneUrl))
            {
                return;
            }
            GroupPageProbeResult result = Check(sheet.PhoneUrl);
            if (result.Ready)
            {
                return;
            }
            // The sheet is changed in place, so the caller must read PhoneUrl back after this
            // call.
            sheet.PhoneUrl = string.Empty;
            // The message distinguishes "site down" from "page answered but is not this class's
            // page".
            string key = result.Unreachable ? "ClassPage_QrUnreachable" : "ClassPage_QrMissing";
            OwnedDialog.ShowMessage(owner, Strings.Get(key), Strings.Get("ClassMap_Form_Text"),
                MessageBoxButtons.OK, MessageBoxIcon.None);
        }
    }
}
