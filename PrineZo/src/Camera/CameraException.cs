namespace PrineZo.Camera;

/// <summary>A camera problem, with the kind of failure the rest of the app reacts to.</summary>
public sealed class CameraException : Exception
{
	/// <summary>
	/// The detail becomes Message, which CameraMessages.Log redacts before writing.
	/// </summary>
	public CameraException(CameraFailure failure, string detail, Exception? inner = null) : base(detail, inner)
	{
		Failure = failure;
	}

	public CameraFailure Failure { get; }
}
