/*
 * Starts a welcome-series pass once a minute from a Windows Forms timer and moves the pass off the
 * UI thread. _running is 1 while a pass is in progress.
 */
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace PrineZo;

// Sends whatever is due for the visitor welcome series. Timing only: the
// sending itself is left to VisitorWelcomeService.
public static class VisitorWelcomeRunner {
   static Timer? _timer;
   static int _running;

   public static void Start(Form main) {
      if (main == null || _timer != null) {
         return;
      }
      var timer = new Timer { Interval = 60 * 1000 };
      timer.Tick += (_, _) => Tick();
      timer.Start();
      _timer = timer;
   }

   public static void Stop() {
      var timer = _timer;
      _timer = null;
      if (timer == null) {
         return;
      }
      timer.Stop();
      timer.Dispose();
   }

   static void Tick() {
      // A tick that finds a pass still in progress is skipped.
      if (Interlocked.CompareExchange(ref _running, 1, 0) != 0) {
         return;
      }
      StartupSteps.RunOffUi("Visitor welcome", RunAsync);
   }

   static async Task RunAsync() {
      try {
         await Task.Run(() => {
            VisitorWelcomeService.SendDue(DateTime.Now);
         }).ConfigureAwait(false);
      } catch (Exception exception) {
         SimpleFileLogger.LogError("The visitor welcome series did not finish a pass.", exception);
      } finally {
         // Cleared even after a failure, so later ticks can run.
         Interlocked.Exchange(ref _running, 0);
      }
   }
}
