/*
 * Fills and edits the Clerk Documents settings lists (document types, the recipients of each type,
 * recurring duties), plus the attachment size cap and the Granola key, folder and transcript
 * options. Each Reload method clears and refills its list while the shared _filling flag is set,
 * which makes the Show handlers return at once, then shows the chosen row a single time. Most save
 * and remove handlers build an edit object from the form or the selected row and pass it to
 * ClerkDocumentsDatabase.Instance. A returned message is used as a string key on the page's status
 * line, and on success the list is reloaded with the saved code or id so that row stays selected.
 * The Granola fields use _loadingGranola, _granolaLoaded and _granolaDirty so that only a real
 * change made after a successful load is written back.
 */
using PrineZo.Forms;
using PrineZo.Localization;
using PrineZo.Security;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// The lists behind the Clerk Documents page: document types, recipients, duties,
    /// the attachment size and the Granola settings.
    /// </summary>
    public partial class ClerkDocumentsSettingsControl
    {
        // -------------------------------------------------------------- Types.
        private void ReloadTypes(string keepCode)
        {
            var types = SafeTypes();
            // While _filling is set, ShowSelectedType and the recipient type combo handler return
            // at once, so clearing and refilling never loads half-built rows into the detail
            // fields. The finally resets the flag even when a refill throws.
            _filling = true;
            try
            {
                // One read of the types feeds three controls: the type list, the recipient type
                // combo and the duty type combo. All three are rebuilt together so they cannot
                // disagree.
                ListTypes.Items.Clear();
                ComboRecipientType.Items.Clear();
                ComboDutyType.Items.Clear();
                // The duty combo starts with a None entry whose code is empty, so a duty can be
                // tied to no type. ShowSelectedDuty selects that entry by asking for the empty
                // code.
                ComboDutyType.Items.Add(new Pick(0, string.Empty, Strings.Get("ClerkDoc_None")));

                foreach (var t in types)
                {
                    var item = new TypeItem(t);
                    ListTypes.Items.Add(item);
                    ComboRecipientType.Items.Add(new Pick(0, t.Code, t.Label));
                    ComboDutyType.Items.Add(new Pick(0, t.Code, t.Label));
                    // Codes match ordinally, so a difference in case is a different type. A
                    // keepCode that is no longer in the list leaves nothing selected.
                    if (keepCode != null && string.Equals(t.Code, keepCode, StringComparison.Ordinal))
                    {
                        ListTypes.SelectedItem = item;
                    }
                }

                // With no keepCode the first type is chosen. With a keepCode that was not found,
                // the list stays unselected, so the detail fields show the blank new-type form.
                if (ListTypes.SelectedIndex < 0 && ListTypes.Items.Count > 0 && keepCode == null)
                {
                    ListTypes.SelectedIndex = 0;
                }
                // The combo was just cleared, so it falls back to its first type whenever there is
                // one, because ReloadRecipients shows nothing without a type code.
                if (ComboRecipientType.SelectedIndex < 0 && ComboRecipientType.Items.Count > 0)
                {
                    ComboRecipientType.SelectedIndex = 0;
                }
            }
            finally
            {
                _filling = false;
            }

            // ShowSelectedType runs only after _filling is cleared, since it returns at once while
            // the flag is set. Recipients are reloaded because their type combo was just refilled.
            ShowSelectedType();
            ReloadRecipients(null);
        }

        private void ReloadDuties(string keepCode)
        {
            // This follows the same steps as ReloadTypes: refill under _filling, keep keepCode
            // selected when found, and pick the first row only when no code was asked for.
            _filling = true;
            try
            {
                ListDuties.Items.Clear();
                foreach (var d in SafeDuties())
                {
                    var item = new DutyItem(d);
                    ListDuties.Items.Add(item);
                    if (keepCode != null && string.Equals(d.Code, keepCode, StringComparison.Ordinal))
                    {
                        ListDuties.SelectedItem = item;
                    }
                }
                if (ListDuties.SelectedIndex < 0 && ListDuties.Items.Count > 0 && keepCode == null)
                {
                    ListDuties.SelectedIndex = 0;
                }
            }
            finally
            {
                _filling = false;
            }
            ShowSelectedDuty();
        }

        // ----------------------------------------------------------- Recipients.
        private void ReloadRecipients(int? keepId)
        {
            // The type code comes from the recipient combo, not from the type list, so the
            // recipients shown follow that combo's choice.
            var typeCode = SelectedTypeCode(ComboRecipientType);
            _filling = true;
            try
            {
                ListRecipients.Items.Clear();
                // With no type chosen the list stays empty. The return still runs the finally, but
                // it skips ShowSelectedRecipient, so the detail fields keep what they showed
                // before.
                if (typeCode.Length == 0) { return; }
                foreach (var r in SafeRecipients(typeCode))
                {
                    var item = new RecipientItem(r);
                    ListRecipients.Items.Add(item);
                    // A keepId missing from the refreshed list leaves no row selected, and
                    // ShowSelectedRecipient then shows the blank form.
                    if (keepId.HasValue && r.RecipientId == keepId.Value)
                    {
                        ListRecipients.SelectedItem = item;
                    }
                }
            }
            finally
            {
                _filling = false;
            }
            ShowSelectedRecipient();
        }

        private void ShowSelectedType()
        {
            // This returns while a list is being refilled; the Reload method calls it once the
            // refill ends.
            if (_filling) { return; }
            var item = ListTypes.SelectedItem as TypeItem;
            // No selection means a new type: blank name, all three flags off, active, sort order
            // 100, and a placeholder text where the code is shown.
            if (item == null)
            {
                TextTypeName.Text = string.Empty;
                CheckRequiresMeeting.Checked = false;
                CheckIsMeetingKind.Checked = false;
                CheckRequiresMember.Checked = false;
                CheckTypeActive.Checked = true;
                NumericTypeSort.Value = 100;
                LabelTypeCode.Text = Strings.Get("ClerkDoc_NewCode");
                return;
            }

            var t = item.Type;
            TextTypeName.Text = t.Label;
            CheckRequiresMeeting.Checked = t.RequiresMeeting;
            CheckIsMeetingKind.Checked = t.IsMeetingKind;
            CheckRequiresMember.Checked = t.RequiresMember;
            CheckTypeActive.Checked = t.IsActive;
            // A NumericUpDown throws when given a value outside its Minimum and Maximum, so the
            // stored sort order goes through Clamp with the box instead of being assigned
            // directly.
            NumericTypeSort.Value = Clamp(t.SortOrder, NumericTypeSort);
            LabelTypeCode.Text = t.Code;
        }

        private void ShowSelectedRecipient()
        {
            if (_filling) { return; }
            var item = ListRecipients.SelectedItem as RecipientItem;
            // This is the blank form for a new recipient: no person, the role and team combos on
            // id 0, and the kind set to "to".
            if (item == null)
            {
                TextSlot.Text = string.Empty;
                TextRecipientEmail.Text = string.Empty;
                PersonRecipient.ClearPerson();
                SelectPick(ComboRecipientRole, 0);
                SelectPick(ComboRecipientTeam, 0);
                SelectKind("to");
                return;
            }

            var r = item.Recipient;
            TextSlot.Text = r.SlotLabel ?? string.Empty;
            TextRecipientEmail.Text = r.Email;
            // A person id above zero marks a linked person. Its name is shown and its id is handed
            // to the picker through KeepPersonId. A recipient with only an address clears the
            // picker instead.
            if (r.PersonId > 0)
            {
                PersonRecipient.SetTypedName(r.PersonName);
                PersonRecipient.KeepPersonId(r.PersonId);
            }
            else
            {
                PersonRecipient.ClearPerson();
            }
            SelectPick(ComboRecipientRole, r.RoleId);
            SelectPick(ComboRecipientTeam, r.TeamId);
            SelectKind(r.Kind);
        }

        private void ShowSelectedDuty()
        {
            if (_filling) { return; }
            var item = ListDuties.SelectedItem as DutyItem;
            // No selection shows the defaults for a new duty: the empty-code None type, yearly,
            // active and sort order 100. The calendar keeps whatever date it already shows.
            if (item == null)
            {
                TextDutyName.Text = string.Empty;
                SelectCode(ComboDutyType, string.Empty);
                SelectCode(ComboRecurrence, "yearly");
                CheckDutyActive.Checked = true;
                NumericDutySort.Value = 100;
                return;
            }

            var d = item.Duty;
            TextDutyName.Text = d.Label;
            SelectCode(ComboDutyType, d.RelatedTypeCode);
            SelectCode(ComboRecurrence, d.RecurrenceCode);
            CheckDutyActive.Checked = d.IsActive;
            NumericDutySort.Value = Clamp(d.SortOrder, NumericDutySort);
            // Only the stored month and day are passed on, because ButtonSaveDuty stores no year.
            ApplyDueDate(d.DueMonth, d.DueDay);
        }

        // ----------------------------------------------- Document types.
        private void ButtonAddType_Click(object sender, EventArgs e)
        {
            // Clearing the selection turns the detail fields into the blank new-type form, so the
            // next Save sends a null ExistingCode.
            ListTypes.ClearSelected();
            ShowSelectedType();
            TextTypeName.Focus();
        }

        private void ButtonSaveType_Click(object sender, EventArgs e)
        {
            // The cap must be saved first. If it refuses, do not go on to save the
            // type, so the page never reports "Saved" when the whole save was
            // refused.
            if (!SaveAttachmentCap()) { return; }

            // A null item means the form holds a new type, so ExistingCode and the code passed to
            // CustomLabelToStore are both null.
            var item = ListTypes.SelectedItem as TypeItem;
            var label = TextTypeName.Text.Trim();
            var edit = new ClerkTypeEdit
            {
                ExistingCode = item == null ? null : item.Type.Code,
                Label = label,
                CustomLabel = ClerkDocumentCatalog.CustomLabelToStore("ClerkDoc_Type_",
                    item == null ? null : item.Type.Code, label),
                RequiresMeeting = CheckRequiresMeeting.Checked,
                RequiresMember = CheckRequiresMember.Checked,
                IsMeetingKind = CheckIsMeetingKind.Checked,
                SortOrder = (int)NumericTypeSort.Value,
                Active = CheckTypeActive.Checked
            };

            // The in-use check and the confirmation apply only when an active type is being
            // switched off. Saving an already inactive type, or switching one on, goes straight
            // through. On a refusal the box is ticked again so the form matches what is stored.
            if (item != null && item.Type.IsActive && !edit.Active)
            {
                if (!ClerkDocumentCatalog.DeactivateAllowed(item.Type.DocumentCount))
                {
                    CheckTypeActive.Checked = true;
                    LabelTypeStatus.Text = Strings.Get("ClerkDoc_TypeInUse");
                    return;
                }
                if (!Confirm("ClerkDoc_ConfirmDeactivateType"))
                {
                    CheckTypeActive.Checked = true;
                    return;
                }
            }

            string message;
            string savedCode;
            // A failed save returns a message that is used as a string key. An empty message falls
            // back to the generic failure text.
            if (!ClerkDocumentsDatabase.Instance.SaveType(edit, out message, out savedCode))
            {
                LabelTypeStatus.Text = Strings.Get(message.Length == 0 ? "ClerkDoc_SaveFailed" : message);
                return;
            }

            LabelTypeStatus.Text = Strings.Get("ClerkDoc_Saved");
            // Reloading with the returned code reselects the saved type. ReloadMeetingKinds is
            // also refreshed after every successful type save.
            ReloadTypes(savedCode);
            ReloadMeetingKinds(null);
            // Put the stored figure back in the box. Saving rounds a box that reaches
            // past the guardrails, so left as typed the box could keep a figure that
            // was never the one kept.
            LoadAttachmentCap();
        }

        // ----------------------------------------------- Attachment size.
        private void LoadAttachmentCap()
        {
            // The stored value is pulled into the box's range by hand, because assigning a value
            // outside Minimum and Maximum throws. With a range of 1 to 25, for example, a stored
            // 40 shows as 25 and a stored 0 shows as 1.
            var mb = ClerkDocumentsDatabase.Instance.ReadAttachmentCapMegabytes();
            if (mb < (int)NumericAttachmentCap.Minimum) { mb = (int)NumericAttachmentCap.Minimum; }
            if (mb > (int)NumericAttachmentCap.Maximum) { mb = (int)NumericAttachmentCap.Maximum; }
            NumericAttachmentCap.Value = mb;

            // With no current user the box stays editable. Otherwise MayEditSettings decides from
            // admin, developer screen access and Create/Edit access on ClerkDocuments.
            var user = UserContext.Current;
            var mayEdit = user == null || ClerkDocumentsAccess.MayEditSettings(
                user.IsAdmin, DeveloperRoleRules.CanSeeDeveloperScreen(user.IsDeveloper),
                ScreenAccessRuntime.Has("ClerkDocuments", ScreenAccessLevel.CreateEdit));
            NumericAttachmentCap.Enabled = mayEdit;
        }

        /// <summary>
        /// This writes the box's value as whole megabytes and reports a refusal on the type status
        /// line, because ButtonSaveType calls it first and stops when it returns false.
        /// </summary>
        private bool SaveAttachmentCap()
        {
            string message;
            if (!ClerkDocumentsDatabase.Instance.SaveAttachmentCapMegabytes(
                    (int)NumericAttachmentCap.Value, out message))
            {
                LabelTypeStatus.Text = Strings.Get(message.Length == 0 ? "ClerkDoc_SaveFailed" : message);
                return false;
            }
            return true;
        }

        // ---------------------------------------------------------- Granola.
        private void LoadGranola()
        {
            // _loadingGranola is set before any field is written, so the TextChanged and
            // CheckedChanged events raised by these assignments are not taken as edits.
            _loadingGranola = true;
            try
            {
                var settings = ClerkDocumentsDatabase.Instance.ReadGranolaSettings();
                TextGranolaFolder.Text = settings.FolderName;
                CheckGranolaTranscript.Checked = settings.IncludeTranscript;
                // The key box is always emptied. A stored key is shown only as its last four
                // characters, and only when the settings report both a key and some characters.
                TextGranolaKey.Text = string.Empty;
                LabelGranolaKeyState.Text = settings.HasKey && settings.Last4.Length > 0
                    ? string.Format(CultureInfo.CurrentCulture, Strings.Get("ClerkGranola_KeySaved"), settings.Last4)
                    : string.Empty;
                ButtonGranolaReplace.Text = Strings.Get(settings.HasKey
                    ? "ClerkGranola_ButtonSave_Text" : "ClerkGranola_ButtonReplace_Text");
                LorleVelToolTips.Set(ButtonGranolaReplace,
                    settings.HasKey ? "ClerkGranola_ButtonSave_ToolTip" : "ClerkGranola_ButtonReplace_ToolTip", true);

                // This uses the same permission rule as the attachment cap, so a missing current
                // user leaves the fields editable. Remove also needs a stored key.
                var user = UserContext.Current;
                var mayEdit = user == null || ClerkDocumentsAccess.MayEditSettings(
                    user.IsAdmin, DeveloperRoleRules.CanSeeDeveloperScreen(user.IsDeveloper),
                    ScreenAccessRuntime.Has("ClerkDocuments", ScreenAccessLevel.CreateEdit));
                TextGranolaKey.Enabled = mayEdit;
                TextGranolaFolder.Enabled = mayEdit;
                CheckGranolaTranscript.Enabled = mayEdit;
                ButtonGranolaTest.Enabled = mayEdit;
                ButtonGranolaReplace.Enabled = mayEdit;
                ButtonGranolaRemove.Enabled = mayEdit && settings.HasKey;
                // Only now may a checkbox change be saved. Loading here sets the
                // checkbox, and that must never read back as the person turning it off.
                _granolaLoaded = true;
            }
            catch (Exception ex)
            {
                // On failure _granolaLoaded is not set here, so if no load has ever succeeded, the
                // folder and the switch are never saved automatically.
                SimpleFileLogger.LogError("Granola settings could not be loaded.", ex);
                LabelGranolaStatus.Text = Strings.Get("ClerkDoc_DatabaseUnavailable");
            }
            finally
            {
                // The dirty flag is cleared in both outcomes, so edits raised while loading can
                // never turn into a save.
                _loadingGranola = false;
                _granolaDirty = false;
            }
        }

        /// <summary>
        /// Checks a key that is typed but not yet saved, against a tiny real Granola
        /// request. Never writes, never stores. A typed key is used as is; otherwise
        /// the saved one is checked.
        /// </summary>
        private async void ButtonGranolaTest_Click(object sender, EventArgs e)
        {
            var typed = TextGranolaKey.Text.Trim();
            var key = typed.Length > 0 ? typed : ClerkDocumentsDatabase.Instance.ReadGranolaKey();
            // LooksLikeKey screens the typed or stored key before any request is made.
            if (!ClerkApiKeySeal.LooksLikeKey(key))
            {
                LabelGranolaStatus.Text = Strings.Get("ClerkGranola_NeedKey");
                return;
            }

            // The button is disabled while the request runs, so a second click cannot start
            // another test. The finally turns it back on.
            ButtonGranolaTest.Enabled = false;
            LabelGranolaStatus.Text = Strings.Get("ClerkGranola_ProgressList");
            try
            {
                // ConfigureAwait(true) resumes on the UI thread, which the label writes need. The
                // control may have been disposed during the wait, so every UI write after it
                // checks IsDisposed first.
                var outcome = await GranolaClient.TestAsync(key).ConfigureAwait(true);
                if (IsDisposed) { return; }
                // Ok and BadKey each have their own text; any other outcome is shown as the
                // service being down.
                LabelGranolaStatus.Text = Strings.Get(outcome == GranolaCallKind.Ok
                    ? "ClerkGranola_TestOk"
                    : outcome == GranolaCallKind.BadKey
                        ? "ClerkGranola_TestBad"
                        : "ClerkGranola_TestDown");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The Granola key could not be tested.", ex);
                if (!IsDisposed) { LabelGranolaStatus.Text = Strings.Get("ClerkGranola_TestDown"); }
            }
            finally
            {
                if (!IsDisposed) { ButtonGranolaTest.Enabled = true; }
            }
        }

        private void ButtonGranolaReplace_Click(object sender, EventArgs e)
        {
            var candidate = TextGranolaKey.Text.Trim();
            if (candidate.Length == 0)
            {
                // A blank box with a key already stored means "save the folder and
                // the transcript switch"; it never means "delete the key".
                var stored = ClerkDocumentsDatabase.Instance.ReadGranolaSettings();
                // Without a stored key a blank box has nothing to fall back on, so the person is
                // asked for a key.
                if (!stored.HasKey)
                {
                    LabelGranolaStatus.Text = Strings.Get("ClerkGranola_NeedKey");
                    return;
                }
                string optionMessage;
                if (!ClerkDocumentsDatabase.Instance.SaveGranolaOptions(
                        TextGranolaFolder.Text, CheckGranolaTranscript.Checked, out optionMessage))
                {
                    LabelGranolaStatus.Text = Strings.Get(optionMessage.Length == 0
                        ? "ClerkDoc_SaveFailed" : optionMessage);
                    return;
                }
                // LoadGranola re-reads the stored values and clears the dirty flag, so the same
                // folder edit is not saved again on Leave. The Saved text is set after the reload
                // so it is the text left showing.
                LoadGranola();
                LabelGranolaStatus.Text = Strings.Get("ClerkGranola_Saved");
                return;
            }

            if (!ClerkApiKeySeal.LooksLikeKey(candidate))
            {
                LabelGranolaStatus.Text = Strings.Get("ClerkGranola_BadKey");
                return;
            }

            // The new key is saved in one call together with the current folder text and
            // transcript switch.
            string message;
            if (!ClerkDocumentsDatabase.Instance.SaveGranolaKey(
                    candidate, TextGranolaFolder.Text, CheckGranolaTranscript.Checked, out message))
            {
                LabelGranolaStatus.Text = Strings.Get(message.Length == 0 ? "ClerkDoc_SaveFailed" : message);
                return;
            }

            // The reload empties the key box and shows the new last four characters.
            LoadGranola();
            LabelGranolaStatus.Text = Strings.Get("ClerkGranola_Saved");
        }

        private void ButtonGranolaRemove_Click(object sender, EventArgs e)
        {
            var owner = FindForm();
            // Only an explicit Yes removes the key; No or closing the dialog leaves it in place.
            if (OwnedDialog.ShowMessage(owner, Strings.Get("ClerkGranola_RemoveAsk"),
                    Strings.Get("ClerkGranola_RemoveTitle"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            string message;
            if (!ClerkDocumentsDatabase.Instance.ClearGranolaKey(out message))
            {
                LabelGranolaStatus.Text = Strings.Get(message.Length == 0 ? "ClerkDoc_SaveFailed" : message);
                return;
            }

            // The reload re-reads HasKey, which decides the key label, the button text and whether
            // Remove stays enabled.
            LoadGranola();
            LabelGranolaStatus.Text = Strings.Get("ClerkGranola_Removed");
        }

        // The folder name and the transcript switch save the moment they change,
        // each on its own.

        private void TextGranolaFolder_TextChanged(object sender, EventArgs e)
        {
            // Typing only marks the folder as changed. The write waits for Leave, so a name is not
            // saved once per keystroke.
            NoteGranolaChange();
        }

        private void TextGranolaFolder_Leave(object sender, EventArgs e)
        {
            // Leaving the box writes only when something was typed since the last load or
            // successful save.
            SaveGranolaOptions(announce: true);
        }

        private void CheckGranolaTranscript_CheckedChanged(object sender, EventArgs e)
        {
            // The switch has no Leave step, so it marks the change and saves at once.
            // SaveGranolaOptions does nothing while the settings are loading.
            NoteGranolaChange();
            SaveGranolaOptions(announce: true);
        }

        private void NoteGranolaChange()
        {
            // Setting Text while the form fills the page must not count as a change,
            // and nothing may be saved for a page that never loaded the settings.
            if (!ClerkDocumentsAccess.NoteGranolaChange(_loadingGranola, _granolaLoaded)) { return; }
            // The flag stays set until a save succeeds or LoadGranola runs.
            _granolaDirty = true;
        }

        private static bool MayEditGranola()
        {
            // The same rule the button save uses: Admin, the developer, or
            // Create/Edit on Clerk Documents. A viewer reads the stored folder and
            // switch, and never writes.
            var user = UserContext.Current;
            // With no current user, the admin and developer flags both count as false, which
            // leaves only the Create/Edit screen check.
            return ClerkDocumentsAccess.MayEditSettings(user?.IsAdmin ?? false,
                DeveloperRoleRules.CanSeeDeveloperScreen(user?.IsDeveloper ?? false),
                ScreenAccessRuntime.Has("ClerkDocuments", ScreenAccessLevel.CreateEdit));
        }

        private void SaveGranolaOptions(bool announce)
        {
            // The first guard keeps designer and load-time events away from the database. The
            // second skips the write when nothing changed or the user may not edit, and in that
            // case the dirty flag stays as it was.
            if (_loadingGranola || !_granolaLoaded || Designing()) { return; }
            if (!_granolaDirty || !MayEditGranola()) { return; }
            string message;
            if (!ClerkDocumentsDatabase.Instance.SaveGranolaOptions(
                    TextGranolaFolder.Text, CheckGranolaTranscript.Checked, out message))
            {
                LabelGranolaStatus.Text = Strings.Get(message.Length == 0
                    ? "ClerkDoc_SaveFailed" : message);
                return;
            }
            // The dirty flag is cleared only after a successful write, so a refused save is tried
            // again on the next Leave or switch change.
            _granolaDirty = false;
            if (announce) { LabelGranolaStatus.Text = Strings.Get("ClerkGranola_Saved"); }
        }

        private void ButtonDeactivateType_Click(object sender, EventArgs e)
        {
            var item = ListTypes.SelectedItem as TypeItem;
            if (item == null)
            {
                LabelTypeStatus.Text = Strings.Get("ClerkDoc_SelectType");
                return;
            }
            // Unlike ButtonSaveType, this runs the in-use check even when the type is already
            // inactive.
            if (!ClerkDocumentCatalog.DeactivateAllowed(item.Type.DocumentCount))
            {
                LabelTypeStatus.Text = Strings.Get("ClerkDoc_TypeInUse");
                return;
            }
            if (!Confirm("ClerkDoc_ConfirmDeactivateType")) { return; }

            // Every field is copied from the stored type, including its stored CustomLabel, so
            // only Active changes and any unsaved edits in the form are left out.
            var edit = new ClerkTypeEdit
            {
                ExistingCode = item.Type.Code,
                Label = item.Type.Label,
                CustomLabel = item.Type.CustomLabel,
                RequiresMeeting = item.Type.RequiresMeeting,
                RequiresMember = item.Type.RequiresMember,
                IsMeetingKind = item.Type.IsMeetingKind,
                SortOrder = item.Type.SortOrder,
                Active = false
            };

            string message;
            string savedCode;
            if (!ClerkDocumentsDatabase.Instance.SaveType(edit, out message, out savedCode))
            {
                LabelTypeStatus.Text = Strings.Get(message.Length == 0 ? "ClerkDoc_SaveFailed" : message);
                return;
            }
            LabelTypeStatus.Text = Strings.Get("ClerkDoc_Saved");
            // The type is reselected by its own code. Unlike ButtonSaveType, this handler does not
            // refresh ReloadMeetingKinds or the attachment cap.
            ReloadTypes(item.Type.Code);
        }

        private void ListTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowSelectedType();
        }

        // --------------------------------------------------------- Recipients.
        private void ButtonAddRecipient_Click(object sender, EventArgs e)
        {
            // Add and Save share one path; Add ignores the selected row and sends recipient id 0.
            SaveRecipientFromForm(insertNew: true);
        }

        private void ButtonSaveRecipient_Click(object sender, EventArgs e)
        {
            SaveRecipientFromForm(insertNew: false);
        }

        private void SaveRecipientFromForm(bool insertNew)
        {
            // A recipient belongs to the type chosen in the recipient combo, so without a chosen
            // type nothing is saved.
            var typeCode = SelectedTypeCode(ComboRecipientType);
            if (typeCode.Length == 0)
            {
                ShowRecipientRefusal("ClerkDoc_SelectType");
                return;
            }

            int personId;
            // Resolving the person may open the directory picker. When it returns false, it has
            // already set the refusal text.
            if (!TryRecipientPerson(out personId)) { return; }

            // With insertNew false and no row selected, item is also null, so Save then sends id 0
            // as well.
            var item = insertNew ? null : ListRecipients.SelectedItem as RecipientItem;
            // SortOrder places a new recipient after the current rows: with three rows listed it
            // gets 4. An edited row keeps its order, and with no row selected the order falls back
            // to the row count.
            var edit = new ClerkRecipientEdit
            {
                RecipientId = item == null ? 0 : item.Recipient.RecipientId,
                TypeCode = typeCode,
                SlotLabel = TextSlot.Text,
                PersonId = personId,
                RoleId = SelectedId(ComboRecipientRole),
                TeamId = SelectedId(ComboRecipientTeam),
                Email = TextRecipientEmail.Text,
                Kind = SelectedCode(ComboRecipientKind),
                SortOrder = insertNew ? ListRecipients.Items.Count + 1 : (item?.Recipient.SortOrder ?? ListRecipients.Items.Count)
            };

            string message;
            int savedId;
            if (!ClerkDocumentsDatabase.Instance.SaveRecipient(edit, out message, out savedId))
            {
                ShowRecipientRefusal(message.Length == 0 ? "ClerkDoc_SaveFailed" : message);
                return;
            }

            LabelRecipientStatus.Text = Strings.Get("ClerkDoc_Saved");
            // A returned id of 0 or less reloads with no selection, which shows the blank
            // recipient form.
            ReloadRecipients(savedId > 0 ? (int?)savedId : null);
        }

        /// <summary>
        /// Works out the person a recipient list entry points at, exactly as the
        /// contacts page does. A name that matches exactly one person is linked; a
        /// name that matches several must be picked from the directory, otherwise
        /// the save stops (personId stays 0).
        /// </summary>
        private bool TryRecipientPerson(out int personId)
        {
            // The picker's own id wins when it already has a person linked.
            personId = PersonRecipient.PersonId;

            // A name can be highlighted but not yet accepted when the owner moves
            // straight to Save. Accept the highlighted match, exactly as the contacts
            // page does, so the typed name cannot be silently left unlinked.
            if (personId <= 0 && PersonRecipient.HasHighlightedMatch
                              && PersonRecipient.AcceptHighlightedMatch())
            {
                personId = PersonRecipient.PersonId;
            }

            if (personId > 0) { return true; }

            // Names are trimmed, and a null name counts as blank.
            var first = PersonRecipient.FirstName?.Trim() ?? string.Empty;
            var last = PersonRecipient.LastName?.Trim() ?? string.Empty;
            if (first.Length == 0 && last.Length == 0)
            {
                // A manually typed address with no name behind it is allowed.
                personId = 0;
                return true;
            }

            List<PeopleDatabase.Person> matches;
            try
            {
                // The search runs on the name prefixes with an empty third argument. A database
                // error refuses the save instead of saving an unlinked recipient.
                matches = PeopleDatabase.Instance.SearchPeopleByNamePrefix(first, last, string.Empty);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A clerk recipient name could not be matched to a person.", ex);
                ShowRecipientRefusal("ClerkDoc_DatabaseUnavailable");
                return false;
            }

            // Each match is reduced to its id and names, with null names as empty text, for
            // ResolveTypedPerson.
            var candidates = new List<(int PersonId, string FirstName, string LastName)>(matches.Count);
            foreach (var person in matches)
            {
                candidates.Add((person.PersonId, person.FirstName ?? string.Empty, person.LastName ?? string.Empty));
            }

            bool mustChoose;
            // When mustChoose is false and personId is 0, the method still returns true, so the
            // recipient is saved with no person. A positive id is kept in the picker.
            ClerkDocumentCatalog.ResolveTypedPerson(0, first, last, candidates, out personId, out mustChoose);
            if (!mustChoose)
            {
                if (personId > 0) { PersonRecipient.KeepPersonId(personId); }
                return true;
            }

            // More than one person fits what was typed, or nobody does. Ask the
            // directory. If the owner does not pick, refuse the save.
            if (AskDirectoryPerson(first, last, out personId)) { return true; }
            ShowRecipientRefusal("ClerkDoc_PickPerson");
            return false;
        }

        /// <summary>
        /// Opens the full people finder preloaded with what was typed. The chosen
        /// person is shown in the picker and written back, so the save can proceed.
        /// </summary>
        private bool AskDirectoryPerson(string first, string last, out int personId)
        {
            // personId stays 0 on every refusal path.
            personId = 0;

            // The using block disposes the picker on every path once the dialog has closed.
            using (var picker = new FormPersonPicker())
            {
                picker.PrefillName(first, last);
                // Any result but OK, or OK with no person or an id of 0 or less, refuses the save
                // and logs a warning.
                if (OwnedDialog.ShowDialogInFront(FindForm(), picker) != DialogResult.OK)
                {
                    SimpleFileLogger.LogWarning("A clerk recipient name was not picked from the directory.", null);
                    return false;
                }

                var chosen = picker.SelectedPerson;
                if (chosen == null || chosen.Value.PersonId <= 0)
                {
                    SimpleFileLogger.LogWarning("A clerk recipient name was not picked from the directory.", null);
                    return false;
                }

                var person = chosen.Value;
                // ShowPerson puts the choice into the picker, so the form shows who was linked.
                PersonRecipient.ShowPerson(person);
                personId = person.PersonId;
                return true;
            }
        }

        /// <summary>
        /// Shows why a recipient was not saved, in the page's message line and in the
        /// log.
        /// </summary>
        private void ShowRecipientRefusal(string messageKey)
        {
            // The key itself goes to the log and its translated text to the status line, so the
            // log records which rule refused the save.
            SimpleFileLogger.LogWarning("A clerk recipient was not saved. " + messageKey, null);
            LabelRecipientStatus.Text = Strings.Get(messageKey);
        }

        private void ButtonRemoveRecipient_Click(object sender, EventArgs e)
        {
            var item = ListRecipients.SelectedItem as RecipientItem;
            if (item == null)
            {
                ShowRecipientRefusal("ClerkDoc_SelectRecipient");
                return;
            }
            if (!Confirm("ClerkDoc_ConfirmRemoveRecipient")) { return; }

            string message;
            if (!ClerkDocumentsDatabase.Instance.RemoveRecipient(item.Recipient.RecipientId, out message))
            {
                ShowRecipientRefusal(message.Length == 0 ? "ClerkDoc_SaveFailed" : message);
                return;
            }
            LabelRecipientStatus.Text = Strings.Get("ClerkDoc_Saved");
            // Reloading without an id leaves nothing selected and shows the blank recipient form.
            ReloadRecipients(null);
        }

        private void ListRecipients_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowSelectedRecipient();
        }

        private void ComboRecipientType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ReloadTypes refills this combo and then reloads the recipients itself, so the change
            // events raised during that refill are ignored.
            if (_filling) { return; }
            EnsureRoleAndTeamLists();
            ReloadRecipients(null);
        }

        // ----------------------------------------------------------- Duties.
        private void ButtonAddDuty_Click(object sender, EventArgs e)
        {
            // Clearing the selection shows the blank new-duty form, so the next Save sends a null
            // ExistingCode.
            ListDuties.ClearSelected();
            ShowSelectedDuty();
            TextDutyName.Focus();
        }

        private void ButtonSaveDuty_Click(object sender, EventArgs e)
        {
            var item = ListDuties.SelectedItem as DutyItem;
            var label = TextDutyName.Text.Trim();
            // Only the month and day of the calendar date are stored: 29 February 2024 saves as
            // month 2, day 29.
            var date = CalendarDue.SelectionStart;
            var edit = new ClerkDutyEdit
            {
                ExistingCode = item == null ? null : item.Duty.Code,
                Label = label,
                CustomLabel = ClerkDocumentCatalog.CustomLabelToStore("ClerkDoc_Duty_",
                    item == null ? null : item.Duty.Code, label),
                RelatedTypeCode = SelectedCode(ComboDutyType),
                RecurrenceCode = SelectedCode(ComboRecurrence),
                DueMonth = date.Month,
                DueDay = date.Day,
                SortOrder = (int)NumericDutySort.Value,
                Active = CheckDutyActive.Checked
            };

            // Confirmation is asked only when an active duty is switched off. Declining ticks
            // Active again and saves nothing.
            if (item != null && item.Duty.IsActive && !edit.Active && !Confirm("ClerkDoc_ConfirmRemoveDuty"))
            {
                CheckDutyActive.Checked = true;
                return;
            }

            string message;
            string savedCode;
            if (!ClerkDocumentsDatabase.Instance.SaveDuty(edit, out message, out savedCode))
            {
                LabelDutyStatus.Text = Strings.Get(message.Length == 0 ? "ClerkDoc_SaveFailed" : message);
                return;
            }

            LabelDutyStatus.Text = Strings.Get("ClerkDoc_Saved");
            // Reloading with the returned code reselects the saved duty.
            ReloadDuties(savedCode);
        }

        private void ButtonRemoveDuty_Click(object sender, EventArgs e)
        {
            var item = ListDuties.SelectedItem as DutyItem;
            if (item == null)
            {
                LabelDutyStatus.Text = Strings.Get("ClerkDoc_SelectDuty");
                return;
            }
            // Remove does not delete the duty. It saves the duty again, field for field as stored,
            // with Active set to false.
            if (!Confirm("ClerkDoc_ConfirmRemoveDuty")) { return; }

            var edit = new ClerkDutyEdit
            {
                ExistingCode = item.Duty.Code,
                Label = item.Duty.Label,
                CustomLabel = item.Duty.CustomLabel,
                RelatedTypeCode = item.Duty.RelatedTypeCode,
                RecurrenceCode = item.Duty.RecurrenceCode,
                DueMonth = item.Duty.DueMonth,
                DueDay = item.Duty.DueDay,
                SortOrder = item.Duty.SortOrder,
                Active = false
            };

            string message;
            string savedCode;
            if (!ClerkDocumentsDatabase.Instance.SaveDuty(edit, out message, out savedCode))
            {
                LabelDutyStatus.Text = Strings.Get(message.Length == 0 ? "ClerkDoc_SaveFailed" : message);
                return;
            }
            LabelDutyStatus.Text = Strings.Get("ClerkDoc_Saved");
            // The same duty is reselected by its code after the reload.
            ReloadDuties(item.Duty.Code);
        }

        private void ListDuties_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowSelectedDuty();
        }

        private void CalendarDue_DateChanged(object sender, DateRangeEventArgs e)
        {
            // Setting the year box raises NumericDueYear_ValueChanged, which moves the calendar
            // and would raise DateChanged again; _syncingDate stops that loop in both directions.
            if (_syncingDate) { return; }
            _syncingDate = true;
            // The year goes through Clamp with the box, because a NumericUpDown throws on a value
            // outside its range.
            NumericDueYear.Value = Clamp(e.Start.Year, NumericDueYear);
            _syncingDate = false;
        }

        private void NumericDueYear_ValueChanged(object sender, EventArgs e)
        {
            if (_syncingDate) { return; }
            _syncingDate = true;
            var date = CalendarDue.SelectionStart;
            var year = (int)NumericDueYear.Value;
            // The day is capped to the length of the month so the DateTime can be built. For
            // example, 29 February 2024 with the year set to 2023 gives DaysInMonth 28, so the
            // result is 28 February 2023.
            var day = Math.Min(date.Day, DateTime.DaysInMonth(year, date.Month));
            var chosen = new DateTime(year, date.Month, day);
            // Start and end are both set so the calendar selects a single day.
            CalendarDue.SelectionStart = chosen;
            CalendarDue.SelectionEnd = chosen;
            _syncingDate = false;
        }

        private void FillRecurrence()
        {
            // The combo is filled only once; later calls leave the items and the selection as they
            // are.
            if (ComboRecurrence.Items.Count > 0) { return; }
            ComboRecurrence.Items.Add(new Pick(0, "yearly",
                Strings.Get("ClerkDoc_Recurrence_yearly")));
            ComboRecurrence.Items.Add(new Pick(0, "monthly",
                Strings.Get("ClerkDoc_Recurrence_monthly")));
            ComboRecurrence.Items.Add(new Pick(0, "per_meeting",
                Strings.Get("ClerkDoc_Recurrence_per_meeting")));
            // Yearly is the first entry, which matches the default ShowSelectedDuty uses for a new
            // duty.
            ComboRecurrence.SelectedIndex = 0;
        }
    }
}
