/*
 * Opens a dialog on a caller's TextBox. The user picks a preset or types an instruction,
 * AiWritingHelp.RunAsync returns a draft into the preview box, and Replace or Insert writes that
 * draft back into the editor. The constructor records the editor's selection once, so write-back
 * uses the positions from when the dialog opened, not the editor's live selection. _busy blocks
 * the other buttons while a request is in flight, and _hasPreview gates Replace and Insert. In
 * sample mode the preview is filled from the editor text and Create returns without building a
 * request.
 */
using System;
using System.Windows.Forms;
using PrineZo.Properties;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo;

public partial class FormAiWriting : Form
{
    private readonly TextBox _editor;

    private readonly AiWritingTarget _target;

    private readonly AiWritingMode _mode;

    /// <summary>
    /// Selection recorded at construction. CurrentText, Replace and Insert all read these values
    /// instead of the editor's current selection.
    /// </summary>
    private readonly int _selectionStart;

    private readonly int _selectionLength;

    /// <summary>
    /// When true, ButtonCreate_Click returns at once, so no request is built.
    /// </summary>
    private readonly bool _sample;

    /// <summary>
    /// Tag of the highlighted preset button. It stays empty until a preset is clicked, or until
    /// sample Improve mode sets it to "friendlier".
    /// </summary>
    private string _preset = string.Empty;

    /// <summary>
    /// Set only while ButtonCreate_Click awaits the request. Discard, Replace, Insert and Create
    /// all do nothing while it is true.
    /// </summary>
    private bool _busy;

    /// <summary>
    /// True only after a successful run or a non-empty sample preview. A new request clears it
    /// first.
    /// </summary>
    private bool _hasPreview;

    /// <summary>
    /// Builds a scratch editor holding placeholder text and opens the dialog in sample Improve
    /// mode. It does nothing if the owner is null or disposed.
    /// </summary>
    public static void ShowSample(Form owner)
    {
        if (owner != null && !owner.IsDisposed)
        {
            TextBox editor = new TextBox();
            editor.Text = "Hello {FirstName}, we are glad you visited on {VisitDate}.";
            LorleVelToolTips.Set(editor, "AiWriting_Editor_ToolTip", false);
            AiWritingTarget target = new AiWritingTarget
            {
                SurfaceId = "notifications",
                LimitToSms = () => false,
                Placement = AiWritingPlacement.StackUnder
            };
            using FormAiWriting form = new FormAiWriting(editor, target, AiWritingMode.Improve, sample: true);
            OwnedDialog.Show(owner, form);
        }
    }

    public FormAiWriting(TextBox editor, AiWritingTarget target, AiWritingMode mode)
        : this(editor, target, mode, sample: false)
    {
    }

