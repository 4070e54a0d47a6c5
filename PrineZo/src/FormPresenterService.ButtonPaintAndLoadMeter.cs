/*
 * Paints the presenter form's pill buttons with fixed face colours, supplies three built-in sample
 * service lines, and runs a once-a-second load meter. A WinForms timer ticks on the UI thread and
 * queues a sample. The probe is read on a thread-pool task, and the result is marshalled back with
 * BeginInvoke to update the bars. The shared _loadBusy flag keeps at most one sample in flight.
 * StopLoadMeter stops the timer and disposes the probe.
 */
using PrineZo.UI;

namespace PrineZo
{
    internal sealed partial class FormPresenterService : Form, IPresenterSurface
    {
        /// <summary>
        /// Each painter clears IsPrimary, IsLight and IsDanger before setting the face, so a button
        /// repainted into another role keeps no flag from its previous one.
        /// </summary>
        private static void PaintSave(RockPillButton button)
        {
            button.IsPrimary = false; button.IsLight = false; button.IsDanger = false;
            button.ForeColor = Color.White;
            button.SetChromeFace(Color.FromArgb(22, 163, 74));
        }

        private static void PaintNavigation(RockPillButton button)
        {
            button.IsPrimary = false; button.IsLight = false; button.IsDanger = false;
            button.ForeColor = Color.White;
            button.SetChromeFace(RockTheme.Primary);
        }

        private static void PaintInfo(RockPillButton button)
        {
            button.IsPrimary = false; button.IsLight = false; button.IsDanger = false;
            button.ForeColor = Color.Black;
            button.SetChromeFace(Color.FromArgb(255, 210, 63));
        }

        private static void PaintClear(RockPillButton button)
        {
            // Only this painter sets IsDanger to true, paired with the theme's danger face.
            button.IsPrimary = false; button.IsLight = false; button.IsDanger = true;
            button.ForeColor = Color.White;
            button.SetChromeFace(RockTheme.Danger);
        }

        /// <summary>
        /// There are three fixed lines, one each for song, scripture and countdown. The song
        /// message uses CRLF-separated "Verse 1" and "Chorus" lines between its lyrics, and the
        /// countdown runs for 30 seconds.
        /// </summary>
        private static IReadOnlyList<PresenterLine> SampleLines() => new[]
        {
            new PresenterLine { Title = "Amazing Grace", Kind = "song", TypeName = "Song",
                Detail = "John Newton  ·  CCLI 22025", Badge = "Ready", Clock = "11:00 AM", Model = new WorshipPreviewModel
                { Mode = "lyrics", Kind = "song", Title = "Amazing Grace", Author = "John Newton", Ccli = "22025",
                    Message = "Verse 1\r\nAmazing grace, how sweet the sound\r\nThat saved a wretch like me.\r\nChorus\r\nI once was lost, but now am found" } },
            new PresenterLine { Title = "John 3:16", Kind = "scripture", TypeName = "Scripture",
                Detail = "John 3:16", Badge = "Ready", Clock = "11:05 AM", Model = new WorshipPreviewModel
                { Mode = "text", Kind = "scripture", Title = "John 3:16", Message = "For God so loved the world." } },
            new PresenterLine { Title = "Welcome", Kind = "countdown", TypeName = "Countdown",
                Detail = "The service begins soon.", Badge = "Ready", Clock = "10:50 AM", Model = new WorshipPreviewModel
                { Mode = "countdown", Kind = "countdown", Title = "Welcome", Seconds = 30, Message = "The service begins soon." } },
        };

        private void StartLoadMeter()
        {
            // Returns early when a timer already exists, so repeated starts do not stack tick
            // handlers.
            if (_loadTimer is not null) return;
            _loadTimer = new System.Windows.Forms.Timer { Interval = 1000 };
            // The tick runs on the UI thread, and any exception from queuing is logged so it does
            // not escape the timer event.
            _loadTimer.Tick += (_, _) => { try { QueueLoadSample(); } catch (Exception ex) { SimpleFileLogger.LogWarning("Presenter load meter could not start a sample. " + ex.GetType().Name + ": " + ex.Message); } };
            _loadTimer.Start();
        }

        private void StopLoadMeter()
        {
            // Nulling the field lets StartLoadMeter create a new timer. The probe is disposed even
            // when no timer was running.
            if (_loadTimer is not null) { _loadTimer.Stop(); _loadTimer.Dispose(); _loadTimer = null; }
            _loadProbe.Dispose();
        }

        /// <summary>Load is sampled off the UI thread; only one sample is in flight at a time.</summary>
        private void QueueLoadSample()
        {
            // Exchange sets _loadBusy to 1 and returns the old value. A 1 means a sample is still
            // pending, so this tick is skipped rather than queued.
            if (IsDisposed || Interlocked.Exchange(ref _loadBusy, 1) == 1) return;
            Task.Run(() =>
            {
                var posted = false;
                try
                {
                    // If Read throws, this default reading is still posted, so the bars update
                    // every cycle.
                    var reading = default(PresenterLoadReading);
                    try { reading = _loadProbe.Read(); }
                    catch (Exception ex) { SimpleFileLogger.LogWarning("Presenter load meter could not sample. " + ex.GetType().Name + ": " + ex.Message); }
                    // Posting needs a live window handle. Returning here leaves posted false, so
                    // the outer finally releases the flag.
                    if (IsDisposed || !IsHandleCreated) return;
                    BeginInvoke(new System.Action(() =>
                    {
                        // The callback clears the flag in its finally, so the next sample starts
                        // only after this one is shown or fails.
                        try { if (!IsDisposed) _loadBars.Show(reading); }
                        catch (Exception ex) { SimpleFileLogger.LogWarning("Presenter load meter could not show a sample. " + ex.GetType().Name + ": " + ex.Message); }
                        finally { Interlocked.Exchange(ref _loadBusy, 0); }
                    }));
                    // This is set only after BeginInvoke succeeds, which hands release of the flag
                    // to the posted callback. If BeginInvoke throws, the outer finally clears the
                    // flag instead.
                    posted = true;
                }
                catch (Exception ex) { SimpleFileLogger.LogWarning("Presenter load meter could not deliver a sample. " + ex.GetType().Name + ": " + ex.Message); }
                finally { if (!posted) Interlocked.Exchange(ref _loadBusy, 0); }
            });
        }

        /// <summary>
        /// Forwards the click, ignoring the sender and event arguments.
        /// </summary>
        private void ShowNextSampleForScreenshot_Click(object? sender, EventArgs e)
        {
            ShowNextSampleForScreenshot();
        }
    }
}
