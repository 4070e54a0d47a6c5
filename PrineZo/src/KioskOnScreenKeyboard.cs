/*
 * Decides when the app's own keyboard form, FormVirtualKeyboard, should appear over a text field,
 * and keeps the window behind it clear of the keyboard. InstallFocusFilter adds a message filter
 * for taps and focus messages and an Application.Idle handler that polls native focus. Both feed
 * ShowForTextFocus and HideIfFocusLeft, which decide using NeedsTyping and the saved settings.
 * Showing closes the Windows touch keyboard window, places the keyboard at the bottom of the
 * target form and watches that form for closing or hiding. It then shifts the form up or scrolls a
 * parent so the focused field stays visible. The static fields record the original bounds and
 * scroll settings, and HideAppKeyboard puts them back.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using PrineZo.Properties;
using PrineZo.UI;

namespace PrineZo;

public static class KioskOnScreenKeyboard
{
    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern nint FindWindow(string? lpClassName, string? lpWindowName);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool PostMessage(nint hWnd, uint msg, nint wParam, nint lParam);

    private const int WmSetFocus = 0x0007;
    private const int WmLButtonDown = 0x0201;
    private const int WmRButtonDown = 0x0204;
    private const int WmPointerDown = 0x0246;
    /// <summary>
    /// GetSystemMetrics index for the number of touch points; a positive result means touch input
    /// is present.
    /// </summary>
    private const int SmMaximumTouches = 95;
    /// <summary>
    /// Posted with ScClose to ask a window to close as if its close box had been pressed.
    /// </summary>
    private const uint WmSysCommand = 0x0112;
    private const int ScClose = 0xF060;

    [DllImport("user32.dll")]
    private static extern int GetSystemMetrics(int nIndex);

    [DllImport("user32.dll")]
    private static extern nint GetFocus();

    /// <summary>
    /// Native focus handle seen on the previous idle pass, so focus is processed only when it
    /// changes.
    /// </summary>
    private static nint _lastFocus;

    private static bool _appKeyboardShown;
    private static bool _windowsKeyboardShown;
    private static bool _launchedOsk;
    private static bool _filterInstalled;
    /// <summary>
    /// The one form whose FormClosed and VisibleChanged events are currently hooked, or null.
    /// </summary>
    private static Form? _anchor;
    /// <summary>
    /// Original bounds of forms moved up to clear the keyboard. Only the first value per form is
    /// kept, so repeated shifts still restore the starting position.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<Form, System.Drawing.Rectangle> _restoredBounds = new();
    /// <summary>
    /// Panels whose scroll settings ScrollParent changed; RestoreAnchors puts them back and then
    /// empties the list.
    /// </summary>
    private static readonly System.Collections.Generic.List<ScrollRestore> _scrollRestore = new();

    /// <summary>
    /// Snapshot of a panel's AutoScroll and AutoScrollMinSize taken before ScrollParent first
    /// changes them.
    /// </summary>
    private sealed class ScrollRestore(ScrollableControl panel, bool auto, System.Drawing.Size minimum)
    {
        public ScrollableControl Panel { get; } = panel;
        public bool Auto { get; } = auto;
        public System.Drawing.Size Minimum { get; } = minimum;
    }

    /// <summary>
    /// Only observes messages: every path returns false, so each message still reaches its control.
    /// </summary>
    private sealed class TextFieldKeyboardFilter : IMessageFilter
    {
        public bool PreFilterMessage(ref Message m)
        {
            // The filter runs before the control handles the press, so the keyboard is offered
            // even though focus has not moved yet.
            if (m.Msg == WmLButtonDown || m.Msg == WmRButtonDown || m.Msg == WmPointerDown)
            {
                KioskOnScreenKeyboard.ShowForPointer(m.HWnd);
                return false;
            }

            // Focus moves from Tab or code are caught when the message loop goes idle, and these
            // can either show or hide the keyboard.
            if (m.Msg == WmSetFocus)
            {
                KioskOnScreenKeyboard.FollowFocus(m.HWnd);
            }

            return false;
        }
    }

    public static bool AppKeyboardShown => _appKeyboardShown;

    /// <summary>
    /// A settings read failure is logged and treated as kiosk mode off.
    /// </summary>
    public static bool SavedKioskMode()
    {
        try
        {
            return Settings.Default.KioskMode;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Kiosk mode could not be read.", exception);
            return false;
        }
    }

    /// <summary>
    /// Returns false off Windows, or when the system call fails.
    /// </summary>
    public static bool TouchHardwarePresent()
    {
        if (!OperatingSystem.IsWindows())
        {
            return false;
        }

        try
        {
            return GetSystemMetrics(SmMaximumTouches) > 0;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Touch hardware could not be detected.", exception);
            return false;
        }
    }

    public static bool OnScreenInputNeeded(bool kioskMode, bool touchHardware)
    {
        return kioskMode || touchHardware;
    }

    /// <summary>
    /// Walks up from the control through its parents. The first control of a known editable type
    /// decides the result; a disposed control at any step, or no match at all, gives false.
    /// RichTextBox and MaskedTextBox derive from TextBoxBase, so they are tested before it to be
    /// reported as their own kind. A ComboBox counts as typeable only when its style is not
    /// DropDownList.
    /// </summary>
    public static bool NeedsTyping(Control? control)
    {
        for (Control? current = control; current != null; current = current.Parent)
        {
            if (current.IsDisposed)
            {
                return false;
            }

            if (current is NumericUpDown number)
            {
                return OnScreenKeyboardPolicy.AcceptsTyping(
                    "numeric",
                    false,
                    number.ReadOnly,
                    number.Enabled,
                    number.Visible);
            }

            if (current is ComboBox combo)
            {
                return OnScreenKeyboardPolicy.AcceptsTyping(
                    "combo",
                    combo.DropDownStyle != ComboBoxStyle.DropDownList,
                    false,
                    combo.Enabled,
                    combo.Visible);
            }

            if (current is RichTextBox rich)
            {
                return OnScreenKeyboardPolicy.AcceptsTyping(
                    "rich",
                    false,
                    rich.ReadOnly,
                    rich.Enabled,
                    rich.Visible);
            }

            if (current is MaskedTextBox masked)
            {
                return OnScreenKeyboardPolicy.AcceptsTyping(
                    "masked",
                    false,
                    masked.ReadOnly,
                    masked.Enabled,
                    masked.Visible);
            }

            if (current is TextBoxBase text)
            {
                return OnScreenKeyboardPolicy.AcceptsTyping(
                    "text",
                    false,
                    text.ReadOnly,
                    text.Enabled,
                    text.Visible);
            }
        }

        return false;
    }

    /// <summary>
    /// Combines the saved kiosk flag with the saved auto-show choice through the policy class;
    /// either read failing falls back to false or an empty string.
    /// </summary>
    public static bool AutoShowNow()
    {
        return OnScreenKeyboardPolicy.AutoShow(SavedKioskMode(), SavedAutoShow());
    }

    public static string SavedAutoShow()
    {
        try
        {
            // A null setting is read as an empty string.
            return Settings.Default.AutoOnScreenKeyboard ?? string.Empty;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The on-screen keyboard choice could not be read.", exception);
            return string.Empty;
        }
    }

    public static bool ShouldLaunch(
        bool onScreenInputNeeded,
        bool textFieldNeedsTyping,
        bool textFieldFocused)
    {
        return onScreenInputNeeded && textFieldNeedsTyping && textFieldFocused;
    }

    public static bool ShouldLaunchAtStartup(bool kioskMode)
    {
        return false;
    }

    public static bool ShouldLaunchOnScreenOpen(bool screenHasTextEntry)
    {
        return false;
    }

    public static bool ShouldEnableAutoInvoke(bool kioskMode)
    {
        return false;
    }

    /// <summary>
    /// For example, focus off a field while the keyboard is shown gives true; focus on a field, or
    /// no keyboard shown, gives false.
    /// </summary>
    public static bool ShouldHide(bool textFieldFocused, bool appKeyboardShown)
    {
        return !textFieldFocused && appKeyboardShown;
    }

    public static bool ShouldAutoFocusText(bool formVisible)
    {
        return formVisible;
    }

    /// <summary>
    /// Repeat calls do nothing once the filter has been added.
    /// </summary>
    public static void PrepareForStartup()
    {
        InstallFocusFilter();
    }

    /// <summary>
    /// Returns quietly if no form can be found, the form is disposed, or the form is the keyboard
    /// itself, so tapping keys does not retarget it. The auto-show setting stands in for the
    /// on-screen input flag in ShouldLaunch.
    /// </summary>
    public static void ShowForTextFocus(Control? control, bool textFieldFocused)
    {
        Form? target;
        try
        {
            target = control?.FindForm();
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The focused form could not be read.", exception);
            return;
        }

        if (target == null || target.IsDisposed || target is FormVirtualKeyboard)
        {
            return;
        }

        if (!ShouldLaunch(AutoShowNow(), NeedsTyping(control), textFieldFocused))
        {
            return;
        }

        ShowLorleVelKeyboard(target, control);
    }

    /// <summary>
    /// Shows the keyboard for the form's active control without checking the auto-show setting or
    /// whether the control takes typing.
    /// </summary>
    public static void ShowAppKeyboard(Form? target)
    {
        if (target == null || target.IsDisposed || target is FormVirtualKeyboard)
        {
            return;
        }

        ShowLorleVelKeyboard(target, target.ActiveControl);
    }

    /// <summary>
    /// Re-applies settings after they change. The keyboard counts as shown if either the flag is
    /// set or its form is visible. A Windows keyboard is dismissed first. If the keyboard was shown
    /// and a normal form is active, it is shown again there, which reapplies size and placement.
    /// Otherwise an existing keyboard only gets its saved size.
    /// </summary>
    public static void ApplySavedChoice()
    {
        var shown = _appKeyboardShown;
        try
        {
            shown = shown || (FormVirtualKeyboard.IsCreated && FormVirtualKeyboard.Instance.Visible);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The on-screen keyboard could not be read.", exception);
        }

        Form? active = null;
        try
        {
            active = Form.ActiveForm;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The active form could not be read.", exception);
        }

        DismissWindowsKeyboard();
        if (shown && active != null && active is not FormVirtualKeyboard)
        {
            ShowLorleVelKeyboard(active, active.ActiveControl);
            return;
        }

        if (FormVirtualKeyboard.IsCreated)
        {
            FormVirtualKeyboard.Instance.ApplySavedSize();
        }
    }

    public static void NoteShown()
    {
        _appKeyboardShown = true;
    }

    public static void NoteHidden()
    {
        _appKeyboardShown = false;
    }

    /// <summary>
    /// The flag is cleared before hiding, so a hide handler that checks it sees false. Anchors are
    /// restored even when nothing was shown. Sign-in forms are put back only if the keyboard had
    /// been marked shown.
    /// </summary>
    public static void HideAppKeyboard()
    {
        var wasShown = _appKeyboardShown;
        _appKeyboardShown = false;
        try
        {
            if (FormVirtualKeyboard.IsCreated && FormVirtualKeyboard.Instance.Visible)
            {
                FormVirtualKeyboard.Instance.Hide();
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The on-screen keyboard could not be closed.", exception);
        }

        RestoreAnchors();
        if (!wasShown)
        {
            return;
        }

        try
        {
            foreach (Form open in Application.OpenForms)
            {
                if (open is Forms.FormLogin)
                {
                    LoginKeyboardClearance.Restore(open);
                }
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The sign-in window could not be put back.", exception);
        }
    }

    public static void HideForMainMenu()
    {
        HideAppKeyboard();
        DismissWindowsKeyboard();
    }

    /// <summary>
    /// Does nothing while a manual screenshot session is open, when focus is on the keyboard
    /// itself, or when focus is on a field that takes typing. Hiding also requires one of the two
    /// keyboards to be marked shown.
    /// </summary>
    public static void HideIfFocusLeft(Control? control)
    {
        if (control == null || control.IsDisposed)
        {
            return;
        }

        if (FormManualScreenshotCapture.IsSessionOpen)
        {
            return;
        }

        Form? target;
        try
        {
            target = control.FindForm();
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The focused form could not be read.", exception);
            return;
        }

        if (target is FormVirtualKeyboard || NeedsTyping(control))
        {
            return;
        }

        if (!ShouldHide(false, _appKeyboardShown || _windowsKeyboardShown))
        {
            return;
        }

        HideAppKeyboard();
        DismissWindowsKeyboard();
        LoginKeyboardClearance.Restore(target);
    }

    /// <summary>
    /// Hides both keyboards only when, under the current settings, the keyboard would no longer
    /// show by itself.
    /// </summary>
    public static void LeaveKioskMode()
    {
        if (!AutoShowNow())
        {
            HideAppKeyboard();
            DismissWindowsKeyboard();
        }
    }

    /// <summary>
    /// A blank setting or a read failure both give "Medium".
    /// </summary>
    public static string SavedKeyboardSize()
    {
        try
        {
            var size = Settings.Default.VirtualKeyboardSize;
            return string.IsNullOrWhiteSpace(size) ? "Medium" : size;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The keyboard size could not be read.", exception);
            return "Medium";
        }
    }

    /// <summary>
    /// The installed flag is set only after both hooks are added, so a failed attempt can be
    /// retried on the next call.
    /// </summary>
    private static void InstallFocusFilter()
    {
        if (_filterInstalled || !OperatingSystem.IsWindows())
        {
            return;
        }

        try
        {
            Application.AddMessageFilter(new TextFieldKeyboardFilter());
            Application.Idle += FollowFocusWhenIdle;
            _filterInstalled = true;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The on-screen keyboard could not watch text fields.", exception);
        }
    }

    private static void ShowForPointer(nint hwnd)
    {
        Control? control;
        try
        {
            // Maps the native handle of the pressed window to the WinForms control that owns it;
            // null means the window is not one of this app's controls.
            control = Control.FromChildHandle(hwnd);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The tapped control could not be read.", exception);
            return;
        }

        if (control == null || !NeedsTyping(control))
        {
            return;
        }

        try
        {
            ShowForTextFocus(control, true);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The on-screen keyboard could not follow the text field.", exception);
        }
    }

    /// <summary>
    /// GetFocus reports focus for this thread's windows. A zero handle is recorded, so a later
    /// return to the same control counts as a change, but it is not followed.
    /// </summary>
    private static void FollowFocusWhenIdle(object? sender, EventArgs e)
    {
        var focus = GetFocus();
        if (focus == _lastFocus)
        {
            return;
        }

        _lastFocus = focus;
        if (focus != nint.Zero)
        {
            FollowFocus(focus);
        }
    }

    /// <summary>
    /// ShowForTextFocus acts only on controls that take typing, and HideIfFocusLeft returns early
    /// for those. For any one control, at most one of the two has an effect.
    /// </summary>
    private static void FollowFocus(nint hwnd)
    {
        Control? control;
        try
        {
            control = Control.FromChildHandle(hwnd);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The focused control could not be read.", exception);
            return;
        }

        if (control == null)
        {
            return;
        }

        try
        {
            ShowForTextFocus(control, true);
            HideIfFocusLeft(control);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The on-screen keyboard could not follow the text field.", exception);
        }
    }

    private static void ShowLorleVelKeyboard(Form target)
    {
        ShowLorleVelKeyboard(target, target.ActiveControl);
    }

    /// <summary>
    /// Steps run in order: close the Windows touch keyboard, aim the keyboard at the form and
    /// field, size it, and place it. Manual start position makes Show keep the location set by
    /// PlaceAtBottom. TopMost and BringToFront come after Show so the keyboard ends above the
    /// target. The field is revealed last, once keyboard.Top is final. Any failure is logged, and
    /// _appKeyboardShown stays unset if it happens before that assignment.
    /// </summary>
    private static void ShowLorleVelKeyboard(Form target, Control? focused)
    {
        CloseWindowsKeyboardWindow();
        _windowsKeyboardShown = false;
        try
        {
            var keyboard = FormVirtualKeyboard.Instance;
            keyboard.SetIncomingForm(target);
            keyboard.ApplyTargetField(focused ?? target.ActiveControl);
            keyboard.ApplySavedSize();
            keyboard.StartPosition = FormStartPosition.Manual;
            keyboard.PlaceAtBottom(target);
            WatchAnchor(target);
            if (!keyboard.Visible)
            {
                keyboard.Show();
            }

            keyboard.TopMost = true;
            keyboard.BringToFront();
            _appKeyboardShown = true;
            try
            {
                LoginKeyboardClearance.PlaceAboveKeyboard(target, keyboard.Height);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("The sign-in window could not move above the keyboard.", exception);
            }

            RevealFocusedField(target, keyboard);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The on-screen keyboard could not be opened.", exception);
        }
    }

    private static void ShowWindowsKeyboard(Form target)
    {
        ShowLorleVelKeyboard(target, target.ActiveControl);
    }

    private static void WriteWindowsScale(int percent)
    {
        try
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }

            // Keeps the value between 20 and 200; for example, 250 is written as 200 and 5 as 20.
            // CreateSubKey opens the key, or creates it if missing.
            var value = Math.Clamp(percent, 20, 200);
            using var key = Registry.CurrentUser.CreateSubKey(
                @"Software\Microsoft\TabletTip\1.7");
            key?.SetValue("UserKeyboardScalingFactor", value, RegistryValueKind.DWord);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The Windows touch keyboard size could not be saved.", exception);
        }
    }

    private static void LaunchWindowsKeyboard()
    {
        _launchedOsk = false;
    }

    /// <summary>
    /// Reads and clears the flag first. When neither Windows keyboard is marked, it returns without
    /// touching any window.
    /// </summary>
    private static void DismissWindowsKeyboard()
    {
        var shown = _windowsKeyboardShown || _launchedOsk;
        _windowsKeyboardShown = false;
        if (!shown)
        {
            return;
        }

        CloseWindowsKeyboardWindow();
        try
        {
            foreach (Form open in Application.OpenForms)
            {
                if (open is Forms.FormLogin)
                {
                    LoginKeyboardClearance.Restore(open);
                }
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The sign-in window could not be put back.", exception);
        }
    }

    private static void CloseWindowsKeyboardWindow()
    {
        try
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }

            // Looks up the touch keyboard's top-level window by class name. PostMessage queues the
            // close request and does not wait for the window to go.
            var tip = FindWindow("IPTip_Main_Window", null);
            if (tip != IntPtr.Zero)
            {
                PostMessage(tip, WmSysCommand, ScClose, IntPtr.Zero);
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The Windows touch keyboard could not be closed.", exception);
        }

        if (!_launchedOsk)
        {
            return;
        }

        _launchedOsk = false;
        try
        {
            // Kills every process with that name. Each one is disposed, and one failure is logged
            // without stopping the rest.
            foreach (var process in Process.GetProcessesByName("osk"))
            {
                using (process)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception exception)
                    {
                        SimpleFileLogger.LogError("The Windows on-screen keyboard could not be closed.", exception);
                    }
                }
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The Windows on-screen keyboard could not be listed.", exception);
        }
    }

    /// <summary>
    /// Re-hooking the same form is skipped, so its handlers are never added twice. Switching forms
    /// first unhooks the previous one, so only one form is watched at a time.
    /// </summary>
    private static void WatchAnchor(Form target)
    {
        if (_anchor == target)
        {
            return;
        }

        UnwatchAnchor();
        _anchor = target;
        target.FormClosed += AnchorClosed;
        target.VisibleChanged += AnchorHidden;
    }

    private static void UnwatchAnchor()
    {
        if (_anchor == null)
        {
            return;
        }

        _anchor.FormClosed -= AnchorClosed;
        _anchor.VisibleChanged -= AnchorHidden;
        _anchor = null;
    }

    /// <summary>
    /// Unhooks first so the closed form is no longer referenced, then hides the keyboard.
    /// </summary>
    private static void AnchorClosed(object? sender, FormClosedEventArgs e)
    {
        UnwatchAnchor();
        HideAppKeyboard();
    }

    private static void AnchorHidden(object? sender, EventArgs e)
    {
        // VisibleChanged fires both when a form shows and when it hides; only hiding closes the
        // keyboard.
        if (sender is Form form && !form.Visible)
        {
            HideAppKeyboard();
        }
    }

    /// <summary>
    /// Works in two stages. The form moves up by the policy's shift, then the nearest scrollable
    /// parent scrolls by whatever overlap the policy still reports. Both measurements use screen
    /// coordinates and keep a 16-pixel gap above the keyboard.
    /// </summary>
    private static void RevealFocusedField(Form form, Form keyboard)
    {
        // The sign-in form moves itself above the keyboard instead.
        if (form is Forms.FormLogin || form.IsDisposed || keyboard.IsDisposed)
        {
            return;
        }

        var focused = DeepestFocus(form);
        if (focused == null || focused.IsDisposed)
        {
            return;
        }

        System.Drawing.Rectangle working;
        System.Drawing.Rectangle fieldScreen;
        try
        {
            working = Screen.FromControl(form).WorkingArea;
            fieldScreen = focused.RectangleToScreen(focused.ClientRectangle);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The focused box could not be measured.", exception);
            return;
        }

        var clearance = 16;
        var shift = OnScreenKeyboardPolicy.FormShiftUp(
            working,
            form.Bounds,
            fieldScreen,
            keyboard.Top,
            clearance);
        if (shift > 0)
        {
            // Records bounds only on the first shift, so the form later returns to where it
            // started, not to an earlier shifted spot.
            if (!_restoredBounds.ContainsKey(form))
            {
                _restoredBounds[form] = form.Bounds;
            }

            form.Location = new System.Drawing.Point(form.Left, form.Top - shift);
            // Moves the measured field by the same shift, so the scroll step sees the field where
            // it now is and does not count the shift twice.
            fieldScreen.Offset(0, -shift);
        }

        var scroll = OnScreenKeyboardPolicy.ScrollDelta(fieldScreen.Bottom, keyboard.Top, clearance);
        if (scroll > 0)
        {
            ScrollParent(focused, scroll);
        }
    }

    /// <summary>
    /// A form is restored only if it is still alive and its bounds differ. The list is cleared even
    /// if restoring throws. Each panel gets its minimum size, then its AutoScroll flag, and is
    /// scrolled back to the top.
    /// </summary>
    private static void RestoreAnchors()
    {
        try
        {
            foreach (var entry in _restoredBounds.ToList())
            {
                if (!entry.Key.IsDisposed && entry.Key.Bounds != entry.Value)
                {
                    entry.Key.Bounds = entry.Value;
                }
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The window could not be put back.", exception);
        }

        _restoredBounds.Clear();
        foreach (var restore in _scrollRestore)
        {
            if (!restore.Panel.IsDisposed)
            {
                restore.Panel.AutoScrollMinSize = restore.Minimum;
                restore.Panel.AutoScroll = restore.Auto;
                restore.Panel.AutoScrollPosition = System.Drawing.Point.Empty;
            }
        }

        _scrollRestore.Clear();
    }

    /// <summary>
    /// Uses only the nearest ScrollableControl ancestor; a Form is one, so the form itself is used
    /// when no panel lies between. For example, with ClientSize height 300, 120 pixels, a minimum
    /// height of 0, and AutoScrollPosition.Y at -50 (WinForms reports scrolled positions as
    /// negative), the minimum height becomes 420 and the position is set to 170.
    /// </summary>
    private static void ScrollParent(Control focused, int pixels)
    {
        for (Control? parent = focused.Parent; parent != null; parent = parent.Parent)
        {
            if (parent is ScrollableControl panel)
            {
                if (_scrollRestore.Any(item => ReferenceEquals(item.Panel, panel)) == false)
                {
                    _scrollRestore.Add(new ScrollRestore(panel, panel.AutoScroll, panel.AutoScrollMinSize));
                }

                panel.AutoScroll = true;
                var needHeight = Math.Max(
                    panel.AutoScrollMinSize.Height,
                    panel.ClientSize.Height + pixels);
                panel.AutoScrollMinSize = new System.Drawing.Size(0, needHeight);
                var scrolled = panel.AutoScrollPosition.Y < 0 ? -panel.AutoScrollPosition.Y : 0;
                panel.AutoScrollPosition = new System.Drawing.Point(0, scrolled + pixels);
                return;
            }
        }
    }

    /// <summary>
    /// Follows ActiveControl down through nested container controls to the innermost focused
    /// control. It stops when a container has no active control or points at itself.
    /// </summary>
    private static Control? DeepestFocus(Form form)
    {
        Control? current = form.ActiveControl;
        while (current is ContainerControl container && container.ActiveControl != null
            && container.ActiveControl != current)
        {
            current = container.ActiveControl;
        }

        return current;
    }
}
