/*
 * Collects a backup password, or takes one already given, and passes it to caller-supplied work
 * together with a progress reporter and a cancellation token, then shows progress and the outcome.
 * The static entry points set private fields before the window is shown, and
 * FormBackupProgress_Shown reads them once to choose between starting at once, filling in a given
 * password, or loading the remembered one. StartWorkAsync creates _cancel, and the start, forget
 * and cancel handlers treat a non-null _cancel as "work is running". Saved, Safeguarded, Restored
 * and Cancelled close the window; any other outcome leaves it open, and FinishIdle re-enables the
 * inputs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Properties;
using PrineZo.UI;
namespace PrineZo
{
    /// <summary>
    /// A small window that sits in front while a backup runs. It asks for the backup password,
    /// keeps the remembered password when that is asked for, and shows how far the work has got.
    /// Escape, the red Help button and the header mnemonic all reach the right place.
    /// </summary>
    public partial class FormBackupProgress : Form
    {
        /// <summary>
        /// Caller-supplied backup work. It receives the password, a reporter bound to
        /// UpdateProgress and the token of _cancel, and returns the outcome stored in Result.
        /// </summary>
        private Func<string, IProgress<BackupProgress>, CancellationToken, Task<BackupWorkResult>> _work;
        /// <summary>
        /// Set when StartWorkAsync begins work and cleared by FinishIdle. While it is set, Start
        /// and Forget do nothing and Cancel requests cancellation instead of closing.
        /// </summary>
        private CancellationTokenSource _cancel;
        /// <summary>
        /// Set only by RunWithPassword. The Shown handler clears it and starts work with its value,
        /// without showing the password boxes.
        /// </summary>
        private string _knownPassword;
        /// <summary>
        /// Set only by PromptThenRun. It is read once in the Shown handler, where an empty value
        /// falls back to the remembered password.
        /// </summary>
        private string _prefill;
        /// <summary>
        /// When true, Shown, Start and Forget return at once, and Cancel closes without setting
        /// Result.
        /// </summary>
        private bool _sample;

        /// <summary>The outcome, readable once the window has closed.</summary>
        public BackupWorkResult Result { get; private set; }

        public FormBackupProgress()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            SecretEye.Bind(this, new RockPillButton[] { ButtonShowPassword, ButtonShowConfirm });
            ProgressBarWork.Minimum = 0;
            // The range is fixed at 0 to 100 because UpdateProgress turns Completed and Total into
            // a percentage and clamps it to this range.
            ProgressBarWork.Maximum = 100;
        }

        /// <summary>
        /// The password is asked for on screen; <paramref name="work"/> does the backup with it.
        /// </summary>
        public static BackupWorkResult Run(Form owner,
            Func<string, IProgress<BackupProgress>, CancellationToken, Task<BackupWorkResult>> work)
        {
            using FormBackupProgress form = new();
            form._work = work;
            OwnedDialog.Show(owner, form);
            // Result is read after OwnedDialog.Show returns. If nothing set it, the caller gets
            // Cancelled with an empty detail.
            return form.Result ?? BackupWorkResult.Make(BackupWorkKind.Cancelled, string.Empty, null, null);
        }

        /// <summary>
        /// The window that runs with a password already chosen, with no password boxes.
        /// </summary>
        public static BackupWorkResult RunWithPassword(Form owner, string password,
            Func<string, IProgress<BackupProgress>, CancellationToken, Task<BackupWorkResult>> work,
            string? title = null)
        {
            using FormBackupProgress form = new();
            form._work = work;
            form._knownPassword = password;
            if (!string.IsNullOrWhiteSpace(title))
            {
                form.Text = title;
                form.LabelHeader.Text = title;
            }

            // Hides every entry control, including Start and Forget, so the only way work begins
            // is the Shown handler using _knownPassword. Cancel and Help stay visible.
            form.TextBoxPassword.Visible = false;
            form.TextBoxConfirm.Visible = false;
            form.LabelPassword.Visible = false;
            form.LabelConfirm.Visible = false;
            form.CheckBoxRemember.Visible = false;
            form.LabelWriteDown.Visible = false;
            form.ButtonStart.Visible = false;
            form.ButtonForget.Visible = false;
            form.ButtonShowPassword.Visible = false;
            form.ButtonShowConfirm.Visible = false;
            OwnedDialog.Show(owner, form);
            return form.Result ?? BackupWorkResult.Make(BackupWorkKind.Cancelled, string.Empty, null, null);
        }

        /// <summary>
        /// The window with the password boxes showing and the given password already
        /// filled in. The password is still read and confirmed on screen.
        /// </summary>
        public static BackupWorkResult PromptThenRun(Form owner, string password,
            Func<string, IProgress<BackupProgress>, CancellationToken, Task<BackupWorkResult>> work,
            string? title = null)
        {
            using FormBackupProgress form = new();
            form._work = work;
            // A null password becomes empty, so Shown still takes the prefill branch rather than
            // the plain Run path, and from there reads the remembered password.
            form._prefill = password ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(title))
            {
                form.Text = title;
                form.LabelHeader.Text = title;
            }

            OwnedDialog.Show(owner, form);
            return form.Result ?? BackupWorkResult.Make(BackupWorkKind.Cancelled, string.Empty, null, null);
        }

        /// <summary>The screenshot sample only. No work runs and nothing happens when a button is pressed.</summary>
        public static void ShowSample(Form owner)
        {
            FormBackupProgress form = new();
            form._sample = true;
            form.LabelStatus.Text = Strings.Backup_Working;
            // The bar is set to 40 out of 0 to 100 so the sample shows a partly filled bar.
            form.ProgressBarWork.Value = 40;
            ScreenshotSampleWindow.Show(form, owner);
        }

        private void FormBackupProgress_Shown(object? sender, EventArgs e)
        {
            if (_sample)
            {
                return;
            }

            // A known password is checked before a prefill, and a prefill before the plain
            // remembered-password path. Each field is cleared before use, so it is not kept once
            // handed on.
            if (_knownPassword is not null)
            {
                string known = _knownPassword;
                _knownPassword = null;
                // The task is discarded here; exceptions inside StartWorkAsync are caught there.
                _ = StartWorkAsync(known);
                return;
            }

            if (_prefill is not null)
            {
                string prefilled = _prefill;
                _prefill = null;
                if (prefilled.Length > 0)
                {
                    TextBoxPassword.Text = prefilled;
                    TextBoxConfirm.Text = prefilled;
                    // For a given password, StartsChecked gets true as its second argument.
                    // PrefillSavedPassword passes whether a saved password was actually read.
                    CheckBoxRemember.Checked =
                        BackupPasswordMemory.StartsChecked(BackupPasswordMemory.ScheduleEnabled(), true);
                }
                else
                {
                    PrefillSavedPassword();
                }

                ActiveControl = TextBoxPassword;
                TextBoxPassword.Focus();
                return;
            }

            PrefillSavedPassword();
            ActiveControl = TextBoxPassword;
            TextBoxPassword.Focus();
        }

        /// <summary>
        /// Put the remembered password in both boxes and set the checkbox for the right reason.
        /// </summary>
        private void PrefillSavedPassword()
        {
            string saved = BackupPasswordMemory.ReadActive();
            bool scheduled = BackupPasswordMemory.ScheduleEnabled();
            // An empty saved value leaves both boxes as they are, but the checkbox is still set
            // from StartsChecked.
            if (saved.Length > 0)
            {
                TextBoxPassword.Text = saved;
                TextBoxConfirm.Text = saved;
            }

            CheckBoxRemember.Checked = BackupPasswordMemory.StartsChecked(scheduled, saved.Length > 0);
        }

        private async void ButtonStart_Click(object? sender, EventArgs e)
        {
            // A non-null _cancel means work is already running, so repeated clicks do nothing.
            if (_sample || _work is null || _cancel is not null)
            {
                return;
            }

            if (TextBoxPassword.Text.Length == 0)
            {
                LabelStatus.Text = Strings.Backup_PasswordNeeded;
                ActiveControl = TextBoxPassword;
                return;
            }

            // Ordinal comparison requires the two boxes to match character for character, with no
            // case or culture folding.
            if (!string.Equals(TextBoxPassword.Text, TextBoxConfirm.Text, StringComparison.Ordinal))
            {
                LabelStatus.Text = Strings.Backup_PasswordMismatch;
                ActiveControl = TextBoxConfirm;
                return;
            }

            string password = TextBoxPassword.Text;
            // The password is kept or dropped according to the checkbox before any work starts. If
            // that fails, work never begins and both boxes keep their text so the user can try
            // again.
            if (!BackupPasswordMemory.TryKeep(CheckBoxRemember.Checked, password))
            {
                LabelStatus.Text = Strings.Backup_Failed;
                return;
            }

            // Both boxes are emptied before awaiting, so the password is no longer shown while
            // work runs. A failed run later re-enables them empty.
            TextBoxPassword.Text = string.Empty;
            TextBoxConfirm.Text = string.Empty;
            await StartWorkAsync(password);
        }

        private void ButtonForget_Click(object? sender, EventArgs e)
        {
            if (_sample || _cancel is not null)
            {
                return;
            }

            // When TryForget fails, the boxes and the checkbox are left untouched.
            if (!BackupPasswordMemory.TryForget())
            {
                LabelStatus.Text = Strings.Backup_Failed;
                return;
            }

            TextBoxPassword.Text = string.Empty;
            TextBoxConfirm.Text = string.Empty;
            CheckBoxRemember.Checked = false;
            LabelStatus.Text = Strings.Backup_PasswordForgotten;
            ActiveControl = TextBoxPassword;
        }

        private async Task StartWorkAsync(string password)
        {
            // This repeats the busy check because the Shown handler calls this method directly,
            // without going through ButtonStart_Click.
            if (_work is null || _cancel is not null)
            {
                return;
            }

            // ButtonCancel is left enabled so the running work can be cancelled.
            TextBoxPassword.Enabled = false;
            TextBoxConfirm.Enabled = false;
            CheckBoxRemember.Enabled = false;
            ButtonStart.Enabled = false;
            ButtonForget.Enabled = false;
            LabelStatus.Text = Strings.Backup_Working;

            _cancel = new CancellationTokenSource();
            // Created on the UI thread, so reports are posted back to it and UpdateProgress can
            // touch controls.
            Progress<BackupProgress> progress = new(UpdateProgress);
            try
            {
                Result = await _work(password, progress, _cancel.Token);
                // The window may have been closed and disposed while the work was running.
                if (IsDisposed)
                {
                    return;
                }

                LabelStatus.Text = Sentence(Result);
                // Success kinds close with OK and Cancelled closes with Cancel. Other kinds, such
                // as VerifyFailed or Failed, keep the window open with Sentence's text and let the
                // user start again.
                if (Result.Kind is BackupWorkKind.Saved or BackupWorkKind.Safeguarded
                    or BackupWorkKind.Restored)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }

                if (Result.Kind == BackupWorkKind.Cancelled)
                {
                    DialogResult = DialogResult.Cancel;
                    Close();
                    return;
                }

                FinishIdle();
            }
            catch (Exception ex)
            {
                // Any exception from the work is turned into a Failed result, and the window stays
                // open for another try.
                SimpleFileLogger.WriteWarning("Website backup: the backup window did not finish.", ex);
                Result = BackupWorkResult.Make(BackupWorkKind.Failed, string.Empty, null, null);
                LabelStatus.Text = Strings.Backup_Failed;
                FinishIdle();
            }
        }

        private void ButtonShowSecret_Click(object? sender, EventArgs e)
        {
            // The designer sets Tag to the name of the text box this button toggles.
            if (sender is not Button button || button.Tag is not string name)
            {
                return;
            }

            // Searching nested controls is needed because the text boxes sit inside CardProgress,
            // not directly on the form.
            Control[] found = Controls.Find(name, true);
            if (found.Length == 0 || found[0] is not TextBox box)
            {
                return;
            }

            // A box counts as masked if either masking property is on. Revealing clears both, and
            // hiding sets both.
            bool hidden = box.UseSystemPasswordChar || box.PasswordChar != '\0';
            if (hidden)
            {
                box.UseSystemPasswordChar = false;
                box.PasswordChar = '\0';
            }
            else
            {
                box.PasswordChar = '●';
                box.UseSystemPasswordChar = true;
            }

            if (button is RockPillButton eye)
            {
                // Passes true when the box has just become masked and false when it has just been
                // revealed.
                SecretEye.Show(eye, !hidden);
            }
        }

        private void ButtonHelp_Click(object? sender, EventArgs e)
        {
            HelpForms.FormGeneralHelp.Show(this, Text, Strings.BackupProgress_HelpBody,
                "Database backup", null, null);
        }

        private void FinishIdle()
        {
            // Clearing _cancel is what lets Start, Forget and a later run proceed again. The style
            // reset undoes a marquee left by a website phase.
            _cancel?.Dispose();
            _cancel = null;
            if (ProgressBarWork.Style != ProgressBarStyle.Continuous)
            {
                ProgressBarWork.Style = ProgressBarStyle.Continuous;
            }

            ButtonCancel.Enabled = true;
            TextBoxPassword.Enabled = true;
            TextBoxConfirm.Enabled = true;
            CheckBoxRemember.Enabled = true;
            ButtonStart.Enabled = true;
            ButtonForget.Enabled = true;
            ButtonShowPassword.Enabled = true;
            ButtonShowConfirm.Enabled = true;
        }

        private void ButtonCancel_Click(object? sender, EventArgs e)
        {
            if (_sample)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            // With no work running, Cancel records a Cancelled result and closes.
            if (_cancel is null)
            {
                Result = BackupWorkResult.Make(BackupWorkKind.Cancelled, string.Empty, null, null);
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            // With work running, cancellation is only requested here. StartWorkAsync closes the
            // window if the work returns Cancelled; any other kind goes to FinishIdle, which
            // re-enables this button.
            ButtonCancel.Enabled = false;
            LabelStatus.Text = Strings.Backup_Cancelling;
            _cancel.Cancel();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Covers the case where the window closes while _cancel is still set: the running work
            // is asked to stop before the source is released.
            _cancel?.Cancel();
            _cancel?.Dispose();
            base.OnFormClosed(e);
        }

        private void UpdateProgress(BackupProgress progress)
        {
            if (IsDisposed)
            {
                return;
            }

            // A website phase with no total has unknown length, so the bar switches to marquee and
            // its Value is left alone.
            if (progress.Phase == "website" && progress.Total <= 0)
            {
                if (ProgressBarWork.Style != ProgressBarStyle.Marquee)
                {
                    ProgressBarWork.Style = ProgressBarStyle.Marquee;
                }

                LabelStatus.Text = progress.Detail.Length > 0 ? progress.Detail : Strings.WebsiteBackup_Working;
                return;
            }

            if (ProgressBarWork.Style != ProgressBarStyle.Continuous)
            {
                ProgressBarWork.Style = ProgressBarStyle.Continuous;
            }

            // Rounding example: Completed 3 of Total 8 gives 37.5, which Math.Round sends to the
            // even value 38. Completed 9 of Total 8 gives 113, which the clamp caps at 100. A zero
            // or negative Total keeps the current value.
            int value = progress.Total <= 0
                ? ProgressBarWork.Value
                : (int)Math.Round(100.0 * progress.Completed / progress.Total);
            ProgressBarWork.Value = Math.Clamp(value, 0, 100);
            if (progress.Phase == "website")
            {
                LabelStatus.Text = progress.Detail.Length > 0 ? progress.Detail : Strings.WebsiteBackup_Working;
                return;
            }

            LabelStatus.Text = progress.Phase switch
            {
                "verify" => Strings.Backup_Verifying,
                "safety" => Strings.Backup_SafetyWorking,
                "restore" => Strings.Backup_RestoreWorking,
                _ => Strings.Backup_Working,
            };
            // In the rows phase, a non-empty Detail replaces the generic text with a formatted
            // line built from Detail, Completed and Total, in that order.
            if (progress.Detail.Length > 0 && progress.Phase == "rows")
            {
                LabelStatus.Text = string.Format(Strings.Backup_TableProgress,
                    progress.Detail, progress.Completed, progress.Total);
            }
        }

        private static string Sentence(BackupWorkResult result)
        {
            // Only Saved, Cancelled and VerifyFailed get fixed text; every other kind, Safeguarded
            // and Restored included, takes the default branch. There a Detail starting with
            // "code:" is turned into text by BackupLog.DetailText, an empty Detail gives the bare
            // failure text, and anything else is appended to it.
            return result.Kind switch
            {
                BackupWorkKind.Saved => Strings.Backup_Saved,
                BackupWorkKind.Cancelled => Strings.Backup_Cancelled,
                BackupWorkKind.VerifyFailed => Strings.Backup_VerifyFailed,
                _ => result.Detail.StartsWith("code:", StringComparison.Ordinal)
                    ? BackupLog.DetailText(result.Detail)
                    : result.Detail.Length == 0 ? Strings.Backup_Failed : $"{Strings.Backup_Failed} {result.Detail}",
            };
        }
    }
}
