/*
 * Holds the church features and the account steps each one needs, and keeps the church's choice in
 * application settings as a comma-separated id string. Features is built once, and its order is
 * the order of saved ids, of returned steps and of planning results. PlanAccountSteps takes the
 * previous configured flag and stored string as arguments, so the caller must read them before
 * SaveSelection overwrites them. After saving, IsOn reads the new list. A second small class sets
 * how the forms mailbox is opened and which mail subjects are acted on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PrineZo.Properties;

namespace PrineZo
{
    /// <summary>
    /// Which church features this install uses, and which account steps each one needs.
    /// Until the church has chosen, every known feature reads as on.
    /// </summary>
    public static class ChurchFeatureSetup
    {
        /// <summary>
        /// Vendor pages that steps pass as the site to open. The access-tokens page also appears
        /// inside the Token ID help text, and steps with no vendor page pass null instead.
        /// </summary>
        private const string WordPressDownloadUrl = "https://wordpress.org/download/";
        private const string MuxDashboardUrl = "https://dashboard.mux.com";
        private const string MuxAccessTokensUrl = "https://dashboard.mux.com/settings/access-tokens";
        private const string XaiConsoleUrl = "https://console.x.ai";
        private const string BrevoUrl = "https://www.brevo.com/";
        private const string TwilioTrialUrl = "https://www.twilio.com/try-twilio";

        /// <summary>
        /// Maps a step's control name to the name of the Settings property that holds its saved
        /// value. ReadSavedSetting finds the property by reflection, so each value must match a
        /// string property on Settings exactly. A wrong name reads as an empty string, not an
        /// error. Keys compare ordinally. The forms mailbox, password, IMAP and PIN boxes are
        /// absent because ReadSavedSetting answers them before it reaches this map.
        /// </summary>
        private static readonly Dictionary<string, string> SettingPropertyByControl =
            new Dictionary<string, string>(StringComparer.Ordinal)
            {
                ["TextBoxWordPressUsername"] = "WordPressUsername",
                ["TextBoxWordPressAppPassword"] = "WordPressAppPassword",
                ["TextBoxGoogleCalendarApiKey"] = "GoogleCalendarApiKey",
                ["TextBoxPrayerRequestsEmailUrl"] = "PrayerRequestsEmailUrl",
                ["TextBoxSermonNotesEmailUrl"] = "SermonNotesEmailUrl",
                ["TextBoxBrevoApiKey"] = "BrevoApiKey",
                ["TextBoxTwilioAccountSid"] = "TwilioAccountSid",
                ["TextBoxTwilioAuthToken"] = "TwilioAuthToken",
                ["TextBoxTwilioFromPhoneNumber"] = "TwilioFromPhoneNumber",
                ["TextBoxTwilioStudioFlowSid"] = "TwilioStudioFlowSid",
                ["TextBoxMuxTokenID"] = "MuxTokenID",
                ["TextBoxMuxSecretKey"] = "MuxSecretKey",
                ["TextBoxMuxPlaybackId"] = "MuxPlaybackId",
                ["TextBoxMuxIngestUrl"] = "MuxIngestUrl",
                ["TextBoxMuxStreamKey"] = "MuxStreamKey",
                ["TextBoxYouTubeIngestUrl"] = "YouTubeIngestUrl",
                ["TextBoxYouTubeStreamKey"] = "YouTubeStreamKey",
                ["TextBoxYouTubeWatchUrl"] = "YouTubeWatchUrl",
                ["TextBoxFacebookIngestUrl"] = "FacebookIngestUrl",
                ["TextBoxFacebookStreamKey"] = "FacebookStreamKey",
                ["TextBoxFacebookWatchUrl"] = "FacebookWatchUrl",
                ["TextBoxVimeoIngestUrl"] = "VimeoIngestUrl",
                ["TextBoxVimeoStreamKey"] = "VimeoStreamKey",
                ["TextBoxVimeoWatchUrl"] = "VimeoWatchUrl",
                ["TextBoxXaiApiKey"] = "XaiApiKey"
            };

        /// <summary>
        /// Built once, when the class is first used. FormatIds saves ids in this order, StepsFor
        /// and PlanAccountSteps walk it, and IsKnown scans it.
        /// </summary>
        public static IReadOnlyList<ChurchFeature> Features { get; } = BuildFeatures();

        /// <summary>
        /// Becomes true when SaveSelection runs. While it is false, IsOn treats every known feature
        /// as on.
        /// </summary>
        public static bool IsConfigured => Settings.Default.ChurchFeaturesConfigured;

        /// <summary>Is the feature on right now? An install that never chose reads everything as on.</summary>
        public static bool IsOn(string featureId)
        {
            // Reads both settings on every call, so a SaveSelection made earlier in the same run
            // takes effect at once.
            return IsOn(featureId, Settings.Default.ChurchFeaturesConfigured, Settings.Default.EnabledChurchFeatures);
        }

        /// <summary>Testable version. The settings are passed in.</summary>
        public static bool IsOn(string featureId, bool configured, string stored)
        {
            // Checked first, so an unknown or misspelled id is off even on an unconfigured
            // install. The comparison is ordinal, so "visitor" does not match "Visitor".
            if (!IsKnown(featureId))
            {
                return false;
            }
            // Example: IsOn("Visitor", false, null) returns true without looking at stored.
            if (!configured)
            {
                return true;
            }
            // Once configured, membership in the parsed list decides. Example: stored "People,
            // Visitor" parses to {People, Visitor}, so Visitor is on and Offering is off. A
            // configured install with an empty string has every feature off.
            return ParseIds(stored).Contains(featureId);
        }

        /// <summary>
        /// Splits the stored list on commas, trims each piece, drops empty pieces and collapses
        /// duplicates. Example: " People, ,Visitor,People" gives {People, Visitor}. Ids are not
        /// checked against Features here.
        /// </summary>
        public static HashSet<string> ParseIds(string stored)
        {
            HashSet<string> ids = new HashSet<string>(StringComparer.Ordinal);
            // Null, empty or whitespace-only input gives an empty set, never null, so callers can
            // call Contains directly.
            if (string.IsNullOrWhiteSpace(stored))
            {
                return ids;
            }
            foreach (string piece in stored.Split(','))
            {
                string id = piece.Trim();
                if (id.Length > 0)
                {
                    ids.Add(id);
                }
            }
            return ids;
        }

        /// <summary>
        /// Builds the string that SaveSelection stores: only known ids, each once, in Features
        /// order, joined by commas with no spaces. Example: Offering, Visitor, Bogus, Visitor gives
        /// "Visitor,Offering". An empty selection gives an empty string.
        /// </summary>
        public static string FormatIds(IEnumerable<string> selectedIds)
        {
            // A set removes duplicates and gives quick lookups. The loop below takes its order
            // from Features, not from the caller's order.
            HashSet<string> selected = new HashSet<string>(selectedIds, StringComparer.Ordinal);
            List<string> ordered = new List<string>();
            foreach (ChurchFeature feature in Features)
            {
                if (selected.Contains(feature.Id))
                {
                    ordered.Add(feature.Id);
                }
            }
            return string.Join(",", ordered);
        }

        /// <summary>
        /// Overwrites the stored list and marks the install configured, then writes both to disk.
        /// After this, an empty selection means every feature is off, not on.
        /// </summary>
        public static void SaveSelection(IEnumerable<string> selectedIds)
        {
            Settings.Default.EnabledChurchFeatures = FormatIds(selectedIds);
            // This flag is what makes IsOn honor the list. Without it, the list written above
            // would be ignored and every known feature would still read as on.
            Settings.Default.ChurchFeaturesConfigured = true;
            Settings.Default.Save();
        }

        /// <summary>Account steps for checked features, each step once, in feature order.</summary>
        public static IReadOnlyList<CredentialStep> StepsFor(IEnumerable<string> selectedIds)
        {
            // The caller's order is ignored, because the loop below walks Features.
            HashSet<string> selected = new HashSet<string>(selectedIds, StringComparer.Ordinal);
            List<CredentialStep> steps = new List<CredentialStep>();
            // Holds the control names already added. Several features share steps: Announcements
            // and Live Stream share the WordPress pair, Prayer Requests and Sermon Notes share the
            // four forms mailbox steps, and Offering and Live Stream share the xAI key.
            HashSet<string> seen = new HashSet<string>(StringComparer.Ordinal);
            foreach (ChurchFeature feature in Features)
            {
                if (!selected.Contains(feature.Id))
                {
                    continue;
                }
                foreach (CredentialStep step in feature.Steps)
                {
                    // Add returns false for a repeat, so the feature that comes first in Features
                    // keeps the step, with its own feature id and label. Example: with Live Stream
                    // and Offering both checked, the xAI step is the one built for Live Stream,
                    // which is listed first.
                    if (seen.Add(step.ControlName))
                    {
                        steps.Add(step);
                    }
                }
            }
            return steps;
        }

        /// <summary>
        /// Returns null, not an empty string, for a control with no settings property, such as the
        /// forms mailbox boxes. ReadSavedSetting treats null as nothing saved.
        /// </summary>
        public static string SettingPropertyName(string controlName)
        {
            string name;
            return SettingPropertyByControl.TryGetValue(controlName, out name) ? name : null;
        }

        /// <summary>
        /// The saved value for a step's box, for telling whether the church already has one.
        /// The mailbox password and the notification PIN return only a marker, not their text.
        /// </summary>
        public static string ReadSavedSetting(string controlName)
        {
            // The xAI key is read from its own store first. A non-empty value is returned;
            // otherwise the code falls through to the XaiApiKey settings property through the map.
            if (string.Equals(controlName, "TextBoxXaiApiKey", StringComparison.Ordinal))
            {
                string fileKey = XaiApiKeyStore.PeekKey();
                if (fileKey.Length > 0)
                {
                    return fileKey;
                }
            }
            if (string.Equals(controlName, "TextBoxWordPressUsername", StringComparison.Ordinal)
                || string.Equals(controlName, "TextBoxWordPressAppPassword", StringComparison.Ordinal))
            {
                // One active login supplies both fields, and the control name picks which field is
                // read. An empty field falls through to the matching settings property.
                ChurchWordPressCredentialStore.Login login = ChurchWordPressCredentialStore.PeekActive();
                string wpValue = string.Equals(controlName, "TextBoxWordPressUsername", StringComparison.Ordinal)
                    ? login.Username
                    : login.AppPassword;
                if (wpValue.Length > 0)
                {
                    return wpValue;
                }
            }
            // Secrets are reported only as present or absent: "saved" or an empty string. That is
            // enough for FeatureHasSavedValue, which only checks for non-blank text.
            if (string.Equals(controlName, "TextBoxFormsMailboxPassword", StringComparison.Ordinal))
            {
                return FormsMailboxLogin.HasPassword() ? "saved" : "";
            }
            if (string.Equals(controlName, "TextBoxNotificationPin", StringComparison.Ordinal))
            {
                // The PIN is looked up under the active tenant's id, so only that tenant's saved
                // PIN counts.
                return ChurchSecretStore.Has("notification-pin", ChurchTenantService.Instance.ActiveTenantId)
                    ? "saved"
                    : "";
            }
            if (string.Equals(controlName, "TextBoxFormsMailbox", StringComparison.Ordinal))
            {
                // The mailbox address and IMAP host come from the current tenant, not from
                // Settings. Null becomes empty, and whitespace is trimmed so a blank entry counts
                // as unsaved.
                return (ChurchTenantService.Instance.Current.FormsMailboxAddress ?? string.Empty).Trim();
            }
            if (string.Equals(controlName, "TextBoxFormsImapHost", StringComparison.Ordinal))
            {
                return (ChurchTenantService.Instance.Current.FormsImapHost ?? string.Empty).Trim();
            }
            if (string.Equals(controlName, "TextBoxFormsImapPort", StringComparison.Ordinal))
            {
                // A port of zero or less reads as unsaved, so an unset number does not make the
                // feature look filled in. Example: 993 gives "993", and 0 gives "".
                int port = ChurchTenantService.Instance.Current.FormsImapPort;
                return port > 0 ? port.ToString() : "";
            }

            // Every other control goes through the control-to-property map. Unmapped controls
            // report nothing saved.
            string property = SettingPropertyName(controlName);
            if (property == null)
            {
                return "";
            }
            Settings values = Settings.Default;
            // Looks up the property by name on the runtime Settings type. A missing property, or a
            // value that is not a string, gives an empty string. Example: TextBoxBrevoApiKey maps
            // to BrevoApiKey and returns the value of Settings.Default.BrevoApiKey.
            System.Reflection.PropertyInfo info = values.GetType().GetProperty(property);
            return (info?.GetValue(values) as string) ?? "";
        }

        /// <summary>
        /// Sorts newly checked features that have account steps into those that already
        /// have a saved value and those that do not.
        /// </summary>
        public static AccountStepChoice PlanAccountSteps(
            IEnumerable<string> selectedIds,
            bool previouslyConfigured,
            string previouslyStored,
            Func<string, string> readSavedValue)
        {
            // The previous state arrives as arguments, not from Settings. readSavedValue can be
            // ReadSavedSetting, whose signature matches, or a stub in a test.
            HashSet<string> selected = new HashSet<string>(selectedIds, StringComparer.Ordinal);
            // existingLabels supplies the prompt text. existingIds and unasked hold the newly
            // checked features, split by whether any of their steps already has a value.
            List<string> existingLabels = new List<string>();
            List<string> existingIds = new List<string>();
            List<string> unasked = new List<string>();

            foreach (ChurchFeature feature in Features)
            {
                // Unchecked features, and features with no account steps, need no planning.
                if (!selected.Contains(feature.Id) || feature.Steps.Count == 0)
                {
                    continue;
                }
                // Only features that were off before count as newly checked. If the install was
                // never configured, every known feature counted as on, so nothing is planned and
                // both step lists come back empty.
                if (IsOn(feature.Id, previouslyConfigured, previouslyStored))
                {
                    continue;
                }
                // One non-blank step counts the whole feature as already set up, even if its other
                // steps are empty.
                if (FeatureHasSavedValue(feature, readSavedValue))
                {
                    existingLabels.Add(feature.MenuLabel);
                    existingIds.Add(feature.Id);
                }
                else
                {
                    unasked.Add(feature.Id);
                }
            }

            // Example: the install was configured with Visitor only, and now Visitor,
            // Announcements and Offering are checked. The WordPress user name is saved and the xAI
            // key is not. Announcements goes to existing and Offering to unasked. The third
            // argument then holds only the xAI step. The fourth holds the WordPress pair and then
            // the xAI step, because StepsFor reorders by Features.
            List<string> defaultSkipIds = new List<string>(existingIds);
            defaultSkipIds.AddRange(unasked);
            // Arguments, in order: whether any newly checked feature has saved values, those
            // features' labels, the steps for features with nothing saved, and the steps for every
            // newly checked feature that has steps.
            return new AccountStepChoice(
                existingIds.Count > 0,
                existingLabels,
                StepsFor(unasked),
                StepsFor(defaultSkipIds));
        }

        /// <summary>
        /// Builds the keep-or-replace question for features that already have saved values.
        /// Example: ["Announcements"] gives "Announcements already has saved account values. Keep
        /// those saved values?" followed by the Yes and No lines.
        /// </summary>
        public static string KeepExistingValuesPrompt(IReadOnlyList<string> featureLabels)
        {
            string names = JoinFeatureLabels(featureLabels);
            // A count of exactly one picks the singular wording ("already has", "that feature");
            // any other count uses the plural.
            string existingVerb = featureLabels.Count == 1 ? "already has" : "already have";
            string theseFeatures = featureLabels.Count == 1 ? "that feature" : "those features";
            return names + " " + existingVerb +
                " saved account values. Keep those saved values?\r\n\r\n" +
                "Yes leaves them in place and skips the account steps for " +
                theseFeatures + ".\r\n" +
                "No lets you replace them. Saved values are not erased and are not shown.";
        }

        /// <summary>
        /// Fixed text for the offer of help with a credential. It takes no feature and changes
        /// nothing.
        /// </summary>
        public static string WantHelpPrompt()
        {
            return "Do you want help getting the account, key, or secret?\r\n\r\n" +
                "Yes opens the steps. When a company site is named, that site opens in the browser.\r\n" +
                "No leaves the feature on. No site opens, and the steps stay closed. " +
                "Saved values are not erased and are not shown.";
        }

        public static void OpenVendorSite(string url)
        {
            // UseShellExecute lets the operating system open a web address in the default browser.
            // Without it, the address would be treated as a program to run, and the start would
            // fail.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// Stops at the first step whose reader returns non-blank text. A reader that returns null
        /// for a step counts that step as empty.
        /// </summary>
        private static bool FeatureHasSavedValue(ChurchFeature feature, Func<string, string> readSavedValue)
        {
            foreach (CredentialStep step in feature.Steps)
            {
                if (!string.IsNullOrWhiteSpace(readSavedValue(step.ControlName)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Joins labels as an English list. Example: [A] gives "A", [A, B] gives "A and B", and [A,
        /// B, C] gives "A, B, and C", with a comma before "and".
        /// </summary>
        private static string JoinFeatureLabels(IReadOnlyList<string> featureLabels)
        {
            // An empty list falls back to a generic subject, so the prompt still reads as a
            // sentence.
            if (featureLabels.Count == 0)
            {
                return "A checked feature";
            }
            if (featureLabels.Count == 1)
            {
                return featureLabels[0];
            }
            if (featureLabels.Count == 2)
            {
                return featureLabels[0] + " and " + featureLabels[1];
            }
            string last = featureLabels[featureLabels.Count - 1];
            // Every label but the last is comma-joined, then the last is added after ", and".
            return string.Join(", ", featureLabels.Take(featureLabels.Count - 1)) + ", and " + last;
        }

        /// <summary>
        /// A linear scan using ordinal, case-sensitive string equality. A null id matches nothing
        /// and returns false.
        /// </summary>
        private static bool IsKnown(string featureId)
        {
            foreach (ChurchFeature feature in Features)
            {
                if (feature.Id == featureId)
                {
                    return true;
                }
            }
            return false;
        }

        private static IReadOnlyList<ChurchFeature> BuildFeatures()
        {
            // Sixteen features, and this order is used wherever ids or steps are listed. Live
            // Stream is given the LiveStreamSteps method itself rather than a built array, because
            // its steps depend on which streaming providers are enabled.
            return new[]
            {
                Feature("Visitor", "Visitor"),
                Feature("MonthlyCalendar", "Monthly Calendar", GoogleCalendarApiKeyStep("MonthlyCalendar", "Monthly Calendar")),
                Feature("Announcements", "Announcements", WordPressSteps("Announcements", "Announcements")),
                Feature("Children", "Children"),
                Feature("PrayerRequests", "Prayer Requests", PrayerRequestSteps()),
                Feature("SermonNotes", "Sermon Notes", SermonNotesSteps()),
                Feature("People", "People"),
                Feature("Directory", "Directory"),
                Feature("Facilities", "Facilities"),
                Feature("ContactUs", "Contact Us"),
                Feature("Notifications", "Notifications", NotificationSteps()),
                Feature("SundaySchool", "Sunday School"),
                new ChurchFeature("LiveStream", "Live Stream", LiveStreamSteps),
                Feature("ChurchWebsite", "Church Website"),
                Feature("Offering", "Offering", XaiApiKeyStep("Offering", "Offering")),
                Feature("Expenses", "Expenses")
            };
        }

        /// <summary>
        /// Because the steps are params, a feature with no account steps is declared with just an
        /// id and a label, and it gets an empty array.
        /// </summary>
        private static ChurchFeature Feature(string id, string menuLabel, params CredentialStep[] steps)
        {
            return new ChurchFeature(id, menuLabel, steps);
        }

        /// <summary>
        /// The two WordPress steps share one group. The feature id and label are parameters because
        /// both Announcements and Live Stream use these steps. The control names never change, so
        /// StepsFor keeps one copy.
        /// </summary>
        private static CredentialStep[] WordPressSteps(string featureId, string menuLabel)
        {
            return new[]
            {
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "WordPress",
                    "Website WordPress Information",
                    "User Name",
                    "TextBoxWordPressUsername",
                    WordPressDownloadUrl,
                    "The church website is a WordPress site that lets you upload plugins. Install WordPress from the page that opened, or use the copy the church host already provides.\r\n\r\n" +
                    "1. On the church website, sign in as an administrator.\r\n" +
                    "2. Create a user whose role can edit posts, or use an administrator. Sermon upload checks that the WordPress user can edit posts.\r\n" +
                    "3. Copy that user name.\r\n\r\n" +
                    "Paste it into User Name. Announcement upload and Live Stream Save Stream To Website use this account."),
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "WordPress",
                    "Website WordPress Information",
                    "App Password",
                    "TextBoxWordPressAppPassword",
                    WordPressDownloadUrl,
                    "App Password is the application password for the WordPress account. It is separate from the password the person types to sign in to WordPress.\r\n\r\n" +
                    "1. On the church website, sign in as an administrator.\r\n" +
                    "2. Open Users, then Profile. To set this up for another user, open Users, then All Users, then Edit on that user.\r\n" +
                    "3. Find Application Passwords.\r\n" +
                    "4. Type a name you will recognize in the name box. The name is a label. It is not the password.\r\n" +
                    "5. Press Add New.\r\n" +
                    "6. Copy the password WordPress shows. WordPress shows it once. If you lose it, create another application password.\r\n\r\n" +
                    "Paste it into App Password. Spaces in the application password can stay.\r\n\r\n" +
                    "If Application Passwords is missing, the site address needs to be a secure address (https) before the section appears.")
            };
        }

        private static CredentialStep GoogleCalendarApiKeyStep(string featureId, string menuLabel)
        {
            // No vendor address is passed, so this step has no site to open.
            return new CredentialStep(
                featureId,
                menuLabel,
                "Google Calendar",
                "Google Calendar",
                "API Key",
                "TextBoxGoogleCalendarApiKey",
                null,
                "The user manual does not name a web address for the Google Cloud console, so no site was opened.\r\n\r\n" +
                "1. In the Google Cloud console, select the church project. Enable the Google Calendar API if it is not already on.\r\n" +
                "2. Open APIs & Services, then Credentials.\r\n" +
                "3. Press Create credentials, then API key. Copy the key.\r\n\r\n" +
                "Paste it into API Key under Google Calendar. Monthly Calendar reads public events with this key.\r\n\r\n" +
                "Authorize Google Calendar on Manage Facilities is a separate sign-in. Adding and changing reservations do not use this key.");
        }

        private static CredentialStep[] PrayerRequestSteps()
        {
            // The form page step comes first, then the shared forms mailbox steps: five steps in
            // all.
            List<CredentialStep> steps = new List<CredentialStep>
            {
                new CredentialStep(
                    "PrayerRequests",
                    "Prayer Requests",
                    "Prayer Requests email",
                    "Website form pages",
                    "Prayer Requests form page",
                    "TextBoxPrayerRequestsEmailUrl",
                    null,
                    "LorleVel™ does not name an email company, so no site was opened. " +
                    "Ask the person who hosts the church email for the prayer form page. Place the shortcode on your website wherever you want the form to show.\r\n\r\n" +
                    "Paste that address into Prayer Requests form page on App Settings, WordPress, Website form pages. " +
                    "Leave the box blank to use the church's own page.")
            };
            // The shared mailbox steps are tagged with this feature, so when Prayer Requests is
            // checked, StepsFor keeps these copies ahead of the Sermon Notes ones.
            steps.AddRange(FormsMailboxSteps("PrayerRequests", "Prayer Requests"));
            return steps.ToArray();
        }

        /// <summary>
        /// Same shape as the prayer request steps: the sermon form page, then the four forms
        /// mailbox steps, five in all.
        /// </summary>
        private static CredentialStep[] SermonNotesSteps()
        {
            List<CredentialStep> steps = new List<CredentialStep>
            {
                new CredentialStep(
                    "SermonNotes",
                    "Sermon Notes",
                    "Sermon Notes email",
                    "Website form pages",
                    "Sermon Notes form page",
                    "TextBoxSermonNotesEmailUrl",
                    null,
                    "LorleVel™ does not name an email company, so no site was opened. " +
                    "Fill Out Form opens the sermon form in LorleVel™. Open website form uses Sermon Notes form page when that box is an http:// or https:// address. " +
                    "An email address in that box is not used. When that box is blank or is not a web address, the link uses Sermon notes page on Edit Church. When neither place has a web address, the link tells you where to set it. " +
                    "Leave the box blank to use the church's own page. Place the shortcode on your website wherever you want the form to show.\r\n\r\n" +
                    "Paste the sermon form web address into Sermon Notes form page on App Settings, WordPress, Website form pages.")
            };
            steps.AddRange(FormsMailboxSteps("SermonNotes", "Sermon Notes"));
            return steps.ToArray();
        }

        /// <summary>
        /// Four steps for the shared mailbox: address, password, IMAP host and IMAP port.
        /// ReadSavedSetting answers each of these control names itself, because none of them is in
        /// the settings map.
        /// </summary>
        private static CredentialStep[] FormsMailboxSteps(string featureId, string menuLabel)
        {
            return new[]
            {
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "Forms mailbox",
                    "Forms Email Information",
                    "Forms mailbox",
                    "TextBoxFormsMailbox",
                    null,
                    "Ask the person who hosts the church email to create one mailbox named lorlevel@ and the church domain. " +
                    "Sermon notes, prayer requests, and notification requests all arrive there. No email-company site was opened.\r\n\r\n" +
                    "Type the mailbox address. LorleVel™ does not fill one in, and the box stays blank until you type it."),
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "Forms mailbox",
                    "Forms Email Information",
                    "Forms mailbox password",
                    "TextBoxFormsMailboxPassword",
                    null,
                    "Type the mailbox password once. Leave it blank later to keep the saved password. No email-company site was opened.\r\n\r\n" +
                    "Sync to website sends only the address."),
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "Forms mailbox",
                    "Forms Email Information",
                    "IMAP host",
                    "TextBoxFormsImapHost",
                    null,
                    "The incoming mail server is filled in as mail. and the church domain. Change it when the host is different. No email-company site was opened."),
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "Forms mailbox",
                    "Forms Email Information",
                    "IMAP port",
                    "TextBoxFormsImapPort",
                    null,
                    "The incoming mail port is 993 unless the email host gave you a different port.")
            };
        }

        private static CredentialStep[] NotificationSteps()
        {
            // The Brevo key, the notification PIN, then four Twilio steps: six steps, all tagged
            // Notifications.
            List<CredentialStep> steps = new List<CredentialStep>
            {
                new CredentialStep(
                    "Notifications",
                    "Notifications",
                    "Brevo",
                    "Brevo",
                    "API Key",
                    "TextBoxBrevoApiKey",
                    BrevoUrl,
                    "LorleVel™ sends every app email through Brevo's transactional API. " +
                    "That includes error reports, bug and feature reports, the calendar, sermon notes, prayer requests, the user manual, sign-in email, and notifications.\r\n\r\n" +
                    "1. Create a Brevo account at the page that opened and sign in. Brevo was formerly called Sendinblue.\r\n" +
                    "2. Open the account menu, then Settings, then SMTP & API, then API Keys & MCP.\r\n" +
                    "3. Press Generate a new API key. Confirm the code Brevo sends. Name the key so you know it is for LorleVel™. Choose an expiry, or no expiration.\r\n" +
                    "4. Press Generate. Copy the key. Brevo shows the full key only at this step.\r\n" +
                    "5. In Brevo, verify the church's Info address as a sender. Every message uses that verified sender.\r\n\r\n" +
                    "Paste that key into API Key under App Settings, Accounts, Brevo. " +
                    "A Brevo SMTP key is a different key. Do not paste the SMTP key here. " +
                    "If the key or a verified sender is missing, LorleVel™ says so and does not send another way.")
            };
            // The PIN sits in the forms mailbox group, but only Notifications includes it, so
            // checking Notifications alone still plans it.
            steps.Add(new CredentialStep(
                "Notifications",
                "Notifications",
                "Forms mailbox",
                "Forms Email Information",
                "Notification PIN",
                "TextBoxNotificationPin",
                null,
                "Type the PIN the notification form must include. Leave it blank later to keep the saved PIN. A blank PIN means a notification email is not sent."));
            steps.AddRange(TwilioSteps());
            return steps.ToArray();
        }

        /// <summary>
        /// Unlike the other step builders that take parameters, this one fixes the feature id and
        /// label to Notifications, and NotificationSteps is its only caller here.
        /// </summary>
        private static CredentialStep[] TwilioSteps()
        {
            return new[]
            {
                new CredentialStep(
                    "Notifications",
                    "Notifications",
                    "Twilio",
                    "Twilio",
                    "Account SID",
                    "TextBoxTwilioAccountSid",
                    TwilioTrialUrl,
                    "LorleVel™ sends SMS and voice notifications through Twilio.\r\n\r\n" +
                    "1. Create a Twilio trial account at the page that opened. Verify an email address and a phone number. A credit card is not required for the trial. Press Upgrade in the Twilio Console when the church is ready for a paid account.\r\n" +
                    "2. On the Console home page, copy the Account SID.\r\n\r\n" +
                    "Paste it into Account SID under Twilio."),
                new CredentialStep(
                    "Notifications",
                    "Notifications",
                    "Twilio",
                    "Twilio",
                    "Auth Token",
                    "TextBoxTwilioAuthToken",
                    TwilioTrialUrl,
                    "On the Twilio Console home page, reveal the Auth Token and copy it. Twilio also lists it on the API keys and tokens page.\r\n\r\n" +
                    "Paste it into Auth Token under Twilio. " +
                    "LorleVel™ does not read a Twilio API key. Sign-in is the Account SID and the Auth Token."),
                new CredentialStep(
                    "Notifications",
                    "Notifications",
                    "Twilio",
                    "Twilio",
                    "From",
                    "TextBoxTwilioFromPhoneNumber",
                    TwilioTrialUrl,
                    "1. In the Twilio Console, open Phone Numbers and get a number that can send SMS and make calls. Trial accounts can only message verified numbers until the account is upgraded.\r\n" +
                    "2. Copy that phone number.\r\n\r\n" +
                    "Paste it into From under Twilio. Text messages and voice calls both use this number as From."),
                new CredentialStep(
                    "Notifications",
                    "Notifications",
                    "Twilio",
                    "Twilio",
                    "Flow SID",
                    "TextBoxTwilioStudioFlowSid",
                    TwilioTrialUrl,
                    "1. Open Studio, then Flows, and open the flow that speaks the notification.\r\n" +
                    "2. Copy the flow's SID.\r\n\r\n" +
                    "Paste it into Flow SID under Twilio. Voice calls start that flow.")
            };
        }

        private static IReadOnlyList<CredentialStep> LiveStreamSteps()
        {
            // Uses the providers that are enabled when the call is made.
            return LiveStreamStepsFor(StreamProviders.Enabled());
        }

        /// <summary>
        /// Account steps for the given streaming providers, followed by the WordPress and xAI steps,
        /// so the list is never empty.
        /// </summary>
        public static IReadOnlyList<CredentialStep> LiveStreamStepsFor(IEnumerable<string> providerIds)
        {
            List<CredentialStep> steps = new List<CredentialStep>();
            // The ids are joined and then parsed again by StreamProviders.ParseEnabled, so the
            // loop sees that parser's result rather than the raw input. Names compare
            // case-sensitively, and an id other than the four below adds no steps.
            foreach (string id in StreamProviders.ParseEnabled(string.Join(",", providerIds)))
            {
                if (id == "Mux")
                {
                    steps.AddRange(MuxStreamSteps("LiveStream", "Live Stream"));
                }
                else if (id == "YouTube")
                {
                    steps.AddRange(YouTubeStreamSteps("LiveStream", "Live Stream"));
                }
                else if (id == "Facebook")
                {
                    steps.AddRange(FacebookStreamSteps("LiveStream", "Live Stream"));
                }
                else if (id == "Vimeo")
                {
                    steps.AddRange(VimeoStreamSteps("LiveStream", "Live Stream"));
                }
            }
            // With no provider, the result is the WordPress pair plus the xAI step: three steps.
            // Example: with Mux alone, the result is five Mux steps, then the two WordPress steps,
            // then xAI: eight steps.
            steps.AddRange(WordPressSteps("LiveStream", "Live Stream"));
            steps.Add(XaiApiKeyStep("LiveStream", "Live Stream"));
            return steps;
        }

        private static CredentialStep[] MuxStreamSteps(string featureId, string menuLabel)
        {
            // Five steps. The Token Secret step opens the access-tokens page directly; the other
            // four open the dashboard.
            return new[]
            {
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "MUX.com",
                    "MUX.com Streaming Information",
                    "Token ID",
                    "TextBoxMuxTokenID",
                    MuxDashboardUrl,
                    "MUX.com calls the pair an access token. The token has a Token ID and a Token Secret.\r\n\r\n" +
                    "1. Create a MUX.com account at the MUX.com dashboard that opened. The free tier does not require a credit card.\r\n" +
                    "2. Open Settings, then Access Tokens (" + MuxAccessTokensUrl + ").\r\n" +
                    "3. Create an access token. Allow MUX.com Video, MUX.com Data, and System, with read and write, when you are setting the account up.\r\n" +
                    "4. Copy the Token ID.\r\n\r\n" +
                    "Paste it into Token ID. The box is on the MUX.com tab."),
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "MUX.com",
                    "MUX.com Streaming Information",
                    "Token Secret",
                    "TextBoxMuxSecretKey",
                    MuxAccessTokensUrl,
                    "On Access Tokens, copy the Token Secret. If you close the page before you copy it, create a new token. MUX.com cannot show the old secret again.\r\n\r\n" +
                    "Paste it into Token Secret on the MUX.com tab."),
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "MUX.com",
                    "MUX.com Streaming Information",
                    "Playback ID",
                    "TextBoxMuxPlaybackId",
                    MuxDashboardUrl,
                    "1. Open the live stream in the MUX.com dashboard.\r\n" +
                    "2. Copy its Playback ID.\r\n\r\n" +
                    "Paste it into Playback ID on the MUX.com tab. Monitor Stream opens the player for that id when MUX.com is the active streaming service."),
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "MUX.com",
                    "MUX.com Streaming Information",
                    "Server URL",
                    "TextBoxMuxIngestUrl",
                    MuxDashboardUrl,
                    "The server address is already filled in with the usual MUX.com address. Leave it unless MUX.com gives you a different one.\r\n\r\n" +
                    "1. In the MUX.com dashboard, open the live stream.\r\n" +
                    "2. Copy the stream key. That is the next box.\r\n\r\n" +
                    "LorleVel™ sends that address and key to OBS when MUX.com is the active streaming service and the stream key is filled in."),
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "MUX.com",
                    "MUX.com Streaming Information",
                    "Stream Key",
                    "TextBoxMuxStreamKey",
                    MuxDashboardUrl,
                    "1. In the MUX.com dashboard, open the live stream.\r\n" +
                    "2. Copy the stream key.\r\n\r\n" +
                    "Paste it into Stream Key on the MUX.com tab. It stays saved, so you do not type it again each week. Leave it blank only when OBS is already pointed at MUX.com.")
            };
        }

        private static CredentialStep[] YouTubeStreamSteps(string featureId, string menuLabel)
        {
            // Three steps: server address, stream key and watch page. All three open the same
            // studio page.
            return new[]
            {
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "YouTube",
                    "YouTube Live",
                    "Server URL",
                    "TextBoxYouTubeIngestUrl",
                    "https://studio.youtube.com",
                    "YouTube Live needs a channel with live streaming turned on. After it is turned on, YouTube can make you wait up to 24 hours before the first stream.\r\n\r\n" +
                    "The server address is already filled in. Leave it unless YouTube gives you a different one.\r\n\r\n" +
                    "Long steps are in the user manual, Accounts, YouTube."),
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "YouTube",
                    "YouTube Live",
                    "Stream Key",
                    "TextBoxYouTubeStreamKey",
                    "https://studio.youtube.com",
                    "1. Open YouTube Studio at the page that opened.\r\n" +
                    "2. Open Go live, or Live, then Stream.\r\n" +
                    "3. Copy the stream key.\r\n\r\n" +
                    "Paste it into Stream Key on the YouTube tab. It stays saved. LorleVel™ does not create the YouTube broadcast for you."),
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "YouTube",
                    "YouTube Live",
                    "Watch page",
                    "TextBoxYouTubeWatchUrl",
                    "https://studio.youtube.com",
                    "Copy the address of the watch page, the page people open to see the service.\r\n\r\n" +
                    "Paste it into Watch page on the YouTube tab. Monitor Stream and Save Stream To Website use that address when YouTube Live is the active streaming service.")
            };
        }

        private static CredentialStep[] FacebookStreamSteps(string featureId, string menuLabel)
        {
            // The same three-step pattern, for Facebook Live.
            return new[]
            {
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "Facebook",
                    "Facebook Live",
                    "Server URL",
                    "TextBoxFacebookIngestUrl",
                    "https://www.facebook.com/live/producer",
                    "Facebook Live needs a Page, or a personal profile that can go live.\r\n\r\n" +
                    "The server address is already filled in. Leave it unless Facebook gives you a different one.\r\n\r\n" +
                    "Long steps are in the user manual, Accounts, Facebook."),
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "Facebook",
                    "Facebook Live",
                    "Stream Key",
                    "TextBoxFacebookStreamKey",
                    "https://www.facebook.com/live/producer",
                    "1. Open Live Producer at the page that opened.\r\n" +
                    "2. Choose the Page or profile.\r\n" +
                    "3. Copy the stream key.\r\n\r\n" +
                    "Paste it into Stream Key on the Facebook tab. It stays saved. LorleVel™ does not create the Facebook live video for you."),
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "Facebook",
                    "Facebook Live",
                    "Watch page",
                    "TextBoxFacebookWatchUrl",
                    "https://www.facebook.com/live/producer",
                    "Copy the address of the watch page.\r\n\r\n" +
                    "Paste it into Watch page on the Facebook tab. Monitor Stream and Save Stream To Website use that address when Facebook Live is the active streaming service.")
            };
        }

        private static CredentialStep[] VimeoStreamSteps(string featureId, string menuLabel)
        {
            // The same three-step pattern, for Vimeo.
            return new[]
            {
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "Vimeo",
                    "Vimeo Livestream",
                    "Server URL",
                    "TextBoxVimeoIngestUrl",
                    "https://vimeo.com/live",
                    "Vimeo Live needs a paid Vimeo plan that includes live streaming.\r\n\r\n" +
                    "The server address is already filled in. Leave it unless Vimeo gives you a different one.\r\n\r\n" +
                    "Long steps are in the user manual, Accounts, Vimeo."),
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "Vimeo",
                    "Vimeo Livestream",
                    "Stream Key",
                    "TextBoxVimeoStreamKey",
                    "https://vimeo.com/live",
                    "1. Open Vimeo Live at the page that opened.\r\n" +
                    "2. Open the event.\r\n" +
                    "3. Copy the stream key.\r\n\r\n" +
                    "Paste it into Stream Key on the Vimeo tab. It stays saved. LorleVel™ does not create the Vimeo event for you."),
                new CredentialStep(
                    featureId,
                    menuLabel,
                    "Vimeo",
                    "Vimeo Livestream",
                    "Watch page",
                    "TextBoxVimeoWatchUrl",
                    "https://vimeo.com/live",
                    "Copy the address of the watch page.\r\n\r\n" +
                    "Paste it into Watch page on the Vimeo tab. Monitor Stream and Save Stream To Website use that address when Vimeo Livestream is the active streaming service.")
            };
        }

        private static CredentialStep XaiApiKeyStep(string featureId, string menuLabel)
        {
            // A single step shared by Offering and Live Stream. ReadSavedSetting checks its own
            // key store before the settings map for this control name.
            return new CredentialStep(
                featureId,
                menuLabel,
                "Grok (xAI)",
                "xAI (Grok) API",
                "xAI API Key",
                "TextBoxXaiApiKey",
                XaiConsoleUrl,
                "xAI API Key is the API key from the xAI console. The box is on the AI Services tab under Accounts, in xAI (Grok) API.\r\n\r\n" +
                "1. Create an account at the page that opened. A Grok chat sign-in can be the same account, and API billing is separate. Add credits on the xAI console before the API will run.\r\n" +
                "2. Open API Keys in the console sidebar.\r\n" +
                "3. Press Create API Key. Copy the key when it is shown. You will not see the full key again. The key needs access to chat and vision, and to image generation, if the console asks you to choose endpoints.\r\n\r\n" +
                "Paste it into xAI API Key.\r\n\r\n" +
                "The same key is used for reading checks, for announcement slide artwork, for sermon pictures on Save Stream To Website, and for AI writing help on compose screens. " +
                "AI features, on the AI Services tab, turns each of those on or off and can pick another provider. " +
                "Use AI to read checks is on that same tab, under Check reading, and stays off until this box has a key. " +
                "Import Tithely does not use this key. There is no Tithely key box.");
        }
    }

    /// <summary>
    /// How the forms mailbox is opened, and which of its messages are acted on.
    /// </summary>
    public static class ChurchMailboxAccess
    {
        /// <summary>The mailbox is opened read only.</summary>
        public static MailKit.FolderAccess Examine => MailKit.FolderAccess.ReadOnly;

        /// <summary>A message is acted on only when its subject is one of the forms mail.</summary>
        public static bool IsLorleVelMail(string subject)
        {
            // Both tests must pass. && stops early, so AreaFromSubject runs only on a recognized
            // subject, and a recognized subject whose area is None is still not acted on.
            return LiveStreamDeckMail.SubjectIsDeckMail(subject)
                && LiveStreamDeckMail.AreaFromSubject(subject)
                    != LiveStreamDeckArea.None;
        }
    }
}
