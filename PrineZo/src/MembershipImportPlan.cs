namespace PrineZo;

/// <summary>A person already on file, as the import screens compare against them.</summary>
public sealed class MembershipExistingPerson
{
    public int PersonId { get; init; }
    public int FamilyId { get; init; }
    public string FirstName { get; init; } = string.Empty;
    public string MiddleName { get; init; } = string.Empty;
    public string LastName { get; init; } = string.Empty;
    public string PreferredName { get; init; } = string.Empty;
    public string Email { get; init; } = string.Empty;
    public string CellPhone { get; init; } = string.Empty;
    public DateTime? BirthDate { get; init; }
}

/// <summary>One skipped or warned row, or an unused column, for the problems download.</summary>
public sealed class MembershipProblem
{
    public int SpreadsheetRow { get; init; }
    public string Name { get; init; } = string.Empty;
    public string Issue { get; init; } = string.Empty;
    public string Result { get; init; } = string.Empty;
}

/// <summary>One person the membership file names, and what the import does with them.</summary>
public sealed class MembershipPersonPlan
{
    public int SpreadsheetRow { get; init; }
    public string FirstName { get; init; } = string.Empty;
    public string MiddleName { get; init; } = string.Empty;
    public string LastName { get; init; } = string.Empty;
    public string DisplayName => (FirstName + " " + LastName).Trim().Length == 0 ? "(no name)" : (FirstName + " " + LastName).Trim();
    /// <summary>Head, Spouse, Child or Other.</summary>
    public string Role { get; set; } = "Head";
    public string Gender { get; init; } = string.Empty;
    public string MaritalStatus { get; init; } = string.Empty;
    public DateTime? BirthDate { get; init; }
    public string Email { get; init; } = string.Empty;
    public string CellPhone { get; init; } = string.Empty;
    public string Notes { get; init; } = string.Empty;
    /// <summary>Null when the file says nothing about membership.</summary>
    public bool? IsMember { get; init; }
    public DateTime? MemberSince { get; init; }
    public IReadOnlyList<string> Tags { get; init; } = Array.Empty<string>();
    public bool MissingName { get; init; }

    public int? MatchPersonId { get; init; }
    public int MatchFamilyId { get; init; }
    /// <summary>Same name as someone on file without a sure field to tell them apart.</summary>
    public bool PossibleDuplicate { get; init; }
    public DuplicateChoice Choice { get; set; }
    public bool Skip { get; set; }
    public string WhatHappens { get; set; } = string.Empty;
    public List<string> Warnings { get; } = new();
    public List<DuplicateFieldCompare> Compare { get; } = new();
}

/// <summary>One household of the file with the people in it.</summary>
public sealed class MembershipHouseholdPlan
{
    public string FamilyName { get; set; } = string.Empty;
    public string Address { get; set; } = string.Empty;
    public string ApartmentNumber { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public string Zip { get; set; } = string.Empty;
    public string HomePhone { get; set; } = string.Empty;
    public DateTime? Anniversary { get; set; }
    /// <summary>The family on file that a matched person already belongs to.</summary>
    public int? ExistingFamilyId { get; set; }
    public List<MembershipPersonPlan> People { get; } = new();
}

/// <summary>
/// Builds the membership import from one CSV file: groups people into households (by the
/// household column, else by the same address and last name), matches them against people on
/// file and keeps each match at Skip until staff choose otherwise.
/// </summary>
public sealed class MembershipImportPlan
{
    private const string MatchWarning = "This matches a person already on file.";
    private readonly List<MembershipProblem> _columnProblems = new();

    private MembershipImportPlan()
    {
    }

    public List<MembershipHouseholdPlan> Households { get; } = new();
    public IEnumerable<MembershipPersonPlan> People => Households.SelectMany(household => household.People);
    public List<MembershipProblem> Problems { get; } = new();
    public List<ImportTagChoice> TagChoices { get; } = new();
    public bool CreateTags { get; set; }

    public int PeopleToAdd => People.Count(person => !person.Skip && (!person.MatchPersonId.HasValue || person.Choice == DuplicateChoice.AddNew));
    public int PeopleToUpdate => People.Count(person => !person.Skip && person.MatchPersonId.HasValue && person.Choice is DuplicateChoice.FillBlanks or DuplicateChoice.Overwrite);
    public int PeopleToSkip => People.Count(person => person.Skip);

