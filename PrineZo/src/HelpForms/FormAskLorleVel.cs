/*
 * A help window that sends a typed or dictated question to AskLorleVelClient and keeps every
 * exchange in a read-only rich text box. AskAsync blocks repeat presses with _busy, awaits the
 * client with the earlier turns, and on success stores the question and the plain-text answer in
 * _turns. It then appends both to the box with bold runs and scrolls so the answer's first line is
 * in view. _lastAnswer holds the plain text that Speak reads. A sample mode fills in one fixed
 * exchange when the window is shown, without calling the client.
 */
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo.HelpForms
{
    // Ask LorleVel™ in its own window: a question box, a Mic to dictate the
    // question, Ask, and the answer. The last answer can be read aloud with
    // Speak.
    public class FormAskLorleVel : Form
    {
        // One exchange after another, oldest first, so the person can ask a
        // follow-up and read the whole line above
        private readonly List<AskLorleVelTurn> _turns = new List<AskLorleVelTurn>();
        // The last answer kept as plain text so Speak reads it and none of the
        // formatting marks
        private string _lastAnswer = string.Empty;
        /// <summary>
        /// True while an ask is in flight, so a second Ask press, or Enter through AcceptButton,
        /// returns at once instead of sending the question twice.
        /// </summary>
        private bool   _busy;
        /// <summary>
        /// Set only by ShowSample before the window is shown, and read in OnShown.
        /// </summary>
        private bool   _showSample;
        /// <summary>
        /// Created on the first bold run by BoldAnswerFont, reused for every later bold run, and
        /// disposed in OnFormClosed.
        /// </summary>
        private Font   _boldAnswerFont;

        public const string SampleQuestion = "How do I print a visitor label?";
        public const string SampleAnswer = "From the user manual, section "
            + "**Visitors**: **Print Visitor Label** asks you to confirm, then prints a "
            + "label for the name on the screen. The welcome line is the active church's "
            + "welcome. This sample answer was not sent to an AI provider.";

        /// <summary>
        /// Edit-control messages sent through SendMessage in ShowAnswerFrom: this one returns the
        /// index of the top visible line, and EmLineScroll scrolls by the line count passed in
        /// lParam.
        /// </summary>
        private const int EmGetFirstVisibleLine = 206;
        private const int EmLineScroll = 182;

        private IContainer components;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardAsk;
        private Label LabelStatus;
        private Label LabelAnswer;
        private RichTextBox RichTextBoxConversation;
        private Panel PanelQuestion;
        private Label LabelYourQuestion;
        private TextBox TextBoxQuestion;
        private RockPillButton ButtonMic;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private RockPillButton ButtonSpeak;
        private RockPillButton ButtonAsk;
        private RockPillButton ButtonClose;

        // Opens only when Ask LorleVel is switched on.
        public static void Show(Form owner)
        {
            // Returns without showing anything when help is switched off, so callers need not
            // check first.
            if (!AiServices.HelpEnabled()) return;
            // The using block disposes the form once OwnedDialog.Show returns and the block ends.
            using (var form = new FormAskLorleVel())
            {
                OwnedDialog.Show(owner, form);
            }
        }

        public static void ShowSample(Form owner)
        {
            // There is no using block here; the form is handed to ScreenshotSampleWindow.Show as
            // it stands.
            var form = new FormAskLorleVel();
            // Must be set before the window is shown, because OnShown reads it.
            form._showSample = true;
            ScreenshotSampleWindow.Show(form, owner);
        }

        public FormAskLorleVel()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            
            // InitializeComponent leaves the Mic hidden, so it gets its ready glyph here before it
            // is made visible.
            MicGlyph.ShowReady(this.ButtonMic);
            this.ButtonMic.Visible = true;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The sample is filled in only once the window is shown, because ShowAnswerFrom skips
            // the scroll while the box has no handle.
            if (_showSample) ShowCapturedAnswer();
            FocusQuestion();
        }

        private void FocusQuestion()
        {
            if (TextBoxQuestion.CanFocus) TextBoxQuestion.Focus();
        }

        private void ShowCapturedAnswer()
        {
            TextBoxQuestion.Text = SampleQuestion;
            // Speak gets the plain text, while the marked SampleAnswer goes to AppendTurn, which
            // splits it into bold and plain runs.
            _lastAnswer = AskLorleVelFormatting.Plain(SampleAnswer);
            AppendTurn("You", SampleQuestion);
            int answerStart = AppendTurn("Ask LorleVel™", SampleAnswer);
            ShowAnswerFrom(answerStart);
            ButtonSpeak.Enabled = true;
            LabelStatus.Text = "Sample answer from the Visitors section of the user manual. Nothing was sent.";
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _boldAnswerFont?.Dispose();
            _boldAnswerFont = null;
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Awaiting here keeps the UI thread free while the reply is fetched.
        /// </summary>
        private async void ButtonAsk_Click(object sender, EventArgs e) => await AskAsync();

        // The Mic inserts at the caret so a question can be half typed and part
        // spoken.
        private void ButtonMic_Click(object sender, EventArgs e)
        {
            // A press while dictation is already listening stops it instead of starting another
            // session.
            if (DictationService.IsListening) { DictationService.Stop(); return; }
            ButtonMic.Text = "Listening";
            MicGlyph.ShowRecording(ButtonMic);
            DictationService.Tap(this, outcome =>
            {
                // The callback can arrive after the window has closed, when its controls are
                // already disposed.
                if (IsDisposed) return;
                ButtonMic.Text = "Mic";
                MicGlyph.ShowReady(ButtonMic);
                if (!string.IsNullOrWhiteSpace(outcome.Text))
                {
                    CaretInsert.Into(TextBoxQuestion, outcome.Text);
                    LabelStatus.Text = "Press Ask when the question looks right.";
                }
                else if (!outcome.UserStopped && !outcome.Failed && !outcome.Explained)
                {
                    // Silence is reported only when the outcome is not marked UserStopped, Failed
                    // or Explained.
                    LabelStatus.Text = "The microphone did not hear a question.";
                }
                FocusQuestion();
            }, "Ask LorleVel™");
        }

        // Speak toggles: the same Speak button reads the latest reply aloud and,
        // pressed again while talking, silences it.
        private void ButtonSpeak_Click(object sender, EventArgs e)
        {
            // Covers the case where no answer has been received yet; the status line says why
            // nothing happens.
            if (string.IsNullOrWhiteSpace(_lastAnswer))
            {
                LabelStatus.Text = "Ask a question first.";
                return;
            }
            HelpAnnunciator.Toggle(ButtonSpeak, _lastAnswer, ButtonSpeak.Text);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            // Close is also Esc, so make sure the voice is off rather than
            // carrying on after the conversation has gone
            FormVoiceSupport.Instance.StopSpeaking();
            Close();
        }

        private async Task AskAsync()
        {
            if (_busy) return;
            // Trimming makes a question of only spaces or line breaks count as empty.
            string question = TextBoxQuestion.Text.Trim();
            if (question.Length == 0)
            {
                LabelStatus.Text = "Type a question first.";
                FocusQuestion();
                return;
            }
            _busy = true;
            ButtonAsk.Enabled = false;
            LabelStatus.Text = "Asking…";
            try
            {
                // _turns holds only the earlier exchanges, because the current question is added
                // only after a successful reply, so a failed ask leaves the history unchanged.
                AskLorleVelResult result = await AskLorleVelClient.AskAsync(question, _turns);
                // The window can be closed while the reply is awaited; its controls are gone then.
                if (IsDisposed) return;
                if (!result.Ok)
                {
                    LabelStatus.Text = "Ask LorleVel™ did not answer.";
                    OwnedDialog.ShowMessage(this, result.Error,
                        "Ask LorleVel™", MessageBoxButtons.OK, MessageBoxIcon.None);
                    // Returning inside try still runs finally, which enables Ask again.
                    return;
                }
                // The history and _lastAnswer keep the plain text, and the raw result.Text with
                // its marks goes to AppendTurn so its bold runs are drawn.
                string plain = AskLorleVelFormatting.Plain(result.Text);
                _turns.Add(new AskLorleVelTurn { FromUser = true, Text = question });
                _turns.Add(new AskLorleVelTurn { FromUser = false, Text = plain });
                _lastAnswer = plain;
                AppendTurn("You", question);
                int answerStart = AppendTurn("Ask LorleVel™", result.Text);
                ShowAnswerFrom(answerStart);
                // The question box is cleared only on success, so after a failure the same
                // question is still there to ask again.
                TextBoxQuestion.Text = string.Empty;
                LabelStatus.Text = "Ask another question, or press Speak.";
                ButtonSpeak.Enabled = true;
                FocusQuestion();
            }
            finally
            {
                _busy = false;
                // Closing the window during an ask disposes the button, so it is only touched
                // while the form still exists.
                if (!IsDisposed) ButtonAsk.Enabled = true;
            }
        }

        // Adds one exchange to the conversation and returns where the answer
        // begins, so an answer taller than the window is shown from its opening
        // words rather than from the top of the question after it.
        private int AppendTurn(string who, string text)
        {
            int answerStart = 0;
            // ReadOnly is lifted only for the appends and restored in finally, even if an append
            // throws.
            bool wasReadOnly = RichTextBoxConversation.ReadOnly;
            RichTextBoxConversation.ReadOnly = false;
            try
            {
                // A blank line separates exchanges but is not put before the first one.
                if (RichTextBoxConversation.TextLength > 0) AppendRun("\r\n\r\n", false);
                // Taken after the separator, so it points at the first letter of the speaker name.
                // For example, 40 characters plus the 4-character separator gives 44.
                answerStart = RichTextBoxConversation.TextLength;
                AppendRun(who, true);
                AppendRun("\r\n", false);
                foreach (AskLorleVelFormatting.Run run in AskLorleVelFormatting.Runs(text))
                    AppendRun(run.Text, run.Bold);
            }
            finally
            {
                RichTextBoxConversation.ReadOnly = wasReadOnly;
            }
            return answerStart;
        }

        // Puts the caret at the start of the answer and scrolls the text by
        // as many lines as needed to bring that line into view.
        private void ShowAnswerFrom(int index)
        {
            RichTextBox box = RichTextBoxConversation;
            // An index outside the text falls back to the start of the box.
            if (index < 0 || index > box.TextLength) index = 0;
            box.SelectionStart = index;
            box.SelectionLength = 0;
            // Without a window handle the scroll messages cannot be sent, so only the caret
            // position is set.
            if (!box.IsHandleCreated) return;
            int answerLine = box.GetLineFromCharIndex(index);
            int firstVisible = (int)SendMessage(box.Handle, EmGetFirstVisibleLine,
                IntPtr.Zero, IntPtr.Zero);
            // The result is passed as the line count to the scroll message, where a negative count
            // scrolls up and zero skips the message.
            int lines = AskLorleVelFormatting.LinesToShowAnswerStart(answerLine, firstVisible);
            if (lines != 0) SendMessage(box.Handle, EmLineScroll, IntPtr.Zero, lines);
        }

        private void AppendRun(string text, bool bold)
        {
            // Empty runs are skipped so no empty formatting is added.
            if (string.IsNullOrEmpty(text)) return;
            // Moving the empty selection to the end makes the font and colour below apply to the
            // text that AppendText adds.
            RichTextBoxConversation.SelectionStart = RichTextBoxConversation.TextLength;
            RichTextBoxConversation.SelectionLength = 0;
            RichTextBoxConversation.SelectionFont = bold ? BoldAnswerFont() : RichTextBoxConversation.Font;
            RichTextBoxConversation.SelectionColor = RockTheme.Label;
            RichTextBoxConversation.AppendText(text);
        }

        private Font BoldAnswerFont()
        {
            // The bold font is derived from the box's own font on first use, so it keeps the same
            // family and size.
            return _boldAnswerFont ?? (_boldAnswerFont = new Font(RichTextBoxConversation.Font, FontStyle.Bold));
        }

        protected override void Dispose(bool disposing)
        {
            // Releases what components holds. The bold font is released in OnFormClosed instead.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new Label();
            this.LabelPageTitle = new Label();
            this.PanelBody = new Panel();
            this.CardAsk = new RockCardPanel();
            this.LabelStatus = new Label();
            this.LabelAnswer = new Label();
            this.RichTextBoxConversation = new CaretlessRichTextBox();
            this.PanelQuestion = new Panel();
            this.LabelYourQuestion = new Label();
            this.TextBoxQuestion = new TextBox();
            this.ButtonMic = new RockPillButton();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonSpeak = new RockPillButton();
            this.ButtonAsk = new RockPillButton();
            this.ButtonClose = new RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.CardAsk.SuspendLayout();
            this.PanelQuestion.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            //
            // RockHeaderBar
            //
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = DockStyle.Top;
            this.RockHeaderBar.ForeColor = RockTheme.HeaderText;
            this.RockHeaderBar.Location = new Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new Size(920, 64);
            this.RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            this.LabelBrand.BackColor = RockTheme.Header;
            this.LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelBrand.ForeColor = RockTheme.HeaderText;
            this.LabelBrand.Location = new Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new Size(280, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = Strings.AskLorleVel_LabelBrand_Text;
            this.LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            this.LabelPageTitle.BackColor = RockTheme.Header;
            this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new Point(320, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new Size(580, 40);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = Strings.AskLorleVel_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            this.PanelBody.BackColor = RockTheme.Page;
            this.PanelBody.Controls.Add(this.CardAsk);
            this.PanelBody.Dock = DockStyle.Fill;
            this.PanelBody.Location = new Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Padding = new Padding(12, 8, 12, 8);
            this.PanelBody.Size = new Size(920, 584);
            this.PanelBody.TabIndex = 1;
            //
            // CardAsk
            //
            this.CardAsk.BackColor = RockTheme.Card;
            this.CardAsk.Controls.Add(this.RichTextBoxConversation);
            this.CardAsk.Controls.Add(this.PanelQuestion);
            this.CardAsk.Controls.Add(this.LabelAnswer);
            this.CardAsk.Controls.Add(this.LabelStatus);
            this.CardAsk.Dock = DockStyle.Fill;
            this.CardAsk.Location = new Point(12, 8);
            this.CardAsk.Name = "CardAsk";
            this.CardAsk.Padding = new Padding(16, 12, 16, 12);
            this.CardAsk.Size = new Size(896, 568);
            this.CardAsk.TabIndex = 0;
            this.CardAsk.Title = "";
            //
            // LabelStatus
            //
            this.LabelStatus.BackColor = RockTheme.Card;
            this.LabelStatus.Dock = DockStyle.Top;
            this.LabelStatus.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelStatus.ForeColor = RockTheme.Label;
            this.LabelStatus.Location = new Point(16, 12);
            this.LabelStatus.Name = "LabelStatus";
            this.LabelStatus.Size = new Size(864, 44);
            this.LabelStatus.TabIndex = 0;
            this.LabelStatus.Text = Strings.AskLorleVel_LabelStatus_Text;
            this.LabelStatus.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelAnswer
            //
            this.LabelAnswer.BackColor = RockTheme.Card;
            this.LabelAnswer.Dock = DockStyle.Top;
            this.LabelAnswer.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelAnswer.ForeColor = RockTheme.Label;
            this.LabelAnswer.Location = new Point(16, 56);
            this.LabelAnswer.Name = "LabelAnswer";
            this.LabelAnswer.Size = new Size(864, 36);
            this.LabelAnswer.TabIndex = 1;
            this.LabelAnswer.Text = Strings.AskLorleVel_LabelAnswer_Text;
            this.LabelAnswer.TextAlign = ContentAlignment.MiddleLeft;
            //
            // RichTextBoxConversation
            //
            this.RichTextBoxConversation.BackColor = Color.White;
            this.RichTextBoxConversation.BorderStyle = BorderStyle.None;
            this.RichTextBoxConversation.Cursor = Cursors.Default;
            this.RichTextBoxConversation.Dock = DockStyle.Fill;
            this.RichTextBoxConversation.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.RichTextBoxConversation.ForeColor = RockTheme.Label;
            this.RichTextBoxConversation.Location = new Point(16, 92);
            this.RichTextBoxConversation.Name = "RichTextBoxConversation";
            this.RichTextBoxConversation.ReadOnly = true;
            this.RichTextBoxConversation.Size = new Size(864, 256);
            this.RichTextBoxConversation.TabIndex = 4;
            this.RichTextBoxConversation.TabStop = false;
            this.RichTextBoxConversation.Text = "";
            //
            // PanelQuestion
            //
            this.PanelQuestion.BackColor = RockTheme.Card;
            this.PanelQuestion.Controls.Add(this.LabelYourQuestion);
            this.PanelQuestion.Controls.Add(this.TextBoxQuestion);
            this.PanelQuestion.Controls.Add(this.ButtonMic);
            this.PanelQuestion.Dock = DockStyle.Bottom;
            this.PanelQuestion.Location = new Point(16, 348);
            this.PanelQuestion.Name = "PanelQuestion";
            this.PanelQuestion.Size = new Size(864, 208);
            this.PanelQuestion.TabIndex = 2;
            //
            // LabelYourQuestion
            //
            this.LabelYourQuestion.BackColor = RockTheme.Card;
            this.LabelYourQuestion.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelYourQuestion.ForeColor = RockTheme.Label;
            this.LabelYourQuestion.Location = new Point(0, 8);
            this.LabelYourQuestion.Name = "LabelYourQuestion";
            this.LabelYourQuestion.Size = new Size(840, 36);
            this.LabelYourQuestion.TabIndex = 0;
            this.LabelYourQuestion.Text = Strings.AskLorleVel_LabelYourQuestion_Text;
            this.LabelYourQuestion.TextAlign = ContentAlignment.MiddleLeft;
            //
            // TextBoxQuestion
            //
            this.TextBoxQuestion.BackColor = Color.White;
            this.TextBoxQuestion.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TextBoxQuestion.ForeColor = Color.Black;
            this.TextBoxQuestion.Location = new Point(0, 48);
            this.TextBoxQuestion.Multiline = true;
            this.TextBoxQuestion.Name = "TextBoxQuestion";
            this.TextBoxQuestion.PlaceholderText = "Type a question";
            this.TextBoxQuestion.ScrollBars = ScrollBars.Vertical;
            this.TextBoxQuestion.Size = new Size(676, 144);
            this.TextBoxQuestion.TabIndex = 0;
            this.TextBoxQuestion.WordWrap = true;
            //
            // ButtonMic
            //
            this.ButtonMic.BackColor = RockTheme.Card;
            this.ButtonMic.CenterText = true;
            this.ButtonMic.FlatStyle = FlatStyle.Flat;
            this.ButtonMic.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonMic.ForeColor = Color.White;
            this.ButtonMic.IsPrimary = true;
            this.ButtonMic.Location = new Point(692, 96);
            this.ButtonMic.Name = "ButtonMic";
            this.ButtonMic.Size = new Size(160, 48);
            this.ButtonMic.TabIndex = 1;
            this.ButtonMic.Text = Strings.AskLorleVel_ButtonMic_Text;
            this.ButtonMic.UseVisualStyleBackColor = false;
            this.ButtonMic.Visible = false;
            this.ButtonMic.Click += new EventHandler(this.ButtonMic_Click);
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonSpeak);
            this.RockBottomBar.Controls.Add(this.ButtonAsk);
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Dock = DockStyle.Bottom;
            this.RockBottomBar.ForeColor = RockTheme.HeaderText;
            this.RockBottomBar.Location = new Point(0, 648);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new Size(920, 72);
            this.RockBottomBar.TabIndex = 2;
            //
            // ButtonSpeak
            //
            this.ButtonSpeak.BackColor = RockTheme.Header;
            this.ButtonSpeak.CenterText = true;
            this.ButtonSpeak.Enabled = false;
            this.ButtonSpeak.FlatStyle = FlatStyle.Flat;
            this.ButtonSpeak.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonSpeak.ForeColor = RockTheme.Header;
            this.ButtonSpeak.IsLight = true;
            this.ButtonSpeak.Location = new Point(16, 12);
            this.ButtonSpeak.Name = "ButtonSpeak";
            this.ButtonSpeak.Size = new Size(200, 48);
            this.ButtonSpeak.TabIndex = 0;
            this.ButtonSpeak.Text = Strings.AskLorleVel_ButtonSpeak_Text;
            this.ButtonSpeak.UseVisualStyleBackColor = false;
            this.ButtonSpeak.Click += new EventHandler(this.ButtonSpeak_Click);
            //
            // ButtonAsk
            //
            this.ButtonAsk.BackColor = RockTheme.Header;
            this.ButtonAsk.CenterText = true;
            this.ButtonAsk.FlatStyle = FlatStyle.Flat;
            this.ButtonAsk.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonAsk.ForeColor = RockTheme.Header;
            this.ButtonAsk.IsLight = true;
            this.ButtonAsk.Location = new Point(536, 12);
            this.ButtonAsk.Name = "ButtonAsk";
            this.ButtonAsk.Size = new Size(200, 48);
            this.ButtonAsk.TabIndex = 1;
            this.ButtonAsk.Text = Strings.AskLorleVel_ButtonAsk_Text;
            this.ButtonAsk.UseVisualStyleBackColor = false;
            this.ButtonAsk.Click += new EventHandler(this.ButtonAsk_Click);
            //
            // ButtonClose
            //
            this.ButtonClose.BackColor = RockTheme.Header;
            this.ButtonClose.CenterText = true;
            this.ButtonClose.DialogResult = DialogResult.Cancel;
            this.ButtonClose.FlatStyle = FlatStyle.Flat;
            this.ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonClose.ForeColor = Color.White;
            this.ButtonClose.IsPrimary = true;
            this.ButtonClose.Location = new Point(748, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new Size(160, 48);
            this.ButtonClose.TabIndex = 2;
            this.ButtonClose.Text = Strings.AskLorleVel_ButtonClose_Text;
            this.ButtonClose.UseVisualStyleBackColor = false;
            this.ButtonClose.Click += new EventHandler(this.ButtonClose_Click);
            //
            // FormAskLorleVel
            //
            this.AcceptButton = this.ButtonAsk;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = RockTheme.Page;
            this.CancelButton = this.ButtonClose;
            this.ClientSize = new Size(920, 720);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAskLorleVel";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Strings.AskLorleVel_Form_Text;
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.CardAsk.ResumeLayout(false);
            this.PanelQuestion.ResumeLayout(false);
            this.PanelQuestion.PerformLayout();
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        // A conversation box is read, never typed into, so the caret is hidden
        // and it never takes the focus from the question box below
        private sealed class CaretlessRichTextBox : RichTextBox
        {
            public CaretlessRichTextBox()
            {
                // Set in the constructor so the box stays read-only and out of the tab order,
                // whatever the designer code sets later.
                ReadOnly = true;
                TabStop = false;
                Cursor = Cursors.Default;
            }

            protected override void WndProc(ref Message m)
            {
                base.WndProc(ref m);
                // The caret is hidden again after every message, because the control can show it
                // again on a click or focus.
                if (IsHandleCreated) HideCaret(Handle);
            }

            // A read-only box still gives itself the caret when it is clicked,
            // even with TabStop off, and that thin line sits visibly in the
            // answer.
            [DllImport("user32.dll", EntryPoint = "HideCaret")]
            private static extern bool HideCaret(IntPtr hWnd);
        }

        /// <summary>
        /// Declared with nint for the handle and both parameters; the int line count converts
        /// implicitly when passed as lParam.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern nint SendMessage(nint hWnd, int msg, nint wParam, nint lParam);
    }
}
