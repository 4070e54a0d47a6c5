/*
 * Fills and reads the clerk's settings pickers: the to/cc recipient kind, the role and team
 * combos, and the list of meeting kinds with each kind's place, calendar words, quorum and start
 * time. Combo entries are Pick objects, found again by database id or by code, and a failed match
 * falls back to the first entry. The database read helpers log failures and return empty lists.
 * ReloadMeetingKinds and ShowSelectedKind share the _filling flag, so selection events raised
 * while fields are being filled are ignored. ButtonSaveKind_Click writes the fields back and
 * reports the outcome in LabelKindStatus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// The meeting clerk's home inside Settings: the kinds of document she prepares, the people who
    /// receive each one.
    /// </summary>
    public partial class ClerkDocumentsSettingsControl : UserControl
    {
        private void FillKinds()
        {
            // Runs only once, so later calls keep the existing items and selection. Both entries
            // have id 0 and differ only by code.
            if (ComboRecipientKind.Items.Count > 0) return;
            // The codes "to" and "cc" are what SelectKind and SelectedCode match on; only the
            // shown text comes from Strings.
            ComboRecipientKind.Items.Add(new Pick(0, "to", Strings.Get("ClerkDoc_Kind_to")));
            ComboRecipientKind.Items.Add(new Pick(0, "cc", Strings.Get("ClerkDoc_Kind_cc")));
            ComboRecipientKind.SelectedIndex = 0;
        }

        /// <summary>The document roles and teams a recipient can be tied to.</summary>
        private void EnsureRoleAndTeamLists()
        {
            // Only the role combo is checked, and the team combo is filled in the same pass.
            if (ComboRecipientRole.Items.Count > 0) return;
            // The "none" entry is first and has id 0, so SelectPick's fallback and SelectedId both
            // yield it when nothing else matches.
            ComboRecipientRole.Items.Add(new Pick(0, string.Empty, Strings.Get("ClerkDoc_None")));
            // If listing fails, the error is logged and the combo keeps "none" plus any roles
            // added before the failure.
            try
            {
                foreach (RolesDatabase.Role role in new RolesDatabase().GetAllRoles())
                {
                    ComboRecipientRole.Items.Add(new Pick(role.RoleId, string.Empty, role.Name ?? string.Empty));
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Clerk settings could not list roles.", ex); }
            ComboRecipientTeam.Items.Add(new Pick(0, string.Empty, Strings.Get("ClerkDoc_None")));
            try
            {
                // A null result from ListTeams is treated as an empty list.
                foreach (TeamsDatabase.TeamRecord team in TeamsDatabase.Instance.ListTeams() ?? new List<TeamsDatabase.TeamRecord>())
                {
                    ComboRecipientTeam.Items.Add(new Pick(team.TeamId, string.Empty, team.Name ?? string.Empty));
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Clerk settings could not list teams.", ex); }
            // Selection is set after both lists are built, so each combo starts on "none".
            ComboRecipientRole.SelectedIndex = 0;
            ComboRecipientTeam.SelectedIndex = 0;
        }

        /// <summary>Shows a day and month in the selected year, clamping a day the month does not have.</summary>
        private void ApplyDueDate(int month, int day)
        {
            int year = (int)NumericDueYear.Value;
            // A month outside 1..12 becomes today's month, and a day outside 1..31 becomes 1.
            int clampedMonth = month >= 1 && month <= 12 ? month : DateTime.Today.Month;
            int clampedDay = day >= 1 && day <= 31 ? day : 1;
            // Caps the day at the month's length, so month 2 with day 31 in a non-leap year gives
            // the 28th.
            clampedDay = Math.Min(clampedDay, DateTime.DaysInMonth(year, clampedMonth));
            // _syncingDate is raised only while the calendar selection is moved.
            _syncingDate = true;
            DateTime date = new DateTime(year, clampedMonth, clampedDay);
            // Start and end are the same day, so a single date is selected.
            CalendarDue.SelectionStart = date;
            CalendarDue.SelectionEnd = date;
            _syncingDate = false;
        }

        /// <summary>The kinds of document on file; an empty list when the database cannot be read.</summary>
        private static List<ClerkDocumentTypeRow> SafeTypes()
        {
            // On failure, the error is logged and a new empty list is returned.
            try { return ClerkDocumentsDatabase.Instance.ListTypes(); }
            catch (Exception ex) { SimpleFileLogger.LogError("Clerk document kinds could not be listed.", ex); }
            return new List<ClerkDocumentTypeRow>();
        }

        /// <summary>
        /// Follows the same log-and-empty-list pattern for duties.
        /// </summary>
        private static List<ClerkDutyRow> SafeDuties()
        {
            try { return ClerkDocumentsDatabase.Instance.ListDuties(); }
            catch (Exception ex) { SimpleFileLogger.LogError("Clerk duties could not be listed.", ex); }
            return new List<ClerkDutyRow>();
        }

        /// <summary>
        /// Lists the recipients for one document code, with the same fallback.
        /// </summary>
        private static List<ClerkRecipientRow> SafeRecipients(string code)
        {
            try { return ClerkDocumentsDatabase.Instance.ListRecipients(code); }
            catch (Exception ex) { SimpleFileLogger.LogError("Clerk recipients could not be listed.", ex); }
            return new List<ClerkRecipientRow>();
        }

        private bool Confirm(string key)
        {
            // Returns true only when the user answers Yes. The dialog is owned by the form that
            // holds this control.
            return OwnedDialog.ShowMessage(FindForm(), Strings.Get(key), Strings.Get("ClerkDoc_ConfirmTitle"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        /// <summary>Selects a combo entry by its database id, falling back to the first entry.</summary>
        private static void SelectPick(ComboBox combo, int id)
        {
            // The first Pick with a matching id wins.
            for (int i = 0; i < combo.Items.Count; i++)
            {
                Pick pick = combo.Items[i] as Pick;
                if (pick != null && pick.Id == id)
                {
                    combo.SelectedIndex = i;
                    return;
                }
            }
            // Without a match, the first entry is chosen, which is "none" in the role and team
            // combos.
            if (combo.Items.Count > 0) combo.SelectedIndex = 0;
        }

        private static void SelectCode(ComboBox combo, string code)
        {
            for (int i = 0; i < combo.Items.Count; i++)
            {
                Pick pick = combo.Items[i] as Pick;
                // The comparison is ordinal and case-sensitive, and a null code matches an entry
                // whose code is empty.
                if (pick != null && string.Equals(pick.Code, code ?? string.Empty, StringComparison.Ordinal))
                {
                    combo.SelectedIndex = i;
                    return;
                }
            }
            if (combo.Items.Count > 0) combo.SelectedIndex = 0;
        }

        private void SelectKind(string kind)
        {
            // Any value other than "cc" (ignoring case), including null, selects "to".
            SelectCode(ComboRecipientKind, string.Equals(kind, "cc", StringComparison.OrdinalIgnoreCase)
                ? "cc"
                : "to");
        }

        private static int SelectedId(ComboBox combo)
        {
            // An empty selection gives 0, the same id as the "none" entry.
            Pick pick = combo.SelectedItem as Pick;
            return pick == null ? 0 : pick.Id;
        }

        private static string SelectedCode(ComboBox combo)
        {
            Pick pick = combo.SelectedItem as Pick;
            return pick == null ? string.Empty : pick.Code;
        }

        private static string SelectedTypeCode(ComboBox combo)
        {
            // Gives the same result as SelectedCode.
            return SelectedCode(combo);
        }

        /// <summary>
        /// Keeps a value inside the box's range; for a box of 1..50, a value of 75 gives 50.
        /// </summary>
        private static decimal Clamp(int value, NumericUpDown box)
        {
            if (value < box.Minimum) return box.Minimum;
            if (value > box.Maximum) return box.Maximum;
            return value;
        }

        /// <summary>Whether the control is being shown in the designer rather than at run time.</summary>
        private bool Designing()
        {
            // DesignMode alone can read false in some designer situations, such as nested
            // controls, so the license usage mode is checked as well.
            return DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime;
        }

        /// <summary>The kinds of meeting there is, refreshed from the database.</summary>
        private void ReloadMeetingKinds(int? keepId)
        {
            // Skips database access in the designer.
            if (Designing()) return;
            // An explicit keepId wins. Otherwise the current selection's id is kept, and 0 matches
            // nothing because ids of 0 or less are never listed.
            int keep = keepId ?? (ListMeetingKinds.SelectedItem is MeetingKindItem ? ((MeetingKindItem)ListMeetingKinds.SelectedItem).TypeId : 0);
            // Clearing and reselecting raise SelectedIndexChanged, and _filling makes
            // ShowSelectedKind ignore those events. The finally block lowers the flag even if
            // ListTypes throws, since this call is not wrapped.
            _filling = true;
            try
            {
                ListMeetingKinds.Items.Clear();
                foreach (ClerkDocumentTypeRow kind in ClerkDocumentsDatabase.Instance.ListTypes())
                {
                    // Only rows marked as meeting kinds with a positive id are listed.
                    if (!kind.IsMeetingKind || kind.TypeId <= 0) continue;
                    MeetingKindItem item = new MeetingKindItem(kind.TypeId, kind.Code, kind.Label);
                    ListMeetingKinds.Items.Add(item);
                    if (item.TypeId == keep) ListMeetingKinds.SelectedItem = item;
                }
            }
            finally { _filling = false; }
            // Runs once after filling. If the kept id was not found, nothing is selected and the
            // fields are reset.
            ShowSelectedKind();
        }

        private void ListMeetingKinds_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowSelectedKind();
        }

        private void ShowSelectedKind()
        {
            // Ignores selection changes made while the list is being filled.
            if (_filling) return;
            MeetingKindItem item = ListMeetingKinds.SelectedItem as MeetingKindItem;
            if (item == null)
            {
                TextKindPlace.Text = string.Empty;
                TextKindCalendar.Text = string.Empty;
                NumericKindQuorum.Value = 0;
                ComboKindQuorum.SelectedIndex = 0;
                // With no kind selected, the start time resets to 18:00 today.
                PickerKindTime.Value = DateTime.Today.AddHours(18);
                return;
            }
            ClerkMeetingKindSettings settings = ClerkDocumentsDatabase.Instance.ReadKindSettings(item.TypeId);
            // _filling is raised while the fields are written, so a nested ShowSelectedKind call
            // returns at once.
            _filling = true;
            TextKindPlace.Text = settings.Place;
            string words = settings.CalendarWords;
            // With no stored calendar words, the default entries from ClerkAgendaRules are shown,
            // one per line.
            if (words.Length == 0) words = string.Join(Environment.NewLine, ClerkAgendaRules.CalendarEntries(string.Empty, item.Code, item.Label));
            TextKindCalendar.Text = words;
            // If no choice has this mode, the combo keeps its previous selection.
            SelectKindQuorum(settings.QuorumMode);
            // A stored quorum is clamped into the numeric box's range, and a missing one shows as
            // 0.
            NumericKindQuorum.Value = settings.QuorumValue.HasValue ? Math.Min(NumericKindQuorum.Maximum, Math.Max(NumericKindQuorum.Minimum, settings.QuorumValue.Value)) : 0;
            // A missing start time falls back to 18:00.
            PickerKindTime.Value = DateTime.Today.Add(settings.Start ?? TimeSpan.FromHours(18));
            _filling = false;
        }

        private void ButtonSaveKind_Click(object sender, EventArgs e)
        {
            MeetingKindItem item = ListMeetingKinds.SelectedItem as MeetingKindItem;
            if (item == null) { LabelKindStatus.Text = Strings.Get("ClerkSettings_NeedKind"); return; }
            KindQuorumChoice choice = ComboKindQuorum.SelectedItem as KindQuorumChoice;
            // With no quorum choice selected, mode 0 is saved.
            int mode = choice == null ? 0 : choice.Mode;
            int value = (int)NumericKindQuorum.Value;
            // In mode 1, a value of 150 is saved as 100, and the box is updated to show it.
            if (mode == 1 && value > 100) { value = 100; NumericKindQuorum.Value = 100; }
            ClerkMeetingKindSettings settings = new ClerkMeetingKindSettings
            {
                TypeId = item.TypeId,
                Place = TextKindPlace.Text.Trim(),
                QuorumMode = mode,
                QuorumValue = value > 0 ? (int?)value : null,
                Start = PickerKindTime.Value.TimeOfDay,
                CalendarWords = TextKindCalendar.Text.Trim()
            };
            string error;
            if (!ClerkDocumentsDatabase.Instance.SaveKindSettings(settings, out error))
            {
                // An empty error shows the generic save-failed text; otherwise the error is used
                // as a Strings key.
                LabelKindStatus.Text = Strings.Get(error.Length == 0 ? "ClerkDoc_SaveFailed" : error);
                return;
            }
            LabelKindStatus.Text = Strings.Get("ClerkSettings_KindSaved");
        }

        private void SelectKindQuorum(int mode)
        {
            for (int i = 0; i < ComboKindQuorum.Items.Count; i++)
            {
                KindQuorumChoice choice = ComboKindQuorum.Items[i] as KindQuorumChoice;
                if (choice != null && choice.Mode == mode) { ComboKindQuorum.SelectedIndex = i; return; }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the designer-created components and is released only on an explicit
            // dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
