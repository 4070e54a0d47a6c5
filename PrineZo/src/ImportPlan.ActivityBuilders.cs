/*
 * Turns one spreadsheet row into an ImportRowPlan for children, group membership, serving,
 * attendance or calendar events. Each builder reads cells through Cell and ReadPerson and stores
 * normalized text in row.Values under fixed keys. It sets MissingRequired from the fields that
 * kind cannot do without and sets KeyKind, which BuildKey later uses to build the duplicate key.
 * Warnings gathered before the row exists are kept in a local list and copied in first, so
 * cell-cleaning messages come before match messages. Person rows end with FinishPerson to link
 * someone on file, and RefreshAll, not these builders, decides whether a row is added or skipped.
 */
using System.Globalization;

namespace PrineZo;

public sealed partial class ImportPlan
{
    /// <summary>
    /// Builds a child row, grouped under its class or, when no class is given, under its household.
    /// A guardian named in the row is matched separately against the same people list by name,
    /// email and phone, with no birth date, and the guardian's id is stored as GuardianPersonId
    /// when a match is found.
    /// </summary>
    private static ImportRowPlan BuildChild(int spreadsheetRow, IReadOnlyList<string> cells, Dictionary<string, int> column, IReadOnlyList<MembershipExistingPerson> people)
    {
        List<string> warnings = new();
        ReadPerson(cells, column, out string first, out string last, out string email, out string phone, out DateTime? birth, warnings);
        // A child with a name part missing still yields a row, but MissingRequired below makes
        // RefreshAll skip it.
        if (first.Length == 0 || last.Length == 0) warnings.Add("A first and last name are required, so this child was skipped.");
        string className = Cell(cells, column, "ClassName");
        ImportRowPlan row = new()
        {
            SpreadsheetRow = spreadsheetRow,
            Group = className.Length == 0 ? Cell(cells, column, "Household") : className,
            Name = Display(first, last),
            Detail = "Child",
            RequiresPerson = true,
            HasPersonName = first.Length > 0 && last.Length > 0,
            MissingRequired = first.Length == 0 || last.Length == 0,
            KeyKind = "child"
        };
        row.Warnings.AddRange(warnings);
        row.Values["Allergies"] = Cell(cells, column, "Allergies");
        row.Values["Medical"] = Cell(cells, column, "Medical");
        row.Values["Guardian"] = Cell(cells, column, "Guardian");
        // Guardian contact values are cleaned the same way as the child's own, so an invalid phone
        // or email is stored blank with a warning on this row.
        row.Values["GuardianPhone"] = CleanPhone(Cell(cells, column, "GuardianPhone"), "Guardian phone", row.Warnings);
        row.Values["GuardianEmail"] = CleanEmail(Cell(cells, column, "GuardianEmail"), row.Warnings);
        row.Values["Relationship"] = Cell(cells, column, "Relationship");
        row.Values["ClassName"] = className;
        row.Values["Household"] = Cell(cells, column, "Household");
        row.Values["FirstName"] = first;
        row.Values["LastName"] = last;
        // A birth date whose year is known is stored as yyyy-MM-dd; otherwise CalendarDay.Format
        // supplies the stored text.
        if (birth.HasValue) row.Values["BirthDate"] = CalendarDay.YearKnown(birth) ? birth.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : CalendarDay.Format(birth);
        // The child is matched after Values is filled, and the guardian link below runs after
        // that, so the child's match warnings come before the guardian warning.
        FinishPerson(row, first, last, email, phone, birth, people);
        if (row.Values["Guardian"].Length > 0)
        {
            (string guardian, _, string guardianLast) = MembershipText.SplitFullName(row.Values["Guardian"]);
            ImportPersonHit? guardianMatch = ImportPersonMatcher.Match(guardian, guardianLast, row.Values["GuardianEmail"], row.Values["GuardianPhone"], null, people);
            if (guardianMatch == null) row.Warnings.Add("The guardian was saved by name and is not linked to a person.");
            else row.Values["GuardianPersonId"] = guardianMatch.Person.PersonId.ToString(CultureInfo.InvariantCulture);
        }
        return row;
    }

