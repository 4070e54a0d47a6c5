/*
 * Lets a clerk attach unlinked documents to meeting records. On load it reads the unlinked
 * documents, has ClerkMeetingRules group them, and fills three lists: the groups, the meetings
 * (newest first) and the meeting kinds. Choosing a group preselects a meeting on that day whose
 * title or kind label matches the group's name. Both ways of linking end in Link. One way links to
 * a chosen meeting; the other saves a new meeting of a chosen kind and then links. Link writes the
 * links and rebuilds the group list from the database, and _groups must stay index-aligned with
 * the ListGroups items.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo {
    /// <summary>
    /// Links earlier documents, filed with only a typed meeting name, to meeting records. The
    /// documents are grouped by meeting name and day; a group is linked to a chosen meeting, or a
    /// meeting of a chosen kind is created for it on that day and the group linked to it.
    /// </summary>
    public partial class FormClerkLinkMeetings : Form {
        /// <summary>
        /// Holds the groups in the same order as the ListGroups rows, so a row index maps straight
        /// to a group. It starts empty so SelectedGroup has a list to check before any fill.
        /// </summary>
        private IReadOnlyList<ClerkLinkGroup> _groups = Array.Empty<ClerkLinkGroup>();

        public FormClerkLinkMeetings() {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            LabelIntro.Text = Strings.Get("ClerkLink_Intro");
        }

        /// <summary>The dialog as it opens, for the screen check.</summary>
        public static FormClerkLinkMeetings OpenForScreenCheck() {
            return new FormClerkLinkMeetings();
        }

        /// <summary>A sample of the dialog with one group, for the manual's screenshots.</summary>
        public static FormClerkLinkMeetings OpenForScreenshot() {
            FormClerkLinkMeetings form = new FormClerkLinkMeetings();
            // The flag is set before the groups are filled, so OnLoad later leaves this sample in
            // place instead of reading the database.
            form._sample = true;
            form.FillGroups(ClerkMeetingRules.GroupUnlinked(new[] {
                new ClerkUnlinkedDocument(1, "Business meeting", DateTime.Today.AddDays(-30)),
                new ClerkUnlinkedDocument(2, "Business meeting", DateTime.Today.AddDays(-30))
            }));
            return form;
        }

        /// <summary>
        /// True only for the screenshot sample. OnLoad then skips every database read, so the
        /// meeting and kind lists stay empty.
        /// </summary>
        private bool _sample;

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            if (_sample) {
                return;
            }
            // Loading happens here rather than in the constructor, so building the form alone
            // reads nothing from the database.
            FillGroups(ClerkMeetingRules.GroupUnlinked(ClerkDocumentsDatabase.Instance.ListUnlinkedDocuments()));
            FillMeetings();
            FillKinds();
        }

        private void FillGroups(IReadOnlyList<ClerkLinkGroup> groups) {
            // A null list is treated as empty.
            _groups = groups ?? Array.Empty<ClerkLinkGroup>();
            ListGroups.Items.Clear();
            foreach (ClerkLinkGroup group in _groups) {
                // Each row reads name, day and document count, separated by two spaces; for
                // example, a group of 2 documents ends with "(2)".
                ListGroups.Items.Add(string.Format(CultureInfo.CurrentCulture, "{0}  {1}  ({2})",
                    group.Name, ClerkMeetingRules.Day(group.Date), group.DocumentIds.Count));
            }
            // With no groups, a single placeholder row is shown and the list is disabled.
            // SelectedGroup checks Enabled, so the placeholder at index 0 never maps to a group.
            if (_groups.Count == 0) {
                ListGroups.Items.Add(Strings.Get("ClerkLink_None"));
                ListGroups.Enabled = false;
            } else {
                ListGroups.Enabled = true;
                // Selecting the first row raises SelectedIndexChanged, which looks for a matching
                // meeting for that group.
                ListGroups.SelectedIndex = 0;
            }
        }

        private void FillMeetings() {
            ComboMeeting.Items.Clear();
            // Each meeting row is wrapped in MeetingChoice, so the combo shows day and title while
            // keeping the row for its id.
            foreach (ClerkMeetingRow row in ClerkDocumentsDatabase.Instance.ListMeetings(null).OrderByDescending(m => m.MeetingDate)) {
                ComboMeeting.Items.Add(new MeetingChoice(row));
            }
        }

        private void FillKinds() {
            ComboKind.Items.Clear();
            foreach (ClerkDocumentTypeRow type in ClerkDocumentsDatabase.Instance.ListTypes()) {
                // Only active meeting kinds with a positive type id are offered for creating a
                // meeting.
                if (type.IsMeetingKind && type.IsActive && type.TypeId > 0) {
                    ComboKind.Items.Add(new KindChoice(type));
                }
            }
        }

        private ClerkLinkGroup SelectedGroup() {
            int index = ListGroups.SelectedIndex;
            // Returns null when the list is disabled (placeholder only), when nothing is selected,
            // or when the index lies beyond _groups.
            return ListGroups.Enabled && index >= 0 && index < _groups.Count ? _groups[index] : null;
        }

        /// <summary>Picks the meeting of the group's day whose title or kind matches its name.</summary>
        private void ListGroups_SelectedIndexChanged(object sender, EventArgs e) {
            ClerkLinkGroup group = SelectedGroup();
            if (group == null) {
                return;
            }
            // The first match in list order wins, and the list is newest first. The day must equal
            // the group's date, and names compare ignoring case.
            foreach (MeetingChoice choice in ComboMeeting.Items) {
                if (choice.Row.MeetingDate.Date == group.Date
                    && (string.Equals(choice.Row.Title, group.Name, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(choice.Row.KindLabel, group.Name, StringComparison.OrdinalIgnoreCase))) {
                    ComboMeeting.SelectedItem = choice;
                    return;
                }
            }
            // With no match the meeting choice is cleared, so a meeting picked for an earlier
            // group is not carried over.
            ComboMeeting.SelectedIndex = -1;
        }

        private void ButtonLink_Click(object sender, EventArgs e) {
            ClerkLinkGroup group = SelectedGroup();
            // A missing group or meeting is reported in LabelStatus and stops the click. The
            // Yes/No confirmation comes only after both checks pass, and any answer but Yes ends
            // without change.
            if (group == null) {
                LabelStatus.Text = Strings.Get("ClerkLink_NeedGroup");
                return;
            }
            if (!(ComboMeeting.SelectedItem is MeetingChoice meeting)) {
                LabelStatus.Text = Strings.Get("ClerkLink_NeedMeeting");
                return;
            }
            if (OwnedDialog.ShowMessage(Strings.Get("ClerkLink_ConfirmLink"), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) {
                return;
            }
            Link(group, meeting.Row.MeetingId);
        }

        private void ButtonCreate_Click(object sender, EventArgs e) {
            ClerkLinkGroup group = SelectedGroup();
            if (group == null) {
                LabelStatus.Text = Strings.Get("ClerkLink_NeedGroup");
                return;
            }
            if (!(ComboKind.SelectedItem is KindChoice kind)) {
                LabelStatus.Text = Strings.Get("ClerkLink_NeedKind");
                return;
            }
            if (OwnedDialog.ShowMessage(Strings.Get("ClerkLink_ConfirmCreate"), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) {
                return;
            }
            // The new meeting takes the kind's saved defaults, the group's day and its name as title.
            ClerkMeetingPrefill prefill = ClerkDocumentsDatabase.Instance.PrefillMeeting(kind.Type.TypeId);
            // A group dated before today is saved as held; one dated today or later is saved as
            // planned. For example, a group from yesterday becomes held.
            ClerkMeetingEdit edit = new ClerkMeetingEdit {
                KindTypeId = kind.Type.TypeId,
                MeetingDate = group.Date,
                StartTime = prefill.Start,
                Place = prefill.Place,
                QuorumMode = prefill.QuorumMode,
                QuorumValue = prefill.QuorumValue,
                Status = group.Date < DateTime.Today ? ClerkMeetingRules.StatusHeld : ClerkMeetingRules.StatusPlanned,
                CalendarEventKey = string.Empty,
                Title = group.Name
            };
            // An empty error falls back to a generic message key; otherwise the returned error is
            // itself looked up as a Strings key. meetingId is used only when the save succeeds.
            if (!ClerkDocumentsDatabase.Instance.SaveMeeting(edit, out string error, out int meetingId)) {
                LabelStatus.Text = Strings.Get(error.Length == 0 ? "ClerkMeet_SaveFailed" : error);
                return;
            }
            // The meetings are reloaded before linking, so the new meeting is among the choices
            // when Link rebuilds the groups and the selection handler looks for a match.
            FillMeetings();
            Link(group, meetingId);
        }

        private void Link(ClerkLinkGroup group, int meetingId) {
            // A non-empty error marks failure and is looked up as a Strings key; the returned
            // count is then not shown.
            int linked = ClerkDocumentsDatabase.Instance.LinkDocuments(group.DocumentIds, meetingId, out string error);
            if (error.Length > 0) {
                LabelStatus.Text = Strings.Get(error);
                return;
            }
            // The status shows the linked text followed by the count, for example " 2" for two
            // documents. Refilling the groups from the database then resets the selection to the
            // first remaining group.
            LabelStatus.Text = Strings.Get("ClerkLink_Linked") + " " + linked.ToString(CultureInfo.CurrentCulture);
            FillGroups(ClerkMeetingRules.GroupUnlinked(ClerkDocumentsDatabase.Instance.ListUnlinkedDocuments()));
        }

        private void ButtonClose_Click(object sender, EventArgs e) {
            Close();
        }

        private sealed class MeetingChoice {
            public MeetingChoice(ClerkMeetingRow row) { Row = row; }
            public ClerkMeetingRow Row { get; }
            public override string ToString() {
                // Falls back to the kind label when the meeting has no title. These are the same
                // two values the selection handler matches against.
                string title = Row.Title.Length > 0 ? Row.Title : Row.KindLabel;
                return ClerkMeetingRules.Day(Row.MeetingDate) + "  " + title;
            }
        }

        private sealed class KindChoice {
            public KindChoice(ClerkDocumentTypeRow type) { Type = type; }
            public ClerkDocumentTypeRow Type { get; }
            /// <summary>
            /// Shows the custom label when one is set, otherwise the type's own label.
            /// </summary>
            public override string ToString() => string.IsNullOrWhiteSpace(Type.CustomLabel) ? Type.Label : Type.CustomLabel;
        }
    }
}
