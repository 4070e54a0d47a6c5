/*
 * Asks how an announcement deck should be inserted and reports the answer through Choice and the
 * dialog result. Each of the three body buttons routes through Choose, which stores its option and
 * closes with OK. Close and Escape close with Cancel and leave Choice untouched. The constructor
 * builds a header, a filled body and a bottom bar, then Arrange positions the body and bar
 * controls, and OnResize reruns Arrange on every size change. A caller shows the form modally and
 * reads Choice only when the result is OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using global::PrineZo.HelpForms;
using global::PrineZo.UI;

namespace PrineZo.Forms
{
    /// <summary>
    /// One-page dialog with three big buttons that choose how an announcement
    /// deck is inserted: blank, from the library, or from a file.
    /// </summary>
    public class FormAnnouncementDeckInsert : Form
    {
        /// <summary>
        /// Header strip docked at the top; its two title labels are locals because nothing else in
        /// the class touches them after construction.
        /// </summary>
        private readonly PrineZo.UI.RockHeaderBar _header;
        private readonly PrineZo.UI.RockBottomBar _bar;
        private readonly Panel _body;
        private readonly Label _lead;
        /// <summary>
        /// Each of the three choice buttons passes a different AnnouncementDeckInsertChoice to
        /// Choose from its Click handler.
        /// </summary>
        private readonly RockPillButton _blank;
        private readonly RockPillButton _library;
        private readonly RockPillButton _file;
        /// <summary>
        /// Help and Close live in the bottom bar and are right-aligned by Arrange.
        /// </summary>
        private readonly RockPillButton _help;
        private readonly RockPillButton _close;

        /// <summary>Which button the pastor pressed when the form closed.</summary>
        public AnnouncementDeckInsertChoice Choice { get; private set; }

        public FormAnnouncementDeckInsert()
        {
            Text = Strings.Get("AnnouncementDeckInsert_Form_Text");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            // Arrange reads the live body and bar sizes, so this 860 by 520 client area only sets
            // the starting layout.
            ClientSize = new Size(860, 520);
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            Name = "FormAnnouncementDeckInsert";

            // The labels inside use fixed positions, so the page title starts at x 250, just past
            // the 220-wide brand label that begins at x 20.
            _header = new RockHeaderBar
            {
                Dock = DockStyle.Top,
                Height = 64,
                Name = "RockHeaderBar"
            };

            Label brandLabel = new Label
            {
                Name = "LabelBrand",
                Text = Strings.Get("AnnouncementDeckInsert_LabelBrand_Text"),
                Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point),
                ForeColor = RockTheme.HeaderText,
                Location = new Point(20, 16),
                Size = new Size(220, 32),
                TextAlign = ContentAlignment.MiddleLeft
            };

            Label pageTitleLabel = new Label
            {
                Name = "LabelPageTitle",
                Text = Strings.Get("AnnouncementDeckInsert_LabelPageTitle_Text"),
                Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point),
                ForeColor = RockTheme.HeaderText,
                Location = new Point(250, 14),
                Size = new Size(580, 36),
                TextAlign = ContentAlignment.MiddleLeft
            };

            _header.Controls.Add(brandLabel);
            _header.Controls.Add(pageTitleLabel);

            _body = new Panel
            {
                Name = "PanelBody",
                Dock = DockStyle.Fill,
                BackColor = RockTheme.Page
            };

            _lead = new Label
            {
                Name = "LabelLead",
                Text = Strings.Get("AnnouncementDeckInsert_LabelLead_Text"),
                Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point),
                ForeColor = RockTheme.Label,
                Location = new Point(24, 16),
                Size = new Size(800, 64)
            };

            // All three choice buttons share one 340 by 48 size; their positions are set by
            // Arrange, not here.
            _blank = new RockPillButton
            {
                Name = "ButtonBlank",
                Text = Strings.Get("AnnouncementDeckInsert_ButtonBlank_Text"),
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point),
                Size = new Size(340, 48)
            };
            LorleVelToolTips.Set(_blank, "AnnouncementDeckInsert_ButtonBlank_ToolTip", false);
            // The lambda ignores sender and arguments; it only fixes which option this button
            // stands for.
            _blank.Click += (_, _) => Choose(AnnouncementDeckInsertChoice.Blank);

            _library = new RockPillButton
            {
                Name = "ButtonLibrary",
                Text = Strings.Get("AnnouncementDeckInsert_ButtonLibrary_Text"),
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point),
                Size = new Size(340, 48)
            };
            LorleVelToolTips.Set(_library, "AnnouncementDeckInsert_ButtonLibrary_ToolTip", false);
            _library.Click += (_, _) => Choose(AnnouncementDeckInsertChoice.Library);

            _file = new RockPillButton
            {
                Name = "ButtonFile",
                Text = Strings.Get("AnnouncementDeckInsert_ButtonFile_Text"),
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point),
                Size = new Size(340, 48)
            };
            LorleVelToolTips.Set(_file, "AnnouncementDeckInsert_ButtonFile_ToolTip", false);
            _file.Click += (_, _) => Choose(AnnouncementDeckInsertChoice.File);

            _body.Controls.Add(_lead);
            _body.Controls.Add(_blank);
            _body.Controls.Add(_library);
            _body.Controls.Add(_file);

            _bar = new PrineZo.UI.RockBottomBar
            {
                Dock = DockStyle.Bottom,
                Height = 72,
                Name = "RockBottomBar"
            };

            _help = new RockPillButton
            {
                Name = "ButtonHelp",
                Text = Strings.Get("AnnouncementDeckInsert_ButtonHelp_Text"),
                CenterText = true,
                IsDanger = true,
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point),
                Size = new Size(120, 48)
            };
            LorleVelToolTips.Set(_help, "AnnouncementDeckInsert_ButtonHelp_ToolTip", false);
            _help.Click += ButtonHelp_Click;

            _close = new RockPillButton
            {
                Name = "ButtonClose",
                Text = Strings.Get("AnnouncementDeckInsert_ButtonClose_Text"),
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point),
                Size = new Size(160, 48)
            };
            LorleVelToolTips.Set(_close, "AnnouncementDeckInsert_ButtonClose_ToolTip", false);
            _close.Click += (_, _) =>
            {
                // Cancel tells a modal caller the dialog was dismissed, so Choice keeps its
                // default value and should not be read.
                DialogResult = DialogResult.Cancel;
                Close();
            };

            _bar.Controls.Add(_help);
            _bar.Controls.Add(_close);

            // The Fill body is added first and the bars after it; WinForms docks later-added
            // controls first, so the header and bar take their strips and the body fills only the
            // space left between them.
            Controls.Add(_body);
            Controls.Add(_bar);
            Controls.Add(_header);

            // Escape clicks Close and gives the same Cancel result; no AcceptButton is set, so
            // none of the three options is a default choice.
            CancelButton = _close;
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // First full layout, run once every field has been assigned.
            Arrange();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Re-lays out after every size change, including any raised while the constructor is
            // still setting properties.
            Arrange();
        }

        /// <summary>Records the chosen option and closes the form with OK.</summary>
        private void Choose(AnnouncementDeckInsertChoice choice)
        {
            // Stored before closing so the value is already in place when the modal call returns
            // OK to the caller.
            Choice = choice;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Opens the dedicated Help for this window.
        /// </summary>
        private void ButtonHelp_Click(object? sender, EventArgs e)
        {
            // The dialog is passed as owner, along with its own title and the help text for this
            // window.
            FormGeneralHelp.Show(this, Text,
                Strings.Get("AnnouncementDeckInsert_Help"), "Announcements", null, null);
        }

        /// <summary>
        /// Lays the body and bar out for the current window width so the lead and
        /// the three choice buttons keep filling the page after the window is resized.
        /// </summary>
        private void Arrange()
        {
            // Setting ClientSize in the constructor can raise Resize before these readonly fields
            // are assigned; this guard makes that early call a no-op.
            if (_body == null || _bar == null)
            {
                return;
            }

            // Width is floored at 320 for the sums; at 860 wide the lead gets 860 - 48 = 812
            // pixels, and the buttons stack 60 pixels apart at a fixed x of 24.
            int w = Math.Max(320, _body.ClientSize.Width);
            _lead.SetBounds(24, 16, w - 48, 64);
            _blank.SetBounds(24, 96, 340, 48);
            _library.SetBounds(24, 156, 340, 48);
            _file.SetBounds(24, 216, 340, 48);

            const int ButtonWidth = 160;
            const int ButtonHeight = 48;
            int barWidth = _bar.Width;
            // Right-aligned with 12-pixel gaps: for an 860-wide bar Close starts at 860 - 12 - 160
            // = 688 and Help at 688 - 12 - 120 = 556.
            int closeX = barWidth - 12 - ButtonWidth;
            int helpX = closeX - 12 - 120;
            _close.SetBounds(closeX, 12, ButtonWidth, ButtonHeight);
            _help.SetBounds(helpX, 12, 120, ButtonHeight);
        }

        /// <summary>
        /// Redraws the title and the lead line for the current language.
        /// </summary>
        public void ApplyCaptureLanguage()
        {
            // Only the title and the lead are refreshed; the header labels and the buttons keep
            // the text they got in the constructor.
            Text = Strings.Get("AnnouncementDeckInsert_Form_Text");
            _lead.Text = Strings.Get("AnnouncementDeckInsert_LabelLead_Text");
        }
    }
}