    /// <summary>
    /// Builds a group or class membership row. The role decides both Detail and KeyKind: a
    /// leader-like role gives "teacher" and anything else gives "enroll", so leading and belonging
    /// to the same group produce different duplicate keys.
    /// </summary>
    private static ImportRowPlan BuildGroup(int spreadsheetRow, IReadOnlyList<string> cells, Dictionary<string, int> column, IReadOnlyList<MembershipExistingPerson> people)
    {
        List<string> warnings = new();
        ReadPerson(cells, column, out string first, out string last, out string email, out string phone, out DateTime? birth, warnings);
        string group = Cell(cells, column, "GroupName");
        bool leader = IsLeader(Cell(cells, column, "Role"));
        if (group.Length == 0) warnings.Add("A class name is required, so this row was skipped.");
        if (first.Length == 0 || last.Length == 0) warnings.Add("A first and last name are required, so this person was skipped.");
        ImportRowPlan row = new()
        {
            SpreadsheetRow = spreadsheetRow,
            Group = group,
            Name = Display(first, last),
            Detail = leader ? "Leader" : "Member",
            RequiresPerson = true,
            HasPersonName = first.Length > 0 && last.Length > 0,
            MissingRequired = group.Length == 0 || first.Length == 0 || last.Length == 0,
            KeyKind = leader ? "teacher" : "enroll"
        };
        row.Warnings.AddRange(warnings);
        row.Values["GroupName"] = group;
        // Role is stored as one of two fixed words rather than the cell text, and that word is
        // what the duplicate compare shows.
        row.Values["Role"] = leader ? "Leader" : "Member";
        row.Values["FirstName"] = first;
        row.Values["LastName"] = last;
        FinishPerson(row, first, last, email, phone, birth, people);
        return row;
    }

    /// <summary>
    /// Builds a serving row. A person is placed on the team only when the date parses and both name
    /// parts are present. Otherwise the row becomes a team-only row keyed on the team name, with
    /// AllowWithoutPerson set so it is not skipped for lacking a person. Only a missing team name
    /// makes the row required-missing.
    /// </summary>
    private static ImportRowPlan BuildServing(int spreadsheetRow, IReadOnlyList<string> cells, Dictionary<string, int> column, IReadOnlyList<MembershipExistingPerson> people)
    {
        List<string> warnings = new();
        ReadPerson(cells, column, out string first, out string last, out string email, out string phone, out DateTime? birth, warnings);
        string team = Cell(cells, column, "Team");
        bool dated = ImportDates.TryParse(Cell(cells, column, "ServeDate"), out DateTime when);
        // A blank date is not a format error; this warning is only for text that fails to parse.
        if (Cell(cells, column, "ServeDate").Length > 0 && !dated) warnings.Add("The serving date is not a date, so this person was not placed on the team.");
        if (team.Length == 0) warnings.Add("A team name is required, so this row was skipped.");
        // For example, with a team and a full name but a blank date, placed is false, Detail
        // becomes "Team only", KeyKind becomes "team", and the warning below says the team is
        // still added.
        bool placed = dated && first.Length > 0 && last.Length > 0;
        if (team.Length > 0 && !dated) warnings.Add("A serving date is required to place this person on the team. The team name is still added.");
        ImportRowPlan row = new()
        {
            SpreadsheetRow = spreadsheetRow,
            Group = team,
            Name = Display(first, last),
            Detail = dated ? when.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : "Team only",
            RequiresPerson = placed,
            AllowWithoutPerson = !placed,
            HasPersonName = first.Length > 0 && last.Length > 0,
            MissingRequired = team.Length == 0,
            KeyKind = placed ? "serve" : "team"
        };
        row.Warnings.AddRange(warnings);
        row.Values["Team"] = team;
        row.Values["ServeDate"] = dated ? when.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : string.Empty;
        row.Values["Notes"] = Cell(cells, column, "Notes");
        row.Values["FirstName"] = first;
        row.Values["LastName"] = last;
        FinishPerson(row, first, last, email, phone, birth, people);
        return row;
    }

