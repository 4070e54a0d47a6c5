/*
 * Builds a form that collects service dates, a message and a set of team members, records an
 * availability request, and sends each chosen person the message with a personal answer link.
 * ButtonSend_Click checks the inputs in order and asks for confirmation. It then stores the
 * request, builds one link per returned token and hands everything to the notification sender.
 * ReloadRequests fills the drop-down of stored requests, and ShowAnswers lists the replies for the
 * selected one. ButtonAssign_Click passes the selected request to the database to assign the
 * people who said yes.
 */
namespace PrineZo.Forms;

public class FormTeamAvailability : Form
{
    // Ask which dates people are free, email and text the people you pick a link,
    // and read the answers that come back.

    private readonly int _teamId;
    /// <summary>
    /// True while a send is awaiting, so a second click on Send returns at once instead of creating
    /// a second request; it is cleared in the finally block.
    /// </summary>
    private bool _sending;

    private System.ComponentModel.IContainer? components = null;
    private UI.RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private Label LabelDates;
    private DateTimePicker DateService;
    private UI.RockPillButton ButtonAddDate;
    private UI.RockPillButton ButtonRemoveDate;
    private ListBox ListDates;
    private Label LabelPeople;
    private CheckedListBox ListPeople;
    private UI.RockToggle ToggleEmail;
    private UI.RockToggle ToggleText;
    private UI.RockToggle ToggleCall;
    private Label LabelMessage;
    private TextBox TextMessage;
    private Label LabelAnswers;
    private ComboBox ComboRequests;
    private ListView ListAnswers;
    private UI.RockBottomBar RockBottomBar;
    private UI.RockPillButton ButtonHelp;
    private UI.RockPillButton ButtonSend;
    private UI.RockPillButton ButtonAssign;
    private UI.RockPillButton ButtonClose;

    public FormTeamAvailability(int teamId) : base()
    {
        InitializeComponent();
        UI.LorleVelToolTips.Attach(this);
        _teamId = teamId;
        UI.RockMnemonic.Apply(this);
        // Assign is greyed out without edit rights, and ButtonAssign_Click checks again through
        // TeamsEditAccess.Block.
        if (!TeamsEditAccess.CanEdit())
        {
            ButtonAssign.Enabled = false;
        }

        ToggleEmail.Checked = true;
        ToggleText.Checked = true;

        DateTime thisWeek = DateTime.Today;
        // Days until the next Sunday, or zero when today is Sunday. For a Wednesday (3): (0 - 3 +
        // 7) % 7 = 4, so the picker starts on the coming Sunday.
        int back = ((int)DayOfWeek.Sunday - (int)thisWeek.DayOfWeek + 7) % 7;
        DateService.Value = thisWeek.AddDays(back);

        TeamsDatabase.TeamRecord team = TeamsDatabase.Instance.Team(teamId);
        // With no team record the title is only the base text, without the team name.
        string title = team == null ? Strings.TeamAvail_Form_Text : Strings.TeamAvail_Form_Text + " — " + team.Name;
        Text = title;
        LabelPageTitle.Text = title;

        // Every roster member starts checked, so by default the request goes to the whole team.
        foreach (TeamsDatabase.PersonChoice person in TeamsDatabase.Instance.Roster(teamId))
        {
            int i = ListPeople.Items.Add(person);
            ListPeople.SetItemChecked(i, true);
        }

        ListAnswers.Columns.Add(Strings.TeamAvail_ColName_Text, 220);
        ListAnswers.Columns.Add(Strings.TeamAvail_ColAnswer_Text, 140);
        ListAnswers.Columns.Add(Strings.TeamAvail_ColNote_Text, 280);

        // With 0, the fallback in ReloadRequests selects the first stored request, unless one
        // carries that id.
        ReloadRequests(0);
    }

