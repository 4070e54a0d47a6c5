/*
 * Edits one stored newsletter template and sends it to the people in the groups the user checks.
 * Data loads when the form is first shown, where LoadScreen fills the group list, upcoming events,
 * shareable prayer lines and the selected template. Every edit in the controls is copied into the
 * in-memory _template through WriteCurrentSection and StoreSection. The _loading flag stops those
 * handlers from firing while the code itself fills the controls. Unsaved work is found by
 * comparing a JSON fingerprint of subject and sections with _snapshot, which is taken after each
 * load, save or reset. Preview, test and bulk send all render from the same _template with
 * per-recipient merge fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Polls;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo;

// The church's monthly newsletter.
//
// A staff member edits the wording of a template, chooses the groups to send
// it to, and sends. Every person in those groups receives one email, built
// with their own merge fields.

/// <summary>The monthly newsletter editor.</summary>
public sealed class FormNewsletter : Form
{
    /// <summary>
    /// Layout size in 96-DPI units. PlaceBar also uses DesignWidth as the limit the bottom buttons
    /// must fit inside.
    /// </summary>
    public const int DesignWidth = 1240;
    public const int DesignHeight = 656;

    private readonly ComboBox _templates;
    private readonly TextBox _subject;
    private readonly CheckedListBox _groups;
    private readonly ListBox _sections;
    private readonly TextBox _heading;
    private readonly ComboBox _kinds;
    private readonly TextBox _body;
    private readonly Label _image;
    private readonly RockPillButton _help;
    private readonly RockPillButton _save;
    private readonly RockPillButton _reset;
    private readonly RockPillButton _preview;
    private readonly RockPillButton _test;
    private readonly RockPillButton _send;
    private readonly RockPillButton _close;
    /// <summary>
    /// Path of the template store file and folder for copied section images, both derived from the
    /// tenant's public data root in the constructor.
    /// </summary>
    private readonly string _filePath;
    private readonly string _imageFolder;

    /// <summary>
    /// The using block disposes the form once the modal dialog returns.
    /// </summary>
    public static DialogResult ShowForCurrentUser(IWin32Window owner)
    {
        using FormNewsletter form = new();
        return OwnedDialog.ShowDialogInFront(owner, form);
    }

    /// <summary>
    /// The working copy that every editor change is written into. It is replaced wholesale on
    /// template switch, save and reset.
    /// </summary>
    private NewsletterTemplate _template = new();
    /// <summary>
    /// Fingerprint of the last loaded or saved state. IsDirty compares against it.
    /// </summary>
    private string _snapshot = string.Empty;
    /// <summary>
    /// True while code is filling controls, so change handlers return early instead of writing
    /// half-filled values back into _template. It starts true so nothing is written before
    /// LoadScreen runs.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Index into _template.Sections of the section shown in the editor, or -1 when none is shown.
    /// StoreSection writes the editor fields back to this index.
    /// </summary>
    private int _sectionIndex = -1;
    /// <summary>
    /// Set once CloseScreen has already asked about unsaved changes, so OnFormClosing does not ask
    /// again.
    /// </summary>
    private bool _leaveConfirmed;
    /// <summary>
    /// True while a test or bulk send is running. OnFormClosing cancels any close while it is set.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Loaded once per LoadScreen and reused for every recipient's render, so all recipients see
    /// the same event and prayer lists.
    /// </summary>
    private List<NewsletterEventLine> _events = new();
    private List<string> _prayers = new();

    public FormNewsletter()
    {
        // Wire the polls core's people source before the form is shown.
        NewsletterPolls.Subscribers = NewsletterPollSource.Instance;
        // Tooltips are attached before controls exist. Each control then registers its own tooltip
        // key through LorleVelToolTips.Set.
        LorleVelToolTips.Attach(this);
        string root = ChurchTenantService.Instance.PublicDataRoot;
        _filePath = NewsletterStore.FilePath(root);
        _imageFolder = NewsletterImages.Folder(root);

        Text = Strings.Newsletter_Form_Text;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowIcon = false;
        // Coordinates below are written for 96 DPI, and Dpi auto-scaling rescales them on
        // higher-DPI screens.
        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        ClientSize = new Size(DesignWidth, DesignHeight);
        BackColor = RockTheme.Page;
        Font = new System.Drawing.Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point);

        RockHeaderBar header = new() { Dock = DockStyle.Top, Height = 56 };
        header.Controls.Add(HeaderLabel(Strings.Newsletter_Brand_Text, 20, 220, ContentAlignment.MiddleLeft));
        header.Controls.Add(HeaderLabel(Strings.Newsletter_PageTitle_Text, 250, 970, ContentAlignment.MiddleRight));

        RockBottomBar bar = new() { Dock = DockStyle.Bottom, Height = 64 };
        // The help pill is styled as a danger button by MakePill's help flag, and it is the only
        // one with an accessible name set here.
        _help = MakePill(Strings.Newsletter_ButtonHelp_Text, "Newsletter_ButtonHelp_ToolTip", help: true);
        _help.AccessibleName = Strings.Newsletter_ButtonHelp_AccessibleName;
        _help.Click += ButtonNewsletterHelp_Click;
        _save = MakePill(Strings.Newsletter_ButtonSave_Text, "Newsletter_ButtonSave_ToolTip");
        _save.Click += (_, _) => SaveWording();
        _reset = MakePill(Strings.Newsletter_ButtonReset_Text, "Newsletter_ButtonReset_ToolTip");
        _reset.Click += (_, _) => ResetWording();
        _preview = MakePill(Strings.Newsletter_ButtonPreview_Text, "Newsletter_ButtonPreview_ToolTip");
        _preview.Click += ButtonPreviewNewsletter_Click;
        _test = MakePill(Strings.Newsletter_ButtonTest_Text, "Newsletter_ButtonTest_ToolTip");
        // The returned task is not awaited here. SendTestAsync catches its own send exceptions and
        // shows the result itself.
        _test.Click += (_, _) => SendTestAsync();
        _send = MakePill(Strings.Newsletter_ButtonSend_Text, "Newsletter_ButtonSend_ToolTip", primary: true);
        // The handler is async so the UI thread stays responsive between individual sends.
        _send.Click += async (_, _) => await SendNewsletterAsync();
        _close = MakePill(Strings.Newsletter_ButtonClose_Text, "Newsletter_ButtonClose_ToolTip");
        _close.Click += (_, _) => CloseScreen();
        bar.Controls.AddRange(new Control[] { _help, _save, _reset, _preview, _test, _send, _close });

        Panel body = new() { Dock = DockStyle.Fill, BackColor = RockTheme.Page };

        // --- left: which template, subject, groups --------------------------
        RockCardPanel templateCard = Card(Strings.Newsletter_CardTemplate_Title, 12, 8, 340, 512);
        // DropDownList stops free typing, so SelectedIndex always matches a position in
        // NewsletterTemplateKey.All.
        _templates = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(16, 64), Size = new Size(308, 32), Font = Font };
        LorleVelToolTips.Set(_templates, "Newsletter_Templates_ToolTip");
        _subject = Field(16, 132, 308);
        LorleVelToolTips.Set(_subject, "Newsletter_Subject_ToolTip");
        // CheckOnClick toggles a group with a single click. The checked names are looked up again
        // as groups at send time.
        _groups = new CheckedListBox { Location = new Point(16, 232), Size = new Size(308, 168), Font = Font, CheckOnClick = true, IntegralHeight = false };
        LorleVelToolTips.Set(_groups, "Newsletter_Groups_ToolTip");

        templateCard.Controls.Add(Caption(Strings.Newsletter_LabelTemplate_Text, 16, 36, 308));
        templateCard.Controls.Add(_templates);
        templateCard.Controls.Add(Caption(Strings.Newsletter_LabelSubject_Text, 16, 104, 308));
        templateCard.Controls.Add(_subject);
        templateCard.Controls.Add(Caption(Strings.Newsletter_LabelGroups_Text, 16, 204, 308));
        templateCard.Controls.Add(_groups);

        // --- middle: ordered sections ---------------------------------------
        RockCardPanel sectionCard = Card(Strings.Newsletter_CardSections_Title, 364, 8, 280, 512);
        _sections = new ListBox { Location = new Point(16, 40), Size = new Size(248, 188), Font = Font, IntegralHeight = false };
        LorleVelToolTips.Set(_sections, "Newsletter_Sections_ToolTip");
        RockPillButton up = MakePill(Strings.Newsletter_ButtonMoveUp_Text, "Newsletter_ButtonMoveUp_ToolTip");
        up.SetBounds(16, 236, 248, 36);
        up.Click += (_, _) => MoveSection(-1);
        RockPillButton down = MakePill(Strings.Newsletter_ButtonMoveDown_Text, "Newsletter_ButtonMoveDown_ToolTip");
        down.SetBounds(16, 280, 248, 36);
        down.Click += (_, _) => MoveSection(1);
        RockPillButton add = MakePill(Strings.Newsletter_ButtonAdd_Text, "Newsletter_ButtonAdd_ToolTip");
        add.SetBounds(16, 324, 248, 36);
        add.Click += (_, _) => AddSection();
        RockPillButton remove = MakePill(Strings.Newsletter_ButtonRemove_Text, "Newsletter_ButtonRemove_ToolTip");
        remove.SetBounds(16, 368, 248, 36);
        remove.Click += (_, _) => RemoveSection();

        sectionCard.Controls.Add(_sections);
        sectionCard.Controls.Add(up);
        sectionCard.Controls.Add(down);
        sectionCard.Controls.Add(add);
        sectionCard.Controls.Add(remove);

        // --- right: the selected section ------------------------------------
        RockCardPanel editorCard = Card(Strings.Newsletter_CardSection_Title, 656, 8, 572, 512);
        _heading = Field(16, 60, 540);
        LorleVelToolTips.Set(_heading, "Newsletter_Heading_ToolTip");
        _kinds = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(16, 124), Size = new Size(280, 32), Font = Font };
        LorleVelToolTips.Set(_kinds, "Newsletter_Kind_ToolTip");
        Label mergeNote = Caption(Strings.Newsletter_MergeHint, 16, 160, 540);
        mergeNote.Font = new System.Drawing.Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point);
        mergeNote.Height = 40;
        _body = new TextBox { Location = new Point(16, 232), Size = new Size(540, 96), Font = Font, Multiline = true, ScrollBars = ScrollBars.Vertical };
        LorleVelToolTips.Set(_body, "Newsletter_Body_ToolTip");
        _image = Caption(Strings.Newsletter_LabelImage_Text, 16, 388, 540);
        RockPillButton chooseImage = MakePill(Strings.Newsletter_ButtonChooseImage_Text, "Newsletter_ButtonChooseImage_ToolTip");
        chooseImage.SetBounds(16, 416, 260, 40);
        chooseImage.Click += (_, _) => ChooseImage();
        RockPillButton removeImage = MakePill(Strings.Newsletter_ButtonRemoveImage_Text, "Newsletter_ButtonRemoveImage_ToolTip");
        removeImage.SetBounds(288, 416, 260, 40);
        removeImage.Click += (_, _) => ClearImage();
        Label imageNote = Caption(Strings.Newsletter_ImageNote, 16, 464, 540);
        imageNote.Font = new System.Drawing.Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point);
        imageNote.Height = 40;

        editorCard.Controls.Add(Caption(Strings.Newsletter_LabelHeading_Text, 16, 36, 540));
        editorCard.Controls.Add(_heading);
        editorCard.Controls.Add(Caption(Strings.Newsletter_LabelKind_Text, 16, 96, 540));
        editorCard.Controls.Add(_kinds);
        editorCard.Controls.Add(mergeNote);
        editorCard.Controls.Add(Caption(Strings.Newsletter_LabelBody_Text, 16, 204, 540));
        editorCard.Controls.Add(_body);
        // AI drafting for the body field.
        AiWritingBar.Attach(editorCard, _body, new AiWritingTarget { SurfaceId = "newsletter-template", LimitToSms = () => false, Placement = AiWritingPlacement.SideBySide });
        editorCard.Controls.Add(_image);
        editorCard.Controls.Add(chooseImage);
        editorCard.Controls.Add(removeImage);
        editorCard.Controls.Add(imageNote);

        body.Controls.Add(templateCard);
        body.Controls.Add(sectionCard);
        body.Controls.Add(editorCard);

        // The fill panel is added before the docked bars. Docking lays out the last-added controls
        // first, so the header and bottom bar take their strips and the body gets the space left.
        Controls.Add(body);
        Controls.Add(bar);
        Controls.Add(header);

        // The item order here must match KindIndex and KindAt: 0 text, 1 events, 2 prayers, 3
        // spotlight.
        _kinds.Items.AddRange(new object[] { Strings.Newsletter_KindText, Strings.Newsletter_KindEvents, Strings.Newsletter_KindPrayers, Strings.Newsletter_KindSpotlight });
        // Display names are added in the same order as NewsletterTemplateKey.All, so a combo index
        // maps straight to a key in CurrentKey and IndexOf.
        foreach (string key in NewsletterTemplateKey.All)
        {
            _templates.Items.Add(NewsletterCopy.DisplayName(key, NewsletterMerge.LanguageCode()));
        }

        // Each handler is guarded by _loading, so filling these controls from code does not write
        // back into the template.
        _templates.SelectedIndexChanged += TemplateChanged;
        _sections.SelectedIndexChanged += SectionChanged;
        // Every keystroke in heading, body or subject writes the whole current section back, so
        // _template always matches the screen.
        _heading.TextChanged += (_, _) => WriteCurrentSection();
        _body.TextChanged += (_, _) => WriteCurrentSection();
        _subject.TextChanged += (_, _) => WriteCurrentSection();
        _kinds.SelectedIndexChanged += (_, _) => WriteCurrentSection();
        // Loading waits until the window is shown, so confirmation prompts and error logging
        // happen with a visible owner.
        Shown += (_, _) => LoadScreen();
        // Button widths depend on measured text, so the bar is laid out once all captions are set.
        PlaceBar();
        RockMnemonic.Apply(this);
    }

    #region Load

    /// <summary>Opens the newsletter help screen.</summary>
    private void ButtonNewsletterHelp_Click(object? sender, EventArgs e)
    {
        // Opens as a dialog owned by this form.
        FormNewsletterHelp.ShowForCurrentUser(this);
    }

    /// <summary>Shows the current newsletter as recipients will see it.</summary>
    private void ButtonPreviewNewsletter_Click(object? sender, EventArgs e)
    {
        // Flushes pending edits into _template before rendering the preview HTML.
        WriteCurrentSection();
        FormNewsletterPreview.ShowForCurrentUser(this, BuildHtml(SampleRecipient()));
    }

    /// <summary>
    /// Fills every data source, then shows the selected template. The finally block clears _loading
    /// even if a loader throws, so the screen is not left ignoring all edits.
    /// </summary>
    private void LoadScreen()
    {
        _loading = true;
        try
        {
            LoadGroups();
            LoadEvents();
            LoadPrayers();
            // On first show no template is selected, so the first key is chosen. The change event
            // this raises returns early because _loading is true.
            if (_templates.SelectedIndex < 0 && _templates.Items.Count > 0)
            {
                _templates.SelectedIndex = 0;
            }
            // ShowTemplate takes the fingerprint, so a freshly opened screen is not dirty.
            ShowTemplate(CurrentKey());
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>
    /// Each call rebuilds the list from scratch. A database error is logged and leaves whatever
    /// names were added before it failed.
    /// </summary>
    private void LoadGroups()
    {
        _groups.Items.Clear();
        try
        {
            // Only names are kept, and the id is discarded. CheckedRecipients later finds each
            // group again by its name.
            foreach ((int _, string name) in NotificationsDatabase.Instance.ListGroupChoices())
            {
                if (!string.IsNullOrWhiteSpace(name))
                {
                    _groups.Items.Add(name);
                }
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Newsletter could not list groups", ex);
        }
    }

    private void LoadEvents()
    {
        // Reset to empty first, so a failed query leaves no list from an earlier load.
        _events = new List<NewsletterEventLine>();
        try
        {
            _events = NewsletterContent.UpcomingEvents(EventsDatabase.Instance.ListChurchEventsForEditor(), DateTime.Now, CultureInfo.CurrentCulture, 12);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Newsletter could not list events", ex);
        }
    }

    private void LoadPrayers()
    {
        // Only prayer requests approved for sharing.
        _prayers = new List<string>();
        try
        {
            // The same reset-then-fill pattern as LoadEvents. On failure the prayers list stays
            // empty and the renderer's empty-prayers text applies.
            _prayers = NewsletterContent.PrayerLines(new PrayerRequestsDatabase().ListSummariesApprovedForSharing());
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Newsletter could not list prayer requests", ex);
        }
    }

    /// <summary>
    /// Reacts to the user picking another template. Unsaved work is offered for save or discard
    /// first, and a cancel puts the combo back on the current template.
    /// </summary>
    private void TemplateChanged(object? sender, EventArgs e)
    {
        if (_loading)
        {
            return;
        }
        string next = CurrentKey();
        if (string.Equals(next, _template.Key, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }
        // ConfirmLeave may save the current template before the switch, or return false to stay.
        if (IsDirty() && !ConfirmLeave())
        {
            // Resetting the selection would raise this handler again. Setting _loading makes that
            // nested call return at once.
            _loading = true;
            _templates.SelectedIndex = IndexOf(_template.Key);
            _loading = false;
            return;
        }
        ShowTemplate(next);
    }

    /// <summary>
    /// Loads the key's template from the store file in the current language and puts it on screen.
    /// The subject text is set while _loading is true, so it does not write back.
    /// </summary>
    private void ShowTemplate(string key)
    {
        _loading = true;
        _template = NewsletterStore.Load(_filePath, key, NewsletterMerge.LanguageCode());
        _subject.Text = _template.Subject;
        // ShowSection, reached through FillSections, sets _loading to false when it finishes. The
        // explicit reset below repeats that for the no-sections case.
        FillSections(0);
        // Taken after the controls are filled, so the baseline matches exactly what is on screen.
        _snapshot = Fingerprint();
        _loading = false;
    }

    /// <summary>
    /// Rebuilds the section list from _template and selects one entry. Callers set _loading first,
    /// so the selection change below is ignored and ShowSection is called directly.
    /// </summary>
    private void FillSections(int select)
    {
        // Cleared before the list empties, so no later StoreSection writes editor text into a
        // stale index.
        _sectionIndex = -1;
        _sections.Items.Clear();
        foreach (NewsletterSection section in _template.Sections)
        {
            _sections.Items.Add(SectionCaption(section));
        }
        if (_sections.Items.Count == 0)
        {
            ClearEditor();
            return;
        }
        // A requested index out of range is clamped. With 3 sections and select 5, index becomes
        // 2; with select -1 it becomes 0.
        int index = Math.Clamp(select, 0, _sections.Items.Count - 1);
        _sections.SelectedIndex = index;
        ShowSection(index);
    }

    /// <summary>
    /// Runs when the user clicks another section. The outgoing section is stored before the
    /// incoming one is shown; in the other order the editor would already hold the new section's
    /// text and would overwrite the old one.
    /// </summary>
    private void SectionChanged(object? sender, EventArgs e)
    {
        if (_loading)
        {
            return;
        }
        int next = _sections.SelectedIndex;
        // Clicking the already-shown section does nothing, which avoids a needless write-back and
        // redraw.
        if (next == _sectionIndex)
        {
            return;
        }
        StoreSection(_sectionIndex);
        ShowSection(next);
    }

    /// <summary>
    /// Copies one section into the editor controls under _loading. An out-of-range index clears the
    /// editor instead. In both cases it ends with _loading set to false, whatever the caller had
    /// set.
    /// </summary>
    private void ShowSection(int index)
    {
        _loading = true;
        _sectionIndex = index;
        if (index < 0 || index >= _template.Sections.Count)
        {
            ClearEditor();
            _loading = false;
            return;
        }
        NewsletterSection section = _template.Sections[index];
        _heading.Text = section.Heading;
        _body.Text = section.Body;
        _kinds.SelectedIndex = KindIndex(section.Kind);
        // The image label only says whether a file is attached, not which one.
        _image.Text = string.IsNullOrWhiteSpace(section.ImageFile) ? Strings.Newsletter_LabelImage_Text : Strings.Newsletter_ImageChosen;
        _loading = false;
    }

    /// <summary>
    /// Resets the editor to a blank text section. Callers hold _loading, so these assignments do
    /// not write back.
    /// </summary>
    private void ClearEditor()
    {
        _heading.Text = string.Empty;
        _body.Text = string.Empty;
        _kinds.SelectedIndex = 0;
        _image.Text = Strings.Newsletter_LabelImage_Text;
    }

    /// <summary>
    /// Flushes the editor into _template, then refreshes that section's list caption, so a changed
    /// heading shows in the list at once.
    /// </summary>
    private void WriteCurrentSection()
    {
        if (_loading)
        {
            return;
        }
        StoreSection(_sectionIndex);
        // _sectionIndex is checked against the list items, because the list and _template.Sections
        // can briefly differ in length while FillSections rebuilds.
        if (_sectionIndex >= 0 && _sectionIndex < _sections.Items.Count)
        {
            // Replacing the list item may raise the list's change event. _loading makes
            // SectionChanged ignore it.
            _loading = true;
            _sections.Items[_sectionIndex] = SectionCaption(_template.Sections[_sectionIndex]);
            _loading = false;
        }
    }

    /// <summary>
    /// Writes the editor fields into the section at index. The subject is written on both paths, so
    /// a subject edit is kept even when no section is selected.
    /// </summary>
    private void StoreSection(int index)
    {
        if (index < 0 || index >= _template.Sections.Count)
        {
            // The subject belongs to the template, not to a section. Keep it
            // in step with what is on screen.
            _template.Subject = _subject.Text;
            return;
        }
        NewsletterSection section = _template.Sections[index];
        section.Heading = _heading.Text;
        section.Body = _body.Text;
        // KindAt maps the combo position back to the stored kind name. An unselected combo (-1)
        // stores "text".
        section.Kind = KindAt(_kinds.SelectedIndex);
        _template.Subject = _subject.Text;
    }

    /// <summary>
    /// Swaps the shown section with its neighbour. Delta -1 moves up and +1 moves down. With [A, B,
    /// C] and B selected, delta -1 gives [B, A, C] and keeps B selected at index 0.
    /// </summary>
    private void MoveSection(int delta)
    {
        // Flushed first, so the swap carries the latest editor text with the section.
        WriteCurrentSection();
        int from = _sectionIndex;
        int to = from + delta;
        // Leaves the order unchanged when nothing is selected or the move would go past either end
        // of the list.
        if (from < 0 || to < 0 || to >= _template.Sections.Count)
        {
            return;
        }
        (_template.Sections[from], _template.Sections[to]) = (_template.Sections[to], _template.Sections[from]);
        // FillSections rebuilds the captions from the new order and selects the moved section at
        // its new index.
        _loading = true;
        FillSections(to);
        _loading = false;
    }

    /// <summary>
    /// Appends a blank text section and selects it. Pending edits are flushed first so they stay
    /// with the section that was being edited.
    /// </summary>
    private void AddSection()
    {
        WriteCurrentSection();
        // The Id is a fresh GUID in "N" form, with no hyphens. RenderInput keys this section's
        // image bytes by it.
        _template.Sections.Add(new NewsletterSection { Id = Guid.NewGuid().ToString("N"), Kind = "text", Heading = Strings.Newsletter_AddHeading, Body = string.Empty });
        _loading = true;
        FillSections(_template.Sections.Count - 1);
        _loading = false;
    }

    /// <summary>
    /// Deletes the shown section after a yes/no prompt that quotes its heading. Only the exact yes
    /// caption goes on; closing the prompt counts as no.
    /// </summary>
    private void RemoveSection()
    {
        if (_sectionIndex < 0 || _sectionIndex >= _template.Sections.Count)
        {
            return;
        }
        string answer = FormPromptResponse.Show(Strings.Newsletter_RemoveTitle, DeleteConfirmText.Format(Strings.Newsletter_RemoveBody, _template.Sections[_sectionIndex].Heading), Strings.Newsletter_RemoveYes, false, string.Empty, Strings.Newsletter_RemoveNo, true, owner: this);
        if (!string.Equals(answer, Strings.Newsletter_RemoveYes, StringComparison.Ordinal))
        {
            return;
        }
        // After removal the previous section is selected. Removing index 2 selects 1, and removing
        // index 0 selects the section that moved into 0.
        _template.Sections.RemoveAt(_sectionIndex);
        _loading = true;
        FillSections(Math.Max(0, _sectionIndex - 1));
        _loading = false;
    }

    /// <summary>
    /// Lets the user pick one picture from the media library, copies it into the newsletter image
    /// folder, and attaches the copy's file name to the shown section.
    /// </summary>
    private async void ChooseImage()
    {
        if (_sectionIndex < 0)
        {
            return;
        }
        // The dialog returns at most one picture - which is all a newsletter
        // section carries. The stored FILE is what the newsletter uses.
        MediaLibraryPictureChoice? choice = await MediaLibraryPicture.ChooseAsync(this, null, false, true);
        if (choice == null)
        {
            return;
        }
        // SaveCopy returns an empty string on failure. That case shows an error and leaves the
        // section's current image as it was.
        string stored = NewsletterImages.SaveCopy(choice.Path, _imageFolder);
        if (stored.Length == 0)
        {
            FormPromptResponse.Show(Strings.Newsletter_Form_Text, Strings.Newsletter_ImageFailed, Strings.Newsletter_ButtonClose_Text, false, string.Empty, string.Empty, true, owner: this);
            return;
        }
        _template.Sections[_sectionIndex].ImageFile = stored;
        _image.Text = Strings.Newsletter_ImageChosen;
    }

    /// <summary>
    /// Detaches the picture from the shown section by blanking its ImageFile. RenderInput then
    /// finds no bytes and sends that section without an image.
    /// </summary>
    private void ClearImage()
    {
        if (_sectionIndex < 0 || _sectionIndex >= _template.Sections.Count)
        {
            return;
        }
        _template.Sections[_sectionIndex].ImageFile = string.Empty;
        _image.Text = Strings.Newsletter_LabelImage_Text;
    }

    #endregion

    #region Save / reset / close

    /// <summary>
    /// Flushes edits and writes the template to the store file. The returned template replaces the
    /// working copy, and the fingerprint is retaken, so the screen is clean after saving.
    /// </summary>
    private void SaveWording()
    {
        WriteCurrentSection();
        _template = NewsletterStore.Save(_filePath, _template);
        // The display name is set again from the current language on the template Save returned.
        _template.DisplayName = NewsletterCopy.DisplayName(_template.Key, NewsletterMerge.LanguageCode());
        _snapshot = Fingerprint();
        FormPromptResponse.Show(Strings.Newsletter_Form_Text, Strings.Newsletter_Saved, Strings.Newsletter_ButtonClose_Text, false, string.Empty, string.Empty, true, owner: this);
    }

    /// <summary>
    /// Replaces the current template with the store's reset version after confirmation. The
    /// fingerprint taken afterwards makes the reset state the new clean baseline.
    /// </summary>
    private void ResetWording()
    {
        string answer = FormPromptResponse.Show(Strings.Newsletter_ResetTitle, Strings.Newsletter_ResetBody, Strings.Newsletter_ResetYes, false, string.Empty, Strings.Newsletter_ResetNo, true, owner: this);
        if (!string.Equals(answer, Strings.Newsletter_ResetYes, StringComparison.Ordinal))
        {
            return;
        }
        _loading = true;
        // The same _loading guard as ShowTemplate keeps the subject and section refills from
        // writing back.
        _template = NewsletterStore.Reset(_filePath, CurrentKey(), NewsletterMerge.LanguageCode());
        _subject.Text = _template.Subject;
        FillSections(0);
        _snapshot = Fingerprint();
        _loading = false;
    }

    /// <summary>
    /// The Close button path. When there is unsaved work, ConfirmLeave decides whether to stay,
    /// save or discard before the window closes.
    /// </summary>
    private void CloseScreen()
    {
        if (IsDirty() && !ConfirmLeave())
        {
            return;
        }
        // _leaveConfirmed tells OnFormClosing that leaving has already been confirmed, so the
        // question is not asked twice.
        _leaveConfirmed = true;
        // The dialog result is Cancel even after a save, since closing never sends anything.
        DialogResult = DialogResult.Cancel;
        Close();
    }

    /// <summary>
    /// Asks save, discard or cancel. Save flushes, writes and refingerprints, then returns true.
    /// Discard returns true without touching the store file. Cancel, or any other answer such as
    /// closing the prompt, returns false so the caller stays.
    /// </summary>
    private bool ConfirmLeave()
    {
        string answer = FormPromptResponse.Show(Strings.Newsletter_CloseTitle, Strings.Newsletter_CloseBody, Strings.Newsletter_CloseSave, false, string.Empty, Strings.Newsletter_CloseDiscard, true, Strings.Newsletter_CloseCancel, false, this);
        if (string.Equals(answer, Strings.Newsletter_CloseSave, StringComparison.Ordinal))
        {
            WriteCurrentSection();
            _template = NewsletterStore.Save(_filePath, _template);
            _snapshot = Fingerprint();
            return true;
        }
        return string.Equals(answer, Strings.Newsletter_CloseDiscard, StringComparison.Ordinal);
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // _leaveConfirmed is still false only when the window is closed another way, such as its
        // title-bar button, so only then is the unsaved-changes question asked here.
        if (_busy)
        {
            // A close during a send is refused outright, without any prompt.
            e.Cancel = true;
        }
        else if (!_leaveConfirmed && IsDirty() && !ConfirmLeave())
        {
            e.Cancel = true;
        }
        // The base call raises the FormClosing event with the Cancel value decided above.
        base.OnFormClosing(e);
    }

    #endregion

    #region Send

    /// <summary>
    /// Sends one rendered copy to the signed-in staff member through the same tracked campaign path
    /// as a real send. The subject is wrapped in the test-subject format. Busy state covers only
    /// the send, and the result prompt appears afterwards.
    /// </summary>
    private async Task SendTestAsync()
    {
        // No signed-in person, or a person with a blank email, means there is nowhere to send the
        // test.
        NewsletterRecipient? me = CurrentRecipient();
        if (me == null || string.IsNullOrWhiteSpace(me.Email))
        {
            FormPromptResponse.Show(Strings.Newsletter_TestTitle, Strings.Newsletter_NoEmail, Strings.Newsletter_ButtonClose_Text, false, string.Empty, string.Empty, true, owner: this);
            return;
        }
        SetBusy(true);
        string text;
        try
        {
            string subject = string.Format(CultureInfo.CurrentCulture, Strings.Newsletter_TestSubject, BuildSubject(me));
            // A separate tracking batch is started for the test, keyed by the template key as
            // external reference.
            EmailSendBatch tracked = EmailCampaignTracking.Begin(new EmailSendRequest { Kind = EmailSendKind.Newsletter, Subject = subject, ExternalRef = _template.Key });
            EmailPreparedMessage prepared = tracked.Prepare(AsRecipient(me), BuildHtml(me), isHtml: true);
            // Prepare may mark the recipient as one to skip. That case is reported with the
            // removed-count message for one person instead of being sent.
            if (prepared.Skip)
            {
                text = string.Format(CultureInfo.CurrentCulture, Strings.EmailTracking_RemovedCount, 1);
            }
            else
            {
                // The send result is checked rather than assumed: an unaccepted send shows the
                // result's detail text.
                BrevoSendResult result = await EmailCampaignMail.SendAsync(tracked, prepared, subject);
                text = result.Accepted
                    ? string.Format(CultureInfo.CurrentCulture, Strings.Newsletter_TestSent, me.Email)
                    : string.Format(CultureInfo.CurrentCulture, Strings.Newsletter_TestFailed, result.Detail);
            }
        }
        catch (Exception ex)
        {
            // Any exception in building or sending is logged and its message shown in the same
            // failure text as a rejected send.
            SimpleFileLogger.LogError("Newsletter test was not sent", ex);
            text = string.Format(CultureInfo.CurrentCulture, Strings.Newsletter_TestFailed, ex.Message);
        }
        finally
        {
            SetBusy(false);
        }
        FormPromptResponse.Show(Strings.Newsletter_TestTitle, text, Strings.Newsletter_ButtonClose_Text, false, string.Empty, string.Empty, true, owner: this);
    }

    /// <summary>
    /// Sends the newsletter to every distinct address in the checked groups, one personalised
    /// message each, then reports counts and any scheduled resend.
    /// </summary>
    private async Task SendNewsletterAsync()
    {
        // Unsaved work offers save, send without saving, or cancel. Send without saving still uses
        // the on-screen wording, because BuildHtml flushes the editor into _template.
        if (IsDirty())
        {
            string answer = FormPromptResponse.Show(Strings.Newsletter_CloseTitle, Strings.Newsletter_CloseBody, Strings.Newsletter_CloseSave, false, string.Empty, Strings.Newsletter_SendWithoutSaving, true, Strings.Newsletter_CloseCancel, false, this);
            // An empty answer means the prompt was closed, which is treated like cancel.
            if (string.Equals(answer, Strings.Newsletter_CloseCancel, StringComparison.Ordinal) || answer.Length == 0)
            {
                return;
            }
            if (string.Equals(answer, Strings.Newsletter_CloseSave, StringComparison.Ordinal))
            {
                WriteCurrentSection();
                _template = NewsletterStore.Save(_filePath, _template);
                _snapshot = Fingerprint();
            }
        }
        // Recipients are gathered before the group check below. CheckedRecipients returns an empty
        // list when nothing is checked, so the order of the two checks only changes which message
        // the user sees.
        List<NewsletterRecipient> people = CheckedRecipients();
        if (_groups.CheckedItems.Count == 0)
        {
            FormPromptResponse.Show(Strings.Newsletter_Form_Text, Strings.Newsletter_NoGroups, Strings.Newsletter_ButtonClose_Text, false, string.Empty, string.Empty, true, owner: this);
            return;
        }
        if (people.Count == 0)
        {
            FormPromptResponse.Show(Strings.Newsletter_Form_Text, Strings.Newsletter_NoRecipients, Strings.Newsletter_ButtonClose_Text, false, string.Empty, string.Empty, true, owner: this);
            return;
        }
        // The user confirms with the recipient count and may choose a resend plan. Declining stops
        // here with nothing sent.
        EmailResendDialogResult choice = FormEmailResendChoice.Show(this, string.Format(CultureInfo.CurrentCulture, Strings.Newsletter_ConfirmSend, people.Count), Strings.Newsletter_SendYes, Strings.Newsletter_SendNo, true);
        if (!choice.Send)
        {
            return;
        }
        // From here the buttons, the editor cards and closing are blocked until the finally block
        // clears busy.
        SetBusy(true);
        int ok = 0;
        int failed = 0;
        int skipped = 0;
        bool scheduled = false;
        try
        {
            // One batch tracks the whole send. Its subject is the raw template subject, while each
            // message gets its own merged subject.
            EmailSendBatch batch = EmailCampaignTracking.Begin(new EmailSendRequest { Kind = EmailSendKind.Newsletter, Subject = _template.Subject ?? string.Empty, ExternalRef = _template.Key });
            List<EmailResendCopy> copies = new();
            foreach (NewsletterRecipient person in people)
            {
                // Each person has their own try block, so one failed address is counted and logged
                // without stopping the rest of the list.
                try
                {
                    string subject = BuildSubject(person);
                    string html = BuildHtml(person);
                    EmailPreparedMessage prepared = batch.Prepare(AsRecipient(person), html, isHtml: true);
                    if (prepared.Skip)
                    {
                        // A skipped address that looks like an email, containing '@', counts as
                        // skipped, for example a previously removed subscriber. One without '@',
                        // including an empty address, counts as failed.
                        if ((person.Email ?? string.Empty).Contains('@'))
                        {
                            skipped++;
                        }
                        else
                        {
                            failed++;
                        }
                        continue;
                    }
                    // Sent one at a time with await, so messages go out in list order.
                    BrevoSendResult result = await EmailCampaignMail.SendAsync(batch, prepared, subject);
                    if (result.Accepted)
                    {
                        ok++;
                        // The body of a message is kept only for accepted sends, and only when the
                        // chosen plan is enabled. These copies are what the resend scheduler
                        // stores.
                        if (choice.Plan != null && choice.Plan.Enabled)
                        {
                            copies.Add(new EmailResendCopy { RecipientPublicId = prepared.RecipientPublicId, Body = html, IsHtml = true });
                        }
                    }
                    else
                    {
                        failed++;
                    }
                }
                catch (Exception ex)
                {
                    failed++;
                    SimpleFileLogger.LogError("Newsletter was not sent to " + person.Email, ex);
                }
            }
            // A resend is committed only when the batch reports that it persists. Otherwise
            // scheduled stays false and no resend line is shown.
            if (batch.Persists)
            {
                scheduled = EmailResendScheduler.TryCommit(EmailTrackingServices.Store, batch.PublicId, choice.Plan, copies, DateTime.UtcNow);
            }
        }
        finally
        {
            SetBusy(false);
        }
        // For example, 40 accepted and 2 failed gives the result line with 40 and 2. Skipped
        // people appear on a separate line only when there are any.
        string text = string.Format(CultureInfo.CurrentCulture, Strings.Newsletter_SendResult, ok, failed);
        if (skipped > 0)
        {
            text += "\n" + string.Format(CultureInfo.CurrentCulture, Strings.EmailTracking_RemovedCount, skipped);
        }
        if (scheduled && choice.Plan != null)
        {
            // The due date shown uses the same clamped delay the rules apply. A 3-day plan sent
            // today shows today plus 3 days, formatted year-month-day.
            DateTime dueLocal = DateTime.Now.AddDays(EmailResendRules.ClampDelayDays(choice.Plan.DelayDays));
            text += "\n" + string.Format(CultureInfo.CurrentCulture, Strings.EmailResend_Scheduled, dueLocal.ToString("yyyy-MM-dd", CultureInfo.CurrentCulture));
        }
        FormPromptResponse.Show(Strings.Newsletter_ButtonSend_Text, text, Strings.Newsletter_ButtonClose_Text, false, string.Empty, string.Empty, true, owner: this);
    }

    private void ShowEmailResendForScreenshot_Click(object? sender, EventArgs e) => FormEmailResendChoice.ShowSample(this);
    #endregion

    #region Content

    /// <summary>
    /// The tracked-email recipient for one person: address, display name and,
    /// when known, the person id.
    /// </summary>
    private static EmailRecipientRef AsRecipient(NewsletterRecipient person)
    {
        // Blank name parts are dropped before joining, so a first name "Ann" with a blank last
        // name gives "Ann" with no trailing space.
        string name = string.Join(" ", new[] { person.FirstName, person.LastName }.Where(part => !string.IsNullOrWhiteSpace(part)));
        return new EmailRecipientRef
        {
            PersonId = person.PersonId <= 0 ? null : person.PersonId,
            Email = person.Email ?? string.Empty,
            DisplayName = name,
        };
    }

    /// <summary>
    /// Everyone in the checked groups, with duplicate addresses merged.
    /// </summary>
    private List<NewsletterRecipient> CheckedRecipients()
    {
        // Reads the checked group names, expands each group to person ids through
        // NewsletterAudience with team rosters, looks up each person, and returns the list with
        // duplicate emails merged.
        List<NewsletterRecipient> recipients = new();
        foreach (object? item in _groups.CheckedItems)
        {
            string name = item?.ToString() ?? string.Empty;
            // A checked name that no longer resolves to a group is skipped rather than failing the
            // send.
            if (NotificationsDatabase.Instance.GetNotificationGroup(name) is not { } group)
            {
                continue;
            }
            // Team checks and roster lookups are passed in as delegates, so NewsletterAudience
            // decides how team members join the group's audience.
            foreach (int personId in NewsletterAudience.EmailPersonIds(group, TeamsDatabase.Instance.TeamExists, id => TeamsDatabase.Instance.RosterIds(id)))
            {
                PeopleDatabase.Person person = PeopleDatabase.Instance.GetPersonById(personId);
                recipients.Add(new NewsletterRecipient { PersonId = personId, Email = person.Email ?? string.Empty, FirstName = person.FirstName ?? string.Empty, LastName = person.LastName ?? string.Empty });
            }
        }
        // A person in two checked groups, or two people sharing one address, receive one email
        // rather than several.
        return NewsletterAudience.DistinctByEmail(recipients);
    }

    /// <summary>
    /// Flushes the editor first, so the subject always reflects what is on screen, then merges the
    /// recipient's fields into the template subject.
    /// </summary>
    private string BuildSubject(NewsletterRecipient recipient)
    {
        WriteCurrentSection();
        return NewsletterHtml.Subject(RenderInput(recipient));
    }

    /// <summary>
    /// Same flush-then-render order as BuildSubject, producing the full HTML body for one
    /// recipient.
    /// </summary>
    private string BuildHtml(NewsletterRecipient recipient)
    {
        WriteCurrentSection();
        return NewsletterHtml.Render(RenderInput(recipient));
    }

    /// <summary>
    /// Gathers everything the renderer needs for one recipient: template, merged fields, language,
    /// events, prayers, images, postal footer and the fallback texts for empty lists.
    /// </summary>
    private NewsletterRenderInput RenderInput(NewsletterRecipient recipient)
    {
        // Image files are read again on every call, so a bulk send reads each section's image once
        // per recipient.
        Dictionary<string, byte[]> images = new(StringComparer.Ordinal);
        foreach (NewsletterSection section in _template.Sections)
        {
            // Sections whose stored image cannot be read or is blank return no bytes and get no
            // dictionary entry, so they render without a picture.
            byte[] bytes = NewsletterImages.ReadStored(_imageFolder, section.ImageFile);
            if (bytes.Length > 0)
            {
                images[section.Id] = bytes;
            }
        }
        return new NewsletterRenderInput
        {
            Template = _template,
            Fields = NewsletterMerge.ForRecipient(ChurchFields(), recipient),
            LanguageCode = NewsletterMerge.LanguageCode(),
            Events = _events,
            PrayerSummaries = _prayers,
            Images = images,
            PostalAddress = PostalAddress(),
            EmptyEvents = Strings.Newsletter_EmptyEvents,
            EmptyPrayers = Strings.Newsletter_EmptyPrayers,
            FooterNote = Strings.Newsletter_FooterNote,
        };
    }

    /// <summary>
    /// Builds the church-wide merge values. These are the same for every recipient, and
    /// ForRecipient adds the person's own fields on top.
    /// </summary>
    private static NewsletterMergeFields ChurchFields()
    {
        // {StaffName} is the signed-in staff member. Every
        // other field comes from the church.
        string staffName = string.Empty;
        NewsletterRecipient? sender = CurrentRecipient();
        if (sender != null)
        {
            // Trimming handles a missing last name: "Ann" + " " + "" becomes "Ann".
            staffName = (sender.FirstName + " " + sender.LastName).Trim();
        }
        return new NewsletterMergeFields
        {
            ChurchName = ChurchTenantService.Instance.DisplayName,
            WebsiteUrl = ChurchTenantService.Instance.PreferredWebsiteUrl,
            ServiceTimes = PrineZo.Properties.Settings.Default.MinistryServiceTimes ?? string.Empty,
            StaffName = staffName,
        };
    }

    /// <summary>
    /// Builds the footer postal address from settings as up to three lines: street, city line and
    /// country. Blank lines are left out, so an address with no country has two lines.
    /// </summary>
    private static string PostalAddress()
    {
        PrineZo.Properties.Settings settings = PrineZo.Properties.Settings.Default;
        List<string> lines = new();
        AddLine(lines, settings.MinistryAddress);
        string cityLine = JoinCity(settings.MinistryCity, settings.MinistryStateProvince, settings.MinistryZipCode);
        AddLine(lines, cityLine);
        AddLine(lines, settings.MinistryCountry);
        return string.Join("\n", lines);
    }

    /// <summary>
    /// Formats the city line. City and state are joined with ", " and the zip follows after a
    /// space: city "A", state "B", zip "C" gives "A, B C"; no city or state gives just "C".
    /// </summary>
    private static string JoinCity(string city, string state, string zip)
    {
        string head = string.Join(", ", new[] { city, state }.Where(part => !string.IsNullOrWhiteSpace(part)).Select(part => part.Trim()));
        string tail = (zip ?? string.Empty).Trim();
        if (head.Length == 0)
        {
            return tail;
        }
        return tail.Length > 0 ? head + " " + tail : head;
    }

    /// <summary>
    /// Adds the trimmed text only when something remains, so whitespace-only settings add no blank
    /// line.
    /// </summary>
    private static void AddLine(List<string> lines, string? text)
    {
        string value = (text ?? string.Empty).Trim();
        if (value.Length > 0)
        {
            lines.Add(value);
        }
    }

    /// <summary>
    /// Returns the signed-in user as a recipient, or null when nobody is signed in, the user has no
    /// person id, or the lookup throws. The lookup error is logged rather than shown.
    /// </summary>
    private static NewsletterRecipient? CurrentRecipient()
    {
        CurrentUser? user = UserContext.Current;
        if (user == null || user.PersonId <= 0)
        {
            return null;
        }
        try
        {
            PeopleDatabase.Person person = PeopleDatabase.Instance.GetPersonById(user.PersonId);
            return new NewsletterRecipient { PersonId = user.PersonId, Email = person.Email ?? string.Empty, FirstName = person.FirstName ?? string.Empty, LastName = person.LastName ?? string.Empty };
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Newsletter could not read the signed-in person", ex);
            return null;
        }
    }

    /// <summary>
    /// Preview falls back to a blank recipient so it still renders when no signed-in person is
    /// available, with the merge fields filled from empty values.
    /// </summary>
    private static NewsletterRecipient SampleRecipient()
    {
        return CurrentRecipient() ?? new NewsletterRecipient { FirstName = string.Empty, LastName = string.Empty, Email = string.Empty };
    }

    #endregion

    #region Small helpers

    /// <summary>
    /// Flushes the editor and compares fingerprints, so edits not yet written back still count.
    /// During a load it reports clean, so prompts are not raised halfway through a refill.
    /// </summary>
    private bool IsDirty()
    {
        if (_loading)
        {
            return false;
        }
        WriteCurrentSection();
        return Fingerprint() != _snapshot;
    }

    /// <summary>
    /// Only subject and sections are serialised, so key or display-name changes never make the
    /// screen dirty. Any change that alters the serialised sections, including their order, does.
    /// </summary>
    private string Fingerprint()
    {
        // Only the subject and the sections.
        return Newtonsoft.Json.JsonConvert.SerializeObject(new { _template.Subject, _template.Sections });
    }

    /// <summary>
    /// Maps the combo position to a template key. With no selection, or an index past the key list,
    /// it falls back to "monthly".
    /// </summary>
    private string CurrentKey()
    {
        int index = _templates.SelectedIndex;
        return index >= 0 && index < NewsletterTemplateKey.All.Length ? NewsletterTemplateKey.All[index] : "monthly";
    }

    /// <summary>
    /// Case-insensitive reverse of CurrentKey. An unknown key gives 0, the first template.
    /// </summary>
    private static int IndexOf(string key)
    {
        for (int i = 0; i < NewsletterTemplateKey.All.Length; i++)
        {
            if (string.Equals(NewsletterTemplateKey.All[i], key, StringComparison.OrdinalIgnoreCase))
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Any kind not listed, including "text", null or an unknown value, maps to position 0. Storing
    /// that section again through KindAt writes "text".
    /// </summary>
    private static int KindIndex(string kind)
    {
        return kind switch
        {
            "events" => 1,
            "prayers" => 2,
            "spotlight" => 3,
            _ => 0,
        };
    }

    private static string KindAt(int index)
    {
        return index switch
        {
            1 => "events",
            2 => "prayers",
            3 => "spotlight",
            _ => "text",
        };
    }

    /// <summary>
    /// A blank or whitespace heading is shown in the list with the default new-section caption, so
    /// no list entry is empty.
    /// </summary>
    private static string SectionCaption(NewsletterSection section)
    {
        string heading = (section.Heading ?? string.Empty).Trim();
        return heading.Length > 0 ? heading : Strings.Newsletter_AddHeading;
    }

    /// <summary>
    /// Preview and Help stay enabled during a send. Disabling a card also disables every control
    /// inside it.
    /// </summary>
    private void SetBusy(bool busy)
    {
        // Reset, the template and section controls and Close are not usable while a send is running.
        _busy = busy;
        _send.Enabled = !busy;
        _test.Enabled = !busy;
        _save.Enabled = !busy;
        _reset.Enabled = !busy;
        _close.Enabled = !busy;
        foreach (Control? card in new[] { _templates.Parent, _sections.Parent, _body.Parent })
        {
            if (card != null)
            {
                card.Enabled = !busy;
            }
        }
        UseWaitCursor = busy;
    }

    /// <summary>
    /// Fits the bottom bar in DesignWidth by shrinking every button's font from 12 pt in 0.5 pt
    /// steps down to 8 pt. The first size that fits is kept, and 8 pt is accepted even if it still
    /// overflows.
    /// </summary>
    private void PlaceBar()
    {
        RockPillButton[] left = new[] { _help, _save, _reset, _preview, _test, _send };
        for (float fontSize = 12f; fontSize >= 8f; fontSize -= 0.5f)
        {
            // Starts at the 12-pixel left margin. Each left button then adds its width plus an
            // 8-pixel gap.
            int total = 12;
            foreach (RockPillButton button in left)
            {
                button.Font = new System.Drawing.Font("Segoe UI Semibold", fontSize, FontStyle.Regular, GraphicsUnit.Point);
                // A button is its text width plus 24 pixels of padding, and never narrower than
                // 88. A 60-pixel caption gives 88, and a 100-pixel caption gives 124.
                int width = Math.Max(88, TextRenderer.MeasureText(button.Text, button.Font).Width + 24);
                button.Size = new Size(width, 44);
                total += width + 8;
            }
            _close.Font = new System.Drawing.Font("Segoe UI Semibold", fontSize, FontStyle.Regular, GraphicsUnit.Point);
            int closeWidth = Math.Max(88, TextRenderer.MeasureText(_close.Text, _close.Font).Width + 24);
            _close.Size = new Size(closeWidth, 44);
            // The bar fits when the left row, the Close button and a 12-pixel right margin fit
            // within DesignWidth.
            if (total + closeWidth + 12 <= DesignWidth || fontSize <= 8f)
            {
                int x = 12;
                foreach (RockPillButton button in left)
                {
                    button.Location = new Point(x, 10);
                    x += button.Width + 8;
                }
                // Close is right-aligned with a 12-pixel margin. The left buttons run from x = 12
                // with 8-pixel gaps.
                _close.Location = new Point(DesignWidth - _close.Width - 12, 10);
                break;
            }
        }
    }

    /// <summary>
    /// Creates a bottom-bar or section pill with its tooltip. The help flag gives the danger look,
    /// primary the main-action look, and any other pill the light look in the header colour.
    /// </summary>
    private static RockPillButton MakePill(string text, string toolTipKey, bool help = false, bool primary = false)
    {
        RockPillButton button = new() { Text = text, CenterText = true, Font = new System.Drawing.Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point) };
        if (help)
        {
            button.IsDanger = true;
            button.ForeColor = RockTheme.Danger;
        }
        else if (primary)
        {
            button.IsPrimary = true;
        }
        else
        {
            button.IsLight = true;
            button.ForeColor = RockTheme.Header;
        }
        LorleVelToolTips.Set(button, toolTipKey);
        return button;
    }

    /// <summary>
    /// Cards share the compact title style and are placed by absolute design coordinates.
    /// </summary>
    private static RockCardPanel Card(string title, int x, int y, int width, int height)
    {
        return new RockCardPanel { Title = title, Location = new Point(x, y), Size = new Size(width, height), CompactTitle = true };
    }

    /// <summary>
    /// Caption labels are 28 pixels high. Callers that need two lines, such as the merge and image
    /// notes, set a larger height afterwards.
    /// </summary>
    private static Label Caption(string text, int x, int y, int width)
    {
        return new Label { Text = text, Location = new Point(x, y), Size = new Size(width, 28), ForeColor = RockTheme.Label, BackColor = RockTheme.Card };
    }

    /// <summary>
    /// Every single-line field shares one generic tooltip key. Callers override it with a specific
    /// key right after creating the field.
    /// </summary>
    private TextBox Field(int x, int y, int width)
    {
        TextBox box = new() { Location = new Point(x, y), Size = new Size(width, 28), Font = Font };
        LorleVelToolTips.Set(box, "Newsletter_Field_ToolTip");
        return box;
    }

    /// <summary>
    /// Header labels sit 12 pixels down in the 56-pixel header bar, and each caller sets the x
    /// position and alignment.
    /// </summary>
    private static Label HeaderLabel(string text, int x, int width, ContentAlignment align)
    {
        return new Label
        {
            Text = text,
            Location = new Point(x, 12),
            Size = new Size(width, 32),
            ForeColor = RockTheme.HeaderText,
            BackColor = RockTheme.Header,
            Font = new System.Drawing.Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Point),
            TextAlign = align,
        };
    }

    #endregion
}
