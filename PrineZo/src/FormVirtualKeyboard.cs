/*
 * Implements a single on-screen keyboard window that types into whichever control another form has
 * focused, by returning focus to that control and then sending SendKeys sequences. The constructor
 * records every control's design bounds, minimum size, font and dock once; each later rescale
 * starts from those records, so repeated size changes never compound rounding. A rescale happens
 * through ApplySavedSize when the window is shown, or through UpdateKeyboardSize, and then
 * PlaceAtBottom centres it at the bottom of the working area. ApplyTargetField sets the .com key
 * and a password mode that SendKey reads on every keystroke. SetIncomingForm should be called
 * before showing, since focus return, screen choice and the login clearance all use that form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormVirtualKeyboard : Form
    {
        // [1] Singleton
        private static readonly Lazy<FormVirtualKeyboard> _lazyInstance =
            new Lazy<FormVirtualKeyboard>(() => new FormVirtualKeyboard());

        /// <summary>
        /// The first read runs the private constructor; the Lazy default mode is thread-safe, so
        /// only one instance is ever built. IsCreated lets callers check for an existing keyboard
        /// without creating one.
        /// </summary>
        public static FormVirtualKeyboard Instance => _lazyInstance.Value;
        public static bool IsCreated => _lazyInstance.IsValueCreated;

        // [2] Track target field
        [System.ComponentModel.DesignerSerializationVisibility(
             System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public KeyboardSourceForm SourceForm { get; set; }

        /// <summary>
        /// Proxies the Use Voice toggle, so setting it raises CheckedChanged, which can start or
        /// stop dictation.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(
             System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public bool UseVoice
        {
            get => CheckBoxUseVoice.Checked;
            set => CheckBoxUseVoice.Checked = value;
        }

        /// <summary>
        /// Scale factors that ScaleFor returns for the size names "large", "medium" (the default)
        /// and "small".
        /// </summary>
        private const float LARGE_SCALE = 1.00f;
        private const float MEDIUM_SCALE = 0.75f;
        private const float SMALL_SCALE = 0.50f;

        /// <summary>
        /// Design-time values keyed by control, filled once by CaptureDesignLayout and only read
        /// after that.
        /// </summary>
        private readonly Dictionary<Control, Rectangle> _designBounds = new Dictionary<Control, Rectangle>();
        private readonly Dictionary<Control, Size> _designMinimum = new Dictionary<Control, Size>();
        private readonly Dictionary<Control, Font> _designFont = new Dictionary<Control, Font>();
        private readonly Dictionary<Control, DockStyle> _designDock = new Dictionary<Control, DockStyle>();
        /// <summary>
        /// _designCaptured makes capture one-shot. _placing and _sizing stop PlaceAtBottom and
        /// ApplySavedSize from re-entering themselves. _quietPassword is the password flag from the
        /// last ApplyTargetField.
        /// </summary>
        private bool _designCaptured, _placing, _sizing, _quietPassword;
        /// <summary>
        /// The optional .com key, created in AddEmailDotComKey and hidden unless ApplyTargetField
        /// sees an e-mail field.
        /// </summary>
        private PrineZo.UI.RockPillButton _dotCom;
        /// <summary>
        /// Client size at capture time, 2075 by 781 from the designer; every scaled client size is
        /// computed from it.
        /// </summary>
        private Size _designClient;
        /// <summary>
        /// The form whose focused control receives keys. It is set only through SetIncomingForm and
        /// checked for disposal before each use.
        /// </summary>
        private Form IncomingForm;

        /// <summary>
        /// The key is given design-pixel bounds and added before CaptureDesignLayout runs, so it is
        /// recorded and rescaled like the designer's keys. ".com" contains no SendKeys special
        /// characters, so it is sent as typed text.
        /// </summary>
        private void AddEmailDotComKey()
        {
            _dotCom = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonDotCom",
                Text = ".com",
                Font = new System.Drawing.Font("Segoe UI", 16F, FontStyle.Bold),
                CenterText = true,
                Bounds = new System.Drawing.Rectangle(1320, 708, 180, 60),
                Visible = false,
                TabStop = false,
            };
            _dotCom.Click += (_, _) => SendKey(".com", true);
            Controls.Add(_dotCom);
        }

        /// <summary>
        /// Order matters here: controls must exist before localisation and the .com key, and the
        /// layout is captured while AutoScaleMode is still Dpi. Switching to None afterwards stops
        /// WinForms from auto-scaling on top of ApplyScaleFactor.
        /// </summary>
        private FormVirtualKeyboard()
        {
            InitializeComponent();
            PrineZo.UI.LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
            PrineZo.UI.MicGlyph.ShowReady(ButtonMic);
            ApplyLanguage();
            AddEmailDotComKey();
            // Manual start position makes the Location set by PlaceAtBottom take effect.
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            CaptureDesignLayout();
            AutoScaleMode = AutoScaleMode.None;
        }

        /// <summary>
        /// Can be called again after a language change, since it only reassigns texts from string
        /// keys.
        /// </summary>
        internal void ApplyLanguage()
        {
            Text = Strings.Get("VirtualKeyboard_Title");
            LabelPageTitle.Text = Strings.Get("VirtualKeyboard_Title");
            ButtonClear.Text = Strings.Get("VirtualKeyboard_Clear");
            ButtonHome.Text = Strings.Get("VirtualKeyboard_Home");
            ButtonEnd.Text = Strings.Get("VirtualKeyboard_End");
            ButtonPageUp.Text = Strings.Get("VirtualKeyboard_PageUp");
            ButtonPageDown.Text = Strings.Get("VirtualKeyboard_PageDown");
            ButtonBkSpc.Text = Strings.Get("VirtualKeyboard_Backspace");
            ButtonEnter2.Text = Strings.Get("VirtualKeyboard_Enter");
            ButtonSpace.Text = Strings.Get("VirtualKeyboard_Space");
            ButtonSermonNotesClose.Text = Strings.Get("VirtualKeyboard_Hide");
            CheckBoxCapsLocked.Text = Strings.Get("VirtualKeyboard_CapsLock");
            CheckBoxUseVoice.Text = Strings.Get("VirtualKeyboard_UseVoice");
            ButtonTab.Text = Strings.Get("VirtualKeyboard_Tab");
            ButtonBreak.Text = Strings.Get("VirtualKeyboard_Break");
            ButtonDelete.Text = Strings.Get("VirtualKeyboard_Delete");
            ButtonInsert.Text = Strings.Get("VirtualKeyboard_Insert");
            ButtonPrint.Text = Strings.Get("VirtualKeyboard_Print");
            // While dictation runs the mic button keeps its listening label.
            if (!DictationService.IsListening) ButtonMic.Text = Strings.Get("VirtualKeyboard_Mic");
        }

        /// <summary>
        /// The guard matters because ApplyScaleFactor calls this on every rescale; recapturing
        /// would record already-scaled bounds as design values.
        /// </summary>
        private void CaptureDesignLayout()
        {
            if (_designCaptured) return;
            _designClient = ClientSize;
            CaptureDesignLayout(this);
            _designCaptured = true;
        }

        /// <summary>
        /// Recurses so nested controls, such as the labels inside the header bar, are recorded and
        /// later scaled as well. The font stored is the control's Font reference at capture time.
        /// </summary>
        private void CaptureDesignLayout(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                _designBounds[control] = control.Bounds;
                _designMinimum[control] = control.MinimumSize;
                _designFont[control] = control.Font;
                _designDock[control] = control.Dock;
                CaptureDesignLayout(control);
            }
        }

        /// <summary>
        /// The lookup ignores case and surrounding spaces, so " Small " gives 0.5. A null or
        /// unrecognised name falls to the default of 0.75, and a LorleVel choice gives 1.0.
        /// </summary>
        public static float ScaleFor(string size)
        {
            if (PrineZo.UI.KeyboardChoice.IsLorleVel(size)) return 1.00f;
            switch (size?.Trim().ToLowerInvariant())
            {
                case "small": return SMALL_SCALE;
                case "large": return LARGE_SCALE;
                default: return MEDIUM_SCALE;
            }
        }

        /// <summary>
        /// Rounding uses Math.Round's default to-even rule. For example, height 781 at "small"
        /// gives 390.5, which rounds to 390. Negative results are clamped to 0.
        /// </summary>
        public static int ScaledLength(int designPixels, string size)
            => Math.Max(0, (int)Math.Round(designPixels * ScaleFor(size)));

        /// <summary>
        /// Returns at once if a sizing pass is already running or the form is disposed. The flag is
        /// cleared in finally, so an exception does not leave sizing locked.
        /// </summary>
        public void ApplySavedSize()
        {
            if (_sizing || IsDisposed) return;
            _sizing = true;
            try
            {
                // The attach points call this on the saved keyboard size regardless of
                // what they brought in, expecting this form to resolve it itself —
                // including a legacy "LorleVel Keyboard" value.
                string savedSize = KioskOnScreenKeyboard.SavedKeyboardSize();
                // A legacy LorleVel value is replaced by the current choice before scaling;
                // ScaleFor alone would map it to 1.0.
                if (PrineZo.UI.KeyboardChoice.IsLorleVel(savedSize))
                    savedSize = PrineZo.UI.KeyboardChoice.Medium;
                // The form's scale only answers to the display it is actually going to be
                // placed on: the owner's monitor when there is one, else the primary display.
                Rectangle work = IncomingForm == null || IncomingForm.IsDisposed
                    ? (Screen.PrimaryScreen?.WorkingArea ?? new Rectangle(0, 0, 1920, 1080))
                    : Screen.FromControl(IncomingForm).WorkingArea;
                // Falls back to the designer client size of 2075 by 781 if no size was captured.
                // The display is the incoming form's screen, or else the primary screen, or else
                // an assumed 1920 by 1080 area. The preferred scale comes from the saved size
                // name.
                float fitted = PrineZo.UI.OnScreenKeyboardPolicy.FitScale(
                    _designClient.Width == 0 ? 2075 : _designClient.Width,
                    _designClient.Height == 0 ? 781 : _designClient.Height,
                    work.Width, work.Height, ScaleFor(savedSize));
                ApplyScaleFactor(fitted);
            }
            finally { _sizing = false; }
        }

        // Shows the .com key for e-mail fields and keeps password keystrokes out of the preview.
        public void ApplyTargetField(Control control)
        {
            // Walks from the target up through every parent, so a container marked as e-mail or
            // password marks all fields inside it. A TextBox is tested together with its own
            // password-character settings; any other control, or a TextBox that does not match
            // that way, is tested by name and tag alone.
            bool email = false;
            bool password = false;
            for (Control current = control; current != null; current = current.Parent)
            {
                string name = current.Name;
                string tag = current.Tag as string ?? string.Empty;
                if (!email && PrineZo.UI.OnScreenKeyboardPolicy.IsEmailField(name, tag, current.AccessibleName))
                    email = true;
                if (current is TextBox box
                        && PrineZo.UI.OnScreenKeyboardPolicy.IsPasswordField(name, tag, box.UseSystemPasswordChar, box.PasswordChar))
                    password = true;
                else if (!password && PrineZo.UI.OnScreenKeyboardPolicy.IsPasswordField(name, tag, false, '\0'))
                    password = true;
            }
            // Kept until the next call, so every later SendKey uses this field's password mode.
            _quietPassword = password;
            // BringToFront is needed because the .com bounds (x 1320 to 1500) overlap the Mic
            // button, which starts at x 1455.
            if (_dotCom != null && !_dotCom.IsDisposed) { _dotCom.Visible = email; _dotCom.BringToFront(); }
            // Clears the preview whenever a password field is selected or the policy says this
            // field must not echo.
            if (password || !PrineZo.UI.OnScreenKeyboardPolicy.EchoesInPreview(password)) ClearKeyPreview();
        }

        private void ClearKeyPreview()
        {
            ClearKeyPreview(this);
        }

        /// <summary>
        /// Recurses through all controls of this form. It empties every TextBox and every Label
        /// whose name contains "Preview", ignoring case.
        /// </summary>
        private void ClearKeyPreview(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is TextBox target) target.Clear();
                if (control is Label label && label.Name.Contains("Preview", StringComparison.OrdinalIgnoreCase))
                    label.Text = string.Empty;
                if (control.HasChildren) ClearKeyPreview(control);
            }
        }

        /// <summary>
        /// Focus goes back to the incoming form's active control first, because this window never
        /// activates and the keystrokes go to the focused control. Text is read as SendKeys syntax,
        /// so callers must brace-escape characters such as + ^ % ~ ( ) { } [ ]. With wait set,
        /// SendWait blocks until the keys are processed; otherwise Send returns at once.
        /// </summary>
        private void SendKey(string sequence, bool wait)
        {
            IncomingForm?.ActiveControl?.Focus();
            // Password keystrokes are swept from the preview before and after sending.
            if (!PrineZo.UI.OnScreenKeyboardPolicy.EchoesInPreview(_quietPassword)) ClearKeyPreview();
            if (wait)
                System.Windows.Forms.SendKeys.SendWait(sequence);
            else
                System.Windows.Forms.SendKeys.Send(sequence);
            if (!PrineZo.UI.OnScreenKeyboardPolicy.EchoesInPreview(_quietPassword)) ClearKeyPreview();
        }

        /// <summary>
        /// Scales straight from the size name. Unlike ApplySavedSize, it does not fit the result to
        /// the screen, and a LorleVel name scales to 1.0.
        /// </summary>
        public void UpdateKeyboardSize(string newSize) => ApplyScaleFactor(ScaleFor(newSize));

        /// <summary>
        /// A zero or negative scale is ignored. CaptureDesignLayout does nothing after the
        /// constructor's first call.
        /// </summary>
        private void ApplyScaleFactor(float targetScale)
        {
            if (targetScale <= 0f || IsDisposed) return;
            CaptureDesignLayout();

            // Undock everything while the design bounds are scaled, so docking
            // does not fight the new sizes.
            foreach (KeyValuePair<Control, DockStyle> docked in _designDock)
                if (!docked.Key.IsDisposed) docked.Key.Dock = DockStyle.None;
            ApplyDesignScale(targetScale);
            // Example at 0.75: 2075 × 0.75 = 1556.25 gives width 1556, and 781 × 0.75 = 585.75
            // gives height 586.
            ClientSize = new Size(Math.Max(1, Scale(_designClient.Width, targetScale)),
                Math.Max(1, Scale(_designClient.Height, targetScale)));

            // Redock the docked controls, carrying their scaled thickness back.
            foreach (KeyValuePair<Control, DockStyle> docked in _designDock)
            {
                // Only controls docked in the design get their thickness restored. For instance,
                // the header bar docked Top goes back to 64 × 0.75 = 48 pixels before it is
                // redocked.
                if (docked.Value == DockStyle.None || docked.Key.IsDisposed ||
                    !_designBounds.TryGetValue(docked.Key, out Rectangle bounds)) continue;
                if (docked.Value == DockStyle.Top || docked.Value == DockStyle.Bottom)
                    docked.Key.Height = Math.Max(1, Scale(bounds.Height, targetScale));
                if (docked.Value == DockStyle.Left || docked.Value == DockStyle.Right)
                    docked.Key.Width = Math.Max(1, Scale(bounds.Width, targetScale));
                docked.Key.Dock = docked.Value;
            }

            // Measures only the direct children's right and bottom edges. If rounding leaves any
            // child beyond the scaled client area, the client area grows to contain it.
            int designWidth = 0, designHeight = 0;
            foreach (Control child in Controls)
            {
                designWidth = Math.Max(designWidth, child.Right);
                designHeight = Math.Max(designHeight, child.Bottom);
            }
            bool protrudes = ClientSize.Width < designWidth || ClientSize.Height < designHeight;
            if (protrudes)
                ClientSize = new Size(Math.Max(ClientSize.Width, designWidth), Math.Max(ClientSize.Height, designHeight));

            // Text fitting has to follow ApplyDesignScale, because it measures against the new
            // sizes and fonts.
            FitScaledText(this);

            // Border, maximise box and start position are set again on every rescale.
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.Manual;
            // Moves the window only while it is visible; a hidden keyboard is placed on its next
            // show, through OnVisibleChanged and ApplySavedSize.
            if (Visible) PlaceAtBottom(IncomingForm);
        }

        /// <summary>
        /// Centres the window horizontally in the working area and sits it on the bottom edge.
        /// Math.Max pins it to the left or top edge when it is wider or taller than the area.
        /// Example: area 1920 by 1040 at the origin, width 1556 and height 586 give x = 182 and y =
        /// 454. If there is no anchor, the keyboard's own screen is used.
        /// </summary>
        public void PlaceAtBottom(Form anchor)
        {
            if (IsDisposed || _placing) return;
            _placing = true;
            try
            {
                Form owner = anchor != null && !anchor.IsDisposed ? anchor : this;
                var area = Screen.FromControl(owner).WorkingArea;
                StartPosition = FormStartPosition.Manual;
                int x = area.Left + Math.Max(0, (area.Width - Width) / 2);
                int y = Math.Max(area.Top, area.Bottom - Height);
                if (Location.X != x || Location.Y != y) Location = new Point(x, y);
                // Passes the keyboard height so the anchor form can be moved above it. This is
                // skipped when no live anchor was given.
                if (anchor != null && !anchor.IsDisposed && anchor != this)
                    PrineZo.UI.LoginKeyboardClearance.PlaceAboveKeyboard(anchor, Height);
            }
            catch (Exception ex)
            {
                // Placement failures are logged and swallowed; the finally block still releases
                // the _placing guard.
                SimpleFileLogger.LogError("The on-screen keyboard could not be placed.", ex);
            }
            finally
            {
                _placing = false;
            }
        }

        /// <summary>
        /// Visibility changes raised during placement are ignored. Showing sets TopMost, records
        /// the show and resizes, and that sizing pass also places the window because it is now
        /// visible.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (_placing) return;

            if (Visible)
            {
                // Record the keyboard as shown and size it for the display it lands on.
                TopMost = true;
                KioskOnScreenKeyboard.NoteShown();
                ApplySavedSize();
                return;
            }

            // The windowed keyboard hides itself; drop it from focus reporting and
            // give the login panel its cut-back width and height back.
            KioskOnScreenKeyboard.NoteHidden();
            // TopMost is dropped on hide and set again when the keyboard is next shown.
            TopMost = false;
            // Restores the login panel only when the incoming form is still alive.
            if (IncomingForm != null && !IncomingForm.IsDisposed)
                PrineZo.UI.LoginKeyboardClearance.Restore(IncomingForm);
        }

        /// <summary>
        /// Only user and owner closes are turned into Hide, so the singleton survives. Other close
        /// reasons, such as application exit, go through the base handler.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The singleton is hidden rather than closed when the user or its owner closes it.
            if (e.CloseReason == CloseReason.UserClosing || e.CloseReason == CloseReason.FormOwnerClosing)
            {
                e.Cancel = true;
                Hide();
                return;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Scales from the stored design values on each pass. The minimum size is set before
        /// SetBounds so that an old, larger minimum cannot block shrinking. Width and height stay
        /// at least 1 pixel, and fonts are floored at 6 points: an 18 pt key at 0.5 becomes 9 pt,
        /// while a 4.5 pt indicator at 0.75 (3.375 pt) becomes 6 pt.
        /// </summary>
        private void ApplyDesignScale(float scale)
        {
            // Every control's bounds — width AND height — so the key grid itself shrinks,
            // not just its type.
            foreach (KeyValuePair<Control, Rectangle> pair in _designBounds)
            {
                Control control = pair.Key;
                if (control.IsDisposed) continue;
                Size minimum = _designMinimum[control];
                control.MinimumSize = new Size(Scale(minimum.Width, scale), Scale(minimum.Height, scale));
                Rectangle bounds = pair.Value;
                control.SetBounds(Scale(bounds.X, scale), Scale(bounds.Y, scale),
                    Math.Max(1, Scale(bounds.Width, scale)),
                    Math.Max(1, Scale(bounds.Height, scale)));

                Font design = _designFont[control];
                float size = Math.Max(6f, design.Size * scale);
                Font next = new Font(design.FontFamily, size, design.Style, design.Unit);
                Font previous = control.Font;
                control.Font = next;
                // Design fonts are kept for the next rescale and are never disposed here; only the
                // scaled font this one replaces is, unless it was inherited from the parent.
                if (!ReferenceEquals(previous, design) && !ReferenceEquals(previous, control.Parent?.Font)) previous.Dispose();
            }
        }

        // Shrinks any label, button or check box whose text outgrows it, measured against
        // that control's own width and height.
        private static void FitScaledText(Control parent)
        {
            // Children are fitted before their parent. Only Button, Label and CheckBox instances
            // with text and at least 8 by 8 pixels are handled. Text is measured word-wrapped to
            // the width minus 8 and shrunk in 0.5 pt steps until it fits within width − 6 and
            // height − 4, or reaches 6 pt. Fonts tried in between are disposed, but never the
            // control's current font.
            TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter
                | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding;
            foreach (Control control in parent.Controls)
            {
                FitScaledText(control);
                if (!(control is Button || control is Label || control is CheckBox)) continue;
                if (string.IsNullOrEmpty(control.Text) || control.Width < 8 || control.Height < 8) continue;

                Font fitted = control.Font;
                Size measured = TextRenderer.MeasureText(control.Text, fitted,
                    new Size(Math.Max(1, control.Width - 8), int.MaxValue), flags);
                while (fitted.Size > 6f && (measured.Width > control.Width - 6 || measured.Height > control.Height - 4))
                {
                    Font step = new Font(fitted.FontFamily,
                        fitted.Size - 0.5f, fitted.Style, fitted.Unit);
                    if (!ReferenceEquals(fitted, control.Font)) fitted.Dispose();
                    fitted = step;
                    measured = TextRenderer.MeasureText(control.Text, fitted,
                        new Size(Math.Max(1, control.Width - 8), int.MaxValue), flags);
                }
                if (!ReferenceEquals(fitted, control.Font)) control.Font = fitted;
            }
        }

        /// <summary>
        /// Shared rounding for bounds and client size, using the same to-even midpoint rule as
        /// ScaledLength.
        /// </summary>
        private static int Scale(int value, float scale) => (int)Math.Round(value * scale);

        /// <summary>
        /// The keyboard is opened and closed by another window which keeps the user's
        /// focus. Showing it must not take focus away from the field being typed into,
        /// so it is created without activation, and keys are sent to the field the
        /// window below had focused.
        /// </summary>
        protected override bool ShowWithoutActivation => true;

        protected override CreateParams CreateParams
        {
            get
            {
                // The base parameters are extended rather than replaced, so the styles WinForms
                // already sets are kept.
                CreateParams parameters = base.CreateParams;
                // WS_EX_NOACTIVATE keeps the keyboard from stealing focus; WS_EX_TOOLWINDOW
                // keeps it out of the alt-tab list and off the taskbar.
                parameters.ExStyle |= 0x08000000 | 0x80;
                return parameters;
            }
        }

        #region Event Handlers

        /// <summary>
        /// Hides rather than closes, matching OnFormClosing, so the singleton stays usable.
        /// </summary>
        private void ButtonSermonNotesClose_Click(object sender, EventArgs e)
            => Hide();

        /// <summary>
        /// The two Shift toggles mirror each other and colour both indicators red when on and light
        /// gray when off. Setting the other toggle to the same value raises its handler, which
        /// writes this one back unchanged, so the echo ends after one round.
        /// </summary>
        private void CheckBoxShift_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckBoxShift.Checked)
            {
                LabelShiftLocked.BackColor = Color.Red;
                LabelShiftLocked2.BackColor = Color.Red;
                CheckBoxShift2.Checked = true;
            }
            else
            {
                LabelShiftLocked.BackColor = Color.LightGray;
                LabelShiftLocked2.BackColor = Color.LightGray;
                CheckBoxShift2.Checked = false;
            }
        }

        private void CheckBoxShift2_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckBoxShift2.Checked)
            {
                LabelShiftLocked.BackColor = Color.Red;
                LabelShiftLocked2.BackColor = Color.Red;
                CheckBoxShift.Checked = true;
            }
            else
            {
                LabelShiftLocked.BackColor = Color.LightGray;
                LabelShiftLocked2.BackColor = Color.LightGray;
                CheckBoxShift.Checked = false;
            }
        }

        /// <summary>
        /// Same mirroring for the two Ctrl toggles and their indicator labels.
        /// </summary>
        private void CheckBoxControlLocked_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckBoxCntrlLocked.Checked)
            {
                LabelCntrlLocked.BackColor = Color.Red;
                LabelCntrlLocked2.BackColor = Color.Red;
                CheckBoxCntrlLocked2.Checked = true;
            }
            else
            {
                LabelCntrlLocked.BackColor = Color.LightGray;
                LabelCntrlLocked2.BackColor = Color.LightGray;
                CheckBoxCntrlLocked2.Checked = false;
            }
        }

        private void CheckBoxControlLocked2_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckBoxCntrlLocked2.Checked)
            {
                LabelCntrlLocked.BackColor = Color.Red;
                LabelCntrlLocked2.BackColor = Color.Red;
                CheckBoxCntrlLocked.Checked = true;
            }
            else
            {
                LabelCntrlLocked.BackColor = Color.LightGray;
                LabelCntrlLocked2.BackColor = Color.LightGray;
                CheckBoxCntrlLocked.Checked = false;
            }
        }

        private void VirtualKeyButton_Click(object sender, EventArgs e)
        {
            var button = (Button)sender;
            SendKey(button.Text, false);
        }

        private void SpecialKeyButton_Click(object sender, EventArgs e)
        {
            var button = (Button)sender;
            switch (button.Text)
            {
                case "Shift": SendKey("+", false); break;
                case "Ctrl": SendKey("^", false); break;
                case "Alt": SendKey("%", false); break;
            }
        }

        /// <summary>
        /// Keeps the reference until replaced; callers pass the form whose focused field should
        /// receive keys.
        /// </summary>
        public void SetIncomingForm(Form form) => IncomingForm = form;

        /// <summary>
        /// Used for digits, "." and "-", which have no SendKeys meaning and are sent as their
        /// button text.
        /// </summary>
        private void SingleSymbolButton_Click(object sender, EventArgs e)
        {
            var button = (Button)sender;
            SendKey(button.Text, false);
        }

        /// <summary>
        /// Uppercase is chosen by Caps XOR Shift: Caps on with Shift off gives "A", Caps on with
        /// Shift on gives "a". Shift is cleared after each uppercase letter, but in the
        /// Caps-and-Shift case it stays set. The handlers are also called directly so that both
        /// indicators update.
        /// </summary>
        private void LetterButton_Click(object sender, EventArgs e)
        {
            var button = (Button)sender;
            string letter = button.Text;
            if (CheckBoxCapsLocked.Checked ^ (CheckBoxShift.Checked || CheckBoxShift2.Checked))
            {
                letter = letter.ToUpper();
                CheckBoxShift.Checked = false;
                CheckBoxShift_CheckedChanged(null, null);
                CheckBoxShift2.Checked = false;
                CheckBoxShift2_CheckedChanged(null, null);
            }
            else
            {
                letter = letter.ToLower();
            }
            SendKey(letter, true);
        }

        private void SpecialCharButton_Click(object sender, EventArgs e)
        {
            // Ignores senders that are not Buttons.
            if (!(sender is Button btn)) return;

            // Return focus to the target field first.
            IncomingForm?.ActiveControl?.Focus();

            // A string Tag, when present, replaces the visible text as the character to send.
            string rawText = btn.Tag?.ToString() ?? btn.Text;

            string sendStr;
            // Characters with meaning in SendKeys syntax are wrapped in braces so they are typed
            // literally. For example, "(" becomes "{(}" instead of starting a group, and "%"
            // becomes "{%}" instead of meaning Alt. Other text, such as "!" or "#", is sent
            // unchanged.
            switch (rawText)
            {
                case "%": sendStr = "{%}"; break;
                case "^": sendStr = "{^}"; break;
                case "(": sendStr = "{(}"; break;
                case ")": sendStr = "{)}"; break;
                case "+": sendStr = "{+}"; break;
                case "{": sendStr = "{{}"; break;
                case "}": sendStr = "{}}"; break;
                case "~": sendStr = "{~}"; break;
                case "$": sendStr = "{$}"; break;
                case "&": sendStr = "{&}"; break;
                case "@": sendStr = "{@}"; break;
                case "*": sendStr = "{*}"; break;
                case "[": sendStr = "{[}"; break;
                case "]": sendStr = "{]}"; break;
                case ">": sendStr = "{>}"; break;
                case "<": sendStr = "{<}"; break;
                case "/": sendStr = "{/}"; break;
                case "\\": sendStr = "{\\}"; break;
                case "|": sendStr = "{|}"; break;
                default: sendStr = rawText; break;
            }

            SendKey(sendStr, true);
        }

        /// <summary>
        /// The button text holds the upper symbol, a CRLF, then the lower symbol. For "+\r\n=",
        /// Shift off sends "{=}" and Shift on sends "{+}". A single-line text sends the same key
        /// either way. Shift is not cleared here, unlike letter keys.
        /// </summary>
        private void NumberSymbolButton_Click(object sender, EventArgs e)
        {
            var button = (Button)sender;
            string[] keys = button.Text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // Top symbol is sent with Shift, the bottom one without.
            string shifted = keys.Length > 1 ? "{" + keys[1] + "}" : "{" + keys[0] + "}";
            string normal = "{" + keys[0] + "}";
            SendKey(CheckBoxShift.Checked ? normal : shifted, false);
        }

        /// <summary>
        /// Space and Backspace go through SendKey, so they follow the password preview rules; the
        /// navigation keys below call SendWait directly and skip them.
        /// </summary>
        private void ButtonSpace_Click(object sender, EventArgs e) => SendKey(" ", true);

        private void ButtonBkSpc_Click(object sender, EventArgs e) => SendKey("{BACKSPACE}", true);

        /// <summary>
        /// Both Enter keys end here, since ButtonEnter1_Click forwards to this handler.
        /// </summary>
        private void ButtonEnter_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{ENTER}");
        }

        private void ButtonEscape_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{ESCAPE}");
        }

        private void ButtonLeftArrow_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{LEFT}");
        }

        private void ButtonRightArrow_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{RIGHT}");
        }

        private void ButtonUpArrow_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{UP}");
        }

        private void ButtonDownArrow_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{DOWN}");
        }

        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{DELETE}");
        }

        private void ButtonTab_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{TAB}");
        }

        /// <summary>
        /// Handles the incoming form's ActiveControl itself, not the deepest focused control: text
        /// boxes are cleared, labels are emptied, and anything else receives the {CLEAR} keystroke.
        /// </summary>
        private void ButtonClear_Click(object sender, EventArgs e)
        {
            // Clear the currently focused field's text — the OS-level keystroke {CLEAR}
            // does nothing to a TextBox. Only unsupported controls fall back to it.
            IncomingForm?.ActiveControl?.Focus();
            if (IncomingForm?.ActiveControl is TextBoxBase textBox) { textBox.Clear(); return; }
            if (IncomingForm?.ActiveControl is RichTextBox richTextBox) { richTextBox.Clear(); return; }
            if (IncomingForm?.ActiveControl is Label label) { label.Text = string.Empty; return; }
            System.Windows.Forms.SendKeys.SendWait("{CLEAR}");
        }

        private void ButtonHome_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{HOME}");
        }

        private void ButtonEnd_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{END}");
        }

        private void ButtonInsert_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{INSERT}");
        }

        private void ButtonBreak_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{BREAK}");
        }

        private void ButtonPageUp_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{PGUP}");
        }

        private void ButtonPageDown_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{PGDN}");
        }

        private void ButtonPrint_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{PRTSC}");
        }

        private void ButtonDivide_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{/}");
        }

        /// <summary>
        /// The numeric-pad plus must be braced, because a bare "+" means Shift in SendKeys.
        /// </summary>
        private void ButtonPlus_Click(object sender, EventArgs e)
        {
            IncomingForm?.ActiveControl?.Focus();
            System.Windows.Forms.SendKeys.SendWait("{+}");
        }

        private void CheckBoxCapsLocked_CheckedChanged(object sender, EventArgs e)
        {
            LabelCapsLocked.BackColor = CheckBoxCapsLocked.Checked ? Color.Red : Color.LightGray;
        }

        private void ButtonEnter1_Click(object sender, EventArgs e) => ButtonEnter_Click(sender, e);

        /// <summary>
        /// True only while the dictation callback resets the Voice switch, so that change does not
        /// count as the user turning Voice off.
        /// </summary>
        private bool _dictationUi;

        /// <summary>
        /// The red indicator follows the switch in every case. Turning it on starts dictation only
        /// if none is running.
        /// </summary>
        private void CheckBoxUseVoice_CheckedChanged(object sender, EventArgs e)
        {
            LabelUseVoiceLock.Visible = CheckBoxUseVoice.Checked;
            if (_dictationUi) return;
            // Turning Voice on starts dictation; turning it off stops a running one.
            if (CheckBoxUseVoice.Checked)
            { if (!DictationService.IsListening) BeginFieldDictation(); }
            else if (DictationService.IsListening)
                DictationService.Stop();
        }

        /// <summary>
        /// Acts as a toggle: it stops a running session, or starts one.
        /// </summary>
        private void ButtonMic_Click(object sender, EventArgs e)
        {
            if (DictationService.IsListening) { DictationService.Stop(); return; }
            BeginFieldDictation();
        }

        /// <summary>
        /// Dictates once into the field that was focused when dictation began.
        /// </summary>
        private void BeginFieldDictation()
        {
            // The target is captured before listening starts, so the text goes into the original
            // field even if focus moves while the user speaks.
            Control target = DeepActive(IncomingForm);
            ButtonMic.Text = Strings.Get("VirtualKeyboard_Listening");
            PrineZo.UI.MicGlyph.ShowRecording(ButtonMic);
            // The mic button and the Voice switch are reset once the session is over.
            DictationService.Tap(this, outcome =>
            {
                // The callback may arrive after the form is disposed; in that case it does
                // nothing. Otherwise it resets the mic label, glyph and Voice switch, and inserts
                // the text only if it is not blank.
                if (IsDisposed) return;
                ButtonMic.Text = Strings.Get("VirtualKeyboard_Mic");
                PrineZo.UI.MicGlyph.ShowReady(ButtonMic);
                _dictationUi = true;
                CheckBoxUseVoice.Checked = false;
                _dictationUi = false;
                if (!string.IsNullOrWhiteSpace(outcome.Text))
                    CaretInsert.Into(target, outcome.Text);
            }, "Microphone");
        }

        // Follows nested containers down to the control that actually has focus.
        private static Control DeepActive(Form form)
        {
            // Returns null for a null form. The loop stops when a container has no active control
            // or reports itself, so it cannot spin.
            Control active = form?.ActiveControl;
            while (active is ContainerControl inner && inner.ActiveControl != null && inner.ActiveControl != active)
                active = inner.ActiveControl;
            return active;
        }

        #endregion

        /// <summary>Button that does not take focus away from the focused text box where the OS allows it.</summary>
        public class NonSelectableButton : Button
        {
            /// <summary>
            /// With Selectable turned off, clicking the button does not move focus onto it.
            /// </summary>
            public NonSelectableButton()
            {
                SetStyle(ControlStyles.Selectable, false);
            }
        }

    }
}
