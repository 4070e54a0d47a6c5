using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using OBSWebsocketDotNet;

namespace PrineZo;

/// <summary>
/// The app-lifetime ownership of the OBS scene watcher: one watcher for as
/// long as the program runs.
/// </summary>
public sealed class ObsSceneWatchService
{
	public static readonly ObsSceneWatchService Instance = new();

	private ObsSceneWatchEngine _engine;
	private CancellationTokenSource _cancel;
	private int _started;
	private readonly object _gate = new();

	private ObsSceneWatchService() { }

	public bool Paused => _engine != null && _engine.Paused;
	public ObsSceneLinkStatus Status => _engine?.Status;
	public event Action<ObsSceneLinkStatus> StatusChanged;

	/// <summary>
	/// Start the one app-lifetime watcher. A second call only pokes the
	/// running watcher. Without ProPresenter, a running watcher is cancelled.
	/// </summary>
	public void Start()
	{
		if (!PresentationSoftware.UsesProPresenter)
		{
			CancelCurrent();
			return;
		}
		// Only the first caller since the last run ended gets past here; later callers just poke
		// the running engine.
		if (Interlocked.CompareExchange(ref _started, 1, 0) != 0)
		{
			_engine?.Poke();
			return;
		}
		var engine = Create();
		var cancel = new CancellationTokenSource();
		lock (_gate)
		{
			_engine = engine;
			_cancel = cancel;
		}
		// The handler is attached after the engine is published but before RunAsync starts, so
		// events from the first cycle are seen.
		engine.StatusChanged += status =>
		{
			// A throwing handler must not reach the engine.
			try { StatusChanged?.Invoke(status); }
			catch (Exception) { }
		};
		// Fire and forget: every exception is caught inside, so the task never faults unobserved.
		_ = Task.Run(async () =>
		{
			try
			{
				await engine.RunAsync(cancel.Token).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError($"OBS scene watcher stopped. {ex.GetType().Name}");
			}
			finally
			{
				lock (_gate)
				{
					// Only the run that still owns the fields clears them, so a run that ends late
					// cannot wipe out a newer run's engine and token.
					if (ReferenceEquals(_cancel, cancel))
					{
						_cancel = null;
						_engine = null;
						// Let a later Start begin a new run.
						Interlocked.Exchange(ref _started, 0);
					}
				}
			}
		});
	}

	/// <summary>
	/// Cancel the current run, if any.
	/// </summary>
	private void CancelCurrent()
	{
		CancellationTokenSource current;
		lock (_gate)
		{
			current = _cancel;
		}
		// The source is read under the lock but cancelled outside it, so Cancel callbacks never
		// run while holding _gate.
		try { current?.Cancel(); }
		catch (ObjectDisposedException) { }
	}

	/// <summary>
	/// Pause ownership and keep the watcher; it may have stopped after an
	/// error, and only a running watcher can observe the pause.
	/// </summary>
	public void Pause()
	{
		// Start comes first because the watcher may have ended after an error; otherwise _engine
		// is null and the pause would be lost.
		Start();
		_engine?.Pause();
	}

	public void Resume()
	{
		Start();
		_engine?.Resume();
	}

	public void Poke() => _engine?.Poke();

	private static ObsSceneWatchEngine Create()
	{
		return new ObsSceneWatchEngine(
			// Settings are re-read each cycle.
			ReadRuntime,
			runtime => new ProPresenterClient(runtime.ProPresenterHost, runtime.ProPresenterPort),
			new ObsStudioSceneSessions(),
			TimeSpan.FromMilliseconds(400),
			TimeSpan.FromSeconds(1),
			Log,
			current => ObsScenePlanStore.SaveLastSwitch(current));
	}

	/// <summary>The settings one watcher cycle runs against, from the stores.</summary>
	private static ObsSceneRuntime ReadRuntime()
	{
		return new ObsSceneRuntime
		{
			ProPresenterHost = ProPresenterConnectionSettings.Host(),
			ProPresenterPort = ProPresenterConnectionSettings.Port(),
			ObsUrl = ObsWebSocketSettings.Url(),
			ObsPassword = ObsWebSocketSettings.Password(),
			Plan = ObsScenePlanStore.Load(),
			ProPresenterSelected = PresentationSoftware.UsesProPresenter
		};
	}

