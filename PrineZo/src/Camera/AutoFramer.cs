
namespace PrineZo.Camera;

/// <summary>
/// Frames a face or a group by steering a pan-tilt-zoom camera one step at a
/// time. After each turn it measures how far the picture moved, and from that
/// it learns how long a pulse of the motors has to be.
/// </summary>
public sealed class AutoFramer
{
    private readonly CameraLens _lens;
    private readonly FramingGoal _goal;
    private readonly AutoFramerOptions _options;

    private double _panRate, _tiltRate;       // degrees per millisecond, the camera
    private bool _panFlipped, _tiltFlipped;   // camera said right when it went left
    private int _panWrongWay, _tiltWrongWay;  // turns that went the other way, in a row

    // The last move, kept so that a face lost behind it can be given back.
    private FramingStep _lastTurn;
    private double _lastTurnZoom;
    private int _lost;                        // pictures in a row with no face
    private bool _undoing;

    private int _steps, _lastMemberCount;

    // The faces being framed in the last picture.
    public IReadOnlyList<FaceBox> Members { get; private set; } = Array.Empty<FaceBox>();

    /// <summary>Width over height of the picture, used to shape a group's crop.</summary>
    public double PictureAspect { get; set; } = 16.0 / 9.0;

    public FaceBox? Subject { get; private set; }
    public int Steps => _steps;
    public double PanDegreesPerMs => _panRate;
    public double TiltDegreesPerMs => _tiltRate;
    public bool PanFlipped => _panFlipped;
    public bool TiltFlipped => _tiltFlipped;
    public FramingGoal Goal => _goal;

    public AutoFramer(CameraLens lens, FramingGoal goal, AutoFramerOptions? options = null)
    {
        _lens = lens ?? throw new ArgumentNullException(nameof(lens));
        _goal = goal ?? FramingGoal.SinglePerson;
        _options = options ?? new AutoFramerOptions();
        _panRate = _options.StartDegreesPerMs;
        _tiltRate = _options.StartDegreesPerMs;
    }

    /// <summary>Which face to push toward the middle: the one making the picture.</summary>
    public static FaceBox? PickSubject(IReadOnlyList<FaceBox> faces, FaceBox? previous)
    {
        if (faces is null || faces.Count == 0) return null;

        // Once someone is being framed, stick with them while they are where
        // they were and about the same size, whoever else comes into view.
        if (previous is not null)
        {
            // The face nearest the previous subject's centre; positions are fractions of the
            // picture, so 0.35 is about a third of its width.
            var sameArea = faces.OrderBy(f => Distance(f, previous)).First();
            var sizeRatio = sameArea.Height / Math.Max(1e-6, previous.Height);
            if (Distance(sameArea, previous) < 0.35 && sizeRatio > 0.4 && sizeRatio < 2.5)
                return sameArea;
        }

        // Otherwise the largest face close to the middle.
        return faces.OrderByDescending(f => f.Score * Math.Sqrt(f.Area) * (1.2 - Distance(f, 0.5, 0.45))).First();
    }

