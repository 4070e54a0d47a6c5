using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo.Camera
{
    /// <summary>
    /// Drives one automatic framing run: photograph, find the face, pick the
    /// direction the lens should move, move a little, photograph again, and
    /// repeat until the face is in the right place and the sitter is still.
    /// </summary>
    /// <remarks>
    /// This talks to the camera once at a time and only through
    /// <see cref="ICameraController"/>, so the whole run can be rehearsed in a
    /// test against a simulated camera. The session never declares the framing
    /// finished on a guess: it measures where the face is after the camera has
    /// stopped, and it only takes the picture once the face has stopped moving.
    /// The decision itself lives in <see cref="AutoFramer"/>.
    /// </remarks>
    public sealed class AutoFrameSession
    {
        /// <remarks>
        /// Where to look when the starting view shows no face at all, in order:
        /// steps sideways, then the same steps with the lens tilted up and down.
        /// </remarks>
        public static readonly IReadOnlyList<(int Pan, int Tilt)> SearchStops = new (int, int)[]
        {
            (-1, 0), (-2, 0),
            (-2, 1), (-1, 1), (0, 1), (1, 1), (2, 1),
            (2, 0), (1, 0),
            (2, -1), (1, -1), (0, -1), (-1, -1), (-2, -1),
        };

        private readonly ICameraController _camera;
        private readonly IFaceDetector _detector;
        private readonly IFrameDecoder _decoder;
        private readonly ICameraClock _clock;
        private readonly AutoFrameOptions _options;
        private AutoFramer _framer;

        // The framing mode is decided once from the options, then once more from
        // the first picture with faces in it, and can change only before the
        // first move.
        private FramingMode _mode;
        private bool _modeSettled;

        // Where the lens is. Read from the camera when it can be; otherwise
        // estimated by timing the moves.
        private double _zoom;
        private bool _zoomKnown;
        // Whether the zoom reading has already been checked with a zoom-in pulse
        // this run.
        private bool _zoomChecked;
        // Whether the run looked around for a face.
        private bool _searched;

        // The last thing tried, for the operator's line under the picture.
        private string _lastStep = "";

        /// <param name="camera">The camera being driven.</param>
        /// <param name="detector">What finds the faces.</param>
        /// <param name="decoder">What reads the JPEGs off the camera.</param>
        /// <param name="clock">Where waiting happens; the real one, or a simulated one in a test.</param>
        /// <param name="options">How far and how patiently to frame. Null for the defaults.</param>
        public AutoFrameSession(ICameraController camera, IFaceDetector detector, IFrameDecoder decoder, ICameraClock clock, AutoFrameOptions options = null)
        {
            _camera = camera ?? throw new ArgumentNullException(nameof(camera));
            _detector = detector ?? throw new ArgumentNullException(nameof(detector));
            _decoder = decoder ?? throw new ArgumentNullException(nameof(decoder));
            _clock = clock ?? throw new ArgumentNullException(nameof(clock));
            _options = options ?? new AutoFrameOptions();
            // Zero people seen: before any picture, the mode comes from the context and the chosen
            // mode alone.
            _mode = FramingModeRules.Decide(_options.Context, 0, _options.ChosenMode);
            _framer = NewFramer(_mode);
        }

        /// <summary>The most recent decisions, for the on-camera page to plot.</summary>
        public AutoFramer Framer => _framer;

        /// <summary>How many people the lens is being framed for at the end of the run.</summary>
        public FramingMode Mode => _mode;

        private AutoFramer NewFramer(FramingMode mode)
            => new AutoFramer(_camera.Lens, mode == FramingMode.Group ? _options.GroupGoal : _options.Goal, _options.Framer);

        private void SettleMode(IReadOnlyList<FaceBox> faces)
        {
            // The mode is settled only on the first picture that has faces in it. Empty pictures
            // leave it open.
            if (_modeSettled || faces.Count == 0)
                return;
            _modeSettled = true;
            var seen = GroupLayout.Members(faces).Count;
            var mode = FramingModeRules.Decide(_options.Context, seen, _options.ChosenMode);
            SimpleFileLogger.LogInfo($"Auto framing: {seen} people seen, {_options.Context.ExpectedPeople} expected for {_options.Context.Station}; framing " +
                $"{(mode == FramingMode.Group ? "a group" : "one person")}{(_options.ChosenMode.HasValue ? " (chosen)." : ".")}");
            // The mode may change only before the first move. After that, a new framer would throw
            // away the steps already sent.
            if (mode != _mode && _framer.Steps == 0)
            {
                _mode = mode;
                var aspect = _framer.PictureAspect;
                _framer = NewFramer(mode);
                // A new framer knows no picture aspect until its next look, so the one already
                // measured is carried over.
                _framer.PictureAspect = aspect;
            }
        }

        /// <summary>Run framing to completion, stopping, cancellation, or the overall time limit.</summary>
        public async Task<AutoFrameResult> RunAsync(IProgress<AutoFrameProgress> progress, CancellationToken cancellationToken)
        {
            var start = _clock.Elapsed;
            try
            {
                var reported = await _camera.GetZoomFractionAsync(cancellationToken).ConfigureAwait(false);
                _zoomKnown = reported.HasValue;
                // An unreported zoom starts at 0 and is marked unknown. Every later zoom is then
                // done by timed pulses.
                _zoom = reported ?? 0;

                var searchedWide = false;
                var framingStart = start;
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (_clock.Elapsed - framingStart >= _options.OverallLimit)
                        return Finish(AutoFrameOutcome.TimedOut, start, $"over the {_options.OverallLimit.TotalSeconds} s limit while framing");

                    var (jpeg, faces) = await LookAsync(cancellationToken).ConfigureAwait(false);
                    // searchedWide makes the full-size look happen once a run. Later empty looks
                    // go straight to the framer.
                    if (faces.Count == 0 && !searchedWide)
                    {
                        // A face too small for the preview picture may still show
                        // in a full-size picture looked at part by part, so take
                        // one such look before deciding that nobody is there.
                        searchedWide = true;
                        faces = await LookWideAsync(cancellationToken).ConfigureAwait(false);
                        // The search runs only on the first miss and only before any move. A face
                        // lost later in framing is left to the framer's Lost or GiveUp outcome.
                        if (faces.Count == 0 && _options.SearchWhenNoFace && _framer.Steps == 0)
                        {
                            // Only on the starting view, before the lens has moved.
                            var found = await SearchAsync(progress, cancellationToken).ConfigureAwait(false);
                            if (found is null)
                                return Finish(AutoFrameOutcome.NoFace, start, _lastStep);
                            (jpeg, faces) = found.Value;
                            // The framing limit is measured from the moment a face was found, so
                            // the search time does not count against it.
                            framingStart = _clock.Elapsed;
                        }
                    }

                    SettleMode(faces);
                    var step = _framer.Next(faces, _zoom, _clock.Elapsed - framingStart);
                    _lastStep = $"{faces.Count} face(s); {step}";
                    SimpleFileLogger.LogInfo($"Auto framing: {_lastStep}");
                    progress?.Report(Progress(StageFor(step), jpeg, faces, step.Subject, _framer.Members));

                    switch (step.Action)
                    {
                        case FramingAction.Turn:
                            await TurnAsync(step, cancellationToken).ConfigureAwait(false);
                            continue;
                        case FramingAction.Zoom:
                            await ZoomAsync(step.ZoomFraction, cancellationToken).ConfigureAwait(false);
                            // Sent takes the zoom after the move, so the framer records where the
                            // lens actually ended up, not the fraction it asked for.
                            _framer.Sent(step, _zoom);
                            continue;
                        case FramingAction.LookAgain:
                            await _clock.DelayAsync(_options.StillInterval, cancellationToken).ConfigureAwait(false);
                            continue;
                        case FramingAction.Lost:
                            return Finish(AutoFrameOutcome.NoFace, start, _lastStep);
                        case FramingAction.GiveUp:
                            // Giving up with a subject still in view falls through to the
                            // stillness wait and takes the photo as framed. Without a subject
                            // there is nothing to photograph.
                            if (step.Subject is null)
                                return Finish(AutoFrameOutcome.NoFace, start, _lastStep);
                            break;
                        case FramingAction.OutOfView:
                            return Finish(AutoFrameOutcome.OutOfView, start, _lastStep);
                    }

                    // When framing is done with the lens reported at full zoom and
                    // the face still small, check once that the zoom reading is
                    // right before waiting for stillness; if it was wrong, frame again.
                    if (step.Action == FramingAction.Done && await ZoomReadingWasWrongAsync(step, cancellationToken).ConfigureAwait(false))
                        continue;

                    // Reached on Done, or on GiveUp with a subject. Any other action has already
                    // continued or returned.
                    break;
                }

                return await CaptureWhenStillAsync(progress, framingStart, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // Never leave the lens driving, whatever happened above.
                await StopQuietlyAsync().ConfigureAwait(false);
            }
        }

        private static AutoFrameStage StageFor(FramingStep step)
            => step.Action switch
            {
                FramingAction.Turn => AutoFrameStage.Turning,
                FramingAction.Zoom => AutoFrameStage.Zooming,
                FramingAction.Done or FramingAction.GiveUp => AutoFrameStage.HoldStill,
                _ => AutoFrameStage.Looking,
            };

        private AutoFrameResult Finish(AutoFrameOutcome outcome, TimeSpan start, string detail)
            => new()
            {
                Outcome = outcome,
                Steps = _framer.Steps,
                Elapsed = _clock.Elapsed - start,
                Detail = detail,
                Mode = _mode,
                Searched = _searched,
            };

        private AutoFrameProgress Progress(AutoFrameStage stage, byte[] jpeg, IReadOnlyList<FaceBox> faces, FaceBox subject, IReadOnlyList<FaceBox> members)
            => new()
            {
                Stage = stage,
                PreviewJpeg = jpeg,
                Faces = faces,
                Subject = subject,
                Members = members,
                Mode = _mode,
                PeopleSeen = GroupLayout.Members(faces).Count,
            };

        /// <summary>Take a look-sized picture and find the faces in it.</summary>
        private async Task<(byte[] Jpeg, IReadOnlyList<FaceBox> Faces)> LookAsync(CancellationToken cancellationToken)
        {
            var jpeg = await _camera.GetSnapshotAsync(CameraSnapshotSize.Preview, cancellationToken).ConfigureAwait(false);
            var pixels = _decoder.Decode(jpeg)
                ?? throw new CameraException(CameraFailure.BadAnswer, $"The auto framing picture could not be read as a JPEG ({jpeg.Length} bytes).");
            // The aspect is measured on every look, because the framer needs it and the preview
            // size can differ from the full size.
            _framer.PictureAspect = (double)pixels.Width / pixels.Height;
            return (jpeg, await _detector.DetectAsync(pixels, cancellationToken).ConfigureAwait(false));
        }

        /// <summary>A full-size picture, looked at part by part.</summary>
        private async Task<IReadOnlyList<FaceBox>> LookWideAsync(CancellationToken cancellationToken)
        {
            var jpeg = await _camera.GetSnapshotAsync(CameraSnapshotSize.Full, cancellationToken).ConfigureAwait(false);
            var pixels = _decoder.Decode(jpeg);
            // A full-size picture that cannot be decoded counts as showing no faces here. That
            // differs from the preview, where it throws.
            return pixels is null
                ? Array.Empty<FaceBox>()
                : await FaceMath.DetectInPartsAsync(_detector, pixels, 3, 2, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Look around a view that shows no face at all, one fixed step at a
        /// time, until a look shows one.
        /// </summary>
        /// <remarks>
        /// The steps are a fixed pattern out from where the lens was pointing,
        /// each measured from the previous stop, and the search ends at the
        /// first look with a face in it or when the search time runs out.
        /// </remarks>
        private async Task<(byte[] Jpeg, IReadOnlyList<FaceBox> Faces)?> SearchAsync(IProgress<AutoFrameProgress> progress, CancellationToken cancellationToken)
        {
            _searched = true;
            // The search has its own time limit. Once a face is found, the framing clock restarts
            // at the caller.
            var until = _clock.Elapsed + _options.SearchLimit;
            progress?.Report(Progress(AutoFrameStage.Searching, null, Array.Empty<FaceBox>(), null, Array.Empty<FaceBox>()));

            // Search at the widest zoom: when the zoom is not known, a pulse as
            // long as the whole zoom range; otherwise a zoom to the wide end.
            if (!_zoomKnown)
            {
                // The zoom is not known, so a pulse as long as the whole range is used to reach
                // the wide end from any starting point. After it, zoom 0 is assumed.
                await PulseAsync(CameraMove.ZoomOut, _options.Framer.FullZoomMs, cancellationToken).ConfigureAwait(false);
                _zoom = 0;
                await _clock.DelayAsync(_options.Settle, cancellationToken).ConfigureAwait(false);
            }
            else if (_zoom > 0.01)
            {
                await ZoomAsync(0, cancellationToken).ConfigureAwait(false);
            }

            var pan = 0;
            var tilt = 0;
            var looked = 0;
            foreach (var (panTo, tiltTo) in SearchStops)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The time limit is checked before each stop, so a search can run one step plus
                // one look past the limit.
                if (_clock.Elapsed >= until)
                    break;
                // The stops are absolute positions, and the camera moves only by relative timed
                // pulses. Each move is the difference from the previous stop, so (-2, 0) to (-2,
                // 1) is a single tilt-up step.
                await StepAsync(panTo - pan, tiltTo - tilt, cancellationToken).ConfigureAwait(false);
                pan = panTo;
                tilt = tiltTo;

                var (jpeg, faces) = await LookAsync(cancellationToken).ConfigureAwait(false);
                looked++;
                progress?.Report(Progress(AutoFrameStage.Searching, jpeg, faces, null, Array.Empty<FaceBox>()));
                if (faces.Count > 0)
                {
                    _lastStep = $"found {faces.Count} face(s) while looking around, at step ({pan}, {tilt})";
                    SimpleFileLogger.LogInfo($"Auto framing: {_lastStep}.");
                    return (jpeg, faces);
                }
            }

            _lastStep = $"no face after looking around at {looked} of {SearchStops.Count} places";
            return null;
        }

        /// <summary>A nudge to the sides and up and down, each pulse timed.</summary>
        private async Task StepAsync(int panSteps, int tiltSteps, CancellationToken cancellationToken)
        {
            if (panSteps != 0)
                await PulseAsync(panSteps > 0 ? CameraMove.Right : CameraMove.Left, Math.Abs(panSteps) * _options.SearchPanMs, cancellationToken).ConfigureAwait(false);
            if (tiltSteps != 0)
                await PulseAsync(tiltSteps > 0 ? CameraMove.Up : CameraMove.Down, Math.Abs(tiltSteps) * _options.SearchTiltMs, cancellationToken).ConfigureAwait(false);
            await _clock.DelayAsync(_options.Settle, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>Turn in one direction for a length of time, then stop.</summary>
        private async Task PulseAsync(CameraMove move, int milliseconds, CancellationToken cancellationToken)
        {
            await _camera.StartMoveAsync(move, _options.Framer.MoveSpeed, cancellationToken).ConfigureAwait(false);
            try
            {
                await _clock.DelayAsync(TimeSpan.FromMilliseconds(milliseconds), cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // Every pulse is stopped even on cancellation, so the lens cannot keep driving
                // after the delay is abandoned.
                await StopQuietlyAsync().ConfigureAwait(false);
            }
        }

        /// <summary>Run a step's turns, then wait for the lens to settle.</summary>
        private async Task TurnAsync(FramingStep step, CancellationToken cancellationToken)
        {
            foreach (var pulse in step.Pulses)
            {
                await _camera.StartMoveAsync(pulse.Move, _options.Framer.MoveSpeed, cancellationToken).ConfigureAwait(false);
                try
                {
                    await _clock.DelayAsync(TimeSpan.FromMilliseconds(pulse.Milliseconds), cancellationToken).ConfigureAwait(false);
                }
                finally
                {
                    await StopQuietlyAsync().ConfigureAwait(false);
                }
            }

            // Sent is told only after all the pulses in the step have run.
            _framer.Sent(step, _zoom);
            await _clock.DelayAsync(_options.Settle, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Check a full-zoom reading with one zoom-in pulse.
        /// </summary>
        /// <remarks>
        /// When the camera reports full zoom but the face is still smaller than
        /// wanted, a short zoom-in pulse shows whether the reading is wrong: if
        /// the face grows, the lens was not at full zoom, and from then on the
        /// zoom is estimated from the growth and driven with timed pulses.
        /// It runs at most once a run.
        /// </remarks>
        private async Task<bool> ZoomReadingWasWrongAsync(FramingStep step, CancellationToken cancellationToken)
        {
            var before = step.Subject;
            // The check is skipped once it has run, when the zoom is only estimated, when there is
            // no subject, when the reading is under 0.97, or when a group of two or more is being
            // framed.
            if (_zoomChecked || !_zoomKnown || before is null || _zoom < 0.97 ||
                (_mode == FramingMode.Group && _framer.Members.Count >= 2))
                return false;
            // This check is made against the single-person goal even in group mode. It only gets
            // here with fewer than two members.
            if (before.Height >= _options.Goal.SubjectHeight * (1 - _options.Goal.SizeTolerance))
                return false;
            // This is set before the pulse, so a failed or cancelled check is still not repeated
            // this run.
            _zoomChecked = true;

            await PulseAsync(CameraMove.ZoomIn, 400, cancellationToken).ConfigureAwait(false);
            await _clock.DelayAsync(_options.Settle, cancellationToken).ConfigureAwait(false);
            var (_, faces) = await LookAsync(cancellationToken).ConfigureAwait(false);
            var after = AutoFramer.PickSubject(faces, before);
            // Growth under 8% is treated as noise. In that case the full-zoom reading stands.
            if (after is null || after.Height < before.Height * 1.08)
                return false;

            // How much the face grew gives an estimate of where the lens was,
            // and the estimate takes over from the reading.
            var scale = after.Height / before.Height;
            _zoomKnown = false;
            // The estimate is clamped from below to the share of the range one 400 ms pulse
            // covers. The lens has just been driven in by that much, so it cannot be nearer the
            // wide end than that.
            _zoom = Math.Clamp(_camera.Lens.ZoomFractionFor(scale), 400.0 / _options.Framer.FullZoomMs, 1);
            SimpleFileLogger.LogWarning(
                $"Auto framing: the camera reported full zoom but the face grew {scale.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)}x on a " +
                $"zoom-in pulse; the zoom reading is wrong, so timed zoom pulses are used from an estimated zoom of {_zoom.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)}.");
            return true;
        }


        /// <summary>Move the lens to a zoom setting and wait for it to get there.</summary>
        private async Task ZoomAsync(double target, CancellationToken cancellationToken)
        {
            target = Math.Clamp(target, 0, 1);
            var startZoom = _zoom;

            // When the zoom is known, ask the camera for the position directly
            // and wait until its reading stops changing. If the camera refuses
            // the request, or the zoom is not known, drive the lens with a
            // timed pulse instead.
            var exact = _zoomKnown && await _camera.SetZoomFractionAsync(target, cancellationToken).ConfigureAwait(false);
            if (exact)
            {
                var until = _clock.Elapsed + _options.ZoomWait;
                double? last = null;
                while (_clock.Elapsed < until)
                {
                    await _clock.DelayAsync(TimeSpan.FromMilliseconds(300), cancellationToken).ConfigureAwait(false);
                    var now = await _camera.GetZoomFractionAsync(cancellationToken).ConfigureAwait(false);
                    // The camera stopped answering the zoom query. The last value read, or the
                    // starting zoom, is kept.
                    if (now is null)
                        break;
                    // The reading has settled when two readings in a row differ by less than 0.01.
                    // The first reading in the loop cannot count as settled because there is
                    // nothing yet to compare it with.
                    if (last is not null && Math.Abs(now.Value - last.Value) < 0.01)
                    {
                        _zoom = now.Value;
                        break;
                    }
                    last = now;
                    _zoom = now.Value;
                }

                // This only counts as "never moved" when a real move was asked for (more than 0.1)
                // and the reading shifted by less than 0.02. Small requests never trip it.
                if (Math.Abs(target - startZoom) > 0.1 && Math.Abs(_zoom - startZoom) < 0.02)
                {
                    // The camera accepted the request but never moved, so the
                    // rest of the run uses timed pulses.
                    SimpleFileLogger.LogWarning(
                        $"Auto framing: the camera took zoom {target.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} but still reports " +
                        $"{_zoom.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)}; zooming with timed pulses instead.");
                    _zoomKnown = false;
                }
            }

            // The timed pulse runs when the camera refused the position request, and also when it
            // accepted it but never moved; in that case _zoomKnown was cleared above, so the same
            // call falls through to a pulse.
            if (!exact || !_zoomKnown)
            {
                var move = target > _zoom ? CameraMove.ZoomIn : CameraMove.ZoomOut;
                // The pulse length is the distance times the full-range time, held to 150-1500 ms.
                // With FullZoomMs 3000, going from 0.2 to 0.7 gives 1500 ms. Going from 0.2 to 1.0
                // would be 2400 ms but is cut to 1500, so one call can stop short of the target.
                var milliseconds = (int)Math.Clamp(Math.Abs(target - _zoom) * _options.Framer.FullZoomMs, 150, 1500);
                await _camera.StartMoveAsync(move, _options.Framer.MoveSpeed, cancellationToken).ConfigureAwait(false);
                try
                {
                    await _clock.DelayAsync(TimeSpan.FromMilliseconds(milliseconds), cancellationToken).ConfigureAwait(false);
                }
                finally
                {
                    await StopQuietlyAsync().ConfigureAwait(false);
                }
                // The new zoom is estimated from the clamped pulse length, not from the target. A
                // long move is credited only as far as 1500 ms carries it, and a short move is
                // credited with the 150 ms floor.
                var moved = (double)milliseconds / _options.Framer.FullZoomMs;
                _zoom = Math.Clamp(_zoom + (move == CameraMove.ZoomIn ? moved : -moved), 0, 1);
            }

            await _clock.DelayAsync(_options.Settle, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Once the face is framed, wait for it to stop moving and take the
        /// picture then.
        /// </summary>
        private async Task<AutoFrameResult> CaptureWhenStillAsync(IProgress<AutoFrameProgress> progress, TimeSpan start, CancellationToken cancellationToken)
        {
            var group = _mode == FramingMode.Group;
            var meter = new StillnessMeter(3, 0.12, 0.08);
            var groupMeter = new GroupStillnessMeter(3, 0.12, 0.08);
            // The subject and members start from the framer's last look and
            // follow the preview from there.
            var subject = _framer.Subject;
            var members = _framer.Members;
            var stillUntil = _clock.Elapsed + _options.StillTimeout;
            var overallUntil = start + _options.OverallLimit;
            // The stillness wait ends at whichever comes first: its own timeout, or the overall
            // limit counted from the framing start.
            var until = stillUntil < overallUntil ? stillUntil : overallUntil;
            while (_clock.Elapsed < until)
            {
                var (jpeg, faces) = await LookAsync(cancellationToken).ConfigureAwait(false);
                bool still;
                if (group)
                {
                    var people = GroupLayout.Members(faces);
                    groupMeter.Add(people);
                    if (people.Count > 0)
                    {
                        members = people;
                        subject = GroupLayout.Union(people);
                    }
                    still = groupMeter.IsStill;
                }
                else
                {
                    // Follow the subject already chosen rather than picking the
                    // largest face in view again.
                    subject = AutoFramer.PickSubject(faces, subject) ?? subject;
                    // An empty picture is given to the meter as null, so a vanished face breaks
                    // stillness even though the old subject is kept for display.
                    meter.Add(faces.Count == 0 ? null : subject);
                    members = subject is null ? Array.Empty<FaceBox>() : new[] { subject };
                    still = meter.IsStill;
                }
                progress?.Report(Progress(AutoFrameStage.HoldStill, jpeg, faces, subject, members));
                // A group with no members ever seen has a null subject and cannot be captured,
                // however still the meter reads.
                if (still && subject is not null)
                {
                    progress?.Report(Progress(AutoFrameStage.TakingPhoto, jpeg, faces, subject, members));
                    return await CaptureAsync(subject, members, start, cancellationToken).ConfigureAwait(false);
                }
                await _clock.DelayAsync(_options.StillInterval, cancellationToken).ConfigureAwait(false);
            }

            var motion = group ? groupMeter.Motion : meter.Motion;
            // The meter reports double.MaxValue when it never got enough usable looks to measure
            // motion.
            var why = motion == double.MaxValue
                ? group ? "no steady group" : "no steady face"
                : $"movement {motion.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} of the face height";
            // The outcome is TimedOut only when the overall limit came strictly before the
            // stillness timeout. If they tie, it is NotStill.
            if (until == overallUntil && overallUntil < stillUntil)
                return Finish(AutoFrameOutcome.TimedOut, start, $"over the {_options.OverallLimit.TotalSeconds} s limit while waiting for stillness; {why}");
            return Finish(AutoFrameOutcome.NotStill, start, $"not still within {_options.StillTimeout.TotalSeconds} s; {why}");
        }

        /// <summary>
        /// Take the run's photo: a short burst at full size, and the frame that
        /// shows the subject best rather than simply the first one.
        /// </summary>
        private async Task<AutoFrameResult> CaptureAsync(FaceBox previewSubject, IReadOnlyList<FaceBox> previewMembers, TimeSpan start, CancellationToken cancellationToken)
        {
            var group = _mode == FramingMode.Group;
            var shots = new List<BurstShot>();
            var photos = new List<(byte[] Jpeg, FramePixels Pixels, IReadOnlyList<FaceBox> Subject, IReadOnlyList<FaceBox> Faces)>();
            var before = previewMembers;
            var frames = Math.Max(1, _options.BurstFrames);
            for (var i = 0; i < frames; i++)
            {
                if (i > 0)
                {
                    // The first frame is always taken. Later frames stop at the overall limit, so
                    // a burst can be shorter than BurstFrames.
                    if (_clock.Elapsed - start >= _options.OverallLimit)
                        break;
                    await _clock.DelayAsync(_options.BurstGap, cancellationToken).ConfigureAwait(false);
                }

                var jpeg = await _camera.GetSnapshotAsync(CameraSnapshotSize.Full, cancellationToken).ConfigureAwait(false);
                var pixels = _decoder.Decode(jpeg);
                if (pixels is null)
                {
                    // An undecodable frame after at least one good one ends the burst with the
                    // frames kept so far. Only a first frame that cannot be read fails the run.
                    if (photos.Count > 0)
                        break;
                    throw new CameraException(CameraFailure.BadAnswer, $"The photo could not be read as a JPEG ({jpeg.Length} bytes).");
                }

                var faces = await _detector.DetectAsync(pixels, cancellationToken).ConfigureAwait(false);
                var subject = PeopleIn(faces, previewSubject, group);

                // When the full-size picture shows fewer people than the
                // preview, look again part by part: small faces in a large
                // picture can fall under the detector's floor.
                if (group && subject.Count < previewMembers.Count)
                {
                    faces = await FaceMath.DetectInPartsAsync(_detector, pixels, 3, 2, cancellationToken).ConfigureAwait(false);
                    subject = PeopleIn(faces, previewSubject, group);
                }

                shots.Add(BestShotPicker.Measure(i, pixels, subject, before));
                photos.Add((jpeg, pixels, subject, faces));
                // Each frame is measured against the people in the last frame that had any,
                // falling back to the preview members.
                if (subject.Count > 0)
                    before = subject;
            }

            // A group is expected to have at least as many people as the preview showed, even when
            // the context expects fewer.
            var expected = group ? Math.Max(_options.Context.ExpectedPeople, previewMembers.Count) : 1;
            var best = BestShotPicker.Pick(shots, expected);
            var (bestJpeg, bestPixels, bestSubject, bestFaces) = photos[best.Index];
            // When the kept frame found nobody, the crop falls back to the preview's subject or
            // members.
            var crop = group
                ? GroupLayout.Crop(bestSubject.Count > 0 ? bestSubject : previewMembers, bestPixels.Width, bestPixels.Height)
                : PhotoCrop.ForPortrait(bestSubject.Count > 0 ? bestSubject[0] : previewSubject, bestPixels.Width, bestPixels.Height);

            var pick = BestShotPicker.Explain(shots, best);
            SimpleFileLogger.LogInfo($"Auto framing: {(group ? $"group of {bestSubject.Count}" : "one person")}, photo {bestPixels.Width}x{bestPixels.Height}, crop {crop}, {_framer.Steps} moves; {pick}.");

            return new AutoFrameResult
            {
                Outcome = AutoFrameOutcome.Captured,
                Searched = _searched,
                PhotoJpeg = bestJpeg,
                PhotoPixels = bestPixels,
                Crop = crop,
                Faces = bestFaces,
                Steps = _framer.Steps,
                Elapsed = _clock.Elapsed - start,
                Detail = $"{_lastStep}; {pick}",
                Mode = _mode,
                Burst = shots,
                KeptShot = best.Index,
            };
        }

        private static IReadOnlyList<FaceBox> PeopleIn(IReadOnlyList<FaceBox> faces, FaceBox previewSubject, bool group)
        {
            if (group)
                return GroupLayout.Members(faces);
            // With no faces there is no subject to pick, so the result is empty rather than the
            // preview subject.
            var subject = faces.Count == 0 ? null : AutoFramer.PickSubject(faces, previewSubject);
            return subject is null ? Array.Empty<FaceBox>() : new[] { subject };
        }

        private async Task StopQuietlyAsync()
        {
            try
            {
                // The stop is given its own 3 s limit and no outer token, so it still gets sent
                // after the run has been cancelled.
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3));
                await _camera.StopAsync(cts.Token).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is CameraException or OperationCanceledException or ObjectDisposedException)
            {
                SimpleFileLogger.LogWarning("Auto framing: the camera stop command did not go through.", ex);
            }
        }
    }
}
