/*
 * Records the slide ProPresenter is showing into the application's slide log while ProPresenter is
 * the selected software and the log switch is on. The service starts one engine on a background
 * task. The engine reads the settings, opens a client, confirms it answers with a version and
 * records the current slide. It then listens to the update stream, where every notification
 * releases a shared semaphore that triggers another read and store. Settings changes also release
 * it, and a two-second tick re-checks them, so switching off or a changed Signature drops the
 * connection and the loop starts over. The parsers turn ProPresenter's JSON answers into snapshots
 * and split the raw stream into notifications.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.Versioning;
using System.Text;
using System.Text.Json;
using PdfiumViewer;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo {
	/// <summary>Keeps one ProPresenter connection open while the switch remains on.</summary>
	public sealed class ProPresenterSlideLogEngine {
		/// <summary>
		/// Called at the start of each loop turn and after each wake. It may throw or return null,
		/// and every caller handles both.
		/// </summary>
		readonly Func<ProPresenterSlideLogRuntime> _readRuntime;
		/// <summary>
		/// Opens a client for the given settings; the engine disposes each client it opens when
		/// that connection ends.
		/// </summary>
		readonly Func<ProPresenterSlideLogRuntime, IProPresenterApi> _open;
		/// <summary>
		/// Stores a draft and reports success; _lastKey moves on only when this returns true.
		/// </summary>
		readonly Func<ProPresenterSlideLogDraft, bool> _store;
		readonly Action<string> _log;
		/// <summary>
		/// Pause between switch checks while logging is off.
		/// </summary>
		readonly TimeSpan _idle;
		/// <summary>
		/// Starts at zero so WaitAsync blocks until Poke releases it; each release is one pending
		/// wake.
		/// </summary>
		readonly SemaphoreSlim _signal = new(0);
		/// <summary>
		/// The semaphore wait in use, kept across loop turns; set to null once its poke has been
		/// acted on.
		/// </summary>
		Task _wakeup = null;
		/// <summary>
		/// Key of the last stored slide, handed to the draft builder; cleared whenever watching
		/// stops.
		/// </summary>
		string _lastKey = null;

		public ProPresenterSlideLogEngine(Func<ProPresenterSlideLogRuntime> readRuntime, Func<ProPresenterSlideLogRuntime, IProPresenterApi> open,
			Func<ProPresenterSlideLogDraft, bool> store, Action<string> log, TimeSpan idle) {
			_readRuntime = readRuntime;
			_open = open;
			_store = store;
			_log = log ?? (_ => { });
			// For example, an idle of 10 ms becomes 1 s, while 200 ms is kept.
			_idle = idle < TimeSpan.FromMilliseconds(50) ? TimeSpan.FromSeconds(1) : idle;
		}

		/// <summary>Re-reads the switch when an owning view changes it.</summary>
		public void Poke() {
			try {
				// Pokes that arrive before a wait each add one to the count. Each later wait then
				// completes at once. A full semaphore already holds a wake, so the exception is
				// dropped.
				_signal.Release();
			} catch (SemaphoreFullException) {
			}
		}

		/// <summary>Runs until cancellation. A stream breakage retries with a capped backoff.</summary>
		public async Task RunAsync(CancellationToken cancellationToken) {
			var backoff = TimeSpan.FromSeconds(1);
			while (!cancellationToken.IsCancellationRequested) {
				ProPresenterSlideLogRuntime runtime;
				try {
					// A null result is replaced by default settings, which ShouldWatch then
					// judges.
					runtime = _readRuntime() ?? new ProPresenterSlideLogRuntime();
				} catch (Exception ex) {
					_log("Could not read the slide log switch. " + ex.GetType().Name);
					// Failures wait the current backoff and then double it, capped at 30 s; a
					// successful version check resets it to 1 s.
					await Delay(backoff, cancellationToken).ConfigureAwait(false);
					backoff = Next(backoff);
					continue;
				}
				if (!ProPresenterSlideLog.ShouldWatch(runtime.ProPresenterSelected, runtime.Enabled)) {
					// Cleared so the first slide after watching resumes is not compared with one
					// stored in an earlier session.
					_lastKey = null;
					await Wait(_idle, cancellationToken).ConfigureAwait(false);
					continue;
				}
				IProPresenterApi api;
				try {
					api = _open(runtime);
				} catch (Exception ex) {
					_log("ProPresenter slide log did not connect. " + ex.GetType().Name);
					await Delay(backoff, cancellationToken).ConfigureAwait(false);
					backoff = Next(backoff);
					continue;
				}
				// The finally below disposes the client on every exit from this block, including
				// the continue after a failed version check and the returns on cancellation.
				try {
					string version;
					try {
						// Any failure other than cancellation counts as no answer and is handled
						// like a blank version.
						version = await api.GetVersionNameAsync(cancellationToken).ConfigureAwait(false);
					} catch (OperationCanceledException) {
						return;
					} catch (Exception) {
						version = null;
					}
					if (string.IsNullOrWhiteSpace(version)) {
						_log("ProPresenter is not reachable. The slide was not recorded.");
						await Delay(backoff, cancellationToken).ConfigureAwait(false);
						backoff = Next(backoff);
						continue;
					}
					backoff = TimeSpan.FromSeconds(1);
					// The slide on screen at connect time is recorded before any update arrives.
					await Record(api, cancellationToken).ConfigureAwait(false);
					// Linked so the listener stops on outer cancellation and also when this
					// connection is abandoned.
					using var wake = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
					var listen = Listen(api, wake.Token);
					try {
						while (!cancellationToken.IsCancellationRequested && !listen.IsCompleted) {
							var wakeup = NextWakeup(cancellationToken);
							// Without a poke, this two-second tick only re-checks the settings and
							// records nothing.
							var fallback = Task.Delay(TimeSpan.FromSeconds(2), cancellationToken);
							var completed = await Task.WhenAny(wakeup, fallback, listen).ConfigureAwait(false);
							// A finished listener means the stream ended or failed, so the outer
							// loop reconnects.
							if (completed == listen) break;
							var current = SafeRead(runtime);
							// Leaving the loop disposes the client, and the outer loop then
							// reconnects with the new settings or idles.
							if (!SameConnection(runtime, current) || !ProPresenterSlideLog.ShouldWatch(current.ProPresenterSelected, current.Enabled)) break;
							if (wakeup.IsCompleted) {
								// Marks the poke as acted on, so the next turn starts a fresh
								// wait.
								_wakeup = null;
								await Record(api, cancellationToken).ConfigureAwait(false);
							}
						}
					} catch (OperationCanceledException) {
						return;
					} finally {
						// Stops the listener; awaiting it makes sure the stream is no longer in
						// use when the client is disposed.
						wake.Cancel();
						try {
							await listen.ConfigureAwait(false);
						} catch {
						}
					}
				} finally {
					await api.DisposeAsync().ConfigureAwait(false);
				}
			}
		}

		/// <summary>
		/// Turns every stream notification into a Poke, whatever resource it names. It ends quietly
		/// on cancellation and logs any other failure, after which the run loop sees the task
		/// completed.
		/// </summary>
		async Task Listen(IProPresenterApi api, CancellationToken cancellationToken) {
			try {
				await api.ListenAsync(_ => {
					Poke();
					return Task.CompletedTask;
				}, cancellationToken).ConfigureAwait(false);
			} catch (OperationCanceledException) {
			} catch (Exception ex) {
				_log("ProPresenter update stream stopped. The slide was not recorded. " + ex.GetType().Name);
			}
		}

		/// <summary>
		/// A failed read passes a null snapshot to Draft, and a null draft stores nothing.
		/// Cancellation propagates so RunAsync can return. A failed or refused store leaves
		/// _lastKey as it was, so the same slide can be tried again.
		/// </summary>
		async Task Record(IProPresenterApi api, CancellationToken cancellationToken) {
			ProPresenterSlideSnapshot snapshot;
			try {
				snapshot = await api.ReadSlideAsync(cancellationToken).ConfigureAwait(false);
			} catch (OperationCanceledException) {
				throw;
			} catch (Exception) {
				snapshot = null;
			}
			var draft = ProPresenterSlideLog.Draft(snapshot, DateTime.Now, _lastKey);
			if (draft == null) return;
			bool stored;
			try {
				stored = _store(draft);
			} catch (Exception ex) {
				_log("The slide was not recorded. " + ex.GetType().Name);
				return;
			}
			if (!stored) {
				_log("The slide was not recorded.");
				return;
			}
			_lastKey = draft.Key;
		}

		/// <summary>
		/// Falls back to the settings the connection was opened with, so a failing settings read
		/// does not drop the connection.
		/// </summary>
		ProPresenterSlideLogRuntime SafeRead(ProPresenterSlideLogRuntime fallback) {
			try {
				return _readRuntime() ?? fallback;
			} catch (Exception) {
				return fallback;
			}
		}

		/// <summary>
		/// Ordinal comparison; any difference in Signature counts as a different connection.
		/// </summary>
		static bool SameConnection(ProPresenterSlideLogRuntime left, ProPresenterSlideLogRuntime right) =>
			string.Equals(left.Signature, right.Signature, StringComparison.Ordinal);

		Task NextWakeup(CancellationToken cancellationToken) {
			// An unfinished wait, or one whose poke was not yet acted on, is reused, so no
			// abandoned wait can take a later poke. A cancelled one belongs to an ended run.
			if (_wakeup == null || _wakeup.IsCanceled || _wakeup.IsFaulted) _wakeup = _signal.WaitAsync(cancellationToken);
			return _wakeup;
		}

		/// <summary>
		/// Used while logging is off. It returns after the delay or on a poke, and only a completed
		/// wait is marked as acted on.
		/// </summary>
		async Task Wait(TimeSpan delay, CancellationToken cancellationToken) {
			var wakeup = NextWakeup(cancellationToken);
			var fallback = Task.Delay(delay, cancellationToken);
			await Task.WhenAny(wakeup, fallback).ConfigureAwait(false);
			if (wakeup.IsCompleted) _wakeup = null;
		}

		/// <summary>
		/// Cancellation is swallowed here, and the loop's cancellation check then ends RunAsync.
		/// </summary>
		static async Task Delay(TimeSpan delay, CancellationToken cancellationToken) {
			try {
				await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
			} catch (OperationCanceledException) {
			}
		}

		/// <summary>
		/// Starting from 1 s the waits run 2, 4, 8, 16, then 30 (32 capped), and 30 after that.
		/// </summary>
		static TimeSpan Next(TimeSpan current) {
			var doubled = current + current;
			return doubled > TimeSpan.FromSeconds(30) ? TimeSpan.FromSeconds(30) : doubled;
		}
	}

	/// <summary>One background connection for the whole application.</summary>
	public sealed class ProPresenterSlideLogService {
		static readonly ProPresenterSlideLogService Shared = new();

		ProPresenterSlideLogEngine _engine = null;
		CancellationTokenSource _cancel = null;
		/// <summary>
		/// 0 or 1, switched atomically so concurrent Start calls launch only one run.
		/// </summary>
		int _started = 0;
		readonly object _gate = new();

		ProPresenterSlideLogService() {
		}

		public static ProPresenterSlideLogService Instance => Shared;

		/// <summary>Starts once. Runs whether or not any screen is open.</summary>
		public void Start() {
			// A later Start only pokes the running engine to re-read its switch.
			if (Interlocked.CompareExchange(ref _started, 1, 0) != 0) {
				_engine?.Poke();
				return;
			}
			var engine = Create();
			var cancel = new CancellationTokenSource();
			lock (_gate) {
				_engine = engine;
				_cancel = cancel;
			}
			// The run is detached on the thread pool; anything that escapes it is logged.
			Task.Run(async () => {
				try {
					await engine.RunAsync(cancel.Token).ConfigureAwait(false);
				} catch (Exception ex) {
					SimpleFileLogger.LogError("ProPresenter slide log stopped. " + ex.GetType().Name);
				} finally {
					lock (_gate) {
						// Only the run that still owns the fields clears them, so a newer run's
						// state survives. Resetting _started lets Start launch again.
						if (ReferenceEquals(_cancel, cancel)) {
							_cancel = null;
							_engine = null;
							Interlocked.Exchange(ref _started, 0);
						}
					}
				}
			});
		}

		/// <summary>Asks the running connection to re-read the switch.</summary>
		public void Poke() => _engine?.Poke();

		/// <summary>
		/// Uses the database store, the file logger and a one-second idle, with each client built
		/// from the runtime's host and port.
		/// </summary>
		static ProPresenterSlideLogEngine Create() => new(
			ReadRuntime,
			runtime => new ProPresenterClient(runtime.Host, runtime.Port),
			draft => PrineZoDatabase.Instance.AddProPresenterSlideLog(draft),
			message => SimpleFileLogger.LogInfo(message),
			TimeSpan.FromSeconds(1));

		/// <summary>
		/// Builds a fresh copy of the current settings on every call.
		/// </summary>
		static ProPresenterSlideLogRuntime ReadRuntime() => new() {
			Host = ProPresenterConnectionSettings.Host(),
			Port = ProPresenterConnectionSettings.Port(),
			ProPresenterSelected = PresentationSoftware.IsProPresenter,
			Enabled = ProPresenterSettings.SlideLogEnabled
		};
	}

	/// <summary>What ProPresenter is showing, independent of the transport it was read from.</summary>
	public sealed class ProPresenterSlideSnapshot {
		public string PresentationName { get; init; } = "";
		public string PlaylistName { get; init; } = "";
		public string SlideText { get; init; } = "";
		public string GroupName { get; init; } = "";
		public string Label { get; init; } = "";
		public string SlideUuid { get; init; } = "";
		/// <summary>
		/// Null when the index answer is missing or has no readable integer.
		/// </summary>
		public int? SlideIndex { get; init; }
		/// <summary>
		/// True when nothing is shown. Cleared leads Key, which joins every field with '|'. For
		/// example, a slide "Hi" with uuid "u1" at index 3 in presentation "A" gives
		/// "0|A||Hi|||u1|3"; a null index leaves the text after the last '|' empty.
		/// </summary>
		public bool Cleared { get; init; }

		/// <summary>Compared between two reads to recognise the same slide again.</summary>
		public string Key => (Cleared ? "1" : "0") + "|" + PresentationName + "|" + PlaylistName + "|" + SlideText + "|" + GroupName + "|" + Label + "|" + SlideUuid + "|" +
			SlideIndex?.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>One change notification from the update stream.</summary>
	public readonly struct ProPresenterUpdateChunk {
		public ProPresenterUpdateChunk(string url) {
			// A null url is kept as an empty string.
			Url = url ?? "";
		}

		/// <summary>Names the resource that changed.</summary>
		public string Url { get; }
	}

	/// <summary>Turns ProPresenter's answers into a snapshot. Pure, so it is testable without a server.</summary>
	public static class ProPresenterSlideParser {
		/// <summary>Reads the current slide, its group, and the playlist and presentation names.</summary>
		public static ProPresenterSlideSnapshot Parse(string slideJson, string slideIndexJson, string playlistJson, string presentationJson) {
			// Returns null only when the slide answer is blank or not JSON; the other answers are
			// optional and leave their fields empty.
			if (!TryDocument(slideJson, out var slide)) return null;
			using (slide) {
				var root = slide.RootElement;
				var hasCurrent = root.TryGetProperty("current", out var current) && current.ValueKind == JsonValueKind.Object;
				var slideText = hasCurrent ? Text(current, "text") : "";
				var uuid = hasCurrent ? Text(current, "uuid") : "";
				// For example, a "current" object whose text and uuid are both empty, or no
				// "current" object at all, counts as cleared.
				var cleared = !hasCurrent || (slideText.Length == 0 && uuid.Length == 0);
				var playlistName = "";
				int? index = null;
				// presentation_index.index gives the index and
				// presentation_index.presentation_id.name a name that ends up in PresentationName.
				if (TryDocument(slideIndexJson, out var placement)) {
					using (placement) ReadIndex(placement.RootElement, out playlistName, out index);
				}
				var presentationName = "";
				// presentation.playlist.name from the playlist answer ends up in PlaylistName.
				if (TryDocument(playlistJson, out var active)) {
					using (active) presentationName = ReadPlaylistName(active.RootElement);
				}
				var group = "";
				var label = "";
				// Group and label are looked up only for a slide that is showing.
				if (!cleared && TryDocument(presentationJson, out var presentation)) {
					using (presentation) Locate(presentation.RootElement, slideText, index, out group, out label);
				}
				return new ProPresenterSlideSnapshot {
					Cleared = cleared,
					PresentationName = playlistName,
					PlaylistName = presentationName,
					SlideText = slideText,
					GroupName = group,
					Label = label,
					SlideUuid = uuid,
					SlideIndex = index
				};
			}
		}

		static void ReadIndex(JsonElement root, out string presentationName, out int? index) {
			presentationName = "";
			index = null;
			if (!root.TryGetProperty("presentation_index", out var element) || element.ValueKind != JsonValueKind.Object) return;
			if (element.TryGetProperty("index", out var number) && number.TryGetInt32(out var value)) index = value;
			if (element.TryGetProperty("presentation_id", out var named) && named.ValueKind == JsonValueKind.Object) presentationName = Text(named, "name");
		}

		static string ReadPlaylistName(JsonElement root) {
			if (!root.TryGetProperty("presentation", out var presentation) || presentation.ValueKind != JsonValueKind.Object) return "";
			if (!presentation.TryGetProperty("playlist", out var playlist) || playlist.ValueKind != JsonValueKind.Object) return "";
			return Text(playlist, "name");
		}

		/// <summary>
		/// Flattens every group's slides into one ordered list, so the index is taken as a position
		/// across all groups together.
		/// </summary>
		static void Locate(JsonElement root, string slideText, int? index, out string group, out string label) {
			group = "";
			label = "";
			var presentation = root;
			if (root.TryGetProperty("presentation", out var nested) && nested.ValueKind == JsonValueKind.Object) presentation = nested;
			if (!presentation.TryGetProperty("groups", out var groups) || groups.ValueKind != JsonValueKind.Array) return;
			var slides = new List<(string Group, string Label, string Text)>();
			foreach (var item in groups.EnumerateArray()) {
				var groupName = Text(item, "name");
				if (!item.TryGetProperty("slides", out var children) || children.ValueKind != JsonValueKind.Array) continue;
				foreach (var child in children.EnumerateArray()) {
					slides.Add((groupName, Text(child, "label"), Text(child, "text")));
				}
			}
			var matches = 0;
			var matched = -1;
			if (slideText.Length > 0) {
				for (var position = 0; position < slides.Count; position++) {
					// ProPresenter's own answer is trimmed; this one folds line endings too, so the two stay comparable.
					if (!SameText(slides[position].Text, slideText)) continue;
					matches++;
					matched = position;
				}
			}
			// A slide text found exactly once decides the group and label.
			if (matches == 1) {
				group = slides[matched].Group;
				label = slides[matched].Label;
				return;
			}
			// A repeated line would claim the wrong group, so the index decides.
			if (index.HasValue) {
				// For example, "Amen" at positions 2 and 7 with index 7 takes position 7's group.
				// Index 12 of 10 slides, or a slide there with other text, leaves both empty.
				var position = index.Value;
				if (position >= 0 && position < slides.Count) {
					// With no slide text, the index alone decides.
					var agrees = slideText.Length == 0 || SameText(slides[position].Text, slideText);
					if (agrees) {
						group = slides[position].Group;
						label = slides[position].Label;
					}
				}
			}
		}

		static bool SameText(string left, string right) => string.Equals(Normalize(left), Normalize(right), StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// For example, " a\r\nb " becomes "a\nb".
		/// </summary>
		static string Normalize(string text) => (text ?? "").Replace("\r\n", "\n", StringComparison.Ordinal).Trim();

		/// <summary>
		/// Missing or non-string values give an empty string.
		/// </summary>
		static string Text(JsonElement element, string name) => element.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? (value.GetString() ?? "").Trim() : "";

		/// <summary>
		/// On success the caller owns the document and must dispose it.
		/// </summary>
		static bool TryDocument(string json, out JsonDocument document) {
			document = null;
			if (string.IsNullOrWhiteSpace(json)) return false;
			try {
				document = JsonDocument.Parse(json);
				return true;
			} catch (JsonException) {
				return false;
			}
		}
	}

	/// <summary>Splits the update stream into the changes it announces.</summary>
	public static class ProPresenterUpdateParser {
		/// <summary>Removes every complete notification from the buffer, leaving any partial one.</summary>
		public static IReadOnlyList<ProPresenterUpdateChunk> Take(StringBuilder pending) {
			// For example, "a\n\nb" yields the notification "a" and leaves "b" in the buffer for
			// the next call.
			var text = pending.ToString();
			var results = new List<ProPresenterUpdateChunk>();
			var cursor = 0;
			while (cursor < text.Length) {
				var crlf = text.IndexOf("\r\n\r\n", cursor, StringComparison.Ordinal);
				var lf = text.IndexOf("\n\n", cursor, StringComparison.Ordinal);
				int end;
				int terminator;
				// Whichever blank-line separator comes first ends the notification.
				if (crlf >= 0 && (lf < 0 || crlf <= lf)) {
					end = crlf;
					terminator = 4;
				} else if (lf >= 0) {
					end = lf;
					terminator = 2;
				} else {
					break;
				}
				var body = text.Substring(cursor, end - cursor).Trim();
				cursor = end + terminator;
				// Empty or unreadable bodies are dropped but still consumed.
				if (body.Length > 0 && TryParse(body, out var chunk)) results.Add(chunk);
			}
			pending.Clear();
			// Keeps only the unfinished tail.
			if (cursor < text.Length) pending.Append(text, cursor, text.Length - cursor);
			return results;
		}

		/// <summary>Reads a notification body, which is either a JSON document or an event/data pair.</summary>
		public static bool TryParse(string body, out ProPresenterUpdateChunk chunk) {
			chunk = default;
			var trimmed = (body ?? "").Trim();
			if (trimmed.Length == 0) return false;
			// A JSON body yields its "url" property; with no url the chunk has an empty Url.
			if (trimmed.StartsWith('{')) {
				try {
					using var document = JsonDocument.Parse(trimmed);
					var url = "";
					if (document.RootElement.TryGetProperty("url", out var value)) url = value.GetString() ?? "";
					chunk = new ProPresenterUpdateChunk(url);
					return true;
				} catch (JsonException) {
					return false;
				}
			}
			var eventName = "";
			var saw = false;
			// The last event line wins and other lines are ignored; "event: update\ndata: x" gives
			// Url "update".
			foreach (var line in trimmed.Split('\n')) {
				var value = line.Trim().TrimEnd('\r');
				if (value.StartsWith("event:", StringComparison.OrdinalIgnoreCase)) {
					saw = true;
					eventName = value.Substring("event:".Length).Trim();
				}
			}
			// A body with no event line is rejected.
			if (!saw) return false;
			chunk = new ProPresenterUpdateChunk(eventName);
			return true;
		}
	}
}
