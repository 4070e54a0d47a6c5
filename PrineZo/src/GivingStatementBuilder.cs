/*
 * Turns offering gifts into per-person annual giving statements, with a letterhead, file names and
 * email text for sending them. Build reads a year's gifts from OfferingDatabase and looks up
 * people and families one by one. FromGifts does the same grouping over data the caller passes in,
 * filtered to a set of person IDs. Both paths keep only gifts that BelongsOnStatement accepts,
 * group them by person, and sort each person's gifts by CompareGifts. They then attach check
 * images through CheckCopies, sort the statements with CompareStatements, and finally add pledge
 * lines.
 */
namespace PrineZo
{
    public sealed class GivingLetterhead
    {
        public string ChurchName { get; init; } = string.Empty;

        public IReadOnlyList<string> Lines { get; init; } = Array.Empty<string>();

        public byte[]? Logo { get; init; }
    }

    public sealed class GivingStatement
    {
        public int Year { get; init; }

        public int PersonId { get; init; }

        public string PersonName { get; init; } = string.Empty;

        public string SortLast { get; init; } = string.Empty;

        public string SortFirst { get; init; } = string.Empty;

        public string Email { get; init; } = string.Empty;

        public IReadOnlyList<string> AddressLines { get; init; } = Array.Empty<string>();

        public IReadOnlyList<OfferingDatabase.OfferingGift> Gifts { get; init; } = Array.Empty<OfferingDatabase.OfferingGift>();

        public IReadOnlyList<GivingCheckImage> CheckImages { get; init; } = Array.Empty<GivingCheckImage>();

        public List<PledgeStatementLine> Pledges { get; } = new();

        /// <summary>
        /// Sums every gift on the statement at the time it is read, so an empty gift list gives 0.
        /// The sum includes no check image or pledge amounts.
        /// </summary>
        public decimal Total
        {
            get
            {
                decimal total = 0m;
                foreach (OfferingDatabase.OfferingGift gift in Gifts)
                {
                    total += gift.Amount;
                }

                return total;
            }
        }
    }

    public sealed class GivingCheckImage
    {
        public DateTime OfferingDate { get; init; }

        public decimal Amount { get; init; }

        public string CheckNumber { get; init; } = string.Empty;

        public string FundSummary { get; init; } = string.Empty;

        public byte[] Image { get; init; } = Array.Empty<byte>();
    }

    public static class GivingStatementBuilder
    {
        /// <summary>
        /// Turns null or blank setting text into an empty string and trims anything else, so
        /// callers can test Length == 0 instead of checking for null.
        /// </summary>
        private static string ReadSetting(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();
        }

        /// <summary>
        /// January and February still count as the previous year, the usual season for sending
        /// statements. A day in February of year N gives N-1, and a day in March of year N gives N.
        /// </summary>
        public static int DefaultYear(DateTime today)
        {
            return today.Month <= 2 ? today.Year - 1 : today.Year;
        }

        /// <summary>
        /// Builds the letterhead from application settings, using the tenant's default church name
        /// when MinistryName is blank. The lines are added in a fixed order: street address, then
        /// the city/state/zip line, then phone. Any blank part is skipped, so Lines may hold zero
        /// to three entries.
        /// </summary>
        public static GivingLetterhead LoadLetterhead()
        {
            string churchName = ReadSetting(Properties.Settings.Default.MinistryName);
            if (churchName.Length == 0)
            {
                churchName = ChurchTenantService.Instance.ChurchNameOrDefault;
            }

            List<string> lines = new();

            string address = ReadSetting(Properties.Settings.Default.MinistryAddress);
            if (address.Length > 0)
            {
                lines.Add(address);
            }

            string city = ReadSetting(Properties.Settings.Default.MinistryCity);
            string state = ReadSetting(Properties.Settings.Default.MinistryStateProvince);
            string zip = ReadSetting(Properties.Settings.Default.MinistryZipCode);
            string cityLine = JoinCityLine(city, state, zip);
            if (cityLine.Length > 0)
            {
                lines.Add(cityLine);
            }

            string phone = ReadSetting(Properties.Settings.Default.MinistryPhone);
            if (phone.Length > 0)
            {
                lines.Add(phone);
            }

            return new GivingLetterhead
            {
                ChurchName = churchName,
                Lines = lines,
                Logo = ReadLogo()
            };
        }

