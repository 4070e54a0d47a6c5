namespace PrineZo;

/// <summary>The captions the membership mapping dropdown shows for each field.</summary>
public static class MembershipFieldNames
{
    /// <summary>Every field, Ignore first, in the order the dropdown lists them.</summary>
    public static IReadOnlyList<MembershipField> All { get; } =
        (MembershipField[])Enum.GetValues(typeof(MembershipField));

    public static string Caption(MembershipField field)
    {
        return field switch
        {
            MembershipField.Ignore => ImportMappingRule.SkipCaption,
            MembershipField.FirstName => "First name",
            MembershipField.LastName => "Last name",
            MembershipField.FullName => "Full name",
            MembershipField.CellPhone => "Cell phone",
            MembershipField.HomePhone => "Home phone",
            MembershipField.Email => "Email",
            MembershipField.Address => "Street address",
            MembershipField.City => "City",
            MembershipField.State => "State",
            MembershipField.Zip => "ZIP code",
            MembershipField.BirthDate => "Birth date",
            MembershipField.Anniversary => "Anniversary",
            MembershipField.MemberStatus => "Member status",
            MembershipField.Tags => "Tags",
            MembershipField.MemberSince => "Member since",
            MembershipField.Gender => "Gender",
            MembershipField.Household => "Household",
            MembershipField.Spouse => "Spouse",
            MembershipField.Children => "Children",
            MembershipField.Notes => "Notes",
            MembershipField.MiddleName => "Middle name",
            MembershipField.Apt => "Apartment",
            _ => field.ToString(),
        };
    }

    public static string ToolTip(MembershipField field)
    {
        return field switch
        {
            MembershipField.Ignore => "This column is not imported.",
            MembershipField.FullName => "One name per cell, such as \"Ann Lee\" or \"Lee, Ann\". Used when there are no first and last name columns.",
            MembershipField.HomePhone => "Saved on the household.",
            MembershipField.Address or MembershipField.Apt or MembershipField.City or MembershipField.State or MembershipField.Zip
                => "Saved on the household. People with the same address and last name are one household.",
            MembershipField.Anniversary => "Saved for the couple in the household.",
            MembershipField.MemberStatus => "Member, Yes or Active marks a church member. Visitor, No or Inactive does not.",
            MembershipField.MemberSince => "The date the person became a member.",
            MembershipField.Household => "Rows with the same household name or number are one household.",
            MembershipField.Spouse => "The spouse's name. The spouse is added to the same household.",
            MembershipField.Children => "Children's names, separated by commas or semicolons. Each is added to the household.",
            MembershipField.Tags => "Several tags can be separated by commas or semicolons.",
            _ => Caption(field) + " of the person.",
        };
    }

