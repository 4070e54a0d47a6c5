/*
 * Decides which main-menu buttons the current user sees and can press, and opens the feature forms
 * those buttons lead to. RefreshModuleButtonAccess reads per-module permissions from
 * ScreenAccessRuntime and UserContext and passes each to PlaceModule, where permission sets
 * visibility and a church feature switch also decides whether the button is enabled. Guest hiding,
 * kiosk chrome and the presentation menu run afterwards, so they override those earlier settings.
 * Click handlers re-check feature switches and access before opening a form through
 * OpenWithBusyFeedback. That method shows a busy caption and wait cursor while the form is
 * resolved and shown, then restores them exactly once.
 */
using PrineZo.Forms;
using PrineZo.Helpers;
using PrineZo.UI;
using PrineZo.Security;

namespace PrineZo
{
    /// <summary>
    /// Main form for PrineZo, hosting the church logo area, main menu buttons, and child tool forms.
    /// </summary>
    public sealed partial class PrineZoMain : Form
    {
        /// <summary>
        /// Reads every permission first, then sets each button, then runs the follow-up passes.
        /// Their order matters because later passes hide buttons that earlier steps showed.
        /// </summary>
        private void RefreshModuleButtonAccess()
        {
            var visitors = PrineZo.Security.ScreenAccessRuntime.MayOpenModule("Visitors");
            var prayerRequests = PrineZo.Security.ScreenAccessRuntime.MayOpenModule("PrayerRequests");
            var calendar = PrineZo.Security.ScreenAccessRuntime.MayOpenModule("Calendar");
            var sermonNotes = PrineZo.Security.ScreenAccessRuntime.MayOpenModule("SermonNotes");
            var announcements = PrineZo.Security.ScreenAccessRuntime.MayOpenModule("Announcements");
            var children = PrineZo.Security.ScreenAccessRuntime.MayOpenModule("ChildCheckIn");
            var facilities = PrineZo.Security.ScreenAccessRuntime.MayOpenModule("Facilities");
            var members = PrineZo.Security.ScreenAccessRuntime.MayOpenModule("Members");
            var offering = PrineZo.Security.ScreenAccessRuntime.MayOpenModule("Offering");
            // Any one of three checks is enough, so a user with no Notifications access still sees
            // the button if they are a leader who may open polls or may update Polls.
            var notifications = PrineZo.Security.ScreenAccessRuntime.MayOpenModule("Notifications")
                || LeaderMayOpenPolls()
                || PrineZo.Security.UserContext.CanUpdate("Polls");
            var sundaySchool = PrineZo.Security.ScreenAccessRuntime.MayOpenModule("SundaySchool");
            var liveStream = PrineZo.Security.ScreenAccessRuntime.MayOpenModule("LiveStream");
            // With no current user, admin is treated as false rather than failing on null.
            var admin = PrineZo.Security.UserContext.Current?.IsAdmin ?? false;
            var userAdmin = PrineZo.Security.UserContext.CanUpdate("UserManagement");
            var signedIn = PrineZo.Security.UserContext.Current != null;

            PlaceModule(ButtonMainVisitor, visitors, "Visitor");
            // Contact shares the Visitors permission but has its own feature switch, so it can be
            // greyed out while the visitor button stays usable.
            PlaceModule(ButtonMainContact, visitors, "ContactUs");
            PlaceModule(ButtonMainPrayerRequests, prayerRequests, "PrayerRequests");
            PlaceModule(ButtonMainMonthlyCalendar, calendar, "MonthlyCalendar");
            PlaceModule(ButtonMainSermonNotes, sermonNotes, "SermonNotes");
            PlaceModule(ButtonMainAnnoucements, announcements, "Announcements");
            PlaceModule(ButtonMainChildCheckin, children, "Children");
            PlaceModule(ButtonMainFacilities, facilities, "Facilities");
            // People and Directory both depend on the Members permission and differ only in their
            // feature switch.
            PlaceModule(ButtonPeople, members, "People");
            PlaceModule(ButtonDirectory, members, "Directory");
            PlaceModule(ButtonOffering, offering, "Offering");

            // Expenses skips the module access check: every signed-in user sees it, and the
            // Expenses feature switch only decides whether it is enabled.
            ButtonExpenses.Visible = signedIn;
            ButtonExpenses.Enabled = signedIn && ChurchFeatureSetup.IsOn("Expenses");
            PlaceModule(ButtonMainNotifications, notifications, "Notifications");
            PlaceModule(ButtonSundaySchoolClasses, sundaySchool, "SundaySchool");
            PlaceModule(ButtonLiveStream, liveStream, "LiveStream");
            // Guests see the website button only when the access map allows it. Enabled depends
            // only on the feature switch, so a visible button can still be greyed out.
            ButtonMainWebsite.Visible = ScreenAccessMap.GuestOpensChurchWebsite || signedIn;
            ButtonMainWebsite.Enabled = ChurchFeatureSetup.IsOn("ChurchWebsite");
            // Access to either MediaLibrary or WorshipPlanner is enough, and no feature switch
            // applies, so visible and enabled always match.
            ButtonMainMediaLibrary.Visible = PrineZo.Security.ScreenAccessRuntime.MayOpenModule("MediaLibrary")
                || PrineZo.Security.ScreenAccessRuntime.MayOpenModule("WorshipPlanner");
            ButtonMainMediaLibrary.Enabled = ButtonMainMediaLibrary.Visible;

            ButtonApplicationSettings.Visible = admin;
            ButtonApplicationSettings.Enabled = admin;
            ButtonSettings.Visible = userAdmin;
            ButtonSettings.Enabled = userAdmin;

            var developer = UserContext.Current?.IsDeveloper ?? false;
            // This flag is reused below for the clerk menu, so developers who may see their screen
            // are passed to the clerk rule as well.
            bool developerScreen = DeveloperRoleRules.CanSeeDeveloperScreen(developer);
            MainMenuDeveloperPlacement.Apply(TableMainMenu, ButtonDeveloper, developerScreen);

            ButtonChurchClerk.Visible = ClerkDocumentsAccess.MaySeeMenu(
                UserContext.Current?.RoleName,
                UserContext.Current?.IsAdmin ?? false,
                developerScreen);
            ButtonChurchClerk.Enabled = ButtonChurchClerk.Visible;
            MainMenuFeedbackPlacement.Apply(TableMainMenu, ButtonFeedback, signedIn);

            ButtonChangePassword.Visible = signedIn;
            ButtonChangePassword.Enabled = signedIn;

            // Everyone may start a first-time visitor check-in without signing in. People data stays signed-in only.
            if (!signedIn)
            {
                // This runs after PlaceModule and overrides it. For example, a guest whom the
                // access runtime allows Members still loses People and Directory here.
                if (!ScreenAccessMap.GuestOpensContactUs) HideUntilSignIn(ButtonMainContact);
                HideUntilSignIn(ButtonPeople);
                HideUntilSignIn(ButtonDirectory);
                HideUntilSignIn(ButtonMainChildCheckin);
                if (!ScreenAccessMap.GuestOpensChurchWebsite) HideUntilSignIn(ButtonMainWebsite);
            }

            // ApplyPresentationMenu is called last, so its hiding wins over every visibility
            // decision made above.
            ApplyMemberMenu(signedIn);
            RefreshApprovalQueueButton();
            RefreshUpdateAvailableNote();
            ApplyKioskLockChrome();
            ApplyPresentationMenu();
        }

