/*
 * A modal dialog for recording what happened at each door on a walk sheet, where the stop selected
 * in the left list decides which stop the entry fields describe. Selecting a stop loads its note,
 * outreach steps and result code. Saving gathers every field into a CanvassDoorInput and runs
 * CanvassFollowUpApp.Preview off the UI thread, asks the user to pick a person when the preview
 * needs a choice, then commits. When the run is not a sample, it also stores the chosen steps.
 * _busy blocks a second save while one is awaiting, and _resultCode carries the result chosen by
 * number keys until the save.
 */
using PrineZo.UI;
using PrineZo.Security;
using PrineZo.CustomControls;
namespace PrineZo;
public sealed class FormCanvassEntry : Form
{
    /// <summary>
    /// When true, the flag is passed to the input as Sample, and the separate outreach-step save is
    /// skipped.
    /// </summary>
    private readonly bool _sample;
    private readonly List<CanvassStopRow> _stops;
    private readonly ListBox _list = new();
    private readonly TextBox _phone = new();
    private readonly TextBox _email = new();
    private readonly TextBox _home = new();
    private readonly TextBox _interests = new();
    private readonly TextBox _note = new();
    private readonly TextBox _prayer = new();
    private readonly RockToggle _church = new(), _consent = new();
    private readonly CanvassStepToggles _steps = new();
    private readonly Label _status = new(), _result = new();
    private readonly PersonNameContactControl _people = new();
    /// <summary>
    /// Holds the result code sent at save time. It is set by a number key or loaded from the
    /// selected stop, and stays empty until one of those happens.
    /// </summary>
    private string _resultCode = string.Empty;
    /// <summary>
    /// Set just before Preview is awaited and cleared in the finally block. While it is set,
    /// SaveCurrent only shows the select-stop message and returns.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Shows the dialog owned by the given form and disposes it once ShowDialogInFront returns.
    /// </summary>
    public static void Open(Form owner, bool sample, IReadOnlyList<CanvassStopRow> stops)
    {
        using var form = new FormCanvassEntry(sample, stops);
        OwnedDialog.ShowDialogInFront(owner, form);
    }
    public FormCanvassEntry(bool sample, IReadOnlyList<CanvassStopRow> stops)
    {
        LorleVelToolTips.Set(_list, "CanvassEntry_ListWalkSheetStops_ToolTip");
        LorleVelToolTips.Set(_phone, "CanvassEntry_TextDoorPhone_ToolTip");
        LorleVelToolTips.Set(_email, "CanvassEntry_TextDoorEmail_ToolTip");
        LorleVelToolTips.Set(_home, "CanvassEntry_TextPeopleInHome_ToolTip");
        LorleVelToolTips.Set(_interests, "CanvassEntry_TextInterests_ToolTip");
        LorleVelToolTips.Set(_note, "CanvassEntry_TextVisitNote_ToolTip");
        LorleVelToolTips.Set(_prayer, "CanvassEntry_TextPrayerLine_ToolTip");
        _sample = sample;
        // Copies the stops into a list of the form's own, so later changes to the caller's list do
        // not alter the entries. A null argument becomes an empty list, and FillList then selects
        // nothing.
        _stops = stops?.ToList() ?? [];
        Text = Strings.Get("Canvass_EntryTitle");
        Name = "FormCanvassEntry";
        // Lets OnKey see key presses before the focused child control does, which the number-key
        // shortcuts depend on.
        KeyPreview = true;
        AutoScaleMode = AutoScaleMode.Dpi;
        Font = new Font("Segoe UI", 11F);
        BackColor = RockTheme.Page;
        FormBorderStyle = FormBorderStyle.Sizable;
        StartPosition = FormStartPosition.CenterScreen;
        ClientSize = new Size(1100, 720);
        // The minimum is given as a client size and converted, so the window border and title bar
        // are added on top of 900 by 560.
        MinimumSize = SizeFromClientSize(new Size(900, 560));
        var header = new RockHeaderBar
        {
            Dock = DockStyle.Top,
            Height = 48
        };
        header.Controls.Add(new Label
        {
            Text = Strings.Get("Canvass_EntryTitle"),
            Dock = DockStyle.Fill,
            ForeColor = RockTheme.HeaderText,
            BackColor = RockTheme.Header,
            Font = new Font("Segoe UI Semibold", 16F),
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(16, 0, 16, 0)
        });
        var bottom = new RockBottomBar
        {
            Dock = DockStyle.Bottom,
            Height = 72
        };
        var save = Pill("ButtonSaveThisDoor", Strings.Get("Canvass_SaveDoor"), "Canvass_SaveDoor_ToolTip", delegate
        {
            SaveCurrent();
        });
        var help = Pill("ButtonCanvassEntryHelp", Strings.Get("Canvass_Help"), "Canvass_Help_ToolTip", delegate
        {
            HelpForms.FormGeneralHelp.Show(this, Strings.Get("Canvass_EntryTitle"), Strings.Get("Canvass_EntryHelp"), "Classes", null, null);
        });
        help.IsDanger = true;
        help.ForeColor = RockTheme.Danger;
        var close = Pill("ButtonCanvassEntryClose", Strings.Get("Canvass_Close"), "Canvass_Close_ToolTip", delegate
        {
            Close();
        });
        bottom.Controls.Add(save);
        bottom.Controls.Add(help);
        bottom.Controls.Add(close);
        // Pins save to the left edge and close to the right, with help 12 pixels left of close.
        // For a 1100-pixel-wide bar, right is 1084, close starts at x 944, and help starts at x
        // 792.
        bottom.Resize += delegate
        {
            var right = bottom.ClientSize.Width - 16;
            help.Bounds = new Rectangle(right - 140 - 12 - 140, 12, 140, 48);
            close.Bounds = new Rectangle(right - 140, 12, 140, 48);
            save.Bounds = new Rectangle(16, 12, 220, 48);
        };
        _list.Name = "ListWalkSheetStops";
        _list.Dock = DockStyle.Fill;
        _list.IntegralHeight = false;
        _list.SelectedIndexChanged += delegate
        {
            ShowStop();
        };
        var left = new Panel
        {
            Dock = DockStyle.Left,
            Width = 360,
            Padding = new Padding(12)
        };
        left.Controls.Add(_list);
        _result.Name = "LabelChosenResult";
        _result.AutoSize = true;
        _result.Font = new Font("Segoe UI Semibold", 14F);
        _result.Text = Strings.Get("Canvass_KeyHint");
        _phone.Name = "TextDoorPhone";
        _email.Name = "TextDoorEmail";
        _home.Name = "TextPeopleInHome";
        _interests.Name = "TextInterests";
        _note.Name = "TextVisitNote";
        _note.Multiline = true;
        _prayer.Name = "TextPrayerLine";
        _church.Name = "ToggleHasChurchHome";
        _church.Text = Strings.Get("Canvass_HasChurchHome");
        _church.Font = new Font("Segoe UI Semibold", 14F);
        _church.Height = 48;
        _consent.Name = "ToggleConsentToContact";
        _consent.Text = Strings.Get("Canvass_Consent");
        _consent.Font = new Font("Segoe UI Semibold", 14F);
        _consent.Height = 48;
        LorleVelToolTips.Set(_church, "Canvass_HasChurchHome_ToolTip");
        LorleVelToolTips.Set(_consent, "Canvass_Consent_ToolTip");
        var names = new Panel
        {
            Name = "PanelEntryNames",
            Height = 84,
            Dock = DockStyle.Top
        };
        _people.Name = "PersonPicker";
        _people.PlaceNamesOnly(names, 0, 0, 520);
        // Keeps the name picker filling its panel but never smaller than 360 by 76.
        names.Resize += delegate
        {
            _people.SetBounds(0, 0, Math.Max(360, names.ClientSize.Width), Math.Max(76, names.ClientSize.Height));
        };
        var fields = new FlowLayoutPanel
        {
            Name = "PanelEntryFields",
            Dock = DockStyle.Fill,
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            AutoScroll = true,
            Padding = new Padding(12)
        };
        fields.Controls.Add(_result);
        fields.Controls.Add(names);
        fields.Controls.Add(Label("LabelDoorPhone", Strings.Get("Canvass_Phone")));
        fields.Controls.Add(Box(_phone));
        fields.Controls.Add(Label("LabelDoorEmail", Strings.Get("Canvass_Email")));
        fields.Controls.Add(Box(_email));
        fields.Controls.Add(Label("LabelPeopleInHome", Strings.Get("Canvass_PeopleInHome")));
        fields.Controls.Add(Box(_home));
        fields.Controls.Add(_church);
        fields.Controls.Add(_consent);
        fields.Controls.Add(Label("LabelOutreachSteps", Strings.Get("Canvass_StepsHeading")));
        fields.Controls.Add(_steps);
        fields.Controls.Add(Label("LabelInterests", Strings.Get("Canvass_Interests")));
        fields.Controls.Add(Box(_interests));
        fields.Controls.Add(Label("LabelVisitNote", Strings.Get("Canvass_Note")));
        _note.Width = 520;
        _note.Height = 64;
        fields.Controls.Add(_note);
        fields.Controls.Add(Label("LabelPrayerRequest", Strings.Get("Canvass_PrayerLine")));
        fields.Controls.Add(Box(_prayer));
        _status.Name = "LabelEntryStatus";
        _status.Dock = DockStyle.Bottom;
        _status.Height = 40;
        _status.Padding = new Padding(16, 8, 16, 8);
        _status.Text = Strings.Get("Canvass_KeyHint");
        // Docked controls are laid out from the last added to the first. Header and bottom bar
        // therefore claim their edges first, then the status line, then the left list, and fields
        // fills what remains.
        Controls.Add(fields);
        Controls.Add(left);
        Controls.Add(_status);
        Controls.Add(bottom);
        Controls.Add(header);
        LorleVelToolTips.Attach(this);
        KeyDown += OnKey;
        // Runs last, so the first selection triggers ShowStop only after every field control
        // exists.
        FillList();
    }

