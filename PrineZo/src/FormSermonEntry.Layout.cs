/*
 * Sizes and places every body control below Scripture, and manages the row lists, picture
 * browsing, button handlers and help text. ArrangeSections builds a set of metrics from the
 * already sized title and scripture controls, places the one visible format section through a
 * SermonEntrySectionLayout plan, then stacks the invitation and status line below it. The row
 * lists mirror the points list: AddRow wires each editor's events, renumbers, marks dirty and
 * relays out, while RemoveRow stops dictation before the editor goes. Any row added, removed or
 * resized ends in another ArrangeSections call, so the body stays stacked without gaps or
 * overlaps.
 */
using PrineZo.HelpForms;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormSermonEntry
    {
        /// <summary>Lays the form out from the measured font, dropdown, text edit, mic button and caption block.</summary>
        private void ArrangeSections()
        {
            // Every width below derives from the title box, so layout is skipped once the form is
            // disposed or while that box is narrower than 80 pixels.
            if (IsDisposed || TextBoxTitle.Width < 80) return;
            PanelBody.SuspendLayout();
            try
            {
                int left = TextBoxTitle.Left;
                // The gap scales with the caption height. Example: a 24-pixel LabelTitle gives Gap
                // 12 and FieldGap max(4, 12 / 3) = 4; at double scaling a 48-pixel label gives 24
                // and 8. The Math.Max floors keep each metric usable if a control reports a very
                // small height.
                int gap = Math.Max(8, LabelTitle.Height / 2);
                SermonEntrySectionLayout.Metrics metrics = new SermonEntrySectionLayout.Metrics
                {
                    ContentWidth = TextBoxTitle.Width,
                    LabelHeight = Math.Max(LabelTitle.Height, 18),
                    LineHeight = Math.Max(TextBoxTitle.Height, 24),
                    MultilineHeight = Math.Max(TextBoxScripture.Height, 48),
                    ButtonHeight = Math.Max(ButtonMicScripture.Height, 28),
                    Gap = gap,
                    FieldGap = Math.Max(4, gap / 3)
                };
                // The lower sections start one gap below Scripture. The checks run in order and
                // only the first visible section is placed; when none is visible the invitation
                // follows Scripture directly.
                int scriptureBottom = TextBoxScripture.Bottom + metrics.Gap;
                int lowerBottom = scriptureBottom;
                if (LabelPoints.Visible) lowerBottom = PlacePoints(scriptureBottom, left, metrics);
                else if (PanelExpository.Visible) lowerBottom = PlaceExpository(scriptureBottom, left, metrics);
                else if (PanelNarrative.Visible) lowerBottom = PlaceNarrative(scriptureBottom, left, metrics);
                else if (PanelTopical.Visible) lowerBottom = PlaceTopical(scriptureBottom, left, metrics);
                else if (PanelSeries.Visible) lowerBottom = PlaceSeries(scriptureBottom, left, metrics);
                else if (PanelDevotional.Visible) lowerBottom = PlaceDevotional(scriptureBottom, left, metrics);
                else if (_customPanel.Visible) lowerBottom = PlaceCustom(scriptureBottom, left, metrics.ContentWidth);

                // The invitation block is placed for every format, one gap below whatever section
                // ended lowest, and the status line follows it.
                SermonEntrySectionLayout.Block invitation = SermonEntrySectionLayout.LabeledField(
                    lowerBottom + metrics.Gap,
                    metrics,
                    Measure(LabelInvitation),
                    ButtonMicScripture.Width,
                    true);
                Apply(LabelInvitation, invitation.Label, left);
                Apply(TextBoxInvitation, invitation.Field, left);
                Apply(ButtonMicInvitation, invitation.Button, left);
                PlaceStatus(invitation.Bottom + metrics.Gap, left, metrics);
            }
            finally { PanelBody.ResumeLayout(true); }
        }

        /// <summary>
        /// The points controls sit directly on PanelBody, so each box from the plan is offset by
        /// left and top; the format panels below instead use offset 0, 0 for their children and
        /// then set the panel itself at left, top.
        /// </summary>
        private int PlacePoints(int top, int left, SermonEntrySectionLayout.Metrics metrics)
        {
            int listHeight = FitList(FlowPoints, metrics);
            SermonEntrySectionLayout.FormatPlan pointsPlan = SermonEntrySectionLayout.Points(metrics,
                Measure(LabelPoints),
                MeasureButton(ButtonAddPoint),
                listHeight,
                Measure(LabelConclusion),
                ButtonMicScripture.Width);
            // Block indexes follow the order of the pieces passed to
            // SermonEntrySectionLayout.Points: heading with add button, then the list, then the
            // conclusion field with its mic.
            Apply(LabelPoints, pointsPlan.Blocks[0].Label, left, top);
            Apply(ButtonAddPoint, pointsPlan.Blocks[0].Button, left, top);
            PlaceHost(PanelPoints, FlowPoints, pointsPlan.Blocks[1].List, left, top);
            Apply(LabelConclusion, pointsPlan.Blocks[2].Label, left, top);
            Apply(TextBoxConclusion, pointsPlan.Blocks[2].Field, left, top);
            Apply(ButtonMicConclusion, pointsPlan.Blocks[2].Button, left, top);
            return top + pointsPlan.Height;
        }

        private int PlaceExpository(int top, int left, SermonEntrySectionLayout.Metrics metrics)
        {
            int listHeight = FitList(FlowPassages, metrics);
            SermonEntrySectionLayout.FormatPlan plan = SermonEntrySectionLayout.Expository(metrics,
                Measure(LabelPassages), MeasureButton(ButtonAddPassage), listHeight);
            // Children are placed in the panel's own coordinates; the panel then receives the
            // content width and the plan's height, and its Bottom becomes the top for the
            // invitation.
            Apply(LabelPassages, plan.Blocks[0].Label, 0, 0);
            Apply(ButtonAddPassage, plan.Blocks[0].Button, 0, 0);
            PlaceHost(null, FlowPassages, plan.Blocks[1].List, 0, 0);
            PanelExpository.SetBounds(left, top, metrics.ContentWidth, plan.Height);
            return PanelExpository.Bottom;
        }

        private int PlaceNarrative(int top, int left, SermonEntrySectionLayout.Metrics metrics)
        {
            int listHeight = FitList(FlowScenes, metrics);
            SermonEntrySectionLayout.FormatPlan plan = SermonEntrySectionLayout.Narrative(metrics,
                Measure(LabelScenes), MeasureButton(ButtonAddScene), listHeight,
                Measure(LabelLesson), ButtonMicScripture.Width);
            Apply(LabelScenes, plan.Blocks[0].Label, 0, 0);
            Apply(ButtonAddScene, plan.Blocks[0].Button, 0, 0);
            PlaceHost(null, FlowScenes, plan.Blocks[1].List, 0, 0);
            Apply(LabelLesson, plan.Blocks[2].Label, 0, 0);
            Apply(TextBoxLesson, plan.Blocks[2].Field, 0, 0);
            Apply(ButtonMicLesson, plan.Blocks[2].Button, 0, 0);
            PanelNarrative.SetBounds(left, top, metrics.ContentWidth, plan.Height);
            return PanelNarrative.Bottom;
        }

        private int PlaceTopical(int top, int left, SermonEntrySectionLayout.Metrics metrics)
        {
            int listHeight = FitList(FlowTopical, metrics);
            SermonEntrySectionLayout.FormatPlan plan = SermonEntrySectionLayout.Topical(metrics,
                Measure(LabelTheme), Measure(LabelTopicalPassages),
                MeasureButton(ButtonAddTopicalPassage), listHeight,
                Measure(LabelSummary), ButtonMicScripture.Width);
            Apply(LabelTheme, plan.Blocks[0].Label, 0, 0);
            Apply(TextBoxTheme, plan.Blocks[0].Field, 0, 0);
            Apply(ButtonMicTheme, plan.Blocks[0].Button, 0, 0);
            Apply(LabelTopicalPassages, plan.Blocks[1].Label, 0, 0);
            Apply(ButtonAddTopicalPassage, plan.Blocks[1].Button, 0, 0);
            PlaceHost(null, FlowTopical, plan.Blocks[2].List, 0, 0);
            Apply(LabelSummary, plan.Blocks[3].Label, 0, 0);
            Apply(TextBoxSummary, plan.Blocks[3].Field, 0, 0);
            Apply(ButtonMicSummary, plan.Blocks[3].Button, 0, 0);
            PanelTopical.SetBounds(left, top, metrics.ContentWidth, plan.Height);
            return PanelTopical.Bottom;
        }

        private int PlaceSeries(int top, int left, SermonEntrySectionLayout.Metrics metrics)
        {
            // Both browse buttons are measured and the wider one used for both, so the two path
            // rows line up.
            int buttonWidth = Math.Max(MeasureButton(ButtonBrowseLook), MeasureButton(ButtonBrowseGraphic));
            SermonEntrySectionLayout.FormatPlan plan = SermonEntrySectionLayout.Series(metrics,
                Measure(LabelSeries), Measure(LabelSeriesLook),
                Measure(LabelTitleGraphic), buttonWidth,
                Measure(LabelRecap), Measure(LabelThisMessage), ButtonMicScripture.Width);
            Apply(LabelSeries, plan.Blocks[0].Label, 0, 0);
            Apply(ComboBoxSeries, plan.Blocks[0].Field, 0, 0);
            Apply(LabelSeriesLook, plan.Blocks[1].Label, 0, 0);
            Apply(TextBoxSeriesLook, plan.Blocks[1].Field, 0, 0);
            Apply(ButtonBrowseLook, plan.Blocks[1].Button, 0, 0);
            Apply(LabelTitleGraphic, plan.Blocks[2].Label, 0, 0);
            Apply(TextBoxTitleGraphic, plan.Blocks[2].Field, 0, 0);
            Apply(ButtonBrowseGraphic, plan.Blocks[2].Button, 0, 0);
            Apply(LabelRecap, plan.Blocks[3].Label, 0, 0);
            Apply(TextBoxRecap, plan.Blocks[3].Field, 0, 0);
            Apply(ButtonMicRecap, plan.Blocks[3].Button, 0, 0);
            Apply(LabelThisMessage, plan.Blocks[4].Label, 0, 0);
            Apply(TextBoxThisMessage, plan.Blocks[4].Field, 0, 0);
            Apply(ButtonMicThisMessage, plan.Blocks[4].Button, 0, 0);
            PanelSeries.SetBounds(left, top, metrics.ContentWidth, plan.Height);
            return PanelSeries.Bottom;
        }

        private int PlaceDevotional(int top, int left, SermonEntrySectionLayout.Metrics metrics)
        {
            int listHeight = FitList(FlowSlides, metrics);
            SermonEntrySectionLayout.FormatPlan plan = SermonEntrySectionLayout.Devotional(metrics,
                Measure(LabelSlides), MeasureButton(ButtonAddSlide), listHeight);
            Apply(LabelSlides, plan.Blocks[0].Label, 0, 0);
            Apply(ButtonAddSlide, plan.Blocks[0].Button, 0, 0);
            PlaceHost(null, FlowSlides, plan.Blocks[1].List, 0, 0);
            PanelDevotional.SetBounds(left, top, metrics.ContentWidth, plan.Height);
            return PanelDevotional.Bottom;
        }

        private int PlaceCustom(int top, int left, int width)
        {
            _customFields.FitWidth(width);
            // The custom panel is never shorter than 40 pixels, even with no fields to show.
            int height = Math.Max(40, _customFields.ContentHeight);
            _customPanel.SetBounds(left, top, width, height);
            return _customPanel.Bottom;
        }

        /// <summary>
        /// Adds up the heights of a list's children after fitting each to the content width; row
        /// editors are also given the title font and the measured metrics so their inner fields
        /// size to match. The total is the list height handed to the layout plan.
        /// </summary>
        private int FitList(FlowLayoutPanel flow, SermonEntrySectionLayout.Metrics metrics)
        {
            int height = 0;
            foreach (Control child in flow.Controls)
            {
                // Margins are zeroed so the sum of heights equals the height the flow panel needs,
                // with nothing lost between rows.
                child.Margin = new Padding(0);
                if (child is SermonFormatRowEditor row)
                {
                    row.Font = TextBoxTitle.Font;
                    row.Fit(metrics.ContentWidth, ButtonMicScripture.Width,
                        metrics.LabelHeight, metrics.LineHeight, metrics.MultilineHeight,
                        metrics.ButtonHeight, metrics.FieldGap);
                }
                else child.Width = metrics.ContentWidth;
                height += child.Height;
            }
            return height;
        }

        private static void PlaceHost(Panel host, FlowLayoutPanel flow,
            SermonEntrySectionLayout.Box box, int originX, int originY)
        {
            PrepareFlow(flow);
            int height = Math.Max(box.Height, 0);
            // Without a host the flow is placed directly; with a host, as for the points list, the
            // host takes the box and the flow fills it from 0, 0. A negative planned height is
            // treated as zero.
            if (host == null)
            {
                flow.SetBounds(originX + box.X, originY + box.Y, box.Width, height);
                return;
            }
            // Turning off AutoScroll makes the points list grow to its full height, with PanelBody
            // scrolling instead of the inner panel.
            host.AutoScroll = false;
            host.SetBounds(originX + box.X, originY + box.Y, box.Width, height);
            flow.SetBounds(0, 0, box.Width, height);
        }

        private static void PrepareFlow(FlowLayoutPanel flow)
        {
            flow.AutoScroll = false;
            flow.AutoSize = false;
            flow.WrapContents = false;
            flow.FlowDirection = FlowDirection.TopDown;
            flow.Margin = new Padding(0);
            flow.Padding = new Padding(0);
        }

        /// <summary>
        /// Puts the status text and the website link on one line when room allows. Example: left
        /// 16, ContentWidth 1008, link text measuring 155 gives linkWidth 159, linkLeft 16 + 1008 -
        /// 159 = 865 and statusWidth 865 - 16 - 12 = 837, so both share the line.
        /// </summary>
        private void PlaceStatus(int top, int left, SermonEntrySectionLayout.Metrics metrics)
        {
            int linkWidth = Measure(LinkOpenWebsite) + 4;
            int linkLeft = left + metrics.ContentWidth - linkWidth;
            int statusWidth = linkLeft - left - metrics.Gap;
            // Below 160 pixels of status text the label takes the full width and the link moves to
            // the next line, right-aligned but never left of the content edge.
            if (statusWidth < 160)
            {
                LabelStatus.SetBounds(left, top, metrics.ContentWidth, metrics.LabelHeight);
                LinkOpenWebsite.AutoSize = true;
                LinkOpenWebsite.Location = new Point(Math.Max(left, linkLeft), top + metrics.LabelHeight + metrics.FieldGap);
                return;
            }
            LabelStatus.SetBounds(left, top, statusWidth, metrics.LabelHeight);
            LinkOpenWebsite.AutoSize = true;
            LinkOpenWebsite.Location = new Point(linkLeft, top);
        }

        private static void Apply(Control control, SermonEntrySectionLayout.Box box, int originX = 0, int originY = 0)
        {
            // An empty box means the plan leaves that piece out, so the control keeps its current
            // bounds.
            if (box.IsEmpty) return;
            control.SetBounds(originX + box.X, originY + box.Y, box.Width, box.Height);
            if (control is Label label)
            {
                // AutoSize is turned off so a label keeps the box the plan gave it instead of
                // resizing to its text.
                label.AutoSize = false;
                label.BackColor = Color.Transparent;
                label.AutoEllipsis = false;
            }
            // Brought to the front so a placed control is not hidden behind a neighbour that
            // overlaps it.
            control.BringToFront();
        }

        private static int Measure(Control control)
        {
            // Empty text still gets an 8-pixel width. Otherwise the single-line text width is used
            // plus 16 for padding; a caption measuring 50 pixels gives 66.
            if (string.IsNullOrEmpty(control.Text)) return 8;
            return TextRenderer.MeasureText(control.Text, control.Font,
                new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.NoPadding | TextFormatFlags.SingleLine).Width + 16;
        }

        /// <summary>
        /// A button is at least as wide as the Scripture mic button. Example: with the mic at 120,
        /// text measuring 100 gives Measure 116, plus 32 is 148, so 148 is used.
        /// </summary>
        private int MeasureButton(Control control) { return Math.Max(ButtonMicScripture.Width, Measure(control) + 32); }

        /// <summary>
        /// Gives each list at least one row and the devotional at least three slides, so every
        /// format has something to type into. The slide loop ends because AddSlide refuses more
        /// than five.
        /// </summary>
        private void EnsureMinimumRows()
        {
            if (!PointEditors().Any()) AddPoint(null);
            if (!RowEditors(FlowPassages).Any()) AddPassage(null);
            if (!RowEditors(FlowScenes).Any()) AddScene(null);
            if (!RowEditors(FlowTopical).Any()) AddTopical(null);
            while (RowEditors(FlowSlides).Count() < 3) AddSlide(null);
        }

        /// <summary>
        /// The saved name is added when the catalog lacks it so the combo can still show it;
        /// selected is read for Length, so callers pass string.Empty rather than null.
        /// </summary>
        private void LoadSeriesNames(string selected)
        {
            ComboBoxSeries.Items.Clear();
            foreach (SermonSeriesRecord record in _series.List())
                ComboBoxSeries.Items.Add(record.Name);
            if (selected.Length > 0 && !ComboBoxSeries.Items.Contains(selected))
                ComboBoxSeries.Items.Add(selected);
            ComboBoxSeries.Text = selected;
        }

        /// <summary>Picking a saved series fills in its look and title graphic, which is the
        /// whole point of keeping them: the next Sunday's series needs none of it retyped.</summary>
        private void ApplyChosenSeries()
        {
            // Runs when a series is picked from the list. A typed name not found in the catalog
            // only marks the form dirty and leaves the look and graphic fields as they are.
            if (_filling) return;
            SermonSeriesRecord record = _series.Find(ComboBoxSeries.Text);
            if (record == null) { MarkDirty(); return; }
            TextBoxSeriesLook.Text = record.Look;
            TextBoxTitleGraphic.Text = record.TitleGraphic;
            MarkDirty();
        }

        private void AddPassage(SermonPassage passage)
        {
            SermonFormatRowEditor row = AddRow(FlowPassages, SermonFormatRowKind.Passage);
            if (passage != null)
                row.LoadRow(passage.Reference, passage.Explanation, passage.CrossReference, 0, string.Empty);
        }

        private void AddScene(SermonScene scene)
        {
            SermonFormatRowEditor row = AddRow(FlowScenes, SermonFormatRowKind.Scene);
            // Each scene row opens the picture chooser for that row, passing the button that
            // asked.
            row.PictureRequested += button => ChooseScenePicture(row, button);
            if (scene != null)
                row.LoadRow(scene.Text, string.Empty, string.Empty, scene.MediaId, scene.PictureTitle);
        }

        private void AddTopical(SermonTopicalPassage passage)
        {
            SermonFormatRowEditor row = AddRow(FlowTopical, SermonFormatRowKind.Topical);
            if (passage != null)
                row.LoadRow(passage.Reference, passage.Note, string.Empty, 0, string.Empty);
        }

        private void AddSlide(SermonDevotionalSlide slide)
        {
            // A sixth slide is ignored without a message.
            if (RowEditors(FlowSlides).Count() >= 5) return;
            SermonFormatRowEditor row = AddRow(FlowSlides, SermonFormatRowKind.Slide);
            // The new row starts without Remove; RefreshSlideRemove then sets Remove on all slide
            // rows together from the new count.
            row.AllowRemove = false;
            if (slide != null) row.LoadRow(slide.Text, string.Empty, string.Empty, 0, string.Empty);
            RefreshSlideRemove();
        }

        private SermonFormatRowEditor AddRow(FlowLayoutPanel flow, SermonFormatRowKind kind)
        {
            // All row lists get the same wiring as point editors. Rows added during a load leave
            // the form clean, because MarkDirty does nothing while _filling is set.
            SermonFormatRowEditor editor = new SermonFormatRowEditor(kind) { Width = 960 };
            editor.Changed += MarkDirty;
            editor.RemoveRequested += () => RemoveRow(flow, editor);
            editor.DictateRequested += (button, box) => Dictate(button, box);
            flow.Controls.Add(editor);
            RenumberRows(flow);
            MarkDirty();
            ArrangeSections();
            return editor;
        }

        private void RemoveRow(FlowLayoutPanel flow, SermonFormatRowEditor editor)
        {
            // Slides never drop below three, even when a remove request arrives.
            if (flow == FlowSlides && RowEditors(FlowSlides).Count() <= 3) return;
            DictationService.Stop();
            if (_mic != null && !_mic.IsDisposed) MicGlyph.ShowReady(_mic);
            _mic = null;
            flow.Controls.Remove(editor);
            editor.Dispose();
            RenumberRows(flow);
            RefreshSlideRemove();
            MarkDirty();
            ArrangeSections();
        }

        private void RefreshSlideRemove()
        {
            // Example: with three slides no row can be removed and Add is on; with four both work;
            // with five Remove is on and Add is off.
            bool many = RowEditors(FlowSlides).Count() > 3;
            foreach (SermonFormatRowEditor row in RowEditors(FlowSlides)) row.AllowRemove = many;
            ButtonAddSlide.Enabled = RowEditors(FlowSlides).Count() < 5;
        }

        private void RenumberRows(FlowLayoutPanel flow)
        {
            int number = 1;
            foreach (SermonFormatRowEditor row in RowEditors(flow))
            {
                row.SetHeading(number);
                number++;
            }
        }

        private void ClearRows(FlowLayoutPanel flow)
        {
            // Copied with ToList before removing, as in ClearPoints.
            foreach (SermonFormatRowEditor row in RowEditors(flow).ToList())
            {
                flow.Controls.Remove(row);
                row.Dispose();
            }
        }

        private static IEnumerable<SermonFormatRowEditor> RowEditors(FlowLayoutPanel flow)
        {
            foreach (Control child in flow.Controls)
                if (child is SermonFormatRowEditor row) yield return row;
        }

        private async void ChooseScenePicture(SermonFormatRowEditor editor, Button button)
        {
            MediaItem picture = await MediaLibraryOpen.ChooseAsync(this, button);
            // A null result means nothing was chosen and the row keeps its picture. The picture
            // lives in row properties rather than a text box, so the form is marked dirty here
            // explicitly.
            if (picture == null) return;
            editor.MediaId = picture.Id;
            editor.PictureTitle = picture.Title;
            MarkDirty();
        }

        /// <summary>Fills a path field from the Media Library.</summary>
        private async Task BrowseImage(TextBox box, Button button)
        {
            MediaLibraryPictureChoice choice = await MediaLibraryPicture.ChooseAsync(this, button, false, true);
            if (choice == null) return;
            // Setting Text raises TextChanged, whose handler marks the form dirty.
            box.Text = choice.Path;
        }

        /// <summary>
        /// Add buttons pass null so each new row starts empty.
        /// </summary>
        private void ButtonAddPoint_Click(object sender, EventArgs e) { AddPoint(null); }

        private void ButtonAddPassage_Click(object sender, EventArgs e) { AddPassage(null); }

        private void ButtonAddScene_Click(object sender, EventArgs e) { AddScene(null); }

        private void ButtonAddTopicalPassage_Click(object sender, EventArgs e) { AddTopical(null); }

        private void ButtonAddSlide_Click(object sender, EventArgs e) { AddSlide(null); }

        private void ButtonMicLesson_Click(object sender, EventArgs e) { Dictate(ButtonMicLesson, TextBoxLesson); }

        private void ButtonMicTheme_Click(object sender, EventArgs e) { Dictate(ButtonMicTheme, TextBoxTheme); }

        private void ButtonMicSummary_Click(object sender, EventArgs e) { Dictate(ButtonMicSummary, TextBoxSummary); }

        private void ButtonMicRecap_Click(object sender, EventArgs e) { Dictate(ButtonMicRecap, TextBoxRecap); }

        private void ButtonMicThisMessage_Click(object sender, EventArgs e) { Dictate(ButtonMicThisMessage, TextBoxThisMessage); }

        private void ButtonMicInvitation_Click(object sender, EventArgs e) { Dictate(ButtonMicInvitation, TextBoxInvitation); }

        private async void ButtonBrowseLook_Click(object sender, EventArgs e) { await BrowseImage(TextBoxSeriesLook, sender as Button); }

        private async void ButtonBrowseGraphic_Click(object sender, EventArgs e) { await BrowseImage(TextBoxTitleGraphic, sender as Button); }

        private void ButtonMicScripture_Click(object sender, EventArgs e) { Dictate(ButtonMicScripture, TextBoxScripture); }

        private void ButtonMicConclusion_Click(object sender, EventArgs e) { Dictate(ButtonMicConclusion, TextBoxConclusion); }

        /// <summary>
        /// Saves under the picker's date, which matches _loadedDate once a date change has loaded.
        /// The result is not used; TrySave has already told the person what happened.
        /// </summary>
        private void ButtonSave_Click(object sender, EventArgs e) { TrySave(DateTimePickerServiceDate.Value.Date); }

        private void ButtonClose_Click(object sender, EventArgs e) { Close(); }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            FormGeneralHelp.Show(this, "Sermon Help", SermonFormHelpText(), "Sermon Notes", null, null);
        }

        private void LinkOpenWebsite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The address is worked out again on each click, so a setting changed while the form
            // is open takes effect.
            string url = WebsiteFormUrl();
            LinkOpenWebsite.Tag = url;
            if (!SermonWebsiteForm.IsHttp(url))
            {
                PrineZoMain.Instance.PromptForResponse("Sermon", Strings.SermonEntry_WebsiteMissing, "OK", false, "", "", true, "", false);
                return;
            }
            // UseShellExecute hands the address to the system so it opens in the default browser;
            // a launch failure is shown with the exception's message.
            try { System.Diagnostics.Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); }
            catch (Exception error) { PrineZoMain.Instance.PromptForResponse("Sermon", Strings.SermonEntry_WebsiteOpenFailed + " " + error.Message, "OK", false, "", "", true, "", false); }
        }

        private void FormSermonEntry_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only unsaved edits raise the question. "Don't save" clears _dirty and lets the form
            // close; Cancel or a failed save cancels the close and keeps the edits; a successful
            // save lets it close.
            if (!_dirty) return;
            string answer = AskSave("Save this sermon before closing?");
            if (answer == "Don't save") _dirty = false;
            else if (answer == "Cancel" || !TrySave(DateTimePickerServiceDate.Value.Date)) e.Cancel = true;
        }

        /// <summary>
        /// Text shown by the Help button. It repeats rules the code enforces, such as the required
        /// title and the 3 to 5 devotional slides checked in TrySave.
        /// </summary>
        private static string SermonFormHelpText()
        {
            return "Sermon\r\n\r\nFill Out Form on Sermon Notes opens this form. Format "
                + "is at the top. Title is required. Service Date starts on the coming Sunday, or on today "
                + "when today is Sunday.\r\n"
                + "Scripture is the opening passage. Speaker and Service Type can be left blank. Speaker starts as "
                + "Senior Pastor under App Settings, Ministry Information, when this date has no saved speaker. "
                + "You can change it.\r\n"
                + "Service Type is Morning Worship Service, Evening Revival, or Special Service.\r\n"
                + "Invitation is the optional closing. Leave it blank to leave that slide off. Every format "
                + "uses the title, the scripture, and that invitation.\r\n\r\n"
                + "Format is Points, Expository verse-by-verse, Narrative/story, Topical, Series, or Short devotional. "
                + "Points is the usual choice and covers a three-point sermon. Choosing a format shows the sections "
                + "for that format and hides the others.\r\n"
                + "Points uses major points, a verse, sub-points, and Conclusion. Expository uses a passage list. "
                + "Each passage has an explanation and a cross-reference. Narrative uses scenes. Each scene can take "
                + "a picture from the Media Library, and the lesson closes the story. Topical uses a theme, several "
                + "passages, and a summary. Series uses a series, last week's recap, and this message. The series "
                + "look and title graphic are used on the slides. Short devotional uses 3 to 5 slides.\r\n"
                + "A sermon saved before Format was added opens as Points.\r\n\r\n"
                + "Each point has its own text, a verse, and sub-points. Add Point and Add Sub-point add a row. "
                + "Remove takes that row away. Conclusion is the ending. A short ending is kept.\r\n"
                + "Mic types into Scripture, a point, a sub-point, Conclusion, or the sections for the chosen format. "
                + "Press Mic to start. Press Mic again to stop.\r\n\r\n"
                + "Save stores the sermon on this computer for that date. Generate Word And PowerPoint, Edit PowerPoint, "
                + "Display, Email, and Save Stream To Website use it the same way they use a sermon that arrived by email. "
                + "When a sermon was also emailed for that date, LorleVel™ asks which to use.\r\n"
                + "Changing Service Date opens a sermon already saved for that date. When you have typed changes, "
                + "LorleVel™ asks before it replaces them.\r\n\r\n"
                + "Open website form opens the sermon form in the browser when the address starts with http:// or https://. "
                + "Sermon Notes form page under App Settings, WordPress, Website form pages, is used when it is a web address. "
                + "An email address in that box is not used. When that box is blank or is not a web address, the link "
                + "uses Sermon notes page on Edit Church. When neither place has a web address, the link tells you where "
                + "to set it.\r\n\r\n"
                + "Close closes this form. Help is this explanation.";
        }
    }
}
