/*
 * Collects a new church's profile, first administrator and database settings, and saves them
 * through ChurchTenantService. The first successful Save creates the tenant and records its id;
 * later Saves update that same tenant through UpdateChurchFromWizard, so repeating the step does
 * not add another church. CreateEmptyDatabase saves first and then has ChurchDatabaseBootstrap
 * build the database for the saved tenant id.
 */
namespace PrineZo.ViewModels;

public sealed class NewChurchWizardViewModel : ViewModelBase
{
	private string _churchName = string.Empty;
	private string _shortName = string.Empty;
	private string _timeZoneId = "Eastern Standard Time";
	private string _campusesText = string.Empty;
	private string _adminUserName = string.Empty;
	private string _adminPassword = string.Empty;
	private string _confirmPassword = string.Empty;
	private string _databaseServer = string.Empty;
	private string _databaseName = string.Empty;
	private string _databaseUser = string.Empty;
	private string _databasePassword = string.Empty;
	private bool _makeActive;
	private string _statusMessage = string.Empty;
	/// <summary>
	/// Null until a save returns a tenant; after that it makes Save update instead of create.
	/// </summary>
	private int? _savedTenantId;

	public IReadOnlyList<TimeZoneInfo> TimeZones { get; } = TimeZoneInfo.GetSystemTimeZones();

	public string ChurchName { get => _churchName; set => SetProperty(ref _churchName, value); }

	public string ShortName { get => _shortName; set => SetProperty(ref _shortName, value); }

	public string TimeZoneId { get => _timeZoneId; set => SetProperty(ref _timeZoneId, value); }

	public string CampusesText { get => _campusesText; set => SetProperty(ref _campusesText, value); }

	public string AdminUserName { get => _adminUserName; set => SetProperty(ref _adminUserName, value); }

	public string AdminPassword { get => _adminPassword; set => SetProperty(ref _adminPassword, value); }

	public string ConfirmPassword { get => _confirmPassword; set => SetProperty(ref _confirmPassword, value); }

	public string DatabaseServer { get => _databaseServer; set => SetProperty(ref _databaseServer, value); }

	public string DatabaseName { get => _databaseName; set => SetProperty(ref _databaseName, value); }

	public string DatabaseUser { get => _databaseUser; set => SetProperty(ref _databaseUser, value); }

	public string DatabasePassword { get => _databasePassword; set => SetProperty(ref _databasePassword, value); }

	public bool MakeActive { get => _makeActive; set => SetProperty(ref _makeActive, value); }

	public string StatusMessage { get => _statusMessage; set => SetProperty(ref _statusMessage, value); }

	public int? SavedTenantId => _savedTenantId;

	/// <summary>
	/// Empty unless MakeActive is set, so the caller can show the warning only when there is text.
	/// </summary>
	public string MakeActiveWarning()
	{
		if (!MakeActive)
			return string.Empty;
		return Strings.NewChurchWizard_MakeActiveWarning;
	}

	/// <summary>
	/// Values are trimmed and nulls read as empty, so the prompt names exactly what the request
	/// will carry after trimming.
	/// </summary>
	public string EmptyDatabaseConfirmation()
		=> "Create MySQL database " + (DatabaseName ?? string.Empty).Trim()
			+ " on " + (DatabaseServer ?? string.Empty).Trim()
			+ " if it is not already there, create the LorleVel™ tables, and add administrator "
			+ (AdminUserName ?? string.Empty).Trim()
			+ ". Tables already in that database are left in place."
			+ " This does not change the built-in church database. Continue?";

	/// <summary>
	/// Checks run in order: matching passwords, then a database that is not the built-in church's.
	/// Either failure returns a result and sets StatusMessage without saving anything.
	/// </summary>
	public ChurchProfileSaveResult Save()
	{
		if (!PasswordsMatch())
		{
			StatusMessage = "The administrator passwords do not match.";
			return new ChurchProfileSaveResult { Succeeded = false, Message = StatusMessage };
		}

		if (ChurchTenantService.IsBuiltInDatabase(DatabaseServer, DatabaseName))
		{
			StatusMessage = "That server and database belong to the built-in church. "
				+ "Choose a different database name.";
			return new ChurchProfileSaveResult { Succeeded = false, Message = StatusMessage };
		}

		NewChurchProfileRequest request = BuildRequest();
		ChurchProfileSaveResult result = _savedTenantId.HasValue
			? ChurchTenantService.Instance.UpdateChurchFromWizard(_savedTenantId.Value, request)
			: ChurchTenantService.Instance.SaveNewChurch(request);
		StatusMessage = result.Message;
		// The id is kept only when a tenant came back, so a failed first save still creates on the
		// next try.
		if (result.Succeeded && result.Tenant is not null)
			_savedTenantId = result.Tenant.Id;
		return result;
	}

	/// <summary>
	/// Stops with the save message when the save fails or returns no tenant. When the bootstrap
	/// fails and the church is set to become active, advice for going back to the built-in church
	/// is added to the message.
	/// </summary>
	public EmptyDatabaseResult CreateEmptyDatabase()
	{
		ChurchProfileSaveResult saved = Save();
		if (!saved.Succeeded || saved.Tenant is null)
			return new EmptyDatabaseResult { Succeeded = false, Message = saved.Message };

		EmptyDatabaseResult result = ChurchDatabaseBootstrap.CreateEmptyDatabase(saved.Tenant.Id);
		if (!result.Succeeded && MakeActive)
			result.Message += " This church is marked active. Use Built-in Church if this computer should keep opening the built-in database, then restart.";
		StatusMessage = result.Message;
		return result;
	}

	/// <summary>
	/// Nulls read as empty and the comparison is ordinal, so it is case-sensitive and two blank
	/// fields match.
	/// </summary>
	private bool PasswordsMatch()
	{
		string first = AdminPassword ?? string.Empty;
		string second = ConfirmPassword ?? string.Empty;
		if (first.Length == 0 && second.Length == 0 && _savedTenantId.HasValue)
			return true;
		return string.Equals(first, second, StringComparison.Ordinal);
	}

	/// <summary>
	/// Splits on CRLF or LF and keeps empty entries. Example: "Main\r\nNorth\n" gives ["Main",
	/// "North", ""], and names are not trimmed here.
	/// </summary>
	private NewChurchProfileRequest BuildRequest()
	{
		string[] campusLines = (CampusesText ?? string.Empty)
			.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
		return new NewChurchProfileRequest
		{
			ChurchName = ChurchName,
			ShortName = ShortName,
			TimeZoneId = TimeZoneId,
			CampusNames = campusLines,
			AdminUserName = AdminUserName,
			AdminPassword = AdminPassword,
			DatabaseServer = DatabaseServer,
			DatabaseName = DatabaseName,
			DatabaseUser = DatabaseUser,
			DatabasePassword = DatabasePassword,
			MakeActive = MakeActive
		};
	}
}
