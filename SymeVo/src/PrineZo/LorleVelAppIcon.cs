/*
 * Sets the window icon of every open WinForms form from one embedded .ico resource, picking a
 * frame size to suit each form's DPI. Install hooks a message filter for WM_SHOWWINDOW and the
 * Idle event, so ApplyToOpenForms runs again and again. That method walks Application.OpenForms
 * and calls Apply on each form the current thread may touch. Apply scales 16 and 32 pixels by the
 * DPI, sets Form.Icon to the large icon and, once a handle exists, sends WM_SETICON for both
 * sizes. A weak per-form table records what was last set, so repeated calls return early, and
 * decoded icons are cached per size and shared by all forms.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PrineZo;

/// <summary>
/// Gives every open form the LorleVel™ icon, chosen per DPI and pushed again
/// when a window is shown.
/// </summary>
internal static class LorleVelAppIcon
{
    private const string ResourceName = "PrineZo.lorlevel.ico";
    /// <summary>
    /// Candidate frame sizes in ascending order; Nearest picks from this list, and its tie rule
    /// depends on the order.
    /// </summary>
    private static readonly int[] Sizes = { 16, 20, 24, 32, 40, 48, 64, 128, 256 };
    /// <summary>
    /// Read once at type initialisation. When the resource is absent this stays null, and
    /// ApplyToOpenForms and Apply then do nothing.
    /// </summary>
    private static readonly byte[]? IconBytes = LoadBytes();
    /// <summary>
    /// One decoded Icon per frame size, shared by every form and guarded by a lock on this
    /// dictionary.
    /// </summary>
    private static readonly Dictionary<int, Icon> Icons = new();
    /// <summary>
    /// Weak keys, so a form's entry does not keep a closed form alive.
    /// </summary>
    private static readonly ConditionalWeakTable<Form, Applied> AppliedForms = new();
    private static bool _installed;
    /// <summary>
    /// Set while ApplyToOpenForms runs, so a nested call returns at once.
    /// </summary>
    private static bool _applying;

    public static void Install()
    {
        // Install takes effect only once; later calls add no second filter or Idle handler.
        if (_installed)
        {
            return;
        }

        _installed = true;
        Application.AddMessageFilter(new ShowFilter());
        // Idle fires after each pass of the message loop, so forms opened later also get the icon.
        Application.Idle += delegate { ApplyToOpenForms(); };
        ApplyToOpenForms();
    }

    private static byte[]? LoadBytes()
    {
        using var stream = typeof(LorleVelAppIcon).Assembly.GetManifestResourceStream(ResourceName);
        if (stream is null)
        {
            return null;
        }

        using var memory = new MemoryStream();
        stream.CopyTo(memory);
        return memory.ToArray();
    }

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    private sealed class ShowFilter : IMessageFilter
    {
        public bool PreFilterMessage(ref Message message)
        {
            // Returning false lets the message reach the window as usual.
            if (message.Msg == WM_SHOWWINDOW)
            {
                ApplyToOpenForms();
            }

            return false;
        }
    }

    private sealed class Applied
    {
        public Icon? Small { get; set; }
        public Icon? Large { get; set; }
        /// <summary>
        /// True once WM_SETICON has been sent for Small and Large on the form's current handle.
        /// </summary>
        public bool Pushed { get; set; }
    }

    private const int WM_SETICON = 0x0080;
    private const int WM_SHOWWINDOW = 0x0018;
    private const int ICON_SMALL = 0;
    private const int ICON_BIG = 1;

    /// <summary>
    /// Whether the calling thread may touch the form: WinForms refuses Handle,
    /// DeviceDpi and icon access from any thread but the one that created the
    /// handle.
    /// </summary>
    internal static bool CanTouch(Form form)
    {
        if (form is null || form.IsDisposed)
        {
            return false;
        }

        // A form on its own UI thread is touched only from that thread.
        if (form is ISeparateUiThread separate)
        {
            return separate.CreatorThreadId == Environment.CurrentManagedThreadId;
        }

        // A form with no handle has no owning thread yet, so any thread may set its properties.
        return form.IsHandleCreated == false || form.InvokeRequired == false;
    }

    /// <summary>
    /// Applies the icon when the calling thread may touch the form.
    /// </summary>
    internal static void ApplyOnOwningThread(Form form)
    {
        if (!CanTouch(form))
        {
            return;
        }

        Apply(form);
    }

    private static void ApplyToOpenForms()
    {
        if (_applying || IconBytes is null)
        {
            return;
        }

        _applying = true;
        try
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (CanTouch(form))
                {
                    Apply(form);
                }
            }
        }
        finally
        {
            _applying = false;
        }
    }

    private static void Apply(Form form)
    {
        if (!CanTouch(form) || IconBytes is null)
        {
            return;
        }

        // DPI below 96 counts as 96. At 144 DPI, for example, Scale gives 48 and 24, and Nearest
        // keeps 48 and 24.
        var dpi = form.DeviceDpi >= 96 ? form.DeviceDpi : 96;
        var big = IconFor(Scale(32, dpi));
        var small = IconFor(Scale(16, dpi));

        // On the first visit the handlers are wired. A recreated handle needs WM_SETICON again,
        // and a DPI change may need other frame sizes.
        if (!AppliedForms.TryGetValue(form, out var applied))
        {
            applied = new Applied();
            AppliedForms.Add(form, applied);
            form.HandleCreated += delegate { PushAfterCreate(form); };
            form.DpiChanged += delegate { Apply(form); };
        }

        // Return early when the sizes are unchanged, Form.Icon already matches, and either the
        // handle has the icons or there is no handle yet.
        if (Equals(applied.Small, small) && Equals(applied.Large, big) && Equals(form.Icon, big) && (applied.Pushed || !form.IsHandleCreated))
        {
            return;
        }

        applied.Small = small;
        applied.Large = big;
        applied.Pushed = false;
        if (!Equals(form.Icon, big))
        {
            form.Icon = big;
        }

        if (form.IsHandleCreated)
        {
            Push(form);
            applied.Pushed = true;
        }
    }

    private static void PushAfterCreate(Form form)
    {
        // A new handle has none of the icons sent to the old one.
        if (AppliedForms.TryGetValue(form, out var applied))
        {
            applied.Pushed = false;
        }

        // The icon is applied once the owning thread's message loop gets to
        // it, and never from another thread.
        if (form.IsDisposed || !form.IsHandleCreated || form.InvokeRequired)
        {
            return;
        }

        try
        {
            // Deferred through the message loop, so Apply runs after handle creation has finished.
            // BeginInvoke throws InvalidOperationException if the handle is already gone, and that
            // case is ignored.
            form.BeginInvoke(delegate
            {
                if (!form.IsDisposed && form.IsHandleCreated)
                {
                    Apply(form);
                }
            });
        }
        catch (InvalidOperationException)
        {
        }
    }

    private static void Push(Form form)
    {
        if (form.IsDisposed || !form.IsHandleCreated || form.InvokeRequired)
        {
            return;
        }

        // Push only sends icons that Apply has recorded first.
        if (!AppliedForms.TryGetValue(form, out var applied) || applied.Small is null || applied.Large is null)
        {
            return;
        }

        SendMessage(form.Handle, WM_SETICON, (IntPtr)ICON_SMALL, applied.Small.Handle);
        SendMessage(form.Handle, WM_SETICON, (IntPtr)ICON_BIG, applied.Large.Handle);
    }

    private static Icon IconFor(int pixels)
    {
        var size = Nearest(pixels);
        // Forms on separate UI threads may call this at the same time.
        lock (Icons)
        {
            if (Icons.TryGetValue(size, out var existing))
            {
                return existing;
            }

            using var source = new MemoryStream(IconBytes!, writable: false);
            // Icon(stream, width, height) takes the frame in the file closest to the requested
            // size.
            var icon = new Icon(source, size, size);
            Icons[size] = icon;
            return icon;
        }
    }

    private static int Scale(int pixelsAt96Dpi, int dpi)
    {
        // Example: Scale(16, 120) gives round(16 × 1.25) = 20.
        return (int)Math.Round(pixelsAt96Dpi * (dpi / 96.0));
    }

    private static int Nearest(int pixels)
    {
        var best = Sizes[0];
        var bestGap = Math.Abs(best - pixels);
        foreach (var candidate in Sizes)
        {
            var gap = Math.Abs(candidate - pixels);
            // Strict less-than keeps the earlier, smaller size on a tie: 36 pixels gives a gap of
            // 4 to both 32 and 40, and 32 is kept.
            if (gap < bestGap)
            {
                best = candidate;
                bestGap = gap;
            }
        }

        return best;
    }

    /// <summary>
    /// A form that runs on its own UI thread and reports the id of the thread
    /// that created it.
    /// </summary>
    internal interface ISeparateUiThread
    {
        int CreatorThreadId { get; }
    }
}
