using System.Threading;

namespace PrineZo;

// Work run on a pool thread that nobody waits for and nobody is shown an error
// from, so a failure is a line in the log and nothing else.
public static class PresenterBackground
{
    public static void Queue(Action work)
    {
        if (work is null)
        {
            return;
        }
        // The work never runs on the calling thread, so the caller does not wait on it.
        ThreadPool.QueueUserWorkItem(_ => Run(work));
    }

    // A throw that escaped a pool thread would bring the process down, so it
    // is logged here instead.
    public static void Run(Action work)
    {
        try
        {
            work();
        }
        catch (Exception error)
        {
            try
            {
                // Logging can itself throw; the inner catch keeps that from escaping the pool
                // thread.
                SimpleFileLogger.LogWarning("Presenter background work stopped. " + error.GetType().FullName + ". " + error.Message);
            }
            catch (Exception)
            {   // already on a background thread with nothing to show for it
            }
        }
    }
}
