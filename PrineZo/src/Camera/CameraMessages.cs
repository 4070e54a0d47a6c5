namespace PrineZo.Camera;

/// <summary>
/// Every camera problem as the person at the church reads it, and as the log records it.
/// </summary>
public static class CameraMessages
{
	public static string FriendlyText(CameraFailure failure) => Strings.Get(ResourceKey(failure));

	/// <summary>
	/// The Strings key for a camera failure.
	/// </summary>
	public static string ResourceKey(CameraFailure failure) => $"NetworkCamera_Error_{failure}";

	/// <summary>
	/// The failures staff have to do something about, so retrying would not help. Everything else retries.
	/// </summary>
	public static bool StopsRetrying(CameraFailure failure)
		=> failure is CameraFailure.WrongPassword or CameraFailure.NotSetUp or CameraFailure.NotSupported or CameraFailure.CertificateChanged or CameraFailure.NotEncrypted;

	/// <summary>
	/// A camera failure for the log. Reolink text is redacted first: a password query parameter would
	/// otherwise be written verbatim.
	/// </summary>
	public static void Log(string action, CameraException ex)
	{
		ArgumentNullException.ThrowIfNull(ex);
		// The message and the full exception text, inner exceptions included, are both redacted before logging.
		SimpleFileLogger.LogWarning($"Network camera: {action} did not work ({ex.Failure}). {ReolinkProtocol.Redact(ex.Message)}", new Exception(ReolinkProtocol.Redact(ex.ToString())));
	}
}
