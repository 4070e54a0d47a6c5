/*
 * Prompts for a name in a small modal dialog, pre-filled with a current value. Ask builds the
 * dialog, shows it in front of the owner, and reads the text box while the dialog is still alive.
 * It returns the trimmed name only when the dialog closes with OK and the result is not blank;
 * every other outcome gives null.
 */
using PrineZo.UI;

namespace PrineZo;

/// <summary>Stage layout preset name prompt.</summary>
sealed class FormStagePresetName : Form
{
    readonly TextBox _name;
    readonly RockPillButton _ok;
    readonly RockPillButton _cancel;

    /// <summary>
    /// The constructor is private, so dialogs are created only through Ask. Every child is placed
    /// at fixed coordinates inside the 480 by 168 client area.
    /// </summary>
    FormStagePresetName(string title, string prompt, string current)
    {
        Name = "FormStagePresetName";
        Text = title;
        Font = new Font("Segoe UI", 12F);
        BackColor = Color.White;
        ForeColor = Color.Black;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        ClientSize = new Size(480, 168);

        Label l = new()
        {
            Name = "LabelStagePresetPrompt",
            Text = prompt,
            Font = Font,
            ForeColor = Color.Black,
            Location = new Point(16, 16),
            Size = new Size(448, 28)
        };
        // A null current value becomes an empty string, so the box opens blank rather than
        // failing.
        _name = new TextBox
        {
            Name = "TextStagePresetName",
            Font = Font,
            ForeColor = Color.Black,
            BackColor = Color.White,
            Location = new Point(16, 52),
            Size = new Size(448, 32),
            Text = current ?? string.Empty
        };
        LorleVelToolTips.Set(_name, "Stage_LayoutName_ToolTip");
        _ok = new RockPillButton
        {
            Name = "ButtonStagePresetOk",
            Text = Strings.Get("Stage_LayoutNameOk"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.White,
            Location = new Point(16, 104),
            Size = new Size(140, 40)
        };
        _ok.SetChromeFace(Color.FromArgb(22, 163, 74));
        LorleVelToolTips.Set(_ok, "Stage_LayoutNameOk_ToolTip");
        _cancel = new RockPillButton
        {
            Name = "ButtonStagePresetCancel",
            Text = Strings.Get("Stage_LayoutNameCancel"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
            ForeColor = Color.White,
            Location = new Point(168, 104),
            Size = new Size(140, 40)
        };
        _cancel.SetChromeFace(Color.FromArgb(51, 65, 85));
        LorleVelToolTips.Set(_cancel, "Stage_LayoutNameCancel_ToolTip");

        // The OK result set here is the only way Ask can return a name; closing the window any
        // other way leaves a non-OK result.
        _ok.Click += (_, _) =>
        {
            DialogResult = DialogResult.OK;
            Close();
        };
        _cancel.Click += (_, _) =>
        {
            DialogResult = DialogResult.Cancel;
            Close();
        };
        // With these set, Enter clicks OK and Escape clicks Cancel without the mouse.
        AcceptButton = _ok;
        CancelButton = _cancel;
        Controls.Add(l);
        Controls.Add(_name);
        Controls.Add(_ok);
        Controls.Add(_cancel);
        LorleVelToolTips.Attach(this);
    }

    /// <summary>
    /// For example, "  Sunday  " returns "Sunday", while "   " or a cancelled dialog returns null.
    /// Callers therefore need to handle null as no change.
    /// </summary>
    public static string? Ask(Form owner, string title, string prompt, string current)
    {
        using FormStagePresetName d = new(title, prompt, current);
        if (OwnedDialog.ShowDialogInFront(owner, d) != DialogResult.OK)
        {
            return null;
        }
        // The text is read inside the using scope, before the dialog is disposed.
        string v = (d._name.Text ?? string.Empty).Trim();
        return v.Length == 0 ? null : v;
    }
}
