/*
 * Holds the import plan for one spreadsheet and keeps each row's action current. Build maps
 * columns to field ids, has a kind-specific builder turn each data row into an ImportRowPlan, and
 * constructs the plan; the constructor loads the known-name and existing-key sets and then runs
 * RefreshAll. RefreshAll decides Add, Skip or a duplicate action, builds duplicate keys and
 * comparisons, gathers new funds and rebuilds Problems. SetCreateMissingFunds, SetChoice,
 * SetChoiceFrom and ApplyPersonPick each change one input and then call RefreshAll again. Warnings
 * managed here are found and removed by their opening words, so those texts must stay in step with
 * the code that matches them.
 */
using System.Globalization;

namespace PrineZo;

/// <summary>Builds an import plan from one spreadsheet and the field each column uses.</summary>
public sealed partial class ImportPlan
{
    /// <summary>
    /// RefreshAll adds this when a gift's fund is new and adding funds is off; Replace removes it
    /// by exact text once the fund may be added.
    /// </summary>
    public const string FundNeedsConfirmation = "This fund is not on file. Confirm adding it before this gift is imported.";

    private readonly ImportContext _context;
    /// <summary>
    /// Match keys of names already on file; fund, class and group names are all checked against
    /// this one set.
    /// </summary>
    private readonly HashSet<string> _known;
    /// <summary>
    /// Duplicate keys already on file; a row whose key is in this set is a duplicate even if it is
    /// the only such row in the spreadsheet.
    /// </summary>
    private readonly HashSet<string> _existingKeys;

    /// <summary>
    /// A null context is replaced by a default one. Empty match keys are left out of the known set,
    /// so a blank name never counts as known. RefreshAll runs last, so a new plan already has
    /// actions and problems.
    /// </summary>
    private ImportPlan(ImportKind kind, ImportContext context, List<ImportRowPlan> rows)
    {
        Kind = kind;
        _context = context ?? new ImportContext();
        Rows = rows;
        _known = new HashSet<string>(StringComparer.Ordinal);
        foreach (string name in _context.KnownNames)
        {
            string key = MembershipText.MatchKey(name);
            if (key.Length > 0) _known.Add(key);
        }
        _existingKeys = new HashSet<string>(_context.DuplicateKeys ?? System.Array.Empty<string>(), StringComparer.Ordinal);
        RefreshAll();
    }

    public ImportKind Kind { get; }
    public List<ImportRowPlan> Rows { get; }

    /// <summary>Rows that are skipped or carry warnings, and columns that were not used.</summary>
    public List<MembershipProblem> Problems { get; } = new();

    /// <summary>Funds and groups the spreadsheet names that are not on file yet.</summary>
    public IReadOnlyList<string> NewFunds { get; private set; } = System.Array.Empty<string>();

    /// <summary>What to do when a row matches a record already on file.</summary>
    public bool UpdateMatches => _context.UpdateMatches;

    /// <summary>Whether a gift in a fund that is not on file may add the fund.</summary>
    public bool CreateMissingFunds => _context.CreateMissingFunds;

    /// <summary>Tags found in the spreadsheet, with a note on whether the tag is on file or would be added.</summary>
    public List<ImportTagChoice> TagChoices { get; } = new();

    /// <summary>Whether tags that are not on file yet are added.</summary>
    public bool CreateTags { get; set; }

    /// <summary>
    /// These counts read Action as set by the last RefreshAll; a duplicate whose choice is AddNew
    /// counts as an add.
    /// </summary>
    public int ToAdd => Rows.Count(row => row.Action == "Add");
    public int ToUpdate => Rows.Count(row => row.Action is "FillBlanks" or "Overwrite" or "Update");
    public int ToSkip => Rows.Count(row => row.Action == "Skip");

