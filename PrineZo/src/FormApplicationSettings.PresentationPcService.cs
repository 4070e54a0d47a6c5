/*
 * Connects a presentation PC to a hosted package service and handles the related settings UI.
 * Signup posts a church name and email and saves the returned account. Pairing is polled until it
 * is approved, and the device secret from the reply is saved. Admin actions (approve, revoke,
 * purge, keep-days) go through PostRole, which sends the saved account key as a bearer token along
 * with the signed-in user's name and role. Every request gets a new client from PackageHttp.
 * Outcomes reach the log and the _presNote label through Note. The file also builds the panel's
 * controls, installs the logon and wake scheduled tasks, and imports a settings file before
 * sign-in, applying its layers in a fixed order and reloading them at the end.
 */
using NAudio.Wave;
using QRCoder;
using PrineZo.Security;
using PrineZo.UI;
using LorleVel.HostedDb;
using LorleVel.Tithely;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormApplicationSettings : Form
    {
        private async Task SignupPackagesOnly()
        {
            // The signup control stays disabled while the request runs, so a second click cannot
            // post a second signup. The finally block turns it back on for every exit, including
            // each early return.
            if (_presSignup != null) { _presSignup.Enabled = false; }
            Note(Strings.Get("PresPc_Contacting"));
            try
            {
                // The built-in service address is used unless the saved presentation card names
                // another. Trailing slashes are trimmed so PackageHttp can add exactly one.
                string baseUrl = "https://hosted.packages.example";
                try
                {
                    // If the card cannot be read, signup stops before any network call and the
                    // note points at the settings file path.
                    var pc = ReadPresentationCard();
                    if (!string.IsNullOrWhiteSpace(pc.ServiceBaseUrl))
                    {
                        baseUrl = pc.ServiceBaseUrl.TrimEnd('/');
                    }
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError(
                        "Presentation PC settings were not saved.", ex);
                    Note(string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.Get("PresPc_SaveFailed"),
                        PresentationPcFile.SettingsPath()));
                    return;
                }
                using (var http = PackageHttp(baseUrl))
                {
                    // Each field is trimmed and falls back to empty when its text box was never
                    // built, so the serialized body always has both properties.
                    var request = new
                    {
                        churchName = _presChurchName?.Text.Trim()
                                     ?? string.Empty,
                        email = _presEmail?.Text.Trim()
                                ?? string.Empty
                    };
                    // The reply is a fresh own account that is then
                    // saved on this PC.
                    SimpleFileLogger.LogInfo(
                        "Presentation packages signup contacting "
                        + baseUrl);
                    // The relative path resolves against the BaseAddress set by PackageHttp, which
                    // ends in a slash, so the path is appended to the base rather than replacing
                    // its last segment.
                    using (var response = await http.PostAsync(
                        "v1/packages/signup",
                        new StringContent(
                            JsonSerializer.Serialize(request),
                            System.Text.Encoding.UTF8,
                            "application/json")).ConfigureAwait(true))
                    {
                        // The body is read before the status is checked, so failing replies are
                        // logged too.
                        string raw = await response.Content
                            .ReadAsStringAsync().ConfigureAwait(true);
                        // The status and the reply go to the log, the
                        // key is cut out. The log stays short and
                        // never carries the secret.
                        SimpleFileLogger.LogInfo(
                            "Presentation packages signup " + baseUrl
                            + " status "
                            + ((int)response.StatusCode).ToString(
                                CultureInfo.InvariantCulture)
                            + " " + TrimLog(RedactKey(raw)));
                        // On a non-success status, only the numeric code (for example 409) is
                        // shown, in invariant digits, and nothing is saved.
                        if (!response.IsSuccessStatusCode)
                        {
                            Note(string.Format(
                                CultureInfo.CurrentCulture,
                                Strings.Get("PresPc_RegisterHttp"),
                                ((int)response.StatusCode).ToString(
                                    CultureInfo.InvariantCulture)));
                            return;
                        }
                        using (JsonDocument document =
                            JsonDocument.Parse(raw))
                        {
                            // Both properties must exist at the root. If either is missing, the
                            // bad-reply note is shown and no account file is written.
                            if (!document.RootElement.TryGetProperty(
                                    "churchId", out JsonElement churchProp)
                                || !document.RootElement.TryGetProperty(
                                    "apiKey", out JsonElement keyProp))
                            {
                                Note(Strings.Get(
                                    "PresPc_RegisterBadReply"));
                                return;
                            }
                            // A JSON null becomes an empty string and is rejected by the length
                            // check below. A non-string value makes GetString throw, which lands
                            // in the general catch.
                            string churchId =
                                churchProp.GetString() ?? string.Empty;
                            string key = keyProp.GetString()
                                         ?? string.Empty;
                            if (churchId.Length == 0
                                || key.Length == 0)
                            {
                                Note(Strings.Get(
                                    "PresPc_RegisterBadReply"));
                                return;
                            }
                            // The account stores the base address used for signup, so later
                            // PostRole and RefreshPresentationDevices calls reach the same service
                            // that issued the key.
                            if (!PresentationPackageAccountFile.TrySave(
                                    new PresentationPackageAccount
                                    {
                                        ChurchId = churchId,
                                        ApiKey = key,
                                        ServiceBaseUrl = baseUrl
                                    }))
                            {
                                Note(string.Format(
                                    CultureInfo.CurrentCulture,
                                    Strings.Get("PresPc_SaveFailed"),
                                    PresentationPackageAccountFile.Path()));
                                return;
                            }
                            // The success note includes the church id returned by the service.
                            Note(string.Format(
                                CultureInfo.CurrentCulture,
                                Strings.Get("PresPc_SignupReady"),
                                churchId));
                        }
                    }
                }
            }
            catch (Exception ex) when (
                ex is TaskCanceledException
                || ex is OperationCanceledException)
            {
                // HttpClient reports its timeout as a TaskCanceledException, which derives from
                // OperationCanceledException. This filter catches timeouts before the general
                // handler, so the user sees the timeout note rather than the generic failure.
                SimpleFileLogger.LogError(
                    "Presentation packages signup timed out.", ex);
                Note(Strings.Get("PresPc_RegisterTimeout"));
            }
            catch (Exception ex)
            {
                // Any other failure, such as an unreachable host or a body that JsonDocument.Parse
                // rejects, is logged and reported as a failed signup.
                SimpleFileLogger.LogError(
                    "Presentation packages signup did not finish.", ex);
                Note(Strings.Get("PresPc_SignupFailed"));
            }
            finally
            {
                if (_presSignup != null) { _presSignup.Enabled = true; }
            }
        }

        // The Presentation PC has no login, so instead of asking for a
        // key it asks every two seconds until its pairing is approved.
        // The key travels inside the reply, once.
        private async Task WatchPairing(string baseUrl, string pairingId)
        {
            // Thirty attempts with a two-second wait before each give roughly sixty seconds of
            // waiting, plus the time of each request, which can itself run up to the 20 second
            // client timeout.
            const int attempts = 30;
            for (int attempt = 0; attempt < attempts; attempt++)
            {
                // The wait comes before the request, so the first poll happens two seconds after
                // the call starts.
                await Task.Delay(TimeSpan.FromSeconds(2))
                    .ConfigureAwait(true);
                try
                {
                    // A fresh client is made and disposed on every attempt. The pairing poll sends
                    // no bearer header.
                    using (var http = PackageHttp(baseUrl))
                    {
                        using (var response = await http.GetAsync(
                            "v1/packages/pairing/"
                            + Uri.EscapeDataString(pairingId))
                            .ConfigureAwait(true))
                        {
                            // 202 Accepted means the pairing is not approved yet. This is the only
                            // status that moves on to the next attempt.
                            if (response.StatusCode == System.Net.HttpStatusCode.Accepted)
                            {
                                continue;
                            }
                            // 410 Gone ends the watch at once with the expired note instead of
                            // waiting out the remaining attempts.
                            if (response.StatusCode == System.Net.HttpStatusCode.Gone)
                            {
                                Note(Strings.Get("PresPc_PairingExpired"));
                                return;
                            }
                            // Any other non-success status logs the body, cut to 500 characters,
                            // shows the numeric code and stops polling.
                            if (!response.IsSuccessStatusCode)
                            {
                                string bad = await response.Content
                                    .ReadAsStringAsync().ConfigureAwait(true);
                                SimpleFileLogger.LogInfo(
                                    "Presentation pairing poll status "
                                    + ((int)response.StatusCode).ToString(
                                        CultureInfo.InvariantCulture)
                                    + " " + TrimLog(bad));
                                Note(string.Format(
                                    CultureInfo.CurrentCulture,
                                    Strings.Get("PresPc_RegisterHttp"),
                                    ((int)response.StatusCode).ToString(
                                        CultureInfo.InvariantCulture)));
                                return;
                            }
                            string raw = await response.Content
                                .ReadAsStringAsync().ConfigureAwait(true);
                            // On success, token, churchKey and deviceId must all be present.
                            // GetProperty throws KeyNotFoundException for a missing one, and the
                            // general catch below turns that into the bad-reply note. Null values
                            // become empty strings and are not rejected here.
                            using (JsonDocument document = JsonDocument.Parse(raw))
                            {
                                var secret = new PresentationDeviceSecret
                                {
                                    Token = document.RootElement
                                        .GetProperty("token").GetString()
                                        ?? string.Empty,
                                    ChurchKeyBase64 = document.RootElement
                                        .GetProperty("churchKey").GetString()
                                        ?? string.Empty,
                                    DeviceId = document.RootElement
                                        .GetProperty("deviceId").GetString()
                                        ?? string.Empty
                                };
                                // The failure note names the fixed file name
                                // presentation-device.bin rather than a full path.
                                if (!PresentationDeviceFile.TrySave(secret))
                                {
                                    Note(string.Format(
                                        CultureInfo.CurrentCulture,
                                        Strings.Get("PresPc_SaveFailed"),
                                        "presentation-device.bin"));
                                    return;
                                }
                                // Both a save and a failed save end the method. Only 202 keeps the
                                // loop going.
                                Note(Strings.Get("PresPc_Registered"));
                                return;
                            }
                        }
                    }
                }
                catch (Exception ex) when (
                    ex is TaskCanceledException
                    || ex is OperationCanceledException)
                {
                    // A timed-out poll ends the whole watch instead of trying again on the next
                    // attempt.
                    SimpleFileLogger.LogError(
                        "Presentation pairing poll timed out.", ex);
                    Note(Strings.Get("PresPc_RegisterTimeout"));
                    return;
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError(
                        "Presentation pairing poll did not finish.", ex);
                    Note(Strings.Get("PresPc_RegisterBadReply"));
                    return;
                }
            }
            // Reached only when every one of the thirty polls answered 202.
            Note(Strings.Get("PresPc_PairingExpired"));
        }

        private async Task UnregisterPresentationPc()
        {
            // A secret that cannot be read is treated as absent, so the local file is still
            // deleted below.
            PresentationDeviceSecret secret = null;
            try { secret = PresentationDeviceFile.Read(); }
            catch (Exception) { secret = null; }
            // The local secret is removed before any server call. The PC is unregistered locally
            // even when there is no hosted account or the revoke request fails, because PostRole's
            // result is not checked.
            PresentationDeviceFile.Delete();
            if (secret != null && !string.IsNullOrWhiteSpace(secret.DeviceId))
            {
                // The device id is escaped so characters such as '/' stay inside one path segment.
                // PostRole trims the leading slash so this path resolves like the others.
                await PostRole("/v1/packages/devices/" + Uri.EscapeDataString(secret.DeviceId)
                               + "/revoke", new { })
                    .ConfigureAwait(true);
            }
            // Shown after every run. It replaces in the label any no-key note PostRole may have
            // just set, though both stay in the log.
            Note(Strings.Get("PresPc_Unregistered"));
        }

        private async Task ApprovePresentationPc()
        {
            // Approval is gated on the signed-in user's admin flag and role. PostRole also sends
            // that role to the server.
            if (!CanApprovePresentation())
            {
                Note(Strings.Get("PresPc_NeedRole"));
                return;
            }
            // The code is sent as a "code" property merged into the approver body. An empty code
            // is still posted.
            string code = _presCode?.Text.Trim() ?? string.Empty;
            bool ok = await PostRole("v1/packages/pairing/approve",
                new { code }).ConfigureAwait(true);
            Note(Strings.Get(ok ? "PresPc_Approved" : "PresPc_ApproveFailed"));
            if (ok)
            {
                // The device list is reloaded only after a successful approval, so the newly
                // paired PC shows up.
                await RefreshPresentationDevices().ConfigureAwait(true);
            }
        }

        private async Task RevokePresentationPc()
        {
            // No selection, or an item that is not a DevicePick, gives null and produces the same
            // need-role note as a missing role.
            DevicePick pick = _presDevices?.SelectedItem as DevicePick;
            if (pick == null || !CanApprovePresentation())
            {
                Note(Strings.Get("PresPc_NeedRole"));
                return;
            }
            // The id comes from the DevicePick entries that RefreshPresentationDevices fills.
            bool ok = await PostRole(
                "v1/packages/devices/" + Uri.EscapeDataString(pick.Id)
                + "/revoke", new { }).ConfigureAwait(true);
            if (ok)
            {
                await RefreshPresentationDevices().ConfigureAwait(true);
            }
        }

        private async Task PurgePresentationPackages()
        {
            if (!CanApprovePresentation())
            {
                Note(Strings.Get("PresPc_NeedRole"));
                return;
            }
            // A non-success status returns false without a note, so only a successful purge is
            // reported here.
            bool ok = await PostRole("v1/packages/purge", new { }).ConfigureAwait(true);
            if (ok)
            {
                Note(Strings.Get("PresPc_Purged"));
            }
        }

        /// <summary>
        /// Without the approver role this returns without a note. The settings argument must not be
        /// null because KeepDays is read from it.
        /// </summary>
        private async Task PushKeepDays(PresentationPcSettings settings)
        {
            if (!CanApprovePresentation())
            {
                return;
            }
            // The value goes out as "days". PostRole sends this path as a PUT because it contains
            // "keep-days".
            await PostRole("v1/packages/keep-days", new { days = settings.KeepDays })
                .ConfigureAwait(true);
        }

        /// <summary>
        /// Returns true only for a 2xx reply. It needs a saved hosted account. The body carries the
        /// approver identity from UserContext, falling back to the Windows user name, an empty role
        /// and false when nobody is signed in. Exceptions are logged and turned into false rather
        /// than thrown.
        /// </summary>
        private async Task<bool> PostRole(string path, object extra)
        {
            PresentationPackageAccount account;
            if (!PresentationPackageAccess.TryGet(out account))
            {
                Note(Strings.Get("PresPc_NoHostedKey"));
                return false;
            }
            var current = UserContext.Current;
            var body = new Dictionary<string, object>
            {
                ["approverName"] = current?.Username ?? Environment.UserName,
                ["approverRole"] = current?.RoleName ?? string.Empty,
                ["isAdmin"] = current?.IsAdmin ?? false
            };
            // Each public property of the anonymous object is copied in by reflection. For
            // example, new { code } adds "code", new { } adds nothing, and a property named
            // isAdmin would overwrite the computed flag.
            foreach (var property in extra.GetType().GetProperties())
            {
                body[property.Name] = property.GetValue(extra);
            }
            try
            {
                using (var http = PackageHttp(account.ServiceBaseUrl))
                {
                    http.DefaultRequestHeaders.Authorization =
                        new System.Net.Http.Headers.AuthenticationHeaderValue(
                            "Bearer", account.ApiKey);
                    // The method is chosen from the path text. Any path containing "keep-days" is
                    // sent as PUT, and every other path as POST.
                    var method = path.Contains("keep-days",
                        StringComparison.Ordinal) ? HttpMethod.Put : HttpMethod.Post;
                    // Trimming the leading slash keeps the path relative. "/v1/x" would resolve
                    // from the host root and drop any path segment in the base address.
                    using (var request = new HttpRequestMessage(
                        method, path.TrimStart('/')))
                    {
                        request.Content = new StringContent(
                            JsonSerializer.Serialize(body),
                            System.Text.Encoding.UTF8,
                            "application/json");
                        using (var response = await http.SendAsync(request)
                            .ConfigureAwait(true))
                        {
                            // Only the status is used. The reply body is never read.
                            return response.IsSuccessStatusCode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    "The Presentation PC request did not finish.", ex);
                return false;
            }
        }

        private async Task RefreshPresentationDevices()
        {
            // Nothing happens when the device list box was never built.
            if (_presDevices == null) { return; }
            PresentationPackageAccount account;
            if (!PresentationPackageAccess.TryGet(out account))
            {
                Note(Strings.Get("PresPc_NoHostedKey"));
                return;
            }
            using (var http = PackageHttp(account.ServiceBaseUrl))
            {
                http.DefaultRequestHeaders.Authorization =
                    new System.Net.Http.Headers.AuthenticationHeaderValue(
                        "Bearer", account.ApiKey);
                using (var response = await http.GetAsync(
                    "v1/packages/devices").ConfigureAwait(true))
                {
                    // On a non-success status the list keeps its current items. Exceptions from
                    // the request or the parse are not caught here and reach the awaiting caller.
                    if (!response.IsSuccessStatusCode) { return; }
                    string raw = await response.Content.ReadAsStringAsync()
                        .ConfigureAwait(true);
                    using (JsonDocument doc = JsonDocument.Parse(raw))
                    {
                        // The list is cleared only after the body parses. A reply without
                        // "devices" leaves the list empty rather than stale.
                        _presDevices.Items.Clear();
                        if (!doc.RootElement.TryGetProperty("devices", out JsonElement list))
                        {
                            return;
                        }
                        foreach (JsonElement item in list.EnumerateArray())
                        {
                            // A device counts as revoked when revokedUtc is present and not null.
                            // If the property is absent or null, the device is listed.
                            if (item.TryGetProperty("revokedUtc", out JsonElement revoked)
                                && revoked.ValueKind != JsonValueKind.Null)
                            {
                                continue;
                            }
                            // The id, name and approvedBy properties must exist, or GetProperty
                            // throws. The display text joins name and approver with a dash, for
                            // example "Lobby — admin".
                            _presDevices.Items.Add(new DevicePick(
                                item.GetProperty("id").GetString() ?? string.Empty,
                                (item.GetProperty("name").GetString() ?? string.Empty)
                                + " — " +
                                (item.GetProperty("approvedBy").GetString() ?? string.Empty)));
                        }
                    }
                }
            }
        }

        private void CreatePresentationStartup()
        {
            // The logon task XML points at the running executable. On failure, the error text from
            // TryInstall is appended to the note.
            string xml = PresentationStartupTask.LogonXml(Application.ExecutablePath);
            Note(PresentationStartupTask.TryInstall("LorleVel Presentation", xml, out string error)
                ? Strings.Get("PresPc_TaskCreated")
                : Strings.Get("PresPc_TaskFailed") + " " + error);
        }

        private void CreatePresentationWake()
        {
            // The wake task uses the card's saved pull time and days, converted by
            // PresentationPullClock, and is installed under its own task name, separate from the
            // logon task.
            var settings = ReadPresentationCard();
            string xml = PresentationStartupTask.WakeXml(
                Application.ExecutablePath,
                PresentationPullClock.Time(settings.PullTime),
                PresentationPullClock.Days(settings.PullDays));
            Note(PresentationStartupTask.TryInstall("LorleVel Presentation Wake", xml, out string error)
                ? Strings.Get("PresPc_TaskCreated")
                : Strings.Get("PresPc_TaskFailed") + " " + error);
        }

        private static bool CanApprovePresentation()
        {
            var current = UserContext.Current;
            // False when nobody is signed in. Otherwise PresentationPairingRules decides from the
            // admin flag and the role name.
            return current != null
                   && PresentationPairingRules.CanApprove(
                       current.IsAdmin, current.RoleName);
        }

        private void Note(string text)
        {
            // Each note is logged even when the label does not exist, so messages from code paths
            // without the panel are still kept.
            SimpleFileLogger.LogInfo(text);
            if (_presNote == null)
            {
                return;
            }
            // The label is brought to the front and scrolled into view inside PanelKiosk so the
            // message is visible.
            _presNote.Text = text;
            _presNote.BringToFront();
            PanelKiosk.ScrollControlIntoView(_presNote);
        }

        private static void Track(Task task)
        {
            // The continuation runs on the default scheduler and only logs faults. Successful and
            // cancelled tasks are ignored. GetBaseException unwraps the AggregateException to the
            // innermost error, and the fallback covers a faulted task with no exception object.
            task.ContinueWith(finished =>
            {
                if (!finished.IsFaulted)
                {
                    return;
                }
                Exception error = finished.Exception?.GetBaseException()
                    ?? new InvalidOperationException("The presentation task failed.");
                SimpleFileLogger.LogError("A Presentation PC task failed.", error);
            }, TaskScheduler.Default);
        }

        private static System.Net.Http.HttpClient PackageHttp(string baseUrl)
        {
            // A blank address falls back to the built-in service. TrimEnd plus the added "/"
            // leaves exactly one trailing slash, so "x//" and "x" both become "x/". The caller
            // owns and disposes the client, and the 20 second timeout applies to each request.
            string root = string.IsNullOrWhiteSpace(baseUrl)
                ? "https://hosted.packages.example"
                : baseUrl.TrimEnd('/');
            return new System.Net.Http.HttpClient
            {
                BaseAddress = new Uri(root + "/"),
                Timeout = TimeSpan.FromSeconds(20)
            };
        }

        private static string TrimLog(string body)
        {
            string value = body ?? string.Empty;
            // A 1200-character body is cut to its first 500 characters. A null body becomes empty.
            return value.Length > 500 ? value.Substring(0, 500) : value;
        }

        private static string RedactKey(string body)
        {
            // The search ignores case. Everything from the first "apiKey" onward is dropped and
            // replaced by the marker, so {"churchId":"c1","apiKey":"k"} logs as {"churchId":"c1","
            // followed by the marker. The body must not be null.
            int at = body.IndexOf("apiKey", StringComparison.OrdinalIgnoreCase);
            if (at < 0) { return body; }
            return body.Substring(0, at) + "apiKey redacted";
        }

        private void BrowseInto(TextBox box)
        {
            // A missing text box means no dialog is shown.
            if (box == null) { return; }
            using (var dialog = new FolderBrowserDialog())
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) == DialogResult.OK)
                {
                    box.Text = dialog.SelectedPath;
                }
            }
        }

        private void BrowseExe()
        {
            using (var dialog = new OpenFileDialog
            {
                Filter = Strings.Get("PresPc_ExeFilter")
            })
            {
                // The chosen file is written only when the executable box exists. Cancelling
                // leaves the box unchanged.
                if (OwnedDialog.ShowFileDialog(this, dialog) == DialogResult.OK && _presExe != null)
                {
                    _presExe.Text = dialog.FileName;
                }
            }
        }

        private CheckBox PresentationDayBox(
            string name, string textKey, string tipKey, int x, int y)
        {
            // The Tag maps the control name to a DayOfWeek. Any name other than the six listed,
            // including CheckPullSat, falls through to Saturday.
            var box = new CheckBox
            {
                Name = name,
                Text = Strings.Get(textKey),
                AutoSize = true,
                ForeColor = Color.Black,
                Location = new Point(x, y),
                Tag = name == "CheckPullSun" ? System.DayOfWeek.Sunday
                    : name == "CheckPullMon" ? System.DayOfWeek.Monday
                    : name == "CheckPullTue" ? System.DayOfWeek.Tuesday
                    : name == "CheckPullWed" ? System.DayOfWeek.Wednesday
                    : name == "CheckPullThu" ? System.DayOfWeek.Thursday
                    : name == "CheckPullFri" ? System.DayOfWeek.Friday
                    : System.DayOfWeek.Saturday
            };
            LorleVelToolTips.Set(box, tipKey, false);
            // Each day box is added to the shared _presDays list as it is created.
            _presDays.Add(box);
            return box;
        }

        private static Label LabelAt(string key, int x, int y)
        {
            return new Label
            {
                Text = Strings.Get(key),
                ForeColor = Color.Black,
                Location = new Point(x, y),
                AutoSize = true
            };
        }

        private static TextBox PresentationTextBox(
            string name, string tipKey, int x, int y, int width)
        {
            // Only the width varies. The height is fixed at 28.
            var box = new TextBox
            {
                Name = name,
                Location = new Point(x, y),
                Size = new Size(width, 28)
            };
            LorleVelToolTips.Set(box, tipKey, false);
            return box;
        }

        private static RockPillButton PresentationBrowse(
            string name, string textKey, string tipKey,
            int x, int y, Action click)
        {
            // Every browse button shares the same fixed blue face.
            return PresentationPill(name, textKey, tipKey, x, y,
                Color.FromArgb(59, 130, 246), click);
        }

        private static RockPillButton PresentationPill(
            string name, string textKey, string tipKey,
            int x, int y, Color face, Action click)
        {
            // Every pill is 180 by 40 with white centred text, and its Click ignores sender and
            // arguments and calls the given action.
            var button = new RockPillButton
            {
                Name = name,
                Text = Strings.Get(textKey),
                CenterText = true,
                ForeColor = Color.White,
                Location = new Point(x, y),
                Size = new Size(180, 40)
            };
            button.SetChromeFace(face);
            LorleVelToolTips.Set(button, tipKey, false);
            button.Click += (_, _) => click();
            return button;
        }
        
        /// <summary>
        /// The order matters. The saved settings load first, then the file's document and extra AI
        /// keys, then its PC carry items, the database login, and the portable secrets, and finally
        /// everything is reloaded.
        /// </summary>
        public PreSignInImportResult ImportSettingsFileBeforeSignIn(
            SettingsFileOpen opened, string filePath)
        {
            var result = new PreSignInImportResult();
            var report = result.Report;

            // Loading first lets the file's values overlay what this PC already had. If loading
            // fails, a new SettingsData takes its place so the file applies over defaults.
            try { LoadSettings(); }
            catch (Exception loadEx)
            {
                SimpleFileLogger.LogWarning(
                    "Load Settings File: the saved App Settings on this "
                    + "PC could not be read first. The file's values are "
                    + "applied over defaults.", loadEx);
            }
            if (UserSettings == null) { UserSettings = new SettingsData(); }

            string json = opened.Json;

            // The plain-file flag is true only for SettingsFileKind.Opened.
            bool plainFile = opened.Kind == SettingsFileKind.Opened;
            SettingsFile.ApplyDocument(UserSettings, json, plainFile);
            // Other AI vendors' keys are imported here, after
            // ApplyDocument, so the clear-on-account-change step does
            // not run and wipe them.
            ApplyExtraAiKeys(opened);
            WriteUserSettingsToProperties();

            // The locked items this file had for this PC are applied and
            // the outcome goes into the report.
            SettingsPcCarry.Apply(opened.Secrets, report);

            // The database login applies the moment it can.
            DatabaseLogin chosen = DatabaseConnectionChoice.FromJson(json);
            // Without a connection in the file, the database step is skipped and the report gets
            // no database entry.
            if (chosen.HasConnection)
            {
                // The context goes only into the log, as in "sql01 / Church as reader". The
                // password is never part of it.
                string context = (chosen.Server ?? string.Empty).Trim()
                    + " / " + (chosen.Database ?? string.Empty).Trim()
                    + " as " + (chosen.User ?? string.Empty).Trim();
                // Without a user or a usable password the login is not
                // applied and the previous connection stays untouched.
                if (string.IsNullOrWhiteSpace(chosen.User))
                {
                    result.DatabaseProblem = Strings.Get(
                        "PreSignInLoad_DatabaseIncomplete");
                }
                else if (!DatabaseConnectionChoice.PasswordIsUsable(
                             chosen.Password))
                {
                    result.DatabaseProblem = Strings.Get(
                        "PreSignInLoad_DatabasePasswordMissing");
                }
                else
                {
                    // The connection is tested before it replaces the
                    // current one.
                    string error = DatabaseConnectionProbe.TryOpen(
                        DatabaseConnectionChoice.ToSecret(
                            chosen, SafeTenantId()).ToConnectionString());
                    // TryOpen returns null when the test connection opened. Otherwise its error
                    // text becomes the problem.
                    if (error != null)
                    {
                        result.DatabaseProblem = error;
                    }
                    else if (DatabaseConnectionChoice.TrySwitch(chosen)
                             == DatabaseConnectionApplyResult.Applied)
                    {
                        // A switched connection is remembered, copied into the settings, and
                        // written to the properties again so they include it.
                        _lastAppliedDatabase = chosen;
                        CopyAppliedDatabaseToUserSettings();
                        WriteUserSettingsToProperties();
                        result.DatabaseApplied = true;
                    }
                    else
                    {
                        result.DatabaseProblem = Strings.Get(
                            "PreSignInLoad_DatabaseNotSaved");
                    }
                }
                // Every case where the login was not applied, whatever the reason, adds a failed
                // database item and logs the file path and context.
                if (!result.DatabaseApplied)
                {
                    report.AddFailed(Strings.Get("PreSignInLoad_Item_Database"));
                    SimpleFileLogger.LogWarning(
                        "Load Settings File: the database login in "
                        + filePath + " (" + context + ") was not used. "
                        + result.DatabaseProblem, null);
                }
            }

            // The locked secrets are restored after everything else.
            if (!SettingsPortableSecrets.TryRestore(opened.Secrets))
            {
                report.AddFailed(Strings.Get("SettingsFile_Item_Secrets"));
            }
            // This check does not depend on TryRestore's result, so an empty envelope can add a
            // missing entry alongside a failed one.
            if (opened.Secrets.Count == 0)
            {
                SimpleFileLogger.LogWarning(
                    "Load Settings File: " + filePath
                    + " has no locked envelope, so saved passwords and "
                    + "keys for this PC were not in it.", null);
                report.AddMissing(Strings.Get("SettingsFile_Item_Secrets"));
            }

            // Cached revealed secrets are dropped once the stored secrets have been replaced.
            _revealedSecrets.Clear();

            // The reload reads back everything written above. If it fails, only a warning is
            // logged and the result is still returned.
            try { LoadSettings(); }
            catch (Exception reloadEx)
            {
                SimpleFileLogger.LogWarning(
                    "Load Settings File: App Settings could not be read "
                    + "back after the import.", reloadEx);
            }

            return result;
        }
    }
}
