/*
 * Keeps a pair of WinForms combo boxes in step, so the second lists the subdivisions of the
 * country chosen in the first. Initialize fills the country combo, wires its change handler and
 * loads regions. After that, a user's pick reloads regions through the handler. The Select methods
 * set both combos from code: they mute the handler with _suppressCountryChange, reload regions
 * themselves and then match the state. GetRegions maps the code after " - " in the country text to
 * a list. Countries without a list show a disabled placeholder row, which NormalizeStoredRegion
 * turns back into an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Ministry country/state combo logic.
    /// </summary>
    public class CountryStateSelector
    {
        /// <summary>
        /// Country combo supplied by the caller. Initialize sets it, and SetFromUserSettings
        /// replaces it only when given a non-null combo. Until one of them runs it is null, and
        /// each Select method then returns without doing anything.
        /// </summary>
        private ComboBox _countryComboBox;
        /// <summary>
        /// State combo supplied by the caller. LoadRegionsForSelectedCountry clears and refills it
        /// on every country reload, so any items added to it from outside are lost at the next
        /// country change. Its items are "Name - Code" texts or the single placeholder row.
        /// </summary>
        private ComboBox _stateComboBox;
        /// <summary>
        /// True only while SelectCountryAndRegion is changing the country selection. The change
        /// handler checks it and skips its reload, so regions load once, explicitly, after the new
        /// country is in place, rather than also from the event raised by that selection.
        /// </summary>
        private bool _suppressCountryChange;

        /// <summary>Shown when the ministry country has no entry in the regions table.</summary>
        public const string NoRegionRequiredText = "— No state/province required —";

        /// <summary>
        /// Display texts in "Name - CODE" form, added in this order to the country combo.
        /// ExtractCountryCode takes the part after " - " as the code that GetRegions switches on.
        /// The first entry is the default Initialize selects. Because LocationTextsMatch accepts a
        /// name, a code or the full text, a saved "GB", "united kingdom" or "United Kingdom - GB"
        /// all select the same row.
        /// </summary>
        private readonly string[] AllCountries = new string[]
        {
            "United States - US", "Canada - CA", "Australia - AU", "United Kingdom - GB", "India - IN", "Mexico - MX",
            "Germany - DE", "Brazil - BR", "China - CN", "Japan - JP", "Argentina - AR", "South Africa - ZA",
            "Nigeria - NG", "Italy - IT", "Spain - ES", "France - FR", "Russia - RU", "Malaysia - MY",
            "Philippines - PH", "Indonesia - ID", "Thailand - TH", "Singapore - SG", "Pakistan - PK", "Egypt - EG",
            "United Arab Emirates - AE", "Turkey - TR", "Israel - IL", "Saudi Arabia - SA", "South Korea - KR",
            "Taiwan - TW", "Hong Kong - HK", "Macau - MO", "Colombia - CO", "Venezuela - VE", "Peru - PE",
            "Chile - CL", "Ecuador - EC", "Uruguay - UY", "Paraguay - PY", "Bolivia - BO", "Afghanistan - AF",
            "Albania - AL", "Algeria - DZ", "Andorra - AD", "Angola - AO", "Antigua and Barbuda - AG", "Armenia - AM",
            "Austria - AT", "Azerbaijan - AZ", "Bahamas - BS", "Bahrain - BH", "Bangladesh - BD", "Barbados - BB",
            "Belarus - BY", "Belgium - BE", "Belize - BZ", "Benin - BJ", "Bhutan - BT", "Bosnia and Herzegovina - BA",
            "Botswana - BW", "Brunei - BN", "Bulgaria - BG", "Burkina Faso - BF", "Burundi - BI", "Cabo Verde - CV",
            "Cambodia - KH", "Cameroon - CM", "Central African Republic - CF", "Chad - TD", "Comoros - KM",
            "Congo (Congo-Brazzaville) - CG", "Costa Rica - CR", "Croatia - HR", "Cuba - CU", "Cyprus - CY",
            "Czechia (Czech Republic) - CZ", "Denmark - DK", "Djibouti - DJ", "Dominica - DM", "Dominican Republic - DO",
            "Ecuador - EC", "Egypt - EG", "El Salvador - SV", "Equatorial Guinea - GQ", "Eritrea - ER", "Estonia - EE",
            "Eswatini (Swaziland) - SZ", "Ethiopia - ET", "Fiji - FJ", "Finland - FI", "Gabon - GA", "Gambia - GM",
            "Georgia - GE", "Ghana - GH", "Greece - GR", "Grenada - GD", "Guatemala - GT", "Guinea - GN",
            "Guinea-Bissau - GW", "Guyana - GY", "Haiti - HT", "Honduras - HN", "Hungary - HU", "Iceland - IS",
            "Iran - IR", "Iraq - IQ", "Ireland - IE", "Jamaica - JM", "Jordan - JO", "Kazakhstan - KZ", "Kenya - KE",
            "Kiribati - KI", "Kuwait - KW", "Kyrgyzstan - KG", "Laos - LA", "Latvia - LV", "Lebanon - LB",
            "Lesotho - LS", "Liberia - LR", "Libya - LY", "Liechtenstein - LI", "Lithuania - LT", "Luxembourg - LU",
            "Madagascar - MG", "Malawi - MW", "Maldives - MV", "Mali - ML", "Malta - MT", "Marshall Islands - MH",
            "Mauritania - MR", "Mauritius - MU", "Micronesia - FM", "Moldova - MD", "Monaco - MC", "Mongolia - MN",
            "Montenegro - ME", "Morocco - MA", "Mozambique - MZ", "Myanmar (Burma) - MM", "Namibia - NA", "Nauru - NR",
            "Nepal - NP", "Netherlands - NL", "New Zealand - NZ", "Nicaragua - NI", "Niger - NE", "North Korea - KP",
            "North Macedonia - MK", "Norway - NO", "Oman - OM", "Palau - PW", "Palestine - PS", "Panama - PA",
            "Papua New Guinea - PG", "Poland - PL", "Portugal - PT", "Qatar - QA", "Romania - RO", "Rwanda - RW",
            "Saint Kitts and Nevis - KN", "Saint Lucia - LC", "Saint Vincent and the Grenadines - VC", "Samoa - WS",
            "San Marino - SM", "Sao Tome and Principe - ST", "Senegal - SN", "Serbia - RS", "Seychelles - SC",
            "Sierra Leone - SL", "Slovakia - SK", "Slovenia - SI", "Solomon Islands - SB", "Somalia - SO",
            "South Sudan - SS", "Sri Lanka - LK", "Sudan - SD", "Suriname - SR", "Sweden - SE", "Switzerland - CH",
            "Syria - SY", "Tajikistan - TJ", "Tanzania - TZ", "Timor-Leste (East Timor) - TL", "Togo - TG",
            "Tonga - TO", "Trinidad and Tobago - TT", "Tunisia - TN", "Turkmenistan - TM", "Tuvalu - TV",
            "Uganda - UG", "Ukraine - UA", "Uzbekistan - UZ", "Vanuatu - VU", "Vatican City (Holy See) - VA",
            "Vietnam - VN", "Yemen - YE", "Zambia - ZM", "Zimbabwe - ZW"
        };

        /// <summary>
        /// Must run before the Select methods, because it stores both combos and attaches the
        /// country handler. It replaces every country item, selects the first one and then loads
        /// that country's regions. A fresh form therefore opens on "United States - US" with
        /// "Alabama - AL", the first US region, selected in the state combo.
        /// </summary>
        public void Initialize(ComboBox countryComboBox, ComboBox stateProvinceComboBox)
        {
            // The country combo is stored before the state combo is checked. A null state combo
            // therefore throws after the country field is already set, while the country combo's
            // items are still untouched.
            _countryComboBox = countryComboBox ?? throw new ArgumentNullException(nameof(countryComboBox));
            _stateComboBox = stateProvinceComboBox ?? throw new ArgumentNullException(nameof(stateProvinceComboBox));

            // Clearing first means a repeated Initialize on the same combo replaces the list
            // instead of appending a second copy.
            _countryComboBox.Items.Clear();
            _countryComboBox.Items.AddRange(AllCountries);

            // Default to first country (United States).
            _countryComboBox.SelectedIndex = 0;

            // Removing before adding keeps exactly one subscription even if Initialize runs again
            // on the same combo, so one country change causes one reload. On a combo that was not
            // wired before, the handler is attached only after index 0 was chosen, so that first
            // selection raises no reload.
            _countryComboBox.SelectedIndexChanged -= CountryComboBox_SelectedIndexChanged;
            _countryComboBox.SelectedIndexChanged += CountryComboBox_SelectedIndexChanged;

            // The explicit load covers the default country, whose selection happened before the
            // handler was attached.
            LoadRegionsForSelectedCountry();
        }

        /// <summary>
        /// Rebinds only the combos passed as non-null and keeps the earlier ones otherwise, then
        /// selects the ministry location. It neither fills the country items nor attaches the
        /// change handler. A combo that never went through Initialize keeps whatever items it
        /// already holds, and user changes to it do not reload regions. If both stored combos are
        /// still null, nothing happens, because SelectSavedOrMinistry returns early.
        /// </summary>
        public void SetFromUserSettings(ComboBox countryComboBox, ComboBox stateProvinceComboBox)
        {
            if (countryComboBox != null) _countryComboBox = countryComboBox;
            if (stateProvinceComboBox != null) _stateComboBox = stateProvinceComboBox;
            // Passing null for both values makes SelectSavedOrMinistry take the country and the
            // state from ReadMinistryLocation.
            SelectSavedOrMinistry(null, null);
        }

        /// <summary>
        /// A household's country and state. Households saved before the household window kept a
        /// country have a state but no country; such a household is shown in the ministry's
        /// country, where its state can be found.
        /// </summary>
        public void SelectHouseholdRegion(string country, string state)
        {
            // Only the case of a state with no country borrows the ministry country; the non-blank
            // state passed in is kept. For example, ("", "Ontario") with ministry country "Canada
            // - CA" selects Canada and then "Ontario - ON". A household with a country goes
            // straight to SelectCountryAndRegion. One with neither value also goes there, which
            // leaves both combos with no selected item instead of showing the ministry location.
            if (string.IsNullOrWhiteSpace(country) && !string.IsNullOrWhiteSpace(state))
                SelectSavedOrMinistry(country, state);
            else
                SelectCountryAndRegion(country, state);
        }

        /// <summary>
        /// Sets combos from explicit values, else from <see cref="FormApplicationSettings.UserSettings"/>,
        /// else from ministry defaults.
        /// </summary>
        public void SelectSavedOrMinistry(string savedCountry, string savedState)
        {
            // Returns silently until both combos are bound, so a call made before Initialize or
            // SetFromUserSettings leaves the UI unchanged.
            if (_countryComboBox == null || _stateComboBox == null) return;

            // The ministry values are read on every call, even when both saved values are given.
            // This dereferences FormApplicationSettings.Instance, so that settings object must
            // exist whenever this method runs with bound combos.
            ReadMinistryLocation(out string ministryCountry, out string ministryState);
            // Each value falls back on its own. A saved country with a blank state is paired with
            // the ministry state, which only matches if that state is in the saved country's list.
            // For example, saved "Canada - CA" with ministry state "Texas" selects Canada and
            // leaves the state unselected.
            string country = string.IsNullOrWhiteSpace(savedCountry) ? ministryCountry : savedCountry;
            string state = string.IsNullOrWhiteSpace(savedState) ? ministryState : savedState;

            SelectCountryAndRegion(country, state);
        }

        /// <summary>
        /// Sets the country, rebuilds the region list for it and then picks the state, in that
        /// order, because the state can only be matched against the list of the country just
        /// chosen. Each value may be a name, a code or a full "Name - Code" text. A blank or
        /// unmatched value leaves that combo with no selected item. When the country does not
        /// match, region loading falls back to whatever Text the country combo shows.
        /// </summary>
        public void SelectCountryAndRegion(string country, string state)
        {
            if (_countryComboBox == null || _stateComboBox == null) return;

            // Set before the country selection changes, so the change handler skips its own
            // reload; the explicit reload below then runs exactly once.
            _suppressCountryChange = true;
            try
            {
                // For example, "ca" selects "Canada - CA" through the case-insensitive " - "
                // suffix test, and "Canada" selects it through the name test.
                SelectMatchingItem(_countryComboBox, country);
                // For a country with regions this first selects item 0, and the next call then
                // replaces that with the requested state or with no selection. For a country
                // without regions the placeholder row is selected here, but the next call
                // deselects it unless the state equals the placeholder text. The disabled combo
                // then shows no item.
                LoadRegionsForSelectedCountry();
                // Strict match only. Do NOT fall back to SelectedIndex 0 — that silently
                // picks wrong states (IN → Assam) and persistence keeps the bad value.
                SelectMatchingItem(_stateComboBox, state);
            }
            finally
            {
                // Cleared in finally, so an exception from a combo or a lookup cannot leave the
                // handler muted. A muted handler would stop later user country changes from
                // reloading regions.
                _suppressCountryChange = false;
            }
        }

        /// <summary>State text to persist: empty when the placeholder row is shown.</summary>
        public static string NormalizeStoredRegion(string selectedText)
        {
            // Turns the state combo's text into the value to store. Null or whitespace gives an
            // empty string, the placeholder row gives an empty string, and anything else comes
            // back trimmed. The placeholder test is ordinal and runs after trimming, so it needs
            // the exact characters and case but tolerates surrounding spaces. For example, "
            // Ontario - ON " is stored as "Ontario - ON", which LocationTextsMatch later matches
            // exactly.
            if (string.IsNullOrWhiteSpace(selectedText)) return string.Empty;
            string t = selectedText.Trim();
            if (string.Equals(t, NoRegionRequiredText, StringComparison.Ordinal)) return string.Empty;
            return t;
        }

        /// <summary>
        /// Reads the ministry country and state from the application's user settings. Any value
        /// that is null or whitespace there is replaced by the project's default setting of the
        /// same name. The two values fall back independently, so a user-set country can be paired
        /// with the default state. A null UserSettings object makes both values come from the
        /// defaults.
        /// </summary>
        private static void ReadMinistryLocation(out string country, out string state)
        {
            FormApplicationSettings.SettingsData us = FormApplicationSettings.Instance.UserSettings;
            country = us?.MinistryCountry;
            state = us?.MinistryStateProvince;

            if (string.IsNullOrWhiteSpace(country))
                country = PrineZo.Properties.Settings.Default.MinistryCountry;
            if (string.IsNullOrWhiteSpace(state))
                state = PrineZo.Properties.Settings.Default.MinistryStateProvince;
        }
        /// <summary>
        /// Selects the first item, in list order, whose text LocationTextsMatch accepts; otherwise
        /// it clears the selection. On the country combo, "Mexico" finds "Mexico - MX" through the
        /// name test, while "Atlantis" matches nothing and leaves SelectedIndex at -1. Setting
        /// SelectedItem on the country combo can raise SelectedIndexChanged, which is why
        /// SelectCountryAndRegion mutes the handler first.
        /// </summary>
        private static void SelectMatchingItem(ComboBox combo, string value)
        {
            if (combo == null) return;

            // A blank value clears the selection instead of keeping the current one. Otherwise a
            // blank saved state would leave the first region, chosen by the reload, selected and
            // later stored.
            if (string.IsNullOrWhiteSpace(value))
            {
                combo.SelectedIndex = -1;
                return;
            }

            foreach (object item in combo.Items)
            {
                // Items are compared by their ToString text, so any item object works as long as
                // that text has the "Name - Code" form. Null items give null text, which
                // LocationTextsMatch rejects, so they are passed over.
                string text = item?.ToString();
                if (LocationTextsMatch(text, value))
                {
                    combo.SelectedItem = item;
                    return;
                }
            }

            // Do not guess (e.g. IN ministry → Assam). Leave blank.
            combo.SelectedIndex = -1;
        }
        /// <summary>
        /// Decides whether a combo item and a wanted value name the same place. Both are trimmed
        /// and blanks never match. Ignoring case, it then accepts an exact match, either side being
        /// the name part of the other's "Name - Code" text, or either side being the code part.
        /// Item "Ontario - ON" matches "ontario", "ON" and "Ontario - ON". Item "Indiana - IN" does
        /// not match "India", because "Indiana" is not followed by " -".
        /// </summary>
        private static bool LocationTextsMatch(string item, string wanted)
        {
            if (string.IsNullOrWhiteSpace(item) || string.IsNullOrWhiteSpace(wanted)) return false;

            // Trimming both sides lets values saved with stray spaces still match, after the blank
            // check has already rejected whitespace-only text.
            item = item.Trim();
            wanted = wanted.Trim();

            // The exact test covers a stored full display text such as "Texas - TX", and also the
            // placeholder row itself.
            if (string.Equals(item, wanted, StringComparison.OrdinalIgnoreCase))
                return true;

            // Saved code may match display "Name - CODE" or saved name may match name portion.
            return item.StartsWith(wanted + " -", StringComparison.OrdinalIgnoreCase)
                || wanted.StartsWith(item + " -", StringComparison.OrdinalIgnoreCase)
                || item.EndsWith(" - " + wanted, StringComparison.OrdinalIgnoreCase)
                || wanted.EndsWith(" - " + item, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reloads regions after a country change made by the user, or by code that has not set
        /// _suppressCountryChange. The reload selects the first region, or the placeholder for a
        /// country without regions.
        /// </summary>
        private void CountryComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_suppressCountryChange) return;
            LoadRegionsForSelectedCountry();
        }

        /// <summary>
        /// Rebuilds the state combo for the current country text in one of three ways. A blank
        /// country gives an empty, enabled combo with nothing selected. A country with regions
        /// lists them as "Name - Code", enables the combo and selects the first row. Any other
        /// country, including one whose code cannot be extracted, shows only the placeholder row,
        /// selected and disabled. For example, "Canada - CA" yields 13 items with "Alberta - AB"
        /// selected, while a typed "India" yields the placeholder.
        /// </summary>
        private void LoadRegionsForSelectedCountry()
        {
            // Returns before touching anything while the state combo is not bound.
            if (_stateComboBox == null) return;

            string display = SelectedCountryDisplay();
            // Items are cleared before the blank check, so a blank country also drops the previous
            // country's regions.
            _stateComboBox.Items.Clear();

            if (string.IsNullOrWhiteSpace(display))
            {
                _stateComboBox.Enabled = true;
                _stateComboBox.SelectedIndex = -1;
                return;
            }

            string code = ExtractCountryCode(display);
            // Each call builds a new list, so nothing is cached or shared between reloads.
            List<(string Name, string Code)> regions = GetRegions(code);

            if (regions.Count > 0)
            {
                // FormatRegion turns ("Ontario", "ON") into "Ontario - ON". The strings are cast
                // to object because the combo's Items.AddRange takes an object array.
                _stateComboBox.Items.AddRange(regions.Select(r => FormatRegion(r.Name, r.Code)).Cast<object>().ToArray());
                _stateComboBox.Enabled = true;
                _stateComboBox.SelectedIndex = 0;
            }
            else
            {
                // NormalizeStoredRegion maps this text back to an empty string, so choosing such a
                // country stores no state.
                _stateComboBox.Items.Add(NoRegionRequiredText);
                _stateComboBox.SelectedIndex = 0;
                // The combo is disabled after the placeholder is selected, so the placeholder
                // stays visible while the user cannot change the state.
                _stateComboBox.Enabled = false;
            }
        }

        /// <summary>Selected item text, else the combo's raw Text.</summary>
        private string SelectedCountryDisplay()
        {
            // Uses the selected item's text first and falls back to the combo's Text, so text
            // typed into an editable combo is still used when it selects no item. Both paths trim
            // the result. An unbound combo yields an empty string, which
            // LoadRegionsForSelectedCountry treats as no country.
            string fromSelected = _countryComboBox?.SelectedItem?.ToString() ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(fromSelected)) return fromSelected.Trim();
            return (_countryComboBox?.Text ?? string.Empty).Trim();
        }

        private static string FormatRegion(string name, string code)
        {
            // A blank code gives just the name, or an empty string for a null name, instead of a
            // trailing " - ". Such a bare name still matches a saved "Name - Code" text through
            // LocationTextsMatch's reverse tests.
            if (string.IsNullOrWhiteSpace(code)) return name ?? string.Empty;
            return $"{name} - {code}";
        }

        /// <summary>
        /// Suffix after " - ", or a bare two-letter code. Do NOT treat longer text as a code — "India" ends with
        /// "in" and would become US/Indiana.
        /// </summary>
        private static string ExtractCountryCode(string displayText)
        {
            // Blank input gives an empty code, which GetRegions sends to its default empty list.
            if (string.IsNullOrWhiteSpace(displayText)) return string.Empty;
            // En and em dashes are turned into hyphens first, so "Canada – CA" typed with a
            // typographic dash still splits into name and code.
            string clean = displayText.Trim().Replace('–', '-').Replace('—', '-');
            // The separator needs a space on each side, so hyphens inside names do not split.
            // "Congo (Congo-Brazzaville) - CG" gives the parts "Congo (Congo-Brazzaville)" and
            // "CG", and the last part, "CG", is returned. A trailing separator, as in "Canada - ",
            // gives an empty last part and so an empty code.
            string[] parts = clean.Split(new[] { " - " }, StringSplitOptions.None);
            if (parts.Length > 1)
                return parts[parts.Length - 1].Trim().ToUpperInvariant();
            // Input of exactly two characters is taken as a bare code: "ca" becomes "CA". Any
            // other text without " - " gives an empty code.
            if (clean.Length == 2)
                return clean.ToUpperInvariant();
            return string.Empty;
        }
        /// <summary>
        /// Maps a country code to its region list. The code is trimmed and upper-cased first, so "
        /// us " and "US" behave alike. An unknown code gets an empty list, and so does every
        /// country whose list method builds none. LoadRegionsForSelectedCountry shows either kind
        /// of empty list as the placeholder row.
        /// </summary>
        private List<(string Name, string Code)> GetRegions(string countryCode)
        {
            // A null code makes the switch value null, which matches no case and falls through to
            // the default branch.
            switch (countryCode?.Trim().ToUpperInvariant())
            {
                case "AF": return AfghanistanRegions();
                case "AL": return AlbaniaRegions();
                case "DZ": return AlgeriaRegions();
                case "AD": return AndorraRegions();
                case "AO": return AngolaRegions();
                case "AG": return AntiguaAndBarbudaRegions();
                case "AR": return ArgentinaRegions();
                case "AM": return ArmeniaRegions();
                case "AU": return AustraliaRegions();
                case "AT": return AustriaRegions();
                case "AZ": return AzerbaijanRegions();
                case "BS": return BahamasRegions();
                case "BH": return BahrainRegions();
                case "BD": return BangladeshRegions();
                case "BB": return BarbadosRegions();
                case "BY": return BelarusRegions();
                case "BE": return BelgiumRegions();
                case "BZ": return BelizeRegions();
                case "BJ": return BeninRegions();
                case "BT": return BhutanRegions();
                case "BO": return BoliviaRegions();
                case "BA": return BosniaAndHerzegovinaRegions();
                case "BW": return BotswanaRegions();
                case "BR": return BrazilRegions();
                case "BN": return BruneiRegions();
                case "BG": return BulgariaRegions();
                case "BF": return BurkinaFasoRegions();
                case "BI": return BurundiRegions();
                case "CV": return CaboVerdeRegions();
                case "KH": return CambodiaRegions();
                case "CM": return CameroonRegions();
                case "CA": return CanadaRegions();
                case "CF": return CentralAfricanRepublicRegions();
                case "TD": return ChadRegions();
                case "CL": return ChileRegions();
                case "CN": return ChinaRegions();
                case "CO": return ColombiaRegions();
                case "KM": return ComorosRegions();
                case "CG": return CongoBrazzavilleRegions();
                case "CR": return CostaRicaRegions();
                case "HR": return CroatiaRegions();
                case "CU": return CubaRegions();
                case "CY": return CyprusRegions();
                case "CZ": return CzechiaRegions();
                case "DK": return DenmarkRegions();
                case "DJ": return DjiboutiRegions();
                case "DM": return DominicaRegions();
                case "DO": return DominicanRepublicRegions();
                case "EC": return EcuadorRegions();
                case "EG": return EgyptRegions();
                case "SV": return ElSalvadorRegions();
                case "GQ": return EquatorialGuineaRegions();
                case "ER": return EritreaRegions();
                case "EE": return EstoniaRegions();
                case "SZ": return EswatiniRegions();
                case "ET": return EthiopiaRegions();
                case "FJ": return FijiRegions();
                case "FI": return FinlandRegions();
                case "FR": return FranceRegions();
                case "GA": return GabonRegions();
                case "GM": return GambiaRegions();
                case "GE": return GeorgiaRegions();
                case "DE": return GermanyRegions();
                case "GH": return GhanaRegions();
                case "GR": return GreeceRegions();
                case "GD": return GrenadaRegions();
                case "GT": return GuatemalaRegions();
                case "GN": return GuineaRegions();
                case "GW": return GuineaBissauRegions();
                case "GY": return GuyanaRegions();
                case "HT": return HaitiRegions();
                case "HN": return HondurasRegions();
                case "HU": return HungaryRegions();
                case "IS": return IcelandRegions();
                case "IN": return IndiaRegions();
                case "ID": return IndonesiaRegions();
                case "IR": return IranRegions();
                case "IQ": return IraqRegions();
                case "IE": return IrelandRegions();
                case "IL": return IsraelRegions();
                case "IT": return ItalyRegions();
                case "JM": return JamaicaRegions();
                case "JP": return JapanRegions();
                case "JO": return JordanRegions();
                case "KZ": return KazakhstanRegions();
                case "KE": return KenyaRegions();
                case "KI": return KiribatiRegions();
                // The codes KP and KR have separate cases and separate methods, so each of these
                // two countries gets its own list.
                case "KP": return NorthKoreaRegions();
                case "KR": return SouthKoreaRegions();
                case "KW": return KuwaitRegions();
                case "KG": return KyrgyzstanRegions();
                case "LA": return LaosRegions();
                case "LV": return LatviaRegions();
                case "LB": return LebanonRegions();
                case "LS": return LesothoRegions();
                case "LR": return LiberiaRegions();
                case "LY": return LibyaRegions();
                case "LI": return LiechtensteinRegions();
                case "LT": return LithuaniaRegions();
                case "LU": return LuxembourgRegions();
                case "MG": return MadagascarRegions();
                case "MW": return MalawiRegions();
                case "MY": return MalaysiaRegions();
                case "MV": return MaldivesRegions();
                case "ML": return MaliRegions();
                case "MT": return MaltaRegions();
                case "MH": return MarshallIslandsRegions();
                case "MR": return MauritaniaRegions();
                case "MU": return MauritiusRegions();
                case "MX": return MexicoRegions();
                case "FM": return MicronesiaRegions();
                case "MD": return MoldovaRegions();
                case "MC": return MonacoRegions();
                case "MN": return MongoliaRegions();
                case "ME": return MontenegroRegions();
                case "MA": return MoroccoRegions();
                case "MZ": return MozambiqueRegions();
                case "MM": return MyanmarRegions();
                case "NA": return NamibiaRegions();
                case "NR": return NauruRegions();
                case "NP": return NepalRegions();
                case "NL": return NetherlandsRegions();
                case "NZ": return NewZealandRegions();
                case "NI": return NicaraguaRegions();
                case "NE": return NigerRegions();
                case "NG": return NigeriaRegions();
                case "MK": return NorthMacedoniaRegions();
                case "NO": return NorwayRegions();
                case "OM": return OmanRegions();
                case "PK": return PakistanRegions();
                case "PW": return PalauRegions();
                case "PS": return PalestineRegions();
                case "PA": return PanamaRegions();
                case "PG": return PapuaNewGuineaRegions();
                case "PY": return ParaguayRegions();
                case "PE": return PeruRegions();
                case "PH": return PhilippinesRegions();
                case "PL": return PolandRegions();
                case "PT": return PortugalRegions();
                case "QA": return QatarRegions();
                case "RO": return RomaniaRegions();
                case "RU": return RussiaRegions();
                case "RW": return RwandaRegions();
                case "KN": return SaintKittsAndNevisRegions();
                case "LC": return SaintLuciaRegions();
                case "VC": return SaintVincentAndTheGrenadinesRegions();
                case "WS": return SamoaRegions();
                case "SM": return SanMarinoRegions();
                case "ST": return SaoTomeAndPrincipeRegions();
                case "SA": return SaudiArabiaRegions();
                case "SN": return SenegalRegions();
                case "RS": return SerbiaRegions();
                case "SC": return SeychellesRegions();
                case "SL": return SierraLeoneRegions();
                case "SG": return SingaporeRegions();
                case "SK": return SlovakiaRegions();
                case "SI": return SloveniaRegions();
                case "SB": return SolomonIslandsRegions();
                case "SO": return SomaliaRegions();
                case "ZA": return SouthAfricaRegions();
                case "SS": return SouthSudanRegions();
                case "ES": return SpainRegions();
                case "LK": return SriLankaRegions();
                case "SD": return SudanRegions();
                case "SR": return SurinameRegions();
                case "SE": return SwedenRegions();
                case "CH": return SwitzerlandRegions();
                case "SY": return SyriaRegions();
                case "TJ": return TajikistanRegions();
                case "TZ": return TanzaniaRegions();
                case "TH": return ThailandRegions();
                case "TL": return TimorLesteRegions();
                case "TG": return TogoRegions();
                case "TO": return TongaRegions();
                case "TT": return TrinidadAndTobagoRegions();
                case "TN": return TunisiaRegions();
                case "TR": return TurkeyRegions();
                case "TM": return TurkmenistanRegions();
                case "TV": return TuvaluRegions();
                case "UG": return UgandaRegions();
                case "UA": return UkraineRegions();
                case "AE": return UAERegions();
                case "GB": return UKRegions();
                case "US": return USRegions();
                case "UY": return UruguayRegions();
                case "UZ": return UzbekistanRegions();
                case "VU": return VanuatuRegions();
                case "VA": return VaticanCityRegions();
                case "VE": return VenezuelaRegions();
                case "VN": return VietnamRegions();
                case "YE": return YemenRegions();
                case "ZM": return ZambiaRegions();
                case "ZW": return ZimbabweRegions();
                // AllCountries has no entry with any of these codes. They are reached when the
                // country combo's Text, rather than a listed item, carries one of them, such as a
                // typed "PR". Several of these methods return empty lists, so a typed "PR" shows
                // the placeholder row.
                case "AS": return AmericanSamoaRegions();
                case "GU": return GuamRegions();
                case "MP": return NorthernMarianaIslandsRegions();
                case "PR": return PuertoRicoRegions();
                case "VI": return USVirginIslandsRegions();
                case "HK": return HongKongRegions();
                case "MO": return MacauRegions();
                case "TW": return TaiwanRegions();
                case "XK": return KosovoRegions();
                case "FO": return FaroeIslandsRegions();
                case "GI": return GibraltarRegions();
                case "AX": return AlandIslandsRegions();
                // The default returns a new empty list instead of null, because the caller reads
                // Count without a null check.
                default: return new List<(string Name, string Code)>();
            }
        }

        // ------------------------------------------------------------------
        // Regions
        // ------------------------------------------------------------------
        private List<(string Name, string Code)> USRegions() => new()
        {
            ("Alabama", "AL"), ("Alaska", "AK"), ("Arizona", "AZ"), ("Arkansas", "AR"),
            ("California", "CA"), ("Colorado", "CO"), ("Connecticut", "CT"), ("Delaware", "DE"),
            ("Florida", "FL"), ("Georgia", "GA"), ("Hawaii", "HI"), ("Idaho", "ID"),
            ("Illinois", "IL"), ("Indiana", "IN"), ("Iowa", "IA"), ("Kansas", "KS"),
            ("Kentucky", "KY"), ("Louisiana", "LA"), ("Maine", "ME"), ("Maryland", "MD"),
            ("Massachusetts", "MA"), ("Michigan", "MI"), ("Minnesota", "MN"), ("Mississippi", "MS"),
            ("Missouri", "MO"), ("Montana", "MT"), ("Nebraska", "NE"), ("Nevada", "NV"),
            ("New Hampshire", "NH"), ("New Jersey", "NJ"), ("New Mexico", "NM"), ("New York", "NY"),
            ("North Carolina", "NC"), ("North Dakota", "ND"), ("Ohio", "OH"), ("Oklahoma", "OK"),
            ("Oregon", "OR"), ("Pennsylvania", "PA"), ("Rhode Island", "RI"), ("South Carolina", "SC"),
            ("South Dakota", "SD"), ("Tennessee", "TN"), ("Texas", "TX"), ("Utah", "UT"),
            ("Vermont", "VT"), ("Virginia", "VA"), ("Washington", "WA"), ("West Virginia", "WV"),
            ("Wisconsin", "WI"), ("Wyoming", "WY"), ("District of Columbia", "DC"),
            ("Puerto Rico", "PR"), ("Guam", "GU"), ("U.S. Virgin Islands", "VI"),
            ("American Samoa", "AS"), ("Northern Mariana Islands", "MP")
        };

        /// <summary>
        /// Each region method builds a new list on every call, and the list order is the order
        /// shown in the state combo. After a user country change the first entry is selected, so
        /// Alberta is Canada's default. A saved "QC" selects "Quebec - QC" through the code-suffix
        /// test.
        /// </summary>
        private List<(string Name, string Code)> CanadaRegions() => new()
        {
            ("Alberta", "AB"), ("British Columbia", "BC"), ("Manitoba", "MB"), ("New Brunswick", "NB"),
            ("Newfoundland and Labrador", "NL"), ("Northwest Territories", "NT"), ("Nova Scotia", "NS"),
            ("Nunavut", "NU"), ("Ontario", "ON"), ("Prince Edward Island", "PE"),
            ("Quebec", "QC"), ("Saskatchewan", "SK"), ("Yukon", "YT")
        };

        /// <summary>
        /// Region codes here have three letters, so the display is for example "Victoria - VIC". A
        /// saved "vic" still selects it because case is ignored. The two-letter rule in
        /// ExtractCountryCode applies only to country text, not to region codes.
        /// </summary>
        private List<(string Name, string Code)> AustraliaRegions() => new()
        {
            ("Australian Capital Territory", "ACT"), ("New South Wales", "NSW"),
            ("Northern Territory", "NT"), ("Queensland", "QLD"), ("South Australia", "SA"),
            ("Tasmania", "TAS"), ("Victoria", "VIC"), ("Western Australia", "WA")
        };

        /// <summary>
        /// Loaded for the country code GB. A saved "Scotland", "SCT" or "Scotland - SCT" all select
        /// the same row.
        /// </summary>
        private List<(string Name, string Code)> UKRegions() => new()
        {
            ("England", "ENG"), ("Northern Ireland", "NIR"), ("Scotland", "SCT"), ("Wales", "WAL")
        };

        /// <summary>
        /// Reached from "India - IN" or a bare "IN"; a plain "India" has no code and shows the
        /// placeholder row instead. A saved state code is matched only against this list once India
        /// is loaded: "KL" selects "Kerala - KL".
        /// </summary>
        private List<(string Name, string Code)> IndiaRegions() => new()
        {
            ("Andhra Pradesh", "AP"), ("Arunachal Pradesh", "AR"), ("Assam", "AS"), ("Bihar", "BR"),
            ("Chhattisgarh", "CG"), ("Goa", "GA"), ("Gujarat", "GJ"), ("Haryana", "HR"),
            ("Himachal Pradesh", "HP"), ("Jharkhand", "JH"), ("Karnataka", "KA"), ("Kerala", "KL"),
            ("Madhya Pradesh", "MP"), ("Maharashtra", "MH"), ("Manipur", "MN"), ("Meghalaya", "ML"),
            ("Mizoram", "MZ"), ("Nagaland", "NL"), ("Odisha", "OR"), ("Punjab", "PB"),
            ("Rajasthan", "RJ"), ("Sikkim", "SK"), ("Tamil Nadu", "TN"), ("Telangana", "TG"),
            ("Tripura", "TR"), ("Uttar Pradesh", "UP"), ("Uttarakhand", "UK"), ("West Bengal", "WB"),
            ("Andaman and Nicobar Islands", "AN"), ("Chandigarh", "CH"),
            ("Dadra and Nagar Haveli and Daman and Diu", "DH"), ("Delhi", "DL"),
            ("Jammu and Kashmir", "JK"), ("Ladakh", "LA"), ("Lakshadweep", "LD"), ("Puducherry", "PY")
        };

        /// <summary>
        /// Several names carry accented letters. OrdinalIgnoreCase ignores case but not accents, so
        /// "Yucatan" does not match "Yucatán - YU", while the code "YU" does.
        /// </summary>
        private List<(string Name, string Code)> MexicoRegions() => new()
        {
            ("Aguascalientes", "AG"), ("Baja California", "BC"), ("Baja California Sur", "BS"),
            ("Campeche", "CM"), ("Chiapas", "CS"), ("Chihuahua", "CH"), ("Ciudad de México", "CX"),
            ("Coahuila", "CO"), ("Colima", "CL"), ("Durango", "DG"), ("Guanajuato", "GT"),
            ("Guerrero", "GR"), ("Hidalgo", "HG"), ("Jalisco", "JA"), ("México", "EM"),
            ("Michoacán", "MI"), ("Morelos", "MO"), ("Nayarit", "NA"), ("Nuevo León", "NL"),
            ("Oaxaca", "OA"), ("Puebla", "PU"), ("Querétaro", "QT"), ("Quintana Roo", "QR"),
            ("San Luis Potosí", "SL"), ("Sinaloa", "SI"), ("Sonora", "SO"), ("Tabasco", "TB"),
            ("Tamaulipas", "TM"), ("Tlaxcala", "TL"), ("Veracruz", "VE"), ("Yucatán", "YU"), ("Zacatecas", "ZA")
        };

        /// <summary>
        /// A region code can equal another country's code: "BY" is Bavaria here and Belarus in
        /// AllCountries. Region codes are matched only inside the loaded list, so the two never
        /// meet.
        /// </summary>
        private List<(string Name, string Code)> GermanyRegions() => new()
        {
            ("Baden-Württemberg", "BW"), ("Bavaria", "BY"), ("Berlin", "BE"), ("Brandenburg", "BB"),
            ("Bremen", "HB"), ("Hamburg", "HH"), ("Hesse", "HE"), ("Lower Saxony", "NI"),
            ("Mecklenburg-Vorpommern", "MV"), ("North Rhine-Westphalia", "NW"), ("Rhineland-Palatinate", "RP"),
            ("Saarland", "SL"), ("Saxony", "SN"), ("Saxony-Anhalt", "ST"), ("Schleswig-Holstein", "SH"), ("Thuringia", "TH")
        };

        /// <summary>
        /// "Mato Grosso" and "Mato Grosso do Sul" share a prefix. The name test needs " -" right
        /// after the whole saved name, so "Mato Grosso" selects only "Mato Grosso - MT".
        /// </summary>
        private List<(string Name, string Code)> BrazilRegions() => new()
        {
            ("Acre", "AC"), ("Alagoas", "AL"), ("Amapá", "AP"), ("Amazonas", "AM"),
            ("Bahia", "BA"), ("Ceará", "CE"), ("Distrito Federal", "DF"), ("Espírito Santo", "ES"),
            ("Goiás", "GO"), ("Maranhão", "MA"), ("Mato Grosso", "MT"), ("Mato Grosso do Sul", "MS"),
            ("Minas Gerais", "MG"), ("Pará", "PA"), ("Paraíba", "PB"), ("Paraná", "PR"),
            ("Pernambuco", "PE"), ("Piauí", "PI"), ("Rio de Janeiro", "RJ"), ("Rio Grande do Norte", "RN"),
            ("Rio Grande do Sul", "RS"), ("Rondônia", "RO"), ("Roraima", "RR"), ("Santa Catarina", "SC"),
            ("São Paulo", "SP"), ("Sergipe", "SE"), ("Tocantins", "TO")
        };

        /// <summary>
        /// Shaanxi ("SN") and Shanxi ("SX") differ by one letter. The name test compares the whole
        /// name part, so each saved name selects its own row.
        /// </summary>
        private List<(string Name, string Code)> ChinaRegions() => new()
        {
            ("Anhui", "AH"), ("Beijing", "BJ"), ("Chongqing", "CQ"), ("Fujian", "FJ"),
            ("Gansu", "GS"), ("Guangdong", "GD"), ("Guangxi", "GX"), ("Guizhou", "GZ"),
            ("Hainan", "HI"), ("Hebei", "HE"), ("Heilongjiang", "HL"), ("Henan", "HA"),
            ("Hubei", "HB"), ("Hunan", "HN"), ("Jiangsu", "JS"), ("Jiangxi", "JX"),
            ("Jilin", "JL"), ("Liaoning", "LN"), ("Inner Mongolia", "NM"), ("Ningxia", "NX"),
            ("Qinghai", "QH"), ("Shaanxi", "SN"), ("Shandong", "SD"), ("Shanghai", "SH"),
            ("Shanxi", "SX"), ("Sichuan", "SC"), ("Tianjin", "TJ"), ("Tibet", "XZ"),
            ("Xinjiang", "XJ"), ("Yunnan", "YN"), ("Zhejiang", "ZJ")
        };

        /// <summary>
        /// Codes are two-digit numbers stored as text, so the display reads "Tokyo - 13" and a
        /// saved "13" selects it. A saved "1" does not select "Hokkaido - 01", because the suffix
        /// text must be equal.
        /// </summary>
        private List<(string Name, string Code)> JapanRegions() => new()
        {
            ("Hokkaido", "01"), ("Aomori", "02"), ("Iwate", "03"), ("Miyagi", "04"), ("Akita", "05"),
            ("Yamagata", "06"), ("Fukushima", "07"), ("Ibaraki", "08"), ("Tochigi", "09"), ("Gunma", "10"),
            ("Saitama", "11"), ("Chiba", "12"), ("Tokyo", "13"), ("Kanagawa", "14"), ("Niigata", "15"),
            ("Toyama", "16"), ("Ishikawa", "17"), ("Fukui", "18"), ("Yamanashi", "19"), ("Nagano", "20"),
            ("Gifu", "21"), ("Shizuoka", "22"), ("Aichi", "23"), ("Mie", "24"), ("Shiga", "25"), ("Kyoto", "26"),
            ("Osaka", "27"), ("Hyogo", "28"), ("Nara", "29"), ("Wakayama", "30"), ("Tottori", "31"), ("Shimane", "32"),
            ("Okayama", "33"), ("Hiroshima", "34"), ("Yamaguchi", "35"), ("Tokushima", "36"), ("Kagawa", "37"), ("Ehime", "38"),
            ("Kochi", "39"), ("Fukuoka", "40"), ("Saga", "41"), ("Nagasaki", "42"), ("Kumamoto", "43"), ("Oita", "44"),
            ("Miyazaki", "45"), ("Kagoshima", "46"), ("Okinawa", "47")
        };

        /// <summary>
        /// Some names here also appear in other countries' lists, such as Córdoba under Colombia.
        /// Only the selected country's list is loaded, so a saved "Córdoba" resolves within
        /// whichever country is chosen.
        /// </summary>
        private List<(string Name, string Code)> ArgentinaRegions() => new()
        {
            ("Buenos Aires", "BA"), ("Catamarca", "CT"), ("Chaco", "CH"), ("Chubut", "CU"),
            ("Córdoba", "CB"), ("Corrientes", "CR"), ("Entre Ríos", "ER"), ("Formosa", "FO"),
            ("Jujuy", "JU"), ("La Pampa", "LP"), ("La Rioja", "LR"), ("Mendoza", "MZ"), ("Misiones", "MI"),
            ("Neuquén", "NQ"), ("Río Negro", "RN"), ("Salta", "SA"), ("San Juan", "SJ"), ("San Luis", "SL"),
            ("Santa Cruz", "SC"), ("Santa Fe", "SF"), ("Santiago del Estero", "SE"), ("Tierra del Fuego", "TF"), ("Tucumán", "TU")
        };

        /// <summary>
        /// "KwaZulu-Natal - KZN" shows that region codes can be three letters. "north west" selects
        /// "North West - NW" because case is ignored, and it cannot match "Northern Cape - NC".
        /// </summary>
        private List<(string Name, string Code)> SouthAfricaRegions() => new()
        {
            ("Eastern Cape", "EC"), ("Free State", "FS"), ("Gauteng", "GP"), ("KwaZulu-Natal", "KZN"),
            ("Limpopo", "LP"), ("Mpumalanga", "MP"), ("Northern Cape", "NC"), ("North West", "NW"), ("Western Cape", "WC")
        };

        /// <summary>
        /// "Niger - NI" here is a state name. The country "Niger - NE" has its own, empty list, so
        /// the two never share a combo.
        /// </summary>
        private List<(string Name, string Code)> NigeriaRegions() => new()
        {
            ("Abia", "AB"), ("Adamawa", "AD"), ("Akwa Ibom", "AK"), ("Anambra", "AN"),
            ("Bauchi", "BA"), ("Bayelsa", "BY"), ("Benue", "BE"), ("Borno", "BO"),
            ("Cross River", "CR"), ("Delta", "DE"), ("Ebonyi", "EB"), ("Edo", "ED"),
            ("Ekiti", "EK"), ("Enugu", "EN"), ("Gombe", "GO"), ("Imo", "IM"),
            ("Jigawa", "JI"), ("Kaduna", "KD"), ("Kano", "KN"), ("Katsina", "KT"),
            ("Kebbi", "KE"), ("Kogi", "KO"), ("Kwara", "KW"), ("Lagos", "LA"),
            ("Nasarawa", "NA"), ("Niger", "NI"), ("Ogun", "OG"), ("Ondo", "ON"),
            ("Osun", "OS"), ("Oyo", "OY"), ("Plateau", "PL"), ("Rivers", "RV"),
            ("Sokoto", "SO"), ("Taraba", "TA"), ("Yobe", "YO"), ("Zamfara", "ZA")
        };

        /// <summary>
        /// Names are in Italian, so a saved "Lombardia" or "LO" selects "Lombardia - LO", but an
        /// English spelling of the same region matches nothing.
        /// </summary>
        private List<(string Name, string Code)> ItalyRegions() => new()
        {
            ("Abruzzo", "AB"), ("Basilicata", "BA"), ("Calabria", "CA"), ("Campania", "CM"),
            ("Emilia-Romagna", "ER"), ("Friuli Venezia Giulia", "FG"), ("Lazio", "LA"),
            ("Liguria", "LI"), ("Lombardia", "LO"), ("Marche", "MA"), ("Molise", "MO"),
            ("Piemonte", "PI"), ("Puglia", "PU"), ("Sardegna", "SA"), ("Sicilia", "SI"),
            ("Toscana", "TO"), ("Trentino-Alto Adige", "TA"), ("Umbria", "UM"), ("Valle d'Aosta", "VA"), ("Veneto", "VE")
        };

        /// <summary>
        /// "La Rioja" also appears under Argentina, with the code "LR", and here with "RI". A
        /// stored state is therefore only meaningful together with its stored country.
        /// </summary>
        private List<(string Name, string Code)> SpainRegions() => new()
        {
            ("Andalucía", "AN"), ("Aragón", "AR"), ("Asturias", "AS"), ("Balearic Islands", "IB"),
            ("Basque Country", "PV"), ("Canary Islands", "CN"), ("Cantabria", "CB"), ("Castile and León", "CL"),
            ("Castilla-La Mancha", "CM"), ("Catalonia", "CT"), ("Community of Madrid", "MD"), ("Extremadura", "EX"),
            ("Galicia", "GA"), ("La Rioja", "RI"), ("Navarre", "NC"), ("Region of Murcia", "MU"), ("Valencian Community", "VC")
        };

        /// <summary>
        /// Three-letter codes such as "IDF". The display is "Île-de-France - IDF", and a saved
        /// "idf" selects it.
        /// </summary>
        private List<(string Name, string Code)> FranceRegions() => new()
        {
            ("Auvergne-Rhône-Alpes", "ARA"), ("Bourgogne-Franche-Comté", "BFC"), ("Brittany", "BRE"),
            ("Centre-Val de Loire", "CVL"), ("Corsica", "COR"), ("Grand Est", "GES"), ("Hauts-de-France", "HDF"),
            ("Île-de-France", "IDF"), ("Normandy", "NOR"), ("Nouvelle-Aquitaine", "NAQ"), ("Occitanie", "OCC"),
            ("Pays de la Loire", "PDL"), ("Provence-Alpes-Côte d'Azur", "PAC")
        };

        /// <summary>
        /// A saved value that is not in this list leaves the state unselected; no nearest entry is
        /// chosen.
        /// </summary>
        private List<(string Name, string Code)> RussiaRegions() => new()
        {
            ("Adygea", "AD"), ("Altai Republic", "AL"), ("Bashkortostan", "BA"), ("Buryatia", "BU"),
            ("Chechnya", "CE"), ("Chuvashia", "CU"), ("Dagestan", "DA"), ("Ingushetia", "IN"), ("Kabardino-Balkaria", "KB"),
            ("Kalmykia", "KL"), ("Karachay-Cherkessia", "KC"), ("Karelia", "KR"), ("Khakassia", "KK"), ("Komi", "KO"),
            ("Mari El", "ME"), ("Mordovia", "MO"), ("North Ossetia-Alania", "NO"), ("Tatarstan", "TA"), ("Tuva", "TU"), ("Udmurtia", "UD")
        };

        /// <summary>
        /// The list order is not the code order: Penang "07" follows Perlis "09". Matching uses
        /// text, so the order only affects display and which row is selected first by default.
        /// </summary>
        private List<(string Name, string Code)> MalaysiaRegions() => new()
        {
            ("Johor", "01"), ("Kedah", "02"), ("Kelantan", "03"), ("Melaka", "04"), ("Negeri Sembilan", "05"),
            ("Pahang", "06"), ("Perak", "08"), ("Perlis", "09"), ("Penang", "07"), ("Sabah", "12"),
            ("Sarawak", "13"), ("Selangor", "10"), ("Terengganu", "11"), ("Federal Territory of Kuala Lumpur", "14"),
            ("Federal Territory of Labuan", "15"), ("Federal Territory of Putrajaya", "16")
        };

        /// <summary>
        /// Names such as "CALABARZON" are stored in capitals, and matching ignores case, so
        /// "Calabarzon" also selects "CALABARZON - CAL".
        /// </summary>
        private List<(string Name, string Code)> PhilippinesRegions() => new()
        {
            ("Ilocos Region", "ILR"), ("Cagayan Valley", "CAV"), ("Central Luzon", "CLR"), ("CALABARZON", "CAL"),
            ("MIMAROPA", "MIM"), ("Bicol Region", "BIC"), ("Western Visayas", "WES"), ("Central Visayas", "CES"),
            ("Eastern Visayas", "EAS"), ("Zamboanga Peninsula", "ZAP"), ("Northern Mindanao", "NMM"), ("Davao Region", "DAV"),
            ("SOCCSKSARGEN", "SOC"), ("Caraga", "CAR"), ("Bangsamoro Autonomous Region in Muslim Mindanao", "BAR")
        };

        /// <summary>
        /// Several names begin with a compass word ("East Java", "West Java"). Each needs its full
        /// name or code to match, because the name test requires " -" right after the saved text.
        /// </summary>
        private List<(string Name, string Code)> IndonesiaRegions() => new()
        {
            ("Aceh", "AC"), ("Bali", "BA"), ("Banten", "BT"), ("Bengkulu", "BE"), ("Central Java", "JT"),
            ("Central Kalimantan", "KT"), ("Central Sulawesi", "ST"), ("East Java", "JI"), ("East Kalimantan", "KI"),
            ("East Nusa Tenggara", "NT"), ("Gorontalo", "GO"), ("Jakarta", "JK"), ("Jambi", "JA"), ("Lampung", "LA"),
            ("Maluku", "MA"), ("North Kalimantan", "KU"), ("North Maluku", "MU"), ("North Sulawesi", "SA"),
            ("North Sumatra", "SU"), ("Papua", "PA"), ("Riau", "RI"), ("Riau Islands", "KR"), ("South Kalimantan", "KS"),
            ("South Sulawesi", "SG"), ("South Sumatra", "SS"), ("Southeast Sulawesi", "SE"), ("West Java", "JB"),
            ("West Kalimantan", "KB"), ("West Nusa Tenggara", "NB"), ("West Papua", "PB"), ("West Sulawesi", "SR"),
            ("West Sumatra", "SB"), ("Yogyakarta", "YO")
        };

        /// <summary>
        /// Numeric codes kept as text: "Bangkok - 10" is selected by "10" or by "bangkok".
        /// </summary>
        private List<(string Name, string Code)> ThailandRegions() => new()
        {
            ("Bangkok", "10"), ("Chiang Mai", "50"), ("Chonburi", "20"), ("Khon Kaen", "40"), ("Nakhon Ratchasima", "30"),
            ("Phuket", "83"), ("Surat Thani", "84"), ("Ubon Ratchathani", "34"), ("Yala", "95")
        };

        /// <summary>
        /// "North Region" and "North-East Region" share a beginning, but only "North Region - NR"
        /// is followed by " -" after "North Region", so that saved name selects just that row.
        /// </summary>
        private List<(string Name, string Code)> SingaporeRegions() => new()
        {
            ("Central Region", "CR"), ("East Region", "ER"), ("North Region", "NR"), ("North-East Region", "NER"), ("West Region", "WR")
        };

        /// <summary>
        /// "Punjab - PB" also appears under India with the same name and code. Each country's list
        /// is loaded separately, so a saved "Punjab" selects the row of the current country.
        /// </summary>
        private List<(string Name, string Code)> PakistanRegions() => new()
        {
            ("Punjab", "PB"), ("Sindh", "SD"), ("Khyber Pakhtunkhwa", "KP"), ("Balochistan", "BA"),
            ("Islamabad Capital Territory", "ICT"), ("Azad Jammu and Kashmir", "AJK"), ("Gilgit-Baltistan", "GB")
        };

        /// <summary>
        /// Cairo has the one-letter code "C", so the display is "Cairo - C" and a saved "c" selects
        /// it through the suffix test.
        /// </summary>
        private List<(string Name, string Code)> EgyptRegions() => new()
        {
            ("Cairo", "C"), ("Alexandria", "ALX"), ("Giza", "GZ"), ("Luxor", "LX"), ("Aswan", "ASN"), ("Suez", "SUZ"),
            ("Port Said", "PS"), ("Ismailia", "IS"), ("Fayoum", "FY"), ("Minya", "MN")
        };

        /// <summary>
        /// Reached through the country code "AE"; region codes here mix two and three letters, such
        /// as "DU" and "RAK".
        /// </summary>
        private List<(string Name, string Code)> UAERegions() => new()
        {
            ("Abu Dhabi", "AZ"), ("Dubai", "DU"), ("Sharjah", "SH"), ("Ajman", "AJ"), ("Umm Al Quwain", "UAQ"),
            ("Ras Al Khaimah", "RAK"), ("Fujairah", "FUJ")
        };

        /// <summary>
        /// Numeric codes with a leading zero: "06" selects "Ankara - 06", while "6" matches
        /// nothing.
        /// </summary>
        private List<(string Name, string Code)> TurkeyRegions() => new()
        {
            ("Adana", "01"), ("Ankara", "06"), ("Antalya", "07"), ("Bursa", "16"), ("Istanbul", "34"),
            ("Izmir", "35"), ("Konya", "42"), ("Mersin", "33"), ("Sakarya", "54"), ("Trabzon", "61")
        };

        /// <summary>
        /// Selected by the district name or its code, such as "Haifa District" or "HA".
        /// </summary>
        private List<(string Name, string Code)> IsraelRegions() => new()
        {
            ("Central District", "MD"), ("Haifa District", "HA"), ("Jerusalem District", "JM"),
            ("Northern District", "ZN"), ("Southern District", "AD"), ("Tel Aviv District", "TA")
        };

        /// <summary>
        /// The list order differs from the code order, for example "Asir - 14" sits before "Tabuk -
        /// 07"; only the display order is affected.
        /// </summary>
        private List<(string Name, string Code)> SaudiArabiaRegions() => new()
        {
            ("Riyadh", "01"), ("Makkah", "02"), ("Medina", "03"), ("Eastern Province", "04"),
            ("Asir", "14"), ("Tabuk", "07"), ("Hail", "05"), ("Jazan", "09"), ("Najran", "10"), ("Al Bahah", "11")
        };

        /// <summary>
        /// Numeric codes as text: a saved "11" selects "Seoul - 11", and "Jeju-do" selects "Jeju-do
        /// - 49".
        /// </summary>
        private List<(string Name, string Code)> SouthKoreaRegions() => new()
        {
            ("Seoul", "11"), ("Busan", "26"), ("Daegu", "27"), ("Incheon", "28"), ("Gwangju", "29"),
            ("Daejeon", "30"), ("Ulsan", "31"), ("Sejong", "36"), ("Gyeonggi-do", "41"), ("Gangwon-do", "42"),
            ("Chungcheongbuk-do", "43"), ("Chungcheongnam-do", "44"), ("Jeollabuk-do", "45"),
            ("Jeollanam-do", "46"), ("Gyeongsangbuk-do", "47"), ("Gyeongsangnam-do", "48"), ("Jeju-do", "49")
        };

        /// <summary>
        /// Three-letter codes; a saved "TPE" selects "Taipei - TPE".
        /// </summary>
        private List<(string Name, string Code)> TaiwanRegions() => new()
        {
            ("Taipei", "TPE"), ("Kaohsiung", "KHH"), ("Taichung", "TXG"), ("Tainan", "TNN"), ("Hsinchu", "HSZ"),
            ("Keelung", "KEE"), ("Chiayi", "CYI"), ("Miaoli", "MIA"), ("Changhua", "CHA"), ("Nantou", "NAN"),
            ("Yunlin", "YUN"), ("Pingtung", "PTT"), ("Taitung", "TTT"), ("Hualien", "HUA"), ("Yilan", "ILA")
        };

        /// <summary>
        /// Reached through "Hong Kong - HK" in AllCountries, giving a three-row list with "Hong
        /// Kong Island - HKI" selected by default.
        /// </summary>
        private List<(string Name, string Code)> HongKongRegions() => new()
        {
            ("Hong Kong Island", "HKI"), ("Kowloon", "KL"), ("New Territories", "NT")
        };

        /// <summary>
        /// "MP" here is a Macau region code, while it is also the code of the Northern Mariana
        /// Islands case in GetRegions. Region codes are only matched inside the loaded list.
        /// </summary>
        private List<(string Name, string Code)> MacauRegions() => new()
        {
            ("Macau Peninsula", "MP"), ("Taipa", "TP"), ("Coloane", "CO")
        };

        /// <summary>
        /// Names carry accents, such as "Atlántico" and "Bolívar"; a saved name without the accent
        /// matches nothing.
        /// </summary>
        private List<(string Name, string Code)> ColombiaRegions() => new()
        {
            ("Amazonas", "AMA"), ("Antioquia", "ANT"), ("Arauca", "ARA"), ("Atlántico", "ATL"), ("Bolívar", "BOL"),
            ("Boyacá", "BOY"), ("Caldas", "CAL"), ("Caquetá", "CAQ"), ("Casanare", "CAS"), ("Cauca", "CAU"),
            ("Cesar", "CES"), ("Chocó", "CHO"), ("Córdoba", "COR"), ("Cundinamarca", "CUN"), ("Guainía", "GUA"),
            ("Guaviare", "GUV"), ("Huila", "HUI"), ("La Guajira", "GUA"), ("Magdalena", "MAG"), ("Meta", "MET"),
            ("Nariño", "NAR"), ("Norte de Santander", "NSA"), ("Putumayo", "PUT"), ("Quindío", "QUI"), ("Risaralda", "RIS"),
            ("San Andrés y Providencia", "SAN"), ("Santander", "SAN"), ("Sucre", "SUC"), ("Tolima", "TOL"),
            ("Valle del Cauca", "VAC"), ("Vaupés", "VAU"), ("Vichada", "VIC")
        };

        private List<(string Name, string Code)> DominicanRepublicRegions() => new()
        {
            ("Azua", "AZ"), ("Bahoruco", "BA"), ("Barahona", "BA"), ("Dajabón", "DA"), ("Duarte", "DU"),
            ("Elías Piña", "EP"), ("El Seibo", "ES"), ("Hato Mayor", "HM"), ("Independencia", "IN"), ("La Altagracia", "LA"),
            ("La Romana", "LR"), ("La Vega", "LV"), ("María Trinidad Sánchez", "MTS"), ("Monte Cristi", "MC"), ("Pedernales", "PE"),
            ("Peravia", "PE"), ("Puerto Plata", "PP"), ("Samaná", "SA"), ("San Cristóbal", "SC"), ("San José de Ocoa", "SJO"),
            ("San Juan", "SJ"), ("San Pedro de Macorís", "SPM"), ("Santiago", "SG"), ("Santiago Rodríguez", "SR"), ("Valverde", "VA")
        };

        /// <summary>
        /// Reached through the code "MP", which AllCountries does not list, so only a typed country
        /// text carrying that code loads these four rows.
        /// </summary>
        private List<(string Name, string Code)> NorthernMarianaIslandsRegions() => new()
        {
            ("Saipan", "SPN"), ("Tinian", "TIN"), ("Rota", "ROT"), ("Northern Islands", "NIR")
        };

        /// <summary>
        /// Selected by name or code, such as "Auckland" or "AKL".
        /// </summary>
        private List<(string Name, string Code)> NewZealandRegions() => new()
        {
            ("Auckland", "AKL"), ("Wellington", "WLG"), ("Christchurch", "CHC"), ("Hamilton", "HAM"), ("Tauranga", "TRG"),
            ("Napier", "NPE"), ("Dunedin", "DUD"), ("Palmerston North", "PMR"), ("Nelson", "NSN"), ("Rotorua", "ROT"),
            ("New Plymouth", "NPL"), ("Whangarei", "WHG"), ("Invercargill", "IVC"), ("Gisborne", "GIS"), ("Timaru", "TIM"),
            ("Hastings", "HAS"), ("Queenstown", "QUE"), ("Blenheim", "BLA"), ("Pukekohe", "PUK"), ("Masterton", "MAS")
        };

        private List<(string Name, string Code)> CambodiaRegions() => new()
        {
            ("Banteay Meanchey", "BM"), ("Battambang", "BB"), ("Kampong Cham", "KC"), ("Kampong Chhnang", "KCC"),
            ("Kampong Speu", "KPS"), ("Kampot", "KP"), ("Kandal", "KD"), ("Koh Kong", "KK"), ("Kratie", "KR"),
            ("Mondulkiri", "MD"), ("Phnom Penh", "PP"), ("Preah Vihear", "PV"), ("Prey Veng", "PV"), ("Pursat", "PS"),
            ("Ratanakiri", "RK"), ("Siem Reap", "SR"), ("Sihanoukville", "SV"), ("Stung Treng", "ST"), ("Svay Rieng", "SR"), ("Takeo", "TK")
        };

        private List<(string Name, string Code)> LaosRegions() => new()
        {
            ("Attapeu", "AT"), ("Bokeo", "BK"), ("Bolikhamsai", "BL"), ("Champasak", "CH"), ("Houaphanh", "HP"),
            ("Khammouane", "KM"), ("Luang Namtha", "LN"), ("Luang Prabang", "LP"), ("Oudomxay", "OX"), ("Phongsaly", "PS"),
            ("Salavan", "SV"), ("Savannakhet", "SK"), ("Vientiane", "VN"), ("Xaisomboun", "XS"), ("Xieng Khouang", "XK"), ("Sekong", "SG")
        };

        private List<(string Name, string Code)> MongoliaRegions() => new()
        {
            ("Arkhangai", "AR"), ("Bayankhongor", "BK"), ("Bulgan", "BG"), ("Govi-Altai", "GA"), ("Darhan-Uul", "DU"),
            ("Dornod", "DN"), ("Dornogovi", "DG"), ("Duvannur", "DV"), ("Khentii", "KH"), ("Khovd", "KD"), ("Khuvsgul", "KU"),
            ("Orkhon", "OR"), ("Selenge", "SE"), ("Tuv", "TV"), ("Uvs", "UV"), ("Zavkhan", "ZV")
        };

        private List<(string Name, string Code)> VietnamRegions() => new()
        {
            ("An Giang", "AG"), ("Bà Rịa-Vũng Tàu", "BRVT"), ("Bắc Giang", "BG"), ("Bắc Kạn", "BK"), ("Bạc Liêu", "BL"),
            ("Bắc Ninh", "BN"), ("Bến Tre", "BT"), ("Bình Định", "BD"), ("Bình Dương", "BDU"), ("Bình Phước", "BP"),
            ("Bình Thuận", "BTU"), ("Cà Mau", "CM"), ("Cần Thơ", "CT"), ("Cao Bằng", "CB"), ("Đà Nẵng", "DN"),
            ("Đắk Lắk", "DL"), ("Đắk Nông", "DN"), ("Điện Biên", "DB"), ("Đồng Nai", "DN"), ("Đồng Tháp", "DT"),
            ("Gia Lai", "GL"), ("Hà Giang", "HG"), ("Hà Nam", "HN"), ("Hà Nội", "HN"), ("Hà Tĩnh", "HT"),
            ("Hải Dương", "HD"), ("Hải Phòng", "HP"), ("Hậu Giang", "HG"), ("Hòa Bình", "HB"), ("Hưng Yên", "HY"),
            ("Khánh Hòa", "KH"), ("Kiên Giang", "KG"), ("Kon Tum", "KT"), ("Lai Châu", "LC"), ("Lâm Đồng", "LD"),
            ("Lạng Sơn", "LS"), ("Lào Cai", "LC"), ("Long An", "LA"), ("Nam Định", "ND"), ("Nghệ An", "NA"),
            ("Ninh Bình", "NB"), ("Ninh Thuận", "NT"), ("Phú Thọ", "PT"), ("Phú Yên", "PY"), ("Quảng Bình", "QB"),
            ("Quảng Nam", "QN"), ("Quảng Ngãi", "QNG"), ("Quảng Ninh", "QN"), ("Quảng Trị", "QT"), ("Sóc Trăng", "ST"),
            ("Sơn La", "SL"), ("Tây Ninh", "TN"), ("Thái Bình", "TB"), ("Thái Nguyên", "TN"), ("Thanh Hóa", "TH"),
            ("Thừa Thiên-Huế", "TTH"), ("Tiền Giang", "TG"), ("Trà Vinh", "TV"), ("Tuyên Quang", "TQ"), ("Vĩnh Long", "VL"),
            ("Vĩnh Phúc", "VP"), ("Yên Bái", "YB")
        };

        private List<(string Name, string Code)> MyanmarRegions() => new()
        {
            ("Yangon", "YG"), ("Mandalay", "MD"), ("Naypyidaw", "NP"), ("Sagaing", "SG"), ("Tanintharyi", "TN"),
            ("Bago", "BG"), ("Kachin", "KC"), ("Kayah", "KH"), ("Kayin", "KN"), ("Mon", "MN"), ("Rakhine", "RK"),
            ("Shan", "SH"), ("Chin", "CN"), ("Ayeyarwady", "AY"), ("Magway", "MG"),
            ("Mandalay", "MD"), ("Yangon", "YG"), ("Naypyidaw", "NP")
        };

        /// <summary>
        /// "Province No. 1" and "Province No. 2" share a prefix, but the name test needs " -" after
        /// the full saved name, so each selects its own row.
        /// </summary>
        private List<(string Name, string Code)> NepalRegions() => new()
        {
            ("Province No. 1", "01"), ("Province No. 2", "02"), ("Bagmati Province", "03"), ("Gandaki Province", "04"),
            ("Lumbini Province", "05"), ("Karnali Province", "06"), ("Sudurpashchim Province", "07")
        };

        /// <summary>
        /// Two-digit text codes: "01" selects "Dhaka - 01".
        /// </summary>
        private List<(string Name, string Code)> BangladeshRegions() => new()
        {
            ("Dhaka", "01"), ("Chittagong", "02"), ("Khulna", "03"), ("Rajshahi", "04"),
            ("Barisal", "05"), ("Sylhet", "06"), ("Rangpur", "07"), ("Mymensingh", "08")
        };

        private List<(string Name, string Code)> SriLankaRegions() => new()
        {
            ("Central Province", "CP"), ("Eastern Province", "EP"), ("North Central Province", "NCP"),
            ("Northern Province", "NP"), ("North Western Province", "NWP"), ("Sabaragamuwa Province", "SP"),
            ("Southern Province", "SP"), ("Uva Province", "UP"), ("Western Province", "WP")
        };

        private List<(string Name, string Code)> MaldivesRegions() => new()
        {
            ("Kaafu Atoll", "KA"), ("Alif Alif Atoll", "AA"), ("Alif Dhaal Atoll", "AD"), ("Baa Atoll", "BA"),
            ("Dhaalu Atoll", "DA"), ("Faafu Atoll", "FA"), ("Gaafu Alif Atoll", "GA"), ("Gaafu Dhaal Atoll", "GD"),
            ("Haa Alif Atoll", "HA"), ("Haa Dhaal Atoll", "HD"), ("Lhaviyani Atoll", "LH"), ("Meemu Atoll", "ME"),
            ("Noonu Atoll", "NO"), ("Raa Atoll", "RA"), ("Shaviyani Atoll", "SH"), ("Thaa Atoll", "TH"), ("Vaavu Atoll", "VA")
        };

        private List<(string Name, string Code)> BhutanRegions() => new()
        {
            ("Thimphu", "TH"), ("Phuentsholing", "PH"), ("Paro", "PA"), ("Punakha", "PU"), ("Wangdue Phodrang", "WP"),
            ("Bumthang", "BM"), ("Trashigang", "TG"), ("Samdrup Jongkhar", "SJ"), ("Lhuentse", "LH"), ("Mongar", "MG"),
            ("Zhemgang", "ZG"), ("Trongsa", "TS"), ("Sarpang", "SP"), ("Gasa", "GA"), ("Dagana", "DA"), ("Haa", "HA")
        };

        /// <summary>
        /// Reached from "Timor-Leste (East Timor) - TL"; the hyphen inside the name does not split,
        /// because ExtractCountryCode splits only on " - ".
        /// </summary>
        private List<(string Name, string Code)> TimorLesteRegions() => new()
        {
            ("Aileu", "AL"), ("Ainaro", "AN"), ("Baucau", "BA"), ("Bobonaro", "BO"), ("Cova Lima", "CL"), ("Dili", "DI"),
            ("Ermera", "ER"), ("Lautém", "LT"), ("Liquiçá", "LI"), ("Manatuto", "MT"), ("Manufahi", "MF"), ("Viqueque", "VI")
        };

        /// <summary>
        /// Reached through the code "XK", which AllCountries does not list, so only a typed country
        /// text carrying that code loads this list.
        /// </summary>
        private List<(string Name, string Code)> KosovoRegions() => new()
        {
            ("Pristina", "01"), ("Prizren", "02"), ("Peja", "03"), ("Gjakova", "04"), ("Gjilan", "05"),
            ("Mitrovica", "06"), ("Ferizaj", "07"), ("Podujeva", "08"), ("Suhareka", "09"), ("Vushtrri", "10"),
            ("Kamenica", "11"), ("Deçan", "12"), ("Istog", "13"), ("Leposaviq", "14"), ("Malisheva", "15"),
            ("Rahovec", "16"), ("Skenderaj", "17"), ("Dragash", "18")
        };

        private List<(string Name, string Code)> MontenegroRegions() => new()
        {
            ("Andrijevica", "01"), ("Bar", "02"), ("Berane", "03"), ("Bijelo Polje", "04"), ("Budva", "05"),
            ("Cetinje", "06"), ("Danilovgrad", "07"), ("Herceg Novi", "08"), ("Kolašin", "09"), ("Kotor", "10"),
            ("Mojkovac", "11"), ("Nikšić", "12"), ("Plav", "13"), ("Pljevlja", "14"), ("Plužine", "15"),
            ("Podgorica", "16"), ("Rožaje", "17"), ("Šavnik", "18"), ("Tivat", "19"), ("Ulcinj", "20"), ("Žabljak", "21")
        };

        /// <summary>
        /// Four rows; "Belgrade - BG" is the default after a user picks Serbia.
        /// </summary>
        private List<(string Name, string Code)> SerbiaRegions() => new()
        {
            ("Belgrade", "BG"), ("Vojvodina", "VO"), ("Šumadija and Western Serbia", "SW"), ("Southern and Eastern Serbia", "SE")
        };

        private List<(string Name, string Code)> VenezuelaRegions() => new()
        {
            ("Amazonas", "AM"), ("Anzoátegui", "AN"), ("Apure", "AP"), ("Aragua", "AR"), ("Barinas", "BA"),
            ("Bolívar", "BO"), ("Carabobo", "CA"), ("Cojedes", "CO"), ("Delta Amacuro", "DA"), ("Falcón", "FA"),
            ("Guárico", "GU"), ("Lara", "LA"), ("Mérida", "ME"), ("Miranda", "MI"), ("Monagas", "MO"), ("Nueva Esparta", "NE"),
            ("Portuguesa", "PO"), ("Sucre", "SU"), ("Táchira", "TA"), ("Trujillo", "TR"), ("Vargas", "VA"), ("Yaracuy", "YA"),
            ("Zulia", "ZU"), ("Distrito Capital", "DC")
        };

        private List<(string Name, string Code)> PeruRegions() => new()
        {
            ("Amazonas", "AMA"), ("Áncash", "ANC"), ("Apurímac", "APU"), ("Arequipa", "ARE"), ("Ayacucho", "AYA"),
            ("Cajamarca", "CAJ"), ("Callao", "CAL"), ("Cusco", "CUS"), ("Huancavelica", "HUV"), ("Huánuco", "HUN"),
            ("Ica", "ICA"), ("Junín", "JUN"), ("La Libertad", "LAL"), ("Lambayeque", "LAM"), ("Lima", "LIM"),
            ("Loreto", "LOR"), ("Madre de Dios", "MDD"), ("Moquegua", "MOQ"), ("Pasco", "PAS"), ("Piura", "PIU"),
            ("Puno", "PUN"), ("San Martín", "SAM"), ("Tacna", "TAC"), ("Tumbes", "TUM"), ("Ucayali", "UCA")
        };

        private List<(string Name, string Code)> ChileRegions() => new()
        {
            ("Arica y Parinacota", "AP"), ("Tarapacá", "TA"), ("Antofagasta", "AN"), ("Atacama", "AT"), ("Coquimbo", "CO"),
            ("Valparaíso", "VS"), ("Metropolitana de Santiago", "RM"), ("O'Higgins", "LI"), ("Maule", "ML"), ("Ñuble", "NB"),
            ("Biobío", "BI"), ("La Araucanía", "AR"), ("Los Ríos", "LR"), ("Los Lagos", "LL"), ("Aysén del General Carlos Ibáñez del Campo", "AI"),
            ("Magallanes y de la Antártica Chilena", "MA")
        };

        private List<(string Name, string Code)> EcuadorRegions() => new()
        {
            ("Azuay", "AZ"), ("Bolívar", "BO"), ("Cañar", "CA"), ("Carchi", "CH"), ("Chimborazo", "CI"), ("Cotopaxi", "CT"),
            ("El Oro", "EO"), ("Esmeraldas", "ES"), ("Galápagos", "GA"), ("Guayas", "GU"), ("Imbabura", "IM"), ("Loja", "LO"),
            ("Los Ríos", "LR"), ("Manabí", "MA"), ("Morona Santiago", "MS"), ("Napo", "NA"), ("Orellana", "OR"), ("Pastaza", "PA"),
            ("Pichincha", "PI"), ("Santa Elena", "SE"), ("Santo Domingo de los Tsáchilas", "SD"), ("Sucumbíos", "SU"),
            ("Tungurahua", "TU"), ("Zamora-Chinchipe", "ZA")
        };

        private List<(string Name, string Code)> UruguayRegions() => new()
        {
            ("Artigas", "AR"), ("Canelones", "CA"), ("Cerro Largo", "CL"), ("Colonia", "CO"), ("Durazno", "DU"),
            ("Flores", "FO"), ("Florida", "FD"), ("Lavalleja", "LA"), ("Maldonado", "MA"), ("Montevideo", "MO"),
            ("Paysandú", "PA"), ("Rio Negro", "RN"), ("Rocha", "RO"), ("Salto", "SA"), ("San José", "SJ"),
            ("Soriano", "SO"), ("Tacuarembó", "TA"), ("Treinta y Tres", "TT")
        };

        /// <summary>
        /// Codes mix the letters "AS" with unpadded numbers such as "5". A saved "5" selects
        /// "Caaguazú - 5", while "05" does not.
        /// </summary>
        private List<(string Name, string Code)> ParaguayRegions() => new()
        {
            ("Alto Paraguay", "16"), ("Alto Paraná", "10"), ("Amambay", "13"), ("Asunción", "AS"), ("Boquerón", "19"),
            ("Caaguazú", "5"), ("Caazapá", "6"), ("Canindeyú", "12"), ("Central", "11"), ("Concepción", "1"),
            ("Cordillera", "3"), ("Guairá", "4"), ("Itapúa", "7"), ("Misiones", "8"), ("Paraguarí", "9"),
            ("Presidente Hayes", "17"), ("San Pedro", "2")
        };

        private List<(string Name, string Code)> BoliviaRegions() => new()
        {
            ("Beni", "BN"), ("Chuquisaca", "CH"), ("Cochabamba", "CB"), ("La Paz", "LP"), ("Oruro", "OR"),
            ("Pando", "PA"), ("Potosí", "PT"), ("Santa Cruz", "SC"), ("Tarija", "TJ")
        };

        private List<(string Name, string Code)> SurinameRegions() => new()
        {
            ("Brokopondo", "BR"), ("Commewijne", "CM"), ("Coronie", "CR"), ("Marowijne", "MA"), ("Nickerie", "NI"),
            ("Para", "PA"), ("Paramaribo", "PM"), ("Saramacca", "SA"), ("Sipaliwini", "SI"), ("Wanica", "WA")
        };

        private List<(string Name, string Code)> GuyanaRegions() => new()
        {
            ("Barima-Waini", "BA"), ("Cuyuni-Mazaruni", "CU"), ("Demerara-Mahaica", "DE"), ("East Berbice-Corentyne", "EB"),
            ("Essequibo Islands-West Demerara", "ES"), ("Mahaica-Berbice", "MA"), ("Pomeroon-Supenaam", "PM"),
            ("Potaro-Siparuni", "PT"), ("Upper Demerara-Berbice", "UD"), ("Upper Takutu-Upper Essequibo", "UT")
        };

        private List<(string Name, string Code)> FalklandIslandsRegions() => new()
        {
            ("East Falkland", "EF"), ("West Falkland", "WF"), ("Camp", "CA"), ("Stanley", "ST")
        };

        private List<(string Name, string Code)> AmericanSamoaRegions() => new()
        {
            ("Eastern District", "ED"), ("Manu'a District", "MD"), ("Rose Atoll", "RA"), ("Swains Island", "SI"), ("Western District", "WD")
        };

        private List<(string Name, string Code)> GuamRegions() => new()
        {
            ("Agana Heights", "AH"), ("Agat", "AG"), ("Barrigada", "BA"), ("Chalan Pago-Ordot", "CP"), ("Dededo", "DE"),
            ("Hagatna", "HA"), ("Inarajan", "IN"), ("Mangilao", "MA"), ("Merizo", "ME"), ("Mongmong-Toto-Maite", "MT"),
            ("Piti", "PI"), ("Santa Rita", "SR"), ("Sinajana", "SI"), ("Talofofo", "TA"), ("Tamuning-Tumon-Harmon", "TT"),
            ("Yigo", "YI"), ("Yona", "YO")
        };

        private List<(string Name, string Code)> USVirginIslandsRegions() => new()
        {
            ("Saint Croix", "SC"), ("Saint John", "SJ"), ("Saint Thomas", "ST")
        };

        private List<(string Name, string Code)> FederatedStatesOfMicronesiaRegions() => new()
        {
            ("Chuuk", "TRK"), ("Kosrae", "KSA"), ("Pohnpei", "PNI"), ("Yap", "YAP")
        };

        /// <summary>
        /// Each of these methods returns an empty list, so picking one of these countries shows the
        /// disabled placeholder row, and NormalizeStoredRegion then stores an empty state.
        /// </summary>
        private List<(string Name, string Code)> AfghanistanRegions() => new();
        private List<(string Name, string Code)> AlbaniaRegions() => new();
        private List<(string Name, string Code)> AlgeriaRegions() => new();
        private List<(string Name, string Code)> AndorraRegions() => new();
        private List<(string Name, string Code)> AngolaRegions() => new();
        private List<(string Name, string Code)> AntiguaAndBarbudaRegions() => new();
        private List<(string Name, string Code)> ArmeniaRegions() => new();
        private List<(string Name, string Code)> AustriaRegions() => new();
        private List<(string Name, string Code)> AzerbaijanRegions() => new();
        private List<(string Name, string Code)> BahamasRegions() => new();
        private List<(string Name, string Code)> BahrainRegions() => new();
        private List<(string Name, string Code)> BarbadosRegions() => new();
        private List<(string Name, string Code)> BelarusRegions() => new();
        private List<(string Name, string Code)> BelgiumRegions() => new();
        private List<(string Name, string Code)> BelizeRegions() => new();
        private List<(string Name, string Code)> BeninRegions() => new();
        private List<(string Name, string Code)> BosniaAndHerzegovinaRegions() => new();
        private List<(string Name, string Code)> BotswanaRegions() => new();
        private List<(string Name, string Code)> BruneiRegions() => new();
        private List<(string Name, string Code)> BulgariaRegions() => new();
        private List<(string Name, string Code)> BurkinaFasoRegions() => new();
        private List<(string Name, string Code)> BurundiRegions() => new();
        private List<(string Name, string Code)> CaboVerdeRegions() => new();
        private List<(string Name, string Code)> CameroonRegions() => new();
        private List<(string Name, string Code)> CentralAfricanRepublicRegions() => new();
        private List<(string Name, string Code)> ChadRegions() => new();
        private List<(string Name, string Code)> ComorosRegions() => new();
        private List<(string Name, string Code)> CongoBrazzavilleRegions() => new();
        private List<(string Name, string Code)> CostaRicaRegions() => new();
        private List<(string Name, string Code)> CroatiaRegions() => new();
        private List<(string Name, string Code)> CubaRegions() => new();
        private List<(string Name, string Code)> CyprusRegions() => new();
        private List<(string Name, string Code)> CzechiaRegions() => new();
        private List<(string Name, string Code)> DenmarkRegions() => new();
        private List<(string Name, string Code)> DjiboutiRegions() => new();
        private List<(string Name, string Code)> DominicaRegions() => new();
        private List<(string Name, string Code)> ElSalvadorRegions() => new();
        private List<(string Name, string Code)> EquatorialGuineaRegions() => new();
        private List<(string Name, string Code)> EritreaRegions() => new();
        private List<(string Name, string Code)> EstoniaRegions() => new();
        private List<(string Name, string Code)> EswatiniRegions() => new();
        private List<(string Name, string Code)> EthiopiaRegions() => new();
        private List<(string Name, string Code)> FijiRegions() => new();
        private List<(string Name, string Code)> FinlandRegions() => new();
        private List<(string Name, string Code)> GabonRegions() => new();
        private List<(string Name, string Code)> GambiaRegions() => new();
        private List<(string Name, string Code)> GeorgiaRegions() => new();
        private List<(string Name, string Code)> GhanaRegions() => new();
        private List<(string Name, string Code)> GreeceRegions() => new();
        private List<(string Name, string Code)> GrenadaRegions() => new();
        private List<(string Name, string Code)> GuatemalaRegions() => new();
        private List<(string Name, string Code)> GuineaRegions() => new();
        private List<(string Name, string Code)> GuineaBissauRegions() => new();
        private List<(string Name, string Code)> HaitiRegions() => new();
        private List<(string Name, string Code)> HondurasRegions() => new();
        private List<(string Name, string Code)> HungaryRegions() => new();
        private List<(string Name, string Code)> IcelandRegions() => new();
        private List<(string Name, string Code)> IranRegions() => new();
        private List<(string Name, string Code)> IraqRegions() => new();
        private List<(string Name, string Code)> IrelandRegions() => new();
        private List<(string Name, string Code)> JamaicaRegions() => new();
        private List<(string Name, string Code)> JordanRegions() => new();
        private List<(string Name, string Code)> KazakhstanRegions() => new();
        private List<(string Name, string Code)> KenyaRegions() => new();
        private List<(string Name, string Code)> KiribatiRegions() => new();
        private List<(string Name, string Code)> NorthKoreaRegions() => new();
        private List<(string Name, string Code)> KuwaitRegions() => new();
        private List<(string Name, string Code)> KyrgyzstanRegions() => new();
        private List<(string Name, string Code)> LatviaRegions() => new();
        private List<(string Name, string Code)> LebanonRegions() => new();
        private List<(string Name, string Code)> LesothoRegions() => new();
        private List<(string Name, string Code)> LiberiaRegions() => new();
        private List<(string Name, string Code)> LibyaRegions() => new();
        private List<(string Name, string Code)> LiechtensteinRegions() => new();
        private List<(string Name, string Code)> LithuaniaRegions() => new();
        private List<(string Name, string Code)> LuxembourgRegions() => new();
        private List<(string Name, string Code)> MadagascarRegions() => new();
        private List<(string Name, string Code)> MalawiRegions() => new();
        private List<(string Name, string Code)> MaliRegions() => new();
        private List<(string Name, string Code)> MaltaRegions() => new();
        private List<(string Name, string Code)> MarshallIslandsRegions() => new();
        private List<(string Name, string Code)> MauritaniaRegions() => new();
        private List<(string Name, string Code)> MauritiusRegions() => new();
        private List<(string Name, string Code)> MicronesiaRegions() => new();
        private List<(string Name, string Code)> MoldovaRegions() => new();
        private List<(string Name, string Code)> MonacoRegions() => new();
        private List<(string Name, string Code)> MoroccoRegions() => new();
        private List<(string Name, string Code)> MozambiqueRegions() => new();
        private List<(string Name, string Code)> NamibiaRegions() => new();
        private List<(string Name, string Code)> NauruRegions() => new();
        /// <summary>
        /// Unlike the empty methods around it, this list has entries, so "Netherlands - NL" gets an
        /// enabled state combo with "Drenthe - DR" selected by default.
        /// </summary>
        private List<(string Name, string Code)> NetherlandsRegions() => new()
        {
            ("Drenthe", "DR"), ("Flevoland", "FL"), ("Friesland", "FR"), ("Gelderland", "GE"), ("Groningen", "GR"),
            ("Limburg", "LI"), ("North Brabant", "NB"), ("North Holland", "NH"), ("Overijssel", "OV"), ("South Holland", "ZH"),
            ("Utrecht", "UT"), ("Zeeland", "ZL")
        };
        /// <summary>
        /// Empty lists again: each of these countries shows the placeholder row and stores no
        /// state.
        /// </summary>
        private List<(string Name, string Code)> NicaraguaRegions() => new();
        private List<(string Name, string Code)> NigerRegions() => new();
        private List<(string Name, string Code)> NorthMacedoniaRegions() => new();
        private List<(string Name, string Code)> NorwayRegions() => new();
        private List<(string Name, string Code)> OmanRegions() => new();
        private List<(string Name, string Code)> PalauRegions() => new();
        private List<(string Name, string Code)> PalestineRegions() => new();
        private List<(string Name, string Code)> PanamaRegions() => new();
        private List<(string Name, string Code)> PapuaNewGuineaRegions() => new();
        /// <summary>
        /// Names such as "Łódź" contain Polish letters; a saved "Lodz" matches nothing, while
        /// "Łódź" or "LD" selects the row.
        /// </summary>
        private List<(string Name, string Code)> PolandRegions() => new()
        {
            ("Greater Poland", "WP"), ("Kuyavian-Pomeranian", "KP"), ("Lesser Poland", "MA"), ("Łódź", "LD"), ("Lower Silesian", "DS"),
            ("Lublin", "LU"), ("Lubusz", "LB"), ("Masovian", "MZ"), ("Opole", "OP"), ("Podkarpackie", "PK"), ("Podlaskie", "PD"),
            ("Pomeranian", "PM"), ("Silesian", "SL"), ("Świętokrzyskie", "SK"), ("Warmian-Masurian", "WN"), ("West Pomeranian", "ZP")
        };
        /// <summary>
        /// Numeric codes as text, running up to "18" and then "20" and "30". A saved "20" selects
        /// "Azores - 20".
        /// </summary>
        private List<(string Name, string Code)> PortugalRegions() => new()
        {
            ("Aveiro", "01"), ("Beja", "02"), ("Braga", "03"), ("Bragança", "04"), ("Castelo Branco", "05"), ("Coimbra", "06"),
            ("Évora", "07"), ("Faro", "08"), ("Guarda", "09"), ("Leiria", "10"), ("Lisbon", "11"), ("Portalegre", "12"),
            ("Porto", "13"), ("Santarém", "14"), ("Setúbal", "15"), ("Viana do Castelo", "16"), ("Vila Real", "17"), ("Viseu", "18"),
            ("Azores", "20"), ("Madeira", "30")
        };
        /// <summary>
        /// Empty lists: each of these countries shows the disabled placeholder row.
        /// </summary>
        private List<(string Name, string Code)> QatarRegions() => new();
        private List<(string Name, string Code)> RomaniaRegions() => new();
        private List<(string Name, string Code)> RwandaRegions() => new();
        private List<(string Name, string Code)> SaintKittsAndNevisRegions() => new();
        private List<(string Name, string Code)> SaintLuciaRegions() => new();
        private List<(string Name, string Code)> SaintVincentAndTheGrenadinesRegions() => new();
        private List<(string Name, string Code)> SamoaRegions() => new();
        private List<(string Name, string Code)> SanMarinoRegions() => new();
        private List<(string Name, string Code)> SaoTomeAndPrincipeRegions() => new();
        private List<(string Name, string Code)> SenegalRegions() => new();
        private List<(string Name, string Code)> SeychellesRegions() => new();
        private List<(string Name, string Code)> SierraLeoneRegions() => new();
        private List<(string Name, string Code)> SlovakiaRegions() => new();
        private List<(string Name, string Code)> SloveniaRegions() => new();
        private List<(string Name, string Code)> SolomonIslandsRegions() => new();
        private List<(string Name, string Code)> SomaliaRegions() => new();
        private List<(string Name, string Code)> SouthSudanRegions() => new();
        private List<(string Name, string Code)> SudanRegions() => new();
        private List<(string Name, string Code)> SwedenRegions() => new();
        /// <summary>
        /// "Appenzell Ausserrhoden" and "Appenzell Innerrhoden" both begin with "Appenzell". A
        /// saved "Appenzell" matches neither, because the name test needs " -" right after the
        /// whole saved text.
        /// </summary>
        private List<(string Name, string Code)> SwitzerlandRegions() => new()
        {
            ("Aargau", "AG"), ("Appenzell Ausserrhoden", "AR"), ("Appenzell Innerrhoden", "AI"), ("Basel-Landschaft", "BL"),
            ("Basel-Stadt", "BS"), ("Bern", "BE"), ("Fribourg", "FR"), ("Geneva", "GE"), ("Glarus", "GL"), ("Graubünden", "GR"),
            ("Jura", "JU"), ("Lucerne", "LU"), ("Neuchâtel", "NE"), ("Nidwalden", "NW"), ("Obwalden", "OW"), ("Schaffhausen", "SH"),
            ("Schwyz", "SZ"), ("Solothurn", "SO"), ("St. Gallen", "SG"), ("Thurgau", "TG"), ("Ticino", "TI"), ("Uri", "UR"),
            ("Valais", "VS"), ("Vaud", "VD"), ("Zug", "ZG"), ("Zurich", "ZH")
        };
        /// <summary>
        /// Empty lists: each of these countries shows the disabled placeholder row.
        /// </summary>
        private List<(string Name, string Code)> SyriaRegions() => new();
        private List<(string Name, string Code)> TajikistanRegions() => new();
        private List<(string Name, string Code)> TanzaniaRegions() => new();
        private List<(string Name, string Code)> TogoRegions() => new();
        private List<(string Name, string Code)> TongaRegions() => new();
        private List<(string Name, string Code)> TrinidadAndTobagoRegions() => new();
        private List<(string Name, string Code)> TunisiaRegions() => new();
        private List<(string Name, string Code)> TurkmenistanRegions() => new();
        private List<(string Name, string Code)> TuvaluRegions() => new();
        private List<(string Name, string Code)> UgandaRegions() => new();
        private List<(string Name, string Code)> UkraineRegions() => new();
        private List<(string Name, string Code)> UzbekistanRegions() => new();
        private List<(string Name, string Code)> VanuatuRegions() => new();
        private List<(string Name, string Code)> VaticanCityRegions() => new();
        private List<(string Name, string Code)> YemenRegions() => new();
        private List<(string Name, string Code)> ZambiaRegions() => new();
        private List<(string Name, string Code)> ZimbabweRegions() => new();
        /// <summary>
        /// These four are reached only through codes that AllCountries does not list, and each
        /// returns an empty list. A typed "PR" therefore shows the placeholder, while Puerto Rico
        /// stays selectable as a row of USRegions under the United States.
        /// </summary>
        private List<(string Name, string Code)> PuertoRicoRegions() => new();
        private List<(string Name, string Code)> FaroeIslandsRegions() => new();
        private List<(string Name, string Code)> GibraltarRegions() => new();
        private List<(string Name, string Code)> AlandIslandsRegions() => new();
    }
}