    /// <summary>
    /// Ctrl+Enter saves from anywhere, even inside a text box. All other shortcuts are ignored
    /// while a TextBox has focus, so digits can be typed into the fields. Outside text boxes, keys
    /// 1 to 6 on either row pick a result code and plain Enter saves.
    /// </summary>
    private void OnKey(object? sender, KeyEventArgs e)
    {
        if (e.Control && e.KeyCode == Keys.Enter) { SaveCurrent(); e.Handled = true; return; }
        if (ActiveControl is TextBox) return;
        var code = e.KeyCode switch
        {
            Keys.D1 or Keys.NumPad1 => "talked",
            Keys.D2 or Keys.NumPad2 => "left_card",
            Keys.D3 or Keys.NumPad3 => "not_home",
            Keys.D4 or Keys.NumPad4 => "do_not_return",
            Keys.D5 or Keys.NumPad5 => "wants_visit",
            Keys.D6 or Keys.NumPad6 => "prayer_request",
            Keys.Enter => "save",
            _ => null
        };
        if (code == null) return;
        e.Handled = true;
        // A digit only records the code and shows its label; nothing is saved until Enter,
        // Ctrl+Enter or the save button.
        if (code == "save") SaveCurrent(); else { _resultCode = code; _result.Text = CanvassResults.Label(code); }
    }

