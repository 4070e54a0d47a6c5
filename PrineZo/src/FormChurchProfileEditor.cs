/*
 * Lets a person pick a saved church, edit its profile and campus list through a view model, and
 * save it back. ShowModel copies the model into the boxes and records a CaptureState snapshot;
 * ReadModel copies the boxes back into the model. Before switching church or closing,
 * MayLeaveEdits compares a fresh snapshot with the recorded one. The _showing flag stops the
 * church list's change handler from reacting while the list is refilled. Campus edits go straight
 * to the model, and the list box is then rebuilt from it so list positions match campus positions.
 */
using System;
using System.Windows.Forms;
using PrineZo.UI;
using PrineZo.ViewModels;

namespace PrineZo
{
    /// <summary>
    /// Edit Church: changes a church profile that is already saved, the built-in church included,
    /// without making it the active church.
    /// </summary>
    public sealed partial class FormChurchProfileEditor : Form
    {
        /// <summary>
        /// Holds the profile being edited, the church list and the campus list; ShowModel reads
        /// from it and ReadModel writes into it.
        /// </summary>
        private readonly ChurchProfileEditorViewModel _model = new ChurchProfileEditorViewModel();
        /// <summary>
        /// Snapshot taken at the end of each ShowModel, so it stays empty only until the
        /// constructor's first ShowModel.
        /// </summary>
        private string _savedState = string.Empty;
        /// <summary>
        /// True while ShowChurchList refills the combo, because setting SelectedIndex there raises
        /// SelectedIndexChanged, which the handler must ignore.
        /// </summary>
        private bool _showing;