    /// <summary>
    /// The plan for one file. <paramref name="mapping"/> holds the field of each column; the first
    /// column mapped to a field is read and later ones are listed as problems. With
    /// <paramref name="updateMatches"/> a match starts at Fill blanks instead of Skip.
    /// </summary>
    public static MembershipImportPlan Build(MembershipCsvFile? file, IReadOnlyList<MembershipField> mapping,
        IReadOnlyList<MembershipExistingPerson>? existing, bool updateMatches, IReadOnlyList<string>? existingTags)
    {
        MembershipImportPlan plan = new MembershipImportPlan();
        if (file == null) return plan;
        mapping ??= Array.Empty<MembershipField>();
        existing ??= Array.Empty<MembershipExistingPerson>();

        Dictionary<MembershipField, int> column = new();
        List<string> tagIds = new();
        for (int i = 0; i < file.Headers.Count; i++)
        {
            MembershipField field = i < mapping.Count ? mapping[i] : MembershipField.Ignore;
            tagIds.Add(field == MembershipField.Tags ? "Tags" : "Ignore");
            if (field == MembershipField.Ignore || field == MembershipField.Tags) continue;
            if (column.ContainsKey(field))
            {
                plan._columnProblems.Add(new MembershipProblem
                {
                    SpreadsheetRow = 1,
                    Issue = "Another column is already mapped to " + MembershipFieldNames.Caption(field) + ". This column was not used.",
                    Result = "Ignored column",
                });
                continue;
            }
            column[field] = i;
        }
        IReadOnlyList<ImportTagColumn> tagColumns = ImportTagText.Columns(file.Headers, tagIds, file.Rows, id => id == "Tags");

        Dictionary<string, MembershipHouseholdPlan> byKey = new(StringComparer.Ordinal);
        for (int offset = 0; offset < file.Rows.Count; offset++)
        {
            int spreadsheetRow = offset + 2;
            IReadOnlyList<string> cells = file.Rows[offset];
            string Cell(MembershipField field) =>
                column.TryGetValue(field, out int index) && index < cells.Count ? (cells[index] ?? string.Empty).Trim() : string.Empty;

            List<string> warnings = new();
            string first = Cell(MembershipField.FirstName);
            string middle = Cell(MembershipField.MiddleName);
            string last = Cell(MembershipField.LastName);
            if (first.Length == 0 && last.Length == 0)
            {
                (first, string fullMiddle, last) = MembershipText.SplitFullName(Cell(MembershipField.FullName));
                if (middle.Length == 0) middle = fullMiddle;
            }
            string email = CleanEmail(Cell(MembershipField.Email), warnings);
            string cell = CleanPhone(Cell(MembershipField.CellPhone), "Cell phone", warnings);
            string home = CleanPhone(Cell(MembershipField.HomePhone), "Home phone", warnings);
            DateTime? birth = ReadDay(Cell(MembershipField.BirthDate), "Birth date", warnings);
            DateTime? anniversary = ReadDay(Cell(MembershipField.Anniversary), "Anniversary", warnings);
            DateTime? memberSince = null;
            string sinceText = Cell(MembershipField.MemberSince);
            if (sinceText.Length > 0)
            {
                if (ImportDates.TryParse(sinceText, out DateTime since)) memberSince = since.Date;
                else warnings.Add("Member since \"" + sinceText + "\" is not a date, so it was left blank.");
            }
            bool? isMember = ReadMember(Cell(MembershipField.MemberStatus), warnings);
            string gender = ReadGender(Cell(MembershipField.Gender), warnings);
            string address = Cell(MembershipField.Address);
            string apartment = Cell(MembershipField.Apt);
            string householdName = Cell(MembershipField.Household);

            // The household column groups people; without it, the same address and last name do.
            string key;
            if (householdName.Length > 0) key = "h:" + MembershipText.MatchKey(householdName);
            else if (MembershipText.MatchKey(address).Length > 0)
                key = "a:" + MembershipText.MatchKey(address) + "|" + MembershipText.MatchKey(apartment) + "|"
                      + MembershipText.MatchKey(Cell(MembershipField.Zip).Length > 0 ? Cell(MembershipField.Zip) : Cell(MembershipField.City))
                      + "|" + MembershipText.MatchKey(last);
            else key = "r:" + spreadsheetRow;

            if (!byKey.TryGetValue(key, out MembershipHouseholdPlan? household))
            {
                household = new MembershipHouseholdPlan
                {
                    FamilyName = householdName.Length > 0 && !householdName.All(char.IsDigit) ? householdName : last,
                };
                byKey[key] = household;
                plan.Households.Add(household);
            }
            // The first non-blank household value wins.
            if (household.FamilyName.Length == 0) household.FamilyName = last;
            if (household.Address.Length == 0) household.Address = address;
            if (household.ApartmentNumber.Length == 0) household.ApartmentNumber = apartment;
            if (household.City.Length == 0) household.City = Cell(MembershipField.City);
            if (household.State.Length == 0) household.State = Cell(MembershipField.State);
            if (household.Zip.Length == 0) household.Zip = Cell(MembershipField.Zip);
            if (household.HomePhone.Length == 0) household.HomePhone = home;
            household.Anniversary ??= anniversary;

            IReadOnlyList<string> tags = ImportTagText.Read(cells, tagColumns);
            MembershipPersonPlan person = MakePerson(spreadsheetRow, first, middle, last, gender, birth, email, cell,
                Cell(MembershipField.Notes), isMember, memberSince, tags, warnings, existing);
            person.Role = RoleFor(household, birth);
            household.People.Add(person);

            // A spouse or children named on the row join the same household, with the row's last
            // name when their own is not given.
            string spouse = Cell(MembershipField.Spouse);
            if (spouse.Length > 0)
            {
                (string spouseFirst, string spouseMiddle, string spouseLast) = MembershipText.SplitFullName(spouse);
                if (spouseLast.Length == 0) spouseLast = last;
                MembershipPersonPlan added = MakePerson(spreadsheetRow, spouseFirst, spouseMiddle, spouseLast, string.Empty, null,
                    string.Empty, string.Empty, string.Empty, null, null, Array.Empty<string>(), new List<string>(), existing);
                added.Role = household.People.Any(item => item.Role == "Spouse") ? "Other" : "Spouse";
                household.People.Add(added);
            }
            foreach (string child in MembershipText.SplitChildren(Cell(MembershipField.Children)))
            {
                (string childFirst, string childMiddle, string childLast) = MembershipText.SplitFullName(child);
                if (childLast.Length == 0) childLast = last;
                MembershipPersonPlan added = MakePerson(spreadsheetRow, childFirst, childMiddle, childLast, string.Empty, null,
                    string.Empty, string.Empty, string.Empty, null, null, Array.Empty<string>(), new List<string>(), existing);
                added.Role = "Child";
                household.People.Add(added);
            }
        }

        foreach (MembershipPersonPlan person in plan.People)
        {
            if (person.MatchPersonId.HasValue && updateMatches) person.Choice = DuplicateChoice.FillBlanks;
        }
        plan.TagChoices.AddRange(ImportTagResolver.Choices(plan.People.SelectMany(person => person.Tags), existingTags ?? Array.Empty<string>()));
        plan.Refresh();
        return plan;
    }

