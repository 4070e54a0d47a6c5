/*
 * A modal picker that lets the user choose a book, chapter, verse range and translation, then
 * hands the result back through the Chosen* properties once the dialog closes with OK. The
 * constructor builds the controls and fills the book and translation lists. It prefills the
 * selection from a typed reference while _filling holds back change handlers, then runs one
 * RefreshPassage and Arrange. Every change to the book, numbers or translation goes through
 * RefreshPassage, which clamps the numbers and updates the credit, the warning and the passage
 * text. AcceptPick refreshes once more, checks the reference and copies the chosen values out.
 */
using PrineZo.UI;

namespace PrineZo
{
    public sealed class FormScripturePicker : Form
    {
        public string ChosenReference { get; private set; } = string.Empty;
        /// <summary>
        /// Stays "niv" unless AcceptPick copies the selected rule's Id here.
        /// </summary>
        public string ChosenTranslation { get; private set; } = "niv";
        public string ChosenBody { get; private set; } = string.Empty;
        public string ChosenCredit { get; private set; } = string.Empty;
        /// <summary>
        /// Counts the verses in the accepted range, at least 1: 3:16-18 gives 18 - 16 + 1 = 3.
        /// </summary>
        public int ChosenVerses { get; private set; }
        /// <summary>
        /// Reads the checkbox live rather than copying it on accept, so it reflects the box
        /// whenever it is read.
        /// </summary>
        public bool MakeChurchDefault => _churchDefault.Checked;
        /// <summary>Visible copyright/limit warning field for tests and UI.</summary>
        public string LimitWarning => _warning.Text;

        /// <summary>Picker. <paramref name="plan"/> drives the over-usage warning;
        /// <paramref name="typed"/> prefills from "Scripture: BOOK C:V".</summary>
        public FormScripturePicker(IReadOnlyList<WorshipPlanItem>? plan, string? typed) : this(plan, typed, sample: false) { }

        /// <summary>Sample picker: John 3:16 in the KJV, no plan.</summary>
        public FormScripturePicker(bool sample) : this(null, sample ? "John 3:16" : null, sample: sample) { }

        private readonly Label _title;
        private readonly Label _bookLabel;
        private readonly ComboBox _book;
        private readonly Label _chapterLabel;
        private readonly NumericUpDown _chapter;
        private readonly Label _verseLabel;
        private readonly NumericUpDown _verse;
        private readonly Label _throughLabel;
        private readonly NumericUpDown _through;
        private readonly Label _translationLabel;
        private readonly ComboBox _translation;
        private readonly Label _credit;
        private readonly Label _warning;
        private readonly Label _textLabel;
        private readonly TextBox _text;
        private readonly CheckBox _churchDefault;
        private readonly RockPillButton _add;
        private readonly RockPillButton _cancel;
        /// <summary>
        /// Kept index-for-index with _translation.Items, since SelectedRule maps the combo's
        /// SelectedIndex straight into this list.
        /// </summary>
        private readonly List<ScriptureQuotation.Rule> _rules = new();
        private readonly IReadOnlyList<WorshipPlanItem> _plan;
        /// <summary>
        /// While true, RefreshPassage returns at once. This stops the constructor's prefill from
        /// triggering refreshes, and stops RefreshPassage's own changes to the numbers from
        /// re-entering it through ValueChanged.
        /// </summary>
        private bool _filling;
        /// <summary>
        /// True once the text box holds user-editable text for a licensed translation. The first
        /// refresh after switching to such a translation clears the library text, and later
        /// refreshes leave the user's paste alone.
        /// </summary>
        private bool _licensedText;