    /// <summary>
    /// Builds one attendance row of four kinds. A row without a full name but with a headcount
    /// becomes a headcount total for its service. A named row is class attendance when a class is
    /// given, worship when only a service is given, and a visit when neither is given.
    /// </summary>
    private static ImportRowPlan BuildAttendance(int spreadsheetRow, IReadOnlyList<string> cells, Dictionary<string, int> column, IReadOnlyList<MembershipExistingPerson> people)
    {
        List<string> warnings = new();
        ReadPerson(cells, column, out string first, out string last, out string email, out string phone, out DateTime? birth, warnings);
        string headcount = Cell(cells, column, "Headcount");
        string className = Cell(cells, column, "ClassName");
        string service = Cell(cells, column, "ServiceName");
        bool dated = ImportDates.TryParse(Cell(cells, column, "AttendDate"), out DateTime when);
        bool named = first.Length > 0 && last.Length > 0;
        // This path returns before FinishPerson because a headcount has no person; its only
        // required value is a date that parses.
        if (!named && headcount.Length > 0)
        {
            ImportRowPlan total = new()
            {
                SpreadsheetRow = spreadsheetRow,
                Group = service.Length == 0 ? "Headcount" : service,
                Name = "Headcount " + headcount,
                Detail = headcount,
                RequiresPerson = false,
                AllowWithoutPerson = true,
                MissingRequired = !dated,
                KeyKind = "headcount"
            };
            if (!dated) total.Warnings.Add("The date is missing or not a date, so this row was skipped.");
            total.Values["Headcount"] = headcount;
            total.Values["ServiceName"] = service;
            total.Values["AttendDate"] = dated ? when.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : string.Empty;
            return total;
        }
        if (!named) warnings.Add("A first and last name are required, so this row was skipped.");
        if (!dated) warnings.Add("The date is missing or not a date, so this row was skipped.");
        // ClassName takes precedence over ServiceName: with both filled, the row is class
        // attendance, and the service is stored but not part of the key.
        bool classRow = className.Length > 0;
        bool worshipRow = !classRow && service.Length > 0;
        ImportRowPlan row = new()
        {
            SpreadsheetRow = spreadsheetRow,
            Group = classRow ? className : service,
            Name = Display(first, last),
            Detail = classRow ? "Class" : worshipRow ? "Worship" : "Visit",
            RequiresPerson = true,
            HasPersonName = named,
            MissingRequired = !named || !dated,
            KeyKind = classRow ? "classattend" : worshipRow ? "worship" : "visit"
        };
        row.Warnings.AddRange(warnings);
        row.Values["ClassName"] = className;
        row.Values["ServiceName"] = service;
        row.Values["Headcount"] = headcount;
        row.Values["AttendDate"] = dated ? when.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : string.Empty;
        // Any value IsAbsent does not recognize counts as present, so Present is always "0" or
        // "1".
        row.Values["Present"] = IsAbsent(Cell(cells, column, "Present")) ? "0" : "1";
        row.Values["FirstName"] = first;
        row.Values["LastName"] = last;
        FinishPerson(row, first, last, email, phone, birth, people);
        return row;
    }

