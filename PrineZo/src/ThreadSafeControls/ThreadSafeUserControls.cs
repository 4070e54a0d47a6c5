/*
 * Moves reads and writes of Windows Forms control properties onto the thread that owns each
 * control, so worker threads can update or query the user interface. Every marshalled call has the
 * same shape: when InvokeRequired is true it calls Control.Invoke, either with a lambda that does
 * the work or with a delegate pointing back at the same method. That repeated call runs on the UI
 * thread, where InvokeRequired is false, and sets or reads the property directly. Invoke blocks
 * the caller until the UI thread finishes, which is how the read methods return a value. The
 * static ProgramShuttingDown flag is the only shared state; most methods check it first and return
 * without touching anything. Some generic methods choose a branch by the control's runtime type,
 * others by the string name of the generic type argument.
 */
using PrineZo;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ThreadSafeControls
{
    /// <summary>
    /// Generic methods that switch on typeof(C).ToString() match the declared type argument
    /// exactly. A Label passed through a variable of type Control, or a class derived from Button,
    /// therefore reaches the default branch and nothing happens. The pattern-matching methods, such
    /// as the clear and numeric-read methods, match the runtime type instead and do not have this
    /// limit.
    /// </summary>
    public static class ThreadSafeUserControls
    {
        /// <summary>
        /// Upper bound used only by the TextBox append path. An append whose combined length would
        /// reach 32000 characters replaces the whole text instead of adding to it.
        /// </summary>
        const int MaxTextBoxCharacters = 32000;
        /// <summary>
        /// Passed as the format provider to Convert.ChangeType in the generic methods. Being null,
        /// it selects no particular culture.
        /// </summary>
        const IFormatProvider Provider = null;

        /// <summary>
        /// Once set to true, most methods return at once and reads give their defaults: 0, an empty
        /// string, null, false or DateTime.Now. The check comes before InvokeRequired, so a worker
        /// thread that sees true never calls Invoke at all.
        /// </summary>
        public static bool ProgramShuttingDown { get; set; } = false;

        /// <summary>
        /// Resets a control to its empty state. TextBox and RichTextBox text is cleared, ComboBox
        /// and ListBox items are removed, DataGridView rows are removed, and a CheckBox is
        /// unchecked. The switch matches the runtime type, so a control held in a variable of type
        /// Control still works here.
        /// </summary>
        public static void WriteAttributeThreadSafeClear<C>(ref C component) where C : Control
        {
            if (ProgramShuttingDown) return;
            Action action;
            var backControl = component as Control;
            // Reachable only when component is null, because the constraint makes every non-null C
            // a Control.
            if (backControl == null) return;
            // Each case only builds a lambda that captures the typed control. The single
            // Invoke-or-call step below then runs the work for whichever type matched.
            switch (backControl)
            {
                case TextBox textBox:
                    action = () => { textBox.Clear(); };
                    break;
                case ComboBox comboBox:
                    action = () => { comboBox.Items.Clear(); };
                    break;
                case CheckBox checkBox:
                    action = () => { checkBox.Checked = false; };
                    break;
                case DataGridView dataGridView:
                    action = () => { dataGridView.Rows.Clear(); };
                    break;
                case ListBox listBox:
                    action = () => listBox.Items.Clear();
                    break;
                // RichTextBox derives from TextBoxBase rather than TextBox, so it does not fall
                // into the TextBox case above and needs its own case.
                case RichTextBox richTextBox:
                    action = () => { richTextBox.Clear(); }
                    ;
                    break;
                // Any other control type, such as a Label, gets no action, and the method returns
                // before any Invoke.
                default:
                    action = null;
                    break;
            };
            if (action == null) return;
            // Invoke runs the lambda on the owning thread and waits for it, so the control is
            // already cleared when this method returns.
            if (backControl.InvokeRequired)
                backControl.Invoke(action);
            else
                action();

        }

        /// <summary>
        /// Shows or hides a form on its own thread. Showing goes through
        /// OwnedDialog.ShowOwnedInFront and can then raise the form with BringToFront.
        /// </summary>
        public static void WriteAttributeThreadSafeFormShow(Form form, bool show, bool bringToFront = false)
        {
            if (ProgramShuttingDown) return;
            // On a worker thread the method passes itself to Invoke with the same three arguments.
            // The repeated call runs on the form's thread and takes the else branch.
            if (form.InvokeRequired)
            {
                SafeCallDelegateFormShow d = new SafeCallDelegateFormShow(WriteAttributeThreadSafeFormShow);
                form.Invoke(d, new object[] { form, show, bringToFront });
            }
            else
            {
                if (show)
                {
                    // Make the new window an owned window of the current foreground window so
                    // it doesn't open behind it.
                    OwnedDialog.ShowOwnedInFront(null, form);
                    // BringToFront runs only after the show call, so it acts on a window that is
                    // already displayed.
                    if (bringToFront)
                        form.BringToFront();
                }
                else
                {
                    // Hide only makes the form invisible and does not dispose it, so a later call
                    // with show true can display the same form again.
                    form.Hide();
                }

            }
        }

        /// <summary>
        /// Sets the PictureBox image to one entry of the ImageList. An index outside
        /// imageList.Images throws on the UI thread, and Invoke rethrows that exception on the
        /// calling thread.
        /// </summary>
        public static void WriteAttributeThreadSafe(PictureBox pictureBox, ImageList imageList, int imageIndex)
        {
            if (ProgramShuttingDown) return;
            if (pictureBox.InvokeRequired)
            {
                SafeCallDelegateImageIndex d = new SafeCallDelegateImageIndex(WriteAttributeThreadSafe);
                pictureBox.Invoke(d, new object[] { pictureBox, imageList, imageIndex });
            }
            else
            {
                pictureBox.Image = imageList.Images[imageIndex];
            }

        }

        /// <summary>
        /// Adds text as one new item at the UI thread. Duplicates are not checked, so adding the
        /// same text twice gives two items.
        /// </summary>
        public static void WriteAttributeThreadSafeAddComboBoxItem(ComboBox comboBox, string text)
        {
            if (ProgramShuttingDown) return;
            if (comboBox.InvokeRequired)
            {
                SafeCallDelegateAddItem d = new SafeCallDelegateAddItem(WriteAttributeThreadSafeAddComboBoxItem);
                comboBox.Invoke(d, new object[] { comboBox, text });
            }
            else
            {
                comboBox.Items.Add(text);
            }

        }

        /// <summary>
        /// Switches tabControl to tabPage through SelectedTab. The switch happens on the control's
        /// own thread, where the tab selection events also run.
        /// </summary>
        public static void WriteAttributeThreadSafe(TabControl tabControl, TabPage tabPage)
        {
            if (ProgramShuttingDown) return;
            if (tabControl.InvokeRequired)
            {
                SafeCallDelegateSelectTab d = new SafeCallDelegateSelectTab(WriteAttributeThreadSafe);
                tabControl.Invoke(d, new object[] { tabControl, tabPage });
            }
            else
            {
                tabControl.SelectedTab = tabPage;
            }

        }

        /// <summary>
        /// Changes only the horizontal alignment of the TextBox contents. The text itself is not
        /// touched.
        /// </summary>
        public static void WriteAttributeThreadSafe(TextBox textBox, HorizontalAlignment alignment)
        {
            if (ProgramShuttingDown) return;
            if (textBox.InvokeRequired)
            {
                SafeCallDelegateTextAlign d = new SafeCallDelegateTextAlign(WriteAttributeThreadSafe);
                textBox.Invoke(d, new object[] { textBox, alignment });
            }
            else
            {
                textBox.TextAlign = alignment;
            }

        }

        /// <summary>
        /// DateTimePicker rejects values outside its MinDate and MaxDate with
        /// ArgumentOutOfRangeException. Invoke carries that exception back to the worker thread.
        /// </summary>
        public static void WriteAttributeThreadSafe(DateTimePicker dateTimePicker, DateTime dateTime)
        {
            if (ProgramShuttingDown) return;
            if (dateTimePicker.InvokeRequired)
            {
                SafeCallDelegateDateTimePicker d = new SafeCallDelegateDateTimePicker(WriteAttributeThreadSafe);
                dateTimePicker.Invoke(d, new object[] { dateTimePicker, dateTime });
            }
            else
            {
                dateTimePicker.Value = dateTime;
            }

        }

        /// <summary>
        /// Setting Checked raises CheckedChanged when the value actually changes. That handler runs
        /// on the UI thread inside this call, before the method returns.
        /// </summary>
        public static void WriteAttributeThreadSafe(CheckBox checkBox, bool value)
        {
            if (ProgramShuttingDown) return;
            if (checkBox.InvokeRequired)
            {
                SafeCallDelegateCheckBoxCheck d = new SafeCallDelegateCheckBoxCheck(WriteAttributeThreadSafe);
                checkBox.Invoke(d, new object[] { checkBox, value });
            }
            else
            {
                checkBox.Checked = value;
            }

        }

        /// <summary>
        /// For a RadioButton with AutoCheck on, setting Checked to true also unchecks the other
        /// radio buttons in the same container.
        /// </summary>
        public static void WriteAttributeThreadSafe(RadioButton radioButton, bool value)
        {
            if (ProgramShuttingDown) return;
            if (radioButton.InvokeRequired)
            {
                SafeCallDelegateRadioButtonCheck d = new SafeCallDelegateRadioButtonCheck(WriteAttributeThreadSafe);
                radioButton.Invoke(d, new object[] { radioButton, value });
            }
            else
            {
                radioButton.Checked = value;
            }

        }

        /// <summary>
        /// Runs one of three grid commands chosen by command. The data argument carries that
        /// command's input and defaults to an empty string.
        /// </summary>
        public static void WriteAttributeThreadSafe(DataGridView dataGridView, DataGridViewCommands command, string data = "")
        {
            if (dataGridView.InvokeRequired)
            {
                SafeCallDelegateDataGridView d = new SafeCallDelegateDataGridView(WriteAttributeThreadSafe);
                dataGridView.Invoke(d, new object[] { dataGridView, command, data });
            }
            else
            {
                switch (command)
                {
                    case DataGridViewCommands.ClearRows:
                        // DataSource is cleared first because a data-bound grid does not allow
                        // Rows.Clear. The grid is unbound by the time its rows are removed.
                        dataGridView.DataSource = null;
                        dataGridView.Rows.Clear();
                        break;
                    case DataGridViewCommands.AddRow:
                        // AddRow reads data as comma-separated cell values. For example, "a,b,c"
                        // splits into three parts and adds a row with those cells, and eight parts
                        // fill eight cells. "a,b" splits into two parts and adds nothing. Text
                        // without a comma, including the empty default, adds one blank row.
                        if (data.Contains(","))
                        {
                            string[] dataArray = data.Split(',');
                            // Split keeps empty entries, so "a,,c" still counts as three parts,
                            // with an empty middle cell.
                            if (dataArray.Length == 3)
                                dataGridView.Rows.Add(dataArray[0], dataArray[1], dataArray[2]);
                            else
                            if (dataArray.Length == 8)
                                dataGridView.Rows.Add(dataArray[0], dataArray[1], dataArray[2], dataArray[3], dataArray[4], dataArray[5], dataArray[6], dataArray[7]);
                        }
                        else
                            dataGridView.Rows.Add();
                        break;
                    case DataGridViewCommands.AddScrollBars:
                        // data must hold the integer form of a ScrollBars value: 0 None, 1
                        // Horizontal, 2 Vertical, 3 Both. int.Parse throws FormatException on any
                        // other text, including the empty default.
                        dataGridView.ScrollBars = (ScrollBars)int.Parse(data);
                        break;
                }
            }

        }

        /// <summary>
        /// Sets ForeColor and BackColor together on a Button, Label, ComboBox, GroupBox, TextBox or
        /// RadioButton, chosen by the exact name of C. Any other type argument falls through to
        /// default and changes nothing.
        /// </summary>
        public static void WriteAttributeThreadSafe<C>(ref C component, Color foreColor, Color backColor)
        {
            // A null component returns before the type name is read or any cast is tried.
            if (component == null) return;
            if (!ProgramShuttingDown && component != null)
            {
                // typeof(C).ToString() gives the namespace-qualified name, such as
                // System.Windows.Forms.Button, and that full string is what each case label
                // compares against.
                string type = typeof(C).ToString();
                switch (type)
                {
                    case "System.Windows.Forms.Button":
                        var button = (Button)Convert.ChangeType(component, typeof(C), Provider);
                        if (button.InvokeRequired)
                        {
                            // The generic delegate binds to this overload through its ref C,
                            // Color, Color signature. Invoke re-enters the method on the button's
                            // thread with the original component and both colors.
                            SafeCallDelegateForeBackColors<C> d = new SafeCallDelegateForeBackColors<C>(WriteAttributeThreadSafe);
                            button.Invoke(d, new object[] { component, foreColor, backColor });
                        }
                        else 
                        {
                            button.ForeColor = foreColor;
                            button.BackColor = backColor;
                        }
                        break;
                    case "System.Windows.Forms.Label":
                        var label = (Label)Convert.ChangeType(component, typeof(C), Provider);
                        if (label.InvokeRequired)
                        {
                            SafeCallDelegateForeBackColors<C> d = new SafeCallDelegateForeBackColors<C>(WriteAttributeThreadSafe);
                            label.Invoke(d, new object[] { component, foreColor, backColor });
                        }
                        else
                        {
                            label.ForeColor = foreColor;
                            label.BackColor = backColor;
                        }
                        break;
                    case "System.Windows.Forms.ComboBox":
                        var comboBox = (ComboBox)Convert.ChangeType(component, typeof(C), Provider);
                        if (comboBox.InvokeRequired)
                        {
                            SafeCallDelegateForeBackColors<C> d = new SafeCallDelegateForeBackColors<C>(WriteAttributeThreadSafe);
                            comboBox.Invoke(d, new object[] { component, foreColor, backColor });
                        }
                        else
                        {
                            comboBox.ForeColor = foreColor;
                            comboBox.BackColor = backColor;
                        }
                        break;
                    case "System.Windows.Forms.GroupBox":
                        var groupeBox = (GroupBox)Convert.ChangeType(component, typeof(C), Provider);
                        if (groupeBox.InvokeRequired)
                        {
                            SafeCallDelegateForeBackColors<C> d = new SafeCallDelegateForeBackColors<C>(WriteAttributeThreadSafe);
                            groupeBox.Invoke(d, new object[] { component, foreColor, backColor });
                        }
                        else
                        {
                            groupeBox.ForeColor = foreColor;
                            groupeBox.BackColor = backColor;
                        }
                        break;
                    case "System.Windows.Forms.TextBox":
                        // The TextBox case sets both colors the same way. A ReadOnly TextBox still
                        // takes the BackColor given here.
                        var textBox = (TextBox)Convert.ChangeType(component, typeof(C), Provider);
                        if (textBox.InvokeRequired)
                        {
                            SafeCallDelegateForeBackColors<C> d = new SafeCallDelegateForeBackColors<C>(WriteAttributeThreadSafe);
                            textBox.Invoke(d, new object[] { component, foreColor, backColor });
                        }
                        else
                        {
                            textBox.ForeColor = foreColor;
                            textBox.BackColor = backColor;
                        }
                        break;
                    case "System.Windows.Forms.RadioButton":
                        var radioButton = (RadioButton)Convert.ChangeType(component, typeof(C), Provider);
                        if (radioButton.InvokeRequired)
                        {
                            SafeCallDelegateForeBackColors<C> d = new SafeCallDelegateForeBackColors<C>(WriteAttributeThreadSafe);
                            radioButton.Invoke(d, new object[] { component, foreColor, backColor });
                        }
                        else
                        {
                            radioButton.ForeColor = foreColor;
                            radioButton.BackColor = backColor;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Sets a Button's Image from the ImageList. As with the PictureBox overload, a bad index
        /// throws on the UI thread and reaches the caller through Invoke.
        /// </summary>
        public static void WriteAttributeThreadSafe(Button button, ImageList imageList, int imageIndex)
        {
            if (ProgramShuttingDown) return;
            if (button.InvokeRequired)
            {
                SafeCallDelegateButtonImageIndex d = new SafeCallDelegateButtonImageIndex(WriteAttributeThreadSafe);
                button.Invoke(d, new object[] { button, imageList, imageIndex });
            }
            else
            {
                button.Image = imageList.Images[imageIndex];
            }
        }

        /// <summary>
        /// Maps a requested index to one a combo box can accept. It returns the index itself when 0
        /// &lt;= requestedIndex &lt; itemCount and -1 otherwise. With itemCount 3, a request of 2
        /// gives 2, 3 gives -1 and -4 gives -1; with itemCount 0 every request gives -1. It touches
        /// no control, so it can run on any thread.
        /// </summary>
        public static int SelectableComboIndex(int itemCount, int requestedIndex)
        {
            return requestedIndex >= 0 && itemCount > requestedIndex ? requestedIndex : -1;
        }

        public static void WriteAttributeThreadSafe(ComboBox comboBox, int selectedIndex)
        {
            if (ProgramShuttingDown || comboBox is null) return;
            if (comboBox.InvokeRequired)
            {
                SafeCallDelegateComboBoxIndex d = new SafeCallDelegateComboBoxIndex(WriteAttributeThreadSafe);
                comboBox.Invoke(d, new object[] { comboBox, selectedIndex });
            }
            else
            {
                // The index is limited here, on the UI thread, so Items.Count is read by the
                // thread that owns the list. The -1 result clears the selection, where an
                // out-of-range SelectedIndex would throw ArgumentOutOfRangeException.
                comboBox.SelectedIndex = SelectableComboIndex(comboBox.Items.Count, selectedIndex);
            }

        }

        /// <summary>
        /// With setMax true the value becomes Maximum. Otherwise it becomes Value, which must lie
        /// between Minimum and Maximum or the setter throws ArgumentOutOfRangeException.
        /// </summary>
        public static void WriteAttributeThreadSafe(NumericUpDown numeric, decimal value, bool setMax = false)
        {
            if (ProgramShuttingDown) return;
            if (numeric.InvokeRequired)
            {
                SafeCallDelegateNumericUpDownValue d = new SafeCallDelegateNumericUpDownValue(WriteAttributeThreadSafe);
                numeric.Invoke(d, new object[] { numeric, value, setMax });
            }
            else
            {
                if (setMax)
                    numeric.Maximum = value;
                else
                    numeric.Value = value;
            }
        }

        /// <summary>
        /// Value must lie between the bar's Minimum and Maximum, or the setter throws
        /// ArgumentOutOfRangeException. Invoke passes that exception back to the worker thread.
        /// </summary>
        public static void WriteAttributeThreadSafe(ProgressBar bar, int value)
        {
            if (ProgramShuttingDown) return;
            if (bar.InvokeRequired)
            {
                SafeCallDelegateProgressBarValue d = new SafeCallDelegateProgressBarValue(WriteAttributeThreadSafe);
                bar.Invoke(d, new object[] { bar, value });
            }
            else
            {
                bar.Value = value;
            }

        }

        /// <summary>
        /// Sets Value, or Maximum when setMax is true, on a TrackBar or NumericUpDown selected by
        /// the exact name of C. Other type arguments do nothing.
        /// </summary>
        public static void WriteAttributeThreadSafeValue<C>(ref C component, float value, bool setMax = false)
        {
            if (ProgramShuttingDown) return;
            string type = typeof(C).ToString();
            switch (type)
            {
                case "System.Windows.Forms.TrackBar":
                    var track = (TrackBar)Convert.ChangeType(component, typeof(C), Provider);
                    if (track.InvokeRequired)
                    {
                        SafeCallDelegateComponentValue<C> d = new SafeCallDelegateComponentValue<C>(WriteAttributeThreadSafeValue);
                        track.Invoke(d, new object[] { component, value, setMax });
                    }
                    else
                    {
                        // TrackBar holds integers, so the float is truncated toward zero: 7.9
                        // becomes 7 and -2.5 becomes -2. A resulting Value outside
                        // Minimum..Maximum throws ArgumentOutOfRangeException.
                        if (setMax)
                            track.Maximum = (int)value;
                        else
                            track.Value = (int)value;
                    }

                    break;
                case "System.Windows.Forms.NumericUpDown":
                    var numeric = (NumericUpDown)Convert.ChangeType(component, typeof(C), Provider);
                    if (numeric.InvokeRequired)
                    {
                        SafeCallDelegateComponentValue<C> d = new SafeCallDelegateComponentValue<C>(WriteAttributeThreadSafeValue);
                        numeric.Invoke(d, new object[] { numeric, value, setMax });
                    }
                    else
                    {
                        // The float-to-decimal conversion throws OverflowException for NaN,
                        // infinity or values beyond the decimal range. Otherwise the result is
                        // stored as Maximum, or as Value, which is checked against the current
                        // range.
                        if (setMax)
                            numeric.Maximum = (decimal)value;
                        else
                            numeric.Value = (decimal)value;
                    }

                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Sets both Maximum and Minimum on a TrackBar or NumericUpDown chosen by the exact name of
        /// C. minValue defaults to 0, so a call with only a maximum gives the range 0 to that
        /// maximum.
        /// </summary>
        public static void WriteAttributeThreadSafe<C>(ref C component, float maxValue, int divisions = 10, float minValue = 0f)
        {
            string type = typeof(C).ToString();
            switch (type)
            {
                case "System.Windows.Forms.TrackBar":
                    var track = (TrackBar)Convert.ChangeType(component, typeof(C));
                    if (track.InvokeRequired)
                    {
                        SafeCallDelegateMaximumMinimum<C> d = new SafeCallDelegateMaximumMinimum<C>(WriteAttributeThreadSafe);
                        track.Invoke(d, new object[] { component, maxValue, divisions, minValue });
                    }
                    else
                    {
                        // Maximum is assigned before Minimum, so moving a range upward, for
                        // example from 0..10 to 20..30, never asks for a Minimum above the current
                        // Maximum. Both floats are truncated to int, so 9.9 becomes 9.
                        track.Maximum = (int)maxValue;
                        track.Minimum = (int)minValue;
                    }

                    break;
                case "System.Windows.Forms.NumericUpDown":
                    var numeric = (NumericUpDown)Convert.ChangeType(component, typeof(C));
                    if (numeric.InvokeRequired)
                    {
                        SafeCallDelegateMaximumMinimum<C> d = new SafeCallDelegateMaximumMinimum<C>(WriteAttributeThreadSafe);
                        numeric.Invoke(d, new object[] { component, maxValue, divisions, minValue });
                    }
                    else
                    {
                        // Uses the same Maximum-then-Minimum order as the TrackBar case. Here the
                        // floats are converted to decimal, so fractional bounds such as 2.5 are
                        // kept.
                        numeric.Maximum = (decimal)maxValue;
                        numeric.Minimum = (decimal)minValue;
                    }

                    break;
            }

        }

        /// <summary>
        /// Applies one AttributeValue to any control: enable, disable, show, hide, show with a
        /// fixed enabled state, or select. Like the clear method, it builds a lambda first and then
        /// either invokes it or calls it directly.
        /// </summary>
        public static void WriteAttributeThreadSafe<C>(ref C component, AttributeValue value) where C : Control
        {
            if (ProgramShuttingDown) return;
            Action action;
            var backControl = component;
            if (backControl == null) return;
            // The cast through object turns the generic value into a plain Control reference for
            // the lambdas below to capture.
            var control = (Control)((object)backControl);
            switch (value)
            {
                case AttributeValue.Disabled:
                    action = () => { control.Enabled = false; };
                    break;
                case AttributeValue.Enabled:
                    action = () => { control.Enabled = true; };
                    break;
                case AttributeValue.Invisible:
                    action = () => { control.Visible = false; };
                    break;
                // Making a control visible also calls BringToFront, so it is not drawn behind
                // overlapping siblings. VisibleEnabled does the same, while VisibleDisabled shows
                // the control without raising it.
                case AttributeValue.Visible:
                    action = () => { control.Visible = true; control.BringToFront(); };
                    break;
                case AttributeValue.VisibleDisabled:
                    action = () => { control.Visible = true; control.Enabled = false; };
                    break;
                case AttributeValue.VisibleEnabled:
                    action = () => { control.Visible = true; control.Enabled = true; control.BringToFront(); };
                    break;
                // Select acts only on a RadioButton. Any other control gets an empty action, which
                // is still marshalled to its thread.
                case AttributeValue.Select:
                    switch (control)
                    {
                        case RadioButton radioButton:
                            action = () => { radioButton.Select(); };
                            break;
                        default:
                            action = () => { };
                            break;
                    };
                    break;
                // AttributeValue members without a case also get an empty action, so such a call
                // does nothing rather than throwing.
                default:
                    action = () => { }
                    ;
                    break;
            }
            ;

            // Both branches use the same rule: Invoke when another thread owns the control,
            // otherwise run the action directly on the current thread.
            if (value == AttributeValue.Select && control is RadioButton)
            {
                if (control.InvokeRequired)
                    control.Invoke(action);
                else
                    action();
            }
            else
            {
                if (control.InvokeRequired)
                    control.Invoke(action);
                else
                    action();

            }

        }

        /// <summary>
        /// Moves input focus to a control chosen by the exact name of C. Focus returns false when
        /// the control cannot take focus, and that result is not passed on to the caller.
        /// </summary>
        public static void WriteAttributeThreadSafeFocus<C>(ref C component)
        {
            if (ProgramShuttingDown) return;
            // The cases below cover nine control types. A type argument outside that set reaches
            // default and leaves focus where it was.
            string type = typeof(C).ToString();
            switch (type)
            {
                case "System.Windows.Forms.Button":
                    var button = (Button)Convert.ChangeType(component, typeof(C), Provider);
                    if (button.InvokeRequired)
                    {
                        // On a worker thread the delegate re-enters this method with the same
                        // component. The repeated call then reaches the same case on the UI
                        // thread.
                        SafeCallDelegateFocus<C> d = new SafeCallDelegateFocus<C>(WriteAttributeThreadSafeFocus);
                        button.Invoke(d, new object[] { component });
                    }
                    else
                    {
                        button.Focus();
                    }
                    break;
                case "System.Windows.Forms.TextBox":
                    var textBox = (TextBox)Convert.ChangeType(component, typeof(C), Provider);
                    if (textBox.InvokeRequired)
                    {
                        SafeCallDelegateFocus<C> d = new SafeCallDelegateFocus<C>(WriteAttributeThreadSafeFocus);
                        textBox.Invoke(d, new object[] { component });
                    }
                    else
                    {
                        textBox.Focus();
                    }
                    break;
                case "System.Windows.Forms.ComboBox":
                    var comboBox = (ComboBox)Convert.ChangeType(component, typeof(C), Provider);
                    if (comboBox.InvokeRequired)
                    {
                        SafeCallDelegateFocus<C> d = new SafeCallDelegateFocus<C>(WriteAttributeThreadSafeFocus);
                        comboBox.Invoke(d, new object[] { component });
                    }
                    else
                    {
                        comboBox.Focus();
                    }

                    break;
                case "System.Windows.Forms.NumericUpDown":
                    var numeric = (NumericUpDown)Convert.ChangeType(component, typeof(C), Provider);
                    if (numeric.InvokeRequired)
                    {
                        SafeCallDelegateFocus<C> d = new SafeCallDelegateFocus<C>(WriteAttributeThreadSafeFocus);
                        numeric.Invoke(d, new object[] { component });
                    }
                    else
                    {
                        numeric.Focus();
                    }

                    break;
                case "System.Windows.Forms.DateTimePicker":
                    var dateTimePicker = (DateTimePicker)Convert.ChangeType(component, typeof(C), Provider);
                    if (dateTimePicker.InvokeRequired)
                    {
                        SafeCallDelegateFocus<C> d = new SafeCallDelegateFocus<C>(WriteAttributeThreadSafeFocus);
                        dateTimePicker.Invoke(d, new object[] { component });
                    }
                    else
                    {
                        dateTimePicker.Focus();
                    }

                    break;
                case "System.Windows.Forms.Label":
                    var label = (Label)Convert.ChangeType(component, typeof(C), Provider);
                    if (label.InvokeRequired)
                    {
                        SafeCallDelegateFocus<C> d = new SafeCallDelegateFocus<C>(WriteAttributeThreadSafeFocus);
                        label.Invoke(d, new object[] { component });
                    }
                    else
                    {
                        label.Focus();
                    }

                    break;
                case "System.Windows.Forms.CheckBox":
                    var checkBox = (CheckBox)Convert.ChangeType(component, typeof(C), Provider);
                    if (checkBox.InvokeRequired)
                    {
                        SafeCallDelegateFocus<C> d = new SafeCallDelegateFocus<C>(WriteAttributeThreadSafeFocus);
                        checkBox.Invoke(d, new object[] { component });
                    }
                    else
                    {
                        checkBox.Focus();
                    }
                    break;
                case "System.Windows.Forms.RadioButton":
                    var radioButton = (RadioButton)Convert.ChangeType(component, typeof(C), Provider);
                    if (radioButton.InvokeRequired)
                    {
                        SafeCallDelegateFocus<C> d = new SafeCallDelegateFocus<C>(WriteAttributeThreadSafeFocus);
                        radioButton.Invoke(d, new object[] { component });
                    }
                    else
                    {
                        radioButton.Focus();
                    }

                    break;
                case "System.Windows.Forms.DataGridView":
                    var dataGridView = (DataGridView)Convert.ChangeType(component, typeof(C), Provider);
                    if (dataGridView.InvokeRequired)
                    {
                        SafeCallDelegateFocus<C> d = new SafeCallDelegateFocus<C>(WriteAttributeThreadSafeFocus);
                        dataGridView.Invoke(d, new object[] { component });
                    }
                    else
                    {
                        dataGridView.Focus();
                    }

                    break;
                case "System.Windows.Forms.TabControl":
                    var tab = (TabControl)Convert.ChangeType(component, typeof(C), Provider);
                    if (tab.InvokeRequired)
                    {
                        SafeCallDelegateFocus<C> d = new SafeCallDelegateFocus<C>(WriteAttributeThreadSafeFocus);
                        tab.Invoke(d, new object[] { component });
                    }
                    else
                    {
                        tab.Focus();
                    }

                    break;
                case "System.Windows.Forms.PictureBox":
                    var picture = (PictureBox)Convert.ChangeType(component, typeof(C), Provider);
                    if (picture.InvokeRequired)
                    {
                        SafeCallDelegateFocus<C> d = new SafeCallDelegateFocus<C>(WriteAttributeThreadSafeFocus);
                        picture.Invoke(d, new object[] { component });
                    }
                    else
                    {
                        picture.Focus();
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Replaces or appends the Text of a control chosen by the exact name of C. A TextBox
        /// append is checked against MaxTextBoxCharacters.
        /// </summary>
        public static void WriteAttributeThreadSafe<C>(ref C component, string text, bool append = false)
        {
            if (ProgramShuttingDown) return;

            string type = typeof(C).ToString();
            switch (type)
            {
                case "System.Windows.Forms.Button":
                    var button = (Button)Convert.ChangeType(component, typeof(C), Provider);
                    if (button.InvokeRequired)
                    {
                        SafeCallDelegateComponentText<C> d = new SafeCallDelegateComponentText<C>(WriteAttributeThreadSafe);
                        button.Invoke(d, new object[] { component, text, append });
                    }
                    else
                    {
                        // Button, Label, ComboBox, GroupBox and PictureBox append by string
                        // concatenation. This assigns a new Text value built from the old one.
                        if (append)
                            button.Text += text;
                        else
                            button.Text = text;
                    }
                    break;
                case "System.Windows.Forms.Label":
                    var label = (Label)Convert.ChangeType(component, typeof(C), Provider);
                    if (label.InvokeRequired)
                    {
                        SafeCallDelegateComponentText<C> d = new SafeCallDelegateComponentText<C>(WriteAttributeThreadSafe);
                        label.Invoke(d, new object[] { component, text, append });
                    }
                    else
                    {
                        if (append)
                            label.Text += text;
                        else
                            label.Text = text;
                    }
                    break;
                case "System.Windows.Forms.ComboBox":
                    var comboBox = (ComboBox)Convert.ChangeType(component, typeof(C), Provider);
                    if (comboBox.InvokeRequired)
                    {
                        SafeCallDelegateComponentText<C> d = new SafeCallDelegateComponentText<C>(WriteAttributeThreadSafe);
                        comboBox.Invoke(d, new object[] { component, text, append });
                    }
                    else
                    {
                        if (append)
                            comboBox.Text += text;
                        else
                            comboBox.Text = text;
                    }
                    break;
                case "System.Windows.Forms.GroupBox":
                    var groupBox = (GroupBox)Convert.ChangeType(component, typeof(C), Provider);
                    if (groupBox.InvokeRequired)
                    {
                        SafeCallDelegateComponentText<C> d = new SafeCallDelegateComponentText<C>(WriteAttributeThreadSafe);
                        groupBox.Invoke(d, new object[] { component, text, append });
                    }
                    else
                    {
                        if (append)
                            groupBox.Text += text;
                        else
                            groupBox.Text = text;
                    }
                    break;
                case "System.Windows.Forms.PictureBox":
                    var picture = (PictureBox)Convert.ChangeType(component, typeof(C), Provider);
                    if (picture.InvokeRequired)
                    {
                        SafeCallDelegateComponentText<C> d = new SafeCallDelegateComponentText<C>(WriteAttributeThreadSafe);
                        picture.Invoke(d, new object[] { component, text, append });
                    }
                    else
                    {
                        if (append)
                            picture.Text += text;
                        else
                            picture.Text = text;
                    }
                    break;
                case "System.Windows.Forms.TextBox":
                    var textBox = (TextBox)Convert.ChangeType(component, typeof(C), Provider);
                    if (textBox.InvokeRequired)
                    {
                        SafeCallDelegateComponentText<C> d = new SafeCallDelegateComponentText<C>(WriteAttributeThreadSafe);
                        textBox.Invoke(d, new object[] { component, text, append });
                    }
                    else
                    {
                        // A TextBox appends with AppendText while the combined length stays under
                        // MaxTextBoxCharacters. For example, 31990 existing characters plus a
                        // 20-character message gives 32010, which is not under 32000, so the whole
                        // text is replaced. With 100 existing characters, the same message appends
                        // normally.
                        if (append)
                            if (textBox.TextLength + text.Length < MaxTextBoxCharacters)
                                textBox.AppendText(text);
                            else
                            {
                                // All earlier text is dropped; the box keeps only this notice
                                // followed by the complete new text.
                                textBox.Text = "Text overflow, removing prior text.   " + text;
                            }
                        else
                            textBox.Text = text;
                    }
                    break;
                case "System.Windows.Forms.RadioButton":
                    var radioButton = (RadioButton)Convert.ChangeType(component, typeof(C), Provider);
                    if (radioButton.InvokeRequired)
                    {
                        SafeCallDelegateComponentText<C> d = new SafeCallDelegateComponentText<C>(WriteAttributeThreadSafe);
                        radioButton.Invoke(d, new object[] { component, text, append });
                    }
                    else
                    {
                        // append is not read in this case, so a RadioButton's text is replaced
                        // even when append is true.
                        radioButton.Text = text;
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Selects the first item whose text equals text. FindStringExact ignores case, so "Auto"
        /// matches an item "auto". When nothing matches it returns -1, and the current selection is
        /// left unchanged.
        /// </summary>
        public static void SetComboBoxSelectedThreadSafe(ComboBox comboBox, string text)
        {
            if (comboBox.InvokeRequired)
            {
                SafeCallDelegateSelected d = new SafeCallDelegateSelected(SetComboBoxSelectedThreadSafe);
                comboBox.Invoke(d, new object[] { comboBox, text });
            }
            else
            {
                int index = comboBox.FindStringExact(text);
                if (index != -1)
                {
                    comboBox.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Reads a control's state as a number. CheckBox and RadioButton give 1 when checked, else
        /// 0. NumericUpDown and TrackBar give their Value, and DataGridView its row count. GroupBox
        /// and TabControl give 1 when visible, and Button gives 1 only when it is both enabled and
        /// visible. ComboBox gives SelectedIndex, which is -1 with nothing selected.
        /// </summary>
        public static double ReadAttributeThreadSafe<C>(ref C component) where C : Control
        {
            double result = 0;
            // Shutdown, a null component and any unlisted type all return 0, so a 0 result alone
            // does not tell which case happened.
            if (ProgramShuttingDown) return 0;
            var backControl = component as Control;
            if (backControl == null)
                return 0;
            result = 0;
            // Each lambda writes into the captured local result. Because Invoke waits for the UI
            // thread, result already holds the read value when it is returned below.
            Action action;
            switch (backControl)
            {
                case RadioButton radioButton:
                    action = () => { result = radioButton.Checked ? 1 : 0; };
                    break;
                case CheckBox checkBox:
                    action = () => { result = checkBox.Checked == true ? 1 : 0; };
                    break;
                case NumericUpDown numericUpDown:
                    // Converting the decimal Value to double can lose digits beyond about fifteen
                    // significant figures.
                    action = () => { result = (double)numericUpDown.Value; };
                    break;
                case TrackBar trackBar:
                    action = () => { result = trackBar.Value; };
                    break;
                case DataGridView dataGridView:
                    // Rows.Count includes the new-row placeholder when the grid allows users to
                    // add rows, so an empty editable grid reads as 1.
                    action = () => { result = dataGridView.Rows.Count; };
                    break;
                case GroupBox groupBox:
                    action = () => { result = groupBox.Visible ? 1 : 0; };
                    break;
                case TabControl tabControl:
                    action = () => { result = tabControl.Visible ? 1 : 0; };
                    break;
                case Button button:
                    action = () => { result = button.Enabled && button.Visible ? 1 : 0; };
                    break;
                case ComboBox comboBox:
                    action = () => { result = comboBox.SelectedIndex; };
                    break;
                default:
                    action = () => { result = 0; }
                    ;
                    break;
            }
            ;

            if (backControl.InvokeRequired)
            {
                backControl.Invoke(action);
            }
            else
            {
                action();
            }

            return result;
        }

        /// <summary>
        /// Returns the Text of a Label or TextBox, matched by the exact name of C. During shutdown,
        /// or for any other type argument, it returns an empty string.
        /// </summary>
        public static string ReadAttributeThreadSafeString<C>(ref C component)
        {
            string text = string.Empty;
            if (!ProgramShuttingDown)
            {
                string type = typeof(C).ToString();
                switch (type)
                {
                    case "System.Windows.Forms.Label":
                        var label = (Label)Convert.ChangeType(component, typeof(C), Provider);
                        if (label.InvokeRequired)
                        {
                            SafeCallDelegateReadValueString<C> d = new SafeCallDelegateReadValueString<C>(ReadAttributeThreadSafeString);
                            // Invoke returns object, so the result is cast back to string, and a
                            // null becomes empty; callers never get null from this path.
                            text = (string)label.Invoke(d, new object[] { component }) ?? string.Empty;
                        }
                        else
                        {
                            text = label.Text;
                        }
                        break;
                    case "System.Windows.Forms.TextBox":
                        var textBox = (TextBox)Convert.ChangeType(component, typeof(C), Provider);
                        if (textBox.InvokeRequired)
                        {
                            SafeCallDelegateReadValueString<C> d = new SafeCallDelegateReadValueString<C>(ReadAttributeThreadSafeString);
                            text = (string)textBox.Invoke(d, new object[] { component }) ?? string.Empty;
                        }
                        else
                        {
                            text = textBox.Text;
                        }

                        break;
                    default:
                        break;
                }
            }
            return text;
        }

        /// <summary>
        /// For a ComboBox this returns the selected item rather than the typed text, so text that
        /// matches no item is not returned. TextBox and Button give their Text, and any other type
        /// gives an empty string.
        /// </summary>
        public static string ReadAttributeThreadSafeText<C>(ref C component)
        {
            string text = string.Empty;
            string type = typeof(C).ToString();
            switch (type)
            {
                case "System.Windows.Forms.ComboBox":
                    var comboBox = (ComboBox)Convert.ChangeType(component, typeof(C));
                    if (comboBox.InvokeRequired)
                    {
                        SafeCallDelegateReadValueString<C> d = new SafeCallDelegateReadValueString<C>(ReadAttributeThreadSafeText);
                        text = (string)comboBox.Invoke(d, new object[] { component }) ?? string.Empty;
                    }
                    else
                    {
                        // With no selection, SelectedItem is null and the empty string is kept.
                        // Otherwise the item's ToString is used, which for items that are not
                        // strings depends on the item's own type.
                        if (comboBox.SelectedItem != null)
                            text = comboBox.SelectedItem.ToString();
                    }
                    break;
                case "System.Windows.Forms.TextBox":
                    var textBox = (TextBox)Convert.ChangeType(component, typeof(C));
                    if (textBox.InvokeRequired)
                    {
                        SafeCallDelegateReadValueString<C> d = new SafeCallDelegateReadValueString<C>(ReadAttributeThreadSafeText);
                        text = (string)textBox.Invoke(d, new object[] { component }) ?? string.Empty;
                    }
                    else
                    {
                        if (textBox.Text != null)
                            text = textBox.Text;
                    }
                    break;
                case "System.Windows.Forms.Button":
                    var button = (Button)Convert.ChangeType(component, typeof(C));
                    if (button.InvokeRequired)
                    {
                        SafeCallDelegateReadValueString<C> d = new SafeCallDelegateReadValueString<C>(ReadAttributeThreadSafeText);
                        text = (string)button.Invoke(d, new object[] { component }) ?? string.Empty;
                    }
                    else
                    {
                        if (button.Text != null)
                            text = button.Text;
                    }
                    break;
            }
            return text;
        }

        /// <summary>
        /// Returns the row at the given index, or null during shutdown. The indexer unshares the
        /// row, so the returned instance belongs to that index alone. An index outside the
        /// rows collection throws.
        /// </summary>
        public static DataGridViewRow ReadAttributeThreadSafe(DataGridView view, int row)
        {
            // Stays null during shutdown, and that null is what the caller receives.
            DataGridViewRow rw = null;
            if (!ProgramShuttingDown)
                if (view.InvokeRequired)
                {
                    SafeCallDelegateReadDataGridViewRow d = new SafeCallDelegateReadDataGridViewRow(ReadAttributeThreadSafe);
                    // The row comes back from Invoke as object and is cast to DataGridViewRow. A
                    // row index outside the collection throws on the UI thread, and that exception
                    // surfaces here.
                    rw = (DataGridViewRow)view.Invoke(d, new object[] { view, row });
                }
                else
                {
                    rw = view.Rows[row];
                }
            return rw;
        }

        /// <summary>
        /// Returns Checked, or false during shutdown. The pattern test treats any Invoke result
        /// that is not a bool as false instead of throwing.
        /// </summary>
        public static bool ReadAttributeThreadSafeCheckBox(CheckBox checkBox)
        {
            bool result = false;
            if (!ProgramShuttingDown)
                if (checkBox.InvokeRequired)
                {
                    SafeCallDelegateReadCheckBox d = new SafeCallDelegateReadCheckBox(ReadAttributeThreadSafeCheckBox);
                    result = checkBox.Invoke(d, new object[] { checkBox }) is bool isChecked && isChecked;
                }
                else
                    result = checkBox.Checked;
            return result;
        }

        /// <summary>
        /// Works like the CheckBox read but for a RadioButton: Checked on the UI thread, or false
        /// during shutdown.
        /// </summary>
        public static bool ReadAttributeThreadSafeRadioButtonCheck(RadioButton radioButton)
        {
            bool result = false;
            if (!ProgramShuttingDown)
                if (radioButton.InvokeRequired)
                {
                    SafeCallDelegateReadRadioButtonChecked d = new SafeCallDelegateReadRadioButtonChecked(ReadAttributeThreadSafeRadioButtonCheck);
                    result = radioButton.Invoke(d, new object[] { radioButton }) is bool isChecked && isChecked;
                }
                else
                    result = radioButton.Checked;
            return result;
        }

        /// <summary>
        /// Returns the picker's Value, or the current local time during shutdown. Since that
        /// fallback is an ordinary DateTime, a caller cannot tell a shutdown read from a real
        /// value.
        /// </summary>
        public static DateTime ReadAttributeThreadSafeDateTimePicker(DateTimePicker dateTimePicker)
        {
            DateTime result = DateTime.Now;
            if (!ProgramShuttingDown)
                if (dateTimePicker.InvokeRequired)
                {
                    SafeCallDelegateReadDateTimePicker d = new SafeCallDelegateReadDateTimePicker(ReadAttributeThreadSafeDateTimePicker);
                    // The value is taken only when Invoke hands back a DateTime; otherwise result
                    // keeps its DateTime.Now default.
                    if (dateTimePicker.Invoke(d, new object[] { dateTimePicker }) is DateTime picked)
                        result = picked;
                }
                else
                    result = dateTimePicker.Value;
            return result;
        }

        /// <summary>
        /// These private delegate types give Control.Invoke a typed method to call. Each method
        /// that marshals by delegate wraps itself in the one whose parameters and return type match
        /// its own. Default values on delegate parameters play no part, since Invoke always passes
        /// a full argument array.
        /// </summary>
        private delegate void SafeCallDelegateAddItem(ComboBox comboBox, string text);
        private delegate void SafeCallDelegateButtonImageIndex(Button button, ImageList imageList, int value);
        private delegate void SafeCallDelegateCheckBoxCheck(CheckBox checkBox, bool value);
        private delegate void SafeCallDelegateClear<C>(ref C component);
        private delegate void SafeCallDelegateComboBoxIndex(ComboBox comboBox, int selectedIndex);
        private delegate void SafeCallDelegateComponentAttribute<C>(ref C component, AttributeValue value);
        private delegate void SafeCallDelegateComponentText<C>(ref C component, string text, bool append = false);
        private delegate void SafeCallDelegateComponentValue<C>(ref C component, float value, bool setMax);
        private delegate void SafeCallDelegateDataGridView(DataGridView dataGridView, DataGridViewCommands command, string data);
        private delegate void SafeCallDelegateDateTimePicker(DateTimePicker dateTimePicker, DateTime dateTime);
        private delegate void SafeCallDelegateFocus<C>(ref C component);
        private delegate void SafeCallDelegateForeBackColors<C>(ref C component, Color foreColor, Color backColor);
        private delegate void SafeCallDelegateFormShow(Form form, bool show, bool brintToFront);
        private delegate void SafeCallDelegateImageIndex(PictureBox pictureBox, ImageList imageList, int value);
        private delegate void SafeCallDelegateLimitTextBoxLength(TextBox textBox, int MaxTextBoxLength, int TextBoxLinesToTrim);
        private delegate void SafeCallDelegateLogText(string text, bool clearLog);
        private delegate void SafeCallDelegateMaximumMinimum<C>(ref C component, float maxValue, int divisions, float minValue);
        private delegate void SafeCallDelegateNumericUpDownValue(NumericUpDown numeric, decimal value, bool setMax = false);
        private delegate void SafeCallDelegateProgressBarValue(ProgressBar bar, int value);
        private delegate void SafeCallDelegateRadioButtonCheck(RadioButton radioButton, bool value);
        /// <summary>
        /// The read delegates have return types so that Invoke can pass the wrapped method's result
        /// back to the calling thread as an object for the caller to cast.
        /// </summary>
        private delegate bool SafeCallDelegateReadCheckBox(CheckBox checkBox);
        private delegate DataGridViewRow SafeCallDelegateReadDataGridViewRow(DataGridView view, int row);
        private delegate DateTime SafeCallDelegateReadDateTimePicker(DateTimePicker dateTimePicker);
        private delegate bool SafeCallDelegateReadRadioButtonChecked(RadioButton radioButton);
        private delegate string SafeCallDelegateReadValueString<C>(ref C component);
        private delegate string SafeCallDelegateReadValueText<C>(ref C component);
        private delegate double SafeCallDelegateReadValue<C>(ref C component);
        private delegate void SafeCallDelegateSelectTab(TabControl tabControl, TabPage tabPage);
        private delegate void SafeCallDelegateSelected(ComboBox comboBox, string text);
        private delegate void SafeCallDelegateTextAlign(TextBox textBox, HorizontalAlignment alignment);
    }
}