        /// <summary>
        /// Both public constructors end here; sample only swaps the stored default translation for
        /// "kjv".
        /// </summary>
        private FormScripturePicker(IReadOnlyList<WorshipPlanItem>? plan, string? typed, bool sample)
        {
            // A null plan becomes an empty list, so PlanVerses always receives a sequence.
            _plan = plan ?? Array.Empty<WorshipPlanItem>();
            Text = Strings.Get("ScripturePicker_Title");
            Name = "FormScripturePicker";
            Font = new Font("Segoe UI", 11F);
            BackColor = Color.White;
            ForeColor = Color.FromArgb(17, 17, 17);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false; MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(860, 700);

            _title = LabelOf("LabelScripturePickerTitle", Strings.Get("ScripturePicker_Title"), true);
            _bookLabel = LabelOf("LabelScriptureBook", Strings.Get("ScripturePicker_Book"), false);
            _book = new ComboBox { Name = "ComboScriptureBook", DropDownStyle = ComboBoxStyle.DropDownList, Font = Font };
            LorleVelToolTips.Set(_book, "ScripturePicker_Book_ToolTip");
            _chapterLabel = LabelOf("LabelScriptureChapter", Strings.Get("ScripturePicker_Chapter"), false);
            _chapter = Number("NumberScriptureChapter", "ScripturePicker_Chapter_ToolTip");
            _verseLabel = LabelOf("LabelScriptureVerse", Strings.Get("ScripturePicker_Verse"), false);
            _verse = Number("NumberScriptureVerse", "ScripturePicker_Verse_ToolTip");
            _throughLabel = LabelOf("LabelScriptureThrough", Strings.Get("ScripturePicker_Through"), false);
            _through = Number("NumberScriptureThrough", "ScripturePicker_Through_ToolTip");
            _translationLabel = LabelOf("LabelScriptureTranslation", Strings.Get("ScripturePicker_Translation"), false);
            _translation = new ComboBox { Name = "ComboScriptureTranslation", DropDownStyle = ComboBoxStyle.DropDownList, Font = Font };
            LorleVelToolTips.Set(_translation, "ScripturePicker_Translation_ToolTip");
            _credit = LabelOf("LabelScriptureCredit", string.Empty, false);
            _warning = LabelOf("LabelScriptureLimit", string.Empty, true);
            _warning.ForeColor = Color.FromArgb(139, 0, 0);
            _textLabel = LabelOf("LabelScripturePassage", Strings.Get("ScripturePicker_Text"), false);
            _text = new TextBox
            {
                Name = "TextScripturePassage",
                Multiline = true,
                ScrollBars = ScrollBars.Vertical,
                Font = new Font("Segoe UI", 12F),
                ForeColor = Color.FromArgb(17, 17, 17),
            };
            LorleVelToolTips.Set(_text, "ScripturePicker_Text_ToolTip");
            _churchDefault = new CheckBox
            {
                Name = "CheckScriptureDefault",
                Text = Strings.Get("ScripturePicker_Default"),
                Font = Font,
                ForeColor = Color.FromArgb(17, 17, 17),
            };
            LorleVelToolTips.Set(_churchDefault, "ScripturePicker_Default_ToolTip");
            _add = Pill("ButtonScriptureAdd", "ScripturePicker_Add", "ScripturePicker_Add_ToolTip", primary: true);
            _cancel = Pill("ButtonScriptureCancel", "ScripturePicker_Cancel", "ScripturePicker_Cancel_ToolTip", primary: false);
            // Add does not set DialogResult itself; AcceptPick closes only when the pick passes
            // its checks.
            _add.Click += (_, _) => AcceptPick();
            _cancel.Click += (_, _) => { DialogResult = DialogResult.Cancel; Close(); };
            // Enter triggers Add and Esc triggers Cancel.
            AcceptButton = _add;
            CancelButton = _cancel;

            // Book names come straight from ScriptureLibrary.Books; SelectBook and SelectedBook
            // work on these display strings.
            foreach (var book in ScriptureLibrary.Books) _book.Items.Add(book);
            foreach (var rule in ScriptureQuotation.Choices)
            {
                _rules.Add(rule);
                _translation.Items.Add(rule.Name);
            }
            Controls.Add(_title); Controls.Add(_bookLabel); Controls.Add(_book);
            Controls.Add(_chapterLabel); Controls.Add(_chapter);
            Controls.Add(_verseLabel); Controls.Add(_verse);
            Controls.Add(_throughLabel); Controls.Add(_through);
            Controls.Add(_translationLabel); Controls.Add(_translation);
            Controls.Add(_credit); Controls.Add(_warning); Controls.Add(_textLabel); Controls.Add(_text);
            Controls.Add(_churchDefault); Controls.Add(_add); Controls.Add(_cancel);

            // The handlers are wired before the prefill below, so _filling must be set around it
            // to keep them quiet.
            _book.SelectedIndexChanged += (_, _) => RefreshPassage();
            _chapter.ValueChanged += (_, _) => RefreshPassage();
            _verse.ValueChanged += (_, _) => RefreshPassage();
            _through.ValueChanged += (_, _) => RefreshPassage();
            _translation.SelectedIndexChanged += (_, _) => RefreshPassage();

            _filling = true;
            SelectBook(string.IsNullOrWhiteSpace(typed) ? "John" : BookOf(typed!));
            // John 3:16 is the baseline, and ApplyTypedRange overwrites it only when it can parse
            // the whole chapter:verse part. The spinners still allow 1 to 200 here, so the book's
            // real limits apply only in the refresh below.
            _chapter.Value = 3; _verse.Value = 16; _through.Value = 16;
            ApplyTypedRange(typed);
            string defaultId = sample ? "kjv" : ScriptureTranslationSettings.Read();
            SelectTranslation(defaultId);
            _filling = false;
            // A single refresh after prefill clamps the numbers to the chosen book and fills the
            // credit, warning and text.
            RefreshPassage();
            Arrange();
        }