    private void FillList()
    {
        _list.Items.Clear();
        foreach (var stop in _stops)
            _list.Items.Add(new Item(stop));
        // Setting the index raises SelectedIndexChanged, which calls ShowStop for the first stop.
        if (_list.Items.Count > 0)
            _list.SelectedIndex = 0;
    }
    /// <summary>
    /// Only note, steps and result come from the stop row; phone, email, names and the toggles keep
    /// whatever they held. An empty result label falls back to the key hint.
    /// </summary>
    private void ShowStop()
    {
        if (_list.SelectedItem is not Item item) return;
        _note.Text = item.Row.Note;
        _steps.Steps = item.Row.OutreachSteps;
        _resultCode = item.Row.Result;
        _result.Text = CanvassResults.Label(item.Row.Result);
        if (_result.Text.Length == 0) _result.Text = Strings.Get("Canvass_KeyHint");
    }

    /// <summary>
    /// Reached from the save button, Enter and Ctrl+Enter. A save already in progress gives the
    /// same select-stop message as having no stop selected.
    /// </summary>
    private async void SaveCurrent()
    {
        if (_busy || _list.SelectedItem is not Item item)
        {
            _status.Text = Strings.Get("Canvass_SelectStop");
            return;
        }

        // With no current user, the actor id is 0 and the actor name is empty.
        var user = UserContext.Current;
        var input = new CanvassDoorInput
        {
            Sample = _sample,
            Result = _resultCode,
            StopId = item.Row.StopId,
            TeamId = item.Row.TeamId,
            ClassId = item.Row.ClassId,
            GroupId = item.Row.GroupId,
            AreaId = item.Row.AreaId,
            Address = item.Row.Address,
            DoNotReturn = item.Row.DoNotReturn,
            ActorPersonId = user?.PersonId ?? 0,
            ActorName = user?.Username ?? string.Empty,
            ChosenPersonId = _people.PersonId,
            FirstName = _people.FirstName,
            LastName = _people.LastName,
            Phone = _phone.Text,
            Email = _email.Text,
            PeopleInHomeText = _home.Text,
            Interests = _interests.Text,
            Note = _note.Text,
            Prayer = _prayer.Text,
            HasChurchHome = _church.Checked,
            ConsentToContact = _consent.Checked
        };
        _busy = true;
        try
        {
            // Preview runs on the thread pool. The form may close during the await, so IsDisposed
            // is checked before any control is touched.
            var outcome = await Task.Run(() => CanvassFollowUpApp.Preview(input));
            if (IsDisposed)
                return;
            if (outcome.NeedsChoice)
            {
                // Cancelling ends the save without a commit and asks the user to choose a person.
                var choice = PersonNameChoice.Ask(this, outcome.People);
                if (choice.Decision == PersonNameDecision.Cancel)
                {
                    _status.Text = Strings.Get("Canvass_ChoosePerson");
                    return;
                }
                // Rebuilds the input with every field copied and the choice applied.
                // ChosenPersonId is the picked person's id only for UseExisting, otherwise 0.
                // ForceNew is true only for CreateNew, and ChoiceResolved marks that the question
                // was answered.
                input = new CanvassDoorInput
                {
                    Sample = input.Sample,
                    Result = input.Result,
                    StopId = input.StopId,
                    TeamId = input.TeamId,
                    ClassId = input.ClassId,
                    GroupId = input.GroupId,
                    AreaId = input.AreaId,
                    Address = input.Address,
                    DoNotReturn = input.DoNotReturn,
                    ActorPersonId = input.ActorPersonId,
                    ActorName = input.ActorName,
                    ChosenPersonId = choice.Decision == PersonNameDecision.UseExisting
                        ? choice.Person!.PersonId
                        : 0,
                    ForceNew = choice.Decision == PersonNameDecision.CreateNew,
                    ChoiceResolved = true,
                    FirstName = input.FirstName,
                    LastName = input.LastName,
                    Phone = input.Phone,
                    Email = input.Email,
                    PeopleInHomeText = input.PeopleInHomeText,
                    Interests = input.Interests,
                    Note = input.Note,
                    Prayer = input.Prayer,
                    HasChurchHome = input.HasChurchHome,
                    ConsentToContact = input.ConsentToContact
                };
            }
            else if (!outcome.Ok && outcome.MessageKey.Length > 0)
            {
                // A failed preview that carries a message key shows that message and stops. A
                // failed preview with an empty key falls through to Commit.
                _status.Text = Strings.Get(outcome.MessageKey);
                return;
            }
            var result = await Task.Run(() => CanvassFollowUpApp.Commit(input));
            if (IsDisposed)
                return;
            // An empty message key from Commit shows the saved text; otherwise the returned key's
            // text is shown.
            _status.Text = Strings.Get(result.MessageKey.Length == 0 ? "Canvass_ResultSaved" : result.MessageKey);
            // Steps and stop id are read on the UI thread before the background call, so the
            // lambda does not read controls or the selected item.
            var steps = _steps.Steps;
            var stopId = item.Row.StopId;
            // Outreach steps are stored in a separate call, and only when the commit succeeded,
            // the run is not a sample and at least one step is set. A false return replaces the
            // status with the steps-not-saved message.
            if (result.Ok && !_sample && steps.Length > 0 && !await Task.Run(() => CanvassDatabase.Instance.SaveOutreach(stopId, steps)))
                _status.Text = Strings.Get("Canvass_StepsNotSaved");
            // On success the form advances only when a later stop exists. On the last stop the
            // fields keep their values. The fields are cleared first; changing the index then
            // raises ShowStop, which loads note, steps and result for the new stop.
            if (result.Ok && _list.SelectedIndex >= 0 && _list.SelectedIndex < _list.Items.Count - 1)
            {
                _phone.Clear();
                _email.Clear();
                _home.Clear();
                _interests.Clear();
                _prayer.Clear();
                _note.Clear();
                _people.ClearPerson();
                _church.Checked = false;
                _consent.Checked = false;
                _list.SelectedIndex++;
                _list.Focus();
            }
        }
        catch (Exception ex)
        {
            // Any exception from preview, commit or the step save is logged, and the load-failed
            // text is shown if the form is still open. The finally block clears _busy on every
            // path, including the early returns.
            SimpleFileLogger.LogWarning("A walk-sheet door could not be saved.", ex);
            if (!IsDisposed)
                _status.Text = Strings.Get("Canvass_LoadFailed");
        }
        finally
        {
            _busy = false;
        }
    }
    /// <summary>
    /// UseMnemonic is off, so an ampersand in the localized text shows as written instead of
    /// underlining the next letter.
    /// </summary>
    private static Label Label(string name, string text)
        => new()
        {
            Name = name,
            Text = text,
            AutoSize = true,
            Margin = new Padding(0, 8, 0, 2),
            UseMnemonic = false
        };
    /// <summary>
    /// Sets width and margin on the same instance and returns it, so a field can be sized and added
    /// in one call.
    /// </summary>
    private static TextBox Box(TextBox box)
    {
        box.Width = 520;
        box.Margin = new Padding(0, 0, 0, 4);
        return box;
    }
    /// <summary>
    /// Builds a light, centered pill button with the handler and tooltip already attached.
    /// </summary>
    private static RockPillButton Pill(string name, string text, string tip, EventHandler click)
    {
        var button = new RockPillButton
        {
            Name = name,
            Text = text,
            CenterText = true,
            IsLight = true,
            Font = new Font("Segoe UI Semibold", 14F)
        };
        button.Click += click;
        LorleVelToolTips.Set(button, tip);
        return button;
    }
    /// <summary>
    /// Wraps a stop row for the list box, which shows each entry through ToString as street, two
    /// spaces, then address.
    /// </summary>
    private sealed class Item
    {
        public Item(CanvassStopRow row) { Row = row; }
        public CanvassStopRow Row { get; }
        public override string ToString() => Row.Street + "  " + Row.Address;
    }
}