        /// <summary>
        /// An empty or null personIds, or a set with only non-positive IDs, returns an empty list
        /// rather than every person. A null gifts or people collection also returns an empty list.
        /// </summary>
        public static List<GivingStatement> FromGifts(
            int year,
            IReadOnlyList<OfferingDatabase.OfferingGift> gifts,
            IReadOnlyDictionary<int, PeopleDatabase.Person> people,
            IReadOnlyDictionary<int, FamilyDatabase.Family> families,
            IReadOnlyCollection<int> personIds,
            IReadOnlyDictionary<int, byte[]> checkImages,
            bool includePledges = true)
        {
            // Duplicate IDs collapse in the set, and IDs of zero or below are dropped because no
            // gift can pass BelongsOnStatement with such an ID.
            HashSet<int> inScope = new();
            if (personIds != null)
            {
                foreach (int id in personIds)
                {
                    if (id > 0)
                    {
                        inScope.Add(id);
                    }
                }
            }

            List<GivingStatement> statements = new();
            if (inScope.Count == 0 || gifts == null || people == null)
            {
                return statements;
            }

            Dictionary<int, List<OfferingDatabase.OfferingGift>> giftsByPerson = new();
            foreach (OfferingDatabase.OfferingGift gift in gifts)
            {
                if (!BelongsOnStatement(gift))
                {
                    continue;
                }

                // The null-forgiving Value is sound here because BelongsOnStatement has already
                // required a positive PersonId.
                int personId = gift.PersonId!.Value;
                // The caller's gift list may span several years, so each gift's OfferingDate.Year
                // is checked against the requested year. Build does not repeat this check because
                // it reads only one year.
                if (!inScope.Contains(personId) || gift.OfferingDate.Year != year)
                {
                    continue;
                }

                if (!giftsByPerson.TryGetValue(personId, out List<OfferingDatabase.OfferingGift>? list))
                {
                    list = new List<OfferingDatabase.OfferingGift>();
                    giftsByPerson[personId] = list;
                }

                list.Add(gift);
            }

            foreach (KeyValuePair<int, List<OfferingDatabase.OfferingGift>> kvp in giftsByPerson)
            {
                // People missing from the dictionary, or with no positive ID, get no statement
                // even though they have gifts.
                if (!people.TryGetValue(kvp.Key, out PeopleDatabase.Person person) || person.PersonId <= 0)
                {
                    continue;
                }

                // If the family is absent or not found, family keeps its default value, and
                // AddressLines then returns no lines for a family without a positive FamilyId.
                FamilyDatabase.Family family = default;
                if (families != null && person.FamilyId > 0)
                {
                    families.TryGetValue(person.FamilyId, out family);
                }

                // Sorting happens before CheckCopies runs in the initializer below, so check
                // images follow the same date-then-ID order as the gifts.
                kvp.Value.Sort(CompareGifts);
                statements.Add(new GivingStatement
                {
                    Year = year,
                    PersonId = person.PersonId,
                    PersonName = LegalName(person),
                    SortLast = person.LastName ?? string.Empty,
                    SortFirst = person.FirstName ?? string.Empty,
                    Email = (person.Email ?? string.Empty).Trim(),
                    AddressLines = AddressLines(family),
                    Gifts = kvp.Value,
                    CheckImages = CheckCopies(kvp.Value, checkImages ?? new Dictionary<int, byte[]>())
                });
            }

            statements.Sort(CompareStatements);
            if (includePledges)
            {
                AttachPledgeLines(statements, year);
            }

            return statements;
        }

