/*
 * Provides a fixed-size dialog for building sermon formats, each an ordered list of sections with
 * a label, type, slide layout and repeat flag. The format list is rebuilt from the built-in
 * library plus the church catalog, and a parallel list keeps the definitions in the same order so
 * a list index maps straight to its definition. Editor events write changes into the selected
 * in-memory definition and refresh the text preview and sample slide. Only Save, New and Duplicate
 * write to the catalog, and only for custom formats. A shared guard flag stops handlers from
 * reacting while the code itself fills controls.
 */
using PrineZo.Security;
using PrineZo.UI;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Creates named sequence arrangements. Built-in formats are shown for
    /// review but cannot be changed.
    /// </summary>
    public sealed class FormSermonFormatDesigner : Form
    {
        readonly ListBox _formats = new ListBox();
        readonly TextBox _name = new TextBox();
        readonly ListBox _sections = new ListBox();
        readonly TextBox _label = new TextBox();
        readonly ComboBox _type = new ComboBox();
        readonly ComboBox _layout = new ComboBox();
        readonly RockToggle _repeatable = new RockToggle();
        readonly ListBox _preview = new ListBox();
        readonly Panel _slide = new Panel();
        readonly Label _status = new Label();
        /// <summary>
        /// Kept in the same order as the entries in _formats, built-ins first and then catalog
        /// formats, so Current can map a list index to a definition; any change to one must be
        /// matched in the other.
        /// </summary>
        readonly System.Collections.Generic.List<SermonFormatDefinition> _items = new System.Collections.Generic.List<SermonFormatDefinition>();
        readonly SermonFormatCatalog _catalog;
        /// <summary>
        /// Starts true so that no handler does any work while the constructor builds controls and
        /// fills combo boxes; the constructor clears it once the first Reload is done.
        /// </summary>
        bool _filling = true;

        /// <summary>
        /// Uses the catalog for the active church.
        /// </summary>
        public FormSermonFormatDesigner() : this(SermonFormatCatalog.ForActiveChurch()) { }

        public FormSermonFormatDesigner(SermonFormatCatalog catalog)
        {
            LorleVelToolTips.Set(_formats, "SermonFormatDesigner_Formats_ToolTip", false);
            LorleVelToolTips.Set(_name, "SermonFormatDesigner_Name_ToolTip", false);
            LorleVelToolTips.Set(_sections, "SermonFormatDesigner_Sections_ToolTip", false);
            LorleVelToolTips.Set(_label, "SermonFormatDesigner_Label_ToolTip", false);
            LorleVelToolTips.Set(_type, "SermonFormatDesigner_Type_ToolTip", false);
            LorleVelToolTips.Set(_layout, "SermonFormatDesigner_Layout_ToolTip", false);
            LorleVelToolTips.Set(_repeatable, "SermonFormatDesigner_Repeatable_ToolTip", false);
            LorleVelToolTips.Set(_preview, "SermonFormatDesigner_Preview_ToolTip", false);
            LorleVelToolTips.Attach(this);
            _catalog = catalog;
            Text = Strings.SermonFormatDesigner_Form_Text;
            Name = "FormSermonFormatDesigner";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(1040, 760);
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);

            RockHeaderBar header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
            header.Controls.Add(new Label
            {
                Text = Strings.SermonEntry_LabelBrand_Text,
                Font = new Font("Segoe UI Semibold", 16F),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                Location = new Point(20, 16),
                Size = new Size(220, 32)
            });
            header.Controls.Add(new Label
            {
                Text = Strings.SermonFormatDesigner_Form_Text,
                Font = new Font("Segoe UI Semibold", 18F),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                TextAlign = ContentAlignment.MiddleCenter,
                Location = new Point(250, 12),
                Size = new Size(760, 40)
            });

            _formats.Location = new Point(16, 80);
            _formats.Size = new Size(240, 468);
            // Guarded so that clearing and refilling the list in Reload does not show a half-built
            // selection.
            _formats.SelectedIndexChanged += (_, _) => { if (!_filling) ShowSelected(); };

            var add = Pill(Strings.SermonFormatDesigner_New, new Point(16, 556), new Size(240, 36), false, "SermonFormatDesigner_ButtonAddFormat_ToolTip");
            add.Click += (_, _) => NewFormat();
            var copy = Pill(Strings.SermonFormatDesigner_Duplicate, new Point(16, 596), new Size(240, 36), false, "SermonFormatDesigner_ButtonDuplicate_ToolTip");
            copy.Click += (_, _) => Duplicate();
            var remove = Pill(Strings.SermonFormatDesigner_RemoveFormat, new Point(16, 636), new Size(240, 36), false, "SermonFormatDesigner_ButtonRemoveFormat_ToolTip");
            remove.Name = "ButtonRemoveFormat";
            remove.Click += (_, _) => RemoveFormat();

            var nameLabel = Caption(Strings.SermonFormatDesigner_Name, 272, 76);
            _name.Location = new Point(272, 100);
            _name.Size = new Size(360, 28);
            // Writes the trimmed name straight into the selected definition, only for custom
            // formats, and updates its list entry; nothing is stored until Save.
            _name.TextChanged += (_, _) => { if (!_filling) { var format = Current(); if (format != null && !format.BuiltIn) { format.Name = _name.Text.Trim(); RefreshFormatName(); } } };

            var sectionsLabel = Caption(Strings.SermonFormatDesigner_Sections, 272, 136);
            _sections.Location = new Point(272, 160);
            _sections.Size = new Size(360, 180);
            _sections.SelectedIndexChanged += (_, _) => { if (!_filling) ShowSection(); };
            var addSection = Pill(Strings.SermonFormatDesigner_AddSection, new Point(272, 348), new Size(170, 36), false, "SermonFormatDesigner_ButtonAddSection_ToolTip");
            addSection.Click += (_, _) => AddSection();
            var removeSection = Pill(Strings.SermonFormatDesigner_RemoveSection, new Point(450, 348), new Size(182, 36), false, "SermonFormatDesigner_ButtonRemoveSection_ToolTip");
            removeSection.Click += (_, _) => RemoveSection();
            var up = Pill(Strings.SermonFormatDesigner_MoveUp, new Point(272, 390), new Size(170, 36), false, "SermonFormatDesigner_ButtonMoveUp_ToolTip");
            up.Click += (_, _) => MoveSection(-1);
            var down = Pill(Strings.SermonFormatDesigner_MoveDown, new Point(450, 390), new Size(182, 36), false, "SermonFormatDesigner_ButtonMoveDown_ToolTip");
            down.Click += (_, _) => MoveSection(1);

            var labelLabel = Caption(Strings.SermonFormatDesigner_Label, 272, 436);
            labelLabel.Name = "LabelSectionLabel";
            _label.Location = new Point(272, 460);
            _label.Size = new Size(360, 28);
            // Passes true so ApplySection also renames the matching entry in the sections list;
            // the combo and toggle handlers pass false because the shown label does not change.
            _label.TextChanged += (_, _) => ApplySection(true);
            var typeLabel = Caption(Strings.SermonFormatDesigner_Type, 272, 496);
            typeLabel.Name = "LabelSectionType";
            _type.Location = new Point(272, 520);
            _type.Size = new Size(360, 28);
            _type.DropDownStyle = ComboBoxStyle.DropDownList;
            // Each item wraps the enum value, so the combo shows the text from TypeChoice.ToString
            // while SelectType and ApplySection compare the raw value.
            foreach (var type in SermonFormatLibrary.Types) _type.Items.Add(new TypeChoice(type));
            _type.SelectedIndexChanged += (_, _) => ApplySection(false);
            var layoutLabel = Caption(Strings.SermonFormatDesigner_Layout, 272, 556);
            layoutLabel.Name = "LabelSectionLayout";
            _layout.Location = new Point(272, 580);
            _layout.Size = new Size(360, 28);
            _layout.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (var layout in SermonFormatLibrary.Layouts) _layout.Items.Add(new LayoutChoice(layout));
            _layout.SelectedIndexChanged += (_, _) => ApplySection(false);
            _repeatable.Name = "ToggleRepeatable";
            _repeatable.Text = Strings.SermonFormatDesigner_Repeatable;
            _repeatable.Font = new Font("Segoe UI Semibold", 16F);
            // This sits below the layout combo box, so neither it nor its caption covers the toggle.
            _repeatable.Location = new Point(272, 616);
            _repeatable.Size = new Size(360, 48);
            _repeatable.CheckedChanged += (_, _) => ApplySection(false);

            var previewLabel = Caption(Strings.SermonFormatDesigner_Preview, 660, 76);
            previewLabel.Name = "LabelFormPreview";
            _preview.Location = new Point(660, 100);
            _preview.Size = new Size(360, 250);
            var sampleLabel = Caption(Strings.SermonFormatDesigner_Sample, 660, 360);
            sampleLabel.Name = "LabelSampleSlide";
            _slide.Location = new Point(660, 388);
            _slide.Size = new Size(360, 148);
            _slide.BackColor = RockTheme.Header;
            _slide.Paint += PaintSlide;
            _status.Location = new Point(660, 548);
            _status.Size = new Size(360, 120);

            RockBottomBar bottom = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
            var save = Pill(Strings.SermonFormatDesigner_Save, new Point(16, 12), new Size(160, 48), true, "SermonFormatDesigner_ButtonSaveFormat_ToolTip");
            save.Name = "ButtonSaveFormat";
            save.Click += (_, _) => SaveFormat();
            // Help is styled as a danger pill, with white text overriding the light foreground
            // that Pill set.
            var help = Pill(Strings.Get("SermonFormatDesigner_ButtonHelp_Text"), new Point(728, 12), new Size(120, 48), false, "SermonFormatDesigner_ButtonHelp_ToolTip");
            help.Name = "ButtonHelp";
            help.IsDanger = true;
            help.IsLight = false;
            help.ForeColor = Color.White;
            help.Click += (_, _) => PrineZo.HelpForms.FormGeneralHelp.Show(this, Text, Strings.Get("SermonFormatDesigner_Help"), "Sermon Notes", null, null);
            var close = Pill(Strings.SermonFormatDesigner_Close, new Point(860, 12), new Size(160, 48), false, "SermonFormatDesigner_ButtonClose_ToolTip");
            close.Name = "ButtonClose";
            close.Click += (_, _) => Close();
            bottom.Controls.Add(save);
            bottom.Controls.Add(help);
            bottom.Controls.Add(close);

            Controls.Add(header);
            Controls.Add(bottom);
            Controls.Add(_formats);
            Controls.Add(add);
            Controls.Add(copy);
            Controls.Add(remove);
            Controls.Add(nameLabel);
            Controls.Add(_name);
            Controls.Add(sectionsLabel);
            Controls.Add(_sections);
            Controls.Add(addSection);
            Controls.Add(removeSection);
            Controls.Add(up);
            Controls.Add(down);
            Controls.Add(labelLabel);
            Controls.Add(_label);
            Controls.Add(typeLabel);
            Controls.Add(_type);
            Controls.Add(layoutLabel);
            Controls.Add(_layout);
            Controls.Add(_repeatable);
            Controls.Add(previewLabel);
            Controls.Add(_preview);
            Controls.Add(sampleLabel);
            Controls.Add(_slide);
            Controls.Add(_status);
            // Fills the lists while _filling is still true. Clearing it afterwards lets the
            // selection of the first format raise ShowSelected normally.
            Reload();
            _filling = false;
            if (_formats.Items.Count > 0) _formats.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds both the definition list and the visible names from scratch, so callers must
        /// reselect afterwards because the list selection is lost. Custom formats show with a
        /// trailing " *" to set them apart from built-ins.
        /// </summary>
        void Reload()
        {
            _items.Clear();
            _items.AddRange(SermonFormatLibrary.BuiltIns());
            _items.AddRange(_catalog.List());
            _formats.Items.Clear();
            foreach (var format in _items) _formats.Items.Add(format.BuiltIn ? format.Name : format.Name + " *");
        }

        /// <summary>
        /// Rebuilds the editor for the selected format. Section entries are added while _filling is
        /// true, so the clear does not run ShowSection on stale data. The guard is cleared before
        /// the first section is selected, so that selection runs ShowSection through its event.
        /// </summary>
        void ShowSelected()
        {
            _filling = true;
            var format = Current();
            _name.Text = format?.Name ?? string.Empty;
            _name.Enabled = format != null && !format.BuiltIn;
            _sections.Items.Clear();
            if (format != null)
                foreach (var section in format.Sections) _sections.Items.Add(section.Label);
            _status.Text = format != null && format.BuiltIn ? Strings.SermonFormatDesigner_BuiltIn : string.Empty;
            _filling = false;
            _sections.SelectedIndex = _sections.Items.Count > 0 ? 0 : -1;
            // With no sections the index is already -1 and no event fires, so ShowSection is
            // called directly to clear and disable the section editors.
            if (_sections.Items.Count == 0) ShowSection();
            RefreshPreview();
        }

        /// <summary>
        /// Loads the selected section into the editors under the guard, so the writes below do not
        /// echo back through ApplySection. Editors are enabled only for a section of a custom
        /// format. With no section, they show FreeText, Body and unchecked.
        /// </summary>
        void ShowSection()
        {
            _filling = true;
            var section = CurrentSection();
            bool editable = Current() != null && !Current().BuiltIn && section != null;
            _label.Enabled = editable;
            _type.Enabled = editable;
            _layout.Enabled = editable;
            _repeatable.Enabled = editable;
            _label.Text = section?.Label ?? string.Empty;
            SelectType(section?.Type ?? SermonSectionType.FreeText);
            SelectLayout(section?.Layout ?? SermonSlideLayout.Body);
            _repeatable.Checked = section?.Repeatable ?? false;
            _filling = false;
        }

        /// <summary>
        /// Copies the editor values into the selected section. It returns early during programmatic
        /// fills, for built-ins, or when no section is selected. Type, layout and the repeat flag
        /// are copied on every call, whichever control raised it.
        /// </summary>
        void ApplySection(bool label)
        {
            if (_filling) return;
            var format = Current();
            var section = CurrentSection();
            if (format == null || format.BuiltIn || section == null) return;
            if (label)
            {
                section.Label = _label.Text.Trim();
                int selected = _sections.SelectedIndex;
                _filling = true;
                // A blank label is shown by its key, so the list entry is never empty; for example
                // a label cleared to spaces on key "section-2" shows "section-2". The guard
                // ignores any selection event raised when the entry is replaced.
                _sections.Items[selected] = section.Label.Length == 0 ? section.Key : section.Label;
                _filling = false;
            }
            if (_type.SelectedItem is TypeChoice type) section.Type = type.Type;
            if (_layout.SelectedItem is LayoutChoice layout) section.Layout = layout.Layout;
            section.Repeatable = _repeatable.Checked;
            RefreshPreview();
        }

        /// <summary>
        /// The new section gets a key unique within its format: "section", then "section-2",
        /// "section-3" and so on. ShowSelected rebuilds the list, then the new last entry is
        /// selected so it can be edited at once.
        /// </summary>
        void AddSection()
        {
            var format = Current(); if (format == null || format.BuiltIn) return;
            format.Sections.Add(new SermonFormatSection
            {
                Key = UniqueKey(format, "section"),
                Type = SermonSectionType.FreeText,
                Label = Strings.SermonSectionType_FreeText,
                Layout = SermonSlideLayout.Body
            });
            ShowSelected();
            _sections.SelectedIndex = _sections.Items.Count - 1;
        }

        void RemoveSection()
        {
            var format = Current(); int i = _sections.SelectedIndex;
            // A format always keeps at least one section, so the remove does nothing when only one
            // is left. After removal the rebuilt list selects the first section.
            if (format == null || format.BuiltIn || i < 0 || format.Sections.Count < 2) return;
            format.Sections.RemoveAt(i);
            ShowSelected();
        }

        void MoveSection(int step)
        {
            // Swaps the selected section with its neighbour; step is -1 for up and 1 for down. At
            // the top, i=0 and step=-1 give j=-1, so nothing moves; the same holds past the last
            // row.
            var format = Current(); int i = _sections.SelectedIndex; int j = i + step;
            if (format == null || format.BuiltIn || i < 0 || j < 0 || j >= format.Sections.Count) return;
            var row = format.Sections[i]; format.Sections[i] = format.Sections[j]; format.Sections[j] = row;
            ShowSelected();
            // Set after ShowSelected, which had selected the first row, so the moved section stays
            // selected.
            _sections.SelectedIndex = j;
        }

        /// <summary>
        /// A new format is saved to the catalog straight away with a title, scripture and
        /// invitation section. Its key comes from the default name and is made unique against all
        /// loaded and built-in formats. If the save fails, a message is shown and the list is not
        /// rebuilt.
        /// </summary>
        void NewFormat()
        {
            if (!UserContext.CanUpdate("SermonNotes")) return;
            string name = Strings.SermonFormatDesigner_New;
            var format = new SermonFormatDefinition { Key = UniqueFormatKey(SermonFormatLibrary.KeyFromName(name)), Name = name, BuiltIn = false };
            format.Sections.Add(new SermonFormatSection { Key = "title", Type = SermonSectionType.Heading, Label = Strings.SermonSlideLayout_Title, Layout = SermonSlideLayout.Title });
            format.Sections.Add(new SermonFormatSection { Key = "scripture", Type = SermonSectionType.Scripture, Label = Strings.SermonSlideLayout_Scripture, Layout = SermonSlideLayout.Scripture });
            format.Sections.Add(new SermonFormatSection { Key = "invitation", Type = SermonSectionType.FreeText, Label = Strings.Gen_Sermon_Invitation, Layout = SermonSlideLayout.Closing });
            if (!_catalog.Save(format)) { Tell(Strings.SermonFormatDesigner_SaveFailed); return; }
            Reload(); SelectKey(format.Key); _status.Text = Strings.SermonFormatDesigner_Saved;
        }

        /// <summary>
        /// Built-ins can be duplicated too, which is how a user gets an editable copy of one. The
        /// copy is renamed with " 2", given a fresh unique key, marked custom and saved before it
        /// is selected.
        /// </summary>
        void Duplicate()
        {
            if (!UserContext.CanUpdate("SermonNotes")) return;
            var source = Current(); if (source == null) return;
            var copy = SermonFormatLibrary.Clone(source); if (copy == null) return;
            copy.BuiltIn = false;
            copy.Name = source.Name + " 2";
            copy.Key = UniqueFormatKey(SermonFormatLibrary.KeyFromName(copy.Name));
            if (!_catalog.Save(copy)) { Tell(Strings.SermonFormatDesigner_SaveFailed); return; }
            Reload(); SelectKey(copy.Key);
        }

        void RemoveFormat()
        {
            if (!UserContext.CanUpdate("SermonNotes")) return;
            var format = Current(); if (format == null || format.BuiltIn) return;
            var choice = PrineZoMain.Instance.PromptForResponse(
                "Sermon",
                DeleteConfirmText.Format(Strings.SermonFormatDesigner_RemoveAsk, format.Name),
                Strings.Common_Yes, false, "", Strings.Common_No, true, "", false);
            // The answer is checked against both the localized Yes and the literal "Yes", so
            // either reply confirms removal.
            if (choice != Strings.Common_Yes && choice != "Yes") return;
            _catalog.Remove(format.Key); Reload();
            if (_formats.Items.Count > 0) _formats.SelectedIndex = 0;
        }

        /// <summary>
        /// Stores the selected custom format as edited so far; an empty name (blank after trimming
        /// in the name handler) is refused with a message. After saving, the lists are rebuilt and
        /// the same format is found again by key, since list positions may change.
        /// </summary>
        void SaveFormat()
        {
            if (!UserContext.CanUpdate("SermonNotes")) return;
            var format = Current(); if (format == null || format.BuiltIn) return;
            if (format.Name.Length == 0) { Tell(Strings.SermonFormatDesigner_NeedName); return; }
            if (!_catalog.Save(format)) { Tell(Strings.SermonFormatDesigner_SaveFailed); return; }
            _status.Text = Strings.SermonFormatDesigner_Saved; Reload(); SelectKey(format.Key);
        }

        /// <summary>
        /// FormLines is passed the current format, which may be null when nothing is selected.
        /// Invalidating the panel repaints the sample slide through PaintSlide.
        /// </summary>
        void RefreshPreview()
        {
            _preview.Items.Clear();
            foreach (var line in SermonFormatDeck.FormLines(Current())) _preview.Items.Add(line);
            _slide.Invalidate();
        }

        void PaintSlide(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(RockTheme.Header);
            var sample = SermonFormatDeck.Sample(Current());
            // Shows the second sample slide when there is more than one, otherwise the first, and
            // falls back to an empty plan when the sample is empty.
            var slide = sample.Count > 1 ? sample[1] : sample.FirstOrDefault() ?? new SermonSlidePlan();
            using Font heading = new Font("Segoe UI Semibold", 16F);
            using Font body = new Font("Segoe UI", 12F);
            e.Graphics.DrawString(slide.Heading, heading, Brushes.White, new RectangleF(16, 24, 328, 70));
            // Draws Extra when the slide has no body text, so slides whose content is in Extra
            // still show something.
            e.Graphics.DrawString(slide.Body.Length > 0 ? slide.Body : slide.Extra, body, Brushes.White, new RectangleF(16, 100, 328, 80));
        }

        /// <summary>
        /// Replaces only the name of the selected entry in place under the guard, so the selection
        /// handler does not reload the editor while the user is typing. It writes the plain name,
        /// without the " *" that Reload adds.
        /// </summary>
        void RefreshFormatName()
        {
            int i = _formats.SelectedIndex; var format = Current();
            if (i < 0 || format == null) return;
            _filling = true;
            _formats.Items[i] = format.Name;
            _filling = false;
        }

        /// <summary>
        /// Depends on _formats and _items sharing order. It returns null for no selection or an
        /// index outside _items.
        /// </summary>
        SermonFormatDefinition Current()
        {
            int index = _formats.SelectedIndex;
            return index < 0 || index >= _items.Count ? null : _items[index];
        }

        /// <summary>
        /// Returns null when no format or no section is selected, or the section index is out of
        /// range.
        /// </summary>
        SermonFormatSection CurrentSection()
        {
            var format = Current(); int index = _sections.SelectedIndex;
            return format == null || index < 0 || index >= format.Sections.Count ? null : format.Sections[index];
        }

        /// <summary>
        /// Key match ignores case. An unknown key leaves the selection as it is.
        /// </summary>
        void SelectKey(string key)
        {
            for (int i = 0; i < _items.Count; i++)
                if (_items[i].Key.Equals(key, StringComparison.OrdinalIgnoreCase)) { _formats.SelectedIndex = i; return; }
        }

        /// <summary>
        /// Leaves the combo unchanged if no item wraps the given type.
        /// </summary>
        void SelectType(SermonSectionType type)
        {
            for (int i = 0; i < _type.Items.Count; i++)
                if (_type.Items[i] is TypeChoice choice && choice.Type == type) { _type.SelectedIndex = i; return; }
        }

        void SelectLayout(SermonSlideLayout layout)
        {
            for (int i = 0; i < _layout.Items.Count; i++)
                if (_layout.Items[i] is LayoutChoice choice && choice.Layout == layout) { _layout.SelectedIndex = i; return; }
        }

        /// <summary>
        /// Appends "-2", "-3" and so on until the key matches no loaded format, ignoring case, and
        /// no built-in; for example "sunday" becomes "sunday-2" when "sunday" is taken, and
        /// "sunday-3" when both are.
        /// </summary>
        string UniqueFormatKey(string key)
        {
            string candidate = key; int number = 2;
            while (_items.Any(format => format.Key.Equals(candidate, StringComparison.OrdinalIgnoreCase)) || SermonFormatLibrary.BuiltIn(candidate) != null)
            { candidate = key + "-" + number; number++; }
            return candidate;
        }

        /// <summary>
        /// Same numbering as UniqueFormatKey, but only within one format's own sections.
        /// </summary>
        static string UniqueKey(SermonFormatDefinition format, string key)
        {
            string candidate = key; int number = 2;
            while (format.Sections.Any(section => section.Key.Equals(candidate, StringComparison.OrdinalIgnoreCase)))
            { candidate = key + "-" + number; number++; }
            return candidate;
        }

        /// <summary>
        /// Shows the message with a single OK button; the reply is ignored.
        /// </summary>
        static void Tell(string message)
        {
            PrineZoMain.Instance.PromptForResponse(
                "Sermon", message, Strings.Common_OK, false, "", "", true, "", false);
        }

        static Label Caption(string text, int x, int y)
        {
            return new Label { Text = text, Location = new Point(x, y), Size = new Size(360, 24) };
        }

        /// <summary>
        /// Primary pills get white text on the primary style, while the others use the light style
        /// with header-coloured text. Each pill also registers its tooltip key.
        /// </summary>
        static RockPillButton Pill(string text, Point location, Size size, bool primary, string toolTipKey)
        {
            var button = new RockPillButton
            {
                Text = text, Location = location, Size = size, CenterText = true,
                IsPrimary = primary, IsLight = !primary,
                ForeColor = primary ? Color.White : RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 11F)
            };
            LorleVelToolTips.Set(button, toolTipKey, false);
            return button;
        }

        /// <summary>
        /// Pairs a section type with its display name for the type combo box.
        /// </summary>
        sealed class TypeChoice
        {
            public TypeChoice(SermonSectionType type) { Type = type; }
            public SermonSectionType Type { get; }
            public override string ToString() { return SermonFormatLibrary.TypeName(Type); }
        }

        /// <summary>
        /// Pairs a slide layout with its display name for the layout combo box.
        /// </summary>
        sealed class LayoutChoice
        {
            public LayoutChoice(SermonSlideLayout layout) { Layout = layout; }
            public SermonSlideLayout Layout { get; }
            public override string ToString() { return SermonFormatLibrary.LayoutName(Layout); }
        }
    }
}
