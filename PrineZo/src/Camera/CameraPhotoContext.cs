namespace PrineZo.Camera;

/// <summary>Where a photo is taken and how many people are expected in it.</summary>
public sealed class CameraPhotoContext
{
	private CameraPhotoContext(CameraStation station, int expectedPeople)
	{
		Station = station;
		// Zero or a negative household size is raised to one, so ExpectedPeople is never below
		// one.
		ExpectedPeople = Math.Max(1, expectedPeople);
	}

	public CameraStation Station { get; }

	/// <summary>At least one.</summary>
	public int ExpectedPeople { get; }

	/// <summary>
	/// The station's enum value, so reordering or renumbering CameraStation changes this id.
	/// </summary>
	public int PositionId => (int)Station;

	public static CameraPhotoContext Child() => new(CameraStation.CheckIn, 1);

	public static CameraPhotoContext Pickup() => new(CameraStation.Pickups, 1);

	public static CameraPhotoContext Household(int householdMembers) => new(CameraStation.Directory, householdMembers);

	public static CameraPhotoContext Person() => new(CameraStation.Directory, 1);
}
