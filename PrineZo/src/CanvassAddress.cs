/*
 * Normalizes free-typed addresses and turns each into an ordered list of geocoding queries. Clean
 * fixes spacing, dashes, commas and "Name - XX" region forms. Parse splits the result at commas
 * and peels fields off the end: country first, then state and postal code, then city, leaving the
 * street. Plan joins Parse, UseCensus and NominatimCountry into deduplicated steps, most specific
 * first, and Describe renders one step with its request URL.
 */
namespace PrineZo;

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Address cleanup and lookup plan for Canvass house lookup.
///
/// US addresses are tried with the U.S. Census Geocoder and with Nominatim's
/// free-form search; other addresses use Nominatim only, with an optional
/// country code.
/// </summary>
public static class CanvassAddress
{
    /// <summary>
    /// Reduces a spelled-out region, a spaced hyphen and a two-letter code to just the code, e.g.
    /// "Austin, Texas - TX 78701" becomes "Austin, TX 78701"; the name part cannot cross a comma.
    /// </summary>
    private static readonly Regex RegionCode = new(
        @"(?<![\p{L}])(?<name>\p{L}[\p{L}\p{M} .'()\-]*\p{L})\s+-\s+(?<code>\p{L}{2})(?![\p{L}])",
        RegexOptions.Compiled | RegexOptions.CultureInvariant,
        TimeSpan.FromSeconds(1));

    private static readonly Regex Spaces = new(
        @"[ \t\f\v]+",
        RegexOptions.Compiled | RegexOptions.CultureInvariant,
        TimeSpan.FromSeconds(1));

    /// <summary>
    /// Merges a run of commas and the whitespace around them into one ", ", so "Austin ,, TX"
    /// becomes "Austin, TX".
    /// </summary>
    private static readonly Regex Commas = new(
        @"(?:\s*,\s*)+",
        RegexOptions.Compiled | RegexOptions.CultureInvariant,
        TimeSpan.FromSeconds(1));

    /// <summary>Spreadsheet spacing and postal-state codes fixed; street text kept.</summary>
    public static string Clean(string address)
    {
        string t = (address ?? string.Empty).Trim();
        if (t.Length == 0)
        {
            return string.Empty;
        }

        // Dashes become plain hyphens before RegionCode runs, because that pattern matches only
        // "-"; this lets it also catch "Texas – TX".
        t = t.Replace('\u00A0', ' ').Replace('–', '-').Replace('—', '-');
        t = t.Replace('\r', ' ').Replace('\n', ' ');
        try
        {
            // On a match timeout the region names stay as typed and cleanup goes on.
            t = RegionCode.Replace(t, "${code}");
        }
        catch (RegexMatchTimeoutException)
        {
        }
        t = Spaces.Replace(t, " ");
        t = Commas.Replace(t, ", ");
        return t.Trim([' ', ',']);
    }

    /// <summary>
    /// Works from the end: "123 Main St, Austin, TX 78701, USA" gives Country "USA", State "TX",
    /// Postal "78701", City "Austin" and Street "123 Main St". Any field may come out empty.
    /// </summary>
    public static CanvassAddressParts Parse(string address)
    {
        string cleaned = Clean(address);
        List<string> parts = [];
        foreach (string raw in cleaned.Split(','))
        {
            string part = raw.Trim();
            if (part.Length > 0)
            {
                parts.Add(part);
            }
        }

        string country = string.Empty;
        // The third argument is true when only two parts exist, which marks the part before the
        // candidate as the street.
        if (parts.Count >= 2 && IsCountryPart(parts[^1], parts[^2], parts.Count == 2))
        {
            country = parts[^1];
            parts.RemoveAt(parts.Count - 1);
        }

        string state = string.Empty;
        string postal = string.Empty;
        // The loop stops at index 1 so a house number in the street part is never taken as a
        // postal code; the last part with a digit wins.
        for (int index = parts.Count - 1; index >= 1; index--)
        {
            if (TrySplitStatePostal(parts[index], out string split, out string zip))
            {
                state = split;
                postal = zip;
                parts.RemoveAt(index);
                break;
            }
        }

        // Picks up a bare final code, as in "Austin, TX". The loop skipped "TX" because it has no
        // digit, and IsCountryPart refused it because "Austin" has no digit either.
        if (state.Length == 0 && parts.Count >= 2 && IsRegionCode(parts[^1]))
        {
            state = parts[^1].ToUpperInvariant();
            parts.RemoveAt(parts.Count - 1);
        }

        string city = string.Empty;
        // A single remaining part becomes the city only when a state or postal code was found, so
        // "Austin, TX" leaves Street empty; otherwise a lone part stays the street.
        if (parts.Count >= 2)
        {
            city = parts[^1];
            parts.RemoveAt(parts.Count - 1);
        }
        else if (parts.Count == 1)
        {
            if (state.Length > 0 || postal.Length > 0)
            {
                city = parts[0];
                parts.Clear();
            }
        }

        return new CanvassAddressParts
        {
            Cleaned = cleaned,
            Street = string.Join(", ", parts),
            City = city,
            State = state,
            Postal = postal,
            Country = country,
        };
    }

