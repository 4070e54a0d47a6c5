/*
 * Runs the application's main menu window. The constructor sets up the window and some startup
 * services. On load, the window applies settings and branding, opens optional windows after load,
 * and on staff machines starts the background jobs. A header button for the Approval Queue appears
 * only when the signed-in user may open the queue; the permission check and the pending count run
 * on a worker thread, and a version counter makes sure only the newest result updates the button.
 * Closing is first checked against the kiosk exit policy and then shuts the services down. The
 * email listener that watches the forms mailbox is started and stopped on request, and a header
 * label shows when the mailbox cannot be reached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Net.Http;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using EmailListener;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;
using MimeKit;
using NAudio.Wave;
using PrineZo.Forms;
using PrineZo.Infrastructure;
using PrineZo.Infrastructure.Syvolix;
using PrineZo.Notifications;
using PrineZo.Security;
using PrineZo.UI;
using PrineZo.UI.Controls;
using PrineZo.UI.Presentation;
using LorleVel.Shared;
using Control = System.Windows.Forms.Control;

namespace PrineZo
{
    public sealed partial class PrineZoMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Header panel docked on the right that holds the Approval Queue button. It is created on
        /// first use by EnsureApprovalQueueButton and stays hidden until a permission check allows
        /// the current user to open the queue.
        /// </summary>
        private System.Windows.Forms.Panel _panelApprovalQueueHost;
        private PrineZo.UI.RockPillButton _buttonApprovalQueue;
        /// <summary>
        /// Upper limit for the button width in logical units. SizeApprovalQueueHost scales it with
        /// LogicalToDeviceUnits, so at 144 DPI the limit becomes 510 pixels.
        /// </summary>
        private const int ApprovalQueueButtonMaxWidth = 340;
        /// <summary>
        /// Makes sure the Shown handler is added only once. Without it, every refresh would add
        /// another handler, and showing the form would start several recounts.
        /// </summary>
        private bool _approvalQueueShownHooked;
        /// <summary>
        /// Raised on every refresh. A worker result is applied only if it still carries the current
        /// value, so a slow earlier check cannot overwrite a newer one, for example a sign-in check
        /// that finishes after the user has already signed out.
        /// </summary>
        private int _approvalQueueCountVersion;

        /// <summary>
        /// Does nothing if the button already exists or if the header controls have not been
        /// created yet. The colours, font and tab index are copied from the reload button so the
        /// two pills match.
        /// </summary>
        private void EnsureApprovalQueueButton()
        {
            if (_buttonApprovalQueue != null || RockHeaderBar == null || PanelRefreshHost == null)
                return;

            _panelApprovalQueueHost = new System.Windows.Forms.Panel
            {
                Name = "PanelApprovalQueueHost",
                BackColor = PanelRefreshHost.BackColor,
                Dock = System.Windows.Forms.DockStyle.Right,
                Margin = new System.Windows.Forms.Padding(0),
                Size = new System.Drawing.Size(160, PanelRefreshHost.Height),
                Visible = false
            };

            _buttonApprovalQueue = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonApprovalQueue",
                BackColor = ButtonReloadForm.BackColor,
                FlatStyle = System.Windows.Forms.FlatStyle.Flat,
                Font = ButtonReloadForm.Font,
                ForeColor = ButtonReloadForm.ForeColor,
                UseVisualStyleBackColor = false,
                TabIndex = ButtonReloadForm.TabIndex,
                Text = Strings.Get("Main_ButtonApprovalQueue_Text"),
                Anchor = System.Windows.Forms.AnchorStyles.Right
            };
            _buttonApprovalQueue.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(120, 145, 185);
            _buttonApprovalQueue.Click += ButtonApprovalQueue_Click;
            _panelApprovalQueueHost.Controls.Add(_buttonApprovalQueue);
            // Keeps the button right-aligned and vertically centred whenever the host panel
            // changes size.
            _panelApprovalQueueHost.Resize += (_, __) => LayoutApprovalQueueButton();

            // Layout is suspended so the header is not laid out again in the middle of adding and
            // reordering the panel.
            RockHeaderBar.SuspendLayout();
            RockHeaderBar.Controls.Add(_panelApprovalQueueHost);
            // Placing the new panel at the refresh host's index pushes the refresh host one index
            // higher. Docked controls are laid out in reverse z-order, so the refresh host keeps
            // the right edge and the queue panel docks just to its left.
            RockHeaderBar.Controls.SetChildIndex(_panelApprovalQueueHost, RockHeaderBar.Controls.GetChildIndex(PanelRefreshHost));
            RockHeaderBar.ResumeLayout(performLayout: true);
            // The width depends on one third of the header width, so a visible button is sized
            // again whenever the header is resized.
            RockHeaderBar.Resize += (_, __) =>
            {
                if (_panelApprovalQueueHost != null && _panelApprovalQueueHost.Visible)
                    SizeApprovalQueueHost();
            };
        }

        /// <summary>
        /// Runs on the UI thread. It takes a new version number, hides the button when nobody is
        /// signed in, and otherwise checks permission and count on a worker thread before passing
        /// the result back to the UI thread.
        /// </summary>
        private void RefreshApprovalQueueButton()
        {
            // The first call can happen before the form is shown, so a recount is also scheduled
            // for the moment the form first appears.
            if (!_approvalQueueShownHooked)
            {
                _approvalQueueShownHooked = true;
                Shown += (_, __) =>
                {
                    RefreshApprovalQueueCount();
                };
            }

            // The version is taken before the sign-in check. This way a sign-out also makes any
            // result still in progress out of date.
            var version = Interlocked.Increment(ref _approvalQueueCountVersion);
            var signedIn = UserContext.Current != null;
            if (!signedIn)
            {
                if (_panelApprovalQueueHost != null)
                    _panelApprovalQueueHost.Visible = false;
                return;
            }

            // Both the permission check and the count run on a worker thread. If the permission
            // check fails, the button is hidden. If only the count fails, pending stays 0 and the
            // button shows its plain text.
            _ = Task.Run(() =>
            {
                bool allowed;
                try
                {
                    allowed = WebsiteFormCatalog.CurrentUserCanOpenQueue();
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not check Approval Queue permission for the main menu.", ex);
                    allowed = false;
                }

                var pending = 0;
                if (allowed)
                {
                    try
                    {
                        pending = FormWebsiteApproval.PendingCountForCurrentUser();
                    }
                    catch (Exception ex)
                    {
                        SimpleFileLogger.LogWarning("Could not count the Approval Queue for the main menu.", ex);
                    }
                }

                // The form can close while the worker is running. In that case there is nothing to
                // update.
                if (IsDisposed || !IsHandleCreated)
                    return;

                // The window handle can still be destroyed between the check above and
                // BeginInvoke. BeginInvoke then throws InvalidOperationException, and the result
                // is simply dropped.
                try
                {
                    BeginInvoke(new Action(() => ApplyApprovalQueueCount(version, allowed, pending)));
                }
                catch (InvalidOperationException)
                {
                }
            });
        }

        /// <summary>
        /// Runs on the UI thread. Sign-in is checked again because the user may have signed out
        /// while the worker was running.
        /// </summary>
        private void ApplyApprovalQueueCount(int version, bool allowed, int pending)
        {
            if (IsDisposed || version != _approvalQueueCountVersion)
                return;

            if (!allowed || UserContext.Current == null)
            {
                if (_panelApprovalQueueHost != null)
                    _panelApprovalQueueHost.Visible = false;
                return;
            }

            EnsureApprovalQueueButton();
            if (_buttonApprovalQueue == null || _panelApprovalQueueHost == null)
                return;

            // For example, pending 3 fills the count format with 3, while pending 0 shows the
            // plain button text with no number.
            _buttonApprovalQueue.Text = pending > 0
                ? string.Format(Strings.Get("Main_ButtonApprovalQueue_CountFormat"), pending)
                : Strings.Get("Main_ButtonApprovalQueue_Text");
            // The accessible name follows the visible text, so screen readers also announce the
            // count.
            _buttonApprovalQueue.AccessibleName = _buttonApprovalQueue.Text;
            LorleVelToolTips.Set(_buttonApprovalQueue, "Main_ButtonApprovalQueue_ToolTip");
            SizeApprovalQueueHost();
            _panelApprovalQueueHost.Visible = true;
        }

        /// <summary>
        /// Can be called from any thread. A call from a worker thread is passed to the UI thread,
        /// because RefreshApprovalQueueButton reads and changes controls.
        /// </summary>
        public void RefreshApprovalQueueCount()
        {
            if (IsDisposed)
                return;

            if (InvokeRequired)
            {
                BeginInvoke(new Action(RefreshApprovalQueueButton));
                return;
            }

            RefreshApprovalQueueButton();
        }

        /// <summary>
        /// The width is the text width plus padding, kept between 120 and 340 logical units, and it
        /// is shrunk to a third of the header only if the text still fits. Example at 96 DPI: text
        /// 60 wide gives 96, which is raised to 120; with a header 330 wide the third is 110, which
        /// is below 120 but at least 96, so the width becomes 110.
        /// </summary>
        private void SizeApprovalQueueHost()
        {
            if (_buttonApprovalQueue == null || _panelApprovalQueueHost == null)
                return;

            var horizontalAllowance = LogicalToDeviceUnits(36);
            var maxWidth = LogicalToDeviceUnits(ApprovalQueueButtonMaxWidth);
            var text = _buttonApprovalQueue.Text;
            var measured = TextRenderer.MeasureText(text, _buttonApprovalQueue.Font);
            var width = Math.Min(maxWidth, Math.Max(LogicalToDeviceUnits(120), measured.Width + horizontalAllowance));
            var headerFairShare = RockHeaderBar.ClientSize.Width / 3;
            // The third condition means the header share can never cut off the measured text.
            if (headerFairShare > 0 && headerFairShare < width && headerFairShare >= measured.Width + horizontalAllowance)
                width = headerFairShare;

            _buttonApprovalQueue.Size = new System.Drawing.Size(width, ButtonReloadForm.Height);
            // The panel is 8 logical units wider than the button, which leaves a gap between the
            // button and the next header item.
            _panelApprovalQueueHost.Width = width + LogicalToDeviceUnits(8);
            LayoutApprovalQueueButton();
            // Makes the header dock its children again so that the new panel width takes effect at
            // once.
            RockHeaderBar.PerformLayout();
        }

        /// <summary>
        /// Right-aligns the button and centres it vertically. Both coordinates are clamped at 0
        /// when the panel is smaller than the button.
        /// </summary>
        private void LayoutApprovalQueueButton()
        {
            if (_buttonApprovalQueue == null || _panelApprovalQueueHost == null)
                return;

            _buttonApprovalQueue.Location = new System.Drawing.Point(
                Math.Max(0, _panelApprovalQueueHost.ClientSize.Width - _buttonApprovalQueue.Width),
                Math.Max(0, (_panelApprovalQueueHost.ClientSize.Height - _buttonApprovalQueue.Height) / 2));
        }

        /// <summary>
        /// Passes OpenWithBusyFeedback a loader that returns null and a callback that opens
        /// FormWebsiteApproval with this form.
        /// </summary>
        private void ButtonApprovalQueue_Click(object sender, EventArgs e)
        {
            if (_buttonApprovalQueue == null)
                return;

            OpenWithBusyFeedback(
                _buttonApprovalQueue,
                () => null,
                _ =>
                {
                    FormWebsiteApproval.Open(this);
                });
        }

        public static string GROK_API_KEY => XaiApiKeyStore.ReadKey();
        private static NAudio.Wave.WaveInEvent waveSource;
        private static NAudio.Wave.WaveFileWriter waveFileWriter;
        /// <summary>
        /// These properties are read from the tenant service each time they are used, so they
        /// follow that service's current values.
        /// </summary>
        public static string Mp3SaveFolder => ChurchTenantService.Instance.NotificationVoiceFolder;
        private string GoogleClientSecretPath => ChurchTenantService.Instance.GoogleOAuthClientSecretPath;
        /// <summary>
        /// The folder is per user, under roaming application data in PrineZo\GoogleCalendarToken.
        /// </summary>
        private static string GoogleTokenFolder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "PrineZo",
            "GoogleCalendarToken");

        /// <summary>
        /// user32 functions for positioning, finding, closing and bringing windows to the front.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder lpString, int nMaxCount);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool AllowSetForegroundWindow(int dwProcessId);
        /// <summary>
        /// Standard Win32 SetWindowPos flags: keep the current z-order, and show the window.
        /// </summary>
        public const uint SWP_NOZORDER = 0x0004;
        public const uint SWP_SHOWWINDOW = 0x0040;
        private System.Windows.Forms.Form _mainHelp;
        /// <summary>
        /// The Win32 message that asks a window to close.
        /// </summary>
        private const uint WM_CLOSE = 0x0010;
        public const string EmailServer = "mail.server.example";
        private PrineZo.Forms.FormEmailPolls _emailPolls;
        private PrineZo.Forms.FormChangePassword _changePassword;
        private FormEnterLicense _enterLicense;
        private FormInstallWebsitePlugin _installPlugin;
        private PrineZo.Forms.FormDeveloper _developer;
        private FormClerkDocuments _clerkDocuments;
        private FormFeedbackReport _feedback;
        private Google.Apis.Calendar.v3.CalendarService _calendarService;
        private string _calendarAuthFailure;
        /// <summary>
        /// Static, so each warning is shown at most once per process.
        /// </summary>
        private static bool _googleCalendarApiKeyWarned;
        private static bool _publicCalendarIdWarned;
        /// <summary>
        /// Only this class can set the flag; other code can read whether the latest public calendar
        /// request failed.
        /// </summary>
        public bool LastPublicCalendarRequestFailed { get; private set; }
        private DateTime _calendarAuthFailedUtc;
        private EmailListener.EmailIdleListener _listener;
        private FormPresentationStatus _presentationStatus;
        private System.Drawing.Bitmap _lorleVelMark;
        private System.Drawing.Bitmap _demoHeaderMark;
        private const string OpeningCaption = "Opening…";
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Field initializers run before the constructor body, so each of these Instance getters is
        /// read before InitializeComponent runs.
        /// </summary>
        private FormAnnouncements AnnouncementsForm = FormAnnouncements.Instance;
        private PrineZoDatabase MelronorDatabaseForm = PrineZoDatabase.Instance;
        private FormChildCheckIn ChildCheckInForm = FormChildCheckIn.Instance;
        private FormContact ContactForm = FormContact.Instance;
        private FormFacilities FacilitiesForm = FormFacilities.Instance;
        private FormOffering OfferingForm = FormOffering.Instance;
        private FormExpenses ExpensesForm = FormExpenses.Instance;
        private PrineZo.Forms.FormChurchDirectory ChurchDirectoryForm = PrineZo.Forms.FormChurchDirectory.Instance;
        private FormCalendar CalendarForm = FormCalendar.Instance;
        private FormNotifications NotificationsForm = FormNotifications.Instance;
        private FormPrayerRequests PrayerRequestsForm = FormPrayerRequests.Instance;
        private FormVisitor RegisterVisitorForm = FormVisitor.Instance;
        private FormSermonNotes SermonNotesForm = FormSermonNotes.Instance;
        private FormSundaySchoolClass SundaySchoolClassesForm = FormSundaySchoolClass.Instance;
        private FormVoiceSupport VoiceSupportForm = FormVoiceSupport.Instance;
        private FormLiveStream LiveStreamForm = FormLiveStream.Instance;
        private FormApplicationSettings UserSettingsForm = FormApplicationSettings.Instance;
        private FormLabelPrinter LabelPrinterForm = FormLabelPrinter.Instance;
        private readonly PrineZo.UI.RockLogoLease _ministryLogoLease = new PrineZo.UI.RockLogoLease();
        private PrineZo.Forms.FormPeople PeopleForm = PrineZo.Forms.FormPeople.Instance;
        private readonly List<MenuBaseline> _menuBaselines = new List<MenuBaseline>();
        private readonly List<System.Drawing.Font> _scaledFonts = new List<System.Drawing.Font>();
        private readonly Dictionary<Control, System.Windows.Forms.Padding> _menuMargins = new Dictionary<Control, System.Windows.Forms.Padding>();
        /// <summary>
        /// 96 DPI is the 100% scaling baseline, and a scale of 1 means no scaling has been applied
        /// yet.
        /// </summary>
        private int _naturalDpi = 96;
        private float _appliedScale = 1f;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.FlowLayoutPanel FlowHeaderLeft;
        private System.Windows.Forms.PictureBox PictureBoxChurchLogo;
        private System.Windows.Forms.Label LabelMinistryName;
        private PrineZo.UI.RockVerseLabel LabelVerseOfTheDay;
        private System.Windows.Forms.Label LabelFormsMailboxWarning;
        private System.Windows.Forms.Panel PanelRefreshHost;
        private PrineZo.UI.RockPillButton ButtonReloadForm;
        private System.Windows.Forms.PictureBox PictureBoxPrineZoLogo;
        private System.Windows.Forms.Label LabelAppName;
        private System.Windows.Forms.PictureBox PictureBoxHeaderGraphic;
        private System.Windows.Forms.TableLayoutPanel TableMainFrame;
        private System.Windows.Forms.TableLayoutPanel TableMainMenu;
        private System.Windows.Forms.TableLayoutPanel TableBrandHelp;
        private PrineZo.UI.RockCardButton ButtonMainVisitor;
        private PrineZo.UI.RockCardButton ButtonMainMonthlyCalendar;
        private PrineZo.UI.RockCardButton ButtonMainAnnoucements;
        private PrineZo.UI.RockCardButton ButtonMainChildCheckin;
        private PrineZo.UI.RockCardButton ButtonMainPrayerRequests;
        private PrineZo.UI.RockCardButton ButtonMainSermonNotes;
        private PrineZo.UI.RockCardButton ButtonPeople;
        private PrineZo.UI.RockCardButton ButtonDirectory;
        private PrineZo.UI.RockCardButton ButtonMainFacilities;
        private PrineZo.UI.RockCardButton ButtonMainContact;
        private PrineZo.UI.RockCardButton ButtonMainNotifications;
        public PrineZo.UI.RockCardButton ButtonSundaySchoolClasses;
        private PrineZo.UI.RockCardButton ButtonLiveStream;
        private PrineZo.UI.RockCardButton ButtonMainWebsite;
        private PrineZo.UI.RockCardButton ButtonMainMediaLibrary;
        private PrineZo.UI.RockCardButton ButtonDeveloper;
        private PrineZo.UI.RockCardButton ButtonChurchClerk;
        private System.Windows.Forms.TableLayoutPanel TableClerkDeveloper;
        private PrineZo.UI.RockCardButton ButtonFeedback;
        private PrineZo.UI.RockCardButton ButtonPrineZoWordmark;
        private PrineZo.UI.RockCardButton ButtonHelp;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private System.Windows.Forms.FlowLayoutPanel FlowBottomPills;
        private System.Windows.Forms.Panel PanelExitHost;
        private System.Windows.Forms.PictureBox PictureBoxSignedInUser;
        private System.Windows.Forms.Label LabelLoggedInUserName;
        private PrineZo.UI.RockPillButton ButtonLogIn;
        private PrineZo.UI.RockPillButton ButtonChangePassword;
        private PrineZo.UI.RockPillButton ButtonSettings;
        private PrineZo.UI.RockPillButton ButtonOffering;
        private PrineZo.UI.RockPillButton ButtonExpenses;
        private PrineZo.UI.RockPillButton ButtonApplicationSettings;
        private PrineZo.UI.RockPillButton ButtonClose;
        private System.Windows.Forms.ContextMenuStrip ContextMenuStripHelp;
        private System.Windows.Forms.ToolStripMenuItem MenuItemOpenHelp;
        private System.Windows.Forms.ToolStripMenuItem MenuItemEnterLicense;
        private System.Windows.Forms.ToolStripMenuItem MenuItemInstallWebsitePlugin;
        private System.Windows.Forms.ToolTip ToolTip;
        private System.Windows.Forms.Label _graphicsNote;
        private PrineZo.Security.IdleSignOutMonitor _idleSignOut;
        private System.Drawing.Size _naturalClient;
        private System.Drawing.Size _naturalOuter;
        private bool _naturalCaptured;
        private bool _applyingWindow;
        private bool _applyingScale;
        private bool _restoreKioskTopMost;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOSIZE = 0x0001;
        /// <summary>
        /// ASFW_ANY: when passed to AllowSetForegroundWindow, any process may set the foreground
        /// window.
        /// </summary>
        private const int AsfwAny = -1;
        private System.Windows.Forms.Padding _headerPadding;
        private System.Windows.Forms.Padding _bottomPadding;
        private System.Windows.Forms.Padding _menuPadding;
        private System.Windows.Forms.Padding _ministryMargin;
        private System.Windows.Forms.Padding _userIconMargin;
        private System.Drawing.Size _headerFlowMaximum;
        private int _refreshHostWidth;
        private int _exitHostWidth;
        private System.Drawing.Rectangle _roleMonitor;
        private bool _hasRoleMonitor;

        private FormKioskMyInfo _myInformation;
        private FormMemberPrayerList _memberPrayerList;

        private System.Windows.Forms.Label _labelUpdateAvailable;
        private bool _updateNoteHooked;
        private const int UpdateNoteMaxWidth = 300;

        /// <summary>
        /// Single shared main window. IsInstanceCreated lets callers check whether it exists
        /// without creating it.
        /// </summary>
        public static PrineZoMain Instance => _lazyInstance.Value;
        public static bool IsInstanceCreated => _lazyInstance.IsValueCreated;
        /// <summary>
        /// Private so that the form can only be reached through Instance. The alert scheduler
        /// starts only where staff jobs are allowed and the PC is not in the presentation role; the
        /// alert banner is attached on kiosk PCs.
        /// </summary>
        private PrineZoMain()
        {
            InitializeComponent();
            TestModeBanner.Attach(this);
            WireMyInformation();
            LorleVelToolTips.Attach(this);
            if (StaffMachineJobs.ShouldStart(PcDisplayHost.IsPublicRole) && !PcDisplayHost.IsPresentationRole)
                ChurchAlertScheduler.Start();
            if (PcDisplayHost.IsKioskRole || KioskSinglePcGuard.SavedKioskMode())
                ChurchAlertBanner.Attach(this, ChurchAlertBanner.KioskIsGuest());
            RockMnemonic.Apply(this);

            StartPosition = FormStartPosition.CenterScreen;
            // With no control box there is no close button in the title bar, so closing goes
            // through the menu's own buttons and the checks in OnFormClosing.
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            // Folders are created here with the settings available at this point. MainForm_Load
            // creates them again after LoadSettings.
            CreateDirectories();

            // Initialize the voice with welcome 
            FormVoiceSupport.Instance.Say(ChurchTenantService.Instance.WelcomeSpeech);
            this.Load += MainForm_Load;
            this.FormClosing += OnMainFormClosing;
        }

        /// <summary>
        /// If the kiosk exit policy blocks the close, nothing else runs. A close by an
        /// administrator or by Windows shutdown first releases the keyboard hook and records the
        /// exit. base.OnFormClosing raises the FormClosing event, so OnMainFormClosing runs after
        /// the other dialogs are closed and before the database is disposed.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            var kioskLock = KioskLockNow();
            var administrator = PrineZo.Security.UserContext.Current?.IsAdmin ?? false;
            if (PrineZo.Security.KioskExitPolicy.BlockUserClose(kioskLock, administrator, e.CloseReason))
            {
                e.Cancel = true;
                return;
            }

            if (e.CloseReason == CloseReason.UserClosing && administrator)
            {
                KioskKeyboardHook.SetEngaged(false);
                KioskSinglePcGuard.NoteAdministratorExit(SinglePcKioskNow());
            }
            else if (e.CloseReason == CloseReason.WindowsShutDown)
            {
                KioskKeyboardHook.SetEngaged(false);
                KioskSinglePcGuard.NoteAdministratorExit(SinglePcKioskNow());
            }
            PcDisplayHost.OnStaffClosing();
            DialogShutdown.CloseOthers(this);
            base.OnFormClosing(e);
            PrineZoDatabase.Instance?.Dispose();
        }

        /// <summary>
        /// The main menu always counts as a non-calendar role when the kiosk lock is evaluated.
        /// </summary>
        private static bool KioskLockNow() =>
            PrineZo.Security.KioskExitPolicy.LockIsOn(
                KioskSinglePcGuard.SavedKioskMode(),
                PcDisplayHost.IsKioskRole,
                calendarRole: false,
                presentationRole: PcDisplayHost.IsPresentationRole);

        /// <summary>
        /// Single-PC kiosk means the saved kiosk mode is on and this PC is not in the public role.
        /// </summary>
        private static bool SinglePcKioskNow() =>
            KioskSinglePcGuard.SavedKioskMode() && !PcDisplayHost.IsPublicRole;

        public string GetSoftwareVersionInfo()
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string version = assembly.GetName().Version?.ToString() ?? "?.?.?.?";
            DateTime buildDateTimeUtc = BuildInfo.GetBuildDate();
            string fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
            return $"Version: {version} Built: {buildDateTimeUtc} File version: {fileVersion}";
        }

        /// <summary>
        /// The order of steps matters. The natural size is captured before the window mode is
        /// applied. Settings are loaded before the folders, logo and header text are applied.
        /// Module access is refreshed before the login button text is set.
        /// </summary>
        private async void MainForm_Load(object sender, EventArgs e)
        {
            SimpleFileLogger.LogInfo("Main menu load began. Log folder: " + SimpleFileLogger.LogFolder);

            KioskOnScreenKeyboard.PrepareForStartup();
            KioskOnScreenKeyboard.HideForMainMenu();

            StartIdleSignOut();

            CaptureNaturalSize();
            ApplyWindowMode();

            PcDisplayHost.OnMainFormReady(this);

            var verString = GetSoftwareVersionInfo();
            this.Text = PrineZoLicense.WindowTitle(verString);
            if (StaffMachineJobs.ShouldStart(PcDisplayHost.IsPublicRole) && !PcDisplayHost.IsPresentationRole)
            {
                ChurchRegistryReport.SendPendingInBackground();
                SecondSignInReminders.SendDueInBackground();
            }

            // This check runs before LoadSettings, so it uses whatever settings object exists at
            // this point.
            if (FormApplicationSettings.Instance.UserSettings != null && !string.IsNullOrEmpty(UserContext.Current?.Username))
            {
                this.LabelLoggedInUserName.Text = UserContext.Current?.Username ?? "";
            }
            else
            {
                this.LabelLoggedInUserName.Text = Strings.Main_LoggedOut;
            }
            SimpleFileLogger.LogInfo("Main menu: loading settings.");
            SignInSplash.Report("SignInSplash_LoadingSettings");
            FormApplicationSettings.Instance.LoadSettings();
            SimpleFileLogger.LogInfo("Main menu: settings loaded.");
            CreateDirectories();

            if (StaffMachineJobs.ShouldStart(PcDisplayHost.IsPublicRole) && !PcDisplayHost.IsPresentationRole)
                QueueInstalledProgramsOffer();

            ApplySavedMinistryLogo();
            ApplyMainMenuHeaderText();

            // The wall calendar opens at startup only if no display configured for this PC already
            // lists it and this PC is not in the public or presentation role.
            var displayListed = false;
            var displayLoad = ThisPcDisplaysStore.Load(ThisPcDisplaysStore.DefaultPath());
            if (displayLoad.Kind == ThisPcDisplaysLoadKind.Ok && displayLoad.Config != null &&
                displayLoad.Config.HasCalendar)
                displayListed = true;
            if (FormApplicationSettings.Instance.UserSettings != null
                && FormApplicationSettings.Instance.UserSettings.WallCalendarStartWithPrineZo
                && !displayListed
                && !PcDisplayHost.IsPublicRole
                && !PcDisplayHost.IsPresentationRole)
            {
                // Opening is delayed until after Load returns, and any error is logged rather than
                // stopping the menu from loading.
                BeginInvoke(new Action(() =>
                {
                    try { WallCalendarHost.Open(); }
                    catch (Exception ex) { SimpleFileLogger.LogError("Wall calendar did not open", ex); }
                }));
            }
            SignInSplash.Report("SignInSplash_CheckingAccess");
            RefreshModuleButtonAccess();
            RefreshLoginButtonText();
            if (FormVirtualKeyboard.IsCreated)
                FormVirtualKeyboard.Instance.ApplySavedSize();

            SimpleFileLogger.LogInfo("Main menu: voice preview queued.");
            // A one-shot 500 ms timer, stopped on its first tick, that shows the voice form for
            // about half a second and then hides it again.
            System.Windows.Forms.Timer StartupTimer = new System.Windows.Forms.Timer();
            StartupTimer.Interval = 500;
            StartupTimer.Tick += async (s, args) =>
            {
                StartupTimer.Stop();
                SimpleFileLogger.LogInfo("Main menu: voice preview opening.");
                VoiceSupportForm.Show();
                await Task.Delay(500);
                VoiceSupportForm.Hide();
            };
            StartupTimer.Start();

            // These background jobs use the same staff-and-not-presentation test as the alert
            // scheduler, so a public or presentation PC runs none of them.
            if (StaffMachineJobs.ShouldStart(PcDisplayHost.IsPublicRole) && !PcDisplayHost.IsPresentationRole)
            {
                SimpleFileLogger.LogInfo("Main menu: starting staff background jobs.");
                NotificationPrimaryCoordinator.Start(this);
                BackupScheduleRunner.Start(this);
                OverdueAlertRunner.Start(this);
                PollRunner.Start(this);
                SundaySchoolClassCountReminder.Start(this);
                WorshipHeadcountMuxPull.Start(this);
                WorshipPlaylistSchedule.Start(this);
                VisitorWelcomeRunner.Start(this);
                EmailResendRunner.Start(this);
                ObsSceneWatchService.Instance.Start();
                ClosingSlideService.Start(this);
                BoothWatchService.Start(this);
                DuringServiceFeedService.Start();
                ServiceOrderAdvanceService.Instance.Start();
                StageUrgentAlertPoller.Instance.Start();
                ProPresenterSlideLogService.Instance.Start();
                SimpleFileLogger.LogInfo("Main menu: staff background jobs queued.");
            }

            // A one-shot timer that disposes itself and then loads prayer requests off the UI
            // thread, one second after loading.
            var prayerLoadTimer = new System.Windows.Forms.Timer();
            prayerLoadTimer.Interval = 1000;
            prayerLoadTimer.Tick += (s, args) =>
            {
                prayerLoadTimer.Stop();
                prayerLoadTimer.Dispose();
                StartupSteps.RunOffUi("Prayer requests", () => PrayerRequestsForm.LoadStartupPrayerRequests());
            };
            prayerLoadTimer.Start();
            
            // If the login form returns true, guided setup runs after Load has finished.
            if (PrineZo.Forms.FormLogin.ConsumeGuidedSetupOffer())
            {
                BeginInvoke(new Action(() =>
                {
                    PrineZo.Forms.ChurchGuidedSetup.Run(this);
                }));
            }

            // Polls sent in the app to the person who signed in at startup show once the menu is up.
            BeginInvoke(new Action(() => PrineZo.Forms.FormMemberPoll.ShowUnread(this)));
            SignInSplash.Report("SignInSplash_OpeningMainMenu");
            SimpleFileLogger.LogInfo("Main menu load finished.");
        }

        /// <summary>
        /// Passing true creates the listener once, connects its events and starts it; Start is
        /// called again on every true call. Passing false detaches the listener and stops it in the
        /// background.
        /// </summary>
        public void ApplyNotificationPrimary(bool monitor)
        {
            if (monitor)
            {
                if (_listener == null)
                {
                    _listener = new EmailListener.EmailIdleListener();
                    _listener.NewEmailReceived += Listener_NewEmailReceived;
                    _listener.ConnectionChanged += Listener_ConnectionChanged;
                }

                _listener.Start();
                return;
            }

            if (_listener == null)
                return;

            var listener = _listener;
            // The field is cleared first, so the closing handler will not stop the same listener a
            // second time.
            _listener = null;
            listener.NewEmailReceived -= Listener_NewEmailReceived;
            listener.ConnectionChanged -= Listener_ConnectionChanged;
            // Passing connected as true hides the mailbox warning, because this PC no longer
            // watches the mailbox.
            ShowFormsMailboxWarning(true, false);
            _ = StopNotificationListenerAsync(listener);
        }

        private void Listener_ConnectionChanged(object sender, EmailListener.MailboxConnectionEventArgs e)
        {
            ShowFormsMailboxWarning(e.Connected, e.Offline);
        }

        /// <summary>
        /// Can be called from any thread. It returns quietly once the form is disposed or before
        /// its handle exists. Otherwise it hides the label when connected, or shows the offline or
        /// unreachable text.
        /// </summary>
        private void ShowFormsMailboxWarning(bool connected, bool offline)
        {
            if (IsDisposed || !IsHandleCreated)
                return;

            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ShowFormsMailboxWarning(connected, offline)));
                return;
            }

            if (connected)
            {
                LabelFormsMailboxWarning.Visible = false;
                return;
            }

            LabelFormsMailboxWarning.Text = offline ? Strings.FormsMailbox_Offline : Strings.FormsMailbox_Unreachable;
            LabelFormsMailboxWarning.Visible = true;
        }

        /// <summary>
        /// Errors while stopping are ignored so that Dispose still runs. ConfigureAwait(false)
        /// means the rest of the method does not need the UI thread.
        /// </summary>
        private static async Task StopNotificationListenerAsync(EmailListener.EmailIdleListener listener)
        {
            try
            {
                await listener.StopAsync().ConfigureAwait(false);
            }
            catch (Exception)
            {
            }

            listener.Dispose();
        }

        /// <summary>
        /// The timers and runners are stopped first. The listener is awaited until it stops, and
        /// only then is it detached and disposed.
        /// </summary>
        private async void OnMainFormClosing(object? sender, FormClosingEventArgs e)
        {
            NotificationPrimaryCoordinator.StopTimer();
            BackupScheduleRunner.Stop();
            VisitorWelcomeRunner.Stop();
            if (_listener is not null)
            {
                await _listener.StopAsync();
                _listener.NewEmailReceived -= Listener_NewEmailReceived;
                _listener.Dispose();
                _listener = null;
            }
        }
        /// <summary>
        /// Uses the settings object that is current at the time of the call, so it can be called
        /// again after the settings change.
        /// </summary>
        public void CreateDirectories()
        {
            InstalledTemplates.EnsureDirectories(FormApplicationSettings.Instance.UserSettings);
        }

        private void QueueInstalledProgramsOffer()
        {
            // The handler is declared as null first so that the lambda can refer to itself and
            // remove itself after the first Shown.
            EventHandler handler = null;
            handler = (_, _) =>
            {
                Shown -= handler;
                // BeginInvoke defers the offers until the Shown event has finished.
                BeginInvoke(new Action(() =>
                {
                    try
                    {
                        OfferInstalledPrograms();
                    }
                    catch (Exception ex)
                    {
                        SimpleFileLogger.LogError("Installed program access offer failed", ex);
                    }
                    // The one-time question whether to take gifts online; it does nothing once answered.
                    FormStripeGivingAsk.OfferOnce(this, ChurchFeatureSetup.IsOn("Offering") && PrineZo.Security.ScreenAccessRuntime.MayOpenModule("Offering"));
                }));
            };
            Shown += handler;
        }
    }
}
