/*
 * Swaps the active ministry's settings for a fixed fictional church while a screenshot pass runs,
 * then puts the real values back. ApplyForPass first saves the current ministry fields as JSON
 * beside the tenant store. It then writes the fictional values both to the saved application
 * settings and to the in-memory settings object, and refreshes the open screens. RestoreAfterPass
 * reads that JSON back into both places and deletes the file. The static _applied flag, guarded by
 * Gate, and the snapshot file together mark a pass in progress, so a restore still runs after the
 * flag is lost, for example on a new process, as long as the file remains.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text.Json;
using System.Windows.Forms;

namespace PrineZo;

public static class DemoCaptureMinistry
{
    /// <summary>
    /// Fictional values written into the ministry fields during a pass; ShortName also feeds
    /// AboutText, the generated bitmaps and the folder rewriting in FolderForGrace.
    /// </summary>
    public const string Street = "18 Example Lane";
    public const string City = "Sampletown";
    public const string State = "GA";
    public const string PostalCode = "00000";
    public const string Country = "Example";
    public const string Phone = "(555) 010-1000";
    public const string Email = "office@example.org";
    public const string Website = "https://grace.example.org/";
    public const string BeliefsUrl = "https://grace.example.org/beliefs";
    public const string Pastor = "Helen Marlowe";
    public const string ServiceTimes = "Sunday worship, 10:00 a.m.";
    public const string Beliefs = "This statement is sample text for Grace Community Church.";
    public const string Mission = "A fictional church for these pictures.";
    public const string SermonTitle = "A Fictional Message";
    public const string ShortName = "Grace";
    public const string ExampleCalendarId = "calendar@example.org";
    public const string ExamplePhonePageUrl = "http://192.168.1.25:5000/p/EXAMPLE";

    /// <summary>
    /// Each folder below spells out DocumentsRoot followed by a subfolder and a trailing backslash.
    /// </summary>
    public const string DocumentsRoot = @"C:\Users\Public\Documents\LorleVel\GraceCommunityChurch\";
    public const string SermonNotesPath = @"C:\Users\Public\Documents\LorleVel\GraceCommunityChurch\SermonNotes\";
    public const string SermonPowerPointsPath = @"C:\Users\Public\Documents\LorleVel\GraceCommunityChurch\PowerPoints\Sermons\";
    public const string AnnouncementsPowerPointsPath = @"C:\Users\Public\Documents\LorleVel\GraceCommunityChurch\PowerPoints\Announcements\";
    public const string PrayerPowerPointsPath = @"C:\Users\Public\Documents\LorleVel\GraceCommunityChurch\PowerPoints\PrayerRequests\";
    public const string CalendarDocumentsPath = @"C:\Users\Public\Documents\LorleVel\GraceCommunityChurch\Calendars\";
    public const string CalendarImagesPath = @"C:\Users\Public\Documents\LorleVel\GraceCommunityChurch\Images\";

    /// <summary>
    /// True from the moment ApplyForPass has saved its snapshot until RestoreAfterPass begins; only
    /// read or written inside a lock on Gate.
    /// </summary>
    private static bool _applied;

    /// <summary>
    /// Rebuilt from the constants on every read, with CRLF line breaks and blank lines between the
    /// address, pastor and contact blocks.
    /// </summary>
    public static string AboutText =>
        $"{ShortName} Community Church\r\n"
        + $"{Street}\r\n"
        + $"{City}, {State} {PostalCode}\r\n\r\n"
        + $"Senior Pastor: {Pastor}\r\n\r\n"
        + $"Email: {Email}\r\n"
        + $"Website: {Website}\r\n\r\n"
        + $"Phone:  {Phone}";

    public static bool IsApplied
    {
        get
        {
            // The read is locked so callers on any thread see the value last set by ApplyForPass
            // or RestoreAfterPass.
            lock (Gate)
            {
                return _applied;
            }
        }
    }

    /// <summary>
    /// The restore file sits in the same folder as the tenant store file; when GetDirectoryName
    /// returns null for that path, the store directory is used instead.
    /// </summary>
    private static string SnapshotPath =>
        Path.Combine(Path.GetDirectoryName(ChurchTenantService.StorePath) ?? ChurchTenantService.StoreDirectory,
            "capture-ministry-restore.json");

    /// <summary>
    /// A second call while a pass is applied returns at once, and nothing happens unless the
    /// current tenant is the demo tenant.
    /// </summary>
    public static void ApplyForPass()
    {
        lock (Gate)
        {
            if (_applied)
            {
                return;
            }
        }

        // The tenant check runs outside the lock, after the flag test.
        if (!DemoChurchSeed.IsDemoTenant(ChurchTenantService.Instance.Current))
        {
            return;
        }

        try
        {
            // An existing snapshot is never overwritten, so one left over from an unfinished pass
            // keeps the values it saved instead of being replaced by whatever is live now.
            if (!File.Exists(SnapshotPath))
            {
                var dir = Path.GetDirectoryName(SnapshotPath);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                File.WriteAllText(SnapshotPath, SnapshotJson(ReadLive()));
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not save the ministry text to restore after screenshot capture.", ex);
            // Without a saved snapshot there would be nothing to restore from, so the pass stops
            // here and _applied stays false.
            return;
        }

        lock (Gate)
        {
            // The flag is set before the writes below so that RefreshOpenForms, through IsApplied,
            // picks the capture variant of each screen; if a later write fails the flag stays
            // true, and RestoreAfterPass still undoes the partial change from the snapshot.
            _applied = true;
        }

        try
        {
            ChurchTenantService.Instance.StoreGraceIdentity(ChurchTenantService.Instance.Current.Id);
            // Saved settings are written and saved first, then the in-memory settings object is
            // overwritten, and LoadSettings then shows those values on the settings screen.
            WriteGraceDisk();
            Properties.Settings.Default.Save();
            WriteGrace(FormApplicationSettings.Instance.UserSettings);
            // A failure in LoadSettings is logged on its own so the roster, prayer and screen
            // refresh steps still run.
            try
            {
                FormApplicationSettings.Instance.LoadSettings();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not show Grace ministry text on App Settings.", ex);
            }

            DemoChurchSeed.KeepDemoRosterOnly();
            DemoChurchSeed.KeepSamplePrayerOnly();
            RefreshOpenForms();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not apply the fictional ministry for the screenshot pass.", ex);
        }
    }

    /// <summary>
    /// Safe to call when no pass ran: it returns only when the flag is false and no snapshot file
    /// exists, so a leftover file alone is enough to trigger a restore.
    /// </summary>
    public static void RestoreAfterPass()
    {
        lock (Gate)
        {
            if (!_applied && !File.Exists(SnapshotPath))
            {
                return;
            }

            // Cleared before restoring, so the refresh at the end shows the real ministry header
            // rather than the fictional one.
            _applied = false;
        }

        MinistryPicture? picture;
        var restoreFailed = false;
        try
        {
            // ReadSnapshot returns null when the file is missing; a read or parse error also
            // leaves picture null, and only an error in the write step below sets restoreFailed.
            picture = ReadSnapshot();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read the ministry text to restore after screenshot capture.", ex);
            picture = null;
        }

        try
        {
            if (picture != null)
            {
                // The saved settings are written and saved before the in-memory object is updated,
                // matching the order used when applying.
                WriteDisk(picture);
                Properties.Settings.Default.Save();
                CopyTo(FormApplicationSettings.Instance.UserSettings, picture);
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not restore ministry text after screenshot capture.", ex);
            restoreFailed = true;
        }

        // The snapshot is kept when restoring failed, so a later RestoreAfterPass can try again.
        if (!restoreFailed)
        {
            DeleteSnapshot();
        }

        // Without a main window there are no screens to reload, so restoring the stored values is
        // all that happens.
        if (!PrineZoMain.IsInstanceCreated)
        {
            return;
        }

        try
        {
            FormApplicationSettings.Instance.LoadSettings();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not reload ministry text after screenshot capture.", ex);
        }

        // The reload and refresh run after the snapshot has been handled, so a failure here does
        // not undo the restored values already saved.
        RefreshOpenForms();
    }

    /// <summary>
    /// Overwrites the ministry fields of the given settings object with the fictional church and
    /// saves nothing; null is ignored. The logo path is cleared, and the two slide background paths
    /// keep their file names while FolderForGrace rewrites their folders.
    /// </summary>
    public static void WriteGrace(FormApplicationSettings.SettingsData? settings)
    {
        if (settings == null)
        {
            return;
        }

        settings.MinistryName = "Grace Community Church";
        settings.MinistryAddress = Street;
        settings.MinistryCity = City;
        settings.MinistryStateProvince = State;
        settings.MinistryCountry = Country;
        settings.MinistryZipCode = PostalCode;
        settings.MinistryPhone = Phone;
        settings.MinistryEmail = Email;
        settings.FormNoticeEmail = Email;
        settings.MinistryWebsite = Website;
        settings.MinistryServiceTimes = ServiceTimes;
        settings.MinistryStatementOfFaith = Beliefs;
        settings.MinistryWhatWeBelieveUrl = BeliefsUrl;
        settings.MinistryMissionStatement = Mission;
        settings.MinistryLogoFilePath = string.Empty;
        settings.PathToAnnouncementsPowerPoints = AnnouncementsPowerPointsPath;
        settings.PathToSermonPowerPoints = SermonPowerPointsPath;
        settings.PathToSermonNotes = SermonNotesPath;
        settings.PathToCalendarWordDocuments = CalendarDocumentsPath;
        settings.PathToMonthlyCalendarBackgrounds = CalendarImagesPath;
        settings.PathToPrayerRequestsPowerPoints = PrayerPowerPointsPath;
        settings.PathToSermonPowerPointSlideBackground = FolderForGrace(settings.PathToSermonPowerPointSlideBackground);
        settings.PathToPrayerRequestPowerPointSlideBackground = FolderForGrace(settings.PathToPrayerRequestPowerPointSlideBackground);
        settings.PublicCalendarId = ExampleCalendarId;
        settings.FacilitiesCalendarId = ExampleCalendarId;
    }

    /// <summary>
    /// Null or empty input comes back as an empty string.
    /// </summary>
    public static string FolderForGrace(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return path ?? string.Empty;
        }

        // Each replacement changes only the first case-insensitive match. For example,
        // "C:\PrineZo\Melronor\bg.png" becomes "C:\LorleVel\Grace\bg.png".
        var result = path;
        result = ReplaceSegment(result, @"\Belmont\", @"\Grace\");
        result = ReplaceSegment(result, @"/Melronor/", @"/Grace/");
        result = ReplaceSegment(result, @"\PrineZo\", @"\LorleVel\");
        result = ReplaceSegment(result, @"/PrineZo/", @"/LorleVel/");

        // A path that ends in the folder name, with no trailing separator, is missed by the
        // segment replacements above. The last seven characters, the folder name, are swapped for
        // ShortName, so "D:\Slides\Melronor" becomes "D:\Slides\Grace".
        if (result.EndsWith(@"\Belmont", StringComparison.OrdinalIgnoreCase))
        {
            result = result[..^"Melronor".Length] + ShortName;
        }
        else if (result.EndsWith("/Melronor", StringComparison.OrdinalIgnoreCase))
        {
            result = result[..^"Melronor".Length] + ShortName;
        }

        return result;
    }

    /// <summary>
    /// Replaces only the first case-insensitive occurrence; for example
    /// ReplaceSegment(@"D:\prinezo\a", @"\PrineZo\", @"\LorleVel\") finds index 2 and returns
    /// @"D:\LorleVel\a". A path with no match is returned unchanged, and the inserted text keeps
    /// the case of to.
    /// </summary>
    private static string ReplaceSegment(string path, string from, string to)
    {
        var index = path.IndexOf(from, StringComparison.OrdinalIgnoreCase);
        if (index < 0)
        {
            return path;
        }

        return string.Concat(path.AsSpan(0, index), to.AsSpan(), path.AsSpan(index + from.Length));
    }

    /// <summary>
    /// Produces compact JSON of the ministry fields, with null fields written as empty strings by
    /// From; ReadSnapshotJson reverses it.
    /// </summary>
    public static string SnapshotJson(FormApplicationSettings.SettingsData settings)
    {
        return JsonSerializer.Serialize(From(settings), JsonOptions);
    }

    /// <summary>
    /// A JSON body of null deserializes to null and leaves settings unchanged; malformed JSON
    /// throws from the serializer and is not caught here.
    /// </summary>
    public static void ReadSnapshotJson(string json, FormApplicationSettings.SettingsData settings)
    {
        var picture = JsonSerializer.Deserialize<MinistryPicture>(json, JsonOptions);
        if (picture == null)
        {
            return;
        }

        CopyTo(settings, picture);
    }

    /// <summary>
    /// Draws an 84-pixel dark blue square with ShortName centred in white inside the middle band
    /// from y 28 to y 56; the caller owns the returned bitmap and must dispose it.
    /// </summary>
    public static Bitmap CreateHeaderMark()
    {
        var bitmap = new Bitmap(84, 84);
        using (var graphics = Graphics.FromImage(bitmap))
        {
            graphics.Clear(Color.FromArgb(15, 37, 71));
            using var font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point);
            using var brush = new SolidBrush(Color.White);
            using var format = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center
            };
            graphics.DrawString(ShortName, font, brush, new RectangleF(0, 28, 84, 28), format);
        }

        return bitmap;
    }

    /// <summary>
    /// Draws a 280 by 219 dark blue panel with ShortName centred in a 48-pixel band starting at y
    /// 70 and the subtitle in the 32-pixel band directly beneath it at y 118; the caller owns the
    /// returned bitmap.
    /// </summary>
    public static Bitmap CreateAboutMark()
    {
        var bitmap = new Bitmap(280, 219);
        using var graphics = Graphics.FromImage(bitmap);
        graphics.Clear(Color.FromArgb(15, 37, 71));
        using var font = new Font("Segoe UI Semibold", 28F, FontStyle.Bold, GraphicsUnit.Point);
        using var sub = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point);
        using var brush = new SolidBrush(Color.White);
        using var format = new StringFormat
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center
        };
        graphics.DrawString(ShortName, font, brush, new RectangleF(0, 70, 280, 48), format);
        graphics.DrawString("Community Church", sub, brush, new RectangleF(0, 118, 280, 32), format);
        return bitmap;
    }

    /// <summary>
    /// Prefers the in-memory settings object when it holds a non-blank ministry name and returns
    /// that object itself, which SnapshotJson serializes at once; otherwise the saved application
    /// settings are copied into a new object.
    /// </summary>
    private static FormApplicationSettings.SettingsData ReadLive()
    {
        var live = FormApplicationSettings.Instance.UserSettings;
        if (live != null && !string.IsNullOrWhiteSpace(live.MinistryName))
        {
            return live;
        }

        var data = new FormApplicationSettings.SettingsData();
        CopyFromDisk(data);
        return data;
    }

    /// <summary>
    /// Disk-side twin of WriteGrace, setting the same fields to the same values on the application
    /// settings; nothing is saved until the caller calls Save.
    /// </summary>
    private static void WriteGraceDisk()
    {
        Properties.Settings.Default.MinistryName = "Grace Community Church";
        Properties.Settings.Default.MinistryAddress = Street;
        Properties.Settings.Default.MinistryCity = City;
        Properties.Settings.Default.MinistryStateProvince = State;
        Properties.Settings.Default.MinistryCountry = Country;
        Properties.Settings.Default.MinistryZipCode = PostalCode;
        Properties.Settings.Default.MinistryPhone = Phone;
        Properties.Settings.Default.MinistryEmail = Email;
        Properties.Settings.Default.FormNoticeEmail = Email;
        Properties.Settings.Default.MinistryWebsite = Website;
        Properties.Settings.Default.MinistryServiceTimes = ServiceTimes;
        Properties.Settings.Default.MinistryStatementOfFaith = Beliefs;
        Properties.Settings.Default.MinistryWhatWeBelieveUrl = BeliefsUrl;
        Properties.Settings.Default.MinistryMissionStatement = Mission;
        Properties.Settings.Default.MinistryLogoFilePath = string.Empty;
        Properties.Settings.Default.PathToAnnouncementsPowerPoints = AnnouncementsPowerPointsPath;
        Properties.Settings.Default.PathToSermonPowerPoints = SermonPowerPointsPath;
        Properties.Settings.Default.PathToSermonNotes = SermonNotesPath;
        Properties.Settings.Default.PathToCalendarWordDocuments = CalendarDocumentsPath;
        Properties.Settings.Default.PathToMonthlyCalendarBackgrounds = CalendarImagesPath;
        Properties.Settings.Default.PathToPrayerRequestsPowerPoints = PrayerPowerPointsPath;
        Properties.Settings.Default.PathToSermonPowerPointSlideBackground = FolderForGrace(Properties.Settings.Default.PathToSermonPowerPointSlideBackground);
        Properties.Settings.Default.PathToPrayerRequestPowerPointSlideBackground = FolderForGrace(Properties.Settings.Default.PathToPrayerRequestPowerPointSlideBackground);
        Properties.Settings.Default.PublicCalendarId = ExampleCalendarId;
        Properties.Settings.Default.FacilitiesCalendarId = ExampleCalendarId;
    }

    /// <summary>
    /// The first eighteen fields are always overwritten; the seven nullable ones are written only
    /// when present, so a snapshot missing those keys leaves the current values in place.
    /// </summary>
    private static void WriteDisk(MinistryPicture picture)
    {
        Properties.Settings.Default.MinistryName = picture.MinistryName;
        Properties.Settings.Default.MinistryAddress = picture.MinistryAddress;
        Properties.Settings.Default.MinistryCity = picture.MinistryCity;
        Properties.Settings.Default.MinistryStateProvince = picture.MinistryStateProvince;
        Properties.Settings.Default.MinistryCountry = picture.MinistryCountry;
        Properties.Settings.Default.MinistryZipCode = picture.MinistryZipCode;
        Properties.Settings.Default.MinistryPhone = picture.MinistryPhone;
        Properties.Settings.Default.MinistryEmail = picture.MinistryEmail;
        Properties.Settings.Default.FormNoticeEmail = picture.FormNoticeEmail;
        Properties.Settings.Default.MinistryWebsite = picture.MinistryWebsite;
        Properties.Settings.Default.MinistryServiceTimes = picture.MinistryServiceTimes;
        Properties.Settings.Default.MinistryStatementOfFaith = picture.MinistryStatementOfFaith;
        Properties.Settings.Default.MinistryWhatWeBelieveUrl = picture.MinistryWhatWeBelieveUrl;
        Properties.Settings.Default.MinistryMissionStatement = picture.MinistryMissionStatement;
        Properties.Settings.Default.MinistryLogoFilePath = picture.MinistryLogoFilePath;
        Properties.Settings.Default.PathToAnnouncementsPowerPoints = picture.PathToAnnouncementsPowerPoints;
        Properties.Settings.Default.PathToSermonPowerPoints = picture.PathToSermonPowerPoints;
        Properties.Settings.Default.PathToSermonNotes = picture.PathToSermonNotes;
        if (picture.PathToCalendarWordDocuments != null)
        {
            Properties.Settings.Default.PathToCalendarWordDocuments = picture.PathToCalendarWordDocuments;
        }

        if (picture.PathToMonthlyCalendarBackgrounds != null)
        {
            Properties.Settings.Default.PathToMonthlyCalendarBackgrounds = picture.PathToMonthlyCalendarBackgrounds;
        }

        if (picture.PathToPrayerRequestsPowerPoints != null)
        {
            Properties.Settings.Default.PathToPrayerRequestsPowerPoints = picture.PathToPrayerRequestsPowerPoints;
        }

        if (picture.PathToSermonPowerPointSlideBackground != null)
        {
            Properties.Settings.Default.PathToSermonPowerPointSlideBackground = picture.PathToSermonPowerPointSlideBackground;
        }

        if (picture.PathToPrayerRequestPowerPointSlideBackground != null)
        {
            Properties.Settings.Default.PathToPrayerRequestPowerPointSlideBackground = picture.PathToPrayerRequestPowerPointSlideBackground;
        }

        if (picture.PublicCalendarId != null)
        {
            Properties.Settings.Default.PublicCalendarId = picture.PublicCalendarId;
        }

        if (picture.FacilitiesCalendarId != null)
        {
            Properties.Settings.Default.FacilitiesCalendarId = picture.FacilitiesCalendarId;
        }
    }

    /// <summary>
    /// Fills settings from the saved application settings, field for field; ReadLive uses this when
    /// the in-memory settings carry no ministry name.
    /// </summary>
    private static void CopyFromDisk(FormApplicationSettings.SettingsData settings)
    {
        settings.MinistryName = Properties.Settings.Default.MinistryName;
        settings.MinistryAddress = Properties.Settings.Default.MinistryAddress;
        settings.MinistryCity = Properties.Settings.Default.MinistryCity;
        settings.MinistryStateProvince = Properties.Settings.Default.MinistryStateProvince;
        settings.MinistryCountry = Properties.Settings.Default.MinistryCountry;
        settings.MinistryZipCode = Properties.Settings.Default.MinistryZipCode;
        settings.MinistryPhone = Properties.Settings.Default.MinistryPhone;
        settings.MinistryEmail = Properties.Settings.Default.MinistryEmail;
        settings.FormNoticeEmail = Properties.Settings.Default.FormNoticeEmail;
        settings.MinistryWebsite = Properties.Settings.Default.MinistryWebsite;
        settings.MinistryServiceTimes = Properties.Settings.Default.MinistryServiceTimes;
        settings.MinistryStatementOfFaith = Properties.Settings.Default.MinistryStatementOfFaith;
        settings.MinistryWhatWeBelieveUrl = Properties.Settings.Default.MinistryWhatWeBelieveUrl;
        settings.MinistryMissionStatement = Properties.Settings.Default.MinistryMissionStatement;
        settings.MinistryLogoFilePath = Properties.Settings.Default.MinistryLogoFilePath;
        settings.PathToAnnouncementsPowerPoints = Properties.Settings.Default.PathToAnnouncementsPowerPoints;
        settings.PathToSermonPowerPoints = Properties.Settings.Default.PathToSermonPowerPoints;
        settings.PathToSermonNotes = Properties.Settings.Default.PathToSermonNotes;
        settings.PathToCalendarWordDocuments = Properties.Settings.Default.PathToCalendarWordDocuments;
        settings.PathToMonthlyCalendarBackgrounds = Properties.Settings.Default.PathToMonthlyCalendarBackgrounds;
        settings.PathToPrayerRequestsPowerPoints = Properties.Settings.Default.PathToPrayerRequestsPowerPoints;
        settings.PathToSermonPowerPointSlideBackground = Properties.Settings.Default.PathToSermonPowerPointSlideBackground;
        settings.PathToPrayerRequestPowerPointSlideBackground = Properties.Settings.Default.PathToPrayerRequestPowerPointSlideBackground;
        settings.PublicCalendarId = Properties.Settings.Default.PublicCalendarId;
        settings.FacilitiesCalendarId = Properties.Settings.Default.FacilitiesCalendarId;
    }

    /// <summary>
    /// Turns every null field into an empty string, so each key, including the nullable ones, is
    /// written to the snapshot.
    /// </summary>
    private static MinistryPicture From(FormApplicationSettings.SettingsData settings)
    {
        return new MinistryPicture
        {
            MinistryName = settings.MinistryName ?? string.Empty,
            MinistryAddress = settings.MinistryAddress ?? string.Empty,
            MinistryCity = settings.MinistryCity ?? string.Empty,
            MinistryStateProvince = settings.MinistryStateProvince ?? string.Empty,
            MinistryCountry = settings.MinistryCountry ?? string.Empty,
            MinistryZipCode = settings.MinistryZipCode ?? string.Empty,
            MinistryPhone = settings.MinistryPhone ?? string.Empty,
            MinistryEmail = settings.MinistryEmail ?? string.Empty,
            FormNoticeEmail = settings.FormNoticeEmail ?? string.Empty,
            MinistryWebsite = settings.MinistryWebsite ?? string.Empty,
            MinistryServiceTimes = settings.MinistryServiceTimes ?? string.Empty,
            MinistryStatementOfFaith = settings.MinistryStatementOfFaith ?? string.Empty,
            MinistryWhatWeBelieveUrl = settings.MinistryWhatWeBelieveUrl ?? string.Empty,
            MinistryMissionStatement = settings.MinistryMissionStatement ?? string.Empty,
            MinistryLogoFilePath = settings.MinistryLogoFilePath ?? string.Empty,
            PathToAnnouncementsPowerPoints = settings.PathToAnnouncementsPowerPoints ?? string.Empty,
            PathToSermonPowerPoints = settings.PathToSermonPowerPoints ?? string.Empty,
            PathToSermonNotes = settings.PathToSermonNotes ?? string.Empty,
            PathToCalendarWordDocuments = settings.PathToCalendarWordDocuments ?? string.Empty,
            PathToMonthlyCalendarBackgrounds = settings.PathToMonthlyCalendarBackgrounds ?? string.Empty,
            PathToPrayerRequestsPowerPoints = settings.PathToPrayerRequestsPowerPoints ?? string.Empty,
            PathToSermonPowerPointSlideBackground = settings.PathToSermonPowerPointSlideBackground ?? string.Empty,
            PathToPrayerRequestPowerPointSlideBackground = settings.PathToPrayerRequestPowerPointSlideBackground ?? string.Empty,
            PublicCalendarId = settings.PublicCalendarId ?? string.Empty,
            FacilitiesCalendarId = settings.FacilitiesCalendarId ?? string.Empty
        };
    }

    /// <summary>
    /// Follows the same field rules as WriteDisk but targets an in-memory settings object, and null
    /// settings are skipped. The ?? guards cover snapshot JSON that holds an explicit null for a
    /// non-nullable property.
    /// </summary>
    private static void CopyTo(FormApplicationSettings.SettingsData? settings, MinistryPicture picture)
    {
        if (settings == null)
        {
            return;
        }

        settings.MinistryName = picture.MinistryName ?? string.Empty;
        settings.MinistryAddress = picture.MinistryAddress ?? string.Empty;
        settings.MinistryCity = picture.MinistryCity ?? string.Empty;
        settings.MinistryStateProvince = picture.MinistryStateProvince ?? string.Empty;
        settings.MinistryCountry = picture.MinistryCountry ?? string.Empty;
        settings.MinistryZipCode = picture.MinistryZipCode ?? string.Empty;
        settings.MinistryPhone = picture.MinistryPhone ?? string.Empty;
        settings.MinistryEmail = picture.MinistryEmail ?? string.Empty;
        settings.FormNoticeEmail = picture.FormNoticeEmail ?? string.Empty;
        settings.MinistryWebsite = picture.MinistryWebsite ?? string.Empty;
        settings.MinistryServiceTimes = picture.MinistryServiceTimes ?? string.Empty;
        settings.MinistryStatementOfFaith = picture.MinistryStatementOfFaith ?? string.Empty;
        settings.MinistryWhatWeBelieveUrl = picture.MinistryWhatWeBelieveUrl ?? string.Empty;
        settings.MinistryMissionStatement = picture.MinistryMissionStatement ?? string.Empty;
        settings.MinistryLogoFilePath = picture.MinistryLogoFilePath ?? string.Empty;
        settings.PathToAnnouncementsPowerPoints = picture.PathToAnnouncementsPowerPoints ?? string.Empty;
        settings.PathToSermonPowerPoints = picture.PathToSermonPowerPoints ?? string.Empty;
        settings.PathToSermonNotes = picture.PathToSermonNotes ?? string.Empty;
        if (picture.PathToCalendarWordDocuments != null)
        {
            settings.PathToCalendarWordDocuments = picture.PathToCalendarWordDocuments;
        }

        if (picture.PathToMonthlyCalendarBackgrounds != null)
        {
            settings.PathToMonthlyCalendarBackgrounds = picture.PathToMonthlyCalendarBackgrounds;
        }

        if (picture.PathToPrayerRequestsPowerPoints != null)
        {
            settings.PathToPrayerRequestsPowerPoints = picture.PathToPrayerRequestsPowerPoints;
        }

        if (picture.PathToSermonPowerPointSlideBackground != null)
        {
            settings.PathToSermonPowerPointSlideBackground = picture.PathToSermonPowerPointSlideBackground;
        }

        if (picture.PathToPrayerRequestPowerPointSlideBackground != null)
        {
            settings.PathToPrayerRequestPowerPointSlideBackground = picture.PathToPrayerRequestPowerPointSlideBackground;
        }

        if (picture.PublicCalendarId != null)
        {
            settings.PublicCalendarId = picture.PublicCalendarId;
        }

        if (picture.FacilitiesCalendarId != null)
        {
            settings.FacilitiesCalendarId = picture.FacilitiesCalendarId;
        }
    }

    /// <summary>
    /// Returns null when no file exists; an unreadable file or malformed JSON throws, which
    /// RestoreAfterPass catches and logs.
    /// </summary>
    private static MinistryPicture? ReadSnapshot()
    {
        if (!File.Exists(SnapshotPath))
        {
            return null;
        }

        return JsonSerializer.Deserialize<MinistryPicture>(File.ReadAllText(SnapshotPath), JsonOptions);
    }

    /// <summary>
    /// If deletion fails the file stays, and because RestoreAfterPass proceeds whenever the file
    /// exists, the next call restores from it again.
    /// </summary>
    private static void DeleteSnapshot()
    {
        try
        {
            if (File.Exists(SnapshotPath))
            {
                File.Delete(SnapshotPath);
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not remove the screenshot ministry restore file.", ex);
        }
    }

    /// <summary>
    /// Runs after _applied has changed, so every IsApplied check here sees the new state.
    /// Main-window steps run only while that window exists and is not disposed; the other screens
    /// are refreshed either way, and the capture-only steps run only while a pass is applied. The
    /// first exception ends the remaining refreshes and is logged.
    /// </summary>
    private static void RefreshOpenForms()
    {
        try
        {
            if (PrineZoMain.IsInstanceCreated && !PrineZoMain.Instance.IsDisposed)
            {
                if (IsApplied)
                {
                    PrineZoMain.Instance.ShowGraceHeader();
                }
                else
                {
                    PrineZoMain.Instance.RestoreMinistryHeader();
                }

                FormNotifications.Instance.ReloadGroupsForCapture();
                FormSundaySchoolClass.Instance.ReloadClassForCapture();
            }

            FormContact.Instance.RefreshFromMinistry();
            FormCalendar.Instance.ShowActiveChurchPreview();
            FormPrayerRequests.Instance.ReloadFromOpenDatabase();
            // The save-stream form is touched only when it already exists.
            if (IsApplied && FormSaveStreamToJetEngine.IsCreated)
            {
                FormSaveStreamToJetEngine.Instance().UseDemoCaptureDefaults();
            }

            if (IsApplied)
            {
                RefreshCaptureScreens();
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not refresh ministry text on the open screens.", ex);
        }
    }

    /// <summary>
    /// Walks every open form and lets each of the three capture-aware form types redraw itself;
    /// disposed forms are skipped and other forms are left alone.
    /// </summary>
    private static void RefreshCaptureScreens()
    {
        foreach (Form form in Application.OpenForms)
        {
            if (form.IsDisposed)
            {
                continue;
            }

            if (form is PrineZo.Forms.FormAboutMinistry about)
            {
                about.ShowGraceProfile();
            }
            else if (form is FormFacilityEditor calendars)
            {
                calendars.ShowCaptureCalendarIds();
            }
            else if (form is PrineZo.HelpForms.FormCalendarHelp calendarHelp)
            {
                calendarHelp.ShowActiveChurchHelp();
            }
        }
    }

    /// <summary>
    /// Compact, unindented JSON for the snapshot file and SnapshotJson.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = false
    };

    /// <summary>
    /// Lock object guarding _applied.
    /// </summary>
    private static readonly object Gate = new();

    /// <summary>
    /// Serialized shape of the restore file. The first eighteen properties default to empty
    /// strings; the last seven are nullable, so a missing key can be told apart from an empty
    /// value.
    /// </summary>
    private sealed class MinistryPicture
    {
        public string MinistryName { get; set; } = string.Empty;

        public string MinistryAddress { get; set; } = string.Empty;

        public string MinistryCity { get; set; } = string.Empty;

        public string MinistryStateProvince { get; set; } = string.Empty;

        public string MinistryCountry { get; set; } = string.Empty;

        public string MinistryZipCode { get; set; } = string.Empty;

        public string MinistryPhone { get; set; } = string.Empty;

        public string MinistryEmail { get; set; } = string.Empty;

        public string FormNoticeEmail { get; set; } = string.Empty;

        public string MinistryWebsite { get; set; } = string.Empty;

        public string MinistryServiceTimes { get; set; } = string.Empty;

        public string MinistryStatementOfFaith { get; set; } = string.Empty;

        public string MinistryWhatWeBelieveUrl { get; set; } = string.Empty;

        public string MinistryMissionStatement { get; set; } = string.Empty;

        public string MinistryLogoFilePath { get; set; } = string.Empty;

        public string PathToAnnouncementsPowerPoints { get; set; } = string.Empty;

        public string PathToSermonPowerPoints { get; set; } = string.Empty;

        public string PathToSermonNotes { get; set; } = string.Empty;

        public string? PathToCalendarWordDocuments { get; set; }

        public string? PathToMonthlyCalendarBackgrounds { get; set; }

        public string? PathToPrayerRequestsPowerPoints { get; set; }

        public string? PathToSermonPowerPointSlideBackground { get; set; }

        public string? PathToPrayerRequestPowerPointSlideBackground { get; set; }

        public string? PublicCalendarId { get; set; }

        public string? FacilitiesCalendarId { get; set; }
    }
}
