/*
 * Adds two pill buttons under a text box: one opens the AI writing window to draft text, and the
 * other opens it to improve text. Each click opens FormAiWriting through OwnedDialog, owned by the
 * editor's form. Attach creates the buttons, shrinks the editor to make room, and places the
 * buttons either side by side or stacked. It ties their visibility to the writing switch read
 * through AiWritingHelp and checks it again each time the form becomes visible. Place reads the
 * editor's bounds only once, so Attach belongs after the editor has its final size and position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

public sealed class AiWritingTarget
{
    public string SurfaceId { get; init; } = string.Empty;
    public Func<bool> LimitToSms { get; init; }
    public AiWritingPlacement Placement { get; init; }
}

/// <summary>
/// The two writing buttons that sit under a draft box. Hidden when the feature is off.
/// </summary>
public static class AiWritingBar
{
    public static void Attach(Control parent, TextBox editor, AiWritingTarget target)
    {
        // Missing inputs make Attach do nothing rather than throw.
        if (parent == null || editor == null || target == null)
            return;

        var write = new RockPillButton
        {
            Name = "ButtonWriteDraftWithAi",
            Text = Strings.AiWriting_WriteDraft_Text,
            CenterText = true,
            IsLight = true,
            Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0),
            TabStop = true
        };
        var improve = new RockPillButton
        {
            Name = "ButtonImproveSelectedTextWithAi",
            Text = Strings.AiWriting_Improve_Text,
            CenterText = true,
            IsLight = true,
            Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0),
            TabStop = true
        };
        LorleVelToolTips.Set(write, "AiWriting_WriteDraft_ToolTip", false);
        LorleVelToolTips.Set(improve, "AiWriting_Improve_ToolTip", false);

        // Each handler captures this editor and target, so the window works on this box.
        write.Click += (_, _) => Open(editor, target, AiWritingMode.Draft);
        improve.Click += (_, _) => Open(editor, target, AiWritingMode.Improve);

        parent.Controls.Add(write);
        parent.Controls.Add(improve);
        Place(editor, write, improve, target.Placement);
        RockMnemonic.Apply(write);
        RockMnemonic.Apply(improve);

        // Runs again whenever the form is shown, so flipping the switch takes effect at once.
        void Sync()
        {
            bool on = AiWritingHelp.ButtonsVisible();
            write.Visible = on;
            improve.Visible = on;
        }

        Sync();
        // Falls back to the editor's form when the parent has none; with no form at all,
        // visibility is set only once, here.
        var form = parent.FindForm() ?? editor.FindForm();
        if (form != null)
            form.VisibleChanged += (_, _) => { if (form.Visible) Sync(); };
    }

    private static void Place(TextBox editor, Control write, Control improve,
        AiWritingPlacement placement)
    {
        // They live under the box, never on top of it. Give the box room first.
        int rows = placement == AiWritingPlacement.SideBySide ? 52 : 104;
        if (editor.Height > rows + 64)
            editor.Height -= rows;

        int top = editor.Bottom + 8;

        if (placement == AiWritingPlacement.SideBySide)
        {
            // A 400-wide editor gives half = 196, so improve starts at Left + 204 and is 196 wide.
            // A narrow editor still gets buttons at least 120 wide, so they can run past its right
            // edge.
            int half = Math.Max(120, (editor.Width - 8) / 2);
            write.SetBounds(editor.Left, top, half, 44);
            improve.SetBounds(editor.Left + half + 8, top,
                Math.Max(120, editor.Width - half - 8), 44);
        }
        else
        {
            write.SetBounds(editor.Left, top, editor.Width, 44);
            // The second row sits 44 + 8 pixels below the first.
            improve.SetBounds(editor.Left, top + 44 + 8, editor.Width, 44);
        }
    }

    private static void Open(TextBox editor, AiWritingTarget target, AiWritingMode mode)
    {
        var owner = editor.FindForm();
        // Nothing opens when the editor has no form or that form is disposed.
        if (owner == null || owner.IsDisposed)
            return;
        // The using declaration disposes the window once OwnedDialog.Show returns.
        using var window = new FormAiWriting(editor, target, mode);
        OwnedDialog.Show(owner, window);
    }
}
