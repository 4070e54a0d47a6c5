/*
 * Edits one church profile kept by ChurchTenantService. Load copies a tenant into bindable
 * properties and a private list of campus copies, the form edits them, and Save packs them into a
 * ChurchProfileEditRequest for UpdateChurchProfile, then reloads the list and the same profile
 * when it succeeds. Values without setters (selected id, active flag, built-in flag, folder names,
 * stored-password flag) change only in Load, which raises their change notices itself. The campus
 * methods keep a non-empty list down to one primary campus. CaptureState joins every editable
 * value into one string, so two snapshots can be compared.
 */
namespace PrineZo.ViewModels;

public sealed class ChurchProfileEditorViewModel : ViewModelBase
{
	private readonly List<ChurchCampus> _campuses = new();
	/// <summary>
	/// Profile id 1 is treated as the built-in church by Load, and the constructor falls back to it
	/// when the active id is not listed.
	/// </summary>
	private int _selectedTenantId = 1;
	private bool _selectedIsActive = true;
	private bool _isBuiltInChurch = true;
	/// <summary>
	/// Records only whether the stored tenant has a database password; the password itself is never
	/// copied into DatabasePassword.
	/// </summary>
	private bool _hasDatabasePassword;
	private string _churchName = string.Empty;
	private string _shortName = string.Empty;
	private string _timeZoneId = "Eastern Standard Time";
	private string _folderName = string.Empty;
	private string _welcomeSpeech = string.Empty;
	private string _visitorLabelWelcome = string.Empty;
	private string _staffOnlyLabel = string.Empty;
	private string _websiteUrl = string.Empty;
	private string _wordPressSiteUrl = string.Empty;
	private string _sermonNotesPageUrl = string.Empty;
	private string _liveStreamPageUrl = string.Empty;
	private string _announcementsApiUrl = string.Empty;
	private string _notificationMp3Url = string.Empty;
	private string _publicCalendarId = string.Empty;
	private string _emailDomain = string.Empty;
	private string _infoEmailAddress = string.Empty;
	private string _infoMailboxDisplayName = string.Empty;
	private string _sermonNotesEmailAddress = string.Empty;
	private string _notificationsEmailAddress = string.Empty;
	private string _smtpHost = string.Empty;
	/// <summary>
	/// The port is kept as text so the form can hold any input; Load writes "587" when the tenant's
	/// port is zero or negative, and the request passes the text on unparsed.
	/// </summary>
	private string _smtpPortText = "587";
	private string _ministryLogoFilePath = string.Empty;
	private string _imagesFolder = string.Empty;
	private string _databaseServer = string.Empty;
	private string _databaseName = string.Empty;
	private string _databaseUser = string.Empty;
	private string _databasePassword = string.Empty;
	private string _statusMessage = string.Empty;

	/// <summary>
	/// Replaced as a whole by ReloadChurchList, ordered by Id.
	/// </summary>
	public IReadOnlyList<ChurchTenant> Churches { get; private set; } = Array.Empty<ChurchTenant>();

	/// <summary>
	/// Read once when the view model is built.
	/// </summary>
	public IReadOnlyList<TimeZoneInfo> TimeZones { get; } = TimeZoneInfo.GetSystemTimeZones();

	public int SelectedTenantId => _selectedTenantId;

	public bool SelectedIsActive => _selectedIsActive;

	public bool IsBuiltInChurch => _isBuiltInChurch;

	public bool HasDatabasePassword => _hasDatabasePassword;

	public string ChurchName { get => _churchName; set => SetProperty(ref _churchName, value); }

	public string ShortName { get => _shortName; set => SetProperty(ref _shortName, value); }

	public string TimeZoneId { get => _timeZoneId; set => SetProperty(ref _timeZoneId, value); }

	public string FolderName => _folderName;

	public string WelcomeSpeech { get => _welcomeSpeech; set => SetProperty(ref _welcomeSpeech, value); }

	public string VisitorLabelWelcome { get => _visitorLabelWelcome; set => SetProperty(ref _visitorLabelWelcome, value); }

	public string StaffOnlyLabel { get => _staffOnlyLabel; set => SetProperty(ref _staffOnlyLabel, value); }

