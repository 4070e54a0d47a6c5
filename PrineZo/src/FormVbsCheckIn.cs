/*
 * Runs a check-in screen for one event's children. Choosing a day makes Reload ensure a session
 * exists for that event and date, fetch its roster into _rows, and let ShowRows fill the list and
 * the per-group counts. Check-in and check-out act on the list's selected index, which TrySelected
 * maps back into _rows, so the list and _rows must stay in the same order. After each saved change
 * the headcount is asked to update and the roster reloads. A phone station beside the list starts
 * once the form is shown and is disposed when it closes, while the sample flag skips every
 * database step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo;

public class FormVbsCheckIn : Form
{
    /// <summary>
    /// Fixed for the form's life; passed with the chosen date to every session and roster call and
    /// to the phone station's key.
    /// </summary>
    private readonly int _eventId;
    private readonly DateTimePicker _day = new DateTimePicker();
    private readonly ListBox _roster = new ListBox();
    private readonly TextBox _release = new TextBox();
    private readonly Label _counts = new Label();
    /// <summary>
    /// Replaced whole on each reload; its order must match the list's items, because selection is
    /// looked up by index.
    /// </summary>
    private List<VbsRosterRow> _rows = new List<VbsRosterRow>();
    private bool _sample;        // a made-up page for the guide, never saved
    private PhoneCheckInScreen? _phone;

    public FormVbsCheckIn(int eventId)
    {
        PrineZo.UI.LorleVelToolTips.Set(_day, "VbsCheckIn_DateSession_ToolTip");
        PrineZo.UI.LorleVelToolTips.Set(_roster, "VbsCheckIn_ListRoster_ToolTip");
        PrineZo.UI.LorleVelToolTips.Set(_release, "VbsCheckIn_TextRelease_ToolTip");
        PrineZo.UI.LorleVelToolTips.Attach(this);
        _eventId = eventId;
        VbsFormChrome.Build(this, "VbsIn_Form_Text", "VbsIn_Form_Text", out var content,
            out var bar, out var helpButton, out var closeButton);
        helpButton.Click += (_, _) => HelpForms.FormGeneralHelp.Show(this, Strings.Get("VbsIn_Form_Text"),
            Strings.Get("VbsIn_Help"), "Children and check-in");
        closeButton.Click += (_, _) => Close();

        var checkIn = VbsFormChrome.Pill("ButtonCheckInChild", Strings.Get("VbsIn_CheckIn"), 16, 12, 240);
        checkIn.IsPrimary = true;
        checkIn.Click += (_, _) => CheckIn();
        var checkOut = VbsFormChrome.Pill("ButtonCheckOutChild", Strings.Get("VbsIn_CheckOut"), 268, 12, 240);
        checkOut.Click += (_, _) => CheckOut();
        bar.Controls.Add(checkIn);
        bar.Controls.Add(checkOut);

        _day.Name = "DateSession";
        _day.Font = new Font("Segoe UI", 14f);
        _day.Format = DateTimePickerFormat.Short;
        _day.Location = new Point(220, 16);
        _day.Size = new Size(200, 36);
        // Changing the date reloads at once, so check-in and check-out always use the session of
        // the date shown.
        _day.ValueChanged += (_, _) => Reload();
        content.Controls.Add(VbsFormChrome.Caption("LabelDay", Strings.Get("VbsIn_Day"), 24, 20, 180));
        content.Controls.Add(_day);

        _roster.Name = "ListRoster";
        _roster.Font = new Font("Segoe UI", 14f);
        _roster.Location = new Point(24, 68);
        _roster.Size = new Size(760, 400);
        content.Controls.Add(_roster);

        content.Controls.Add(VbsFormChrome.Caption("LabelRelease", Strings.Get("VbsIn_Release"), 24, 484, 420));
        _release.Name = "TextRelease"; _release.Font = new Font("Segoe UI", 14f); _release.Location = new Point(460, 480); _release.Size = new Size(400, 32);
        content.Controls.Add(_release);

        var stationPhone = new PictureBox
        {
            Name = "PicturePhoneQr",
            Location = new Point(800, 68),
            Size = new Size(220, 160),
            SizeMode = PictureBoxSizeMode.Zoom,
            Visible = false
        };
        var stationCaption = new Label
        {
            Name = "LabelPhoneQr",
            Text = Strings.Get("PhoneCheckIn_ScanCaption"),
            Location = new Point(800, 236),
            Size = new Size(240, 72),
            Visible = false
        };
        var phoneStatus = new Label
        {
            Name = "LabelPhoneStatus",
            Font = new Font("Segoe UI", 14f),
            ForeColor = PrineZo.UI.RockTheme.Label,
            Location = new Point(800, 320),
            Size = new Size(240, 72)
        };
        content.Controls.Add(stationPhone);
        content.Controls.Add(stationCaption);
        content.Controls.Add(phoneStatus);
        // The station's key is read through a callback, so it always carries the current date,
        // formatted with the invariant culture so the user's locale cannot change the text.
        _phone = new PhoneCheckInScreen(this, stationPhone, stationCaption,
            text => phoneStatus.Text = text,
            () => ("vbs", _eventId, _day.Value.ToString("yyyy-MM-dd",
                System.Globalization.CultureInfo.InvariantCulture)));
        FormClosed += (_, _) => _phone?.Dispose();

        _counts.Name = "LabelCounts"; _counts.Font = new Font("Segoe UI", 14f); _counts.Location = new Point(24, 532);
        _counts.Size = new Size(1032, 80);
        content.Controls.Add(_counts);

        VbsFormChrome.Finish(this);

        // Loading waits until the form is shown, so the sample flag set after construction is
        // already in place and a sample never touches the database or starts the phone station.
        Shown += (_, _) =>
        {
            if (!_sample)
            {
                Reload();
                _phone?.Start();
            }
        };
    }

    public static void Open(IWin32Window owner, int eventId)
    {
        // The form is disposed once the modal dialog returns.
        using var form = new FormVbsCheckIn(eventId);
        OwnedDialog.ShowDialogInFront(owner, form);
    }

    /// <summary>A made-up page for the guide. Nothing is saved.</summary>
    public static void ShowSample(Form owner)
    {
        // The object initializer can set the private flag because this code is inside the class.
        var form = new FormVbsCheckIn(4) { _sample = true };
        form._rows = new List<VbsRosterRow>
        {
            new()
            {
                ChildId = 3, GroupName = "Kindergarten", ChildName = "Sam Lee",
                Allergies = "Peanuts", MedicalNotes = "Inhaler", Pickups = { "Jordan Lee" }
            }
        };
        // Rows are shown directly, since Reload returns early for a sample.
        form.ShowRows();
        ScreenshotSampleWindow.Show(form, owner);
    }

    /// <summary>Load the roster for the chosen day, making the session if it must be.</summary>
    private void Reload()
    {
        if (_sample)
        {
            return;
        }
        var session = PrineZoDatabase.Instance.EnsureVbsSession(_eventId, _day.Value.Date);
        // A session id of zero or less gives an empty roster, so no children are listed and the
        // still-here count is computed on no rows.
        _rows = session > 0 ? PrineZoDatabase.Instance.VbsRoster(_eventId, _day.Value.Date) : new List<VbsRosterRow>();
        ShowRows();
    }

    private void ShowRows()
    {
        _roster.Items.Clear();
        foreach (var row in _rows)
        {
            // Checked out wins over checked in, so a child with both flags set shows as out.
            var state = row.CheckedOut ? Strings.Get("VbsIn_Out")
                : row.CheckedIn ? Strings.Get("VbsIn_In") : Strings.Get("VbsIn_Waiting");
            _roster.Items.Add($"{row.GroupName}  {row.ChildName}  {state}");
        }

        var counts = new System.Text.StringBuilder();
        foreach (var (group, number) in VbsRules.AttendanceByGroup(_rows))
        {
            counts.AppendLine($"{group}: {number}");
        }
        // The still-here line always comes last; Trim drops surrounding whitespace, so with no
        // groups only that line remains.
        counts.Append(Strings.Get("VbsIn_StillHere") + " " + VbsRules.StillCheckedIn(_rows));
        _counts.Text = counts.ToString().Trim();

        // Clearing the items leaves nothing selected, so after each reload the first row is
        // selected again and the buttons can act without a click.
        if (_roster.Items.Count > 0 && _roster.SelectedIndex < 0)
        {
            _roster.SelectedIndex = 0;
        }
    }

    private void CheckIn()
    {
        if (_sample || !TrySelected(out var row))
        {
            return;
        }
        // The session is ensured again here rather than taken from the last reload.
        var session = PrineZoDatabase.Instance.EnsureVbsSession(_eventId, _day.Value.Date);
        var taken = PrineZoDatabase.Instance.VbsTagsInUse(session);
        // The next tag is picked with the tags already used in this session and the shared random
        // generator.
        var tag = VbsRules.NextTag(taken, Random.Shared);

        var id = PrineZoDatabase.Instance.CheckInVbsChild(session, row.ChildId, row.GroupId, tag);
        // A non-positive id means the check-in was not saved, so no labels print and the roster is
        // not reloaded.
        if (id <= 0)
        {
            VbsFormChrome.Tell(this, Strings.Get("Vbs_NotSaved"));
            return;
        }
        // The labels carry the returned record id as their tag text.
        PrintTags(row, id.ToString());
        PrineZo.StageHeadcount.RequestUpdate();
        Reload();
    }

    private void CheckOut()
    {
        if (_sample || !TrySelected(out var row))
        {
            return;
        }
        // Only a child who is checked in and not yet checked out can be released.
        if (!row.CheckedIn || row.CheckedOut)
        {
            VbsFormChrome.Tell(this, Strings.Get("VbsIn_NotIn"));
            return;
        }
        // On a mismatch nothing is saved and the typed release text is kept for correction.
        if (!VbsRules.MayCheckOut(_release.Text, row.MatchingNumber, _release.Text, row.Pickups))
        {
            VbsFormChrome.Tell(this, Strings.Get("VbsIn_NoMatch"));
            return;
        }
        var session = PrineZoDatabase.Instance.EnsureVbsSession(_eventId, _day.Value.Date);
        if (!PrineZoDatabase.Instance.CheckOutVbsChild(session, row.ChildId))
        {
            VbsFormChrome.Tell(this, Strings.Get("Vbs_NotSaved"));
            return;
        }
        // The release text is cleared only after the check-out is saved.
        _release.Clear();
        PrineZo.StageHeadcount.RequestUpdate();
        Reload();
    }

    /// <summary>A child label and a pickup label, both for the first pickup name.</summary>
    private void PrintTags(VbsRosterRow row, string tag)
    {
        // With no pickup names, an empty string is printed in their place.
        var pickup = row.Pickups.FirstOrDefault() ?? string.Empty;
        var notes = VbsRules.LabelNotes(row.Allergies, row.MedicalNotes);
        // A print failure is logged and shown to the user, but the check-in is already saved;
        // CheckIn still goes on to update the headcount and reload.
        try
        {
            using var printer = new FormLabelPrinter();
            printer.PrintEventChildTag(row.ChildName, pickup, tag, notes);
            printer.PrintEventPickupTag(row.ChildName, pickup, tag);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("A VBS label could not be printed.", ex);
            VbsFormChrome.Tell(this, Strings.Get("VbsIn_LabelFailed"));
        }
    }

    private bool TrySelected(out VbsRosterRow row)
    {
        // The out value is set before any check, so it is assigned even when false is returned;
        // callers don't use it then.
        row = new VbsRosterRow();
        // The upper bound also catches a list that is out of step with _rows.
        if (_roster.SelectedIndex < 0 || _roster.SelectedIndex >= _rows.Count)
        {
            VbsFormChrome.Tell(this, Strings.Get("VbsIn_Pick"));
            return false;
        }
        row = _rows[_roster.SelectedIndex];
        return true;
    }
}
