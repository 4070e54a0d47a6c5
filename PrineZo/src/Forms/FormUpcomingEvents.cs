


/*
 * Shows the event slides for the window that starts on the next announcement Sunday, and lets the
 * user pick and save a category for each one. Outside the designer, the constructor fills the
 * category combo in CategoryIds order, then ShowEvents loads the slides into _slides and the list
 * box in matching order. Selecting an event runs ShowSelected, which updates the preview, the
 * colour swatch and the combo. Saving stores the chosen category under the slide's key and
 * reloads. The _loading flag hides list selection events while the list is rebuilt.
 */
using PrineZo.HelpForms;
using PrineZo.UI;
using System.ComponentModel;
using System.Globalization;

namespace PrineZo.Forms;

/// <summary>
/// Lists the upcoming events for the announcement window and lets the user
/// assign a category to each event's slide.
/// </summary>
public partial class FormUpcomingEvents : Form {
    /// <summary>
    /// True during construction and while ShowEvents rebuilds the list, so selection changes made
    /// by code don't call ShowSelected twice.
    /// </summary>
    private bool _loading = true;
    private List<UpcomingEventSlide> _slides = new();

    public FormUpcomingEvents() {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        // In the designer, skip loading data so the form can open without the data sources.
        if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) {
            return;
        }
        FillCategories();
        ShowEvents();
    }

    /// <summary>
    /// Returns today if it is Sunday, otherwise the next Sunday; on a Wednesday it adds four days.
    /// </summary>
    private static DateTime AnnouncementSunday() {
        var d = DateTime.Today;
        while (d.DayOfWeek != DayOfWeek.Sunday) {
            d = d.AddDays(1);
        }
        return d;
    }

    /// <summary>
    /// Combo index c matches CategoryIds[c], which ShowSelected and the save handler rely on.
    /// Selecting index 0 needs at least one category.
    /// </summary>
    private void FillCategories() {
        ComboBoxCategory.Items.Clear();
        foreach (var id in UpcomingEventPlanner.CategoryIds) {
            ComboBoxCategory.Items.Add(CategoryLabel(id));
        }
        ComboBoxCategory.SelectedIndex = 0;
    }

    /// <summary>
    /// Rebuilds the list so the period and event dates are formatted again with the current
    /// culture.
    /// </summary>
    public void RefreshCaptureCulture() {
        ShowEvents();
    }

    private void ShowEvents() {
        _loading = true;
        try {
            var week = AnnouncementSunday();
            var end = UpcomingEventPlanner.WindowEnd(week);
            // Start shows month and day; end adds the year.
            var period = $"{week.ToString("MMMM d", CultureInfo.CurrentCulture)} – {end.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture)}";
            LabelPeriod.Text = string.Format(CultureInfo.CurrentCulture, Strings.Upcoming_Period, period);

            // List box row i always matches _slides[i].
            _slides = FormAnnouncements.LoadUpcomingEventSlides(week).ToList();
            ListBoxEvents.Items.Clear();
            foreach (var s in _slides) {
                ListBoxEvents.Items.Add($"{s.When.ToString("MMMM d", CultureInfo.CurrentCulture)} — {s.Title}");
            }

            // With no events, nothing is selected, so editing is disabled and the empty message is
            // shown.
            var hasEvents = _slides.Count > 0;
            ComboBoxCategory.Enabled = hasEvents;
            ButtonSaveCategory.Enabled = hasEvents;
            if (!hasEvents) {
                TextBoxPreview.Text = Strings.Upcoming_Empty;
                PanelSwatch.BackColor = RockTheme.Page;
                return;
            }

            // This fires SelectedIndexChanged, but _loading is still true, so ShowSelected is
            // called directly.
            ListBoxEvents.SelectedIndex = 0;
            ShowSelected();
        } finally {
            _loading = false;
        }
    }

    private void ShowSelected() {
        var i = ListBoxEvents.SelectedIndex;
        if (i < 0 || i >= _slides.Count) {
            return;
        }
        var slide = _slides[i];
        TextBoxPreview.Text = ScreenLines.Normalize(slide.Title + "\n" + slide.Body);
        PanelSwatch.BackColor = slide.Accent;
        // An unknown or missing CategoryId leaves catIndex at 0, so the first category is shown.
        var catIndex = 0;
        for (var c = 0; c < UpcomingEventPlanner.CategoryIds.Count; c++) {
            if (string.Equals(UpcomingEventPlanner.CategoryIds[c], slide.CategoryId, StringComparison.Ordinal)) {
                catIndex = c;
            }
        }
        if (catIndex >= 0 && catIndex < ComboBoxCategory.Items.Count) {
            ComboBoxCategory.SelectedIndex = catIndex;
        }
    }

    /// <summary>
    /// Any id not listed, including null, maps to the "other" label.
    /// </summary>
    private static string CategoryLabel(string id) => id switch {
        "worship" => Strings.Upcoming_CategoryWorship,
        "fellowship" => Strings.Upcoming_CategoryFellowship,
        "children" => Strings.Upcoming_CategoryChildren,
        "youth" => Strings.Upcoming_CategoryYouth,
        "outreach" => Strings.Upcoming_CategoryOutreach,
        "meeting" => Strings.Upcoming_CategoryMeeting,
        _ => Strings.Upcoming_CategoryOther,
    };

    private void ListBoxEvents_SelectedIndexChanged(object sender, EventArgs e) {
        if (_loading) {
            return;
        }
        ShowSelected();
    }

    private void ButtonSaveCategory_Click(object sender, EventArgs e) {
        var index = ListBoxEvents.SelectedIndex;
        if (index < 0 || index >= _slides.Count) {
            OwnedDialog.ShowMessage(this, Strings.Upcoming_SelectEvent, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        var catIndex = ComboBoxCategory.SelectedIndex;
        if (catIndex < 0 || catIndex >= UpcomingEventPlanner.CategoryIds.Count) {
            return;
        }
        var categoryId = UpcomingEventPlanner.CategoryIds[catIndex];
        var saved = AnnouncementSlideNotesDatabase.Instance.Save(
            "upcoming-events",
            _slides[index].Key,
            categoryId);
        // On failure, return without reloading so the current selection stays.
        if (!saved) {
            OwnedDialog.ShowMessage(this, Strings.Upcoming_SaveFailed, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        OwnedDialog.ShowMessage(this, Strings.Upcoming_Saved, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        // The reload resets the selection to row 0, so the previous row is restored if the list
        // still has that many rows.
        ShowEvents();
        if (index < ListBoxEvents.Items.Count) {
            ListBoxEvents.SelectedIndex = index;
        }
    }

    private void ButtonHelp_Click(object sender, EventArgs e) {
        FormGeneralHelp.Show(this, Strings.Upcoming_Form_Text, Strings.Upcoming_Help, "Announcements", null, null);
    }

    /// <summary>
    /// Escape also ends up here, because the designer sets this button as CancelButton.
    /// </summary>
    private void ButtonClose_Click(object sender, EventArgs e) {
        Close();
    }
}
