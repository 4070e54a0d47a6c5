/*
 * Publishes a plan file into the shared asset database and brings stored files back into a local
 * cache, reporting each outcome through a PlanAssetNotice callback. Publish checks and captures
 * the file on the caller's thread, then queues the capture under the file's full path, and one
 * background drain per path stores queued captures in arrival order. EnsureLocal downloads a
 * missing cache copy on a worker thread, and concurrent requests for the same checksum are parked
 * in the shared gate so they all receive the one result. GateLock guards the gate and both publish
 * collections, and the callbacks run outside that lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>
    /// Stores a worship plan's background in the shared database and hands it back on another computer.
    /// </summary>
    public static class PlanAssetTransfer
    {
        /// <summary>
        /// The single lock for Gate, PublishQueues and PublishRunning; the gate class does no
        /// locking of its own, so every use of it goes through this object.
        /// </summary>
        static readonly object GateLock = new object();
        static readonly PlanAssetGate Gate = new PlanAssetGate();
        /// <summary>
        /// Pending captures per full source path, compared ignoring case; an entry lives only while
        /// its path has queued or running work.
        /// </summary>
        static readonly Dictionary<string, Queue<PublishJob>> PublishQueues = new Dictionary<string, Queue<PublishJob>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Paths that currently have a drain task; whether Add succeeds here decides if Publish
        /// must start a new drain.
        /// </summary>
        static readonly HashSet<string> PublishRunning = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// One queued publish: the capture taken when Publish was called, the path it came from,
        /// and the callback to notify.
        /// </summary>
        sealed class PublishJob
        {
            public System.Action<PlanAssetNotice> Done { get; init; }
            public string SourcePath { get; init; } = string.Empty;
            public PlanAssetCapture Capture { get; init; } = new PlanAssetCapture();
        }

        /// <summary>Stores the file and reports its reference. Publishes of the same file are stored one after another, in order.</summary>
        public static void Publish(string path, int revision, System.Action<PlanAssetNotice> done)
        {
            // Null and surrounding spaces are normalised, so a blank path fails here instead of
            // reaching File.Exists or the capture.
            string source = (path ?? string.Empty).Trim();
            if (source.Length == 0 || !File.Exists(source))
            {
                // A failure at this point is reported synchronously on the caller's thread and
                // nothing is queued.
                done?.Invoke(new PlanAssetNotice { FileName = PlanAssetIdentity.FileNameOf(source), Failed = true });
                return;
            }
            // The capture, with its bytes and checksum, is taken now, before queueing, so a drain
            // that runs later works from this moment's content rather than rereading the file.
            PlanAssetCapture capture = PlanAssetCapture.Take(source, revision);
            if (!capture.Consistent)
            {
                SimpleFileLogger.LogWarning("A worship plan file changed while it was being read, so that upload was not sent: " + source);
                done?.Invoke(new PlanAssetNotice { FileName = capture.FileName, Failed = true });
                return;
            }
            // The queue key is the full path, so a relative and an absolute spelling of the same
            // file share one queue and keep their order.
            string key = Path.GetFullPath(source);
            bool start;
            lock (GateLock)
            {
                if (!PublishQueues.TryGetValue(key, out Queue<PublishJob> queue))
                {
                    queue = new Queue<PublishJob>();
                    PublishQueues[key] = queue;
                }
                queue.Enqueue(new PublishJob { SourcePath = source, Capture = capture, Done = done });
                // Add is true only when no drain is running for this path, so one drain per path
                // is started; otherwise the running drain picks this job up.
                start = PublishRunning.Add(key);
            }
            if (start)
            {
                Task.Run(() => DrainPublishes(key));
            }
        }

        public static void Publish(string path, System.Action<PlanAssetNotice> done)
        {
            Publish(path, 0, done);
        }

        /// <summary>
        /// Runs on a worker thread until this path's queue is empty, storing one job at a time in
        /// enqueue order.
        /// </summary>
        static void DrainPublishes(string key)
        {
            while (true)
            {
                PublishJob job;
                lock (GateLock)
                {
                    // The running flag and the queue are removed in the same locked step as the
                    // empty check, so a Publish arriving afterwards finds no drain and starts a
                    // new one, and no job is stranded in between.
                    if (!PublishQueues.TryGetValue(key, out Queue<PublishJob> queue) || queue.Count == 0)
                    {
                        PublishRunning.Remove(key);
                        PublishQueues.Remove(key);
                        return;
                    }
                    job = queue.Dequeue();
                }
                // Stored outside the lock, so publishes of other paths and EnsureLocal calls are
                // not held up during the database write.
                PlanAssetNotice notice = StoreCaptured(job);
                try
                {
                    // A throwing callback is logged and the loop goes on, so later jobs for the
                    // same file still run.
                    job.Done?.Invoke(notice);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("A worship plan file finished storing and the caller could not take the result.", ex);
                }
            }
        }

        /// <summary>
        /// Does not let exceptions out: any failure becomes a notice with Failed set that still
        /// carries the capture's file name, revision, sequence, session and checksum.
        /// </summary>
        static PlanAssetNotice StoreCaptured(PublishJob job)
        {
            PlanAssetCapture capture = job.Capture;
            try
            {
                PlanAssetRef reference = WorshipPlanAssetDatabase.Instance.StoreCaptured(capture);
                string cache = PlanAssetCache.File(reference.Sha256, reference.FileName);
                // Stored only counts when the database returned a positive id and a 64-character
                // checksum identical, case-sensitively, to the one computed from the capture.
                bool ready = reference.AssetId > 0 && reference.Sha256.Length == 64 && string.Equals(reference.Sha256, capture.Sha256, StringComparison.Ordinal);
                // The cache copy is written only for a ready reference with a non-empty cache path
                // whose existing file does not already match the checksum.
                if (ready && cache.Length > 0 && !PlanAssetCache.Matches(cache, reference.Sha256))
                {
                    WriteCapturedCache(job.SourcePath, cache, capture.Bytes);
                }
                if (!ready)
                {
                    SimpleFileLogger.LogWarning("A worship plan file was not stored for the other computers: " + job.SourcePath);
                }
                return new PlanAssetNotice
                {
                    FileName = reference.FileName.Length > 0 ? reference.FileName : capture.FileName,
                    Ready = ready,
                    Failed = !ready,
                    Asset = reference,
                    CachePath = ready ? cache : string.Empty,
                    SourceTicks = capture.SourceTicks,
                    Revision = capture.Revision,
                    Sequence = capture.Sequence,
                    Session = capture.Session,
                    Sha256 = capture.Sha256
                };
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A worship plan file was not stored.", ex);
                return new PlanAssetNotice
                {
                    FileName = capture.FileName,
                    Failed = true,
                    SourceTicks = capture.SourceTicks,
                    Revision = capture.Revision,
                    Sequence = capture.Sequence,
                    Session = capture.Session,
                    Sha256 = capture.Sha256
                };
            }
        }

        /// <summary>
        /// Writes to a .part file and then moves it over the cache path, so the cache file is only
        /// replaced by a complete write; IO and permission errors only log.
        /// </summary>
        static void WriteCapturedCache(string sourcePath, string cache, byte[] bytes)
        {
            try
            {
                // When the source already is the cache file, copying it onto itself is skipped.
                if (string.Equals(Path.GetFullPath(sourcePath), Path.GetFullPath(cache), StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                string directory = Path.GetDirectoryName(cache);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                string temp = cache + ".part";
                File.WriteAllBytes(temp, bytes);
                File.Move(temp, cache, true);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // The database row is the truth; the cache copy is only a convenience for this machine.
                SimpleFileLogger.LogWarning("The captured worship plan file could not be copied into the cache. " + ex.Message);
            }
        }

        /// <summary>Puts the stored file beside the plans so the renderer and the missing report still find it.</summary>
        public static void EnsureLocal(PlanAssetRef asset, System.Action<PlanAssetNotice> done)
        {
            // A missing reference or a checksum that is not 64 characters cannot be looked up, so
            // the caller gets an immediate failure.
            if (asset == null || asset.Sha256.Length != 64)
            {
                done?.Invoke(new PlanAssetNotice { Failed = true });
                return;
            }
            string cache = PlanAssetCache.File(asset.Sha256, asset.FileName);
            // A cache file already matching the checksum is reported ready synchronously, without
            // touching the database.
            if (PlanAssetCache.Matches(cache, asset.Sha256))
            {
                done?.Invoke(new PlanAssetNotice { FileName = asset.FileName, Ready = true, Asset = asset, CachePath = cache });
                return;
            }
            // Keyed by checksum, so two references to the same content share one download; the
            // gate compares keys ignoring case.
            string key = "get:" + asset.Sha256;
            // When a download of this checksum is already in flight, done is parked and will be
            // called by that download's Deliver; nothing more happens here.
            if (!TryOwn(key, done))
            {
                return;
            }
            Task.Run(() =>
            {
                // Starts out as a failure, so Deliver in finally has a notice to hand out even if
                // building the real one throws.
                PlanAssetNotice notice = new PlanAssetNotice { FileName = asset.FileName, Failed = true, Asset = asset };
                try
                {
                    bool ready = cache.Length > 0 && WorshipPlanAssetDatabase.Instance.TryCopyTo(asset.Sha256, cache);
                    notice = new PlanAssetNotice { FileName = asset.FileName, Ready = ready, Failed = !ready, Asset = asset, CachePath = ready ? cache : string.Empty };
                    if (!ready)
                    {
                        SimpleFileLogger.LogWarning("A worship plan file could not be downloaded: " + asset.FileName + " " + asset.Sha256);
                    }
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("A worship plan file could not be downloaded.", ex);
                    notice = new PlanAssetNotice { FileName = asset.FileName, Failed = true, Asset = asset };
                }
                finally
                {
                    // In finally so the key is released and parked callers are called whatever
                    // happened above.
                    Deliver(key, notice, done);
                }
            });
        }

        /// <summary>The verified cached copy when the database reference has one, otherwise an existing local file.</summary>
        public static string OpenPath(PlanAssetRef asset, string localPath)
        {
            // A verified cache copy matching the reference's checksum is preferred over the
            // caller's local path.
            if (asset != null && asset.Sha256.Length == 64)
            {
                string cache = PlanAssetCache.File(asset.Sha256, asset.FileName);
                if (PlanAssetCache.Matches(cache, asset.Sha256))
                {
                    return cache;
                }
            }
            string local = (localPath ?? string.Empty).Trim();
            // The local path is returned only when it exists and IsCachePath rejects it; an empty
            // result means no usable file.
            return local.Length > 0 && !PlanAssetIdentity.IsCachePath(local) && File.Exists(local) ? local : string.Empty;
        }

        static bool TryOwn(string key, System.Action<PlanAssetNotice> done)
        {
            lock (GateLock)
            {
                return Gate.TryOwn(key, done);
            }
        }

        /// <summary>
        /// Releases the key before calling anyone, so a callback that asks EnsureLocal for the same
        /// checksum again becomes a new owner instead of being parked behind a finished download.
        /// </summary>
        static void Deliver(string key, PlanAssetNotice notice, System.Action<PlanAssetNotice> done)
        {
            IReadOnlyList<Action<PlanAssetNotice>> waiting;
            lock (GateLock)
            {
                waiting = Gate.Release(key);
            }
            // The owner's callback runs first, then the parked callers in arrival order, all
            // receiving the same notice.
            done?.Invoke(notice);
            foreach (Action<PlanAssetNotice> again in waiting)
            {
                again.Invoke(notice);
            }
        }
    }
}
