/*
 * A modal dialog that edits a fallback slide: its words, a picture path or Media Library pick, and
 * the text style. Ask builds the form from the current slide, shows it in front of the owner and
 * returns a new slide only when OK is pressed, otherwise null. LoadStyle fills the style controls
 * once under the _filling flag, ReadStyle reads them back into a normalised style, and changes
 * repaint the sample panel, which resolves that style against the saved slide defaults before
 * drawing. The picture is decoded once per path and kept until the path changes or the form
 * closes. Place positions every control by hand, on each resize outside framework scaling.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    // Edits the presenter's fallback slide: its words, an optional picture and
    // how the words look. The fade time is carried through unchanged.
    internal sealed class FormPresenterFallback : Form
    {
        private readonly TextBox _words;
        private readonly ComboBox _font;
        private readonly TextBox _size;
        private readonly PrineZo.UI.RockPillButton _textColor;
        /// <summary>
        /// Bold, outline and shadow share one list order, Default, On, Off, which FlagIndex and
        /// FlagOf map to and from the stored values.
        /// </summary>
        private readonly ComboBox _bold;
        private readonly ComboBox _outline;
        private readonly ComboBox _shadow;
        private readonly ComboBox _align;
        private readonly PrineZo.UI.RockPillButton _outlineColor;
        private readonly TextBox _outlineWidth;
        private readonly TextBox _spacing;
        private readonly Panel _sample;
        private readonly TextBox _file;
        private readonly PrineZo.UI.RockPillButton _browse;
        private readonly PrineZo.UI.RockPillButton _ok;
        private readonly PrineZo.UI.RockPillButton _cancel;
        /// <summary>
        /// Clamped once in the constructor and copied unchanged into the result, because no control
        /// on the form edits it.
        /// </summary>
        private readonly int _fadeMilliseconds;

        /// <summary>
        /// Non-zero only while the picture comes from the incoming slide or from a library pick;
        /// any typed change to the path box sets it back to 0.
        /// </summary>
        private int _mediaId;
        /// <summary>
        /// While true, the path box's change handler leaves _mediaId alone; Browse sets it around
        /// its own fill of the box.
        /// </summary>
        private bool _applyingPicture;
        /// <summary>
        /// True while LoadStyle writes into the style controls, so their change handlers skip a
        /// repaint per control and one repaint follows at the end.
        /// </summary>
        private bool _filling;
        /// <summary>
        /// Set by ScaleControl so that Resize events raised during framework scaling do not run
        /// Place.
        /// </summary>
        private bool _scaling;
        /// <summary>
        /// The two colours live in fields because the colour buttons hold no value of their own;
        /// PickColor writes them and ReadStyle copies them into the style.
        /// </summary>
        private string _fontColor = "#FFFFFF";
        private string _outlineHex = "#000000";

        // The picture sample is cached rather than decoded on every repaint:
        // the sample repaints on each keystroke.
        private Image _sampleImage;
        private string _samplePath = string.Empty;

        /// <summary>
        /// Stays null unless AcceptSlide runs, so a cancelled or closed dialog yields null from
        /// Ask.
        /// </summary>
        private PresenterFallbackSlide _result;

        private FormPresenterFallback(PresenterFallbackSlide current)
        {
            _fadeMilliseconds = PresenterFade.Clamp(current.FadeMilliseconds);
            _mediaId = current.MediaId;

            Text = Strings.Get("Presenter_FallbackTitle");
            Name = "FormPresenterFallback";
            Font = new Font("Segoe UI", 11F);
            BackColor = Color.White;
            ForeColor = Color.Black;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowInTaskbar = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(980, 640);
            MinimumSize = new Size(920, 680);

            Label wordsLabel = Caption("LabelFallbackWords", "Presenter_FallbackWords");
            _words = new TextBox
            {
                Name = "TextFallbackWords",
                Multiline = true,
                ScrollBars = ScrollBars.Vertical,
                Text = current.Text,
                Font = new Font("Segoe UI", 11F)
            };
            PrineZo.UI.LorleVelToolTips.Set(_words, "Presenter_FallbackWords_ToolTip");
            // The handler reads _sample, which is created further down; this works because Text is
            // set in the initializer above, before the handler is attached.
            _words.TextChanged += (_, _) => _sample.Invalidate();

            Label fontLabel = Caption("LabelFallbackFont", "Worship_SlideFont");
            _font = new ComboBox
            {
                Name = "ComboFallbackFont",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 11F)
            };
            // Entry 0 is the default choice, not a family name; LoadStyle and ReadStyle both treat
            // index 0 as an empty family.
            _font.Items.Add(Strings.Get("Worship_SlideFontDefault"));
            foreach (string family in WorshipSlideLookBox.InstalledFamilies())
            {
                _font.Items.Add(family);
            }
            PrineZo.UI.LorleVelToolTips.Set(_font, "Worship_SlideFont_ToolTip");
            _font.SelectedIndexChanged += (_, _) => { if (!_filling) _sample.Invalidate(); };

            Label sizeLabel = Caption("LabelFallbackSize", "Worship_SlideSize");
            _size = new TextBox { Name = "TextFallbackSize", Font = new Font("Segoe UI", 11F) };
            PrineZo.UI.LorleVelToolTips.Set(_size, "Worship_SlideSize_ToolTip");
            _size.TextChanged += (_, _) => { if (!_filling) _sample.Invalidate(); };

            _textColor = Pill("ButtonFallbackTextColor", "Worship_SlideTextColor", "Worship_SlideTextColor_ToolTip");
            // False selects the text colour and true the outline colour.
            _textColor.Click += (_, _) => PickColor(false);

            Label boldLabel = Caption("LabelFallbackBold", "Worship_SlideBold");
            _bold = FlagCombo("ComboFallbackBold", "Worship_SlideBold_ToolTip");
            Label outlineLabel = Caption("LabelFallbackOutline", "Worship_SlideOutline");
            _outline = FlagCombo("ComboFallbackOutline", "Worship_SlideOutline_ToolTip");
            Label shadowLabel = Caption("LabelFallbackShadow", "Worship_SlideShadow");
            _shadow = FlagCombo("ComboFallbackShadow", "Worship_SlideShadow_ToolTip");

            Label alignLabel = Caption("LabelFallbackAlign", "Presenter_FallbackAlign");
            _align = new ComboBox
            {
                Name = "ComboFallbackAlign",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 11F)
            };
            _align.Items.Add(Strings.Get("Presenter_FallbackAlignLeft"));
            _align.Items.Add(Strings.Get("Presenter_FallbackAlignCenter"));
            _align.Items.Add(Strings.Get("Presenter_FallbackAlignRight"));
            PrineZo.UI.LorleVelToolTips.Set(_align, "Presenter_FallbackAlign_ToolTip");
            _align.SelectedIndexChanged += (_, _) => { if (!_filling) _sample.Invalidate(); };

            _outlineColor = Pill("ButtonFallbackOutlineColor", "Worship_SlideOutlineColor", "Worship_SlideOutlineColor_ToolTip");
            _outlineColor.Click += (_, _) => PickColor(true);

            Label outlineWidthLabel = Caption("LabelFallbackOutlineWidth", "Worship_SlideOutlineWidth");
            _outlineWidth = new TextBox { Name = "TextFallbackOutlineWidth", Font = new Font("Segoe UI", 11F) };
            PrineZo.UI.LorleVelToolTips.Set(_outlineWidth, "Worship_SlideOutlineWidth_ToolTip");
            _outlineWidth.TextChanged += (_, _) => { if (!_filling) _sample.Invalidate(); };
            Label spacingLabel = Caption("LabelFallbackSpacing", "Worship_SlideSpacing");
            _spacing = new TextBox { Name = "TextFallbackSpacing", Font = new Font("Segoe UI", 11F) };
            PrineZo.UI.LorleVelToolTips.Set(_spacing, "Worship_SlideSpacing_ToolTip");
            _spacing.TextChanged += (_, _) => { if (!_filling) _sample.Invalidate(); };

            // The sample must exist before LoadStyle runs, because the handlers above and
            // LoadStyle itself invalidate it.
            _sample = new Panel
            {
                Name = "PanelFallbackSample",
                BackColor = Color.FromArgb(17, 24, 39)
            };
            _sample.Paint += (_, e) => PaintSample(e.Graphics);

            Label fileLabel = Caption("LabelFallbackFile", "Presenter_FallbackFile");
            _file = new TextBox
            {
                Name = "TextFallbackFile",
                Text = current.ImagePath,
                Font = new Font("Segoe UI", 11F)
            };
            PrineZo.UI.LorleVelToolTips.Set(_file, "Presenter_FallbackFile_ToolTip");
            _file.TextChanged += (_, _) =>
            {
                // A path typed in by hand is not a Media Library pick, so it is
                // stored as a plain path.
                if (!_applyingPicture)
                {
                    _mediaId = 0;
                }
                _sample.Invalidate();
            };
            _browse = Pill("ButtonFallbackBrowse", "Presenter_FallbackBrowse", "Presenter_FallbackBrowse_ToolTip");
            _browse.SetChromeFace(PrineZo.UI.RockTheme.Primary);
            // Browse awaits the library picker; its exceptions are caught and logged inside
            // Browse.
            _browse.Click += async (_, _) => await Browse(_browse);

            _ok = Pill("ButtonFallbackOk", "Presenter_FallbackOk", "Presenter_FallbackOk_ToolTip");
            _ok.SetChromeFace(Color.FromArgb(22, 163, 74));
            // AcceptButton points at this button too, so Enter runs the same path.
            _ok.Click += (_, _) => AcceptSlide();
            _cancel = Pill("ButtonFallbackCancel", "Presenter_FallbackCancel", "Presenter_FallbackCancel_ToolTip");
            _cancel.SetChromeFace(PrineZo.UI.RockTheme.Danger);
            _cancel.Click += (_, _) =>
            {
                DialogResult = DialogResult.Cancel;
                Close();
            };

            Controls.Add(wordsLabel);
            Controls.Add(_words);
            Controls.Add(fontLabel);
            Controls.Add(_font);
            Controls.Add(sizeLabel);
            Controls.Add(_size);
            Controls.Add(_textColor);
            Controls.Add(boldLabel);
            Controls.Add(_bold);
            Controls.Add(outlineLabel);
            Controls.Add(_outline);
            Controls.Add(shadowLabel);
            Controls.Add(_shadow);
            Controls.Add(alignLabel);
            Controls.Add(_align);
            Controls.Add(_outlineColor);
            Controls.Add(outlineWidthLabel);
            Controls.Add(_outlineWidth);
            Controls.Add(spacingLabel);
            Controls.Add(_spacing);
            Controls.Add(_sample);
            Controls.Add(fileLabel);
            Controls.Add(_file);
            Controls.Add(_browse);
            Controls.Add(_ok);
            Controls.Add(_cancel);
            CancelButton = _cancel;
            AcceptButton = _ok;

            // A slide with no stored style starts from the high-contrast preset.
            LoadStyle(current.TextStyle ?? PresenterFallbackText.HighContrast());
            // Place also runs once at the end of the constructor, after all controls exist.
            Resize += (_, _) => { if (!_scaling) Place(); };
            // Frees the cached picture when the dialog closes, whether it was accepted or not.
            FormClosed += (_, _) => ReleaseSample();

            PrineZo.UI.LorleVelToolTips.Attach(this);
            // Place finds labels by their Name, so every label must already be in Controls at this
            // point.
            Place();
        }

        public PresenterFallbackSlide Result => _result;

        // No reflow while the framework scales; Place() owns the geometry.
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            _scaling = true;
            try
            {
                base.ScaleControl(factor, specified);
            }
            finally
            {
                _scaling = false;
            }
        }

        // Developer only: the editor over a sample slide with a picture path.
        public static Form OpenForScreenCheck()
        {
            // The returned form has not been shown yet; the caller shows and disposes it.
            PresenterFallbackText style = PresenterFallbackText.HighContrast();
            style.FontFamily = "Segoe UI";
            style.FontPoints = 53d;
            return new FormPresenterFallback(new PresenterFallbackSlide
            {
                Text = "Please wait",
                ImagePath = @"D:\Media\church-logo.png",
                FadeMilliseconds = 800,
                TextStyle = style
            });
        }

        // Developer only: the same editor with no picture file.
        public static Form OpenForScreenshot()
        {
            PresenterFallbackText style = PresenterFallbackText.HighContrast();
            style.FontFamily = "Segoe UI";
            style.FontPoints = 53d;
            return new FormPresenterFallback(new PresenterFallbackSlide
            {
                Text = "Please wait",
                ImagePath = string.Empty,
                FadeMilliseconds = 800,
                TextStyle = style
            });
        }

        /// <summary>
        /// A null current slide is replaced by a new empty one, so the form always has values to
        /// load.
        /// </summary>
        public static PresenterFallbackSlide Ask(Form owner, PresenterFallbackSlide current)
        {
            Stopwatch clock = Stopwatch.StartNew();
            SimpleFileLogger.LogInfo("Fallback editor open");
            using FormPresenterFallback form = new FormPresenterFallback(current ?? new PresenterFallbackSlide());
            WorshipPreviewWindow.Prepare(form, "Fallback editor");
            WorshipPreviewWindow.KeepVisible(form, owner, "Fallback editor");
            SimpleFileLogger.LogInfo("Fallback editor showing ms " + clock.ElapsedMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Blocks until the dialog closes; Result is null unless OK was pressed.
            OwnedDialog.ShowDialogInFront(owner, form);
            // The log records the time to show, the time to close and whether a slide was saved.
            SimpleFileLogger.LogInfo("Fallback editor close ms " + clock.ElapsedMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture) + " saved " + (form.Result != null).ToString());
            return form.Result;
        }

        private async Task Browse(Button button)
        {
            Stopwatch clock = Stopwatch.StartNew();
            SimpleFileLogger.LogInfo("Fallback editor choose open");
            MediaLibraryPictureChoice choice;
            try
            {
                choice = await MediaLibraryPicture.ChooseAsync(this, button, true, false);
            }
            catch (Exception ex)
            {
                // A failed picker leaves the path box and the remembered id as they were.
                SimpleFileLogger.LogError("Fallback editor choose failed.", ex);
                return;
            }
            SimpleFileLogger.LogInfo("Fallback editor choose close ms " + clock.ElapsedMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture) + " picked " + (choice != null).ToString());
            // Null means the operator closed the picker without choosing, so nothing changes.
            if (choice == null)
            {
                return;
            }
            // The box fires its change event the moment it is filled, which
            // would reset the remembered id to 0 and drop the row the operator
            // just picked. This flag lets the fill go through without that.
            _applyingPicture = true;
            // The id is set before the text so that both describe the same library row when the
            // change event runs.
            _mediaId = choice.Id;
            _file.Text = choice.Path;
            _applyingPicture = false;
        }

        private void AcceptSlide()
        {
            // The words and path are trimmed, and MediaId is 0 for a typed path or a non-zero id
            // for a library pick; the style is read back through the same normalising path used
            // for the sample.
            _result = new PresenterFallbackSlide
            {
                Text = _words.Text.Trim(),
                ImagePath = _file.Text.Trim(),
                MediaId = _mediaId,
                FadeMilliseconds = _fadeMilliseconds,
                TextStyle = ReadStyle()
            };
            DialogResult = DialogResult.OK;
            Close();
        }

        // --- Style controls ----------------------------------------------------

        // An empty size box shows the resolved default size as its placeholder.
        private void LoadStyle(PresenterFallbackText style)
        {
            // The style is normalised first, so every field read below is already in range.
            PresenterFallbackText text = style.Normalized();
            _filling = true;
            _fontColor = text.FontColor;
            _outlineHex = text.OutlineColor;
            // An override of 0 shows as an empty box rather than "0"; NumberOf turns an empty box
            // back into 0. For example, 53 points shows as "53" and 12.5 shows as "12.5", or
            // "12,5" under a comma culture.
            _size.Text = text.FontPoints > 0 ? text.FontPoints.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture) : string.Empty;
            // The placeholder is the size the slide would get with no override, resolved from the
            // saved defaults in the same way PaintSample resolves the look.
            WorshipSlideLook everywhere = WorshipSlideDefaults.Load(null).Item1;
            WorshipSlideLook placeholder = WorshipSlideLook.Resolve(text.ToLook(), everywhere, false, false);
            _size.PlaceholderText = placeholder.FontPoints.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture);
            int fontIndex = 0;
            // Matching starts at 1 so the default entry is never compared with a family name; a
            // family that is empty or not installed leaves index 0, the default.
            for (int index = 1; index < _font.Items.Count; index++)
            {
                if (string.Equals(_font.Items[index]?.ToString(), text.FontFamily, StringComparison.OrdinalIgnoreCase))
                {
                    fontIndex = index;
                    break;
                }
            }
            _font.SelectedIndex = fontIndex;
            _bold.SelectedIndex = FlagIndex(text.Bold);
            _outline.SelectedIndex = FlagIndex(text.Outline);
            _shadow.SelectedIndex = FlagIndex(text.Shadow);
            // "left" maps to 0 and "right" to 2, case-insensitively; any other value, including an
            // empty one, selects centre.
            _align.SelectedIndex = text.Align.Equals("left", StringComparison.OrdinalIgnoreCase) ? 0
                : text.Align.Equals("right", StringComparison.OrdinalIgnoreCase) ? 2 : 1;
            _outlineWidth.Text = text.OutlineWidth > 0 ? text.OutlineWidth.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture) : string.Empty;
            _spacing.Text = text.LineSpacing > 0 ? text.LineSpacing.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture) : string.Empty;
            // The flag is cleared before PaintSwatches, which reads the controls back through
            // ReadStyle, and before the single repaint.
            _filling = false;
            PaintSwatches();
            _sample.Invalidate();
        }

        /// <summary>
        /// The exact inverse of LoadStyle: index 0 in the font list becomes an empty family, empty
        /// or unparsable numbers become 0 and Default flags become -1.
        /// </summary>
        private PresenterFallbackText ReadStyle()
        {
            return new PresenterFallbackText
            {
                FontFamily = _font.SelectedIndex <= 0 ? string.Empty : (_font.SelectedItem?.ToString() ?? string.Empty),
                FontPoints = NumberOf(_size),
                FontColor = _fontColor,
                Bold = FlagOf(_bold),
                Outline = FlagOf(_outline),
                Shadow = FlagOf(_shadow),
                OutlineColor = _outlineHex,
                OutlineWidth = NumberOf(_outlineWidth),
                LineSpacing = NumberOf(_spacing),
                // The list order is left, centre, right.
                Align = _align.SelectedIndex == 0 ? "left" : _align.SelectedIndex == 2 ? "right" : "center"
            }.Normalized();
        }

        private void PaintSample(Graphics graphics)
        {
            // The style is read fresh from the controls on every repaint, so the sample always
            // matches what OK would save.
            PresenterFallbackText text = ReadStyle();
            WorshipSlideLook everywhere = WorshipSlideDefaults.Load(null).Item1;
            // The same resolve call appears in LoadStyle and PaintSwatches, so the sample, the
            // swatches and the size placeholder all agree on the defaults.
            WorshipSlideLook look = WorshipSlideLook.Resolve(text.ToLook(), everywhere, false, false);
            string sample = _words.Text.Trim();
            // Empty words still paint the default caption, so the style can be judged before any
            // text is typed.
            if (sample.Length == 0)
            {
                sample = Strings.Get("Presenter_FallbackDefault");
            }
            WorshipSlidePaint.Draw(graphics, _sample.ClientRectangle, sample, string.Empty, look, SampleImage());
        }

        // No picture file, a missing one or a video paints the sample without a picture.
        private Image SampleImage()
        {
            string path = (_file.Text ?? string.Empty).Trim();
            // Each of these cases also drops any cached picture, so a stale image never shows
            // after the path is cleared or changed to a video.
            if (path.Length == 0 || !File.Exists(path) || WorshipVideoRules.IsVideoFile(path))
            {
                ReleaseSample();
                return null;
            }
            // A hit needs the same path, compared case-insensitively; a different path falls
            // through, frees the old bitmap and decodes the new one.
            if (_sampleImage != null && string.Equals(_samplePath, path, StringComparison.OrdinalIgnoreCase))
            {
                return _sampleImage;
            }
            ReleaseSample();
            try
            {
                using Image source = Image.FromFile(path);
                _sampleImage = new Bitmap(source);
                _samplePath = path;
                return _sampleImage;
            }
            catch (Exception ex) when (ex is IOException or ArgumentException or OutOfMemoryException)
            {
                // Invalidate repaints on every keystroke; a path that will not
                // decode must not turn into a repaint-time exception dialog.
                return null;
            }
        }

        private void ReleaseSample()
        {
            // The fields are cleared before Dispose, so no field ever points at a disposed image.
            Image image = _sampleImage;
            _sampleImage = null;
            _samplePath = string.Empty;
            image?.Dispose();
        }

        private void PickColor(bool outline)
        {
            using ColorDialog dialog = new ColorDialog
            {
                Color = WorshipSlideLook.ToColor(outline ? _outlineHex : _fontColor),
                FullOpen = true
            };
            // A cancelled dialog leaves both colours and the swatches unchanged.
            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
            {
                return;
            }
            // Builds "#RRGGBB" in upper-case hex and drops alpha; for example R 255, G 128, B 0
            // gives "#FF8000".
            string hex = "#" + dialog.Color.R.ToString("X2", System.Globalization.CultureInfo.InvariantCulture)
                + dialog.Color.G.ToString("X2", System.Globalization.CultureInfo.InvariantCulture)
                + dialog.Color.B.ToString("X2", System.Globalization.CultureInfo.InvariantCulture);
            if (outline)
            {
                _outlineHex = hex;
            }
            else
            {
                _fontColor = hex;
            }
            PaintSwatches();
            _sample.Invalidate();
        }

        // Each colour button shows its colour, with an ink that reads on it.
        private void PaintSwatches()
        {
            // The swatches show resolved colours, so a colour left to the defaults shows the
            // colour the slide will actually use.
            PresenterFallbackText text = ReadStyle();
            WorshipSlideLook everywhere = WorshipSlideDefaults.Load(null).Item1;
            WorshipSlideLook look = WorshipSlideLook.Resolve(text.ToLook(), everywhere, false, false);
            FillSwatch(_textColor, look.FontColor);
            FillSwatch(_outlineColor, look.OutlineColor);
        }

        private static void FillSwatch(PrineZo.UI.RockPillButton button, string hex)
        {
            Color face = WorshipSlideLook.ToColor(hex);
            // The ink is chosen from the face colour, so the button caption stays readable on any
            // swatch.
            button.ForeColor = WorshipSlideLook.InkFor(face);
            button.SetChromeFace(face);
        }

        // --- Layout ------------------------------------------------------------

        private void Place()
        {
            int clientWidth = ClientSize.Width;
            int clientHeight = ClientSize.Height;
            // A minimized or very small client area keeps the last layout instead of computing
            // negative sizes.
            if (clientWidth < 200 || clientHeight < 200)
            {
                return;
            }

            int margin = 16;
            int gap = 8;
            int contentWidth = clientWidth - margin * 2;

            int y = margin;
            // Labels are found by their Name in Controls; if a Caption name here changes without
            // the lookup, the cast yields null and SetBounds throws.
            Label wordsLabel = (Label)Controls["LabelFallbackWords"];
            wordsLabel.SetBounds(margin, y, contentWidth, 24);
            y += 26;
            // The words box gets a sixth of the height, between 72 and 110 pixels; at 640 pixels
            // high, 640 / 6 = 106.
            int wordsHeight = Math.Max(72, Math.Min(110, clientHeight / 6));
            _words.SetBounds(margin, y, contentWidth, wordsHeight);
            y += wordsHeight + gap;

            // Two columns of caption/control pairs.
            int column = 16;
            // At a client width of 980, contentWidth is 948 and each column is (948 - 16) / 2 =
            // 466 wide, so the right column starts at 16 + 466 + 16 = 498.
            int columnWidth = Math.Max(200, (contentWidth - column) / 2);
            int leftX = margin;
            int rightX = margin + columnWidth + column;
            int rowY = y;
            int leftBottom;
            int rightBottom;

            leftBottom = PlaceColumn(leftX, rowY, columnWidth, "LabelFallbackFont", _font, "LabelFallbackSize", _size, _textColor, "LabelFallbackAlign", _align);
            rightBottom = PlaceFlags(rightX, rowY, columnWidth);
            // The taller column sets the next row; with the words box ending at 156, the left
            // column ends at 338 and the flags at 330, so y becomes 346.
            y = Math.Max(leftBottom, rightBottom) + gap;

            // Outline colour and spacing sit together under the two columns.
            int extraWidth = Math.Max(120, (contentWidth - gap * 2) / 3);
            _outlineColor.SetBounds(margin, y, extraWidth, 40);
            Label outlineWidthLabel = (Label)Controls["LabelFallbackOutlineWidth"];
            Label spacingLabel = (Label)Controls["LabelFallbackSpacing"];
            // The captions sit 2 pixels above the colour button's top, and their boxes start 16
            // pixels lower, so each caption and box pair lines up with the 40-pixel button.
            outlineWidthLabel.SetBounds(margin + extraWidth + gap, y - 2, extraWidth, 18);
            spacingLabel.SetBounds(margin + (extraWidth + gap) * 2, y - 2, extraWidth, 18);
            _outlineWidth.SetBounds(margin + extraWidth + gap, y + 16, extraWidth, 28);
            _spacing.SetBounds(margin + (extraWidth + gap) * 2, y + 16, extraWidth, 28);
            y += 52;

            // The bottom rows are placed up from the client bottom and the sample takes what is
            // left; at 640 high the OK row is at 580, the file caption at 516, and the sample is
            // 516 - 8 - 398 = 110 tall, but never under 72.
            int bottomControlsY = clientHeight - margin - 44;
            Label fileLabel = (Label)Controls["LabelFallbackFile"];
            int labelY = bottomControlsY - gap - 32 - 24;
            int sampleHeight = Math.Max(72, labelY - gap - y);
            _sample.SetBounds(margin, y, contentWidth, sampleHeight);
            fileLabel.SetBounds(margin, labelY, contentWidth, 22);
            // The browse button is a quarter of the content width, kept between 160 and 220; the
            // path box takes the rest less one gap.
            int browseWidth = Math.Min(220, Math.Max(160, contentWidth / 4));
            _file.SetBounds(margin, labelY + 24, contentWidth - browseWidth - gap, 32);
            _browse.SetBounds(margin + contentWidth - browseWidth, labelY + 20, browseWidth, 40);

            _ok.SetBounds(margin, bottomControlsY, 160, 44);
            _cancel.SetBounds(margin + 160 + 12, bottomControlsY, 160, 44);
        }

        /// <summary>
        /// Stacks font, size with the colour button beside it, then alignment, and returns the y
        /// below the last control so Place can align the two columns.
        /// </summary>
        private int PlaceColumn(int x, int y, int width, string fontLabelName, ComboBox font, string sizeLabelName, TextBox size, PrineZo.UI.RockPillButton color, string alignLabelName, ComboBox align)
        {
            Label fontLabel = (Label)Controls[fontLabelName];
            fontLabel.SetBounds(x, y, width, 22);
            y += 22;
            font.SetBounds(x, y, width, 32);
            y += 36;

            Label sizeLabel = (Label)Controls[sizeLabelName];
            // The size box takes about half the column, but at least 90, and the colour button
            // fills the rest, at least 80; at a width of 466 that is 225 and 233.
            int sizeWidth = Math.Max(90, width / 2 - 8);
            sizeLabel.SetBounds(x, y, sizeWidth, 22);
            y += 22;
            size.SetBounds(x, y, sizeWidth, 32);
            // The button starts 4 pixels higher and is 8 taller than the box, so the two stay
            // centred on one row.
            color.SetBounds(x + sizeWidth + 8, y - 4, Math.Max(80, width - sizeWidth - 8), 40);
            y += 44;

            Label alignLabel = (Label)Controls[alignLabelName];
            alignLabel.SetBounds(x, y, width, 22);
            y += 22;
            align.SetBounds(x, y, width, 32);
            return y + 36;
        }

        /// <summary>
        /// Each flag takes 58 pixels, a 22 caption plus 36 for the list, so three flags from 156
        /// end at 330.
        /// </summary>
        private int PlaceFlags(int x, int y, int width)
        {
            y = PlaceFlag(x, y, width, "LabelFallbackBold", _bold);
            y = PlaceFlag(x, y, width, "LabelFallbackOutline", _outline);
            return PlaceFlag(x, y, width, "LabelFallbackShadow", _shadow);
        }

        private int PlaceFlag(int x, int y, int width, string labelName, ComboBox combo)
        {
            Label label = (Label)Controls[labelName];
            label.SetBounds(x, y, width, 22);
            y += 22;
            combo.SetBounds(x, y, width, 32);
            return y + 36;
        }

        /// <summary>
        /// Labels are not auto-sized because Place gives every caption an explicit width and
        /// height.
        /// </summary>
        private static Label Caption(string name, string key)
        {
            return new Label
            {
                Name = name,
                Text = Strings.Get(key),
                AutoSize = false,
                ForeColor = Color.Black,
                BackColor = Color.White
            };
        }

        /// <summary>
        /// An instance method, not static, because the change handler reads _filling and _sample on
        /// this form.
        /// </summary>
        private ComboBox FlagCombo(string name, string tipKey)
        {
            ComboBox box = new ComboBox
            {
                Name = name,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 11F)
            };
            box.Items.Add(Strings.Get("Worship_StyleDefault"));
            box.Items.Add(Strings.Get("Worship_StyleOn"));
            box.Items.Add(Strings.Get("Worship_StyleOff"));
            // The list starts at On before its handler is attached, so this first selection does
            // not repaint the sample, which does not exist yet; LoadStyle then sets the real
            // value.
            box.SelectedIndex = 1;
            PrineZo.UI.LorleVelToolTips.Set(box, tipKey);
            box.SelectedIndexChanged += (_, _) => { if (!_filling) _sample.Invalidate(); };
            return box;
        }

        private static PrineZo.UI.RockPillButton Pill(string name, string textKey, string tipKey)
        {
            // White text suits the fixed-colour buttons; FillSwatch replaces it on the two colour
            // buttons.
            PrineZo.UI.RockPillButton button = new PrineZo.UI.RockPillButton
            {
                Name = name,
                Text = Strings.Get(textKey),
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 11F),
                ForeColor = Color.White
            };
            PrineZo.UI.LorleVelToolTips.Set(button, tipKey);
            return button;
        }

        /// <summary>
        /// Maps a stored flag to the list order Default, On, Off: 1 gives On (1), 0 gives Off (2),
        /// and any other value, such as -1, gives Default (0).
        /// </summary>
        private static int FlagIndex(int flag)
        {
            return flag == 1 ? 1 : flag == 0 ? 2 : 0;
        }

        private static int FlagOf(ComboBox combo)
        {
            // Index 0, Default, and -1, no selection, both read as -1, so FlagIndex and FlagOf
            // round-trip every value in the list.
            if (combo.SelectedIndex <= 0)
            {
                return -1;
            }
            return combo.SelectedIndex == 1 ? 1 : 0;
        }

        private static double NumberOf(TextBox box)
        {
            // The current culture is tried first, then the invariant one, so a
            // dot is accepted as well; an empty box means no override.
            string text = (box.Text ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                return 0;
            }
            double value;
            // NumberStyles.Float allows no group separators, so under a comma culture "1.5" fails
            // the first parse and the invariant parse returns 1.5, while "1,5" parses as 1.5 on
            // the first try.
            if (!double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out value) &&
                !double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
            {
                return 0;
            }
            // Zero and negative values collapse to 0, the same as an empty box, so they never
            // reach the style as overrides.
            return value > 0 ? value : 0;
        }
    }
}
