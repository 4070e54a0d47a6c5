/*
 * Runs the calendar menu's buttons and its calendar email box. The RSVP, serving schedule and help
 * buttons go through OpenMenuAsync. It disables the clicked button, shows the "opening" caption
 * and wait cursors, and builds the window through a prepare delegate, which reads the database on
 * the thread pool. It then passes the window to a show delegate and restores the button when the
 * window first becomes visible or when show ends. The email box is filled from the ministry email
 * or the signed-in person's email. The My email button's enabled state and its hover tooltip share
 * the _myEmailTipShown flag, and ApplyMyEmailButton resets that flag.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormCalendar : Form
    {
        /// <summary>
        /// OpenMenuAsync logs failures from prepare and show instead of rethrowing them, so this
        /// async void handler does not see them.
        /// </summary>
        private async void ButtonEventRsvps_Click(object sender, EventArgs e)
        {
            await OpenMenuAsync(ButtonEventRsvps, async () =>
            {
            // Both reads run on the thread pool so the calendar stays responsive. After the await,
            // execution is back on the UI thread, where the form is created and bound.
            var (groupChoices, upcomingEvents) = await Task.Run(() =>
                (NotificationsDatabase.Instance.ListGroupChoices(),
                    EventsDatabase.Instance.ListUpcomingEventsForRsvp()));

                var f = new FormEventRsvps();
                f.Bind(groupChoices, upcomingEvents);
                return f;
            }, form =>
            {
                if (form == null) { return; }

                // The using block disposes the window when OwnedDialog.Show returns. The true
                // argument is restoreWhenVisible, so the button resets once the window appears
                // instead of waiting for show to end.
                using (form)
                    OwnedDialog.Show(this, form);
            }, true);
        }

        private async void ButtonServingSchedule_Click(object sender, EventArgs e)
        {
            await OpenMenuAsync(ButtonServingSchedule, async () =>
            {
            // Four reads are returned as one tuple from a single thread-pool task, then unpacked
            // on the UI thread.
            var (roles, upcomingEvents, people, slots) = await Task.Run(() =>
                (ServingDatabase.Instance.ListRoles(),
                    EventsDatabase.Instance.ListUpcomingEventsForRsvp(),
                    PeopleDatabase.Instance.GetAllPeople(false),
                    ServingDatabase.Instance.ListUpcomingSlots()));

                var f = new FormServingSchedule();
                f.Bind(roles, upcomingEvents, people, slots);
                return f;
            }, form =>
            {
                if (form == null) { return; }

                using (form)
                    OwnedDialog.Show(this, form);
            }, true);
        }

        private void ButtonShowAddBirthdayAnniversary_Click(object sender, EventArgs e)
        {
            GroupBoxAddBirthdayAnniversary.Visible = true;
        }
        private void ButtonCancelBirthdayAnniversary_Click(object sender, EventArgs e)
        {
            GroupBoxAddBirthdayAnniversary.Visible = false;
            // The null-conditional call skips the match list when _birthdayNames is null.
            _birthdayNames?.HideMatches();
        }
        private void ButtonCancelCreateNewCalendar_Click(object sender, EventArgs e)
        {
            GroupBoxCreateNewCalendar.Visible = false;
        }
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Work happens only when the form becomes visible; hiding it does nothing.
            if (!Visible) { return; }

            // Re-checked on every showing, so the button and tooltip match the current signed-in
            // person.
            ApplyMyEmailButton();

            // Text already in the box, typed or prefilled, is never overwritten.
            if (!string.IsNullOrWhiteSpace(TextBoxCalendarEmail.Text)) { return; }

            try
            {
                string ministryEmail = EmailPrefill.MinistryEmailAddress();
                // An empty result leaves the box blank rather than setting it to an empty string.
                if (ministryEmail.Length > 0)
                {
                    TextBoxCalendarEmail.Text = ministryEmail;
                }
            }
            catch (Exception ex)
            {
                // A lookup failure is only logged, so showing the calendar goes on.
                SimpleFileLogger.LogError("Calendar could not fill the ministry email.", ex);
            }
        }

        private void ButtonChurchEmail_Click(object sender, EventArgs e)
        {
            string ministryEmail = EmailPrefill.MinistryEmailAddress();
            // An empty address means none is set. The user is told where to set it, and the box
            // keeps its current text.
            if (ministryEmail.Length == 0)
            {
                PrineZoMain.Instance.PromptForResponse(
                    "Church Email",
                    "Set Email under App Settings, Ministry Information, before using Church Email.",
                    "Continue",
                    false);
                return;
            }

            TextBoxCalendarEmail.Text = ministryEmail;
        }

        private void ButtonCalendarEmailMine_Click(object sender, EventArgs e)
        {
            string personEmail = EmailPrefill.SignedInPersonEmail();
            if (personEmail.Length == 0)
            {
                // The button is only enabled when an email existed at the last check. So an empty
                // result here re-applies the greyed state and the explanatory tooltip before
                // prompting.
                ApplyMyEmailButton();
                PrineZoMain.Instance.PromptForResponse(
                    "My email",
                    "The signed-in person has no email. Add an email on their People record, or type an address.",
                    "Continue",
                    false);
                return;
            }

            TextBoxCalendarEmail.Text = personEmail;
        }

        /// <summary>Enables My email when the signed-in person has an email; otherwise the button stays greyed and the tooltip explains why.</summary>
        private void ApplyMyEmailButton()
        {
            // It starts false, so a failed lookup leaves My email disabled.
            bool hasEmail = false;
            try
            {
                hasEmail = EmailPrefill.SignedInPersonEmail().Length > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Calendar could not look up the signed-in person's email.", ex);
            }

            ButtonCalendarEmailMine.Enabled = hasEmail;
            // Clearing the flag and hiding any shown tip keeps a stale explanation from lingering
            // and lets the next hover show it again.
            _myEmailTipShown = false;
            ToolTipCalendar.Hide(GroupBoxEmailCalendar);
            ToolTipCalendar.SetToolTip(
                ButtonCalendarEmailMine,
                hasEmail ? Strings.Get("Calendar_ButtonCalendarEmailMine_ToolTip") : Strings.Get("Calendar_NoSignedInEmail_ToolTip"));
        }

        /// <summary>A greyed My email button gets no tooltip of its own (a disabled control is not hit-tested), so here we
        /// show it for the area, explaining why My email is greyed out.</summary>
        private void GroupBoxEmailCalendar_MouseMove(object sender, MouseEventArgs e)
        {
            // A disabled button gets no mouse events, so the group box receives moves over it.
            // When the button sits directly in the group box, Bounds and e.Location share its
            // client coordinates.
            if (ButtonCalendarEmailMine.Enabled || !ButtonCalendarEmailMine.Bounds.Contains(e.Location))
            {
                HideMyEmailTip();
                return;
            }

            if (_myEmailTipShown) { return; } // shown once per visit, so the revealed tooltip does not re-pop every mouse move

            _myEmailTipShown = true;
            // The tip is placed 4 pixels below the button's left corner and lasts 5000 ms.
            ToolTipCalendar.Show(Strings.Get("Calendar_NoSignedInEmail_ToolTip"), GroupBoxEmailCalendar, ButtonCalendarEmailMine.Left, ButtonCalendarEmailMine.Bottom + 4, 5000);
        }

        private void GroupBoxEmailCalendar_MouseLeave(object sender, EventArgs e)
        {
            HideMyEmailTip();
        }

        /// <summary>Hides the My email explanation tooltip, and lets it pop again on the next visit; safe to call any time.</summary>
        private void HideMyEmailTip()
        {
            // The flag makes this a no-op when nothing is shown, so constant mouse moves outside
            // the button do not call Hide each time.
            if (!_myEmailTipShown) { return; }
            _myEmailTipShown = false;
            ToolTipCalendar.Hide(GroupBoxEmailCalendar);
        }

        private async void ButtonHelp_Click(object sender, EventArgs e)
        {
            // The help window needs no data, so prepare returns an already-completed task.
            await OpenMenuAsync(ButtonHelp, () => Task.FromResult<Form>(new HelpForms.FormCalendarHelp()), form =>
            {
                using (form)
                    OwnedDialog.Show(this, form);
            }, true);
        }

        /// <summary>
        /// This overload is for work that opens no window. It wraps the work as a prepare that
        /// returns null with a no-op show. restoreWhenVisible stays false, so the button is
        /// restored in finally once the work ends.
        /// </summary>
        private Task OpenMenuAsync(Button button, Func<Task> work)
        {
            return OpenMenuAsync(button, async () =>
            {
                await work();
                return null;
            }, _ => { });
        }

        /// <summary>
        /// Disables the clicked button, lets <paramref name="prepare"/> load menu data and create the window,
        /// shows the window while this form is still current (so ownership and movement stay on the calendar menu chain), then restores the button.
        /// </summary>
        private async Task OpenMenuAsync(Button button, Func<Task<Form>> prepare, Action<Form> show, bool restoreWhenVisible = false)
        {
            if (button.IsDisposed) { return; }

            // Every value saved here is put back by Restore.
            string caption = button.Text;
            bool enabled = button.Enabled;
            bool buttonCursor = button.UseWaitCursor;
            bool menuCursor = UseWaitCursor;
            Cursor savedCursor = Cursor.Current;
            Form form = null;
            bool formCursor = false;
            bool restored = false;
            EventHandler onVisible = null;

            // Refresh so "Opening…" draws before prepare starts loading.
            button.Text = OpeningCaption;
            button.Enabled = false;
            button.UseWaitCursor = true;
            UseWaitCursor = true;
            Cursor.Current = Cursors.WaitCursor;
            // Refresh paints at once, before prepare begins.
            button.Refresh();

            // Restore can be reached twice, from the visibility handler and from finally. The
            // restored flag makes the second call do nothing.
            void Restore()
            {
                if (restored) { return; }
                restored = true;

                Cursor.Current = savedCursor;

                // Unhooking stops later show or hide events on the window from calling back into
                // this method.
                if (onVisible != null && form != null) { form.VisibleChanged -= onVisible; }
                // show may already have disposed the window by the time finally runs, so the
                // disposed exception is ignored.
                if (form != null) { try { form.UseWaitCursor = formCursor; } catch (ObjectDisposedException) { } }
                if (!button.IsDisposed)
                {
                    button.Text = caption;
                    button.Enabled = enabled;
                    button.UseWaitCursor = buttonCursor;
                }
                if (!IsDisposed) { UseWaitCursor = menuCursor; }
            }

            try
            {
                form = await prepare();
                // The new window carries a wait cursor until it first shows, and its previous
                // cursor setting is saved in formCursor.
                if (form != null && !form.IsDisposed && restoreWhenVisible)
                {
                    Form opening = form;
                    formCursor = opening.UseWaitCursor;
                    opening.UseWaitCursor = true;

                    onVisible = (s, ev) =>
                    {
                        // VisibleChanged also fires when the window hides, and those events are
                        // ignored.
                        if (!opening.Visible) { return; }

                        Restore();
                        try { opening.UseWaitCursor = formCursor; } catch (ObjectDisposedException) { }
                    };
                    opening.VisibleChanged += onVisible;
                }

                // When restoreWhenVisible is true, the button may be restored while show is still
                // running, once the window appears.
                show(form);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A calendar menu button could not open its window.", ex);
            }
            finally
            {
                if (form != null && onVisible != null) { form.VisibleChanged -= onVisible; }
                // finally restores the button even when prepare or show threw, or when the window
                // never became visible.
                Restore();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // With disposing false, only base.Dispose runs and components is left alone.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
