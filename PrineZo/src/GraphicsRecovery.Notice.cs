using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Says, once, that video is software for the rest of this session: one quiet
    /// line near the bottom of the window the operator is watching.
    /// </summary>
    public static class GraphicsRecoveryNotice
    {
        /// <summary>
        /// The main window shows its own note. Any other window in front that is not
        /// an audience output gets a note placed over its lower edge.
        /// </summary>
        public static void Show()
        {
            try
            {
                Form? workspace = null;
                Form? watched = null;
                foreach (Form open in Application.OpenForms)
                {
                    // Disposed forms are still in OpenForms briefly and must not be picked.
                    if (open.IsDisposed) continue;
                    if (open is PrineZoMain) workspace = open;
                    // Only the active form counts, and never an audience output, so the
                    // congregation never sees the note.
                    if (ReferenceEquals(open, Form.ActiveForm) && !IsAudience(open)) watched = open;
                }

                // The main window always gets its own note, even when another window is active.
                if (workspace is PrineZoMain main && !main.IsDisposed) main.ShowGraphicsRecoveryNote();
                // The main window already has its note, and a note window never gets a note on top
                // of itself.
                if (watched == null || watched is PrineZoMain || watched is FormGraphicsRecoveryNote) return;

                ShowBeside(watched);
            }
            catch (Exception ex)
            {
                // A note nobody reads must never be the thing that fails a service.
                SimpleFileLogger.LogWarning("The graphics recovery note could not be shown. " + ex.Message, null);
            }
        }

        private static bool IsAudience(Form form)
        {
            var name = form.GetType().Name;
            // Matched by type name, so a renamed audience form would start receiving notes.
            return name == "FormPresenterOutput" || name == "FormStageDisplay";
        }

        private static void ShowBeside(Form owner)
        {
            // One note is the whole record; a second one is just repetition.
            foreach (Form open in Application.OpenForms)
            {
                // Checked before marshalling and again after, since the invoked call re-enters
                // here.
                if (open is FormGraphicsRecoveryNote && !open.IsDisposed) return;
            }

            if (owner.InvokeRequired)
            {
                // Forms must be created on the owner's UI thread; the report can come from any
                // thread.
                owner.BeginInvoke(new Action(() => ShowBeside(owner)));
                return;
            }

            try
            {
                PlaceBeside(owner);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The graphics recovery note could not be shown. " + ex.Message, null);
            }
        }

        private static void PlaceBeside(Form owner)
        {
            var note = new FormGraphicsRecoveryNote();
            var frame = owner.Bounds;
            // Width is the owner's width less a 24 px margin each side, held between 320 and 720;
            // a 1000 px window gives 720, a 300 px window gives 320.
            var width = Math.Min(720, Math.Max(320, frame.Width - 48));
            note.Size = new Size(width, 52);
            // A note wider than the owner starts at its left edge instead of a negative offset.
            var left = frame.Left + Math.Max(0, (frame.Width - width) / 2);
            var top = frame.Bottom - note.Height - 24;
            var area = DialogScreenHost.WorkingArea(owner, note);
            // Clamped so the note stays fully on the owner's screen even when the owner sits
            // partly off it.
            left = Math.Max(area.Left, Math.Min(left, area.Right - note.Width));
            top = Math.Max(area.Top, Math.Min(top, area.Bottom - note.Height));
            note.Location = new Point(left, top);

            OwnedDialog.ShowOwnedInFront(owner, note);
        }
    }

    /// <summary>
    /// Plain, not glassy: a sentence the operator must read in a glance.
    /// A click dismisses it early; on its own the window closes on a timer.
    /// </summary>
    public sealed class FormGraphicsRecoveryNote : Form
    {
        public FormGraphicsRecoveryNote()
        {
            Name = "FormGraphicsRecoveryNote";
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackColor = Color.FromArgb(0xFF, 0xEC, 0x3B);
            ForeColor = Color.Black;
            Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);

            var note = new Label
            {
                Name = "LabelGraphicsRecoveryNote",
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(0xFF, 0xEC, 0x3B),
                ForeColor = Color.Black,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(12, 4, 12, 4),
                Cursor = Cursors.Hand,
                Text = Strings.Get("Graphics_RecoveryNotice")
            };
            PrineZo.UI.LorleVelToolTips.Set(note, "Graphics_RecoveryNotice_ToolTip", false);
            note.Click += (_, _) => Close();
            Controls.Add(note);

            // 20 seconds; the timer is stopped first so a slow Close cannot be re-entered by
            // another tick.
            var life = new System.Windows.Forms.Timer { Interval = 20000 };
            life.Tick += (_, _) => { life.Stop(); if (!IsDisposed) Close(); };
            life.Start();
            // A click can close the note before the timer fires; the timer is disposed either way.
            FormClosed += (_, _) => life.Dispose();
        }
    }
}