	/// <summary>
	/// Log lines to the app log.
	/// </summary>
	private static void Log(string message)
	{
		// Redact the saved OBS password out of any line that carries it.
		string password = "";
		// A password read that throws must not stop the log line, so redaction falls back to an
		// empty list entry.
		try { password = ObsWebSocketSettings.Password(); }
		catch (Exception) { password = ""; }
		SimpleFileLogger.LogInfo(ObsStreamSync.RedactSecrets(message, new[] { password }));
	}
}

/// <summary>
/// Connects an OBS websocket with its start task and message handlers
/// observed, so a fault there is reported instead of lost.
/// </summary>
public static class ObsWebSocketConnect
{
	private const string WebSocketPrefix = "ws://";

	private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	private static readonly object HandlerGate = new();
	private static Task _handlerChain = Task.CompletedTask;

	public static void Connect(OBSWebsocket obs, string url, string password)
	{
		if (TestRun.IsActive)
		{
			SimpleFileLogger.LogInfo(Strings.Get("TestRun_ObsBlocked"));
			return;
		}
		if (obs == null)
			throw new ArgumentNullException(nameof(obs));
		if (string.IsNullOrWhiteSpace(url) || !url.StartsWith(WebSocketPrefix, StringComparison.OrdinalIgnoreCase))
			throw new ArgumentException("Invalid url, must start with 'ws://'");
		// A null password is sent as empty to both paths. When the observed connect cannot be set
		// up, the library's own ConnectAsync is used instead.
		if (!TryConnectObserved(obs, url, password ?? string.Empty))
			obs.ConnectAsync(url, password ?? string.Empty);
	}

	/// <summary>
	/// Build the websocket client by hand and start it, observing its tasks.
	/// False when the library's internals are not as expected, so the caller
	/// falls back to the plain connect.
	/// </summary>
	private static bool TryConnectObserved(OBSWebsocket obs, string url, string password)
	{
		try
		{
			Type clientType = WebsocketClientType();
			if (clientType == null)
				return false;
			FieldInfo connectionField = typeof(OBSWebsocket).GetField("wsConnection", AnyInstance);
			FieldInfo passwordField = typeof(OBSWebsocket).GetField("connectionPassword", AnyInstance);
			MethodInfo onMessage = typeof(OBSWebsocket).GetMethod("WebsocketMessageHandler", AnyInstance);
			MethodInfo onDisconnect = typeof(OBSWebsocket).GetMethod("OnWebsocketDisconnect", AnyInstance);
			MethodInfo startOrFail = clientType.GetMethod("StartOrFail", AnyInstance);
			if (connectionField == null || passwordField == null || onMessage == null || onDisconnect == null || startOrFail == null)
				return false;

			object existing = connectionField.GetValue(obs);
			// A running client is shut down first so two sockets never feed the same OBSWebsocket.
			if (existing != null && existing.GetType().GetProperty("IsRunning")?.GetValue(existing) is true)
				obs.Disconnect();

			object client = Activator.CreateInstance(clientType, new object[] { new Uri(url) })
				?? throw new InvalidOperationException("Websocket client was not created.");
			// Automatic reconnect is turned off, so a dropped connection is reported through the
			// disconnect handler and not retried quietly.
			Set(client, "IsReconnectionEnabled", false);
			Set(client, "ReconnectTimeout", null);
			Set(client, "ErrorReconnectTimeout", null);
			Subscribe(client, "MessageReceived", value => RunObserved(onMessage, obs, value));
			Subscribe(client, "DisconnectionHappened", value => RunObserved(onDisconnect, obs, value));
			// The password must be stored before the client is installed and started, because the
			// handshake reads it from the field.
			passwordField.SetValue(obs, password);
			connectionField.SetValue(obs, client);
			// A synchronous throw from StartOrFail becomes a faulted task, so both kinds of
			// failure are reported the same way.
			try
			{
				if (startOrFail.Invoke(client, null) is Task start)
					ObservedTasks.Observe(start);
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				ObservedTasks.Observe(Task.FromException(ex.InnerException));
			}
			return true;
		}
		catch (TargetInvocationException ex) when (ex.InnerException is ArgumentException argumentError)
		{
			throw argumentError;
		}
		catch (Exception ex)
		{
			SimpleFileLogger.WriteError("OBS connect could not observe the start task. " + ex.GetType().Name, null);
			return false;
		}
	}