    private static double Distance(FaceBox a, FaceBox b) => Distance(a, b.CenterX, b.CenterY);
    private static double Distance(FaceBox a, double x, double y)
    {
        var dx = a.CenterX - x; var dy = a.CenterY - y;
        return Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// Given the faces the last picture showed and where the lens is, what to do
    /// next. elapsed is how long framing has been going, so the framer knows
    /// when to stop rather than the caller.
    /// </summary>
    public FramingStep Next(IReadOnlyList<FaceBox> faces, double zoomFraction, TimeSpan elapsed)
    {
        IReadOnlyList<FaceBox> members;
        FaceBox? all;
        if (_goal.Mode == FramingMode.Group)
        {
            members = GroupLayout.Members(faces);
            all = members.Count == 0 ? null : GroupLayout.Union(members);
        }
        else
        {
            all = PickSubject(faces, Subject);
            members = all is null ? Array.Empty<FaceBox>() : new[] { all };
        }

        if (all is null)
        {
            // A turn after which the face is gone is given back once, since
            // the turn is probably what lost it.
            _lost++;
            // Taken and cleared at once, so a turn is given back at most once and never given back
            // twice over successive empty pictures.
            var undo = _lastTurn; _lastTurn = null;
            // Only one undo in a row: while _undoing is set, a second empty picture counts toward
            // LostLimit instead of turning again.
            if (undo is not null && !_undoing && _lost < _options.LostLimit)
            {
                _undoing = true;
                // The same way back, at half the length, so that it probes
                // rather than overshooting all the way back.
                var back = undo.Pulses.Select(p => new MotorPulse(
                        Opposite(p.Move), Math.Max(_options.MinPulseMs, p.Milliseconds / 2))).ToList();
                return new FramingStep { Action = FramingAction.Turn, Pulses = back, Reason = "face lost after a move; move back" };
            }
            if (_lost >= _options.LostLimit)
                return new FramingStep { Action = FramingAction.Lost, Reason = "no face in " + _lost + " pictures" };
            if (elapsed >= _options.MaxTime)
                return new FramingStep { Action = FramingAction.GiveUp, Reason = "out of time with no face" };
            return new FramingStep { Action = FramingAction.LookAgain, Reason = "no face yet; look again" };
        }
        _lost = 0;
        // The face came back after an undo; the undo turn is not learned from, since it was only a
        // probe.
        if (_undoing) { _undoing = false; _lastTurn = null; }
        // A face joining or leaving changes the frame outright, so the last
        // turn cannot be measured from it.
        if (members.Count != _lastMemberCount) _lastTurn = null;

        // Learn before deciding: whatever the camera did since the last picture.
        Learn(all, zoomFraction);
        Subject = all;
        Members = members;
        _lastMemberCount = members.Count;

        if (_goal.Mode == FramingMode.Group && members.Count >= 2)
            return DecideGroup(members, all, zoomFraction, elapsed);

        // A group goal with only one face falls back to single-person framing rather than a group
        // crop of one.
        return Decide(all, zoomFraction, elapsed, _goal.Mode == FramingMode.Group ? FramingGoal.SinglePerson : _goal);
    }

    /// <summary>Call after acting on a step, so the next one knows what was done.</summary>
    public void Sent(FramingStep step, double zoomFraction)
    {
        _steps++;
        // Only turns are kept for learning; a zoom or look-again clears it, so Learn never reads a
        // zoom as motor movement.
        _lastTurn = step.Action == FramingAction.Turn ? step : null;
        // The field of view at the time of the turn, so Learn converts the picture shift with the
        // angles that applied then.
        _lastTurnZoom = zoomFraction;
    }

    // -------------------------------------------------------------------

    private FramingStep Decide(FaceBox subject, double zoom, TimeSpan elapsed, FramingGoal goal)
    {
        if (elapsed >= _options.MaxTime || _steps >= _options.MaxSteps)
            return new FramingStep { Action = FramingAction.GiveUp, Subject = subject,
                Reason = "out of time or moves; the photo is cropped instead" };

        var margin = goal.EdgeMargin;
        var atEdge = subject.X < margin || subject.Y < margin || subject.Right > 1 - margin || subject.Bottom > 1 - margin;

        // A face far too big, or one cut by the edge, is zoomed out for first,
        // unless the lens is already at its wide end.
        var sizeErr = subject.Height / goal.SubjectHeight;
        // Zoom below 0.02 counts as the wide end. The extra 0.4 means a face must be clearly too
        // big, e.g. with tolerance 0.15 at least 1.55 times the goal height.
        if (zoom > 0.02 && (sizeErr > 1 + goal.SizeTolerance + 0.4 || (atEdge && sizeErr > 0.6)))
        {
            // Zooms out by the size error but by no less than 1.25 and no more than 2 times, so
            // one step at most halves the magnification.
            var wanted = _lens.MagnificationAt(zoom) / Math.Clamp(Math.Max(sizeErr, 1.5), 1.25, 2.0);
            return new FramingStep { Action = FramingAction.Zoom, ZoomFraction = _lens.ZoomFractionFor(wanted),
                Subject = subject, Reason = atEdge ? "face at the edge; zoom out" : "face too big; zoom out" };
        }

        // Centering needs only turning, so it is fixed before the zoom.
        var hp = _lens.HorizontalDegreesAt(zoom);
        var vp = _lens.VerticalDegreesAt(zoom);
        // Converted to angles through the lens field so a shift near the edge turns the right
        // amount, not a linear share.
        var needRight = AngleFromCenter(subject.CenterX, hp) - AngleFromCenter(goal.CenterX, hp);
        var needUp = AngleFromCenter(goal.CenterY, vp) - AngleFromCenter(subject.CenterY, vp);

        var offPan = Math.Abs(subject.CenterX - goal.CenterX) > goal.CenterTolerance;
        var offTilt = Math.Abs(subject.CenterY - goal.CenterY) > goal.CenterTolerance;
        if (offPan || offTilt)
        {
            var pulses = new List<MotorPulse>();
            if (offPan) pulses.Add(Pulse(needRight, _panRate, _panFlipped, CameraMove.Right, CameraMove.Left, zoom));
            if (offTilt) pulses.Add(Pulse(needUp, _tiltRate, _tiltFlipped, CameraMove.Up, CameraMove.Down, zoom));
            return new FramingStep { Action = FramingAction.Turn, Pulses = pulses, Subject = subject, Reason = "face off centre" };
        }

        // A face a little off the wanted size is not worth another picture;
        // the threshold stops the loop chasing its own tail.
        var wrongSize = Math.Abs(sizeErr - 1) > goal.SizeTolerance;
        if (wrongSize)
        {
            var factor = 1.0 / sizeErr; // to make it the right size the camera would have to use this much zoom
            // Never past the zoom that would push the face out of the frame.
            var off = Math.Max(Math.Abs(subject.CenterX - 0.5), Math.Abs(subject.CenterY - 0.5)) + subject.Height / 2;
            // Keeps the face's far edge within 0.45 of the middle after zooming: a face reaching
            // 0.3 from the centre allows 1.5 times at most.
            var ceiling = off <= 0.05 ? 2.0 : Math.Min(2.0, 0.45 / off);
            // The floor 1.05 lets a small zoom-in happen even when the ceiling is below one.
            factor = Math.Clamp(factor, 0.5, Math.Max(1.05, ceiling));
            var want = _lens.ZoomFractionFor(_lens.MagnificationAt(zoom) * factor);
            // Changes under 0.03 of the zoom range are skipped so the loop ends instead of nudging
            // forever.
            if (Math.Abs(want - zoom) >= 0.03)
                return new FramingStep { Action = FramingAction.Zoom, ZoomFraction = want, Subject = subject,
                    Reason = sizeErr < 1 ? "face small; zoom in" : "face big; zoom out" };
        }

        // Also reached when the clamped zoom is too small a change, hence "zoom at its limit".
        return new FramingStep { Action = FramingAction.Done, Subject = subject,
            Reason = wrongSize ? "framed; zoom at its limit" : "framed" };
    }

    /// <summary>
    /// The same job for several faces: the whole group inside the frame,
    /// centred on the middle of the group's crop and sized to the goal's fill.
    /// </summary>
    private FramingStep DecideGroup(IReadOnlyList<FaceBox> members, FaceBox all, double zoom, TimeSpan elapsed)
    {
        if (elapsed >= _options.MaxTime || _steps >= _options.MaxSteps)
            return new FramingStep { Action = FramingAction.GiveUp, Subject = all,
                Reason = "out of time or moves; the group photo is cropped instead" };

        var margin = _goal.EdgeMargin;
        var left = members.Any(f => f.X < margin);
        var right = members.Any(f => f.Right > 1 - margin);
        var top = members.Any(f => f.Y < margin);
        var bottom = members.Any(f => f.Bottom > 1 - margin);
        bool atEdge = left || right || top || bottom;

        // At the wide end the lens cannot zoom out any further.
        var atWideEnd = zoom <= 0.02;

        // Desired crop: aspect follows the picture, size follows the faces.
        var (x, y, w, h) = GroupLayout.WantedCrop(members, PictureAspect);
        // The crop's larger side over the wanted fill: with fill 0.6 and a crop 0.3 wide, 0.5, so
        // the camera should double its magnification.
        var needZoom = Math.Max(w, h) / _goal.GroupFill; // < 1: the faces are small, zoom in
        var size = $"{members.Count} people";

        if (atEdge && !atWideEnd)
        {
            var wanted = _lens.MagnificationAt(zoom) / Math.Clamp(Math.Max(needZoom, 1.5), 1.25, 2.0);
            return new FramingStep { Action = FramingAction.Zoom, ZoomFraction = _lens.ZoomFractionFor(wanted),
                Subject = all, Reason = $"{size}; a face near the edge; zoom out" };
        }
        // At the wide end, faces at both opposite edges, or a group wider or
        // taller than the frame allows, cannot be fitted.
        if (atWideEnd && (left && right || top && bottom ||
                          all.Width > 1 - 2 * margin || all.Height > 1 - 2 * margin))
            return new FramingStep { Action = FramingAction.OutOfView, Subject = all,
                Reason = $"{size}; the group is wider than the widest view" };

        // Pan and tilt, aiming at the middle of the whole group's crop. At the
        // wide end a crop that fills the frame is not centred on that axis.
        var hp = _lens.HorizontalDegreesAt(zoom);
        var vp = _lens.VerticalDegreesAt(zoom);
        var cx = x + w / 2;
        var cy = y + h / 2;
        var offPan = Math.Abs(cx - _goal.CenterX) > _goal.CenterTolerance;
        var offTilt = Math.Abs(cy - _goal.CenterY) > _goal.CenterTolerance;
        // A crop as tall as the picture cannot be centred by tilting at the wide end, so tilt is
        // not chased.
        if (h >= 1 && atWideEnd) offTilt = false;
        if (w >= 1 && atWideEnd && !atEdge) offPan = false;
        if (offPan || offTilt)
        {
            var pulses = new List<MotorPulse>();
            if (offPan) pulses.Add(Pulse(AngleFromCenter(cx, hp) - AngleFromCenter(_goal.CenterX, hp), _panRate, _panFlipped, CameraMove.Right, CameraMove.Left, zoom));
            if (offTilt) pulses.Add(Pulse(AngleFromCenter(_goal.CenterY, vp) - AngleFromCenter(cy, vp), _tiltRate, _tiltFlipped, CameraMove.Up, CameraMove.Down, zoom));
            return new FramingStep { Action = FramingAction.Turn, Pulses = pulses,
                Subject = all, Reason = $"{size}; group off centre" };
        }

        // Zoom only after the pan and tilt, and never past the zoom that would
        // push the crop's farthest edge out of the frame.
        var wrongSize = Math.Abs(needZoom - 1) > _goal.SizeTolerance;
        if (wrongSize)
        {
            var factor = 1.0 / needZoom;
            var off = Math.Max(Math.Max(Math.Abs(x - 0.5), Math.Abs(x + w - 0.5)), Math.Max(Math.Abs(y - 0.5), Math.Abs(y + h - 0.5)));
            // As for one face but with 0.48, since the crop corners are measured directly rather
            // than with the face's half height.
            var ceiling = off <= 0.05 ? 2.0 : Math.Min(2.0, 0.48 / off);
            factor = Math.Clamp(factor, 0.5, Math.Max(1.05, ceiling));
            var want = _lens.ZoomFractionFor(_lens.MagnificationAt(zoom) * factor);
            if (Math.Abs(want - zoom) >= 0.03)
                return new FramingStep { Action = FramingAction.Zoom, ZoomFraction = want,
                    Subject = all, Reason = needZoom < 1 ? $"{size}; group small; zoom in" : $"{size}; group big; zoom out" };
        }

        return new FramingStep { Action = FramingAction.Done, Subject = all,
            Reason = $"{size}" + (wrongSize ? "; framed; zoom at its limit" : "; framed") };
    }

    /// <summary>How long a move lasts: long enough to get where it is going, short enough not to blow through it.</summary>
    public static int LongestPulseMs(CameraLens lens, double zoom, AutoFramerOptions options)
    {
        // The cap shrinks with the field of view, so a zoomed-in lens takes
        // shorter turns than the wide end does.
        var scale = lens.HorizontalDegreesAt(zoom) / Math.Max(1, lens.WideHorizontalDegrees);
        // Scaled by the share of the widest field: a lens at half the wide field gets half of
        // MaxPulseMs, never below MinPulseMs.
        return Math.Max(options.MinPulseMs, (int)Math.Round(options.MaxPulseMs * Math.Clamp(scale, 0, 1)));
    }

    private MotorPulse Pulse(double errorDegrees, double rate, bool flipped, CameraMove positive, CameraMove negative, double zoom)
    {
        // A motor known to run the wrong way is told the other way.
        var want = errorDegrees > 0 ? positive : negative;
        if (flipped) want = Opposite(want);
        // Milliseconds = degrees times Gain over the learned rate; the rate floor of 0.0001 keeps
        // a zero rate from dividing by zero.
        var ms = (int)Math.Round(Math.Abs(errorDegrees) * _options.Gain / Math.Max(rate, 0.0001));
        ms = Math.Clamp(ms, _options.MinPulseMs, LongestPulseMs(_lens, zoom, _options));
        return new MotorPulse(want, ms);
    }

    /// <summary>Where a point is from the middle of a picture, in degrees across it.</summary>
    public static double AngleFromCenter(double fraction, double fieldDegrees)
    {
        // Half the field in radians through the tangent, so the angle follows a flat picture
        // plane: 0.5 is 0 degrees and the edge is half the field.
        var half = Math.Tan(fieldDegrees * Math.PI / 360);
        return Math.Atan((fraction - 0.5) * 2 * half) * 180 / Math.PI;
    }

    // -------------------------------------------------------------------

    /// <summary>
    /// What the last turn did to the picture becomes how many degrees a
    /// millisecond of the motor moves. A turn that moved the picture the wrong
    /// way flips the direction that motor is told.
    /// </summary>
    private void Learn(FaceBox now, double zoom)
    {
        if (_lastTurn is null || Subject is null) return;
        var was = Subject;
        var hp = _lens.HorizontalDegreesAt(_lastTurnZoom);
        var vp = _lens.VerticalDegreesAt(_lastTurnZoom);
        foreach (var pulse in _lastTurn.Pulses)
        {
            var pan = pulse.Move == CameraMove.Right || pulse.Move == CameraMove.Left;
            double gain;
            if (pan)
            {
                // Moving right should bring something that was to the right of
                // the picture's middle toward it.
                var moved = AngleFromCenter(was.CenterX, hp) - AngleFromCenter(now.CenterX, hp);
                // A Left pulse should move the face the other way, so its measured gain is negated
                // to compare both against the same rate.
                gain = pulse.Move == CameraMove.Right ? moved : -moved;
                // A pulse sent already flipped is measured the same way round.
                if (_panFlipped) gain = -gain;
                _panRate = Update(_panRate, gain, pulse.Milliseconds, ref _panWrongWay, ref _panFlipped);
            }
            else
            {
                var moved = AngleFromCenter(now.CenterY, vp) - AngleFromCenter(was.CenterY, vp);
                gain = pulse.Move == CameraMove.Up ? moved : -moved;
                if (_tiltFlipped) gain = -gain;
                _tiltRate = Update(_tiltRate, gain, pulse.Milliseconds, ref _tiltWrongWay, ref _tiltFlipped);
            }
        }
        _lastTurn = null;
    }

    private static CameraMove Opposite(CameraMove move) => move switch
    {
        CameraMove.Left => CameraMove.Right,
        CameraMove.Right => CameraMove.Left,
        CameraMove.Up => CameraMove.Down,
        CameraMove.Down => CameraMove.Up,
        CameraMove.ZoomIn => CameraMove.ZoomOut,
        _ => CameraMove.ZoomIn,
    };

    private static double Update(double rate, double movedDegrees, int ms, ref int wrongWay, ref bool flipped)
    {
        if (ms <= 0) return rate;
        // Moved the wrong way: flip the direction and take the rate from the
        // size of the move.
        if (movedDegrees < -1)
        {
            wrongWay++;
            flipped = !flipped;
            // Every result is kept between 0.002 and 0.3 degrees per millisecond so one bad
            // picture cannot stop or run away the motor.
            return Math.Clamp(Math.Abs(movedDegrees) / ms, 0.002, 0.3);
        }
        wrongWay = 0;
        var sample = movedDegrees / ms;
        // Barely moved: slow the rate down a little.
        if (movedDegrees < 0.3) return Math.Clamp(rate * 0.7, 0.002, 0.3);
        // A weighted mean: 60 percent new sample, 40 percent old rate.
        return Math.Clamp(rate * 0.4 + sample * 0.6, 0.002, 0.3);
    }
}

/// <summary>
/// Has the picture stopped moving. Holds the last few faces found and says
/// when they are the same face in the same place at the same size.
/// </summary>
public sealed class StillnessMeter
{
    private readonly int _pictures;
    private readonly double _maxShift;
    private readonly double _maxSizeChange;
    private readonly Queue<FaceBox> _recent = new();

