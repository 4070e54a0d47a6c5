/*
 * Runs parts of the People screen: it saves or removes the spouse link for the person on the card,
 * opens the Add Person card filled in from a website request, installs the visitor launchers on
 * the bottom bar, and measures and places boxes in the details grid. The spouse code shares
 * _married, _loadedCouple, _currentPersonId and _spousePersonId with the rest of the form. A
 * website request keeps two callbacks, _requestSaved and _requestAbandoned;
 * ShowNewPersonFromRequest sets them, and they are cleared as soon as either one is used. The
 * launcher buttons are refreshed when they are clicked and when the static FollowUpsChanged event
 * fires.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using QRCoder;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public partial class FormPeople : Form
    {
        /// <summary>
        /// The form is built only the first time Value is read, and Lazy's default mode makes that
        /// single creation thread-safe.
        /// </summary>
        private static readonly Lazy<FormPeople> _lazyInstance = new Lazy<FormPeople>(() => new FormPeople());

        private void SaveSpouseLink()
        {
            // Nothing is saved until the checkbox exists and the card holds a saved person with a
            // positive id.
            if (_married == null || _currentPersonId <= 0) return;

            try
            {
                // When the box is unticked and no couple was saved, nothing happens apart from the
                // early return.
                if (!_married.Checked)
                {
                    // Unmarking a saved couple asks first; "No" puts the tick back.
                    if (_loadedCouple != null && _loadedCouple.Id > 0)
                    {
                        DialogResult answer = MessageBox.Show(this, Strings.Get("People_ConfirmUnmarry"), Strings.Get("People_Married"),
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (answer == DialogResult.Yes)
                        {
                            PrineZoDatabase.Instance.RemoveLinkedCouple(_loadedCouple.Id);
                            _loadedCouple = null;
                        }
                        else if (_married != null)
                        {
                            _married.Checked = true;
                        }
                    }
                    return;
                }

                // Ticked but with no spouse picked, the user gets a note and nothing is written.
                if (_spousePersonId <= 0)
                {
                    ShowSpouseNote(Strings.Get("People_PickSpouse"));
                    return;
                }

                PeopleDatabase.Person spouse = PeopleDatabase.Instance.GetPersonById(_spousePersonId, false);
                string ownGender = OwnGenderLetter();
                string spouseGender = PrineZoDatabase.GenderLetter(spouse.Gender);
                // Roles come from the genders: if this person is "F" the spouse is husband, and if
                // "M" the spouse is wife. If this person has no gender, a spouse marked "M" is
                // husband, and any other spouse makes this person the husband.
                bool spouseIsHusband = ownGender == "F" || (ownGender.Length == 0 && spouseGender == "M");

                // Id 0 means a new couple; a loaded couple passes its own Id, so SaveCouple
                // updates that row and keeps its anniversary date.
                PrineZoDatabase.Couple saving = new PrineZoDatabase.Couple
                {
                    Id = _loadedCouple == null ? 0 : _loadedCouple.Id,
                    HusbandPersonId = spouseIsHusband ? _spousePersonId : _currentPersonId,
                    WifePersonId = spouseIsHusband ? _currentPersonId : _spousePersonId,
                    AnniversaryDate = _loadedCouple?.AnniversaryDate,
                    // A couple already saved keeps its calendar choice; a new one is on the calendar.
                    IncludeInCalendar = _loadedCouple == null || _loadedCouple.IncludeInCalendar
                };

                // Only Saved replaces _loadedCouple. Every refusal leaves the earlier couple in
                // place and shows its own note.
                switch (PrineZoDatabase.Instance.SaveCouple(saving))
                {
                    case PrineZoDatabase.CoupleSaveResult.Saved:
                        _loadedCouple = saving;
                        break;
                    case PrineZoDatabase.CoupleSaveResult.SameGender:
                        ShowSpouseNote(Strings.Get("Couples_SameGender"));
                        break;
                    case PrineZoDatabase.CoupleSaveResult.AlreadyMarried:
                        ShowSpouseNote(Strings.Get("Couples_AlreadyMarried"));
                        break;
                    case PrineZoDatabase.CoupleSaveResult.SamePerson:
                        ShowSpouseNote(Strings.Get("Couples_SamePerson"));
                        break;
                    case PrineZoDatabase.CoupleSaveResult.Failed:
                        ShowSpouseNote(Strings.Get("Couples_SaveFailed"));
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged; the user sees no message from this path.
                SimpleFileLogger.LogError("People screen: the married couple could not be saved.", ex);
            }
        }


        /// <summary>
        /// Opens the Add Person card filled in from a saved website request. The request is told
        /// only when this card saves a new person, or that it was abandoned.
        /// </summary>
        public static bool ShowNewPersonFromRequest(string firstName, string lastName, string email, string phone, int familyId, Action<int> onSaved, Action onAbandoned)
        {
            // Without update rights on "Members" the card never opens, and the request's callbacks
            // are not kept.
            if (!UserContext.CanUpdate("Members")) return false;
            FormPeople form = Instance;
            if (!form.BeginNewPersonFromRequest(firstName, lastName, email, phone, familyId)) return false;
            // A request still waiting is told it was abandoned before the new callbacks replace
            // it. This only happens once the card has accepted the new request; if it declines,
            // the earlier request keeps its callbacks.
            form._requestAbandoned?.Invoke();
            form._requestSaved = onSaved;
            form._requestAbandoned = onAbandoned;
            PrineZoMain.Instance.ShowInFront(form);
            return true;
        }

        private bool BeginNewPersonFromRequest(string firstName, string lastName, string email, string phone, int familyId)
        {
            // The shared instance may already be disposed, and then it cannot show a card.
            if (IsDisposed) return false;
            if (familyId > 0)
            {
                // BeginNewPersonInHousehold can decline, for example when the user keeps unsaved
                // work, and the request then gets no callbacks.
                if (!BeginNewPersonInHousehold(familyId)) return false;
            }
            else
            {
                // With no household given, the user must first agree to leave the current person;
                // then the card is cleared and the household list is set back to its first entry.
                if (!ConfirmStartAnotherPerson()) return false;
                ClearForm();
                ShowHouseholdInPick(0);
                if (_householdPick != null && _householdPick.Items.Count > 0) _householdPick.SelectedIndex = 0;
            }
            // First name and email are always overwritten, blank when null. Last name and phone
            // are written only when the request has them, so values already on the card stay.
            TextBoxPersonFirstName.Text = (firstName ?? "").Trim();
            if (!string.IsNullOrWhiteSpace(lastName)) TextBoxPersonLastName.Text = lastName.Trim();
            TextBoxPersonEmail.Text = (email ?? "").Trim();
            if (!string.IsNullOrWhiteSpace(phone)) TextBoxPersonPhone.Text = phone.Trim();
            // The contact and address groups are forced visible so the filled-in fields can be
            // seen.
            GroupBoxPersonContact.Visible = true;
            GroupBoxPhysicalAddress.Visible = true;
            RefreshAddPersonButton();
            HighlightRequired();
            ShowInline(Strings.Get("AddPerson_FromWebsiteRequest"));
            return true;
        }

        private void NotifyRequestSaved(bool wasNew, int personId)
        {
            // Only a new person with a positive id counts. Saving edits to an existing person
            // (wasNew false) leaves the request waiting.
            Action<int> saved = _requestSaved;
            if (saved == null || !wasNew || personId <= 0) return;
            // Both callbacks are cleared before the call, so this request can never also be
            // reported as abandoned, and a second save finds nothing to call.
            _requestSaved = null;
            _requestAbandoned = null;
            try { saved(personId); }
            catch (Exception ex) { SimpleFileLogger.LogWarning("A website request could not continue after the person was saved.", ex); }
        }

        private void NotifyRequestAbandoned()
        {
            Action abandoned = _requestAbandoned;
            // Both callbacks are cleared first, so however often this runs the abandoned callback
            // is called at most once.
            _requestSaved = null;
            _requestAbandoned = null;
            if (abandoned == null) return;
            try { abandoned(); }
            catch (Exception ex) { SimpleFileLogger.LogWarning("A website request could not be told that People closed.", ex); }
        }


        private static readonly string[] PeopleFilterKeys = new string[]
        {
            "People_Filter_All", "People_Filter_Members", "People_Filter_Visitors",
            "People_Filter_Prospects", "People_Filter_Unconfirmed", "People_Filter_NeedsContact"
        };

        private static readonly Color DeceasedInk = Color.FromArgb(17, 17, 17);

        /// <summary>
        /// The unit is given explicitly as Point, so the size is 15 pt.
        /// </summary>
        private static readonly Font PeoplePillFont = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point);


        /// <summary>
        /// Adds the visitor follow-up and welcome-series buttons, with the follow-up due count,
        /// to the bottom bar; which of them show is decided by RefreshWelcomeLaunchers.
        /// </summary>
        private void InstallWelcomeLaunchers()
        {
            _followUpButton = new RockPillButton
            {
                Name = "ButtonVisitorFollowUp",
                Text = Strings.Get("VisitorFollowUp_Open"),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 15),
                Bounds = new Rectangle(12, 12, 240, 48)
            };
            LorleVelToolTips.Set(_followUpButton, "VisitorFollowUp_Open_ToolTip", false);
            // The launchers are refreshed after ShowForStaff returns, so the visibility and due
            // count match any follow-ups handled there.
            _followUpButton.Click += (_, _) =>
            {
                FormVisitorFollowUp.ShowForStaff(this);
                RefreshWelcomeLaunchers();
            };
            // The event is static, so the handler is removed on Disposed; otherwise the event
            // would keep calling into a disposed form.
            VisitorWelcomeLaunchers.FollowUpsChanged += OnFollowUpsChanged;
            Disposed += (_, _) => VisitorWelcomeLaunchers.FollowUpsChanged -= OnFollowUpsChanged;

            // The due badge gets a fixed 64×18 size here but no position.
            _followUpDue = new Label
            {
                Name = "LabelVisitorFollowUpDue",
                AutoSize = false,
                Size = new Size(64, 18),
                Font = new Font("Segoe UI Semibold", 9, FontStyle.Bold),
                ForeColor = Color.White,
                BackColor = RockTheme.Danger,
                TextAlign = ContentAlignment.MiddleCenter
            };

            _welcomeSeriesButton = new RockPillButton
            {
                Name = "ButtonVisitorWelcomeSeries",
                Text = Strings.Get("VisitorWelcome_Open"),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 15),
                Bounds = new Rectangle(264, 12, 240, 48)
            };
            LorleVelToolTips.Set(_welcomeSeriesButton, "VisitorWelcome_Open_ToolTip", false);
            _welcomeSeriesButton.Click += (_, _) => FormVisitorWelcome.ShowForStaff(this);
            RockBottomBar.Controls.Add(_followUpButton);
            RockBottomBar.Controls.Add(_followUpDue);
            RockBottomBar.Controls.Add(_welcomeSeriesButton);
            // The buttons are created visible; this first refresh sets their real visibility and
            // due count.
            RefreshWelcomeLaunchers();
        }

        private void OnFollowUpsChanged(object sender, EventArgs e)
        {
            // BeginInvoke needs a window handle, so events that come before the handle exists or
            // after disposal are ignored.
            if (IsDisposed || !IsHandleCreated) return;
            // The event can be raised on another thread, so the refresh is queued onto the UI
            // thread.
            if (InvokeRequired) BeginInvoke(new Action(RefreshWelcomeLaunchers));
            else RefreshWelcomeLaunchers();
        }

        private void RefreshWelcomeLaunchers()
        {
            // This does nothing until InstallWelcomeLaunchers has created all three controls.
            if (_followUpButton == null || _welcomeSeriesButton == null || _followUpDue == null) return;
            // While a screen check runs, both launchers show and the due count is hidden.
            if (ScreenCheckSession.IsActive)
            {
                _welcomeSeriesButton.Visible = true;
                _followUpButton.Visible = true;
                _followUpDue.Visible = false;
                ApplyPeopleBottomBar();
                return;
            }
            // The welcome series needs update rights on "Visitors"; the follow-up button asks
            // VisitorWelcomeService.
            _welcomeSeriesButton.Visible = UserContext.CanUpdate("Visitors");
            _followUpButton.Visible = VisitorWelcomeService.CurrentUserCanViewFollowUp();
            // An empty caption hides the badge, so a hidden follow-up button never shows a count.
            _followUpDue.Text = _followUpButton.Visible ? VisitorWelcomeLaunchers.DueCaption() : "";
            _followUpDue.Visible = _followUpButton.Visible && _followUpDue.Text.Length > 0;
            ApplyPeopleBottomBar();
        }


        private static void AddToggle(CheckBox box, ref ToggleSet set)
        {
            if (box == null) return;
            // The set's list must already exist; a default ToggleSet has a null list.
            set.toggles.Add(box);
        }

        private static int MeasureLabel(Label label, ref MeasureFonts fonts)
        {
            // The label's text is changed to OneLine's result before measuring, so the width
            // matches what the label will show.
            label.Text = OneLine(label.Text);
            // The unlimited proposed size keeps the text on one line. NoPrefix measures "&" as
            // written instead of as a mnemonic marker.
            return TextRenderer.MeasureText(
                label.Text, fonts.labelFont, new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.SingleLine | TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix).Width;
        }

        private static int MeasureValue(string text, ref MeasureFonts fonts)
        {
            // A null value is measured as empty text.
            return TextRenderer.MeasureText(
                text ?? string.Empty, fonts.valueFont, new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.SingleLine | TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix).Width;
        }

        private static int MeasureCombo(ComboBox combo, string floor, ref MeasureFonts fonts)
        {
            // The floor text sets a minimum width when the current text and every item are
            // shorter.
            int width = Math.Max(MeasureValue(floor, ref fonts), MeasureValue(combo.Text, ref fonts));
            foreach (object item in combo.Items)
                width = Math.Max(width, MeasureValue(combo.GetItemText(item), ref fonts));
            return width;
        }

        private static int MeasureTextBox(TextBox box, string floor, ref MeasureFonts fonts)
        {
            // A box is at least as wide as its floor text, even when it is empty.
            return Math.Max(MeasureValue(floor, ref fonts), MeasureValue(box.Text, ref fonts));
        }

        /// <summary>
        /// One box in the details grid: the caption sits on the row's top line at the column's
        /// full width, the box below it, set in by the gutter.
        /// </summary>
        private void PlaceDetail(string caption, Control box, int column, int row, ref DetailGrid grid)
        {
            if (box == null) return;
            // Example: pad 8, col 200, gap 12 and column 2 give left = 8 + 2 × 212 = 432; rowPitch
            // 60 and row 1 give top = 64.
            int left = grid.pad + column * (grid.col + grid.gap);
            int top = 4 + row * grid.rowPitch;

            // AutoSize is off so WinForms does not size the caption to its own text.
            Label label = FindDetailLabel(caption);
            // Without a matching caption only the box is placed.
            if (label != null)
            {
                label.AutoSize = false;
                label.AutoEllipsis = false;
                label.MaximumSize = Size.Empty;
                label.Bounds = new Rectangle(left, top, grid.col, grid.labelH);
            }

            // The box is set in by the gutter and is never narrower than 36; for example, col 200
            // and gutter 10 give 190.
            int width = Math.Max(36, grid.col - grid.gutter);
            // Boxes 32 or more pixels high get 12 pt text, shorter ones 10 pt.
            box.Font = new Font("Segoe UI", grid.boxH >= 32 ? 12f : 10f);
            if (box is ComboBox combo)
            {
                combo.IntegralHeight = false;
                // ItemHeight follows the row's box height, less 8, and is never below 16.
                combo.ItemHeight = Math.Max(16, grid.boxH - 8);
            }
            box.Bounds = new Rectangle(left + grid.gutter, top + grid.labelH, width, grid.boxH);
        }

        /// <summary>
        /// One entry in a household list. ToString returns Caption, which a ComboBox shows for an
        /// item when no DisplayMember is set.
        /// </summary>
        private sealed class HouseholdChoice
        {
            public HouseholdChoice(bool isNew, int familyId, string caption)
            {
                IsNew = isNew;
                FamilyId = familyId;
                Caption = caption;
            }

            public bool IsNew { get; }
            public int FamilyId { get; }
            public string Caption { get; }
            public override string ToString() => Caption;
        }

        /// <summary>
        /// LayoutKind.Auto lets the runtime order the fields. The struct is passed by ref so
        /// additions go into the caller's list.
        /// </summary>
        [StructLayout(LayoutKind.Auto)] private struct ToggleSet
        {
            public List<CheckBox> toggles;
        }

        [StructLayout(LayoutKind.Auto)] private struct MeasureFonts
        {
            public Font labelFont;
            public Font valueFont;
        }

        /// <summary>
        /// Pixel geometry of the details grid that PlaceDetail reads to place each caption and box.
        /// </summary>
        [StructLayout(LayoutKind.Auto)] private struct DetailGrid
        {
            public int pad;
            public int col;
            public int gap;
            public int rowPitch;     // row pitch; the first row sits at 4
            public FormPeople page;
            /// <summary>
            /// labelH is the caption height; the box starts that far below the row's top.
            /// </summary>
            public int labelH;
            /// <summary>
            /// gutter is how far the box is set in from the caption's left edge, and it is also
            /// taken off the box's width.
            /// </summary>
            public int gutter;
            public int boxH;
        }
    }
}
