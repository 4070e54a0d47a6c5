/*
 * Builds the coming Sunday's announcement deck from the slide documents stored for the
 * "announcements" purpose, and lets the user steer it through three lists: the planned deck, the
 * dropped slides and the event-to-slide decisions. Each button handler records a choice in the
 * form's state (re-added slides, confirmed or rejected event links, typed answers) and then calls
 * Rebuild. Rebuild passes all of that state to SlideDeckPlanner.Build and refills the lists from
 * the resulting plan. Review walks the included slides one at a time, then saves a manifest that
 * later builds read back as the prior deck.
 */
using System.ComponentModel;
using System.Globalization;
using PrineZo.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>Turns this church's deck folder into a Sunday's announcement slides.</summary>
public class FormSlideFiles : Form
{
    /// <summary>
    /// Fixed once in the constructor, so every plan, sermon lookup and manifest in this dialog
    /// refers to the same Sunday.
    /// </summary>
    readonly DateTime _target;
    readonly string _purpose = "announcements";
    /// <summary>
    /// Base names the user asked to bring back from the dropped list, kept without duplicates.
    /// </summary>
    readonly List<string> _readd = [];
    /// <summary>
    /// Event title to slide base name for links the user confirmed. Titles match
    /// case-insensitively, and a title is never in both this map and _rejected.
    /// </summary>
    readonly Dictionary<string, string> _confirmed = new(StringComparer.OrdinalIgnoreCase);
    readonly List<string> _rejected = [];
    /// <summary>
    /// Typed prompt answers keyed as "BaseName:Field". A "calendar" slide's "title" field becomes
    /// "calendar:title".
    /// </summary>
    readonly Dictionary<string, string> _answers = new(StringComparer.Ordinal);

    List<SlideDescriptor> _descriptors = [];
    SlideDeckPlan _plan = new();
    SlideSermonFacts? _sermon;
    /// <summary>
    /// Re-entrancy guard. It is set while Rebuild runs, so a ValueChanged raised during a refill
    /// does not start a nested build.
    /// </summary>
    bool _filling;
    /// <summary>
    /// Stays false until OnShown has loaded the sermon and pastor, so setting NumericWeeks in the
    /// constructor does not trigger a build.
    /// </summary>
    bool _shown;
    string _pastor = string.Empty;

    IContainer? components;
    RockHeaderBar RockHeaderBar = null!;
    Label LabelBrand = null!;
    Label LabelPageTitle = null!;
    Panel PanelBody = null!;
    RockPillButton ButtonFill = null!;
    RockPillButton ButtonReview = null!;
    RockPillButton ButtonCopy = null!;
    RockPillButton ButtonReadd = null!;
    RockPillButton ButtonTemplate = null!;
    RockPillButton ButtonPicture = null!;
    RockPillButton ButtonLink = null!;
    RockPillButton ButtonNew = null!;
    Label LabelWeeks = null!;
    NumericUpDown NumericWeeks = null!;
    Label LabelDeck = null!;
    Label LabelDropped = null!;
    Label LabelDecisions = null!;
    ListBox ListDeck = null!;
    ListBox ListDropped = null!;
    ListBox ListDecisions = null!;
    Label LabelDeveloper = null!;
    RockBottomBar RockBottomBar = null!;
    RockPillButton ButtonHelp = null!;
    RockPillButton ButtonClose = null!;

    /// <summary>
    /// Value is set while the designer's default range still applies, so 4 is accepted. The later 1
    /// to 52 bounds leave it unchanged, and the ValueChanged it raises is ignored because _shown is
    /// still false.
    /// </summary>
    public FormSlideFiles()
    {
        _target = NextSunday(DateTime.Today);
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        NumericWeeks.Value = 4;
        NumericWeeks.Minimum = 1;
        NumericWeeks.Maximum = 52;
        AcceptButton = ButtonReview;
        CancelButton = ButtonClose;
        Text = Strings.Get("SlideFiles_Form_Text");
    }

