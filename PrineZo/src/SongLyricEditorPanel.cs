using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PrineZo
{
    // The chosen-song editor: a reorderable section list beside a large lyrics box, so a
    // song is edited one section at a time. The box keeps the songbook text format (card
    // headings), so the editor writes that same text. Only song lyrics use this panel;
    // its text parses as one card per section.
    internal sealed class SongLyricEditorPanel : UserControl
    {
        /// <summary>
        /// Set while Write puts text into the box, so OnLyricsChanged does not take the panel's own
        /// write for a typed edit and push an undo step for it.
        /// </summary>
        private bool _applying;
        /// <summary>
        /// Set around every change the panel makes to its own controls (list rows, label box,
        /// toggle, spelling combo, radios), so their change handlers return early instead of acting
        /// as if the user made the change.
        /// </summary>
        private bool _filling;
        /// <summary>
        /// Set only while Restore writes an undo or redo step, so RefreshList lays the restored
        /// chart over the parsed sections instead of re-deriving the chart from the box.
        /// </summary>
        private bool _restoringChart;
        private bool _showChords;
        private bool _filledShow;

        private IContainer components;
        private FlowLayoutPanel FlowSections;
        private RockPillButton ButtonSectionUp;
        private RockPillButton ButtonSectionDown;
        private ComboBox ComboSectionKind;
        private RockPillButton ButtonSectionAdd;
        private RockPillButton ButtonSectionDuplicate;
        private RockPillButton ButtonSectionDelete;
        private RockPillButton ButtonSectionSplit;
        private RockPillButton ButtonSectionUndo;
        private RockPillButton ButtonSectionRedo;
        private Label LabelSectionName;
        private TextBox TextSectionLabel;
        private ListBox ListSections;
        private TextBox TextLyrics;
        private ContextMenuStrip MenuSections;
        private ToolStripMenuItem MenuInsertInstrumental;
        private ToolStripMenuItem MenuDeleteSection;
        private RockToggle ToggleShowChords;
        private Label LabelStageDisplay;
        private RockPillButton ButtonChordDown;
        private RockPillButton ButtonChordUp;
        private ComboBox ComboChordSpelling;
        private RockPillButton ButtonChordFile;
        private RadioButton RadioStageChordsWith;
        private RadioButton RadioStageChordsOnly;
        private Font FontLyricEdit;
        private Font FontChordEdit;

        private readonly List<(string Label, bool Numbered, bool LyricFree)> _kinds =
            new List<(string, bool, bool)>();
        private readonly SongLyricHistory _history = new SongLyricHistory();
        /// <summary>
        /// The cards as last parsed from the box. Every structure edit builds a new list from this
        /// one and hands it to ApplyBlocks, so it has to match the box text before an edit starts.
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<SongLyricBlock> _blocks = Array.Empty<SongLyricBlock>();
        /// <summary>
        /// The box text as last seen. OnLyricsChanged compares against it with an ordinal
        /// comparison, and when a new undo step opens it is pushed as the text from before the
        /// edit.
        /// </summary>
        private string _last = string.Empty;
        /// <summary>
        /// When the last keystroke came in. MinValue makes the next keystroke open a fresh undo
        /// step rather than fold into the step before it.
        /// </summary>
        private DateTime _typed = DateTime.MinValue;

        // What the song was filled with, so a real edit can be told apart from a song that
        // did not change.
        private string _filledLyrics = string.Empty;
        private string _filledChart = string.Empty;
        // The stage chord chart: the song's own words with its chords in chord positions.
        // Every section reads it positionally and reports its chords back, so chords stay with
        // their words.
        private string _chart = string.Empty;
        /// <summary>
        /// The spelling the chart is written in right now, kept apart from the combo so Respell can
        /// tell a real change from a repeat and undo can record the old spelling.
        /// </summary>
        private string _spelling = "sharps";
        private string _songKey = string.Empty;
        /// <summary>
        /// Row where a left-button press landed, or -1. MouseMove starts at most one drag per press
        /// and then clears it.
        /// </summary>
        private int _dragIndex = -1;

        public SongLyricEditorPanel()
        {
            InitializeComponent();
            ListSections.AllowDrop = true;
            ListSections.SelectedIndexChanged += (_, _) => OnSectionChosen();
            ListSections.MouseDown += (_, args) =>
            {
                int hit = ListSections.IndexFromPoint(args.Location);
                // A right-click opens the section menu on the row it was clicked on.
                if (args.Button == MouseButtons.Right && hit >= 0)
                    ListSections.SelectedIndex = hit;
                // Any button other than the left one clears the pending drag, so a right-click
                // that opens the menu never starts a move.
                _dragIndex = args.Button == MouseButtons.Left ? hit : -1;
            };
            ListSections.MouseMove += (_, args) =>
            {
                if (args.Button == MouseButtons.Left && _dragIndex >= 0)
                {
                    ListSections.DoDragDrop(_dragIndex, DragDropEffects.Move);
                    _dragIndex = -1;
                }
            };
            // Only an int row index is accepted as a drop, so text or files dragged in from
            // outside cannot start a move.
            ListSections.DragOver += (_, args) =>
                args.Effect = args.Data?.GetDataPresent(typeof(int)) == true
                    ? DragDropEffects.Move : DragDropEffects.None;
            ListSections.DragDrop += (_, args) => DropSection(args);
            LorleVelToolTips.Set(ListSections, "Worship_SectionList_ToolTip");

            AddKind("Worship_SectionVerse", numbered: true);
            AddKind("Worship_SectionChorus", numbered: false);
            AddKind("Worship_SectionPreChorus", numbered: false);
            AddKind("Worship_SectionBridge", numbered: false);
            AddKind("Worship_SectionTag", numbered: false);
            AddKind("Worship_SectionIntro", numbered: false);
            AddKind("Worship_SectionEnding", numbered: false);
            AddKind("Worship_SectionInstrumental", numbered: false, lyricFree: true);
            ComboSectionKind.SelectedIndex = 0;
            LorleVelToolTips.Set(ComboSectionKind, "Worship_SectionKind_ToolTip");

            PaintPill(ButtonSectionUp, "Worship_SectionUp", Color.FromArgb(29, 78, 216));
            LorleVelToolTips.Set(ButtonSectionUp, "Worship_SectionUp_ToolTip");
            PaintPill(ButtonSectionDown, "Worship_SectionDown", Color.FromArgb(29, 78, 216));
            LorleVelToolTips.Set(ButtonSectionDown, "Worship_SectionDown_ToolTip");
            PaintPill(ButtonSectionAdd, "Worship_SectionAdd", Color.FromArgb(29, 78, 216));
            LorleVelToolTips.Set(ButtonSectionAdd, "Worship_SectionAdd_ToolTip");
            PaintPill(ButtonSectionDuplicate, "Worship_SectionDuplicate", Color.FromArgb(29, 78, 216));
            LorleVelToolTips.Set(ButtonSectionDuplicate, "Worship_SectionDuplicate_ToolTip");
            PaintPill(ButtonSectionDelete, "Worship_SectionDelete", Color.FromArgb(185, 28, 28));
            LorleVelToolTips.Set(ButtonSectionDelete, "Worship_SectionDelete_ToolTip");
            // Split cuts the selected card at its blank line; its own colour keeps it apart
            // from the neutral structure pills.
            PaintPill(ButtonSectionSplit, "Worship_SectionSplit", Color.FromArgb(124, 58, 237));
            LorleVelToolTips.Set(ButtonSectionSplit, "Worship_SectionSplit_ToolTip");
            // Undo / redo step through the whole card list together instead of one keystroke
            // at a time.
            PaintPill(ButtonSectionUndo, "Worship_SectionUndo", Color.FromArgb(17, 24, 39));
            LorleVelToolTips.Set(ButtonSectionUndo, "Worship_SectionUndo_ToolTip");
            PaintPill(ButtonSectionRedo, "Worship_SectionRedo", Color.FromArgb(17, 24, 39));
            LorleVelToolTips.Set(ButtonSectionRedo, "Worship_SectionRedo_ToolTip");

            LabelSectionName.Text = Strings.Get("Worship_SectionLabel");
            LorleVelToolTips.Set(TextSectionLabel, "Worship_SectionLabel_ToolTip");
            LorleVelToolTips.Set(TextLyrics, "Worship_SongLyricsBox_ToolTip");

            // Whether the lyrics box shows the chords over the words or the plain lyrics.
            ToggleShowChords.Text = Strings.Get("Worship_ShowChords");
            LorleVelToolTips.Set(ToggleShowChords, "Worship_ShowChords_ToolTip");
            PaintPill(ButtonChordDown, "Worship_ChordDown", Color.FromArgb(29, 78, 216));
            LorleVelToolTips.Set(ButtonChordDown, "Worship_ChordDown_ToolTip");
            PaintPill(ButtonChordUp, "Worship_ChordUp", Color.FromArgb(29, 78, 216));
            LorleVelToolTips.Set(ButtonChordUp, "Worship_ChordUp_ToolTip");
            ComboChordSpelling.Items.Add(Strings.Get("Worship_ChordSharps"));
            ComboChordSpelling.Items.Add(Strings.Get("Worship_ChordFlats"));
            ComboChordSpelling.SelectedIndex = 0;
            LorleVelToolTips.Set(ComboChordSpelling, "Worship_ChordSpelling_ToolTip");
            // Import a ChordPro file for this song: the lyrics with their chords over them.
            PaintPill(ButtonChordFile, "Worship_ChordFile", Color.FromArgb(124, 58, 237));
            LorleVelToolTips.Set(ButtonChordFile, "Worship_ChordFile_ToolTip");
            // Whether the stage display carries the chords with the lyrics or shows the
            // chords alone.
            LabelStageDisplay.Text = Strings.Get("Worship_StageDisplay");
            RadioStageChordsWith.Text = Strings.Get("Worship_StageChordWith");
            LorleVelToolTips.Set(RadioStageChordsWith, "Worship_StageChordWith_ToolTip");
            RadioStageChordsOnly.Text = Strings.Get("Worship_StageChordOnly");
            LorleVelToolTips.Set(RadioStageChordsOnly, "Worship_StageChordOnly_ToolTip");
            var chordsOnly = StageChordChoice.IsChordsOnly(StageChordChoice.Load());
            RadioStageChordsOnly.Checked = chordsOnly;
            RadioStageChordsWith.Checked = !chordsOnly;
            // Read the toggle before any handler is attached, so the designer's initial Checked
            // value sets the mode without running ToggleChords.
            _showChords = ToggleShowChords.Checked;
            ApplyChordChrome(_showChords);
            ToggleShowChords.CheckedChanged += (_, _) => ToggleChords();
            ButtonChordDown.Click += (_, _) => Transpose(-1);
            ButtonChordUp.Click += (_, _) => Transpose(1);
            ComboChordSpelling.SelectedIndexChanged += (_, _) => Respell();
            ButtonChordFile.Click += (_, _) => PickChordFile();

            RadioStageChordsWith.CheckedChanged += (_, _) => StoreStageMode();
            RadioStageChordsOnly.CheckedChanged += (_, _) => StoreStageMode();
            // Follow a choice made elsewhere while this editor stays open, so the radios
            // never offer a mode that is no longer the church's setting.
            StageChordChoice.Changed += OnChurchChordChoice;
            // StageChordChoice keeps its subscribers, so unhooking on dispose stops it from
            // calling into a panel that has gone.
            Disposed += (_, _) => StageChordChoice.Changed -= OnChurchChordChoice;

            // The target row is the selected index minus one. At the top row this is -1, which
            // RefreshList treats as no selection, so whatever Move returns at the edge decides
            // what happens.
            ButtonSectionUp.Click += (_, _) =>
                ApplyBlocks(SongLyricSections.Move(_blocks, ListSections.SelectedIndex, -1),
                    ListSections.SelectedIndex - 1);
            ButtonSectionDown.Click += (_, _) =>
                ApplyBlocks(SongLyricSections.Move(_blocks, ListSections.SelectedIndex, 1),
                    ListSections.SelectedIndex + 1);
            ButtonSectionAdd.Click += (_, _) => AddSection();
            ButtonSectionDuplicate.Click += (_, _) =>
                ApplyBlocks(SongLyricSections.Duplicate(_blocks, ListSections.SelectedIndex),
                    ListSections.SelectedIndex + 1);
            ButtonSectionDelete.Click += (_, _) => DeleteSection();
            ButtonSectionSplit.Click += (_, _) => SplitSection();
            ButtonSectionUndo.Click += (_, _) => Undo();
            ButtonSectionRedo.Click += (_, _) => Redo();
            TextSectionLabel.Leave += (_, _) => RenameLabel();
            TextLyrics.TextChanged += (_, _) => OnLyricsChanged();

            MenuInsertInstrumental.Text = Strings.Get("Worship_MenuInstrumental");
            MenuInsertInstrumental.ToolTipText = Strings.Get("Worship_MenuInstrumental_ToolTip");
            MenuInsertInstrumental.AutoToolTip = false;
            MenuDeleteSection.Text = Strings.Get("Worship_SectionDelete");
            MenuDeleteSection.ToolTipText = Strings.Get("Worship_SectionDelete_ToolTip");
            MenuDeleteSection.AutoToolTip = false;
        }

        private void MenuInsertInstrumental_Click(object sender, EventArgs e) => AddInstrumental();

        private void MenuDeleteSection_Click(object sender, EventArgs e) => DeleteSection();

        public TextBox Lyrics => TextLyrics;

        // What the song saves as its lyrics: the plain lyrics without chords, in their
        // storage form.
        public string StorageLyrics => SongLyricSlides.ForStorage(PlainLyrics());

        // The song's chord chart as the editor holds it right now. Empty when the song has
        // no chords.
        public string StageChordText => _chart ?? string.Empty;

        // What the song was last filled with, so it can be checked against it.
        public string FilledLyrics => _filledLyrics;
        public string FilledChart => _filledChart;
        public bool FilledShow => _filledShow;

        // True only when the chord work added a chord-only card, one holding chords with no
        // words, compared with the lyrics the song was filled with.
        public bool ChordOnlyCardWasAdded =>
            SongStageChart.ChordOnlyCardCount(_blocks) > SongStageChart.ChordOnlyCardCount(SongLyricSections.Parse(_filledLyrics));
        public string ChordSpelling => ComboChordSpelling.SelectedIndex == 1 ? "flats" : "sharps";
        public event EventHandler<int> ChordsTransposed;
        public event EventHandler<string> SongKeyRestored;
        public event EventHandler<ChordProSong> ChordFileLoaded;

        public void RememberSongKey(string key) => _songKey = (key ?? string.Empty).Trim();
        public bool ShowChords => _showChords;

        // Gives the box a song to edit. The text before it becomes one undo step.
        public void Fill(string lyrics, string stageChords) => Fill(lyrics, stageChords, true);

        public void Fill(string lyrics, string stageChords, bool showChords)
        {
            // The box text from before the fill is pushed first, so a fill can be undone like any
            // other edit. Redo is then cleared because it belonged to the earlier song.
            PushUndo(TextLyrics.Text, _chart);
            _history.ClearRedo();
            // A keystroke just after a fill must not fold into the fill's undo step.
            _typed = DateTime.MinValue;
            var chart = stageChords ?? string.Empty;
            _filledLyrics = lyrics ?? string.Empty;
            _filledChart = chart;
            _filledShow = showChords;

            // _chart is set before ShownText and Write run, because both read it to place or keep
            // chord-only cards.
            _chart = chart;
            SetShow(showChords);
            Write(ShownText(lyrics), ListSections.SelectedIndex);
            // Carry the loaded chart's chords forward where the reading lost them.
            _chart = SongStageChart.KeepLoaded(chart, _chart);
        }

        // The slide body the selected card's text slide shows, set by RefreshList. Null when
        // the selection has no body yet.
        public string SelectedSlideBody { get; private set; }

        // True when the selected card is an instrumental rather than a sung section.
        public bool SelectedLyricFree { get; private set; }

        // Whether the selected card is the first card that is actually sung. True when
        // nothing is selected.
        public bool SelectedIsFirstSung
        {
            get
            {
                int selected = ListSections.SelectedIndex;
                if (selected < 0) return true;
                for (int i = 0; i < _blocks.Count; i++)
                {
                    var block = _blocks[i];
                    string body = SongLyricSections.FirstSlide(block);
                    // Instrumental cards, cards SongCredits hides and cards whose first slide is
                    // blank are skipped. If every card is skipped the answer is false, even when a
                    // row is selected.
                    if (block.LyricFree || SongCredits.Hides(block.Heading, body) || body.Trim().Length == 0)
                        continue;
                    return i == selected;
                }
                return false;
            }
        }

        // Raised whenever the sections change, so a slide preview can follow the card.
        public event EventHandler PreviewChanged;

        // A message the form relays to the user, set apart from the edit box so it is never
        // mistaken for lyrics or chords.
        public event EventHandler<string> Notice;

        // Accept the current text as the saved baseline so undo never steps past it.
        public void MarkSavedBaseline()
        {
            // The baseline has to match the box exactly, or the next TextChanged would see a
            // difference and push an undo step for text that did not change.
            _last = TextLyrics.Text ?? string.Empty;
            _typed = DateTime.MinValue;
            _history.Clear();
            RefreshList(ListSections.SelectedIndex);
        }

        // Paint a rounded, flat-coloured pill using the UI layer's shared pill button.
        private static void PaintPill(RockPillButton button, string textKey, Color face)
        {
            button.Text = Strings.Get(textKey);
            button.SetChromeFace(face);
        }

        private void AddKind(string key, bool numbered, bool lyricFree = false)
        {
            string label = Strings.Get(key);
            _kinds.Add((label, numbered, lyricFree));
            ComboSectionKind.Items.Add(label);
        }

        // A direct edit reseeds the section list; a rapid run of keystrokes folds into one
        // undo step so Ctrl+Z undoes the last thought, not a single character.
        private void OnLyricsChanged()
        {
            if (_applying) return;
            var current = TextLyrics.Text ?? string.Empty;
            // The box can raise TextChanged with its text unchanged. Checking with an ordinal
            // comparison stops such an event from opening an undo step.
            if (string.Equals(current, _last, StringComparison.Ordinal)) return;

            var now = DateTime.UtcNow;
            // Keystrokes less than 600 ms apart fold into one undo step. Typing at 0, 400 and 900
            // ms gives one step, while a pause to 1600 ms opens a second. With an empty history
            // the first keystroke always pushes.
            bool coalesce = _history.UndoCount > 0 && (now - _typed).TotalMilliseconds < 600;
            if (!coalesce) PushUndo(_last, _chart);
            _history.ClearRedo();

            _last = current;
            _typed = now;
            RefreshList(ListSections.SelectedIndex);
        }

        private void OnSectionChosen()
        {
            if (_filling) return;
            int selected = ListSections.SelectedIndex;
            if (selected >= 0 && selected < _blocks.Count)
                Jump(_blocks[selected].StartLine);
            ShowSelection();
            PreviewChanged?.Invoke(this, EventArgs.Empty);
        }

        // Scrolls (and moves the caret to the top of) a section so the lyrics box follows
        // the chosen section in the list.
        private void Jump(int line)
        {
            // Line endings are normalised to \n so that lines are counted the same way whatever
            // endings the text holds.
            var text = (TextLyrics.Text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n');
            int index = 0;
            for (int walked = 0; walked < line && index < text.Length; walked++)
            {
                int newline = text.IndexOf('\n', index);
                if (newline < 0) { index = text.Length; break; }
                index = newline + 1;
            }
            // Count the newlines before the caret: the box holds CRLF, so each one adds a
            // character to the box position.
            int crlf = 0;
            for (int walked = 0; walked < index && walked < text.Length; walked++)
                if (text[walked] == '\n') crlf++;
            TextLyrics.Focus();
            // The box length is the upper bound, so a StartLine past the end puts the caret at the
            // end of the text.
            TextLyrics.SelectionStart = Math.Min(TextLyrics.TextLength, index + crlf);
            TextLyrics.SelectionLength = 0;
            TextLyrics.ScrollToCaret();
        }

        private void AddSection()
        {
            int kindIndex = ComboSectionKind.SelectedIndex;
            if (kindIndex < 0 || kindIndex >= _kinds.Count) return;
            var (label, numbered, lyricFree) = _kinds[kindIndex];
            if (lyricFree) { AddInstrumental(); return; }
            var heading = SongLyricSections.NumberedHeading(_blocks, label, numbered);
            // With nothing selected the new card goes at the end. Otherwise it goes right after
            // the selected card, and that new card becomes the selection.
            int at = ListSections.SelectedIndex < 0 ? _blocks.Count : ListSections.SelectedIndex + 1;
            ApplyBlocks(SongLyricSections.Insert(_blocks, at, heading), at);
        }

        // An instrumental card carries no words, only its heading.
        private void AddInstrumental()
        {
            string heading = Strings.Get("Worship_SectionInstrumental");
            int at = ListSections.SelectedIndex < 0 ? _blocks.Count : ListSections.SelectedIndex + 1;
            ApplyBlocks(SongLyricSections.InsertLyricFree(_blocks, at, heading), at);
        }

        private void RenameLabel()
        {
            if (_filling) return;
            int selected = ListSections.SelectedIndex;
            // Leave fires even when no row is chosen, so out-of-range selections return before
            // Rename gets an index.
            if (selected < 0 || selected >= _blocks.Count) return;
            ApplyBlocks(SongLyricSections.Rename(_blocks, selected, TextSectionLabel.Text), selected);
        }

        private void DeleteSection()
        {
            int selected = ListSections.SelectedIndex;
            if (selected < 0 || selected >= _blocks.Count) return;
            var owner = FindForm();
            var result = OwnedDialog.ShowMessage(owner, Strings.Get("Worship_SectionDeleteMessage"),
                Strings.Get("Worship_SectionDeleteTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.None);
            if (result != DialogResult.Yes) return;
            // After a delete the row above is selected. Deleting row 0 keeps index 0, which is the
            // card that moved up into that place.
            ApplyBlocks(SongLyricSections.Delete(_blocks, selected), Math.Max(0, selected - 1));
        }

        // Cuts the selected card into the sections its own blank lines name; a card with no
        // blank line in it has nothing to cut.
        private void SplitSection()
        {
            int selected = ListSections.SelectedIndex;
            // Split reports failure for a card that has nothing to cut, which may include an
            // invalid selection. The user then sees a notice instead of nothing happening.
            if (!SongLyricSections.Split(_blocks, selected, out var split))
            {
                Notice?.Invoke(this, Strings.Get("Worship_SectionSplitShort"));
                return;
            }
            ApplyBlocks(split, selected);
        }

        private void DropSection(DragEventArgs args)
        {
            if (!(args.Data?.GetData(typeof(int)) is int from)) return;
            var client = ListSections.PointToClient(new Point(args.X, args.Y));
            int to = ListSections.IndexFromPoint(client);
            // A drop below the last row moves the card to the end.
            if (to < 0) to = _blocks.Count - 1;
            ApplyBlocks(SongLyricSections.MoveTo(_blocks, from, to), to);
        }

        private void Undo()
        {
            // The current state is handed in so the history can keep it as the opposite step,
            // meaning redo after undo brings this state back.
            if (!_history.TryUndo(TextLyrics.Text, _showChords, out var step, _chart, _spelling, _songKey)) return;
            Restore(step);
        }

        private void Redo()
        {
            if (!_history.TryRedo(TextLyrics.Text, _showChords, out var step, _chart, _spelling, _songKey)) return;
            Restore(step);
        }

        // The chord setting, chart, spelling, song key and the text restore together.
        private void Restore(SongLyricHistory.Step step)
        {
            // The toggle is set inside _filling so ToggleChords does not run. Otherwise it would
            // rebuild the box from the chart before the step's own text is written.
            if (step.ShowChords != _showChords)
            {
                _showChords = step.ShowChords;
                _filling = true;
                try { ToggleShowChords.Checked = step.ShowChords; ApplyChordChrome(step.ShowChords); }
                finally { _filling = false; }
            }
            // The chart and spelling have to be in place before Write, because RefreshList applies
            // the chart while _restoringChart is set.
            _chart = step.Chart ?? string.Empty;
            ApplySpellingBox(step.Spelling);
            string restoredKey = (step.SongKey ?? string.Empty).Trim();
            if (!string.Equals(_songKey, restoredKey, StringComparison.Ordinal))
            {
                _songKey = restoredKey;
                SongKeyRestored?.Invoke(this, restoredKey);
            }
            _restoringChart = true;
            try { Write(step.Text, ListSections.SelectedIndex); }
            finally { _restoringChart = false; }
        }

        private void ApplySpellingBox(string spelling)
        {
            if (string.IsNullOrWhiteSpace(spelling)) return;
            int index = string.Equals(spelling, "flats", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
            _spelling = index == 1 ? "flats" : "sharps";
            if (ComboChordSpelling.SelectedIndex == index) return;
            // The earlier _filling value is kept and put back, because Restore and others may
            // already hold it set when they call this.
            var was = _filling;
            _filling = true;
            try { ComboChordSpelling.SelectedIndex = index; }
            finally { _filling = was; }
        }

        // ---- structure edits ------------------------------------------------

        private void PushUndo(string text, string chart) => _history.PushUndo(text, _showChords, chart, _spelling, _songKey);

        private void ApplyBlocks(System.Collections.Generic.IReadOnlyList<SongLyricBlock> blocks, int select)
        {
            // The chart from before the edit is kept so the undo step records chords and text as
            // one matching pair.
            var chartBefore = _chart;
            // Each card carries its own chords, so the chart is stored from the cards as they
            // now stand.
            _blocks = blocks;
            _chart = SongStageChart.Store(blocks);

            string composed = _showChords ? SongStageChart.Overlay(blocks) : SongLyricSections.Compose(blocks);
            string current = (TextLyrics.Text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Trim();
            // When the composed text matches the box, _blocks and _chart are still updated, but no
            // undo step is pushed and the box is not written.
            if (string.Equals(current, composed, StringComparison.Ordinal)) return; // nothing real to do

            PushUndo(TextLyrics.Text, chartBefore);
            _history.ClearRedo();
            _typed = DateTime.MinValue;
            // The cards compose with \n. The box needs CRLF, so that positions and Jump's line
            // counting stay correct.
            Write(composed.Replace("\n", "\r\n"), select);
        }

        // Puts the box text in and refreshes the list without registering an undo step.
        private void Write(string text, int select)
        {
            _applying = true;
            try { TextLyrics.Text = text; _last = text; }
            finally { _applying = false; }
            RefreshList(select);
        }

        // Re-derives the sections from the box text and rebuilds the list, keeping the
        // chosen row where it still exists.
        private void RefreshList(int select)
        {
            var before = _blocks;
            // In chord mode the chords are read from their placement over the words. In lyric mode
            // only the words can be parsed, so the chords come from _chart further down.
            _blocks = _showChords
                ? SongStageChart.ReadOverlay(TextLyrics.Text)
                : SongLyricSections.Parse(TextLyrics.Text);
            // A restored chart is the truth already: apply it over the parsed sections once.
            if (_restoringChart)
            {
                if (_showChords && SongStageChart.HasChords(_chart))
                {
                    // The overlay is reduced to plain words and parsed again, so the restored
                    // chart is applied to clean sections and not mixed with chords read from the
                    // box.
                    var plain = SongLyricSections.Parse(SongLyricSections.Compose(_blocks));
                    _blocks = SongStageChart.Apply(plain, _chart);
                }
                else if (!_showChords && SongStageChart.HasChords(_chart))
                {
                    _blocks = SongStageChart.Apply(_blocks, _chart);
                }
            }
            else
            {
                // Deleting a chord-only card removes its chords with it; the others keep theirs.
                bool removedChordCard = SongStageChart.HasChords(_chart)
                    && SongStageChart.ChordOnlyCardCount(before) > SongStageChart.ChordOnlyCardCount(_blocks);
                if (removedChordCard)
                {
                    _chart = SongStageChart.WithoutDeletedChordOnly(_chart, before, _blocks);
                    _blocks = SongStageChart.Apply(_blocks, _chart);
                }
                else if (_showChords)
                {
                    // In chord mode the box is the source of the chords, so the chart is rebuilt
                    // from what was just read.
                    _chart = SongStageChart.Store(_blocks);
                }
                else if (SongStageChart.HasChords(_chart))
                {
                    // Without chord positions left in the box text, put the chart back over the
                    // freshly parsed sections so the chords sit above their words.
                    _chart = SongStageChart.Realign(_chart, _blocks);
                    _blocks = SongStageChart.Apply(_blocks, _chart);
                }
            }

            _filling = true;
            try
            {
                ListSections.BeginUpdate();
                ListSections.Items.Clear();
                foreach (var block in _blocks)
                {
                    string shown = SongLyricCards.DisplayLabel(block.Heading);
                    // A card whose heading shows as empty is listed as the opening, so the row is
                    // never blank.
                    ListSections.Items.Add(shown.Length == 0 ? Strings.Get("Worship_SectionOpening") : shown);
                }
                // The selection is kept only when the row still exists. Otherwise the list is left
                // without a selection.
                if (select >= 0 && select < ListSections.Items.Count)
                    ListSections.SelectedIndex = select;
            }
            finally { ListSections.EndUpdate(); _filling = false; }
            ShowSelection();
            PreviewChanged?.Invoke(this, EventArgs.Empty);
        }

        // Shows the chosen section's label and works out the slide body it becomes.
        private void ShowSelection()
        {
            int selected = ListSections.SelectedIndex;
            var block = selected >= 0 && selected < _blocks.Count ? _blocks[selected] : null;
            _filling = true;
            try { TextSectionLabel.Text = block == null ? string.Empty : SongLyricCards.DisplayLabel(block.Heading); }
            finally { _filling = false; }

            if (block == null) { SelectedSlideBody = null; SelectedLyricFree = false; return; }
            SelectedLyricFree = block.LyricFree;
            // An instrumental card reports an empty body, not null, which keeps it apart from a
            // sung card that has no words yet.
            if (block.LyricFree) { SelectedSlideBody = string.Empty; return; }
            // The first text slide the chosen card becomes, not the whole card.
            string body = SongLyricSections.FirstSlide(block);
            SelectedSlideBody = body.Length == 0 ? null : body;
        }

        // The plain lyrics: the box as it stands with chords off, and with chords on the
        // words the chords are placed over.
        private string PlainLyrics()
        {
            if (!_showChords) return TextLyrics.Text ?? string.Empty;
            // When _blocks is empty, for example before the first refresh, the overlay is read
            // straight from the box so the words are not lost.
            return SongLyricSections.Compose(_blocks.Count == 0
                ? SongStageChart.ReadOverlay(TextLyrics.Text)
                : _blocks);
        }

        // What the song loads into the box: the lyrics in text-box form with chords off, or
        // with chords on the stored chords over their words.
        private string ShownText(string lyrics)
        {
            string shown = SongLyricSlides.ForTextBox(lyrics);
            // With chords off, cards that carry only chords are still kept, so an instrumental
            // riff in the chart is not dropped.
            if (!_showChords) return SongStageChart.LyricsKeepingChordOnly(shown, _chart);
            return SongStageChart.Overlay(SongStageChart.KeepChordOnly(SongLyricSections.Parse(shown), _chart))
                .Replace("\n", "\r\n");
        }

        private void ToggleChords()
        {
            if (_filling) return;
            bool show = ToggleShowChords.Checked;
            // Switching on reads the chords from the chart; switching off stores the chords
            // from the box into the chart, so the toggle never loses chords.
            var blocks = show
                ? SongStageChart.Apply(SongLyricSections.Parse(TextLyrics.Text), _chart)
                : SongStageChart.ReadOverlay(TextLyrics.Text);
            // _chart is updated only when switching off. When switching on, the chart was the
            // source and RefreshList rebuilds it from the new overlay.
            if (!show) _chart = SongStageChart.Store(blocks);
            _showChords = show;
            _filling = true;
            try { ApplyChordChrome(show); }
            finally { _filling = false; }
            string text = show ? SongStageChart.Overlay(blocks).Replace("\n", "\r\n")
                               : SongLyricSections.Compose(blocks).Replace("\n", "\r\n");
            Write(text, ListSections.SelectedIndex);
        }

        // Moves every chord of the loaded chart up or down and rewrites the box so the
        // overlay shows the new key. Undo holds the text before the move.
        private void Transpose(int steps)
        {
            // Read the chord placements straight out of the box first, so a chord that was
            // moved by hand stays where it was left.
            if (_showChords)
            {
                _blocks = SongStageChart.ReadOverlay(TextLyrics.Text);
                _chart = SongStageChart.Store(_blocks);
            }

            // A song with no chords pushes no undo step and raises no ChordsTransposed.
            if (!SongStageChart.HasChords(_chart)) return;
            // The step is pushed after the box was read, so it holds the hand-placed chords from
            // before the transpose.
            PushUndo(TextLyrics.Text, _chart);
            _history.ClearRedo();
            _typed = DateTime.MinValue;
            _chart = SongStageChart.Transpose(_chart, steps, ChordSpelling);
            _blocks = SongStageChart.Apply(SongLyricSections.Parse(PlainFromChart()), _chart);
            RewriteAfterChordEdit();
            ChordsTransposed?.Invoke(this, steps);
        }

        // Flipping sharps and flats moves no chord: the positions stay where they are and
        // every chord's name is written in the other spelling of the same pitch.
        private void Respell()
        {
            if (_filling) return;
            var spelling = ChordSpelling;
            if (string.Equals(_spelling, spelling, StringComparison.Ordinal)) return;
            if (_showChords)
            {
                _blocks = SongStageChart.ReadOverlay(TextLyrics.Text);
                _chart = SongStageChart.Store(_blocks);
            }

            // The spelling change goes on the same undo history as transpose.
            _history.PushUndo(TextLyrics.Text, _showChords, _chart, _spelling, _songKey);
            _history.ClearRedo();
            _typed = DateTime.MinValue;
            _spelling = spelling;
            if (!SongStageChart.HasChords(_chart)) return;
            // A transpose of zero steps renames the chords into the new spelling without moving
            // them.
            _chart = SongStageChart.Transpose(_chart, 0, spelling);
            _blocks = SongStageChart.Apply(SongLyricSections.Parse(PlainFromChart()), _chart);
            RewriteAfterChordEdit();
        }

        // The words as the lyrics box currently holds them, without the chords.
        private string PlainFromChart() =>
            _showChords ? SongLyricSections.Compose(SongStageChart.ReadOverlay(TextLyrics.Text))
                        : TextLyrics.Text ?? string.Empty;

        // Puts the chart back over freshly parsed sections and writes the box, so the
        // overlay shows the chart's chord placements.
        private void RewriteAfterChordEdit()
        {
            // Parsing and composing once normalises the words, so the chart is placed on the same
            // card layout that RefreshList will parse from the written text.
            var plain = SongLyricSections.Compose(SongLyricSections.Parse(PlainFromChart()));
            var placed = SongStageChart.Apply(SongLyricSections.Parse(plain), _chart);
            string text = _showChords ? SongStageChart.Overlay(placed).Replace("\n", "\r\n")
                                      : SongLyricSlides.ForTextBox(plain);
            Write(text, ListSections.SelectedIndex);
        }

        // ---- display mode ---------------------------------------------------

        // Remembers whether this church shows chords alone or with the lyrics.
        private void StoreStageMode()
        {
            // Unchecking one radio fires CheckedChanged before the other one is checked. Returning
            // when neither is checked saves only the final choice.
            if (_filling || (!RadioStageChordsWith.Checked && !RadioStageChordsOnly.Checked)) return;
            StageChordChoice.Save(RadioStageChordsOnly.Checked ? "chords" : "with-lyrics");
        }

        // Puts the chosen mode into the box and the toggle without a second change event.
        private void SetShow(bool show)
        {
            _showChords = show;
            _filling = true;
            try { ToggleShowChords.Checked = show; ApplyChordChrome(show); }
            finally { _filling = false; }
        }

        // Chords are placed by character, so chord mode uses the fixed-width font with no
        // wrap and both scroll bars; lyric mode uses the lyric font with wrap.
        private void ApplyChordChrome(bool show)
        {
            var lyric = TextLyrics.Font;
            var wanted = show ? FontChordEdit : FontLyricEdit;
            TextLyrics.WordWrap = !show;
            TextLyrics.ScrollBars = show ? ScrollBars.Both : ScrollBars.Vertical;
            // The font and its disposal change only when it is actually swapped.
            if (!ReferenceEquals(lyric, wanted))
            {
                TextLyrics.Font = wanted;
                // Dispose what it replaced, unless it is one of the two fonts the box still
                // uses between toggles, which are owned by the panel and disposed with it.
                if (!ReferenceEquals(lyric, FontLyricEdit) && !ReferenceEquals(lyric, FontChordEdit))
                    lyric.Dispose();
            }
        }

        // The stored choice changed while this editor was open: follow it, without
        // writing the choice back.
        private void OnChurchChordChoice()
        {
            // The event may arrive before the handle exists or after dispose. Without a handle,
            // BeginInvoke cannot marshal the call.
            if (IsDisposed || !IsHandleCreated) return;
            // The change may come from another thread, so it is marshalled to the UI thread before
            // any radio is touched.
            if (InvokeRequired) { BeginInvoke(new Action(OnChurchChordChoice)); return; }
            bool chordsOnly = StageChordChoice.IsChordsOnly(StageChordChoice.Load());
            if (RadioStageChordsOnly.Checked == chordsOnly) return;
            // _filling keeps StoreStageMode from saving the choice back, which would raise Changed
            // again.
            _filling = true;
            try
            {
                RadioStageChordsOnly.Checked = chordsOnly;
                RadioStageChordsWith.Checked = !chordsOnly;
            }
            finally { _filling = false; }
        }

        // ---- ChordPro import ------------------------------------------------

        private void PickChordFile()
        {
            using var dialog = new OpenFileDialog
            {
                Title = Strings.Get("Worship_ChordFile"),
                Filter = "ChordPro (*.cho;*.chordpro;*.crd;*.pro;*.txt)|*.cho;*.chordpro;*.crd;*.pro;*.txt",
                CheckFileExists = true,
            };
            if (OwnedDialog.ShowFileDialog(FindForm(), dialog) != DialogResult.OK) return;
            try
            {
                var song = ChordPro.Parse(File.ReadAllText(dialog.FileName));
                // A file with no sections, no words and no chords counts as empty, and nothing in
                // the editor changes.
                if (song.Sections.Count == 0 && song.LyricText.Length == 0 && !SongStageChart.HasChords(song.ChartText))
                {
                    Notice?.Invoke(this, Strings.Get("Worship_ChordFileEmpty"));
                    return;
                }

                // Nothing in the edit view yet: the imported song simply becomes it.
                string existing = PlainLyrics();
                bool hadWords = existing.Trim().Length > 0;
                if (!hadWords)
                {
                    // With no words loaded, the import goes through Fill, so the earlier state
                    // becomes an undo step.
                    Fill(song.LyricText, song.ChartText);
                    ChordFileLoaded?.Invoke(this, song);
                    return;
                }

                // A song already loaded: ask before the imported words replace them, while
                // the chords are always taken over. Declining realigns the chords with the
                // existing words and keeps the words exactly as they are.
                bool replace = false;
                // A file that holds only chords never asks; the existing words stay and only the
                // chords are realigned to them.
                if (song.LyricText.Trim().Length > 0)
                {
                    var answer = OwnedDialog.ShowMessage(FindForm(), Strings.Get("Worship_ChordFileReplaceMessage"),
                        Strings.Get("Worship_ChordFileReplaceTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.None);
                    replace = answer == DialogResult.Yes;
                }
                if (replace) Fill(song.LyricText, song.ChartText);
                else Fill(existing, SongStageChart.Realign(song.ChartText, SongLyricSections.Parse(existing)));
                ChordFileLoaded?.Invoke(this, song);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning($"Could not read the ChordPro file. {ex.Message}");
                Notice?.Invoke(this, Strings.Get("Worship_ChordFileEmpty"));
            }
        }

        // ---- layout ---------------------------------------------------------

        // Disposes the two lyric-editor fonts the layout creates.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                // A font still assigned to the box is skipped here; the box's own dispose path is
                // left to deal with it, so it is not disposed twice.
                if (TextLyrics != null && !ReferenceEquals(TextLyrics.Font, FontLyricEdit)) FontLyricEdit?.Dispose();
                if (TextLyrics != null && !ReferenceEquals(TextLyrics.Font, FontChordEdit)) FontChordEdit?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            FlowSections = new FlowLayoutPanel();
            ButtonSectionUp = new RockPillButton();
            ButtonSectionDown = new RockPillButton();
            ComboSectionKind = new ComboBox();
            ButtonSectionAdd = new RockPillButton();
            ButtonSectionDuplicate = new RockPillButton();
            ButtonSectionDelete = new RockPillButton();
            ButtonSectionSplit = new RockPillButton();
            ButtonSectionUndo = new RockPillButton();
            ButtonSectionRedo = new RockPillButton();
            LabelSectionName = new Label();
            TextSectionLabel = new TextBox();
            ListSections = new ListBox();
            TextLyrics = new TextBox();
            MenuSections = new ContextMenuStrip(components);
            MenuInsertInstrumental = new ToolStripMenuItem();
            MenuDeleteSection = new ToolStripMenuItem();
            ToggleShowChords = new RockToggle();
            LabelStageDisplay = new Label();
            ButtonChordDown = new RockPillButton();
            ButtonChordUp = new RockPillButton();
            ComboChordSpelling = new ComboBox();
            ButtonChordFile = new RockPillButton();
            RadioStageChordsWith = new RadioButton();
            RadioStageChordsOnly = new RadioButton();
            FlowSections.SuspendLayout();
            SuspendLayout();
            //
            // FlowSections
            //
            FlowSections.AutoSize = true;
            FlowSections.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FlowSections.Controls.Add(ButtonSectionUp);
            FlowSections.Controls.Add(ButtonSectionDown);
            FlowSections.Controls.Add(ComboSectionKind);
            FlowSections.Controls.Add(ButtonSectionAdd);
            FlowSections.Controls.Add(ButtonSectionDuplicate);
            FlowSections.Controls.Add(ButtonSectionDelete);
            FlowSections.Controls.Add(ButtonSectionSplit);
            FlowSections.Controls.Add(ButtonSectionUndo);
            FlowSections.Controls.Add(ButtonSectionRedo);
            FlowSections.Controls.Add(LabelSectionName);
            FlowSections.Controls.Add(TextSectionLabel);
            FlowSections.Controls.Add(ToggleShowChords);
            FlowSections.Controls.Add(ButtonChordDown);
            FlowSections.Controls.Add(ButtonChordUp);
            FlowSections.Controls.Add(ComboChordSpelling);
            FlowSections.Controls.Add(ButtonChordFile);
            FlowSections.Controls.Add(LabelStageDisplay);
            FlowSections.Controls.Add(RadioStageChordsWith);
            FlowSections.Controls.Add(RadioStageChordsOnly);
            FlowSections.Dock = DockStyle.Top;
            FlowSections.Location = new Point(0, 0);
            FlowSections.Name = "FlowSections";
            FlowSections.Padding = new Padding(4);
            FlowSections.Size = new Size(1080, 148);
            FlowSections.TabIndex = 0;
            FlowSections.WrapContents = true;
            FlowSections.SetFlowBreak(ButtonSectionRedo, true);
            FlowSections.SetFlowBreak(TextSectionLabel, true);
            //
            // ButtonSectionUp
            //
            ButtonSectionUp.CenterText = true;
            ButtonSectionUp.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonSectionUp.ForeColor = Color.White;
            ButtonSectionUp.Margin = new Padding(4);
            ButtonSectionUp.Name = "ButtonSectionUp";
            ButtonSectionUp.Size = new Size(88, 36);
            ButtonSectionUp.TabIndex = 0;
            ButtonSectionUp.Text = "Move up";
            //
            // ButtonSectionDown
            //
            ButtonSectionDown.CenterText = true;
            ButtonSectionDown.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonSectionDown.ForeColor = Color.White;
            ButtonSectionDown.Margin = new Padding(4);
            ButtonSectionDown.Name = "ButtonSectionDown";
            ButtonSectionDown.Size = new Size(110, 36);
            ButtonSectionDown.TabIndex = 1;
            ButtonSectionDown.Text = "Move down";
            //
            // ComboSectionKind
            //
            ComboSectionKind.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboSectionKind.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
            ComboSectionKind.Margin = new Padding(4);
            ComboSectionKind.Name = "ComboSectionKind";
            ComboSectionKind.Size = new Size(160, 32);
            ComboSectionKind.TabIndex = 2;
            //
            // ButtonSectionAdd
            //
            ButtonSectionAdd.CenterText = true;
            ButtonSectionAdd.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonSectionAdd.ForeColor = Color.White;
            ButtonSectionAdd.Margin = new Padding(4);
            ButtonSectionAdd.Name = "ButtonSectionAdd";
            ButtonSectionAdd.Size = new Size(112, 36);
            ButtonSectionAdd.TabIndex = 3;
            ButtonSectionAdd.Text = "Add section";
            //
            // ButtonSectionDuplicate
            //
            ButtonSectionDuplicate.CenterText = true;
            ButtonSectionDuplicate.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonSectionDuplicate.ForeColor = Color.White;
            ButtonSectionDuplicate.Margin = new Padding(4);
            ButtonSectionDuplicate.Name = "ButtonSectionDuplicate";
            ButtonSectionDuplicate.Size = new Size(124, 36);
            ButtonSectionDuplicate.TabIndex = 4;
            ButtonSectionDuplicate.Text = "Duplicate";
            //
            // ButtonSectionDelete
            //
            ButtonSectionDelete.CenterText = true;
            ButtonSectionDelete.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonSectionDelete.ForeColor = Color.White;
            ButtonSectionDelete.Margin = new Padding(4);
            ButtonSectionDelete.Name = "ButtonSectionDelete";
            ButtonSectionDelete.Size = new Size(104, 36);
            ButtonSectionDelete.TabIndex = 5;
            ButtonSectionDelete.Text = "Delete";
            //
            // ButtonSectionSplit
            //
            ButtonSectionSplit.CenterText = true;
            ButtonSectionSplit.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonSectionSplit.ForeColor = Color.White;
            ButtonSectionSplit.Margin = new Padding(4);
            ButtonSectionSplit.Name = "ButtonSectionSplit";
            ButtonSectionSplit.Size = new Size(98, 36);
            ButtonSectionSplit.TabIndex = 6;
            ButtonSectionSplit.Text = "Split slide";
            //
            // ButtonSectionUndo
            //
            ButtonSectionUndo.CenterText = true;
            ButtonSectionUndo.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonSectionUndo.ForeColor = Color.White;
            ButtonSectionUndo.Margin = new Padding(4);
            ButtonSectionUndo.Name = "ButtonSectionUndo";
            ButtonSectionUndo.Size = new Size(80, 36);
            ButtonSectionUndo.TabIndex = 7;
            ButtonSectionUndo.Text = "Undo";
            //
            // ButtonSectionRedo
            //
            ButtonSectionRedo.CenterText = true;
            ButtonSectionRedo.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonSectionRedo.ForeColor = Color.White;
            ButtonSectionRedo.Margin = new Padding(4);
            ButtonSectionRedo.Name = "ButtonSectionRedo";
            ButtonSectionRedo.Size = new Size(80, 36);
            ButtonSectionRedo.TabIndex = 8;
            ButtonSectionRedo.Text = "Redo";
            //
            // LabelSectionName
            //
            LabelSectionName.AutoSize = true;
            LabelSectionName.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
            LabelSectionName.ForeColor = Color.Black;
            LabelSectionName.Margin = new Padding(8, 10, 4, 4);
            LabelSectionName.Name = "LabelSectionName";
            LabelSectionName.Size = new Size(42, 19);
            LabelSectionName.TabIndex = 9;
            LabelSectionName.Text = "Label";
            //
            // TextSectionLabel
            //
            TextSectionLabel.Font = new Font("Segoe UI", 11F, FontStyle.Regular, GraphicsUnit.Point);
            TextSectionLabel.ForeColor = Color.Black;
            TextSectionLabel.BackColor = Color.White;
            TextSectionLabel.Margin = new Padding(4);
            TextSectionLabel.Name = "TextSectionLabel";
            TextSectionLabel.Size = new Size(320, 27);
            TextSectionLabel.TabIndex = 10;
            //
            // ToggleShowChords
            //
            ToggleShowChords.Checked = true;
            ToggleShowChords.Compact = true;
            ToggleShowChords.Font = new Font("Segoe UI Semibold", 10F, FontStyle.Regular, GraphicsUnit.Point);
            ToggleShowChords.ForeColor = Color.Black;
            ToggleShowChords.BackColor = RockTheme.Page;
            ToggleShowChords.Margin = new Padding(8, 6, 4, 4);
            ToggleShowChords.Name = "ToggleShowChords";
            ToggleShowChords.Size = new Size(280, 36);
            ToggleShowChords.TabIndex = 11;
            ToggleShowChords.Text = "Show chords";
            //
            // ButtonChordDown
            //
            ButtonChordDown.CenterText = true;
            ButtonChordDown.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonChordDown.ForeColor = Color.White;
            ButtonChordDown.Margin = new Padding(4);
            ButtonChordDown.Name = "ButtonChordDown";
            ButtonChordDown.Size = new Size(88, 36);
            ButtonChordDown.TabIndex = 12;
            ButtonChordDown.Text = "Down";
            //
            // ButtonChordUp
            //
            ButtonChordUp.CenterText = true;
            ButtonChordUp.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonChordUp.ForeColor = Color.White;
            ButtonChordUp.Margin = new Padding(4);
            ButtonChordUp.Name = "ButtonChordUp";
            ButtonChordUp.Size = new Size(88, 36);
            ButtonChordUp.TabIndex = 13;
            ButtonChordUp.Text = "Up";
            //
            // ComboChordSpelling
            //
            ComboChordSpelling.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboChordSpelling.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
            ComboChordSpelling.Margin = new Padding(4);
            ComboChordSpelling.Name = "ComboChordSpelling";
            ComboChordSpelling.Size = new Size(140, 32);
            ComboChordSpelling.TabIndex = 14;
            //
            // ButtonChordFile
            //
            ButtonChordFile.CenterText = true;
            ButtonChordFile.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonChordFile.ForeColor = Color.White;
            ButtonChordFile.Margin = new Padding(4);
            ButtonChordFile.Name = "ButtonChordFile";
            ButtonChordFile.Size = new Size(160, 36);
            ButtonChordFile.TabIndex = 15;
            ButtonChordFile.Text = "ChordPro file";
            //
            // LabelStageDisplay
            //
            LabelStageDisplay.AutoSize = true;
            LabelStageDisplay.Font = new Font("Segoe UI Semibold", 10F, FontStyle.Regular, GraphicsUnit.Point);
            LabelStageDisplay.ForeColor = Color.Black;
            LabelStageDisplay.Margin = new Padding(16, 12, 4, 4);
            LabelStageDisplay.Name = "LabelStageDisplay";
            LabelStageDisplay.Size = new Size(96, 19);
            LabelStageDisplay.TabIndex = 18;
            LabelStageDisplay.Text = "Stage display";
            //
            // RadioStageChordsWith
            //
            RadioStageChordsWith.AutoSize = true;
            RadioStageChordsWith.Checked = true;
            RadioStageChordsWith.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
            RadioStageChordsWith.ForeColor = Color.Black;
            RadioStageChordsWith.Margin = new Padding(8, 10, 4, 4);
            RadioStageChordsWith.Name = "RadioStageChordsWith";
            RadioStageChordsWith.TabIndex = 16;
            RadioStageChordsWith.TabStop = true;
            RadioStageChordsWith.Text = "Chords with lyrics";
            RadioStageChordsWith.UseVisualStyleBackColor = true;
            //
            // RadioStageChordsOnly
            //
            RadioStageChordsOnly.AutoSize = true;
            RadioStageChordsOnly.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
            RadioStageChordsOnly.ForeColor = Color.Black;
            RadioStageChordsOnly.Margin = new Padding(8, 10, 4, 4);
            RadioStageChordsOnly.Name = "RadioStageChordsOnly";
            RadioStageChordsOnly.TabIndex = 17;
            RadioStageChordsOnly.Text = "Chords alone";
            RadioStageChordsOnly.UseVisualStyleBackColor = true;
            //
            // ListSections
            //
            ListSections.BackColor = Color.White;
            ListSections.Dock = DockStyle.Left;
            ListSections.Font = new Font("Segoe UI", 11F, FontStyle.Regular, GraphicsUnit.Point);
            ListSections.ForeColor = Color.Black;
            ListSections.IntegralHeight = false;
            ListSections.Location = new Point(0, 148);
            ListSections.ContextMenuStrip = MenuSections;
            ListSections.Name = "ListSections";
            ListSections.Size = new Size(220, 324);
            ListSections.TabIndex = 1;
            //
            // TextLyrics
            //
            TextLyrics.AcceptsReturn = true;
            TextLyrics.BackColor = Color.White;
            TextLyrics.Dock = DockStyle.Fill;
            FontLyricEdit = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            FontChordEdit = new Font("Consolas", 12F, FontStyle.Regular, GraphicsUnit.Point);
            TextLyrics.Font = FontLyricEdit;
            TextLyrics.ForeColor = Color.Black;
            TextLyrics.Location = new Point(220, 148);
            TextLyrics.Multiline = true;
            TextLyrics.Name = "TextLyrics";
            TextLyrics.ScrollBars = ScrollBars.Vertical;
            TextLyrics.Size = new Size(860, 324);
            TextLyrics.TabIndex = 2;
            TextLyrics.WordWrap = true;
            //
            // MenuSections
            //
            MenuSections.Items.AddRange(new ToolStripItem[] { MenuInsertInstrumental, MenuDeleteSection });
            MenuSections.Name = "MenuSections";
            MenuSections.ShowItemToolTips = true;
            MenuSections.Size = new Size(220, 48);
            //
            // MenuInsertInstrumental
            //
            MenuInsertInstrumental.Name = "MenuInsertInstrumental";
            MenuInsertInstrumental.Size = new Size(219, 22);
            MenuInsertInstrumental.Text = "Insert instrumental";
            MenuInsertInstrumental.Click += MenuInsertInstrumental_Click;
            //
            // MenuDeleteSection
            //
            MenuDeleteSection.Name = "MenuDeleteSection";
            MenuDeleteSection.Size = new Size(219, 22);
            MenuDeleteSection.Text = "Delete";
            MenuDeleteSection.Click += MenuDeleteSection_Click;
            //
            // SongLyricEditorPanel
            //
            AutoScaleMode = AutoScaleMode.Inherit;
            BackColor = RockTheme.Page;
            Controls.Add(TextLyrics);
            Controls.Add(ListSections);
            Controls.Add(FlowSections);
            Name = "PanelSongSections";
            MinimumSize = new Size(1080, 472);
            Size = new Size(1080, 472);
            FlowSections.ResumeLayout(false);
            FlowSections.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