        /// <summary>
        /// On a presentation PC, hides the buttons the presentation policy names and shows the presentation status form.
        /// </summary>
        private void ApplyPresentationMenu()
        {
            // On a PC without the presentation role, nothing is hidden and no status form is
            // created.
            if (!PcDisplayHost.IsPresentationRole)
                return;

            HidePresentationButtons(this);
            // Only one status form is kept; a missing or disposed one is replaced with a new
            // instance that is shown in front of the main form.
            if (_presentationStatus == null || _presentationStatus.IsDisposed)
            {
                _presentationStatus = new FormPresentationStatus();
                OwnedDialog.ShowOwnedInFront(this, _presentationStatus);
            }
        }

        /// <summary>
        /// Walks the whole control tree depth first, because buttons may sit inside nested
        /// containers such as TableMainMenu. It also descends into controls it has just hidden.
        /// </summary>
        private static void HidePresentationButtons(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (PresentationMenuPolicy.Hides(child.Name))
                {
                    child.Visible = false;
                    child.Enabled = false;
                }

                HidePresentationButtons(child);
            }
        }

        /// <summary>
        /// Clears both Visible and Enabled, which matches what PlaceModule does when access is
        /// denied.
        /// </summary>
        private static void HideUntilSignIn(Control button)
        {
            button.Visible = false;
            button.Enabled = false;
        }

