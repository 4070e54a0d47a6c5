/*
 * Lets a user view, add and print the timed blocks of one event's schedule, each pairing a group,
 * day, start and end time, room and teacher. When the form is first shown, Reload fills the group
 * and room choices and the block list from the databases, and ShowRows turns the blocks into list
 * text plus a conflict warning. AddBlock checks permission and input, refuses a block that clashes
 * with the loaded rows, saves it, then reloads everything. Print formats the loaded rows by group,
 * room or volunteer. The sample mode fills the fields by hand and skips all loading and saving.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

public class FormVbsSchedule : Form
{
    /// <summary>
    /// Event whose groups and blocks are read and written; fixed for the form's lifetime.
    /// </summary>
    private readonly int _eventId;
    /// <summary>
    /// Set by ShowSample before the form is shown; it blocks Reload on Shown and turns AddBlock
    /// into a no-op.
    /// </summary>
    private bool _sample;
    private readonly ListBox _blocks = new();
    private readonly ComboBox _group = new();
    private readonly DateTimePicker _day = new();
    private readonly DateTimePicker _start = new();
    private readonly DateTimePicker _end = new();
    private readonly ComboBox _room = new();
    private readonly TextBox _teacher = new();
    private readonly Label _conflict = new();
    /// <summary>
    /// Blocks as last loaded; conflict checks and printing work on this list, not on fresh database
    /// reads.
    /// </summary>
    private List<VbsBlockDraft> _rows = new();
    /// <summary>
    /// Kept in the same order as the items of _group, so a combo index picks the matching group
    /// here.
    /// </summary>
    private List<VbsGroupDraft> _groups = new();

    public FormVbsSchedule(int eventId)
    {
        LorleVelToolTips.Set(_blocks, "VbsSchedule_ListBlocks_ToolTip", false);
        LorleVelToolTips.Set(_group, "VbsSchedule_ComboGroup_ToolTip", false);
        LorleVelToolTips.Set(_day, "VbsSchedule_Day_ToolTip", false);
        LorleVelToolTips.Set(_start, "VbsSchedule_Start_ToolTip", false);
        LorleVelToolTips.Set(_end, "VbsSchedule_End_ToolTip", false);
        LorleVelToolTips.Set(_room, "VbsSchedule_ComboRoom_ToolTip", false);
        LorleVelToolTips.Set(_teacher, "VbsSchedule_TextTeacher_ToolTip", false);
        LorleVelToolTips.Attach(this);
        _eventId = eventId;
        VbsFormChrome.Build(this, "VbsSch_Form_Text", "VbsSch_Form_Text", out var scroll, out var bottom, out var help, out var cancel);
        help.Click += (_, _) => PrineZo.HelpForms.FormGeneralHelp.Show(this, Strings.Get("VbsSch_Form_Text"), Strings.Get("VbsSch_Help"), "Monthly calendar", null, null);
        cancel.Click += (_, _) => Close();
        var add = VbsFormChrome.Pill("ButtonAddBlock", Strings.Get("VbsSch_Add"), 16, 12, 240);
        add.IsPrimary = true;
        add.Click += (_, _) => AddBlock();
        bottom.Controls.Add(add);
        var byGroup = VbsFormChrome.Pill("ButtonPrintByGroup", Strings.Get("VbsSch_PrintGroup"), 268, 12, 160);
        byGroup.Click += (_, _) => Print("group");
        var byRoom = VbsFormChrome.Pill("ButtonPrintByRoom", Strings.Get("VbsSch_PrintRoom"), 440, 12, 150);
        byRoom.Click += (_, _) => Print("room");
        var byVolunteer = VbsFormChrome.Pill("ButtonPrintByVolunteer", Strings.Get("VbsSch_PrintVolunteer"), 602, 12, 160);
        byVolunteer.Click += (_, _) => Print("volunteer");
        bottom.Controls.Add(byGroup);
        bottom.Controls.Add(byRoom);
        bottom.Controls.Add(byVolunteer);

        _blocks.Name = "ListBlocks";
        _blocks.Font = new Font("Segoe UI", 14F);
        _blocks.Location = new Point(24, 16);
        _blocks.Size = new Size(1032, 280);
        scroll.Controls.Add(_blocks);
        scroll.Controls.Add(VbsFormChrome.Caption("LabelGroup", Strings.Get("VbsSch_Group"), 24, 316, 120));
        _group.Name = "ComboGroup";
        _group.DropDownStyle = ComboBoxStyle.DropDownList;
        _group.Font = new Font("Segoe UI", 14F);
        _group.Location = new Point(150, 312);
        _group.Size = new Size(280, 36);
        scroll.Controls.Add(_group);
        Configure(_day, "DateBlock", 450, 312, false);
        Configure(_start, "TimeStart", 660, 312, true);
        Configure(_end, "TimeEnd", 850, 312, true);
        scroll.Controls.Add(_day);
        scroll.Controls.Add(_start);
        scroll.Controls.Add(_end);

        scroll.Controls.Add(VbsFormChrome.Caption("LabelRoom", Strings.Get("VbsSch_Room"), 24, 368, 120));
        _room.Name = "ComboRoom";
        _room.Font = new Font("Segoe UI", 14F);
        _room.Location = new Point(150, 364);
        _room.Size = new Size(400, 36);
        scroll.Controls.Add(_room);
        scroll.Controls.Add(VbsFormChrome.Caption("LabelTeacher", Strings.Get("VbsSch_Teacher"), 570, 368, 140));
        _teacher.Name = "TextTeacher";
        _teacher.Font = new Font("Segoe UI", 14F);
        _teacher.Location = new Point(720, 364);
        _teacher.Size = new Size(336, 32);
        scroll.Controls.Add(_teacher);
        _conflict.Name = "LabelConflict";
        _conflict.Font = new Font("Segoe UI", 14F);
        _conflict.ForeColor = Color.Maroon;
        _conflict.Location = new Point(24, 420);
        _conflict.Size = new Size(1032, 64);
        scroll.Controls.Add(_conflict);
        VbsFormChrome.Finish(this);
        // Loading waits until the form is shown, so ShowSample can set _sample after construction
        // and keep its preset fields from being replaced.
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
        using var form = new FormVbsSchedule(eventId);
        OwnedDialog.ShowDialogInFront(owner, form);
    }

    public static void ShowSample(Form owner)
    {
        var form = new FormVbsSchedule(4);
        // Must be set before the form is shown, because the Shown handler reads it.
        form._sample = true;
        form._groups = FormVbs.SampleEvent().Groups;
        // Only the first group is listed, so combo index 0 still matches _groups[0].
        form._group.Items.Add(form._groups[0].Name);
        form._group.SelectedIndex = 0;
        form._room.Items.Add("Fellowship Hall");
        form._room.Text = "Fellowship Hall";
        form._teacher.Text = "Riley Chen";
        form._rows = new List<VbsBlockDraft>
        {
            new()
            {
                GroupName = "Kindergarten",
                BlockDate = new DateTime(2026, 6, 8),
                Start = new TimeSpan(9, 0, 0),
                End = new TimeSpan(9, 45, 0),
                RoomName = "Fellowship Hall",
                TeacherName = "Riley Chen"
            }
        };
        form.ShowRows();
        ScreenshotSampleWindow.Show(form, owner);
    }

    private void Reload()
    {
        var model = PrineZoDatabase.Instance.GetVbsEvent(_eventId);
        // A missing event yields an empty group list rather than null, so the loop and AddBlock's
        // index lookup still work.
        _groups = model?.Groups ?? new List<VbsGroupDraft>();
        _group.Items.Clear();
        foreach (var item in _groups)
        {
            _group.Items.Add(item.Name);
        }
        // Selecting the first group keeps SelectedIndex valid whenever groups exist; with none it
        // stays -1 and AddBlock asks for input.
        if (_group.Items.Count > 0)
        {
            _group.SelectedIndex = 0;
        }
        _room.Items.Clear();
        // A failure to read facilities is logged and leaves the room list empty; the room box
        // still accepts typed text.
        try
        {
            foreach (var facility in new FacilitiesDatabase().GetAllFacilities())
            {
                // Facilities with blank names are skipped so no empty entry appears in the room
                // list.
                if (!string.IsNullOrWhiteSpace(facility.FacilityName))
                {
                    _room.Items.Add(facility.FacilityName);
                }
            }
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogError("VBS could not list facility rooms.", error);
        }
        _rows = PrineZoDatabase.Instance.ListVbsBlocks(_eventId);
        ShowRows();
    }

    private void ShowRows()
    {
        _blocks.Items.Clear();
        foreach (var item in _rows)
        {
            // Each row reads as date, start–end, group, room, teacher; for example 2026-06-08
            // 09:00–09:45 followed by the names.
            _blocks.Items.Add(item.BlockDate.ToString("yyyy-MM-dd") + "  " + item.Start.ToString(@"hh\:mm") + "–" + item.End.ToString(@"hh\:mm") + "  " + item.GroupName + "  " + item.RoomName + "  " + item.TeacherName);
        }
        // Conflicts are worked out on every refresh, so the warning always matches the rows just
        // listed.
        var conflicts = VbsRules.Conflicts(_rows);
        // With no conflicts the label is cleared; otherwise each conflict adds a room message when
        // its code is "room" and the teacher message for any other code.
        _conflict.Text = conflicts.Count == 0
            ? string.Empty
            : string.Join("  ", conflicts.Select(item => item.Code == "room" ? Strings.Get("VbsSch_RoomConflict") : Strings.Get("VbsSch_TeacherConflict")));
    }

    private void AddBlock()
    {
        if (_sample || !Manage())
        {
            return;
        }
        // A group must be chosen and both room and teacher filled; whitespace alone counts as
        // empty.
        if (_group.SelectedIndex < 0 || string.IsNullOrWhiteSpace(_room.Text) || string.IsNullOrWhiteSpace(_teacher.Text))
        {
            VbsFormChrome.Tell(this, Strings.Get("VbsSch_NeedBlock"));
            return;
        }
        // Valid because _group's items were added in the same order as _groups.
        var group = _groups[_group.SelectedIndex];
        // The day comes only from the date picker and the times only from the time pickers, so the
        // date part of the start and end pickers is ignored.
        var block = new VbsBlockDraft
        {
            EventId = _eventId,
            GroupId = group.GroupId,
            GroupName = group.Name,
            BlockDate = _day.Value.Date,
            Start = _start.Value.TimeOfDay,
            End = _end.Value.TimeOfDay,
            RoomName = _room.Text.Trim(),
            TeacherName = _teacher.Text.Trim()
        };
        // Equal times are rejected too: 9:00 to 9:00 fails, as does 9:45 to 9:00.
        if (block.End <= block.Start)
        {
            VbsFormChrome.Tell(this, Strings.Get("VbsEvent_NeedHours"));
            return;
        }
        // Checked against the in-memory rows, which stay current because every successful insert
        // is followed by Reload.
        if (VbsRules.HasConflict(_rows, block))
        {
            VbsFormChrome.Tell(this, Strings.Get("VbsSch_Conflict"));
            return;
        }
        // A returned id of zero or less means the insert failed, and the list is left as it was.
        if (PrineZoDatabase.Instance.InsertVbsBlock(block) <= 0)
        {
            VbsFormChrome.Tell(this, Strings.Get("Vbs_NotSaved"));
            return;
        }
        Reload();
    }

    private void Print(string groupBy)
    {
        // The text is built once from the loaded rows and captured by the page handler below.
        var text = VbsRules.SchedulePrint(_rows, groupBy);
        try
        {
            var document = new PrintDocument();
            document.DocumentName = Strings.Get("VbsSch_Form_Text");
            document.PrintPage += (_, args) =>
            {
                // Everything is drawn on a single page inside the margins, in the form's own font.
                args.Graphics?.DrawString(text, Font, Brushes.Black, args.MarginBounds);
                // Only one page is ever requested.
                args.HasMorePages = false;
            };
            TestRun.TryPrint(document);
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogError("The VBS schedule could not be printed.", error);
            // On a print failure the schedule text is shown in a message instead, or an
            // empty-schedule note when there is no text.
            VbsFormChrome.Tell(this, text.Length == 0 ? Strings.Get("VbsSch_Empty") : text);
        }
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

    private static void Configure(DateTimePicker picker, string name, int x, int y, bool time)
    {
        picker.Name = name;
        picker.Font = new Font("Segoe UI", 14F);
        // Time pickers show hours with up-down arrows; the date picker uses the short date format
        // with a drop-down.
        picker.Format = time ? DateTimePickerFormat.Time : DateTimePickerFormat.Short;
        picker.ShowUpDown = time;
        picker.Location = new Point(x, y);
        picker.Size = new Size(time ? 150 : 180, 36);
    }
}
