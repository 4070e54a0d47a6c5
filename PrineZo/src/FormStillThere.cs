/*
 * Shows a top-most modal countdown asking whether the operator is still present. A WinForms timer
 * ticks once per second, lowering the remaining count and updating the large label. When the count
 * reaches zero, the dialog closes as Cancel. The button closes it as OK. Ask turns these results
 * into a boolean, and ShowSample stops the timer so the count stays fixed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Inactivity prompt: asks whether the operator is still there. A countdown
/// that runs out closes the dialog as cancelled.
/// </summary>
public sealed class FormStillThere : Form
{
    /// <summary>
    /// Seconds below 1 are raised to 1, so zero or a negative value still gives one tick before the
    /// automatic cancel.
    /// </summary>
    public FormStillThere(int seconds)
    {
        LorleVelToolTips.Attach(this);
        _left = Math.Max(1, seconds);

        Text = Strings.Get("Newsletter_StillThere");
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterScreen;
        MaximizeBox = false;
        MinimizeBox = false;
        // Without a control box there is no title-bar close button, leaving the stay button and
        // the countdown as the visible ways out.
        ControlBox = false;
        ShowInTaskbar = false;
        TopMost = true;
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        ClientSize = new Size(520, 240);
        BackColor = RockTheme.Page;
        Font = new Font("Segoe UI", 14F);

        RockHeaderBar head = new() { Dock = DockStyle.Top, Height = 56 };
        head.Controls.Add(new Label
        {
            AutoSize = false,
            Dock = DockStyle.Fill,
            ForeColor = RockTheme.HeaderText,
            BackColor = RockTheme.Header,
            Font = new Font("Segoe UI Semibold", 16F),
            TextAlign = ContentAlignment.MiddleCenter,
            Text = Strings.Get("Newsletter_StillThere")
        });
        Controls.Add(head);

        _count = new Label
        {
            AutoSize = false,
            Location = new Point(24, 80),
            Size = new Size(472, 48),
            TextAlign = ContentAlignment.MiddleCenter,
            Font = new Font("Segoe UI Semibold", 22F),
            Text = _left.ToString()
        };
        Controls.Add(_count);

        RockPillButton stay = new()
        {
            Text = Strings.Get("Newsletter_StaySignedIn"),
            Size = new Size(280, 56),
            Location = new Point(120, 156),
            Font = new Font("Segoe UI Semibold", 14F)
        };
        LorleVelToolTips.Set(stay, "StillThere_Stay_ToolTip");
        stay.Click += (_, _) =>
        {
            DialogResult = DialogResult.OK;
            Close();
        };
        Controls.Add(stay);

        // With seconds = 3, the ticks show 2, 1 and then 0, and that third tick closes the dialog
        // as Cancel. Max(0, ...) keeps the label from showing a negative number.
        _timer.Tick += (_, _) =>
        {
            _left--;
            _count.Text = Math.Max(0, _left).ToString();
            if (_left <= 0)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        };
        _timer.Start();
        // Stopping the timer on close prevents further ticks from touching the closed dialog.
        FormClosed += (_, _) => _timer.Stop();
    }

    /// <summary>Shows the dialog; true means the operator confirmed they are
    /// still there.</summary>
    public static bool Ask(Form owner, int seconds)
    {
        using FormStillThere dialog = new(seconds);
        // A null or disposed owner is replaced by null, so the dialog still shows, just without an
        // owner.
        DialogResult answer = owner == null || owner.IsDisposed
            ? OwnedDialog.ShowDialogInFront(null, dialog)
            : OwnedDialog.ShowDialogInFront(owner, dialog);
        // Anything other than OK, including the countdown running out, counts as not present.
        return answer == DialogResult.OK;
    }

    private readonly Label _count;
    /// <summary>
    /// A Forms timer raises Tick on the UI thread, so the handler can update controls directly.
    /// </summary>
    private readonly System.Windows.Forms.Timer _timer = new() { Interval = 1000 };
    private int _left;

    /// <summary>Opens the dialog frozen at ten seconds as a screenshot sample.</summary>
    public static void ShowSample(Form owner)
    {
        // The constructor has already started the timer, so it is stopped at once and the label is
        // reset to its fixed value.
        FormStillThere dialog = new(10);
        dialog._timer.Stop();
        dialog._count.Text = "10";
        ScreenshotSampleWindow.Show(dialog, owner);
    }
}
