/*
 * Records what happened at a canvass door and places addresses on a street map. CanvassFollowUpApp
 * validates a door entry, previews whether the typed name matches several known people, and on
 * commit creates or links a person, queues prayer requests, opens follow-ups or tasks and records
 * the visit, answering with a message key for the screen. CanvassGeocoder walks the lookup steps
 * planned for an address, sending each to Nominatim or the Census geocoder, and stops at the first
 * usable coordinate. CanvassMapView holds the map constants, the zoom math and the map spot
 * remembered in settings, and builds the JSON pins command. CanvassNetworkRow turns one stop into
 * a JSON row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// Preview and Commit both start with Validate, so both reject the same input. Commit runs the
/// person match again itself, so a stale preview cannot skip a needed choice.
/// </summary>
public static class CanvassFollowUpApp
{
    /// <summary>
    /// Gets its answer without writing anything. Only a "choice" match produces a person list, and
    /// every other match kind reports Ok.
    /// </summary>
    public static CanvassDoorOutcome Preview(CanvassDoorInput input)
    {
        CanvassDoorOutcome invalid = Validate(input);
        if (invalid != null) return invalid;
        // A sample entry, an already chosen person or a choice already resolved needs no lookup,
        // so the known-people search is skipped.
        if (input.Sample || input.ChosenPersonId > 0 || input.ChoiceResolved)
            return new CanvassDoorOutcome { Ok = true };
        List<CanvassKnownPerson> people = CanvassDatabase.Instance.FindKnownPeople(
            input.FirstName, input.LastName, input.Phone, input.Email);
        CanvassMatch match = CanvassProspectRules.Match(input.FirstName, input.LastName,
            input.Phone, input.Email, input.Interests, input.Address, people, input.ForceNew);
        if (match.Kind == "choice")
            return new CanvassDoorOutcome
            {
                NeedsChoice = true,
                MessageKey = "Canvass_ChoosePerson",
                People = match.Options.Select(person => person.ToListPerson()).ToList()
            };
        return new CanvassDoorOutcome { Ok = true };
    }

    /// <summary>
    /// Writes happen in this order: person (created or linked), visitor follow-up, welcome capture,
    /// prayer, stop follow-up or task, then the visit row. The final message is chosen by priority:
    /// distinct, prayer, task, follow-up, prospect or link, and plain result.
    /// </summary>
    public static CanvassDoorOutcome Commit(CanvassDoorInput input)
    {
        CanvassDoorOutcome invalid = Validate(input);
        if (invalid != null) return invalid;
        CanvassDoorFields fields = Fields(input);
        // && binds tighter than ||, so a chosen person is enough by itself; otherwise both trimmed
        // names must be non-empty. With ChosenPersonId 0, "Ann" and "  ", the value is false.
        bool wantsPerson = input.ChosenPersonId > 0 || (input.FirstName ?? string.Empty).Trim().Length > 0
            && (input.LastName ?? string.Empty).Trim().Length > 0;
        // A sample returns before any database call, with the message a real save would likely
        // show, from SampleKey.
        if (input.Sample)
            return new CanvassDoorOutcome
            {
                Ok = true,
                MessageKey = SampleKey(input, wantsPerson)
            };
        // Repeats the check Validate already made, so with valid input it passes here.
        if (!CanvassProspectRules.TryPeopleInHome(input.PeopleInHomeText, out int? homeCount))
            return new CanvassDoorOutcome { MessageKey = "Canvass_BadHomeCount" };
        // With a chosen person there is nothing to search, and Chosen builds the match from that
        // id.
        List<CanvassKnownPerson> known = input.ChosenPersonId > 0
            ? new List<CanvassKnownPerson>()
            : CanvassDatabase.Instance.FindKnownPeople(input.FirstName, input.LastName, input.Phone, input.Email);
        CanvassMatch match = input.ChosenPersonId > 0
            ? Chosen(input.ChosenPersonId)
            : CanvassProspectRules.Match(input.FirstName, input.LastName, input.Phone, input.Email,
                input.Interests, input.Address, known, input.ForceNew);
        // A choice still pending returns before any write, so the user can pick and then commit
        // again.
        if (match.Kind == "choice")
            return new CanvassDoorOutcome
            {
                NeedsChoice = true,
                MessageKey = "Canvass_ChoosePerson",
                People = match.Options.Select(person => person.ToListPerson()).ToList()
            };
        int personId = match.PersonId;
        bool prospectTouched = false;
        // CreateProspectPerson also upserts the prospect row, so a positive id counts as a touched
        // prospect; 0 means the save failed.
        if (match.Kind == "create")
        {
            personId = CreateProspectPerson(input, fields);
            prospectTouched = personId > 0;
            if (personId <= 0)
                return new CanvassDoorOutcome { MessageKey = "Canvass_LoadFailed" };
        }
        else if (match.Kind == "distinct" && !CanvassResults.IsKnown(input.Result))
            return new CanvassDoorOutcome { MessageKey = "Canvass_NeedDistinct" };
        // Upsert is evaluated before "|| prospectTouched", so it always runs, and a true value
        // from creation is never lost if it returns false. Either way the stop is linked to the
        // person.
        if (personId > 0 && match.BecomeProspect)
        {
            prospectTouched = CanvassDatabase.Instance.UpsertProspect(personId,
                fields, input.AreaId, input.TeamId, input.StopId, DateTime.Now) || prospectTouched;
            CanvassDatabase.Instance.LinkExistingPerson(input.StopId, personId);
        }
        else if (personId > 0)
            CanvassDatabase.Instance.LinkExistingPerson(input.StopId, personId);
        // Only the exact code "wants_visit" counts, compared ordinally.
        bool wantsVisit = string.Equals(input.Result, "wants_visit", StringComparison.Ordinal);
        // A visitor follow-up opens only for a person whose prospect record changed or who asked
        // for a visit; simply linking an existing person does not open one.
        if (personId > 0 && (prospectTouched || wantsVisit))
            PrineZoDatabase.Instance.OpenVisitorFollowUp(personId, "canvass", wantsVisit, DateTime.Now);
        // Welcome contact capture needs the consent flag as well as the same conditions as the
        // follow-up above.
        if (personId > 0 && input.ConsentToContact && (prospectTouched || wantsVisit))
        {
            bool phone = (input.Email ?? string.Empty).Trim().Length > 0;
            bool text = (input.Phone ?? string.Empty).Trim().Length > 0;
            VisitorWelcomeService.Capture(personId, input.Email, input.Phone, DateTime.Now,
                phone, text, text, "canvass", DateTime.Now);
        }
        // Zero stands for no prayer link and no stop follow-up in the visit row written below.
        int privateLink = 0;
        int followUpId = 0;
        bool taskOpened = false;
        // Describe settles the stored result and note, any prayer summary, whether a follow-up
        // opens and whether to mark do-not-return; nothing below runs its side effects unless
        // effect.Ok.
        CanvassVisitEffect effect = CanvassPrivacy.Describe(input.Result, input.Prayer, input.Note, input.Address);
        // privateLink is the id of the pending website prayer that QueuePrayer returns.
        if (effect.Ok && effect.PrayerSummary != null)
            privateLink = QueuePrayer(input, effect.PrayerSummary);
        // Without a person the follow-up attaches to the stop. If both names are blank, the joined
        // and trimmed name is empty.
        if (effect.Ok && effect.OpenFollowUp && personId <= 0)
        {
            string name = (input.FirstName + " " + input.LastName).Trim();
            followUpId = PrineZoDatabase.Instance.OpenCanvassFollowUp(input.StopId, name,
                input.Address, input.Phone, DateTime.Now);
        }
        // With a person a follow-up task is drafted instead. VisitTask may return null, and then
        // no task is saved and taskOpened stays false.
        if (effect.Ok && effect.OpenFollowUp && personId > 0)
        {
            string name = (input.FirstName + " " + input.LastName).Trim();
            FollowUpTaskDraft draft = CanvassProspectRules.VisitTask(true, personId, name,
                input.ActorPersonId, input.ActorName, DateTime.Now);
            if (draft != null)
            {
                FollowUpTaskService service = new FollowUpTaskService(new DatabaseFollowUpTaskStore());
                FollowUpTaskResult result = service.Save(draft,
                    new FollowUpActor(input.ActorPersonId, input.ActorName), true, DateTime.Now);
                taskOpened = result.Ok;
            }
        }
        // By this point person and prayer writes have already run; a failed visit insert reports
        // LoadFailed without going back over them. Do-not-return is set by either Describe or the
        // user's flag.
        if (effect.Ok)
        {
            int actorPersonId = input.ActorPersonId;
            int visitId = CanvassDatabase.Instance.RecordVisit(input.StopId, input.TeamId, actorPersonId,
                effect.Result, effect.Note, privateLink, followUpId,
                effect.MarkDoNotReturn || input.DoNotReturn, fields);
            if (visitId <= 0)
                return new CanvassDoorOutcome { MessageKey = "Canvass_LoadFailed" };
        }
        else if (!wantsPerson)
            return new CanvassDoorOutcome
            {
                MessageKey = effect.Status == "prayer" ? "Canvass_PrayerNeeded" : "Canvass_SelectStop"
            };
        // A distinct match still records the visit above, then asks for a distinct person; Ok
        // mirrors whether the visit could be described.
        if (match.Kind == "distinct")
            return new CanvassDoorOutcome { Ok = effect.Ok, MessageKey = "Canvass_NeedDistinct" };
        // The class-or-group wording is used only when a prayer id came back and a class or group
        // was given.
        if (effect.PrayerSummary != null)
            return new CanvassDoorOutcome
            {
                Ok = true,
                MessageKey = privateLink > 0 && (input.ClassId > 0 || input.GroupId > 0)
                    ? "Canvass_PrayerAlsoClass" : "Canvass_PrayerQueued"
            };
        if (taskOpened)
            return new CanvassDoorOutcome { Ok = true, MessageKey = "Canvass_TaskOpened" };
        if (effect.OpenFollowUp)
            return new CanvassDoorOutcome { Ok = true, MessageKey = "Canvass_FollowUpSaved" };
        // && binds tighter than ||: a touched prospect always qualifies, while a plain "use" link
        // also needs wantsPerson. The message says "linked" only for an existing person whose
        // prospect record did not change.
        if (prospectTouched || (personId > 0 && match.Kind == "use") && wantsPerson)
            return new CanvassDoorOutcome
            {
                Ok = true,
                MessageKey = personId > 0 && match.Kind == "use" && !prospectTouched
                    ? "Canvass_LinkedExisting" : "Canvass_ProspectSaved"
            };
        return new CanvassDoorOutcome { Ok = effect.Ok, MessageKey = "Canvass_ResultSaved" };
    }

    /// <summary>
    /// Builds a "use" match for a person picked from the list. They become a prospect only when
    /// they are neither an active member nor a visitor, so an inactive member becomes a prospect.
    /// </summary>
    private static CanvassMatch Chosen(int personId)
    {
        bool member = false;
        if (PrineZo.Database.ChurchMembers.Instance.GetMemberByPersonId(personId) is var found && found.HasValue)
            member = found.Value.IsActive;
        bool visitor = PrineZoDatabase.Instance.FindVisitorByPersonId(personId).HasValue;
        return new CanvassMatch
        {
            Kind = "use",
            PersonId = personId,
            BecomeProspect = !member && !visitor
        };
    }

    /// <summary>
    /// Returns null when the input is acceptable, otherwise the outcome for the first failed check;
    /// the order of checks decides which message the user sees.
    /// </summary>
    private static CanvassDoorOutcome Validate(CanvassDoorInput input)
    {
        if (input.StopId <= 0)
            return new CanvassDoorOutcome { MessageKey = "Canvass_SelectStop" };
        // The do-not-return flag conflicts only with a known result other than "do_not_return"; a
        // blank or unknown result passes this check and is handled further down.
        if (input.DoNotReturn && CanvassResults.IsKnown(input.Result) &&
            !string.Equals(input.Result, "do_not_return", StringComparison.Ordinal))
            return new CanvassDoorOutcome { MessageKey = "Canvass_DoNotReturn" };
        if (!PersonValidator.TryValidateContact(input.Phone, input.Email, out _))
            return new CanvassDoorOutcome { MessageKey = "Canvass_BadContact" };
        bool first = !PersonNameRules.FirstMissing(input.FirstName);
        bool last = !PersonNameRules.LastMissing(input.LastName);
        // Exactly one of the two names is rejected unless a person was chosen; both missing is
        // allowed, as an entry with no person. A null key from MissingKey becomes an empty key.
        if (input.ChosenPersonId <= 0 && first != last)
            return new CanvassDoorOutcome
            {
                MessageKey = PersonNameRules.MissingKey(input.FirstName, input.LastName) ?? string.Empty
            };
        if (!CanvassProspectRules.TryPeopleInHome(input.PeopleInHomeText, out _))
            return new CanvassDoorOutcome { MessageKey = "Canvass_BadHomeCount" };
        // A prayer request must be describable (Describe gives Ok) here. Any other non-blank
        // result must be a known code, while a blank result passes.
        if (string.Equals(input.Result, "prayer_request", StringComparison.Ordinal))
        {
            CanvassVisitEffect prayer = CanvassPrivacy.Describe(input.Result, input.Prayer,
                input.Note, input.Address);
            if (!prayer.Ok)
                return new CanvassDoorOutcome { MessageKey = "Canvass_PrayerNeeded" };
        }
        else if ((input.Result ?? string.Empty).Trim().Length > 0 && !CanvassResults.IsKnown(input.Result))
            return new CanvassDoorOutcome { MessageKey = "Canvass_SelectStop" };
        return null;
    }

    /// <summary>
    /// Trims the contact and interest text for storage. The parse result is ignored because
    /// Validate has already checked the home count; people is whatever TryPeopleInHome sets.
    /// </summary>
    private static CanvassDoorFields Fields(CanvassDoorInput input)
    {
        CanvassProspectRules.TryPeopleInHome(input.PeopleInHomeText, out int? people);
        return new CanvassDoorFields
        {
            Phone = (input.Phone ?? string.Empty).Trim(),
            Email = (input.Email ?? string.Empty).Trim(),
            PeopleInHome = people,
            HasChurchHome = input.HasChurchHome,
            ConsentToContact = input.ConsentToContact,
            Interests = (input.Interests ?? string.Empty).Trim()
        };
    }

    /// <summary>
    /// Saves a new person together with a new household that is left out of the directory. The
    /// household name is the trimmed last name plus the localized household word, and the interests
    /// go into the person's comments.
    /// </summary>
    private static int CreateProspectPerson(CanvassDoorInput input, CanvassDoorFields fields)
    {
        string last = input.LastName.Trim();
        var family = new FamilyDatabase.Family
        {
            FamilyName = last + " " + Strings.Get("Canvass_HouseholdWord"),
            Address = input.Address ?? string.Empty,
            IsIncludedInDirectory = false
        };
        var person = new PeopleDatabase.Person
        {
            FirstName = input.FirstName.Trim(),
            LastName = last,
            CellPhone = input.Phone ?? string.Empty,
            Email = input.Email ?? string.Empty,
            Comments = fields.Interests
        };
        HouseholdPersonSaveResult saved = HouseholdPersonSave.TrySave(person, family,
            true, input.ForceNew);
        // A failed save is logged with its problem text and returns 0, which Commit turns into
        // LoadFailed.
        if (!saved.Saved)
        {
            SimpleFileLogger.LogWarning("A canvass prospect could not be saved. " + saved.Problem, null);
            return 0;
        }
        // The prospect row is written here, so Commit counts the new person as a touched prospect
        // without upserting a second time.
        CanvassDatabase.Instance.UpsertProspect(saved.PersonId, fields,
            input.AreaId, input.TeamId, input.StopId, DateTime.Now);
        return saved.PersonId;
    }

    /// <summary>
    /// Blank names become localized placeholder names, and email and phone stay empty, so the
    /// prayer request carries only a name and the summary. The pending website prayer is always
    /// inserted, and its id is returned.
    /// </summary>
    private static int QueuePrayer(CanvassDoorInput input, string summary)
    {
        string first = string.IsNullOrWhiteSpace(input.FirstName)
            ? Strings.Get("Canvass_PrayerFirst") : input.FirstName.Trim();
        string last = string.IsNullOrWhiteSpace(input.LastName)
            ? Strings.Get("Canvass_PrayerLast") : input.LastName.Trim();
        var request = new PrineZoDatabase.PrayerRequest
        {
            FirstName = first,
            LastName = last,
            Email = string.Empty,
            Phone = string.Empty,
            SummarizedPrayerRequest = summary,
            FullPrayerRequest = summary,
            DateSubmitted = DateTime.Now,
            IncludeInPowerPoint = false,
            StaffOnly = false
        };
        int websiteId = PrineZoDatabase.Instance.InsertPendingWebsitePrayer(request);
        // The plan may also file a copy under a class or group owner; with no positive owner id
        // only the website copy exists.
        CanvassPrayerShare plan = CanvassPrayerPlan.Plan(summary, input.ClassId, input.GroupId,
            input.ConsentToContact);
        if (plan.OwnerId > 0)
        {
            request.StaffOnly = false;
            PrineZoDatabase.Instance.InsertOwnedPrayer(request, plan.Kind, plan.OwnerId, plan.ClassPrivate);
        }
        return websiteId;
    }

    /// <summary>
    /// Picks the message a real commit would likely show for this input, without touching the
    /// database. Prayer requests come first, then visit requests; a person with a blank or unknown
    /// result reads as a saved prospect.
    /// </summary>
    private static string SampleKey(CanvassDoorInput input, bool wantsPerson)
    {
        if (string.Equals(input.Result, "prayer_request", StringComparison.Ordinal))
            return input.ClassId > 0 || input.GroupId > 0
                ? "Canvass_PrayerAlsoClass" : "Canvass_PrayerQueued";
        if (string.Equals(input.Result, "wants_visit", StringComparison.Ordinal))
            return "Canvass_TaskOpened";
        if (wantsPerson && !CanvassResults.IsKnown(input.Result)) return "Canvass_ProspectSaved";
        return "Canvass_ResultSaved";
    }
}

/// <summary>What the cloud search found, and how it failed when it did not.</summary>
public sealed class CanvassServiceResult
{
    /// <summary>
    /// False for a miss. The coordinates are meaningful only when Found is true.
    /// </summary>
    public bool Found { get; init; }
    public double Latitude { get; init; }
    public double Longitude { get; init; }
    /// <summary>
    /// Service text for a hit, or the reason for a miss, which the geocoder gathers into its log.
    /// </summary>
    public string Detail { get; init; } = string.Empty;
    public Exception? Error { get; init; }

    /// <summary>
    /// Builds a hit with Found set; the detail text is optional.
    /// </summary>
    public static CanvassServiceResult Place(double latitude, double longitude, string detail = "")
        => new() { Found = true, Latitude = latitude, Longitude = longitude, Detail = detail };

    /// <summary>
    /// Builds a miss; the exception is optional and is kept for the final log.
    /// </summary>
    public static CanvassServiceResult Miss(string detail, Exception? error = null)
        => new() { Found = false, Detail = detail, Error = error };
}

/// <summary>
/// One answer, for the map. A wider fallback carries the label of the area it
/// centred on.
/// </summary>
public sealed class CanvassHit
{
    public bool Found { get; init; }
    public double Latitude { get; init; }
    public double Longitude { get; init; }
    /// <summary>
    /// True when the step that answered searched the full address rather than a wider area.
    /// </summary>
    public bool Exact { get; init; }
    /// <summary>
    /// Empty for an exact hit; otherwise names the wider area the map centred on.
    /// </summary>
    public string Label { get; init; } = string.Empty;
    /// <summary>
    /// Empty when the first step answered, because Lead has no misses to report.
    /// </summary>
    public string LogMessage { get; init; } = string.Empty;
    public Exception? Error { get; init; }
}

/// <summary>
/// Where the address goes. Each planned lookup step is tried in order, against
/// Nominatim or the U.S. Census geocoder, and the misses before an answer are
/// gathered into one log message.
/// </summary>
public static class CanvassGeocoder
{
    /// <summary>
    /// The optional lookup replaces the real service call; when it is null CallServiceAsync is
    /// used. A cancelled token ends the search by throwing, and every other failure becomes a miss.
    /// </summary>
    public static async Task<CanvassHit> SearchAsync(string query, string countryCode,
        CancellationToken cancel, Func<CanvassLookupStep, CancellationToken, Task<CanvassServiceResult>>? lookup = null)
    {
        string original = (query ?? string.Empty).Trim();
        IReadOnlyList<CanvassLookupStep> steps = CanvassAddress.Plan(original, countryCode);
        if (steps.Count == 0)
            return new CanvassHit { LogMessage = "The street map address search failed. Query was empty." };
        Func<CanvassLookupStep, CancellationToken, Task<CanvassServiceResult>> call = lookup ?? CallServiceAsync;
        List<string> failures = new();
        Exception? error = null;
        foreach (CanvassLookupStep step in steps)
        {
            // Cancellation is checked before each step, so a long plan stops between calls.
            cancel.ThrowIfCancellationRequested();
            CanvassServiceResult result;
            try { result = await call(step, cancel).ConfigureAwait(false); }
            // Only asking the user to stop is a stop. Every other misstep is reported
            // in the catch below and the program keeps running.
            catch (OperationCanceledException) { throw; }
            catch (Exception fault) { result = CanvassServiceResult.Miss(fault.GetType().Name + ": " + fault.Message, fault); }
            // A hit must also pass IsPlace, so a reply of (0,0) or one outside the coordinate
            // range counts as a miss and the next step is tried.
            if (result.Found && CanvassMapView.IsPlace(result.Latitude, result.Longitude))
                return new CanvassHit
                {
                    Found = true,
                    Latitude = result.Latitude,
                    Longitude = result.Longitude,
                    Exact = step.Exact,
                    Label = step.Exact ? string.Empty : step.Label,
                    LogMessage = Lead(original, true, step.Exact, step.Label, failures),
                    Error = error
                };
            // Each miss is logged as the step's description followed by the service detail.
            failures.Add(CanvassAddress.Describe(step) + " " + result.Detail);
            // A later exception replaces an earlier one, so the last recorded error is the one
            // kept.
            if (result.Error != null) error = result.Error;
        }
        return new CanvassHit
        {
            LogMessage = Lead(original, false, false, string.Empty, failures),
            Error = error
        };
    }

    /// <summary>
    /// Census steps go to the Census geocoder; every other step goes to Nominatim with the step's
    /// country code.
    /// </summary>
    private static async Task<CanvassServiceResult> CallServiceAsync(CanvassLookupStep step, CancellationToken cancel)
    {
        if (step.Census)
        {
            CensusHit census = await CensusGeocoder.SearchAsync(step.Query, cancel).ConfigureAwait(false);
            return census.Found
                ? CanvassServiceResult.Place(census.Latitude, census.Longitude, census.Detail)
                : CanvassServiceResult.Miss(census.Detail, census.Error);
        }
        NominatimHit place = await NominatimClient.SearchAsync(step.Query, cancel, step.CountryCode).ConfigureAwait(false);
        return place.Found
            ? CanvassServiceResult.Place(place.Latitude, place.Longitude, place.Detail)
            : CanvassServiceResult.Miss(place.Detail, place.Error);
    }

    /// <summary>
    /// With misses ["A no match", "B timeout"] and no hit, the result is the failure lead, then " A
    /// no match | B timeout". The wording depends on found and exact.
    /// </summary>
    private static string Lead(string query, bool found, bool exact, string label,
        List<string> failures)
    {
        // No misses means nothing to report, so a first-try hit adds no log text.
        if (failures.Count == 0) return string.Empty;
        string lead;
        if (!found) lead = "The street map address search failed. Query: " + query + ".";
        else if (exact) lead = "The street map address search found the place after a geocoder miss. Query: " + query + ".";
        else lead = "The street map address search used a wider area. Query: " + query + ". Centered on " + label + ".";
        return lead + " " + string.Join(" | ", failures);
    }
}

/// <summary>
/// The street map: the church address, the remembered map spot, the zoom for a
/// view and the pins command sent to the page.
/// </summary>
public static class CanvassMapView
{
    public const string UserAgent = "LorleVel/1.0 (church neighborhood canvass; https://canvass-app.example)";
    public const string Referer = "https://canvass-app.example/canvass";
    public const string TileUrl = "https://tile.openstreetmap.org/{z}/{x}/{y}.png";
    public const double OpeningMiles = 1.0;
    public const double FallbackMiles = 8.0;

    /// <summary>
    /// The zoom level that shows about this many miles across a view this wide,
    /// measured at the given latitude and kept between 3 and 18.
    /// </summary>
    public static int ZoomForWidthMiles(double latitude, double widthPixels, double miles)
    {
        // Width is floored at 64 pixels and the span at 0.1 mile, so tiny or zero inputs cannot
        // blow up the logarithm.
        double width = Math.Max(64, widthPixels);
        double span = miles < 0.1 ? 0.1 : miles;
        // Metres per pixel wanted: the span in metres divided by the view width.
        double metersAcross = span * 1609.344 / width;
        double lat = latitude;
        // Latitude is clamped to ±85 degrees, about the limit of the Web Mercator map, and the
        // cosine is floored so high latitudes stay finite.
        if (lat < -85) lat = -85;
        if (lat > 85) lat = 85;
        double cos = Math.Cos(lat * Math.PI / 180);
        if (cos < 0.01) cos = 0.01;
        // 156543.03392 is the standard metres-per-pixel at zoom 0 on the equator for 256-pixel Web
        // Mercator tiles. For latitude 0, 800 pixels and 1 mile: 1609.344/800 ≈ 2.012, and
        // log2(156543/2.012) ≈ 16.25, which rounds to 16.
        double zoom = Math.Log(156543.03392 * cos / metersAcross, 2);
        int rounded = (int)Math.Round(zoom);
        return rounded < 3 ? 3 : (rounded > 18 ? 18 : rounded);
    }

    /// <summary>
    /// Blank parts are dropped. For "1 Main", "Town", "ST", "12345" and a blank country the result
    /// is "1 Main, Town, ST 12345"; a missing city leaves "ST 12345" as the second part.
    /// </summary>
    public static string JoinAddress(string street, string city, string state, string zip, string country)
    {
        List<string> parts = new();
        Add(parts, street);
        string place = (city ?? string.Empty).Trim();
        string region = (state ?? string.Empty).Trim();
        string code = (zip ?? string.Empty).Trim();
        string tail = (region + " " + code).Trim();
        string second = place.Length == 0 ? tail : (tail.Length == 0 ? place : place + ", " + tail);
        Add(parts, second);
        Add(parts, country);
        return string.Join(", ", parts);
    }

    /// <summary>
    /// Builds the church's address from the ministry fields saved in the application settings.
    /// </summary>
    public static string ChurchAddress()
    {
        Properties.Settings settings = Properties.Settings.Default;
        return JoinAddress(settings.MinistryAddress, settings.MinistryCity,
            settings.MinistryStateProvince, settings.MinistryZipCode, settings.MinistryCountry);
    }

    /// <summary>
    /// True when the saved answer still belongs to this exact address and is a
    /// real place.
    /// </summary>
    public static bool CacheMatches(string query, string cachedQuery, double latitude, double longitude)
    {
        // Compares trimmed text, ignoring case, so extra spaces or a change of case still match;
        // an empty query never matches.
        string wanted = (query ?? string.Empty).Trim();
        string saved = (cachedQuery ?? string.Empty).Trim();
        if (wanted.Length == 0 || !string.Equals(wanted, saved, StringComparison.OrdinalIgnoreCase))
            return false;
        return IsPlace(latitude, longitude);
    }

    public static bool IsPlace(double latitude, double longitude)
    {
        // Exactly (0,0) is treated as no answer, because it is also the value of unset
        // coordinates.
        if (latitude == 0 && longitude == 0) return false;
        return latitude >= -90 && latitude <= 90 && longitude >= -180 && longitude <= 180;
    }

    /// <summary>
    /// Overwrites the saved map spot and saves the settings at once. A label is kept only for a
    /// non-exact spot and is cut to 200 characters and trimmed again.
    /// </summary>
    public static void Remember(string query, double latitude, double longitude,
        bool exact = true, string? placeLabel = null)
    {
        Properties.Settings settings = Properties.Settings.Default;
        settings.CanvassMapQuery = (query ?? string.Empty).Trim();
        settings.CanvassMapLatitude = latitude;
        settings.CanvassMapLongitude = longitude;
        settings.CanvassMapExact = exact;
        string label = exact ? string.Empty : (placeLabel ?? string.Empty).Trim();
        if (label.Length > 200) label = label.Substring(0, 200).Trim();
        settings.CanvassMapPlaceLabel = label;
        settings.Save();
    }

    /// <summary>
    /// Reads the first element of a JSON array whose "lat" and "lon" are numbers or numeric
    /// strings. Empty text, malformed JSON, an empty array or an unusable coordinate returns false.
    /// </summary>
    public static bool TryReadNominatim(string json, out double latitude, out double longitude)
    {
        latitude = 0;
        longitude = 0;
        if (string.IsNullOrWhiteSpace(json)) return false;
        try
        {
            using JsonDocument document = JsonDocument.Parse(json);
            if (document.RootElement.ValueKind != JsonValueKind.Array
                || document.RootElement.GetArrayLength() == 0) return false;
            JsonElement first = document.RootElement[0];
            if (!ReadCoord(first, "lat", out latitude) || !ReadCoord(first, "lon", out longitude))
                return false;
            return IsPlace(latitude, longitude);
        }
        catch (JsonException) { return false; }
    }

    /// <summary>
    /// Rows without both coordinates get no pin. Each pin's border color comes from its class or
    /// group owner, and its fill comes from the outreach steps and whether a member lives there.
    /// </summary>
    public static string PinsCommand(IEnumerable<CanvassStopRow>? stops, int selectedStreetId,
        string legendTitle, Func<int, int, string>? ownerName)
    {
        List<object> pins = new();
        // Unique owner pairs in the order first seen, with the name and color of each, for the
        // legend.
        List<(int ClassId, int GroupId, string Owner, string Color)> segments = new();
        if (stops != null)
            foreach (CanvassStopRow row in stops)
            {
                if (row == null || !row.Latitude.HasValue || !row.Longitude.HasValue) continue;
                string color = CanvassColors.Css(CanvassColors.ForOwner(row.ClassId, row.GroupId));
                pins.Add(new
                {
                    stop = row.StopId,
                    street = row.StreetId,
                    address = row.Street ?? string.Empty,
                    lat = row.Latitude.Value,
                    lng = row.Longitude.Value,
                    color,
                    fill = CanvassOutreach.FillColor(row.OutreachSteps, row.MemberHome)
                });
                bool seen = false;
                // Linear scan for a pair already listed; each class and group pair gets one legend
                // entry.
                foreach ((int classId, int groupId, _, _) in segments)
                    if (classId == row.ClassId && groupId == row.GroupId) { seen = true; break; }
                if (!seen)
                    segments.Add((row.ClassId, row.GroupId,
                        ownerName?.Invoke(row.ClassId, row.GroupId) ?? string.Empty, color));
            }
        // Legend order: owners, then each outreach step, then the fixed believer and member-home
        // entries.
        List<object> legend = new();
        foreach ((_, _, string owner, string color) in segments)
            legend.Add(new { label = owner, color });
        foreach (string step in CanvassOutreach.Steps)
            legend.Add(new { label = Strings.Get(CanvassOutreach.LabelKey(step)), color = CanvassOutreach.StepColor(step) });
        legend.Add(new { label = Strings.Get("Canvass_StepBeliever"), color = "#EC4899" });
        legend.Add(new { label = Strings.Get("Canvass_MemberLivesHere"), color = "#FACC15" });
        // Property names are serialized as written, so the page receives type, selected, title,
        // points and legend.
        string command = JsonSerializer.Serialize(new
        {
            type = "pins",
            selected = selectedStreetId,
            title = legendTitle,
            points = pins,
            legend
        });
        return command;
    }

    /// <summary>
    /// Accepts either a JSON number or a numeric string, and parses strings with the invariant
    /// culture so "41.5" reads the same under any locale.
    /// </summary>
    private static bool ReadCoord(JsonElement element, string name, out double value)
    {
        value = 0;
        if (!element.TryGetProperty(name, out JsonElement node)) return false;
        if (node.ValueKind == JsonValueKind.Number) return node.TryGetDouble(out value);
        return node.ValueKind == JsonValueKind.String
               && double.TryParse(node.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>
    /// Whitespace-only and null parts are skipped, so JoinAddress never writes empty segments
    /// between commas.
    /// </summary>
    private static void Add(List<string> parts, string? value)
    {
        string text = (value ?? string.Empty).Trim();
        if (text.Length > 0) parts.Add(text);
    }
}

/// <summary>One stop on the map, as a JSON row.</summary>
public sealed class CanvassNetworkRow
{
    [System.Text.Json.Serialization.JsonPropertyName("stop_id")]
    public int StopId { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("house_number")]
    public string HouseNumber { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("street")]
    public string Street { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("city")]
    public string City { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("zip")]
    public string Zip { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("lat")]
    public double? Latitude { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("lng")]
    public double? Longitude { get; set; }

    /// <summary>
    /// One key for each outreach mark, true when the stop's outreach text contains it.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("steps")]
    public Dictionary<string, bool> Steps { get; set; } = new();

    /// <summary>
    /// The visit date as yyyy-MM-dd, or empty when there was no visit.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("visited_on")]
    public string VisitedOn { get; set; } = string.Empty;

    /// <summary>
    /// A single-line address becomes number, street, city, and ZIP. The first
    /// segment after the street that holds no ZIP and is not a two-letter code
    /// becomes the city, so a trailing country code ("…, US") is skipped.
    /// </summary>
    public static CanvassNetworkRow From(int stopId, string addressLine, string streetName,
        double? lat, double? lng, string outreach, DateTime? visited)
    {
        // Trace of "12B Oak St, Town, ST 12345, US": the number is 12B and the street Oak St;
        // "Town" becomes the city; "ST 12345" gives the ZIP 12345; "US" is skipped.
        CanvassNetworkRow row = new() { StopId = stopId, Latitude = lat, Longitude = lng };
        string line = (addressLine ?? string.Empty).Trim();
        string[] segments = line.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        string firstLine = segments.Length > 0 ? segments[0] : string.Empty;
        System.Text.RegularExpressions.Match split = System.Text.RegularExpressions.Regex.Match(firstLine,
            @"^(\d+[A-Za-z]?(?:-\d+)?)\s+(.+)$");
        if (split.Success)
        {
            row.HouseNumber = split.Groups[1].Value;
            row.Street = split.Groups[2].Value;
        }
        else
            row.Street = firstLine;
        // A non-blank street name replaces the street read from the line.
        if (!string.IsNullOrWhiteSpace(streetName)) row.Street = streetName.Trim();
        for (int i = 1; i < segments.Length; i++)
        {
            // A later segment holding a ZIP overwrites an earlier one; only the five-digit part is
            // kept. The two-letter test is case-sensitive, so "us" could become a city.
            System.Text.RegularExpressions.Match zip = System.Text.RegularExpressions.Regex.Match(segments[i], @"\b(\d{5})(?:-\d{4})?\b");
            if (zip.Success)
                row.Zip = zip.Groups[1].Value;
            else if (row.City.Length == 0 && !System.Text.RegularExpressions.Regex.IsMatch(segments[i], @"^[A-Z]{2}$"))
                row.City = segments[i];
        }
        HashSet<string> marks = CanvassOutreach.Parse(outreach);
        foreach (string step in CanvassOutreach.Marks)
            row.Steps[step] = marks.Contains(step);
        row.VisitedOn = visited.HasValue ? visited.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : string.Empty;
        // The lengths are capped after all parsing, so a street name that replaced the parsed one
        // is capped too.
        row.HouseNumber = Cut(row.HouseNumber, 20);
        row.Street = Cut(row.Street, 120);
        row.City = Cut(row.City, 80);
        return row;
    }

    /// <summary>
    /// Keeps the first max characters.
    /// </summary>
    private static string Cut(string text, int max) => text.Length <= max ? text : text[..max];
}
