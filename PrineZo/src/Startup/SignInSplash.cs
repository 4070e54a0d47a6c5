using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// A small "please wait" window laid over the sign-in screen (or the middle of the screen) while
/// the database is opened and prepared, and while the main menu is built after sign-in. It runs
/// on its own thread, so it keeps drawing while the startup work holds the main thread. The
/// status line is a Strings key (SignInSplash_*).
/// </summary>
public static class SignInSplash
{
    /// <summary>The longest a splash opened during startup stays up if nobody closes it.</summary>
    public static readonly TimeSpan StartupLifetime = TimeSpan.FromMinutes(3);

    private static readonly object Gate = new();
    private static SplashForm? _form;
    private static Thread? _thread;
    private static ManualResetEventSlim? _closed;
    private static volatile string _key = string.Empty;
    private static bool _closeAsked;

    /// <summary>True while a splash is up or coming up.</summary>
    public static bool IsOpen
    {
        get
        {
            lock (Gate)
            {
                return _thread != null && _closed != null && !_closed.IsSet;
            }
        }
    }

    public static void Open(Form? over, string key)
    {
        Open(over, key, 0, StartupLifetime);
    }

    /// <summary>
    /// Opens the splash over <paramref name="over"/> (or centred on the screen), after
    /// <paramref name="delayMilliseconds"/>, for at most <paramref name="lifetime"/>. A splash
    /// already open only takes the new status line.
    /// </summary>
    public static void Open(Form? over, string key, int delayMilliseconds, TimeSpan lifetime)
    {
        if (!string.IsNullOrWhiteSpace(key))
        {
            _key = key;
        }

        Rectangle area = Screen.PrimaryScreen?.WorkingArea ?? new Rectangle(0, 0, 1024, 768);
        if (over != null && !over.IsDisposed && over.Visible && !over.InvokeRequired)
        {
            area = over.Bounds;
        }

        lock (Gate)
        {
            if (_thread != null && _closed != null && !_closed.IsSet)
            {
                Report(_key);
                return;
            }

            var closed = new ManualResetEventSlim(false);
            _closed = closed;
            // A close asked for before the new splash thread runs still counts.
            _closeAsked = false;
            var thread = new Thread(() => Run(area, Math.Max(0, delayMilliseconds), lifetime, closed))
            {
                IsBackground = true,
                Name = "LorleVel.SignInSplash",
            };
            thread.SetApartmentState(ApartmentState.STA);
            _thread = thread;
            thread.Start();
        }
    }

    /// <summary>Shows a new status line; nothing happens when no splash is up.</summary>
    public static void Report(string key)
    {
        if (string.IsNullOrWhiteSpace(key))
        {
            return;
        }
        _key = key;
        Post(form => form.SetStatus(key));
    }

    /// <summary>Closes the splash once <paramref name="form"/> has been shown.</summary>
    public static void DismissWhenShown(Form form)
    {
        DismissWhenShown(form, null);
    }

    /// <summary>Shows <paramref name="key"/> and closes the splash once <paramref name="form"/> has been shown.</summary>
    public static void DismissWhenShown(Form form, string? key)
    {
        if (!string.IsNullOrWhiteSpace(key))
        {
            Report(key!);
        }
        if (form == null || form.IsDisposed || form.Visible)
        {
            Close();
            return;
        }

        void closeOnce(object? sender, EventArgs e)
        {
            form.Shown -= closeOnce;
            Close();
        }

        form.Shown += closeOnce;
    }

    /// <summary>Brings <paramref name="form"/> back in front after the splash went down over it.</summary>
    public static void BringForward(Form form)
    {
        if (form == null || form.IsDisposed || !form.Visible)
        {
            return;
        }
        form.BringToFront();
        form.Activate();
    }

    /// <summary>Asks the splash to close and returns without waiting.</summary>
    public static void Close()
    {
        ManualResetEventSlim? closed;
        lock (Gate)
        {
            closed = _closed;
        }
        if (closed == null || closed.IsSet)
        {
            return;
        }
        Post(form => form.Close());
        // A splash still waiting out its delay has no form yet; it sees the flag and never shows.
        lock (Gate)
        {
            _closeAsked = true;
        }
    }

    /// <summary>Closes the splash and waits at most <paramref name="milliseconds"/> for it to go down.</summary>
    public static void CloseAndWait(int milliseconds)
    {
        ManualResetEventSlim? closed;
        lock (Gate)
        {
            closed = _closed;
        }
        Close();
        if (closed != null && !closed.Wait(Math.Max(0, milliseconds)))
        {
            SimpleFileLogger.WriteWarning("The sign-in splash did not close in time.");
        }
    }

    private static void Run(Rectangle area, int delayMilliseconds, TimeSpan lifetime, ManualResetEventSlim closed)
    {
        try
        {
            if (delayMilliseconds > 0)
            {
                Thread.Sleep(delayMilliseconds);
            }
            lock (Gate)
            {
                if (_closeAsked)
                {
                    return;
                }
            }

            using var form = new SplashForm(area, _key);
            using var lifetimeTimer = new System.Windows.Forms.Timer { Interval = (int)Math.Min(int.MaxValue, Math.Max(1000, lifetime.TotalMilliseconds)) };
            lifetimeTimer.Tick += (_, _) => form.Close();
            form.Shown += (_, _) => lifetimeTimer.Start();
            lock (Gate)
            {
                _form = form;
            }
            Application.Run(form);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.WriteWarning("The sign-in splash could not be shown.", ex);
        }
        finally
        {
            lock (Gate)
            {
                _form = null;
                _thread = null;
            }
            closed.Set();
        }
    }

    private static void Post(Action<SplashForm> action)
    {
        SplashForm? form;
        lock (Gate)
        {
            form = _form;
        }
        if (form == null || form.IsDisposed || !form.IsHandleCreated)
        {
            return;
        }
        try
        {
            form.BeginInvoke(new Action(() =>
            {
                if (!form.IsDisposed)
                {
                    action(form);
                }
            }));
        }
        catch (InvalidOperationException)
        {
            // The form closed between the check and the post.
        }
    }

    private sealed class SplashForm : Form
    {
        private readonly Label _status;

        public SplashForm(Rectangle area, string key)
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            BackColor = Color.FromArgb(15, 37, 71);
            ForeColor = Color.White;
            Size = new Size(420, 96);
            Location = new Point(area.Left + (area.Width - Width) / 2, area.Top + (area.Height - Height) / 2);
            _status = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font(FontFamily.GenericSansSerif, 11f),
                Text = StatusText(key),
            };
            Controls.Add(_status);
        }

        public void SetStatus(string key)
        {
            _status.Text = StatusText(key);
        }

        private static string StatusText(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return string.Empty;
            }
            try
            {
                return Strings.Get(key);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
