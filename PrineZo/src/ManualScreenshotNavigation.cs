/*
 * Drives the program's windows by reflection so the windows a picture needs can be opened. Forms
 * are looked up by type name in a copy of Application.OpenForms, and a step's handler is found by
 * name on that form. The handler is then called with the form as sender and EventArgs.Empty, or a
 * matching toggle checkbox is ticked instead. Planning methods read only step data, callbacks or
 * name lists, while the rest show, hide, close or enable live forms and select their tabs. TryBind
 * yields the owner and handler that PrepareOpener and InvokeHandler take, and TryInvoke binds and
 * invokes in one call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Opens the windows a picture needs by calling the handlers its steps
    /// name. It also puts away open windows the picture does not need.
    /// </summary>
    public static class ManualScreenshotNavigation
    {
        /// <summary>
        /// Instance members of any access level, so private click handlers and control fields are
        /// found, but static methods and fields are not.
        /// </summary>
        private const BindingFlags HandlerFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// The steps that still have to run. A step is left out when the
        /// window or control it opens is already showing. A HideIfVisible
        /// step runs only while its window is showing.
        /// </summary>
        public static IReadOnlyList<ManualScreenshotOpenStep> StepsToRun(
            IReadOnlyList<ManualScreenshotOpenStep> steps,
            Func<string, bool> showsFormIsVisible,
            Func<string, bool> revealsControlIsVisible = null)
        {
            var toRun = new List<ManualScreenshotOpenStep>();
            for (var index = 0; index < steps.Count; index++)
            {
                var step = steps[index];
                // Such a step is added whatever is showing, before any of the checks below.
                if (step.RunEvenIfOpen)
                {
                    toRun.Add(step);
                    continue;
                }

                // A step that reveals a control is judged only by that control, and its ShowsForm
                // is not looked at.
                if (!string.IsNullOrWhiteSpace(step.RevealsControl))
                {
                    // With no callback the control counts as hidden, so the step always runs.
                    var revealed = revealsControlIsVisible != null && revealsControlIsVisible(step.RevealsControl);
                    if (!revealed)
                    {
                        toRun.Add(step);
                    }

                    continue;
                }

                // The callback gets ShowsForm as it is, blank names included.
                var shown = showsFormIsVisible(step.ShowsForm);
                // Normal steps run when their window is not showing, and HideIfVisible steps run
                // when it is. For example, when ShowsForm is visible, shown is true, so a normal
                // step is dropped and a HideIfVisible step is kept.
                if (step.HideIfVisible ? shown : !shown)
                {
                    toRun.Add(step);
                }
            }

            return toRun;
        }

        /// <summary>
        /// Applies the StepsToRun rule to a single step, using the caller's visibility flag: only a
        /// plain step that names a ShowsForm can be skipped, and then only when that window is
        /// showing.
        /// </summary>
        public static bool SkipBecauseAlreadyOpen(ManualScreenshotOpenStep step, bool showsFormIsVisible)
        {
            // Steps that must run anyway, hide a window or reveal a control are never skipped
            // here.
            if (step.RunEvenIfOpen || step.HideIfVisible || !string.IsNullOrWhiteSpace(step.RevealsControl))
            {
                return false;
            }

            // With no window named there is nothing to find open, so the step runs.
            if (string.IsNullOrWhiteSpace(step.ShowsForm))
            {
                return false;
            }

            return showsFormIsVisible;
        }

        /// <summary>
        /// Visibility comes from IsFormVisible, so a hidden instance of the window does not count
        /// as open.
        /// </summary>
        public static bool SkipBecauseAlreadyOpen(ManualScreenshotOpenStep step)
        {
            return SkipBecauseAlreadyOpen(step, IsFormVisible(step.ShowsForm));
        }

        /// <summary>
        /// Owner windows of later steps that an earlier step opens. They may
        /// have been hidden since and need to be shown again.
        /// </summary>
        public static IReadOnlyList<string> HiddenOwnerTypesToShow(IReadOnlyList<ManualScreenshotOpenStep> steps)
        {
            var owners = new List<string>();
            var seen = new HashSet<string>(StringComparer.Ordinal);
            // Starts at the second step, because the first step's owner cannot have been opened by
            // an earlier step.
            for (var index = 1; index < steps.Count; index++)
            {
                var formType = steps[index].FormType;
                // Each owner type is judged once, at its first appearance from the second step on,
                // and later steps of that type are then passed over.
                if (string.IsNullOrWhiteSpace(formType) || !seen.Add(formType))
                {
                    continue;
                }

                var openedEarlier = false;
                // Scans every earlier step, and a second match changes nothing. For example, steps
                // (Main shows Settings) and (Settings shows Advanced) give Settings, since step 0
                // shows it.
                for (var earlier = 0; earlier < index; earlier++)
                {
                    if (string.Equals(steps[earlier].ShowsForm, formType, StringComparison.Ordinal))
                    {
                        openedEarlier = true;
                    }
                }

                if (openedEarlier)
                {
                    owners.Add(formType);
                }
            }

            return owners;
        }

        /// <summary>
        /// Binding failures and handler exceptions come back as false with a message in error, so
        /// nothing the handler throws leaves this method. True also covers the case where a toggle
        /// was ticked instead of the handler being called.
        /// </summary>
        public static bool TryInvoke(ManualScreenshotOpenStep step, out string error)
        {
            if (!TryBind(step, out var owner, out var method, out error) || owner == null || method == null)
            {
                return false;
            }

            try
            {
                InvokeHandler(owner, method);
                return true;
            }
            catch (TargetInvocationException exception)
            {
                // Reflection wraps the handler's own exception, so the inner message is reported
                // when there is one.
                error = exception.InnerException?.Message ?? exception.Message;
                return false;
            }
            catch (Exception exception)
            {
                // This also catches argument errors from Invoke when the handler's two parameters
                // do not accept a form and EventArgs.
                error = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// On failure at least one of owner and method is null, and error is empty on success.
        /// </summary>
        public static bool TryBind(ManualScreenshotOpenStep step, out Form owner, out MethodInfo method, out string error)
        {
            owner = null;
            method = null;
            error = "";
            // The main window may be hidden, and FindForm below also accepts hidden windows, so
            // the main window is shown first to give the handler a visible owner.
            if (string.Equals(step.FormType, "PrineZoMain", StringComparison.Ordinal))
            {
                EnsureShellVisible();
            }

            // A hidden window is accepted here, but a visible one is preferred when both exist.
            owner = FindForm(step.FormType, false);
            if (owner == null)
            {
                error = "Could not find an open " + step.FormType + " window to call " + step.Handler + ".";
                return false;
            }

            // The lookup uses the form's runtime type, so handlers declared on the form's own
            // class are found.
            method = FindHandler(owner.GetType(), step.Handler);
            if (method == null)
            {
                error = step.FormType + " does not have " + step.Handler + ".";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hidden instances of the type are ignored.
        /// </summary>
        public static bool IsFormVisible(string formTypeName)
        {
            return FindForm(formTypeName, true) != null;
        }

        /// <summary>
        /// Only the one visible instance that FindForm picks, the last in open order, is tested for
        /// being modal.
        /// </summary>
        public static bool IsModalFormVisible(string formTypeName)
        {
            var form = FindForm(formTypeName, true);
            return form != null && form.Modal;
        }

        /// <summary>
        /// True only when all three hold: the handler has not finished, and the window it shows is
        /// both visible and modal. For example, (false, true, true) gives true, while (true, true,
        /// true) or (false, true, false) give false.
        /// </summary>
        public static bool LeaveShowDialogRunning(bool handlerCompleted, bool showsFormVisible, bool showsFormModal)
        {
            return !handlerCompleted && showsFormVisible && showsFormModal;
        }

        public static void EnsureMainMenuVisible()
        {
            EnsureShellVisible();
        }

        /// <summary>
        /// Shows the main window again when it is hidden, closing child
        /// check-in first when that window is open.
        /// </summary>
        private static void EnsureShellVisible()
        {
            // A hidden main window is found too, and when there is none, or it is already visible,
            // there is nothing to do.
            var shell = FindForm("PrineZoMain", false);
            if (shell == null || shell.Visible)
            {
                return;
            }

            // Only a visible check-in window is closed, through its own close handler, with that
            // window as sender.
            var checkIn = FindForm("FormChildCheckIn", true);
            var close = checkIn == null ? null : FindHandler(checkIn.GetType(), "ButtonChildCheckInClose_Click");
            if (checkIn != null && close != null)
            {
                // A failure inside the close handler is ignored so the main window is still shown,
                // but other exceptions from Invoke propagate.
                try
                {
                    close.Invoke(checkIn, new object[] { checkIn, EventArgs.Empty });
                }
                catch (TargetInvocationException)
                {
                }
            }

            // Checked again because the close handler may have shown or disposed the main window.
            if (!shell.IsDisposed && !shell.Visible)
            {
                shell.Show();
            }
        }

        /// <summary>
        /// The last open window of that type, preferring a visible one.
        /// </summary>
        private static Form FindForm(string formTypeName, bool requireVisible)
        {
            // Both variables keep the last match in open order, so later windows of the type win.
            Form hidden = null;
            Form visible = null;
            foreach (var form in CopyOpenForms())
            {
                if (form == null || form.IsDisposed
                    || !string.Equals(form.GetType().Name, formTypeName, StringComparison.Ordinal))
                {
                    continue;
                }

                if (form.Visible)
                {
                    visible = form;
                }
                else
                {
                    hidden = form;
                }
            }

            // With requireVisible, a hidden instance is never returned, even when it is the only
            // one.
            if (requireVisible)
            {
                return visible;
            }

            return visible ?? hidden;
        }

        /// <summary>
        /// Throws on null arguments instead of returning false, unlike TryInvoke.
        /// </summary>
        public static void InvokeHandler(Form owner, MethodInfo method)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            if (method == null)
            {
                throw new ArgumentNullException(nameof(method));
            }

            FormManualScreenshotCapture.PinCaptureLanguage();
            // A ticked toggle replaces the call, while a missing or already ticked toggle falls
            // through to the handler.
            if (TurnMatchingToggleOn(owner, method.Name))
            {
                return;
            }

            // Handlers are called as if clicked, with the owner form as sender and EventArgs.Empty
            // as the event data.
            method.Invoke(owner, new object[] { owner, EventArgs.Empty });
        }

        /// <summary>
        /// When the handler's button has a toggle checkbox beside it, ticks
        /// that instead of calling the handler. True when it ticked one.
        /// </summary>
        public static bool TurnMatchingToggleOn(Form owner, string handler)
        {
            if (owner == null || owner.IsDisposed)
            {
                return false;
            }

            // For example, ButtonExport_Click maps to ToggleExport, and handlers with other
            // prefixes give null and no toggle.
            var toggleName = ToggleNameForHandler(handler);
            if (toggleName == null)
            {
                return false;
            }

            var control = FindControl(owner, toggleName);
            if (control == null)
            {
                // Controls that cannot be reached through the Controls tree are tried through a
                // field of that name on the form's class.
                var field = owner.GetType().GetField(toggleName, HandlerFlags);
                if (field?.GetValue(owner) is Control fieldControl && !fieldControl.IsDisposed)
                {
                    control = fieldControl;
                }
            }

            // Only an unticked CheckBox counts, so any other control type, or one already ticked,
            // leaves the handler to be called.
            if (!(control is CheckBox toggle) || toggle.IsDisposed || toggle.Checked)
            {
                return false;
            }

            // Setting Checked raises the checkbox's CheckedChanged event, as a user's tick would.
            toggle.Checked = true;
            return true;
        }

        public static string ToggleNameForHandler(string handler)
        {
            var buttonName = ButtonNameForHandler(handler);
            if (buttonName == null || !buttonName.StartsWith("Button", StringComparison.Ordinal))
            {
                return null;
            }

            // Only the Button prefix is swapped: ButtonSave_Click gives ToggleSave, while
            // btnSave_Click gives null.
            return "Toggle" + buttonName.Substring("Button".Length);
        }

        public static string ButtonNameForHandler(string handler)
        {
            // Only names ending in _Click count as click handlers here, with case taken into
            // account.
            if (string.IsNullOrWhiteSpace(handler) || !handler.EndsWith("_Click", StringComparison.Ordinal))
            {
                return null;
            }

            // For example, MenuItemOpen_Click gives MenuItemOpen.
            var name = handler.Substring(0, handler.Length - "_Click".Length);
            // Other prefixes give null, so neither a toggle nor an opener control is looked up for
            // such handlers.
            if (name.StartsWith("Button", StringComparison.Ordinal)
                || name.StartsWith("btn", StringComparison.Ordinal)
                || name.StartsWith("MenuItem", StringComparison.Ordinal)
                || name.StartsWith("PictureBox", StringComparison.Ordinal))
            {
                return name;
            }

            return null;
        }

        /// <summary>
        /// Shows the owner window, enables it, selects the tabs the opener
        /// sits on and enables the opener.
        /// </summary>
        public static bool PrepareOpener(Form owner, string handler, out string error)
        {
            error = "";
            if (owner == null || owner.IsDisposed)
            {
                error = "The window for " + handler + " is closed.";
                return false;
            }

            try
            {
                // Window changes must run on the thread that made the window, so the work is sent
                // there when called from another thread, and Invoke waits for it to finish.
                if (owner.InvokeRequired)
                {
                    owner.Invoke(new Action(() => PrepareOpenerOnThread(owner, handler)));
                }
                else
                {
                    PrepareOpenerOnThread(owner, handler);
                }
            }
            catch (Exception exception)
            {
                // Invoke can wrap the exception, so the inner exception is the one tested.
                var cause = exception is TargetInvocationException invocation && invocation.InnerException != null
                    ? invocation.InnerException
                    : exception;
                // An InvalidOperationException or a disposed window is reported as a closed
                // window, and anything else is rethrown.
                if (cause is InvalidOperationException || owner.IsDisposed)
                {
                    error = "The window for " + handler + " is closed.";
                    return false;
                }

                throw;
            }

            // The window can be disposed while it is being shown or enabled, so it is checked
            // again.
            if (owner.IsDisposed)
            {
                error = "The window for " + handler + " is closed.";
                return false;
            }

            return true;
        }

        private static void PrepareOpenerOnThread(Form owner, string handler)
        {
            if (owner.IsDisposed)
            {
                return;
            }

            // The application settings window is shown in front through the main window when one
            // is alive, and every other window is shown with a null owner.
            if (!owner.Visible)
            {
                if (owner is FormApplicationSettings && PrineZoMain.IsInstanceCreated && !PrineZoMain.Instance.IsDisposed)
                {
                    PrineZoMain.Instance.ShowInFront(owner);
                }
                else
                {
                    OwnedDialog.ShowOwnedInFront(null, owner);
                }
            }

            // A disabled modal window is left as it is, and a disabled non-modal one is enabled.
            if (!owner.Enabled && !owner.Modal)
            {
                owner.Enabled = true;
            }

            // Handlers without an accepted prefix stop here, after the window has been shown and
            // enabled.
            var buttonName = ButtonNameForHandler(handler);
            if (buttonName == null)
            {
                return;
            }

            var opener = FindControl(owner, buttonName);
            if (opener == null)
            {
                // Same field fallback as for toggles, for openers outside the Controls tree.
                var field = owner.GetType().GetField(buttonName, HandlerFlags);
                if (field?.GetValue(owner) is Control fieldControl && !fieldControl.IsDisposed)
                {
                    opener = fieldControl;
                }
            }

            if (opener == null)
            {
                return;
            }

            // Walks from the opener up to the window and selects every tab page on the way, so all
            // nested tabs end up showing the opener.
            for (var ancestor = opener.Parent; ancestor != null; ancestor = ancestor.Parent)
            {
                if (ancestor is TabPage page && page.Parent is TabControl tabs)
                {
                    tabs.SelectedTab = page;
                }
            }

            if (!opener.Enabled)
            {
                opener.Enabled = true;
            }
        }

        /// <summary>
        /// Searches depth-first, checking each control before its children, so the first control
        /// with the name in that order wins, and a disposed control hides its whole subtree.
        /// </summary>
        private static Control FindControl(Control parent, string controlName)
        {
            if (parent.IsDisposed)
            {
                return null;
            }

            if (string.Equals(parent.Name, controlName, StringComparison.Ordinal))
            {
                return parent;
            }

            foreach (Control child in parent.Controls)
            {
                var found = FindControl(child, controlName);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        private static MethodInfo FindHandler(Type type, string handler)
        {
            // The first method with the name and two parameters is returned, and parameter types
            // are not checked, so a mismatched pair fails only when it is invoked.
            foreach (var method in type.GetMethods(HandlerFlags))
            {
                if (string.Equals(method.Name, handler, StringComparison.Ordinal) && method.GetParameters().Length == 2)
                {
                    return method;
                }
            }

            return null;
        }

        /// <summary>
        /// Every window type the entry and its steps use, each once.
        /// </summary>
        public static IReadOnlyList<string> FormTypesNeeded(ManualScreenshotEntry entry)
        {
            // The order is the entry type, then its extra match types, then each step's owner and
            // shown window, with blanks and repeats dropped.
            var names = new List<string>();
            var seen = new HashSet<string>(StringComparer.Ordinal);
            AddNeeded(names, seen, entry.FormType);
            if (entry.AlsoMatchFormTypes != null)
            {
                foreach (var formType in entry.AlsoMatchFormTypes)
                {
                    AddNeeded(names, seen, formType);
                }
            }

            // HowToOpen must not be null, because the loop does not guard against it.
            foreach (var step in entry.HowToOpen)
            {
                AddNeeded(names, seen, step.FormType);
                AddNeeded(names, seen, step.ShowsForm);
            }

            return names;
        }

        private static void AddNeeded(List<string> names, HashSet<string> seen, string name)
        {
            // seen.Add returns false for a repeat, so each name keeps its first position.
            if (string.IsNullOrWhiteSpace(name) || !seen.Add(name))
            {
                return;
            }

            names.Add(name);
        }

        /// <summary>
        /// Visible window types that neither the picture nor its steps use,
        /// leaving the main window, the capture tool, prompts, error reports,
        /// language setup and updaters alone.
        /// </summary>
        public static IReadOnlyList<string> FormTypesToPutAway(
            string targetFormType,
            IReadOnlyList<ManualScreenshotOpenStep> steps,
            IEnumerable<string> alsoKeep,
            IReadOnlyList<(string, bool)> visible)
        {
            // Windows that are never put away, whatever the picture.
            var keep = new HashSet<string>(StringComparer.Ordinal)
            {
                "PrineZoMain",
                "FormManualScreenshotCapture",
                "FormPromptResponse",
                "FormSetupErrorReports",
                "FormSetupLanguage"
            };
            if (!string.IsNullOrWhiteSpace(targetFormType))
            {
                keep.Add(targetFormType);
            }

            if (alsoKeep != null)
            {
                foreach (var name in alsoKeep)
                {
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        keep.Add(name);
                    }
                }
            }

            // Every owner and shown window of the steps is kept, including steps that may not run.
            foreach (var step in steps)
            {
                if (!string.IsNullOrWhiteSpace(step.FormType))
                {
                    keep.Add(step.FormType);
                }

                if (!string.IsNullOrWhiteSpace(step.ShowsForm))
                {
                    keep.Add(step.ShowsForm);
                }
            }

            var putAway = new List<string>();
            var seen = new HashSet<string>(StringComparer.Ordinal);
            foreach (var form in visible)
            {
                var name = form.Item1;
                // seen.Add runs only after the keep test passes, so each name is listed once, in
                // the order it appears in the visible list. Names containing UpdateForm or
                // AutoUpdater anywhere are left alone. For example, visible Main, FormAbout and
                // FormAbout with target FormSettings give just FormAbout.
                if (!string.IsNullOrWhiteSpace(name)
                    && !keep.Contains(name)
                    && seen.Add(name)
                    && !name.Contains("UpdateForm", StringComparison.Ordinal)
                    && !name.Contains("AutoUpdater", StringComparison.Ordinal))
                {
                    putAway.Add(name);
                }
            }

            return putAway;
        }

        /// <summary>
        /// Closes dialogs and hides windows the picture does not use, a few
        /// passes over, since closing one can bring up another.
        /// </summary>
        public static void PutAwayFormsOutside(ManualScreenshotEntry entry)
        {
            // At most four passes, and each pass can end the loop early when nothing is left or
            // nothing could be put away.
            for (var pass = 0; pass < 4; pass++)
            {
                // Visibility is read again on every pass because closing a dialog can show other
                // windows.
                var visible = new List<(string, bool)>();
                var visibleForms = new List<Form>();
                foreach (var form in CopyOpenForms())
                {
                    if (form != null && !form.IsDisposed && form.Visible)
                    {
                        visible.Add((form.GetType().Name, form.Modal));
                        visibleForms.Add(form);
                    }
                }

                var names = FormTypesToPutAway(entry.FormType, entry.HowToOpen, entry.AlsoMatchFormTypes, visible);
                if (names.Count == 0)
                {
                    return;
                }

                var toPutAway = new HashSet<string>(names, StringComparer.Ordinal);
                var putAway = false;
                foreach (var form in visibleForms)
                {
                    if (form.IsDisposed || !form.Visible || !toPutAway.Contains(form.GetType().Name))
                    {
                        continue;
                    }

                    try
                    {
                        // Modal dialogs are closed with a Cancel result, and other windows are
                        // only hidden, so they stay open.
                        if (form.Modal)
                        {
                            form.DialogResult = DialogResult.Cancel;
                            form.Close();
                        }
                        else
                        {
                            form.Hide();
                        }

                        // This counts only when no exception was raised, and a window that throws
                        // InvalidOperationException is passed over.
                        putAway = true;
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }

                // A pass that changed nothing would produce the same list again, so it ends the
                // loop.
                if (!putAway)
                {
                    return;
                }
            }
        }

        public static bool HasFormToPutAway(ManualScreenshotEntry entry)
        {
            // Builds the same visible list as PutAwayFormsOutside, so both agree on whether
            // anything would be put away.
            var visible = new List<(string, bool)>();
            foreach (var form in CopyOpenForms())
            {
                if (form != null && !form.IsDisposed && form.Visible)
                {
                    visible.Add((form.GetType().Name, form.Modal));
                }
            }

            return FormTypesToPutAway(entry.FormType, entry.HowToOpen, entry.AlsoMatchFormTypes, visible).Count > 0;
        }

        public static void RevealHiddenOwners(ManualScreenshotEntry entry)
        {
            // Only owners that an earlier step opens are considered.
            var owners = HiddenOwnerTypesToShow(entry.HowToOpen);
            if (owners.Count == 0)
            {
                return;
            }

            var ownerNames = new HashSet<string>(owners, StringComparer.Ordinal);
            foreach (var form in CopyOpenForms())
            {
                // Every hidden instance of a listed type is shown, not just one, and modal windows
                // are passed over.
                if (form == null || form.IsDisposed || form.Visible || form.Modal
                    || !ownerNames.Contains(form.GetType().Name))
                {
                    continue;
                }

                // A window that throws InvalidOperationException when shown is passed over.
                try
                {
                    form.Show();
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        private static Form[] CopyOpenForms()
        {
            // Application.OpenForms changes as windows open and close, so callers loop over this
            // copy instead.
            var forms = new Form[Application.OpenForms.Count];
            for (var index = 0; index < forms.Length; index++)
            {
                // Guards against the collection shrinking while it is being copied, and the null
                // slots this leaves are skipped by callers.
                if (index < Application.OpenForms.Count)
                {
                    forms[index] = Application.OpenForms[index];
                }
            }

            return forms;
        }
    }
}
