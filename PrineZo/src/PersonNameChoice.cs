/*
 * Asks the operator which stored person record matches a typed name, or whether to create a new
 * one. PersonNameChoice.Ask returns an empty choice at once for a null or empty match list;
 * otherwise it opens FormPersonNameChoice and returns that form's Choice after the dialog call.
 * The form lists the people from PersonIdentity.WithPersonTies, shows the selected person's
 * contact details beside the list, and sets Choice to UseExisting with that person, to CreateNew,
 * or back to an empty choice on Close. List positions and _people indexes match because the list
 * is filled from _people in order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>Outcome of asking the operator which person record to use.</summary>
    public sealed class PersonNameChoice
    {
        /// <summary>
        /// Left at the enum default in an empty choice, which is what Ask returns for no matches
        /// and what Close or dismissing the window leaves behind.
        /// </summary>
        public PersonNameDecision Decision { get; init; }

        /// <summary>
        /// Set only for UseExisting; empty and CreateNew choices leave it null.
        /// </summary>
        public PeopleDatabase.Person Person { get; init; }

        public static PersonNameChoice Ask(Form owner, IReadOnlyList<PeopleDatabase.Person> matches)
        {
            // With nothing to choose from, no window opens and the caller gets the default
            // decision with no person.
            if (matches == null || matches.Count == 0)
            {
                return new PersonNameChoice();
            }

            using FormPersonNameChoice form = new(matches);
            // A null owner goes through ShowDialogInFront, any other owner through
            // OwnedDialog.Show; in both cases Choice is read from the form after the call, and the
            // using declaration disposes the form when Ask returns.
            if (owner == null)
            {
                OwnedDialog.ShowDialogInFront(null, form);
            }
            else
            {
                OwnedDialog.Show(owner, form);
            }

            return form.Choice;
        }
    }

    /// <summary>
    /// System check-in style choice: all people who share the typed name, plus a create option.
    /// </summary>
    public sealed class FormPersonNameChoice : Form
    {
        private readonly ListBox _list;
        private readonly Label _details;
        private readonly List<PeopleDatabase.Person> _people;

        /// <summary>
        /// Starts as an empty choice, so closing the window from its title bar, without any button,
        /// still gives Ask a non-null result.
        /// </summary>
        public PersonNameChoice Choice { get; private set; } = new();

        public FormPersonNameChoice(IReadOnlyList<PeopleDatabase.Person> matches)
        {
            // The displayed people come from this call's result rather than from matches directly,
            // and every index lookup below uses _people.
            _people = PersonIdentity.WithPersonTies(matches);

            Text = Strings.Get("PersonMatch_Form_Text");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(920, 640);
            BackColor = RockTheme.Page;
            // Fonts are sized in pixels and the form uses DPI scaling, so text and the fixed
            // layout coordinates scale together.
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);

            Panel header = new()
            {
                Dock = DockStyle.Top,
                Height = 64,
                BackColor = RockTheme.Header
            };
            header.Controls.Add(new Label
            {
                AutoSize = false,
                Location = new Point(24, 12),
                Size = new Size(860, 40),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Pixel),
                TextAlign = ContentAlignment.MiddleLeft,
                Text = Strings.Get("PersonMatch_Form_Text")
            });

            Label intro = new()
            {
                AutoSize = false,
                Location = new Point(24, 16),
                Size = new Size(872, 56),
                ForeColor = RockTheme.Label,
                BackColor = RockTheme.Page,
                Text = Strings.Get("PersonMatch_Intro")
            };

            _list = new ListBox
            {
                Name = "ListMatches",
                Location = new Point(24, 80),
                Size = new Size(420, 380),
                Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Pixel),
                IntegralHeight = false
            };
            LorleVelToolTips.Set(_list, "PersonNameChoice_ListMatches_ToolTip");
            // One item per person, in the same order, so a list index can be used directly as an
            // index into _people.
            foreach (PeopleDatabase.Person person in _people)
            {
                _list.Items.Add(person.ListLabel);
            }

            _list.SelectedIndexChanged += (_, _) => ShowSelected();
            // Double-clicking a row works like the Use button.
            _list.DoubleClick += (_, _) => UseSelected();

            _details = new Label
            {
                Name = "LabelDetails",
                AutoSize = false,
                Location = new Point(460, 80),
                Size = new Size(436, 380),
                ForeColor = RockTheme.Label,
                BackColor = RockTheme.Card,
                Padding = new Padding(12),
                Text = Strings.Get("PersonMatch_NeedChoice")
            };

            Panel body = new()
            {
                Dock = DockStyle.Fill,
                BackColor = RockTheme.Page
            };
            body.Controls.Add(intro);
            body.Controls.Add(_list);
            body.Controls.Add(_details);

            RockBottomBar bottom = new()
            {
                Name = "RockBottomBar",
                Dock = DockStyle.Bottom,
                Height = 72
            };

            RockPillButton useButton = new()
            {
                CenterText = true,
                Name = "ButtonUsePerson",
                Text = Strings.Get("PersonMatch_Use"),
                IsPrimary = true,
                Location = new Point(12, 12),
                Size = new Size(220, 48)
            };
            useButton.Click += (_, _) => UseSelected();

            RockPillButton createButton = new()
            {
                CenterText = true,
                Name = "ButtonCreatePerson",
                Text = Strings.Get("PersonMatch_Create"),
                Location = new Point(244, 12),
                Size = new Size(320, 48)
            };
            createButton.Click += (_, _) =>
            {
                // Creating a new record carries no Person, only the decision.
                Choice = new PersonNameChoice { Decision = PersonNameDecision.CreateNew };
                DialogResult = DialogResult.OK;
                Close();
            };

            RockPillButton helpButton = new()
            {
                CenterText = true,
                Name = "ButtonHelp",
                Text = Strings.Get("PersonMatch_Help"),
                IsLight = true,
                Location = new Point(628, 12),
                Size = new Size(120, 48)
            };
            helpButton.Click += (_, _) =>
                PrineZoMain.Instance.PromptForResponse(
                    Strings.Get("PersonMatch_Help"),
                    Strings.Get("PersonMatch_HelpBody"),
                    "OK");

            RockPillButton closeButton = new()
            {
                CenterText = true,
                Name = "ButtonClose",
                Text = Strings.Get("PersonMatch_Close"),
                IsLight = true,
                Location = new Point(760, 12),
                Size = new Size(140, 48),
                DialogResult = DialogResult.Cancel
            };
            // Resets Choice to empty even if it was set earlier, so Cancel always reports no
            // decision.
            closeButton.Click += (_, _) =>
            {
                Choice = new PersonNameChoice();
                DialogResult = DialogResult.Cancel;
                Close();
            };

            bottom.Controls.Add(useButton);
            bottom.Controls.Add(createButton);
            bottom.Controls.Add(helpButton);
            bottom.Controls.Add(closeButton);

            Controls.Add(body);
            Controls.Add(bottom);
            Controls.Add(header);

            // Pressing Escape clicks closeButton, which runs the handler above and cancels with an
            // empty choice.
            CancelButton = closeButton;

            LorleVelToolTips.Set(useButton, "PersonMatch_UseTip");
            LorleVelToolTips.Set(createButton, "PersonMatch_CreateTip");
            LorleVelToolTips.Set(helpButton, "PersonMatch_HelpTip");
            LorleVelToolTips.Set(closeButton, "PersonMatch_CloseTip");

            RockMnemonic.Apply(this);

            // Selecting the first row fires SelectedIndexChanged, whose handler is already
            // attached, so the details panel opens filled in; an empty list keeps the NeedChoice
            // prompt.
            if (_list.Items.Count > 0)
            {
                _list.SelectedIndex = 0;
            }
        }

        private void UseSelected()
        {
            int index = _list.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected; the upper check also guards against
            // the list and _people ever differing in length.
            if (index < 0 || index >= _people.Count)
            {
                _details.Text = Strings.Get("PersonMatch_NeedChoice");
                return;
            }

            Choice = new PersonNameChoice
            {
                Decision = PersonNameDecision.UseExisting,
                Person = _people[index]
            };
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ShowSelected()
        {
            int index = _list.SelectedIndex;
            if (index < 0 || index >= _people.Count)
            {
                _details.Text = Strings.Get("PersonMatch_NeedChoice");
                return;
            }

            PeopleDatabase.Person p = _people[index];
            // Always five lines in a fixed order (phone, email, address, household, comment); an
            // empty field still gets its line, showing the PersonMatch_None text.
            _details.Text =
                Line("PersonMatch_Phone", p.CellPhone) + Environment.NewLine +
                Line("PersonMatch_Email", p.Email) + Environment.NewLine +
                Line("PersonMatch_Address", p.AddressLine) + Environment.NewLine +
                Line("PersonMatch_Household", p.HouseholdName) + Environment.NewLine +
                Line("PersonMatch_Comment", p.Comments);
        }

        private static string Line(string labelKey, string value)
        {
            // Null, empty or whitespace-only values show the None text; other values are trimmed,
            // so "  Smith household " becomes the label text, ": ", then "Smith household".
            string text = string.IsNullOrWhiteSpace(value) ? Strings.Get("PersonMatch_None") : value.Trim();
            return Strings.Get(labelKey) + ": " + text;
        }
    }
}
