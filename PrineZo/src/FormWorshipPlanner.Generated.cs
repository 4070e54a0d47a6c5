/*
 * Sets up the generated decks and inserts them into a plan being shown. EnsureGeneratedDecks loads
 * the planner settings, the custom type names and three deck folders, and has
 * WorshipPlanMigrator.Seed build definitions from them. It writes the seeded list back only when
 * the settings are below schema 2 or hold no decks, then keeps the result in _generatedDecks and
 * fills the deck list. ApplyPlan calls it first, because the migration of plan lines uses
 * _generatedDecks. It then adds any deck the plan's service is missing and copies the plan into
 * _items and the form's checkboxes.
 */
using Database;

namespace PrineZo
{
    public partial class FormWorshipPlanner
    {
        private void EnsureGeneratedDecks()
        {
            WorshipPlannerSettings settings = WorshipPlannerSettings.Load();
            string speakerCustom = CustomName("speaker", settings);
            string prayerCustom = CustomName("prayer", settings);
            string announcementCustom = CustomName("announcements", settings);
            string speakerFolder = string.Empty;
            string prayerFolder = string.Empty;
            string announcementFolder = string.Empty;
            // Reading the application settings can throw; the error is logged and the folders stay
            // empty, so seeding still runs.
            try
            {
                FormApplicationSettings.SettingsData found = FormApplicationSettings.Instance.UserSettings;
                speakerFolder = found?.PathToSermonPowerPoints ?? string.Empty;
                prayerFolder = found?.PathToPrayerRequestsPowerPoints ?? string.Empty;
                announcementFolder = found?.PathToAnnouncementsPowerPoints ?? string.Empty;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the generated deck folders.", ex);
            }
            List<GeneratedDeckDefinition> seeded = WorshipPlanMigrator.Seed(settings.GeneratedDecks, speakerCustom, prayerCustom, announcementCustom, speakerFolder, prayerFolder, announcementFolder);
            // Keep the seeded decks only for the first run after the change. Once the settings carry
            // the current schema, the settings file saved from this form wins, so a deck the church
            // removed stays removed.
            if (settings.ItemSchema < 2 || settings.GeneratedDecks == null || settings.GeneratedDecks.Count == 0)
            {
                settings.GeneratedDecks = seeded;
                settings.ItemSchema = 2;
                if (!_sample)
                {
                    // In sample mode the seeded decks are used for this session but not written to
                    // the settings file.
                    settings.Save();
                }
            }
            _generatedDecks = settings.GeneratedDecks ?? seeded;
            FillGeneratedDeckList();
        }
        /// <summary>
        /// Returns the saved name for the kind, trimmed, or empty when none is saved or it equals
        /// the built-in name exactly. Seed therefore sees only names a church changed; if the
        /// built-in name were "Prayer", a saved " Prayer " returns empty.
        /// </summary>
        private static string CustomName(string kind, WorshipPlannerSettings settings)
        {
            WorshipTypeText saved = settings.Types?.FirstOrDefault(item => string.Equals(item.Kind, kind, StringComparison.OrdinalIgnoreCase));
            string name = (saved?.Name ?? string.Empty).Trim();
            string built = WorshipTypeCatalog.NameOf(kind, null);
            return string.Equals(name, built, StringComparison.Ordinal) ? string.Empty : name;
        }
        /// <summary>
        /// Reads the deck definitions from the saved settings file, not from _generatedDecks. Each
        /// deck whose Services list names the plan's service, ignoring case, is added once as a
        /// "generated" item unless the plan already has it.
        /// </summary>
        private static void PlaceGeneratedDecks(WorshipPlan plan)
        {
            if (plan.Items == null)
            {
                return;
            }
            WorshipPlannerSettings settings = WorshipPlannerSettings.Load();
            foreach (GeneratedDeckDefinition deck in settings.GeneratedDecks ?? new List<GeneratedDeckDefinition>())
            {
                if (deck.Services == null || !deck.Services.Any(name => string.Equals(name, plan.ServiceName, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                // Only a positive DeckId can match an existing line, so a deck with DeckId 0 is
                // added again on each pass.
                bool there = plan.Items.Any(item => item.GeneratedDeckId == deck.DeckId && deck.DeckId > 0);
                if (there)
                {
                    continue;
                }
                WorshipPlanItem added = new WorshipPlanItem
                {
                    Kind = "generated",
                    Title = deck.Name,
                    GeneratedDeckId = deck.DeckId
                };
                string where = deck.Position ?? string.Empty;
                // "after:kind" inserts right after the first line whose normalized kind matches;
                // with the sermon at index 3, "after:sermon" inserts at 4, and with no match the
                // deck is appended. "start" inserts at 0, so two start decks end in reverse
                // settings order. Any other position, including empty, appends.
                if (where.StartsWith("after:", StringComparison.OrdinalIgnoreCase))
                {
                    string afterKind = WorshipItemKinds.Normalize(where.Substring("after:".Length));
                    int anchor = plan.Items.FindIndex(item => string.Equals(WorshipItemKinds.Normalize(item.Kind), afterKind, StringComparison.Ordinal));
                    if (anchor >= 0)
                    {
                        plan.Items.Insert(anchor + 1, added);
                        continue;
                    }
                    plan.Items.Add(added);
                }
                else if (string.Equals(where, "start", StringComparison.OrdinalIgnoreCase))
                {
                    plan.Items.Insert(0, added);
                }
                else
                {
                    plan.Items.Add(added);
                }
            }
        }
        private void ApplyPlan(WorshipPlan plan)
        {
            ForgetListHistory();
            EnsureGeneratedDecks();
            // The plan is saved only when the migration reports a change and the form is not a
            // sample.
            if (WorshipPlanMigrator.Apply(plan, _generatedDecks) && !_sample)
            {
                WorshipPlannerDatabase.Instance.SavePlan(plan);
                SimpleFileLogger.LogInfo("Worship plan lines were updated to the current item kinds.");
            }
            // Decks are placed after that save, so lines added here reach _items but are not saved
            // by this method.
            PlaceGeneratedDecks(plan);
            _plan = plan;
            _service.Text = plan.ServiceName;
            // _items gets the same item objects as plan.Items, not copies, so edits to a line
            // change the plan's line too.
            _items.Clear();
            _items.AddRange(plan.Items);
            _done.Checked = plan.Done;
            _copies.Checked = plan.CountCopies;
            _streaming.Checked = plan.CountStreaming;
            _other.Checked = plan.CountOther;
            FetchPlanBackgrounds();
            ShowSeriesImage();
        }
    }
}
