using System;
using System.Windows.Forms;
using PrineZo.Properties;

namespace PrineZo
{
    /// <summary>
    /// Owns LorleVel's choice of hardware or software video for the current session.
    /// 
    /// Once the graphics device has gone, video is software for the rest of the
    /// session. The switch is logged once; a later loss is logged again at most once
    /// per <see cref="LogGapMilliseconds"/>.
    /// </summary>
    public sealed class GraphicsDeviceSession
    {
        // DXGI / Media Foundation device-removed family.
        public const int DxgiDeviceRemoved = unchecked((int)0x887A0005);
        public const int DxgiDeviceHung = unchecked((int)0x887A0006);
        public const int DxgiDeviceReset = unchecked((int)0x887A0007);
        public const int DxgiDriverInternal = unchecked((int)0x887A0020);
        public const int DxgiAccessLost = unchecked((int)0x887A0026);
        public const int MfDeviceNotInitialized = unchecked((int)0x80041000);
        public const int MfNewVideoDevice = unchecked((int)0x80041001);
        public const int OutOfMemoryHResult = unchecked((int)0x8007000E);

        /// <summary>
        /// Any one device problem can surface from several places at once, so a repeat
        /// is logged at most once in this many milliseconds.
        /// </summary>
        public const int LogGapMilliseconds = 15000;

        /// <summary>
        /// One shared instance for the app; only this instance drops presenter surfaces when it
        /// switches to software.
        /// </summary>
        public static GraphicsDeviceSession Current { get; } = new GraphicsDeviceSession();

        private readonly Action<string> _log;
        private Func<long> _now;
        private readonly object _gate = new();
        private bool _preferHardware = true;
        private bool _sessionSoftware;
        private bool _switchLogged;
        private long _lastLog;
        private int _generation;

        public GraphicsDeviceSession(Action<string>? log = null)
        {
            // With no logger given, lines go to the file log as warnings.
            _log = log ?? (line => SimpleFileLogger.LogWarning(line, null));
            // TickCount64 is monotonic milliseconds since boot, so the log gap is not moved by
            // wall-clock changes.
            _now = () => Environment.TickCount64;
        }

        /// <summary>The operator's Settings choice. False means software for good.</summary>
        public bool HardwarePreference
        {
            get { lock (_gate) { return _preferHardware; } }
        }

        /// <summary>The device was lost and video is software for this session.</summary>
        public bool SessionSoftware
        {
            get { lock (_gate) { return _sessionSoftware; } }
        }

        /// <summary>True while a surface may keep hardware acceleration.</summary>
        public bool UseHardware
        {
            // Software when either the operator said so or the device was lost this session.
            get { lock (_gate) { return _preferHardware && !_sessionSoftware; } }
        }

        /// <summary>Counts recoveries.</summary>
        public int Generation
        {
            // Rises on every reported problem, including repeats after the switch, so callers can
            // tell a rebuild happened since they last looked.
            get { lock (_gate) { return _generation; } }
        }

        /// <summary>
        /// Command-line switches for the embedded browser. Empty while hardware is in use.
        /// When the operator has turned hardware acceleration off, their choice rules.
        /// </summary>
        public string BrowserArguments => UseHardware ? string.Empty : "--disable-gpu --disable-gpu-compositing";

        /// <summary>Records the Settings choice without logging or clearing anything.</summary>
        public void ApplyPreference(bool hardwareAcceleration)
        {
            lock (_gate)
            {
                // Turning hardware back on does not undo a session switch; UseHardware stays false
                // while SessionSoftware is set.
                _preferHardware = hardwareAcceleration;
            }
        }

        /// <summary>Reads the saved choice at startup. A broken store costs nothing.</summary>
        public static void ApplySavedPreference()
        {
            // Hardware is the fallback when the saved choice cannot be read.
            var hardware = true;
            try
            {
                hardware = Settings.Default.UseHardwareVideoAcceleration;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The saved video acceleration choice could not be read.", ex);
            }

            GraphicsDeviceSession.Current.ApplyPreference(hardware);
        }

        public void UseClock(Func<long> now)
        {
            // A null clock restores the system tick count rather than leaving no clock.
            lock (_gate) { _now = now ?? (() => Environment.TickCount64); }
        }

        public void ResetForTests()
        {
            lock (_gate)
            {
                _preferHardware = true;
                _sessionSoftware = false;
                _switchLogged = false;
                _lastLog = 0;
                _generation = 0;
                _now = () => Environment.TickCount64;
            }
        }

        /// <summary>True for the hresult family that means the graphics device is gone.</summary>
        public static bool IsDeviceLoss(int hresult) =>
            hresult == DxgiDeviceRemoved
            || hresult == DxgiDeviceHung
            || hresult == DxgiDeviceReset
            || hresult == DxgiDriverInternal
            || hresult == DxgiAccessLost
            || hresult == MfDeviceNotInitialized
            || hresult == MfNewVideoDevice
            || hresult == OutOfMemoryHResult;