        public FormChurchProfileEditor()
        {
            InitializeComponent();
            // Both zone boxes get the same ids in the same order, and they must be filled before
            // ShowModel looks up the profile's zone.
            foreach (TimeZoneInfo zone in _model.TimeZones)
            {
                ComboBoxTimeZone.Items.Add(zone.Id);
                ComboBoxCampusZone.Items.Add(zone.Id);
            }
            LabelPicturesNote.Text = _model.PicturesGuidance;
            ComboBoxChurch.SelectedIndexChanged += ComboBoxChurch_SelectedIndexChanged;
            ListBoxCampuses.SelectedIndexChanged += (_, _) => ShowSelectedCampus();
            ButtonAddCampus.Click += (_, _) => { _model.AddCampus(CampusFromBoxes()); ShowCampuses(); };
            ButtonUpdateCampus.Click += ButtonUpdateCampus_Click;
            ButtonRemoveCampus.Click += ButtonRemoveCampus_Click;
            ButtonBrowseLogo.Click += ButtonBrowseLogo_Click;
            ButtonSave.Click += ButtonSave_Click;
            ButtonClose.Click += (_, _) => Close();
            FormClosing += FormChurchProfileEditor_FormClosing;
            // The church list is filled before ShowModel so that the snapshot is taken last, after
            // every box holds the loaded profile.
            ShowChurchList();
            ShowModel();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        /// <summary>Fills the church list and selects the profile being edited.</summary>
        private void ShowChurchList()
        {
            _showing = true;
            try
            {
                ComboBoxChurch.Items.Clear();
                foreach (ChurchTenant tenant in _model.Churches)
                {
                    int index = ComboBoxChurch.Items.Add(_model.CaptionFor(tenant));
                    // When no tenant matches SelectedTenantId, the combo is left with no
                    // selection.
                    if (tenant.Id == _model.SelectedTenantId) ComboBoxChurch.SelectedIndex = index;
                }
            }
            finally
            {
                _showing = false;
            }
        }

        /// <summary>Puts the profile being edited into the boxes and remembers it as unchanged.</summary>
        private void ShowModel()
        {
            TextBoxChurchName.Text = _model.ChurchName;
            TextBoxShortName.Text = _model.ShortName;
            // ZoneIndex returns -1 for an unknown zone, which clears the selection; ReadModel then
            // keeps the model's existing TimeZoneId.
            ComboBoxTimeZone.SelectedIndex = ZoneIndex(ComboBoxTimeZone, _model.TimeZoneId);
            TextBoxFolder.Text = _model.FolderName;
            TextBoxWelcome.Text = _model.WelcomeSpeech;
            TextBoxVisitor.Text = _model.VisitorLabelWelcome;
            TextBoxStaffLabel.Text = _model.StaffOnlyLabel;
            TextBoxWebsite.Text = _model.WebsiteUrl;
            TextBoxWordPress.Text = _model.WordPressSiteUrl;
            TextBoxSermonPage.Text = _model.SermonNotesPageUrl;
            TextBoxWatchPage.Text = _model.LiveStreamPageUrl;
            TextBoxAnnouncementsUrl.Text = _model.AnnouncementsApiUrl;
            TextBoxNotificationUrl.Text = _model.NotificationMp3Url;
            TextBoxCalendarId.Text = _model.PublicCalendarId;
            TextBoxEmailDomain.Text = _model.EmailDomain;
            TextBoxInfoEmail.Text = _model.InfoEmailAddress;
            TextBoxInfoName.Text = _model.InfoMailboxDisplayName;
            TextBoxSermonEmail.Text = _model.SermonNotesEmailAddress;
            TextBoxNotificationsEmail.Text = _model.NotificationsEmailAddress;
            TextBoxSmtpHost.Text = _model.SmtpHost;
            TextBoxSmtpPort.Text = _model.SmtpPortText;
            TextBoxImagesFolder.Text = _model.ImagesFolder;
            TextBoxLogoPath.Text = _model.MinistryLogoFilePath;
            TextBoxDatabaseServer.Text = _model.DatabaseServer;
            TextBoxDatabaseName.Text = _model.DatabaseName;
            TextBoxDatabaseUser.Text = _model.DatabaseUser;
            // The stored password is never put into the box, so ReadModel later hands the model
            // whatever was typed, or an empty string if nothing was.
            TextBoxDatabasePassword.Text = string.Empty;
            // The built-in church never shows its database user or password here.
            TextBoxDatabaseUser.Enabled = !_model.IsBuiltInChurch;
            TextBoxDatabasePassword.Enabled = !_model.IsBuiltInChurch;
            ShowCampuses();
            LabelStatus.Text = _model.StatusMessage;
            // Taken only after every box is filled, so a later ReadModel with no edits should
            // reproduce this state.
            _savedState = _model.CaptureState();
        }

        /// <summary>Copies the boxes into the profile being edited.</summary>
        private void ReadModel()
        {
            // The folder and images-folder boxes are read-only and are not copied back.
            _model.ChurchName = TextBoxChurchName.Text;
            _model.ShortName = TextBoxShortName.Text;
            // SelectedItem is null when no zone is selected; the old value is kept rather than
            // cleared.
            _model.TimeZoneId = ComboBoxTimeZone.SelectedItem as string ?? _model.TimeZoneId;
            _model.WelcomeSpeech = TextBoxWelcome.Text;
            _model.VisitorLabelWelcome = TextBoxVisitor.Text;
            _model.StaffOnlyLabel = TextBoxStaffLabel.Text;
            _model.WebsiteUrl = TextBoxWebsite.Text;
            _model.WordPressSiteUrl = TextBoxWordPress.Text;
            _model.SermonNotesPageUrl = TextBoxSermonPage.Text;
            _model.LiveStreamPageUrl = TextBoxWatchPage.Text;
            _model.AnnouncementsApiUrl = TextBoxAnnouncementsUrl.Text;
            _model.NotificationMp3Url = TextBoxNotificationUrl.Text;
            _model.PublicCalendarId = TextBoxCalendarId.Text;
            _model.EmailDomain = TextBoxEmailDomain.Text;
            _model.InfoEmailAddress = TextBoxInfoEmail.Text;
            _model.InfoMailboxDisplayName = TextBoxInfoName.Text;
            _model.SermonNotesEmailAddress = TextBoxSermonEmail.Text;
            _model.NotificationsEmailAddress = TextBoxNotificationsEmail.Text;
            _model.SmtpHost = TextBoxSmtpHost.Text;
            _model.SmtpPortText = TextBoxSmtpPort.Text;
            _model.MinistryLogoFilePath = TextBoxLogoPath.Text;
            _model.DatabaseServer = TextBoxDatabaseServer.Text;
            _model.DatabaseName = TextBoxDatabaseName.Text;
            _model.DatabaseUser = TextBoxDatabaseUser.Text;
            _model.DatabasePassword = TextBoxDatabasePassword.Text;
        }

        private void ShowCampuses()
        {
            // Rebuilt from the model so that list item i is campus i; ShowSelectedCampus, update
            // and remove all depend on this.
            ListBoxCampuses.Items.Clear();
            foreach (ChurchCampus campus in _model.Campuses)
                ListBoxCampuses.Items.Add(ChurchProfileEditorViewModel.CampusCaption(campus));
        }

        private void ShowSelectedCampus()
        {
            int index = ListBoxCampuses.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected, for example right after ShowCampuses
            // clears the list.
            if (index < 0 || index >= _model.Campuses.Count) return;
            ChurchCampus campus = _model.Campuses[index];
            TextBoxCampusName.Text = campus.Name;
            ComboBoxCampusZone.SelectedIndex = ZoneIndex(ComboBoxCampusZone, campus.TimeZoneId);
            TextBoxCampusState.Text = campus.StateProvince;
            TextBoxCampusPostal.Text = campus.PostalCode;
            TextBoxCampusCountry.Text = campus.Country;
            CheckBoxCampusPrimary.Checked = campus.IsPrimary;
        }

        /// <summary>The zone's place in the list, also when it was saved under its Windows or IANA
        /// name and this machine lists the other.</summary>
        private static int ZoneIndex(ComboBox box, string id)
        {
            int index = box.Items.IndexOf(id);
            // For example, a zone saved as "Eastern Standard Time" on a machine that lists
            // "America/New_York" is found by this conversion; the next line handles the reverse
            // case.
            if (index < 0 && TimeZoneInfo.TryConvertWindowsIdToIanaId(id ?? string.Empty, out string iana)) index = box.Items.IndexOf(iana);
            if (index < 0 && TimeZoneInfo.TryConvertIanaIdToWindowsId(id ?? string.Empty, out string windows)) index = box.Items.IndexOf(windows);
            return index;
        }

        private ChurchCampus CampusFromBoxes()
        {
            return new ChurchCampus
            {
                Name = TextBoxCampusName.Text.Trim(),
                TimeZoneId = ComboBoxCampusZone.SelectedItem as string ?? string.Empty,
                StateProvince = TextBoxCampusState.Text.Trim(),
                PostalCode = TextBoxCampusPostal.Text.Trim(),
                Country = TextBoxCampusCountry.Text.Trim(),
                IsPrimary = CheckBoxCampusPrimary.Checked
            };
        }

        private void ButtonUpdateCampus_Click(object sender, EventArgs e)
        {
            int index = ListBoxCampuses.SelectedIndex;
            // With no selection the index is -1; a false result leaves the list and boxes
            // untouched.
            if (!_model.TryUpdateCampus(index, CampusFromBoxes()))
            {
                LabelStatus.Text = "Select a campus first.";
                return;
            }
            ShowCampuses();
            // Rebuilding the list cleared the selection, so it is restored here, which also
            // refills the boxes through ShowSelectedCampus.
            ListBoxCampuses.SelectedIndex = index;
        }

        private void ButtonRemoveCampus_Click(object sender, EventArgs e)
        {
            // An empty string means the campus was removed; any other text is the reason it was
            // not. Either way it replaces the status line, so success clears an old message.
            string problem = _model.RemoveCampus(ListBoxCampuses.SelectedIndex);
            LabelStatus.Text = problem;
            if (problem.Length == 0) ShowCampuses();
        }

        private void ButtonBrowseLogo_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Images (*.png;*.jpg;*.jpeg;*.bmp;*.gif)|*.png;*.jpg;*.jpeg;*.bmp;*.gif|All Files (*.*)|*.*";
                if (OwnedDialog.ShowFileDialog(this, dialog) == DialogResult.OK)
                    TextBoxLogoPath.Text = dialog.FileName;
            }
        }

