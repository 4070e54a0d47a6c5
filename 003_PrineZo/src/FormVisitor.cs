using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Registers a visitor at the welcome desk: a first visit makes the household, the person and
    /// the visitor row; a returning visitor (same first and last name) gets the visit counted.
    /// </summary>
    public sealed class FormVisitor : Form
    {
        private static FormVisitor _instance;

        private readonly TextBox TextBoxFirstName = new TextBox();
        private readonly TextBox TextBoxLastName = new TextBox();
        private readonly TextBox TextBoxEmail = new TextBox();
        private readonly TextBox TextBoxCellPhone = new TextBox();
        private readonly ComboBox ComboBoxHowHeard = new ComboBox();
        private readonly CheckBox CheckBoxContactVisitor = new CheckBox();
        private readonly TextBox TextBoxComments = new TextBox();
        private readonly Label LabelStatus = new Label();
        private readonly Button ButtonRegisterVisitor = new Button();
        private readonly Button ButtonPersonClearForm = new Button();
        private readonly Button ButtonVisitorClose = new Button();
        private readonly Button ButtonVisitorHelp = new Button();

        /// <summary>The one visitor window; a closed one is replaced.</summary>
        public static FormVisitor Instance
        {
            get
            {
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new FormVisitor();
                }
                return _instance;
            }
        }

        private FormVisitor()
        {
            Name = "FormVisitor";
            Text = Strings.Get("Visitor_Form_Text");
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            ClientSize = new Size(520, 430);

            int y = 20;
            AddRow("Visitor_LabelFirstName_Text", TextBoxFirstName, ref y);
            AddRow("Visitor_LabelLastName_Text", TextBoxLastName, ref y);
            AddRow("Visitor_LabelEmail_Text", TextBoxEmail, ref y);
            AddRow("Visitor_LabelCellPhone_Text", TextBoxCellPhone, ref y);
            ComboBoxHowHeard.DropDownStyle = ComboBoxStyle.DropDownList;
            AddRow("Visitor_HowHeard", ComboBoxHowHeard, ref y);
            TextBoxComments.Multiline = true;
            TextBoxComments.Height = 70;
            AddRow("Visitor_LabelComments_Text", TextBoxComments, ref y);

            CheckBoxContactVisitor.Name = "CheckBoxContactVisitor";
            CheckBoxContactVisitor.Text = Strings.Get("Visitor_CheckBoxContactVisitor_Text");
            CheckBoxContactVisitor.Location = new Point(170, y);
            CheckBoxContactVisitor.AutoSize = true;
            Controls.Add(CheckBoxContactVisitor);
            y += 34;

            LabelStatus.Name = "LabelStatus";
            LabelStatus.Location = new Point(20, y);
            LabelStatus.Size = new Size(480, 40);
            Controls.Add(LabelStatus);

            AddButton(ButtonRegisterVisitor, "ButtonRegisterVisitor", "Visitor_ButtonRegisterVisitor_Text", 20);
            AddButton(ButtonPersonClearForm, "ButtonPersonClearForm", "Visitor_ButtonPersonClearForm_Text", 142);
            AddButton(ButtonVisitorHelp, "ButtonVisitorHelp", "Visitor_ButtonVisitorHelp_Text", 264);
            AddButton(ButtonVisitorClose, "ButtonVisitorClose", "Visitor_ButtonVisitorClose_Text", 386);
            ButtonVisitorHelp.AccessibleName = Strings.Get("Visitor_ButtonVisitorHelp_AccessibleName");
            ButtonRegisterVisitor.Click += ButtonRegisterVisitor_Click;
            ButtonPersonClearForm.Click += (_, _) => Initialize();
            ButtonVisitorHelp.Click += ButtonVisitorHelp_Click;
            ButtonVisitorClose.Click += (_, _) => Close();
            AcceptButton = ButtonRegisterVisitor;

            Initialize();
        }

        /// <summary>Empties the form for the next visitor.</summary>
        public void Initialize()
        {
            TextBoxFirstName.Text = string.Empty;
            TextBoxLastName.Text = string.Empty;
            TextBoxEmail.Text = string.Empty;
            TextBoxCellPhone.Text = string.Empty;
            TextBoxComments.Text = string.Empty;
            CheckBoxContactVisitor.Checked = false;
            ComboBoxHowHeard.Items.Clear();
            foreach (string key in new[] { "Visitor_HeardFriend", "Visitor_HeardWebsite", "Visitor_HeardDriveBy", "Visitor_HeardInvitation", "Visitor_HeardOther" })
            {
                ComboBoxHowHeard.Items.Add(Strings.Get(key));
            }
            ComboBoxHowHeard.SelectedIndex = -1;
            LabelStatus.Text = string.Empty;
            if (IsHandleCreated)
            {
                TextBoxFirstName.Focus();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The shared window only hides when the user closes it, so it can be shown again.
            if (e.CloseReason == CloseReason.UserClosing && ReferenceEquals(this, _instance))
            {
                e.Cancel = true;
                Hide();
                return;
            }
            base.OnFormClosing(e);
        }

        private void ButtonRegisterVisitor_Click(object sender, EventArgs e)
        {
            string first = TextBoxFirstName.Text.Trim();
            string last = TextBoxLastName.Text.Trim();
            if (first.Length == 0)
            {
                LabelStatus.Text = Strings.Get("Visitor_NeedFirstName");
                TextBoxFirstName.Focus();
                return;
            }

            DateTime today = DateTime.Now.Date;
            string howHeard = ComboBoxHowHeard.SelectedItem as string ?? string.Empty;
            PrineZoDatabase.Visitor? found = last.Length > 0 ? PrineZoDatabase.Instance.FindVisitorByName(first, last) : null;
            if (found.HasValue)
            {
                PrineZoDatabase.Visitor returning = found.Value;
                returning.AttendanceDate = today;
                returning.LastAttendanceDate = today;
                returning.NumberOfVisits = returning.NumberOfVisits + 1;
                returning.PleaseContact = returning.PleaseContact || CheckBoxContactVisitor.Checked;
                PrineZoDatabase.Instance.UpdateVisitor(returning);
                // A return visit asking for contact opens (or, by the repeat-visit setting, reopens)
                // the follow-up without touching the consent the visitor gave before.
                if (CheckBoxContactVisitor.Checked)
                    PrineZoDatabase.Instance.OpenVisitorFollowUp(returning.PersonId, VisitorFollowUpPolicy.KioskSource,
                        PrineZoDatabase.Instance.ReadVisitorWelcomeSettings().RepeatFollowUp, DateTime.Now);
                LabelStatus.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Visitor_Returning"), first + " " + last, returning.NumberOfVisits);
                return;
            }

            int familyId = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family { FamilyName = last.Length > 0 ? last : first }, out _);
            if (familyId <= 0)
            {
                LabelStatus.Text = Strings.Get("Visitor_NotSaved");
                return;
            }
            int personId = PeopleDatabase.Instance.AddPerson(new PeopleDatabase.Person
            {
                FamilyId = familyId,
                FirstName = first,
                MiddleName = string.Empty,
                LastName = last,
                PreferredName = first,
                Gender = string.Empty,
                MaritalStatus = string.Empty,
                Email = TextBoxEmail.Text.Trim(),
                CellPhone = TextBoxCellPhone.Text.Trim(),
                Comments = string.Empty,
            }, out List<PeopleDatabase.Person> _, forceNew: true, allowBlankLast: true);
            if (personId <= 0)
            {
                LabelStatus.Text = Strings.Get("Visitor_NotSaved");
                return;
            }

            PrineZoDatabase.Instance.CreateVisitor(new PrineZoDatabase.Visitor
            {
                PersonId = personId,
                PleaseContact = CheckBoxContactVisitor.Checked,
                AttendanceDate = today,
                FirstAttendanceDate = today,
                LastAttendanceDate = today,
                NumberOfVisits = 1,
                HowHeard = howHeard,
                Comments = TextBoxComments.Text.Trim(),
            });
            // "Contact visitor" is the visitor's consent, as at the door (canvass): email for a typed
            // address, text and call for a typed phone; it starts the welcome series and the follow-up.
            if (CheckBoxContactVisitor.Checked)
            {
                string email = TextBoxEmail.Text.Trim();
                string phone = TextBoxCellPhone.Text.Trim();
                VisitorWelcomeService.Capture(personId, email, phone, today, email.Length > 0, phone.Length > 0, phone.Length > 0,
                    VisitorFollowUpPolicy.KioskSource, DateTime.Now);
            }
            Initialize();
            LabelStatus.Text = Strings.Get("Visitor_FirstVisit") + ": " + (first + " " + last).Trim();
        }

        private void ButtonVisitorHelp_Click(object sender, EventArgs e)
        {
            FormVoiceSupport.Instance.StopSpeaking();
            using (var help = new PrineZo.HelpForms.FormVisitorHelp())
            {
                OwnedDialog.Show(this, help);
            }
        }

        private void AddRow(string labelKey, Control box, ref int y)
        {
            var label = new Label
            {
                Text = Strings.Get(labelKey),
                Location = new Point(20, y + 3),
                Size = new Size(145, 24),
            };
            box.Location = new Point(170, y);
            box.Width = 330;
            Controls.Add(label);
            Controls.Add(box);
            y += Math.Max(34, box.Height + 10);
        }

        private void AddButton(Button button, string name, string textKey, int x)
        {
            button.Name = name;
            button.Text = Strings.Get(textKey);
            button.Location = new Point(x, ClientSize.Height - 50);
            button.Size = new Size(114, 34);
            Controls.Add(button);
        }
    }
}
