/*
 * Builds a scrolling editor of text boxes, dictation buttons and picture pickers for the body
 * sections of a sermon format, and writes what was entered back into an outline. Load creates one
 * row panel for each block, or several rows for a repeatable block when earlier answers call for
 * them, and puts an add button after each repeatable block. Each row keeps its text boxes and
 * picture choices keyed by section key, and Write reads them in row-list order. Write also adds
 * fallback answers for sections outside the body, taken from the outline. Edits, added or removed
 * rows and chosen pictures all invoke the changed callback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    public sealed class SermonCustomFields
    {
        private readonly Form _owner;
        /// <summary>
        /// Invoked with a row's mic button and the text box beside it, so the owner decides how
        /// dictated text reaches that box.
        /// </summary>
        private readonly Action<RockPillButton, TextBox> _dictate;
        private readonly Action _changed;
        /// <summary>
        /// Null until Load receives a definition; while it is null, Write only clears the outline's
        /// custom sections.
        /// </summary>
        private SermonFormatDefinition _definition;
        private readonly FlowLayoutPanel _flow = new FlowLayoutPanel();
        /// <summary>
        /// Kept in creation order, not display order: a row added later sits at the end of this
        /// list even though its panel is shown inside its block.
        /// </summary>
        private readonly List<Row> _rows = new List<Row>();

        public SermonCustomFields(Form owner, Action<RockPillButton, TextBox> dictate, Action changed)
        {
            _owner = owner;
            _dictate = dictate;
            _changed = changed;
            _flow.FlowDirection = FlowDirection.TopDown;
            _flow.WrapContents = false;
            _flow.AutoScroll = true;
            _flow.Dock = DockStyle.Fill;
        }

        public Control Host => _flow;
        /// <summary>
        /// Adds the height and vertical margin of every child, including add buttons; a 136-high
        /// panel with an 8 bottom margin counts as 144.
        /// </summary>
        public int ContentHeight
        {
            get
            {
                int height = 0;
                foreach (Control control in _flow.Controls) height += control.Height + control.Margin.Vertical;
                return height;
            }
        }
        /// <summary>
        /// Turns off scrolling and gives each current child the same width, at least 1, so the host
        /// can size itself from ContentHeight; rows added afterwards keep their 960 width.
        /// </summary>
        public void FitWidth(int width)
        {
            _flow.AutoScroll = false;
            _flow.WrapContents = false;
            _flow.Padding = new Padding(0);
            foreach (Control control in _flow.Controls)
            {
                control.Margin = new Padding(0, 0, 0, 8);
                control.Width = Math.Max(1, width);
            }
        }

        public void Load(SermonFormatDefinition definition, IReadOnlyList<SermonSectionAnswer> answers)
        {
            _definition = definition == null ? null : SermonFormatLibrary.Clone(definition);
            _rows.Clear();
            _flow.Controls.Clear();
            if (_definition == null) return;
            // Wraps only the body sections in a temporary definition, so Blocks groups those
            // alone.
            SermonFormatDefinition custom = new SermonFormatDefinition();
            foreach (SermonFormatSection section in SermonFormatLibrary.BodySections(_definition)) custom.Sections.Add(section);
            foreach (SermonFormatBlock block in SermonFormatLibrary.Blocks(custom))
            {
                // A repeatable block gets as many rows as the highest answer number among its
                // sections, with at least one; answers numbered 1 and 3 give three rows, and row 2
                // starts empty.
                int count = block.Repeatable ? Math.Max(1, Count(block, answers)) : 1;
                for (int number = 1; number <= count; number++) AddRow(block, number, answers, block.Repeatable && count > 1);
                if (!block.Repeatable) continue;
                RockPillButton add = new RockPillButton { Text = Strings.SermonFormatDesigner_AddSection, Size = new Size(180, 36), CenterText = true, IsLight = true, Margin = new Padding(8, 4, 8, 8) };
                LorleVelToolTips.Set(add, "SermonCustomFields_ButtonAdd_ToolTip", false);
                SermonFormatBlock captured = block;
                add.Click += (_, _) =>
                {
                    // The next number is one more than this block's current row count.
                    int number = _rows.Count(row => ReferenceEquals(row.Block, captured)) + 1;
                    AddRow(captured, number, null, true);
                    // Moves the new panel to the add button's index, which pushes the button after
                    // it, so the row appears at the end of its own block.
                    _flow.Controls.SetChildIndex(_rows[_rows.Count - 1].Panel, _flow.Controls.GetChildIndex(add));
                    RefreshRemove();
                    _changed();
                };
                _flow.Controls.Add(add);
            }
        }

        public void Write(SermonNotesOutline outline)
        {
            outline.CustomSections.Clear();
            if (_definition == null) return;
            IReadOnlyList<SermonFormatSection> body = SermonFormatLibrary.BodySections(_definition);
            foreach (SermonFormatSection section in _definition.Sections)
            {
                // Sections outside the body get no row; each one yields a single answer numbered 1
                // from the title or scripture, and any other layout falls back to the invitation.
                if (body.Contains(section)) continue;
                string fallback = section.Layout == SermonSlideLayout.Title ? outline.Title : section.Layout == SermonSlideLayout.Scripture ? outline.Scripture : outline.Invitation;
                if (!String.IsNullOrWhiteSpace(fallback)) outline.CustomSections.Add(new SermonSectionAnswer { Key = section.Key, Number = 1, Text = fallback.Trim() });
            }
            foreach (Row row in _rows)
                foreach (SermonFormatSection section in row.Block.Sections)
                {
                    row.Boxes.TryGetValue(section.Key, out TextBox box);
                    row.Pictures.TryGetValue(section.Key, out PictureChoice picture);
                    string text = (box?.Text ?? string.Empty).Trim();
                    // Whitespace-only text is trimmed to nothing, so an answer is stored only when
                    // there is text, a media id or a picture title.
                    if (text.Length > 0 || (picture != null && (picture.MediaId > 0 || picture.Title.Length > 0))) outline.CustomSections.Add(new SermonSectionAnswer { Key = section.Key, Number = row.Number, Text = text, MediaId = picture?.MediaId ?? 0, PictureTitle = picture?.Title ?? string.Empty });
                }
        }

        /// <summary>
        /// Lays out a fixed 960-wide panel, where y grows by 40 for each section and by 44 for a
        /// picture line or remove line; one Scene section with a remove button gives y 4, 44, 88,
        /// 132 and a height of 136.
        /// </summary>
        private void AddRow(SermonFormatBlock block, int number, IReadOnlyList<SermonSectionAnswer> answers, bool allowRemove)
        {
            const int rowWidth = 960;
            Row row = new Row { Block = block, Number = number };
            Panel panel = new Panel { Width = rowWidth, BackColor = RockTheme.Page, Margin = new Padding(0, 0, 0, 8) };
            int y = 4;
            foreach (SermonFormatSection section in block.Sections)
            {
                Label label = new Label { Text = block.Repeatable ? section.Label + " " + number : section.Label, Location = new Point(8, y), Size = new Size(200, 24) };
                // Prefills the box from the answer with the same key and number, matching the key
                // without regard to case.
                TextBox box = new TextBox { Location = new Point(210, y), Size = new Size(560, 28), Text = Answer(answers, section.Key, number)?.Text ?? string.Empty };
                LorleVelToolTips.Set(box, "SermonCustomFields_Box_ToolTip", false);
                box.TextChanged += (_, _) => _changed();
                RockPillButton mic = new RockPillButton { Text = Strings.SermonEntry_ButtonMicScripture_Text, Location = new Point(780, y - 4), Size = new Size(70, 36), CenterText = true, IsLight = true };
                LorleVelToolTips.Set(mic, "SermonCustomFields_ButtonMic_ToolTip", false);
                MicGlyph.ShowReady(mic);
                TextBox capturedBox = box;
                mic.Click += (_, _) => _dictate(mic, capturedBox);
                panel.Controls.Add(label);
                panel.Controls.Add(box);
                panel.Controls.Add(mic);
                row.Boxes[section.Key] = box;
                y += 40;
                if (section.Type == SermonSectionType.Scene)
                {
                    SermonSectionAnswer answer = Answer(answers, section.Key, number);
                    PictureChoice picture = new PictureChoice { MediaId = answer?.MediaId ?? 0, Title = answer?.PictureTitle ?? string.Empty };
                    RockPillButton choose = new RockPillButton { Text = Strings.SermonRow_ChoosePicture, Location = new Point(210, y), Size = new Size(180, 36), CenterText = true, IsLight = true };
                    LorleVelToolTips.Set(choose, "SermonCustomFields_ButtonChoose_ToolTip", false);
                    Label chosen = new Label { Location = new Point(400, y + 6), Size = new Size(430, 24), Text = picture.Title };
                    // A null result means nothing was chosen, so the earlier choice stays.
                    choose.Click += async (_, _) =>
                    {
                        MediaItem selected = await MediaLibraryOpen.ChooseAsync(_owner, choose);
                        if (selected == null) return;
                        picture.MediaId = selected.Id;
                        picture.Title = selected.Title ?? string.Empty;
                        chosen.Text = picture.Title;
                        _changed();
                    };
                    panel.Controls.Add(choose);
                    panel.Controls.Add(chosen);
                    row.Pictures[section.Key] = picture;
                    y += 44;
                }
            }
            if (allowRemove)
            {
                RockPillButton remove = new RockPillButton { Text = Strings.SermonSubPointEditor_ButtonRemove_Text, Location = new Point(780, y), Size = new Size(120, 36), CenterText = true, IsLight = true };
                LorleVelToolTips.Set(remove, "SermonCustomFields_ButtonRemove_ToolTip", false);
                remove.Click += (_, _) => { _rows.Remove(row); _flow.Controls.Remove(panel); RefreshRemove(); _changed(); };
                panel.Controls.Add(remove);
                y += 44;
                row.Remove = remove;
            }
            // Ensures a height of at least 44 even for a block with no sections.
            panel.Height = Math.Max(44, y + 4);
            row.Panel = panel;
            _rows.Add(row);
            _flow.Controls.Add(panel);
            _flow.Controls.SetChildIndex(panel, _flow.Controls.Count - 1);
        }

        /// <summary>
        /// Renumbers the rows of each block 1 to n in list order, so Write emits unbroken numbers
        /// after a removal: removing row 2 of 3 makes the old row 3 number 2. Remove buttons are
        /// shown only while their block has more than one row.
        /// </summary>
        private void RefreshRemove()
        {
            foreach (IGrouping<SermonFormatBlock, Row> group in _rows.GroupBy(row => row.Block))
            {
                bool visible = group.Key.Repeatable && group.Count() > 1;
                int number = 1;
                foreach (Row row in group)
                {
                    row.Number = number++;
                    if (row.Remove != null) row.Remove.Visible = visible;
                }
            }
        }

        /// <summary>
        /// Returns the highest Number among the answers for any of the block's section keys, or 0
        /// when there are no answers.
        /// </summary>
        private static int Count(SermonFormatBlock block, IReadOnlyList<SermonSectionAnswer> answers)
        {
            int count = 0;
            if (answers == null) return 0;
            foreach (SermonFormatSection section in block.Sections)
                foreach (SermonSectionAnswer answer in answers)
                    if (answer.Key.Equals(section.Key, StringComparison.OrdinalIgnoreCase) && answer.Number > count) count = answer.Number;
            return count;
        }

        /// <summary>
        /// Returns the first answer with this number whose key matches regardless of case.
        /// </summary>
        private static SermonSectionAnswer Answer(IReadOnlyList<SermonSectionAnswer> answers, string key, int number)
        {
            if (answers == null) return null;
            foreach (SermonSectionAnswer answer in answers)
                if (answer.Number == number && answer.Key.Equals(key, StringComparison.OrdinalIgnoreCase)) return answer;
            return null;
        }

        /// <summary>
        /// Holds the controls for one instance of a block. The keys ignore case, in line with the
        /// key comparisons in Count and Answer.
        /// </summary>
        private sealed class Row
        {
            public SermonFormatBlock Block { get; set; } = new SermonFormatBlock();
            public Panel Panel { get; set; } = new Panel();
            public RockPillButton Remove { get; set; }
            public int Number { get; set; }
            public Dictionary<string, TextBox> Boxes { get; } = new Dictionary<string, TextBox>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, PictureChoice> Pictures { get; } = new Dictionary<string, PictureChoice>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Mutable and shared between the picker's click handler and Write. A MediaId of 0 with an
        /// empty Title means no picture was chosen.
        /// </summary>
        private sealed class PictureChoice
        {
            public int MediaId { get; set; }
            public string Title { get; set; } = string.Empty;
        }
    }
}