        /// <summary>
        /// Returns null, and the letterhead shows no logo, when the tenant path is blank or
        /// missing. It also returns null when the file is under 8 or over 2,000,000 bytes, or is
        /// neither JPEG nor PNG. Any read error is logged and also gives null, so a bad logo never
        /// stops a statement.
        /// </summary>
        private static byte[]? ReadLogo()
        {
            try
            {
                string path = ChurchTenantService.Instance.PreferredMinistryLogoPath;
                if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                {
                    return null;
                }

                byte[] bytes = File.ReadAllBytes(path);
                if (bytes.Length < 8 || bytes.Length > 2_000_000 || !LooksLikeStoredImage(bytes))
                {
                    return null;
                }

                return bytes;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The church logo was left off the giving statement", ex);
                return null;
            }
        }

        /// <summary>
        /// A null onlyPersonId builds statements for every person with qualifying gifts that year.
        /// Check images are fetched with the same filter so only the needed ones are loaded.
        /// </summary>
        public static List<GivingStatement> Build(int year, int? onlyPersonId)
        {
            List<GivingStatement> statements = new();
            List<OfferingDatabase.OfferingGift> gifts = OfferingDatabase.Instance.GetGiftsForYear(year);
            Dictionary<int, byte[]> checkImages = OfferingDatabase.Instance.GetCheckImagesForYear(
                year,
                onlyPersonId);
            Dictionary<int, List<OfferingDatabase.OfferingGift>> giftsByPerson = new();
            foreach (OfferingDatabase.OfferingGift gift in gifts)
            {
                if (!BelongsOnStatement(gift))
                {
                    continue;
                }

                int personId = gift.PersonId!.Value;
                if (onlyPersonId.HasValue && personId != onlyPersonId.Value)
                {
                    continue;
                }

                if (!giftsByPerson.TryGetValue(personId, out List<OfferingDatabase.OfferingGift>? list))
                {
                    list = new List<OfferingDatabase.OfferingGift>();
                    giftsByPerson[personId] = list;
                }

                list.Add(gift);
            }

            // Families are cached by ID so that household members who share a family cause only
            // one GetFamilyById call.
            Dictionary<int, FamilyDatabase.Family> families = new();
            foreach (KeyValuePair<int, List<OfferingDatabase.OfferingGift>> kvp in giftsByPerson)
            {
                PeopleDatabase.Person person = PeopleDatabase.Instance.GetPersonById(kvp.Key, true);
                // A lookup that yields no positive PersonId is skipped, so that person gets no
                // statement.
                if (person.PersonId <= 0)
                {
                    continue;
                }

                FamilyDatabase.Family family = default;
                if (person.FamilyId > 0 && !families.TryGetValue(person.FamilyId, out family))
                {
                    family = FamilyDatabase.Instance.GetFamilyById(person.FamilyId);
                    families[person.FamilyId] = family;
                }

                kvp.Value.Sort(CompareGifts);
                statements.Add(new GivingStatement
                {
                    Year = year,
                    PersonId = person.PersonId,
                    PersonName = LegalName(person),
                    SortLast = person.LastName ?? string.Empty,
                    SortFirst = person.FirstName ?? string.Empty,
                    Email = (person.Email ?? string.Empty).Trim(),
                    AddressLines = AddressLines(family),
                    Gifts = kvp.Value,
                    CheckImages = CheckCopies(kvp.Value, checkImages)
                });
            }

            statements.Sort(CompareStatements);

            // Unlike FromGifts, this path always attaches pledge lines.
            AttachPledgeLines(statements, year);

            return statements;
        }

