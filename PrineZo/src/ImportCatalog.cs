/*
 * Defines the import types the mapping screen offers and, for each type, the fields a column can
 * be mapped to. Each field carries an id, the caption shown in the drop-downs, the kind of value
 * it expects, and header names that count as strong or weak matches. ImportColumnGuesser reads
 * these to guess a column, and ParseCaption turns a chosen caption back into an id. Type puts a
 * Skip field with id Ignore at the front of every type's list, ahead of the fields passed in. The
 * order of fields within a type matters, because the guesser takes the first field that fits.
 */
namespace PrineZo;

/// <summary>What a non-people import row can be matched on.</summary>
public sealed class ImportFieldDefinition
{
    /// <summary>
    /// The id is what mappings store and compare. ParseCaption maps a caption back to it.
    /// </summary>
    public string Id { get; init; } = string.Empty;
    /// <summary>
    /// Captions are matched without regard to case by ParseCaption, so two fields of one type with
    /// the same caption would resolve to the first.
    /// </summary>
    public string Caption { get; init; } = string.Empty;
    /// <summary>
    /// This lets the guesser match a column from its sample values alone. None means the field can
    /// only be found by its header name.
    /// </summary>
    public ImportValueKind ValueKind { get; init; } = ImportValueKind.None;

    /// <summary>Names that directly name this field.</summary>
    public string[] StrongHeaders { get; init; } = Array.Empty<string>();

    /// <summary>Names that should rank below an exact name.</summary>
    public string[] WeakHeaders { get; init; } = Array.Empty<string>();
}

/// <summary>The kinds the mapping screen can import, and the fields each one has.</summary>
public sealed class ImportTypeInfo
{
    /// <summary>
    /// Find looks types up by this value.
    /// </summary>
    public ImportKind Kind { get; init; }
    public string Title { get; init; } = string.Empty;

    /// <summary>Calendar events can come from an iCal file instead of a CSV export.</summary>
    public bool AcceptsCalendarFile { get; init; }

    /// <summary>Whether this type has a real import behind it today.</summary>
    public bool CanImport { get; init; }

    /// <summary>One plain sentence about where the rows go and what is matched.</summary>
    public string Note { get; init; } = string.Empty;

    /// <summary>
    /// For types built by ImportCatalog.Type, index 0 is always the Ignore field, and FindField
    /// falls back to that field.
    /// </summary>
    public IReadOnlyList<ImportFieldDefinition> Fields { get; init; } = Array.Empty<ImportFieldDefinition>();
}

/// <summary>
/// What the import screen offers, and what each choice really means.
/// The people fields are shared by every export that writes a row of people, so an
/// attendance file's First name is matched the same way a giving file's is.
/// </summary>
public static class ImportCatalog
{
    /// <summary>
    /// This is the caption of the Ignore field that Type adds to every type. The guesser also shows
    /// it for unmapped columns.
    /// </summary>
    public const string IgnoreCaption = "Skip this column";

