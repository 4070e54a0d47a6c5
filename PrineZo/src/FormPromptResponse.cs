/*
 * Shows a modal prompt with a message, one to three answer buttons and an optional text box, and
 * returns either the text of the button that closed it or the text that was typed. The static
 * entry points `Show` and `TryText` each build a form and call `Ask`. `Ask` fills the controls and
 * stores the `_showSecond`, `_showThird` and `_equalButtons` flags, which `OnLoad` later reads to
 * size the buttons and place the text box. It then shows the dialog and maps its result back to a
 * button text. A separate sample path fills a copy that cannot close itself, and compares sample
 * captions through a joined stamp.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{

    public class FormPromptResponse : Form
    {
        /// <summary>
        /// Set by `Ask`: true when the dialog closed with OK, or when an automatic answer matches
        /// the default text of a shown text box; `TryText` reads it after `Ask` returns.
        /// </summary>
        private bool _accepted;
        /// <summary>
        /// Marks a form filled by `FillSample`; `RestoreSampleCaption` and `SampleStamp` do nothing
        /// useful unless it is set.
        /// </summary>
        private bool _sample;
        /// <summary>
        /// Copied from `Ask` and read in `OnLoad`; `Ask` forces it false for danger confirmations,
        /// so the danger styling of the first button is never overwritten by `FitEqualButtons`.
        /// </summary>
        private bool _equalButtons;
        // Largest and smallest font tried when the buttons are sized to fit.
        private const float EqualButtonFontMax = 15f;
        private const float EqualButtonFontMin = 10f;
        /// <summary>
        /// Copies of the button visibility chosen in `Ask`, so `ShownButtons` counts only the
        /// buttons that will actually appear.
        /// </summary>
        private bool _showSecond;
        private bool _showThird;
        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelPage;
        private Label LabelPrompt;
        private Panel PanelResponse;
        private TextBox TextBoxResponse;
        private RockBottomBar RockBottomBar;
        private FlowLayoutPanel FlowLayoutPanelButtons;
        private RockPillButton ButtonResponse1;
        private RockPillButton ButtonResponse2;
        private RockPillButton ButtonResponse3;
        /// <summary>
        /// Sample captions are kept here so `RestoreSampleCaption` can reapply them and
        /// `SampleStamp` can compare two samples.
        /// </summary>
        private string _sampleWindow = "";
        private string _sampleLabel = "";
        private string _sampleButton1 = "";
        private string _sampleButton2 = "";
        private string _sampleButton3 = "";

        public FormPromptResponse()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        // Buttons and the text box are laid out once the dialog font is applied.
        protected override void OnLoad(EventArgs e)
        {
            // `Ask` sets the flags and the text box visibility before the dialog is shown, so both
            // checks below see their final values.
            base.OnLoad(e);
            if (_equalButtons)
            {
                FitEqualButtons();
            }
            if (PanelResponse.Visible)
            {
                // Runs only when the text box is shown; otherwise the prompt keeps its designer
                // `Fill` docking.
                SeatTextBoxUnderPrompt();
            }
        }

        // Shown buttons in panel order; the first button is always shown.
        private List<RockPillButton> ShownButtons()
        {
            List<RockPillButton> shown = new List<RockPillButton> { ButtonResponse1 };
            if (_showSecond) shown.Add(ButtonResponse2);
            if (_showThird) shown.Add(ButtonResponse3);
            return shown;
        }

        // Sizes every shown button to the longest label. The font is stepped down
        // until the row fits the screen's working area; the dialog widens if needed.
        private void FitEqualButtons()
        {
            // Button 1 is the size reference, and a zero height falls back to 48. `chrome` is the
            // difference between window and client width, such as the borders.
            List<RockPillButton> buttons = ShownButtons();
            Font baseFont = ButtonResponse1.Font;
            int height = ButtonResponse1.Height > 0 ? ButtonResponse1.Height : 48;
            int margin = ButtonResponse1.Margin.Horizontal;
            int pad = FlowLayoutPanelButtons.Padding.Horizontal;
            int chrome = Width - ClientSize.Width;
            int workAreaWidth = Screen.FromControl(this).WorkingArea.Width;
            // The row may grow to the working area minus chrome and a 40 px gap, but never below
            // the current client width; for example, a 1920 px area with 16 px chrome allows 1864.
            int maxClient = Math.Max(ClientSize.Width, workAreaWidth - chrome - 40);
            float size = EqualButtonFontMax;
            Font font = new Font(baseFont.FontFamily, size, baseFont.Style, GraphicsUnit.Point);
            int buttonWidth;
            while (true)
            {
                int widest = 0;
                foreach (RockPillButton b in buttons)
                {
                    Size t = TextRenderer.MeasureText(
                        b.Text ?? string.Empty, font, new Size(int.MaxValue, int.MaxValue),
                        TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
                    widest = Math.Max(widest, t.Width);
                }
                // Each button gets the widest label plus an allowance of at least 24 px (the
                // height when larger), but never less than button 1's current width. For example,
                // 180 px text at height 48 gives 228, and three buttons with 16 px margins and 24
                // px padding need 24 + 3 × 244 = 756, which fits in 860.
                buttonWidth = Math.Max(ButtonResponse1.Width, widest + Math.Max(24, height));
                int needed = pad + buttons.Count * (buttonWidth + margin);
                // The loop ends when the row fits or the font reaches the 10 pt floor; stepping
                // 0.5 pt down from 15 pt takes at most 11 passes.
                if (needed <= maxClient || size <= EqualButtonFontMin)
                {
                    // Still too wide at the smallest font: the width is split evenly across
                    // `maxClient`, floored at 48 px, and the dialog is sized to `maxClient`.
                    if (needed > maxClient)
                    {
                        buttonWidth = Math.Max(48, (maxClient - pad) / buttons.Count - margin);
                        needed = maxClient;
                    }
                    // The dialog only grows here and is recentred on its owner, or on the screen
                    // when no live owner exists.
                    if (needed > ClientSize.Width)
                    {
                        ClientSize = new Size(needed, ClientSize.Height);
                        if (Owner != null && !Owner.IsDisposed)
                        {
                            CenterToParent();
                        }
                        else
                        {
                            CenterToScreen();
                        }
                    }
                    break;
                }
                // The rejected font is disposed before a smaller one is made, so only the final
                // font survives the loop.
                font.Dispose();
                size -= 0.5f;
                font = new Font(baseFont.FontFamily, size, baseFont.Style, GraphicsUnit.Point);
            }
            // All three buttons are restyled as light and centred, including hidden ones. This
            // replaces the primary look that `Ask` gave button 1.
            foreach (RockPillButton button in new[] { ButtonResponse1, ButtonResponse2, ButtonResponse3 })
            {
                button.IsPrimary = false;
                button.IsDanger = false;
                button.IsLight = true;
                button.CenterText = true;
                button.WrapText = false;
                button.AutoSize = false;
                button.ForeColor = RockTheme.Header;
                button.Font = font;
                button.Size = new Size(buttonWidth, height);
            }
            // The buttons keep using the final font, so it is disposed only when the form is.
            Disposed += delegate { font.Dispose(); };
        }


        // Seats the text box right under the prompt. The prompt label is measured
        // against its font and capped so the text box stays inside the page.
        private void SeatTextBoxUnderPrompt()
        {
            // Before layout the page may report no width; the panel width, then the designer width
            // of 860, serve as fallbacks.
            int pageWidth = PanelPage.ClientSize.Width;
            if (pageWidth < 1)
            {
                pageWidth = PanelPage.Width > 0 ? PanelPage.Width : 860;
            }
            // The label's left and right padding (24 + 24) is subtracted, so an 860 px page wraps
            // text at 812 px; the width is clamped to at least 1.
            int textWidth = pageWidth - LabelPrompt.Padding.Horizontal;
            if (textWidth < 1)
            {
                textWidth = 1;
            }
            const TextFormatFlags flags = TextFormatFlags.WordBreak |
                TextFormatFlags.TextBoxControl | TextFormatFlags.NoPrefix;
            Size text = TextRenderer.MeasureText(
                LabelPrompt.Text ?? string.Empty, LabelPrompt.Font,
                new Size(textWidth, int.MaxValue), flags);
            // Vertical padding is added back, and the height is never below 40 px.
            int wanted = text.Height + LabelPrompt.Padding.Vertical;
            if (wanted < 40)
            {
                wanted = 40;
            }
            // `promptHeight` is the response panel's height, falling back to 72. The prompt is
            // capped at the page height minus it (264 − 72 = 192 with designer sizes), but only
            // when that space exceeds 40 px.
            int promptHeight = PanelResponse.Height > 0 ? PanelResponse.Height : 72;
            int maxPrompt = PanelPage.ClientSize.Height - promptHeight;
            if (maxPrompt > 40 && wanted > maxPrompt)
            {
                wanted = maxPrompt;
            }
            // Docking is dropped so the explicit bounds below take effect.
            LabelPrompt.AutoSize = false;
            LabelPrompt.Dock = DockStyle.None;
            LabelPrompt.SetBounds(0, 0, pageWidth, wanted);
            PanelResponse.Dock = DockStyle.None;
            // The response panel sits directly under the prompt rather than docked to the page
            // bottom.
            PanelResponse.SetBounds(0, wanted, pageWidth, promptHeight);
        }


        // True when the operator confirmed a value; cancelling or closing the
        // dialog leaves it false and the text empty.
        public static bool TryText(string windowText, string labelText, string okText, string cancelText, Form owner, out string text)
        {
            using (FormPromptResponse form = new FormPromptResponse())
            {
                // Always shows an empty text box with no third button. Closing the window yields
                // an empty value rather than the OK text, and the prompt is spoken.
                string value = form.Ask(windowText, labelText, okText, true, string.Empty, cancelText, false, string.Empty, false, owner, true, false);
                // Anything but OK discards the typed text, so the out value is empty whenever the
                // method returns false.
                text = form._accepted ? (value ?? string.Empty) : string.Empty;
                return form._accepted;
            }
        }

        /// <summary>
        /// Returns the clicked button's text, or the typed text when the text box is shown and OK
        /// is pressed. The form is disposed when the call returns.
        /// </summary>
        public static string Show(string windowText, string labelText, string button1Text,
            bool displayTextBox = false, string defaultValue = "", string button2Text = "",
            bool suppressSpeech = false, string button3Text = "", bool largeWindow = false,
            Form owner = null, bool closedReturnsEmpty = false, bool dangerConfirm = false,
            string button1TipKey = "", string button2TipKey = "", string textTipKey = "", string button3TipKey = "",
            bool equalButtons = false, bool escapePressesThird = false)
        {
            using (FormPromptResponse form = new FormPromptResponse())
            {
                return form.Ask(windowText, labelText, button1Text, displayTextBox, defaultValue,
                    button2Text, suppressSpeech, button3Text, largeWindow, owner, closedReturnsEmpty,
                    dangerConfirm, button1TipKey, button2TipKey, textTipKey, button3TipKey, equalButtons,
                    escapePressesThird);
            }
        }

        private string Ask(string windowText, string labelText, string button1Text,
            bool displayTextBox, string defaultValue, string button2Text, bool suppressSpeech,
            string button3Text, bool largeWindow, Form owner, bool closedReturnsEmpty,
            bool dangerConfirm, string button1TipKey = "", string button2TipKey = "",
            string textTipKey = "", string button3TipKey = "", bool equalButtons = false,
            bool escapePressesThird = false)
        {
            // A demo capture may answer the prompt without showing it; consent
            // prompts are always shown.
            string autoAnswer;
            // The automatic answer is returned without showing the form; `_accepted` is true only
            // if a text box was requested and the answer equals the default text.
            if (!CaptureConsentPrompt.IsConsentTitle(windowText)
                && DemoCapturePrompt.TryAutoAnswer(displayTextBox, defaultValue,
                    button1Text, button2Text, button3Text, out autoAnswer))
            {
                _accepted = displayTextBox
                    && string.Equals(autoAnswer, defaultValue ?? string.Empty, StringComparison.Ordinal);
                return autoAnswer;
            }

            bool showThird = !string.IsNullOrEmpty(button3Text);
            bool showSecond = !string.IsNullOrEmpty(button2Text);
            string title = windowText ?? string.Empty;
            Text = title;
            // A blank window title shows as "Prompt" in the header while the caption stays blank.
            LabelPageTitle.Text = string.IsNullOrWhiteSpace(title) ? "Prompt" : title;
            LabelPrompt.Text = labelText ?? string.Empty;
            PanelResponse.Visible = displayTextBox;
            TextBoxResponse.Text = defaultValue ?? string.Empty;
            ButtonResponse1.Text = button1Text ?? string.Empty;
            // A dangerous first choice is drawn as a danger button instead of the primary one.
            ButtonResponse1.IsPrimary = !dangerConfirm;
            ButtonResponse1.IsDanger = dangerConfirm;
            ButtonResponse1.IsLight = false;
            ButtonResponse1.ForeColor = dangerConfirm ? RockTheme.Danger : Color.White;
            ButtonResponse2.Text = button2Text ?? string.Empty;
            ButtonResponse2.Visible = showSecond;
            ButtonResponse3.Text = button3Text ?? string.Empty;
            ButtonResponse3.Visible = showThird;
            ApplySermonChoiceTips(ButtonResponse1, ButtonResponse2, button1TipKey, button2TipKey, textTipKey);
            ApplyNamedTip(ButtonResponse3, button3TipKey);
            // For danger confirmations with a second button, both Enter and Escape press that
            // second button, and it also takes focus below.
            if (dangerConfirm && showSecond)
            {
                AcceptButton = ButtonResponse2;
                CancelButton = ButtonResponse2;
            }
            // Escape may be routed to the third choice instead.
            if (escapePressesThird && showThird)
            {
                CancelButton = ButtonResponse3;
            }
            _showSecond = showSecond;
            _showThird = showThird;
            _equalButtons = equalButtons && !dangerConfirm;
            // The text box takes focus only when it holds a default value.
            if (displayTextBox && !string.IsNullOrEmpty(defaultValue))
            {
                ActiveControl = TextBoxResponse;
            }
            if (dangerConfirm && showSecond)
            {
                ButtonResponse2.Select();
            }

            if (!suppressSpeech)
            {
                FormVoiceSupport.Instance.Say(labelText ?? string.Empty, true, false, null, null, null);
            }
            StartupDialogGuard.ClearSplashes(title);
            // The dialog is shown in front of the given owner when it is alive. Otherwise it uses
            // the active form, or failing that the most recent open form, other than this one,
            // accepted by `StartupSplash.OwnedByThisThread`.
            Form front = owner != null && !owner.IsDisposed
                ? owner
                : Form.ActiveForm ?? Application.OpenForms.Cast<Form>()
                    .LastOrDefault(form => !ReferenceEquals(form, this) && StartupSplash.OwnedByThisThread(form));
            DialogResult result;
            try
            {
                result = OwnedDialog.ShowFront(front != null && !front.IsDisposed ? front : null, this);
            }
            finally
            {
                // The virtual keyboard is hidden even if showing the dialog throws.
                if (displayTextBox)
                {
                    FormVirtualKeyboard.Instance.Hide();
                }
            }
            // Map the dialog result back to the text of the button that closed it.
            string resolvedButtonText;
            // The designer assigns OK, No and Abort to buttons 1, 2 and 3. Any other result, such
            // as closing the window, returns an empty string or button 1's text depending on
            // `closedReturnsEmpty`.
            switch (result)
            {
                case DialogResult.OK:
                    resolvedButtonText = button1Text ?? string.Empty;
                    break;
                case DialogResult.No:
                    resolvedButtonText = button2Text ?? string.Empty;
                    break;
                case DialogResult.Abort:
                    resolvedButtonText = button3Text ?? string.Empty;
                    break;
                default:
                    resolvedButtonText = closedReturnsEmpty ? string.Empty : (button1Text ?? string.Empty);
                    break;
            }
            string value = resolvedButtonText;
            _accepted = result == DialogResult.OK;
            // Only an OK result replaces the button text with the typed value.
            if (displayTextBox && result == DialogResult.OK)
            {
                value = TextBoxResponse.Text ?? defaultValue ?? string.Empty;
            }
            return value;
        }

        // Applies the tooltip keys of the first two buttons and the text box.
        private void ApplySermonChoiceTips(Control appButton, Control emailButton, string appTipKey, string emailTipKey, string textTipKey)
        {
            ApplyNamedTip(appButton, appTipKey);
            ApplyNamedTip(emailButton, emailTipKey);
            ApplyNamedTip(TextBoxResponse, textTipKey);
        }

        private static void ApplyNamedTip(Control control, string tipKey)
        {
            // Empty keys and keys not ending in "_ToolTip" are ignored, leaving the control
            // without a tooltip.
            if (string.IsNullOrEmpty(tipKey) || !tipKey.EndsWith("_ToolTip", StringComparison.Ordinal))
            {
                return;
            }
            LorleVelToolTips.Set(control, tipKey, true);
        }

        // Preview entry: fills an inert copy of the dialog and shows it as a
        // screenshot sample beside the owner.
        public static void ShowSample(string windowText, string labelText, string button1Text, string button2Text, string button3Text, Form owner)
        {
            // The form is not disposed here, unlike in `Show`; it is passed to
            // `ScreenshotSampleWindow.Show`.
            FormPromptResponse form = new FormPromptResponse();
            form.FillSample(windowText, labelText, button1Text, button2Text, button3Text);
            ScreenshotSampleWindow.Show(form, owner);
        }

        private void FillSample(string windowText, string labelText, string button1Text, string button2Text, string button3Text)
        {
            _sample = true;
            _sampleWindow = windowText ?? string.Empty;
            _sampleLabel = labelText ?? string.Empty;
            _sampleButton1 = button1Text ?? string.Empty;
            _sampleButton2 = button2Text ?? string.Empty;
            _sampleButton3 = button3Text ?? string.Empty;
            // Clearing the dialog results and the accept and cancel buttons keeps clicks, Enter
            // and Escape from closing the sample.
            ButtonResponse1.DialogResult = DialogResult.None;
            ButtonResponse2.DialogResult = DialogResult.None;
            ButtonResponse3.DialogResult = DialogResult.None;
            AcceptButton = null;
            CancelButton = null;
            PanelResponse.Visible = false;
            RestoreSampleCaption();
        }

        /// <summary>
        /// Does nothing on a normal prompt. On a sample it rewrites the captions from the stored
        /// fields and shows buttons 2 and 3 only when their text is non-empty.
        /// </summary>
        public void RestoreSampleCaption()
        {
            if (!_sample)
            {
                return;
            }
            string title = _sampleWindow;
            Text = title;
            LabelPageTitle.Text = string.IsNullOrWhiteSpace(title) ? "Prompt" : title;
            LabelPrompt.Text = _sampleLabel;
            ButtonResponse1.Text = _sampleButton1;
            ButtonResponse2.Text = _sampleButton2;
            ButtonResponse2.Visible = !string.IsNullOrEmpty(_sampleButton2);
            ButtonResponse3.Text = _sampleButton3;
            ButtonResponse3.Visible = !string.IsNullOrEmpty(_sampleButton3);
        }

        // True unless both forms are prompt samples and their captions differ.
        public static bool SameCapturedSample(Form existing, Form incoming)
        {
            FormPromptResponse current = existing as FormPromptResponse;
            FormPromptResponse incomingPrompt = incoming as FormPromptResponse;
            // A form that is not a prompt, or two forms that are not samples, counts as the same.
            if (current == null || incomingPrompt == null)
                return true;
            if (!current._sample && !incomingPrompt._sample)
                return true;
            // A non-sample stamp is "", so a sample with all-empty captions ("\n\n\n\n") still
            // differs from a non-sample.
            return string.Equals(current.SampleStamp(), incomingPrompt.SampleStamp(), StringComparison.Ordinal);
        }

        private string SampleStamp()
        {
            if (!_sample)
                return "";
            // Five fields joined by newlines; any caption difference changes the stamp.
            return _sampleWindow + "\n" + _sampleLabel + "\n"
                + _sampleButton1 + "\n" + _sampleButton2 + "\n" + _sampleButton3;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Buttons are added in the order 3, 2, 1 to a right-to-left flow, so button 3 sits at the
        /// right edge and button 1 furthest left. The page is added before the header and bottom
        /// bars so that its `Fill` docking takes the space left between them.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelPage = new Panel();
            LabelPrompt = new Label();
            PanelResponse = new Panel();
            TextBoxResponse = new TextBox();
            RockBottomBar = new RockBottomBar();
            FlowLayoutPanelButtons = new FlowLayoutPanel();
            ButtonResponse3 = new RockPillButton();
            ButtonResponse2 = new RockPillButton();
            ButtonResponse1 = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelPage.SuspendLayout();
            PanelResponse.SuspendLayout();
            RockBottomBar.SuspendLayout();
            FlowLayoutPanelButtons.SuspendLayout();
            SuspendLayout();
            // 
            // RockHeaderBar
            // 
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(860, 64);
            RockHeaderBar.TabIndex = 0;
            // 
            // LabelBrand
            // 
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(180, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.PromptResponse_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(210, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(630, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.PromptResponse_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // PanelPage
            // 
            PanelPage.BackColor = RockTheme.Page;
            PanelPage.Controls.Add(LabelPrompt);
            PanelPage.Controls.Add(PanelResponse);
            PanelPage.Dock = DockStyle.Fill;
            PanelPage.Location = new Point(0, 64);
            PanelPage.Name = "PanelPage";
            PanelPage.Size = new Size(860, 264);
            PanelPage.TabIndex = 1;
            // 
            // LabelPrompt
            // 
            LabelPrompt.BackColor = RockTheme.Page;
            LabelPrompt.Dock = DockStyle.Fill;
            LabelPrompt.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            LabelPrompt.ForeColor = RockTheme.Label;
            LabelPrompt.Location = new Point(0, 0);
            LabelPrompt.Name = "LabelPrompt";
            LabelPrompt.Padding = new System.Windows.Forms.Padding(24, 16, 24, 8);
            LabelPrompt.Size = new Size(860, 192);
            LabelPrompt.TabIndex = 0;
            LabelPrompt.Text = Strings.PromptResponse_LabelPrompt_Text;
            LabelPrompt.TextAlign = ContentAlignment.TopLeft;
            // 
            // PanelResponse
            // 
            PanelResponse.BackColor = RockTheme.Page;
            PanelResponse.Controls.Add(TextBoxResponse);
            PanelResponse.Dock = DockStyle.Bottom;
            PanelResponse.Location = new Point(0, 192);
            PanelResponse.Name = "PanelResponse";
            PanelResponse.Padding = new System.Windows.Forms.Padding(24, 8, 24, 8);
            PanelResponse.Size = new Size(860, 72);
            PanelResponse.TabIndex = 1;
            PanelResponse.Visible = true;
            // 
            // TextBoxResponse
            // 
            TextBoxResponse.BackColor = Color.White;
            TextBoxResponse.BorderStyle = BorderStyle.FixedSingle;
            TextBoxResponse.Dock = DockStyle.Fill;
            TextBoxResponse.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            TextBoxResponse.ForeColor = Color.Black;
            TextBoxResponse.Location = new Point(24, 8);
            TextBoxResponse.Name = "TextBoxResponse";
            TextBoxResponse.Size = new Size(812, 56);
            TextBoxResponse.TabIndex = 0;
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(FlowLayoutPanelButtons);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Location = new Point(0, 328);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(860, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // FlowLayoutPanelButtons
            // 
            FlowLayoutPanelButtons.BackColor = RockTheme.Header;
            FlowLayoutPanelButtons.Controls.Add(ButtonResponse3);
            FlowLayoutPanelButtons.Controls.Add(ButtonResponse2);
            FlowLayoutPanelButtons.Controls.Add(ButtonResponse1);
            FlowLayoutPanelButtons.Dock = DockStyle.Fill;
            FlowLayoutPanelButtons.FlowDirection = FlowDirection.RightToLeft;
            FlowLayoutPanelButtons.Location = new Point(0, 0);
            FlowLayoutPanelButtons.Name = "FlowLayoutPanelButtons";
            FlowLayoutPanelButtons.Padding = new System.Windows.Forms.Padding(12);
            FlowLayoutPanelButtons.Size = new Size(860, 72);
            FlowLayoutPanelButtons.TabIndex = 0;
            FlowLayoutPanelButtons.WrapContents = false;
            // 
            // ButtonResponse3
            // 
            ButtonResponse3.BackColor = RockTheme.Header;
            ButtonResponse3.CenterText = true;
            ButtonResponse3.DialogResult = DialogResult.Abort;
            ButtonResponse3.FlatStyle = FlatStyle.Flat;
            ButtonResponse3.Font = new Font("Segoe UI Semibold", EqualButtonFontMax, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            ButtonResponse3.ForeColor = RockTheme.Header;
            ButtonResponse3.IsLight = true;
            ButtonResponse3.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
            ButtonResponse3.Name = "ButtonResponse3";
            ButtonResponse3.Size = new Size(200, 48);
            ButtonResponse3.TabIndex = 2;
            ButtonResponse3.Text = Strings.PromptResponse_ButtonResponse3_Text;
            ButtonResponse3.UseVisualStyleBackColor = false;
            // 
            // ButtonResponse2
            // 
            ButtonResponse2.BackColor = RockTheme.Header;
            ButtonResponse2.CenterText = true;
            ButtonResponse2.DialogResult = DialogResult.No;
            ButtonResponse2.FlatStyle = FlatStyle.Flat;
            ButtonResponse2.Font = new Font("Segoe UI Semibold", EqualButtonFontMax, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            ButtonResponse2.ForeColor = RockTheme.Header;
            ButtonResponse2.IsLight = true;
            ButtonResponse2.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
            ButtonResponse2.Name = "ButtonResponse2";
            ButtonResponse2.Size = new Size(200, 48);
            ButtonResponse2.TabIndex = 1;
            ButtonResponse2.Text = Strings.PromptResponse_ButtonResponse2_Text;
            ButtonResponse2.UseVisualStyleBackColor = false;
            // 
            // ButtonResponse1
            // 
            ButtonResponse1.BackColor = RockTheme.Header;
            ButtonResponse1.CenterText = true;
            ButtonResponse1.DialogResult = DialogResult.OK;
            ButtonResponse1.FlatStyle = FlatStyle.Flat;
            ButtonResponse1.Font = new Font("Segoe UI Semibold", EqualButtonFontMax, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            ButtonResponse1.ForeColor = Color.White;
            ButtonResponse1.IsPrimary = true;
            ButtonResponse1.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
            ButtonResponse1.Name = "ButtonResponse1";
            ButtonResponse1.Size = new Size(200, 48);
            ButtonResponse1.TabIndex = 0;
            ButtonResponse1.Text = Strings.PromptResponse_ButtonResponse1_Text;
            ButtonResponse1.UseVisualStyleBackColor = false;
            // 
            // FormPromptResponse
            // 
            AcceptButton = ButtonResponse1;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            ClientSize = new Size(860, 400);
            Controls.Add(PanelPage);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormPromptResponse";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.PromptResponse_Form_Text;
            TopMost = true;
            RockHeaderBar.ResumeLayout(false);
            PanelPage.ResumeLayout(false);
            PanelResponse.ResumeLayout(false);
            PanelResponse.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            FlowLayoutPanelButtons.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
