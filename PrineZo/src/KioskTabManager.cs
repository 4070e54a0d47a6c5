using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

/*
 * KioskTabManager Class
 * 
 * PURPOSE:
 * Provides keyboard navigation for Windows Forms applications designed for kiosk or touchscreen environments.
 * 
 * CORE FEATURES:
 * - Tab Navigation: Both Tab and Shift+Tab key support with field switching
 * - Input Focus Management: Highlights all text when a TextBox or editable ComboBox receives focus
 * - Field Registration: Controls are registered with AddControls, or all TextBox, ComboBox, DateTimePicker,
 *   CheckBox and NumericUpDown controls are registered with AddAllInputFields
 * - Focus State Preservation: Navigation resumes from the currently focused registered field
 * - Validation Hook: ValidateCurrent can cancel navigation away from the current field
 * - Move Hook: BeforeMoveToControl is raised before focus moves to the target field
 * 
 * TAB/SHIFT+TAB BEHAVIOR:
 * - Tab: Moves to next registered input field; wraps from last to first
 * - Shift+Tab: Moves to previous registered field; wraps from first to last
 * - Continue Button: Clicking or focusing the button moves to the next registered field
 */
public class KioskTabManager : IDisposable
{
    private readonly Form _form;
    private readonly List<Control> _tabOrder = new List<Control>();
    private readonly Button _continueButton;

    /// <summary>
    /// Raised before navigation leaves the current field; returning false cancels the move.
    /// </summary>
    public event Func<Control, bool> ValidateCurrent;

    /// <summary>
    /// Raised before focus moves to the target field.
    /// </summary>
    public event Action<Control> BeforeMoveToControl;

    /// <summary>
    /// Initializes a new instance of the KioskTabManager for enhanced keyboard navigation in kiosk or touchscreen applications.
    /// </summary>
    /// <param name="form">The Windows Form to manage keyboard navigation for.</param>
    /// <param name="continueButton">Optional continue button that integrates with the tab navigation system.</param>
    /// <exception cref="ArgumentNullException">Thrown when form parameter is null.</exception>
    public KioskTabManager(Form form, Button continueButton = null)
    {
        _form = form ?? throw new ArgumentNullException(nameof(form));
        _continueButton = continueButton;

        // Set up event handlers
        _form.KeyPreview = true;
        _form.KeyDown += Form_KeyDown;
        _form.Shown += Form_Shown;

        if (_continueButton != null)
        {
            _continueButton.Click += ContinueButton_Click;
            // Intercept focus on the button and redirect to the next field
            _continueButton.GotFocus += (s, e) => MoveToNextInternal();
        }
    }
    /// <summary>
    /// Event handler for continue button click to navigate to next field
    /// </summary>
    private void ContinueButton_Click(object sender, EventArgs e)
    {
        MoveToNextInternal();
    }