	private static void RunObserved(MethodInfo method, OBSWebsocket obs, object value)
	{
		// Handlers run off the socket's thread, and their faults are routed to ObservedTasks, not
		// lost.
		// Each handler is chained after the previous one, so messages are handled one at a time
		// and in the order they arrived.
		Task run;
		lock (HandlerGate)
		{
			run = _handlerChain.ContinueWith(_ => method.Invoke(obs, new object[] { obs, value }),
				CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
			_handlerChain = run;
		}
		ObservedTasks.Observe(run);
	}

	private static void Subscribe(object socket, string propertyName, Action<object> onNext)
	{
		object source = socket.GetType().GetProperty(propertyName)?.GetValue(socket);
		if (source == null)
			return;
		// The item type is found at run time, because the observable's generic argument is not
		// known at compile time.
		Type observableType = source.GetType().GetInterfaces()
			.FirstOrDefault(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IObservable<>));
		if (observableType == null)
			return;
		Type itemType = observableType.GetGenericArguments()[0];
		MethodInfo makeObserver = typeof(ObsWebSocketConnect)
			.GetMethod("MakeObserver", BindingFlags.Static | BindingFlags.NonPublic)
			.MakeGenericMethod(itemType);
		object observer = makeObserver.Invoke(null, new object[] { onNext });
		observableType.GetMethod("Subscribe")?.Invoke(source, new[] { observer });
	}

	private static IObserver<T> MakeObserver<T>(Action<object> onNext)
	{
		return new RelayObserver<T>(onNext);
	}

	private static void Set(object target, string propertyName, object value)
	{
		target.GetType().GetProperty(propertyName)?.SetValue(target, value);
	}

	private static Type WebsocketClientType()
	{
		// An already loaded Websocket.Client assembly is tried first; Assembly.Load is only the
		// fallback.
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			if (string.Equals(assembly.GetName().Name, "Websocket.Client", StringComparison.Ordinal))
			{
				Type type = assembly.GetType("Websocket.Client.WebsocketClient", false);
				if (type != null)
					return type;
			}
		}
		try
		{
			return Assembly.Load("Websocket.Client").GetType("Websocket.Client.WebsocketClient", false);
		}
		catch (Exception)
		{
			return null;
		}
	}

	private sealed class RelayObserver<T> : IObserver<T>
	{
		private readonly Action<object> _onNext;

		public RelayObserver(Action<object> onNext)
		{
			_onNext = onNext;
		}

		public void OnCompleted() { }

		/// <summary>
		/// Stream errors are turned into a faulted task so they get reported.
		/// </summary>
		public void OnError(Exception error)
		{
			ObservedTasks.Observe(Task.FromException(error));
		}

		public void OnNext(T value)
		{
			_onNext(value);
		}
	}
}

public static class ObsWebSocketSettings
{
	/// <summary>
	/// The default is local.
	/// </summary>
	public const string DefaultHost = "127.0.0.1";
	public const int DefaultPort = 4455;

	/// <summary>
	/// The key under which the password lives in the shared secret store.
	/// </summary>
	public const string PasswordKey = "ObsWebSocketPassword";

	/// <summary>
	/// Host the scene watcher connects to. Always something usable: never
	/// empty, never unparsable.
	/// </summary>
	public static string Host()
	{
		try { return ProPresenterConnectionSettings.NormalizeHost(Properties.Settings.Default.ObsWebSocketHost); }
		catch (Exception) { return DefaultHost; }
	}

	/// <summary>
	/// Port the scene watcher connects to. Always within 1-65535.
	/// </summary>
	public static int Port()
	{
		try { return ProPresenterConnectionSettings.NormalizePort(Properties.Settings.Default.ObsWebSocketPort, DefaultPort); }
		catch (Exception) { return DefaultPort; }
	}

