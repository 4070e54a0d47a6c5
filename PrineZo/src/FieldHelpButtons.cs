/*
 * Adds a clickable info badge next to every text box on a form that has field help, and keeps it
 * placed and captioned. Attach hooks the form's Load and DpiChanged events to Place, which walks
 * all nested text boxes, asks FieldHelpCatalog.KeyFor for a help key, and calls PlaceOne for each
 * match. PlaceOne swaps out any earlier badge of the same name, finds the box's label, positions
 * the badge through MoveIcon and FieldHelpLayout, and re-runs MoveIcon whenever that label's text
 * changes. Two ConditionalWeakTables hold per-form tooltips and per-label handlers, so those
 * entries do not keep forms or labels alive.
 */
using System.Runtime.CompilerServices;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Puts a small info mark beside the label of each text box that has field help,
/// between the label and its box.
///
/// Runtime helpers rather than Designer edits, so nothing in the forms' generated code, and no
/// .resx, has to change. Screen readers can reach the mark through a real tab stop.
/// </summary>
public static class FieldHelpButtons
{
    /// <summary>One tooltip per form.</summary>
    private static readonly ConditionalWeakTable<Form, ToolTip> Tips = new();
    /// <summary>
    /// Remembers one TextChanged handler per label so that repeated placement (on Load, then on
    /// each DPI change) replaces the handler instead of stacking another.
    /// </summary>
    private static readonly ConditionalWeakTable<Label, HandlerBox> LabelHandlers = new();

    /// <summary>The label's current TextChanged handler, so a later placement replaces it.</summary>
    private sealed class HandlerBox
    {
        public EventHandler? Handler;
    }

    /// <summary>
    /// Both events call Place again; PlaceOne removes the earlier badge by name, so re-placing does
    /// not leave duplicates.
    /// </summary>
    public static void Attach(Form form)
    {
        form.Load += (_, _) => Place(form);
        form.DpiChanged += (_, _) => Place(form);
    }

    /// <summary>
    /// Put the current UI language's wording on an existing set of help icons.
    /// Only the text changes, as the language can switch while the form is open.
    /// </summary>
    public static void RefreshCaptions(Control root)
    {
        // Only the wording changes here; positions stay as they are. When the form never had
        // badges placed there is no tooltip, so only AccessibleName is updated.
        var phrase = Phrase();
        var owner = root.FindForm() ?? root as Form;
        ToolTip? tips = null;
        if (owner is not null) Tips.TryGetValue(owner, out tips);
        foreach (var icon in FindIcons(root))
        {
            icon.AccessibleName = phrase;
            tips?.SetToolTip(icon, phrase);
        }
    }

    private static void Place(Form form)
    {
        var scale = ScaleOf(form);
        var boxes = new List<TextBox>();
        Collect(form, boxes);
        foreach (var box in boxes)
        {
            // The form's type name is tried first, so one form can override shared help keyed by
            // the control name alone.
            var key = FieldHelpCatalog.KeyFor(form.GetType().Name, box.Name);
            if (key is null || box.Parent is null) continue;
            PlaceOne(form, box, key, scale);
        }
    }

    private static void PlaceOne(Form form, TextBox box, string key, float scale)
    {
        var host = box.Parent!;
        // The badge name is derived from the help key, which is how a later pass finds and removes
        // a stale badge and how FindIcons recognises badges.
        var iconName = "FieldHelpInfoIcon_" + key.Replace('.', '_');
        Button? stale = null;
        foreach (Control child in host.Controls)
            if (string.Equals(child.Name, iconName, StringComparison.Ordinal)) { stale = child as Button; break; }
        if (stale is not null)
        {
            host.Controls.Remove(stale);
            stale.Dispose();
        }

        var label = FindLabel(host, box);
        var icon = new FieldHelpIcon
        {
            Name = "FieldHelpInfoIcon_" + key.Replace('.', '_'),
            Text = string.Empty,
            AutoSize = false,
            BackColor = host.BackColor.A == 255 ? host.BackColor : RockTheme.Card,
            Cursor = Cursors.Hand,
            FlatStyle = FlatStyle.Flat,
            ForeColor = RockTheme.Icon,
            TabStop = true,
            TabIndex = box.TabIndex,
            UseMnemonic = false,
            UseVisualStyleBackColor = false,
            CausesValidation = false,
            AccessibleName = Phrase(),
            AccessibleRole = AccessibleRole.PushButton,
        };
        icon.FlatAppearance.BorderSize = 0;
        // The provider id is read at click time, so the help matches whichever AI provider the
        // settings form shows at that moment.
        icon.Click += (_, _) => FieldHelpCatalog.Show(form, key, ProviderId(form));
        host.Controls.Add(icon);

        var tip = TipFor(form);
        tip.SetToolTip(icon, Phrase());

        // BringToFront keeps the badge above its label, because BesideLabel places it inside the
        // label's own bounds, just after the text.
        MoveIcon(icon, label, box, scale);
        if (label is not null) WatchLabel(label, icon, box, form);
        icon.BringToFront();
    }

    private static void WatchLabel(Label label, Button icon, TextBox box, Form form)
    {
        var holder = LabelHandlers.GetOrCreateValue(label);
        if (holder.Handler is not null) label.TextChanged -= holder.Handler;
        EventHandler handler = (_, _) =>
        {
            if (icon.IsDisposed) return;
            MoveIcon(icon, label, box, ScaleOf(form));
            icon.BringToFront();
        };
        holder.Handler = handler;
        label.TextChanged += handler;
    }