    /// <summary>
    /// Builds a calendar event row. The name and a parseable start are required, and an end that
    /// does not parse is blanked with a warning. The contact person is optional: the row never
    /// needs a person, and the ContactName, Email and CellPhone columns are used only to link
    /// someone already on file.
    /// </summary>
    private static ImportRowPlan BuildEvent(int spreadsheetRow, IReadOnlyList<string> cells, Dictionary<string, int> column, IReadOnlyList<MembershipExistingPerson> people)
    {
        List<string> warnings = new();
        string name = Cell(cells, column, "EventName");
        bool starts = ImportDates.TryParse(Cell(cells, column, "Start"), out DateTime when);
        bool ends = ImportDates.TryParse(Cell(cells, column, "End"), out DateTime until);
        if (name.Length == 0) warnings.Add("An event name is required, so this row was skipped.");
        if (!starts) warnings.Add("A start date is required, so this row was skipped.");
        if (Cell(cells, column, "End").Length > 0 && !ends) warnings.Add("The end date is not a date, so it was left blank.");
        string contact = Cell(cells, column, "ContactName");
        (string contactFirst, _, string contactLast) = MembershipText.SplitFullName(contact);
        // A contact cell that contains '@' and yields no first name is treated as giving no name
        // at all.
        if (contact.Length > 0 && contact.IndexOf('@') >= 0 && contactFirst.Length == 0)
        {
            contactFirst = string.Empty;
            contactLast = string.Empty;
        }
        ImportRowPlan row = new()
        {
            SpreadsheetRow = spreadsheetRow,
            Group = Cell(cells, column, "Location"),
            Name = name.Length == 0 ? "(no name)" : name,
            Detail = starts ? when.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) : string.Empty,
            RequiresPerson = false,
            AllowWithoutPerson = true,
            HasPersonName = contactFirst.Length > 0 && contactLast.Length > 0,
            MissingRequired = name.Length == 0 || !starts,
            KeyKind = "event"
        };
        row.Warnings.AddRange(warnings);
        row.Values["EventName"] = name;
        row.Values["Start"] = starts ? when.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) : string.Empty;
        row.Values["End"] = ends ? until.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) : string.Empty;
        row.Values["Location"] = Cell(cells, column, "Location");
        row.Values["Description"] = Cell(cells, column, "Description");
        row.Values["Email"] = CleanEmail(Cell(cells, column, "Email"), row.Warnings);
        row.Values["FirstName"] = contactFirst;
        row.Values["LastName"] = contactLast;
        FinishPerson(
            row,
            contactFirst,
            contactLast,
            row.Values["Email"],
            CleanPhone(Cell(cells, column, "CellPhone"), "Phone", row.Warnings),
            null,
            people);
        // This warning is added alongside any FinishPerson warning, so the reviewer sees that the
        // event is kept even without a linked contact.
        if (contact.Length > 0 && !row.MatchPersonId.HasValue)
            row.Warnings.Add("No person on file matches the contact. The event is still added.");
        return row;
    }

    /// <summary>Links a row to a person already on file and turns the match into a warning the reviewer can see before saving.</summary>
    private static void FinishPerson(ImportRowPlan row, string first, string last, string email, string phone, DateTime? birth, IReadOnlyList<MembershipExistingPerson> people)
    {
        // With no people list there is nothing to match, so the row gets no link and no match
        // warning.
        if (people == null) return;
        ImportPersonHit? hit = ImportPersonMatcher.Match(first, last, email, phone, birth, people);
        if (hit == null)
        {
            // The no-match warning is added only when a full name was given and the row can take a
            // person at all.
            if (row.HasPersonName && (row.RequiresPerson || row.AllowWithoutPerson))
                row.Warnings.Add("No person on file matches this name. Choose the person from the list.");
            return;
        }
        // The family id is kept with the match and passed to the household check below.
        row.MatchPersonId = hit.Person.PersonId;
        row.MatchFamilyId = hit.Person.FamilyId;
        row.MatchReason = hit.Reason;
        if (hit.Multiple) row.Warnings.Add("More than one person already matches this name. The closest match was used.");
        // The match reason itself becomes a warning, so the reviewer sees why the person was
        // linked; ApplyPersonPick later removes some of these by their opening words.
        row.Warnings.Add(hit.Reason + ".");
        if (ImportRowHousehold.KindNeedsHouseholdWarning(row, hit.Person.FamilyId))
            row.Warnings.Add("That person is not in a household yet.");
    }
}