        /// <summary>
        /// Adds each campaign that touches <paramref name="year"/> to every person it applies to.
        /// A failure here should not hide the giving summary, so it logs and carries on.
        /// </summary>
        private static void AttachPledgeLines(List<GivingStatement> statements, int year)
        {
            // With no statements the pledge tables are never read.
            if (statements.Count == 0)
            {
                return;
            }

            try
            {
                List<PledgeCampaignModel> campaigns = PledgeDatabase.Instance.ListCampaigns();
                if (campaigns.Count == 0)
                {
                    return;
                }

                List<PledgeCommitmentModel> commitments = PledgeDatabase.Instance.ListAllCommitments();
                // Pledge progress is computed from all of the year's gifts in the database, read
                // again here, not from the filtered gifts on the statements.
                List<PledgeGiftSlice> gifts = PledgeRules.Slices(
                    OfferingDatabase.Instance.GetGiftsForYear(year));
                foreach (GivingStatement statement in statements)
                {
                    foreach (PledgeStatementLine line in PledgeRules.StatementLines(
                        statement.PersonId,
                        year,
                        campaigns,
                        commitments,
                        gifts))
                    {
                        // If an exception occurs partway through the loop, statements that were
                        // already processed keep their pledge lines and the rest get none.
                        statement.Pledges.Add(line);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Pledge lines were left off the giving statement", ex);
            }
        }

        /// <summary>
        /// Lists gifts that still count toward totals but cannot be credited to a person, meaning
        /// loose cash or gifts without a positive PersonId.
        /// </summary>
        public static List<OfferingDatabase.OfferingGift> UnassignedGifts(int year)
        {
            return OfferingDatabase.Instance.GetGiftsForYear(year)
                .Where(gift => !OfferingDatabase.GiftStatusSkipsTotals(gift.GiftStatus) && !BelongsOnStatement(gift))
                .ToList();
        }

        /// <summary>
        /// A gift appears on a statement only if it is not LooseCash, its status does not skip
        /// totals, and it has a PersonId greater than zero.
        /// </summary>
        public static bool BelongsOnStatement(OfferingDatabase.OfferingGift gift)
        {
            if (gift.GiftType == "LooseCash")
            {
                return false;
            }

            if (OfferingDatabase.GiftStatusSkipsTotals(gift.GiftStatus))
            {
                return false;
            }

            return gift.PersonId.HasValue && gift.PersonId.Value > 0;
        }

        /// <summary>
        /// Builds a name from the year, the cleaned last and first names, and PersonId, which keeps
        /// the name unique for people who share a name. For example, SortLast "O Brien, Jr" and
        /// SortFirst "Ann" with PersonId 42 give Giving-Statement-{Year}-O-Brien--Jr-Ann-42.pdf.
        /// When both name parts clean to empty, the result is
        /// Giving-Statement-{Year}-Person--42.pdf.
        /// </summary>
        public static string FileName(GivingStatement statement)
        {
            if (statement == null)
            {
                return "Giving-Statement.pdf";
            }

            string last = SafeFilePart(statement.SortLast);
            string first = SafeFilePart(statement.SortFirst);
            if (last.Length == 0 && first.Length == 0)
            {
                last = "Person";
            }

            return "Giving-Statement-"
                + statement.Year
                + "-"
                + last
                + "-"
                + first
                + "-"
                + statement.PersonId
                + ".pdf";
        }

        /// <summary>
        /// Falls back to a resource church name when there is no letterhead name, and to
        /// DefaultYear of today when there is no statement.
        /// </summary>
        public static string EmailSubject(GivingLetterhead? letterhead, GivingStatement? statement)
        {
            string church = letterhead == null || string.IsNullOrWhiteSpace(letterhead.ChurchName)
                ? Strings.Gen_Email_GivingChurch
                : letterhead.ChurchName.Trim();
            int year = statement == null ? DefaultYear(System.DateTime.Today) : statement.Year;
            return string.Format(Strings.Gen_Email_GivingSubject, church, year);
        }

        /// <summary>
        /// The body is a greeting line, a blank line, the sentence about the attached statement, a
        /// blank line, and the report's default acknowledgment. Each missing church name or person
        /// name falls back to a resource string.
        /// </summary>
        public static string EmailBody(GivingLetterhead? letterhead, GivingStatement? statement)
        {
            string church = letterhead == null || string.IsNullOrWhiteSpace(letterhead.ChurchName)
                ? Strings.Gen_Email_GivingTheChurch
                : letterhead.ChurchName.Trim();
            string name = statement == null || string.IsNullOrWhiteSpace(statement.PersonName)
                ? Strings.Gen_Email_GivingFriend
                : statement.PersonName.Trim();
            int year = statement == null ? DefaultYear(System.DateTime.Today) : statement.Year;

            System.Text.StringBuilder text = new();
            text.AppendLine(string.Format(Strings.Gen_Email_GivingDear, name));
            text.AppendLine();
            text.Append(string.Format(Strings.Gen_Email_GivingAttached, year, church));
            text.AppendLine();
            text.AppendLine();
            text.Append(GivingStatementReport.DefaultAcknowledgment);
            text.AppendLine();
            return text.ToString();
        }

        public static bool LooksLikeEmail(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            string trimmed = value.Trim();
            int at = trimmed.IndexOf('@');
            return at > 0
                && at < trimmed.Length - 1
                && trimmed.IndexOf('.', at) > at + 1
                && trimmed.IndexOf(' ') < 0;
        }

        /// <summary>
        /// Joins prefix, first, middle, last and suffix in that order, with single spaces, skipping
        /// blank parts. If every part is blank it falls back to OfferingPeopleMatch.DisplayName.
        /// </summary>
        public static string LegalName(PeopleDatabase.Person person)
        {
            string[] parts = new[]
            {
                person.Prefix,
                person.FirstName,
                person.MiddleName,
                person.LastName,
                person.Suffix
            };
            string name = string.Join(
                " ",
                parts.Where(part => !string.IsNullOrWhiteSpace(part))
                    .Select(part => part.Trim()));
            if (name.Length == 0)
            {
                name = OfferingPeopleMatch.DisplayName(person);
            }

            return name;
        }

        public static List<string> AddressLines(FamilyDatabase.Family? familyOrNull)
        {
            List<string> lines = new();
            // A null family, or one without a positive FamilyId, gives an empty list, and the
            // statement then prints no mailing address.
            if (familyOrNull is not FamilyDatabase.Family family || family.FamilyId <= 0)
            {
                return lines;
            }

            string address = (family.Address ?? string.Empty).Trim();
            string apartment = (family.ApartmentNumber ?? string.Empty).Trim();
            // Street and apartment become "12 Main St, Apt 3". When there is only an apartment, it
            // stands alone as the first line.
            if (address.Length > 0 && apartment.Length > 0)
            {
                address += ", " + apartment;
            }
            else if (apartment.Length > 0)
            {
                address = apartment;
            }

            if (address.Length > 0)
            {
                lines.Add(address);
            }

            string cityLine = JoinCityLine(family.City, family.State, family.Zip);
            if (cityLine.Length > 0)
            {
                lines.Add(cityLine);
            }

            string country = (family.Country ?? string.Empty).Trim();
            // US country names are left off as a domestic address. Any other non-blank country is
            // printed as the last line.
            if (country.Length > 0
                && !country.Equals("United States", StringComparison.OrdinalIgnoreCase)
                && !country.Equals("USA", StringComparison.OrdinalIgnoreCase)
                && !country.Equals("US", StringComparison.OrdinalIgnoreCase))
            {
                lines.Add(country);
            }

            return lines;
        }

        /// <summary>
        /// Nulls become empty strings, and separators appear only between parts that are present.
        /// "Town", "ST" and "12345" give "Town, ST 12345"; with no city the result is "ST 12345";
        /// with only a zip it is "12345".
        /// </summary>
        private static string JoinCityLine(string? city, string? state, string? zip)
        {
            city = (city ?? string.Empty).Trim();
            state = (state ?? string.Empty).Trim();
            zip = (zip ?? string.Empty).Trim();
            string line = city;
            if (state.Length > 0)
            {
                line = line.Length == 0 ? state : line + ", " + state;
            }

            if (zip.Length > 0)
            {
                line = line.Length == 0 ? zip : line + " " + zip;
            }

            return line;
        }

        /// <summary>
        /// Spaces and commas become dashes, and characters invalid in file names are dropped.
        /// Leading and trailing dashes are trimmed, and the result is cut to its first 40
        /// characters. " Smith, Jr " becomes "Smith--Jr".
        /// </summary>
        private static string SafeFilePart(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            System.Text.StringBuilder builder = new();
            string trimmed = value.Trim();
            foreach (char c in trimmed)
            {
                if (c == ' ' || c == ',')
                {
                    builder.Append('-');
                    continue;
                }

                char[] bad = Path.GetInvalidFileNameChars();
                if (!bad.Contains(c))
                {
                    builder.Append(c);
                }
            }

            string result = builder.ToString().Trim('-');
            if (result.Length > 40)
            {
                result = result.Substring(0, 40);
            }

            return result;
        }

        /// <summary>
        /// Only Check and NamedCash gifts qualify for an image. Each must have image bytes keyed by
        /// its GiftId that pass the JPEG/PNG check, and gifts without a usable image are skipped
        /// silently.
        /// </summary>
        private static List<GivingCheckImage> CheckCopies(
            List<OfferingDatabase.OfferingGift> gifts,
            IReadOnlyDictionary<int, byte[]> images)
        {
            List<GivingCheckImage> copies = new();
            if (gifts == null || images == null || images.Count == 0)
            {
                return copies;
            }

            foreach (OfferingDatabase.OfferingGift gift in gifts)
            {
                if (gift.GiftType != "Check" && gift.GiftType != "NamedCash")
                {
                    continue;
                }

                if (!images.TryGetValue(gift.GiftId, out byte[]? bytes))
                {
                    continue;
                }

                if (!LooksLikeStoredImage(bytes))
                {
                    continue;
                }

                copies.Add(new GivingCheckImage
                {
                    OfferingDate = gift.OfferingDate,
                    Amount = gift.Amount,
                    CheckNumber = gift.CheckNumber ?? string.Empty,
                    FundSummary = gift.FundName ?? string.Empty,
                    Image = bytes
                });
            }

            return copies;
        }

        private static bool LooksLikeStoredImage(byte[]? bytes)
        {
            // Requiring 8 bytes guarantees the four-byte PNG test below can index safely.
            if (bytes == null || bytes.Length < 8)
            {
                return false;
            }

            // JPEG starts ff d8; PNG starts 89 50 4e 47.
            if (bytes[0] == 0xFF && bytes[1] == 0xD8)
            {
                return true;
            }

            return bytes[0] == 0x89 && bytes[1] == 0x50 && bytes[2] == 0x4E && bytes[3] == 0x47;
        }

        /// <summary>
        /// Orders gifts by date and breaks same-day ties by GiftId, so repeated runs list gifts
        /// identically.
        /// </summary>
        private static int CompareGifts(OfferingDatabase.OfferingGift left, OfferingDatabase.OfferingGift right)
        {
            int cmp = left.OfferingDate.CompareTo(right.OfferingDate);
            if (cmp != 0)
            {
                return cmp;
            }

            return left.GiftId.CompareTo(right.GiftId);
        }

        /// <summary>
        /// Sorts by last name, then first name, both case-insensitive in the current culture, and
        /// finally by PersonId. The last key gives people with the same name a fixed order.
        /// </summary>
        private static int CompareStatements(GivingStatement left, GivingStatement right)
        {
            int cmp = string.Compare(left.SortLast, right.SortLast, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.CompareOptions.IgnoreCase);
            if (cmp != 0)
            {
                return cmp;
            }

            cmp = string.Compare(left.SortFirst, right.SortFirst, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.CompareOptions.IgnoreCase);
            if (cmp != 0)
            {
                return cmp;
            }

            return left.PersonId.CompareTo(right.PersonId);
        }
    }

}