    /// <summary>
    /// Marks Tab as an input key so KeyDown is raised instead of dialog navigation
    /// </summary>
    private void Control_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
        if (e.KeyCode == Keys.Tab)
            e.IsInputKey = true;
    }

    /// <summary>
    /// Registers specific controls for tab navigation in kiosk applications
    /// </summary>
    /// <param name="controls">Array of input controls to include in tab navigation</param>
    public void AddControls(params Control[] controls)
    {
        // Nulls and already registered controls are skipped, so repeated calls never add a
        // duplicate or a second Enter handler.
        foreach (var control in controls.Where(c => c != null && !_tabOrder.Contains(c)))
        {
            _tabOrder.Add(control);
            // Turning off TabStop keeps the platform's own tab order from competing with this
            // list, which is now the only source of order.
            control.TabStop = false; // Prevent standard tab handling
            control.Enter += Control_Enter;
            control.PreviewKeyDown += Control_PreviewKeyDown;
        }
    }

    /// <summary>
    /// Automatically registers all TextBox, ComboBox, DateTimePicker, NumericUpDown, and CheckBox controls
    /// using GetAllControls for this form, regardless of nesting level. Controls are ordered by
    /// TabIndex, then top-to-bottom, then left-to-right position.
    /// </summary>
    public void AddAllInputFields()
    {
        // Get all input controls properly using GetAllControls, it's a recursive method - regardless of the nesting level.
        var allInputControls = _form.Controls.GetAllControls()
           .Where(c => c is TextBox || c is ComboBox || c is DateTimePicker || c is CheckBox || c is NumericUpDown)
           .OrderBy(c => c.TabIndex)
           .ThenBy(c => c.Top)
           .ThenBy(c => c.Left)
           .ToArray();

        // The sort is only by TabIndex then position; calling AddControls first keeps those
        // controls ahead of the sorted ones.
        AddControls(allInputControls);
    }
    /// <summary>
    /// Handles form shown event to set initial focus to first input field in kiosk mode
    /// </summary>
    private void Form_Shown(object sender, EventArgs e)
    {
        if (_tabOrder.Count > 0)
        {
            // Initial focus waits for Shown because controls cannot take focus before the form is
            // visible.
            SafeFocus(_tabOrder[0]);
        }
    }

    /// <summary>
    /// Intercepts Tab and Shift+Tab key events for kiosk navigation
    /// </summary>
    private void Form_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Tab && !e.Shift)
        {
            // Both flags are set so the Tab press neither reaches the focused control nor triggers
            // default dialog navigation.
            e.Handled = true;
            e.SuppressKeyPress = true;
            MoveToNextInternal();
        }
        else if (e.KeyCode == Keys.Tab && e.Shift)
        {
            e.Handled = true;
            e.SuppressKeyPress = true;
            MoveToPreviousInternal();
        }
    }
    /// <summary>
    /// Handles control enter event to highlight all text when field receives focus
    /// </summary>
    private void Control_Enter(object sender, EventArgs e)
    {
        // Highlight all text in TextBox controls
        if (sender is TextBox textBox)
        {
            // Enter also fires for mouse or touch focus, so text is selected however the field is
            // reached, not only through SafeFocus.
            textBox.SelectAll();
        }
        // Highlight all text in ComboBox controls (editable ComboBoxes only)
        else if (sender is ComboBox comboBox && comboBox.DropDownStyle != ComboBoxStyle.DropDownList)
        {
            // A DropDownList has no editable text to select, so it is excluded.
            comboBox.SelectAll();
        }
    }

    /// <summary>
    /// Moves focus to next input field, wrapping from last to first
    /// </summary>
    public void MoveToNext()
    {
        MoveToNextInternal();
    }

    /// <summary>
    /// Moves focus to previous input field, wrapping from first to last
    /// </summary>
    public void MoveToPrevious()
    {
        MoveToPreviousInternal();
    }

    /// <summary>
    /// Internal method to move to next input field with wrapping
    /// </summary>
    private void MoveToNextInternal()
    {
        if (_tabOrder.Count == 0) return;

        var currentField = GetCurrentInputField();
        // GetCurrentInputField returns null when no registered field has focus, so navigation
        // then starts at the first field.
        var currentIndex = currentField != null ? _tabOrder.IndexOf(currentField) : -1;
        // Worked numbers: with 4 fields and no current field, currentIndex -1 gives (−1+1+4)%4 =
        // 0, the first field; from index 3 it gives (3+1+4)%4 = 0, wrapping to the start.
        var nextIndex = (currentIndex + 1 + _tabOrder.Count) % _tabOrder.Count;
        for (int i = 0; i < _tabOrder.Count && !_tabOrder[nextIndex].CanFocus; i++)
            nextIndex = (nextIndex + 1) % _tabOrder.Count;
        MoveToField(_tabOrder[nextIndex]);
    }

    /// <summary>
    /// Internal method to move to previous input field with wrapping
    /// </summary>
    private void MoveToPreviousInternal()
    {
        if (_tabOrder.Count == 0) return;

        var currentField = GetCurrentInputField();
        // Previous navigation defaults to 0 rather than -1, so with no current field Shift+Tab
        // lands on the last field.
        var currentIndex = currentField != null ? _tabOrder.IndexOf(currentField) : 0;
        // From index 0 with 4 fields this gives (0−1+4)%4 = 3, the last field; adding Count keeps
        // the left operand non-negative, since C# % keeps the sign of the dividend.
        var prevIndex = (currentIndex - 1 + _tabOrder.Count) % _tabOrder.Count;
        for (int i = 0; i < _tabOrder.Count && !_tabOrder[prevIndex].CanFocus; i++)
            prevIndex = (prevIndex - 1 + _tabOrder.Count) % _tabOrder.Count;
        MoveToField(_tabOrder[prevIndex]);
    }

    /// <summary>
    /// Moves focus to the specified input field
    /// </summary>
    private void MoveToField(Control target)
    {
        if (target == null) return;

        var currentField = GetCurrentInputField();

        // Validate current control if validation logic is wired
        if (currentField != null && ValidateCurrent != null)
        {
            // Validation runs only when there is a current field; a false result leaves focus
            // where it is and BeforeMoveToControl is not raised.
            if (!ValidateCurrent(currentField))
                return; // cancel navigation
        }

        // Allow the host form to reposition keyboard / popups
        BeforeMoveToControl?.Invoke(target);

        // SafeFocus skips targets that cannot focus; the callers already step past hidden or
        // disabled fields when a focusable one exists.
        SafeFocus(target);
    }

    /// <summary>
    /// Gets the field that should receive focus - currently focused field or last focused field
    /// </summary>
    private Control GetCurrentInputField()
    {
        // If we're currently in a tabbable field, return it
        if (_form.ActiveControl != null && _tabOrder.Contains(_form.ActiveControl))
        {
            return _form.ActiveControl;
        }

        // Find the deepest focusable control that has actual focus
        var focusedField = FindLastFocusedInputField(_form);

        // If no tabbable field has focus, report none so navigation starts from either end
        return focusedField;
    }

    /// <summary>
    /// Finds the last focused input field within a container (form or panel)
    /// </summary>
    private Control FindLastFocusedInputField(Control parent)
    {
        // Recurse through nested containers that report their own ActiveControl, so a field inside
        // a panel or user control is found even when the form's ActiveControl is the container.
        if (parent is ContainerControl container && container.ActiveControl != parent && container.ActiveControl != null)
        {
            var result = FindLastFocusedInputField(container.ActiveControl);
            // A nested result counts only if it is registered; otherwise the parent itself is
            // checked.
            if (result != null && _tabOrder.Contains(result))
                return result;
        }

        // Return parent if it's the active tabbable field
        return _tabOrder.Contains(parent) ? parent : null;
    }

    /// <summary>
    /// Safely focuses a control if it can receive focus
    /// </summary>
    private void SafeFocus(Control control)
    {
        if (control == null || !control.CanFocus) return;

        control.Focus();

        // Highlight all text in TextBox controls
        if (control is TextBox textBox)
        {
            // Selection is repeated after Focus because Enter may have fired before the text box
            // finished taking focus.
            textBox.SelectAll();
        }
        // Highlight all text in ComboBox controls (editable ComboBoxes only)
        else if (control is ComboBox comboBox && comboBox.DropDownStyle != ComboBoxStyle.DropDownList)
        {
            comboBox.SelectAll();
        }
    }

    /// <summary>
    /// Performs cleanup of event handlers and resources for kiosk tab manager
    /// </summary>
    public void Dispose()
    {
        _form.Shown -= Form_Shown;
        _form.KeyDown -= Form_KeyDown;

        if (_continueButton != null)
        {
            _continueButton.Click -= ContinueButton_Click;
        }

        // Clean up control event handlers
        foreach (var control in _tabOrder)
        {
            // Only Enter handlers are removed; TabStop stays false on registered controls after
            // disposal.
            control.Enter -= Control_Enter;
            control.PreviewKeyDown -= Control_PreviewKeyDown;
        }
    }
}
public static class ControlExtensions
{
    public static IEnumerable<Control> GetAllControls(this Control.ControlCollection controls)
    {
        foreach (Control control in controls)
        {
            // Depth-first, parent before children, so nested inputs follow their container in the
            // raw sequence.
            yield return control;

            // Recursively traverse the control for its subcontrols
            foreach (Control childControl in control.Controls.GetAllControls())
            {
                yield return childControl;
            }
        }
    }
}
