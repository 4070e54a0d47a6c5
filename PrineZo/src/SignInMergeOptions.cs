/*
 * Matches a person who is signing in against existing people records and returns what to do with
 * them. With no candidates, Ask only uses a yes/cancel prompt. Otherwise it opens
 * FormMemberSignInMatch, which lists each candidate with its household and shows why it matched,
 * its contact details and its church category. The form's buttons build one MemberSignInChoice:
 * use the person, join their household, add a new person, or cancel. Ask returns that choice once
 * the form closes, and the list index is the only selection state.
 */
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Holds the answer to one sign-in match question. Its properties are init-only, so a choice cannot
/// change after it is built. Any property the decision does not set keeps its default, so Person is
/// null and FamilyId is 0.
/// </summary>
public sealed class MemberSignInChoice
{
    public MemberSignInDecision Decision { get; init; }
    public PeopleDatabase.Person Person { get; init; }
    public int FamilyId { get; init; }

    /// <summary>
    /// Returns an empty choice (every property at its default) for a cancel, and a choice with only
    /// Decision set for add-new. A null or empty match list never opens the list dialog.
    /// </summary>
    public static MemberSignInChoice Ask(
        Form owner,
        string name,
        IReadOnlyList<MemberSignInMatch> matches)
    {
        if (matches is null || matches.Count == 0)
        {
            var addNew = Strings.Get("MemberSignInMatch_AddToPeople");
            var answer = PrineZoMain.Instance.PromptForResponse(
                Strings.Get("MemberSignInMatch_Form_Text"),
                string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("MemberSignInMatch_NotInPeople"), name),
                addNew,
                false,
                "",
                Strings.Get("MemberSignInMatch_Cancel"),
                false,
                "",
                false);
            // The response is compared with the same localized string that was passed as the add
            // option, so any other response, including cancel, gives an empty choice.
            if (answer != addNew) return new MemberSignInChoice();
            return new MemberSignInChoice { Decision = MemberSignInDecision.AddNew };
        }

        // The using declaration disposes the form when Ask exits, after the return line has read
        // Choice.
        using var dialog = new FormMemberSignInMatch(name, matches);
        if (owner is null || owner.IsDisposed)
            OwnedDialog.ShowDialogInFront(null, dialog);
        else
            OwnedDialog.Show(owner, dialog);
        return dialog.Choice;
    }
}

public sealed class FormMemberSignInMatch : Form
{
    private readonly ListBox _list;
    private readonly Label _details;
    /// <summary>
    /// The caller's list is copied in the same order as the list box rows, so row index i always
    /// refers to _matches[i].
    /// </summary>
    private readonly List<MemberSignInMatch> _matches;
    /// <summary>
    /// Kept as a field because ShowSelected enables or disables it for each selected row.
    /// </summary>
    private readonly RockPillButton _household;

    /// <summary>
    /// Starts empty, so closing the window without pressing a button returns a choice with no
    /// decision.
    /// </summary>
    public MemberSignInChoice Choice { get; private set; } = new();

    public FormMemberSignInMatch(string name, IReadOnlyList<MemberSignInMatch> matches)
    {
        _matches = matches.ToList();
        Name = "FormMemberSignInMatch";
        Text = Strings.Get("MemberSignInMatch_Form_Text");
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterScreen;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowIcon = false;
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        ClientSize = new Size(960, 640);
        BackColor = RockTheme.Page;
        Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);