	public string WebsiteUrl { get => _websiteUrl; set => SetProperty(ref _websiteUrl, value); }

	public string WordPressSiteUrl { get => _wordPressSiteUrl; set => SetProperty(ref _wordPressSiteUrl, value); }

	public string SermonNotesPageUrl { get => _sermonNotesPageUrl; set => SetProperty(ref _sermonNotesPageUrl, value); }

	public string LiveStreamPageUrl { get => _liveStreamPageUrl; set => SetProperty(ref _liveStreamPageUrl, value); }

	public string AnnouncementsApiUrl { get => _announcementsApiUrl; set => SetProperty(ref _announcementsApiUrl, value); }

	public string NotificationMp3Url { get => _notificationMp3Url; set => SetProperty(ref _notificationMp3Url, value); }

	public string PublicCalendarId { get => _publicCalendarId; set => SetProperty(ref _publicCalendarId, value); }

	public string EmailDomain { get => _emailDomain; set => SetProperty(ref _emailDomain, value); }

	public string InfoEmailAddress { get => _infoEmailAddress; set => SetProperty(ref _infoEmailAddress, value); }

	public string InfoMailboxDisplayName { get => _infoMailboxDisplayName; set => SetProperty(ref _infoMailboxDisplayName, value); }

	public string SermonNotesEmailAddress { get => _sermonNotesEmailAddress; set => SetProperty(ref _sermonNotesEmailAddress, value); }

	public string NotificationsEmailAddress { get => _notificationsEmailAddress; set => SetProperty(ref _notificationsEmailAddress, value); }

	public string SmtpHost { get => _smtpHost; set => SetProperty(ref _smtpHost, value); }

	public string SmtpPortText { get => _smtpPortText; set => SetProperty(ref _smtpPortText, value); }

	public string MinistryLogoFilePath { get => _ministryLogoFilePath; set => SetProperty(ref _ministryLogoFilePath, value); }

	public string ImagesFolder => _imagesFolder;

	public string DatabaseServer { get => _databaseServer; set => SetProperty(ref _databaseServer, value); }

	public string DatabaseName { get => _databaseName; set => SetProperty(ref _databaseName, value); }

	public string DatabaseUser { get => _databaseUser; set => SetProperty(ref _databaseUser, value); }

	public string DatabasePassword { get => _databasePassword; set => SetProperty(ref _databasePassword, value); }

	public string StatusMessage { get => _statusMessage; set => SetProperty(ref _statusMessage, value); }

	public IReadOnlyList<ChurchCampus> Campuses => _campuses;

	public string PicturesGuidance =>
		"Put month pictures and Button-3d-green-rectangular.png in the Images folder above." +
		" The header uses Ministry Logo under App Settings when that file is set." +
		" Otherwise it uses the logo path on this profile." +
		" About This Ministry still shows the built-in picture." +
		" Announcement slides open DefaultAnnouncementsTemplate.pptx from Announcements PowerPoints" +
		" under App Settings, File Paths." +
		" This screen does not edit that PowerPoint.";

	/// <summary>
	/// Opens the active profile, or profile 1 when the active id is not in the list; if profile 1
	/// is missing too, Load only sets StatusMessage and the field defaults stay.
	/// </summary>
	public ChurchProfileEditorViewModel()
	{
		ReloadChurchList();
		int activeId = ChurchTenantService.Instance.ActiveTenantId;
		if (Churches.All(tenant => tenant.Id != activeId))
			activeId = 1;
		Load(activeId);
	}

	/// <summary>
	/// Example: tenant 3 named "Grace" that is the active tenant gives "Grace (profile 3, active)";
	/// a null tenant gives an empty string.
	/// </summary>
	public string CaptionFor(ChurchTenant tenant)
	{
		if (tenant is null)
			return string.Empty;
		string activeNote = tenant.Id == ChurchTenantService.Instance.ActiveTenantId ? ", active" : string.Empty;
		return tenant.ChurchName + " (profile " + tenant.Id + activeNote + ")";
	}