    /// <summary>
    /// The third and fourth arguments of Type are canImport and acceptsCalendar. Only Calendar
    /// events accepts a calendar file, and only Sermon archive cannot be imported. Members gets no
    /// fields, so its list holds only the Skip field. Field order settles value-based guesses: in
    /// Children, Cell phone comes before Guardian phone, so a column of phone numbers with no
    /// header match is guessed as Cell phone.
    /// </summary>
    public static readonly IReadOnlyList<ImportTypeInfo> All = new[]
    {
        Type(ImportKind.Members, "Members / People", true, false,
            "People and households. A household column groups them. Otherwise the same address and last name are one household."),
        Type(ImportKind.Giving, "Giving history", true, false,
            "Gifts go to the offering batches, funds, and check numbers already used by offering. A fund that is not on file is added only when you confirm it on the preview.",
            GiftDate(), Amount(), Fund(), Method(), CheckNumber(), FirstName(), LastName(),
            FullName(), Email(), Phone(), BirthDate(), Notes(), Tags()),
        Type(ImportKind.Children, "Children and check-in", true, false,
            "Allergies, medical notes, and guardians are saved on the child and linked to a person already on file. That person's household is the family link. A class is linked only when that class is already on file.",
            FirstName(), LastName(), FullName(), BirthDate(), Email(), Phone(), Allergies(),
            Medical(), Guardian(), GuardianPhone(), GuardianEmail(), Relationship(),
            ClassName(), Household(), Tags()),
        Type(ImportKind.Groups, "Groups and classes", true, false,
            "Sunday School classes, the people enrolled in them, and the leaders. A class that is not on file yet is added. People must already be on file.",
            GroupName(), FirstName(), LastName(), FullName(), Role(), Email(), Phone(),
            BirthDate(), Tags()),
        Type(ImportKind.Serving, "Serving teams", true, false,
            "Serving teams and the people on them. A date places the person on that team. Without a date, only the team name is added.",
            Team(), FirstName(), LastName(), FullName(), ServeDate(), Email(), Phone(),
            BirthDate(), Notes(), Tags()),
        Type(ImportKind.Attendance, "Attendance history", true, false,
            "A person is recorded for a class, or as a visitor visit when no class is named. A headcount with no person is stored as the room count for that Sunday. It does not mark a worship roll as taken.",
            FirstName(), LastName(), FullName(), AttendDate(), ClassName(), ServiceName(),
            Headcount(), Present(), Email(), Phone(), BirthDate(), Tags()),
        Type(ImportKind.Calendar, "Calendar events", true, true,
            "Church events. Choose a CSV or an iCal file. An iCal file uses the standard event fields, and you can still check the mapping.",
            EventName(), Start(), End(), Location(), Description(), ContactName(), Email(), Phone()),
        Type(ImportKind.Sermons, "Sermon archive", false, false,
            "LorleVel™ has no sermon archive table. Sermon date, title, speaker, scripture, and a link stay with the sermon files and the sermon page. This type cannot be imported.")
    };

    /// <summary>
    /// This is a linear search. An unknown kind falls back to the first entry, Members / People,
    /// rather than returning null.
    /// </summary>
    public static ImportTypeInfo Find(ImportKind kind)
    {
        foreach (ImportTypeInfo type in All)
        {
            if (type.Kind == kind)
                return type;
        }
        return All[0];
    }

    /// <summary>The field id that belongs to a caption chosen in the drop-downs.</summary>
    public static string ParseCaption(ImportKind kind, string caption)
    {
        // Skip is checked first through ImportMappingRule.IsSkip. A caption that matches no field
        // of the type also maps to Ignore rather than failing.
        if (ImportMappingRule.IsSkip(caption))
            return "Ignore";
        foreach (ImportFieldDefinition field in Find(kind).Fields)
        {
            // The first field in list order with a matching caption wins.
            if (string.Equals(field.Caption, caption, StringComparison.OrdinalIgnoreCase))
                return field.Id;
        }
        return "Ignore";
    }

    /// <summary>
    /// A null fields argument and an empty one both give a type whose only field is Skip.
    /// </summary>
    static ImportTypeInfo Type(ImportKind kind, string title, bool canImport,
        bool acceptsCalendar, string note, params ImportFieldDefinition[]? fields)
    {
        // The Ignore entry goes first, so it is always at index 0.
        List<ImportFieldDefinition> list = new List<ImportFieldDefinition>
        {
            new ImportFieldDefinition
            {
                Id = "Ignore",
                Caption = IgnoreCaption,
            },
        };
        if (fields != null)
            list.AddRange(fields);
        return new ImportTypeInfo
        {
            Kind = kind,
            Title = title,
            CanImport = canImport,
            AcceptsCalendarFile = acceptsCalendar,
            Note = note,
            Fields = list,
        };
    }

    /// <summary>
    /// The strong names come in as one array, and any further arguments become the weak names. A
    /// null for either becomes an empty array, so the guesser can loop over them without checks.
    /// </summary>
    static ImportFieldDefinition Field(string id, string caption, ImportValueKind kind,
        string[] strong, params string[] weak)
    {
        return new ImportFieldDefinition
        {
            Id = id,
            Caption = caption,
            ValueKind = kind,
            StrongHeaders = strong ?? Array.Empty<string>(),
            WeakHeaders = weak ?? Array.Empty<string>(),
        };
    }

    static ImportFieldDefinition FirstName()
    {
        return Field("FirstName", "First name", ImportValueKind.None,
            new[] { "first", "firstname", "fname", "given", "givenname" });
    }

    static ImportFieldDefinition LastName()
    {
        return Field("LastName", "Last name", ImportValueKind.None,
            new[] { "last", "lastname", "lname", "surname" });
    }

