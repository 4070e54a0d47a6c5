/*
 * Shows a modal picker built fresh on each call: a search box, a list and Open/Close buttons.
 * `all` holds the plans in the order WorshipPlanList.NewestFirst returns them, and `shown` holds
 * the filtered subset. The list rows are added in the same order as `shown`, so the list's
 * SelectedIndex is always an index into `shown`. Open, Enter and a double-click only accept when a
 * row is selected; the chosen plan is read back through `shown` after the dialog closes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>The Load plan picker: the saved plans newest first, narrowed as the search is typed.</summary>
public static class WorshipLoadPlan
{
    /// <summary>The plan the user opened, or null when the picker was closed.</summary>
    public static WorshipPlanSummary Pick(IWin32Window owner, IEnumerable<WorshipPlanSummary> plans)
    {
        List<WorshipPlanSummary> all = WorshipPlanList.NewestFirst(plans);
        List<WorshipPlanSummary> shown = new List<WorshipPlanSummary>(all);
        using var form = new Form
        {
            Name = "FormWorshipLoadPlan",
            Text = Strings.Get("Worship_LoadPlan"),
            Font = new Font("Segoe UI", 11F),
            BackColor = Color.White,
            FormBorderStyle = FormBorderStyle.FixedDialog,
            MaximizeBox = false,
            MinimizeBox = false,
            ShowInTaskbar = false,
            StartPosition = FormStartPosition.CenterParent,
            AutoScaleMode = AutoScaleMode.None,
            ClientSize = new Size(560, 480)
        };
        var search = new TextBox { Name = "TextLoadPlanSearch", Location = new Point(16, 16), Size = new Size(528, 28) };
        var list = new ListBox { Name = "ListLoadPlans", Location = new Point(16, 56), Size = new Size(528, 352), IntegralHeight = false };
        var open = new RockPillButton { Name = "ButtonLoadPlanOpen", Text = Strings.Get("Worship_LoadPlan"), Location = new Point(16, 424), Size = new Size(160, 40), CenterText = true };
        var close = new RockPillButton { Name = "ButtonLoadPlanClose", Text = Strings.Get("Worship_Close"), Location = new Point(188, 424), Size = new Size(140, 40), CenterText = true, DialogResult = DialogResult.Cancel };
        void Fill()
        {
            // `shown` is replaced before the rows are rebuilt, which keeps it aligned row for row
            // with the list.
            shown = WorshipPlanList.Filter(all, search.Text);
            list.BeginUpdate();
            list.Items.Clear();
            foreach (WorshipPlanSummary plan in shown) list.Items.Add(plan.Line);
            list.EndUpdate();
            // Selecting the first match lets Enter open it straight away; with no match nothing is
            // selected and Open is disabled.
            if (list.Items.Count > 0) list.SelectedIndex = 0;
            open.Enabled = list.Items.Count > 0;
        }
        void Accept()
        {
            // A double-click on the empty part of the list, or Enter with nothing selected, leaves
            // the dialog open.
            if (list.SelectedIndex < 0 || list.SelectedIndex >= shown.Count) return;
            form.DialogResult = DialogResult.OK;
            form.Close();
        }
        search.TextChanged += (_, _) => Fill();
        list.DoubleClick += (_, _) => Accept();
        open.Click += (_, _) => Accept();
        form.Controls.Add(search);
        form.Controls.Add(list);
        form.Controls.Add(open);
        form.Controls.Add(close);
        // Enter in the search box clicks Open, so the highlighted top match is opened.
        form.AcceptButton = open;
        // Close carries DialogResult.Cancel, so both it and Escape end the dialog without a plan.
        form.CancelButton = close;
        // Fills the list for the empty search before the dialog first shows.
        Fill();
        if (OwnedDialog.ShowDialogInFront(owner, form) != DialogResult.OK) return null;
        // The form is disposed only at the end of the method, so the list's selection can still be
        // read here.
        return list.SelectedIndex >= 0 && list.SelectedIndex < shown.Count ? shown[list.SelectedIndex] : null;
    }
}