    private void ButtonAddDate_Click(object? sender, EventArgs e)
    {
        DateTime date = DateService.Value.Date;
        // Dates are compared without time, so adding the same day twice leaves one entry.
        foreach (DateItem existing in ListDates.Items.OfType<DateItem>())
        {
            if (existing.Date == date) return;
        }
        ListDates.Items.Add(new DateItem(date));
    }

    private void ButtonRemoveDate_Click(object? sender, EventArgs e)
    {
        // With nothing selected, the index is -1 and the click does nothing.
        if (ListDates.SelectedIndex >= 0)
        {
            ListDates.Items.RemoveAt(ListDates.SelectedIndex);
        }
    }

    private async void ButtonSend_Click(object? sender, EventArgs e)
    {
        if (_sending) return;

        List<DateTime> dates = new List<DateTime>();
        foreach (object item in ListDates.Items)
        {
            if (item is DateItem d) dates.Add(d.Date);
        }
        // The checks run in this order and each one returns before anything is written to the
        // database.
        if (dates.Count == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.TeamAvail_NeedDate_Text, Strings.TeamAvail_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        List<int> person_ids = CheckedPeople();
        if (person_ids.Count == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.TeamMessage_NeedPeople_Text, Strings.TeamAvail_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        string body = TextMessage.Text.Trim();
        if (body.Length == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.TeamMessage_NeedMessage_Text, Strings.TeamAvail_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        if (!ToggleEmail.Checked && !ToggleText.Checked && !ToggleCall.Checked)
        {
            OwnedDialog.ShowMessage(this, Strings.TeamMessage_NeedChannel_Text, Strings.TeamAvail_Form_Text,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        if (OwnedDialog.ShowMessage(this, Strings.TeamAvail_Confirm_Text, Strings.TeamAvail_Form_Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        {
            return;
        }

        // Both are set before the first await, so clicks that arrive while sending cannot start a
        // second send.
        _sending = true;
        ButtonSend.Enabled = false;
        try
        {
            // One link per person, because each link carries that person's own
            // code that ties the answer back to them.
            int requestId = TeamsDatabase.Instance.CreateAvailability(_teamId, dates, body, person_ids, out Dictionary<int, string> tokens);
            // A non-positive id means the request was not stored. Returning here still runs the
            // finally block, which enables Send again.
            if (requestId <= 0)
            {
                OwnedDialog.ShowMessage(this, Strings.TeamSetup_Database_Text, Strings.TeamAvail_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // A missing site address becomes an empty string, so AnswerLink gets a string rather
            // than null.
            string site = ChurchTenantService.Instance.WordPressSiteUrl ?? string.Empty;
            Dictionary<int, string> links = new Dictionary<int, string>();
            bool missing_site = false;
            foreach (KeyValuePair<int, string> pair in tokens)
            {
                string link = TeamNotifyGroups.AnswerLink(site, pair.Value);
                // A person whose link comes back empty gets no entry in links and still receives
                // the message. One notice afterwards covers all of them.
                if (link.Length == 0) { missing_site = true; continue; }
                // Keyed by person id. Each entry holds a blank line, the answer prompt, a line
                // break and that person's link.
                links[pair.Key] = Environment.NewLine + Environment.NewLine + Strings.TeamAvail_AnswerHere_Text + Environment.NewLine + link;
            }
            if (missing_site)
            {
                OwnedDialog.ShowMessage(this, Strings.TeamAvail_NoSite_Text, Strings.TeamAvail_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            // The voice hint is added to the one message text used for every chosen channel. When
            // calls are on, email and text carry it too.
            string spoken = body;
            if (ToggleCall.Checked)
            {
                spoken += Environment.NewLine + Environment.NewLine + Strings.TeamAvail_VoiceHint_Text;
            }

            await FormNotifications.Instance.SendToPeopleAsync(person_ids, spoken, ToggleEmail.Checked, ToggleText.Checked,
                ToggleCall.Checked, links, false);
            // Reloads the drop-down with the new request selected, so its (still empty) answer
            // list is shown.
            ReloadRequests(requestId);
        }
        finally
        {
            _sending = false;
            // The form may have been closed during the await, so a disposed button is left alone.
            if (!IsDisposed) ButtonSend.Enabled = true;
        }
    }

    private void ButtonAssign_Click(object? sender, EventArgs e)
    {
        if (TeamsEditAccess.Block(this))
        {
            return;
        }

        if (ComboRequests.SelectedItem is not RequestItem request)
        {
            OwnedDialog.ShowMessage(this, Strings.TeamAvail_AssignNone_Text, Strings.TeamAvail_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        TeamsDatabase.AssignYesResult result = TeamsDatabase.Instance.AssignYes(request.Id);
        // Any result not listed here is shown as the database error message.
        string message = result switch
        {
            TeamsDatabase.AssignYesResult.Added => Strings.TeamAvail_AssignDone_Text,
            TeamsDatabase.AssignYesResult.Partial => Strings.Get("TeamAvail_AssignPartial_Text"),
            TeamsDatabase.AssignYesResult.Blocked => Strings.Get("TeamAvail_AssignBlocked_Text"),
            TeamsDatabase.AssignYesResult.UseTab => Strings.TeamAvail_AssignTab_Text,
            TeamsDatabase.AssignYesResult.None => Strings.TeamAvail_AssignNone_Text,
            _ => Strings.TeamSetup_Database_Text,
        };
        OwnedDialog.ShowMessage(this, message, Strings.TeamAvail_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    private void ComboRequests_SelectedIndexChanged(object? sender, EventArgs e)
    {
        ShowAnswers();
    }

    private void ButtonHelp_Click(object? sender, EventArgs e)
    {
        HelpForms.FormGeneralHelp.Show(this, Strings.Teams_HelpTopic, Strings.Teams_HelpBody, "Announcements", null, null);
    }

    private void ButtonClose_Click(object? sender, EventArgs e)
    {
        Close();
    }

    private List<int> CheckedPeople()
    {
        List<int> result = new List<int>();
        for (int i = 0; i < ListPeople.Items.Count; i++)
        {
            // Entries that are not PersonChoice, or whose PersonId is zero or below, are left out
            // even when checked.
            if (ListPeople.GetItemChecked(i) && ListPeople.Items[i] is TeamsDatabase.PersonChoice person && person.PersonId > 0)
            {
                result.Add(person.PersonId);
            }
        }
        return result;
    }

    private void ReloadRequests(int selectId)
    {
        // The handler is detached while the list is rebuilt, so selection changes made here do not
        // reload answers each time. ShowAnswers then runs once at the end.
        ComboRequests.SelectedIndexChanged -= ComboRequests_SelectedIndexChanged;
        ComboRequests.Items.Clear();
        foreach (TeamsDatabase.AvailabilityRequest request in TeamsDatabase.Instance.AvailabilityRequests(_teamId))
        {
            RequestItem item = new RequestItem(request.RequestId, TeamNotifyGroups.DateLabel(request.Dates));
            int i = ComboRequests.Items.Add(item);
            if (request.RequestId == selectId)
            {
                ComboRequests.SelectedIndex = i;
            }
        }
        // When selectId matches nothing, the first request is selected. An empty list stays
        // unselected.
        if (ComboRequests.SelectedIndex < 0 && ComboRequests.Items.Count > 0)
        {
            ComboRequests.SelectedIndex = 0;
        }
        ComboRequests.SelectedIndexChanged += ComboRequests_SelectedIndexChanged;
        ShowAnswers();
    }

    private void ShowAnswers()
    {
        // Cleared first, so with no request selected the answer list ends up empty.
        ListAnswers.Items.Clear();
        if (ComboRequests.SelectedItem is not RequestItem request)
        {
            return;
        }

        foreach (TeamsDatabase.AvailabilityAnswer answer in TeamsDatabase.Instance.AvailabilityAnswers(request.Id))
        {
            string word;
            // Only the exact lowercase codes are recognised. Any other value, including a
            // differently cased one, shows as no reply.
            switch (answer.Answer)
            {
                case "yes": word = Strings.TeamAvail_Yes_Text; break;
                case "no": word = Strings.TeamAvail_No_Text; break;
                case "maybe": word = Strings.TeamAvail_Maybe_Text; break;
                default: word = Strings.TeamAvail_NoReply_Text; break;
            }
            ListViewItem row = new ListViewItem(answer.Name);
            row.SubItems.Add(word);
            row.SubItems.Add(answer.Note);
            ListAnswers.Items.Add(row);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates and lays out the controls and wires every click and selection handler. The body's
    /// scroll size of 948 by 860 is larger than the 620-high client area, so the body scrolls. The
    /// combo's handler is attached here, before the constructor first calls ReloadRequests.
    /// </summary>
    private void InitializeComponent()
    {
        RockBottomBar = new UI.RockBottomBar();
        ButtonHelp = new UI.RockPillButton();
        ButtonSend = new UI.RockPillButton();
        ButtonAssign = new UI.RockPillButton();
        ButtonClose = new UI.RockPillButton();
        RockHeaderBar = new UI.RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelDates = new Label();
        DateService = new DateTimePicker();
        ButtonAddDate = new UI.RockPillButton();
        ButtonRemoveDate = new UI.RockPillButton();
        ListDates = new ListBox();
        LabelPeople = new Label();
        ListPeople = new CheckedListBox();
        ToggleEmail = new UI.RockToggle();
        ToggleText = new UI.RockToggle();
        ToggleCall = new UI.RockToggle();
        LabelMessage = new Label();
        TextMessage = new TextBox();
        LabelAnswers = new Label();
        ComboRequests = new ComboBox();
        ListAnswers = new ListView();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        //
        // RockHeaderBar
        //
        RockHeaderBar.BackColor = UI.RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = UI.RockTheme.HeaderText;
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(980, 64);
        RockHeaderBar.TabIndex = 0;
        //
        // LabelBrand
        //
        LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelBrand.ForeColor = UI.RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.Text = Strings.Teams_LabelBrand_Text;
        //
        // LabelPageTitle
        //
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = UI.RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(260, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(700, 36);
        LabelPageTitle.Text = Strings.TeamAvail_Form_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        //
        // PanelBody
        //
        PanelBody.AutoScroll = true;
        PanelBody.AutoScrollMinSize = new Size(948, 860);
        PanelBody.BackColor = UI.RockTheme.Page;
        PanelBody.Controls.Add(LabelDates);
        PanelBody.Controls.Add(DateService);
        PanelBody.Controls.Add(ButtonAddDate);
        PanelBody.Controls.Add(ButtonRemoveDate);
        PanelBody.Controls.Add(ListDates);
        PanelBody.Controls.Add(LabelPeople);
        PanelBody.Controls.Add(ListPeople);
        PanelBody.Controls.Add(ToggleEmail);
        PanelBody.Controls.Add(ToggleText);
        PanelBody.Controls.Add(ToggleCall);
        PanelBody.Controls.Add(LabelMessage);
        PanelBody.Controls.Add(TextMessage);
        PanelBody.Controls.Add(LabelAnswers);
        PanelBody.Controls.Add(ComboRequests);
        PanelBody.Controls.Add(ListAnswers);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Name = "PanelBody";
        PanelBody.TabIndex = 1;
        //
        // LabelDates
        //
        LabelDates.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelDates.Location = new Point(16, 12);
        LabelDates.Name = "LabelDates";
        LabelDates.Size = new Size(520, 28);
        LabelDates.Text = Strings.TeamAvail_Dates_Text;
        //
        // DateService
        //
        DateService.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        DateService.Format = DateTimePickerFormat.Long;
        DateService.Location = new Point(16, 44);
        DateService.Name = "DateService";
        DateService.Size = new Size(280, 32);
        DateService.TabIndex = 0;
        //
        // ButtonAddDate
        //
        ButtonAddDate.CenterText = true;
        ButtonAddDate.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonAddDate.Location = new Point(308, 40);
        ButtonAddDate.Name = "ButtonAddDate";
        ButtonAddDate.Size = new Size(180, 48);
        ButtonAddDate.TabIndex = 1;
        ButtonAddDate.Text = Strings.TeamAvail_AddDate_Text;
        ButtonAddDate.Click += ButtonAddDate_Click;
        //
        // ButtonRemoveDate
        //
        ButtonRemoveDate.CenterText = true;
        ButtonRemoveDate.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonRemoveDate.Location = new Point(16, 100);
        ButtonRemoveDate.Name = "ButtonRemoveDate";
        ButtonRemoveDate.Size = new Size(152, 48);
        ButtonRemoveDate.TabIndex = 2;
        ButtonRemoveDate.Text = Strings.TeamSetup_Remove_Text;
        ButtonRemoveDate.Click += ButtonRemoveDate_Click;
        //
        // ListDates
        //
        ListDates.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ListDates.FormattingEnabled = true;
        ListDates.Location = new Point(16, 160);
        ListDates.Name = "ListDates";
        ListDates.Size = new Size(520, 120);
        ListDates.TabIndex = 3;
        //
        // LabelPeople
        //
        LabelPeople.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPeople.Location = new Point(552, 12);
        LabelPeople.Name = "LabelPeople";
        LabelPeople.Size = new Size(400, 28);
        LabelPeople.Text = Strings.TeamAvail_People_Text;
        //
        // ListPeople
        //
        ListPeople.CheckOnClick = true;
        ListPeople.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ListPeople.FormattingEnabled = true;
        ListPeople.Location = new Point(552, 44);
        ListPeople.Name = "ListPeople";
        ListPeople.Size = new Size(400, 208);
        ListPeople.TabIndex = 4;
        //
        // ToggleEmail
        //
        ToggleEmail.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ToggleEmail.Location = new Point(16, 268);
        ToggleEmail.Name = "ToggleEmail";
        ToggleEmail.Size = new Size(280, 40);
        ToggleEmail.TabIndex = 5;
        ToggleEmail.Text = Strings.TeamMessage_Email_Text;
        //
        // ToggleText
        //
        ToggleText.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ToggleText.Location = new Point(312, 268);
        ToggleText.Name = "ToggleText";
        ToggleText.Size = new Size(280, 40);
        ToggleText.TabIndex = 6;
        ToggleText.Text = Strings.TeamMessage_Text_Text;
        //
        // ToggleCall
        //
        ToggleCall.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ToggleCall.Location = new Point(608, 268);
        ToggleCall.Name = "ToggleCall";
        ToggleCall.Size = new Size(280, 40);
        ToggleCall.TabIndex = 7;
        ToggleCall.Text = Strings.TeamMessage_Call_Text;
        //
        // LabelMessage
        //
        LabelMessage.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelMessage.Location = new Point(16, 320);
        LabelMessage.Name = "LabelMessage";
        LabelMessage.Size = new Size(900, 28);
        LabelMessage.Text = Strings.TeamMessage_Message_Text;
        //
        // TextMessage
        //
        TextMessage.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextMessage.Location = new Point(16, 352);
        TextMessage.MaxLength = 1000;
        TextMessage.Multiline = true;
        TextMessage.Name = "TextMessage";
        TextMessage.ScrollBars = ScrollBars.Vertical;
        TextMessage.Size = new Size(936, 88);
        TextMessage.TabIndex = 8;
        //
        // LabelAnswers
        //
        LabelAnswers.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelAnswers.Location = new Point(16, 456);
        LabelAnswers.Name = "LabelAnswers";
        LabelAnswers.Size = new Size(400, 28);
        LabelAnswers.Text = Strings.TeamAvail_Answers_Text;
        //
        // ComboRequests
        //
        ComboRequests.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboRequests.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ComboRequests.Location = new Point(16, 488);
        ComboRequests.Name = "ComboRequests";
        ComboRequests.Size = new Size(936, 33);
        ComboRequests.TabIndex = 9;
        ComboRequests.SelectedIndexChanged += ComboRequests_SelectedIndexChanged;
        //
        // ListAnswers
        //
        ListAnswers.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ListAnswers.FullRowSelect = true;
        ListAnswers.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        ListAnswers.Location = new Point(16, 532);
        ListAnswers.Name = "ListAnswers";
        ListAnswers.Size = new Size(936, 280);
        ListAnswers.TabIndex = 10;
        ListAnswers.View = View.Details;
        //
        // ButtonHelp
        //
        ButtonHelp.CenterText = true;
        ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonHelp.IsDanger = true;
        ButtonHelp.Location = new Point(672, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.Size = new Size(120, 48);
        ButtonHelp.TabStop = false;
        ButtonHelp.Text = Strings.Teams_ButtonHelp_Text;
        ButtonHelp.Click += ButtonHelp_Click;
        //
        // ButtonSend
        //
        ButtonSend.CenterText = true;
        ButtonSend.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonSend.Location = new Point(16, 12);
        ButtonSend.Name = "ButtonSend";
        ButtonSend.Size = new Size(200, 48);
        ButtonSend.TabIndex = 1;
        ButtonSend.Text = Strings.TeamAvail_Send_Text;
        ButtonSend.Click += ButtonSend_Click;
        //
        // ButtonAssign
        //
        ButtonAssign.CenterText = true;
        ButtonAssign.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonAssign.Location = new Point(232, 12);
        ButtonAssign.Name = "ButtonAssign";
        ButtonAssign.Size = new Size(200, 48);
        ButtonAssign.TabIndex = 2;
        ButtonAssign.Text = Strings.TeamAvail_Assign_Text;
        ButtonAssign.Click += ButtonAssign_Click;
        //
        // ButtonClose
        //
        ButtonClose.CenterText = true;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonClose.IsLight = true;
        ButtonClose.Location = new Point(804, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new Size(160, 48);
        ButtonClose.TabIndex = 3;
        ButtonClose.Text = Strings.Teams_ButtonClose_Text;
        ButtonClose.Click += ButtonClose_Click;
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = UI.RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Controls.Add(ButtonSend);
        RockBottomBar.Controls.Add(ButtonAssign);
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(980, 72);
        RockBottomBar.TabIndex = 2;
        //
        // FormTeamAvailability
        //
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = UI.RockTheme.Page;
        CancelButton = ButtonClose;
        ClientSize = new Size(980, 620);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormTeamAvailability";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.TeamAvail_Form_Text;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        PanelBody.PerformLayout();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }

    // A choice in the date list: the date, held as the date it was asked for.
    private sealed class DateItem
    {
        public DateItem(DateTime date) : base()
        {
            // Any time of day is dropped, so two DateItems made on the same day hold equal dates.
            Date = date.Date;
        }

        public DateTime Date { get; }

        public override string ToString()
        {
            // "D" is the long date pattern of the current culture, so the list text follows the
            // user's regional settings.
            return Date.ToString("D");
        }
    }

    // A request we sent, as it appears in the date drop-down.
    private sealed class RequestItem
    {
        public RequestItem(int id, string label) : base()
        {
            Id = id;
            // An empty label falls back to the id: request 42 with no date label shows as "42".
            Label = label.Length == 0 ? id.ToString() : label;
        }

        public int Id { get; }
        public string Label { get; }

        public override string ToString()
        {
            return Label;
        }
    }
}
