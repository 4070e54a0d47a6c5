/*
 * Samples system load for the presenter: overall processor time, physical memory use, GPU 3D and
 * video-decode engine utilization, and dedicated video memory in use against a total taken at
 * start-up. Read is the public entry point. Under a lock, its first call opens the counters
 * through Start, and each call then builds a PresenterLoadReading in Sample. Any part whose source
 * failed has its Known flag left unset. A counter that throws while sampling is disposed and
 * dropped, so later reads skip it instead of failing again. Dispose marks the probe closed and
 * releases every counter, after which Read returns an empty reading.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;

namespace PrineZo
{
    /// <summary>
    /// Reads CPU, memory, GPU, and video-memory counters while the presenter is running.
    /// A counter that cannot be opened leaves that part of the reading unknown — it never guesses.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public sealed class PresenterLoadProbe : IDisposable
    {
        /// <summary>
        /// Read and Dispose both take this lock, so the counter lists and _cpu are never sampled on
        /// one thread while another thread disposes or removes them.
        /// </summary>
        private readonly object _gate = new object();
        private readonly List<EngineCounter> _engines = new List<EngineCounter>();
        private readonly List<PerformanceCounter> _video = new List<PerformanceCounter>();
        /// <summary>
        /// Holds the text of every warning already written. Messages that differ only in exception
        /// text are separate entries, so each distinct text is written at most once for the life of
        /// the probe.
        /// </summary>
        private readonly HashSet<string> _logged = new HashSet<string>(StringComparer.Ordinal);
        private PerformanceCounter _cpu;
        /// <summary>
        /// Set once in Start from DXGI and never refreshed, so it reflects the adapters present
        /// when the first Read ran.
        /// </summary>
        private long _videoTotal;
        /// <summary>
        /// Start sets this before it opens anything, so a Start that fails partway is not retried
        /// on later reads.
        /// </summary>
        private bool _started;
        private bool _closed;

        /// <summary>
        /// Never throws. Any exception that escapes Start or Sample is logged and turned into an
        /// empty reading, so a caller polling on a timer needs no error handling.
        /// </summary>
        public PresenterLoadReading Read()
        {
            try
            {
                lock (_gate)
                {
                    // Without this check, a Read after Dispose on a probe that was never started
                    // would run Start and open counters that nothing would ever dispose.
                    if (_closed) return new PresenterLoadReading();
                    if (!_started) Start();

                    return Sample();
                }
            }
            catch (Exception ex)
            {
                // Logging sits in its own try so that a failing logger cannot escape Read.
                try { LogReason("Presenter load meter stopped a sample. " + ex.GetType().Name + ": " + ex.Message); }
                catch (Exception) {}

                return new PresenterLoadReading();
            }
        }

        public void Dispose()
        {
            try
            {
                lock (_gate)
                {
                    // The flag is set under the same lock as the disposal, so a concurrent Read
                    // sees either the live counters or the closed flag, never half-disposed lists.
                    _closed = true;
                    DisposeCounters();
                }
            }
            catch (Exception ex)
            {
                try { LogReason("Presenter load meter could not close. " + ex.GetType().Name + ": " + ex.Message); }
                catch (Exception) {}
            }
        }

        private void Start()
        {
            // Set first so that Read calls Start only once, even if the rest of Start fails.
            _started = true;

            try
            {
                // The final argument opens the counter read-only.
                _cpu = new PerformanceCounter("Processor", "% Processor Time", "_Total", true);
                // A rate counter's first NextValue returns 0 because it needs two samples. Priming
                // it here makes the first Sample report the load since this moment.
                _cpu.NextValue();
            }
            catch (Exception ex)
            {
                LogReason("Presenter load meter could not read the CPU counter. " + ex.GetType().Name + ": " + ex.Message);
                // _cpu is still null if the constructor itself threw; SafeDispose returns early on
                // null.
                SafeDispose(_cpu);
                _cpu = null;
            }

            AttachGraphics();
            AttachVideo();

            // Measured after the counters are attached, and only once; Sample reports it unchanged
            // as VideoTotalBytes.
            _videoTotal = DedicatedVideoBytes();
        }

        // GPU Engine carries one instance per process per engine. Only the 3D and video-decode
        // engines are attached; their readings make up the graphics load.
        private void AttachGraphics()
        {
            try
            {
                if (!PerformanceCounterCategory.Exists("GPU Engine"))
                {
                    LogReason("GPU load unavailable. The GPU Engine performance counters are not on this PC.");
                    return;
                }

                PerformanceCounterCategory category = new PerformanceCounterCategory("GPU Engine");
                // Tells a read failure apart from finding no matching instances, so the message on
                // the later check is written only in the second case.
                bool unavailable = false;

                foreach (string instance in category.GetInstanceNames())
                {
                    // The kind taken from the instance name is kept with the counter, so Sample
                    // can route VideoDecode readings apart from the rest.
                    string kind = PresenterLoadScale.EngineKind(instance);
                    if (!PresenterLoadScale.IsGraphicsEngine(kind)) continue;

                    PerformanceCounter counter = null;

                    try
                    {
                        counter = new PerformanceCounter("GPU Engine", "Utilization Percentage", instance, true);
                        // Primed for the same two-sample reason as the CPU counter.
                        counter.NextValue();
                        _engines.Add(new EngineCounter(kind, counter));
                        // Nulling the local hands ownership to _engines, so the catch below cannot
                        // dispose a counter the list now holds.
                        counter = null;
                    }
                    catch (Exception ex)
                    {
                        SafeDispose(counter);
                        unavailable = true;
                        LogReason("GPU load unavailable. GPU Engine counters could not be read. " + ex.GetType().Name + ": " + ex.Message);

                        // The counter set is gone, so the rest would fail the same way one by one.
                        if (ex is InvalidOperationException && ex.Message.IndexOf("counter name", StringComparison.OrdinalIgnoreCase) >= 0) break;
                    }
                }

                // Logged only when no instance matched and nothing failed; a failure has already
                // written its own message.
                if (_engines.Count == 0 && !unavailable) LogReason("GPU load unavailable. GPU Engine has no 3D or video-decode counters.");
            }
            catch (Exception ex)
            {
                LogReason("GPU load unavailable. GPU Engine counters could not be read. " + ex.GetType().Name + ": " + ex.Message);
                // A failure outside the per-instance handling discards the engines attached so
                // far, so sampling never runs on a partial set from a broken enumeration.
                DropEngines();
            }
        }

        private void AttachVideo()
        {
            try
            {
                // Returns without a warning; VideoKnown then stays false in every reading.
                if (!PerformanceCounterCategory.Exists("GPU Adapter Memory")) return;

                PerformanceCounterCategory category = new PerformanceCounterCategory("GPU Adapter Memory");

                foreach (string instance in category.GetInstanceNames())
                {
                    PerformanceCounter counter = null;

                    try
                    {
                        counter = new PerformanceCounter("GPU Adapter Memory", "Dedicated Usage", instance, true);
                        _video.Add(counter);
                        // Ownership passes to _video, so the catch does not dispose a listed
                        // counter.
                        counter = null;
                    }
                    catch (Exception ex)
                    {
                        SafeDispose(counter);
                        LogReason("Video memory counters could not be read. " + ex.GetType().Name + ": " + ex.Message);

                        if (ex is InvalidOperationException && ex.Message.IndexOf("counter name", StringComparison.OrdinalIgnoreCase) >= 0) break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogReason("Video memory counters could not be read. " + ex.GetType().Name + ": " + ex.Message);
                DropVideo();
            }
        }

        private PresenterLoadReading Sample()
        {
            // Holds only the CPU part. It stays an empty reading when no CPU counter exists or the
            // counter fails on this call.
            PresenterLoadReading value = new PresenterLoadReading();

            if (_cpu != null)
            {
                try { value = new PresenterLoadReading { CpuKnown = true, CpuPercent = PresenterLoadScale.Clamp(_cpu.NextValue()) }; }
                catch (Exception ex)
                {
                    LogReason("Presenter load meter lost the CPU counter. " + ex.GetType().Name + ": " + ex.Message);
                    SafeDispose(_cpu);
                    // Once it is dropped, later samples skip the CPU, and CpuKnown stays false for
                    // the life of the probe.
                    _cpu = null;
                }
            }

            float graphics = 0f;
            float video = 0f;
            bool anyGraphics = false;
            bool anyVideo = false;
            // Failed counters are collected here and removed after the loop, because removing from
            // a List inside its own foreach throws.
            List<EngineCounter> dead = new List<EngineCounter>();

            foreach (EngineCounter engine in _engines)
            {
                try
                {
                    float reading = engine.Counter.NextValue();

                    // Instances are summed per kind across processes. For example, 3D readings of
                    // 20 and 15 give graphics 35, and two VideoDecode readings of 10 and 5 give
                    // video 15, before EngineLoad combines them.
                    if (engine.Kind.Equals("VideoDecode", StringComparison.OrdinalIgnoreCase)) { video += reading; anyVideo = true; }
                    else { graphics += reading; anyGraphics = true; }
                }
                catch (Exception ex)
                {
                    LogReason("GPU load unavailable. A graphics counter stopped. " + ex.GetType().Name);
                    dead.Add(engine);
                }
            }

            foreach (EngineCounter engine in dead)
            {
                SafeDispose(engine.Counter);
                _engines.Remove(engine);
            }

            // A null result means unknown: GraphicsKnown becomes false and GraphicsPercent is 0.
            int? graphicsPercent = PresenterLoadScale.EngineLoad(anyGraphics, graphics, anyVideo, video);
            // Warns only while engines are still attached; an empty engine list was already
            // explained when attaching.
            if (_engines.Count > 0 && !graphicsPercent.HasValue) LogReason("GPU load unavailable. The 3D and video-decode counters did not return a reading.");

            long used = 0;
            bool anyVideoMemory = false;
            List<PerformanceCounter> deadVideo = new List<PerformanceCounter>();

            foreach (PerformanceCounter counter in _video)
            {
                try
                {
                    float reading = counter.NextValue();
                    // Readings of zero or less add nothing, and the cast drops fractions. Two
                    // adapters reading 1.5e9 and 0.5e9 give 2000000000 bytes used.
                    if (reading > 0f) used += (long)reading;
                    // Set even for a zero reading, so a counter that answered reports a known
                    // usage of 0.
                    anyVideoMemory = true;
                }
                catch (Exception ex)
                {
                    LogReason("A video-memory counter stopped. " + ex.GetType().Name + ": " + ex.Message);
                    deadVideo.Add(counter);
                }
            }

            foreach (PerformanceCounter counter in deadVideo)
            {
                SafeDispose(counter);
                _video.Remove(counter);
            }

            bool memoryKnown = false;
            int memoryPercent = 0;
            long memoryUsed = 0;
            long memoryTotal = 0;

            try
            {
                // GlobalMemoryStatusEx requires Length to hold the structure size before the call.
                MemoryStatusEx status = new MemoryStatusEx { Length = (uint)Marshal.SizeOf<MemoryStatusEx>() };

                if (GlobalMemoryStatusEx(ref status))
                {
                    memoryKnown = true;
                    memoryPercent = PresenterLoadScale.Clamp(status.MemoryLoad);
                    memoryTotal = (long)status.TotalPhys;
                    // Used is total minus available: 16 GiB total with 6 GiB available reports 10
                    // GiB used.
                    memoryUsed = (long)(status.TotalPhys - status.AvailPhys);
                }
            }
            catch (Exception ex)
            {
                LogReason("Presenter load meter could not read system memory. " + ex.GetType().Name + ": " + ex.Message);
            }

            // Each part is copied in separately, so a failure in one source leaves the other parts
            // known.
            return new PresenterLoadReading
            {
                CpuKnown = value.CpuKnown,
                CpuPercent = value.CpuPercent,
                MemoryKnown = memoryKnown,
                MemoryPercent = memoryPercent,
                MemoryUsedBytes = memoryUsed,
                MemoryTotalBytes = memoryTotal,
                GraphicsKnown = graphicsPercent.HasValue,
                GraphicsPercent = graphicsPercent ?? 0,
                VideoKnown = anyVideoMemory,
                VideoUsedBytes = used,
                VideoTotalBytes = _videoTotal
            };
        }

        private void LogReason(string message)
        {
            // HashSet.Add returns false for a text already present, which is what suppresses the
            // repeat.
            if (!_logged.Add(message)) return;

            SimpleFileLogger.LogWarning(message);
        }

        private void DisposeCounters()
        {
            SafeDispose(_cpu);
            _cpu = null;
            DropEngines();
            DropVideo();
        }

        private void DropEngines()
        {
            foreach (EngineCounter engine in _engines) SafeDispose(engine.Counter);
            _engines.Clear();
        }

        private void DropVideo()
        {
            foreach (PerformanceCounter counter in _video) SafeDispose(counter);
            _video.Clear();
        }

        /// <summary>
        /// Dispose errors are swallowed, so one failing counter cannot stop the ones after it in a
        /// loop from being released.
        /// </summary>
        private static void SafeDispose(IDisposable item)
        {
            if (item == null) return;

            try { item.Dispose(); }
            catch (Exception) {}
        }

        // Graphics memory through DXGI
        //
        //   int CreateDXGIFactory1(REFIID iid, void** factory)
        //   HRESULT IDXGIFactory::EnumAdapters (slot 7)(IDXGIFactory self, UINT index, IDXGIAdapter** out)
        //   HRESULT IDXGIAdapter::GetDesc      (slot 8)(IDXGIAdapter self, DXGI_ADAPTER_DESC* out)
        //   ULONG   IDXGIAdapter::Release      (slot 2)(IDXGIAdapter self)
        //
        // IUnknown occupies slots 0-2 (QueryInterface, AddRef, Release) and IDXGIObject slots 3-6
        // on both interfaces, so EnumAdapters is slot 7 and GetDesc is slot 8. Reading the wrong
        // slot would call the wrong routine, so these are kept as named constants.
        //
        // The adapter's own 128-character name and its dedicated memory are described by
        // AdapterDesc. DedicatedSystemMemory and SharedSystemMemory are declared to keep the
        // layout exact, but only the dedicated (on-card) figure is used: shared memory is
        // borrowed from system RAM, so adding it in would overstate what the card holds.
        private const int EnumAdaptersSlot = 7;
        private const int GetDescSlot = 8;
        private const int ReleaseSlot = 2;

        /// <summary>
        /// Returns false on failure, which Sample treats as memory unknown.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "GlobalMemoryStatusEx")]
        private static extern bool GlobalMemoryStatusEx(ref MemoryStatusEx status);

        /// <summary>
        /// Returns an HRESULT, and negative values are failures. On success the factory holds a
        /// reference that DedicatedVideoBytes must Release.
        /// </summary>
        [DllImport("dxgi.dll", EntryPoint = "CreateDXGIFactory1", ExactSpelling = true)]
        private static extern int CreateDXGIFactory1(ref Guid riid, out IntPtr factory);

        // IDXGIAdapter::GetDesc is stdcall, so the vtable call must be too. The calling
        // convention has no effect on 64-bit Windows, but it must be named correctly.
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int EnumAdaptersDelegate(IntPtr self, uint index, out IntPtr adapter);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int GetDescDelegate(IntPtr self, ref AdapterDesc desc);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint ReleaseDelegate(IntPtr self);

        /// <summary>
        /// Field order and widths follow MEMORYSTATUSEX, and Length is its size field. A reordered
        /// field would shift every value after it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MemoryStatusEx
        {
            public uint Length;
            public uint MemoryLoad;
            public ulong TotalPhys;
            public ulong AvailPhys;
            public ulong TotalPageFile;
            public ulong AvailPageFile;
            public ulong TotalVirtual;
            public ulong AvailVirtual;
            public ulong AvailExtendedVirtual;
        }

        /// <summary>
        /// The Unicode charset makes Description 128 UTF-16 characters. UIntPtr fields match SIZE_T
        /// width in both 32-bit and 64-bit processes, and AdapterLuid fills the 8-byte LUID.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct AdapterDesc
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Description;
            public uint VendorId;
            public uint DeviceId;
            public uint SubSysId;
            public uint Revision;
            public UIntPtr DedicatedVideoMemory;
            public UIntPtr DedicatedSystemMemory;
            public UIntPtr SharedSystemMemory;
            public long AdapterLuid;
        }

        // Every video card's dedicated memory, summed. This is the whole machine's total dedicated
        // graphics memory at start-up, not one card's, since a presenter PC may carry two and Windows
        // spreads the counters across both. Failure returns zero.
        private long DedicatedVideoBytes()
        {
            // Starts at zero so the finally Release does nothing if CreateDXGIFactory1 throws
            // before assigning it.
            IntPtr factory = IntPtr.Zero;

            try
            {
                Guid iid = new Guid("770aae78-f26f-4dba-a829-253c83d1b387"); // IID_IDXGIFactory1

                if (CreateDXGIFactory1(ref iid, out factory) < 0 || factory == IntPtr.Zero)
                {
                    factory = IntPtr.Zero; // the factory is not retained on failure
                    return 0;
                }

                long total = 0;
                // Resolved once from the factory and reused for every index.
                EnumAdaptersDelegate enumAdapters = Vtable<EnumAdaptersDelegate>(factory, EnumAdaptersSlot);

                // EnumAdapters returns DXGI_ERROR_NOT_FOUND once the index runs past the last
                // adapter, so an unbounded loop would always end there. Eight is more adapters
                // than any presenter PC carries and keeps the loop finite regardless.
                for (uint index = 0; index < 8; index++)
                {
                    IntPtr adapter = IntPtr.Zero;

                    try
                    {
                        // The first failing index ends the loop. With two adapters, indices 0 and
                        // 1 succeed and index 2 stops it.
                        if (enumAdapters(factory, index, out adapter) < 0 || adapter == IntPtr.Zero)
                        {
                            adapter = IntPtr.Zero; // not retained; Release on it would be undefined
                            break;
                        }

                        GetDescDelegate getDesc = Vtable<GetDescDelegate>(adapter, GetDescSlot);
                        AdapterDesc desc = new AdapterDesc();

                        // A failed GetDesc only skips that adapter's memory; enumeration continues
                        // with the next index.
                        if (getDesc(adapter, ref desc) >= 0) total += (long)desc.DedicatedVideoMemory;
                    }
                    finally
                    {
                        // Releases each adapter reference even if GetDesc throws; after a failed
                        // enumeration the pointer is zero and Release ignores it.
                        Release(adapter);
                    }
                }

                return total;
            }
            catch (Exception ex)
            {
                LogReason("Presenter load meter could not read the video memory total. " + ex.GetType().Name + ": " + ex.Message);
                return 0;
            }
            finally
            {
                // Runs on success, on the early zero return and after an exception, so the factory
                // reference is always dropped once created.
                Release(factory);
            }
        }

        /// <summary>
        /// Reads the object's first pointer as its vtable, then the entry at slot times pointer
        /// size. On 64-bit, slot 8 is at byte offset 64.
        /// </summary>
        private static T Vtable<T>(IntPtr com, int slot) where T : Delegate
        {
            IntPtr table = Marshal.ReadIntPtr(com);
            return Marshal.GetDelegateForFunctionPointer<T>(Marshal.ReadIntPtr(table, slot * IntPtr.Size));
        }

        // Guarded: if the object was never created there is nothing to release and no valid
        // pointer to dereference.
        private static void Release(IntPtr com)
        {
            if (com == IntPtr.Zero) return;

            // Errors from Release are swallowed so cleanup inside a finally cannot replace the
            // result or exception already in flight.
            try { Vtable<ReleaseDelegate>(com, ReleaseSlot)(com); }
            catch (Exception) {}
        }

        /// <summary>
        /// Pairs each GPU Engine counter with the kind parsed from its instance name, so Sample can
        /// route its reading without parsing the name again.
        /// </summary>
        private sealed class EngineCounter
        {
            public EngineCounter(string kind, PerformanceCounter counter)
            {
                Kind = kind;
                Counter = counter;
            }

            public string Kind { get; }
            public PerformanceCounter Counter { get; }
        }
    }
}
