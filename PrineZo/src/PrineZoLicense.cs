using System.Runtime.InteropServices;
using Microsoft.Win32;
using Standard.Licensing;
using Standard.Licensing.Validation;

namespace PrineZo;

/// <summary>
/// The signed license installed on this machine, for showing the church its own details.
/// </summary>
public readonly struct PrineZoInstalledLicense
{
    public string ChurchName { get; init; }
    public string LicenseId { get; init; }
    public string SupportNumber { get; init; }
    public string SupportThrough { get; init; }
}

/// <summary>
/// What the program shows: whether it is licensed, on trial, or past the trial, and how many
/// days of trial remain. <see cref="Kind"/> is <see cref="PrineZoLicenseKind.NotArmed"/> when
/// this build has no public key, so no treatment applies until the key is built in.
/// </summary>
public sealed class PrineZoLicenseState
{
    public PrineZoLicenseKind Kind { get; init; }

    /// <summary>Trial days left. Zero unless the kind is a trial.</summary>
    public int DaysRemaining { get; init; }

    /// <summary>The church the installed license was issued to, or empty.</summary>
    public string ChurchName { get; init; } = string.Empty;
}

/// <summary>Result of applying pasted license text.</summary>
public readonly struct PrineZoLicenseSaveResult
{
    public PrineZoLicenseSaveResult(bool ok, string message)
    {
        Ok = ok;
        Message = message ?? string.Empty;
    }

    public bool Ok { get; }

    /// <summary>What happened: where the license went, or why it was refused.</summary>
    public string Message { get; }
}

/// <summary>
/// The license gate: a LorleVel™ customer's proof of purchase, and the trial for everyone
/// who has not bought yet.
///
/// A license file counts when it is signed by any key in
/// <see cref="PrineZoLicenseKeys.TrustedPublicKeys"/> and names this product. Without one, the
/// trial clock decides how many days remain (see <see cref="TrialClock"/>). A license file
/// found in either location outranks the trial.
/// </summary>
public static class PrineZoLicense
{
    private const string ProductName = "PrineZo";
    private const string DateFormat = "yyyy-MM-dd";

