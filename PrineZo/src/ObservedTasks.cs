/*
 * Attaches a fault handler to detached tasks so their exceptions are read and, when a message is
 * given, logged as a warning.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>
    /// Gives an intentionally detached Task somewhere safe to report a failure.
    /// </summary>
    public static class ObservedTasks
    {
        /// <summary>
        /// With no message, failures are observed but never logged.
        /// </summary>
        public static void Observe(Task task)
        {
            Observe(task, null);
        }

        public static void Observe(Task task, string? quietMessage)
        {
            if (task == null) return;
            if (task.IsCompleted)
            {
                Note(task, quietMessage);
                return;
            }

            // The continuation runs only for faulted tasks, synchronously on the thread that
            // completes the task.
            task.ContinueWith(
                finished => Note(finished, quietMessage),
                CancellationToken.None,
                TaskContinuationOptions.NotOnRanToCompletion |
                TaskContinuationOptions.NotOnCanceled |
                TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default);
        }

        private static void Note(Task finished, string? quietMessage)
        {
            if (!finished.IsFaulted) return;

            // Reading Exception marks the failure as observed even when nothing is logged below.
            Exception? failure = finished.Exception;
            // Only callers that pass a message get the failure logged.
            if (string.IsNullOrWhiteSpace(quietMessage)) return;

            // A logging failure is swallowed so it cannot fault the continuation.
            try { SimpleFileLogger.WriteWarning(quietMessage, failure); }
            catch (Exception) { }
        }
    }
}