    /// <summary>A caption back to its field. A skip caption, a blank and anything unknown give Ignore.</summary>
    public static MembershipField ParseCaption(string? caption)
    {
        if (ImportMappingRule.IsSkip(caption)) return MembershipField.Ignore;
        foreach (MembershipField field in All)
        {
            if (string.Equals(Caption(field), (caption ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase)) return field;
        }
        return MembershipField.Ignore;
    }
}

/// <summary>
/// Guesses the membership field of every column from its header and sample values, through the
/// same scoring the other import types use.
/// </summary>
public static class MembershipColumnGuesser
{
    static readonly ImportTypeInfo Members = new ImportTypeInfo
    {
        Kind = ImportKind.Members,
        Title = "Members / People",
        CanImport = true,
        Fields = new[]
        {
            Field(MembershipField.Ignore, ImportValueKind.None, new string[0]),
            Field(MembershipField.FirstName, ImportValueKind.None, new[] { "first", "firstname", "fname", "given", "givenname" }),
            Field(MembershipField.LastName, ImportValueKind.None, new[] { "last", "lastname", "lname", "surname" }),
            Field(MembershipField.FullName, ImportValueKind.FullName, new[] { "fullname" }, "name", "membername"),
            Field(MembershipField.MiddleName, ImportValueKind.None, new[] { "middle", "middlename", "middleinitial", "mi" }),
            Field(MembershipField.CellPhone, ImportValueKind.Phone, new[] { "cell", "cellphone", "mobile", "mobilephone" }, "phone", "telephone"),
            Field(MembershipField.HomePhone, ImportValueKind.None, new[] { "homephone", "home", "landline" }),
            Field(MembershipField.Email, ImportValueKind.Email, new[] { "email", "emailaddress", "e-mail" }),
            Field(MembershipField.Address, ImportValueKind.None, new[] { "address", "street", "streetaddress", "address1", "addressline1" }, "mailingaddress"),
            Field(MembershipField.Apt, ImportValueKind.None, new[] { "apt", "apartment", "unit", "suite", "address2", "addressline2" }),
            Field(MembershipField.City, ImportValueKind.None, new[] { "city", "town" }),
            Field(MembershipField.State, ImportValueKind.None, new[] { "state", "province", "region", "st" }),
            Field(MembershipField.Zip, ImportValueKind.None, new[] { "zip", "zipcode", "postalcode", "postcode" }),
            Field(MembershipField.BirthDate, ImportValueKind.Date, new[] { "dob", "birthday", "birthdate", "dateofbirth" }),
            Field(MembershipField.Anniversary, ImportValueKind.None, new[] { "anniversary", "anniversarydate", "weddingdate", "weddinganniversary" }),
            Field(MembershipField.MemberStatus, ImportValueKind.None, new[] { "memberstatus", "status", "membershipstatus", "member" }),
            Field(MembershipField.MemberSince, ImportValueKind.None, new[] { "membersince", "datejoined", "joined", "joindate", "membershipdate" }),
            Field(MembershipField.Gender, ImportValueKind.None, new[] { "gender", "sex" }),
            Field(MembershipField.Household, ImportValueKind.None, new[] { "household", "family", "householdname", "familyname", "householdid", "familyid" }),
            Field(MembershipField.Spouse, ImportValueKind.None, new[] { "spouse", "spousename", "husband", "wife" }),
            Field(MembershipField.Children, ImportValueKind.None, new[] { "children", "kids", "childrennames" }),
            Field(MembershipField.Notes, ImportValueKind.None, new[] { "notes", "note", "comments", "comment" }, "memo"),
            Field(MembershipField.Tags, ImportValueKind.None, new[] { "tags", "tag", "groups", "categories" }),
        },
    };

    public static IReadOnlyList<MembershipColumnGuess> Guess(MembershipCsvFile file, IReadOnlyDictionary<string, MembershipField>? saved)
    {
        List<MembershipColumnGuess> guesses = new List<MembershipColumnGuess>();
        if (file == null) return guesses;

        Dictionary<string, string> savedIds = new Dictionary<string, string>(StringComparer.Ordinal);
        if (saved != null)
        {
            foreach (KeyValuePair<string, MembershipField> item in saved) savedIds[MembershipText.HeaderKey(item.Key)] = item.Value.ToString();
        }

        for (int column = 0; column < file.Headers.Count; column++)
        {
            List<string> samples = new List<string>();
            foreach (IReadOnlyList<string> row in file.Rows)
            {
                if (column >= row.Count) continue;
                string cell = row[column].Trim();
                if (cell.Length == 0 || samples.Contains(cell)) continue;
                samples.Add(cell);
                if (samples.Count >= 12) break;
            }

            string header = file.Headers[column];
            savedIds.TryGetValue(MembershipText.HeaderKey(header), out string? savedId);
            ImportColumnGuess guess = ImportColumnGuesser.GuessColumn(Members, header, samples, savedId);
            Enum.TryParse(guess.FieldId, out MembershipField field);
            guesses.Add(new MembershipColumnGuess
            {
                Header = guess.Header,
                Field = field,
                Confidence = guess.Confidence,
                Reason = guess.Reason,
                SampleText = guess.SampleText,
            });
        }
        return guesses;
    }

    static ImportFieldDefinition Field(MembershipField field, ImportValueKind kind, string[] strong, params string[] weak)
    {
        return new ImportFieldDefinition
        {
            Id = field.ToString(),
            Caption = MembershipFieldNames.Caption(field),
            ValueKind = kind,
            StrongHeaders = strong,
            WeakHeaders = weak,
        };
    }
}
