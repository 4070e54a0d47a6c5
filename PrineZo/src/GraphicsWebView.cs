/*
 * Watches WebView2 controls for GPU process crashes and routes those, along with recoverable
 * exceptions reported by callers, to the graphics device session. The session decides whether to
 * retire the shared browser environment and notify the operator. Views are tracked in weak tables,
 * so tracking does not keep a control alive. Arm subscribes each view once, Hook attaches the
 * crash handler once the core exists, and a crashed view is marked retired so CanUse reports
 * false.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace PrineZo;

public static class GraphicsWebView
{
	/// <summary>
	/// ConditionalWeakTable.Add throws on a duplicate key, which the code uses as a once-per-view
	/// guard.
	/// </summary>
	private static readonly ConditionalWeakTable<WebView2, object> Armed = new();
	private static readonly ConditionalWeakTable<WebView2, object> Retired = new();
	private static readonly ConditionalWeakTable<WebView2, object> Hooked = new();

	public static void Arm(WebView2? view)
	{
		if (view == null || view.IsDisposed) return;
		try { Armed.Add(view, view); } catch (ArgumentException) { return; }
		view.CoreWebView2InitializationCompleted += OnReady;
		try
		{
			// Reading CoreWebView2 can throw before initialization. That is ignored, since OnReady
			// hooks the view once initialization completes.
			if (view.CoreWebView2 != null) Hook(view, view.CoreWebView2);
		}
		catch (Exception ex) when (ex is InvalidOperationException or COMException)
		{
		}
	}

	public static bool CanUse(WebView2? view)
	{
		if (view == null || view.IsDisposed) return false;
		return !Retired.TryGetValue(view, out _);
	}

	public static void Note(Exception? ex, string component, string item)
	{
		if (ex == null || !GraphicsDeviceSession.IsRecoverable(ex)) return;
		Recover(component, item, ex);
	}

	public static async Task Ensure(WebView2 view, string component, string item)
	{
		try
		{
			// ConfigureAwait(true) keeps the continuations on the UI context, where the WebView2
			// control is used.
			await view.EnsureCoreWebView2Async(await SharedWebViewEnvironment.GetAsync().ConfigureAwait(true)).ConfigureAwait(true);
		}
		catch (Exception ex) when (GraphicsDeviceSession.IsRecoverable(ex))
		{
			// There is one retry after recovery; a second failure propagates to the caller.
			Recover(component, item, ex);
			await view.EnsureCoreWebView2Async(await SharedWebViewEnvironment.GetAsync().ConfigureAwait(true)).ConfigureAwait(true);
		}
	}

	private static void OnReady(object? sender, CoreWebView2InitializationCompletedEventArgs e)
	{
		if (!e.IsSuccess || sender is not WebView2 view || view.IsDisposed) return;
		try
		{
			var core = view.CoreWebView2;
			if (core != null) Hook(view, core);
		}
		catch (Exception ex) when (ex is InvalidOperationException or COMException)
		{
			SimpleFileLogger.LogWarning("A browser view could not watch for a graphics reset. " + ex.Message);
		}
	}

	private static void Hook(WebView2 view, CoreWebView2 core)
	{
		try { Hooked.Add(view, view); } catch (ArgumentException) { return; }
		core.ProcessFailed += (_, args) =>
		{
			// Only GPU process exits retire the view; other process failures are ignored here.
			if (!GraphicsDeviceSession.IsGpuProcessExit(args.ProcessFailedKind.ToString())) return;
			try { Retired.Add(view, view); } catch (ArgumentException) { }
			var item = view.Name ?? string.Empty;
			Recover("WebView2", item, null, args.ProcessFailedKind.ToString());
		};
	}

	private static void Recover(string component, string item, Exception? ex, string? kind = null)
	{
		var action = ex != null
			? GraphicsDeviceSession.Current.Report(ex, component, item)
			: GraphicsDeviceSession.Current.ReportKind(component, item, kind);
		// Nothing further happens unless the session marks the report as handled. Then the shared
		// environment may be retired and the operator told.
		if (!action.Handled) return;
		if (action.Recreate) SharedWebViewEnvironment.Retire();
		if (action.TellOperator) GraphicsRecoveryNotice.Show();
	}
}
