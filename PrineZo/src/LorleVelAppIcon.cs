using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PrineZo;

/// <summary>
/// Gives every open form the LorleVel™ icon in its title bar and in the taskbar, using the
/// frame of the embedded icon that best fits the form's own DPI.
///
/// A form is only touched from the thread that owns it. The icon is applied when the message
/// loop shows a window, whenever the application goes idle, when a form gets a new handle and
/// when its DPI changes.
/// </summary>
internal static class LorleVelAppIcon
{
	private const string ResourceName = "PrineZo.lorlevel.ico";
	private const int WM_SETICON = 0x0080;
	private const int WM_SHOWWINDOW = 0x0018;
	private const int ICON_SMALL = 0;
	private const int ICON_BIG = 1;

	/// <summary>The frame sizes an icon is picked from.</summary>
	private static readonly int[] Sizes = { 16, 20, 24, 32, 40, 48, 64, 128, 256 };

	/// <summary>The icons last given to a form and whether they reached its window.</summary>
	private sealed class Applied
	{
		public Icon Small { get; set; }
		public Icon Large { get; set; }
		public bool Pushed { get; set; }
	}

	private static bool _installed;
	private static bool _applying;
	/// <summary>
	/// Read once when the class is first used; null when the resource is missing, and then no form
	/// is ever given the icon.
	/// </summary>
	private static readonly byte[] IconBytes = LoadBytes();

	/// <summary>Each form, and the icons it was last given.</summary>
	private static readonly ConditionalWeakTable<Form, Applied> AppliedForms = new();

	/// <summary>The icon loaded at each frame size, cached.</summary>
	private static readonly Dictionary<int, Icon> Icons = new();

	/// <summary>Reapplies the icon whenever a window is shown.</summary>
	private sealed class ShowFilter : IMessageFilter
	{
		public bool PreFilterMessage(ref Message message)
		{
			if (message.Msg == WM_SHOWWINDOW) ApplyToOpenForms();
			return false;
		}
	}

	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	private static extern nint SendMessage(nint hWnd, int msg, nint wParam, nint lParam);

	public static void Install()
	{
		if (_installed) return;
		_installed = true;

		Application.AddMessageFilter(new ShowFilter());
		Application.Idle += (_, _) => ApplyToOpenForms();
		ApplyToOpenForms();
	}

	private static byte[] LoadBytes()
	{
		using var stream = typeof(LorleVelAppIcon).Assembly.GetManifestResourceStream(ResourceName);
		if (stream is null)
			return null;
		using var copy = new MemoryStream();
		stream.CopyTo(copy);
		return copy.ToArray();
	}

	/// <summary>Implemented by a form that runs on a thread of its own, naming that thread.</summary>
	internal interface ISeparateUiThread
	{
		int CreatorThreadId { get; }
	}

	internal static bool CanTouch(Form form)
	{
		if (form is null || form.IsDisposed)
			return false;
		if (form is ISeparateUiThread own)
			return own.CreatorThreadId == Environment.CurrentManagedThreadId;
		// A form whose handle exists on another thread cannot take a message from this one.
		return !form.IsHandleCreated || !form.InvokeRequired;
	}

	/// <summary>Applies the icon to one form when it can be touched from this thread.</summary>
	internal static void ApplyOnOwningThread(Form form)
	{
		if (!CanTouch(form))
			return;
		Apply(form);
	}

	/// <summary>
	/// Runs from the message filter and from Idle, so the flag stops a show message raised by
	/// applying from re-entering the loop.
	/// </summary>
	private static void ApplyToOpenForms()
	{
		if (_applying || IconBytes is null)
			return;
		_applying = true;
		try
		{
			// Copied first because setting an icon can open or close forms and change the
			// collection while it is walked.
			foreach (var form in Application.OpenForms.Cast<Form>().ToArray())
				if (CanTouch(form))
					Apply(form);
		}
		finally
		{
			_applying = false;
		}
	}

