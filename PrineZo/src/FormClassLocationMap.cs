/*
 * Modal fixed-size window that shows one location sheet between a header bar and a footer holding
 * print and close buttons. The constructor builds every control in code. It gives the same sheet
 * instance to both the canvas and the print handler, so the screen and the printout draw from one
 * object. ShowMap creates the form, shows it in front of the owner through OwnedDialog, and
 * disposes it when the dialog returns.
 */
using static PrineZo.SundaySchoolClassesDatabase;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>Simple read-only map window with print.</summary>
    public sealed class FormClassLocationMap : Form
    {
        /// <summary>
        /// Never null after construction: a null sheet argument is replaced by a new empty sheet,
        /// so painting and printing from this form get a sheet.
        /// </summary>
        private readonly ClassLocationSheet _sheet;
        private readonly ClassLocationMapCanvas _canvas;

        public FormClassLocationMap(ClassLocationSheet sheet)
        {
            _sheet = sheet ?? new ClassLocationSheet();
            Text = Strings.Get("ClassMap_Form_Text");
            Font = new Font("Segoe UI", 12F);
            // DPI scaling against 96-DPI design dimensions scales the fixed pixel sizes and
            // locations below on higher-DPI screens.
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(980, 1000);
            BackColor = RockTheme.Page;

            var header = new RockHeaderBar
            {
                Dock = DockStyle.Top,
                Height = 64,
                BackColor = RockTheme.Header
            };
            var brand = new Label
            {
                Name = "LabelBrand",
                Text = "LorleVel™",
                Font = new Font("Segoe UI Semibold", 16F),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                Location = new Point(20, 16),
                Size = new Size(220, 32),
                TextAlign = ContentAlignment.MiddleLeft
            };
            var title = new Label
            {
                Name = "LabelPageTitle",
                Text = Strings.Get("ClassMap_Title"),
                Font = new Font("Segoe UI Semibold", 20F),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                Location = new Point(250, 12),
                Size = new Size(710, 40),
                TextAlign = ContentAlignment.MiddleCenter
            };
            header.Controls.Add(brand);
            header.Controls.Add(title);

            var footer = new RockBottomBar
            {
                Dock = DockStyle.Bottom,
                Height = 72,
                BackColor = RockTheme.Header
            };

            // Footer positions are fixed pixels. The print button spans x 668 to 828 and the close
            // button 844 to 964, leaving a 16-pixel gap between them and 16 pixels to the 980-wide
            // client edge.
            var printBtn = new RockPillButton
            {
                Name = "ButtonPrintMap",
                Text = Strings.Get("ClassMap_ButtonPrintView"),
                Font = new Font("Segoe UI Semibold", 15F),
                Size = new Size(160, 48),
                Location = new Point(668, 12),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header
            };
            // Printing passes this form as owner, so the print dialog and any error message belong
            // to the map window.
            printBtn.Click += (_, _) => ClassLocationMapPrint.Print(this, _sheet);
            LorleVelToolTips.Set(printBtn, "ClassMap_ButtonPrintView_ToolTip", false);

            var closeBtn = new RockPillButton
            {
                Name = "ButtonClose",
                Text = Strings.Get("ClassMap_ButtonClose"),
                Font = new Font("Segoe UI Semibold", 15F),
                Size = new Size(120, 48),
                Location = new Point(844, 12),
                CenterText = true,
                IsPrimary = true
            };
            closeBtn.Click += (_, _) => Close();
            LorleVelToolTips.Set(closeBtn, "ClassMap_ButtonClose_ToolTip", false);

            footer.Controls.Add(printBtn);
            footer.Controls.Add(closeBtn);
            // Setting CancelButton makes Escape close the window through the close button.
            CancelButton = closeBtn;

            _canvas = new ClassLocationMapCanvas
            {
                Name = "ClassLocationMapCanvas",
                Dock = DockStyle.Fill,
                BackColor = Color.White,
                Sheet = _sheet
            };

            // Docking order matters: the fill canvas is added first and the header last. The
            // header and footer therefore claim their edges before the canvas takes the remaining
            // space.
            Controls.Add(_canvas);
            Controls.Add(footer);
            Controls.Add(header);
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Focus starts on the close button, so pressing Enter closes the window rather than
            // printing.
            ActiveControl = closeBtn;
        }

        public static void ShowMap(Form owner, ClassLocationSheet sheet)
        {
            // The using declaration disposes the form once the modal call returns.
            using var frm = new FormClassLocationMap(sheet);
            OwnedDialog.ShowDialogInFront(owner, frm);
        }
    }
}
