/*
 * Shows a modal dialog where the user picks which language folders to capture screenshots for, and
 * whether to recapture only skipped screenshots. Choose shows the dialog and, on OK, turns the
 * checked language toggles into folder codes through SelectedFolders. It returns null on cancel or
 * when nothing is selected. The four language toggles and the all-languages toggle keep each other
 * in step through two CheckedChanged handlers that share the _syncing flag. After each change,
 * those handlers also set whether Start is enabled from the new selection.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using PrineZo.HelpForms;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo {
    public sealed class FormManualScreenshotLanguages : Form
    {
        /// <summary>
        /// Immutable result of the dialog. Folders holds folder codes in the fixed order en, es,
        /// pt-BR, ko, and the array passed in is stored as it is.
        /// </summary>
        public sealed class Choice
        {
            public Choice(string[] folders, bool recaptureSkippedOnly)
            {
                Folders = folders;
                RecaptureSkippedOnly = recaptureSkippedOnly;
            }

            public string[] Folders { get; }
            public bool RecaptureSkippedOnly { get; }
        }

        private readonly RockToggle _english;
        private readonly RockToggle _spanish;
        private readonly RockToggle _portuguese;
        private readonly RockToggle _korean;
        private readonly RockToggle _all;
        private readonly RockToggle _recapture;
        private readonly RockPillButton _start;
        /// <summary>
        /// True while one handler is setting other toggles, so the handler those sets trigger
        /// returns at once. Without it, unchecking Korean would set _all to false, and
        /// All_CheckedChanged would then uncheck all four languages.
        /// </summary>
        private bool _syncing;

        public FormManualScreenshotLanguages()
        {
            Text = Strings.CaptureLang_Form_Text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(760, 640);
            MaximizeBox = false;
            MinimizeBox = false;
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            AutoScaleMode = AutoScaleMode.Dpi;

            var header = new RockHeaderBar { Dock = DockStyle.Top, Height = 72 };
            var title = new Label
            {
                AutoSize = false,
                Dock = DockStyle.Fill,
                Padding = new Padding(24, 0, 24, 0),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 18f, FontStyle.Bold, GraphicsUnit.Pixel),
                TextAlign = ContentAlignment.MiddleLeft,
                Text = Strings.CaptureLang_Title
            };
            header.Controls.Add(title);

            var body = new Label
            {
                AutoSize = false,
                Location = new Point(24, 88),
                Size = new Size(712, 96),
                ForeColor = RockTheme.Label,
                Font = new Font("Segoe UI", 14f, FontStyle.Regular, GraphicsUnit.Pixel),
                Text = Strings.CaptureLang_Body
            };

            // Toggles are stacked 56 px apart from y 196. The all toggle sits 64 px below Korean,
            // and recapture sits 56 px below that.
            _english = LanguageToggle("ToggleEnglish", Strings.CaptureLang_ToggleEnglish, 196);
            _spanish = LanguageToggle("ToggleSpanish", Strings.CaptureLang_ToggleSpanish, 252);
            _portuguese = LanguageToggle("TogglePortuguese", Strings.CaptureLang_TogglePortuguese, 308);
            _korean = LanguageToggle("ToggleKorean", Strings.CaptureLang_ToggleKorean, 364);
            _all = LanguageToggle("ToggleAllLanguages", Strings.CaptureLang_ToggleAll, 428);
            _recapture = LanguageToggle("ToggleRecaptureSkipped", Strings.Get("ManualScreenshotCapture_ToggleRecaptureSkipped_Text"), 484);
            _all.Checked = true;
            _english.Checked = true;
            _spanish.Checked = true;
            _portuguese.Checked = true;
            _korean.Checked = true;
            _english.CheckedChanged += Language_CheckedChanged;
            _spanish.CheckedChanged += Language_CheckedChanged;
            _portuguese.CheckedChanged += Language_CheckedChanged;
            _korean.CheckedChanged += Language_CheckedChanged;
            _all.CheckedChanged += All_CheckedChanged;

            var bottomBar = new RockBottomBar { Name = "RockBottomBar", Bounds = new Rectangle(0, 568, 760, 72) };
            var help = new RockPillButton {
                Name = "ButtonHelp",
                Text = Strings.CaptureLang_ButtonHelp,
                Location = new Point(488, 12),
                Size = new Size(120, 48),
                IsDanger = true,
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Pixel)
            };
            _start = new RockPillButton {
                Name = "ButtonStartCapture",
                Text = Strings.CaptureLang_ButtonStart,
                Location = new Point(16, 12),
                Size = new Size(220, 48),
                IsPrimary = true,
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Pixel)
            };
            var close = new RockPillButton {
                Name = "ButtonClose",
                Text = Strings.CaptureLang_ButtonClose,
                Location = new Point(624, 12),
                Size = new Size(120, 48),
                CenterText = true,
                DialogResult = DialogResult.Cancel,
                Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Pixel)
            };
            help.Click += (_, _) => OpenHelp();
            // Start closes the dialog with OK only when at least one folder is selected. Otherwise
            // the dialog stays open with no message.
            _start.Click += (_, _) =>
            {
                if (SelectedFolders().Length == 0)
                {
                    return;
                }

                DialogResult = DialogResult.OK;
                Close();
            };
            bottomBar.Controls.Add(_start);
            bottomBar.Controls.Add(help);
            bottomBar.Controls.Add(close);

            Controls.Add(header);
            Controls.Add(body);
            Controls.Add(_english);
            Controls.Add(_spanish);
            Controls.Add(_portuguese);
            Controls.Add(_korean);
            Controls.Add(_all);
            Controls.Add(_recapture);
            Controls.Add(bottomBar);
            // Enter raises Start's click, with the same empty-selection guard. Escape uses the
            // close button, whose DialogResult is Cancel.
            AcceptButton = _start;
            CancelButton = close;
            // Capture runs while the bottom bar still has its absolute bounds at y 568. The bar is
            // docked to the bottom only afterwards, and then Attach is called.
            RockBottomBarLayout.Capture(this);
            bottomBar.Dock = DockStyle.Bottom;
            RockBottomBarLayout.Attach(this);
            LorleVelToolTips.Attach(this);
            LorleVelToolTips.Set(_start, "CaptureLang_Start_ToolTip");
            LorleVelToolTips.Set(help, "CaptureLang_Help_ToolTip");
            LorleVelToolTips.Set(close, "CaptureLang_Close_ToolTip");
            LorleVelToolTips.Set(_all, "CaptureLang_All_ToolTip");
            LorleVelToolTips.Set(_recapture, "ManualScreenshotLanguages_ToggleRecaptureSkipped_ToolTip");
            RockMnemonic.Apply(this);
            KoreanUiFont.Apply(this);
        }

        /// <summary>
        /// Returns null when the dialog ends with anything but OK, or when no folder is selected.
        /// The selections are read after the dialog returns but before the using declaration
        /// disposes it.
        /// </summary>
        public static FormManualScreenshotLanguages.Choice? Choose(IWin32Window owner)
        {
            using var dialog = new FormManualScreenshotLanguages();
            if (OwnedDialog.ShowDialogInFront(owner, dialog) != DialogResult.OK)
            {
                return null;
            }

            var folders = dialog.SelectedFolders();
            return folders.Length == 0 ? null : new Choice(folders, dialog._recapture.Checked);
        }

        /// <summary>
        /// Builds the codes in a fixed order whatever order they were toggled in. For example,
        /// Spanish and Korean checked gives es then ko, and nothing checked gives an empty array.
        /// </summary>
        public string[] SelectedFolders()
        {
            var folders = new List<string>(4);
            if (_english.Checked)
            {
                folders.Add("en");
            }

            if (_spanish.Checked)
            {
                folders.Add("es");
            }

            if (_portuguese.Checked)
            {
                folders.Add("pt-BR");
            }

            if (_korean.Checked)
            {
                folders.Add("ko");
            }

            return folders.ToArray();
        }

        private static RockToggle LanguageToggle(string name, string caption, int top)
        {
            var toggle = new RockToggle
            {
                Name = name,
                Text = caption,
                Location = new Point(24, top),
                Size = new Size(712, 48),
                Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Pixel)
            };
            LorleVelToolTips.Set(toggle, LorleVelToolTips.Key("FormManualScreenshotLanguages", name));
            return toggle;
        }

        /// <summary>
        /// Copies the all toggle's state into the four languages while _syncing is set, so their
        /// handlers return early. Start's enabled state can equal this value directly, because on
        /// means four folders and off means none.
        /// </summary>
        private void All_CheckedChanged(object? sender, EventArgs e)
        {
            if (_syncing)
            {
                return;
            }

            _syncing = true;
            var value = _all.Checked;
            _english.Checked = value;
            _spanish.Checked = value;
            _portuguese.Checked = value;
            _korean.Checked = value;
            _syncing = false;
            _start.Enabled = value;
        }

        /// <summary>
        /// _all becomes true only when all four languages are checked. For example, unchecking
        /// Spanish turns _all off but leaves English, Portuguese and Korean checked, because
        /// All_CheckedChanged returns early under _syncing. Start stays enabled while at least one
        /// folder remains.
        /// </summary>
        private void Language_CheckedChanged(object? sender, EventArgs e)
        {
            if (_syncing)
            {
                return;
            }

            _syncing = true;
            _all.Checked = _english.Checked && _spanish.Checked && _portuguese.Checked && _korean.Checked;
            _syncing = false;
            _start.Enabled = SelectedFolders().Length != 0;
        }

        /// <summary>
        /// The help window uses the form's Text as its title, together with the capture help body
        /// string.
        /// </summary>
        private void OpenHelp()
        {
            FormGeneralHelp.Show(this, Text, Strings.CaptureLang_HelpBody);
        }
    }
}