    public StillnessMeter(int pictures = 3, double maxShift = 0.12, double maxSizeChange = 0.08)
    {
        // At least two pictures are needed to measure any motion.
        _pictures = Math.Max(2, pictures);
        _maxShift = maxShift;
        _maxSizeChange = maxSizeChange;
    }

    /// <summary>The face the last picture showed, or none.</summary>
    public void Add(FaceBox? face)
    {
        // A picture with no face breaks the run, so stillness must be rebuilt from scratch.
        if (face is null) { _recent.Clear(); return; }
        _recent.Enqueue(face);
        while (_recent.Count > _pictures) _recent.Dequeue();
    }

    /// <summary>How far the face moved across the last pictures, as a share of its own height.</summary>
    public double Motion
    {
        get
        {
            var held = _recent.ToArray();
            // Too few pictures reads as endless motion, so IsStill stays false.
            if (held.Length < 2) return double.MaxValue;
            double shift = 0;
            for (var i = 1; i < held.Length; i++)
            {
                // Each picture is compared with the oldest one held, measured against their mean
                // height: a 0.02 shift of a 0.2 face is 0.1.
                var size = Math.Max(1e-6, (held[i].Height + held[0].Height) / 2);
                var dx = held[i].CenterX - held[0].CenterX;
                var dy = held[i].CenterY - held[0].CenterY;
                shift = Math.Max(shift, Math.Sqrt(dx * dx + dy * dy) / size);
            }
            return shift;
        }
    }

