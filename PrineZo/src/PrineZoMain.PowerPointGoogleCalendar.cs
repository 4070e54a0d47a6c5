/*
 * Holds the main form's helpers for desktop Office files, Google Calendar and a few console-driven
 * experiments. At sign-in, OfferInstalledPrograms asks InstalledDesktopPrograms for a setup plan,
 * prompts for the paths it found, and saves the settings. The PowerPoint helpers open decks
 * through PowerPointFileOpen and choose the newest deck in a folder. The public-calendar readers
 * use an API key and report failure through LastPublicCalendarRequestFailed and the warn-once
 * flags. Inserting, updating and adding events go through GetUserCalendarServiceAsync, and all
 * Google errors are worded by GoogleCalendarNotice.
 */
using LorleVel.HostedDb;
using LorleVel.Tithely;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
namespace PrineZo
{
    using PPT = Microsoft.Office.Interop.PowerPoint;
    using Wave = NAudio.Wave;

    public sealed partial class PrineZoMain : Form
    {
        /// <summary>
        /// Runs once the user is signed in. The plan decides everything here: the method only
        /// prompts, logs and saves according to its flags. It does nothing when there are no
        /// settings or when the plan reports nothing to save.
        /// </summary>
        private void OfferInstalledPrograms()
        {
            FormApplicationSettings.SettingsData settings = FormApplicationSettings.Instance.UserSettings;
            if (settings == null) return;
            // Both lookups run before the plan is built. The second program is only searched for
            // when PresentationSoftware.IsOpenLp is set, and null is passed otherwise. The stored
            // paths and the two "done" flags let the plan skip questions that were already
            // answered.
            InstalledDesktopPrograms.DesktopSetupPlan hh = InstalledDesktopPrograms.Plan(
                settings.ExternalProgramsOfferDone, settings.ObsStudioPath, settings.OpenLpPath,
                settings.OfficeComponentsWarningDone,
                InstalledDesktopPrograms.FindObsStudio(),
                PresentationSoftware.IsOpenLp ? InstalledDesktopPrograms.FindOpenLp() : null,
                InstalledDesktopPrograms.IsPowerPointInstalled(), InstalledDesktopPrograms.IsWordInstalled());
            // If NeedsSave is false, the method returns before any prompt or save, so a fully
            // configured user sees nothing.
            if (!hh.NeedsSave) return;
            if (hh.AskObs)
            {
                string r = PromptForResponse("OBS Studio", "OBS Studio is installed at " + hh.ObsFoundPath + ". Save that path for Live Stream?", "Yes", false, "", "No", false, "", false);
                if (r == "Yes") settings.ObsStudioPath = hh.ObsFoundPath;
                // The offer is marked done whatever the answer, so answering "No" also stops the
                // question from coming back. Only a "Yes" stores the found path.
                settings.ExternalProgramsOfferDone = true;
            }
            if (hh.AskOpenLp)
            {
                string r = PromptForResponse("OpenLP", "OpenLP is installed at " + hh.OpenLpFoundPath + ". Save that path for Live Stream?", "Yes", false, "", "No", false, "", false);
                if (r == "Yes") settings.OpenLpPath = hh.OpenLpFoundPath;
                settings.ExternalProgramsOfferDone = true;
            }
            // The missing-Office case is written to the log as well as shown, so support can see
            // it later. Each missing program adds its own sentence to the log line.
            if (hh.WarnPowerPoint || hh.WarnWord)
            {
                SimpleFileLogger.LogWarning("Office check after sign-in: "
                    + (hh.WarnPowerPoint ? "desktop PowerPoint was not found. " : string.Empty)
                    + (hh.WarnWord ? "desktop Word was not found. " : string.Empty)
                    + "A heads-up was shown on the main menu.", null);
                // OfficeComponentsWarningDone is set and saved only inside the callback given to
                // the heads-up. If the callback never runs, the heads-up can appear again at the
                // next sign-in.
                FormOfficeHeadsUp.ShowFor(this,
                    hh.WarnPowerPoint,
                    hh.WarnWord,
                    () =>
                    {
                        settings.OfficeComponentsWarningDone = true;
                        FormApplicationSettings.Instance.SaveLiveProgramFields();
                    });
            }
            // This save covers any path or offer flag changed by the prompts above. It runs even
            // when only the Office heads-up was shown.
            FormApplicationSettings.Instance.SaveLiveProgramFields();
        }