	/// <summary>
	/// Returns false and leaves every current value untouched when the id is not found. Otherwise
	/// it overwrites all fields, turning null strings into empty ones, so the form never shows a
	/// previous profile's leftovers.
	/// </summary>
	public bool Load(int tenantId)
	{
		ChurchTenant? tenant = ChurchTenantService.Instance.FindTenant(tenantId);
		if (tenant is null)
		{
			StatusMessage = "That church profile is no longer on this computer.";
			return false;
		}

		_selectedTenantId = tenant.Id;
		_selectedIsActive = tenant.Id == ChurchTenantService.Instance.ActiveTenantId;
		_isBuiltInChurch = tenant.Id == 1;
		ChurchName = tenant.ChurchName ?? string.Empty;
		ShortName = tenant.ShortName ?? string.Empty;
		TimeZoneId = tenant.TimeZoneId ?? string.Empty;
		_folderName = tenant.FolderName ?? string.Empty;
		WelcomeSpeech = tenant.WelcomeSpeech ?? string.Empty;
		VisitorLabelWelcome = tenant.VisitorLabelWelcome ?? string.Empty;
		StaffOnlyLabel = tenant.StaffOnlyLabel ?? string.Empty;
		WebsiteUrl = tenant.WebsiteUrl ?? string.Empty;
		WordPressSiteUrl = tenant.WordPressSiteUrl ?? string.Empty;
		SermonNotesPageUrl = tenant.SermonNotesPageUrl ?? string.Empty;
		LiveStreamPageUrl = tenant.LiveStreamPageUrl ?? string.Empty;
		// Goes through MigrateAnnouncementsApiUrl rather than a null check, so the form shows that
		// method's result instead of the stored value.
		AnnouncementsApiUrl = ChurchTenantService.MigrateAnnouncementsApiUrl(tenant.AnnouncementsApiUrl);
		NotificationMp3Url = tenant.NotificationMp3Url ?? string.Empty;
		PublicCalendarId = tenant.PublicCalendarId ?? string.Empty;
		EmailDomain = tenant.EmailDomain ?? string.Empty;
		InfoEmailAddress = tenant.InfoEmailAddress ?? string.Empty;
		InfoMailboxDisplayName = tenant.InfoMailboxDisplayName ?? string.Empty;
		SermonNotesEmailAddress = tenant.SermonNotesEmailAddress ?? string.Empty;
		NotificationsEmailAddress = tenant.NotificationsEmailAddress ?? string.Empty;
		SmtpHost = tenant.SmtpHost ?? string.Empty;
		// Example: a stored port of 0 shows as "587"; 465 shows as "465".
		SmtpPortText = tenant.SmtpPort > 0 ? tenant.SmtpPort.ToString() : "587";
		MinistryLogoFilePath = tenant.MinistryLogoFilePath ?? string.Empty;
		_imagesFolder = ChurchTenantService.ImagesFolderFor(tenant);
		DatabaseServer = tenant.DatabaseServer ?? string.Empty;
		DatabaseName = tenant.DatabaseName ?? string.Empty;
		// The built-in church never shows its database user, and the stored-password flag below
		// stays false for it.
		DatabaseUser = _isBuiltInChurch ? string.Empty : tenant.DatabaseUser ?? string.Empty;
		// Always blank after a load, so a stored password is never displayed; HasDatabasePassword
		// tells the form one exists.
		DatabasePassword = string.Empty;
		_hasDatabasePassword = !_isBuiltInChurch && !string.IsNullOrEmpty(tenant.DatabasePassword);
		// Campuses are copied, so edits stay local until Save sends them.
		_campuses.Clear();
		if (tenant.Campuses is not null)
		{
			foreach (ChurchCampus campus in tenant.Campuses)
				_campuses.Add(CopyCampus(campus));
		}

		// These members bypass SetProperty, so their notices are raised here, after every field is
		// set.
		OnPropertyChanged(nameof(SelectedTenantId));
		OnPropertyChanged(nameof(SelectedIsActive));
		OnPropertyChanged(nameof(IsBuiltInChurch));
		OnPropertyChanged(nameof(HasDatabasePassword));
		OnPropertyChanged(nameof(FolderName));
		OnPropertyChanged(nameof(ImagesFolder));
		OnPropertyChanged(nameof(Campuses));
		return true;
	}

