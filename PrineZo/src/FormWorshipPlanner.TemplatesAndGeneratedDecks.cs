/*
 * Handles service templates, generated-deck editing, blank plans and copying last week's plan.
 * ShowTemplateBusy sets _templateBusy and disables three named buttons, so the two async template
 * actions cannot overlap. SaveServiceTemplate turns _items into template lines and saves them
 * under the service name. StartTemplate loads the template book and replaces _items with the
 * picked service lines or church order. The deck methods change _generatedDecks in memory, and
 * StoreDecks refreshes the deck list and saves it to the settings. SelectedDeck relies on the list
 * rows matching _generatedDecks by index. StartBlank, StartTemplate and CopyLast call RememberList
 * before clearing _items.
 */
namespace PrineZo
{
    public partial class FormWorshipPlanner
    {
        private void ShowTemplateBusy(bool busy, string status)
        {
            _templateBusy = busy;
            foreach (string name in new[] { "ButtonStartTemplate", "ButtonSaveTemplate", "ButtonStartTemplateOnOrder" })
            {
                // Controls.Find with true searches nested controls as well, and a name that is not
                // found is skipped.
                foreach (Control control in Controls.Find(name, true))
                {
                    control.Enabled = !busy;
                }
            }
            // A null or empty status leaves the current status text in place.
            if (!string.IsNullOrEmpty(status))
            {
                _status.Text = status;
            }
        }
        /// <summary>
        /// An async void handler, so every exception is caught inside. The form may close during
        /// the await, so each step after it checks IsDisposed.
        /// </summary>
        private async void SaveServiceTemplate()
        {
            if (_templateBusy || IsDisposed)
            {
                return;
            }
            string service = _service.Text.Trim();
            // A template needs a service name and at least one line.
            if (service.Length == 0 || _items.Count == 0)
            {
                _status.Text = Strings.Get("Worship_TemplateNeedService");
                return;
            }
            // Sample mode reports success without saving.
            if (_sample)
            {
                _status.Text = Strings.Get("Worship_TemplateSaved");
                return;
            }
            List<WorshipTemplateLine> lines = new List<WorshipTemplateLine>();
            foreach (WorshipPlanItem item in _items)
            {
                WorshipTemplateLine line = new WorshipTemplateLine
                {
                    Kind = WorshipItemKinds.Normalize(item.Kind),
                    Title = item.Title ?? string.Empty,
                    DurationSeconds = item.DurationSeconds,
                    GeneratedDeckId = item.GeneratedDeckId >= 0 ? item.GeneratedDeckId : 0
                };
                lines.Add(line);
            }
            ShowTemplateBusy(true, Strings.Get("Worship_TemplateSaving"));
            try
            {
                WorshipTemplateSaveResult result = await WorshipServiceTemplateDatabase.Instance.SaveServiceAsync(service, lines);
                if (IsDisposed)
                {
                    return;
                }
                // Unreachable gets its own message; any other result that is not Saved is reported
                // as a failed save.
                if (result == WorshipTemplateSaveResult.Unreachable)
                {
                    _status.Text = Strings.Get("Worship_TemplateSaveUnreachable");
                    OwnedDialog.ShowMessage(this, Strings.Get("Worship_TemplateSaveUnreachable"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (result != WorshipTemplateSaveResult.Saved)
                {
                    _status.Text = Strings.Get("Worship_TemplateSaveFailed");
                    OwnedDialog.ShowMessage(this, Strings.Get("Worship_TemplateSaveFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                _status.Text = Strings.Get("Worship_TemplateSaved");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not save the service template.", ex);
                if (!IsDisposed)
                {
                    _status.Text = Strings.Get("Worship_TemplateSaveFailed");
                    OwnedDialog.ShowMessage(this, Strings.Get("Worship_TemplateSaveFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            finally
            {
                // The buttons are enabled again only while the form still exists.
                if (!IsDisposed)
                {
                    ShowTemplateBusy(false, null);
                }
            }
        }
        private void CustomizeKinds()
        {
            // The editor starts from the kinds in the saved settings file; a null result means
            // nothing changed.
            List<string> edit = WorshipPlannerSettings.Load().MainItemKinds;
            List<string> kept = FormWorshipKindOrder.Edit(this, edit);
            if (kept == null || _sample)
            {
                return;
            }
            try
            {
                // The settings written come from ReadSettingsFromForm, with only the main item
                // kinds replaced by the edited list.
                WorshipPlannerSettings settings = ReadSettingsFromForm();
                settings.MainItemKinds = kept;
                settings.Save();
                PlaceAddPalette();
                _status.Text = Strings.Get("Worship_KindsSaved");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not save the main item buttons.", ex);
                _status.Text = Strings.Get("Worship_SaveFailed");
            }
        }
        private void AddGeneratedDeck()
        {
            // Passing null asks the editor for a new deck; null back means cancelled. The id is
            // set here rather than by the editor.
            GeneratedDeckDefinition made = FormGeneratedDeckEdit.Edit(this, null, ReadSettingsFromForm().Services);
            if (made == null)
            {
                return;
            }
            made.DeckId = NextDeckId();
            _generatedDecks.Add(made);
            StoreDecks();
        }
        private void EditGeneratedDeck()
        {
            GeneratedDeckDefinition current = SelectedDeck();
            if (current == null)
            {
                _status.Text = Strings.Get("Worship_DeckPick");
                return;
            }
            GeneratedDeckDefinition changed = FormGeneratedDeckEdit.Edit(this, current, ReadSettingsFromForm().Services);
            if (changed == null)
            {
                return;
            }
            // The edited copy takes the old id and replaces the entry with that id in place, so
            // the list order and position stay the same.
            changed.DeckId = current.DeckId;
            int at = _generatedDecks.FindIndex(deck => deck.DeckId == current.DeckId);
            if (at >= 0)
            {
                _generatedDecks[at] = changed;
            }
            StoreDecks();
        }
        /// <summary>
        /// Same as EditGeneratedDeck but found by id instead of by the list selection, and it also
        /// calls RefreshDecks after saving.
        /// </summary>
        private void EditDeck(int deckId)
        {
            GeneratedDeckDefinition current = _generatedDecks.FirstOrDefault(deck => deck.DeckId == deckId);
            if (current == null)
            {
                return;
            }
            GeneratedDeckDefinition changed = FormGeneratedDeckEdit.Edit(this, current, ReadSettingsFromForm().Services);
            if (changed == null)
            {
                return;
            }
            changed.DeckId = current.DeckId;
            int at = _generatedDecks.FindIndex(deck => deck.DeckId == deckId);
            if (at >= 0)
            {
                _generatedDecks[at] = changed;
            }
            StoreDecks();
            RefreshDecks();
        }
        private void RemoveGeneratedDeck()
        {
            GeneratedDeckDefinition current = SelectedDeck();
            if (current == null)
            {
                _status.Text = Strings.Get("Worship_DeckPick");
                return;
            }
            DialogResult answer = OwnedDialog.ShowMessage(this, Strings.Get("Worship_DeckRemoveAsk"), Strings.Get("Worship_DeckRemoveTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (answer != DialogResult.Yes)
            {
                return;
            }
            // Removes every entry with the selected id, not only the selected row.
            _generatedDecks.RemoveAll(deck => deck.DeckId == current.DeckId);
            StoreDecks();
        }
        private GeneratedDeckDefinition SelectedDeck()
        {
            ListBox list = _more?.Controls["ListGeneratedDecks"] as ListBox;
            // A missing panel, no selection or an index past _generatedDecks gives null.
            if (list == null || list.SelectedIndex < 0 || list.SelectedIndex >= _generatedDecks.Count)
            {
                return null;
            }
            return _generatedDecks[list.SelectedIndex];
        }
        private int NextDeckId()
        {
            // One above the highest id, at least 1: ids 1, 4 and 2 give 5, and an empty list gives
            // 1.
            int next = 1;
            foreach (GeneratedDeckDefinition deck in _generatedDecks)
            {
                next = Math.Max(next, deck.DeckId + 1);
            }
            return next;
        }
        private void StoreDecks()
        {
            // The list is refreshed before the save, so the in-memory change shows even in sample
            // mode or when saving fails.
            FillGeneratedDeckList();
            if (_sample)
            {
                _status.Text = Strings.Get("Worship_DecksSaved");
                return;
            }
            try
            {
                WorshipPlannerSettings settings = ReadSettingsFromForm();
                settings.GeneratedDecks = _generatedDecks;
                // Saving with schema 2 and this list keeps EnsureGeneratedDecks from seeding again
                // while the list is not empty.
                settings.ItemSchema = 2;
                settings.Save();
                _status.Text = Strings.Get("Worship_DecksSaved");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not save generated decks.", ex);
                _status.Text = Strings.Get("Worship_SaveFailed");
            }
        }
        private void FillGeneratedDeckList()
        {
            ListBox list = _more?.Controls["ListGeneratedDecks"] as ListBox;
            if (list == null)
            {
                return;
            }
            // One row per deck in _generatedDecks order, with a null name shown as empty;
            // SelectedDeck depends on this order.
            list.Items.Clear();
            foreach (GeneratedDeckDefinition deck in _generatedDecks)
            {
                list.Items.Add(deck.Name ?? string.Empty);
            }
        }
        private void StartBlank()
        {
            // The log uses the service and date on screen once one is shown, and the typed service
            // and ServiceDay otherwise.
            string service = _shownReady ? _shownService : _service.Text.Trim();
            DateTime sunday = _shownReady ? _shownDate : ServiceDay();
            string day = sunday.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            SimpleFileLogger.LogInfo("Start a blank plan was clicked for " + day + " " + service + ".");
            RememberList();
            _items.Clear();
            _done.Checked = false;
            // The new plan holds just one heading with SortOrder 1.
            _items.Add(new WorshipPlanItem { SortOrder = 1, Kind = "header", Title = Strings.Get("Worship_BlankHeading") });
            BindGrid();
            if (_sample)
            {
                _status.Text = Strings.Get("Worship_BlankReady");
                SimpleFileLogger.LogInfo("Start a blank plan stayed on the sample for " + day + " " + service + ". Nothing was saved.");
                return;
            }
            // Outside sample mode the blank plan is saved at once. On failure only an error is
            // logged; the heading stays in the grid.
            bool saved = SavePlan();
            if (!saved)
            {
                SimpleFileLogger.LogError("Start a blank plan did not save for " + day + " " + service + ".");
                return;
            }
            SimpleFileLogger.LogInfo("Start a blank plan saved plan " + _plan.PlanId.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + " for " + day + " " + _plan.ServiceName + " with one heading.");
        }
        private async void StartTemplate()
        {
            if (_templateBusy || IsDisposed)
            {
                return;
            }
            ShowTemplateBusy(true, Strings.Get("Worship_TemplateBusy"));
            try
            {
                WorshipTemplateBook book = await WorshipServiceTemplateDatabase.Instance.LoadAsync();
                if (IsDisposed)
                {
                    return;
                }
                // An unreachable book returns before RememberList, so the current lines are left
                // as they are.
                if (!book.Reached)
                {
                    _status.Text = Strings.Get("Worship_TemplateUnreachable");
                    OwnedDialog.ShowMessage(this, Strings.Get("Worship_TemplateUnreachable"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Pick receives the reached flag, the typed service, the service templates, the
                // church template and the built-in order. Its Origin decides which list the lines
                // come from.
                WorshipTemplatePick pick = WorshipServiceTemplateRules.Pick(book.Reached, _service.Text, book.Services, book.Church, BuiltInChurchOrder());
                RememberList();
                _items.Clear();
                _done.Checked = false;
                if (pick.Origin == WorshipTemplateOrigin.ServiceName)
                {
                    foreach (WorshipTemplateLine line in pick.ServiceLines)
                    {
                        _items.Add(new WorshipPlanItem
                        {
                            Kind = WorshipItemKinds.Normalize(line.Kind),
                            Title = line.Title ?? string.Empty,
                            DurationSeconds = line.DurationSeconds,
                            GeneratedDeckId = line.GeneratedDeckId >= 0 ? line.GeneratedDeckId : 0
                        });
                    }
                }
                else
                {
                    // Any origin other than ServiceName builds the lines from the picked bulletin
                    // items.
                    _items.AddRange(WorshipChurchTemplate.FromBulletin(pick.BulletinItems));
                }
                BindGrid();
                _status.Text = Strings.Get("Worship_TemplateReady");
                ScheduleLyricFetch();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not open the service template.", ex);
                if (!IsDisposed)
                {
                    _status.Text = Strings.Get("Worship_TemplateUnreachable");
                    OwnedDialog.ShowMessage(this, Strings.Get("Worship_TemplateUnreachable"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            finally
            {
                if (!IsDisposed)
                {
                    ShowTemplateBusy(false, null);
                }
            }
        }
        private static List<BulletinTemplateItem> BuiltInChurchOrder()
        {
            // Five localized titles in order: welcome, scripture, sermon, prayer, announcements.
            return new List<BulletinTemplateItem>
            {
                new BulletinTemplateItem { Title = Strings.Get("Bulletin_OrderWelcome") },
                new BulletinTemplateItem { Title = Strings.Get("Bulletin_OrderScripture") },
                new BulletinTemplateItem { Title = Strings.Get("Bulletin_OrderSermon") },
                new BulletinTemplateItem { Title = Strings.Get("Bulletin_OrderPrayer") },
                new BulletinTemplateItem { Title = Strings.Get("Bulletin_OrderAnnouncements") }
            };
        }
        private void CopyLast()
        {
            // Sample mode only shows the copied message.
            if (_sample)
            {
                _status.Text = Strings.Get("Worship_Copied");
                return;
            }
            // Takes the latest plan dated before this service day; no plan, or one with no lines,
            // leaves the grid alone.
            WorshipPlan last = WorshipPlannerDatabase.Instance.LatestBefore(ServiceDay());
            if (last == null || last.Items.Count == 0)
            {
                _status.Text = Strings.Get("Worship_NoLastWeek");
                return;
            }
            RememberList();
            _items.Clear();
            foreach (WorshipPlanItem item in last.Items)
            {
                // Each line is built as a new item from the listed fields, so editing the copy
                // does not touch last week's plan. The video goes through Copy(false), and fields
                // not listed keep their defaults.
                _items.Add(new WorshipPlanItem
                {
                    SortOrder = item.SortOrder,
                    Kind = item.Kind,
                    Title = item.Title,
                    Note = item.Note,
                    SongId = item.SongId,
                    PersonId = item.PersonId,
                    Scripture = item.Scripture,
                    SongKey = item.SongKey,
                    ArrangementId = item.ArrangementId,
                    CcliNumber = item.CcliNumber,
                    StartTime = item.StartTime,
                    Video = item.Video?.Copy(false),
                    ItemJson = item.ItemJson,
                    GeneratedDeckId = item.GeneratedDeckId,
                    DurationSeconds = item.DurationSeconds
                });
            }
            // The copied plan starts as not done.
            _done.Checked = false;
            BindGrid();
            _status.Text = Strings.Get("Worship_Copied");
            ScheduleLyricFetch();
        }
    }
}
