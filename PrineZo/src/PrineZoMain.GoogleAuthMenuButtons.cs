/*
 * Connects the kiosk's main form to Google Calendar, Office PDF export, text messaging and the
 * main-screen module buttons. Calendar calls go through GetUserCalendarServiceAsync, which checks
 * for the client secret file and a connection, then gets a credential from
 * RequestGoogleCredentialAsync and stores the new service in _calendarService. Sign-in runs the
 * broker on a worker task, waits briefly, and only then shows a cancellable wait dialog. The
 * refresh token is kept in a file data store under GoogleTokenFolder, and sign-out clears that
 * store. Each module button checks the church feature flag, then the user's access, before opening
 * or re-showing its form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using Twilio;
using Twilio.Rest.Api.V2010.Account;
using Twilio.Types;
using Document = Microsoft.Office.Interop.Word.Document;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// The main kiosk form: opens the service modules behind their feature and
    /// access checks, and holds the calendar, document and text-message helpers
    /// those modules use.
    /// </summary>
    public sealed partial class PrineZoMain : Form
    {
        public async Task<(bool Ok, string? Error)> DeleteGoogleCalendarEvent(string? calendarId,
            string? eventId, bool showErrors = true)
        {
            // A missing calendar or event id means nothing was booked, so the call reports success
            // without signing in.
            if (string.IsNullOrWhiteSpace(calendarId) || string.IsNullOrWhiteSpace(eventId))
                return (true, null);

            // The active form becomes the owner of any sign-in wait dialog. When showErrors is
            // false, the caller gets the failure text and decides how to show it.
            var (service, failure) = await GetUserCalendarServiceAsync(Form.ActiveForm);
            if (service == null)
            {
                if (showErrors)
                    OwnedDialog.ShowMessage(failure!, "Facilities Calendar",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return (false, failure);
            }

            try
            {
                // Ids are trimmed because stored values may carry surrounding whitespace, which
                // would make the request miss the event.
                await service.Events.Delete(calendarId.Trim(), eventId.Trim()).ExecuteAsync();
                return (true, null);
            }
            catch (Exception ex)
            {
                // An event that is already gone (404, 410 or "Not Found" in the message) counts as
                // deleted, so removing a reservation twice still succeeds.
                if (ex.Message.Contains("404") || ex.Message.Contains("410") ||
                    ex.Message.Contains("Not Found"))
                    return (true, null);
                var failureText = GoogleCalendarNotice(ex, Strings.Calendar_ReservationNotRemoved);
                if (showErrors)
                    OwnedDialog.ShowMessage(failureText, "Facilities Calendar",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                return (false, failureText);
            }
        }

        /// <summary>
        /// Builds a Google event whose start and end are the given wall-clock times taken as
        /// Eastern time, each with its own offset and the named zone. An evening that crosses
        /// midnight simply gets a later end date.
        /// </summary>
        private static Google.Apis.Calendar.v3.Data.Event BuildCalendarEvent(string eventName, string eventDescription,
            string location, DateTime startDateTime, DateTime endDateTime)
        {
            return new Google.Apis.Calendar.v3.Data.Event
            {
                Summary = eventName,
                Description = eventDescription,
                Location = location,
                Start = new Google.Apis.Calendar.v3.Data.EventDateTime
                {
                    DateTimeDateTimeOffset = ToEasternOffset(startDateTime),
                    TimeZone = "America/New_York",
                },
                End = new Google.Apis.Calendar.v3.Data.EventDateTime
                {
                    DateTimeDateTimeOffset = ToEasternOffset(endDateTime),
                    TimeZone = "America/New_York",
                },
            };
        }

        /// <summary>
        /// Open Google's consent page so the staff member can approve editing the
        /// kiosk calendar.
        /// </summary>
        public async Task<(bool Ok, string? Error)> AuthorizeGoogleCalendarAsync(IWin32Window? owner)
        {
            // Clears the stored failure before asking again, so only the result of this attempt is
            // reported.
            _calendarAuthFailure = null;
            var (service, failure) = await GetUserCalendarServiceAsync(owner);
            return (service != null, failure);
        }

        /// <summary>
        /// Delete the saved Google consent (FileDataStore refresh token) and the in-memory
        /// Calendar service. Also removes any lingering legacy token.json so sign-out
        /// is complete.
        /// </summary>
        public async Task<(bool Ok, string? Error)> SignOutGoogleCalendarAsync()
        {
            // Dropping the cached service and failure first means the next calendar call must sign
            // in again, even if clearing the store below fails.
            _calendarService = null;
            _calendarAuthFailure = null;
            try
            {
                // The true argument makes GoogleTokenFolder a full path rather than a name under
                // the user's app data folder. ClearAsync removes every saved credential in that
                // store.
                await new Google.Apis.Util.Store.FileDataStore(GoogleTokenFolder, true).ClearAsync();
            }
            catch (DirectoryNotFoundException)
            {
            }
            catch (Exception ex)
            {
                return (false, "The saved Google sign-in could not be cleared. " + ex.Message);
            }

            // Older token.json locations are removed on a best-effort basis. A failure there never
            // turns a successful sign-out into an error.
            TryDeleteGoogleTokenPath(Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.ApplicationData), "token.json"));
            TryDeleteGoogleTokenPath(Path.Combine(AppContext.BaseDirectory, "token.json"));
            return (true, null);
        }

        /// <summary>
        /// Each call gets a credential again and replaces _calendarService, and does not reuse a
        /// cached service. A saved refresh token lets this finish without a browser.
        /// </summary>
        private async Task<(Google.Apis.Calendar.v3.CalendarService? Service, string? Error)>
            GetUserCalendarServiceAsync(IWin32Window? owner)
        {
            // The missing-file message doubles as guidance for the caller, which goes on showing
            // sessions without a Google conflict check.
            if (!File.Exists(GoogleClientSecretPath))
                return (null, "Google Calendar is not configured — add credentials.json to the "
                    + "kiosk folder. Showing all sessions in the room without a Google conflict "
                    + "message.");

            if (!InternetReachability.LooksOnline())
                return (null, Strings.GoogleSignIn_Offline);

            var (credential, failure) = await RequestGoogleCredentialAsync(owner);
            if (credential == null)
                return (null, failure);

            _calendarService = new Google.Apis.Calendar.v3.CalendarService(
                new Google.Apis.Services.BaseClientService.Initializer
                {
                    HttpClientInitializer = credential,
                    ApplicationName = ChurchText.StaffTitle,
                });
            return (_calendarService, null);
        }

        /// <summary>
        /// Returns either a credential or a user-facing error, never both. The order of checks is
        /// local secret file, then connectivity, then the broker, so offline kiosks fail fast and
        /// do not wait on the network.
        /// </summary>
        private async Task<(Google.Apis.Auth.OAuth2.UserCredential? Credential, string? Error)>
            RequestGoogleCredentialAsync(IWin32Window? owner)
        {
            if (!File.Exists(GoogleClientSecretPath))
                return (null, GoogleSignInFailure("The client secret file was not found."));

            Google.Apis.Auth.OAuth2.ClientSecrets secrets;
            try
            {
                using var stream = new FileStream(GoogleClientSecretPath,
                    FileMode.Open, FileAccess.Read);
                // A malformed or unreadable secrets file surfaces here as the exception message
                // inside the standard sign-in failure text.
                secrets = Google.Apis.Auth.OAuth2.GoogleClientSecrets.FromStream(stream).Secrets;
            }
            catch (Exception ex)
            {
                return (null, GoogleSignInFailure(ex.Message));
            }

            if (!InternetReachability.LooksOnline())
                return (null, Strings.GoogleSignIn_Offline);

            // Two-minute cap so a user who walks away doesn't leave sign-in waiting forever.
            var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromMinutes(2));
            // Stays true while this method owns the token source. It becomes false once disposal
            // is handed to the continuation in ObserveGoogleAuthTask, so the token is not disposed
            // while the broker may still be watching it.
            var keepCancellationRegistration = true;
            // Set only by the dialog's Cancel event. It tells a user cancel apart from the
            // two-minute timeout, since both end up as the same cancelled token.
            var userCancelled = false;

            // Task.Run keeps the broker off the UI thread, so the modal dialog below can pump
            // messages while a browser consent page is open. The user key "user" names the saved
            // token entry in the store.
            Task<Google.Apis.Auth.OAuth2.UserCredential> authTask = Task.Run(() =>
                Google.Apis.Auth.OAuth2.GoogleWebAuthorizationBroker.AuthorizeAsync(
                    secrets, new[] { Google.Apis.Calendar.v3.CalendarService.Scope.CalendarEvents },
                    "user", cts.Token,
                    new Google.Apis.Util.Store.FileDataStore(GoogleTokenFolder, true)));

            try
            {
                // Usually a saved refresh token finishes within a second or two.
                if (!authTask.IsCompleted)
                    await Task.WhenAny(authTask, Task.Delay(400));

                if (!authTask.IsCompleted)
                {
                    using var waitDialog = new FormGoogleSignInWait();
                    // Cancel only signals the token. The timer below then closes the dialog once
                    // it sees the cancellation.
                    waitDialog.CancelRequested += (_, _) =>
                    {
                        userCancelled = true;
                        cts.Cancel();
                    };

                    // The dialog runs its own modal message loop, so this UI timer polls every 200
                    // ms. Setting DialogResult closes the dialog once the broker finishes, the
                    // user cancels, or the two-minute source cancels itself.
                    using var dialogClose = new System.Windows.Forms.Timer { Interval = 200 };
                    dialogClose.Tick += (_, _) =>
                    {
                        if (waitDialog.IsDisposed)
                            return;
                        if (authTask.IsCompleted || cts.IsCancellationRequested)
                            waitDialog.DialogResult = DialogResult.OK;
                    };
                    dialogClose.Start();

                    if (owner is null)
                        OwnedDialog.ShowDialogInFront(null, waitDialog);
                    else
                        OwnedDialog.ShowDialogInFront(owner, waitDialog);

                    // Stopping the timer before it is disposed keeps its Tick handler from
                    // touching the disposed dialog.
                    dialogClose.Stop();
                }

                // The dialog can close on cancellation before the broker task has ended. In that
                // case the result is abandoned, and the still-running task is observed in the
                // background.
                if (!authTask.IsCompleted)
                {
                    if (!cts.IsCancellationRequested)
                        cts.Cancel();
                    ObserveGoogleAuthTask(authTask, cts);
                    keepCancellationRegistration = false;

                    return (null, GoogleSignInFailure(userCancelled
                        ? "Sign-in was cancelled."
                        : "Sign-in timed out after two minutes."));
                }

                // Awaiting a task that ended cancelled or faulted throws here, which sends control
                // to the catch blocks below.
                var credential = await authTask;
                return credential != null
                    ? (credential, null)
                    : (null, GoogleSignInFailure("Google did not return a credential."));
            }
            catch (OperationCanceledException)
            {
                return (null, GoogleSignInFailure(userCancelled
                    ? "Sign-in was cancelled."
                    : "Sign-in timed out after two minutes."));
            }
            catch (Exception ex)
            {
                // Any failure that looks like a network problem, or happens while the machine
                // appears offline, gets the plain offline message instead of the raw exception
                // text.
                if (InternetReachability.IsNetworkFailure(ex) || !InternetReachability.LooksOnline())
                    return (null, Strings.GoogleSignIn_Offline);

                return (null, GoogleSignInFailure(ex.GetBaseException().Message));
            }
            finally
            {
                // Disposes the source only while this method still owns it. Otherwise the
                // continuation set up by ObserveGoogleAuthTask disposes it.
                if (keepCancellationRegistration)
                    cts.Dispose();
            }
        }

        /// <summary>
        /// Wraps a short reason with the hint that the OAuth client must be a desktop-app type, and
        /// names the secret file path from the tenant settings.
        /// </summary>
        private static string GoogleSignInFailure(string reason)
        {
            return "Google sign-in did not finish. " + reason
                + " The OAuth client must be a Google \"Desktop app\" client. The file is "
                + ChurchTenantService.Instance.GoogleOAuthClientSecretPath + ".";
        }

        /// <summary>
        /// Handles both shapes a token path may take, a folder or a single file. Errors are
        /// swallowed so one locked path cannot stop sign-out.
        /// </summary>
        private static void TryDeleteGoogleTokenPath(string path)
        {
            try
            {
                if (Directory.Exists(path))
                    Directory.Delete(path, recursive: true);
                else if (File.Exists(path))
                    File.Delete(path);
            }
            catch (Exception)
            {
                // A locked file is OK — sign-out already cleared the active broker store.
            }
        }

        /// <summary>
        /// Runs after an abandoned sign-in task ends. Reading Exception marks a fault as observed
        /// so it is not raised as an unobserved task exception, and only then is the token source
        /// disposed.
        /// </summary>
        private static void ObserveGoogleAuthTask(
            Task<Google.Apis.Auth.OAuth2.UserCredential> authTask,
            System.Threading.CancellationTokenSource cts)
        {
            authTask.ContinueWith(task =>
            {
                if (task.IsFaulted)
                    _ = task.Exception;
                cts.Dispose();
            }, TaskScheduler.Default);
        }

        /// <summary>
        /// Treats the value as Eastern wall-clock time whatever its Kind. Setting the kind to
        /// Unspecified makes GetUtcOffset read it in that zone, so a summer time gets −04:00 and a
        /// winter time −05:00.
        /// </summary>
        private static DateTimeOffset ToEasternOffset(DateTime localEastern)
        {
            var tz = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
            var unspecified = DateTime.SpecifyKind(localEastern, DateTimeKind.Unspecified);
            return new DateTimeOffset(unspecified, tz.GetUtcOffset(unspecified));
        }

        /// <summary>
        /// Shows a modal prompt with up to three buttons and an optional text box, and returns what
        /// FormPromptResponse.Show returns.
        /// </summary>
        public string PromptForResponse(string windowText, string labelText, string button1Text = "Continue", bool displayTextBox = false, string defaultValue = "",
            string button2Text = "", bool suppressSpeech = false, string button3Text = "", bool largeWindow = false)
        {
            // Prefer the frontmost window so the prompt lands where the user is.
            var owner = Form.ActiveForm;
            // Falls back to the main form when no form is active or the active one is already
            // disposed.
            if (owner is null || owner.IsDisposed || owner == this)
                owner = this;
            return FormPromptResponse.Show(windowText, labelText, button1Text, displayTextBox,
                defaultValue, button2Text, suppressSpeech, button3Text, largeWindow, owner);
        }

        /// <summary>
        /// Writes a PDF with the same name next to the Word file, so notes.docx becomes notes.pdf.
        /// Word runs hidden and is closed and quit after saving.
        /// </summary>
        public void CreatePdfFromWordDocument(string wordDocumentPath)
        {
            var pdfDocumentPath = Path.ChangeExtension(wordDocumentPath, ".pdf");

            var wordApplication = OfficeApplicationMissing.OpenWord();
            wordApplication.Visible = false;

            var documents = wordApplication.Documents;
            Document wordDocument = documents.Open(wordDocumentPath);

            wordDocument.SaveAs2(pdfDocumentPath,
                Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatPDF);
            wordDocument.Close();
            wordApplication.Quit();
        }

        /// <summary>
        /// Exports the deck to PDF, then writes the expected PDF path into a small text pointer
        /// file whose location comes from the PathToSermonNotes setting. A missing or blank deck
        /// path only shows a prompt.
        /// </summary>
        public void CreatePdfFromPowerPointPresentation(string pptFilePath)
        {
            if (string.IsNullOrWhiteSpace(pptFilePath) || !File.Exists(pptFilePath))
            {
                PromptForResponse("PowerPoint File Not Found", "The PowerPoint file was not found.", "Continue");
                return;
            }

            // The PDF path is derived the same way the export names its output, with the deck's
            // extension replaced by .pdf.
            var pdfFilePath = Path.ChangeExtension(pptFilePath, ".pdf");

            GeneratedDeckBuilder.WritePdfBeside(pptFilePath);

            var directory = Path.GetDirectoryName(FormApplicationSettings.Instance.UserSettings.PathToSermonNotes);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);

            var pdfPathFile = FormApplicationSettings.Instance.UserSettings.PathToSermonNotes;
            // A setting that is a folder, or has no extension, is treated as a folder, and the
            // pointer goes into LastAnnouncementPdf.txt inside it. A null setting falls through to
            // that file in the temp folder. A setting such as last.txt is used as the pointer file
            // itself.
            if (Directory.Exists(pdfPathFile) || string.IsNullOrEmpty(Path.GetExtension(pdfPathFile)))
                pdfPathFile = Path.Combine(pdfPathFile ?? directory ?? Path.GetTempPath(),
                    "LastAnnouncementPdf.txt");

            // Creates the pointer's own folder, which differs from the one created above when the
            // setting names a folder.
            var pointerDirectory = Path.GetDirectoryName(pdfPathFile);
            if (!string.IsNullOrEmpty(pointerDirectory))
                Directory.CreateDirectory(pointerDirectory);

            // Overwrites any earlier pointer, so it always names the most recently exported deck.
            File.WriteAllText(pdfPathFile, pdfFilePath);
        }

        /// <summary>
        /// Only reports whether a form was given. Whether the keyboard appears is decided inside
        /// KioskOnScreenKeyboard.
        /// </summary>
        public void ConditionallyOpenVirtualKeyboard(Form form)
        {
            KioskOnScreenKeyboard.ShouldLaunchOnScreenOpen(form != null);
        }

        /// <summary>
        /// First open: shows the visitor form, hides it behind the Visitors access key, resets it
        /// through Initialize, and offers the keyboard. If it is already visible, it is just
        /// brought forward.
        /// </summary>
        private void ButtonMainVisitor_Click(object sender, EventArgs e)
        {
            if (!ChurchFeatureAllows("Visitor"))
                return;
            if (!UserContext.RequireAccess("Visitors"))
                return;

            if (!RegisterVisitorForm.Visible)
            {
                OpenModule(RegisterVisitorForm);
                ConcealModule(RegisterVisitorForm, "Visitors");
                RegisterVisitorForm.Initialize();
                ConditionallyOpenVirtualKeyboard(RegisterVisitorForm);
                return;
            }
            OpenModule(RegisterVisitorForm);
        }

        private void ButtonMainContact_Click(object sender, EventArgs e)
        {
            if (!ChurchFeatureAllows("ContactUs"))
                return;

            // A member session may open Contact Us without Visitors access, but only when the
            // screen map lets guests open it.
            var memberContact = MemberAccess.IsMemberSession(UserContext.Current)
                && ScreenAccessMap.GuestOpensContactUs;
            if (!memberContact
                && !UserContext.RequireAccess("Visitors"))
                return;

            if (!ContactForm.Visible)
            {
                FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningContact);
                // Positions the contact form on this form's monitor before it is opened, then
                // applies the public-request layout.
                ContactForm.ShowOnSameMonitor(this);
                OpenModule(ContactForm);
                ConcealModule(ContactForm, "Visitors");
                ContactForm.ApplyPublicRequestChrome();
                ConditionallyOpenVirtualKeyboard(ContactForm);
                return;
            }
            OpenModule(ContactForm);
        }

        /// <summary>Planner / idle shortcuts — same guards as the main screen.</summary>
        public void OpenPrayerRequestsFromPlanner()
        {
            ButtonMainPrayerRequests_Click(this, EventArgs.Empty);
        }

        public void OpenSermonNotesFromPlanner()
        {
            ButtonMainSermonNotes_Click(this, EventArgs.Empty);
        }

        public void OpenAnnouncementsFromPlanner()
        {
            ButtonMainAnnoucements_Click(this, EventArgs.Empty);
        }

        private void ButtonMainPrayerRequests_Click(object sender, EventArgs e)
        {
            if (!ChurchFeatureAllows("PrayerRequests"))
                return;

            // A verified member goes to their own prayer list; the staff list stays
            // behind its access check.
            if (MemberAccess.IsMemberSession(UserContext.Current))
            {
                OpenMemberPrayerList();
                return;
            }

            if (!UserContext.RequireAccess("PrayerRequests"))
                return;

            // Same open pattern as the other modules: a voice cue and concealment only on first
            // open, and bring-forward otherwise.
            if (!PrayerRequestsForm.Visible)
            {
                FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningPrayer);
                OpenModule(PrayerRequestsForm);
                ConcealModule(PrayerRequestsForm, "PrayerRequests");
                ConditionallyOpenVirtualKeyboard(PrayerRequestsForm);
                return;
            }
            OpenModule(PrayerRequestsForm);
        }

        private void ButtonMonthlyCalendar_Click(object sender, EventArgs e)
        {
            if (!ChurchFeatureAllows("MonthlyCalendar"))
                return;
            if (!UserContext.RequireAccess("Calendar"))
                return;

            // The calendar module is concealed under the Calendar access key, matching the check
            // above.
            if (!CalendarForm.Visible)
            {
                FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningCalendar);
                OpenModule(CalendarForm);
                ConcealModule(CalendarForm, "Calendar");
                ConditionallyOpenVirtualKeyboard(CalendarForm);
                return;
            }
            OpenModule(CalendarForm);
        }

        private void ButtonMainSermonNotes_Click(object sender, EventArgs e)
        {
            if (!ChurchFeatureAllows("SermonNotes"))
                return;
            if (!UserContext.RequireAccess("SermonNotes"))
                return;

            // Unlike the other modules, sermon notes opens without offering the on-screen
            // keyboard.
            if (!SermonNotesForm.Visible)
            {
                FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningSermon);
                OpenModule(SermonNotesForm);
                ConcealModule(SermonNotesForm, "SermonNotes");
                return;
            }
            OpenModule(SermonNotesForm);
        }

        /// <summary>
        /// The message text is shown back in a dialog only after a successful send. Failures show
        /// nothing here.
        /// </summary>
        private void SendSmsText(string numberToText, string textMessage)
        {
            var result = TwilioTextSend.Send(numberToText, textMessage, 0, null);
            if (result.Sent)
                OwnedDialog.ShowMessage(textMessage);
        }


        /// <summary>
        /// Blank number or text fails before any network use, and offline is reported before a send
        /// is tried. The notice text passed to the sender is used on a send failure.
        /// </summary>
        public TextDelivery TrySendText(string numberToText, string textMessage)
        {
            if (string.IsNullOrWhiteSpace(numberToText) || string.IsNullOrWhiteSpace(textMessage))
                return TextDelivery.Failed;

            if (!InternetReachability.LooksOnline())
                return TextDelivery.NoInternet;

            var result = TwilioTextSend.Send(numberToText, textMessage, 0, "A text was not sent.");
            if (result.Sent)
                return TextDelivery.Sent;

            return result.NoInternet ? TextDelivery.NoInternet : TextDelivery.Failed;
        }

        /// <summary>
        /// Collapses both NoInternet and Failed into false for callers that only need success.
        /// </summary>
        public bool TrySendSms(string numberToText, string textMessage)
        {
            return TrySendText(numberToText, textMessage) == TextDelivery.Sent;
        }

        /// <summary>
        /// Reads at most one message, the first in the account's listing. Out values stay empty
        /// strings whenever it returns false, including after an error that is shown in a dialog.
        /// </summary>
        private bool ReceiveSmsText(out string callingNumber, out string textMessage)
        {
            callingNumber = "";
            textMessage = "";
            try
            {
                TwilioClient.Init(MelronorIntegrationDefaults.EffectiveTwilioAccountSid,
                    MelronorIntegrationDefaults.EffectiveTwilioAuthToken);

                var messageResource = MessageResource.Read(limit: 1).FirstOrDefault();
                if (messageResource != null)
                {
                    callingNumber = messageResource.From.ToString();
                    textMessage = messageResource.Body;
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                OwnedDialog.ShowMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Shows each of up to ten message bodies in its own dialog. Client or network errors are
        /// not caught here and go to the caller.
        /// </summary>
        private void RetrieveSmsTexts()
        {
            TwilioClient.Init(MelronorIntegrationDefaults.EffectiveTwilioAccountSid,
                MelronorIntegrationDefaults.EffectiveTwilioAuthToken);

            var messageResources = MessageResource.Read(limit: 10).ToList();
            foreach (MessageResource messageResource in messageResources)
                OwnedDialog.ShowMessage(messageResource.Body);
        }

        /// <summary>
        /// Fills three parallel lists for up to ten messages, so index i of each list describes the
        /// same message. Errors go to the caller, and the lists stay empty if reading fails.
        /// </summary>
        private void RetrieveSmsTexts(out List<string> callingNumbers, out List<string> textMessages, out List<string> ids)
        {
            callingNumbers = new List<string>();
            textMessages = new List<string>();
            ids = new List<string>();

            TwilioClient.Init(MelronorIntegrationDefaults.EffectiveTwilioAccountSid,
                MelronorIntegrationDefaults.EffectiveTwilioAuthToken);

            var messageResources = MessageResource.Read(limit: 10).ToList();
            foreach (MessageResource messageResource in messageResources)
            {
                callingNumbers.Add(messageResource.From.ToString());
                textMessages.Add(messageResource.Body);
                ids.Add(messageResource.Sid);
            }
        }

        /// <summary>
        /// The database connection is released before the form closes.
        /// </summary>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            Close();
        }

        private void ButtonMainAnnoucements_Click(object sender, EventArgs e)
        {
            if (!ChurchFeatureAllows("Announcements"))
                return;
            if (!UserContext.RequireAccess("Announcements"))
                return;

            if (!AnnouncementsForm.Visible)
            {
                FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningAnnouncements);
                OpenModule(AnnouncementsForm);
                ConcealModule(AnnouncementsForm, "Announcements");
                ConditionallyOpenVirtualKeyboard(AnnouncementsForm);
                return;
            }
            OpenModule(AnnouncementsForm);
        }


        /// <summary>
        /// Child check-in also has to be allowed before sign-in. Its first open runs through
        /// OpenWithBusyFeedback on the button, which supplies the form and then does the usual
        /// open, conceal, initialize and keyboard steps.
        /// </summary>
        private void ButtonMainChildCheckin_Click(object sender, EventArgs e)
        {
            if (!ChurchFeatureAllows("Children"))
                return;
            if (!UserContext.AllowBeforeSignIn("ChildCheckIn"))
                return;
            if (!UserContext.RequireAccess("ChildCheckIn"))
                return;

            if (!ChildCheckInForm.Visible)
            {
                OpenWithBusyFeedback(ButtonMainChildCheckin, () => (Form)ChildCheckInForm, _ =>
                {
                    OpenModule(ChildCheckInForm);
                    ConcealModule(ChildCheckInForm, "ChildCheckIn");
                    ChildCheckInForm.Initialize();
                    ConditionallyOpenVirtualKeyboard(ChildCheckInForm);
                });
                return;
            }
            OpenModule(ChildCheckInForm);
        }

        private void ButtonMainFacilities_Click(object sender, EventArgs e)
        {
            if (!ChurchFeatureAllows("Facilities"))
                return;
            if (!UserContext.RequireAccess("Facilities"))
                return;

            // Facilities follows the standard pattern: feature flag, Facilities access, then open
            // or bring forward.
            if (!FacilitiesForm.Visible)
            {
                FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningFacilities);
                OpenModule(FacilitiesForm);
                ConcealModule(FacilitiesForm, "Facilities");
                ConditionallyOpenVirtualKeyboard(FacilitiesForm);
                return;
            }
            OpenModule(FacilitiesForm);
        }
    }
}