	/// <summary>
	/// The watcher's connection URL, built from the configured host and port.
	/// </summary>
	public static string Url()
	{
		try
		{
			return "ws://" + Host() + ":" + Port().ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (Exception) { return "ws://" + DefaultHost + ":" + DefaultPort; }
	}

	/// <summary>
	/// The password, never null. The plain setting wins, then the secret
	/// store, then the open form's copy.
	/// </summary>
	public static string Password()
	{
		string plain = "";
		try
		{
			// A missing or non-string value counts as empty, which lets the secret store decide.
			plain = Properties.Settings.Default[PasswordKey] as string ?? "";
		}
		catch (Exception) { plain = ""; }
		string secrets = "";
		try
		{
			if (OperatingSystem.IsWindows())
				secrets = ReadRememberedPassword(AppSettingsSecretStore.ReadSettings());
		}
		catch (Exception) { secrets = ""; }
		string form = "";
		try
		{
			form = FormApplicationSettings.Instance?.UserSettings?.ObsWebSocketPassword ?? "";
		}
		catch (Exception) { form = ""; }
		return ResolvePassword(secrets, plain, form);
	}

	/// <summary>
	/// Password precedence, testable without the stores: the plain setting
	/// wins over the saved secret, and the open form's copy loses to both.
	/// </summary>
	public static string ResolvePassword(string savedSecret, string plainSettings, string openForm)
	{
		// An empty string counts as unset here, so an empty plain setting never hides a saved
		// secret.
		if (!string.IsNullOrEmpty(plainSettings))
			return plainSettings;
		if (!string.IsNullOrEmpty(savedSecret))
			return savedSecret;
		return openForm ?? "";
	}

	/// <summary>
	/// Put the password into the secrets, kept pure so the rule is testable
	/// without the stores: an empty password is removed, never stored as an
	/// empty value. Returns the normalized password.
	/// </summary>
	public static string RememberPassword(System.Collections.Generic.IDictionary<string, string> secrets, string password)
	{
		ArgumentNullException.ThrowIfNull(secrets);
		string value = password ?? "";
		// Removing the key keeps ReadRememberedPassword returning "" without an empty entry in the
		// store.
		if (value.Length == 0) secrets.Remove(PasswordKey);
		else secrets[PasswordKey] = value;
		return value;
	}

	/// <summary>Pure read side of the same file; "" when absent.</summary>
	public static string ReadRememberedPassword(System.Collections.Generic.IReadOnlyDictionary<string, string> secrets)
	{
		return secrets != null && secrets.TryGetValue(PasswordKey, out var value) && value != null ? value : "";
	}

	/// <summary>
	/// Save the connection. Host and port are stored normalized.
	/// </summary>
	public static void Save(string host, int port, string password)
	{
		string normalizedHost = ProPresenterConnectionSettings.NormalizeHost(host);
		int normalizedPort = ProPresenterConnectionSettings.NormalizePort(port, DefaultPort);
		Properties.Settings.Default.ObsWebSocketHost = normalizedHost;
		Properties.Settings.Default.ObsWebSocketPort = normalizedPort;
		Properties.Settings.Default.Save();
		SavePassword(password);
	}

	/// <summary>
	/// The secret store first, the plain setting only when that fails. Once the store holds the
	/// password, the plain setting is cleared so that an older copy there cannot win.
	/// </summary>
	internal static void PutPassword(string password)
	{
		Properties.Settings.Default[PasswordKey] = AppSettingsSecretStore.TryPut(PasswordKey, password) ? "" : password ?? "";
	}

	/// <summary>Save only the password.</summary>
	public static void SavePassword(string password)
	{
		// Trimming happens only here, so a password saved this way never keeps surrounding spaces.
		string value = (password ?? "").Trim();
		FormApplicationSettings.SettingsData userSettings = null;
		try { userSettings = FormApplicationSettings.Instance?.UserSettings; }
		catch (Exception) { userSettings = null; }
		// When the form is open, its copy is saved through the form, so a save there does not
		// overwrite the change.
		if (userSettings != null)
		{
			userSettings.ObsWebSocketPassword = value;
			FormApplicationSettings.Instance.SaveLiveProgramFields();
		}
		else
		{
			// The form is not open: the password is put here directly.
			PutPassword(value);
			// Saved in both cases, because TryPut failing leaves the value only in the plain
			// setting.
			Properties.Settings.Default.Save();
		}
	}
}

/// <summary>
/// Where the two Program status labels go.
/// </summary>
public static class ObsStatusLayout
{
	public const int ColumnLeft = 632;
	public const int ColumnWidth = 632;
	public const int LabelTop = 152;
	public const int BesideX = 1048;
	public const int BesideY = 116;
	public const int BesideWidth = 214;
	public const int BesideHeight = 36;
	public const int ButtonRowY = 168;
	public const int Gap = 8;