    /// <summary>True once the face has been there, the same size, for all the pictures held.</summary>
    public bool IsStill
    {
        get
        {
            var held = _recent.ToArray();
            if (held.Length < _pictures) return false;
            var sizes = held.Select(f => f.Height).ToArray();
            // Largest height over smallest, less one: heights 0.20 and 0.21 give 0.05.
            var change = sizes.Max() / Math.Max(1e-6, sizes.Min()) - 1;
            return Motion <= _maxShift && change <= _maxSizeChange;
        }
    }
}

/// <summary>
/// Which piece of the last picture is the one worth printing: a portrait cut
/// 0.8 wide for every 1.0 tall, with the face a set share of its height and
/// some headroom above it.
/// </summary>
public static class PhotoCrop
{
    /// <summary>Width of the cut, over its height.</summary>
    public const double PortraitAspect = 0.8;
    /// <summary>The face is this share of the cut's height.</summary>
    public const double FaceShare = 0.34;
    /// <summary>How far above the face the top of the cut sits, as a share of the cut's height.</summary>
    public const double Headroom = 0.22;

    public static PartRect ForPortrait(FaceBox face, int width, int height)
    {
        ArgumentNullException.ThrowIfNull(face);
        // The face is this tall in a cut that is PortraitAspect wide for every
        // unit it is tall.
        var faceHeight = face.Height * height;
        // With FaceShare 0.34, a face 100 pixels tall gives a cut about 294 tall and 235 wide.
        var cropHeight = faceHeight / FaceShare;
        var cropWidth = cropHeight * PortraitAspect;
        // The cut top sits Headroom of its height above the face top, anchored on the face's
        // horizontal centre.
        return Fit(face.CenterX * width, face.Y * height - Headroom * cropHeight, cropWidth, cropHeight, width, height, centerTop: true);
    }

