namespace PrineZo.Camera;

/// <summary>The saved settings the app connects to the network camera with.</summary>
public sealed class CameraConnection
{
	/// <summary>Whether an address has been saved.</summary>
	public bool IsSetUp => string.IsNullOrWhiteSpace(Address) is false;

	/// <summary>
	/// Defaults to Reolink, the same value CameraKinds.Normalize gives for a blank stored kind.
	/// </summary>
	public string Kind { get; init; } = CameraKinds.Reolink;
	public string Address { get; init; } = "";
	public string UserName { get; init; } = "";
	/// <summary>
	/// Empty means no password was saved or it could not be read; Load does not tell the two apart.
	/// </summary>
	public string Password { get; init; } = "";

	/// <summary>The HTTPS certificate remembered for the camera, or nothing.</summary>
	public string CertificatePin { get; init; } = "";
}