    /// <summary>Builds the plan. A column mapped to a field that another column already uses is not read and is listed as a problem.</summary>
    public static ImportPlan Build(ImportKind kind, MembershipCsvFile? file, IReadOnlyList<string> fieldIds, ImportContext? context)
    {
        // A null context becomes a default one, so the builders below can read context.People
        // without a null check.
        context ??= new ImportContext();
        List<ImportRowPlan> rows = new();
        // Sermons, and any kind the catalog marks as not importable, give a plan with one blocked
        // row carrying the sermon archive note; RefreshAll marks that row "Not imported".
        if (kind == ImportKind.Sermons || !ImportCatalog.Find(kind).CanImport)
        {
            rows.Add(new ImportRowPlan
            {
                SpreadsheetRow = 0,
                Name = "Sermon archive",
                Blocked = true,
                Warnings = { ImportCatalog.Find(ImportKind.Sermons).Note }
            });
            return new ImportPlan(kind, context, rows);
        }
        // With no file the plan has no rows but is still a working plan.
        if (file == null) return new ImportPlan(kind, context, rows);

        Dictionary<string, int> column = new(StringComparer.Ordinal);
        List<string> ignored = new();
        List<string> effectiveIds = new();
        // This pass hides every mapping except Tags, so tag columns are found only from columns
        // mapped to Tags; a header with no matching field id counts as Ignore.
        for (int i = 0; i < file.Headers.Count; i++)
        {
            string id = i < fieldIds.Count ? fieldIds[i] ?? "Ignore" : "Ignore";
            effectiveIds.Add(id == "Tags" ? "Tags" : "Ignore");
        }
        IReadOnlyList<ImportTagColumn> tagColumns = ImportTagText.Columns(file.Headers, effectiveIds, file.Rows, id => id == "Tags");
        // The first column mapped to a field wins, and later columns mapped to the same field are
        // listed as ignored. Tags columns never enter this map because tags are read separately.
        for (int i = 0; i < fieldIds.Count; i++)
        {
            string id = fieldIds[i] ?? "Ignore";
            if (id == "Ignore" || id == "Tags") continue;
            if (column.ContainsKey(id))
            {
                ignored.Add("Another column is already mapped to " + Caption(kind, id) + ". This column was not used.");
                continue;
            }
            column[id] = i;
        }

        for (int offset = 0; offset < file.Rows.Count; offset++)
        {
            // Data rows start at spreadsheet row 2 because row 1 holds the headers: offset 0 is
            // row 2, and ignored-column problems use row 1.
            int spreadsheetRow = offset + 2;
            IReadOnlyList<string> cells = file.Rows[offset];
            // A kind without a builder gives null, and no row is added for it.
            ImportRowPlan? row = kind switch
            {
                ImportKind.Giving => BuildGiving(spreadsheetRow, cells, column, context.People),
                ImportKind.Children => BuildChild(spreadsheetRow, cells, column, context.People),
                ImportKind.Groups => BuildGroup(spreadsheetRow, cells, column, context.People),
                ImportKind.Serving => BuildServing(spreadsheetRow, cells, column, context.People),
                ImportKind.Attendance => BuildAttendance(spreadsheetRow, cells, column, context.People),
                ImportKind.Calendar => BuildEvent(spreadsheetRow, cells, column, context.People),
                _ => null
            };
            if (row != null)
            {
                row.Tags.AddRange(ImportTagText.Read(cells, tagColumns));
                rows.Add(row);
            }
        }

        ImportPlan result = new(kind, context, rows);
        // Tag choices are built once from the tags of all rows; RefreshAll does not change them.
        result.TagChoices.AddRange(ImportTagResolver.Choices(rows.SelectMany(row => row.Tags), context.ExistingTags));
        // Each issue is inserted at index 0, so ignored-column problems come before row problems,
        // in the reverse of their column order; RefreshAll keeps them.
        foreach (string issue in ignored)
            result.Problems.Insert(0, new MembershipProblem { SpreadsheetRow = 1, Name = string.Empty, Issue = issue, Result = "Ignored column" });
        return result;
    }

    /// <summary>
    /// Turning fund creation on lets gifts with new funds be added instead of skipped; the flag is
    /// stored in the shared context.
    /// </summary>
    public void SetCreateMissingFunds(bool create)
    {
        _context.CreateMissingFunds = create;
        RefreshAll();
    }

