using System;
using System.Diagnostics;
using System.Globalization;
using Microsoft.Diagnostics.Runtime;

namespace PrineZo;

/// <summary>
/// Captures every managed thread's stack from the watchdog thread.
/// </summary>
/// <remarks>
/// The watchdog's own stack cannot show where the UI thread is stuck. ClrMD reads a
/// snapshot of this process, so the UI thread's stack is read even though it is not
/// cooperating. The capture opens the snapshot, reads it, and lets go.
///
/// If the read throws, the report says why rather than silently omitting the section.
/// </remarks>
public static class UiFreezeStacks
{
    /// <summary>
    /// The cap applies per thread and keeps a report with many threads bounded.
    /// </summary>
    private const int MaxFrames = 80;

    /// <summary>
    /// One trace per managed thread, or the reason none could be taken.
    /// </summary>
    public static string Capture()
    {
        try
        {
            if (!OperatingSystem.IsWindows())
            {
                return "Managed stacks were not captured: a process snapshot is only taken on Windows."
                       + Environment.NewLine + WatchdogOnly();
            }

            // Both the snapshot and the runtime are disposed on every path, including when
            // formatting throws.
            using var target = DataTarget.CreateSnapshotAndAttach(
                Environment.ProcessId,
                new DataTargetOptions());

            ClrInfo? clrInfo = null;
            // Only the first runtime found is read.
            foreach (var candidate in target.ClrVersions)
            {
                clrInfo = candidate;
                break;
            }

            if (clrInfo is null)
            {
                return "Managed stacks were not captured: no CLR runtime was found in the snapshot."
                       + Environment.NewLine + WatchdogOnly();
            }

            using var runtime = clrInfo.CreateRuntime();
            return Format(runtime);
        }
        catch (Exception inner)
        {
            return "Managed stacks were not captured: " + inner.GetType().Name
                   + ": " + inner.Message + Environment.NewLine + WatchdogOnly();
        }
    }

    /// <summary>
    /// Formats the managed threads into one block, each headed by its managed and OS
    /// thread ids.
    /// </summary>
    public static string Format(ClrRuntime runtime)
    {
        var builder = new System.Text.StringBuilder();
        var written = 0;
        foreach (var thread in runtime.Threads)
        {
            // A blank line goes between threads, never before the first.
            if (written > 0)
            {
                builder.AppendLine();
            }

            written++;
            builder.Append("managed thread ");
            builder.Append(thread.ManagedThreadId.ToString(CultureInfo.InvariantCulture));
            builder.Append(" os ");
            builder.Append(thread.OSThreadId.ToString(CultureInfo.InvariantCulture));
            if (thread.IsGc)
            {
                builder.Append(" gc");
            }

            if (thread.IsFinalizer)
            {
                builder.Append(" finalizer");
            }

            if (!thread.IsAlive)
            {
                builder.Append(" not alive");
            }

            builder.AppendLine();

            var frames = 0;
            var previousSp = 0UL;
            var repeated = 0;
            foreach (var frame in thread.EnumerateStackTrace())
            {
                frames++;
                // The 81st frame prints the omitted marker instead of itself.
                if (frames > MaxFrames)
                {
                    builder.AppendLine("  (further frames omitted)");
                    break;
                }

                builder.Append("  ");
                if (frame.Method is not null && !string.IsNullOrWhiteSpace(frame.Method.Signature))
                {
                    builder.AppendLine(frame.Method.Signature);
                }
                else if (!string.IsNullOrWhiteSpace(frame.FrameName))
                {
                    builder.AppendLine(frame.FrameName);
                }
                else
                {
                    builder.Append("0x");
                    builder.AppendLine(frame.InstructionPointer.ToString("x", CultureInfo.InvariantCulture));
                }

                // A walk that cannot unwind keeps reporting the same stack pointer; after
                // a few repeats it stops instead of running on to the frame cap.
                if (frame.StackPointer != 0 && frame.StackPointer == previousSp)
                {
                    repeated++;
                    if (repeated < 4)
                    {
                        continue;
                    }

                    builder.AppendLine("  (stack unwind stopped)");
                    break;
                }

                // A zero stack pointer is remembered, and a frame with a zero pointer is never
                // counted as a repeat.
                repeated = 0;
                previousSp = frame.StackPointer;
            }

            if (frames == 0)
            {
                builder.AppendLine("  (no managed frames)");
            }
        }

        // TrimEnd removes the final newline. A runtime with no threads reports "(none)".
        return written == 0 ? "(none)" : builder.ToString().TrimEnd();
    }

    private static string WatchdogOnly()
    {
        // The stack of the calling thread, for when the snapshot could not be read.
        return "Watchdog thread (the UI stacks were not captured):" + Environment.NewLine
               + new StackTrace(1, false)?.ToString();
    }
}
