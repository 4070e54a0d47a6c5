/*
 * Runs a Windows Forms page for milestone records: a list of saved milestones, and an editor for
 * type, date and times, place, people with roles, officiant, notes, photos and two toggles. The
 * constructor builds the controls, swaps in the name pickers, fills the type and place lists and
 * loads the list. Each load goes through ShowMilestone or ShowBlank, which copy a record into both
 * the controls and the private fields. ReadEditor rebuilds a whole record from those two sources,
 * and SaveCurrent checks it, writes it and reloads with the saved row selected. The announce,
 * slide and calendar actions call SaveCurrent and then act on _editingId. The _loading flag makes
 * change handlers ignore changes the code makes itself.
 */
using PrineZo.CustomControls;
using PrineZo.HelpForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms;

public class FormMilestones : Form
{
    /// <summary>
    /// Index-aligned with ListBoxMilestones: row i of the list box shows _milestones[i], and the
    /// selection handler reads the record by that index. LoadMilestones always clears and refills
    /// both together.
    /// </summary>
    private readonly List<MilestoneRecord> _milestones = [];
    /// <summary>
    /// Working copy of the shown record's people, index-aligned with the rows of ListBoxPeople so
    /// that removal by selected index hits the matching entry.
    /// </summary>
    private readonly List<MilestonePerson> _people = [];
    /// <summary>
    /// Working copy of the shown record's photos, index-aligned with the rows of ListBoxPhotos in
    /// the same way as _people.
    /// </summary>
    private readonly List<MilestonePhoto> _photos = [];
    /// <summary>
    /// Name-and-contact picker for people added to the record. ButtonAddPerson reads its
    /// DisplayName and PersonId, and ShowBlank and ShowMilestone clear it.
    /// </summary>
    private readonly PersonNameContactControl _personPicker = new();
    /// <summary>
    /// Picker for the officiant. Its PersonChosen and NamesChanged events, wired in
    /// InstallPersonPickers, keep _officiantPersonId and the hidden LabelOfficiantName in step with
    /// it.
    /// </summary>
    private readonly PersonNameContactControl _officiantPicker = new();
    /// <summary>
    /// False when the last List call returned null. SaveCurrent then refuses to save, so a failed
    /// read cannot be followed by writes against an empty list.
    /// </summary>
    private bool _listLoaded;
    /// <summary>
    /// Starts true so that change events raised while the constructor fills controls are ignored.
    /// Examples are FillPlaces selecting index 0 and the officiant picker's name events. In design
    /// mode the constructor returns early and the flag stays true.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Id of the record in the editor. Zero means a new, unsaved record, and ReadEditor passes it
    /// as the record Id. After SaveCurrent reloads the list, ShowMilestone sets it to the saved id,
    /// and the announce, slide and calendar actions depend on that.
    /// </summary>
    private int _editingId;
    /// <summary>
    /// Ids of the linked calendar entry, reservation and public event. No control shows them, so
    /// they are carried through ReadEditor to let a later save keep the links.
    /// </summary>
    private int? _calendarEventId;
    private int? _reservationId;
    private string _publicEventId = string.Empty;
    /// <summary>
    /// Announcement state set by ButtonAnnounce. No control shows it; it is only carried through
    /// ReadEditor into each save.
    /// </summary>
    private bool _announceOnSunday;
    private DateTime? _announcementSunday;
    /// <summary>
    /// Slide request state set by ButtonMakeSlide, carried through saves in the same way as the
    /// announcement fields.
    /// </summary>
    private bool _slideRequested;
    private string _slideDeck = string.Empty;
    /// <summary>
    /// Name and id from the last add attempt. TextBoxPersonName_TextChanged drops the id once the
    /// hidden name box no longer matches _pendingPersonName.
    /// </summary>
    private string _pendingPersonName = string.Empty;
    private int _pendingPersonId;
    /// <summary>
    /// Person id of the officiant, or 0 when none is linked. ReadEditor turns any value of 0 or
    /// less into a null OfficiantPersonId.
    /// </summary>
    private int _officiantPersonId;
    /// <summary>
    /// All controls below are created in InitializeComponent. The null! initializers only silence
    /// nullable warnings until then.
    /// </summary>
    private Label LabelList = null!;
    private ListBox ListBoxMilestones = null!;
    private Label LabelType = null!;
    private ComboBox ComboBoxType = null!;
    private Label LabelDate = null!;
    private DateTimePicker DateTimePickerDate = null!;
    private Label LabelStart = null!;
    private DateTimePicker DateTimePickerStart = null!;
    private Label LabelEnd = null!;
    private DateTimePicker DateTimePickerEnd = null!;
    private Label LabelLocation = null!;
    private ComboBox ComboBoxLocation = null!;
    private Label LabelRoom = null!;
    private ComboBox ComboBoxRoom = null!;
    private Label LabelOffCampus = null!;
    private TextBox TextBoxOffCampus = null!;
    private Label LabelPeople = null!;
    private ListBox ListBoxPeople = null!;
    private Label LabelName = null!;
    private TextBox TextBoxPersonName = null!;
    private Label LabelRole = null!;
    private ComboBox ComboBoxRole = null!;
    private RockPillButton ButtonChoosePerson = null!;
    private RockPillButton ButtonAddPerson = null!;
    private RockPillButton ButtonRemovePerson = null!;
    private Label LabelOfficiant = null!;
    private Label LabelOfficiantValue = null!;
    /// <summary>
    /// Hidden 1×1 label that serves as a holder for the officiant's name. RefreshOfficiant and
    /// ReadEditor read its Text, and the officiant methods write it.
    /// </summary>
    private Label LabelOfficiantName = null!;
    private RockPillButton ButtonChooseOfficiant = null!;
    private RockPillButton ButtonClearOfficiant = null!;
    private Label LabelNotes = null!;
    private TextBox TextBoxNotes = null!;
    private Label LabelPhotos = null!;
    private ListBox ListBoxPhotos = null!;
    private RockPillButton ButtonAddPhoto = null!;
    private RockPillButton ButtonRemovePhoto = null!;
    private RockToggle ToggleBulletin = null!;
    private RockToggle TogglePublic = null!;
    private RockPillButton ButtonNew = null!;
    private RockPillButton ButtonRemove = null!;
    private RockPillButton ButtonSave = null!;
    private RockPillButton ButtonAnnounce = null!;
    private RockPillButton ButtonMakeSlide = null!;
    private RockPillButton ButtonAddCalendar = null!;
    private RockHeaderBar RockHeaderBar = null!;
    private Label LabelBrand = null!;
    private Label LabelPageTitle = null!;
    private Panel PanelBody = null!;
    private RockBottomBar RockBottomBar = null!;
    private RockPillButton ButtonHelp = null!;
    private RockPillButton ButtonClose = null!;
    private IContainer components = null!;

