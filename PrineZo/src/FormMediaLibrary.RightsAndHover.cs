using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormMediaLibrary : Form
    {
        // One collection row; the count is shown only when asked for.
        private sealed class CollectionRow
        {
            public CollectionRow(MediaCollection collection, int count, bool showCount)
            {
                Collection = collection;
                Count = count;
                ShowCount = showCount;
            }

            public MediaCollection Collection { get; }

            public int Count { get; }

            public bool ShowCount { get; }

            public override string ToString()
            {
                return ShowCount
                    ? Collection.DisplayName + " (" + Count.ToString(System.Globalization.CultureInfo.CurrentCulture) + ")"
                    : Collection.DisplayName;
            }
        }

        // An intake file ready to surface as a card, with the prepared values needed to show it.
        private sealed class PendingFile
        {
            public PreparedMediaImage Image { get; init; }

            public PreparedMediaReference Reference { get; init; }
        }

        // A list row is the title (or the file name when there is no title) followed by the
        // original file name.
        private sealed class InboxLine
        {
            public InboxLine(MediaInboxItem item)
            {
                Item = item;
            }

            public MediaInboxItem Item { get; }

            public override string ToString()
            {
                string title = Item.Title.Length > 0
                    ? Item.Title
                    : Item.FileName;
                return title + "    " + Item.FileName;
            }
        }

        // Put a wide Play button on the left and Save on the right of one row. When the two cannot
        // fit inside the card, they split the room instead of overlapping.
        private int PlacePlayAndSave(int x, int y, int inner, int gap)
        {
            int rowHeight = Math.Max(ScalePx(40), ButtonSave.Height);
            int playWidth = Math.Max(ScalePx(120), TextRenderer.MeasureText(ButtonPlay.Text, ButtonPlay.Font).Width + ScalePx(28));
            int saveWidth = Math.Max(ScalePx(120), TextRenderer.MeasureText(ButtonSave.Text, ButtonSave.Font).Width + ScalePx(28));

            // The download button shares Save's slot, so the slot grows to fit it while it is shown.
            if (_downloadBackground != null && _downloadBackground.Visible)
            {
                int desire = TextRenderer.MeasureText(_downloadBackground.Text, _downloadBackground.Font).Width + ScalePx(28);
                saveWidth = Math.Max(saveWidth, desire);
            }

            // When both buttons at their wanted widths plus the gap overflow the card, each takes
            // about half. For example, inner 220 and gap 8 give Play 106 and Save 106, so Save
            // ends flush with the right edge.
            if (playWidth + saveWidth + gap > inner)
            {
                // The 96 design-pixel floor can still make the two overlap on a very narrow card;
                // the halves only win while they stay above it.
                playWidth = Math.Max(ScalePx(96), (inner - gap) / 2);
                saveWidth = Math.Max(ScalePx(96), inner - gap - playWidth);
            }

            ButtonPlay.SetBounds(x, y, playWidth, rowHeight);
            // Save is right-aligned to the card's inner edge rather than placed after Play, so any
            // spare room falls between the two.
            int saveX = x + inner - saveWidth;
            ButtonSave.SetBounds(saveX, y, saveWidth, rowHeight);
            if (_downloadBackground != null)
            {
                _downloadBackground.SetBounds(saveX, y, saveWidth, rowHeight);
            }
            // The next row starts below Save. Play has the same top and height, so its bottom is
            // the same.
            return ButtonSave.Bottom + gap;
        }

        // Narrow any visible editor child that sticks out past the card's right edge. The previews
        // are left alone, and all other child sizes stay exactly as they are.
        private void FitPreviewChildren()
        {
            // Nothing to fit before the editor card exists, so a call during early construction is
            // a no-op.
            if (CardEditor == null)
            {
                return;
            }
            // The 8 pixels keep a narrowed child clear of the card's right border.
            int limit = CardEditor.ClientSize.Width - 8;
            // Below 40 pixels the card is too narrow for any useful fit, so the children are left
            // alone rather than crushed.
            if (limit < 40)
            {
                return;
            }
            foreach (Control child in CardEditor.Controls)
            {
                if (child == null || child.IsDisposed || !child.Visible || child.Width < 2)
                {
                    continue;
                }
                if (child == PicturePreview || child == _slideThumb || child == _clipView)
                {
                    continue;
                }
                // Only a child that straddles the edge is narrowed; one lying wholly past it keeps
                // its width, since shrinking it would go negative.
                if (child.Right > limit && child.Left < limit)
                {
                    // The 24 pixel floor keeps a narrowed child visible and clickable. For
                    // example, a child at Left 300 with limit 310 gets 24, not 10.
                    child.Width = Math.Max(24, limit - child.Left);
                }
            }
        }

        // Scale a design pixel measurement to the user's Windows text size.
        private int ScalePx(int designPixels)
        {
            // The result is at least 1, so a small design value never collapses to a zero-size
            // bound. At 150% scaling, 40 becomes 60.
            return Math.Max(1, (int)Math.Round(designPixels * CurrentScale()));
        }

        // The factor Windows resized this form by, read from the AutoScale measurements, never
        // below one so everything keeps its designed room.
        private float CurrentScale()
        {
            float scale = 1f;
            // A zero design width would divide by zero, so the scale stays 1 in that case.
            if (AutoScaleDimensions.Width > 0)
            {
                scale = CurrentAutoScaleDimensions.Width / AutoScaleDimensions.Width;
            }
            // A factor below one is raised to one, so fonts smaller than design never shrink the
            // layout below its designed room.
            return scale < 1f ? 1f : scale;
        }

        // A text size change moves the layout, so the stored closed geometry must move with it.
        private void ScaleClosedBounds(float ratio)
        {
            // The scaled rectangles are built in a separate map first, because writing into
            // _closedBounds while enumerating it would throw.
            Dictionary<Control, Rectangle> scaled = new Dictionary<Control, Rectangle>(_closedBounds.Count);
            foreach (KeyValuePair<Control, Rectangle> entry in _closedBounds)
            {
                Rectangle bounds = entry.Value;
                // Each edge is rounded on its own, so a rectangle can gain or lose a pixel. For
                // example, X 10 at ratio 1.25 gives 12.5, which rounds to 12.
                scaled[entry.Key] = new Rectangle((int)Math.Round(bounds.X * ratio),
                                                  (int)Math.Round(bounds.Y * ratio),
                                                  (int)Math.Round(bounds.Width * ratio),
                                                  (int)Math.Round(bounds.Height * ratio));
            }
            _closedBounds.Clear();
            foreach (KeyValuePair<Control, Rectangle> entry in scaled)
            {
                _closedBounds[entry.Key] = entry.Value;
            }
        }

        // Place one label beside its field at the given y, returning the y to use for the next row.
        private int PlaceLabeled(Label label, Control field, int x, int y, int inner)
        {
            if (label == null || field == null)
            {
                return y;
            }
            int labelWidth = TextRenderer.MeasureText(label.Text, label.Font).Width + ScalePx(16);
            // The label is kept between 64 design pixels and whatever leaves the field 120, but
            // the 64 floor wins on a narrow card.
            labelWidth = Math.Min(Math.Max(ScalePx(64), labelWidth), Math.Max(ScalePx(64), inner - ScalePx(120)));
            int textHeight = TextRenderer.MeasureText(label.Text, label.Font).Height;
            // The row is at least 32 design pixels and tall enough for both the label text with
            // padding and the field's own preferred height.
            int rowHeight = Math.Max(ScalePx(32), Math.Max(textHeight + ScalePx(8), field.PreferredSize.Height));
            int fieldX = x + labelWidth + ScalePx(8);
            field.SetBounds(fieldX, y, Math.Max(ScalePx(80), inner - labelWidth - ScalePx(8)), rowHeight);
            // The field may refuse the requested height, as a single-line box can, so the label is
            // sized to the height the field actually took.
            int bandHeight = Math.Max(rowHeight, field.Height);
            label.SetBounds(x, y, labelWidth, bandHeight);
            return Math.Max(label.Bottom, field.Bottom) + ScalePx(8);
        }

        // Lay out the rights toggles: people and minor side by side when they fit, each on its own
        // line otherwise, then the release toggle below. Returns the next y.
        private int PlaceToggleRow(int x, int y, int inner)
        {
            if (_people == null || _minor == null || _release == null)
            {
                return y;
            }
            Size peopleSize = _people.GetPreferredSize(new Size(inner, 0));
            Size minorSize = _minor.GetPreferredSize(new Size(inner, 0));
            int rowHeight = Math.Max(peopleSize.Height, minorSize.Height);
            int gap = ScalePx(8);
            int joined = peopleSize.Width + minorSize.Width + gap;
            // Both toggles fit side by side only when their widths plus one gap fit inside the
            // card; otherwise each gets its own full-width line.
            if (joined <= inner)
            {
                _people.SetBounds(x, y, peopleSize.Width, rowHeight);
                _minor.SetBounds(x + peopleSize.Width + gap, y, minorSize.Width, rowHeight);
                y = _people.Bottom + ScalePx(4);
            }
            else
            {
                _people.SetBounds(x, y, inner, peopleSize.Height);
                y = _people.Bottom + ScalePx(4);
                _minor.SetBounds(x, y, inner, minorSize.Height);
                y = _minor.Bottom + ScalePx(4);
            }
            Size releaseSize = _release.GetPreferredSize(new Size(inner, 0));
            // The release toggle is at least 40 design pixels wide and never wider than the card.
            int releaseWidth = Math.Min(inner, Math.Max(releaseSize.Width, ScalePx(40)));
            _release.SetBounds(x, y, releaseWidth, releaseSize.Height);
            return _release.Bottom + ScalePx(6);
        }

        // Lay out the expiry row: month/day, four-digit year, and a calendar picker.
        // Returns the next y, or the unchanged y when the controls were not provided.
        private int PlaceExpiryRow(int x, int y, int inner)
        {
            if (_labelExpires == null || _expiresMonth == null || _expiresYear == null || _expiresPick == null)
            {
                return y;
            }
            int controlHeight = Math.Max(ScalePx(34), _expiresYear.PreferredHeight);
            int labelWidth = TextRenderer.MeasureText(_labelExpires.Text, _labelExpires.Font).Width + ScalePx(16);
            int pickWidth = ScalePx(40);
            int yearWidth = ScalePx(112);
            int gap = ScalePx(6);
            // The month box takes whatever is left after the label, year, picker and three gaps.
            int monthWidth = inner - labelWidth - yearWidth - pickWidth - gap * 3;
            // When that leftover falls under 88, the month keeps 88 and the year gives way
            // instead, down to 96. The row can then run past the card on a very narrow layout.
            if (monthWidth < ScalePx(88))
            {
                monthWidth = ScalePx(88);
                yearWidth = Math.Max(ScalePx(96), inner - labelWidth - monthWidth - pickWidth - gap * 3);
            }
            _labelExpires.SetBounds(x, y, labelWidth, controlHeight);
            int cursor = x + labelWidth + gap;
            _expiresMonth.SetBounds(cursor, y, monthWidth, controlHeight);
            cursor += monthWidth + gap;
            _expiresYear.SetBounds(cursor, y, yearWidth, controlHeight);
            cursor += yearWidth + gap;
            _expiresPick.SetBounds(cursor, y, pickWidth, controlHeight);
            int rowBottom = Math.Max(_labelExpires.Bottom, Math.Max(_expiresMonth.Bottom,
                Math.Max(_expiresYear.Bottom, _expiresPick.Bottom)));
            return rowBottom + ScalePx(8);
        }

        // Let the user pick the expiry from a calendar and write it back into the month/day and
        // year boxes.
        private void PickExpiryDate()
        {
            if (_expiresMonth == null || _expiresYear == null)
            {
                return;
            }
            using (Form dialog = new Form())
            {
                dialog.Name = "FormMediaExpires";
                dialog.Text = Strings.Get("Media_LabelExpires");
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ClientSize = new Size(300, 280);
                dialog.MinimizeBox = false;
                dialog.MaximizeBox = false;
                dialog.ShowInTaskbar = false;
                dialog.BackColor = Color.White;
                dialog.ForeColor = RockTheme.Label;
                MonthCalendar calendar = new MonthCalendar();
                calendar.Name = "MediaExpiresCalendar";
                calendar.MaxSelectionCount = 1;
                calendar.Location = new Point(12, 12);
                DateTime parsed;
                // A date that fails to parse, or parses to MinValue, leaves the calendar on its
                // own default date instead of a bogus one.
                if (MediaExpiryDate.TryParse(_expiresMonth.Text, (int)_expiresYear.Value, out parsed) && parsed != DateTime.MinValue)
                {
                    calendar.SetDate(parsed);
                }
                LorleVelToolTips.Set(calendar, "Media_ExpiresCalendar_ToolTip", false);
                RockPillButton accept = new RockPillButton();
                accept.Name = "ButtonUseMediaExpires";
                accept.Text = Strings.Get("Media_ExpiresUseDate");
                accept.Location = new Point(12, 220);
                accept.Size = new Size(240, 40);
                accept.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Bold);
                accept.CenterText = true;
                accept.ForeColor = Color.White;
                accept.SetChromeFace(Color.FromArgb(29, 78, 216));
                accept.DialogResult = DialogResult.OK;
                LorleVelToolTips.Set(accept, "Media_ExpiresUseDate_ToolTip", false);
                dialog.Controls.Add(calendar);
                dialog.Controls.Add(accept);
                dialog.AcceptButton = accept;
                if (OwnedDialog.ShowDialogInFront(this, dialog) != DialogResult.OK)
                {
                    return;
                }
                // The calendar allows only one selected date, so SelectionStart is the chosen day.
                DateTime selected = calendar.SelectionStart.Date;
                _expiresMonth.Text = MediaExpiryDate.MonthDay(selected);
                // The year is clamped into the year box's range, because setting a Value outside
                // Minimum or Maximum throws.
                _expiresYear.Value = Math.Min(_expiresYear.Maximum, Math.Max(_expiresYear.Minimum, selected.Year));
            }
        }

        private void AttachRights(List<MediaItem> items)
        {
            // Screen samples and empty lists never touch the database.
            if (_screenSample || items == null || items.Count == 0)
            {
                return;
            }
            try
            {
                // All rights are loaded in one call and matched by id. Items without a record keep
                // whatever Rights they already had.
                Dictionary<int, MediaRights> all = _database.LoadRights();
                foreach (var item in items)
                {
                    if (all.TryGetValue(item.Id, out MediaRights rights))
                    {
                        item.Rights = rights;
                    }
                }
            }
            catch (Exception ex)
            {
                // A load failure is only logged; the items go on showing without rights rather
                // than failing the whole view.
                SimpleFileLogger.LogError("Could not attach media rights.", ex);
            }
        }

        // Put one item's rights onto the form controls (empty record when the item has none), and
        // remember the committed license so a no-op pick still saves as nothing instead of None.
        private void ShowRights(MediaRights rights)
        {
            if (_license == null || _credit == null || _people == null || _minor == null
                || _release == null || _expiresMonth == null || _expiresYear == null || _uses == null)
            {
                return;
            }
            MediaRights value = rights != null ? rights : new MediaRights();
            // The committed index is recorded before SelectedIndex is set, so a change handler
            // fired by that assignment already sees the new baseline.
            _committedLicenseIndex = LicenseIndex(value.License);
            _license.SelectedIndex = _committedLicenseIndex;
            _credit.Text = value.Credit;
            _people.Checked = value.PeopleShown;
            _minor.Checked = value.MinorShown;
            _release.Checked = value.ReleaseOnFile;
            if (value.Expires.HasValue)
            {
                _expiresMonth.Text = MediaExpiryDate.MonthDay(value.Expires.Value);
                decimal year = value.Expires.Value.Year;
                _expiresYear.Value = Math.Min(_expiresYear.Maximum, Math.Max(_expiresYear.Minimum, year));
            }
            else
            {
                _expiresMonth.Text = string.Empty;
                // With no expiry, the month box is cleared and the year box shows this year,
                // clamped into its range. The year alone does not make an expiry, because
                // ReadRightsFromForm needs a parsed date.
                _expiresYear.Value = Math.Min(_expiresYear.Maximum, Math.Max(_expiresYear.Minimum, (decimal)DateTime.Today.Year));
            }
            _uses.Text = MediaTagText.Join(value.AllowedUses);
        }

        // Read the form back into one rights record. The license to save is decided against the
        // committed license, so an abandoned pick cannot silently erase a real record.
        private MediaRights ReadRightsFromForm()
        {
            MediaRights rights = new MediaRights();
            if (_license == null || _credit == null || _people == null || _minor == null
                || _release == null || _expiresMonth == null || _expiresYear == null || _uses == null)
            {
                return rights;
            }
            // LicenseToSave weighs the current pick against the committed one, so leaving the list
            // untouched does not write a different license.
            int licenseIndex = MediaRightsRead.LicenseToSave(_license.SelectedIndex, _committedLicenseIndex);
            rights.License = MediaRights.Licenses[licenseIndex];
            rights.Credit = _credit.Text.Trim();
            rights.PeopleShown = _people.Checked;
            rights.MinorShown = _minor.Checked;
            rights.ReleaseOnFile = _release.Checked;
            DateTime expires;
            // An expiry is stored only when month/day and year parse to a real date; otherwise
            // Expires stays unset.
            if (MediaExpiryDate.TryParse(_expiresMonth.Text, (int)_expiresYear.Value, out expires) && expires != DateTime.MinValue)
            {
                rights.Expires = expires;
            }
            rights.AllowedUses = MediaTagText.Parse(_uses.Text).ToList();
            return rights;
        }

        // A partial expiry is a helper error, not an editable value for the item.
        private bool ExpiryIsValid(out string problem)
        {
            problem = string.Empty;
            if (_expiresMonth == null || _expiresYear == null)
            {
                return true;
            }
            DateTime expires;
            // Whatever TryParse accepts counts as valid, including the MinValue case that the read
            // and show paths treat as no expiry.
            if (MediaExpiryDate.TryParse(_expiresMonth.Text, (int)_expiresYear.Value, out expires))
            {
                return true;
            }
            problem = Strings.Get("Media_ExpiresInvalid");
            return false;
        }

        // The license's position in the vocabulary, matched case-insensitively; unknown is 0.
        private static int LicenseIndex(string license)
        {
            string value = (license ?? string.Empty).Trim();
            // "Church owned" without the hyphen is mapped to the vocabulary spelling before
            // matching.
            if (value.Equals("Church owned", StringComparison.OrdinalIgnoreCase))
            {
                value = "Church-owned";
            }
            for (int index = 0; index < MediaRights.Licenses.Length; index++)
            {
                if (String.Equals(MediaRights.Licenses[index], value, StringComparison.OrdinalIgnoreCase))
                {
                    return index;
                }
            }
            // An unknown, empty or null license maps to index 0, the first vocabulary entry.
            return 0;
        }

        // The one inline warning line: empty when the rights raise no question, and shown only
        // while the rights section is open.
        private void ShowRightsWarning(MediaRights rights)
        {
            if (_rightsWarning == null)
            {
                return;
            }
            string key = MediaRightsRules.WarningKey(rights, DateTime.Today);
            _rightsWarning.Text = key.Length == 0 ? string.Empty : Strings.Get(key);
            // The text is still set while the section is closed, so opening it later shows the
            // current warning without asking again.
            _rightsWarning.Visible = key.Length > 0 && _rightsOpen;
            if (_rightsOpen)
            {
                // Showing or hiding the warning changes the section's height, so the open layout
                // is redone.
                PlaceRightsLayout();
            }
        }

        // The shared hover preview: one picture reused from card to card, placed beside the
        // hovered tile, and a timer that delays it.
        private void BuildHover()
        {
            _hoverPreview = new PictureBox();
            _hoverPreview.Name = "PictureMediaHover";
            _hoverPreview.Size = new Size(240, 160);
            _hoverPreview.SizeMode = PictureBoxSizeMode.Zoom;
            _hoverPreview.BackColor = Color.White;
            _hoverPreview.BorderStyle = BorderStyle.FixedSingle;
            _hoverPreview.Visible = false;
            PanelBody.Controls.Add(_hoverPreview);
            _hoverTimer = new System.Windows.Forms.Timer();
            // Tiles appear only after the pointer rests 400 milliseconds, so quick sweeps across
            // the grid show no preview.
            _hoverTimer.Interval = 400;
            _hoverTimer.Tick += delegate(object s, EventArgs ev)
            {
                _hoverTimer.Stop();
                ShowHover();
            };
            // The timer is stopped on close, so a pending tick never reaches a closed form.
            FormClosed += delegate(object s, FormClosedEventArgs ev) { _hoverTimer.Stop(); };
        }

        // Re-arm the timer for the card under the pointer. Cheap enough to call on every mouse move.
        private void ArmHover(ThumbCard card)
        {
            _hoverCard = card;
            if (_hoverTimer == null)
            {
                return;
            }
            // Stop then Start restarts the full delay, so the preview waits until the pointer
            // settles.
            _hoverTimer.Stop();
            _hoverTimer.Start();
        }

        // Called from a card's MouseLeave. Ignored when the pointer merely moved onto one of the
        // card's own children.
        private void LeaveHover(ThumbCard card)
        {
            // MouseLeave also fires when the pointer moves onto a child control. The cursor test
            // keeps the preview while the pointer is still over the card.
            if (card.ClientRectangle.Contains(card.PointToClient(Cursor.Position)))
            {
                return;
            }
            if (_hoverTimer != null)
            {
                _hoverTimer.Stop();
            }
            _hoverCard = null;
            if (_hoverPreview != null)
            {
                _hoverPreview.Visible = false;
            }
        }

        private void ShowHover()
        {
            if (_hoverPreview == null || _hoverCard == null || _hoverCard.IsDisposed)
            {
                return;
            }
            // The pointer may have left during the delay without a MouseLeave reaching this card,
            // so the position is checked again before showing.
            if (!_hoverCard.ClientRectangle.Contains(_hoverCard.PointToClient(Cursor.Position)))
            {
                return;
            }
            Image shown = _hoverCard.HoverImage;
            if (shown == null)
            {
                return;
            }
            Image previous = _hoverPreview.Image;
            // The preview holds its own copy, so the card can dispose or replace its picture
            // without breaking the preview. The old copy is disposed only after the new one is
            // assigned.
            _hoverPreview.Image = new Bitmap(shown);
            if (previous != null)
            {
                previous.Dispose();
            }
            Point cardScreen = _hoverCard.PointToScreen(Point.Empty);
            Point origin = PanelBody.PointToClient(cardScreen);
            int x = origin.X + _hoverCard.Width + 8;
            // The preview goes to the card's right, and flips to the left when it would overflow.
            // It is never placed closer than 8 pixels to the body's left edge.
            if (x + _hoverPreview.Width > PanelBody.ClientSize.Width)
            {
                x = Math.Max(8, origin.X - _hoverPreview.Width - 8);
            }
            int y = Math.Max(8, origin.Y);
            if (y + _hoverPreview.Height > PanelBody.ClientSize.Height)
            {
                // A tall preview against a short body still lands inside it, a little higher.
                y = Math.Max(8, PanelBody.ClientSize.Height - _hoverPreview.Height - 8);
            }
            _hoverPreview.Location = new Point(x, y);
            _hoverPreview.Visible = true;
            _hoverPreview.BringToFront();
        }

        private static readonly TimeSpan CatalogTtl = TimeSpan.FromMinutes(2);

        private void AttachWorshipPlanner()
        {
        }

        // Open the Worship Planner in its screenshot state.
        private void ShowWorshipPlannerForScreenshot_Click(object sender, EventArgs e)
        {
            FormWorshipPlanner.ShowForScreenshot(this);
        }

        // One tile in the library grid: picture, title, a status badge and a kind badge.
        private sealed partial class ThumbCard : Panel
        {
            private readonly PictureBox _picture;
            private readonly Label _label;
            private readonly Label _badge;
            private readonly Panel _kindBadge;
            private bool _selected;
            private bool _arm;
            private bool _dimmed;
            private Image _colorImage;
            private Point _armScreen;
            private byte[] _shownBytes = Array.Empty<byte>();
            private string _kindName = "other";

            public ThumbCard(MediaItem item)
            {
                Item = item;
                Size = new Size(168, 150);
                Margin = new Padding(6);
                BackColor = Color.White;
                AllowDrop = true;
                Cursor = Cursors.Hand;

                _picture = new PictureBox();
                _picture.Location = new Point(8, 8);
                _picture.Size = new Size(152, 96);
                _picture.SizeMode = PictureBoxSizeMode.Zoom;
                _picture.BackColor = Color.White;
                _picture.AllowDrop = true;

                _label = new Label();
                _label.Text = item.Title;
                _label.Location = new Point(8, 108);
                _label.Size = new Size(152, 36);
                _label.TextAlign = ContentAlignment.TopCenter;
                _label.AutoEllipsis = true;
                _label.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                _label.ForeColor = RockTheme.Label;
                _label.BackColor = Color.White;
                _label.AllowDrop = true;

                // Paint order decides which control is on top at overlaps: picture and label stay
                // below the kind badge; the text badge sits above it.
                RememberStill(item.Thumbnail);

                Controls.Add(_picture);
                Controls.Add(_label);

                _badge = new Label();
                _badge.Name = "LabelMediaBadge";
                _badge.AutoSize = false;
                _badge.Visible = false;
                _badge.Location = new Point(12, 12);
                _badge.Size = new Size(88, 22);
                _badge.TextAlign = ContentAlignment.MiddleCenter;
                _badge.Font = new Font("Segoe UI Semibold", 8f);
                _badge.BackColor = Color.FromArgb(255, 210, 63);
                _badge.ForeColor = Color.Black;
                Controls.Add(_badge);

                _kindBadge = new Panel();
                _kindBadge.Name = "PanelKindBadge";
                _kindBadge.Size = new Size(26, 26);
                _kindBadge.Location = new Point(130, 74);
                _kindBadge.BackColor = MediaTileGlyph.Face;
                _kindBadge.Paint += delegate(object s, PaintEventArgs e)
                {
                    MediaTileGlyph.Paint(e.Graphics, _kindBadge.ClientRectangle, _kindName);
                };
                Controls.Add(_kindBadge);
                ApplyKind();
                // BringToFront order sets the stack: the kind badge goes above the picture, then
                // the text badge above everything.
                _kindBadge.BringToFront();
                _badge.BringToFront();

                Click += OnActivate;
                _picture.Click += OnActivate;
                _label.Click += OnActivate;
                _kindBadge.Click += OnActivate;

                DoubleClick += OnChoose;
                _picture.DoubleClick += OnChoose;
                _label.DoubleClick += OnChoose;
                _kindBadge.DoubleClick += OnChoose;

                // A drag can start from the card or any of its parts.
                MouseDown += ArmDrag;
                _kindBadge.MouseDown += ArmDrag;
                _kindBadge.MouseMove += MoveDrag;
                _kindBadge.MouseUp += ReleaseDrag;
                MouseMove += MoveDrag;
                MouseUp += ReleaseDrag;

                // A mouse-up on any part of the card can ask for a season.
                MouseUp += SeasonClick;
                _picture.MouseUp += SeasonClick;
                _label.MouseUp += SeasonClick;
                _kindBadge.MouseUp += SeasonClick;

                _picture.MouseDown += ArmDrag;
                _picture.MouseMove += MoveDrag;
                _picture.MouseUp += ReleaseDrag;
                _label.MouseDown += ArmDrag;
                _label.MouseMove += MoveDrag;
                _label.MouseUp += ReleaseDrag;

            }

            public event EventHandler Selected;

            public event EventHandler ChooseRequested;

            public event EventHandler DragRequested;

            // Request for a season suggestion; empty text clears it.
            public event EventHandler SeasonRequested;

            public MediaItem Item { get; private set; }

            // Refresh the on-screen picture and label. Label always updates; the picture is reread
            // only when asked, so a drag or select never costs the tile a reload.
            public void Show(MediaItem item, bool refreshImage)
            {
                Item = item;
                _label.Text = item.Title;
                ApplyKind();
                // An item without thumbnail bytes keeps the current picture instead of going
                // blank.
                if (!refreshImage || item.Thumbnail.Length == 0)
                {
                    return;
                }
                RememberStill(item.Thumbnail);
            }

            // The shared preview copies this and only reads it.
            public Image HoverImage
            {
                get { return _picture.Image; }
            }

            // The bytes of the still on screen.
            public byte[] ShownBytes
            {
                get { return _shownBytes; }
            }

            // The id of the item this card shows.
            public int ItemId
            {
                get { return Item.Id; }
            }

            // Accept a drag anywhere on the card, not only on its picture, so a drop aimed at the
            // caption still reaches this item instead of falling through to the grid behind it.
            public void WireDrop(DragEventHandler enter, DragEventHandler drop)
            {
                DragEnter += enter;
                DragDrop += drop;
                _picture.DragEnter += enter;
                _picture.DragDrop += drop;
                _label.DragEnter += enter;
                _label.DragDrop += drop;
            }

            // Show or clear the tile's small status text in the picture's corner.
            public void SetBadge(string text)
            {
                _badge.Text = text ?? string.Empty;
                _badge.Visible = _badge.Text.Length > 0;
                if (_badge.Visible)
                {
                    Size measured = TextRenderer.MeasureText(_badge.Text, _badge.Font);
                    // The badge is at least 44 pixels wide and never wider than the picture minus
                    // 8, so it stays inside the picture's corner.
                    int wide = Math.Min(_picture.Width - 8, Math.Max(44, measured.Width + 10));
                    _badge.Size = new Size(wide, 22);
                }
                _badge.Location = new Point(_picture.Left + 4, _picture.Top + 4);
                _kindBadge.BringToFront();
                _badge.BringToFront();
            }

            public void ApplyBin(MediaLibraryLayout.MediaBinTile tile)
            {
                // A tile smaller than 40px either way is not applied.
                if (tile.CardWidth < 40 || tile.CardHeight < 40)
                {
                    return;
                }
                Size = new Size(tile.CardWidth, tile.CardHeight);
                Margin = new Padding(6);
                _picture.Bounds = tile.Picture;
                _label.Bounds = tile.Title;
                _kindBadge.Bounds = tile.KindBadge;
                if (_badge.Visible)
                {
                    // Reapplying the text resizes the visible badge against the new picture width.
                    SetBadge(_badge.Text);
                }
                else
                {
                    _badge.Location = new Point(_picture.Left + 4, _picture.Top + 4);
                }
                _kindBadge.BringToFront();
                _badge.BringToFront();
            }

            private void ApplyKind()
            {
                _kindName = MediaTileGlyph.Classify(Item);
                LorleVelToolTips.Set(_kindBadge, MediaTileGlyph.ToolTipKey(_kindName), true);
                _kindBadge.Invalidate();
            }

            // Gray the card's caption and its picture together.
            public void SetDimmed(bool dimmed)
            {
                _dimmed = dimmed;
                _label.ForeColor = dimmed ? RockTheme.LabelDisabled : RockTheme.Label;
                ApplyDim();
                Invalidate();
            }

            // Show a new picture from its bytes; unreadable bytes keep the current picture.
            public void SetImage(byte[] bytes)
            {
                RememberStill(bytes);
            }

            // Turn picture bytes into the displayed bitmap, its gray version when dimmed, and the
            // last-shown bytes. A decode failure changes nothing.
            private void RememberStill(byte[] bytes)
            {
                if (bytes == null || bytes.Length == 0)
                {
                    return;
                }
                try
                {
                    using (MemoryStream stream = new MemoryStream(bytes, false))
                    using (Image decoded = Image.FromStream(stream, false, false))
                    {
                        // The bitmap is copied out of the decoded image, because Image.FromStream
                        // needs its stream to stay open and both are disposed here.
                        Image newImage = new Bitmap(decoded);
                        Image oldImage = _picture.Image;
                        Image oldColor = _colorImage;
                        _colorImage = null;
                        _picture.Image = newImage;
                        _shownBytes = bytes;
                        // The old images are disposed only after the new one is assigned. The
                        // ReferenceEquals checks keep one bitmap from being disposed twice, or
                        // disposed while still in use.
                        if (oldColor != null && !ReferenceEquals(oldColor, newImage))
                        {
                            oldColor.Dispose();
                        }
                        if (oldImage != null && !ReferenceEquals(oldImage, newImage) && !ReferenceEquals(oldImage, oldColor))
                        {
                            oldImage.Dispose();
                        }
                        // When dimmed, the color original is kept in _colorImage and a gray copy
                        // is shown, so undimming can restore it.
                        if (_dimmed)
                        {
                            _colorImage = newImage;
                            _picture.Image = GrayCopy(newImage);
                        }
                    }
                }
                catch (Exception)
                {
                    // An unreadable still keeps the current picture.
                }
            }
        }
    }
}