    /// <summary>
    /// The using disposes the dialog only after the modal call returns.
    /// </summary>
    public static void Show(Form? owner)
    {
        using var dialog = new FormSlideFiles();
        OwnedDialog.ShowDialogInFront(owner, dialog);
    }

    /// <summary>
    /// Loading happens here rather than in the constructor, so the window is already on screen. A
    /// failure in seeding or in the first build is swallowed, which leaves the lists empty instead
    /// of closing the dialog.
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        try { SlideLibrary.EnsureSeeded(null); }
        catch (IOException) { }
        _pastor = PastorName();
        _sermon = TrySermon(_target);
        _shown = true;
        try { Rebuild(); }
        catch (Exception) { }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    void NumericWeeks_ValueChanged(object? sender, EventArgs e)
    {
        // Changing the week count rebuilds the plan so the calendar window covers the new span.
        if (_shown && !_filling) Rebuild();
    }

    void ButtonFill_Click(object? sender, EventArgs e)
    {
        // A false return leaves the earlier answers untouched. On true, the answers are rebuilt
        // from the prompt rows, and a null value is stored as an empty string.
        if (!FormSlideValues.Show(this, _plan.Prompts)) return;
        _answers.Clear();
        foreach (var row in _plan.Prompts) _answers[row.BaseName + ":" + row.Field] = row.Value ?? string.Empty;
        Rebuild();
    }