    /// <summary>
    /// The order matters. Types and places must be in their combo boxes before LoadMilestones,
    /// because SelectType and SelectPlace search those items by key and id.
    /// </summary>
    public FormMilestones()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);

        // In the designer, stop before any database reads.
        if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
        {
            return;
        }

        InstallPersonPickers();
        FillTypes();
        FillPlaces();
        // With selectId 0 and selectFirstWhenMissing false, no row is selected, so the page opens
        // on a blank new record.
        LoadMilestones(0, false);
    }

    /// <summary>
    /// Hide the plain name boxes and put the shared name-and-contact picker in their place. The
    /// boxes left behind stay alive for the rest of the page's code, which fills and reads them.
    /// </summary>
    private void InstallPersonPickers()
    {
        TextBoxPersonName.Visible = false;
        ButtonChoosePerson.Visible = false;
        ButtonChooseOfficiant.Visible = false;

        // The role row and the add button move down from their designer tops (260 and 308) to
        // leave room for the person picker placed at top 184 in the same column.
        LabelRole.Top = 268;
        ComboBoxRole.Top = 300;
        ButtonAddPerson.Top = 348;

        // The photo list shrinks to 64 high and its buttons move to top 588. That puts their
        // bottom edge at 588 + 48 = 636, above the toggles at top 648.
        LabelPhotos.Top = 488;
        ListBoxPhotos.Top = 516;
        ListBoxPhotos.Height = 64;
        ButtonAddPhoto.Top = 588;
        ButtonRemovePhoto.Top = 588;

        _personPicker.Name = "PersonPicker";
        _personPicker.PlaceNamesOnly(PanelBody, 848, 184, 500);

        _officiantPicker.Name = "OfficiantPicker";
        _officiantPicker.PlaceNamesOnly(PanelBody, 848, 404, 400);

        // The clear button sits at the same top, 404, as the officiant picker, to the right of it.
        ButtonClearOfficiant.Location = new Point(1264, 404);
        ButtonClearOfficiant.Size = new Size(280, 48);

        // Picking a listed person fills in a linked officiant. Typing names only copies the typed
        // text and whatever id the picker holds.
        _officiantPicker.PersonChosen += (_, __) => ApplyChosenOfficiant();
        _officiantPicker.NamesChanged += (_, __) => SyncTypedOfficiant();
    }

    /// <summary>
    /// Lists the catalog types in catalog order and selects the first. That selection raises
    /// ComboBoxType_SelectedIndexChanged, which fills the role list and sets the slide button text.
    /// </summary>
    private void FillTypes()
    {
        ComboBoxType.Items.Clear();
        foreach (var type in MilestoneCatalog.All)
        {
            ComboBoxType.Items.Add(type);
        }

        if (ComboBoxType.Items.Count > 0)
        {
            ComboBoxType.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Index 0 is always the off-campus choice. SelectPlace, ShowBlank and ApplyPlaceEditors rely
    /// on that position. Facilities with an id of 0 or less, or a blank name, are left out.
    /// </summary>
    private void FillPlaces()
    {
        ComboBoxLocation.Items.Clear();
        ComboBoxLocation.Items.Add(new PlaceChoice { OffCampus = true, Caption = Strings.Get("Milestones_OffCampus_Text") });

        try
        {
            foreach (var facility in new FacilitiesDatabase().GetAllFacilities())
            {
                if (facility.FacilityId > 0 && !string.IsNullOrWhiteSpace(facility.FacilityName))
                {
                    ComboBoxLocation.Items.Add(new PlaceChoice
                    {
                        FacilityId = facility.FacilityId,
                        Caption = facility.FacilityName.Trim(),
                    });
                }
            }
        }
        catch (Exception exception)
        {
            // If the read fails, the list keeps only the off-campus choice. Every milestone then
            // loads and saves as off-campus.
            SimpleFileLogger.LogError("Could not read facilities for milestones.", exception);
        }

        ComboBoxLocation.SelectedIndex = 0;
    }

    /// <summary>
    /// Reloads all milestones, rebuilds _milestones and the list box together, then shows the row
    /// whose Id equals selectId. If selectId is 0 or not found, it shows row 0 when
    /// selectFirstWhenMissing is set and there is at least one row; otherwise it shows a blank
    /// editor. For example, after a delete, LoadMilestones(0, true) shows the first remaining row,
    /// or a blank editor if none remain.
    /// </summary>
    private void LoadMilestones(int selectId, bool selectFirstWhenMissing)
    {
        // Setting the list selection below raises SelectedIndexChanged. With _loading set, that
        // handler returns, so the record is shown once and the place and start-time handlers do
        // not rewrite the loaded values.
        _loading = true;
        try
        {
            var rows = MilestonesDatabase.Instance.List();
            _milestones.Clear();
            ListBoxMilestones.Items.Clear();
            // A null result is taken as a failed read, unlike an empty list. _listLoaded stays
            // false so that SaveCurrent refuses to save.
            if (rows is null)
            {
                _listLoaded = false;
                ShowBlank();
                return;
            }

            _listLoaded = true;
            _milestones.AddRange(rows);
            foreach (var row in _milestones)
            {
                ListBoxMilestones.Items.Add(ListLine(row));
            }

            var index = selectId > 0 ? _milestones.FindIndex(row => row.Id == selectId) : -1;
            if (index < 0 && selectFirstWhenMissing && _milestones.Count > 0)
            {
                index = 0;
            }

            if (index >= 0)
            {
                ListBoxMilestones.SelectedIndex = index;
                ShowMilestone(_milestones[index]);
            }
            else
            {
                ListBoxMilestones.ClearSelected();
                ShowBlank();
            }
        }
        finally
        {
            // Cleared in finally so that an exception from the database does not leave every
            // change handler switched off.
            _loading = false;
        }
    }

    /// <summary>
    /// The list text is the event title followed by an em dash and the start date as a short month,
    /// day and year. If the catalog has no type for the key, the raw TypeKey stands in for the type
    /// name; an empty title becomes the unnamed text.
    /// </summary>
    private static string ListLine(MilestoneRecord milestone)
    {
        var type = MilestoneCatalog.Find(milestone.TypeKey);
        var typeName = type?.Display ?? milestone.TypeKey;
        var title = MilestoneCatalog.EventTitle(typeName, milestone.Names);
        if (title.Length == 0)
        {
            title = Strings.Get("Milestones_Unnamed");
        }

        return title + " — " + milestone.StartsAt.ToString("MMM d, yyyy", CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Resets every field that ReadEditor carries. This makes the next save create a new record
    /// with Id 0, with no calendar, reservation, public event, announcement or slide state left
    /// over from the previous record.
    /// </summary>
    private void ShowBlank()
    {
        _editingId = 0;
        _calendarEventId = null;
        _reservationId = null;
        _publicEventId = string.Empty;
        _announceOnSunday = false;
        _announcementSunday = null;
        _slideRequested = false;
        _slideDeck = string.Empty;
        _officiantPersonId = 0;
        _pendingPersonId = 0;
        _pendingPersonName = string.Empty;
        _people.Clear();
        _photos.Clear();

        if (ComboBoxType.Items.Count > 0)
        {
            ComboBoxType.SelectedIndex = 0;
        }

        // The default slot is 2 PM to 4 PM today: the date picker gets today's date, start gets
        // 14:00 and end gets 16:00.
        var when = DateTime.Today.AddHours(14);
        DateTimePickerDate.Value = when.Date;
        DateTimePickerStart.Value = when;
        DateTimePickerEnd.Value = when.AddHours(2);
        ComboBoxLocation.SelectedIndex = 0;
        TextBoxOffCampus.Text = string.Empty;
        TextBoxPersonName.Text = string.Empty;
        _personPicker.ClearPerson();
        _officiantPicker.ClearPerson();
        LabelOfficiantName.Text = string.Empty;
        TextBoxNotes.Text = string.Empty;
        ToggleBulletin.Checked = false;
        TogglePublic.Checked = false;

        RefreshPeople();
        RefreshPhotos();
        RefreshOfficiant();
        RefreshSlideButton();
        ApplyPlaceEditors();
    }

    /// <summary>
    /// Copies a stored record into the private fields first, then into the controls. The refresh
    /// calls at the end redraw the lists and the officiant text from those fields.
    /// </summary>
    private void ShowMilestone(MilestoneRecord milestone)
    {
        _editingId = milestone.Id;
        _calendarEventId = milestone.CalendarEventId;
        _reservationId = milestone.ReservationId;
        _publicEventId = milestone.PublicGoogleEventId ?? string.Empty;
        _announceOnSunday = milestone.AnnounceOnSunday;
        _announcementSunday = milestone.AnnouncementSunday;
        _slideRequested = milestone.SlideRequested;
        _slideDeck = milestone.SlideDeck ?? string.Empty;
        _officiantPersonId = milestone.OfficiantPersonId ?? 0;
        // The pending add is dropped so that an id picked while editing another record cannot be
        // attached to this one.
        _pendingPersonId = 0;
        _pendingPersonName = string.Empty;

        _people.Clear();
        _people.AddRange(milestone.People);
        _photos.Clear();
        _photos.AddRange(milestone.Photos);

        // Selecting the type raises ComboBoxType_SelectedIndexChanged, which does not check
        // _loading. The role list therefore follows the loaded type right away.
        SelectType(milestone.TypeKey);
        DateTimePickerDate.Value = milestone.StartsAt.Date;
        DateTimePickerStart.Value = milestone.StartsAt;
        DateTimePickerEnd.Value = milestone.EndsAt;
        // The location change handler is suppressed while _loading is set, so SelectPlace fills
        // the room list itself when it finds the facility.
        SelectPlace(milestone);
        TextBoxOffCampus.Text = milestone.OffCampusPlace ?? string.Empty;
        TextBoxPersonName.Text = string.Empty;
        _personPicker.ClearPerson();
        // If the picker raises NamesChanged here, SyncTypedOfficiant returns because _loading is
        // set, so the stored officiant id is not replaced by the picker's.
        ShowOfficiant(milestone.OfficiantName, _officiantPersonId);
        TextBoxNotes.Text = milestone.Notes ?? string.Empty;
        ToggleBulletin.Checked = milestone.IncludeInBulletin;
        TogglePublic.Checked = milestone.PublishToPublicCalendar;
        LabelOfficiantName.Text = milestone.OfficiantName ?? string.Empty;

        RefreshPeople();
        RefreshPhotos();
        RefreshOfficiant();
        RefreshSlideButton();
        ApplyPlaceEditors();
    }

    /// <summary>
    /// Matches the key without regard to case. An unknown key leaves no selection. SelectedType is
    /// then null and ReadEditor gives an empty TypeKey, so SaveCurrent asks for a type.
    /// </summary>
    private void SelectType(string key)
    {
        for (var i = 0; i < ComboBoxType.Items.Count; i++)
        {
            if (ComboBoxType.Items[i] is MilestoneType type && string.Equals(type.Key, key, StringComparison.OrdinalIgnoreCase))
            {
                ComboBoxType.SelectedIndex = i;
                return;
            }
        }

        ComboBoxType.SelectedIndex = -1;
    }

    /// <summary>
    /// Off-campus records, and records with no facility, select index 0. A facility id that is not
    /// in the list also falls back to index 0 and is then saved as off-campus.
    /// </summary>
    private void SelectPlace(MilestoneRecord milestone)
    {
        if (milestone.OffCampus || milestone.FacilityId is null)
        {
            ComboBoxLocation.SelectedIndex = 0;
            return;
        }

        for (var i = 0; i < ComboBoxLocation.Items.Count; i++)
        {
            if (ComboBoxLocation.Items[i] is PlaceChoice place && !place.OffCampus && place.FacilityId == milestone.FacilityId.Value)
            {
                ComboBoxLocation.SelectedIndex = i;
                FillRooms(place.FacilityId, milestone.RoomId);
                return;
            }
        }

        ComboBoxLocation.SelectedIndex = 0;
    }

    /// <summary>
    /// Entry 0 is always the whole-facility choice, whose RoomId is null. Rooms with an id of 0 or
    /// less, or a blank name, are skipped. If selectRoomId is null or not found, the whole-facility
    /// entry stays selected.
    /// </summary>
    private void FillRooms(int facilityId, int? selectRoomId)
    {
        ComboBoxRoom.Items.Clear();
        ComboBoxRoom.Items.Add(new RoomChoice { Caption = Strings.Get("Milestones_WholeFacility_Text") });

        try
        {
            foreach (var room in new FacilitiesDatabase().GetRoomsInFacility(facilityId))
            {
                if (room.RoomId > 0 && !string.IsNullOrWhiteSpace(room.RoomName))
                {
                    ComboBoxRoom.Items.Add(new RoomChoice { RoomId = room.RoomId, Caption = room.RoomName.Trim() });
                }
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read rooms for a milestone.", exception);
        }

        var chosen = 0;
        if (selectRoomId is not null)
        {
            for (var i = 0; i < ComboBoxRoom.Items.Count; i++)
            {
                if (ComboBoxRoom.Items[i] is RoomChoice room && room.RoomId == selectRoomId.Value)
                {
                    chosen = i;
                    break;
                }
            }
        }

        if (ComboBoxRoom.Items.Count > 0)
        {
            ComboBoxRoom.SelectedIndex = chosen;
        }
    }

    /// <summary>
    /// A null place selection counts as off-campus. The off-campus text box and the room list are
    /// switched on and off as opposites. When a facility is selected but its rooms were never
    /// loaded, they are filled here with the whole-facility entry chosen.
    /// </summary>
    private void ApplyPlaceEditors()
    {
        var offCampus = SelectedPlace()?.OffCampus ?? true;
        TextBoxOffCampus.Enabled = offCampus;
        ComboBoxRoom.Enabled = !offCampus;
        if (!offCampus && ComboBoxRoom.Items.Count == 0)
        {
            var place = SelectedPlace();
            if (place is not null)
            {
                FillRooms(place.FacilityId, null);
            }
        }
    }

    private MilestoneType? SelectedType()
    {
        return ComboBoxType.SelectedItem as MilestoneType;
    }

    private PlaceChoice? SelectedPlace()
    {
        return ComboBoxLocation.SelectedItem as PlaceChoice;
    }

    /// <summary>
    /// Keeps the current role across a type change. The key, or the typed text, is read before the
    /// list is cleared, and reselected afterwards if the new type has it. If the new type does not
    /// have it, SelectRole puts it back as typed text. With no selected type, the list is left
    /// empty.
    /// </summary>
    private void FillRoles()
    {
        var current = CurrentRoleKey();
        ComboBoxRole.Items.Clear();
        var type = SelectedType();
        if (type is null)
        {
            return;
        }

        foreach (var role in type.Roles)
        {
            ComboBoxRole.Items.Add(new RoleChoice { Key = role, Caption = MilestoneCatalog.RoleDisplay(role) });
        }

        if (ComboBoxRole.Items.Count > 0)
        {
            ComboBoxRole.SelectedIndex = 0;
        }

        if (current.Length > 0)
        {
            SelectRole(current);
        }
    }

    /// <summary>
    /// Prefers the key of a listed role. The role box allows typing, so free text is used when
    /// nothing listed is selected.
    /// </summary>
    private string CurrentRoleKey()
    {
        if (ComboBoxRole.SelectedItem is RoleChoice choice)
        {
            return choice.Key;
        }

        return (ComboBoxRole.Text ?? string.Empty).Trim();
    }

    private void SelectRole(string role)
    {
        for (var i = 0; i < ComboBoxRole.Items.Count; i++)
        {
            if (ComboBoxRole.Items[i] is RoleChoice choice && string.Equals(choice.Key, role, StringComparison.OrdinalIgnoreCase))
            {
                ComboBoxRole.SelectedIndex = i;
                return;
            }
        }

        ComboBoxRole.Text = role;
    }

    /// <summary>
    /// Only a type whose SlideDeck is exactly "Memorial" (ordinal comparison) gets the memorial
    /// button text; any other type, or no type, gets the welcome text.
    /// </summary>
    private void RefreshSlideButton()
    {
        var type = SelectedType();
        var memorial = type is not null && string.Equals(type.SlideDeck, "Memorial", StringComparison.Ordinal);
        ButtonMakeSlide.Text = Strings.Get(memorial ? "Milestones_ButtonMemorialSlide_Text" : "Milestones_ButtonWelcomeSlide_Text");
    }

    /// <summary>
    /// Each row reads as the name, an em dash and the role's display text. A blank name shows the
    /// unnamed text.
    /// </summary>
    private void RefreshPeople()
    {
        ListBoxPeople.Items.Clear();
        foreach (var person in _people)
        {
            var name = string.IsNullOrWhiteSpace(person.DisplayName) ? Strings.Get("Milestones_Unnamed") : person.DisplayName.Trim();
            ListBoxPeople.Items.Add(name + " — " + MilestoneCatalog.RoleDisplay(person.Role));
        }
    }

    private void RefreshPhotos()
    {
        ListBoxPhotos.Items.Clear();
        foreach (var photo in _photos)
        {
            var title = string.IsNullOrWhiteSpace(photo.Title) ? Strings.Get("Milestones_Unnamed") : photo.Title.Trim();
            ListBoxPhotos.Items.Add(title);
        }
    }

    /// <summary>
    /// Reads the name from the hidden label, not from the picker, so it always matches what
    /// ReadEditor will save.
    /// </summary>
    private void RefreshOfficiant()
    {
        var name = (LabelOfficiantName.Text ?? string.Empty).Trim();
        LabelOfficiantValue.Text = name.Length == 0
            ? Strings.Get("Milestones_LabelOfficiantNone_Text")
            : string.Format(CultureInfo.CurrentCulture, Strings.Get("Milestones_LabelOfficiantChosen_Text"), name);
    }

    /// <summary>
    /// Builds a complete record from the controls plus the private fields that no control shows.
    /// For off-campus places the facility and room fields are null or empty; on campus the
    /// off-campus text is empty. The people and photo lists are copied into new lists, so later
    /// edits to _people and _photos do not change the returned record.
    /// </summary>
    private MilestoneRecord ReadEditor()
    {
        var place = SelectedPlace();
        var offCampus = place is null || place.OffCampus;
        var room = ComboBoxRoom.SelectedItem as RoomChoice;
        var type = SelectedType();
        // The date comes from the date picker and the times of day from the time pickers. For
        // example, date D with start 14:00 and end 16:00 gives D 14:00 to D 16:00. Both ends
        // always fall on the same date, so an end time earlier than the start time fails the end
        // check in SaveCurrent.
        var start = DateTimePickerDate.Value.Date + DateTimePickerStart.Value.TimeOfDay;
        var end = DateTimePickerDate.Value.Date + DateTimePickerEnd.Value.TimeOfDay;

        return new MilestoneRecord
        {
            Id = _editingId,
            TypeKey = type?.Key ?? string.Empty,
            StartsAt = start,
            EndsAt = end,
            OffCampus = offCampus,
            FacilityId = offCampus ? null : place?.FacilityId,
            RoomId = offCampus ? null : room?.RoomId,
            OffCampusPlace = offCampus ? TextBoxOffCampus.Text.Trim() : string.Empty,
            FacilityName = offCampus ? string.Empty : place?.Caption ?? string.Empty,
            RoomName = offCampus || room is null || room.RoomId is null ? string.Empty : room.Caption,
            OfficiantPersonId = _officiantPersonId <= 0 ? null : _officiantPersonId,
            OfficiantName = (LabelOfficiantName.Text ?? string.Empty).Trim(),
            Notes = TextBoxNotes.Text ?? string.Empty,
            IncludeInBulletin = ToggleBulletin.Checked,
            PublishToPublicCalendar = TogglePublic.Checked,
            AnnounceOnSunday = _announceOnSunday,
            AnnouncementSunday = _announcementSunday,
            SlideRequested = _slideRequested,
            SlideDeck = _slideDeck,
            CalendarEventId = _calendarEventId,
            ReservationId = _reservationId,
            PublicGoogleEventId = _publicEventId,
            People = new List<MilestonePerson>(_people),
            Photos = new List<MilestonePhoto>(_photos),
        };
    }

    /// <summary>
    /// Runs its checks in order: list loaded, type chosen, end after start, and an off-campus place
    /// name when off-campus. The first check that fails shows its message and stops the save. A
    /// returned id of 0 or less is treated as a failure with no message here. On success it offers
    /// the funeral step and reloads with the new id selected, which sets _editingId.
    /// </summary>
    private bool SaveCurrent()
    {
        if (!_listLoaded)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Milestones_SaveFailed"), Strings.Get("Milestones_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        var value = ReadEditor();
        if (value.TypeKey.Length == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Milestones_NeedType"), Strings.Get("Milestones_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }

        if (value.EndsAt <= value.StartsAt)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Milestones_NeedEnd"), Strings.Get("Milestones_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }

        if (value.OffCampus && value.OffCampusPlace.Length == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Milestones_NeedPlace"), Strings.Get("Milestones_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }

        var newId = MilestonesDatabase.Instance.Save(value);
        if (newId <= 0)
        {
            return false;
        }

        OfferDeceasedFromFuneral(value);
        LoadMilestones(newId, false);
        return true;
    }

    /// <summary>
    /// A funeral serves someone: once a funeral is saved with its deceased person chosen, offer to
    /// mark that person deceased, with the service date as the death date.
    ///
    /// Only for the funeral type, only for the deceased role, and only when the person is not
    /// already marked — the offer must not nag on every edit of the funeral.
    /// </summary>
    private void OfferDeceasedFromFuneral(MilestoneRecord record)
    {
        if (!string.Equals(record.TypeKey, "Funeral", StringComparison.OrdinalIgnoreCase)
            || !PersonStatus.MayEdit(null))
        {
            return;
        }

        // The service date is formatted once as month/day/year and used in every prompt.
        var when = record.StartsAt.ToString("M/d/yyyy", CultureInfo.CurrentCulture);
        foreach (var person in record.People)
        {
            // Only people linked by a positive PersonId and whose role is exactly "Deceased"
            // (case-sensitive) are considered. People entered by name only are skipped.
            if (person.PersonId is not { } personId
                || personId <= 0
                || !string.Equals(person.Role, "Deceased", StringComparison.Ordinal))
            {
                continue;
            }

            var existing = PeopleDatabase.Instance.GetPersonById(personId, false);
            // A lookup result with a PersonId of 0 or less is treated as not found. People already
            // marked deceased are skipped, so re-saving the funeral asks nothing.
            if (existing.PersonId <= 0 || existing.Deceased)
            {
                continue;
            }

            // Uses the name entered on the milestone, or the stored first and last name when that
            // is blank.
            var name = string.IsNullOrWhiteSpace(person.DisplayName)
                ? (existing.FirstName + " " + existing.LastName).Trim()
                : person.DisplayName.Trim();

            var answer = OwnedDialog.ShowMessage(
                this,
                string.Format(CultureInfo.CurrentCulture, Strings.Get("People_DeceasedFuneralAsk"), name, when),
                Strings.Get("People_DeceasedFuneralTitle"),
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            // Writes only on Yes, using the service date without its time as the death date. A
            // failed write shows a warning, and the loop goes on to the next person.
            if (answer == DialogResult.Yes
                && !PeopleDatabase.Instance.SaveDeceased(personId, true, record.StartsAt.Date))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("People_DeceasedSaveFailed"), Strings.Get("People_DeceasedFuneralTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }

    /// <summary>
    /// A user selection shows that record. Any unsaved edits in the editor are dropped without a
    /// save. Setting _loading around ShowMilestone stops the place and start-time handlers from
    /// changing the values being loaded.
    /// </summary>
    private void ListBoxMilestones_SelectedIndexChanged(object? sender, EventArgs e)
    {
        if (_loading)
        {
            return;
        }

        var index = ListBoxMilestones.SelectedIndex;
        if (index < 0 || index >= _milestones.Count)
        {
            return;
        }

        _loading = true;
        try
        {
            ShowMilestone(_milestones[index]);
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>
    /// This handler does not check _loading, so the roles and the slide button text also follow
    /// type changes made by loads and resets.
    /// </summary>
    private void ComboBoxType_SelectedIndexChanged(object? sender, EventArgs e)
    {
        FillRoles();
        RefreshSlideButton();
    }

    /// <summary>
    /// On a user change, clears the rooms and, for a facility, lists its rooms with the
    /// whole-facility entry selected. ApplyPlaceEditors then enables the box that fits the choice.
    /// </summary>
    private void ComboBoxLocation_SelectedIndexChanged(object? sender, EventArgs e)
    {
        if (_loading)
        {
            return;
        }

        var place = SelectedPlace();
        ComboBoxRoom.Items.Clear();
        if (place is not null && !place.OffCampus)
        {
            FillRooms(place.FacilityId, null);
        }

        ApplyPlaceEditors();
    }

    /// <summary>
    /// When the user moves the start to or past the end time of day, the end moves to start plus
    /// two hours. For example, moving the start to 17:00 with the end at 16:00 gives an end of
    /// 19:00. A start after 22:00 gives an end time of day past midnight, which ReadEditor puts on
    /// the same date.
    /// </summary>
    private void DateTimePickerStart_ValueChanged(object? sender, EventArgs e)
    {
        if (_loading)
        {
            return;
        }

        if (DateTimePickerEnd.Value.TimeOfDay <= DateTimePickerStart.Value.TimeOfDay)
        {
            DateTimePickerEnd.Value = DateTimePickerStart.Value.AddHours(2);
        }
    }

    /// <summary>
    /// The name box is hidden, but ButtonAddPerson still clears it. Any text that differs from the
    /// pending name drops the pending id, so a stale id cannot be attached to a different name.
    /// </summary>
    private void TextBoxPersonName_TextChanged(object? sender, EventArgs e)
    {
        if (!string.Equals(TextBoxPersonName.Text.Trim(), _pendingPersonName, StringComparison.Ordinal))
        {
            _pendingPersonId = 0;
        }
    }

    /// <summary>
    /// Hidden button; it only moves focus to the picker's first-name box.
    /// </summary>
    private void ButtonChoosePerson_Click(object? sender, EventArgs e)
    {
        _personPicker.FirstNameBox.Focus();
    }

    /// <summary>
    /// Takes the name and id from the person picker and needs both a name and a role. An id of 0 or
    /// less is saved as a null PersonId, which is a name-only entry. No duplicate check is made, so
    /// the same person can be added under several roles. After adding, the pending state and the
    /// picker are cleared.
    /// </summary>
    private void ButtonAddPerson_Click(object? sender, EventArgs e)
    {
        var name = _personPicker.DisplayName.Trim();
        _pendingPersonId = _personPicker.PersonId;
        _pendingPersonName = name;

        if (name.Length == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Milestones_NeedName"), Strings.Get("Milestones_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        var role = CurrentRoleKey();
        if (role.Length == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Milestones_NeedRole"), Strings.Get("Milestones_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        _people.Add(new MilestonePerson
        {
            PersonId = _pendingPersonId <= 0 ? null : _pendingPersonId,
            DisplayName = name,
            Role = role,
        });
        _pendingPersonId = 0;
        _pendingPersonName = string.Empty;
        TextBoxPersonName.Text = string.Empty;
        _personPicker.ClearPerson();
        RefreshPeople();
    }

    /// <summary>
    /// Removes by list index. This depends on ListBoxPeople being rebuilt from _people after every
    /// change.
    /// </summary>
    private void ButtonRemovePerson_Click(object? sender, EventArgs e)
    {
        var index = ListBoxPeople.SelectedIndex;
        if (index < 0 || index >= _people.Count)
        {
            return;
        }

        _people.RemoveAt(index);
        RefreshPeople();
    }

    /// <summary>
    /// Hidden button; it only moves focus to the officiant picker's first-name box.
    /// </summary>
    private void ButtonChooseOfficiant_Click(object? sender, EventArgs e)
    {
        _officiantPicker.FirstNameBox.Focus();
    }

    /// <summary>
    /// Accepts only a picked person with a positive id and a non-empty name from
    /// MilestoneCatalog.PersonName. Otherwise the current officiant is left as it was.
    /// </summary>
    private void ApplyChosenOfficiant()
    {
        var chosen = _officiantPicker.ChosenPerson;
        if (chosen is not PeopleDatabase.Person person || person.PersonId <= 0)
        {
            return;
        }

        var name = MilestoneCatalog.PersonName(person);
        if (name.Length == 0)
        {
            return;
        }

        _officiantPersonId = person.PersonId;
        LabelOfficiantName.Text = name;
        RefreshOfficiant();
    }

    /// <summary>
    /// Copies the typed name and the picker's id. For a name typed without picking a person, the id
    /// may be 0, which ReadEditor saves as null.
    /// </summary>
    private void SyncTypedOfficiant()
    {
        if (_loading)
        {
            return;
        }

        _officiantPersonId = _officiantPicker.PersonId;
        LabelOfficiantName.Text = _officiantPicker.DisplayName;
        RefreshOfficiant();
    }

    /// <summary>
    /// Puts the stored name into the picker and, only for a positive id, keeps that id with it. The
    /// name also goes into the hidden label that RefreshOfficiant and ReadEditor read.
    /// </summary>
    private void ShowOfficiant(string? name, int personId)
    {
        _officiantPicker.SetTypedName(name);
        if (personId > 0)
        {
            _officiantPicker.KeepPersonId(personId);
        }

        LabelOfficiantName.Text = name ?? string.Empty;
    }

    /// <summary>
    /// Clears the id, the hidden name and the picker, so the next save stores no officiant.
    /// </summary>
    private void ButtonClearOfficiant_Click(object? sender, EventArgs e)
    {
        _officiantPersonId = 0;
        LabelOfficiantName.Text = string.Empty;
        _officiantPicker.ClearPerson();
        RefreshOfficiant();
    }

    /// <summary>
    /// Async void because it is an event handler. Awaiting the media chooser lets the form stay
    /// responsive. A cancelled choice or an id of 0 or less does nothing. A MediaId already in the
    /// list shows a message instead of adding it again. A blank title falls back to the file name.
    /// </summary>
    private async void ButtonAddPhoto_Click(object? sender, EventArgs e)
    {
        var chosen = await MediaLibraryOpen.ChooseAsync(this, ButtonAddPhoto);
        if (chosen is null || chosen.Id <= 0)
        {
            return;
        }

        foreach (var existing in _photos)
        {
            if (existing.MediaId == chosen.Id)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Milestones_PhotoDuplicate"), Strings.Get("Milestones_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
        }

        var title = string.IsNullOrWhiteSpace(chosen.Title) ? chosen.FileName : chosen.Title.Trim();
        _photos.Add(new MilestonePhoto { MediaId = chosen.Id, Title = title });
        RefreshPhotos();
    }

    /// <summary>
    /// Removes by list index, which stays aligned because ListBoxPhotos is rebuilt from _photos
    /// after every change.
    /// </summary>
    private void ButtonRemovePhoto_Click(object? sender, EventArgs e)
    {
        var index = ListBoxPhotos.SelectedIndex;
        if (index < 0 || index >= _photos.Count)
        {
            return;
        }

        _photos.RemoveAt(index);
        RefreshPhotos();
    }

    /// <summary>
    /// Clears the selection and the editor under _loading, so no handler reloads a record. Nothing
    /// is written until Save.
    /// </summary>
    private void ButtonNew_Click(object? sender, EventArgs e)
    {
        _loading = true;
        try
        {
            ListBoxMilestones.ClearSelected();
            ShowBlank();
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>
    /// A record that was never saved is just cleared. Otherwise the confirmation names the record
    /// by type, people and date, joined with en dashes. After a successful delete the list reloads
    /// on its first row; a failed delete leaves the page as it was.
    /// </summary>
    private void ButtonRemove_Click(object? sender, EventArgs e)
    {
        if (_editingId <= 0)
        {
            ShowBlank();
            return;
        }

        var names = new List<string>();
        if (!string.IsNullOrWhiteSpace(ComboBoxType.Text))
        {
            names.Add(ComboBoxType.Text.Trim());
        }

        foreach (var person in _people)
        {
            if (!string.IsNullOrWhiteSpace(person.DisplayName))
            {
                names.Add(person.DisplayName.Trim());
            }
        }

        names.Add(DateTimePickerDate.Value.ToString("d", CultureInfo.CurrentCulture));
        var label = string.Join(" – ", names);
        if (OwnedDialog.ShowMessage(this, DeleteConfirmText.Format(Strings.Get("Milestones_ConfirmRemove"), label), Strings.Get("Milestones_ConfirmRemoveTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
        {
            return;
        }

        if (MilestonesDatabase.Instance.Delete(_editingId))
        {
            LoadMilestones(0, true);
        }
    }

    /// <summary>
    /// Shows the saved message only when SaveCurrent succeeds; failures have already shown their
    /// own message or none.
    /// </summary>
    private void ButtonSave_Click(object? sender, EventArgs e)
    {
        if (!SaveCurrent())
        {
            return;
        }

        OwnedDialog.ShowMessage(this, Strings.Get("Milestones_Saved"), Strings.Get("Milestones_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// Saves first so that _editingId is a stored id, then marks the record for the coming Sunday
    /// as computed from today. The local fields are set before the reload, which then shows the
    /// stored values.
    /// </summary>
    private void ButtonAnnounce_Click(object? sender, EventArgs e)
    {
        if (!SaveCurrent())
        {
            return;
        }

        var sunday = MilestoneCatalog.ComingSunday(DateTime.Today);
        if (!MilestonesDatabase.Instance.MarkAnnouncement(_editingId, sunday))
        {
            return;
        }

        _announceOnSunday = true;
        _announcementSunday = sunday;
        LoadMilestones(_editingId, false);
        var text = sunday.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture);
        OwnedDialog.ShowMessage(
            this,
            string.Format(CultureInfo.CurrentCulture, Strings.Get("Milestones_AnnounceSaved"), text),
            Strings.Get("Milestones_Form_Text"),
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);
    }

    /// <summary>
    /// Checks the type before saving, so a missing type shows its message once and nothing is
    /// written. After the save it records the type's slide deck and reports whether the memorial or
    /// the welcome slide was requested.
    /// </summary>
    private void ButtonMakeSlide_Click(object? sender, EventArgs e)
    {
        var type = SelectedType();
        if (type is null)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Milestones_NeedType"), Strings.Get("Milestones_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        if (!SaveCurrent())
        {
            return;
        }

        if (!MilestonesDatabase.Instance.MarkSlideRequest(_editingId, type.SlideDeck))
        {
            return;
        }

        _slideRequested = true;
        _slideDeck = type.SlideDeck;
        LoadMilestones(_editingId, false);
        var which = string.Equals(type.SlideDeck, "Memorial", StringComparison.Ordinal)
            ? Strings.Get("Milestones_SlideMemorial")
            : Strings.Get("Milestones_SlideWelcome");
        OwnedDialog.ShowMessage(
            this,
            string.Format(CultureInfo.CurrentCulture, Strings.Get("Milestones_SlideSaved"), which),
            Strings.Get("Milestones_Form_Text"),
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);
    }

    /// <summary>
    /// Saves, then works on the reloaded row with the saved id. If the place needs a room check, it
    /// looks for reservation conflicts over the same times, passing the record's own reservation id
    /// or 0. An approved conflict stops the write; a pending one asks first. The button stays
    /// disabled while the write is awaited, so a second click cannot start another write.
    /// </summary>
    private async void ButtonAddCalendar_Click(object? sender, EventArgs e)
    {
        if (!SaveCurrent())
        {
            return;
        }

        var current = _milestones.Find(row => row.Id == _editingId);
        if (current is null)
        {
            return;
        }

        // The room check covers one space: the facility and the chosen room, where a null room
        // means the whole facility.
        if (MilestoneCalendarPlan.NeedsRoomCheck(current.OffCampus, current.FacilityId))
        {
            var spaces = new List<ReservationsDatabase.FacilityReservationSpace>
            {
                new()
                {
                    FacilityId = current.FacilityId.GetValueOrDefault(),
                    RoomId = current.RoomId,
                }
            };

            var conflicts = new ReservationsDatabase().FindConflicts(current.StartsAt, current.EndsAt, spaces, current.ReservationId ?? 0);
            var decision = MilestoneCalendarPlan.Decide(conflicts.Select(conflict => conflict.Status));
            var description = FacilityReservationWorkflow.FormatConflicts(conflicts);
            if (decision == MilestoneCalendarPlan.ConflictDecision.BlockedByApproved)
            {
                OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Milestones_CalendarBlocked"), description), Strings.Get("Milestones_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (decision == MilestoneCalendarPlan.ConflictDecision.AskAboutPending)
            {
                var answer = OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Milestones_CalendarPending"), description), Strings.Get("Milestones_Form_Text"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (answer != DialogResult.Yes)
                {
                    return;
                }
            }
        }

        ButtonAddCalendar.Enabled = false;
        try
        {
            var type = MilestoneCatalog.Find(current.TypeKey);
            var typeName = type?.Display ?? current.TypeKey;
            var location = MilestoneCatalog.LocationText(current.OffCampus, current.OffCampusPlace, current.FacilityName, current.RoomName);
            var title = MilestoneCatalog.EventTitle(typeName, current.Names);
            var result = await MilestoneCalendarWriter.Write(current, title, location, Describe(current));

            // After the write, the calendar, reservation and public event ids are copied from
            // current into the editor fields when the editor still shows that record. This lets the
            // next save keep them, so later writes update the same entries instead of creating new ones.
            if (_editingId == current.Id)
            {
                _calendarEventId = current.CalendarEventId;
                _reservationId = current.ReservationId;
                _publicEventId = current.PublicGoogleEventId ?? string.Empty;
            }

            if (!result.Saved)
            {
                return;
            }

            // The message is built in parts: saved or updated; a note when no room was checked;
            // then the public calendar outcome. A public failure includes its error text and
            // switches the icon to a warning.
            var summary = Strings.Get(result.Updated ? "Milestones_CalendarUpdated" : "Milestones_CalendarSaved");
            if (!result.RoomChecked)
            {
                summary += " " + Strings.Get("Milestones_CalendarNoRoom");
            }

            if (MilestoneCalendarPlan.PublishesToPublicWebsite(current.PublishToPublicCalendar))
            {
                summary += " " + (result.PublicFailed
                    ? string.Format(CultureInfo.CurrentCulture, Strings.Get("Milestones_CalendarPublicFailed"), result.PublicError)
                    : Strings.Get("Milestones_CalendarPublicOn"));
            }
            else
            {
                summary += " " + Strings.Get("Milestones_CalendarPublicOff");
            }

            OwnedDialog.ShowMessage(this, summary.Trim(), Strings.Get("Milestones_Form_Text"), MessageBoxButtons.OK, result.PublicFailed ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
        }
        finally
        {
            ButtonAddCalendar.Enabled = true;
        }
    }

    /// <summary>
    /// Gives one "role: name" line per person, then the officiant and the notes when they are not
    /// blank, joined with newline characters.
    /// </summary>
    private static string Describe(MilestoneRecord milestone)
    {
        var lines = new List<string>();
        foreach (var person in milestone.People)
        {
            lines.Add(MilestoneCatalog.RoleDisplay(person.Role) + ": " + person.DisplayName.Trim());
        }

        if (!string.IsNullOrWhiteSpace(milestone.OfficiantName))
        {
            lines.Add(Strings.Get("Milestones_LabelOfficiant_Text") + ": " + milestone.OfficiantName.Trim());
        }

        if (!string.IsNullOrWhiteSpace(milestone.Notes))
        {
            lines.Add(milestone.Notes.Trim());
        }

        return string.Join("\n", lines);
    }

    private void ButtonHelp_Click(object? sender, EventArgs e)
    {
        FormGeneralHelp.Show(this, Strings.Get("Milestones_HelpTopic"), Strings.Get("Milestones_HelpBody"), "People and households", null, null);
    }

    /// <summary>
    /// CancelButton is set to this button, so Escape also closes the page.
    /// </summary>
    private void ButtonClose_Click(object? sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Disposes the components container when disposing is true and the container exists, then lets
    /// the base Form clean up.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components is not null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out every control at fixed pixel positions and sets its text from Strings.
    /// InstallPersonPickers later hides some of these controls and moves others. The form is a
    /// fixed dialog that stays on top, opens centred on its parent and starts with focus on the
    /// type box.
    /// </summary>
    private void InitializeComponent()
    {
        ButtonHelp = new RockPillButton();
        ButtonNew = new RockPillButton();
        ButtonRemove = new RockPillButton();
        ButtonSave = new RockPillButton();
        ButtonClose = new RockPillButton();
        ButtonAnnounce = new RockPillButton();
        ButtonMakeSlide = new RockPillButton();
        ButtonAddCalendar = new RockPillButton();
        ButtonChoosePerson = new RockPillButton();
        ButtonAddPerson = new RockPillButton();
        ButtonRemovePerson = new RockPillButton();
        ButtonChooseOfficiant = new RockPillButton();
        ButtonClearOfficiant = new RockPillButton();
        ButtonAddPhoto = new RockPillButton();
        ButtonRemovePhoto = new RockPillButton();
        RockBottomBar = new RockBottomBar();
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelList = new Label();
        ListBoxMilestones = new ListBox();
        LabelType = new Label();
        ComboBoxType = new ComboBox();
        LabelDate = new Label();
        DateTimePickerDate = new DateTimePicker();
        LabelStart = new Label();
        DateTimePickerStart = new DateTimePicker();
        LabelEnd = new Label();
        DateTimePickerEnd = new DateTimePicker();
        LabelLocation = new Label();
        ComboBoxLocation = new ComboBox();
        LabelRoom = new Label();
        ComboBoxRoom = new ComboBox();
        LabelOffCampus = new Label();
        TextBoxOffCampus = new TextBox();
        LabelPeople = new Label();
        ListBoxPeople = new ListBox();
        LabelName = new Label();
        TextBoxPersonName = new TextBox();
        LabelRole = new Label();
        ComboBoxRole = new ComboBox();
        LabelOfficiant = new Label();
        LabelOfficiantValue = new Label();
        LabelOfficiantName = new Label();
        LabelNotes = new Label();
        TextBoxNotes = new TextBox();
        LabelPhotos = new Label();
        ListBoxPhotos = new ListBox();
        ToggleBulletin = new RockToggle();
        TogglePublic = new RockToggle();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        // 
        // LabelList
        // 
        LabelList.Font = new Font("Segoe UI", 14F);
        LabelList.Location = new Point(16, 8);
        LabelList.Name = "LabelList";
        LabelList.Size = new Size(320, 28);
        LabelList.TabIndex = 1;
        LabelList.Text = Strings.Get("Milestones_LabelList_Text");
        // 
        // ListBoxMilestones
        // 
        ListBoxMilestones.Font = new Font("Segoe UI", 14F);
        ListBoxMilestones.IntegralHeight = false;
        ListBoxMilestones.Location = new Point(16, 40);
        ListBoxMilestones.Name = "ListBoxMilestones";
        ListBoxMilestones.Size = new Size(320, 720);
        ListBoxMilestones.TabIndex = 2;
        ListBoxMilestones.SelectedIndexChanged += ListBoxMilestones_SelectedIndexChanged;
        // 
        // LabelType
        // 
        LabelType.Font = new Font("Segoe UI", 14F);
        LabelType.Location = new Point(352, 8);
        LabelType.Name = "LabelType";
        LabelType.Size = new Size(220, 28);
        LabelType.TabIndex = 3;
        LabelType.Text = Strings.Get("Milestones_LabelType_Text");
        // 
        // ComboBoxType
        // 
        ComboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxType.Font = new Font("Segoe UI", 14F);
        ComboBoxType.Location = new Point(352, 36);
        ComboBoxType.Name = "ComboBoxType";
        ComboBoxType.Size = new Size(220, 36);
        ComboBoxType.TabIndex = 4;
        ComboBoxType.SelectedIndexChanged += ComboBoxType_SelectedIndexChanged;
        // 
        // LabelDate
        // 
        LabelDate.Font = new Font("Segoe UI", 14F);
        LabelDate.Location = new Point(584, 8);
        LabelDate.Name = "LabelDate";
        LabelDate.Size = new Size(170, 28);
        LabelDate.TabIndex = 5;
        LabelDate.Text = Strings.Get("Milestones_LabelDate_Text");
        // 
        // DateTimePickerDate
        // 
        DateTimePickerDate.Font = new Font("Segoe UI", 14F);
        DateTimePickerDate.Format = DateTimePickerFormat.Short;
        DateTimePickerDate.Location = new Point(584, 36);
        DateTimePickerDate.Name = "DateTimePickerDate";
        DateTimePickerDate.Size = new Size(170, 36);
        DateTimePickerDate.TabIndex = 6;
        // 
        // LabelStart
        // 
        LabelStart.Font = new Font("Segoe UI", 14F);
        LabelStart.Location = new Point(766, 8);
        LabelStart.Name = "LabelStart";
        LabelStart.Size = new Size(140, 28);
        LabelStart.TabIndex = 7;
        LabelStart.Text = Strings.Get("Milestones_LabelStart_Text");
        // 
        // DateTimePickerStart
        // 
        DateTimePickerStart.Font = new Font("Segoe UI", 14F);
        DateTimePickerStart.Format = DateTimePickerFormat.Time;
        DateTimePickerStart.Location = new Point(766, 36);
        DateTimePickerStart.Name = "DateTimePickerStart";
        DateTimePickerStart.ShowUpDown = true;
        DateTimePickerStart.Size = new Size(140, 36);
        DateTimePickerStart.TabIndex = 8;
        DateTimePickerStart.ValueChanged += DateTimePickerStart_ValueChanged;
        // 
        // LabelEnd
        // 
        LabelEnd.Font = new Font("Segoe UI", 14F);
        LabelEnd.Location = new Point(918, 8);
        LabelEnd.Name = "LabelEnd";
        LabelEnd.Size = new Size(160, 28);
        LabelEnd.TabIndex = 9;
        LabelEnd.Text = Strings.Get("Milestones_LabelEnd_Text");
        // 
        // DateTimePickerEnd
        // 
        DateTimePickerEnd.Font = new Font("Segoe UI", 14F);
        DateTimePickerEnd.Format = DateTimePickerFormat.Time;
        DateTimePickerEnd.Location = new Point(918, 36);
        DateTimePickerEnd.Name = "DateTimePickerEnd";
        DateTimePickerEnd.ShowUpDown = true;
        DateTimePickerEnd.Size = new Size(160, 36);
        DateTimePickerEnd.TabIndex = 10;
        // 
        // LabelLocation
        // 
        LabelLocation.Font = new Font("Segoe UI", 14F);
        LabelLocation.Location = new Point(352, 84);
        LabelLocation.Name = "LabelLocation";
        LabelLocation.Size = new Size(280, 28);
        LabelLocation.TabIndex = 11;
        LabelLocation.Text = Strings.Get("Milestones_LabelLocation_Text");
        // 
        // ComboBoxLocation
        // 
        ComboBoxLocation.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxLocation.Font = new Font("Segoe UI", 14F);
        ComboBoxLocation.Location = new Point(352, 112);
        ComboBoxLocation.Name = "ComboBoxLocation";
        ComboBoxLocation.Size = new Size(280, 36);
        ComboBoxLocation.TabIndex = 12;
        ComboBoxLocation.SelectedIndexChanged += ComboBoxLocation_SelectedIndexChanged;
        // 
        // LabelRoom
        // 
        LabelRoom.Font = new Font("Segoe UI", 14F);
        LabelRoom.Location = new Point(644, 84);
        LabelRoom.Name = "LabelRoom";
        LabelRoom.Size = new Size(200, 28);
        LabelRoom.TabIndex = 13;
        LabelRoom.Text = Strings.Get("Milestones_LabelRoom_Text");
        // 
        // ComboBoxRoom
        // 
        ComboBoxRoom.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxRoom.Font = new Font("Segoe UI", 14F);
        ComboBoxRoom.Location = new Point(644, 112);
        ComboBoxRoom.Name = "ComboBoxRoom";
        ComboBoxRoom.Size = new Size(200, 36);
        ComboBoxRoom.TabIndex = 14;
        // 
        // LabelOffCampus
        // 
        LabelOffCampus.Font = new Font("Segoe UI", 14F);
        LabelOffCampus.Location = new Point(856, 84);
        LabelOffCampus.Name = "LabelOffCampus";
        LabelOffCampus.Size = new Size(500, 28);
        LabelOffCampus.TabIndex = 15;
        LabelOffCampus.Text = Strings.Get("Milestones_LabelOffCampus_Text");
        // 
        // TextBoxOffCampus
        // 
        TextBoxOffCampus.Font = new Font("Segoe UI", 14F);
        TextBoxOffCampus.Location = new Point(856, 112);
        TextBoxOffCampus.MaxLength = 255;
        TextBoxOffCampus.Name = "TextBoxOffCampus";
        TextBoxOffCampus.Size = new Size(500, 36);
        TextBoxOffCampus.TabIndex = 16;
        // 
        // LabelPeople
        // 
        LabelPeople.Font = new Font("Segoe UI", 14F);
        LabelPeople.Location = new Point(352, 160);
        LabelPeople.Name = "LabelPeople";
        LabelPeople.Size = new Size(480, 28);
        LabelPeople.TabIndex = 17;
        LabelPeople.Text = Strings.Get("Milestones_LabelPeople_Text");
        // 
        // ListBoxPeople
        // 
        ListBoxPeople.Font = new Font("Segoe UI", 14F);
        ListBoxPeople.IntegralHeight = false;
        ListBoxPeople.Location = new Point(352, 188);
        ListBoxPeople.Name = "ListBoxPeople";
        ListBoxPeople.Size = new Size(480, 112);
        ListBoxPeople.TabIndex = 18;
        // 
        // LabelName
        // 
        LabelName.Font = new Font("Segoe UI", 14F);
        LabelName.Location = new Point(848, 160);
        LabelName.Name = "LabelName";
        LabelName.Size = new Size(500, 28);
        LabelName.TabIndex = 19;
        LabelName.Text = Strings.Get("Milestones_LabelName_Text");
        // 
        // TextBoxPersonName
        // 
        TextBoxPersonName.Font = new Font("Segoe UI", 14F);
        TextBoxPersonName.Location = new Point(848, 188);
        TextBoxPersonName.MaxLength = 200;
        TextBoxPersonName.Name = "TextBoxPersonName";
        TextBoxPersonName.Size = new Size(500, 36);
        TextBoxPersonName.TabIndex = 20;
        TextBoxPersonName.TextChanged += TextBoxPersonName_TextChanged;
        // 
        // LabelRole
        // 
        LabelRole.Font = new Font("Segoe UI", 14F);
        LabelRole.Location = new Point(848, 232);
        LabelRole.Name = "LabelRole";
        LabelRole.Size = new Size(280, 28);
        LabelRole.TabIndex = 21;
        LabelRole.Text = Strings.Get("Milestones_LabelRole_Text");
        // 
        // ComboBoxRole
        // 
        ComboBoxRole.DropDownStyle = ComboBoxStyle.DropDown;
        ComboBoxRole.Font = new Font("Segoe UI", 14F);
        ComboBoxRole.Location = new Point(848, 260);
        ComboBoxRole.Name = "ComboBoxRole";
        ComboBoxRole.Size = new Size(500, 36);
        ComboBoxRole.TabIndex = 22;
        // 
        // ButtonChoosePerson
        // 
        ButtonChoosePerson.CenterText = true;
        ButtonChoosePerson.Font = new Font("Segoe UI Semibold", 15F);
        ButtonChoosePerson.IsLight = true;
        ButtonChoosePerson.Location = new Point(848, 308);
        ButtonChoosePerson.Name = "ButtonChoosePerson";
        ButtonChoosePerson.Size = new Size(260, 48);
        ButtonChoosePerson.TabIndex = 23;
        ButtonChoosePerson.Text = Strings.Get("Milestones_ButtonChoosePerson_Text");
        ButtonChoosePerson.Click += ButtonChoosePerson_Click;
        // 
        // ButtonAddPerson
        // 
        ButtonAddPerson.CenterText = true;
        ButtonAddPerson.Font = new Font("Segoe UI Semibold", 15F);
        ButtonAddPerson.IsLight = true;
        ButtonAddPerson.Location = new Point(1120, 308);
        ButtonAddPerson.Name = "ButtonAddPerson";
        ButtonAddPerson.Size = new Size(268, 48);
        ButtonAddPerson.TabIndex = 24;
        ButtonAddPerson.Text = Strings.Get("Milestones_ButtonAddPerson_Text");
        ButtonAddPerson.Click += ButtonAddPerson_Click;
        // 
        // ButtonRemovePerson
        // 
        ButtonRemovePerson.CenterText = true;
        ButtonRemovePerson.Font = new Font("Segoe UI Semibold", 15F);
        ButtonRemovePerson.IsDanger = true;
        ButtonRemovePerson.Location = new Point(352, 308);
        ButtonRemovePerson.Name = "ButtonRemovePerson";
        ButtonRemovePerson.Size = new Size(240, 48);
        ButtonRemovePerson.TabIndex = 25;
        ButtonRemovePerson.Text = Strings.Get("Milestones_ButtonRemovePerson_Text");
        ButtonRemovePerson.Click += ButtonRemovePerson_Click;
        // 
        // LabelOfficiant
        // 
        LabelOfficiant.Font = new Font("Segoe UI", 14F);
        LabelOfficiant.Location = new Point(352, 360);
        LabelOfficiant.Name = "LabelOfficiant";
        LabelOfficiant.Size = new Size(160, 28);
        LabelOfficiant.TabIndex = 26;
        LabelOfficiant.Text = Strings.Get("Milestones_LabelOfficiant_Text");
        // 
        // LabelOfficiantValue
        // 
        LabelOfficiantValue.Font = new Font("Segoe UI", 14F);
        LabelOfficiantValue.Location = new Point(352, 392);
        LabelOfficiantValue.Name = "LabelOfficiantValue";
        LabelOfficiantValue.Size = new Size(480, 28);
        LabelOfficiantValue.TabIndex = 27;
        LabelOfficiantValue.Text = Strings.Get("Milestones_LabelOfficiantNone_Text");
        // 
        // LabelOfficiantName
        // 
        LabelOfficiantName.Location = new Point(0, 0);
        LabelOfficiantName.Name = "LabelOfficiantName";
        LabelOfficiantName.Size = new Size(1, 1);
        LabelOfficiantName.Visible = false;
        // 
        // ButtonChooseOfficiant
        // 
        ButtonChooseOfficiant.CenterText = true;
        ButtonChooseOfficiant.Font = new Font("Segoe UI Semibold", 15F);
        ButtonChooseOfficiant.IsLight = true;
        ButtonChooseOfficiant.Location = new Point(848, 376);
        ButtonChooseOfficiant.Name = "ButtonChooseOfficiant";
        ButtonChooseOfficiant.Size = new Size(250, 48);
        ButtonChooseOfficiant.TabIndex = 28;
        ButtonChooseOfficiant.Text = Strings.Get("Milestones_ButtonChooseOfficiant_Text");
        ButtonChooseOfficiant.Click += ButtonChooseOfficiant_Click;
        // 
        // ButtonClearOfficiant
        // 
        ButtonClearOfficiant.CenterText = true;
        ButtonClearOfficiant.Font = new Font("Segoe UI Semibold", 15F);
        ButtonClearOfficiant.IsLight = true;
        ButtonClearOfficiant.Location = new Point(1110, 376);
        ButtonClearOfficiant.Name = "ButtonClearOfficiant";
        ButtonClearOfficiant.Size = new Size(278, 48);
        ButtonClearOfficiant.TabIndex = 29;
        ButtonClearOfficiant.Text = Strings.Get("Milestones_ButtonClearOfficiant_Text");
        ButtonClearOfficiant.Click += ButtonClearOfficiant_Click;
        // 
        // LabelNotes
        // 
        LabelNotes.Font = new Font("Segoe UI", 14F);
        LabelNotes.Location = new Point(352, 440);
        LabelNotes.Name = "LabelNotes";
        LabelNotes.Size = new Size(480, 28);
        LabelNotes.TabIndex = 30;
        LabelNotes.Text = Strings.Get("Milestones_LabelNotes_Text");
        // 
        // TextBoxNotes
        // 
        TextBoxNotes.Font = new Font("Segoe UI", 14F);
        TextBoxNotes.Location = new Point(352, 472);
        TextBoxNotes.Multiline = true;
        TextBoxNotes.Name = "TextBoxNotes";
        TextBoxNotes.ScrollBars = ScrollBars.Vertical;
        TextBoxNotes.Size = new Size(480, 100);
        TextBoxNotes.TabIndex = 31;
        // 
        // LabelPhotos
        // 
        LabelPhotos.Font = new Font("Segoe UI", 14F);
        LabelPhotos.Location = new Point(848, 440);
        LabelPhotos.Name = "LabelPhotos";
        LabelPhotos.Size = new Size(500, 28);
        LabelPhotos.TabIndex = 32;
        LabelPhotos.Text = Strings.Get("Milestones_LabelPhotos_Text");
        // 
        // ListBoxPhotos
        // 
        ListBoxPhotos.Font = new Font("Segoe UI", 14F);
        ListBoxPhotos.IntegralHeight = false;
        ListBoxPhotos.Location = new Point(848, 472);
        ListBoxPhotos.Name = "ListBoxPhotos";
        ListBoxPhotos.Size = new Size(500, 100);
        ListBoxPhotos.TabIndex = 33;
        // 
        // ButtonAddPhoto
        // 
        ButtonAddPhoto.CenterText = true;
        ButtonAddPhoto.Font = new Font("Segoe UI Semibold", 15F);
        ButtonAddPhoto.IsLight = true;
        ButtonAddPhoto.Location = new Point(848, 584);
        ButtonAddPhoto.Name = "ButtonAddPhoto";
        ButtonAddPhoto.Size = new Size(360, 48);
        ButtonAddPhoto.TabIndex = 34;
        ButtonAddPhoto.Text = Strings.Get("Milestones_ButtonAddPhoto_Text");
        ButtonAddPhoto.Click += ButtonAddPhoto_Click;
        // 
        // ButtonRemovePhoto
        // 
        ButtonRemovePhoto.CenterText = true;
        ButtonRemovePhoto.Font = new Font("Segoe UI Semibold", 15F);
        ButtonRemovePhoto.IsDanger = true;
        ButtonRemovePhoto.Location = new Point(1220, 584);
        ButtonRemovePhoto.Name = "ButtonRemovePhoto";
        ButtonRemovePhoto.Size = new Size(168, 48);
        ButtonRemovePhoto.TabIndex = 35;
        ButtonRemovePhoto.Text = Strings.Get("Milestones_ButtonRemovePhoto_Text");
        ButtonRemovePhoto.Click += ButtonRemovePhoto_Click;
        // 
        // ToggleBulletin
        // 
        ToggleBulletin.Font = new Font("Segoe UI Semibold", 16F);
        ToggleBulletin.Location = new Point(352, 648);
        ToggleBulletin.Name = "ToggleBulletin";
        ToggleBulletin.Size = new Size(480, 72);
        ToggleBulletin.TabIndex = 36;
        ToggleBulletin.Text = Strings.Get("Milestones_ToggleBulletin_Text");
        // 
        // TogglePublic
        // 
        TogglePublic.Font = new Font("Segoe UI Semibold", 16F);
        TogglePublic.Location = new Point(848, 648);
        TogglePublic.Name = "TogglePublic";
        TogglePublic.Size = new Size(540, 72);
        TogglePublic.TabIndex = 37;
        TogglePublic.Text = Strings.Get("Milestones_TogglePublic_Text");
        // 
        // ButtonNew
        // 
        ButtonNew.CenterText = true;
        ButtonNew.Font = new Font("Segoe UI Semibold", 15F);
        ButtonNew.IsLight = true;
        ButtonNew.Location = new Point(16, 12);
        ButtonNew.Name = "ButtonNew";
        ButtonNew.Size = new Size(190, 48);
        ButtonNew.TabIndex = 40;
        ButtonNew.Text = Strings.Get("Milestones_ButtonNew_Text");
        ButtonNew.Click += ButtonNew_Click;
        // 
        // ButtonRemove
        // 
        ButtonRemove.CenterText = true;
        ButtonRemove.Font = new Font("Segoe UI Semibold", 15F);
        ButtonRemove.IsDanger = true;
        ButtonRemove.Location = new Point(218, 12);
        ButtonRemove.Name = "ButtonRemove";
        ButtonRemove.Size = new Size(220, 48);
        ButtonRemove.TabIndex = 41;
        ButtonRemove.Text = Strings.Get("Milestones_ButtonRemove_Text");
        ButtonRemove.Click += ButtonRemove_Click;
        // 
        // ButtonSave
        // 
        ButtonSave.CenterText = true;
        ButtonSave.Font = new Font("Segoe UI Semibold", 15F);
        ButtonSave.IsPrimary = true;
        ButtonSave.Location = new Point(450, 12);
        ButtonSave.Name = "ButtonSave";
        ButtonSave.Size = new Size(200, 48);
        ButtonSave.TabIndex = 42;
        ButtonSave.Text = Strings.Get("Milestones_ButtonSave_Text");
        ButtonSave.Click += ButtonSave_Click;
        // 
        // ButtonAnnounce
        // 
        ButtonAnnounce.CenterText = true;
        ButtonAnnounce.Font = new Font("Segoe UI Semibold", 15F);
        ButtonAnnounce.IsLight = true;
        ButtonAnnounce.Location = new Point(16, 68);
        ButtonAnnounce.Name = "ButtonAnnounce";
        ButtonAnnounce.Size = new Size(460, 48);
        ButtonAnnounce.TabIndex = 43;
        ButtonAnnounce.Text = Strings.Get("Milestones_ButtonAnnounce_Text");
        ButtonAnnounce.Click += ButtonAnnounce_Click;
        // 
        // ButtonMakeSlide
        // 
        ButtonMakeSlide.CenterText = true;
        ButtonMakeSlide.Font = new Font("Segoe UI Semibold", 15F);
        ButtonMakeSlide.IsLight = true;
        ButtonMakeSlide.Location = new Point(488, 68);
        ButtonMakeSlide.Name = "ButtonMakeSlide";
        ButtonMakeSlide.Size = new Size(420, 48);
        ButtonMakeSlide.TabIndex = 44;
        ButtonMakeSlide.Text = Strings.Get("Milestones_ButtonWelcomeSlide_Text");
        ButtonMakeSlide.Click += ButtonMakeSlide_Click;
        // 
        // ButtonAddCalendar
        // 
        ButtonAddCalendar.CenterText = true;
        ButtonAddCalendar.Font = new Font("Segoe UI Semibold", 15F);
        ButtonAddCalendar.IsLight = true;
        ButtonAddCalendar.Location = new Point(920, 68);
        ButtonAddCalendar.Name = "ButtonAddCalendar";
        ButtonAddCalendar.Size = new Size(460, 48);
        ButtonAddCalendar.TabIndex = 45;
        ButtonAddCalendar.Text = Strings.Get("Milestones_ButtonCalendar_Text");
        ButtonAddCalendar.Click += ButtonAddCalendar_Click;
        // 
        // ButtonHelp
        // 
        ButtonHelp.CenterText = true;
        ButtonHelp.FlatStyle = FlatStyle.Flat;
        ButtonHelp.Font = new Font("Segoe UI Semibold", 15F);
        ButtonHelp.IsDanger = true;
        ButtonHelp.Location = new Point(1096, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.Size = new Size(120, 48);
        ButtonHelp.TabIndex = 46;
        ButtonHelp.Text = Strings.Get("Milestones_ButtonHelp_Text");
        ButtonHelp.Click += ButtonHelp_Click;
        // 
        // ButtonClose
        // 
        ButtonClose.CenterText = true;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15F);
        ButtonClose.IsLight = true;
        ButtonClose.Location = new Point(1228, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new Size(160, 48);
        ButtonClose.TabIndex = 47;
        ButtonClose.Text = Strings.Get("Milestones_ButtonClose_Text");
        ButtonClose.Click += ButtonClose_Click;
        // 
        // RockHeaderBar
        // 
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = RockTheme.HeaderText;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(1580, 64);
        RockHeaderBar.TabIndex = 0;
        // 
        // LabelBrand
        // 
        LabelBrand.BackColor = RockTheme.Header;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.TabIndex = 0;
        LabelBrand.Text = Strings.Get("Milestones_LabelBrand_Text");
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // LabelPageTitle
        // 
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(250, 12);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(1130, 40);
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = Strings.Get("Milestones_LabelPageTitle_Text");
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        // 
        // PanelBody
        // 
        PanelBody.AutoScroll = true;
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(LabelList);
        PanelBody.Controls.Add(ListBoxMilestones);
        PanelBody.Controls.Add(LabelType);
        PanelBody.Controls.Add(ComboBoxType);
        PanelBody.Controls.Add(LabelDate);
        PanelBody.Controls.Add(DateTimePickerDate);
        PanelBody.Controls.Add(LabelStart);
        PanelBody.Controls.Add(DateTimePickerStart);
        PanelBody.Controls.Add(LabelEnd);
        PanelBody.Controls.Add(DateTimePickerEnd);
        PanelBody.Controls.Add(LabelLocation);
        PanelBody.Controls.Add(ComboBoxLocation);
        PanelBody.Controls.Add(LabelRoom);
        PanelBody.Controls.Add(ComboBoxRoom);
        PanelBody.Controls.Add(LabelOffCampus);
        PanelBody.Controls.Add(TextBoxOffCampus);
        PanelBody.Controls.Add(LabelPeople);
        PanelBody.Controls.Add(ListBoxPeople);
        PanelBody.Controls.Add(LabelName);
        PanelBody.Controls.Add(TextBoxPersonName);
        PanelBody.Controls.Add(LabelRole);
        PanelBody.Controls.Add(ComboBoxRole);
        PanelBody.Controls.Add(ButtonChoosePerson);
        PanelBody.Controls.Add(ButtonAddPerson);
        PanelBody.Controls.Add(ButtonRemovePerson);
        PanelBody.Controls.Add(LabelOfficiant);
        PanelBody.Controls.Add(LabelOfficiantValue);
        PanelBody.Controls.Add(LabelOfficiantName);
        PanelBody.Controls.Add(ButtonChooseOfficiant);
        PanelBody.Controls.Add(ButtonClearOfficiant);
        PanelBody.Controls.Add(LabelNotes);
        PanelBody.Controls.Add(TextBoxNotes);
        PanelBody.Controls.Add(LabelPhotos);
        PanelBody.Controls.Add(ListBoxPhotos);
        PanelBody.Controls.Add(ButtonAddPhoto);
        PanelBody.Controls.Add(ButtonRemovePhoto);
        PanelBody.Controls.Add(ToggleBulletin);
        PanelBody.Controls.Add(TogglePublic);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(1580, 788);
        PanelBody.TabIndex = 1;
        // 
        // RockBottomBar
        // 
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Controls.Add(ButtonSave);
        RockBottomBar.Controls.Add(ButtonRemove);
        RockBottomBar.Controls.Add(ButtonNew);
        RockBottomBar.Controls.Add(ButtonAnnounce);
        RockBottomBar.Controls.Add(ButtonMakeSlide);
        RockBottomBar.Controls.Add(ButtonAddCalendar);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.ForeColor = RockTheme.HeaderText;
        RockBottomBar.Location = new Point(0, 852);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(1580, 128);
        RockBottomBar.TabIndex = 2;
        // 
        // FormMilestones
        // 
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        CancelButton = ButtonClose;
        ClientSize = new Size(1580, 980);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormMilestones";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.Get("Milestones_Form_Text");
        TopMost = true;
        ActiveControl = ComboBoxType;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        PanelBody.PerformLayout();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }

    /// <summary>
    /// The combo box shows ToString, which is the caption. The off-campus entry has FacilityId 0,
    /// and ReadEditor never saves that id because off-campus nulls the facility.
    /// </summary>
    private sealed class PlaceChoice
    {
        public bool OffCampus { get; init; }
        public int FacilityId { get; init; }
        public string Caption { get; init; } = string.Empty;

        public override string ToString()
        {
            return Caption;
        }
    }

    /// <summary>
    /// A null RoomId marks the whole-facility entry; listed rooms always have a positive id.
    /// </summary>
    private sealed class RoomChoice
    {
        public int? RoomId { get; init; }
        public string Caption { get; init; } = string.Empty;

        public override string ToString()
        {
            return Caption;
        }
    }

    /// <summary>
    /// The combo box shows Caption, while Key is what CurrentRoleKey returns and what is stored on
    /// a person's Role.
    /// </summary>
    private sealed class RoleChoice
    {
        public string Key { get; init; } = string.Empty;
        public string Caption { get; init; } = string.Empty;

        public override string ToString()
        {
            return Caption;
        }
    }
}
