/*
 * Gates Teams editing on the TeamsEdit permission through UserContext. Block shows a message and
 * reports the refusal. ApplyViewOnly walks a control tree and disables write controls or makes
 * them read-only, with no record kept. ViewOnlyChange does the same walk but records what it
 * changed so Restore can undo it. StaysEnabled picks which buttons both walks leave active.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo;

/// <summary>Teams: view-only without TeamsEdit. Admins get TeamsEdit on
/// upgrade; per-user overrides live under Settings, user menu, Permissions.</summary>
public static class TeamsEditAccess
{
    public const string Permission = "TeamsEdit";

    public static bool CanEdit() => UserContext.CanUpdate(Permission);

    /// <summary>
    /// True for admins or for users who can update announcements.
    /// </summary>
    public static bool GrantOnUpgrade(bool isAdmin, bool canUpdateAnnouncements) =>
        isAdmin || canUpdateAnnouncements;

    public static string Note() => Strings.Get("Teams_ViewOnly_Text");

    /// <summary>
    /// Returns true after the information message when the user lacks permission, so callers stop
    /// on true.
    /// </summary>
    public static bool Block(IWin32Window owner)
    {
        if (CanEdit())
            return false;
        OwnedDialog.ShowMessage(owner, Note(), Strings.Teams_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        return true;
    }

    /// <summary>Disables write controls; keeps everyone’s Close button and help.</summary>
    public static void ApplyViewOnly(Control? root)
    {
        // Users with permission are left untouched.
        if (root is null || CanEdit())
            return;
        ApplyViewOnlyCore(root);
    }

    public static void ShowHeaderNote(Control header, bool show)
    {
        Label note = HeaderNote(header);
        // The header's first height is saved in the note's Tag, so repeated calls don't stack: a
        // 60-high header becomes 100 when shown and goes back to 60 when hidden.
        int base_ = note.Tag is int saved ? saved : header.Height;
        if (note.Tag is not int)
        {
            note.Tag = header.Height;
            note.Location = new Point(16, header.Height);
        }
        note.Visible = show;
        note.Width = Math.Max(200, header.Width - 32);
        header.Height = show ? base_ + 40 : base_;
    }

    private static Label HeaderNote(Control header)
    {
        // An existing LabelViewOnly child is reused, so each header gets one note.
        foreach (Control control in header.Controls)
        {
            if (control is Label label && label.Name == "LabelViewOnly")
                return label;
        }
        Label note = new()
        {
            Name = "LabelViewOnly",
            AutoSize = false,
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0),
            ForeColor = RockTheme.HeaderText,
            BackColor = RockTheme.Header,
            Location = new Point(16, header.Height),
            Size = new Size(Math.Max(200, header.Width - 32), 36),
            Text = Note(),
            TextAlign = ContentAlignment.MiddleLeft,
            Visible = false
        };
        header.Controls.Add(note);
        return note;
    }

    /// <summary>Docked row for a picker dialog (below its title bar).</summary>
    public static Label PageNote()
    {
        // The label is returned hidden, and the caller adds it and shows it.
        return new Label
        {
            Name = "LabelViewOnly",
            AutoSize = false,
            Dock = DockStyle.Top,
            Height = 40,
            Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0),
            ForeColor = RockTheme.Label,
            BackColor = RockTheme.Page,
            Padding = new Padding(12, 0, 12, 0),
            Text = Note(),
            TextAlign = ContentAlignment.MiddleLeft,
            Visible = false
        };
    }

    private static void ApplyViewOnlyCore(Control parent)
    {
        foreach (Control control in parent.Controls)
        {
            switch (control)
            {
                case Button button:
                    if (!StaysEnabled(button))
                        button.Enabled = false;
                    break;
                // Text boxes are made read-only rather than disabled.
                case TextBoxBase box:
                    box.ReadOnly = true;
                    break;
                // The month combo and the year numeric control are exempt.
                case ComboBox combo when combo.Name != "ComboBoxMonth":
                    combo.Enabled = false;
                    break;
                case NumericUpDown upDown when upDown.Name != "NumericUpDownYear":
                    upDown.Enabled = false;
                    break;
                case DateTimePicker picker:
                    picker.Enabled = false;
                    break;
                case CheckBox check:
                    check.Enabled = false;
                    break;
                case CustomControls.PersonNameContactControl contact:
                    contact.Enabled = false;
                    break;
            }
            // Recursion reaches controls inside containers, including containers that were just
            // disabled.
            if (control.HasChildren)
                ApplyViewOnlyCore(control);
        }
    }

    private static bool StaysEnabled(Button button)
    {
        string name = button.Name ?? string.Empty;
        // Substring matching is ordinal and case-sensitive, so "ButtonHelpTopics" stays enabled
        // but "buttonclose" does not.
        if (name.Contains("Help", StringComparison.Ordinal)
            || name.Contains("Close", StringComparison.Ordinal)
            || name.Contains("Refresh", StringComparison.Ordinal))
            return true;
        // Tab strip, lists, and integration pickers are not edits.
        return name is "ButtonMessage"
            or "ButtonTabBack"
            or "ButtonTabNext"
            or "ButtonGroups"
            or "ButtonTeamSetup"
            or "ButtonAvailability"
            or "ButtonSend"
            or "ButtonBackgroundChecks"
            or "ButtonUnfilled";
    }

    /// <summary>
    /// Records only controls it changed itself, so Restore puts them back without enabling controls
    /// that were already disabled.
    /// </summary>
    public sealed class ViewOnlyChange
    {
        private readonly List<(Control Control, bool WasEnabled)> _enabled = new();
        private readonly List<(TextBoxBase Box, bool WasReadOnly)> _boxes = new();

        public void Apply(Control root)
        {
            // Restoring first matters: capturing again over already-disabled controls would record
            // nothing, and those controls could never be re-enabled.
            Restore();
            Capture(root);
        }

        public void Restore()
        {
            foreach ((Control control, bool enabled) in _enabled)
            {
                // Disposed controls are skipped.
                if (!control.IsDisposed)
                    control.Enabled = enabled;
            }
            foreach ((TextBoxBase box, bool readOnly) in _boxes)
            {
                if (!box.IsDisposed)
                    box.ReadOnly = readOnly;
            }
            // The lists are cleared, so a second Restore does nothing.
            _enabled.Clear();
            _boxes.Clear();
        }

        private void Capture(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                switch (control)
                {
                    case Button button:
                        // Only buttons that are enabled now are recorded and disabled.
                        if (!StaysEnabled(button) && button.Enabled)
                        {
                            _enabled.Add((button, true));
                            button.Enabled = false;
                        }
                        break;
                    case TextBoxBase box:
                        if (!box.ReadOnly)
                        {
                            _boxes.Add((box, false));
                            box.ReadOnly = true;
                        }
                        break;
                    case ComboBox combo when combo.Name != "ComboBoxMonth" && combo.Enabled:
                        _enabled.Add((combo, true));
                        combo.Enabled = false;
                        break;
                    case NumericUpDown upDown when upDown.Name != "NumericUpDownYear" && upDown.Enabled:
                        _enabled.Add((upDown, true));
                        upDown.Enabled = false;
                        break;
                    case DateTimePicker picker when picker.Enabled:
                        _enabled.Add((picker, true));
                        picker.Enabled = false;
                        break;
                    case CheckBox check when check.Enabled:
                        _enabled.Add((check, true));
                        check.Enabled = false;
                        break;
                    case CustomControls.PersonNameContactControl contact when contact.Enabled:
                        _enabled.Add((contact, true));
                        contact.Enabled = false;
                        break;
                }
                if (control.HasChildren)
                    Capture(control);
            }
        }
    }
}