    void ButtonReview_Click(object? sender, EventArgs e)
    {
        // The planner decides readiness. Until it is ready, the review cannot start.
        if (!_plan.Ready)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("SlideFiles_NeedValues"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        Review();
    }

    void ButtonCopy_Click(object? sender, EventArgs e) => CopyStarter(null);

    void ButtonTemplate_Click(object? sender, EventArgs e)
    {
        // Falls back to CopyStarter's first starter when no starter has the base name "calendar".
        var calendar = SlideLibrary.LoadStarter(_purpose, null)
            .FirstOrDefault(item => string.Equals(item.Descriptor.BaseName, "calendar", StringComparison.Ordinal));
        CopyStarter(calendar);
    }

    void ButtonReadd_Click(object? sender, EventArgs e)
    {
        var item = Selected(ListDropped);
        // Problem rows in the same list have Kind "problem" and no base name, so they are refused
        // here.
        if (item is null || item.Kind != "dropped" || item.BaseName.Length == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("SlideFiles_NoSelection"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        if (!_readd.Contains(item.BaseName)) _readd.Add(item.BaseName);
        Rebuild();
    }

    /// <summary>
    /// Finds the slide the user is standing on in the deck and sets its picture slot,
    /// so the choice lands on that slide.
    /// </summary>
    void ButtonPicture_Click(object? sender, EventArgs e)
    {
        var item = Selected(ListDeck);
        var row = item is null ? null : _plan.Slides.FirstOrDefault(row => row.BaseName == item.BaseName);
        var descriptor = item is null ? null : _descriptors.FirstOrDefault(row => row.BaseName == item.BaseName);
        // With nothing selected, or no plan slide of that name, the picker still opens, but its
        // result is not stored anywhere.
        if (row is null)
        {
            FormSlideImageSource.Show(this, new SlideImageRequest { DeckType = _purpose, Placement = "background" });
            return;
        }

        // A slide without slots gets a default "picture" slot with background placement.
        var slot = row.Slots.FirstOrDefault() ?? new SlideImageSlot { Name = "picture", Placement = "background" };
        // The topic is the first non-blank field value in the dictionary's enumeration order, or
        // the slide title when every value is blank.
        var topic = row.Values.Values.FirstOrDefault(value => !string.IsNullOrWhiteSpace(value)) ?? row.Title;
        var request = new SlideImageRequest
        {
            DeckType = _purpose,
            Placement = slot.Placement,
            Aspect = slot.Aspect,
            Topic = topic,
            Points = row.Body,
            SlideOverride = descriptor?.AiPrompt,
        };
        var result = FormSlideImageSource.Show(this, request);
        // A library media id wins and is stored as an invariant-culture string. Otherwise a
        // non-empty location is stored, and if neither is returned the slot keeps its old value.
        // Only the current plan row changes here.
        if (result.MediaId is { } id) row.Values[slot.Name] = id.ToString(CultureInfo.InvariantCulture);
        else if (result.Location.Length > 0) row.Values[slot.Name] = result.Location;
        if (result.Warning.Length > 0) OwnedDialog.ShowMessage(this, result.Warning, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    void ButtonLink_Click(object? sender, EventArgs e)
    {
        var item = Selected(ListDecisions);
        if (item is null || item.Kind != "decision" || item.BaseName.Length == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("SlideFiles_NoSelection"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        // Confirming a link also clears any earlier rejection of the same title, keeping the two
        // collections exclusive.
        _confirmed[item.EventTitle] = item.BaseName;
        _rejected.RemoveAll(title => string.Equals(title, item.EventTitle, StringComparison.OrdinalIgnoreCase));
        Rebuild();
    }

    void ButtonNew_Click(object? sender, EventArgs e)
    {
        var item = Selected(ListDecisions);
        if (item is null || item.Kind != "decision" || item.EventTitle.Length == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("SlideFiles_NoSelection"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        // Rejecting is the reverse of linking. The title is added once, case-insensitively, and
        // its confirmed link is removed.
        if (!_rejected.Any(title => string.Equals(title, item.EventTitle, StringComparison.OrdinalIgnoreCase))) _rejected.Add(item.EventTitle);
        _confirmed.Remove(item.EventTitle);
        Rebuild();
    }

    void ButtonHelp_Click(object? sender, EventArgs e)
    {
        FormGeneralHelp.Show(this, Text, Strings.Get("SlideFiles_Help"), "Announcements");
    }

    void ButtonClose_Click(object? sender, EventArgs e) => Close();

    /// <summary>The Announcements review dialog shows one rendered slide at a time.</summary>
    void Review()
    {
        // The list is fixed before the loop starts, so clearing Included during the review does
        // not shift the indexes.
        var visible = _plan.Slides.Where(slide => slide.Included).ToList();
        var index = 0;
        while (index < visible.Count)
        {
            var slide = visible[index];
            // The check runs on every pass, so a slide that is edited or redone is asked about
            // again.
            if (SermonDateMismatch(slide))
            {
                var choice = FormPromptResponse.Show(
                    Text,
                    SermonDateWarning(),
                    Strings.Get("SlideFiles_UseAnyway"),
                    false,
                    "",
                    Strings.Get("SlideFiles_SkipSlide"),
                    false,
                    "",
                    false,
                    this,
                    true,
                    false,
                    "",
                    "",
                    "",
                    "",
                    false,
                    false);
                // Any answer other than "use anyway", including dismissing the prompt, excludes
                // the slide and moves on.
                if (!string.Equals(choice, Strings.Get("SlideFiles_UseAnyway"), StringComparison.Ordinal))
                {
                    slide.Included = false;
                    index++;
                    continue;
                }
            }

            var text = slide.Title + "\n" + slide.Body;
            using var dialog = new FormAnnouncementSlideReview(
                UpcomingEventSlideArt.RenderCard(text),
                string.Format(CultureInfo.CurrentCulture, Strings.Get("SlideFiles_Position"), index + 1, visible.Count),
                slide.Body);
            OwnedDialog.ShowDialogInFront(this, dialog);
            // Use and Skip advance the index. Edit replaces the body and stays on the same index,
            // so the edited slide is shown again. Redo re-renders the same slide. Any other result
            // leaves the method without saving the manifest or rebuilding.
            switch (dialog.Result.Action)
            {
                case AnnouncementSlideReviewAction.Use: index++; break;
                case AnnouncementSlideReviewAction.Skip: slide.Included = false; index++; break;
                case AnnouncementSlideReviewAction.Edit:
                    slide.Body = dialog.Result.EditedText;
                    break;
                case AnnouncementSlideReviewAction.Redo: break;
                default: return;
            }
        }
        // The manifest is saved before the rebuild, so the new plan is built against this review's
        // outcome as its prior deck.
        SaveManifest();
        Rebuild();
    }

    /// <summary>
    /// Returns an empty string when no sermon date is known. It is only called after
    /// SermonDateMismatch has returned true.
    /// </summary>
    string SermonDateWarning() => _sermon is { Date: { } sermonDate }
        ? SlideTexts.SermonDate(
            sermonDate.ToString("MMM d", CultureInfo.CurrentCulture),
            _target.ToString("MMM d", CultureInfo.CurrentCulture))
        : string.Empty;

    bool SermonDateMismatch(SlideDeckSlide slide)
    {
        // There is no mismatch when the sermon date is unknown or falls on the target Sunday.
        if (_sermon is not { Date: { } sermonDate } || sermonDate.Date == _target.Date) return false;
        var warning = SlideTexts.SermonDate(
            sermonDate.ToString("MMM d", CultureInfo.CurrentCulture),
            _target.ToString("MMM d", CultureInfo.CurrentCulture));
        // The slide is flagged only when its warnings contain this exact text. The formatting here
        // must therefore produce the same string as the warning stored on the slide.
        return slide.Warnings.Contains(warning);
    }

    void SaveManifest()
    {
        var documents = new Dictionary<string, string>(StringComparer.Ordinal);
        // Records a content hash for each descriptor whose file still exists. If two descriptors
        // share a base name, the later one's hash is kept.
        foreach (var descriptor in _descriptors)
            if (descriptor.Path.Length > 0 && File.Exists(descriptor.Path))
                documents[descriptor.BaseName] = SlideDeckManifestFile.Hash(File.ReadAllText(descriptor.Path));
        // Only I/O failures are swallowed. A failed save simply leaves the previous manifest in
        // place for later builds.
        try { SlideDeckManifestFile.Save(SlideDeckPlanner.ToManifest(_plan, documents), _target); }
        catch (IOException) { }
    }

    void CopyStarter(SlideDocument? chosen)
    {
        // Starters without a file path cannot be copied, so they are filtered out before the first
        // one is picked as the default.
        var starters = SlideLibrary.LoadStarter(_purpose).Where(item => item.Descriptor.Path.Length > 0).ToList();
        var picked = chosen ?? starters.FirstOrDefault();
        if (picked is null)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("SlideFiles_NoStarter"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        // Cancelling the name prompt returns without copying anything.
        if (!FormPromptResponse.TryText(Text, Strings.Get("SlideFiles_CopyName"), Strings.Get("SlideFiles_ButtonCopy_Text"), Strings.Get("SlideFiles_ButtonClose_Text"), this, out var name)) return;
        if (!SlideFileName.IsBaseName(name))
        {
            OwnedDialog.ShowMessage(this, SlideTexts.BadFileName(), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        var copied = SlideLibrary.CopyIntoPurpose(picked.Descriptor.Path, _purpose, name);
        // An empty result path means the copy failed. The lists are rebuilt whether or not the
        // copy succeeded.
        if (copied.Length == 0) OwnedDialog.ShowMessage(this, SlideTexts.BadFileName(), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        Rebuild();
    }

    void Rebuild()
    {
        // Returns at once when a build is already running. The finally block resets the flag even
        // when the demo path returns early.
        if (_filling) return;
        _filling = true;
        try
        {
            if (DemoCaptureMinistry.IsApplied)
            {
                FillGraceSlideSample();
                return;
            }
            var loaded = SlideLibrary.LoadPurpose(_purpose).ToList();
            _descriptors = loaded.Where(item => item.IsUsable).Select(item => item.Descriptor).ToList();
            var usingStarters = false;
            // When the purpose folder has no usable documents, the starter library is used
            // instead.
            if (_descriptors.Count == 0)
            {
                _descriptors = SlideLibrary.LoadStarter(_purpose).Where(item => item.IsUsable).Select(item => item.Descriptor).ToList();
                usingStarters = true;
            }
            _plan = SlideDeckPlanner.Build(new SlideDeckRequest
            {
                TargetSunday = _target,
                CalendarWeeks = (int)NumericWeeks.Value,
                Purpose = _purpose,
                Descriptors = _descriptors,
                Prior = SlideDeckManifestFile.Latest(_purpose),
                Events = LoadEvents(),
                Answers = _answers,
                Sermon = _sermon,
                SeniorPastor = _pastor,
                Readd = _readd,
                Confirmed = _confirmed,
                Rejected = _rejected,
            });

            ListDeck.Items.Clear();
            ListDropped.Items.Clear();
            ListDecisions.Items.Clear();
            foreach (var slide in _plan.Slides)
                ListDeck.Items.Add(new ListItem { Kind = "deck", BaseName = slide.BaseName, Title = slide.Title });
            foreach (var slide in _plan.Dropped)
                ListDropped.Items.Add(new ListItem { Kind = "dropped", BaseName = slide.BaseName, Title = slide.Title });
            // Only in the starter fallback, each unusable purpose document appears in the dropped
            // list. Its first error message is shown, or its base name when it has no error.
            if (usingStarters)
                foreach (var document in loaded.Where(item => !item.IsUsable))
                {
                    var reason = document.Issues.FirstOrDefault(issue => issue.IsError)?.Message ?? document.Descriptor.BaseName;
                    ListDropped.Items.Add(new ListItem { Kind = "problem", Title = reason });
                }
            foreach (var decision in _plan.Decisions)
            {
                // A new event shows only its title. A matched event shows the title and the slide
                // name it would use.
                var title = decision.IsNew ? decision.EventTitle : decision.EventTitle + " — " + decision.SlideName;
                ListDecisions.Items.Add(new ListItem { Kind = "decision", BaseName = decision.BaseName, EventTitle = decision.EventTitle, Title = title });
            }
        }
        finally
        {
            _filling = false;
        }
    }

    /// <summary>
    /// Fills the lists with fixed sample rows and leaves _plan unchanged. The rows have no base
    /// names or event titles, so the action buttons report that nothing is selected.
    /// </summary>
    void FillGraceSlideSample()
    {
        ListDeck.Items.Clear();
        ListDropped.Items.Clear();
        ListDecisions.Items.Clear();
        ListDeck.Items.Add(new ListItem { Kind = "deck", BaseName = "grace-welcome", Title = "grace-welcome" });
        ListDeck.Items.Add(new ListItem { Kind = "deck", BaseName = "example-choir", Title = "example-choir" });
        ListDecisions.Items.Add(new ListItem { Kind = "decision", Title = "grace-lunching-together" });
        ListDecisions.Items.Add(new ListItem { Kind = "decision", Title = "example-deacon-of-the-month.pptx" });
        ListDecisions.Items.Add(new ListItem { Kind = "decision", Title = "example-nursery.pptx" });
    }

    /// <summary>
    /// Any failure yields an empty event list, so the plan is still built, just without calendar
    /// events.
    /// </summary>
    IReadOnlyList<SlideCalendarEvent> LoadEvents()
    {
        try
        {
            return FormAnnouncements.LoadUpcomingEventSlides(_target)
                .Select(item => new SlideCalendarEvent { Title = item.Title, When = item.When, Location = string.Empty })
                .ToList();
        }
        catch (Exception) { return Array.Empty<SlideCalendarEvent>(); }
    }

    /// <summary>
    /// Tries the notes saved for the target date first, then the newest saved notes. Any exception,
    /// or no readable notes, gives null, and the plan is built without sermon facts.
    /// </summary>
    static SlideSermonFacts? TrySermon(DateTime target)
    {
        try
        {
            var store = SermonNotesStore.ForActiveChurch();
            if (store.TryGet(target, out var raw))
            {
                var text = SermonText.From(target, raw);
                if (text is not null) return ToFacts(text, target);
            }
            if (store.TryNewest(out var stored, out var saved))
            {
                var text = SermonText.From(stored, saved);
                if (text is not null) return ToFacts(text, stored);
            }
        }
        catch (Exception) { }
        return null;
    }

    /// <summary>
    /// The date written inside the notes wins over the date they were stored under. With the
    /// newest-notes fallback this can be a different Sunday, which is what the review's date
    /// warning detects.
    /// </summary>
    static SlideSermonFacts ToFacts(SermonText text, DateTime stored)
    {
        return new SlideSermonFacts
        {
            Title = text.Title,
            Verses = text.Scripture,
            Speaker = text.Speaker,
            Date = text.ServiceDate ?? stored,
        };
    }

    static string PastorName()
    {
        try { return ChurchTenantService.Instance.SeniorPastorName ?? string.Empty; }
        catch (Exception) { return string.Empty; }
    }

    /// <summary>
    /// Returns null when nothing is selected or the selected row is not a ListItem.
    /// </summary>
    static ListItem? Selected(ListBox list) => list.SelectedItem as ListItem;

    /// <summary>
    /// The next Sunday, where a same-day Sunday counts as today. The announcement
    /// slides belong to the service that is coming, so running this during the
    /// week targets the coming weekend rather than the one just past.
    /// </summary>
    static DateTime NextSunday(DateTime today)
    {
        // For a Wednesday: (0 - 3 + 7) % 7 = 4 days ahead. A Saturday gives 1 and a Sunday gives
        // 0.
        var ahead = ((int)DayOfWeek.Sunday - (int)today.DayOfWeek + 7) % 7;
        return today.Date.AddDays(ahead);
    }

    /// <summary>
    /// The body panel is added to Controls before both bars. WinForms docks from the end of the
    /// collection, so the header and bottom bar take their edges first and the Fill panel gets the
    /// space in between.
    /// </summary>
    void InitializeComponent()
    {
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        ButtonFill = new RockPillButton();
        ButtonReview = new RockPillButton();
        ButtonCopy = new RockPillButton();
        ButtonReadd = new RockPillButton();
        ButtonTemplate = new RockPillButton();
        ButtonPicture = new RockPillButton();
        ButtonLink = new RockPillButton();
        ButtonNew = new RockPillButton();
        LabelWeeks = new Label();
        NumericWeeks = new NumericUpDown();
        LabelDeck = new Label();
        LabelDropped = new Label();
        LabelDecisions = new Label();
        ListDeck = new ListBox();
        ListDropped = new ListBox();
        ListDecisions = new ListBox();
        LabelDeveloper = new Label();
        RockBottomBar = new RockBottomBar();
        ButtonHelp = new RockPillButton();
        ButtonClose = new RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        ((ISupportInitialize)NumericWeeks).BeginInit();
        RockBottomBar.SuspendLayout();
        SuspendLayout();

        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(1160, 64);
        RockHeaderBar.TabIndex = 0;

        LabelBrand.Font = new Font("Segoe UI Semibold", 16f);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.Text = Strings.Get("SlideFiles_Brand");
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;

        LabelPageTitle.Font = new Font("Segoe UI Semibold", 18f);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(260, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(880, 36);
        LabelPageTitle.Text = Strings.Get("SlideFiles_LabelPageTitle_Text");
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(ButtonFill);
        PanelBody.Controls.Add(ButtonReview);
        PanelBody.Controls.Add(ButtonCopy);
        PanelBody.Controls.Add(ButtonReadd);
        PanelBody.Controls.Add(ButtonTemplate);
        PanelBody.Controls.Add(ButtonPicture);
        PanelBody.Controls.Add(ButtonLink);
        PanelBody.Controls.Add(ButtonNew);
        PanelBody.Controls.Add(LabelWeeks);
        PanelBody.Controls.Add(NumericWeeks);
        PanelBody.Controls.Add(LabelDeck);
        PanelBody.Controls.Add(LabelDropped);
        PanelBody.Controls.Add(LabelDecisions);
        PanelBody.Controls.Add(ListDeck);
        PanelBody.Controls.Add(ListDropped);
        PanelBody.Controls.Add(ListDecisions);
        PanelBody.Controls.Add(LabelDeveloper);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(1160, 584);
        PanelBody.TabIndex = 1;

        ButtonFill.CenterText = true;
        ButtonFill.Font = new Font("Segoe UI Semibold", 12f);
        ButtonFill.IsPrimary = true;
        ButtonFill.Location = new Point(16, 16);
        ButtonFill.Name = "ButtonFill";
        ButtonFill.Size = new Size(252, 48);
        ButtonFill.Text = Strings.Get("SlideFiles_ButtonFill_Text");
        ButtonFill.Click += ButtonFill_Click;

        ButtonReview.CenterText = true;
        ButtonReview.Font = new Font("Segoe UI Semibold", 12f);
        ButtonReview.Location = new Point(16, 72);
        ButtonReview.Name = "ButtonReview";
        ButtonReview.Size = new Size(252, 48);
        ButtonReview.Text = Strings.Get("SlideFiles_ButtonReview_Text");
        ButtonReview.Click += ButtonReview_Click;

        ButtonCopy.CenterText = true;
        ButtonCopy.Font = new Font("Segoe UI Semibold", 12f);
        ButtonCopy.Location = new Point(16, 128);
        ButtonCopy.Name = "ButtonCopy";
        ButtonCopy.Size = new Size(252, 48);
        ButtonCopy.Text = Strings.Get("SlideFiles_ButtonCopy_Text");
        ButtonCopy.Click += ButtonCopy_Click;

        ButtonReadd.CenterText = true;
        ButtonReadd.Font = new Font("Segoe UI Semibold", 12f);
        ButtonReadd.Location = new Point(16, 184);
        ButtonReadd.Name = "ButtonReadd";
        ButtonReadd.Size = new Size(252, 48);
        ButtonReadd.Text = Strings.Get("SlideFiles_ButtonReadd_Text");
        ButtonReadd.Click += ButtonReadd_Click;

        ButtonTemplate.CenterText = true;
        ButtonTemplate.Font = new Font("Segoe UI Semibold", 12f);
        ButtonTemplate.Location = new Point(16, 240);
        ButtonTemplate.Name = "ButtonTemplate";
        ButtonTemplate.Size = new Size(252, 48);
        ButtonTemplate.Text = Strings.Get("SlideFiles_ButtonTemplate_Text");
        ButtonTemplate.Click += ButtonTemplate_Click;

        ButtonPicture.CenterText = true;
        ButtonPicture.Font = new Font("Segoe UI Semibold", 12f);
        ButtonPicture.Location = new Point(16, 296);
        ButtonPicture.Name = "ButtonPicture";
        ButtonPicture.Size = new Size(252, 48);
        ButtonPicture.Text = Strings.Get("SlideFiles_ButtonPicture_Text");
        ButtonPicture.Click += ButtonPicture_Click;

        ButtonLink.CenterText = true;
        ButtonLink.Font = new Font("Segoe UI Semibold", 12f);
        ButtonLink.Location = new Point(16, 352);
        ButtonLink.Name = "ButtonLink";
        ButtonLink.Size = new Size(252, 48);
        ButtonLink.Text = Strings.Get("SlideFiles_ButtonLink_Text");
        ButtonLink.Click += ButtonLink_Click;

        ButtonNew.CenterText = true;
        ButtonNew.Font = new Font("Segoe UI Semibold", 12f);
        ButtonNew.Location = new Point(16, 408);
        ButtonNew.Name = "ButtonNew";
        ButtonNew.Size = new Size(252, 48);
        ButtonNew.Text = Strings.Get("SlideFiles_ButtonNew_Text");
        ButtonNew.Click += ButtonNew_Click;

        LabelWeeks.Font = new Font("Segoe UI", 12f);
        LabelWeeks.ForeColor = RockTheme.Label;
        LabelWeeks.Location = new Point(16, 468);
        LabelWeeks.Name = "LabelWeeks";
        LabelWeeks.Size = new Size(160, 28);
        LabelWeeks.Text = Strings.Get("SlideFiles_LabelWeeks_Text");

        NumericWeeks.Font = new Font("Segoe UI", 14f);
        NumericWeeks.Location = new Point(180, 466);
        NumericWeeks.Name = "NumericWeeks";
        NumericWeeks.Size = new Size(72, 32);
        NumericWeeks.ValueChanged += NumericWeeks_ValueChanged;

        LabelDeck.Font = new Font("Segoe UI Semibold", 14f);
        LabelDeck.ForeColor = RockTheme.Label;
        LabelDeck.Location = new Point(284, 12);
        LabelDeck.Name = "LabelDeck";
        LabelDeck.Size = new Size(270, 28);
        LabelDeck.Text = Strings.Get("SlideFiles_LabelDeck_Text");

        LabelDropped.Font = new Font("Segoe UI Semibold", 14f);
        LabelDropped.ForeColor = RockTheme.Label;
        LabelDropped.Location = new Point(570, 12);
        LabelDropped.Name = "LabelDropped";
        LabelDropped.Size = new Size(270, 28);
        LabelDropped.Text = Strings.Get("SlideFiles_LabelDropped_Text");

        LabelDecisions.Font = new Font("Segoe UI Semibold", 14f);
        LabelDecisions.ForeColor = RockTheme.Label;
        LabelDecisions.Location = new Point(856, 12);
        LabelDecisions.Name = "LabelDecisions";
        LabelDecisions.Size = new Size(280, 28);
        LabelDecisions.Text = Strings.Get("SlideFiles_LabelDecisions_Text");

        ListDeck.Font = new Font("Segoe UI", 12f);
        ListDeck.Location = new Point(284, 44);
        ListDeck.Name = "ListDeck";
        ListDeck.Size = new Size(270, 430);

        ListDropped.Font = new Font("Segoe UI", 12f);
        ListDropped.Location = new Point(570, 44);
        ListDropped.Name = "ListDropped";
        ListDropped.Size = new Size(270, 430);

        ListDecisions.Font = new Font("Segoe UI", 12f);
        ListDecisions.Location = new Point(856, 44);
        ListDecisions.Name = "ListDecisions";
        ListDecisions.Size = new Size(280, 430);

        LabelDeveloper.Font = new Font("Segoe UI", 12f);
        LabelDeveloper.ForeColor = RockTheme.Label;
        LabelDeveloper.Location = new Point(284, 490);
        LabelDeveloper.Name = "LabelDeveloper";
        LabelDeveloper.Size = new Size(840, 48);
        LabelDeveloper.Text = Strings.Get("SlideFiles_LabelDeveloper_Text");

        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Location = new Point(0, 648);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(1160, 72);
        RockBottomBar.TabIndex = 2;

        ButtonHelp.CenterText = true;
        ButtonHelp.Font = new Font("Segoe UI Semibold", 15f);
        ButtonHelp.IsDanger = true;
        ButtonHelp.Location = new Point(868, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.Size = new Size(120, 48);
        ButtonHelp.Text = Strings.Get("SlideFiles_ButtonHelp_Text");
        ButtonHelp.Click += ButtonHelp_Click;

        ButtonClose.CenterText = true;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15f);
        ButtonClose.IsLight = true;
        ButtonClose.Location = new Point(1000, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new Size(140, 48);
        ButtonClose.Text = Strings.Get("SlideFiles_ButtonClose_Text");
        ButtonClose.Click += ButtonClose_Click;

        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        ClientSize = new Size(1160, 720);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormSlideFiles";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.Get("SlideFiles_Form_Text");
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        ((ISupportInitialize)NumericWeeks).EndInit();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }

    /// <summary>One row of the three lists. The list shows Title; Kind and BaseName route clicks.</summary>
    sealed class ListItem
    {
        /// <summary>
        /// "deck", "dropped", "problem" or "decision"; the handlers compare against these exact
        /// strings.
        /// </summary>
        public string Kind { get; init; } = string.Empty;
        public string BaseName { get; init; } = string.Empty;
        /// <summary>
        /// Set only on decision rows, where it keys _confirmed and _rejected.
        /// </summary>
        public string EventTitle { get; init; } = string.Empty;
        public string Title { get; init; } = string.Empty;
        public override string ToString() => Title;
    }
}
