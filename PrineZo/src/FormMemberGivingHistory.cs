/*
 * Runs a member's self-service giving screen: one panel signs the member in, and a second shows
 * their gifts for a year or a custom date range, with fund totals and buttons to print, save or
 * email a PDF statement. Enter signs in, then LoadMine finds the viewer's person and household and
 * fills the id lists and lookups. Reload, the PDF builders and the email path all read those
 * lookups. Sample mode fills the same fields with fixed data and skips the databases and the mail
 * service. In kiosk mode a one-second timer applies an idle policy that warns the member and then
 * signs them out.
 */
namespace PrineZo
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using PrineZo.UI;

    /// <summary>
    /// Lets a signed-in member read their own giving statement and post it direct to their
    /// inbox. Self view only: a member never picks whose history opens here.
    /// </summary>
    public sealed class FormMemberGivingHistory : Form
    {
        /// <summary>Bounds of the close button.</summary>
        public static readonly Rectangle CloseBounds = new Rectangle(764, 12, 200, 48);
        /// <summary>Bounds of the help button.</summary>
        public static readonly Rectangle HelpBounds = new Rectangle(632, 12, 120, 48);
        /// <summary>
        /// When true, no database or mail call is made: Reload and StatementsForYear use
        /// SampleGifts, Letterhead returns a fixed header, and Enter, TextCode and
        /// EmailStatementAsync short-circuit.
        /// </summary>
        private readonly bool _sample;
        /// <summary>
        /// _signIn and _history both fill the same client area; Enter, ShowSampleHistory and
        /// SignOut swap their visibility so only one is shown at a time.
        /// </summary>
        private readonly Panel _signIn;
        private readonly Panel _history;
        private readonly TextBox _user;
        private readonly TextBox _password;
        private readonly TextBox _code;
        private readonly Label _signInMessage;
        /// <summary>
        /// Stands in for the statement controls when ShowOff runs; while it is visible, Reload
        /// returns without querying.
        /// </summary>
        private readonly Label _off;
        private readonly NumericUpDown _year;
        private readonly RockToggle _custom;
        private readonly DateTimePicker _from;
        private readonly DateTimePicker _to;
        private readonly Label _householdNote;
        private readonly Label _statementNote;
        private readonly ListView _lines;
        private readonly Label _totals;
        private readonly RockPillButton _print;
        private readonly RockPillButton _save;
        private readonly RockPillButton _email;
        private readonly RockPillButton _signOut;
        /// <summary>
        /// Fires once a second into IdleTick. It starts only after a kiosk-mode sign-in, and
        /// SignOut and FormClosed stop it.
        /// </summary>
        private readonly Timer _idle = new Timer { Interval = 1000 };
        /// <summary>
        /// Non-null only between a successful Enter and SignOut; IdleTick treats null as signed out
        /// and reads the role from it.
        /// </summary>
        private WebsiteKioskSignIn _session;
        /// <summary>
        /// UTC time of the last activity, moved forward by the mouse and key handlers and by a
        /// confirmed still-there prompt.
        /// </summary>
        private DateTime _last = DateTime.UtcNow;
        /// <summary>
        /// True while the still-there prompt is open, so ticks that arrive meanwhile return early
        /// instead of opening a second prompt.
        /// </summary>
        private bool _warning;
        /// <summary>
        /// Makes Reload return early while ShowSampleHistory sets the year and toggle, so their
        /// change events do not each start a reload.
        /// </summary>
        private bool _loading;
        private int _viewerId;
        private int _familyId;
        private string _viewerName = string.Empty;
        private string _viewerEmail = string.Empty;
        /// <summary>
        /// Person ids whose gifts may be read, as returned by MemberGivingHistory.VisiblePersonIds.
        /// Every gift and check-image query passes this list, and more than one entry turns on the
        /// household note and the Giver column.
        /// </summary>
        private List<int> _allowed = new List<int>();
        /// <summary>
        /// _names, _people and _families are keyed by id. LoadMine fills them from the viewer and
        /// the viewer's family, and they are passed to the history and statement builders.
        /// </summary>
        private Dictionary<int, string> _names = new Dictionary<int, string>();
        private Dictionary<int, PeopleDatabase.Person> _people = new Dictionary<int, PeopleDatabase.Person>();
        private Dictionary<int, FamilyDatabase.Family> _families = new Dictionary<int, FamilyDatabase.Family>();

        /// <summary>Opens the member statement, or a rendered sample used by the screenshot tour.</summary>
        public FormMemberGivingHistory(bool sample = false)
        {
            LorleVelToolTips.Attach(this);
            this._sample = sample;
            this.Text = Strings.Get("MemberGiving_Title");
            this.Name = "FormMemberGivingHistory";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(980, 700);
            this.BackColor = RockTheme.Page;
            this.Font = new Font("Segoe UI", 12F);

            RockHeaderBar header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64, Name = "RockHeaderBar" };
            header.Controls.Add(new Label
            {
                Name = "LabelBrand", AutoSize = false, Location = new Point(20, 14), Size = new Size(220, 36),
                ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header, Font = new Font("Segoe UI Semibold", 16F),
                Text = Strings.Get("Newsletter_Brand"),
            });
            header.Controls.Add(new Label
            {
                Name = "LabelPageTitle", AutoSize = false, Location = new Point(250, 14), Size = new Size(700, 36),
                ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header, Font = new Font("Segoe UI Semibold", 16F),
                TextAlign = ContentAlignment.MiddleCenter, Text = Strings.Get("MemberGiving_Title"),
            });

            // Sign-in: the member's own People app login.
            this._signIn = new Panel { Name = "PanelSignIn", Dock = DockStyle.Fill, BackColor = RockTheme.Page };
            // Field stacks a caption over a box. Tops of 16, 100 and 184 give each pair 84 pixels:
            // a 28-pixel caption, a 36-pixel box and a 20-pixel gap.
            this._user = Field(this._signIn, "TextBoxUser", Strings.Get("Newsletter_UserName"), 16);
            this._password = Field(this._signIn, "TextBoxPassword", Strings.Get("Newsletter_Password"), 100);
            this._password.UseSystemPasswordChar = true;
            this._code = Field(this._signIn, "TextBoxCode", Strings.Get("Login_LabelCode_Text"), 184);
            this._signInMessage = new Label
            {
                Name = "LabelSignInMessage", AutoSize = false, Location = new Point(40, 268), Size = new Size(880, 48),
                ForeColor = RockTheme.Danger,
            };
            this._signIn.Controls.Add(this._signInMessage);
            RockPillButton enter = ActionButton("ButtonSignIn", Strings.Get("Newsletter_SignIn"), 40, 328, 250, "MemberGivingHistory_ButtonSignIn_ToolTip");
            // Enter here is the private sign-in method declared below, not Control.Enter, which it
            // hides.
            enter.Click += (_, __) => this.Enter();
            this._signIn.Controls.Add(enter);
            RockPillButton textCode = ActionButton("ButtonTextCode", Strings.Get("Login_ButtonTextCode_Text"), 306, 328, 300, "MemberGivingHistory_ButtonTextCode_ToolTip");
            textCode.Click += (_, __) => this.TextCode();
            // The text-code button is hidden when the policy says no, and also when asking the
            // policy throws, because TextCodesAvailable turns any exception into false.
            textCode.Visible = TextCodesAvailable();
            this._signIn.Controls.Add(textCode);

            // The statement.
            this._history = new Panel { Name = "PanelHistory", Dock = DockStyle.Fill, BackColor = RockTheme.Page, Visible = false };
            this._off = new Label
            {
                Name = "LabelOff", AutoSize = false, Location = new Point(24, 24), Size = new Size(920, 120),
                Font = new Font("Segoe UI", 16F), ForeColor = RockTheme.Label, Text = Strings.Get("MemberGiving_Off"), Visible = false,
            };
            this._history.Controls.Add(this._off);

            this._history.Controls.Add(new Label
            {
                Name = "LabelYear", AutoSize = false, Location = new Point(24, 12), Size = new Size(70, 36),
                TextAlign = ContentAlignment.MiddleLeft, Text = Strings.Get("MemberGiving_Year"),
            });
            // Value is set in the initializer, before the ValueChanged handler is attached, so
            // building the form does not start a Reload.
            this._year = new NumericUpDown
            {
                Name = "NumericYear", Font = new Font("Segoe UI", 14F), Location = new Point(100, 8), Size = new Size(120, 36),
                Minimum = 2000, Maximum = 2100, Value = GivingStatementBuilder.DefaultYear(DateTime.Today),
            };
            LorleVelToolTips.Set(this._year, "MemberGivingHistory_NumericYear_ToolTip");
            this._year.ValueChanged += (_, __) => this.Reload();
            this._history.Controls.Add(this._year);

            this._custom = new RockToggle { Name = "ToggleCustomDates", Text = Strings.Get("MemberGiving_CustomDates"), Font = new Font("Segoe UI Semibold", 14F), Location = new Point(240, 4), Size = new Size(700, 48) };
            LorleVelToolTips.Set(this._custom, "MemberGivingHistory_ToggleCustomDates_ToolTip");
            // The lambda reads _from and _to, which are assigned a few lines below; nothing
            // changes Checked before then.
            this._custom.CheckedChanged += (_, __) =>
            {
                this._from.Visible = this._custom.Checked;
                this._to.Visible = this._custom.Checked;
                this.Reload();
            };
            this._history.Controls.Add(this._custom);
            this._from = new DateTimePicker { Name = "DateFrom", Font = new Font("Segoe UI", 12F), Location = new Point(24, 60), Size = new Size(220, 36), Format = DateTimePickerFormat.Short, Visible = false };
            this._to = new DateTimePicker { Name = "DateTo", Font = new Font("Segoe UI", 12F), Location = new Point(260, 60), Size = new Size(220, 36), Format = DateTimePickerFormat.Short, Visible = false };
            this._from.ValueChanged += (_, __) => this.Reload();
            this._to.ValueChanged += (_, __) => this.Reload();
            this._history.Controls.Add(this._from);
            this._history.Controls.Add(this._to);

            this._householdNote = new Label { Name = "LabelHousehold", AutoSize = false, Location = new Point(24, 104), Size = new Size(920, 28), Text = Strings.Get("MemberGiving_HouseholdNote") };
            this._statementNote = new Label { Name = "LabelStatementNote", AutoSize = false, Location = new Point(24, 132), Size = new Size(920, 40), Text = Strings.Get("MemberGiving_StatementNote") };
            this._history.Controls.Add(this._householdNote);
            this._history.Controls.Add(this._statementNote);

            // Columns are added in the order Reload fills the sub-items: date, fund, amount,
            // method, giver.
            this._lines = new ListView
            {
                Name = "ListHistory", Location = new Point(24, 176), Size = new Size(920, 240), View = View.Details,
                FullRowSelect = true, GridLines = true, HeaderStyle = ColumnHeaderStyle.Nonclickable,
            };
            LorleVelToolTips.Set(this._lines, "MemberGivingHistory_ListHistory_ToolTip");
            this._lines.Columns.Add(Strings.Get("MemberGiving_Date"), 140);
            this._lines.Columns.Add(Strings.Get("MemberGiving_Fund"), 180);
            this._lines.Columns.Add(Strings.Get("MemberGiving_Amount"), 120);
            this._lines.Columns.Add(Strings.Get("MemberGiving_Method"), 220);
            this._lines.Columns.Add(Strings.Get("MemberGiving_Giver"), 220);
            this._history.Controls.Add(this._lines);
            this._totals = new Label { Name = "LabelTotals", AutoSize = false, Location = new Point(24, 424), Size = new Size(920, 72), Text = Strings.Get("MemberGiving_Empty") };
            this._history.Controls.Add(this._totals);

            this._print = ActionButton("ButtonPrint", Strings.Get("MemberGiving_ButtonPrint"), 24, 504, 210, "MemberGivingHistory_ButtonPrint_ToolTip");
            this._print.Size = new Size(210, 48);
            this._print.Click += (_, __) => this.PrintStatement();
            this._save = ActionButton("ButtonSave", Strings.Get("MemberGiving_ButtonSave"), 246, 504, 170, "MemberGivingHistory_ButtonSave_ToolTip");
            this._save.Size = new Size(170, 48);
            this._save.Click += (_, __) => this.SaveStatement();
            this._email = ActionButton("ButtonEmail", Strings.Get("MemberGiving_ButtonEmail"), 428, 504, 280, "MemberGivingHistory_ButtonEmail_ToolTip");
            this._email.Size = new Size(280, 48);
            // The async handler keeps the window responsive while the mail is sent; the result
            // message appears once the await completes.
            this._email.Click += async (_, __) => await this.EmailStatementAsync();
            this._signOut = ActionButton("ButtonSignOut", Strings.Get("Newsletter_SignOut"), 720, 504, 180, "MemberGivingHistory_ButtonSignOut_ToolTip");
            this._signOut.Size = new Size(180, 48);
            this._signOut.Click += (_, __) => this.SignOut();
            this._history.Controls.Add(this._print);
            this._history.Controls.Add(this._save);
            this._history.Controls.Add(this._email);
            this._history.Controls.Add(this._signOut);

            // Help and close sit together on the right, both pill-styled.
            RockBottomBar footer = new RockBottomBar { Name = "RockBottomBar", Dock = DockStyle.Bottom, Height = 72 };
            RockPillButton help = new RockPillButton
            {
                Name = "ButtonHelp", Text = Strings.Get("Vbs_ButtonHelp"), Bounds = HelpBounds, CenterText = true, IsDanger = true,
                Font = new Font("Segoe UI Semibold", 12F),
            };
            LorleVelToolTips.Set(help, "MemberGivingHistory_ButtonHelp_ToolTip");
            help.Click += (_, __) => HelpForms.FormGeneralHelp.Show(
                this, Strings.Get("MemberGiving_Title"), Strings.Get("MemberGiving_Help"), null, null, null);
            RockPillButton close = new RockPillButton
            {
                Name = "ButtonClose", Text = Strings.Get("Vbs_ButtonClose"), Bounds = CloseBounds, CenterText = true, IsLight = true,
                Font = new Font("Segoe UI Semibold", 12F),
            };
            LorleVelToolTips.Set(close, "MemberGivingHistory_ButtonClose_ToolTip");
            close.Click += (_, __) => this.Close();
            footer.Controls.Add(help);
            footer.Controls.Add(close);

            // Docking is laid out from the last-added control first, so adding the header and
            // footer last lets them take the top and bottom edges before the Fill panels.
            this.Controls.Add(this._history);
            this.Controls.Add(this._signIn);
            this.Controls.Add(footer);
            this.Controls.Add(header);

            // Typing and mouse use on any child control also count as activity.
            this.KeyPreview = true;
            // Handlers are hooked only onto controls that exist at this point; controls added
            // later are not watched.
            this.WatchActivity(this);

            foreach (Control box in new Control[] { this._user, this._password, this._code })
            {
                // Focusing any of the three login boxes raises the on-screen keyboard.
                box.Enter += (_, __) => KioskOnScreenKeyboard.ShowAppKeyboard(this);
            }

            this._idle.Tick += (_, __) => this.IdleTick();
            // Clearing the secret boxes on close keeps them empty even if the form object stays in
            // memory.
            this.FormClosed += (_, __) =>
            {
                this._idle.Stop();

                // A member's login never outlives the window.
                this._password.Text = string.Empty;
                this._code.Text = string.Empty;
            };

            // The sample renders at once, so the screenshot window opens straight on the
            // statement.
            if (sample)
            {
                this.ShowSampleHistory();
            }
        }

        /// <summary>Shows a rendered sample of the member statement for screenshots.</summary>
        public static void ShowSample(Form owner)
        {
            // Wraps a sample-mode instance, which never signs in or touches stored data.
            ScreenshotSampleWindow.Show(new FormMemberGivingHistory(sample: true), owner);
        }

        /// <summary>
        /// Signs in with all three fields, then loads the viewer; the history panel appears only
        /// when LoadMine returns true, which includes the case where member history is switched
        /// off.
        /// </summary>
        private void Enter()
        {
            if (this._sample)
            {
                this.ShowSampleHistory();
                return;
            }

            this._signInMessage.Text = string.Empty;
            WebsiteKioskSignIn result = new UsersDatabase().SignInForKiosk(this._user.Text, this._password.Text, this._code.Text);
            // The password and code are wiped right after the attempt, whether or not it succeeds,
            // so a failed try leaves no secret in the boxes.
            this._password.Text = string.Empty;
            this._code.Text = string.Empty;
            if (!result.Ok)
            {
                this._signInMessage.Text = result.Message;
                return;
            }

            this._session = result;
            // On failure the session is dropped, so the idle timer and the other actions see the
            // member as signed out.
            if (!this.LoadMine())
            {
                // Signed in but without a person record: nothing to show.
                this._session = null;
                // LoadMine sets its own message for a missing or unreadable person, but not when
                // the session has no person id; this fills that gap without overwriting a more
                // specific message.
                if (this._signInMessage.Text.Length == 0)
                {
                    this._signInMessage.Text = Strings.Get("MemberGiving_Missing");
                }
                return;
            }

            this._signIn.Visible = false;
            this._history.Visible = true;
            this._last = DateTime.UtcNow;
            // Outside kiosk mode the timer is never started, so there is no idle sign-out.
            if (Properties.Settings.Default.KioskMode)
            {
                this._idle.Start();
            }
        }

        /// <summary>
        /// Checks only the user name and password, then asks for a code to be texted. The password
        /// is left in place so the member can type the code and press sign in, which checks all
        /// three.
        /// </summary>
        private void TextCode()
        {
            if (this._sample)
            {
                return;
            }

            this._signInMessage.Text = string.Empty;
            WebsiteKioskSignIn result = new UsersDatabase().CheckPasswordForKiosk(this._user.Text, this._password.Text);
            if (!result.Ok)
            {
                this._signInMessage.Text = result.Message;
                return;
            }

            string message;
            // The send result is not tested; whatever message comes back, success or failure, is
            // shown.
            new SecondSignInDatabase().TrySendText(result.UserId, out message);
            this._signInMessage.Text = message;
        }

        private static bool TextCodesAvailable()
        {
            try
            {
                // Any exception while reading the policy or the readiness flag hides the button
                // instead of breaking the form.
                return Security.SecondSignInPolicy.ShowTextCodeButton(SecondSignInDatabase.TwilioReady, Security.SignInPlace.Kiosk);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false only when no usable person record exists for the session. It returns true
        /// both when the statement is ready and when the off notice is shown instead.
        /// </summary>
        private bool LoadMine()
        {
            if (this._session == null || this._session.PersonId <= 0)
            {
                return false;
            }

            PeopleDatabase.Person viewer;
            try
            {
                viewer = PeopleDatabase.Instance.GetPersonById(this._session.PersonId, true);
            }
            catch (Exception e)
            {
                // A read failure is logged, and the member sees the same missing-record message as
                // for an empty result.
                SimpleFileLogger.LogError("Member giving history could not read the signed-in person", e);
                this._signInMessage.Text = Strings.Get("MemberGiving_Missing");
                return false;
            }
            if (viewer.PersonId <= 0)
            {
                this._signInMessage.Text = Strings.Get("MemberGiving_Missing");
                return false;
            }

            bool on = MemberGivingHistory.Enabled(
                OfferingDatabase.Instance.GetMemberHistoryEnabled(),
                OfferingDatabase.Instance.MemberGivingIsOn());
            // Returning true here lets Enter still switch panels, so the member sees the off
            // notice rather than the sign-in form.
            if (!on)
            {
                this.ShowOff();
                return true;
            }

            this._viewerId = viewer.PersonId;
            this._familyId = viewer.FamilyId;
            // Trim removes the gap left when either name part is empty, so "Ann" + " " + ""
            // becomes "Ann".
            this._viewerName = (viewer.FirstName + " " + viewer.LastName).Trim();
            this._viewerEmail = viewer.Email ?? string.Empty;

            // Pairs of (person id, family id) for every household member, which VisiblePersonIds
            // uses to decide whose gifts the viewer may see.
            List<ValueTuple<int, int>> peopleInFamilies = new List<ValueTuple<int, int>>();
            this._people.Clear();
            this._names.Clear();
            this._families.Clear();
            // The viewer is always in the lookups, even with no family, so a single-person
            // statement still has a name and a record.
            this._people[viewer.PersonId] = viewer;
            this._names[viewer.PersonId] = this._viewerName;
            // Household members are loaded only for a positive family id. The family record itself
            // is kept only when the lookup returns a positive id.
            if (viewer.FamilyId > 0)
            {
                FamilyDatabase.Family family = FamilyDatabase.Instance.GetFamilyById(viewer.FamilyId);
                if (family.FamilyId > 0)
                {
                    this._families[family.FamilyId] = family;
                }

                foreach (PeopleDatabase.Person person in PeopleDatabase.Instance.GetPeopleByFamilyId(viewer.FamilyId))
                {
                    peopleInFamilies.Add(new ValueTuple<int, int>(person.PersonId, person.FamilyId));
                    this._people[person.PersonId] = person;
                    this._names[person.PersonId] = (person.FirstName + " " + person.LastName).Trim();
                }
            }

            this._allowed = MemberGivingHistory.VisiblePersonIds(viewer.PersonId, viewer.FamilyId, peopleInFamilies);
            // ShowList must come first: Reload returns early while the history panel is hidden
            // outside sample mode.
            this.ShowList();
            this.Reload();
            return true;
        }

        /// <summary>
        /// Fills the same fields LoadMine would, using fixed values: two people in one family, both
        /// allowed, so the household note and the Giver column show.
        /// </summary>
        private void ShowSampleHistory()
        {
            this._viewerId = 1;
            this._familyId = 7;
            this._viewerName = "Ada Brooks";
            this._viewerEmail = "ada@example.org";
            this._allowed = new List<int> { 1, 2 };
            this._names = new Dictionary<int, string> { [1] = "Ada Brooks", [2] = "Alex Rivera" };
            this._people = new Dictionary<int, PeopleDatabase.Person>
            {
                [1] = new PeopleDatabase.Person { PersonId = 1, FamilyId = 7, FirstName = "Ada", LastName = "Brooks", Email = "ada@example.org" },
                [2] = new PeopleDatabase.Person { PersonId = 2, FamilyId = 7, FirstName = "Alex", LastName = "Rivera", Email = "alex@example.org" },
            };
            this._families = new Dictionary<int, FamilyDatabase.Family>
            {
                [7] = new FamilyDatabase.Family { FamilyId = 7, Address = "18 Example Lane", City = "Sampletown", State = "GA", Zip = "00000" },
            };
            // Wrapping the two assignments in _loading stops their change events from reloading
            // before the lookups and panels are ready; one Reload runs at the end.
            this._loading = true;
            this._year.Value = 2025;
            this._custom.Checked = false;
            this._loading = false;
            this._signIn.Visible = false;
            this.ShowList();
            this.Reload();
        }

        /// <summary>
        /// Hides every statement control except sign-out, so a member who cannot view history can
        /// still leave.
        /// </summary>
        private void ShowOff()
        {
            this._off.Visible = true;
            this._year.Visible = false;
            this._custom.Visible = false;
            this._from.Visible = false;
            this._to.Visible = false;
            this._householdNote.Visible = false;
            this._statementNote.Visible = false;
            this._lines.Visible = false;
            this._totals.Visible = false;
            this._print.Visible = false;
            this._save.Visible = false;
            this._email.Visible = false;
        }

        private void ShowList()
        {
            this._off.Visible = false;
            this._year.Visible = true;
            this._custom.Visible = true;
            // The household note appears only when the viewer may see gifts from more than one
            // person.
            this._householdNote.Visible = this._allowed.Count > 1;
            this._statementNote.Visible = true;
            this._lines.Visible = true;
            this._totals.Visible = true;
            this._print.Visible = true;
            this._save.Visible = true;
            this._email.Visible = true;
            this._history.Visible = true;
        }

        /// <summary>
        /// Rebuilds the list and totals from the current range. It is skipped during sample setup,
        /// when the history panel is hidden outside sample mode, and when the off notice is
        /// showing.
        /// </summary>
        private void Reload()
        {
            if (this._loading || (!this._sample && !this._history.Visible) || this._off.Visible)
            {
                return;
            }

            (DateTime from, DateTime to, _) = this.CurrentRange();
            IReadOnlyList<OfferingDatabase.OfferingGift> gifts = this._sample
                ? SampleGifts()
                : OfferingDatabase.Instance.GetGiftsForPeople(this._allowed, from, to);
            (IReadOnlyList<MemberGivingLine> lines, IReadOnlyList<MemberGivingFundTotal> funds, decimal total) =
                MemberGivingHistory.History(gifts, this._allowed, this._names, from, to);

            this._lines.Items.Clear();
            foreach (MemberGivingLine line in lines)
            {
                // Dates use the current culture's short form and amounts its currency with two
                // decimals, so 40 shows as 40.00 in the local currency symbol.
                ListViewItem item = new ListViewItem(line.Date.ToString("d", CultureInfo.CurrentCulture));
                item.SubItems.Add(line.Fund);
                item.SubItems.Add(line.Amount.ToString("C2", CultureInfo.CurrentCulture));
                item.SubItems.Add(line.Method);
                // With only one allowed person every row would name the viewer, so the Giver cell
                // is left blank.
                item.SubItems.Add(this._allowed.Count > 1 ? line.Giver : string.Empty);
                this._lines.Items.Add(item);
            }

            // With no lines, the label shows the empty message and no fund breakdown.
            if (lines.Count == 0)
            {
                this._totals.Text = Strings.Get("MemberGiving_Empty");
                return;
            }

            // The text is a heading, then one "fund  amount" line per fund, then a total line. If
            // the three sample gifts all fall in the range, the funds show 100, 40 and 25 and the
            // total is 165.
            System.Text.StringBuilder totals = new System.Text.StringBuilder();
            totals.Append(Strings.Get("MemberGiving_FundTotals"));
            foreach (MemberGivingFundTotal fund in funds)
            {
                totals.AppendLine();
                totals.Append(fund.Fund);
                totals.Append("  ");
                totals.Append(fund.Amount.ToString("C2", CultureInfo.CurrentCulture));
            }

            totals.AppendLine();
            totals.Append(Strings.Get("MemberGiving_Total"));
            totals.Append("  ");
            totals.Append(total.ToString("C2", CultureInfo.CurrentCulture));
            this._totals.Text = totals.ToString();
        }

        /// <summary>
        /// Year is the value the statement paths use; From and To drive only the on-screen list.
        /// </summary>
        private (DateTime From, DateTime To, int Year) CurrentRange()
        {
            return MemberGivingHistory.Range((int)this._year.Value, this._custom.Checked, this._from.Value, this._to.Value);
        }

        /// <summary>
        /// Builds the PDF first; BuildPdf has already told the member when there is nothing to
        /// print or the build failed.
        /// </summary>
        private void PrintStatement()
        {
            byte[] pdf = this.BuildPdf();
            if (pdf == null)
            {
                return;
            }

            try
            {
                // A printing failure is logged and shown with the same warning text that save
                // failures use.
                GivingStatementPrint.PrintPdf(this, pdf, this.StatementTitle());
            }
            catch (Exception e)
            {
                SimpleFileLogger.LogError("The giving statement could not be printed", e);
                OwnedDialog.ShowMessage(this, Strings.Get("MemberGiving_SaveFailed"), Strings.Get("MemberGiving_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Builds the PDF before asking for a path, so nothing is prompted for when there are no
        /// gifts.
        /// </summary>
        private void SaveStatement()
        {
            byte[] pdf = this.BuildPdf();
            if (pdf == null)
            {
                return;
            }

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = this.StatementTitle();
                dialog.Filter = "PDF files (*.pdf)|*.pdf";
                // For 2025 the suggested name is Giving-Statement-2025.pdf; the invariant culture
                // keeps the year in plain digits.
                dialog.FileName = "Giving-Statement-" + this.CurrentRange().Year.ToString(CultureInfo.InvariantCulture) + ".pdf";
                dialog.OverwritePrompt = true;
                // Cancelling the dialog returns without writing anything.
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }

                try
                {
                    File.WriteAllBytes(dialog.FileName, pdf);
                }
                catch (Exception e)
                {
                    SimpleFileLogger.LogError("The giving statement could not be saved", e);
                    OwnedDialog.ShowMessage(this, Strings.Get("MemberGiving_SaveFailed"), Strings.Get("MemberGiving_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Emails the statement only to the viewer's own address on file, never to a typed address.
        /// </summary>
        private async Task EmailStatementAsync()
        {
            if (this._sample)
            {
                return;
            }

            // A null result means no usable address, so nothing is built or sent.
            string address = MemberGivingHistory.SelfAddress(this._viewerEmail, string.Empty);
            if (address == null)
            {
                // No usable address on file: nothing is built or sent.
                OwnedDialog.ShowMessage(this, Strings.Get("MemberGiving_EmailMissing"), Strings.Get("MemberGiving_Title"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The statement covers the whole calendar year of CurrentRange().Year, even when
            // custom dates narrow the on-screen list.
            List<GivingStatement> statements = this.StatementsForYear();
            if (statements == null || statements.Count == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("MemberGiving_Empty"), Strings.Get("MemberGiving_Title"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            GivingLetterhead letterhead = this.Letterhead();
            byte[] pdf;
            try
            {
                pdf = GivingStatementReport.BuildStatements(letterhead, statements);
            }
            catch (Exception e)
            {
                SimpleFileLogger.LogError("The giving statement could not be emailed", e);
                OwnedDialog.ShowMessage(this, Strings.Get("MemberGiving_EmailFailed"), Strings.Get("MemberGiving_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // This object only supplies the subject and body text; the attachment was built from
            // the full statement list above.
            GivingStatement mine = new GivingStatement { Year = this.CurrentRange().Year, PersonId = this._viewerId, PersonName = this._viewerName, Email = address };
            string subject = GivingStatementBuilder.EmailSubject(letterhead, mine);
            string body = GivingStatementBuilder.EmailBody(letterhead, mine);
            List<string> attachmentNames = new List<string>();
            // One recipient, and the attachment is named the same way as a saved file, such as
            // Giving-Statement-2025.pdf.
            bool sent = await BrevoEmail.Instance.SendChurchNotificationAsync(
                subject, new List<string> { address }, body, false, false,
                "Giving-Statement-" + mine.Year.ToString(CultureInfo.InvariantCulture) + ".pdf",
                pdf, null, null, attachmentNames, null, null);
            // One message covers both outcomes, with an information icon on success and a warning
            // icon on failure.
            OwnedDialog.ShowMessage(this, sent ? Strings.Get("MemberGiving_EmailSent") : Strings.Get("MemberGiving_EmailFailed"), Strings.Get("MemberGiving_Title"), MessageBoxButtons.OK, sent ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Returns null after showing a message, either for no statements or for a build failure,
        /// so callers just stop.
        /// </summary>
        private byte[] BuildPdf()
        {
            List<GivingStatement> statements = this.StatementsForYear();
            if (statements == null || statements.Count == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("MemberGiving_Empty"), Strings.Get("MemberGiving_Title"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            try
            {
                return GivingStatementReport.BuildStatements(this.Letterhead(), statements);
            }
            catch (Exception e)
            {
                SimpleFileLogger.LogError("The giving statement could not be built", e);
                OwnedDialog.ShowMessage(this, Strings.Get("MemberGiving_SaveFailed"), Strings.Get("MemberGiving_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
        }

        /// <summary>
        /// Always spans 1 January to 31 December of the selected year; for 2025 that is 2025-01-01
        /// to 2025-12-31, regardless of the custom-date pickers.
        /// </summary>
        private List<GivingStatement> StatementsForYear()
        {
            int year = this.CurrentRange().Year;
            DateTime from = new DateTime(year, 1, 1);
            DateTime to = new DateTime(year, 12, 31);
            IReadOnlyList<OfferingDatabase.OfferingGift> gifts = this._sample
                ? SampleGifts()
                : OfferingDatabase.Instance.GetGiftsForPeople(this._allowed, from, to);
            // Sample mode passes an empty image map, so statements render without check images.
            IReadOnlyDictionary<int, byte[]> images = this._sample
                ? new Dictionary<int, byte[]>()
                : OfferingDatabase.Instance.GetCheckImagesForPeople(this._allowed, year);

            // The final flag is true except in sample mode.
            return GivingStatementBuilder.FromGifts(year, gifts, this._people, this._families, this._allowed, images, !this._sample);
        }

        /// <summary>
        /// Sample mode uses a fixed church header so screenshots need no stored settings.
        /// </summary>
        private GivingLetterhead Letterhead()
        {
            if (this._sample)
            {
                return new GivingLetterhead
                {
                    ChurchName = "Grace Community Church",
                    Lines = new string[] { "18 Example Lane", "Sampletown, GA 00000" },
                };
            }

            return GivingStatementBuilder.LoadLetterhead();
        }

        private string StatementTitle()
        {
            // The localized format string receives the statement year as its only argument.
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("MemberGiving_PrintTitle"), this.CurrentRange().Year);
        }

        /// <summary>
        /// Stops the timer, drops the session, and clears the login boxes, the allowed list, the
        /// email and the visible rows before showing the sign-in panel again.
        /// </summary>
        private void SignOut()
        {
            this._idle.Stop();
            this._session = null;
            this._password.Text = string.Empty;
            this._code.Text = string.Empty;
            this._user.Text = string.Empty;
            this._allowed = new List<int>();
            this._viewerEmail = string.Empty;
            this._lines.Items.Clear();
            this._history.Visible = false;
            this._signIn.Visible = true;
            this._signInMessage.Text = string.Empty;
        }

        /// <summary>
        /// Runs each second. Once idle time reaches the policy's timeout minus its warning, it asks
        /// whether the member is still there and signs out if not.
        /// </summary>
        private void IdleTick()
        {
            // Skipped while a prompt is open, when no one is signed in, or when kiosk mode has
            // been turned off since sign-in.
            if (this._warning || this._session == null || !Properties.Settings.Default.KioskMode)
            {
                return;
            }

            // Per-role timeouts come from the kiosk settings string, and layers are chosen for
            // this session's role and admin flag.
            Dictionary<string, int> timeouts = Security.IdleSignOutPolicy.ParseRoles(Properties.Settings.Default.KioskRoleTimeouts);
            IReadOnlyList<int> layers = Security.IdleSignOutPolicy.SecondsFor(timeouts, new[] { this._session.RoleName }, this._session.IsAdmin);
            Security.IdleDecision decision = Security.IdleSignOutPolicy.Decide(
                true,
                false,
                true,
                Security.IdleSignOutPolicy.IsStaffRole(this._session.RoleName, this._session.IsAdmin),
                layers,
                0,
                Properties.Settings.Default.KioskIdleWarningSeconds,
                0);
            // A None decision means no timeout applies to this session.
            if (decision.Kind == Security.IdleKind.None)
            {
                return;
            }

            // With a 300-second timeout and a 60-second warning, the prompt opens once idle time
            // reaches 240 seconds; before that, the tick returns here.
            int idleSeconds = (int)(DateTime.UtcNow - this._last).TotalSeconds;
            if (idleSeconds < decision.TimeoutSeconds - decision.WarningSeconds)
            {
                return;
            }

            this._warning = true;
            try
            {
                // If the member confirms, the idle clock restarts; otherwise they are signed out.
                if (FormStillThere.Ask(this, decision.WarningSeconds))
                {
                    this._last = DateTime.UtcNow;
                    return;
                }

                this.SignOut();
            }
            finally
            {
                // The flag is cleared even if the prompt or sign-out throws, so later ticks can
                // warn again.
                this._warning = false;
            }
        }

        /// <summary>Any typing or clicking keeps the member signed in.</summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Only moves inside the form's own client area reach here; WatchActivity covers the
            // child controls.
            this._last = DateTime.UtcNow;
            base.OnMouseMove(e);
        }

        /// <summary>Any typing or clicking keeps the member signed in.</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            this._last = DateTime.UtcNow;
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Recursively hooks mouse move and mouse down on every nested child, so moving or clicking
        /// anywhere resets the idle clock.
        /// </summary>
        private void WatchActivity(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                child.MouseMove += (_, __) => this._last = DateTime.UtcNow;
                child.MouseDown += (_, __) => this._last = DateTime.UtcNow;
                this.WatchActivity(child);
            }
        }

        /// <summary>
        /// Three fixed gifts from 2025, two from person 1 and one from person 2, matching the
        /// sample's allowed ids and year.
        /// </summary>
        private static List<OfferingDatabase.OfferingGift> SampleGifts()
        {
            return new List<OfferingDatabase.OfferingGift>
            {
                SampleGift(11, 1, new DateTime(2025, 11, 2), "Check", "General", 100m),
                SampleGift(12, 1, new DateTime(2025, 12, 6), "Stripe", "Missions", 40m),
                SampleGift(13, 2, new DateTime(2025, 10, 12), "Tithely", "Building", 25m),
            };
        }

        private static OfferingDatabase.OfferingGift SampleGift(int id, int personId, DateTime date, string type, string fund, decimal amount)
        {
            OfferingDatabase.OfferingGift gift = new OfferingDatabase.OfferingGift
            {
                GiftId = id,
                PersonId = personId,
                OfferingDate = date,
                GiftType = type,
                GiftSource = type,
                GiftStatus = "paid",
                Amount = amount,
                FundName = fund,
            };
            // Each sample gift carries one allocation for its full amount in its own fund, so
            // per-fund totals equal the gift amounts.
            gift.Allocations.Add(new OfferingDatabase.OfferingAllocation { GiftId = id, FundName = fund, Amount = amount });
            return gift;
        }

        /// <summary>
        /// Adds a caption label at the given top and a large-font box 28 pixels below it, both 880
        /// pixels wide, and returns the box.
        /// </summary>
        private static TextBox Field(Control parent, string name, string caption, int top)
        {
            parent.Controls.Add(new Label { AutoSize = false, Location = new Point(40, top), Size = new Size(880, 28), Text = caption });
            TextBox box = new TextBox { Name = name, Font = new Font("Segoe UI", 16F), Location = new Point(40, top + 28), Size = new Size(880, 36) };
            LorleVelToolTips.Set(box, "MemberGivingHistory_Box_ToolTip");
            parent.Controls.Add(box);
            return box;
        }

        /// <summary>
        /// Creates a centred-text pill button 48 pixels tall with a tooltip; callers add it to a
        /// parent and hook up Click.
        /// </summary>
        private static RockPillButton ActionButton(string name, string caption, int left, int top, int width, string toolTipKey)
        {
            RockPillButton button = new RockPillButton { Name = name, Text = caption, Font = new Font("Segoe UI Semibold", 12F), Location = new Point(left, top), Size = new Size(width, 48), CenterText = true };
            LorleVelToolTips.Set(button, toolTipKey);
            return button;
        }
    }
}
