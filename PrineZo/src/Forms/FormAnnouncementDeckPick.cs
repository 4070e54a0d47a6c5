/*
 * Lets the user pick one entry from a caption list and previews the highlighted entry as a
 * rendered text card. The constructor fills the list in caption order, so a list index is also an
 * index into _captions, and selecting row 0 at the end draws the first card through the
 * SelectedIndexChanged handler. ShowSelection renders a fresh card each time the highlight moves
 * and swaps it into the picture box; OnFormClosed disposes the last one. Use closes with OK only
 * when a row is highlighted, after which the caller reads SelectedIndex; Close and Escape return
 * Cancel. Arrange, rerun on each resize, keeps the preview at 16:9 beside the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using global::PrineZo.HelpForms;
using global::PrineZo.UI;

namespace PrineZo.Forms
{
    /// <summary>
    /// Shows a list of captions on the left and a rendered text card of the
    /// highlighted caption on the right. The pastor picks one entry.
    /// </summary>
    public class FormAnnouncementDeckPick : Form
    {
        /// <summary>
        /// Kept after the list is filled so ShowSelection can map the highlighted row back to its
        /// caption text.
        /// </summary>
        private readonly IReadOnlyList<string> _captions;
        /// <summary>
        /// Remembered so ApplyCaptureLanguage and the empty-selection message keep the picture
        /// wording instead of the slide wording.
        /// </summary>
        private readonly bool _usePicture;
        private readonly Panel _body;
        private readonly RockPillButton _use;
        private readonly PrineZo.UI.RockBottomBar _bar;
        private readonly Label _lead;
        private readonly ListBox _list;
        private readonly PictureBox _picture;
        private readonly RockPillButton _help;
        private readonly RockPillButton _close;

        /// <summary>
        /// Builds the picker for the caption list the caller hands over.
        /// </summary>
        /// <param name="captions">The captions, one per picture or slide, in deck order.</param>
        /// <param name="usePicture">True for a list of pictures, so the wording speaks of pictures instead of slides.</param>
        public FormAnnouncementDeckPick(IReadOnlyList<string> captions, bool usePicture)
        {
            // A null list is treated as empty: the list stays blank, no row is highlighted and Use
            // only shows the need-a-selection message.
            _captions = captions ?? Array.Empty<string>();
            _usePicture = usePicture;

            Text = Strings.Get("AnnouncementDeckPick_Form_Text");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(1000, 700);
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            Name = "FormAnnouncementDeckPick";

            PrineZo.UI.RockHeaderBar header = new PrineZo.UI.RockHeaderBar
            {
                Dock = DockStyle.Top,
                Height = 64,
                Name = "RockHeaderBar"
            };

            Label brandLabel = new Label
            {
                Name = "LabelBrand",
                Text = Strings.Get("AnnouncementDeckPick_LabelBrand_Text"),
                Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point),
                ForeColor = RockTheme.HeaderText,
                Location = new Point(20, 16),
                Size = new Size(220, 32),
                TextAlign = ContentAlignment.MiddleLeft
            };

            Label pageTitleLabel = new Label
            {
                Name = "LabelPageTitle",
                Text = Strings.Get("AnnouncementDeckPick_LabelPageTitle_Text"),
                Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point),
                ForeColor = RockTheme.HeaderText,
                Location = new Point(250, 14),
                Size = new Size(720, 36),
                TextAlign = ContentAlignment.MiddleLeft
            };

            header.Controls.Add(brandLabel);
            header.Controls.Add(pageTitleLabel);

            _body = new Panel
            {
                Name = "PanelBody",
                Dock = DockStyle.Fill,
                BackColor = RockTheme.Page
            };

            _lead = new Label
            {
                Name = "LabelLead",
                Text = Strings.Get(usePicture ? "AnnouncementDeckPick_LabelLeadPicture" : "AnnouncementDeckPick_LabelLead_Text"),
                Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point),
                ForeColor = RockTheme.Label,
                Location = new Point(24, 12),
                Size = new Size(940, 40)
            };

            // IntegralHeight is off so the list takes the exact height Arrange gives it instead of
            // snapping to whole rows.
            _list = new ListBox
            {
                Name = "ListSlides",
                Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point),
                IntegralHeight = false,
                Location = new Point(24, 60),
                Size = new Size(420, 480)
            };
            // A list of pictures gets the picture wording in its tooltip.
            if (usePicture)
            {
                LorleVelToolTips.Set(_list, "AnnouncementDeckPick_ListPictures_ToolTip", false);
            }
            else
            {
                LorleVelToolTips.Set(_list, "AnnouncementDeckPick_ListSlides_ToolTip", false);
            }
            // Rows are added in caption order with no sorting, which keeps list index and caption
            // index equal.
            foreach (string c in _captions)
            {
                _list.Items.Add(c);
            }
            // Hooked before the first selection is set below, so setting row 0 draws the first
            // card; _picture is created before that point, which ShowSelection needs.
            _list.SelectedIndexChanged += (_, _) => ShowSelection();

            // Black fills the space around the card, and Zoom keeps the card's aspect ratio if the
            // box Arrange gives is not exactly 16:9.
            _picture = new PictureBox
            {
                Name = "PictureChoice",
                BackColor = Color.Black,
                SizeMode = PictureBoxSizeMode.Zoom,
                Location = new Point(460, 60),
                Size = new Size(480, 270)
            };

            _body.Controls.Add(_lead);
            _body.Controls.Add(_list);
            _body.Controls.Add(_picture);

            _bar = new PrineZo.UI.RockBottomBar
            {
                Dock = DockStyle.Bottom,
                Height = 72,
                Name = "RockBottomBar"
            };

            // Picture or slide wording is chosen by the same flag as the lead.
            _use = new RockPillButton
            {
                Name = "ButtonUse",
                Text = Strings.Get(usePicture ? "AnnouncementDeckPick_ButtonUsePicture_Text" : "AnnouncementDeckPick_ButtonUse_Text"),
                CenterText = true,
                IsPrimary = true,
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point),
                Size = new Size(280, 48)
            };
            if (usePicture)
            {
                LorleVelToolTips.Set(_use, "AnnouncementDeckPick_ButtonUsePicture_ToolTip", false);
            }
            else
            {
                LorleVelToolTips.Set(_use, "AnnouncementDeckPick_ButtonUse_ToolTip", false);
            }
            _use.Click += ButtonUse_Click;

            _help = new RockPillButton
            {
                Name = "ButtonHelp",
                Text = Strings.Get("AnnouncementDeckPick_ButtonHelp_Text"),
                CenterText = true,
                IsDanger = true,
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point),
                Size = new Size(120, 48)
            };
            LorleVelToolTips.Set(_help, "AnnouncementDeckPick_ButtonHelp_ToolTip", false);
            // Opens help owned by this dialog, with the window title and the help text for
            // picking.
            _help.Click += (_, _) => FormGeneralHelp.Show(this, Text, Strings.Get("AnnouncementDeckPick_Help"), "Announcements", null, null);

            _close = new RockPillButton
            {
                Name = "ButtonClose",
                Text = Strings.Get("AnnouncementDeckPick_ButtonClose_Text"),
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point),
                Size = new Size(160, 48)
            };
            LorleVelToolTips.Set(_close, "AnnouncementDeckPick_ButtonClose_ToolTip", false);
            _close.Click += (_, _) =>
            {
                // Cancel tells the caller to ignore SelectedIndex.
                DialogResult = DialogResult.Cancel;
                Close();
            };

            _bar.Controls.Add(_use);
            _bar.Controls.Add(_help);
            _bar.Controls.Add(_close);

            Controls.Add(_body);
            Controls.Add(_bar);
            Controls.Add(header);

            // Enter runs ButtonUse_Click with its selection check; Escape clicks Close.
            AcceptButton = _use;
            CancelButton = _close;

            // Skipped for an empty list, leaving the picture box blank and SelectedIndex at -1.
            if (_list.Items.Count > 0)
            {
                _list.SelectedIndex = 0;
            }

            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            Arrange();
        }

        private void ButtonUse_Click(object? sender, EventArgs e)
        {
            // Mostly reached when the list is empty, because a non-empty list starts with row 0
            // selected; the dialog stays open after the message.
            if (_list.SelectedIndex < 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get(_usePicture ? "AnnouncementDeckPick_NeedPicture" : "AnnouncementDeckPick_NeedSlide"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // OK is only set here, after the check above, so an OK result comes with a highlighted
            // row.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Redraws the title, the lead line and the Use button for the current language.
        /// </summary>
        public void ApplyCaptureLanguage()
        {
            Text = Strings.Get("AnnouncementDeckPick_Form_Text");
            // Uses the stored flag, so the wording matches what the constructor chose.
            _lead.Text = Strings.Get(_usePicture
                ? "AnnouncementDeckPick_LabelLeadPicture"
                : "AnnouncementDeckPick_LabelLead_Text");
            _use.Text = Strings.Get(_usePicture
                ? "AnnouncementDeckPick_ButtonUsePicture_Text"
                : "AnnouncementDeckPick_ButtonUse_Text");
        }

        private void ShowSelection()
        {
            int index = _list.SelectedIndex;
            // Any index outside the captions, such as -1, renders a card for an empty caption
            // instead of throwing.
            string caption = index >= 0 && index < _captions.Count ? _captions[index] : string.Empty;
            try
            {
                // 640 by 360 is 16:9, the same ratio Arrange uses for the picture box.
                byte[] png = AnnouncementDeckPictures.TextCard(caption, 640, 360);
                using System.IO.MemoryStream ms = new System.IO.MemoryStream(png);
                using Image loaded = Image.FromStream(ms);
                Image? old = _picture.Image;
                // Copied into a new Bitmap because an image loaded from a stream needs that stream
                // kept open, and both the stream and the loaded image are disposed at the end of
                // this block.
                _picture.Image = new Bitmap(loaded);
                // The old card is disposed only after the new one is in place, so the picture box
                // never paints a disposed image.
                old?.Dispose();
            }
            catch (Exception ex)
            {
                // On failure the previous card stays on screen and the error is only logged.
                SimpleFileLogger.LogWarning("The chosen slide could not be drawn in the list. " + caption, ex);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Arrange();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The picture box is cleared before the last card is disposed, the same order
            // ShowSelection uses when swapping.
            Image? old = _picture.Image;
            _picture.Image = null;
            old?.Dispose();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Lays the list, the picture, and the bar out for the current window width
        /// so the slide list and the picture keep filling the page as the pastor
        /// resizes it after the dialog opens.
        /// </summary>
        private void Arrange()
        {
            if (_body == null || _bar == null)
            {
                return;
            }

            // At the 1000 by 700 design size the body is 700 - 64 - 72 = 564 high, so w is 1000
            // and h is 564; the floors keep the sums positive for very small sizes.
            int w = Math.Max(640, _body.ClientSize.Width);
            int h = Math.Max(240, _body.ClientSize.Height);
            _lead.SetBounds(24, 12, w - 48, 40);

            const int ListTop = 60;
            // The list runs from y 60 to 12 pixels above the body's bottom edge: 564 - 60 - 12 =
            // 492.
            int listHeight = Math.Max(120, h - ListTop - 12);
            _list.SetBounds(24, ListTop, 420, listHeight);

            const int PictureLeft = 460;
            // Space to the right of the list, less a 24-pixel right margin: 1000 - 460 - 24 = 516.
            int fluidWidth = Math.Max(160, w - PictureLeft - 24);
            int fluidHeight = listHeight;
            int pictureWidth = fluidWidth;
            // 16:9 is fitted to the width first; 516 * 9 / 16 truncates to 290, which fits under
            // 492.
            int pictureHeight = pictureWidth * 9 / 16;
            // When the box would be too tall, height wins instead: with fluidHeight 200 the
            // picture becomes 200 high and 200 * 16 / 9 = 355 wide.
            if (pictureHeight > fluidHeight)
            {
                pictureHeight = fluidHeight;
                pictureWidth = pictureHeight * 16 / 9;
            }
            // Centres the picture vertically beside the list: 60 + (492 - 290) / 2 = 161.
            int pictureTop = ListTop + Math.Max(0, (fluidHeight - pictureHeight) / 2);
            _picture.SetBounds(PictureLeft, pictureTop, pictureWidth, pictureHeight);

            const int ButtonWidth = 160;
            const int ButtonHeight = 48;
            const int UseWidth = 280;
            int barWidth = _bar.Width;
            // Right-aligned from Close leftwards with 12-pixel gaps; for a 1000-wide bar Close is
            // at 828, Help at 696 and Use at 404.
            int closeX = barWidth - 12 - ButtonWidth;
            int helpX = closeX - 12 - 120;
            int useX = helpX - 12 - UseWidth;
            _close.SetBounds(closeX, 12, ButtonWidth, ButtonHeight);
            _help.SetBounds(helpX, 12, 120, ButtonHeight);
            _use.SetBounds(useX, 12, UseWidth, ButtonHeight);
        }

        /// <summary>The index of the highlighted entry, or -1 when none is highlighted.</summary>
        public int SelectedIndex => _list.SelectedIndex;
    }
}