        /// <summary>Another church in the list loads that profile; unsaved edits are asked about first.</summary>
        private void ComboBoxChurch_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores the change events raised while ShowChurchList refills the combo.
            if (_showing) return;
            int index = ComboBoxChurch.SelectedIndex;
            if (index < 0 || index >= _model.Churches.Count) return;
            int tenantId = _model.Churches[index].Id;
            // Choosing the church already being edited does nothing, so edits are not reloaded.
            if (tenantId == _model.SelectedTenantId) return;
            if (!MayLeaveEdits())
            {
                // Refilling the list reselects the church still being edited, and _showing keeps
                // that reselection from re-entering this handler.
                ShowChurchList();
                return;
            }
            _model.Load(tenantId);
            ShowModel();
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            ReadModel();
            // ReadModel ran first, so Save works on exactly what the boxes hold.
            ChurchProfileSaveResult result = _model.Save();
            if (result.Succeeded)
            {
                // After a successful save the captions are refreshed and ShowModel takes a new
                // snapshot, so the saved profile counts as unchanged.
                ShowChurchList();
                ShowModel();
            }
            // Set after ShowModel, which would otherwise overwrite the status with the model's own
            // StatusMessage.
            LabelStatus.Text = result.Message;
            OwnedDialog.ShowMessage(this, result.Message, Text, MessageBoxButtons.OK,
                result.Succeeded ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        private void FormChurchProfileEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Declining to drop the changes cancels the close.
            if (!MayLeaveEdits()) e.Cancel = true;
        }

        /// <summary>True when nothing was changed since the profile was shown, or the person agrees to drop the changes.</summary>
        private bool MayLeaveEdits()
        {
            // The boxes are copied into the model before comparing, so the model keeps those edits
            // even when the person chooses to stay.
            ReadModel();
            if (_model.CaptureState() == _savedState) return true;
            return OwnedDialog.ShowMessage(this, "Leave this church without saving your changes?", Text,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