    /// <summary>
    /// A country part parsed from the address overrides the countryCode argument.
    /// </summary>
    public static bool UseCensus(string address, string countryCode)
    {
        CanvassAddressParts parts = Parse(address);
        if (parts.Country.Length > 0)
        {
            return IsUnitedStates(parts.Country);
        }

        return IsUnitedStatesCode(countryCode);
    }

    public static bool IsUnitedStates(string country)
    {
        string normalized = (country ?? string.Empty)
            .Trim()
            .Replace(".", string.Empty)
            .Replace(" ", string.Empty);
        return normalized.Equals("US", StringComparison.OrdinalIgnoreCase)
            || normalized.Equals("USA", StringComparison.OrdinalIgnoreCase)
            || normalized.Equals("UNITEDSTATES", StringComparison.OrdinalIgnoreCase)
            || normalized.Equals("UNITEDSTATESOFAMERICA", StringComparison.OrdinalIgnoreCase);
    }

    public static bool IsUnitedStatesCode(string countryCode)
    {
        return string.Equals((countryCode ?? string.Empty).Trim(), "US", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Lower-case ISO 3166-1 for Nominatim; empty for auto-detect.</summary>
    public static string NominatimCountry(string countryCode)
    {
        string code = (countryCode ?? string.Empty).Trim();
        // "DE" becomes "de", while "USA" or blank input gives an empty string, which leaves the
        // country unset.
        return code.Length == 2 && char.IsLetter(code[0]) && char.IsLetter(code[1])
            ? code.ToLowerInvariant()
            : string.Empty;
    }

    /// <summary>
    /// Steps come in this order: the full line exact, then StreetCityState, then CityPostal. Each
    /// Census step sits just before the Nominatim step for the same text, Census steps appear only
    /// when UseCensus holds, and blank input gives no steps.
    /// </summary>
    public static IReadOnlyList<CanvassLookupStep> Plan(string address, string countryCode)
    {
        List<CanvassLookupStep> steps = [];
        CanvassAddressParts parts = Parse(address);
        if (parts.Cleaned.Length == 0)
        {
            return steps;
        }

        bool useCensus = UseCensus(address, countryCode);
        string code = NominatimCountry(countryCode);
        HashSet<string> seen = new(StringComparer.OrdinalIgnoreCase);

        void add(string query, bool exact, bool census)
        {
            string text = Clean(query);
            if (text.Length == 0)
            {
                return;
            }

            // The provider prefix keeps Census and Nominatim steps for the same text apart, and
            // the case-insensitive set drops a repeat within one provider, e.g. when
            // StreetCityState equals the full line.
            string key = (census ? "c:" : "n:") + text;
            if (!seen.Add(key))
            {
                return;
            }

            // Exact steps get an empty Label, fallback steps are labelled with their query text,
            // and Census steps carry no country code.
            steps.Add(new CanvassLookupStep
            {
                Query = text,
                Exact = exact,
                Label = exact ? string.Empty : text,
                Census = census,
                CountryCode = census ? string.Empty : code,
            });
        }

        if (useCensus)
        {
            add(parts.CensusLine, true, true);
        }

        add(parts.Cleaned, true, false);
        if (parts.StreetCityState.Length > 0)
        {
            if (useCensus)
            {
                add(parts.StreetCityState, false, true);
            }

            add(parts.StreetCityState, false, false);
        }

        if (parts.CityPostal.Length > 0)
        {
            if (useCensus)
            {
                add(parts.CityPostal, false, true);
            }

            add(parts.CityPostal, false, false);
        }

        return steps;
    }

    public static string Describe(CanvassLookupStep step)
    {
        if (step.Census)
        {
            return "Census geocoder. Query: " + step.Query + ". URL: "
                + CensusGeocoder.UrlFor(step.Query) + ".";
        }

        return "Nominatim. Query: " + step.Query + ". Country: " + step.CountryCode
            + ". URL: " + NominatimClient.UrlFor(step.Query, step.CountryCode) + ".";
    }

    /// <summary>
    /// Text with digits is never a country. Longer text counts as a country only when it names the
    /// United States, or the part before it is a state code or, not being the street, starts with
    /// a postal code ("TX 78701", "SW1A 2AA", "10117 Berlin"), so that a city, a spelled-out state
    /// or a "Suite 200" part is not read as a country; a two-letter code
    /// only when the part before it has a digit or is itself a code, e.g. "TX 78701, US", so that a
    /// final state code is not read as a country.
    /// </summary>
    private static bool IsCountryPart(string text, string previous, bool previousIsStreet)
    {
        if (HasDigit(text))
        {
            return false;
        }

        string trimmed = text.Trim();
        if (trimmed.Length > 2)
        {
            string prior = (previous ?? string.Empty).Trim();
            // TrySplitStatePostal accepts any text with a digit, so priorState must be non-empty
            // to prove a real state code. In a three-part address such as "Unter den Linden 1,
            // 10117 Berlin, Germany", the last test passes because "10117" has a digit and that
            // part is not the street.
            return IsUnitedStates(trimmed) || IsRegionCode(prior)
                || (TrySplitStatePostal(prior, out string priorState, out _) && priorState.Length > 0)
                || (!previousIsStreet && HasDigit(prior.Split(' ')[0]));
        }

        if (!IsRegionCode(trimmed) || string.IsNullOrWhiteSpace(previous))
        {
            return false;
        }

        string before = previous.Trim();
        // "TX 78701, US" and "Austin, TX, US" both yield a country; "Austin, TX" does not, so "TX"
        // stays for the state step.
        return HasDigit(before) || IsRegionCode(before);
    }

    /// <summary>
    /// Returns false only for blank or digit-free text. Otherwise a state is set only for a
    /// two-letter code, a space and a rest with a digit, so "tx 78701" gives "TX" and "78701";
    /// "SW1A 2AA" falls back to the whole part as the postal code.
    /// </summary>
    private static bool TrySplitStatePostal(string text, out string state, out string postal)
    {
        state = string.Empty;
        postal = string.Empty;
        string trimmed = text.Trim();
        if (trimmed.Length == 0 || !HasDigit(trimmed))
        {
            return false;
        }

        int space = trimmed.IndexOf(' ');
        if (space > 0)
        {
            string maybeState = trimmed[..space];
            string maybeZip = trimmed[(space + 1)..].Trim();
            if (IsRegionCode(maybeState) && HasDigit(maybeZip))
            {
                state = maybeState.ToUpperInvariant();
                postal = maybeZip;
                return true;
            }
        }

        postal = trimmed;
        return true;
    }

    private static bool IsRegionCode(string text)
    {
        // Any two Unicode letters pass, and the length is checked before indexing.
        return text.Length == 2 && char.IsLetter(text[0]) && char.IsLetter(text[1]);
    }

    private static bool HasDigit(string text)
    {
        foreach (char c in text)
        {
            if (char.IsDigit(c))
            {
                return true;
            }
        }

        return false;
    }
}
