/*
 * Shared types for the camera code: enums for auto-framing outcomes and stages, connection
 * failures, moves, snapshot sizes, stations, framing actions, modes and prompts, plus interfaces
 * for a clock, a camera controller, a face detector and a frame decoder. The types chain together.
 * GetSnapshotAsync yields JPEG bytes, which IFrameDecoder.Decode accepts and turns into
 * FramePixels, which IFaceDetector.DetectAsync takes to return FaceBox results. The controller,
 * the detector and the clock are separate interfaces, so each can be supplied on its own.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo.Camera;

/// <summary>
/// Captured is the zero value, so an unset AutoFrameOutcome field reads as Captured rather than as
/// a failure.
/// </summary>
public enum AutoFrameOutcome
{
  Captured,
  NoFace,
  NotStill,
  NoDetector,
  TimedOut,
  OutOfView,
}

public enum AutoFrameStage
{
  Looking,
  Searching,
  Turning,
  Zooming,
  HoldStill,
  TakingPhoto,
}

/// <summary>
/// None is the zero value, so default(CameraFailure) means no failure.
/// </summary>
public enum CameraFailure
{
  None,
  NotSetUp,
  Offline,
  WrongPassword,
  Timeout,
  CertificateChanged,
  NotSupported,
  BadAnswer,
  Busy,
  NotEncrypted,
}

public enum CameraMove
{
  Left,
  Right,
  Up,
  Down,
  ZoomIn,
  ZoomOut,
}

public enum CameraSnapshotSize
{
  Preview,
  Full,
}

/// <summary>
/// Values start at 1, so default(CameraStation), which is 0, matches no named station.
/// </summary>
public enum CameraStation
{
  CheckIn = 1,
  Directory = 2,
  Pickups = 3,
}

public enum FramingAction
{
  Done,
  Turn,
  Zoom,
  LookAgain,
  Lost,
  GiveUp,
  OutOfView,
}

public enum FramingMode
{
  Single,
  Group,
}

public enum FramingPrompt
{
  Looking,
  FaceCamera,
  HoldStill,
  PhotoTaken,
  StepBackOrCloser,
  NoFace,
}

/// <summary>
/// Elapsed is a TimeSpan rather than a timestamp, so it measures from whatever starting point the
/// implementation chooses.
/// </summary>
public interface ICameraClock
{
  TimeSpan Elapsed { get; }
  Task DelayAsync(TimeSpan wait, CancellationToken cancellationToken);
}

public interface ICameraController : IDisposable
{
  string Kind { get; }
  bool IsEncrypted { get; }
  CameraLens Lens { get; }
  string NewCertificatePin { get; }
  Task<CameraTestResult> TestConnectionAsync(CancellationToken cancellationToken);
  Task<byte[]> GetSnapshotAsync(CameraSnapshotSize size, CancellationToken cancellationToken);
  Task StartMoveAsync(CameraMove move, int speed, CancellationToken cancellationToken);
  Task StopAsync(CancellationToken cancellationToken);
  Task GoToPositionAsync(int positionId, CancellationToken cancellationToken);
  Task SavePositionAsync(int positionId, string name, CancellationToken cancellationToken);
  Task<IReadOnlyList<int>> GetSavedPositionsAsync(CancellationToken cancellationToken);
  /// <summary>
  /// A null result is distinct from a zero fraction, and callers must handle both.
  /// </summary>
  Task<double?> GetZoomFractionAsync(CancellationToken cancellationToken);
  Task<bool> SetZoomFractionAsync(double fraction, CancellationToken cancellationToken);
}

public interface IFaceDetector : IDisposable
{
  string Name { get; }
  Task<IReadOnlyList<FaceBox>> DetectAsync(FramePixels frame, CancellationToken cancellationToken);
}

public interface IFrameDecoder
{
  FramePixels Decode(byte[] jpeg);
}
