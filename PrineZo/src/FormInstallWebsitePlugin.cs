/*
 * Builds a fixed-size dialog with a header bar, a scrolling column of instruction text with
 * generated step pictures, a row showing the installed plugin file, and a bottom bar with a manual
 * link and a close button. The constructor lays out the frame, BuildContent fills the content
 * panel in display order, and ApplyCaptureLanguage then loads every string, refreshes the file row
 * through ShowFileState and stacks the column through Reflow. Clicking a step picture shows it
 * enlarged in a panel laid over the column until the hide button is pressed. The generated bitmaps
 * are held in one list and disposed when the form closes.
 */
using PrineZo.HelpForms;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Shows step by step how the Website Plugin is installed, with drawn pictures for the steps,
    /// the installed plugin file and a link to the manual.
    /// </summary>
    public sealed class FormInstallWebsitePlugin : Form
    {
        /// <summary>
        /// Inner panel inside the auto-scrolling steps panel; Reflow stacks its children and sets
        /// its height, which gives the scroll range.
        /// </summary>
        private readonly Panel _content;

        /// <summary>
        /// Owns every bitmap made by Placeholder, so OnFormClosed can dispose them all; nothing
        /// else disposes them.
        /// </summary>
        private readonly List<Image> _images = new List<Image>();

        private readonly Panel _largeHost;
        private readonly PictureBox _largePicture;
        /// <summary>
        /// Each content label with its string key and whether it is a heading, so
        /// ApplyCaptureLanguage can re-read the text and reapply the matching font.
        /// </summary>
        private readonly List<(Label Control, string Key, bool Heading)> _texts = new List<(Label Control, string Key, bool Heading)>();

        private RockPillButton _copy;
        private RockPillButton _openFolder;
        private readonly LinkLabel _manual;
        private Label _missing;
        private TextBox _path;
        private Label _status;
        /// <summary>
        /// Wrap width for content labels and width of the file row; both sit at x 16 inside the
        /// 940-wide content panel, ending at 916.
        /// </summary>
        private const int ContentWidth = 900;

        /// <summary>
        /// Controls are created here, but their text is finally set by the ApplyCaptureLanguage
        /// call at the end, which needs the file-row controls that BuildContent creates.
        /// </summary>
        public FormInstallWebsitePlugin()
        {
            LorleVelToolTips.Attach(this);
            Text = Strings.Get("InstallWebsitePlugin_Form_Text");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            // Layout numbers below are pixels at 96 DPI and are scaled to the screen's DPI.
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(980, 740);
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);

            RockHeaderBar rockHeaderBar = new RockHeaderBar
            {
                Dock = DockStyle.Top,
                Height = 72,
                Name = "RockHeaderBar"
            };
            // Both labels sit at y 16 with height 40, centred in the 72-high header bar.
            rockHeaderBar.Controls.Add(HeaderLabel("LabelBrand", "InstallWebsitePlugin_LabelBrand_Text", 16, 220, ContentAlignment.MiddleLeft));
            rockHeaderBar.Controls.Add(HeaderLabel("LabelPageTitle", "InstallWebsitePlugin_PageTitle_Text", 240, 720, ContentAlignment.MiddleRight));

            Panel body = new Panel
            {
                Name = "PanelBody",
                Dock = DockStyle.Fill,
                BackColor = RockTheme.Page
            };

            Panel steps = new Panel
            {
                Name = "PanelSteps",
                Dock = DockStyle.Fill,
                AutoScroll = true,
                BackColor = RockTheme.Page
            };
            _content = new Panel
            {
                Name = "PanelStepContent",
                Location = new Point(0, 0),
                Width = 940,
                BackColor = RockTheme.Page
            };
            steps.Controls.Add(_content);

            // Fills the large-view panel above its bottom bar, because it is added before the bar
            // and so is docked after it.
            _largePicture = new PictureBox
            {
                Name = "PictureLargeStep",
                Dock = DockStyle.Fill,
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = RockTheme.Page
            };
            RockPillButton hidePicture = new RockPillButton
            {
                Name = "ButtonHidePicture",
                Text = Strings.Get("InstallWebsitePlugin_ButtonHidePicture_Text"),
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point),
                Location = new Point(16, 12),
                Size = new Size(240, 44)
            };
            LorleVelToolTips.Set(hidePicture, "InstallWebsitePlugin_ButtonHidePicture_ToolTip", false);
            // Hiding the overlay uncovers the steps panel, which shares the same body area.
            hidePicture.Click += delegate
            {
                _largeHost.Visible = false;
            };
            RockBottomBar largeBar = new RockBottomBar
            {
                Dock = DockStyle.Bottom,
                Height = 68,
                Name = "BarHidePicture"
            };
            largeBar.Controls.Add(hidePicture);
            _largeHost = new Panel
            {
                Name = "PanelLargeStep",
                Dock = DockStyle.Fill,
                BackColor = RockTheme.Page
            };
            // The Fill picture goes in before the Bottom-docked bar so the bar keeps its 68 pixels
            // and the picture takes the rest.
            _largeHost.Controls.Add(_largePicture);
            _largeHost.Controls.Add(largeBar);
            // Starts hidden; only a click on a step picture shows it.
            _largeHost.Visible = false;

            body.Controls.Add(steps);
            // Both children are docked Fill and overlap; the large view is shown and brought to
            // the front only on demand.
            body.Controls.Add(_largeHost);

            RockBottomBar rockBottomBar = new RockBottomBar
            {
                Dock = DockStyle.Bottom,
                Height = 72,
                Name = "RockBottomBar"
            };
            _manual = new LinkLabel
            {
                Name = "LinkManual",
                Text = Strings.Get("InstallWebsitePlugin_LinkManual_Text"),
                AutoSize = false,
                LinkBehavior = LinkBehavior.HoverUnderline,
                LinkColor = RockTheme.HeaderText,
                ActiveLinkColor = RockTheme.HeaderText,
                Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point),
                Location = new Point(16, 16),
                Size = new Size(460, 40)
            };
            // The link area spans the whole text; it is set again after each language switch
            // because the text length changes.
            _manual.LinkArea = new LinkArea(0, _manual.Text.Length);
            LorleVelToolTips.Set(_manual, "InstallWebsitePlugin_LinkManual_ToolTip", false);
            // Uses Click, so a click anywhere on the label opens the manual section.
            _manual.Click += LinkManual_Click;
            RockPillButton rockPillButton = new RockPillButton
            {
                Name = "ButtonClose",
                Text = Strings.Get("InstallWebsitePlugin_ButtonClose_Text"),
                CenterText = true,
                IsPrimary = true,
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point),
                Location = new Point(780, 12),
                Size = new Size(160, 48)
            };
            LorleVelToolTips.Set(rockPillButton, "InstallWebsitePlugin_ButtonClose_ToolTip", false);
            rockPillButton.Click += delegate
            {
                Close();
            };
            rockBottomBar.Controls.Add(_manual);
            rockBottomBar.Controls.Add(rockPillButton);

            // Must run before ApplyCaptureLanguage, which reads _path, _copy and _openFolder, all
            // created in AddFileRow.
            BuildContent();
            // The Fill body is added before the two edge bars, so it is docked last and takes the
            // space left between header and bottom bar.
            Controls.Add(body);
            Controls.Add(rockBottomBar);
            Controls.Add(rockHeaderBar);
            RockMnemonic.Apply(this);
            ApplyCaptureLanguage();
        }

        /// <summary>Re-reads every visible string.</summary>
        public void ApplyCaptureLanguage()
        {
            Text = Strings.Get("InstallWebsitePlugin_Form_Text");
            SetNamedText("LabelBrand", "InstallWebsitePlugin_LabelBrand_Text");
            SetNamedText("LabelPageTitle", "InstallWebsitePlugin_PageTitle_Text");
            // SetNamedText searches the whole control tree, so this also reaches labels inside the
            // file row and the hidden large-view bar.
            SetNamedText("LabelPluginFile", "InstallWebsitePlugin_FileLabel");
            SetNamedText("ButtonHidePicture", "InstallWebsitePlugin_ButtonHidePicture_Text");
            SetNamedText("ButtonClose", "InstallWebsitePlugin_ButtonClose_Text");
            foreach ((Label control, string key, bool heading) in _texts)
            {
                // A new font is created on every call: 16 pt semibold for headings, 12 pt regular
                // for body text.
                control.Font = new Font(heading ? "Segoe UI Semibold" : "Segoe UI", heading ? 16F : 12F, FontStyle.Regular, GraphicsUnit.Point);
                // Height 0 leaves the height open, so only the width is capped at the column
                // width.
                control.MaximumSize = new Size(ContentWidth, 0);
                control.AutoSize = true;
                control.Text = Strings.Get(key);
            }

            // The path is re-read on each call, so a plugin file installed while the dialog is
            // open shows up on the next language switch.
            _path.Text = WebsitePluginFile.InstalledPath();
            _copy.Text = Strings.Get("InstallWebsitePlugin_ButtonCopyPath_Text");
            _openFolder.Text = Strings.Get("InstallWebsitePlugin_ButtonOpenFolder_Text");
            _manual.Text = Strings.Get("InstallWebsitePlugin_LinkManual_Text");
            _manual.LinkArea = new LinkArea(0, _manual.Text.Length);
            // Runs after the path is set, because it checks whether that path exists.
            ShowFileState();
            // Runs last, after texts and fonts change, since label heights depend on both.
            Reflow();
        }

        private void LinkManual_Click(object sender, EventArgs e)
        {
            UserManualPdf.OpenSection("Install the Website Plugin");
        }

        /// <summary>
        /// Adds controls in the exact top-to-bottom order Reflow stacks them, because Reflow walks
        /// _content.Controls in insertion order.
        /// </summary>
        private void BuildContent()
        {
            AddHeading("LabelWhat", "InstallWebsitePlugin_WhatHeading");
            AddBody("LabelWhatBody", "InstallWebsitePlugin_WhatBody");
            AddHeading("LabelWhy", "InstallWebsitePlugin_WhyHeading");
            AddBody("LabelWhyBody", "InstallWebsitePlugin_WhyBody");
            AddHeading("LabelBefore", "InstallWebsitePlugin_BeforeHeading");
            AddBody("LabelBeforeBody", "InstallWebsitePlugin_BeforeBody");
            AddFileRow();

            AddHeading("LabelSteps", "InstallWebsitePlugin_StepsHeading");

            (string, int)[] steps =
            {
                ("InstallWebsitePlugin_Step1", 0),
                ("InstallWebsitePlugin_Step2", 1),
                ("InstallWebsitePlugin_Step3", 2),
                ("InstallWebsitePlugin_Step4", 3),
                ("InstallWebsitePlugin_Step5", 4),
                ("InstallWebsitePlugin_Step6", 5),
                ("InstallWebsitePlugin_Step7", 6),
                ("InstallWebsitePlugin_Step8", 7),
                ("InstallWebsitePlugin_Step9", 8),
                ("InstallWebsitePlugin_Step10", 0)
            };
            // A shot number of 0 adds no picture: Step1 and Step10 have none, and Step2 to Step9
            // get pictures 1 to 8.
            foreach ((string key, int shot) in steps)
            {
                AddBody("Label" + key, key);
                if (shot > 0)
                {
                    AddShot(shot);
                }
            }

            AddBody("LabelAfterStep8", "InstallWebsitePlugin_AfterStep8");

            AddHeading("LabelTrouble", "InstallWebsitePlugin_TroubleHeading");
            AddBody("LabelTroubleBody", "InstallWebsitePlugin_TroubleBody");
        }

        /// <summary>
        /// Builds a fixed 128-high card; the missing-file message at y 52 covers the same area as
        /// the buttons and status, and ShowFileState shows one or the other.
        /// </summary>
        private void AddFileRow()
        {
            Panel row = new Panel
            {
                Name = "PanelPluginFile",
                Width = ContentWidth,
                Height = 128,
                BackColor = RockTheme.Card
            };
            Label title = new Label
            {
                Name = "LabelPluginFile",
                AutoSize = false,
                Location = new Point(12, 12),
                Size = new Size(150, 28),
                ForeColor = RockTheme.Label,
                TextAlign = ContentAlignment.MiddleLeft
            };
            _path = new TextBox
            {
                Name = "TextBoxPluginPath",
                ReadOnly = true,
                Font = new Font("Segoe UI", 11F, FontStyle.Regular, GraphicsUnit.Point),
                Location = new Point(168, 12),
                Size = new Size(708, 28)
            };
            LorleVelToolTips.Set(_path, "InstallWebsitePlugin_TextBoxPluginPath_ToolTip", false);

            _copy = new RockPillButton
            {
                Name = "ButtonCopyPath",
                Text = Strings.Get("InstallWebsitePlugin_ButtonCopyPath_Text"),
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point),
                Location = new Point(12, 56),
                Size = new Size(280, 44)
            };
            LorleVelToolTips.Set(_copy, "InstallWebsitePlugin_ButtonCopyPath_ToolTip", false);
            _copy.Click += ButtonCopyPath_Click;

            _openFolder = new RockPillButton
            {
                Name = "ButtonOpenFolder",
                Text = Strings.Get("InstallWebsitePlugin_ButtonOpenFolder_Text"),
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point),
                Location = new Point(304, 56),
                Size = new Size(280, 44)
            };
            LorleVelToolTips.Set(_openFolder, "InstallWebsitePlugin_ButtonOpenFolder_ToolTip", false);
            _openFolder.Click += ButtonOpenFolder_Click;

            // Starts with empty text, so ShowFileState keeps it hidden until a copy attempt writes
            // a message.
            _status = new Label
            {
                Name = "LabelCopied",
                AutoSize = false,
                Location = new Point(596, 56),
                Size = new Size(288, 48),
                ForeColor = RockTheme.Header,
                TextAlign = ContentAlignment.MiddleLeft
            };
            _missing = new Label
            {
                Name = "LabelPluginMissing",
                AutoSize = false,
                Location = new Point(12, 52),
                Size = new Size(864, 64),
                ForeColor = RockTheme.Label
            };

            row.Controls.Add(title);
            row.Controls.Add(_path);
            row.Controls.Add(_copy);
            row.Controls.Add(_openFolder);
            row.Controls.Add(_status);
            row.Controls.Add(_missing);
            _content.Controls.Add(row);
        }

        /// <summary>
        /// Each picture gets its own bitmap, recorded in _images for disposal; the 480 by 120 box
        /// shows the 640 by 160 bitmap at 0.75 scale with no letterboxing, since both are 4:1.
        /// </summary>
        private void AddShot(int number)
        {
            Image shot = Placeholder(number);
            _images.Add(shot);
            PictureBox picture = new PictureBox
            {
                Name = "PictureStep" + number.ToString(CultureInfo.InvariantCulture),
                Image = shot,
                SizeMode = PictureBoxSizeMode.Zoom,
                Size = new Size(480, 120),
                Cursor = Cursors.Hand,
                BackColor = RockTheme.Card,
                Tag = shot
            };
            LorleVelToolTips.Set(picture, "InstallWebsitePlugin_Picture_ToolTip", false);
            // The handler captures this step's bitmap and shows it in the overlay, bringing the
            // overlay in front of the steps panel.
            picture.Click += delegate
            {
                _largePicture.Image = shot;
                _largeHost.Visible = true;
                _largeHost.BringToFront();
            };
            _content.Controls.Add(picture);
        }

        private void AddHeading(string name, string key)
        {
            // Text and font are left unset here; ApplyCaptureLanguage fills them from _texts.
            Label label = new Label { Name = name, ForeColor = RockTheme.Header, AutoSize = true };
            _texts.Add((label, key, true));
            _content.Controls.Add(label);
        }

        private void AddBody(string name, string key)
        {
            Label label = new Label { Name = name, ForeColor = RockTheme.Label, AutoSize = true };
            _texts.Add((label, key, false));
            _content.Controls.Add(label);
        }

        /// <summary>Sets the column width the text wraps at, then stacks every control and sizes
        /// the whole content to match. Called on open and on every capture-language switch so a
        /// translation that runs longer than the English one stays inside the column.</summary>
        private void Reflow()
        {
            // Controls that are not labels, the file row and the pictures, keep their own sizes.
            // For example, a label 60 high placed at y 12 moves the next control to y 82.
            int y = 12;
            foreach (Control control in _content.Controls)
            {
                control.Location = new Point(16, y);
                if (control is Label)
                {
                    // The label takes the height its text needs when wrapped at ContentWidth (a
                    // height of 0 leaves it open), so the control's Height is read only after its
                    // text is set. Mono's AutoSize keeps a label one line high, past the edge.
                    control.AutoSize = false;
                    control.Size = new Size(ContentWidth, control.GetPreferredSize(new Size(ContentWidth, 0)).Height);
                }
                y += control.Height + 10;
            }

            // Adds a 16-pixel bottom margin so the last control does not touch the scroll edge.
            _content.Height = y + 16;
            // The width is reset to 940 while only the height follows the content.
            _content.Width = 940;
        }

        /// <summary>Shows the file row for a present and a missing plugin alike.</summary>
        private void ShowFileState()
        {
            // File.Exists returns false for an empty or invalid path, so such a path shows the
            // missing-file state.
            bool present = File.Exists(_path.Text);
            _copy.Visible = present;
            _openFolder.Visible = present;
            // The status line stays hidden until a copy attempt has set its text, and is hidden
            // with the buttons when the file is absent.
            _status.Visible = present && _status.Text.Length > 0;
            _missing.Visible = !present;
            if (!present)
            {
                // Describe the state plainly when no plugin file is installed.
                _missing.Text = Strings.Get("InstallWebsitePlugin_Missing");
            }
        }

        /// <summary>
        /// Only ExternalException is caught; the status label reports success or failure beside the
        /// buttons.
        /// </summary>
        private void ButtonCopyPath_Click(object sender, EventArgs e)
        {
            try
            {
                Clipboard.SetText(_path.Text);
                _status.Text = Strings.Get("InstallWebsitePlugin_Copied");
                _status.Visible = true;
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                // A clipboard held open by another program fails that one call, not the screen:
                // leave the path selected for a manual copy and say the button failed.
                _path.SelectAll();
                _path.Focus();
                _status.Text = Strings.Get("InstallWebsitePlugin_CopyFailed");
                _status.Visible = true;
            }
        }

        /// <summary>
        /// Opens Explorer with the plugin file selected in its folder.
        /// </summary>
        private void ButtonOpenFolder_Click(object sender, EventArgs e)
        {
            string path = _path.Text;
            // The file may have been removed since the row was last refreshed; the row then
            // switches to the missing-file message instead of starting Explorer.
            if (!File.Exists(path))
            {
                ShowFileState();
                return;
            }
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = "explorer.exe",
                Arguments = "/select,\"" + path + "\"",
                UseShellExecute = true
            });
        }

        private void SetNamedText(string name, string key)
        {
            // Controls.Find searches all descendants, hidden ones included, and a name that is not
            // found is skipped with no error.
            Control control = Controls.Find(name, true).FirstOrDefault();
            if (control != null)
            {
                control.Text = Strings.Get(key);
            }
        }

        /// <summary>
        /// Makes a header label with its text already loaded; ApplyCaptureLanguage later reloads it
        /// by name.
        /// </summary>
        private static Label HeaderLabel(string name, string key, int x, int width, ContentAlignment align)
        {
            return new Label
            {
                Name = name,
                Text = Strings.Get(key),
                Location = new Point(x, 16),
                Size = new Size(width, 40),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                TextAlign = align,
                Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point)
            };
        }

        /// <summary>Box art for one step: a numbered frame with the step's caption.</summary>
        private static Bitmap Placeholder(int number)
        {
            // Draws at 640 by 160, the same 4:1 shape as the 480 by 120 step box, so Zoom scales
            // it evenly.
            Bitmap bitmap = new Bitmap(640, 160);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Pen border = new Pen(RockTheme.Header, 4F))
            using (Font caption = new Font("Segoe UI", 16F, FontStyle.Regular))
            using (Font badge = new Font("Segoe UI", 28F, FontStyle.Bold))
            {
                g.Clear(Color.FromArgb(241, 245, 249));
                // The 4-pixel frame runs from 6 to 634 across and 6 to 154 down, leaving an even
                // 6-pixel margin.
                g.DrawRectangle(border, 6, 6, 628, 148);
                // The 88-pixel circle spans y 36 to 124, centred on the bitmap's middle line at
                // 80.
                g.FillEllipse(Brushes.White, 500, 36, 88, 88);
                g.DrawEllipse(border, 500, 36, 88, 88);
                g.DrawString(number.ToString(CultureInfo.InvariantCulture), badge, Brushes.Navy, 24F, 28F);
                // The caption key is built from the shot number, so pictures 1 to 8 need keys
                // InstallWebsitePlugin_Shot1 to InstallWebsitePlugin_Shot8.
                g.DrawString(Strings.Get("InstallWebsitePlugin_Shot" + number.ToString(CultureInfo.InvariantCulture)), caption, Brushes.Black, 80F, 40F);
            }

            return bitmap;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Drops the large view's reference before the bitmaps it may show are disposed.
            _largePicture.Image = null;
            foreach (Image image in _images)
            {
                image.Dispose();
            }

            // Clearing the list stops a later close from disposing the same bitmaps twice.
            _images.Clear();
            base.OnFormClosed(e);
        }
    }
}