    /// <summary>Sets the choice of one matched person. A person with no match keeps Add.</summary>
    public void SetChoice(MembershipPersonPlan person, DuplicateChoice choice)
    {
        if (person == null || !person.MatchPersonId.HasValue) return;
        person.Choice = choice;
        Refresh();
    }

    /// <summary>Applies one choice to the given person and every matched person after them; null starts at the top.</summary>
    public void SetChoiceFrom(MembershipPersonPlan? start, DuplicateChoice choice)
    {
        bool applying = start == null;
        foreach (MembershipPersonPlan person in People)
        {
            if (!applying)
            {
                if (!ReferenceEquals(person, start)) continue;
                applying = true;
            }
            if (person.MatchPersonId.HasValue) person.Choice = choice;
        }
        Refresh();
    }

    private void Refresh()
    {
        foreach (MembershipHouseholdPlan household in Households)
        {
            household.ExistingFamilyId = null;
            foreach (MembershipPersonPlan person in household.People)
            {
                person.Warnings.RemoveAll(warning => warning.StartsWith(MatchWarning, StringComparison.Ordinal));
                if (person.MissingName)
                {
                    person.Skip = true;
                    person.WhatHappens = "Skipped";
                    continue;
                }
                if (person.MatchPersonId.HasValue)
                {
                    person.Skip = person.Choice == DuplicateChoice.Skip;
                    person.WhatHappens = DuplicateChoiceNames.WhatHappens(person.Choice);
                    person.Warnings.Add(MatchWarning + " " + DuplicateChoiceNames.WhatHappens(person.Choice) + ".");
                    // People who stay with their record keep the household they are in.
                    if (person.Choice != DuplicateChoice.AddNew && person.MatchFamilyId > 0 && household.ExistingFamilyId == null)
                        household.ExistingFamilyId = person.MatchFamilyId;
                    continue;
                }
                person.Skip = false;
                person.WhatHappens = person.Warnings.Count > 0 ? "Add with a warning" : "Add";
            }
        }

        Problems.Clear();
        Problems.AddRange(_columnProblems);
        foreach (MembershipPersonPlan person in People)
        {
            if (!person.Skip && person.Warnings.Count == 0) continue;
            Problems.Add(new MembershipProblem
            {
                SpreadsheetRow = person.SpreadsheetRow,
                Name = person.DisplayName,
                Issue = person.Warnings.Count == 0 ? person.WhatHappens : string.Join(" ", person.Warnings),
                Result = person.WhatHappens,
            });
        }
    }