	/// <summary>
	/// The height that wraps this text at this width, by the same engine the
	/// label draws with.
	/// </summary>
	public static int MeasureHeight(string text, System.Drawing.Font font, int width)
	{
		if (string.IsNullOrEmpty(text) || font == null || width <= 0) return 0;
		// The wrap width is 8 below the label width, to allow for the label's inner padding; it
		// never drops below 1.
		int wrap = Math.Max(1, width - 8);
		var measured = System.Windows.Forms.TextRenderer.MeasureText(
			text, font, new System.Drawing.Size(wrap, int.MaxValue),
			System.Windows.Forms.TextFormatFlags.WordBreak |
			System.Windows.Forms.TextFormatFlags.TextBoxControl);
		// The extra 4 pixels stop the last wrapped line from being clipped.
		return measured.Height + 4;
	}

	/// <summary>
	/// Beside the code when the text fits the beside box, otherwise at the
	/// column width below it, with the button row shifted. No text vanishes.
	/// </summary>
	public static Placement Place(int measuredBesideHeight, int measuredFullHeight, bool hasText)
	{
		if (!hasText)
			return new Placement(BesideX, BesideY, BesideWidth, 0, 0);
		// Zero means the beside measure gave no height, so the text goes to the full-width column.
		if (measuredBesideHeight > 0 && measuredBesideHeight <= BesideHeight)
			return new Placement(BesideX, BesideY, BesideWidth, measuredBesideHeight, 0);
		// When the full-width measure gives nothing, 37 is used so the text still shows and the
		// row still moves.
		int height = measuredFullHeight > 0 ? measuredFullHeight : 37;
		return new Placement(ColumnLeft, LabelTop, ColumnWidth, height, ShiftFor(height));
	}

	/// <summary>
	/// The row shift alone: the label bottom plus a gap, below the unshifted
	/// button row.
	/// </summary>
	public static int ShiftFor(int labelHeight)
	{
		if (labelHeight <= 0) return 0;
		// Example: a 37-pixel label gives 152+37+8-168 = 29; a label 8 pixels tall or less gives
		// no shift.
		return Math.Max(0, LabelTop + labelHeight + Gap - ButtonRowY);
	}

	/// <summary>Exactly the values a save must write; nothing else moves.</summary>
	public readonly record struct Placement(
		int X, int Y, int Width, int Height, int Shift);
}

/// <summary>
/// The stream settings read back from OBS, plus a live flag.
/// </summary>
public readonly struct ObsStreamSnapshot
{
	public ObsStreamSnapshot(string serviceType, string server, string key, bool isStreaming)
	{
		ServiceType = serviceType ?? "";
		Server = server ?? "";
		Key = key ?? "";
		IsStreaming = isStreaming;
	}

	public string ServiceType { get; }
	public string Server { get; }
	public string Key { get; }
	public bool IsStreaming { get; }
}

/// <summary>
/// What the start-time sync found, and whether it blocks the start or
/// shows a warning.
/// </summary>
public sealed class ObsSyncReport
{
	public ObsSyncReport(ObsSyncDecision decision, string status)
	{
		Decision = decision;
		Status = status ?? "";
	}

	public ObsSyncDecision Decision { get; }

	/// <summary>
	/// The status text to show.
	/// </summary>
	public string Status { get; }

	/// <summary>
	/// A wrong password only warns and does not block the start, unlike the read and update
	/// failures.
	/// </summary>
	public bool BlocksStart => Decision == ObsSyncDecision.AlreadyStreaming
		|| Decision == ObsSyncDecision.CouldNotRead
		|| Decision == ObsSyncDecision.CouldNotUpdate;

	public bool ShowsWarning => Decision == ObsSyncDecision.AlreadyStreaming
		|| Decision == ObsSyncDecision.WrongPassword
		|| Decision == ObsSyncDecision.CouldNotRead
		|| Decision == ObsSyncDecision.CouldNotUpdate;
}