    /// <summary>
    /// Name and membername are only weak matches here, so a header of Name ranks below any strong
    /// match in the same type.
    /// </summary>
    static ImportFieldDefinition FullName()
    {
        return Field("FullName", "Full name", ImportValueKind.FullName,
            new[] { "fullname" }, new[] { "name", "membername" });
    }

    static ImportFieldDefinition Email()
    {
        return Field("Email", "Email", ImportValueKind.Email,
            new[] { "email", "emailaddress", "e-mail" });
    }

    /// <summary>
    /// The id is CellPhone. Plain phone and telephone headers land here, while GuardianPhone only
    /// catches headers that name a guardian, parent or pickup.
    /// </summary>
    static ImportFieldDefinition Phone()
    {
        return Field("CellPhone", "Cell phone", ImportValueKind.Phone,
            new[] { "cell", "cellphone", "mobile", "mobilephone", "phone", "telephone" });
    }

    static ImportFieldDefinition BirthDate()
    {
        return Field("BirthDate", "Birth date", ImportValueKind.Date,
            new[] { "dob", "birthday", "birthdate", "dateofbirth" });
    }

    static ImportFieldDefinition Notes()
    {
        return Field("Notes", "Notes", ImportValueKind.None,
            new[] { "notes", "note", "comments", "comment" }, new[] { "memo" });
    }

    /// <summary>
    /// Date is a strong match here, so a header of Date in a giving file maps to Gift date at score
    /// 3.
    /// </summary>
    static ImportFieldDefinition GiftDate()
    {
        return Field("GiftDate", "Gift date", ImportValueKind.Date,
            new[] { "giftdate", "offeringdate", "donationdate", "givingdate", "contributiondate", "date" });
    }

    static ImportFieldDefinition Amount()
    {
        // With ValueKind Money, values like $1,250.00 can be matched to this field even without a
        // header match.
        return Field("Amount", "Amount", ImportValueKind.Money,
            new[] { "amount", "giftamount", "donationamount", "amt" }, new[] { "donation", "total" });
    }

    static ImportFieldDefinition Fund()
    {
        return Field("Fund", "Fund", ImportValueKind.None,
            new[] { "fund", "fundname", "designation" }, new[] { "account" });
    }

    /// <summary>
    /// Type is only a weak match, so any strong header match in the same type ranks above it.
    /// </summary>
    static ImportFieldDefinition Method()
    {
        return Field("Method", "Method", ImportValueKind.None,
            new[] { "method", "paymentmethod", "gifttype", "tendertype" }, new[] { "tender", "type" });
    }

    static ImportFieldDefinition CheckNumber()
    {
        return Field("CheckNumber", "Check number", ImportValueKind.None,
            new[] { "checknumber", "checkno", "chequenumber", "checknum" }, new[] { "check", "cheque" });
    }

    static ImportFieldDefinition Allergies()
    {
        return Field("Allergies", "Allergies", ImportValueKind.None,
            new[] { "allergies", "allergy" });
    }

    static ImportFieldDefinition Medical()
    {
        return Field("Medical", "Medical notes", ImportValueKind.None,
            new[] { "medical", "medicalnotes", "medicalnote" });
    }

    /// <summary>
    /// Guardian has the FullName kind, but it comes after Full name in the Children list, so
    /// name-like values with no header match go to Full name.
    /// </summary>
    static ImportFieldDefinition Guardian()
    {
        return Field("Guardian", "Guardian", ImportValueKind.FullName,
            new[] { "guardian", "parent", "authorizedpickup", "pickup" }, new[] { "pickupperson" });
    }

    static ImportFieldDefinition GuardianPhone()
    {
        return Field("GuardianPhone", "Guardian phone", ImportValueKind.Phone,
            new[] { "guardianphone", "parentphone", "pickupphone" });
    }

    static ImportFieldDefinition GuardianEmail()
    {
        return Field("GuardianEmail", "Guardian email", ImportValueKind.Email,
            new[] { "guardianemail", "parentemail" });
    }

    static ImportFieldDefinition Relationship()
    {
        return Field("Relationship", "Relationship", ImportValueKind.None,
            new[] { "relationship", "relation" });
    }