        private void Arrange()
        {
            int left = 16;
            int style = 32;
            // Content width is the client width less both margins, never below 320.
            int inner = Math.Max(320, ClientSize.Width - left * 2);
            int y = 12;
            _title.SetBounds(left, y, inner, style);
            y = _title.Bottom + 8;
            int labelH = 24;
            _bookLabel.SetBounds(left, y, 160, labelH);
            _chapterLabel.SetBounds(left + 360, y, 110, labelH);
            _verseLabel.SetBounds(left + 500, y, 100, labelH);
            _throughLabel.SetBounds(left + 680, y, 120, labelH);
            y += labelH;
            _book.SetBounds(left, y, 340, style);
            _chapter.SetBounds(left + 360, y, 100, style);
            _verse.SetBounds(left + 500, y, 100, style);
            _through.SetBounds(left + 680, y, 120, style);
            // Takes the real bottom of the spinner row rather than adding a fixed height, since a
            // control's final height can differ from the height requested.
            y = _chapter.Bottom + 10;
            _translationLabel.SetBounds(left, y, inner, labelH);
            y += labelH;
            _translation.SetBounds(left, y, Math.Min(360, inner), style);
            y = _translation.Bottom + 8;
            _credit.SetBounds(left, y, inner, 88);
            y = _credit.Bottom + 4;
            _warning.SetBounds(left, y, inner, 88);
            y = _warning.Bottom + 4;
            _textLabel.SetBounds(left, y, inner, labelH);
            y += labelH;
            int footer = 52;
            // The text box takes whatever height remains after the 52 footer and a 48 margin, with
            // a floor of 120. If y has reached 390 in a 700-high client, it gets 700 - 390 - 52 -
            // 48 = 210.
            int textHeight = Math.Max(120, ClientSize.Height - y - footer - 48);
            _text.SetBounds(left, y, inner, textHeight);
            y = _text.Bottom + 8;
            _churchDefault.SetBounds(left, y, inner, 28);
            y = _churchDefault.Bottom + 8;
            int footerWidth = 180;
            _add.SetBounds(left, y, footerWidth, 44);
            _cancel.SetBounds(left + footerWidth + 12, y, 140, 44);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // OnResize can fire while the base form sets ClientSize, before any control exists.
            // The null check on _title skips layout until construction has assigned it.
            if (_title != null) Arrange();
        }