        /// <summary>Shows the exit controls only when the kiosk exit policy allows it.</summary>
        private void ApplyKioskLockChrome()
        {
            // Exit controls depend on the lock state and admin flag. The keyboard hook is engaged
            // only on a locked PC that is not in the presentation role.
            var locked = KioskLockNow();
            var showExit = KioskExitPolicy.ShowExit(locked, UserContext.Current?.IsAdmin ?? false);
            PanelExitHost.Visible = showExit;
            ButtonClose.Visible = showExit;
            ButtonClose.Enabled = showExit;
            KioskKeyboardHook.SetEngaged(locked && !PcDisplayHost.IsPresentationRole);
            KioskSinglePcGuard.Sync(SinglePcKioskNow());
        }

        /// <summary>Conceals a feature form that navigation showed, honouring the access list.</summary>
        private static void ConcealModule(Form form, string moduleKey)
        {
            // Translates the module key to its screen key before handing the form to the access
            // UI.
            ScreenAccessUi.Conceal(form, ScreenAccessMap.ScreenKeyForModule(moduleKey));
        }

        private static void PlaceModule(Control button, bool allowed, string featureId)
        {
            button.Visible = allowed;
            // Example: allowed true with the feature off gives a visible but greyed-out button;
            // allowed false gives a hidden, disabled button whatever the switch says.
            button.Enabled = allowed && ChurchFeatureSetup.IsOn(featureId);
        }

        private void ButtonUserManagement_Click(object sender, EventArgs e)
        {
            // Permission is checked again at click time, because the button's visibility reflects
            // only the last refresh.
            if (!UserContext.CanUpdate("UserManagement"))
            {
                OwnedDialog.ShowMessage(this, "You do not have permission to access User Management.", "Access Denied",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Captured before GetInstance runs, so the busy caption appears only when the manager
            // is built fresh; reopening a live instance skips the feedback.
            var managerOpeningFresh = !FormUserManager.HasLiveInstance;
            OpenWithBusyFeedback(
                ButtonSettings,
                () => FormUserManager.GetInstance(),
                userManagerForm =>
                {
                    FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningUsers);
                    OpenModule(userManagerForm);
                    ConditionallyOpenVirtualKeyboard(userManagerForm);
                },
                showFeedback: managerOpeningFresh);
        }

        private void ShowChangePasswordForm()
        {
            if (UserContext.Current == null)
            {
                Instance.PromptForResponse(
                    "Not Logged In",
                    "You must be logged in to change your password.",
                    "Continue", false, "", "", false, "", false);
                return;
            }

            // An existing change-password form is reused unless it has been disposed; the start
            // position is set to Manual on every call.
            if (_changePassword == null || _changePassword.IsDisposed)
                _changePassword = new FormChangePassword();
            _changePassword.StartPosition = FormStartPosition.Manual;

            OpenModule(_changePassword);
        }

        private void ButtonChangePassword_Click(object sender, EventArgs e)
        {
            ShowChangePasswordForm();
        }

        private void ButtonDirectory_Click(object sender, EventArgs e)
        {
            // Three gates run in order: feature switch, pre-sign-in allowance, then Members
            // access. The first one that fails ends the click.
            if (!ChurchFeatureAllows("Directory")) return;
            if (!UserContext.AllowBeforeSignIn("Directory")) return;
            if (!UserContext.RequireAccess("Members")) return;
            bool memberView = MemberAccess.IsMemberSession(UserContext.Current);

            var directoryForm = FormChurchDirectory.Instance;

            directoryForm.EndMemberKioskSample();

            directoryForm.StartPosition = FormStartPosition.Manual;

            // restoreWhenVisible is set, so the button caption comes back as soon as the directory
            // appears instead of after the whole open completes.
            OpenWithBusyFeedback(ButtonDirectory, () => directoryForm, _ =>
            {
                FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningDirectory);
                directoryForm.UseMemberView(memberView);
                OpenModule(directoryForm);
                ConcealModule(directoryForm, "Members");
                // Member view is applied again after OpenModule and ConcealModule, so it is the
                // last setting made on the form.
                directoryForm.UseMemberView(memberView);
            }, showFeedback: true, restoreWhenVisible: true);
        }

