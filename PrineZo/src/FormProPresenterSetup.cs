/*
 * Provides the dialog that edits the presentation-software connection, the nursery pickup message,
 * the OBS scene auto-switch plan, the slide log switch and a code-built Service tab of live
 * features. The constructor creates the controls and loads saved values while _loading is true, so
 * change handlers don't write them back. It then calls ApplySoftwareChoice, which adds or removes
 * tabs and enables, shows or hides rows for the current presentation software. Most switches save
 * as soon as they change; Save gathers the connection, nursery, OBS and scene rule fields and
 * writes them after a reachability test. The Service card's rows are placed by
 * LayoutServiceFeatures, which runs again after nearly every change to a row's text or visibility.
 * The _screenshotChrome flag forces the ProPresenter layout for screenshots and stops the Service
 * switches from saving.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Where ProPresenter connects for nursery pickup, how those tap-ins are
/// approved, and how the live switcher chooses OBS scenes during the service.
/// </summary>
public class FormProPresenterSetup : Form
{
    /// <summary>
    /// The one tracked dialog, shared by Open, OpenForCapture and OpenInstance; OpenOwnedBy assigns
    /// it and the FormClosed handler it attaches sets it back to null.
    /// </summary>
    private static FormProPresenterSetup _open;

    /// <summary>The screen already on screen, or null.</summary>
    public static FormProPresenterSetup OpenInstance
    {
        get
        {
            // A disposed instance that has not been cleared yet reads as null, so callers never
            // reach into a dead form.
            return _open is { IsDisposed: false } ? _open : null;
        }
    }

    /// <summary>
    /// Guards the awaited ProPresenter calls in Save, Test and Clear stage so a second click is
    /// ignored while one is in flight; each handler resets it in a finally block, so a failed call
    /// can't leave it stuck.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Once PrepareForScreenshot sets this, the chrome methods act as if ProPresenter were chosen,
    /// ButtonClearStage stays enabled, and the Service switch and preview handlers return without
    /// saving or drawing anything.
    /// </summary>
    private bool _screenshotChrome;
    /// <summary>
    /// LayoutNursery records each nursery control's designer position only once; every later call
    /// places controls relative to those saved homes, so repeated calls can't push them further up.
    /// </summary>
    private bool _nurseryHomesSaved;
    /// <summary>
    /// Null means the urgent surface comes from the saved software; the screenshot methods set a
    /// specific surface so ApplyUrgentChrome and SoftwareForServiceOrderChrome show that surface's
    /// rows instead.
    /// </summary>
    private StageUrgentAlertSurface? _urgentSurface;
    // Whether the urgent-alert and service-order rows are meant to show. Kept apart from the
    // toggles' Visible, which reads false while the Service tab itself is hidden.
    private bool _urgentRowShown;
    private bool _serviceOrderRowShown;

    /// <summary>
    /// Designer container released in Dispose; the controls built by InstallServiceFeatures are not
    /// added to it.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private RockTabControl Tabs;
    private TabPage TabPageConnection;
    private Panel PanelConnection;
    private RockCardPanel CardConnection;
    private TabPage TabPageNursery;
    private Panel PanelNursery;
    private Label LabelNurseryNote;
    private CheckBox ToggleNursery;
    private Label LabelApproval;
    private ComboBox ComboBoxApproval;
    private Label LabelMessage;
    private ComboBox ComboBoxMessage;
    private RockPillButton ButtonRefreshMessages;
    private Label LabelToken;
    private TextBox TextBoxToken;
    private Label LabelTemplate;
    private TextBox TextBoxTemplate;
    private Label LabelTokenHint;
    private RockPillButton ButtonOpenRequests;
    private Label LabelStatus;
    private Label LabelConnectionHelp;
    private Label LabelProPresenterHost;
    private TextBox TextBoxProPresenterHost;
    private Label LabelProPresenterPort;
    private NumericUpDown NumericProPresenterPort;
    private RockPillButton ButtonTestProPresenter;
    private Label LabelProPresenterStatus;
    private RockToggle ToggleHeadcount;
    private RockPillButton ButtonClearStage;
    private RockToggle ToggleServiceOrder;
    private RockPillButton ButtonStartServiceOrder;
    private Label LabelServiceOrderNote;
    private RockToggle ToggleUrgentAlerts;
    private RockPillButton ButtonOpenUrgentAlert;
    private Label LabelUrgentNote;
    private TabPage TabPageSlideLog;
    private Panel PanelSlideLog;
    private Label LabelSlideLogHelp;
    private CheckBox ToggleSlideLog;
    private RockPillButton ButtonOpenSlideLog;
    private TabPage TabPageObsScenes;
    private Panel PanelObs;
    private Label LabelObsHelp;
    private Label LabelObsHost;
    private TextBox TextBoxObsHost;
    private Label LabelObsPort;
    private NumericUpDown NumericObsPort;
    private Label LabelObsPassword;
    private TextBox TextBoxObsPassword;
    private RockPillButton ButtonShowObsPassword;
    private RockPillButton ButtonTestObs;
    private Label LabelObsStatus;
    private CheckBox CheckAutoSwitch;
    private Label LabelPauseHint;
    private Label LabelDefaultScene;
    private ComboBox ComboDefaultScene;
    private Label LabelClearedScene;
    private ComboBox ComboClearedScene;
    private Label LabelRules;
    private Label LabelRulesHelp;
    private RockPillButton ButtonAddRule;
    private RockPillButton ButtonRemoveRule;
    private RockPillButton ButtonMoveUp;
    private RockPillButton ButtonMoveDown;
    private RockPillButton ButtonRefreshScenes;
    private DataGridView GridRules;
    private Label LabelLastSwitch;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonSave;
    private RockPillButton ButtonHelp;
    private RockPillButton ButtonClose;
    private TabPage TabPageService;
    private Panel PanelServiceBody;
    private RockCardPanel CardServiceFeatures;
    private Label LabelHeadcountNote;
    private Label LabelClosingNote;
    private RockToggle ToggleClosingSlide;
    private RockPillButton ButtonPreviewClosing;
    private Label LabelClosingStatus;
    private RockToggle ToggleBoothWatch;
    private Label LabelBoothHelp;
    private Label LabelBoothStatus;
    private RockToggle ToggleScriptureFeed;
    private Label LabelScriptureNote;
    private Label LabelScriptureStatus;
    private RockToggle ToggleServiceTimers;
    private Label LabelTimersNote;
    private Label LabelTimersStatus;
    private RockToggle TogglePrayerWall;
    private Label LabelPrayerNote;
    private Label LabelPrayerStatus;
    private RockToggle ToggleBoothFallback;
    private Label LabelFallbackNote;

    /// <summary>
    /// The three rule-grid columns are created once with the form. BuildGrid configures them, and
    /// _sceneColumn's items are cleared and refilled whenever the list of scene names changes.
    /// </summary>
    private readonly DataGridViewComboBoxColumn _matchColumn = new DataGridViewComboBoxColumn();
    private readonly DataGridViewTextBoxColumn _textColumn = new DataGridViewTextBoxColumn();
    private readonly DataGridViewComboBoxColumn _sceneColumn = new DataGridViewComboBoxColumn();
    /// <summary>
    /// Starts true and is cleared only at the end of the constructor. Every CheckedChanged handler
    /// returns early while it is set, so assigning saved values to toggles doesn't save them again
    /// or start services. ApplyUrgentChrome also sets it briefly and then restores it.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Designer location of every control in PanelNursery, keyed by the control itself and filled
    /// on the first LayoutNursery call.
    /// </summary>
    private readonly Dictionary<Control, Point> _nurseryHomes = new Dictionary<Control, Point>();
    /// <summary>
    /// Scene names offered in the rule grid and both scene pickers. LoadFields builds it from the
    /// saved plan and RefreshObsScenes rebuilds it from OBS, while EnsureSceneChoice appends names
    /// that rules use but the list lacks.
    /// </summary>
    private List<string> _scenes = new List<string>();

    public FormProPresenterSetup()
    {
        InitializeComponent();
        // The Service tab and its controls have to exist before LoadFields, because
        // ApplySoftwareChoice, reached through LoadFields, calls SyncServiceTab and
        // LayoutServiceFeatures on them.
        InstallServiceFeatures();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        FieldHelpButtons.Attach(this);
        SecretEye.Bind(this, [ButtonShowObsPassword]);

        // BuildGrid must run before LoadFields, since AddRow writes cells 0 to 2 and expects the
        // match, text and scene columns in that order.
        BuildGrid();
        // FillApproval must add both approval choices before SelectApproval, called from
        // LoadFields, searches them for the saved mode.
        FillApproval();
        LoadFields();

        // Both services are long-lived singletons, so the handlers are removed when the form
        // closes; otherwise a later event would call into a closed form.
        ObsSceneWatchService.Instance.StatusChanged += OnWatchStatus;
        ServiceOrderAdvanceService.Instance.Changed += OnServiceOrderChanged;
        FormClosed += (_, _) =>
        {
            ObsSceneWatchService.Instance.StatusChanged -= OnWatchStatus;
            ServiceOrderAdvanceService.Instance.Changed -= OnServiceOrderChanged;
        };

        // _loading is cleared only after every field has been filled. ApplySoftwareChoice then
        // runs a second time, after the one at the end of LoadFields, now with change handlers
        // live.
        _loading = false;
        ApplySoftwareChoice();
    }

    public static void Open()
    {
        // The dialog is owned by the main window; OpenOwnedBy reuses or replaces any dialog
        // already open.
        OpenOwnedBy(PrineZoMain.Instance);
    }

    /// <summary>Same software page when capture opens Setup wizard steps.</summary>
    public static void OpenForCapture(Form owner)
    {
        // A null owner falls back to the main window, so the reuse test in OpenOwnedBy compares
        // against a real owner.
        OpenOwnedBy(owner ?? PrineZoMain.Instance);
    }

    private static void OpenOwnedBy(Form owner)
    {
        // An existing dialog is reused or closed only when CapturePassLanguage.Keep returns true
        // for it; otherwise a new dialog is assigned over it.
        if (_open != null && CapturePassLanguage.Keep(_open))
        {
            // True when the open dialog already has the requested owner, or when no owner was
            // asked for and it has none.
            var instant = owner == null ? _open.Owner == null : _open.Owner == owner;
            // A visible dialog under the same owner is brought to the front as it is, keeping
            // whatever the user has typed but not saved.
            if (_open.Visible && instant)
            {
                OwnedDialog.ShowOwnedInFront(owner, _open);
                return;
            }

            // A hidden dialog, or one under a different owner, is closed so that a fresh one is
            // built under the requested owner.
            _open.Close();
        }

        // The new dialog loads every field from saved settings in its constructor, so nothing
        // unsaved from the closed one carries over.
        _open = new FormProPresenterSetup();
        CapturePassLanguage.Note(_open);
        // Cleared on close so that OpenInstance returns null and the next Open builds a new
        // dialog.
        _open.FormClosed += (_, _) => _open = null;
        OwnedDialog.ShowOwnedInFront(owner, _open);
    }

    /// <summary>Sets up the columns of the scene rule grid.</summary>
    private void BuildGrid()
    {
        // The columns are set up in code, and AutoGenerateColumns is turned off, so that the grid
        // holds exactly these three columns in match, text, scene order.
        _matchColumn.Name = "ColumnMatch";
        _matchColumn.HeaderText = Strings.ProPresenterSetup_ColumnMatch;
        _matchColumn.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
        _matchColumn.FlatStyle = FlatStyle.Flat;
        // The weights 34, 36 and 30 add up to 100, so in Fill mode the grid's width is shared in
        // those proportions; a 980-pixel grid gives roughly 333, 353 and 294 pixels before
        // borders.
        _matchColumn.FillWeight = 34f;
        // MatchKind turns a cell back into a rule kind by comparing its text with these same four
        // strings, so each label has to stay different from the others.
        _matchColumn.Items.AddRange(Strings.ProPresenterSetup_MatchPresentation, Strings.ProPresenterSetup_MatchPlaylist, Strings.ProPresenterSetup_MatchSlideText, Strings.ProPresenterSetup_MatchGroup);

        _textColumn.Name = "ColumnText";
        _textColumn.HeaderText = Strings.ProPresenterSetup_ColumnText;
        _textColumn.FillWeight = 36f;

        _sceneColumn.Name = "ColumnScene";
        _sceneColumn.HeaderText = Strings.ProPresenterSetup_ColumnScene;
        _sceneColumn.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
        _sceneColumn.FlatStyle = FlatStyle.Flat;
        // Scene items are not added here; FillSceneChoices and EnsureSceneChoice fill them from
        // _scenes.
        _sceneColumn.FillWeight = 30f;

        GridRules.AutoGenerateColumns = false;
        GridRules.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        GridRules.Columns.Add(_matchColumn);
        GridRules.Columns.Add(_textColumn);
        GridRules.Columns.Add(_sceneColumn);
        // The 32-pixel row height applies to every row AddRow creates from this template.
        GridRules.RowTemplate.Height = 32;
        // A combo cell whose value is missing from its item list raises DataError while the grid
        // paints or edits. The event is silenced here, and EnsureSceneChoice adds each rule's
        // scene to the items before the cell gets it.
        GridRules.DataError += (_, args) =>
        {
            args.ThrowException = false;
        };
        GridRules.Font = new Font("Segoe UI", 11f);
        GridRules.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 11f);
    }

    private void LoadFields()
    {
        TextBoxProPresenterHost.Text = ProPresenterConnectionSettings.Host();
        NumericProPresenterPort.Value = ProPresenterConnectionSettings.Port();

        ToggleHeadcount.Checked = ProPresenterSettings.HeadcountEnabled;
        ToggleServiceOrder.Checked = ProPresenterSettings.ServiceOrderEnabled;
        ToggleUrgentAlerts.Checked = ProPresenterSettings.UrgentAlertsEnabled;
        ToggleSlideLog.Checked = ProPresenterSettings.SlideLogEnabled;
        ToggleNursery.Checked = ProPresenterSettings.NurseryPickupEnabled;
        TextBoxToken.Text = ProPresenterSettings.TokenName;
        // TemplateForScreen swaps an empty or built-in template for the localized default, so the
        // box never opens blank.
        TextBoxTemplate.Text = TemplateForScreen(ProPresenterSettings.Template);
        SelectApproval(ProPresenterSettings.ApprovalMode);
        // Only the message id is saved, so it also serves as the caption. RememberMessage adds a
        // placeholder labeled with the id until a ProPresenter refresh supplies the real name.
        RememberMessage(ProPresenterSettings.MessageId, ProPresenterSettings.MessageId);

        TextBoxObsHost.Text = ObsWebSocketSettings.Host();
        NumericObsPort.Value = ObsWebSocketSettings.Port();
        TextBoxObsPassword.Text = ObsWebSocketSettings.Password();

        ObsScenePlan plan = ObsScenePlanStore.Load();
        CheckAutoSwitch.Checked = plan.AutoSwitch;
        // The scene list is rebuilt from the saved plan alone, without contacting OBS, so the
        // pickers can show saved choices offline.
        _scenes = [];
        foreach (ObsSceneRule rule in plan.Rules)
        {
            // Names are collected in rule order with blanks and duplicates skipped. Rules using
            // Worship, Sermon and Worship, a default of Sermon and a cleared scene of Blank give
            // the list Worship, Sermon, Blank.
            if (!String.IsNullOrWhiteSpace(rule.Scene) && !_scenes.Contains(rule.Scene))
            {
                _scenes.Add(rule.Scene);
            }
        }

        // The default and cleared scenes are appended after the rule scenes, only when not already
        // present.
        if (!String.IsNullOrWhiteSpace(plan.DefaultScene) && !_scenes.Contains(plan.DefaultScene))
        {
            _scenes.Add(plan.DefaultScene);
        }

        if (!String.IsNullOrWhiteSpace(plan.ClearedScene) && !_scenes.Contains(plan.ClearedScene))
        {
            _scenes.Add(plan.ClearedScene);
        }

        // Column items and picker items are filled before any rows are added, so each cell's scene
        // is already a valid choice when AddRow sets it.
        FillSceneChoices(plan.DefaultScene, plan.ClearedScene);
        // Existing rows are cleared first, so reloading doesn't duplicate the rules.
        GridRules.Rows.Clear();
        foreach (ObsSceneRule rule in plan.Rules)
        {
            AddRow(rule.Kind, rule.Text, rule.Scene);
        }

        ShowLast(plan.LastSwitch);
        // Chrome is applied from the freshly loaded settings; the constructor applies it again
        // after _loading is cleared.
        ApplySoftwareChoice();
    }

    /// <summary>Template line to show; empty saved text shows the readable default.</summary>
    private static string TemplateForScreen(string stored)
    {
        // A blank stored template, or one exactly equal to this fixed English line under ordinal
        // comparison, shows as the localized default; any other text is shown as saved.
        if (String.IsNullOrWhiteSpace(stored)
            || String.Equals(stored, "Parent of {code}, please come to the nursery", StringComparison.Ordinal))
        {
            return Strings.ProPresenter_DefaultTemplate;
        }

        return stored;
    }

    public void ApplySoftwareChoice()
    {
        // Decides whether the ProPresenter-only controls apply: true under the screenshot flag,
        // otherwise whatever PresentationOperatorVisibility says for the current software.
        bool proPresenter = _screenshotChrome || PresentationOperatorVisibility.ShowsProPresenterSetup(PresentationSoftware.Current);
        // The nursery, approval, message, token, template, refresh, requests, headcount and
        // clear-stage controls are disabled rather than hidden when the software doesn't apply.
        ToggleNursery.Enabled = proPresenter;
        ComboBoxApproval.Enabled = proPresenter;
        ComboBoxMessage.Enabled = proPresenter;
        TextBoxToken.Enabled = proPresenter;
        TextBoxTemplate.Enabled = proPresenter;
        ButtonRefreshMessages.Enabled = proPresenter;
        ButtonOpenRequests.Enabled = proPresenter;
        ToggleHeadcount.Enabled = proPresenter;
        ButtonClearStage.Enabled = proPresenter;
        // The note's visibility comes from its own rule, separate from the proPresenter flag.
        LabelNurseryNote.Visible = PresentationOperatorVisibility.ShowsChooseAnotherProgramNote(PresentationSoftware.Current);
        // The note text is emptied whenever ProPresenter applies, so a note left visible then
        // shows nothing.
        LabelNurseryNote.Text = proPresenter ? "" : Strings.ProPresenterSetup_LabelNurseryNote_Text;

        // Tabs are added or removed first, then each panel's controls, then the nursery shift, the
        // two Service rows and finally the Service tab itself. The Service tab comes last because
        // SyncServiceTab's layout reads the row visibility stored by ApplyUrgentChrome and
        // ApplyServiceOrderChrome.
        ShowProPresenterPages(proPresenter);
        ApplySoftwareChrome(proPresenter);
        LayoutNursery();
        ApplyUrgentChrome();
        ApplyServiceOrderChrome();
        SyncServiceTab(proPresenter);

        // A separately open urgent alert dialog is refreshed too, so both screens follow the same
        // software choice.
        FormUrgentStageAlert.OpenInstance?.ApplySoftwareChoice();
    }

    /// <summary>Makes tabs that do not apply to the saved software look empty.</summary>
    private void ApplySoftwareChrome(bool on)
    {
        CheckAutoSwitch.Enabled = on;
        ComboDefaultScene.Enabled = on;
        ComboClearedScene.Enabled = on;
        GridRules.Enabled = on;
        ButtonAddRule.Enabled = on;
        ButtonRemoveRule.Enabled = on;
        ButtonMoveUp.Enabled = on;
        ButtonMoveDown.Enabled = on;
        ButtonRefreshScenes.Enabled = on;

        // Rules show only when the controls are enabled and either the screenshot flag is set or
        // the visibility rules allow scene rules for this software.
        bool showRules = on && (_screenshotChrome || PresentationOperatorVisibility.ShowsSceneRules(PresentationSoftware.Current));
        ShowSceneRules(showRules);
        // The OBS connection fields follow their own visibility rule, independent of the on flag,
        // so they can stay visible while the rules are hidden.
        ShowObsConnection(PresentationOperatorVisibility.ShowsObsConnection(PresentationSoftware.Current));

        // Each time the rules are shown, the pause hint gets its standard text and label colour
        // again.
        if (showRules)
        {
            LabelPauseHint.Text = Strings.ProPresenterSetup_LabelPauseHint_Text;
            LabelPauseHint.ForeColor = RockTheme.Label;
        }
    }

    /// <summary>Same switcher for every presentation program; only switch rules use OBS.</summary>
    private void ShowProPresenterPages(bool show)
    {
        if (show)
        {
            // EnsureTab skips pages that are already present, so repeated calls keep the order
            // Connection, Nursery, OBS scenes, Slide log without duplicates.
            EnsureTab(TabPageConnection, 0);
            EnsureTab(TabPageNursery, 1);
            EnsureTab(TabPageObsScenes, 2);
            EnsureTab(TabPageSlideLog, 3);
            return;
        }

        RemoveTab(TabPageConnection);
        RemoveTab(TabPageNursery);
        RemoveTab(TabPageSlideLog);
        // Without ProPresenter, the OBS scenes tab is moved to the front and selected, so the
        // dialog never opens on a removed page.
        EnsureTab(TabPageObsScenes, 0);
        if (Tabs.TabPages.Contains(TabPageObsScenes))
        {
            Tabs.SelectedTab = TabPageObsScenes;
        }
    }

    private void EnsureTab(TabPage page, int index)
    {
        if (Tabs.TabPages.Contains(page))
        {
            return;
        }

        // The index is clamped to the current count, so a page asked for at position 3 when only 2
        // pages exist is appended at index 2.
        var insertAt = Math.Min(index, Tabs.TabPages.Count);
        Tabs.TabPages.Insert(insertAt, page);
    }

    private void RemoveTab(TabPage page)
    {
        if (Tabs.TabPages.Contains(page))
        {
            Tabs.TabPages.Remove(page);
        }
    }

    private void ShowSceneRules(bool show)
    {
        CheckAutoSwitch.Visible = show;
        LabelPauseHint.Visible = show;
        LabelDefaultScene.Visible = show;
        ComboDefaultScene.Visible = show;
        LabelClearedScene.Visible = show;
        ComboClearedScene.Visible = show;
        LabelRules.Visible = show;
        LabelRulesHelp.Visible = show;
        ButtonAddRule.Visible = show;
        ButtonRemoveRule.Visible = show;
        ButtonMoveUp.Visible = show;
        ButtonMoveDown.Visible = show;
        ButtonRefreshScenes.Visible = show;
        GridRules.Visible = show;
        LabelLastSwitch.Visible = show;
    }

    private void ShowObsConnection(bool show)
    {
        LabelObsHelp.Visible = show;
        LabelObsHost.Visible = show;
        TextBoxObsHost.Visible = show;
        LabelObsPort.Visible = show;
        NumericObsPort.Visible = show;
        LabelObsPassword.Visible = show;
        TextBoxObsPassword.Visible = show;
        ButtonShowObsPassword.Visible = show;
        ButtonTestObs.Visible = show;
        LabelObsStatus.Visible = show;
    }

    /// <summary>Lifts the tap-in controls into the place of the software note.</summary>
    private void LayoutNursery()
    {
        // Homes are taken from the designer positions on the first call, including
        // LabelNurseryNote's own position.
        if (!_nurseryHomesSaved)
        {
            foreach (Control control in PanelNursery.Controls)
            {
                _nurseryHomes[control] = control.Location;
            }

            _nurseryHomesSaved = true;
        }

        // Both reference controls must have recorded homes before the shift can be worked out.
        if (!_nurseryHomes.ContainsKey(LabelNurseryNote) || !_nurseryHomes.ContainsKey(ToggleNursery))
        {
            return;
        }

        // With the designer positions, the toggle at Y 68 and the note at Y 12 give a shift of 56,
        // so the toggle moves to Y 12 and everything below it rises by 56.
        var shift = _nurseryHomes[ToggleNursery].Y - _nurseryHomes[LabelNurseryNote].Y;
        foreach (Control control in PanelNursery.Controls)
        {
            // The note keeps its own location; controls with no recorded home are left where they
            // are.
            if (control == LabelNurseryNote || !_nurseryHomes.TryGetValue(control, out var home))
            {
                continue;
            }

            // Positions are derived from the saved home each time, never from the current
            // location, so calling this repeatedly gives the same layout.
            control.Location = new Point(home.X, home.Y - shift);
        }
    }

    /// <summary>Choice for Start order now, even before urgent alerts are saved.</summary>
    private string SoftwareForServiceOrderChrome()
    {
        // A previewed surface maps to a fixed software name for ServiceOrderAdvanceRules. Without
        // a preview, the current software is used, or the ProPresenter name while the screenshot
        // flag is set.
        return _urgentSurface switch
        {
            StageUrgentAlertSurface.FreeShow => "FreeShow",
            StageUrgentAlertSurface.None => "None",
            StageUrgentAlertSurface.Other => "OpenLP",
            _ => _screenshotChrome ? "ProPresenter" : PresentationSoftware.Current,
        };
    }

    private void ApplyServiceOrderChrome()
    {
        var software = SoftwareForServiceOrderChrome();
        var chrome = ServiceOrderAdvanceRules.ChromeFor(software);
        // The intended visibility is stored apart from Visible, which reads false while the
        // Service tab is out of the tab control; LayoutServiceFeatures reads the stored flag.
        _serviceOrderRowShown = chrome.Visible;
        ToggleServiceOrder.Visible = chrome.Visible;
        ToggleServiceOrder.Enabled = chrome.Enabled;
        ButtonStartServiceOrder.Visible = chrome.Visible;
        // The start button also needs the saved service-order setting, so it stays disabled until
        // the toggle's handler has saved it as on.
        ButtonStartServiceOrder.Enabled = chrome.Enabled && ProPresenterSettings.ServiceOrderEnabled;
        LabelServiceOrderNote.Visible = chrome.Visible;
        LabelServiceOrderNote.Text = chrome.Note;
        // When the rules disable the row, its note is drawn in the danger colour.
        LabelServiceOrderNote.ForeColor = chrome.Enabled ? RockTheme.Label : RockTheme.Danger;
        PaintStartButton();
        LayoutServiceFeatures();
    }

    private void PaintStartButton()
    {
        // The caption and tooltip both follow the service's StaffStarted state, so the button
        // reads as Stop while a run it started is going.
        var on = ServiceOrderAdvanceService.Instance.StaffStarted;
        ButtonStartServiceOrder.Text = on
            ? Strings.ProPresenterSetup_ButtonStopServiceOrder_Text
            : Strings.ProPresenterSetup_ButtonStartServiceOrder_Text;
        LorleVelToolTips.Set(ButtonStartServiceOrder, on
            ? "ProPresenterSetup_ButtonStopServiceOrder_ToolTip"
            : "ProPresenterSetup_ButtonStartServiceOrder_ToolTip", true);
    }

    private void OnServiceOrderChanged()
    {
        // The service can raise Changed after this form is disposed but before its handler is
        // removed, so a disposed form returns at once.
        if (IsDisposed)
        {
            return;
        }

        // Changed may arrive off the UI thread; the call is re-posted to the form's thread before
        // any control is touched.
        if (InvokeRequired)
        {
            BeginInvoke(new Action(OnServiceOrderChanged));
            return;
        }

        PaintStartButton();
    }

    private void ToggleServiceOrder_CheckedChanged(object sender, EventArgs e)
    {
        if (_loading)
        {
            return;
        }

        // The setting is written right away, without waiting for Save, and the chrome is
        // recomputed so that the start button follows the new saved value.
        ProPresenterSettings.SaveServiceOrder(ToggleServiceOrder.Checked);
        ApplyServiceOrderChrome();
    }

    private void ButtonStartServiceOrder_Click(object sender, EventArgs e)
    {
        // The click does nothing unless the rules say service order is active for the current
        // software with the toggle's state.
        if (!ServiceOrderAdvanceRules.IsActive(PresentationSoftware.Current, ToggleServiceOrder.Checked))
        {
            return;
        }

        // The same button starts or stops the run, depending on whether staff already started it.
        if (ServiceOrderAdvanceService.Instance.StaffStarted)
        {
            ServiceOrderAdvanceService.Instance.StopByStaff();
        }
        else
        {
            ServiceOrderAdvanceService.Instance.StartByStaff();
        }

        PaintStartButton();
    }

    private void AddRow(ObsSceneMatchKind kind, string text, string scene)
    {
        // Rows.Add returns the new row's index, which is then used to reach its cells.
        var index = GridRules.Rows.Add();
        var row = GridRules.Rows[index];
        // The kind is stored as its visible label; MatchKind reverses it when the plan is read.
        row.Cells[0].Value = MatchLabel(kind);
        row.Cells[1].Value = text ?? "";
        // The scene must be in the column's items before the cell gets it, or the combo cell
        // raises DataError.
        EnsureSceneChoice(scene);
        row.Cells[2].Value = scene ?? "";
    }

    private void FillSceneChoices(string defaultScene, string clearedScene)
    {
        _sceneColumn.Items.Clear();
        foreach (var scene in _scenes)
        {
            _sceneColumn.Items.Add(scene);
        }

        FillCombo(ComboDefaultScene, defaultScene);
        FillCombo(ComboClearedScene, clearedScene);
    }

    private void FillCombo(ComboBox box, string selected)
    {
        // A null selection is treated as empty, which matches the leading none entry.
        var keep = selected ?? "";

        box.Items.Clear();
        // The first entry always carries an empty name, so ComboScene reads it back as no scene.
        box.Items.Add(new SceneChoice("", Strings.ProPresenterSetup_SceneNone));
        foreach (var scene in _scenes)
        {
            box.Items.Add(new SceneChoice(scene, scene));
        }

        // A scene not in the list still has to show, so it can be kept as it is.
        if (keep.Length > 0 && _scenes.All(scene => scene != keep))
        {
            // With _scenes holding A and B and a saved default of Old, the items become none, A,
            // B, Old and Old is selected, so saving without touching the picker keeps Old.
            box.Items.Add(new SceneChoice(keep, keep));
        }

        // The selection is found by exact ordinal name; if nothing matches, index 0, the none
        // entry, is selected.
        for (var index = 0; index < box.Items.Count; index++)
        {
            if (box.Items[index] is SceneChoice choice && String.Equals(choice.Name, keep, StringComparison.Ordinal))
            {
                box.SelectedIndex = index;
                return;
            }
        }

        box.SelectedIndex = 0;
    }

    private void EnsureSceneChoice(string scene)
    {
        // Blank scene names are neither listed nor added to _scenes.
        if (String.IsNullOrWhiteSpace(scene))
        {
            return;
        }

        // A scene in a rule has to show in its column, even if OBS was not read yet.
        if (!_sceneColumn.Items.Contains(scene))
        {
            _sceneColumn.Items.Add(scene);
        }

        // _scenes is kept in step so that a later FillCombo also offers this scene in both
        // pickers.
        if (!_scenes.Contains(scene))
        {
            _scenes.Add(scene);
        }
    }

    private static string MatchLabel(ObsSceneMatchKind kind)
    {
        // Every kind not named here, SlideText included, shows as the slide-text label.
        return kind switch
        {
            ObsSceneMatchKind.PresentationName => Strings.ProPresenterSetup_MatchPresentation,
            ObsSceneMatchKind.PlaylistName => Strings.ProPresenterSetup_MatchPlaylist,
            ObsSceneMatchKind.SlideGroupOrLabel => Strings.ProPresenterSetup_MatchGroup,
            _ => Strings.ProPresenterSetup_MatchSlideText,
        };
    }

    private static ObsSceneMatchKind MatchKind(object label)
    {
        // A cell value that isn't a string, or that matches none of the three labels, reads as
        // SlideText, the same kind MatchLabel uses for unknown kinds.
        var text = label as string ?? "";
        if (text == Strings.ProPresenterSetup_MatchPresentation)
        {
            return ObsSceneMatchKind.PresentationName;
        }

        if (text == Strings.ProPresenterSetup_MatchPlaylist)
        {
            return ObsSceneMatchKind.PlaylistName;
        }

        if (text == Strings.ProPresenterSetup_MatchGroup)
        {
            return ObsSceneMatchKind.SlideGroupOrLabel;
        }

        return ObsSceneMatchKind.SlideText;
    }

    private static string ComboScene(ComboBox box)
    {
        // Returns the selected choice's Name, so the none entry and an empty selection both give
        // an empty string.
        return box.SelectedItem is SceneChoice choice ? choice.Name : "";
    }

    private void ButtonAddRule_Click(object sender, EventArgs e)
    {
        // New rules start as slide-text matches with no text or scene; ReadPlan skips fully blank
        // rows, so an unfilled new row is never saved.
        AddRow(ObsSceneMatchKind.SlideText, "", "");
    }

    private void ButtonRemoveRule_Click(object sender, EventArgs e)
    {
        // Nothing happens when no row is current; the new-row placeholder can't be removed.
        if (GridRules.CurrentRow == null || GridRules.CurrentRow.IsNewRow)
        {
            return;
        }

        GridRules.Rows.Remove(GridRules.CurrentRow);
    }

    private void ButtonMoveUp_Click(object sender, EventArgs e)
    {
        MoveRow(-1);
    }

    private void ButtonMoveDown_Click(object sender, EventArgs e)
    {
        MoveRow(1);
    }

    private void MoveRow(int direction)
    {
        // With no current row the index is -1 and the method returns. With three rows and the last
        // one current, moving down targets index 3, which is out of range, so nothing moves.
        var index = GridRules.CurrentRow?.Index ?? -1;
        var target = index + direction;
        if (index < 0 || target < 0 || target >= GridRules.Rows.Count)
        {
            return;
        }

        var row = GridRules.Rows[index];
        // The same row object is removed and put back at the target, so its cell values go with
        // it.
        GridRules.Rows.RemoveAt(index);
        GridRules.Rows.Insert(target, row);
        // Making the moved row current again lets repeated clicks keep moving the same rule.
        GridRules.CurrentCell = row.Cells[0];
    }

    private void CheckAutoSwitch_CheckedChanged(object sender, EventArgs e)
    {
        if (_loading)
        {
            return;
        }

        // Auto-switch is turned on or off right away through the integration key "ObsScenes"; Save
        // writes the same flag into the plan and the settings.
        ProPresenterIntegration.SetEnabled("ObsScenes", CheckAutoSwitch.Checked);
    }

    private async void ButtonSave_Click(object sender, EventArgs e)
    {
        // Host and port are checked before the busy flag, so bad input is reported even while
        // another call is running.
        if (!TryReadConnection(out var host, out var port, out var reason))
        {
            PaintStatus(LabelProPresenterStatus, reason, false);
            PrineZoMain.Instance.PromptForResponse(
                Strings.ProPresenter_Caption,
                reason,
                Strings.Common_OK);
            return;
        }

        // A click while another ProPresenter call is in flight is ignored.
        if (_busy)
        {
            return;
        }

        _busy = true;
        var reachable = false;
        try
        {
            // Saving first tests that ProPresenter answers at this host and port; any exception is
            // logged and counted as unreachable.
            using var client = new ProPresenterClient(host, port);
            await client.TestConnectionAsync();
            reachable = true;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError(
                "ProPresenter was not reachable while saving settings.", exception);
            reachable = false;
        }
        finally
        {
            _busy = false;
        }

        // An unreachable ProPresenter doesn't block saving, but the user must confirm.
        if (!reachable)
        {
            // The prompt returns the chosen button's text, which is compared with the Yes text
            // below.
            var keep = PrineZoMain.Instance.PromptForResponse(
                Strings.ProPresenter_Caption,
                Strings.ProPresenter_SaveAnyway,
                Strings.Common_Yes,
                false,
                string.Empty,
                Strings.Common_No);
            // Only an exact Yes continues; No or any other answer leaves every store unchanged and
            // shows the generic ProPresenter status.
            if (!String.Equals(keep, Strings.Common_Yes, StringComparison.Ordinal))
            {
                PaintStatus(LabelProPresenterStatus, ErrorReportClassifier.InlineStatus("ProPresenter"), false);
                return;
            }
        }

        // Half-filled rules are left out of the plan, and dropped reports that it happened.
        var plan = ReadPlan(out var dropped);
        plan.AutoSwitch = CheckAutoSwitch.Checked;

        // Nursery, auto-switch, connection, message, token, template and approval are saved
        // together in one call, using the checked host and port rather than the raw box text.
        ProPresenterSettings.Save(
            ToggleNursery.Checked,
            CheckAutoSwitch.Checked,
            host,
            port,
            SelectedMessageId(),
            TextBoxToken.Text,
            TextBoxTemplate.Text,
            SelectedApproval());

        // The password is trimmed and the trimmed text written back into the box.
        TextBoxObsPassword.Text = (TextBoxObsPassword.Text ?? "").Trim();
        // An empty box keeps the stored OBS password, so saving with a blank field doesn't erase
        // it.
        var obsPassword = TextBoxObsPassword.Text.Length > 0
            ? TextBoxObsPassword.Text
            : ObsWebSocketSettings.Password();
        ObsWebSocketSettings.Save(
            TextBoxObsHost.Text,
            (int)NumericObsPort.Value,
            obsPassword);

        // The watch service is started only after the plan and both connection settings have been
        // written.
        ObsScenePlanStore.Save(plan);
        ObsSceneWatchService.Instance.Start();

        // When a rule was dropped, the need-scene status replaces the saved message and is painted
        // red, since good is !dropped.
        var status = dropped ? Strings.ProPresenterSetup_StatusNeedScene : Strings.ProPresenter_Saved;
        PaintStatus(LabelProPresenterStatus, status, !dropped);
        LabelStatus.Text = status;
        PrineZoMain.Instance.PromptForResponse(
            Strings.ProPresenter_Caption,
            status,
            Strings.Common_OK);
    }

    /// <summary>Reads the grid into a plan; dropped is true when a line was half there.</summary>
    private ObsScenePlan ReadPlan(out bool dropped)
    {
        // dropped is reset first, so it is true only when this call skipped a row.
        dropped = false;
        var plan = new ObsScenePlan
        {
            AutoSwitch = CheckAutoSwitch.Checked,
            DefaultScene = ComboScene(ComboDefaultScene),
            ClearedScene = ComboScene(ComboClearedScene),
        };

        foreach (DataGridViewRow row in GridRules.Rows)
        {
            if (row.IsNewRow)
            {
                continue;
            }

            // Values are trimmed, and a cell whose value is not a string counts as empty.
            var text = (row.Cells[1].Value as string ?? "").Trim();
            var scene = (row.Cells[2].Value as string ?? "").Trim();
            // Rows with neither text nor scene are skipped without setting dropped.
            if (text.Length == 0 && scene.Length == 0)
            {
                continue;
            }

            // Half-filled lines are left behind and told about at save.
            if (text.Length == 0 || scene.Length == 0)
            {
                // A row with text Welcome and no scene, for example, is left out and the save
                // status reports it.
                dropped = true;
                continue;
            }

            // The rule's kind comes from the match cell's label through MatchKind, so an empty
            // match cell gives SlideText.
            plan.Rules.Add(new ObsSceneRule
            {
                Kind = MatchKind(row.Cells[0].Value),
                Text = text,
                Scene = scene,
            });
        }

        return plan;
    }

    private async void ButtonTestProPresenter_Click(object sender, EventArgs e)
    {
        if (!TryReadConnection(out var host, out var port, out var reason))
        {
            PaintStatus(LabelProPresenterStatus, reason, false);
            return;
        }

        if (_busy)
        {
            return;
        }

        _busy = true;
        ButtonTestProPresenter.Enabled = false;
        try
        {
            using var client = new ProPresenterClient(host, port);
            var version = await client.TestConnectionAsync();
            // When ProPresenter reports an empty version string, the host name is shown in the
            // status instead.
            var name = version.Length == 0 ? host : version;
            PaintStatus(LabelProPresenterStatus, string.Format(CultureInfo.CurrentCulture, Strings.ProPresenterSetup_StatusProPresenterUp, name), true);
            // A successful test also reloads the message list. reportFailure is false, so a
            // listing failure doesn't overwrite the nursery status label.
            await LoadMessagesAsync(false);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("ProPresenter connection test failed.", exception);
            PaintStatus(LabelProPresenterStatus, ErrorReportClassifier.InlineStatus("ProPresenter"), false);
        }
        finally
        {
            _busy = false;
            ButtonTestProPresenter.Enabled = true;
        }
    }

    private async void ButtonTestObs_Click(object sender, EventArgs e)
    {
        await RefreshObsScenes(true);
    }

    private async void ButtonRefreshScenes_Click(object sender, EventArgs e)
    {
        await RefreshObsScenes(true);
    }

    private async System.Threading.Tasks.Task RefreshObsScenes(bool fillLists)
    {
        ButtonTestObs.Enabled = false;
        ButtonRefreshScenes.Enabled = false;
        try
        {
            // The OBS address is built from the boxes as typed, not from saved settings: the host
            // goes through NormalizeHost, and the port through NormalizePort with 4455 as its
            // second argument. The port is formatted with the invariant culture so no digit
            // grouping appears.
            var address = "ws://"
                + ProPresenterConnectionSettings.NormalizeHost(TextBoxObsHost.Text)
                + ":"
                + ProPresenterConnectionSettings.NormalizePort((int)NumericObsPort.Value, 4455)
                    .ToString(CultureInfo.InvariantCulture);
            // The typed password is used as it stands; unlike Save, an empty box means an empty
            // password here.
            var password = TextBoxObsPassword.Text ?? "";

            // The helper returns a result whose Session is null when the connection fails, and
            // which sets WrongPassword when the password was rejected.
            var result = await new ObsStudioSceneSessions().OpenAsync(address, password);
            // A failed open paints either the wrong-password message or the generic OBS status,
            // and the lists stay untouched.
            if (result.Session == null)
            {
                PaintStatus(
                    LabelObsStatus,
                    result.WrongPassword ? Strings.ProPresenterSetup_StatusObsPassword : ErrorReportClassifier.InlineStatus("OBS"),
                    false);
                return;
            }

            var session = result.Session;
            try
            {
                if (fillLists)
                {
                    // Rebuild the lists but keep what was chosen, even if that
                    // scene has since been deleted in OBS.
                    var defaultKeep = ComboScene(ComboDefaultScene);
                    var clearedKeep = ComboScene(ComboClearedScene);
                    // The list is replaced by what OBS reports, which drops names known only from
                    // the saved plan; the rule loop below adds back any name a rule still uses.
                    _scenes = session.Scenes.ToList();
                    FillSceneChoices(defaultKeep, clearedKeep);

                    // Rule scenes are re-added after the column's items were rebuilt, so no cell
                    // holds a value missing from its items.
                    foreach (DataGridViewRow row in GridRules.Rows)
                    {
                        // A scene already typed on a rule still gets its own choice.
                        var scene = row.Cells[2].Value as string ?? "";
                        EnsureSceneChoice(scene);
                        // The value is assigned again after the items were rebuilt, so each cell
                        // keeps its scene.
                        row.Cells[2].Value = scene;
                    }
                }

                // The count shown is the number of scenes OBS reported, not the length of _scenes
                // after rule scenes were added.
                PaintStatus(LabelObsStatus, String.Format(Strings.ProPresenterSetup_StatusObsUp, session.Scenes.Count.ToString(CultureInfo.CurrentCulture)), true);
            }
            finally
            {
                // The session is disposed even if filling the lists throws.
                if (session != null)
                {
                    await session.DisposeAsync();
                }
            }
        }
        finally
        {
            ButtonTestObs.Enabled = true;
            // The refresh button is re-enabled only when PresentationSoftware.UsesProPresenter is
            // true, while the test button is always re-enabled.
            ButtonRefreshScenes.Enabled = PresentationSoftware.UsesProPresenter;
        }
    }

    private void ButtonShowObsPassword_Click(object sender, EventArgs e)
    {
        // The password is hidden while typed; this is only for checking it.
        var hidden = TextBoxObsPassword.UseSystemPasswordChar || TextBoxObsPassword.PasswordChar != '\0';
        if (hidden)
        {
            TextBoxObsPassword.UseSystemPasswordChar = false;
            TextBoxObsPassword.PasswordChar = '\0';
        }
        else
        {
            TextBoxObsPassword.PasswordChar = '●';
            TextBoxObsPassword.UseSystemPasswordChar = true;
        }

        // The eye button is told whether the text is now visible, which is the opposite of the
        // earlier hidden state.
        SecretEye.Show(ButtonShowObsPassword, !hidden);
    }

    private void ButtonHelp_Click(object sender, EventArgs e)
    {
        FormGeneralHelp.Show(this, Strings.ProPresenterSetup_Form_Text, Strings.Get("ProPresenterSetup_Help"), "Live Stream");
    }

    private void ButtonClose_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void OnWatchStatus(ObsSceneLinkStatus status)
    {
        if (IsDisposed)
        {
            return;
        }

        if (InvokeRequired)
        {
            // The status value is captured in the closure, so the UI thread paints the same
            // snapshot.
            BeginInvoke(new Action(() => OnWatchStatus(status)));
            return;
        }

        // A status for a check that was never attempted leaves every label as it is.
        if (!status.Attempted)
        {
            return;
        }

        // An Up status without a version name leaves the ProPresenter label unchanged; only Down
        // repaints it as a failure.
        if (status.ProPresenter == ObsSceneLink.Up && status.VersionName.Length > 0)
        {
            PaintStatus(
                LabelProPresenterStatus,
                String.Format(Strings.ProPresenterSetup_StatusProPresenterUp, status.VersionName),
                true);
        }
        else if (status.ProPresenter == ObsSceneLink.Down)
        {
            PaintStatus(LabelProPresenterStatus, Strings.ProPresenterSetup_StatusProPresenterDown, false);
        }

        // A rejected OBS password takes priority over the OBS Up and Down states.
        if (status.WrongPassword)
        {
            PaintStatus(LabelObsStatus, Strings.ProPresenterSetup_StatusObsPassword, false);
        }
        else if (status.Obs == ObsSceneLink.Up)
        {
            PaintStatus(
                LabelObsStatus,
                String.Format(Strings.ProPresenterSetup_StatusObsUp, status.SceneCount.ToString(CultureInfo.CurrentCulture)),
                true);
        }
        else if (status.Obs == ObsSceneLink.Down)
        {
            PaintStatus(LabelObsStatus, Strings.ProPresenterSetup_StatusObsDown, false);
        }

        // The last-switch line refreshes on every attempted check, whatever the link states.
        ShowLast(status.LastSwitch);
    }

    private void ShowLast(ObsSceneSwitchRecord record)
    {
        LabelLastSwitch.Text = ObsSceneSwitchText.Line(record, Strings.ProPresenterSetup_LastFormat, Strings.ProPresenterSetup_LastNone);
    }

    private static void PaintStatus(Label label, string text, bool good)
    {
        // A null text shows as empty; good statuses are dark green and failures dark red.
        label.Text = text ?? "";
        label.ForeColor = good ? Color.DarkGreen : Color.DarkRed;
    }

    private void FillApproval()
    {
        ComboBoxApproval.Items.Clear();
        ComboBoxApproval.Items.Add(new ProPresenterApprovalChoice("Immediate", Strings.ProPresenter_ApprovalImmediate));
        ComboBoxApproval.Items.Add(new ProPresenterApprovalChoice("AskFirst", Strings.ProPresenter_ApprovalAskFirst));
        // Ask-first, at index 1, is selected by default, so it stays chosen if SelectApproval
        // finds no match.
        ComboBoxApproval.SelectedIndex = 1;
    }

    private void SelectApproval(string mode)
    {
        // Any saved mode that IsAskFirst doesn't recognise is shown as Immediate.
        var code = ProPresenterSettings.IsAskFirst(mode) ? "AskFirst" : "Immediate";
        for (var index = 0; index < ComboBoxApproval.Items.Count; index++)
        {
            if (ComboBoxApproval.Items[index] is ProPresenterApprovalChoice choice &&
                string.Equals(choice.Code, code, StringComparison.Ordinal))
            {
                ComboBoxApproval.SelectedIndex = index;
                return;
            }
        }
    }

    private void RememberMessage(string id, string caption)
    {
        // The id is trimmed, and a blank id leaves the current selection as it is.
        var key = (id ?? string.Empty).Trim();
        if (key.Length == 0)
        {
            return;
        }

        // An item already listed with this id is selected by ordinal comparison instead of being
        // added again.
        for (var index = 0; index < ComboBoxMessage.Items.Count; index++)
        {
            if (ComboBoxMessage.Items[index] is ProPresenterMessageInfo item &&
                string.Equals(item.Id, key, StringComparison.Ordinal))
            {
                ComboBoxMessage.SelectedIndex = index;
                return;
            }
        }

        // Otherwise a placeholder item is added, labeled with the trimmed caption or, when the
        // caption is blank, with the id, and then selected.
        var label = string.IsNullOrWhiteSpace(caption) ? key : caption.Trim();
        ComboBoxMessage.Items.Add(new ProPresenterMessageInfo(key, label));
        ComboBoxMessage.SelectedIndex = ComboBoxMessage.Items.Count - 1;
    }

    private string SelectedMessageId()
    {
        // The message box is editable, so its text can differ from the selected item. A text equal
        // to the selected item's name returns that item's id.
        if (ComboBoxMessage.SelectedItem is ProPresenterMessageInfo picked
            && string.Equals(ComboBoxMessage.Text.Trim(), picked.Name, StringComparison.Ordinal))
        {
            return picked.Id;
        }

        // A text equal to the selected item's id, as in a placeholder made from a bare id, returns
        // that id.
        if (ComboBoxMessage.SelectedItem is ProPresenterMessageInfo byId
            && string.Equals(ComboBoxMessage.Text.Trim(), byId.Id, StringComparison.Ordinal))
        {
            return byId.Id;
        }

        // Anything else typed is taken as the id itself; selecting an item named Nursery with id
        // abc returns abc, while typing xyz over it returns xyz.
        return ComboBoxMessage.Text.Trim();
    }

    private string SelectedApproval()
    {
        // With no approval choice selected, AskFirst is used.
        return ComboBoxApproval.SelectedItem is ProPresenterApprovalChoice choice
            ? choice.Code
            : "AskFirst";
    }

    private bool TryReadConnection(out string host, out int port, out string message)
    {
        host = string.Empty;
        // The port is read before the host check so that both out values are assigned on every
        // path.
        port = (int)NumericProPresenterPort.Value;

        // TryNormalizeHost turns the raw text into the host used for connecting; when it fails,
        // the no-host message is returned.
        if (!ProPresenterClient.TryNormalizeHost(TextBoxProPresenterHost.Text, out host))
        {
            message = Strings.ProPresenter_NoHost;
            return false;
        }

        // Ports outside 1 to 65535 are refused with the bad-port message.
        if (port < 1 || port > 65535)
        {
            message = Strings.ProPresenter_BadPort;
            return false;
        }

        message = string.Empty;
        return true;
    }

    private async void ButtonRefreshMessages_Click(object sender, EventArgs e)
    {
        await LoadMessagesAsync(true);
    }

    private async System.Threading.Tasks.Task LoadMessagesAsync(bool reportFailure)
    {
        if (!TryReadConnection(out var host, out var port, out var reason))
        {
            if (reportFailure)
            {
                LabelStatus.Text = reason;
            }

            return;
        }

        // The current message id is captured before the list is cleared, so it can be selected
        // again afterwards.
        var previous = SelectedMessageId();
        try
        {
            using var client = new ProPresenterClient(host, port);
            var messages = await client.ListMessagesAsync();
            // Items are cleared only after the list call has succeeded, so a failed call leaves
            // the old items in place.
            ComboBoxMessage.Items.Clear();
            foreach (var message in messages)
            {
                ComboBoxMessage.Items.Add(message);
            }

            // A previous choice is selected again, or added as a placeholder when ProPresenter no
            // longer lists it; with no previous choice, the first listed message is selected.
            if (previous.Length > 0)
            {
                RememberMessage(previous, previous);
            }
            else if (ComboBoxMessage.Items.Count > 0)
            {
                ComboBoxMessage.SelectedIndex = 0;
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("ProPresenter message list failed.", exception);
            // On failure the previous choice is selected again among the untouched items, so
            // saving afterwards keeps the same message id.
            if (previous.Length > 0)
            {
                RememberMessage(previous, previous);
            }

            if (reportFailure)
            {
                LabelStatus.Text = ErrorReportClassifier.InlineStatus("ProPresenter");
            }
        }
    }

    private void ButtonOpenRequests_Click(object sender, EventArgs e)
    {
        FormProPresenterRequests.Open();
    }

    private void ToggleHeadcount_CheckedChanged(object sender, EventArgs e)
    {
        if (_loading)
        {
            return;
        }

        // The headcount switch is saved the moment it changes, without waiting for Save.
        ProPresenterSettings.SaveHeadcount(ToggleHeadcount.Checked);
    }

    private void ToggleSlideLog_CheckedChanged(object sender, EventArgs e)
    {
        if (_loading)
        {
            return;
        }

        ProPresenterSettings.SaveSlideLog(ToggleSlideLog.Checked);
        // The slide log service is started after the new setting is saved.
        ProPresenterSlideLogService.Instance.Start();
    }

    private void ButtonOpenSlideLog_Click(object sender, EventArgs e)
    {
        FormProPresenterSlideLog.Open(this);
    }

    private void ToggleUrgentAlerts_CheckedChanged(object sender, EventArgs e)
    {
        if (_loading)
        {
            return;
        }

        // The urgent switch is remembered right away, and an open urgent alert dialog is refreshed
        // to match.
        StageUrgentAlert.RememberSwitch(ToggleUrgentAlerts.Checked);
        FormUrgentStageAlert.OpenInstance?.ApplySoftwareChoice();
    }

    private void ButtonOpenUrgentAlert_Click(object sender, EventArgs e)
    {
        FormUrgentStageAlert.Open();
    }

    /// <summary>Shows urgent stage controls that match the saved presentation software.</summary>
    private void ApplyUrgentChrome()
    {
        // The surface is the previewed one when set, ProPresenter under the screenshot flag, and
        // otherwise the one StageUrgentAlert picks for the current software.
        var surface = _urgentSurface
            ?? (_screenshotChrome
                ? StageUrgentAlertSurface.ProPresenter
                : StageUrgentAlert.SurfaceFor(PresentationSoftware.Current));
        // The toggle is reloaded from the saved setting with _loading forced on so its handler
        // doesn't save again; the earlier value is restored, so a call during loading leaves
        // loading on.
        var wasLoading = _loading;
        _loading = true;
        ToggleUrgentAlerts.Checked = ProPresenterSettings.UrgentAlertsEnabled;
        _loading = wasLoading;

        // The intended visibility is kept in _urgentRowShown for LayoutServiceFeatures, because
        // Visible reads false while the Service tab is out of the tab control.
        var showSwitch = StageUrgentAlert.SwitchVisible(surface);
        _urgentRowShown = showSwitch;
        ToggleUrgentAlerts.Visible = showSwitch;
        ButtonOpenUrgentAlert.Visible = showSwitch;
        ToggleUrgentAlerts.Enabled = StageUrgentAlert.SwitchEnabled(surface);
        ButtonOpenUrgentAlert.Enabled = StageUrgentAlert.SwitchEnabled(surface);

        LabelUrgentNote.Text = StageUrgentAlert.Note(surface);
        // The note shows only with the switch and only when the surface supplies text.
        LabelUrgentNote.Visible = showSwitch && LabelUrgentNote.Text.Length > 0;
        LabelUrgentNote.ForeColor = RockTheme.Label;
        LayoutServiceFeatures();
    }

    private async void ButtonClearStage_Click(object sender, EventArgs e)
    {
        // Clearing the stage headcount works only when ProPresenter is the current software;
        // otherwise the click does nothing.
        if (!PresentationSoftware.IsProPresenter)
        {
            return;
        }

        if (!TryReadConnection(out var host, out var port, out var reason))
        {
            PaintStatus(LabelProPresenterStatus, reason, false);
            return;
        }

        if (_busy)
        {
            return;
        }

        _busy = true;
        // The button is disabled while the call runs and re-enabled in finally.
        ButtonClearStage.Enabled = false;
        try
        {
            using var client = new ProPresenterClient(host, port);
            await StageHeadcount.ClearAsync(client);
            PaintStatus(LabelProPresenterStatus, Strings.ProPresenterSetup_StatusStageCleared, true);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Stage headcount clear failed.", exception);
            PaintStatus(LabelProPresenterStatus, ErrorReportClassifier.InlineStatus("ProPresenter"), false);
        }
        finally
        {
            _busy = false;
            // On re-enable, the button follows the screenshot flag or the current software, the
            // same test as at the top of this method.
            ButtonClearStage.Enabled = _screenshotChrome || PresentationSoftware.IsProPresenter;
        }
    }

    /// <summary>Service tab page before a screenshot and chooses rows to reflow.</summary>
    public void PrepareCaptureShot(string? fileName)
    {
        // File names are compared without regard to case; a null or unknown name changes nothing.
        if (string.Equals(fileName, "propresenter-setup-headcount.png", StringComparison.OrdinalIgnoreCase))
        {
            ShowHeadcountForScreenshot_Click(this, EventArgs.Empty);
            return;
        }

        if (string.Equals(fileName, "propresenter-setup-service-order.png", StringComparison.OrdinalIgnoreCase))
        {
            ShowServiceOrderForScreenshot_Click(this, EventArgs.Empty);
            return;
        }

        if (string.Equals(fileName, "propresenter-setup-urgent-alerts.png", StringComparison.OrdinalIgnoreCase))
        {
            ShowUrgentAlertsForScreenshot_Click(this, EventArgs.Empty);
            return;
        }

        if (string.Equals(fileName, "propresenter-setup-urgent-freeshow.png", StringComparison.OrdinalIgnoreCase))
        {
            ShowUrgentAlertsFreeShowForScreenshot_Click(this, EventArgs.Empty);
            return;
        }

        if (string.Equals(fileName, "propresenter-setup-urgent-none.png", StringComparison.OrdinalIgnoreCase))
        {
            ShowUrgentAlertsNoneForScreenshot_Click(this, EventArgs.Empty);
            return;
        }

        if (string.Equals(fileName, "propresenter-setup-service.png", StringComparison.OrdinalIgnoreCase))
        {
            ShowServiceTabForScreenshot_Click(this, EventArgs.Empty);
        }
    }

    private void PrepareForScreenshot(TabPage page)
    {
        // The preview surface is cleared and the flag set before the chrome is reapplied, so every
        // tab appears as it does for ProPresenter.
        _urgentSurface = null;
        _screenshotChrome = true;
        ApplySoftwareChoice();
        // The Service tab is ensured explicitly when it is the target, so it can be selected
        // below.
        if (ReferenceEquals(page, TabPageService))
        {
            SyncServiceTab(true);
        }

        if (page != null && Tabs.TabPages.Contains(page))
        {
            Tabs.SelectedTab = page;
        }
    }

    private void ShowUrgentAlertsForScreenshot_Click(object sender, EventArgs e)
    {
        PrepareForScreenshot(TabPageService);
        // The surface is set after PrepareForScreenshot, which clears it, and then both Service
        // rows are recomputed for that surface.
        _urgentSurface = StageUrgentAlertSurface.ProPresenter;
        ApplyUrgentChrome();
        ApplyServiceOrderChrome();
        ScrollServiceFeatureIntoView(ToggleUrgentAlerts);
    }

    private void ShowUrgentAlertsFreeShowForScreenshot_Click(object sender, EventArgs e)
    {
        PrepareForScreenshot(TabPageService);
        _urgentSurface = StageUrgentAlertSurface.FreeShow;
        ApplyUrgentChrome();
        ApplyServiceOrderChrome();
        // The two rows are hidden after the chrome calls, which would otherwise set their
        // visibility again; the headcount row is then scrolled to the top.
        HideUrgentAndServiceOrderRows();
        ScrollServiceFeatureIntoView(ToggleHeadcount);
    }

    private void ShowUrgentAlertsNoneForScreenshot_Click(object sender, EventArgs e)
    {
        PrepareForScreenshot(TabPageService);
        _urgentSurface = StageUrgentAlertSurface.None;
        ApplyUrgentChrome();
        ApplyServiceOrderChrome();
        HideUrgentAndServiceOrderRows();
        ScrollServiceFeatureIntoView(ToggleHeadcount);
    }

    /// <summary>Software add-in page before a screenshot.</summary>
    private void ShowConnectionTabForScreenshot_Click(object sender, EventArgs e)
    {
        PrepareForScreenshot(TabPageConnection);
    }

    /// <summary>Nursery tab before a screenshot.</summary>
    private void ShowNurseryTabForScreenshot_Click(object sender, EventArgs e)
    {
        PrepareForScreenshot(TabPageNursery);
    }

    /// <summary>Slide log tab before a screenshot.</summary>
    private void ShowSlideLogTabForScreenshot_Click(object sender, EventArgs e)
    {
        PrepareForScreenshot(TabPageSlideLog);
    }

    private void ShowSlideLogForScreenshot_Click(object sender, EventArgs e)
    {
        PrepareForScreenshot(TabPageSlideLog);
        // The slide log sample is a separate window filled with sample data and shown over this
        // form.
        var shot = new FormProPresenterSlideLog();
        shot.PrepareSample();
        ScreenshotSampleWindow.Show(shot, this);
    }

    /// <summary>OBS scenes tab for capture and marketing screenshots.</summary>
    private void ShowObsScenesTabForScreenshot_Click(object sender, EventArgs e)
    {
        PrepareForScreenshot(TabPageObsScenes);
    }

    protected override void Dispose(bool disposing)
    {
        // Only the designer container is disposed here, before the base class releases the form.
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        PanelConnection = new Panel();
        CardConnection = new RockCardPanel();
        ButtonHelp = new RockPillButton();
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        Tabs = new RockTabControl();
        TabPageConnection = new TabPage();
        TabPageNursery = new TabPage();
        PanelNursery = new Panel();
        LabelNurseryNote = new Label();
        ToggleNursery = new RockToggle();
        LabelApproval = new Label();
        ComboBoxApproval = new ComboBox();
        LabelMessage = new Label();
        ComboBoxMessage = new ComboBox();
        ButtonRefreshMessages = new RockPillButton();
        LabelToken = new Label();
        TextBoxToken = new TextBox();
        LabelTemplate = new Label();
        TextBoxTemplate = new TextBox();
        LabelTokenHint = new Label();
        ButtonOpenRequests = new RockPillButton();
        LabelStatus = new Label();
        LabelConnectionHelp = new Label();
        LabelProPresenterHost = new Label();
        TextBoxProPresenterHost = new TextBox();
        LabelProPresenterPort = new Label();
        NumericProPresenterPort = new NumericUpDown();
        ButtonTestProPresenter = new RockPillButton();
        LabelProPresenterStatus = new Label();
        ToggleHeadcount = new RockToggle();
        ButtonClearStage = new RockPillButton();
        ToggleServiceOrder = new RockToggle();
        ButtonStartServiceOrder = new RockPillButton();
        LabelServiceOrderNote = new Label();
        ToggleUrgentAlerts = new RockToggle();
        ButtonOpenUrgentAlert = new RockPillButton();
        LabelUrgentNote = new Label();
        TabPageObsScenes = new TabPage();
        PanelObs = new Panel();
        LabelObsHelp = new Label();
        LabelObsHost = new Label();
        TextBoxObsHost = new TextBox();
        LabelObsPort = new Label();
        NumericObsPort = new NumericUpDown();
        LabelObsPassword = new Label();
        TextBoxObsPassword = new TextBox();
        ButtonShowObsPassword = new RockPillButton();
        ButtonTestObs = new RockPillButton();
        LabelObsStatus = new Label();
        CheckAutoSwitch = new RockToggle();
        LabelPauseHint = new Label();
        LabelDefaultScene = new Label();
        ComboDefaultScene = new ComboBox();
        LabelClearedScene = new Label();
        ComboClearedScene = new ComboBox();
        LabelRules = new Label();
        LabelRulesHelp = new Label();
        ButtonAddRule = new RockPillButton();
        ButtonRemoveRule = new RockPillButton();
        ButtonMoveUp = new RockPillButton();
        ButtonMoveDown = new RockPillButton();
        ButtonRefreshScenes = new RockPillButton();
        GridRules = new DataGridView();
        LabelLastSwitch = new Label();
        TabPageSlideLog = new TabPage();
        PanelSlideLog = new Panel();
        LabelSlideLogHelp = new Label();
        ToggleSlideLog = new RockToggle();
        ButtonOpenSlideLog = new RockPillButton();
        RockBottomBar = new RockBottomBar();
        ButtonSave = new RockPillButton();
        ButtonClose = new RockPillButton();
        ((System.ComponentModel.ISupportInitialize)NumericProPresenterPort).BeginInit();
        ((System.ComponentModel.ISupportInitialize)NumericObsPort).BeginInit();
        ((System.ComponentModel.ISupportInitialize)GridRules).BeginInit();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        Tabs.SuspendLayout();
        TabPageConnection.SuspendLayout();
        PanelConnection.SuspendLayout();
        CardConnection.SuspendLayout();
        TabPageNursery.SuspendLayout();
        PanelNursery.SuspendLayout();
        TabPageObsScenes.SuspendLayout();
        PanelObs.SuspendLayout();
        TabPageSlideLog.SuspendLayout();
        PanelSlideLog.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();

        // Header
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = RockTheme.HeaderText;
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(1100, 64);

        LabelBrand.BackColor = RockTheme.Header;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16f);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.Text = Strings.ProPresenterSetup_LabelBrand_Text;
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;

        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 18f);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(250, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(820, 36);
        LabelPageTitle.Text = Strings.ProPresenterSetup_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

        // Body and tabs
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(Tabs);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Name = "PanelBody";

        Tabs.Controls.Add(TabPageConnection);
        Tabs.Controls.Add(TabPageNursery);
        Tabs.Controls.Add(TabPageObsScenes);
        Tabs.Controls.Add(TabPageSlideLog);
        Tabs.Dock = DockStyle.Fill;
        Tabs.Font = new Font("Segoe UI", 12f);
        Tabs.Name = "Tabs";
        Tabs.Padding = new Point(16, 8);

        // Connection tab
        TabPageConnection.BackColor = RockTheme.Page;
        TabPageConnection.Controls.Add(PanelConnection);
        TabPageConnection.Name = "TabPageConnection";
        TabPageConnection.Padding = new Padding(8);
        TabPageConnection.Text = Strings.ProPresenterSetup_TabPageConnection_Text;

        PanelConnection.AutoScroll = true;
        PanelConnection.BackColor = RockTheme.Page;
        PanelConnection.Controls.Add(CardConnection);
        PanelConnection.Dock = DockStyle.Fill;
        PanelConnection.Name = "PanelConnection";

        CardConnection.BackColor = RockTheme.Card;
        CardConnection.Controls.Add(LabelConnectionHelp);
        CardConnection.Controls.Add(LabelProPresenterHost);
        CardConnection.Controls.Add(TextBoxProPresenterHost);
        CardConnection.Controls.Add(LabelProPresenterPort);
        CardConnection.Controls.Add(NumericProPresenterPort);
        CardConnection.Controls.Add(ButtonTestProPresenter);
        CardConnection.Controls.Add(LabelProPresenterStatus);
        CardConnection.Location = new Point(12, 12);
        CardConnection.Name = "CardConnection";
        CardConnection.Size = new Size(1048, 420);
        CardConnection.Title = Strings.Get("ProPresenterSetup_CardConnection_Title");

        LabelConnectionHelp.Font = new Font("Segoe UI", 12f);
        LabelConnectionHelp.ForeColor = RockTheme.Label;
        LabelConnectionHelp.Location = new Point(20, 68);
        LabelConnectionHelp.Name = "LabelConnectionHelp";
        LabelConnectionHelp.Size = new Size(1008, 88);
        LabelConnectionHelp.Text = Strings.ProPresenterSetup_LabelConnectionHelp_Text;

        LabelProPresenterHost.Font = new Font("Segoe UI", 12f);
        LabelProPresenterHost.ForeColor = RockTheme.Label;
        LabelProPresenterHost.Location = new Point(20, 168);
        LabelProPresenterHost.Name = "LabelProPresenterHost";
        LabelProPresenterHost.Size = new Size(460, 28);
        LabelProPresenterHost.Text = Strings.ProPresenterSetup_LabelProPresenterHost_Text;

        TextBoxProPresenterHost.Font = new Font("Segoe UI", 12f);
        TextBoxProPresenterHost.Location = new Point(20, 200);
        TextBoxProPresenterHost.Name = "TextBoxProPresenterHost";
        TextBoxProPresenterHost.Size = new Size(460, 32);

        LabelProPresenterPort.Font = new Font("Segoe UI", 12f);
        LabelProPresenterPort.ForeColor = RockTheme.Label;
        LabelProPresenterPort.Location = new Point(500, 168);
        LabelProPresenterPort.Name = "LabelProPresenterPort";
        LabelProPresenterPort.Size = new Size(220, 28);
        LabelProPresenterPort.Text = Strings.ProPresenterSetup_LabelProPresenterPort_Text;

        NumericProPresenterPort.Font = new Font("Segoe UI", 12f);
        NumericProPresenterPort.Location = new Point(500, 200);
        NumericProPresenterPort.Maximum = 65535;
        NumericProPresenterPort.Minimum = 1;
        NumericProPresenterPort.Name = "NumericProPresenterPort";
        NumericProPresenterPort.Size = new Size(140, 32);
        NumericProPresenterPort.Value = 1025;

        ButtonTestProPresenter.CenterText = true;
        ButtonTestProPresenter.FlatStyle = FlatStyle.Flat;
        ButtonTestProPresenter.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonTestProPresenter.ForeColor = RockTheme.Header;
        ButtonTestProPresenter.IsLight = true;
        ButtonTestProPresenter.Location = new Point(20, 252);
        ButtonTestProPresenter.Name = "ButtonTestProPresenter";
        ButtonTestProPresenter.Size = new Size(360, 48);
        ButtonTestProPresenter.Text = Strings.ProPresenterSetup_ButtonTestProPresenter_Text;
        ButtonTestProPresenter.UseVisualStyleBackColor = false;
        ButtonTestProPresenter.Click += ButtonTestProPresenter_Click;

        LabelProPresenterStatus.Font = new Font("Segoe UI", 12f, FontStyle.Bold);
        LabelProPresenterStatus.ForeColor = RockTheme.Label;
        LabelProPresenterStatus.Location = new Point(20, 316);
        LabelProPresenterStatus.Name = "LabelProPresenterStatus";
        LabelProPresenterStatus.Size = new Size(1008, 72);

        // Service rows (placed on the Service tab by InstallServiceFeatures)
        ToggleHeadcount.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ToggleHeadcount.ForeColor = RockTheme.Label;
        ToggleHeadcount.Location = new Point(16, 316);
        ToggleHeadcount.Name = "ToggleHeadcount";
        ToggleHeadcount.Size = new Size(340, 36);
        ToggleHeadcount.Text = Strings.ProPresenterSetup_ToggleHeadcount_Text;
        ToggleHeadcount.CheckedChanged += ToggleHeadcount_CheckedChanged;

        ButtonClearStage.CenterText = true;
        ButtonClearStage.FlatStyle = FlatStyle.Flat;
        ButtonClearStage.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonClearStage.ForeColor = RockTheme.Header;
        ButtonClearStage.IsLight = true;
        ButtonClearStage.Location = new Point(372, 316);
        ButtonClearStage.Name = "ButtonClearStage";
        ButtonClearStage.Size = new Size(160, 36);
        ButtonClearStage.Text = Strings.ProPresenterSetup_ButtonClearStage_Text;
        ButtonClearStage.UseVisualStyleBackColor = false;
        ButtonClearStage.Click += ButtonClearStage_Click;

        ToggleUrgentAlerts.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ToggleUrgentAlerts.ForeColor = RockTheme.Label;
        ToggleUrgentAlerts.Location = new Point(16, 364);
        ToggleUrgentAlerts.Name = "ToggleUrgentAlerts";
        ToggleUrgentAlerts.Size = new Size(340, 36);
        ToggleUrgentAlerts.Text = Strings.ProPresenterSetup_ToggleUrgentAlerts_Text;
        ToggleUrgentAlerts.CheckedChanged += ToggleUrgentAlerts_CheckedChanged;

        ButtonOpenUrgentAlert.CenterText = true;
        ButtonOpenUrgentAlert.FlatStyle = FlatStyle.Flat;
        ButtonOpenUrgentAlert.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonOpenUrgentAlert.ForeColor = RockTheme.Header;
        ButtonOpenUrgentAlert.IsLight = true;
        ButtonOpenUrgentAlert.Location = new Point(372, 364);
        ButtonOpenUrgentAlert.Name = "ButtonOpenUrgentAlert";
        ButtonOpenUrgentAlert.Size = new Size(520, 36);
        ButtonOpenUrgentAlert.Text = Strings.ProPresenterSetup_ButtonOpenUrgentAlert_Text;
        ButtonOpenUrgentAlert.UseVisualStyleBackColor = false;
        ButtonOpenUrgentAlert.Click += ButtonOpenUrgentAlert_Click;

        LabelUrgentNote.Font = new Font("Segoe UI", 12f);
        LabelUrgentNote.ForeColor = RockTheme.Label;
        LabelUrgentNote.Location = new Point(16, 412);
        LabelUrgentNote.Name = "LabelUrgentNote";
        LabelUrgentNote.Size = new Size(980, 72);
        LabelUrgentNote.Text = Strings.ProPresenterSetup_LabelUrgentHelp_Text;

        ToggleServiceOrder.Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ToggleServiceOrder.ForeColor = RockTheme.Label;
        ToggleServiceOrder.Location = new Point(16, 500);
        ToggleServiceOrder.Name = "ToggleServiceOrder";
        ToggleServiceOrder.Size = new Size(560, 56);
        ToggleServiceOrder.Text = Strings.ProPresenterSetup_ToggleServiceOrder_Text;
        ToggleServiceOrder.CheckedChanged += ToggleServiceOrder_CheckedChanged;

        ButtonStartServiceOrder.CenterText = true;
        ButtonStartServiceOrder.FlatStyle = FlatStyle.Flat;
        ButtonStartServiceOrder.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonStartServiceOrder.ForeColor = RockTheme.Header;
        ButtonStartServiceOrder.IsLight = true;
        ButtonStartServiceOrder.Location = new Point(592, 504);
        ButtonStartServiceOrder.Name = "ButtonStartServiceOrder";
        ButtonStartServiceOrder.Size = new Size(240, 48);
        ButtonStartServiceOrder.Text = Strings.ProPresenterSetup_ButtonStartServiceOrder_Text;
        ButtonStartServiceOrder.UseVisualStyleBackColor = false;
        ButtonStartServiceOrder.Click += ButtonStartServiceOrder_Click;

        LabelServiceOrderNote.Font = new Font("Segoe UI", 12f);
        LabelServiceOrderNote.ForeColor = RockTheme.Label;
        LabelServiceOrderNote.Location = new Point(16, 568);
        LabelServiceOrderNote.Name = "LabelServiceOrderNote";
        LabelServiceOrderNote.Size = new Size(980, 48);
        LabelServiceOrderNote.Text = Strings.ProPresenterSetup_LabelServiceOrderHint_Text;

        // Nursery tab
        TabPageNursery.BackColor = RockTheme.Page;
        TabPageNursery.Controls.Add(PanelNursery);
        TabPageNursery.Name = "TabPageNursery";
        TabPageNursery.Text = Strings.ProPresenterSetup_TabPageNursery_Text;

        PanelNursery.AutoScroll = true;
        PanelNursery.BackColor = RockTheme.Page;
        PanelNursery.Controls.Add(LabelNurseryNote);
        PanelNursery.Controls.Add(ToggleNursery);
        PanelNursery.Controls.Add(LabelApproval);
        PanelNursery.Controls.Add(ComboBoxApproval);
        PanelNursery.Controls.Add(LabelMessage);
        PanelNursery.Controls.Add(ComboBoxMessage);
        PanelNursery.Controls.Add(ButtonRefreshMessages);
        PanelNursery.Controls.Add(LabelToken);
        PanelNursery.Controls.Add(TextBoxToken);
        PanelNursery.Controls.Add(LabelTemplate);
        PanelNursery.Controls.Add(TextBoxTemplate);
        PanelNursery.Controls.Add(LabelTokenHint);
        PanelNursery.Controls.Add(ButtonOpenRequests);
        PanelNursery.Controls.Add(LabelStatus);
        PanelNursery.Dock = DockStyle.Fill;
        PanelNursery.Name = "PanelNursery";

        LabelNurseryNote.Font = new Font("Segoe UI", 12f);
        LabelNurseryNote.ForeColor = RockTheme.Label;
        LabelNurseryNote.Location = new Point(16, 12);
        LabelNurseryNote.Name = "LabelNurseryNote";
        LabelNurseryNote.Size = new Size(980, 48);
        LabelNurseryNote.Text = "";
        LabelNurseryNote.Visible = false;

        ToggleNursery.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ToggleNursery.ForeColor = RockTheme.Label;
        ToggleNursery.Location = new Point(16, 68);
        ToggleNursery.Name = "ToggleNursery";
        ToggleNursery.Size = new Size(340, 36);
        ToggleNursery.Text = Strings.ProPresenter_ToggleNursery_Text;

        LabelApproval.Font = new Font("Segoe UI", 12f);
        LabelApproval.ForeColor = RockTheme.Label;
        LabelApproval.Location = new Point(16, 116);
        LabelApproval.Name = "LabelApproval";
        LabelApproval.Size = new Size(280, 28);
        LabelApproval.Text = Strings.ProPresenter_LabelApproval_Text;

        ComboBoxApproval.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxApproval.Font = new Font("Segoe UI", 12f);
        ComboBoxApproval.Location = new Point(300, 114);
        ComboBoxApproval.Name = "ComboBoxApproval";
        ComboBoxApproval.Size = new Size(520, 29);

        LabelMessage.Font = new Font("Segoe UI", 12f);
        LabelMessage.ForeColor = RockTheme.Label;
        LabelMessage.Location = new Point(16, 160);
        LabelMessage.Name = "LabelMessage";
        LabelMessage.Size = new Size(280, 28);
        LabelMessage.Text = Strings.ProPresenter_LabelMessage_Text;

        ComboBoxMessage.Font = new Font("Segoe UI", 12f);
        ComboBoxMessage.Location = new Point(300, 158);
        ComboBoxMessage.Name = "ComboBoxMessage";
        ComboBoxMessage.Size = new Size(400, 29);

        ButtonRefreshMessages.CenterText = true;
        ButtonRefreshMessages.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonRefreshMessages.ForeColor = RockTheme.Header;
        ButtonRefreshMessages.IsLight = true;
        ButtonRefreshMessages.Location = new Point(716, 154);
        ButtonRefreshMessages.Name = "ButtonRefreshMessages";
        ButtonRefreshMessages.Size = new Size(220, 36);
        ButtonRefreshMessages.Text = Strings.ProPresenter_ButtonRefreshMessages_Text;
        ButtonRefreshMessages.Click += ButtonRefreshMessages_Click;

        LabelToken.Font = new Font("Segoe UI", 12f);
        LabelToken.ForeColor = RockTheme.Label;
        LabelToken.Location = new Point(16, 208);
        LabelToken.Name = "LabelToken";
        LabelToken.Size = new Size(280, 28);
        LabelToken.Text = Strings.ProPresenter_LabelToken_Text;

        TextBoxToken.Font = new Font("Segoe UI", 12f);
        TextBoxToken.Location = new Point(300, 206);
        TextBoxToken.Name = "TextBoxToken";
        TextBoxToken.Size = new Size(200, 29);
        TextBoxToken.Text = "Code";

        LabelTemplate.Font = new Font("Segoe UI", 12f);
        LabelTemplate.ForeColor = RockTheme.Label;
        LabelTemplate.Location = new Point(16, 252);
        LabelTemplate.Name = "LabelTemplate";
        LabelTemplate.Size = new Size(280, 28);
        LabelTemplate.Text = Strings.ProPresenter_LabelTemplate_Text;

        TextBoxTemplate.Font = new Font("Segoe UI", 12f);
        TextBoxTemplate.Location = new Point(300, 250);
        TextBoxTemplate.Name = "TextBoxTemplate";
        TextBoxTemplate.Size = new Size(636, 29);
        TextBoxTemplate.Text = Strings.ProPresenter_DefaultTemplate;

        LabelTokenHint.Font = new Font("Segoe UI", 11f);
        LabelTokenHint.ForeColor = RockTheme.Label;
        LabelTokenHint.Location = new Point(16, 292);
        LabelTokenHint.Name = "LabelTokenHint";
        LabelTokenHint.Size = new Size(980, 72);
        LabelTokenHint.Text = Strings.ProPresenter_LabelTokenHint_Text;

        ButtonOpenRequests.CenterText = true;
        ButtonOpenRequests.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonOpenRequests.ForeColor = RockTheme.Header;
        ButtonOpenRequests.IsLight = true;
        ButtonOpenRequests.Location = new Point(16, 376);
        ButtonOpenRequests.Name = "ButtonOpenRequests";
        ButtonOpenRequests.Size = new Size(280, 48);
        ButtonOpenRequests.Text = Strings.ProPresenter_ButtonOpenRequests_Text;
        ButtonOpenRequests.Click += ButtonOpenRequests_Click;

        LabelStatus.Font = new Font("Segoe UI", 12f);
        LabelStatus.ForeColor = RockTheme.Label;
        LabelStatus.Location = new Point(16, 436);
        LabelStatus.Name = "LabelStatus";
        LabelStatus.Size = new Size(980, 40);

        // OBS scenes tab
        TabPageObsScenes.BackColor = RockTheme.Page;
        TabPageObsScenes.Controls.Add(PanelObs);
        TabPageObsScenes.Name = "TabPageObsScenes";
        TabPageObsScenes.Text = Strings.ProPresenterSetup_TabPageObsScenes_Text;

        PanelObs.AutoScroll = true;
        PanelObs.BackColor = RockTheme.Page;
        PanelObs.Controls.Add(LabelObsHelp);
        PanelObs.Controls.Add(LabelObsHost);
        PanelObs.Controls.Add(TextBoxObsHost);
        PanelObs.Controls.Add(LabelObsPort);
        PanelObs.Controls.Add(NumericObsPort);
        PanelObs.Controls.Add(LabelObsPassword);
        PanelObs.Controls.Add(TextBoxObsPassword);
        PanelObs.Controls.Add(ButtonShowObsPassword);
        PanelObs.Controls.Add(ButtonTestObs);
        PanelObs.Controls.Add(LabelObsStatus);
        PanelObs.Controls.Add(CheckAutoSwitch);
        PanelObs.Controls.Add(LabelPauseHint);
        PanelObs.Controls.Add(LabelDefaultScene);
        PanelObs.Controls.Add(ComboDefaultScene);
        PanelObs.Controls.Add(LabelClearedScene);
        PanelObs.Controls.Add(ComboClearedScene);
        PanelObs.Controls.Add(LabelRules);
        PanelObs.Controls.Add(LabelRulesHelp);
        PanelObs.Controls.Add(ButtonAddRule);
        PanelObs.Controls.Add(ButtonRemoveRule);
        PanelObs.Controls.Add(ButtonMoveUp);
        PanelObs.Controls.Add(ButtonMoveDown);
        PanelObs.Controls.Add(ButtonRefreshScenes);
        PanelObs.Controls.Add(GridRules);
        PanelObs.Controls.Add(LabelLastSwitch);
        PanelObs.Dock = DockStyle.Fill;
        PanelObs.Name = "PanelObs";

        LabelObsHelp.Font = new Font("Segoe UI", 11f);
        LabelObsHelp.ForeColor = RockTheme.Label;
        LabelObsHelp.Location = new Point(16, 8);
        LabelObsHelp.Name = "LabelObsHelp";
        LabelObsHelp.Size = new Size(980, 52);
        LabelObsHelp.Text = Strings.ProPresenterSetup_LabelObsHelp_Text;

        LabelObsHost.Font = new Font("Segoe UI", 12f);
        LabelObsHost.ForeColor = RockTheme.Label;
        LabelObsHost.Location = new Point(16, 68);
        LabelObsHost.Name = "LabelObsHost";
        LabelObsHost.Size = new Size(280, 24);
        LabelObsHost.Text = Strings.ProPresenterSetup_LabelObsHost_Text;

        TextBoxObsHost.Font = new Font("Segoe UI", 12f);
        TextBoxObsHost.Location = new Point(16, 94);
        TextBoxObsHost.Name = "TextBoxObsHost";
        TextBoxObsHost.Size = new Size(280, 29);

        LabelObsPort.Font = new Font("Segoe UI", 12f);
        LabelObsPort.ForeColor = RockTheme.Label;
        LabelObsPort.Location = new Point(312, 68);
        LabelObsPort.Name = "LabelObsPort";
        LabelObsPort.Size = new Size(120, 24);
        LabelObsPort.Text = Strings.ProPresenterSetup_LabelObsPort_Text;

        NumericObsPort.Font = new Font("Segoe UI", 12f);
        NumericObsPort.Location = new Point(312, 94);
        NumericObsPort.Maximum = 65535;
        NumericObsPort.Minimum = 1;
        NumericObsPort.Name = "NumericObsPort";
        NumericObsPort.Size = new Size(120, 29);
        NumericObsPort.Value = 4455;

        LabelObsPassword.AutoEllipsis = false;
        LabelObsPassword.Font = new Font("Segoe UI", 12f);
        LabelObsPassword.ForeColor = RockTheme.Label;
        LabelObsPassword.Location = new Point(452, 68);
        LabelObsPassword.Name = "LabelObsPassword";
        LabelObsPassword.Size = new Size(360, 28);
        LabelObsPassword.Text = Strings.ProPresenterSetup_LabelObsPassword_Text;

        TextBoxObsPassword.Font = new Font("Segoe UI", 12f);
        TextBoxObsPassword.Location = new Point(452, 94);
        TextBoxObsPassword.Name = "TextBoxObsPassword";
        TextBoxObsPassword.PasswordChar = '●';
        TextBoxObsPassword.Size = new Size(240, 29);
        TextBoxObsPassword.UseSystemPasswordChar = true;

        ButtonShowObsPassword.AccessibleName = Strings.ProPresenterSetup_ButtonShowObsPassword_AccessibleName;
        ButtonShowObsPassword.CenterText = true;
        ButtonShowObsPassword.FlatStyle = FlatStyle.Flat;
        ButtonShowObsPassword.Font = new Font("Segoe UI", 12f);
        ButtonShowObsPassword.ForeColor = RockTheme.Header;
        ButtonShowObsPassword.IsLight = true;
        ButtonShowObsPassword.Location = new Point(700, 94);
        ButtonShowObsPassword.Name = "ButtonShowObsPassword";
        ButtonShowObsPassword.Size = new Size(44, 29);
        ButtonShowObsPassword.TabStop = false;
        ButtonShowObsPassword.Tag = "TextBoxObsPassword";
        ButtonShowObsPassword.UseVisualStyleBackColor = false;
        ButtonShowObsPassword.Click += ButtonShowObsPassword_Click;

        ButtonTestObs.CenterText = true;
        ButtonTestObs.FlatStyle = FlatStyle.Flat;
        ButtonTestObs.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonTestObs.ForeColor = RockTheme.Header;
        ButtonTestObs.IsLight = true;
        ButtonTestObs.Location = new Point(760, 88);
        ButtonTestObs.Name = "ButtonTestObs";
        ButtonTestObs.Size = new Size(220, 48);
        ButtonTestObs.Text = Strings.ProPresenterSetup_ButtonTestObs_Text;
        ButtonTestObs.UseVisualStyleBackColor = false;
        ButtonTestObs.Click += ButtonTestObs_Click;

        LabelObsStatus.Font = new Font("Segoe UI", 12f, FontStyle.Bold);
        LabelObsStatus.ForeColor = RockTheme.Label;
        LabelObsStatus.Location = new Point(16, 132);
        LabelObsStatus.Name = "LabelObsStatus";
        LabelObsStatus.Size = new Size(980, 36);

        CheckAutoSwitch.Font = new Font("Segoe UI Semibold", 12f);
        CheckAutoSwitch.ForeColor = RockTheme.Label;
        CheckAutoSwitch.Location = new Point(16, 176);
        CheckAutoSwitch.Name = "CheckAutoSwitch";
        CheckAutoSwitch.Size = new Size(640, 28);
        CheckAutoSwitch.Text = Strings.ProPresenterSetup_CheckAutoSwitch_Text;
        CheckAutoSwitch.CheckedChanged += CheckAutoSwitch_CheckedChanged;

        LabelPauseHint.Font = new Font("Segoe UI", 11f);
        LabelPauseHint.ForeColor = RockTheme.Label;
        LabelPauseHint.Location = new Point(16, 208);
        LabelPauseHint.Name = "LabelPauseHint";
        LabelPauseHint.Size = new Size(980, 40);
        LabelPauseHint.Text = Strings.ProPresenterSetup_LabelPauseHint_Text;

        LabelDefaultScene.Font = new Font("Segoe UI", 12f);
        LabelDefaultScene.ForeColor = RockTheme.Label;
        LabelDefaultScene.Location = new Point(16, 256);
        LabelDefaultScene.Name = "LabelDefaultScene";
        LabelDefaultScene.Size = new Size(340, 28);
        LabelDefaultScene.Text = Strings.ProPresenterSetup_LabelDefaultScene_Text;
        LabelDefaultScene.TextAlign = ContentAlignment.MiddleLeft;

        ComboDefaultScene.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboDefaultScene.Font = new Font("Segoe UI", 12f);
        ComboDefaultScene.Location = new Point(360, 254);
        ComboDefaultScene.Name = "ComboDefaultScene";
        ComboDefaultScene.Size = new Size(420, 29);

        LabelClearedScene.Font = new Font("Segoe UI", 12f);
        LabelClearedScene.ForeColor = RockTheme.Label;
        LabelClearedScene.Location = new Point(16, 296);
        LabelClearedScene.Name = "LabelClearedScene";
        LabelClearedScene.Size = new Size(340, 28);
        LabelClearedScene.Text = Strings.ProPresenterSetup_LabelClearedScene_Text;
        LabelClearedScene.TextAlign = ContentAlignment.MiddleLeft;

        ComboClearedScene.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboClearedScene.Font = new Font("Segoe UI", 12f);
        ComboClearedScene.Location = new Point(360, 294);
        ComboClearedScene.Name = "ComboClearedScene";
        ComboClearedScene.Size = new Size(420, 29);

        LabelRules.Font = new Font("Segoe UI Semibold", 12f);
        LabelRules.ForeColor = RockTheme.Label;
        LabelRules.Location = new Point(16, 336);
        LabelRules.Name = "LabelRules";
        LabelRules.Size = new Size(400, 24);
        LabelRules.Text = Strings.ProPresenterSetup_LabelRules_Text;

        LabelRulesHelp.Font = new Font("Segoe UI", 11f);
        LabelRulesHelp.ForeColor = RockTheme.Label;
        LabelRulesHelp.Location = new Point(16, 360);
        LabelRulesHelp.Name = "LabelRulesHelp";
        LabelRulesHelp.Size = new Size(980, 36);
        LabelRulesHelp.Text = Strings.ProPresenterSetup_LabelRulesHelp_Text;

        ButtonAddRule.CenterText = true;
        ButtonAddRule.FlatStyle = FlatStyle.Flat;
        ButtonAddRule.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonAddRule.ForeColor = RockTheme.Header;
        ButtonAddRule.IsLight = true;
        ButtonAddRule.Location = new Point(16, 404);
        ButtonAddRule.Name = "ButtonAddRule";
        ButtonAddRule.Size = new Size(160, 36);
        ButtonAddRule.Text = Strings.ProPresenterSetup_ButtonAddRule_Text;
        ButtonAddRule.UseVisualStyleBackColor = false;
        ButtonAddRule.Click += ButtonAddRule_Click;

        ButtonRemoveRule.CenterText = true;
        ButtonRemoveRule.FlatStyle = FlatStyle.Flat;
        ButtonRemoveRule.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonRemoveRule.ForeColor = RockTheme.Header;
        ButtonRemoveRule.IsLight = true;
        ButtonRemoveRule.Location = new Point(196, 404);
        ButtonRemoveRule.Name = "ButtonRemoveRule";
        ButtonRemoveRule.Size = new Size(220, 36);
        ButtonRemoveRule.Text = Strings.ProPresenterSetup_ButtonRemoveRule_Text;
        ButtonRemoveRule.UseVisualStyleBackColor = false;
        ButtonRemoveRule.Click += ButtonRemoveRule_Click;

        ButtonMoveUp.CenterText = true;
        ButtonMoveUp.FlatStyle = FlatStyle.Flat;
        ButtonMoveUp.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonMoveUp.ForeColor = RockTheme.Header;
        ButtonMoveUp.IsLight = true;
        ButtonMoveUp.Location = new Point(436, 404);
        ButtonMoveUp.Name = "ButtonMoveUp";
        ButtonMoveUp.Size = new Size(140, 36);
        ButtonMoveUp.Text = Strings.ProPresenterSetup_ButtonMoveUp_Text;
        ButtonMoveUp.UseVisualStyleBackColor = false;
        ButtonMoveUp.Click += ButtonMoveUp_Click;

        ButtonMoveDown.CenterText = true;
        ButtonMoveDown.FlatStyle = FlatStyle.Flat;
        ButtonMoveDown.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonMoveDown.ForeColor = RockTheme.Header;
        ButtonMoveDown.IsLight = true;
        ButtonMoveDown.Location = new Point(586, 404);
        ButtonMoveDown.Name = "ButtonMoveDown";
        ButtonMoveDown.Size = new Size(160, 36);
        ButtonMoveDown.Text = Strings.ProPresenterSetup_ButtonMoveDown_Text;
        ButtonMoveDown.UseVisualStyleBackColor = false;
        ButtonMoveDown.Click += ButtonMoveDown_Click;

        ButtonRefreshScenes.CenterText = true;
        ButtonRefreshScenes.FlatStyle = FlatStyle.Flat;
        ButtonRefreshScenes.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonRefreshScenes.ForeColor = RockTheme.Header;
        ButtonRefreshScenes.IsLight = true;
        ButtonRefreshScenes.Location = new Point(746, 404);
        ButtonRefreshScenes.Name = "ButtonRefreshScenes";
        ButtonRefreshScenes.Size = new Size(220, 36);
        ButtonRefreshScenes.Text = Strings.ProPresenterSetup_ButtonRefreshScenes_Text;
        ButtonRefreshScenes.UseVisualStyleBackColor = false;
        ButtonRefreshScenes.Click += ButtonRefreshScenes_Click;

        GridRules.AllowUserToAddRows = false;
        GridRules.AllowUserToDeleteRows = false;
        GridRules.BackgroundColor = RockTheme.Page;
        GridRules.Location = new Point(16, 456);
        GridRules.MultiSelect = false;
        GridRules.Name = "GridRules";
        GridRules.RowHeadersVisible = false;
        GridRules.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        GridRules.Size = new Size(980, 180);

        LabelLastSwitch.Font = new Font("Segoe UI", 12f);
        LabelLastSwitch.ForeColor = RockTheme.Label;
        LabelLastSwitch.Location = new Point(16, 648);
        LabelLastSwitch.Name = "LabelLastSwitch";
        LabelLastSwitch.Size = new Size(980, 48);

        // Bottom bar
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonSave);
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(1100, 72);

        ButtonSave.CenterText = true;
        ButtonSave.FlatStyle = FlatStyle.Flat;
        ButtonSave.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonSave.ForeColor = Color.White;
        ButtonSave.IsPrimary = true;
        ButtonSave.Location = new Point(624, 12);
        ButtonSave.Name = "ButtonSave";
        ButtonSave.Size = new Size(160, 48);
        ButtonSave.Text = Strings.ProPresenterSetup_ButtonSave_Text;
        ButtonSave.UseVisualStyleBackColor = false;
        ButtonSave.Click += ButtonSave_Click;

        ButtonHelp.CenterText = true;
        ButtonHelp.FlatStyle = FlatStyle.Flat;
        ButtonHelp.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonHelp.ForeColor = Color.White;
        ButtonHelp.IsDanger = true;
        ButtonHelp.Location = new Point(796, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.Size = new Size(120, 48);
        ButtonHelp.TabStop = false;
        ButtonHelp.Text = Strings.Get("ProPresenterSetup_ButtonHelp_Text");
        ButtonHelp.UseVisualStyleBackColor = false;
        ButtonHelp.Click += ButtonHelp_Click;

        ButtonClose.CenterText = true;
        ButtonClose.FlatStyle = FlatStyle.Flat;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonClose.ForeColor = RockTheme.Header;
        ButtonClose.IsLight = true;
        ButtonClose.Location = new Point(928, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new Size(160, 48);
        ButtonClose.Text = Strings.ProPresenterSetup_ButtonClose_Text;
        ButtonClose.UseVisualStyleBackColor = false;
        ButtonClose.Click += ButtonClose_Click;

        // Slide log tab
        TabPageSlideLog.BackColor = RockTheme.Page;
        TabPageSlideLog.Controls.Add(PanelSlideLog);
        TabPageSlideLog.Name = "TabPageSlideLog";
        TabPageSlideLog.Text = Strings.ProPresenterSetup_TabPageSlideLog_Text;

        PanelSlideLog.AutoScroll = true;
        PanelSlideLog.BackColor = RockTheme.Page;
        PanelSlideLog.Controls.Add(LabelSlideLogHelp);
        PanelSlideLog.Controls.Add(ToggleSlideLog);
        PanelSlideLog.Controls.Add(ButtonOpenSlideLog);
        PanelSlideLog.Dock = DockStyle.Fill;
        PanelSlideLog.Name = "PanelSlideLog";

        LabelSlideLogHelp.Font = new Font("Segoe UI", 12f);
        LabelSlideLogHelp.ForeColor = RockTheme.Label;
        LabelSlideLogHelp.Location = new Point(16, 16);
        LabelSlideLogHelp.Name = "LabelSlideLogHelp";
        LabelSlideLogHelp.Size = new Size(980, 160);
        LabelSlideLogHelp.Text = Strings.ProPresenterSetup_LabelSlideLogHelp_Text;

        ToggleSlideLog.Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ToggleSlideLog.ForeColor = RockTheme.Label;
        ToggleSlideLog.Location = new Point(16, 192);
        ToggleSlideLog.Name = "ToggleSlideLog";
        ToggleSlideLog.Size = new Size(640, 56);
        ToggleSlideLog.Text = Strings.ProPresenterSetup_ToggleSlideLog_Text;
        ToggleSlideLog.CheckedChanged += ToggleSlideLog_CheckedChanged;

        ButtonOpenSlideLog.CenterText = true;
        ButtonOpenSlideLog.FlatStyle = FlatStyle.Flat;
        ButtonOpenSlideLog.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonOpenSlideLog.ForeColor = RockTheme.Header;
        ButtonOpenSlideLog.IsLight = true;
        ButtonOpenSlideLog.Location = new Point(16, 268);
        ButtonOpenSlideLog.Name = "ButtonOpenSlideLog";
        ButtonOpenSlideLog.Size = new Size(360, 48);
        ButtonOpenSlideLog.Text = Strings.ProPresenterSetup_ButtonOpenSlideLog_Text;
        ButtonOpenSlideLog.UseVisualStyleBackColor = false;
        ButtonOpenSlideLog.Click += ButtonOpenSlideLog_Click;

        // Form
        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        ClientSize = new Size(1100, 860);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormProPresenterSetup";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.ProPresenterSetup_Form_Text;
        ((System.ComponentModel.ISupportInitialize)NumericProPresenterPort).EndInit();
        ((System.ComponentModel.ISupportInitialize)NumericObsPort).EndInit();
        ((System.ComponentModel.ISupportInitialize)GridRules).EndInit();
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        Tabs.ResumeLayout(false);
        TabPageConnection.ResumeLayout(false);
        PanelConnection.ResumeLayout(false);
        CardConnection.ResumeLayout(false);
        TabPageNursery.ResumeLayout(false);
        PanelNursery.ResumeLayout(false);
        PanelNursery.PerformLayout();
        TabPageObsScenes.ResumeLayout(false);
        PanelObs.ResumeLayout(false);
        TabPageSlideLog.ResumeLayout(false);
        PanelSlideLog.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }

    /// <summary>Builds the Service tab with its feature rows.</summary>
    private void InstallServiceFeatures()
    {
        // The Service tab is built in code but not added to Tabs here; SyncServiceTab adds or
        // removes it depending on the software.
        TabPageService = new TabPage
        {
            Name = "TabPageService",
            Text = Strings.Get("ProPresenterSetup_TabService_Text"),
            BackColor = RockTheme.Page,
            Padding = new Padding(8),
            Size = new Size(1100, 596),
        };
        // The tab page gets its own tooltip key.
        LorleVelToolTips.Set(TabPageService, "ProPresenterSetup_TabPageService_ToolTip");

        // AutoScroll only; the card is laid out at its natural size by LayoutServiceFeatures.
        PanelServiceBody = new Panel
        {
            Name = "PanelServiceBody",
            Dock = DockStyle.Fill,
            AutoScroll = true,
            BackColor = RockTheme.Page,
        };

        // The size set here is only a start; LayoutServiceFeatures resets the card's location and
        // size to fit its rows.
        CardServiceFeatures = new RockCardPanel
        {
            Name = "CardServiceFeatures",
            Title = Strings.Get("ProPresenterSetup_CardServiceFeatures_Title"),
            BackColor = RockTheme.Card,
            Location = new Point(12, 8),
            Size = new Size(1048, 640),
        };

        // Notes and switches share one style through MakeNote and MakeSwitch; the status labels
        // start empty, so they take no height until a status arrives.
        LabelHeadcountNote = MakeNote("LabelHeadcountNote", Strings.Get("ProPresenterSetup_LabelHeadcountNote_Text"));
        LabelClosingNote = MakeNote("LabelClosingNote", Strings.Get("ProPresenterSetup_LabelClosingNote_Text"));
        ToggleClosingSlide = MakeSwitch("ToggleClosingSlide", Strings.Get("ProPresenterSetup_ToggleClosingSlide_Text"));
        ButtonPreviewClosing = new RockPillButton
        {
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 15f),
            ForeColor = Color.White,
            IsPrimary = true,
            Name = "ButtonPreviewClosing",
            Size = new Size(760, 48),
            Text = Strings.Get("ProPresenterSetup_ButtonPreviewClosing_Text"),
        };
        ButtonPreviewClosing.Click += ButtonPreviewClosing_Click;
        LabelClosingStatus = MakeNote("LabelClosingStatus", string.Empty);
        ToggleBoothWatch = MakeSwitch("ToggleBoothWatch", Strings.Get("ProPresenterSetup_ToggleBoothWatch_Text"));
        LabelBoothHelp = MakeNote("LabelBoothHelp", Strings.Get("ProPresenterSetup_LabelBoothHelp_Text"));
        LabelBoothStatus = MakeNote("LabelBoothStatus", string.Empty);
        ToggleScriptureFeed = MakeSwitch("ToggleScriptureFeed", Strings.Get("ProPresenterSetup_ToggleScriptureFeed_Text"));
        LabelScriptureNote = MakeNote("LabelScriptureNote", Strings.Get("ProPresenterSetup_LabelScriptureNote_Text"));
        LabelScriptureStatus = MakeNote("LabelScriptureStatus", string.Empty);
        ToggleServiceTimers = MakeSwitch("ToggleServiceTimers", Strings.Get("ProPresenterSetup_ToggleServiceTimers_Text"));
        LabelTimersNote = MakeNote("LabelTimersNote", Strings.Get("ProPresenterSetup_LabelTimersNote_Text"));
        LabelTimersStatus = MakeNote("LabelTimersStatus", string.Empty);
        TogglePrayerWall = MakeSwitch("TogglePrayerWall", Strings.Get("ProPresenterSetup_TogglePrayerWall_Text"));
        LabelPrayerNote = MakeNote("LabelPrayerNote", Strings.Get("ProPresenterSetup_LabelPrayerNote_Text"));
        LabelPrayerStatus = MakeNote("LabelPrayerStatus", string.Empty);
        ToggleBoothFallback = MakeSwitch("ToggleBoothFallback", Strings.Get("ProPresenterSetup_ToggleBoothFallback_Text"));
        LabelFallbackNote = MakeNote("LabelFallbackNote", Strings.Get("ProPresenterSetup_LabelFallbackNote_Text"));

        // The headcount, urgent and service-order controls come from InitializeComponent and are
        // given the Service style here, and their sizes feed the row layout.
        StyleLargeToggle(ToggleHeadcount);
        StyleLargeToggle(ToggleUrgentAlerts);
        StyleLargeToggle(ToggleServiceOrder);
        StyleAction(ButtonClearStage, 280);
        StyleAction(ButtonOpenUrgentAlert, 460);
        StyleAction(ButtonStartServiceOrder, 260);
        StyleNote(LabelUrgentNote);
        StyleNote(LabelServiceOrderNote);
        // Every row control is a direct child of the card, and LayoutServiceFeatures positions
        // each one by hand.
        CardServiceFeatures.Controls.Add(ToggleHeadcount);
        CardServiceFeatures.Controls.Add(ButtonClearStage);
        CardServiceFeatures.Controls.Add(LabelHeadcountNote);
        CardServiceFeatures.Controls.Add(ToggleUrgentAlerts);
        CardServiceFeatures.Controls.Add(ButtonOpenUrgentAlert);
        CardServiceFeatures.Controls.Add(LabelUrgentNote);
        CardServiceFeatures.Controls.Add(ToggleServiceOrder);
        CardServiceFeatures.Controls.Add(ButtonStartServiceOrder);
        CardServiceFeatures.Controls.Add(LabelServiceOrderNote);
        CardServiceFeatures.Controls.Add(ToggleClosingSlide);
        CardServiceFeatures.Controls.Add(ButtonPreviewClosing);
        CardServiceFeatures.Controls.Add(LabelClosingNote);
        CardServiceFeatures.Controls.Add(LabelClosingStatus);
        CardServiceFeatures.Controls.Add(ToggleBoothWatch);
        CardServiceFeatures.Controls.Add(LabelBoothHelp);
        CardServiceFeatures.Controls.Add(LabelBoothStatus);
        CardServiceFeatures.Controls.Add(ToggleScriptureFeed);
        CardServiceFeatures.Controls.Add(LabelScriptureNote);
        CardServiceFeatures.Controls.Add(LabelScriptureStatus);
        CardServiceFeatures.Controls.Add(ToggleServiceTimers);
        CardServiceFeatures.Controls.Add(LabelTimersNote);
        CardServiceFeatures.Controls.Add(LabelTimersStatus);
        CardServiceFeatures.Controls.Add(TogglePrayerWall);
        CardServiceFeatures.Controls.Add(LabelPrayerNote);
        CardServiceFeatures.Controls.Add(LabelPrayerStatus);
        CardServiceFeatures.Controls.Add(ToggleBoothFallback);
        CardServiceFeatures.Controls.Add(LabelFallbackNote);
        PanelServiceBody.Controls.Add(CardServiceFeatures);
        TabPageService.Controls.Add(PanelServiceBody);

        // Saved values are set before the CheckedChanged handlers are attached, so loading them
        // doesn't save anything or write log lines.
        var loaded = ProPresenterServiceFeatureStore.Load();
        ToggleClosingSlide.Checked = loaded.ClosingSlideEnabled;
        ToggleBoothWatch.Checked = loaded.BoothWatchEnabled;
        ToggleScriptureFeed.Checked = loaded.ScriptureFeedEnabled;
        ToggleServiceTimers.Checked = loaded.ServiceTimersEnabled;
        TogglePrayerWall.Checked = loaded.PrayerWallEnabled;
        ToggleBoothFallback.Checked = loaded.BoothFallbackEnabled;
        // Each switch saves through SaveSwitch as soon as it changes.
        ToggleClosingSlide.CheckedChanged += ToggleClosingSlide_CheckedChanged;
        ToggleBoothWatch.CheckedChanged += ToggleBoothWatch_CheckedChanged;
        ToggleScriptureFeed.CheckedChanged += ToggleScriptureFeed_CheckedChanged;
        ToggleServiceTimers.CheckedChanged += ToggleServiceTimers_CheckedChanged;
        TogglePrayerWall.CheckedChanged += TogglePrayerWall_CheckedChanged;
        ToggleBoothFallback.CheckedChanged += ToggleBoothFallback_CheckedChanged;
        LorleVelToolTips.Set(ToggleClosingSlide, "ProPresenterSetup_ToggleClosingSlide_ToolTip");
        LorleVelToolTips.Set(ButtonPreviewClosing, "ProPresenterSetup_ButtonPreviewClosing_ToolTip");
        LorleVelToolTips.Set(ToggleBoothWatch, "ProPresenterSetup_ToggleBoothWatch_ToolTip");
        LorleVelToolTips.Set(ToggleScriptureFeed, "ProPresenterSetup_ToggleScriptureFeed_ToolTip");
        LorleVelToolTips.Set(ToggleServiceTimers, "ProPresenterSetup_ToggleServiceTimers_ToolTip");
        LorleVelToolTips.Set(TogglePrayerWall, "ProPresenterSetup_TogglePrayerWall_ToolTip");
        LorleVelToolTips.Set(ToggleBoothFallback, "ProPresenterSetup_ToggleBoothFallback_ToolTip");
        // The booth and during-service status events are static, so they are removed on close to
        // keep closed forms from being called.
        BoothWatchService.StatusChanged += OnBoothStatus;
        DuringServiceFeedService.StatusChanged += OnDuringStatus;
        FormClosed += (_, _) =>
        {
            BoothWatchService.StatusChanged -= OnBoothStatus;
            DuringServiceFeedService.StatusChanged -= OnDuringStatus;
        };
        // Layout runs again on Load and when DPI changes, because the row sizes depend on the
        // panel's client size and DeviceDpi.
        Load += (_, _) => LayoutServiceFeatures();
        DpiChanged += (_, _) => LayoutServiceFeatures();
        // Both status labels are filled before the first layout so their rows get their height
        // from the start.
        PaintBoothStatus();
        PaintDuringStatus();
        LayoutServiceFeatures();
    }

    private void SyncServiceTab(bool show)
    {
        // Returns when called before InstallServiceFeatures has built the tab.
        if (TabPageService == null)
        {
            return;
        }

        // Adding and removing happen only on a real change, so repeated calls neither duplicate
        // the tab nor change the selection needlessly.
        var contained = Tabs.TabPages.Contains(TabPageService);
        if (show && !contained)
        {
            Tabs.TabPages.Add(TabPageService);
            StyleCTextGuard.Fit(Tabs);
        }
        else if (!show && contained)
        {
            // If the Service tab is selected when it is removed, Connection is selected instead,
            // or OBS scenes when Connection is absent.
            if (ReferenceEquals(Tabs.SelectedTab, TabPageService))
            {
                if (Tabs.TabPages.Contains(TabPageConnection))
                {
                    Tabs.SelectedTab = TabPageConnection;
                }
                else if (Tabs.TabPages.Contains(TabPageObsScenes))
                {
                    Tabs.SelectedTab = TabPageObsScenes;
                }
            }

            Tabs.TabPages.Remove(TabPageService);
        }

        // Only the switches built in code follow show; the headcount, urgent and service-order
        // controls are handled by the chrome methods.
        ToggleClosingSlide.Enabled = show;
        ButtonPreviewClosing.Enabled = show;
        ToggleBoothWatch.Enabled = show;
        ToggleScriptureFeed.Enabled = show;
        ToggleServiceTimers.Enabled = show;
        TogglePrayerWall.Enabled = show;
        ToggleBoothFallback.Enabled = show;
        PaintBoothStatus();
        LayoutServiceFeatures();
    }

    /// <summary>
    /// Guards against nested layout. Many handlers and paint methods call LayoutServiceFeatures,
    /// and a call that arrives while one is already running returns at once.
    /// </summary>
    private bool _layingOutService;

    /// <summary>
    /// Lays the card's feature rows top to bottom and gives the card its real height.
    /// Each row's note text and status wrap onto however many lines they need, so the
    /// rows are measured first (at the card's width, less its padding) and then placed.
    /// A hidden row contributes no height and nothing overlaps the next one.
    /// </summary>
    private void LayoutServiceFeatures()
    {
        // Returns when a layout is already running or the card is missing or disposed.
        if (_layingOutService || CardServiceFeatures == null || CardServiceFeatures.IsDisposed)
        {
            return;
        }

        _layingOutService = true;
        try
        {
            // DPI below 96 is treated as 96, so the scaled sizes never shrink below their base
            // values.
            var dpi = Math.Max(96, DeviceDpi);
            var viewportWidth = PanelServiceBody.ClientSize.Width;
            // A panel narrower than the scaled 640, for example one not yet sized while the tab is
            // hidden, is measured as the scaled 1072 instead.
            if (viewportWidth < ServiceFeatureRowLayout.Scale(640, dpi))
            {
                viewportWidth = ServiceFeatureRowLayout.Scale(1072, dpi);
            }

            // The card's width is the viewport less a scaled 24 margin; if Scale returns 24 at
            // this DPI, an 1100-pixel viewport gives a 1076-pixel card.
            var width = viewportWidth - ServiceFeatureRowLayout.Scale(24, dpi);
            // The row order here is fixed, and the indexes 0 to 8 passed to ApplyFeatureRow below
            // must match it.
            var specs = new List<ServiceFeatureRowLayout.RowSpec>
            {
                FeatureRow(true, ToggleHeadcount, ButtonClearStage, LabelHeadcountNote, null),
                FeatureRow(_urgentRowShown, ToggleUrgentAlerts, ButtonOpenUrgentAlert, LabelUrgentNote, null),
                FeatureRow(_serviceOrderRowShown, ToggleServiceOrder, ButtonStartServiceOrder, LabelServiceOrderNote, null),
                FeatureRow(true, ToggleClosingSlide, ButtonPreviewClosing, LabelClosingNote, LabelClosingStatus),
                FeatureRow(true, ToggleBoothWatch, null, LabelBoothHelp, LabelBoothStatus),
                FeatureRow(true, ToggleScriptureFeed, null, LabelScriptureNote, LabelScriptureStatus),
                FeatureRow(true, ToggleServiceTimers, null, LabelTimersNote, LabelTimersStatus),
                FeatureRow(true, TogglePrayerWall, null, LabelPrayerNote, LabelPrayerStatus),
                FeatureRow(true, ToggleBoothFallback, null, LabelFallbackNote, null),
            };

            var places = new List<ServiceFeatureRowLayout.RowPlace>();
            // Stack fills places with one placement per spec and returns the card's total height.
            var cardHeight = ServiceFeatureRowLayout.Stack(width, dpi, specs, places);

            var viewportHeight = PanelServiceBody.ClientSize.Height;
            // A height of 0 means the panel isn't sized yet, so the scrollbar check is skipped.
            if (viewportHeight > 0)
            {
                // A card taller than the viewport brings up a vertical scrollbar, so the rows are
                // stacked again at a width reduced by the scrollbar, but not below the scaled 640.
                if (cardHeight > viewportHeight)
                {
                    width -= SystemInformation.VerticalScrollBarWidth;
                    if (width < ServiceFeatureRowLayout.Scale(640, dpi))
                    {
                        width = ServiceFeatureRowLayout.Scale(640, dpi);
                    }

                    cardHeight = ServiceFeatureRowLayout.Stack(width, dpi, specs, places);
                }
            }

            // The scroll size is the card plus the scaled padding, so the panel can scroll to the
            // card's bottom edge.
            var pad = ServiceFeatureRowLayout.Scale(24, dpi);
            CardServiceFeatures.Location = new Point(
                ServiceFeatureRowLayout.Scale(12, dpi),
                ServiceFeatureRowLayout.Scale(8, dpi));
            CardServiceFeatures.Size = new Size(width, cardHeight);
            // The scroll size uses the card's final bounds, set just above.
            PanelServiceBody.AutoScrollMinSize = new Size(
                width + pad,
                CardServiceFeatures.Bottom + pad);

            // Each row takes the visibility from its spec and the bounds from its placement.
            ApplyFeatureRow(ToggleHeadcount, ButtonClearStage, LabelHeadcountNote, null, specs[0], places[0]);
            ApplyFeatureRow(ToggleUrgentAlerts, ButtonOpenUrgentAlert, LabelUrgentNote, null, specs[1], places[1]);
            ApplyFeatureRow(ToggleServiceOrder, ButtonStartServiceOrder, LabelServiceOrderNote, null, specs[2], places[2]);
            ApplyFeatureRow(ToggleClosingSlide, ButtonPreviewClosing, LabelClosingNote, LabelClosingStatus, specs[3], places[3]);
            ApplyFeatureRow(ToggleBoothWatch, null, LabelBoothHelp, LabelBoothStatus, specs[4], places[4]);
            ApplyFeatureRow(ToggleScriptureFeed, null, LabelScriptureNote, LabelScriptureStatus, specs[5], places[5]);
            ApplyFeatureRow(ToggleServiceTimers, null, LabelTimersNote, LabelTimersStatus, specs[6], places[6]);
            ApplyFeatureRow(TogglePrayerWall, null, LabelPrayerNote, LabelPrayerStatus, specs[7], places[7]);
            ApplyFeatureRow(ToggleBoothFallback, null, LabelFallbackNote, null, specs[8], places[8]);
        }
        finally
        {
            _layingOutService = false;
        }
    }

    private static ServiceFeatureRowLayout.RowSpec FeatureRow(
        bool visible, RockToggle toggle, RockPillButton? button, Label note, Label? status)
    {
        // A note or status counts as visible only when its row is visible and it has text, so the
        // empty status labels take no space.
        var noteVisible = visible && note.Text.Length > 0;
        var statusVisible = visible && status != null && status.Text.Length > 0;
        // Heights are at least 1, and a row without a button passes a width and height of 0 with
        // HasButton false.
        return new ServiceFeatureRowLayout.RowSpec(
            visible,
            Math.Max(1, toggle.Height),
            button?.Width ?? 0,
            button?.Height ?? 0,
            button != null,
            Math.Max(1, note.Height),
            noteVisible,
            status == null ? 0 : Math.Max(1, status.Height),
            statusVisible);
    }

    private static void ApplyFeatureRow(
        RockToggle toggle, RockPillButton? button, Label note, Label? status,
        ServiceFeatureRowLayout.RowSpec spec, ServiceFeatureRowLayout.RowPlace place)
    {
        toggle.Visible = spec.Visible;
        // An empty placement keeps the control's current bounds.
        if (spec.Visible && !place.Toggle.IsEmpty)
        {
            toggle.Bounds = place.Toggle;
        }

        // Rows without a button pass null and skip this step.
        if (button != null)
        {
            button.Visible = spec.Visible && spec.HasButton;
            if (button.Visible && !place.Button.IsEmpty)
            {
                button.Bounds = place.Button;
            }
        }

        note.Visible = spec.NoteVisible;
        if (note.Visible && !place.Note.IsEmpty)
        {
            note.Bounds = place.Note;
        }

        if (status != null)
        {
            status.Visible = spec.StatusVisible;
            if (status.Visible && !place.Status.IsEmpty)
            {
                status.Bounds = place.Status;
            }
        }
    }

    private void ToggleClosingSlide_CheckedChanged(object sender, EventArgs e)
    {
        // Nothing is saved while loading or under the screenshot flag, so
        // PrepareServiceForScreenshot can turn every switch on without storing it.
        if (_loading || _screenshotChrome)
        {
            return;
        }

        // The name is used only in the log lines.
        SaveSwitch(settings => settings.ClosingSlideEnabled = ToggleClosingSlide.Checked, ToggleClosingSlide.Checked, "Weekly closing slide");
    }

    private void ToggleBoothWatch_CheckedChanged(object sender, EventArgs e)
    {
        if (_loading || _screenshotChrome)
        {
            return;
        }

        SaveSwitch(settings => settings.BoothWatchEnabled = ToggleBoothWatch.Checked, ToggleBoothWatch.Checked, "Booth crash alert");
        PaintBoothStatus();
    }

    private void ToggleScriptureFeed_CheckedChanged(object sender, EventArgs e)
    {
        if (_loading || _screenshotChrome)
        {
            return;
        }

        SaveSwitch(settings => settings.ScriptureFeedEnabled = ToggleScriptureFeed.Checked, ToggleScriptureFeed.Checked, "Scripture verse feed");
    }

    private void ToggleServiceTimers_CheckedChanged(object sender, EventArgs e)
    {
        if (_loading || _screenshotChrome)
        {
            return;
        }

        SaveSwitch(settings => settings.ServiceTimersEnabled = ToggleServiceTimers.Checked, ToggleServiceTimers.Checked, "Service timers");
    }

    private void TogglePrayerWall_CheckedChanged(object sender, EventArgs e)
    {
        if (_loading || _screenshotChrome)
        {
            return;
        }

        SaveSwitch(settings => settings.PrayerWallEnabled = TogglePrayerWall.Checked, TogglePrayerWall.Checked, "Prayer wall");
    }

    private void ToggleBoothFallback_CheckedChanged(object sender, EventArgs e)
    {
        if (_loading || _screenshotChrome)
        {
            return;
        }

        SaveSwitch(settings => settings.BoothFallbackEnabled = ToggleBoothFallback.Checked, ToggleBoothFallback.Checked, "Booth fallback stage message");
    }

    private static void SaveSwitch(Action<ProPresenterServiceFeatureSettings> apply, bool on, string name)
    {
        try
        {
            // The whole settings object is loaded, changed in one field and saved, so the other
            // switches keep their stored values.
            var settings = ProPresenterServiceFeatureStore.Load();
            apply(settings);
            // A failed save is only logged; the switch keeps its new position on screen.
            ProPresenterServiceFeatureStore.Save(settings);
            // The log line records the feature, on or off, and the name
            // ProPresenterSettings.ActorName returns.
            SimpleFileLogger.LogInfo($"{name} {(on ? "on" : "off")} by {ProPresenterSettings.ActorName()}.");
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError($"{name} was not saved.", exception);
        }
    }

    private void ButtonPreviewClosing_Click(object sender, EventArgs e)
    {
        if (_loading || _screenshotChrome)
        {
            return;
        }

        try
        {
            // Content for today is loaded, and the picture path comes from the content's Sunday
            // value.
            var content = ClosingSlideLoader.Load(DateTime.Today);
            var path = ClosingSlideFiles.PngPath(content.Sunday);
            // When the picture can't be written, the failure status is shown and the layout redone
            // so the status row gets its height.
            if (!ClosingSlideArt.TryWrite(content, path))
            {
                LabelClosingStatus.Text = Strings.Get("ClosingSlide_StatusFailed");
                LayoutServiceFeatures();
                SimpleFileLogger.LogError("The closing slide preview could not be drawn.");
                return;
            }

            // A successful draw clears any old failure, and the layout is redone before the
            // preview window opens.
            LabelClosingStatus.Text = string.Empty;
            LayoutServiceFeatures();
            SimpleFileLogger.LogInfo($"Closing slide preview opened from ProPresenter setup by {ProPresenterSettings.ActorName()}.");
            FormClosingSlidePreview.Open(this, content, path);
        }
        catch (Exception exception)
        {
            LabelClosingStatus.Text = Strings.Get("ClosingSlide_StatusFailed");
            LayoutServiceFeatures();
            SimpleFileLogger.LogError("The closing slide preview could not be opened.", exception);
        }
    }

    private void OnBoothStatus(object? sender, EventArgs e)
    {
        if (IsDisposed)
        {
            return;
        }

        // Status events may come off the UI thread, so the repaint is posted to the form's thread.
        if (InvokeRequired)
        {
            BeginInvoke(new Action(PaintBoothStatus));
            return;
        }

        PaintBoothStatus();
    }

    private void PaintBoothStatus()
    {
        // The guard covers calls that arrive before the label exists or after it is disposed.
        if (LabelBoothStatus == null || LabelBoothStatus.IsDisposed)
        {
            return;
        }

        LabelBoothStatus.Text = BoothWatchService.StatusText;
        LayoutServiceFeatures();
    }

    private void OnDuringStatus(object? sender, EventArgs e)
    {
        if (IsDisposed)
        {
            return;
        }

        if (InvokeRequired)
        {
            BeginInvoke(new Action(PaintDuringStatus));
            return;
        }

        PaintDuringStatus();
    }

    private void PaintDuringStatus()
    {
        if (LabelScriptureStatus == null || LabelScriptureStatus.IsDisposed)
        {
            return;
        }

        // One status text from the service is routed to a single row, and the other rows' labels
        // are emptied.
        var text = DuringServiceFeedService.StatusText ?? string.Empty;
        var failed = Strings.Get("DuringService_StatusFailed");
        // A failure text goes to the first switched-on feature among scripture, then timers; with
        // both off it goes to the prayer row, whatever the prayer switch shows.
        var isFailure = String.Equals(text, failed, StringComparison.Ordinal);
        // The scripture row shows the scripture status, or a failure while scripture is on.
        LabelScriptureStatus.Text = text == Strings.Get("DuringService_StatusScripture")
            || isFailure && ToggleScriptureFeed.Checked
            ? text
            : string.Empty;
        // With scripture off and timers on, a failure lands here instead.
        LabelTimersStatus.Text = text == Strings.Get("DuringService_StatusTimers")
            || isFailure && !ToggleScriptureFeed.Checked && ToggleServiceTimers.Checked
            ? text
            : string.Empty;
        // The prayer row takes both prayer statuses, or a failure when scripture and timers are
        // both off.
        LabelPrayerStatus.Text = text == Strings.Get("DuringService_StatusPrayer")
            || text == Strings.Get("DuringService_StatusPrayerEmpty")
            || isFailure && !ToggleScriptureFeed.Checked && !ToggleServiceTimers.Checked
            ? text
            : string.Empty;
        // The layout is redone because status rows with and without text have different heights.
        LayoutServiceFeatures();
    }

    private void ShowServiceTabForScreenshot_Click(object sender, EventArgs e)
    {
        PrepareServiceForScreenshot();
        ScrollServiceFeatureIntoView(ToggleBoothFallback);
    }

    private void ShowHeadcountForScreenshot_Click(object sender, EventArgs e)
    {
        PrepareServiceForScreenshot();
        ScrollServiceFeatureIntoView(ToggleHeadcount);
    }

    private void ShowServiceOrderForScreenshot_Click(object? sender, EventArgs e)
    {
        PrepareServiceForScreenshot();
        ScrollServiceFeatureIntoView(ToggleServiceOrder);
    }

    private void PrepareServiceForScreenshot()
    {
        // PrepareForScreenshot sets the screenshot flag first, so switching every row on below
        // saves nothing.
        PrepareForScreenshot(TabPageService);
        // Every feature row on so the full card is captured, not just the headcount.
        ToggleClosingSlide.Checked = true;
        ToggleBoothWatch.Checked = true;
        ToggleScriptureFeed.Checked = true;
        ToggleServiceTimers.Checked = true;
        TogglePrayerWall.Checked = true;
        ToggleBoothFallback.Checked = true;
        LayoutServiceFeatures();
    }

    /// <summary>
    /// Scrolls the Service tab so the named row sits at the top of the viewport, so a
    /// screenshot of that specific setting is readable rather than a small window into
    /// the middle of the card. The card itself is never moved or resized here.
    /// </summary>
    private void ScrollServiceFeatureIntoView(Control? row)
    {
        if (row == null || row.IsDisposed || PanelServiceBody == null || PanelServiceBody.IsDisposed)
        {
            return;
        }

        if (TabPageService != null && Tabs.TabPages.Contains(TabPageService))
        {
            Tabs.SelectedTab = TabPageService;
        }

        // The headcount row is made visible before scrolling, since the scroll is measured against
        // rows laid out in the card.
        ToggleHeadcount.Visible = true;
        // Recompute the scroll range before asking for a position.
        LayoutServiceFeatures();
        PanelServiceBody.AutoScroll = true;
        // The scroll range is made to reach at least 24 pixels past the card's bottom, so the last
        // row can be scrolled into view.
        if (PanelServiceBody.AutoScrollMinSize.Height < CardServiceFeatures.Bottom + 24)
        {
            PanelServiceBody.AutoScrollMinSize = new Size(
                CardServiceFeatures.Width,
                CardServiceFeatures.Bottom + 24);
        }

        // The chosen row is scrolled to the top of the panel, and then the form is asked to bring
        // the row, found by its Name, into view.
        ScreenshotCaptureLayout.ScrollContentToTop(PanelServiceBody, row);
        ScreenshotCaptureLayout.BringIntoView(this, row.Name);
    }

    private void HideUrgentAndServiceOrderRows()
    {
        // Both rows are hidden directly and the layout redone, so the rows below move up.
        ToggleUrgentAlerts.Visible = false;
        ButtonOpenUrgentAlert.Visible = false;
        LabelUrgentNote.Visible = false;
        ToggleServiceOrder.Visible = false;
        ButtonStartServiceOrder.Visible = false;
        LabelServiceOrderNote.Visible = false;
        LayoutServiceFeatures();
    }

    private void ShowClosingSlidePreviewForScreenshot_Click(object sender, EventArgs e)
    {
        PrepareForScreenshot(TabPageService);
        FormClosingSlidePreview.ShowSample(this);
    }

    private void ShowBoothCrashForScreenshot_Click(object sender, EventArgs e)
    {
        PrepareForScreenshot(TabPageService);
        FormBoothCrashAlert.ShowSample(this);
    }

    private void ShowBoothFallbackForScreenshot_Click(object sender, EventArgs e)
    {
        PrepareForScreenshot(TabPageService);
        FormBoothFallbackStage.ShowSample(this);
    }

    private static void StyleLargeToggle(RockToggle toggle)
    {
        // 640 by 56 is the same size MakeSwitch uses, so these reused toggles line up with the
        // code-built switches.
        toggle.Font = new Font("Segoe UI Semibold", 16f);
        toggle.ForeColor = RockTheme.Label;
        toggle.Size = new Size(640, 56);
        // Full note text lives on the next line, so this row cannot ellipsis-clip.
        toggle.AutoEllipsis = false;
    }

    private static void StyleAction(RockPillButton button, int width)
    {
        // Action buttons are light and never primary; each caller passes its own width, and the
        // height is fixed at 48 for the row layout.
        button.CenterText = true;
        button.Font = new Font("Segoe UI Semibold", 15f);
        button.ForeColor = RockTheme.Header;
        button.IsLight = true;
        button.IsPrimary = false;
        button.Size = new Size(width, 48);
    }

    private static void StyleNote(Label note)
    {
        note.Font = new Font("Segoe UI", 12f);
        note.ForeColor = RockTheme.Label;
        // The note is fixed at 980 by 28 with ellipsis, and FeatureRow reads that height when
        // stacking the row.
        note.AutoSize = false;
        note.AutoEllipsis = true;
        note.Size = new Size(980, 28);
    }

    private static Label MakeNote(string name, string text)
    {
        // Built notes get the same font, colour, size and ellipsis that StyleNote applies to the
        // reused notes.
        var label = new Label
        {
            Font = new Font("Segoe UI", 12f),
            ForeColor = RockTheme.Label,
            Name = name,
            AutoSize = false,
            AutoEllipsis = true,
            Size = new Size(980, 28),
            Text = text,
        };
        return label;
    }

    private static RockToggle MakeSwitch(string name, string text)
    {
        var toggle = new RockToggle
        {
            Font = new Font("Segoe UI Semibold", 16f),
            ForeColor = RockTheme.Label,
            Name = name,
            Size = new Size(640, 56),
            Text = text,
        };
        // The tooltip key is built from the form's class name and the control name, so each switch
        // gets its own text.
        LorleVelToolTips.Set(toggle, LorleVelToolTips.Key(nameof(FormProPresenterSetup), name));
        return toggle;
    }

    /// <summary>Scene shown in pickers; blank means nothing for that match.</summary>
    private sealed class SceneChoice
    {
        /// <summary>
        /// Name is the scene stored in the plan and Label is what the picker shows; nulls become
        /// empty strings, and an empty Name means no scene.
        /// </summary>
        public SceneChoice(string name, string label)
        {
            Name = name ?? "";
            Label = label ?? "";
        }

        public string Name { get; }

        public string Label { get; }

        /// <summary>
        /// ComboBox shows an item's ToString, so the picker displays Label while ComboScene reads
        /// Name.
        /// </summary>
        public override string ToString()
        {
            return Label;
        }
    }
}
