/*
 * DataGridViewCommands starts at 1, so its default value 0 names no member.
 */
namespace ThreadSafeControls;

public enum AttributeValue { Disabled, Enabled, Invisible, Visible, VisibleDisabled, VisibleEnabled, Select }
public enum DataGridViewCommands { ClearRows = 1, AddRow = 2, AddScrollBars = 3 }
