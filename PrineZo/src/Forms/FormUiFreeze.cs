using System.Drawing;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo.Forms;

/// <summary>
/// Dialog shown when the user interface stops responding. It offers help, a restart, or closing
/// without a restart.
/// </summary>
/// <remarks>
/// <para>
/// The three actions sit on the bottom bar:
/// <list type="bullet">
/// <item><description><c>ButtonHelp</c> (left) - the help dialog; leaves this one open,</description></item>
/// <item><description><c>ButtonRestart</c> (middle) - closes with <c>DialogResult.OK</c>,</description></item>
/// <item><description><c>ButtonClose</c> (right) - closes with <c>DialogResult.Cancel</c>, no restart.</description></item>
/// </list>
/// Enter accepts the restart and Escape closes.
/// </para>
/// </remarks>
public sealed class FormUiFreeze : Form
{
    public FormUiFreeze()
    {
        Text = Strings.UiFreeze_Form_Text;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterScreen;
        ClientSize = new Size(760, 280);
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = true;
        // TopMost keeps this dialog above the windows that stopped responding.
        TopMost = true;
        BackColor = RockTheme.Page;
        Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point);
        // Unlike the other forms, sizes here scale with the font rather than the DPI.
        AutoScaleMode = AutoScaleMode.Font;

        // The vertical layout fits the 280-pixel client height. The header takes 0 to 72, the body
        // runs from 96 to 184, and the bar runs from 208 to 280, with 24 pixels between them.
        Panel header = new Panel
        {
            Dock = DockStyle.Top,
            Height = 72,
            BackColor = RockTheme.Header
        };
        Label title = new Label
        {
            AutoSize = false,
            Dock = DockStyle.Fill,
            Padding = new Padding(24, 0, 24, 0),
            ForeColor = RockTheme.HeaderText,
            Font = new Font("Segoe UI Semibold", 18f, FontStyle.Bold, GraphicsUnit.Point),
            TextAlign = ContentAlignment.MiddleLeft,
            Text = Strings.UiFreeze_Form_Text
        };
        header.Controls.Add(title);

        Label body = new Label
        {
            AutoSize = false,
            Location = new Point(24, 96),
            Size = new Size(712, 88),
            ForeColor = RockTheme.Label,
            Font = new Font("Segoe UI", 14f, FontStyle.Regular, GraphicsUnit.Point),
            Text = Strings.UiFreeze_Body
        };

        // ButtonHelp on the left, ButtonRestart in the middle and ButtonClose on the right.
        RockBottomBar bottomBar = new RockBottomBar { Bounds = new Rectangle(0, 208, 760, 72) };

        RockPillButton helpButton = new RockPillButton
        {
            Name = "ButtonHelp",
            Text = Strings.UiFreeze_ButtonHelp_Text,
            Location = new Point(12, 12),
            Size = new Size(120, 48),
            IsDanger = true,
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point)
        };
        // Help has no DialogResult, so clicking it leaves this dialog open.
        helpButton.Click += (_, _) => OpenHelp();

        // In a modal dialog, a button with a DialogResult closes the form with that result when
        // clicked.
        RockPillButton restartButton = new RockPillButton
        {
            Name = "ButtonRestart",
            Text = Strings.UiFreeze_ButtonRestart_Text,
            Location = new Point(400, 12),
            Size = new Size(160, 48),
            IsPrimary = true,
            CenterText = true,
            DialogResult = DialogResult.OK,
            Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point)
        };

        RockPillButton closeButton = new RockPillButton
        {
            Name = "ButtonClose",
            Text = Strings.UiFreeze_ButtonClose_Text,
            Location = new Point(572, 12),
            Size = new Size(176, 48),
            CenterText = true,
            DialogResult = DialogResult.Cancel,
            Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point)
        };

        bottomBar.Controls.Add(helpButton);
        bottomBar.Controls.Add(restartButton);
        bottomBar.Controls.Add(closeButton);

        Controls.Add(header);
        Controls.Add(body);
        Controls.Add(bottomBar);

        AcceptButton = restartButton;
        CancelButton = closeButton;

        // The bar's layout is captured before the bar is docked, then attached.
        RockBottomBarLayout.Capture(this);
        bottomBar.Dock = DockStyle.Bottom;
        RockBottomBarLayout.Attach(this);

        // Attach every tooltip, then set the bottom bar's buttons.
        LorleVelToolTips.Attach(this);
        LorleVelToolTips.Set(helpButton, "UiFreeze_ButtonHelp_ToolTip");
        LorleVelToolTips.Set(restartButton, "UiFreeze_ButtonRestart_ToolTip");
        LorleVelToolTips.Set(closeButton, "UiFreeze_ButtonClose_ToolTip");

        RockMnemonic.Apply(this);
        KoreanUiFont.Apply(this);
    }

    // Opens the built-in help above the frozen interface. This dialog does not close, so the
    // choice stays open afterwards.
    private void OpenHelp()
    {
        using FormGeneralHelp help = new FormGeneralHelp(
            Text, Strings.UiFreeze_HelpBody, "LorleVel stopped responding");
        // The help dialog is disposed when it closes, and this dialog stays open behind it.
        OwnedDialog.ShowAboveFrozenUi(help);
    }
}