        var header = new Panel { Dock = DockStyle.Top, Height = 64, BackColor = RockTheme.Header };
        header.Controls.Add(new Label
        {
            AutoSize = false,
            Location = new Point(24, 12),
            Size = new Size(900, 40),
            ForeColor = RockTheme.HeaderText,
            BackColor = RockTheme.Header,
            Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point),
            TextAlign = ContentAlignment.MiddleLeft,
            Text = Strings.Get("MemberSignInMatch_Form_Text")
        });

        var intro = new Label
        {
            Name = "LabelIntro",
            AutoSize = false,
            Location = new Point(24, 16),
            Size = new Size(912, 56),
            ForeColor = RockTheme.Label,
            BackColor = RockTheme.Page,
            Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("MemberSignInMatch_Intro"), name)
        };

        _list = new ListBox
        {
            Name = "ListMatches",
            Location = new Point(24, 80),
            Size = new Size(460, 380),
            Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point),
            IntegralHeight = false
        };
        LorleVelToolTips.Set(_list, "MemberSignInMatch_ListMatches_ToolTip", false);
        // Rows are added in _matches order to keep the index mapping that SelectedMatch relies on.
        foreach (var match in _matches)
            _list.Items.Add(RowText(match));
        _list.SelectedIndexChanged += (_, _) => ShowSelected();
        // Double-clicking a row does the same as the use-person button.
        _list.DoubleClick += (_, _) => UseSelected();

        _details = new Label
        {
            Name = "LabelDetails",
            AutoSize = false,
            Location = new Point(500, 80),
            Size = new Size(436, 380),
            ForeColor = RockTheme.Label,
            BackColor = RockTheme.Card,
            Padding = new Padding(12),
            Text = Strings.Get("MemberSignInMatch_NeedChoice")
        };

        var form = new Panel { Dock = DockStyle.Fill, BackColor = RockTheme.Page };
        form.Controls.Add(intro);
        form.Controls.Add(_list);
        form.Controls.Add(_details);

        var bar = new RockBottomBar { Name = "RockBottomBar", Dock = DockStyle.Bottom, Height = 72 };
        var use = new RockPillButton
        {
            CenterText = true,
            Name = "ButtonUsePerson",
            Text = Strings.Get("MemberSignInMatch_ButtonUsePerson_Text"),
            IsPrimary = true,
            Location = new Point(12, 12),
            Size = new Size(210, 48)
        };
        use.Click += (_, _) => UseSelected();

        _household = new RockPillButton
        {
            CenterText = true,
            Name = "ButtonAddToHousehold",
            Text = Strings.Get("MemberSignInMatch_ButtonAddToHousehold_Text"),
            Location = new Point(232, 12),
            Size = new Size(250, 48)
        };
        _household.Click += (_, _) => AddToSelectedHousehold();

        var addNew = new RockPillButton
        {
            CenterText = true,
            Name = "ButtonAddNewPerson",
            Text = Strings.Get("MemberSignInMatch_ButtonAddNewPerson_Text"),
            Location = new Point(492, 12),
            Size = new Size(250, 48)
        };
        addNew.Click += (_, _) => Finish(new MemberSignInChoice { Decision = MemberSignInDecision.AddNew });

        var cancel = new RockPillButton
        {
            CenterText = true,
            Name = "ButtonCancel",
            Text = Strings.Get("MemberSignInMatch_Cancel"),
            IsLight = true,
            Location = new Point(800, 12),
            Size = new Size(140, 48),
            DialogResult = DialogResult.Cancel
        };
        // CancelButton is set to this button below, so pressing Escape also runs this handler and
        // returns the empty choice.
        cancel.Click += (_, _) => Finish(new MemberSignInChoice(), DialogResult.Cancel);

        bar.Controls.Add(use);
        bar.Controls.Add(_household);
        bar.Controls.Add(addNew);
        bar.Controls.Add(cancel);

        // The fill panel is added first so that it is docked last and takes whatever space the
        // header and bottom bar leave.
        Controls.Add(form);
        Controls.Add(bar);
        Controls.Add(header);
        CancelButton = cancel;
        LorleVelToolTips.Set(use, "MemberSignInMatch_ButtonUsePerson_ToolTip", false);
        LorleVelToolTips.Set(_household, "MemberSignInMatch_ButtonAddToHousehold_ToolTip", false);
        LorleVelToolTips.Set(addNew, "MemberSignInMatch_ButtonAddNewPerson_ToolTip", false);
        LorleVelToolTips.Set(cancel, "MemberSignInMatch_ButtonCancel_ToolTip", false);
        RockMnemonic.Apply(this);

        // Selecting the first row raises SelectedIndexChanged, which fills the details and sets
        // the household button. With no rows, the details keep the need-choice text.
        if (_list.Items.Count > 0) _list.SelectedIndex = 0;
    }

    /// <summary>
    /// When HouseholdName is " Smith ", the row is the person's ListLabel, then " — ", then
    /// "Smith". A blank household name shows the no-household text instead.
    /// </summary>
    public static string RowText(MemberSignInMatch match)
    {
        var household = string.IsNullOrWhiteSpace(match.HouseholdName) ? Strings.Get("MemberSignInMatch_NoHousehold") : match.HouseholdName.Trim();
        return match.Person.ListLabel + " — " + household;
    }

    private void UseSelected()
    {
        var match = SelectedMatch();
        if (match is null) return;
        Finish(new MemberSignInChoice { Decision = MemberSignInDecision.UseExisting, Person = match.Person });
    }

    private void AddToSelectedHousehold()
    {
        var match = SelectedMatch();
        if (match is null) return;
        // A FamilyId of zero or less means the person has no household to join. The dialog stays
        // open with a message. ShowSelected also disables the button for such rows.
        if (match.Person.FamilyId <= 0)
        {
            _details.Text = Strings.Get("MemberSignInMatch_NoHouseholdToUse");
            return;
        }
        Finish(new MemberSignInChoice { Decision = MemberSignInDecision.AddToHousehold, FamilyId = match.Person.FamilyId });
    }

    /// <summary>
    /// An index of -1 (nothing selected) or any index out of range resets the details to the
    /// need-choice prompt and returns null. Every caller stops when it gets null.
    /// </summary>
    private MemberSignInMatch SelectedMatch()
    {
        var index = _list.SelectedIndex;
        if (index < 0 || index >= _matches.Count)
        {
            _details.Text = Strings.Get("MemberSignInMatch_NeedChoice");
            return null;
        }
        return _matches[index];
    }

    /// <summary>
    /// Every decision closes with OK except the cancel button, which passes Cancel.
    /// </summary>
    private void Finish(MemberSignInChoice choice, DialogResult result = DialogResult.OK)
    {
        Choice = choice;
        DialogResult = result;
        Close();
    }

    private void ShowSelected()
    {
        var match = SelectedMatch();
        if (match is null) return;
        var person = match.Person;
        _household.Enabled = person.FamilyId > 0;
        // The text is a why line, a blank line, then household, email, phone, birth date and
        // category. Each of these goes through Line, so a missing value shows the none text.
        _details.Text =
            Strings.Get("MemberSignInMatch_Why") + ": " + Why(match.Reason) + Environment.NewLine + Environment.NewLine +
            Line("PersonMatch_Household", match.HouseholdName) + Environment.NewLine +
            Line("PersonMatch_Email", person.Email) + Environment.NewLine +
            Line("PersonMatch_Phone", person.CellPhone) + Environment.NewLine +
            Line("MemberSignInMatch_BirthDate", CalendarDay.Format(person.BirthDate)) + Environment.NewLine +
            Line("MemberSignInMatch_Category", CategoryText(person.PersonId));
    }

    /// <summary>
    /// What kind of relationship the person has with the church, chosen with
    /// <see cref="PersonCategories"/>. Says nothing when the category cannot be read.
    /// </summary>
    private static string CategoryText(int personId)
    {
        // Any failure in the category lookups is logged and gives an empty string. Line then shows
        // the none text, so the details still appear.
        try
        {
            var member = MemberInviteDispatch.IsChurchMember(personId);
            // Prospect is only checked for non-members, and unconfirmed only when neither applies,
            // so at most one of the three flags is true.
            var prospect = !member && CanvassDatabase.Instance.IsProspect(personId);
            var unconfirmed = !member && !prospect && CanvassDatabase.Instance.IsUnconfirmed(personId);
            // Any result other than the three known words falls to the not-member text.
            return PersonCategories.Show(member, false, prospect, unconfirmed) switch
            {
                "member" => Strings.Get("Canvass_MemberWord"),
                "prospect" => Strings.Get("Canvass_Prospect"),
                "unconfirmed" => Strings.Get("People_Unconfirmed"),
                _ => Strings.Get("MemberSignInCategory_NotMember")
            };
        }
        catch (Exception exc)
        {
            SimpleFileLogger.LogWarning(
                "Member sign-in: the category could not be read for person " + personId + ".",
                exc);
            return string.Empty;
        }
    }

    /// <summary>
    /// Each set flag adds its text in a fixed order, so Email plus Phone gives "email text, phone
    /// text". With no flags the result is empty and the line reads only the why label and ": ".
    /// </summary>
    private static string Why(MemberSignInMatchReason reason)
    {
        var parts = new List<string>();
        if (reason.HasFlag(MemberSignInMatchReason.Email)) parts.Add(Strings.Get("MemberSignInMatch_WhyEmail"));
        if (reason.HasFlag(MemberSignInMatchReason.Phone)) parts.Add(Strings.Get("MemberSignInMatch_WhyPhone"));
        if (reason.HasFlag(MemberSignInMatchReason.Name)) parts.Add(Strings.Get("MemberSignInMatch_WhyName"));
        if (reason.HasFlag(MemberSignInMatchReason.SimilarName)) parts.Add(Strings.Get("MemberSignInMatch_WhySimilarName"));
        if (reason.HasFlag(MemberSignInMatchReason.BirthDate)) parts.Add(Strings.Get("MemberSignInMatch_WhyBirthDate"));
        return string.Join(", ", parts);
    }

    /// <summary>
    /// A null or whitespace value shows the none text; any other value is trimmed. For example, a
    /// null email gives the email label, ": ", and the none text.
    /// </summary>
    private static string Line(string labelKey, string value)
    {
        var text = string.IsNullOrWhiteSpace(value) ? Strings.Get("PersonMatch_None") : value.Trim();
        return Strings.Get(labelKey) + ": " + text;
    }
}
