/*
 * Builds a dialog entirely in code that asks how an announcement slide should be edited, then
 * closes and reports the answer. The library and file buttons call Choose directly. The AI button
 * first checks that AI images are enabled and that a description was typed, and only then calls
 * Choose. Choose stores Choice and closes with DialogResult.OK, so the caller reads Choice and
 * Description only after OK. The Close button and Escape close with Cancel and leave Choice
 * unchanged. Arrange positions the body and bar controls from the current size and runs on every
 * resize.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo.Forms;

/// <summary>
/// Lets the operator choose how an announcement slide is edited: from the library,
/// from a file, or by AI from a written description.
/// </summary>
public class FormAnnouncementDeckEdit : Form
{
    /// <summary>
    /// Every control is kept in a field so that Arrange and ApplyCaptureLanguage can reach it after
    /// the constructor ends.
    /// </summary>
    private readonly Panel _body;
    private readonly Label _lead;
    private readonly Label _describe;
    private readonly Label _note;
    private readonly TextBox _description;
    private readonly RockPillButton _library;
    private readonly RockPillButton _file;
    private readonly RockPillButton _ai;
    private readonly RockPillButton _help;
    private readonly RockPillButton _close;
    private readonly RockBottomBar _bar;
    private readonly Label _brand;
    private readonly Label _title;

    /// <summary>
    /// Gets the chosen Edit feed.
    /// </summary>
    public AnnouncementDeckEditChoice Choice { get; private set; }

    /// <summary>
    /// Gets the description used by the AI action.
    /// </summary>
    public string Description => _description.Text ?? string.Empty;

    /// <summary>
    /// Initializes the dialog.
    /// </summary>
    public FormAnnouncementDeckEdit()
    {
        // ClientSize is set below before any field exists, so a resize fired here reaches Arrange
        // while _body is still null; the guard in Arrange covers that.
        Text = Strings.Get("AnnouncementDeckEdit_Form_Text");
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowIcon = false;
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        ClientSize = new Size(900, 680);
        BackColor = RockTheme.Page;
        Font = new Font("Segoe UI", 12F);
        Name = "FormAnnouncementDeckEdit";

        // These heights (64 for the header, 72 for the bottom bar) decide how much height the
        // filled body gets, and so how tall the description box becomes.
        var header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64, Name = "RockHeaderBar" };
        _brand = new Label
        {
            Name = "LabelBrand",
            Text = Strings.Get("AnnouncementDeckEdit_LabelBrand_Text"),
            Font = new Font("Segoe UI Semibold", 16F),
            ForeColor = RockTheme.HeaderText,
            Location = new Point(20, 16),
            Size = new Size(220, 32),
            TextAlign = ContentAlignment.MiddleLeft
        };
        _title = new Label
        {
            Name = "LabelPageTitle",
            Text = Strings.Get("AnnouncementDeckEdit_LabelPageTitle_Text"),
            Font = new Font("Segoe UI Semibold", 18F),
            ForeColor = RockTheme.HeaderText,
            Location = new Point(250, 14),
            Size = new Size(620, 36),
            TextAlign = ContentAlignment.MiddleLeft
        };
        header.Controls.Add(_brand);
        header.Controls.Add(_title);

        _body = new Panel { Name = "PanelBody", Dock = DockStyle.Fill, BackColor = RockTheme.Page };
        _lead = new Label
        {
            Name = "LabelLead",
            Text = Strings.Get("AnnouncementDeckEdit_LabelLead_Text"),
            Font = new Font("Segoe UI", 14F),
            ForeColor = RockTheme.Label,
            Location = new Point(24, 12),
            Size = new Size(840, 72)
        };
        // No Location is given to the buttons here; Arrange places them at the end of the
        // constructor.
        _library = new RockPillButton
        {
            Name = "ButtonLibrary",
            Text = Strings.Get("AnnouncementDeckEdit_ButtonLibrary_Text"),
            CenterText = true,
            IsLight = true,
            Font = new Font("Segoe UI Semibold", 15F),
            Size = new Size(340, 48)
        };
        LorleVelToolTips.Set(_library, "AnnouncementDeckEdit_ButtonLibrary_ToolTip");
        _library.Click += (_, _) => Choose(AnnouncementDeckEditChoice.Library);

        _file = new RockPillButton
        {
            Name = "ButtonFile",
            Text = Strings.Get("AnnouncementDeckEdit_ButtonFile_Text"),
            CenterText = true,
            IsLight = true,
            Font = new Font("Segoe UI Semibold", 15F),
            Size = new Size(340, 48)
        };
        LorleVelToolTips.Set(_file, "AnnouncementDeckEdit_ButtonFile_ToolTip");
        _file.Click += (_, _) => Choose(AnnouncementDeckEditChoice.File);

        _describe = new Label
        {
            Name = "LabelDescribe",
            Text = Strings.Get("AnnouncementDeckEdit_LabelDescribe_Text"),
            Font = new Font("Segoe UI Semibold", 14F),
            ForeColor = RockTheme.Label,
            Location = new Point(24, 220),
            Size = new Size(840, 32)
        };
        _description = new TextBox
        {
            Name = "TextBoxDescribe",
            Font = new Font("Segoe UI", 14F),
            Multiline = true,
            ScrollBars = ScrollBars.Vertical,
            Location = new Point(24, 256),
            Size = new Size(840, 120)
        };
        LorleVelToolTips.Set(_description, "AnnouncementDeckEdit_TextBoxDescribe_ToolTip");
        _ai = new RockPillButton
        {
            Name = "ButtonAi",
            Text = Strings.Get("AnnouncementDeckEdit_ButtonAi_Text"),
            CenterText = true,
            IsLight = true,
            Font = new Font("Segoe UI Semibold", 15F),
            Size = new Size(280, 48)
        };
        LorleVelToolTips.Set(_ai, "AnnouncementDeckEdit_ButtonAi_ToolTip");
        // The AI button gets a named handler rather than calling Choose directly, because it must
        // validate before a choice is recorded.
        _ai.Click += ButtonAi_Click;
        // The note starts without text; ApplyCaptureLanguage fills it according to whether AI
        // images are available.
        _note = new Label
        {
            Name = "LabelNote",
            Font = new Font("Segoe UI", 12F),
            ForeColor = RockTheme.Label,
            Location = new Point(24, 448),
            Size = new Size(840, 64)
        };

        _body.Controls.Add(_lead);
        _body.Controls.Add(_library);
        _body.Controls.Add(_file);
        _body.Controls.Add(_describe);
        _body.Controls.Add(_description);
        _body.Controls.Add(_ai);
        _body.Controls.Add(_note);

        _bar = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72, Name = "RockBottomBar" };
        _help = new RockPillButton
        {
            Name = "ButtonHelp",
            Text = Strings.Get("AnnouncementDeckEdit_ButtonHelp_Text"),
            CenterText = true,
            IsDanger = true,
            Font = new Font("Segoe UI Semibold", 15F),
            Size = new Size(120, 48)
        };
        LorleVelToolTips.Set(_help, "AnnouncementDeckEdit_ButtonHelp_ToolTip");
        _help.Click += (_, _) => FormGeneralHelp.Show(this, Text, Strings.Get("AnnouncementDeckEdit_Help"), "Announcements");
        _close = new RockPillButton
        {
            Name = "ButtonClose",
            Text = Strings.Get("AnnouncementDeckEdit_ButtonClose_Text"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 15F),
            Size = new Size(160, 48)
        };
        LorleVelToolTips.Set(_close, "AnnouncementDeckEdit_ButtonClose_ToolTip");
        _close.Click += (_, _) =>
        {
            // Cancel is set explicitly, and Choice keeps whatever value it already had, so callers
            // should test DialogResult before reading Choice.
            DialogResult = DialogResult.Cancel;
            Close();
        };
        _bar.Controls.Add(_help);
        _bar.Controls.Add(_close);

        // The filled body is added before the bar and header so that it takes only the space left
        // after the top and bottom docks are laid out.
        Controls.Add(_body);
        Controls.Add(_bar);
        Controls.Add(header);
        // Escape triggers the Close button; no AcceptButton is set, so Enter never picks an edit
        // source by itself.
        CancelButton = _close;
        // Texts and AI availability are applied only after every control exists, because the
        // method writes into each field.
        ApplyCaptureLanguage();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        // The first real layout runs here, once all fields are assigned and the controls are
        // parented.
        Arrange();
    }

    /// <summary>
    /// Puts a sample text in the description box for screenshots.
    /// </summary>
    public void UseSampleForScreenshot()
    {
        _description.Text = Strings.Get("AnnouncementDeckEdit_SampleDescription");
    }

    /// <summary>
    /// Applies the active language to the dialog's texts and updates the AI availability note.
    /// </summary>
    public void ApplyCaptureLanguage()
    {
        Text = Strings.Get("AnnouncementDeckEdit_Form_Text");
        _brand.Text = Strings.Get("AnnouncementDeckEdit_LabelBrand_Text");
        _title.Text = Strings.Get("AnnouncementDeckEdit_LabelPageTitle_Text");
        _lead.Text = Strings.Get("AnnouncementDeckEdit_LabelLead_Text");
        _describe.Text = Strings.Get("AnnouncementDeckEdit_LabelDescribe_Text");
        _library.Text = Strings.Get("AnnouncementDeckEdit_ButtonLibrary_Text");
        _file.Text = Strings.Get("AnnouncementDeckEdit_ButtonFile_Text");
        _ai.Text = Strings.Get("AnnouncementDeckEdit_ButtonAi_Text");
        _help.Text = Strings.Get("AnnouncementDeckEdit_ButtonHelp_Text");
        _close.Text = Strings.Get("AnnouncementDeckEdit_ButtonClose_Text");
        // AI starts as unavailable, so a failure while reading the setting is logged and leaves
        // the AI button disabled.
        bool aiAvailable = false;
        try
        {
            aiAvailable = AiServices.ImagesEnabled();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("AI Services could not be read while Edit slide was opening.", ex);
        }
        _ai.Enabled = aiAvailable;
        // The same flag picks between the two note texts, so the note always matches the button's
        // enabled state.
        _note.Text = Strings.Get(aiAvailable ? "AnnouncementDeckEdit_LabelNoteOn" : "AnnouncementDeckEdit_LabelNoteOff");
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        Arrange();
    }

    private void ButtonAi_Click(object sender, EventArgs e)
    {
        // Enabled is checked again here, so Choice can never become Ai while AI is switched off,
        // however the handler is reached.
        if (!_ai.Enabled)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Preview_AiOff"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        // An empty or whitespace-only description is rejected; an accepted one is still returned
        // untrimmed through Description.
        if (string.IsNullOrWhiteSpace(_description.Text))
        {
            OwnedDialog.ShowMessage(this, Strings.Get("Preview_NeedDescription"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        Choose(AnnouncementDeckEditChoice.Ai);
    }

    private void Choose(AnnouncementDeckEditChoice choice)
    {
        // Choice is stored before DialogResult and Close, so it is already set when ShowDialog
        // returns to the caller.
        Choice = choice;
        DialogResult = DialogResult.OK;
        Close();
    }

    private void Arrange()
    {
        // This guard lets Arrange run safely during construction, before the body and bar exist.
        if (_body == null || _bar == null) return;
        // Width is clamped at 360, so the wide controls are never narrower than 312 (360 − 48).
        int width = Math.Max(360, _body.ClientSize.Width);
        int height = _body.ClientSize.Height;
        _lead.SetBounds(24, 12, width - 48, 64);
        _library.SetBounds(24, 88, 340, 48);
        _file.SetBounds(24, 148, 340, 48);
        _describe.SetBounds(24, 212, width - 48, 32);
        int noteHeight = 64;
        // The note sits 12 above the body's bottom edge, but never higher than 360. At 900×680,
        // the body is 680 − 64 − 72 = 544 tall, so noteY = 468, actionY = 408, and the description
        // height = max(80, 408 − 12 − 248) = 148.
        int noteY = Math.Max(360, height - 12 - noteHeight);
        int actionY = noteY - 12 - 48;
        int descriptionY = 248;
        // The description box absorbs all spare height between its fixed top at 248 and the AI
        // button, and keeps at least 80.
        int descriptionHeight = Math.Max(80, actionY - 12 - descriptionY);
        _description.SetBounds(24, descriptionY, width - 48, descriptionHeight);
        _ai.SetBounds(24, actionY, 280, 48);
        _note.SetBounds(24, noteY, width - 48, noteHeight);
        // Close is pinned 12 from the bar's right edge and Help sits 12 to its left; with a
        // 900-wide bar, Close starts at 728 and Help at 596.
        int closeX = _bar.Width - 12 - 160;
        _close.SetBounds(closeX, 12, 160, 48);
        _help.SetBounds(closeX - 12 - 120, 12, 120, 48);
    }
}
