/*
 * Manages the volunteers of one event: listing them with their roles, adding people as volunteers,
 * assigning a volunteer to a serving day and emailing reminders for days coming up soon. When the
 * form is first shown, Reload reads volunteers and day assignments from the database and ShowLists
 * rebuilds both lists while keeping the chosen volunteer selected by id. When the background-check
 * feature exists, an extra label and button show and open the selected volunteer's check status,
 * kept current through ShowBackground on each selection change. Every change goes to the database
 * and is followed by Reload, so both lists always reflect saved data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo.CustomControls;
using PrineZo.UI;

namespace PrineZo;

public class FormVbsVolunteers : Form
{
    private readonly int _eventId;
    /// <summary>
    /// Created only when the background-check feature exists; null otherwise, which ShowBackground
    /// uses to do nothing.
    /// </summary>
    private Label _background;
    /// <summary>
    /// Set by ShowSample before showing; it stops Reload on Shown and turns adding, assigning and
    /// reminding into no-ops.
    /// </summary>
    private bool _sample;
    private readonly ListBox _people = new();
    private readonly ListBox _days = new();
    private readonly PersonNameContactControl _volunteer = new();
    private readonly ComboBox _role = new();
    private readonly DateTimePicker _day = new();
    private readonly ComboBox _assignRole = new();
    /// <summary>
    /// Kept in the same order as the rows of _people, so a list index picks the matching volunteer.
    /// </summary>
    private List<VbsVolunteerDraft> _volunteers = new();
    private List<VbsAssignmentDraft> _assignments = new();

    public FormVbsVolunteers(int eventId)
    {
        LorleVelToolTips.Set(_people, "VbsVolunteers_ListVolunteers_ToolTip", false);
        LorleVelToolTips.Set(_days, "VbsVolunteers_ListAssignments_ToolTip", false);
        LorleVelToolTips.Set(_role, "VbsVolunteers_Role_ToolTip", false);
        LorleVelToolTips.Set(_day, "VbsVolunteers_DateServe_ToolTip", false);
        LorleVelToolTips.Set(_assignRole, "VbsVolunteers_AssignRole_ToolTip", false);
        LorleVelToolTips.Attach(this);
        _eventId = eventId;
        VbsFormChrome.Build(this, "VbsVol_Form_Text", "VbsVol_Form_Text", out var scroll, out var bottom, out var help, out var cancel);
        help.Click += (_, _) => PrineZo.HelpForms.FormGeneralHelp.Show(this, Strings.Get("VbsVol_Form_Text"), Strings.Get("VbsVol_Help"), "Monthly calendar", null, null);
        cancel.Click += (_, _) => Close();
        var remind = VbsFormChrome.Pill("ButtonSendReminders", Strings.Get("VbsVol_Remind"), 16, 12, 280);
        remind.IsPrimary = true;
        remind.Click += (_, _) => SendReminders();
        bottom.Controls.Add(remind);

        _people.Name = "ListVolunteers";
        _people.Font = new Font("Segoe UI", 14F);
        // Every selection change refreshes the background-check text for the newly chosen person.
        _people.SelectedIndexChanged += (_, _) => ShowBackground();
        _people.Location = new Point(24, 16);
        _people.Size = new Size(500, 280);
        scroll.Controls.Add(_people);
        if (VbsBackgroundCheck.FeatureExists)
        {
            _background = new Label
            {
                Name = "LabelBackgroundCheck",
                Text = Strings.Get("VbsVol_Background"),
                Font = new Font("Segoe UI", 14F),
                Location = new Point(24, 304),
                Size = new Size(500, 32)
            };
            scroll.Controls.Add(_background);

            var background = new RockPillButton
            {
                Name = "ButtonBackgroundChecks",
                Text = Strings.Get("BackgroundChecks_Button"),
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 14F),
                Location = new Point(310, 12),
                Size = new Size(280, 48)
            };
            LorleVelToolTips.Set(background, "VbsVolunteers_ButtonBackgroundChecks_ToolTip", false);
            background.Click += (_, _) =>
            {
                // With no valid selection the check form opens with person id 0.
                var personId = 0;
                if (_people.SelectedIndex >= 0 && _people.SelectedIndex < _volunteers.Count)
                {
                    personId = _volunteers[_people.SelectedIndex].PersonId;
                }
                PrineZo.Forms.FormBackgroundChecks.Open(this, personId);
            };
            bottom.Controls.Add(background);
        }

        _volunteer.Name = "PersonPicker";
        _volunteer.ShowPreferred = false;
        _volunteer.Font = new Font("Segoe UI", 14F);
        _volunteer.Location = new Point(540, 8);
        _volunteer.Size = new Size(500, 150);
        // Starts the person lookup so picking a name fills the picker's person id and contact
        // fields used by AddVolunteer.
        _volunteer.StartPeopleLookup(null, true);
        scroll.Controls.Add(_volunteer);
        scroll.Controls.Add(VbsFormChrome.Caption("LabelRole", Strings.Get("VbsVol_Role"), 540, 168, 160));
        // Both role boxes list roles in the order of VbsRole.All, which AddVolunteer and AssignDay
        // rely on when turning an index into a role code.
        FillRoles(_role, "ComboRole", 720, 164);
        scroll.Controls.Add(_role);
        var addVolunteer = VbsFormChrome.Pill("ButtonAddVolunteer", Strings.Get("VbsVol_Add"), 540, 212, 280);
        addVolunteer.Click += (_, _) => AddVolunteer();
        scroll.Controls.Add(addVolunteer);

        _days.Name = "ListAssignments";
        _days.Font = new Font("Segoe UI", 14F);
        _days.Location = new Point(24, 360);
        _days.Size = new Size(500, 220);
        scroll.Controls.Add(_days);
        _day.Name = "DateServe";
        _day.Font = new Font("Segoe UI", 14F);
        _day.Format = DateTimePickerFormat.Short;
        _day.Location = new Point(540, 360);
        _day.Size = new Size(200, 36);
        scroll.Controls.Add(VbsFormChrome.Caption("LabelDay", Strings.Get("VbsVol_Day"), 540, 328, 200));
        scroll.Controls.Add(_day);
        FillRoles(_assignRole, "ComboAssignRole", 760, 360);
        scroll.Controls.Add(_assignRole);
        var assign = VbsFormChrome.Pill("ButtonAssignDay", Strings.Get("VbsVol_Assign"), 540, 416, 280);
        assign.Click += (_, _) => AssignDay();
        scroll.Controls.Add(assign);
        VbsFormChrome.Finish(this);
        // Loading waits until the form is shown so ShowSample can set _sample first and keep its
        // preset lists.
        Shown += (_, _) =>
        {
            if (!_sample)
            {
                Reload();
            }
        };
    }

    public static void Open(IWin32Window owner, int eventId)
    {
        // The using block disposes the form once the modal dialog returns.
        using var form = new FormVbsVolunteers(eventId);
        OwnedDialog.ShowDialogInFront(owner, form);
    }

    public static void ShowSample(Form owner)
    {
        var form = new FormVbsVolunteers(4);
        // Must be set before the form is shown, because the Shown handler reads it.
        form._sample = true;
        form._volunteers = new List<VbsVolunteerDraft>
        {
            new() { VolunteerId = 1, Name = "Riley Chen", Email = "riley@example.test", RoleCode = "teacher" }
        };
        form._assignments = new List<VbsAssignmentDraft>
        {
            new() { VolunteerId = 1, VolunteerName = "Riley Chen", ServeDate = new DateTime(2026, 6, 8), RoleCode = "teacher" }
        };
        // Builds the lists straight from the preset data; with no selected id the first volunteer
        // is chosen.
        form.ShowLists();
        ScreenshotSampleWindow.Show(form, owner);
    }

    private void Reload()
    {
        // The chosen volunteer is found again by id, since a newly added name can move the rows.
        var selected = _people.SelectedIndex >= 0 && _people.SelectedIndex < _volunteers.Count ? _volunteers[_people.SelectedIndex].VolunteerId : 0;
        // Both lists are replaced together so assignments and volunteers come from the same
        // reading.
        _volunteers = PrineZoDatabase.Instance.ListVbsVolunteers(_eventId);
        _assignments = PrineZoDatabase.Instance.ListVbsAssignments(_eventId);
        ShowLists(selected);
    }

    /// <summary>
    /// Rebuilds both lists from the loaded data; selected is a volunteer id, with 0 meaning no
    /// earlier choice.
    /// </summary>
    private void ShowLists(int selected = 0)
    {
        _people.Items.Clear();
        foreach (var item in _volunteers)
        {
            var row = item.Name + "  " + VbsRole.Label(item.RoleCode);
            if (VbsBackgroundCheck.FeatureExists)
            {
                // With background checks available, each volunteer row is passed through the check
                // lookup, keyed by the person id.
                row = BackgroundCheckLookup.Decorate(row, item.PersonId);
            }
            _people.Items.Add(row);
        }
        _days.Items.Clear();
        foreach (var item in _assignments)
        {
            _days.Items.Add(item.ServeDate.ToString("yyyy-MM-dd") + "  " + item.VolunteerName + "  " + VbsRole.Label(item.RoleCode));
        }
        // Selects the volunteer chosen before the reload when still listed, else the first one,
        // so a reload keeps the user's current choice.
        if (_people.Items.Count > 0 && _people.SelectedIndex < 0)
        {
            // Items.Clear above resets SelectedIndex to -1, so this runs whenever volunteers
            // exist; for example, if id 7 was at row 2 and a new name now sorts before it,
            // FindIndex returns 3 and row 3 is chosen.
            var index = selected > 0 ? _volunteers.FindIndex(item => item.VolunteerId == selected) : -1;
            _people.SelectedIndex = index >= 0 ? index : 0;
        }
        // Called after the selection is set so the background text matches the chosen volunteer,
        // including when the list is empty.
        ShowBackground();
    }

    private void ShowBackground()
    {
        if (_background is null)
        {
            return;
        }
        // Starts from the not-started status, which stays when no volunteer is selected.
        var mark = Strings.Get("BackgroundChecks_StatusNotStarted");
        if (_people.SelectedIndex >= 0 && _people.SelectedIndex < _volunteers.Count)
        {
            var personId = _volunteers[_people.SelectedIndex].PersonId;
            var checkMark = BackgroundCheckLookup.Mark(personId);
            // A status found for the person wins; only when none is found and the volunteer has no
            // linked person (id 0 or less) is a mark computed from the rules with no check record,
            // today's date and default settings.
            if (checkMark.Length > 0)
            {
                mark = checkMark;
            }
            else if (personId <= 0)
            {
                mark = BackgroundCheckRules.ScheduleMark(
                    null,
                    BackgroundCheckAccess.CanManage(),
                    DateTime.Today,
                    BackgroundCheckSettings.CreateDefault());
            }
        }
        _background.Text = Strings.Get("VbsVol_Background") + ": " + mark;
    }

    private void AddVolunteer()
    {
        if (_sample)
        {
            return;
        }
        // A name and a role are required; the person picker may supply contact details but the
        // name is what is checked.
        if (string.IsNullOrWhiteSpace(_volunteer.DisplayName) || _role.SelectedIndex < 0)
        {
            VbsFormChrome.Tell(this, Strings.Get("VbsVol_NeedName"));
            return;
        }
        var draft = new VbsVolunteerDraft
        {
            EventId = _eventId,
            PersonId = _volunteer.PersonId,
            Name = _volunteer.DisplayName.Trim(),
            Email = _volunteer.Email.Trim(),
            Phone = _volunteer.Phone.Trim(),
            RoleCode = VbsRole.All[_role.SelectedIndex]
        };
        var identifier = PrineZoDatabase.Instance.InsertVbsVolunteer(draft, null);
        // An id of zero or less means the volunteer was not saved, and the picker keeps its entry
        // so the user can retry.
        if (identifier <= 0)
        {
            VbsFormChrome.Tell(this, Strings.Get("Vbs_NotSaved"));
            return;
        }
        // The picker is cleared only after a successful save; Reload then keeps the current
        // selection by id.
        _volunteer.ClearPerson();
        Reload();
    }

    private void AssignDay()
    {
        if (_sample || !Manage())
        {
            return;
        }
        // A volunteer row within the loaded list and a role are required before assigning.
        if (_people.SelectedIndex < 0 || _people.SelectedIndex >= _volunteers.Count || _assignRole.SelectedIndex < 0)
        {
            VbsFormChrome.Tell(this, Strings.Get("VbsVol_Pick"));
            return;
        }
        var volunteer = _volunteers[_people.SelectedIndex];
        // A volunteer may serve once per date; this checks the loaded assignments first, comparing
        // dates only.
        if (VbsRules.DayAlreadyAssigned(_assignments, volunteer.VolunteerId, _day.Value.Date))
        {
            VbsFormChrome.Tell(this, Strings.Get("VbsVol_Already"));
            return;
        }
        var assigned = PrineZoDatabase.Instance.AssignVbsVolunteer(_eventId, volunteer.VolunteerId, _day.Value.Date, VbsRole.All[_assignRole.SelectedIndex]);
        // The database can also refuse the assignment, which is shown with the same
        // already-assigned message.
        if (!assigned)
        {
            VbsFormChrome.Tell(this, Strings.Get("VbsVol_Already"));
            return;
        }
        Reload();
    }

    private void SendReminders()
    {
        if (_sample || !Manage())
        {
            return;
        }
        var model = PrineZoDatabase.Instance.GetVbsEvent(_eventId);
        var eventName = model?.Name ?? string.Empty;
        // Assignments due a reminder between today and seven days from today are fetched from the
        // database.
        var due = PrineZoDatabase.Instance.VbsRemindersDue(_eventId, DateTime.Today, DateTime.Today.AddDays(7));
        foreach (var item in due)
        {
            // Each assignment is sent its email and then marked as reminded, one at a time in the
            // order returned.
            VbsMail.TrySend(item.Email, Strings.Get("VbsVol_ReminderSubject"), VbsRules.ReminderMessage(eventName, item.ServeDate, item.RoleCode));
            PrineZoDatabase.Instance.MarkVbsReminded(item.AssignmentId);
        }
        // The message only tells whether any reminders were due; the list is reloaded afterwards.
        VbsFormChrome.Tell(this, due.Count == 0 ? Strings.Get("VbsVol_NoReminders") : Strings.Get("VbsVol_RemindersSent"));
        Reload();
    }

    /// <summary>
    /// Returns whether the current user may change the event, and tells them why not when they may
    /// not.
    /// </summary>
    private bool Manage()
    {
        if (VbsAccess.CanManage())
        {
            return true;
        }
        VbsFormChrome.Tell(this, Strings.Get("Vbs_NeedManage"));
        return false;
    }

    private static void FillRoles(ComboBox box, string name, int x, int y)
    {
        box.Name = name;
        box.DropDownStyle = ComboBoxStyle.DropDownList;
        box.Font = new Font("Segoe UI", 14F);
        box.Location = new Point(x, y);
        box.Size = new Size(280, 36);
        foreach (var item in VbsRole.All)
        {
            box.Items.Add(VbsRole.Label(item));
        }
        // Choosing the first role keeps SelectedIndex valid whenever roles exist, so the role
        // checks only fail on an empty list.
        if (box.Items.Count > 0)
        {
            box.SelectedIndex = 0;
        }
    }
}
