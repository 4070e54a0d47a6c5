/*
 * Fetches the latest PowerPoint decks from up to two mailboxes, then picks the newest .pptx in
 * each of three configured folders. It opens them in one PowerPoint instance at cascaded screen
 * positions, brings each window forward and sends F5 to start its slide show, then closes the
 * form. The PowerPoint application and its PowerPointSta are kept in the form's _livePowerPointApp
 * and _livePowerPointSta fields, and the acquire and open steps both take that same PowerPointSta.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormLiveStream : Form
    {
        /// <summary>
        /// Callback signature for the Win32 EnumWindows enumeration: returning true moves on to the
        /// next top-level window and false stops the enumeration.
        /// </summary>
        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        /// <summary>
        /// Sequential layout makes the fields marshal in the Win32 RECT order Left, Top, Right,
        /// Bottom; width is Right minus Left.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Downloads the latest PowerPoint decks from the Forms and church mailboxes,
        /// then opens announcements → prayer → sermon from the Settings paths and starts each slide show,
        /// using one <see cref="PowerPointSta"/> for all Interop calls on this instance.
        /// </summary>
        private async void ButtonOpenPowerPoints_Click(object sender, EventArgs e)
        {
            // The Forms mailbox is downloaded first; when the church mailbox has the same address
            // and the Forms one was fetched, it is skipped below, so one mailbox is never fetched twice.
            var pptMailbox = FormsMailboxLogin.ForActiveChurch();
            if (pptMailbox.IsReady)
            {
                await DownloadLatestPowerPointsFromEmailAsync(pptMailbox.Address, pptMailbox.Password, LiveStreamMailboxRole.Forms);
            }
            var live = LiveStreamPptMailbox.Current();
            SimpleFileLogger.LogInfo(live.Describe());
            // An empty church address skips that download. The missing-mailbox message appears
            // only when the Forms mailbox was not ready either, and in that case nothing is
            // downloaded at all.
            if (live.Address.Length == 0)
            {
                SimpleFileLogger.LogWarning("Open PowerPoints: no church mailbox address is set, so that download was skipped.");
                if (!pptMailbox.IsReady)
                    OwnedDialog.ShowMessage(this, Strings.Get("LiveStream_PptMailboxMissing"), "Live Stream", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (!pptMailbox.IsReady || !string.Equals(live.Address, pptMailbox.Address, StringComparison.OrdinalIgnoreCase))
            {
                // Addresses that differ only in letter case count as the same mailbox, so the
                // church download runs only when the Forms download did not happen or the
                // addresses really differ.
                await DownloadLatestPowerPointsFromEmailAsync(live.Address, live.Password, LiveStreamMailboxRole.Church);
            }

            // The form may have been closed during the downloads; returning here keeps the steps
            // below from touching disposed controls.
            if (IsDisposed) return;

            ProgressBarOpenPowerPoints.Value += 5;
            await Task.Delay(250);

            ProgressBarOpenPowerPoints.Value += 5;
            TextBoxOpenPowerPoints.Text = $"Retrieving and sorting Prayer Requests PowerPoints...";
            await Task.Delay(500);
            string[] prayerFiles = Directory.GetFiles(FormApplicationSettings.Instance.UserSettings.PathToPrayerRequestsPowerPoints, "*.pptx");
            // The file with the newest last write time wins, and FirstOrDefault yields null when
            // the folder has no .pptx files; Directory.GetFiles throws if the configured folder
            // does not exist.
            var latestPrayerFile = prayerFiles.OrderByDescending(f => new FileInfo(f).LastWriteTime).FirstOrDefault();

            ProgressBarOpenPowerPoints.Value += 5;
            TextBoxOpenPowerPoints.Text = $"Retrieving and sorting Announcements PowerPoints...";
            await Task.Delay(500);
            string[] announcementFiles = Directory.GetFiles(FormApplicationSettings.Instance.UserSettings.PathToAnnouncementsPowerPoints, "*.pptx");
            var latestAnnouncementsFile = announcementFiles.OrderByDescending(f => new FileInfo(f).LastWriteTime).FirstOrDefault();

            ProgressBarOpenPowerPoints.Value += 5;
            TextBoxOpenPowerPoints.Text = $"Retrieving and sorting Sermon PowerPoints...";
            await Task.Delay(500);
            string[] sermonFiles = Directory.GetFiles(FormApplicationSettings.Instance.UserSettings.PathToSermonPowerPoints, "*.pptx");
            var latestSermonFile = sermonFiles.OrderByDescending(f => new FileInfo(f).LastWriteTime).FirstOrDefault();

            // Cascades: a little farther right each (+640px).
            var slideX = new[] { 960, 1600, 2240 };
            var slideY = new[] { 10, 10, 10 };
            var slideWidth = new[] { 650, 650, 650 };
            var slideHeight = new[] { 450, 450, 450 };
            // Collects one window handle per deck, in deck order, for the slide-show start loop
            // below.
            var wanted = new List<IntPtr>(3);
            // The tuple order sets the open order: announcements, then prayer, then sermon. The
            // sixth item is that position (1 to 3) and the last is the status text shown while it
            // opens; for example, the sermon deck goes at x 2240, y 10, size 650 by 450.
            var decks = new[]
            {
                (latestAnnouncementsFile!, slideX[0], slideY[0], slideWidth[0], slideHeight[0], 1, "Opening Announcements PowerPoint..."),
                (latestPrayerFile!,        slideX[1], slideY[1], slideWidth[1], slideHeight[1], 2, "Opening latest Prayer Requests PowerPoint..."),
                (latestSermonFile!,        slideX[2], slideY[2], slideWidth[2], slideHeight[2], 3, "Opening latest Sermon PowerPoint...")
            };

            bool toldBusy = false;
            bool freshStart = true;
            bool askedToCloseStuck = false;
            // Any earlier PowerPoint held by this form is released before a new PowerPointSta is
            // created, so the fields then refer to the one made for this click.
            ReleaseLivePowerPoint();
            _livePowerPointSta = new PowerPointSta();
            var ts = _livePowerPointSta;
            // freshStart is passed as a callback that reads the local when invoked. The result
            // supplies the application object and whether PowerPoint was started through the shell
            // instead, and every deck open receives that flag.
            PowerPointStart started = await AcquireLiveStreamPowerPointAsync(ts, () => freshStart);
            Application? powerPoint = started.App;
            _livePowerPointApp = powerPoint;
            bool shellLaunched = started.ShellFallback;
            foreach (var (file, x, y, w, h, order, statusText) in decks)
            {
                ProgressBarOpenPowerPoints.Value += 5;
                TextBoxOpenPowerPoints.Text = statusText;
                await Task.Delay(1000);
                // Each deck's handle is appended in open order; the callback updates the status
                // box and forces a repaint while a presentation is still starting.
                wanted.Add(await OpenPowerPointDeckAsync(ts, powerPoint!, file, x, y, w, h, order, shellLaunched, () =>
                {
                    TextBoxOpenPowerPoints.Text = $"Presentation still starting… {Path.GetFileName(file)}";
                    TextBoxOpenPowerPoints.Refresh();
                }));
            }

            // Only this local reference is dropped; _livePowerPointApp still holds the application
            // object.
            powerPoint = null;

            // Each step above adds 5, seven steps in all (35 past the starting value), before the
            // bar is set to 100.
            ProgressBarOpenPowerPoints.Value = 100;
            TextBoxOpenPowerPoints.Text = $"Cleaning up...";
            await Task.Delay(4000);

            // For each handle the window is brought forward, F5 is sent to start its slide show,
            // and the pauses give PowerPoint time to take focus and react; a zero handle is
            // skipped.
            foreach (IntPtr h in wanted)
            {
                if (h == IntPtr.Zero) continue;
                try
                {
                    SetForegroundWindow(h);
                    await Task.Delay(600);
                    SendKeys.SendWait("{F5}");
                    await Task.Delay(800);
                }
                catch (Exception)
                {
                    // A failure on one window shows this prompt, and the loop then goes on with
                    // the next handle.
                    PrineZoMain.Instance.PromptForResponse("PowerPoint Slideshow", "A PowerPoint slideshow could not be started.", "Continue");
                }
            }

            await Task.Delay(3000);

            // Close goes through Invoke so it runs on the thread that owns the form.
            Invoke((MethodInvoker)delegate
            {
                Close();
            });
        }
    }
}
