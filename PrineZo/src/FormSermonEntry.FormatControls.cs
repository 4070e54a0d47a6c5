/*
 * Runs the format dropdown and the list of point editors for the sermon form. Each item in
 * ComboBoxFormat wraps either a built-in SermonFormat or a saved format definition, and
 * ApplyFormat turns the current item into the set of visible sections before calling
 * ArrangeSections to reflow the body. Adding, removing or resizing a point editor renumbers the
 * headings, marks the sermon dirty and relays out. The date handler and RestoreDate share _filling
 * and _dirty with the load code, so changes made by code neither mark the form dirty nor re-enter
 * the date handler.
 */
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormSermonEntry
    {
        /// <summary>
        /// Item shown in the format dropdown; ToString gives the text the combo displays. A
        /// definition whose BuiltIn is true is not custom, so it reports Format as Points and
        /// behaves like the Points item.
        /// </summary>
        private sealed class FormatChoice
        {
            public FormatChoice(SermonFormat format) { Format = format; }
            public FormatChoice(SermonFormatDefinition definition)
            {
                Format = SermonFormat.Points;
                Definition = definition;
            }

            public SermonFormat Format { get; }
            public SermonFormatDefinition Definition { get; }
            public bool IsCustom => Definition != null && !Definition.BuiltIn;
            public string CustomKey => Definition?.Key ?? string.Empty;
            public override string ToString()
                => IsCustom ? Definition.Name : SermonFormatInfo.Display(Format);
        }

        private void AddPoint(SermonPoint point)
        {
            SermonPointEditor editor = new SermonPointEditor { Width = 980 };
            editor.Changed += MarkDirty;
            editor.RemoveRequested += () => RemovePoint(editor);
            editor.DictateRequested += (button, box) => Dictate(button, box);
            // A point grows with its sub-points, and the sections below it move down with it.
            int height = editor.Height;
            // The height captured above is compared on each SizeChanged, so width-only changes
            // cost no relayout; only a real change in height is stored and moves the sections
            // below.
            editor.SizeChanged += (_, _) => { if (editor.Height == height) return; height = editor.Height; ArrangeSections(); };
            if (point != null) editor.LoadPoint(point);
            FlowPoints.Controls.Add(editor);
            Renumber();
            MarkDirty();
            ArrangeSections();
        }

        private void RemovePoint(SermonPointEditor editor)
        {
            // Dictation is stopped first because the removed editor's boxes may be its target; the
            // mic that was recording is put back to the ready glyph.
            DictationService.Stop();
            if (_mic != null && !_mic.IsDisposed) MicGlyph.ShowReady(_mic);
            _mic = null;
            FlowPoints.Controls.Remove(editor);
            editor.Dispose();
            Renumber();
            MarkDirty();
            ArrangeSections();
        }

        private void ClearPoints()
        {
            // ToList copies the editors first, since removing from FlowPoints.Controls while
            // enumerating it would change the collection. There is no renumbering or dirty mark
            // here; LoadSermonForDate calls this just before it refills the list.
            foreach (SermonPointEditor editor in PointEditors().ToList())
            {
                FlowPoints.Controls.Remove(editor);
                editor.Dispose();
            }
        }

        private void Renumber()
        {
            int number = 1;
            foreach (SermonPointEditor editor in PointEditors())
            {
                editor.SetHeading(number);
                number++;
            }
        }

        private IEnumerable<SermonPointEditor> PointEditors()
        {
            foreach (Control child in FlowPoints.Controls)
                if (child is SermonPointEditor editor) yield return editor;
        }

        private void MarkDirty()
        {
            // Changes made while a sermon is being filled in from storage, or during construction,
            // are not user edits.
            if (!_filling) _dirty = true;
        }

        private string AskSave(string question)
        {
            // Returns the label of the button chosen, which callers compare against "Save", "Don't
            // save" and "Cancel".
            return PrineZoMain.Instance.PromptForResponse("Sermon", question, "Save", false, "", "Don't save", true, "Cancel", false);
        }

        private void DateTimePickerServiceDate_ValueChanged(object sender, EventArgs e)
        {
            if (_filling) return;
            DateTime chosen = DateTimePickerServiceDate.Value.Date;
            if (chosen == _loadedDate) return;
            // With unsaved edits, Cancel or a failed save puts the picker back on the loaded date;
            // "Don't save" falls through and the load drops the edits. The save goes under
            // _loadedDate, the date being left, not the one just picked.
            if (_dirty)
            {
                string answer = AskSave("Save the sermon for " + _loadedDate.ToString("MMMM d, yyyy")
                    + " before opening " + chosen.ToString("MMMM d, yyyy") + "?");
                if (answer == "Cancel") { RestoreDate(); return; }
                if (answer == "Save" && !TrySave(_loadedDate)) { RestoreDate(); return; }
            }
            LoadSermonForDate(chosen);
        }

        private void RestoreDate()
        {
            // Setting Value raises ValueChanged again; raising _filling makes the handler return
            // at once, and the old value is restored rather than cleared.
            bool previousFilling = _filling;
            _filling = true;
            DateTimePickerServiceDate.Value = _loadedDate;
            _filling = previousFilling;
        }
        #region Format sections
        private FormatChoice SelectedChoice() => ComboBoxFormat.SelectedItem as FormatChoice;

        private SermonFormat SelectedFormat()
        {
            FormatChoice choice = SelectedChoice();
            return choice == null || choice.IsCustom ? SermonFormat.Points : choice.Format;
        }

        private void SelectFormat(SermonFormat format)
        {
            for (int index = 0; index < ComboBoxFormat.Items.Count; index++)
                if (ComboBoxFormat.Items[index] is FormatChoice choice
                    && !choice.IsCustom && choice.Format == format)
                {
                    ComboBoxFormat.SelectedIndex = index;
                    return;
                }
        }

        private void SelectCustom(string key)
        {
            // Keys match ignoring case. With no match the current selection stays as it is.
            for (int index = 0; index < ComboBoxFormat.Items.Count; index++)
                if (ComboBoxFormat.Items[index] is FormatChoice choice && choice.IsCustom
                    && choice.CustomKey.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    ComboBoxFormat.SelectedIndex = index;
                    return;
                }
        }

        private void ApplyFormat()
        {
            FormatChoice choice = SelectedChoice();
            bool custom = choice != null && choice.IsCustom;
            SermonFormat format = custom ? (SermonFormat)(-1) : choice?.Format ?? SermonFormat.Points;
            _customPanel.Visible = custom;
            // Fields are rebuilt only when loaded answers are waiting or the chosen key differs
            // from the one on screen, so reselecting the format already shown keeps what was
            // typed.
            if (custom && choice != null && (_pendingCustom != null
                || (!choice.CustomKey.Equals(_shownCustom, StringComparison.OrdinalIgnoreCase))))
            {
                _shownCustom = choice.CustomKey;
                // The fields are rebuilt for this format. A pending load carries
                // the answers of a sermon being opened; otherwise a format the
                // person switches to in this form starts empty.
                _customFields.Load(choice.Definition, _pendingCustom);
                _pendingCustom = null;
            }
            // Clearing the shown key means that switching back to a custom format later rebuilds
            // its fields empty.
            if (!custom) _shownCustom = string.Empty;
            bool outline = format == SermonFormat.Points;
            LabelPoints.Visible = outline;
            ButtonAddPoint.Visible = outline;
            PanelPoints.Visible = outline;
            LabelConclusion.Visible = outline;
            TextBoxConclusion.Visible = outline;
            ButtonMicConclusion.Visible = outline;
            PanelExpository.Visible = format == SermonFormat.Expository;
            PanelNarrative.Visible = format == SermonFormat.Narrative;
            PanelTopical.Visible = format == SermonFormat.Topical;
            PanelSeries.Visible = format == SermonFormat.Series;
            PanelDevotional.Visible = format == SermonFormat.Devotional;
            ButtonAddSlide.Enabled = RowEditors(FlowSlides).Count() < 5;
            ArrangeSections();
        }
        #endregion

    }
}
