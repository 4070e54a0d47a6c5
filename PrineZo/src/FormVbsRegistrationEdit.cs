/*
 * Builds a staff-entered registration for one event: a parent contact, an emergency contact, a
 * list of children and a list of pickup names, all gathered into one draft that starts with a
 * staff source and Approved status. Children and pickups are added one at a time to the draft's
 * lists. Each add redraws the list boxes and the fee line from the draft, not from the inputs.
 * Saving copies the contact fields into the draft, then runs validation, household matching,
 * placement against current enrollment, fee pricing and the database insert in that order,
 * stopping with a message at the first failure. Sample mode fills the screen for display and makes
 * Save do nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.CustomControls;
using PrineZo.UI;

namespace PrineZo
{
    // The staff registration screen: one family with its children and
    // pickups, checked, placed and saved in one step.
    public class FormVbsRegistrationEdit : Form
    {
        /// <summary>
        /// Supplies the group list, fee settings and event id. Its Groups order must match the
        /// group combo's item order, because AddChild indexes one by the other.
        /// </summary>
        private readonly VbsEventDraft _event;
        /// <summary>
        /// Set only by ShowSample; when true, SaveRegistration returns at once.
        /// </summary>
        private bool _sample;
        /// <summary>
        /// The single draft this form fills. Children and pickups build up in its lists until save,
        /// and no code here removes an entry.
        /// </summary>
        private readonly VbsRegistrationDraft _draft =
            new VbsRegistrationDraft { Source = "staff", Status = "Approved" };

        private readonly PersonNameContactControl _parent = new PersonNameContactControl();
        private readonly PersonNameContactControl _emergency = new PersonNameContactControl();
        private readonly TextBox _emergencyPhone = new TextBox();
        private readonly TextBox _childFirst = new TextBox();
        private readonly TextBox _childLast = new TextBox();
        /// <summary>
        /// Not placed by itself: AddChildFields binds it to the two child name boxes and docks its
        /// match list under the last-name box.
        /// </summary>
        private readonly PersonNameContactControl _childNames = new PersonNameContactControl();
        /// <summary>
        /// Created in AddChildFields rather than here, so it stays null until the constructor makes
        /// that call; the same holds for _photo.
        /// </summary>
        private RockToggle _useBirth;
        private readonly DateTimePicker _birth = new DateTimePicker();
        private readonly TextBox _grade = new TextBox();
        private readonly ComboBox _group = new ComboBox();
        private readonly ComboBox _shirt = new ComboBox();
        private readonly TextBox _allergies = new TextBox();
        private readonly TextBox _medical = new TextBox();
        private RockToggle _photo;
        private readonly ListBox _children = new ListBox();
        private readonly PersonNameContactControl _pickup = new PersonNameContactControl();
        private readonly ListBox _pickups = new ListBox();
        private readonly Label _fee = new Label();

        public FormVbsRegistrationEdit(VbsEventDraft ev)
        {
            LorleVelToolTips.Set(_emergencyPhone, "VbsRegistrationEdit_EmergencyPhone_ToolTip", false);
            LorleVelToolTips.Set(_childFirst, "VbsRegistrationEdit_ChildFirst_ToolTip", false);
            LorleVelToolTips.Set(_childLast, "VbsRegistrationEdit_ChildLast_ToolTip", false);
            LorleVelToolTips.Set(_birth, "VbsRegistrationEdit_DateBirth_ToolTip", false);
            LorleVelToolTips.Set(_grade, "VbsRegistrationEdit_Grade_ToolTip", false);
            LorleVelToolTips.Set(_group, "VbsRegistrationEdit_ComboGroup_ToolTip", false);
            LorleVelToolTips.Set(_shirt, "VbsRegistrationEdit_ComboShirt_ToolTip", false);
            LorleVelToolTips.Set(_allergies, "VbsRegistrationEdit_Allergies_ToolTip", false);
            LorleVelToolTips.Set(_medical, "VbsRegistrationEdit_TextMedical_ToolTip", false);
            LorleVelToolTips.Set(_children, "VbsRegistrationEdit_ListChildren_ToolTip", false);
            LorleVelToolTips.Set(_pickups, "VbsRegistrationEdit_ListPickups_ToolTip", false);
            LorleVelToolTips.Attach(this);
            // The event is stored before FillGroups and anything else that reads _event; the draft
            // carries the id into validation and the insert.
            _event = ev;
            _draft.EventId = ev.EventId;
            Panel body;
            RockBottomBar bar;
            RockPillButton help, close;
            VbsFormChrome.Build(this, "VbsRegEdit_Form_Text", "VbsRegEdit_Form_Text",
                out body, out bar, out help, out close);
            help.Click += (s, e) => HelpForms.FormGeneralHelp.Show(this, Strings.Get("VbsRegEdit_Form_Text"),
                Strings.Get("VbsRegEdit_Help"), "Monthly calendar", null, null);
            close.Click += (s, e) => Close();
            RockPillButton save = VbsFormChrome.Pill("ButtonSaveRegistration", Strings.Get("VbsRegEdit_Save"), 16, 12, 280);
            save.IsPrimary = true;
            save.Click += (s, e) => SaveRegistration();
            bar.Controls.Add(save);

            _parent.Name = "PersonPicker";
            _parent.ShowPreferred = false;
            _parent.Font = new Font("Segoe UI", 14F);
            _parent.Location = new Point(16, 8);
            _parent.Size = new Size(500, 150);
            // The result is kept only when a person is picked; PersonChosen below stores the ids.
            _parent.StartPeopleLookup(null, true);
            // The result is only kept once somebody picks a name.
            _parent.PersonChosen += (s, e) => RememberParent();
            // Whenever the picker reports no person id, the stored parent and household ids are
            // reset, so a name edited after a pick is not saved against the earlier person's
            // record.
            _parent.NamesChanged += (s, e) =>
            {
                if (_parent.PersonId <= 0) { _draft.ParentPersonId = 0; _draft.HouseholdId = 0; }
            };
            body.Controls.Add(_parent);
            _emergency.Name = "EmergencyPicker";
            _emergency.PlaceNamesOnly(body, 16, 164, 500);
            body.Controls.Add(VbsFormChrome.Caption("LabelEmergencyPhone", Strings.Get("VbsRegEdit_EmergencyPhone"), 16, 248, 220));
            Place(_emergencyPhone, "TextEmergencyPhone", 250, 244, 260);
            body.Controls.Add(_emergencyPhone);
            _children.Name = "ListChildren";
            _children.Font = new Font("Segoe UI", 12F);
            _children.Location = new Point(24, 288);
            _children.Size = new Size(500, 110);
            body.Controls.Add(_children);

            // The child fields go in the right-hand column of the same body panel; the Add Child
            // button sits below them.
            AddChildFields(body);
            RockPillButton add = VbsFormChrome.Pill("ButtonAddChild", Strings.Get("VbsRegEdit_AddChild"), 540, 600, 240);
            add.Click += (s, e) => AddChild();
            body.Controls.Add(add);
            _pickups.Name = "ListPickups";
            _pickups.Font = new Font("Segoe UI", 12F);
            _pickups.Location = new Point(24, 540);
            _pickups.Size = new Size(500, 120);
            body.Controls.Add(_pickups);
            _pickup.Name = "PickupPicker";
            _pickup.PlaceNamesOnly(body, 540, 648, 500);
            RockPillButton addPickup =
                VbsFormChrome.Pill("ButtonAddPickup", Strings.Get("VbsRegEdit_AddPickup"), 540, 732, 280);
            addPickup.Click += (s, e) => AddPickup();
            body.Controls.Add(addPickup);

            _fee.Name = "LabelFeeStep";
            _fee.Font = new Font("Segoe UI", 14F);
            _fee.Location = new Point(24, 768);
            _fee.Size = new Size(1032, 40);
            // Only the starting visibility is set here; ShowFee recomputes visibility and text
            // after every change to the child list.
            _fee.Visible = VbsRules.ShowFeeStep(ev);
            body.Controls.Add(_fee);

            // Must come after _event is assigned, since it reads _event.Groups.
            FillGroups();
            ClientSize = new Size(1080, 980);
            VbsFormChrome.Finish(this);
        }

        public static void ShowSample(Form owner)
        {
            // Builds a display-only copy from the sample registration. Children and pickups go
            // straight into the draft, skipping AddChild's checks, and _sample keeps Save from
            // writing anything.
            FormVbsRegistrationEdit frm = new FormVbsRegistrationEdit(FormVbs.SampleEvent());
            frm._sample = true;
            VbsRegistrationDraft sample = FormVbsRegistration.SampleRegistration();
            frm._parent.SetTypedName(sample.ParentName);
            frm._parent.Email = sample.ParentEmail;
            frm._parent.Phone = sample.ParentPhone;
            frm._emergency.SetTypedName(sample.EmergencyName);
            frm._emergencyPhone.Text = sample.EmergencyPhone;
            frm._draft.Children.AddRange(sample.Children);
            frm._draft.Pickups.AddRange(sample.Pickups);
            // ShowChildren also refreshes the fee line for the sample children.
            frm.ShowChildren();
            frm.ShowPickups();
            ScreenshotSampleWindow.Show(frm, owner);
        }

        private void AddChildFields(Panel body)
        {
            body.Controls.Add(VbsFormChrome.Caption("LabelChildFirst", Strings.Get("VbsRegEdit_ChildFirst"), 540, 244, 220));
            Place(_childFirst, "TextChildFirst", 780, 240, 260);
            body.Controls.Add(_childFirst);
            body.Controls.Add(VbsFormChrome.Caption("LabelChildLast", Strings.Get("VbsRegEdit_ChildLast"), 540, 284, 220));
            Place(_childLast, "TextChildLast", 780, 280, 260);
            body.Controls.Add(_childLast);
            // The lookup works over the two child text boxes instead of its own name fields, with
            // no other inputs bound.
            _childNames.AttachTo(_childFirst, _childLast, null, null, null);
            _childNames.DockMatchesUnder(_childLast);
            _childNames.StartPeopleLookup();
            body.Controls.Add(_childNames);
            _useBirth = VbsFormChrome.Toggle("ToggleBirthdate", Strings.Get("VbsRegEdit_UseBirthdate"), 540, 320, 500);
            body.Controls.Add(_useBirth);
            _birth.Name = "DateBirth";
            _birth.Font = new Font("Segoe UI", 14F);
            _birth.Format = DateTimePickerFormat.Short;
            _birth.Location = new Point(540, 384);
            _birth.Size = new Size(200, 36);
            body.Controls.Add(_birth);
            body.Controls.Add(VbsFormChrome.Caption("LabelGrade", Strings.Get("VbsRegEdit_Grade"), 760, 388, 100));
            Place(_grade, "TextGrade", 870, 384, 170);
            body.Controls.Add(_grade);
            body.Controls.Add(VbsFormChrome.Caption("LabelGroup", Strings.Get("VbsRegEdit_Group"), 540, 432, 160));
            _group.Name = "ComboGroup";
            // DropDownList keeps out free text, so SelectedIndex is either -1 or a valid position
            // in the group list.
            _group.DropDownStyle = ComboBoxStyle.DropDownList;
            _group.Font = new Font("Segoe UI", 14F);
            _group.Location = new Point(710, 428);
            _group.Size = new Size(330, 36);
            body.Controls.Add(_group);
            body.Controls.Add(VbsFormChrome.Caption("LabelShirt", Strings.Get("VbsRegEdit_Shirt"), 540, 476, 160));
            _shirt.Name = "ComboShirt";
            _shirt.DropDownStyle = ComboBoxStyle.DropDownList;
            _shirt.Font = new Font("Segoe UI", 14F);
            _shirt.Location = new Point(710, 472);
            _shirt.Size = new Size(160, 36);
            // The shirt list gets no default selection, so staff must pick a size before AddChild
            // accepts a child.
            foreach (string size in VbsRules.ShirtSizes) { _shirt.Items.Add(size); }
            body.Controls.Add(_shirt);
            Place(_allergies, "TextAllergies", 780, 516, 260);
            body.Controls.Add(VbsFormChrome.Caption("LabelAllergies", Strings.Get("VbsRegEdit_Allergies"), 540, 520, 220));
            body.Controls.Add(_allergies);
            _medical.Name = "TextMedical";
            _medical.Font = new Font("Segoe UI", 14F);
            _medical.Location = new Point(24, 420);
            _medical.Size = new Size(500, 32);
            body.Controls.Add(VbsFormChrome.Caption("LabelMedical", Strings.Get("VbsRegEdit_Medical"), 24, 392, 240));
            body.Controls.Add(_medical);
            _photo = VbsFormChrome.Toggle("TogglePhotoPermission", Strings.Get("VbsRegEdit_Photo"), 24, 460, 500);
            body.Controls.Add(_photo);
        }

        /// <summary>
        /// Lists group names in the order of _event.Groups and selects the first. With no groups
        /// nothing is selected, and AddChild then refuses every child.
        /// </summary>
        private void FillGroups()
        {
            _group.Items.Clear();
            foreach (VbsGroupDraft group in _event.Groups) { _group.Items.Add(group.Name); }
            if (_group.Items.Count > 0) { _group.SelectedIndex = 0; }
        }

        private void AddChild()
        {
            // A child needs a first name, a group and a shirt size; the last name may be empty.
            if (_childFirst.Text.Trim().Length == 0 || _group.SelectedIndex < 0 || _shirt.SelectedIndex < 0)
            {
                VbsFormChrome.Tell(this, Strings.Get("VbsRegEdit_NeedChild"));
                return;
            }
            // Age comes from either a birth date or a grade: with the birth toggle off, the grade
            // must be filled.
            if (!_useBirth.Checked && _grade.Text.Trim().Length == 0)
            {
                VbsFormChrome.Tell(this, Strings.Get("VbsRegEdit_NeedBirth"));
                return;
            }
            // Relies on the combo items having been added in the same order as _event.Groups.
            VbsGroupDraft group = _event.Groups[_group.SelectedIndex];
            // The birth date is kept only when the toggle is on, and then only its date part; the
            // grade is stored either way and may be empty.
            _draft.Children.Add(new VbsChildDraft
            {
                FirstName = _childFirst.Text.Trim(),
                LastName = _childLast.Text.Trim(),
                BirthDate = _useBirth.Checked ? (DateTime?)_birth.Value.Date : null,
                Grade = _grade.Text.Trim(),
                GroupId = group.GroupId,
                ShirtSize = _shirt.SelectedItem == null ? string.Empty : _shirt.SelectedItem.ToString(),
                Allergies = _allergies.Text.Trim(),
                MedicalNotes = _medical.Text.Trim(),
                PhotoPermission = _photo.Checked
            });
            // Text fields and toggles reset for the next child, while the group, shirt size and
            // date picker keep their values for it.
            _childFirst.Clear();
            _childLast.Clear();
            _grade.Clear();
            _allergies.Clear();
            _medical.Clear();
            _photo.Checked = false;
            _useBirth.Checked = false;
            ShowChildren();
            ShowFee();
        }

        private void AddPickup()
        {
            // Blank names are ignored without a message; duplicates are not checked, so the same
            // name can be added twice.
            if (string.IsNullOrWhiteSpace(_pickup.DisplayName)) { return; }
            _draft.Pickups.Add(_pickup.DisplayName.Trim());
            _pickup.ClearPerson();
            ShowPickups();
        }

        private void ShowChildren()
        {
            // Rebuilds the list from the draft. Each line is the child's full name, two spaces,
            // then the shirt size.
            _children.Items.Clear();
            foreach (VbsChildDraft child in _draft.Children) { _children.Items.Add(child.FullName + "  " + child.ShirtSize); }
            ShowFee();
        }

        private void ShowPickups()
        {
            _pickups.Items.Clear();
            foreach (string pickup in _draft.Pickups) { _pickups.Items.Add(pickup); }
        }

        private void ShowFee()
        {
            // The on-screen figure prices every child in the draft with the fee forced on. The
            // saved fee counts only children placed as Registered and follows the event's fee
            // switch, so the two can differ once placement runs.
            if (!VbsRules.ShowFeeStep(_event))
            {
                _fee.Visible = false;
                _fee.Text = string.Empty;
                return;
            }
            int cents = VbsRules.FeeCents(true, _event.FeeCents, _event.FamilyMaxCents, _draft.Children.Count);
            _fee.Visible = true;
            // Cents become a two-decimal amount, e.g. 4500 cents gives 45.00, which is inserted
            // into the localized fee line.
            _fee.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("VbsRegEdit_FeeLine"), ((decimal)cents / 100m).ToString("0.00"));
        }

        /// <summary>
        /// Order matters here. The parent pick is captured and the contact fields copied before
        /// validation reads them. Household matching runs before placement. Placement must come
        /// before pricing, because the saved fee counts only children marked Registered: three
        /// children with two Registered are priced as two.
        /// </summary>
        private void SaveRegistration()
        {
            if (_sample) { return; }
            RememberParent();
            _draft.ParentName = _parent.DisplayName.Trim();
            _draft.ParentEmail = _parent.Email.Trim();
            _draft.ParentPhone = _parent.Phone.Trim();
            _draft.EmergencyName = _emergency.DisplayName.Trim();
            _draft.EmergencyPhone = _emergencyPhone.Text.Trim();
            // An empty result means the draft is valid; any other value is a short code that
            // Problem turns into a message.
            string problem = VbsRules.ValidateRegistration(_draft);
            if (problem.Length > 0)
            {
                VbsFormChrome.Tell(this, Problem(problem));
                return;
            }
            string householdProblem = VbsHousehold.Apply(this, _draft);
            if (householdProblem.Length > 0)
            {
                VbsFormChrome.Tell(this, householdProblem);
                return;
            }
            // Enrollment counts are read just before placement, so children are placed against the
            // database as it stands at save time.
            Dictionary<int, int> counts = PrineZoDatabase.Instance.VbsEnrollment(_event.EventId);
            VbsRules.Place(_draft, _event, counts);
            int registered = _draft.Children.FindAll(child => child.Placement == "Registered").Count;
            _draft.FeeCents = VbsRules.FeeCents(_event.FeeEnabled, _event.FeeCents, _event.FamilyMaxCents, registered);
            // A non-positive id counts as a failed insert, and the form stays open with the draft
            // as it is.
            int id = PrineZoDatabase.Instance.InsertVbsRegistration(_draft, null);
            if (id <= 0)
            {
                VbsFormChrome.Tell(this, Strings.Get("Vbs_NotSaved"));
                return;
            }
            _draft.RegistrationId = id;
            // The confirmation mail is sent only after the insert succeeds and the id is on the
            // draft.
            VbsMail.TrySend(_draft.ParentEmail,
                VbsRules.ConfirmationSubject(_event.Name), VbsRules.ConfirmationBody(_event, _draft));
            // NewFamily on the draft chooses between the created and matched messages; the dialog
            // then closes with OK.
            VbsFormChrome.Tell(this, _draft.NewFamily ? Strings.Get("VbsReg_Created") : Strings.Get("VbsReg_Matched"));
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Group and shirt problems reuse the child message, and any unrecognized code falls
        /// through to the parent message.
        /// </summary>
        private static string Problem(string code)
        {
            switch (code)
            {
                case "contact": return Strings.Get("VbsRegEdit_NeedContact");
                case "emergency": return Strings.Get("VbsRegEdit_NeedEmergency");
                case "child": return Strings.Get("VbsRegEdit_NeedChild");
                case "birth": return Strings.Get("VbsRegEdit_NeedBirth");
                case "group": return Strings.Get("VbsRegEdit_NeedChild");
                case "shirt": return Strings.Get("VbsRegEdit_NeedChild");
                case "pickup": return Strings.Get("VbsRegEdit_NeedPickup");
                default: return Strings.Get("VbsRegEdit_NeedParent");
            }
        }

        /// <summary>
        /// Copies the picked person's id and family id into the draft. With no pick, a new empty
        /// Person goes through the same id check, which returns without touching the draft, so
        /// earlier ids stay until NamesChanged clears them.
        /// </summary>
        private void RememberParent()
        {
            PeopleDatabase.Person person = _parent.ChosenPerson ?? new PeopleDatabase.Person();
            if (person.PersonId <= 0) { return; }
            _draft.ParentPersonId = person.PersonId;
            _draft.HouseholdId = person.FamilyId;
        }

        /// <summary>
        /// Shared layout for the single-line text boxes: 14-point Segoe UI and a fixed height of
        /// 32.
        /// </summary>
        private static void Place(TextBox box, string name, int x, int y, int width)
        {
            box.Name = name;
            box.Font = new Font("Segoe UI", 14F);
            box.Location = new Point(x, y);
            box.Size = new Size(width, 32);
        }
    }
}
