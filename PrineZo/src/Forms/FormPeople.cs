/*
 * Builds and runs part of the people window. This part covers the household picker, a more-details
 * strip (prefix, middle name, suffix, gender, birth date and year), two after-save buttons, an
 * inline note, and a communication column of newsletter, outreach, directory and overdue-alert
 * choices. InstallAddPersonWindow creates these controls and then calls PlacePeopleNewsletter,
 * HideAfterSave and RememberPeopleStack, in that order. ShowPeopleNewsletter loads one person's
 * stored choices into the column, and SavePeopleNewsletter and SaveOverdueChoice write them back
 * for _currentPersonId. Typing in the household picker or opening its list refills it through
 * FillHouseholdChoices, which ranks households from the _familiesById cache and sets
 * _fillingHousehold so its own item and text changes do not re-enter the handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MySqlConnector;
using PrineZo.CustomControls;
using PrineZo.People;
using PrineZo.UI;
using PrineZo.Security;

namespace PrineZo.Forms;

public partial class FormPeople : Form
{
    private bool _newHousehold;
    private ComboBox _householdPick;
    private Panel _moreDetailsPanel;
    private ComboBox _prefixList;
    private TextBox _middleName;
    private ComboBox _suffixList;
    private ComboBox _genderList;
    private DateTimePicker _birthDate;
    private TextBox _birthYear;
    /// <summary>
    /// When true, the birth-date ValueChanged handler does not copy the picked year into
    /// _birthYear; the photo placeholder is still refreshed.
    /// </summary>
    private bool _ignoreBirthYear;
    /// <summary>
    /// The birth-date ValueChanged handler never copies a date whose year equals this value into
    /// the year box.
    /// </summary>
    private const int BirthDisplayYear = 2000;
    /// <summary>
    /// Set for the whole of FillHouseholdChoices. While it is set, the TextUpdate and DropDown
    /// handlers return at once, so the rebuild's own Items and Text changes cannot start a second
    /// fill.
    /// </summary>
    private bool _fillingHousehold;
    private RockPillButton _buttonAddAnother;
    private RockPillButton _buttonDonePerson;
    private Label _inlineNote;
    private CheckBox _peopleNewsletter;
    private Label _peopleNewsletterNote;
    private CheckBox _peopleAllowEmail;
    private CheckBox _peopleAllowText;
    private CheckBox _peopleAllowCall;
    private CheckBox _peopleShowPicture;
    private CheckBox _peopleShowEmail;
    private CheckBox _peopleShowPhone;
    private CheckBox _peopleShowAddress;
    private Panel _overdueChoice;
    private RadioButton _overdueEmail, _overdueText, _overdueInApp, _overdueDaily, _overdueEach;
    private ClassAgeSuggestBoard _classAge;
    private ComboBox _gradeList;
    private Label _gradeLabel;
    private bool _gradeChosenByStaff;
    private bool _applyingGrade;
    private bool _personGradeShown;
    public bool IsFormClosing;
    private Control _lastFocusedControl;
    private Control _lastFocusedEditableControl;
    private bool _skipNextVisibleRefresh;
    private int _peopleLoadGeneration;
    private Label _peopleLoadingLabel;
    /// <summary>
    /// Household cache keyed by family id. HouseholdsForPick fills it on its first successful read,
    /// dropping ids of 0 or less and keeping the first row of any duplicate id.
    /// </summary>
    private Dictionary<int, FamilyDatabase.Family> _familiesById;
    private HashSet<int> _activeMemberIds;
    private HashSet<int> _websiteSignInIds;
    private Label _phoneHint;
    private bool _isDirty;
    private bool _suppressDirty;
    private bool _refreshingEveryone;
    private bool _loadingPerson;
    private bool _householdPromptOpen;
    private int _householdPromptToken;
    private RockToggle _prospect;
    private RockToggle _unconfirmed;
    private ComboBox _peopleFilter;
    private Label _peopleFilterCaption;
    private bool _syncCategory;
    private Label _websiteNew;
    private Button _clearWebsiteNew;
    private Label _passkeyStatus;
    private RockPillButton _removePasskeys;
    private FormPerson _screenshotPerson;
    private FormFamily _screenshotFamily;
    private FormMissedWeeks _screenshotMissed;
    private RockToggle _deceasedToggle;
    private RockToggle _showDeceased;
    private Panel _deathPanel;
    private TextBox _deathMonth;
    private NumericUpDown _deathYear;
    private Label _deathHint;
    private bool _syncDeceased;
    private System.ComponentModel.IContainer components;
    private RockPillButton ButtonPeopleSave;
    private RockPillButton ButtonPeopleHelp;
    private RockPillButton ButtonPeopleClose;
    private RockPillButton ButtonTabNext;
    private RockPillButton ButtonTabBack;
    private Label label2;
    private RockPillButton ButtonPersonClearForm;
    private RockPillButton ButtonVirtualKeyboard;
    private RockCardPanel GroupBoxPersonName;
    public TextBox TextBoxPersonFirstName;
    public TextBox TextBoxPersonPreferredName;
    private Label label3;
    public TextBox TextBoxPersonLastName;
    private Label label18;
    private Label label19;
    private RockCardPanel GroupBoxPhysicalAddress;
    private TextBox TextBoxPersonZipCode;
    private Label label24;
    private Label label23;
    private TextBox TextBoxPersonAptNum;
    private Label Country;
    private TextBox TextBoxPersonCity;
    private Label label22;
    private TextBox TextBoxPersonStreetAddress;
    private Label label20;
    private TouchComboBox ComboBoxPersonStateRegion;
    private TouchComboBox ComboBoxPersonCountry;
    private Label label21;
    private RockCardPanel GroupBoxPersonContact;
    private Label LabelIsChurchMember;
    private TextBox TextBoxPersonPhone;
    private Label label16;
    private Label label17;
    private TextBox TextBoxPersonEmail;
    private CheckBox CheckBoxChurchMember;
    private Label label9;
    private TextBox TextBoxPersonComments;
    private RockPillButton ButtonPersonRemove;
    private RockPillButton ButtonImportCsv;
    private RockPillButton ButtonUserManager;
    private RockPillButton ButtonMilestones;
    private RockPillButton ButtonMissedWeeks;
    private RockPillButton ButtonMemberInvite;
    private RockPillButton ButtonTeamsSchedules;
    private TouchComboBox ComboBoxEveryone;
    private Label label1;
    private Label _labelHousehold;
    private RockPillButton _buttonChooseHousehold;
    private PersonNameContactControl _contact;
    private RockCardPanel GroupBoxWebsiteAccess;
    private Label LabelWebsiteAccessHint;
    private Label LabelWebsitePasswordStatus;
    private Label LabelWebsitePassword;
    private TextBox TextBoxWebsitePassword;
    private Label LabelWebsitePasswordConfirm;
    private TextBox TextBoxWebsitePasswordConfirm;
    private CheckBox CheckBoxRemoveWebsitePassword;
    private PrineZo.UI.RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private PrineZo.UI.RockBottomBar RockBottomBar;
    private RockCardPanel _personTaskCard;
    private ListBox _personTaskList;
    private Label _personTaskStatus;
    private RockPillButton _personTaskAdd;
    private RockPillButton _myTasksButton;
    private TableLayoutPanel _addressTable;
    private int _addressCardHeight;
    private TableLayoutPanel _websiteTable;
    private FlowLayoutPanel _categoryFlow;
    private FlowLayoutPanel _bottomFlow;
    private bool _fittingPeople;
    private bool _peopleLayoutReady;
    private bool _applyingPeopleLayout;
    private Panel _memberSincePanel;
    private TextBox _memberSinceMonth;
    private NumericUpDown _memberSinceYear;
    private bool _memberSinceKnown;
    private DateTime? _loadedMemberSince;
    private const int PersonPickLimit = 50;
    private Panel _personPickPanel;
    private Label _personPickCaption;
    private ListView _personPickList;
    private RockPillButton _buttonPickLoad;
    private RockPillButton _buttonPickKeepNew;
    private System.Windows.Forms.Timer _personPickTimer;
    private RockCardPanel _photoCard;
    private PictureBox _personPhoto;
    private RockPillButton _buttonChangePicture;
    private int _photoGeneration;
    private const int PortraitMaxSide = 800;
    private const int PortraitTargetBytes = 49152;
    private CheckBox _married;
    private Label _marriedTo;
    private Label _spouseCaption;
    private TextBox _spouseName;
    private PersonTypeAhead _spouseAhead;
    private PrineZoDatabase.Couple _loadedCouple;
    private int _spousePersonId;
    private Action<int> _requestSaved;
    private Action _requestAbandoned;
    private RockPillButton _welcomeSeriesButton;
    private RockPillButton _followUpButton;
    private Label _followUpDue;

    /// <summary>Builds the household picker, the more-details strip, the after-save buttons and the inline note,
    /// then places the communication column and remembers the card stacking.</summary>
    private void InstallAddPersonWindow()
    {
        // AutoSize is turned off so the fixed bounds from AddPersonLayout are not overridden by
        // the label's text size.
        _labelHousehold.AutoSize = false;
        _labelHousehold.Bounds = AddPersonLayout.HouseholdLabel;
        // DropDown style lets the user type a filter. With IntegralHeight off, the list keeps the
        // fixed 240-pixel drop height.
        _householdPick = new ComboBox
        {
            Name = nameof(_householdPick), Bounds = AddPersonLayout.HouseholdPick,
            DropDownStyle = ComboBoxStyle.DropDown, Font = new Font("Segoe UI", 12F), IntegralHeight = false,
            DropDownHeight = 240
        };
        LorleVelToolTips.Set(_householdPick, "People__householdPick_ToolTip");
        _householdPick.TextUpdate += HouseholdPick_TextUpdate;
        _householdPick.DropDown += HouseholdPick_DropDown;
        _householdPick.SelectedIndexChanged += HouseholdPick_SelectedIndexChanged;
        // Leaving the picker re-runs the required-field highlight, because a household may have
        // been chosen or cleared.
        _householdPick.Leave += (_, _) => HighlightRequired();
        GroupBoxPersonName.Controls.Add(_householdPick);

        _moreDetailsPanel = new Panel { Name = nameof(_moreDetailsPanel), Bounds = AddPersonLayout.MoreDetailsPanel, Visible = true, BackColor = RockTheme.Page };
        // DetailCombo adds its own caption label to the strip. Every combo sits at top 28 with a
        // width of 140, except the one at left 344, which gets 120.
        _prefixList = DetailCombo(nameof(_prefixList), 8, Strings.AddPerson_Prefix, "", "Mr.", "Mrs.", "Ms.", "Dr.", "Pastor", "Rev.");
        // Placed at left 156, width 180 to line up with the Middle caption added further down.
        _middleName = new TextBox { Name = nameof(_middleName), Bounds = new Rectangle(156, 28, 180, 32), Font = new Font("Segoe UI", 12F) };
        LorleVelToolTips.Set(_middleName, "People__middleName_ToolTip");
        _suffixList = DetailCombo(nameof(_suffixList), 344, Strings.AddPerson_Suffix, "", "Jr.", "Sr.", "II", "III", "IV");
        _genderList = DetailCombo(nameof(_genderList), 472, Strings.Get("People_GenderStar"), "", Strings.AddPerson_Male, Strings.AddPerson_Female);
        //The photo placeholder follows the gender pick
        _genderList.SelectedIndexChanged += (_, _) => RefreshPhotoPlaceholder();
        // With the check box shown and unchecked, the birth date starts as "not given" rather than
        // today's date.
        _birthDate = new DateTimePicker { Name = nameof(_birthDate), Bounds = new Rectangle(620, 28, 220, 32), Font = new Font("Segoe UI", 12F), Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false };
        LorleVelToolTips.Set(_birthDate, "People__birthDate_ToolTip");
        // The custom "MMMM d" format shows only month and day, so the year is held in the separate
        // _birthYear box.
        _birthDate.Format = DateTimePickerFormat.Custom;
        _birthDate.CustomFormat = "MMMM d";
        //A real year picked in the date carries over to the year box; the placeholder is refreshed either way
        _birthDate.ValueChanged += (_, _) =>
        {
            // The copy needs both controls to exist and the date box to be checked. An unchecked
            // date never overwrites a typed year.
            if (!_ignoreBirthYear && _birthDate != null && _birthYear != null && _birthDate.Checked)
            {
                var value = _birthDate.Value;
                // For example, picking a date in 1985 writes "1985". A year of 2000 or a year
                // before 1901 leaves the year box as it was.
                if (value.Year >= 1901 && value.Year != BirthDisplayYear)
                {
                    // The year is formatted with the invariant culture so the box always gets
                    // plain four-digit digits.
                    _birthYear.Text = value.Year.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            RefreshPhotoPlaceholder();
        };

        _birthYear = new TextBox { Name = nameof(_birthYear), Font = new Font("Segoe UI", 12F), PlaceholderText = "yyyy" };
        LorleVelToolTips.Set(_birthYear, "People_BirthYear_ToolTip");
        TextBoxMic.Skip(_birthYear);
        // Each caption is built with the same left and width as the control below it, so the two
        // stack as one pair.
        _moreDetailsPanel.Controls.Add(DetailLabel(Strings.AddPerson_Middle, 156, 180));
        _moreDetailsPanel.Controls.Add(_middleName);
        _moreDetailsPanel.Controls.Add(DetailLabel(Strings.AddPerson_BirthDate, 620, 220));
        _moreDetailsPanel.Controls.Add(_birthDate);
        _moreDetailsPanel.Controls.Add(_birthYear);
        PanelBody.Controls.Add(_moreDetailsPanel);

        //After-save actions sit in the bottom bar, hidden until a save.
        _buttonAddAnother = AfterSaveButton(nameof(_buttonAddAnother), AddPersonLayout.AddAnother, Strings.Get("AddPerson_AddToHousehold"), ButtonAddAnother_Click);
        _buttonDonePerson = AfterSaveButton(nameof(_buttonDonePerson), AddPersonLayout.Done, Strings.AddPerson_Done, ButtonDonePerson_Click);

        //The inline validation note, in the bottom bar
        _inlineNote = new Label
        {
            Name = nameof(_inlineNote), Bounds = AddPersonLayout.InlineNote, Font = new Font("Segoe UI", 11F, FontStyle.Bold),
            ForeColor = RockTheme.Danger, TextAlign = ContentAlignment.MiddleLeft, AutoSize = false, Visible = false
        };
        RockBottomBar.Controls.Add(_inlineNote);
        // The communication column is placed before the stack is remembered.
        PlacePeopleNewsletter();
        HideAfterSave();
        // RememberPeopleStack records card tops only on its first call, so a later call keeps the
        // first positions.
        RememberPeopleStack();
    }

    /// <summary>The communication column: the newsletter switch with its note, the outreach channels, and the
    /// directory privacy switches.</summary>
    private void PlacePeopleNewsletter()
    {
        // The column is a fixed 280-pixel-wide panel on the body. Every switch in it is full width
        // at a fixed top.
        var column = new Panel { Name = "_peopleNewsletterColumn", Bounds = new Rectangle(1242, 548, 280, 276), BackColor = RockTheme.Page };
        // Switch tops step by 56 with a height of 52, leaving a 4-pixel gap. The newsletter switch
        // is taller (72) and has its note at 74 under it.
        _peopleNewsletter = PeopleChoice(nameof(_peopleNewsletter), 0, Strings.Get("Newsletter_CheckNewsletterEmail"), 72);
        _peopleNewsletterNote = new Label
        {
            Name = nameof(_peopleNewsletterNote), Bounds = new Rectangle(8, 74, 264, 28), Font = new Font("Segoe UI", 12F),
            Text = Strings.Get("Newsletter_NeedEmail")
        };
        _peopleAllowEmail = PeopleChoice(nameof(_peopleAllowEmail), 108, Strings.Get("Newsletter_AllowEmail"), 52);
        _peopleAllowText = PeopleChoice(nameof(_peopleAllowText), 164, Strings.Get("Newsletter_AllowText"), 52);
        _peopleAllowCall = PeopleChoice(nameof(_peopleAllowCall), 220, Strings.Get("Newsletter_AllowCall"), 52);
        column.Controls.Add(_peopleNewsletter);
        column.Controls.Add(_peopleNewsletterNote);
        column.Controls.Add(_peopleAllowEmail);
        column.Controls.Add(_peopleAllowText);
        column.Controls.Add(_peopleAllowCall);
        //Directory switches ride below the outreach ones in the same panel
        _peopleShowPicture = PeopleChoice(nameof(_peopleShowPicture), 276, Strings.Get("People_DirectoryShowPicture"), 52);
        _peopleShowEmail = PeopleChoice(nameof(_peopleShowEmail), 332, Strings.Get("People_DirectoryShowEmail"), 52);
        _peopleShowPhone = PeopleChoice(nameof(_peopleShowPhone), 388, Strings.Get("People_DirectoryShowPhone"), 52);
        _peopleShowAddress = PeopleChoice(nameof(_peopleShowAddress), 444, Strings.Get("People_DirectoryShowAddress"), 52);
        column.Controls.Add(_peopleShowPicture);
        column.Controls.Add(_peopleShowEmail);
        column.Controls.Add(_peopleShowPhone);
        column.Controls.Add(_peopleShowAddress);
        //How this person is told about overdue work (PrineZoDatabase.SaveOverdueAlertPreference), under the switches
        _overdueChoice = new Panel { Name = nameof(_overdueChoice), BackColor = RockTheme.Page };
        var channels = new Panel { Name = "_overdueChannels" };
        var cadences = new Panel { Name = "_overdueCadences" };
        _overdueEmail = OverdueRadio(channels, nameof(_overdueEmail), Strings.Person_OverdueEmail, "Person_OverdueEmail_ToolTip");
        _overdueText = OverdueRadio(channels, nameof(_overdueText), Strings.Person_OverdueText, "Person_OverdueText_ToolTip");
        _overdueInApp = OverdueRadio(channels, nameof(_overdueInApp), Strings.Person_OverdueInApp, "Person_OverdueInApp_ToolTip");
        _overdueDaily = OverdueRadio(cadences, nameof(_overdueDaily), Strings.Person_OverdueDaily, "Person_OverdueDaily_ToolTip");
        _overdueEach = OverdueRadio(cadences, nameof(_overdueEach), Strings.Person_OverdueEach, "Person_OverdueEach_ToolTip");
        _overdueChoice.Controls.Add(new Label { Name = "_overdueTitle", Text = Strings.Person_OverdueTitle, Font = new Font("Segoe UI Semibold", 14F), AutoEllipsis = true });
        _overdueChoice.Controls.Add(new Label { Name = "_overdueNote", Text = Strings.Person_OverdueNote, Font = new Font("Segoe UI", 10F) });
        _overdueChoice.Controls.Add(channels);
        _overdueChoice.Controls.Add(cadences);
        column.Controls.Add(_overdueChoice);
        PanelBody.Controls.Add(column);
        // Brought to the front so the column draws over any body control it overlaps.
        column.BringToFront();
        //The newsletter needs an email address, so typing one re-checks whether it can be turned on.
        TextBoxPersonEmail.TextChanged += (_, _) => ShowPeopleNewsletterEnabled();
        // Shows the defaults (person id 0) until a person is loaded.
        ShowPeopleNewsletter(0);
    }

    /// <summary>
    /// Adds the radio to the given panel, and that panel decides which radios are exclusive with
    /// it.
    /// </summary>
    private static RadioButton OverdueRadio(Panel group, string name, string caption, string toolTipKey)
    {
        var radio = new RadioButton { Name = name, Text = caption, Font = new Font("Segoe UI", 11F), AutoEllipsis = true };
        LorleVelToolTips.Set(radio, toolTipKey);
        group.Controls.Add(radio);
        return radio;
    }

    /// <summary>
    /// Returns a RockToggle typed as CheckBox. Its tooltip key is built from the form name and the
    /// control name.
    /// </summary>
    private CheckBox PeopleChoice(string name, int top, string caption, int height)
    {
        var box = new RockToggle { Name = name, AutoSize = false, Bounds = new Rectangle(0, top, 280, height), Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0), Text = caption };
        LorleVelToolTips.Set(box, LorleVelToolTips.Key(nameof(FormPeople), name));
        return box;
    }

    /// <summary>Remembers each left-column card's original top, once.</summary>
    private void RememberPeopleStack()
    {
        // Returns early once any tops are stored, so the first recorded positions are kept.
        if (_stackTops.Count > 0)
        {
            return;
        }

        // The task card is included only when it has been created.
        List<Control> cards = [GroupBoxPersonContact, CheckBoxChurchMember, GroupBoxPhysicalAddress, label9, TextBoxPersonComments, GroupBoxWebsiteAccess];
        if (_personTaskCard != null)
        {
            cards.Add(_personTaskCard);
        }
        foreach (var card in cards)
        {
            // Keyed by control, so each card maps to its own top.
            _stackTops[card] = card.Top;
        }
    }

    /// <summary>
    /// Delegates to ApplyPeopleScreenLayout and adds nothing of its own.
    /// </summary>
    private void ApplyPeopleStack()
    {
        ApplyPeopleScreenLayout();
    }

    /// <summary>Reads one person's outreach and directory choices into the communication column; a person id of 0
    /// shows the defaults.</summary>
    private void ShowPeopleNewsletter(int personId)
    {
        // Does nothing if the column has not been built.
        if (_peopleNewsletter == null) return;
        // A person id of 0 or below uses a fresh PersonOutreach, so the switches show its
        // defaults.
        var outreach = personId > 0 ? PeopleDatabase.Instance.ReadOutreach(personId) : new PersonOutreach();
        // A stored newsletter opt-in shows as on only if the email box currently passes CanOptIn.
        _peopleNewsletter.Checked = outreach.NewsletterByEmail && PersonOutreachRules.CanOptIn(TextBoxPersonEmail.Text);
        if (_peopleAllowEmail != null) _peopleAllowEmail.Checked = outreach.AllowEmail;
        if (_peopleAllowText != null) _peopleAllowText.Checked = outreach.AllowText;
        if (_peopleAllowCall != null) _peopleAllowCall.Checked = outreach.AllowCall;
        ShowPeopleDirectoryChoices(personId);
        // Runs after the loads so the enabled state and the note match the current email text.
        ShowPeopleNewsletterEnabled();
        // A person with no stored choice (or none yet) shows the engine's default: e-mail, once a day.
        var overdue = personId > 0 ? PrineZoDatabase.Instance.ReadOverdueAlertPreference(personId) : OverdueAlertPreference.CreateDefault();
        // Only the email radio is null-checked, because all five radios are created together in
        // PlacePeopleNewsletter.
        if (_overdueEmail != null)
        {
            // Each radio is set by comparing the stored string. For example, Channel "inapp" and
            // Cadence "daily" check _overdueInApp and _overdueDaily.
            _overdueText.Checked = overdue.Channel == "text";
            _overdueInApp.Checked = overdue.Channel == "inapp";
            _overdueEmail.Checked = overdue.Channel == "email";
            _overdueEach.Checked = overdue.Cadence == "each";
            _overdueDaily.Checked = overdue.Cadence == "daily";
        }
    }

    /// <summary>Saves the person's overdue-alert channel and cadence.</summary>
    private bool SaveOverdueChoice()
    {
        // Returns true when the radios were never built, since there is nothing to save. Returns
        // false when they exist but there is no saved person yet (id 0 or below).
        if (_overdueEmail == null || _currentPersonId <= 0) return _overdueEmail == null;
        // Text wins over in-app, and anything else is saved as "email". "each" is saved only when
        // that radio is checked, otherwise "daily". With no channel radio checked, the save is
        // "email".
        return PrineZoDatabase.Instance.SaveOverdueAlertPreference(_currentPersonId, new OverdueAlertPreference
        {
            Channel = _overdueText.Checked ? "text" : _overdueInApp.Checked ? "inapp" : "email",
            Cadence = _overdueEach.Checked ? "each" : "daily"
        });
    }

    /// <summary>Without an email address the newsletter switch is off and disabled, and its note says why.</summary>
    private void ShowPeopleNewsletterEnabled()
    {
        if (_peopleNewsletter == null || _peopleNewsletterNote == null) return;
        // The same CanOptIn check used when loading decides the switch here, so load and typing
        // agree.
        var canOptIn = PersonOutreachRules.CanOptIn(TextBoxPersonEmail.Text);
        _peopleNewsletter.Enabled = canOptIn;
        _peopleNewsletterNote.Visible = !canOptIn;
        // Turning the switch off here means a later save cannot store an opt-in without an email
        // address.
        if (!canOptIn) _peopleNewsletter.Checked = false;
    }

    /// <summary>Saves the newsletter and outreach choices for the current person, then the directory choices.</summary>
    private bool SavePeopleNewsletter()
    {
        // Same return pattern as SaveOverdueChoice: true when the column is absent, false when
        // there is no saved person.
        if (_peopleNewsletter == null || _currentPersonId <= 0) return _peopleNewsletter == null;
        var choice = new PersonOutreach
        {
            NewsletterByEmail = _peopleNewsletter.Checked,
            AllowEmail = _peopleAllowEmail?.Checked ?? false,
            AllowText = _peopleAllowText?.Checked ?? false,
            AllowCall = _peopleAllowCall?.Checked ?? false
        };
        // Passes the current email text, the source "app" and the signed-in user's id, which is
        // null when there is no UserContext.
        var saved = PeopleDatabase.Instance.SaveOutreach(_currentPersonId, TextBoxPersonEmail.Text, choice, "app", UserContext.Current?.UserId);
        // The directory choices are saved whatever the outreach save returned. Only the outreach
        // result is returned.
        SavePeopleDirectoryChoices();
        return saved;
    }

    /// <summary>Every directory switch on the form.</summary>
    private CheckBox[] PeopleDirectorySwitches()
    {
        // An entry can be null if the column was not built.
        return [_peopleShowPicture, _peopleShowEmail, _peopleShowPhone, _peopleShowAddress];
    }

    /// <summary>Shows the person's stored directory choices, or the opted-out standing when there is no person.</summary>
    private void ShowPeopleDirectoryChoices(int personId)
    {
        // With no person, the opted-out standing is shown instead of a read.
        var choice = personId > 0 ? PeopleDatabase.Instance.ReadDirectoryChoice(personId) : PersonDirectoryChoice.OptedOut();
        if (_peopleShowPicture != null) _peopleShowPicture.Checked = choice.ShowPicture;
        if (_peopleShowEmail != null) _peopleShowEmail.Checked = choice.ShowEmail;
        if (_peopleShowPhone != null) _peopleShowPhone.Checked = choice.ShowPhone;
        if (_peopleShowAddress != null) _peopleShowAddress.Checked = choice.ShowAddress;
    }

    /// <summary>Saves the four directory switches for the current person.</summary>
    private void SavePeopleDirectoryChoices()
    {
        // Only the picture switch is checked for null. A missing email, phone or address switch
        // falls back to true in the saved choice.
        if (_peopleShowPicture == null || _currentPersonId <= 0) return;
        var choice = new PersonDirectoryChoice
        {
            ShowPicture = _peopleShowPicture.Checked, ShowEmail = _peopleShowEmail?.Checked ?? true,
            ShowPhone = _peopleShowPhone?.Checked ?? true, ShowAddress = _peopleShowAddress?.Checked ?? true
        };
        // The result of this save is not checked.
        PeopleDatabase.Instance.SaveDirectoryChoice(_currentPersonId, choice);
    }

    /// <summary>A caption-over-combo pair on the more-details strip.</summary>
    private ComboBox DetailCombo(string name, int left, string caption, params string[] items)
    {
        // The width depends on position. For example, prefix at 8 spans 8 to 148, suffix at 344
        // spans 344 to 464, and gender at 472 spans 472 to 612.
        var box = new ComboBox
        {
            Name = name, Bounds = new Rectangle(left, 28, left == 344 ? 120 : 140, 32) ,
            DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 12F)
        };
        LorleVelToolTips.Set(box, LorleVelToolTips.Key(nameof(FormPeople), name));
        box.Items.AddRange(items);
        // Selects the first item. Every caller passes an empty string first, so each combo starts
        // blank.
        box.SelectedIndex = 0;
        // The caption takes the combo's width, so it covers exactly the control under it.
        _moreDetailsPanel.Controls.Add(DetailLabel(caption, left, box.Width));
        _moreDetailsPanel.Controls.Add(box);
        return box;
    }

    /// <summary>Segoe UI 9pt caption over the control under it.</summary>
    private static Label DetailLabel(string caption, int left, int width) => new()
    {
        Text = caption, Bounds = new Rectangle(left, 4, width, 22), Font = new Font("Segoe UI", 9F),
        AutoSize = false, TextAlign = ContentAlignment.MiddleLeft
    };

    /// <summary>A bottom-bar action that stays invisible until a save.</summary>
    private RockPillButton AfterSaveButton(string name, Rectangle bounds, string caption, EventHandler click)
    {
        var button = new RockPillButton
        {
            Name = name, Bounds = bounds, Text = caption, Font = new Font("Segoe UI Semibold", 15F), Visible = false,
            CenterText = true, IsLight = true, ForeColor = RockTheme.Header
        };
        LorleVelToolTips.Set(button, LorleVelToolTips.Key(nameof(FormPeople), name));
        button.Click += click;
        RockBottomBar.Controls.Add(button);
        return button;
    }

    private void HouseholdPick_TextUpdate(object sender, EventArgs e)
    {
        // Ignores text changes made by FillHouseholdChoices itself.
        if (_fillingHousehold || _householdPick == null)
        {
            return;
        }
        var typed = _householdPick.Text.Trim();
        // Typing clears any chosen household: it is neither new nor an existing family (-1) until
        // something is picked.
        _newHousehold = false;
        _familyId = -1;
        //Typing is a new destination, so the move forgets its last choice
        _householdMove.ForgetChoice();
        ClearInlineNote();
        // Clears the household shown on the label, since no household is chosen while typing.
        PersonEntryChrome.ShowHousehold(_labelHousehold, string.Empty);
        //Filter the household list while they type and keep it open
        FillHouseholdChoices(typed, 0);
        // Puts the caret at the end so the rebuild does not leave it mid-word or select the typed
        // text.
        _householdPick.SelectionStart = _householdPick.Text.Length;
        _householdPick.DroppedDown = true;
        HighlightRequired();
    }

    /// <summary>Opening the list shows every household when a household is already chosen; otherwise the typed
    /// text filters it.</summary>
    private void HouseholdPick_DropDown(object sender, EventArgs e)
    {
        if (_fillingHousehold || _householdPick == null)
        {
            return;
        }
        // When a HouseholdChoice is already selected, the filter is empty so the full list shows,
        // and the chosen family (when above 0) is kept selected.
        var typed = _householdPick.SelectedItem is HouseholdChoice ? string.Empty : _householdPick.Text.Trim();
        FillHouseholdChoices(typed, _familyId > 0 ? _familyId : 0);
    }

    /// <summary>The households to rank: the cached list when it has rows, a fresh read when it does not, and the
    /// households whose name starts with the typed text when even the read fails.</summary>
    private IEnumerable<FamilyDatabase.Family> HouseholdsForPick(string typed)
    {
        // A non-empty cache is reused without another read.
        if (_familiesById is { Count: > 0 })
        {
            return _familiesById.Values;
        }

        try
        {
            var read = FamilyDatabase.Instance.TryGetAllFamilies();
            if (read != null)
            {
                // For example, rows with ids 0, 5, 5 and 7 become {5: first row 5, 7: row 7}.
                _familiesById = read.Where(f => f.FamilyId > 0).GroupBy(f => f.FamilyId).ToDictionary(g => g.Key, g => g.First());
                return _familiesById.Values;
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("People: the household list could not be read.", ex);
        }

        // Reached when the read returned null or threw. The cache stays empty, so the next call
        // tries the full read again.
        SimpleFileLogger.LogWarning("People: the household list was not loaded; searching households that start with the typed text.", null);
        // With no typed text, nothing can be searched, so null is returned.
        return typed.Length > 0 ? FamilyDatabase.Instance.GetFamiliesByNameStartsWith(typed) : null;
    }

    private void FillHouseholdChoices(string typed, int keepFamilyId)
    {
        if (_householdPick == null)
        {
            return;
        }
        // The current text is saved so it can be put back when no household is reselected after
        // the items are cleared.
        var text = _householdPick.Text;
        _fillingHousehold = true;
        try
        {
            // Households are ranked against both the person's last name and the typed text.
            var ranked = HouseholdMatchRank.Rank(HouseholdsForPick(typed), TextBoxPersonLastName.Text, typed);
            // BeginUpdate and EndUpdate hold off repainting while the items are replaced.
            _householdPick.BeginUpdate();
            try
            {
                _householdPick.Items.Clear();
                // The "new household" entry, with id 0, is always the first item.
                _householdPick.Items.Add(new HouseholdChoice(true, 0, Strings.AddPerson_NewHousehold));
                HouseholdChoice found = null;
                foreach (var match in ranked)
                {
                    // Each caption is built from the family name, city and address.
                    var choice = new HouseholdChoice(false, match.Family.FamilyId, AddPersonEntry.Caption(match.Family.FamilyName, match.Family.City, match.Family.Address));
                    _householdPick.Items.Add(choice);
                    // Remembers the entry for the family to keep, if it shows up in the ranked
                    // list.
                    if (keepFamilyId > 0 && match.Family.FamilyId == keepFamilyId)
                    {
                        found = choice;
                    }
                }
                if (found != null)
                {
                    _householdPick.SelectedItem = found;
                }
                else
                {
                    // Otherwise there is no selection and the typed text is restored into the box.
                    _householdPick.SelectedIndex = -1;
                    _householdPick.Text = text;
                }
            }
            finally
            {
                _householdPick.EndUpdate();
            }
        }
        catch (Exception ex)
        {
            // A failure is logged and the picker keeps whatever items it had reached.
            SimpleFileLogger.LogWarning("People: the household list could not be filled.", ex);
        }
        finally
        {
            // Cleared in finally so the handlers work again even after a failure.
            _fillingHousehold = false;
        }
    }
}