    private static MembershipPersonPlan MakePerson(int spreadsheetRow, string first, string middle, string last, string gender,
        DateTime? birth, string email, string cell, string notes, bool? isMember, DateTime? memberSince,
        IReadOnlyList<string> tags, List<string> warnings, IReadOnlyList<MembershipExistingPerson> existing)
    {
        bool missingName = !PersonNameRules.IsComplete(first, last);
        if (missingName) warnings.Add(PersonNameRules.Message(first, last));

        ImportPersonHit? hit = missingName ? null : ImportPersonMatcher.Match(first, last, email, cell, birth, existing);
        bool possible = false;
        if (hit == null && !missingName)
        {
            string name = MembershipText.MatchKey(first) + "|" + MembershipText.MatchKey(last);
            possible = existing.Any(item => MembershipText.MatchKey(item.FirstName) + "|" + MembershipText.MatchKey(item.LastName) == name);
            if (possible) warnings.Add("Someone with this name is already on file. Nothing else matched, so this person is added.");
        }
        else if (hit != null && hit.Multiple)
        {
            warnings.Add("More than one person on file matches. The closest match is used.");
        }

        MembershipPersonPlan person = new MembershipPersonPlan
        {
            SpreadsheetRow = spreadsheetRow,
            FirstName = first,
            MiddleName = middle,
            LastName = last,
            Gender = gender,
            BirthDate = birth,
            Email = email,
            CellPhone = cell,
            Notes = notes,
            IsMember = isMember,
            MemberSince = memberSince,
            Tags = tags,
            MissingName = missingName,
            MatchPersonId = hit?.Person.PersonId,
            MatchFamilyId = hit?.Person.FamilyId ?? 0,
            PossibleDuplicate = possible,
        };
        person.Warnings.AddRange(warnings.Where(warning => !string.IsNullOrEmpty(warning)));
        if (hit != null)
        {
            person.Compare.Add(DuplicateFieldCompare.Make("First name", hit.Person.FirstName, first));
            person.Compare.Add(DuplicateFieldCompare.Make("Last name", hit.Person.LastName, last));
            person.Compare.Add(DuplicateFieldCompare.Make("Email", hit.Person.Email, email));
            person.Compare.Add(DuplicateFieldCompare.Make("Cell phone", hit.Person.CellPhone, cell));
            person.Compare.Add(DuplicateFieldCompare.Make("Birth date", CalendarDay.Format(hit.Person.BirthDate), CalendarDay.Format(birth)));
        }
        return person;
    }

    /// <summary>
    /// The first person of a household is its head; a later adult is the spouse when there is
    /// none yet; anyone under 18 is a child.
    /// </summary>
    private static string RoleFor(MembershipHouseholdPlan household, DateTime? birth)
    {
        if (household.People.Count == 0) return "Head";
        int? age = CalendarDay.Age(birth, DateTime.Today);
        if (age.HasValue && age.Value < 18) return "Child";
        return household.People.Any(person => person.Role == "Spouse") ? "Other" : "Spouse";
    }

    private static DateTime? ReadDay(string text, string label, List<string> warnings)
    {
        if (text.Length == 0) return null;
        if (MembershipText.TryParsePartialDate(text, out DateTime day)) return day.Date;
        warnings.Add(label + " \"" + text + "\" is not a date, so it was left blank.");
        return null;
    }

    private static bool? ReadMember(string text, List<string> warnings)
    {
        string key = MembershipText.HeaderKey(text);
        if (key.Length == 0) return null;
        if (key is "member" or "members" or "yes" or "y" or "x" or "true" or "1" or "active" or "activemember"
            or "fullmember" or "churchmember") return true;
        if (key is "no" or "n" or "false" or "0" or "inactive" or "inactivemember" or "visitor" or "guest"
            or "attender" or "regularattender" or "nonmember" or "former" or "formermember") return false;
        warnings.Add("Member status \"" + text + "\" is not clear, so membership was left as it is.");
        return null;
    }

    private static string ReadGender(string text, List<string> warnings)
    {
        string key = MembershipText.HeaderKey(text);
        if (key.Length == 0) return string.Empty;
        if (key is "m" or "male" or "man" or "boy") return "Male";
        if (key is "f" or "female" or "woman" or "girl") return "Female";
        warnings.Add("Gender \"" + text + "\" is not Male or Female, so it was left blank.");
        return string.Empty;
    }

    private static string CleanEmail(string value, List<string> warnings)
    {
        if (value.Length == 0) return string.Empty;
        if (!PersonValidator.TryValidateContact(string.Empty, value, out _))
        {
            warnings.Add("Email \"" + value + "\" is not valid, so it was left blank.");
            return string.Empty;
        }
        return value;
    }

    private static string CleanPhone(string value, string label, List<string> warnings)
    {
        if (value.Length == 0) return string.Empty;
        if (!PersonValidator.TryFormatPhone(value, out string formatted, out _))
        {
            warnings.Add(label + " \"" + value + "\" is not valid, so it was left blank.");
            return string.Empty;
        }
        return formatted;
    }
}