        /// <summary>
        /// Hands each received email straight to the notifications singleton, passing on the same
        /// sender and arguments.
        /// </summary>
        private async void Listener_NewEmailReceived(object sender, EmailListener.EmailReceivedEventArgs e)
        {
            FormNotifications.Instance.ProcessIncomingNotificationRequestEmail(sender, e);
        }

        /// <summary>
        /// Opens the deck through PowerPointFileOpen with true as the third argument.
        /// OpenPowerPointForEditing passes false there instead. The missing-file text comes from
        /// the Worship_DeckFileMissing string.
        /// </summary>
        public void DisplayPowerPointPresentation(string pptFilePath, bool displayPdf = false)
        {
            PowerPointFileOpen.Open(this, pptFilePath, true, Strings.Get("Worship_DeckFileMissing"));
        }

        public void DisplayPdf(string latestAnnouncementsPdfFile)
        {
            try
            {
                // With UseShellExecute set, the file path itself is started, so Windows opens it
                // in whatever program is linked to .pdf. Any failure, such as a missing file or no
                // linked program, is shown as a message instead of being thrown.
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = latestAnnouncementsPdfFile;
                process.StartInfo.UseShellExecute = true;
                process.Start();
            }
            catch (System.Exception ex)
            {
                OwnedDialog.ShowMessage("Error opening PDF: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the full path of the most recently written .pptx in the folder, or null when the
        /// folder is blank, missing, unreadable, or has no file that qualifies.
        /// </summary>
        public string FindLatestPowerPointFile(string folder, string excludedFileName = null)
        {
            if (string.IsNullOrWhiteSpace(folder) || !System.IO.Directory.Exists(folder))
            {
                return null;
            }

            try
            {
                // Example: a.pptx was written later than b.pptx, and excludedFileName is "A.PPTX".
                // The name check ignores case, so a.pptx is dropped and b.pptx is returned. Ties
                // on LastWriteTime fall to enumeration order.
                return System.IO.Directory.GetFiles(folder, "*.pptx")
                    .Where(path =>
                    {
                        string fileName = System.IO.Path.GetFileName(path);
                        // Names starting with "~$" are the lock files Office creates next to an
                        // open document. Announcements templates are skipped so they are never
                        // picked as the latest deck.
                        if (fileName.StartsWith("~$", System.StringComparison.Ordinal) || InstalledTemplates.IsAnnouncementsTemplate(fileName))
                        {
                            return false;
                        }
                        return excludedFileName == null
                            || !string.Equals(fileName, excludedFileName, System.StringComparison.OrdinalIgnoreCase);
                    })
                    .OrderByDescending(path => new System.IO.FileInfo(path).LastWriteTime)
                    .FirstOrDefault();
            }
            catch (System.IO.IOException)
            {
                return null;
            }
            catch (System.UnauthorizedAccessException)
            {
                return null;
            }
        }

        public void OpenPowerPointForEditing(System.Windows.Forms.IWin32Window owner, string pptFilePath, string missingFileMessage)
        {
            PowerPointFileOpen.Open(owner, pptFilePath, false, missingFileMessage);
        }

        /// <summary>
        /// Quits PowerPoint only when it has no open presentations, so a deck the user still has
        /// open keeps the application alive.
        /// </summary>
        public static void QuitPowerPointIfIdle(PPT.Application application)
        {
            if (application.Presentations.Count == 0)
            {
                application.Quit();
            }
        }

        /// <summary>
        /// Console key loop over the static recorder. R creates the writer and starts capture, S
        /// stops and disposes it, and T sends the saved file for transcription. The loop has no
        /// exit branch, so the method never returns a value.
        /// </summary>
        private string AudioToText()
        {
            waveSource = new Wave.WaveInEvent();
            // 44100 Hz mono. TranscribeAudio sends the same 44100 sample rate, so the two values
            // must change together.
            waveSource.WaveFormat = new Wave.WaveFormat(44100, 1);
            waveSource.DataAvailable += OnDataAvailable;

            Console.WriteLine("Press 'R' to start recording, 'S' to stop recording, and 'T' to transcribe.");

            while (true)
            {
                var key = Console.ReadKey(true).Key;
                if (key == ConsoleKey.R)
                {
                    StartRecording();
                }
                else if (key == ConsoleKey.S)
                {
                    StopRecording();
                }
                else if (key == ConsoleKey.T)
                {
                    TranscribeAudio();
                }
            }
        }

        private static void StartRecording()
        {
            // A relative name, so the file lands in the current working directory. TranscribeAudio
            // reads the same name back.
            string outputFilePath = "recorded_audio.wav";
            waveFileWriter = new Wave.WaveFileWriter(outputFilePath, waveSource.WaveFormat);
            waveSource.StartRecording();
            Console.WriteLine("Recording started...");
        }

        private static void StopRecording()
        {
            waveSource.StopRecording();
            waveFileWriter.Dispose();
            waveSource.Dispose();
            Console.WriteLine("Recording stopped.");
        }

        /// <summary>
        /// Writes each captured buffer to the WAV file while a writer exists. The flush after every
        /// write keeps the file on disk current during recording.
        /// </summary>
        private static void OnDataAvailable(object sender, Wave.WaveInEventArgs e)
        {
            if (waveFileWriter != null)
            {
                waveFileWriter.Write(e.Buffer, 0, e.BytesRecorded);
                waveFileWriter.Flush();
            }
        }

        private static void TranscribeAudio()
        {
            string audioFilePath = "recorded_audio.wav";
            var speechClient = Google.Cloud.Speech.V1.SpeechClient.Create();
            // Sends the whole recorded file in one synchronous Recognize call. SampleRateHertz
            // matches the capture format, and US English is the language. The client comes from
            // SpeechClient.Create, which uses the environment's default Google credentials.
            var config = new Google.Cloud.Speech.V1.RecognitionConfig
            {
                Encoding = Google.Cloud.Speech.V1.RecognitionConfig.Types.AudioEncoding.EncodingUnspecified,
                SampleRateHertz = 44100,
                LanguageCode = "en-US"
            };
            var audio = Google.Cloud.Speech.V1.RecognitionAudio.FromFile(audioFilePath);

            var response = speechClient.Recognize(config, audio);
            // Prints only the first alternative of each result, which the service orders best
            // first.
            foreach (var result in response.Results)
            {
                Console.WriteLine($"Transcript: {result.Alternatives[0].Transcript}");
            }
        }

        /// <summary>
        /// Posts one chat-completion request and returns the raw JSON response text, not an
        /// extracted answer. On an HTTP failure it shows a dialog and returns a string beginning
        /// with "Error: ", so callers must check for that prefix.
        /// </summary>
        private static async Task<string> AskGrok(string prompt)
        {
            using HttpClient httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri("https://api.x.ai");

            // A system message and the user prompt form the conversation. Temperature 0 asks for
            // the least varied answer, and stream false makes the whole reply arrive as one body.
            var jsonBody = new
            {
                messages = new[]
                {
                    new { role = "system", content = "You are an assistant." },
                    new { role = "user", content = prompt }
                },
                model = "grok-beta",
                stream = false,
                temperature = 0
            };

            string jsonString = System.Text.Json.JsonSerializer.Serialize(jsonBody);
            var content = new StringContent(jsonString, System.Text.Encoding.UTF8, "application/json");

            // The bearer header is set on this client only. The client is disposed when the method
            // ends, so the header is not reused.
            httpClient.DefaultRequestHeaders.Authorization =
                    new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", GROK_API_KEY);
            try
            {
                HttpResponseMessage response = await httpClient.PostAsync("/v1/chat/completions", content);
                // EnsureSuccessStatusCode turns any non-2xx status into an HttpRequestException,
                // which sends it into the catch below.
                response.EnsureSuccessStatusCode();

                return await response.Content.ReadAsStringAsync();
            }
            catch (HttpRequestException e)
            {
                OwnedDialog.ShowMessage("Request error: " + e.Message);
                return $"Error: {e.Message}";
            }
        }

        /// <summary>
        /// Returns an access token for the calendar-events scope, or an empty string after a notice
        /// when a credential is not available. It loads the file credential first, then runs the
        /// user OAuth flow. The returned token comes from the file credential's underlying
        /// credential, not from the user credential.
        /// </summary>
        public string GetGoogleAccessToken()
        {
            var conn = GetGoogleCredential();
            if (conn == null)
            {
                PromptForResponse("Google Sign-In", "Google credential is not available.", "Continue", false, "", "", false, "", false);
                return string.Empty;
            }
            var cred = GetUserCredential();
            if (cred == null)
            {
                PromptForResponse("Google Sign-In", "Google user credential is not available.", "Continue", false, "", "", false, "", false);
                return string.Empty;
            }
            var token = conn.UnderlyingCredential;

            if (token == null)
			{
                PromptForResponse("Google Sign-In", "Unable to get the Google access token.", "Continue", false, "", "", false, "", false);
                return string.Empty;
            }
            // .Result blocks the calling thread until the token request finishes.
            return token.GetAccessTokenForRequestAsync().Result;
        }

        /// <summary>
        /// Get a credential for making Google requests.
        /// </summary>
        private Google.Apis.Auth.OAuth2.GoogleCredential GetGoogleCredential()
        {
            // Reads GoogleClientSecretPath and scopes the credential to calendar events only. The
            // stream is closed when the method returns.
            using (var stream = new System.IO.FileStream(GoogleClientSecretPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                return Google.Apis.Auth.OAuth2.GoogleCredential.FromStream(stream)
                    .CreateScoped(Google.Apis.Calendar.v3.CalendarService.Scope.CalendarEvents);
            }
        }

        /// <summary>
        /// Get a user credential for Google OAuth2 authorization.
        /// </summary>
        private Google.Apis.Auth.OAuth2.UserCredential GetUserCredential()
        {
            string[] scopes = { Google.Apis.Calendar.v3.CalendarService.Scope.CalendarEvents };
            string credPath = GoogleTokenFolder;
            using (var stream = new System.IO.FileStream(GoogleClientSecretPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                // With fullPath true, GoogleTokenFolder is used as given for the token store. A
                // previously stored token for the "user" key lets the broker skip the browser
                // sign-in. .Result blocks until authorization completes.
                Google.Apis.Util.Store.IDataStore dataStore = new Google.Apis.Util.Store.FileDataStore(credPath, fullPath: true);
                return Google.Apis.Auth.OAuth2.GoogleWebAuthorizationBroker.AuthorizeAsync(
                    Google.Apis.Auth.OAuth2.GoogleClientSecrets.FromStream(stream).Secrets,
                    scopes,
                    "user",
                    System.Threading.CancellationToken.None,
                    dataStore).Result;
            }
        }

        /// <summary>
        /// Lists up to 20 events for one calendar day, using an API key and no user sign-in. It
        /// returns an empty list in every failure case. Day bounds are built in US Eastern time,
        /// whatever the machine's zone.
        /// </summary>
        public List<Google.Apis.Calendar.v3.Data.Event> GetGooglePublicCalendarEvents(string calendarId, int year, int month, int day, bool showErrors = true)
        {
            // The flag is cleared first and set only in the catch. A missing key or calendar id
            // therefore returns empty with the flag false, so callers can tell "not configured"
            // apart from "request failed".
            LastPublicCalendarRequestFailed = false;
            string apiKey = MelronorIntegrationDefaults.EffectiveGoogleCalendarApiKey;
            if (apiKey.Length == 0)
            {
                // _googleCalendarApiKeyWarned is shared with ListGooglePublicCalendar, so the
                // missing-key dialog appears at most once per run across both methods.
                if (!_googleCalendarApiKeyWarned)
                {
                    _googleCalendarApiKeyWarned = true;
                    OwnedDialog.ShowMessage(
                        "Paste the Google Calendar API key on App Settings.",
                        "Google Calendar",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Warning);
                }
                return new List<Google.Apis.Calendar.v3.Data.Event>();
            }

            if (string.IsNullOrWhiteSpace(calendarId))
            {
                WarnMissingPublicCalendar(showErrors);
                return new List<Google.Apis.Calendar.v3.Data.Event>();
            }

            Google.Apis.Calendar.v3.CalendarService service = new Google.Apis.Calendar.v3.CalendarService(new Google.Apis.Services.BaseClientService.Initializer()
            {
                ApplicationName = "LorleVel",
                ApiKey = apiKey,
            });

            TimeZoneInfo easternTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
            // Midnight to 23:59:59 of the given day. These are Unspecified-kind values, so
            // DateTimeOffset accepts the Eastern offset below. For a winter day, GetUtcOffset
            // gives -05:00, so TimeMin becomes 00:00-05:00.
            DateTime rangeStart = new DateTime(year, month, day, 0, 0, 0);
            DateTime rangeEnd = new DateTime(year, month, day, 23, 59, 59);

            Google.Apis.Calendar.v3.EventsResource.ListRequest listRequest = service.Events.List(calendarId);
            listRequest.TimeMinDateTimeOffset = new DateTimeOffset(rangeStart, easternTimeZone.GetUtcOffset(rangeStart));
            listRequest.TimeMaxDateTimeOffset = new DateTimeOffset(rangeEnd, easternTimeZone.GetUtcOffset(rangeEnd));
            listRequest.TimeZone = "America/New_York";
            listRequest.ShowDeleted = false;
            // SingleEvents expands recurring events into separate instances. Ordering by StartTime
            // is only allowed by the API when SingleEvents is true.
            listRequest.SingleEvents = true;
            listRequest.MaxResults = 20;
            listRequest.OrderBy = Google.Apis.Calendar.v3.EventsResource.ListRequest.OrderByEnum.StartTime;

            try
            {
                Google.Apis.Calendar.v3.Data.Events eventsResult = listRequest.Execute();
                // A null response or null item list yields an empty list instead of null.
                return eventsResult?.Items?.ToList() ?? new List<Google.Apis.Calendar.v3.Data.Event>();
            }
            catch (Exception ex)
            {
                // Any exception marks the request failed. GoogleCalendarNotice chooses the offline
                // text when the failure looks like a network problem.
                LastPublicCalendarRequestFailed = true;
                if (showErrors)
                {
                    OwnedDialog.ShowMessage(
                        GoogleCalendarNotice(ex, Strings.Calendar_GoogleUnavailable),
                        "Google Calendar",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Information);
                }
                return new List<Google.Apis.Calendar.v3.Data.Event>();
            }
        }

        /// <summary>
        /// Range form that keeps only the events from ListGooglePublicCalendar, dropping the
        /// calendar name. It uses the public calendar id from settings.
        /// </summary>
        public List<Google.Apis.Calendar.v3.Data.Event> GetGooglePublicCalendarEvents(DateTime rangeStart, DateTime rangeEnd, bool showErrors = true)
        {
            return ListGooglePublicCalendar(rangeStart, rangeEnd, showErrors).Events;
        }

        /// <summary>
        /// Returns up to 250 events in one page, plus the calendar's title, for the configured
        /// public calendar between two wall-clock times in US Eastern time. On any failure the name
        /// is "" and the list is empty.
        /// </summary>
        public (List<Google.Apis.Calendar.v3.Data.Event> Events, string CalendarName) ListGooglePublicCalendar(DateTime rangeStart, DateTime rangeEnd, bool showErrors = true)
        {
            LastPublicCalendarRequestFailed = false;
            string calendarId = FormApplicationSettings.Instance.GetPublicCalendarId();
            string apiKey = MelronorIntegrationDefaults.EffectiveGoogleCalendarApiKey;
            if (apiKey.Length == 0)
            {
                if (showErrors && !_googleCalendarApiKeyWarned)
                {
                    _googleCalendarApiKeyWarned = true;
                    OwnedDialog.ShowMessage(
                        "Paste the Google Calendar API key on App Settings.",
                        "Google Calendar",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Warning);
                }
                return (new List<Google.Apis.Calendar.v3.Data.Event>(), "");
            }

            if (string.IsNullOrWhiteSpace(calendarId))
            {
                WarnMissingPublicCalendar(showErrors);
                return (new List<Google.Apis.Calendar.v3.Data.Event>(), "");
            }

            Google.Apis.Calendar.v3.CalendarService service = new Google.Apis.Calendar.v3.CalendarService(new Google.Apis.Services.BaseClientService.Initializer()
            {
                ApplicationName = "LorleVel",
                ApiKey = apiKey,
            });

            TimeZoneInfo easternTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");

            // The incoming values may be Local or Utc kind. The DateTimeOffset constructor throws
            // when such a value's offset differs from the one supplied, so the kind is cleared.
            // The clock time is then read as Eastern wall time.
            rangeStart = DateTime.SpecifyKind(rangeStart, DateTimeKind.Unspecified);
            rangeEnd = DateTime.SpecifyKind(rangeEnd, DateTimeKind.Unspecified);
            Google.Apis.Calendar.v3.EventsResource.ListRequest listRequest = service.Events.List(calendarId);
            listRequest.TimeMinDateTimeOffset = new DateTimeOffset(rangeStart, easternTimeZone.GetUtcOffset(rangeStart));
            listRequest.TimeMaxDateTimeOffset = new DateTimeOffset(rangeEnd, easternTimeZone.GetUtcOffset(rangeEnd));
            listRequest.TimeZone = "America/New_York";
            listRequest.ShowDeleted = false;
            listRequest.SingleEvents = true;
            // Only the first page is read here. Events past 250 in the range are silently left
            // out; ReadPublicCalendarPages follows page tokens instead.
            listRequest.MaxResults = 250;
            listRequest.OrderBy = Google.Apis.Calendar.v3.EventsResource.ListRequest.OrderByEnum.StartTime;

            try
            {
                Google.Apis.Calendar.v3.Data.Events eventsResult = listRequest.Execute();
                List<Google.Apis.Calendar.v3.Data.Event> events = eventsResult?.Items?.ToList() ?? new List<Google.Apis.Calendar.v3.Data.Event>();
                // The Events response's Summary carries the calendar's title, which is returned as
                // CalendarName.
                string name = eventsResult?.Summary ?? "";
                return (events, name);
            }
            catch (Exception ex)
            {
                LastPublicCalendarRequestFailed = true;
                if (showErrors)
                {
                    OwnedDialog.ShowMessage(
                        GoogleCalendarNotice(ex, Strings.Calendar_GoogleUnavailable),
                        "Google Calendar",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Information);
                }
                return (new List<Google.Apis.Calendar.v3.Data.Event>(), "");
            }
        }

        /// <summary>
        /// Reads every page of events in the range, using the church's time zone when it can be
        /// used and otherwise the Google calendar's own zone. It never shows dialogs: errors go to
        /// the log, and the result flags report what happened.
        /// </summary>
        public GooglePublicCalendarRead ReadPublicCalendarPages(DateTime rangeStart, DateTime rangeEnd)
        {
            List<Google.Apis.Calendar.v3.Data.Event> events = new List<Google.Apis.Calendar.v3.Data.Event>();
            string calendarId = FormApplicationSettings.Instance.GetPublicCalendarId();
            string apiKey = MelronorIntegrationDefaults.EffectiveGoogleCalendarApiKey;
            // Both flags are false when the key or calendar id is missing. A thrown error gives
            // true and false, and success gives true and true.
            if (apiKey.Length == 0 || string.IsNullOrWhiteSpace(calendarId))
            {
                return new GooglePublicCalendarRead(false, false, events);
            }
            try
            {
                Google.Apis.Calendar.v3.CalendarService service = new Google.Apis.Calendar.v3.CalendarService(
                    new Google.Apis.Services.BaseClientService.Initializer()
                    {
                        ApplicationName = "LorleVel",
                        ApiKey = apiKey,
                    });
                string googleZoneId = null;
                // The calendar's metadata is fetched only when the church zone id cannot be used.
                // Choose then gets the church id, the Google zone or null, and the local zone as a
                // last fallback.
                if (!ClerkCalendarZone.TryUse(ChurchTimeZoneId()))
                {
                    googleZoneId = ReadGoogleCalendarTimeZone(service, calendarId);
                }
                TimeZoneInfo calendarZone = ClerkCalendarZone.Choose(ChurchTimeZoneId(), googleZoneId, TimeZoneInfo.Local);
                string calendarZoneId = ClerkCalendarZone.IanaId(calendarZone);

                DateTime rangeStartInZone = DateTime.SpecifyKind(rangeStart, DateTimeKind.Unspecified);
                DateTime rangeEndInZone = DateTime.SpecifyKind(rangeEnd, DateTimeKind.Unspecified);
                string pageToken = null;

                // Stops at 20 pages, so at most 20 × 250 = 5000 events are collected. Each request
                // repeats the same filters and only changes PageToken.
                for (int pageNumber = 0; pageNumber < 20; pageNumber++)
                {
                    Google.Apis.Calendar.v3.EventsResource.ListRequest listRequest = service.Events.List(calendarId);
                    listRequest.TimeMinDateTimeOffset = new DateTimeOffset(
                        rangeStartInZone,
                        calendarZone.GetUtcOffset(rangeStartInZone));
                    listRequest.TimeMaxDateTimeOffset = new DateTimeOffset(
                        rangeEndInZone,
                        calendarZone.GetUtcOffset(rangeEndInZone));
                    listRequest.TimeZone = calendarZoneId;
                    listRequest.ShowDeleted = false;
                    listRequest.SingleEvents = true;
                    listRequest.MaxResults = 250;
                    listRequest.OrderBy = Google.Apis.Calendar.v3.EventsResource.ListRequest.OrderByEnum.StartTime;
                    // PageToken is null on the first pass, and later passes send the token
                    // returned by the previous page.
                    listRequest.PageToken = pageToken;
                    Google.Apis.Calendar.v3.Data.Events eventsResult = listRequest.Execute();
                    if (eventsResult?.Items != null)
                    {
                        events.AddRange(eventsResult.Items);
                    }
                    // An empty or missing next-page token means the last page was read.
                    pageToken = eventsResult?.NextPageToken;
                    if (string.IsNullOrEmpty(pageToken))
                    {
                        break;
                    }
                }

                return new GooglePublicCalendarRead(true, true, events);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The church Google calendar could not be read.", ex);
                // Events collected from pages read before the failure are still returned with the
                // failure flag.
                return new GooglePublicCalendarRead(true, false, events);
            }
        }

        /// <summary>
        /// Returns the church tenant's zone id, or an empty string when it is null or cannot be
        /// read. Read errors are logged.
        /// </summary>
        private static string ChurchTimeZoneId()
        {
            try
            {
                return ChurchTenantService.Instance.Current.TimeZoneId ?? String.Empty;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The church time zone could not be read.", ex);
                return String.Empty;
            }
        }

        /// <summary>
        /// Returns the calendar's time-zone id from its metadata. It gives null on any error, which
        /// it logs, so the caller can fall back to another zone.
        /// </summary>
        private static string ReadGoogleCalendarTimeZone(
            Google.Apis.Calendar.v3.CalendarService service,
            string calendarId)
        {
            try
            {
                Google.Apis.Calendar.v3.Data.Calendar metadata =
                    service.Calendars.Get(calendarId).Execute();
                return metadata?.TimeZone;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The Google calendar time zone could not be read.", ex);
                return null;
            }
        }

        /// <summary>
        /// Inserts an event on behalf of the signed-in user and reports the created event's link in
        /// a dialog. If no user service can be obtained, the returned error text is shown instead.
        /// </summary>
        public async Task AddEventToGoogleCalendar(string calendarId, string eventName, string eventDescription, DateTime startDateTime, DateTime endDateTime)
        {
            var (service, error) = await GetUserCalendarServiceAsync(Form.ActiveForm);
            if (service == null)
            {
                OwnedDialog.ShowMessage(error, "Google Calendar", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            // DateTime values convert to DateTimeOffset implicitly. A Local or Unspecified value
            // takes the machine's local offset, and a Utc value takes offset zero.
            var calendarEvent = new Google.Apis.Calendar.v3.Data.Event
            {
                Summary = eventName,
                Description = eventDescription,
                Start = new Google.Apis.Calendar.v3.Data.EventDateTime
                {
                    DateTimeDateTimeOffset = startDateTime,
                },
                End = new Google.Apis.Calendar.v3.Data.EventDateTime
                {
                    DateTimeDateTimeOffset = endDateTime,
                },
            };

            try
            {
                var request = service.Events.Insert(calendarEvent, calendarId);
                var createdEvent = await request.ExecuteAsync();
                OwnedDialog.ShowMessage($"Event created: {createdEvent.HtmlLink}");
            }
            catch (Exception ex)
            {
                OwnedDialog.ShowMessage(
                    GoogleCalendarNotice(ex, Strings.Calendar_EventNotCreated),
                    "Google Calendar",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Shows the "set the public calendar" notice at most once per run, and never when
        /// showErrors is false.
        /// </summary>
        private static void WarnMissingPublicCalendar(bool showErrors)
        {
            if (!showErrors || _publicCalendarIdWarned)
            {
                return;
            }
            _publicCalendarIdWarned = true;
            OwnedDialog.ShowMessage(
                Strings.Get("ChurchSettings_SetPublicCalendar"),
                "Google Calendar",
                System.Windows.Forms.MessageBoxButtons.OK,
                System.Windows.Forms.MessageBoxIcon.Information);
        }

        /// <summary>
        /// Chooses the offline text when the exception is a network failure or the machine does not
        /// look online. Otherwise it returns the caller's message.
        /// </summary>
        private static string GoogleCalendarNotice(Exception ex, string whenOnline)
        {
            if (InternetReachability.IsNetworkFailure(ex) || !InternetReachability.LooksOnline())
            {
                return Strings.Calendar_GoogleOffline;
            }
            return whenOnline;
        }

        /// <summary>
        /// Creates a reservation event and returns its id and link with a null Error. On any
        /// failure it returns null id and link with an error text, and shows a dialog only when
        /// showErrors is set.
        /// </summary>
        public async Task<(string EventId, string EventLink, string Error)> InsertGoogleCalendarEvent(
            string calendarId,
            string eventName,
            string eventDescription,
            string location,
            DateTime startDateTime,
            DateTime endDateTime,
            bool showErrors = true)
        {
            if (string.IsNullOrWhiteSpace(calendarId))
            {
                if (showErrors)
                {
                    OwnedDialog.ShowMessage(
                        "Set the Facilities Google Calendar ID on Manage Facilities before a reservation can be added to the calendar.",
                        "Facilities Calendar",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Warning);
                }
                // This error is returned whether or not showErrors is set, so callers can still
                // log it.
                return (null, null, "The Google Calendar id is not set.");
            }

            var (service, error) = await GetUserCalendarServiceAsync(Form.ActiveForm);
            if (service == null)
            {
                if (showErrors)
                {
                    OwnedDialog.ShowMessage(error, "Facilities Calendar", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
                return (null, null, error);
            }

            try
            {
                var calendarEvent = BuildCalendarEvent(eventName, eventDescription, location, startDateTime, endDateTime);
                // The calendar id is trimmed, so stray spaces pasted into settings do not break
                // the request.
                var request = service.Events.Insert(calendarEvent, calendarId.Trim());
                var createdEvent = await request.ExecuteAsync();
                return (createdEvent.Id, createdEvent.HtmlLink, null);
            }
            catch (Exception ex)
            {
                string message = GoogleCalendarNotice(ex, Strings.Calendar_ReservationNotAdded);
                if (showErrors)
                {
                    OwnedDialog.ShowMessage(message, "Facilities Calendar", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                return (null, null, message);
            }
        }

        /// <summary>
        /// Patches an existing event and returns Ok with its new link. A missing calendar or event
        /// id returns at once, without a dialog even when showErrors is true.
        /// </summary>
        public async Task<(bool Ok, string EventLink, string Error)> UpdateGoogleCalendarEvent(
            string calendarId,
            string eventId,
            string eventName,
            string eventDescription,
            string location,
            DateTime startDateTime,
            DateTime endDateTime,
            bool showErrors = true)
        {
            if (string.IsNullOrWhiteSpace(calendarId) || string.IsNullOrWhiteSpace(eventId))
            {
                return (false, null, "The Google Calendar event id is missing.");
            }

            var (service, error) = await GetUserCalendarServiceAsync(Form.ActiveForm);
            if (service == null)
            {
                if (showErrors)
                {
                    OwnedDialog.ShowMessage(error, "Facilities Calendar", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
                return (false, null, error);
            }

            try
            {
                var calendarEvent = BuildCalendarEvent(eventName, eventDescription, location, startDateTime, endDateTime);
                // Patch changes only the fields set on the event object sent. Both ids are
                // trimmed, as in the insert.
                var request = service.Events.Patch(calendarEvent, calendarId.Trim(), eventId.Trim());
                var updatedEvent = await request.ExecuteAsync();
                return (true, updatedEvent.HtmlLink, null);
            }
            catch (Exception ex)
            {
                string message = GoogleCalendarNotice(ex, Strings.Calendar_ReservationNotUpdated);
                if (showErrors)
                {
                    OwnedDialog.ShowMessage(message, "Facilities Calendar", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                return (false, null, message);
            }
        }
    }
}
