/*
 * Runs asynchronous work on one dedicated STA background thread. Run queues an async wrapper; the
 * thread's loop installs QueueContext, so each await inside the work resumes by posting its
 * continuation back into the same queue and stays on that thread. When the work ends, the queue is
 * completed, the loop drains and the thread exits; the first failure is kept in Error.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>
    /// Single STA SynchronizationContext used by announcement automation.
    /// </summary>
    public sealed class AnnouncementStaWorker : IDisposable
    {
        private readonly BlockingCollection<Action> _queue = new();
        private readonly Thread _thread;
        private bool _disposed;

        public AnnouncementStaWorker()
        {
            _thread = new Thread(Loop)
            {
                IsBackground = true,
                Name = "LorleVel announcements",
            };
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
        }

        public Exception? Error { get; private set; }

        /// <summary>
        /// The wrapper is an async void delegate: the loop's call returns at the first await, and
        /// later steps arrive as posted callbacks. Failures of work and completed are caught here
        /// so they land in Error instead of escaping onto the thread.
        /// </summary>
        public void Run(Func<Task> work, Action? completed)
        {
            if (work == null)
                throw new ArgumentNullException(nameof(work));

            _queue.Add(async () =>
            {
                try
                {
                    await work().ConfigureAwait(true);
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
                finally
                {
                    try
                    {
                        completed?.Invoke();
                    }
                    catch (Exception ex)
                    {
                        Error ??= ex;
                    }
                    // After this no Add succeeds, so a later Run throws and posted callbacks are
                    // dropped; the loop ends once the queue empties.
                    _queue.CompleteAdding();
                }
            });
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            // Wait only briefly for a stuck operation to unwind.
            _queue.CompleteAdding();
            // If the thread is still busy after five seconds, it is left running as a background
            // thread and the queue is left for it; otherwise the queue is disposed.
            if (_thread.Join(TimeSpan.FromSeconds(5)))
                _queue.Dispose();
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new QueueContext(_queue));
            // GetConsumingEnumerable blocks while the queue is empty and ends only after
            // CompleteAdding and a drain.
            foreach (Action work in _queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    Error ??= ex;
                }
            }
        }

        private sealed class QueueContext : SynchronizationContext
        {
            private readonly BlockingCollection<Action> _queue;

            public QueueContext(BlockingCollection<Action> queue)
            {
                _queue = queue;
            }

            public override void Post(SendOrPostCallback callback, object? state)
            {
                try
                {
                    _queue.Add(() => callback(state));
                }
                catch (InvalidOperationException)
                {
                    // The queue is already complete; the callback is dropped.
                }
            }

            /// <summary>
            /// Send queues like Post and returns without waiting for the callback to run.
            /// </summary>
            public override void Send(SendOrPostCallback callback, object? state)
            {
                Post(callback, state);
            }
        }
    }
}
