/*
 * Shows a fixed-size dialogue with a message, a status line and two buttons. The copy button puts
 * the supplied command text on the clipboard and reports the result in the status line, leaving
 * the dialogue open. The close button ends the dialogue with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Shows a message about the database permissions the website still needs and lets the user copy
/// the supplied commands to the clipboard. This is a dialogue, so it is centre screen and text buttons.
/// </summary>
public sealed class FormWebsiteGrantNotice : Form
{
    readonly string _sql;
    readonly Label _status;

    public FormWebsiteGrantNotice(string message, string sql)
    {
        LorleVelToolTips.Attach(this);
        // A null command string becomes empty, so CopyCommands can test Length without a null
        // check and report the commands as missing.
        _sql = sql ?? string.Empty;

        Text = Strings.Get("WebsiteGrant_Title");
        ClientSize = new Size(720, 420);
        StartPosition = FormStartPosition.CenterScreen;
        // A form font so controls without their own font fall back to Segoe UI.
        Font = new Font("Segoe UI", 12f);
        BackColor = RockTheme.Page;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;

        var message_ = new Label
        {
            Name = "LabelWebsiteGrantNotice",
            Text = message ?? string.Empty,
            Font = new Font("Segoe UI", 12f),
            ForeColor = RockTheme.Label,
            Location = new Point(24, 20),
            Size = new Size(672, 280)
        };
        Controls.Add(message_);

        // Kept as a field because CopyCommands rewrites its text after each copy attempt. It
        // starts blank, so nothing shows until the first click.
        _status = new Label
        {
            Name = "LabelWebsiteGrantStatus",
            Text = string.Empty,
            Font = new Font("Segoe UI", 12f),
            ForeColor = RockTheme.Label,
            Location = new Point(24, 308),
            Size = new Size(672, 32)
        };
        Controls.Add(_status);

        var copy = new RockPillButton
        {
            Name = "ButtonCopyDatabaseCommands",
            Text = Strings.Get("WebsiteGrant_ButtonCopy"),
            Font = new Font("Segoe UI Semibold", 12f),
            Location = new Point(24, 352),
            Size = new Size(340, 48),
            CenterText = true,
            IsPrimary = true
        };
        LorleVelToolTips.Set(copy, "WebsiteGrant_ButtonCopy_ToolTip", false);
        // Copying does not close the form, so the user can read the status and try again.
        copy.Click += (_, _) => CopyCommands();
        Controls.Add(copy);

        var close = new RockPillButton
        {
            Name = "ButtonClose",
            Text = Strings.Get("WebsiteGrant_ButtonClose"),
            Font = new Font("Segoe UI Semibold", 12f),
            Location = new Point(520, 352),
            Size = new Size(176, 48),
            CenterText = true,
            IsLight = true,
            DialogResult = DialogResult.OK
        };
        LorleVelToolTips.Set(close, "WebsiteGrant_ButtonClose_ToolTip", false);
        close.Click += (_, _) => Close();
        Controls.Add(close);

        // Both Enter and Escape trigger the close button, so either key ends the dialogue with
        // DialogResult.OK.
        AcceptButton = close;
        CancelButton = close;
    }

    void CopyCommands()
    {
        // Empty text is handled here rather than passed on, because Clipboard.SetText rejects an
        // empty string.
        if (_sql.Length == 0)
        {
            _status.Text = Strings.Get("Settings_WebsiteGrantMissing");
            return;
        }

        // Clipboard errors are logged and shown in the status label instead of being thrown out of
        // the click handler.
        try
        {
            Clipboard.SetText(_sql);
            _status.Text = Strings.Get("Settings_WebsiteGrantCopied");
        }
        catch (Exception ex)
        {
            SimpleFileLogger.WriteWarning("Could not copy the website database commands.", ex);
            _status.Text = Strings.Get("Settings_WebsiteGrantCopyFailed");
        }
    }
}