        /// <summary>
        /// An exception that means the device is gone, carried somewhere on the way up.
        /// An AggregateException is searched through its inner exceptions, and the
        /// message is matched as text too.
        /// </summary>
        public static bool IsRecoverable(Exception? ex)
        {
            if (ex is AggregateException aggregate)
            {
                foreach (var inner in aggregate.Flatten().InnerExceptions)
                {
                    // Flatten already lifted nested aggregates' children, so an aggregate left
                    // here has nothing more to give.
                    if (inner is AggregateException) continue;
                    if (IsRecoverable(inner)) return true;
                }
                return false;
            }

            for (var current = ex; current != null; current = current.InnerException)
            {
                // Any OutOfMemoryException counts as device loss, matching the E_OUTOFMEMORY
                // hresult in the list.
                if (current is OutOfMemoryException) return true;
                if (current is System.Runtime.InteropServices.COMException com
                    && IsDeviceLoss(com.HResult))
                {
                    return true;
                }

                // Zero and 0x80131500, the generic .NET exception hresult, are excluded so a plain
                // exception is never taken for device loss.
                if (IsDeviceLoss(current.HResult)
                    && current.HResult != 0
                    && current.HResult != unchecked((int)0x80131500))
                {
                    return true;
                }

                // Message text is checked too, because some device loss arrives as a plain
                // exception with no matching hresult.
                var message = current.Message ?? string.Empty;
                if (message.Contains("CopyDecodedFrame", StringComparison.OrdinalIgnoreCase)
                    || message.Contains("DEVICE_REMOVED", StringComparison.OrdinalIgnoreCase)
                    || message.Contains("device removed", StringComparison.OrdinalIgnoreCase)
                    || message.Contains("device reset", StringComparison.OrdinalIgnoreCase)
                    || message.Contains("hwdec", StringComparison.OrdinalIgnoreCase)
                    || message.Contains("hardware decoder", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the browser reported the GPU process dying.
        /// </summary>
        public static bool IsGpuProcessExit(string? processFailedKind)
        {
            return string.Equals(processFailedKind, "GpuProcessExited", StringComparison.Ordinal);
        }

        /// <summary>
        /// Reports one recoverable device problem. Every caller rebuilds its own
        /// surface; this decides the switch and the message, once.
        /// </summary>
        public GraphicsRecovery Report(Exception? ex, string component, string item)
        {
            // A default result has Handled false, so callers treat the exception as not theirs to
            // recover.
            if (!IsRecoverable(ex)) return default;
            return Note(component, item, ex);
        }

        public GraphicsRecovery ReportKind(string component, string item, string? kind)
        {
            if (!IsGpuProcessExit(kind)) return default;
            return Note(component, item, null);
        }

        private GraphicsRecovery Note(string component, string item, Exception? ex)
        {
            bool switched;
            bool tell;
            lock (_gate)
            {
                // Counted before any decision so every report, even a repeat, is visible in
                // Generation.
                _generation++;
                // Only the first loss while hardware is preferred switches; a loss with hardware
                // already off never reports a switch.
                switched = _preferHardware && !_sessionSoftware;
                if (switched) _sessionSoftware = true;

                var now = _now();
                // From zero the first difference is large, so the first report after start always
                // counts as first.
                var first = now - _lastLog >= LogGapMilliseconds;
                tell = false;

                // The switch message wins over the gap: it is written even inside the 15000 ms
                // window, and only once per session.
                if (switched && !_switchLogged)
                {
                    _switchLogged = true;
                    _lastLog = now;
                    tell = true;
                    Write(SwitchLine(component, item));
                }
                else if (first)
                {
                    _lastLog = now;
                    tell = true;
                    Write(AgainLine(component, item));
                }
            }

            // Done outside the lock so surface teardown cannot run while other threads wait on the
            // gate.
            if (switched && ReferenceEquals(this, Current))
            {
                PresenterVideoRecovery.DropSurfaces(Name(component));
            }

            return new GraphicsRecovery
            {
                Handled = true,
                SwitchedToSoftware = switched,
                Recreate = true,
                TellOperator = tell
            };
        }

        private void Write(string line)
        {
            try
            {
                // Runs inside the lock, so the logger must not call back into this session.
                _log(line);
            }
            catch (Exception)
            {
                // A logger that cannot write must never take video down with it.
            }
        }

        private static string SwitchLine(string component, string item)
        {
            return "Graphics device lost in " + Name(component)
                + " (" + Name(item) + "). LorleVel is using software video for the rest of this session.";
        }

        private static string AgainLine(string component, string item)
        {
            return "Graphics device lost again in " + Name(component) + " (" + Name(item) + ").";
        }

        private static string Name(string? value)
        {
            var trimmed = (value ?? string.Empty).Trim();
            // Blank or null names read as "unknown" so a message never has empty parentheses.
            return trimmed.Length == 0 ? "unknown" : trimmed;
        }
    }
}