        private void AcceptPick()
        {
            // Refreshing first makes sure the clamped numbers and current text are what get
            // accepted.
            RefreshPassage();
            string body = _text.Text.Trim();
            if (body.Length == 0)
            {
                // An empty body shows the paste prompt for licensed translations and the
                // missing-text notice otherwise, and keeps the dialog open.
                _warning.Text = Strings.Get(SelectedRule().Licensed ? "ScripturePicker_Paste" : "ScripturePicker_Missing");
                return;
            }
            ChosenReference = ScriptureQuotation.Reference(
                SelectedBook(), (int)_chapter.Value, (int)_verse.Value, (int)_through.Value);
            // If the built reference fails validation, the method returns without closing.
            if (!ScripturePlanReference.IsValid(ChosenReference)) return;
            var rule = SelectedRule();
            ChosenTranslation = rule.Id;
            ChosenBody = body;
            ChosenCredit = rule.Credit;
            // Uses the same range count as RefreshPassage, so 3:16-16 gives 1.
            ChosenVerses = Math.Max(1, (int)_through.Value - (int)_verse.Value + 1);
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>Clamps the numbers to the selected book/chapter, then repaints
        /// the passage, its credit line, and the limit warning for the chosen
        /// translation.</summary>
        private void RefreshPassage()
        {
            // A refresh is skipped while another fill is in progress or while no book is selected.
            if (_filling || _book.SelectedIndex < 0) return;
            _filling = true;
            try
            {
                int chapters = ScriptureLibrary.Chapters(SelectedBook());
                // Zero or less from the library means no chapter count is known, so a fixed
                // fallback ceiling is used instead.
                Clamp(_chapter, chapters > 0 ? chapters : 150);
                int lastVerse = ScriptureLibrary.Verses(SelectedBook(), (int)_chapter.Value);
                Clamp(_verse, lastVerse > 0 ? lastVerse : 176);
                // The end of the range shares the verse spinner's ceiling and is pushed up so it
                // is never before the start verse.
                _through.Maximum = _verse.Maximum;
                if (_through.Value < _verse.Value) _through.Value = _verse.Value;
            }
            finally
            {
                // Resetting in finally means an exception from the library cannot leave the form
                // stuck ignoring every later change.
                _filling = false;
            }
            var rule = SelectedRule();
            _credit.Text = rule.Credit;
            int verses = Math.Max(1, (int)_through.Value - (int)_verse.Value + 1);
            // The warning is built from the translation id, the verses the plan already uses in
            // that translation, this range's size and the book's total verse count. An empty
            // result means no warning, which the checks below rely on.
            _warning.Text = ScriptureQuotation.Warning(
                rule.Id, ScriptureQuotation.PlanVerses(_plan, rule.Id), verses,
                ScriptureLibrary.BookVerses(SelectedBook()));
            // Licensed translations are not filled from the library; the box becomes editable so
            // the user can paste the passage.
            if (rule.Licensed)
            {
                _text.ReadOnly = false;
                // Clears text only on the switch into a licensed translation, so later number
                // changes keep what the user pasted.
                if (!_licensedText) _text.Text = string.Empty;
                _licensedText = true;
                // The paste prompt appears only when the box is empty and no limit warning is
                // already showing.
                if (_text.Text.Trim().Length == 0 && _warning.Text.Length == 0)
                    _warning.Text = Strings.Get("ScripturePicker_Paste");
                return;
            }
            _licensedText = false;
            // Other translations fill the box from the library as read-only text, replacing
            // anything typed earlier.
            string passage = ScriptureLibrary.Passage(
                rule.Id, SelectedBook(), (int)_chapter.Value, (int)_verse.Value, (int)_through.Value);
            _text.ReadOnly = true;
            _text.Text = passage;
            // An empty passage gets the missing-text notice, unless a limit warning is already
            // showing.
            if (passage.Length == 0 && _warning.Text.Length == 0)
                _warning.Text = Strings.Get("ScripturePicker_Missing");
        }

        private static void Clamp(NumericUpDown box, int limit)
        {
            // The limit is raised to at least 1, and the value is pulled down to it before the
            // spinner's Maximum is lowered.
            int max = Math.Max(1, limit);
            if (box.Value > max) box.Value = max;
            box.Maximum = max;
        }

        private ScriptureQuotation.Rule SelectedRule()
        {
            int index = _translation.SelectedIndex;
            // With no selection, or an index past the list, the NIV rule is used.
            return index >= 0 && index < _rules.Count ? _rules[index] : ScriptureQuotation.Niv;
        }

        private string SelectedBook() => _book.SelectedItem?.ToString() ?? "John";

        private void SelectBook(string book)
        {
            // An unknown or blank book name falls back to John rather than
            // exploding the picker.
            string name = string.IsNullOrWhiteSpace(book) ? "John" : book.Trim();
            // FindStringExact matches the whole item text without regard to case. If neither the
            // name nor "John" is found, the first book is selected.
            int found = _book.FindStringExact(name);
            _book.SelectedIndex = found >= 0 ? found : Math.Max(0, _book.FindStringExact("John"));
        }

        private void SelectTranslation(string id)
        {
            // The requested id is passed through Find first, and the resulting Id is matched
            // against the list. If no rule has it, the first translation is selected.
            string wanted = ScriptureQuotation.Find(id).Id;
            for (int i = 0; i < _rules.Count; i++)
            {
                if (_rules[i].Id == wanted) { _translation.SelectedIndex = i; return; }
            }
            _translation.SelectedIndex = 0;
        }

        /// <summary>Prefills chapter:verse and the optional verse range
        /// from "Scripture: JOHN 3:16-18". A reference with no readable
        /// chapter or verse leaves the John 3:16 default.</summary>
        private void ApplyTypedRange(string? typed)
        {
            string trimmed = (typed ?? string.Empty).Trim();
            int colon = trimmed.LastIndexOf(':');
            // The search for a space starts at the last colon, or at the end when there is none.
            // For "Scripture: JOHN 3:16-18" the colon is the one in 3:16, so the space is the one
            // before "3".
            int space = trimmed.LastIndexOf(' ', colon > 0 ? colon : trimmed.Length - 1);
            if (colon < 0 || space < 0) return;
            // NumberStyles.None rejects signs and spaces. The chapter text must be digits only, so
            // "3 :16" fails and keeps the default.
            if (!int.TryParse(trimmed[(space + 1)..colon], System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int chapter)) return;
            string tail = trimmed[(colon + 1)..];
            int dash = tail.IndexOf('-');
            string verse = dash < 0 ? tail : tail[..dash];
            // Without a dash the end verse repeats the start, so "3:16" yields 16 through 16.
            string through = dash < 0 ? tail : tail[(dash + 1)..];
            if (!int.TryParse(verse.Trim(), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int first) ||
                !int.TryParse(through.Trim(), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int last)) return;
            // The chapter is clamped to the spinner's current range; during construction that is
            // still 1 to 200.
            _chapter.Value = Math.Max(_chapter.Minimum, Math.Min(_chapter.Maximum, chapter));
            _verse.Value = Math.Max(1, first);
            // The end verse is never before the start, so "3:18-16" becomes 18 through 18.
            _through.Value = Math.Max(_verse.Value, last);
        }

        private static string BookOf(string typed)
        {
            string rest = (typed ?? string.Empty).Trim();
            // The "Scripture:" prefix is removed without regard to case before names are compared.
            if (rest.StartsWith("Scripture:", StringComparison.OrdinalIgnoreCase))
                rest = rest["Scripture:".Length..].TrimStart();
            string best = string.Empty;
            foreach (var book in ScriptureLibrary.Books)
            {
                // A book counts only when its name is followed by a space. The longest match wins,
                // so a longer name that begins with a shorter one is not cut short; "John3:16"
                // matches nothing and falls back to John.
                if (rest.StartsWith(book + " ", StringComparison.OrdinalIgnoreCase) && book.Length > best.Length)
                    best = book;
            }
            return best.Length > 0 ? best : "John";
        }

        /// <summary>
        /// The bold style, Semibold at 16 points, is used for the title and for the limit warning.
        /// </summary>
        private Label LabelOf(string name, string text, bool bold) => new()
        {
            Name = name,
            AutoSize = false,
            Text = text,
            Font = bold ? new Font("Segoe UI Semibold", 16F) : new Font("Segoe UI", 11F),
            ForeColor = Color.FromArgb(17, 17, 17),
        };

        private NumericUpDown Number(string name, string tip)
        {
            // Each spinner starts at 1 to 200; RefreshPassage later narrows chapter and verse to
            // the selected book.
            var box = new NumericUpDown { Name = name, Font = Font, Minimum = 1, Maximum = 200, Value = 1 };
            LorleVelToolTips.Set(box, tip);
            return box;
        }

        private RockPillButton Pill(string name, string textKey, string tipKey, bool primary)
        {
            // The primary pill is drawn dark and the secondary one light, as IsLight is always the
            // opposite of IsPrimary.
            var pill = new RockPillButton
            {
                Name = name,
                Text = Strings.Get(textKey),
                CenterText = true,
                IsPrimary = primary,
                IsLight = !primary,
                Font = new Font("Segoe UI Semibold", 12F),
            };
            LorleVelToolTips.Set(pill, tipKey);
            return pill;
        }
    }
}
