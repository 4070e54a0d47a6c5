/*
 * Lets the church switch on a thank-you for first-time gifts, choose who gets the follow-up task
 * (one fixed person, the Welcome role or the Finance role), set the default email subject and
 * message, and edit email drafts already queued. The constructor lays every control out at fixed
 * pixel positions and wires the events, but it shows only the shipped defaults. LoadFromChurch
 * must be called to read the saved settings and drafts from OfferingDatabase. Those settings pass
 * through ShowSettings, which fills the controls and then reapplies visibility and enabled state.
 * SaveSettings turns the combo position back into a mode string, stores it, and reloads through
 * LoadFromChurch. _draftRows is kept parallel to the list items so that SelectedDraft can map a
 * list index to a draft.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.CustomControls;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    // The two-part thank-you feature, end to end, in one place:
    //
    //  - Email goes to the PERSON who gave the first time, because they are the
    //    one you are thanking. No choice needed.
    //  - The board task goes to a STAFF member, because a task is assigned to
    //    someone to complete - it is not a notification. The church chooses who
    //    does the follow-up: one fixed person, whoever is in Welcome (rotating),
    //    or whoever is in Finance (rotating).
    public sealed class FirstGiftThanksSettingsControl : UserControl
    {
        /// <summary>
        /// Master switch. ApplyEnabled uses it to enable or disable the assignee combo, the person
        /// picker, the email toggle, the subject and the message. The draft list, the draft editor
        /// and its update button are not included, so they stay usable while this is off.
        /// </summary>
        private readonly RockToggle _enabled = new RockToggle();
        /// <summary>
        /// The item positions carry the meaning: 0 is "person", 1 is "welcome" and 2 is "finance",
        /// in both ShowSettings and SaveSettings. The item order added here and in ApplyLanguage
        /// must stay the same as that mapping.
        /// </summary>
        private readonly ComboBox _assignee = new ComboBox();
        /// <summary>
        /// Shown only while the combo is at position 0 (see ApplyAssigneeMode). SaveSettings reads
        /// its ChosenPerson, and only in "person" mode.
        /// </summary>
        private readonly PersonNameContactControl _person = new PersonNameContactControl();
        /// <summary>
        /// Saved as QueueEmailDraft. No event is attached to it, so it does not enable or disable
        /// the subject and message boxes.
        /// </summary>
        private readonly RockToggle _queueEmail = new RockToggle();
        private readonly TextBox _subject = new TextBox();
        private readonly TextBox _body = new TextBox();
        private readonly ListBox _drafts = new ListBox();
        /// <summary>
        /// The draft editor. ShowSelectedDraft fills it from the selected draft, and UpdateDraft
        /// saves whatever it holds at the time of the click.
        /// </summary>
        private readonly TextBox _draftSubject = new TextBox();
        private readonly TextBox _draftBody = new TextBox();

        // One entry per item in _drafts, by position, so the person can be reached
        // from a selection without parsing the display text back apart.
        private System.Collections.Generic.List<FirstGiftEmailDraft> _draftRows = new System.Collections.Generic.List<FirstGiftEmailDraft>();

        // The text last shown, so a language change can retranslate only a field
        // that still holds the shipped default rather than one the church typed.
        private string _appliedSubject = string.Empty;
        private string _appliedBody = string.Empty;

        /// <summary>
        /// Lays out every child from y 0 down to the update button at y 972, inside a 960 by 1030
        /// area. Moving one control means shifting the ones below it by hand.
        /// </summary>
        public FirstGiftThanksSettingsControl()
        {
            // Tooltips first, while every control is still being created.
            LorleVelToolTips.Set(_enabled, "FirstGiftThanksSettingsControl_ToggleFirstGiftThanks_ToolTip");
            LorleVelToolTips.Set(_assignee, "FirstGiftThanksSettingsControl_ComboFirstGiftAssignee_ToolTip");
            LorleVelToolTips.Set(_queueEmail, "FirstGiftThanksSettingsControl_ToggleFirstGiftEmail_ToolTip");
            LorleVelToolTips.Set(_subject, "FirstGiftThanksSettingsControl_TextFirstGiftSubject_ToolTip");
            LorleVelToolTips.Set(_body, "FirstGiftThanksSettingsControl_TextFirstGiftMessage_ToolTip");
            LorleVelToolTips.Set(_drafts, "FirstGiftThanksSettingsControl_ListFirstGiftDrafts_ToolTip");
            LorleVelToolTips.Set(_draftSubject, "FirstGiftThanksSettingsControl_TextFirstGiftDraftSubject_ToolTip");
            LorleVelToolTips.Set(_draftBody, "FirstGiftThanksSettingsControl_TextFirstGiftDraftMessage_ToolTip");
            LorleVelToolTips.Attach(this);

            Name = "FirstGiftThanksSettings";
            BackColor = RockTheme.Card;
            Font = new Font("Segoe UI", 12.0f);

            _enabled.Name = "ToggleFirstGiftThanks";
            // Set before the CheckedChanged handler is attached on the next lines, so ApplyEnabled
            // does not run here. The explicit call at the end of the constructor applies the off
            // state instead.
            _enabled.Checked = false;
            _enabled.Text = Strings.Get("FirstGift_Toggle");
            _enabled.Font = new Font("Segoe UI Semibold", 14.0f);
            _enabled.Location = new Point(8, 0);
            _enabled.Size = new Size(900, 48);
            _enabled.CheckedChanged += delegate { ApplyEnabled(); };

            Label bodyLabel = new Label
            {
                Name = "LabelFirstGiftBody",
                Text = Strings.Get("FirstGift_Body"),
                Font = new Font("Segoe UI", 12.0f),
                ForeColor = PrineZo.UI.RockTheme.Label,
                BackColor = PrineZo.UI.RockTheme.Card,
                Location = new Point(8, 52),
                Size = new Size(940, 72)
            };

            // The assignee choice. A plain combo box is used because it is the
            // least novel control for a pastor to work with and it only has three
            // fixed answers, so there is nothing for a search box to add.
            Label assigneeLabel = new Label
            {
                Name = "LabelFirstGiftAssignee",
                Text = Strings.Get("FirstGift_AssigneeLabel"),
                Font = new Font("Segoe UI", 12.0f),
                ForeColor = PrineZo.UI.RockTheme.Label,
                BackColor = PrineZo.UI.RockTheme.Card,
                Location = new Point(8, 128),
                Size = new Size(500, 28)
            };
            _assignee.Name = "ComboFirstGiftAssignee";
            // DropDownList stops typing, so SelectedIndex is one of the three items or -1.
            // SaveSettings treats anything other than 1 or 2 as "person".
            _assignee.DropDownStyle = ComboBoxStyle.DropDownList;
            _assignee.Font = new Font("Segoe UI", 12.0f);
            _assignee.Location = new Point(8, 160);
            _assignee.Size = new Size(520, 36);
            _assignee.Items.Add(Strings.Get("FirstGift_AssigneePerson"));
            _assignee.Items.Add(Strings.Get("FirstGift_AssigneeWelcome"));
            _assignee.Items.Add(Strings.Get("FirstGift_AssigneeFinance"));
            // Set before the handler is attached on the next line, so ApplyAssigneeMode is not run
            // here. ShowSettings runs it later.
            _assignee.SelectedIndex = 0;
            _assignee.SelectedIndexChanged += delegate { ApplyAssigneeMode(); };

            // Chosen by name only. No letter or birthdate is shown because the
            // configured member does not need them to receive a task, and a wider
            // lookup invites the wrong person being picked. The numeric id travels
            // underneath the chosen card.
            _person.Name = "FirstGiftPersonPicker";
            // _person is not in the Controls.Add list below. It is given this control and a
            // position here instead (x 8, y 204, width 640), which fills the gap between the combo
            // at y 160 and the note at y 288.
            _person.PlaceNamesOnly(this, 8, 204, 640);

            Label assigneeNoteLabel = new Label
            {
                Name = "LabelFirstGiftAssigneeNote",
                Text = Strings.Get("FirstGift_AssigneeNote"),
                Font = new Font("Segoe UI", 11.0f),
                ForeColor = PrineZo.UI.RockTheme.Label,
                BackColor = PrineZo.UI.RockTheme.Card,
                Location = new Point(8, 288),
                Size = new Size(940, 48)
            };

            _queueEmail.Name = "ToggleFirstGiftEmail";
            _queueEmail.Checked = false;
            _queueEmail.Text = Strings.Get("FirstGift_EmailToggle");
            _queueEmail.Font = new Font("Segoe UI Semibold", 14.0f);
            _queueEmail.Location = new Point(8, 340);
            _queueEmail.Size = new Size(900, 48);

            Label emailNoteLabel = new Label
            {
                Name = "LabelFirstGiftEmailNote",
                Text = Strings.Get("FirstGift_EmailNote") + " " + Strings.Get("FirstGift_Placeholders"),
                Font = new Font("Segoe UI", 11.0f),
                ForeColor = PrineZo.UI.RockTheme.Label,
                BackColor = PrineZo.UI.RockTheme.Card,
                Location = new Point(8, 392),
                Size = new Size(940, 56)
            };

            Label subjectLabel = new Label
            {
                Name = "LabelFirstGiftSubject",
                Text = Strings.Get("FirstGift_Subject"),
                Font = new Font("Segoe UI", 12.0f),
                ForeColor = PrineZo.UI.RockTheme.Label,
                BackColor = PrineZo.UI.RockTheme.Card,
                Location = new Point(8, 452),
                Size = new Size(200, 24)
            };
            _subject.Name = "TextFirstGiftSubject";
            _subject.Font = new Font("Segoe UI", 12.0f);
            _subject.Location = new Point(8, 478);
            _subject.Size = new Size(900, 32);
            // Recorded before the box is filled, so that ApplyLanguage can tell untouched default
            // text from text the church typed.
            _appliedSubject = FirstGiftThankYouRules.DefaultSubject();
            _subject.Text = _appliedSubject;

            Label messageLabel = new Label
            {
                Name = "LabelFirstGiftMessage",
                Text = Strings.Get("FirstGift_Message"),
                Font = new Font("Segoe UI", 12.0f),
                ForeColor = PrineZo.UI.RockTheme.Label,
                BackColor = PrineZo.UI.RockTheme.Card,
                Location = new Point(8, 516),
                Size = new Size(200, 24)
            };
            _body.Name = "TextFirstGiftMessage";
            _body.Font = new Font("Segoe UI", 12.0f);
            _body.Location = new Point(8, 542);
            _body.Size = new Size(900, 72);
            _body.Multiline = true;
            _body.ScrollBars = ScrollBars.Vertical;
            _appliedBody = FirstGiftThankYouRules.DefaultBody();
            _body.Text = _appliedBody;

            RockPillButton save = new RockPillButton();
            save.Name = "ButtonSaveFirstGift";
            save.Text = Strings.Get("FirstGift_Save");
            save.Font = new Font("Segoe UI Semibold", 15.0f);
            save.Location = new Point(8, 624);
            save.Size = new Size(340, 48);
            save.CenterText = true;
            save.IsPrimary = true;
            save.Click += delegate { SaveSettings(); };
            LorleVelToolTips.Set(save, "FirstGift_ButtonSave_ToolTip");

            RockPillButton helpButton = new RockPillButton();
            helpButton.Name = "ButtonFirstGiftHelp";
            helpButton.Text = Strings.Get("FirstGift_HelpButton");
            helpButton.Font = new Font("Segoe UI Semibold", 15.0f);
            helpButton.Location = new Point(360, 624);
            helpButton.Size = new Size(120, 48);
            helpButton.CenterText = true;
            helpButton.IsDanger = true;
            helpButton.Click += delegate
            {
                // FindForm returns null while the control is not on a form. The help button then
                // does nothing.
                System.Windows.Forms.Form parent = FindForm();
                if (parent != null)
                {
                    FormGeneralHelp.Show(parent, Strings.Get("FirstGift_HelpTitle"),
                        Strings.Get("FirstGift_Help"), "Offering");
                }
            };
            LorleVelToolTips.Set(helpButton, "FirstGift_ButtonHelp_ToolTip");

            // The unsent-email drafts. Nothing is mailed from here.
            Label draftsLabel = new Label
            {
                Name = "LabelFirstGiftDrafts",
                Text = Strings.Get("FirstGift_Drafts"),
                Font = new Font("Segoe UI", 12.0f),
                ForeColor = PrineZo.UI.RockTheme.Label,
                BackColor = PrineZo.UI.RockTheme.Card,
                Location = new Point(8, 684),
                Size = new Size(500, 24)
            };

            _drafts.Name = "ListFirstGiftDrafts";
            _drafts.Font = new Font("Segoe UI", 11.0f);
            _drafts.Location = new Point(8, 712);
            _drafts.Size = new Size(900, 88);
            // When nothing is selected, SelectedDraft returns null and ShowSelectedDraft leaves
            // the editor text as it was.
            _drafts.SelectedIndexChanged += delegate { ShowSelectedDraft(); };

            Label draftSubjectLabel = new Label
            {
                Name = "LabelFirstGiftDraftSubject",
                Text = Strings.Get("FirstGift_DraftSubject"),
                Font = new Font("Segoe UI", 12.0f),
                ForeColor = PrineZo.UI.RockTheme.Label,
                BackColor = PrineZo.UI.RockTheme.Card,
                Location = new Point(8, 808),
                Size = new Size(400, 24)
            };
            _draftSubject.Name = "TextFirstGiftDraftSubject";
            _draftSubject.Font = new Font("Segoe UI", 12.0f);
            _draftSubject.Location = new Point(8, 834);
            _draftSubject.Size = new Size(900, 32);

            Label draftMessageLabel = new Label
            {
                Name = "LabelFirstGiftDraftMessage",
                Text = Strings.Get("FirstGift_DraftMessage"),
                Font = new Font("Segoe UI", 12.0f),
                ForeColor = PrineZo.UI.RockTheme.Label,
                BackColor = PrineZo.UI.RockTheme.Card,
                Location = new Point(8, 872),
                Size = new Size(400, 24)
            };
            _draftBody.Name = "TextFirstGiftDraftMessage";
            _draftBody.Font = new Font("Segoe UI", 12.0f);
            _draftBody.Location = new Point(8, 898);
            _draftBody.Size = new Size(900, 64);
            _draftBody.Multiline = true;
            _draftBody.ScrollBars = ScrollBars.Vertical;

            RockPillButton updateDraft = new RockPillButton();
            updateDraft.Name = "ButtonUpdateFirstGiftDraft";
            updateDraft.Text = Strings.Get("FirstGift_UpdateDraft");
            updateDraft.Font = new Font("Segoe UI Semibold", 15.0f);
            updateDraft.Location = new Point(8, 972);
            updateDraft.Size = new Size(280, 48);
            updateDraft.CenterText = true;
            updateDraft.IsLight = true;
            updateDraft.ForeColor = PrineZo.UI.RockTheme.Header;
            updateDraft.Click += delegate { UpdateDraft(); };
            LorleVelToolTips.Set(updateDraft, "FirstGift_ButtonUpdateDraft_ToolTip");

            // The names given above are what SetCaption looks up. Controls[name] searches only the
            // direct children added here, so a caption control must be added to this collection to
            // be retranslated.
            Controls.Add(_enabled);
            Controls.Add(bodyLabel);
            Controls.Add(assigneeLabel);
            Controls.Add(_assignee);
            Controls.Add(assigneeNoteLabel);
            Controls.Add(_queueEmail);
            Controls.Add(emailNoteLabel);
            Controls.Add(subjectLabel);
            Controls.Add(_subject);
            Controls.Add(messageLabel);
            Controls.Add(_body);
            Controls.Add(save);
            Controls.Add(helpButton);
            Controls.Add(draftsLabel);
            Controls.Add(_drafts);
            Controls.Add(draftSubjectLabel);
            Controls.Add(_draftSubject);
            Controls.Add(draftMessageLabel);
            Controls.Add(_draftBody);
            Controls.Add(updateDraft);
            Size = new Size(960, 1030);

            // Needed because _enabled was unchecked before its handler existed. Without this call
            // the dependent fields would start enabled even though the switch shows off.
            ApplyEnabled();
        }

        /// <summary>
        /// Changes only display text. It reads Strings again, so it must run after the language has
        /// been switched. Tooltips are not touched here.
        /// </summary>
        public void ApplyLanguage()
        {
            // Display text only - the assignee connection, the person picked, the
            // subject and the message all survive.
            _enabled.Text = Strings.Get("FirstGift_Toggle");
            SetCaption("LabelFirstGiftBody", Strings.Get("FirstGift_Body"));
            SetCaption("LabelFirstGiftAssignee", Strings.Get("FirstGift_AssigneeLabel"));

            // The combo items are replaced wholesale, so the chosen index is held
            // over and put back rather than letting the change event reset the choice.
            int chosen = _assignee.SelectedIndex;
            // ApplyAssigneeMode treats -1 the same as position 0. Restoring the index below
            // therefore also hides the picker again when a role mode was chosen. For example, with
            // Finance (2) chosen, the index drops to -1 on clear and then goes back to 2.
            _assignee.Items.Clear();
            _assignee.Items.Add(Strings.Get("FirstGift_AssigneePerson"));
            _assignee.Items.Add(Strings.Get("FirstGift_AssigneeWelcome"));
            _assignee.Items.Add(Strings.Get("FirstGift_AssigneeFinance"));
            // The bounds check keeps a -1 held over from an empty selection from being written
            // back.
            if (chosen >= 0 && chosen < _assignee.Items.Count) _assignee.SelectedIndex = chosen;
            SetCaption("LabelFirstGiftAssigneeNote", Strings.Get("FirstGift_AssigneeNote"));

            _queueEmail.Text = Strings.Get("FirstGift_EmailToggle");
            SetCaption("LabelFirstGiftEmailNote", Strings.Get("FirstGift_EmailNote") + " " + Strings.Get("FirstGift_Placeholders"));
            SetCaption("LabelFirstGiftSubject", Strings.Get("FirstGift_Subject"));
            SetCaption("LabelFirstGiftMessage", Strings.Get("FirstGift_Message"));

            // The shipped defaults follow the language, but text the church typed is
            // never overwritten.
            string defaultSubject = FirstGiftThankYouRules.DefaultSubject();
            // For example, if the box still shows the default subject in the old language, it
            // equals _appliedSubject and is replaced with the new default. An edited subject fails
            // the comparison and stays.
            if (_subject.Text == _appliedSubject) _subject.Text = defaultSubject;
            // Updated even when the box was not replaced, so the next switch compares against the
            // default in the current language.
            _appliedSubject = defaultSubject;
            string defaultBody = FirstGiftThankYouRules.DefaultBody();
            if (_body.Text == _appliedBody) _body.Text = defaultBody;
            _appliedBody = defaultBody;

            SetCaption("ButtonSaveFirstGift", Strings.Get("FirstGift_Save"));
            SetCaption("ButtonFirstGiftHelp", Strings.Get("FirstGift_HelpButton"));
            SetCaption("LabelFirstGiftDrafts", Strings.Get("FirstGift_Drafts"));
            SetCaption("LabelFirstGiftDraftSubject", Strings.Get("FirstGift_DraftSubject"));
            SetCaption("LabelFirstGiftDraftMessage", Strings.Get("FirstGift_DraftMessage"));
            SetCaption("ButtonUpdateFirstGiftDraft", Strings.Get("FirstGift_UpdateDraft"));
        }

        /// <summary>
        /// Does nothing when no direct child has that name. A control that is renamed in the
        /// constructor therefore quietly stops being retranslated.
        /// </summary>
        private void SetCaption(string name, string text)
        {
            Control found = Controls[name];
            if (found != null) found.Text = text;
        }

        // Reads the saved settings and shows them. It never queries the database
        // in screenshot mode.
        public void LoadFromChurch()
        {
            // In screenshot mode the defaults are shown and the draft list is emptied without
            // calling the database.
            if (FormManualScreenshotCapture.IsSessionOpen)
            {
                ShowSettings(FirstGiftThanksSettings.Defaults());
                // The rows and the list items are cleared together, so list index i still matches
                // _draftRows[i].
                _draftRows = new System.Collections.Generic.List<FirstGiftEmailDraft>();
                _drafts.Items.Clear();
                return;
            }

            try
            {
                // If GetFirstGiftSettings throws, ReloadDrafts is skipped and the draft list keeps
                // its earlier contents. ReloadDrafts assigns _draftRows before rebuilding the
                // items, so if listing the drafts throws, neither is changed.
                ShowSettings(OfferingDatabase.Instance.GetFirstGiftSettings());
                ReloadDrafts();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("First-gift thank-you settings could not be shown.", ex);
                // On failure the defaults are shown but the draft list is not cleared.
                ShowSettings(FirstGiftThanksSettings.Defaults());
            }
        }

        private void ShowSettings(FirstGiftThanksSettings settings)
        {
            _enabled.Checked = settings.Enabled;
            _queueEmail.Checked = settings.QueueEmailDraft;

            // A blank or whitespace-only saved subject falls back to the current-language default
            // and resets _appliedSubject. A saved subject is shown as it is, and _appliedSubject
            // keeps its previous value. So a saved subject identical to that earlier default is
            // still retranslated on a language change.
            if (string.IsNullOrWhiteSpace(settings.EmailSubject))
            {
                _appliedSubject = FirstGiftThankYouRules.DefaultSubject();
                _subject.Text = _appliedSubject;
            }
            else
            {
                _subject.Text = settings.EmailSubject;
            }

            // The message follows the same rule as the subject above, using _appliedBody.
            if (string.IsNullOrWhiteSpace(settings.EmailBody))
            {
                _appliedBody = FirstGiftThankYouRules.DefaultBody();
                _body.Text = _appliedBody;
            }
            else
            {
                _body.Text = settings.EmailBody;
            }

            // Combo position 0 is the fixed person, 1 is whoever is in Welcome,
            // 2 is whoever is in Finance.
            _assignee.SelectedIndex = settings.AssigneeMode == "welcome" ? 1 : settings.AssigneeMode == "finance" ? 2 : 0;
            // The picker is filled only for a positive id. When the id is 0, the picker keeps
            // whatever it showed before.
            if (settings.AssigneePersonId > 0)
            {
                // The stored name is a single string, split at the first space. For example, "A B
                // C" becomes FirstName "A" and LastName "B C".
                _person.ShowPerson(new PeopleDatabase.Person
                {
                    PersonId = settings.AssigneePersonId,
                    FirstName = FirstWord(settings.AssigneeName),
                    LastName = Rest(settings.AssigneeName)
                });
            }

            // Setting Checked and SelectedIndex above may already have run these handlers. The
            // explicit calls make the final state depend only on the values just shown.
            ApplyAssigneeMode();
            ApplyEnabled();
        }

        /// <summary>
        /// Only Enabled is changed here, never Visible. The picker is hidden by the mode and
        /// disabled by the toggle independently.
        /// </summary>
        private void ApplyEnabled()
        {
            bool on = _enabled.Checked;
            _assignee.Enabled = on;
            _person.Enabled = on;
            _queueEmail.Enabled = on;
            _subject.Enabled = on;
            _body.Enabled = on;
        }

        // Only the fixed person needs a person picked - the two role modes work
        // that out at completion time instead.
        private void ApplyAssigneeMode()
        {
            // "<= 0" also covers -1, when nothing is selected, so the picker shows in that case.
            _person.Visible = _assignee.SelectedIndex <= 0;
        }

        private void SaveSettings()
        {
            // Must mirror the mapping in ShowSettings. Positions 1 and 2 become role modes, and
            // everything else becomes "person".
            string mode = _assignee.SelectedIndex == 1 ? "welcome" : _assignee.SelectedIndex == 2 ? "finance" : "person";
            int personId = 0;
            string personName = string.Empty;
            // In role modes the id stays 0 and the name stays empty. ShowSettings then skips
            // filling the picker on reload.
            if (mode == "person")
            {
                PeopleDatabase.Person? chosen = _person.ChosenPerson;
                // With no person chosen in "person" mode, the settings go to SaveFirstGiftSettings
                // with id 0. Whether that is accepted is up to that call, whose error text is
                // shown.
                if (chosen.HasValue && chosen.Value.PersonId > 0)
                {
                    personId = chosen.Value.PersonId;
                    // Null name parts become empty and the joined text is trimmed. For example,
                    // FirstName "A" with LastName null is saved as "A". FirstWord and Rest split
                    // the name back apart on load.
                    personName = ((chosen.Value.FirstName ?? string.Empty) + " " + (chosen.Value.LastName ?? string.Empty)).Trim();
                }
            }

            FirstGiftThanksSettings settings = new FirstGiftThanksSettings
            {
                Enabled = _enabled.Checked,
                AssigneeMode = mode,
                AssigneePersonId = personId,
                AssigneeName = personName,
                QueueEmailDraft = _queueEmail.Checked,
                EmailSubject = _subject.Text,
                EmailBody = _body.Text
            };

            string saveError;
            // On failure, the error text is shown and the method returns without reloading, so the
            // typed values stay on screen.
            if (!OfferingDatabase.Instance.SaveFirstGiftSettings(settings, out saveError))
            {
                OwnedDialog.ShowMessage(FindForm(), saveError, Strings.Get("FirstGift_HelpTitle"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            OwnedDialog.ShowMessage(FindForm(),
                settings.Enabled ? Strings.Get("FirstGift_SavedOn") : Strings.Get("FirstGift_SavedOff"),
                Strings.Get("FirstGift_HelpTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Reloading from the database makes the screen show what was actually stored, and it
            // refreshes the draft list as well.
            LoadFromChurch();
        }

        /// <summary>
        /// Replaces _draftRows, then rebuilds the list items in the same order. Rebuilding clears
        /// any selection.
        /// </summary>
        private void ReloadDrafts()
        {
            _draftRows = OfferingDatabase.Instance.ListFirstGiftDrafts();
            _drafts.Items.Clear();
            foreach (FirstGiftEmailDraft draft in _draftRows)
            {
                // "g" is the current culture's short date with short time. It goes between the
                // giver name and the subject, with two spaces on each side.
                string when = draft.CreatedAt.ToString("g", System.Globalization.CultureInfo.CurrentCulture);
                _drafts.Items.Add(draft.GiverName + "  " + when + "  " + draft.Subject);
            }
        }

        private void ShowSelectedDraft()
        {
            FirstGiftEmailDraft draft = SelectedDraft();
            // Returns null when nothing is selected. The editor then keeps its current text.
            if (draft == null) return;
            _draftSubject.Text = draft.Subject;
            _draftBody.Text = draft.Body;
        }

        // Saves the subject and body shown above, for the person chosen in the list.
        private void UpdateDraft()
        {
            FirstGiftEmailDraft draft = SelectedDraft();
            if (draft == null)
            {
                OwnedDialog.ShowMessage(FindForm(), Strings.Get("FirstGift_NoDraft"),
                    Strings.Get("FirstGift_HelpTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string saveError;
            bool saved = OfferingDatabase.Instance.UpdateFirstGiftDraft(draft.DraftId, _draftSubject.Text, _draftBody.Text, out saveError);
            if (!saved)
            {
                OwnedDialog.ShowMessage(FindForm(), saveError, Strings.Get("FirstGift_HelpTitle"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            OwnedDialog.ShowMessage(FindForm(), Strings.Get("FirstGift_DraftUpdated"),
                Strings.Get("FirstGift_HelpTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            // The reload clears the selection, but the editor fields keep the text just saved.
            ReloadDrafts();
        }

        private FirstGiftEmailDraft SelectedDraft()
        {
            int index = _drafts.SelectedIndex;
            // Guards against -1 and against an index beyond _draftRows in case the list and the
            // rows ever differ in length.
            if (index < 0 || index >= _draftRows.Count) return null;
            return _draftRows[index];
        }

        // Splits a full name apart again so the chosen person's first and last
        // names can be shown separately, as ShowPerson expects.
        private static string FirstWord(string name)
        {
            // A null name becomes empty. Only the first plain space splits the name, so a name
            // with no space is returned whole as the first name.
            string trimmed = (name ?? string.Empty).Trim();
            int space = trimmed.IndexOf(' ');
            return space < 0 ? trimmed : trimmed.Substring(0, space);
        }

        private static string Rest(string name)
        {
            string trimmed = (name ?? string.Empty).Trim();
            int space = trimmed.IndexOf(' ');
            // Everything after the first space, trimmed. For example, "A  B" gives "B". A single
            // word gives an empty last name.
            return space < 0 ? string.Empty : trimmed.Substring(space + 1).Trim();
        }
    }
}
