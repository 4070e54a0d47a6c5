/*
 * Toggles a form between loading and idle: the body is disabled while loading, and a status label
 * is shown across the form's top.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo;

internal static class ScreenLoad
{
    public static Label CreateStatusLabel(string name)
    {
        return new Label
        {
            Name = name,
            AutoSize = false,
            Height = 36,
            TextAlign = ContentAlignment.MiddleLeft,
            Font = new Font("Segoe UI", 14F),
            Visible = false,
            BackColor = UI.RockTheme.Page,
            ForeColor = UI.RockTheme.Label
        };
    }

    public static void Show(Form form, Control? body, Label? status, bool loading, string? caption)
    {
        if (form is null || form.IsDisposed)
        {
            return;
        }

        if (body is not null && body.IsDisposed == false)
        {
            body.Enabled = !loading;
        }

        if (status is null || status.IsDisposed)
        {
            return;
        }

        // Text and visibility are set even when not loading, so a call with loading false hides
        // the label.
        status.Text = caption ?? string.Empty;
        status.Visible = loading;
        if (loading == false)
        {
            return;
        }

        if (status.Parent != form)
        {
            form.Controls.Add(status);
        }

        // Width tracks the client area less 24 pixels: a 600-pixel-wide form gives 576, and
        // anything under 264 stays at 240.
        status.Bounds = new Rectangle(12, 72, Math.Max(240, form.ClientSize.Width - 24), 36);
        status.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        status.BringToFront();
    }
}
