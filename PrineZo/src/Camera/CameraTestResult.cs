namespace PrineZo.Camera;

/// <summary>What the camera reported when it was tested in Administration: enough to tell a person they
/// have the right camera, and what to remember about it.</summary>
public sealed class CameraTestResult
{
	/// <summary>The camera's own model and firmware, shown back so a typed address that answered with some other device is noticed.</summary>
	public string Model { get; init; } = "";
	/// <summary>
	/// Firmware as the camera reports it, shown beside the model.
	/// </summary>
	public string Firmware { get; init; } = "";

	/// <summary>Whether the test used HTTPS.</summary>
	public bool Encrypted { get; init; }

	/// <summary>Whether the camera can move its lens.</summary>
	public bool CanMove { get; init; }

	/// <summary>The HTTPS certificate it presented (<c>"&lt;sha256&gt;|&lt;notAfter&gt;"</c>), or nothing on a plain-HTTP connection.</summary>
	public string CertificatePin { get; init; } = "";
}