	/// <summary>
	/// Example: "North", not primary, blank time zone, StateProvince "OH", PostalCode "", Country
	/// "USA" gives "North (other, church time zone) — OH USA". Blank region parts are dropped, and
	/// the dash appears only when at least one part remains.
	/// </summary>
	public static string CampusCaption(ChurchCampus? campus)
	{
		if (campus is null)
			return string.Empty;
		string zone = string.IsNullOrWhiteSpace(campus.TimeZoneId) ? "church time zone" : campus.TimeZoneId!;
		string primary = campus.IsPrimary ? "primary" : "other";
		string label = (campus.Name ?? string.Empty) + " (" + primary + ", " + zone + ")";
		string region = string.Join(" ", new[] { campus.StateProvince, campus.PostalCode, campus.Country }
			.Where(part => !string.IsNullOrWhiteSpace(part)));
		if (region.Length > 0)
			label += " — " + region;
		return label;
	}

	/// <summary>
	/// Stores a copy, never the caller's object. A primary newcomer clears every other flag first
	/// so it is the one kept; EnsurePrimary then promotes index 0 if no campus is primary. A null
	/// campus is added as a new ChurchCampus.
	/// </summary>
	public void AddCampus(ChurchCampus campus)
	{
		ChurchCampus copy = CopyCampus(campus);
		if (copy.IsPrimary)
			ClearPrimary();
		_campuses.Add(copy);
		EnsurePrimary();
		OnPropertyChanged(nameof(Campuses));
	}

	/// <summary>
	/// Returns false without changes for an index outside the list or a null campus. Example: [A
	/// primary, B], then index 0 replaced by a non-primary A2, leaves no primary, so EnsurePrimary
	/// marks A2 at index 0 primary.
	/// </summary>
	public bool TryUpdateCampus(int index, ChurchCampus campus)
	{
		if (index < 0 || index >= _campuses.Count || campus is null)
			return false;
		ChurchCampus copy = CopyCampus(campus);
		if (copy.IsPrimary)
			ClearPrimary();
		_campuses[index] = copy;
		EnsurePrimary();
		OnPropertyChanged(nameof(Campuses));
		return true;
	}

	/// <summary>
	/// Returns an empty string on success, otherwise the message to show. The last campus can never
	/// be removed; removing the primary makes index 0 primary.
	/// </summary>
	public string RemoveCampus(int index)
	{
		if (index < 0 || index >= _campuses.Count)
			return "Select a campus first.";
		if (_campuses.Count <= 1)
			return "A church needs at least one campus.";
		_campuses.RemoveAt(index);
		EnsurePrimary();
		OnPropertyChanged(nameof(Campuses));
		return string.Empty;
	}

	/// <summary>
	/// The order of values is fixed, so snapshots are comparable only with other snapshots from
	/// this method. Campus fields are joined by "|", with IsPrimary written as "True" or "False".
	/// DatabasePassword is included, and of the setter-less values only the tenant id is.
	/// </summary>
	public string CaptureState()
	{
		var parts = new List<string>
		{
			SelectedTenantId.ToString(),
			ChurchName,
			ShortName,
			TimeZoneId,
			WelcomeSpeech,
			VisitorLabelWelcome,
			StaffOnlyLabel,
			WebsiteUrl,
			WordPressSiteUrl,
			SermonNotesPageUrl,
			LiveStreamPageUrl,
			AnnouncementsApiUrl,
			NotificationMp3Url,
			PublicCalendarId,
			EmailDomain,
			InfoEmailAddress,
			InfoMailboxDisplayName,
			SermonNotesEmailAddress,
			NotificationsEmailAddress,
			SmtpHost,
			SmtpPortText,
			MinistryLogoFilePath,
			DatabaseServer,
			DatabaseName,
			DatabaseUser,
			DatabasePassword
		};
		foreach (ChurchCampus campus in _campuses)
		{
			parts.Add(string.Join("|",
				campus.Name,
				campus.TimeZoneId,
				campus.IsPrimary,
				campus.StateProvince,
				campus.PostalCode,
				campus.Country));
		}

		// U+001F, the ASCII unit separator, divides the top-level values.
		return string.Join("\u001f", parts);
	}