    /// <summary>
    /// Class is a strong match here and also in GroupName, but the two fields never share a type.
    /// In Attendance, group is only a weak match for Class.
    /// </summary>
    static ImportFieldDefinition ClassName()
    {
        return Field("ClassName", "Class", ImportValueKind.None,
            new[] { "class", "classname", "sunday school", "sundayschool", "sundayschoolclass" }, new[] { "group" });
    }

    static ImportFieldDefinition Household()
    {
        return Field("Household", "Household", ImportValueKind.None,
            new[] { "household", "householdname", "family", "familyname" });
    }

    static ImportFieldDefinition GroupName()
    {
        return Field("GroupName", "Group or class", ImportValueKind.None,
            new[] { "group", "groupname", "class", "classname", "sunday school", "sundayschool" });
    }

    /// <summary>
    /// The guesser also falls back to this field for columns whose values look like yes or X marks.
    /// </summary>
    static ImportFieldDefinition Tags()
    {
        return Field("Tags", "Tags", ImportValueKind.None,
            new[] { "tags", "tag", "labels", "label", "roles", "personroles", "membertags" });
    }

    static ImportFieldDefinition Role()
    {
        return Field("Role", "Role", ImportValueKind.None,
            new[] { "role", "memberrole", "position" }, new[] { "leader" });
    }

    /// <summary>
    /// Role is a weak match here. Serving has no Role field, so a Role header in a serving file
    /// maps to Team at score 2.
    /// </summary>
    static ImportFieldDefinition Team()
    {
        return Field("Team", "Team", ImportValueKind.None,
            new[] { "team", "teamname", "servingteam", "servingrole", "rolename" }, new[] { "role" });
    }

    static ImportFieldDefinition ServeDate()
    {
        return Field("ServeDate", "Serve date", ImportValueKind.Date,
            new[] { "servedate", "servingdate", "date" });
    }

    /// <summary>
    /// The caption is just Date, so ParseCaption maps a Date choice in Attendance to AttendDate.
    /// </summary>
    static ImportFieldDefinition AttendDate()
    {
        return Field("AttendDate", "Date", ImportValueKind.Date,
            new[] { "date", "attendancedate", "servicedate" });
    }

    static ImportFieldDefinition ServiceName()
    {
        return Field("ServiceName", "Service", ImportValueKind.None,
            new[] { "service", "servicename", "worship", "worshipservice" });
    }

    /// <summary>
    /// The kind is None, so a column of plain counts is matched only by its header.
    /// </summary>
    static ImportFieldDefinition Headcount()
    {
        return Field("Headcount", "Headcount", ImportValueKind.None,
            new[] { "headcount", "attendancecount", "count" }, new[] { "attendance" });
    }

    static ImportFieldDefinition Present()
    {
        return Field("Present", "Present", ImportValueKind.None,
            new[] { "present", "attended", "here" });
    }

    static ImportFieldDefinition EventName()
    {
        return Field("EventName", "Event name", ImportValueKind.None,
            new[] { "event", "eventname", "summary", "title" }, new[] { "name" });
    }

    /// <summary>
    /// Date is only a weak match here. Start comes before End in Calendar, so date-like values with
    /// no header match go to Starts.
    /// </summary>
    static ImportFieldDefinition Start()
    {
        return Field("Start", "Starts", ImportValueKind.Date,
            new[] { "start", "starts", "startdate", "dtstart" }, new[] { "date" });
    }

    static ImportFieldDefinition End()
    {
        return Field("End", "Ends", ImportValueKind.Date,
            new[] { "end", "ends", "enddate", "dtend" });
    }

    static ImportFieldDefinition Location()
    {
        return Field("Location", "Location", ImportValueKind.None,
            new[] { "location", "place", "where" }, new[] { "room" });
    }

    /// <summary>
    /// Notes is a weak match here, so a Notes header in a calendar file maps to Description at
    /// score 2.
    /// </summary>
    static ImportFieldDefinition Description()
    {
        return Field("Description", "Description", ImportValueKind.None,
            new[] { "description", "details" }, new[] { "notes" });
    }

    /// <summary>
    /// In Calendar this is the only field with the FullName kind, so name-like values go to
    /// Contact.
    /// </summary>
    static ImportFieldDefinition ContactName()
    {
        return Field("ContactName", "Contact", ImportValueKind.FullName,
            new[] { "contact", "contactname" });
    }
}
