/*
 * Builds the presenter window and puts its starting state in place. The field initializers set the
 * auto-follow state, the display id lists, the PDF tick cache and the deck-watch collections. The
 * constructor copies the line list and paths, creates the labels, combo boxes, pill buttons,
 * numeric boxes, slide boards and the splitter, and routes their events to handler methods in this
 * partial class. It then adds the controls to the form and sets `_chromeReady`. Last, it hooks the
 * deck-watch timer, handle creation and close-time teardown, and fills, lays out and starts the
 * columns in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.Win32;
using PdfiumViewer;
using PrineZo.UI;
using Cursors = System.Windows.Forms.Cursors;
using Panel = System.Windows.Forms.Panel;

namespace PrineZo;

/// <summary>
/// One open screen for the whole show: the song order, the stage monitor, and the room display.
/// The order drives everything; preview does not change the room.
/// </summary>
internal sealed partial class FormPresenterService : Form, IPresenterSurface
{
    /// <summary>
    /// Readonly, so one session object serves the form's whole life; only its contents can change.
    /// </summary>
    readonly PresenterAutoFollowSession _followSession = new();
    /// <summary>
    /// Not readonly, unlike the session above, so the whole settings object can be replaced rather
    /// than only edited.
    /// </summary>
    PresenterAutoFollowSettings _followSettings = new();
    /// <summary>
    /// Readonly builder: the reference stays fixed while its text is cleared and appended to in
    /// place.
    /// </summary>
    readonly StringBuilder _heard = new();
    /// <summary>
    /// Starts at -2, which, like the -1 starting values below it, lies outside any list index, so
    /// no real item or slide position can equal a starting value.
    /// </summary>
    int _followItem = -2;
    int _followSlide = -1;
    int _followPaintLine = -1;
    int _followExpectLine = -1;
    /// <summary>
    /// The follow state starts under the "listening" key before any audio work has run.
    /// </summary>
    string _followStateKey = "listening";
    /// <summary>
    /// Why Auto did or did not move, so the operator sees end of song, cut off, or no confident
    /// line under the status line.
    /// </summary>
    FollowCompletion _completion = FollowCompletion.None;
    /// <summary>
    /// Starts empty rather than null, so it can be read before anything has been stored.
    /// </summary>
    string _followLatest = string.Empty;
    /// <summary>
    /// Readonly and cancelled in the FormClosed handler. A CancellationTokenSource stays cancelled
    /// once cancelled, so the form has one cancellation point for its lifetime.
    /// </summary>
    readonly CancellationTokenSource _layoutReads = new();
    /// <summary>
    /// Not readonly, so the gate can be swapped for a new instance with other arguments.
    /// </summary>
    StagePedalGate _pedalGate = new(true, 500);
    readonly List<string> _displayIds = new();
    readonly List<string> _stageIds = new();
    /// <summary>
    /// Black until some other code assigns a different fade colour.
    /// </summary>
    Color _fadeColor = Color.Black;
    /// <summary>
    /// Placeholder only; the constructor replaces it with the slide loaded from `FallbackPath()`
    /// before the fade box is set from it.
    /// </summary>
    PresenterFallbackSlide _fallbackSlide = new();
    /// <summary>
    /// Starts empty rather than null.
    /// </summary>
    string _pdfAgainReason = string.Empty;
    /// <summary>
    /// Keys compare without regard to letter case, so two spellings of the same path differing only
    /// in case share one entry and one tick value.
    /// </summary>
    readonly Dictionary<string, long> _seenPdfTicks = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// The watchers kept here are torn down through `StopDeckWatch()` when the form closes.
    /// </summary>
    readonly List<FileSystemWatcher> _deckWatchers = new();
    /// <summary>
    /// Case-insensitive set, so a change reported twice for the same name, or under two casings, is
    /// held once until the deck-watch timer drains it through `ApplyDeckChanges()`.
    /// </summary>
    readonly HashSet<string> _deckChanges = new(StringComparer.OrdinalIgnoreCase);
    string _operatorMessage = string.Empty;
    /// <summary>
    /// -2 while nothing is shown; the preview and redraw fields below start at -1, so none of them
    /// equals a real index at startup.
    /// </summary>
    int _shownItem = -2;
    int _previewItem = -1;
    int _sharedDrawAgainItem = -1;
    /// <summary>
    /// One small bar per group, repainted by the same meter beat the mix column listens to.
    /// </summary>
    readonly PresenterLoadBars _loadBars = new();
    readonly PresenterLoadProbe _loadProbe = new();

    /// <summary>
    /// The caller may pass null for lines, and serviceName is optional. All other arguments are
    /// stored as given.
    /// </summary>
    FormPresenterService(IReadOnlyList<PresenterLine> lines, string choicePath, string stageChoicePath, DateTime? serviceStart,
        string? serviceName = null)
    {
        // A null list becomes an empty one. Either way the items are copied into a new list, so
        // later changes to the caller's list do not reach `_lines`.
        _lines = new List<PresenterLine>(lines ?? Array.Empty<PresenterLine>());
        _choicePath = choicePath;
        _stageChoicePath = stageChoicePath;
        // The stage open path is derived from the stage choice path rather than passed in
        // separately.
        _stageOpenPath = StageOpenMemory.Beside(stageChoicePath);
        _serviceStart = serviceStart;
        // Null becomes an empty string here, so `StageLayoutFollow` and the stage layout dialog
        // always get a non-null service name.
        _serviceName = serviceName ?? string.Empty;
        _layouts = new StageLayoutFollow(_serviceName);
        Name = "FormPresenterService";
        Text = Strings.Get("Presenter_Window");
        Font = new Font("Segoe UI", 12F);
        BackColor = Color.White;
        ForeColor = Color.Black;
        // With `Manual`, WinForms places the form at its `Location` property rather than centring
        // it or using the default position.
        StartPosition = FormStartPosition.Manual;
        FormBorderStyle = FormBorderStyle.Sizable;
        MinimizeBox = true;
        MaximizeBox = true;
        // With `KeyPreview`, the form receives key events before the focused child control does.
        KeyPreview = true;

        _title = new Label
        {
            Name = "LabelPresenterTitle",
            Text = Strings.Get("Presenter_Window"),
            Font = new Font("Segoe UI Semibold", 16F),
            ForeColor = Color.Black,
            BackColor = Color.White,
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft,
        };
        _displayLabel = new Label
        {
            Name = "LabelPresenterDisplay",
            Text = Strings.Get("Presenter_Display"),
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.Black,
            BackColor = Color.White,
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft,
        };
        // `DropDownList` stops typed entries, so only listed displays can be picked. With
        // `IntegralHeight` off, the drop-down height need not be a whole number of rows.
        _displays = new ComboBox
        {
            Name = "ComboPresenterDisplay",
            DropDownStyle = ComboBoxStyle.DropDownList,
            Font = new Font("Segoe UI", 12F),
            ForeColor = Color.Black,
            BackColor = Color.White,
            IntegralHeight = false,
        };
        LorleVelToolTips.Set(_displays, "Presenter_Display_ToolTip");
        // Fires on any selection change, including changes made in code, such as the
        // `FillDisplays()` call at the end of the constructor.
        _displays.SelectedIndexChanged += (_, _) => DisplayChanged();
        // Hidden at start and shown only when code sets it visible. It shares the amber back
        // colour used by the other notices in this window.
        _missing = new Label
        {
            Name = "LabelPresenterDisplayMissing",
            Text = Strings.Get("Presenter_DisplayMissing"),
            Font = new Font("Segoe UI", 11F),
            ForeColor = Color.Black,
            BackColor = Color.FromArgb(255, 210, 63),
            AutoSize = false,
            Visible = false,
            TextAlign = ContentAlignment.MiddleLeft,
        };
        // No text is set here, unlike `_missing`. The note stays hidden until code fills and shows
        // it.
        _windowNote = new Label
        {
            Name = "LabelPresenterWindowNote",
            Font = new Font("Segoe UI", 11F),
            ForeColor = Color.Black,
            BackColor = Color.FromArgb(255, 210, 63),
            AutoSize = false,
            Visible = false,
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(8, 4, 8, 4),
        };
        _stageLabel = new Label
        {
            Name = "LabelStageDisplay",
            Text = Strings.Get("Stage_Monitor"),
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.Black,
            BackColor = Color.White,
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft,
        };
        _stageDisplays = new ComboBox
        {
            Name = "ComboStageDisplay",
            DropDownStyle = ComboBoxStyle.DropDownList,
            Font = new Font("Segoe UI", 12F),
            ForeColor = Color.Black,
            BackColor = Color.White,
            IntegralHeight = false,
        };
        LorleVelToolTips.Set(_stageDisplays, "Stage_Monitor_ToolTip");
        _stageDisplays.SelectedIndexChanged += (_, _) => StageDisplayChanged();
        _stageToggle = new UI.RockPillButton
        {
            Name = "ButtonStageToggle",
            Text = Strings.Get("Stage_Show"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
        };
        LorleVelToolTips.Set(_stageToggle, "Stage_Show_ToolTip");
        PaintNavigation(_stageToggle);
        _stageToggle.Click += (_, _) => ToggleStage();
        _stageLayout = new UI.RockPillButton
        {
            Name = "ButtonStageLayout",
            Text = Strings.Get("Stage_LayoutButton"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
        };
        LorleVelToolTips.Set(_stageLayout, "Stage_LayoutButton_ToolTip");
        PaintNavigation(_stageLayout);
        // The stage layout dialog is opened with this form and the current service name.
        _stageLayout.Click += (_, _) => FormStageLayout.Show(this, _serviceName);
        // The stage twin of `_missing`: hidden and amber until needed.
        _stageMissing = new Label
        {
            Name = "LabelStageDisplayMissing",
            Text = Strings.Get("Stage_DisplayMissing"),
            Font = new Font("Segoe UI", 11F),
            ForeColor = Color.Black,
            BackColor = Color.FromArgb(255, 210, 63),
            AutoSize = false,
            Visible = false,
            TextAlign = ContentAlignment.MiddleLeft,
        };
        // The operator's stage message is typed here. The two buttons below show it or clear it.
        _messageBox = new TextBox
        {
            Name = "TextStageMessage",
            Font = new Font("Segoe UI", 12F),
            ForeColor = Color.Black,
            BackColor = Color.White,
            BorderStyle = BorderStyle.FixedSingle,
        };
        LorleVelToolTips.Set(_messageBox, "Stage_Message_ToolTip");
        _showMessage = new UI.RockPillButton
        {
            Name = "ButtonStageShowMessage",
            Text = Strings.Get("Stage_ShowMessage"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
        };
        LorleVelToolTips.Set(_showMessage, "Stage_ShowMessage_ToolTip");
        PaintSave(_showMessage);
        _showMessage.Click += (_, _) => ShowOperatorMessage();
        _clearMessage = new UI.RockPillButton
        {
            Name = "ButtonStageClearMessage",
            Text = Strings.Get("Stage_ClearMessage"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
        };
        LorleVelToolTips.Set(_clearMessage, "Stage_ClearMessage_ToolTip");
        PaintClear(_clearMessage);
        _clearMessage.Click += (_, _) => ClearOperatorMessage();
        // `LiveOnly` is set to true for the order board used in this window.
        _order = new WorshipOrderBoard { Name = "ListPresenterItems", LiveOnly = true };
        LorleVelToolTips.Set(_order, "Presenter_List_ToolTip");
        // The middle column's own drop surface. Its hint sits above the slides; the well
        // holds no slide of its own.
        _slideWell = new Panel
        {
            Name = "PanelPresenterSlides",
            BackColor = Color.White,
        };
        _slideHint = new Label
        {
            Name = "LabelPresenterSlides",
            Text = Strings.Get("Presenter_SlidesHere"),
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.Black,
            BackColor = Color.White,
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(8, 4, 8, 4),
        };
        LorleVelToolTips.Set(_slideHint, "Presenter_SlidesHere_ToolTip");
        // The hint must be in the well before `UseSlideGrid` hands the well to the order board.
        _slideWell.Controls.Add(_slideHint);
        _order.UseSlideGrid(_slideWell);
        // Activating a card takes it live from its first slide; activating a slide takes that slide live.
        // The card's expand chevron fills the slide column beside the cards.
        _order.Expanded += OpenSlides;
        // The third argument marks which path called: `true` for a card (always slide 0) and
        // `false` for a chosen slide. For example, activating slide 3 of card 2 calls GoLive(2, 3,
        // false).
        _order.CardActivated += index => GoLive(index, 0, true);
        _order.SlideActivated += (index, slide) => GoLive(index, slide, false);
        _order.CardCommand += OnOrderCommand;
        // Dropped files are passed on only when the owner is a `FormWorshipPlanner` that is not
        // disposed; otherwise the drop does nothing.
        _order.FilesDropped += drop =>
        {
            if (Owner is FormWorshipPlanner board && !board.IsDisposed)
            {
                board.AssignPresenterBackground(drop, _order);
            }
        };
        // The planner fills the insert menus beside this card.
        _order.InsertMenus += (above, below) =>
        {
            if (Owner is FormWorshipPlanner board && !board.IsDisposed)
            {
                board.FillInsertMenusAt(above, below, _order.MenuIndex, this);
            }
        };
        _goLive = new UI.RockPillButton
        {
            Name = "ButtonPresenterGoLive",
            Text = Strings.Get("Presenter_GoLive"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
        };
        LorleVelToolTips.Set(_goLive, "Presenter_GoLive_ToolTip");
        PaintSave(_goLive);
        _goLive.Click += (_, _) => PressLive();
        // Stop starts disabled; it is not re-enabled anywhere in the constructor.
        _stop = new UI.RockPillButton
        {
            Name = "ButtonPresenterStop",
            Text = Strings.Get("Presenter_Stop"),
            CenterText = true,
            Enabled = false,
            Font = new Font("Segoe UI Semibold", 12F),
        };
        LorleVelToolTips.Set(_stop, "Presenter_Stop_ToolTip");
        PaintClear(_stop);
        _stop.Click += (_, _) => StopShow();
        _previous = new UI.RockPillButton
        {
            Name = "ButtonPresenterPrevious",
            Text = Strings.Get("Presenter_Previous"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
        };
        LorleVelToolTips.Set(_previous, "Presenter_Previous_ToolTip");
        PaintNavigation(_previous);
        _previous.Click += (_, _) => StepPrevious();
        _next = new UI.RockPillButton
        {
            Name = "ButtonPresenterNext",
            Text = Strings.Get("Presenter_Next"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
        };
        LorleVelToolTips.Set(_next, "Presenter_Next_ToolTip");
        PaintNavigation(_next);
        _next.Click += (_, _) => StepNext();
        _black = new UI.RockPillButton
        {
            Name = "ButtonPresenterBlack",
            Text = Strings.Get("Presenter_Black"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
        };
        LorleVelToolTips.Set(_black, "Presenter_Black_ToolTip");
        PaintInfo(_black);
        // The operator cover is left first, then black is toggled. If `_program` is null, the
        // toggle is skipped, but the cover is still left.
        _black.Click += (_, _) => { LeaveOperatorCover(); _program?.ToggleBlack(); };
        _clear = new UI.RockPillButton
        {
            Name = "ButtonPresenterClear",
            Text = Strings.Get("Presenter_Clear"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
        };
        LorleVelToolTips.Set(_clear, "Presenter_Clear_ToolTip");
        PaintClear(_clear);
        // Same order as Black: leave the cover, then clear the program if there is one.
        _clear.Click += (_, _) => { LeaveOperatorCover(); _program?.Clear(); };
        _close = new UI.RockPillButton
        {
            Name = "ButtonPresenterClose",
            Text = Strings.Get("Presenter_Close"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
        };
        LorleVelToolTips.Set(_close, "Presenter_Close_ToolTip");
        PaintClear(_close);
        _close.Click += (_, _) => ConfirmClose();
        // The fade and fallback buttons set their own chrome face and fore colour instead of a
        // Paint helper, and keep a fixed colour for each action.
        _fadeBlack = new UI.RockPillButton
        {
            Name = "ButtonPresenterFadeBlack",
            Text = Strings.Get("Presenter_FadeBlack"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.White,
        };
        _fadeBlack.SetChromeFace(Color.FromArgb(15, 23, 42));
        LorleVelToolTips.Set(_fadeBlack, "Presenter_FadeBlack_ToolTip");
        _fadeBlack.Click += (_, _) => FadeBlack();
        _fadeWhite = new UI.RockPillButton
        {
            Name = "ButtonPresenterFadeWhite",
            Text = Strings.Get("Presenter_FadeWhite"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.Black,
        };
        _fadeWhite.SetChromeFace(Color.FromArgb(226, 232, 240));
        LorleVelToolTips.Set(_fadeWhite, "Presenter_FadeWhite_ToolTip");
        _fadeWhite.Click += (_, _) => FadeWhite();
        _fallback = new UI.RockPillButton
        {
            Name = "ButtonPresenterFallback",
            Text = Strings.Get("Presenter_Fallback"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.White,
        };
        _fallback.SetChromeFace(Color.FromArgb(109, 40, 217));
        LorleVelToolTips.Set(_fallback, "Presenter_Fallback_ToolTip");
        _fallback.Click += (_, _) => ToggleFallback();
        // The top copies call the same handlers as the lower buttons, so a press on either copy
        // has the same effect.
        _fadeBlackTop = new UI.RockPillButton
        {
            Name = "ButtonPresenterFadeBlackTop",
            Text = Strings.Get("Presenter_FadeBlack"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.White,
        };
        _fadeBlackTop.SetChromeFace(Color.FromArgb(15, 23, 42));
        LorleVelToolTips.Set(_fadeBlackTop, "Presenter_FadeBlack_ToolTip");
        _fadeBlackTop.Click += (_, _) => FadeBlack();
        _fadeWhiteTop = new UI.RockPillButton
        {
            Name = "ButtonPresenterFadeWhiteTop",
            Text = Strings.Get("Presenter_FadeWhite"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.Black,
        };
        _fadeWhiteTop.SetChromeFace(Color.FromArgb(226, 232, 240));
        LorleVelToolTips.Set(_fadeWhiteTop, "Presenter_FadeWhite_ToolTip");
        _fadeWhiteTop.Click += (_, _) => FadeWhite();
        _fallbackTop = new UI.RockPillButton
        {
            Name = "ButtonPresenterFallbackTop",
            Text = Strings.Get("Presenter_Fallback"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.White,
        };
        _fallbackTop.SetChromeFace(Color.FromArgb(109, 40, 217));
        LorleVelToolTips.Set(_fallbackTop, "Presenter_Fallback_ToolTip");
        _fallbackTop.Click += (_, _) => ToggleFallback();
        // The master Auto button has its own blue face. A click toggles master follow through
        // `ToggleMasterFollow()`.
        _autoFollowMaster = new UI.RockPillButton
        {
            Name = "ButtonPresenterAutoFollow",
            Text = Strings.Get("Presenter_AutoFollow"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.White,
        };
        _autoFollowMaster.SetChromeFace(Color.FromArgb(29, 78, 216));
        LorleVelToolTips.Set(_autoFollowMaster, "Presenter_AutoFollow_ToolTip");
        _autoFollowMaster.Click += (_, _) => ToggleMasterFollow();
        _autoReset = new UI.RockPillButton
        {
            Name = "ButtonPresenterAutoReset",
            Text = Strings.Get("Presenter_AutoFollowReset"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
        };
        PaintClear(_autoReset);
        LorleVelToolTips.Set(_autoReset, "Presenter_AutoFollowReset_ToolTip");
        _autoReset.Click += (_, _) => ResetSongFollow();
        _followDelayLabel = new Label
        {
            Name = "LabelPresenterFollowDelay",
            Text = Strings.Get("Presenter_FollowDelay"),
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.Black,
            BackColor = Color.White,
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft,
        };
        LorleVelToolTips.Set(_followDelayLabel, "Presenter_FollowDelay_ToolTip");
        // Whole seconds from 0 to 30, starting at 0. The handler is attached after `Value` is set,
        // so the starting value does not call `GlobalDelayChanged()`.
        _followDelaySeconds = new NumericUpDown
        {
            Name = "NumericPresenterFollowDelay",
            DecimalPlaces = 0,
            Increment = 1m,
            Minimum = 0m,
            Maximum = 30m,
            Value = 0m,
            Font = new Font("Segoe UI", 12F),
            ForeColor = Color.Black,
            BackColor = Color.White,
        };
        LorleVelToolTips.Set(_followDelaySeconds, "Presenter_FollowDelay_ToolTip");
        _followDelaySeconds.ValueChanged += (_, _) => GlobalDelayChanged();
        // Hidden at start, with a red back colour behind the stretched image.
        _liveSign = new PictureBox
        {
            Name = "PicturePresenterLiveSign",
            Image = Properties.Resources.Live,
            BackColor = Color.Red,
            SizeMode = PictureBoxSizeMode.StretchImage,
            Visible = false,
            TabStop = false,
        };
        _overrideLabel = new Label
        {
            Name = "LabelPresenterOverride",
            Text = Strings.Get("Presenter_OverrideLabel"),
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.Black,
            BackColor = Color.White,
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft,
        };
        LorleVelToolTips.Set(_overrideLabel, "Presenter_OverrideLabel_ToolTip");
        // Index 0 is Off and index 1 is Pause, in the order the items are added. No item is
        // selected in the constructor.
        _overrideMode = new ComboBox
        {
            Name = "ComboPresenterOverride",
            DropDownStyle = ComboBoxStyle.DropDownList,
            Font = new Font("Segoe UI", 12F),
            ForeColor = Color.Black,
            BackColor = Color.White,
        };
        _overrideMode.Items.Add(Strings.Get("Presenter_OverrideOff"));
        _overrideMode.Items.Add(Strings.Get("Presenter_OverridePause"));
        LorleVelToolTips.Set(_overrideMode, "Presenter_OverrideLabel_ToolTip");
        _overrideMode.SelectedIndexChanged += (_, _) => OverrideChanged();
        _editFallback = new UI.RockPillButton
        {
            Name = "ButtonPresenterEditFallback",
            Text = Strings.Get("Presenter_FallbackEdit"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
        };
        PaintNavigation(_editFallback);
        LorleVelToolTips.Set(_editFallback, "Presenter_FallbackEdit_ToolTip");
        _editFallback.Click += (_, _) => EditFallback();
        _liveLabel = new Label
        {
            Name = "LabelPresenterLive",
            Text = Strings.Get("Presenter_Live"),
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.Black,
            BackColor = Color.White,
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft,
        };
        _nextLabel = new Label
        {
            Name = "LabelPresenterNextPreview",
            Text = Strings.Get("Presenter_NextPreview"),
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.Black,
            BackColor = Color.White,
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft,
        };
        _fadeLabel = new Label
        {
            Name = "LabelPresenterFade",
            Text = Strings.Get("Presenter_FadeSeconds"),
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.Black,
            BackColor = Color.White,
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft,
        };
        // Tenths of a second from 0.1 to 5.0, starting at 0.8 until the fallback slide's saved
        // length replaces it a few steps later.
        _fadeSeconds = new NumericUpDown
        {
            Name = "NumericPresenterFade",
            DecimalPlaces = 1,
            Increment = 0.1m,
            Minimum = 0.1m,
            Maximum = 5.0m,
            Value = 0.8m,
            Font = new Font("Segoe UI", 12F),
            ForeColor = Color.Black,
            BackColor = Color.White,
        };
        LorleVelToolTips.Set(_fadeSeconds, "Presenter_FadeSeconds_ToolTip");
        _followMeter = new PresenterLevelMeter
        {
            Name = "MeterPresenterFollow",
            Font = new Font("Segoe UI Semibold", 12F),
            Visible = false,
        };
        LorleVelToolTips.Set(_followMeter, "Presenter_FollowMeter_ToolTip");
        _followState = new Label
        {
            Name = "LabelPresenterFollowState",
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.Black,
            BackColor = Color.FromArgb(255, 210, 63),
            BorderStyle = BorderStyle.FixedSingle,
            AutoSize = false,
            Visible = false,
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(8, 4, 8, 4),
        };
        LorleVelToolTips.Set(_followState, "Presenter_FollowState_ToolTip");
        _followHeard = new Label
        {
            Name = "LabelPresenterFollowHeard",
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.Black,
            BackColor = Color.FromArgb(255, 210, 63),
            BorderStyle = BorderStyle.FixedSingle,
            AutoSize = false,
            Visible = false,
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(8, 4, 8, 4),
        };
        LorleVelToolTips.Set(_followHeard, "Presenter_FollowHeard_ToolTip");
        // The live board sets `OperatorLiveFrame`. The preview board below instead turns off
        // background video playback.
        _liveBoard = new PresenterSlideBoard
        {
            Name = "BoardPresenterLive",
            OperatorLiveFrame = true,
        };
        // Double-clicking the preview takes it live.
        _nextBoard = new PresenterSlideBoard
        {
            Name = "BoardPresenterNext",
            PlayBackgroundVideo = false,
        };
        // The hand cursor marks the preview as clickable; a double-click runs `TakePreviewLive()`.
        _nextBoard.Cursor = System.Windows.Forms.Cursors.Hand;
        _nextBoard.DoubleClick += (_, _) => TakePreviewLive();
        LorleVelToolTips.Set(_nextBoard, "Presenter_PreviewGoLive_ToolTip");
        // Draggable divider between the order column and the live/preview pair.
        // Width persists via PresenterOrderWidth.
        _splitter = new Panel
        {
            Name = "SplitterPresenterColumns",
            BackColor = Color.Black,
            Cursor = Cursors.SizeWE,
            TabStop = false,
        };
        // Drag handling is split across down, move and up handlers, so a drag is one press, any
        // number of moves and one release.
        _splitter.MouseDown += (_, args) => SplitterDown(args);
        _splitter.MouseMove += (_, args) => SplitterMove(args);
        _splitter.MouseUp += (_, args) => SplitterUp(args);
        _splitter.Paint += (_, args) => PaintSplitter(args);
        LorleVelToolTips.Set(_splitter, "Presenter_ColumnSplitter_ToolTip");
        // The fallback slide is loaded before the fade box is set, because the box takes its
        // starting length from this slide.
        _fallbackSlide = PresenterFallbackStore.Load(FallbackPath());
        // Milliseconds are clamped by `PresenterFade`, then turned into seconds. For example, if
        // Clamp returns 1500, this gives 1.5. The next line clamps again to the box range, so
        // 12000 would end at 5.0 and 50 at 0.1.
        var seconds = (decimal)PresenterFade.Clamp(_fallbackSlide.FadeMilliseconds) / 1000m;
        _fadeSeconds.Value = Math.Clamp(seconds, _fadeSeconds.Minimum, _fadeSeconds.Maximum);
        // The operator's own length is remembered on change.
        _fadeSeconds.ValueChanged += (_, _) => RememberFadeLength();
        // Amber status line, created after the fade setup and before the controls are added to the
        // form.
        _status = new Label
        {
            Name = "LabelPresenterStatus",
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.Black,
            BackColor = Color.FromArgb(255, 210, 63),
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(8, 4, 8, 4),
        };
        // The order of these Add calls sets the Controls collection order, which WinForms uses as
        // z-order where controls overlap: earlier entries are drawn in front of later ones.
        Controls.Add(_title);
        Controls.Add(_displayLabel);
        Controls.Add(_displays);
        Controls.Add(_missing);
        Controls.Add(_windowNote);
        Controls.Add(_stageLabel);
        Controls.Add(_stageDisplays);
        Controls.Add(_stageToggle);
        Controls.Add(_stageLayout);
        Controls.Add(_stageMissing);
        Controls.Add(_order);
        Controls.Add(_slideWell);
        Controls.Add(_splitter);
        Controls.Add(_messageBox);
        Controls.Add(_showMessage);
        Controls.Add(_clearMessage);
        Controls.Add(_goLive);
        Controls.Add(_stop);
        Controls.Add(_previous);
        Controls.Add(_next);
        Controls.Add(_black);
        Controls.Add(_clear);
        Controls.Add(_fadeBlack);
        Controls.Add(_fadeWhite);
        Controls.Add(_fallback);
        Controls.Add(_editFallback);
        Controls.Add(_close);
        // The fade and fallback buttons are mirrored at the top.
        Controls.Add(_fadeBlackTop);
        Controls.Add(_fadeWhiteTop);
        Controls.Add(_fallbackTop);
        Controls.Add(_autoFollowMaster);
        Controls.Add(_followDelayLabel);
        Controls.Add(_followDelaySeconds);
        Controls.Add(_autoReset);
        Controls.Add(_liveSign);
        Controls.Add(_overrideLabel);
        Controls.Add(_overrideMode);
        Controls.Add(_liveLabel);
        Controls.Add(_liveBoard);
        Controls.Add(_nextLabel);
        Controls.Add(_nextBoard);
        Controls.Add(_fadeLabel);
        Controls.Add(_fadeSeconds);
        Controls.Add(_followMeter);
        Controls.Add(_followState);
        Controls.Add(_followHeard);
        Controls.Add(_status);
        // The quiet line shown while a picked background clip downloads; the layout places it.
        _backgroundNote = new Label
        {
            Name = "LabelBackgroundFetch",
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.Black,
            BackColor = Color.FromArgb(255, 210, 63),
            AutoSize = false,
            Visible = false,
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(8, 2, 8, 2),
        };
        Controls.Add(_backgroundNote);
        // Added last.
        Controls.Add(_loadBars);
        LorleVelToolTips.Set(_loadBars, "Presenter_LoadBars_ToolTip");
        // Set only after every control has been created and added to the form.
        _chromeReady = true;
        // The minimum size is set before the client size. Setting `ClientSize` resizes the form,
        // which can raise resize events.
        MinimumSize = new Size(1100, 860);
        ClientSize = new Size(1440, 980);
        // Ticks every 600 ms once started, but it is not started here, and each tick calls
        // `ApplyDeckChanges()`.
        _deckWatchTimer = new System.Windows.Forms.Timer { Interval = 600 };
        _deckWatchTimer.Tick += (_, _) => ApplyDeckChanges();
        // Handles the case where a credit refresh was flagged while the form had no window handle
        // yet; the check also skips a disposed form.
        HandleCreated += (_, _) =>
        {
            // A credit refresh that came before the handle existed is drawn now.
            if (_creditRefreshWaiting && !IsDisposed)
            {
                OnCreditDisplayChanged();
            }
        };
        // A static event keeps a reference to this form while subscribed. The FormClosed handler
        // unsubscribes so a closed form is not kept alive by it.
        WorshipSlideDefaults.DisplayChanged += OnCreditDisplayChanged;
        FormClosed += (_, _) =>
        {
            // Teardown first cancels layout reads, then unhooks the credit event, stops deck
            // watching and the follow delay, then stops audio and the load meter.
            _layoutReads.Cancel();
            WorshipSlideDefaults.DisplayChanged -= OnCreditDisplayChanged;
            StopDeckWatch();
            CancelFollowDelay();
            // The timer reference is nulled after disposal. Later `?.` uses then skip it instead
            // of touching a disposed timer.
            _followDelayTimer?.Dispose();
            _followDelayTimer = null;
            StopFollowAudio();
            StopLoadMeter();
            // The shared preview picture is disposed and nulled the same way.
            _sharedNextPicture?.Dispose();
            _sharedNextPicture = null;
        };
        // While a screen check session is active, the order column width is forced to 0. Otherwise
        // the saved width is loaded.
        _orderColumnWidth = ScreenCheckSession.IsActive ? 0 : PresenterOrderWidth.Load(null);
        // Startup runs in a fixed order: follow chrome, the order list, both display combo boxes,
        // then layout once all content is in place. The idle monitors, the background fetch and
        // the load meter come last.
        LoadFollowChrome();
        FillList();
        FillDisplays();
        FillStageDisplays();
        LayoutChrome();
        ShowIdleMonitors();
        QueueBackgroundFetch();
        StartLoadMeter();
    }
}
