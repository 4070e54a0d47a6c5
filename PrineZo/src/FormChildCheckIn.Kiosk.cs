/*
 * Builds and runs a full-screen child check-in kiosk panel laid over the form body, with a search
 * box, result list, photo, alert and class notes, pickup cards, action buttons and a phone
 * check-in sheet holding a QR picture. InstallLeanCheckIn creates every control once and wires
 * each button to a handler. Searching fills the list, and a change of selection runs
 * ShowKioskChild, which reloads the child and sets _kioskSelected and the shared _editingChildId,
 * _statusChildId and _checkedInOnScreen fields. The check-in, check-out, print and record handlers
 * read those fields, and any handler that changes the child rebuilds _kioskSelected from the
 * changed copy. Phone check-in is handed to a PhoneCheckInScreen, and all status text goes through
 * ShowKioskNote.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using PrineZo.Properties;
using PrineZo.UI;

namespace PrineZo {
    public partial class FormChildCheckIn : Form {
        /// <summary>
        /// Every kiosk field stays null until this runs, which is why the handlers below null-check
        /// them. The Load and FormClosed handlers are also registered here, so this has to run
        /// before the form loads.
        /// </summary>
        private void InstallLeanCheckIn() {
            _buttonLinkPerson.Visible = false;
            _buttonUnmatchedChildren.Visible = false;
            GroupBoxChildGender.Visible = false;

            // The children are placed at fixed rectangles from ChildKioskLayout, so AutoScroll
            // lets a smaller window scroll to reach them.
            _kiosk = new Panel { Name = "_kiosk", Dock = DockStyle.Fill, AutoScroll = true, BackColor = RockTheme.Page };
            _kioskSearch = Box("_kioskSearch", ChildKioskLayout.Search);
            // Enter runs the same search as the Find button, and SuppressKeyPress keeps the key
            // from also reaching the text box.
            _kioskSearch.KeyDown += (_, e) => { if (e.KeyCode == Keys.Enter) { FindKioskChildren(); e.SuppressKeyPress = true; } };
            _kiosk.Controls.Add(_kioskSearch);
            TextBoxMic.AddSearchWhenShown(this, Strings.CheckIn_Find, _kioskSearch, () => { FindKioskChildren(); VoiceSelect.OfferList(this, Strings.CheckIn_Find, _kioskList!); });
            _kiosk.Controls.Add(Pill("_kioskFind", Strings.CheckIn_Find, ChildKioskLayout.Find, FindKioskChildren));

            // The My Info and giving buttons exist only when the KioskMode setting is on. Each
            // dialog is disposed by its using declaration once OwnedDialog.Show returns.
            if (PrineZo.Properties.Settings.Default.KioskMode) {
                _kiosk.Controls.Add(Pill("_kioskMyInfo", Strings.Get("Newsletter_KioskMyInfo"), ChildKioskLayout.MyInfo,
                    () => { using var dialog = new FormKioskMyInfo(false); OwnedDialog.Show(this, dialog); }));
                _kiosk.Controls.Add(Pill("_kioskGiving", Strings.Get("MemberGiving_KioskButton"), ChildKioskLayout.GivingHistory,
                    () => { using var dialog = new FormMemberGivingHistory(false); OwnedDialog.Show(this, dialog); }));
            }

            // With IntegralHeight off, the list fills the exact body rectangle that BoxHost gives
            // it instead of snapping to whole rows.
            _kioskList = new ListBox { Name = "_kioskList", Font = new Font("Segoe UI", 16F), IntegralHeight = false };
            LorleVelToolTips.Set(_kioskList, "ChildCheckIn__kioskList_ToolTip", false);
            // Every change of selection goes through ShowKioskChild, including the automatic
            // selection that FindKioskChildren makes when there is a single match.
            _kioskList.SelectedIndexChanged += (_, _) => ShowKioskChild();
            _kioskListEmpty = EmptyNote("_kioskListEmpty", Strings.Get("CheckIn_BoxChildrenEmpty"));
            _kiosk.Controls.Add(BoxHost("_kioskListHost", ChildKioskLayout.List, Strings.Get("CheckIn_BoxChildren"), _kioskList, _kioskListEmpty));

            _kioskPhoto = new PictureBox { Name = "_kioskPhoto", SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            LorleVelToolTips.Set(_kioskPhoto, "ChildCheckIn__kioskPhoto_ToolTip", false);
            _kioskPhotoEmpty = EmptyNote("_kioskPhotoEmpty", Strings.Get("CheckIn_BoxPhotoEmpty"));
            _kiosk.Controls.Add(BoxHost("_kioskPhotoHost", ChildKioskLayout.Photo, Strings.Get("CheckIn_BoxPhoto"), _kioskPhoto, _kioskPhotoEmpty));

            _kioskAlert = NoteLabel("_kioskAlert", ChildKioskLayout.Alert, RockTheme.Danger);
            _kioskClass = NoteLabel("_kioskClass", ChildKioskLayout.ClassRoom, RockTheme.Label);
            _kioskPrintMap = Pill("_kioskPrintMap", Strings.Get("ClassMap_CheckInPrint"), ChildKioskLayout.PrintClassMap, KioskPrintClassMap);
            // The class-map button stays hidden until ShowKioskChild shows a child whose
            // SundaySchoolClassId is above zero.
            _kioskPrintMap.Visible = false;
            _kioskPrintMap.IsPrimary = false;
            _kioskPrintMap.IsLight = true;
            _kioskPrintMap.ForeColor = RockTheme.Header;
            _kiosk.Controls.Add(_kioskAlert);
            _kiosk.Controls.Add(_kioskClass);
            _kiosk.Controls.Add(_kioskPrintMap);
            _kioskVisual = KioskLabelText.Also(NoteLabel("_kioskVisual", ChildKioskLayout.VisualNote, RockTheme.Label), Strings.CheckIn_VisualOnly);
            _kiosk.Controls.Add(_kioskVisual);

            _kioskPickups = new FlowLayoutPanel { Name = "_kioskPickups", AutoScroll = true, BackColor = Color.White, WrapContents = true };
            LorleVelToolTips.Set(_kioskPickups, "ChildCheckIn__kioskPickups_ToolTip", false);
            _kioskPickupsEmpty = EmptyNote("_kioskPickupsEmpty", Strings.Get("CheckIn_BoxPickupsEmpty"));
            _kiosk.Controls.Add(BoxHost("_kioskPickupsHost", ChildKioskLayout.Pickups, Strings.Get("CheckIn_BoxPickups"), _kioskPickups, _kioskPickupsEmpty));

            // The QR picture starts hidden on the main panel, and ShowPhoneSheet moves it onto the
            // phone sheet.
            _kioskQr = new PictureBox { Name = "_kioskQr", Bounds = ChildKioskLayout.Qr, SizeMode = PictureBoxSizeMode.Zoom, Visible = false };
            _kiosk!.Controls.Add(_kioskQr);
            // HidePhoneSheet restores this same literal rectangle, so the two places must be kept
            // equal.
            _kioskPhoneCaption = NoteLabel("_kioskPhoneCaption", new Rectangle(1276, 262, 200, 80), RockTheme.Label);
            _kioskPhoneCaption.Visible = false;
            _kiosk.Controls.Add(_kioskPhoneCaption);

            _kioskPhoneSheet = new Panel { Name = "_kioskPhoneSheet", Bounds = new Rectangle(300, 68, 560, 560), Visible = false, BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            var phoneDone = new RockPillButton { Name = "_kioskPhoneClose", Text = Strings.CheckIn_Cancel, Bounds = new Rectangle(400, 508, 136, 40), CenterText = true, IsDanger = true, Font = new Font("Segoe UI Semibold", 11F) };
            LorleVelToolTips.Set(phoneDone, "ChildCheckIn__kioskPhoneClose_ToolTip", false);
            // The cancel button only dismisses the phone screen. The sheet itself is hidden by the
            // QrHidden handler that AttachPhoneScreen sets up.
            phoneDone.Click += (_, _) => _phoneScreen?.Dismiss();
            _kioskPhoneSheet.Controls.Add(phoneDone);
            _kiosk.Controls.Add(_kioskPhoneSheet);
            // This must come after _kioskQr and _kioskPhoneCaption exist. Otherwise
            // AttachPhoneScreen returns without creating _phoneScreen, and KioskPhoneCheckIn then
            // does nothing.
            AttachPhoneScreen();

            var phoneButton = new RockPillButton { Name = "_kioskPhone", Text = Strings.Get("CheckIn_WithPhone"), Bounds = ChildKioskLayout.PhoneButton, CenterText = true, IsPrimary = true, Font = new Font("Segoe UI Semibold", 12F) };
            LorleVelToolTips.Set(phoneButton, "ChildCheckIn__kioskPhone_ToolTip", false);
            phoneButton.Click += (_, _) => KioskPhoneCheckIn();
            _kiosk.Controls.Add(phoneButton);

            _kiosk.Controls.Add(Pill("_kioskIn", Strings.CheckIn_CheckIn, ChildKioskLayout.CheckIn, KioskCheckIn));
            _kiosk.Controls.Add(Pill("_kioskOut", Strings.CheckIn_CheckOut, ChildKioskLayout.CheckOut, KioskCheckOut));
            _kiosk.Controls.Add(Pill("_kioskPrint", Strings.CheckIn_PrintTag, ChildKioskLayout.PrintLabel, KioskPrintTag));
            _kiosk.Controls.Add(Pill("_kioskCard", Strings.CheckIn_NewCard, ChildKioskLayout.NewCard, KioskPrintNewCard));
            _kiosk.Controls.Add(Pill("_kioskAdd", Strings.CheckIn_AddChild, ChildKioskLayout.AddChild, () => OpenChildRecord(false)));
            _kiosk.Controls.Add(Pill("_kioskEdit", Strings.CheckIn_EditChild, ChildKioskLayout.EditChild, () => OpenChildRecord(true)));
            _kiosk.Controls.Add(Pill("_kioskFirst", Strings.CheckIn_FirstTime, ChildKioskLayout.FirstTime, KioskFirstTime));
            _kiosk.Controls.Add(Pill("_kioskKeys", Strings.Visitor_ButtonVirtualKeyboard_Text, ChildKioskLayout.Keyboard, () => ButtonVirtualKeyboard_Click(this, EventArgs.Empty)));
            _kioskNote = NoteLabel("_kioskNote", new Rectangle(16, 616, 900, 36), RockTheme.Danger);
            _kiosk.Controls.Add(_kioskNote);
            // When the website-new control exists, it is moved onto the kiosk panel and brought to
            // the front so the kiosk's other controls do not cover it.
            if (_clearWebsiteNew is not null) {
                _kiosk.Controls.Add(_clearWebsiteNew);
                _clearWebsiteNew.Bounds = new Rectangle(928, 612, 340, 44);
                _clearWebsiteNew.BringToFront();
            }
            PanelBody.Controls.Add(_kiosk);
            // Bringing the panel to the front makes it cover the other PanelBody controls, whose
            // buttons were partly hidden above.
            _kiosk.BringToFront();
            // The check-in schema and the phone tables are ensured at load, before any search or
            // check-in can touch them.
            Load += (_, _) => { PrineZoDatabase.Instance.EnsureChildCheckInSchema(); PhoneCheckInDatabase.Instance.EnsureTables(); };
            FormClosed += (_, _) => _phoneScreen?.Dispose();
        }

        /// <summary>
        /// Scans every child and, for each one that has a linked person, makes one person lookup,
        /// possibly one family lookup and one code lookup. The cost of a search therefore grows
        /// with the number of children. A child matches on last name, phone, family or family code,
        /// or by passing its first name to LastNameMatch.
        /// </summary>
        private void FindKioskChildren() {
            if (_kioskList is null || _kioskSearch is null) return;
            _kioskList.Items.Clear();
            string query = _kioskSearch.Text.Trim();
            foreach (var child in PrineZoDatabase.Instance.ReturnAllChildren()) {
                int familyId = 0;
                string phone = string.Empty;
                // A child without a linked person keeps family ID 0, an empty phone and no code,
                // so only the name checks can match it.
                if (child.PersonId > 0) {
                    var person = PeopleDatabase.Instance.GetPersonById(child.PersonId, true);
                    familyId = person.FamilyId;
                    phone = person.CellPhone ?? string.Empty;
                    // The cell phone is preferred, and the family home phone is used only when the
                    // cell phone is empty and a family is known.
                    if (familyId > 0 && phone.Length == 0) phone = FamilyDatabase.Instance.GetFamilyById(familyId).HomePhone ?? string.Empty;
                }
                string code = familyId > 0 ? PrineZoDatabase.Instance.LoadFamilyCheckInCode(familyId) : string.Empty;
                if (FamilyCheckIn.Matches(query, child.ChildLastName, phone, familyId, code) || FamilyCheckIn.LastNameMatch(query, child.ChildFirstName)) {
                    _kioskList.Items.Add(new KioskChild(child, familyId));
                }
            }
            // A single match is selected at once, which runs ShowKioskChild. No match leaves the
            // list empty and shows the none note.
            if (_kioskList.Items.Count == 1) {
                _kioskList.SelectedIndex = 0;
            }
            else if (_kioskList.Items.Count == 0) {
                ShowKioskNote(Strings.CheckIn_None);
            }
            // The empty note lies over the list body, so it is shown and brought to the front only
            // when the list has no items.
            if (_kioskListEmpty is not null) { _kioskListEmpty.Visible = _kioskList.Items.Count == 0; _kioskListEmpty.BringToFront(); }
        }

        private void ShowKioskChild() {
            _kioskSelected = _kioskList?.SelectedItem as KioskChild;
            // With nothing selected, the shared IDs go back to zero and the photo, pickups,
            // nursery actions and class-map button are all cleared, so no earlier child stays on
            // screen.
            if (_kioskSelected is null) {
                _editingChildId = 0;
                _statusChildId = 0;
                _checkedInOnScreen = false;
                if (_kioskPhoto is not null) _kioskPhoto.Image = null;
                if (_kioskPhotoEmpty is not null) _kioskPhotoEmpty.Visible = true;
                // The controls are copied to a list first because disposing a child control
                // removes it from the collection being walked. Controls.Clear on its own would not
                // dispose them.
                if (_kioskPickups is not null) foreach (Control old in _kioskPickups.Controls.Cast<Control>().ToList()) old.Dispose();
                if (_kioskPickups is not null) _kioskPickups.Controls.Clear();
                if (_kioskPickupsEmpty is not null) _kioskPickupsEmpty.Visible = true;
                ShowNurseryActions(false);
                if (_kioskPrintMap is not null) _kioskPrintMap.Visible = false;
                return;
            }
            // The list item's copy is replaced with a fresh load by ID. The FamilyId found during
            // the search is kept, so re-selecting a child always shows its saved state.
            var child = PrineZoDatabase.Instance.ReturnChildById(_kioskSelected.Child.ID, true);
            _kioskSelected = new KioskChild(child, _kioskSelected.FamilyId);
            if (_kioskPhoto is not null) _kioskPhoto.Image = child.Photo;
            if (_kioskPhotoEmpty is not null) { _kioskPhotoEmpty.Visible = child.Photo is null; _kioskPhotoEmpty.BringToFront(); }
            // Non-blank allergy and medical texts are joined with two spaces. For example,
            // "Peanuts" and an empty medical text give just "Peanuts".
            string alert = string.Join("  ", new[] { child.Allergies, child.Medical }.Where(text => !string.IsNullOrWhiteSpace(text)));
            if (_kioskAlert is not null) _kioskAlert.Text = alert;
            if (_kioskClass is not null) _kioskClass.Text = string.Join("  ", new[] { child.RoomName, child.RoomLocation }.Where(text => !string.IsNullOrWhiteSpace(text)));
            if (_kioskPrintMap is not null) _kioskPrintMap.Visible = child.SundaySchoolClassId > 0;
            if (_kioskPickups is not null) {
                foreach (Control old in _kioskPickups.Controls.Cast<Control>().ToList()) old.Dispose();
                _kioskPickups.Controls.Clear();
                // Each authorized pickup becomes a 160×150 card with its photo and trimmed full
                // name, and the flow panel wraps the cards into rows.
                foreach (var pickup in PrineZoDatabase.Instance.ReturnAuthorizedPickupsFromIDs(child.AuthorizedPickupIds ?? string.Empty, true)) {
                    var card = new Panel { Size = new Size(160, 150), Margin = new Padding(6) };
                    card.Controls.Add(new PictureBox { Bounds = new Rectangle(8, 4, 144, 96), SizeMode = PictureBoxSizeMode.Zoom, Image = pickup.Photo });
                    card.Controls.Add(new Label { Bounds = new Rectangle(4, 104, 152, 40), Text = (pickup.FirstName + " " + pickup.LastName).Trim(), AutoSize = false, TextAlign = ContentAlignment.TopCenter });
                    _kioskPickups.Controls.Add(card);
                }
                if (_kioskPickupsEmpty is not null) { _kioskPickupsEmpty.Visible = _kioskPickups.Controls.Count == 0; _kioskPickupsEmpty.BringToFront(); }
            }
            // Both shared IDs and the checked-in flag follow the shown child. Nursery actions are
            // turned on only for a child with a positive ID.
            _editingChildId = child.ID;
            _statusChildId = child.ID;
            _checkedInOnScreen = IsCheckedInToday(child);
            ShowNurseryActions(child.ID > 0);
            ShowKioskNote(string.Empty);
        }

        /// <summary>
        /// A matching number is generated only when the child has none, so checking in again keeps
        /// the number it already has. The note shows that number, for example the checked-in text
        /// followed by 42.
        /// </summary>
        private void KioskCheckIn() {
            if (_kioskSelected is null) { ShowKioskNote(Strings.CheckIn_PickChild); return; }
            var child = _kioskSelected.Child;
            if (child.MatchingNumber <= 0) child.MatchingNumber = GenerateMatchingNumber(child.ID);
            child.CheckedIn = true;
            child.CheckedOut = false;
            child.DateCheckedIn = DateTime.Now;
            PrineZoDatabase.Instance.CheckInChild(child);
            // Child is a struct: the changed copy is put back so a tag printed next carries this number.
            _kioskSelected = new KioskChild(child, _kioskSelected.FamilyId);
            _editingChildId = child.ID;
            _statusChildId = child.ID;
            _checkedInOnScreen = true;
            ShowNurseryActions(child.ID > 0);
            ShowKioskNote(Strings.CheckIn_CheckedIn + " " + child.MatchingNumber);
        }

        /// <summary>
        /// After saving and recording history, the copy's matching number is set to zero. The next
        /// check-in or tag print then generates a new number.
        /// </summary>
        private void KioskCheckOut() {
            if (_kioskSelected is null) { ShowKioskNote(Strings.CheckIn_PickChild); return; }
            var child = _kioskSelected.Child;
            child.CheckedOut = true;
            child.CheckedIn = false;
            child.DateCheckedOut = DateTime.Now;
            PrineZoDatabase.Instance.CheckOutChild(child);
            RecordCheckOutHistory(child.PersonId);
            child.MatchingNumber = 0;
            _kioskSelected = new KioskChild(child, _kioskSelected.FamilyId);
            _checkedInOnScreen = false;
            ShowKioskNote(Strings.CheckIn_CheckedOut);
        }

        /// <summary>
        /// A child with no number gets one here, saved through CheckInChild, so the tag and the
        /// pickup label carry the same code.
        /// </summary>
        private void KioskPrintTag() {
            if (_kioskSelected is null) { ShowKioskNote(Strings.CheckIn_PickChild); return; }
            var child = _kioskSelected.Child;
            if (child.MatchingNumber <= 0) {
                child.MatchingNumber = GenerateMatchingNumber(child.ID);
                PrineZoDatabase.Instance.CheckInChild(child);
                _kioskSelected = new KioskChild(child, _kioskSelected.FamilyId);
            }
            var pickups = PrineZoDatabase.Instance.ReturnAuthorizedPickupsFromIDs(child.AuthorizedPickupIds ?? string.Empty, true);
            // At least one pickup is needed. Both labels use only the first pickup returned.
            if (pickups.Count == 0) { ShowKioskNote(Strings.CheckIn_NeedPickup); return; }
            string code = child.MatchingNumber.ToString();
            FormLabelPrinter.Instance.PrintChildLabel(child, pickups[0], code);
            FormLabelPrinter.Instance.PrintAuthorizedPickupLabel(child, pickups[0], code);
            ShowKioskNote(Strings.CheckIn_Printed + " " + code);
        }

        /// <summary>
        /// Does nothing, and shows no note, when no child is selected or the child has no class.
        /// </summary>
        private void KioskPrintClassMap() {
            int classId = _kioskSelected?.Child.SundaySchoolClassId ?? 0;
            if (classId <= 0) return;
            ClassLocationMapActions.Print(this, classId);
        }

        /// <summary>
        /// The new code is derived from the family's current code. If the save fails, nothing is
        /// printed and the need-family note appears.
        /// </summary>
        private void KioskPrintNewCard() {
            int familyId = _kioskSelected?.FamilyId ?? 0;
            if (familyId <= 0) { ShowKioskNote(Strings.CheckIn_NeedFamily); return; }
            string oldCode = PrineZoDatabase.Instance.LoadFamilyCheckInCode(familyId);
            string newCode = FamilyCheckIn.Reissue(oldCode);
            if (!PrineZoDatabase.Instance.SaveFamilyCheckInCode(familyId, newCode)) { ShowKioskNote(Strings.CheckIn_NeedFamily); return; }
            string name = FamilyDatabase.Instance.GetFamilyById(familyId).FamilyName ?? string.Empty;
            string payload = FamilyCheckIn.Payload(familyId, newCode);
            FormLabelPrinter.Instance.PrintFamilyCard(name, payload);
            // The card picture is saved after printing. A failure there is logged inside
            // SaveFamilyCardPicture and does not stop the printed note.
            SaveFamilyCardPicture(familyId, payload);
            ShowKioskNote(Strings.CheckIn_CardPrinted);
        }

        private void KioskFirstTime() => OwnedDialog.Show(this, FormVisitor.Instance);

        /// <summary>
        /// Editing passes the selected person and child IDs. Adding passes zero for both but still
        /// passes the selected family ID.
        /// </summary>
        private void OpenChildRecord(bool edit) {
            int personId = edit ? _kioskSelected?.Child.PersonId ?? 0 : 0;
            int childId = edit ? _kioskSelected?.Child.ID ?? 0 : 0;
            int familyId = _kioskSelected?.FamilyId ?? 0;
            using var dialog = new FormChildRecord(personId, familyId, childId);
            var result = OwnedDialog.Show(this, dialog);
            // After a delete the selection is dropped and the search runs again, so the removed
            // child no longer appears in the list.
            if (dialog.Deleted) {
                _kioskSelected = null;
                FindKioskChildren();
                return;
            }
            if (result != DialogResult.OK || dialog.SavedChildId <= 0) return;
            // After a save, the search text is set to the saved child's last name, so the search
            // that follows brings that child up.
            if (_kioskSearch is not null) {
                var saved = PrineZoDatabase.Instance.ReturnChildById(dialog.SavedChildId, false);
                _kioskSearch.Text = saved.ChildLastName ?? string.Empty;
            }
            FindKioskChildren();
        }

        /// <summary>
        /// After the settings dialog closes, the old phone screen is disposed and a new one is
        /// attached in its place.
        /// </summary>
        private void OpenPhoneCheckInSettings() {
            using var settings = new FormPhoneCheckInSettings(false);
            OwnedDialog.Show(this, settings);
            _phoneScreen?.Dispose();
            AttachPhoneScreen();
        }

        private void KioskPhoneCheckIn() {
            if (_kioskQr is null || _kioskPhoneCaption is null || _phoneScreen is null) return;
            // Phone check-in is offered only when PhoneCheckInRules.ShouldShow accepts both the
            // enabled flag and the online check. Otherwise only the off note is shown.
            if (!PhoneCheckInRules.ShouldShow(PhoneCheckInDatabase.Instance.IsEnabled(), InternetReachability.LooksOnline())) {
                ShowKioskNote(Strings.Get("PhoneCheckIn_OffNote"));
                return;
            }
            // The sheet is shown before Start, so the QR and caption are already on the sheet when
            // the screen begins using them.
            ShowPhoneSheet();
            _phoneScreen.Start();
        }

        private void ShowPhoneSheet() {
            if (_kioskPhoneSheet is null || _kioskQr is null || _kioskPhoneCaption is null) return;
            _kioskPhoneSheet.Visible = true;
            _kioskPhoneSheet.BringToFront();
            // The QR and caption are moved into the sheet and given bounds relative to it.
            // HidePhoneSheet moves them back and restores their main-panel bounds.
            _kioskQr.Parent = _kioskPhoneSheet;
            _kioskQr.Bounds = new Rectangle(40, 36, 480, 400);
            _kioskPhoneCaption.Parent = _kioskPhoneSheet;
            _kioskPhoneCaption.Bounds = new Rectangle(24, 444, 360, 56);
            _kioskPhoneCaption.TextAlign = ContentAlignment.MiddleCenter;
        }

        private void HidePhoneSheet() {
            if (_kiosk is null || _kioskPhoneSheet is null || _kioskQr is null || _kioskPhoneCaption is null) return;
            _kioskQr.Parent = _kiosk;
            _kioskQr.Bounds = ChildKioskLayout.Qr;
            _kioskPhoneCaption.Parent = _kiosk;
            _kioskPhoneCaption.Bounds = new Rectangle(1276, 262, 200, 80);
            _kioskPhoneCaption.TextAlign = ContentAlignment.MiddleLeft;
            _kioskPhoneSheet.Visible = false;
        }

        private void AttachPhoneScreen() {
            if (_kioskQr is null || _kioskPhoneCaption is null) return;
            // The screen draws into the shared QR and caption controls, sends its notes through
            // OnPhoneNote, and receives the same fixed tuple every time it asks.
            _phoneScreen = new PhoneCheckInScreen(this, _kioskQr, _kioskPhoneCaption, OnPhoneNote, () => ("sunday", 0, string.Empty));
            _phoneScreen.QrHidden += (_, _) => HidePhoneSheet();
        }

        private void OnPhoneNote(string note) {
            ShowKioskNote(note);
            // The list is refreshed only when the note exactly matches the localized checked-in
            // text.
            if (note == Strings.Get("PhoneCheckIn_CheckedIn")) FindKioskChildren();
        }

        private static void SaveFamilyCardPicture(int familyId, string payload) {
            try {
                // One file per family in Documents\LorleVel; reprinting overwrites the earlier
                // picture.
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "LorleVel");
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(folder);
                using var picture = QrImage(payload);
                picture.Save(Path.Combine(folder, "family-" + familyId + ".png"), System.Drawing.Imaging.ImageFormat.Png);
            }
            catch (Exception exception) { SimpleFileLogger.LogError("Family card picture was not saved.", exception); }
        }

        /// <summary>
        /// Uses error-correction level Q and 6 pixels per module. The decoded image is copied into
        /// a new Bitmap because an image from Image.FromStream needs its stream to stay open, and
        /// this stream is disposed on return. The caller owns the returned bitmap.
        /// </summary>
        private static Image QrImage(string payload) {
            using var generator = new QRCoder.QRCodeGenerator();
            using var data = generator.CreateQrCode(payload, QRCoder.QRCodeGenerator.ECCLevel.Q);
            using var code = new QRCoder.PngByteQRCode(data);
            byte[] bytes = code.GetGraphic(6);
            using var stream = new MemoryStream(bytes);
            using var image = Image.FromStream(stream);
            return new Bitmap(image);
        }

        /// <summary>
        /// Quietly ignored when the note label does not exist yet.
        /// </summary>
        private void ShowKioskNote(string text) { if (_kioskNote is not null) _kioskNote.Text = text; }

        private TextBox Box(string name, Rectangle bounds) {
            var field = new TextBox { Name = name, Bounds = bounds, Font = new Font("Segoe UI", 16F) };
            // The tooltip key is built from the form name and the control name.
            LorleVelToolTips.Set(field, LorleVelToolTips.Key("FormChildCheckIn", name), false);
            return field;
        }

        private RockPillButton Pill(string name, string text, Rectangle bounds, Action click) {
            var button = new RockPillButton { Name = name, Text = text, Bounds = bounds, CenterText = true, IsPrimary = true, Font = new Font("Segoe UI Semibold", 12F) };
            LorleVelToolTips.Set(button, LorleVelToolTips.Key("FormChildCheckIn", name), false);
            button.Click += (_, _) => click();
            return button;
        }

        // A live-list box: a heading over its body, with an empty note laid over the body.
        private static Panel BoxHost(string name, Rectangle bounds, string heading, Control body, Label empty) {
            // The heading takes the top 28 pixels and the body gets the rest, at least 20 pixels
            // high. For example, 300×200 bounds give a body at (0, 28, 300, 172).
            var box = new Panel { Name = name, Bounds = bounds, BackColor = Color.White };
            box.Controls.Add(new Label { Name = name + "Heading", Text = heading, Bounds = new Rectangle(4, 0, Math.Max(0, bounds.Width - 8), 28), Font = new Font("Segoe UI Semibold", 12F), ForeColor = RockTheme.Label, TextAlign = ContentAlignment.MiddleLeft });
            var inner = new Rectangle(0, 28, bounds.Width, Math.Max(20, bounds.Height - 28));
            body.Bounds = inner;
            empty.Bounds = inner;
            box.Controls.Add(body);
            box.Controls.Add(empty);
            // The empty note sits above the body, so it covers the body whenever callers make it
            // visible.
            empty.BringToFront();
            return box;
        }

        /// <summary>
        /// The white background hides the body beneath the note while the note is visible.
        /// </summary>
        private static Label EmptyNote(string name, string text) => new Label {
            Name = name, Text = text, ForeColor = RockTheme.Label, Font = new Font("Segoe UI", 12F, FontStyle.Italic), TextAlign = ContentAlignment.MiddleCenter, BackColor = Color.White
        };
    }
}
