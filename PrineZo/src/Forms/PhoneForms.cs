using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms
{
    /// <summary>
    /// The shared look of the "from a phone" windows: a header with the title, plain labels and
    /// pill buttons placed at design positions, and a bottom bar for the closing buttons.
    /// </summary>
    internal static class PhoneForms
    {
        /// <summary>A fixed dialog of the given client size with the header bar and title.</summary>
        public static void Frame(Form form, string title, Size clientSize)
        {
            form.Text = title;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterParent;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.ShowInTaskbar = false;
            form.AutoScaleDimensions = new SizeF(96F, 96F);
            form.AutoScaleMode = AutoScaleMode.Dpi;
            form.ClientSize = clientSize;
            form.BackColor = RockTheme.Page;
            form.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);

            var header = new RockHeaderBar { Name = "RockHeaderBar", Dock = DockStyle.Top, Height = 64 };
            header.Controls.Add(new Label
            {
                Name = "LabelPageTitle",
                AutoSize = false,
                Location = new Point(20, 12),
                Size = new Size(clientSize.Width - 40, 40),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                Font = new Font("Segoe UI", 16F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                Text = title
            });
            form.Controls.Add(header);
        }

        /// <summary>A wrapping text label at a design position.</summary>
        public static Label Lead(string text, Rectangle bounds)
        {
            return new Label
            {
                AutoSize = false,
                Bounds = bounds,
                ForeColor = RockTheme.Label,
                BackColor = RockTheme.Page,
                UseMnemonic = false,
                Text = text
            };
        }

        /// <summary>A pill button with its tooltip.</summary>
        public static RockPillButton Pill(string name, string text, Rectangle bounds, bool primary, string toolTipKey)
        {
            var button = new RockPillButton
            {
                Name = name,
                Text = text,
                Bounds = bounds,
                IsPrimary = primary,
                CenterText = true
            };
            if (!string.IsNullOrEmpty(toolTipKey)) LorleVelToolTips.Set(button, toolTipKey);
            return button;
        }

        /// <summary>The bottom bar, added to the form; buttons go on it.</summary>
        public static RockBottomBar Bar(Form form)
        {
            var bar = new RockBottomBar { Name = "RockBottomBar", Dock = DockStyle.Bottom, Height = 72 };
            form.Controls.Add(bar);
            return bar;
        }

        /// <summary>Hooks the tooltips once every control is in place.</summary>
        public static void Finish(Form form)
        {
            LorleVelToolTips.Attach(form);
        }
    }
}