    /// <param name="topOrCenterY">The top of the cut when centerTop is set, otherwise where its middle goes.</param>
    public static PartRect Fit(double centerX, double topOrCenterY, double cropW, double cropH, int width, int height, bool centerTop)
    {
        // Never enlarges; a cut bigger than the picture shrinks on both sides by the same factor
        // to keep its shape.
        var scale = Math.Min(1.0, Math.Min(width / cropW, height / cropH));
        var centerY0 = centerTop ? 0 : cropH / 2; // distance from top to the thing being anchored
        var top = topOrCenterY - centerY0;
        if (scale < 1)
        {
            // The cut is shrunk to fit the picture, keeping its anchor where
            // it is on the face.
            var anchor = top + cropH * (centerTop ? Headroom : 0.5);
            cropW *= scale; cropH *= scale;
            top = anchor - cropH * (centerTop ? Headroom : 0.5);
        }
        var w = Math.Max(1, (int)Math.Round(cropW));
        var h = Math.Max(1, (int)Math.Round(cropH));
        var left = (int)Math.Round(centerX - cropW / 2);
        var y = (int)Math.Round(top);
        // Pushed back inside the picture rather than cut short, so the cut keeps its size where it
        // fits.
        left = Math.Clamp(left, 0, Math.Max(0, width - w));
        y = Math.Clamp(y, 0, Math.Max(0, height - h));
        return new PartRect(left, y, Math.Min(w, width), Math.Min(h, height));
    }
}
