using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Shows message boxes and dialogs over a form that can own them (see
    /// <see cref="ModalDialogOwner"/>), on that form's thread, so a dialog never opens behind the
    /// window that asked for it or over a hidden, disabled or closed one.
    /// </summary>
    public static class OwnedDialog
    {
        public static DialogResult ShowMessage(string text)
        {
            return ShowMessage(null, text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult ShowMessage(string text, string caption)
        {
            return ShowMessage(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons)
        {
            return ShowMessage(null, text, caption, buttons, MessageBoxIcon.None);
        }

        public static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            return ShowMessage(null, text, caption, buttons, icon);
        }

        public static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return ShowMessage(null, text, caption, buttons, icon, defaultButton);
        }

        public static DialogResult ShowMessage(IWin32Window owner, string text, string caption)
        {
            return ShowMessage(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult ShowMessage(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
        {
            return ShowMessage(owner, text, caption, buttons, MessageBoxIcon.None);
        }

        public static DialogResult ShowMessage(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return ShowMessage(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult ShowMessage(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            Form form = OwnerFor(owner);
            if (form != null && form.InvokeRequired)
            {
                return (DialogResult)form.Invoke(new Func<DialogResult>(
                    () => ShowMessage(form, text, caption, buttons, icon, defaultButton)));
            }
            return form != null
                ? MessageBox.Show(form, text ?? string.Empty, caption ?? string.Empty, buttons, icon, defaultButton)
                : MessageBox.Show(text ?? string.Empty, caption ?? string.Empty, buttons, icon, defaultButton);
        }

        /// <summary>Modal, owned by the given window (or the best one open), brought to the front.</summary>
        public static DialogResult ShowDialogInFront(IWin32Window owner, Form dialog)
        {
            return ShowModal(owner, dialog, true);
        }

        /// <summary>Modal, owned by the given window (or the best one open).</summary>
        public static DialogResult Show(IWin32Window owner, Form dialog)
        {
            return ShowModal(owner, dialog, false);
        }

        public static DialogResult ShowForOwner(IWin32Window owner, Form dialog)
        {
            return ShowModal(owner, dialog, false);
        }

        public static DialogResult ShowFront(IWin32Window owner, Form dialog)
        {
            return ShowModal(owner, dialog, true);
        }

        /// <summary>
        /// For a UI thread that no longer answers: the dialog runs on the calling thread with no
        /// owner, on top of every window.
        /// </summary>
        public static DialogResult ShowAboveFrozenUi(Form dialog)
        {
            if (dialog == null || dialog.IsDisposed)
            {
                return DialogResult.Cancel;
            }
            dialog.TopMost = true;
            dialog.StartPosition = FormStartPosition.CenterScreen;
            return dialog.ShowDialog();
        }

        public static DialogResult ShowFileDialog(IWin32Window owner, CommonDialog dialog)
        {
            if (dialog == null)
            {
                return DialogResult.Cancel;
            }
            Form form = OwnerFor(owner);
            if (form != null && form.InvokeRequired)
            {
                return (DialogResult)form.Invoke(new Func<DialogResult>(() => ShowFileDialog(form, dialog)));
            }
            return form != null ? dialog.ShowDialog(form) : dialog.ShowDialog();
        }

        /// <summary>Modeless, owned by the given window, in front of it.</summary>
        public static void ShowOwnedInFront(IWin32Window owner, Form form)
        {
            if (form == null || form.IsDisposed)
            {
                return;
            }
            ShowModeless(owner, form);
            form.BringToFront();
            form.Activate();
        }

        /// <summary>
        /// For a program's one shared window: a user's close only hides it, so the same window is
        /// shown again later. True when the close was turned into Hide; other close reasons, and
        /// any other instance of the window, close normally.
        /// </summary>
        public static bool HideOnUserClose(Form form, Form? shared, FormClosingEventArgs e)
        {
            if (e.CloseReason != CloseReason.UserClosing || !ReferenceEquals(form, shared))
            {
                return false;
            }
            e.Cancel = true;
            form.Hide();
            return true;
        }

        /// <summary>Modeless, owned by the given window, without taking the focus.</summary>
        public static void ShowNoActivate(IWin32Window owner, Form form)
        {
            if (form == null || form.IsDisposed)
            {
                return;
            }
            ShowModeless(owner, form);
        }

        /// <summary>
        /// A question with buttons of the caller's own wording. Returns the text of the button
        /// chosen; closing the window counts as the last button.
        /// </summary>
        public static string ShowChoice(IWin32Window owner, string text, string caption, params string[] choices)
        {
            if (choices == null || choices.Length == 0)
            {
                choices = new[] { "OK" };
            }
            string answer = choices[choices.Length - 1];
            using (Form dialog = new Form())
            {
                dialog.Text = caption ?? string.Empty;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.MinimizeBox = false;
                dialog.MaximizeBox = false;
                dialog.ShowInTaskbar = false;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ClientSize = new Size(460, 150);
                Label label = new Label
                {
                    Text = text ?? string.Empty,
                    Location = new Point(16, 16),
                    Size = new Size(428, 72)
                };
                dialog.Controls.Add(label);
                int right = dialog.ClientSize.Width - 16;
                for (int index = choices.Length - 1; index >= 0; index--)
                {
                    string choice = choices[index];
                    Button button = new Button { Text = choice, AutoSize = true, Height = 30 };
                    button.Width = Math.Max(96, TextRenderer.MeasureText(choice, button.Font).Width + 24);
                    button.Location = new Point(right - button.Width, 104);
                    right = button.Left - 8;
                    button.Click += delegate
                    {
                        answer = choice;
                        dialog.DialogResult = DialogResult.OK;
                    };
                    dialog.Controls.Add(button);
                    if (index == 0)
                    {
                        dialog.AcceptButton = button;
                    }
                }
                ShowModal(owner, dialog, true);
            }
            return answer;
        }

        private static DialogResult ShowModal(IWin32Window owner, Form dialog, bool inFront)
        {
            if (dialog == null || dialog.IsDisposed)
            {
                return DialogResult.Cancel;
            }
            Form form = OwnerFor(owner);
            if (form == dialog)
            {
                form = null;
            }
            if (form != null && form.InvokeRequired)
            {
                return (DialogResult)form.Invoke(new Func<DialogResult>(() => ShowModal(form, dialog, inFront)));
            }
            if (dialog.Visible)
            {
                // A form already on screen cannot become modal; bring it forward instead.
                dialog.BringToFront();
                dialog.Activate();
                return DialogResult.None;
            }
            if (inFront && form == null)
            {
                dialog.StartPosition = FormStartPosition.CenterScreen;
                dialog.Shown += BringForward;
            }
            bool centred = form != null && dialog.StartPosition == FormStartPosition.CenterParent;
            // Mono's ShowDialog clears Enabled on every open form, hidden shared ones and the dialog
            // itself too, and gives it back only if the dialog closes, not hides; Windows leaves
            // Enabled as it was. The dialog is enabled to open and once on screen, where it is also
            // put in front (Mono shows a shared window again at its old place, behind later ones).
            Form[] usable = Application.OpenForms.Cast<Form>().Where(open => open.Enabled).ToArray();
            EventHandler enable = (_, _) => { if (dialog.Visible) { dialog.Enabled = true; dialog.BeginInvoke(new Action(dialog.BringToFront)); } };
            dialog.Enabled = true;
            dialog.VisibleChanged += enable;
            if (centred)
            {
                // Centred on the owner but kept inside the working area, as Windows does; Mono
                // would put a tall dialog's header above the screen.
                Rectangle area = DialogScreenHost.WorkingArea(form, dialog);
                dialog.StartPosition = FormStartPosition.Manual;
                dialog.Location = new Point(Math.Max(area.Left, Math.Min(form.Left + (form.Width - dialog.Width) / 2, area.Right - dialog.Width)),
                    Math.Max(area.Top, Math.Min(form.Top + (form.Height - dialog.Height) / 2, area.Bottom - dialog.Height)));
            }
            DialogResult result = form != null ? dialog.ShowDialog(form) : dialog.ShowDialog();
            dialog.VisibleChanged -= enable;
            if (centred && !dialog.IsDisposed) dialog.StartPosition = FormStartPosition.CenterParent;
            foreach (Form open in usable) if (!open.IsDisposed) open.Enabled = true;
            return result;
        }

        private static void ShowModeless(IWin32Window owner, Form form)
        {
            Form ownerForm = OwnerFor(owner);
            if (ownerForm == form)
            {
                ownerForm = null;
            }
            if (ownerForm != null && ownerForm.InvokeRequired)
            {
                ownerForm.Invoke(new Action(() => ShowModeless(ownerForm, form)));
                return;
            }
            if (form.Visible)
            {
                return;
            }
            if (ownerForm != null)
            {
                // Windows disposes owned forms with their owner. Mono keeps them, and a hidden one
                // (a shared window whose Close only hides it) then never shows under a new owner.
                if (form.Owner != ownerForm) ownerForm.Disposed += (_, _) => { if (form.Owner == null || form.Owner == ownerForm) form.Dispose(); };
                form.Show(ownerForm);
            }
            else
            {
                form.Show();
            }
        }

        private static void BringForward(object sender, EventArgs e)
        {
            Form form = (Form)sender;
            form.Shown -= BringForward;
            form.BringToFront();
            form.Activate();
        }

        // The form that will own a dialog: the given window's form if it can own one, otherwise
        // the active or last usable open form. Null when none is open.
        private static Form OwnerFor(IWin32Window owner)
        {
            Form form = owner as Form ?? (owner as Control)?.FindForm();
            if (form != null && form.IsDisposed)
            {
                form = null;
            }
            if (form == null)
            {
                try
                {
                    form = Form.ActiveForm;
                }
                catch (InvalidOperationException)
                {
                    form = null;
                }
                if (form == null || form.IsDisposed || form.InvokeRequired)
                {
                    return null;
                }
            }
            if (form.InvokeRequired)
            {
                return form;
            }
            Form resolved = ModalDialogOwner.Resolve(form);
            return resolved != null && !resolved.IsDisposed && resolved.Visible ? resolved : null;
        }
    }
}
