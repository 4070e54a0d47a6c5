/*
 * Builds the follow-up tasks card on the people form and lays out the whole people screen whenever
 * the form resizes. InstallPersonFollowUpTasks adds the card to PanelBody and a tasks button to
 * RockBottomBar. RefreshPersonFollowUpTasks refills the card's list from FollowUpTaskApp for the
 * current person. InstallPeopleScreenLayout sends each Resize to ApplyPeopleScreenLayout, except
 * while FitPeopleToWorkingArea holds _fittingPeople. The layout pass asks PeopleFormLayout.Plan
 * for rectangles, places the body controls and the bottom bar, and then decides whether the body
 * must scroll. The newsletter column uses a full-width switch grid when it is at least 420 pixels
 * wide, and planner rows otherwise.
 */
using System;
using PrineZo.UI;
using System.Drawing;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo.Forms;

public partial class FormPeople : Form
{
    /// <summary>
    /// Turns body scrolling off, then builds the card, its status label, its list and its add
    /// button, and adds the card to PanelBody. It also adds the tasks button to the bottom bar and
    /// ends with one refresh so the card matches the person already loaded.
    /// </summary>
    private void InstallPersonFollowUpTasks()
    {
        PanelBody.AutoScroll = false;

        _personTaskCard = new RockCardPanel
        {
            Name = "GroupPersonFollowUpTasks",
            Title = Strings.Get("FollowUpTasks_PeopleCard"),
            CompactTitle = true,
            Location = new Point(7, 567),
            Size = new Size(1171, 204)
        };

        _personTaskStatus = new Label
        {
            Name = "LabelPersonFollowUpTasks",
            AutoSize = false,
            Bounds = new Rectangle(16, 36, 900, 28),
            ForeColor = RockTheme.Label,
            Text = Strings.Get("FollowUpTasks_PeopleNeedSave")
        };

        _personTaskList = new ListBox
        {
            Name = "ListPersonFollowUpTasks",
            Bounds = new Rectangle(16, 68, 900, 88),
            Font = new Font("Segoe UI", 11f)
        };
        LorleVelToolTips.Set(_personTaskList, "People_ListPersonFollowUpTasks_ToolTip", false);

        _personTaskAdd = new RockPillButton
        {
            Name = "ButtonAddPersonFollowUpTask",
            Text = Strings.Get("FollowUpTasks_PeopleAdd"),
            CenterText = true,
            IsLight = true,
            ForeColor = RockTheme.Header,
            Font = new Font("Segoe UI Semibold", 12f),
            Bounds = new Rectangle(16, 160, 200, 36),
            Enabled = false      // enabled once the person is saved
        };
        LorleVelToolTips.Set(_personTaskAdd, "FollowUpTasks_PeopleAdd_ToolTip", false);
        // AddPersonFollowUpTask checks the saved state and permission itself, so the click does
        // not depend on the button's Enabled state.
        _personTaskAdd.Click += (_, _) => AddPersonFollowUpTask();

        _personTaskCard.Controls.Add(_personTaskStatus);
        _personTaskCard.Controls.Add(_personTaskList);
        _personTaskCard.Controls.Add(_personTaskAdd);
        PanelBody.Controls.Add(_personTaskCard);
        // Raises the card in PanelBody's z-order so it draws above any body control whose bounds
        // overlap it.
        _personTaskCard.BringToFront();

        _myTasksButton = new RockPillButton
        {
            Name = "ButtonMyFollowUpTasks",
            Text = Strings.Get("FollowUpTasks_Open"),
            CenterText = true,
            IsLight = true,
            ForeColor = RockTheme.Header,
            Font = new Font("Segoe UI Semibold", 15f),
            Bounds = new Rectangle(516, 12, 180, 48)
        };
        LorleVelToolTips.Set(_myTasksButton, "FollowUpTasks_Open_ToolTip", false);
        _myTasksButton.Click += (_, _) =>
        {
            // The list is refreshed once ShowForStaff returns, so tasks changed in that window
            // show up on this person's card.
            FormFollowUpTasks.ShowForStaff(this);
            RefreshPersonFollowUpTasks();
        };
        RockBottomBar.Controls.Add(_myTasksButton);

        // The first fill; later calls come from the add and open flows.
        RefreshPersonFollowUpTasks();
    }

