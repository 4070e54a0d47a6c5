/*
 * Connects ProPresenter slide changes to OBS scene switches, following a rule plan that is read
 * fresh from settings. RunAsync is the outer loop: it reads the runtime settings, opens an OBS
 * session, opens a ProPresenter client and checks its version, then waits on a shared semaphore.
 * Poke releases that semaphore, and it is called by the ProPresenter listener and by Pause and
 * Resume. After each signal the loop waits for a quiet period, then Evaluate reads the live slide,
 * matches it against the plan, filters the result through a coalescer and sets the OBS scene.
 * Failures retry with doubling backoff, and every state change is published through Status and
 * StatusChanged.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    #region Action

    /// <summary>Main loop that keeps ProPresenter, OBS, and the rules connected.</summary>
    public sealed class ObsSceneWatchEngine
    {
        /// <summary>
        /// Called again on each reconnect and after each debounce, so rule or connection edits take
        /// effect without restarting the engine.
        /// </summary>
        private readonly Func<ObsSceneRuntime> _readRuntime;
        private readonly Func<ObsSceneRuntime, IProPresenterApi> _openProPresenter;
        private readonly IObsSceneSessionFactory _obs;
        private readonly TimeSpan _debounce;
        private readonly TimeSpan _initialBackoff;
        private readonly Action<string> _log;
        private readonly Action<ObsSceneSwitchRecord> _switched;
        /// <summary>
        /// Counts pending pokes, starting at zero. Each successful wait in the session loop
        /// consumes one count, so pokes that arrive during an evaluation are not lost.
        /// </summary>
        private readonly SemaphoreSlim _signal = new SemaphoreSlim(0, int.MaxValue);
        private readonly ObsSceneCoalescer _coalescer = new ObsSceneCoalescer();
        /// <summary>
        /// Bumped by every Poke. The session loop compares it before and after the debounce delay
        /// to tell whether another event arrived in the meantime.
        /// </summary>
        private int _generation;
        /// <summary>
        /// Held as an int so Interlocked.Exchange and Volatile.Read can update and read it from
        /// other threads: 1 means paused, 0 means running.
        /// </summary>
        private int _paused;
        /// <summary>
        /// The last message Problem logged, used to stop the same failure being logged on every
        /// retry.
        /// </summary>
        private string _lastProblem = string.Empty;

        /// <summary>Connection status last published by the loop.</summary>
        public ObsSceneLinkStatus Status { get; private set; } = new ObsSceneLinkStatus();

        /// <summary>Creates the loop.</summary>
        /// <param name="readRuntime">Reads Connections and Engine Room state.</param>
        /// <param name="openProPresenter">Creates the ProPresenter client.</param>
        /// <param name="obs">Shared OBS WebSocket log-in.</param>
        /// <param name="debounce">Quiet time after a ProPresenter event.</param>
        /// <param name="initialBackoff">Retry delay.</param>
        /// <param name="log">Writes one log line.</param>
        /// <param name="switched">Records a successful OBS scene change.</param>
        public ObsSceneWatchEngine(
            Func<ObsSceneRuntime> readRuntime,
            Func<ObsSceneRuntime, IProPresenterApi> openProPresenter,
            IObsSceneSessionFactory obs,
            TimeSpan debounce,
            TimeSpan initialBackoff,
            Action<string> log,
            Action<ObsSceneSwitchRecord> switched)
        {
            _readRuntime = readRuntime;
            _openProPresenter = openProPresenter;
            _obs = obs;
            _debounce = debounce;
            // Values under one millisecond are replaced with one second. For example, a zero
            // backoff would otherwise leave the retry loop spinning with no delay.
            _initialBackoff = initialBackoff < TimeSpan.FromMilliseconds(1) ? TimeSpan.FromSeconds(1) : initialBackoff;
            // A null logger becomes a no-op, so log calls never need a null check.
            _log = log ?? delegate(string text) { };
            _switched = switched;
        }

        /// <summary>True while a person has temporarily turned scene automation off.</summary>
        public bool Paused
        {
            get { return Volatile.Read(ref _paused) == 1; }
        }

        /// <summary>Happens when this watcher has a new connection status.</summary>
        public event Action<ObsSceneLinkStatus> StatusChanged;

        /// <summary>Turns off scene automation and prevents the next queued change.</summary>
        public void Pause()
        {
            // Exchange returns the previous value, so the message is logged only on a real change
            // from running to paused, not on repeated Pause calls.
            if (Interlocked.Exchange(ref _paused, 1) == 0)
            {
                _log("Auto-switching paused. The OBS scene was not changed.");
            }

            // Drops any decision the coalescer is still holding so it cannot be sent later. The
            // Poke wakes the loop so a new status showing Paused gets published.
            _coalescer.ClearPending();
            Poke();
        }

        /// <summary>Turns scene automation back on at the current live slide.</summary>
        public void Resume()
        {
            if (Interlocked.Exchange(ref _paused, 0) == 1)
            {
                _log("Auto-switching resumed.");
            }

            // The wake-up makes the loop evaluate the slide that is live now, rather than waiting
            // for the next ProPresenter event.
            Poke();
        }

        /// <summary>Makes the loop test the current rules and live slide immediately.</summary>
        public void Poke()
        {
            // Incremented before the release, so a loop already inside its debounce delay sees the
            // new generation and restarts its wait.
            Interlocked.Increment(ref _generation);
            try
            {
                // Release throws only when the count is already at int.MaxValue. That exception is
                // ignored because the loop already has signals waiting.
                _signal.Release();
            }
            catch (SemaphoreFullException)
            {
            }
        }

        /// <summary>Runs until cancellationToken stops it.</summary>
        /// <param name="cancellationToken">Stops reading and listening for slide changes.</param>
        /// <returns>Waits until the automation loop has stopped.</returns>
        public async Task RunAsync(CancellationToken cancellationToken)
        {
            TimeSpan backoff;
            ObsSceneRuntime runtime;
            ObsSceneRuntime latest;
            ObsSceneOpenResult openResult;
            IObsSceneSession session;
            IProPresenterApi api;
            CancellationTokenSource session_cancel;
            Task listener;
            int generation;
            string reason;
            bool session_stopped;
            Exception stop_error;

            backoff = _initialBackoff;
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // A null result is treated as a default runtime, so the checks that follow
                    // never dereference null.
                    runtime = _readRuntime() ?? new ObsSceneRuntime();
                }
                catch (Exception ex)
                {
                    Problem("Could not read the OBS scene rules. The scene was not changed. " + ex.GetType().Name);
                    await Delay(backoff, cancellationToken).ConfigureAwait(false);
                    backoff = Next(backoff);
                    continue;
                }

                // Automation is off when ProPresenter is not selected or the plan is missing or
                // has AutoSwitch off. Without ProPresenter selected the loop ends and RunAsync
                // returns. Otherwise it waits up to one second, or until a poke, and reads the
                // settings again.
                if (!MaySwitch(runtime))
                {
                    Publish(runtime, ObsSceneLink.Unknown, ObsSceneLink.Unknown, false, 0, string.Empty, false, null);
                    if (!runtime.ProPresenterSelected)
                    {
                        break;
                    }

                    await Wait(TimeSpan.FromSeconds(1), cancellationToken).ConfigureAwait(false);
                    continue;
                }

                try
                {
                    // Cancellation while connecting ends the loop. Any other exception is treated
                    // as OBS being unreachable.
                    openResult = await _obs.OpenAsync(runtime.ObsUrl, runtime.ObsPassword, cancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    Problem("OBS is not reachable. The scene was not changed. " + ex.GetType().Name);
                    Publish(runtime, ObsSceneLink.Unknown, ObsSceneLink.Down, false, 0, string.Empty, true, null);
                    await Delay(backoff, cancellationToken).ConfigureAwait(false);
                    backoff = Next(backoff);
                    continue;
                }

                // A null session with no exception means the log-in failed. WrongPassword decides
                // which message is logged and is also carried into the published status.
                if (openResult.Session == null)
                {
                    if (openResult.WrongPassword)
                    {
                        Problem("OBS did not accept the WebSocket password. The scene was not changed.");
                    }
                    else
                    {
                        Problem("OBS is not reachable. The scene was not changed.");
                    }

                    Publish(runtime, ObsSceneLink.Unknown, ObsSceneLink.Down, openResult.WrongPassword, 0, string.Empty, true, null);
                    await Delay(backoff, cancellationToken).ConfigureAwait(false);
                    backoff = Next(backoff);
                    continue;
                }

                session = openResult.Session;

                try
                {
                    api = _openProPresenter(runtime);
                    try
                    {
                        try
                        {
                            // The version name doubles as a reachability probe. An exception, null
                            // or blank result all count as ProPresenter being down.
                            reason = await api.GetVersionNameAsync(cancellationToken).ConfigureAwait(false);
                        }
                        catch (OperationCanceledException)
                        {
                            // Breaking here still runs both finally blocks, so the ProPresenter
                            // client and the OBS session are disposed before RunAsync returns.
                            break;
                        }
                        catch (Exception)
                        {
                            reason = null;
                        }

                        if (string.IsNullOrWhiteSpace(reason))
                        {
                            Problem("ProPresenter is not reachable. The scene was not changed.");
                            // Reports OBS as up with its scene count and ProPresenter as down,
                            // then backs off. The finally blocks then close both connections and
                            // the next pass starts from scratch.
                            Publish(runtime, ObsSceneLink.Down, ObsSceneLink.Up, false, session.Scenes.Count, string.Empty, true, null);
                            await Delay(backoff, cancellationToken).ConfigureAwait(false);
                            backoff = Next(backoff);
                        }
                        else
                        {
                            // A full connection resets the problem memory and the backoff. The
                            // next failure is then logged again and retried after the initial
                            // delay, not the grown one.
                            _lastProblem = string.Empty;
                            backoff = _initialBackoff;
                            // Gives the coalescer the scene OBS is showing now, so it can compare
                            // later decisions against the real starting point.
                            _coalescer.Seed(session.CurrentScene);
                            Publish(runtime, ObsSceneLink.Up, ObsSceneLink.Up, false, session.Scenes.Count, reason, true, null);

                            // The linked source lets this session's listener and signal waits be
                            // stopped alone, while cancelling the engine's token still stops them
                            // too.
                            session_cancel = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                            session_stopped = false;
                            stop_error = null;
                            try
                            {
                                listener = Listen(api, session_cancel.Token);
                                // Forces a first evaluation, so the OBS scene is matched to the
                                // live slide without waiting for a slide change.
                                Poke();

                                try
                                {
                                    while (!cancellationToken.IsCancellationRequested && !listener.IsCompleted)
                                    {
                                        // Wakes either for a poke or when the listener task ends,
                                        // for example when the update stream closes. A wait still
                                        // pending at that point is cancelled later through the
                                        // session source.
                                        Task earliest = await Task.WhenAny(_signal.WaitAsync(session_cancel.Token), listener).ConfigureAwait(false);
                                        if (earliest != listener)
                                        {
                                            generation = Volatile.Read(ref _generation);
                                            // Debounce, for example 300 ms with events at 0 and
                                            // 200 ms. The first pass sees the generation change
                                            // and continues. The second signal is already counted,
                                            // so the next pass starts at once, and evaluation
                                            // happens only after 300 ms with no further event.
                                            await Task.Delay(_debounce, cancellationToken).ConfigureAwait(false);
                                            if (Volatile.Read(ref _generation) != generation)
                                            {
                                                continue;
                                            }

                                            latest = SafeRead(runtime);
                                            // If the connection signature changed or automation
                                            // was turned off, the session loop is left. Reaching
                                            // this exit is what makes the outer loop reconnect
                                            // with the latest settings.
                                            if (!SameConnection(runtime, latest) || !MaySwitch(latest))
                                            {
                                                break;
                                            }

                                            await Evaluate(latest, api, session, cancellationToken).ConfigureAwait(false);
                                        }
                                    }
                                }
                                catch (OperationCanceledException)
                                {
                                    // Only the engine token or the session source can cancel these
                                    // waits, and the session source is not cancelled until after
                                    // this loop. So reaching here means the engine is stopping.
                                    session_stopped = true;
                                }
                                catch (Exception ex)
                                {
                                    stop_error = ex;
                                }

                                // The listener is stopped and awaited before the client is
                                // disposed. Its errors are ignored because Listen already logs
                                // them.
                                session_cancel.Cancel();
                                try
                                {
                                    await listener.ConfigureAwait(false);
                                }
                                catch (Exception)
                                {
                                }

                                if (stop_error != null)
                                {
                                    // Rethrown only after the listener has finished. The finally
                                    // blocks still dispose both connections as the exception
                                    // leaves RunAsync.
                                    throw stop_error;
                                }

                                if (session_stopped)
                                {
                                    break;
                                }

                                // Reached when the listener ended or the session loop broke out.
                                // The backoff delay is applied only while automation is still
                                // wanted.
                                latest = SafeRead(runtime);
                                if (!cancellationToken.IsCancellationRequested && MaySwitch(latest))
                                {
                                    Problem("ProPresenter update stream closed. The scene was not changed. Reconnecting.");
                                    Publish(latest, ObsSceneLink.Down, ObsSceneLink.Up, false, session.Scenes.Count, reason, true, null);
                                    await Delay(backoff, cancellationToken).ConfigureAwait(false);
                                    backoff = Next(backoff);
                                }
                            }
                            finally
                            {
                                session_cancel.Dispose();
                            }
                        }
                    }
                    finally
                    {
                        // The ProPresenter client is disposed before the OBS session, which is
                        // disposed in the outer finally.
                        await api.DisposeAsync().ConfigureAwait(false);
                    }
                }
                finally
                {
                    // Runs on every exit from the connected section, including break and rethrown
                    // exceptions.
                    if (session != null)
                    {
                        await session.DisposeAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Every update pushed by ProPresenter becomes a Poke, so the session loop does the
        /// debounce and evaluation. When this task completes, the session loop treats it as the
        /// stream closing.
        /// </summary>
        private async Task Listen(IProPresenterApi api, CancellationToken cancellationToken)
        {
            try
            {
                await api.ListenAsync(
                    delegate(CancellationToken token)
                    {
                        Poke();
                        return Task.CompletedTask;
                    },
                    cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Problem("ProPresenter update stream stopped. The scene was not changed. " + ex.GetType().Name);
            }
        }

        /// <summary>
        /// Runs once per debounced signal. Its steps are: publish status, check the pause, read the
        /// slide, match it, let the coalescer decide, check the scene exists, compare with OBS,
        /// switch, and record the switch.
        /// </summary>
        private async Task Evaluate(
            ObsSceneRuntime runtime,
            IProPresenterApi api,
            IObsSceneSession session,
            CancellationToken cancellationToken)
        {
            // Republishes a connected status using the version name already stored in Status. This
            // also makes a Pause or Resume that woke the loop show up in the status.
            Publish(runtime, ObsSceneLink.Up, ObsSceneLink.Up, false, session.Scenes.Count, Status.VersionName, true, null);
            if (Paused || !MaySwitch(runtime))
            {
                _coalescer.ClearPending();
                return;
            }

            ProPresenterSlideSnapshot slide;
            try
            {
                // Only cancellation is let through. Any other failure becomes a null slide and is
                // handled as no answer.
                slide = await api.ReadSlideAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                slide = null;
            }

            if (slide == null)
            {
                // Records a Hold decision, so the coalescer keeps the current scene instead of
                // acting on a stale decision.
                _coalescer.Note(DateTime.UtcNow, ObsSceneDecision.Hold, string.Empty);
                Problem("ProPresenter did not answer the slide request. The OBS scene was not changed.");
                return;
            }

            ObsSceneDecision wanted = ObsSceneMatcher.Gate(ObsSceneMatcher.Match(slide, runtime.Plan), true, false);
            _coalescer.Note(DateTime.UtcNow, wanted, slide.Key);

            // Uses a zero wait because the quiet period was already applied by the session loop. A
            // null result means there is nothing new to send.
            ObsSceneDecision send = _coalescer.Ready(DateTime.UtcNow, TimeSpan.Zero);
            if (send == null)
            {
                return;
            }

            // Checked against the scene list read when the session opened. A missing scene is
            // marked failed for this slide key and logged instead of being sent.
            if (!session.Scenes.Contains(send.Scene))
            {
                _coalescer.MarkFailed(send.Scene, slide.Key);
                _log("OBS scene was not changed. \"" + send.Scene + "\" is not in the OBS scene list.");
                return;
            }

            string current = null;
            try
            {
                // If the current scene cannot be read, current stays null, which never equals a
                // scene name, so the switch is still attempted.
                current = await session.GetCurrentSceneAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                current = null;
            }

            // Checked again because Pause can run on another thread while the scene was being
            // read.
            if (Paused)
            {
                _coalescer.ClearPending();
                return;
            }

            // OBS is already showing the wanted scene, so the decision is marked sent without
            // issuing a switch.
            if (string.Equals(current, send.Scene, StringComparison.Ordinal))
            {
                _coalescer.MarkSent(send.Scene);
                return;
            }

            bool switched;
            try
            {
                switched = await session.TrySetSceneAsync(send.Scene, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                switched = false;
            }

            if (!switched)
            {
                // Marking it failed with the slide key lets the coalescer tell this attempt apart
                // from later ones. A TrySetSceneAsync exception counts as a failure here too.
                _coalescer.MarkFailed(send.Scene, slide.Key);
                _log("OBS scene was not changed. Could not select \"" + send.Scene + "\".");
                return;
            }

            _coalescer.MarkSent(send.Scene);

            ObsSceneSwitchRecord record = new ObsSceneSwitchRecord
            {
                At = DateTimeOffset.Now,
                Kind = send.Kind,
                Text = send.Text,
                Scene = send.Scene,
                Reason = send.Reason
            };
            _log(ObsSceneLog.Switched(send));
            try
            {
                if (_switched != null)
                {
                    // The callback runs inside the try block, so a failing store is written to the
                    // file log and does not stop the switch from being published.
                    _switched(record);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not store the last OBS scene switch. " + ex.GetType().Name);
            }

            Publish(runtime, ObsSceneLink.Up, ObsSceneLink.Up, false, session.Scenes.Count, Status.VersionName, true, record);
        }

        /// <summary>
        /// Returns the fallback when reading throws or returns null, so the session loop can keep
        /// its current settings.
        /// </summary>
        private ObsSceneRuntime SafeRead(ObsSceneRuntime fallback)
        {
            try
            {
                return _readRuntime() ?? fallback;
            }
            catch (Exception)
            {
                return fallback;
            }
        }

        /// <summary>
        /// Two runtimes count as the same connection only when their Signature strings match
        /// exactly, case included.
        /// </summary>
        private static bool SameConnection(ObsSceneRuntime left, ObsSceneRuntime right)
        {
            return string.Equals(left.Signature, right.Signature, StringComparison.Ordinal);
        }

        private static bool MaySwitch(ObsSceneRuntime runtime)
        {
            return runtime.ProPresenterSelected && runtime.Plan != null && runtime.Plan.AutoSwitch;
        }

        private void Publish(
            ObsSceneRuntime runtime,
            ObsSceneLink proPresenter,
            ObsSceneLink obs,
            bool wrongPassword,
            int sceneCount,
            string versionName,
            bool attempted,
            ObsSceneSwitchRecord last = null)
        {
            ObsSceneSwitchRecord record;

            // Picks the last switch in this order: the record just made, then the plan's stored
            // LastSwitch, then the one already in Status. This keeps the last switch visible
            // across reconnects.
            record = last ?? (runtime.Plan == null ? null : runtime.Plan.LastSwitch) ?? Status.LastSwitch;

            // Replaces Status with a new object instead of changing the old one. Paused is read at
            // this moment, not from the caller.
            Status = new ObsSceneLinkStatus
            {
                AutoSwitch = runtime.Plan != null && runtime.Plan.AutoSwitch,
                Paused = Paused,
                ProPresenter = proPresenter,
                Obs = obs,
                WrongPassword = wrongPassword,
                SceneCount = sceneCount,
                VersionName = versionName ?? string.Empty,
                LastSwitch = record,
                Attempted = attempted
            };

            // Exceptions from subscribers are swallowed so a faulty handler cannot stop the
            // automation loop.
            try
            {
                if (StatusChanged != null)
                {
                    StatusChanged(Status);
                }
            }
            catch (Exception)
            {
            }
        }

        private void Problem(string message)
        {
            // Repeats of the same message in a row are dropped. A different message, or a
            // successful connection clearing _lastProblem, lets it be logged again.
            if (string.Equals(_lastProblem, message, StringComparison.Ordinal))
            {
                return;
            }

            _lastProblem = message;
            _log(message);
        }

        /// <summary>
        /// Cancellation ends the delay quietly, and the caller's loop condition then sees the
        /// cancelled token and exits.
        /// </summary>
        private async Task Delay(TimeSpan delay, CancellationToken cancellationToken)
        {
            try
            {
                await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Returns on timeout, on a poke, or on cancellation. When the poke wins it uses up that
        /// count, which is fine because the caller reads the settings fresh afterwards.
        /// </summary>
        private async Task Wait(TimeSpan delay, CancellationToken cancellationToken)
        {
            try
            {
                using (CancellationTokenSource wait_cancel = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    Task signal = _signal.WaitAsync(wait_cancel.Token);
                    Task timeout = Task.Delay(delay, wait_cancel.Token);
                    await Task.WhenAny(signal, timeout).ConfigureAwait(false);
                    // Cancels whichever wait lost, so no semaphore wait or timer is left running
                    // to take a later poke.
                    wait_cancel.Cancel();
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Doubles the delay, capped at 30 s with a 1 s floor. Starting from 1 s the sequence is 2,
        /// 4, 8, 16, then 30 s every time after that.
        /// </summary>
        private TimeSpan Next(TimeSpan current)
        {
            TimeSpan result = TimeSpan.FromMilliseconds(Math.Min(current.TotalMilliseconds * 2.0, 30000.0));
            if (result < TimeSpan.FromSeconds(1))
            {
                return TimeSpan.FromSeconds(1);
            }
            return result;
        }
    }

    #endregion
}