    /// <summary>With a label, the badge sits between that label and its box.</summary>
    private static void MoveIcon(Button icon, Label? label, TextBox box, float scale)
    {
        var size = FieldHelpLayout.IconSize(scale);
        Rectangle bounds;
        // Without a label the badge sits left of the box, centred on it. Example at scale 1: size
        // 18, gap 4, box at Left 100, Top 50, Height 23 gives left 78 and top 52.
        if (label is null)
        {
            var gap = Math.Max(2, (int)Math.Round(4f * scale));
            var left = Math.Max(0, box.Left - size - gap);
            var top = box.Top + Math.Max(0, (box.Height - size) / 2);
            bounds = new Rectangle(left, top, size, size);
        }
        else
        {
            var textWidth = TextRenderer.MeasureText(
                label.Text ?? string.Empty,
                label.Font,
                new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.NoPadding | TextFormatFlags.SingleLine | TextFormatFlags.HidePrefix).Width;
            // The measured text width is capped so the badge still fits inside the label, e.g. a
            // 120-wide label at scale 1 allows at most 120 − 18 − 4 = 98.
            var maxText = Math.Max(0, label.Width - size - Math.Max(2, (int)Math.Round(4f * scale)));
            if (textWidth > maxText) textWidth = maxText;
            bounds = FieldHelpLayout.BesideLabel(
                label.Bounds,
                textWidth,
                box.Bounds,
                scale);
        }

        // If the computed spot would overlap the text box, the badge moves above the box's left
        // edge, or back beside the box when there is no room above.
        if (bounds.IntersectsWith(box.Bounds))
        {
            var gap = Math.Max(2, (int)Math.Round(4f * scale));
            var left = Math.Max(0, box.Left - size - gap);
            var top = box.Top - size - gap;
            if (top < 0) top = box.Top + Math.Max(0, (box.Height - size) / 2);
            bounds = new Rectangle(left, top, size, size);
        }

        icon.Bounds = bounds;
        icon.Text = string.Empty;
    }

    private static string? ProviderId(Form form) =>
        form is FormApplicationSettings settings && !string.IsNullOrWhiteSpace(settings.CurrentAiProviderId)
            ? settings.CurrentAiProviderId
            : null;

    private static Label? FindLabel(Control parent, TextBox box)
    {
        Label? beside = null;
        Label? above = null;
        var aboveGap = int.MaxValue;
        foreach (Control child in parent.Controls)
        {
            if (child is not Label label || !label.Visible) continue;
            // A label on the same row and to the left wins over any label above; among several,
            // the one whose right edge is nearest the box wins.
            if (FieldHelpLayout.SameRow(label.Bounds, box.Bounds) && label.Left < box.Left)
            {
                if (beside is null || label.Right > beside.Right) beside = label;
                continue;
            }

            // A label above counts only when it overlaps the box horizontally by more than 4
            // pixels and its bottom is between 4 pixels below the box top and max(12, label
            // height) above it; the smallest gap wins. Example: label bottom 40, height 15, box
            // top 46 gives gap 6, which is accepted.
            var gap = box.Top - label.Bottom;
            var horizontalOverlap = label.Right > box.Left + 4 && label.Left < box.Right - 4;
            var allowed = Math.Max(12, label.Height);
            if (!horizontalOverlap || gap < -4 || gap > allowed) continue;
            if (above is null || gap < aboveGap)
            {
                above = label;
                aboveGap = gap;
            }
        }
        return beside ?? above;
    }

    private static ToolTip TipFor(Form form)
    {
        if (Tips.TryGetValue(form, out var existing)) return existing;
        var tip = new ToolTip { ShowAlways = true, AutoPopDelay = 8000, InitialDelay = 400 };
        Tips.Add(form, tip);
        return tip;
    }

    private static string Phrase()
    {
        var value = FieldHelpCatalog.Ui("tooltip");
        // FieldHelpCatalog.Ui returns the name itself when neither the current language nor
        // English has the phrase, so getting back "tooltip" means it is missing and accessibleName
        // is used instead.
        return string.Equals(value, "tooltip", StringComparison.Ordinal)
            ? FieldHelpCatalog.Ui("accessibleName")
            : value;
    }

    /// <summary>
    /// Scale is DPI over 96, with anything below 96 treated as 96; 144 DPI gives 1.5.
    /// </summary>
    private static float ScaleOf(Form form) => Math.Max(form.DeviceDpi, 96) / 96f;

    /// <summary>
    /// Recurses into every container, so boxes inside panels and group boxes are found too.
    /// </summary>
    private static void Collect(Control parent, List<TextBox> boxes)
    {
        foreach (Control child in parent.Controls)
        {
            if (child is TextBox box) boxes.Add(box);
            Collect(child, boxes);
        }
    }

    private static List<Button> FindIcons(Control parent)
    {
        var icons = new List<Button>();
        foreach (Control child in parent.Controls)
        {
            if (child is Button button && button.Name.StartsWith("FieldHelpInfoIcon_", StringComparison.Ordinal)) icons.Add(button);
            icons.AddRange(FindIcons(child));
        }
        return icons;
    }
}
