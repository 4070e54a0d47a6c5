/*
 * Edits a visitor welcome message series across three tabs: channel settings, per-step timing and
 * wording, follow-up recipients, the people enrolled, and a send log. LoadAll runs when the form
 * is shown and reads everything into the controls and into two in-memory working lists, _templates
 * and _recipientRows. Step edits live only in _templates: ShowStep copies the fields of the step
 * being left back through RememberAt before showing the next one, and the _filling flag stops
 * control events from acting while values are being loaded. SaveAll folds in the visible step,
 * then writes the settings, every template and the recipient list, while People-tab actions write
 * each enrollment change to the database at once. Preview and SendTestAsync merge sample field
 * values into the current step's text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// The welcome series editor.
    /// Three tabs: the running series, who is enrolled, and the send log.
    /// Templates are shown in the user's interface language.
    /// </summary>
    public class FormVisitorWelcome : Form
    {
        #region Show

        /// <summary>Staff open the editor here. A volunteer is refused gently.</summary>
        public static void ShowForStaff(Form owner)
        {
            // Only users allowed to update "Visitors" get the editor; anyone else sees a prompt,
            // and the method returns without building a form.
            if (!UserContext.CanUpdate("Visitors"))
            {
                PrineZoMain.Instance.PromptForResponse(Strings.Get("VisitorWelcome_DeniedTitle"), Strings.Get("VisitorWelcome_DeniedBody"), "OK", false, "", "", false, "", false);
                return;
            }
            // The form is disposed when the using block ends, after OwnedDialog.Show has returned.
            using (FormVisitorWelcome form = new FormVisitorWelcome())
            {
                OwnedDialog.Show(owner, form);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Pages are added in the order series, enrolled, log, and ShowPageForScreenshot relies on
        /// those indexes being 0, 1 and 2.
        /// </summary>
        private readonly TabControl _tabs = new TabControl();

        // Series tab.
        private readonly RockToggle _emailOn = new RockToggle();
        private readonly RockToggle _textOn = new RockToggle();
        private readonly CheckBox _repeatFollowUp = new CheckBox();
        private readonly ComboBox _channel = new ComboBox();
        private readonly TextBox _serviceTimes = new TextBox();
        private readonly TextBox _staffName = new TextBox();
        private readonly TextBox _postal = new TextBox();
        private readonly TextBox _unsubscribe = new TextBox();

        /// <summary>
        /// Rows here run parallel to _templates: LoadAll builds item i from _templates[i], and
        /// every index lookup assumes the two lists keep the same length and order.
        /// </summary>
        private readonly ListBox _steps = new ListBox();
        private readonly RockToggle _stepOn = new RockToggle();
        /// <summary>
        /// _days runs from 0 to 90 and _hours from 0 to 23, set in BuildSeries. ShowStep clamps
        /// stored values into these ranges because NumericUpDown.Value throws outside them.
        /// </summary>
        private readonly NumericUpDown _days = new NumericUpDown();
        private readonly NumericUpDown _hours = new NumericUpDown();
        private readonly ComboBox _anchor = new ComboBox();
        private readonly CheckBox _useClock = new CheckBox();
        private readonly DateTimePicker _clock = new DateTimePicker();
        private readonly TextBox _subject = new TextBox();
        private readonly TextBox _body = new TextBox();
        private readonly Label _counter = new Label();

        private readonly TextBox _recipientName = new TextBox();
        private readonly TextBox _recipientEmail = new TextBox();
        private readonly CheckBox _recipientPastor = new CheckBox();
        private readonly ListView _recipients = new ListView();
        /// <summary>
        /// The working list behind _recipients. AddRecipient and RemoveRecipient change only this
        /// list until SaveAll writes it.
        /// </summary>
        private readonly List<VisitorFollowUpRecipient> _recipientRows = new List<VisitorFollowUpRecipient>();

        // People tab.
        private readonly ListView _enrolled = new ListView();
        private readonly DateTimePicker _reschedule = new DateTimePicker();

        // Log tab.
        private readonly ListView _log = new ListView();
        private readonly TextBox _logBody = new TextBox();

        /// <summary>
        /// Working copies of the step templates. Typed edits are held here until SaveAll writes
        /// them.
        /// </summary>
        private readonly List<VisitorWelcomeTemplate> _templates = new List<VisitorWelcomeTemplate>();
        /// <summary>
        /// Index of the template whose values are in the step fields. It stays -1 until the first
        /// ShowStep, and RememberStep and the SMS limit check read it.
        /// </summary>
        private int _shownIndex = -1;
        /// <summary>
        /// True while code is filling controls, so selection events raised during loading do not
        /// copy half-filled fields into a template.
        /// </summary>
        private bool _filling;

        #endregion

        #region Layout

        /// <summary>Build one editor — the real form, so the tab sample is honest.</summary>
        public FormVisitorWelcome()
        {
            // Tooltips are registered on the field controls before InitializeComponent builds the
            // pages and calls LorleVelToolTips.Attach on the form.
            ApplyToolTips();
            InitializeComponent();
            // Data is read on Shown rather than here, so a form that is built but never shown
            // makes no database reads.
            Shown += (_, _) => LoadAll();
        }

        /// <summary>Opens the editor on one of its tabs, for screenshots. The series tab is the default.</summary>
        /// <param name="page">`series`, `enrolled`, or `log`.</param>
        public static void ShowSample(Form owner, string page)
        {
            FormVisitorWelcome form = new FormVisitorWelcome();
            form.ShowPageForScreenshot(page);
            ScreenshotSampleWindow.Show(form, owner);
        }

        /// <summary>Switches to a named tab before loading, so a screenshot shows real data on that tab.</summary>
        public void ShowPageForScreenshot(string page)
        {
            // Any other page name, including null, falls back to the series tab at index 0.
            if (string.Equals(page, "enrolled", StringComparison.OrdinalIgnoreCase)) _tabs.SelectedIndex = 1;
            else if (string.Equals(page, "log", StringComparison.OrdinalIgnoreCase)) _tabs.SelectedIndex = 2;
            else _tabs.SelectedIndex = 0;
        }

        /// <summary>Every control gets a helpful tooltip, so the surface tells people what each part does.</summary>
        private void ApplyToolTips()
        {
            LorleVelToolTips.Set(_emailOn, "VisitorWelcome_EmailOn_ToolTip", false);
            LorleVelToolTips.Set(_textOn, "VisitorWelcome_TextOn_ToolTip", false);
            LorleVelToolTips.Set(_repeatFollowUp, "VisitorWelcome_CheckBoxRepeatFollowUp_ToolTip", false);
            LorleVelToolTips.Set(_channel, "VisitorWelcome_Channel_ToolTip", false);
            LorleVelToolTips.Set(_serviceTimes, "VisitorWelcome_ServiceTimes_ToolTip", false);
            LorleVelToolTips.Set(_staffName, "VisitorWelcome_StaffName_ToolTip", false);
            LorleVelToolTips.Set(_postal, "VisitorWelcome_Postal_ToolTip", false);
            LorleVelToolTips.Set(_unsubscribe, "VisitorWelcome_Unsubscribe_ToolTip", false);
            LorleVelToolTips.Set(_steps, "VisitorWelcome_Steps_ToolTip", false);
            LorleVelToolTips.Set(_stepOn, "VisitorWelcome_StepOn_ToolTip", false);
            LorleVelToolTips.Set(_days, "VisitorWelcome_Days_ToolTip", false);
            LorleVelToolTips.Set(_hours, "VisitorWelcome_Hours_ToolTip", false);
            LorleVelToolTips.Set(_anchor, "VisitorWelcome_Anchor_ToolTip", false);
            LorleVelToolTips.Set(_useClock, "VisitorWelcome_UseClock_ToolTip", false);
            LorleVelToolTips.Set(_clock, "VisitorWelcome_Clock_ToolTip", false);
            LorleVelToolTips.Set(_subject, "VisitorWelcome_Subject_ToolTip", false);
            LorleVelToolTips.Set(_body, "VisitorWelcome_Body_ToolTip", false);
            LorleVelToolTips.Set(_recipients, "VisitorWelcome_Recipients_ToolTip", false);
            LorleVelToolTips.Set(_recipientName, "VisitorWelcome_RecipientName_ToolTip", false);
            LorleVelToolTips.Set(_recipientEmail, "VisitorWelcome_RecipientEmail_ToolTip", false);
            LorleVelToolTips.Set(_recipientPastor, "VisitorWelcome_RecipientPastor_ToolTip", false);
            LorleVelToolTips.Set(_enrolled, "VisitorWelcome_Enrolled_ToolTip", false);
            LorleVelToolTips.Set(_reschedule, "VisitorWelcome_Reschedule_ToolTip", false);
            // The log list uses key "_ToolTip_2" because the log tab page itself uses
            // "VisitorWelcome_Log_ToolTip" in InitializeComponent.
            LorleVelToolTips.Set(_log, "VisitorWelcome_Log_ToolTip_2", false);
            LorleVelToolTips.Set(_logBody, "VisitorWelcome_LogBody_ToolTip", false);
        }

        /// <summary>The chrome: title bar, tabs, bottom buttons.</summary>
        private void InitializeComponent()
        {
            Text = Strings.Get("VisitorWelcome_Form_Text");
            Name = "FormVisitorWelcome";
            ClientSize = new Size(1180, 980);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 11f);

            RockHeaderBar header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
            Label title = new Label
            {
                Text = Strings.Get("VisitorWelcome_Title"),
                ForeColor = RockTheme.HeaderText,
                Font = new Font("Segoe UI Semibold", 18f),
                AutoSize = false,
                Bounds = new Rectangle(20, 14, 900, 36),
                TextAlign = ContentAlignment.MiddleLeft
            };
            header.Controls.Add(title);

            RockBottomBar footer = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
            RockPillButton save = MakeButton("ButtonSaveSeriesSettings", Strings.Get("VisitorWelcome_Save"), "VisitorWelcome_Save_ToolTip", (_, _) => SaveAll());
            save.IsPrimary = true;
            save.Bounds = new Rectangle(720, 12, 280, 48);
            RockPillButton close = MakeButton("ButtonCloseWelcome", Strings.Get("VisitorWelcome_Close"), "VisitorWelcome_Close_ToolTip", (_, _) => Close());
            close.Bounds = new Rectangle(1020, 12, 140, 48);
            footer.Controls.Add(save);
            footer.Controls.Add(close);

            _tabs.Dock = DockStyle.Fill;
            _tabs.Font = new Font("Segoe UI", 12f);
            TabPage seriesTab = new TabPage(Strings.Get("VisitorWelcome_TabSeries")) { BackColor = RockTheme.Page, AutoScroll = true };
            LorleVelToolTips.Set(seriesTab, "VisitorWelcome_Series_ToolTip", false);
            TabPage enrolledTab = new TabPage(Strings.Get("VisitorWelcome_TabEnrolled")) { BackColor = RockTheme.Page };
            LorleVelToolTips.Set(enrolledTab, "VisitorWelcome_People_ToolTip", false);
            TabPage logTab = new TabPage(Strings.Get("VisitorWelcome_TabLog")) { BackColor = RockTheme.Page };
            LorleVelToolTips.Set(logTab, "VisitorWelcome_Log_ToolTip", false);
            _tabs.TabPages.Add(seriesTab);
            _tabs.TabPages.Add(enrolledTab);
            _tabs.TabPages.Add(logTab);
            BuildSeries(seriesTab);
            BuildEnrolled(enrolledTab);
            BuildLog(logTab);

            Controls.Add(_tabs);
            Controls.Add(footer);
            Controls.Add(header);
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        /// <summary>The running series: settings, steps and follow-up recipients.</summary>
        private void BuildSeries(TabPage page)
        {
            // All series controls get absolute Bounds on an AutoScroll page and are added to the
            // page together further down.
            Label running = new Label
            {
                Text = Strings.Get("VisitorWelcome_RunningNote"),
                Bounds = new Rectangle(16, 12, 1100, 44),
                AutoSize = false
            };

            _emailOn.Text = Strings.Get("VisitorWelcome_EmailOn");
            _emailOn.Bounds = new Rectangle(16, 64, 240, 36);
            _textOn.Text = Strings.Get("VisitorWelcome_TextOn");
            _textOn.Bounds = new Rectangle(270, 64, 240, 36);

            _repeatFollowUp.Name = "CheckBoxRepeatFollowUp";
            _repeatFollowUp.Text = Strings.Get("VisitorWelcome_RepeatFollowUp");
            // This checkbox sits below the address fields at y 230, even though it is declared
            // alongside the toggles.
            _repeatFollowUp.Bounds = new Rectangle(16, 230, 720, 28);
            Label channelLabel = new Label { Text = Strings.Get("VisitorWelcome_Channel"), Bounds = new Rectangle(530, 60, 420, 24) };
            _channel.DropDownStyle = ComboBoxStyle.DropDownList;
            _channel.Bounds = new Rectangle(530, 86, 420, 32);
            // Each item keeps a stored mode key apart from its translated caption. SaveAll reads
            // the key and SelectMode matches on it, so caption text never reaches the database.
            _channel.Items.Add(new ModeChoice("Both", Strings.Get("VisitorWelcome_Both")));
            _channel.Items.Add(new ModeChoice("EmailPreferred", Strings.Get("VisitorWelcome_EmailPreferred")));
            _channel.Items.Add(new ModeChoice("TextPreferred", Strings.Get("VisitorWelcome_TextPreferred")));

            // AddLabeled places a 22-pixel caption at y and the box 24 pixels lower; for example,
            // the service-times caption is at y 112 and its box at y 136.
            AddLabeled(page, Strings.Get("VisitorWelcome_ServiceTimes"), _serviceTimes, 16, 112, 460);
            AddLabeled(page, Strings.Get("VisitorWelcome_StaffName"), _staffName, 490, 112, 460);
            AddLabeled(page, Strings.Get("VisitorWelcome_Postal"), _postal, 16, 176, 460);
            AddLabeled(page, Strings.Get("VisitorWelcome_Unsubscribe"), _unsubscribe, 490, 176, 460);

            _steps.Bounds = new Rectangle(16, 286, 250, 220);
            // Changing the selection runs ShowStep, which stores the step being left before it
            // fills the fields with the new one.
            _steps.SelectedIndexChanged += (_, _) => ShowStep();
            _stepOn.Text = Strings.Get("VisitorWelcome_StepOn");
            _stepOn.Bounds = new Rectangle(280, 286, 220, 32);

            // These bounds match the clamps in ShowStep, so any stored delay can be shown without
            // an exception.
            _days.Minimum = 0; _days.Maximum = 90;
            _days.Bounds = new Rectangle(280, 348, 80, 28);
            _hours.Minimum = 0; _hours.Maximum = 23;
            _hours.Bounds = new Rectangle(430, 348, 80, 28);
            _anchor.DropDownStyle = ComboBoxStyle.DropDownList;
            _anchor.Bounds = new Rectangle(280, 404, 280, 28);
            // Index 0 means timed from the visit and index 1 from the previous step. RememberAt
            // stores these as "Visit" or "Previous", and ShowStep maps them back.
            _anchor.Items.Add(Strings.Get("VisitorWelcome_AfterVisit"));
            _anchor.Items.Add(Strings.Get("VisitorWelcome_AfterPrevious"));

            _useClock.Text = Strings.Get("VisitorWelcome_UseClock");
            _useClock.Bounds = new Rectangle(580, 286, 260, 28);
            // The picker is usable only while the box is ticked. RememberAt still stores the
            // clock's hour and minute when it is unticked.
            _useClock.CheckedChanged += (_, _) => _clock.Enabled = _useClock.Checked;
            // Time-only display with spin buttons; only the hour and minute are read back.
            _clock.Format = DateTimePickerFormat.Time;
            _clock.ShowUpDown = true;
            _clock.Bounds = new Rectangle(580, 320, 140, 28);

            _subject.Bounds = new Rectangle(580, 376, 540, 28);
            _body.Multiline = true;
            _body.ScrollBars = ScrollBars.Vertical;
            _body.Bounds = new Rectangle(280, 466, 840, 140);
            // The counter is recomputed on every body change, including changes ShowStep makes
            // while filling the box.
            _body.TextChanged += (_, _) => RefreshCounter();
            _counter.Bounds = new Rectangle(280, 612, 500, 24);

            RockPillButton reset = MakeButton("ButtonResetStep", Strings.Get("VisitorWelcome_Reset"), "VisitorWelcome_Reset_ToolTip", (_, _) => ResetStep());
            reset.Bounds = new Rectangle(280, 644, 260, 40);
            RockPillButton preview = MakeButton("ButtonPreviewStep", Strings.Get("VisitorWelcome_Preview"), "VisitorWelcome_Preview_ToolTip", (_, _) => Preview());
            preview.Bounds = new Rectangle(550, 644, 260, 40);
            // The async lambda lets the click handler await the test send without blocking the UI
            // thread.
            RockPillButton send = MakeButton("ButtonSendTest", Strings.Get("VisitorWelcome_SendTest"), "VisitorWelcome_SendTest_ToolTip", async (_, _) => await SendTestAsync());
            send.Bounds = new Rectangle(820, 644, 220, 40);

            _recipients.View = View.Details;
            _recipients.FullRowSelect = true;
            _recipients.Bounds = new Rectangle(16, 696, 520, 120);
            _recipients.Columns.Add(Strings.Get("VisitorWelcome_RecipientName"), 180);
            _recipients.Columns.Add(Strings.Get("VisitorWelcome_RecipientEmail"), 220);
            // The three columns match the order of sub-items written by ShowRecipients.
            _recipients.Columns.Add(Strings.Get("VisitorWelcome_Pastor"), 80);
            _recipientName.Bounds = new Rectangle(550, 696, 200, 28);
            _recipientEmail.Bounds = new Rectangle(760, 696, 240, 28);
            _recipientPastor.Text = Strings.Get("VisitorWelcome_Pastor");
            _recipientPastor.Bounds = new Rectangle(1010, 696, 120, 28);
            RockPillButton addRecipient = MakeButton("ButtonAddRecipient", Strings.Get("VisitorWelcome_AddRecipient"), "VisitorWelcome_AddRecipient_ToolTip", (_, _) => AddRecipient());
            addRecipient.Bounds = new Rectangle(550, 736, 200, 40);
            RockPillButton removeRecipient = MakeButton("ButtonRemoveRecipient", Strings.Get("VisitorWelcome_RemoveRecipient"), "VisitorWelcome_RemoveRecipient_ToolTip", (_, _) => RemoveRecipient());
            removeRecipient.Bounds = new Rectangle(760, 736, 220, 40);

            page.Controls.Add(running);
            page.Controls.Add(_emailOn);
            page.Controls.Add(_textOn);
            page.Controls.Add(_repeatFollowUp);
            page.Controls.Add(channelLabel);
            page.Controls.Add(_channel);
            // The delay captions are created inline here; no field holds them.
            page.Controls.Add(new Label { Text = Strings.Get("VisitorWelcome_DelayDays"), Bounds = new Rectangle(280, 324, 140, 22) });
            page.Controls.Add(_days);
            page.Controls.Add(new Label { Text = Strings.Get("VisitorWelcome_DelayHours"), Bounds = new Rectangle(430, 324, 120, 22) });
            page.Controls.Add(_hours);
            page.Controls.Add(_anchor);
            page.Controls.Add(_stepOn);
            page.Controls.Add(_steps);
            page.Controls.Add(_useClock);
            page.Controls.Add(_clock);
            page.Controls.Add(new Label { Text = Strings.Get("VisitorWelcome_Subject"), Bounds = new Rectangle(580, 352, 200, 22) });
            page.Controls.Add(_subject);
            page.Controls.Add(_body);
            // LimitToSms is a function, so it is evaluated against whichever step is shown at the
            // moment it is called. Its bounds check makes it false before any step has been shown,
            // while _shownIndex is still -1.
            AiWritingBar.Attach(page, _body, new AiWritingTarget
            {
                // Only the texts fit the one-segment guard: an email body is long and often
                // legitimately exceeds it.
                SurfaceId = "welcome-series",
                LimitToSms = () => _shownIndex >= 0 && _shownIndex < _templates.Count && _templates[_shownIndex].Channel == "sms",
                Placement = AiWritingPlacement.SideBySide
            });
            page.Controls.Add(_counter);
            page.Controls.Add(reset);
            page.Controls.Add(preview);
            page.Controls.Add(send);
            page.Controls.Add(_recipients);
            page.Controls.Add(_recipientName);
            page.Controls.Add(_recipientEmail);
            page.Controls.Add(_recipientPastor);
            page.Controls.Add(addRecipient);
            page.Controls.Add(removeRecipient);

            // A closing note placed below the recipients area.
            Label note = new Label
            {
                Text = Strings.Get("VisitorWelcome_CallFuture"),
                Bounds = new Rectangle(16, 826, 1100, 40)
            };
            page.Controls.Add(note);
        }

        /// <summary>Who is going through the series: pause, resume, remove, reschedule.</summary>
        private void BuildEnrolled(TabPage page)
        {
            // Column order matches the sub-items written by ShowEnrolled.
            _enrolled.View = View.Details;
            _enrolled.FullRowSelect = true;
            _enrolled.Bounds = new Rectangle(16, 16, 1120, 420);
            _enrolled.Columns.Add(Strings.Get("VisitorWelcome_ColName"), 220);
            _enrolled.Columns.Add(Strings.Get("VisitorWelcome_ColChannel"), 100);
            _enrolled.Columns.Add(Strings.Get("VisitorWelcome_ColStatus"), 120);
            _enrolled.Columns.Add(Strings.Get("VisitorWelcome_ColStep"), 100);
            _enrolled.Columns.Add(Strings.Get("VisitorWelcome_ColNext"), 220);

            // Pause, resume and remove all go through SetStatus, each passing the status string to
            // store.
            RockPillButton pause = MakeButton("ButtonPauseSeries", Strings.Get("VisitorWelcome_Pause"), "VisitorWelcome_Pause_ToolTip", (_, _) => SetStatus("paused"));
            pause.Bounds = new Rectangle(16, 450, 200, 40);
            RockPillButton resume = MakeButton("ButtonResumeSeries", Strings.Get("VisitorWelcome_Resume"), "VisitorWelcome_Resume_ToolTip", (_, _) => SetStatus("active"));
            resume.Bounds = new Rectangle(230, 450, 200, 40);
            RockPillButton remove = MakeButton("ButtonRemoveSeries", Strings.Get("VisitorWelcome_Remove"), "VisitorWelcome_Remove_ToolTip", (_, _) => SetStatus("removed"));
            remove.Bounds = new Rectangle(444, 450, 240, 40);
            _reschedule.Format = DateTimePickerFormat.Custom;
            // Date and time are shown together, so Reschedule takes both from one picker value.
            _reschedule.CustomFormat = "MMM d, yyyy h:mm tt";
            _reschedule.Bounds = new Rectangle(16, 510, 260, 28);
            RockPillButton reschedule = MakeButton("ButtonReschedule", Strings.Get("VisitorWelcome_Reschedule"), "VisitorWelcome_Reschedule_ToolTip", (_, _) => Reschedule());
            reschedule.Bounds = new Rectangle(290, 500, 280, 40);

            page.Controls.Add(_enrolled);
            page.Controls.Add(pause);
            page.Controls.Add(resume);
            page.Controls.Add(remove);
            page.Controls.Add(_reschedule);
            page.Controls.Add(reschedule);
        }

        /// <summary>The audit log, with the rendered text behind each send.</summary>
        private void BuildLog(TabPage page)
        {
            // Column order matches the sub-items written by ShowLog.
            _log.View = View.Details;
            _log.FullRowSelect = true;
            _log.Bounds = new Rectangle(16, 16, 1120, 300);
            _log.Columns.Add(Strings.Get("VisitorWelcome_ColWhen"), 180);
            _log.Columns.Add(Strings.Get("VisitorWelcome_ColName"), 180);
            _log.Columns.Add(Strings.Get("VisitorWelcome_ColChannel"), 90);
            _log.Columns.Add(Strings.Get("VisitorWelcome_ColStep"), 70);
            _log.Columns.Add(Strings.Get("VisitorWelcome_ColStatus"), 100);
            _log.Columns.Add(Strings.Get("VisitorWelcome_Subject"), 280);
            // Picking a log row shows that send's stored rendered body in the box below.
            _log.SelectedIndexChanged += (_, _) => ShowLogBody();
            _logBody.Multiline = true;
            // The body box is read-only, so the log text cannot be edited.
            _logBody.ReadOnly = true;
            _logBody.ScrollBars = ScrollBars.Vertical;
            _logBody.Bounds = new Rectangle(16, 330, 1120, 220);

            page.Controls.Add(_log);
            page.Controls.Add(_logBody);
        }

        #endregion

        #region Data

        /// <summary>Everything the editor needs, in one read.</summary>
        private void LoadAll()
        {
            // _filling covers the whole load, so setting _steps.SelectedIndex below does not run
            // ShowStep halfway through. The finally block clears the flag even if a read throws.
            _filling = true;
            try
            {
                VisitorWelcomeSettings settings = PrineZoDatabase.Instance.ReadVisitorWelcomeSettings();
                _emailOn.Checked = settings.EmailEnabled;
                _textOn.Checked = settings.SmsEnabled;
                _repeatFollowUp.Checked = settings.RepeatFollowUp;
                _serviceTimes.Text = settings.ServiceTimes;
                _staffName.Text = settings.StaffName;
                _postal.Text = settings.PostalAddress;
                _unsubscribe.Text = settings.UnsubscribeNote;
                // SelectMode falls back to the first item, "Both", when the stored mode matches
                // none of the choices.
                SelectMode(settings.ChannelMode);

                // The church's working language, so staff keep writing in it.
                string lcid = VisitorWelcomeCopy.LanguageCode(CultureInfo.CurrentUICulture.Name);
                // SaveAll and ResetStep compute this same code, so steps are read and written
                // under one language code as long as the UI culture does not change.
                _templates.Clear();
                _templates.AddRange(PrineZoDatabase.Instance.ReadVisitorWelcomeSteps(lcid));
                _steps.Items.Clear();
                foreach (VisitorWelcomeTemplate step in _templates)
                {
                    // Any channel other than "sms" is labelled as email; for example, an "sms"
                    // step numbered 2 is listed as the text word followed by " 2".
                    string channel = step.Channel == "sms" ? Strings.Get("VisitorWelcome_TextWord") : Strings.Get("VisitorWelcome_EmailWord");
                    _steps.Items.Add(channel + " " + step.StepNumber);
                }
                // This selection does not fill the fields, because _filling is still true; the
                // ShowStep call after the finally block does that.
                if (_steps.Items.Count > 0) _steps.SelectedIndex = 0;

                _recipientRows.Clear();
                _recipientRows.AddRange(PrineZoDatabase.Instance.ListVisitorFollowUpRecipients());
                ShowRecipients();

                ShowEnrolled();
                ShowLog();
            }
            finally
            {
                _filling = false;
            }
            // Runs after _filling is cleared. Since _shownIndex is still -1, nothing is stored
            // back before the first step is shown.
            ShowStep();
        }

        /// <summary>Shows the chosen step, and remembers the step the user left.</summary>
        private void ShowStep()
        {
            if (_filling) return;
            int index = _steps.SelectedIndex;
            // With no selection, or an index past the end of the list, the fields are left as they
            // are.
            if (index < 0 || index >= _templates.Count) return;

            // Keep what the user typed on the step they were editing.
            if (_shownIndex >= 0 && _shownIndex != index && _shownIndex < _templates.Count) RememberAt(_shownIndex);

            _filling = true;
            try
            {
                VisitorWelcomeTemplate step = _templates[index];
                VisitorWelcomeStepTiming timing = step.Timing;
                _stepOn.Checked = timing.Enabled;
                // For example, a stored DelayDays of 120 is shown as 90, and saving afterwards
                // writes 90.
                _days.Value = Math.Clamp(timing.DelayDays, 0, 90);
                _hours.Value = Math.Clamp(timing.DelayHours, 0, 23);
                // Any anchor other than "Previous", compared without regard to case and including
                // null, maps to the after-visit choice.
                _anchor.SelectedIndex = string.Equals(timing.Anchor, "Previous", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
                _useClock.Checked = timing.HasSendTime;
                _clock.Enabled = timing.HasSendTime;
                // For example, SendHour 9 and SendMinute 30 give today at 09:30. Without a send
                // time, the clock keeps its previous value.
                if (timing.HasSendTime) _clock.Value = DateTime.Today.AddHours(timing.SendHour).AddMinutes(timing.SendMinute);
                _subject.Text = step.Subject;
                // The body is normalized by ScreenLines.Normalize before it reaches the box, and
                // RememberAt stores the box text, so a saved body is the normalized form.
                _body.Text = ScreenLines.Normalize(step.Body);
                // The subject is disabled for sms steps, but RememberAt still copies its text
                // back.
                _subject.Enabled = step.Channel != "sms";
            }
            finally
            {
                _filling = false;
            }
            // This is set only after the fields are filled, so the next switch knows which
            // template the fields belong to.
            _shownIndex = index;
            RefreshCounter();
        }

        /// <summary>Writes the visible step's fields back into the working copy.</summary>
        private void RememberStep()
        {
            // Falls back to the current selection when no step has been shown yet.
            int index = _shownIndex >= 0 ? _shownIndex : _steps.SelectedIndex;
            RememberAt(index);
        }

        /// <summary>Writes one step's fields back into its working copy.</summary>
        private void RememberAt(int index)
        {
            // The anchor combo has no selection until ShowStep has run once, so this guard keeps
            // empty startup fields from being written into a template.
            if (index < 0 || index >= _templates.Count || _anchor.SelectedIndex < 0) return;
            VisitorWelcomeTemplate step = _templates[index];
            step.Subject = _subject.Text;
            step.Body = _body.Text;
            // A new timing object replaces the old one and keeps the step number. The clock's hour
            // and minute are stored even when the send-time box is unticked.
            step.Timing = new VisitorWelcomeStepTiming(
                step.StepNumber,
                _stepOn.Checked,
                (int)_days.Value,
                (int)_hours.Value,
                _anchor.SelectedIndex == 1 ? "Previous" : "Visit",
                _useClock.Checked,
                _clock.Value.Hour,
                _clock.Value.Minute);
        }

        /// <summary>Saves the settings, every step, and the copy the user could see.</summary>
        private void SaveAll()
        {
            // The visible step is stored first; without it, changes to the step on screen would be
            // lost.
            RememberStep();
            // If no channel choice is selected, "Both" is saved.
            string mode = _channel.SelectedItem is ModeChoice choice ? choice.Mode : "Both";
            // Text settings are trimmed before saving.
            PrineZoDatabase.Instance.SaveVisitorWelcomeSettings(new VisitorWelcomeSettings
            {
                EmailEnabled = _emailOn.Checked,
                SmsEnabled = _textOn.Checked,
                ChannelMode = mode,
                ServiceTimes = _serviceTimes.Text.Trim(),
                StaffName = _staffName.Text.Trim(),
                PostalAddress = _postal.Text.Trim(),
                UnsubscribeNote = _unsubscribe.Text.Trim(),
                RepeatFollowUp = _repeatFollowUp.Checked
            });

            string lcid = VisitorWelcomeCopy.LanguageCode(CultureInfo.CurrentUICulture.Name);
            // Every template is written, changed or not, under the current language code.
            foreach (VisitorWelcomeTemplate step in _templates) PrineZoDatabase.Instance.SaveVisitorWelcomeStep(step, lcid);
            PrineZoDatabase.Instance.SaveVisitorFollowUpRecipients(_recipientRows);

            PrineZoMain.Instance.PromptForResponse(Strings.Get("VisitorWelcome_SavedTitle"), Strings.Get("VisitorWelcome_SavedBody"), "OK", false, "", "", false, "", false);
        }

        /// <summary>Puts the stock wording back, after asking first.</summary>
        private void ResetStep()
        {
            // Does nothing when no step is selected, and asks for confirmation before discarding
            // anything.
            if (_steps.SelectedIndex < 0) return;
            DialogResult answer = OwnedDialog.ShowMessage(this, Strings.Get("VisitorWelcome_ResetConfirm"), Strings.Get("VisitorWelcome_Reset"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (answer != DialogResult.Yes) return;

            VisitorWelcomeTemplate current = _templates[_steps.SelectedIndex];
            string lcid = VisitorWelcomeCopy.LanguageCode(CultureInfo.CurrentUICulture.Name);
            // The database returns the stock wording for the same channel and step number, and
            // that replaces the working copy.
            VisitorWelcomeTemplate refreshed = PrineZoDatabase.Instance.ResetVisitorWelcomeStep(current.Channel, current.StepNumber, lcid);
            _templates[_steps.SelectedIndex] = refreshed;
            // Setting _shownIndex to the selected index makes ShowStep skip RememberAt, so the
            // text typed before the reset is not written over the refreshed template.
            _shownIndex = _steps.SelectedIndex;
            ShowStep();
        }

        /// <summary>Shows one step with fields in their place — nothing is sent.</summary>
        private void Preview()
        {
            // The visible fields are stored first, so the preview includes unsaved typing.
            RememberStep();
            if (_steps.SelectedIndex < 0) return;
            VisitorWelcomeTemplate step = _templates[_steps.SelectedIndex];
            VisitorWelcomeSettings settings = CurrentSettings();
            // Sample values come from the settings boxes as they stand, plus the church's display
            // name and preferred website.
            VisitorWelcomeFields fields = VisitorWelcomeMerge.Sample(settings, ChurchTenantService.Instance.DisplayName, ChurchTenantService.Instance.PreferredWebsiteUrl);

            string text = VisitorWelcomeMerge.Apply(step.Body, fields);
            // Email steps show the merged subject, a blank line, the body, a blank line and the
            // footer; sms steps show the merged body only.
            if (step.Channel != "sms") text = VisitorWelcomeMerge.Apply(step.Subject, fields) + "\n\n" + text + "\n\n" + VisitorWelcomeCopy.EmailFooter(settings, fields.ChurchName);

            OwnedDialog.ShowMessage(this, text, Strings.Get("VisitorWelcome_Preview"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>Sends the step to the signed-in staff member, marked as a test.</summary>
        private async Task SendTestAsync()
        {
            RememberStep();
            if (_steps.SelectedIndex < 0) return;
            // The signed-in person is looked up, using id 0 when there is no current user.
            PeopleDatabase.Person me = PeopleDatabase.Instance.GetPersonById(UserContext.Current?.PersonId ?? 0, false);
            VisitorWelcomeTemplate step = _templates[_steps.SelectedIndex];
            VisitorWelcomeFields fields = VisitorWelcomeMerge.Sample(CurrentSettings(), ChurchTenantService.Instance.DisplayName, ChurchTenantService.Instance.PreferredWebsiteUrl);
            // The test goes to the signed-in person's email and cell phone, and the outcome
            // decides the dialog's text and icon.
            VisitorWelcomeSendOutcome outcome = await VisitorWelcomeService.SendTestAsync(step, fields, me.Email, me.CellPhone);
            string message = outcome.Accepted ? Strings.Get("VisitorWelcome_TestSent") : outcome.Detail;
            OwnedDialog.ShowMessage(this, message, Strings.Get("VisitorWelcome_SendTest"), MessageBoxButtons.OK, outcome.Accepted ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            // The log is reloaded so a row written by the test send appears.
            ShowLog();
        }

        /// <summary>Lists everyone enrolled in the series.</summary>
        private void ShowEnrolled()
        {
            _enrolled.Items.Clear();
            foreach (VisitorWelcomeEnrollment item in PrineZoDatabase.Instance.ListVisitorWelcomeEnrollments())
            {
                // The person's name is shown, or ContactKey when the name is blank.
                ListViewItem row = new ListViewItem(string.IsNullOrWhiteSpace(item.DisplayName) ? item.ContactKey : item.DisplayName);
                row.SubItems.Add(item.Channel);
                row.SubItems.Add(item.Status);
                row.SubItems.Add(item.NextStep.ToString(CultureInfo.CurrentCulture));
                // "g" is the culture's short date and time. The cell is empty when no next send is
                // set.
                row.SubItems.Add(item.NextSendAt.HasValue ? item.NextSendAt.Value.ToString("g") : string.Empty);
                // The Tag holds the enrollment object itself, so SetStatus and Reschedule change
                // it directly.
                row.Tag = item;
                _enrolled.Items.Add(row);
            }
        }

        /// <summary>
        /// Stores a status on the selected enrollment, writes it at once, and reloads the list.
        /// </summary>
        private void SetStatus(string status)
        {
            if (_enrolled.SelectedItems.Count == 0 || _enrolled.SelectedItems[0].Tag is not VisitorWelcomeEnrollment item) return;
            item.Status = status;
            // Removing clears the next send time, and pausing keeps it. Any other status sets it
            // to now only when it is empty; for example, resuming a person with no next time
            // schedules them for the current moment.
            if (status == "removed" || status == "paused") { if (status == "removed") item.NextSendAt = null; }
            else if (!item.NextSendAt.HasValue) item.NextSendAt = DateTime.Now;
            PrineZoDatabase.Instance.UpdateVisitorWelcomeEnrollment(item);
            // Reloading rebuilds the rows from the database, which clears the selection.
            ShowEnrolled();
        }

        /// <summary>Sets the next step's time for the selected person.</summary>
        private void Reschedule()
        {
            if (_enrolled.SelectedItems.Count == 0 || _enrolled.SelectedItems[0].Tag is not VisitorWelcomeEnrollment item) return;
            // Removed or completed enrollments are left alone. Anything else, including a paused
            // one, becomes active with the picked time.
            if (item.Status == "removed" || item.Status == "completed") return;
            item.Status = "active";
            item.NextSendAt = _reschedule.Value;
            PrineZoDatabase.Instance.UpdateVisitorWelcomeEnrollment(item);
            ShowEnrolled();
        }

        /// <summary>
        /// Rebuilds the log list from the database; each row's Tag keeps its send record for
        /// ShowLogBody.
        /// </summary>
        private void ShowLog()
        {
            _log.Items.Clear();
            foreach (VisitorWelcomeSendRow row in PrineZoDatabase.Instance.ListVisitorWelcomeSends(0))
            {
                ListViewItem line = new ListViewItem(row.SentAt.ToString("g"));
                line.SubItems.Add(row.DisplayName);
                line.SubItems.Add(row.Channel);
                line.SubItems.Add(row.StepNumber.ToString(CultureInfo.CurrentCulture));
                line.SubItems.Add(row.Status);
                line.SubItems.Add(row.RenderedSubject);
                line.Tag = row;
                _log.Items.Add(line);
            }
        }

        private void ShowLogBody()
        {
            // Shows the rendered body of the selected send, or clears the box when nothing is
            // selected.
            _logBody.Text = _log.SelectedItems.Count > 0 && _log.SelectedItems[0].Tag is VisitorWelcomeSendRow row ? row.RenderedBody : string.Empty;
        }

        /// <summary>
        /// Rebuilds the list from _recipientRows rather than the database, so it shows unsaved adds
        /// and removes.
        /// </summary>
        private void ShowRecipients()
        {
            _recipients.Items.Clear();
            foreach (VisitorFollowUpRecipient recipient in _recipientRows)
            {
                ListViewItem row = new ListViewItem(recipient.DisplayName);
                row.SubItems.Add(recipient.Email);
                // The pastor column shows the yes word or stays blank.
                row.SubItems.Add(recipient.IsPastor ? Strings.Get("VisitorWelcome_Yes") : string.Empty);
                row.Tag = recipient;
                _recipients.Items.Add(row);
            }
        }

        private void AddRecipient()
        {
            // An email address is required and the name is optional. A duplicate address is added
            // as a separate row.
            if (string.IsNullOrWhiteSpace(_recipientEmail.Text)) return;
            _recipientRows.Add(new VisitorFollowUpRecipient { DisplayName = _recipientName.Text.Trim(), Email = _recipientEmail.Text.Trim(), IsPastor = _recipientPastor.Checked });
            _recipientName.Clear();
            _recipientEmail.Clear();
            _recipientPastor.Checked = false;
            ShowRecipients();
        }

        private void RemoveRecipient()
        {
            if (_recipients.SelectedItems.Count == 0 || _recipients.SelectedItems[0].Tag is not VisitorFollowUpRecipient recipient) return;
            // Removes the object held in the selected row's Tag from the working list. Nothing is
            // written until SaveAll.
            _recipientRows.Remove(recipient);
            ShowRecipients();
        }

        /// <summary>Shows a text step's segment count under the message box.</summary>
        private void RefreshCounter()
        {
            // Email steps, or no selection at all, leave the counter label blank.
            if (_steps.SelectedIndex < 0 || _templates[_steps.SelectedIndex].Channel != "sms")
            {
                _counter.Text = string.Empty;
                return;
            }
            // The caption comes from SmsSegmentCounter, applied to the current body text.
            _counter.Text = SmsSegmentCounter.Count(_body.Text).Caption;
        }

        /// <summary>The settings boxes as they stand now, for a preview.</summary>
        private VisitorWelcomeSettings CurrentSettings()
        {
            // Only the four text values are filled in; the toggles and channel mode keep their
            // default values in this object.
            return new VisitorWelcomeSettings { ServiceTimes = _serviceTimes.Text.Trim(), StaffName = _staffName.Text.Trim(), PostalAddress = _postal.Text.Trim(), UnsubscribeNote = _unsubscribe.Text.Trim() };
        }

        private void SelectMode(string mode)
        {
            // Mode names are matched without regard to case. No match, including null, selects
            // index 0, "Both".
            for (int i = 0; i < _channel.Items.Count; i++)
            {
                if (_channel.Items[i] is ModeChoice choice && string.Equals(choice.Mode, mode, StringComparison.OrdinalIgnoreCase))
                {
                    _channel.SelectedIndex = i;
                    return;
                }
            }
            _channel.SelectedIndex = 0;
        }

        #endregion

        #region UI Helpers

        /// <summary>A caption above its box.</summary>
        private static void AddLabeled(Control parent, string caption, TextBox box, int x, int y, int width)
        {
            // The caption is 22 pixels tall, and the box goes 24 pixels below it with the same x
            // and width, at 28 pixels tall.
            parent.Controls.Add(new Label { Text = caption, Bounds = new Rectangle(x, y, width, 22) });
            box.Bounds = new Rectangle(x, y + 24, width, 28);
            parent.Controls.Add(box);
        }

        /// <summary>A pill button on its surface.</summary>
        private static RockPillButton MakeButton(string name, string text, string toolTipKey, EventHandler click)
        {
            // Every button built here gets the same light pill style; the save button is switched
            // to IsPrimary afterwards.
            RockPillButton button = new RockPillButton
            {
                Name = name,
                Text = text,
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 11f)
            };
            // The tooltip is registered under its key and the click handler attached before the
            // button is returned to its caller.
            LorleVelToolTips.Set(button, toolTipKey, false);
            button.Click += click;
            return button;
        }

        #endregion

        /// <summary>A channel-mode choice, so the combo box keeps the mode apart from its words.</summary>
        private sealed class ModeChoice
        {
            public ModeChoice(string mode, string caption)
            {
                Mode = mode;
                Caption = caption;
            }

            public string Mode { get; }
            public string Caption { get; }
            /// <summary>
            /// The combo box shows an item's ToString, so only the caption appears, while Mode
            /// stays available to SaveAll and SelectMode.
            /// </summary>
            public override string ToString() => Caption;
        }
    }
}