    public void SetChoice(ImportRowPlan row, DuplicateChoice choice)
    {
        // Only rows that RefreshAll marked as duplicates take a choice; for any other row the call
        // does nothing, not even a refresh.
        if (row == null || !row.IsDuplicate) return;
        row.Choice = choice;
        RefreshAll();
    }

    /// <summary>Applies one choice to the selected row and every row after it, so skipping the rest of a run is one setting.</summary>
    public void SetChoiceFrom(ImportRowPlan? start, DuplicateChoice choice)
    {
        // With a null start every duplicate row is changed. Rows before start are passed over, and
        // if start is not in Rows, no row changes but the plan is still refreshed.
        bool beginning = start == null;
        foreach (ImportRowPlan row in Rows)
        {
            if (!beginning)
            {
                if (!ReferenceEquals(row, start)) continue;
                beginning = true;
            }
            if (row.IsDuplicate) row.Choice = choice;
        }
        RefreshAll();
    }

    /// <summary>Links a row to the person the reviewer chose, or clears the link. Passing null places the row without a person.</summary>
    public void ApplyPersonPick(ImportRowPlan row, int? personId)
    {
        if (row == null) return;
        // Put the row back to no person before working out the result, so choosing one
        // name after rejecting another never leaves both warnings on the same row.
        row.Warnings.RemoveAll(warning => warning.StartsWith("No person on file matches", StringComparison.Ordinal)
            || warning.StartsWith("Chosen from the people", StringComparison.Ordinal)
            || warning.StartsWith("Same name and ", StringComparison.Ordinal)
            || warning.StartsWith("More than one person", StringComparison.Ordinal));
        // An id of zero or less counts as no pick. An id not found in People still links the row,
        // but with no family id.
        if (personId.HasValue && personId.Value > 0)
        {
            MembershipExistingPerson? picked = _context.People.FirstOrDefault(item => item.PersonId == personId.Value);
            row.MatchPersonId = personId.Value;
            row.MatchFamilyId = picked?.FamilyId;
            row.MatchReason = "Chosen from the people already on file.";
            row.Warnings.Add(row.MatchReason);
            // Only children rows get the household warning here.
            if (picked != null && picked.FamilyId <= 0 && Kind == ImportKind.Children) row.Warnings.Add("That person is not in a household yet.");
        }
        else
        {
            row.MatchPersonId = null;
            row.MatchFamilyId = null;
            row.MatchReason = string.Empty;
            if (row.HasPersonName) row.Warnings.Add("No person on file matches this name. Choose the person from the list.");
        }
        RefreshAll();
    }