    /// <summary>
    /// Where the license is saved for every user of the machine. Never inside the app's own
    /// folder: a reinstall can wipe that.
    /// </summary>
    public static string ProgramDataLicensePath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            ProductName, "License.lic");

    /// <summary>Fallback location when ProgramData cannot be written (a basic user, say).</summary>
    public static string LocalLicensePath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            ProductName, "License.lic");

    /// <summary>What this run should show: licensed, or on trial with the days left.</summary>
    public static PrineZoLicenseState Evaluate()
    {
        // With no trusted key built in, neither licenses nor the trial are looked at, and nothing
        // on disk is read or written.
        if (!PrineZoLicenseKeys.IsArmed)
            return new PrineZoLicenseState { Kind = PrineZoLicenseKind.NotArmed };

        // A valid license wins before the trial is touched, so a licensed copy never rewrites the
        // trial marks.
        if (TryReadAcceptedLicense(out License? license))
        {
            // A licensed copy checks its website hosting entitlement when one is due.
            CheckWebsiteHosting();
            return new PrineZoLicenseState { Kind = PrineZoLicenseKind.Licensed, ChurchName = license?.Customer?.Name ?? string.Empty };
        }

        // Touching the trial also re-saves all three marks, so every unlicensed evaluation writes
        // the registry and both trial files.
        int daysRemaining = TouchTrial(DateTime.Today);
        if (daysRemaining > 0)
            return new PrineZoLicenseState { Kind = PrineZoLicenseKind.Trial, DaysRemaining = daysRemaining };

        return new PrineZoLicenseState { Kind = PrineZoLicenseKind.Expired };
    }

    /// <summary>
    /// Check typed license text and, when it is signed by a trusted seller key and names this
    /// product, save it for the next launch.
    /// </summary>
    public static PrineZoLicenseSaveResult TrySave(string? licenseText)
    {
        if (!PrineZoLicenseKeys.IsArmed)
            return new PrineZoLicenseSaveResult(false,
                "This copy of LorleVel™ does not have its license public key yet. A purchased " +
                "license cannot be checked until that key is built into LorleVel™.");

        string text = licenseText?.Trim() ?? string.Empty;
        if (text.Length == 0)
            return new PrineZoLicenseSaveResult(false, "Paste the license text, or choose the license file.");

        if (!TryAcceptText(text, out License? license, out string failure) || license is null)
            return new PrineZoLicenseSaveResult(false, failure);

        string church = license.Customer?.Name ?? string.Empty;

        // The license is written to both places, not just the first that works. Either copy alone
        // is enough at the next launch, because the reader tries ProgramData first and then the
        // local folder.
        bool programData = TryWriteText(ProgramDataLicensePath, text);
        bool local = TryWriteText(LocalLicensePath, text);
        if (!programData && !local)
            return new PrineZoLicenseSaveResult(false,
                "The license is valid, but LorleVel™ could not save it. Ask a Windows " +
                $"administrator to save it to {ProgramDataLicensePath}.");

        // Success is reported as soon as one copy is written. The message names ProgramData
        // whenever that write worked, even if the local copy failed.
        string where = programData ? ProgramDataLicensePath : $"{LocalLicensePath} (this Windows user only, because ProgramData was not writable)";
        string who = string.IsNullOrWhiteSpace(church) ? "this church" : church;
        string supportNumber = license.AdditionalAttributes.Get("SupportNumber") ?? string.Empty;
        string note = string.IsNullOrWhiteSpace(supportNumber)
            ? string.Empty
            : $" Support number: {supportNumber.Trim()}.";

        // The license is valid and saved regardless, so a failed report is logged by the
        // helper and shown to no one.
        QueueRegistryReport();
        // Forced so the hosting entitlement is checked at once for a just-entered license instead
        // of waiting until one is due.
        CheckWebsiteHosting(force: true);

        return new PrineZoLicenseSaveResult(true,
            $"License saved for {who}. {where}{note}");
    }

    /// <summary>The license this copy carries, for showing the church its own details: who
    /// the license was issued to, its ID, and its support number.
    ///
    /// Reads the same way every other reader does - both license files, every trusted key - so
    /// whatever a church sees here is exactly what the program itself trusted. False when
    /// there is no valid license.</summary>
    public static bool TryReadInstalled(out PrineZoInstalledLicense installed)
    {
        installed = default;
        if (!TryReadAcceptedLicense(out License? license) || license is null)
            return false;

        installed = new PrineZoInstalledLicense
        {
            ChurchName = license.Customer?.Name ?? string.Empty,
            LicenseId = license.Id.ToString("D"),
            SupportNumber = (license.AdditionalAttributes.Get("SupportNumber") ?? string.Empty).Trim(),
            SupportThrough = (license.AdditionalAttributes.Get("SupportThrough") ?? string.Empty).Trim()
        };
        return true;
    }

    /// <summary>
    /// Check the church's website hosting entitlement: at once when <paramref name="force"/>
    /// is set, otherwise only when a check is due.
    /// </summary>
    public static void CheckWebsiteHosting(bool force = false)
    {
        if (force)
        {
            WebsiteHostingEntitlement.CheckNow();
            return;
        }

        WebsiteHostingEntitlement.CheckIfDue();
    }

    /// <summary>The support number on the installed license, or an empty string.</summary>
    public static string InstalledSupportNumber()
    {
        return TryReadInstalled(out PrineZoInstalledLicense installed) ? installed.SupportNumber : string.Empty;
    }

    /// <summary>
    /// Queue an update of the church registry report the moment the church has a license.
    /// The report never fails the license.
    /// </summary>
    private static void QueueRegistryReport()
    {
        bool share = false;
        string phone = string.Empty;
        try
        {
            share = Properties.Settings.Default.ShareChurchPhoneWithSupport;
            phone = Properties.Settings.Default.MinistryPhone ?? string.Empty;
        }
        catch (Exception ex)
        {
            // Registry report is best-effort; defaults are fine if its settings cannot be read.
            SimpleFileLogger.LogError("Church registry report could not read the church phone setting.", ex);
            share = false;
            phone = string.Empty;
        }

        try
        {
            ChurchRegistryReport.QueueInstalledLicense(share, phone);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Church registry report was not queued.", ex);
        }
    }

    /// <summary>The window title: the version by default, with the trial days added while
    /// the trial is running. Paid licenses, missing build keys, and an expired trial all keep
    /// the plain version title.</summary>
    public static string WindowTitle(string versionInfo)
    {
        string baseTitle = "LorleVel™: Ministry Management Software - " + versionInfo;
        PrineZoLicenseState state = Evaluate();
        // Only a running trial with at least one day left changes the title. Every other state
        // gets the plain title, plus the test-run suffix when one is active.
        if (state.Kind != PrineZoLicenseKind.Trial || state.DaysRemaining <= 0)
            return WithTestRun(baseTitle);
        // Separate wording for the singular: 1 gives "1 day left", and 3 gives "3 days left".
        if (state.DaysRemaining == 1)
            return WithTestRun($"{baseTitle} — Trial, 1 day left");
        return WithTestRun($"{baseTitle} — Trial, {state.DaysRemaining.ToString(System.Globalization.CultureInfo.InvariantCulture)} days left");
    }

    /// <summary>A running test-run says so on the title bar, so nobody mistakes the
    /// throwaway database for the church's real one.</summary>
    private static string WithTestRun(string title) =>
        TestRun.IsActive ? $"{title} — {Strings.Get("TestRun_TitleSuffix")}" : title;

    /// <summary>First license file that loads, is signed by a key this program trusts, and is a
    /// license FOR THIS PROGRAM rather than another product that happens to share a seller key.</summary>
    private static bool TryReadAcceptedLicense(out License? license)
    {
        license = null;

        // The ProgramData copy is tried before the per-user copy. A file that is missing,
        // unreadable or rejected just moves the search on to the next path.
        foreach (string path in new[] { ProgramDataLicensePath, LocalLicensePath })
        {
            if (!File.Exists(path))
                continue;

            string text;
            try
            {
                text = File.ReadAllText(path);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read " + path, ex);
                continue;
            }

            // The rejection reason is dropped here because nothing is shown to the user while
            // reading installed files.
            if (TryAcceptText(text, out license, out _))
                return true;
        }

        license = null;
        return false;
    }

    /// <summary>True when this license's signature checks out against any key in
    /// <paramref name="publicKeys"/> - the proven-purchase test.</summary>
    public static bool SignatureAccepted(License? license, IReadOnlyList<string> publicKeys)
    {
        if (license is null || publicKeys is null) return false;
        foreach (string key in publicKeys)
        {
            if (string.IsNullOrWhiteSpace(key)) continue;
            // Each key is tried on its own. The first one with no validation failures accepts the
            // license, and blank entries are skipped.
            IReadOnlyList<IValidationFailure> failures =
                license.Validate().Signature(key.Trim()).AssertValidLicense().ToList();
            if (failures.Count == 0)
                return true;
        }
        return false;
    }

    private static bool TryAcceptText(string text, out License? license, out string failure)
    {
        license = null;
        failure = "That text is not a LorleVel™ license file.";

        try
        {
            license = License.Load(text);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("License text could not be read.", ex);
            return false;
        }

        // The signature is checked before the product tag, so a tampered file is refused with the
        // signing message.
        if (!SignatureAccepted(license, PrineZoLicenseKeys.TrustedPublicKeys))
        {
            failure = "That license is not signed for this copy of LorleVel™.";
            license = null;
            return false;
        }

        // A license signed by the same seller for another product is refused, and so is one
        // without the product tag.
        string product = license!.ProductFeatures.Get("Product");
        if (!string.Equals(product, ProductName, StringComparison.Ordinal))
        {
            failure = "That license is not a LorleVel™ license.";
            license = null;
            return false;
        }

        failure = string.Empty;
        return true;
    }

    /// <summary>The trial clock. Each launch while unlicensed, the three copies of the trial
    /// mark (Windows registry, both writable folders) are reconciled into one answer by
    /// <see cref="TrialClock.Observe"/> and re-saved, so deleting any single copy does
    /// nothing: the others still hold it.</summary>
    private static int TouchTrial(DateTime today)
    {
        List<TrialMark> marks = [];

        // Any copy that is missing, unreadable or fails its signature is simply left out. Observe
        // gets zero to three marks.
        if (TryReadRegistry(out TrialMark registryMark))
            marks.Add(registryMark);
        if (TryReadFile(ProgramDataTrialPath(), out TrialMark programDataMark))
            marks.Add(programDataMark);
        if (TryReadFile(LocalTrialPath(), out TrialMark localMark))
            marks.Add(localMark);

        // TrialClock.Observe folds the surviving marks into one start date and one latest-seen
        // date. Those two values are what every copy is rewritten with below.
        int daysRemaining = TrialClock.Observe(today, marks, out DateTime trialStart, out DateTime high);

        // All three copies are rewritten every launch, so a deleted or edited copy is restored
        // from the others. A failed write is only logged.
        WriteRegistry(trialStart, high);
        TryWriteText(ProgramDataTrialPath(), FormatMark(trialStart, high));
        TryWriteText(LocalTrialPath(), FormatMark(trialStart, high));

        return daysRemaining;
    }

    private static string ProgramDataTrialPath() =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            ProductName, "trial.dat");

    private static string LocalTrialPath() =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            ProductName, "trial.dat");

    private static bool TryReadRegistry(out TrialMark mark)
    {
        mark = default;
        try
        {
            using RegistryKey? key = Registry.CurrentUser.OpenSubKey(@"Software\PrineZo", writable: false);
            if (key is null)
                return false;
            return TryParseMark(key.GetValue("TrialStart") as string, key.GetValue("TrialSeen") as string,
                key.GetValue("TrialMark") as string, out mark);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read the trial mark from the registry.", ex);
            return false;
        }
    }

    private static void WriteRegistry(DateTime start, DateTime seen)
    {
        try
        {
            using RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\PrineZo")!;
            string startText = start.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture);
            string seenText = seen.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture);
            key.SetValue("TrialStart", startText);
            key.SetValue("TrialSeen", seenText);
            // The mark signs "start|seen" as written, so any change to either date text makes the
            // copy fail when it is read back.
            key.SetValue("TrialMark", Sign(startText, seenText));
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not write the trial mark to the registry.", ex);
        }
    }

    private static bool TryReadFile(string path, out TrialMark mark)
    {
        mark = default;
        if (!File.Exists(path))
            return false;
        try
        {
            string[] lines = File.ReadAllLines(path);
            // The file holds start, seen and signature on its first three lines. Fewer lines count
            // as no copy, and extra lines are ignored.
            if (lines.Length < 3)
                return false;
            return TryParseMark(lines[0], lines[1], lines[2], out mark);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read " + path, ex);
            return false;
        }
    }

    /// <summary>Read one signed copy. A copy someone edited fails its signature and is ignored
    /// like a missing copy.</summary>
    private static bool TryParseMark(string? startText, string? seenText, string? markText, out TrialMark mark)
    {
        mark = default;
        if (string.IsNullOrWhiteSpace(startText) || string.IsNullOrWhiteSpace(seenText) || string.IsNullOrWhiteSpace(markText))
            return false;
        // Dates must be exactly yyyy-MM-dd in the invariant culture, so a machine's regional
        // format cannot change how a mark is read.
        if (!DateTime.TryParseExact(startText.Trim(), DateFormat, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out DateTime start))
            return false;
        if (!DateTime.TryParseExact(seenText.Trim(), DateFormat, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out DateTime seen))
            return false;
        // The signature catches mangling, not a determined attacker. The three copies are what
        // actually foil deletion.
        if (!string.Equals(Sign(startText.Trim(), seenText.Trim()), markText.Trim(), StringComparison.OrdinalIgnoreCase))
            return false;
        mark = new TrialMark(start, seen);
        return true;
    }

    /// <summary>The three-line picture written to the two file copies.</summary>
    private static string FormatMark(DateTime start, DateTime seen)
    {
        string startText = start.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture);
        string seenText = seen.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture);
        // The three lines here are the layout TryReadFile expects: start, seen, then signature.
        return startText + Environment.NewLine + seenText + Environment.NewLine + Sign(startText, seenText) + Environment.NewLine;
    }

    private static readonly byte[] MarkKey = System.Text.Encoding.UTF8.GetBytes("YOUR_TRIAL_MARK_KEY");

    private static string Sign(string startText, string seenText)
    {
        using System.Security.Cryptography.HMACSHA256 hmac = new(MarkKey);
        byte[] hash = hmac.ComputeHash(System.Text.Encoding.UTF8.GetBytes(startText + "|" + seenText));
        return Convert.ToHexString(hash);
    }

    private static bool TryWriteText(string path, string text)
    {
        try
        {
            string? directory = Path.GetDirectoryName(path);
            // The folder is created first because a first run has no product folder under
            // ProgramData or LocalAppData. Any failure returns false instead of throwing.
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            File.WriteAllText(path, text);
            return true;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not write " + path, ex);
            return false;
        }
    }
}
