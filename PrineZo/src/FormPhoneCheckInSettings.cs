/*
 * Builds a settings window with one phone check-in toggle, an explanatory note, and Help and Close
 * buttons in a bottom bar. The toggle starts unchecked, takes its state from
 * PhoneCheckInDatabase.Instance.IsEnabled when the window is shown, and its CheckedChanged handler
 * writes each change back through SaveEnabled. A sample window, made by ShowSample for translation
 * screenshots, skips both the load and the save, so clicking its toggle changes nothing stored.
 */
using System.Drawing;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

#pragma warning disable CA1416

namespace PrineZo
{
    /// <summary>Settings plug-in: Phone Check-In — off by default.</summary>
    public sealed class FormPhoneCheckInSettings : Form
    {
        /// <summary>Help button rectangle.</summary>
        public static readonly Rectangle HelpBounds = new(776, 12, 120, 48);

        /// <summary>Close button rectangle.</summary>
        public static readonly Rectangle CloseBounds = new(908, 12, 160, 48);

        /// <summary>
        /// Kept in a field because both the CheckedChanged handler and the Shown handler read or
        /// set it after the constructor ends.
        /// </summary>
        private readonly RockToggle _toggle;
        /// <summary>
        /// True only for screenshot samples; it gates every database read and write in this form.
        /// </summary>
        private readonly bool _sample;

        public FormPhoneCheckInSettings(bool sample = false)
        {
            LorleVelToolTips.Attach(this);
            _sample = sample;
            Text = Strings.Get("PhoneCheckIn_SettingsTitle");
            ClientSize = new Size(1080, 640);
            StartPosition = FormStartPosition.CenterScreen;
            Font = new Font("Segoe UI", 12F);
            BackColor = RockTheme.Page;
            MinimumSize = new Size(960, 480);

            RockHeaderBar header = new()
            {
                Dock = DockStyle.Top,
                Height = 64,
                BackColor = RockTheme.Header,
                ForeColor = RockTheme.HeaderText
            };
            header.Controls.Add(new Label
            {
                Name = "LabelPageTitle",
                Text = Strings.Get("PhoneCheckIn_SettingsTitle"),
                Font = new Font("Segoe UI Semibold", 16F),
                ForeColor = RockTheme.HeaderText,
                Location = new Point(20, 16),
                Size = new Size(700, 32)
            });

            Panel body = new()
            {
                Name = "PanelBody",
                Dock = DockStyle.Fill,
                BackColor = RockTheme.Page
            };

            // Starts unchecked as a placeholder; a real window replaces this value when it is
            // shown.
            _toggle = new RockToggle
            {
                Name = "TogglePhoneCheckIn",
                Text = Strings.Get("PhoneCheckIn_Toggle"),
                Font = new Font("Segoe UI Semibold", 16F),
                Location = new Point(24, 32),
                Size = new Size(980, 64),
                Checked = false
            };
            LorleVelToolTips.Set(_toggle, "PhoneCheckInSettings_TogglePhoneCheckIn_ToolTip");
            _toggle.CheckedChanged += (_, _) =>
            {
                // The sample check sits inside the handler, so a sample toggle still flips on
                // screen but is never saved.
                if (!_sample)
                {
                    PhoneCheckInDatabase.Instance.SaveEnabled(_toggle.Checked);
                }
            };
            body.Controls.Add(_toggle);
            body.Controls.Add(new Label
            {
                Name = "LabelPhoneCheckInNote",
                Text = Strings.Get("PhoneCheckIn_OffNote"),
                Font = new Font("Segoe UI", 14F),
                ForeColor = RockTheme.Label,
                Location = new Point(24, 112),
                Size = new Size(980, 120)
            });

            RockBottomBar bottom = new()
            {
                Name = "RockBottomBar",
                Dock = DockStyle.Bottom,
                Height = 72,
                BackColor = RockTheme.Header
            };

            RockPillButton helpButton = new()
            {
                Name = "ButtonHelp",
                Text = Strings.Get("Vbs_ButtonHelp"),
                Bounds = HelpBounds,
                CenterText = true,
                IsDanger = true,
                Font = new Font("Segoe UI Semibold", 12F)
            };
            LorleVelToolTips.Set(helpButton, "PhoneCheckInSettings_ButtonHelp_ToolTip");
            helpButton.Click += (_, _) =>
                FormGeneralHelp.Show(this, Strings.Get("PhoneCheckIn_SettingsTitle"),
                    Strings.Get("PhoneCheckIn_Help"), "Children and check-in");

            RockPillButton closeButton = new()
            {
                Name = "ButtonClose",
                Text = Strings.Get("Vbs_ButtonClose"),
                Bounds = CloseBounds,
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 12F)
            };
            LorleVelToolTips.Set(closeButton, "PhoneCheckInSettings_ButtonClose_ToolTip");
            closeButton.Click += (_, _) => Close();

            bottom.Controls.Add(helpButton);
            bottom.Controls.Add(closeButton);

            // The fill panel is added before the docked bars because WinForms lays out docked
            // controls from the back of the z-order; the header and bottom bar take their strips
            // first and the body fills what remains.
            Controls.Add(body);
            Controls.Add(bottom);
            Controls.Add(header);

            // A sample window never reads the stored setting, so its toggle stays unchecked.
            if (!_sample)
            {
                // The stored value is loaded when the window is shown, not in the constructor. If
                // RockToggle raises CheckedChanged on this assignment, the handler saves back the
                // value that was just read.
                Shown += (_, _) => _toggle.Checked = PhoneCheckInDatabase.Instance.IsEnabled();
            }
        }

        /// <summary>Sample for translation screenshots (does not save the real setting).</summary>
        public static void ShowSample(Form owner)
        {
            // sample: true makes the form skip both the Shown load and the save in the toggle
            // handler.
            FormPhoneCheckInSettings form = new(sample: true);
            ScreenshotSampleWindow.Show(form, owner);
        }
    }
}