    public FormAiWriting(TextBox editor, AiWritingTarget target, AiWritingMode mode, bool sample)
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        _editor = editor;
        _target = target ?? new AiWritingTarget();
        _mode = mode;
        _sample = sample;
        // A null editor yields start 0 and length 0. Length 0 later means the whole text is used.
        _selectionStart = editor?.SelectionStart ?? 0;
        _selectionLength = ((editor != null) ? editor.SelectionLength : 0);
        WirePresets();
        // In the default mode (writing new text) the presets are hidden. In other modes they are
        // shown, and with no selection the status warns that the whole message will be used.
        if (mode == default(AiWritingMode))
        {
            ButtonCreate.Text = Strings.AiWriting_WriteDraft_Text;
            ShowPresets(show: false);
        }
        else
        {
            ButtonCreate.Text = Strings.AiWriting_Improve_Text;
            ShowPresets(show: true);
            if (_selectionLength <= 0)
            {
                LabelStatus.Text = Strings.AiWriting_WholeMessage_Text;
            }
        }
        bool limitToSms = false;
        // A missing or throwing LimitToSms callback counts as not limited. The result sets
        // LabelSms.Visible, which later becomes request.LimitSms.
        try
        {
            bool? limit = ((target != null) ? target.LimitToSms?.Invoke() : null);
            limitToSms = limit == true;
        }
        catch (Exception)
        {
            limitToSms = false;
        }
        LabelSms.Visible = limitToSms;
        ButtonOpenAiServices.Visible = false;
        ButtonReplace.Enabled = false;
        ButtonInsert.Enabled = false;
        // Copies the editor text into the preview as if it were a result, so Replace and Insert
        // can be tried. An empty editor leaves both buttons disabled.
        if (sample && mode == AiWritingMode.Improve)
        {
            _preset = "friendlier";
            HighlightPreset();
            TextBoxPreview.Text = editor?.Text ?? string.Empty;
            _hasPreview = TextBoxPreview.Text.Length > 0;
            ButtonReplace.Enabled = _hasPreview;
            ButtonInsert.Enabled = _hasPreview;
            LabelStatus.Text = Strings.AiWriting_LabelNotSent_Text;
        }
    }

    private void ButtonDiscard_Click(object sender, EventArgs e)
    {
        if (!_busy)
        {
            Close();
        }
    }

    private void ButtonReplace_Click(object sender, EventArgs e)
    {
        if (_busy || !_hasPreview || _editor == null || _editor.IsDisposed)
        {
            return;
        }
        // Default mode or an empty selection means the whole editor text is replaced. Otherwise
        // only the recorded range is replaced.
        bool wholeText = _mode == default(AiWritingMode) || _selectionLength <= 0;
        (string text, int caret) = AiWritingHelp.ReplaceText(_editor.Text, wholeText, _selectionStart, _selectionLength, TextBoxPreview.Text);
        _editor.Text = text;
        // The helper's caret is capped at the new text length so that setting SelectionStart
        // cannot go past the end.
        _editor.SelectionStart = Math.Min(caret, _editor.TextLength);
        _editor.SelectionLength = 0;
        Close();
    }

    private void ButtonInsert_Click(object sender, EventArgs e)
    {
        if (_busy || !_hasPreview || _editor == null || _editor.IsDisposed)
        {
            return;
        }
        (string text, int caret) = AiWritingHelp.InsertBelow(_editor.Text, _selectionStart, _selectionLength, TextBoxPreview.Text);
        _editor.Text = text;
        _editor.SelectionStart = Math.Min(caret, _editor.TextLength);
        _editor.SelectionLength = 0;
        Close();
    }

    private async void ButtonCreate_Click(object sender, EventArgs e)
    {
        if (_busy || _sample)
        {
            return;
        }
        // Default mode sends the typed instruction as is. Other modes build the instruction from
        // the chosen preset tag plus the typed text.
        string instruction = ((_mode == default(AiWritingMode)) ? (TextBoxInstruction.Text ?? string.Empty) : AiWritingHelp.PresetInstruction(_preset, TextBoxInstruction.Text));
        string currentText = CurrentText();
        _busy = true;
        ButtonCreate.Enabled = false;
        ButtonReplace.Enabled = false;
        ButtonInsert.Enabled = false;
        ButtonOpenAiServices.Visible = false;
        // The old preview is cleared before the request, so a failed run leaves nothing that
        // Replace or Insert could apply.
        _hasPreview = false;
        TextBoxPreview.Text = string.Empty;
        LabelStatus.Text = Strings.AiWriting_Working_Text;
        try
        {
            AiWritingRequest request = new AiWritingRequest
            {
                Mode = _mode,
                Instruction = instruction,
                CurrentText = currentText,
                ChurchName = ReadSetting(ReadChurchName),
                ServiceTimes = ReadSetting(ReadServiceTimes),
                ToneNotes = SafeTone(),
                LanguageName = AiWritingHelp.LanguageName(),
                LimitSms = LabelSms.Visible,
                ChurchId = SafeChurchId()
            };
            AiWritingOutcome result = await AiWritingHelp.RunAsync(request);
            LabelStatus.Text = result.Notice ?? string.Empty;
            // The settings shortcut is shown only when the outcome stops for a missing key.
            ButtonOpenAiServices.Visible = result.Stop == AiWritingStop.NeedKey;
            if (result.Ok)
            {
                TextBoxPreview.Text = result.Text;
                _hasPreview = true;
                ButtonReplace.Enabled = true;
                ButtonInsert.Enabled = true;
                // A successful run that returns no notice falls back to the not-sent reminder.
                if (LabelStatus.Text.Length == 0)
                {
                    LabelStatus.Text = Strings.AiWriting_LabelNotSent_Text;
                }
            }
        }
        finally
        {
            // This runs even if RunAsync throws, so Create comes back. Replace and Insert stay
            // disabled unless the run succeeded.
            _busy = false;
            ButtonCreate.Enabled = true;
        }
    }

    private void ButtonOpenAiServices_Click(object sender, EventArgs e)
    {
        // Only an admin user can continue. Anyone else gets a warning and this dialog stays open.
        if (UserContext.Current?.IsAdmin != true)
        {
            OwnedDialog.ShowMessage(this, Strings.Main_SettingsRestricted, Strings.Main_AccessDenied, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        Close();
        FormApplicationSettings.Instance.ShowAiServicesTab();
    }

    private void Preset_Click(object sender, EventArgs e)
    {
        if (sender is Control button)
        {
            // A control without a string Tag sets the preset to empty, which matches no button.
            _preset = button.Tag as string ?? string.Empty;
            HighlightPreset();
        }
    }

    private void WirePresets()
    {
        ButtonPresetShorter.Tag = "shorter";
        ButtonPresetFriendlier.Tag = "friendlier";
        ButtonPresetClearer.Tag = "clearer";
        ButtonPresetGrammar.Tag = "grammar";
        ButtonPresetFormal.Tag = "formal";
        ButtonPresetCustom.Tag = "custom";
        ButtonPresetShorter.Click += Preset_Click;
        ButtonPresetFriendlier.Click += Preset_Click;
        ButtonPresetClearer.Click += Preset_Click;
        ButtonPresetGrammar.Click += Preset_Click;
        ButtonPresetFormal.Click += Preset_Click;
        ButtonPresetCustom.Click += Preset_Click;
    }

    private void ShowPresets(bool show)
    {
        ButtonPresetShorter.Visible = show;
        ButtonPresetFriendlier.Visible = show;
        ButtonPresetClearer.Visible = show;
        ButtonPresetGrammar.Visible = show;
        ButtonPresetFormal.Visible = show;
        ButtonPresetCustom.Visible = show;
    }

    private void HighlightPreset()
    {
        RockPillButton[] buttons = new RockPillButton[6] { ButtonPresetShorter, ButtonPresetFriendlier, ButtonPresetClearer, ButtonPresetGrammar, ButtonPresetFormal, ButtonPresetCustom };
        foreach (RockPillButton button in buttons)
        {
            // Matching is ordinal against the Tag strings set in WirePresets. An unknown or empty
            // preset leaves every button unhighlighted.
            bool selected = string.Equals(button.Tag as string, _preset, StringComparison.Ordinal);
            button.IsPrimary = selected;
            button.IsLight = !selected;
        }
    }

    private string CurrentText()
    {
        string text = _editor?.Text ?? string.Empty;
        // Only Improve with a selection sends a substring. Start and length are clamped in case
        // the editor text is now shorter: with text length 10, start 8 and length 5, the result is
        // the last 2 characters; with start 12 it is empty.
        if (_mode == AiWritingMode.Improve && _selectionLength > 0)
        {
            int start = Math.Clamp(_selectionStart, 0, text.Length);
            int length = Math.Clamp(_selectionLength, 0, text.Length - start);
            return text.Substring(start, length);
        }
        return text;
    }

    /// <summary>
    /// Any exception thrown by the reader is turned into an empty string, so a bad setting does not
    /// stop the request.
    /// </summary>
    private static string ReadSetting(Func<string> read)
    {
        try
        {
            return read();
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    private static string ReadChurchName()
    {
        return Settings.Default.MinistryName ?? string.Empty;
    }

    private static string ReadServiceTimes()
    {
        return Settings.Default.MinistryServiceTimes ?? string.Empty;
    }

    /// <summary>
    /// If the tone notes cannot be read, the request is sent without them instead of failing.
    /// </summary>
    private static string SafeTone()
    {
        try
        {
            return XaiApiKeyStore.ReadToneNotes();
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// If the church id lookup fails, 0 is sent in its place.
    /// </summary>
    private static int SafeChurchId()
    {
        try
        {
            return FormsMailboxLogin.OwnerChurchId();
        }
        catch (Exception)
        {
            return 0;
        }
    }
}