        private void ButtonOffering_Click(object sender, EventArgs e)
        {
            if (!ChurchFeatureAllows("Offering")) return;
            if (!UserContext.RequireAccess("Offering")) return;
            // If the form is already showing, OpenModule is called directly, with no busy
            // feedback, voice prompt or concealment pass.
            if (!OfferingForm.Visible)
            {
                OpenWithBusyFeedback(ButtonOffering, () => OfferingForm, _ =>
                {
                    FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningOffering);
                    OpenModule(OfferingForm);
                    ConcealModule(OfferingForm, "Offering");
                    ConditionallyOpenVirtualKeyboard(OfferingForm);
                }, showFeedback: true);
            }
            else
            {
                OpenModule(OfferingForm);
            }
        }

        private void ButtonExpenses_Click(object sender, EventArgs e)
        {
            if (!ChurchFeatureAllows("Expenses")) return;
            // Expenses needs a signed-in user but no module access check; guests get a prompt
            // instead of the form.
            if (UserContext.Current == null)
            {
                PromptForResponse("Expenses", "Sign in before submitting a request.", "Continue", false, "", "", false, "", false);
                return;
            }

            if (!ExpensesForm.Visible)
            {
                OpenWithBusyFeedback(ButtonExpenses, () => ExpensesForm, _ =>
                {
                    FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningExpenses);
                    OpenModule(ExpensesForm);
                    ConditionallyOpenVirtualKeyboard(ExpensesForm);
                }, showFeedback: true);
            }
            else
            {
                OpenModule(ExpensesForm);
            }
        }

        /// <summary>
        /// Shows immediate pointer + caption feedback while resolving and showing a button's target.
        /// When <paramref name="restoreWhenVisible"/> is set, the caption is reset as soon as the
        /// form becomes visible.
        /// </summary>
        private void OpenWithBusyFeedback(
            Button button,
            Func<Form> resolveForm,
            Action<Form> open,
            bool showFeedback = true,
            bool restoreWhenVisible = false)
        {
            // Without feedback, or when the button is already disposed, the form is resolved and
            // opened directly and no state is saved or restored.
            if (!showFeedback || button.IsDisposed)
            {
                var form = resolveForm();
                open(form);
                return;
            }

            // These values are captured so RestoreFeedback can put the button, the menu and the
            // cursor back exactly as they were before the click.
            var caption = button.Text;
            var enabled = button.Enabled;
            var buttonCursor = button.UseWaitCursor;
            var menuCursor = UseWaitCursor;
            var savedCursor = Cursor.Current;
            Form? resolved = null;
            var resolvedCursor = false;
            var restored = false;
            EventHandler? onVisible = null;

            // Restore only once per click; onVisible may fire first, so guard against a double revert.
            void RestoreFeedback()
            {
                // The restored flag makes the second call a no-op, whether the first came from
                // onVisible or from the finally block.
                if (restored || button.IsDisposed)
                {
                    return;
                }

                restored = true;
                button.Text = caption;
                button.Enabled = enabled;
                button.UseWaitCursor = buttonCursor;
                UseWaitCursor = menuCursor;
                Cursor.Current = savedCursor;
            }

            button.Text = OpeningCaption;
            button.Enabled = false;
            button.UseWaitCursor = true;
            UseWaitCursor = true;
            Cursor.Current = Cursors.WaitCursor;
            // Forces the button to repaint now, so the busy caption shows before the UI thread is
            // tied up resolving the form.
            button.Refresh();

            try
            {
                resolved = resolveForm();
                if (resolved != null && !resolved.IsDisposed)
                {
                    // Inherit the wait cursor so it shows the instant the form appears.
                    var opening = resolved;
                    resolvedCursor = opening.UseWaitCursor;
                    // The previous value is kept in resolvedCursor so the finally block can put
                    // the form's own cursor setting back.
                    opening.UseWaitCursor = true;

                    if (restoreWhenVisible)
                    {
                        // Reset the caption the moment the form is actually on screen, rather than sitting
                        // in a "Loading…" state for as long as the screen takes to open.
                        onVisible = (_, _) =>
                        {
                            RestoreFeedback();
                        };
                        opening.VisibleChanged += onVisible;
                    }
                }

                open(resolved!);
            }
            finally
            {
                // Unsubscribes so later show or hide events on a reused form do not call this
                // click's restore closure.
                if (resolved != null && onVisible != null)
                {
                    resolved.VisibleChanged -= onVisible;
                }

                if (resolved != null && !resolved.IsDisposed)
                {
                    resolved.UseWaitCursor = resolvedCursor;
                }

                // Being in finally, this runs even if resolving or opening throws, so the button
                // is not left disabled with the busy caption.
                RestoreFeedback();
            }
        }

        /// <summary>
        /// Main form disposal cleanup.
        /// </summary>
        /// <param name="disposing">Whether to dispose managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The logo lease is released for the picture box before the designer components
                // are disposed; the base disposal runs on both paths.
                _ministryLogoLease.Release(PictureBoxChurchLogo);
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