	/// <summary>
	/// Gives a form the icons for its own DPI, both in its icon property and in its window,
	/// unless it already has them. Runs on the form's own thread.
	/// </summary>
	private static void Apply(Form form)
	{
		if (!CanTouch(form) || IconBytes is null)
			return;

		// A DPI below 96 is treated as 96, so the icons are never scaled below 32 and 16 px.
		int dpi = form.DeviceDpi >= 96 ? form.DeviceDpi : 96;

		// 32 and 16 px at 96 DPI, scaled to the form's DPI.
		var largeIcon = IconFor(Scale(32, dpi));
		var smallIcon = IconFor(Scale(16, dpi));

		// The handlers are hooked only when a form is first seen, so a form never collects a
		// second pair of them.
		if (AppliedForms.TryGetValue(form, out var applied) is false)
		{
			applied = new Applied();
			AppliedForms.Add(form, applied);
			// A recreated window does not keep the icon it was sent.
			form.HandleCreated += (_, _) => PushAfterCreate(form);
			// A form moved to a screen with another scale takes the frames for that scale.
			form.DpiChanged += (_, _) => Apply(form);
		}

		// Nothing is done when the same cached icons are already set and sent, or when there is no
		// window yet to send them to.
		bool upToDate = ReferenceEquals(applied.Small, smallIcon)
			&& ReferenceEquals(applied.Large, largeIcon)
			&& ReferenceEquals(form.Icon, largeIcon)
			&& (applied.Pushed // `Pushed` is cleared again when a fresh handle is created, so false forces the push below
			|| form.IsHandleCreated is false);
		if (upToDate) return;

		applied.Small = smallIcon;
		applied.Large = largeIcon;
		applied.Pushed = false;
		if (ReferenceEquals(form.Icon, largeIcon) is false) form.Icon = largeIcon;
		if (form.IsHandleCreated)
		{
			Push(form);
			applied.Pushed = true;
		}
	}

	/// <summary>
	/// A fresh handle has lost the icon it was sent, so the icon is applied again once the
	/// message being handled now has finished.
	/// </summary>
	private static void PushAfterCreate(Form form)
	{
		if (AppliedForms.TryGetValue(form, out var applied))
			applied.Pushed = false;
		// Only the owning thread may queue the reapply; otherwise the flag stays cleared and the
		// next idle pass pushes the icon.
		if (form.IsDisposed || !form.IsHandleCreated || form.InvokeRequired)
			return;
		try
		{
			// Posted rather than done inside HandleCreated, so the icon is sent after the window
			// has finished being created.
			form.BeginInvoke(() =>
			{
				if (form.IsDisposed is false && form.IsHandleCreated)
					Apply(form);
			});
		}
		catch (InvalidOperationException)
		{
			// Disposed between the check and the handoff.
		}
	}

	/// <summary>This sends the form's own messages, so it must be on the form's thread.</summary>
	private static void Push(Form form)
	{
		if (form.IsDisposed || !form.IsHandleCreated || form.InvokeRequired)
			return;
		if (!AppliedForms.TryGetValue(form, out var applied) || applied.Small is null || applied.Large is null)
			return;
		// Sent directly because setting Form.Icon alone gives the window one icon, and the taskbar
		// wants its own large frame.
		SendMessage(form.Handle, WM_SETICON, ICON_SMALL, applied.Small.Handle);
		SendMessage(form.Handle, WM_SETICON, ICON_BIG, applied.Large.Handle);
	}

	/// <summary>
	/// Icons are cached per frame and never disposed, so every form shares the same Icon objects
	/// and ReferenceEquals can find them.
	/// </summary>
	private static Icon IconFor(int pixels)
	{
		int frame = Nearest(pixels);
		lock (Icons)
		{
			if (Icons.TryGetValue(frame, out var cached))
				return cached;
			using var stream = new MemoryStream(IconBytes, writable: false);
			var icon = new Icon(stream, frame, frame);
			Icons[frame] = icon;
			return icon;
		}
	}

	/// <summary>
	/// For example, 16 px at 144 DPI is 24, and 32 px at 120 DPI is 40.
	/// </summary>
	private static int Scale(int pixelsAt96Dpi, int dpi) =>
		(int)Math.Round(pixelsAt96Dpi * (dpi / 96.0));

	/// <summary>
	/// On a tie the smaller size wins, because only a strictly closer size replaces the best. For
	/// example, 36 gives 32.
	/// </summary>
	private static int Nearest(int pixels)
	{
		int best = Sizes[0];
		int distance = Math.Abs(best - pixels);
		foreach (int size in Sizes)
		{
			int offBy = Math.Abs(size - pixels);
			if (offBy < distance)
			{
				best = size;
				distance = offBy;
			}
		}
		return best;
	}
}
