/*
 * Runs queued work on one background thread, made an STA where the platform allows, with the OLE
 * message filter registered for that thread's whole life. InvokeAsync wraps each delegate so its
 * result or exception completes the returned task, and Run drains the queue until Dispose stops
 * new adds, then revokes the filter.
 */
using System.Collections.Concurrent;

namespace PrineZo;

public sealed class PowerPointSta : IDisposable
{
    private readonly BlockingCollection<Action> _queue = new();
    private readonly Thread _thread;
    private readonly Task _ready;
    private readonly TaskCompletionSource<bool> _readySource = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public PowerPointSta()
    {
        _thread = new Thread(Run) { IsBackground = true, Name = "PowerPoint STA" };
        TrySetSta(_thread);
        _thread.Start();
        _ready = _readySource.Task;
    }

    public Task Ready => _ready;

    public Task<T> InvokeAsync<T>(Func<T> work)
    {
        ArgumentNullException.ThrowIfNull(work);
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        try
        {
            _queue.Add(() =>
            {
                try { done.TrySetResult(work()); }
                catch (Exception exception) { done.TrySetException(exception); }
            });
        }
        catch (InvalidOperationException exception)
        {
            // Add throws once CompleteAdding has run, so a call after Dispose gets a faulted task
            // rather than an exception.
            done.TrySetException(exception);
        }
        return done.Task;
    }

    public void Dispose()
    {
        _queue.CompleteAdding();
        // Joining from the STA thread itself would wait on its own loop, so that case only stops
        // adding. The queue is disposed only after the thread has finished with it.
        if (Thread.CurrentThread != _thread && _thread.Join(TimeSpan.FromSeconds(2)))
        {
            _queue.Dispose();
        }
    }

    private void Run()
    {
        IDisposable filter;
        try
        {
            filter = OleMessageFilter.Register();
        }
        catch (Exception exception)
        {
            filter = new NoFilter();
            _readySource.TrySetException(exception);
        }
        // After TrySetException this call has no effect, so Ready stays faulted while the loop
        // still runs queued work.
        _readySource.TrySetResult(true);

        try
        {
            foreach (var work in _queue.GetConsumingEnumerable())
            {
                work();
            }
        }
        finally
        {
            filter.Dispose();
        }
    }

    private static void TrySetSta(Thread thread)
    {
        try
        {
            thread.SetApartmentState(ApartmentState.STA);
        }
        catch (PlatformNotSupportedException)
        {
            // Without apartments the thread runs as it is.
        }
    }

    private sealed class NoFilter : IDisposable
    {
        public void Dispose() { }
    }
}