	/// <summary>
	/// StatusMessage always takes the service's message. On success the list is reloaded and the
	/// profile loaded again, which blanks DatabasePassword and refreshes the active flag, folders
	/// and campus copies from what was stored; Load's return value is ignored here.
	/// </summary>
	public ChurchProfileSaveResult Save()
	{
		ChurchProfileSaveResult result = ChurchTenantService.Instance.UpdateChurchProfile(BuildRequest());
		StatusMessage = result.Message;
		if (result.Succeeded)
		{
			ReloadChurchList();
			Load(SelectedTenantId);
		}

		return result;
	}

	private void ReloadChurchList() => Churches = ChurchTenantService.Instance.ListTenants().OrderBy(tenant => tenant.Id).ToList();

	/// <summary>
	/// Campuses are copied again, so later edits to _campuses cannot reach the request object.
	/// Other values go as they are, including a blank DatabasePassword and the port as text.
	/// </summary>
	private ChurchProfileEditRequest BuildRequest()
	{
		var campuses = new List<ChurchCampus>();
		foreach (ChurchCampus campus in _campuses)
			campuses.Add(CopyCampus(campus));

		return new ChurchProfileEditRequest
		{
			TenantId = SelectedTenantId,
			ChurchName = ChurchName,
			ShortName = ShortName,
			TimeZoneId = TimeZoneId,
			WelcomeSpeech = WelcomeSpeech,
			VisitorLabelWelcome = VisitorLabelWelcome,
			StaffOnlyLabel = StaffOnlyLabel,
			WebsiteUrl = WebsiteUrl,
			WordPressSiteUrl = WordPressSiteUrl,
			SermonNotesPageUrl = SermonNotesPageUrl,
			LiveStreamPageUrl = LiveStreamPageUrl,
			AnnouncementsApiUrl = AnnouncementsApiUrl,
			NotificationMp3Url = NotificationMp3Url,
			PublicCalendarId = PublicCalendarId,
			EmailDomain = EmailDomain,
			InfoEmailAddress = InfoEmailAddress,
			InfoMailboxDisplayName = InfoMailboxDisplayName,
			SermonNotesEmailAddress = SermonNotesEmailAddress,
			NotificationsEmailAddress = NotificationsEmailAddress,
			SmtpHost = SmtpHost,
			SmtpPortText = SmtpPortText,
			MinistryLogoFilePath = MinistryLogoFilePath,
			Campuses = campuses,
			DatabaseServer = DatabaseServer,
			DatabaseName = DatabaseName,
			DatabaseUser = DatabaseUser,
			DatabasePassword = DatabasePassword
		};
	}

	/// <summary>
	/// A null campus becomes a new ChurchCampus. Null strings become empty, so captions and
	/// snapshots never meet null text.
	/// </summary>
	private static ChurchCampus CopyCampus(ChurchCampus? campus)
	{
		if (campus is null)
			return new ChurchCampus();
		return new ChurchCampus
		{
			Name = campus.Name ?? string.Empty,
			TimeZoneId = campus.TimeZoneId ?? string.Empty,
			IsPrimary = campus.IsPrimary,
			StateProvince = campus.StateProvince ?? string.Empty,
			PostalCode = campus.PostalCode ?? string.Empty,
			Country = campus.Country ?? string.Empty
		};
	}

	/// <summary>
	/// Called before a primary campus is stored, so that campus ends up as the only primary.
	/// </summary>
	private void ClearPrimary()
	{
		foreach (ChurchCampus campus in _campuses)
			campus.IsPrimary = false;
	}

	/// <summary>
	/// Keeps the first primary flag found and clears any later ones; when none is set, index 0
	/// becomes primary; an empty list is left alone. Examples: [F, T, T] becomes [F, T, F], and [F,
	/// F] becomes [T, F].
	/// </summary>
	private void EnsurePrimary()
	{
		if (_campuses.Count == 0)
			return;
		int primaryIndex = -1;
		for (int index = 0; index < _campuses.Count; index++)
		{
			if (!_campuses[index].IsPrimary)
				continue;
			if (primaryIndex >= 0)
				_campuses[index].IsPrimary = false;
			else
				primaryIndex = index;
		}

		if (primaryIndex < 0)
			_campuses[0].IsPrimary = true;
	}
}
