/*
 * Drives two parts of the media library window: a season filter with a per-card season tagging
 * menu, and a rights editor that swaps into the card editor panel, along with the code that stacks
 * the editor's controls. Season state lives in _seasonKey ("all" when nothing narrower is chosen),
 * and _fillingSeason keeps the change handler quiet while the box is rebuilt. Season tag changes
 * go through MediaSeasonDatabase.Instance, and the window then re-reads its Current book through
 * ApplySeasonBook. The rights controls are created hidden by BuildRightsEditor; SetRightsVisible
 * does nothing until that has run. PlaceEditorDetails lays the editor out top to bottom and lays
 * it out again narrower, with scrolling turned on, when the stack is taller than the panel.
 */
using QRCoder;
using PrineZo.Properties;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Automation;

namespace PrineZo
{
    public partial class FormMediaLibrary
        : Form
    {
        /// <summary>
        /// Refill the season box from the book and pick the previous season, or the one
        /// the date falls in.
        /// </summary>
        void FillSeasonFilter(MediaSeasonBook book, bool preferDate)
        {
            // Without a season box there is nothing to fill, so the book is not read and
            // _seasonKey keeps its value.
            if (_seasonFilter == null) return;
            // _fillingSeason stays true until the end, so SeasonFilterChanged ignores selection
            // events raised while the items are cleared and re-added.
            string previous = _seasonKey;
            _fillingSeason = true;
            _seasonFilter.Items.Clear();
            // The "all" entry is always index 0, which is also the pick when no key matches.
            _seasonFilter.Items.Add(new SeasonChoice("all", Strings.Get("Media_SeasonAll")));
            foreach (MediaSeasonRow row in book.Seasons)
            {
                // Hidden seasons are left out, so a previous key that names a hidden season finds
                // no match and falls back to "all".
                if (row.Hidden) continue;
                _seasonFilter.Items.Add(new SeasonChoice(row.Key, ChurchSeasonRules.Caption(row)));
            }
            // With preferDate false and a previous key of "lent", wanted is "lent"; with
            // preferDate true or no previous key, the season is worked out from _seasonDate, or
            // from today when that is null.
            string wanted = preferDate || string.IsNullOrEmpty(previous)
                ? ChurchSeasonRules.ForDate(_seasonDate ?? DateTime.Today)
                : previous;
            int pick = 0;
            for (int i = 0; i < _seasonFilter.Items.Count; i++)
            {
                // Keys match case-insensitively, and the first match wins.
                if (_seasonFilter.Items[i] is SeasonChoice c &&
                    c.Key.Equals(wanted, StringComparison.OrdinalIgnoreCase)) { pick = i; break; }
            }
            _seasonFilter.SelectedIndex = pick;
            // The key is read back from the selection instead of using wanted, so _seasonKey
            // always names an entry that is actually in the box.
            _seasonKey = (_seasonFilter.SelectedItem as SeasonChoice)?.Key ?? "all";
            _fillingSeason = false;
        }

        void SeasonFilterChanged()
        {
            // Selection changes made by FillSeasonFilter, or raised before the box exists, are
            // ignored here.
            if (_fillingSeason || _seasonFilter == null) return;
            _seasonKey = (_seasonFilter.SelectedItem as SeasonChoice)?.Key ?? "all";
            ApplySeasonFilter();
        }

        bool SeasonShows(MediaItem item)
        {
            // Season words come from the item's catalog tags, with the online snapshot's assets
            // passed in when a snapshot exists and null otherwise.
            IReadOnlyList<string> words =
                CatalogSeasonTags.SeasonsFor(item, _onlineSnapshot?.Assets);
            // Whether the item shows depends on the chosen key, the item id, the current season
            // book's tag table and those catalog words.
            return ChurchSeasonRules.Shows(
                _seasonKey, item.Id, MediaSeasonDatabase.Instance.Current.Tags, words);
        }

        async Task EditSeasons()
        {
            MediaSeasonBook book = MediaSeasonDatabase.Instance.Current;
            // A book that was not reached is loaded again before the editor opens, so the editor
            // gets the freshest book available.
            if (!book.Reached) book = await MediaSeasonDatabase.Instance.LoadAsync();
            // The form can close while the load is awaited; returning here keeps a disposed form
            // from owning the dialog.
            if (IsDisposed) return;
            // Only OK reapplies, and it reads Current again rather than reusing the local book.
            if (FormMediaSeasonEditor.Show(this, book) == DialogResult.OK)
                ApplySeasonBook(MediaSeasonDatabase.Instance.Current);
        }

        void ShowSeasonMenu(ThumbCard card)
        {
            // A right-clicked card that is not already selected is selected first, so the menu
            // works on it.
            if (!_selectedIds.Contains(card.ItemId)) SelectItem(card.ItemId, true);
            MediaSeasonBook book = MediaSeasonDatabase.Instance.Current;
            ContextMenuStrip menu = new ContextMenuStrip { Name = "MenuMediaSeason" };
            menu.ShowItemToolTips = true;
            // When the season store cannot be reached, the only entries are a disabled notice and
            // the edit entry added below.
            if (!book.Reached)
            {
                var dead = new ToolStripMenuItem(Strings.Get("Media_SeasonUnreachable"))
                {
                    Enabled = false,
                    ToolTipText = Strings.Get("Media_SeasonUnreachable_ToolTip"),
                    AutoToolTip = false
                };
                menu.Items.Add(dead);
            }
            else
            {
                int[] targets = SelectedSeasonIds(card.ItemId);
                foreach (MediaSeasonRow row in book.Seasons)
                {
                    if (row.Hidden) continue;
                    // The "anytime" season is never offered as a toggle.
                    if (row.Key.Equals("anytime", StringComparison.OrdinalIgnoreCase)) continue;
                    // An entry is checked only when every target already carries that season. With
                    // no targets, All returns true, so every entry shows checked.
                    bool all = targets.All(id => ChurchSeasonRules.Shows(row.Key, id, book.Tags));
                    var pick = new ToolStripMenuItem(ChurchSeasonRules.Caption(row))
                    {
                        Name = "MenuSeason" + row.Key,
                        Checked = all,
                        CheckOnClick = false,
                        ToolTipText = Strings.Get("Media_SeasonMenu_ToolTip"),
                        AutoToolTip = false,
                        Tag = row.Key
                    };
                    // A click turns the season on unless all targets already had it, so a mixed
                    // selection gets the season on every item. The all value is the one captured
                    // when the menu was built.
                    pick.Click += async (_, _) => await ToggleSeason(row.Key, !all);
                    menu.Items.Add(pick);
                }
            }
            var edit = new ToolStripMenuItem(Strings.Get("Media_SeasonEdit"))
            {
                ToolTipText = Strings.Get("Media_SeasonEdit_ToolTip"),
                AutoToolTip = false
            };
            edit.Click += async (_, _) => await EditSeasons();
            menu.Items.Add(edit);
            // The cursor's screen position is converted to card coordinates, so the menu opens at
            // the pointer.
            menu.Show(card, card.PointToClient(Cursor.Position));
        }

        async Task ToggleSeason(string key, bool on)
        {
            // The whole selection is used when there is one; otherwise only _selectedId is used.
            int[] ids = _selectedIds.Count > 0
                ? _selectedIds.ToArray()
                : new[] { _selectedId };
            MediaSeasonSaveResult result = await MediaSeasonDatabase.Instance.SetTagAsync(ids, key, on);
            // The form can close during the save; returning stops status text and reapplying on a
            // disposed form.
            if (IsDisposed) return;
            // An unreachable store sets the status text and shows a warning, and the book is not
            // reapplied.
            if (result == MediaSeasonSaveResult.Unreachable)
            {
                if (_seasonStatus != null) _seasonStatus.Text = Strings.Get("Media_SeasonUnreachable");
                OwnedDialog.ShowMessage(this, Strings.Get("Media_SeasonUnreachable"),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Any other result that is not Saved only changes the status text; the current book is
            // still reapplied so the cards and the filter follow it.
            if (result != MediaSeasonSaveResult.Saved && _seasonStatus != null)
                _seasonStatus.Text = Strings.Get("Media_SeasonSaveFailed");
            ApplySeasonBook(MediaSeasonDatabase.Instance.Current);
        }

        int[] SelectedSeasonIds(int fallback)
        {
            // The selection wins over the clicked card's id.
            if (_selectedIds.Count > 0) return _selectedIds.ToArray();
            // A fallback of zero or less gives an empty array; for example, nothing selected and
            // fallback 0 yields no targets.
            return fallback > 0 ? new[] { fallback } : Array.Empty<int>();
        }

        /// <summary>
        /// Opens the library filled with a sample library and the rights editor open,
        /// sized for screen checks.
        /// </summary>
        public static Form OpenForScreenCheck()
        {
            FormMediaLibrary form = new FormMediaLibrary(choose: false);
            // The sample flag and prepared sample grid are set before the form is shown, so the
            // first load uses the sample rather than a real library.
            form._screenSample = true;
            form._prepared = MediaSmartGridSample.Create();
            form.CardEditor.Visible = true;
            if (form._proMedia != null) form._proMedia.Visible = false;
            // The rights fields are filled with a fixed sample and then opened, so the check shows
            // the rights layout rather than the tag and notes boxes.
            form.ShowRights(new MediaRights { License = "Church-owned", Credit = "Office" });
            form.SetRightsVisible(true);
            // Exactly three columns, with room for the scroll bar.
            int width = MediaLibraryLayout.ClientWidthForColumns(
                3, SystemInformation.VerticalScrollBarWidth);
            // The height is fixed, while the width comes from the three-column calculation above.
            form.ClientSize = new Size(width, 824);
            return form;
        }

        void InstallSmartGrid()
        {
            // The kind filter is hidden; the used-for combo below sits in that area of PanelBody
            // instead.
            ComboKind.Visible = false;
            LabelKind.Visible = false;
            _usedForLabel = new Label
            {
                Name = "LabelUsedFor",
                Text = Strings.Get("Media_UsedFor"),
                Font = new Font("Segoe UI", 12F),
                ForeColor = RockTheme.Label,
                BackColor = RockTheme.Page,
                TextAlign = ContentAlignment.MiddleLeft,
                Location = new Point(260, 100),
                Size = new Size(96, 32)
            };
            _usedFor = new ComboBox
            {
                Name = "ComboUsedFor",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 12F),
                ForeColor = RockTheme.Label,
                BackColor = Color.White,
                Location = new Point(360, 100),
                Size = new Size(180, 32)
            };
            // The first entry carries an empty use and means any use; choosing it sets _rightsUse
            // to an empty string.
            _usedFor.Items.Add(new UseChoice(string.Empty, "Media_ChipRightsAny"));
            foreach (string use in MediaRights.Uses)
                _usedFor.Items.Add(new UseChoice(use, "Media_Use" + use));
            // The index is set before the handler is attached, so installing the combo does not
            // trigger a reload.
            _usedFor.SelectedIndex = 0;
            LorleVelToolTips.Set(_usedFor, "Media_UsedFor_ToolTip", centerTooltip: false);
            _usedFor.SelectedIndexChanged += (_, _) =>
            {
                if (_loading) return;
                _rightsUse = (_usedFor.SelectedItem as UseChoice)?.Use ?? string.Empty;
                // The reload keeps the current item selected and passes force: false.
                Reload(_selectedId, force: false);
            };
            PanelBody.Controls.Add(_usedForLabel);
            PanelBody.Controls.Add(_usedFor);
            // Bringing both controls to the front keeps them drawn above other PanelBody children
            // at the same place.
            _usedForLabel.BringToFront();
            _usedFor.BringToFront();
            FlowThumbs.AutoScroll = true;
            InstallSeasonBar();
            ArrangeMediaBin();
            BuildRightsEditor();
            BuildHover();
        }

        /// <summary>
        /// Builds every rights control hidden and adds them to CardEditor, then adds the show/hide
        /// button and leaves the editor closed.
        /// </summary>
        void BuildRightsEditor()
        {
            var font = new Font("Segoe UI", 11F);
            var bold = new Font("Segoe UI", 10F, FontStyle.Bold);
            _labelOwnership = RightsLabel("LabelMediaOwnership", "Media_LabelOwnership", bold);
            _license = new ComboBox
            {
                Name = "ComboMediaLicense",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = font,
                ForeColor = RockTheme.Label,
                BackColor = Color.White,
                Visible = false
            };
            _license.Items.AddRange(MediaRights.Licenses);
            // The committed index only changes when the drop-down closes with something selected,
            // so a change made without opening the list does not update it.
            _license.DropDownClosed += (_, _) =>
            {
                if (_license.SelectedIndex >= 0) _committedLicenseIndex = _license.SelectedIndex;
            };
            LorleVelToolTips.Set(_license, "Media_License_ToolTip", centerTooltip: false);
            _labelCredit = RightsLabel("LabelMediaCredit", "Media_LabelCredit", bold);
            _credit = new TextBox
            {
                Name = "TextMediaCredit",
                Font = font,
                ForeColor = RockTheme.Label,
                BackColor = Color.White,
                Visible = false
            };
            TextBoxMic.Skip(_credit);
            LorleVelToolTips.Set(_credit, "Media_Credit_ToolTip", centerTooltip: false);
            _people = RightsToggle("ToggleMediaPeople", "Media_People", "Media_People_ToolTip");
            _minor = RightsToggle("ToggleMediaMinor", "Media_Minor", "Media_Minor_ToolTip");
            _release = RightsToggle("ToggleMediaRelease", "Media_Release", "Media_Release_ToolTip");
            _labelExpires = RightsLabel("LabelMediaExpires", "Media_LabelExpires", bold);
            _expiresMonth = new TextBox
            {
                Name = "TextMediaExpiresMonth",
                Font = font,
                ForeColor = RockTheme.Label,
                BackColor = Color.White,
                PlaceholderText = "M/d",
                Visible = false
            };
            TextBoxMic.Skip(_expiresMonth);
            LorleVelToolTips.Set(_expiresMonth, "Media_ExpiresMonth_ToolTip", centerTooltip: false);
            // The initializer sets Minimum and Maximum before Value, so the current year is
            // already inside the 1980–2200 range when it is assigned.
            _expiresYear = new NumericUpDown
            {
                Name = "MediaExpiresYear",
                Font = font,
                ForeColor = RockTheme.Label,
                BackColor = Color.White,
                Minimum = 1980,
                Maximum = 2200,
                Value = DateTime.Today.Year,
                Visible = false
            };
            LorleVelToolTips.Set(_expiresYear, "Media_ExpiresYear_ToolTip", centerTooltip: false);
            _expiresPick = new RockPillButton
            {
                Name = "ButtonMediaExpiresPick",
                Text = string.Empty,
                AccessibleName = Strings.Get("Media_ExpiresPick"),
                Icon = Resources.LucideCalendar,
                IsLight = true,
                ForeColor = RockTheme.Label,
                Visible = false
            };
            _expiresPick.SetChromeFace(Color.White);
            LorleVelToolTips.Set(_expiresPick, "Media_ExpiresPick_ToolTip", centerTooltip: false);
            _expiresPick.Click += (_, _) => PickExpiryDate();
            _labelUses = RightsLabel("LabelMediaUses", "Media_LabelUses", bold);
            _uses = new TextBox
            {
                Name = "TextMediaUses",
                Font = font,
                ForeColor = RockTheme.Label,
                BackColor = Color.White,
                Visible = false
            };
            TextBoxMic.Skip(_uses);
            LorleVelToolTips.Set(_uses, "Media_Uses_ToolTip", centerTooltip: false);
            _rightsWarning = new Label
            {
                Name = "LabelMediaRightsWarning",
                AutoSize = false,
                Font = new Font("Segoe UI", 9F),
                ForeColor = Color.Black,
                BackColor = Color.FromArgb(255, 210, 63),
                Visible = false
            };
            // Controls are added in RightsFields order, which becomes their order among
            // CardEditor's children.
            foreach (Control c in RightsFields()) CardEditor.Controls.Add(c);
            _rightsButton = new RockPillButton
            {
                Name = "ButtonShowRights",
                Text = Strings.Get("Media_ShowRights"),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Label,
                Font = new Font("Segoe UI Semibold", 9F),
                Location = new Point(224, 264),
                Size = new Size(160, 28)
            };
            LorleVelToolTips.Set(_rightsButton, "Media_ShowRights_ToolTip", centerTooltip: false);
            _rightsButton.Click += (_, _) => SetRightsVisible(!_rightsOpen);
            CardEditor.Controls.Add(_rightsButton);
            // Starting closed hides every rights field and shows the tag and notes boxes and the
            // turn buttons again.
            SetRightsVisible(false);
        }

        /// <summary>
        /// Labels are created hidden with AutoSize off; their size always comes from the layout
        /// code.
        /// </summary>
        Label RightsLabel(string name, string textKey, Font font) => new Label
        {
            Name = name,
            Text = Strings.Get(textKey),
            Font = font,
            ForeColor = RockTheme.Label,
            BackColor = RockTheme.Card,
            AutoSize = false,
            AutoEllipsis = false,
            TextAlign = ContentAlignment.MiddleLeft,
            Visible = false
        };

        RockToggle RightsToggle(string name, string textKey, string tipKey)
        {
            var t = new RockToggle
            {
                Name = name,
                Text = Strings.Get(textKey),
                Compact = true,
                Font = new Font("Segoe UI Semibold", 10F),
                ForeColor = RockTheme.Label,
                BackColor = RockTheme.Card,
                Visible = false
            };
            LorleVelToolTips.Set(t, tipKey, centerTooltip: false);
            return t;
        }

        /// <summary>
        /// This one array drives adding, showing and hiding, so any new rights control must be
        /// listed here to follow the toggle. A new array is built on each call.
        /// </summary>
        Control[] RightsFields() => new Control[]
        {
            _labelOwnership, _license, _labelCredit, _credit,
            _people, _minor, _release, _labelExpires, _expiresMonth,
            _expiresYear, _expiresPick, _labelUses, _uses, _rightsWarning
        };

        /// <summary>
        /// The rights controls take the place of the tag and notes boxes and the turn
        /// buttons while they are open.
        /// </summary>
        void SetRightsVisible(bool show)
        {
            // Before BuildRightsEditor has run, this changes nothing, not even _rightsOpen.
            if (_license == null || _rightsButton == null) return;
            _rightsOpen = show;
            // Opening also shows the warning label; the values read back from the form are then
            // passed to ShowRightsWarning below.
            foreach (Control c in RightsFields()) c.Visible = show;
            if (!show && _rightsWarning != null) _rightsWarning.Visible = false;
            TextBoxTags.Visible = !show;
            TextBoxNotes.Visible = !show;
            LabelTagsCaption.Visible = !show;
            LabelNotesCaption.Visible = !show;
            // The turn buttons are found by name prefix, the same names PlaceTurnButtons looks up.
            foreach (Control c in CardEditor.Controls)
            {
                if (c.Name.StartsWith("ButtonRotate", StringComparison.Ordinal)
                    || c.Name.StartsWith("ButtonFlip", StringComparison.Ordinal))
                    c.Visible = !show;
            }
            _rightsButton.Text = Strings.Get(show ? "Media_HideRights" : "Media_ShowRights");
            // Open and closed states swap between primary and light styling, with white text on
            // the primary face.
            _rightsButton.IsPrimary = show;
            _rightsButton.IsLight = !show;
            _rightsButton.ForeColor = show ? Color.White : RockTheme.Label;
            LorleVelToolTips.Set(_rightsButton,
                show ? "Media_HideRights_ToolTip" : "Media_ShowRights_ToolTip", centerTooltip: true);
            if (show) ShowRightsWarning(ReadRightsFromForm());
            // The set of visible controls has changed, so the editor stack is laid out again.
            PlaceRightsLayout();
        }

        void PlaceRightsLayout() => PlaceEditorDetails();

        void PlaceEditorDetails()
        {
            // _placingDetails keeps a call made while a layout pass is running from starting a
            // second, nested pass.
            if (_placingDetails || _awaitingBarLayout || CardEditor == null || PicturePreview == null)
                return;
            // Panels under 80 pixels in either direction are not laid out.
            if (CardEditor.ClientSize.Width < 80 || CardEditor.ClientSize.Height < 80) return;
            _placingDetails = true;
            try
            {
                // Scrolling back to the top first makes the bounds set below measure from the top
                // of the content.
                CardEditor.AutoScrollPosition = new Point(0, 0);
                // The first pass uses the width without a scroll bar; for example, a 300-pixel
                // client with a visible 17-pixel bar is measured at 317.
                int vertical = CardEditor.ClientSize.Width;
                if (CardEditor.VerticalScroll.Visible)
                    vertical += SystemInformation.VerticalScrollBarWidth;
                int tests = PlaceEditorStack(vertical);
                // A 4-pixel slack is allowed: with a 600-pixel panel, a stack of 603 fits and one
                // of 605 counts as too tall.
                bool tooTall = tests > CardEditor.ClientSize.Height + 4;
                if (tooTall)
                {
                    // The second pass makes room for the scroll bar but never goes below
                    // ScalePx(220), and the stack height it returns becomes the scrollable height.
                    int inner = Math.Max(
                        ScalePx(220), vertical - SystemInformation.VerticalScrollBarWidth);
                    tests = PlaceEditorStack(inner);
                    CardEditor.AutoScroll = true;
                    CardEditor.AutoScrollMinSize = new Size(0, tests);
                }
                else
                {
                    CardEditor.AutoScroll = false;
                    CardEditor.AutoScrollMinSize = Size.Empty;
                }
                if (_clipView != null && _clipView.Visible)
                {
                    // The clip view is laid exactly over the preview after the preview has been
                    // placed.
                    _clipView.Bounds = PicturePreview.Bounds;
                    _clipView.BringToFront();
                }
                FitPreviewChildren();
            }
            finally
            {
                // The guard is cleared in finally, so an exception during layout does not block
                // later passes.
                _placingDetails = false;
            }
        }

        /// <summary>
        /// Places the editor controls top to bottom at the given width and returns the stack's
        /// total height, including an 8-pixel bottom margin.
        /// </summary>
        int PlaceEditorStack(int panelWidth)
        {
            int x = ScalePx(16), gap = ScalePx(6);
            Rectangle preview = MediaLibraryLayout.PreviewPicture(
                panelWidth, x, ScalePx(32));
            // A slide thumbnail, when present, takes the preview rectangle instead of
            // PicturePreview.
            if (_slideThumb != null)
            {
                _slideThumb.SetBounds(preview.X, preview.Y, preview.Width, preview.Height);
                _slideThumb.SizeMode = PictureBoxSizeMode.Zoom;
            }
            else
            {
                PicturePreview.SetBounds(preview.X, preview.Y, preview.Width, preview.Height);
                PicturePreview.SizeMode = PictureBoxSizeMode.Zoom;
            }
            // Every later row lines up with the preview's left edge and width.
            int inner = preview.X, innerW = preview.Width;
            int y = preview.Bottom + gap;
            y = PlaceTurnButtons(inner, y, innerW, gap);
            // The bulk panel is later placed from this top, over the title, kind and detail rows.
            int bulkTop = y;
            y = PlaceCaptionField(LabelTitleCaption, TextBoxTitle,
                inner, y, innerW, gap, ScalePx(32));
            y = PlaceKindRow(inner, y, innerW, gap);
            if (_rightsOpen)
            {
                y = PlaceLabeled(_labelOwnership, _license, inner, y, innerW);
                y = PlaceLabeled(_labelCredit, _credit, inner, y, innerW);
                y = PlaceToggleRow(inner, y, innerW);
                y = PlaceExpiryRow(inner, y, innerW);
                y = PlaceLabeled(_labelUses, _uses, inner, y, innerW);
                if (_rightsWarning != null && _rightsWarning.Visible && _rightsWarning.Text.Length > 0)
                {
                    // The warning height is its wrapped text measured at the inner width (at least
                    // 40), plus 8 pixels, and never less than ScalePx(36).
                    int warnHeight = Math.Max(ScalePx(36), TextRenderer.MeasureText(
                        _rightsWarning.Text, _rightsWarning.Font, new Size(
                            Math.Max(40, innerW), int.MaxValue),
                        TextFormatFlags.Top | TextFormatFlags.WordBreak
                        | TextFormatFlags.NoPrefix).Height + ScalePx(8));
                    _rightsWarning.SetBounds(inner, y, innerW, warnHeight);
                    y = _rightsWarning.Bottom + ScalePx(4);
                }
            }
            else
            {
                y = PlaceCaptionField(LabelTagsCaption, TextBoxTags,
                    inner, y, innerW, gap, ScalePx(32));
                y = PlaceCaptionField(LabelNotesCaption, TextBoxNotes,
                    inner, y, innerW, gap, ScalePx(48));
            }
            if (LabelDuration.Visible)
            {
                int durationHeight = Math.Max(ScalePx(22), LabelDuration.Font.Height + ScalePx(6));
                LabelDuration.SetBounds(inner, y, innerW, durationHeight);
                y = LabelDuration.Bottom + ScalePx(4);
            }
            y = PlacePlayAndSave(inner, y, innerW, gap);
            if (_bulk != null && _bulk.Visible)
            {
                // The bulk panel is at least ScalePx(200) tall, and the returned height grows to
                // reach below it.
                _bulk.SetBounds(inner, bulkTop, innerW, Math.Max(_bulk.Height, ScalePx(200)));
                _bulk.BringToFront();
                y = Math.Max(y, _bulk.Bottom + gap);
            }
            // Raised after the bulk panel, so the rights button stays on top where the two
            // overlap.
            _rightsButton?.BringToFront();
            return y + ScalePx(8);
        }

        int PlaceTurnButtons(int x, int y, int inner, int gap)
        {
            var buttons = new Control[]
            {
                CardEditor.Controls["ButtonRotateLeft"], CardEditor.Controls["ButtonRotateRight"],
                CardEditor.Controls["ButtonFlipHorizontal"], CardEditor.Controls["ButtonFlipVertical"]
            };
            // Hidden or missing buttons are dropped, so the remaining ones close up in the fixed
            // order.
            var visible = new System.Collections.Generic.List<Control>();
            foreach (Control b in buttons)
                if (b != null && b.Visible) visible.Add(b);
            if (visible.Count == 0) return y;
            int h = ScalePx(32), rowGap = ScalePx(4);
            // With unscaled values, x 16, inner 300 and gap 6: colW is 147, the second column
            // starts at 169, and it stretches to the right edge with width 147.
            int colW = Math.Max(ScalePx(80), (inner - gap) / 2);
            for (int i = 0; i < visible.Count; i++)
            {
                int col = i % 2, row = i / 2;
                int bx = x + col * (colW + gap);
                int bw = col == 0 ? colW : Math.Max(ScalePx(80), x + inner - bx);
                visible[i].SetBounds(bx, y + row * (h + rowGap), bw, h);
            }
            // Rows round up, so three buttons take two rows.
            int rows = (visible.Count + 1) / 2;
            // Four buttons with h 32, rowGap 4 and gap 6 advance y by 2*32 + 4 + 6 = 74.
            return y + rows * h + (rows - 1) * rowGap + gap;
        }

        /// <summary>Caption above a field with real pixel bounds. Multiline fields keep their promised height.</summary>
        int PlaceCaptionField(Label caption, Control field, int x, int y,
            int inner, int gap, int fieldHeight)
        {
            // When both controls are hidden, y is returned unchanged and no space is used.
            if (!caption.Visible && !field.Visible) return y;
            if (caption.Visible)
            {
                int h = Math.Max(ScalePx(22), caption.Font.Height + ScalePx(4));
                caption.SetBounds(x, y, inner, h);
                y = caption.Bottom + ScalePx(2);
            }
            if (field.Visible)
            {
                int h = fieldHeight;
                // Single-line controls grow to their preferred height; multiline text boxes keep
                // the fieldHeight they were given, such as 48 for notes.
                if (field is not TextBox { Multiline: true })
                    h = Math.Max(fieldHeight, field.PreferredSize.Height);
                field.SetBounds(x, y, inner, h);
                y = field.Bottom + gap;
            }
            return y;
        }

        /// <summary>Kind caption and kind box with real pixel bounds below it.</summary>
        int PlaceKindRow(int x, int y, int inner, int gap)
        {
            // The row is skipped only when the caption, the kind box and the rights button are all
            // hidden.
            if (!LabelKindCaption.Visible && !ComboEditKind.Visible
                && (_rightsButton == null || !_rightsButton.Visible))
                return y;
            if (LabelKindCaption.Visible)
            {
                int h = Math.Max(ScalePx(22), LabelKindCaption.Font.Height + ScalePx(4));
                LabelKindCaption.SetBounds(x, y, inner, h);
                y = LabelKindCaption.Bottom + ScalePx(2);
            }
            int rowHeight = Math.Max(ScalePx(32), ComboEditKind.Height);
            bool showRights = _rightsButton != null && _rightsButton.Visible;
            if (showRights)
            {
                // The button is its text width plus 36, capped at the larger of 96 and half the
                // inner width, and never below 128. With inner 200, the cap is 100 and the floor
                // raises it to 128.
                int buttonWidth = TextRenderer.MeasureText(_rightsButton.Text, _rightsButton.Font).Width + ScalePx(36);
                buttonWidth = Math.Max(ScalePx(128), Math.Min(buttonWidth, Math.Max(ScalePx(96), inner / 2)));
                // The kind box gets the rest of the row, but never less than 120.
                int comboWidth = Math.Max(ScalePx(120), inner - buttonWidth - gap);
                if (ComboEditKind.Visible)
                    ComboEditKind.SetBounds(x, y, comboWidth, rowHeight);
                _rightsButton.SetBounds(x + comboWidth + gap, y, buttonWidth, rowHeight);
                // The next row starts below whichever of the two controls ends lower.
                y = Math.Max(ComboEditKind.Visible ? ComboEditKind.Bottom : y,
                    _rightsButton.Bottom) + gap;
            }
            else if (ComboEditKind.Visible)
            {
                ComboEditKind.SetBounds(x, y, inner, rowHeight);
                y = ComboEditKind.Bottom + gap;
            }
            return y;
        }
    }
}
