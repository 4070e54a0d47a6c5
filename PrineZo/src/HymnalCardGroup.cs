/*
 * A Windows Forms group box that shows and edits the hymnal card settings: a path with a browse
 * button, a multiline template, an alignment picker, a save button, an on/off button and a status
 * line. The constructor builds the controls, subscribes to HymnalCardEditor.Changed and shows the
 * loaded settings. Edits leave through Save, which passes the boxes' contents to
 * HymnalCardEditor.Commit. When Changed fires, OnChanged reloads the settings, repaints through
 * Show and calls the host's refresh callback. Stack does all placement, either just measuring for
 * PreferredHeight or moving controls for OnResize and Show, and Show raises LayoutChanged so the
 * host can refit the group.
 */
using PrineZo;
using PrineZo.UI;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>Worship groupbox holding the hymnal card settings.</summary>
    internal sealed class HymnalCardGroup : GroupBox
    {
        /// <summary>
        /// Host callback run after each reload triggered by HymnalCardEditor.Changed; it may be
        /// null, which the ?. call allows.
        /// </summary>
        private readonly Action _refresh;
        private readonly TextBox _path;
        private readonly RockPillButton _browse;
        private readonly TextBox _words;
        private readonly Label _alignLabel;
        private readonly ComboBox _align;
        private readonly RockPillButton _save;
        private readonly RockPillButton _power;
        private readonly Label _status;

        /// <summary>Raised after the card stack re-lays out so the host can fit the group.</summary>
        public event EventHandler LayoutChanged;

        /// <summary>
        /// Mirrors CardsOn of the last settings passed to Show; the power button saves its opposite
        /// and Browse does nothing while it is false. It starts true to match the
        /// PaintPower(_power, true) call in the constructor.
        /// </summary>
        private bool _cardsOn = true;

        public HymnalCardGroup(Action refresh)
        {
            _refresh = refresh;
            Name = "GroupSongHymnal";
            Text = Strings.Get("Hymnal_CardTitle");
            ForeColor = Color.Black;
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 9F, FontStyle.Bold);

            _path = new TextBox { Name = "TextSongHymnalPath", Font = new Font("Segoe UI", 10F),
                                  ForeColor = Color.Black, BackColor = Color.White, AccessibleName = Strings.Get("Hymnal_Path") };
            LorleVelToolTips.Set(_path, "Hymnal_Path_ToolTip");
            _browse = new RockPillButton { Name = "ButtonSongHymnalBrowse", Text = Strings.Get("Hymnal_Browse"), CenterText = true,
                                           Font = new Font("Segoe UI Semibold", 10F) };
            LorleVelToolTips.Set(_browse, "Hymnal_Browse_ToolTip");
            _browse.Click += delegate { Browse(); };
            _words = new TextBox { Name = "TextSongHymnalTemplate", Font = new Font("Segoe UI", 10F),
                                   ForeColor = Color.Black, BackColor = Color.White, AccessibleName = Strings.Get("Hymnal_Template"),
                                   Multiline = true, AcceptsReturn = true, WordWrap = true, ScrollBars = ScrollBars.None };
            LorleVelToolTips.Set(_words, "Hymnal_Template_ToolTip");
            _alignLabel = new Label { Name = "LabelSongHymnalAlign", Text = Strings.Get("Hymnal_Align"), Font = new Font("Segoe UI", 9F),
                                       ForeColor = Color.Black, BackColor = RockTheme.Page, AutoSize = false,
                                       TextAlign = ContentAlignment.MiddleLeft };
            _align = new ComboBox { Name = "ComboSongHymnalAlign", DropDownStyle = ComboBoxStyle.DropDownList,
                                    Font = new Font("Segoe UI", 10F), ForeColor = Color.Black,
                                    BackColor = Color.White, AccessibleName = Strings.Get("Hymnal_Align") };
            HymnalCardEditor.FillAlign(_align);
            LorleVelToolTips.Set(_align, "Hymnal_Align_ToolTip");
            _save = new RockPillButton { Name = "ButtonSongHymnalSave", Text = Strings.Get("Hymnal_Save"), CenterText = true,
                                         Font = new Font("Segoe UI Semibold", 10F) };
            LorleVelToolTips.Set(_save, "Hymnal_Save_ToolTip");
            HymnalCardEditor.PaintSave(_save);
            _save.Click += delegate { Save(); };
            _power = new RockPillButton { Name = "ButtonSongHymnalClear", Text = Strings.Get("Hymnal_Clear"), CenterText = true,
                                          Font = new Font("Segoe UI Semibold", 10F) };
            LorleVelToolTips.Set(_power, "Hymnal_Clear_ToolTip");
            HymnalCardEditor.PaintPower(_power, true);
            // The click only saves the flipped flag; _cardsOn itself changes only when Show later
            // runs with reloaded settings.
            _power.Click += delegate { Save(!_cardsOn); };
            _status = new Label { Name = "LabelSongHymnalStatus", Font = new Font("Segoe UI", 9F), ForeColor = Color.Black,
                                  BackColor = RockTheme.Page, AutoSize = false, TextAlign = ContentAlignment.TopLeft };

            Controls.Add(_path);
            Controls.Add(_browse);
            Controls.Add(_words);
            Controls.Add(_alignLabel);
            Controls.Add(_align);
            Controls.Add(_save);
            Controls.Add(_power);
            Controls.Add(_status);

            // Changed is a static event, so the editor keeps a reference to this group until
            // Dispose removes the handler.
            HymnalCardEditor.Changed += OnChanged;
            // Runs before the handle exists, so Show skips Stack here and the first placement
            // comes from OnResize.
            Show(HymnalCardSettings.Load());
        }

        /// <summary>Preferred height for <paramref name="width"/>, measured so nothing collides.</summary>
        public int PreferredHeight(int width)
        {
            // Example: width 300 gives inner 272; the result adds the caption font height, 28
            // pixels and one more button height to the measured stack.
            int inner = Math.Max(80, width - 28);
            int edit = Math.Max(36, _browse.Font.Height + 16);
            return Stack(inner, 0, apply: false) + Font.Height + 28 + edit;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Rectangle client = DisplayRectangle;
            // Too narrow to lay out, for example while the host is still being sized.
            if (client.Width < 40) { return; }
            Stack(client.Width, client.Y, apply: true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { HymnalCardEditor.Changed -= OnChanged; }
            base.Dispose(disposing);
        }

        private void OnChanged()
        {
            if (IsDisposed) { return; }
            // Changed may be raised off the UI thread, so the call is re-posted to this control's
            // thread; before the handle exists it runs directly.
            if (IsHandleCreated && InvokeRequired) { BeginInvoke(new Action(OnChanged)); return; }
            Show(HymnalCardSettings.Load());
            _refresh?.Invoke();
        }

        private void Show(HymnalCardSettings settings)
        {
            _path.Text = settings.Path;
            _words.Text = HymnalCardEditor.ForBox(settings.Template);
            HymnalCardEditor.SelectAlign(_align, settings.Align);
            _cardsOn = settings.CardsOn;
            HymnalCardEditor.PaintPath(_path, settings.CardsOn);
            HymnalCardEditor.PaintBrowse(_browse, settings.CardsOn);
            HymnalCardEditor.PaintPower(_power, settings.CardsOn);
            _status.Text = HymnalCardEditor.Status(settings);
            // Re-lays out right away, because new text can change the status height, and never
            // goes below 40 pixels wide.
            if (IsHandleCreated) { Stack(Math.Max(40, DisplayRectangle.Width), DisplayRectangle.Y, apply: true); }
            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Browse()
        {
            // Browsing is ignored while cards are off.
            if (!_cardsOn) { return; }
            if (!HymnalCardEditor.TryPick(FindForm(), _path.Text, out string chosen)) { return; }

            _path.Text = chosen;
            // A picked file is committed at once, together with the current template and
            // alignment.
            Save();
        }

        private void Save(bool? turnOn = null)
        {
            // Null keeps the current on/off state; only the power button passes a value.
            bool on = turnOn ?? _cardsOn;
            HymnalCardSettings settings = HymnalCardEditor.Commit(_path.Text, _words.Text, HymnalCardEditor.ReadAlign(_align), on, null);
            // The warning is shown only when the committed settings leave cards on.
            if (on) { HymnalCardEditor.Warn(FindForm(), settings); }
        }

        /// <summary>Lays the cards out top to bottom; returns the height used. <paramref name="apply"/> false just measures.</summary>
        private int Stack(int width, int top, bool apply)
        {
            // Measuring starts at x 0 and the caller's top; applying uses the display rectangle's
            // X.
            int left = apply ? DisplayRectangle.X : 0, y = top;

            int edit = Math.Max(28, _path.Font.Height + 10);
            if (apply) { _path.SetBounds(left, y, width, edit); }
            y += edit + 6;

            int button = Math.Max(36, _browse.Font.Height + 16);
            if (apply) { _browse.SetBounds(left, y, width, button); }
            y += button + 6;

            // The template box is sized for four text lines plus 12 pixels and has no scroll bars.
            int box = _words.Font.Height * 4 + 12;
            if (apply) { _words.SetBounds(left, y, width, box); }
            y += box + 6;

            int aLabel = Math.Max(18, _alignLabel.Font.Height + 4);
            if (apply) { _alignLabel.SetBounds(left, y, width, aLabel); }
            // No gap is added after the label, so the picker sits directly below it.
            y += aLabel;
            int aPick = Math.Max(28, _align.Font.Height + 10);
            if (apply) { _align.SetBounds(left, y, width, aPick); }
            y += aPick + 6;

            // Save and power share a row only if both measured widths plus an 8-pixel gap fit.
            // Example: 90 + 8 + 110 = 208 fits in 250, and power takes the remaining 152.
            int saveWide = TextRenderer.MeasureText(_save.Text, _save.Font).Width + 28;
            int powerWide = TextRenderer.MeasureText(_power.Text, _power.Font).Width + 28;
            if (saveWide + 8 + powerWide <= width)
            {
                if (apply)
                {
                    _save.SetBounds(left, y, saveWide, button);
                    _power.SetBounds(left + saveWide + 8, y, Math.Max(powerWide, width - saveWide - 8), button);
                }
                y += button + 6;
            }
            else
            {
                if (apply) { _save.SetBounds(left, y, width, button); }
                y += button + 6;
                if (apply) { _power.SetBounds(left, y, width, button); }
                y += button + 6;
            }

            int textWidth = Math.Max(40, width);
            // An empty status is measured as a single space, so it still gets one line's height;
            // the result is at least two font lines tall.
            Size text = TextRenderer.MeasureText(string.IsNullOrEmpty(_status.Text) ? " " : _status.Text,
                _status.Font, new Size(textWidth, int.MaxValue),
                TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
            int status = Math.Max(_status.Font.Height * 2, text.Height + 6);
            if (apply) { _status.SetBounds(left, y, width, status); }
            y += status;

            // Apply mode returns the bottom y, and measure mode returns the height used from top.
            return apply ? y : y - top;
        }
    }
}
