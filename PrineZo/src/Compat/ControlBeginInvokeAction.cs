namespace System.Windows.Forms;

/// <summary>net48 lacks Control.BeginInvoke(Action), which lets an anonymous method be passed as it stands.</summary>
internal static class ControlBeginInvokeAction
{
    extension(Control control)
    {
        public IAsyncResult BeginInvoke(Action method) => control.BeginInvoke((Delegate)method);
    }
}
