/*
 * Shows a modal editor for one group's class page, keyed by a group type and id that stay fixed
 * for the form's life and go to every database call. The constructor only builds controls and
 * wires buttons. The Load event then pulls the stored record, its photo list and its edit history
 * into them. Save writes all toggles and both texts back in one record, while photo upload, photo
 * removal and undo each write to the database at once and then refill the affected list. Each
 * write also passes the signed-in person's id and username, or zero and an empty name when nobody
 * is signed in.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// One "class page" per group: what to study, what the kids do, pictures, and which parts a
    /// visitor is allowed to see. Text edits are kept in a history and can be undone.
    /// </summary>
    public sealed class FormGroupPage : Form
    {
        // --------------------------------------------------------------- construction

        /// <summary>Opens the page for a group the caller has already checked is one of the classes.</summary>
        public static void Open(Form owner, string groupType, int groupId, string className)
        {
            // Returns without showing anything when GroupPageKinds does not enable this group type
            // or the id is zero or negative, so callers get no error in either case.
            if (!GroupPageKinds.Enabled(groupType) || groupId <= 0) return;
            // The using block disposes the form once the modal dialog returns, whichever button
            // closed it.
            using (var form = new FormGroupPage(groupType, groupId, className))
                OwnedDialog.ShowDialogInFront(owner, form);
        }

        /// <summary>
        /// These two values form the key for every load, save, photo and history call; they are set
        /// once in the constructor and never change.
        /// </summary>
        private readonly string _groupType;
        private readonly int _groupId;

        /// <summary>
        /// Each toggle maps one-to-one to a Show flag on GroupPageRecord, read in LoadRecord and
        /// written in SavePage.
        /// </summary>
        private readonly RockToggle _showMap, _showTime, _showAges, _showTeacher, _showStudy, _showActivities, _showPhotos, _showPrayer;
        private readonly TextBox _study, _activities, _caption;
        private readonly ListBox _photos, _history;
        private readonly RockPillButton _upload, _remove, _save, _printCard, _undo, _close;

        private FormGroupPage(string groupType, int groupId, string className)
        {
            _groupType = groupType;
            _groupId = groupId;

            // The title is the localized page name, a dash and the class name; a null class name
            // leaves just the name and the dash. PrintCard reuses this text as a fallback card
            // name.
            Text = Strings.Get("ClassPage_Form_Text") + " — " + (className ?? string.Empty);
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = true;
            ClientSize = new Size(880, 720);
            AutoScroll = true;
            Font = new Font("Segoe UI", 11F);

            // All toggles start checked, but LoadRecord overwrites each from the stored record
            // when the form loads. They sit in two columns at x 16 and 440, with rows 40 pixels
            // apart.
            _showMap = new RockToggle { Name = "ToggleClassPageMap", Text = Strings.Get("ClassPage_ShowMap"), Location = new Point(16, 16), Size = new Size(400, 32), AutoSize = false, Checked = true };
            LorleVelToolTips.Set(_showMap, "ClassPage_ShowMap_ToolTip");
            _showTime = new RockToggle { Name = "ToggleClassPageTime", Text = Strings.Get("ClassPage_ShowTime"), Location = new Point(440, 16), Size = new Size(400, 32), AutoSize = false, Checked = true };
            LorleVelToolTips.Set(_showTime, "ClassPage_ShowTime_ToolTip");
            _showAges = new RockToggle { Name = "ToggleClassPageAges", Text = Strings.Get("ClassPage_ShowAges"), Location = new Point(16, 56), Size = new Size(400, 32), AutoSize = false, Checked = true };
            LorleVelToolTips.Set(_showAges, "ClassPage_ShowAges_ToolTip");
            _showTeacher = new RockToggle { Name = "ToggleClassPageTeacher", Text = Strings.Get("ClassPage_ShowTeacher"), Location = new Point(440, 56), Size = new Size(400, 32), AutoSize = false, Checked = true };
            LorleVelToolTips.Set(_showTeacher, "ClassPage_ShowTeacher_ToolTip");
            _showStudy = new RockToggle { Name = "ToggleClassPageStudy", Text = Strings.Get("ClassPage_ShowStudy"), Location = new Point(16, 96), Size = new Size(400, 32), AutoSize = false, Checked = true };
            LorleVelToolTips.Set(_showStudy, "ClassPage_ShowStudy_ToolTip");
            _showActivities = new RockToggle { Name = "ToggleClassPageActivities", Text = Strings.Get("ClassPage_ShowActivities"), Location = new Point(440, 96), Size = new Size(400, 32), AutoSize = false, Checked = true };
            LorleVelToolTips.Set(_showActivities, "ClassPage_ShowActivities_ToolTip");
            _showPhotos = new RockToggle { Name = "ToggleClassPagePhotos", Text = Strings.Get("ClassPage_ShowPhotos"), Location = new Point(16, 136), Size = new Size(400, 32), AutoSize = false, Checked = true };
            LorleVelToolTips.Set(_showPhotos, "ClassPage_ShowPhotos_ToolTip");
            _showPrayer = new RockToggle { Name = "ToggleClassPagePrayer", Text = Strings.Get("ClassPage_ShowPrayer"), Location = new Point(440, 136), Size = new Size(400, 32), AutoSize = false, Checked = true };
            LorleVelToolTips.Set(_showPrayer, "ClassPage_ShowPrayer_ToolTip");

            // The two multiline boxes hold the free texts that SavePage stores and that Undo can
            // roll back.
            _study = new TextBox { Name = "TextClassPageStudy", Location = new Point(16, 184), Size = new Size(824, 80), Multiline = true, ScrollBars = ScrollBars.Vertical };
            LorleVelToolTips.Set(_study, "ClassPage_Study_ToolTip");
            _activities = new TextBox { Name = "TextClassPageActivities", Location = new Point(16, 276), Size = new Size(824, 80), Multiline = true, ScrollBars = ScrollBars.Vertical };
            LorleVelToolTips.Set(_activities, "ClassPage_Activities_ToolTip");

            _photos = new ListBox
            {
                Name = "ListClassPagePhotos",
                Location = new Point(16, 372),
                Size = new Size(520, 110)
            };
            LorleVelToolTips.Set(_photos, "ClassPage_Photos_ToolTip");

            // The caption is read only when a photo is uploaded and is not cleared afterwards, so
            // the same text goes with the next upload unless it is changed.
            _caption = new TextBox
            {
                Name = "TextClassPageCaption",
                Location = new Point(548, 372),
                Size = new Size(292, 32)
            };
            LorleVelToolTips.Set(_caption, "ClassPage_Caption_ToolTip");

            _upload = new RockPillButton
            {
                Name = "ButtonClassPageUpload",
                Text = Strings.Get("ClassPage_Upload"),
                Location = new Point(548, 416),
                Size = new Size(140, 40),
                CenterText = true,
                ForeColor = Color.White
            };
            // SetChromeFace gives the upload button the purple declared at the bottom of the
            // class; the save button gets the green one the same way.
            _upload.SetChromeFace(UploadPurple);
            LorleVelToolTips.Set(_upload, "ClassPage_Upload_ToolTip");
            _upload.Click += (_, __) => UploadPhoto();

            _remove = new RockPillButton
            {
                Name = "ButtonClassPageRemove",
                Text = Strings.Get("ClassPage_Remove"),
                Location = new Point(700, 416),
                Size = new Size(140, 40),
                CenterText = true,
                IsDanger = true
            };
            LorleVelToolTips.Set(_remove, "ClassPage_Remove_ToolTip");
            _remove.Click += (_, __) => RemovePhoto();

            _history = new ListBox
            {
                Name = "ListClassPageHistory",
                Location = new Point(16, 496),
                Size = new Size(824, 100)
            };
            LorleVelToolTips.Set(_history, "ClassPage_History_ToolTip");

            _undo = new RockPillButton
            {
                Name = "ButtonClassPageUndo",
                Text = Strings.Get("ClassPage_Undo"),
                Location = new Point(16, 612),
                Size = new Size(140, 44),
                CenterText = true,
                IsPrimary = true
            };
            LorleVelToolTips.Set(_undo, "ClassPage_Undo_ToolTip");
            _undo.Click += (_, __) => Undo();

            _printCard = new RockPillButton
            {
                Name = "ButtonClassPageCard",
                Text = Strings.Get("ClassPage_PrintCard"),
                Location = new Point(168, 612),
                Size = new Size(220, 44),
                CenterText = true,
                IsPrimary = true
            };
            LorleVelToolTips.Set(_printCard, "ClassPage_PrintCard_ToolTip");
            _printCard.Click += (_, __) => PrintCard();

            _save = new RockPillButton
            {
                Name = "ButtonClassPageSave",
                Text = Strings.Get("ClassPage_Save"),
                Location = new Point(560, 612),
                Size = new Size(140, 44),
                CenterText = true,
                ForeColor = Color.White
            };
            _save.SetChromeFace(SaveGreen);
            LorleVelToolTips.Set(_save, "ClassPage_Save_ToolTip");
            _save.Click += (_, __) => SavePage();

            _close = new RockPillButton
            {
                Name = "ButtonClassPageClose",
                Text = Strings.Get("ClassPage_Close"),
                Location = new Point(712, 612),
                Size = new Size(128, 44),
                CenterText = true,
                IsLight = true
            };
            LorleVelToolTips.Set(_close, "ClassPage_Close_ToolTip");
            _close.Click += (_, __) => Close();

            Controls.AddRange(new Control[]
            {
                _showMap, _showTime, _showAges, _showTeacher, _showStudy, _showActivities, _showPhotos, _showPrayer,
                _study, _activities, _photos, _caption, _upload, _remove, _history, _undo, _printCard, _save, _close
            });
            // Enter triggers Save and Escape triggers Close through the form's accept and cancel
            // buttons.
            AcceptButton = _save;
            CancelButton = _close;

            // Filling the controls waits for Load, so the database is read only when the dialog is
            // actually shown.
            Load += (_, __) => LoadRecord();
        }

        // --------------------------------------------------------------- load / save

        private void LoadRecord()
        {
            // LoadRecord is also the refresh path after a successful undo, so it resets every
            // control from the database, both lists included.
            var record = PrineZoDatabase.Instance.LoadGroupPage(_groupType, _groupId);
            _showMap.Checked = record.ShowMap;
            _showTime.Checked = record.ShowTime;
            _showAges.Checked = record.ShowAges;
            _showTeacher.Checked = record.ShowTeacher;
            _showStudy.Checked = record.ShowStudy;
            _showActivities.Checked = record.ShowActivities;
            _showPhotos.Checked = record.ShowPhotos;
            _showPrayer.Checked = record.ShowPrayer;
            _study.Text = record.StudyText;
            _activities.Text = record.ActivitiesText;
            FillPhotos();
            FillHistory();
        }

        private void SavePage()
        {
            // A complete record is built from the current control state, so a save always writes
            // all eight flags and both texts together, changed or not.
            var record = new GroupPageRecord
            {
                GroupType = _groupType,
                GroupId = _groupId,
                ShowMap = _showMap.Checked,
                ShowTime = _showTime.Checked,
                ShowAges = _showAges.Checked,
                ShowTeacher = _showTeacher.Checked,
                ShowStudy = _showStudy.Checked,
                ShowActivities = _showActivities.Checked,
                ShowPhotos = _showPhotos.Checked,
                ShowPrayer = _showPrayer.Checked,
                StudyText = _study.Text,
                ActivitiesText = _activities.Text
            };
            var who = Person();
            PrineZoDatabase.Instance.SaveGroupPage(record, who.Item1, who.Item2);
            // Only the history list is refilled, so any edit entries the save records appear at
            // once; photos are not part of the record.
            FillHistory();
            OwnedDialog.ShowMessage(this, Strings.Get("ClassPage_Saved"), Text);
        }

        private async void UploadPhoto()
        {
            // Nothing is stored when the picker returns null, and GIFs are not allowed.
            var choice = await MediaLibraryPicture.ChooseAsync(this, null, false, true, allowGif: false);
            if (choice == null) return;

            // The stored name is built from the group id and the current UTC tick count. For
            // example, group 42 gives "class-42-" followed by the ticks, so repeated uploads for
            // one group normally get different names. An empty result is treated as a failed
            // store.
            string name = ConnectCardDesign.StorePhoto(
                "class-" + _groupId.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + "-" + DateTime.UtcNow.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture), choice.Path);
            if (name.Length == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("CardDesign_PhotoFailed"), Text);
                return;
            }

            byte[] content;
            // The returned name is read back as a file path. A read exception becomes an empty
            // array, so it falls into the size check below.
            try { content = System.IO.File.ReadAllBytes(name); }
            catch (Exception) { content = Array.Empty<byte>(); }
            // Accepted content runs from 1 byte up to 8 * 1024 * 1024 = 8,388,608 bytes. An empty
            // or larger file gets the size message, and nothing is added to the database.
            if (content.Length == 0 || content.Length > 8 * 1024 * 1024)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("ClassPage_PhotoBig"), Text);
                return;
            }

            var who = Person();
            // The bytes themselves, not the path, go to the database along with the caption; a
            // returned id of zero or below is taken as failure.
            int photoId = PrineZoDatabase.Instance.AddGroupPagePhoto(_groupType, _groupId, content, _caption.Text, who.Item1, who.Item2);
            if (photoId <= 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("CardDesign_PhotoFailed"), Text);
                return;
            }
            FillPhotos();

            // The resolution check runs only after the photo is saved, so a low value warns but
            // does not block. For example, 150 dpi warns, while 300 dpi, or any value of 0 or
            // below, shows nothing.
            double dpi = ConnectCardDesign.FilePrintDpi(name);
            if (dpi > 0 && dpi < 200)
                OwnedDialog.ShowMessage(this, Strings.Get("CardDesign_DpiWarning"), Text);
        }

        private void RemovePhoto()
        {
            // With no selection, or a row without a positive id, nothing is removed. The group
            // type and id are sent along with the photo id.
            var photo = _photos.SelectedItem as GroupPagePhotoRow;
            if (photo == null || photo.PhotoId <= 0) return;
            var who = Person();
            PrineZoDatabase.Instance.RemoveGroupPagePhoto(photo.PhotoId, _groupType, _groupId, who.Item1, who.Item2);
            FillPhotos();
        }

        private void Undo()
        {
            var row = _history.SelectedItem as GroupPageEditRow;
            if (row == null) return;
            // Only edits to the two text fields can be undone; selecting any other history row
            // does nothing and shows no message.
            if (row.FieldName != "study_text" && row.FieldName != "activities_text") return;
            var who = Person();
            // The form reloads only when the database reports success, and that reload also
            // refreshes the history list.
            if (PrineZoDatabase.Instance.UndoGroupPageEdit(row.EditId, _groupType, _groupId, who.Item1, who.Item2))
                LoadRecord();
        }

        // --------------------------------------------------------------- the card

        /// <summary>
        /// Prints the class card with its meeting line, age line and the link to the group's page.
        /// </summary>
        private void PrintCard()
        {
            // ClassLocationMaps.Load may return null, and then every value falls back: the name to
            // this form's title, the meeting and age lines to empty, and the link to
            // ClassLocationMaps.PhoneUrl for the group id. The same link fallback applies when a
            // loaded sheet has no PhoneUrl, and an empty class name also falls back to the title.
            var sheet = ClassLocationMaps.Load(_groupId);
            string name = sheet?.ClassName ?? string.Empty;
            if (name.Length == 0) name = Text;
            GroupPageCard.Print(this, name,
                sheet?.MeetingLine ?? string.Empty,
                sheet?.AgeLine ?? string.Empty,
                sheet?.PhoneUrl ?? ClassLocationMaps.PhoneUrl(_groupId));
        }

        private void FillPhotos()
        {
            // Both fill methods clear the list and re-add every row from the database, so the list
            // mirrors stored state and any current selection is lost.
            _photos.Items.Clear();
            foreach (var row in PrineZoDatabase.Instance.ListGroupPagePhotos(_groupType, _groupId))
                _photos.Items.Add(row);
        }

        private void FillHistory()
        {
            _history.Items.Clear();
            foreach (var row in PrineZoDatabase.Instance.ListGroupPageEdits(_groupType, _groupId))
                _history.Items.Add(row);
        }

        /// <summary>
        /// Callers read the result as Item1 and Item2, the person id and the username. With no
        /// current user they get 0 and an empty string, and a null username also becomes empty.
        /// </summary>
        private static (int personId, string username) Person()
        {
            CurrentUser user = UserContext.Current;
            return user == null ? (0, string.Empty) : (user.PersonId, user.Username ?? string.Empty);
        }

        // --------------------------------------------------------------- controls

        private static readonly Color SaveGreen = Color.FromArgb(21, 128, 61);
        /// <summary>
        /// UploadPurple and SaveGreen are the face colours given to the upload and save buttons in
        /// the constructor.
        /// </summary>
        private static readonly Color UploadPurple = Color.FromArgb(109, 40, 217);
    }
}