    /// <summary>
    /// Accepts an optional leading dollar sign and comma thousands separators in the invariant
    /// culture, and rejects negatives. For example, "$1,250.50" becomes 1250.50, while "-5" parses
    /// but returns false with amount left at -5.
    /// </summary>
    public static bool TryParseAmount(string? value, out decimal amount)
    {
        amount = 0m;
        string text = (value ?? string.Empty).Trim();
        if (text.StartsWith("$", StringComparison.Ordinal)) text = text[1..].Trim();
        text = text.Replace(",", string.Empty);
        if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out amount)) return false;
        return amount >= 0m;
    }

    /// <summary>
    /// Maps the HeaderKey form of the method cell to one of four stored methods. A blank method
    /// becomes Check when a check number is present and NamedCash otherwise. Any other text becomes
    /// NamedCash with a warning starting "That method", which BuildGiving looks for so it can copy
    /// the text into the notes.
    /// </summary>
    public static string NormalizeMethod(string? value, string? checkNumber, out string warning)
    {
        warning = string.Empty;
        string key = MembershipText.HeaderKey(value);
        if (key == "check" || key == "cheque" || key == "ck") return "Check";
        if (key == "loosecash" || key == "loose" || key == "plate" || key == "cashplate") return "LooseCash";
        if (key == "tithely") return "Tithely";
        if (key == "cash" || key == "namedcash") return "NamedCash";
        if (key.Length == 0)
        {
            if (!string.IsNullOrWhiteSpace(checkNumber))
            {
                warning = "No method was given. A check number was found, so the gift is saved as a check.";
                return "Check";
            }
            warning = "No method was given, so the gift is saved as cash with a name.";
            return "NamedCash";
        }
        warning = "That method is kept in the notes. The gift is saved as cash with a name.";
        return "NamedCash";
    }

    /// <summary>Combines date, amount, person or name, fund, check number and method into the key used to spot a gift that was entered twice.</summary>
    public static string GivingFingerprint(DateTime date, decimal amount, string? personOrName, string? fund, string? checkNumber, string? method)
    {
        // Fund and check number go through MatchKey, while the person or name and the method are
        // used as given; the amount is always written with two decimals, so 25 becomes "25.00".
        string text = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
            + "|" + amount.ToString("0.00", CultureInfo.InvariantCulture)
            + "|" + (personOrName ?? string.Empty)
            + "|" + MembershipText.MatchKey(fund)
            + "|" + MembershipText.MatchKey(checkNumber)
            + "|" + (method ?? string.Empty);
        // SHA-256 gives a fixed 64-character lowercase hex key whatever the input length.
        byte[] bytes = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(text));
        return Convert.ToHexString(bytes).ToLowerInvariant();
    }

    /// <summary>Combines a gift's fingerprint with the exact spreadsheet row so two rows carrying no distinguishing value stay separate.</summary>
    public static string NewGivingFingerprint(string? fingerprint, int spreadsheetRow)
    {
        // The "|new|" part and the row number make a key that differs from the plain fingerprint
        // and from that of every other row.
        string text = (fingerprint ?? string.Empty) + "|new|" + spreadsheetRow.ToString(CultureInfo.InvariantCulture);
        byte[] bytes = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(text));
        return Convert.ToHexString(bytes).ToLowerInvariant();
    }

    /// <summary>Applies the duplicate list, the known fields and the chosen actions to every row. Run whenever the context or a choice changes.</summary>
    private void RefreshAll()
    {
        // seen holds the keys of rows already walked in this pass, and seenFields holds the values
        // of the first row with each key. Both start empty on every run, so the result depends
        // only on row order and the current inputs.
        HashSet<string> seen = new(StringComparer.Ordinal);
        Dictionary<string, Dictionary<string, string>> seenFields = new(StringComparer.Ordinal);
        List<string> newFunds = new();

        foreach (ImportRowPlan row in Rows)
        {
            // Per-row results are reset first, so a row that took a different path on an earlier
            // run keeps no stale flags.
            row.FundIsNew = false;
            row.IsDuplicate = false;
            row.Compare.Clear();
            if (row.Blocked)
            {
                row.Action = "Skip";
                row.WhatHappens = "Not imported";
                row.NeedsPersonPick = false;
                continue;
            }
            // Rows missing a required field are skipped before any duplicate check and never enter
            // seen.
            if (row.MissingRequired)
            {
                row.Action = "Skip";
                row.WhatHappens = "Skipped";
                row.NeedsPersonPick = row.HasPersonName && !row.MatchPersonId.HasValue;
                continue;
            }

            // Whether a class is on file decides the warning. It is recomputed here so
            // reading the file again with a different mapping cannot keep a stale answer.
            if (Kind == ImportKind.Children)
            {
                // ClassLinked is set to "0" or "1" when a class is named and left unchanged
                // otherwise.
                string className = Value(row, "ClassName");
                row.Warnings.RemoveAll(item => item.StartsWith("That class is not on file", StringComparison.Ordinal) || item.StartsWith("A class is linked only", StringComparison.Ordinal));
                if (className.Length > 0 && !_known.Contains(MembershipText.MatchKey(className)))
                {
                    row.Warnings.Add("That class is not on file, so it was not linked.");
                    row.Values["ClassLinked"] = "0";
                }
                else if (className.Length > 0) row.Values["ClassLinked"] = "1";
            }
            if (Kind == ImportKind.Attendance || Kind == ImportKind.Groups)
            {
                string name = Value(row, Kind == ImportKind.Groups ? "GroupName" : "ClassName");
                row.Warnings.RemoveAll(item => item.StartsWith("This class is not on file yet", StringComparison.Ordinal));
                if (name.Length > 0 && !_known.Contains(MembershipText.MatchKey(name))) row.Warnings.Add("This class is not on file yet. Import will add it.");
            }
            if (Kind == ImportKind.Giving)
            {
                string fund = Value(row, "Fund");
                string key = MembershipText.MatchKey(fund);
                // A blank fund is never new. newFunds keeps the exact fund texts in first-seen
                // order, each listed once.
                row.FundIsNew = key.Length > 0 && !_known.Contains(key);
                if (row.FundIsNew && !newFunds.Contains(fund)) newFunds.Add(fund);
                if (row.FundIsNew && !_context.CreateMissingFunds)
                {
                    Replace(row, FundNeedsConfirmation);
                    row.Action = "Skip";
                    row.WhatHappens = "Skipped";
                    row.NeedsPersonPick = row.HasPersonName && !row.MatchPersonId.HasValue;
                    continue;
                }
            }

            // A row that needs a person and has none is skipped unless its kind allows placing it
            // without one; it still asks for a pick when a name was given.
            if (row.RequiresPerson && !row.MatchPersonId.HasValue && !row.AllowWithoutPerson)
            {
                row.Action = "Skip";
                row.WhatHappens = "Skipped";
                row.NeedsPersonPick = row.HasPersonName;
                continue;
            }
            row.NeedsPersonPick = row.HasPersonName && !row.MatchPersonId.HasValue;
            row.DuplicateKey = BuildKey(row);
            // A row is a duplicate when its key is already on file or was added to seen by an
            // earlier row in this pass; empty keys never count. For example, two gift rows with
            // the same date, amount, name, fund, check number and method share a fingerprint, so
            // the second one is a duplicate.
            bool duplicate = row.DuplicateKey.Length > 0
                && (seen.Contains(row.DuplicateKey) || _existingKeys.Contains(row.DuplicateKey));
            row.IsDuplicate = duplicate;
            if (duplicate)
            {
                // When nothing on file has this key, the earlier row in this file with the
                // same key is what the row is compared against.
                IReadOnlyDictionary<string, string>? prior = null;
                // The earlier row's values are used only when the key is not on file; otherwise
                // BuildCompare looks up the record on file.
                if (!_existingKeys.Contains(row.DuplicateKey)
                    && seen.Contains(row.DuplicateKey)
                    && seenFields.TryGetValue(row.DuplicateKey, out Dictionary<string, string>? earlier)) prior = earlier;
                BuildCompare(row, prior);
                ApplyDuplicateChoice(row);
            }
            else
            {
                row.Compare.Clear();
                row.Action = "Add";
                row.WhatHappens = row.Warnings.Count > 0 ? "Add with a warning" : "Add";
                // Clears any duplicate or fund-confirmation warning left from an earlier run.
                Replace(row, string.Empty);
            }
            // Only the first row with a given key stores its values, so all later duplicates
            // compare against that row.
            if (row.DuplicateKey.Length > 0 && !seenFields.ContainsKey(row.DuplicateKey))
                seenFields[row.DuplicateKey] = new Dictionary<string, string>(row.Values, StringComparer.Ordinal);
            if (row.DuplicateKey.Length > 0 && (duplicate || row.Action != "Skip")) seen.Add(row.DuplicateKey);
        }
        NewFunds = newFunds;
        // Row problems are rebuilt from the rows every time; ignored-column entries added by Build
        // are kept.
        Problems.RemoveAll(problem => problem.Result != "Ignored column");
        foreach (ImportRowPlan row in Rows)
        {
            // Problems lists every skipped row and every row with warnings; the issue is the
            // joined warnings, or WhatHappens when there are none.
            if (row.Action == "Skip" || row.Warnings.Count > 0)
            {
                Problems.Add(new MembershipProblem
                {
                    SpreadsheetRow = row.SpreadsheetRow,
                    Name = row.Name,
                    Issue = row.Warnings.Count == 0 ? row.WhatHappens : string.Join(" ", row.Warnings),
                    Result = row.WhatHappens
                });
            }
        }
    }

    /// <summary>
    /// The subject is the matched person id, or the match key of the name when no one is matched.
    /// Most person kinds return an empty key when no person is matched, so they cannot be
    /// duplicates; giving, team, headcount and event keys do not need a match. For example, a
    /// matched serve row gives "serve:" plus the team key, "|", the serve date, "|" and the person
    /// id.
    /// </summary>
    private string BuildKey(ImportRowPlan row)
    {
        string subject = row.MatchPersonId.HasValue ? row.MatchPersonId.Value.ToString(CultureInfo.InvariantCulture) : MembershipText.MatchKey(row.Name);
        switch (row.KeyKind)
        {
            case "giving":
                if (!ImportDates.TryParse(Value(row, "GiftDate"), out DateTime when)) return string.Empty;
                if (!TryParseAmount(Value(row, "Amount"), out decimal amount)) return string.Empty;
                return GivingFingerprint(when, amount, subject, Value(row, "Fund"), Value(row, "CheckNumber"), Value(row, "Method"));
            case "child": return row.MatchPersonId.HasValue ? "child:" + subject : string.Empty;
            case "enroll": return row.MatchPersonId.HasValue ? "enroll:" + MembershipText.MatchKey(Value(row, "GroupName")) + "|" + subject : string.Empty;
            case "teacher": return row.MatchPersonId.HasValue ? "teacher:" + MembershipText.MatchKey(Value(row, "GroupName")) + "|" + subject : string.Empty;
            case "team": return "team:" + MembershipText.MatchKey(Value(row, "Team"));
            case "serve": return row.MatchPersonId.HasValue ? "serve:" + MembershipText.MatchKey(Value(row, "Team")) + "|" + Value(row, "ServeDate") + "|" + subject : string.Empty;
            case "classattend": return row.MatchPersonId.HasValue ? "classattend:" + MembershipText.MatchKey(Value(row, "ClassName")) + "|" + Value(row, "AttendDate") + "|" + subject : string.Empty;
            case "visit": return row.MatchPersonId.HasValue ? "visit:" + subject + "|" + Value(row, "AttendDate") : string.Empty;
            case "worship": return row.MatchPersonId.HasValue ? "worship:" + subject + "|" + Value(row, "AttendDate") : string.Empty;
            case "headcount": return "headcount:" + Value(row, "AttendDate");
            case "event": return "event:" + MembershipText.MatchKey(Value(row, "EventName")) + "|" + Value(row, "Start");
        }
        return string.Empty;
    }

    /// <summary>
    /// Sets Action from the row's choice; any choice other than FillBlanks, Overwrite or AddNew,
    /// including the default, means Skip. Replace keeps exactly one "This matches" warning on the
    /// row.
    /// </summary>
    private void ApplyDuplicateChoice(ImportRowPlan row)
    {
        switch (row.Choice)
        {
            case DuplicateChoice.FillBlanks:
                row.Action = "FillBlanks";
                row.WhatHappens = DuplicateChoiceNames.WhatHappens(row.Choice);
                Replace(row, "This matches a record already on file. Blank fields on file will be filled.");
                break;
            case DuplicateChoice.Overwrite:
                row.Action = "Overwrite";
                row.WhatHappens = DuplicateChoiceNames.WhatHappens(row.Choice);
                Replace(row, "This matches a record already on file. Values in this file replace what is on file.");
                break;
            case DuplicateChoice.AddNew:
                row.Action = "Add";
                row.WhatHappens = DuplicateChoiceNames.WhatHappens(row.Choice);
                Replace(row, "This matches a record already on file. A new record will be added and the one on file stays.");
                break;
            default:
                row.Action = "Skip";
                row.WhatHappens = DuplicateChoiceNames.WhatHappens(row.Choice);
                Replace(row, "This matches a record already on file. The choice is Skip until you change it.");
                break;
        }
    }

    /// <summary>
    /// Builds the side-by-side comparison for a duplicate. A record on file for the key is used in
    /// preference to the earlier row in this file; when neither exists, the existing values are
    /// blank.
    /// </summary>
    private void BuildCompare(ImportRowPlan row, IReadOnlyDictionary<string, string>? prior)
    {
        row.Compare.Clear();
        // Values recorded on file for this key are preferred over an earlier row in this file.
        IReadOnlyDictionary<string, string>? baseline = prior;
        if (row.DuplicateKey.Length > 0 && _context.ExistingFields != null
            && _context.ExistingFields.TryGetValue(row.DuplicateKey, out Dictionary<string, string>? record))
            baseline = record;
        foreach ((string field, string caption) in CompareFields(row.KeyKind))
        {
            string incoming = Value(row, field);
            string existing = string.Empty;
            if (baseline != null && baseline.TryGetValue(field, out string? value) && value != null) existing = value;
            row.Compare.Add(DuplicateFieldCompare.Make(caption, existing, incoming));
        }
        // When a person is linked and found in People, their name, email, cell phone and birth
        // date are compared as well.
        if (row.MatchPersonId != null)
        {
            MembershipExistingPerson? person = _context.People.FirstOrDefault(item => item.PersonId == row.MatchPersonId.Value);
            if (person != null)
            {
                row.Compare.Add(DuplicateFieldCompare.Make("First name", person.FirstName, Value(row, "FirstName")));
                row.Compare.Add(DuplicateFieldCompare.Make("Last name", person.LastName, Value(row, "LastName")));
                row.Compare.Add(DuplicateFieldCompare.Make("Email", person.Email, Value(row, "Email")));
                row.Compare.Add(DuplicateFieldCompare.Make("Cell phone", person.CellPhone, Value(row, "CellPhone")));
                row.Compare.Add(DuplicateFieldCompare.Make("Birth date", CalendarDay.Format(person.BirthDate), Value(row, "BirthDate")));
            }
        }
        // A kind with no compare fields and no linked person still shows one comparison line.
        if (row.Compare.Count == 0) row.Compare.Add(DuplicateFieldCompare.Make("Record", "Already on file", row.Name));
    }

    /// <summary>
    /// Kinds with no case here, such as "team", yield no fields.
    /// </summary>
    private static IEnumerable<(string Field, string Caption)> CompareFields(string keyKind)
    {
        switch (keyKind)
        {
            case "giving":
                yield return ("GiftDate", "Gift date");
                yield return ("Amount", "Amount");
                yield return ("Fund", "Fund");
                yield return ("Method", "Method");
                yield return ("CheckNumber", "Check number");
                yield return ("Notes", "Notes");
                break;
            case "child":
                yield return ("Allergies", "Allergies");
                yield return ("Medical", "Medical notes");
                yield return ("ClassName", "Class");
                break;
            case "enroll":
            case "teacher":
                yield return ("GroupName", "Group or class");
                yield return ("Role", "Role");
                break;
            case "serve":
                yield return ("Team", "Team");
                yield return ("ServeDate", "Serve date");
                yield return ("Notes", "Notes");
                break;
            case "classattend":
                yield return ("ClassName", "Class");
                yield return ("AttendDate", "Date");
                yield return ("Present", "Present");
                break;
            case "visit":
                yield return ("AttendDate", "Date");
                yield return ("ServiceName", "Service");
                break;
            case "worship":
                yield return ("AttendDate", "Date");
                yield return ("ServiceName", "Service");
                yield return ("Present", "Present");
                break;
            case "headcount":
                yield return ("AttendDate", "Date");
                yield return ("Headcount", "Headcount");
                break;
            case "event":
                yield return ("EventName", "Event name");
                yield return ("Start", "Starts");
                yield return ("End", "Ends");
                yield return ("Location", "Location");
                yield return ("Description", "Description");
                break;
        }
    }

    /// <summary>
    /// Strips the fund-confirmation warning and every duplicate warning, then adds the given one
    /// unless it is empty or already present, so passing an empty string only clears them.
    /// </summary>
    private static void Replace(ImportRowPlan row, string warning)
    {
        row.Warnings.RemoveAll(item => item == FundNeedsConfirmation || item.StartsWith("This matches a record already on file", StringComparison.Ordinal));
        if (warning.Length == 0 || row.Warnings.Contains(warning)) return;
        row.Warnings.Add(warning);
    }
}