    private void RefreshPersonFollowUpTasks()
    {
        // While a screen check session is active, the card keeps whatever it last showed.
        if (ScreenCheckSession.IsActive)
        {
            return;
        }

        // These fields stay null until InstallPersonFollowUpTasks has run, so an earlier call does
        // nothing.
        if (_personTaskList == null || _personTaskStatus == null || _personTaskAdd == null)
        {
            return;
        }

        // The list is rebuilt from scratch on every call, so the unsaved path below leaves it
        // empty.
        _personTaskList.Items.Clear();

        // A person id above zero marks a saved person. Zero or a negative id means unsaved, and
        // then adding is disabled whatever CanManage returns.
        bool saved = _currentPersonId > 0;
        _personTaskAdd.Enabled = saved && FollowUpTaskApp.CanManage();

        if (!saved)
        {
            _personTaskStatus.Text = Strings.Get("FollowUpTasks_PeopleNeedSave");
            return;
        }

        try
        {
            // Tasks are fetched for the person together with the family id, as of today's date.
            IReadOnlyList<FollowUpTaskRecord> tasks = FollowUpTaskApp.ForPerson(
                _currentPersonId,
                _familyId,
                DateTime.Today);

            // Each task counts either as open or, when IsOpen is false, as completed. For example,
            // three tasks with two open pass open=2 and completed=1 to the count text.
            int open = 0;
            int completed = 0;
            foreach (FollowUpTaskRecord task in tasks)
            {
                if (FollowUpTaskRules.IsOpen(task))
                {
                    open++;
                }
                else
                {
                    completed++;
                }

                _personTaskList.Items.Add(PersonTaskLine(task));
            }

            // An empty result gets its own message instead of a count of zero and zero.
            _personTaskStatus.Text = tasks.Count == 0
                ? Strings.Get("FollowUpTasks_PeopleEmpty")
                : string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.Get("FollowUpTasks_PeopleCount"),
                    open,
                    completed);
        }
        catch (Exception exception)
        {
            // Any exception is logged and turned into a status message, so a failed load never
            // leaves this method.
            SimpleFileLogger.LogError("Follow-up tasks could not be listed for this person.", exception);
            _personTaskStatus.Text = Strings.Get("FollowUpTasks_LoadFailed");
        }
    }

    private void AddPersonFollowUpTask()
    {
        // Repeats the two conditions that enable the add button, each with its own message to the
        // user.
        if (_currentPersonId <= 0)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("FollowUpTasks_PeopleNeedSave"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
            return;
        }

        if (!FollowUpTaskApp.CanManage())
        {
            OwnedDialog.ShowMessage(this, Strings.Get("FollowUpTasks_NotAllowed"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
            return;
        }

        // The seed takes the names as currently typed, including unsaved edits. A family id of
        // zero or below is sent as 0.
        FormFollowUpTaskEdit.ShowNew(this, new FollowUpTaskSeed
        {
            PersonId = _currentPersonId,
            HouseholdId = _familyId > 0 ? _familyId : 0,
            FirstName = TextBoxPersonFirstName.Text,
            LastName = TextBoxPersonLastName.Text
        });
        // Refreshes after the edit form returns, so a newly created task appears in the list.
        RefreshPersonFollowUpTasks();
    }

    /// <summary>
    /// Builds one list line: status, type, due date in the current culture's short date format and
    /// assignee, joined by middle dots. Open tasks append their Note and closed ones their
    /// OutcomeNote after a dash, trimmed and cut to 80 characters. A 120-character note keeps its
    /// first 80.
    /// </summary>
    private static string PersonTaskLine(FollowUpTaskRecord task)
    {
        string due = task.DueOn.ToString("d", CultureInfo.CurrentCulture);
        string line = $"{FollowUpTaskRules.StatusLabel(task, DateTime.Today)} · {FollowUpTaskRules.TypeLabel(task.TaskType)} · {due} · {task.AssigneeName}";
        string preview = FollowUpTaskRules.IsOpen(task) ? task.Note : task.OutcomeNote;
        if (!string.IsNullOrWhiteSpace(preview))
        {
            string trimmed = preview.Trim();
            if (trimmed.Length > 80)
            {
                trimmed = trimmed[..80];
            }
            line += " — " + trimmed;
        }
        return line;
    }

    #region my code
    /// <summary>
    /// Turns scrolling off on both the form and the body; ApplyPeopleScreenLayoutCore later
    /// re-enables body scrolling only when content overflows.
    /// </summary>
    private void InstallPeopleScreenLayout()
    {
        AutoScroll = false;
        PanelBody.AutoScroll = false;
        PanelBody.AutoScrollMinSize = Size.Empty;

        // The bottom bar hosts its controls through ApplyPeopleBottomBar, which
        // suspends layout and lets the flow panel size itself around them. The
        // automatic layer must not lay the same pills out a second time.
        RockBottomBarLayout.Skip(RockBottomBar);

        // Skipped while FitPeopleToWorkingArea sets Bounds and size limits, so the window's own
        // resizing does not start a layout pass in the middle of the fit.
        Resize += (_, _) =>
        {
            if (!_fittingPeople)
            {
                ApplyPeopleScreenLayout();
            }
        };
    }

    private void FitPeopleToWorkingArea()
    {
        // Without a handle, or while minimized, there is no usable window size to fit.
        if (!IsHandleCreated || WindowState == FormWindowState.Minimized)
        {
            return;
        }

        // Stays true for the whole fit, including the un-maximize below, and the finally resets it
        // so later resizes lay out again.
        _fittingPeople = true;
        try
        {
            if (WindowState == FormWindowState.Maximized)
            {
                // The window is restored to Normal first so the Bounds set below takes effect.
                WindowState = FormWindowState.Normal;
            }

            Rectangle working;
            int dpi;
            if (ScreenCheckSession.IsActive)
            {
                // A screen check session supplies a simulated monitor: working area and dpi both
                // come from its DpiPercent instead of the real screen.
                working = ScreenCheckMonitor.WorkingArea(ScreenCheckSession.DpiPercent);
                dpi = ScreenCheckMonitor.Dpi(ScreenCheckSession.DpiPercent);
            }
            else
            {
                working = Screen.FromControl(this).WorkingArea;
                // Device dpi is floored at 96, so a smaller reported value is treated as 96.
                dpi = DeviceDpi < 96 ? 96 : DeviceDpi;
            }

            // The border and title size is the difference between window and client size, clamped
            // at zero. A window 1200 wide with a 1184-wide client area gives 16.
            Size chrome = new(Math.Max(0, Width - ClientSize.Width), Math.Max(0, Height - ClientSize.Height));
            Rectangle bounds = PeopleFormLayout.WorkingWindow(working, chrome, dpi);
            // An empty planned rectangle leaves the window exactly as it is.
            if (bounds.Width < 1 || bounds.Height < 1)
            {
                return;
            }

            Size minimum = PeopleFormLayout.OpeningMinimum(working.Size, bounds.Size);
            // Each property is assigned only when it differs, which avoids resize events for
            // values that have not changed.
            if (MinimumSize != minimum)
            {
                MinimumSize = minimum;
            }
            // The window may not grow beyond the working area.
            if (MaximumSize != working.Size)
            {
                MaximumSize = working.Size;
            }

            if (Bounds != bounds)
            {
                Bounds = bounds;
            }
        }
        catch (Exception exception)
        {
            // A sizing failure is logged and the window keeps whatever size it reached.
            SimpleFileLogger.LogError("People could not be sized to the screen.", exception);
        }
        finally
        {
            _fittingPeople = false;
        }
    }

    private void ApplyPeopleScreenLayout()
    {
        // Skips the pass when one is already running, before the layout is marked ready, after
        // disposal, or when the body is under 40 pixels in either dimension. For example, a body
        // 39 pixels wide gets no layout.
        if (_applyingPeopleLayout || !_peopleLayoutReady || IsDisposed ||
            PanelBody.ClientSize.Width < 40 || PanelBody.ClientSize.Height < 40)
        {
            return;
        }

        _applyingPeopleLayout = true;
        try
        {
            ApplyPeopleScreenLayoutCore();
        }
        finally
        {
            // Resetting the flag in finally lets later resizes lay out again even if the core pass
            // throws.
            _applyingPeopleLayout = false;
        }
    }

    private void ApplyPeopleScreenLayoutCore()
    {
        // The bottom bar is arranged before PanelBody.ClientSize is read for the plan.
        ApplyPeopleBottomBar();

        string longestNewsletterCaption = LongestNewsletterCaption();
        // The planner receives the body size, whether the more-details panel is open, and the
        // longest captions, so it can size columns around the widest text.
        PeopleFormLayout.BodyPlan plan = PeopleFormLayout.Plan(
            PanelBody.ClientSize.Width,
            PanelBody.ClientSize.Height,
            _moreDetailsOpen,
            longestNewsletterCaption,
            CheckBoxChurchMember.Text,
            _prospect?.Text);

        Place(ButtonPersonClearForm, plan.Clear);

        PlacePersonPhoto(plan.Photo);

        Place(GroupBoxPersonName, plan.Name);
        PlaceNameFields();

        if (_moreDetailsPanel != null)
        {
            // The details panel is hidden when closed. When open, it is placed and raised so it
            // covers the controls beneath it.
            _moreDetailsPanel.Visible = _moreDetailsOpen;
            if (_moreDetailsOpen)
            {
                PlaceMoreDetails(plan.Details);
                _moreDetailsPanel.BringToFront();
            }
        }

        Place(GroupBoxPersonContact, plan.Contact);
        PlaceContactFields();
        GroupBoxPersonContact.Visible = true;
        PlaceCategoryToggles(plan);
        // The church member label is hidden and given empty bounds, so it takes no space anywhere.
        LabelIsChurchMember.Visible = false;
        LabelIsChurchMember.AutoSize = false;
        LabelIsChurchMember.MinimumSize = Size.Empty;
        LabelIsChurchMember.Bounds = Rectangle.Empty;

        Place(GroupBoxPhysicalAddress, plan.Address);
        PlaceAddressFields();
        GroupBoxPhysicalAddress.Visible = true;

        // Fixed size with no ellipsis, so the label fills exactly the planned rectangle.
        label9.AutoSize = false;
        label9.AutoEllipsis = false;
        label9.TextAlign = ContentAlignment.MiddleLeft;
        Place(label9, plan.CommentsLabel);

        TextBoxPersonComments.ScrollBars = ScrollBars.Vertical;
        TextBoxPersonComments.WordWrap = true;
        Place(TextBoxPersonComments, plan.Comments);

        PlaceFollowUp(plan.FollowUp);

        if (_classAge != null)
        {
            // The class age control shows only when the plan gives it a positive width and height.
            _classAge.Visible = plan.Classes.Height > 0 && plan.Classes.Width > 0;
            if (_classAge.Visible)
            {
                Place(_classAge, plan.Classes);
                _classAge.BringToFront();
            }
        }

        Place(GroupBoxWebsiteAccess, plan.Website);
        PlaceWebsiteFields();
        GroupBoxWebsiteAccess.Visible = true;

        OpenAddressAndWebsite();

        Place(ButtonVirtualKeyboard, plan.Keyboard);
        Place(ButtonTabBack, plan.Back);
        Place(ButtonTabNext, plan.Next);

        Place(ButtonMilestones, plan.Milestones);
        Place(ButtonMissedWeeks, plan.Missed);
        Place(ButtonUserManager, plan.Users);

        label1.AutoSize = false;
        label1.AutoEllipsis = false;
        label1.UseMnemonic = false;
        label1.TextAlign = ContentAlignment.MiddleLeft;
        label1.MinimumSize = Size.Empty;
        label1.MaximumSize = Size.Empty;
        // Rows at least 40 pixels tall use 15.75 point text, and shorter rows use 12 point. A
        // 36-pixel row gets 12 point.
        float everyoneFontPoints = plan.Everyone.Height >= 40 ? 15.75f : 12f;
        label1.Font = new Font("Segoe UI", everyoneFontPoints);
        Rectangle everyoneLabel = plan.EveryoneLabel;

        // With a planned show-list slot, the filter and its caption sit in their own rectangles.
        // Otherwise, as the branch below does, they are squeezed into the right end of the
        // everyone label's rectangle.
        if (plan.ShowList.Width > 0 && _peopleFilter != null)
        {
            float peopleFontPoints = plan.ShowList.Height >= 40 ? 15.75f : 12f;
            if (_peopleFilterCaption != null)
            {
                _peopleFilterCaption.Font = new Font("Segoe UI", peopleFontPoints);
                _peopleFilterCaption.AutoSize = false;
                _peopleFilterCaption.AutoEllipsis = false;
                _peopleFilterCaption.TextAlign = ContentAlignment.MiddleLeft;
                Place(_peopleFilterCaption, plan.ShowLabel);
                _peopleFilterCaption.BringToFront();
            }
            _peopleFilter.Font = new Font("Segoe UI", peopleFontPoints);
            _peopleFilter.IntegralHeight = false;
            _peopleFilter.MinimumSize = Size.Empty;
            _peopleFilter.MaximumSize = plan.ShowList.Size;
            // Item height is the slot height minus 8, at least 16. A 44-pixel slot gives 36, and a
            // 20-pixel slot gives 16.
            _peopleFilter.ItemHeight = Math.Max(16, plan.ShowList.Height - 8);
            Place(_peopleFilter, plan.ShowList);
            _peopleFilter.BringToFront();
        }
        else if (_peopleFilter != null)
        {
            _peopleFilter.Font = new Font("Segoe UI", everyoneFontPoints);

            // The filter sits in the right end of the header strip, so the
            // caption has to fit before the filter does or the two collide.
            // Size both to their own text, capping the caption.
            int filterCaptionWidth = 0;
            if (_peopleFilterCaption != null)
            {
                _peopleFilterCaption.Font = new Font("Segoe UI", everyoneFontPoints);
                _peopleFilterCaption.AutoEllipsis = false;
                // Caption width is its measured text plus 6, capped at a quarter of the label
                // width and never capped below 36. With a 600-pixel label, a 170-pixel caption is
                // cut to 150.
                filterCaptionWidth = TextRenderer.MeasureText(_peopleFilterCaption.Text, _peopleFilterCaption.Font).Width + 6;
                filterCaptionWidth = Math.Min(filterCaptionWidth, Math.Max(36, everyoneLabel.Width / 4));
            }

            // Filter width is 38 percent of the label, kept between 96 and 220, and the block adds
            // the caption and a 4-pixel gap. With 600: 228 becomes 220, so the block is 374. The
            // limit is 58 percent, 348, so the filter shrinks to 194 and the block to 348.
            int filterWidth = Math.Min(220, Math.Max(96, everyoneLabel.Width * 38 / 100));
            int filterBlockWidth = filterWidth + (filterCaptionWidth > 0 ? filterCaptionWidth + 4 : 0);
            int filterRoomLimit = Math.Max(140, everyoneLabel.Width * 58 / 100);
            if (filterBlockWidth > filterRoomLimit)
            {
                filterWidth = Math.Max(80, filterRoomLimit - filterCaptionWidth - 4);
                filterBlockWidth = filterWidth + filterCaptionWidth + (filterCaptionWidth > 0 ? 4 : 0);
            }

            // The block is right-aligned to the label's right edge, with the caption first and the
            // filter 4 pixels after it.
            int filterLeft = everyoneLabel.Right - filterBlockWidth;
            if (_peopleFilterCaption != null && filterCaptionWidth > 0)
            {
                _peopleFilterCaption.SetBounds(filterLeft, everyoneLabel.Top, filterCaptionWidth, everyoneLabel.Height);
                _peopleFilterCaption.BringToFront();
                filterLeft += filterCaptionWidth + 4;
            }
            _peopleFilter.SetBounds(filterLeft, everyoneLabel.Top, filterWidth, everyoneLabel.Height);
            _peopleFilter.BringToFront();
            // The label keeps what is left after the block and an 8-pixel gap, at least 40 pixels.
            // In the example above that is 600 - 348 - 8 = 244.
            everyoneLabel = new Rectangle(everyoneLabel.Left, everyoneLabel.Top, Math.Max(40, everyoneLabel.Width - filterBlockWidth - 8), everyoneLabel.Height);
        }

        Place(label1, everyoneLabel);
        // The maximum size is set after placement, so the label cannot grow past its slot.
        label1.MaximumSize = everyoneLabel.Size;
        ComboBoxEveryone.IntegralHeight = false;
        const int arrowWidth = 40;
        Rectangle everyoneBox = plan.Everyone;
        // The box is moved 40 pixels right and narrowed by 40 only when it is wider than 120. A
        // 300-wide box at X=10 becomes 260 wide at X=50.
        if (everyoneBox.Width > arrowWidth + 80)
        {
            everyoneBox = new Rectangle(everyoneBox.X + arrowWidth, everyoneBox.Y, everyoneBox.Width - arrowWidth, everyoneBox.Height);
        }
        int everyoneRowHeight = TouchComboBox.RowHeight(ComboBoxEveryone.Font.SizeInPoints, Math.Max(96, ComboBoxEveryone.DeviceDpi));
        // The usable height runs down to 4 pixels above the Remove slot when that slot lies lower;
        // otherwise it is the box's own height. The box grows to row height plus 8 only if that
        // fits. With top 200 and Remove at 250 the room is 46, so a 34-pixel row gives 42; a
        // 40-pixel row needs 48 and is refused.
        int everyoneBoxTrueHeight = plan.Remove.Top > everyoneBox.Top ? plan.Remove.Top - 4 - everyoneBox.Top : everyoneBox.Height;
        if (everyoneBox.Height < everyoneRowHeight + 8 && everyoneRowHeight + 8 <= everyoneBoxTrueHeight)
        {
            everyoneBox.Height = everyoneRowHeight + 8;
        }

        // The size limits are reset to the final box size so Place is not held back by limits left
        // from an earlier pass.
        ComboBoxEveryone.MinimumSize = Size.Empty;
        ComboBoxEveryone.MaximumSize = everyoneBox.Size;
        Place(ComboBoxEveryone, everyoneBox);
        ComboBoxEveryone.ItemHeight = everyoneRowHeight;
        PlaceShowDeceased(plan, longestNewsletterCaption);
        StretchPageTitle();
        PullPeopleColumnInside();
        KeepDeathDateClear();

        // Finds the lowest bottom edge among visible, non-empty body children. If it passes the
        // client height, the body scrolls to that edge plus 8: a bottom of 820 in a 700-pixel body
        // gives an extent of 828. Otherwise scrolling is switched off.
        int neededBottom = 0;
        foreach (Control child in PanelBody.Controls)
        {
            if (child.Visible && child.Width > 0 && child.Height > 0)
            {
                neededBottom = Math.Max(neededBottom, child.Bottom);
            }
        }
        if (neededBottom > PanelBody.ClientSize.Height)
        {
            PanelBody.AutoScroll = true;
            PanelBody.AutoScrollMinSize = new Size(0, neededBottom + 8);
        }
        else
        {
            PanelBody.AutoScroll = false;
            PanelBody.AutoScrollMinSize = Size.Empty;
        }
    }

    /// <summary>
    /// Lays the left pills into a wrapping flow panel and lines the save, help and close buttons up
    /// from the right edge. The bar's height follows the flow, and the due badge is placed last.
    /// </summary>
    private void ApplyPeopleBottomBar()
    {
        if (RockBottomBar == null || RockBottomBar.IsDisposed)
        {
            return;
        }

        // The flow panel is created once and reused; later passes only refill it.
        if (_bottomFlow == null)
        {
            _bottomFlow = new FlowLayoutPanel
            {
                Name = "FlowPeopleBottomLeft",
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = true,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                BackColor = RockBottomBar.BackColor,
                Margin = Padding.Empty,
                Padding = new Padding(12, 8, 0, 4),
                Location = new Point(0, 0)
            };
            RockBottomBar.Controls.Add(_bottomFlow);
        }

        // The badge is wanted only when the follow-up button exists and is visible, and the due
        // label has non-blank text.
        bool followUpBadge = _followUpDue != null && _followUpButton != null
            && _followUpButton.Visible
            && !string.IsNullOrWhiteSpace(_followUpDue.Text);

        // The flow wraps the pills on a narrow screen.
        List<RockPillButton> pills = [];
        AddBarPill(pills, _followUpButton);
        AddBarPill(pills, _welcomeSeriesButton);
        AddBarPill(pills, _myTasksButton);
        AddBarPill(pills, _buttonAddAnother);
        AddBarPill(pills, _buttonDonePerson);
        SizeRightPill(ButtonPeopleSave);
        SizeRightPill(ButtonPeopleHelp);
        SizeRightPill(ButtonPeopleClose);

        // The right buttons' widths plus 48 are reserved, and the flow gets the rest, at least 80.
        // In a 1000-wide bar with buttons of 140, 100 and 120, the flow gets 592.
        int rightReserve = ButtonPeopleSave.Width + ButtonPeopleHelp.Width + ButtonPeopleClose.Width + 48;
        int flowBudget = Math.Max(80, RockBottomBar.ClientSize.Width - rightReserve);

        // Cap the flow's width so it wraps before it reaches the pills on the right.
        _bottomFlow.MaximumSize = new Size(flowBudget, 0);

        // Layout is suspended while the flow is emptied and refilled in a fixed order, then
        // performed once on resume. Only the follow-up button is told to leave room for its badge.
        _bottomFlow.SuspendLayout();
        _bottomFlow.Controls.Clear();
        foreach (RockPillButton pill in pills)
        {
            SizePeoplePill(pill, followUpBadge && pill == _followUpButton);
            _bottomFlow.Controls.Add(pill);
        }

        if (_inlineNote != null && _inlineNote.Visible && !string.IsNullOrWhiteSpace(_inlineNote.Text))
        {
            _inlineNote.AutoSize = true;
            _inlineNote.AutoEllipsis = false;
            // The note wraps within the flow budget minus 24, at least 80. When it is hidden or
            // blank, it is removed from whatever parent holds it.
            _inlineNote.MaximumSize = new Size(Math.Max(80, flowBudget - 24), 0);
            _inlineNote.Margin = new Padding(0, 14, 12, 8);
            _bottomFlow.Controls.Add(_inlineNote);
        }
        else if (_inlineNote != null && _inlineNote.Parent != null)
        {
            _inlineNote.Parent.Controls.Remove(_inlineNote);
        }
        _bottomFlow.ResumeLayout(performLayout: true);

        // The bar is at least 72 pixels tall and otherwise follows the flow height plus 4, so two
        // wrapped rows totalling 110 make it 114.
        int bottomReserve = Math.Max(72, _bottomFlow.Height + 4);
        if (RockBottomBar.Height != bottomReserve)
        {
            RockBottomBar.Height = bottomReserve;
        }

        // The right buttons are centred on the close button's height, no closer than 8 to the top.
        // The cursor starts 12 pixels from the right edge and is passed by reference, so close,
        // help and save are placed right to left.
        int barCenterY = Math.Max(8, (RockBottomBar.ClientSize.Height - ButtonPeopleClose.Height) / 2);
        int cursor = RockBottomBar.ClientSize.Width - 12;
        PlaceRightPill(ButtonPeopleClose, ref cursor, barCenterY);
        PlaceRightPill(ButtonPeopleHelp, ref cursor, barCenterY);
        PlaceRightPill(ButtonPeopleSave, ref cursor, barCenterY);

        // Shift the row left if the close button still reaches beyond the margin.
        int rightEdge = RockBottomBar.ClientSize.Width - 12;
        // If the close button still passes the 12-pixel margin, all three buttons move left by the
        // same overshoot.
        if (ButtonPeopleClose.Right > rightEdge)
        {
            int shiftLeft = ButtonPeopleClose.Right - rightEdge;
            ButtonPeopleClose.Left -= shiftLeft;
            ButtonPeopleHelp.Left -= shiftLeft;
            ButtonPeopleSave.Left -= shiftLeft;
        }

        // Runs after the flow has laid out, because the badge is positioned from the follow-up
        // button's final place in it.
        PlaceDueBadge(followUpBadge);
    }

    private void PlaceDueBadge(bool show)
    {
        // The badge shows only when asked for and only while the follow-up button sits in the flow
        // panel. It lives on RockBottomBar rather than in the flow, so it overlaps the button
        // instead of taking a flow slot.
        if (_followUpDue == null)
        {
            return;
        }

        bool visible = show && _followUpButton != null && _bottomFlow != null
            && _followUpButton.Parent == _bottomFlow;
        _followUpDue.Visible = visible;
        if (!visible || _followUpButton == null || _bottomFlow == null)
        {
            return;
        }

        if (_followUpDue.Parent != RockBottomBar)
        {
            RockBottomBar.Controls.Add(_followUpDue);
        }

        Font badgeFont = new("Segoe UI Semibold", 9f, FontStyle.Bold);
        _followUpDue.AutoSize = false;
        _followUpDue.AutoEllipsis = false;
        _followUpDue.UseMnemonic = false;
        _followUpDue.MinimumSize = Size.Empty;
        _followUpDue.MaximumSize = Size.Empty;
        _followUpDue.Font = badgeFont;
        _followUpDue.ForeColor = Color.White;
        _followUpDue.BackColor = RockTheme.Danger;
        _followUpDue.TextAlign = ContentAlignment.MiddleCenter;
        int dueW = TextWidth(_followUpDue.Text, badgeFont) + 10;
        const int dueH = 14;
        // Flow-relative button coordinates become bar coordinates by adding the flow's offset. The
        // badge sits 4 pixels inside the button's right edge and 2 pixels below its top. With the
        // flow at 0, the button at 12, width 160 and a 30-wide badge, x is 138.
        _followUpDue.Bounds = new Rectangle(
            _bottomFlow.Left + _followUpButton.Left + _followUpButton.Width - dueW - 4,
            _bottomFlow.Top + _followUpButton.Top + 2,
            dueW,
            dueH);
        _followUpDue.BringToFront();
    }

    private void PlaceNewsletter(Rectangle column, string longest)
    {
        // The column host is looked up by name in PanelBody; without it, or without the newsletter
        // switch, nothing is placed.
        Control host = PanelBody.Controls["_peopleNewsletterColumn"];
        if (host == null || _peopleNewsletter == null)
        {
            return;
        }

        host.Bounds = column;
        host.BringToFront();

        // Columns at least 420 wide use the full-width switch grid and skip the planner rows.
        if (column.Width >= 420)
        {
            PlaceSwitchGrid(host);
            return;
        }

        // Rows are computed in column-local coordinates and used by index: newsletter, note,
        // email, text, call. Each index is used only when the array is long enough.
        Rectangle[] rows = PeopleFormLayout.NewsletterRows(
            new Rectangle(0, 0, column.Width, column.Height),
            _peopleNewsletter.Text,
            _peopleNewsletterNote?.Text,
            _peopleAllowEmail?.Text,
            _peopleAllowText?.Text,
            _peopleAllowCall?.Text);

        PlaceToggle(_peopleNewsletter, rows[0]);
        if (_peopleNewsletterNote != null && rows.Length > 1)
        {
            _peopleNewsletterNote.Bounds = rows[1];
            _peopleNewsletterNote.AutoSize = false;
            _peopleNewsletterNote.AutoEllipsis = false;
        }
        if (_peopleAllowEmail != null && rows.Length > 2)
        {
            PlaceToggle(_peopleAllowEmail, rows[2]);
        }
        if (_peopleAllowText != null && rows.Length > 3)
        {
            PlaceToggle(_peopleAllowText, rows[3]);
        }
        if (_peopleAllowCall != null && rows.Length > 4)
        {
            PlaceToggle(_peopleAllowCall, rows[4]);
        }

        PlacePeopleDirectorySwitches(host, rows);
    }

    /// <summary>The overdue-alert choice, full width at the given top, under the switches; returns its bottom.</summary>
    private int PlaceOverdueChoice(Control host, int top)
    {
        // The choice panel is at least 120 wide and 168 tall. Its four named children, which must
        // exist, stack at 0, 30, 90 and 128. The three channel radios split the width in thirds:
        // at 400 wide, each is 133 pixels at 0, 133 and 266. The cadences split it in halves.
        int width = Math.Max(120, host.Width - 8);
        _overdueChoice.Bounds = new Rectangle(4, top, width, 168);
        _overdueChoice.Controls["_overdueTitle"].Bounds = new Rectangle(0, 0, width, 30);
        _overdueChoice.Controls["_overdueNote"].Bounds = new Rectangle(0, 30, width, 58);
        _overdueChoice.Controls["_overdueChannels"].Bounds = new Rectangle(0, 90, width, 36);
        _overdueChoice.Controls["_overdueCadences"].Bounds = new Rectangle(0, 128, width, 36);
        RadioButton[] row = [_overdueEmail, _overdueText, _overdueInApp];
        for (int i = 0; i < row.Length; i++) row[i].Bounds = new Rectangle(i * width / 3, 0, width / 3, 34);
        _overdueDaily.Bounds = new Rectangle(0, 0, width / 2, 34);
        _overdueEach.Bounds = new Rectangle(width / 2, 0, width / 2, 34);
        return _overdueChoice.Bottom;
    }

    private void PlaceSwitchGrid(Control host)
    {
        // The note takes the top 32 pixels, shown with an ellipsis when its text is too long.
        const int noteHeight = 32;
        if (_peopleNewsletterNote != null)
        {
            _peopleNewsletterNote.Bounds = new Rectangle(8, 4, Math.Max(40, host.Width - 16), noteHeight - 4);
            _peopleNewsletterNote.AutoSize = false;
            _peopleNewsletterNote.AutoEllipsis = true;
        }

        CheckBox[] directorySwitches = PeopleDirectorySwitches();
        List<CheckBox> toggles = [];

        // Null switches are skipped, so the grid only stacks controls that exist. The order is
        // newsletter, email, text, call, then the directory switches.
        void Track(CheckBox control)
        {
            if (control != null)
            {
                toggles.Add(control);
            }
        }

        Track(_peopleNewsletter);
        Track(_peopleAllowEmail);
        Track(_peopleAllowText);
        Track(_peopleAllowCall);
        foreach (CheckBox toggle in directorySwitches)
        {
            Track(toggle);
        }

        // Every switch gets the same 16-point font. The shared row height is the tallest preferred
        // height, never under 48.
        int rowHeight = 48;
        foreach (CheckBox toggle in toggles)
        {
            toggle.Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Point, 0);
            Size size = toggle.GetPreferredSize(new Size(Math.Max(40, host.Width - 16), 0));
            rowHeight = Math.Max(rowHeight, size.Height);
        }

        int top = noteHeight;
        const int verticalGap = 6;
        int switchWidth = Math.Max(40, host.Width - 8);

        // Each switch takes a full-width row, at least as tall as the tallest caption.
        for (int index = 0; index < toggles.Count; index++)
        {
            // Each row is the shared height or the switch's own preferred height at full width,
            // whichever is larger, and rows are 6 pixels apart.
            int height = rowHeight;
            Size preferred = toggles[index].GetPreferredSize(new Size(switchWidth, 0));
            height = Math.Max(height, preferred.Height);
            PlaceToggle(toggles[index], new Rectangle(4, top, switchWidth, height));
            top += height + verticalGap;
        }
        if (_overdueChoice != null) top = PlaceOverdueChoice(host, top) + verticalGap;

        int bottom = top + 8;
        // The host may extend to 4 pixels above the body's bottom, and never to less than one row.
        // It grows to fit the grid but is never shrunk below its current height. A grid taller
        // than that room is capped and scrolls inside the host: with a 700-pixel body and host top
        // 300, a 520-pixel grid gets a 396-pixel host with a 520 scroll extent.
        int available = Math.Max(rowHeight, PanelBody.ClientSize.Height - host.Top - 4);
        // A grid taller than the room left in the body scrolls inside its pane.
        host.Height = bottom <= available ? Math.Max(host.Height, bottom) : available;
        bool overflow = bottom > host.ClientSize.Height - 4;
        if (host is ScrollableControl scrolling)
        {
            scrolling.AutoScroll = overflow;
            scrolling.AutoScrollMinSize = overflow ? new Size(0, bottom) : Size.Empty;
        }
    }
    #endregion

    #region peopleHidden directory controls
    /// <summary>
    /// Places the directory switches below the lowest newsletter row. Captions keep the switch
    /// order, with null for a missing switch. Slots pair with switches by index, and switches
    /// beyond the last slot are left unplaced.
    /// </summary>
    private void PlacePeopleDirectorySwitches(Control host, Rectangle[] rows)
    {
        CheckBox[] switches = PeopleDirectorySwitches();
        string[] captions = new string[switches.Length];
        for (int i = 0; i < switches.Length; i++)
        {
            captions[i] = switches[i]?.Text;
        }

        // With no rows the directory slots are computed from 0.
        int lastY = 0;
        foreach (Rectangle row in rows)
        {
            lastY = Math.Max(lastY, row.Bottom);
        }

        Rectangle[] slots = PeopleFormLayout.DirectoryRows(host.Width, lastY, captions);
        for (int i = 0; i < switches.Length && i < slots.Length; i++)
        {
            if (switches[i] != null)
            {
                PlaceToggle(switches[i], slots[i]);
            }
        }

        // The overdue choice goes 8 pixels below the last slot, with 8 pixels after it. The host
        // only grows here, never shrinks.
        int bottom = PeopleFormLayout.DirectoryRowsBottom(slots);
        if (_overdueChoice != null) bottom = PlaceOverdueChoice(host, bottom + 8) + 8;
        if (bottom > host.Height)
        {
            host.Height = bottom;
        }
    }
    #endregion
}
